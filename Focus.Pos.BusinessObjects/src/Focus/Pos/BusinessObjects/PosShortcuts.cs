/*
 * Shortcut actions by fixed number in a data contract. TakeAwayDirectBillSettlement is -1, below
 * None at 0; settlement by payment kind takes 56 to 62, and credit sale and e-payment take 103 and
 * 133.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract(Name = "PosShortcuts")]
	public enum PosShortcuts
	{
		[EnumMember]
		TakeAwayDirectBillSettlement = -1,
		[EnumMember]
		None = 0,
		[EnumMember]
		Save = 24,
		[EnumMember]
		Order = 25,
		[EnumMember]
		BillSettlement = 56,
		[EnumMember]
		BillSettlementCash = 57,
		[EnumMember]
		BillSettlementCreditCard = 58,
		[EnumMember]
		BillSettlementDebitCard = 59,
		[EnumMember]
		BillSettlementCheque = 60,
		[EnumMember]
		BillSettlementGV = 61,
		[EnumMember]
		BillSettlementCreditNote = 62,
		[EnumMember]
		BillSettlementCreditSale = 103,
		[EnumMember]
		BillSettlementEPayment = 133,
		/// <summary>
		/// The numbers do not follow line order: PrintBill, at 91, is listed after 133.
		/// </summary>
		[EnumMember]
		PrintBill = 91,
		[EnumMember]
		[Description("Order & PrintBill")]
		OrderPrintBill = 104,
		[EnumMember]
		[Description("Save & PrintBill")]
        SavePrintBill = 111
	}
}
