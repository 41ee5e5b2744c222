/*
 * Supports credit limit authorization. It marks credit limit rows with approval status 2, looks up
 * authorization flow ids in mCore_MapCreditLimit, and raises approval-request, approved and
 * rejected alerts to the authorizing users. IsMappingExists writes a flow id onto each
 * CreditLimit. SendAlertsOneNew then matches that id against flow details whose Tag holds the
 * CreditApprovalDefinition that controls template messages. Alert messages come from alert
 * templates when the definition enables them and fall back to fixed text otherwise. Most methods
 * report failure through a ref error string instead of throwing, and the template and email
 * helpers read the class fields m_bSubLedger and objDB.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using System.Collections;
using Focus.DatabaseFactory;
using Focus.CoreTransaction.DataStructs;
namespace Focus.CreditManagement.BL
{
    public partial class ManageCredit : IManageCredit
    {
        #region Credit Limits authorization

        /// <summary>
        /// Sets iApprovalStatus to 2 on mCore_DefineCreditLimitByFATag rows. A row matches on the
        /// user credit limit, WefDate equal to the limit's FromDate, and the account. When limits
        /// are defined by FA tag, the FA tag must match as well. The statement runs inside the
        /// caller's transaction. TransFilter is appended after a space at the end of the WHERE
        /// clause, so it must be empty or begin with its own "and".
        /// </summary>
        private void CreditLimitLevelNotFound(ref Microsoft.Practices.EnterpriseLibrary.Data.Database objDB, ref DbTransaction objtrans, string TransFilter, int AccountId, Focus.Masters.DataStructs.CreditLimit objCreditLimit, bool bDefineCreditLimitbyFATag)
        {
            string query = string.Empty;
            try
            {
                
                // The ToDate > 0 branch and the ToDate == 0 branch build the same statements. Only
                // a negative ToDate skips the update.
                if (objCreditLimit.ToDate > 0)
                {
                    
                    if (bDefineCreditLimitbyFATag)
                    {
                        if (TransFilter != null)
                        {
                            // Values are formatted straight into the SQL text. FromDate is
                            // therefore compared with WefDate as a raw number. For example,
                            // FATagId 3, UserCreditLimit 5000 and AccountId 42 give "where
                            // iFATagId=3 and dUserCreditLimit=5000 and WefDate=<FromDate> and
                            // iAccountId=42 " followed by TransFilter.
                            query = string.Format(@"Update mCore_DefineCreditLimitByFATag set iApprovalStatus=2 where iFATagId={0} and dUserCreditLimit={1} and WefDate={2} and iAccountId={3} {4}",
                                                     objCreditLimit.FATagId, objCreditLimit.UserCreditLimit, objCreditLimit.FromDate, AccountId, TransFilter);
                        }
                    }
                    else
                    {
                        if (TransFilter != null)
                        {
                            // Same update as the FA tag case, but without the iFATagId condition,
                            // so every tag row with the same limit, date and account is updated.
                            query = string.Format(@"Update mCore_DefineCreditLimitByFATag set iApprovalStatus=2 where  dUserCreditLimit={0} and WefDate={1} and iAccountId={2} {3}",
                                                     objCreditLimit.UserCreditLimit, objCreditLimit.FromDate, AccountId, TransFilter);
                        }
                    }
                    // Because the update runs on objtrans, it commits or rolls back together with
                    // the rest of the caller's transaction.
                    objDB.ExecuteNonQuery(objtrans, System.Data.CommandType.Text, query);
                }
                else if (objCreditLimit.ToDate == 0)
                {
                    
                    if (bDefineCreditLimitbyFATag)
                    {
                        if (TransFilter != null)
                        {
                            query = string.Format(@"Update mCore_DefineCreditLimitByFATag set iApprovalStatus=2 where iFATagId={0} and dUserCreditLimit={1} and WefDate={2} and iAccountId={3} {4}",
                                                     objCreditLimit.FATagId, objCreditLimit.UserCreditLimit, objCreditLimit.FromDate, AccountId, TransFilter);
                        }
                    }
                    else
                    {
                        if (TransFilter != null)
                        {
                            query = string.Format(@"Update mCore_DefineCreditLimitByFATag set iApprovalStatus=2 where  dUserCreditLimit={0} and WefDate={1} and iAccountId={2} {3}",
                                                     objCreditLimit.UserCreditLimit, objCreditLimit.FromDate, AccountId, TransFilter);
                        }
                    }
                    objDB.ExecuteNonQuery(objtrans, System.Data.CommandType.Text, query);
                }


            }
            catch (Exception ex)
            {

                // Rethrows with the original stack. Unlike the alert methods below, this method
                // leaves handling to the caller instead of turning the error into a message.
                throw;
            }
        }
        /// <summary>
        /// Looks up one authorization flow id for each credit limit and stores it in
        /// CreditLimitAuthFlowId. It returns true when at least one limit received a positive id.
        /// The two flags pick the lookup: customer group and FA tag, FA tag only, no filter, or
        /// customer group only. On an exception it stores and logs the message and returns false.
        /// Ids already written to earlier limits stay in place.
        /// </summary>
        private bool IsMappingExists(ref Microsoft.Practices.EnterpriseLibrary.Data.Database objDB, int YearId, ref List<CreditLimit> lstCreditLimit, int AccountId, int TreeId, bool bDefineCreditLimitbyFATag,bool bAllowCreditLimitAuthCustomer, ref string strErrorMessage)
        {
            FConvert.LogFile("CreditLimitAuth.txt", "IsMappingExists method called");
            string query = string.Empty;
            int FlowId = 0;
            try
            {
                // A null list throws at Count. The catch below turns that into a false result with
                // the exception message.
                for (int i = 0; i < lstCreditLimit.Count; i++)
                {
                    if (bDefineCreditLimitbyFATag && bAllowCreditLimitAuthCustomer)
                    {
                        // The customer group is the iParentId of the account's row in
                        // vmCore_Account for the given tree. ExecuteScalar takes the first row, so
                        // with the ORDER BY this is the smallest matching iCrLmtAuthId.
                        query = string.Format(@"select iCrLmtAuthId from  mCore_MapCreditLimit with (readuncommitted) where iCustomergroupId= (select iParentId from vmCore_Account  where iMasterId={0} and iTreeId={2})
                                                    and iFATagId={1} order by iCrLmtAuthId", AccountId, lstCreditLimit[i].FATagId, TreeId);
                        // Both a NULL column value (DBNull) and no row at all give 0.
                        // Convert.ToInt32 of a null object returns 0, so a limit without a mapping
                        // gets flow id 0.
                        FlowId = Convert.ToInt32(objDB.ExecuteScalar(System.Data.CommandType.Text, query) == DBNull.Value ? 0 : objDB.ExecuteScalar(System.Data.CommandType.Text, query));
                        lstCreditLimit[i].CreditLimitAuthFlowId = FlowId;
                    }
                    else if (bDefineCreditLimitbyFATag && !bAllowCreditLimitAuthCustomer)
                    {
                        // Filters on the FA tag only, with no ORDER BY. If several mappings share
                        // the tag, which row the scalar returns is not fixed by the query.
                        query = string.Format(@"select iCrLmtAuthId from  mCore_MapCreditLimit with (readuncommitted) where  iFATagId={0}", lstCreditLimit[i].FATagId);
                        FlowId = Convert.ToInt32(objDB.ExecuteScalar(System.Data.CommandType.Text, query) == DBNull.Value ? 0 : objDB.ExecuteScalar(System.Data.CommandType.Text, query));
                        lstCreditLimit[i].CreditLimitAuthFlowId = FlowId;
                    }
                    else if (!bDefineCreditLimitbyFATag && !bAllowCreditLimitAuthCustomer)
                    {
                        // With neither flag set there is no filter. The first row the database
                        // returns from the whole mapping table is used for every limit.
                        query = string.Format(@"select iCrLmtAuthId from  mCore_MapCreditLimit with (readuncommitted)");
                        FlowId = Convert.ToInt32(objDB.ExecuteScalar(System.Data.CommandType.Text, query) == DBNull.Value ? 0 : objDB.ExecuteScalar(System.Data.CommandType.Text, query));
                        lstCreditLimit[i].CreditLimitAuthFlowId = FlowId;
                    }
                    else if (!bDefineCreditLimitbyFATag && bAllowCreditLimitAuthCustomer)
                    {
                        // Customer group lookup without the FA tag. The ORDER BY makes the
                        // smallest matching iCrLmtAuthId the result.
                        query = string.Format(@"select iCrLmtAuthId from  mCore_MapCreditLimit with (readuncommitted) where iCustomergroupId= (select iParentId from vmCore_Account  where iMasterId={0} and iTreeId={1}) order by iCrLmtAuthId", AccountId, TreeId);
                        FlowId = Convert.ToInt32(objDB.ExecuteScalar(System.Data.CommandType.Text, query) == DBNull.Value ? 0 : objDB.ExecuteScalar(System.Data.CommandType.Text, query));
                        lstCreditLimit[i].CreditLimitAuthFlowId = FlowId;
                    }
                }
                // For example, three limits that received flow ids 0, 4 and 0 give true. If all
                // three received 0, the result is false.
                if (lstCreditLimit != null && lstCreditLimit.Count > 0)
                {
                    if (lstCreditLimit.Where(s => s.CreditLimitAuthFlowId > 0).Count() > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception objException)
            {
                strErrorMessage = objException.Message;
                FConvert.LogFile("CreditLimitAuth.txt", "IsMappingExists method " + strErrorMessage);
                return false;
            }
        }

        /// <summary>
        /// Uses the same four filters as IsMappingExists but returns every matching iCrLmtAuthId
        /// for a single credit limit instead of only the first. It returns an empty list when
        /// nothing matches. There is no try block, so database exceptions reach the caller.
        /// </summary>
        private List<int> GetFlowIds(ref Microsoft.Practices.EnterpriseLibrary.Data.Database objDB, int YearId, CreditLimit lstCreditLimit, int AccountId, int TreeId, bool bDefineCreditLimitbyFATag, bool bAllowCreditLimitAuthCustomer, ref string strErrorMessage)
        {
            FConvert.LogFile("CreditLimitAuth.txt", "Fetching flowids");
            string query = string.Empty;
            List<int> lstFlowIds = new List<int>();
            if (bDefineCreditLimitbyFATag && bAllowCreditLimitAuthCustomer)
            {
                query = string.Format(@"select iCrLmtAuthId from  mCore_MapCreditLimit with (readuncommitted) where iCustomergroupId= (select iParentId from vmCore_Account  where iMasterId={0} and iTreeId={2})
                                                    and iFATagId={1} order by iCrLmtAuthId", AccountId, lstCreditLimit.FATagId, TreeId);
                // Each branch reads the reader to the end and closes it before the list is
                // returned.
                IDataReader objReader = objDB.ExecuteReader(System.Data.CommandType.Text, query);
                while (objReader.Read())
                {
                    lstFlowIds.Add(Convert.ToInt32(objReader["iCrLmtAuthId"]));
                }
                objReader.Close();
            }
            else if (bDefineCreditLimitbyFATag && !bAllowCreditLimitAuthCustomer)
            {
                query = string.Format(@"select iCrLmtAuthId from  mCore_MapCreditLimit with (readuncommitted) where  iFATagId={0}", lstCreditLimit.FATagId);
                IDataReader objReader = objDB.ExecuteReader(System.Data.CommandType.Text, query);
                while (objReader.Read())
                {
                    lstFlowIds.Add(Convert.ToInt32(objReader["iCrLmtAuthId"]));
                }
                objReader.Close();
            }
            else if (!bDefineCreditLimitbyFATag && !bAllowCreditLimitAuthCustomer)
            {
                query = string.Format(@"select iCrLmtAuthId from  mCore_MapCreditLimit with (readuncommitted)");
                IDataReader objReader = objDB.ExecuteReader(System.Data.CommandType.Text, query);
                while (objReader.Read())
                {
                    lstFlowIds.Add(Convert.ToInt32(objReader["iCrLmtAuthId"]));
                }
                objReader.Close();
            }
            else if (!bDefineCreditLimitbyFATag && bAllowCreditLimitAuthCustomer)
            {
                query = string.Format(@"select iCrLmtAuthId from  mCore_MapCreditLimit with (readuncommitted) where iCustomergroupId= (select iParentId from vmCore_Account  where iMasterId={0} and iTreeId={1}) order by iCrLmtAuthId", AccountId, TreeId);
                IDataReader objReader = objDB.ExecuteReader(System.Data.CommandType.Text, query);
                while (objReader.Read())
                {
                    lstFlowIds.Add(Convert.ToInt32(objReader["iCrLmtAuthId"]));
                }
                objReader.Close();
            }
            return lstFlowIds;
        }

        /// <summary>
        /// Saves one approval-request alert addressed to every user in the list. Each detail row
        /// carries the account as its record id, and the account id is also passed as the alert's
        /// Params. With an empty list nothing is saved and strErrorMsg is left unchanged.
        /// </summary>
        private void SendAlerts(string strMessage, int iDate, List<int> users, int AccountId, int CompanyId, ref string strErrorMsg)
        {
            AlertDetailsStruct[] arrAlertDetailsStruct = new AlertDetailsStruct[users.Count];

            if (users != null && users.Count > 0)
            {
                for (int i = 0; i < users.Count; i++)
                {
                    arrAlertDetailsStruct[i] = new AlertDetailsStruct();
                    arrAlertDetailsStruct[i].UserId = users[i];
                    // iDate is read as a Miladi-calendar date. Every detail row gets the same
                    // timestamp.
                    arrAlertDetailsStruct[i].DateTime = new FDateTime(iDate, CalendarType.Miladi).Value;
                    arrAlertDetailsStruct[i].iUserSelectionFlag = 0;
                    arrAlertDetailsStruct[i].RecordId = AccountId;
                }
                AlertStruct objAlertStruct = new AlertStruct();
                objAlertStruct.Message = strMessage;
                // Every alert built in this file uses these same module and screen values. Only
                // the purpose and Params differ between the methods.
                objAlertStruct.ModuleId = 11;
                objAlertStruct.ScreenId = 14;
                objAlertStruct.AlertPurpose = AlertPurpose.ApprovalRequest;
                objAlertStruct.Params = AccountId;
                int iSavedRecsCnt = 0;
                objAlertStruct.AlertDetails = arrAlertDetailsStruct;
                string strError = string.Empty;
                Alert objAlertDetails = new Alert();
                // SaveAlert reports failure through strError, which is copied out. The
                // saved-record count is not read.
                objAlertDetails.SaveAlert(objAlertStruct, ref iSavedRecsCnt, ref strError, CompanyId);
                strErrorMsg = strError;
            }
        }


        /// <summary>
        /// Each IdNamePair in users stands for one record. ID is the credit limit id and Tag must
        /// be a List&lt;int&gt; of user ids. One alert is saved per pair, and all of them use the
        /// same message. If a Tag is not a List&lt;int&gt;, the "as" cast yields null, and the
        /// resulting exception ends the loop with its message in strErrorMsg.
        /// </summary>
        private void SendAlertsOne(string strMessage, int iDate, List<IdNamePair> users, int AccountId, int CompanyId,bool IsTransaction,List<CreditLimit> lstCreditLimit, ref string strErrorMsg)
        {
            List<AlertDetailsStruct> arrAlertDetailsStruct = new List<AlertDetailsStruct>();
            AlertDetailsStruct objAlertStruct = null;
            Alert objAlertDetails=null;
            try
            {
                if (users != null && users.Count > 0)
                {   
                    // One Alert instance saves every pair's alert.
                    objAlertDetails = new Alert();

                    for (int ctr = 0; ctr < users.Count; ctr++)
                    {

                        for (int i = 0; i < (users[ctr].Tag as List<int>).Count; i++)
                        {
                           objAlertStruct = new AlertDetailsStruct();
                           // The record id on each detail row is the pair's ID, not the AccountId
                           // parameter.
                           objAlertStruct.RecordId = users[ctr].ID;
                            objAlertStruct.UserId = (users[ctr].Tag as List<int>)[i];
                            objAlertStruct.DateTime = new FDateTime(iDate, CalendarType.Miladi).Value;
                            objAlertStruct.iUserSelectionFlag = 0;
                            arrAlertDetailsStruct.Add(objAlertStruct);
                        }
                       
                        ArrayList objParams = new ArrayList();
                        if (IsTransaction)
                        {
                            objParams.Add(true);
                            // For a transaction, Params becomes [true, TransactionId], taking the
                            // TransactionId of the credit limit whose CreditLimitId equals the
                            // pair's ID. For example, pair ID 9 with limits 7 and 9 adds limit 9's
                            // TransactionId. If no limit matches, Params is just [true].
                            if (lstCreditLimit != null && lstCreditLimit.Count > 0 && lstCreditLimit.Where(s => s.CreditLimitId == users[ctr].ID).Count() > 0)
                            {
                            objParams.Add(lstCreditLimit.Where(s => s.CreditLimitId == users[ctr].ID).First().TransactionId);
                            }
                        }
                        else
                        {
                            objParams.Add(false);
                            // Outside a transaction, Params becomes [false, credit limit id].
                            objParams.Add(users[ctr].ID);
                        }

                        AlertStruct objAlertStructnew = new AlertStruct();
                        objAlertStructnew.Message = strMessage;
                        objAlertStructnew.ModuleId = 11;
                        objAlertStructnew.ScreenId = 14;
                        objAlertStructnew.AlertPurpose = AlertPurpose.ApprovalRequest;
                        objAlertStructnew.Params = objParams;
                       
                        int iSavedRecsCnt = 0;
                        objAlertStructnew.AlertDetails = arrAlertDetailsStruct.ToArray();
                        string strError = string.Empty;
                        objAlertDetails.SaveAlert(objAlertStructnew, ref iSavedRecsCnt, ref strError, CompanyId);
                        // The first pass sets the result; later passes only replace it with an
                        // error, so an earlier error is not cleared by a later success.
                        if (ctr == 0 || !string.IsNullOrEmpty(strError))
                        {
                            strErrorMsg = strError;
                        }
                        // ToArray above copied the details into the saved alert. Clearing the list
                        // here keeps the next pair's alert limited to that pair's own users.
                        arrAlertDetailsStruct.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
        }


        /// <summary>
        /// Saves one approval-request alert per credit limit, addressed to that limit's AuthUsers.
        /// It depends on CreditLimitAuthFlowId having been set, as IsMappingExists does. The flow
        /// id is matched against lstFlowDetails, where ID is a flow id and Tag is a
        /// CreditApprovalDefinition. If that definition enables a received-alert template, the
        /// template text becomes the message. Otherwise a fixed approval text with the customer
        /// name is used.
        /// </summary>
        private void SendAlertsOneNew(string strMessage, int iDate, List<IdNamePair> lstFlowDetails, int AccountId, int CompanyId, bool IsTransaction, List<CreditLimit> lstCreditLimit, ref string strErrorMsg)
        {
            List<AlertDetailsStruct> arrAlertDetailsStruct = new List<AlertDetailsStruct>();
            AlertDetailsStruct objAlertStruct = null;
            string strMessageReceived = string.Empty;
            Alert objAlertDetails = null;
            CreditApprovalDefinition Authdetails = null;
            try
            {
                if (lstCreditLimit != null && lstCreditLimit.Count > 0)
                {
                    objAlertDetails = new Alert();

                    for (int ctr = 0; ctr < lstCreditLimit.Count; ctr++)
                    {
                        strMessageReceived = string.Empty;
                        // For example, a limit with flow id 4 and flow details with IDs 2 and 4
                        // uses the definition in pair 4's Tag. A limit with flow id 0 matches only
                        // a pair whose ID is 0.
                        if (lstFlowDetails != null && lstFlowDetails.Where(s => s.ID == lstCreditLimit[ctr].CreditLimitAuthFlowId).Count() > 0)
                        {
                            // The Tag must be a CreditApprovalDefinition. Any other Tag gives null
                            // here, and reading Recieved then throws. The catch ends the whole
                            // loop with that message in strErrorMsg.
                            Authdetails = lstFlowDetails.Where(s => s.ID == lstCreditLimit[ctr].CreditLimitAuthFlowId).First().Tag as CreditApprovalDefinition;

                            if (Authdetails.Recieved && Authdetails.ReceivedAlert > 0)
                            {
                                // strMessageReceived is reset for each limit, so limits without
                                // their own template get the default text.
                                strMessageReceived = GetReceivedTemplateMessage(Authdetails, lstCreditLimit[ctr].UserId, lstCreditLimit[ctr].AccountId, CompanyId, ref strErrorMsg);
                            }
                        }



                        // AuthUsers must be non-null for every limit. Each listed user gets a
                        // detail row keyed by the limit's CreditLimitId.
                        for (int i = 0; i < lstCreditLimit[ctr].AuthUsers.Count; i++)
                        {
                            objAlertStruct = new AlertDetailsStruct();
                            objAlertStruct.RecordId = lstCreditLimit[ctr].CreditLimitId;
                            objAlertStruct.UserId = lstCreditLimit[ctr].AuthUsers[i];
                            objAlertStruct.DateTime = new FDateTime(iDate, CalendarType.Miladi).Value;
                            objAlertStruct.iUserSelectionFlag = 0;
                            arrAlertDetailsStruct.Add(objAlertStruct);
                        }

                        // For a transaction, Params is [true, TransactionId] of the current limit.
                        // Otherwise it is [false, CreditLimitId].
                        ArrayList objParams = new ArrayList();
                        if (IsTransaction)
                        {
                            objParams.Add(true);
                            if (lstCreditLimit != null && lstCreditLimit.Count > 0)
                            {
                                objParams.Add(lstCreditLimit[ctr].TransactionId);
                            }
                        }
                        else
                        {
                            objParams.Add(false);
                            objParams.Add(lstCreditLimit[ctr].CreditLimitId);
                        }

                        AlertStruct objAlertStructnew = new AlertStruct();
                        // The default text is used only while no template message has been
                        // produced for this limit.
                        objAlertStructnew.Message = (strMessageReceived == "") ? ("Need Credit Approval for Customer-->" + lstCreditLimit[ctr].CustomerName) : strMessageReceived;
                        objAlertStructnew.ModuleId = 11;
                        objAlertStructnew.ScreenId = 14;
                        objAlertStructnew.AlertPurpose = AlertPurpose.ApprovalRequest;
                        objAlertStructnew.Params = objParams;

                        int iSavedRecsCnt = 0;
                        objAlertStructnew.AlertDetails = arrAlertDetailsStruct.ToArray();
                        string strError = string.Empty;
                        // The saved-count and error handling follow the same pattern as
                        // SendAlertsOne, and the detail list is cleared after each limit.
                        objAlertDetails.SaveAlert(objAlertStructnew, ref iSavedRecsCnt, ref strError, CompanyId);
                        if (ctr == 0 || !string.IsNullOrEmpty(strError))
                        {
                            strErrorMsg = strError;
                        }
                        arrAlertDetailsStruct.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
        }

        
        /// <summary>
        /// Saves a single alert for one credit limit to its AuthUsers. The approved template
        /// message is used when the definition enables one; otherwise the message is strMessage.
        /// For a transaction, Params is [true, TransactionId, VoucherType, CreditLimitId] and the
        /// purpose is an approval request. Otherwise Params is [false, CreditLimitId] and the
        /// purpose is information. strErrorMsg ends up holding SaveAlert's result, which replaces
        /// anything the template lookup wrote.
        /// </summary>
        private void SendApprovedAlerts(string strMessage, int iDate, CreditApprovalDefinition objApprovalDefinition, int CompanyId, bool IsTransaction,CreditLimit lstCreditLimit, int VoucherType, ref string strErrorMsg)
        {
            List<AlertDetailsStruct> arrAlertDetailsStruct = new List<AlertDetailsStruct>();
            AlertDetailsStruct objAlertStruct = null;
            string strMessageApproved = string.Empty;
            Alert objAlertDetails = null;
            try
            {
                if (lstCreditLimit != null)
                {
                    objAlertDetails = new Alert();


                    // objApprovalDefinition must be non-null. Otherwise this line throws and the
                    // catch stores the exception message.
                    if (objApprovalDefinition.Approved && objApprovalDefinition.ApprovedAlert > 0)
                    {
                        strMessageApproved = GetApprovedTemplateMessage(objApprovalDefinition, lstCreditLimit.UserId, CompanyId, lstCreditLimit.AccountId, ref strErrorMsg);
                    }


                    for (int i = 0; i < lstCreditLimit.AuthUsers.Count; i++)
                    {
                        objAlertStruct = new AlertDetailsStruct();
                        objAlertStruct.RecordId = lstCreditLimit.CreditLimitId;
                        objAlertStruct.UserId = lstCreditLimit.AuthUsers[i];
                        objAlertStruct.DateTime = new FDateTime(iDate, CalendarType.Miladi).Value;
                        objAlertStruct.iUserSelectionFlag = 0;
                        arrAlertDetailsStruct.Add(objAlertStruct);
                    }

                    ArrayList objParams = new ArrayList();

                    if (IsTransaction)
                    {
                        objParams.Add(true);

                        if (lstCreditLimit != null)
                        {
                            objParams.Add(lstCreditLimit.TransactionId);
                            objParams.Add(VoucherType);
                            objParams.Add(lstCreditLimit.CreditLimitId);
                        }

                    }
                    else
                    {
                        objParams.Add(false);
                        objParams.Add(lstCreditLimit.CreditLimitId);
                    }

                    AlertStruct objAlertStructnew = new AlertStruct();
                    objAlertStructnew.Message = (strMessageApproved == "") ? strMessage : strMessageApproved;
                    objAlertStructnew.ModuleId = 11;
                    objAlertStructnew.ScreenId = 14;
                    // Only this method switches the purpose on IsTransaction. The rejected alert
                    // below always uses Information.
                    objAlertStructnew.AlertPurpose = IsTransaction ? AlertPurpose.ApprovalRequest : AlertPurpose.Information;
                    objAlertStructnew.Params = objParams;

                    int iSavedRecsCnt = 0;
                    objAlertStructnew.AlertDetails = arrAlertDetailsStruct.ToArray();
                    string strError = string.Empty;
                    objAlertDetails.SaveAlert(objAlertStructnew, ref iSavedRecsCnt, ref strError, CompanyId);
                    strErrorMsg = strError;
                    arrAlertDetailsStruct.Clear();
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
        }
     
        /// <summary>
        /// Mirrors SendApprovedAlerts for a rejection. It uses the rejected template when the
        /// definition enables one and the same Params layout. Its purpose is always Information.
        /// </summary>
        private void SendRejectedAlerts(string strMessage, int iDate, CreditApprovalDefinition objApprovalDefinition, int CompanyId, bool IsTransaction, CreditLimit lstCreditLimit, int VoucherType, ref string strErrorMsg)
        {
            List<AlertDetailsStruct> arrAlertDetailsStruct = new List<AlertDetailsStruct>();
            AlertDetailsStruct objAlertStruct = null;
            string strMessageRejected = string.Empty;
            Alert objAlertDetails = null;
            try
            {
                if (lstCreditLimit != null)
                {
                    objAlertDetails = new Alert();


                    if (objApprovalDefinition.Rejected && objApprovalDefinition.RejectedAlert > 0)
                    {
                        strMessageRejected = GetRejectedTemplateMessage(objApprovalDefinition, lstCreditLimit.UserId, CompanyId, lstCreditLimit.AccountId, ref strErrorMsg);
                    }


                    for (int i = 0; i < lstCreditLimit.AuthUsers.Count; i++)
                    {
                        objAlertStruct = new AlertDetailsStruct();
                        objAlertStruct.RecordId = lstCreditLimit.CreditLimitId;
                        objAlertStruct.UserId = lstCreditLimit.AuthUsers[i];
                        objAlertStruct.DateTime = new FDateTime(iDate, CalendarType.Miladi).Value;
                        objAlertStruct.iUserSelectionFlag = 0;
                        arrAlertDetailsStruct.Add(objAlertStruct);
                    }

                    ArrayList objParams = new ArrayList();

                    if (IsTransaction)
                    {
                        objParams.Add(true);

                        if (lstCreditLimit != null)
                        {
                            objParams.Add(lstCreditLimit.TransactionId);
                            objParams.Add(VoucherType);
                            objParams.Add(lstCreditLimit.CreditLimitId);
                        }

                    }
                    else
                    {
                        objParams.Add(false);
                        objParams.Add(lstCreditLimit.CreditLimitId);
                    }

                    AlertStruct objAlertStructnew = new AlertStruct();
                    // An empty template result, whether the template was disabled or returned
                    // nothing, falls back to the caller's strMessage.
                    objAlertStructnew.Message = (strMessageRejected == "") ? strMessage : strMessageRejected;
                    objAlertStructnew.ModuleId = 11;
                    objAlertStructnew.ScreenId = 14;
                    objAlertStructnew.AlertPurpose = AlertPurpose.Information;
                    objAlertStructnew.Params = objParams;

                    int iSavedRecsCnt = 0;
                    objAlertStructnew.AlertDetails = arrAlertDetailsStruct.ToArray();
                    string strError = string.Empty;
                    objAlertDetails.SaveAlert(objAlertStructnew, ref iSavedRecsCnt, ref strError, CompanyId);
                    strErrorMsg = strError;
                    arrAlertDetailsStruct.Clear();
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
        }


        /// <summary>
        /// Builds the received-alert text. It fetches the template's header fields for the record
        /// and user, then fills the template with them. The second GetTemplateFields argument is 50
        /// or 1 depending on the m_bSubLedger field. If the definition has no received alert, an
        /// empty string is returned, and callers treat that as "use the default text". The
        /// parameter order here is (UserId, RecordId, CompanyId), unlike the approved and rejected
        /// helpers.
        /// </summary>
        private string GetReceivedTemplateMessage(CreditApprovalDefinition objApprovalDefinition, int UserId,int RecordId,int CompanyId, ref string strError)
        {
            string strMessageReceived = string.Empty;
            if (objApprovalDefinition.Recieved && objApprovalDefinition.ReceivedAlert > 0)
            {
                MasterCustomization objCustomization = new MasterCustomization();
                HeaderGroup[] objHeaderFields = objCustomization.GetTemplateFields(objApprovalDefinition.ReceivedAlert, (m_bSubLedger == true ? 50 : 1), RecordId, UserId, CompanyId, ref strError);
                strMessageReceived = objCustomization.GetTemplateMessage(objApprovalDefinition.ReceivedAlert, objHeaderFields, UserId, CompanyId, ref strError);

            }
            return strMessageReceived;
        }

        /// <summary>
        /// Same steps as GetReceivedTemplateMessage, using the approved-alert template. The
        /// parameters come in the order (UserId, CompanyId, RecordId), so callers must pass the
        /// account id last.
        /// </summary>
        private string GetApprovedTemplateMessage(CreditApprovalDefinition objApprovalDefinition, int UserId, int CompanyId, int RecordId, ref string strError)
        {
            string strMessageApproved = string.Empty;
            if (objApprovalDefinition.Approved && objApprovalDefinition.ApprovedAlert > 0)
            {
                MasterCustomization objCustomization = new MasterCustomization();
                HeaderGroup[] objHeaderFields = objCustomization.GetTemplateFields(objApprovalDefinition.ApprovedAlert, m_bSubLedger == true ? 50 : 1, RecordId, UserId, CompanyId, ref strError);
                strMessageApproved = objCustomization.GetTemplateMessage(objApprovalDefinition.ApprovedAlert, objHeaderFields, UserId, CompanyId, ref strError);

            }
            return strMessageApproved;
        }

        /// <summary>
        /// Same steps again with the rejected-alert template, and the same (UserId, CompanyId,
        /// RecordId) order as the approved helper.
        /// </summary>
        private string GetRejectedTemplateMessage(CreditApprovalDefinition objApprovalDefinition, int UserId, int CompanyId, int RecordId, ref string strError)
        {
            string strMessageRejected = string.Empty;
            if (objApprovalDefinition.Rejected && objApprovalDefinition.RejectedAlert > 0)
            {
                MasterCustomization objCustomization = new MasterCustomization();
                HeaderGroup[] objHeaderFields = objCustomization.GetTemplateFields(objApprovalDefinition.RejectedAlert, m_bSubLedger == true ? 50 : 1, RecordId, UserId, CompanyId, ref strError);
                strMessageRejected = objCustomization.GetTemplateMessage(objApprovalDefinition.RejectedAlert, objHeaderFields, UserId, CompanyId, ref strError);

            }
            return strMessageRejected;
        }
        
        /// <summary>
        /// Emails the definition's RestrictedUsers using its received email template. It loads the
        /// company's mail settings, then reads each user's address from mSec_Users, and sends only
        /// to users whose address is not blank. Failures from the settings, the query or the send
        /// end up in strErrorMsg.
        /// </summary>
        private void CreditLimitEmailAlerts(CreditApprovalDefinition Authdetails,int UserId,int YearId,int iCompanyId, ref string strErrorMsg)
        {
            
            try
            {
                SMTPSettings stSettings = new Focus.TranSettings.BL.Preference().LoadMailSettings(iCompanyId);
                // A missing objDB is created for the company and kept in the class field, so later
                // calls on this instance reuse it.
                if (objDB == null)
                {
                    objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
               
                List<IdNamePair> lstUserList = new List<IdNamePair>();
                // The ids are joined into an IN list. For example, RestrictedUsers 3 and 8 give
                // "in (3,8)". An empty collection gives "in ()", which SQL Server rejects, and the
                // catch stores that message.
                string strQuery = string.Format("select isnull(sEmail, '') sEmail, iUserId from mSec_Users where iUserId in ({0})", string.Join(",", Authdetails.RestrictedUsers.ToList()));
                IDataReader objReader = objDB.ExecuteReader(CommandType.Text, strQuery);
                while (objReader.Read())
                {
                    IdNamePair objIdNamePair = new IdNamePair();
                    objIdNamePair.ID = Convert.ToInt32(objReader["iUserId"]);
                    objIdNamePair.Name = Convert.ToString(objReader["sEmail"]);
                    lstUserList.Add(objIdNamePair);
                }
                objReader.Close();
              
                // isnull in the query turns missing addresses into empty strings, and this filter
                // then drops them. When no address remains, no email is sent.
                lstUserList = lstUserList.Where(s => s.Name != null && s.Name.Length > 0).ToList();
                if (lstUserList?.Count > 0)
                {
                    SendEmailOfSpecificTemplete(Authdetails.ReceivedEmailTemplateId, UserId, lstUserList, stSettings, iCompanyId, ref strErrorMsg);
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// Generates the email body from the template and sends it to every address in lstUserList.
        /// The message is built from a single header group of six named fields, each holding the
        /// literal "xxxxx", not from the record's own data. There is no try block, so exceptions go
        /// to the caller.
        /// </summary>
        private void SendEmailOfSpecificTemplete(int iTemplateId, int iUserId, List<IdNamePair> lstUserList, SMTPSettings objMailSettings, int iCompanyId,ref string strError)
        {
            MasterCustomization objCustomization = new MasterCustomization();
            HeaderGroup[] objHeaderFields = objCustomization.GetTemplateFields(iTemplateId, 1, 0, iUserId, iCompanyId, ref strError);
            HeaderGroup objHegroup = new HeaderGroup();
            List<TemplateFields> objTemplateList = new List<TemplateFields>();
            objTemplateList.Add(new TemplateFields { Name = "Customer Name", Values = new object[] { "xxxxx" } });
            objTemplateList.Add(new TemplateFields { Name = "Address", Values = new object[] { "xxxxx" } });
            objTemplateList.Add(new TemplateFields { Name = "Company Code", Values = new object[] { "xxxxx" } });
            objTemplateList.Add(new TemplateFields { Name = "Login Name", Values = new object[] { "xxxxx" } });
            objTemplateList.Add(new TemplateFields { Name = "Department", Values = new object[] { "xxxxx" } });
            objTemplateList.Add(new TemplateFields { Name = "Permanent Credit Limit", Values = new object[] { "xxxxx" } });
            objHegroup.Fields = objTemplateList.ToArray();
            // This replaces the fields returned by GetTemplateFields, so GenerateTemplate sees
            // only the fixed group. GetTemplateFields can still set strError.
            objHeaderFields = new List<HeaderGroup> { objHegroup }.ToArray();
            string strMessage = new Focus.Common.BL.Utilities().GenerateTemplate(iTemplateId, objHeaderFields, iCompanyId);
            SendEmail(objMailSettings, strMessage, lstUserList);
        }
        #endregion
    }
}
