/*
 * Loads quality-control requisitions with their body lines and linked inspection data from
 * company-specific tables, and forwards a short save call to a fuller overload.
 * QCGetRequisitionData builds one SQL text whose shape depends on RecordOrder. It is either a
 * ROW_NUMBER paging query followed by a count result set, or a top-1 query that steps to a
 * neighbouring requisition relative to a given header id. After the header reader is read and
 * closed, a separate query per header fills that header's body list. GetExtraFieldsData adds
 * extra-field values for each header and each body row, and failures come back through strErrorMsg
 * with a null list instead of an exception.
 */
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Focus.QC.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Linq;
using Focus.TranSettings.BL;

namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {

        #region "Public Methods"

        /// <summary>
        /// Returns the headers that pass the status filter (iFinalStatus) and the allotment filter
        /// (iEmployeeId), each with its body lines. iTotalRecords is both input and output: in
        /// paged mode it is read as the page size and then overwritten with the count from the
        /// second result set, while in the other modes it keeps the value passed in.
        /// </summary>
        public List<QcRequisitionHeader> QCGetRequisitionData(int iReqHeaderId, string ReqNo, ref string strErrorMsg, RecordOrder eOrder, int PageId, ref int iTotalRecords, int iCompanyId, int iFinalStatus = -1, int iEmployeeId = 0)
        {
            Database db;
            IDataReader dr = null;
            // GetSuffix(iCompanyId) supplies the table-name suffix below, so every query reads
            // this company's own set of tables.
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            List<QcRequisitionHeader> objQCRequisitionHeader = new List<QcRequisitionHeader>();

            using (DbConnection cn = db.CreateConnection())
            {
                try
                {
                    QcRequisitionHeader objHeader = null;

                    // Despite its name, this value is only used as the {1} placeholder, the
                    // decimal scale for the dQtyAvailable cast, so quantities come back with two
                    // decimal places.
                    int iPageSize = 2;
                    StringBuilder strSQL = new StringBuilder();
                    // Last and Preview fetch one neighbouring row, while every other order wraps
                    // the query in a CTE numbered by descending iReqHeaderId so a page can be cut
                    // out by sequence.
                    if (eOrder == RecordOrder.Last || eOrder == RecordOrder.Preview)
                    { strSQL.Append("select top 1"); }
                    else
                    { strSQL.Append(";with temp as (select ROW_NUMBER() over(order by rh.iReqHeaderId desc)sequence, "); }

                    string sWhere = string.Empty;
                    // Filters on the final result, where cunt is the number of testing headers for
                    // the requisition. A value of 0 or 1 selects that result among tested
                    // requisitions, 2 selects tested ones with no final result, and 3 selects ones
                    // never tested. Any other value, including the default -1, applies no status
                    // filter.
                    if (iFinalStatus == 0 || iFinalStatus == 1)
                    {
                        sWhere = string.Format("where iFinalResult ={0} and cunt>0  ", Convert.ToString(iFinalStatus));

                    }
                    else if (iFinalStatus == 2)
                    {
                        sWhere = " where iFinalResult is null and cunt>0  ";
                    }
                    else if (iFinalStatus == 3)
                    {
                        sWhere = " where iFinalResult is null  and cunt is null ";
                    }
                    else
                    {
                        sWhere = "";
                    }
                    // The regex turns the leading "where" of sWhere into " and " because this
                    // query already has its own where clause on the allotment join; the unmodified
                    // sWhere is reused in the count query. With iEmployeeId above 0, only
                    // requisitions with a body line allotted to that employee remain. Requisitions
                    // with no body line at all fail the comparison because the left join leaves
                    // iAllotedTo null.
                    string sFilter = string.Format(
                                    @" rh.iReqHeaderId,sRequisitionNo,iDate,iDocType,iProductId,vmCore_Product.sName ProductName,cast(dQtyAvailable as decimal(18,{1})) dQtyAvailable,iWorkcenter,iProcessId,iTotalSampleSize,
                                                        iProductionOrderId,iJobOrderId,bIsJobWorker,dAlternateQty,
                                                 rh.iTransactionId,iFromProcess,iReceiptBodyId,bClose,tCore_Data{0}.iBodyId,vt.sName voucherType,dbo.IntToDate(iDate) sDate,isnull(tCore_Batch{0}.sBatchNo,'') sBatchNo,sRemarks
                                                 ,case when tempdata.cunt>0 then (case when iFinalResult=0 then 'Hold' when iFinalResult=1 then 'OK' else 'Inspection' end) else 'None' end FinalResult, tempdata.cunt,iFinalResult,isnull( iFinalResultUser,0) iFinalResultUser,isnull(iSeriesTag,0) iSeriesTag,isnull(iUnit,0) iUnit,isnull(bConsiderSeriesTag ,0) bConsiderSeriesTag,isnull(rh.iAuthStatus ,0) iAuthStatus from tQC_RequisitionHeader{0} rh 
                                                inner join cCore_Vouchers{0} vt on vt.iVoucherType=iDocType 
                                                inner join vmCore_Product on rh.iProductId=vmCore_Product.iMasterId And vmCore_Product.iTreeId = 0
                                                inner join tCore_Data{0} on tCore_Data{0}.iTransactionId =rh.iTransactionId
                                                left join tCore_Batch{0} on tCore_Batch{0}.iBatchid=rh.iTransactionId
                                                Left join(select count(th.itestHeaderId) cunt,th.iReqHeaderId from tQC_Testingheader{0} th where 
                                                th.ireqHeaderId in (select iReqHeaderId from tQC_RequisitionHeader{0})
                                                 GROUP BY th.iReqHeaderId)tempdata on tempdata.iReqHeaderId=rh.iReqHeaderId 
                                                left  join (select case when {3}> 0 then isnull( iAllotedTo,0) else 0 end iAllotedTo,iReqHeaderId  from tQC_RequisitionBody{0} 
                                                group by case when {3}> 0 then isnull( iAllotedTo,0) else 0 end,iReqHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=rh.iReqHeaderId 
                                                where ReqBodyUser.iAllotedTo= Case when {3}>0 then {3} else  ReqBodyUser.iAllotedTo end {2} ", GetSuffix(iCompanyId), iPageSize, Regex.Replace(sWhere, @"^\s*where\s", " and "), iEmployeeId);

                    // With no employee given, ReqBodyUser gives one row per requisition.
                    strSQL.Append(sFilter);

                    // Closes the CTE so the conditions appended next are applied to the numbered
                    // rows.
                    if (eOrder != RecordOrder.Last && eOrder != RecordOrder.Preview)
                    {
                        strSQL.Append(" ) select  * from temp  where ");
                    }
                    // Paged listing, used when no requisition number is given.
                    if (eOrder != RecordOrder.Last && eOrder != RecordOrder.Preview && ReqNo.ToString() == "")
                    {
                        // Rows are cut by page: with PageId 2 and iTotalRecords 10 this keeps
                        // sequences 21 through 30. PageId is zero-based, so page 0 holds sequences
                        // 1 to 10.
                        strSQL.Append(" sequence>(" + PageId + "*" + iTotalRecords + ") and sequence<=(" + PageId + ")*" + iTotalRecords + "+" + iTotalRecords);

                        // The second statement returns the total for paging. It applies only the
                        // status filter, not the employee allotment or the inner joins of the main
                        // query.
                        sFilter = string.Format(" order by iReqHeaderId desc; \r\n                        select count(*) iCount from ( select tQC_RequisitionHeader{0}.* from   tQC_RequisitionHeader{0} \r\n                        left join (select count(th.itestHeaderId) cunt,th.iReqHeaderId from tQC_Testingheader{0} th where \r\n                        th.ireqHeaderId in (select iReqHeaderId from tQC_RequisitionHeader{0})\r\n                        GROUP BY th.iReqHeaderId) tempdata on tempdata.iReqHeaderId=tQC_RequisitionHeader{0}.iReqHeaderId                        \r\n                         {1} ) as A ", GetSuffix(iCompanyId), sWhere);
                        strSQL.Append(sFilter);
                    }
                    else if (eOrder == RecordOrder.Preview)
                    {
                        // Preview returns the requisition with the highest header id below
                        // iReqHeaderId whose number differs from ReqNo, which is the previous one
                        // in descending order. When iReqHeaderId is 0, it returns the newest
                        // requisition not numbered ReqNo.
                        strSQL.Append(Environment.NewLine);
                        strSQL.Append(" and ");
                        strSQL.Append(" sRequisitionNo <>@ReqNo");
                        if (iReqHeaderId != 0)
                        {
                            // Leading space keeps "and" separate from the @ReqNo parameter name.
                            strSQL.Append(" and rh.iReqHeaderId<" + iReqHeaderId + " ");
                        }
                        strSQL.Append(" order by rh.iReqHeaderId desc");
                    }
                    else if (eOrder == RecordOrder.Last)
                    {
                        strSQL.Append(Environment.NewLine);
                        strSQL.Append(" and ");

                        // Last with a header id returns the lowest id above it, the next newer
                        // requisition. Without an id, it looks up ReqNo exactly.
                        if (iReqHeaderId != 0)
                        {
                            strSQL.Append(" rh.iReqHeaderId >'" + iReqHeaderId + "' order by rh.iReqHeaderId asc");
                        }
                        else
                        {
                            strSQL.Append(" sRequisitionNo =@ReqNo");
                        }
                    }
                    else if (ReqNo != string.Empty)
                    {
                        // Paged mode with a number returns the exact match and produces no count
                        // result set, so iTotalRecords keeps its input value.
                        strSQL.Append(" sRequisitionNo = @ReqNo ");
                    }
                    else
                    {
                        strSQL.Append(" order by rh.iReqHeaderId desc");
                    }
                    DbCommand cmd = db.GetSqlStringCommand(strSQL.ToString());
                    // @ReqNo is bound for every branch, even those whose text does not use it, and
                    // a null number is sent as an empty string.
                    db.AddInParameter(cmd, "@ReqNo", DbType.String, ReqNo ?? string.Empty);
                    // A timeout of 0 means no limit, so a slow query waits indefinitely.
                    cmd.CommandTimeout = 0;
                    dr = db.ExecuteReader(cmd);
                    while (dr.Read())
                    {
                        objHeader = new QcRequisitionHeader();
                        objHeader.ReqHeaderId = Convert.ToInt32(dr["iReqHeaderId"]);
                        objHeader.RequisitionNo = Convert.ToString(dr["sRequisitionNo"]);
                        objHeader.dDate = Convert.ToInt32(dr["iDate"]);
                        objHeader.DocType = Convert.ToInt32(dr["iDocType"]);
                        objHeader.sDocType = Convert.ToString(dr["voucherType"]);
                        // The dbo.IntToDate value is read as a DateTime and formatted with the
                        // current culture's short date pattern.
                        objHeader.sReqDate = Convert.ToString(Convert.ToDateTime(dr["sDate"]).ToShortDateString());
                        objHeader.iBodyId = Convert.ToInt32(dr["iBodyId"]);
                        objHeader.ProductId = Convert.ToInt32(dr["iProductId"]);
                        objHeader.sProductName = Convert.ToString(dr["ProductName"]);
                        objHeader.QtyAvailable = Convert.ToDecimal(dr["dQtyAvailable"]);
                        objHeader.Workcenter = Convert.ToInt32(dr["iWorkcenter"]);
                        objHeader.ProcessID = Convert.ToInt32(dr["iProcessId"]);
                        objHeader.TotalSampleSize = Convert.ToDecimal(dr["iTotalSampleSize"]);
                        objHeader.ProductionOrderId = Convert.ToInt32(dr["iProductionOrderId"]);
                        objHeader.JobOrderId = Convert.ToInt32(dr["iJobOrderId"]);
                        objHeader.IsJobWorker = Convert.ToBoolean(dr["bIsJobWorker"]);
                        objHeader.AlternateQty = Convert.ToDecimal(dr["dAlternateQty"]);
                        objHeader.TransactionId = Convert.ToInt64(dr["iTransactionId"]);
                        objHeader.FromProcess = Convert.ToInt16(dr["iFromProcess"]);
                        objHeader.ReceiptBodyId = Convert.ToInt32(dr["iReceiptBodyId"]);
                        objHeader.bClose = Convert.ToBoolean(dr["bClose"]);
                        // The display text is derived from the same bClose column as the flag
                        // above.
                        objHeader.ReqStatus = Convert.ToBoolean(dr["bClose"]) ? "Closed" : "Not Closed";
                        objHeader.sBatchNO = Convert.ToString(dr["sBatchNo"]);
                        objHeader.FinalResult = Convert.ToString(dr["FinalResult"]);
                        objHeader.iFinalResultUser = Convert.ToInt32(dr["iFinalResultUser"]);
                        objHeader.sRemarks = Convert.ToString(dr["sRemarks"]);
                        objHeader.iSeriesTag = Convert.ToInt32(dr["iSeriesTag"]);
                        objHeader.iUnitId = Convert.ToInt32(dr["iUnit"]);
                        // Any value other than 1 reads as false.
                        objHeader.bConsiderSeriesTag = (Convert.ToInt16(dr["bConsiderSeriesTag"]) == 1);
                        // This runs one extra lookup per header row while the header reader is
                        // still open.
                        objHeader.arrReqHeaderExtra = GetExtraFieldsData((int)CSEnum.Form.qc_Requisition, objHeader.ReqHeaderId, true, iCompanyId).ToArray();
                        objHeader.iAuthStatus = Convert.ToInt32(dr["iAuthStatus"]);
                        objQCRequisitionHeader.Add(objHeader);
                    }
                    // Only the paged query has a second result set, and the last iCount row read
                    // wins.
                    if (dr.NextResult())
                        while (dr.Read())
                            iTotalRecords = Convert.ToInt32(dr["iCount"]);
                    // The header reader is closed here because the body loop below reuses dr and
                    // cmd.
                    dr.Close();

                    // This runs one body query per loaded header, so the number of round trips
                    // grows with the page size.
                    for (int i = 0; i < objQCRequisitionHeader.Count; i++)
                    {
                        objQCRequisitionHeader[i].lstRequisitionBobyDetails = new List<QcRequisitionBody>();
                        // Body lines are left-joined to test data from two sources. Line-wise
                        // testing documents give TestType 0 with their sampled quantity, and
                        // total-test documents are expanded to each parameter of their test
                        // definition with TestType 1 and a quantity of 0. A body line appears once
                        // per matching test row, or once with zeroed test fields if it has none.
                        // For example, a definition with 3 parameters and one total-test document
                        // yields 3 rows for that line.
                        sFilter = string.Format(@"select ReqBody.iReqBodyId,ReqBody.iReqHeaderId,ReqBody.iTestDefHeaderId,ReqBody.dMaxSampleSize,ReqBody.iDueDate,ReqBody.iAllotedTo,
                                            ISNULL( TestedData.iTestedBy,0) iTestedBy,ISNULL(TestedData.iDate,0) iTestedDocDate,ISNULL(iApprovedBy,0) iApprovedBy,
                                            ISNULL(TestedData.iParameterId,0) iParameterId
                                            ,ISNULL(iTestHeaderId,0) QCInspectionId,ISNULL(TestedData.sDocNo,'') QCInspectionNo ,ISNULL(TestedData.TestType,0) TestType,ISNULL(TestedData.dLineWiseSampleQty,0) dLineWiseSampleQty,ISNULL(TestedData.iAuthStatus,0) iAuthStatus
                                            from tQC_RequisitionBody{0} ReqBody
                                            left join (
                                            select Header.iTestHeaderId,Header.sDocNo, iReqHeaderId,iTestDefHeaderId,iTestedBy,iDate,Header.iApprovedBy,Body.iParameterId,0 TestType,isnull(Body.dLineWiseSampleQty,0) dLineWiseSampleQty, iAuthStatus
                                            from tQC_TestingHeader{0}  Header
                                            inner join tQC_TestingBody{0} Body on Header.iTestHeaderId=Body.iTestHeaderId
                                            union all 
                                            select Header.iTotalTestHeaderId,Header.sDocNo, iReqHeaderId,Header.iTestDefHeaderId,iCheckedBy,iDate,Header.iApprovedBy,DefBody.iParameterId,1 TestType,0 dLineWiseSampleQty, iAuthStatus
                                            from tQC_TotalTestHeader{0}  Header
                                            inner join (select iTestDefHeaderId,iParameterId from mQC_TestDefinitionBody group by iTestDefHeaderId,iParameterId)
                                            DefBody on DefBody.iTestDefHeaderId=Header.iTestDefHeaderId 
                                            ) TestedData on TestedData.iReqHeaderId=ReqBody.iReqHeaderId
                                            and TestedData.iTestDefHeaderId=ReqBody.iTestDefHeaderId
                                            where ReqBody.iReqHeaderId={1}", GetSuffix(iCompanyId), objQCRequisitionHeader[i].ReqHeaderId);
                        cmd = db.GetSqlStringCommand(sFilter);
                        cmd.CommandTimeout = 0;
                        // The body reader is read and closed per header before the next header's
                        // query is issued.
                        dr = db.ExecuteReader(cmd);
                        while (dr.Read())
                        {
                            QcRequisitionBody objBody = new QcRequisitionBody();
                            objBody.ReqBodyId = Convert.ToInt32(dr["iReqBodyId"]);
                            objBody.ReqHeaderId = Convert.ToInt32(dr["iReqHeaderId"]);
                            objBody.TestDefHeaderId = Convert.ToInt32(dr["iTestDefHeaderId"]);
                            objBody.MaxSampleSize = Convert.ToDecimal(dr["dMaxSampleSize"]);
                            objBody.DueDate = Convert.ToInt32(dr["iDueDate"]);
                            objBody.AllotedTo = Convert.ToInt32(dr["iAllotedTo"]);
                            objBody.iTestedBy = Convert.ToInt32(dr["iTestedBy"]);
                            objBody.iTestedDocDate = Convert.ToInt32(dr["iTestedDocDate"]);
                            objBody.iApprovedBy = Convert.ToInt32(dr["iApprovedBy"]);
                            objBody.iParameterId = Convert.ToInt32(dr["iParameterId"]);
                            objBody.iQCInspectionId = Convert.ToInt32(dr["QCInspectionId"]);
                            objBody.sQCInspectionNo = Convert.ToString(dr["QCInspectionNo"]);
                            // The 0 or 1 from the union is stored as the string "0" or "1".
                            objBody.TestType = Convert.ToString(dr["TestType"]);
                            objBody.ActualSampleSize = Convert.ToDecimal(dr["dLineWiseSampleQty"]);
                            // Each body row gets two lookups: the extra fields of its test
                            // definition header and its own requisition body fields. The false
                            // flag here contrasts with true for the header-level lookups.
                            objBody.arrTestDefHeaderExtra = GetExtraFieldsData((int)CSEnum.Form.QCTestDefinition, objBody.TestDefHeaderId, true, iCompanyId).ToArray();
                            objBody.arrReqBodyExtra = GetExtraFieldsData((int)CSEnum.Form.qc_Requisition, objBody.ReqBodyId, false, iCompanyId).ToArray();
                            objBody.iAuthStatus = Convert.ToInt32(dr["iAuthStatus"]);
                            objQCRequisitionHeader[i].lstRequisitionBobyDetails.Add(objBody);
                        }
                        dr.Close();
                    }
                    // Every returned header has a non-null body list, which is empty when no body
                    // rows matched.
                    return objQCRequisitionHeader;
                }
                catch (Exception ex)
                {

                    // Any failure discards the partial results, so callers must check for null and
                    // read strErrorMsg.
                    strErrorMsg = ex.Message;
                    return null;
                }
                finally
                {
                    // Runs on success and failure alike, closing cn only if it ended up open.
                    if ((cn.State == ConnectionState.Open)) cn.Close();
                }
            }
        }

        public RequisitionStatus SaveQcRequisitionData(QcRequisitionHeader RequisitionData, int iCompanyId, bool bFromSampleCheckScreen = false, string strRMANumbers = "", string strBatchNo = "", List<IdNamePair> lstExtraFields = null)
        {
            // Forwards to the fuller SaveQcRequisitionData, inserting two nulls and true ahead of
            // the company id, passes the remaining arguments unchanged and returns its
            // RequisitionStatus as is.
            return SaveQcRequisitionData(RequisitionData, null, null, true, iCompanyId, bFromSampleCheckScreen, strRMANumbers, strBatchNo, lstExtraFields);
        }

        #endregion

    }
}
