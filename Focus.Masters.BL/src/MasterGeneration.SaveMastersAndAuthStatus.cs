/*
 * Saves master records, product modifiers and the authorization state of masters through the
 * Enterprise Library database held in m_db, which each method creates from a company id when it is
 * still null. SaveMasters is the main path. It checks unique constraints, then opens a connection
 * and transaction in the shared m_dbCon and m_Trans fields and writes the main, header and body
 * tables, trees, and attribute or asset copies. It commits, then opens a second transaction on the
 * same connection for authorization, auto-tree sorting and outlet correction before committing
 * again and updating the in-memory copy. SaveProductModifier replaces a product's modifier rows in
 * a single transaction. Several helpers run their commands without passing m_Trans, while
 * InsertRevisionData and ExecuteCRMUpdateDefaultFields need m_Trans to be open.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data.SqlTypes;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;


namespace Focus.Masters.BL
{
    /// <summary>
    /// To generate master and update same 
    /// </summary>
    public partial class MasterGeneration : IMaster
    {
        /// <summary>
        /// To save product modifier
        /// </summary>
        /// <param name="iProduct">Product id</param>
        /// <param name="arrProductModifierDetails">Modifier details to save</param>
        /// <param name="strError">Output error</param>
        /// <param name="iCompanyId">Company id </param>
        /// <returns>bool</returns>
        public bool SaveProductModifier(int iProduct, ProductModifierDetails[] arrProductModifierDetails, ref string strError,int iCompanyId)
        {

            // m_db is kept on the instance, so iCompanyId only matters the first time; later calls
            // reuse whichever company's database was created first.
            if (m_db == null)
            {
                //database instance
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            //connection
            m_dbCon = m_db.CreateConnection();
            try
            {
                string sqlCommand = string.Empty;
                // The timestamp is taken once, up front; it is written to mCore_Product only if at
                // least one modifier row is inserted.
                long lModifiedDate = new FDateTime().NowLong(m_objCalType);
                m_dbCon.Open();
                // The delete and the inserts share this transaction, so a failure in the inserts
                // also rolls back the delete and leaves the old modifiers in place.
                m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                DbCommand dCmd = null;

                // Both tables are cleared for the product before inserting, so the save replaces
                // everything; passing an empty array removes all of the product's modifiers.
                sqlCommand = string.Format(@"delete from mCore_ModifierIndexCaption where iMasterId={0};
                                               delete from mCore_ProductModifier where iMasterId={0};",iProduct);
                dCmd = m_db.GetSqlStringCommand(sqlCommand);
                dCmd.CommandTimeout = 0;
                int iRes = m_db.ExecuteNonQuery(dCmd,m_Trans);
                // Only a negative count stops the save here. Deleting zero rows, as for a product
                // that has no modifiers yet, continues normally.
                if (iRes < 0)
                {
                    m_Trans.Rollback();
                    // The "(D)" suffix separates a failure at the delete step from the generic
                    // "Problem saving" set in the catch block.
                    strError = "Problem saving(D)";
                    return false;
                }

                StringBuilder sb = new StringBuilder();

                // Every insert is appended to one batch. For example, two details holding 3 and 1
                // modifier rows give 2 caption inserts plus 4 modifier inserts, all sent in a
                // single command.
                for (int i = 0; i < arrProductModifierDetails.Length; i++)
                {
                    // The name is bound as @sModifierName{i}, where i is the position in the array
                    // rather than ModifierIndex, so the parameter loop below must walk the same
                    // array in the same order.
                    sqlCommand = string.Format(@"Insert into mCore_ModifierIndexCaption  
                                                                                (iMasterId,iModifierIndex,sModifierName,bModifier,bRestrictExtraModifier,iNoofChoices,iMinChoice)
                                                                                Values ( {0},{1},@sModifierName{2},{3},{4},{5},{6}) ;", iProduct,
                                                                                arrProductModifierDetails[i].ModifierIndex,
                                                                                i,
                                                                                Convert.ToByte(arrProductModifierDetails[i].IsMultipleModifier),
                                                                                Convert.ToByte(arrProductModifierDetails[i].RestrictExtraModifier),
                                                                                Convert.ToInt32(arrProductModifierDetails[i].MaxChoice),
                                                                                Convert.ToInt32(arrProductModifierDetails[i].MinChoice));
                    sb.Append(sqlCommand);
                    // ProductModifiers must be non-null for every detail, because its Length is
                    // read directly. Each row's iRowIndex is its position j within that detail.
                    for (int j = 0; j < arrProductModifierDetails[i].ProductModifiers.Length; j++)
                    {
                        sqlCommand = string.Format(@"Insert into mCore_ProductModifier  
                                                                                (iMasterId
                                                                                ,iModifierIndex
                                                                                ,iRowIndex
                                                                                ,iProductId
                                                                                ,iUnitId
                                                                                ,dQuantity
                                                                                ,bDefault
                                                                                ,bNotChargeable)
                                                                                Values ( {0},{1},{2},{3},{4},{5},{6},{7}) ;", iProduct,
                                                                                arrProductModifierDetails[i].ModifierIndex,
                                                                                j,
                                                                                arrProductModifierDetails[i].ProductModifiers[j].ProdModifier,
                                                                                arrProductModifierDetails[i].ProductModifiers[j].Unit,
                                                                                arrProductModifierDetails[i].ProductModifiers[j].Quantity,
                                                                                Convert.ToByte(arrProductModifierDetails[i].ProductModifiers[j].Default),
                                                                                Convert.ToByte(arrProductModifierDetails[i].ProductModifiers[j].Notchargeable));
                        sb.Append(sqlCommand);
                    }
                }
                // The batch is empty only when the array is empty. In that case just the deletes
                // are committed, and iModifiedDate is left unchanged.
                if (sb.Length > 0)
                {
                    dCmd = m_db.GetSqlStringCommand(sb.ToString());
                    for (int i = 0; i < arrProductModifierDetails.Length; i++)
                    {
                        // One parameter is added per detail to match the placeholders in the
                        // batch; a null ModifierName is stored as an empty string.
                        m_db.AddInParameter(dCmd, "@sModifierName" + i, DbType.String, arrProductModifierDetails[i].ModifierName ?? string.Empty);
                    }
                    dCmd.CommandTimeout = 0;
                    int jRes = m_db.ExecuteNonQuery(dCmd, m_Trans);
                    sqlCommand = string.Format(
                    @"update mCore_Product set iModifiedDate={0} where iMasterId={1}"
                    , lModifiedDate
                    , iProduct);
                    dCmd = m_db.GetSqlStringCommand(sqlCommand);
                    m_db.ExecuteNonQuery(dCmd, m_Trans);
                }

                // Commit happens only after the delete, the batch and the date update have all run
                // without throwing.
                m_Trans.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // The full exception goes to the log file named by strImportLogBC, while the
                // caller gets only a generic message through strError.
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                    DateTime.Now, MethodBase.GetCurrentMethod().Name, ("Errro: " + ex.ToString())));
                m_Trans.Rollback();
                strError = "Problem saving";
                return false;
            }
            finally
            {
                // The connection is disposed on every exit, including the early return after a
                // failed delete.
                if (m_dbCon != null)
                    m_dbCon.Dispose();
            }
        }

        /// <summary>
        /// Function to Check authorization Exists or not for a document
        /// </summary>
        /// <param name="iMasterTypeId"></param>
        /// <returns></returns>
        private bool AuthorizationExists(int iMasterTypeId)
        {
            object objResult = null;

            // The active, not-deleted authorization rows of type 1 are matched against
            // iDocumentId, which here is compared with the master type id.
            string strCheckAuthorized = string.Format(@" Select iAuthorizationId from mCore_Authorization_0  With (ReadUncommitted) 
                    where iAuthorizationType=1 and iDocumentId={0} and isnull(bMarkDeleted,0)=0 and bActive=1 ", iMasterTypeId);
            DbCommand CmdAuthorized = null;

            if (m_db == null)
            {
                //database instance
                m_db = DatabaseWrapper.GetDatabase(m_iCompanyId, -1, false);
            }

            CmdAuthorized = m_db.DbProviderFactory.CreateCommand();
            CmdAuthorized = m_db.GetSqlStringCommand(strCheckAuthorized);
            CmdAuthorized.CommandTimeout = 0;

            // This runs without m_Trans. ExecuteScalar returns the first column of the first row,
            // so any matching row makes the method return true.
            objResult = m_db.ExecuteScalar(CmdAuthorized);

            // Both null (no row found) and DBNull (a NULL id) count as no authorization.
            return objResult != DBNull.Value && objResult != null ? true : false;
        }

        /// <summary>
        /// Get authorization Status for a Master tran
        /// </summary>
        /// <param name="strMasterName">Master table name</param>
        /// <param name="iMasterId">Master id value</param>
        /// <returns>Authorization status</returns>
        public Int16 GetAuthStatus(string strMasterName, int iMasterId)
        {
            // The table name is bracket-quoted. The master id is formatted into the text as an
            // integer.
            string strSQL = string.Format(@" select iAuthStatus from {0} where  iMasterId={1} ", QuoteTableName(strMasterName), iMasterId);
            DbCommand cmd = null;

            if (m_db == null)
            {
                //database instance
                m_db = DatabaseWrapper.GetDatabase(m_iCompanyId, -1, false);
            }

            cmd = m_db.DbProviderFactory.CreateCommand();
            cmd = m_db.GetSqlStringCommand(strSQL);
            cmd.CommandTimeout = 0;

            // If there is no row, ExecuteScalar gives null and Convert.ToInt16 turns that into 0.
            // A NULL iAuthStatus comes back as DBNull, which Convert.ToInt16 cannot convert and
            // throws on.
            return Convert.ToInt16(m_db.ExecuteScalar(cmd));
        }

        /// <summary>
        /// Quotes a master table name for use as a SQL identifier
        /// </summary>
        /// <param name="strTableName">Master table name</param>
        /// <returns>Quoted identifier</returns>
        private static string QuoteTableName(string strTableName)
        {
            // QuoteIdentifier wraps the name in brackets and doubles any closing bracket, for
            // example mCore_Product becomes [mCore_Product]. A dotted name such as a.b becomes one
            // identifier, not a schema and a table.
            return new SqlCommandBuilder().QuoteIdentifier(strTableName);
        }

        /// <summary>
        /// Function to delete currently active auth record and to update the authstatus of master tran record to 0.
        /// then new record get created.
        /// </summary>
        /// <param name="iMasterTypeId">Master type id</param>
        /// <param name="strMasterName">Master table</param>
        /// <param name="iMasterId">Master id</param>
        /// <param name="strerror">Output error</param>
        private void DeleteAndUpdateExistAuthRecords(int iMasterTypeId, string strMasterName, int iMasterId, ref string strerror)
        {
            
            try
            {
                // Earlier authorization records of this master are marked inactive rather than
                // deleted, and they stay in tCore_MasterAuth.
                string strSQL = string.Format(@" update tCore_MasterAuth set bInActive=1 where iMasterId={0} and iMasterTypeId={1}", iMasterId, iMasterTypeId);
                DbCommand cmd = null;

                if (m_db == null)
                {
                    //database instance
                    m_db = DatabaseWrapper.GetDatabase(m_iCompanyId, -1, false);
                }

                cmd = m_db.DbProviderFactory.CreateCommand();
                cmd = m_db.GetSqlStringCommand(strSQL);
                cmd.CommandTimeout = 0;
                // Neither update passes m_Trans. If the second update fails, the first one is not
                // undone here.
                m_db.ExecuteNonQuery(cmd);

                // Setting iAuthStatus to 0 resets the master before SaveMasters requests
                // authorization again.
                strSQL = string.Format(@"update {0} set iAuthStatus=0 where iMasterId={1}", QuoteTableName(strMasterName), iMasterId);
                cmd = m_db.DbProviderFactory.CreateCommand();
                cmd = m_db.GetSqlStringCommand(strSQL);
                cmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(cmd);
            }
            catch (Exception excep)
            {
                // Only the message is returned. SaveMasters uses any non-empty text here to skip
                // the new authorization request.
                strerror = excep.Message;
            }
           
        }

        /// <summary>
        /// To save master detail
        /// </summary>
        /// <param name="objMasterDataInfo">Master data to save</param>
        /// <param name="iCompanyId">Company id</param>
        /// <param name="iLanguageId">language id</param>
        /// <param name="iAltLanguageId">Alternate language id</param>
        /// <param name="UserId">User id</param>
        /// <returns>Unique constraints and error messages</returns>
        public UniqueConstraintsReturnMessege SaveMasters(MasterDataInfo objMasterDataInfo, int iCompanyId, int iLanguageId, int iAltLanguageId, int UserId)
        {

            // -1 marks the status as not yet read. If neither authorization branch reads it, it is
            // fetched after the final commit.
            int iAuthStatus = -1;
            m_iLanguageId = iLanguageId;
            m_iAltLanguageId = iAltLanguageId;

            UniqueConstraintsReturnMessege objRetMsg = new UniqueConstraintsReturnMessege();
            objRetMsg.ErrorMessege = "";
            objRetMsg.IncrementalMessege = "";
            // Save starts as true; every failure path below sets it to false before returning.
            objRetMsg.Save = true;
            bool bAuthorized = false;
            //database instance
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            
            string strError = "";

            // The sync table is prepared before the uniqueness check and before any transaction is
            // opened.
            CreateSyncTable();

            if (objRetMsg.ErrorMessege.Length > 0)
                return objRetMsg;

            // A MasterId of 0 means a new record. InsertMainTableData later assigns the generated
            // id through its ref argument.
            int iMasterId = objMasterDataInfo.MasterTreeInfo.MasterId;

            // The checker's result replaces objRetMsg, so the messages initialised above only
            // matter if no later result replaces them.
            objRetMsg = CheckUniqueContraints(objMasterDataInfo.MasterTreeInfo.TreeId, objMasterDataInfo.UniqueConstraints, objMasterDataInfo.MasterTreeInfo.MasterId, objMasterDataInfo.MasterTreeInfo.MasterTypeId, iCompanyId);

            if (objRetMsg.ErrorMessege != null && objRetMsg.ErrorMessege.Length > 0)
            {
                objRetMsg.Save = false;
                return objRetMsg;
            }

            // Exist means another record already holds a value that must be unique, so nothing is
            // written.
            if (objRetMsg.Exist) 
            {
                objRetMsg.Save = false;
                return objRetMsg;
            }

            StringBuilder sbQuery = new StringBuilder();
            StringBuilder sbSave = new StringBuilder();
            StringBuilder sbColumn = new StringBuilder();
            // The local dbCon keeps a reference to the connection created here, and the finally
            // block disposes it independently of m_dbCon.
            DbConnection dbCon = m_dbCon = m_db.CreateConnection();
            try
            {
                m_dbCon.Open();
                // This first transaction covers all data writes up to the CRM default-field
                // update.
                m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                GetSyncValue();

                string strID = "";
                
                // Auto-numbered fields are filled in only for non-group records. A null field list
                // together with text in strID is treated as an error.
                if (!objMasterDataInfo.bGroup)
                {
                    FieldProperties[] autoNumberFields = CheckIncrementOnSave(objMasterDataInfo,iMasterId ,ref strID, iCompanyId);
                    if (autoNumberFields == null && strID.Length > 0)
                    {
                        objRetMsg.ErrorMessege = strID;
                        objRetMsg.Save = false;
                        return objRetMsg;
                    }
                    if ((autoNumberFields != null) && (autoNumberFields.Length != 0))
                    {
                        // RefillIncrementValue can change objMasterDataInfo through ref. When it
                        // reports a generated value, that value is passed back to the caller as
                        // IncrementalMessege.
                        ReturnMessege objMsg = RefillIncrementValue(ref objMasterDataInfo, autoNumberFields);
                        if (objMsg.ErrorMessege.Length > 0)
                        {
                            m_Trans.Rollback();
                            objRetMsg.ErrorMessege = objMsg.ErrorMessege;
                            objRetMsg.Save = false;
                            return objRetMsg;
                        }
                        else if (objMsg.Saved && objMsg.Value != null && objMsg.Value.Length > 0)
                        {
                            objRetMsg.IncrementalMessege = objMsg.Value;
                        }
                    }
                }
                //get language
                m_iDefLangId = (byte)GetDefaultLangId(iCompanyId);
                // bInsert records that a new main row was created. After the first commit it
                // selects the new-record authorization path.
                bool bInsert = false;
                ProductAddParam objProdAddParam = new ProductAddParam();
                // Header and body writes get iMasterId as it stands when they run, so they receive
                // a new record's id only if the default main table comes earlier in MasterData.
                for (int i = 0; i < objMasterDataInfo.MasterData.Length; i++)
                {
                    if (objMasterDataInfo.MasterData[i].TableType == false)
                    {
                        if (objMasterDataInfo.MasterData[i].Default)
                        {
                            if (iMasterId == 0)
                            {
                                bInsert = true;
                                // On a successful insert, iMasterId is set to the new id, and that
                                // id is used by every step that follows.
                                strError = InsertMainTableData(i, objMasterDataInfo, ref iMasterId);
                                objRetMsg.MasterId = iMasterId;
                                if (strError.Trim().Length > 0)
                                {
                                    m_Trans.Rollback();
                                    objRetMsg.ErrorMessege = strError;
                                    objRetMsg.Save = false;
                                    return objRetMsg;
                                }
                            }
                            else
                            {
                                // m_bUpdateMode stays set for the rest of the call. It decides
                                // tree handling in later loop passes and the authorization path
                                // after the commit.
                                m_bUpdateMode = true;
                                if (objMasterDataInfo.CreateNewRevision)
                                {
                                    long lModifiedDate = new FDateTime().NowLong(m_objCalType);
                                    // The revision row is written inside the transaction before
                                    // UpdateMainTableData runs, so it is rolled back together with
                                    // any failed update.
                                    InsertRevisionData(objMasterDataInfo.MasterTreeInfo.MasterTypeId, iMasterId, objMasterDataInfo.RevisionDate);
                                }
                                strError = UpdateMainTableData(i, objMasterDataInfo, iMasterId, iCompanyId, UserId);

                                if (strError.Trim().Length > 0)
                                {
                                    m_Trans.Rollback();
                                    objRetMsg.ErrorMessege = strError;
                                    objRetMsg.Save = false;
                                    return objRetMsg;
                                }
                            }
                        }
                        else
                        {
                            strError = InsertHeaderData(i, objMasterDataInfo, iMasterId, iCompanyId, UserId);
                            if (strError.Trim().Length > 0)
                            {
                                m_Trans.Rollback();
                                objRetMsg.ErrorMessege = strError;
                                objRetMsg.Save = false;
                                return objRetMsg;
                            }
                        }
                    }
                    else
                    {
                        // Only body tables that are tree tables get extra tree handling; the rest
                        // just go through InsertBodyData.
                        bool bTreeTable = IsTreeTable(objMasterDataInfo.MasterTreeInfo.MasterTypeId, objMasterDataInfo.MasterData[i].TableName);
                        if (bTreeTable)
                        {
                            // Tree rows are framed only when the main record was not updated
                            // during this call.
                            if (!m_bUpdateMode)
                                FrameTreeData(objMasterDataInfo.MasterTreeInfo.MasterTypeId, "m" + objMasterDataInfo.MasterTreeInfo.Module + "_" + objMasterDataInfo.MasterTreeInfo.MasterName, objMasterDataInfo.MasterData[i].TableName, iMasterId, objMasterDataInfo.MasterTreeInfo.TreeId, objMasterDataInfo.MasterData[i], ref strError);
                        }
                        // Appending lets an error from FrameTreeData and one from InsertBodyData
                        // both trigger the rollback below.
                        strError = strError + InsertBodyData(i, objMasterDataInfo, iMasterId, iCompanyId);
                        if (bTreeTable)
                        {
                            if (m_bUpdateMode)
                            {
                                // Inside the update-mode branch this condition holds only when the
                                // data is a group, so tree tab data is propagated only for edited
                                // groups.
                                if (!m_bUpdateMode || objMasterDataInfo.bGroup)
                                    PropagateTreeTabData(objMasterDataInfo.MasterTreeInfo.MasterTypeId, objMasterDataInfo.bGroup, "m" + objMasterDataInfo.MasterTreeInfo.Module + "_" + objMasterDataInfo.MasterTreeInfo.MasterName, objMasterDataInfo.MasterData[i].TableName, iMasterId, objMasterDataInfo.MasterTreeInfo.TreeId, ref strError);
                            }
                        }
                        if (strError.Trim().Length > 0)
                        {
                            m_Trans.Rollback();
                            objRetMsg.ErrorMessege = strError;
                            objRetMsg.Save = false;
                            return objRetMsg;
                        }
                    }
                }

                // For non-group records the document code follows m + Module + _ + MasterName. For
                // example, Module Core and MasterName Product give mCore_Product.
                if (!objMasterDataInfo.MasterTreeInfo.IsGroup)
                {
                    string strDocCode = string.Format("m{0}_{1}", objMasterDataInfo.MasterTreeInfo.Module, objMasterDataInfo.MasterTreeInfo.MasterName);
                    //save automatic tree
                    objRetMsg = CreateAutoTree(strDocCode, objMasterDataInfo.MasterTreeInfo.MasterTypeId, iMasterId, iCompanyId);
                    // CreateAutoTree's result replaces objRetMsg, so any IncrementalMessege set
                    // earlier is not carried forward past this point.
                    if (objRetMsg.ErrorMessege != null && objRetMsg.ErrorMessege.Trim().Length > 0)
                    {
                        m_Trans.Rollback();
                        objRetMsg.Save = false;
                        return objRetMsg;
                    }
                }

                // AddGroup and its SelectedRows must be non-null, because Length is read directly.
                if (objMasterDataInfo.AddGroup.SelectedRows.Length > 0)
                {
                    strError = SaveSelectedRows(iMasterId, objMasterDataInfo);
                    if (strError.Trim().Length > 0)
                    {
                        m_Trans.Rollback();
                        objRetMsg.ErrorMessege = strError;
                        objRetMsg.Save = false;
                        return objRetMsg;
                    }
                }

                // Attributes are handled only for master type 2 with a non-empty attribute list.
                if ((objMasterDataInfo.MasterTreeInfo.MasterTypeId == 2) 
                    && (objMasterDataInfo.ProdAttributes != null) 
                    && (objMasterDataInfo.ProdAttributes.Length > 0))
                {
                    if (bWriteLog)
                        FConvert.LogFile(string.Format("{0}MasterLogBC.txt", strCompCode), string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "SaveMaster", "Attributes found"));
                    // A false return rolls back in the else branch below. A true return can still
                    // carry an error in strError, which is checked next.
                    if (SaveMasterAttrInLoop(objMasterDataInfo, m_strName, m_strCode, ref strError, iCompanyId, iMasterId, UserId))
                    {
                        if (bWriteLog)
                            FConvert.LogFile(string.Format("{0}MasterLogBC.txt", strCompCode), string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "SaveMaster", "After save atributes"));
                        if (strError.Length > 0)
                        {
                            m_Trans.Rollback();
                            objRetMsg.ErrorMessege = strError;
                            objRetMsg.Save = false;
                            return objRetMsg;
                        }

                        // Existing attributes are deleted and rewritten. One check after both
                        // calls catches an error from either.
                        DeleteAttributes(iMasterId, ref strError);
                        SaveAttributes(objMasterDataInfo.ProdAttributes, iMasterId, ref strError);
                        if (strError.Length > 0)
                        {
                            m_Trans.Rollback();
                            objRetMsg.ErrorMessege = strError;
                            objRetMsg.Save = false;
                            return objRetMsg;
                        }

                        // The attribute map is rebuilt from the ids in m_lstMasterId, which is
                        // read after SaveMasterAttrInLoop has run.
                        DeleteProdAttributesMap(iMasterId, ref strError);
                        SaveProdAttributesMap(m_lstMasterId, iMasterId, ref strError);
                        if (strError.Length > 0)
                        {
                            m_Trans.Rollback();
                            objRetMsg.ErrorMessege = strError;
                            objRetMsg.Save = false;
                            return objRetMsg;
                        }
                    }
                    else
                    {
                        m_Trans.Rollback();
                        objRetMsg.ErrorMessege = strError;
                        objRetMsg.Save = false;
                        return objRetMsg;
                    }
                }
                else if ((objMasterDataInfo.MasterTreeInfo.MasterTypeId == 601) 
                    && (objMasterDataInfo.CreateDiffAssetsForEachQty) && (objMasterDataInfo.iNoOfAssets > 1))
                {
                    if (SaveMasterAssetsInLoop(objMasterDataInfo, m_strName, m_strCode, ref strError, iCompanyId, UserId))
                    {
                        // The quantity update uses m_lstMasterId together with the id of the
                        // record saved above.
                        UpdateFixedAssetQty(m_lstMasterId, iMasterId, ref strError);
                        if (strError.Length > 0)
                        {
                            m_Trans.Rollback();
                            objRetMsg.ErrorMessege = strError;
                            objRetMsg.Save = false;
                            return objRetMsg;
                        }
                    }
                    else
                    {
                        if (m_Trans != null)
                            m_Trans.Rollback();
                        objRetMsg.ErrorMessege = strError;
                        objRetMsg.Save = false;
                        return objRetMsg;
                    }
                }

                //make required correction to replenishment and classification data
                if (objMasterDataInfo.MasterTreeInfo.MasterTypeId == 2)
                {
                    // This correction runs inside the first transaction and reports no error.
                    CorrectReplenishmentAndClassificationData(iMasterId);
                }
                
                // The one saved id is placed at DestinationRowSequenceId under ParentId in each
                // tree listed in TreeIds, and a failure in any tree rolls everything back.
                if (objMasterDataInfo.InsertAt)
                {
                    List<int> iMasterIdList = new List<int>();
                    iMasterIdList.Add(iMasterId);
                    for (int i = 0; i < objMasterDataInfo.TreeIds.Length; i++)
                    {
                        ReturnMessege objMg = InsertAtSelectedRows(objMasterDataInfo.MasterTreeInfo.MasterName, objMasterDataInfo.MasterTreeInfo.Module, objMasterDataInfo.TreeIds[i], iMasterIdList.ToArray(), objMasterDataInfo.DestinationRowSequenceId, objMasterDataInfo.MasterTreeInfo.ParentId, iCompanyId);
                        if (objMg != null && objMg.ErrorMessege != null && objMg.ErrorMessege.Length > 0)
                        {
                            m_Trans.Rollback();
                            objRetMsg.Save = false;
                            strError = objMg.ErrorMessege;
                            objRetMsg.ErrorMessege = strError;
                            return objRetMsg;
                        }
                    }
                }
                // This tests the incoming MasterId, not iMasterId, so only new records run the CRM
                // default-field procedure. strID is reused to hold its error.
                if (objMasterDataInfo.MasterTreeInfo.MasterId == 0)
                {
                    ExecuteCRMUpdateDefaultFields(objMasterDataInfo.MasterTreeInfo.MasterTypeId, iMasterId, ref strID);
                    if (strID.Length > 0)
                    {
                        m_Trans.Rollback();
                        objRetMsg.ErrorMessege = strID;
                        objRetMsg.Save = false;
                        return objRetMsg;
                    }
                }
                // All data is committed here, and later failures cannot undo it. The new
                // transaction uses the provider's default isolation level rather than
                // ReadUncommitted.
                m_Trans.Commit();
                m_Trans = m_dbCon.BeginTransaction();
                if (bInsert)
                {
                    // A new record whose master type has active authorization is sent for
                    // authorization. Otherwise it is marked with status 1 on both the master and
                    // the CRM side.
                    if (AuthorizationExists(objMasterDataInfo.MasterTreeInfo.MasterTypeId))
                    {
                        //get status of last operation
                        Authorization objAuthorization = new Authorization(new FDateTime().LongToInt(new FDateTime().NowLong(m_objCalType)));
                        //this is to check whether tran exist in auth area .
                        int iTranId = 0;
                        // This passes m_Trans by ref so that the authorization rows are written in
                        // the second transaction.
                        objAuthorization.GetMasterAuthorization(objMasterDataInfo.MasterTreeInfo.MasterTypeId, iMasterId, iCompanyId, ref m_Trans, ref iTranId, ref strError, 0);
                        bAuthorized = true;
                    }
                    else
                    {
                        Authorization objAuthorization = new Authorization();
                        objAuthorization.m_iMasterTypeId = objMasterDataInfo.MasterTreeInfo.MasterTypeId;
                        objAuthorization.m_iCompanyId = iCompanyId;
                        objAuthorization.SetMasterAuthStatus(iMasterId, 1, iCompanyId, ref m_Trans, ref strError);
                        objAuthorization.UpdateCRMAuthStatus(objAuthorization.m_iMasterTypeId, iMasterId, 1, ref m_Trans, ref strError);
                    }
                }
                if (m_bUpdateMode)
                {
                    if (AuthorizationExists(objMasterDataInfo.MasterTreeInfo.MasterTypeId))
                    {
                        iAuthStatus = GetAuthStatus("m" + objMasterDataInfo.MasterTreeInfo.Module + "_" + objMasterDataInfo.MasterTreeInfo.MasterName, iMasterId);
                        // When the stored status is 2 or 4, earlier records are deactivated and
                        // authorization is requested again. Any other status goes through the undo
                        // path below.
                        if (iAuthStatus == 2 || iAuthStatus == 4)
                        {

                            string strMsg = string.Empty;
                            DeleteAndUpdateExistAuthRecords(objMasterDataInfo.MasterTreeInfo.MasterTypeId, "m" + objMasterDataInfo.MasterTreeInfo.Module + "_" + objMasterDataInfo.MasterTreeInfo.MasterName, iMasterId, ref strMsg);
                            // If the reset reported an error, authorization is not re-requested
                            // and bAuthorized stays false. The error is only logged.
                            if (strMsg.Length == 0)
                            {
                                Authorization objAuthorization = new Authorization(new FDateTime().LongToInt(new FDateTime().NowLong(m_objCalType)));
                                //this is to check whether tran exist in auth area .
                                int iTranId = 0;
                                objAuthorization.GetMasterAuthorization(objMasterDataInfo.MasterTreeInfo.MasterTypeId, iMasterId, iCompanyId, ref m_Trans, ref iTranId, ref strError, 0);
                                bAuthorized = true;

                            }
                            else
                            {
                                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, ("Error: " + strMsg)));
                            }

                        }
                        else
                        {
                            //Check and update the status where record is not found as in auth area and just add to the record.
                            CheckAndInsertRecordForUndoAuth(objMasterDataInfo.MasterTreeInfo.MasterTypeId, new FDateTime().LongToInt(new FDateTime().NowLong(m_objCalType)), iMasterId, iCompanyId, ref strID);
                            //this is to check whether tran exist in auth area .
                            UndoAuthorizationOnEditing(objMasterDataInfo.MasterTreeInfo.MasterTypeId, iMasterId, iCompanyId);
                        }
                    }
                }

                // Sorting happens inside the second transaction because m_Trans is non-null at
                // this point.
                SortAutoTreesWithTrans(objMasterDataInfo.MasterTreeInfo.MasterTypeId);

                if (objMasterDataInfo.MasterTreeInfo.MasterTypeId == 2)
                {
                    // This correction runs only for master type 2. strError is not checked again
                    // before the commit.
                    CorrectProductOutletData(ref strError);
                }

                // Any text left in strID discards the authorization, sorting and correction work.
                // The data committed earlier is kept.
                if (strID.Length == 0)
                    m_Trans.Commit();
                else
                {
                    m_Trans.Rollback();
                }
                // Only records sent for authorization in this call are authorized automatically,
                // and only when the saving login is a direct approver with a pending entry.
                if (bAuthorized)
                {
                    if (AuthStatusForUserId(objMasterDataInfo.MasterTreeInfo.LoginId, objMasterDataInfo.MasterTreeInfo.MasterTypeId, iMasterId, iCompanyId))
                    {
                        int iRetCount = 0;
                        int[] iCount = new int[1];
                        iCount[0] = iMasterId;
                        Authorization objAuthorization = new Authorization();
                        // The call passes no transaction, and it runs after the second transaction
                        // has ended.
                        objAuthorization.SetAuthorizationStatus(objMasterDataInfo.MasterTreeInfo.MasterTypeId, iCount, 1, objMasterDataInfo.MasterTreeInfo.LoginId, iCompanyId, ref iRetCount, ref strID, true, "");
                    }
                }
                // External modules run after both commits, so their failures cannot roll back the
                // save.
                ExecuteExternalModuleOnSave(objMasterDataInfo.MasterTreeInfo.MasterTypeId, iMasterId, ref strID);

                double dCreditLmt = 0;
                if (objMasterDataInfo.MasterTreeInfo.MasterTypeId == 1)
                {
                    if (objMasterDataInfo != null && objMasterDataInfo.MasterData != null && objMasterDataInfo.MasterData.Length>0)
                    {
                        // For master type 1, fCreditLimit must be among the first table's
                        // FieldProperties. Otherwise FindIndex returns -1, indexing throws, and
                        // the catch block reports the save as failed.
                        int CreditLmtIndex = objMasterDataInfo.MasterData[0].FieldProperties.ToList().FindIndex(x => x.FieldName == "fCreditLimit");
                        if (objMasterDataInfo.MasterData[0].FormData != null && objMasterDataInfo.MasterData[0].FormData.Length>0 && objMasterDataInfo.MasterData[0].FormData[0].ObjData != null && objMasterDataInfo.MasterData[0].FormData[0].ObjData.Length>0)
                        {
                            // The credit limit is read from the first data row of the first
                            // MasterData table and defaults to 0 when that row is absent.
                            dCreditLmt = Convert.ToDouble(objMasterDataInfo.MasterData[0].FormData[0].ObjData[0][CreditLmtIndex]);
                        }
                    }
                }

                if (iAuthStatus == -1)
                {
                    // The status is read after both commits, so it reflects any authorization
                    // changes made above.
                    iAuthStatus =  GetAuthStatus("m" + objMasterDataInfo.MasterTreeInfo.Module + "_" + objMasterDataInfo.MasterTreeInfo.MasterName, iMasterId);
                }
                // Only records whose status is 1 are added to or updated in memory; dCreditLmt is
                // passed along for type 1.
                if (iAuthStatus == 1)
                {
                    AddUpdateProductInMemory(iMasterId, objMasterDataInfo.MasterTreeInfo.MasterTypeId, m_strName, m_strCode, objMasterDataInfo.MasterTreeInfo.ParentId, bInsert, iCompanyId, dCreditLmt);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                    DateTime.Now, MethodBase.GetCurrentMethod().Name, ("Errro: " + ex.ToString())));
                // After a commit the transaction is no longer attached to a connection, so
                // rollback is attempted only for a transaction still in progress.
                if (m_Trans != null && m_Trans.Connection != null)
                    m_Trans.Rollback();
                objRetMsg.Save = false;
                strError = ex.Message;
                objRetMsg.ErrorMessege = strError;
                return objRetMsg;
            }
            finally
            {
                if (m_dbCon != null && m_dbCon.State == ConnectionState.Open)
                {
                    // The connection is closed if still open and then disposed through the local
                    // reference, on both normal and error exits.
                    m_dbCon.Close();
                }
                if (dbCon != null)
                    dbCon.Dispose();
            }

            // The success result clears ErrorMessege and Exist. Its other fields keep whatever the
            // last assigned result held.
            objRetMsg.MasterId = iMasterId;
            objRetMsg.Save = true;
            objRetMsg.Exist = false;
            objRetMsg.ErrorMessege = "";
            
            return objRetMsg;

        }

        /// <summary>
        /// Execute sp to update default fields to master table
        /// </summary>
        /// <param name="iMasterTypeId">Master type id</param>
        /// <param name="iMasterId">Master id</param>
        /// <param name="Error">Output error</param>
        private void ExecuteCRMUpdateDefaultFields(int iMasterTypeId, int iMasterId, ref string Error)
        {

            try
            {
                // This runs in m_Trans, so a transaction must be open. SaveMasters calls it before
                // the first commit, so its failure rolls back the whole save.
                DbCommand dCmd = m_db.GetStoredProcCommand("pCrm_updateDefaultFields");
                m_db.AddInParameter(dCmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                m_db.AddInParameter(dCmd, "@iMasterId", DbType.Int32, iMasterId);
                dCmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dCmd, m_Trans);
            }
            catch (Exception ex)
            {
                // Only the message is returned, and the caller treats any text as a reason to roll
                // back.
                Error = ex.Message;
            }
        }

        /// <summary>
        /// Check if a master has tran eg: customer has invoice
        /// </summary>
        /// <param name="iCompanyId">company id</param>
        /// <param name="iMasterId">Master id</param>
        /// <param name="MasterTypeId">Master type id</param>
        /// <param name="strErrorMsg">Output error</param>
        /// <returns>bool</returns>
        public bool TransactionExists(int iCompanyId, int iMasterId, int MasterTypeId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                //database instance
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                string strSQL = string.Empty;
                DbCommand cmd = null;
                bool bRes = false;

                // Rows in tCore_Refrn_0 whose iAccount matches the master id and whose master type
                // matches count as transactions.
                strSQL = string.Format("select COUNT(*) from tCore_Refrn_0 with (ReadUncommitted) where iAccount={0} and iMasterTypeId={1}", iMasterId, MasterTypeId);
                cmd = new SqlCommand();
                cmd = m_db.GetSqlStringCommand(strSQL);
                cmd.CommandTimeout = 0;
                // When the first scalar is DBNull, 0 is used; otherwise the query runs again and
                // its count is converted. Any count above zero gives true, for example 3 gives
                // true and 0 gives false.
                bRes = Convert.ToBoolean(m_db.ExecuteScalar(cmd) == DBNull.Value ? 0 : m_db.ExecuteScalar(cmd));

                return bRes;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                    DateTime.Now, MethodBase.GetCurrentMethod().Name, ("Errro: " + ex.ToString())));
                strErrorMsg = ex.Message;
                // On error the method returns false, so the caller must check strErrorMsg to tell
                // a failure apart from having no transactions.
                return false;
            }
        }

        /// <summary>
        /// Verify whether the authorization is valid for the user or not.
        /// </summary>
        /// <param name="UserId">User Id</param>
        /// <param name="MasterTypeId">Document code to verify the authorization</param>
        /// <param name="MasterId">To check for the particular record.</param>
        /// <returns>Returns true, if exists with status either 0 or 2, else false </returns>
        private bool AuthStatusForUserId(int UserId, int MasterTypeId, int MasterId,int iCompanyId)
        {
            if (m_db == null)
            {
                //database instance
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                // Rows where bRole is 0 expose iRoleOrUserId as the user; role rows expose 0. The
                // outer filter therefore keeps only direct entries for this user. For example,
                // user 5 listed directly with status 0 gives 1, while a user reached only through
                // a role gives 0 unless UserId is 0.
                string strSQL = string.Format(@"Select Case when Count(*)>0 then 1 else 0 end from(
                                            Select case when bRole=0 then  tCore_MasterAuthUsers.iRoleOrUserId else 0 end iUserId from tCore_MasterAuth  With (ReadUncommitted) 
                                            inner join tCore_MasterAuthUsers With (ReadUncommitted)  on tCore_MasterAuth.iAuthId=tCore_MasterAuthUsers.iAuthId
                                            where tCore_MasterAuth.iStatus in(0,2) and iMasterTypeId={0} and tCore_MasterAuth.bInActive=0
                                            and tCore_MasterAuthUsers.iStatus in(0,2)
                                            and tCore_MasterAuthUsers.iRoleOrUserId = case when bRole = 0 then {1} else iRoleOrUserId end 
                                            and iMasterId ={2}) AuthUsers
                                            where iUserId={1}", MasterTypeId, UserId, MasterId);
                // The query is run a second time for the value when the first result is not
                // DBNull; 1 converts to true and 0 to false.
                return Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, strSQL) == DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, strSQL));
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                    DateTime.Now, MethodBase.GetCurrentMethod().Name, ("Errro: " + ex.ToString())));
                // Errors are logged and treated as the user not being an approver.
                return false;
            }
        }

        /// <summary>
        /// To sort auto tree with transaction
        /// </summary>
        /// <param name="iMasterTypeId">Master type id</param>
        private void SortAutoTreesWithTrans(int iMasterTypeId)
        {
            DbCommand dCmd = m_db.GetStoredProcCommand("pCore_SortAutoTrees");
            m_db.AddInParameter(dCmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
            dCmd.CommandTimeout = 0;
            // With a transaction in m_Trans the sort joins it and is rolled back or committed
            // along with it; otherwise it runs on its own.
            if (m_Trans != null)
            {
                m_db.ExecuteNonQuery(dCmd, m_Trans);
            }
            else
            {
                m_db.ExecuteNonQuery(dCmd);
            }
        }

        /// <summary>
        /// To sort auto tree
        /// </summary>
        /// <param name="iMasterTypeId">Master type id</param>
        private void SortAutoTrees(int iMasterTypeId)
        {
            DbCommand dCmd = m_db.GetStoredProcCommand("pCore_SortAutoTrees");
            m_db.AddInParameter(dCmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
            dCmd.CommandTimeout = 0;
            // This variant never joins m_Trans and always runs on its own.
            m_db.ExecuteNonQuery(dCmd);
        }

        /// <summary>
        /// to insert revision data
        /// </summary>
        /// <param name="iMasterTypeId">Master type id</param>
        /// <param name="iMasterId">Master it</param>
        /// <param name="iRevisionDate">Revision date</param>
        private void InsertRevisionData(int iMasterTypeId, int iMasterId, int iRevisionDate)
        {
            // The procedure runs in m_Trans, so a transaction must be open. SaveMasters calls it
            // inside the first transaction before updating the main table.
            DbCommand dCmd = m_db.GetStoredProcCommand("pCore_InsertRevisionData");
            m_db.AddInParameter(dCmd, "@iMasterId", DbType.Int32, iMasterId);
            m_db.AddInParameter(dCmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
            m_db.AddInParameter(dCmd, "@iRevisionDate", DbType.Int32, iRevisionDate);
            dCmd.CommandTimeout = 0;
            m_db.ExecuteNonQuery(dCmd, m_Trans);
        }
    }
}
