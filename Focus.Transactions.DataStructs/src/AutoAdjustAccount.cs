/*
 * Plain holders grouping an account id with currency entries, each carrying an array of tag ids.
 */
namespace Focus.Transactions.DataStructs
{
  public class AutoAdjustAccount
    {
        public int AccountId { set; get; }
        public AutoAdjustCurrency[] AutoAdjustCurrency { get; set; }
    }

    public class AutoAdjustCurrency
    {
        public int CurrencyId { set; get; }

        public int[] arrTagId { get; set; }
    }

}
