/*
 * Describes an info panel: its identity, type and caption, its source (a query, a URL or a table
 * name), its Row and RowSpan, and the fields and variables it shows. Master.InfoPanels holds an
 * array of these. InfoPanelParam has members of the same names and types, among them Buildfrom,
 * Query, TableName, FieldsColumns and VariableColumns.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An info panel of a master (cCore_MasterInfoPanels) and its place for a user (cCore_MasterInfoPanelSeq).
    /// </summary>
    [Serializable, DataContract]
    public class InfoPanel
    {
        [DataMember]
        public int PanelId { get; set; }

        [DataMember]
        public string PanelName { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public IPanelType PanelType { get; set; }

        [DataMember]
        public string Desc { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public bool RecordChange { get; set; }

        [DataMember]
        public bool IsAdded { get; set; }

        /// <summary>
        /// Buildfrom is a byte code whose values are set by the code that reads the panel.
        /// </summary>
        [DataMember]
        public byte Buildfrom { get; set; }

        [DataMember]
        public int Time { get; set; }

        [DataMember]
        public string Query { get; set; }

        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public int Row { get; set; }

        [DataMember]
        public int RowSpan { get; set; }

        [DataMember]
        public int TypeID { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public InfoPanelFields[] FieldsColumns { get; set; }

    

        [DataMember]
        public VariableDtls[] VariableColumns { get; set; }
    }
}
