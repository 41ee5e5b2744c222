/*
 * Reads and deletes quality-control total-check and quantity break-up records in a per-company
 * database. Each method gets a Database through DatabaseWrapper.GetDatabase(iCompanyId, -1, false)
 * and builds SQL text whose table names end with the company suffix from GetSuffix or
 * FConvert.GetSuffix. It then runs that text as one command. Batches with several SELECTs are read
 * in the order written, using NextResult, and each column is converted into fields of the shared
 * data-struct types. The methods hold no shared state; they use only the class's own helpers:
 * GetSuffix, GetNextOrderNo and GetExtraFieldsData. Several methods catch any exception and return
 * a fixed default instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DataAccess = Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using DravaTra.DataStructs;
using Focus.RD.DataStructs;
using Focus.QC.DataStructs;
using Focus.TranSettings.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.BL;


namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {
        #region Quantity BreakUp

        /// <summary>
        /// Looks up the prefix flag and prefix text stored on a total-test header for one
        /// requisition and product. The result is an object array: [0] is the byte from bPrefix and
        /// [1] is the string from sPrefix.
        /// </summary>
        public object[] GetPrefixDetails(long iRequistionHeaderId, int iProductId, int iCompanyId)
        {
            DbConnection oDbConnection = null;
            IDataReader dr = null;

            DataAccess.Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand dbCmd = null;

            // The array is created before the query runs, so when no header matches, the caller
            // gets a two-element array with both elements null.
            object[] output = new object[2];
            using (oDbConnection = db.CreateConnection())
            {
                oDbConnection.Open();
                // The requisition and product ids go into the text as number literals, and the
                // table name takes the company suffix. TOP 1 keeps the result to a single row.
                string sqlText = string.Format("select Top 1 TotalHeader.bPrefix,TotalHeader.sPrefix from tQC_TotalTestHeader{0} TotalHeader " +
                               " where iReqHeaderId = {1} and iProductId = {2}",
                                   GetSuffix(iCompanyId),
                                  iRequistionHeaderId, iProductId);

                dbCmd = db.GetSqlStringCommand(sqlText);
                dbCmd.CommandTimeout = 0;
                dr = db.ExecuteReader(dbCmd);
                if (dr.Read())
                {
                    output[0] = Convert.ToByte(dr["bPrefix"]);
                    output[1] = Convert.ToString(dr["sPrefix"]);
                }
                dr.Close();

            }
            return output;
        }

        /// <summary>
        /// Reads the batch and inward-quantity details of one document body row, followed by the
        /// RMA numbers attached to that body, in a single two-statement batch.
        /// </summary>
        public BatchRMAData GetQCTotalCheckBatchRMADetails(int iBodyId, int iCompanyId)
        {
            IDataReader dr = null;
            DbCommand dbCmd;
            DataAccess.Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // This starts as an empty instance, so a body id with no tCore_Data row still returns
            // a non-null object with default fields.
            BatchRMAData output = new BatchRMAData();
            string Suffix = FConvert.GetSuffix(iCompanyId);
            using (DbConnection oDbConnection = db.CreateConnection())
            {
                RMAData Tempdata = null;
                // The left joins let a body with no batch or inward row still produce a row, with
                // isnull supplying iBatchId 0, fQuantity 0 and sBatchNo ''. When several joined
                // rows exist, only the first one is read below.
                string sqlText = string.Format(@"select isnull(batch.iBatchId,0) iBatchId,isnull(batch.iBodyId,0) iBodyId,isnull(indta.fQuantityInBase,0) fQuantity,
                                                isnull(batch.sBatchNo,'') sBatchNo, isnull(Data1.iInvTag,0) iInvTag from tCore_Data{0} Data1
                                                left join tCore_Batch{1} batch on Data1.iBodyId=batch.iBodyId 
                                                left join tCore_Indta{2} indta on indta.iBodyId=batch.iBodyId
                                                where Data1.iBodyId={3}

                                               select isnull(RMA.iBodyId,0) iBodyId, isnull(RMA.sRmaNo,'') sRmaNo from tCore_Data{4} Data1
                                                inner join tCore_Rma{5} RMA on Data1.iBodyId=RMA.iBodyId where Data1.iBodyId={6}
                                                --group by RMA.sRmaNo,RMA.iBodyId order by len(RMA.sRmaNo),sRmaNo",
                                            Suffix,
                                            Suffix,
                                            Suffix,
                                            iBodyId,
                                            Suffix,
                                            Suffix,
                                            iBodyId);
                dbCmd = db.GetSqlStringCommand(sqlText.ToString());
                dbCmd.CommandTimeout = 0;
                dr = db.ExecuteReader(dbCmd);

                if (dr.Read())
                {
                    // Replaces the placeholder with a fresh object once a row exists. The RMA list
                    // is attached to whichever object is current at that point.
                    output = new BatchRMAData();
                    output.iBodyId = Convert.ToInt32(dr["iBodyId"]);
                    output.iBatchId = Convert.ToInt64(dr["iBatchId"]);
                    output.fQuantity = Convert.ToDecimal(dr["fQuantity"]);
                    output.sBatchNo = Convert.ToString(dr["sBatchNo"]);
                    output.iInvTag = Convert.ToInt32(dr["iInvTag"]);

                }

                // Moves to the RMA result set. The list is created even when no RMA rows exist, so
                // lstRMAData becomes empty, not null.
                if (dr.NextResult())
                {
                    List<RMAData> listRMAData = new List<RMAData>();

                    while (dr.Read())
                    {
                        Tempdata = new RMAData();
                        Tempdata.iBodyId = Convert.ToInt32(dr["iBodyId"]);
                        Tempdata.sRMANo = Convert.ToString(dr["sRmaNo"]);
                        listRMAData.Add(Tempdata);
                    }
                    output.lstRMAData = listRMAData;

                }
                dr.Close();
            }

            return output;
        }

        /// <summary>
        /// Assembles everything needed to print one total-check document, looked up by its document
        /// number. It returns the header, its piece rows and the per-parameter measured values,
        /// along with the extra-field data of the related forms.
        /// </summary>
        public QCTotalCheckHeaderPrint GetQCTotalCheckTestingDetailsForPrint(string sDocumentNo, int iCompanyId)
        {
            IDataReader dr = null;
            DbCommand dbCmd;
            DataAccess.Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            QCTotalCheckHeaderPrint output = new QCTotalCheckHeaderPrint();

            using (DbConnection oDbConnection = db.CreateConnection())
            {
                QCTotalCheckBody Qctotalcheckbody = null;
                QCTotalCheckBodyValuesPrint tcbvPrint = null;
                string Suffix = FConvert.GetSuffix(iCompanyId);
                // The third SELECT maps a result of 0 to 'Fail' and any other value to 'Pass',
                // both for each value (A.iResult) and for the piece (Body.iResult). Because of the
                // inner joins, a value row appears only when its test-definition body, parameter,
                // piece and unit rows all exist. Rows are ordered by piece body id, so each
                // piece's values stay together.
                string sqlText = string.Format(@" select sDocNo,iTotalTestHeaderId,iReqHeaderId,iReqBodyId,iTestDefHeaderId,iProductID,iFinalResult,    
                                            sNarration,iApprovedBy, fQtyAvailable,iCheckedby,fQtyTested,bPrefix,sPrefix,fQtyFailed ,fQtyPassed,iDate from tQC_TotalTestHeader{0}  
                                            where sDocNo=@sDocNo  
                                            select 0 as iRowIndex, iBodyId,iTotalTestHeaderId,sPieceNo,iResult,sRemarks  from tQC_TotalTestBody{1}  
                                            where iTotalTestHeaderId=(select iTotalTestHeaderId from tQC_TotalTestHeader{2} where sDocNo=@sDocNo)  
                                            select Body.sPieceNo sPieceNo,vQC_QCParameters.sName ParameterName,
                                            mQC_TestDefinitionBody.dMinSpec,mQC_TestDefinitionBody.dMaxSpec,
                                            sValue,case when  A.iResult=0 then 'Fail' else 'Pass' End iResult,
                                            case when  Body.iResult=0 then  'Fail' else 'Pass' End  FinalResult,isnull(mCore_Units.sName,'') sParameterUnits,isnull(mQC_TestDefinitionBody.iParameterId,0) iParameterId
                                            from tQC_TotalTestBodyValue{3} A
                                            inner join mQC_TestDefinitionBody on mQC_TestDefinitionBody.iTestDefBodyId=A.iQCTestDefBodyId
                                            inner join vQC_QCParameters on vQC_QCParameters.iMasterId=mQC_TestDefinitionBody.iParameterId
                                            inner join tQC_TotalTestBody{4} Body on Body.iBodyId=A.iQCTotalTestBodyId
                                            inner join mCore_Units on mCore_Units.iMasterId = vQC_QCParameters.iUnit
                                            where iQCTotalTestBodyId 
                                            in (select iBodyId  from tQC_TotalTestBody{5}  where iTotalTestHeaderId=(select iTotalTestHeaderId from tQC_TotalTestHeader{6} where sDocNo=@sDocNo))  
                                            order by iQCTotalTestBodyId  ",
                                            Suffix,
                                            Suffix,
                                            Suffix,
                                            Suffix,
                                            Suffix,
                                            Suffix,
                                            Suffix
                                            );
                dbCmd = db.GetSqlStringCommand(sqlText.ToString());
                // The document number is bound once as @sDocNo, and all the subqueries in the
                // batch reuse that same parameter.
                db.AddInParameter(dbCmd, "@sDocNo", DbType.String, sDocumentNo);
                dbCmd.CommandTimeout = 0;
                dr = db.ExecuteReader(dbCmd);

                if (dr.Read())
                {
                    // Header fields are filled only when the document exists. Otherwise the
                    // default instance created above is returned with its lists filled from the
                    // empty later result sets.
                    output = new QCTotalCheckHeaderPrint();
                    output.sDocNo = Convert.ToString(dr["sDocNo"]);
                    output.iTotalTestHeaderId = Convert.ToInt64(dr["iTotalTestHeaderId"]);
                    output.iReqHeaderId = Convert.ToInt32(dr["iReqHeaderId"]);
                    output.iReqBodyId = Convert.ToInt32(dr["iReqBodyId"]);
                    output.iTestDefHeaderId = Convert.ToInt32(dr["iTestDefHeaderId"]);
                    output.iProductId = Convert.ToInt32(dr["iProductID"]);
                    output.iFinalResult = Convert.ToInt32(dr["iFinalResult"]);
                    output.sNarration = Convert.ToString(dr["sNarration"]);
                    output.iApprovedBy = Convert.ToInt32(dr["iApprovedBy"]);
                    output.fQtyAvailable = Convert.ToDecimal(dr["fQtyAvailable"]);
                    output.iCheckedBy = Convert.ToInt32(dr["iCheckedby"]);
                    output.fQtyTested = Convert.ToDecimal(dr["fQtyTested"]);
                    output.bPrefix = Convert.ToInt32(dr["bPrefix"]);
                    output.sPrefix = Convert.ToString(dr["sPrefix"]);
                    output.fQtyFailed = (Decimal)Convert.ToInt32(dr["fQtyFailed"]);
                    output.fQtyPassed = (Decimal)Convert.ToInt32(dr["fQtyPassed"]);
                    output.iDate = Convert.ToInt32(dr["iDate"]);
                    // Three extra-field lookups run per header: the total-check form keyed by the
                    // total-test header id, the requisition form keyed by iReqHeaderId, and the
                    // test-definition form keyed by iTestDefHeaderId. Each result is turned into
                    // an array.
                    output.arrTotalCheckHeaderExtra = GetExtraFieldsData((int)FormType.QualityControlTotalCheck, output.iTotalTestHeaderId, true, iCompanyId).ToArray();
                    output.arrReqHeaderExtra = GetExtraFieldsData((int)FormType.QualityRequisition, output.iReqHeaderId, true, iCompanyId).ToArray();
                    output.arrTestDefHeaderExtra = GetExtraFieldsData((int)FormType.QualityControl, output.iTestDefHeaderId, true, iCompanyId).ToArray();







                }

                // Second result set: the piece rows of this document's total-test header. The
                // constant iRowIndex column is returned but not read here.
                if (dr.NextResult())
                {
                    List<QCTotalCheckBody> listqualitytestingbody = new List<QCTotalCheckBody>();

                    while (dr.Read())
                    {
                        Qctotalcheckbody = new QCTotalCheckBody();

                        Qctotalcheckbody.iBodyId = Convert.ToInt64(dr["iBodyId"]);
                        Qctotalcheckbody.iTotalTestHeaderId = Convert.ToInt64(dr["iTotalTestHeaderId"]);
                        Qctotalcheckbody.sPieceNo = Convert.ToString(dr["sPieceNo"]);
                        Qctotalcheckbody.iResult = Convert.ToInt32(dr["iResult"]);
                        Qctotalcheckbody.sRemarks = Convert.ToString(dr["sRemarks"]);
                        listqualitytestingbody.Add(Qctotalcheckbody);
                    }
                    output.lstQCSTotalCheckBody = listqualitytestingbody;

                }

                // Third result set: one print line for each measured parameter value, carrying its
                // piece number, specification range and unit.
                if (dr.NextResult())
                {
                    List<QCTotalCheckBodyValuesPrint> listTCPrint = new List<QCTotalCheckBodyValuesPrint>();

                    while (dr.Read())
                    {
                        tcbvPrint = new QCTotalCheckBodyValuesPrint();


                        tcbvPrint.sValue = Convert.ToString(dr["sValue"]);
                        // The column aliased iResult holds the 'Pass'/'Fail' text from the CASE
                        // expression, not a number, so it is stored as a string.
                        tcbvPrint.sResult = Convert.ToString(dr["iResult"]);
                        tcbvPrint.sFinalResult = Convert.ToString(dr["FinalResult"]);
                        // The minimum and maximum specs are kept as strings so the print layout
                        // shows them as stored.
                        tcbvPrint.minSpec = Convert.ToString(dr["dMinSpec"]);
                        tcbvPrint.MaxSpec = (Convert.ToString(dr["dMaxSpec"]));
                        tcbvPrint.spieceNo = Convert.ToString(dr["sPieceNo"]);
                        tcbvPrint.sParmName = Convert.ToString(dr["ParameterName"]);
                        tcbvPrint.sParameterUnits = Convert.ToString(dr["sParameterUnits"]);
                        tcbvPrint.iParameterId = Convert.ToInt32(dr["iParameterId"]);
                        listTCPrint.Add(tcbvPrint);
                    }
                    output.lstQCTotalCheckBodyValuesPrint = listTCPrint;




                }
                dr.Close();

            }
            return output;
        }

        /// <summary>
        /// Asks GetNextOrderNo for the next document number in the quantity break-up header table,
        /// giving it the current voucher number and the columns iBreakUpId and sDocNo. The scalar
        /// it gets back is returned as a string.
        /// </summary>
        public string GetMaxNoForQuantityBreakup(string strVoucherNo, int iCompanyId)
        {
            DataAccess.Database db;
            DbCommand sqlDbCommand = null;
            string sqlCommand = string.Empty;
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                // An empty voucher number is replaced with "1" before the lookup. A null voucher
                // number fails this equality test and is passed on unchanged.
                if (strVoucherNo == string.Empty)
                {
                    strVoucherNo = "1";
                }
                sqlCommand = GetNextOrderNo(String.Format("tQC_QuantityBreakupHeader{0}", GetSuffix(iCompanyId)), strVoucherNo, "iBreakUpId,sDocNo");
                sqlDbCommand = db.GetSqlStringCommand(sqlCommand);
                sqlDbCommand.CommandTimeout = 0;
                return (Convert.ToString(db.ExecuteScalar(sqlDbCommand)));
            }
            catch (Exception ex)
            {
                // Any failure, whether building or running the query, returns null instead of a
                // number.
                return null;

            }

        }

        /// <summary>
        /// Decides whether a requisition is ready for break-up by comparing how many test lines it
        /// has with how many tests have been performed for it. It returns true only when the two
        /// counts are equal.
        /// </summary>
        public bool CheckVaildForBreakUp(int iReqHeaderId, int iProductId, int iCompanyId)
        {
            DataAccess.Database db;
            DbCommand sqlDbCommand = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                // @iTestcount counts requisition body rows for the header and product.
                // @iPerformedTestCount adds the authorised (iAuthStatus=1) total-test headers to
                // the testing headers. For example, 3 body rows against 2 authorised total checks
                // plus 1 testing header gives 3 = 3, so the batch selects 1. When no rows match
                // anywhere, both counts are 0, so the batch also selects 1.
                string sqlCommand = string.Format(@"declare @iTestcount int,@iPerformedTestCount int
                select @iTestcount=count(iReqBodyId)  from tQC_RequisitionHeader{0}  Header
                inner join tQC_RequisitionBody{1} Body on Header.iReqHeaderId=Body.iReqHeaderId
                where Header.iReqHeaderId={2} and Header.iProductId ={3}

                    select @iPerformedTestCount=sum(cnt1) from (
                    select  count (iTestDefHeaderid) cnt1  from tQC_TotalTestHeader{4} THeader 
                    where THeader.iReqHeaderId={5} and THeader.iProductId ={6} and iAuthStatus=1
                    union all 
                    select isnull( count (iTestDefHeaderid),0) cnt1  from tQC_TestingHeader{7} THeader 
                    where THeader.iReqHeaderId={8} and THeader.iProductId ={9}
                    ) a

                --group by iTestDefHeaderid
                if @iTestcount=@iPerformedTestCount
                select 1 else select 0",
              GetSuffix(iCompanyId),
              GetSuffix(iCompanyId),
              iReqHeaderId,
              iProductId,
              FConvert.GetSuffix(iCompanyId),
              iReqHeaderId,
              iProductId,
              FConvert.GetSuffix(iCompanyId),
              iReqHeaderId,
              iProductId);

                sqlDbCommand = db.GetSqlStringCommand(sqlCommand);
                sqlDbCommand.CommandTimeout = 0;
                // The scalar 1 or 0 becomes true or false. Any exception returns false.
                return (Convert.ToBoolean(db.ExecuteScalar(sqlDbCommand)));
            }
            catch (Exception ex)
            {
                return false;

            }

        }

        /// <summary>
        /// Gathers what a break-up screen needs for one requisition and product. This covers the
        /// tests run, the distinct piece results of each test, an RMA flag and the passed and
        /// failed warehouses.
        /// </summary>
        public TotalCheckTestsData GetTestsDetailsForBreakUp(long iRequistionHeaderId, int iProductId, int iCompanyId)
        {
            DbConnection oDbConnection = null;
            IDataReader dr = null;
            DataAccess.Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            TotalCheckTestsData output = new TotalCheckTestsData();
            DbCommand dbCmd = null;


            string Suffix = FConvert.GetSuffix(iCompanyId);
            using (oDbConnection = db.CreateConnection())
            {
                oDbConnection.Open();
                // The second SELECT joins to the body values and groups, so each piece appears
                // once per test, and only when it has at least one recorded value. The third
                // SELECT takes the test definition with the highest iTestDefHeaderId among all
                // requisitions, then keeps the row for this requisition. isnull turns a missing
                // warehouse into 0.
                string sqlText = string.Format(@"select TotalHeader.iTotalTestHeaderId,TotalHeader.iTestDefHeaderId,TestHeader.sTestName from tQC_TotalTestHeader{0} TotalHeader 
                                                inner join mQC_TestDefinitionHeader TestHeader on  TestHeader.iTestDefHeaderId = TotalHeader.iTestDefHeaderId
                                                where TotalHeader.iReqHeaderId = {1} and TotalHeader.iProductId = {2}

                                                select TotalHeader.iTotalTestHeaderId, TotalHeader.iTestDefHeaderId,TestBody.sPieceNo,TestBody.iResult,isnull(bRMA,0) bRMA
                                                from tQC_TotalTestHeader{3} TotalHeader
                                                inner join tQC_TotalTestBody{4} TestBody on TestBody.iTotalTestHeaderId = TotalHeader.iTotalTestHeaderId
                                                inner join tQC_TotalTestBodyValue{5} TestBodyValues on TestBodyValues.iQCTotalTestBodyId = TestBody.iBodyId
                                                where TotalHeader.iReqHeaderId = {6} and TotalHeader.iProductId = {7}
                                                group by TotalHeader.iTotalTestHeaderId,TotalHeader.iTestDefHeaderId,TestBody.sPieceNo,TestBody.iResult,isnull(bRMA,0) 

                                                select isnull(iPassedWarehouse,0) iPassedWarehouse,isnull(iFailedWarehouse,0)  iFailedWarehouse from mQC_TestDefinitionHeader 
                                                inner join 
                                                (
                                                select max(iTestDefHeaderId) iTestDefHeaderId,H.iReqHeaderId  from tQC_RequisitionHeader{8} H
                                                inner join tQC_RequisitionBody{9} B on H.iReqHeaderId=B.iReqHeaderId
                                                group by H.iReqHeaderId ) C on mQC_TestDefinitionHeader.iTestDefHeaderId=C.iTestDefHeaderId
                                                and c.iReqHeaderId={10}
                                                ",
                                               Suffix,
                                               iRequistionHeaderId,
                                               iProductId,
                                               Suffix,
                                               Suffix,
                                               Suffix,
                                               iRequistionHeaderId,
                                               iProductId,
                                               Suffix,
                                               Suffix,
                                               iRequistionHeaderId
                              );
                dbCmd = db.GetSqlStringCommand(sqlText);
                dbCmd.CommandTimeout = 0;
                dr = db.ExecuteReader(dbCmd);


                // The test list is assigned even when there are no rows, so lstTestsData is never
                // null on return.
                List<TestsData> listTestsData = new List<TestsData>();
                while (dr.Read())
                {
                    TestsData tempTestsData = new TestsData();
                    tempTestsData.sTestName = Convert.ToString(dr["sTestName"]);
                    tempTestsData.iTotalTestHeaderId = Convert.ToInt64(dr["iTotalTestHeaderId"]);
                    tempTestsData.iTestDefHeaderId = Convert.ToInt32(dr["iTestDefHeaderId"]);
                    listTestsData.Add(tempTestsData);
                }
                output.lstTestsData = listTestsData;
                if (dr.NextResult())
                {
                    List<TestsBodyData> listTestsBodyData = new List<TestsBodyData>();
                    while (dr.Read())
                    {
                        TestsBodyData tempTestsData = new TestsBodyData();

                        tempTestsData.sPieceNo = Convert.ToString(dr["sPieceNo"]);
                        tempTestsData.iTotalTestHeaderId = Convert.ToInt64(dr["iTotalTestHeaderId"]);
                        tempTestsData.iTestDefHeaderId = Convert.ToInt32(dr["iTestDefHeaderId"]);
                        tempTestsData.iResult = Convert.ToByte(dr["iResult"]);
                        // bRMA is a single flag on the output, rewritten for each piece row, so it
                        // ends up holding the value from the last row read.
                        output.bRMA = Convert.ToBoolean(dr["bRMA"]);
                        listTestsBodyData.Add(tempTestsData);
                    }
                    output.lstTestsBodyData = listTestsBodyData;
                }
                // When the warehouse query returns no row, the warehouse fields keep whatever
                // value the new output object started with.
                if (dr.NextResult())
                {
                    if (dr.Read())
                    {
                        // Columns are read by position: 0 is the passed warehouse and 1 is the
                        // failed warehouse, matching the SELECT order.
                        output.iPassedWareHouse = Convert.ToInt32(dr[0]);
                        output.iFailedWareHouse = Convert.ToInt32(dr[1]);
                    }
                }
                dr.Close();
            }
            return output;
        }

        /// <summary>
        /// Deletes a quantity break-up in one batch: reasons, body, extra header, then header. If
        /// anything was removed, it also deletes the alert linked to that break-up. It returns the
        /// affected-row count from ExecuteNonQuery, or -1 when the batch never completes.
        /// </summary>
        public int DeleteQuantityBreakup(long iBreakUpId, int iCompanyId)
        {
            DataAccess.Database db;
            DbCommand sqlDbCommand = null;
            int output = -1;
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                string sExtr = string.Empty;
                // The extra-header delete is wrapped in a sys.tables check, so the batch still
                // runs for a company whose extra-header table does not exist.
                sExtr = string.Format(
                                    @"if exists (select name from sys.tables where name = 'tQC_QuantityBreakupExtraHeader{0}')
                                                Begin
                                                delete from tQC_QuantityBreakupExtraHeader{1} where iBreakUpId = {2};
                                                end ",
                                                  FConvert.GetSuffix(iCompanyId),
                                                  FConvert.GetSuffix(iCompanyId),
                                                  iBreakUpId);

                // Placeholder {0} is the suffix and is reused for every table. {2} inserts the
                // conditional extra-header block, which keeps the header row as the last delete
                // after all the rows keyed to it.
                string sqlText = string.Format(@"delete from tQC_QuantityBreakupReasons{0} where iheaderId={1}
                                                delete from tQC_QuantityBreakupBody{0} where iHeaderId={1}
                                                {2};
                                                delete from tQC_QuantityBreakupHeader{0} where iBreakUpId={1}", FConvert.GetSuffix(iCompanyId), iBreakUpId, sExtr);
                sqlDbCommand = db.GetSqlStringCommand(sqlText);
                sqlDbCommand.CommandTimeout = 0;
                output = Convert.ToInt32(db.ExecuteNonQuery(sqlDbCommand));
                // The alert is deleted only when the batch reports rows affected. A break-up id
                // that matches nothing leaves the alerts untouched.
                if (output > 0)
                {
                    Alert objAlert = new Alert();
                    objAlert.DeleteAlert(0, (int)TaskType.QualityQuantityBreakup, (int)record_type.QCBreakUp, (int)iBreakUpId, iCompanyId);

                }
                return output;
            }
            catch (Exception ex)
            {
                // output is set before the alert call, so if the alert deletion throws, the caller
                // still gets the row count. If the SQL itself throws, the caller gets -1.
                return output;
            }
        }

        /// <summary>
        /// Reports whether the requisition linked to a quantity break-up is closed, by reading its
        /// bClose flag through the break-up header.
        /// </summary>
        public bool CheckRequisitionStatusForQuantityBreakup(long iBreakUpId, int iCompanyId)
        {
            DataAccess.Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                string sqlText = string.Format(@"select isnull(B.bClose,0) bClose
                                                from tQC_QuantityBreakupHeader{0} A
                                                inner join tQC_RequisitionHeader{0} B on A.iReqHeaderId = B.iReqHeaderId 
                                                where A.iBreakUpId = {1}",
                                       FConvert.GetSuffix(iCompanyId),
                                       iBreakUpId);
                // An unset bClose becomes 0 through isnull and so false. An unknown break-up id
                // gives a null scalar, which Convert.ToBoolean also turns into false.
                return Convert.ToBoolean(db.ExecuteScalar(CommandType.Text, sqlText));
            }
            catch (Exception ex)
            {
                // Errors also return false, so a false result cannot tell an open requisition
                // apart from a missing break-up or a failed query.
                return false;
            }
        }
        #endregion
    }
}
