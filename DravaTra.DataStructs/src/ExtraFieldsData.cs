/*
 * Describes one extra field: where it is placed (screen, header flag, group), its shape (type,
 * size, default, formula) and the ids of the records it belongs to. It is sent as a data-contract
 * message and holds no logic.
 */
#region Using Directives
using System;
using System.Runtime.Serialization;
#endregion

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Represents a single extra field definition and its value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExtraFieldsData
    {
        #region Construction
        #endregion

        #region Fields

        [DataMember]
        public int RowId
        {
            get;
            set;
        }

        [DataMember]
        public int FieldId
        {
            get;
            set;
        }

        [DataMember]
        public int ScreenId
        {
            get;
            set;
        }

        [DataMember]
        public bool IsHeader
        {
            get;
            set;
        }

        [DataMember]
        public string FieldName
        {
            get;
            set;
        }

        [DataMember]
        public string Caption
        {
            get;
            set;
        }

        [DataMember]
        public String Group
        {
            get;
            set;
        }

        /// <summary>
        /// FieldType is a byte, so only codes 0 to 255 fit; their meanings are not defined here.
        /// </summary>
        [DataMember]
        public byte FieldType
        {
            get;
            set;
        }

        [DataMember]
        public int FieldSize
        {
            get;
            set;
        }

        /// <summary>
        /// DefValue, StringValues and Formula are all strings whatever FieldType says, so the
        /// receiver has to parse them.
        /// </summary>
        [DataMember]
        public string DefValue
        {
            get;
            set;
        }

        [DataMember]
        public string StringValues
        {
            get;
            set;
        }

        [DataMember]
        public string Formula
        {
            get;
            set;
        }

        /// <summary>
        /// MasterId and RecordId are separate ints, and no link between them is enforced.
        /// </summary>
        [DataMember]
        public int MasterId
        {
            get;
            set;
        }

        /// <summary>
        /// bit, bBeforeQty and bVoucherHeader are int, not bool, so any integer passes through,
        /// unlike IsHeader and IsMandatory.
        /// </summary>
        [DataMember]
        public int bit
        {
            get;
            set;
        }
        [DataMember]
        public int RecordId
        {
            get;
            set;
        }

        [DataMember]
        public bool IsMandatory
        {
            get;
            set;
        }

        [DataMember]
        public string VariableName
        {
            get;
            set;
        }
        [DataMember]
        public bool bMappingQCStockTransfer
        {
            get;
            set;
        }
        [DataMember]
        public int iVoucherType
        {
            get;
            set;
        }
        [DataMember]
        public int bBeforeQty
        {
            get;
            set;
        }
        [DataMember]
        public int bVoucherHeader
        {
            get;
            set;
        }
        #endregion
    }
}
