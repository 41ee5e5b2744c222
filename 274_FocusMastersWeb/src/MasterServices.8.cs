using System;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The core-transaction codes of 010's bank reconciliation screens, handed to 008's
    /// BankReconciliation for the session's company.
    /// </summary>
    public partial class MasterServices
    {
        /// <summary>
        /// The error comes back as the Message, Status true when there is none. Other codes
        /// answer null.
        /// </summary>
        private static Param ServeBankReconciliation(Object[] arrParams, Common.DataStructs.Session objSession)
        {
            BankReconciliation objBRS = new BankReconciliation();
            string strErrorMsg = string.Empty;
            object objResult = null;
            switch ((CoreTransactionsMethods)arrParams[0])
            {
                // wndBankReconciliation's pending-bills and raise-payment menus: the receipt and
                // payment voucher types
                case CoreTransactionsMethods.GetBRSVoucherTypes:
                    try
                    {
                        objResult = objBRS.GetBRSVouchersType(objSession.CompanyId);
                    }
                    catch (Exception ex)
                    {
                        strErrorMsg = ex.Message;
                    }
                    break;

                // wndBRSImport: a statement line's cheque number onto its voucher line (ChequeNumber)
                case CoreTransactionsMethods.ChequeNumberUpdate:
                    strErrorMsg = objBRS.UpdateChequeNumber((ChequeNumber)arrParams[1], objSession.CompanyId);
                    break;

                // wndBankReconciliation's base company's (or, closed, the next company's)
                // accounting date by its code: 013's look-up of the code's earliest year
                case CoreTransactionsMethods.GetAccDateFromCCode:
                    int iAccountingDate = 0;
                    new DradeVel.BL.BL_General().IsOpenEndedCompany((string)arrParams[1], ref iAccountingDate);
                    objResult = iAccountingDate;
                    break;

                default:
                    return null;
            }
            return Compression.Convert(new Output { ReturnData = objResult, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });
        }
    }
}
