/*
 * Ties QC results back to MRP requisitions and stock. SaveModifyTestResultData records a changed
 * test result and updates the result on the requisition and testing header. When the requisition
 * is already closed, it reposts the stock through UpdateRequisitionAndStockTransfer, then runs the
 * QC authorisation step. CloseRequisition collects the requisition number, date, source voucher
 * reference and three groups of extra fields into one name/value list, and passes that list with
 * its open transaction to UpdateRequisitionAndStockTransfer. Both methods commit only when the
 * outcome is successful and otherwise roll back; the remaining two methods are read-only lookups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

// QC
using Focus.QC.DataStructs;
using DravaTra.DataStructs;
using QBL = Focus.QC.BL;

//MRP8
using DravaTra.DataStructs.Utilities;

namespace DravaTra.BL
{
    /// <summary>
    /// Business Layer Between QC And MRP
    /// Contains The Following Functions
    ///1)Saving Test Result Data From Production Module To MRP And Closing The Requisition  
    ///2)Getting MRP User List For QC Screen Sample Check
    ///3)CloseRequisition
    ///4)Get TestDefinition Data
    /// </summary>
    public partial class QCIntigration
    {
        /// <summary>
        /// Function to Update TestData(Production) to MRP and pass the StockMovement  
        /// </summary>
        /// <param name="QcModifyTestResultData">Modified test result data</param>
        ///  <param name="iCompanyId">CompanyId</param>
        /// <returns>RequisitionPostingStatus. </returns>
        public RequisitionPostingStatus SaveModifyTestResultData(QcModifyTestResult QcModifyTestResultData, int iCompanyId, QCStockVoucherData objQCStockVoucherData = null, List<FocusTags> lstHeaderTags = null, List<List<FocusTags>> lstBodyTags = null, List<List<FocusTags>> lstBodyTagsPassed = null)
        {
            RequisitionPostingStatus resStatus = new RequisitionPostingStatus();
            DbTransaction trans = null;
            DbConnection connection = null;
            DbCommand dbReportCommand = null;
            Database pDatabase = DatabaseWrapper.GetDatabase(iCompanyId);
            using (connection = pDatabase.CreateConnection())
            {
                try
                {
                    connection.Open();
                    // ReadUncommitted lets reads on this transaction see rows that are not yet
                    // committed.
                    trans = connection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    string sExtraHeaderFieldName = string.Empty; string sExtraHeaderFieldValue = string.Empty;
                    List<string> lstExtraFieldParams = new List<string>();
                    // Only extra fields of the modify-result screen are written to the extra
                    // header table. All the fields are still used later when the list for stock
                    // posting is built.
                    if (QcModifyTestResultData.arrQCExtraFieldsHeaders != null)
                    {
                        Focus.QC.DataStructs.QCExtraFieldsHeaders[] arrExtraHeaderFields = QcModifyTestResultData.arrQCExtraFieldsHeaders.Where(p => p.iScreenId == (int)QCCategory.ModifyTestResult).ToArray();
                        for (int i = 0; i < arrExtraHeaderFields.Length; i++)
                        {
                            // Builds a column list and a matching value list, each with a leading
                            // comma. Example: a numeric field A with value "12.5" and a text field
                            // B give ",A,B" and ",12.5,@ExtraField0", which are trimmed below to
                            // "A,B" and "12.5,@ExtraField0".
                            sExtraHeaderFieldName += "," + arrExtraHeaderFields[i].ExtraFieldName;
                            // Numeric, DpDown and Amq values are parsed as invariant decimals and
                            // embedded as literals. A value that does not parse throws, and the
                            // catch then returns bReqSaved false.
                            if (arrExtraHeaderFields[i].FieldType == (int)ExtraFieldTypes.TxtNumeric || arrExtraHeaderFields[i].FieldType == (int)ExtraFieldTypes.DpDown
                                || arrExtraHeaderFields[i].FieldType == (int)ExtraFieldTypes.TxtNumeric || arrExtraHeaderFields[i].FieldType == (int)ExtraFieldTypes.Amq)
                                sExtraHeaderFieldValue += "," + decimal.Parse(Convert.ToString(arrExtraHeaderFields[i].ExtraFieldValue, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            else
                            {
                                // Every other type becomes a numbered parameter. Its text is
                                // stored at the same index in lstExtraFieldParams, so the names
                                // line up when they are bound below.
                                sExtraHeaderFieldValue += ",@ExtraField" + lstExtraFieldParams.Count;
                                lstExtraFieldParams.Add(Convert.ToString(arrExtraHeaderFields[i].ExtraFieldValue));
                            }
                        }
                        // Substring(1, Length-1) drops the leading comma. It is skipped when no
                        // field matched, so both strings stay empty.
                        if (sExtraHeaderFieldName.Length > 0) {
                            sExtraHeaderFieldName = sExtraHeaderFieldName.Substring(1, sExtraHeaderFieldName.Length - 1);
                            sExtraHeaderFieldValue = sExtraHeaderFieldValue.Substring(1, sExtraHeaderFieldValue.Length - 1);
                        }
                    }
                     // The doc number and remarks are bound as parameters; the date, ids and
                     // results are formatted into the SQL text. iCreatedBy and iUserId both take
                     // {10}, and iAuthStatus starts at 1. @@Identity returns the new row id.
                     string strQuery = string.Format( @"insert into tQC_ModifyResult{0} (sDocNo,iDate,iRequisitionId ,iTestHeaderId ,iResult,iModifiedResult ,sRemarks ,iCreatedDate ,
                                         iCreatedTime,iCreatedBy,iUserId,iAuthStatus) values(@sDocNo,{2},{3},{4},{5},{6},@sRemarks,{8},{9},{10},{10},1) select @@Identity", FConvert.GetSuffix(iCompanyId),QcModifyTestResultData.DocNo,QcModifyTestResultData.Date,QcModifyTestResultData.ReqHeaderId,QcModifyTestResultData.TestHeaderId
                                            ,QcModifyTestResultData.FinalResult,QcModifyTestResultData.FinalResultModified,QcModifyTestResultData.sRemarks,new Date().GetToday(MRPGlobal.GetCalType(iCompanyId)).Value,(int)Time.Now,QcModifyTestResultData.iUserId);
                    dbReportCommand = pDatabase.GetSqlStringCommand(strQuery);
                    pDatabase.AddInParameter(dbReportCommand, "@sDocNo", DbType.String, QcModifyTestResultData.DocNo ?? string.Empty);
                    pDatabase.AddInParameter(dbReportCommand, "@sRemarks", DbType.String, QcModifyTestResultData.sRemarks ?? string.Empty);
                    // A CommandTimeout of 0 removes the time limit on the command.
                    dbReportCommand.CommandTimeout = 0;
                    int iModifyResultId = Convert.ToInt32(pDatabase.ExecuteScalar(dbReportCommand, trans));
                    // Id is stored back on the input so the authorisation step below can address
                    // this modify-result row.
                    QcModifyTestResultData.Id = iModifyResultId;
                    if (sExtraHeaderFieldName.Length > 0 && sExtraHeaderFieldValue.Length > 0)
                    {
                        // The new row id is prepended as the id column, so the extra header row is
                        // keyed to the modify-result row.
                        sExtraHeaderFieldName = "id," + sExtraHeaderFieldName;
                        sExtraHeaderFieldValue = iModifyResultId + "," + sExtraHeaderFieldValue;
                        // The insert runs only when this company's extra header table exists;
                        // otherwise the extra values are not stored and no error is raised.
                        strQuery = string.Format(string.Format(@"if exists (select name from sys.tables where name = 'tQC_ModifyResultExtraHeader{0}')
                                                Begin
                                                insert into tQC_ModifyResultExtraHeader{1} ({2}) values ({3})
                                                end ", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), sExtraHeaderFieldName, sExtraHeaderFieldValue));
                        DbCommand dbExtraCommand = pDatabase.GetSqlStringCommand(strQuery);
                        for (int iParam = 0; iParam < lstExtraFieldParams.Count; iParam++)
                            pDatabase.AddInParameter(dbExtraCommand, "@ExtraField" + iParam, DbType.String, lstExtraFieldParams[iParam]);
                        int iResut = Convert.ToInt32(pDatabase.ExecuteScalar(dbExtraCommand, trans));
                    }
                    // flag decides between commit and rollback at the end. It stays false, and
                    // everything is rolled back, when there is no transaction id or an update
                    // touches no rows.
                    bool flag = false; bool closeReq = false;
                    // A stock transaction id is required; a result change without one ends in
                    // rollback.
                    if (iModifyResultId > 0 && QcModifyTestResultData.iTransactionId > 0)
                    {
                        strQuery = string.Format("select bClose from tQC_RequisitionHeader{0} where iReqHeaderId={1}", FConvert.GetSuffix(iCompanyId), QcModifyTestResultData.ReqHeaderId);
                        dbReportCommand = pDatabase.GetSqlStringCommand(strQuery);
                        dbReportCommand.CommandTimeout = 0;
                        // A nonzero bClose means the requisition is already closed, so stock was
                        // posted for the old result and has to be reposted for the new one.
                        closeReq = Convert.ToInt32(pDatabase.ExecuteScalar(dbReportCommand)) == 0 ? false : true;
                        if (iModifyResultId > 0)
                        {
                            string updIssueWarehouse = string.Empty;
                            // For a closed requisition the transferred warehouse is set as well,
                            // to iWareHouseId.
                            if (closeReq)
                                updIssueWarehouse = ",iTransferedWarehouse = " + Convert.ToString(QcModifyTestResultData.iWareHouseId);
                            strQuery = string.Format("update tQC_RequisitionHeader{0} set iFinalResult={2}, iModifiedDate={3} ,iModifiedTime={4},iModifiedBy={5}  {6}  where iReqHeaderId={1}", FConvert.GetSuffix(iCompanyId), QcModifyTestResultData.ReqHeaderId, QcModifyTestResultData.FinalResultModified,
                            new Date().GetToday(MRPGlobal.GetCalType(iCompanyId)).Value, (int)Time.Now, QcModifyTestResultData.iUserId,updIssueWarehouse);
                            dbReportCommand = pDatabase.GetSqlStringCommand(strQuery);
                            dbReportCommand.CommandTimeout = 0;
                            // iModifyResultId is reused to hold the affected row count. If zero
                            // rows are updated because the requisition does not exist, the later
                            // steps do not run.
                            iModifyResultId = pDatabase.ExecuteNonQuery(dbReportCommand, trans);
                        }
                        if (iModifyResultId > 0)
                        {
                            strQuery = string.Format("update tQC_TestingHeader{0} set iFinalResult={2}, iModifiedDate={3} ,iModifiedTime={4},iModifiedBy={5} where iTestHeaderId={1}", FConvert.GetSuffix(iCompanyId), QcModifyTestResultData.TestHeaderId, QcModifyTestResultData.FinalResultModified,
                             new Date().GetToday(MRPGlobal.GetCalType(iCompanyId)).Value, (int)Time.Now, QcModifyTestResultData.iUserId);
                            dbReportCommand = pDatabase.GetSqlStringCommand(strQuery);
                            dbReportCommand.CommandTimeout = 0;
                            // The same reuse applies here: the next step runs only if the testing
                            // header row was found.
                            iModifyResultId = pDatabase.ExecuteNonQuery(dbReportCommand, trans);
                        }

                        if (iModifyResultId > 0)
                        {
                            if (closeReq)
                            {
                                string strReqNoDate = string.Empty;
                                strReqNoDate = string.Empty;
                                // Reads the requisition number and date, plus the source voucher's
                                // abbreviation and number, from the core tables through the
                                // requisition's transaction id. These become header-level entries
                                // (ID 1) in the list passed to stock posting.
                                strReqNoDate = string.Format(string.Format(@"select sRequisitionNo,ReqNO.iDate iRequisitionDate,VoucherType.sAbbr+':'+ Header.sVoucherNo sRefOrderNumber 
                                                            from tQC_RequisitionHeader{0}  ReqNO
                                                            inner join tCore_Data{1} tCoreData on ReqNO.iTransactionId=tCoreData.iBodyId
                                                            inner join tCore_Header{2} Header on Header.iHeaderId=tCoreData.iHeaderId
                                                            inner join cCore_Vouchers{3} VoucherType on  Header.iVoucherType=VoucherType.iVoucherType
                                                            where iReqHeaderId={4}", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), QcModifyTestResultData.ReqHeaderId));
                                dbReportCommand = pDatabase.GetSqlStringCommand(strReqNoDate);
                                dbReportCommand.CommandTimeout = 0;
                                IDataReader idr = pDatabase.ExecuteReader(dbReportCommand, trans);
                                List<IdNamePair> lstIdNamePair = new List<IdNamePair>();
                                // Only the first row is read. When no voucher matches, the list
                                // starts without these three entries.
                                if (idr.Read())
                                {
                                    lstIdNamePair.Add(new IdNamePair { ID = 1, Name = "RequisitionNo", Tag = idr[0] });
                                    lstIdNamePair.Add(new IdNamePair { ID = 1, Name = "RequisitionDate", Tag = idr[1] });
                                    lstIdNamePair.Add(new IdNamePair { ID = 1, Name = "sRefOrderNo", Tag = idr[2] });

                                }
                                idr.Close();
                                if (QcModifyTestResultData.arrQCExtraFieldsHeaders != null && QcModifyTestResultData.arrQCExtraFieldsHeaders.Length > 0)
                                {
                                    for (int i = 0; i < QcModifyTestResultData.arrQCExtraFieldsHeaders.Length; i++)
                                    {
                                        Object objReqData = QcModifyTestResultData.arrQCExtraFieldsHeaders[i].ExtraFieldValue;
                                        // For a Dp field the stored key is replaced by its label,
                                        // taken from default text in "key:label,key:label" form.
                                        // Example: value "2" with defaults "1:Pass,2:Fail" gives
                                        // "Fail". A key that is not found keeps its raw value.
                                        if (QcModifyTestResultData.arrQCExtraFieldsHeaders[i].FieldType == (int)ExtraFieldTypes.Dp)
                                        {
                                            string[] sArr = QcModifyTestResultData.arrQCExtraFieldsHeaders[i].ExtraFieldDefaultValue.Split(',');
                                            for (int k = 0; k < sArr.Length; k++)
                                            {
                                                string[] ss = sArr[k].Split(':');
                                                if (ss[0] == objReqData.ToString())
                                                {
                                                    objReqData = ss[1];
                                                    break;
                                                }
                                            }
                                        }
                                        // ID 1 marks a header-level field and 0 a body-level one.
                                        lstIdNamePair.Add(new IdNamePair { ID = QcModifyTestResultData.arrQCExtraFieldsHeaders[i].bHeader ? 1 : 0, Name = QcModifyTestResultData.arrQCExtraFieldsHeaders[i].ExtraFieldName, Tag = objReqData });
                                    }
                                }
                                // Stock is reposted using the previous warehouse. A modified
                                // result equal to OK is passed as a passed requisition, and any
                                // other value as failed; the outcome decides flag.
                                resStatus = UpdateRequisitionAndStockTransfer(QcModifyTestResultData.ReqHeaderId, (QcModifyTestResultData.FinalResultModified == (int)QCResult.OK) ? true : false, QcModifyTestResultData.iTransactionId, pDatabase, trans, QcModifyTestResultData.iReqPrevWarehouse, iCompanyId, objQCStockVoucherData, lstHeaderTags, lstBodyTags, lstBodyTagsPassed, lstIdNamePair, QcModifyTestResultData.iUserId);
                                flag = resStatus.bPosted;
                            }
                            else
                            {
                                // The requisition is still open, so there is no stock to repost
                                // and only the result change is committed.
                                flag = true;
                            }

                        }
                    }
                    // Updatication in Qc_QualityControlAuth
                    if (flag)
                    {
                        string error= string.Empty;
                        QBL.QCSettings objQcSettingsBL = new QBL.QCSettings();
                        // Registers the modify-result document for authorisation within the same
                        // transaction, keyed by its Id and doc number.
                        objQcSettingsBL.SaveQualityControlAuthorization(iCompanyId, QCScreen.ModifyTestResult, Convert.ToInt32(QcModifyTestResultData.Id), QcModifyTestResultData.DocNo, ref error, trans);

                        string strStatus = string.Format(" Select isNull(iAuthStatus,0) From tQC_ModifyResult{0} with (readuncommitted) where id = {1} ;", FConvert.GetSuffix(iCompanyId), Convert.ToInt32(QcModifyTestResultData.Id));
                        // Runs on a separate connection. The readuncommitted hint lets it see the
                        // row this still-open transaction inserted.
                        int iAuthStatus = Convert.ToInt32(pDatabase.ExecuteScalar(CommandType.Text, strStatus));
                        int TotalRecords = 1;
                        // When the row still has status 1, the approval entries for this screen
                        // and user are loaded, and the one for this document is given that status.
                        if (iAuthStatus == 1)
                        {
                            int iLevel = 0;
                            List<QualityControlApproveDetails> lstQCApproveDetails = new List<QualityControlApproveDetails>();
                            lstQCApproveDetails = objQcSettingsBL.GetQualityControlApproveDetails(QCScreen.ModifyTestResult, iCompanyId, QcModifyTestResultData.iUserId, iLevel, ref TotalRecords, ref error);
                            List<QualityControlAuth> arrObjQC = new List<QualityControlAuth>();
                            if (lstQCApproveDetails.Count > 0)
                            {
                                for (int i = 0; i < lstQCApproveDetails.Count(); i++)
                                {
                                    QualityControlAuth objQCAuth = new QualityControlAuth();
                                    objQCAuth.AuthId = lstQCApproveDetails[i].AuthId;
                                    objQCAuth.AuthNodeId = lstQCApproveDetails[i].AuthNodeId;
                                    objQCAuth.QCScreenType = (QCScreen)lstQCApproveDetails[i].QCScreenTypeId;
                                    objQCAuth.DocumentId = lstQCApproveDetails[i].documentId;

                                    arrObjQC.Add(objQCAuth);
                                }
                                //List Object to set Authorization
                                List<QualityControlAuth> lstQCAuthApprove = new List<QualityControlAuth>();
                                // Keeps only the entries for this document; only the first match
                                // is updated.
                                lstQCAuthApprove =arrObjQC.Where(p => p.DocumentId == Convert.ToInt32(QcModifyTestResultData.Id)).ToList();
                                if (lstQCAuthApprove.Count > 0)
                                {
                                    lstQCAuthApprove[0].Status = (byte)iAuthStatus;
                                    bool bAuth = objQcSettingsBL.SetAuthorizationStatus((byte)iAuthStatus, QcModifyTestResultData.iUserId, iCompanyId, ref TotalRecords, ref error, QCScreen.ModifyTestResult, lstQCAuthApprove, false, trans);
                                }
                            }
                        }
                        // The commit comes after authorisation, so the result change, stock
                        // posting and authorisation entries are saved together.
                        trans.Commit();
                        resStatus.bReqSaved = true;
                        return resStatus;
                    }
                    else
                    {
                        // The rollback also undoes the modify-result row and the result updates
                        // above.
                        trans.Rollback();
                        resStatus.bReqSaved = false;
                        return resStatus;
                    }
                }
                catch (Exception)
                {
                     // Any exception, such as a failed decimal parse or a posting error, returns
                     // bReqSaved false with no message.
                     resStatus.bReqSaved = false;
                     return resStatus;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                    if (dbReportCommand.Connection.State == ConnectionState.Open)
                        dbReportCommand.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Function to get User List For QC Screen  
        /// </summary>
        /// <param name="objMRPScreens">Which Screen To be passed</param>
        ///  <param name="iCompanyId">CompanyId</param>
        ///  <param name="iMenuActions">MenuActions</param>
        /// <returns>User List(comma seperate). </returns>
        public string GetUserAccessRightsForSampleCheck(MRPScreens objMRPScreens,int iCompanyId, int iMenuActions = (int)Actions.VIEW)
        {
            ResourceAlerts objResAlerts = new ResourceAlerts();
            Database pDatabase = DatabaseWrapper.GetDatabase(iCompanyId);
            List<int> iEmployeeMasterId = new List<int>();
            // Only the NotifyApprove email type is requested.
            iEmployeeMasterId.Add((int)MRPEmailType.NotifyApprove);
            string sUsersList = string.Empty;
            string sMasterIdList = string.Empty;
            // Approval Authority, This Fn Gives Only Users
            List<IdNamePair> UsrLst = objResAlerts.GetEmployeeUsers(iEmployeeMasterId, objMRPScreens, pDatabase, iCompanyId, iMenuActions);
            if (UsrLst != null && UsrLst.Count > 0)
            {
                // Only the first entry is used. Its Tag holds a List<int> of user ids, which are
                // joined as "3,7,9".
                List<int> UserList = (List<int>)UsrLst[0].Tag;
                sUsersList = string.Join(",",UserList);
            }
            if (sUsersList.Length > 0)
            {
                // The joined user ids fill the IN list. The query maps them to the employee master
                // ids linked to those users, with null mapped to 0.
                string sQuery = string.Format(string.Format(@"select isnull(iMasterId,0) iMasterId from vpPay_Employee where iMasterId in (select iLinkId from mSec_Users where iUserId in ({0}))", sUsersList));
                IDataReader sqlreader = pDatabase.ExecuteReader(CommandType.Text, sQuery);
                while (sqlreader.Read())
                {
                    // Each id is appended with a trailing comma, so 11 and 14 give "11,14,". The
                    // comma at the end is removed below.
                    sMasterIdList = sMasterIdList + Convert.ToString(sqlreader["iMasterId"]) + ",";
                }
                sqlreader.Close();
            }
            // The result is empty when no users are found or none is linked to an employee.
            if (sMasterIdList.Length > 0)
                sMasterIdList = sMasterIdList.Remove(sMasterIdList.Length - 1);
            return sMasterIdList;
        }

        /// <summary>
        /// Function to CloseRequisition and save StockMovement
        /// </summary>
        /// <param name="ReqHeaderId">MRP ReqHeaderId</param>
        ///  <param name="bRequisitionResult">Requisition result</param>
        ///  <param name="iTransactionId">MRP Production IssueId</param>
        ///  <param name="iWareHouseId">QC iWareHouse</param>
        ///  <param name="ApprovedBy">UserId</param>
        ///  <param name="iCompanyId">CompanyId</param>
        ///  <param name="bTotalTest">Whether Requisition Is Raised from TotalTest</param>
        ///  <param name="iTestHeaderId">TestHeaderId</param>
        /// <returns>RequisitionPostingStatus. </returns>
        public RequisitionPostingStatus CloseRequisition(int ReqHeaderId, bool bRequisitionResult, long iTransactionId, int iWareHouseId, int ApprovedBy, int iCompanyId, bool bTotalTest, long iTestHeaderId,QCStockVoucherData objQCStockVoucherData=null, List<FocusTags> lstHeaderTags = null, List<List<FocusTags>> lstBodyTags = null, List<List<FocusTags>> lstBodyTagsPassed = null, ShortageStockData objShortageStockData = null)
        {
            DbTransaction trans = null;
            DbConnection connection = null;
            DbCommand cCommand = null;
            Database pDatabase = DatabaseWrapper.GetDatabase(iCompanyId);
            using (connection = pDatabase.CreateConnection())
            {
                try
                {
                    connection.Open();
                    // The posting below runs on this transaction, so a failed stock post leaves
                    // the requisition unchanged.
                    trans = connection.BeginTransaction(IsolationLevel.ReadUncommitted);

                    string strReqNoDate = "";
                    strReqNoDate = string.Empty;
                    // This is the same requisition number, date and source voucher lookup as in
                    // SaveModifyTestResultData. The values become header-level entries in the list
                    // for stock posting.
                    strReqNoDate = string.Format(string.Format(@"select sRequisitionNo,ReqNO.iDate iRequisitionDate,VoucherType.sAbbr+':'+ Header.sVoucherNo sRefOrderNumber 
                            from tQC_RequisitionHeader{0}  ReqNO
                            inner join tCore_Data{1} tCoreData on ReqNO.iTransactionId=tCoreData.iBodyId
                            inner join tCore_Header{2} Header on Header.iHeaderId=tCoreData.iHeaderId
                            inner join cCore_Vouchers{3} VoucherType on  Header.iVoucherType=VoucherType.iVoucherType
                            where iReqHeaderId={4}", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), ReqHeaderId));
                    cCommand = pDatabase.GetSqlStringCommand(strReqNoDate);
                    cCommand.CommandTimeout = 0;
                    IDataReader idr = pDatabase.ExecuteReader(cCommand, trans);
                    List<IdNamePair> lstIdNamePair = new List<IdNamePair>();
                    if (idr.Read())
                    {
                        lstIdNamePair.Add(new IdNamePair { ID = 1, Name = "RequisitionNo", Tag = idr[0] });
                        lstIdNamePair.Add(new IdNamePair { ID = 1, Name = "RequisitionDate", Tag = idr[1] });
                        lstIdNamePair.Add(new IdNamePair { ID = 1, Name = "sRefOrderNo", Tag = idr[2] });

                    }
                    idr.Close();
                    QBL.QualityControlBL objQCBL = new QBL.QualityControlBL();
                    // arrIdNamePair is filled by LoadExtraFieldData through ref, but nothing here
                    // reads it.
                    IdNamePair[] arrIdNamePair = new IdNamePair[0];
                    // bTotalTest chooses both the extra-field category and the header table that
                    // iTestHeaderId is looked up in.
                    int AccCatId = (bTotalTest) ? (int)QCCategory.TotalTest : (int)QCCategory.Test;
                    int TestDefinitionHeaderId = 0;
                    if (AccCatId == (int)QCCategory.Test)
                    {
                        // In Test mode iTestHeaderId is a tQC_TestingHeader id, and in TotalTest
                        // mode a tQC_TotalTestHeader id. Either way, the test definition id found
                        // here keys the testing-screen extra fields below. These lookups run on
                        // their own connection, outside the transaction.
                        strReqNoDate = string.Format(string.Format(@"select iTestDefHeaderId from tQC_TestingHeader{0} where iTestHeaderId = {1}", FConvert.GetSuffix(iCompanyId), iTestHeaderId));
                        TestDefinitionHeaderId = Convert.ToInt32(pDatabase.ExecuteScalar(CommandType.Text, strReqNoDate));
                    }
                    else if (AccCatId == (int)QCCategory.TotalTest)
                    {
                        strReqNoDate = string.Format(string.Format(@"select iTestDefHeaderId from tQC_TotalTestHeader{0} where iTotalTestHeaderId = {1}", FConvert.GetSuffix(iCompanyId), iTestHeaderId));
                        TestDefinitionHeaderId = Convert.ToInt32(pDatabase.ExecuteScalar(CommandType.Text, strReqNoDate));
                    }
                    QCExtraFieldsData[] arrExtraFields = objQCBL.LoadExtraFieldData(AccCatId, ref arrIdNamePair, iCompanyId);
                    // lstExFieldData is indexed together with arrExtraFields, so both must
                    // describe the same fields in the same order.
                    List<string> lstExFieldData = objQCBL.GetExtraFieldsData(AccCatId, iTestHeaderId, true, iCompanyId);
                    List<QCExtraFieldsHeaders> lstHeaders = new List<QCExtraFieldsHeaders>();
                    if (arrExtraFields != null && arrExtraFields.Length > 0)
                    {
                        for (int i = 0; i < arrExtraFields.Length; i++)
                        {
                            QCExtraFieldsHeaders objAFList = new QCExtraFieldsHeaders();
                            objAFList.ExtraFieldDefaultValue = arrExtraFields[i].DefValue;
                            // ExtraFieldIndex counts from 1 within each group, so the same index
                            // appears in all three groups.
                            objAFList.ExtraFieldIndex = i + 1;
                            objAFList.StringValues = "";
                            objAFList.iScreenId = arrExtraFields[i].ScreenId;
                            // bHeader is true when bVoucherHeader is 1, or when it is some other
                            // nonzero value and IsHeader is set. A bVoucherHeader of 0 always
                            // makes the field a body field.
                            objAFList.bHeader = arrExtraFields[i].bVoucherHeader == 1 || (arrExtraFields[i].bVoucherHeader != 0 && arrExtraFields[i].IsHeader == true);
                            objAFList.ExtraFieldName = arrExtraFields[i].FieldName;
                            objAFList.FieldType = (int)arrExtraFields[i].FieldType;
                            objAFList.ExtraFieldValue = lstExFieldData[i];
                            lstHeaders.Add(objAFList);
                        }
                    }
                    //Testing Header Extrafield Headers
                    QCExtraFieldsData[] arrExtraFieldsTestingHeader = objQCBL.LoadExtraFieldData((int)QCScreen.Testing, ref arrIdNamePair, iCompanyId);
                    List<string> lstExFieldDataTestingHeader = objQCBL.GetExtraFieldsData((int)QCScreen.Testing, TestDefinitionHeaderId, true, iCompanyId);
                    if (arrExtraFieldsTestingHeader != null && arrExtraFieldsTestingHeader.Length > 0)
                    {
                        for (int i = 0; i < arrExtraFieldsTestingHeader.Length; i++)
                        {
                            QCExtraFieldsHeaders objAFList = new QCExtraFieldsHeaders();
                            objAFList.ExtraFieldDefaultValue = arrExtraFieldsTestingHeader[i].DefValue;
                            objAFList.ExtraFieldIndex = i + 1;
                            objAFList.StringValues = "";
                            objAFList.iScreenId = arrExtraFieldsTestingHeader[i].ScreenId;
                            objAFList.bHeader = arrExtraFieldsTestingHeader[i].bVoucherHeader == 1 || (arrExtraFieldsTestingHeader[i].bVoucherHeader != 0 && arrExtraFieldsTestingHeader[i].IsHeader == true);
                            objAFList.ExtraFieldName = arrExtraFieldsTestingHeader[i].FieldName;
                            objAFList.FieldType = (int)arrExtraFieldsTestingHeader[i].FieldType;
                            objAFList.ExtraFieldValue = lstExFieldDataTestingHeader[i];
                            lstHeaders.Add(objAFList);
                        }
                    }
                    // The requisition-screen extra fields are keyed by the requisition id.
                    QCExtraFieldsData[] arrExtraFieldsreq = objQCBL.LoadExtraFieldData((int)QCScreen.Requisition, ref arrIdNamePair, iCompanyId);
                    List<string> lstExFieldDatareq = objQCBL.GetExtraFieldsData((int)QCScreen.Requisition, ReqHeaderId, true, iCompanyId);
                    if (arrExtraFieldsreq != null && arrExtraFieldsreq.Length > 0)
                    {
                        for (int i = 0; i < arrExtraFieldsreq.Length; i++)
                        {
                            QCExtraFieldsHeaders objAFList = new QCExtraFieldsHeaders();
                            objAFList.ExtraFieldDefaultValue = arrExtraFieldsreq[i].DefValue;
                            objAFList.ExtraFieldIndex = i + 1;
                            objAFList.StringValues = "";
                            objAFList.iScreenId = arrExtraFieldsreq[i].ScreenId;
                            objAFList.bHeader = arrExtraFieldsreq[i].bVoucherHeader == 1 || (arrExtraFieldsreq[i].bVoucherHeader != 0 && arrExtraFieldsreq[i].IsHeader == true);
                            objAFList.ExtraFieldName = arrExtraFieldsreq[i].FieldName;
                            objAFList.FieldType = (int)arrExtraFieldsreq[i].FieldType;
                            objAFList.ExtraFieldValue = lstExFieldDatareq[i];
                            lstHeaders.Add(objAFList);
                        }
                    }
                    // All three groups are merged in a fixed order: category, testing,
                    // requisition. Dp values are decoded from key to label as in
                    // SaveModifyTestResultData.
                    if (lstHeaders != null && lstHeaders.Count > 0)
                    {
                        for (int i = 0; i < lstHeaders.Count; i++)
                        {
                            Object objReqData = lstHeaders[i].ExtraFieldValue;
                            if (lstHeaders[i].FieldType == (int)ExtraFieldTypes.Dp)
                            {
                                string[] sArr = lstHeaders[i].ExtraFieldDefaultValue.Split(',');
                                for (int k = 0; k < sArr.Length; k++)
                                {
                                    string[] ss = sArr[k].Split(':');
                                    if (ss[0] == objReqData.ToString())
                                    {
                                        objReqData = ss[1];
                                        break;
                                    }
                                }
                            }
                            lstIdNamePair.Add(new IdNamePair { ID = lstHeaders[i].bHeader ? 1 : 0, Name = lstHeaders[i].ExtraFieldName, Tag = objReqData });
                        }

                    }
                    // Update Requisition and Also save Stock Transfer using StockMovement BL 
                    RequisitionPostingStatus ReqPostingStatus = UpdateRequisitionAndStockTransfer(ReqHeaderId, bRequisitionResult, iTransactionId, pDatabase, trans, iWareHouseId, iCompanyId, objQCStockVoucherData, lstHeaderTags, lstBodyTags, lstBodyTagsPassed, lstIdNamePair, ApprovedBy, false, objShortageStockData);
                    // Commit or rollback depends only on bPosted, and bReqSaved is set to match
                    // it.
                    if (ReqPostingStatus.bPosted)
                    {
                        ReqPostingStatus.bReqSaved = true;
                        trans.Commit();
                    }
                    else if (!ReqPostingStatus.bPosted)
                    {
                        ReqPostingStatus.bReqSaved = false;
                        trans.Rollback();
                    }
                    return ReqPostingStatus;
                }
                catch (Exception e)
                {
                    // On an exception a fresh status is returned with bPosted false, a zero
                    // transaction id and the exception message. bReqSaved keeps its default.
                    RequisitionPostingStatus PostingStatus = new RequisitionPostingStatus();
                    PostingStatus.bPosted = false;
                    PostingStatus.iTransactionId = 0;
                    PostingStatus.sStatusMessage = Focus.Transactions.DataStructs.MessagesToUI.None;
                    PostingStatus.sErrorMessage = e.Message;
                    return PostingStatus; 
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                    if (cCommand.Connection.State == ConnectionState.Open)
                        cCommand.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Function to Get Test Definition Data  
        /// </summary>
        /// <param name="iProductId"></param>
        /// <param name="iCompanyId">CompanyId</param>
        /// <returns>List. </returns>
        public List<IdNamePair> GetTestDefinitionData(int iProductId,int iCompanyId)
        {
            MRPProcess objMRPProcess = new MRPProcess();
            Database pDatabase = DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> lstidNamePair = new List<IdNamePair>();
            // Returns one entry per test row in the view for the product. Tag carries the product
            // id, so each test can be traced to the product that was asked for.
            string strTestName = string.Format("Select iTestDefHeaderId,sTestName From vQC_TestDetails where iProductId = {0}", iProductId);
            IDataReader idr = pDatabase.ExecuteReader(CommandType.Text, strTestName);
            while (idr.Read())
            {
                IdNamePair idnamepair = new IdNamePair();
                idnamepair.ID = Convert.ToInt32(idr["iTestDefHeaderId"]);
                idnamepair.Name = Convert.ToString(idr["sTestName"]);
                idnamepair.Tag = iProductId;
                lstidNamePair.Add(idnamepair);
            }
            // The reader is closed once every row has been read; the list is empty when the
            // product has no tests.
            idr.Close();
            return lstidNamePair;
        }
    }
}
