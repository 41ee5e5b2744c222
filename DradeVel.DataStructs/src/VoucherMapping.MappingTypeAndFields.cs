namespace DradeVel.DataStructs
{
    /// <summary>
    /// The member of VoucherMapping (014) that the GST field check filters on: the section's
    /// mapping type (0, the plain mapping, is the one checked).
    /// </summary>
    public partial class VoucherMapping
    {
        public int iMappingType { get; set; }
        // the type of taxpayer a B2B section is mapped for (the account's TypeofTaxpayers, as the
        // annual return compares it with its rows')
        public int iTypeofTaxpayers { get; set; }
        // the section's mapped fields (the GSTR-2 Excel/CSV/JSON window's summary reads them)
        public System.Collections.Generic.List<GSTFieldsMapping> GSTFieldsMap { get; set; }
    }
}
