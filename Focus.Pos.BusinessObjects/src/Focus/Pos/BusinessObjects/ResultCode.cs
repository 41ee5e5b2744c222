/*
 * Outcome codes for a payment request, stored as a byte, each with Description text that spells it
 * out; Success is 0 and the rest are failure reasons. The numbers are fixed and have gaps, such as
 * 9, 10 and 16, so a byte from outside can match no member.
 */
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
	public enum ResultCode : byte
		{
        [Description("Success")]
        Success = 0,
        /// <summary>
        /// The leading zero in 01 to 08 is only layout; C# has no octal literals, so 08 is eight.
        /// </summary>
        [Description("Insufficient Funds")]
        InsufficientFunds = 01,
        [Description("Less Than Minimum Transaction Value")]
        LessThanMinimumTransactionValue = 02,
        [Description("More Than Maximum Transaction Value")]
        MoreThanMaximumTransactionValue = 03,
        [Description("Would Exceed Daily Transfer Limit")]
        WouldExceedDailyTransferLimit = 04,
        [Description("Would Exceed Minimum Balance")]
        WouldExceedMinimumBalance = 05,
        [Description("Unresolved Primary Party")]
        UnresolvedPrimaryParty = 06,
        [Description("Unresolved Receiver Party")]
        UnresolvedReceiverParty = 07,
        [Description("Would Exceed Maxiumum Balance")]
        WouldExceedMaxiumumBalance = 08,
        [Description("Debit Account Invalid")]
        DebitAccountInvalid = 11,
        [Description("Credit Account Invalid")]
        CreditAccountInvalid = 12,
        [Description("Unresolved Debit Account")]
        UnresolvedDebitAccount = 13,
        [Description("Unresolved Credit Account")]
        UnresolvedCreditAccount = 14,
        [Description("Duplicate Detected")]
        DuplicateDetected = 15,
        [Description("Internal Failure")]
        InternalFailure = 17,
        [Description("Unresolved Initiator")]
        UnresolvedInitiator = 20,
        /// <summary>
        /// 26 is the highest code, well inside a byte's 0 to 255.
        /// </summary>
        [Description("Traffic blocking condition in place")]
        Trafficblockingconditioninplace = 26

    }
}
