namespace DradeVel.UI
{
    /// <summary>
    /// A voucher's e-invoice sub type as ClsDradeVel.EInvoiceEWayBillPopup reads the SubType field: B2B the supply (0), Export (2) and Others (7), as that field's list numbers them; SezExport and DeemedExport are not in that list: numbered on after it.
    /// </summary>
    public enum IRNInvoiceSubType
    {
        B2B = 0,
        Export = 2,
        Others = 7,
        SezExport = 12,
        DeemedExport = 13
    }
}
