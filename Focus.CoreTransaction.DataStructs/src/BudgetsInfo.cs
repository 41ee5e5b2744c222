/*
 * Holds budget balance snapshots, consolidated budget rows, one transaction line's budget inputs,
 * and per-period split balances. BudgetInfo stores spent, committed, pre-committed, budget and
 * return totals, and lists the same figures per date in BudgetInfoSplitDetails. SplitDBudget is
 * the only type with logic. Its BalanceQty and BalanceValue getters recompute the remaining amount
 * from the stored figures on every read.
 */
using System.Collections.Generic;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Holds balance variables for Info button results
    /// </summary>
    public class BudgetInfo
    {
        public decimal SpentBudget { get; set; }
        public decimal SpentQty { get; set; }
        public decimal CommittedBudget { get; set; }
        public decimal CommittedQty { get; set; }
        public decimal PreCommittedBudget { get; set; }
        public decimal PreCommittedQty { get; set; }
        public decimal Budget { get; set; }
        public decimal BudgetQty { get; set; }
        public decimal ReturnBudget { get; set; }
        public decimal ReturnQty { get; set; }
        /// <summary>
        /// This list is null until assigned; the per-date rows are stored apart from the totals
        /// above and are not summed into them here.
        /// </summary>
        public List<BudgetInfoSplitDetails> lstBudgetInfoSplitDetails { get; set; }
    }

    /// <summary>
    /// Holds balance variables for Info button results
    /// </summary>
    public class BudgetInfoSplitDetails
    {
        public int Date { get; set; }
        public decimal SpentBudget { get; set; }
        public decimal SpentQty { get; set; }
        public decimal CommittedBudget { get; set; }
        public decimal CommittedQty { get; set; }
        public decimal PreCommittedBudget { get; set; }
        public decimal PreCommittedQty { get; set; }
        public decimal Budget { get; set; }
        public decimal BudgetQty { get; set; }
        public decimal ReturnBudget { get; set; }
        public decimal ReturnQty { get; set; }
    }

    /// <summary>
    /// Status
    ///  B - AwaitingApproval
    ///  C - Confirmed/Approved
    ///  U - Rejected
    ///  D - EditModeData
    /// </summary>
    public class ConsolidatedBudget
    {
        /// <summary>
        /// Dates are long here but int in BudgetInput and SplitDBudget, so copying them into those
        /// types needs an explicit narrowing cast.
        /// </summary>
        public long FromDate { get; set; }
        public long ToDate { get; set; }
        public int Tag1 { get; set; }
        public string Tag1Name { get; set; }
        public int Tag2 { get; set; }
        public string Tag2Name { get; set; }
        public int Tag3 { get; set; }
        public string Tag3Name { get; set; }
        /// <summary>
        /// Status is a byte with StatusName carried beside it as text; this type does not derive
        /// one from the other.
        /// </summary>
        public byte Status { get; set; }
        public string StatusName { get; set; }
        public int AccountId { get; set; }
        public string Account { get; set; }
        public int ProductId { get; set; }
        public string Product { get; set; }
        public decimal Value { get; set; }
        public decimal Quantity { get; set; }
    }

    public class BudgetInput
    {
        public long TransId { get; set; }
        public long BaseTransId { get; set; }
        public int Tag1Id { get; set; }
        public int Tag2Id { get; set; }
        public int Tag3Id { get; set; }
        public int ProductId { get; set; }
        public int AccountId { get; set; }
        public decimal Qty { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// These are three independent flags; nothing in the type stops more than one from being
        /// true at once.
        /// </summary>
        public bool bOpenLink { get; set; }
        public bool bCloseLink { get; set; }
        public bool bOpenCloseLinkManually { get; set; }
        public int VDate { get; set; }
        public bool bRejected { get; set; }
    }

    public class SplitDBudget
    {
        public int BudgetDetailId { get; set; }
        public int FromDate { get; set; }
        public decimal Quantity { get; set; }
        public decimal BudgetValue { get; set; }
        public decimal SpendQty { get; set; }

        /// <summary>
        /// This backing field only caches the last computed balance, because the getter overwrites
        /// it on every read.
        /// </summary>
        decimal m_BalanceQty;

        public decimal BalanceQty
        {
            get
            {
                // Adds the absolute values of the spent, pre-committed and committed quantities
                // and takes the absolute difference from Quantity. For example, Quantity 100 with
                // SpendQty -20, PreCommitedQty 30 and CommitedQty 10 gives |100 - 60| = 40.
                // Quantity 50 with 60 used gives |-10| = 10, so the result is never negative and
                // an overrun of 10 also yields 10.
                this.m_BalanceQty = System.Math.Abs(this.Quantity - (System.Math.Abs(this.SpendQty) + System.Math.Abs(this.PreCommitedQty) + System.Math.Abs(this.CommitedQty)));
                return this.m_BalanceQty;
            }
            // A value assigned here is replaced on the next get, so the result always follows
            // Quantity and the three usage figures.
            set { this.m_BalanceQty = value; }
        }

        public decimal PreCommitedQty { get; set; }
        public decimal CommitedQty { get; set; }
        public decimal SpendValue { get; set; }
        public decimal PreCommitedValue { get; set; }
        public decimal CommitedValue { get; set; }

        decimal m_BalanceValue;

        public decimal BalanceValue
        {
            get
            {
                // Applies the same rule to money. For example, BudgetValue 1000 with SpendValue
                // 250, PreCommitedValue 0 and CommitedValue 150 gives |1000 - 400| = 600.
                this.m_BalanceValue = System.Math.Abs(this.BudgetValue - (System.Math.Abs(this.SpendValue) + System.Math.Abs(this.PreCommitedValue) + System.Math.Abs(this.CommitedValue)));
                return this.m_BalanceValue;
            }
            set { this.m_BalanceValue = value; }
        }

        /// <summary>
        /// These adjustments are stored figures that neither balance getter reads.
        /// </summary>
        public decimal AddValue { get; set; }
        public decimal ReduceValue { get; set; }
        public decimal AddQty { get; set; }
        public decimal ReduceQty { get; set; }

    }
}
