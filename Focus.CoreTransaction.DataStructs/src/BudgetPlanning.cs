/*
 * Defines the data-contract shapes used to plan budgets, search revisions and import plan figures.
 * A BudgetPlan holds a BudgetRevision array, and each revision holds a BudgetPlanningDetails
 * array, so a whole plan travels as one nested graph. BudgetPlanningImportExcel extends BudgetPlan
 * with import rows and a filter. Per-period amounts are carried either as separate int date and
 * decimal value arrays or as SplitValueDate and SplitVals objects that pair one value with one
 * date.
 */
using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// DataContractSerializer writes only the members marked DataMember; the Serializable attribute
    /// matters to serializers that ignore DataContract, such as binary formatting.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class BudgetPlan
    {
        [System.Runtime.Serialization.DataMember]
        public int BudgetPlanId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string BPlan { get; set; }

        /// <summary>
        /// There is no initializer, so this stays null until assigned, and a deserialized plan
        /// leaves it null when the payload omits it.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public BudgetRevision[] BRevision { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class BudgetRevision
    {
        [System.Runtime.Serialization.DataMember]
        public int RevisionId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Revision { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int BudgetPlanId { get; set; }

        /// <summary>
        /// Year is a flag, separate from the numeric PlanYear below; nothing in this type links the
        /// two.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool Year { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool Report { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int BudgetTagId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string BudgetTagName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool Active { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int PlanYear { get; set; }

        /// <summary>
        /// Holds the detail rows as a flat array, since BudgetPlanningDetails has no child array;
        /// any grouping can only be expressed through ParentId, MasterId, IsGroup and Level on each
        /// row.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public BudgetPlanningDetails[] BPType { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class BudgetPlanningImportData
    {
        [System.Runtime.Serialization.DataMember]
        public string Account { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal Amount { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Tag { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Type { get; set; }

        /// <summary>
        /// Holds an array of amounts next to the single Amount; this type does not tie the array's
        /// length to any date list.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal[] Value { get; set; }
    }

    /// <summary>
    /// Inherits the DataContract members of BudgetPlan. The class carries its own DataContract and
    /// Serializable attributes, so its fields serialize with the contract as well.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class BudgetPlanningImportExcel : BudgetPlan
    {
        /// <summary>
        /// These are public fields, not properties; DataMember applies to fields just the same, so
        /// both enter the contract under these names.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public BudgetPlanningImportData[] BPImportData;

        [System.Runtime.Serialization.DataMember]
        public BPImportFilter eFilter;
    }

    /// <summary>
    /// Pairs a field name on this side with its name in an external source, one mapping per
    /// instance.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class ImportExcelFile
    {
        [System.Runtime.Serialization.DataMember]
        public string LocalFieldName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ExternalFieldName { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class BudgetPlanningDetails
    {
        [System.Runtime.Serialization.DataMember]
        public int BudgetPlanDetailsId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Revision { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int RevisionId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int ParentId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int MasterId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool IsGroup { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Account { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int AccountTypeId { get; set; }

        /// <summary>
        /// Value and the four last-year and this-year figures below are all stored; nothing here
        /// derives one from another.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal Value { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal LastYearBudgetValue { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal LastYearActualValue { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal ThisYearBudgetValue { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal ThisYearActualValue { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string SplitType { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string BudgetTagName { get; set; }

        /// <summary>
        /// BudgetDate and SplitValue are two separate arrays with no length check between them, so
        /// code that pairs them by index must keep them the same length.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int[] BudgetDate { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal[] SplitValue { get; set; }

        /// <summary>
        /// No Name is set on this DataMember, so the contract uses the member name as written and
        /// it serializes as lowercase year.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int year { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Level { get; set; }
    }

    /// <summary>
    /// Carries the same two split arrays as BudgetPlanningDetails, keyed by BPDetailsId and
    /// MasterId, without the other detail figures.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class BudgetSplitDetails
    {
        [System.Runtime.Serialization.DataMember]
        public int BPDetailsId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int MasterId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int[] BudgetDate { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal[] SplitValue { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string SplitType { get; set; }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class SplitValueDate
    {
        [System.Runtime.Serialization.DataMember]
        public decimal Value { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Date { get; set; }
    }

    /// <summary>
    /// Carries no serialization attributes, unlike the types above, and SplitedValues stays null
    /// until assigned.
    /// </summary>
    public class Budget
    {
        public int AccountId { get; set; }

        public int BudgetTag { get; set; }

        public decimal BudgetValue { get; set; }

        public System.Collections.Generic.List<SplitVals> SplitedValues { get; set; }
    }

    /// <summary>
    /// Each entry ties one amount and one int date to a detail row through BPDetailsId.
    /// </summary>
    public class SplitVals
    {
        public int BPDetailsId { get; set; }

        public decimal Value { get; set; }

        public int BPDate { get; set; }
    }

    /// <summary>
    /// Repeats the revision fields of BudgetRevision plus the plan name but has no detail array, so
    /// a search result carries no detail rows.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class BudgetSearch
    {
        [System.Runtime.Serialization.DataMember]
        public int RevisionId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Revision { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int BudgetPlanId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string BudgetPlan { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool Year { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int BudgetTagId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool Active { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int PlanYear { get; set; }
    }
}
