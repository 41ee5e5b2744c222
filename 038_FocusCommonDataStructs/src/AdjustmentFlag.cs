namespace Focus.Common.DataStructs
{
    public enum AdjustmentFlag
    {
        // A bill-adjustment row's kind; no source gives the values: numbered in order
        None,
        Discount,
        CashPayment,
        OTHEREXP,
        VatTaxDiscount
    }
}
