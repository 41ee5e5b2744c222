/*
 * Holds a caption for one LanguageID, attached to whatever the LinkType and LinkID pair names.
 * Master.LanguageDtls holds these.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A caption in one language (cCore_LanguageCaptions-like link).
    /// </summary>
    [Serializable, DataContract]
    public class LanguageDtls
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public int LanguageID { get; set; }

        [DataMember]
        public int LinkID { get; set; }

        [DataMember]
        public int LinkType { get; set; }
    }
}
