/*
 * Holds one budget line as it moves through revision approval. It is a plain property bag with no
 * behaviour and no serialization attributes. Each master reference appears twice, as an int id and
 * as a display string: the account, the product and the three tags. Code that fills one half must
 * also fill the other.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web;


namespace Focus.CoreTransaction.DataStructs
{
    public class BudgetApproveRevisionDetails
    {
        public int RevisionId { get; set; }
        public int BudgetDetailId { get; set; }
        public byte BudgetType { get; set; } 
        public int AccountId { get; set; }
        public string Account { get; set; }
        public int ProductId { get; set; }
        public string Product { get; set; }
        public int Tag1 { get; set; }
        public string Tag1Name { get; set; }
        public int Tag2 { get; set; }
        public string Tag2Name { get; set; }
        public int Tag3 { get; set; }
        public string Tag3Name { get; set; }
        public decimal Quantity { get; set; }
        public decimal Value { get; set; }
        public string StatusReason { get; set; }
        public int BudgetConfirmId { get; set; }
        public int MainBudgetConfirmId { get; set; }
        public ReviseBudgetType ReviseBudgetType { get; set; }
        public byte BudgetSplitType { get; set; } 
        public string Version { get; set; }
        public string PlanName { get; set; }
        public byte SpillOver { get; set; }
        public int CreatedBy { get; set; }
        /// <summary>
        /// There is no initializer, so this list is null until a caller assigns one; the
        /// SplitDBudget items it holds work out their own balances when read.
        /// </summary>
        public List<SplitDBudget> DbRejectSplit { get; set; }
        public String Remarks { get; set; }
        public string RevisionNo { get; set; }
    }
}
