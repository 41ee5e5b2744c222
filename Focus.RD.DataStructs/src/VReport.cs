namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The sub reports of a voucher type's report (RepRecord.SubReportId) 028's screens run: the
    /// links window runs the transaction reference as 3 (its own constant); the pending-link
    /// status, which no source numbers, takes the next.
    /// </summary>
    public enum VReport
    {
        LinkStatus = 4,
    }
}
