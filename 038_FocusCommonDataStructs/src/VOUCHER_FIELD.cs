namespace Focus.Common.DataStructs
{
    public enum VOUCHER_FIELD
    {
        MAINPRODUCT,
        MODIFIERS,
        ALIAS
    }
}
