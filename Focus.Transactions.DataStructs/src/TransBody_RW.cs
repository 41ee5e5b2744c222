using Focus.Common.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// The body values a product label prints (028's wndproductlabel), as the voucher body field
    /// ids GlobalPref.GetBodyValue reads them by: the quantity, alternate quantity, gross, rate,
    /// unit and item of a row.
    /// </summary>
    public enum TransBody_RW
    {
        intQty = (int)VTFIELDID.QUANTITY,
        intAltQty = (int)VTFIELDID.VTFIELDID_ALTQUANTITY,
        intGrossValue = (int)VTFIELDID.VTFIELDID_ORIGGROSS,
        intRate = (int)VTFIELDID.VTFIELDID_ORIGRATE,
        intUnitName = (int)VTFIELDID.VTFIELDID_QUANTITYUNIT,
        intItemName = (int)VTFIELDID.VTFIELDID_PRODUCT
    }
}
