/*
 * Loads pending recurring-journal postings that are not yet posted (no voucher number) and match
 * the confirm-before-posting flag, and copies them into a DataStructs.SalesForecasting object. Any
 * exception yields null, and the opened connection is closed in finally.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.CoreTransaction.BL
{
    internal class SalesForecasting
    {
        /// <summary>
        /// Reassigned on every call to the database for the company passed in.
        /// </summary>
        private Database objDB;

        public Focus.CoreTransaction.DataStructs.SalesForecasting LoadSalesForecastingDetails(int iCompanyId, bool bIsConfirm)
        {

            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            using (DbConnection objDBConnection = objDB.CreateConnection())
            {
                objDBConnection.Open();

                try
                {


                    Focus.CoreTransaction.DataStructs.SalesForecasting objLMDS = new Focus.CoreTransaction.DataStructs.SalesForecasting();
                    // bIsConfirm is written as 1 or 0. The sVoucherNo IS NULL filter means every
                    // returned row computes IsPosted as 0.
                    string sQuery = string.Format(@"Select Distinct tCore_PostRJHeader.iHeaderId  ,Case When isnull(sVoucherNo,'')='' then 0 else 1 end IsPosted,
                                                                                       tCore_RecurringJournalDetails.iVoucherType ,tCore_RecurringJournalDetails.iTemplateId ,sDescription,
                                                                                       tCore_PostRJHeader.iDate ,(tCore_RecurringJournalDetails.mAmt) Amount ,iPostingValue,
                                                                                       dbo.fCore_GetRJReverseDate(tCore_PostRJHeader.iDate ,iRecFreqTypeId,iReqFreqTypeValue,iReverse) As iReverseDate
                                                                                from   tCore_PostRJHeader  inner join 
                                                                                       tCore_PostRJDetails on tCore_PostRJHeader.iHeaderId =tCore_PostRJDetails.iHeaderId  inner join
                                                                                       tCore_RecurringJournalDetails on tCore_RecurringJournalDetails.iRJDetailsId=tCore_PostRJHeader.iRJDetailsId
                                                                                where  tCore_PostRJHeader.IsConfirmBeforePosting ={0} and tCore_PostRJHeader.sVoucherNo is null  ", bIsConfirm ? 1 : 0);
                    DbCommand dbComSFPM = objDB.GetSqlStringCommand(sQuery);
                    using (IDataReader drdReader = objDB.ExecuteReader(dbComSFPM))
                    {
                    // Every row writes into the same objLMDS, so the last row's values are the
                    // ones returned. With no rows, the object keeps its default values.
                    while (drdReader.Read())
                    {



                        objLMDS.Plan = (drdReader["iHeaderId"].ToString());
                        objLMDS.RevisionId = Convert.ToInt32(drdReader["IsPosted"]);
                        objLMDS.Year = Convert.ToBoolean(drdReader["iVoucherType"]);
                        objLMDS.Period = Convert.ToInt32(drdReader["iTemplateId"]);
                        objLMDS.SForecastId = Convert.ToInt32(drdReader["sDescription"]);
                        objLMDS.BasedOn = Convert.ToInt32(drdReader["iDate"]);
                        objLMDS.Active = Convert.ToBoolean(drdReader["Amount"]);


                    }
                    // The reader is closed before returning, and is also disposed if an exception
                    // happens first.
                    drdReader.Close();
                    }

                    return objLMDS;
                }
                catch (SqlException SQLexc)
                {
                    // Both catch blocks discard the exception text and return null, so callers see
                    // only a null result.
                    SQLexc.ToString();
                    return null;
                }
                catch (Exception exc)
                {
                    exc.ToString();
                    return null;
                }
                finally
                {
                    objDBConnection.Close();
                }
            }

        }
    }
}
