namespace DradeVel.UI
{
    /// <summary>
    /// An e-invoice record's e-way bill state (iEWayBillStatus) as ClsDradeVel's cancellation checks compare it: 1 the e-way bill made (081's IRNStatus.ACT).
    /// </summary>
    public enum EInvoiceEWayBillStatus
    {
        EWBPENDING = 1
    }
}
