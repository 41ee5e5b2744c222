using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A voucher row as the report service orders it (RDMethods.GetOrderByData): the row's body
    /// id, its item and the text of the fields it is ordered/grouped by (comma separated).
    /// </summary>
    [Serializable, DataContract]
    public class OrderByData
    {
        [DataMember]
        public int BodyId { get; set; }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Particulars { get; set; }
    }
}
