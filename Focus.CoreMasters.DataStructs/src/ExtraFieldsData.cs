/*
 * Holds the definition of one extra field as a serializable record: its ids, whether it is a
 * header field, its caption and group, its type and size, its default and string values, its
 * formula and a mandatory flag.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// This structure contains the fields related to ExtraFields screen
    /// </summary>
    [DataContract]
    [Serializable]
    public class ExtraFieldsData
    {
        #region Private Vairables for Data Contract

        [DataMember]
        public int RowId { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public int ScreenId { get; set; }

        [DataMember]
        public Boolean IsHeader { get; set; }

        [DataMember]
        public String FieldName { get; set; }

        [DataMember]
        public String Caption { get; set; }

        [DataMember]
        public String Group { get; set; }

        /// <summary>
        /// FieldType is a byte here but an int in ExtraFieldsHeadersPrepared, so copying from there
        /// needs a narrowing cast.
        /// </summary>
        [DataMember]
        public Byte FieldType { get; set; }

        [DataMember]
        public int FieldSize { get; set; }

        [DataMember]
        public String DefValue { get; set; }

        [DataMember]
        public String StringValues { get; set; }

        [DataMember]
        public string Formula { get; set; }

        [DataMember]
        public int MasterId { get; set;}

        /// <summary>
        /// bit is an int rather than a bool, so nothing here limits it to 0 and 1.
        /// </summary>
        [DataMember]
        public int bit { get; set; }

        [DataMember]
        public int RecordId { get; set; }

        /// <summary>
        /// Used at the Title Mapping for Product Master Import
        /// </summary>
        [DataMember]
        public Boolean IsMandatory { get; set; }
        #endregion
    }
}
