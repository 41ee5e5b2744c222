/*
 * Defines one extra field to add to a master type. It sets the caption, name and tab, the data
 * type and display control, and a link to another master. It also sets a regular expression with
 * its error message, a default value, a maximum size and flags for hidden, mandatory, multiline,
 * read-only, narration and unique.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class ExtraField
    {

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string TabCaption { get; set; }

        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public int DisplayControlId { get; set; }

        [DataMember]
        public int LinkMasterId { get; set; }

        /// <summary>
        /// RegularExpression and ErrorMessage are separate strings; nothing here ties them together
        /// or checks that the pattern is valid.
        /// </summary>
        [DataMember]
        public string RegularExpression { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public string ValueMember { get; set; }

        [DataMember]
        public string DisplayMember { get; set; }

        [DataMember]
        public string MandatoryFields { get; set; }

        /// <summary>
        /// A bool here, whereas AddFormField uses an enum and AdvFormImport an int for a member of
        /// the same name.
        /// </summary>
        [DataMember]
        public bool TableType { get; set; }

        /// <summary>
        /// Spelled as it stands; the property name is the serialized name, so keep it when matching
        /// data.
        /// </summary>
        [DataMember]
        public string ExternlTableName { get; set; }

        /// <summary>
        /// An int with no range check, so 0 or negative values pass through unchanged.
        /// </summary>
        [DataMember]
        public int MaxSize { get; set; }


        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public bool Hidden { get; set; }

        [DataMember]
        public bool Mandatory { get; set; }

        [DataMember]
        public bool Multiline { get; set; }

        [DataMember]
        public bool ReadOnly { get; set; }

        [DataMember]
        public bool StdNarration { get; set; }

        [DataMember]
        public int InputStyle { get; set; }

        [DataMember]
        public bool Unique { get; set; }
    }
}
