namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The events a screen raises through AppEvents for the main window.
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
