namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// BdPref: the budget management preferences 028's voucher entry screen reads (the tags a budget is kept by); no source gives their numbers: numbered in name order.
    /// </summary>
    public enum BdPref
    {
        AccountTag = 1,
        ItemTag = 2,
        SizeTag = 3,
    }
}
