using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One master type in a master export/import XML: its name, module, type id and search-by flag, its tables and fields, its records, its trees and their fields.
    /// </summary>
    [Serializable, DataContract]
    public class MDIE
    {
        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public string ModuleName { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public bool SearchBy { get; set; }

        [DataMember]
        public MDIETables[] MDIETables { get; set; }

        [DataMember]
        public MDIERecord[] MDIERecord { get; set; }

        [DataMember]
        public MDIETreeData MDIETree { get; set; }

        [DataMember]
        public MDIETreeFieldData MDIETreeFieldData { get; set; }
    }
}
