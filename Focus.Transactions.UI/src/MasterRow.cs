using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// A body cell's master as the master details popup shows it: its type, id and its fields
    /// (name and code) as caption/value pairs.
    /// </summary>
    public class MasterRow
    {
        public int MasterTypeId { get; set; }

        public int MasterId { get; set; }

        public IdNamePair[] MasterData { get; set; }
    }
}
