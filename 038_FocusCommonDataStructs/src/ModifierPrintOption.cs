namespace Focus.Common.DataStructs
{
    public enum ModifierPrintOption
    {
        PRINT_MODIFIER,
        PRINT_MODIFIERS_WITH_RATES
    }
}
