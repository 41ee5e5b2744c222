/*
 * Declares a WCF service contract for finance terms: saving a term with its details, reading a
 * term by id, and deleting a single detail line or a whole term. The term is passed by ref on
 * save, so the caller's object can be replaced with the saved state.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Focus.CreditManagement.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.CreditManagement.BL
{
    [ServiceContract]
    public interface IFinanceTerms
    {
        [OperationContract]
        void saveFinanceTerms(int iCompanyId, int LogId, ActionSource ActionSrc, ref FinanceTermsStruct objFinanceTerms, ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        FinanceTermsStruct getFinanceTermsAndDetails(int iCompanyId, int LogId, ActionSource ActionSrc, int iFinanceTermID, 
            ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        void deleteFinanceTermDetails(int iCompanyId, int LogId, ActionSource ActionSrc, int iFinanceTermDetailsId, ref int iErrorNo, ref string sErrorMsg);

        /// <summary>
        /// The list of detail ids is passed next to the term id, so one call can cover a chosen
        /// subset of detail lines.
        /// </summary>
        [OperationContract]
        void deleteFinanceTerms(int iCompanyId, int LogId, ActionSource ActionSrc, int iFinanceTermId, List<string> lstSelectedFtDtlIds, 
            ref int iErrorNo, ref string sErrorMsg);

    }
}
