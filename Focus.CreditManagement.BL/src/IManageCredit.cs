/*
 * Declares the WCF service contract for managing customer credit: reading payment-term details by
 * id, saving delinquency-management data, reading comments for a customer, and fetching
 * questionnaire results for a profile and account.
 */
using System.ServiceModel;

using Focus.CreditManagement.DataStructs;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;


namespace Focus.CreditManagement.BL
{
    #region IManageCreit
    [ServiceContract]
    public interface IManageCredit
    {

        [OperationContract]
        PaymnetTermDetails GetPaymentTermsDetById(int iCompanyId, int LogId, ActionSource ActionSrc, int iPaymentTermId, ref string strErrorMsg);

        [OperationContract]
        void SaveManageCreditDetails(int iCompanyId, int LogId, ActionSource ActionSrc, DelinquencyManagement objMCreditStruct, ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        CommentsStruct[] GetManageCreditComments(int iCompanyId, int iCustomerId, ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        QuestionareDtls GetQuestResult(int iProfileId, int iAccountId, int iCompanyId);
        
    }
    #endregion
}
