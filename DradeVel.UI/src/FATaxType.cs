namespace DradeVel.UI
{
    /// <summary>
    /// The voucher's ex_tp value ClsDradeVel.EInvoiceEWayBillPopup takes for an export under a shipping bill (1 WOPAY, as 013's preferences list ex_tp; its check keeps 0, a failed read, out).
    /// </summary>
    public enum FATaxType
    {
        Export = 1
    }
}
