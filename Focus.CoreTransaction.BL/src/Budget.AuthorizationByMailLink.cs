/*
 * Handles an approve or reject click from a budget authorization mail. The link parameter carries
 * an encrypted, serialized token plus an optional '?1' or '?2' suffix that picks approve or
 * reject. The token is decoded into AuthorizationTokenData, and its company selects the database.
 * The cCore_BudgetAuthToken row is then checked for being unused and for belonging to the token's
 * user. The matching budget details are fetched with GetBudgetApproveDetails and passed to
 * SetAuthorizationStatus, and on success the token row is marked used so the same link cannot act
 * twice.
 */
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreMasters.DataStructs;
using Masters=Focus.Masters.BL;
using Transaction = Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.DatabaseFactory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.TranSettings.DataStructs;
using Commondatastructs = Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Core = Focus.CoreMasters.BL;
using RemunRD = Focus.RD.BL;
using System.ServiceModel.Activation;
using System.ServiceModel;
using TranAngular = System.Collections.Generic;

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        #region Authorize Budget By Mail Link

        /// <summary>
        /// Every exception inside the method is caught and its message becomes the return value, so
        /// callers get either an HTML page on success or plain text that describes why nothing was
        /// done.
        /// </summary>
        public string callAuthorizationByLink(string strPamater, string sUrl)
        {
            int iBudgetType = 0;
            int iRevisionId = 0;
            int iDetailId = 0;
            int iToUserId = 0;
            int iCompany = 0;
            int iDisplayType = 0;

            string strQuery = null;
            string strMail = null;
            string msgString = null;

            Database oDatabase = null;
            IDataReader oReader = null;

            // Stays None unless the suffix character is exactly '1' or '2'; a None status matches
            // neither branch further down, so no status is set and the reply becomes 'Invalid
            // parameter'.
            _AuthStatus authStatus = _AuthStatus.None;
            AuthorizationTokenData oAuthorizationTokenData = null;       
            bool bStatusSet = false;

            int iErrCode = 0;
            string strErrMsg = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(strPamater))
                {
                    // The suffix is split off before decryption because it sits after the
                    // encrypted part in clear text. Example: for 'XYZ?2' LastIndexOf gives 3, the
                    // character at 4 is '2' (Rejected) and the parameter becomes 'XYZ'. Only the
                    // first character after the last '?' counts; a '?' at the very end makes
                    // Substring throw, and the catch returns that message. Parameters of two
                    // characters or fewer skip this step.
                    if (strPamater.Length > 2 && strPamater.LastIndexOf("?") > -1)
                    {
                        // iBudgetType and strMail are borrowed here as scratch variables for the
                        // index and the suffix, and are reset below so the later reads from the
                        // token row start from 0 and null.
                        iBudgetType = strPamater.LastIndexOf("?");
                        strMail = strPamater.Substring(iBudgetType + 1, 1);
                        strPamater = strPamater.Substring(0, iBudgetType);
                        if (strMail == "1")
                        {
                            authStatus = _AuthStatus.Approved;
                        }
                        else if (strMail == "2")
                        {
                            authStatus = _AuthStatus.Rejected;
                        }
                        iBudgetType = 0;
                        strMail = null;
                    }

                    //decrypt parameter und fill id
                    strPamater = Encryption.Decrypt(strPamater);
                    // The decrypted text must be Base64 of a serialized AuthorizationTokenData;
                    // invalid Base64 makes FromBase64String throw a FormatException, which the
                    // catch returns as the reply.
                    oAuthorizationTokenData = (AuthorizationTokenData)FConvert.ByteArrayToObject(Convert.FromBase64String(strPamater));
                    iCompany = oAuthorizationTokenData.CompanyId;
                    // A token without a positive token id and company id sets no reply text, so
                    // the method returns null in that case.
                    if (oAuthorizationTokenData != null && oAuthorizationTokenData.TokenId > 0 && iCompany > 0)
                    {
                        oDatabase = DatabaseWrapper.GetDatabase(iCompany, -1, false);
                        strQuery = string.Format("SELECT count(*) FROM cCore_BudgetAuthToken WHERE iTokenId = {0} and bAuthorized = 0", oAuthorizationTokenData.TokenId);
                        // The count covers only rows for this token that still have bAuthorized =
                        // 0, so it is 0 both when the link was already used and when no such token
                        // row exists; both cases give 'Budget already authorized by user'.
                        if (Convert.ToInt32(oDatabase.ExecuteScalar(CommandType.Text, strQuery)) > 0)
                        {
                            // The BudgetAuthSummaryMail preference, read from the company's
                            // year-specific preference table, decides whether one click acts on a
                            // whole revision or on a single detail. The result goes into
                            // bSummaryMail, which is declared outside this method.
                            string strGetValue = string.Format("select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};", FConvert.GetYearId(iCompany), Convert.ToInt32(PreferenceCategories.BudgetingCategory), (int)Budgets.BudgetAuthSummaryMail);
                            bSummaryMail = Convert.ToBoolean(oDatabase.ExecuteScalar(CommandType.Text, strGetValue));
                            //get data use from token
                            strQuery = string.Format("SELECT iType, iRevisionId, iDetailId, iUserId, sEmail FROM cCore_BudgetAuthToken WHERE iTokenId = {0}", oAuthorizationTokenData.TokenId);
                            oReader = oDatabase.ExecuteReader(CommandType.Text, strQuery);
                            // If no row is read, all ids stay 0, so the user check or the
                            // positive-id check below fails.
                            if (oReader.Read())
                            {
                                iBudgetType = Convert.ToInt32(oReader["iType"]);
                                iRevisionId = Convert.ToInt32(oReader["iRevisionId"]);
                                iDetailId = Convert.ToInt32(oReader["iDetailId"]);
                                iToUserId = Convert.ToInt32(oReader["iUserId"]);
                                strMail = Convert.ToString(oReader["sEmail"]);
                                // Maps the stored role functionality to the BudgetType value that
                                // SetAuthorizationStatus receives as its display type; any other
                                // value leaves iDisplayType at 0.
                                if(iBudgetType == (int)RoleFunctionality.OriginalBudget)
                                {
                                    iDisplayType = (int)BudgetType.Original;
                                }
                                else if(iBudgetType == (int)RoleFunctionality.Revision)
                                {
                                    iDisplayType = (int)BudgetType.Revision;
                                }
                                else if (iBudgetType == (int)RoleFunctionality.Forecast)
                                {
                                    iDisplayType = (int)BudgetType.Forecast;
                                }
                                else if (iBudgetType == (int)RoleFunctionality.Opex)
                                {
                                    iDisplayType = (int)BudgetType.Opex;
                                }
                            }
                            oReader.Close();

                            // The user stored with the token row must equal the user inside the
                            // decrypted token, which ties the link to the recipient it was issued
                            // for.
                            if (iToUserId == oAuthorizationTokenData.UserId)
                            {
                                // Both ids must be positive; otherwise bStatusSet stays false and
                                // the reply falls through to 'Invalid parameter'.
                                if (iRevisionId > 0 && iDetailId > 0)
                                {
                                    List<BudgetApproveRevisionDetails> oBudgetApproveRevisionDetails = new List<BudgetApproveRevisionDetails>();
                                    oBudgetApproveRevisionDetails = GetBudgetApproveDetails(oAuthorizationTokenData.CompanyId, oAuthorizationTokenData.UserId, ref iErrCode, ref strErrMsg, iBudgetType, iRevisionId, true);

                                    // Without summary mail, only the detail the token was issued
                                    // for is acted on; with it, every row returned for the
                                    // revision is approved or rejected together. Example: for a
                                    // revision with details 11, 12 and 13 and a token for detail
                                    // 12, only 12 is passed when summary mail is off, and all
                                    // three when it is on.
                                    if(!bSummaryMail)
                                    {
                                       oBudgetApproveRevisionDetails = oBudgetApproveRevisionDetails.Where(p => p.BudgetDetailId == iDetailId).ToList();
                                    }
                                    if (authStatus == _AuthStatus.Rejected)
                                    {
                                        bStatusSet = SetAuthorizationStatus(Convert.ToByte(authStatus), iToUserId, oAuthorizationTokenData.CompanyId, ref iErrCode, ref strErrMsg, iBudgetType, oBudgetApproveRevisionDetails, iDisplayType);
                                        if (bStatusSet)
                                        {
                                            msgString = @"<!DOCTYPE html>
                                                        <html>
	                                                        <head>
		                                                        <title>Focus9 Budget approval</title>
	                                                        </head>
	                                                        <body>
		                                                        <h1 style='margin-left:400px;'>You have rejected the requested budget</h1>
	                                                        </body>
                                                        </html>";
                                        }
                                        else
                                        {
                                            // On failure, the error text filled in by
                                            // SetAuthorizationStatus is returned; if that text is
                                            // an empty string it stays empty, because only a null
                                            // reply is replaced with 'Invalid parameter' below.
                                            msgString = strErrMsg;
                                        }
                                    }
                                    else if (authStatus == _AuthStatus.Approved)
                                    {
                                        bStatusSet = SetAuthorizationStatus(Convert.ToByte(authStatus), iToUserId, oAuthorizationTokenData.CompanyId, ref iErrCode, ref strErrMsg, iBudgetType, oBudgetApproveRevisionDetails, iDisplayType);
                                        if (bStatusSet)
                                        {
                                            msgString = @"<!DOCTYPE html>
                                                        <html>
	                                                        <head>
		                                                        <title>Focus9 Document approval</title>
	                                                        </head>
	                                                        <body>
		                                                        <h1 style='margin-left:400px;'>You have approved the requested budget</h1>
	                                                        </body>
                                                        </html>";
                                        }
                                        else
                                        {
                                            msgString = strErrMsg;
                                        }
                                    }
                                }

                                // The token is marked used only after a successful status change.
                                // A failed attempt therefore leaves the link usable, while after
                                // success the unused-token check at the top turns away every later
                                // click.
                                if (bStatusSet)
                                {
                                    strQuery = string.Format("Update cCore_BudgetAuthToken set bAuthorized = 1 WHERE iTokenId = {0}", oAuthorizationTokenData.TokenId);
                                    oDatabase.ExecuteNonQuery(CommandType.Text, strQuery);
                                }
                                else if (msgString == null)
                                {
                                    msgString = "Invalid parameter";
                                }
                            }
                            else
                            {
                                msgString = "User can not authorize";
                            }
                        }
                        else
                        {
                            msgString = "Budget already authorized by user";
                        }
                    }
                }
                else
                {
                    msgString = "Invalid parameter";
                }                
            }
            catch (Exception ex)
            {
                msgString = ex.Message;
            }
            return msgString;
        }

        #endregion
    }
}
