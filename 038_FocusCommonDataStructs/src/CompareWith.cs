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
        VALUE
    }
}
