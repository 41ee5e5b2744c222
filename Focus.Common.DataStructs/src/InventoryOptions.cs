namespace Focus.Common.DataStructs
{
    /// <summary>
    /// InventoryOptions: bits of a voucher's inventory flags (Inventory.InventoryFlag) 028's voucher
    /// entry screen tests; no source gives them: bits in name order.
    /// </summary>
    [System.Flags]
    public enum InventoryOptions : ulong
    {
        ProductAttributes = 0x00000001,
        Product_Barcode = 0x00000002,
        ShowStockWithMultiHeaders = 0x00000004,
    }
}
