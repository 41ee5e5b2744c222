namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// What a rule condition or formatting value is compared with (iCompareWith, iValueType).
    /// The rules' screens store Focus.Common.DataStructs.CompareWith's numbers in the same
    /// columns, so this enum keeps them.
    /// </summary>
    public enum CompareWith
    {
        Value = Focus.Common.DataStructs.CompareWith.Value,
        Formula = Focus.Common.DataStructs.CompareWith.Formula,
        Field = Focus.Common.DataStructs.CompareWith.Field,
        // The masters' view conditions (cCore_ViewConditions.iCompareWith): a static value, another
        // field (the authorization's "2") or a variable (its "3"; sValue holds the variable name).
        StaticValue = Value,
        AnotherField = Field,
        Variable = 3,
        // a rule formatting that sets no value (the voucher entry screen's)
        None = Focus.Common.DataStructs.CompareWith.None
    }
}
