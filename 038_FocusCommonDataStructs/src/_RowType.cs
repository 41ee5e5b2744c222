namespace Focus.Common.DataStructs
{
    public enum _RowType
    {
        Default,
        AccountSale,
        Product,
        Main = Default,
        Other
    }
}
