namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Ids of the product line fields of a print template (main product, modifiers, alias).
    /// </summary>
    public enum VOUCHER_FIELD
    {
        MAINPRODUCT = 0,
        MODIFIERS = 1,
        ALIAS = 2
    }
}
