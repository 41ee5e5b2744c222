/*
 * A flattened price book line in which each id sits beside its name and code, dates come both as
 * Int32 and as strings, and outlet, alias and audit fields are added. Not every property is a data
 * member, so the contract carries fewer fields than the class holds.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
   public class PriceBookDetailsForIntegration
    {

       [DataMember]
       public Int32 SequenceNumber { get; set; }

       [DataMember]
       public Int32 PriceBookId { get; set; }

       /// <summary>
       /// PriceBookName has no DataMember, and neither do the product, account, tag and currency
       /// names and codes below. DataContractSerializer drops them and only their ids travel, while
       /// unit and outlet names and codes are serialized.
       /// </summary>
       public String PriceBookName { get; set; }

       [DataMember]
       public Int32 ProductId { get; set; }

       public String ProductName { get; set; }

       public String ProductCode { get; set; }

       [DataMember]
       public Int32 AccountId { get; set; }

       public String AccountName { get; set; }

       public String AccountCode { get; set; }

       [DataMember]
       public Int32 TagId { get; set; }

       public String TagName { get; set; }

       public String TagCode { get; set; }

       [DataMember]
       public Int32 CurrencyId { get; set; }

       public String CurrencyName { get; set; }

       public String CurrencyCode { get; set; }

       [DataMember]
       public Int32 StartDate { get; set; }

       /// <summary>
       /// The string forms of the dates travel alongside the Int32 values, and nothing here keeps
       /// the two in step.
       /// </summary>
       [DataMember]
       public String strStartDate { get; set; }

       [DataMember]
       public Int32 EndDate { get; set; }

       [DataMember]
       public String strEndDate { get; set; }

       [DataMember]
       public decimal MinQty { get; set; }

       [DataMember]
       public decimal MaxQty { get; set; }

       [DataMember]
       public Int32 UnitId { get; set; }

       [DataMember]
       public String UnitName { get; set; }

       [DataMember]
       public Int32 OutletId { get; set; }

       [DataMember]
       public String UnitCode { get; set; }

       [DataMember]
       public String OutletName { get; set; }

       [DataMember]
       public String OutletCode { get; set; }

       [DataMember]
       public String Alias { get; set; }

       [DataMember]
       public String ProductAlias { get; set; }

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
       /// Here MarkDeleted is an Int32 and IsEdited a Boolean, the reverse of PriceBookDetails.
       /// </summary>
       [DataMember]
       public Int32 MarkDeleted { get; set; }

       [DataMember]
       public Boolean IsEdited { get; set; }

       /// <summary>
       /// Spelled LocationId here but LocatoinId in PriceBookDetails, so mapping by member name
       /// will not pair the two.
       /// </summary>
       [DataMember]
       public Int32 LocationId { get; set; }

       /// <summary>
       /// ModifiedBy and CreatedBy are strings and the dates are Int32, unlike the Int32 user ids
       /// and Int64 dates in PriceBookDetails.
       /// </summary>
       [DataMember]
       public String ModifiedBy { get; set; }
       [DataMember]
       public Int32 ModifiedDate { get; set; }

       [DataMember]
       public Int32 CreatedDate { get; set; }
       [DataMember]
       public String CreatedBy { get; set; }



    }
}
