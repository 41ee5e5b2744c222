namespace Focus.Common.DataStructs
{
    public enum VTFIELDFLAG
    {
        TAGID,
        ARTICLE,
        FOOTERACCOUNT,
        SECTION,
        INVENTORYTAG,
        FAASSETID,
        MULTIROW
    }
}
