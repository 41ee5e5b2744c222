/*
 * Records the outcome for one voucher. It holds acknowledgement number and date, IRN, signed
 * payloads, cancel date and a status, then e-way bill number, dates and a separate status.
 */
namespace TelbeDex
{
    public class GenEInvoiceData
    {
        public int iId { get; set; }
        public int iEInvoiceId { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherNo { get; set; }
        public string sEInvAckNo { get; set; }
        public string sEInvAckDt { get; set; }
        public string sEInvIRN { get; set; }
        public string sEInvSignedInvoice { get; set; }
        public string sEInvSignedQRCode { get; set; }
        public string sEInvCancelDate { get; set; }
        /// <summary>
        /// iStatus and iEWayBillStatus are separate ints, so the two outcomes are tracked
        /// independently; both start at 0.
        /// </summary>
        public int iStatus { get; set; }

        public string sEWayBillNo { get; set; }
        public string sEWayBillGenDt { get; set; }
        public string sEWayBillValiduptoDt { get; set; }
        public string sEWayBillCancelDate { get; set; }
        public int iEWayBillStatus { get; set; }

        /// <summary>
        /// iGenType is an int with no values defined in this class.
        /// </summary>
        public int iGenType { get; set; }
    }
}
