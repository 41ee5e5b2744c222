namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The bits of a voucher field's id (iFieldId) that mark where its extra field stands, as 008's
    /// PDC discounting picks the fields to copy: the header's extra fields (0x04000000) and the
    /// body's (0x01000000), as 013's preferences set them; the body's second extra bit has no
    /// source: the last level bit (0x08000000).
    /// </summary>
    public enum Fields
    {
        DetailsExtra1Start = 0x01000000,
        HeadExtraStart = 0x04000000,
        DetailsExtra2Start = 0x08000000
    }
}
