/*
 * Reads quality-control data from the database selected by a company id. GetCalType keeps the
 * company's calendar type in static fields and queries again only when nothing is cached or the
 * company id differs from the cached one. The two next-number methods choose a table and key
 * columns, pass them to GetNextOrderNo to build the SQL text, run it, and return the scalar as a
 * string, or null on any exception. GetTestDefinitionDtls builds a navigation or paging query for
 * test-definition headers. For each header it loads extra fields, PRT tools and optional tag-wise
 * rows, and after closing the header reader it runs one body query per header.
 */
#region System Name Space
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;
#endregion
#region Other Name Space
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.QC.DataStructs;
using Focus.TranSettings.BL;
#endregion
namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {
        #region Calendar
        /// <summary>
        /// Cached calendar type, shared by every caller because it is static; GetCalType treats
        /// CalendarType.None as "not loaded yet".
        /// </summary>
        public static CalendarType m_objCalType;
        /// <summary>
        /// Company id that m_objCalType was loaded for; GetCalType compares it to decide whether
        /// the cache can be reused.
        /// </summary>
        private static int m_iCalTypeCompanyId;
        public static CalendarType GetCalType(int iCompanyId)
        {
            // Reload when nothing is cached or the company changed; for example, a call for
            // company 5 after company 3 queries again, and a second call for 5 returns the cached
            // value.
            if (m_objCalType == CalendarType.None || m_iCalTypeCompanyId != iCompanyId)
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                // A NULL calendar type is read as 1; with no where clause ExecuteScalar returns
                // the first column of the first row returned, and an empty table yields null,
                // which Convert.ToByte turns into 0.
                string strSql = @"select ISNULL(iCalendarType, 1) from mCore_Company";
                // The value goes through byte, so a stored number outside 0 to 255 raises an
                // OverflowException here.
                m_objCalType = (CalendarType)Convert.ToByte(objDb.ExecuteScalar(CommandType.Text, strSql));
                // Stored after the type so that the next call for the same company skips the
                // query.
                m_iCalTypeCompanyId = iCompanyId;
            }
            return m_objCalType;
        }
        #endregion
        #region Others
        /// <summary>
        /// Returns the next document number for the QC screen given, as produced by the SQL from
        /// GetNextOrderNo, or null when anything throws.
        /// </summary>
        public string GetNextOrderForQC(string strVoucherNo, QCScreen ScreenId, int iCompanyId)
        {
            Database objDb = null;
            DbCommand objCommand = null;
            objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string strTableName = string.Empty;
            string strColumns = string.Empty;
            try
            {
                // Transaction tables get the company-specific suffix from FConvert.GetSuffix; the
                // test-definition master table does not. A ScreenId with no case leaves both
                // strings empty, and they are still passed to GetNextOrderNo.
                switch (ScreenId)
                {
                    case QCScreen.TestDefinition:
                        strTableName = "mQC_TestDefinitionHeader";
                        strColumns = "iTestDefHeaderId, sDocNo";
                        break;
                    case QCScreen.QualityReqNote:
                        // The ReadUnCommitted hint is appended to the table name, so it ends up in
                        // whatever statement GetNextOrderNo builds around that name, and rows not
                        // yet committed are read too.
                        strTableName = "tQC_RequisitionHeader" + FConvert.GetSuffix(iCompanyId) + " with(ReadUnCommitted)";
                        strColumns = "iReqHeaderId, sRequisitionNo";
                        break;
                    case QCScreen.Testing:
                        strTableName = "tQC_TestingHeader" + FConvert.GetSuffix(iCompanyId);
                        strColumns = "iTestHeaderId,sDocNo";
                        break;
                    case QCScreen.ModifyResult:
                        strTableName = "tQC_ModifyResult" + FConvert.GetSuffix(iCompanyId);
                        strColumns = "id,sDocNo";
                        break;
                    case QCScreen.TotalReport:
                        strTableName = "tQC_TotalTestHeader" + FConvert.GetSuffix(iCompanyId);
                        strColumns = "iTotalTestHeaderId,sDocNo";
                        break;


                }
                // The returned text is run as-is as a SQL command, so it must be a complete
                // statement that yields a single value.
                string strGetMaxNumber = GetNextOrderNo(strTableName, strVoucherNo, strColumns);
                objCommand = objDb.GetSqlStringCommand(strGetMaxNumber);
                // A timeout of 0 lets the command run with no time limit.
                objCommand.CommandTimeout = 0;
                // Convert.ToString returns an empty string for null or DBNull, so a query
                // returning no value gives "" rather than null.
                return Convert.ToString(objDb.ExecuteScalar(objCommand));
            }
            catch (Exception ex)
            {
                // Every exception is swallowed; callers can tell a failure only by the null
                // return, as opposed to "" for an empty result.
                return null;
            }

        }
        /// <summary>
        /// Same lookup as the TestDefinition branch of GetNextOrderForQC, but an empty voucher
        /// number is replaced first.
        /// </summary>
        public string GetMaxNoForQCTestDef(string strVoucherNo, int iCompanyId)
        {
            Database objDb = null;
            DbCommand objCommand = null;
            objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                // Only an exact empty string becomes "1"; a null voucher number is passed on
                // unchanged.
                if (strVoucherNo == string.Empty)
                {
                    strVoucherNo = "1";
                }
                string strGetMaxNumber = GetNextOrderNo("mQC_TestDefinitionHeader", strVoucherNo, "iTestDefHeaderId, sDocNo");
                objCommand = objDb.GetSqlStringCommand(strGetMaxNumber);
                objCommand.CommandTimeout = 0;
                return Convert.ToString(objDb.ExecuteScalar(objCommand));
            }
            catch (Exception ex)
            {
                return null;
            }

        }
        #endregion


        #region Test Defination

        /// <summary>
        /// This Methode Get TestDefinition Details, based on different condition
        /// </summary>
        /// <param name="iTestDefId">the test definition id for next | previous purpose</param>
        /// <param name="strDocNo">the document number</param>
        /// <param name="strErrorMsg">the error message if something goes wrong</param>
        /// <param name="eOrder">the record look to get next or previous</param>
        /// <param name="PageId">the page no</param>
        /// <param name="iTotalRecords">total record to check</param>
        /// <returns>list of TestDefinition </returns>
        public List<TestDefinitionHeader> GetTestDefinitionDtls(int iTestDefId, string strDocNo, ref string strErrorMsg, RecordOrder eOrder, int PageId, ref int iTotalRecords, int iCompanyId)
        {
            // Returns the matching headers with their body rows filled in, or null with
            // strErrorMsg set; iTotalRecords is the page size on input and may be overwritten with
            // the total row count.
            Database objDb = null;
            IDataReader objDataReader = null;
            objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            List<TestDefinitionHeader> lstTestDefinitionList = new List<TestDefinitionHeader>();
            using (DbConnection objCon = objDb.CreateConnection())
            {
                DbCommand objCommand;
                TestDefinitionHeader objTestHeaderData = null;
                try
                {
                    string strSql = string.Empty;
                    int DecPoint = 2;
                    StringBuilder objbuilder = new StringBuilder();
                    // Next and First fetch a single row; every other order wraps the select in a
                    // CTE that numbers rows by id, descending, for paging or an exact document
                    // match.
                    if (eOrder == RecordOrder.Next || eOrder == RecordOrder.First)
                    {
                        objbuilder.Append("select top 1");
                    }
                    else
                    {
                        // The CTE gives sequence 1 to the highest iTestDefHeaderId, so page
                        // windows run from newest to oldest.
                        objbuilder.Append(" ;with temp as (select ROW_NUMBER() over(order by mQC_TestDefinitionHeader.iTestDefHeaderId desc)sequence, ");
                    }
                    objbuilder.Append(@" mQC_TestDefinitionHeader.iTestDefHeaderId,sDocNo,iDate,
                    dbo.IntToDate(iDate) TestDate, sTestName, bTestType, bIgnoreDocType, iDocType, iFailedWarehouse, cast(dSampleSize as decimal(18," + DecPoint + @"))dSampleSize,
			        isnull(iPassedWarehouse,0) iPassedWarehouse,isnull(iAllottedTo,0) iAllottedTo,isnull(iTestDurationType,0) iTestDurationType 
                    ,isnull(iTestDuration,0) iTestDuration,isnull(bReTestApplicable,0) bReTestApplicable,isnull(iSampleSizeType,0) iSampleSizeType,isnull(iSeriesTag,0) iSeriesTag,isnull(iRoundType,0) iRoundType,
			        isnull(bConsumeDuringTest,0) bConsumeDuringTest,isnull(bReUseSampleInTests,0) bReUseSampleInTests,isnull(bAllowUserToCheckAllSampleQuantity,0) bAllowUserToCheckAllSampleQuantity,
					isnull(bQCTagWiseDetails,0) bQCTagWiseDetails,ISNULL(iAuthStatus,0) iAuthStatus from mQC_TestDefinitionHeader ");

                    if (eOrder != RecordOrder.Next && eOrder != RecordOrder.First)
                    {
                        objbuilder.Append(@" ) select  * from temp  where ");
                    }
                    // strDocNo.ToString() throws on a null document number for these orders; the
                    // catch below then returns null with the message.
                    if (eOrder != RecordOrder.Next && eOrder != RecordOrder.First && strDocNo.ToString() == "")
                    {
                        // Page window with a zero-based PageId; for PageId 2 and iTotalRecords 10
                        // this keeps sequences 21 through 30.
                        objbuilder.Append(@" sequence>(" + PageId + "*" + iTotalRecords + ") and sequence<=(" + PageId + ")*" + iTotalRecords + "+" + iTotalRecords);
                        // Second statement in the batch; its count comes back as a second result
                        // set that is read after the header rows.
                        objbuilder.Append(@" order by temp.iTestDefHeaderId desc; select count(*) iCount from  mQC_TestDefinitionHeader ");
                    }
                    else if (eOrder == RecordOrder.Next)
                    {
                        objbuilder.Append(Environment.NewLine);
                        objbuilder.Append(" where ");
                        // Next excludes the current document and, when an id is given, takes the
                        // highest id below it, stepping towards older records; with id 0 it
                        // returns the newest record other than strDocNo.
                        objbuilder.Append(" sDocNo <>@sDocNo");
                        if (iTestDefId != 0)
                        {
                            objbuilder.Append(" and mQC_TestDefinitionHeader.iTestDefHeaderId<" + iTestDefId + " ");
                        }
                        objbuilder.Append(" order by mQC_TestDefinitionHeader.iTestDefHeaderId desc");
                    }
                    else if (eOrder == RecordOrder.First)
                    {
                        objbuilder.Append(Environment.NewLine);
                        objbuilder.Append(" where ");
                        if (iTestDefId != 0)
                        {
                            // First with a nonzero id takes the smallest id above it (ascending
                            // order), stepping the opposite way to Next; the id is written as a
                            // quoted literal that SQL Server compares against the integer column.
                            objbuilder.Append(" mQC_TestDefinitionHeader.iTestDefHeaderId >'" + iTestDefId + "' order by mQC_TestDefinitionHeader.iTestDefHeaderId asc");
                        }
                        else
                        {
                            // With id 0, First returns the record whose document number matches
                            // exactly.
                            objbuilder.Append(" sDocNo =@sDocNo");
                        }
                    }
                    else if (strDocNo != string.Empty)
                    {
                        // Other orders with a document number filter the numbered CTE down to that
                        // document.
                        objbuilder.Append(" sDocNo = @sDocNo ");
                    }
                    else
                    {
                        objbuilder.Append(" order by mQC_TestDefinitionHeader.iTestDefHeaderId desc");

                    }
                    objCommand = objDb.GetSqlStringCommand(objbuilder.ToString());
                    // The parameter is always added, even for query shapes that do not reference
                    // it; null is sent as an empty string.
                    objDb.AddInParameter(objCommand, "@sDocNo", DbType.String, strDocNo ?? string.Empty);
                    objCommand.CommandTimeout = 0;
                    objDataReader = objDb.ExecuteReader(objCommand);

                    // For each header row, the extra-field, PRT-tool and tag-wise lookups run
                    // their own queries while this reader is still being read.
                    while (objDataReader.Read())
                    {
                        objTestHeaderData = new TestDefinitionHeader();
                        objTestHeaderData.TestDefHeaderId = Convert.ToInt32(objDataReader["iTestDefHeaderId"]);
                        objTestHeaderData.DocNo = Convert.ToString(objDataReader["sDocNo"]);
                        objTestHeaderData.Date = Convert.ToInt32(objDataReader["iDate"]);
                        // The date string follows the current thread culture's short date format.
                        objTestHeaderData.TestDate = Convert.ToDateTime(objDataReader["TestDate"]).ToShortDateString();
                        objTestHeaderData.TestName = Convert.ToString(objDataReader["sTestName"]);
                        objTestHeaderData.TestType = Convert.ToInt16(objDataReader["bTestType"]);
                        // Any test type other than SampleCheck is labelled "Total Check".
                        objTestHeaderData.TestTypeName = objTestHeaderData.TestType == (short)TestingType.SampleCheck ? "Sample Check" : "Total Check";
                        objTestHeaderData.IgnoreDocType = Convert.ToInt16(objDataReader["bIgnoreDocType"]);
                        objTestHeaderData.DocType = Convert.ToInt32(objDataReader["iDocType"]);
                        objTestHeaderData.FailedWarehouse = Convert.ToInt32(objDataReader["iFailedWarehouse"]);
                        objTestHeaderData.SampleSize = Convert.ToDecimal(objDataReader["dSampleSize"]);
                        objTestHeaderData.PassedWarehouse = Convert.ToInt32(objDataReader["iPassedWarehouse"]);
                        objTestHeaderData.AllottedTo = Convert.ToInt32(objDataReader["iAllottedTo"]);
                        objTestHeaderData.TestDuration = Convert.ToInt32(objDataReader["iTestDuration"]);
                        objTestHeaderData.TestDurationType = Convert.ToInt16(objDataReader["iTestDurationType"]);
                        objTestHeaderData.bReTestApplicable = Convert.ToBoolean(objDataReader["bReTestApplicable"]);
                        objTestHeaderData.iSampleSizeType = Convert.ToInt32(objDataReader["iSampleSizeType"]);
                        objTestHeaderData.iSeriesTag = Convert.ToInt32(objDataReader["iSeriesTag"]);
                        objTestHeaderData.iRoundType = Convert.ToInt32(objDataReader["iRoundType"]);
                        objTestHeaderData.bConsumeDuringTest = Convert.ToBoolean(objDataReader["bConsumeDuringTest"]);
                        objTestHeaderData.bReUseSampleInTests = Convert.ToBoolean(objDataReader["bReUseSampleInTests"]);
                        objTestHeaderData.bAllowUserToCheckAllSampleQuantity = Convert.ToBoolean(objDataReader["bAllowUserToCheckAllSampleQuantity"]);
                        objTestHeaderData.bQCTagWiseDetails = Convert.ToBoolean(objDataReader["bQCTagWiseDetails"]);
                        objTestHeaderData.arrHeaderExtra = GetExtraFieldsData((short)ScreenType.TestDefination, objTestHeaderData.TestDefHeaderId, true, iCompanyId).ToArray();
                        objTestHeaderData.lstPRTDetails = GetTestPRTToolsData(objTestHeaderData.TestDefHeaderId, iCompanyId);
                        // Tag-wise rows are loaded only when the header flag is set; otherwise the
                        // field keeps its default.
                        if (objTestHeaderData.bQCTagWiseDetails)
                        {
                            objTestHeaderData.arrQCTestDefHeaderTagwiseDetails = GetQCTestDefHeaderTagwiseDetails(objTestHeaderData.TestDefHeaderId, iCompanyId);
                        }
                        objTestHeaderData.iAuthStatus = Convert.ToInt32(objDataReader["iAuthStatus"]);
                        lstTestDefinitionList.Add(objTestHeaderData);
                    }
                    // Only the paging query returns a second result set, so only then is
                    // iTotalRecords replaced by the table count; for other orders the caller's
                    // value is left as it was.
                    if (objDataReader.NextResult())
                    {
                        while (objDataReader.Read())
                        {
                            iTotalRecords = Convert.ToInt32(objDataReader["iCount"]);
                        }
                    }
                    // The header reader is closed before the per-header body queries reuse the
                    // variable.
                    objDataReader.Close();

                    // One body query per header, plus one extra-field query per body row; a page
                    // of 10 headers with 5 body rows each runs 10 body queries and 50 extra-field
                    // lookups.
                    for (int i = 0; i < lstTestDefinitionList.Count; i++)
                    {
                        lstTestDefinitionList[i].lstBobyDetails = new List<TestDefinitionBody>();
                        // {0} is the header id and {1} is DecPoint, so the min, max and tolerance
                        // values come back rounded to 2 decimal places.
                        strSql = string.Format(@"select mQC_TestDefinitionBody.iTestDefBodyId,iParameterId,iResultType,cast(dMinSpec as decimal(18,{1}))dMinSpec,cast(dMaxSpec as decimal(18,{1}))dMaxSpec,
                                                           sPassedFrom,sPassedTo,sGradeCFrom,sGradeCTo,sGradeBFrom,sGradeBTo,sGradeAFrom,sGradeATo
                                                          ,cast(dTolerance as decimal(18,{1}))dTolerance from mQC_TestDefinitionBody where iTestDefHeaderId={0}", lstTestDefinitionList[i].TestDefHeaderId, DecPoint);

                        objCommand = objDb.GetSqlStringCommand(strSql);
                        objCommand.CommandTimeout = 0;
                        objDataReader = objDb.ExecuteReader(objCommand);
                        while (objDataReader.Read())
                        {
                            TestDefinitionBody objTestBody = new TestDefinitionBody();
                            objTestBody.TestDefBodyId = Convert.ToInt32(objDataReader["iTestDefBodyId"]);
                            objTestBody.ParameterId = Convert.ToInt32(objDataReader["iParameterId"]);
                            objTestBody.ResultType = Convert.ToInt32(objDataReader["iResultType"]);
                            objTestBody.MinSpec = Convert.ToDecimal(objDataReader["dMinSpec"]);
                            objTestBody.MaxSpec = Convert.ToDecimal(objDataReader["dMaxSpec"]);
                            objTestBody.PassedFrom = Convert.ToString(objDataReader["sPassedFrom"]);
                            objTestBody.PassedTo = Convert.ToString(objDataReader["sPassedTo"]);
                            objTestBody.GradeCFrom = Convert.ToString(objDataReader["sGradeCFrom"]);
                            objTestBody.GradeCTo = Convert.ToString(objDataReader["sGradeCTo"]);
                            objTestBody.GradeBFrom = Convert.ToString(objDataReader["sGradeBFrom"]);
                            objTestBody.GradeBTo = Convert.ToString(objDataReader["sGradeBTo"]);
                            objTestBody.GradeAFrom = Convert.ToString(objDataReader["sGradeAFrom"]);
                            objTestBody.GradeATo = Convert.ToString(objDataReader["sGradeATo"]);
                            objTestBody.Tolerance = Convert.ToDecimal(objDataReader["dTolerance"]);
                            objTestBody.arrBodyExtra = GetExtraFieldsData((short)ScreenType.TestDefination, objTestBody.TestDefBodyId, false, iCompanyId).ToArray();
                            lstTestDefinitionList[i].lstBobyDetails.Add(objTestBody);
                        }
                        objDataReader.Close();

                    }
                    return lstTestDefinitionList;
                }
                catch (Exception ex)
                {
                    // Any failure, including one in a nested lookup, discards the rows gathered so
                    // far and reports only the message.
                    strErrorMsg = ex.Message;
                    return null;
                }
                finally
                {
                    // The using block disposes the connection in any case; this check closes it
                    // first when it is open.
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }
        }


        /// <summary>
        /// Loads the tag-wise rows for one test-definition header and returns an empty array when
        /// there are none. With no catch here, a failure propagates to the caller's catch in
        /// GetTestDefinitionDtls.
        /// </summary>
        private QCTestDefHeaderTagwiseDetails[] GetQCTestDefHeaderTagwiseDetails(int testDefHeaderId, int iCompanyId)
        {
            System.Data.IDataReader objIDataReader = null;
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand objCommand;
            List<QCTestDefHeaderTagwiseDetails> lstQCTestDefHeaderTagwiseDetails = new List<QCTestDefHeaderTagwiseDetails>();
            string strSql = string.Format(@"Select iTagWiseDetailId , iTestDefHeaderId , iAllottedTo , iTagValue , iFailedWareHouse , iPassedWareHouse   from mQC_TestDefHeaderTagwiseDetails
                                                      where iTestDefHeaderId={0}", testDefHeaderId);

            objCommand = objDb.GetSqlStringCommand(strSql);
            objCommand.CommandTimeout = 0;
            objIDataReader = objDb.ExecuteReader(objCommand);
            while (objIDataReader.Read())
            {
                QCTestDefHeaderTagwiseDetails objQCTestDefHeaderTagwiseDetails = new QCTestDefHeaderTagwiseDetails();
                objQCTestDefHeaderTagwiseDetails.iTagWiseDetailId = Convert.ToInt32(objIDataReader["iTagWiseDetailId"]);
                objQCTestDefHeaderTagwiseDetails.iTestDefHeaderId = Convert.ToInt32(objIDataReader["iTestDefHeaderId"]);
                objQCTestDefHeaderTagwiseDetails.iAllottedTo = Convert.ToInt32(objIDataReader["iAllottedTo"]);
                objQCTestDefHeaderTagwiseDetails.iTagValue = Convert.ToInt32(objIDataReader["iTagValue"]);
                objQCTestDefHeaderTagwiseDetails.iFailedWareHouse = Convert.ToInt32(objIDataReader["iFailedWareHouse"]);
                objQCTestDefHeaderTagwiseDetails.iPassedWareHouse = Convert.ToInt32(objIDataReader["iPassedWareHouse"]);
          
                lstQCTestDefHeaderTagwiseDetails.Add(objQCTestDefHeaderTagwiseDetails);
            }
            // Closed only after all rows are read; the array is built from the list after the
            // reader is done.
            objIDataReader.Close();
            return lstQCTestDefHeaderTagwiseDetails.ToArray();
        }
        #endregion
    }
}
