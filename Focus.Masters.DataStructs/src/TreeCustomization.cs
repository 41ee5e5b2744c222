/*
 * Describes one column of a tree: field id and name, header text, width, ColumnIndex position,
 * alignment and data type as ints, and an IsChecked flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class TreeCustomization
    {
        [DataMember]
        public int Allignment { get; set; }

        /// <summary>
        /// Defaults to 0 when unset, the same value as a real first column.
        /// </summary>
        [DataMember]
        public int ColumnIndex { get; set; }

        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string HeaderText { get; set; }

        [DataMember]
        public int Width { get; set; }
    

        [DataMember]
        public int iFieldId { get; set; }

        [DataMember]
        public bool IsChecked { get; set; }
    }
}
