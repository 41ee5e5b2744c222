/*
 * Summarizes one field: id, name, caption and data type id, flags for audit trail, increment and
 * information, and the master it links to with the value and display columns taken from it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FieldInfo
    {
        [DataMember]
        public bool AuditTrial { get; set; }

        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public bool IncrementalField { get; set; }

        [DataMember]
        public bool InformationField { get; set; }

        /// <summary>
        /// The link is given here only by name strings, where Fields also carries a numeric
        /// LinkMasterId.
        /// </summary>
        [DataMember]
        public string LinkDisplayField { get; set; }

        [DataMember]
        public string LinkMaster { get; set; }

        [DataMember]
        public string LinkValueField { get; set; }
    }
}
