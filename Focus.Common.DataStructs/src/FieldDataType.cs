namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The kinds of field the filters and the GST field checks tell apart, compared with a
    /// field's data type as stored (a MasterDataType as int): a number, a reference to a voucher,
    /// a list picked from a combo box. A group of controls has no MasterDataType; no source gives
    /// its number, so it follows after them.
    /// </summary>
    public enum FieldDataType
    {
        Numeric = MasterDataType.Numeric,
        VoucherRefType = MasterDataType.Voucher,
        ComboBox = MasterDataType.List,
        ControlGroup = MasterDataType.None + 1
    }
}
