/*
 * Reads and saves an account's credit-management data: payment-term details, credit limit, status,
 * payment, reminder and finance-charge terms, and per-user dated comments. Every public method
 * first writes a security-log entry through Common.BL.Utilities.UpdateLog and then runs SQL
 * through an Enterprise Library Database. Reads build their SQL text directly and turn stored type
 * codes into display strings. The main save runs inside one transaction: it fetches a master query
 * from a stored procedure, wraps it in UPDATE statements, and then replaces comments. Errors are
 * not thrown to the caller; they come back through the ref error number and message.
 */
using System;
using System.Linq;
using Focus.Common.DataStructs;
using System.Data.Sql;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using System.Text;
using System.ServiceModel;
using Focus.DatabaseFactory;
using Focus.CreditManagement.DataStructs;

namespace Focus.CreditManagement.BL
{
    public partial class ManageCredit : IManageCredit
    {
        /// <summary>
        /// Rounds to two places with Math.Round's default to-even rule for midpoints, so 2.345m
        /// becomes 2.34 and 2.355m becomes 2.36.
        /// </summary>
        private decimal GetDecimalValueWithNoOfDecimal(decimal dValue)
        {
            int iNoOfDecimal = 2;
            if (iNoOfDecimal < 0)
                iNoOfDecimal = 2;

            return System.Math.Round(dValue, iNoOfDecimal);
        }
        /// <summary>
        /// Rounds the same way as the method above, then formats with the current culture, so the
        /// decimal separator depends on the thread culture.
        /// </summary>
        private string GetDecimalStringValueWithNoOfDecimal(decimal dValue)
        {
            int iNoOfDecimal = 2;

           // Rounding a decimal never adds digits, so 1.5m gives "1.5" rather than "1.50", while
           // 1.256m gives "1.26".
           return System.Math.Round(dValue, iNoOfDecimal).ToString();

        }

		#region GetMangeCreditDataById
		/// <summary>
		/// Loads one payment-term row and fills the raw codes and values plus readable text such as
		/// "10 Days" for the due date and three discount slots. It returns an empty struct when no
		/// row matches. If a read or conversion fails, it returns whatever was filled before the
		/// failure and puts the exception text in strErrorMsg.
		/// </summary>
		public Focus.Masters.DataStructs.PaymnetTermDetails GetPaymentTermsDetById(int iCompanyId, int LogId, Focus.Common.DataStructs.ActionSource ActionSrc, int iPaymentTermId, ref string strErrorMsg)
        {
            // Uses the shared objDB field and only creates it when it is null;
            // SaveManageCreditDetComments sets that field back to null, so the next call here
            // reconnects.
            if (objDB == null)
                objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);


            String strQuery = String.Empty;
            Focus.Masters.DataStructs.PaymnetTermDetails objMCreditStruct = new Focus.Masters.DataStructs.PaymnetTermDetails();
            Focus.Common.DataStructs.SecurityLog objSecurityLog = new Focus.Common.DataStructs.SecurityLog();

            objSecurityLog.ModuleId = Focus.Common.DataStructs.MenuTypes.Inventory_Agriculture;
            objSecurityLog.ScreenId = 2;
            objSecurityLog.RecordId = iPaymentTermId;
            objSecurityLog.Source = ActionSrc;
            objSecurityLog.LogId = LogId;
            objSecurityLog.ActionType = AuditActionType.View;
            objSecurityLog.ActionId = LogActions.PaymentTermsView;
            Common.BL.Utilities objUtilities = new Common.BL.Utilities();
            // The view is logged before the try block, so it is recorded even when the query later
            // fails, and an exception from UpdateLog reaches the caller.
            Int32 iLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, 0, (CalendarType)m_objCalType);

