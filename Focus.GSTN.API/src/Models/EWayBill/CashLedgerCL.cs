using System.Collections.Generic;

namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The electronic cash ledger of a period (action CASH): its transactions, which the cash
    /// ledger page lists.
    /// </summary>
    public class CashLedgerCL
    {
        public List<Tr> tr { get; set; }
    }
}
