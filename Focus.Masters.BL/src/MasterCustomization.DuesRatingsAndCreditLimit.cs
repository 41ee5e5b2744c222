/*
 * Computes customer balance figures, voucher statistics and questionnaire-based ratings by running
 * SQL against the company database. Every method first creates the shared m_db for the given
 * company if it is not set yet. Once m_db is set, it is reused for every later call. Year-specific
 * table names come from FConvert.GetYearId. Each method builds the query with string.Format, runs
 * it as a scalar or reader command, and closes the command's open connection in a finally block.
 * The rating path runs GetRatingResults, then GetQuestResult, then QualifyPointsCondition for each
 * question's bands, then sums the points and matches them to a result range. Failures come back
 * through a ref message string or ErrorMessege instead of being thrown.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using System.Data.SqlClient;
using Focus.Common.BL;
using Focus.DatabaseFactory;
using Focus.CoreMasters.DataStructs;

using Focus.Transactions.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.BL;

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        /// <summary>
        /// Returns the number of calendar months, counted inclusively, from a start date up to
        /// today. The start date is the earlier of the account's first qualifying voucher date and
        /// its creation date, raised to the company accounting date if that is later. Example: the
        /// first voucher is in January and today is in March, so DATEDIFF gives 2 and the method
        /// returns 3.
        /// </summary>
        private int GetNoOfMonths(Int32 iCompanyId, int AccountId, int Firstvouchertype, int Secvouchertype = 0)
        {
            // m_db is created only when it is still null, so a later call with another iCompanyId
            // keeps using the database already held.
            if (m_db == null)
            {
                
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // The year id is used as the suffix for the tCore_Data_ and tCore_Header_ tables in
            // the batch below.
            int iFinYear = FConvert.GetYearId(iCompanyId);

            DbCommand dbCommand = null;
            string strparameter = "";
            // A positive second voucher type adds an OR branch, so vouchers of either type count.
            // At zero the clause stays empty and only Firstvouchertype matches.
            if (Secvouchertype > 0)
            {
                // Only the high byte of iVoucherType is compared. A value can only match if its
                // low byte is zero, for example 0x0A00.
                strparameter = string.Format("or (iVoucherType&0xff00 ={0})", Secvouchertype);
            }
            // isnull turns a missing creation date into 0. If the account row is absent,
            // ExecuteScalar yields null, and Convert.ToInt64 also gives 0 for that.
            string strQuery = string.Format("select isnull(iCreatedDate,0) from mCore_Account where iMasterId={0}", AccountId );
            dbCommand = m_db.GetSqlStringCommand(strQuery);
            Int64 iDbrCrrCreatedDate = Convert.ToInt64(m_db.ExecuteScalar(dbCommand));
            // The stored creation value is turned into a Gregorian date and then into the integer
            // date form, so it can be compared directly with iDate in SQL.
            int iDbrCrrDate = Date.DateToInt( new FDateTime(iDbrCrrCreatedDate,CalendarType.Gregorian).DateTime);

            // When m_IsMemory is false, the voucher read uses READUNCOMMITTED, so rows not yet
            // committed can affect the first date. In memory mode the hint is left out.
            string Readuncomit = m_IsMemory ? "" : "WITH(READUNCOMMITTED)";
            // The account is matched as either the book (iBookNo) or the code (iCode). Only
            // authorised (iAuthStatus below 2), FA-updating, unsuspended vouchers count, and top 1
            // with order by iDate takes the earliest. If no voucher matches, @FInvDate stays NULL,
            // so the first comparison is not true and the else branch takes the later of the
            // creation date and the company accounting date. Example: first voucher 2, creation 5,
            // accounting 3 gives 3.
            strQuery = string.Format(@"declare @FInvDate int
                        declare @AccountCreatedDate int={0}
                        declare @CompanyAccountingDate int 
                        declare @FinalFirstDate int
                        Select top 1 @FInvDate = iDate from tCore_Data_{1} a {2}
                        join tCore_Header_{3} b on a.iHeaderId = b.iHeaderId
                        where(iBookNo ={4} or iCode = {5})  and iAuthStatus< 2 and bUpdateFA = 1 and bSuspendUpdateFA = 0 and bSuspended = 0
                        and((iVoucherType & 0xff00 ={6}) {7} )order by iDate
                        
                        select @CompanyAccountingDate=iAccountingDate from tCore_Company_Details    
                        
                        if @FInvDate<@AccountCreatedDate
                        begin
                            if ( @FInvDate > @CompanyAccountingDate)
                                begin
                                    set @FinalFirstDate=@FInvDate
                                end
                            else
                                begin
                                    set @FinalFirstDate= @CompanyAccountingDate
                                end
                        end
                        else
                        begin
                            if ( @AccountCreatedDate > @CompanyAccountingDate)
                                begin
                                    set @FinalFirstDate =@AccountCreatedDate
                                end
                            else
                                begin
                                     set @FinalFirstDate=@CompanyAccountingDate
                                end
                        end                       
                        
                        --PRINT dbo.IntToDate(@FInvDate)
                        declare @iNoofMonths int
                        SELECT @iNoofMonths = DATEDIFF(MONTH, dbo.IntToDate(@FinalFirstDate), GETDATE()) + 1;
                        SELECT @iNoofMonths
            print @iNoofMonths", iDbrCrrDate, iFinYear, Readuncomit, iFinYear, AccountId, AccountId, Firstvouchertype, strparameter);

            // The variable assignments in the batch produce no result sets, so the first result
            // set is SELECT @iNoofMonths. The trailing print only emits a message.
            dbCommand = m_db.GetSqlStringCommand(strQuery); 

            // ExecuteScalar reads the first column of the first row of that first result set,
            // which is the month count.
            return Convert.ToInt32(m_db.ExecuteScalar(dbCommand));
        }
        #region Payable,Receivable,Credit Due,Receivable, Payable, Statistics
        /// <summary>
        /// For Invoice Field - 'Payable Due'
        /// </summary>
        public decimal GetAmountPayableDue(int iCustomerAccountId, int iTagId,ref string strErrorMsg, Int32 iCompanyId)
        {
            // Sums mBaseAmount for the account in this year's reference table. Positive amounts
            // count when iRefType is 0, and negative amounts count when iRefType is anything else.
            // The absolute value of the net sum is returned, to two decimals. Example: +100 (type
            // 0), -30 (type 1) and +50 (type 1, excluded) sum to 70, giving 70.00.
            int iFinYear = FConvert.GetYearId(iCompanyId);
            if (m_db == null)
            {
                
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            try
            {
                // for all tags.
                string strQuery = "";
                // A net sum of -40 also comes back as 40, because abs drops the sign.
                strQuery = string.Format(@"select cast(abs(isnull(sum(mBaseAmount), 0)) as decimal(18,2)) mPendingAmt from tCore_Refrn_{0} With (ReadUncommitted) 
                                            where iCode = {1} and ((mBaseAmount > 0 and iRefType = 0) or 
                                            (mBaseAmount < 0 and iRefType <> 0))", iFinYear, iCustomerAccountId);
                Object objAmountPayableDue = new Object();
                dbCommand = m_db.GetSqlStringCommand(strQuery);
                objAmountPayableDue = m_db.ExecuteScalar(dbCommand);
                // Both DBNull and null map to 0. A sum with no GROUP BY still returns one row, and
                // isnull makes it 0 when no rows match.
                return objAmountPayableDue == DBNull.Value || objAmountPayableDue==null ? 0 : Convert.ToDecimal(objAmountPayableDue);
            }
            catch (Exception ex)
            {
                // Errors surface only through strErrorMsg with a return of 0. A caller must check
                // the message to tell a failure from a zero balance.
                strErrorMsg = ex.Message;
                return 0;
            }
            finally
            {
                // Only a connection still attached to the command and still open is closed. If the
                // command was never created, nothing is done.
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == System.Data.ConnectionState.Open) dbCommand.Connection.Close();
            }
        }

        /// <summary>
        /// Uses the same sign and iRefType rule as GetAmountPayableDue, but has no iCode filter, so
        /// it totals every account in this year's reference table.
        /// </summary>
        public decimal GetAmountPayableDueW(ref string strErrorMsg, Int32 iCompanyId)
        {
            int iFinYear = FConvert.GetYearId(iCompanyId);
            if (m_db == null)
            {

                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            try
            {
                // for all tags.
                string strQuery = "";
                // Example: rows of +200 (type 0) for one account and -50 (type 2) for another give
                // 250.00.
                strQuery = string.Format(@"select cast(abs(isnull(sum(mBaseAmount), 0)) as decimal(18,2)) mPendingAmt from tCore_Refrn_{0} With (ReadUncommitted) 
                                            where ((mBaseAmount > 0 and iRefType = 0) or 
                                            (mBaseAmount < 0 and iRefType <> 0))", iFinYear);
                Object objAmountPayableDue = new Object();
                dbCommand = m_db.GetSqlStringCommand(strQuery);
                objAmountPayableDue = m_db.ExecuteScalar(dbCommand);
                return objAmountPayableDue == DBNull.Value || objAmountPayableDue == null ? 0 : Convert.ToDecimal(objAmountPayableDue);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return 0;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == System.Data.ConnectionState.Open) dbCommand.Connection.Close();
            }
        }

        /// <summary>
        /// Statistics for Customers
        /// </summary>
        public IdNamePair[] GetStatistics(ref string strErrorMsg,Int32 iCompanyId)
        {
            // Counts header rows per voucher name for the current year. In each returned pair,
            // Name holds the voucher name and ID holds the count.
            List<IdNamePair> lstAccount = new List<IdNamePair>();
            int iFinYear = FConvert.GetYearId(iCompanyId);
            if (m_db == null)
            {

                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            try
            {
                IdNamePair voucherdtls;
                string strSQLFocus = "";

                // The header and voucher tables share the same year suffix. Grouping by sName
                // merges voucher types that have the same name into one count.
                strSQLFocus = string.Format(@"
                                        Select v.sName VoucherType, count(h.iHeaderId) RecordCount 
                                        from tCore_Header_{0} h  With (ReadUncommitted) 
                                        inner join cCore_Vouchers_{0} v  With (ReadUncommitted)  on h.iVoucherType= v.iVoucherType
                                        group by v.sName",iFinYear);


                dbCommand = m_db.GetSqlStringCommand(strSQLFocus);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        voucherdtls = new IdNamePair();
                        voucherdtls.Name = Convert.ToString(dr["VoucherType"]);
                        voucherdtls.ID = Convert.ToInt32(dr["RecordCount"]);

                        lstAccount.Add(voucherdtls);

                    }
                }
                return lstAccount.ToArray();
            }
            catch (Exception ex)
            {
                // This method stores ex.ToString(), which includes the stack trace, unlike the
                // Message used elsewhere. Pairs read before the failure are still returned.
                strErrorMsg = ex.ToString();
                return lstAccount.ToArray();
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == System.Data.ConnectionState.Open) dbCommand.Connection.Close();
            }
        }
        #endregion
        

        /// <summary>
        /// Gets Rating of customer after entering all questions.
        /// </summary>
        public string GetRatingResults(Int32 iAccountId, ref string strErrorMsg,Int32 iCompanyId)
        {
            // Points are added up over the points picked for each question in QuestSetup. The
            // total is then matched against the result ranges for profile 0.
            string strRating = "";
            // The questionnaire is always loaded for profile 0, using this account's field values.
            // An error inside GetQuestResult stays in its ErrorMessege and is not copied to
            // strErrorMsg. In that case the totals start at 0 and usually no remark is matched.
            QuestionareDtls QuestionareDetails = GetQuestResult(0, iAccountId, iCompanyId);
            decimal iOverAllPoints = 0;
            if (QuestionareDetails != null && QuestionareDetails.QuestSetup != null && QuestionareDetails.QuestSetup.Length > 0)
            {
                for (int i = 0; i < QuestionareDetails.QuestSetup.Length; i++)
                {
                    iOverAllPoints = iOverAllPoints + QuestionareDetails.QuestSetup[i].Points;
                }
            }
            if (QuestionareDetails != null && QuestionareDetails.QuestResult != null && QuestionareDetails.QuestResult.Length > 0)
            {
                for (int i = 0; i < QuestionareDetails.QuestResult.Length; i++)
                {
                    // Both range ends are inclusive, and the first matching range in reader order
                    // wins. Example: points 4+6+5 = 15 against ranges 0-10 "Low" and 11-20
                    // "Medium" gives "Medium". A total of 10.5 fits neither range and returns "".
                    if (iOverAllPoints >= QuestionareDetails.QuestResult[i].FromPoint && iOverAllPoints <= QuestionareDetails.QuestResult[i].ToPoint)
                    {
                        strRating = QuestionareDetails.QuestResult[i].Remarks;
                        break;
                    }
                }
            }
            return strRating;
        }

        /// <summary>
        /// Scores the same way as GetRatingResults, but through GetQuestResultW, whose field values
        /// come from an unfiltered account read rather than a chosen account.
        /// </summary>
        public string GetRatingResultsW(ref string strErrorMsg, Int32 iCompanyId)
        {
            string strRating = "";
            QuestionareDtls QuestionareDetails = GetQuestResultW(0, iCompanyId);
            decimal iOverAllPoints = 0;
            if (QuestionareDetails != null && QuestionareDetails.QuestSetup != null && QuestionareDetails.QuestSetup.Length > 0)
            {
                for (int i = 0; i < QuestionareDetails.QuestSetup.Length; i++)
                {
                    iOverAllPoints = iOverAllPoints + QuestionareDetails.QuestSetup[i].Points;
                }
            }
            if (QuestionareDetails != null && QuestionareDetails.QuestResult != null && QuestionareDetails.QuestResult.Length > 0)
            {
                for (int i = 0; i < QuestionareDetails.QuestResult.Length; i++)
                {
                    if (iOverAllPoints >= QuestionareDetails.QuestResult[i].FromPoint && iOverAllPoints <= QuestionareDetails.QuestResult[i].ToPoint)
                    {
                        strRating = QuestionareDetails.QuestResult[i].Remarks;
                        break;
                    }
                }
            }
            return strRating;
        }


        /// <summary>
        /// Gets the Questions and Result ranges.
        /// </summary>
        public QuestionareDtls GetQuestResultW(int iProfileId, Int32 iCompanyId)
        {
            // Loads the profile's questions, the current field values, the answer bands and the
            // result ranges, and scores each question. It does this in four queries whose order
            // matters: the field names from the first query drive the second, and the question ids
            // feed the third.
            if (m_db == null)
            {

                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            QuestionareDtls Questfinal = new QuestionareDtls();
            try
            {
                List<Questions> lstQuestStruct = new List<Questions>();
                Questions QuestStruct = new Questions();
               // Each question is joined to its master field name, which is used as a column of
               // vmCore_Account, and to its data type, which later picks the comparison rule.
               string strSQLFocus = string.Format(@"SELECT DISTINCT iQuestionId ,sQuestion, cCore_MasterFields.sFieldName ,iProfileId,cCore_Fields.iDataTypeId
                                                           FROM mCore_QuestionnaireSetup With (ReadUncommitted) 
                                                           join  cCore_MasterFields  With (ReadUncommitted) on  cCore_MasterFields.iFieldId=mCore_QuestionnaireSetup.iFieldId
                                                           join cCore_Fields  With (ReadUncommitted) on cCore_Fields.iFieldId=mCore_QuestionnaireSetup.iFieldId
                                                            where iProfileId={0};", iProfileId);
                List<int> lstQuestionIds = new List<int>();
                dbCommand = m_db.GetSqlStringCommand(strSQLFocus);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        QuestStruct = new Questions();
                        QuestStruct.QuestionId = dr["iQuestionId"] == null ? 0 : Convert.ToInt32(dr["iQuestionId"].ToString());
                        QuestStruct.DataTypeId = dr["iDataTypeId"] == null ? 0 : Convert.ToInt32(dr["iDataTypeId"].ToString());
                        QuestStruct.FieldName = dr["sFieldName"] == null ? "" : dr["sFieldName"].ToString();
                        QuestStruct.Question = dr["sQuestion"] == null ? "" : dr["sQuestion"].ToString();
                        int iQuestionID = dr["iQuestionId"] == null ? 0 : Convert.ToInt32(dr["iQuestionId"]);
                        lstQuestionIds.Add(iQuestionID);

                        lstQuestStruct.Add(QuestStruct);
                    }
                }

                // Field names are joined with commas to form the column list for the value query.
                StringBuilder strBuild = new StringBuilder();
                if (lstQuestStruct != null && lstQuestStruct.Count > 0)
                {
                    for (int i = 0; i < lstQuestStruct.Count; i++)
                    {
                        if (i > 0)
                        {
                            strBuild.Append(" , ");
                        }
                        strBuild.Append(lstQuestStruct[i].FieldName);
                    }
                }
                // With no questions, this returns early with only ErrorMessege set. The arrays
                // stay unset, so rating callers find nothing to sum and return "".
                if (lstQuestStruct == null || lstQuestStruct.Count == 0)
                {
                    Questfinal.ErrorMessege = "No Questionare Exist , Please Create Questionare";
                    return Questfinal;
                }

                 // There is no WHERE or ORDER BY, so the values come from whichever account row
                 // the reader returns first.
                 strSQLFocus = string.Format(" select {0}  from vmCore_Account  With (ReadUncommitted) ", strBuild.ToString());
                dbCommand = m_db.GetSqlStringCommand(strSQLFocus);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    // If the view returns no rows, each question's ValueEnter keeps the value it
                    // was constructed with.
                    if (dr.Read())
                    {
                        for (int i = 0; i < lstQuestStruct.Count; i++)
                        {
                            lstQuestStruct[i].ValueEnter = dr[lstQuestStruct[i].FieldName].ToString();
                        }
                    }
                }

                // The id list for the IN clause is never empty here, because the no-question case
                // has already returned.
                StringBuilder strBuildIds = new StringBuilder();
                for (int i = 0; i < lstQuestionIds.Count; i++)
                {
                    if (i > 0)
                    {
                        strBuildIds.Append(",");
                    }
                    strBuildIds.Append(lstQuestionIds[i].ToString());
                }

                List<Questions> lstQuestStructDetails = new List<Questions>();

                // Each detail row is one answer band for a question. sValue1 and sValue2 are its
                // bounds or its match value, and fPoints is the score it gives.
                strSQLFocus = string.Format(@" Select iQuestionDetailId,iQuestionId,sValue1,sValue2,fPoints,sRemarks
                                                    FROM mCore_QuestionnaireSetupDetails  With (ReadUncommitted) where iQuestionId in ( {0} ) ", strBuildIds.ToString());
                dbCommand = m_db.GetSqlStringCommand(strSQLFocus);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        QuestStruct = new Questions();
                        QuestStruct.QuestionId = dr["iQuestionId"] == null ? 0 : Convert.ToInt32(dr["iQuestionId"].ToString());
                        QuestStruct.TextValue1 = dr["sValue1"] == null ? "" : dr["sValue1"].ToString();
                        QuestStruct.TextValue2 = dr["sValue2"] == null ? "" : dr["sValue2"].ToString();
                        QuestStruct.Points = dr["fPoints"] == null ? 0 : Convert.ToDecimal(dr["fPoints"].ToString());

                        lstQuestStructDetails.Add(QuestStruct);
                    }
                }
                // For each question, its bands are tried in reader order. The first band that
                // qualifies sets Points and stops the loop. Every band that fails resets Points to
                // 0. A question with no band rows keeps its constructed Points. Example: an
                // Integer value of 7 against bands 0-5 (2 points) and 6-10 (5 points) fails the
                // first and scores 5.
                for (int iRows = 0; iRows < lstQuestStruct.Count; iRows++)
                {
                    Questions[] Questresult = lstQuestStructDetails.Where(p => p.QuestionId == lstQuestStruct[iRows].QuestionId).ToArray();
                    for (int i = 0; i < Questresult.Length; i++)
                    {
                        bool bQualified = QualifyPointsCondition(lstQuestStruct[iRows].DataTypeId, Questresult[i].TextValue1, Questresult[i].TextValue2,lstQuestStruct[iRows].ValueEnter);
                        if (bQualified)
                        {
                            lstQuestStruct[iRows].Points = Questresult[i].Points;
                            break;
                        }
                        else
                        {
                            lstQuestStruct[iRows].Points = 0;
                        }
                    }
                }
                // Result ranges are read for the same profile and are later matched against the
                // summed points.
                strSQLFocus = string.Format(@"SELECT iResultId,iProfileId,fFromPoint,fToPoint,sRemarks
                                                FROM mCore_QuestionnaireSetupResult  With (ReadUncommitted) where iProfileId= {0} ;", iProfileId);

                QuestionnaireResult QuestionResult = new QuestionnaireResult();
                List<QuestionnaireResult> lstQuestResult = new List<QuestionnaireResult>();
                dbCommand = m_db.GetSqlStringCommand(strSQLFocus);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        QuestionResult = new QuestionnaireResult();
                        QuestionResult.FromPoint = dr["fFromPoint"] == null ? 0 : Convert.ToDecimal(dr["fFromPoint"]);
                        QuestionResult.ToPoint = dr["fToPoint"] == null ? 0 : Convert.ToDecimal(dr["fToPoint"]);
                        QuestionResult.Remarks = dr["sRemarks"] == null ? "" : dr["sRemarks"].ToString();

                        lstQuestResult.Add(QuestionResult);
                    }
                }

                // The arrays are assigned only after every query succeeds. QuestionsAll holds
                // every band row, not just the ones that qualified.
                Questfinal.ErrorMessege = "";
                Questfinal.QuestSetup = lstQuestStruct.ToArray();
                Questfinal.QuestResult = lstQuestResult.ToArray();
                Questfinal.QuestionsAll = lstQuestStructDetails.ToArray();
            }
            catch (Exception ex)
            {
                // On an exception, the arrays are left unset and only the message is returned.
                Questfinal.ErrorMessege = ex.Message;
            }
            finally
            {
                // Only the last command's connection is checked here. Each reader is disposed by
                // its own using block.
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == System.Data.ConnectionState.Open) dbCommand.Connection.Close();
            }
            return Questfinal;
        }

        /// <summary>
        /// For Invoice Field - 'Creadit Limit Balance'
        /// </summary>
        public decimal GetCreditLimitBalanceW(ref string strErrorMsg, Int32 iCompanyId)
        {
            // Returns the credit limit minus the receivable due amount. Example: a limit of
            // 50000.00 and a due amount of 12500.50 give 37499.50. The result turns negative once
            // the due amount exceeds the limit.
            if (m_db == null)
            {

                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            decimal fCreditCdl = 0;
            try
            {
                // This call shares strErrorMsg, so any message it sets stays even if the rest of
                // this method completes.
                decimal fDueamt = GetAmountReceivableDueW(ref  strErrorMsg, iCompanyId);
                decimal fCreditlimit = 0;
                // There is no account filter, so ExecuteScalar takes the limit from the first row
                // returned. isnull turns a missing limit into 0.00.
                string strQuery = string.Format(@" select cast(isnull(fCreditLimit,0.0) as decimal(18,2)) fCreditLimit from mCore_Account  With (ReadUncommitted)");

                Object objCreditLimit = new Object();
                dbCommand = m_db.GetSqlStringCommand(strQuery);
                objCreditLimit = m_db.ExecuteScalar(dbCommand);
                fCreditlimit = objCreditLimit == DBNull.Value || objCreditLimit == null ? 0 : Convert.ToDecimal(objCreditLimit);
                fCreditCdl = fCreditlimit - fDueamt;

                return fCreditCdl;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return 0;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == System.Data.ConnectionState.Open) dbCommand.Connection.Close();
            }
        }

        /// <summary>
        /// For Invoice Field - 'Creadit Limit Balance'
        /// </summary>
        public decimal GetCreditLimitBalance(int iCustomerAccountId, int iTagId,ref string strErrorMsg, Int32 iCompanyId)
        {
            // Computes the same balance for one account, using that account's receivable due
            // amount for the tag and its own fCreditLimit.
            if (m_db == null)
            {

                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            decimal fCreditCdl = 0;
            try
            {
                decimal fDueamt = GetAmountReceivableDue(iCustomerAccountId, iTagId, ref strErrorMsg, iCompanyId);
                decimal fCreditlimit = 0;
                // The READUNCOMMITTED hint is added only outside memory mode. A missing account
                // gives a limit of 0, so the result is the negated due amount.
                string strQuery = string.Format(" select cast(isnull(fCreditLimit,0.0) as decimal(18,2)) fCreditLimit from mCore_Account {1}   where iMasterId={0} ", iCustomerAccountId, m_IsMemory ? " " : " With (ReadUncommitted) ");

                Object objCreditLimit = new Object();
                dbCommand = m_db.GetSqlStringCommand(strQuery);
                objCreditLimit = m_db.ExecuteScalar(dbCommand);
                fCreditlimit = objCreditLimit == DBNull.Value || objCreditLimit == null ? 0 : Convert.ToDecimal(objCreditLimit);
                fCreditCdl = fCreditlimit - fDueamt;

                return fCreditCdl;
            }
            catch (Exception ex)
            {
                 strErrorMsg = ex.ToString();
                 return 0;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == System.Data.ConnectionState.Open) dbCommand.Connection.Close();
            }
        }

        /// <summary>
        /// Gets the Questions and Result ranges.
        /// </summary>
        public QuestionareDtls GetQuestResult(int iProfileId, int iAccountId, Int32 iCompanyId)
        {
            // Follows the same four-step load and scoring as GetQuestResultW. The only difference
            // is that field values are read from the row for iAccountId.
            if (m_db == null)
            {

                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCommand = null;
            QuestionareDtls Questfinal = new QuestionareDtls();
            try
            {
                List<Questions> lstQuestStruct = new List<Questions>();
                Questions QuestStruct = new Questions();
               // Questions are filtered by profile only, so every account is scored against the
               // same question set.
               string strSQLFocus = string.Format(@"SELECT DISTINCT iQuestionId ,sQuestion, cCore_MasterFields.sFieldName ,iProfileId,cCore_Fields.iDataTypeId
                                                           FROM mCore_QuestionnaireSetup With (ReadUncommitted) 
                                                           join  cCore_MasterFields  With (ReadUncommitted) on  cCore_MasterFields.iFieldId=mCore_QuestionnaireSetup.iFieldId
                                                           join cCore_Fields  With (ReadUncommitted) on cCore_Fields.iFieldId=mCore_QuestionnaireSetup.iFieldId
                                                            where iProfileId={0};", iProfileId);
                List<int> lstQuestionIds = new List<int>();
                dbCommand = m_db.GetSqlStringCommand(strSQLFocus);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        QuestStruct = new Questions();
                        QuestStruct.QuestionId = dr["iQuestionId"] == null ? 0 : Convert.ToInt32(dr["iQuestionId"].ToString());
                        QuestStruct.DataTypeId = dr["iDataTypeId"] == null ? 0 : Convert.ToInt32(dr["iDataTypeId"].ToString());
                        QuestStruct.FieldName = dr["sFieldName"] == null ? "" : dr["sFieldName"].ToString();
                        QuestStruct.Question = dr["sQuestion"] == null ? "" : dr["sQuestion"].ToString();
                        int iQuestionID = dr["iQuestionId"] == null ? 0 : Convert.ToInt32(dr["iQuestionId"]);
                        lstQuestionIds.Add(iQuestionID);
                       
                        lstQuestStruct.Add(QuestStruct);
                    }
                }

                StringBuilder strBuild = new StringBuilder();
                if (lstQuestStruct != null && lstQuestStruct.Count > 0)
                {
                    for (int i = 0; i < lstQuestStruct.Count; i++)
                    {
                        if (i > 0)
                        {
                            strBuild.Append(" , ");
                        }
                        strBuild.Append(lstQuestStruct[i].FieldName);
                    }
                }
                // With no questions, the method returns early with the message and unset arrays.
                if (lstQuestStruct == null || lstQuestStruct.Count == 0)
                {
                    Questfinal.ErrorMessege = "No Questionare Exist , Please Create Questionare";
                    return Questfinal;
                }

                 // If iAccountId matches no row, the reader yields nothing and ValueEnter values
                 // keep their defaults.
                 strSQLFocus = string.Format(" select {0}  from vmCore_Account  With (ReadUncommitted) where iMasterId={1} ", strBuild.ToString(), iAccountId);
                dbCommand = m_db.GetSqlStringCommand(strSQLFocus);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    if (dr.Read())
                    {
                        for (int i = 0; i < lstQuestStruct.Count; i++)
                        {
                            lstQuestStruct[i].ValueEnter = dr[lstQuestStruct[i].FieldName].ToString();
                        }
                    }
                }

                // The ids are joined without spaces, for example 3,7,9, and feed the IN clause of
                // the band query.
                StringBuilder strBuildIds = new StringBuilder();
                for(int i=0;i<lstQuestionIds.Count;i++)
                {
                    if(i>0)
                    {
                        strBuildIds.Append(",");
                    }
                    strBuildIds.Append(lstQuestionIds[i].ToString());                    
                }

                List<Questions> lstQuestStructDetails = new List<Questions>();

                strSQLFocus = string.Format(@" Select iQuestionDetailId,iQuestionId,sValue1,sValue2,fPoints,sRemarks
                                                    FROM mCore_QuestionnaireSetupDetails  With (ReadUncommitted) where iQuestionId in ( {0} ) ", strBuildIds.ToString());
                dbCommand = m_db.GetSqlStringCommand(strSQLFocus);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        QuestStruct = new Questions();
                        QuestStruct.QuestionId = dr["iQuestionId"] == null ? 0 : Convert.ToInt32(dr["iQuestionId"].ToString());
                        QuestStruct.TextValue1 = dr["sValue1"] == null ? "" : dr["sValue1"].ToString();
                        QuestStruct.TextValue2 = dr["sValue2"] == null ? "" : dr["sValue2"].ToString();
                        QuestStruct.Points = dr["fPoints"] == null ? 0 : Convert.ToDecimal(dr["fPoints"].ToString());
                        
                        lstQuestStructDetails.Add(QuestStruct);
                    }
                }
                // The first band that qualifies sets the question's points and stops the search.
                // If no band qualifies, the points end at 0.
                for (int iRows = 0; iRows < lstQuestStruct.Count; iRows++)
                {
                    Questions[] Questresult = lstQuestStructDetails.Where(p => p.QuestionId == lstQuestStruct[iRows].QuestionId).ToArray();
                    for (int i = 0; i < Questresult.Length; i++)
                    {
                        bool bQualified = QualifyPointsCondition(lstQuestStruct[iRows].DataTypeId, Questresult[i].TextValue1, Questresult[i].TextValue2, lstQuestStruct[iRows].ValueEnter);
                        if (bQualified)
                        {
                            lstQuestStruct[iRows].Points = Questresult[i].Points;
                            break;
                        }
                        else
                        {
                            lstQuestStruct[iRows].Points = 0;
                        }
                    }
                }
               // Ranges are read for the same profile. Their order decides which range wins in
               // GetRatingResults when ranges overlap.
               strSQLFocus =string.Format(@"SELECT iResultId,iProfileId,fFromPoint,fToPoint,sRemarks
                                                FROM mCore_QuestionnaireSetupResult  With (ReadUncommitted) where iProfileId= {0} ;", iProfileId);

                QuestionnaireResult QuestionResult = new QuestionnaireResult();
                List<QuestionnaireResult> lstQuestResult = new List<QuestionnaireResult>();
                dbCommand = m_db.GetSqlStringCommand(strSQLFocus);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        QuestionResult = new QuestionnaireResult();
                        QuestionResult.FromPoint = dr["fFromPoint"] == null ? 0 : Convert.ToDecimal(dr["fFromPoint"]);
                        QuestionResult.ToPoint = dr["fToPoint"] == null ? 0 : Convert.ToDecimal(dr["fToPoint"]);
                        QuestionResult.Remarks = dr["sRemarks"] == null ? "" : dr["sRemarks"].ToString();

                        lstQuestResult.Add(QuestionResult);
                    }
                }
               
                Questfinal.ErrorMessege = "";
                Questfinal.QuestSetup = lstQuestStruct.ToArray();
                Questfinal.QuestResult = lstQuestResult.ToArray();
                Questfinal.QuestionsAll = lstQuestStructDetails.ToArray();
            }
            catch (Exception ex)
            {
                Questfinal.ErrorMessege=ex.Message;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == System.Data.ConnectionState.Open) dbCommand.Connection.Close();
            }
            return Questfinal;
        }
       
        /// <summary>
        /// Qualifies the condition written in Questionare setup for ques and ans.
        /// </summary>
        private bool QualifyPointsCondition(int iDataTypeId, string strFromValue, string strToValue, Object objValueEntered)
        {
            // Any conversion failure is caught and treated as not qualified. Examples are an empty
            // value converted to a number, or a null value used with Memo or Text.
            try
            {
                // BigInteger, Integer and SmallDecimal test an inclusive range from strFromValue
                // to strToValue. Boolean, Time, Enum, StrongDecimal, Memo and Text test equality
                // with strFromValue only. The date types, LargeDecimal and Email break out of the
                // switch and end as false.
                switch (iDataTypeId)
                {
                    case (int)FDataType.BigInteger:
                        // The entered value is compared as a decimal against bounds parsed as
                        // Int64. Example: 15 with bounds "10" and "20" is true. A bound such as
                        // "1.5" throws, and the method returns false.
                        if (Convert.ToDecimal(objValueEntered) >= Convert.ToInt64(strFromValue) && Convert.ToDecimal(objValueEntered) <= Convert.ToInt64(strToValue))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case (int)FDataType.Boolean:
                        // Only strFromValue is used. Both sides must parse as Boolean text such as
                        // "True", or the conversion throws and the method returns false.
                        if (Convert.ToBoolean(objValueEntered) == Convert.ToBoolean(strFromValue))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case (int)FDataType.Date:
                    case (int)FDataType.DateTime:
                    case (int)FDataType.DateTime2:
                    case (int)FDataType.DateTimeOffset:
                        break;
                    case (int)FDataType.LargeDecimal:
                        break;
                    case (int)FDataType.StrongDecimal:
                        // Both sides are rounded to an integer before comparing, with midpoints
                        // going to the even number. Example: "2.6" and "3" both become 3 and
                        // match, while "2.5" becomes 2.
                        if (Convert.ToInt32(Convert.ToDecimal(objValueEntered)) == Convert.ToInt32(Convert.ToDecimal(strFromValue)))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case (int)FDataType.SmallDecimal:
                        // The range is inclusive with decimal bounds. Example: 4.75 with bounds
                        // "4.5" and "5" is true.
                        if (Convert.ToDecimal(objValueEntered) >= Convert.ToDecimal(strFromValue) && Convert.ToDecimal(objValueEntered) <= Convert.ToDecimal(strToValue))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case (int)FDataType.Time:
                        // The entered value must parse as a whole number. Text with a colon or
                        // decimal point throws and returns false.
                        if (Convert.ToInt32(objValueEntered) == Convert.ToInt32(strFromValue))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    case (int)FDataType.Integer:
                        // Bounds are parsed as Int32, so values beyond that range, or fractional
                        // bounds, throw and the method returns false.
                        if (Convert.ToDecimal(objValueEntered) >= Convert.ToInt32(strFromValue) && Convert.ToDecimal(objValueEntered) <= Convert.ToInt32(strToValue))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case (int)FDataType.Enum:
                        // The stored enum value is compared as an integer with strFromValue.
                        // strToValue is ignored.
                        if (Convert.ToInt32(objValueEntered) == Convert.ToInt32(strFromValue))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case (int)FDataType.Memo:
                        // string.Compare here is case-sensitive and uses the current culture.
                        // Example: "Yes" and "yes" do not match.
                        if (string.Compare(objValueEntered.ToString(), strFromValue) == 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case (int)FDataType.Text:
                        // Text follows the same rule as Memo: an exact, case-sensitive match
                        // against strFromValue.
                        if (string.Compare(objValueEntered.ToString(), strFromValue) == 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case (int)FDataType.Email:
                        break;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
    }
}
