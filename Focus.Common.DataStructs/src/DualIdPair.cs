using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class DualIdPair
    {
        public DualIdPair()
        {
        }

        /// <summary>
        /// Two ids (a cell's row and column in 028's voucher print to a sheet) and a value.
        /// </summary>
        public DualIdPair(int iId, int iSubId, object oValue)
        {
            Id = iId;
            SubId = iSubId;
            Value = oValue;
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int SubId { get; set; }

        [DataMember]
        public object Value { get; set; }
    }
}
