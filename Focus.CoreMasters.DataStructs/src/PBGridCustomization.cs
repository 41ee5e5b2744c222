/*
 * Describes one grid column's customization for a screen type: field id and name, header text,
 * width, column position, alignment and data type, plus the Exist and IsDuplicate flags.
 * SaveGridCustomization sends an array of these.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class PBGridCustomization
    {
        [DataMember]
        public bool Exist { get; set; }

        [DataMember]
        public int iScreenTypeId { get; set; }

        [DataMember]
        public int iFieldId { get; set; }

        [DataMember]
        public String sFieldName { get; set; }

        [DataMember]
        public String sHeaderText { get; set; }

        [DataMember]
        public int iWidth { get; set; }

        [DataMember]
        public int iColumnIndex { get; set; }

        /// <summary>
        /// The serialized member name defaults to the property name, so renaming Allignment changes
        /// the data contract.
        /// </summary>
        [DataMember]
        public int Allignment { get; set; }

        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public Boolean IsDuplicate { get; set; }

    }
}
