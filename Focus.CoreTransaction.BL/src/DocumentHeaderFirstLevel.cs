namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The bits of a voucher field's id (iFieldId) that place it in the document's header: the
    /// header's own fields and its reference fields, as 006's data sync masks the header's extra
    /// (0x04000000) and other header (0x02000000) fields; the secondary reference's bit has no
    /// source: the next one up.
    /// </summary>
    public enum DocumentHeaderFirstLevel
    {
        HeaderRef = 0x02000000,
        Header = 0x04000000,
        HeaderSecondaryRef = 0x10000000
    }
}
