/*
 * Describes one transfer of budget from a source to a target, as plain property bags with no
 * behaviour. TBSplitBudget holds header values for both sides: split type, spill-over, confirm id,
 * account, dates, quantity and value. It also lists per-date TBSplitBudgetDetails rows. Each row
 * carries the amounts moved and the spent, pre-committed and committed figures of both sides.
 */
using System.Collections.Generic;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// This contains the fields that will be used while creating new Transfer Budget 
    /// </summary>
    public class TBSplitBudget
    {
        public int iFromSplitType { get; set; }
        public int iToSplitType { get; set; }
        public int iFromSpillOver { get; set; }
        public int iToSpillOver { get; set; }
        public int iFromBudgetConfirmId { get; set; }
        public int iToBudgetConfirmId { get; set; }
        public int iFromAccount { get; set; }
        public string sFromAccount { get; set; }
        public int iToAccount { get; set; }
        public string sToAccount { get; set; }
        /// <summary>
        /// Each date is held both as an int and as a string, and the two are set independently, so
        /// code that changes one must update the other.
        /// </summary>
        public int iFromDate { get; set; }
        public string sFromDate { get; set; }
        public int iToDate { get; set; }
        public string sToDate { get; set; }
        public decimal iFromQuantity { get; set; }
        public decimal iToQuantity { get; set; }
        public decimal iFromValue { get; set; }
        public decimal iToValue { get; set; }
        /// <summary>
        /// There is no initializer, so this is null until a caller assigns a list.
        /// </summary>
        public List<TBSplitBudgetDetails> lstTBSplitBudgetDetails { get; set; }
    }

    public class TBSplitBudgetDetails
    {
        public int FromBudgetConfirmId { get; set; }
        public int ToBudgetConfirmId { get; set; }
        public decimal FromBudgetValue { get; set; }
        public decimal ToBudgetValue { get; set; }
        public int Date { get; set; }
        public decimal FromQuantity { get; set; }
        public decimal ToQuantity { get; set; }
        /// <summary>
        /// The reduce and add figures sit beside the From and To totals; nothing here checks that
        /// they balance.
        /// </summary>
        public decimal ReduceQty { get; set; }
        public decimal ReduceValue { get; set; }
        public decimal AddQty { get; set; }
        public decimal AddValue { get; set; }
        public decimal From_SpentBudget { get; set; }
        public decimal From_PreCommittedBudget { get; set; }
        public decimal From_CommittedBudget { get; set; }
        public decimal From_SpentQty { get; set; }
        public decimal From_PreCommittedQty { get; set; }
        public decimal From_CommittedQty { get; set; }
        public decimal To_SpentBudget { get; set; }
        public decimal To_PreCommittedBudget { get; set; }
        public decimal To_CommittedBudget { get; set; }
        public decimal To_SpentQty { get; set; }
        public decimal To_PreCommittedQty { get; set; }
        public decimal To_CommittedQty { get; set; }
    }
}
