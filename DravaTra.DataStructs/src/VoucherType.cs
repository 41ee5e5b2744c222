namespace DravaTra.DataStructs
{
    /// <summary>
    /// Voucher types the MRP module names: the sales order is 3328 (0x0D00), as the masters' link
    /// mapping lists it.
    /// </summary>
    public enum VoucherType
    {
        SalesOrder = 3328,
        // the requisition's field settings are kept under its MRP screen (11), as 023's requisition alert reads them
        Requisition = MRPScreens.Requisition
    }
}
