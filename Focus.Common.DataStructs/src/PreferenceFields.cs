namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Preference field ids (iFieldId of cCore_PreferenceVal), each read together with its
    /// category. CurrentUserRole is field 1 of the user-roles category (the option lists ask the
    /// preference cache for field 1 of that category); the default (local) currency is field 10
    /// of category 4, as the PDC conversion and the price book read it. The source gives no other
    /// number, so the rest are numbered on from there.
    /// </summary>
    public enum PreferenceFields
    {
        CurrentUserRole = 1,
        All_DefaultCurrency = 10,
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
