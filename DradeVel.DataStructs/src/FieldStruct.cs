using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    /// <summary>
    /// The GST field check's cursor: the sections it walks and the voucher type of the section
    /// being checked.
    /// </summary>
    public class FieldStruct
    {
        public List<VoucherMapping> lstSec { get; set; }
        public int iVoucherType { get; set; }
    }
}
