/*
 * Sends credit-limit authorization requests to approving users by email and by saved alerts, and
 * reads approval flow definitions. SendEmail mails one HTML message per recipient;
 * SendAlertsOneNewCheck saves one alert per credit limit, addressed to that limit's authorizing
 * users and pointing back to either the transaction or the limit. Alert failures are reported
 * through a ref string rather than thrown. GetCreditLimitAuthorizations hands its lookup to
 * CreditApprovalDef, and these methods share no state with each other.
 */
extern alias DataStructsUtilities;
namespace Focus.CreditManagement.BL
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;

    using Focus.CreditManagement.DataStructs;
    using Focus.Common.DataStructs;
    using Focus.Masters.BL;
    using DataStructs = Transactions.DataStructs;
    using Focus.Masters.DataStructs;
    using Focus.Transactions.BL;
    using Focus.Common;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Focus.Core;
    using Focus.CoreTransaction.DataStructs;
    using System.Linq;

    using CM = Masters.DataStructs.CreditLimit;
    using CreditLimits = Masters.DataStructs.CreditLimits;
    using User = Masters.DataStructs.User;
    using Utilities = DataStructsUtilities::Focus.Common.DataStructs.Utilities;

    /// <summary>
    /// Implementation of IManageCredit
    /// </summary>
    public partial class ManageCredit : IManageCredit
    {
        #region private functions
        /// <summary>
        /// Send Email
        /// </summary>
        /// <param name="objMailSettings"></param>
        /// <param name="strMessage"></param>
        /// <param name="lstUserIds"></param>
        private void SendEmail(SMTPSettings objMailSettings, string strMessage, List<IdNamePair> lstUserIds)
        {
            var utility = new Utilities();
            var sentMessage = new SentMessege();

            // One message is sent per entry, so an empty list sends nothing; the entry's Name is
            // used as the recipient address and its Id is not read.
            for (var i = 0; i < lstUserIds.Count; i++)
            {
                var objutility = utility;
                // Every message is HTML with a fixed subject and IsNonAsync set, and the sender
                // comes from the settings' FromUserName.
                var messageRequest = new FMailMesseges
                {
                    IsBodyHtml = true,
                    IsNonAsync = true,
                    Subject = "CreditLimit Authorization",
                    TO = new[] { lstUserIds[i].Name },
                    Messege = strMessage,
                    FromEmail = objMailSettings.FromUserName
                };
                objutility.SendEmail(messageRequest, objMailSettings);
            }

        }

        /// <summary>
        /// This method would Send Alert'
        /// </summary>
        /// <param name="strMessage"></param>        
        /// <param name="iDate"></param>
        /// <param name="users"></param>
        /// <param name="AccountId"></param>
        /// <param name="CompanyId"></param>
        /// <param name="IsTransaction"></param>
        /// <param name="lstCreditLimit"></param>
        /// <param name="strErrorMsg"></param>
        private void SendAlertsOneNewCheck(string strMessage, int iDate, List<IdNamePair> users, int AccountId, int CompanyId, bool IsTransaction, List<CM> lstCreditLimit, ref string strErrorMsg)
        {
            // Buffer of detail rows for the credit limit being processed: filled for one limit,
            // copied into its alert, then cleared.
            List<AlertDetailsStruct> lstFinalStruct = new List<AlertDetailsStruct> { };
            AlertDetailsStruct finalStruct = null;
            Alert objAlert = null;

            try
            {
                // A null or empty list saves nothing and leaves strErrorMsg as passed in.
                if (lstCreditLimit != null && lstCreditLimit.Count > 0)
                {
                    objAlert = new Alert();

                    for (int i = 0; i < lstCreditLimit.Count; i++)
                    {
                        // Each authorizing user gets one row tied to the limit's CreditLimitId and
                        // stamped with iDate read as a Gregorian date; limits with 3 and 2
                        // authorizing users give two saved alerts with 3 and 2 rows.
                        for (int j = 0; j < lstCreditLimit[i].AuthUsers.Count; j++)
                        {
                            finalStruct = new AlertDetailsStruct();
                            finalStruct.RecordId = lstCreditLimit[i].CreditLimitId;
                            finalStruct.UserId = lstCreditLimit[i].AuthUsers[j];
                            finalStruct.DateTime = new FDateTime(iDate, CalendarType.Gregorian).Value;
                            finalStruct.iUserSelectionFlag = 0;
                            lstFinalStruct.Add(finalStruct);
                        }
                        ArrayList paramList = new ArrayList();
                        // The parameters are a flag then an id: true and the TransactionId when
                        // raised for a transaction, otherwise false and the CreditLimitId.
                        if (IsTransaction)
                        {
                            paramList.Add(true);
                            if (lstCreditLimit != null && lstCreditLimit.Count > 0)
                            {
                                paramList.Add(lstCreditLimit[i].TransactionId);
                            }
                        }
                        else
                        {
                            paramList.Add(false);
                            paramList.Add(lstCreditLimit[i].CreditLimitId);
                        }
                        AlertStruct alertStruct = new AlertStruct
                        {
                            Message = strMessage,
                            ModuleId = (int)Module.CreditManagementService,
                            ScreenId = (int)ModuleScreen.CreditLimit,
                            AlertPurpose = AlertPurpose.AuthorizationRequest,
                            Params = paramList,
                            AlertDetails = lstFinalStruct.ToArray()
                        };

                        int OutputId = 0;
                        string ErrorMsg = string.Empty;
                        // One alert is saved per credit limit under the given company, and its
                        // error text is collected for the rule below.
                        objAlert.SaveAlert(alertStruct, ref OutputId, ref ErrorMsg, CompanyId);
                        // The first pass sets the result; later passes only replace it with an
                        // error, so an earlier error is not cleared by a later success.
                        if (i == 0 || !string.IsNullOrEmpty(ErrorMsg))
                        {
                            strErrorMsg = ErrorMsg;
                        }
                        // ToArray has already copied the rows into the saved alert, so this only
                        // resets the buffer; without it the next limit's alert would also list
                        // this limit's users.
                        lstFinalStruct.Clear();
                    }

                }
            }
            catch (Exception exc)
            {
                // An exception stops the loop and its message replaces strErrorMsg; alerts saved
                // for earlier limits are not undone here.
                strErrorMsg = exc.Message;
            }

        }

        #endregion private functions

        #region Public Functions
      
        /// <summary>
        /// Get Credit Limit Authorizations
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <param name="FlowId"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public List<CreditApprovalDefinition> GetCreditLimitAuthorizations(int CompanyId, int FlowId, ref string strErrorMsg)
        {
            CreditApprovalDef flow = new CreditApprovalDef();
            // The lookup is delegated unchanged, with the flow id passed last after the error
            // reference.
            return flow.GetCreditApprovalDefinitionDetails(CompanyId, ref strErrorMsg, FlowId);
        }  
  
        #endregion
    }
}
