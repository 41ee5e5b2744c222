/*
 * Defines the serializable data shapes passed around the transaction layer. These cover EDI export
 * templates with their report sections, transaction sets and per-field transforms, plus repost
 * options and stock and hold-stock records. They also cover the warehouse bin, skid and product
 * breakdowns, authorization and pay-now tokens, document and line status, and bill-wise adjustment
 * filters. Most types carry [DataContract] with [DataMember] on their properties, so a
 * DataContractSerializer sends only the marked members; the rest are plain [Serializable] classes.
 * The only behaviour is FTransUtils.ProcessAfterLoading, which rewrites the signs of amounts and
 * quantities on a loaded Transaction in place according to its voucher type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.RD.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// EDIData is the root of an export definition. ReportSectionData holds ReportData sections
    /// directly. Each TransactionSetData entry carries its own Filter and its own DivisionWiseData
    /// sections, so the same ReportData shape appears at two levels of the tree.
    /// </summary>
    [DataContract]
    [Serializable]
    public class EDIData
    {
        [DataMember]
        public int TemplateId { get; set; }

        [DataMember]
        public string TemplateName { get; set; }

        [DataMember]
        public TemplateFormat TemplateFormat { get; set; }

        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public string Server { get; set; }

        [DataMember]
        public string LoginId { get; set; }

        [DataMember]
        public string LoginPwd { get; set; }

        [DataMember]
        public string SMSUrl { get; set; }

        [DataMember]
        public string EmailId { get; set; }

        /// <summary>
        /// FieldSeparator is a single char while LineSeparator is a string, so a line break of more
        /// than one character can be stored but a field delimiter cannot.
        /// </summary>
        [DataMember]
        public char FieldSeparator { get; set; }

        [DataMember]
        public string LineSeparator { get; set; }

        [DataMember]
        public EDIExportOptions ExportOptions { get; set; }

        [DataMember]
        public bool IsDontStartNewLine { get; set; }

        [DataMember]
        public string FileName { get; set; }

        /// <summary>
        /// The array members of this class have no initializer, so they stay null until set or
        /// deserialized, and code reading them has to allow for null.
        /// </summary>
        [DataMember]
        public VWVoucherSeries[] FileNameFormat { get; set; }

        [DataMember]
        public ReportData[] ReportSectionData { get; set; }

        [DataMember]
        public TransactionSetData[] TransactionSetData { get; set; }
    }

    /// <summary>
    /// One section of field entries in TranGridInfo, tagged with a transaction set number, a
    /// DivisionType and a Conditional flag; it is reused both at the top of EDIData and inside each
    /// TransactionSetData.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ReportData
    {
        [DataMember]
        public int TransactionSetNumber { get; set; }

        [DataMember]
        public DivisionType DivisionType { get; set; }

        [DataMember]
        public bool Conditional { get; set; }

        [DataMember]
        public TranGridInfo[] TranGridInfo { get; set; }
    }

    [DataContract]
    [Serializable]
    public class TransactionSetData
    {
        [DataMember]
        public int TransactionSetNumber { get; set; }

        [DataMember]
        public int TransactionSet { get; set; }

        [DataMember]
        public AdvanceFilterQuery[] Filter { get; set; }

        [DataMember]
        public ReportData[] DivisionWiseData { get; set; }
    }

    /// <summary>
    /// Describes one output field by its type ids, a FieldValue, a Length and an optional nested
    /// TransformData; a null Transform simply means none is attached.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TranGridInfo
    {
        [DataMember]
        public int FieldType { get; set; }

        [DataMember]
        public MasterDataType DataType { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string FieldValue { get; set; }

        [DataMember]
        public int Length { get; set; }

        [DataMember]
        public TransformData Transform { get; set; }
    }

    /// <summary>
    /// Holds lookup settings (Table, ValueField, TextField), a FixedData list of id/name pairs and
    /// a FromCharPosition/ToCharPosition range together in one object. The class does not check
    /// which of these are filled for a given TransformType, so that choice rests with the code
    /// reading it.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TransformData
    {
        [DataMember]
        public TransformType TransformType { get; set; }

        [DataMember]
        public int Table { get; set; }

        [DataMember]
        public int ValueField { get; set; }

        [DataMember]
        public int TextField { get; set; }

        [DataMember]
        public IdNamePair[] FixedData { get; set; }

        [DataMember]
        public int FromCharPosition { get; set; }

        [DataMember]
        public int ToCharPosition { get; set; }
    }

    /// <summary>
    /// Unlike most types here this class has no [DataContract], and FromDate and ToDate are long,
    /// not the int dates used by the other types in this file.
    /// </summary>
    public class EDISchedule
    {
        public long FromDate { get; set; }
        public long ToDate { get; set; }
        public TaskSchedule Schedule { get; set; }
    }

    /// <summary>
    /// State lives in public fields rather than properties.
    /// </summary>
    public class VoucherFieldData
    {
        public int iVoucherType;
        public List<IdNamePair> lstHeaderFlds;
        public List<IdNamePair> lstBodyFlds;
        public List<IdNamePair> lstFooterFlds;
        public List<IdNamePair> lstScreenFlds;

        /// <summary>
        /// The constructor creates all four lists empty, so callers can Add to them at once without
        /// a null check, and iVoucherType starts at 0.
        /// </summary>
        public VoucherFieldData()
        {
            iVoucherType = 0;
            lstHeaderFlds = new List<IdNamePair>();
            lstBodyFlds = new List<IdNamePair>();
            lstFooterFlds = new List<IdNamePair>();
            lstScreenFlds = new List<IdNamePair>();
        }
    }

    #region RePostData

    [Serializable]
    public class RePostData
    {
        [DataMember]
        public Int32 StartDate { get; set; }

        [DataMember]
        public Int32 EndDate { get; set; }

        [DataMember]
        public Boolean IgnoreStockTransfer { get; set; }

        [DataMember]
        public Boolean FAInv { get; set; }

        /// <summary>
        /// Vouchers has no initializer, so it is null unless the caller sets it; an empty array and
        /// null are different inputs for whatever reads this object.
        /// </summary>
        [DataMember]
        public Int32[] Vouchers { get; set; }

        [DataMember]
        public bool StartFresh { get; set; }

        [DataMember]
        public Int32 Date { get; set; }

        [DataMember]
        public Int32 Time { get; set; }

        [DataMember]
        public Boolean Detailed { get; set; }

        [DataMember]
        public Boolean OverWrite { get; set; }

        [DataMember]
        public Boolean ReCalcFormulaOnly { get; set; }

        [DataMember]
        public Boolean ReCheckLinks { get; set; }
    }
    
    #endregion

    #region TagwiseBalance

    /// <summary>
    /// Quantity, ReservedQuantity, Rate and Value are independent decimals; nothing here keeps
    /// Value equal to Quantity times Rate, so the producer must set each one.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TagwiseBalance
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public decimal ReservedQuantity { get; set; }

        [DataMember]
        public decimal Rate { get; set; }

        [DataMember]
        public decimal Value { get; set; }


    }
    #endregion

    #region ProductCostCalcutation
    [DataContract]
    [Serializable]
    public class CurrentRate
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int ItemId { get; set; }

        [DataMember]
        public int EffectiveDate { get; set; }

        /// <summary>
        /// Rate is a double while most money fields in this file are decimal, so moving a value
        /// between them needs an explicit cast in C#.
        /// </summary>
        [DataMember]
        public double Rate { get; set; }
    }
    #endregion

    #region Hold Stock

    /// <summary>
    /// Records one held quantity for a user, item, warehouse and bin, stamped with int Date and
    /// Time and a Hold flag; HoldStockInput below carries a date range with the same warehouse, bin
    /// and user keys.
    /// </summary>
    [DataContract]
    [Serializable]
    public class HoldStock
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int ItemId { get; set; }

        [DataMember]
        public int WarehouseId { get; set; }

        [DataMember]
        public int BinId { get; set; }

        [DataMember]
        public int Date { get; set; }

        [DataMember]
        public int Time { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public int BinCapacity { get; set; }

        [DataMember]
        public bool Hold { get; set; }
    }

    [DataContract]
    [Serializable]
    public class HoldStockInput
    {
        [DataMember]
        public int StartDate { get; set; }

        [DataMember]
        public int EndDate { get; set; }

        [DataMember]
        public int WarehouseId { get; set; }

        [DataMember]
        public int BinId { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }

    #endregion

    /// <summary>
    /// Top of the bin view. Each bin nests WMSBinSkidDetail entries, and each of those nests
    /// WMSSkidProductDetail entries, so Stock appears per bin, per skid in the bin and per product
    /// on the skid.
    /// </summary>
    [Serializable]
    public class WMSBinDetail
    {
        public int BinId { get; set; }
        public string BinName { get; set; }
        public string WarehouseName { get; set; }
        public decimal Stock { get; set; }
        public decimal ReservedStock { get; set; }

        public WMSBinSkidDetail[] SkidDetails { get; set; }


    }

    /// <summary>
    /// Skid-first view, naming the bin and warehouse on the skid itself. Its products use the same
    /// WMSSkidProductDetail type as the bin view. BatchId is int here while
    /// WMSSkidProductDetail.BatchId is long.
    /// </summary>
    [Serializable]
    public class WMSSkidDetail
    {
        public int SkidId { get; set; }
        public string SkidNo { get; set; }

        public int BinId { get; set; }
        public string BinName { get; set; }
        public string WarehouseName { get; set; }
        public int BatchId { get; set; }
        public string BatchNo { get; set; }
        public decimal Stock { get; set; }
        public decimal ReservedStock { get; set; }

        public WMSSkidProductDetail[] ProductDetails { get; set; }
        

    }
    /// <summary>
    /// Item-first view: totals for the item plus WMSBinProductDetail rows, each naming a bin, skid,
    /// allocation, lot and batch with its own stock, and ProductFields as extra id/name pairs.
    /// </summary>
    [Serializable]
    public class WMSItemDetail
    {
        public decimal Stock { get; set; }
        public decimal ReservedStock { get; set; }

        public WMSBinProductDetail[] BinDetails { get; set; }

        
        public IdNamePair[] ProductFields { get; set; }
      

    }
    [Serializable]
    public class WMSSkidProductDetail
    {
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public long BatchId { get; set; }
        public string BatchNo { get; set; }
        public int AllocationId { get; set; }
        public long LotNo { get; set; }
        public string AllocationName { get; set; }
        public int StatusFlag { get; set; }
        public int ExpiryDate { get; set; }
        public int ManufacturingDate { get; set; }
        public decimal Stock { get; set; }
        public IdNamePair[] ProductFields { get; set; }

    }
    [Serializable]
    public class WMSBinProductDetail
    {
        public int BinId { get; set; }
        public string BinName { get; set; }
        public int StatusFlag { get; set; }

        public int SkidId { get; set; }
        public string SkidName { get; set; }
        public int AllocationId { get; set; }

        public long LotNo { get; set; }
        public string AllocationName { get; set; }
        public long BatchId { get; set; }
        public string BatchNo { get; set; }
        public string WarehouseName { get; set; }

        
        public decimal Stock { get; set; }
        public decimal ReservedStock { get; set; }
        /// <summary>
        /// Distance is carried as a plain int on each row; nothing in this type computes or orders
        /// by it.
        /// </summary>
        public int Distance { get; set; }
        public int ExpiryDate { get; set; }
        public int ManufacturingDate { get; set; }
    }
    [Serializable]
    public class WMSBinSkidDetail
    {
        public int SkidId { get; set; }
        public string SkidNo { get; set; }
        public decimal Stock { get; set; }
        public WMSSkidProductDetail[] ProductDetails { get; set; }
        

    }

    [Serializable]
    public class DataLinkInput
    {
        public int ProductId { get; set; }
        public string VoucherNo { get; set; }
        public int VoucherType { get; set; }
        public decimal Quantity { get; set; }
        /// <summary>
        /// LinkValues has no initializer, so it is null until the caller assigns a list.
        /// </summary>
        public List<LongIdNamePair> LinkValues { get; set; }
    }

    /// <summary>
    /// Pairs a Transaction with its VoucherPostStatus so both travel as one object.
    /// </summary>
    [Serializable]
    public class VoucherThreadStatus
    {
        public Transaction Trans { get; set; }
        public VoucherPostStatus PostStat { get; set; }
    }

    [Serializable]
    public class AuthorizationTokenData
    {
        public int TokenId { get; set; }
        public int UserId { get; set; }
        public int CompanyId { get; set; }
    }

    [Serializable]
    public class PayNowTokenData
    {
        public int BodyId { get; set; }
        public int CustomerId { get; set; }
        public long RefId { get; set; }
        public decimal Amount { get; set; }
        public string ReferenceNo { get; set; }
        public int CompanyId { get; set; }
    }

    [Serializable]
    public class AuthEmail
    {
        public string Token { get; set; }
        public string EMailId { get; set; }
        public string Message { get; set; }
    }

    [Serializable]
    public class AuthMailDetails
    {
        public Transaction Trans { get; set; }
        public SMTPSettings MailSetting { get; set; }
        public int LayoutId { get; set; }
        /// <summary>
        /// Emails is a public field, not a property.
        /// </summary>
        public List<AuthEmail> Emails;
        public int CompanyId { get; set; }
        public int UserId { get; set; }
        public string Subject { get; set; }
        public bool Rejected { get; set; }

        /// <summary>
        /// The constructor creates the Emails list empty, so AuthEmail entries can be added
        /// directly without a null check.
        /// </summary>
        public AuthMailDetails()
        {
            Emails = new List<AuthEmail>();
        }
    }

    #region DocInfo
    /// <summary>
    /// Dates and times are kept as separate Int32 values. PrevAuthUsers, NextAuthUsers and
    /// RejectedUsers are each a single string, not a list.
    /// </summary>
    [Serializable]
    public class DocInfo
    {
        public Int32 Date { get; set; }
        public Int32 CreatedDate { get; set; }
        public Int32 CreatedTime { get; set; }
        public Int32 ModifiedDate { get; set; }
        public Int32 ModifiedTime { get; set; }
        public Int32 ModifiedCount { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public Int32 PrintCount { get; set; }
        public Int32 EmailCount { get; set; }
        public Boolean Amended { get; set; }
        public Boolean Suspended { get; set; }
        public decimal Net { get; set; }
        public string Currency { set; get; }
        public string PrevAuthUsers { set; get; }
        public string NextAuthUsers { set; get; }
        public string RejectedUsers { set; get; }
        public string AuthStatus { get; set; }
        public int LineCount { get; set; }
        public BillStatus Bill_Status { get; set; }
    }

    [Serializable]
    public class LineInfo
    {
        /// <summary>
        /// ClosedBy starts non-null on every new LineInfo, while CloseDate stays 0 and CloseTime
        /// keeps its type's default.
        /// </summary>
        public LineInfo()
        {
            ClosedBy = "";
        }

        public long TransactionId { get; set; }
        public _AuthStatus AuthStatus { get; set; }
        public byte LinkStatus { get; set; }
        public string ClosedBy { get; set; }
        public Int32 CloseDate { get; set; }
        public Time CloseTime { get; set; }
        public decimal Base { get; set; }
        public decimal Consumed { get; set; }
    }

    [Serializable]
    public class StockRevaluationBatchData
    {
        public long BatchId { get; set; }
        public string BatchNo { get; set; }
        public decimal BalanceQty { get; set; }
        public decimal BalanceStockValue { get; set; }
        public decimal BatchRate { get; set; }
    }

    [Serializable]
    public class OtherWarehouseInfo
    {
        public long Id { get; set; }
        public int iIssueWH { get; set; }
        public int iReceiptWH { get; set; }
        public bool bIssueId { get; set; }
        public bool bLinkRow { get; set; }
    }

    [Serializable]
    public class EmailSent
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string SentBy { get; set; }
        public int Date { get; set; }
        public int Time { get; set; }
    }

    #endregion

    /// <summary>
    /// A stateless static helper; its method takes a Transaction, changes it in place and returns
    /// the same reference.
    /// </summary>
    public static class FTransUtils
    {
        /// <summary>
        /// After Loading Transaction Object Need to call this to make the show of values depending upon the VoucherType
        /// </summary>
        public static Transaction ProcessAfterLoading(Transaction objTrans)
        {
            // Each flag is computed once from the header's voucher type before the loop.
            // bIsItSales excludes transfers, so the quantity step further down never runs for a
            // transfer voucher. Header and BodyData are read without null checks, so both must be
            // set.
            bool bIsItSales = (FConvert.IsItSales(objTrans.Header.VoucherType) && !FConvert.IsItTransfer(objTrans.Header.VoucherType));
            bool bIsItNegative = FConvert.IsItNegative(objTrans.Header.VoucherType);
            bool bIsItInwardTransfer = FConvert.IsItInwardVoucher(objTrans.Header.VoucherType);
            // Because every row is changed in place, a second call on the same transaction flips
            // the non-transfer signs back, so this should run once per load.
            for (int i = 0; i < objTrans.BodyData.Length; i++)
            {
                // Transfer vouchers take the absolute value of slots 0 and 1 in both
                // OriginalAmounts and Amounts, so a row of -250 and 0 becomes 250 and 0. Both
                // arrays need at least two entries here.
                if (FConvert.IsItTransfer(objTrans.Header.VoucherType))
                {
                    objTrans.BodyData[i].OriginalAmounts[0] = Math.Abs(objTrans.BodyData[i].OriginalAmounts[0]);
                    objTrans.BodyData[i].Amounts[0] = Math.Abs(objTrans.BodyData[i].Amounts[0]);
                    objTrans.BodyData[i].OriginalAmounts[1] = Math.Abs(objTrans.BodyData[i].OriginalAmounts[1]);
                    objTrans.BodyData[i].Amounts[1] = Math.Abs(objTrans.BodyData[i].Amounts[1]);
                }
                else if (bIsItNegative)
                {
                    // A negative voucher type negates only slot 0 of each array, so 100 becomes
                    // -100 while slot 1 stays as loaded. This branch needs just one entry per
                    // array.
                    objTrans.BodyData[i].OriginalAmounts[0] *= -1;
                    objTrans.BodyData[i].Amounts[0] *= -1;
                }
                else
                {
                    // Every other voucher type negates slot 1 instead, so 40 in OriginalAmounts[1]
                    // becomes -40 and slot 0 is untouched.
                    objTrans.BodyData[i].OriginalAmounts[1] *= -1;
                    objTrans.BodyData[i].Amounts[1] *= -1;
                }

                // Quantities change sign only for non-transfer sales rows that have Sales data and
                // whose voucher type, masked with 65280, differs from 2816. The mask keeps bits 8
                // to 15, so a type of 2817 masks to 2816 and skips this step, while 2561 masks to
                // 2560 and goes on.
                if (bIsItSales && objTrans.BodyData[i].Sales != null && (objTrans.Header.VoucherType & 65280) != 2816)
                {
                    // Inward vouchers keep every sales quantity as loaded, since each negation in
                    // this block, batch and bin quantities included, is guarded by the same flag.
                    if (!bIsItInwardTransfer)
                    {
                        // The three quantities flip together so they keep the same sign relation,
                        // for example 5, 10 and 5 become -5, -10 and -5.
                        objTrans.BodyData[i].Sales.Quantity *= -1;
                        objTrans.BodyData[i].Sales.AlternateQuantity *= -1;
                        objTrans.BodyData[i].Sales.BaseQuantity *= -1;
                    }
                    // The batch quantity flips only when a BatchNo object is present; a null
                    // BatchNo is skipped rather than dereferenced.
                    if (objTrans.BodyData[i].Sales.BatchNo != null && !bIsItInwardTransfer)
                        objTrans.BodyData[i].Sales.BatchNo.Qty *= -1;
                    // Bin rows are flipped one by one only when BinsData exists and has entries,
                    // so a sales row without bins passes through with no error.
                    if (objTrans.BodyData[i].Sales.BinsData != null && objTrans.BodyData[i].Sales.BinsData.Length > 0 && !bIsItInwardTransfer)
                    {
                        for (int iCount = 0; iCount < objTrans.BodyData[i].Sales.BinsData.Length; iCount++)
                            objTrans.BodyData[i].Sales.BinsData[iCount].Quantity *= -1;
                    }
                }
            }
            return objTrans;
        }
    }

    [Serializable]
    [DataContract]
    public class RepostHeaderIds
    {
        [DataMember]
        public int iHeaderId { get; set; }

        [DataMember]
        public int iCount { get; set; }
    }

    /// <summary>
    /// A [DataContract] class whose properties wrap private fields.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DeptAppropriation
    {
        private int m_iId;
        private double m_dValue;

        public DeptAppropriation() { }
        /// <summary>
        /// Fills the same fields the properties read, so new DeptAppropriation(7, 0.25) reads back
        /// DeptId 7 and Value 0.25.
        /// </summary>
        public DeptAppropriation(int iDeptId, double dValue)
        {
            m_iId = iDeptId;
            m_dValue = dValue;
        }
        /// <summary>
        /// [DataMember] sits on the properties, so the serialized names are DeptId and Value, not
        /// the private field names.
        /// </summary>
        [DataMember]
        public int DeptId
        {
            get { return m_iId; }
            set { m_iId = value; }
        }

        [DataMember]
        public double Value
        {
            get { return m_dValue; }
            set { m_dValue = value; }
        }
    }


    /// <summary>
    /// Links one body row to a tag, account and product under a master type, all as int ids;
    /// BreakUpFilter below mirrors the tag, account and product part.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BreakUp
    {
        [DataMember]
        public int iBodyId { get; set; }

        [DataMember]
        public int iMasterTypeId { get; set; }

        [DataMember]
        public int iTagId { get; set; }

        [DataMember]
        public int iAccountId { get; set; }

        [DataMember]
        public int iProductId { get; set; }

    }

    /// <summary>
    /// Each entry names one voucher by Ref and VoucherNo with the Amount, CurrencyId and RefType
    /// byte for it; BillFilter carries a list of these.
    /// </summary>
    public class BillWiseAdjustVouches
    {
        [DataMember]
        public long Ref { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public int CurrencyId { get; set; }

        [DataMember]
        public byte RefType { get; set; }
    }

    /// <summary>
    /// Gathers the filter inputs for bills: customer, amount, currencies and rates, dates, break-up
    /// filters, and pending voucher and reference lists.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BillFilter
    {
         /// <summary>
         /// RefType carries no [DataMember], so a DataContractSerializer leaves it out and the
         /// receiver sees the enum's default; iLocalCurrencyId below is treated the same way.
         /// </summary>
         public RefType RefType { get; set; }


         [DataMember]
         public int iShowBills { get; set; }

         [DataMember]
         public int iMasterTypeId { get; set; }

         [DataMember]
         public BreakUpFilter[] BreakUpFilter { get; set; }

         [DataMember]
         public int iBodyId { get; set; }

         [DataMember]
         public int iCustomerId { get; set; }

         [DataMember]
         public decimal dAmount { get; set; }

         [DataMember]
         public int iBaseCurrencyId { get; set; }

         [DataMember]
         public int iCurrencyId { get; set; }

         public int iLocalCurrencyId { get; set; }

         [DataMember]
         public int iHeaderId { get; set; }

         [DataMember]
         public decimal dRate { get; set; }

         [DataMember]
         public decimal dLocalRate { get; set; }

         [DataMember]
         public long iInvoiceDate { get; set; }

         [DataMember]
         public int iDate { get; set; }

         [DataMember]
         public bool bHeaderId { get; set; }

         [DataMember]
         public bool bPendingInvoice { get; set; }

         [DataMember]
         public bool bMaintainInInvoiceCurrency { get; set; }

         [DataMember]
         public DefaultCurrency DefaultCurrency { get; set; }

         /// <summary>
         /// iYearId is a byte array with no initializer, so it is null unless set.
         /// </summary>
         [DataMember]
         public byte[] iYearId { get; set; }

         [DataMember]
         public AdjustmentFlag iFlag { get; set; }

         [DataMember]
         public string PendingVoucherNos { get; set; }

         [DataMember]
         public string PendingRefNos { get; set; }

         [DataMember]
         public List<BillWiseAdjustVouches> BillWiseAdjustVouches { get; set; }

         /// <summary>
         /// PendingHeaderIds is a single int, while PendingVoucherNos and PendingRefNos beside it
         /// are strings.
         /// </summary>
         [DataMember]
         public int PendingHeaderIds { get; set; }

         [DataMember]
         public int FilterOnCurrencyId { get; set; }

         [DataMember]
         public VTTYPE VoucherType { get; set; }
    }

    [Serializable]
    [DataContract]
    public class BreakUpFilter
    {
        [DataMember]
        public int iTag { get; set; }

        [DataMember]
        public int iAccount { get; set; }

        [DataMember]
        public int iProduct { get; set; }
    }


    /// <summary>
    /// A [DataContract] class whose properties wrap private fields. With [DataMember] on the
    /// properties, the serialized names are NewRefId, AgainstRefId and AdjustedBaseAmt.
    /// </summary>
    [Serializable]
    [DataContract]
    public class NewReferences
    {
        private long iNewRefId;
        private long iAgainstRefId;
        private decimal mAdjustedBaseAmt;

        [DataMember]
        public long NewRefId
        {
            get { return iNewRefId; }
            set { iNewRefId = value; }
        }

        [DataMember]
        public long AgainstRefId
        {
            get { return iAgainstRefId; }
            set { iAgainstRefId = value; }
        }

        [DataMember]
        public decimal AdjustedBaseAmt
        {
            get { return mAdjustedBaseAmt; }
            set { mAdjustedBaseAmt = value; }
        }

    }

    public class References
    {
        private int m_iBodyId;
        private int m_iCode;
        private int m_iTag;
        private int m_dDueDate;

        /// <summary>
        /// m_sNarration is the only field here with an initializer, so it starts non-null; every
        /// other field starts at its type's default of 0 or false.
        /// </summary>
        private string m_sNarration = "";

        private int m_iCurrencyId;
        private int m_iLocalCurrencyId;
        private int m_iTransactionCurrencyId;

        private byte m_iRefType;

        private AdjustmentFlag m_iFlag;

        private decimal m_mBATDBaseCurrency;
        private decimal m_mBATDConversionRate;
        private decimal m_mBATDBillCurrency;
        private decimal m_mExchangeDifference;

        private decimal m_mBATDLocalConversionRate;
        private decimal m_mBATDLocalCurrency;
        private decimal m_mLocalExchangeDiff;
        private bool bNegetiveAmount;
        private bool bMaintainInInviceCurrency;
        private long m_iRef;

    }

}
