using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A body table of a master or form saved through the API and its rows (an empty name is
    /// looked up from the fields by the save).
    /// </summary>
    [Serializable, DataContract]
    public class MAPIBodyTable
    {
        public MAPIBodyTable()
        {
            MAPIDataRow = new List<MAPIDataRow>();
        }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public List<MAPIDataRow> MAPIDataRow { get; set; }

        public int GetRowCount()
        {
            return MAPIDataRow == null ? 0 : MAPIDataRow.Count;
        }
    }
}
