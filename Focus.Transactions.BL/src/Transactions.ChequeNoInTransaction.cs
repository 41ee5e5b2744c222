using System;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    public partial class Transactions
    {
        /// <summary>
        /// Whether a cheque number of the bank account may be cancelled (028's cancel-cheque
        /// screen): -2 when it was cancelled already (tCore_CancelledCheques), else the number of
        /// vouchers whose lines on the account carry it (as the bank reconciliation reads them),
        /// 0 when none.
        /// </summary>
        public int IsChequeNoInTransaction(string strChequeNo, int iAccountId, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            if (ToInt(Scalar(objDb, null, "select count(*) from tCore_CancelledCheques where iAccountId = @p0 and sChequeNo = @p1", iAccountId, strChequeNo)) > 0)
            {
                return -2;
            }
            string y = Year(iCompId);
            return ToInt(Scalar(objDb, null, "select count(distinct D.iHeaderId) from tCore_Data_" + y + " D join vCore_TranData_" + y + " T on T.iBodyId = D.iBodyId" +
                " where (D.iCode = @p0 or D.iBookNo = @p0) and T.sChequeNo = @p1", iAccountId, strChequeNo));
        }
    }
}
