/*
 * Defines the data shapes exchanged for bank reconciliation and budgets. A BRSGet request carries
 * the filter: company, date range, account, status, paging, grid layout and security rights.
 * BankReconciliationDtls carries back the rows, a generic field list with an object grid, a page
 * count and the balance totals. GridCustomization describes one grid column and is reused by
 * requests, results, saves and bank deposits. The budget classes nest plans, revisions, detail
 * lines and from/to transfer pairs, and ReviseBudget is the only type with logic, deriving its
 * total from its transfer lines. Members without DataMember stay out of data-contract
 * serialization even inside DataContract classes.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Result container for one reconciliation query. The typed rows sit in
    /// BankReconciliationStruct, while Fields and DataArray give a second, untyped view: a list of
    /// field names and a jagged object array. Nothing in the class keeps the two views consistent
    /// with each other or with TotalRecords.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BankReconciliationDtls
    {
        [DataMember]
        public BankReconciliationStruct[] BankReconciliationStruct
        { get; set; }
        [DataMember]
        public string ErrorMessege { get; set; }
        [DataMember]
        public int TotalRecords
        { get; set; }
        [DataMember]
        public Field[] Fields { get; set; }
        /// <summary>
        /// DataArray is a jagged array of object, so a data-contract serializer can only write the
        /// cell values whose runtime types it knows.
        /// </summary>
        [DataMember]
        public object[][] DataArray { get; set; }
        [DataMember]
        public int NumberOfPages { get; set; }
        /// <summary>
        /// The six balance figures are independent decimals. None of them is computed from the rows
        /// or from each other inside this class, so whoever fills the object must set each one.
        /// </summary>
        [DataMember]
        public decimal OpeningBalance { get; set; }
        [DataMember]
        public decimal BookBalance { get; set; }
        [DataMember]
        public decimal OutCredit { get; set; }
        [DataMember]
        public decimal OutDebit { get; set; }
        [DataMember]
        public decimal BankBalance { get; set; }
        [DataMember]
        public decimal ClearedBalance { get; set; }

        /// <summary>
        /// objBRSVoucherType has no DataMember, so a data-contract serializer drops it. Only
        /// serializers that read every field, such as binary serialization under [Serializable],
        /// carry it across.
        /// </summary>
        public BRSVoucherType[] objBRSVoucherType { get; set; }
        [DataMember]
        public bool IsCompanyClosed { get; set; }
        [DataMember]
        public int NoOfDecimalsinTransCurrency { get; set; }
        [DataMember]
        public int NoOfDecimalsinLocalCurrency { get; set; }
        [DataMember]
        public string BRSUser { get; set; }

        [DataMember]
        public int LogId { get; set; }
        [DataMember]
        public ActionSource Source { get; set; }
        [DataMember]
        public int ScreenTypeId { get; set; }
        [DataMember]
        public string ImportFileName { get; set; }

    }
    /// <summary>
    /// The class is marked DataContract, but none of its properties has DataMember, so a
    /// data-contract serializer writes it as an empty object. Binary serialization still keeps all
    /// three values.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BRSVoucherType
    {
        public int iVoucherType { get; set; }
        public string sName { get; set; }
        public string sAbbr { get; set; }
    }
    [DataContract]
    [Serializable]
    public class Field
    {
        [DataMember]
        public string FieldName { get; set; }
    }

    /// <summary>
    /// One reconciliation row. Amount is a double while DebitAmount and CreditAmount are decimals,
    /// and Status is a byte while BRSStatus is a string. These are separate members; none is
    /// derived from another here.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BankReconciliationStruct
    {
        [DataMember]
        public string ErrorMessege { get; set; }
        [DataMember]
        public bool bBrs { get; set; }
        [DataMember]
        public bool IsChecked { get; set; }
        [DataMember]
        public bool SelectAll { get; set; }
        /// <summary>
        /// Date and ClearenceDate are ints while VoucherDate is a string, so the same row holds
        /// dates in two forms that nothing here converts between.
        /// </summary>
        [DataMember]
        public int Date { get; set; }
        [DataMember]
        public string VoucherNo { get; set; }
        [DataMember]
        public int AccountId { get; set; }
        [DataMember]
        public string VoucherType { get; set; }
        [DataMember]
        public string VoucherDate { get; set; }
        [DataMember]
        public string ChequeNo { get; set; }
        [DataMember]
        public string BRSStatus { get; set; }
        [DataMember]
        public byte Status { get; set; }
        [DataMember]
        public int ClearenceDate { get; set; }
        [DataMember]
        public double Amount { get; set; }
        [DataMember]
        public decimal DebitAmount { get; set; }
        [DataMember]
        public decimal CreditAmount { get; set; }
        /// <summary>
        /// TransactionId is a string here but an Int64 in BankDeposit, so passing a value between
        /// the two needs an explicit conversion.
        /// </summary>
        [DataMember]
        public string TransactionId { get; set; }
        [DataMember]
        public int YearId { get; set; }

    }
    /// <summary>
    /// A reduced row shape with the date as a string, holding only a check flag, cheque, voucher
    /// and the two amounts.
    /// </summary>
    [DataContract]
    [Serializable]
    public class FocusData
    {
        [DataMember]
        public bool IsCheck { get; set; }
        [DataMember]
        public string Date { get; set; }
        [DataMember]
        public string ChequeNo { get; set; }
        [DataMember]
        public string VoucherNo { get; set; }
        [DataMember]
        public decimal DebitAmount { get; set; }
        [DataMember]
        public decimal CreditAmount { get; set; }
    }
    /// <summary>
    /// Request for reconciliation data. It combines the filter values, paging, grid layout, company
    /// and year context and the caller's master rights in one object.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BRSGet
    {
        [DataMember]
        public int ScreenTypeId { get; set; }
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string CheckNo { get; set; }
        [DataMember]
        public int CompanyId { get; set; }
        [DataMember]
        public int FromDate { get; set; }
        [DataMember]
        public int ToDate { get; set; }
        [DataMember]
        public int CashOrbankCode { get; set; }
        [DataMember]
        public int SelectionOrder { get; set; }

        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public int RecordsCount { get; set; }

        [DataMember]
        public int Status { get; set; }

        [DataMember]
        public bool ShowConsolidatedData { get; set; }

        [DataMember]
        public GridCustomization[] GridCustomization { get; set; }


        /// <summary>
        /// CallFromMainScreen has no DataMember, so across a data-contract boundary it arrives as
        /// false whatever the sender set.
        /// </summary>
        public bool CallFromMainScreen { get; set; }

        [DataMember]
        public int PageNumber { get; set; }

        [DataMember]
        public int LastRowSequenceId { get; set; }

        [DataMember]
        public int ChequeNumber { get; set; }

        [DataMember]
        public bool IsCompanyClosed { get; set; }

        [DataMember]
        public int LoginYearId { get; set; }

        [DataMember]
        public int YearId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int FaTag { get; set; }
        [DataMember]
        public int InvTag { get; set; }

        /// <summary>
        /// The list of MasterRights is serialized with the request, so it grows the payload by one
        /// entry per item.
        /// </summary>
        [DataMember]
        public List<Common.DataStructs.MasterRights> lstSecurityMasters { get; set; }

        [DataMember]
        public byte DebitCredit { get; set; }

        /// <summary>
        /// DefaultCurrency, AdvancedFilterString and AdvanceFilterQuery have no DataMember. They
        /// are dropped by a data-contract serializer and keep their defaults (null) on the
        /// receiving side.
        /// </summary>
        public string DefaultCurrency { get; set; }

        public string AdvancedFilterString { get; set; }
        [DataMember]
        public int LanguageId { get; set; }
        [DataMember]
        public int DateOption { get; set; }
        public List<Common.DataStructs.AdvanceFilterQuery> AdvanceFilterQuery { get; set; }
        [DataMember]
        public ActionSource Source { get; set; }
        [DataMember]
        public int LogId { get; set; }
        [DataMember]
        public string ImportFileName { get; set; }
    }
    /// <summary>
    /// Describes one grid column, covering its identity, caption, width, position, alignment, data
    /// type and precision. The same type is used for BRSGet, SaveGridCustomization and the tree
    /// layout in BankDeposit.
    /// </summary>
    [DataContract]
    [Serializable]
    public class GridCustomization
    {
        [DataMember]
        public bool Exist { get; set; }
        [DataMember]
        public int ScreenTypeId { get; set; }
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public string InternalFieldName { get; set; }
        [DataMember]
        public string HeaderText { get; set; }
        [DataMember]
        public int Width { get; set; }
        [DataMember]
        public int FieldId { get; set; }
        [DataMember]
        public int ColumnIndex { get; set; }
        [DataMember]
        public int Allignment { get; set; }
        [DataMember]
        public int DataType { get; set; }
        [DataMember]
        public bool IsDuplicate { get; set; }
        [DataMember]
        public bool IsSelected { get; set; }
        [DataMember]
        public string Caption { get; set; }
        [DataMember]
        public int iPrecision { get; set; }
    }
    /// <summary>
    /// Carries a full column set for one screen type when the layout is saved, together with the
    /// action source and log id.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SaveGridCustomization
    {
        [DataMember]
        public GridCustomization[] GridCustomization { get; set; }
        [DataMember]
        public int ScreenTypeId { get; set; }
        [DataMember]
        public ActionSource Source { get; set; }
        [DataMember]
        public int LogId { get; set; }
    }
    [DataContract]
    [Serializable]
    public class GetAllBRSFields
    {
        [DataMember]
        public int ScreenTypeId { get; set; }      
    }

    /// <summary>
    /// Pairs a cheque number as text with a BodyId.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ChequeNumber
    {
        [DataMember]
        public string ChequeNo { get; set; }
        [DataMember]
        public int BodyId { get; set; }
    }
    /// <summary>
    /// This class has no serialization attributes at all, so it is a plain in-process object rather
    /// than a data contract. StartDate and EndDate each sit next to a separate boolean flag, and
    /// nothing here ties a date to its flag.
    /// </summary>
    public class BRSFilterFields
    {
        public int iCompanyId{ get; set; }
        public int CustomerBankID{ get; set; }
        public bool IsStartDateChecked { get; set; }
        public bool IsEndDateChecked { get; set; }
        public int StartDate { get; set; }
        public int EndDate { get; set; }
        public byte DebitCredit { get; set; }
        public int Status { get; set; }
        public int SortOrder { get; set; }
        public bool IsConsolidated { get; set; }
        public byte DatePeriod { get; set; }
    }

    /// <summary>
    /// Bank deposit payload. DataArray is again a jagged object array, and lstTreeCustomization
    /// reuses the GridCustomization column type.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BankDeposit
    {
        [DataMember]
        public object[][] DataArray { get; set; }

        [DataMember]
        public GridCustomization[] lstTreeCustomization { get; set; }

        [DataMember]
        public Int64 TransactionId { get; set; }

        [DataMember]
        public int BankAccId { get; set; }

        [DataMember]
        public int UnDepAccId { get; set; }

        [DataMember]
        public int Date { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public int LoginId { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }

    #region BudgetStructs
    /// <summary>
    /// Root of the budget hierarchy, which has no serialization attributes. A plan holds a list of
    /// revisions, each revision holds a list of BudgetDetails lines, and each line holds its
    /// DbSplit entries.
    /// </summary>
    public class DefineBudget
    {
        public int BudgetId { get; set; }
        public string PlanName { get; set; }
        public int ValidFrom { get; set; }
        public int ValidTo { get; set; }
        public bool IsAuthExist { get; set; }
        public string AuthOrConfirmMsg { get; set; }
        public List<DefineBudgetRevision> lstDefineBudgetRevision { get; set; }
        public List<string> AttachedFiles { get; set; }

    }

    public class DefineBudgetRevision
    {
        public int RevisionId { get; set; }
        public string RevisionNo { get; set; }
        /// <summary>
        /// CreatedDate is a long while Date is an int, so the two fields use different widths.
        /// </summary>
        public long CreatedDate { get; set; }
        public int CreatedBy { get; set; }
        public int Date { get; set; }
        public bool Confirm { get; set; }
        public string Remarks { get; set; }

        public List<BudgetDetails> lstBudgetDetails { get; set; }
    }

    public class BudgetDetails
    {
        public int BudgetDetailId { get; set; }
        public byte BudgetType { get; set; }
        public int AccountId { get; set; }
        public string Account { get; set; }
        public string AccountName { get; set; }
        public int ProductId { get; set; }
        public string Product { get; set; }
        public string ProductName { get; set; }
        public int Tag1 { get; set; }
        public string Tag1Name { get; set; }
        public string Tag1Code { get; set; }
        public int Tag2 { get; set; }
        public string Tag2Name { get; set; }
        public string Tag2Code { get; set; }
        public int Tag3 { get; set; }
        public string Tag3Name { get; set; }
        public string Tag3Code { get; set; }
        public decimal Quantity { get; set; }
        public decimal Value { get; set; }
        public byte Status { get; set; }
        public string StatusName { get; set; }
        public byte SplitType { get; set; }
        public byte SpillOver { get; set; }
        public string Narration { get; set; }

        /// <summary>
        /// Each detail line owns its own list of SplitDBudget entries. SplitType sits beside it as
        /// a separate byte, and nothing here checks the two against each other.
        /// </summary>
        public List<SplitDBudget> DbSplit { get; set; }

    }

    /// <summary>
    /// Inherits every BudgetDetails member, including DbSplit, and adds only BudgetConfirmId.
    /// </summary>
    public class ConfimedBudgetDetails : BudgetDetails
    {
        public int BudgetConfirmId { get; set; }
    }

    /// <summary>
    /// One side of a budget transfer. It repeats the tag, product, account, quantity and value
    /// fields of a detail line and adds BudgetConfirmId.
    /// </summary>
    public class TransferBudget
    {
        public int Tag1 { get; set; }
        public string Tag1Name { get; set; }
        public int Tag2 { get; set; }
        public string Tag2Name { get; set; }
        public int Tag3 { get; set; }
        public string Tag3Name { get; set; }
        public int ProductId { get; set; }
        public string Product { get; set; }
        public int AccountId { get; set; }
        public string Account { get; set; }
        public decimal Quantity { get; set; }
        public decimal BudgetValue { get; set; }
        public byte BudgetType { get; set; }
        public int BudgetConfirmId { get; set; }
        public List<SplitDBudget> DbSplit { get; set; }
        public byte SplitType { get; set; }
        public string Narration { get; set; }
    }

    /// <summary>
    /// Pairs the source and target of one transfer. ReviseBudget's total reads only the
    /// TransferBudgetFrom side of each pair.
    /// </summary>
    public class ReviseBudgetDetails
    {
        public TransferBudget TransferBudgetFrom { get; set; }
        public TransferBudget TransferBudgetTo { get; set; }
    }

    /// <summary>
    /// Revision or transfer header. It carries its transfer pairs in lstTransferBudgetBody and a
    /// separate display list in viewGridDetails.
    /// </summary>
    public class ReviseBudget
    {
        public int BudgetId { get; set; }
        public string PlanName { get; set; }
        public string Version { get; set; }
        public int RevisionId { get; set; }
        public string Narration { get; set; }
        public int LastUpdateDate { get; set; }
        public int ValidFrom { get; set; }
        public int ValidTo { get; set; }
        public int ReviseNo { get; set; }
        public int CreatedBy { get; set; }
        public List<string> AttachedFiles { get; set; }
        public List<ReviseBudgetDetails> lstTransferBudgetBody { get; set; }
        public List<ReviseBudgetViewGridDetails> viewGridDetails { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Backing value for TotalBudgetValue. It is returned as set only while there are no
        /// transfer lines.
        /// </summary>
        private decimal m_TotValue;
        public decimal TotalBudgetValue
        {
            // The getter recomputes the total whenever transfer lines exist and overwrites
            // whatever was set. For example, with two pairs whose TransferBudgetFrom.BudgetValue
            // are 100 and 250, the getter returns 350 even after the property was set to 0. Every
            // pair must have a non-null TransferBudgetFrom for the sum to run.
            get
            {
                if (lstTransferBudgetBody != null && lstTransferBudgetBody.Count > 0)
                    m_TotValue = lstTransferBudgetBody.Sum(p => p.TransferBudgetFrom.BudgetValue);
                return m_TotValue;
            }
            // The setter only takes effect while lstTransferBudgetBody is null or empty. Once
            // lines exist, the next read replaces the set value with their sum.
            set
            {
                m_TotValue = value;
            }
        }
        public string UserName { get; set; }
    }

    /// <summary>
    /// Display shape for a revision line. It matches TransferBudget's fields but adds StatusName.
    /// </summary>
    public class ReviseBudgetViewGridDetails
    {
        public int Tag1 { get; set; }
        public string Tag1Name { get; set; }
        public int Tag2 { get; set; }
        public string Tag2Name { get; set; }
        public int Tag3 { get; set; }
        public string Tag3Name { get; set; }
        public int ProductId { get; set; }
        public string Product { get; set; }
        public int AccountId { get; set; }
        public string Account { get; set; }
        public decimal Quantity { get; set; }
        public decimal BudgetValue { get; set; }
        public byte BudgetType { get; set; }
        public int BudgetConfirmId { get; set; }
        public List<SplitDBudget> DbSplit { get; set; }
        public byte SplitType { get; set; }
        public string StatusName { get; set; }
        public string Narration { get; set; }
    }

    public class BudgetAuth
    {
        public int AuthId { get; set; }
        public int AuthNodeId { get; set; }
        /// <summary>
        /// BudgetType is a bool here, while other budget classes hold it as a byte or as
        /// ReviseBudgetType, so a value cannot be copied between them without mapping.
        /// </summary>
        public bool BudgetType { get; set; }
        public int RevisonReviseId { get; set; }
        public int DetailId { get; set; }  
        public byte Status { get; set; }
        public ReviseBudgetType ScreenType { get; set; }
    }

    /// <summary>
    /// One row per approver step. It holds an AuthId, separate Role and RoleOrUserId ints, a status
    /// byte, and the date and time as separate ints.
    /// </summary>
    public class BudgetAuthUser
    {
        public int AuthDetailId { get; set; }
        public int AuthId { get; set; }
        public int Role { get; set; }
        public int RoleOrUserId { get; set; }
        public byte Status { get; set; }
        public int AuthDate { get; set; }
        public int AuthTime { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// Quantity and value each come with spent, pre-committed, committed and balance figures. Each
    /// balance is a stored member, not one computed from the others here, so it must be filled
    /// together with them.
    /// </summary>
    public class TransferBudgetDetails
    {
        public decimal Quantity { get; set; }
        public decimal SpentQuantity { get; set; }
        public decimal PreCommittedQuantity { get; set; }
        public decimal CommittedQuantity { get; set; }
        public decimal BalanceQuantity { get; set; }
        public decimal BudgetValue { get; set; }
        public decimal SpentBudget { get; set; }
        public decimal PreCommittedValue { get; set; }
        public decimal CommittedBudget { get; set; }
        public decimal BalanceBudget { get; set; }
    }

    /// <summary>
    /// Summary of a budget revision for approval. It combines plan, version, validity range,
    /// revision, screen type, date and the requesting user.
    /// </summary>
    public class BudgetApproveDetails
    {
        public int BudgetId { get; set; }
        public string PlanName { get; set; }
        public string Version { get; set; }
        public int ValidFrom { get; set; }
        public int ValidTo { get; set; }
        public int RevisionId { get; set; }
        public ReviseBudgetType BudgetType { get; set; }
        public int iDate { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
    }
    #endregion
}
