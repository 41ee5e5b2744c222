/*
 * Holds five data contracts: a menu entry, a sales forecasting header, its detail lines, and two
 * shapes for stock lines. Only members marked DataMember cross the wire through
 * DataContractSerializer. The reconciliation and stock line types share most of their columns
 * (product, tag, bin, batch, dates, rate, values, cost, unit), but they differ in their quantity
 * members and in a few spellings. So code that maps one to the other must pair the members by
 * hand.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Each menu entry carries its own id, a template id, a ParentId, a Group flag and a Sequence.
    /// None of these values are checked in this class.
    /// </summary>
    [Serializable, DataContract]
    public class RestMenu
    {
        [DataMember]
        public int RestMenuId { get; set; }

        [DataMember]
        public int MenuTemplatId { get; set; }

        [DataMember]
        public Boolean Group { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public int Sequence { get; set; }
    }

    /// <summary>
    /// Header of a sales forecast: its plan name, a revision id, a Year flag, period and basis
    /// codes, a tag and an Active flag.
    /// </summary>
    [Serializable, DataContract]
    public class SalesForecasting
    {
        [DataMember]
        public int SForecastId { get; set; }

        [DataMember]
        public string Plan { get; set; }

        [DataMember]
        public int RevisionId { get; set; }

        /// <summary>
        /// Year is a Boolean here, not a year number.
        /// </summary>
        [DataMember]
        public Boolean Year { get; set; }

        [DataMember]
        public int Period { get; set; }

        [DataMember]
        public int BasedOn { get; set; }

        [DataMember]
        public int SFTag { get; set; }

        [DataMember]
        public Boolean Active { get; set; }
    }

    /// <summary>
    /// One forecast line, tied to a parent by ParentId and to a master record by MasterId. It holds
    /// quantities as double, unlike the decimal quantities of the stock types below.
    /// </summary>
    [Serializable, DataContract]
    public class SalesForecastingDetails
    {
        [DataMember]
        public int SFDetailsId { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string Product { get; set; }

        /// <summary>
        /// Because these are double, decimal fractions such as 0.1 are not stored exactly.
        /// </summary>
        [DataMember]
        public double Qty { get; set; }

        [DataMember]
        public double LastYearForecastQty { get; set; }

        [DataMember]
        public double LastYearActualQty { get; set; }

        [DataMember]
        public double ThisYearForecastQty { get; set; }

        [DataMember]
        public double ThisYearActualQty { get; set; }
    }
    
    /// <summary>
    /// One product line in a stock reconciliation. It can be selected, and it holds the physical
    /// stock, the system quantity and their difference, along with tag, bin, batch and valuation
    /// columns.
    /// </summary>
    [Serializable, DataContract]
    public class StockReconciliationDetails
    {
        [DataMember]
        public bool Select { get; set; }
        [DataMember]
        public string SNo { get; set; }

        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public decimal PhysicalStock { get; set; }
        [DataMember]
        public decimal FocusQuantity { get; set; }
        /// <summary>
        /// Difference is stored rather than computed, so nothing here keeps it equal to
        /// PhysicalStock minus FocusQuantity. The sender must fill it in.
        /// </summary>
        [DataMember]
        public decimal Difference { get; set; }

        [DataMember]
        public int InvTagId { get; set; }
        [DataMember]
        public string InvTagCode { get; set; }
        [DataMember]
        public string InvTagName { get; set; }
        [DataMember]
        public int BinId { get; set; }
        [DataMember]
        public string Bin { get; set; }
        [DataMember]
        public long BatchId { get; set; }
        [DataMember]
        public string BatchNo { get; set; }
        /// <summary>
        /// The two dates are plain ints, and their encoding is not set by this class.
        /// </summary>
        [DataMember]
        public int MfDate { get; set; }
        [DataMember]
        public int ExpiryDate { get; set; }
        [DataMember]
        public decimal Rate { get; set; }
        [DataMember]
        public decimal Value1 { get; set; }
        [DataMember]
        public decimal Value2 { get; set; }
        [DataMember]
        public decimal AverageCost { get; set; }
        [DataMember]
        public decimal TotalCost { get; set; }
        [DataMember]
        public decimal TotalSalesValue { get; set; }
        [DataMember]
        public int Unit { get; set; }
        [DataMember]
        public decimal fQuantity { get; set; }
        [DataMember]
        public string UnitName { get; set; }

        /// <summary>
        /// Here it is spelled Rowcount, while StockDetails spells it RowCount.
        /// DataContractSerializer matches members by name, so the two do not map to each other
        /// automatically.
        /// </summary>
        [DataMember]
        public int Rowcount { get; set; }
    }

    /// <summary>
    /// A stock line with issued, received and net quantities, plus the same tag, bin, batch and
    /// valuation columns as the reconciliation line.
    /// </summary>
    [Serializable, DataContract]
    public class StockDetails
    {
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public decimal IssuedQuantity { get; set; }
        /// <summary>
        /// Nothing here derives Quantity from IssuedQuantity and RecievedQuantity.
        /// </summary>
        [DataMember]
        public decimal RecievedQuantity { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public int InvTagId { get; set; }
        [DataMember]
        public string InvTagCode { get; set; }
        [DataMember]
        public string InvTagName { get; set; }
        [DataMember]
        public int BinId { get; set; }
        [DataMember]
        public string Bin { get; set; }
        [DataMember]
        public long BatchId { get; set; }
        [DataMember]
        public string BatchNo { get; set; }
        [DataMember]
        public int MfDate { get; set; }
        [DataMember]
        public int ExpiryDate { get; set; }
        [DataMember]
        public decimal Rate { get; set; }
        [DataMember]
        public decimal Value1 { get; set; }
        [DataMember]
        public decimal Value2 { get; set; }
        [DataMember]
        public decimal AverageCost { get; set; }
        [DataMember]
        public decimal TotalCost { get; set; }
        /// <summary>
        /// This is spelled TotalSalesValuet, unlike TotalSalesValue in StockReconciliationDetails.
        /// Any mapping between the two types must pair them explicitly.
        /// </summary>
        [DataMember]
        public decimal TotalSalesValuet { get; set; }
        [DataMember]
        public int Unit { get; set; }
        [DataMember]
        public decimal fQuantity { get; set; }
        [DataMember]
        public string UnitName { get; set; }
        [DataMember]
        public int RowCount { get; set; }

        /// <summary>
        /// SNo is a public field rather than a property. It is still serialized because it carries
        /// DataMember.
        /// </summary>
        [DataMember]
        public string SNo;
       
    }
}
