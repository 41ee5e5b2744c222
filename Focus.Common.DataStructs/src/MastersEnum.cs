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

        /// <summary>
        /// How an authorization flow approves (018's Authorization): by users, or on its own by
        /// rule (auto authorization). No source gives the numbers.
        /// </summary>
        public enum AuthorisationFlowType
        {
            Manual,
            AutoAuthorization
        }
    }
}
