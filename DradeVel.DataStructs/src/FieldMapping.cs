namespace DradeVel.DataStructs
{
    /// <summary>
    /// Where a GST field mapping's value is read (GSTFieldsMapping.iHBSFM): the voucher header is
    /// 1 (the mappings of tCore_Header_/tCore_Data_ columns; 3 and 4 the body and footer screen
    /// data, 5 a master, as the returns compare them).
    /// </summary>
    public enum FieldMapping
    {
        HBHeader = 1
    }
}
