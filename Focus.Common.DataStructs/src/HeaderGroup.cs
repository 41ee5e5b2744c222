using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A group of template fields (company, users, ...) whose values fill a print layout.
    /// </summary>
    [Serializable, DataContract]
    public class HeaderGroup
    {
        public HeaderGroup()
        {
        }

        public HeaderGroup(string strGroupName)
        {
            GroupName = strGroupName;
        }

        public HeaderGroup(string strGroupName, TemplateFields[] arrFields)
        {
            GroupName = strGroupName;
            Fields = arrFields;
        }

        /// <summary>
        /// The group's kind as the layouts number it (the voucher header 2).
        /// </summary>
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string GroupName { get; set; }

        [DataMember]
        public TemplateFields[] Fields { get; set; }
    }
}
