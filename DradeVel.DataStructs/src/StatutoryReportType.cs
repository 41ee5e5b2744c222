namespace DradeVel.DataStructs
{
    /// <summary>
    /// The statutory returns, numbered as the GST network's return master ids
    /// (Focus.GSTN.API's Constants.GSTReturnMasterIds): GSTR-1 is 1.
    /// </summary>
    public enum StatutoryReportType
    {
        GSTR1 = 1
    }
}
