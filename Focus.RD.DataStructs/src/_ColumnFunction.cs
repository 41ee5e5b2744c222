using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// What a report column computes: its aggregate function, and whether it is a plain
    /// function, a formula over other columns (the column's Formula) or a dynamic column (the
    /// link field's id in the column's Formula).
    /// </summary>
    [Serializable, DataContract]
    public class _ColumnFunction
    {
        [DataMember]
        public AggregateFunction Function { get; set; }

        [DataMember]
        public _FunctionType FunctionType { get; set; }
    }
}
