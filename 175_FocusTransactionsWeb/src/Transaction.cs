using Focus.Common.DataStructs;
using StackExchange.Redis;

namespace Focus.Transactions.Web
{
    /// <summary>
    /// The member of the transaction service class that no piece of it holds: the connection to
    /// the session store (Redis, the server the RedisServer setting names), in which the sessions
    /// are kept under their ids. The pieces' session look-ups and 016's BLGeneralW read it. The
    /// pieces themselves (029's src) wait in the project's pending list.
    /// </summary>
    public partial class Transaction
    {
        public static ConnectionMultiplexer redis = ConnectionMultiplexer.Connect(FConvert.GetRedisServer());
    }
}
