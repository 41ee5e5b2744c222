namespace DradeVel.DataStructs
{
    /// <summary>
    /// A product as the e-way bill data exchange writes and reads it (its JSON/Excel row): code,
    /// HSN/SAC code and description.
    /// </summary>
    public class ItemMaster
    {
        public string ItemID { get; set; }
        public string HSNCode { get; set; }
        public string ItemDesc { get; set; }
    }
}
