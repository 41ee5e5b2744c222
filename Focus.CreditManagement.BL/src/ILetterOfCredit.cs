/*
 * Declares the letter-of-credit operations: save, load, delete, supporting-document removal,
 * unique-number check, home-screen paging and release posting. Only the first three members carry
 * OperationContract, so only those are exposed by the WCF service contract. The rest stay plain
 * interface members.
 */
using System.Collections.Generic;
using System.ServiceModel;

using Focus.CreditManagement.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.CreditManagement.BL
{
    #region IManageCreit
    [ServiceContract]
    public interface ILetterOfCredit
    {
        [OperationContract]
        int SaveLetterOfcreditDetails(int iCompanyId, LetterOfCreditStruct objLetterOfCredit, ref int iErrorNo, ref string strErrorMsg, bool isServer, int iLoginId, int iLanguageID);

        [OperationContract]
        LetterOfCreditStruct LoadLCVoucherDetails(int iCompanyId, int iVoucherId, string strLCVoucherNo);

        [OperationContract]
        int DeleteLCVoucherDetails(int iCompanyId, int iVoucherId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// Reports its outcome through a ref bool plus a message, not an error number. It returns a
        /// list of SupportingDocument values built from a comma-style id string.
        /// </summary>
        List<SupportingDocument> DeleteLCSupportedDocument(int iCompanyId, int iLocId, string strLOCDocIds, ref bool bStatus, ref string strErrorMsg);
        bool CheckUniqueLCNumber(int iCompanyId, string strLCNumber, int iLocId);
        List<LetterOfCreditHome> GetLCDataForHomeScreen(int iCompanyId, int iLCStatus, int iPageNo, ref int iErrorNo, ref string strErrorMsg);
        List<LetterOfCreditHome> GetReleaseLCDataForHomeScreen(int iCompanyId, int iLCStatus, int iPageNo, ref int iErrorNo, ref string strErrorMsg);
        List<IdNamePair> ReleaseLCPosting(LetterOfCreditStruct objLC, int iCompanyId, ref int iErrorNo, ref string strErrorMsg, int iLoginId, int iLanguageId, int iPaymentType, int iCreditDays);
    }
    #endregion
}
