/*
 * Represents one price book line: the price book, product, account, tag, currency, unit and
 * location it applies to, its date range and quantity bounds, fourteen decimal values, and audit
 * and authorization fields. PriceBookDetailsImportExport extends it with names and codes for these
 * ids.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class PriceBookDetails
    {
       
        [DataMember]
        public int TotalRows { get; set; }

        [DataMember]
        public Int32 SequenceNumber { get; set; }

        [DataMember]
        public Int32 PriceBookId { get; set; }

        /// <summary>
        /// Has no DataMember, so DataContractSerializer leaves PriceBookName out and the receiving
        /// side sees null. Serializable binary serialization still keeps it.
        /// </summary>
        public String PriceBookName { get; set; }
        
        [DataMember]
        public Int32 ProductId { get; set; }

        [DataMember]
        public String Alias { get; set; }

        [DataMember]
        public Int32 AccountId { get; set; }

        [DataMember]
        public Int32 TagId { get; set; }

        [DataMember]
        public Int32 CurrencyId { get; set; }

        /// <summary>
        /// Start and end dates are Int32, whereas the created, modified and sync stamps below are
        /// Int64; keep these widths when mapping.
        /// </summary>
        [DataMember]
        public Int32 StartDate { get; set; }

        [DataMember]
        public Int32 EndDate { get; set; }

        [DataMember]
        public decimal MinQty { get; set; }

        [DataMember]
        public decimal MaxQty { get; set; }

        [DataMember]
        public Int32 UnitId { get; set; }

        /// <summary>
        /// First of fourteen decimal slots, Val0 through Val13. ProductValues and
        /// PriceBookDetailsForIntegration use the same names, so the values map slot by slot.
        /// </summary>
        [DataMember]
        public decimal Val0 { get; set; }

        [DataMember]
        public decimal Val1 { get; set; }

        [DataMember]
        public decimal Val2 { get; set; }

        [DataMember]
        public decimal Val3 { get; set; }

        [DataMember]
        public decimal Val4 { get; set; }

        [DataMember]
        public decimal Val5 { get; set; }

        [DataMember]
        public decimal Val6 { get; set; }

        [DataMember]
        public decimal Val7 { get; set; }

        [DataMember]
        public decimal Val8 { get; set; }

        [DataMember]
        public decimal Val9 { get; set; }

        [DataMember]
        public decimal Val10 { get; set; }

        [DataMember]
        public decimal Val11 { get; set; }

        [DataMember]
        public decimal Val12 { get; set; }

        [DataMember]
        public decimal Val13 { get; set; }

        /// <summary>
        /// A bool here but an Int32 in PriceBookDetailsForIntegration, so the value must be
        /// converted between the two.
        /// </summary>
        [DataMember]
        public Boolean MarkDeleted { get; set; }

        [DataMember]
        public Int32 LocatoinId { get; set; }

        /// <summary>
        /// An Int32 here, while PriceBookDetailsForIntegration holds IsEdited as a Boolean.
        /// </summary>
        [DataMember]
        public Int32 IsEdited { get; set; }
        
        [DataMember]
        public Int64 CreatedDate { get; set; }
        [DataMember]
        public Boolean EditedFrom { get; set; }

        [DataMember]
        public Int64 ModifiedDate { get; set; }
        [DataMember]
        public Int64 SyncReceivedDate { get; set; }
        [DataMember]
        public Int32 EditingLocation { get; set; }
        [DataMember]
        public Int32 CreatedBy { get; set; }
        [DataMember]
        public Int32 ModifiedBy { get; set; }
        [DataMember]
        public Int32 RateEidted { get; set; }

        [DataMember]
        public Int16 AuthStatus { get; set; }
        [DataMember]
        public String AuthReason { get; set; }
        /// <summary>
        /// Without DataMember, IsPending is not serialized by DataContractSerializer and arrives as
        /// false.
        /// </summary>
        public Boolean IsPending { get; set; }

    }
}
