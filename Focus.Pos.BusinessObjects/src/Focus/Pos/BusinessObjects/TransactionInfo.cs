/*
 * Holds the identifiers and print output of a saved transaction, with no logic of its own. That
 * covers sales and journal ids, voucher numbers and types, print data, socket inputs and QR code
 * content. BillSettlementDetails and RefundSettlementDetails both carry it.
 */
using Focus.Transactions.DataStructs;
using ResPOS;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "WCF Service.")]
    [Serializable]
    [DataContract]
    public class TransactionInfo
    {
        [DataMember]
        public string SalesVoucherNo { get; set; }
        [DataMember]
        public long SalesTransId { get; set; }
        [DataMember]
        public int SalesType { get; set; }
        [DataMember]
        public long JournalTransId { get; set; }
        [DataMember]
        public int JournalType { get; set; }
        [DataMember]
        public string JournalVoucherNo { get; set; }
        [DataMember]
        public string PreOrderVoucherNo { get; set; }
        /// <summary>
        /// TransIds can be null, and nothing here relates it to SalesTransId or JournalTransId.
        /// </summary>
        [DataMember]
        public long[] TransIds { get; set; }
        /// <summary>
        /// This is the only member without DataMember, so a data contract serializer skips it and
        /// the receiving side always reads zero. Binary serialization through Serializable still
        /// writes it.
        /// </summary>
        public int HeaderId { get; set; }
        [DataMember]
        public int SavedTime { get; set; }
        [DataMember]
        public string PrintDocumentResponse { get; set; }
        [DataMember]
        public APIPrinterAndPDFInfo[] OrderAndPrintBillPDFs { get; set; }
        [DataMember]
        public PrintData objOrderPrintingData { get; set; }
        [DataMember]
        public PrintData objBillPrintPrintingData { get; set; }
        [DataMember]
        public Focus.RD.DataStructs.POSSocketInput OrderSocketInput { get; set; }
        [DataMember]
        public Focus.RD.DataStructs.POSSocketInput BillSocketInput { get; set; }
        [DataMember]
        public string VATQrCodeBase64 { get; set; }
        [DataMember]
        public List<POSQRCodeDefinitionHeader> POSQRCodeDefinitionHeader { get; set; }
    }
}
