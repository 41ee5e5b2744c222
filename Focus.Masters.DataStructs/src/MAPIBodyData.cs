using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The body values of a master or form saved through the API: the rows of each body table.
    /// </summary>
    [Serializable, DataContract]
    public class MAPIBodyData
    {
        [DataMember]
        public List<MAPIBodyTable> BodyTables { get; set; }
    }
}
