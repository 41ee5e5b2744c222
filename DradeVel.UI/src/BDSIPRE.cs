namespace DradeVel.UI
{
    /// <summary>
    /// The e-invoice fields mapping's sections as the mapping stores them (iBDSIPRE, 081's EInvoiceFieldType): billing (buyer) 1, dispatch 2, shipping 3, export 7.
    /// </summary>
    public enum BDSIPRE
    {
        BILLING = 1,
        DISPATCH = 2,
        SHIPPING = 3,
        EXPORT = 7
    }
}
