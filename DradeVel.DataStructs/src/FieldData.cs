/*
 * Carries a caption and field name with a voucher type id.
 */
namespace DradeVel.DataStructs
{
    public class FieldData
    {
        public string sCaption { get; set; }
        public string sFieldName { get; set; }
        public int iVoucherType { get; set; }
    }
}
