namespace DravaTra.DataStructs
{
    /// <summary>
    /// The extra information of a requisition that is a customer due date or time (shown in the
    /// calendar); not in the source: numbered in order.
    /// </summary>
    public enum RequisitionTags
    {
        CustomerDueDate,
        CustomerDueTime
    }
}
