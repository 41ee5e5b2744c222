namespace DradeVel.DataStructs
{
    /// <summary>
    /// The state of a voucher's e-invoice record (cGST_EInvoiceData_ iStatus) as the triggers store
    /// it: 1 generated; 2 when its e-way bill is no longer active on the portal (the voucher
    /// trigger stores 2 then); 3 when the IRN was cancelled (the e-invoice summary counts 2 and 3
    /// as cancelled).
    /// </summary>
    public enum EInvoiceStatus
    {
        EBCanceled = 2,
        Cancelled = 3,
        // the names ClsDradeVel's e-invoice steps give them
        GENERATE = 1,
        CANCEL = Cancelled,
        SUCCESS = GENERATE
    }
}
