using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class FMasterLayout
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string AliasName { get; set; }

        [DataMember]
        public double ColumnWidth { get; set; }
    }
}
