/*
 * Which items a scheme discount falls on, with fixed values 1 to 7.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum SchemesDiscountOn
    {
        LowestPriceItem = 1,
        HighestPriceItem = 2,
        ItemsConsidered = 3,
        AnyOne = 4,
        AllItems = 5,
        LowestGrossItem = 6,
        HighestGrossItem = 7
    }
}
