/*
 * Deletes, searches and exports letter-of-credit records in a company's database. Deletion first
 * checks the current year's transaction header table for any use of the LC and refuses if one
 * exists. Otherwise it marks the LC and its supporting documents deleted in one transaction, with
 * optional audit log calls before and after. Search returns LCs that are not deleted, matched by
 * partial voucher and LC numbers up to a date. Export unions queries for new, edited and deleted
 * LCs since the last sync and writes them to LetterOfCredit.xml, then appends master data for the
 * accounts and banks they reference. The instance fields objDB, objTrans, objUtilities and
 * objSecurityLog are reassigned by these methods on each call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.CreditManagement.DataStructs;
using Focus.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.DatabaseFactory;
using System.IO;
using System.Xml;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;

namespace Focus.CreditManagement.BL
{
    public partial class LetterOfCredit : ILetterOfCredit
    {
        #region Methods
        /// <summary>
        /// Returns -2 (also put in iErrorNo) when the LC is in use, -1 with the full exception text
        /// in strErrorMsg on any failure, and ReturnStatus.Success otherwise. Nothing is physically
        /// removed; rows are flagged so that the export's deleted branch can still find them.
        /// </summary>
        public int DeleteLCVoucherDetails(int iCompanyId, int iVoucherId, ref int iErrorNo, ref string strErrorMsg)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            int iAuditReturn = 0;
            // With auditing on, an Insert-type entry is logged before any check runs. Its return
            // value is kept in iAuditReturn and passed into the second UpdateLog call in the
            // finally block.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.Delete;
                objSecurityLog.ActionType = AuditActionType.Insert;
                objSecurityLog.ModuleId = MenuTypes.LetterOfCredit;
                objSecurityLog.RecordId = iVoucherId;
                objSecurityLog.ScreenId = (int)Screens.LetterOfCredit;
                objSecurityLog.LogId = iAuditLogId;
                objSecurityLog.Source = iAuditSource;
                iAuditReturn = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditReturn, m_objCalType);
            }
            using (DbConnection objConn = objDB.CreateConnection())
            {
                DbCommand objCmd;
                // Counts every header row in tCore_Header_2_{yearId} whose iLCNo equals this LC.
                // Only the table for the year id that FConvert.GetYearId returns is checked. For
                // example, with voucher 17 and year id 3, the query reads tCore_Header_2_3.
                string strQuery = string.Format("select  Count(Isnull(iLCNo,0))  from tCore_Header_2_{1} where iLCNo ={0}", iVoucherId, FConvert.GetYearId(iCompanyId));
                objCmd = objDB.GetSqlStringCommand(strQuery);
                // This early return comes before the try block, so the finally block's audit
                // update and the update statements do not run for an LC that is in use.
                if (Convert.ToInt32(objDB.ExecuteScalar(objCmd)) > 0)
                {
                    iErrorNo = -2;
                    strErrorMsg = "LC already used in transaction";
                    return -2;
                }
                objConn.Open();
                // The transaction makes both updates succeed or roll back together, so an LC never
                // ends up deleted while its supporting documents stay active, or the reverse.
                objTrans = objConn.BeginTransaction();
                StringBuilder strQry = new StringBuilder();
                try
                {
                    // Both statements go in one semicolon-separated batch. Supporting documents
                    // get bMarkDeleted=1 and the LC gets status 5, the value that search excludes
                    // and that export's deleted branch selects. iModifiedDate is stamped from
                    // FDateTime.NowLong with the instance calendar type, and export compares it
                    // against the last-sent time.
                    strQry.Append(string.Format("Update mCore_LCSupportingDocument set bMarkDeleted=1, iModifiedDate = {1} where iLetterOfCreditId = {0} ;", iVoucherId, new FDateTime().NowLong(m_objCalType)));
                    strQry.Append(string.Format("Update mCore_LetterOfCredit set iStatusID=5, iModifiedDate = {1} where iLetterOfCreditId = {0} ;", iVoucherId, new FDateTime().NowLong(m_objCalType)));
                    objCmd = objDB.GetSqlStringCommand(strQry.ToString());
                    objCmd.CommandText = strQry.ToString();
                    objDB.ExecuteNonQuery(objCmd, objTrans);
                    // The commit and close run only while the command's connection is still open.
                    if (objCmd.Connection.State != ConnectionState.Closed)
                    {
                        objTrans.Commit();
                        objCmd.Connection.Close();
                    }
                    return (int)ReturnStatus.Success;
                }
                catch (SqlException e)
                {
                    objTrans.Rollback();
                    strErrorMsg = e.ToString();
                    return iErrorNo = -1;
                }
                catch (Exception e)
                {
                    objTrans.Rollback();
                    strErrorMsg = e.ToString();
                    return iErrorNo = -1;
                }
                finally
                {
                    // Runs on both success and failure. The audit entry is switched to Update with
                    // RecordId 0 and Result -1 whatever the outcome of the delete.
                    if (bAuditLog)
                    {
                        objSecurityLog.ActionType = AuditActionType.Update;
                        objSecurityLog.RecordId = 0;
                        objSecurityLog.Result = -1;
                        iAuditReturn = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditReturn, m_objCalType);
                    }
                    objConn.Close();
                }
            }
        }

        /// <summary>
        /// Returns LCs not in status 5 whose voucher number and LC number contain the given text
        /// and whose iDate is at most the given iDate. For example, with "12", null and 500, rows
        /// with a voucher number containing 12 and iDate ≤ 500 match, and any non-null LC number
        /// matches. An empty list means no match.
        /// </summary>
        public List<LetterOfCreditStruct> SearchLC(string sVoucherNumber, int iDate, string strLCNumber, int iCompanyId)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            List<LetterOfCreditStruct> lstLetterOfCreditStruct = new List<LetterOfCreditStruct>();
            
            using (DbConnection objConn = objDB.CreateConnection())
            {
                DbCommand objCmd;
                LetterOfCreditStruct objLetterOfCreditStruct =null;
                objConn.Open();

                try
                {
                    // iDate is formatted into the SQL as an integer, while both text filters go in
                    // as parameters. sLCDescription is wrapped in IsNull so that the direct string
                    // cast on the reader gets '' instead of DBNull.
                    string strQry = string.Format(@"Select iLetterOfCreditId,sVoucherNo,iDate,sLCNumber,IsNull(sLCDescription,'') sLCDescription,iTransactionType,iAccountId,iIssueingBankId,
  iReceivingBankId,iDateOfIssue,iExpiryDate,iLCTypeId,mLCValue,iCurrencyId,mExchangeRate,
  iCreditLimitTypeId,iRevolvingTypeId,iStatusID  from mCore_LetterOfCredit where iStatusID<>5 and sVoucherNo like '%' + @VoucherNo + '%' and iDate <={0} and sLCNumber like '%' + @LCNumber + '%'", iDate);
                    objCmd = objDB.GetSqlStringCommand(strQry);
                    // A null filter becomes an empty string, so the pattern is '%%', which matches
                    // every non-null value in that column.
                    objDB.AddInParameter(objCmd, "@VoucherNo", DbType.String, sVoucherNumber ?? string.Empty);
                    objDB.AddInParameter(objCmd, "@LCNumber", DbType.String, strLCNumber ?? string.Empty);
                    IDataReader reader = objDB.ExecuteReader(objCmd);
                    while (reader.Read())
                    {
                        objLetterOfCreditStruct = new LetterOfCreditStruct();
                        // The (int) and (string) casts need the column to come back non-null and
                        // of exactly that type. The Convert calls accept other numeric types.
                        objLetterOfCreditStruct.VoucherID = (int)reader["iLetterOfCreditId"];
                        objLetterOfCreditStruct.VoucherNo = Convert.ToString(reader["sVoucherNo"]);
                        objLetterOfCreditStruct.Date = (int)reader["iDate"];
                        objLetterOfCreditStruct.LCNumber = (string)reader["sLCNumber"];
                        objLetterOfCreditStruct.LCDescription = (string)reader["sLCDescription"];
                        objLetterOfCreditStruct.TransactionType = Convert.ToInt16 (reader["iTransactionType"]);
                        objLetterOfCreditStruct.IssuedTo = (int)reader["iAccountId"];
                        objLetterOfCreditStruct.IssuingBank = (int)reader["iIssueingBankId"];
                        objLetterOfCreditStruct.ReceivingBank = (int)reader["iReceivingBankId"];
                        objLetterOfCreditStruct.DateOfIssue = (int)reader["iDateOfIssue"];
                        objLetterOfCreditStruct.Expiry = (int)reader["iExpiryDate"];
                        objLetterOfCreditStruct.LCType = Convert.ToInt16(reader["iLCTypeId"]);
                        objLetterOfCreditStruct.LCValue = Convert.ToDecimal(reader["mLCValue"]);
                        objLetterOfCreditStruct.CurrencyID = (int)reader["iCurrencyId"];
                        objLetterOfCreditStruct.ExchangeRate = Convert.ToDouble(reader["mExchangeRate"]);
                        objLetterOfCreditStruct.CreditLimitType = Convert.ToInt16(reader["iCreditLimitTypeId"]);
                        objLetterOfCreditStruct.RevolvingType = Convert.ToInt16(reader["iRevolvingTypeId"]);
                        objLetterOfCreditStruct.Status = Convert.ToInt16(reader["iStatusID"]);
                        lstLetterOfCreditStruct.Add(objLetterOfCreditStruct);
                    }
                    // There is no catch block, so read or cast errors propagate to the caller
                    // after the finally block closes the connection.
                    reader.Close();
                }
                finally
                {
                    objConn.Close();

                }
            }
            return lstLetterOfCreditStruct;
        }

        /// <summary>
        /// Exports LC changes for target location iToLocationId to an XML file. The flags bNew,
        /// bEdited and bDeleted on objLetterOfCreditSync choose which query parts are used. Its
        /// arrSyncStatusDetails[0].iMaxId and iLastSentDateTime are the watermarks from the
        /// previous export. Returns a new SyncStatus whose single details entry holds the current
        /// maximum id and whether any row was read, or null after an exception with the text in
        /// strErrorMsg.
        /// </summary>
        public SyncStatus ExportLetterOfCredit_old(SyncStatus objLetterOfCreditSync, int iToLocationId, long iStartDateTime, long iLastSentDateTime, int iCompanyID, ref string strErrorMsg, string strExportPath)
        {
            string strFilePath = string.Empty;
            // GetTempPath already ends with a separator, so the file name is appended directly. A
            // supplied path gets a backslash inserted, so "C:\Out" becomes
            // "C:\Out\LetterOfCredit.xml".
            if (strExportPath == "")
            {
                strFilePath = String.Format(@"{0}LetterOfCredit.xml", System.IO.Path.GetTempPath());
            }
            else
            {
                strFilePath = String.Format(@"{0}\LetterOfCredit.xml", strExportPath);
            }
            //write in xml
            bool bRemoveXml = true;
            // The writer is created outside both try blocks, so a failure to create the file
            // propagates to the caller instead of returning null.
            XmlWriter objWriter = XmlWriter.Create(strFilePath);
            objWriter.WriteStartDocument();
            objWriter.WriteStartElement("LetterOfCredit");
            List<SyncStatus> lstMasterSyncStatus = new List<SyncStatus>();
            SyncStatus objSync = new SyncStatus();
            objDB = DatabaseWrapper.GetDatabase(iCompanyID);
            List<LetterOfCreditStruct> lstLetterOfCreditStruct = new List<LetterOfCreditStruct>();
           
            long iCurrentMaxVoucherId = 0;
            // Reads the highest LC id under ReadUncommitted before querying changes; it becomes
            // the next iMaxId watermark. An empty table or a failed query leaves it at 0, because
            // the catch block is empty.
            try
            {
                string strGetMaxId = string.Format(@"select max(iLetterOfCreditId) MaxId from mCore_LetterOfCredit With (ReadUncommitted)");
                object objMaxVoucherId = objDB.ExecuteScalar(CommandType.Text, strGetMaxId.ToString());
                iCurrentMaxVoucherId = objMaxVoucherId != null && objMaxVoucherId != DBNull.Value ? Convert.ToInt64(objMaxVoucherId) : 0;
                objSync.arrSyncStatusDetails = new SyncStatusDetails[1] {new SyncStatusDetails{iMaxId=(int)iCurrentMaxVoucherId,
                                                                                   bStatus=false
                                                                                  }};
            }
            catch
            {
            }

            try
            {
                StringBuilder strSqlCommand = new StringBuilder();

                // New records are rows not created at, and not being edited by, the target
                // location, never modified (created equals modified), with an id above the last
                // watermark and created on or after iStartDateTime. For example, with iMaxId 40
                // and target 3, a row with id 41 from location 2 qualifies, but the same row from
                // location 3 does not.
                if (objLetterOfCreditSync.bNew)
                {
                    
                    strSqlCommand.Append(string.Format(@"Select iLetterOfCreditId,sVoucherNo,iDate,sLCNumber,sLCDescription,iTransactionType,iAccountId,iIssueingBankId,
                                                    iReceivingBankId,iDateOfIssue,iExpiryDate,iLCTypeId,mLCValue,iCurrencyId,mExchangeRate,
                                                    iCreditLimitTypeId,iRevolvingTypeId,iStatusID  ,
                                                    iLocationId,bEditedFrom,iCreatedDate,iModifiedDate,iSyncReceivedDate,iEditingLocation
                                                    from mCore_LetterOfCredit 
                                                    where iLocationId <> {1} and iEditingLocation <> {1} and 
                                                    iCreatedDate =iModifiedDate AND iLetterOfCreditId > {0} and isnull(iCreatedDate,0)>= {2}
                                                    ", objLetterOfCreditSync.arrSyncStatusDetails[0].iMaxId, iToLocationId, iStartDateTime));
                }
                // Edited records come from two selects. The first takes rows modified since
                // creation; the second takes rows flagged bEditedFrom=1. Both require a
                // modification after the last-sent time, or a sync receipt at or after it, and
                // both exclude status 5 and the target location. UNION drops rows that match both
                // selects.
                if (objLetterOfCreditSync.bEdited)
                {
                    // The union keyword is added only after an earlier part, so the combined text
                    // never begins with it.
                    if (strSqlCommand.ToString().Trim() != "")
                    {
                        strSqlCommand.Append(string.Format(@" union "));
                    }
                    strSqlCommand.Append(string.Format(@" 
                                                    Select iLetterOfCreditId,sVoucherNo,iDate,sLCNumber,sLCDescription,iTransactionType,iAccountId,iIssueingBankId,
                                                    iReceivingBankId,iDateOfIssue,iExpiryDate,iLCTypeId,mLCValue,iCurrencyId,mExchangeRate,
                                                    iCreditLimitTypeId,iRevolvingTypeId,iStatusID  ,
                                                    iLocationId,bEditedFrom,iCreatedDate,iModifiedDate,iSyncReceivedDate,iEditingLocation
                                                    from mCore_LetterOfCredit 
                                                    where iLocationId <> {1} and iEditingLocation <> {1} and
                                                    iCreatedDate <>iModifiedDate  and (iModifiedDate> {0} or 
                                                    isnull(iSyncReceivedDate,0)>= {0}) and iEditingLocation<> {1}
                                                    and iModifiedDate>= {2}
                                                     and isnull(iStatusID,0) <>5", objLetterOfCreditSync.arrSyncStatusDetails[0].iLastSentDateTime, iToLocationId, iStartDateTime));
                    strSqlCommand.Append(string.Format(@"union  
                                                    Select iLetterOfCreditId,sVoucherNo,iDate,sLCNumber,sLCDescription,iTransactionType,iAccountId,iIssueingBankId,
                                                    iReceivingBankId,iDateOfIssue,iExpiryDate,iLCTypeId,mLCValue,iCurrencyId,mExchangeRate,
                                                    iCreditLimitTypeId,iRevolvingTypeId,iStatusID  ,
                                                    iLocationId,bEditedFrom,iCreatedDate,iModifiedDate,iSyncReceivedDate,iEditingLocation
                                                    from mCore_LetterOfCredit 
                                                    where iLocationId <>{1} and iEditingLocation <> {1} and
                                                    bEditedFrom =1 and (iModifiedDate> {0} or isnull(iSyncReceivedDate,0) >={0} ) and 
                                                    iEditingLocation<> {1} and iModifiedDate>= {2} 
                                                    and isnull(iStatusID,0) <>5", objLetterOfCreditSync.arrSyncStatusDetails[0].iLastSentDateTime, iToLocationId, iStartDateTime));
                }

                // Deleted records are status-5 rows modified at or after both the last-sent time
                // and iStartDateTime, with created differing from modified. Unlike the other parts
                // there is no location filter. Inside this block the status argument always
                // evaluates to 5, the value DeleteLCVoucherDetails sets.
                if (objLetterOfCreditSync.bDeleted)
                {
                    if (strSqlCommand.ToString().Trim() != "")
                    {
                        strSqlCommand.Append(string.Format(@" union "));
                    }
                    strSqlCommand.Append(string.Format(@" 
                        Select iLetterOfCreditId,sVoucherNo,iDate,sLCNumber,sLCDescription,iTransactionType,iAccountId,iIssueingBankId,
                                                    iReceivingBankId,iDateOfIssue,iExpiryDate,iLCTypeId,mLCValue,iCurrencyId,mExchangeRate,
                                                    iCreditLimitTypeId,iRevolvingTypeId,iStatusID, 
                                                    iLocationId,bEditedFrom,iCreatedDate,iModifiedDate,iSyncReceivedDate,iEditingLocation
                                                    from mCore_LetterOfCredit 
                        where isnull(iCreatedDate,0)<>isnull(iModifiedDate,0) and iModifiedDate>= {2}
                        and iModifiedDate >={0} and isnull(iStatusID,0) ={1}", objLetterOfCreditSync.arrSyncStatusDetails[0].iLastSentDateTime, objLetterOfCreditSync.bDeleted ? 5 : 0, iStartDateTime));
                }

                // Each row is mapped to a struct with every column, including the sync columns. A
                // null iSyncReceivedDate becomes 0, while the other sync columns are converted
                // directly.
                using (IDataReader objReader = objDB.ExecuteReader(CommandType.Text, strSqlCommand.ToString()))
                {
                    while (objReader.Read())
                    {
                        // Set on the first row read, so a caller and the cleanup step below can
                        // tell whether anything was found.
                        objSync.arrSyncStatusDetails[0].bStatus = true;
                        LetterOfCreditStruct objLetterOfCreditStruct = new LetterOfCreditStruct();
                        objLetterOfCreditStruct.VoucherID = (int)objReader["iLetterOfCreditId"];
                        objLetterOfCreditStruct.VoucherNo = Convert.ToString(objReader["sVoucherNo"]);
                        objLetterOfCreditStruct.Date = (int)objReader["iDate"];
                        objLetterOfCreditStruct.LCNumber = (string)objReader["sLCNumber"];
                        objLetterOfCreditStruct.LCDescription=Convert.ToString(objReader["sLCDescription"]);
                        objLetterOfCreditStruct.TransactionType = Convert.ToInt16 (objReader["iTransactionType"]);
                        objLetterOfCreditStruct.IssuedTo = (int)objReader["iAccountId"];
                        objLetterOfCreditStruct.IssuingBank = (int)objReader["iIssueingBankId"];
                        objLetterOfCreditStruct.ReceivingBank = (int)objReader["iReceivingBankId"];
                        objLetterOfCreditStruct.DateOfIssue = (int)objReader["iDateOfIssue"];
                        objLetterOfCreditStruct.Expiry = (int)objReader["iExpiryDate"];
                        objLetterOfCreditStruct.LCType = Convert.ToInt16(objReader["iLCTypeId"]);
                        objLetterOfCreditStruct.LCValue = Convert.ToDecimal(objReader["mLCValue"]);
                        objLetterOfCreditStruct.CurrencyID = (int)objReader["iCurrencyId"];
                        objLetterOfCreditStruct.ExchangeRate = Convert.ToDouble(objReader["mExchangeRate"]);
                        objLetterOfCreditStruct.CreditLimitType = Convert.ToInt16(objReader["iCreditLimitTypeId"]);
                        objLetterOfCreditStruct.RevolvingType = Convert.ToInt16(objReader["iRevolvingTypeId"]);
                        objLetterOfCreditStruct.Status = Convert.ToInt16(objReader["iStatusID"]);
                        objLetterOfCreditStruct.LocationId = Convert.ToInt32(objReader["iLocationId"]);
                        objLetterOfCreditStruct.EditedFrom = Convert.ToBoolean(objReader["bEditedFrom"]);
                        objLetterOfCreditStruct.CreatedDate = Convert.ToInt64(objReader["iCreatedDate"]);
                        objLetterOfCreditStruct.ModifiedDate = Convert.ToInt64(objReader["iModifiedDate"]);
                        objLetterOfCreditStruct.SyncRecDate = objReader["iSyncReceivedDate"] == DBNull.Value ? 0 : Convert.ToInt64(objReader["iSyncReceivedDate"]);
                        objLetterOfCreditStruct.EditingLocationId = Convert.ToInt32(objReader["iEditingLocation"]);
                        lstLetterOfCreditStruct.Add(objLetterOfCreditStruct);
                    }
                }
                // Collects the distinct positive ids from IssuedTo, IssuingBank and ReceivingBank
                // into one list, so their master records can be exported with the LCs. For
                // example, rows (7,2,3) and (8,2,0) give [7,2,3,8]; zeros and repeats are skipped.
                if (lstLetterOfCreditStruct.Count > 0)
                {
                    List<int> lstIds = null;
                    // An existing document-type-1 entry's failed ids become the starting list;
                    // otherwise the list starts empty.
                    if (lstMasterSyncStatus.Count > 0)
                    {
                        if ((lstMasterSyncStatus.Count(p => p.iDocumentType == 1) > 0))
                        {
                            lstIds = lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == 1).iFailedIds.ToList();
                        }
                        else
                        {
                            lstIds = new List<int>();
                        }
                    }
                    else
                    {
                        lstIds = new List<int>();
                    }
                    for (int i = 0; lstLetterOfCreditStruct != null && i < lstLetterOfCreditStruct.Count; i++)
                    {
                        if (!lstIds.Contains(lstLetterOfCreditStruct[i].IssuedTo) && lstLetterOfCreditStruct[i].IssuedTo > 0)
                        {
                            lstIds.Add(lstLetterOfCreditStruct[i].IssuedTo);
                        }
                        if (!lstIds.Contains(lstLetterOfCreditStruct[i].IssuingBank) && lstLetterOfCreditStruct[i].IssuingBank > 0)
                        {
                            lstIds.Add(lstLetterOfCreditStruct[i].IssuingBank);
                        }
                        if (!lstIds.Contains(lstLetterOfCreditStruct[i].ReceivingBank) && lstLetterOfCreditStruct[i].ReceivingBank > 0)
                        {
                            lstIds.Add(lstLetterOfCreditStruct[i].ReceivingBank);
                        }
                    }
                    SyncStatus objSync1 = null;
                    // The id list goes back into an existing document-type-1 entry. Otherwise a
                    // new entry with bNew and bEdited set is added, but only when it holds at
                    // least one id, so LCs that reference no account or bank trigger no master
                    // export.
                    if (lstMasterSyncStatus.Count(p => p.iDocumentType == 1) > 0)
                    {
                        if (lstIds != null && lstIds.Count > 0)
                        {
                            lstMasterSyncStatus.SingleOrDefault(p => p.iDocumentType == 1).iFailedIds = lstIds.ToArray();
                        }
                    }
                    else
                    {
                        objSync1 = new SyncStatus { iDocumentType = 1, iFailedIds = lstIds.ToArray(), bNew = true, bEdited = true };
                        if (objSync1.iDocumentType> 0 && objSync1.iFailedIds != null && objSync1.iFailedIds.Length > 0)
                        {
                            lstMasterSyncStatus.Add(objSync1);
                        }
                    }

                }

                // The root attribute must be written before any child element. It carries the
                // maximum id read at the start, which can be higher than the largest exported id.
                objWriter.WriteAttributeString("MaxId", iCurrentMaxVoucherId.ToString());
                foreach (LetterOfCreditStruct objInstrumentStruct in lstLetterOfCreditStruct)
                {
                    // Each record becomes one element with attributes named after its columns.
                    // Numbers use current-culture ToString, so the decimal separator in mLCValue
                    // and mExchangeRate follows the thread culture, and bEditedFrom is written as
                    // True or False.
                    objWriter.WriteStartElement("LetterOfCreditHeader");
                    objWriter.WriteAttributeString("iLetterOfCreditId", objInstrumentStruct.VoucherID.ToString());
                    objWriter.WriteAttributeString("sVoucherNo", objInstrumentStruct.VoucherNo.ToString());
                    objWriter.WriteAttributeString("iDate", objInstrumentStruct.Date.ToString());
                    objWriter.WriteAttributeString("sLCNumber", objInstrumentStruct.LCNumber.ToString());
                    objWriter.WriteAttributeString("sLCDescription", objInstrumentStruct.LCDescription.ToString());
                    objWriter.WriteAttributeString("iTransactionType", objInstrumentStruct.TransactionType.ToString());
                    objWriter.WriteAttributeString("iAccountId", objInstrumentStruct.IssuedTo.ToString());
                    objWriter.WriteAttributeString("iIssueingBankId", objInstrumentStruct.IssuingBank.ToString());
                    objWriter.WriteAttributeString("iReceivingBankId", objInstrumentStruct.ReceivingBank.ToString());
                    objWriter.WriteAttributeString("iDateOfIssue", objInstrumentStruct.DateOfIssue.ToString());
                    objWriter.WriteAttributeString("iExpiryDate", objInstrumentStruct.Expiry.ToString());
                    objWriter.WriteAttributeString("iLCTypeId", objInstrumentStruct.LCType.ToString());
                    objWriter.WriteAttributeString("mLCValue", objInstrumentStruct.LCValue.ToString());
                    objWriter.WriteAttributeString("iCurrencyId", objInstrumentStruct.CurrencyID.ToString());
                    objWriter.WriteAttributeString("mExchangeRate", objInstrumentStruct.ExchangeRate.ToString());
                    objWriter.WriteAttributeString("iCreditLimitTypeId", objInstrumentStruct.CreditLimitType.ToString());
                    objWriter.WriteAttributeString("iRevolvingTypeId", objInstrumentStruct.RevolvingType.ToString());
                    objWriter.WriteAttributeString("iStatusID", objInstrumentStruct.Status.ToString());
                    objWriter.WriteAttributeString("iLocationId", objInstrumentStruct.LocationId.ToString());
                    objWriter.WriteAttributeString("bEditedFrom", Convert.ToBoolean(objInstrumentStruct.EditedFrom).ToString());
                    objWriter.WriteAttributeString("iCreatedDate", objInstrumentStruct.CreatedDate.ToString());
                    objWriter.WriteAttributeString("iModifiedDate", objInstrumentStruct.ModifiedDate.ToString());
                    objWriter.WriteAttributeString("iSyncReceivedDate", objInstrumentStruct.SyncRecDate.ToString());
                    objWriter.WriteAttributeString("iEditingLocation", Convert.ToInt32(objInstrumentStruct.EditingLocationId).ToString());
                    bRemoveXml = false;
                    objWriter.WriteEndElement();

                }
                //write masters
                int iSourceLocationId = objSync.arrSyncStatusDetails[0].iLocationId;
                if (lstMasterSyncStatus != null && lstMasterSyncStatus.Count > 0)
                {
                    // The collected document-type-1 ids are passed to
                    // MasterGeneration.ExportMastersDataForOtherModules. The XML string it returns
                    // is embedded under MastersFromLetterOfCredit inside the same root element.
                    MDIERetrieve objRetrieve = new MDIERetrieve
                    {
                        SourceLocationId = iSourceLocationId
                    };
                    objRetrieve.SyncStatus = lstMasterSyncStatus.ToArray();
                    string retVol = new MasterGeneration(iCompanyID).ExportMastersDataForOtherModules(objRetrieve,iCompanyID).Value;

                   WriteXMLLine(ref objWriter, "MastersFromLetterOfCredit", retVol);
                }

                // Closes the root and releases the file, which must happen before File.Delete can
                // remove it.
                objWriter.WriteEndElement();
                objWriter.Close();
                // The non-short-circuit OR checks both flags. The file is deleted when no row was
                // read or no header was written, so an empty export leaves no file, while objSync
                // is still returned with bStatus false.
                if ((!objSync.arrSyncStatusDetails[0].bStatus) | bRemoveXml)
                {
                    if (File.Exists(strFilePath))
                    {
                        File.Delete(strFilePath);
                    }
                }

                return objSync;
            }
            catch (Exception error)
            {
                objWriter.Close();
                strErrorMsg = error.ToString();
                return null;
            }
        }
        #endregion
    
    }
}
