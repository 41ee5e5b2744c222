/*
 * Result of a bill settlement call: an error message or the transaction totals.
 */
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    public class APIBillSettlementResult
    {
        public string ErrorMessage { get; set; }
        public TransactionInfo TotalTransactionInfo { get; set; }
        
    }
}
