/*
 * Writes a QC requisition and deletes test definitions. The delete turns each definition header
 * into an id-and-name pair and passes the list to the by-id delete. The requisition save writes
 * the header first, so its id exists before any body row is written under it. Each newly allotted
 * test is collected into five parallel lists. Approval is recorded inside the transaction. Alerts
 * are raised afterwards from those lists on the same db, and Trans is not passed to them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.QC.DataStructs;

namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {
        /// <summary>
        /// Deletes the listed test definitions as <see cref="DeleteQCTestDefDtlsById"/> does, by
        /// their ids (a definition in use stops the run, named by its test name).
        /// </summary>
        public bool DeleteQCTestDefDtls(List<TestDefinitionHeader> lstTestDefinitionHeader, ref string strMsg, int iCompanyId)
        {
            // Each header becomes one pair, with ID from TestDefHeaderId and Name from TestName. A
            // null list throws in Select before the by-id delete runs.
            return DeleteQCTestDefDtlsById(lstTestDefinitionHeader.Select(p => new IdNamePair { ID = p.TestDefHeaderId, Name = p.TestName }).ToList(), ref strMsg, iCompanyId);
        }

        /// <summary>
        /// Saves a QC requisition: its header (new, or the stored one updated by id), its tests
        /// (one body row each; a new row takes its sequence from the product's test mapping when
        /// none is given), puts it into QC approval, and raises one alert per test for the
        /// employee it is allotted to (screen 4 for a sample test, 6 for a total test; record: the
        /// body id). With bOwnTransaction it opens the company database and its own transaction and
        /// commits or rolls back; otherwise it runs on the caller's db and Trans and leaves that
        /// to the caller. The requisition number is the caller's (GetMaxNoForQCRequisition).
        /// </summary>
        public RequisitionStatus SaveQcRequisitionData(QcRequisitionHeader RequisitionData, Database db, DbTransaction Trans, bool bOwnTransaction, int iCompanyId, bool bFromSampleCheckScreen, string strRMANumbers, string strBatchNo, List<IdNamePair> lstExtraFields)
        {
            // objStatus is returned on every path. bResult stays false unless the whole save,
            // including the alert step, gets through.
            RequisitionStatus objStatus = new RequisitionStatus();
            // cn stays null unless this call opens its own connection, so the finally block only
            // ever closes a connection made here.
            DbConnection cn = null;
            try
            {
                // A caller that passes no db still gets the company database. The other arguments
                // to GetDatabase are passed as they stand.
                if (db == null)
                    db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // A connection is opened and Trans replaced only when bOwnTransaction is set.
                // Otherwise every command runs on the caller's Trans as given.
                if (bOwnTransaction)
                {
                    cn = db.CreateConnection();
                    cn.Open();
                    Trans = cn.BeginTransaction();
                }

                // The suffix is formatted into both requisition table names, so header and body
                // rows go to the same suffixed tables.
                string strSuffix = GetSuffix(iCompanyId);
                DbCommand cmd;
                // A ReqHeaderId of 0 marks a new requisition. Both statements end in a select, so
                // ExecuteScalar yields the header id either way: the new identity, or the given id
                // echoed back.
                if (RequisitionData.ReqHeaderId == 0)
                {
                    cmd = db.GetSqlStringCommand(string.Format(@"insert into tQC_RequisitionHeader{0} (sRequisitionNo,iDate,iDocType,iProductId,dQtyAvailable,iWorkcenter,iProcessId,iTotalSampleSize,
                        iProductionOrderId,iJobOrderId,bIsJobWorker,dAlternateQty,iTransactionId,iFromProcess,iReceiptBodyId,bClose,sRemarks,iSeriesTag,iUnit,bConsiderSeriesTag,iUserId)
                        values (@sRequisitionNo,@iDate,@iDocType,@iProductId,@dQtyAvailable,@iWorkcenter,@iProcessId,@iTotalSampleSize,
                        @iProductionOrderId,@iJobOrderId,@bIsJobWorker,@dAlternateQty,@iTransactionId,@iFromProcess,@iReceiptBodyId,@bClose,@sRemarks,@iSeriesTag,@iUnit,@bConsiderSeriesTag,@iUserId);
                        select cast(scope_identity() as int)", strSuffix));
                }
                else
                {
                    cmd = db.GetSqlStringCommand(string.Format(@"update tQC_RequisitionHeader{0} set sRequisitionNo=@sRequisitionNo,iDate=@iDate,iDocType=@iDocType,iProductId=@iProductId,
                        dQtyAvailable=@dQtyAvailable,iWorkcenter=@iWorkcenter,iProcessId=@iProcessId,iTotalSampleSize=@iTotalSampleSize,iProductionOrderId=@iProductionOrderId,
                        iJobOrderId=@iJobOrderId,bIsJobWorker=@bIsJobWorker,dAlternateQty=@dAlternateQty,iTransactionId=@iTransactionId,iFromProcess=@iFromProcess,
                        iReceiptBodyId=@iReceiptBodyId,bClose=@bClose,sRemarks=@sRemarks,iSeriesTag=@iSeriesTag,iUnit=@iUnit,bConsiderSeriesTag=@bConsiderSeriesTag
                        where iReqHeaderId=@iReqHeaderId;
                        select @iReqHeaderId", strSuffix));
                    db.AddInParameter(cmd, "@iReqHeaderId", DbType.Int32, RequisitionData.ReqHeaderId);
                }
                db.AddInParameter(cmd, "@sRequisitionNo", DbType.String, RequisitionData.RequisitionNo ?? string.Empty);
                db.AddInParameter(cmd, "@iDate", DbType.Int32, RequisitionData.dDate);
                db.AddInParameter(cmd, "@iDocType", DbType.Int32, RequisitionData.DocType);
                db.AddInParameter(cmd, "@iProductId", DbType.Int32, RequisitionData.ProductId);
                db.AddInParameter(cmd, "@dQtyAvailable", DbType.Decimal, RequisitionData.QtyAvailable);
                db.AddInParameter(cmd, "@iWorkcenter", DbType.Int32, RequisitionData.Workcenter);
                db.AddInParameter(cmd, "@iProcessId", DbType.Int32, RequisitionData.ProcessID);
                db.AddInParameter(cmd, "@iTotalSampleSize", DbType.Decimal, RequisitionData.TotalSampleSize);
                db.AddInParameter(cmd, "@iProductionOrderId", DbType.Int32, RequisitionData.ProductionOrderId);
                db.AddInParameter(cmd, "@iJobOrderId", DbType.Int32, RequisitionData.JobOrderId);
                db.AddInParameter(cmd, "@bIsJobWorker", DbType.Boolean, RequisitionData.IsJobWorker);
                db.AddInParameter(cmd, "@dAlternateQty", DbType.Decimal, RequisitionData.AlternateQty);
                db.AddInParameter(cmd, "@iTransactionId", DbType.Int64, RequisitionData.TransactionId);
                db.AddInParameter(cmd, "@iFromProcess", DbType.Int16, RequisitionData.FromProcess);
                db.AddInParameter(cmd, "@iReceiptBodyId", DbType.Int32, RequisitionData.ReceiptBodyId);
                db.AddInParameter(cmd, "@bClose", DbType.Boolean, RequisitionData.bClose);
                db.AddInParameter(cmd, "@sRemarks", DbType.String, RequisitionData.sRemarks ?? string.Empty);
                db.AddInParameter(cmd, "@iSeriesTag", DbType.Int32, RequisitionData.iSeriesTag);
                db.AddInParameter(cmd, "@iUnit", DbType.Int32, RequisitionData.iUnitId);
                db.AddInParameter(cmd, "@bConsiderSeriesTag", DbType.Boolean, RequisitionData.bConsiderSeriesTag);
                // iUserId is bound for both statements, but only the insert writes it, so an
                // update keeps the stored user.
                db.AddInParameter(cmd, "@iUserId", DbType.Int32, RequisitionData.iUserId);
                // The id is written back into RequisitionData before the body loop, because every
                // body row takes it as its iReqHeaderId.
                RequisitionData.ReqHeaderId = Convert.ToInt32(db.ExecuteScalar(cmd, Trans));

                // The five lists run in parallel, one entry per alerted test at the same index.
                // They carry the alert data past the commit to SaveAlertRequisition.
                List<int> lstAlertUsers = new List<int>();
                List<int> lstDueDates = new List<int>();
                List<int> lstRecordIds = new List<int>();
                List<int> lstTestIds = new List<int>();
                List<int> lstTestTypes = new List<int>();
                // A null body list saves only the header and raises no alerts.
                if (RequisitionData.lstRequisitionBobyDetails != null)
                {
                    foreach (QcRequisitionBody objBody in RequisitionData.lstRequisitionBobyDetails)
                    {
                        // Every body row is bound to this header, whatever header id it carried
                        // before.
                        objBody.ReqHeaderId = RequisitionData.ReqHeaderId;
                        if (objBody.ReqBodyId == 0)
                        {
                            // For a new row, an iSequence of 0 or less is replaced by the first
                            // mapping row's sequence for this test and product. For example,
                            // iSequence 0 with a mapping holding 3 stores 3. No mapping row at all
                            // makes the subquery, and so the stored sequence, null.
                            cmd = db.GetSqlStringCommand(string.Format(@"insert into tQC_RequisitionBody{0} (iReqHeaderId,iTestDefHeaderId,dMaxSampleSize,iDueDate,iAllotedTo,iSequence)
                                values (@iReqHeaderId,@iTestDefHeaderId,@dMaxSampleSize,@iDueDate,@iAllotedTo,
                                case when @iSequence>0 then @iSequence else (select top 1 isnull(iSequence,0) from mQC_ProductTestMapping where iTestDefHeaderId=@iTestDefHeaderId and iProductId=@iProductId) end);
                                select cast(scope_identity() as int)", strSuffix));
                            // Only the insert's mapping lookup needs the product id, so the update
                            // does not bind it.
                            db.AddInParameter(cmd, "@iProductId", DbType.Int32, RequisitionData.ProductId);
                        }
                        else
                        {
                            // An update keeps the stored sequence unless a positive one is given.
                            cmd = db.GetSqlStringCommand(string.Format(@"update tQC_RequisitionBody{0} set iReqHeaderId=@iReqHeaderId,iTestDefHeaderId=@iTestDefHeaderId,dMaxSampleSize=@dMaxSampleSize,
                                iDueDate=@iDueDate,iAllotedTo=@iAllotedTo,iSequence=case when @iSequence>0 then @iSequence else iSequence end where iReqBodyId=@iReqBodyId;
                                select @iReqBodyId", strSuffix));
                            db.AddInParameter(cmd, "@iReqBodyId", DbType.Int32, objBody.ReqBodyId);
                        }
                        db.AddInParameter(cmd, "@iReqHeaderId", DbType.Int32, objBody.ReqHeaderId);
                        db.AddInParameter(cmd, "@iTestDefHeaderId", DbType.Int32, objBody.TestDefHeaderId);
                        db.AddInParameter(cmd, "@dMaxSampleSize", DbType.Decimal, objBody.MaxSampleSize);
                        db.AddInParameter(cmd, "@iDueDate", DbType.Int32, objBody.DueDate);
                        db.AddInParameter(cmd, "@iAllotedTo", DbType.Int32, objBody.AllotedTo);
                        db.AddInParameter(cmd, "@iSequence", DbType.Int32, objBody.iSequence);
                        // bNew must be read before ExecuteScalar overwrites ReqBodyId with the
                        // saved id.
                        bool bNew = objBody.ReqBodyId == 0;
                        objBody.ReqBodyId = Convert.ToInt32(db.ExecuteScalar(cmd, Trans));

                        // Only a newly raised test is told to the employee it is allotted to.
                        if (bNew && objBody.AllotedTo > 0)
                        {
                            // The test type is read in the same transaction and reduced to 1 or 0.
                            // If no definition row is found, the null scalar converts to false,
                            // giving 0.
                            cmd = db.GetSqlStringCommand("select isnull(bTestType,0) from mQC_TestDefinitionHeader where iTestDefHeaderId=@iTestDefHeaderId");
                            db.AddInParameter(cmd, "@iTestDefHeaderId", DbType.Int32, objBody.TestDefHeaderId);
                            lstTestTypes.Add(Convert.ToBoolean(db.ExecuteScalar(cmd, Trans)) ? 1 : 0);
                            lstAlertUsers.Add(objBody.AllotedTo);
                            lstDueDates.Add(objBody.DueDate);
                            lstRecordIds.Add(objBody.ReqBodyId);
                            lstTestIds.Add(objBody.TestDefHeaderId);
                        }
                    }
                }

                // The status carries the saved header id and the requisition number exactly as the
                // caller supplied it.
                objStatus.RequisitionId = RequisitionData.ReqHeaderId;
                objStatus.RequisitionNo = RequisitionData.RequisitionNo;

                string strError = string.Empty;
                // Approval is recorded in the same transaction. The save throws only when the call
                // fails and also returns a message; a false result with an empty message lets the
                // save go on.
                if (!new QCSettings().SaveQualityControlAuthorization(iCompanyId, QCScreen.Requisition, RequisitionData.ReqHeaderId, RequisitionData.RequisitionNo, ref strError, Trans) && !string.IsNullOrEmpty(strError))
                    throw new Exception(strError);

                if (bOwnTransaction)
                {
                    Trans.Commit();
                    // Trans is cleared after commit, so if the alert step throws, the catch does
                    // not try to roll back a committed transaction.
                    Trans = null;
                }
                // The last argument is the inverse of bFromSampleCheckScreen. If this step throws,
                // bResult is false and sErrorMsg is set, even though an owned transaction has
                // already committed.
                SaveAlertRequisition(RequisitionData, objStatus, lstAlertUsers, lstDueDates, lstRecordIds, lstTestIds, db, iCompanyId, lstTestTypes, strRMANumbers, strBatchNo, !bFromSampleCheckScreen, lstExtraFields);
                objStatus.bResult = true;
            }
            catch (Exception ex)
            {
                // Only a transaction this call opened, and has not yet committed, is rolled back.
                // A caller's transaction is left for the caller to roll back or commit.
                if (bOwnTransaction && Trans != null)
                    Trans.Rollback();
                // Errors are logged and handed back in the status rather than rethrown.
                FConvert.LogFile(strLogFile, ex.Message);
                objStatus.bResult = false;
                objStatus.sErrorMsg = ex.Message;
            }
            finally
            {
                if (cn != null && cn.State == ConnectionState.Open)
                    cn.Close();
            }
            return objStatus;
        }
    }
}
