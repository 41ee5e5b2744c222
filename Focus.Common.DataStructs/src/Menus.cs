namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Menu ids a popup's OK names (010's PDC conversion: the PDC document reassignment).
    /// No source gives the numbers: numbered from 0.
    /// </summary>
    public enum Menus
    {
        FMPDCDocumentReassignment,
    }
}
