namespace Focus.Common.DataStructs
{
    public enum CompareWith
    {
        Value,
        Formula,
        Field,
        Constants,
        Empty,
        OtherField,
        TreeField,
        Child,
        Date,
        DATE_RANGE,
        CONTROL,
        FIELD,
        VALUE,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        None = 13,
        Variable = 14,
    }
}
