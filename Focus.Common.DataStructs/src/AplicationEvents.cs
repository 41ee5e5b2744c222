namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What happened, as a window tells the program's main window through AppEvents.
    /// </summary>
    public enum AplicationEvents
    {
        FormClosed,
        RefreshCompanyList,
        EditClicked,
        ShowReport,
        ShowUnmatched,
        OpenVoucherFromSalesReport
    }
}
