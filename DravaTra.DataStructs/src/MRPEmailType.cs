namespace DravaTra.DataStructs
{
    /// <summary>
    /// The employees an MRP notice goes to (the approval authority); not in the source: numbered
    /// in order.
    /// </summary>
    public enum MRPEmailType
    {
        NotifyApprove
    }
}
