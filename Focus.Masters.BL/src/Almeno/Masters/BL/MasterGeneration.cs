/*
 * Soft-deletes master records of one master type inside one database transaction: each record that
 * nothing still uses gets iStatus 5 in its master table and revision table. DeleteMaster first
 * opens audit entries and expands the selected ids through GetHirarchyFromAllTree. If any expanded
 * id is a default record, it refuses the whole request. Otherwise it runs usage checks for each
 * record (transactions, authorization, budgets, other masters, schemes, price books and
 * type-specific tables) and either updates the record or marks it locked. Before the commit,
 * locked records and their tree ancestors are reset to iStatus 0, and queued external document
 * deletions run only after the commit. The fields m_db, m_dbCon and m_Trans carry the database,
 * connection and transaction through the call, and UpdateCreditLimitAlerts marks the credit limit
 * alerts of a deleted account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Focus.Common.BL;

namespace Focus.Masters.BL
{
    public partial class MasterGeneration : IMaster
    {
        /// <summary>
        /// Reports the outcome through a DeleteMasterMessege (Deleted, ErrorMessege, ErrorNo,
        /// DeleteMasterDtls, RestrictedMasterIds) rather than by throwing. bDeleteAll only chooses
        /// between one audit entry per selected id and a single entry for arrMasterId[0]. iTreeId
        /// is used only when walking up from locked records to reset their ancestors.
        /// </summary>
        private DeleteMasterMessege DeleteMaster(bool bDeleteAll, int iMasterTypeId, int[] arrMasterId,int iTreeId, int iUserId, int iLocationId, int iCompanyId)
        {
            // GetMasterName fills this, and it is passed by ref to most helpers, which may leave
            // text in it. Whatever it holds at the end is appended to the closing audit message.
            string sMasterName = string.Empty;
            int iLogId = 0;
            int iTempLogId = 0;
            Utilities objUtilities = new Utilities();
            SecurityLog objLog = null;
            // Holds the log id returned for each selected id, in the same order as arrMasterId, so
            // the finally block can complete entry i with lstTempLogId[i].
            List<int> lstTempLogId = new List<int>();
            List<int> lstDeletedMasterIds = new List<int>();
            // Mongo or Google Drive document deletions are queued here as actions and run only
            // after m_Trans commits, so a rolled-back or abandoned delete leaves its documents in
            // place.
            List<Action> lstPendingDocDeletes = new List<Action>();

            // One start entry per selected id is written only for a delete-all request with
            // auditing on. Otherwise a single entry is written for arrMasterId[0], which requires
            // a non-empty array.
            if (arrMasterId.Length > 0 && bDeleteAll && IsAuditLogEnable)
            {
                //Maintaining log for Selected ids 
                for (int i = 0; i < arrMasterId.Length; i++)
                {
                    objLog = new SecurityLog();

                    objLog.ModuleId = MenuTypes.Master;
                    objLog.ScreenId = iMasterTypeId;
                    objLog.RecordId = arrMasterId[i];
                    objLog.ActionType = AuditActionType.RawData;
                    objLog.ActionId = LogActions.Delete;
                    objLog.Source = (ActionSource)Convert.ToByte(iAuditSource);
                    objLog.LogId = iAuditLogId;
                    objLog.IntVal = 0;
                    objLog.LongVal = 0;
                    objLog.StringVal = string.Empty;

                    // The returned id identifies this start entry; the finally block passes it
                    // back to UpdateLog to record the outcome for the same id.
                    iTempLogId = objUtilities.UpdateLog(objLog, iCompanyId, iLogId, m_objCalType);
                    lstTempLogId.Add(iTempLogId);
                }
            }
            else
            {
                if (IsAuditLogEnable)
                {
                    objLog = new SecurityLog();

                    objLog.ModuleId = MenuTypes.Master;
                    objLog.ScreenId = iMasterTypeId;
                    objLog.RecordId = arrMasterId[0];
                    objLog.ActionType = AuditActionType.RawData;
                    objLog.ActionId = LogActions.Delete;
                    objLog.Source = (ActionSource)Convert.ToByte(iAuditSource);
                    objLog.LogId = iAuditLogId;
                    objLog.IntVal = 0;
                    objLog.LongVal = 0;
                    objLog.StringVal = string.Empty;

                    // iTempLogId keeps this single entry's id for the finally block, which also
                    // reuses the objLog instance built here.
                    iTempLogId = objUtilities.UpdateLog(objLog, iCompanyId, iLogId, m_objCalType);
                }
            }

            List<int> lstMasterId = new List<int>();
            List<IdNamePair> lstRestrictedMasterIdNamePair = new List<IdNamePair>();
            IdNamePair _IdNamePair = null;

            DeleteMasterMessege objDeleteMaster = new DeleteMasterMessege();
            List<int> lstLockedMasterIds = new List<int>();

            // The database handle is created lazily and kept in m_db so the helpers and the alert
            // update below reuse it.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand cmd = null;
            cmd = m_db.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            // The connection and transaction live in the fields m_dbCon and m_Trans rather than in
            // locals. The using block disposes the connection on every exit, including the early
            // returns.
            using (m_dbCon = m_db.CreateConnection())
            {

                try
                {
                    m_dbCon.Open();

                    // The count queries below run through m_db without m_Trans and carry
                    // ReadUncommitted hints. Only the status updates and the ancestor reset are
                    // passed m_Trans.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    // The numbered markers written to strImportLogBC show how far the method got
                    // before a failure.
                    FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "1"));

                    // strMasterTableName is the table the status updates write to and the name
                    // several checks receive.
                    string strMasterTableName = GetMasterName(iMasterTypeId, iCompanyId, ref sMasterName);
                    // Ids at or below this value are default records, which this method refuses to
                    // delete.
                    int LastDefRecordId = GetLastDefaultRecordId(iMasterTypeId, iCompanyId);
                    // The selected ids are expanded through the tree hierarchy, so lstMasterId can
                    // hold more ids than arrMasterId; all checks below run on the expanded list.
                    lstMasterId = GetHirarchyFromAllTree(strMasterTableName, iMasterTypeId, ref sMasterName, arrMasterId);
                    if (lstMasterId != null && lstMasterId.Count > 0)
                    {
                        // For example, with LastDefRecordId 5 and lstMasterId {3, 7, 9}, one id is
                        // a default record, so the whole request is refused.
                        int iDefaultRecordsCount = lstMasterId.Where(x => x <= LastDefRecordId).Count();
                        if (iDefaultRecordsCount > 0)
                        {
                            // With three ids and one default record this reads "Cannot delete the
                            // selected records as 1 record present in the list is default".
                            string strErrMsg = string.Format("Cannot delete the selected record{1} as {0} record{2} present in the list {3} default",
                                iDefaultRecordsCount, lstMasterId.Count() == 1 ? "" : "s", iDefaultRecordsCount == 1 ? "" : "s", iDefaultRecordsCount == 1 ? "is" : "are");
                            objDeleteMaster.ErrorMessege = strErrMsg;
                            objDeleteMaster.Deleted = false;
                             // No update has run yet, so nothing is written. The finally block
                             // still closes the connection and completes the audit entries with
                             // this message.
                             return objDeleteMaster;
                        }
                    }
                    // Collects one line per blocked id across the whole loop. When non-empty, it
                    // replaces ErrorMessege at the end, so reasons for earlier blocked ids survive
                    // a later id clearing ErrorMessege.
                    StringBuilder logMessage = new StringBuilder();
                    if (lstMasterId != null && lstMasterId.Count > 0)
                    {
                        // The year id selects year-specific data, such as the tCore_Bins_{year}
                        // table queried for bins.
                        int iYearId = FConvert.GetYearId(iCompanyId);
                        // Taken once, so every record updated in this call gets the same modified
                        // date.
                        long lTimeStamp = new FDateTime().NowLong(m_objCalType);
                        // Serves as the blocking counter for the current record. Each failed check
                        // adds to it, and the record is updated only when it ends at 0.
                        int iExistMasterTransCount = 0;
                        bool bRecordIsPendingForAuthorization = false;
                        bool bRecordIsEditedInCRM = false;
                        bool bIsRecordUsedInMrpBoms = false;
                        bool bRecordHavingBudgets = false;
                        for (int i = 0; i < lstMasterId.Count; i++)
                        {
                            string sMsg = string.Empty;
                            // The CRM result does not block the delete by itself. It only decides
                            // whether a record blocked solely by price books is listed in
                            // RestrictedMasterIds.
                            bRecordIsEditedInCRM = CheckRecordInCRM(lstMasterId[i], iMasterTypeId, ref sMsg, ref sMasterName);
                            // This assignment resets the counter for each record. The debit/credit
                            // account count is read only when no transaction uses the record,
                            // since either count alone blocks it.
                            iExistMasterTransCount = GetExistingMasterCountInTrans(lstMasterId[i], iMasterTypeId, iYearId, iCompanyId, ref sMasterName);
                            if (iExistMasterTransCount == 0)
                            {
                                iExistMasterTransCount = GetExistingMasterCountInDebitCreditAccount(lstMasterId[i], iMasterTypeId, iYearId, iCompanyId, ref sMasterName);
                            }
                            // Any non-zero result from the authorization check means the record is
                            // pending and must not be deleted.
                            bRecordIsPendingForAuthorization = CheckRecordInAuthorization(lstMasterId[i], iMasterTypeId, strMasterTableName, iYearId) == 0 ? false : true;
                            if (iMasterTypeId == (int)MasterType.Item)
                            {
                                bIsRecordUsedInMrpBoms = CheckMrpBom(lstMasterId[i], iMasterTypeId, strMasterTableName, iYearId) > 0;
                            }
                            bRecordHavingBudgets = CheckForBudget(lstMasterId[i], iMasterTypeId, strMasterTableName, iYearId, iCompanyId) > 0;
                            List<DeleteMasterDtls> lstCallingMasterIds = GetExistingMasterCountInMaster(lstMasterId[i], iMasterTypeId, strMasterTableName, ref sMasterName);
                            List<DeleteMasterDtls> lstSchemeMasterIds = GetExistingMasterCountInSchemes(lstMasterId[i], iMasterTypeId, strMasterTableName, ref sMasterName);
                            int iExistsPriceBookCount = GetExistingPriceBookCount(lstMasterId[i], iMasterTypeId, iYearId, iCompanyId, ref sMasterName);
                            int productModifierCount = 0;
                            if (iMasterTypeId == (int)MasterType.Item)
                            {
                                // Counts product modifier rows for the item. The count is added to
                                // the blocking counter further down together with its message.
                                string sProdModifierSQl = string.Format("select count(*) from mCore_ProductModifier With (ReadUncommitted) where iProductId={0} ", lstMasterId[i]);
                                cmd = m_db.GetSqlStringCommand(sProdModifierSQl);
                                cmd.CommandTimeout = 0;
                                object oProdModifierCount = m_db.ExecuteScalar(cmd);
                                productModifierCount = oProdModifierCount == null ? 0 : Convert.ToInt32(oProdModifierCount);
                            }
                            else if (iMasterTypeId == (int)MasterType.Unit)
                            {
                                // Unit conversion rows that name the unit as base unit or
                                // converted unit, and are not flagged deleted, block the unit.
                                // Their count goes straight into the blocking counter.
                                string sSQl = string.Format(@"SELECT COUNT(*) RecordCount FROM mCore_UnitConversion With (ReadUncommitted)  where (iBaseUnitId={0} or iUnitId={0}) and bIsDeleted=0", lstMasterId[i]);

                                cmd = m_db.GetSqlStringCommand(sSQl);
                                cmd.CommandTimeout = 0;
                                object oRetCount = m_db.ExecuteScalar(cmd);
                                int unitsconvCnt = oRetCount == null ? 0 : Convert.ToInt32(oRetCount);
                                iExistMasterTransCount += unitsconvCnt;
                                if (unitsconvCnt > 0)
                                {
                                    objDeleteMaster.ErrorMessege = objDeleteMaster.ErrorMessege + " Cannot delete record because, Unit exists in Unit Conversion. ";
                                    logMessage.Append("Master->Id" + lstMasterId[i] + " Cannot be deleted because, Unit exists in Unit Conversion. ");
                                    logMessage.AppendLine();
                                }
                            }
                            else if (iMasterTypeId == (int)MasterType.Bin)
                            {
                                // Bin usage is looked up only in the current year's table; for
                                // example, year id 3 queries tCore_Bins_3.
                                string sSQl = string.Format("Select count(*) from tCore_Bins_{1}  where iBin={0}", lstMasterId[i], iYearId);

                                cmd = m_db.GetSqlStringCommand(sSQl);
                                cmd.CommandTimeout = 0;
                                object oRetCount = m_db.ExecuteScalar(cmd);
                                int iTransBinCnt = oRetCount == null ? 0 : Convert.ToInt32(oRetCount);
                                iExistMasterTransCount += iTransBinCnt;
                                if (iTransBinCnt > 0)
                                {
                                    objDeleteMaster.ErrorMessege = objDeleteMaster.ErrorMessege + " Cannot delete record because, Bin exists in Transactions(Bins). ";
                                    logMessage.Append("Master->Id" + lstMasterId[i] + " Cannot be deleted because, Bin exists in Transactions(Bins). ");
                                    logMessage.AppendLine();
                                }
                            }
                            else if (iMasterTypeId == (int)MasterType.FixedAsset)
                            {
                                // The two arrays are parallel: caption j names table j in the
                                // message.
                                string[] sFixedTables = { "mFixA_AssetUsage", "mFixA_AssetTransfer_0", "mFixA_AssetChgValHeader_0", "mFixA_AssetChgValBody_0", "mFixA_AssetDisposalHeader_0", "mFixA_AssetDisposalBody_0", "mFixA_PostDepreciation_0" };
                                string[] sFixedTableCaption = { "Asset Usage", "Transfer of Asset", "Add Asset Value/Reduce Asset Value", "Add Asset Value/Reduce Asset Value", "Disposal of Asset", "Disposal of Asset", "Post Depreciation Entries" };
                                string sSql = "",sAssetCaption="";
                                // iStatus 5 is the value this method writes to mark a row deleted,
                                // so iStatus<5 leaves out such rows. The depreciation table is
                                // counted without this filter.
                                string status = "and iStatus<5";
                                bool ExistInFixdTables = false;
                                for (int j=0;j< sFixedTables.Length; j++)
                                {
                                    sSql = string.Format("Select count(*) from {0} WITH (READUNCOMMITTED) where iAssetId={1} {2}", sFixedTables[j], lstMasterId[i],sFixedTables[j]!= "mFixA_PostDepreciation_0"? status:"");

                                    cmd = m_db.GetSqlStringCommand(sSql);
                                    cmd.CommandTimeout = 0;
                                    object oRetCount = m_db.ExecuteScalar(cmd);
                                    // When several tables match, the caption of the last matching
                                    // table is the one reported.
                                    if (Convert.ToInt32(oRetCount) > 0)
                                    {
                                        ExistInFixdTables = true;
                                        sAssetCaption = sFixedTableCaption[j];
                                    }
                                }
                                if(ExistInFixdTables)
                                {
                                    objDeleteMaster.ErrorMessege = objDeleteMaster.ErrorMessege + @" Cannot delete record because, Fixed Asset exists in  "+ sAssetCaption + " .";
                                    objDeleteMaster.Deleted = false;
                                    logMessage.Append(@"Master->Id" + lstMasterId[i] + " Cannot be deleted because, Fixed Asset exists in  "+sAssetCaption+" .");
                                    logMessage.AppendLine();

                                    // A fixed asset still in use ends the whole request. The
                                    // rollback also undoes status updates already run for earlier
                                    // ids in this call, no queued document deletion runs, and
                                    // logMessage is not returned.
                                    m_Trans.Rollback();
                                    return objDeleteMaster;
                                }
                            }
                            FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "2"));
                            // The transaction, authorization, MRP, budget and product modifier
                            // messages replace ErrorMessege, while the unit, bin, other-master,
                            // scheme and price book messages append to it. logMessage keeps every
                            // reason in order.
                            if (iExistMasterTransCount > 0)
                            {
                                objDeleteMaster.ErrorMessege = " Cannot delete record because, Master record exist in the Transaction. ";
                                objDeleteMaster.Deleted = false;
                                logMessage.Append("Master->Id" + lstMasterId[i] + " Cannot be deleted because,Master record exist in the Transaction.");
                                logMessage.AppendLine();
                            }
                            if (bRecordIsPendingForAuthorization)
                            {
                                // Adding 1 makes a pending authorization block the record even
                                // when no transaction uses it; the MRP and budget checks below
                                // work the same way.
                                iExistMasterTransCount = iExistMasterTransCount + 1;
                                objDeleteMaster.ErrorMessege = " Cannot delete record because, Master record exist in the Pending Authorization";
                                objDeleteMaster.Deleted = false;
                                logMessage.Append("Master->Id" + lstMasterId[i] + " Cannot be deleted because,Master record exist in the Pending Authorization.");
                                logMessage.AppendLine();
                            }
                            if (bIsRecordUsedInMrpBoms)
                            {
                                iExistMasterTransCount = iExistMasterTransCount + 1;
                                objDeleteMaster.ErrorMessege = " Cannot delete record because, Master record exist in the Mrp Boms";
                                objDeleteMaster.Deleted = false;
                                logMessage.Append("Master->Id" + lstMasterId[i] + " Cannot delete record because, Master record exist in the Mrp Boms");
                                logMessage.AppendLine();
                            }
                            if (bRecordHavingBudgets)
                            {
                                iExistMasterTransCount = iExistMasterTransCount + 1;
                                objDeleteMaster.ErrorMessege = " Cannot delete record because, Master record exist in the budgeting";
                                objDeleteMaster.Deleted = false;
                                logMessage.Append("Master->Id" + lstMasterId[i] + " Cannot delete record because, Master record exist in the budgeting");
                                logMessage.AppendLine();
                            }
                            if (lstCallingMasterIds != null && lstCallingMasterIds.Count > 0)
                            {
                                iExistMasterTransCount = iExistMasterTransCount + lstCallingMasterIds.Count;
                                objDeleteMaster.ErrorMessege = objDeleteMaster.ErrorMessege + " Cannot delete record because, Master record exist in other Masters. ";
                                objDeleteMaster.Deleted = false;
                                logMessage.Append("Master->Id" + lstMasterId[i] + " Cannot be deleted because, Master record exist in other Masters. ");
                                logMessage.AppendLine();
                                // When both other masters and schemes refer to the record, the
                                // scheme list set below replaces this one in DeleteMasterDtls.
                                objDeleteMaster.DeleteMasterDtls = lstCallingMasterIds.ToArray();
                            }
                            if (lstSchemeMasterIds != null && lstSchemeMasterIds.Count > 0)
                            {
                                iExistMasterTransCount = iExistMasterTransCount + lstSchemeMasterIds.Count;
                                objDeleteMaster.ErrorMessege = objDeleteMaster.ErrorMessege + " Cannot delete record because, Master record exist in other Masters. ";
                                objDeleteMaster.Deleted = false;
                                logMessage.Append("Master->Id" + lstMasterId[i] + " Cannot be deleted because, Master record exist in other Masters. ");
                                logMessage.AppendLine();
                                objDeleteMaster.DeleteMasterDtls = lstSchemeMasterIds.ToArray();
                            }
                            // A product modifier usage raises iExistMasterTransCount, so the
                            // record does not reach the delete branch.
                            if (productModifierCount > 0)
                            {
                                iExistMasterTransCount = iExistMasterTransCount + 1;
                                objDeleteMaster.ErrorMessege = " Cannot delete record because, Master record exist in the Product Modifier. ";
                                objDeleteMaster.Deleted = false;
                                logMessage.Append("Master->Id" + lstMasterId[i] + " Cannot be deleted because,  Master record exist in the Product Modifier.");
                                logMessage.AppendLine();
                            }

                            FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "3"));
                            if (iExistsPriceBookCount > 0)
                            {
                                // This runs before the price book count is added, so the record is
                                // listed only when price books are its sole blocker and the CRM
                                // check returned false. For example, counts 0, no authorization,
                                // CRM false and price book count 2 add an entry with Name
                                // PriceBook.
                                if (!bRecordIsEditedInCRM && !bRecordIsPendingForAuthorization && iExistMasterTransCount == 0 && productModifierCount == 0)
                                {
                                    _IdNamePair = new IdNamePair();
                                    _IdNamePair.ID = lstMasterId[i];
                                    _IdNamePair.Name = "PriceBook";
                                    lstRestrictedMasterIdNamePair.Add(_IdNamePair);

                                }
                                iExistMasterTransCount = iExistMasterTransCount + iExistsPriceBookCount;
                                objDeleteMaster.ErrorMessege = objDeleteMaster.ErrorMessege + " Cannot delete record because, Master record exist in price Boook. ";
                                objDeleteMaster.Deleted = false;
                                logMessage.Append("Master->Id" + lstMasterId[i] + " Cannot be deleted because,  Master record exist in price Boook. ");
                                logMessage.AppendLine();
                                // ErrorNo -2 flags a price book block for the whole response and
                                // keeps the later success code from overwriting it.
                                objDeleteMaster.ErrorNo = -2;
                            }
                            FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name,"4"));


                            // The record is deleted only when every check above left the counter
                            // at 0.
                            if (iExistMasterTransCount == 0)
                            {
                                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "4.1"));
                                // Deleted and ErrorMessege are overwritten for each deletable
                                // record, so Deleted ends up reflecting the last record in
                                // lstMasterId. Earlier blocked ids still appear through
                                // logMessage.
                                objDeleteMaster.Deleted = true;
                                objDeleteMaster.DeleteMasterDtls = lstCallingMasterIds.ToArray();
                                objDeleteMaster.ErrorMessege = "";
                                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "4.2"));
                                // Records are soft-deleted by setting iStatus 5. The
                                // iMasterId>LastDefRecordId condition also keeps default records
                                // untouched at the SQL level.
                                string sQuery = string.Format(@" Update {0} set iStatus=5 ,iModifiedBy={2},
                                                                    iModifiedDate={3}
                                                                    where iMasterId={1} and iMasterId>{5}", strMasterTableName, lstMasterId[i], iUserId, lTimeStamp, iLocationId, LastDefRecordId);
                                cmd = m_db.GetSqlStringCommand(sQuery);
                                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "4.3     "+sQuery));
                                cmd.CommandTimeout = 0;
                                // Runs inside m_Trans, so it is undone if a later step rolls back.
                                m_db.ExecuteNonQuery(cmd, m_Trans);
                                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "4.3 executed"));
                                // Recorded so the success code in ErrorNo can be set after the
                                // commit.
                                lstDeletedMasterIds.Add(lstMasterId[i]);

                                #region Mongo DB Status Entry
                                // IsMongoEnabled sets the field bEnableMongo. When Mongo is off,
                                // the Google Drive branch runs instead if bGoogleDriveEnable is
                                // true.
                                bEnableMongo = IsMongoEnabled(iCompanyId, ref sMsg);
                                if(bEnableMongo)
                                {
                                    sCompanyCodeforMongo = FConvert.CompanyCodeFromId(iCompanyId);
                                    FMongoDb objMongoDb = new FMongoDb(sCompanyCodeforMongo, ref sMsg);
                                    // A Mongo connection message ends the call here, before
                                    // m_Trans commits, and that message becomes ErrorMessege.
                                    if(sMsg.Length>0)
                                    {
                                        objDeleteMaster.ErrorMessege = sMsg;
                                        return objDeleteMaster;
                                    }
                                    DbCommand cmdMongo = null;
                                    List<IdNamePair> lstMasterValues = new List<IdNamePair>();

                                    // Finds the fields of this master type whose data type id is 7
                                    // or 10, with the table storing each. Each field's value for
                                    // the current record is read below.
                                    string sMasterFieldsQuery = string.Format(string.Format(@"select sFieldName,sTableName from vmuCore_MasterFields 
                                    join cCore_MasterTables on cCore_MasterTables.iTableId=vmuCore_MasterFields.iTableId where iMasterId ={0} and iDataTypeId in (7,10)", iMasterTypeId));

                                    cmdMongo = m_db.DbProviderFactory.CreateCommand();
                                    cmdMongo.CommandText = sMasterFieldsQuery;
                                    cmdMongo.CommandTimeout = 0;
                                    using (IDataReader reader = m_db.ExecuteReader(cmdMongo))
                                    {
                                        while (reader.Read())
                                        {
                                            lstMasterValues.Add(new IdNamePair { Name = Convert.ToString(reader["sFieldName"]), Tag = Convert.ToString(reader["sTableName"]) });
                                        }
                                        reader.Close();
                                    }

                                    if (lstMasterValues?.Count > 0)
                                    {
                                        for (int j = 0; j < lstMasterValues.Count; j++)
                                        {
                                            // Reads the stored value of one such field for the
                                            // current record.
                                            sMasterFieldsQuery = string.Format(string.Format(@"select {0} from {1} with (readuncommitted) where iMasterId={2}", lstMasterValues[j].Name, Convert.ToString(lstMasterValues[j].Tag), lstMasterId[i]));

                                            cmdMongo = m_db.DbProviderFactory.CreateCommand();
                                            cmdMongo.CommandText = sMasterFieldsQuery;
                                            cmdMongo.CommandTimeout = 0;
                                            // sGuid is declared inside the loop body, so each
                                            // queued lambda captures its own value, not the last
                                            // one read. An empty value queues nothing.
                                            string sGuid = Convert.ToString(m_db.ExecuteScalar(cmdMongo));

                                            // External documents are deleted only after the
                                            // transaction is committed.
                                            if (!string.IsNullOrEmpty(sGuid)) lstPendingDocDeletes.Add(() => objMongoDb.DeleteDocFromMongo(sGuid));
                                        }
                                    }

                                } 
                                #endregion
                                else if(bGoogleDriveEnable)
                                {
                                    sCompanyCodeforMongo = FConvert.CompanyCodeFromId(iCompanyId);
                                    GoogleDriveFilesRepository objGoogleDrive = new GoogleDriveFilesRepository();
                                    // Nothing in this branch sets sMsg, so it still holds whatever
                                    // IsMongoEnabled and the earlier calls in this iteration left
                                    // in it.
                                    if (sMsg.Length > 0)
                                    {
                                        objDeleteMaster.ErrorMessege = sMsg;
                                        return objDeleteMaster;
                                    }
                                    DbCommand cmdMongo = null;
                                    List<IdNamePair> lstMasterValues = new List<IdNamePair>();

                                    // Same field lookup as the Mongo branch; here each stored
                                    // value is treated as a file name.
                                    string sMasterFieldsQuery = string.Format(string.Format(@"select sFieldName,sTableName from vmuCore_MasterFields 
                                    join cCore_MasterTables on cCore_MasterTables.iTableId=vmuCore_MasterFields.iTableId where iMasterId ={0} and iDataTypeId in (7,10)", iMasterTypeId));

                                    cmdMongo = m_db.DbProviderFactory.CreateCommand();
                                    cmdMongo.CommandText = sMasterFieldsQuery;
                                    cmdMongo.CommandTimeout = 0;
                                    using (IDataReader reader = m_db.ExecuteReader(cmdMongo))
                                    {
                                        while (reader.Read())
                                        {
                                            lstMasterValues.Add(new IdNamePair { Name = Convert.ToString(reader["sFieldName"]), Tag = Convert.ToString(reader["sTableName"]) });
                                        }
                                        reader.Close();
                                    }

                                    if (lstMasterValues?.Count > 0)
                                    {
                                        for (int j = 0; j < lstMasterValues.Count; j++)
                                        {
                                            sMasterFieldsQuery = string.Format(string.Format(@"select {0} from {1} with (readuncommitted) where iMasterId={2}", lstMasterValues[j].Name, Convert.ToString(lstMasterValues[j].Tag), lstMasterId[i]));

                                            cmdMongo = m_db.DbProviderFactory.CreateCommand();
                                            cmdMongo.CommandText = sMasterFieldsQuery;
                                            cmdMongo.CommandTimeout = 0;
                                            string sFileName = Convert.ToString(m_db.ExecuteScalar(cmdMongo));

                                            // Same deferred pattern as the Mongo branch, keyed by
                                            // the stored file name and GoogleDriveUserName.
                                            if (!string.IsNullOrEmpty(sFileName)) lstPendingDocDeletes.Add(() => objGoogleDrive.DeleteFileFromGoogleDrive(sFileName, GoogleDriveUserName));
                                        }
                                    }

                                }

                                // The socket notification is sent for each deleted record inside
                                // the loop, before m_Trans commits.
                                if (Pronghorn.BL.ProngHorn.USESOCKET(iCompanyId) && Pronghorn.BL.ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled)
                                {
                                    Pronghorn.BL.ProngHorn.DeleteMaster(iMasterTypeId, lstMasterId[i], iCompanyId);
                                }
                                // An empty name means no revision table is updated, and only the
                                // main table changes.
                                string strRevisionTable = GetRevisionMasterName(iMasterTypeId, iCompanyId, ref sMasterName);
                                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "4.4"));
                                if (strRevisionTable != "")
                                {
                                    FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "4.5"));
                                    // The revision row gets the same status, user and timestamp as
                                    // the main row, inside the same transaction.
                                    sQuery = string.Format(@" Update {0} set iStatus=5 ,iModifiedBy={2},
                                                                    iModifiedDate={3}
                                                                    where iMasterId={1} and iMasterId>{5}", strRevisionTable, lstMasterId[i], iUserId, lTimeStamp, iLocationId, LastDefRecordId);
                                  
                                    cmd = m_db.GetSqlStringCommand(sQuery);
                                    FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "4.6    "+sQuery));
                                    cmd.CommandTimeout = 0;
                                    m_db.ExecuteNonQuery(cmd, m_Trans);
                                    FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "4.7    "));
                                }
                                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name,"5"));

                                Alert objAlert = new Alert();
                                // Marks the alerts tied to this record as deleted, using the
                                // shared m_db.
                                objAlert.UpdateAlertStatus(AlertStatus.Deleted, iUserId, 0, iMasterTypeId, lstMasterId[i], m_db);
                                //CreditLimitLocations AlertUpdate for Account
                                if (iMasterTypeId == (int)MasterType.BaseAccount)
                                {
                                    
                                    // sMasterName is passed as the message argument, so an error
                                    // caught inside UpdateCreditLimitAlerts ends up in the closing
                                    // audit message.
                                    UpdateCreditLimitAlerts(iCompanyId, AlertStatus.Deleted, iUserId, (int)MenuTypes.Accounts, (int)MenuParent.CreditLimitAccounts, lstMasterId[i],ref sMasterName);
                                }

                                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name,"6"));

                            }
                            else
                            {
                                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Transaction found " + iExistMasterTransCount));
                                // Blocked records are collected so they and their ancestors can be
                                // reset after the loop.
                                lstLockedMasterIds.Add(lstMasterId[i]);
                            }

                            FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "7"));
                        }

                        // && binds tighter than ||, so the reset runs when the locked count
                        // differs from the selected count, or when a locked id was not itself
                        // selected. For example, selected {10}, expanded {10, 11}, locked {11}:
                        // the counts match, but 11 is not in the selection.
                        if (lstLockedMasterIds?.Count > 0 && arrMasterId.Length != lstLockedMasterIds.Count || lstLockedMasterIds != null && lstLockedMasterIds.Except(arrMasterId).Count() > 0)
                        {
                            string lstUnionIds = string.Join(",", lstLockedMasterIds);
                            if (lstUnionIds?.Length > 0)
                            {
                                // The recursive query starts from the locked records in tree 0 and
                                // follows iParentId upward through tree iTreeId, then sets iStatus
                                // 0 on all of them. This way a parent group updated to 5 earlier
                                // in the loop is restored when one of its descendants could not be
                                // deleted.
                                string sQuery = string.Format(@"with r as (  
                                                  select bGroup,{0}.iMasterId, iParentId
		                                          from {1}TreeDetails  WITH(NOLOCK ReadUnCommitted)  
                                                  inner join {2} on {3}.iMasterId={4}TreeDetails.iMasterId  
                                                  where isnull({5}.iMasterId,0) in ({6}) and {7}TreeDetails.iTreeId = 0  --and {8}.iAccountType<>31   
     
                                                  union all  
                                                  select {9}.bGroup,pc.iMasterId, pc.iParentId
                                                  from r  
                                                  inner join {10}TreeDetails pc  WITH(NOLOCK ReadUnCommitted) on pc.iMasterId=r.iParentId   
                                                  inner join {11} on {12}.iMasterId=pc.iMasterId  
                                                  where pc.iTreeId = {13} --and {14}.iAccountType<>31   
    
                                               )
	                                           Update {15} set iStatus=0 where iMasterId in(
	                                           Select distinct iMasterId from r)", strMasterTableName, strMasterTableName, strMasterTableName, strMasterTableName, strMasterTableName, strMasterTableName, lstUnionIds, strMasterTableName,
                                                     strMasterTableName, strMasterTableName, strMasterTableName, strMasterTableName, strMasterTableName, iTreeId, strMasterTableName, strMasterTableName);
                                cmd = m_db.GetSqlStringCommand(sQuery);
                                m_db.ExecuteNonQuery(cmd, m_Trans);
                            }
                        }
                        // A single commit covers every status update and the ancestor reset made
                        // in this call.
                        m_Trans.Commit();

                        foreach (Action deleteDoc in lstPendingDocDeletes)
                        {
                            try
                            {
                                // Each queued deletion runs once. A failure is logged and the
                                // remaining deletions still run, while the committed status stays
                                // as it is.
                                deleteDoc();
                            }
                            catch (Exception exDoc)
                            {
                                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + exDoc.ToString()));
                            }
                        }

                        // The deleted-status code is set only when at least one record was updated
                        // and no price book block set ErrorNo to -2.
                        if (lstDeletedMasterIds?.Count > 0 && objDeleteMaster.ErrorNo != -2)
                        {
                            objDeleteMaster.ErrorNo = (int)AlertStatus.Deleted;
                        }
                    }
                    // When any record was blocked, the per-id log text becomes the returned
                    // message.
                    objDeleteMaster.ErrorMessege = logMessage.ToString().Length > 0 ? logMessage.ToString() : objDeleteMaster.ErrorMessege;
                    objDeleteMaster.RestrictedMasterIds = lstRestrictedMasterIdNamePair;
                    return objDeleteMaster;
                }
                catch (Exception e)
                {
                    FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + e.ToString()));
                    // Undoes every status update made so far in this call, and the exception
                    // message is returned in place of throwing.
                    m_Trans.Rollback();
                    objDeleteMaster.ErrorMessege = e.Message;
                    objDeleteMaster.Deleted = false;
                    return objDeleteMaster;
                }
                finally
                {                    
                    // Closing here happens before the audit entries are completed, so UpdateLog
                    // does not use this connection.
                    if (m_dbCon != null && m_dbCon.State == ConnectionState.Open)
                    {
                        m_dbCon.Close();
                    }
                    // The outcome message is "Record Deleted" only when both ErrorMessege and
                    // sMasterName are empty. Otherwise it is the error text followed by
                    // sMasterName.
                    if (IsAuditLogEnable && bDeleteAll && arrMasterId.Length > 0)
                    {
                        //Log for Selected ids
                        for (int i = 0; i < arrMasterId.Length; i++)
                        {
                            SecurityLog objAuditLog = new SecurityLog();
                            objAuditLog.RecordId = arrMasterId[i];
                            objAuditLog.ActionType = AuditActionType.OtherSuccess;
                            objAuditLog.Message = (sMasterName.Length > 0 || objDeleteMaster.ErrorMessege.Length > 0) ? objDeleteMaster.ErrorMessege + " " + sMasterName : "Record Deleted";

                            // Index i matches the start entry written for arrMasterId[i] at the
                            // top of the method.
                            objUtilities.UpdateLog(objAuditLog, iCompanyId, lstTempLogId[i], m_objCalType);

                        }
                    }
                    else
                    {
                        if (IsAuditLogEnable)
                        {
                            // Reuses the start entry's objLog and marks it with the outcome under
                            // the same log id.
                            objLog.ActionType = AuditActionType.OtherSuccess;
                            objLog.RecordId = arrMasterId[0];
                            objLog.Message = (sMasterName.Length > 0 || objDeleteMaster.ErrorMessege.Length > 0) ? objDeleteMaster.ErrorMessege + " " + sMasterName : "Record Deleted";
                            
                            objUtilities.UpdateLog(objLog, iCompanyId, iTempLogId, m_objCalType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets iStatus of the alert details that point at credit limit definitions of the account
        /// iRecordId, limited to the given screen and module. Errors are caught and reported
        /// through strMsg instead of being thrown.
        /// </summary>
        private void UpdateCreditLimitAlerts(int iCompanyId, AlertStatus iStatus, int iUserId, int iModuleId, int iScreenId, int iRecordId,ref string strMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            string strSQL = string.Empty;
            DbCommand cmd = null;
            try
            {
                #region "Update Alerts For Create Location"
                // The iUserId filter sits inside the SQL comment, so the update is not limited to
                // one user.
                strSQL = string.Format(@"update  mCore_AlertDetails set iStatus={0} from mCore_AlertDetails
                        inner join mCore_Alert on mCore_Alert.iAlertId =mCore_AlertDetails.iAlertId  
                        inner join mCore_DefineCreditLimitByFATag T on T.iId=mCore_AlertDetails.iRecordId
                        Where  iScreenId={1} and T.iAccountId={2} and  iModuleId= {3} --and mCore_AlertDetails.iUserId={4}", (int)iStatus, iScreenId, iRecordId, iModuleId, iUserId);
                cmd = m_db.GetSqlStringCommand(strSQL);
                // Called without m_Trans, so this update is not part of DeleteMaster's
                // transaction.
                m_db.ExecuteNonQuery(cmd);
                #endregion

            }
            catch (Exception e)
            {
                // DeleteMaster passes sMasterName here, so this message ends up in the closing
                // audit message.
                strMsg = e.Message;
            }
        }

    }
}
