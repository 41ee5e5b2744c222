using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Masters XML to import, the location it came from and the id mappings known so far.
    /// </summary>
    [Serializable, DataContract]
    public class ImportDataFrmXMLToDB
    {
        [DataMember]
        public string XMLValue { get; set; }

        [DataMember]
        public int SourceLocationId { get; set; }

        [DataMember]
        public MasterIdCollection[] MasterIdCollections { get; set; }
    }
}
