using System.Linq.Expressions;
using System.Web;


namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// 
    /// SpillOver
    ///     0) Not Applicable
    ///     1) Monthly
    ///     
    /// Status
    ///     B) Awaiting Approval
    ///     C) Approved
    ///     D) Editable Mode
    ///     U) Rejected
    ///     
    /// SplitType
    ///     0) Daily
    ///     1) Weekly
    ///     2) Monthly
    ///     3) Quarterly
    ///     4) HalfYearly
    ///     5) Yearly
    ///     
    /// All the Variables in this class business logic should be Public
    /// Below variables are the visible variables in the UI
    /// </summary>
    public class UpdateSpillOverDetails
    {
        /// <summary>
        /// Every member is public because the UI binds to them directly, as the class summary
        /// requires.
        /// </summary>
        public int BudgetConfirmId { get; set; }
        public int PlanId { get; set; }
        public string PlanName { get; set; }
        public string Account { get; set; }
        public int AccountId { get; set; }
        public long FromDate { get; set; }
        public long ToDate { get; set; }
        public string Product { get; set; }
        public int ProductId { get; set; }
        public decimal Quantity { get; set; }
        /// <summary>
        /// SplitType and SpillOver take the byte codes listed in the summary above.
        /// </summary>
        public byte SplitType { get; set; }
        public byte SpillOver { get; set; }
        public int Tag1 { get; set; }
        public string Tag1Name { get; set; }
        public int Tag2 { get; set; }
        public string Tag2Name { get; set; }
        public int Tag3 { get; set; }
        public string Tag3Name { get; set; }
        public decimal Value { get; set; }
    }


}
