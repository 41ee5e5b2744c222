using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using StackExchange.Redis;

namespace Focus.Transactions.Web
{
    /// <summary>
    /// The members of the transaction service class that no piece of it holds: the connection to
    /// the session store (Redis, the server the RedisServer setting names), in which the sessions
    /// are kept under their ids (the pieces' session look-ups and 016's BLGeneralW read it), and
    /// the per-company caches the pieces share across requests, one IdNamePair per entry whose ID
    /// is the company id.
    /// </summary>
    public partial class Transaction
    {
        // Connected on the first session look-up (as 181's SessionController does), so that the
        // calls that need no session (TestConnection) are served without the session store.
        private static readonly Lazy<ConnectionMultiplexer> m_objRedis = new Lazy<ConnectionMultiplexer>(() => ConnectionMultiplexer.Connect(FConvert.GetRedisServer()));

        public static ConnectionMultiplexer redis { get { return m_objRedis.Value; } }

        /// <summary>
        /// The vouchers open for editing: Tag the List&lt;int&gt; of the company's loaded header ids.
        /// </summary>
        private static List<IdNamePair> lstLoadedVoucher = new List<IdNamePair>();

        /// <summary>
        /// The voucher field settings built so far: Tag a VoucherFieldData of one voucher type.
        /// </summary>
        private static List<IdNamePair> lstVouchersFieldSettings = new List<IdNamePair>();

        /// <summary>
        /// The company's duplicate-check (exclusive lock) preference once read: Tag the bool.
        /// </summary>
        private static List<IdNamePair> lstCompPref = new List<IdNamePair>();

        /// <summary>
        /// Guards lstLoadedVoucher and the lists in its Tags.
        /// </summary>
        private static readonly object thisLock = new object();
    }
}
