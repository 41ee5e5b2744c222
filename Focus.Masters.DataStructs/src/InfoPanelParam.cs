/*
 * A panel request for one record. It holds the panel's id and master type, its source query or
 * table, and its fields and variables. RecordId and TagId select the data, and a Culture and a
 * Precision travel with the request.
 */
using System;
using System.Runtime.Serialization;
using System.Globalization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// What an info panel is to show for one record (and tag).
    /// </summary>
    [Serializable, DataContract]
    public class InfoPanelParam
    {
        [DataMember]
        public byte Buildfrom { get; set; }

        [DataMember]
        public string Caption { get; set; }

        /// <summary>
        /// CultureInfo is a framework type carried here as a data member, and this type only holds
        /// it.
        /// </summary>
        [DataMember]
        public CultureInfo Culture { get; set; }

        [DataMember]
        public InfoPanelFields[] FieldsColumns { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public int PanelId { get; set; }

        [DataMember]
        public int Precision { get; set; }

        [DataMember]
        public string Query { get; set; }

        [DataMember]
        public int RecordId { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public int TagId { get; set; }

    

        [DataMember]
        public VariableDtls[] VariableColumns { get; set; }
    }
}
