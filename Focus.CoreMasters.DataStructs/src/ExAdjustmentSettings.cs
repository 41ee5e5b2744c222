/*
 * Holds the settings for an exchange-adjustment job as a data contract: its date, which accounts
 * it covers, the gain and loss accounts, posting options and a recurrence schedule. The smaller
 * Accounts, Voucher, Criteria and Currency classes are simple records of ids and names. Of these,
 * only Accounts is a data contract. Nothing in the file checks values or ties fields together, so
 * callers must keep them consistent.
 */
using Focus.Common.DataStructs;
using System;
using System.Runtime.Serialization;


namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class ExAdjustmentStruct
    {
        [DataMember]
        public int ExAdjustmentId { get; set; }
        [DataMember]
        public int AsOnDate { get; set; }
        /// <summary>
        /// AllAccounts, ProfitAndLossAcct and BalanceSheetAcct are separate flags, and nothing here
        /// stops more than one from being true.
        /// </summary>
        [DataMember]
        public bool AllAccounts { get; set; }
        [DataMember]
        public bool ProfitAndLossAcct { get; set; }
        [DataMember]
        public bool BalanceSheetAcct { get; set; }
        [DataMember]
        public int VoucherId { get; set; }
        [DataMember]
        public int GainAcoutId { get; set; }
        [DataMember]
        public int LossAccoutnId { get; set; }
        [DataMember]
        public bool PostNow { get; set; }
        [DataMember]
        public bool PostReverse { get; set; }
        [DataMember]
        public int PostReverseValue { get; set; }
        /// <summary>
        /// This field and the thirteen after it, up to Month, match ExRateDwnldRecurrenceStruct in
        /// name and type, so a schedule can be copied field by field.
        /// </summary>
        [DataMember]
        public string RecurrenceCaption { get; set; }
        [DataMember]
        public int StartingDate { get; set; }
        [DataMember]
        public int StartingTime { get; set; }
        [DataMember]
        public byte RecurrenceEnd{ get; set; }
        [DataMember]
        public int RecurrenceEndValue { get; set; }
        [DataMember]
        public int RecurrenceEndTime { get; set; }
        [DataMember]
        public short RecurrencePattern { get; set; }
        [DataMember]
        public int RecurrenceValue { get; set; }
        [DataMember]
        public bool RepeatAfterDay { get; set; }
        [DataMember]
        public short WeekDay { get; set; }
        [DataMember]
        public bool YearMonthSelection { get; set; }
        [DataMember]
        public short Criteria { get; set; }
        [DataMember]
        public short Day { get; set; }
        [DataMember]
        public short Month { get; set; }
        /// <summary>
        /// ArrAccount is null until assigned, so readers must handle a missing array as well as an
        /// empty one.
        /// </summary>
        [DataMember]
        public int[] ArrAccount { get; set; }
    }
    /// <summary>
    /// Accounts carries a parent id next to each account's own master id, which lets a caller
    /// rebuild a hierarchy from a flat list.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Accounts
    {
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int iMasterId { get; set; }
        [DataMember]
        public byte byAccountType { get; set; }
        [DataMember]
        public int iParentId { get; set; }
    }
    /// <summary>
    /// Voucher, Criteria and Currency have no serialization attributes, unlike the contract classes
    /// above.
    /// </summary>
    public class Voucher
    {
        public int iVoucherId { get; set; }
        public string sVoucherName { get; set; }
    }
    public class Criteria
    {
        public int iId { get; set; }
        public string sName { get; set; }
    }
    public class Currency
    {
        /// <summary>
        /// The parameterless constructor leaves iCurrencyID at 0, sCurrencyName null and Checked
        /// false.
        /// </summary>
        public Currency()
        {

        }
        /// <summary>
        /// Only the id and name are set here, so Checked starts false, for example new Currency(5,
        /// "X") is unchecked.
        /// </summary>
        public Currency(int CurrencyId, string CurrencyName)
        {
            iCurrencyID = CurrencyId;
            sCurrencyName = CurrencyName;
        }
        public int iCurrencyID { get; set; }
        public string sCurrencyName { get; set; }
        public bool Checked { get; set; }
    }
}
