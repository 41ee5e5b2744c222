/*
 * One column customization row for a PDC grid screen: the screen type, the field identity, its
 * header text, width, column position, alignment, data type, and an Exist flag.
 */
using System;
using System.Runtime.Serialization;



namespace Focus.CoreTransaction.DataStructs
{
    [Serializable, DataContract]

    public class PDCGridCustomization
    {
        /// <summary>
        /// Get or sets a flag whether this cusotmization exists
        /// </summary>
        [DataMember]
        public bool Exist { get; set; }

        /// <summary>
        /// The screen type id groups rows. SavePDCGridCustomization sends an array of these rows
        /// together with its own iScreenTypeId.
        /// </summary>
        [DataMember]
        public int iScreenTypeId { get; set; }

        [DataMember]
        public int iFieldId { get; set; }

        /// <summary>
        /// There are two name members, sFieldName and InternalFieldName, and nothing here keeps
        /// them in step.
        /// </summary>
        [DataMember]
        public string sFieldName { get; set; }

        [DataMember]
        public string InternalFieldName { get; set; }
		
        [DataMember]
        public string sHeaderText { get; set; }
		
        [DataMember]
        public int iWidth { get; set; }
		
        /// <summary>
        /// The column index is stored as sent; nothing here checks whether two rows share a
        /// position.
        /// </summary>
        [DataMember]
        public int iColumnIndex { get; set; }
		
        [DataMember]
        public int Allignment { get; set; }
		
        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public Boolean IsDuplicate { get; set; }

    }

}
