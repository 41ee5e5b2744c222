using System.Collections.Generic;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// What a report keeps between its steps in the settings cache (_report): its query, the
    /// ledger balances by account, the stock balances and the balance values.
    /// </summary>
    public class ReportBufferData
    {
        public string Query { get; set; }

        public Dictionary<int, LedgerBalanceData> LedgerBalance { get; set; }

        public List<StockValue> StockBalance { get; set; }

        public IdValuePair[] BalanceValue { get; set; }
    }
}
