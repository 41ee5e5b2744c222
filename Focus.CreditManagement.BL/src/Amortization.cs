/*
 * Saves an amortization record and its tagged detail rows in one transaction. It then builds a
 * recurring journal template from the same data, saves a recurring journal definition that points
 * at that template, and writes the definition's intermediate-table details. Only the first step
 * runs inside the transaction, so a later failure returns false but leaves the amortization rows
 * saved. Errors come back through iErrorNo and strErrorMsg: -1 for exceptions, -2 for a template
 * save failure, or whatever the journal save sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CreditManagement.BL
{
    public class Amortization
    {
        /// <summary>
        /// Supplies the calendar for every "today" value written here, including the unique suffix
        /// of the template and journal names.
        /// </summary>
        public CalendarType m_objCalType;

        public bool SaveAmortization(int iCompanyId, DataStructs.Amortization objAmortization, ref int iErrorNo, ref string strErrorMsg)
        {
            

            Microsoft.Practices.EnterpriseLibrary.Data.Database m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);

            System.Data.Common.DbConnection connection = m_objDB.CreateConnection();
            connection.Open();
            System.Data.Common.DbTransaction transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
            bool bCommitted = false;

            try
            {
                #region Saving Amortization into Amortizauon Table

                string strSql;

                // The template id and confirm-before-posting columns are stored as 0. Placeholder
                // {11}, today's date, fills both the created and modified dates.
                strSql = string.Format(@"INSERT INTO mCore_Amortization
                         (iStartingDate, iEndingDate, iAccountId, iReverseAccountId, mAmt, iRecFreqTypeId, iReqFreqTypeValue, 
                        iReverse, iVoucherType, iTemplateId, bConfirmBeforePosting, iCreatedDate, iModifiedDate)
                            VALUES        ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{11}); select Scope_Identity()", objAmortization.FromDate, objAmortization.ToDate, objAmortization.Account, objAmortization.ReversalAccount, objAmortization.Amount, objAmortization.RecurringFreqTypeId, objAmortization.RecurringFreqTypeValue, objAmortization.ReverseId, objAmortization.VoucherTypeId, 0, 0, new Focus.Common.DataStructs.Date().GetToday(m_objCalType).Value);

                int iAmortizationId = Convert.ToInt32(m_objDB.ExecuteScalar(transaction, System.Data.CommandType.Text, strSql));

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < objAmortization.lstdetails.Count(); i++)
                {
                    // Detail rows with TagId 0 are skipped here and again when the template
                    // details are built.
                    if (objAmortization.lstdetails[i].TagId != 0)
                    {
                        sb.Append(string.Format(@"INSERT INTO mCore_AmortizationDetails
                         (iAmortizationId, iTAgId, iPercent, mAmount) VALUES        ({0},{1},{2},{3}) ;", iAmortizationId, objAmortization.lstdetails[i].TagId, objAmortization.lstdetails[i].percentage, objAmortization.lstdetails[i].Amount));
                    }
                }

                // With no tagged details the batch is empty text, which is not executed.
                if (sb.Length > 0)
                    m_objDB.ExecuteNonQuery(transaction, System.Data.CommandType.Text, sb.ToString());

                // The commit happens before template creation, and bCommitted stops the catch
                // block from rolling back an already committed transaction.
                transaction.Commit();
                bCommitted = true;

                #endregion

                #region Create template and reccuring journal definition


                // Today's date combined with the current time gives a value that makes the
                // generated names unique. For example, voucher type 5 yields "RjTemplate_5_"
                // followed by T.Value.
                FDateTime T = new FDateTime(new Date(m_objCalType).GetToday(m_objCalType).Value, new Time(DateTime.Now).Value, m_objCalType);

                long l_iToday = T.Value;

                Focus.CreditManagement.DataStructs.CreateTemplate CreateTemplateObj = new Focus.CreditManagement.DataStructs.CreateTemplate();
                CreateTemplateObj.TemplateNo = "RjTemplate_" + objAmortization.VoucherTypeId + "_" + l_iToday;
                CreateTemplateObj.VoucherTypeId = objAmortization.VoucherTypeId;
                CreateTemplateObj.ValueId = 1;
                CreateTemplateObj.AccountId = 0;
                CreateTemplateObj.ContraAccountId = objAmortization.ReversalAccount;

                // The voucher type id is cast to byte unchecked, so values above 255 wrap; for
                // example, 300 becomes 44.
                List<Focus.CreditManagement.DataStructs.CTTags> lstTags = new List<Focus.CreditManagement.DataStructs.CTTags> { 
                   new Focus.CreditManagement.DataStructs.CTTags(){FieldId = objAmortization.Account, TagType =(byte) objAmortization.VoucherTypeId, FieldValue = 1}
                };

                Focus.CreditManagement.DataStructs.CTTags[] bodyTags = null;


                List<Focus.CreditManagement.DataStructs.CTTags> List = new List<Focus.CreditManagement.DataStructs.CTTags>();
                List.Add(new Focus.CreditManagement.DataStructs.CTTags() { FieldId = objAmortization.Account, TagType = (byte)objAmortization.VoucherTypeId, FieldValue = 1 });

                bodyTags = null;

                Focus.CreditManagement.DataStructs.CTTags[] cttag = List.ToArray();
                var lb = new List<Focus.CreditManagement.DataStructs.CTTags[]>();
                // The array has room for one tag, matching the single entry in List. Each loop
                // pass adds the same array reference to lb.
                bodyTags = new Focus.CreditManagement.DataStructs.CTTags[1];
                for (int m = 0; m < cttag.Length; m++)
                {
                    bodyTags[m] = new Focus.CreditManagement.DataStructs.CTTags();
                    bodyTags[m].FieldId = cttag[m].FieldId;
                    bodyTags[m].TagType = cttag[m].TagType;
                    bodyTags[m].FieldValue = cttag[m].FieldValue;
                    lb.Add(bodyTags);
                }
                CreateTemplateObj.CTBodyTags = lb.ToList();


                CreateTemplateObj.CTTags = lstTags.ToList();

                var lstTemplateDetails = new List<Focus.CreditManagement.DataStructs.CreateTemplateDetails>();

                
                for (int i = 0; i < objAmortization.lstdetails.Count();i++ )
                {
                    if (objAmortization.lstdetails[i].TagId != 0)
                    {
                        // Each tagged detail becomes a template line, with the percentage as Value
                        // and the detail amount as Credit on the amortization account.
                        lstTemplateDetails.Add(new Focus.CreditManagement.DataStructs.CreateTemplateDetails()
                        {
                            Value = (decimal)objAmortization.lstdetails[i].percentage,
                            AccountTagId = objAmortization.lstdetails[i].TagId,
                            AccountId = objAmortization.Account,
                            PostingType = 0,
                            Credit = objAmortization.lstdetails[i].Amount
                        });
                    }
                }

                CreateTemplateObj.CreateTemplateDetails = lstTemplateDetails.ToArray();

                RecurringJournal recJournal = new RecurringJournal();

                int templateId = recJournal.SaveCreateTemplateDetails(iCompanyId, CreateTemplateObj, ref iErrorNo, ref strErrorMsg);
                // A template error is turned into -2 with a prefixed message and ends the save.
                if (iErrorNo < 0) { iErrorNo = -2; strErrorMsg = "Error while saving Recurring Journal Template : " + strErrorMsg; return false; }

                // The template id is read back from the object after SaveCreateTemplateDetails has
                // run.
                int newtemplateId = CreateTemplateObj.TemplateId;


                #endregion

                #region Autosaving of Recurring Journal


                int iCompanyId1 = iCompanyId;

                DataStructs.RecurringJournalHeader objrecurringJournalHeaderObj = new Focus.CreditManagement.DataStructs.RecurringJournalHeader();



                // The journal code uses the same voucher type and time suffix as the template
                // name.
                objrecurringJournalHeaderObj.RJCode = "RecJnDef_" + objAmortization.VoucherTypeId + "_" + l_iToday;

                Focus.CreditManagement.DataStructs.RecurringJournalDetails recurringJournalDetails = new Focus.CreditManagement.DataStructs.RecurringJournalDetails();

                recurringJournalDetails.StartingDate = objAmortization.FromDate;
                recurringJournalDetails.EndingDate = objAmortization.ToDate;
                recurringJournalDetails.PostingValue = 1;
                recurringJournalDetails.RecurringFreqTypeId = Convert.ToInt32(objAmortization.RecurringFreqTypeId);
                recurringJournalDetails.RecurringFreqTypeValue = Convert.ToInt32(objAmortization.RecurringFreqTypeValue);
                recurringJournalDetails.ReverseId = objAmortization.ReverseId;
                recurringJournalDetails.VoucherType = objAmortization.VoucherTypeId;
                recurringJournalDetails.TemplateId = newtemplateId;
                recurringJournalDetails.Amount = objAmortization.Amount;
                // The journal definition is set to confirm before posting, whereas the
                // amortization row stores 0 for that flag.
                recurringJournalDetails.ConfirmBeforePosting = true;
                


                var obj = new List<Focus.CreditManagement.DataStructs.RecurringJournalDetails>();
                obj.Add(recurringJournalDetails);
                objrecurringJournalHeaderObj.RJDetails = obj.ToArray();
                
                // Resets the error values so leftovers from the template step cannot fail the
                // check after the journal save.
                iErrorNo = 0; strErrorMsg = "";
                

                recJournal.SaveRecurringJournalDetails(iCompanyId, objrecurringJournalHeaderObj, ref iErrorNo, ref strErrorMsg);
                if (iErrorNo < 0) return false;

                int SrcCompanyId = 0;
                // The company id is passed as LogId and 0 as SrcCompanyId.
                int LogId = iCompanyId1;

                // Uses the RJDetailsId of the single journal detail, read after
                // SaveRecurringJournalDetails has run.
                recJournal.SaveRJIntermedeateTableDetails(iCompanyId, objrecurringJournalHeaderObj.RJDetails[0].RJDetailsId, SrcCompanyId, LogId, false, false);

                #endregion

                return true;
            }
            catch (Exception exp)
            {
                // The rollback runs only while the transaction is still uncommitted.
                if (!bCommitted) transaction.Rollback();
                // Any exception, including one from the template or journal steps after the
                // commit, is reported as -1 with its message.
                iErrorNo = -1;
                strErrorMsg = exp.Message;
                return false;
            }
            finally
            {
                // The connection is closed on success, on an early return and on failure alike.
                if (connection.State == System.Data.ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }
    }
}
