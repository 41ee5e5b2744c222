/*
 * The full description of a form. It extends Form with captions, menu and view ids, and the nested
 * tabs, views, rules, triggers, external modules, unique constraints and per-language captions.
 * Tabs lead to tables and then to fields (FormTabs, FormTables, FormFields). FormImportExportData,
 * ImportExportForm and FormScreenStructure carry it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormDetail : Form
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public FormDependencies Dependencies { get; set; }

        [DataMember]
        public FormsExternalModule[] ExternalModules { get; set; }

        [DataMember]
        public string FormCaption { get; set; }

        [DataMember]
        public int FormMenuId { get; set; }

        [DataMember]
        public int FormTypeId { get; set; }

        [DataMember]
        public FormViewDetails[] FormViews { get; set; }

        [DataMember]
        public Rules[] Rules { get; set; }

        [DataMember]
        public FormTabs[] Tabs { get; set; }

        /// <summary>
        /// Triggers is a List while the other collections are arrays, and any of them may be null.
        /// </summary>
        [DataMember]
        public List<Triggers> Triggers { get; set; }

        [DataMember]
        public int ViewId { get; set; }

        [DataMember]
        public FormLanguageDtls[] LanguageDtls { get; set; }

        [DataMember]
        public UniqueConstraints[] UniqueConstraints { get; set; }
    }
}
