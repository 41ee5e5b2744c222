namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The authorization flow kinds (mCore_Authorization_N.iAuthorizationType) of QC and
    /// production documents: quality control is 7, as the QC authorization writes it; the
    /// production documents' number is not in the source: numbered on after the flow kinds
    /// Focus.Masters.DataStructs.AuthorizationTypes holds (up to 11).
    /// </summary>
    public enum AuthType
    {
        QAScreen = 7,
        ProductionQADocuments = 12
    }
}
