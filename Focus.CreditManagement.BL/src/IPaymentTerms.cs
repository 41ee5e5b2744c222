/*
 * Declares the WCF service contract for payment terms: saving an array of terms, listing every
 * term, and deleting either one term by id or all terms at once.
 */
using System.Collections.Generic;
using System.ServiceModel;

using Focus.CreditManagement.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.CreditManagement.BL
{
    [ServiceContract]
    public interface IPaymentTerms
    {

        /// <summary>
        /// The isServer flag travels with the save call alongside the usual error pair.
        /// </summary>
        [OperationContract]
        void SavePaymentTermsDetails(int iCompanyId, int LogId, ActionSource ActionSrc, PaymentTermsDs[] objPaymentTermsDs, ref int iErrorNo, ref string strErrorMsg, bool isServer);

        [OperationContract]
        List<PaymentTermsDs> GetPaymentTermsDetails(int iCompanyId, int LogId, ActionSource ActionSrc, ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        void DeletePaymentTermById(int iCompanyId, int LogId, ActionSource ActionSrc, int iPaymentTermId, ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        void DeletePaymentTerms(int iCompanyId, int LogId, ActionSource ActionSrc, ref int iErrorNo, ref string strErrorMsg);
    }
}
