namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The bank payment class a PDC is converted into (008's PDC conversion compares the type &
    /// 0xFF00): the payment class, as 011's letter-of-credit release tests 0x1300.
    /// </summary>
    public enum ContraPaymentVoucherTypes
    {
        BankPayment = VTTYPE.PAYMENT
    }
}
