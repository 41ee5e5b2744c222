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
        // 028's bill adjustment: a plain row, a discount row and an adjustment row are the kinds
        // above; the discount adjusted later and a row saved and adjusted take numbers on
        NormalRow = None,
        DiscountRow = Discount,
        Adjustment = Adjust,
        Async_Discount = 7,
        SaveAndAdjust = 8,
        // what the window writes into a bill's iRefType: an adjustment against a bill (2) or
        // against an advance (5), as ReferenceType gives them
        AdjustAgainstBill = 2,
        AdjustAgainstAdvance = 5,
    }
}
