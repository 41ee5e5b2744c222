/*
 * Holds a form's list: the field layout, the rows as object[] (a DataContractSerializer must know
 * their runtime types as known types), and RowCount and NumberOfPages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormListData
    {
        [DataMember]
        public FieldCustomize[] FieldCustomize { get; set; }

        [DataMember]
        public object[] FieldsData { get; set; }

        [DataMember]
        public int NumberOfPages { get; set; }

        [DataMember]
        public int RowCount { get; set; }
    }
}
