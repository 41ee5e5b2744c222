using Focus.Common.Web;

namespace Focus.Transactions.Web
{
    /// <summary>
    /// Opens the Transaction service (Transaction.svc names it as its Factory): …/Transaction.svc/wsHttpTrans, contract ITransaction.
    /// </summary>
    public class TransactionHostFactory : ServeRequestHostFactory
    {
        public TransactionHostFactory() : base(typeof(ITransaction), "wsHttpTrans") { }
    }
}
