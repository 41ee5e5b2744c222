/*
 * Describes a SyncEOD record as totals, balances, start and end fields, creation, modification and
 * location stamps, plus five child lists of card amounts, currency amounts, denomination counts,
 * denomination details and product rows; ExportEOD wraps a list of these records with one string.
 * Each class is a [DataContract] and each property a [DataMember], so DataContractSerializer
 * writes all of them, and child types travel inside the parent's lists. With no Name or Namespace
 * given, element names come from the property names and the contract namespace comes from the CLR
 * namespace, so renaming either stops stored data from being read back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable]
    [DataContract]
    public class SyncEOD
    {
        /// <summary>
        /// EODId is int, while EODTransactionId, TransactionId and ClosingTransId are Int64, so
        /// those three can go past int.MaxValue (2,147,483,647).
        /// </summary>
        [DataMember]
        public int EODId { get; set; }
        [DataMember]
        public Int64 EODTransactionId { get; set; }
        [DataMember]
        public string VoucherRefNo { get; set; }
        [DataMember]
        public int StartDate { get; set; }
        [DataMember]
        public int StartTime { get; set; }
        [DataMember]
        public int CounterNo { get; set; }
        [DataMember]
        public int UserId { get; set; }
        /// <summary>
        /// The money fields are decimal, which keeps 28 to 29 significant digits and adds 0.10 and
        /// 0.20 exactly; a new record starts with all of them at 0.
        /// </summary>
        [DataMember]
        public decimal OpeningBalance { get; set; }
        [DataMember]
        public Int64 TransactionId { get; set; }
        [DataMember]
        public decimal CashInDrawer { get; set; }
        [DataMember]
        public decimal GiftVoucherAmount { get; set; }
        [DataMember]
        public decimal CardAmount { get; set; }
        [DataMember]
        public decimal CuponAmount { get; set; }
        [DataMember]
        public decimal CheqAmount { get; set; }
        [DataMember]
        public decimal CashSales { get; set; }
        [DataMember]
        public decimal CuponSales { get; set; }
        [DataMember]
        public decimal VoucherSales { get; set; }
        [DataMember]
        public decimal CreditSales { get; set; }
        [DataMember]
        public decimal CardSales { get; set; }
        [DataMember]
        public decimal CashSalesReturn { get; set; }
        [DataMember]
        public decimal CuponSalesReturn { get; set; }
        [DataMember]
        public decimal CreditSalesReturn { get; set; }
        [DataMember]
        public decimal CashIn { get; set; }
        [DataMember]
        public decimal CashOut { get; set; }
        [DataMember]
        public decimal RoundOfAmount { get; set; }
        [DataMember]
        public decimal CloseCashBal { get; set; }
        [DataMember]
        public decimal DiffCashBal { get; set; }
        /// <summary>
        /// ConfmCashBal, DayOut and IsPosted default to false until set.
        /// </summary>
        [DataMember]
        public bool ConfmCashBal { get; set; }
        [DataMember]
        public Int64 ClosingTransId { get; set; }
        [DataMember]
        public bool DayOut { get; set; }
        [DataMember]
        public decimal EndDate { get; set; }
        [DataMember]
        public int EndTime { get; set; }
        [DataMember]
        public string Remarks { get; set; }
        [DataMember]
        public int FirstCashInId { get; set; }
        [DataMember]
        public int LastCashInId { get; set; }
        [DataMember]
        public decimal CashCollection { get; set; } 
        [DataMember]
        public decimal CashActAmt { get; set; }
        [DataMember]
        public decimal CouponActAmt { get; set; }
        [DataMember]
        public decimal mCardActAmt { get; set; }
        [DataMember]
        public decimal mGiftVoucherActAmt { get; set; }
        [DataMember]
        public decimal ChequeActAmt { get; set; }
        [DataMember]
        public decimal DiscVoucherBal { get; set; }
        [DataMember]
        public bool IsPosted { get; set; }
        
        /// <summary>
        /// All five lists are null on a new record, so each must be created before rows are added;
        /// DataContractSerializer writes a null list as a nil element.
        /// </summary>
        [DataMember]
        public List<EodCardWiseAmounts> LstEodCardWiseAmounts { get; set; }

        [DataMember]
        public List<EodCurrency> LstEodCurrency { get; set; }
        [DataMember]
        public List<EodDenomination> LstEodDenomination { get; set; }
        [DataMember]
        public List<EodDenominationDetails> LstEodDenominationDetails { get; set; }
        [DataMember]
        public List<EodProductDetails> LstEodProductDetails { get; set; }

        /// <summary>
        /// CreatedDate, ModifiedDate and SyncReceivedDate are Int64, wider than the int StartDate
        /// and EndTime.
        /// </summary>
        [DataMember]
        public Int64 CreatedDate { get; set; }
        [DataMember]
        public Int64 ModifiedDate { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public Int64 SyncReceivedDate { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }
        /// <summary>
        /// Status is a Byte (0 to 255); assigning a larger int takes a cast, and in an unchecked
        /// context that cast wraps, so 256 becomes 0.
        /// </summary>
        [DataMember]
        public Byte Status { get; set; }

    }

    [Serializable]
    [DataContract]
    public class EodCardWiseAmounts
    {
        [DataMember]
        public int BankCardMasterId { get; set; }
        [DataMember]
        public decimal DifferenceAmount { get; set; }
        [DataMember]
        public decimal ReportedAmount { get; set; }
    }

    [Serializable]
    [DataContract]
    public class EodCurrency
    {
        [DataMember]
        public int CurrencyId { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public string Remarks { get; set; }
        /// <summary>
        /// A new row has DayIn set to false; EodDenominationDetails carries the same flag, so both
        /// kinds of rows can be filtered on it.
        /// </summary>
        [DataMember]
        public bool DayIn { get; set; }
    }

    [Serializable]
    [DataContract]
    public class EodDenomination
    {
        [DataMember]
        public int DenominationId { get; set; }
        [DataMember]
        public int Count { get; set; }
    }

    [Serializable]
    [DataContract]
    public class EodDenominationDetails
    {
        [DataMember]
        public int CurrencyId { get; set; }
        [DataMember]
        public int Count { get; set; }
        [DataMember]
        public string Remarks { get; set; }
        /// <summary>
        /// EodDenominationDetails repeats DenominationId and Count from EodDenomination and adds
        /// CurrencyId, Remarks and DayIn.
        /// </summary>
        [DataMember]
        public int DenominationId { get; set; }
        [DataMember]
        public bool DayIn { get; set; }
        
    }

    [Serializable]
    [DataContract]
    public class EodProductDetails
    {
        [DataMember]
        public int RowId { get; set; }
        [DataMember]
        public int ProductId { get; set; }
        /// <summary>
        /// Quantity is decimal, so fractional values such as 1.5 are kept, while ProductId and
        /// UnitId are int ids.
        /// </summary>
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public int UnitId { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ExportEOD
    {
        /// <summary>
        /// ListEOD is null until assigned; MastersFromEOD is a single string carried beside it.
        /// </summary>
        [DataMember]
        public List<SyncEOD> ListEOD { get; set; }
        [DataMember]
        public string MastersFromEOD { get; set; }
    }
}
