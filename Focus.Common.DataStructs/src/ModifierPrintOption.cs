namespace Focus.Common.DataStructs
{
    public enum ModifierPrintOption
    {
        PRINT_MODIFIER,
        PRINT_MODIFIERS_WITH_RATES,
        // a print layout's modifier option (028's voucher print): a modifier row is left out, or
        // its price is left out when it has none; numbered on
        DonotPrintModification,
        DonotPrintPriceForModification
    }
}
