/*
 * Reads and maintains quality-control records kept in company-suffixed tables: tag-wise warehouse
 * settings of a test definition, modify-test-result documents, and total-check documents with
 * their body rows and body values. Each method opens the company's database through
 * DatabaseWrapper.GetDatabase and builds SQL with the company suffix appended to table names. It
 * then maps reader rows into the data-structure objects. GetPreviousOrNextIdModifyResultData first
 * resolves a neighbouring id and document number, then passes them to GetModifyTestResultDtls to
 * load the full record. DeleteTotalCheck removes a total-check document from child rows to header
 * and then adjusts alerts for the next requisition body. Every method except
 * GetQCTotalCheckTestingDetails catches exceptions and returns an empty object, null, false or a
 * message instead of throwing.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.QC.DataStructs;
using Focus.Common.BL;
using Focus.Masters.BL;

namespace Focus.QC.BL
{
    #region QualityControl BL Class

    /// <summary>
    /// QualityControl Business Logic Layer
    /// </summary>
    public partial class QualityControlBL
    {

        /// <summary>
        /// Returns the passed and failed warehouses, tag value and allotted-to value for one test
        /// definition header and series tag value. If no row matches, the fields keep their
        /// defaults. Any exception, including a DBNull column that Convert.ToInt32 rejects, also
        /// returns a fresh default object, so callers cannot tell a missing row from a failure.
        /// </summary>
        public QCTestDefHeaderTagwiseDetails LoadSampleTestsDetailFieldsBasedOnQCTag(int iTestDefId, int iSeriesTagValue, int iCompanyId)
        {
            Database db;
            DbCommand dbcmd = null;
            QCTestDefHeaderTagwiseDetails qCTestDef = new QCTestDefHeaderTagwiseDetails();
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string strSql = "";
            try
            {
                // The placeholders are used out of order: {0} receives iSeriesTagValue for
                // b.iTagValue and {1} receives iTestDefId. For example, iTestDefId 7 and tag 3
                // give "where a.iTestDefHeaderId=7 and b.iTagValue=3".
                strSql = string.Format(@"select b.iPassedWarehouse,b.iFailedWarehouse,b.iTagValue,b.iAllottedTo from mQC_TestDefinitionHeader A 
                inner join mQC_TestDefHeaderTagwiseDetails B on a.iTestDefHeaderId=b.iTestDefHeaderId
                where a.iTestDefHeaderId={1}  and b.iTagValue={0} ", iSeriesTagValue, iTestDefId);

                dbcmd = db.GetSqlStringCommand(strSql);
                // A CommandTimeout of 0 lets the command wait without a time limit; the other
                // commands in this file use the same setting.
                dbcmd.CommandTimeout = 0;
                IDataReader rea = db.ExecuteReader(dbcmd);
                // Only the first matching row is read; any further tag rows for the same
                // definition are ignored.
                if (rea.Read())
                {
                    qCTestDef.iPassedWareHouse = Convert.ToInt32(rea["iPassedWarehouse"]);
                    qCTestDef.iFailedWareHouse = Convert.ToInt32(rea["iFailedWarehouse"]);
                    qCTestDef.iTagValue = Convert.ToInt32(rea["iTagValue"]);
                    qCTestDef.iAllottedTo = Convert.ToInt32(rea["iAllottedTo"]);

                }
                rea.Close();
            }
            catch (Exception ex)
            {
                return new QCTestDefHeaderTagwiseDetails();
            }


            return qCTestDef;
        }

        /// <summary>
        /// Returns the next document number for the modify-result table by running the SQL that
        /// GetNextOrderNo builds and taking its scalar result. A caller can pass a Database to
        /// reuse; when null, the company's database is opened here.
        /// </summary>
        public string GetMaxNoForQCModifyTestResult(string strVoucherNo, int iCompanyId, Database db)
        {
            try
            {
                if (db == null)
                {
                    db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                DbCommand dbcmd = null;
                try
                {
                    string strSql = string.Empty;

                    // An empty voucher number is replaced by "1" before it is passed to
                    // GetNextOrderNo.
                    if (strVoucherNo == string.Empty)
                    {
                        strVoucherNo = "1";
                    }
                    // The ReadUnCommitted hint is appended to the table name, so the numbering
                    // query reads without waiting on locks and can see rows that are not yet
                    // committed.
                    strSql = this.GetNextOrderNo(string.Format("tQC_ModifyResult{0} with (ReadUnCommitted)", GetSuffix(iCompanyId)), strVoucherNo, "id, sDocNo");
                    dbcmd = db.GetSqlStringCommand(strSql);
                    dbcmd.CommandTimeout = 0;
                    return Convert.ToString(db.ExecuteScalar(dbcmd));
                }
                catch (Exception)
                {
                    // Query failures give null, while the outer handler returns the exception
                    // text, so callers may receive null, a number or an error message as a string.
                    return null;
                }
            }
            catch (Exception Ex)
            {
                return Ex.Message;
            }

        }
      


        /// <summary>
        /// Builds one of several query shapes from eOrder. The browse orders (NextRecInBrowse,
        /// FirstRecInBrowse) select the single nearest record. All other orders wrap the rows in a
        /// CTE numbered by id descending, then either return one page or filter by document number.
        /// iTotalRecords is both the page size on input and, after a paged call, the total row
        /// count on output.
        /// </summary>
        public List<QcModifyTestResult> GetModifyTestResultDtls(int iModifyResultId, string strDocNo, ref string strErrorMsg, RecordOrder eOrder, int PageId, ref int iTotalRecords, int iCompanyId)
        {
            Database db;
            IDataReader dr = null;

            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<QcModifyTestResult> objList = new List<QcModifyTestResult>();

            using (DbConnection dbcon = db.CreateConnection())
            {
                try
                {
                    QcModifyTestResult objItem = null;
                    StringBuilder strSql = new StringBuilder();
                    // Browse orders need only one row, so they use "top 1" directly. Other orders
                    // open the CTE that adds the sequence column used for paging.
                    if (eOrder == RecordOrder.NextRecInBrowse || eOrder == RecordOrder.FirstRecInBrowse)
                        strSql.Append("select top 1");
                    else
                        strSql.Append(";with temp as (select ROW_NUMBER() over(order by id desc)sequence, ");

                    // The inner join to the testing header supplies iTestDefHeaderId, so a
                    // modify-result row without a matching testing header is not returned.
                    strSql.Append(string.Format(@" id,A.sDocNo ,A.iDate ,A.iRequisitionId ,A.iTestHeaderId ,iResult,iModifiedResult ,sRemarks ,A.iCreatedDate ,A.iModifiedDate, A.iModifiedTime, A.iModifiedBy , b.iTestDefHeaderId from tQC_ModifyResult{0}  A " +
                    " inner join tQC_TestingHeader{1} B on A.iTestHeaderId = B.iTestHeaderId ", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId)));


                    if (eOrder != RecordOrder.NextRecInBrowse && eOrder != RecordOrder.FirstRecInBrowse)
                    {
                        // Closes the CTE and starts the WHERE clause that the paging or
                        // document-number branches below complete.
                        strSql.Append(" ) select  * from temp  where ");
                    }

                    if (eOrder != RecordOrder.NextRecInBrowse && eOrder != RecordOrder.FirstRecInBrowse && strDocNo.ToString() == "")
                    {
                        // Page window: PageId 2 with iTotalRecords 10 gives "sequence>(2*10) and
                        // sequence<=(2)*10+10", which is rows 21 to 30 counted newest first. A
                        // second statement counts every row of the modify-result table and returns
                        // the count as a second result set.
                        strSql.Append(" sequence>(" + PageId + "*" + iTotalRecords + ") and sequence<=(" + PageId + ")*" + iTotalRecords + "+" + iTotalRecords + "");
                        strSql.Append(string.Format(" order by sequence desc; select count(*) iCount from  tQC_ModifyResult{0} ", FConvert.GetSuffix(iCompanyId)));
                    }
                    else if (eOrder == RecordOrder.FirstRecInBrowse)
                    {
                        strSql.Append(Environment.NewLine);
                        strSql.Append(" where ");
                        strSql.Append(" sDocNo <>@sDocNo ");
                        if (iModifyResultId != 0)
                        {
                            strSql.Append(string.Format("and id<{0} ", iModifyResultId));
                        }
                        strSql.Append(" order by id desc");
                    }

                    else if (eOrder == RecordOrder.NextRecInBrowse)
                    {
                        strSql.Append(Environment.NewLine);
                        strSql.Append(" where ");
                        // NextRecInBrowse with an id takes the smallest id above it because of the
                        // ascending order. Without an id it takes the record carrying @sDocNo.
                        if (iModifyResultId != 0)
                        {
                            strSql.Append(string.Format(" id >'{0}' order by id asc", iModifyResultId));
                        }
                        else
                            strSql.Append(" sDocNo =@sDocNo");
                    }
                    else if (strDocNo != string.Empty)
                    {
                        // A non-browse order with a document number filters the numbered rows by
                        // that number. No count statement is added, so iTotalRecords is left
                        // unchanged.
                        strSql.Append(" sDocNo = @sDocNo ");
                    }
                    else
                    {
                        strSql.Append(" order by id desc");
                    }

                    DbCommand cmd = db.GetSqlStringCommand(strSql.ToString());
                    cmd.CommandTimeout = 0;
                    // @sDocNo is always added, even when the chosen query shape does not reference
                    // it; null is sent as an empty string.
                    db.AddInParameter(cmd, "@sDocNo", DbType.String, strDocNo ?? string.Empty);
                    dr = db.ExecuteReader(cmd);
                    while (dr.Read())
                    {
                        objItem = new QcModifyTestResult();
                        objItem.Id = Convert.ToInt32(dr["id"]);
                        objItem.DocNo = Convert.ToString(dr["sDocNo"]);
                        objItem.Date = Convert.ToInt32(dr["iDate"]);
                        objItem.ReqHeaderId = Convert.ToInt32(dr["iRequisitionId"]);
                        objItem.TestHeaderId = Convert.ToInt32(dr["iTestHeaderId"]);
                        objItem.TestDefHeaderId = Convert.ToInt32(dr["iTestDefHeaderId"]);
                        objItem.FinalResult = Convert.ToInt32(dr["iResult"]);
                        objItem.FinalResultModified = Convert.ToInt32(dr["iModifiedResult"]);
                        objItem.sRemarks = Convert.ToString(dr["sRemarks"]);
                        // Each returned row triggers three more GetExtraFieldsData calls, keyed by
                        // the test definition header id, the requisition id and the record's own
                        // id, so the cost grows with the number of rows.
                        objItem.arrTestDefHeaderExtra = GetExtraFieldsData(9, objItem.TestDefHeaderId, true, iCompanyId).ToArray();
                        objItem.arrReqHeaderExtra = GetExtraFieldsData(11, objItem.ReqHeaderId, true, iCompanyId).ToArray();
                        objItem.arrModifyTestHeaderExtra = GetExtraFieldsData(15, objItem.Id, true, iCompanyId).ToArray();

                        objList.Add(objItem);
                    }
                    // Only the paging branch produces a second result set. Its count overwrites
                    // iTotalRecords, which held the page size on entry.
                    if (dr.NextResult())
                    {
                        while (dr.Read())
                        {
                            iTotalRecords = Convert.ToInt32(dr["iCount"]);
                        }
                    }
                    dr.Close();
                    return objList;

                }
                catch (Exception Ex)
                {
                    // On failure the method returns null rather than an empty list and reports the
                    // message through strErrorMsg, so callers must check for null.
                    strErrorMsg = Ex.Message;
                    return null;
                }
                finally
                {
                    if (dbcon.State == ConnectionState.Open) dbcon.Close();
                }
            }

        }



        /// <summary>
        /// Finds the modify-result record next to iCurrentId, going backwards when bPreviuse is
        /// true, and loads it through GetModifyTestResultDtls. The result can be empty, or null if
        /// that call fails.
        /// </summary>
        public List<QcModifyTestResult> GetPreviousOrNextIdModifyResultData(int iCurrentId, bool bPreviuse, int iCompanyId)
        {

            Database db;
            DbCommand dbcmd = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<QcModifyTestResult> lstresult = new List<QcModifyTestResult>();
            // Stepping forward from id 0 has no starting point, so an empty list is returned
            // without a query. Stepping backwards from id 0 is allowed and yields the newest
            // record.
            if (iCurrentId == 0 && !bPreviuse)
            {
                return lstresult;
            }
            try
            {
                int iModifyResultId = 0;
                string strSql = string.Empty;
                if (!bPreviuse && iCurrentId > 0)
                {
                    // Forward step: the first row with an id above the current one supplies the id
                    // and document number.
                    strSql = string.Format(string.Format(@"select top 1 isnull(id,0) iModifyResultId, sDocNo from tQC_ModifyResult{0} where id>{1}", GetSuffix(iCompanyId), iCurrentId));

                }
                else
                {
                    // Backward step: the largest id below iCurrentId, or the largest id overall
                    // when iCurrentId is 0. If no lower id exists, ISNULL turns the maximum into 0
                    // and the outer query looks for id 0.
                    strSql = string.Format(@"select sDocNo,id iModifyResultId from tQC_ModifyResult{1} where id in(
                                                select ISNULL(max(id), 0) iModifyResultId from tQC_ModifyResult{1}  where 1=1 {0} )", iCurrentId == 0 ? "" : " and id <" + iCurrentId.ToString(), GetSuffix(iCompanyId));
                }
                dbcmd = db.GetSqlStringCommand(strSql);
                dbcmd.CommandTimeout = 0;
                IDataReader reader = db.ExecuteReader(dbcmd);
                string strDocNo = string.Empty;

                if (reader.Read())
                {
                    strDocNo = (reader["sDocNo"]).ToString();
                    iModifyResultId = Convert.ToInt32(reader["iModifyResultId"]);
                }
                reader.Close();
                string strErrorMsg = string.Empty;
                int iTotalRecords = 0;
                // RecordOrder.LastRec is a non-browse order. A found document number therefore
                // filters by that number. If nothing was found, strDocNo stays empty and the
                // paging branch runs with PageId 0 and iTotalRecords 0, whose window "sequence>0
                // and sequence<=0" returns no rows.
                lstresult = this.GetModifyTestResultDtls(iModifyResultId, strDocNo, ref strErrorMsg, RecordOrder.LastRec, 0, ref iTotalRecords, iCompanyId);
                return lstresult;

            }
            catch (Exception ex)
            {
                return lstresult;
            }
        }

        /// <summary>
        /// Returns the next total-check document number from tQC_TotalTestHeader through
        /// GetNextOrderNo. It works like the modify-result variant but without the read hint and
        /// always opens its own database. An empty voucher becomes "1", and any failure gives null.
        /// </summary>
        public string GetMaxNoForTotalCheck(string strVoucherNo, int iCompanyId)
        {
            Database db;

            DbCommand dbcmd = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                string strSql = string.Empty;

                if (strVoucherNo == string.Empty)
                {
                    strVoucherNo = "1";
                }
                strSql = this.GetNextOrderNo(string.Format("tQC_TotalTestHeader{0}", GetSuffix(iCompanyId)), strVoucherNo, "iTotalTestHeaderId,sDocNo");
                dbcmd = db.GetSqlStringCommand(strSql);
                dbcmd.CommandTimeout = 0;
                return Convert.ToString(db.ExecuteScalar(dbcmd));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes a total-check document identified by its document number and returns true when
        /// the delete batch reports affected rows. On success it marks the open alerts of the next
        /// requisition body in sequence as allotted to others and deletes the total-check alerts
        /// for the removed header.
        /// </summary>
        public bool DeleteTotalCheck(string strVoucherNo, int iCompanyId)
        {

            Database db;

            DbCommand dbcmd = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                int iReqBodyId = 0;
                int iTotalTestHeaderId = 0;

                string strDeleteExtraFields = string.Empty;
                // The extra-header table is company-suffixed and may not exist, so its delete is
                // wrapped in a sys.tables existence check. It is then embedded in the main delete
                // batch below.
                strDeleteExtraFields = string.Format(@"if exists (select name from sys.tables where name = 'tQC_TotalTestExtraHeader{0}')
                                                Begin
                                                delete from tQC_TotalTestExtraHeader{1} where iTotalTestHeaderId = (select iTotalTestHeaderId from tQC_TotalTestHeader{2} where sDocNo = @sDocNo);
                                                end ", FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId), FConvert.GetSuffix(iCompanyId));

                string strSql = string.Empty;
                // The requisition body id and header id are read before deleting, because the
                // header row is needed to find them and is gone afterwards. If the document number
                // is not found, both stay 0.
                strSql = string.Format(@"select iReqBodyId,iTotalTestHeaderId from tQC_TotalTestHeader{0} where sDocNo = @sDocNo", GetSuffix(iCompanyId));
                dbcmd = db.GetSqlStringCommand(strSql);
                db.AddInParameter(dbcmd, "@sDocNo", DbType.String, strVoucherNo ?? string.Empty);
                IDataReader reader = db.ExecuteReader(dbcmd);
                if (reader.Read())
                {
                    iReqBodyId = Convert.ToInt32(reader["iReqBodyId"]);
                    iTotalTestHeaderId = Convert.ToInt32(reader["iTotalTestHeaderId"]);

                }
                reader.Close();
                strSql = string.Empty;
                // The deletes run from values to body to extra header to header. The children are
                // located through the header's sDocNo, so the header must be removed last.
                strSql = string.Format(@"delete  from tQC_TotalTestBodyValue{0} where
                iQCTotalTestBodyId in (select iBodyId from tQC_TotalTestBody{0}
                where iTotalTestHeaderId = (select iTotalTestHeaderId from tQC_TotalTestHeader{0} where sDocNo = @sDocNo))

                delete from tQC_TotalTestBody{0}
                where iTotalTestHeaderId = (select iTotalTestHeaderId from tQC_TotalTestHeader{0} where sDocNo = @sDocNo)
                {1};
                delete from tQC_TotalTestHeader{0}
                where iTotalTestHeaderId = (select iTotalTestHeaderId from tQC_TotalTestHeader{0} where sDocNo = @sDocNo)", FConvert.GetSuffix(iCompanyId), strDeleteExtraFields);
                dbcmd = db.GetSqlStringCommand(strSql);
                dbcmd.CommandTimeout = 0;
                db.AddInParameter(dbcmd, "@sDocNo", DbType.String, strVoucherNo ?? string.Empty);
                // Zero affected rows gives false and skips all alert handling.
                bool boolReturn = Convert.ToInt32(db.ExecuteNonQuery(dbcmd)) == 0 ? false : true;
                if (boolReturn)
                {
                    //Delete ReqBodyId alert
                    strSql = string.Empty;
                    // Finds the requisition body with the next higher iSequence in the same
                    // requisition header, restricted to test definitions mapped to that header's
                    // product. For example, with sequences 1, 2 and 3 and the deleted check on
                    // sequence 2, the body with sequence 3 is chosen. If there is none,
                    // ExecuteScalar gives null, which Convert.ToInt32 turns into 0.
                    strSql = string.Format(@"select top 1  iReqBodyId from tQC_RequisitionBody{0} ReqBody
                                                inner join mQC_ProductTestMapping MAP on ReqBody.iTestDefHeaderId=MAP.iTestDefHeaderId
                                                inner join tQC_RequisitionHeader{0} ReqHeader on ReqHeader.iReqHeaderId=ReqBody.iReqHeaderId and ReqHeader.iProductId=MAP.iProductId
                                                inner join mQC_TestDefinitionHeader TDH on TDH.iTestDefHeaderId=ReqBody.iTestDefHeaderId
                                                where iSequence > 
                                                (select iSequence from tQC_RequisitionBody{1} req
                                                inner join mQC_ProductTestMapping MAP on req.iTestDefHeaderId=MAP.iTestDefHeaderId
                                                inner join tQC_RequisitionHeader{1} rh on rh.iReqHeaderId=req.iReqHeaderId and rh.iProductId=MAP.iProductId
                                                where iReqBodyId = {2} )
                                                and ReqBody.iReqHeaderId = (select iReqHeaderId from tQC_RequisitionBody{1} where iReqBodyId = {2}) order by iSequence asc", GetSuffix(iCompanyId), GetSuffix(iCompanyId), iReqBodyId);
                    int iNextBodyId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSql));

                    if (iNextBodyId > 0)
                    {
                        strSql = string.Empty;

                        strSql = strSql = string.Format(@"select bTestType from mQC_TestDefinitionHeader where iTestDefHeaderId = (select iTestDefHeaderId from tQC_RequisitionBody{0} where iReqBodyId = {1})", GetSuffix(iCompanyId), iNextBodyId);

                        // The next body's test definition bTestType selects the alert screen: true
                        // maps to QCScreenType.Hardware, false to QCScreenType.Software.
                        int iScreenId = Convert.ToBoolean(db.ExecuteScalar(CommandType.Text, strSql)) ? (int)QCScreenType.Hardware : (int)QCScreenType.Software;

                        strSql = string.Empty;

                        // Collects each alert and user pair for that screen and record, limited by
                        // the status and module filters in the query.
                        strSql = string.Format(@"SELECT mCore_Alert.iAlertId,iUserId FROM mCore_Alert
                                                    INNER JOIN mCore_AlertDetails ON mCore_Alert.iAlertId=mCore_AlertDetails.iAlertId and iStatus not in (2,5) AND iModuleId=25 and iScreenId = {0}
                                                    AND iRecordId= {1}", iScreenId, iNextBodyId);

                        IDataReader readerAlertRecords = db.ExecuteReader(CommandType.Text, strSql);
                        List<IdNamePair> lstIdNamePair = new List<IdNamePair>();
                        while (readerAlertRecords.Read())
                        {
                            // IdNamePair is reused as a holder: ID carries the alert id and Tag
                            // carries the user id.
                            lstIdNamePair.Add(new IdNamePair { ID = Convert.ToInt32(readerAlertRecords["iAlertId"]), Tag = Convert.ToInt32(readerAlertRecords["iUserId"]) });
                        }
                        readerAlertRecords.Close();
                        if (lstIdNamePair != null && lstIdNamePair.Count > 0)
                        {
                            for (int iCount = 0; iCount < lstIdNamePair.Count; iCount++)
                            {
                                // Each collected alert is set to AllotedToOthers for its own user.
                                new Alert().UpdateAlertStatus(AlertStatus.AllotedToOthers, Convert.ToInt32(lstIdNamePair[iCount].Tag), Convert.ToInt32(lstIdNamePair[iCount].ID), iCompanyId);
                            }

                        }
                    }



                    Alert objAlert = new Alert();
                    // Runs whenever the delete affected rows, whether or not a next body was
                    // found. It uses the header id read before the delete.
                    objAlert.DeleteAlert(0, (int)AlertType.QCTotalChkHardware, (int)AlertType.QCTotalChkHardwareUser, iTotalTestHeaderId, iCompanyId);

                }



                return boolReturn;
            }
            catch (Exception)
            {
                // A failure in the alert steps also returns false, even though the delete batch
                // has already run by then.
                return false;
            }
        }

        /// <summary>
        /// Returns the bClose flag of the requisition header linked to the given total-check
        /// header. A missing row gives a null scalar, which Convert.ToBoolean turns into false, and
        /// an error also gives false. False therefore covers open, missing and failed cases alike.
        /// </summary>
        public bool CheckRequisitionStatusForTotalCheck(long TotalTestHeaderId, int iCompanyId)
        {
            Database db;
            DbCommand dbcmd = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                string strSql = string.Format(@"select bClose from tQC_RequisitionHeader{0} where iReqHeaderId = 
                                (select iReqHeaderId from tQC_TotalTestHeader{0} where iTotalTestHeaderId = {1})", FConvert.GetSuffix(iCompanyId), TotalTestHeaderId);
                dbcmd = db.GetSqlStringCommand(strSql);
                dbcmd.CommandTimeout = 0;
                return Convert.ToBoolean(db.ExecuteScalar(dbcmd));
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Loads a total-check document in one batch with three result sets: the header, its body
        /// rows and the body values. When iEmployeeId is above 0, the header is returned only if
        /// the matching requisition body is allotted to that employee. There is no catch, so
        /// database or conversion errors reach the caller; the finally block still closes the
        /// reader and disposes the connection.
        /// </summary>
        public QCTotalCheckHeader GetQCTotalCheckTestingDetails(string sDocumentNo, int iCompanyId, int iEmployeeId = 0)
        {
            IDataReader rea = null;
            DbCommand dcmd;
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            QCTotalCheckHeader objQCTotalCheckHeader = new QCTotalCheckHeader();
            string sCompanySuffix = FConvert.GetSuffix(iCompanyId);

            DbConnection dbConnection = db.CreateConnection();
            try
            {
                QCTotalCheckBody objQCTotalCheckBody = null;
                QCTotalCheckBodyValues objQCTotalCheckBodyValue = null;

                // The parameter is copied into a varchar(30) variable, so a longer document number
                // is truncated by the assignment. With iEmployeeId 0 the CASE compares iAllotedTo
                // with itself, which drops headers whose left join found no requisition body row.
                string strSql = string.Format(@" declare    @sDocNo varchar(30)=@pDocNo
                                                select sDocNo,iTotalTestHeaderId,TotalTestHeader.iReqHeaderId,iReqBodyId,TotalTestHeader.iTestDefHeaderId,iProductID,iFinalResult,    
                                                sNarration,iApprovedBy, fQtyAvailable,iCheckedby,fQtyTested,bPrefix,sPrefix,fQtyFailed ,fQtyPassed,iDate,isnull(iSeriesTag,0) iSeriesTag,isnull(bRMA,0) bRMA ,isnull(TotalTestHeader.iAuthStatus,0) iAuthStatus from tQC_TotalTestHeader{0}  TotalTestHeader
                                                left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId,iTestDefHeaderId  from tQC_RequisitionBody{1}
                                                group by iAllotedTo,iReqHeaderId,iTestDefHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=TotalTestHeader.iReqHeaderId and 
                                                ReqBodyUser.iTestDefHeaderId=TotalTestHeader.iTestDefHeaderId 
                                                where sDocNo=@sDocNo  and ReqBodyUser.iAllotedTo= Case when {2} > 0 then {3} else  ReqBodyUser.iAllotedTo end
 
                                                select 0 as iRowIndex, iBodyId,iTotalTestHeaderId,sPieceNo,iResult,sRemarks  from tQC_TotalTestBody{4}  
                                                where iTotalTestHeaderId=(select iTotalTestHeaderId from tQC_TotalTestHeader{5} where sDocNo=@sDocNo)  
                                                select 0 as iRowIndex, iQCTotalTestBodyId,iQCTestDefBodyId,sValue,iResult from tQC_TotalTestBodyValue{6} where iQCTotalTestBodyId 
                                                in (select iBodyId  from tQC_TotalTestBody{7}  
                                                where iTotalTestHeaderId=(select iTotalTestHeaderId from tQC_TotalTestHeader{8} where sDocNo=@sDocNo)  )  ",
                                                sCompanySuffix, sCompanySuffix, iEmployeeId, iEmployeeId, sCompanySuffix, sCompanySuffix, sCompanySuffix, sCompanySuffix, sCompanySuffix);
                dcmd = db.GetSqlStringCommand(strSql.ToString());
                dcmd.CommandTimeout = 0;
                db.AddInParameter(dcmd, "@pDocNo", DbType.String, sDocumentNo ?? string.Empty);
                rea = db.ExecuteReader(dcmd);
                // Only the first header row is read. The grouping by iAllotedTo can produce one
                // row per distinct allotted user, and any extra rows are ignored.
                if (rea.Read())
                {
                    objQCTotalCheckHeader = new QCTotalCheckHeader();
                    objQCTotalCheckHeader.sDocNo = Convert.ToString(rea["sDocNo"]);
                    objQCTotalCheckHeader.iTotalTestHeaderId = Convert.ToInt64(rea["iTotalTestHeaderId"]);
                    objQCTotalCheckHeader.iReqHeaderId = Convert.ToInt32(rea["iReqHeaderId"]);
                    objQCTotalCheckHeader.iReqBodyId = Convert.ToInt32(rea["iReqBodyId"]);
                    objQCTotalCheckHeader.iTestDefHeaderId = Convert.ToInt32(rea["iTestDefHeaderId"]);
                    objQCTotalCheckHeader.iProductId = Convert.ToInt32(rea["iProductID"]);
                    objQCTotalCheckHeader.iFinalResult = Convert.ToInt32(rea["iFinalResult"]);
                    objQCTotalCheckHeader.sNarration = Convert.ToString(rea["sNarration"]);
                    objQCTotalCheckHeader.iApprovedBy = Convert.ToInt32(rea["iApprovedBy"]);
                    objQCTotalCheckHeader.fQtyAvailable = Convert.ToDecimal(rea["fQtyAvailable"]);
                    objQCTotalCheckHeader.iCheckedBy = Convert.ToInt32(rea["iCheckedby"]);
                    objQCTotalCheckHeader.fQtyTested = Convert.ToDecimal(rea["fQtyTested"]);
                    objQCTotalCheckHeader.bPrefix = Convert.ToInt32(rea["bPrefix"]);
                    objQCTotalCheckHeader.sPrefix = Convert.ToString(rea["sPrefix"]);
                    // These quantities pass through Convert.ToInt32, so a fractional value is
                    // rounded to a whole number, with ties going to the even number.
                    objQCTotalCheckHeader.fQtyFailed = Convert.ToInt32(rea["fQtyFailed"]);
                    objQCTotalCheckHeader.fQtyPassed = Convert.ToInt32(rea["fQtyPassed"]);
                    objQCTotalCheckHeader.iDate = Convert.ToInt32(rea["iDate"]);
                    objQCTotalCheckHeader.iSeriesTag = Convert.ToInt32(rea["iSeriesTag"]);
                    objQCTotalCheckHeader.bRMA = Convert.ToInt32(rea["bRMA"]);
                    objQCTotalCheckHeader.iAuthStatus = Convert.ToInt32(rea["iAuthStatus"]);
                    // The extra-field arrays are keyed by the test definition header, the
                    // requisition header and the total-check header. The PRT tools list comes from
                    // the test definition.
                    objQCTotalCheckHeader.arrTestDefHeaderExtra = GetExtraFieldsData(9, objQCTotalCheckHeader.iTestDefHeaderId, true, iCompanyId).ToArray();
                    objQCTotalCheckHeader.arrReqHeaderExtra = GetExtraFieldsData(11, objQCTotalCheckHeader.iReqHeaderId, true, iCompanyId).ToArray();
                    objQCTotalCheckHeader.arrTotalCheckHeaderExtra = GetExtraFieldsData(13, objQCTotalCheckHeader.iTotalTestHeaderId, true, iCompanyId).ToArray();
                    objQCTotalCheckHeader.lstPRTDetails = GetTestPRTToolsData(objQCTotalCheckHeader.iTestDefHeaderId, iCompanyId);
                }
                // The body and value result sets are read only when the header's sDocNo is not an
                // empty string.
                if (objQCTotalCheckHeader.sDocNo != string.Empty)
                {
                    // The second result set holds the body rows (pieces) of this header. The
                    // constant iRowIndex column is not read.
                    if (rea.NextResult())
                    {
                        List<QCTotalCheckBody> lstQCTotalCheckBody = new List<QCTotalCheckBody>();
                        while (rea.Read())
                        {
                            objQCTotalCheckBody = new QCTotalCheckBody();
                            objQCTotalCheckBody.iBodyId = Convert.ToInt64(rea["iBodyId"]);
                            objQCTotalCheckBody.iTotalTestHeaderId = Convert.ToInt64(rea["iTotalTestHeaderId"]);
                            objQCTotalCheckBody.sPieceNo = Convert.ToString(rea["sPieceNo"]);
                            objQCTotalCheckBody.iResult = Convert.ToInt32(rea["iResult"]);
                            objQCTotalCheckBody.sRemarks = Convert.ToString(rea["sRemarks"]);
                            lstQCTotalCheckBody.Add(objQCTotalCheckBody);
                        }
                        objQCTotalCheckHeader.lstQCSTotalCheckBody = lstQCTotalCheckBody;
                    }
                    // The third result set holds the values of every body row. Each value is
                    // linked to its body through iQCTotalTestBodyId, which matches iBodyId.
                    if (rea.NextResult())
                    {
                        List<QCTotalCheckBodyValues> lstQCTotalCheckBodyValues = new List<QCTotalCheckBodyValues>();
                        while (rea.Read())
                        {
                            objQCTotalCheckBodyValue = new QCTotalCheckBodyValues();
                            objQCTotalCheckBodyValue.iQCTotalTestBodyId = Convert.ToInt64(rea["iQCTotalTestBodyId"]);
                            objQCTotalCheckBodyValue.iQCTestDefBodyId = Convert.ToInt32(rea["iQCTestDefBodyId"]);
                            objQCTotalCheckBodyValue.sValue = Convert.ToString(rea["sValue"]);
                            objQCTotalCheckBodyValue.iResult = Convert.ToInt32(rea["iResult"]);
                            lstQCTotalCheckBodyValues.Add(objQCTotalCheckBodyValue);
                        }
                        objQCTotalCheckHeader.lstQCSTotalCheckBodyValues = lstQCTotalCheckBodyValues;
                    }
                }
                return objQCTotalCheckHeader;
            }
            finally
            {
                // The reader is closed here even when a conversion above throws, so the connection
                // it holds is released on every path.
                if (rea != null && !rea.IsClosed)
                    rea.Close();

                if (dbConnection != null)
                    dbConnection.Dispose();
            }
        }

    }

    #endregion
}
