/*
 * Describes one selectable grid column: its caption, field name and id, whether it is a body
 * field, its data type code and its width.
 */
using System;
using System.Runtime.Serialization;




namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Each property is a plain pass-through to its private backing field, with no validation.
    /// </summary>
    [Serializable, DataContract]
    public class GridFields
    {
        #region Fields

        /// <summary>
        /// These fields carry no DataMember, so DataContractSerializer writes only the properties
        /// below. The [Serializable] attribute means a field-based formatter would write these
        /// fields instead.
        /// </summary>
        private bool m_IsSelected;
        private string m_Caption;
        private string m_FieldName;
        private int m_FieldId;
        private bool m_bIsBody;
        private byte m_iDataType;
        private int m_Width;


        #endregion

        [DataMember]
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; }
        }

        [DataMember]
        public string Caption
        {
            get { return m_Caption; }
            set { m_Caption = value; }
        }


        [DataMember]
        public string FieldName
        {
            get { return m_FieldName; }
            set { m_FieldName = value; }
        }

        [DataMember]
        public int FieldId
        {
            get { return m_FieldId; }
            set { m_FieldId = value; }
        }

        [DataMember]
        public bool IsBody
        {
            get { return m_bIsBody; }
            set { m_bIsBody = value; }
        }

        /// <summary>
        /// The data type code is a byte, so any value from 0 to 255 round-trips unchanged.
        /// </summary>
        [DataMember]
        public byte DataType
        {
            get { return m_iDataType; }
            set { m_iDataType = value; }
        }

        [DataMember]
        public int Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }
    }
}
