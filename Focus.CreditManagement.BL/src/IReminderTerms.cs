using System;
using System.Data.Common;
using System.Collections.Generic;
using System.ServiceModel;

using Focus.Common;
using Focus.CreditManagement.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.CreditManagement.BL
{
    /// <summary>
    /// WCF contract for reminder terms and their e-mail and SMS templates. The operation names come
    /// from the lowercase method names as they stand, so renaming them to match .NET casing would
    /// break existing clients. saveReminderTerms takes the reminder object by ref, so the service's
    /// changes, such as assigned ids, are sent back to the caller and replace the caller's copy.
    /// deleteReminderTermById removes the whole term when bIsTotalReminderTermsDel is true;
    /// otherwise it works on the detail ids in lstReminderDetIds. Errors come back through the ref
    /// number and message, not as faults, so clients must inspect them. TemplateScreenId is a byte,
    /// so only values from 0 to 255 can be sent.
    /// </summary>
    [ServiceContract]
    public interface IReminderTerms
    {
        /// <summary>
        /// Save Reminder Terms
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="LogId">Log Id</param>
        /// <param name="ActionSrc">Action Source</param>
        /// <param name="objReminderTerm">Reminder Details</param>
        /// <param name="iErrorNo">Error No</param>
        /// <param name="strErrorMsg">Error Msg</param>
        [OperationContract]
        void saveReminderTerms(int iCompanyId, int LogId, ActionSource ActionSrc, ref ReminderTermsDs objReminderTerm, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// To get Reminder Term Details by Id
        /// </summary>
        /// <param name="iCompanyID">Company Id</param>
        /// <param name="LogId">Log ID</param>
        /// <param name="ActionSrc">Action Source</param>
        /// <param name="iReminderId">Reminder Id</param>
        /// <param name="iErrorNo">Error No</param>
        /// <param name="strErrorMsg">Error Msg</param>
        [OperationContract]
        ReminderTermsDs getRemiderTermsDetailsById(int iCompanyID, int LogId, ActionSource ActionSrc, int iReminderId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// To Delete a Reminder Terms
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="LogId">Log ID</param>
        /// <param name="ActionSrc">Action Source</param>
        /// <param name="iReminderId">Reminder Id</param>
        /// <param name="lstReminderDetIds">List of Reminder Details Id</param>
        /// <param name="bIsTotalReminderTermsDel">True to delete the whole Reminder Terms</param>
        /// <param name="iErrorNo">Error No</param>
        /// <param name="strErrorMsg">Error Msg</param>
        [OperationContract]
        void deleteReminderTermById(int iCompanyId, int LogId, ActionSource ActionSrc, int iReminderId, List<int> lstReminderDetIds, bool bIsTotalReminderTermsDel, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// Get Email Template Fields
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="LogId">Log Id</param>
        /// <param name="ActionSrc">Action Source</param>
        /// <param name="iErrorNo">Error No</param>
        /// <param name="strErrorMsg">Error Msg</param>
        /// <returns>EmailTemplateFields</returns>
        [OperationContract]
        EmailTemplateFields GetEmailTemplateFields(int iCompanyId, int LogId, ActionSource ActionSrc, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// To Get SMS Template Fields to show in Reminder Edit Screen
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="LogId">Log Id</param>
        /// <param name="ActionSrc">Action Source</param>
        /// <param name="TemplateScreenId">Template Screen Id</param>
        /// <param name="iErrorNo">Error No</param>
        /// <param name="strErrorMsg">Error Msg</param>
        /// <returns>SMS Templates</returns>
        [OperationContract]
        List<IdNamePair> GetSMSTemplates(int iCompanyId, int LogId, ActionSource ActionSrc,
                                                        byte TemplateScreenId, ref int iErrorNo, ref string strErrorMsg);
    }
}
