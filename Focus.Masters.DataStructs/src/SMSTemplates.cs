/*
 * Carries one template's id, name, body text, byte Type and byte ScreenID as a serializable
 * contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A message template (cCore_MasterCustomTemplate) and the fields its body names.
    /// </summary>
    [Serializable, DataContract]
    public class SMSTemplates
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Body { get; set; }
        [DataMember]
        public byte Type { get; set; }
        [DataMember]
        public byte ScreenID { get; set; }
        /// <summary>
        /// Stored apart from Body and not derived from it here, so whoever edits Body must refresh
        /// this array.
        /// </summary>
        [DataMember]
        public string[] BodyFields { get; set; }
    }
}
