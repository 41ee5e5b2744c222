namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Financialvariable: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum Financialvariable
    {
        InputVAT = 1,
        VAT_Rounding_Account = 2,
        VAT_on_reverse_charge = 3,
        VATonSalesAccountPurchase = 4,
        VATonSalesAccountSales = 5,
        Vat_on_Non_Inventory_Sales = 6,
    }
}
