/*
 * Holds a start and end date pair as Int32 values, together with an abbreviation, an Int16
 * CustomizeDisplay code and an IsActive flag.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
   public class StartEndDates
    {
       [DataMember]
       public Int32 iStartDate { get; set; }
       [DataMember]
       public Int32 iEndDate{ get; set; }

       [DataMember]
       public String sAbbr { get; set; }

       [DataMember]
       public Int16 CustomizeDisplay { get; set; }

       [DataMember]
       public Boolean IsActive { get; set; }
    }
}
