namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the transaction-settings category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum TransactionSettings
    {
        DefPriceListLocation,
        EnableRefDate,
        UseHdrDefaultAgent,
        SalesTaxCalcBase,
        // 028's stock reservation popup: show the due-date column, the quantity decimals; numbered on
        ResShowExpQty,
        DecimalPrecesion
    }
}
