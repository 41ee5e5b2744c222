namespace DradeVel.DataStructs
{
    /// <summary>
    /// The member of VoucherMapping (014) that the GST field check filters on: the section's
    /// mapping type (0, the plain mapping, is the one checked).
    /// </summary>
    public partial class VoucherMapping
    {
        public int iMappingType { get; set; }
    }
}
