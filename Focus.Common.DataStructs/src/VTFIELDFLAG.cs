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
        VTFIELDFLAG_USERDEFINED = unchecked((int)0x80000000),
        FieldData = TAGID,
        VTFLD_STD = 0,
        VTFLD_X = 0x00010000,
        VTFLD_Y = 0x00020000,
        VTFLD_HEADER_SCR_CUSTOM = 0x00080000,
        VTFLD_HEADER_CUSTOM = 0x00100000,
        VTFLD_SCR_CUSTOM = 0x00200000,
        VTFLD_CUSTOM = 0x00400000,
        ADDMASTERMASK = VTFIELDFLAG_MASTER_ADDITIONAL_COST,
        CONVERTMASTERMASK = 0x00800000,
        TDSMASTERMASK = 0x00100000,
        CCMASTERMASK = 0x00200000,
        HEADER_IN_BODY = 0x00010000,
        VALUE_IN_BODY = 0x00020000,
        VALUE_IN_HEADER = 0x00040000,
        ARAP_BEHAVIOUR_MASTER = 0x00080000,
        // the flags of a body (document row) field and of a reference-document field: no source
        // gives them; two bits below the ones above
        DOCROWFLAG = 0x00004000,
        REFDOCFLAG = 0x00008000,
        // the voucher entry screen's field flags; no source gives them: free bits below the ones above
        FLAG_COLLADGER = 0x00000100,
        FLAG_MASTER = 0x00000200,
        FLAG_REFNO = 0x00000400,
        FLAG_REFTYPE = 0x00000800,
        FLAG_SYSTEM = 0x00001000,
        // 028's voucher print: a field id carrying a value (not a master) field; a free bit
        VALUE = 0x00002000,
    }
}
