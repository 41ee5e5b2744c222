namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A voucher type's class (its type masked with 0xFF00) as 028's bill adjustment compares it:
    /// VTTYPE's receipt, payment and sales order classes.
    /// </summary>
    public enum VTFAMILY
    {
        RECEIPT = VTTYPE.RECEIPT,
        PAYMENT = VTTYPE.PAYMENT,
        SALESORDER = VTTYPE.SALES_ORDER,
    }
}
