namespace Focus.Common.DataStructs
{
    public enum DivisionType
    {
        Normal,
        Ledger,
        // an EDI template's sections (wndEDI, grdTabItem); no source gives their numbers
        ReportHeader,
        ReportFooter,
        Body,
        BodyFooter,
        BodyAmounts
    }
}
