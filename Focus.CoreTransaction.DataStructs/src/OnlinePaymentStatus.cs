/*
 * Numbers the states of an online payment; no member takes 4, 7, 8 or 9.
 */
using System;
using System.ComponentModel;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable]
    public enum OnlinePaymentStatus
    {
        Unprocessed = 0,
        /// <summary>
        /// Description gives display text for the two states whose names run words together.
        /// </summary>
        [Description("Issued but not Approved")]
        IssuedButNotApproved = 1,
        Approved = 2,
        InstructionFailed = 3,
        Issued = 5,
        PaymentFailed = 6,
        [Description("Instruction Pending")]
        InstructionPending = 10,
        Initiated = 11
    }
}
