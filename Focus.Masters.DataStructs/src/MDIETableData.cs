using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The rows a record has in one table.
    /// </summary>
    [Serializable, DataContract]
    public class MDIETableData
    {
        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public MDIEFieldDataRow[] MDIEFieldDataRow { get; set; }
    }
}
