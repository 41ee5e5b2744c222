namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The entry level a role's master restrictions are read for (iEntryType of CheckRoleMasters);
    /// the option lists pass 1 for the item master.
    /// </summary>
    public enum RoleFeatureLevelId
    {
        ItemMaster = 1
    }
}
