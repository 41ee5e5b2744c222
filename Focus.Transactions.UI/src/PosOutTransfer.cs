/*
 * Two plain data holders with no behaviour of their own. HeaderData pairs a voucher number and a
 * status flag with a jagged array of body values. CopyDocFields ties a column index to a master
 * type, a data type and a field id.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using FControls;
using Focus.TranSettings.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    public class HeaderData
    {
        public string VoucherNo { get; set; }
        public bool Status { get; set; }
        public object[][] BodyData { get; set; }
    }

    public class CopyDocFields
    {
        public int ColumnIndex { get; set; }
        public int MasterTypeId { get; set; }
        public MasterDataType DataTypeId { get; set; }
        public int FieldId { get; set; }
    }
}
