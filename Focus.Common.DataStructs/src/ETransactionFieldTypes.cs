namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The voucher field data types (VWVoucherFields.iDataTypeId) 028's GetSetDataFromAllControls
    /// reads a drop-down by: a combo keeps its typed text, a list its selected index. They are
    /// MasterDataType's drop-down and list kinds.
    /// </summary>
    public enum ETransactionFieldTypes
    {
        Combo = MasterDataType.ComboBox,
        List = MasterDataType.List
    }
}
