/*
 * Saves credit limit requests for an account into mCore_DefineCreditLimitByFATag together with
 * their authorizing users, then sends approval alerts, all inside one database transaction.
 * SaveCreditLimitRequest reads two ARAP preferences and asks CheckNoofAuthFlows how many
 * authorization flows exist. It then either runs the whole list through a single flow, or looks up
 * the flows of each entry and saves that entry once per flow. Entries carrying a TransactionId go
 * to SaveTransactionDetailsNew, which replaces rows by transaction; the rest go to
 * SaveManageCreditLimitReqDetailsNew, which replaces rows by their own id. Both savers write the
 * new identity back into CreditLimitId, and the caller relies on this when it restores ids between
 * flows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Focus.CreditManagement.DataStructs;
using System.Xml.Serialization;
using System.ServiceModel;
using Focus.Transactions.BL;
using Focus.Masters.BL;
using Focus.TranSettings.BL;
namespace Focus.CreditManagement.BL
{
    public partial class ManageCredit : Focus.CreditManagement.BL.IManageCredit
    {
        /// <summary>
        /// Returns true only after a commit. On false, strErrorMsg holds the reason, with any notes
        /// gathered for dropped entries put in front of it. A true result may still carry notes in
        /// strErrorMsg for entries that had no authorization level. The transaction begins only
        /// once a positive AccountId and a non-empty list are seen.
        /// </summary>
        public bool SaveCreditLimitRequest(int companyid, int AccountId, List<CreditLimit> lstCreditLimit, ref string strErrorMsg)
        {
            // objDB is an instance field, so the database chosen here for companyid is also what
            // the helper calls below receive by ref.
            objDB = DatabaseWrapper.GetDatabase(companyid);
            DbConnection objCon = null;
            DbTransaction objTrans = null;
            string strQuery = string.Empty;

            // Decides the save route: true when any entry carries a positive TransactionId.
            bool IsCreditRequest = false;
            int FlowIdCount = 0;
            // Stays an empty list unless the many-flow branch assigns it; the final message at the
            // end of the try block tests it.
            List<int> lstFlowIds = new List<int>();
            string strStatus = string.Empty;
            // Collects per-entry notes, such as missing levels or missing flows, that end up in
            // strErrorMsg on the way out.
            StringBuilder sb = new StringBuilder();

            // YearId selects the per-year preference table, so a YearId of 3 reads
            // cCore_PreferenceVal_3.
            int YearId = FConvert.GetYearId(companyid);

            List<Int32> lstAuthUsers = new List<Int32>();



            List<IdNamePair> lstUserIds = null;

            // The connection is opened before the try, so an exception from Open escapes the
            // method, while any later exception still reaches the finally block that closes it.
            objCon = objDB.CreateConnection();
            objCon.Open();

            try
            {
                // A non-positive AccountId skips all work and returns "No Account Found" without
                // starting a transaction.
                if (AccountId > 0 )
                {
                    string strQuery1 = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", YearId, Convert.ToInt32(PreferenceCategories.ARAP), Convert.ToInt32(ARAP.UseAccountCreditLimits));
                    // Convert.ToBoolean turns a null scalar, which is what a missing preference
                    // row gives, into false, so a missing preference means the option is off.
                    bool UseAccountCreditLimit = Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, strQuery1));



                    strQuery1 = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", YearId, Convert.ToInt32(PreferenceCategories.ARAP), Convert.ToInt32(ARAP.UseFATagsForCreditLimits));
                    // Both preference flags are only handed on to the user and flow lookups below.
                    bool UseFaTag = Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, strQuery1));

                    // A null or empty list skips straight to the final message and returns false.
                    if (lstCreditLimit != null && lstCreditLimit.Count > 0)
                    {
                        if (lstCreditLimit != null && lstCreditLimit.Count > 0)
                        {
                            // One positive TransactionId is enough to treat the whole batch as a
                            // transaction request.
                            if ((from p in lstCreditLimit where p.TransactionId > 0 select p.TransactionId).Count() > 0)
                                IsCreditRequest = true;
                        }



                        strQuery = "";
                        // Every save below goes through this transaction; the commit or rollback
                        // decision comes only after alerts are sent.
                        objTrans = objCon.BeginTransaction();

                        StringBuilder sbMessage = new StringBuilder();


                        FConvert.LogFile("CreditLimitAuth.txt", "Transaction method called");


                        if (IsCreditRequest == true)
                        {
                            if (lstCreditLimit != null && lstCreditLimit.Count > 0)
                            {
                                if (AccountId > 0)
                                {
                                    // The name comes from the strSubLedgerAccount table when that
                                    // field is non-empty, else from mCore_Account, skipping rows
                                    // with iStatus 5. Only the first entry receives it, and an
                                    // unmatched id gives an empty string through Convert.ToString.
                                    strQuery = string.Format("select sName from {0} where iStatus<>5 and iMasterId={1}", strSubLedgerAccount == "" ? "mCore_Account" : strSubLedgerAccount, AccountId);
                                    lstCreditLimit[0].CustomerName = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strQuery));
                                }
                            }

                            FConvert.LogFile("CreditLimitAuth.txt", "Customer name retrieval");
                        }




                        // CheckNoofAuthFlows returns the lone flow id when exactly one flow
                        // exists, 0 when several exist, and -1 when none exist. Any nonzero value,
                        // -1 included, takes the single-flow branch; 0 takes the per-entry branch.
                        FlowIdCount = CheckNoofAuthFlows(ref objDB, ref strErrorMsg);

                        if (FlowIdCount != 0)
                        {
                            if (IsCreditRequest == false)
                            {
                                // For non-transaction requests the level is cleared, so an entry
                                // keeps a level only if the lookup below supplies one. The flow id
                                // is overwritten right after anyway.
                                lstCreditLimit.ForEach(x => x.CreditLimitAuthFlowId = 0);
                                lstCreditLimit.ForEach(x => x.AuthLevelId = 0);
                            }


                            //Single Mapping ,Number of Flows=1
                            FConvert.LogFile("CreditLimitAuth.txt", "REtrieving transaction object-TransactionId-->" + lstCreditLimit[0].TransactionId.ToString());

                            // Every entry is tied to the one flow id returned above.
                            lstCreditLimit.ForEach(x => x.CreditLimitAuthFlowId = FlowIdCount);

                            // The list is passed by ref and read again afterwards for AuthLevelId
                            // and AuthUsers. The returned pairs are the alert recipients used
                            // further down.
                            lstUserIds = GetCreditLimitUsersForAlert(ref objTrans, companyid, ref lstCreditLimit, AccountId, 0, UseAccountCreditLimit, UseFaTag, ref strErrorMsg);
                            
                            FConvert.LogFile("CreditLimitAuth.txt", "AUth flow process --starts");

                            if (lstCreditLimit != null && lstCreditLimit.Count > 0)
                            {
                                FConvert.LogFile("CreditLimitAuth.txt", "After AUth flow process --starts");

                                for (int i = 0; i < lstCreditLimit.Count; i++)
                                {
                                    // Entries with neither a level nor a user list get a note. The
                                    // log receives the whole accumulated text each time.
                                    if (lstCreditLimit[i].AuthLevelId == 0 && lstCreditLimit[i].AuthUsers == null)
                                    {
                                        sb.Append("No Auth Level found for Credit Limit " + lstCreditLimit[i].UserCreditLimit + " and credit days " + lstCreditLimit[i].UserCreditDays);
                                        sb.AppendLine();

                                        FConvert.LogFile("CreditLimitAuth.txt", sb.ToString());
                                    }

                                   

                                }


                                // Only entries with a level, at least one user and a flow id are
                                // saved; the others are dropped here and reported only through sb.
                                // Because lstCreditLimit is reassigned, every check after this
                                // point sees the filtered list.
                                lstCreditLimit = lstCreditLimit.Where(p => p.AuthLevelId != 0 && p.AuthUsers != null && p.AuthUsers.Count > 0 && p.CreditLimitAuthFlowId != 0).ToList();

                                if (lstCreditLimit != null && lstCreditLimit.Count > 0)
                                {

                                    bool IsSaved = false;

                                    // Transaction requests replace every row of their
                                    // transactions; other requests replace rows by their own
                                    // CreditLimitId.
                                    if (IsCreditRequest == true)
                                    {
                                        IsSaved = SaveTransactionDetailsNew(ref objDB, ref objTrans, YearId, ref lstCreditLimit, AccountId, 0, ref strErrorMsg);
                                    }
                                    else
                                    {
                                        IsSaved = SaveManageCreditLimitReqDetailsNew(ref objDB, ref objTrans, YearId, ref lstCreditLimit, AccountId, 0, ref strErrorMsg);
                                    }


                                    // Success needs both a true save and an empty message, because
                                    // earlier helper calls write into the same strErrorMsg.
                                    if (IsSaved == true && strErrorMsg.Length == 0)
                                    {

                                        // Today's Gregorian date as an integer, passed to the
                                        // alert sender.
                                        int TodayDate = new FDateTime().LongToInt(new FDateTime(DateTime.Now, CalendarType.Gregorian).Value);

                                      


                                        // Alerts go out after the rows are written but before the
                                        // commit, so an alert failure rolls the saved rows back.
                                        SendAlertsOneNew("Credit Approval", TodayDate, lstUserIds, AccountId, companyid, IsCreditRequest, lstCreditLimit, ref strErrorMsg);
                                        

                                        if (strErrorMsg.Length == 0)
                                        {
                                            if (objTrans != null)
                                                objTrans.Commit();

                                            // On success, strErrorMsg is replaced by the notes for
                                            // dropped entries, or by an empty string when there
                                            // are none.
                                            strErrorMsg = sb.ToString().Length > 0 ? sb.ToString() : "";
                                            FConvert.LogFile("CreditLimitAuth.txt", strErrorMsg.ToString());

                                            return true;
                                        }
                                        else
                                        {
                                            if (objTrans != null)
                                            {
                                                objTrans.Rollback();
                                                // The notes come first, separated from the failure
                                                // text by a space.
                                                strErrorMsg = sb + " " + strErrorMsg;

                                            }

                                            return false;

                                        }

                                    }
                                    else if (IsSaved == false && strErrorMsg.Length > 0)
                                    {
                                        // A save that failed with a message rolls everything back.
                                        if (objTrans != null)
                                        {
                                            objTrans.Rollback();
                                            strErrorMsg = sb + " " + strErrorMsg;
                                            return false;
                                        }

                                    }
                                    else if (strErrorMsg.Length > 0)
                                    {
                                        // Reached when the save returned true but strErrorMsg is
                                        // not empty, for example when an earlier helper left a
                                        // message; this is also rolled back. A false save with an
                                        // empty message matches none of the three branches and
                                        // falls through to the message below.
                                        if (objTrans != null)
                                        {
                                            objTrans.Rollback();
                                            strErrorMsg = sb + " " + strErrorMsg;
                                            return false;
                                        }
                                    }
                                }

                                // Chosen from the list as filtered above. An entry with a level
                                // but an empty user list gives the users message; otherwise the
                                // levels message is used. Control then continues to the final
                                // message at the end of the try block.
                                strErrorMsg = (lstCreditLimit.Where(p => p.AuthLevelId > 0 && p.AuthUsers != null && p.AuthUsers.Count == 0).Count() > 0) ? "No Users found in the flow " : "No Levels with in the flow Found";

                            }
                            else
                                strErrorMsg = "No Flow or Level Found";

                        }
                        else
                        {

                            // Same reset as in the single-flow branch; here the flow id is then
                            // set per entry and flow.
                            if (IsCreditRequest == false)
                            {
                                lstCreditLimit.ForEach(x => x.CreditLimitAuthFlowId = 0);
                                lstCreditLimit.ForEach(x => x.AuthLevelId = 0);
                            }
                            //Many Mapping ,Number of Flow>1
                            for (int i = 0; i < lstCreditLimit.Count; i++)
                            {
                                // Each entry gets its own list of matching flows and is then saved
                                // once per flow.
                                lstFlowIds = GetFlowIds(ref objDB, YearId, lstCreditLimit[i], AccountId, 0, UseAccountCreditLimit, UseFaTag, ref strErrorMsg);

                                if (lstFlowIds != null && lstFlowIds.Count > 0)
                                {
                                    // The savers write the new identity into CreditLimitId.
                                    // Because the entry is assigned through the list indexer,
                                    // CreditLimit is a reference type, and the one-item list below
                                    // holds this same object. Restoring the id before each flow
                                    // makes every pass start from the id passed in. For flows [7,
                                    // 9] on the non-transaction route, which deletes by
                                    // CreditLimitId, the second pass therefore does not delete the
                                    // row just written for flow 7.
                                    var OriginalCreditLimitId = lstCreditLimit[i].CreditLimitId;
                                    for (int j = 0; j < lstFlowIds.Count; j++)
                                    {

                                        lstCreditLimit[i].CreditLimitAuthFlowId = lstFlowIds[j];
                                        lstCreditLimit[i].CreditLimitId = OriginalCreditLimitId;

                                        // Flow ids of zero or below are skipped without a note.
                                        if (lstCreditLimit[i].CreditLimitAuthFlowId > 0)
                                        {
                                            // A one-item list lets the list-based helpers handle a
                                            // single entry and flow.
                                            List<CreditLimit> lstSmallCreditLimit = new List<CreditLimit>();

                                            lstSmallCreditLimit.Add(lstCreditLimit[i]);

                                            lstUserIds = GetCreditLimitUsersForAlert(ref objTrans, companyid, ref lstSmallCreditLimit, AccountId, 0, UseAccountCreditLimit, UseFaTag, ref strErrorMsg);

                                            if (lstSmallCreditLimit != null && lstSmallCreditLimit.Count > 0)
                                            {
                                                for (int k = 0; k < lstSmallCreditLimit.Count; k++)
                                                {
                                                    if (lstSmallCreditLimit[k].AuthLevelId == 0 && lstSmallCreditLimit[k].AuthUsers == null)
                                                    {
                                                        // When the user lookup left a message, that message
                                                        // is recorded in place of the generic note; the ?.
                                                        // also covers a null message.
                                                        if (strErrorMsg?.Length > 0)
                                                        {
                                                            sb.Append(strErrorMsg);
                                                        }
                                                        else
                                                        {
                                                            sb.Append(" No Auth Level found for Credit Limit " + lstSmallCreditLimit[k].UserCreditLimit + " and credit days " + lstSmallCreditLimit[k].UserCreditDays);
                                                        }
                                                        
                                                        sb.AppendLine();
                                                    }


                                                }

                                                // Same filter as in the single-flow branch, applied
                                                // to this entry and flow.
                                                lstSmallCreditLimit = lstSmallCreditLimit.Where(p => p.AuthLevelId != 0 && p.AuthUsers != null && p.AuthUsers.Count > 0 && p.CreditLimitAuthFlowId != 0).ToList();

                                                if (lstSmallCreditLimit != null && lstSmallCreditLimit.Count > 0)
                                                {

                                                    bool IsSaved = false;

                                                    if (IsCreditRequest == true)
                                                    {

                                                        IsSaved = SaveTransactionDetailsNew(ref objDB, ref objTrans, YearId, ref lstSmallCreditLimit, AccountId, 0, ref strErrorMsg);
                                                    }
                                                    else
                                                    {

                                                        IsSaved = SaveManageCreditLimitReqDetailsNew(ref objDB, ref objTrans, YearId, ref lstSmallCreditLimit, AccountId, 0, ref strErrorMsg);
                                                    }


                                                    if (IsSaved == true && strErrorMsg.Length == 0)
                                                    {

                                                        int TodayDate = new FDateTime().LongToInt(new FDateTime(DateTime.Now, CalendarType.Gregorian).Value);

                                                      
                                                        // Alerts are sent per entry and flow, to the
                                                        // recipients returned for this one-item list.
                                                        SendAlertsOneNew("Credit Approval", TodayDate, lstUserIds, AccountId, companyid, IsCreditRequest, lstSmallCreditLimit, ref strErrorMsg);

                                                        if (strErrorMsg.Length == 0)
                                                        {
                                                            if (objTrans != null)
                                                            {
                                                                // The commit waits for the last flow of the last
                                                                // entry, so every earlier entry and flow stays
                                                                // inside the same transaction until then. For two
                                                                // entries where the second has flows [7, 9], the
                                                                // commit happens at i = 1, j = 1.
                                                                if (lstCreditLimit.Count == i + 1 && lstFlowIds.Count == j + 1)
                                                                {
                                                                    objTrans.Commit();
                                                                }
                                                            }
                                                            // After each successful pass, strErrorMsg holds the
                                                            // notes gathered so far, or an empty string.
                                                            strErrorMsg = sb.ToString().Length > 0 ? sb.ToString() : "";
                                                            if (lstCreditLimit.Count == i + 1 && lstFlowIds.Count == j + 1)
                                                            {
                                                                return true;
                                                            }

                                                        }
                                                        else
                                                        {
                                                            if (objTrans != null)
                                                            {
                                                                strErrorMsg = sb + " " + strErrorMsg;

                                                                // A failure before the last entry is neither rolled
                                                                // back nor returned: its message is kept and the
                                                                // loop goes on. Only a failure while handling the
                                                                // last entry rolls back and returns false.
                                                                if (lstCreditLimit.Count == i + 1)
                                                                {
                                                                    objTrans.Rollback();
                                                                }

                                                            }
                                                            if (lstCreditLimit.Count == i + 1)
                                                            {
                                                                return false;
                                                            }
                                                        }

                                                    }
                                                    else if (IsSaved == false && strErrorMsg.Length > 0)
                                                    {
                                                        if (objTrans != null)
                                                        {

                                                            // As above, only a failure on the last entry rolls
                                                            // back and returns.
                                                            if (lstCreditLimit.Count == i + 1)
                                                            {
                                                                objTrans.Rollback();
                                                            }

                                                            strErrorMsg = sb + " " + strErrorMsg;
                                                            if (lstCreditLimit.Count == i + 1)
                                                            {
                                                                return false;
                                                            }
                                                        }
                                                    }
                                                    else if (strErrorMsg.Length > 0)
                                                    {
                                                        if (objTrans != null)
                                                        {

                                                            if (lstCreditLimit.Count == i + 1)
                                                            {
                                                                objTrans.Rollback();

                                                            }
                                                            strErrorMsg = sb + " " + strErrorMsg;

                                                            if (lstCreditLimit.Count == i + 1)
                                                            {
                                                                return false;
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                    strErrorMsg = (lstCreditLimit.Where(p => p.AuthLevelId > 0 && p.AuthUsers != null && p.AuthUsers.Count == 0).Count() > 0) ? "No Users found in the flow " : "No Levels with in the flow Found";

                                            }





                                        }


                                    }
                                }
                                else
                                {

                                    // An entry with no matching flow is only noted, and the loop
                                    // moves on to the next entry.
                                    sb.Append("No flow Found for this Credit Limit " + lstCreditLimit[i].UserCreditLimit + " and credit days " + lstCreditLimit[i].UserCreditDays);
                                    sb.AppendLine();
                                }

                            }


                        }


                    }

                    // Every path that has not returned ends here. When lstFlowIds is an empty
                    // list, the notes follow the message after a space; this is always the case
                    // after the single-flow branch, which never assigns it. When lstFlowIds is
                    // null or holds flows, the notes and "-->Check the Mapping/Authorization" are
                    // appended.
                    strErrorMsg = ((lstFlowIds != null && lstFlowIds.Count == 0) ? (strErrorMsg + " " + sb.ToString()) : (strErrorMsg + sb.ToString() + "-->" + "Check the Mapping/Authorization"));
                    return false;
                    


                }
                else
                {
                    strErrorMsg = "No Account Found";
                    return false;
                }

            }
            catch (Exception ex)
            {
                // objTrans is still null when the exception comes before BeginTransaction, such as
                // from the preference queries, so there is nothing to roll back.
                if (objTrans != null)
                    objTrans.Rollback();

                // The exception text replaces any notes gathered so far.
                strErrorMsg = ex.Message;
                return false;
            }
            finally
            {
                // Closes the connection whether the method returned, failed or threw.
                if (objCon.State != ConnectionState.Closed)
                {
                    objCon.Close();
                }
            }

        }

        /// <summary>
        /// The count runs outside the caller's transaction with a readuncommitted hint, so it reads
        /// without waiting on locks held by other writers. Example: one row with id 12 returns 12,
        /// three rows return 0, and no rows return -1.
        /// </summary>
        public int CheckNoofAuthFlows(ref Database objDB, ref string strErrorMessage)
        {


            string strQueryone = string.Empty;

            strQueryone = @"declare @Count int 
                                select @Count=count(iCrLmtAuthId) from mCore_CreditLimitAuth with (readuncommitted)
                                if @Count=1
                                begin
                                select iCrLmtAuthId from mCore_CreditLimitAuth with (readuncommitted)
                                end
                                else if  @Count>0
                                begin
                                select 0
                                end
								else if @Count=0 or @Count is null
								begin
								select -1
								end";


            return Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQueryone));
        }

        /// <summary>
        /// Replaces the rows of every TransactionId in the list: stale alerts go first, then the
        /// rows, then one insert per entry whose identity is written back to CreditLimitId. Unlike
        /// SaveTransactionDetailsNew, it stores no flow, level or users, and it writes 1 as credit
        /// days. Any exception is caught and returned as false with its message, which leaves
        /// rollback to the caller.
        /// </summary>
        private bool SaveTransactionDetails(ref Database objDB, ref DbTransaction objTrans, int YearId, ref List<CreditLimit> lstCreditLimit, int AccountId, int TreeId, ref string strErrorMessage)
        {
            string strQuery = string.Empty;
            List<Int32> lstAlertIds = new List<int>();

            try
            {
                // Only alerts whose detail status is 0 or 4 are collected; alerts with other
                // statuses stay. The transaction ids are joined into an IN clause, so ids 5 and 8
                // give "in (5,8)".
                strQuery = string.Format(@"select distinct A.iAlertId from mCore_AlertDetails AD
                                    join mCore_Alert A on A.iAlertId = AD.iAlertId
                                    join mCore_DefineCreditLimitByFATag L on L.iId = AD.iRecordId
                                    where L.iTransactionId in  ({0}) and(AD.iStatus = 0 or AD.iStatus = 4)", string.Join(",", lstCreditLimit.Select(p => p.TransactionId).ToArray()));

                IDataReader dr = objDB.ExecuteReader(objTrans, CommandType.Text, strQuery);

                while (dr.Read())
                {
                    lstAlertIds.Add(Convert.ToInt32(dr["iAlertId"]));
                }

                // The reader is closed before the next command runs on the same transaction's
                // connection, which cannot run another command while a reader is open on it.
                dr.Close();

                if (lstAlertIds.Count > 0)
                {
                    // Alert details are deleted before their alerts, so no detail row is left
                    // pointing to a removed alert; the same id list feeds both statements.
                    strQuery = string.Format(@"delete from mCore_AlertDetails where iAlertId in ({0}) 
                                          delete from mCore_Alert where iAlertId in ({1})", string.Join(",", lstAlertIds), string.Join(",", lstAlertIds));

                    objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);
                }

                strQuery = string.Format("delete from mCore_DefineCreditLimitByFATag where iTransactionId in ({0})", string.Join(",", lstCreditLimit.Select(p => p.TransactionId).ToArray()));

                objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);

                for (int i = 0; i < lstCreditLimit.Count; i++)
                {
                    // InvariantCulture keeps the decimal point as '.', so a limit of 1500.5 is
                    // written as 1500.5 rather than 1500,5, which would split the VALUES list.
                    // SELECT SCOPE_IDENTITY() in the same batch returns the id of this insert.
                    strQuery = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"INSERT INTO mCore_DefineCreditLimitByFATag
                                           (iAccountId,WefDate,WetDate,iFATagId,dUserCreditLimit,iUserCreditDays,iApprovalStatus,iTransactionId)
                                 VALUES( {0},{1},{2},{3},{4},{5},{6},{7})
                                SELECT  SCOPE_IDENTITY()", AccountId, lstCreditLimit[i].FromDate, lstCreditLimit[i].ToDate, lstCreditLimit[i].FATagId,
                          lstCreditLimit[i].UserCreditLimit, 1, Convert.ToInt16(lstCreditLimit[i].Status), lstCreditLimit[i].TransactionId);

                    // The new identity replaces CreditLimitId, so the caller sees the id of the
                    // saved row.
                    int NewId = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, strQuery));

                    lstCreditLimit[i].CreditLimitId = NewId;
                }



                return true;
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The version the request flow calls. It keeps the replace-by-transaction order of
        /// SaveTransactionDetails, also deletes and re-inserts the authorizing users, and stores
        /// the flow and level on each row. The caller passes only lists already filtered to
        /// non-empty, which matters because an empty list would produce an empty IN clause.
        /// </summary>
        private bool SaveTransactionDetailsNew(ref Database objDB, ref DbTransaction objTrans, int YearId, ref List<CreditLimit> lstCreditLimit, int AccountId, int TreeId, ref string strErrorMessage)
        {

            FConvert.LogFile("CreditLimitAuth.txt", "Transaction data saving for credit limit starts-");

            string strQuery = string.Empty;
            List<Int32> lstAlertIds = new List<int>();

            try
            {
                //alert Remove
                strQuery = string.Format(@"select distinct A.iAlertId from mCore_AlertDetails AD
                                    join mCore_Alert A on A.iAlertId = AD.iAlertId
                                    join mCore_DefineCreditLimitByFATag L on L.iId = AD.iRecordId
                                    where L.iTransactionId in  ({0}) and(AD.iStatus = 0 or AD.iStatus = 4)", string.Join(",", lstCreditLimit.Select(p => p.TransactionId).ToArray()));

                IDataReader dr = objDB.ExecuteReader(objTrans, CommandType.Text, strQuery);
                while (dr.Read())
                {
                    lstAlertIds.Add(Convert.ToInt32(dr["iAlertId"]));
                }
                dr.Close();
                if (lstAlertIds.Count > 0)
                {
                    strQuery = string.Format(@"delete from mCore_AlertDetails where iAlertId in ({0}) 
                                  delete from mCore_Alert where iAlertId in ({1})", string.Join(",", lstAlertIds), string.Join(",", lstAlertIds));
                    objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);
                }

                //delete the users
                strQuery = string.Format(@"delete U from tCore_CreditLimitAuthUsers  U
                              join mCore_DefineCreditLimitByFATag T on T.iId=U.iId
                              where T.iTransactionId in ({0})", string.Join(",", lstCreditLimit.Select(p => p.TransactionId).ToArray()));

                // Users are deleted through a join on the credit limit rows, so this must run
                // before those rows are deleted below; otherwise the join would find nothing and
                // the user rows would remain.
                objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);


                strQuery = string.Format("delete from mCore_DefineCreditLimitByFATag where iTransactionId in ({0})", string.Join(",", lstCreditLimit.Select(p => p.TransactionId).ToArray()));

                objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);
                for (int i = 0; i < lstCreditLimit.Count; i++)
                {


                    // Alongside the row, the flow id and level chosen upstream are stored in
                    // iCrLmtAuthId and iCrLmtAuthLevel, and credit days is written as 1.
                    strQuery = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"INSERT INTO mCore_DefineCreditLimitByFATag
                                           (iAccountId,WefDate,WetDate,iFATagId,dUserCreditLimit,iUserCreditDays,iApprovalStatus,iTransactionId,iCrLmtAuthId,iCrLmtAuthLevel)
                                 VALUES( {0},{1},{2},{3},{4},{5},{6},{7},{8},{9})
                                SELECT  SCOPE_IDENTITY()", AccountId, lstCreditLimit[i].FromDate, lstCreditLimit[i].FromDate, lstCreditLimit[i].FATagId,
                          lstCreditLimit[i].UserCreditLimit, 1, Convert.ToInt16(lstCreditLimit[i].Status), lstCreditLimit[i].TransactionId, 
                          lstCreditLimit[i].CreditLimitAuthFlowId, lstCreditLimit[i].AuthLevelId);

                    int NewId = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, strQuery));

                    lstCreditLimit[i].CreditLimitId = NewId;

                    if (lstCreditLimit[i].AuthUsers != null && lstCreditLimit[i].AuthUsers.Count > 0)
                    {
                        
                        // One user row per authorizing user id, each with status 0, date and time
                        // both taken from DateToInt(DateTime.Now), and the SQL empty string '' as
                        // reason.
                        for (int x = 0; x < lstCreditLimit[i].AuthUsers.Count; x++)
                        {
                            if (lstCreditLimit[i].AuthUsers != null && lstCreditLimit[i].AuthUsers.Count > 0)
                            {
                                strQuery = string.Format(@"insert into tCore_CreditLimitAuthUsers (iId,iUserId,iStatus,iAuthDate,iAuthTime,sReason)
                            values ({0},{1},{2},{3}
                                    ,{4},{5})", lstCreditLimit[i].CreditLimitId, lstCreditLimit[i].AuthUsers[x], 0,
                                Date.DateToInt(System.DateTime.Now), Date.DateToInt(System.DateTime.Now), @"''");

                                objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);
                            }


                        }
                    }

                }

                FConvert.LogFile("CreditLimitAuth.txt", "Transaction data saving for credit limit ends-");

                return true;
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Handles requests without a transaction. Each entry that already has a CreditLimitId
        /// first has its open alerts, its users and its row removed. A fresh row is then inserted
        /// with iTransactionId 0, and its users are added again. Exceptions become false plus the
        /// message, and the caller decides on rollback.
        /// </summary>
        private bool SaveManageCreditLimitReqDetailsNew(ref Database objDB, ref DbTransaction objTrans, int YearId, ref List<CreditLimit> lstCreditLimit, int AccountId, int TreeId, ref string strErrorMessage)
        {
            string strQuery = string.Empty;
            List<Int32> lstAlertIds = new List<int>();
            int NewId;

            try
            {
                for (int i = 0; i < lstCreditLimit.Count; i++)
                {

                    // A CreditLimitId of 0 or less is treated as a new entry and only inserted.
                    if (lstCreditLimit[i].CreditLimitId > 0)
                    {

                        // Alerts are matched by module 11, screen 14 and the record id, with
                        // detail status 0 or 4. lstAlertIds is not cleared between entries, so ids
                        // found for earlier entries are sent again; those rows are already gone
                        // and match nothing.
                        strQuery = string.Format(@"select  distinct A.iAlertId from mCore_Alert A with (readuncommitted)
                                                    join mCore_AlertDetails Ad on Ad.iAlertId=A.iAlertId
                                                    where A.iModuleId=11 and A.iScreenId=14 
                                                    and Ad.iRecordId={0} and (Ad.iStatus=0 or Ad.iStatus=4)", lstCreditLimit[i].CreditLimitId);

                        IDataReader dr = objDB.ExecuteReader(objTrans, CommandType.Text, strQuery);
                        while (dr.Read())
                        {
                            lstAlertIds.Add(Convert.ToInt32(dr["iAlertId"]));
                        }

                        dr.Close();

                        if (lstAlertIds.Count > 0)
                        {
                            strQuery = string.Format(@"delete from mCore_AlertDetails where iAlertId in ({0}) 
                                          delete from mCore_Alert where iAlertId in ({1})", string.Join(",", lstAlertIds), string.Join(",", lstAlertIds));

                            objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);
                        }

                        // Users are deleted before the row they belong to. The row delete matches
                        // on the entry's own AccountId rather than the AccountId parameter.
                        strQuery = string.Format(@"delete from tCore_CreditLimitAuthUsers where iId={0}
                                      delete from mCore_DefineCreditLimitByFATag where iId={1} and iAccountId={2} ", lstCreditLimit[i].CreditLimitId,lstCreditLimit[i].CreditLimitId, lstCreditLimit[i].AccountId);

                        objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);
                    }


                    // Unlike the transaction route, UserCreditDays and ToDate come from the entry,
                    // and iTransactionId is 0.
                    strQuery = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"INSERT INTO mCore_DefineCreditLimitByFATag
                                           (iAccountId,WefDate,WetDate,iFATagId,dUserCreditLimit,iUserCreditDays,iApprovalStatus,iTransactionId,iCrLmtAuthId,iCrLmtAuthLevel)
                                 VALUES( {0},{1},{2},{3},{4},{5},{6},{7},{8},{9})
                                  SELECT  SCOPE_IDENTITY()  ", AccountId, lstCreditLimit[i].FromDate, lstCreditLimit[i].ToDate, lstCreditLimit[i].FATagId,
                          lstCreditLimit[i].UserCreditLimit, lstCreditLimit[i].UserCreditDays, Convert.ToInt16(lstCreditLimit[i].Status), 0,
                          lstCreditLimit[i].CreditLimitAuthFlowId, lstCreditLimit[i].AuthLevelId);
                    
                    NewId = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, strQuery));

                    // Overwriting CreditLimitId means a second call with the same object would
                    // delete this new row, which is why SaveCreditLimitRequest restores the id
                    // before each flow.
                    lstCreditLimit[i].CreditLimitId = NewId;

                    if (lstCreditLimit[i].AuthUsers != null && lstCreditLimit[i].AuthUsers.Count > 0)
                    {

                        // Same user rows as in SaveTransactionDetailsNew, tied to the new id.
                        for (int x = 0; x < lstCreditLimit[i].AuthUsers.Count; x++)
                        {
                            if (lstCreditLimit[i].AuthUsers != null && lstCreditLimit[i].AuthUsers.Count > 0)
                            {
                                strQuery = string.Format(@"insert into tCore_CreditLimitAuthUsers (iId,iUserId,iStatus,iAuthDate,iAuthTime,sReason)
                            values ({0},{1},{2},{3}
                                    ,{4},{5})", lstCreditLimit[i].CreditLimitId, lstCreditLimit[i].AuthUsers[x], 0,
                                Date.DateToInt(System.DateTime.Now), Date.DateToInt(System.DateTime.Now), @"''");

                                objDB.ExecuteNonQuery(objTrans, CommandType.Text, strQuery);
                            }


                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
                return false;
            }
        }

    }
}
