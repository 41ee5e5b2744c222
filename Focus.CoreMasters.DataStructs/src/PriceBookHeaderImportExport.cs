/*
 * Adds an array of import/export detail rows and a PbImportFilter to PriceBookHeader, as public
 * DataMember fields.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
   [Serializable()]
    [DataContract]
    public class PriceBookHeaderImportExport : PriceBookHeader
   {
       [DataMember]
       public PriceBookDetailsImportExport [] PBDetailsImportExport;
       [DataMember]
       public PbImportFilter eFilter;
   }
}
