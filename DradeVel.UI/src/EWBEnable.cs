namespace DradeVel.UI
{
    /// <summary>
    /// Why a voucher's e-way bill cannot be made, as ClsDradeVel.EInvoiceEWayBillPopup sets iEWBEnable: 4 no e-way bill section matches the voucher type, 5 no transport mode (the field's 0 is NA); the popup shows them as not enabled and fields mandatory.
    /// </summary>
    public enum EWBEnable
    {
        No = 4,
        Not_Applicable = 5
    }
}
