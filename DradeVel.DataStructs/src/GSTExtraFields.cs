/*
 * Records, per voucher type held as int and string, a business type, a multi-business-type flag
 * and a checked state.
 */
namespace DradeVel.DataStructs
{
    public class GSTExtraFields
    {
        public bool IsBTChecked { get; set; }
        public int iEId { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherType { get; set; }
        public string sBusinessType { get; set; }
        public bool bMultiBType { get; set; }
    }
}
