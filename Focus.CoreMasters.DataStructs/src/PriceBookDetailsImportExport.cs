/*
 * Extends PriceBookDetails with the price book name and with the name and code of each product,
 * account, tag, currency and unit, so a row can be written or read using readable values as well
 * as ids.
 */
using System;
using System.Runtime.Serialization;


namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]

  public class PriceBookDetailsImportExport: PriceBookDetails
    {
      [DataMember]
      public string PriceBook { get; set; }
      [DataMember]
      public string ProductName { get; set; }
      [DataMember]
      public string ProductCode { get; set; }
      [DataMember]
      public string AccountName { get; set; }
      [DataMember]
      public string AccountCode { get; set; }
      [DataMember]
      public string TagName { get; set; }
      [DataMember]
      public string TagCode { get; set; }
      [DataMember]
      public string CurrencyName { get; set; }
      [DataMember]
      public string CurrencyCode { get; set; }
      [DataMember]
      public string UnitName { get; set; }
      [DataMember]
      public string UnitCode { get; set; }
      /// <summary>
      /// Hides the inherited UnitId. Code holding the object as PriceBookDetails reads and writes
      /// the base property, which is a separate value.
      /// </summary>
      [DataMember]
      public int UnitId { get; set; }
    }
}
