/*
 * Runs the credit-management database work for one company: deleting credit-limit definitions with
 * their alert rows, reading approved limits, definition rows and comments, scoring a customer
 * questionnaire, and counting overdue unsettled references. Every public method resolves the
 * company database into the shared objDB field, opens a connection and closes it in a finally
 * block. Deletes run inside one DbTransaction that rolls back on any exception and reports the
 * message through a ref string. GetQuestResult loads question definitions, fills answers from the
 * account's sub-ledger fields and from MasterCustomization variables, then scores each answer with
 * QualifyPointsCondition and picks result remarks from the total.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.ServiceModel;
using System.Timers;
using System.Data.SqlClient;
using System.Data.Common;
using Focus.Common.BL;
using Focus.Transactions.BL;
using Focus.Masters.BL;
using Focus.TranSettings.BL;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.CreditManagement.DataStructs;
using System.Linq;
using Focus.DatabaseFactory;

namespace Focus.CreditManagement.BL
{
    public partial class ManageCredit : IManageCredit
    {
        #region Credit Limit
        /// <summary>
        /// Deletes every listed credit-limit definition with its authorised users and its pending
        /// alerts, all in one transaction, so either all items go or none do. An empty list commits
        /// an empty transaction and returns true. On failure it returns false with the exception
        /// message in strErrorMsg.
        /// </summary>
        public bool DeleteCreditLimitRequest(int companyid, int LogId, ActionSource ActionSrc,
         int AccountId, List<CreditLimit> lstCreditLimit, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(companyid);
            DbTransaction ConfigTransaction = null;
            string strQuery = string.Empty;
            SecurityLog Log = new SecurityLog();
            Log.ModuleId = MenuTypes.CreditManagement;
            Log.ScreenId = Convert.ToInt32(Screens.Credit_limit_Request);
            Log.RecordId = AccountId;
            Log.Source = ActionSrc;
            Log.LogId = LogId;
            Log.ActionType = AuditActionType.Delete;
            Log.ActionId = LogActions.Delete;
            Utilities Obj = new Utilities();
            // The audit log entry is written before the transaction begins, so a rollback below
            // does not undo it.
            int iLogId = Obj.UpdateLog(Log, companyid, 0, m_objCalType);
            System.Data.Common.DbConnection connObj = null;
            try
            {

                connObj = objDB.CreateConnection();
                connObj.Open();

                ConfigTransaction = connObj.BeginTransaction();
                // Every item adds its statements to the same ConfigTransaction, so a failure on a
                // later item also undoes the earlier items' deletes.
                for (int iRow = 0; iRow < lstCreditLimit.Count; iRow++)
                {
                    // Finds alerts in module 11, screen 14 whose detail rows point at this
                    // credit-limit id and have status 0 or 4. DISTINCT keeps an alert with several
                    // matching details from being listed twice.
                    strQuery = string.Format(@"select  distinct A.iAlertId from mCore_Alert A with (readuncommitted)
                                                    join mCore_AlertDetails Ad on Ad.iAlertId=A.iAlertId
                                                    where A.iModuleId=11 and A.iScreenId=14 
                                                    and Ad.iRecordId={0} and (Ad.iStatus=0 or Ad.iStatus=4)", lstCreditLimit[iRow].CreditLimitId);
                    List<int> iAlertIdList = new List<int>();
                    // The reader runs on the transaction and must be closed before the next
                    // command on the same connection can run.
                    System.Data.IDataReader dr = objDB.ExecuteReader(ConfigTransaction, CommandType.Text, strQuery);
                    while (dr.Read())
                    {
                        iAlertIdList.Add(Convert.ToInt32(dr["iAlertId"]));
                    }
                    dr.Close();

                    // The delete runs only when alerts were found, because an empty list would
                    // produce "in ()", which is invalid SQL.
                    if (iAlertIdList.Count > 0)
                    {
                        // Detail rows are removed before their alert headers. For example, alerts
                        // 7 and 9 give "in (7,9)" in both statements.
                        strQuery = string.Format(@"delete from mCore_AlertDetails where iAlertId in ({0}) 
                                                           delete from mCore_Alert where iAlertId in ({1})", string.Join(",", iAlertIdList), string.Join(",", iAlertIdList));
                        objDB.ExecuteNonQuery(ConfigTransaction, CommandType.Text, strQuery);
                    }
                    // The authorised users are matched by the definition id alone. The definition
                    // row also has to match the item's AccountId, so a definition whose iAccountId
                    // differs from the item's AccountId is not deleted.
                    strQuery = string.Format(@"delete from tCore_CreditLimitAuthUsers where iId={0}
                            delete from mCore_DefineCreditLimitByFATag  where iId={1} and iAccountId={2}", lstCreditLimit[iRow].CreditLimitId, lstCreditLimit[iRow].CreditLimitId, lstCreditLimit[iRow].AccountId);
                    objDB.ExecuteNonQuery(ConfigTransaction, CommandType.Text, strQuery);
                }
                ConfigTransaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // The null check covers a failure before BeginTransaction, such as a failed Open.
                if (ConfigTransaction != null) { ConfigTransaction.Rollback(); }
                strErrorMsg = ex.Message;
                return false;
            }
            finally
            {
                if (connObj != null && connObj.State != ConnectionState.Closed)
                    connObj.Close();
            }
        }

        /// <summary>
        /// Deletes the credit-limit definition tied to one transaction, together with its alert and
        /// authorised users. A TransactionId of zero or less deletes nothing and still returns
        /// true.
        /// </summary>
        public bool DeleteTransCreditLimitRequest(int companyid, long TransactionId, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(companyid);
            System.Data.Common.DbConnection connObj = null;
            DbTransaction ConfigTransaction = null;    
            string strQuery = string.Empty;
            try
            {
                connObj = objDB.CreateConnection();
                connObj.Open();

                ConfigTransaction = connObj.BeginTransaction();
                if (TransactionId > 0)
                {
                    // Only the first matching alert is taken. The status condition follows the SQL
                    // comment marker "--", so alerts of any status match. The subquery compares
                    // with "=", so if more than one definition shares the transaction id SQL
                    // Server raises an error, and the catch below rolls back.
                    strQuery = string.Format(@"select  top 1 A.iAlertId from mCore_Alert A with (readuncommitted)
                                                    join mCore_AlertDetails Ad on Ad.iAlertId=A.iAlertId
                                                    where A.iModuleId=11 and A.iScreenId=14 
                                                    and Ad.iRecordId=(select iId from mCore_DefineCreditLimitByFATag where  iTransactionId={0}) --and (Ad.iStatus=0 or Ad.iStatus=4)", TransactionId);
                    List<int> iAlertIdList = new List<int>();
                    System.Data.IDataReader dr = objDB.ExecuteReader(ConfigTransaction, CommandType.Text, strQuery);
                    while (dr.Read())
                    {
                        iAlertIdList.Add(Convert.ToInt32(dr["iAlertId"]));
                    }
                    dr.Close();

                    if (iAlertIdList.Count > 0)
                    {
                        strQuery = string.Format(@"delete from mCore_AlertDetails where iAlertId in ({0}) 
                                                           delete from mCore_Alert where iAlertId in ({1})", string.Join(",", iAlertIdList), string.Join(",", iAlertIdList));
                        objDB.ExecuteNonQuery(ConfigTransaction, CommandType.Text, strQuery);
                    }

                    // Authorised users are deleted first because both statements find the
                    // definition through its transaction id. If the definition row went first, the
                    // second subquery would find nothing.
                    strQuery = string.Format(@"delete from tCore_CreditLimitAuthUsers where iId=(select iId from mCore_DefineCreditLimitByFATag where  iTransactionId={0})
                            delete from mCore_DefineCreditLimitByFATag  where iId=(select iId from mCore_DefineCreditLimitByFATag where  iTransactionId={1})", TransactionId, TransactionId);
                    objDB.ExecuteNonQuery(ConfigTransaction, CommandType.Text, strQuery);

                    ConfigTransaction.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (ConfigTransaction != null) { ConfigTransaction.Rollback(); }
                strErrorMsg = ex.Message;
                return false;
            }
            finally
            {
                if (connObj != null)
                    if (connObj.State != ConnectionState.Closed) { connObj.Close(); }
            }
        }

        /// <summary>
        /// Returns the highest active-approved user credit limit whose WefDate to WetDate range
        /// includes Date. It returns 0 when no row matches or when the query fails.
        /// </summary>
        public decimal GetApprovedCreditLimit(int companyid,long TransactionId, int Date, int AccountId,int FaTagId)
        {
            // objDB is fetched only when it is null, so an instance that already holds a database
            // keeps using it, whatever companyid is passed.
            if (objDB == null)
            {
                objDB = DatabaseWrapper.GetDatabase(companyid);
            }
            System.Data.Common.DbConnection connObj = null;
            string strQuery = string.Empty;
            connObj = objDB.CreateConnection();
            connObj.Open();

            try
            {
                // With a transaction id, only definitions of that transaction count. Without one,
                // only definitions with a null or zero iTransactionId count. In both queries, rows
                // tagged -1 or 0 match any FaTagId, and other rows must equal FaTagId: for FaTagId
                // 5, tags 0, -1 and 5 qualify and tag 3 does not.
                if (TransactionId > 0)
                {
                    strQuery = string.Format("select top 1 isnull(dUserCreditLimit,0) dUserCreditLimit from mCore_DefineCreditLimitByFATag where iTransactionId={0} and iAccountId={2} and iApprovalStatus={1} and iFATagId=case isnull(iFATagId,0) when -1 then -1 when 0 then 0 else {3} end and  WefDate<={4} and WetDate>={4} order by dUserCreditLimit desc", TransactionId, Convert.ToInt16(Status.Active), AccountId, FaTagId, Date);
                }
                else
                {
                    strQuery = string.Format("select top 1 isnull(dUserCreditLimit,0) dUserCreditLimit from mCore_DefineCreditLimitByFATag where  iAccountId={0} and isnull(iTransactionId,0)=0 and iApprovalStatus={2} and iFATagId= case isnull(iFATagId,0) when  -1 then -1 when 0 then 0 else {1} end and  WefDate<={3} and WetDate>={3} order by dUserCreditLimit desc", AccountId, FaTagId, Convert.ToInt16(Status.Active), Date);
                }

                // When no row matches, ExecuteScalar returns null rather than DBNull, so the query
                // runs a second time and Convert.ToDecimal(null) yields 0.
                return Convert.ToDecimal(objDB.ExecuteScalar(CommandType.Text, strQuery) == DBNull.Value ? 0 : objDB.ExecuteScalar(CommandType.Text, strQuery));

            }
            catch (Exception ex)
            {
                // The failure is only logged, so callers get 0 for both "no limit" and "error".
                FConvert.LogFile("Function GetApprovedCreditLimit", ex.Message);
                return 0;
            }
            finally
            {
                if (connObj.State != ConnectionState.Closed)
                    connObj.Close();
            }
        }

        /// <summary>
        /// Reads every comment stored for the account, joined to the author's login name. On
        /// failure it sets iErrorNo to -1 and returns the full exception text, along with any
        /// comments read before the failure.
        /// </summary>
        public CommentsStruct[] GetManageCreditComments(int iCompanyId, int iCustomerId, ref int iErrorNo, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            System.Data.Common.DbConnection connObj = null;
            string strQuery = string.Empty;
            List<CommentsStruct> objCommentsList = new List<CommentsStruct>();
            IDataReader objSqlDataReader = null;
            try
            {
                connObj = objDB.CreateConnection();
                connObj.Open();
                     strQuery = string.Format(
                                @"    
                                    select iCommentId ,iDate ,
                                    mCore_MangeCreditComments.iUserId ,mSec_Users.sLoginName as sUserName ,sComments
                                    from mCore_MangeCreditComments 
                                    Inner join mSec_Users on mSec_Users.iUserId = mCore_MangeCreditComments.iUserId            
                                    where [mCore_MangeCreditComments].iAccountId = {0}", iCustomerId);
                objSqlDataReader = objDB.ExecuteReader(CommandType.Text, strQuery);
                while (objSqlDataReader.Read())
                {
                    CommentsStruct objComments = new CommentsStruct();
                    objComments.CommentId = Convert.ToInt32(objSqlDataReader["iCommentId"]);
                    objComments.UserId = Convert.ToInt32(objSqlDataReader["iUserId"]);
                    objComments.UserName = objSqlDataReader["sUserName"].ToString();
                    objComments.CommentDate = Convert.ToInt32(objSqlDataReader["iDate"]);
                    objComments.Comment = objSqlDataReader["sComments"].ToString();
                    objCommentsList.Add(objComments);
                }
                return objCommentsList.ToArray();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return objCommentsList.ToArray();
            }
            finally
            {
                // Setting objDB to null makes the next call on this instance resolve the database
                // again, including GetApprovedCreditLimit, which only fetches it when it is null.
                objCommentsList = null;
                strQuery = null;
                objDB = null;
                if (objSqlDataReader != null)
                    objSqlDataReader.Close();
                if (connObj.State != ConnectionState.Closed)
                    connObj.Close();
            }
        }
        #endregion
         
        /// <summary>
        /// Scores a customer against a questionnaire profile. It loads the profile's questions,
        /// takes answers from the account's sub-ledger columns (FieldType 0) or computed variables
        /// (FieldType 1), awards each question the points of its first matching band, and picks the
        /// remark whose point range holds the total. Errors are returned in ErrorMessege instead of
        /// being thrown.
        /// </summary>
        public QuestionareDtls GetQuestResult(int iProfileId, int iAccountId, int iCompanyId)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection conn = null;
           
            QuestionareDtls objObject = new QuestionareDtls();
            IDataReader objSqlDataReader = null;
            conn = objDB.CreateConnection();
            conn.Open();

            try
            {
                List<Questions> lstFieldsQuestion = new List<Questions>();
                Questions objFieldsQuestion = new Questions();
                // The general round-off preference from the current year's preference table sets
                // the decimals used only for the average cash and credit balance variables.
                string strquery = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};",
                                    FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.GeneralSettings), Convert.ToInt32(PreferenceFields.RoundOff));
                int iNoofDecimal = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strquery));
                string amountsubquery = string.Empty;
                amountsubquery = string.Format(@"select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}",
                                      FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.GLAccountSettings), Convert.ToInt32(PreferenceFields.GLPreferenceCurrency));
                // The GL preference currency sets the decimals for all other variables: its
                // iNoOfDecimals when a currency is configured, otherwise the default of 3 set just
                // below.
                int keyId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, amountsubquery));
                string DecimalSubStr = string.Empty;
                int noOfDecimals = 3;
                if (keyId > 0)
                {
                    DecimalSubStr = string.Format(@"select iNoOfDecimals from mCore_Currency where iCurrencyId={0}", keyId);
                    noOfDecimals = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, DecimalSubStr));
                }
                // Questions without a master field get a blank sFieldName and data type 6, so they
                // are scored like the decimal ranges in QualifyPointsCondition. The inner join to
                // cCore_Fields drops questions whose iFieldId is missing there.
                string strQuestion = string.Format
                                                (@"SELECT DISTINCT iQuestionId ,sQuestion, isnull(cCore_MasterFields.sFieldName,'')sFieldName ,
                                                           iProfileId,case isnull(cCore_MasterFields.sFieldName,'') when '' then 6 else cCore_Fields.iDataTypeId end iDataTypeId,
                                                           mCore_QuestionnaireSetup.iFieldId,mCore_QuestionnaireSetup.iFieldType
                                                           FROM mCore_QuestionnaireSetup
                                                           left join  cCore_MasterFields on  cCore_MasterFields.iFieldId=mCore_QuestionnaireSetup.iFieldId
                                                           join cCore_Fields on cCore_Fields.iFieldId=mCore_QuestionnaireSetup.iFieldId
                                                            where iProfileId={0};", iProfileId);

                objSqlDataReader = objDB.ExecuteReader(CommandType.Text, strQuestion);
                List<int> questList = new List<int>();
                while (objSqlDataReader.Read())
                {
                    objFieldsQuestion = new Questions();
                    objFieldsQuestion.QuestionId = (objSqlDataReader["iQuestionId"] == null) ? 0 : Convert.ToInt32(objSqlDataReader["iQuestionId"].ToString());
                    objFieldsQuestion.DataTypeId = (objSqlDataReader["iDataTypeId"] == null) ? 0 : Convert.ToInt32(objSqlDataReader["iDataTypeId"].ToString());
                    objFieldsQuestion.FieldID = (objSqlDataReader["iFieldId"] == null) ? 0 : Convert.ToInt32(objSqlDataReader["iFieldId"].ToString());
                    // FieldType chooses where the answer comes from below: 0 reads a sub-ledger
                    // column and 1 reads a computed variable. Any other value leaves ValueEnter
                    // unset.
                    objFieldsQuestion.FieldType = Convert.ToByte(objSqlDataReader["iFieldType"]);
                    objFieldsQuestion.FieldName = (objSqlDataReader["sFieldName"] == null) ? "" : objSqlDataReader["sFieldName"].ToString();
                    objFieldsQuestion.Question = (objSqlDataReader["sQuestion"] == null) ? "" : objSqlDataReader["sQuestion"].ToString();
                    int iQuestionId = (objSqlDataReader["iQuestionId"] == null) ? 0 : Convert.ToInt32(objSqlDataReader["iQuestionId"]);
                    // questList keeps each question id in reading order for the band lookup; it
                    // always has the same count as lstFieldsQuestion.
                    questList.Add(iQuestionId);

                    lstFieldsQuestion.Add(objFieldsQuestion);

                }
                // With no questions it returns only this message. QuestSetup, QuestResult and
                // ResultRemarks stay unset.
                if (lstFieldsQuestion == null || lstFieldsQuestion.Count == 0)
                {
                    objObject.ErrorMessege = "No Questionare Exist , Please Create Questionare";
                    return objObject;
                }
                Questions[] arrFieldQuestions = lstFieldsQuestion.Where(p => p.FieldType == 0).ToArray();
                //entering values for field types
                StringBuilder strFieldNames = new StringBuilder();
                if (arrFieldQuestions != null && arrFieldQuestions.Length > 0)
                {
                    for (int questCount = 0; questCount < arrFieldQuestions.Length; questCount++)
                    {
                        if (questCount > 0)//to avoid the commaa in first iteration
                        {
                            strFieldNames.Append(" , ");
                        }
                        strFieldNames.Append(arrFieldQuestions[questCount].FieldName);//will give field names sepearated by commaa as condition for select
                    }
                    // Reads all field answers in one query. For columns A and B and account 42 it
                    // becomes " select A , B  from <view> where iMasterId=42 ".
                    string strFieldQuery = string.Format(" select {0}  from {2} where iMasterId={1} ", strFieldNames.ToString(), iAccountId, strSubLedgerViewAccount);
                    // The previous reader is closed before the variable is reused for the next
                    // query.
                    objSqlDataReader.Close();
                    objSqlDataReader = objDB.ExecuteReader(CommandType.Text, strFieldQuery);
                    // Only the first row is used. If the account has no row, these questions keep
                    // no entered value.
                    if (objSqlDataReader.Read())
                    {
                        for (int iFieldCount = 0; iFieldCount < arrFieldQuestions.Length; iFieldCount++)
                        {
                            // arrFieldQuestions holds the same objects as lstFieldsQuestion, and
                            // the lookup writes to the first question with that id. If DISTINCT
                            // returned one question id twice, only its first entry gets the value.
                            if (lstFieldsQuestion.Where(p => p.QuestionId == arrFieldQuestions[iFieldCount].QuestionId).Count() > 0)
                            {
                                lstFieldsQuestion.Where(p => p.QuestionId == arrFieldQuestions[iFieldCount].QuestionId).First().ValueEnter = objSqlDataReader[arrFieldQuestions[iFieldCount].FieldName].ToString();
                            }

                        }
                    }
                }

            

                Questions[] arrVariableQuestions = lstFieldsQuestion.Where(p => p.FieldType == 1).ToArray();
                string strFromError = string.Empty;
                MasterCustomization objMasterCustomer = new MasterCustomization(iCompanyId);
                int iNoofDecimals = noOfDecimals;

                for (int iVar = 0; iVar < arrVariableQuestions.Length; iVar++)
                {
                    if (lstFieldsQuestion.Where(p => p.QuestionId == arrVariableQuestions[iVar].QuestionId).Count() > 0)
                    {
                        // The averages are rounded to the round-off preference and every other
                        // variable to the currency decimals. decimal.Round rounds halves to even,
                        // so 2.345 at 2 decimals becomes 2.34 and 1234.5678 becomes 1234.57.
                        switch ((VariableName)arrVariableQuestions[iVar].FieldID)
                        {
                            case VariableName.AverageCashBalance:
                            case VariableName.AverageCreditBalance:
                                iNoofDecimals = iNoofDecimal;
                                break;
                            default:
                                iNoofDecimals = noOfDecimals;
                                break;
                        }
                        // The variable is computed for this account and stored as text, so
                        // QualifyPointsCondition converts it back when it compares.
                        lstFieldsQuestion.Where(p => p.QuestionId == arrVariableQuestions[iVar].QuestionId).First().ValueEnter = Convert.ToString(decimal.Round(objMasterCustomer.GetVariableValue((VariableName)arrVariableQuestions[iVar].FieldID, iAccountId, 0, ref strFromError, iCompanyId, false),iNoofDecimals));
                    }
                }





                //Preparing select condition for setup details
                StringBuilder strQuestionIds = new StringBuilder();
                // Builds a comma list such as "3,5,8". It is never empty here because the empty
                // case already returned, so the "in ( )" below always has ids.
                for (int iQuestRow = 0; iQuestRow < questList.Count; iQuestRow++)
                {
                    if (iQuestRow > 0)
                    {
                        strQuestionIds.Append(",");
                    }
                    strQuestionIds.Append((questList[iQuestRow]).ToString());
                }


                List<Questions> lstQuestionnaire = new List<Questions>();

                // Each question can have several scoring bands: sValue1 and sValue2 are the band
                // bounds or match value, and fPoints is the award.
                string strquestsetup = string.Format(@" Select iQuestionDetailId,iQuestionId,sValue1,sValue2,fPoints,sRemarks
                                                    FROM mCore_QuestionnaireSetupDetails where iQuestionId in ( {0} ) ", strQuestionIds.ToString());

                objSqlDataReader.Close();
                objSqlDataReader = objDB.ExecuteReader(CommandType.Text, strquestsetup);
                while (objSqlDataReader.Read())
                {

                    objFieldsQuestion = new Questions();
                    objFieldsQuestion.QuestionId = (objSqlDataReader["iQuestionId"] == null) ? 0 : Convert.ToInt32(objSqlDataReader["iQuestionId"].ToString());
                    objFieldsQuestion.TextValue1 = (objSqlDataReader["sValue1"] == null) ? "" : objSqlDataReader["sValue1"].ToString();
                    objFieldsQuestion.TextValue2 = (objSqlDataReader["sValue2"] == null) ? "" : objSqlDataReader["sValue2"].ToString();
                    objFieldsQuestion.Points = (objSqlDataReader["fPoints"] == null) ? 0 : Convert.ToDecimal(objSqlDataReader["fPoints"].ToString());
                    lstQuestionnaire.Add(objFieldsQuestion);
                }

                // For each question the bands are tried in reading order. The first band that
                // QualifyPointsCondition accepts sets the question's points, adds them to the
                // total and stops the search. Each rejected band resets Points to 0, so a question
                // with no band keeps its prior Points. Example: an answer of 7 with bands 0–5
                // worth 2 and 6–10 worth 5 fails the first band and scores 5.
                decimal iTotPoints = 0;
                for (int iRows = 0; iRows < lstFieldsQuestion.Count; iRows++)
                {
                    Questions[] arrFilesSet = lstQuestionnaire.Where(p => p.QuestionId == lstFieldsQuestion[iRows].QuestionId).ToArray();
                    for (int iSetkCount = 0; iSetkCount < arrFilesSet.Length; iSetkCount++)
                    {
                        if (QualifyPointsCondition(lstFieldsQuestion[iRows].DataTypeId, arrFilesSet[iSetkCount].TextValue1, arrFilesSet[iSetkCount].TextValue2, lstFieldsQuestion[iRows].ValueEnter))
                        {
                            lstFieldsQuestion[iRows].Points = arrFilesSet[iSetkCount].Points;
                            iTotPoints = iTotPoints + arrFilesSet[iSetkCount].Points;
                            break;
                        }
                        lstFieldsQuestion[iRows].Points = 0;
                    }
                }
                // Result bands for the profile map a total score range to a remark.
                string strQuerysetupresult = string.Format(@"SELECT iResultId,iProfileId,fFromPoint,fToPoint,sRemarks
                                                FROM mCore_QuestionnaireSetupResult where iProfileId= {0} ;", iProfileId);

                objSqlDataReader.Close();
                objSqlDataReader = objDB.ExecuteReader(CommandType.Text, strQuerysetupresult);
                QuestionnaireResult objResult = new QuestionnaireResult();
                List<QuestionnaireResult> lstQuestResult = new List<QuestionnaireResult>();
                while (objSqlDataReader.Read())
                {
                    objResult = new QuestionnaireResult();
                    objResult.FromPoint = (objSqlDataReader["fFromPoint"] == null) ? 0 : Convert.ToDecimal(objSqlDataReader["fFromPoint"]);
                    objResult.ToPoint = (objSqlDataReader["fToPoint"] == null) ? 0 : Convert.ToDecimal(objSqlDataReader["fToPoint"]);
                    objResult.Remarks = (objSqlDataReader["sRemarks"] == null) ? "" : objSqlDataReader["sRemarks"].ToString();
                    lstQuestResult.Add(objResult);
                }

                objObject.ErrorMessege = "";
                objObject.QuestSetup = lstFieldsQuestion.ToArray();
                // The first band whose inclusive range holds the total supplies the remark. For
                // example, a total of 12 with bands 0–10 and 11–20 picks the second. If no band
                // matches, ResultRemarks stays unset.
                for (int iResult = 0; iResult < lstQuestResult.Count; iResult++)
                {
                    if (iTotPoints >= lstQuestResult[iResult].FromPoint && iTotPoints <= lstQuestResult[iResult].ToPoint)
                    {
                        objObject.ResultRemarks = lstQuestResult[iResult].Remarks;
                        break;
                    }
                }
                objObject.QuestResult = lstQuestResult.ToArray();
                return objObject;

            }
            catch (Exception ex)
            {
                // Only the message is returned. Fields already set before the exception, such as
                // QuestSetup, stay on the object.
                objObject.ErrorMessege = ex.Message;
                return objObject;
            }
            finally
            {
                if (objSqlDataReader != null)
                    objSqlDataReader.Close();
                if (conn.State != ConnectionState.Closed)
                    conn.Close();
            }
        }

        /// <summary>
        /// Returns every credit-limit definition of the account, whatever its status or dates. On
        /// any failure it returns null rather than an empty list.
        /// </summary>
        public List<CreditLimit> GetCreditLimitBodydetails(int iAccountId,  int iCompanyId)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            List<CreditLimit> lstcredit = new List<CreditLimit>();
            CreditLimit LstdefinecreditLimit = null;
            QuestionareDtls objObject = new QuestionareDtls();
            System.Data.Common.DbConnection connObj = objDB.CreateConnection();
            connObj.Open();
            string strqurry = string.Empty;
            try
            {
                strqurry = string.Format(@"select * from  mCore_DefineCreditLimitByFATag where iAccountId={0}",iAccountId);
                System.Data.IDataReader reader;
                reader = objDB.ExecuteReader(CommandType.Text, strqurry);
                while (reader.Read())
                {
                    LstdefinecreditLimit = new CreditLimit();
                    LstdefinecreditLimit.CreditLimitId = Convert.ToInt32(reader["iId"]);
                    LstdefinecreditLimit.AccountId = Convert.ToInt32(reader["iAccountId"]);
                    LstdefinecreditLimit.FromDate = Convert.ToInt32(reader["WefDate"]);
                    LstdefinecreditLimit.ToDate = Convert.ToInt32(reader["WetDate"]);
                    LstdefinecreditLimit.FATagId = Convert.ToInt32(reader["iFATagId"]);
                    // A null approval status becomes 0. The other columns are converted directly,
                    // so a null in any of them throws, and the method returns null.
                    LstdefinecreditLimit.Status = (Status)(byte)Convert.ToInt32(reader["iApprovalStatus"] == DBNull.Value ? 0 : reader["iApprovalStatus"]);
                    LstdefinecreditLimit.UserCreditLimit = Convert.ToDecimal(reader["dUserCreditLimit"]);
                    LstdefinecreditLimit.UserCreditDays = Convert.ToInt32(reader["iUserCreditDays"]);
                    lstcredit.Add(LstdefinecreditLimit);
                }
                reader.Close();   

                return lstcredit;
            }
            catch (Exception)
            {
                return null;
            }   
            finally
            {
                if (connObj.State != ConnectionState.Closed)
                    connObj.Close();
            }
            
        }

        /// <summary>
        /// Decides whether an answer falls in a scoring band, by the field data type. Range types
        /// test From &lt;= value &lt;= To inclusively; the other types compare the answer with the
        /// From value only. An unknown type id or any conversion failure returns false. A null
        /// answer converts to 0 or false for the numeric and bool types, but makes the text and
        /// combo cases throw, so they return false.
        /// </summary>
        private bool QualifyPointsCondition(int iDataTypeId, string strFromValue, string strToValue, object objValueEntered)
        {

            try
            {
                switch (iDataTypeId)
                {
                    case 13:// Number
                        // The bounds are parsed as whole numbers, so a bound such as "1.5" throws
                        // and the band never matches. An answer of 4.5 fits bounds "1" and "10".
                        if (Convert.ToDecimal(objValueEntered) >= Convert.ToInt64(strFromValue) && Convert.ToDecimal(objValueEntered) <= Convert.ToInt64(strToValue))
                        {
                            return true;
                        }
                        return false;
                    case 2:// Bool
                        if (Convert.ToBoolean(objValueEntered) == Convert.ToBoolean(strFromValue))
                        {
                            return true;
                        }
                        return false;
                    case 14://byte
                        if (Convert.ToInt32(objValueEntered) == Convert.ToInt32(strFromValue))
                        {
                            return true;
                        }
                        return false;


                    case 6:// Decimal
                        if (Convert.ToDecimal(objValueEntered) >= Convert.ToDecimal(strFromValue) && Convert.ToDecimal(objValueEntered) <= Convert.ToDecimal(strToValue))
                        {
                            return true;
                        }
                        return false;

                    #region Case 12
                    case 12:// Enum
                        if (Convert.ToInt32(objValueEntered) == Convert.ToInt32(strFromValue))
                        {
                            return true;
                        }
                        return false;
                    #endregion

                    #region Case 1

                    case 1:// Int32
                        if (Convert.ToDecimal(objValueEntered) >= Convert.ToInt32(strFromValue) && Convert.ToDecimal(objValueEntered) <= Convert.ToInt32(strToValue))
                        {
                            return true;
                        }
                        return false;
                    #endregion
                    case 9:// DropDown - Foreign Key
                        if (Convert.ToInt32(objValueEntered) == Convert.ToInt32(strFromValue))
                        {
                            return true;
                        }
                        return false;
                    case 8:// Combo
                        // string.Compare is case-sensitive here, so "Yes" and "yes" do not match.
                        if (string.Compare(objValueEntered.ToString(), strFromValue) == 0)
                        {
                            return true;
                        }
                        return false;
                    case 0:// Text Box
                        if (string.Compare(objValueEntered.ToString(), strFromValue) == 0)
                        {
                            return true;
                        }
                        return false;

                }

            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Counts how many distinct overdue debit references of the customer are still unsettled in
        /// the current year's reference table. It returns 0 on failure and puts the full exception
        /// text in strErrorMsg.
        /// </summary>
        public int GetNoOfTimeCustomerDefaulter(int iCustomerAccountId, ref string strErrorMsg,int iCompanyId)
        {
            // The year id picks the table suffix, so tCore_Refrn_{year} covers only the current
            // year's references.
            int iCompYearId = FConvert.GetYearId(iCompanyId);
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            System.Data.Common.DbConnection connObj = null;
            try
            {
                connObj = objDB.CreateConnection();
                connObj.Open();                
                // Counts distinct overdue debit references (iRefType 0, negative base amount, due
                // on or before today) that have no settlement (iRefType 2) with a due date on or
                // before their own. A reference with no such settlement joins to nulls and is
                // counted. For
                // example, a reference due on day 100 settled on day 105 is counted; one settled
                // on day 100 is not.
                string strQuery = string.Format(@" 

                Select count( distinct NewRef.iRef) NoOfTimeCustomerDefaulter
                from(
                Select iRef, iDueDate
                from tCore_Refrn_{0}
                where iCode={1} and iRefType=0  and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount<0 ) NewRef
                left outer join (
                Select iRef, iDueDate
                from tCore_Refrn_{0} 
                where iCode={1} and iRefType=2 and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount>0 
				) AgainstRef on NewRef.iRef=AgainstRef.iRef  and AgainstRef.iDueDate<=NewRef.iDueDate
                where AgainstRef.iRef is null
                ", iCompYearId, iCustomerAccountId);
                object objNoOfTimeCustomerDefaulter = new object();
                objNoOfTimeCustomerDefaulter = objDB.ExecuteScalar(CommandType.Text, strQuery);
                // A count query normally returns one row, but null and DBNull are still mapped to
                // 0 before conversion.
                return (objNoOfTimeCustomerDefaulter == DBNull.Value || objNoOfTimeCustomerDefaulter == null) ? 0 : Convert.ToInt32(objNoOfTimeCustomerDefaulter);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return 0;
            }
            finally
            {
                if (connObj.State != ConnectionState.Closed)
                    connObj.Close();
            }
        }
    }
}
