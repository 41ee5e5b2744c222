/*
 * Loads quality-control sample check records from a company's database, together with their test
 * lines and the test-definition specs behind each line. GetQCSampleCheckData builds one SQL text
 * for one of three lookups: a paged list, the previous or next record beside a given one, or a
 * document-number match. It reads the headers first, then queries the body rows of each header,
 * and then the definition spec of each body row. Two QC preferences, read once per call, decide
 * whether product-specific pass limits replace the definition's limits and whether stored
 * per-parameter values are loaded through SampleCheckBodyValue. GetQcSampleCheckParamData returns
 * the definition rows used to start a new check. Both public methods return null when anything
 * throws.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Globalization;
using System.Linq;

using Focus.QC.DataStructs;

using System.Collections.Generic;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.BL;
using Focus.QC.BL;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using System.Xml.Serialization;

using Focus.RD.DataStructs;
using DravaTra.DataStructs;

namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {
        /// <summary>
        /// iTotalRecords carries the page size in and, in list mode without a document number, the
        /// total row count out. eOrder NEXT or PREV returns at most one neighbouring record. DocNo
        /// is dereferenced in list mode, so a null DocNo there throws, and the call ends in the
        /// catch block and returns null. iEmploeeId 0 disables the allotment filter.
        /// </summary>
        public List<QcSampleCheckHeader> GetQCSampleCheckData(int iHeaderId, string DocNo, ref string strErrorMsg,
                                                  RecordOrder eOrder, int PageId, ref int iTotalRecords, int iCompanyId, int iEmploeeId =0)
        {
            Database orHandle;
            IDataReader orDataReader = null;
            // The database is chosen per company, and the table names in every query below carry
            // the company suffix from GetSuffix or FConvert.GetSuffix.
            orHandle = DatabaseWrapper.GetDatabase(iCompanyId);
            List<QcSampleCheckHeader> lstHeaders = new List<QcSampleCheckHeader>();

            using (DbConnection orConnection = orHandle.CreateConnection())
            {
                try
                {
                    // Feeds {1} of the header query, so the quantities come back cast to
                    // decimal(18,2). For example, a stored 3.456 is rounded by SQL Server to 3.46.
                    int decimalscount = 2;
                    StringBuilder strSQLComm = new StringBuilder();
                    // NEXT and PREV need only one neighbouring row, so they use top 1. The other
                    // modes wrap the select in a CTE that numbers rows by descending
                    // iTestHeaderId, so paging can filter on the sequence column.
                    if (eOrder == RecordOrder.NEXT || eOrder == RecordOrder.PREV)
                        strSQLComm.Append("select top 1");
                    else
                        strSQLComm.Append(@";with temp as (select ROW_NUMBER() over(order by iTestHeaderId desc)sequence, "); //StartRec & Endrec
                    // {2} is the employee id. When it is above 0, the derived table groups
                    // requisition body rows by allotted user, and the where clause keeps only
                    // tests allotted to that employee. When it is 0, every iAllotedTo becomes 0
                    // and compares equal to itself, so no row is dropped by that filter. A null or
                    // 0 iFinalResult is shown as 'Failed' and any other value as 'Passed'. A
                    // missing batch gives an empty sBatchNo.
                    string strQuery = string.Format(@"iTestHeaderId,sDocNo,TestingHeader.iDate,TestingHeader.iReqHeaderId,ReqHeader.sRequisitionNo,TestingHeader.iTestDefHeaderId,iReqBodyId,TestingHeader.iProductId,vmCore_Product.sName ProductName,
                            TestingHeader.iFinalResult,sNarration,iApprovedBy,cast(dQtyFailed as decimal(18,{1}))dQtyFailed,
                            cast(dQtyPassed as decimal(18,{1}))dQtyPassed,cast(dQtyTested as decimal(18,{1}))dQtyTested,dbo.IntToDate(TestingHeader.iDate) sDate,
                            Case when isnull(TestingHeader.iFinalResult,0)=0 then 'Failed' else 'Passed' end sFinalResult,isnull(tCore_Batch{0}.sBatchNo,'') sBatchNo,
                            isnull(TestingHeader.iSeriesTag,0) iSeriesTag,isnull(sPrefix,'') sPrefix,ReqHeader.iTransferedWarehouse,TestingHeader.iAuthStatus from tQC_TestingHeader{0} TestingHeader
                            inner join tQC_RequisitionHeader{0} ReqHeader on ReqHeader.iReqHeaderId =TestingHeader.iReqHeaderId
                            inner join vmCore_Product on TestingHeader.iProductId=vmCore_Product.iMasterId And vmCore_Product.iTreeId = 0
                            left join tCore_Batch{0} on tCore_Batch{0}.iBatchid=ReqHeader.iTransactionId
                            left  join (select case when {2}> 0 then isnull( iAllotedTo,0) else 0 end iAllotedTo,iReqHeaderId,iTestDefHeaderId  from tQC_RequisitionBody{0} group by
                            case when {2}> 0 then isnull( iAllotedTo,0) else 0 end,iReqHeaderId,iTestDefHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=TestingHeader.iReqHeaderId and 
                            ReqBodyUser.iTestDefHeaderId=TestingHeader.iTestDefHeaderId where ReqBodyUser.iAllotedTo= Case when {2}> 0 then {2} else  ReqBodyUser.iAllotedTo end", GetSuffix(iCompanyId), decimalscount,iEmploeeId);
                    strSQLComm.Append(strQuery);

                    // Closes the CTE and opens the outer where clause, so each list-mode branch
                    // below must append a condition after it.
                    if (eOrder != RecordOrder.NEXT && eOrder != RecordOrder.PREV)
                        strSQLComm.Append(" ) select  * from temp  where ");

                    // Paging by sequence. With PageId 2 and iTotalRecords 10, the text becomes
                    // sequence>(2*10) and sequence<=(2)*10+10, which selects rows 21 to 30 of the
                    // newest-first numbering.
                    if (eOrder != RecordOrder.NEXT && eOrder != RecordOrder.PREV && DocNo.ToString() == "")
                    {
                        strSQLComm.Append(" sequence>(" + PageId + "*" + iTotalRecords + ") and sequence<=(" + PageId + ")*" + iTotalRecords + "+" + iTotalRecords);
                        // The count is a second result set. It counts every row of the testing
                        // header table, with no employee or document filter, and it later
                        // overwrites iTotalRecords.
                        strQuery = string.Format(" order by iTestHeaderId desc; select count(*) iCount from  tQC_TestingHeader{0} ", GetSuffix(iCompanyId));
                        strSQLComm.Append(strQuery);
                    }
                    else if (eOrder == RecordOrder.PREV)
                    {
                        // Continues the employee where clause. It excludes the current document
                        // number and, when a header id is given, takes the highest id below it.
                        // With iHeaderId 0, it takes the newest record whose document number
                        // differs.
                        strSQLComm.Append(Environment.NewLine);
                        strSQLComm.Append(" and ");
                        strSQLComm.Append(" sDocNo <>@DocNo");
                        if (iHeaderId != 0)
                            strSQLComm.Append(" and iTestHeaderId<" + iHeaderId + " ");
                        strSQLComm.Append(" order by iTestHeaderId desc");
                    }
                    else if (eOrder == RecordOrder.NEXT)
                    {
                        // NEXT takes the lowest id above iHeaderId through the ascending order.
                        // With iHeaderId 0, it takes the first record carrying DocNo.
                        strSQLComm.Append(Environment.NewLine);
                        strSQLComm.Append(" and ");
                        if (iHeaderId != 0)
                            strSQLComm.Append(" iTestHeaderId >'" + iHeaderId + "' order by iTestHeaderId asc");
                        else
                            strSQLComm.Append(" sDocNo =@DocNo");
                    }
                    else
                    {
                        // Any other order value with a document number is an exact lookup on
                        // sDocNo inside the CTE.
                        if (DocNo != string.Empty)
                            strSQLComm.Append(" sDocNo = @DocNo ");
                        else
                            strSQLComm.Append(" order by iTestHeaderId desc");
                    }

                    string strLocale = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

                    // @DocNo is always added, even when the text does not reference it. A null
                    // DocNo is sent as an empty string.
                    DbCommand orDbCommand = orHandle.GetSqlStringCommand(strSQLComm.ToString());
                    orHandle.AddInParameter(orDbCommand, "@DocNo", DbType.String, DocNo ?? string.Empty);
                    // A timeout of 0 lets the command wait without a time limit; the inner
                    // commands below use the same setting.
                    orDbCommand.CommandTimeout = 0;
                    orDataReader = orHandle.ExecuteReader(orDbCommand);
                    while (orDataReader.Read())
                    {
                        QcSampleCheckHeader objQcSampleCheckHeader = new QcSampleCheckHeader();
                        // Column names here must match the aliases in the SQL above.
                        // Convert.ToInt32 throws on a DBNull, which ends in the catch block.
                        objQcSampleCheckHeader.TestHeaderId = Convert.ToInt32(orDataReader["iTestHeaderId"]);
                        objQcSampleCheckHeader.DocNo = Convert.ToString(orDataReader["sDocNo"]);
                        objQcSampleCheckHeader.Date = Convert.ToInt32(orDataReader["iDate"]);
                        // dbo.IntToDate turns the integer date into a date value, which is then
                        // formatted as a short date in the current thread culture.
                        objQcSampleCheckHeader.sDate = Convert.ToString( Convert.ToDateTime(orDataReader["sDate"]).ToShortDateString() );
                        objQcSampleCheckHeader.ReqHeaderId = Convert.ToInt32(orDataReader["iReqHeaderId"]);
                        objQcSampleCheckHeader.TestDefHeaderId = Convert.ToInt32(orDataReader["iTestDefHeaderId"]);
                        objQcSampleCheckHeader.ReqBodyId = Convert.ToInt32(orDataReader["iReqBodyId"]);
                        objQcSampleCheckHeader.ProductId = Convert.ToInt32(orDataReader["iProductId"]);
                        objQcSampleCheckHeader.szProductName = Convert.ToString(orDataReader["ProductName"]);
                        objQcSampleCheckHeader.FinalResult = Convert.ToInt32(orDataReader["iFinalResult"]);
                        objQcSampleCheckHeader.Narration = Convert.ToString(orDataReader["sNarration"]);
                        objQcSampleCheckHeader.ApprovedBy = Convert.ToInt32(orDataReader["iApprovedBy"]);
                        objQcSampleCheckHeader.QtyFailed = Convert.ToDecimal(orDataReader["dQtyFailed"]);
                        objQcSampleCheckHeader.QtyPassed = Convert.ToDecimal(orDataReader["dQtyPassed"]);
                        objQcSampleCheckHeader.QtyTested = Convert.ToDecimal(orDataReader["dQtyTested"]);
                        objQcSampleCheckHeader.sFinalResult = Convert.ToString(orDataReader["sFinalResult"]);
                        objQcSampleCheckHeader.sBatchNo = Convert.ToString(orDataReader["sBatchNo"]);
                        objQcSampleCheckHeader.ReqNo = Convert.ToString(orDataReader["sRequisitionNo"]);
                        objQcSampleCheckHeader.iSeriesTag = Convert.ToInt32(orDataReader["iSeriesTag"]);
                        objQcSampleCheckHeader.sPrefix = Convert.ToString(orDataReader["sPrefix"]);
                        objQcSampleCheckHeader.iWareHouseId = Convert.ToInt32(orDataReader["iTransferedWarehouse"]);
                        objQcSampleCheckHeader.iAuthStatus = Convert.ToInt32(orDataReader["iAuthStatus"]);
                        // Three extra-field lookups and a PRT tools lookup run for every header
                        // row while this reader is still open. The first argument (9, 11 or 12) is
                        // passed together with the matching id and true.
                        objQcSampleCheckHeader.arrTestDefHeaderExtra = GetExtraFieldsData(9, objQcSampleCheckHeader.TestDefHeaderId, true, iCompanyId).ToArray();
                        objQcSampleCheckHeader.arrReqHeaderExtra = GetExtraFieldsData(11, objQcSampleCheckHeader.ReqHeaderId, true, iCompanyId).ToArray();
                        objQcSampleCheckHeader.arrSampleTestHeaderExtra = GetExtraFieldsData(12, objQcSampleCheckHeader.TestHeaderId, true, iCompanyId).ToArray();
                        objQcSampleCheckHeader.lstPRTDetails = GetTestPRTToolsData(objQcSampleCheckHeader.TestDefHeaderId, iCompanyId);

                        
                        lstHeaders.Add(objQcSampleCheckHeader);
                    }
                    // A second result set exists only in list mode with an empty DocNo. In every
                    // other mode, iTotalRecords keeps the value the caller passed.
                    if (orDataReader.NextResult())
                    {
                        while (orDataReader.Read())
                        {
                            iTotalRecords = Convert.ToInt32(orDataReader["iCount"]);
                        }
                    }

                    // The reader is closed before the variable is reused for the per-header body
                    // queries.
                    orDataReader.Close();

                    // Read once and applied to every body row. If no preference row exists,
                    // ExecuteScalar yields null, and Convert.ToBoolean turns null into false.
                    string strSqlCommAcceptanceCriteriaSetting = string.Format(string.Format("Select iValue from cCore_PreferenceVal{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", FConvert.GetSuffix(iCompanyId), (int)PreferenceCategories.QC, (int)QCPreferences.AcceptCriteria), new object[0]);
                    bool bAcceptanceCriteriaSetting = Convert.ToBoolean(orHandle.ExecuteScalar(CommandType.Text, strSqlCommAcceptanceCriteriaSetting));

                    // Decides whether each body row with a parameter also gets its stored
                    // per-parameter values loaded.
                    strSqlCommAcceptanceCriteriaSetting = string.Format(string.Format("Select iValue from cCore_PreferenceVal{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", FConvert.GetSuffix(iCompanyId), (int)PreferenceCategories.QC, (int)QCPreferences.SaveOriginalQuantity), new object[0]);
                    bool bAcceptanceCriteriaSettingOriginalQty = Convert.ToBoolean(orHandle.ExecuteScalar(CommandType.Text, strSqlCommAcceptanceCriteriaSetting));

                    for (int index = 0; index < lstHeaders.Count; index++)
                    {
                        // The body list is created before querying, so a header without body rows
                        // ends with an empty list rather than null.
                        lstHeaders[index].lstQcSampleCheckBody = new List<QcSampleCheckBody>();
                        // Body rows are selected by the header's id. The sample quantity and piece
                        // number fall back to 0 and an empty string when null.
                        strQuery = string.Format(@"select iTestBodyId,tQC_TestingHeader{0}.iTestHeaderId,tQC_TestingHeader{0}.iTestDefHeaderId,iTestDefBodyId,iParameterId,bTestStatus,sValue,iResult,iTestedBy,sRemarks,isnull(dLineWiseSampleQty,0) dLineWiseSampleQty,isnull(sPieceNo,'') sPieceNo from tQC_TestingBody{0}
                        Inner join tQC_TestingHeader{0} on tQC_TestingBody{0}.iTestHeaderId=tQC_TestingHeader{0}.iTestHeaderId  where tQC_TestingHeader{0}.iTestHeaderId={1}", GetSuffix(iCompanyId), lstHeaders[index].TestHeaderId);
                        DbCommand orDbSecond = orHandle.GetSqlStringCommand(strQuery);
                        orDbSecond.CommandTimeout = 0;
                        orDataReader = orHandle.ExecuteReader(orDbSecond);
                        QcSampleCheckBody sampleBody = null;
                        while (orDataReader.Read())
                        {
                            sampleBody = new QcSampleCheckBody();
                            sampleBody.TestBodyId = Convert.ToInt32(orDataReader["iTestBodyId"]);
                            sampleBody.TestHeaderId = Convert.ToInt32(orDataReader["iTestHeaderId"]);
                            sampleBody.TestDefBodyId = Convert.ToInt32(orDataReader["iTestDefBodyId"]);
                            sampleBody.ParameterId = Convert.ToInt32(orDataReader["iParameterId"]);
                            sampleBody.TestDefHeaderId = Convert.ToInt32(orDataReader["iTestDefHeaderId"]);
                            sampleBody.dLineWiseSampleQty = Convert.ToDecimal(orDataReader["dLineWiseSampleQty"]);
                            sampleBody.sPieceNo = Convert.ToString(orDataReader["sPieceNo"]);
                            #region GetQcHeaderDetails
                            // The spec lookup runs only for a positive parameter id. Otherwise,
                            // the spec fields keep the defaults of QcSampleCheckBody.
                            if (sampleBody.ParameterId > 0)
                            {
                                string strQuerySecond = string.Empty;
                                // Without the acceptance-criteria preference, the definition's
                                // sPassedFrom and sPassedTo are used as they are. With it, the
                                // product's fPassFrom or fPassTo replaces them when above 0. For
                                // example, a product fPassFrom of 5.5 is returned as the text
                                // "5.5", while 0 or a missing product row keeps the definition
                                // value.
                                if (!bAcceptanceCriteriaSetting)
                                {
                                    strQuerySecond = string.Format(@"select iTestDefBodyId,mQC_TestDefinitionHeader.iTestDefHeaderId,iParameterId,mQC_TestDefinitionBody.iResultType,Resultvalue,fMinSpec,
                                            fMaxSpec,sPassedFrom,sPassedTo,dTolerance,dSampleSize,isnull(mCore_Units.sName,'') sParameterUnits,isnull(vQC_QCParameters.sName,'') sParameterName
                                            ,isnull(mQC_TestDefinitionHeader.bConsumeDuringTest,0) bConsumeDuringTest from mQC_TestDefinitionBody
                                            Inner join mQC_TestDefinitionHeader on mQC_TestDefinitionBody.iTestDefHeaderId=mQC_TestDefinitionHeader.iTestDefHeaderId
                                            inner join vQC_QCParameters on mQC_TestDefinitionBody.iParameterID= vQC_QCParameters.iMasterId
                                            inner join mCore_Units on mCore_Units.iMasterId = vQC_QCParameters.iUnit
                                            where mQC_TestDefinitionHeader.iTestDefHeaderId={0}  and iParameterId={1}", sampleBody.TestDefHeaderId, sampleBody.ParameterId);
                                }
                                else
                                {
                                    // This product join filters on the parameter and on the
                                    // header's product.
                                    strQuerySecond = string.Format(@"select iTestDefBodyId,mQC_TestDefinitionHeader.iTestDefHeaderId,iParameterId,mQC_TestDefinitionBody.iResultType,Resultvalue,fMinSpec,
                                            fMaxSpec,case when isnull(ProductParams.fPassFrom,0)>0 then cast(  ProductParams.fPassFrom as nvarchar(100) )  else  sPassedFrom end sPassedFrom,
                                            case when ISNULL(ProductParams.fPassTo,0)>0 then cast( ProductParams.fPassTo as nvarchar(100) )  else  sPassedTo end sPassedTo,dTolerance,dSampleSize,isnull(mCore_Units.sName,'') sParameterUnits,isnull(vQC_QCParameters.sName,'') sParameterName
                                            ,isnull(mQC_TestDefinitionHeader.bConsumeDuringTest,0) bConsumeDuringTest from mQC_TestDefinitionBody
                                            Inner join mQC_TestDefinitionHeader on mQC_TestDefinitionBody.iTestDefHeaderId=mQC_TestDefinitionHeader.iTestDefHeaderId
                                            inner join vQC_QCParameters on mQC_TestDefinitionBody.iParameterID= vQC_QCParameters.iMasterId
                                            inner join mCore_Units on mCore_Units.iMasterId = vQC_QCParameters.iUnit
                                            left join (select iParameterName, fPassFrom,fPassTo from muCore_Product_QCParameterDetails_Details
                                            where iParameterName={1} and iMasterId={2}  ) ProductParams on ProductParams.iParameterName=mQC_TestDefinitionBody.iParameterID
                                            where mQC_TestDefinitionHeader.iTestDefHeaderId={0}  and iParameterId={1}", sampleBody.TestDefHeaderId, sampleBody.ParameterId, lstHeaders[index].ProductId);
                                }
                                // Each assignment overwrites the previous one, so if several
                                // definition rows match, the last one read wins. The join to
                                // mCore_Units is an inner join, so a parameter whose unit row is
                                // missing returns no row here.
                                DbCommand orDbCmd = orHandle.GetSqlStringCommand(strQuerySecond);
                                orDbCmd.CommandTimeout = 0;
                                IDataReader orDrTo = orHandle.ExecuteReader(orDbCmd);
                                while (orDrTo.Read())
                                {
                                    sampleBody.TestDefHeaderId = Convert.ToInt32(orDrTo["iTestDefHeaderId"]);
                                    sampleBody.ResultType = Convert.ToInt32(orDrTo["iResultType"]);
                                    sampleBody.MinSpec = Convert.ToDecimal(orDrTo["fMinSpec"]);
                                    sampleBody.MaxSpec = Convert.ToDecimal(orDrTo["fMaxSpec"]);
                                    sampleBody.PassedFrom = Convert.ToString(orDrTo["sPassedFrom"]);
                                    sampleBody.PassedTo = Convert.ToString(orDrTo["sPassedTo"]);
                                    sampleBody.Tolerance = Convert.ToDecimal(orDrTo["dTolerance"]);
                                    sampleBody.SampleSize = Convert.ToDecimal(orDrTo["dSampleSize"]);
                                    sampleBody.sParameterName = Convert.ToString(orDrTo["sParameterName"]);
                                    sampleBody.sParameterUnitName = Convert.ToString(orDrTo["sParameterUnits"]);
                                    sampleBody.bConsumeDuringTest = Convert.ToBoolean(orDrTo["bConsumeDuringTest"]);
                                    // Loaded inside the read loop, so the values are fetched once
                                    // for each matching definition row.
                                    if (bAcceptanceCriteriaSettingOriginalQty)
                                    {
                                        sampleBody.lstQCSampleCheckBodyValues = SampleCheckBodyValue(sampleBody.ParameterId, sampleBody.TestBodyId, iCompanyId);
                                    }
                                }
                                // The inner reader is closed before the remaining fields are read
                                // from the outer body reader.
                                orDrTo.Close();
                            }
                            #endregion
                            // These fields come from the testing body row, not the definition row.
                            // They are read after the spec lookup, which has no effect on them.
                            sampleBody.TestStatus = Convert.ToBoolean(orDataReader["bTestStatus"]);
                            sampleBody.Value = Convert.ToString(orDataReader["sValue"]);
                            // iResult is narrowed to a 16-bit integer, so a stored value outside
                            // the Int16 range throws an OverflowException.
                            sampleBody.Result = Convert.ToInt16(orDataReader["iResult"]);
                            sampleBody.TestedBy = Convert.ToInt32(orDataReader["iTestedBy"]);
                            sampleBody.Remarks = Convert.ToString(orDataReader["sRemarks"]);
                            // Uses the header's ReqBodyId, so every body row of one header gets
                            // the same requisition body extra fields.
                            sampleBody.arrReqBodyExtra = GetExtraFieldsData(11, lstHeaders[index].ReqBodyId, false, iCompanyId).ToArray();
                            sampleBody.arrSampleCheckBodyExtra = GetExtraFieldsData(12, sampleBody.TestBodyId, false, iCompanyId).ToArray();
                            lstHeaders[index].lstQcSampleCheckBody.Add(sampleBody);
                        }
                        orDataReader.Close();
                    }
                    // An empty list means no record matched. A null return means an exception
                    // occurred.
                    return lstHeaders;
                }
                catch (Exception ex)
                {
                    // Only the message is kept for the caller, and the partly built list is
                    // discarded.
                    strErrorMsg = ex.Message;
                    return null;
                }
                finally
                {
                    // Closes the connection opened by the using block if it is still open; the
                    // using block then disposes it.
                    if (orConnection.State == ConnectionState.Open)
                        orConnection.Close();
                }
            }
        }

        /// <summary>
        /// Gets the sample check body values of a parameter for a test body.
        /// </summary>
        private List<QCSampleCheckBodyValues> SampleCheckBodyValue(int parameterId, int testBodyId, int iCompanyId)
        {
            // There is no try block here, so an exception reaches the caller. From
            // GetQCSampleCheckData, it lands in that method's catch block and turns the whole
            // result into null.
            DbCommand orDbComm = null;
            Database orHandle = DatabaseWrapper.GetDatabase(iCompanyId);
            List<QCSampleCheckBodyValues> objQCSampleCheckBodyValues = new List<QCSampleCheckBodyValues>();
            IDataReader orDataReader = null;
            string strSqlCommand = "";
            // The suffix is passed as {0} and applied to the table names. Rows are
            // selected by parameter and by testing body id.
            strSqlCommand = string.Format(@"select iParameterId, iQCSampleCheckBodyId,iQCTestDefBodyId,a.sValue,a.iResult from tQC_SampleCheckBodyValue{0} a
            inner join tQC_TestingBody{0} b on a.iQCSampleCheckBodyId=b.iTestBodyId
            where iParameterId ={1} and iQCSampleCheckBodyId={2}",FConvert.GetSuffix(iCompanyId),parameterId, testBodyId);
            orDbComm = orHandle.GetSqlStringCommand(strSqlCommand);
            orDataReader = orHandle.ExecuteReader(orDbComm);
            // No timeout is set on this command. An empty list is returned when the parameter has
            // no stored values for that body.
            while (orDataReader.Read())
            {
                QCSampleCheckBodyValues objQCSampleCBoSampleCheckBodyValue = new QCSampleCheckBodyValues();
                objQCSampleCBoSampleCheckBodyValue.iParameterId= Convert.ToInt32(orDataReader["iParameterId"]);
                objQCSampleCBoSampleCheckBodyValue.iQCSampleCheckBodyId = Convert.ToInt32(orDataReader["iQCSampleCheckBodyId"]);
                objQCSampleCBoSampleCheckBodyValue.iQCTestDefBodyId = Convert.ToInt32(orDataReader["iQCTestDefBodyId"]);
                objQCSampleCBoSampleCheckBodyValue.sValue = Convert.ToString(orDataReader["sValue"]);
                objQCSampleCBoSampleCheckBodyValue.iResult = Convert.ToInt32(orDataReader["iResult"]);
                objQCSampleCheckBodyValues.Add(objQCSampleCBoSampleCheckBodyValue);
            }
            orDataReader.Close();
            return objQCSampleCheckBodyValues;
        }

        /// <summary>
        /// iItemId selects the product whose pass limits can replace the definition limits, and
        /// together with dQuantityAvailable it feeds the external sample size. The defaults of 0
        /// match no product row in the override query.
        /// </summary>
        public List<QcSampleCheckBody> GetQcSampleCheckParamData(int TestDefHeaderId, int iCompanyId, int iItemId = 0, decimal dQuantityAvailable = 0)
        {
            Database orHandle;
            DbCommand orDbCommand = null;
            orHandle = DatabaseWrapper.GetDatabase(iCompanyId);
            List<QcSampleCheckBody> lstSTPBody = new List<QcSampleCheckBody>();
            try
            {
                
                IDataReader orDataReader = null;
                string strSqlComm = "";
                //Added to Accept criteria setting
                strSqlComm = string.Format(string.Format("Select iValue from cCore_PreferenceVal{0}  with (ReadUncommitted) where iCategory={1} and iFieldId={2}", FConvert.GetSuffix(iCompanyId), (int)PreferenceCategories.QC, (int)QCPreferences.AcceptCriteria), new object[0]);
                // Same acceptance-criteria preference as in GetQCSampleCheckData. A missing row
                // reads as false and selects the plain definition query.
                if (!Convert.ToBoolean(orHandle.ExecuteScalar(CommandType.Text, strSqlComm)))
                {
                    // Returns every body row of the test definition with the parameter's name.
                    // Unlike the spec lookup above, this query has no unit join, so rows are not
                    // dropped for a missing unit.
                    strSqlComm = string.Format(@"select iTestDefBodyId,mQC_TestDefinitionHeader.iTestDefHeaderId,iParameterId,mQC_TestDefinitionBody.iResultType,Resultvalue,fMinSpec,
                                            fMaxSpec,sPassedFrom,sPassedTo,dTolerance,dSampleSize,isnull(mQC_TestDefinitionHeader.bConsumeDuringTest,0) bConsumeDuringTest,sName,isnull(mQC_TestDefinitionHeader.iSampleSizeType,0)  iSampleSizeType  from mQC_TestDefinitionBody
                                            Inner join mQC_TestDefinitionHeader on mQC_TestDefinitionBody.iTestDefHeaderId=mQC_TestDefinitionHeader.iTestDefHeaderId
                                            inner join vQC_QCParameters on mQC_TestDefinitionBody.iParameterID= vQC_QCParameters.iMasterId
                                            where mQC_TestDefinitionHeader.iTestDefHeaderId={0}", TestDefHeaderId);
                }
                else
                {
                    
                    // The product subquery is filtered by item only and is matched to each
                    // definition row by parameter. A positive product fPassFrom or fPassTo is
                    // returned as text in place of the definition value.
                    strSqlComm = string.Format(@"select iTestDefBodyId,mQC_TestDefinitionHeader.iTestDefHeaderId,iParameterId,mQC_TestDefinitionBody.iResultType,Resultvalue,fMinSpec,
                                            fMaxSpec,case when isnull( ProductParams.fPassFrom,0)>0 then cast(ProductParams.fPassFrom as nvarchar(100)) else  mQC_TestDefinitionBody.sPassedFrom end sPassedFrom,
                                            case when isnull( ProductParams.fPassTo,0)>0 then cast(ProductParams.fPassTo as nvarchar(100)) else  sPassedTo end sPassedTo,dTolerance,dSampleSize,isnull(mQC_TestDefinitionHeader.bConsumeDuringTest,0) bConsumeDuringTest,sName,isnull(mQC_TestDefinitionHeader.iSampleSizeType,0)  iSampleSizeType  from mQC_TestDefinitionBody
                                            Inner join mQC_TestDefinitionHeader on mQC_TestDefinitionBody.iTestDefHeaderId=mQC_TestDefinitionHeader.iTestDefHeaderId
                                            inner join vQC_QCParameters on mQC_TestDefinitionBody.iParameterID= vQC_QCParameters.iMasterId
                                            left join (select iParameterName, fPassFrom,fPassTo from muCore_Product_QCParameterDetails_Details
                                            where iMasterId={1}  ) ProductParams on ProductParams.iParameterName=mQC_TestDefinitionBody.iParameterID
                                            where mQC_TestDefinitionHeader.iTestDefHeaderId={0}", TestDefHeaderId, iItemId);
                }
                // No CommandTimeout is set here, so the provider's default applies.
                orDbCommand = orHandle.GetSqlStringCommand(strSqlComm);
                orDataReader = orHandle.ExecuteReader(orDbCommand);
                while (orDataReader.Read())
                {
                    QcSampleCheckBody objQcSampleCheckBody = new QcSampleCheckBody();
                    objQcSampleCheckBody.TestDefBodyId = Convert.ToInt32(orDataReader["iTestDefBodyId"]);
                    objQcSampleCheckBody.TestDefHeaderId = Convert.ToInt32(orDataReader["iTestDefHeaderId"]);
                    objQcSampleCheckBody.ParameterId = Convert.ToInt32(orDataReader["iParameterId"]);
                    objQcSampleCheckBody.ResultType = Convert.ToInt32(orDataReader["iResultType"]);
                    objQcSampleCheckBody.MinSpec = Convert.ToDecimal(orDataReader["fMinSpec"]);
                    objQcSampleCheckBody.MaxSpec = Convert.ToDecimal(orDataReader["fMaxSpec"]);
                    objQcSampleCheckBody.PassedFrom = Convert.ToString(orDataReader["sPassedFrom"]);
                    objQcSampleCheckBody.PassedTo = Convert.ToString(orDataReader["sPassedTo"]);
                    objQcSampleCheckBody.Tolerance = Convert.ToDecimal(orDataReader["dTolerance"]);
                    objQcSampleCheckBody.SampleSize = Convert.ToDecimal(orDataReader["dSampleSize"]);
                    objQcSampleCheckBody.bConsumeDuringTest = Convert.ToBoolean(orDataReader["bConsumeDuringTest"]);
                    objQcSampleCheckBody.sParameterName = Convert.ToString(orDataReader["sName"]);
                    // In both queries iSampleSizeType is wrapped in isnull,
                    // so a null value reads as 0.
                    objQcSampleCheckBody.iSampleSizeType = Convert.ToInt32(orDataReader["iSampleSizeType"]);

                    // Only sample size type 2 gets dExternalSampleSize from
                    // GetSampleSizeQuantityFromExternalMethod, with the item, the available
                    // quantity and 0. Other types leave dExternalSampleSize at its default.
                    if (objQcSampleCheckBody.iSampleSizeType == 2)
                        objQcSampleCheckBody.dExternalSampleSize = GetSampleSizeQuantityFromExternalMethod(iItemId, dQuantityAvailable, 0);

                    lstSTPBody.Add(objQcSampleCheckBody);
                }
                orDataReader.Close();
                // The list can be empty when the definition id has no body rows.
                return lstSTPBody;
            }
            catch (Exception ex)
            {
                // The exception is discarded and no message is passed back, so a caller sees only
                // null.
                return null;
            }

        }




    }

}
