namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// BrandPreferences: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum BrandPreferences
    {
        DefaultCustomerShowInvetoryMaster = 1,
        DefaultSupplierShowInvetoryMaster = 2,
    }
}
