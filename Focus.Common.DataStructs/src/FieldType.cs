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
        Increment = 1,
        // a voucher field's place as cCore_VoucherFields.bHeader holds it (BL_General.getFieldId): 1 header, 0 body
        Header = 1,
        HEADER = 1,
        Body = 0
    }
}
