namespace Focus.Common.DataStructs
{
    public enum _RowType
    {
        Default,
        AccountSale,
        Product,
        Main = Default,
        Other,
        // the names 028's stock screens give: an ordinary row, a remarks (text only) row
        Normal = Default,
        Remarks,
        // 008's PDC conversion: an inventory row (a product row)
        InvTransaction = Product
    }
}
