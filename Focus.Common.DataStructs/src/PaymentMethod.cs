namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A hire-purchase down payment's mode (HPDownPayment.PaymentType), as 028's
    /// ucHirePurchaseCtrl fills the payment from its boxes: 1 cash, 2 cheque, 3 card, 4 gift
    /// coupon, 5 gift card; 0 is the "Select" entry of its mode list.
    /// </summary>
    public enum PaymentMethod
    {
        Select = 0,
        Cash = 1,
        Cheque = 2,
        Card = 3,
        GiftCoupon = 4,
        GiftCard = 5
    }
}
