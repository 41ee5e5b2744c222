namespace DradeVel.DataStructs
{
    /// <summary>
    /// How a voucher type is read for the returns (the preferences' returns voucher types): iVType 2
    /// takes the party from the account of the voucher's body rows, as the e-invoice trigger reads it;
    /// other kinds take it from the header's customer, vendor or account.
    /// </summary>
    public class ReturnsVoucherTypes
    {
        public int iVoucherTypeId { get; set; }
        public int iVType { get; set; }
    }
}
