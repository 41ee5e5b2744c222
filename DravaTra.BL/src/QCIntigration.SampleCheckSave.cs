/*
 * Saves one sample check to the company's QC tables in a single transaction, then optionally
 * closes its requisition. Every save rewrites the full set of child rows from the object passed
 * in, because an existing header has its parameter rows and their values deleted first. Ids
 * generated by the database are written back into the header and body objects as the rows are
 * inserted. After the save commits, the header id goes to CloseRequisition, which opens its own
 * connection and transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.QC.DataStructs;
using DravaTra.DataStructs;
using DravaTra.DataStructs.Utilities;

namespace DravaTra.BL
{
    public partial class QCIntigration
    {
        /// <summary>
        /// Saves a sample check (QC inspection) in one transaction: the testing header
        /// (tQC_TestingHeader, new or rewritten in place), its parameter rows (tQC_TestingBody)
        /// and each row's sample values (tQC_SampleCheckBodyValue), in the columns the sample
        /// check's load and delete read. When the check closes its requisition (bClose) the
        /// requisition is then closed with its result through CloseRequisition, which posts the
        /// stock of the passed and failed quantities (the voucher data, tags and shortage stock
        /// are handed on to it). bReqSaved tells whether the check was saved. lstTestIds,
        /// strRemarks and bFromModifyResult are not used (nothing shows what the list of tests adds;
        /// the one caller passes the other two empty).
        /// </summary>
        public RequisitionPostingStatus SaveQcInspectionData(QcSampleCheckHeader objSampleCheck, List<int> lstTestIds, int iCompanyId, QCStockVoucherData objQCStockVoucherData = null,
            List<FocusTags> lstHeaderTags = null, List<List<FocusTags>> lstBodyTags = null, List<List<FocusTags>> lstBodyTagsPassed = null, bool bTotalTest = false,
            ShortageStockData objShortageStockData = null, string strRemarks = null, bool bFromModifyResult = false)
        {
            RequisitionPostingStatus objStatus = new RequisitionPostingStatus();
            // The database and the table suffix both come from the company id. Every table name
            // below is formatted with sSuffix, so each company reads and writes its own set of
            // tables.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            string sSuffix = FConvert.GetSuffix(iCompanyId);
            using (DbConnection con = db.CreateConnection())
            {
                con.Open();
                // The header, body and value writes all share this transaction, so a failure at
                // any point rolls back the whole check instead of leaving a header without its
                // rows.
                DbTransaction tran = con.BeginTransaction();
                try
                {
                    // Today's date as an integer in the company's calendar type. On insert it
                    // fills both the created and the modified date, so a new row starts with
                    // identical stamps.
                    int iToday = new Date().GetToday(MRPGlobal.GetCalType(iCompanyId)).Value;
                    DbCommand cmd;
                    // A TestHeaderId of 0 marks an unsaved check; any other value is treated as an
                    // existing header to rewrite.
                    if (objSampleCheck.TestHeaderId == 0)
                    {
                        // iAuthStatus is fixed at 0 on insert. scope_identity in the same batch
                        // returns the new header id, which ExecuteScalar reads back.
                        cmd = db.GetSqlStringCommand(string.Format(@"insert into tQC_TestingHeader{0} (sDocNo,iDate,iReqHeaderId,iTestDefHeaderId,iReqBodyId,iProductId,iFinalResult,
                            sNarration,iApprovedBy,dQtyFailed,dQtyPassed,dQtyTested,iSeriesTag,sPrefix,iAuthStatus,iCreatedDate,iCreatedTime,iCreatedBy,iModifiedDate,iModifiedTime,iModifiedBy)
                            values (@sDocNo,@iDate,@iReqHeaderId,@iTestDefHeaderId,@iReqBodyId,@iProductId,@iFinalResult,@sNarration,@iApprovedBy,@dQtyFailed,@dQtyPassed,@dQtyTested,
                            @iSeriesTag,@sPrefix,0,@iToday,@iTime,@iUserId,@iToday,@iTime,@iUserId)
                            select cast(scope_identity() as int)", sSuffix));
                    }
                    else
                    {
                        // The created fields are left untouched on update. Values are deleted
                        // before bodies because they are found through the body ids; deleting the
                        // bodies first would leave the value rows unreachable. The final select
                        // returns the existing id, so both branches give ExecuteScalar the header
                        // id.
                        cmd = db.GetSqlStringCommand(string.Format(@"update tQC_TestingHeader{0} set sDocNo=@sDocNo,iDate=@iDate,iReqHeaderId=@iReqHeaderId,iTestDefHeaderId=@iTestDefHeaderId,
                            iReqBodyId=@iReqBodyId,iProductId=@iProductId,iFinalResult=@iFinalResult,sNarration=@sNarration,iApprovedBy=@iApprovedBy,dQtyFailed=@dQtyFailed,
                            dQtyPassed=@dQtyPassed,dQtyTested=@dQtyTested,iSeriesTag=@iSeriesTag,sPrefix=@sPrefix,iModifiedDate=@iToday,iModifiedTime=@iTime,iModifiedBy=@iUserId
                            where iTestHeaderId=@iTestHeaderId
                            delete from tQC_SampleCheckBodyValue{0} where iQCSampleCheckBodyId in (select iTestBodyId from tQC_TestingBody{0} where iTestHeaderId=@iTestHeaderId)
                            delete from tQC_TestingBody{0} where iTestHeaderId=@iTestHeaderId
                            select @iTestHeaderId", sSuffix));
                        // Only the update batch refers to @iTestHeaderId; the insert gets its id
                        // from scope_identity instead.
                        db.AddInParameter(cmd, "@iTestHeaderId", DbType.Int32, objSampleCheck.TestHeaderId);
                    }
                    // Null strings are stored as empty strings rather than database nulls, here
                    // and in the body and value inserts below.
                    db.AddInParameter(cmd, "@sDocNo", DbType.String, objSampleCheck.DocNo ?? string.Empty);
                    db.AddInParameter(cmd, "@iDate", DbType.Int32, objSampleCheck.Date);
                    db.AddInParameter(cmd, "@iReqHeaderId", DbType.Int32, objSampleCheck.ReqHeaderId);
                    db.AddInParameter(cmd, "@iTestDefHeaderId", DbType.Int32, objSampleCheck.TestDefHeaderId);
                    db.AddInParameter(cmd, "@iReqBodyId", DbType.Int32, objSampleCheck.ReqBodyId);
                    db.AddInParameter(cmd, "@iProductId", DbType.Int32, objSampleCheck.ProductId);
                    db.AddInParameter(cmd, "@iFinalResult", DbType.Int32, objSampleCheck.FinalResult);
                    db.AddInParameter(cmd, "@sNarration", DbType.String, objSampleCheck.Narration ?? string.Empty);
                    db.AddInParameter(cmd, "@iApprovedBy", DbType.Int32, objSampleCheck.ApprovedBy);
                    db.AddInParameter(cmd, "@dQtyFailed", DbType.Decimal, objSampleCheck.QtyFailed);
                    db.AddInParameter(cmd, "@dQtyPassed", DbType.Decimal, objSampleCheck.QtyPassed);
                    db.AddInParameter(cmd, "@dQtyTested", DbType.Decimal, objSampleCheck.QtyTested);
                    db.AddInParameter(cmd, "@iSeriesTag", DbType.Int32, objSampleCheck.iSeriesTag);
                    db.AddInParameter(cmd, "@sPrefix", DbType.String, objSampleCheck.sPrefix ?? string.Empty);
                    db.AddInParameter(cmd, "@iToday", DbType.Int32, iToday);
                    // A single time value feeds both the created and the modified time on insert.
                    db.AddInParameter(cmd, "@iTime", DbType.Int32, (int)Time.Now);
                    db.AddInParameter(cmd, "@iUserId", DbType.Int32, objSampleCheck.iUserId);
                    // The id is written back into the caller's object, so a later save of the same
                    // object takes the update branch. The CloseRequisition call below also
                    // receives this id.
                    objSampleCheck.TestHeaderId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));

                    // A null body list is treated as empty. The header is still saved, and on
                    // update it is left with no bodies.
                    foreach (QcSampleCheckBody objBody in objSampleCheck.lstQcSampleCheckBody ?? new List<QcSampleCheckBody>())
                    {
                        cmd = db.GetSqlStringCommand(string.Format(@"insert into tQC_TestingBody{0} (iTestHeaderId,iTestDefBodyId,iParameterId,bTestStatus,sValue,iResult,iTestedBy,sRemarks,
                            dLineWiseSampleQty,sPieceNo) values (@iTestHeaderId,@iTestDefBodyId,@iParameterId,@bTestStatus,@sValue,@iResult,@iTestedBy,@sRemarks,@dLineWiseSampleQty,@sPieceNo)
                            select cast(scope_identity() as int)", sSuffix));
                        // Every body insert uses the header id just returned, so the bodies of an
                        // existing check re-attach to the same header.
                        db.AddInParameter(cmd, "@iTestHeaderId", DbType.Int32, objSampleCheck.TestHeaderId);
                        db.AddInParameter(cmd, "@iTestDefBodyId", DbType.Int32, objBody.TestDefBodyId);
                        db.AddInParameter(cmd, "@iParameterId", DbType.Int32, objBody.ParameterId);
                        db.AddInParameter(cmd, "@bTestStatus", DbType.Boolean, objBody.TestStatus);
                        db.AddInParameter(cmd, "@sValue", DbType.String, objBody.Value ?? string.Empty);
                        db.AddInParameter(cmd, "@iResult", DbType.Int32, (int)objBody.Result);
                        db.AddInParameter(cmd, "@iTestedBy", DbType.Int32, objBody.TestedBy);
                        db.AddInParameter(cmd, "@sRemarks", DbType.String, objBody.Remarks ?? string.Empty);
                        db.AddInParameter(cmd, "@dLineWiseSampleQty", DbType.Decimal, objBody.dLineWiseSampleQty);
                        db.AddInParameter(cmd, "@sPieceNo", DbType.String, objBody.sPieceNo ?? string.Empty);
                        // The new body id is needed before the inner loop because each value row
                        // links to its body through iQCSampleCheckBodyId.
                        objBody.TestBodyId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));
                        objBody.TestHeaderId = objSampleCheck.TestHeaderId;

                        // The parameter and test definition ids on each value row are copied from
                        // its body; only sValue and iResult come from the value object.
                        foreach (QCSampleCheckBodyValues objValue in objBody.lstQCSampleCheckBodyValues ?? new List<QCSampleCheckBodyValues>())
                        {
                            cmd = db.GetSqlStringCommand(string.Format(@"insert into tQC_SampleCheckBodyValue{0} (iParameterId,iQCSampleCheckBodyId,iQCTestDefBodyId,sValue,iResult)
                                values (@iParameterId,@iQCSampleCheckBodyId,@iQCTestDefBodyId,@sValue,@iResult)", sSuffix));
                            db.AddInParameter(cmd, "@iParameterId", DbType.Int32, objBody.ParameterId);
                            db.AddInParameter(cmd, "@iQCSampleCheckBodyId", DbType.Int32, objBody.TestBodyId);
                            db.AddInParameter(cmd, "@iQCTestDefBodyId", DbType.Int32, objBody.TestDefBodyId);
                            db.AddInParameter(cmd, "@sValue", DbType.String, objValue.sValue ?? string.Empty);
                            db.AddInParameter(cmd, "@iResult", DbType.Int32, objValue.iResult);
                            db.ExecuteNonQuery(cmd, tran);
                        }
                    }
                    // The commit happens before any requisition close, so a failing close below
                    // never undoes the saved check.
                    tran.Commit();
                    objStatus.bReqSaved = true;
                }
                catch (Exception ex)
                {
                    // Returns at once on failure, so the requisition is never closed for a check
                    // that was not saved. The message is both logged and returned.
                    tran.Rollback();
                    objStatus.bReqSaved = false;
                    objStatus.sErrorMessage = ex.Message;
                    FConvert.LogFile(strLogFile, ex.Message);
                    return objStatus;
                }
            }
            // Closing runs after the transaction above, on its own connection. Its posted flag,
            // transaction id and messages overwrite those on objStatus, while bReqSaved keeps the
            // save result.
            if (objSampleCheck.bClose)
            {
                RequisitionPostingStatus objClose = CloseRequisition(objSampleCheck.ReqHeaderId, objSampleCheck.bRequisitionResult, objSampleCheck.iTransactionId, objSampleCheck.iWareHouseId,
                    objSampleCheck.ApprovedBy, iCompanyId, bTotalTest, objSampleCheck.TestHeaderId, objQCStockVoucherData, lstHeaderTags, lstBodyTags, lstBodyTagsPassed, objShortageStockData);
                objStatus.bPosted = objClose.bPosted;
                objStatus.iTransactionId = objClose.iTransactionId;
                objStatus.sStatusMessage = objClose.sStatusMessage;
                objStatus.sErrorMessage = objClose.sErrorMessage;
            }
            return objStatus;
        }
    }
}
