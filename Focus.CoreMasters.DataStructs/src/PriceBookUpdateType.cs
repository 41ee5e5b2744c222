namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// Where UpdatePriceBookDetails takes the new rates from (its iPriceType, numbered as its
    /// documentation gives them): 1 a price book's purchase rates, 2 its sales rates, 3 the cost
    /// given per product, 4 the value given per product, 5 the last purchase and 6 the last sales
    /// voucher's rate.
    /// </summary>
    public enum PriceBookUpdateType
    {
        PurchasePrice = 1,
        SalesPrice,
        CostBasedUpdate,
        ProfitBasedUpdate,
        LastPurchase,
        LastSales
    }
}
