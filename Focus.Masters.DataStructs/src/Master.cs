/*
 * A master's full definition as one serializable object. It holds the tabs with their tables and
 * fields, plus its rules, unique constraints, external modules, info panels, attached reports and
 * per-language captions. OldViewId and OldMasterTypeId sit beside ViewId and MasterTypeId as a
 * second pair of ids. GetFieldsDtls walks Tabs and flattens every field into a FieldsDtls entry.
 * It has no [DataMember], and methods are never serialized.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master's definition: tabs, tables, fields, rules, modules, panels.
    /// </summary>
    [Serializable, DataContract]
    public class Master
    {
        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public bool AllowRevision { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public ExternalModules[] ExternalModules { get; set; }

        [DataMember]
        public InfoPanel[] InfoPanels { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool IsGroupMandatory { get; set; }

        [DataMember]
        public bool IsPickCode { get; set; }

        [DataMember]
        public LanguageDtls[] LanguageDtls { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public int MenuUnder { get; set; }

        [DataMember]
        public string MenuUnderCaption { get; set; }

        [DataMember]
        public string MenuUnderName { get; set; }

        [DataMember]
        public string Module { get; set; }

        [DataMember]
        public ReportsAttchedOnMaster ReportsAttached { get; set; }

        [DataMember]
        public Rules[] Rules { get; set; }

        [DataMember]
        public bool SearchBy { get; set; }

        [DataMember]
        public Tabs[] Tabs { get; set; }

        [DataMember]
        public UniqueConstraints[] UniqueConstraints { get; set; }

        [DataMember]
        public int ViewId { get; set; }
    

        [DataMember]
        public int OldViewId { get; set; }

        [DataMember]
        public int OldMasterTypeId { get; set; }
    

        /// <summary>
        /// The fields of all the master's tabs and tables, as the pick lists show them (an import
        /// finds a rule condition's linked field among them by name).
        /// </summary>
        public FieldsDtls[] GetFieldsDtls()
        {
            // Builds the result in a list and returns it as an array, so each call returns a new
            // array, which is empty rather than null when there is nothing to list.
            List<FieldsDtls> lstFields = new List<FieldsDtls>();
            if (Tabs == null)
                return lstFields.ToArray();
            foreach (Tabs objTab in Tabs)
            {
                // Null tabs, tabs with no Tables, null tables and tables with no Fields are
                // skipped, so such gaps don't stop the walk. For example, two tabs where the first
                // has null Tables and the second has one table of 3 fields give 3 entries, in tab,
                // then table, then field order.
                if (objTab == null || objTab.Tables == null)
                    continue;
                foreach (Tables objTable in objTab.Tables)
                {
                    if (objTable == null || objTable.Fields == null)
                        continue;
                    foreach (Fields objField in objTable.Fields)
                    {
                        // Only seven values are copied, with TableName taken from the enclosing
                        // table and the field's DataTypeId stored in DataType. Fields that repeat
                        // across tables are kept as separate entries.
                        lstFields.Add(new FieldsDtls
                        {
                            FieldId = objField.FieldId,
                            FieldName = objField.FieldName,
                            Caption = objField.FieldCaption,
                            TableName = objTable.TableName,
                            DataType = objField.DataTypeId,
                            DefaultValue = objField.DefaultValue,
                            linkMasterID = objField.LinkMasterId
                        });
                    }
                }
            }
            return lstFields.ToArray();
        }
    }
}
