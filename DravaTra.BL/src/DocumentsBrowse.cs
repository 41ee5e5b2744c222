/*
 * Stores and reads file attachments for a screen record, using one header row and many body rows,
 * and works out which linked records' attachments a screen should also show. SaveDocument opens
 * one transaction. It inserts or updates the header through SaveDocumentHeader, then passes that
 * header id to SaveDocumentDetails for each file that is new or marked for removal, and commits
 * only after every file is written. LoadDocuments reads the header and the non-removed files back
 * in one two-result batch, and marks each loaded file with status -1 so a later SaveDocument skips
 * it. LoadDocumentsToLoadByScreens maps a screen and record id to the ids of linked screens'
 * records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.DatabaseFactory;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
using Focus.MRP.DataStructs;
namespace DravaTra.BL
{
    /// <summary>
    /// Holds no state; each method gets its own Database from the company id it receives.
    /// </summary>
    public class DocumentsBrowse
    {
        /// <summary>
        /// Returns a status whose iRecordStatus is set to 2 only on the path where no exception was
        /// raised first. On any exception the transaction is rolled back and the object comes back
        /// without that value set.
        /// </summary>
        public DocRecordStatus SaveDocument(FileUploads objFileUploads, int iCompanyId)
        {
            DbConnection Conn = null;
            DbCommand sqlCmd = null;
            Database dbase = null;
            DbTransaction Trans = null;
            // The company id picks the database, so every command below runs against that
            // company's store.
            dbase = DatabaseWrapper.GetDatabase(iCompanyId);
            DocRecordStatus objDocRecordStatus = new DocRecordStatus();

            // The using block disposes the connection on every return path, including the one from
            // the catch.
            using (Conn = dbase.CreateConnection())
            {
                try
                {
                    bool Iresult = false;
                    long lHeaderId = 0;
                    Conn.Open();

                    // Trans is null at this point, so a new transaction is begun, and every header
                    // and body command is given it so they commit or roll back together. After
                    // this, an lId of zero or less inserts a new header and reads its identity;
                    // any other lId updates that header's remarks and reuses the id.
                    if (Trans == null) Trans = Conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    //Save Document Header
                    if (objFileUploads.lId <= 0)
                        lHeaderId = SaveDocumentHeader(objFileUploads, ref sqlCmd, ref dbase, ref Trans, false, iCompanyId);
                    else
                        lHeaderId = SaveDocumentHeader(objFileUploads, ref sqlCmd, ref dbase, ref Trans, true, iCompanyId);

                    //save document details
                    for (int i = 0; i < objFileUploads.lstFilesData.Count; i++)
                    {
                        // Only status 0 (new file) and 5 (removed file) cause a write, and any
                        // other status leaves the row alone. Example: files with statuses -1, 0
                        // and 5 give one insert and one status update, and the -1 file loaded by
                        // LoadDocuments is skipped.
                        if (objFileUploads.lstFilesData[i].iUpdateStatus == 0)
                        {
                            // Inserts a new body row under lHeaderId. For a new header, that id
                            // comes from the insert just made in the same transaction.
                            Iresult = SaveDocumentDetails(lHeaderId, objFileUploads.lstFilesData[i], ref sqlCmd, ref dbase, ref Trans, false);
                        }
                        else if (objFileUploads.lstFilesData[i].iUpdateStatus == 5)//delete file
                        {
                            // With bDelete true, SaveDocumentDetails writes status 5 onto the
                            // existing row found by its lId rather than deleting it, which keeps
                            // LoadDocuments from returning it.
                            Iresult = SaveDocumentDetails(lHeaderId, objFileUploads.lstFilesData[i], ref sqlCmd, ref dbase, ref Trans, false, true);
                        }
                    }

                    objDocRecordStatus.iRecordStatus = 2;

                    Trans.Commit();

                }
                catch (Exception ex)
                {
                    // Undoes the header and any body rows already written, so a failure part-way
                    // through the file list leaves no partial set of attachments.
                    Trans.Rollback();
                    return objDocRecordStatus;
                }

                return objDocRecordStatus;
            }
        }

        private Int64 SaveDocumentHeader(FileUploads DocHeader, ref DbCommand sqlCmd,
            ref Database db, ref DbTransaction Trans, bool bUpdate, int iCompanyId)
        {
            if (!bUpdate)
            {
                // Screen, record and module are formatted into the text as integers, while remarks
                // go through a parameter. The appended select makes the batch's scalar result the
                // new row's identity.
                string strValue = string.Format(@"insert into mMRP_DocumentsHeader (iScreenId,iRecordIndex,iModuleType,sRemarks) 
                    values ({0},{1},{2},@sRemarks) select @@Identity", (int)DocHeader.MRPScreen, DocHeader.RecordId, (int)DocHeader.ModuleType);

                sqlCmd = db.GetSqlStringCommand(strValue);
                SqlParameter prmRemark = new SqlParameter();
                prmRemark.DbType = DbType.String;
                prmRemark.ParameterName = "@sRemarks";
                // A null remark is stored as an empty string.
                prmRemark.Value = DocHeader.sRemarks == null ? "" : DocHeader.sRemarks;
                sqlCmd.Parameters.Add(prmRemark);
                // A timeout of 0 lets the command run with no client-side time limit.
                sqlCmd.CommandTimeout = 0;
                // SQL Server returns @@Identity as a numeric value, so it is converted to Int64
                // here.
                Int64 iSqlResult = Convert.ToInt64(db.ExecuteScalar(sqlCmd, Trans));
                return iSqlResult;
            }
            else
            {
                // Only sRemarks changes on update; the stored screen, record and module of an
                // existing header stay as they are.
                string strValue = string.Format(@"Update mMRP_DocumentsHeader set sRemarks=@sRemarks where Id={0} ", DocHeader.lId);
                sqlCmd = db.GetSqlStringCommand(strValue);
                SqlParameter prmRemark = new SqlParameter();
                prmRemark.DbType = DbType.String;
                prmRemark.ParameterName = "@sRemarks";
                prmRemark.Value = DocHeader.sRemarks == null ? "" : DocHeader.sRemarks;
                sqlCmd.Parameters.Add(prmRemark);
                sqlCmd.CommandTimeout = 0;
                // ExecuteScalar just runs the update here. Its result is not read, and the id
                // returned is the one the caller supplied.
                db.ExecuteScalar(sqlCmd, Trans);
                return DocHeader.lId;
            }
        }

        /// <summary>
        /// Writes one file row in the caller's transaction and returns true when at least one row
        /// was affected. bDelete chooses between marking an existing row and inserting a new one
        /// under iHeaderId.
        /// </summary>
        private bool SaveDocumentDetails(Int64 iHeaderId, FilesData DocumentDetails, ref DbCommand sqlCmd,
          ref Database db, ref DbTransaction Trans, bool bUpdate, bool bDelete = false)
        {
            if (bDelete)
            {

                // Marks the row with the file's own iUpdateStatus (5 on the path from
                // SaveDocument) and its modified date, time and user, instead of removing it, so
                // the file bytes stay in the table.
                string strValue = string.Format(@"Update  mMRP_DocumentsBody set iStatus={1},iModifiedDate={2},iModifiedTime={3},iModifiedBy={4} where Id={0}",
                    DocumentDetails.lId,
                    DocumentDetails.iUpdateStatus,
                    DocumentDetails.iModifiedDate,
                    DocumentDetails.iModifiedTime,
                    DocumentDetails.iModifiedBy);
                sqlCmd = db.GetSqlStringCommand(strValue);
                sqlCmd.CommandTimeout = 0;
                int iSqlResult = db.ExecuteNonQuery(sqlCmd, Trans);
                // False when no row matched the file's lId.
                if (iSqlResult > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                // Format indexes {2}, {3} and {4} each appear twice, so the created date, time and
                // user fill both the created and the modified columns. The status written is the
                // file's iUpdateStatus, which is 0 on the SaveDocument path.
                string strValue = string.Format(@"INSERT INTO mMRP_DocumentsBody (iHeaderId,sFileName,iStatus,iCreatedDate,iCreatedTime,iCreatedBy,iModifiedDate,iModifiedTime,iModifiedBy,vbFile)
                    VALUES ({0},@sFileName,{1},{2},{3},{4},{2},{3},{4},@vbFile)",
                    iHeaderId,
                    DocumentDetails.iUpdateStatus,
                    DocumentDetails.iCreatedDate,
                    DocumentDetails.iCreatedTime,
                   DocumentDetails.iCreatedBy);

                sqlCmd = db.GetSqlStringCommand(strValue);
                SqlParameter prmFileName = new SqlParameter();
                prmFileName.DbType = DbType.String;
                prmFileName.ParameterName = "@sFileName";
                prmFileName.Value = DocumentDetails.sFileName == null ? "" : DocumentDetails.sFileName;
                sqlCmd.Parameters.Add(prmFileName);
                sqlCmd.CommandTimeout = 0;
                // The bytes go through a VarBinary parameter sized to the array length, so vbFile
                // must be non-null here, since its Length is read.
                SqlParameter param = new SqlParameter("@vbFile", System.Data.SqlDbType.VarBinary);
                param.Direction = System.Data.ParameterDirection.Input;
                param.Size = DocumentDetails.vbFile.Length;
                param.Value = DocumentDetails.vbFile;
                sqlCmd.Parameters.Add(param);
                int iSqlResult = db.ExecuteNonQuery(sqlCmd, Trans);
                if (iSqlResult > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Builds a FileUploads for one screen record from a two-statement batch: the first result
        /// gives the header, and the second gives the files whose status is not 5. When iUser is
        /// -1, the CASE compares iCreatedBy with itself, so files from every creator match; any
        /// other value limits the files to that creator.
        /// </summary>
        public FileUploads LoadDocuments(Int64 iRecordId, int iScreenId, int iModuleType, int iCompanyId, int iUser = -1)
        {
            Database dbase;
            IDataReader idrDoc = null;

            dbase = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand sqlCmd;
            FileUploads DocMaster = new FileUploads();
            List<FilesData> lstDoc = new List<FilesData>();

            // Record, screen and module go into both statements, which is why each appears twice
            // in the argument list ({0}-{2} and {3}-{5}), as does iUser for {6} and {7}.
            string strSQL = string.Format(@"select Id,iScreenId,iRecordIndex,iModuleType,sRemarks from mMRP_DocumentsHeader
                                 where iRecordIndex={0} and iScreenId={1} and iModuleType={2}  

                                select Body.Id,Body.sFileName,Body.vbFile from mMRP_DocumentsHeader Header 
                                inner join mMRP_DocumentsBody Body on Header.Id = Body.iHeaderId
                                where Header.iRecordIndex = {3} and Header.iScreenId = {4} and iModuleType = {5} and isnull(iStatus,0)<>5
                                and iCreatedBy = case when {6}=-1 then iCreatedBy else {7} end ", iRecordId, iScreenId, iModuleType, iRecordId, iScreenId, iModuleType, iUser, iUser);

            sqlCmd = dbase.GetSqlStringCommand(strSQL);
            sqlCmd.CommandTimeout = 0;
            idrDoc = dbase.ExecuteReader(sqlCmd);
            // Reads only the first header row. If none exists, the header fields keep whatever the
            // new FileUploads holds.
            if (idrDoc.Read())
            {
                DocMaster.lId = Convert.ToInt64(idrDoc["Id"]);
                DocMaster.MRPScreen = (MRPScreens)Convert.ToInt32(idrDoc["iScreenId"]);
                DocMaster.RecordId = Convert.ToInt64(idrDoc["iRecordIndex"]);
                DocMaster.ModuleType = (Module)Convert.ToInt32(idrDoc["iModuleType"]);
                DocMaster.sRemarks = Convert.ToString(idrDoc["sRemarks"]);
            }

            // NextResult moves to the file rows. lstFilesData is assigned whenever that second
            // result exists, so a header with no files gets an empty list.
            if (idrDoc.NextResult())
            {
                while (idrDoc.Read())
                {
                    FilesData objFilesData = new FilesData();

                    objFilesData.lId = Convert.ToInt64(idrDoc["Id"]);
                    objFilesData.sFileName = Convert.ToString(idrDoc["sFileName"]);
                    // A NULL file column gives a null byte array rather than an empty one.
                    objFilesData.vbFile = idrDoc["vbFile"] != DBNull.Value ? (byte[])idrDoc["vbFile"] : null;
                    // -1 matches neither 0 nor 5, so these loaded files are not written again if
                    // the object is passed straight back to SaveDocument.
                    objFilesData.iUpdateStatus = -1;
                    lstDoc.Add(objFilesData);

                }
                DocMaster.lstFilesData = lstDoc;
            }
            // Closes the reader after both results have been read.
            idrDoc.Close();
            return DocMaster;


        }

        /// <summary>
        /// For a record on CurrentScreen, returns pairs whose ID is the MRPScreens value of a
        /// linked screen and whose ExtraInfo is that screen's record id as text, or a comma-joined
        /// list of ids. Screens with an empty case, or with no case, give an empty list. iRecordId
        /// is converted to int before it is formatted into the query.
        /// </summary>
        public List<IdNamePair> LoadDocumentsToLoadByScreens(MRPScreens CurrentScreen, object iRecordId,int iCompanyId)
        {
            Database dbase;
            IDataReader idr = null;

            dbase = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand sqlCmd;
            FileUploads DocMaster = new FileUploads();
            string strSQL = string.Empty;
            List<IdNamePair> lstIdNamePair = new List<IdNamePair>();
            // Each case runs at most one command on idr, and the reader is closed once after the
            // switch.
            switch (CurrentScreen)
            {
                case MRPScreens.MATERIAL_REQUISITION:
                    break;
                case MRPScreens.BILL_OF_MATERIAL:
                    break;
                case MRPScreens.EXCESS_MATERIAL_IDENT:
                    break;

                case MRPScreens.ROUTING:
                    // Routing to BOM: the routing header's iBomId is matched to a variant id, and
                    // the join turns it into the BOM id reported under BILL_OF_MATERIAL.
                    strSQL = string.Format(@"
                    select BVH.iBomId from mMRP_RoutingHeader RH
                    inner join mMRP_BomVariantHeader BVH on BVH.iVariantId = RH.iBomId
                    where iRoutingId ={0}", Convert.ToInt32(iRecordId));

                    sqlCmd = dbase.GetSqlStringCommand(strSQL);
                    sqlCmd.CommandTimeout = 0;
                    idr = dbase.ExecuteReader(sqlCmd);
                    if (idr.Read())
                    {
                        IdNamePair objInidNamePair = new IdNamePair();
                        objInidNamePair.ID = (int)MRPScreens.BILL_OF_MATERIAL;
                        objInidNamePair.ExtraInfo = Convert.ToString(idr[0]);
                        lstIdNamePair.Add(objInidNamePair);
                    }
                    break;
                case MRPScreens.PROD_QC_REQUISITION:
                case MRPScreens.Prod_GRN:
                case MRPScreens.PRODUCTION_ORDER:
                case MRPScreens.REQUEST_GENERATION_QC:
                  
                    // These production screens share one query. The value from GetSuffix is
                    // appended to the table name, and the first row yields both the BOM id and the
                    // routing id, added in that order.
                    strSQL = string.Format(@"select BVH.iBomId,iRoutingId from tMrp_ProdOrder{1} ProdOrder
                    inner join mMRP_BomVariantHeader BVH on BVH.iVariantId = ProdOrder.iVaraintId
                    where iProdOrderId={0}", Convert.ToInt32(iRecordId),Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));

                    sqlCmd = dbase.GetSqlStringCommand(strSQL);
                    sqlCmd.CommandTimeout = 0;
                    idr = dbase.ExecuteReader(sqlCmd);
                    if (idr.Read())
                    {
                        IdNamePair objInidNamePairBom = new IdNamePair();
                        objInidNamePairBom.ID = (int)MRPScreens.BILL_OF_MATERIAL;
                        objInidNamePairBom.ExtraInfo = Convert.ToString(idr[0]);

                        IdNamePair objInidNamePairRouting = new IdNamePair();
                        objInidNamePairRouting.ID = (int)MRPScreens.ROUTING;
                        objInidNamePairRouting.ExtraInfo = Convert.ToString(idr[1]);
                        lstIdNamePair.Add(objInidNamePairBom);
                        lstIdNamePair.Add(objInidNamePairRouting);
                    }
                    break;

                case MRPScreens.Test_Execution:

                    break;
                case MRPScreens.REQUISITION_DEFINITION:

                    // A requisition can have several body rows, so every test definition id is
                    // collected. Duplicates are kept, so ids 4, 9 and 9 give ExtraInfo "4,9,9".
                    // With no rows, a pair with an empty ExtraInfo is still added.
                    strSQL = string.Format(@"select iTestDefHeaderId from tQC_RequisitionHeader{1} ReqHeader  
                    inner join tQC_RequisitionBody{1} ReqBody on ReqHeader.iReqHeaderId=ReqBody.iReqHeaderId
                    where ReqHeader.iReqHeaderId = {0}", Convert.ToInt32(iRecordId),Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));

                    List<long> lstTestDefinitionHeaderIds = new List<long>();
                    sqlCmd = dbase.GetSqlStringCommand(strSQL);
                    sqlCmd.CommandTimeout = 0;
                    idr = dbase.ExecuteReader(sqlCmd);
                    while (idr.Read())
                    {
                        lstTestDefinitionHeaderIds.Add(Convert.ToInt64(idr[0]));
                    }
                    IdNamePair objIDNamePairIds = new IdNamePair();
                    objIDNamePairIds.ID = (int)MRPScreens.QC_TEST_DEFINITION;
                    objIDNamePairIds.ExtraInfo = string.Join(",", lstTestDefinitionHeaderIds.ToArray());
                    lstIdNamePair.Add(objIDNamePairIds);
                    break;
                case MRPScreens.TestExecutionResultMapping:
                    // The testing header gives the test definition id (column 1) and the
                    // requisition id (column 0), and they are added in that order.
                    strSQL = string.Format(@"select iReqHeaderId, iTestDefHeaderId from tQC_TestingHeader{1} TestingHeader
                    where TestingHeader.iTestHeaderId = {0}", Convert.ToInt32(iRecordId), Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));

                   
                    sqlCmd = dbase.GetSqlStringCommand(strSQL);
                    sqlCmd.CommandTimeout = 0;
                    idr = dbase.ExecuteReader(sqlCmd);
                    if (idr.Read())
                    {
                        IdNamePair objInidNamePairById = new IdNamePair();
                        objInidNamePairById.ID = (int)MRPScreens.QC_TEST_DEFINITION;
                        objInidNamePairById.ExtraInfo = Convert.ToString(idr[1]);
                        lstIdNamePair.Add(objInidNamePairById);

                        IdNamePair objIdNamePairReqId = new IdNamePair();
                        objIdNamePairReqId.ID = (int)MRPScreens.REQUISITION_DEFINITION;
                        objIdNamePairReqId.ExtraInfo = Convert.ToString(idr[0]);
                        lstIdNamePair.Add(objIdNamePairReqId);
                        
                    }
                    break;
               // Same shape as the previous case, but read from the total testing header.
               case MRPScreens.TotalTesting:
                    strSQL = string.Format(@"select iReqHeaderId, iTestDefHeaderId from tQC_TotalTestHeader{1} TotalTestingHeader
                    where TotalTestingHeader.iTotalTestHeaderId = {0}", Convert.ToInt32(iRecordId), Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));

                    sqlCmd = dbase.GetSqlStringCommand(strSQL);
                    sqlCmd.CommandTimeout = 0;
                    idr = dbase.ExecuteReader(sqlCmd);
                    if (idr.Read())
                    {
                        IdNamePair objInidNamePairById = new IdNamePair();
                        objInidNamePairById.ID = (int)MRPScreens.QC_TEST_DEFINITION;
                        objInidNamePairById.ExtraInfo = Convert.ToString(idr[1]);
                        lstIdNamePair.Add(objInidNamePairById);

                        IdNamePair objIdNamePairReqId = new IdNamePair();
                        objIdNamePairReqId.ID = (int)MRPScreens.REQUISITION_DEFINITION;
                        objIdNamePairReqId.ExtraInfo = Convert.ToString(idr[0]);
                        lstIdNamePair.Add(objIdNamePairReqId);

                    }
                    break;
                case MRPScreens.QUANTITY_BREAKUP:
                    // Runs three statements in one batch. They return the breakup's requisition
                    // id, the test definition ids of the total tests on that requisition, and
                    // those total tests' own ids. Each later result is read with NextResult and
                    // joined into a comma list.
                    strSQL = string.Format(@"select  Breakup.iReqHeaderId from tQC_QuantityBreakupHeader{1} Breakup
                    where Breakup.iBreakUpId={0}

                    select TotalTestingHeader.iTestDefHeaderId  from tQC_QuantityBreakupHeader{1} Breakup
                    inner join tQC_TotalTestHeader{1} TotalTestingHeader on TotalTestingHeader.iReqHeaderId=Breakup.iReqHeaderId
                    where Breakup.iBreakUpId={0}

                    select iTotalTestHeaderId from tQC_TotalTestHeader{1} where iReqHeaderId = (select  Breakup.iReqHeaderId from tQC_QuantityBreakupHeader{1} Breakup
                    where Breakup.iBreakUpId={0})", Convert.ToInt32(iRecordId),Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));

                    sqlCmd = dbase.GetSqlStringCommand(strSQL);
                    sqlCmd.CommandTimeout = 0;
                    idr = dbase.ExecuteReader(sqlCmd);
                    if (idr.Read())
                    {
                        IdNamePair objInidNamePairReqId = new IdNamePair();
                        objInidNamePairReqId.ID = (int)MRPScreens.REQUISITION_DEFINITION;
                        objInidNamePairReqId.ExtraInfo = Convert.ToString(idr[0]);
                        lstIdNamePair.Add(objInidNamePairReqId);
                    }
                    // The QC_TEST_DEFINITION pair is added whenever the second result exists, even
                    // when it has no rows.
                    if (idr.NextResult())
                    {
                        List<long> lstQCTestDefinitionIds = new List<long>();                        
                        while (idr.Read())
                        {
                            lstQCTestDefinitionIds.Add(Convert.ToInt64(idr[0]));
                        }
                        IdNamePair objIdNamePairQCTestDefId = new IdNamePair();
                        objIdNamePairQCTestDefId.ID = (int)MRPScreens.QC_TEST_DEFINITION;
                        objIdNamePairQCTestDefId.ExtraInfo = string.Join(",", lstQCTestDefinitionIds.ToArray());
                        lstIdNamePair.Add(objIdNamePairQCTestDefId);
                    }
                    if (idr.NextResult())
                    {
                        List<long> lstTotalTestIds = new List<long>();
                        while (idr.Read())
                        {
                            lstTotalTestIds.Add(Convert.ToInt64(idr[0]));
                        }
                        IdNamePair objIdNamePairTotalTestIds = new IdNamePair();
                        objIdNamePairTotalTestIds.ID = (int)MRPScreens.TotalTesting;
                        objIdNamePairTotalTestIds.ExtraInfo = string.Join(",", lstTotalTestIds.ToArray());
                        lstIdNamePair.Add(objIdNamePairTotalTestIds);
                    }

                    break;
                case MRPScreens.QCDispatchToStore:
                    break;
                case MRPScreens.Pre_audit:
                    break;
                case MRPScreens.MaintenanceJobDefinition:
                    break;
                case MRPScreens.PerformMaintenance:
                    // Reads the maintenance job definition id that a performed-maintenance record
                    // refers to.
                    strSQL = string.Format(@"select iMntJobDefHeaderId from mMRP_MntPerfMaintHeader
                    where Id = {0}", Convert.ToInt32(iRecordId),Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId));
                    sqlCmd = dbase.GetSqlStringCommand(strSQL);
                    sqlCmd.CommandTimeout = 0;
                    idr = dbase.ExecuteReader(sqlCmd);
                    if(idr.Read())
                    {
                        IdNamePair objIdNamePairMaintenanceJobTestId = new IdNamePair();
                        objIdNamePairMaintenanceJobTestId.ID = (int)MRPScreens.MaintenanceJobDefinition;
                        objIdNamePairMaintenanceJobTestId.ExtraInfo = Convert.ToString(idr[0]);
                        lstIdNamePair.Add(objIdNamePairMaintenanceJobTestId);
                    }
                    break;             
            }
            // idr stays null for screens that ran no query, hence the check before closing.
            if (idr != null) idr.Close();
            return lstIdNamePair;
        }
    }
}
