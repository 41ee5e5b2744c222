namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Master types (iMasterTypeId, iMasterLink). ItemGroup is the item master, 2, as the GST field
    /// creation (013's BLPreferences.VoucherFieldsCreation) links the same "Item" field.
    /// </summary>
    public enum FMasterType
    {
        ItemGroup = 2
    }
}
