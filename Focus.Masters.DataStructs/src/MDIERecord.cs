using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One exported master record: the rows it has in each table.
    /// </summary>
    [Serializable, DataContract]
    public class MDIERecord
    {
        [DataMember]
        public MDIETableData[] MDIETableData { get; set; }
    }
}
