using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// What a user list control shows (RDMethods.GetListControlData): the table or view, its
    /// key and display columns, the filter, and the columns always shown (comma-separated).
    /// </summary>
    [Serializable, DataContract]
    public class ListControlData
    {
        [DataMember]
        public string TableView { get; set; }

        [DataMember]
        public string PrimaryColumn { get; set; }

        [DataMember]
        public string DisplayColumn { get; set; }

        [DataMember]
        public string Filter { get; set; }

        [DataMember]
        public string MandatoryFields { get; set; }
    }
}
