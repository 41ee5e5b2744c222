namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Data types of voucher fields as TranMasterInfo.DataType stores them: MasterDataType's
    /// numbers (the filters read the stored number as a MasterDataType).
    /// </summary>
    public enum EnumDataTypes
    {
        Str = MasterDataType.String,
        Numeric = MasterDataType.Numeric
    }
}
