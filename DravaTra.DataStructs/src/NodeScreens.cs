namespace DravaTra.DataStructs
{
    /// <summary>
    /// Alert screens of the MRP module for a raised QC requisition (with or without its batch and
    /// RMA numbers); not in the source: numbered in order.
    /// </summary>
    public enum NodeScreens
    {
        TotalCheckRequisition,
        TotalCheckWithBatchRMARequisition
    }
}
