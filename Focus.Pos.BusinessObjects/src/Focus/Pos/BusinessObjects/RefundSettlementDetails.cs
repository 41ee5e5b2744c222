/*
 * Bundles the data of a refund settlement in one data contract with no logic. It holds the sales
 * return, preorder and journal transactions, credit note and gift voucher data, member points to
 * revert, card and e-payment details, credit sale headers, approvals and print data. A reference
 * member the sender leaves out deserializes as null, and a number as zero. TransactionInfo and
 * VatQrCode are the same types that BillSettlementDetails uses, so changes to them reach both
 * contracts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Focus.Transactions.DataStructs;
using ResPOS;

namespace Focus.Pos.BusinessObjects
{
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "WCF Service.")]
    [Serializable]
    [DataContract]
    public class RefundSettlementDetails
    {
        [DataMember]
        public int OutletId { get; set; }
        [DataMember]
        public GiftVoucherSales GVSalesDetails { get; set; }
        [DataMember]
        public CreditNote CreditNoteDet { get; set; }
        [DataMember]
        public Transaction SalesRetTrans { get; set; }
        [DataMember]
        public Transaction PreOrderTrans { get; set; }
        [DataMember]
        public Transaction JournalEntriesTrans { get; set; }
        [DataMember]
        public MemberPointsAcquired RevertMemberPoints { get; set; }
        /// <summary>
        /// ReturnBillAmount and BillAmount are stored side by side. No member derives one from the
        /// other or checks how they compare, so a pair such as 80 and 100 is kept exactly as given.
        /// </summary>
        [DataMember]
        public decimal ReturnBillAmount { get; set; }
        [DataMember]
        public decimal BillAmount { get; set; }
        [DataMember]
        public int TypeOfPosting { get; set; }
        /// <summary>
        /// This is a bool here, unlike the decimal PaymentDetails.CreditSalePaid.
        /// CreditSaleTransIds is a separate list that nothing ties to this flag.
        /// </summary>
        [DataMember]
        public bool CreditSalePaid { get; set; }
        [DataMember]
        public List<long> CreditSaleTransIds { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public bool IsPreviousYear { get; set; }
        [DataMember]
        public PreOrderDetails PreviousYearPreOrderDetails { get; set; }
        [DataMember]
        public bool IsKOTRaised { get; set; }
        [DataMember]
        public string PosSales_POBillRefNo { get; set; }
        [DataMember]
        public int PosSalesVoucherType { get; set; }
        [DataMember]
        public int WaiterId { get; set; }
        [DataMember]
        public List<ActionsApproved> ActionsApprovedBy { get; set; }
        [DataMember]
        public int VoidRemarksId { get; set; }
        [DataMember]
        public List<CardDetails> CreditCardPaymentDetails { get; set; }
        [DataMember]
        public List<CardDetails> DebitCardPaymentDetails { get; set; }
        [DataMember]
        public List<CardDetails> EPaymentDetails { get; set; }
        /// <summary>
        /// CreditSaleData and BalanceCreditSaleData are two independent headers of the same type,
        /// and nothing links them.
        /// </summary>
        [DataMember]
        public CreditSaleHeader CreditSaleData { get; set; }
        [DataMember]
        public CreditSaleHeader BalanceCreditSaleData { get; set; }
        [DataMember]
        public int CustomerAccountId { get; set; }
        /// <summary>
        /// As with BillSettlementDetails.AdvancedPrintingParams, an element whose runtime type is
        /// not a known type stops a data contract serializer.
        /// </summary>
        [DataMember]
        public object[] AdvancedPrintingParams { get; set; }
        [DataMember]
        public List<DiscountVoucherSale> DiscountVouchersSetExpiry { get; set; }
        [DataMember]
        public EWardAPIInformation EWardAPIInformation { get; set; }
        [DataMember]
        public TransactionInfo TransactionInfo { get; set; }
        [DataMember]
        public VATQrCode VatQrCode { get; set; }
    }
}
