/*
 * Declares serializable data carriers for a bill settlement, with no logic in any of them.
 * BillSettlementDetails gathers one settlement's transactions, member, voucher, delivery,
 * production and printing data. VATQrCode holds the QR code text fields, TagValue pairs an integer
 * tag with a string, and PrinterInfo names a printer, a format and a page count. A data contract
 * serializer writes only the members marked DataMember.
 */
using Focus.Transactions.DataStructs;
using ResPOS;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Windows;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// No member has an initializer, and a data contract serializer does not run constructors, so
    /// every list, array and reference member arrives null unless the sender set it. Check these
    /// before iterating.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "WCF Service.")]
    [Serializable]
    [DataContract]
    public class BillSettlementDetails
    {
        [DataMember]
        public string TransactionUniqueSeriesNo { get; set; }
        [DataMember]
        public long LastTransactionId { get; set; }
        /// <summary>
        /// This is a public field rather than a property, but DataMember applies to fields too, so
        /// it is serialized like the properties around it under the same contract name.
        /// </summary>
        [DataMember]
        public int TypeOfPosting;
        /// <summary>
        /// The backing field is hidden from the debugger so only OutletId shows there, and the
        /// property reads and writes it with no check.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _OutletId;
        [DataMember]
        public int OutletId { get { return _OutletId; } set { _OutletId = value; } }
        [DataMember]
        public int DiscountVoucherValidTo { get; set; }
        [DataMember]
        public UpdateGvAndCreditNot GvCreditNotePoints { get; set; }
        [DataMember]
        public List<DiscountVoucherSale> DVSaleDetails { get; set; }
        [DataMember]
        public HomeDelivery HomeDeliveryDet { get; set; }
        [DataMember]
        public HomeDelivery HomeDeliveryFeedbackDet { get; set; }
        [DataMember]
        public MemberPoints MemberPointsDet { get; set; }
        [DataMember]
        public CustTransSchemesApplied TransSchemesApplied { get; set; }
        [DataMember]
        public long TransactionId { get; set; }
        [DataMember]
        public bool Revert { get; set; }
        [DataMember]
        public ModuleType ModuleType { get; set; }
        [DataMember]
        public TableStatusBillPrint TableStatus { get; set; }
        [DataMember]
        public string PosSalesVoucherNo { get; set; }
        [DataMember]
        public TransactionInfo TransactionInfo { get; set; }
        [DataMember]
        public MemberDetails MemberDetails { get; set; }
        [DataMember]
        public List<ActionsApproved> ActionsApprovedBy { get; set; }
        [DataMember]
        public List<CreditSalesMemberPoints> CreditSalesMemberPoints { get; set; }
        [DataMember]
        public Transaction PosSalesTransaction { get; set; }
        [DataMember]
        public Transaction CreditNoteTransaction { get; set; }
        [DataMember]
        public Transaction PreOrderTransaction { get; set; }
        [DataMember]
        public bool IsPreviousYear { get; set; }
        [DataMember]
        public PreOrderDetails PrevPreOrderDetails { get; set; }
        [DataMember]
        public List<VoucherPos> ResPosTransactions { get; set; }
        [DataMember]
        public List<Voucher> ResPosDirectTransactions { get; set; }
        [DataMember]
        public List<Focus.MRP.DataStructs.ProductionOrderBody> ProductionOrdersBody { get; set; }
        [DataMember]
        public int PosVoucherType { get; set; }
        [DataMember]
        public int CounterId { get; set; }
        [DataMember]
        public bool IsPreOrderHomeDelivery { get; set; }
        [DataMember]
        public PreOrderDetails SelectedPreOrderDetails { get; set; }
        [DataMember]
        public PosShortcuts ShortCutId { get; set; }
        [DataMember]
        public bool RaiseMakeToOrderInPreOrderMode { get; set; }
        [DataMember]
        public bool PostProductionProcessAtDayEnd { get; set; }
        [DataMember]
        public bool CounterWise { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public bool DisableProductionProcessForThisOrderType { get; set; }
        /// <summary>
        /// The elements are typed object, so a data contract serializer can write only values whose
        /// runtime types it knows as known types. An element of any other type makes serialization
        /// fail.
        /// </summary>
        [DataMember]
        public object[] AdvancedPrintingParams { get; set; }
        [DataMember]
        public BillPrinting BillPrintData { get; set; }
        [DataMember]
        public List<Focus.Common.DataStructs.TemplateFields> BodyExtraTemplateFieldsForPrint { get; set; }
        [DataMember]
        public int PrintFormatId { get; set; }
        [DataMember]
        public decimal NetAmt { get; set; }
        [DataMember]
        public int CustomerId { get; set; }
        [DataMember]
        public bool SelectCounterToPostForAllDevice { get; set; }
        [DataMember]
        public AccountLedgerBalance TopupAccountDets { get; set; }
        [DataMember]
        public bool EditCollectedPreorderPayment { get; set; }
        /// <summary>
        /// VATQrCode is also used by RefundSettlementDetails, so a member added to it appears in
        /// both settlement contracts.
        /// </summary>
        [DataMember]
        public VATQrCode VatQrCode { get; set; }
    }

    /// <summary>
    /// Every member, including the date and the amounts, is a string. Formatting is left to whoever
    /// fills it, and nothing here parses or checks the values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class VATQrCode
    {
        [DataMember]
        public string SellerName { get; set; }
        [DataMember]
        public string SellerTaxCodeVATTRN { get; set; }
        [DataMember]
        public string DateTime { get; set; }
        [DataMember]
        public string TotalAmountincludingVAT { get; set; }
        [DataMember]
        public string VATAmount { get; set; }
        [DataMember]
        public string CurrencyCode { get; set; }
    }

    /// <summary>
    /// Neither member is checked. A missing Value deserializes as null and a missing Tag as zero.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TagValue
    {
        [DataMember]
        public int Tag { get; set; }
        [DataMember]
        public string Value { get; set; }

    }

    /// <summary>
    /// This class has no DataContract or Serializable attribute. When it is held in a DataMember
    /// such as PaymentDetails.PrinterInfoDets, a data contract serializer writes all of its public
    /// read/write properties instead.
    /// </summary>
    public class PrinterInfo
    {
        public string PrinterName { get; set; }
        public int PrintFormatId {  get; set; }
        public int NoOfPages { get; set; }
    }
}
