namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A voucher field id holds its tag or master id in the low 24 bits (TAGID) and its kind in
    /// flag bits above them (the part 0x7F000000); 0x02000000 marks a screen-input field. Tags
    /// are flagged as header (ARTICLE) or row (SECTION) tags.
    /// </summary>
    public enum VTFIELDFLAG
    {
        TAGID = 0x00FFFFFF,
        FOOTERACCOUNT = 0x01000000,
        INVENTORYTAG = 0x04000000,
        FAASSETID = 0x08000000,
        ARTICLE = 0x10000000,
        SECTION = 0x20000000,
        MULTIROW = 0x40000000,
        VTFIELDFLAG_MASTER_ADDITIONAL_COST = 0x02000000,
        VTFIELDFLAG_MASTER_WITHOUT_MASTERCODE = 0x02000000,
        VTFIELDFLAG_USERDEFINED = unchecked((int)0x80000000)
    }
}
