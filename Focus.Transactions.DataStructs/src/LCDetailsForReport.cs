/*
 * A serializable, behaviour-free record of strings, ints, decimals and one 64-bit id, built up
 * property by property by whatever code fills it for a report. Each value is an auto-property with
 * a public setter, so nothing is checked or derived when set.
 */
using System;
using Focus.Common.DataStructs;
namespace Focus.Transactions.DataStructs
{
	/// <summary>
	/// Serializable lets the runtime serialize instances; all backing fields take part because none
	/// is excluded.
	/// </summary>
	[Serializable]
	public class LCDetailsForReport
	{
		public string VoucherNo { get; set; }
		/// <summary>
		/// Dates are ints rather than DateTime here and in DateOfIssue, ExpiryDate and
		/// ReleasedDate, so any date encoding is left to the callers.
		/// </summary>
		public int Date { get; set; } 
		public string LCNumber { get; set; }
		public string LCDescription { get; set; }
		public string TransactionType { get; set; }
		public int CustOrVendorId { get; set; }
		public int IssueingBankId { get; set; }
		public int DateOfIssue { get; set; }
		public int ExpiryDate { get; set; }
		public string LCType { get; set; }
		public decimal LCValue { get; set; }
		public int CurrencyId { get; set; }
		public decimal ExchangeRate { get; set; }
		public string CreditLimitType { get; set; }
		public string RevolvingType { get; set; }
		public string PaymentType { get; set; }
		public string Status { get; set; }
		public string Type { get; set; }
		public int MarginAccount { get; set; }
		public decimal MarginAmount { get; set; }
		public string ReceivingBank { get; set; }

        public int NoOfDays { get; set; }
        /// <summary>
        /// Int64, while the other ids are int.
        /// </summary>
        public Int64 PurOrSalTransId { get; set; }
        public int ReleasedDate { get; set; }
        public string BLNo { get; set; }
        public int TRAccount { get; set; }
        public int AcceptanceAccountId { get; set; }
        public string TRReferenceNo { get; set; }
        public decimal TRAmount { get; set; }
        public int TRNOOfDays { get; set; }
	}
}
