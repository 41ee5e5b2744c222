namespace Focus.Common.DataStructs
{
    public enum AdjustmentFlag
    {
        // A bill-adjustment row's kind; no source gives the values: numbered in order
        None,
        Discount,
        CashPayment,
        OTHEREXP,
        VatTaxDiscount,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        Adjust = 5,
        AdjustDiscount = 6,
    }
}
