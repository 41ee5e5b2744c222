namespace Focus.Common.DataStructs
{
    public enum FieldType
    {
        Screen,
        Layout,
        Extra,
        Decimal,
        Bool,
        String,
        DateTime,
        ListBox
    }
}
