namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Bits of a voucher field's id (VWVoucherFields.iFieldId): the header's own fields, where the
    /// bill's billing account stands (0x02000000, the header's other fields as 006's data sync masks
    /// them); 008's allocation grids keep the account fields by it.
    /// </summary>
    public enum DocumentFields
    {
        Bill_BillingAc = 0x02000000
    }
}
