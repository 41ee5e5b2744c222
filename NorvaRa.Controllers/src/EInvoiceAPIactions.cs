namespace NorvaRa.Controllers
{
    /// <summary>
    /// The e-invoice access point's actions, sent by name (sAPIaction).
    /// </summary>
    public enum EInvoiceAPIactions
    {
        EWAYBILL
    }
}
