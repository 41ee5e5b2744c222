/*
 * Price lookup result with a Result flag and error text; each ItemPrices entry holds a product,
 * unit and member type with a double Price and decimal price-book values.
 */
namespace Focus.Pos.BusinessObjects
{
    public class APIItemPriceResult
    {
        public ItemPrices[] ItemPrices { get; set; }
        public bool Result { get; set; }
        public string ErrorMsg { get; set; }
    }
    public class ItemPrices
    {
        public int ProductId { get; set; }
        public int Unit { get; set; }
        public int MemberTypeId { get; set; }
        public double Price { get; set; }
        public decimal[] PriceBookValues { get; set; }
    }
}
