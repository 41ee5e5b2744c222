namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Preference field ids (iFieldId of cCore_PreferenceVal), each read together with its
    /// category. CurrentUserRole is field 1 of the user-roles category (the option lists ask the
    /// preference cache for field 1 of that category); the source gives no other number, so the
    /// rest are numbered in order.
    /// </summary>
    public enum PreferenceFields
    {
        All_DefaultCurrency,
        CurrentUserRole,
        InventoryBalance,
        DecimalPoint,
        DecimalPrecision,
        RoundOff,
        GLPreferenceCurrency,
        ReversePosting,
        DispVoucherRef,
        AutoBinAlloc,
        ProductionFloor
    }
}
