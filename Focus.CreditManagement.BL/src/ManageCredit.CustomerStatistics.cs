/*
 * Computes per-customer credit figures: overdue timing averages, turnover, gross profit,
 * outstanding credit and remaining balance. It also returns voucher counts for the home screen, a
 * questionnaire rating, and the list of credit-limit requests awaiting a user. Most methods follow
 * one pattern: derive the year id from the company id, resolve that company's database into the
 * shared objDB field, open a connection and run SQL text built with string.Format. On any
 * exception they write the error text into the ref string and return a default such as 0, a
 * partial array, an empty string or null. GetCreditBalance builds on GetCreditUsed, and
 * GetCreditApprovals keeps an objDB already set by an earlier call, so call order decides which
 * database it reads.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.CreditManagement.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.CreditManagement.BL;

namespace Focus.CreditManagement.BL
{
    public partial class ManageCredit : IManageCredit
    {
        /// <summary>
        /// This Method gives Average time taken to Clear Bill for a Particular Customer
        /// </summary>
        public int GetAverageTimeTakenToClearBill(int iCustomerAccountId, ref string strErrorMsg, int iCompanyId)
        {
            // The year id selects the per-year table suffix: a year id of 5 makes the query read
            // tCore_Refrn_5. The database resolved next is stored in the shared objDB field, so
            // later calls on this instance see the company of the most recent call.
            int iYearCode = Common.DataStructs.FConvert.GetYearId(iCompanyId);
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            DbConnection connection = null;
            try
            {
                connection = objDB.CreateConnection();
                connection.Open();

                // Takes each new reference of this customer (iRefType 0, negative base amount, due
                // on or before today). It measures the days from that reference's due date to the
                // due date of an against reference (iRefType 2, positive amount) with the same
                // iRef, or to today when there is none. Each joined against row counts as its own
                // sample. Example: one bill settled 10 days after due and one open bill 5 days
                // overdue give AVG(10, 5) = 7, since an average of integers keeps only the integer
                // part.
                String strQry = string.Format(" Select   Avg(DATEDIFF(d, dbo.IntToDate( NewRef.iDueDate) , dbo.IntToDate(isnull(AgainstRef.iDueDate,dbo.DateToInt(dbo.fCore_GetDate())))))\r\n                from(\r\n                Select iRef, iDueDate\r\n                from tCore_Refrn_{0}\r\n                where iCode={1} and iRefType=0  and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount<0 ) NewRef\r\n                left outer join (\r\n                Select iRef, iDueDate\r\n                from tCore_Refrn_{0} \r\n                where iCode={1} and iRefType=2 and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount>0 \r\n\t\t\t\t) AgainstRef on NewRef.iRef=AgainstRef.iRef  \r\n                ", iYearCode, iCustomerAccountId);
                object objScalar = new object();
                // The AVG query always yields exactly one row, so the scalar is either a number or
                // NULL.
                objScalar = objDB.ExecuteScalar(CommandType.Text, strQry);

                // AVG is NULL when no new reference qualifies; that case returns 0, the same value
                // as an average of zero days.
                if (objScalar != System.DBNull.Value && objScalar != null)
                    return Convert.ToInt32(objScalar);
                else
                    return 0;
            }
            catch (Exception ex)
            {
                // Failures are reported through strErrorMsg with the full exception text, stack
                // trace included, and the method returns 0 instead of throwing.
                strErrorMsg = ex.ToString();
                return 0;
            }
            finally
            {
                // Running the close in finally releases the connection on both the success and the
                // failure path; every method below repeats this.
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Uses the same pair of reference subqueries as GetAverageTimeTakenToClearBill, but the
        /// join only accepts an against reference whose due date is later than the new reference's
        /// due date. An against reference dated on or before the due date leaves the row unmatched,
        /// so isnull measures that bill up to today instead. Example: a bill due 10 days ago whose
        /// against reference is dated 3 days before due counts as 10 days, not as -3 or 0.
        /// </summary>
        public int GetAvgDeviationfromDueDate(int iCustomerAccountId, ref string strErrorMsg, int iCompanyId)
        {
            int iYearCode;
            iYearCode = Common.DataStructs.FConvert.GetYearId(iCompanyId);
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            DbConnection connection = null;

            try
            {
                connection = objDB.CreateConnection();
                connection.Open();

                String strQry = string.Format(" Select   Avg(DATEDIFF(d, dbo.IntToDate( NewRef.iDueDate) , dbo.IntToDate(isnull(AgainstRef.iDueDate,dbo.DateToInt(dbo.fCore_GetDate())))))\r\n                from(\r\n                Select iRef, iDueDate\r\n                from tCore_Refrn_{0} \r\n                where iCode={1} and iRefType=0  and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount<0 ) NewRef\r\n                left outer join (\r\n                Select iRef, iDueDate\r\n                from tCore_Refrn_{0} \r\n                where iCode={1} and iRefType=2 and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount>0 \r\n\t\t\t\t) AgainstRef on NewRef.iRef=AgainstRef.iRef  and NewRef.iDueDate< isnull(AgainstRef.iDueDate,dbo.DateToInt(dbo.fCore_GetDate()))\r\n                 ", iYearCode, iCustomerAccountId);
                object objScalar = new object();
                objScalar = objDB.ExecuteScalar(CommandType.Text, strQry);

                // An empty set gives a NULL average, which comes back as 0.
                if (objScalar != System.DBNull.Value && objScalar != null)
                    return Convert.ToInt32(objScalar);
                else
                    return 0;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return 0;
            }
            finally
            {
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Sums turnover for the customer from transaction lines rather than from references. The
        /// customer id is matched against the header's iBookNo.
        /// </summary>
        public decimal GetTurnOver(int iCustomerAccountId, ref string strErrorMsg, int iCompanyId)
        {
            int iYearCode = Common.DataStructs.FConvert.GetYearId(iCompanyId);
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            DbConnection connection = null;

            try
            {
                connection = objDB.CreateConnection();
                connection.Open();

                string strQryBuilder;

                // The mask 0xff00 keeps only bits 8 to 15 of the voucher type, so any type from
                // 0x0D00 (3328) to 0x0DFF qualifies. abs() makes positive and negative lines add
                // up alike; lines of 500 and -200 give 700. isnull turns an empty sum into 0.
                strQryBuilder = string.Format("       \r\n                Select isnull(sum(abs(mAmount2)),0) NetAmount from tCore_Data_{0} d\r\n                inner join tCore_Header_{0} h on d.iHeaderId= h.iHeaderId\r\n                where iVoucherType & 0xff00 =3328 and iBookNo={1}", iYearCode, iCustomerAccountId);
                object objScalar = new object();
                objScalar = objDB.ExecuteScalar(CommandType.Text, strQryBuilder);

                if (objScalar != System.DBNull.Value && objScalar != null)
                    return Convert.ToDecimal(objScalar);
                else
                    return 0;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return 0;
            }
            finally
            {
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Finds the GL account id mapped to this customer and year in tAcc_SLAccount, then uses
        /// that id, not the customer id, as the iBookNo filter on headers whose voucher type masked
        /// with 0xff00 equals 1792 (0x0700).
        /// </summary>
        public decimal GetTotalGrossProfit(int iCustomerAccountId, ref string strErrorMsg, int iCompanyId)
        {
            int iYearCode = Common.DataStructs.FConvert.GetYearId(iCompanyId);
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            DbConnection connection = null;

            try
            {
                connection = objDB.CreateConnection();
                connection.Open();

                string strQryBuilder;

                // The inner query gives one row per matching header holding the absolute value of
                // its summed line amounts. The outer query adds those per-header values, so a
                // header netting -300 and one netting 200 give 500. If tAcc_SLAccount has no row
                // for the customer and year, the variable stays NULL and matches no header.
                strQryBuilder = string.Format("" +
                    "declare @iGLAccountIdForSLAccount int " +
                " declare @iGlAccountIdForSLCreditlUsed int " +
                " Declare @dSalesProfit decimal(18,2) " +
                " Set @iGLAccountIdForSLAccount= (select iGLAccountId from tAcc_SLAccount where iBookNo= {1} and iYearCode={0})  " +
                " ----Profit CAn Be obtain only in the Google Order 'Book' And from the highest sequence no in the file \r\n" +
                " set @dSalesProfit= (select top 1 isnull(sum(profit),0) from (select isnull(abs(sum(d.mAmount)),0) Profit, max(d.iSeqNo) iSeqNo from tCore_Data_{0} d " +
                " inner join tCore_Header_{0} h on d.iHeaderId= h.iHeaderId " +
                "where iBookNo = @iGLAccountIdForSLAccount " +
                " and iVoucherType & 0xff00 = 1792 " +
                " Group By h.iHeaderId ) AA order by iSeqNo desc ) " +
                "  select @dSalesProfit" ,iYearCode, iCustomerAccountId);

                object objScalar = new object();
                objScalar = objDB.ExecuteScalar(CommandType.Text, strQryBuilder);

                // A NULL from the final select comes back as 0.
                if (objScalar != System.DBNull.Value && objScalar != null)
                    return Convert.ToDecimal(objScalar);
                else
                    return 0;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return 0;
            }
            finally
            {
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns the outstanding amount on overdue bills. Bills due today are left out here,
        /// because the new-reference filter uses a strict less-than, while the average methods
        /// include them.
        /// </summary>
        public decimal GetCreditUsed(int iCustomerAccountId, ref string strErrorMsg, int iCompanyId)
        {
            int iYearCode = Common.DataStructs.FConvert.GetYearId(iCompanyId);
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            DbConnection connection = null;

            try
            {
                connection = objDB.CreateConnection();
                connection.Open();
                String strQry = "";

                     // For each new reference (iRefType 0, negative base amount) due before today,
                     // adds its absolute amount less the total of against references (iRefType 2,
                     // positive, due on or before today) on the same iRef. Against amounts are
                     // grouped per iRef first, so each bill is joined once. Example: a bill of
                     // -1000 with settlements of 300 and 200 contributes 1000 - 500 = 500, and an
                     // unsettled bill contributes its full amount.
                     strQry = string.Format("Select sum(Abs(NewRef.Amount)-isnull(AgainstRef.Amount,0))\r\n                from(\r\n                Select iRef,mBaseAmount Amount\r\n                from tCore_Refrn_{0} \r\n                where iCode={1} and iRefType=0  and iDueDate< dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount<0 ) NewRef\r\n                left outer join (\r\n                Select iRef, sum(mBaseAmount) Amount\r\n                from tCore_Refrn_{0} \r\n                where iCode={1} and iRefType=2 and iDueDate<= dbo.DateToInt(dbo.fCore_GetDate()) and mBaseAmount>0 \r\n\t\t\t\tgroup by iRef\r\n\t\t\t\t) AgainstRef on NewRef.iRef=AgainstRef.iRef  ", iYearCode, iCustomerAccountId);

                object objScalar = new object();
                objScalar = objDB.ExecuteScalar(CommandType.Text, strQry);

                // With no overdue bill SUM returns NULL, which becomes 0.
                if (objScalar != System.DBNull.Value && objScalar != null)
                    return Convert.ToDecimal(objScalar);
                else
                    return 0;
            }
            catch (Exception ex)
            {
                // On failure strErrorMsg is set and 0 returned; GetCreditBalance then works with a
                // usage of zero.
                strErrorMsg = ex.ToString();
                return 0;
            }
            finally
            {
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
        }


        /// <summary>
        /// Gets the statistics for the home screen for credit management.
        /// </summary>
        /// <param name="strErrorMsg">The string error MSG.</param>
        /// <param name="iCompanyId">The i company id.</param>
        public IdNamePair[] GetStatistics(ref string strErrorMsg, int iCompanyId)
        {
            // Builds one pair per voucher name. Name holds the voucher's sName, and ID holds the
            // number of headers for it, not a record id.
            List<IdNamePair> lst = new List<IdNamePair>();
            int iYearCode = FConvert.GetYearId(iCompanyId);
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            DbConnection connection = null;
            try
            {
                connection = objDB.CreateConnection();
                connection.Open();
                String strQry = "";
                // The inner join leaves out voucher types with no headers in the year. Grouping by
                // name merges voucher types that share a name into one count: 12 headers of one
                // type and 3 of another with the same sName give a single pair with ID 15.
                strQry = string.Format("" +
                                        " Select v.sName VoucherType, count(h.iHeaderId) RecordCount " +
                                        " from tCore_Header_{0} h" +
                                        " inner join cCore_Vouchers_{0} v on h.iVoucherType= v.iVoucherType" +
                                        " group by v.sName", iYearCode);
                IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQry);
                while (dr.Read())
                {
                    IdNamePair idName = new IdNamePair();
                    idName.Name = Convert.ToString(dr["VoucherType"]);
                    idName.ID = Convert.ToInt32(dr["RecordCount"]);
                    lst.Add(idName);
                }
                dr.Close();
                return lst.ToArray();
            }
            catch (Exception ex)
            {
                // On failure the pairs read before the error are still returned, so a partial list
                // can come back together with a non-empty strErrorMsg.
                strErrorMsg = ex.ToString();
                return lst.ToArray();
            }
            finally
            {
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Adds up the Points of every QuestSetup entry returned by GetQuestResult for this
        /// account. It then returns the Remarks of the first QuestResult band whose FromPoint to
        /// ToPoint range contains that total, both ends inclusive.
        /// </summary>
        public string GetRatingResults(int iAccountId, ref string strErrorMsg, int iCompanyId)
        {
            string strRemarks = "";
            try
            {
                QuestionareDtls objQuest = null;
                objQuest = GetQuestResult(0, iAccountId, iCompanyId);
                decimal dRiskPoints = 0;

                if (objQuest != null && objQuest.QuestSetup != null && objQuest.QuestSetup.Length > 0)
                {
                    for (int i = 0; i < objQuest.QuestSetup.Length; i++)
                    {
                        // Example: setup points of 4, 6 and 5 give a total of 15.
                        dRiskPoints = dRiskPoints + objQuest.QuestSetup[i].Points;
                    }
                }
                if (objQuest != null && objQuest.QuestResult != null && objQuest.QuestResult.Length > 0)
                {
                    for (int i = 0; i < objQuest.QuestResult.Length; i++)
                    {
                        // With bands 0 to 10 and 11 to 20, a total of 15 picks the second band.
                        // Where bands overlap, the earlier one wins because of the break. A total
                        // that falls between bands, such as 10.5, matches none and leaves the
                        // remarks empty.
                        if (dRiskPoints >= objQuest.QuestResult[i].FromPoint && dRiskPoints <= objQuest.QuestResult[i].ToPoint)
                        {
                            strRemarks = objQuest.QuestResult[i].Remarks;
                            break;
                        }
                    }
                }
                // An empty string means there was no questionnaire data or no band matched.
                return strRemarks;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, only the exception message is reported here, without
                // the stack trace.
                strErrorMsg = ex.Message;
                return "";
            }

        }

        /// <summary>
        /// Gets usage from GetCreditUsed first, which also sets objDB and may write strErrorMsg. If
        /// that call fails, its 0 is used and the result becomes the plain credit limit.
        /// </summary>
        public decimal GetCreditBalance(int iCustomerAccountId, ref string strErrorMsg, int iCompanyId)
        {
            decimal dCreditUsed = 0;
            decimal dCreditLimit = 0;
            dCreditUsed = GetCreditUsed(iCustomerAccountId, ref strErrorMsg, iCompanyId);
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            DbConnection connection = null;

            try
            {
                connection = objDB.CreateConnection();
                connection.Open();

                // The limit is read from the account master by iMasterId, and a NULL fCreditLimit
                // is treated as 0.
                String strQry = string.Format(" select isnull(fCreditLimit,0.0)fCreditLimit from mCore_Account where iMasterId={0} ", iCustomerAccountId);
                object objScalar = new object();
                objScalar = objDB.ExecuteScalar(CommandType.Text, strQry);


                // When no account row exists the scalar is null and the limit stays 0.
                if (objScalar != System.DBNull.Value && objScalar != null)
                    dCreditLimit = Convert.ToDecimal(objScalar);
                // The absolute difference hides which side is larger: a limit of 10000 with usage
                // of 12500 gives 2500, the same as usage of 7500.
                return Math.Abs(dCreditLimit - dCreditUsed);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return 0;
            }
            finally
            {
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
        }

        /// <param name="AlertInfo">Contains (IsSingleDocument, AlertId i.e.,DocId)</param>
        public List<CreditLimit> GetCreditApprovals(int iCompanyId, int LogId, ActionSource ActionSrc, int FATagID, int AlertId, int UserId, bool IsFaTag, System.Collections.ArrayList AlertInfo, ref string strErrorMessage)
        {
            // Lists the credit-limit requests assigned to UserId in tCore_CreditLimitAuthUsers,
            // either for one alerted document or for all of that user's requests. Accounts whose
            // iStatus is 5 are left out.
            List<Focus.Masters.DataStructs.CreditLimit> Creditlist = new List<CreditLimit>();
            List<CreditLimit> CreditlistSelect = new List<CreditLimit>();
            Focus.Masters.DataStructs.CreditLimit objCreditLimit = null;
            int iYearCode = FConvert.GetYearId(iCompanyId);
            // objDB is only resolved when it is unset, so an earlier call on this instance with
            // another company id decides which database is read here.
            if (objDB == null)
                objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            DbConnection connection = null;

            string strQuery = string.Empty;
            string FATagName = string.Empty;
            ArrayList AlertDetails = AlertInfo;
            IDataReader dr = null;
            // The security log is written twice. An Add entry goes in before the queries, and its
            // returned id is passed back to UpdateLog in finally to record Success.
            SecurityLog objSecLogSession = new SecurityLog();

            objSecLogSession.ModuleId = MenuTypes.CreditLimit;

            objSecLogSession.ScreenId = (int)Focus.Common.Constants.SecurityLogScreens.CreditLimitWindow;
            objSecLogSession.RecordId = FATagID;
            objSecLogSession.Source = ActionSrc;
            objSecLogSession.LogId = LogId;
            objSecLogSession.ActionType = AuditActionType.Add;
            objSecLogSession.ActionId = LogActions.OpenCreditLimitByCategory;
            Utilities objutils = new Utilities();
            int iLogId = objutils.UpdateLog(objSecLogSession, iCompanyId, 0, m_objCalType);

            try
            {
                connection = objDB.CreateConnection();
                connection.Open();

                String strFATag = "";

                // The single & evaluates both operands. The tag master table name is looked up
                // only when a positive tag type id is given and IsFaTag is set. It is built as 'm'
                // + sModule + '_' + sMasterName and then placed into the queries as the table
                // joined as D.
                if ((FATagID > 0) & (IsFaTag))
                {
                    strFATag = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", FATagID);
                    FATagName = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strFATag));
                }
                // Alert mode needs AlertId above 0 and at least two AlertInfo entries: entry 0 is
                // a bool and entry 1 an id. When entry 0 is true the row is chosen by
                // B.iTransactionId, otherwise by B.iId; for example {true, 4521} yields the filter
                // B.iTransactionId=4521.
                if (AlertId > 0 && AlertDetails != null && AlertDetails.Count >= 2)
                {
                    if (IsFaTag && AlertDetails[1] != null)
                    {
                        // The tag variant also joins the tag master for FaTagName. It takes
                        // PermanentLimit from the tag-wise limit table (fCLCreditLimit for the
                        // same account and tag, rows with iMasterId above 0), falling back to 0.
                        strQuery = string.Format("select  B.iId CreditLimitByFATagId ,A.iMasterId AccountId ,A.sName,A.sCode,B.iFATagId, B.iUserCreditDays,isnull(B.iApprovalStatus,0) iApprovalStatus ,\r\n                                          isnull (B.iTransactionId,0) iTransactionId,isnull(H.sVoucherNo,'') sVoucherNo,  D.sName FaTagName,B.dUserCreditLimit ,B.WefDate,B.WetDate,B.iUserCreditDays,U.iStatus as UserStatus,isnull(TagWiseLimit.fCreditLimit,0) fCreditLimit from mCore_DefineCreditLimitByFATag B\r\n                                           join {3} A on A.iMasterId=B.iAccountId\r\n                                            join {0} D on D.iMasterId=B.iFATagId\r\n                                            left join (select fCLCreditLimit fCreditLimit,iMasterId,iCLFATag from {4} where iMasterId>0) TagWiseLimit on TagWiseLimit.iMasterId=B.iAccountId and TagWiseLimit.iCLFATag=B.iFATagId\r\n                                            join tCore_CreditLimitAuthUsers U on U.iId=B.iId\r\n                                            left join tCore_Data_0 TD on TD.iTransactionId=B.iTransactionId\r\n                                         left join tCore_Header_0 H on H.iHeaderId=TD.iHeaderId\r\n                                        where {1} and U.iUserId={2} and A.iStatus<>5", FATagName, ((bool)AlertDetails[0] ? string.Format("B.iTransactionId={0}", AlertDetails[1]) : string.Format("B.iId={0}", AlertDetails[1]))
                                                                                       , UserId, strSubLedgerAccount, strSubLedgerCreditLimitDetails);
                    }
                    else
                    {
                        // Without a tag, PermanentLimit comes from the account's own fCreditLimit,
                        // and no tag name column is selected.
                        strQuery = string.Format("select  B.iId CreditLimitByFATagId ,A.iMasterId AccountId ,A.sName,A.sCode,B.iFATagId, B.iUserCreditDays,isnull(B.iApprovalStatus,0) iApprovalStatus ,\r\n                                            isnull (B.iTransactionId,0) iTransactionId,isnull(H.sVoucherNo,'') sVoucherNo, B.dUserCreditLimit ,B.WefDate,B.WetDate,B.iUserCreditDays,U.iStatus as UserStatus,isnull(A.fCreditLimit,0) fCreditLimit from mCore_DefineCreditLimitByFATag B\r\n                                           join {3} A on A.iMasterId=B.iAccountId\r\n                                             join tCore_CreditLimitAuthUsers U on U.iId=B.iId\r\n                                            left join tCore_Data_0 TD on TD.iTransactionId=B.iTransactionId\r\n                                           left join tCore_Header_0 H on H.iHeaderId=TD.iHeaderId\r\n                                            where {1} and U.iUserId={2} and A.iStatus<>5", FATagName, ((bool)AlertDetails[0] ? string.Format("B.iTransactionId={0}", AlertDetails[1]) : string.Format("B.iId={0}", AlertDetails[1]))
                                                  , UserId, strSubLedgerAccount);
                    }

                    if (strQuery.Length > 0)
                    {
                        dr = objDB.ExecuteReader(CommandType.Text, strQuery);
                        while (dr.Read())
                        {
                            objCreditLimit = new CreditLimit();
                            objCreditLimit.CreditLimitId = Convert.ToInt32(dr["CreditLimitByFATagId"]);
                            objCreditLimit.AccountId = Convert.ToInt32(dr["AccountId"]);
                            objCreditLimit.CustomerName = Convert.ToString(dr["sName"]);
                            objCreditLimit.CustomerCode = Convert.ToString(dr["sCode"]);
                            objCreditLimit.FATagId = Convert.ToInt32(dr["iFATagId"]);
                            objCreditLimit.UserCreditLimit = Convert.ToDecimal(dr["dUserCreditLimit"]);
                            objCreditLimit.UserCreditDays = Convert.ToInt32(dr["iUserCreditDays"]);
                            if (IsFaTag)
                            {
                                objCreditLimit.TagName = Convert.ToString(dr["FaTagName"]);
                            }
                            else
                            {
                                objCreditLimit.TagName = "";
                            }
                            objCreditLimit.FromDate = Convert.ToInt32(dr["WefDate"]);
                            objCreditLimit.ToDate = Convert.ToInt32(dr["WetDate"]);
                            objCreditLimit.UserCreditDays = Convert.ToInt32(dr["iUserCreditDays"]);
                            // Maps the approver's own status: Approved or Aprooved become
                            // Approved, Rejected and Pending both become Rejected, and New stays
                            // New. Any other value leaves Status at whatever a new CreditLimit
                            // holds.
                            int uStatus = Convert.ToInt16(dr["UserStatus"]);
                            if (uStatus == (int)Status.Approved || uStatus == (int)Status.Aprooved)
                            {
                                objCreditLimit.Status = Status.Approved;
                            }
                            else if (uStatus == (int)Status.Rejected || uStatus == (int)Status.Pending)
                            {
                                objCreditLimit.Status = Status.Rejected;
                            }
                            else if (uStatus == (int)Status.New)
                            {
                                objCreditLimit.Status = Status.New;
                            }

                            // The overall approval status is cut to a byte before the enum cast,
                            // so only its low 8 bits count; 258 is read as 2. Only Approved,
                            // Rejected and InProgress set FlowStatus, the last one shown as
                            // Pending; other values leave it unset.
                            Status flStatus = (Status)(byte)Convert.ToInt32(dr["iApprovalStatus"]);
                            if (flStatus == Status.Approved)
                            {
                                objCreditLimit.FlowStatus = "Approved";
                            }
                            else if (flStatus == Status.Rejected)
                            {
                                objCreditLimit.FlowStatus = "Rejected";
                            }
                            else if (flStatus == Status.InProgress)
                            {
                                objCreditLimit.FlowStatus = "Pending";
                            }
                            // iTransactionId and sVoucherNo are null-guarded in SQL, so a request
                            // with no linked transaction gives 0 and an empty voucher number.
                            objCreditLimit.TransactionId = Convert.ToInt64(dr["iTransactionId"]);
                            objCreditLimit.TransactionVoucherNo = Convert.ToString(dr["sVoucherNo"]);
                            objCreditLimit.PermanentLimit = Convert.ToDecimal(dr["fCreditLimit"]);
                            Creditlist.Add(objCreditLimit);
                        }
                        dr.Close();
                    }
                }
                else
                {
                    // Without an alert, every request row for UserId is listed. The two query
                    // variants differ in the same way as in alert mode.
                    if (IsFaTag)
                    {
                        strQuery = string.Format("select  B.iId CreditLimitByFATagId ,A.iMasterId AccountId ,A.sName,A.sCode,B.iFATagId, B.iUserCreditDays,isnull(B.iApprovalStatus,0) iApprovalStatus ,D.sName FaTagName,B.dUserCreditLimit ,B.WefDate,B.WetDate,B.iUserCreditDays \r\n                                             ,isnull (B.iTransactionId,0) iTransactionId,isnull(H.sVoucherNo,'') sVoucherNo,U.iUserId,U.iStatus as UserStatus,isnull(TagWiseLimit.fCreditLimit,0) fCreditLimit  from mCore_DefineCreditLimitByFATag B\r\n                                             join {2} A on A.iMasterId=B.iAccountId\r\n                                            join {0} D on D.iMasterId=B.iFATagId\r\n                                            left join (select fCLCreditLimit fCreditLimit,iMasterId,iCLFATag from {3} where iMasterId>0) TagWiseLimit on TagWiseLimit.iMasterId=B.iAccountId and TagWiseLimit.iCLFATag=B.iFATagId\r\n                                            join tCore_CreditLimitAuthUsers U on U.iId=B.iId\r\n                                            left join tCore_Data_0 TD on TD.iTransactionId=B.iTransactionId\r\n                                            left join tCore_Header_0 H on H.iHeaderId=TD.iHeaderId\r\n                                            where U.iUserId={1} and A.iStatus<>5", FATagName, UserId, strSubLedgerAccount, strSubLedgerCreditLimitDetails);

                    }
                    else
                    {
                        strQuery = string.Format("select  B.iId CreditLimitByFATagId ,A.iMasterId AccountId ,A.sName,A.sCode,B.iFATagId, B.iUserCreditDays,isnull(B.iApprovalStatus,0) iApprovalStatus ,\r\n                                                       B.dUserCreditLimit ,B.WefDate,B.WetDate,B.iUserCreditDays \r\n                                                     ,isnull (B.iTransactionId,0) iTransactionId,isnull(H.sVoucherNo,'') sVoucherNo ,U.iUserId,U.iStatus as UserStatus,isnull(A.fCreditLimit,0) fCreditLimit from mCore_DefineCreditLimitByFATag B\r\n                                                     join {2} A on A.iMasterId=B.iAccountId\r\n                                                    join tCore_CreditLimitAuthUsers U on U.iId=B.iId\r\n                                                    left join tCore_Data_0 TD on TD.iTransactionId=B.iTransactionId\r\n                                                    left join tCore_Header_0 H on H.iHeaderId=TD.iHeaderId\r\n                                                    where U.iUserId={1} and A.iStatus<>5", FATagName, UserId, strSubLedgerAccount);

                    }


                    if (strQuery.Length > 0)
                    {
                        dr = objDB.ExecuteReader(CommandType.Text, strQuery);
                        while (dr.Read())
                        {
                            // This loop maps rows field by field exactly as the alert branch does,
                            // so a change to one mapping has to be made in both loops to keep
                            // results consistent.
                            objCreditLimit = new CreditLimit();
                            objCreditLimit.CreditLimitId = Convert.ToInt32(dr["CreditLimitByFATagId"]);
                            objCreditLimit.AccountId = Convert.ToInt32(dr["AccountId"]);
                            objCreditLimit.CustomerName = Convert.ToString(dr["sName"]);
                            objCreditLimit.CustomerCode = Convert.ToString(dr["sCode"]);
                            objCreditLimit.FATagId = Convert.ToInt32(dr["iFATagId"]);
                            objCreditLimit.UserCreditLimit = Convert.ToDecimal(dr["dUserCreditLimit"]);
                            objCreditLimit.UserCreditDays = Convert.ToInt32(dr["iUserCreditDays"]);
                            if (IsFaTag)
                            {
                                objCreditLimit.TagName = Convert.ToString(dr["FaTagName"]);
                            }
                            else
                            {
                                objCreditLimit.TagName = "";
                            }
                            objCreditLimit.FromDate = Convert.ToInt32(dr["WefDate"]);
                            objCreditLimit.ToDate = Convert.ToInt32(dr["WetDate"]);
                            objCreditLimit.UserCreditDays = Convert.ToInt32(dr["iUserCreditDays"]);
                            int uStatus = Convert.ToInt16(dr["UserStatus"]);
                            if (uStatus == (int)Status.Approved || uStatus == (int)Status.Aprooved)
                            {
                                objCreditLimit.Status = Status.Approved;
                            }
                            else if (uStatus == (int)Status.Rejected || uStatus == (int)Status.Pending)
                            {
                                objCreditLimit.Status = Status.Rejected;
                            }
                            else if (uStatus == (int)Status.New)
                            {
                                objCreditLimit.Status = Status.New;
                            }
                            Status flStatus = (Status)(byte)Convert.ToInt32(dr["iApprovalStatus"]);
                            if (flStatus == Status.Approved)
                            {
                                objCreditLimit.FlowStatus = "Approved";
                            }
                            else if (flStatus == Status.Rejected)
                            {
                                objCreditLimit.FlowStatus = "Rejected";
                            }
                            else if (flStatus == Status.InProgress)
                            {
                                objCreditLimit.FlowStatus = "Pending";
                            }
                            objCreditLimit.TransactionId = Convert.ToInt64(dr["iTransactionId"]);
                            objCreditLimit.TransactionVoucherNo = Convert.ToString(dr["sVoucherNo"]);
                            objCreditLimit.PermanentLimit = Convert.ToDecimal(dr["fCreditLimit"]);

                            Creditlist.Add(objCreditLimit);
                        }
                        dr.Close();
                    }

                }
                // An empty list means nothing matched, while null is returned only on failure.
                return Creditlist;

            }
            catch (Exception ex)
            {
                // On failure the full exception text goes to strErrorMessage and null is returned,
                // so callers must check for null before iterating.
                strErrorMessage = ex.ToString();
                return null;
            }
            finally
            {
                // Success is logged under the same log id on every exit path, including after a
                // failure, because this runs in finally.
                objSecLogSession.ActionType = AuditActionType.Success;
                objSecLogSession.ActionId = LogActions.OpenCreditLimitByCategory;
                objutils.UpdateLog(objSecLogSession, iCompanyId, iLogId, m_objCalType);
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
        }

    }
}
