/*
 * Describes one place that refers to a master: the field's caption and type, the linked master's
 * name and id, and the tab the field is on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class Dependencies
    {
        [DataMember]
        public string FieldCaption { get; set; }

        /// <summary>
        /// The field type as a string, not a numeric id.
        /// </summary>
        [DataMember]
        public string FieldType { get; set; }

        [DataMember]
        public string LinkMasterName { get; set; }

        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string TabName { get; set; }
    }
}
