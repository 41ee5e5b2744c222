/*
 * Stock lookup result: id-name pairs of stock data, or an error message.
 */
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    public class ProductStockAppResult
    {
        public IdNamePair[] StockData { get; set; }
        public string ErrorMsg { get; set; }
      
    }
}
