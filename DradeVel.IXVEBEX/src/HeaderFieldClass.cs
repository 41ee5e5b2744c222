namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// Which imported column (by caption: "Invoice number", "Place of Supply", "HSN Code", …) gives
    /// the voucher number, the place of supply and the HSN when SetSalDate/SetPurDate post vouchers.
    /// </summary>
    public class HeaderFieldClass
    {
        public string InvNo { get; set; }
        public string PlaceofSupply { get; set; }
        public string HSN { get; set; }
    }
}
