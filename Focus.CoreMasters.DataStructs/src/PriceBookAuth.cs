/*
 * Describes one authorization entry for a price book: its type and id, a sequence number, a
 * condition query string, a status code and the price book name, all serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class PriceBookAuth
    {
        [DataMember]
        public int AuthorizationDetailsId { get; set; }

         [DataMember]
        public PriceBookType ePbType { get; set; }

         [DataMember]
        public Int32 PricebookId { get; set; }

         [DataMember]
         public Int32 SequenceNo { get; set; }


         /// <summary>
         /// Carried as raw text; this class neither parses nor checks it.
         /// </summary>
         [DataMember]
         public String ConditionQuery { get; set; }

         [DataMember]
        public Int32 Status { get; set; }

        [DataMember]
        public string PricebookName { get; set; }
    }
}
