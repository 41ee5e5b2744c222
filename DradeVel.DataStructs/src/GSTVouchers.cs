namespace DradeVel.DataStructs
{
    /// <summary>
    /// A voucher type of the GST voucher mapping (BLGSTR2B.GetGSTVouchers): its section and nature of
    /// document with that nature's name (1 Invoice, 2 Debit Note, 3 Credit Note, 4 Purchase Challan).
    /// </summary>
    public class GSTVouchers
    {
        public int iVoucherType { get; set; }
        public int iNatureOfDocument { get; set; }
        public string sSectionName { get; set; }
        public string sNatureOfDocumentName { get; set; }
    }
}
