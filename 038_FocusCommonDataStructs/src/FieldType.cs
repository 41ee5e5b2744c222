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
        ListBox,
        // a field's auto-increment behaviour, as FieldBehaviour.Increment (018) numbers it
        Increment = 1
    }
}
