namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Master-type enums shared by the option lists.
    /// </summary>
    public static class MastersEnum
    {
        /// <summary>
        /// Master type ids (iMasterTypeId): 1 the account master, 2 the item (product) master, as
        /// the option lists compare them.
        /// </summary>
        public enum Master
        {
            Account = 1,
            ItemMaster = 2
        }
    }
}
