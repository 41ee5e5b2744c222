/*
 * Transaction report with original and final amounts, a deduction, points used, an otp and a
 * redeeming flag. The class neither computes nor checks how these values relate, so the caller
 * must set each one.
 */
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    public class ZitharaPOSTransactionRequest
    {
        public double transactionOriginalAmount { get; set; }

        public double transactionFinalAmount { get; set; }

        public string transactionRefId { get; set; }

        public string transactionMode { get; set; }

        public string customerPhone { get; set; }

        public string customerName { get; set; }

        public double totalPointsUsed { get; set; }

        public string otp { get; set; }

        public bool isRedeemingPoints { get; set; }

        public double deductionInOriginalAmount { get; set; }

    }
}
