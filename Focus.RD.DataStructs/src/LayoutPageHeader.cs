namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The sections of a layout page in print order; a control whose id is at most Detail's
    /// belongs to the report header, page header or detail section (the body grids). No source
    /// gives their numbers: numbered from 1.
    /// </summary>
    public enum LayoutPageHeader
    {
        ReportHeader = 1,
        PageHeader,
        Detail,
        PageFooter,
        ReportFooter
    }
}
