using System;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A column of a report or list layout: the field it shows (voucher field id), its caption,
    /// data type and whether it is hidden, and the group it belongs to.
    /// </summary>
    [Serializable]
    public class ReportColumn
    {
        public ReportColumn()
        {
        }

        public ReportColumn(int iFieldId, string strName, MasterDataType eDataType, bool bHidden)
        {
            FieldId = iFieldId;
            Name = strName;
            DataType = eDataType;
            Hidden = bHidden;
        }

        public int FieldId { get; set; }
        public string Name { get; set; }
        public MasterDataType DataType { get; set; }
        public bool Hidden { get; set; }
        public string GroupName { get; set; }
    }
}
