namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// InventoryPref: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum InventoryPref
    {
        SchemeTag = 1,
        Stock_Deviation = 2,
    }
}
