/*
 * Holds a byte Buffer with an Int64 OffSet and the total fileSize, so a receiver can place each
 * buffer within a file of known length.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
   public class PriceBookXmlExport
    {
       [DataMember]
       public byte[] Buffer { get; set; }

       [DataMember]
       public Int64 OffSet { get; set; }

       [DataMember]
       public Int64 fileSize { get; set; }
    }
}
