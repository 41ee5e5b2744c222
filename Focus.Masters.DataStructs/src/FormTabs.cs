/*
 * One tab of a form, with its caption, name, type, hidden flag and per-language captions. It holds
 * FormTables, each of which holds FormFields, and FormDetail.Tabs holds an array of tabs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormTabs
    {
        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public string TabCaption { get; set; }

        [DataMember]
        public int TabId { get; set; }

        [DataMember]
        public string TabName { get; set; }

        [DataMember]
        public int TabType { get; set; }

        [DataMember]
        public FormTables[] Tables { get; set; }

        [DataMember]
        public FormLanguageDtls[] LanguageDtls { get; set; }
    }
}
