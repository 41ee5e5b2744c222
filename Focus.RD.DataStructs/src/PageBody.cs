using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A column of a layout's body grid: the field it prints ("Body.Qty": group and field name),
    /// the field's id, the condition a row must meet and the function its club-by subtotal takes.
    /// </summary>
    [Serializable, DataContract]
    public class PageBody
    {
        [DataMember]
        public string Column { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string Condition { get; set; }

        [DataMember]
        public AggregateFunction FunctionType { get; set; }
    }
}
