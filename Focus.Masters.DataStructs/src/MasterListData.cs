using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A page of the masters list: the columns shown, the rows (values in column order), the tree rows, the number of pages and rows, and the error text.
    /// </summary>
    [Serializable, DataContract]
    public class MasterListData
    {
        [DataMember]
        public FieldCustomize[] FieldCustomize { get; set; }

        [DataMember]
        public object[][] FieldsData { get; set; }

        [DataMember]
        public MasterTreeData[] MasterTreeData { get; set; }

        [DataMember]
        public int NumberOfPages { get; set; }

        [DataMember]
        public int RowCount { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }
    }
}
