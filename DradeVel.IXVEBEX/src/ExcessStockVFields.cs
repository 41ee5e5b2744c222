/*
 * Holds item, quantity, rate and value, each kept as a string.
 */
namespace DradeVel.IXVEBEX
{
    public class ExcessStockVFields
    {
        public string sItem { get; set; }

        public string sQuantity { get; set; }

        public string sRate { get; set; }

        
        public string sValue { get; set; }
    }
}
