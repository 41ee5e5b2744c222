/*
 * Gathers integer keys, a decimal quantity, two flags, a double Rate and a string Abbr into one
 * object of plain auto-properties with no logic, so they can travel together as one argument.
 */
namespace Focus.Transactions.UI
{
    public class RatesParam
    {
        public int iCust { get; set; }
        public int iProd { get; set; }
        public int iTag { get; set; }
        public int iDate { get; set; }
        public int iCurrencyId { get; set; }
        public int iUnit { get; set; }
        public decimal dQty { get; set; }
        public int Val { get; set; }
        public bool bPurchase { get; set; }
        public bool bChkInGroup { get; set; }
        public double Rate { get; set; }
        public string Abbr { get; set; }
    }
}
