namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Bits of a voucher field's id (VWVoucherFields.iFieldId): a field of the document's header
    /// (its extra fields, 0x04000000, as 006's data sync masks them), which 008's allocation grids
    /// offer as columns.
    /// </summary>
    public enum VWVoucherMasterFields
    {
        IsDocLevel = 0x04000000
    }
}
