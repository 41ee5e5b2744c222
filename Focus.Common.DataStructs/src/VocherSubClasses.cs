namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The classes (VocherClasses.SubClass of a voucher type) 008's PDC conversion splits its cheque
    /// documents by: payments and receipts (VTTYPE's PAYMENT and RECEIPT).
    /// </summary>
    public enum VocherSubClasses
    {
        Receipt = VTTYPE.RECEIPT,
        Payment = VTTYPE.PAYMENT
    }
}
