/*
 * Holds a posting outcome: a ResultInfoPos result, iKOTId, voucher number, created transaction
 * ids, void failures and voided ids, and print data and printer details for order and bill.
 * VoucherSavingResultPos collects these in its arrData list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.RD.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PostingResultPos
    {
        [DataMember]
        public ResultInfoPos Result { get; set; }
        [DataMember]
        public int iKOTId { get; set; }
        [DataMember]
        public string sVoucherNo { get; set; }
        [DataMember]
        public long[] arrTransIds { get; set; }
        [DataMember]
        public List<ResultInfoPos> arrVoidFailures { get; set; }
        [DataMember]
        public List<long> arrVoidTransIds { get; set; }
        [DataMember]
        public string sTokenNumber { get; set; }
        [DataMember]
        public PrintDataPos objBillPrintPrintingData { get; set; }
        [DataMember]
        public PrintDataPos objOrderPrintingData { get; set; }
        [DataMember]
        public List<APIPrinterAndPDFInfo> lstPDFInfo { get; set; }
        /// <summary>
        /// lstBodyIds and arrActualBodyIds have no DataMember, so a data-contract round trip
        /// returns them as null.
        /// </summary>
        public List<int> lstBodyIds { get; set; }
        public int[] arrActualBodyIds { get; set; }
        [DataMember]
        public POSPrinterDetails OrderPosPrintDetails { get; set; }
        [DataMember]
        public POSPrinterDetails BillPosPrintDetails { get; set; }
        [DataMember]
        public POSSocketInput OrderSocketInput { get; set; }
        [DataMember]
        public POSSocketInput BillSocketInput { get; set; }
    }
}
