/*
 * Reads authorization settings and single-record details for quality-control and production
 * screens from the company database. Each method gets a company-specific Database from
 * DatabaseWrapper.GetDatabase(iCompanyId, -1, false), builds SQL text with string.Format from
 * integer ids, and maps the returned columns onto a data object. The methods share no state and
 * need no call order; each call opens its own database access. Failures do not propagate: the
 * remark and record readers put the exception message into the ref strErrorMsg and return null,
 * and DisableSave returns -1.
 */
using System;
using System.Linq;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Focus.QC.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.DatabaseFactory;




namespace Focus.QC.BL
{
    public partial class QCSettings
    {
        #region Authorization Remarks Settings

        /// <summary>
        /// Returns the four remark flags (ask on approval, ask on rejection, and whether each
        /// remark is mandatory) from the first authorization-detail row linked to a screen type and
        /// document. A value of 0 for iScreenTypeId or DocId matches any screen type or document.
        /// When nothing matches, the object created at the start is returned with its default
        /// values. On any exception the message goes to strErrorMsg and null is returned, so
        /// callers must check for null before reading the flags.
        /// </summary>
        public QCAuthRemarksSetting GetAuthDefRemarksSetting(int DocId, Int32 iScreenTypeId, Int32 iCompanyId, ref string strErrorMsg, ProductionScreen objProductionScreen = ProductionScreen.None)
        {
            try
            {
                DbConnection oDBConnection = null;
                QCAuthRemarksSetting AuthRemarksObj = new QCAuthRemarksSetting();

                // Each call gets its own Database for the company; the connection opened below is
                // separate from any other call's.
                Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                oDBConnection = db.CreateConnection();
                oDBConnection.Open();

                dynamic chkQuery = string.Empty;
                // None selects the quality-control authorization tables; any other
                // ProductionScreen value selects the production tables.
                if (objProductionScreen == ProductionScreen.None)
                {
                    // {0} is the screen type id and {1} the document id. Each CASE turns a 0 into
                    // a comparison of the column with itself, which drops that filter. For
                    // example, iScreenTypeId=3 and DocId=0 match the first authorization row for
                    // screen type 3 on any document. The join to the auth-user table keeps only
                    // authorizations that have at least one user row.
                    chkQuery = string.Format(@"  select top 1 bAskRemarksonapproval,bAskremarksonRejection,bApprovalRemarksMandatory,bRejectionRemarksMandatory
                                            from mCore_AuthorizationDetails_0 
                                            join tCore_QualityControlAuth on tCore_QualityControlAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                            inner join tCore_QualityControlAuthUser  With (ReadUncommitted) on tCore_QualityControlAuth.iAuthId=tCore_QualityControlAuthUser.iAuthId
                                            where iQualityControlScreenTypeId= case when {0} = 0 then iQualityControlScreenTypeId else {0} end 
                                            and iDocumentId= case when {1} = 0 then iDocumentId else {1} end  ", iScreenTypeId, DocId);
                }
                else
                {
                    // Same shape against the production authorization tables. The
                    // objProductionScreen value only chooses this branch; the screen type actually
                    // filtered on is still iScreenTypeId.
                    chkQuery = string.Format(@"select top 1 bAskRemarksonapproval,bAskremarksonRejection,bApprovalRemarksMandatory,bRejectionRemarksMandatory
                                            from mCore_AuthorizationDetails_0 
                                            join tCore_ProductionAuth on tCore_ProductionAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                            inner join tCore_productionAuthUser  With (ReadUncommitted) on tCore_ProductionAuth.iAuthId=tCore_productionAuthUser.iAuthId
                                            where iProductionScreenTypeId= case when {0} = 0 then iProductionScreenTypeId else {0} end 
                                            and iDocumentId= case when {1} = 0 then iDocumentId else {1} end  ", iScreenTypeId, DocId);
                }
                IDataReader reader = db.ExecuteReader(CommandType.Text, chkQuery);
                // Because of top 1, this loop runs at most once, so the object holds either the
                // single row's flags or its constructed defaults.
                while (reader.Read())
                {
                    AuthRemarksObj = new QCAuthRemarksSetting();
                    // The bit columns are converted with Convert.ToBoolean; a NULL in any of them
                    // throws, which the catch turns into a null result.
                    AuthRemarksObj.AskRemarksOnApproval = Convert.ToBoolean(reader["bAskRemarksonapproval"]);
                    AuthRemarksObj.ApprovalMandatory = Convert.ToBoolean(reader["bApprovalRemarksMandatory"]);
                    AuthRemarksObj.AskRemarksOnRejection = Convert.ToBoolean(reader["bAskremarksonRejection"]);
                    AuthRemarksObj.RejectionMandatory = Convert.ToBoolean(reader["bRejectionRemarksMandatory"]);
                }
                reader.Close();
                oDBConnection.Close();

                return AuthRemarksObj;
            }
            catch (Exception exp)
            {
                // A null return together with strErrorMsg is the only failure signal; there is no
                // separate error code.
                strErrorMsg = exp.Message;
                return null;
            }
        }
        #endregion
        #region Disable Save Button
        /// <summary>
        /// Returns the count of joined rows in which the screen's header record for iDocumentId has
        /// iAuthStatus=1 and an authorization row exists for the same document and screen type. The
        /// result is 0 when the record is not in that state. It can exceed 1 when several
        /// authorization rows join; for example, one header with two matching auth rows returns 2.
        /// Any failure returns -1.
        /// </summary>
        public int DisableSave(Int32 iDocumentId, QCScreen QCScreenType, Int32 iCompanyId, ProductionScreen ProductionScreenType = ProductionScreen.None)
        {
            try
            {
                // The outer try covers GetDatabase, CreateConnection and Open, so a failure there
                // also becomes -1.
                Database oDatabase = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                using (DbConnection connection = oDatabase.CreateConnection())
                {
                    connection.Open();
                    dynamic chkQuery = "";
                    try
                    {
                        // QCScreenType is consulted only when no production screen is given. When
                        // a production screen is given, QCScreenType is ignored.
                        if (ProductionScreenType == ProductionScreen.None)
                        {
                            switch (QCScreenType)
                            {
                                case QCScreen.TestDefinition:
                                    // In each QC case, the header table's id column is matched to
                                    // iDocumentId. The auth table is joined on the same id, and
                                    // the enum's integer value is compared with
                                    // iQualityControlScreenTypeId. The enum numbering must
                                    // therefore match the stored screen type ids.
                                    chkQuery = string.Format(@" select count(*) from mQC_TestDefinitionHeader QCTable
                                join tCore_QualityControlAuth Auth  on Auth.iDocumentId=QCTable.iTestDefHeaderId
                                where QCTable.iTestDefHeaderId={1} and QCTable.iAuthStatus=1 and iQualityControlScreenTypeId={2}  ", FConvert.GetYearId(iCompanyId), iDocumentId, (int)QCScreenType);
                                    break;
                                case QCScreen.Requisition:
                                    chkQuery = string.Format(@"  select count(*) from tQC_RequisitionHeader_0 QCTable
                                join tCore_QualityControlAuth Auth  on Auth.iDocumentId=QCTable.iReqHeaderId
                                where QCTable.iReqHeaderId={1} and QCTable.iAuthStatus=1 and iQualityControlScreenTypeId={2}  ", FConvert.GetYearId(iCompanyId), iDocumentId, (int)QCScreenType);
                                    break;
                                case QCScreen.TestDetermination:
                                    chkQuery = string.Format(@" select count(*) from tQC_TestingHeader_0 QCTable
                                join tCore_QualityControlAuth Auth  on Auth.iDocumentId=QCTable.iTestHeaderId
                                where QCTable.iTestHeaderId={1} and QCTable.iAuthStatus=1 and iQualityControlScreenTypeId={2}   ", FConvert.GetYearId(iCompanyId), iDocumentId, (int)QCScreenType);
                                    break;
                                case QCScreen.TotalTest:
                                    chkQuery = string.Format(@" select count(*) from tQC_TotalTestHeader_0 QCTable
                                join tCore_QualityControlAuth Auth  on Auth.iDocumentId=QCTable.iTotalTestHeaderId
                                where QCTable.iTotalTestHeaderId={1} and QCTable.iAuthStatus=1 and iQualityControlScreenTypeId={2} ", FConvert.GetYearId(iCompanyId), iDocumentId, (int)QCScreenType);
                                    break;
                                case QCScreen.BreakUp:
                                    chkQuery = string.Format(@" select count(*) from tQC_QuantityBreakupHeader_0 QCTable
                                join tCore_QualityControlAuth Auth  on Auth.iDocumentId=QCTable.iBreakUpId
                                where QCTable.iBreakUpId={1} and QCTable.iAuthStatus=1 and iQualityControlScreenTypeId={2} ", FConvert.GetYearId(iCompanyId), iDocumentId, (int)QCScreenType);
                                    break;
                                case QCScreen.ModifyResult:
                                    chkQuery = string.Format(@"  select count(*) from tQC_ModifyResult_0 QCTable
                                join tCore_QualityControlAuth Auth  on Auth.iDocumentId=QCTable.id
                                where QCTable.id={1} and QCTable.iAuthStatus=1 and iQualityControlScreenTypeId={2} ", FConvert.GetYearId(iCompanyId), iDocumentId, (int)QCScreenType);
                                    break;
                                // An unlisted QC screen leaves chkQuery empty; if executing it
                                // throws, the inner catch returns -1.
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (ProductionScreenType)
                            {
                                case ProductionScreen.PIO:
                                    // The production cases follow the same pattern. They join
                                    // tCore_ProductionAuth and compare the ProductionScreen
                                    // integer value with iProductionScreenTypeId.
                                    chkQuery = string.Format(@"select count(*) from tMrp_PIO_0 
                                                join tCore_ProductionAuth Auth  on Auth.iDocumentId=tMrp_PIO_0.iPIOId
                                                where tMrp_PIO_0.iPIOId={1} and tMrp_PIO_0.iAuthStatus=1 and iProductionScreenTypeId={2}  ", FConvert.GetYearId(iCompanyId), iDocumentId, (int)ProductionScreenType);
                                    break;
                                case ProductionScreen.Bom:
                                    chkQuery = string.Format(@"select count(*) from mMRP_BomHeader
                                                join tCore_ProductionAuth Auth  on Auth.iDocumentId=mMRP_BomHeader.iBomId
                                                where mMRP_BomHeader.iBomId={1} and mMRP_BomHeader.iAuthStatus=1 and iProductionScreenTypeId={2}  ", FConvert.GetYearId(iCompanyId), iDocumentId, (int)ProductionScreenType);
                                    break;
                                case ProductionScreen.Routing:
                                    chkQuery = string.Format(@"select count(*) from mMRP_RoutingHeader 
                                                join tCore_ProductionAuth Auth  on Auth.iDocumentId=mMRP_RoutingHeader.iRoutingId
                                                where mMRP_RoutingHeader.iRoutingId={1} and mMRP_RoutingHeader.iAuthStatus=1 and iProductionScreenTypeId={2} ", FConvert.GetYearId(iCompanyId), iDocumentId, (int)ProductionScreenType);
                                    break;
                                // The QC production screen has no query text, so it takes the same
                                // empty-query path as unlisted screens.
                                case ProductionScreen.QC:
                                    chkQuery = string.Format("");
                                    break;
                            }
                        }
                        // ExecuteScalar returns the first column of the first row, which here is
                        // the single count(*) value.
                        return (Convert.ToInt32(oDatabase.ExecuteScalar(CommandType.Text, chkQuery)));
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                    finally
                    {
                        // The finally block runs before the return value leaves the method, on
                        // both the success and error paths. After that, the using block disposes
                        // the connection.
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
        #endregion Disable Save Button
        #region Quantity Summary
        /// <summary>
        /// Loads the test definition header whose iTestDefHeaderId equals iDetailId. If no row
        /// matches, an empty header is returned. On an exception, null is returned and the message
        /// goes to strErrorMsg.
        /// </summary>
        public TestDefinitionHeader GetTestDefinitionRecordDetails(QCScreen iTypeId, Int32 iCompanyId, Int32 iUserId, Int32 iRoleId, Int32 iDetailId, ref Int32 iErrorNo, ref string strErrorMsg)
        {
            Database db = null;
            if (db == null)
            {
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            TestDefinitionHeader oSummary = new TestDefinitionHeader();
            DbCommand oDbCommand = null;
            string suffix = string.Empty;
            try
            {
                // The ISNULL wrappers make optional columns read as 0. Columns without a wrapper,
                // such as iDate, bTestType, iDocType and iFailedWarehouse, must be non-NULL.
                // Otherwise Convert throws on DBNull, and the method returns null. The cast rounds
                // the sample size to two decimals; for example, 12.345 becomes 12.35.
                suffix = string.Format(@"select mQC_TestDefinitionHeader.iTestDefHeaderId,sDocNo,iDate,dbo.IntToDate(iDate) TestDate, sTestName, bTestType, bIgnoreDocType, iDocType, iFailedWarehouse,
                                            cast(dSampleSize as decimal(18,2))dSampleSize, isnull(iPassedWarehouse,0) iPassedWarehouse,isnull(iAllottedTo,0) iAllottedTo,isnull(iTestDurationType,0) iTestDurationType ,
                                            isnull(iTestDuration,0) iTestDuration,isnull(bReTestApplicable,0) bReTestApplicable,isnull(iSampleSizeType,0) iSampleSizeType,isnull(iSeriesTag,0) iSeriesTag,
                                            isnull(iRoundType,0) iRoundType,isnull(bConsumeDuringTest,0) bConsumeDuringTest,isnull(bReUseSampleInTests,0) bReUseSampleInTests,
                                            isnull(bAllowUserToCheckAllSampleQuantity,0) bAllowUserToCheckAllSampleQuantity,isnull(bQCTagWiseDetails,0) bQCTagWiseDetails,
                                            ISNULL(iAuthStatus,0) iAuthStatus  from mQC_TestDefinitionHeader where iTestDefHeaderId={1}
                                            ", FConvert.GetSuffix(iCompanyId), iDetailId);

                oDbCommand = db.GetSqlStringCommand(suffix);
                IDataReader reader = db.ExecuteReader(oDbCommand);
                // Only the first row is read, since the query filters on a single header id.
                if (reader.Read())
                {
                    oSummary.TestDefHeaderId = Convert.ToInt32(reader["iTestDefHeaderId"]);
                    oSummary.DocNo = Convert.ToString(reader["sDocNo"]);
                    oSummary.Date = Convert.ToInt32(reader["iDate"]);
                    // dbo.IntToDate converts the integer date in SQL, and the result is read as a
                    // DateTime. ToShortDateString formats it with the current thread culture, so
                    // the text varies by culture.
                    oSummary.TestDate = Convert.ToDateTime(reader["TestDate"]).ToShortDateString();
                    oSummary.TestName = Convert.ToString(reader["sTestName"]);
                    oSummary.TestType = Convert.ToInt16(reader["bTestType"]);
                    // A test type of 0 maps to Sample Check; every other value, including 1, maps
                    // to Total Check.
                    oSummary.TestTypeName = (oSummary.TestType == 0) ? "Sample Check" : "Total Check";
                    oSummary.IgnoreDocType = Convert.ToInt16(reader["bIgnoreDocType"]);
                    oSummary.DocType = Convert.ToInt32(reader["iDocType"]);
                    oSummary.FailedWarehouse = Convert.ToInt32(reader["iFailedWarehouse"]);
                    oSummary.SampleSize = Convert.ToDecimal(reader["dSampleSize"]);
                    oSummary.PassedWarehouse = Convert.ToInt32(reader["iPassedWarehouse"]);
                    oSummary.AllottedTo = Convert.ToInt32(reader["iAllottedTo"]);
                    oSummary.TestDuration = Convert.ToInt32(reader["iTestDuration"]);
                    oSummary.TestDurationType = Convert.ToInt16(reader["iTestDurationType"]);
                    oSummary.bReTestApplicable = Convert.ToBoolean(reader["bReTestApplicable"]);
                    oSummary.iSampleSizeType = Convert.ToInt32(reader["iSampleSizeType"]);
                    oSummary.iSeriesTag = Convert.ToInt32(reader["iSeriesTag"]);
                    oSummary.iRoundType = Convert.ToInt32(reader["iRoundType"]);
                    oSummary.bConsumeDuringTest = Convert.ToBoolean(reader["bConsumeDuringTest"]);
                    oSummary.bReUseSampleInTests = Convert.ToBoolean(reader["bReUseSampleInTests"]);
                    oSummary.bAllowUserToCheckAllSampleQuantity = Convert.ToBoolean(reader["bAllowUserToCheckAllSampleQuantity"]);
                    oSummary.bQCTagWiseDetails = Convert.ToBoolean(reader["bQCTagWiseDetails"]);
                    oSummary.iAuthStatus = Convert.ToInt32(reader["iAuthStatus"]);
                }
                reader.Close();
            }
            catch (Exception exp)
            {
                // The reader is not reached on this path; the caller sees null plus the message.
                strErrorMsg = exp.Message;
                return null;
            }
            // A default-constructed header is returned when no row matched. That is distinct from
            // the null returned on error.
            return oSummary;
        }

        /// <summary>
        /// Loads one requisition header by iReqHeaderId, along with its voucher type name, product
        /// name, batch number, data body id and a derived final-result text. If no row matches, an
        /// empty object is returned; on an exception, null is returned with the message.
        /// </summary>
        public QcRequisitionHeader GetRequisitionRecordDetails(QCScreen iTypeId, Int32 iCompanyId, Int32 iUserId, Int32 iDetailId, ref Int32 iErrorNo, ref string strErrorMsg)
        {
            Database db = null;
            if (db == null)
            {
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            QcRequisitionHeader oSummary = new QcRequisitionHeader();
            DbCommand oDbCommand = null;
            string suffix = string.Empty;
            try
            {
                // The inner joins require a voucher type, a product row with iTreeId 0, and a
                // tCore_Data_0 row for the transaction; if any is missing, no row comes back.
                // tempdata counts testing headers per requisition. ReqBodyUser yields one row per
                // distinct allotted user on the requisition body, so this query can return several
                // rows for one requisition.
                suffix = string.Format(@"select rh.iReqHeaderId,sRequisitionNo,iDate,iDocType,iProductId,vmCore_Product.sName ProductName,cast(dQtyAvailable as decimal(18,2)) dQtyAvailable,iWorkcenter,iProcessId,iTotalSampleSize,
                                            iProductionOrderId,iJobOrderId,bIsJobWorker,dAlternateQty,
                                            rh.iTransactionId,iFromProcess,iReceiptBodyId,bClose,tCore_Data_0.iBodyId,vt.sName voucherType,dbo.IntToDate(iDate) sDate,isnull(tCore_Batch_0.sBatchNo,'') sBatchNo,sRemarks
                                            ,case when tempdata.cunt>0 then (case when iFinalResult=0 then 'Hold' when iFinalResult=1 then 'OK' else 'Inspection' end) else 'None' end FinalResult, tempdata.cunt,iFinalResult,isnull( iFinalResultUser,0) iFinalResultUser,isnull(iSeriesTag,0) iSeriesTag,isnull(iUnit,0) iUnit,isnull(bConsiderSeriesTag ,0) bConsiderSeriesTag,isnull(rh.iAuthStatus ,0) iAuthStatus 
                                            from tQC_RequisitionHeader_0 rh 
                                            inner join cCore_Vouchers_0 vt on vt.iVoucherType=iDocType 
                                            inner join vmCore_Product on rh.iProductId=vmCore_Product.iMasterId And vmCore_Product.iTreeId = 0
                                            inner join tCore_Data_0 on tCore_Data_0.iTransactionId =rh.iTransactionId
                                            left join tCore_Batch_0 on tCore_Batch_0.iBatchid=rh.iTransactionId
                                            Left join(select count(th.itestHeaderId) cunt,th.iReqHeaderId from tQC_Testingheader_0 th where th.ireqHeaderId in (select iReqHeaderId from tQC_RequisitionHeader_0)
                                            GROUP BY th.iReqHeaderId)tempdata on tempdata.iReqHeaderId=rh.iReqHeaderId 
                                            left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId  from tQC_RequisitionBody_0 
                                            group by iAllotedTo,iReqHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=rh.iReqHeaderId 
                                            where rh.iReqHeaderId={1}-- ReqBodyUser.iAllotedTo= Case when 0>0 then 0 else  ReqBodyUser.iAllotedTo end   ", FConvert.GetSuffix(iCompanyId), iDetailId);

                oDbCommand = db.GetSqlStringCommand(suffix);
                IDataReader reader = db.ExecuteReader(oDbCommand);
                // Each row rebuilds oSummary from scratch. When the joins yield several rows
                // (several data bodies or several allotted users), the values from the last row
                // read are returned.
                while (reader.Read())
                {
                    oSummary = new QcRequisitionHeader();
                    oSummary.ReqHeaderId = Convert.ToInt32(reader["iReqHeaderId"]);
                    oSummary.RequisitionNo = Convert.ToString(reader["sRequisitionNo"]);
                    oSummary.dDate = Convert.ToInt32(reader["iDate"]);
                    oSummary.DocType = Convert.ToInt32(reader["iDocType"]);
                    oSummary.sDocType = Convert.ToString(reader["voucherType"]);
                    // sDate comes from dbo.IntToDate and is formatted with the current culture's
                    // short date pattern.
                    oSummary.sReqDate = Convert.ToString(Convert.ToDateTime(reader["sDate"]).ToShortDateString());
                    oSummary.iBodyId = Convert.ToInt32(reader["iBodyId"]);
                    oSummary.ProductId = Convert.ToInt32(reader["iProductId"]);
                    oSummary.sProductName = Convert.ToString(reader["ProductName"]);
                    oSummary.QtyAvailable = Convert.ToDecimal(reader["dQtyAvailable"]);
                    oSummary.Workcenter = Convert.ToInt32(reader["iWorkcenter"]);
                    oSummary.ProcessID = Convert.ToInt32(reader["iProcessId"]);
                    // The sample size column is read as a decimal even though its name carries an
                    // integer prefix; Convert.ToDecimal accepts either numeric type.
                    oSummary.TotalSampleSize = Convert.ToDecimal(reader["iTotalSampleSize"]);
                    oSummary.ProductionOrderId = Convert.ToInt32(reader["iProductionOrderId"]);
                    oSummary.JobOrderId = Convert.ToInt32(reader["iJobOrderId"]);
                    oSummary.IsJobWorker = Convert.ToBoolean(reader["bIsJobWorker"]);
                    oSummary.AlternateQty = Convert.ToDecimal(reader["dAlternateQty"]);
                    oSummary.TransactionId = Convert.ToInt64(reader["iTransactionId"]);
                    oSummary.FromProcess = Convert.ToInt16(reader["iFromProcess"]);
                    oSummary.ReceiptBodyId = Convert.ToInt32(reader["iReceiptBodyId"]);
                    oSummary.bClose = Convert.ToBoolean(reader["bClose"]);
                    // Derived from the same bClose column: true gives Closed, false gives Not
                    // Closed.
                    oSummary.ReqStatus = Convert.ToBoolean(reader["bClose"]) ? "Closed" : "Not Closed";
                    // The batch join uses the requisition's transaction id. ISNULL makes a missing
                    // batch read as an empty string instead of DBNull.
                    oSummary.sBatchNO = Convert.ToString(reader["sBatchNo"]);
                    // FinalResult is None when the requisition has no testing headers; a NULL
                    // count from the left join also falls to None. Otherwise iFinalResult 0 gives
                    // Hold, 1 gives OK, and any other value or NULL gives Inspection.
                    oSummary.FinalResult = Convert.ToString(reader["FinalResult"]);
                    oSummary.iFinalResultUser = Convert.ToInt32(reader["iFinalResultUser"]);
                    oSummary.sRemarks = Convert.ToString(reader["sRemarks"]);
                    oSummary.iSeriesTag = Convert.ToInt32(reader["iSeriesTag"]);
                    oSummary.iUnitId = Convert.ToInt32(reader["iUnit"]);
                    // Only the value 1 gives true. Both 0 (including a NULL turned into 0 by
                    // ISNULL) and a value such as 2 give false, unlike Convert.ToBoolean, which
                    // treats any non-zero value as true.
                    oSummary.bConsiderSeriesTag = Convert.ToInt16(reader["bConsiderSeriesTag"]) == 1 ? true : false;
                    oSummary.iAuthStatus = Convert.ToInt32(reader["iAuthStatus"]);
                }
                reader.Close();
            }
            catch (Exception exp)
            {
                strErrorMsg = exp.Message;
                return null;
            }
            // Either the last row's values or the empty object created before the query is
            // returned.
            return oSummary;
        }
        /// <summary>
        /// Loads one testing record by iTestHeaderId. It includes the linked requisition number,
        /// the product name, the batch number, the requisition's transferred warehouse, and a
        /// pass/fail text. If no row matches, an empty object is returned; on an exception, null is
        /// returned with the message.
        /// </summary>
        public QcSampleCheckHeader GetQCInspectionRecordDetails(QCScreen iTypeId, Int32 iCompanyId, Int32 iUserId, Int32 iDetailId, ref Int32 iErrorNo, ref string strErrorMsg)
        {
            Database db = null;
            if (db == null)
            {
                db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            QcSampleCheckHeader oSummary = new QcSampleCheckHeader();
            DbCommand oDbCommand = null;
            string suffix = string.Empty;
            try
            {
                // The ReadUncommitted hint lets the testing header be read without waiting on
                // locks, including rows not yet committed. ReqBodyUser is matched on both
                // requisition and test definition. Several allotted users can produce several
                // rows, and only the first is read below. The batch comes from the requisition's
                // transaction id.
                suffix = string.Format(@"select  iTestHeaderId,sDocNo,TestingHeader.iDate,TestingHeader.iReqHeaderId,ReqHeader.sRequisitionNo,TestingHeader.iTestDefHeaderId,iReqBodyId,TestingHeader.iProductId,vmCore_Product.sName ProductName,
                                            TestingHeader.iFinalResult,sNarration,iApprovedBy,cast(dQtyFailed as decimal(18,2))dQtyFailed,
                                            cast(dQtyPassed as decimal(18,2))dQtyPassed,cast(dQtyTested as decimal(18,2))dQtyTested,dbo.IntToDate(TestingHeader.iDate) sDate,
                                            Case when isnull(TestingHeader.iFinalResult,0)=0 then 'Failed' else 'Passed' end sFinalResult,isnull(tCore_Batch_0.sBatchNo,'') sBatchNo,
                                            isnull(TestingHeader.iSeriesTag,0) iSeriesTag,isnull(sPrefix,'') sPrefix,ReqHeader.iTransferedWarehouse,TestingHeader.iAuthStatus
                                            from tQC_TestingHeader_0 TestingHeader  With(Readuncommitted)
                                            inner join tQC_RequisitionHeader_0 ReqHeader on ReqHeader.iReqHeaderId =TestingHeader.iReqHeaderId
                                            inner join vmCore_Product on TestingHeader.iProductId=vmCore_Product.iMasterId And vmCore_Product.iTreeId = 0
                                            left join tCore_Batch_0 on tCore_Batch_0.iBatchid=ReqHeader.iTransactionId
                                            left  join (select isnull( iAllotedTo,0) iAllotedTo,iReqHeaderId,iTestDefHeaderId  from tQC_RequisitionBody_0 group by
                                            iAllotedTo,iReqHeaderId,iTestDefHeaderId) ReqBodyUser on ReqBodyUser.iReqHeaderId=TestingHeader.iReqHeaderId and 
                                            ReqBodyUser.iTestDefHeaderId=TestingHeader.iTestDefHeaderId where TestingHeader.iTestHeaderId={1}", FConvert.GetSuffix(iCompanyId), iDetailId);

                oDbCommand = db.GetSqlStringCommand(suffix);
                IDataReader reader = db.ExecuteReader(oDbCommand);
                // With several joined rows, only the first one read is mapped.
                if (reader.Read())
                {
                    oSummary = new QcSampleCheckHeader();
                    oSummary.TestHeaderId = Convert.ToInt32(reader["iTestHeaderId"]);
                    oSummary.DocNo = Convert.ToString(reader["sDocNo"]);
                    oSummary.Date = Convert.ToInt32(reader["iDate"]);
                    oSummary.sDate = Convert.ToString(Convert.ToDateTime(reader["sDate"]).ToShortDateString());
                    oSummary.ReqHeaderId = Convert.ToInt32(reader["iReqHeaderId"]);
                    oSummary.TestDefHeaderId = Convert.ToInt32(reader["iTestDefHeaderId"]);
                    oSummary.ReqBodyId = Convert.ToInt32(reader["iReqBodyId"]);
                    oSummary.ProductId = Convert.ToInt32(reader["iProductId"]);
                    oSummary.szProductName = Convert.ToString(reader["ProductName"]);
                    // iFinalResult is read without ISNULL here. A NULL therefore throws, and the
                    // method returns null, even though the SQL text column below treats NULL as
                    // Failed.
                    oSummary.FinalResult = Convert.ToInt32(reader["iFinalResult"]);
                    oSummary.Narration = Convert.ToString(reader["sNarration"]);
                    oSummary.ApprovedBy = Convert.ToInt32(reader["iApprovedBy"]);
                    oSummary.QtyFailed = Convert.ToDecimal(reader["dQtyFailed"]);
                    oSummary.QtyPassed = Convert.ToDecimal(reader["dQtyPassed"]);
                    oSummary.QtyTested = Convert.ToDecimal(reader["dQtyTested"]);
                    // The SQL maps a NULL or 0 final result to Failed and every other value to
                    // Passed.
                    oSummary.sFinalResult = Convert.ToString(reader["sFinalResult"]);
                    oSummary.sBatchNo = Convert.ToString(reader["sBatchNo"]);
                    oSummary.ReqNo = Convert.ToString(reader["sRequisitionNo"]);
                    oSummary.iSeriesTag = Convert.ToInt32(reader["iSeriesTag"]);
                    oSummary.sPrefix = Convert.ToString(reader["sPrefix"]);
                    // The warehouse id comes from the requisition header's transferred warehouse,
                    // not from the testing header.
                    oSummary.iWareHouseId = Convert.ToInt32(reader["iTransferedWarehouse"]);
                    oSummary.iAuthStatus = Convert.ToInt32(reader["iAuthStatus"]);
                }
                reader.Close();
            }
            catch (Exception exp)
            {
                // The error contract is the same as the other record readers: null plus the
                // exception message.
                strErrorMsg = exp.Message;
                return null;
            }
            return oSummary;
        }
        #endregion Quantity Summary
    }
}
