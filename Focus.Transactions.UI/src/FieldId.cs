using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// FieldId: the voucher fields the voucher entry screen names this way, with VTFIELDID's numbers
    /// (the header's reference and currency, the body's product), and the master-name tag.
    /// </summary>
    public enum FieldId
    {
        ReferenceNo = VTFIELDID.VTFIELDID_USERREFERENCE,
        Currency = VTFIELDID.VTFIELDID_CURRENCY,
        ItemName = VTFIELDID.PRODUCT,
        // the tag whose master a master variable's last value is kept per (the masters' name tag);
        // no source gives it: numbered on
        MasterName = 1007,
    }
}
