using System;
using System.Collections.Generic;
using System.Data.Common;
using System.ServiceModel;

using Focus.CreditManagement.DataStructs;
using Focus.Common;
using Focus.Common.DataStructs;

namespace Focus.CreditManagement.BL
{
    [ServiceContract]
    public interface IRecurringJournal
    {
        /// <summary>
        /// To Save the Recurring Journal Details through Webservices
        /// </summary>
        /// <param name="iCompanyId">CompanyId</param>
        /// <param name="objRecurringJournal">ReccuringJournalHeader's Object</param>
        /// <param name="iErrorNo"> errorNo </param>
        /// <param name="strErrorMsg">errorMsg</param>
        /// <returns>RecurringJournal Header Structure</returns>
        [OperationContract]
        RecurringJournalHeader SaveRecurringJournalDetails(int iCompanyId, RecurringJournalHeader objRecurringJournal, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// To Load the Recurring Journal Details through Webservices
        /// </summary>
        /// <param name="iCompanyId">CompanyId</param>
        /// <param name="iRecurringJournalId">RecurringJournalId</param>
        /// <returns>RecurringJournal Header Structure</returns>
        [OperationContract]
        RecurringJournalHeader LoadRecurringJournalDetails(int iCompanyId, int iRecurringJournalId);
                
        /// <summary>
        /// To delete the Recurring Journal Details through Webservices
        /// </summary>
        /// <param name="iCompanyId">CompanyId</param>
        /// <param name="iRecurringJournalId">RecurringJournalId</param>
        /// <param name="RJDetailsId">RJDetailsId Comma seperated</param>
        /// <param name="iErrorNo"> errorNo </param>
        /// <param name="strErrorMsg">errorMsg</param>
        /// <returns>Affected Row</returns>
        [OperationContract]
        int DeleteRecurringJournalDetails(int iCompanyId, int iRecurringJournalId, string RJDetailsId, ref int iErrorNo, ref string strErrorMsg);


        /// <summary>
        /// To Save the Template Details through Webservices
        /// </summary>
        /// <param name="iCompanyId">CompanyId</param>
        /// <param name="iErrorNo">errorNo</param>
        /// <param name="strErrorMsg">errorMsg</param>
        /// <returns>Template Id</returns>
        [OperationContract]
        int SaveCreateTemplateDetails(int iCompanyId, CreateTemplate objCreateTemplate, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// To Load the Template Details through Webservices
        /// </summary>
        /// <param name="iCompanyId">CompanyId</param>
        /// <param name="iCreateTemplateId">CreateTemplateId</param>
        /// <returns>CreateTemplate</returns>
        [OperationContract]
        CreateTemplate LoadCreateTemplateDetails(int iCompanyId, int iCreateTemplateId);

        /// <summary>
        /// To delete the Create Template Details through Webservices
        /// </summary>
        /// <param name="iCompanyId">CompanyId</param>
        /// <param name="iCreateTemplateId">CreateTemplateId</param>
        /// <param name="iErrorNo">errorNo</param>
        /// <param name="strErrorMsg">errorMsg</param>
        /// <returns>AffectedRow</returns>
        [OperationContract]
        int DeleteCreateTemplateDetails(int iCompanyId, int iCreateTemplateId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// to post recurring journal
        /// </summary>
        /// <param name="iCompanyId">iCompanyId</param>
        /// <param name="bIsConfirm">bIsConfirm</param>
        /// <param name="bPostingDataType">bPostingDataType</param>
        /// <param name="iPageNo">iPageNo</param>
        /// <param name="bApplyPaging">bApplyPaging</param>
        /// <param name="iTotalPages">iTotalPages</param>
        /// <param name="iAlertId">iAlertId</param>
        /// <param name="iUSerId">iUSerId</param>
        /// <param name="objPostRJFilter">Filter to fetch data</param>
        /// <returns>List of PostRecurringJournal</returns>
        [OperationContract]
        List<PostRecurringJournal> LoadPostRecurringJournal(int iCompanyId, bool bIsConfirm, Byte bPostingDataType, uint iPageNo, bool bApplyPaging, ref int iTotalPages, int iAlertId, int iUSerId, PostRJFilter objPostRJFilter);

        /// <summary>
        /// To Load Details of Recurring Journal Voucher
        /// </summary>
        /// <param name="iCompanyId">iCompanyId</param>
        /// <param name="bIsConfirm">bIsConfirm</param>
        /// <param name="strHeaderId">strHeaderId</param>
        /// <returns>List of PostRecurringJournalDetails</returns>
        [OperationContract]
        List<PostRecurringJournalDetails> LoadPostRecurringJournalDetails(int iCompanyId, bool bIsConfirm, string strHeaderId);

        /// <summary>
        /// Save RJIntermediate Table Details
        /// </summary>
        /// <param name="iCompanyId">company Id</param>
        /// <param name="iRJDetailsId">Recurring Journal Details Id</param>
        /// <param name="iLogId">Log ID</param>
        /// <param name="iLoginId">Login Id</param>
        /// <param name="bIsCallFromSync">True if calling from Sync, else False</param>
        /// <param name="bInActive">If Inactive, returns true if PRJ is updated</param>
        /// <returns>True</returns>
        [OperationContract]
        bool SaveRJIntermedeateTableDetails(int iCompanyId, int iRJDetailsId, int iLogId, int iLoginId, bool bIsCallFromSync = false, bool bInActive = false);

        /// <summary>
        /// To Update Posting RJ Details
        /// </summary>
        /// <param name="iCompanyId">iCompanyId</param>
        /// <param name="sVoucherNo">sVoucherNo</param>
        /// <param name="iHeaderId">iHeaderId</param>
        /// <param name="lstRJDetailsIdWithTransId">lstRJDetailsIdWithTransId</param>
        /// <param name="iErrorNo">iErrorNo</param>
        /// <param name="strErrorMsg">strErrorMsg</param>
        /// <returns>True/False</returns>
        [OperationContract]
        bool UpdatePostRecurringJournal(int iCompanyId, string sVoucherNo, int iHeaderId, 
            List<RJDetailsIdWithTransId> lstRJDetailsIdWithTransId, ref int iErrorNo, ref string strErrorMsg);

       /// <summary>
       /// Calculate and Update Amount of Recurring journal for 'ValueAsPercent'
       /// </summary>
       /// <param name="iCompanyId">company Id</param>
       /// <param name="iPRJHeaderId">PRJ Id</param>
       /// <param name="iTemplateId">Template Id</param>
       /// <param name="Amount">Amount</param>
       /// <param name="iErrorNo">Error No</param>
       /// <param name="strErrorMsg">Error Msg</param>
        [OperationContract]
        List<PostRecurringJournalDetails> UpdateAmtsOfPRJrnlForValAsPercent(int iCompanyId, int iPRJHeaderId, int iTemplateId, decimal Amount, ref int iErrorNo, ref string strErrorMsg);

    }
}
