using System;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.Web
{
    public partial class Transaction
    {
        /// <summary>
        /// 028's cancel-cheque screen: -2 cancelled already, else the vouchers using the cheque
        /// number on the bank account (0: it may be cancelled).
        /// </summary>
        private int IsChequeNoInTransaction(string strChequeNo, int iAccountId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.IsChequeNoInTransaction(strChequeNo, iAccountId, iCompId);
        }

        /// <summary>
        /// 028's bill adjustment: the vouchers adjusted against the row's new references.
        /// </summary>
        private AdjustedVouchers[] GetAdjustedVouchersAgainstReference(int iBodyId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            VoucherPopups objVchPops = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVchPops.m_objCalType = GetCalType(strSessionId);
            return objVchPops.GetAdjustedVouchersAgainstReference(iBodyId, iCompId);
        }
    }
}
