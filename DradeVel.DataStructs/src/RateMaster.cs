namespace DradeVel.DataStructs
{
    /// <summary>
    /// A product's GST rate as the e-way bill data exchange writes and reads it: product code,
    /// HSN/SAC code and the whole tax rate (the IGST rate; CGST and SGST take half each).
    /// </summary>
    public class RateMaster
    {
        public string ItemID { get; set; }
        public string HSNCode { get; set; }
        public decimal TaxRate { get; set; }
    }
}
