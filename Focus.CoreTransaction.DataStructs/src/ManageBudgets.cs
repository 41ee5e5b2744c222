/*
 * Holds budget file uploads, the filter used to query budget records, and rows for the
 * revise-budget home screen. All three are plain property bags, and only BudgetFileDetails is
 * marked Serializable.
 */
using System;
using System.Linq.Expressions;
using System.Web;


namespace Focus.CoreTransaction.DataStructs
{
     /// <summary>
     /// Binary serialization copies FileContent in full, so the whole file's bytes travel with the
     /// object.
     /// </summary>
     [Serializable()]
     public class BudgetFileDetails
     {
         public string FileName { get; set; }
         public Byte[] FileContent { get; set; }


     }

    /// <summary>
    /// Used to get all the records based on filter
    /// </summary>
    public class BudgetFilter
    {
        public int AccountId { get; set; }
        public int ProductId { get; set; }
        public int Tag1 { get; set; }
        public int Tag2 { get; set; }
        public int Tag3 { get; set; }
        /// <summary>
        /// A single Date sits beside a StartDate and EndDate range, all as int; this type does not
        /// check that StartDate is not after EndDate.
        /// </summary>
        public int Date { get; set; }
        public int StartDate { get; set; }
        public int EndDate { get; set; }
    }

    /// <summary>
    /// Business logic should be used in this class only.
    /// This object is used in ReviseBudgetManagement.aspx
    /// </summary>
    public class ReviseBudgetHomeScreen
    {
        public string PlanName { get; set; }
        public int BudgetId { get; set; }
        public int ReviseId { get; set; }
        /// <summary>
        /// RevisionNo is an int here but a string in BudgetApproveRevisionDetails, so moving it
        /// between the two needs a conversion.
        /// </summary>
        public int RevisionNo { get; set; }
        public int RevisionDate { get; set; }
        public string RevisionBy { get; set; }
        public string Account { get; set; }
        public string Product { get; set; }
        public string Tag1Name { get; set; }
        public string Tag2Name { get; set; }
        public string Tag3Name { get; set; }
        public decimal Quantity { get; set; }
        public decimal Value { get; set; }
        /// <summary>
        /// The reduce figures are stored beside Quantity and Value; nothing here computes one from
        /// the other.
        /// </summary>
        public decimal ReduceValue { get; set; }
        public decimal ReduceQuantity { get; set; }
    }
}
