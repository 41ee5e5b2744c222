/*
 * Pairs a field name and column with a debit and a credit account id, each with its own post flag.
 */
namespace DradeVel.DataStructs
{
    public class AccountToPost
    {
        public string sFieldName { get; set; }
        public string sColumn { get; set; }
        public int DebitAc { get; set; }
        public int CreditAc { get; set; }
        public bool bDebitAcctToPost { get; set; }
        public bool bCreditAcctToPost { get; set; }
    }
}
