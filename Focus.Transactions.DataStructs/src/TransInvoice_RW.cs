using Focus.Common.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// The row's RMA numbers and batch number a product label prints (028's wndproductlabel), by
    /// the voucher body field ids GlobalPref.GetBodyValue reads them by.
    /// </summary>
    public enum TransInvoice_RW
    {
        intRMANo = (int)VTFIELDID.VTFIELDID_RMA,
        intBatchNo = (int)VTFIELDID.VTFIELDID_BATCHNO
    }
}
