/*
 * Data contracts for a transaction grid. TranGridField pairs column definitions (GridFieldInfo)
 * with view options (TranViewInput) and a set of field ids, and GridFieldDetail pairs the same
 * column definitions with row values. None of these classes has a constructor or any logic, so
 * arrays and nested objects start null and bools start false until a caller sets them.
 */
namespace Focus.Transactions.DataStructs
{
    using Focus.Common.DataStructs;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Grid layout for the transaction view. Its properties carry DataMember, so
    /// DataContract serialization sends them.
    /// </summary>
    [Serializable, DataContract]
    public class TranGridField
    {
        // Fields
        private int[] arrCustomizeField;
        /// <summary>
        /// Null until a caller assigns the column list.
        /// </summary>
        private Focus.Transactions.DataStructs.GridFieldInfo[] arrGridFieldInfo;
        private Focus.Transactions.DataStructs.TranViewInput objTranViewInput;

        // Properties
        [DataMember]
        public Focus.Transactions.DataStructs.GridFieldInfo[] GridFieldsInfo
        {
            get
            {
                return this.arrGridFieldInfo;
            }
            set
            {
                this.arrGridFieldInfo = value;
            }
        }

        [DataMember]
        public Focus.Transactions.DataStructs.TranViewInput ViewInput
        {
            get
            {
                return this.objTranViewInput;
            }
            set
            {
                this.objTranViewInput = value;
            }
        }

        /// <summary>
        /// Holds field ids only; nothing here checks them against GridFieldsInfo.
        /// </summary>
        [DataMember]
        public int[] CustomizeFields
        {
            get
            {
                return this.arrCustomizeField;
            }
            set
            {
                this.arrCustomizeField = value;
            }
        }
}

    /// <summary>
    /// One grid column: field, header text, width, visibility and data type.
    /// </summary>
    [Serializable, DataContract]
    public class GridFieldInfo
    {
        // Fields
        private int iFieldId;
        /// <summary>
        /// Stored as given; no unit or range is enforced.
        /// </summary>
        private int iColumnWidth;
        private bool bHidden;
        private string strHeaderText;
        private string strFieldName;
        /// <summary>
        /// Holds the enum's zero value until set.
        /// </summary>
        private Focus.Common.DataStructs.MasterDataType objDataType;

        // Properties
        [DataMember]
        public string HeaderText
        {
            get
            {
                return this.strHeaderText;
            }
            set
            {
                this.strHeaderText = value;
            }
        }
        [DataMember]
        public string FieldName
        {
            get
            {
                return this.strFieldName;
            }
            set
            {
                this.strFieldName = value;
            }
        }
        [DataMember]
        public Focus.Common.DataStructs.MasterDataType DataType
        {
            get
            {
                return this.objDataType;
            }
            set
            {
                this.objDataType = value;
            }
        }
        [DataMember]
        public int FieldId
        {
            get
            {
                return this.iFieldId;
            }
            set
            {
                this.iFieldId = value;
            }
        }
        [DataMember]
        public int ColumnWidth
        {
            get
            {
                return this.iColumnWidth;
            }
            set
            {
                this.iColumnWidth = value;
            }
        }
        /// <summary>
        /// False by default, so a column counts as shown unless it is hidden explicitly.
        /// </summary>
        [DataMember]
        public bool IsHidden
        {
            get
            {
                return this.bHidden;
            }
            set
            {
                this.bHidden = value;
            }
        }
}

    /// <summary>
    /// View options. Its properties carry DataMember, so DataContract serialization sends them.
    /// </summary>
    [Serializable, DataContract]
    public class TranViewInput
    {
        // Fields
        private bool bSalPurInvRet;
        private bool bSalesVoucher;
        private bool bSummary;

        // Properties
        [DataMember]
        public bool IsSalPurInvRet
        {
            get
            {
                return this.bSalPurInvRet;
            }
            set
            {
                this.bSalPurInvRet = value;
            }
        }

        [DataMember]
        public bool IsSalesVoucher
        {
            get
            {
                return this.bSalesVoucher;
            }
            set
            {
                this.bSalesVoucher = value;
            }
        }

        /// <summary>
        /// False by default, like the other two options.
        /// </summary>
        [DataMember]
        public bool IsSummary
        {
            get
            {
                return this.bSummary;
            }
            set
            {
                this.bSummary = value;
            }
        }
}

    /// <summary>
    /// Grid columns plus row values; GridValue holds one object array per row.
    /// </summary>
    [Serializable, DataContract]
    public class GridFieldDetail
    {
        // Properties
        [DataMember]
        public Focus.Transactions.DataStructs.GridFieldInfo[] GridField
        {
            // Returns the public field objGridField, so the property and the field always name the
            // same array.
            get
            {
                return this.objGridField;
            }
            set
            {
                this.objGridField = value;
            }
        }
        /// <summary>
        /// Entries are typed as object, so DataContract serializers need each runtime type to be
        /// known to deserialize it.
        /// </summary>
        [DataMember]
        public object[][] GridValue
        {
            get
            {
                return this.objGridValue;
            }
            set
            {
                this.objGridValue = value;
            }
        }
        // Fields
        public Focus.Transactions.DataStructs.GridFieldInfo[] objGridField;
        /// <summary>
        /// Both backing fields are public, so code can bypass the properties. Only the DataMember
        /// properties form the data contract, while formatters that honour [Serializable] write the
        /// fields.
        /// </summary>
        public object[][] objGridValue;
}
} 
