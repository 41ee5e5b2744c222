/*
 * Creates TransactionScope objects and supplies the database for the current company. Type 0 joins
 * an ambient transaction or starts one at ReadCommitted; any other type starts a new one at
 * ReadUncommitted. Both use TransactionManager.MaximumTimeout.
 */
using System.Transactions;
using System.Data;
using System.Data.SqlClient;


using Microsoft.Practices.EnterpriseLibrary.Data;
namespace DradeVel.BL
{
    public class TransactionUtils
    {
        /// <summary>
        /// Dispose of the returned scope, usually in a using block; the work commits only if
        /// Complete is called before disposal.
        /// </summary>
        public static TransactionScope CreateTransactionScope(int iType = 0)
        {
            var objTransOps = new TransactionOptions();
            if (iType == 0)
            {
                objTransOps.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
            }
            else
            {
                objTransOps.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
            }
            objTransOps.Timeout = TransactionManager.MaximumTimeout;
            if (iType == 0)
                return new TransactionScope(TransactionScopeOption.Required, objTransOps);
            else
                return new TransactionScope(TransactionScopeOption.RequiresNew, objTransOps);
        }
        public int CompId = 0;

        public Database databaseweb
        {
            get
            {
                // With no company id, GetConnection uses the company last set through
                // GetCompanyid.
                return DBFactory.GetConnection();
            }
            set
            {
            }
        }
    }
}
