/*
 * Handles the quality-control requisition lifecycle beyond creation: raising approval alerts for a
 * new requisition, closing it with its final result and posting stock, deleting unused
 * requisitions with their alerts, and stepping to the previous or next requisition.
 * SaveAlertRequisition resolves each alert target to user accounts, then builds and saves one
 * alert per user. The message can include batch and RMA details and the voucher fields marked for
 * alerts. UpdateRequisition runs every statement on the caller's Database and DbTransaction, so
 * the caller must commit or roll back. The deletion methods first check tQC_TestingHeader, and the
 * navigation method picks one header id and loads it through QCGetRequisitionData.
 */
using Focus.QC.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.DatabaseFactory;

using Focus.Masters.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using DravaTra.DataStructs;
using System.Data.SqlClient;
using Focus.Masters.DataStructs;
using Focus.RD.DataStructs;

namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {
        /// <summary>
        /// The list arguments are parallel and read by the same index i: lstDueDates, lstRecordIds,
        /// lstTestIds and, when not null, TestTypes must each hold at least lstAlertUsers.Count
        /// items. Every path returns true, including the one where nothing is saved.
        /// </summary>
        private bool SaveAlertRequisition(QcRequisitionHeader requisitionData, RequisitionStatus objRequisitionStatus, List<int> lstAlertUsers, List<int> lstDueDates, List<int> lstRecordIds, List<int> lstTestIds, Database db, int iCompanyId, List<int> TestTypes, string strRMANumbers = "", string strBatchNo = "", bool bFromRequisition = true,
            List<IdNamePair> lstVoucherExtraFields = null)
        {
            IDataReader oReader = null;
            // Holds one entry per lstAlertUsers item, in the same order, with Tag carrying a
            // List<int> of user ids. The second loop reads it back by the same index i, so the two
            // loops must stay aligned.
            List<IdNamePair> lstAlertuserstoInsert = new List<IdNamePair>();

            for (int i = 0; i < lstAlertUsers.Count; i++)
            {
                // Finds user accounts of user type 1 whose iLinkId equals the target value. isnull
                // turns a null iUserId into 1.
                string strQuery = string.Format("select isnull(iUserId,1) iUserId from mSec_Users where iUserType=1 and iLinkId={0}", lstAlertUsers[i]);
                oReader = db.ExecuteReader(CommandType.Text, strQuery);
                List<int> alertusers = new List<int>();
                while (oReader.Read())
                {
                    alertusers.Add(Convert.ToInt32(oReader[0]));
                }
                oReader.Close();

                // Each target always gets at least one recipient. For example, if targets [7, 9]
                // are passed, 7 links users 12 and 15, and 9 links none, the Tags become [12, 15]
                // and [1].
                if (alertusers.Count > 0)
                {
                    lstAlertuserstoInsert.Add(new IdNamePair { ID = lstAlertUsers[i], Tag = alertusers });
                }
                else
                {
                    alertusers.Add(1);
                    lstAlertuserstoInsert.Add(new IdNamePair { ID = lstAlertUsers[i], Tag = alertusers });
                }
            }

            // Alerts are written only when the status carries a positive requisition id and there
            // is at least one target. Otherwise the method returns without touching the database
            // beyond the user lookups.
            if (objRequisitionStatus.RequisitionId > 0 && lstAlertUsers.Count > 0)
            {
                Alert al = new Alert();

                for (int i = 0; i < lstAlertUsers.Count; i++)
                {
                    List<int> alertusers = (List<int>)lstAlertuserstoInsert[i].Tag;
                    // The test name is read once per target, from lstTestIds[i], and is shared by
                    // all users of that target.
                    string strQuery = string.Format("Select sTestName From mQC_TestDefinitionHeader  where iTestDefHeaderId = {0}", lstTestIds[i]);
                    string strTestName = db.ExecuteScalar(CommandType.Text, strQuery).ToString();

                    // One alert is saved per resolved user, so a target resolved to two users
                    // produces two alerts with the same message, date and record id.
                    for (int j = 0; j < alertusers.Count; j++)
                    {
                        AlertDetailsStruct[] alertDetails = new AlertDetailsStruct[1]
                        {
                            new AlertDetailsStruct()
                        };
                        alertDetails[0].UserId = alertusers[j];
                        // The integer due date for this target is turned into a date value using
                        // the company's calendar type.
                        alertDetails[0].DateTime = new FDateTime(lstDueDates[i], GetCalType(iCompanyId)).Value;
                        alertDetails[0].iUserSelectionFlag = 0;
                        alertDetails[0].RecordId = lstRecordIds[i];
                        AlertStruct[] alerts = new AlertStruct[1]
                        {
                            new AlertStruct()
                        };

                        // Two preference values are read from the company-suffixed preference
                        // table: category 30 field 0 and category 7 field 0. Together with
                        // bFromRequisition, they decide whether batch and RMA details are fetched.
                        // Both are queried again for each user.
                        strQuery = string.Format("Select iValue from cCore_PreferenceVal{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", FConvert.GetSuffix(iCompanyId), 30, 0);
                        bool bQCRmaAvilability = Convert.ToBoolean(db.ExecuteScalar(CommandType.Text, strQuery));

                        strQuery = string.Format("Select iValue from cCore_PreferenceVal{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", FConvert.GetSuffix(iCompanyId), 7, 0);
                        bool bQCCheckforBatchNoAvilability = Convert.ToBoolean(db.ExecuteScalar(CommandType.Text, strQuery));

                        // When this block runs, the fetched values overwrite the strRMANumbers and
                        // strBatchNo parameters. Because they are parameters, the overwritten
                        // values carry into later iterations. RMA numbers are joined with commas,
                        // so R1 and R2 become "R1,R2".
                        if (bFromRequisition && (bQCRmaAvilability || bQCCheckforBatchNoAvilability))
                        {
                            BatchRMAData batchRMAData = GetQCTotalCheckBatchRMADetails((int)requisitionData.TransactionId, iCompanyId);
                            if (batchRMAData != null && batchRMAData.lstRMAData != null && batchRMAData.lstRMAData.Count > 0)
                                strRMANumbers = string.Join(",", batchRMAData.lstRMAData.Select(p => p.sRMANo));
                            // The batch number is replaced only when the fetched one is non-empty,
                            // so a blank fetched value keeps the caller's value.
                            if (batchRMAData != null && batchRMAData.sBatchNo != null && batchRMAData.sBatchNo != "")
                                strBatchNo = batchRMAData.sBatchNo;
                        }

                        string strRMANos = string.Empty;
                        string strBatchNos = string.Empty;

                        // Empty batch or RMA values add nothing to the message. The default
                        // parameter value "" keeps these sections out.
                        if (strBatchNo != "")
                        {
                            strBatchNos = " And Batch No  " + strBatchNo;
                        }

                        if (strRMANumbers != "")
                        {
                            strRMANos = " And RMA Nos  " + strRMANumbers;
                        }
                        string strAlertParams = string.Empty;

                        // Loads the requisition settings for this product, requisition voucher
                        // type and doc type. Only the fields flagged bShowInAlert are used to
                        // extend the message.
                        var objRequistionSettings = LoadRequisionSetting(requisitionData.ProductId, (int)DravaTra.DataStructs.VoucherType.Requisition,requisitionData.DocType,iCompanyId);
                        List<RequisionSettingDetails> lstAlertsToShowFields = objRequistionSettings.lstVoucherSettings.Where(p => p.bShowInAlert).ToList();
                        if (lstAlertsToShowFields != null && lstAlertsToShowFields.Count > 0 && lstVoucherExtraFields != null)
                        {
                            for (int n = 0; n < lstAlertsToShowFields.Count; n++)
                            {
                                // Each shown field is matched by iFieldId against the ID of
                                // lstVoucherExtraFields. Fields with no match give index -1 and
                                // are skipped. Each match is appended as "Caption is : value,".
                                int index = lstVoucherExtraFields.IndexOf(lstVoucherExtraFields.Where(p => p.ID == lstAlertsToShowFields[n].iFieldId).FirstOrDefault());
                                if(index>=0)
                                strAlertParams += lstAlertsToShowFields[n].sCaption + " is : " + lstVoucherExtraFields[index].Tag + ",";
                            }
                        }

                        if (strAlertParams != null && strAlertParams.Length > 0)
                        {
                            // Strips the trailing comma and prefixes " And ". For example, Lot=L5
                            // and Grade=A become " And Lot is : L5,Grade is : A".
                            strAlertParams = strAlertParams.Substring(0, strAlertParams.Length - 1);
                            strAlertParams = " And " + strAlertParams;
                        }

                        // Parts are joined with single spaces, so empty parts leave extra spaces
                        // in the message.
                        alerts[0].Message = "Requisition is Raised having Requisition Number " + requisitionData.RequisitionNo +
                            " And Test Name " + strTestName + " " + strAlertParams + " " + strRMANos + " " + strBatchNos;
                        // Module 25 is the same module id that the deletion methods filter on when
                        // they look for open alerts.
                        alerts[0].ModuleId = 25;

                        // Screen 4 is used when TestTypes is null or TestTypes[i] is 0. Any other
                        // value gives screen 6.
                        if (TestTypes != null)
                        {
                            if (TestTypes[i] == 0)
                            {
                                alerts[0].ScreenId = 4;
                            }
                            else
                            {
                                alerts[0].ScreenId = 6;
                            }
                        }
                        else
                        {
                            alerts[0].ScreenId = 4;
                        }

                        alerts[0].AlertPurpose = AlertPurpose.QualityControlApproval;
                        // Params is "productId,reqHeaderId,testId", for example "12,345,7" for
                        // product 12, header 345 and test 7.
                        alerts[0].Params = requisitionData.ProductId.ToString() + "," + requisitionData.ReqHeaderId.ToString() + "," + lstTestIds[i];
                        alerts[0].AlertDetails = alertDetails;
                        string strError = string.Empty;
                        int iAlertId = 0;

                        // iAlertId and strError are filled by SaveAlert but are not read
                        // afterwards.
                        al.SaveAlert(alerts[0], ref iAlertId, ref strError, iCompanyId);
                    }
                }
                return true;
            }

            return true;
        }


        /// <summary>
        /// Closes a requisition, sets the QC status and warehouse on its transaction row, and, on a
        /// passed result, posts stock balances. Every statement uses the caller's Trans, which this
        /// method never commits or rolls back. It returns true when the header row was updated, and
        /// false when no header matched or any step threw.
        /// </summary>
        private bool UpdateRequisition(int iRequistionId, bool bReqFinalResult, long iTransactionId, Database db, DbTransaction Trans, int iWarehouseId, int iCompanyId, int iFinalApprovedBy = 0)
        {
            DbCommand oDbCommand = null;
            IDataReader oReader = null;
            try
            {

                // The pass/fail result is stored as 1 or 0, and the approving user defaults to 0
                // when it is not passed.
                string strQry = string.Format(@"update tQC_RequisitionHeader{0} set bClose=1 ,iFinalResult={1},iFinalResultUser={3} where iReqHeaderId={2} ",
                    GetSuffix(iCompanyId),
                    bReqFinalResult == false ? 0 : 1,
                    iRequistionId,
                    iFinalApprovedBy);
                oDbCommand = db.GetSqlStringCommand(strQry);
                oDbCommand.CommandTimeout = 0;

                // All later steps run only when a header row with this id existed.
                if (db.ExecuteNonQuery(oDbCommand, Trans) > 0)
                {
                    // The inventory body row linked to the transaction gets QC status 3 on pass
                    // and 2 on fail.
                    strQry = string.Format(
                        @"update tCore_Indta{0} set iQCStatus = case when {2}=1 then 3 else 2 end where iBodyId= (select iBodyId from tCore_Data{0} where iTransactionId={1}) ",
                                GetSuffix(iCompanyId),
                                iTransactionId,
                                bReqFinalResult == false ? 0 : 1);
                    oDbCommand = db.GetSqlStringCommand(strQry);
                    oDbCommand.CommandTimeout = 0;
                    db.ExecuteNonQuery(oDbCommand, Trans);

                    // A positive iWarehouseId moves the transaction to that inventory tag; 0 or
                    // less keeps the current iInvTag. Either way the row counts as updated, so the
                    // stock step can still follow.
                    strQry = string.Format(@"update tCore_Data{0} set iInvTag = case when  {2}>0 then {2} else  iInvTag end where iTransactionId={1} ",
                        GetSuffix(iCompanyId),
                        iTransactionId,
                        iWarehouseId);
                    oDbCommand = db.GetSqlStringCommand(strQry);
                    oDbCommand.CommandTimeout = 0;

                    // Stock is posted only when the transaction row exists and the result is a
                    // pass. A failed result closes the requisition but posts nothing here.
                    if (db.ExecuteNonQuery(oDbCommand, Trans) > 0 & bReqFinalResult)
                    {
                        // Reads the date, product, tag, quantities, stock value and the header's
                        // bUpdateStocks for the transaction. Only the first row is used.
                        strQry = string.Format(@"select iDate, iProduct, iInvTag, fAlternateQty, mStockValue, fQuantityInBase,c.bUpdateStocks from tCore_Data{0} a join tCore_Indta{0} b on a.iBodyId = b.iBodyId
                                                   join tCore_Header{0} c on a.iHeaderId = c.iHeaderId
                                                   where iTransactionId = {1} ",
                                                     GetSuffix(iCompanyId),
                                                     iTransactionId);
                        oDbCommand = db.GetSqlStringCommand(strQry);
                        oDbCommand.CommandTimeout = 0;
                        oReader = db.ExecuteReader(oDbCommand, Trans);
                        decimal mStockValue = 0;
                        decimal fQuantityInBase = 0;
                        decimal fAlternateQty = 0;
                        int iProduct = 0;
                        int iDate = 0;
                        int iInvTag = 0;
                        bool bUpdateStocks = false;
                        // If no row comes back, all values stay zero and bUpdateStocks stays
                        // false, so the posting below is skipped.
                        if (oReader.Read())
                        {
                            mStockValue = Convert.ToDecimal(oReader["mStockValue"]);
                            fQuantityInBase = Convert.ToDecimal(oReader["fQuantityInBase"]);
                            fAlternateQty = Convert.ToDecimal(oReader["fAlternateQty"]);
                            iProduct = Convert.ToInt32(oReader["iProduct"]);
                            iDate = Convert.ToInt32(oReader["iDate"]);
                            iInvTag = Convert.ToInt32(oReader["iInvTag"]);
                            bUpdateStocks = Convert.ToBoolean(oReader["bUpdateStocks"]);
                        }
                        if (oReader != null) oReader.Close();
                        decimal fQuantityOut = 0;
                        decimal fQuantityIn = 0;
                        decimal mActualCost = mStockValue;
                        // A negative base quantity is posted as an issue with zero value, and a
                        // positive or zero quantity as a receipt carrying the stock value. For
                        // example, -5 with value 100 adds -5 to fQiss and nothing to mVal, while
                        // 10 adds 10 to fQrec and 100 to mVal.
                        if (fQuantityInBase < 0)
                        {
                            fQuantityOut = fQuantityInBase;
                            mActualCost = 0;
                        }
                        else
                        {
                            fQuantityIn = fQuantityInBase;
                        }
                        // Posting happens only when the document header allows stock updates.
                        if (bUpdateStocks)
                        {
                            // Upserts the balance row keyed by product, date and inventory tag:
                            // existing totals are increased, otherwise a new row is inserted.
                            // fQCQty always receives 0.
                            strQry = string.Format(
                        @"if exists (select iProduct from tCore_ibals{0} where iProduct = {1} and iDate = {2} and iInvTag = {3})
                                                      update tCore_ibals{0} set fQiss = fQiss + {4}, fQrec = fQrec + {5}, mVal = mVal + {6}, fAltQty = fAltQty + {7}, fQCQty = fQCQty + {8}
                                                      where iProduct = {1} and iDate = {2} and iInvTag = {3}
                                                   else
                                                      insert into tCore_ibals{0} (iProduct, iDate, iInvTag, fQiss, fQrec, mVal, fAltQty, fQCQty) values({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8})",
                                                   GetSuffix(iCompanyId),
                                                  iProduct,
                                                  iDate,
                                                  iInvTag,
                                                  fQuantityOut,
                                                  fQuantityIn,
                                                  mActualCost,
                                                  fAlternateQty,
                                                  0);
                            oDbCommand = db.GetSqlStringCommand(strQry);
                            db.ExecuteScalar(oDbCommand, Trans);
                            //update indicator to StockUpdated
                            strQry = string.Format("update tCore_Data{0} set bSuspendUpdateStocks=0 where iTransactionId={1}", GetSuffix(iCompanyId), iTransactionId);
                            // After posting, bSuspendUpdateStocks on the transaction row is
                            // cleared inside the same transaction.
                            oDbCommand = db.GetSqlStringCommand(strQry);
                            db.ExecuteNonQuery(oDbCommand, Trans);
                        }
                    }

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Any exception is turned into false, and the caller's transaction is left for the
                // caller to roll back.
                return false;
            }
        }
        
        /// <summary>
        /// Deletes one requisition only when no tQC_TestingHeader row refers to it; otherwise
        /// strMsg is set and false is returned. No transaction is used, so statements that already
        /// ran stay applied if a later one throws. Any exception is reported through strMsg. It
        /// also returns true when the delete batch removed nothing.
        /// </summary>
        public bool DeleteQCRequisitionData(int ReqHeaderID, ref string strMsg, int iCompanyId)
        {

            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand oDbCommand = null;
            string strQuery = "";
            try
            {
                strQuery = string.Format(@"select Count(*) Cunt from tQC_TestingHeader{0} where iReqHeaderId={1}", GetSuffix(iCompanyId), ReqHeaderID);
                oDbCommand = db.GetSqlStringCommand(strQuery);
                oDbCommand.CommandTimeout = 0;
                int iCount = Convert.ToInt32(db.ExecuteScalar(oDbCommand));
                if (iCount <= 0)
                {

                    strQuery = string.Empty;
                    strQuery = string.Format("select iReqBodyId from tQC_RequisitionBody{0} where iReqHeaderId = {1}", GetSuffix(iCompanyId), ReqHeaderID);
                    // ExecuteScalar yields the first body row only. A header with no body rows
                    // gives null, which Convert.ToInt32 turns into 0.
                    int ireqbodyId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strQuery));

                    strQuery = string.Empty;
                    strQuery = strQuery = String.Format("select bTestType from mQC_TestDefinitionHeader where iTestDefHeaderId = (select iTestDefHeaderId from tQC_RequisitionBody{0} where iReqBodyId = {1})", GetSuffix(iCompanyId), ireqbodyId);
                    // The test type of that body's test definition decides which alert screen is
                    // searched after the delete.
                    bool bTestType = Convert.ToBoolean(db.ExecuteScalar(CommandType.Text, strQuery));

                    strQuery = string.Empty;
                    string strReqExtraBody = string.Empty;
                    string strReqExtraHeader = string.Empty;

                    // The extra tables are optional per company, hence the sys.tables guard. The
                    // extra body rows are found through tQC_RequisitionBody, so this block must
                    // run before the body rows are deleted, or the subquery would match nothing.
                    strReqExtraBody = string.Format(@"if exists (select name from sys.tables where name = 'tQC_RequisitionExtraBody{0}')
                                                Begin
                                                delete from tQC_RequisitionExtraBody{1} where iReqBodyId in (select iReqBodyId from tQC_RequisitionBody{2} where iReqHeaderId = {3})
                                                end ", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), ReqHeaderID);


                    strReqExtraHeader = string.Format(@"if exists (select name from sys.tables where name = 'tQC_RequisitionExtraHeader{0}')
                                                Begin
                                                delete from tQC_RequisitionExtraHeader{1} where iReqHeaderId = {2};
                                                end ", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), ReqHeaderID);

                    // The batch runs in the order extra body, body, extra header, header, so child
                    // rows go before the header they belong to.
                    strQuery = string.Format(@"{2};
                                            delete from tQC_RequisitionBody{0} where iReqHeaderId={1};
                                               {3};
                                            delete from tQC_RequisitionHeader{0} where iReqHeaderId={1};",
                                              GetSuffix(iCompanyId), ReqHeaderID, strReqExtraBody, strReqExtraHeader);
                    oDbCommand = db.GetSqlStringCommand(strQuery);
                    oDbCommand.CommandTimeout = 0;
                    // Alert cleanup runs only when the batch reports at least one affected row.
                    if (Convert.ToInt32(db.ExecuteNonQuery(oDbCommand)) > 0)
                    {
                        // A true test type searches the machine-check screen; false searches the
                        // man-check screen.
                        int talertScreen = (bTestType == true) ? (int)AlertScreen.RequisitionMachineCheck : (int)AlertScreen.RequisitionManCheck;
                        strQuery = string.Empty;
                        // Finds alert and user pairs in module 25 for that screen and body id
                        // whose detail status is neither 2 nor 5.
                        strQuery = string.Format(@"SELECT mCore_Alert.iAlertId,iUserId FROM mCore_Alert
                                                    INNER JOIN mCore_AlertDetails ON mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId and iStatus not in (2,5) AND iModuleId=25 and iScreenId = {0}
                                                    AND iRecordId= {1}", talertScreen, ireqbodyId);
                        IDataReader oReader = db.ExecuteReader(CommandType.Text, strQuery);
                        List<IdNamePair> iDs = new List<IdNamePair>();
                        while (oReader.Read())
                        {
                            iDs.Add(new IdNamePair { ID = Convert.ToInt32(oReader["iAlertId"]), Tag = Convert.ToInt32(oReader["iUserId"]) });
                        }
                        oReader.Close();

                        if (iDs != null && iDs.Count > 0)
                        {
                            for (int i = 0; i < iDs.Count; i++)
                            {
                                // Each pair is marked deleted one at a time, for that user and
                                // that alert.
                                new Alert().UpdateAlertStatus(AlertStatus.Deleted, Convert.ToInt32(iDs[i].Tag), Convert.ToInt32(iDs[i].ID), iCompanyId);

                            }
                        }
                        // Alerts on the requisition approval screen are keyed by the header id,
                        // not the body id, and are removed separately.
                        new Alert().DeleteAlert(0, (int)AlertModule.Quality, (int)AlertScreen.RequisitionApproval, ReqHeaderID, iCompanyId);
                    }

                }
                else
                {
                    strMsg = "Cannot Delete this Requisition,Already in Use";
                    return false;
                }

            }
            catch (Exception ex)
            {
                strMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes only body and header rows for each listed requisition; extra tables and alerts
        /// are not touched. It stops at the first one in use. Without a transaction, earlier
        /// deletions stay: for [A, B, C] with B in use, A is deleted, B and C are kept, and false
        /// is returned.
        /// </summary>
        public bool DeleteQCRequisitionData(List<QcRequisitionHeader> lstQcRequisitionHeader, ref string strMsg, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand oDbCommand = null;
            string strQuery = "";
            try
            {
                for (int i = 0; i < lstQcRequisitionHeader.Count(); i++)
                {
                    strQuery = string.Format(@"select Count(*) Cunt from tQC_TestingHeader{0} where iReqHeaderId={1}", GetSuffix(iCompanyId), lstQcRequisitionHeader[i].ReqHeaderId);
                    oDbCommand = db.GetSqlStringCommand(strQuery);
                    oDbCommand.CommandTimeout = 0;
                    int iCount = Convert.ToInt32(db.ExecuteScalar(oDbCommand));
                    if (iCount <= 0)
                    {
                        strQuery = string.Format(@"delete from tQC_RequisitionBody{0} where iReqHeaderId={1};
                                           delete from tQC_RequisitionHeader{0} where iReqHeaderId={1};",
                            GetSuffix(iCompanyId), lstQcRequisitionHeader[i].ReqHeaderId);
                        oDbCommand = db.GetSqlStringCommand(strQuery);
                        oDbCommand.CommandTimeout = 0;
                        db.ExecuteNonQuery(oDbCommand);
                    }
                    else
                    {
                        // The message names the blocked requisition by RequisitionNo.
                        strMsg = "Cannot Delete this Requisition " + lstQcRequisitionHeader[i].RequisitionNo + ",Already in Use";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as the single-id overload, applied in list order. ID holds the header id and
        /// Name the number shown in the message. It stops at the first requisition in use, leaving
        /// earlier ones deleted.
        /// </summary>
        public bool DeleteQCRequisitionDataById(List<IdNamePair> lstQcRequisitionHeaderIds, ref string strMsg, int iCompanyId)
        {

            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand oDbCommand = null;
            string strQuery = "";
            try
            {
                for (int i = 0; i < lstQcRequisitionHeaderIds.Count(); i++)
                {
                    strQuery = string.Format(@"select Count(*) Cunt from tQC_TestingHeader{0} where iReqHeaderId={1}", GetSuffix(iCompanyId), lstQcRequisitionHeaderIds[i].ID);
                    oDbCommand = db.GetSqlStringCommand(strQuery);
                    oDbCommand.CommandTimeout = 0;
                    int iCount = Convert.ToInt32(db.ExecuteScalar(oDbCommand));
                    if (iCount <= 0)
                    {
                        int iReqBodyId = 0;
                        strQuery = string.Empty;
                        strQuery = string.Format("select iReqBodyId from tQC_RequisitionBody{0} where iReqHeaderId = {1}", GetSuffix(iCompanyId), lstQcRequisitionHeaderIds[i].ID);
                        // Only the first body row is used; no body rows gives 0.
                        iReqBodyId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strQuery));

                        strQuery = string.Empty;
                        strQuery = strQuery = String.Format("select bTestType from mQC_TestDefinitionHeader where iTestDefHeaderId = (select iTestDefHeaderId from tQC_RequisitionBody{0} where iReqBodyId = {1})", GetSuffix(iCompanyId), iReqBodyId);
                        bool bTestType = Convert.ToBoolean(db.ExecuteScalar(CommandType.Text, strQuery));

                        strQuery = string.Empty;
                        string strReqExtraBody = string.Empty;
                        string strReqExtraHeader = string.Empty;

                        // Must run before the body delete below, because it finds extra body rows
                        // through tQC_RequisitionBody.
                        strReqExtraBody = string.Format(@"if exists (select name from sys.tables where name = 'tQC_RequisitionExtraBody{0}')
                                                Begin
                                                delete from tQC_RequisitionExtraBody{1} where iReqBodyId in (select iReqBodyId from tQC_RequisitionBody{2} where iReqHeaderId = {3})
                                                end ", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), lstQcRequisitionHeaderIds[i].ID);


                        strReqExtraHeader = string.Format(@"if exists (select name from sys.tables where name = 'tQC_RequisitionExtraHeader{0}')
                                                Begin
                                                delete from tQC_RequisitionExtraHeader{1} where iReqHeaderId = {2};
                                                end ", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), lstQcRequisitionHeaderIds[i].ID);

                        strQuery = string.Format(@"{2};
                                            delete from tQC_RequisitionBody{0} where iReqHeaderId={1};
                                               {3};
                                            delete from tQC_RequisitionHeader{0} where iReqHeaderId={1};",
                            GetSuffix(iCompanyId), lstQcRequisitionHeaderIds[i].ID, strReqExtraBody, strReqExtraHeader);
                        oDbCommand = db.GetSqlStringCommand(strQuery);
                        oDbCommand.CommandTimeout = 0;
                        // Alerts are cleared only when the batch reports affected rows.
                        if (Convert.ToInt32(db.ExecuteNonQuery(oDbCommand)) > 0)
                        {
                            int talertScreen = (bTestType == true) ? (int)AlertScreen.RequisitionMachineCheck : (int)AlertScreen.RequisitionManCheck;
                            strQuery = string.Empty;
                            strQuery = string.Format(@"SELECT mCore_Alert.iAlertId,iUserId FROM mCore_Alert
                                                    INNER JOIN mCore_AlertDetails ON mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId and iStatus not in (2,5) AND iModuleId=25 and iScreenId = {0}
                                                    AND iRecordId = {1}", talertScreen, iReqBodyId);
                            IDataReader oReader = db.ExecuteReader(CommandType.Text, strQuery);
                            List<IdNamePair> iDs = new List<IdNamePair>();
                            while (oReader.Read())
                            {
                                iDs.Add(new IdNamePair { ID = Convert.ToInt32(oReader["iAlertId"]), Tag = Convert.ToInt32(oReader["iUserId"]) });
                            }
                            oReader.Close();

                            if (iDs != null && iDs.Count > 0)
                            {
                                for (int j = 0; j < iDs.Count; j++)
                                {
                                    new Alert().UpdateAlertStatus(AlertStatus.Deleted, Convert.ToInt32(iDs[j].Tag), Convert.ToInt32(iDs[j].ID), iCompanyId);

                                }
                            }
                            // Approval-screen alerts are keyed by the header id from the list
                            // item.
                            new Alert().DeleteAlert(0, (int)AlertModule.Quality, (int)AlertScreen.RequisitionApproval, lstQcRequisitionHeaderIds[i].ID, iCompanyId);
                        }

                    }
                    else
                    {
                        // Returns at once; requisitions later in the list are not checked.
                        strMsg = "Cannot Delete this Requisition " + lstQcRequisitionHeaderIds[i].Name + ",Already in Use";
                        return false;
                    }

                }
            }
            catch (Exception ex)
            {
                strMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the requisition before or after iCurrentId (bPreviuse true means before) and loads
        /// it through QCGetRequisitionData. A non-zero iEmployeeId limits the search to headers
        /// whose body rows are allotted to that employee. On an exception, the list returned is
        /// still the empty one created here.
        /// </summary>
        public List<QcRequisitionHeader> GetPreviousOrNextIdRequisitionData(int iCurrentId, bool bPreviuse, int iCompanyId, int iEmployeeId = 0)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand oDbCommand = null;
            List<QcRequisitionHeader> listedData = new List<QcRequisitionHeader>();
            // Asking for the next record with no current id returns an empty list without
            // querying.
            if (iCurrentId == 0 && !bPreviuse) return listedData;//considering a situation where list doesnt have first record and left clicked....

            try
            {
                string strQuerySelQCRequisitionPrevoiuseOrNext = string.Empty;

                int iReqID = 0;

                if (!bPreviuse && iCurrentId > 0)
                {
                    if (iEmployeeId == 0)
                    {
                        strQuerySelQCRequisitionPrevoiuseOrNext = string.Format("select top 1 isnull(iReqHeaderId,0) iReqHeaderId, sRequisitionNo from tQC_RequisitionHeader{1} where iReqHeaderId>{0}", iCurrentId, GetSuffix(iCompanyId));
                    }
                    else
                    {
                        // Distinct (allotted user, header) pairs are joined in, with a null
                        // allotment read as 0. Ascending order returns the smallest matching id
                        // above the current one. A positive employee id must equal iAllotedTo; a
                        // negative one compares iAllotedTo with itself, so every non-null
                        // allotment matches.
                        strQuerySelQCRequisitionPrevoiuseOrNext = string.Format(@"select top 1 sRequisitionNo,rh.iReqHeaderId from  tQC_RequisitionHeader{0} rh 
                                                left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId  from tQC_RequisitionBody{0} 
                                                group by iAllotedTo,iReqHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=rh.iReqHeaderId 
                                                where rh.iReqHeaderId > {1} and 
                                                ReqBodyUser.iAllotedTo= Case when {2} > 0 then {2} else  ReqBodyUser.iAllotedTo end order by rh.iReqHeaderId ", GetSuffix(iCompanyId), iCurrentId, iEmployeeId);


                    }
                }                
                else
                {
                    if (iEmployeeId == 0)
                    {
                    // Takes the largest id below the current one, or the overall largest when
                    // iCurrentId is 0. With ids 3, 8 and 12, current 10 gives 8 and current 0
                    // gives 12. When nothing is lower, max is NULL, ISNULL turns it into 0, and
                    // the outer select looks for id 0.
                    strQuerySelQCRequisitionPrevoiuseOrNext = string.Format(@"select sRequisitionNo, iReqHeaderId from tQC_RequisitionHeader{1} where iReqHeaderId in(
                                                select ISNULL(max(iReqHeaderId), 0) iReqHeaderId from tQC_RequisitionHeader{1}  where 1=1 {0} )",
                                                                      iCurrentId == 0 ? "" : " and iReqHeaderId <" + iCurrentId, GetSuffix(iCompanyId));
                    }
                    else
                    {
                        if (iCurrentId > 0)
                        {
                            // Descending order returns the largest matching id below the current
                            // one.
                            strQuerySelQCRequisitionPrevoiuseOrNext = string.Format(@"select top 1 sRequisitionNo,rh.iReqHeaderId from  tQC_RequisitionHeader{0} rh 
                                                left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId  from tQC_RequisitionBody{0} 
                                                group by iAllotedTo,iReqHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=rh.iReqHeaderId 
                                                where rh.iReqHeaderId < {1} and 
                                                ReqBodyUser.iAllotedTo= Case when {2} > 0 then {2} else  ReqBodyUser.iAllotedTo end order by rh.iReqHeaderId desc ", GetSuffix(iCompanyId), iCurrentId, iEmployeeId);
                        }
                        else
                        {
                            // With an employee filter and no current id, the latest header
                            // allotted to the employee is taken.
                            strQuerySelQCRequisitionPrevoiuseOrNext = string.Format(@"select top 1 sRequisitionNo,rh.iReqHeaderId from  tQC_RequisitionHeader{0} rh 
                                                left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId  from tQC_RequisitionBody{0} 
                                                group by iAllotedTo,iReqHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=rh.iReqHeaderId 
                                                where rh.iReqHeaderId <= (select max(iReqHeaderId) from tQC_RequisitionHeader{0}) and 
                                                ReqBodyUser.iAllotedTo= Case when {2} > 0 then {2} else  ReqBodyUser.iAllotedTo end order by rh.iReqHeaderId desc ", GetSuffix(iCompanyId), iCurrentId, iEmployeeId);
                        }
                    }

                }

                oDbCommand = db.GetSqlStringCommand(strQuerySelQCRequisitionPrevoiuseOrNext);
                oDbCommand.CommandTimeout = 0;
                IDataReader drPrevOrNextId = db.ExecuteReader(oDbCommand);
                string strReqNo = string.Empty;
                // With no row, iReqID stays 0 and strReqNo stays empty, and both are still passed
                // on.
                if (drPrevOrNextId.Read())
                {
                    strReqNo = drPrevOrNextId["sRequisitionNo"].ToString();
                    iReqID = Convert.ToInt32(drPrevOrNextId["iReqHeaderId"]);

                }
                drPrevOrNextId.Close();
                string strErrorMessage = string.Empty;

                int iMaxRecords = 0;
                // The found id and number are loaded with RecordOrder.Equal, and the employee
                // filter is forwarded.
                listedData = QCGetRequisitionData(iReqID, strReqNo, ref strErrorMessage, RecordOrder.Equal, 0, ref iMaxRecords, iCompanyId, -1, iEmployeeId);//passing 0 so that it will return only one record,view details.....

                return listedData;
            }
            catch (Exception ex)
            {
                // listedData is assigned only after a successful load, so an exception returns the
                // empty list.
                return listedData;
            }
        }

    }
}
