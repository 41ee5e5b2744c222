using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class IdNameTag
    {
        public IdNameTag()
        {
        }

        public IdNameTag(int iD, string name, object tag)
        {
            ID = iD;
            Name = name;
            Tag = tag;
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Tag { get; set; }

        /// <summary>
        /// The voucher field (VWVoucherFields) the value was read from, as 028's hire-purchase
        /// screens keep it beside a control's or grid column's value; not sent.
        /// </summary>
        public object VWVoucherFields { get; set; }
    }
}
