/*
 * Lists payment and settlement kinds for a POS bill, such as cash, cards, vouchers, points,
 * wallets and charges; no member has a set value, so Dummy is 0 and Sodexo is 22.
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
	[Serializable]
	public enum PaymentTypes
	{
		Dummy,
		Cash,
		CreditCard,
		DebitCard,
		Cheque,
		[Description("Gift Voucher")]
		GiftVoucher,
		[Description("Credit Note")]
		CreditNote,
		[Description("Point Redemption")]
		PointsRedemption,
		[Description("Discount Voucher")]
		DiscountVoucher,
		/// <summary>
		/// CashReturn's Description is "Cash", the same word as the Cash member's name, so display
		/// text alone cannot tell them apart.
		/// </summary>
		[Description("Cash")]
		CashReturn,
		[Description("Credit Sale")]
		CreditSale,		
		CreditCardCharges,
		DebitCardCharges,
		TotalDiscount,
		[Description("E-Payment")]
		EPayment,
		[Description("E-Payment Charges")]
		EPaymentCharges,
		[Description("Cash Exchange")]
		CashExchange,
		[Description("Gift Voucher Exchange")]
		GiftVoucherExchange,
		[Description("Credit Note Exchange")]
		CreditNoteExchange,
        [Description("Pre Paid Wallet")]
        PrePaidTopup,
        [Description("Credit / Debit Cards")]
        CreditDebitCards,
        [Description("Wallet")]
        Wallet,
        [Description("Sodexo")]
        Sodexo
	}
}
