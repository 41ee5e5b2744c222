namespace Focus.Common.DataStructs
{
    public enum FieldType
    {
        Screen,
        Layout,
        Extra
    }
}
