using Focus.Common.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// The body values a barcode label prints (028's wndPrintBarcode), by the voucher body field
    /// ids GlobalPref.GetBodyValue reads them by (the product labels' TransBody_RW and
    /// TransInvoice_RW), and the formula field (111, as the product labels number it).
    /// </summary>
    public enum BodyFields
    {
        Quantity = (int)TransBody_RW.intQty,
        Alternate_Quantity = (int)TransBody_RW.intAltQty,
        Gross = (int)TransBody_RW.intGrossValue,
        Rate = (int)TransBody_RW.intRate,
        RMA_No = (int)TransInvoice_RW.intRMANo,
        BatchNo = (int)TransInvoice_RW.intBatchNo,
        Unit = (int)TransBody_RW.intUnitName,
        Item = (int)TransBody_RW.intItemName,
        Formula = 111
    }
}
