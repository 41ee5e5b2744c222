using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// FieldId: the voucher fields the voucher entry screen names this way, with VTFIELDID's numbers
    /// (the header's reference and currency, the body's product).
    /// </summary>
    public enum FieldId
    {
        ReferenceNo = VTFIELDID.VTFIELDID_USERREFERENCE,
        Currency = VTFIELDID.VTFIELDID_CURRENCY,
        ItemName = VTFIELDID.PRODUCT,
    }
}