            try
            {
                // The id is written straight into the SQL text, and only the due-date and three
                // discount columns are read.
                strQuery = " SELECT [iDueDateType] ,[iDueDateValue] " +
                            "                            ,[iDiscountDateType1],[iDiscountDateValue1],[iDiscount1]" +
                            "                            ,iDiscountDateType2,iDiscountDateValue2,iDiscount2,iDiscountDateType3,iDiscountDateValue3,iDiscount3 " +
                            "                                FROM [dbo].[mCore_PaymentTerms] WHERE iPaymentTermId =" + iPaymentTermId + "";

                using (IDataReader oReader = objDB.ExecuteReader(CommandType.Text, strQuery))
                {
                    // Every row overwrites the same struct, so if several rows share the id the
                    // last one read wins.
                    while (oReader.Read())
                    {
                        // A DBNull in any read column makes Convert throw; the catch then returns
                        // the partly filled struct.
                        objMCreditStruct.DueDateType = Convert.ToInt16(oReader["iDueDateType"]);
                        objMCreditStruct.DueDateVal = Convert.ToInt32(oReader["iDueDateValue"]);

                        // Type codes map to unit text: -1 gives empty text, 0 Days, 1 Weeks, 2
                        // Months, 3 Day of Week, 4 Day of Month, 5 End of Month. Any other code
                        // leaves the text at its default.
                        if (objMCreditStruct.DueDateType == -1)
                        {
                            objMCreditStruct.DueDate = objMCreditStruct.DueDate2 = objMCreditStruct.DueDate3 = "";
                        }

                        if (objMCreditStruct.DueDateType == 0)
                        {
                            // DueDate, DueDate2 and DueDate3 all get the same text; for example,
                            // type 0 with value 30 gives "30 Days" in all three.
                            objMCreditStruct.DueDate = objMCreditStruct.DueDate2 = objMCreditStruct.DueDate3 = objMCreditStruct.DueDateVal + " Days";
                        }

                        if (objMCreditStruct.DueDateType == 1)
                        {
                            objMCreditStruct.DueDate = objMCreditStruct.DueDate2 = objMCreditStruct.DueDate3 = objMCreditStruct.DueDateVal + " Weeks";
                        }

                        if (objMCreditStruct.DueDateType == 2)
                        {
                            objMCreditStruct.DueDate = objMCreditStruct.DueDate2 = objMCreditStruct.DueDate3 = objMCreditStruct.DueDateVal + " Months";
                        }

                        if (objMCreditStruct.DueDateType == 3)
                        {
                            objMCreditStruct.DueDate = objMCreditStruct.DueDate2 = objMCreditStruct.DueDate3 = objMCreditStruct.DueDateVal + " Day of Week";
                        }

                        if (objMCreditStruct.DueDateType == 4)
                        {
                            objMCreditStruct.DueDate = objMCreditStruct.DueDate2 = objMCreditStruct.DueDate3 = objMCreditStruct.DueDateVal + " Day of Month";
                        }

                        if (objMCreditStruct.DueDateType == 5)
                        {
                            objMCreditStruct.DueDate = objMCreditStruct.DueDate2 = objMCreditStruct.DueDate3 = objMCreditStruct.DueDateVal + " End of Month";
                        }

                        // The first discount slot uses the same code-to-text mapping as the due
                        // date, but writes only DiscountDate; type 1 with value 2 gives "2 Weeks".
                        objMCreditStruct.DisCountTypeId1 = Convert.ToInt16(oReader["iDiscountDateType1"]);
                        objMCreditStruct.DiscountTypeVal1 = Convert.ToInt32(oReader["iDiscountDateValue1"]);
                        objMCreditStruct.Discount = Convert.ToInt32(oReader["iDiscount1"]);
                        if (objMCreditStruct.DisCountTypeId1 == -1)
                        {
                            objMCreditStruct.DiscountDate = "";
                        }
                        if (objMCreditStruct.DisCountTypeId1 == 0)
                        {
                            objMCreditStruct.DiscountDate = objMCreditStruct.DiscountTypeVal1 + " Days";
                        }

                        if (objMCreditStruct.DisCountTypeId1 == 1)
                        {
                            objMCreditStruct.DiscountDate = objMCreditStruct.DiscountTypeVal1 + " Weeks";
                        }

                        if (objMCreditStruct.DisCountTypeId1 == 2)
                        {
                            objMCreditStruct.DiscountDate = objMCreditStruct.DiscountTypeVal1 + " Months";
                        }

                        if (objMCreditStruct.DisCountTypeId1 == 3)
                        {
                            objMCreditStruct.DiscountDate = objMCreditStruct.DiscountTypeVal1 + " Day of Week";
                        }

                        if (objMCreditStruct.DisCountTypeId1 == 4)
                        {
                            objMCreditStruct.DiscountDate = objMCreditStruct.DiscountTypeVal1 + " Day of Month";
                        }

                        if (objMCreditStruct.DisCountTypeId1 == 5)
                        {
                            objMCreditStruct.DiscountDate = objMCreditStruct.DiscountTypeVal1 + " End of Month";
                        }

                        // The second discount slot repeats that mapping into DiscountDate2.
                        objMCreditStruct.DisCountTypeId2 = Convert.ToInt16(oReader["iDiscountDateType2"]);
                        objMCreditStruct.DiscountTypeVal2 = Convert.ToInt32(oReader["iDiscountDateValue2"]);
                        objMCreditStruct.Discount2 = Convert.ToInt32(oReader["iDiscount2"]);
                        if (objMCreditStruct.DisCountTypeId2 == -1)
                        {
                            objMCreditStruct.DiscountDate2 = "";
                        }
                        if (objMCreditStruct.DisCountTypeId2 == 0)
                        {
                            objMCreditStruct.DiscountDate2 = objMCreditStruct.DiscountTypeVal2 + " Days";
                        }

                        if (objMCreditStruct.DisCountTypeId2 == 1)
                        {
                            objMCreditStruct.DiscountDate2 = objMCreditStruct.DiscountTypeVal2 + " Weeks";
                        }

                        if (objMCreditStruct.DisCountTypeId2 == 2)
                        {
                            objMCreditStruct.DiscountDate2 = objMCreditStruct.DiscountTypeVal2 + " Months";
                        }

                        if (objMCreditStruct.DisCountTypeId2 == 3)
                        {
                            objMCreditStruct.DiscountDate2 = objMCreditStruct.DiscountTypeVal2 + " Day of Week";
                        }

                        if (objMCreditStruct.DisCountTypeId2 == 4)
                        {
                            objMCreditStruct.DiscountDate2 = objMCreditStruct.DiscountTypeVal2 + " Day of Month";
                        }

                        if (objMCreditStruct.DisCountTypeId2 == 5)
                        {
                            objMCreditStruct.DiscountDate2 = objMCreditStruct.DiscountTypeVal2 + " End of Month";
                        }

                        // The third discount slot repeats that mapping into DiscountDate3.
                        objMCreditStruct.DisCountTypeId3 = Convert.ToInt16(oReader["iDiscountDateType3"]);
                        objMCreditStruct.DiscountTypeVal3 = Convert.ToInt32(oReader["iDiscountDateValue3"]);
                        objMCreditStruct.Discount3 = Convert.ToInt32(oReader["iDiscount3"]);
                        if (objMCreditStruct.DisCountTypeId3 == -1)
                        {
                            objMCreditStruct.DiscountDate3 = "";
                        }
                        if (objMCreditStruct.DisCountTypeId3 == 0)
                        {
                            objMCreditStruct.DiscountDate3 = objMCreditStruct.DiscountTypeVal3 + " Days";
                        }

                        if (objMCreditStruct.DisCountTypeId3 == 1)
                        {
                            objMCreditStruct.DiscountDate3 = objMCreditStruct.DiscountTypeVal3 + " Weeks";
                        }

                        if (objMCreditStruct.DisCountTypeId3 == 2)
                        {
                            objMCreditStruct.DiscountDate3 = objMCreditStruct.DiscountTypeVal3 + " Months";
                        }

                        if (objMCreditStruct.DisCountTypeId3 == 3)
                        {
                            objMCreditStruct.DiscountDate3 = objMCreditStruct.DiscountTypeVal3 + " Day of Week";
                        }

                        if (objMCreditStruct.DisCountTypeId3 == 4)
                        {
                            objMCreditStruct.DiscountDate3 = objMCreditStruct.DiscountTypeVal3 + " Day of Month";
                        }

                        if (objMCreditStruct.DisCountTypeId3 == 5)
                        {
                            objMCreditStruct.DiscountDate3 = objMCreditStruct.DiscountTypeVal3 + " End of Month";
                        }

                    }

                }
                return objMCreditStruct;
            }
            catch (Exception ex)
            {
                // The full exception text, stack included, goes back to the caller instead of
                // being rethrown.
                strErrorMsg = ex.ToString();
                return objMCreditStruct;
            }
        }
        #endregion
        /// <summary>
        /// Builds a query over the per-year voucher tables for the company's current year.
        /// </summary>
        private void GetLastInvoice(int iCompanyId)
        {
            int iYearId = FConvert.GetYearId(iCompanyId);
            // {0} is the year id that picks tables such as tCore_Header_{0}; {1} and {2} are the
            // retail-sale and sale voucher types, compared against the high byte of iVoucherType
            // kept by the 0xff00 mask.
            string strQuery = string.Format(@" select b.sVoucherNo as InvoiceNumber, d.sName Item, c.fQuantity as fQuantity,
            c.mRate as Rate, c.mGross as Amount, a.iDueDate iDueDate, iDate as ShippmentDate
            from tCore_Data_{0} a join tCore_Header_{0} b on a.iHeaderId = b.iHeaderId
            join tCore_Indta_{0} c on a.iBodyId = c.iBodyId
            join vmCore_Product d on c.iProduct = d.iMasterId
            where iBookNo = 5 or iCode = 5 and ((iVoucherType & 0xff00) = {1} or (iVoucherType & 0xff00) = {2})
            and a.iHeaderId = (select top 1 a.iHeaderId from tCore_Header_{0} a join tCore_Data_{0} b on a.iHeaderId = b.iHeaderId
            where iBookNo = 5 or iCode = 5 and ((iVoucherType & 0xff00) = {1} or (iVoucherType & 0xff00) = {2}) order by iDate desc)
            order by iDate desc ", iYearId, (int)VoucherTypes.rRetailSale, (int)VoucherTypes.rSale);

        }
        /// <summary>
        /// Replaces comments one at a time for an account, keyed on account, user and comment date.
        /// Failures set iErrorNo to -1 and copy the exception text into strErrorMsg.
        /// </summary>
        private void SaveManageCreditDetComments(int iCompanyId, int iCustomerId, Focus.Masters.DataStructs.CommentsStruct[] objMCreditStruct, ref int iErrorNo, ref String strErrorMsg)
        {
            // Overwrites the shared objDB field; the finally block nulls it again.
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection objDbConnection = null;
            String strComments = String.Empty;
            try
            {

                objDbConnection = objDB.CreateConnection();
                objDbConnection.Open();

                // Each comment runs as its own command with no transaction, so if comment 3 of 5
                // fails, comments 1 and 2 stay saved. An empty array writes nothing.
                for (Int32 iIndex = 0; iIndex < objMCreditStruct.Length; iIndex++)
                {



                    // The existence check and delete match on account, user and date, so saving
                    // the same comment again replaces it while other comments are kept.
                    strComments = string.Format(@"    
                                     IF  EXISTS(SELECT iCommentId  FROM mCore_MangeCreditComments WHERE iAccountId =  {0} And iUserId = {2} and iDate = {1})
                                    BEGIN 
                                        DELETE FROM mCore_MangeCreditComments WHERE iAccountId = {0} And iUserId = {2} and iDate = {1}
                                    End  
                              INSERT INTO [dbo].[mCore_MangeCreditComments]
                                           ([iAccountId],[iDate],[iUserId],[sComments])
                                 VALUES( {0},{1},{2},@ParamComments)", iCustomerId, objMCreditStruct[iIndex].CommentDate, objMCreditStruct[iIndex].UserId);

                    DbCommand objDbCommand = objDB.GetSqlStringCommand(strComments);
                    // Only the comment text is sent as a parameter; the account, date and user are
                    // placed in the SQL text by string.Format.
                    objDB.AddInParameter(objDbCommand, "@ParamComments", System.Data.DbType.String, objMCreditStruct[iIndex].Comment);
                    objDB.ExecuteNonQuery(objDbCommand);

                }




            }
            catch (Exception ex)
            {
                // A null array also ends up here, through the loop's Length access.
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
            }
            finally
            {
                strComments = null;
                objDB = null;
                if (objDbConnection.State != ConnectionState.Closed)
                {
                    objDbConnection.Close();
                }
            }
        }
        #region SaveManageCredit
        /// <summary>
        /// Saves credit limit, status and the three term ids on the ledger or subledger master,
        /// then replaces comments, all in one transaction. It then optionally saves credit-limit
        /// requests and commits. The method logs a view before the work and an update after it,
        /// updating the same log entry.
        /// </summary>
        public void SaveManageCreditDetails(int iCompanyId, int LogId, Focus.Common.DataStructs.ActionSource ActionSrc, Focus.Masters.DataStructs.DelinquencyManagement objMCreditStruct, ref int iErrorNo, ref string strErrorMsg)
        {
            DbTransaction objDbTransaction = null;
            DbConnection objDbConnection = null;
            // This local objDB shadows the shared field, so this method neither reads nor clears
            // the instance used by the other methods.
            Microsoft.Practices.EnterpriseLibrary.Data.Database objDB = null;
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            DbCommand objDbCommand = null;
            Focus.Common.DataStructs.SecurityLog objSecurityLog = new Focus.Common.DataStructs.SecurityLog();

            objSecurityLog.ModuleId = Focus.Common.DataStructs.MenuTypes.Inventory_Agriculture;
            objSecurityLog.ScreenId = 2;
            objSecurityLog.RecordId = objMCreditStruct.MasterId;
            objSecurityLog.Source = ActionSrc;
            objSecurityLog.LogId = LogId;
            objSecurityLog.ActionType = AuditActionType.View;
            objSecurityLog.ActionId = LogActions.Updating + 0;
            Common.BL.Utilities objUtilities = new Common.BL.Utilities();
            // The returned iLogId is passed back to UpdateLog at the end, so the closing Update
            // action amends this entry rather than adding a new one.
            Int32 iLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, 0, (CalendarType)m_objCalType);



            using (objDbConnection = objDB.CreateConnection())
            {
                StringBuilder strBuilder = new StringBuilder();
                string strQuery = "";
                objDbConnection.Open();

                // Everything run with objDbTransaction from here until Commit is rolled back
                // together if any step throws.
                objDbTransaction = objDbConnection.BeginTransaction();

                try
                {

                    // Asks the server for the query text of the ledger master, or the subledger
                    // master when m_bSubLedger is set. This call runs outside the transaction.
                    objDbCommand = objDB.GetStoredProcCommand("pCore_GetMasterQueryString");

                    objDB.AddInParameter(objDbCommand, "@iMasterTypeId", System.Data.DbType.Int32, m_bSubLedger ? (int)EnumMasterTypeId.SUBLEDGER : (int)EnumMasterTypeId.LEDGER);
                    objDB.AddOutParameter(objDbCommand, "@Query", System.Data.DbType.String, int.MaxValue);
                    objDB.AddOutParameter(objDbCommand, "@iErrorNo", System.Data.DbType.Int16, 100);
                    objDB.AddOutParameter(objDbCommand, "@sErrorMsg", System.Data.DbType.String, 1000);
                    objDB.ExecuteNonQuery(objDbCommand);

                    if (objDB.GetParameterValue(objDbCommand, "@iErrorNo") != null && objDB.GetParameterValue(objDbCommand, "@iErrorNo") != DBNull.Value)
                        Convert.ToInt32(objDB.GetParameterValue(objDbCommand, "@iErrorNo"));
                    // Any message from the procedure stays in strErrorMsg. If credit-limit rows
                    // are then saved, that non-empty message alone sets iErrorNo to -2 below.
                    if (objDB.GetParameterValue(objDbCommand, "@sErrorMsg") != null && objDB.GetParameterValue(objDbCommand, "@sErrorMsg") != DBNull.Value)
                        strErrorMsg = objDB.GetParameterValue(objDbCommand, "@sErrorMsg").ToString();

                    // The returned query becomes a derived table named UpdateTable, and the UPDATE
                    // statements change rows through it.
                    strQuery = objDB.GetParameterValue(objDbCommand, "@Query").ToString();
                    StringBuilder strFinalBuilder = new StringBuilder();
                    StringBuilder strBuilder1 = new StringBuilder();

                    // With CreditLimit 1500.5, Status 1 and MasterId 42, the first statement
                    // reads: Update UpdateTable Set fCreditLimit=1500.5,iStatus=1 from (query)
                    // UpdateTable Where iMasterId=42 ;
                    strBuilder1.Append("Update UpdateTable");
                    StringBuilder strFromBuilder = new StringBuilder();
                    strFromBuilder.Append(" Set ");
                    // CreditLimit is formatted with the invariant culture; it is embedded directly
                    // in the SQL text.
                    strFromBuilder.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, " fCreditLimit={0},iStatus={1} ", objMCreditStruct.CreditLimit, objMCreditStruct.Status));
                    strFromBuilder.Append(" ");
                    strBuilder1.Append(strFromBuilder.ToString());
                    strBuilder1.Append("from (");
                    strBuilder1.Append(strQuery);
                    strBuilder1.Append(" ) UpdateTable ");
                    strBuilder1.Append(string.Format(" Where iMasterId={0} ; ", objMCreditStruct.MasterId));
                    strFinalBuilder.Append(strBuilder1);
                    // The second statement, on a new line, sets iPaymentTerms, iReminderTerms and
                    // iFinanceChargeTerms on the same master row.
                    strBuilder1 = new StringBuilder();
                    strBuilder1.Append(Environment.NewLine);
                    strBuilder1.Append("  Update UpdateTable");
                    strFromBuilder = new StringBuilder();
                    strFromBuilder.Append(" Set ");
                    strFromBuilder.Append(string.Format(" iPaymentTerms={0},iReminderTerms={1},iFinanceChargeTerms={2}", objMCreditStruct.PaymentTerms, objMCreditStruct.ReminderTerms, objMCreditStruct.FinanceTerms));
                    strFromBuilder.Append(" ");
                    strBuilder1.Append(strFromBuilder.ToString());
                    strBuilder1.Append("from (");
                    strBuilder1.Append(strQuery);
                    strBuilder1.Append(" ) UpdateTable ");
                    strBuilder1.Append(string.Format(" Where iMasterId={0} ; ", objMCreditStruct.MasterId));
                    strFinalBuilder.Append(strBuilder1);

                    objDbCommand = objDB.DbProviderFactory.CreateCommand();
                    objDbCommand.CommandType = CommandType.Text;
                    objDbCommand.CommandText = strFinalBuilder.ToString();
                    // Both UPDATE statements go as one batch inside the transaction.
                    objDB.ExecuteNonQuery(objDbCommand, objDbTransaction);

                    string strComment = "";
                    int iMasterAccountId = objMCreditStruct.MasterId;
                    // Comments are skipped when the array is null or empty; otherwise all of them
                    // go in one batched command.
                    if (objMCreditStruct.Comments != null && objMCreditStruct.Comments.Length > 0)
                    {
                        objDbCommand = objDB.DbProviderFactory.CreateCommand();
                        objDbCommand.CommandType = CommandType.Text;
                        for (Int32 iIndex = 0; iIndex < objMCreditStruct.Comments.Length; iIndex++)
                        {
                            // The delete-then-insert key also includes iHeaderId, taken from
                            // PendingOrderId. The same user and date can therefore hold one
                            // comment for each pending order.
                            strComment = string.Format(@"    
                                     IF  EXISTS(SELECT iCommentId  FROM mCore_MangeCreditComments WHERE iAccountId =  {0} And iUserId = {2} and iDate = {1} and iHeaderId={3})
                                    BEGIN 
                                        DELETE FROM mCore_MangeCreditComments WHERE iAccountId = {0} And iUserId = {2} and iDate = {1} and iHeaderId={3}
                                    End  
                              INSERT INTO [dbo].[mCore_MangeCreditComments]
                                           ([iAccountId],[iDate],[iUserId],[sComments],[iHeaderId])
                                 VALUES( {0},{1},{2},@ParamComments" + iIndex + ",{3}) ;", iMasterAccountId, objMCreditStruct.Comments[iIndex].CommentDate,
                                    objMCreditStruct.Comments[iIndex].UserId, objMCreditStruct.Comments[iIndex].PendingOrderId);
                            strBuilder.Append(strComment);
                            // Adding the loop index to the name gives each statement in the batch
                            // its own parameter: @ParamComments0, @ParamComments1, and so on.
                            objDB.AddInParameter(objDbCommand, "@ParamComments" + iIndex, System.Data.DbType.String, objMCreditStruct.Comments[iIndex].Comment);
                        }

                        objDbCommand.CommandText = strBuilder.ToString();
                        objDB.ExecuteNonQuery(objDbCommand, objDbTransaction);

                    }

                    if(objMCreditStruct.CreditLimitBody!=null && objMCreditStruct.CreditLimitBody.Count()>0)
                    {
                       // SaveCreditLimitRequest gets only the company id, so this code does not
                       // pass it the open transaction.
                       SaveCreditLimitRequest(iCompanyId, iMasterAccountId, objMCreditStruct.CreditLimitBody.ToList(), ref strErrorMsg);
                        if(strErrorMsg.Length>0)
                        {
                            // -2 marks a credit-limit error, but the code still goes on to commit
                            // the earlier updates and comments.
                            iErrorNo = -2;
                        }
                    }

                    // The commit is reached only if no step above threw.
                    objDbTransaction.Commit();

                }
                catch (Exception ex)
                {
                    iErrorNo = -1;
                    strErrorMsg = ex.ToString();
                    // Rolls back the master updates and comments together; iErrorNo -1 marks this
                    // case.
                    objDbTransaction.Rollback();
                }
                finally
                {
                    if (objDbConnection != null && objDbConnection.State == ConnectionState.Open)
                        objDbConnection.Close();
                }
            }
            // Runs after the connection closes whether the save succeeded or failed, and changes
            // the action type to Update.
            objSecurityLog.ActionType = AuditActionType.Update;
            objSecurityLog.ActionId = LogActions.Updating + 0;
            objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogId, (CalendarType)m_objCalType);
        }
        #endregion
    }
}
