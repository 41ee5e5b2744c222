using System.Collections.Generic;
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.CoreMasters.BL
{
    using Transactions = Focus.CoreMasters.DataStructs.Transactions;

    /// <summary>
    /// Contract for moving transactions between mapped companies through inbox and outbox staging.
    /// Most list operations return the refreshed list using the same search text and sort column,
    /// so the caller can redraw without a second query.
    /// </summary>
    public interface IDataSyncInboxOutbox
    {
        /// <summary>
        /// To Get All Inbox and Outbox Transactions
        /// </summary>
        Transactions[] GetAllTransactions(int iCompanyId, ref int iErrorNo, ref string sErrorMsg);

        /// <summary>
        /// To Get Outbox Transactions based on the received Inbox/Outbox status
        /// </summary>        
        Transactions[] GetOutboxTransactions(int iCompanyId, int iDestCompanyId, int iUserId, InboxOutboxStatus eIOStatus, int iPageNo, string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string sErrorMsg);
        /// <summary>
        /// To Get outboxTransaction Details
        /// </summary>
        TransactionDetails[] GetOutboxTransactionDetails(int iCompanyId, List<IdNamePair> lstOutboxHeaderAndYearIds);

        /// <summary>
        /// To Get Inbox Transactions based on the received  status
        /// </summary>
        Transactions[] GetInboxTransactions(int iCompanyId, int iMapCompanyId, InboxOutboxStatus eIOStatus, int iPageNo, string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string sErrorMsg);

        /// <summary>
        /// To Get Inbox Transaction Details
        /// </summary>
        TransactionDetails[] GetInboxTransactionDetails(int iCompanyId, int iMapCompanyId, List<IdNamePair> lstInboxHeaderAndYearIds);

        /// <summary>
        /// To Send Outbox Transactions to Other comapny Inbox
        /// </summary>
        Transactions[] SendTransactionToMapComp(int iCompanyId, int iDestCompanyId, int iUserId, List<IdNamePair> lstInbxOutbxAndYearIds, string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string sErrorMsg);
        /// <summary>
        /// To Get Sented Transactions
        /// </summary>
        Transactions[] GetSentTransactions(int iCompanyId);

        /// <summary>
        /// To Get Hold or Unhold Outbox Transactions 
        /// </summary>
        Transactions[] HoldUnholdOutboxTransactions(int iCompanyId, int iDestCompanyId, int iUserId, List<IdNamePair> lstIOAndYearIds, bool bIsHold, string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string sErrorMsg);

        /// <summary>
        /// To Get Intercomany Transactions that are on Hold
        /// </summary>
        Transactions[] GetHoldTransactions(int iCompanyId);

        /// <summary>
        /// The optional user, language and log ids default to 1, 0 and 1 when they are left out.
        /// </summary>
        void SaveInterCompanyTransaction(int iCompanyId, int iHeaderId, bool bIsConfirmationRequired, ref int iErrorNo, ref string strErrorMsg, int iUserId = 1, int iLanguageId = 0, int iLogId = 1);

        /// <summary>
        /// To move the selected Transactions to Inbox or Reject Inbox Status
        /// </summary>
        Transactions[] MoveToInbxOrRejectInbxTrans(int iCompanyId, int iMapCompanyId, List<IdNamePair> lstIOAndYearIds, bool bIsReject, string strSearchText, SortColumns eSortColumn, ref int iErrorNo, ref string sErrorMsg);

        /// <summary>
        /// To Get Transaction Details to Post the Transaction
        /// </summary>
        Transaction GetVoucherDetailsToPost(int iFromCompanyId, int iToCompanyId, int iVoucherTypeId,
            int iSrcVoucherHeaderId, int iUserId, int iLanguageId, int iTargetInboxOutboxId,
            bool bIsAutoPosting, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// To Update Posted Status in Inbox/Outbox Transactions
        /// </summary>
        bool UpdatePostedStatus(int iCompanyId, int iInboxOutboxId, int iMapHeaderId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// To Delete Inbox and Outbox Stagging Tables
        /// </summary>
        Transactions[] DeleteRejectedTransactions(int iCompanyId, int iDestCompanyId, int iUserId, string strInbxOtbxIds, 
                                                    InboxOutboxStatus eIOStatus, string strSearchText, SortColumns eSortColumn,
                                                    ref int iErrorNo, ref string sErrorMsg);

        /// <summary>
        /// To Get ComapnyIds from Inbox
        /// </summary>
        int[] GetSourceCompaniesList(int iCompanyId, ref int iErrorNo, ref string strErrorMsg);
        /// <summary>
        /// Inter Company Posting of Transactions
        /// </summary>
        VoucherPostStatus InterCompanyPosting(int iLoginCompanyId, int iFromCompanyId, Transactions objPostingVchersHeader,
                     Transaction objTransaction, int iUserId, int iLogId, int iLanguageId, ref int iErrorNo,
                                                                            ref string strErrorMsg);
        /// <summary>
        /// To Save InterCompany Settings
        /// </summary>
        List<InterCompanySettings> SaveInterCompanySettings(int iCompanyId, 
            List<InterCompanySettings> lstInterCompanySettings, ref int iErrorNo, 
            ref string strErrorMsg);

        /// <summary>
        /// To Get InterCompanySettings
        /// </summary>
        List<InterCompanySettings> GetInterCompanySettings(int iCompanyId, 
            ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// To Delete the InterCompanySetting based on company and Group
        /// </summary>
        List<InterCompanySettings> DeleteInterCompanySettings(int iCompanyId, 
            List<InterCompanySettings> lstInterCompanySettings, bool bIsDeleteAll,
             ref int iErrorNo, ref string strErrorMsg);
        /// <summary>
        /// To Get XML Data from Common Transaction Server and converted to object
        /// </summary>
        Focus.Transactions.DataStructs.Transaction GetXMLVoucherDetailsToPost(Focus.Transactions.DataStructs.Transaction objCurrTransaction,
            int iToCompanyId, IOMappingData objMappingData, ref int iErrorNo, ref string strErrorMsg,int iLanguageId);
    }
}
