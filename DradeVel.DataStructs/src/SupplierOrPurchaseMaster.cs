namespace DradeVel.DataStructs
{
    /// <summary>
    /// A customer or vendor account as the e-way bill data exchange writes and reads it: its code
    /// (Identification), GSTIN, name, "Supplier" (a customer account) or "Purchaser", and address.
    /// </summary>
    public class SupplierOrPurchaseMaster
    {
        public string Identification { get; set; }
        public string GSTIN { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Address { get; set; }
    }
}
