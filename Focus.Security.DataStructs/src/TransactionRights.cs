using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// What a role may do with transactions.
    /// </summary>
    [Serializable, DataContract]
    public class TransactionRights
    {
        [DataMember]
        public int RoleId { get; set; }

        /// <summary>
        /// The menus and actions the role has beyond its profiles (Add) and those its profiles
        /// give that it has not (Remove): mSec_RolesExtraRights with bAdd 1 and 0.
        /// </summary>
        [DataMember]
        public MenuPermission[] Add { get; set; }

        [DataMember]
        public MenuPermission[] Remove { get; set; }

        // a role's limits on entering and editing vouchers, as the voucher entry screen checks
        // them: no future-dated voucher; a voucher dated before today only up to that day of the
        // month (CannotAddPrevEntries) or that many days back (CantAddAfter); editing only up to
        // that day of the month (CantEditAfterDaysOfMon) or that many days after the voucher's
        // date (CantEditAfter); 0 for no limit; whether an amount may stay on account
        [DataMember]
        public bool CantAddFutureTransactions { get; set; }

        [DataMember]
        public int CannotAddPrevEntries { get; set; }

        [DataMember]
        public int CantAddAfter { get; set; }

        [DataMember]
        public int CantEditAfterDaysOfMon { get; set; }

        [DataMember]
        public int CantEditAfter { get; set; }

        [DataMember]
        public bool AllowOnAccount { get; set; }
    }
}
