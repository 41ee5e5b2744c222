namespace DradeVel.DataStructs
{
    /// <summary>
    /// The product master's GST category (vmCore_Product.ProductCategory), numbered as the GST
    /// queries turn it into the ProdCategory names: 0 Normal, 1 Capital Goods, 2 Exempted,
    /// 3 Non-GST, 4 Reverse Charge (also RCM, as 032 names it), 5 Nil (the names without spaces and hyphens).
    /// </summary>
    public enum ProductCategory
    {
        Normal = 0,
        CapitalGoods = 1,
        Exempted = 2,
        NonGST = 3,
        ReverseCharge = 4,
        Nil = 5,
        RCM = ReverseCharge
    }
}
