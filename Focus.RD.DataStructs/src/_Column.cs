using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A column of a report: its field, name and formula (referring to other columns as C1, C2,
    /// … by position), and how it is shown: alias, group, width, tool tip, SQL function, format,
    /// alignment (decimals bits 0-2, horizontal alignment bits 3-4, sign bits 5-6, row span bits
    /// 7-9), the miscellaneous flags (hide bit 1, mandatory bit 2, print under bit 3, wrap bit 5,
    /// thousands separator bit 6, no total bit 7, reverse sign bit 8, database value bit 9,
    /// prefix bit 10, divide by 1000 bit 11, date format bits 20-23, date separator bits 24-31),
    /// its data type and its aggregate function.
    /// </summary>
    [Serializable, DataContract]
    public class _Column
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string ColumnName { get; set; }

        [DataMember]
        public string Formula { get; set; }

        [DataMember]
        public string AliasName { get; set; }

        [DataMember]
        public string GroupName { get; set; }

        [DataMember]
        public double ColumnWidth { get; set; }

        [DataMember]
        public string ColumnToolTip { get; set; }

        [DataMember]
        public string SQLFunction { get; set; }

        [DataMember]
        public string Format { get; set; }

        [DataMember]
        public int ColumnAlignment { get; set; }

        [DataMember]
        public int Miscelleneous { get; set; }

        [DataMember]
        public int SubParentId { get; set; }

        [DataMember]
        public MasterDataType DataTypeId { get; set; }

        [DataMember]
        public _ColumnFunction ColumnFunction { get; set; }
    }
}
