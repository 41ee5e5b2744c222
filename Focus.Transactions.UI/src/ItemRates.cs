/*
 * Carries Item, Date, InvTag, Variable and a decimal Rate as plain auto-properties with no logic.
 */
namespace Focus.Transactions.UI
{
    public class ItemRates
    {
        public int Item { get; set; }
        public int Date { get; set; }
        public int InvTag { get; set; }
        public string Variable { get; set; }
        public decimal Rate { get; set; }
    }
}
