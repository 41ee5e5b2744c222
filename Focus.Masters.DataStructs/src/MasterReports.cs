using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A report attached to a master type: id, module, caption and name (the caption without spaces).
    /// </summary>
    [Serializable, DataContract]
    public class MasterReports
    {
        [DataMember]
        public int ReportId { get; set; }

        [DataMember]
        public int ModuleTypeId { get; set; }

        [DataMember]
        public string ReportCaption { get; set; }

        [DataMember]
        public string ReportName { get; set; }
    }
}
