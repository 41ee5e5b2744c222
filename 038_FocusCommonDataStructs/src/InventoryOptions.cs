namespace Focus.Common.DataStructs
{
    /// <summary>
    /// InventoryOptions: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum InventoryOptions
    {
        ShowStockWithMultiHeaders = 0x00000001,
    }
}
