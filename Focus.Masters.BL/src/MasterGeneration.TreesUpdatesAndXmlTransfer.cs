/*
 * Serves the master screens against one company's database. It reads the master definitions,
 * views, list pages and record data, and edits the per-master tree tables. It also writes mass
 * updates, numbered values, and account and product settings, and moves masters out to XML and
 * back in, or in from another company's database. Every public method first calls
 * EnsureGenerationDb, which sets the m_db and m_iCompanyId that all later queries use; the helpers
 * then build quoted table names and @p lists that ParameterizedSql binds by position. Writes run
 * inside ParameterizedSql.InTransaction, and GenerationResult turns its returned text, or a caught
 * exception's message, into a ReturnMessege.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using DeptAppropriation = Focus.Transactions.DataStructs.DeptAppropriation;
using FieldInfo = Focus.Masters.DataStructs.FieldInfo;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The members of IMaster that no other piece of MasterGeneration holds: the master screen and
    /// its list, a record's data, the trees (create, delete, compare, move and reorder masters),
    /// mass update, sorting, quick create, the numbered fields' next value, the account/product
    /// settings (type and property, budgets, department appropriation, credit, transfer, back
    /// track), product attributes and alternates, and the masters' XML export and import.
    /// A master's tree rows are m{Module}_{MasterName}TreeDetails (iMasterId, iParentId, iTreeId,
    /// iSequence), tree 0 being the main tree; its trees and views are cCore_TreeView.
    /// </summary>
    public partial class MasterGeneration : IMaster
    {
        #region Common

        /// <summary>
        /// Called first by every public method. The company id is stored on every call, but the
        /// database is opened only while m_db is still null. So the first company id an instance
        /// sees decides which database all its later queries use, while m_iCompanyId follows the
        /// latest call.
        /// </summary>
        private void EnsureGenerationDb(int iCompanyId)
        {
            m_iCompanyId = iCompanyId;
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
        }

        /// <summary>
        /// Quoted name of a master's tree table: module "Core" and master "Account" give
        /// mCore_AccountTreeDetails, quoted by QuoteTableName before it is put into any SQL text.
        /// </summary>
        private static string TreeDetailsTable(string strModule, string strMasterName)
        {
            return QuoteTableName(string.Format("m{0}_{1}TreeDetails", strModule, strMasterName));
        }

        /// <summary>
        /// Quoted name of a master's main table: module "Core" and master "Account" give
        /// mCore_Account. The tree queries join it to the tree table on iMasterId.
        /// </summary>
        private static string MasterMainTable(string strModule, string strMasterName)
        {
            return QuoteTableName(string.Format("m{0}_{1}", strModule, strMasterName));
        }

        /// <summary>
        /// Ids as @p parameters from the given index on ("@p2,@p3,…"), for an IN list.
        /// </summary>
        private static string GenerationInList(int iFirst, int iCount)
        {
            // For iFirst 2 and iCount 3 it gives "@p2,@p3,@p4". Callers put their fixed values
            // first as @p0…@p(iFirst-1) and the ids after them, so iFirst must equal the number of
            // values placed before the ids. Every caller here either guards against an empty id
            // list or drops the IN clause, because a count of 0 gives an empty string.
            return string.Join(",", Enumerable.Range(iFirst, iCount).Select(i => "@p" + i).ToArray());
        }

        /// <summary>
        /// Shared result shape for success and failure. A null error becomes "", Saved is true
        /// exactly when the error text is empty, and ID is set whatever the outcome, so callers
        /// always get the id they passed back.
        /// </summary>
        private static ReturnMessege GenerationResult(string strError, int iId)
        {
            ReturnMessege objReturnMessege = new ReturnMessege();
            objReturnMessege.ErrorMessege = strError ?? "";
            objReturnMessege.Saved = objReturnMessege.ErrorMessege.Length == 0;
            objReturnMessege.ID = iId;
            return objReturnMessege;
        }

        #endregion

        #region Master screen and list

        /// <summary>
        /// The master type's definition (tabs, tables, fields, rules, external modules of the
        /// kind asked for), as the customization reads it for the user and language.
        /// </summary>
        public Master GetMasterGeneration(int iMasterId, int iLanguageId, int iParentId, int iUserId, int iCompanyId, ExModType objExModType = ExModType.Both)
        {
            string strErrorMsg = "";
            // The same language id is passed for both language arguments of the customization
            // read. Any error text it reports goes only to the log, not to the caller.
            Master objMaster = new MasterCustomization(iCompanyId).GetMasterCustomizationDtls(iUserId, iMasterId, iCompanyId, iLanguageId, iLanguageId, ref strErrorMsg, objExModType);
            if (strErrorMsg.Length > 0)
            {
                // Logged to the file named by strImportLogBC, with the time and method name. The
                // definition object comes back as the customization returned it.
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetMasterGeneration", strErrorMsg));
            }
            return objMaster;
        }

        /// <summary>
        /// The views of a master type (cCore_MasterView), the default one first.
        /// </summary>
        public MasterViewDetails[] GetMastersViews(int iMasterTypeId, int UserId, int iCompanyId, ref string strErrorMsg)
        {
            // The list is created before the try block, so on a failure the views read before the
            // exception come back together with strErrorMsg.
            List<MasterViewDetails> lstViews = new List<MasterViewDetails>();
            try
            {
                EnsureGenerationDb(iCompanyId);
                // Sorting on isnull(bDefault,0) desc puts the default view first, and a null flag
                // counts as not default. Views with the same flag follow in iViewId order, so the
                // order is stable between calls.
                DataTable dt = ParameterizedSql.Table(m_db, null, @"select iViewId, iMasterId, isnull(sCaption,'') sCaption, isnull(bDefault,0) bDefault
                                from cCore_MasterView With (ReadUncommitted) where iMasterId = @p0 order by isnull(bDefault,0) desc, iViewId", iMasterTypeId);
                foreach (DataRow dr in dt.Rows)
                {
                    MasterViewDetails objView = new MasterViewDetails();
                    objView.ViewId = Convert.ToInt32(dr["iViewId"]);
                    objView.MasterTypeId = Convert.ToInt32(dr["iMasterId"]);
                    // OldMasterTypeId starts equal to MasterTypeId for every view read here.
                    objView.OldMasterTypeId = objView.MasterTypeId;
                    objView.IsDefault = Convert.ToBoolean(dr["bDefault"]);
                    objView.Caption = Convert.ToString(dr["sCaption"]);
                    lstViews.Add(objView);
                }
            }
            catch (Exception ex)
            {
                LogSaveStep("GetMastersViews", ex);
                strErrorMsg = ex.Message;
            }
            return lstViews.ToArray();
        }

        /// <summary>
        /// One page of a master's list (columns, rows, tree rows, pages).
        /// </summary>
        public MasterListData GetListData(GetListData objGetListData, int iCompanyId)
        {
            EnsureGenerationDb(iCompanyId);
            // strCompCode is instance state read by the list reader, so it is refreshed for this
            // company before GetListDataInternalNew runs.
            strCompCode = FConvert.CompanyCodeFromId(iCompanyId);
            return GetListDataInternalNew(objGetListData, iCompanyId);
        }

        /// <summary>
        /// What the master screen opens with: the definition, its views, its trees (the main tree
        /// 0 first) and the first page of its list.
        /// </summary>
        public MasterScreenStructure GetMasterListData(MasterRetrieval objMasterRetrieval, int iCompanyId, ExModType objExModType = ExModType.Both)
        {
            MasterScreenStructure objScreen = new MasterScreenStructure();
            objScreen.ErrorMessege = "";
            try
            {
                EnsureGenerationDb(iCompanyId);
                // The definition is read with parent id 0 and the external-module kind given by
                // the caller.
                objScreen.Master = GetMasterGeneration(objMasterRetrieval.MasterTypeId, objMasterRetrieval.LanguageId, 0, objMasterRetrieval.UserId, iCompanyId, objExModType);
                string strError = "";
                objScreen.Views = GetMastersViews(objMasterRetrieval.MasterTypeId, objMasterRetrieval.UserId, iCompanyId, ref strError);
                // On a view error the screen comes back at once, with Master set but with no Trees
                // or ListData.
                if (strError.Length > 0)
                {
                    objScreen.ErrorMessege = strError;
                    return objScreen;
                }
                List<IdNamePair> lstTrees = new List<IdNamePair>();
                // The main tree is always entry 0, captioned with the master's caption, or "" when
                // no definition came back. The trees registered in cCore_TreeView follow in id
                // order.
                lstTrees.Add(new IdNamePair(0, objScreen.Master != null ? objScreen.Master.Caption : ""));
                DataTable dt = ParameterizedSql.Table(m_db, null, "select iTreeId, sTreeName from cCore_TreeView With (ReadUncommitted) where iMasterTypeId = @p0 order by iTreeId", objMasterRetrieval.MasterTypeId);
                foreach (DataRow dr in dt.Rows)
                {
                    lstTrees.Add(new IdNamePair(Convert.ToInt32(dr["iTreeId"]), Convert.ToString(dr["sTreeName"])));
                }
                objScreen.Trees = lstTrees.ToArray();
                // The list page is read only when the caller asks for one. Its ErrorMessage then
                // replaces the screen's error, with null taken as "".
                if (objMasterRetrieval.ListData != null)
                {
                    objScreen.ListData = GetListData(objMasterRetrieval.ListData, iCompanyId);
                    objScreen.ErrorMessege = objScreen.ListData.ErrorMessage ?? "";
                }
            }
            catch (Exception ex)
            {
                LogSaveStep("GetMasterListData", ex);
                objScreen.ErrorMessege = ex.Message;
            }
            return objScreen;
        }

        /// <summary>
        /// A record's data for the given tables (header tables: its row; body tables: its rows),
        /// from the revision tables (mr…, the revision's rows) when revisions are kept and one is
        /// asked for; its place in the tree; the product's attributes when asked for.
        /// </summary>
        public MasterDataInfo GetMasterDataTable(int iMasterId, int iLanguageId, int iAltLang, int iTreeId, Masters.DataStructs.TableInfo[] arrTableInfo, int iCompanyId, Masters.DataStructs.ProdAttributeReturn objProdAttributeReturn, int iRevisionId, bool bAllowRevision)
        {
            MasterDataInfo objMasterDataInfo = new MasterDataInfo();
            try
            {
                EnsureGenerationDb(iCompanyId);
                // Revision tables are read only when revisions are allowed and a positive revision
                // id is given; any other combination reads the live tables.
                bool bRevision = bAllowRevision && iRevisionId > 0;
                List<MasterTableData> lstTables = new List<MasterTableData>();
                foreach (TableInfo objTableInfo in arrTableInfo ?? new TableInfo[0])
                {
                    FieldInfo[] arrFields = objTableInfo.Fields ?? new FieldInfo[0];
                    string strTable = objTableInfo.TableName;
                    // Only names starting with a lowercase "m" are switched: "mCore_Account"
                    // becomes "mrCore_Account", and any other name is read as given.
                    if (bRevision && strTable.StartsWith("m"))
                    {
                        strTable = "mr" + strTable.Substring(1);
                    }
                    // With no field list the query selects every column, and each ObjData row
                    // follows the table's column order. Otherwise the columns follow the order of
                    // Fields.
                    string strColumns = arrFields.Length == 0 ? "*" : string.Join(",", arrFields.Select(f => QuoteColumnName(f.FieldName)).ToArray());
                    string strQuery = string.Format("select {0} from {1} With (ReadUncommitted) where iMasterId = @p0{2}", strColumns, QuoteTableName(strTable), bRevision ? " and iRevisionId = @p1" : "");
                    // Both values are always bound. @p1 appears in the SQL only for a revision
                    // read, so iRevisionId is ignored otherwise.
                    DataTable dt = ParameterizedSql.Table(m_db, null, strQuery, iMasterId, iRevisionId);

                    MasterTableData objTableData = new MasterTableData();
                    objTableData.TableName = objTableInfo.TableName;
                    objTableData.TableType = objTableInfo.TableType;
                    objTableData.Default = objTableInfo.Default;
                    objTableData.FieldProperties = arrFields;
                    MasterFormData objFormData = new MasterFormData();
                    // All rows of a table go into one MasterFormData as ItemArrays: a header table
                    // normally gives one row, a body table one row per line.
                    objFormData.ObjData = dt.Rows.Cast<DataRow>().Select(dr => dr.ItemArray).ToArray();
                    objTableData.FormData = new MasterFormData[] { objFormData };
                    lstTables.Add(objTableData);
                }
                objMasterDataInfo.MasterData = lstTables.ToArray();

                int iMasterTypeId = 0;
                // The main table is the first one flagged Default, else the first one given. The
                // tree lookup works only when its name equals 'm'+sModule+'_'+sMasterName in
                // cCore_MasterDef; otherwise the tree info keeps just the master id and tree id.
                MasterTableData objMain = lstTables.FirstOrDefault(t => t.Default) ?? lstTables.FirstOrDefault();
                MasterTreeInfo objTreeInfo = new MasterTreeInfo();
                objTreeInfo.MasterId = iMasterId;
                objTreeInfo.TreeId = iTreeId;
                if (objMain != null)
                {
                    DataTable dtDef = ParameterizedSql.Table(m_db, null, "select iMasterTypeId, sModule, sMasterName from cCore_MasterDef With (ReadUncommitted) where 'm'+sModule+'_'+sMasterName = @p0", objMain.TableName);
                    if (dtDef.Rows.Count > 0)
                    {
                        iMasterTypeId = Convert.ToInt32(dtDef.Rows[0]["iMasterTypeId"]);
                        objTreeInfo.MasterTypeId = iMasterTypeId;
                        objTreeInfo.Module = Convert.ToString(dtDef.Rows[0]["sModule"]);
                        objTreeInfo.MasterName = Convert.ToString(dtDef.Rows[0]["sMasterName"]);
                        // The join with the main table means a tree row whose master has no main
                        // row yields nothing, and ParentId and IsGroup keep their defaults. A null
                        // parent reads as 0, the root.
                        DataTable dtTree = ParameterizedSql.Table(m_db, null, string.Format("select isnull(iParentId,0) iParentId, isnull(bGroup,0) bGroup from {0} T With (ReadUncommitted) join {1} M With (ReadUncommitted) on M.iMasterId = T.iMasterId where T.iMasterId = @p0 and T.iTreeId = @p1",
                            TreeDetailsTable(objTreeInfo.Module, objTreeInfo.MasterName), MasterMainTable(objTreeInfo.Module, objTreeInfo.MasterName)), iMasterId, iTreeId);
                        if (dtTree.Rows.Count > 0)
                        {
                            objTreeInfo.ParentId = Convert.ToInt32(dtTree.Rows[0]["iParentId"]);
                            objTreeInfo.IsGroup = Convert.ToBoolean(dtTree.Rows[0]["bGroup"]);
                            objMasterDataInfo.bGroup = objTreeInfo.IsGroup;
                        }
                    }
                }
                objMasterDataInfo.MasterTreeInfo = objTreeInfo;

                // Attributes are read only when the caller passes a holder. The holder's list and
                // the result's array are both filled from the same read.
                if (objProdAttributeReturn != null)
                {
                    string strError = "";
                    // An error from the attribute read is written into a local that is then
                    // dropped; the attribute read logs it itself.
                    objProdAttributeReturn.ProdAttributes = ReadProductAttributes("iMasterId = @p0", iMasterId, ref strError).ToList();
                    objMasterDataInfo.ProdAttributes = objProdAttributeReturn.ProdAttributes.ToArray();
                }
            }
            catch (Exception ex)
            {
                // On a failure the partly filled MasterDataInfo comes back. It carries no error
                // text, so only the log shows what went wrong.
                LogSaveStep("GetMasterDataTable", ex);
            }
            return objMasterDataInfo;
        }

        /// <summary>
        /// The values of the given masters in the master's view (every column), in the given tree,
        /// one row a master in the order of the ids.
        /// </summary>
        public MasterValues GetMasterValues(int iMasterTypeId, int[] arrMasterIds, int iTreeId, int iLanguageId, int iCompanyId, string strSessionId)
        {
            MasterValues objMasterValues = new MasterValues();
            objMasterValues.MasterTypeId = iMasterTypeId;
            objMasterValues.ErrorMessege = "";
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strError = "";
                // The view's name is trimmed before it is quoted. A lookup error returns at once
                // with no FieldNames or Values.
                string strView = GetViewNameByMasterTypeId(iMasterTypeId, iCompanyId, ref strError).Trim();
                if (strError.Length > 0)
                {
                    objMasterValues.ErrorMessege = strError;
                    return objMasterValues;
                }
                arrMasterIds = arrMasterIds ?? new int[0];
                // @p0 is the tree id and the ids follow from @p1, matching GenerationInList(1, …).
                // For ids [7,3] the clause is "in (@p1,@p2)" with values [tree, 7, 3].
                List<object> lstValues = new List<object> { iTreeId };
                lstValues.AddRange(arrMasterIds.Cast<object>());
                // With no ids no query runs, and the empty DataTable leaves FieldNames empty as
                // well.
                DataTable dt = arrMasterIds.Length == 0 ? new DataTable() : ParameterizedSql.Table(m_db, null,
                    string.Format("select * from {0} With (ReadUncommitted) where iTreeId = @p0 and iMasterId in ({1})", QuoteTableName(strView), GenerationInList(1, arrMasterIds.Length)), lstValues.ToArray());
                objMasterValues.FieldNames = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                List<object[]> lstRows = new List<object[]>();
                // Rows are put back in the order of the requested ids, not the database order. An
                // id missing from the tree is skipped, and an id listed twice gives its row twice.
                foreach (int iMasterId in arrMasterIds)
                {
                    DataRow dr = dt.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToInt32(r["iMasterId"]) == iMasterId);
                    if (dr != null)
                    {
                        lstRows.Add(dr.ItemArray);
                    }
                }
                objMasterValues.Values = lstRows.ToArray();
            }
            catch (Exception ex)
            {
                LogSaveStep("GetMasterValues", ex);
                objMasterValues.ErrorMessege = ex.Message;
            }
            return objMasterValues;
        }

        /// <summary>
        /// A master variable's value for a record (pCore_GetMasterVariableValue), in Value.
        /// </summary>
        public ReturnMessege GetMasterVariableValue(string strVariableName, int iMasterId, int iBodyId, int iCompId)
        {
            ReturnMessege objReturnMessege = GenerationResult("", iMasterId);
            try
            {
                EnsureGenerationDb(iCompId);
                // pCore_GetMasterVariableValue takes the variable name, master id and body id, and
                // returns its answer through the @Value output parameter built by
                // MasterCommon.AddOutParameter.
                DbCommand dbCmd = m_db.GetStoredProcCommand("pCore_GetMasterVariableValue");
                m_db.AddInParameter(dbCmd, "@sVariableName", DbType.String, strVariableName);
                m_db.AddInParameter(dbCmd, "@iMasterId", DbType.Int32, iMasterId);
                m_db.AddInParameter(dbCmd, "@iBodyId", DbType.Int32, iBodyId);
                dbCmd.Parameters.Add(new MasterCommon(iCompId).AddOutParameter("@Value", DbType.String, "", ParameterDirection.Output));
                // A CommandTimeout of 0 makes ADO.NET wait for the procedure without a time limit.
                dbCmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCmd);
                object objValue = m_db.GetParameterValue(dbCmd, "@Value");
                // A null or DBNull output comes back as "", so callers never receive null in
                // Value.
                objReturnMessege.Value = (objValue == null || objValue == DBNull.Value) ? "" : Convert.ToString(objValue);
            }
            catch (Exception ex)
            {
                LogSaveStep("GetMasterVariableValue", ex);
                // On a failure a fresh result replaces the one built above, so Value stays unset
                // and Saved is false.
                objReturnMessege = GenerationResult(ex.Message, iMasterId);
            }
            return objReturnMessege;
        }

        #endregion

        #region Trees

        /// <summary>
        /// Registers a tree of a master type (cCore_TreeView) with its settings; when it is copied
        /// from another tree, that tree's rows become its rows. The new tree's id comes back in ID.
        /// </summary>
        public ReturnMessege CreateTree(Tree objTree, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                // Declared outside the transaction callback so the id assigned inside it is still
                // readable after InTransaction returns.
                int iTreeId = 0;
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // Tree names are unique per master type, with a null name counted as "".
                    // Throwing here ends the callback before the insert runs, so no tree row is
                    // added.
                    if (Convert.ToInt32(ParameterizedSql.Scalar(m_db, objTran, "select count(*) from cCore_TreeView where iMasterTypeId = @p0 and sTreeName = @p1", objTree.MasterTypeId, objTree.TreeName ?? "")) > 0)
                    {
                        throw new InvalidOperationException("Tree already exist");
                    }
                    // "output inserted.iTreeId" returns the id the database gave the new row as
                    // the scalar result. The tree starts with an empty sCondition, and its source
                    // tree id is kept in iFromTreeId.
                    iTreeId = Convert.ToInt32(ParameterizedSql.Scalar(m_db, objTran, @"insert into cCore_TreeView (iMasterTypeId, sTreeName, sCondition, bIsAuto, bSort, bAlwaysAtZeroLevel, bAutoGroup, bIncludeGroups, iFromTreeId)
                                    output inserted.iTreeId values (@p0, @p1, '', @p2, @p3, @p4, @p5, @p6, @p7)",
                        objTree.MasterTypeId, objTree.TreeName ?? "", objTree.IsAuto, objTree.Sort, objTree.AlwaysAtZeroLevel, objTree.AutoGroup, objTree.IncludeGroups, objTree.CopyFromTreeId));
                    // A copy source of 0 copies the main tree and a negative one leaves the new
                    // tree empty. Copied rows keep their parents and sequences and only take the
                    // new tree id (@p0).
                    if (objTree.CopyFromTreeId >= 0 && !objTree.IsAuto)
                    {
                        ParameterizedSql.Execute(m_db, objTran, string.Format("insert into {0} (iMasterId, iParentId, iTreeId, iSequence) select iMasterId, iParentId, @p0, iSequence from {0} where iTreeId = @p1",
                            TreeDetailsTable(objTree.Module, objTree.MasterName)), iTreeId, objTree.CopyFromTreeId);
                    }
                    // Auto trees get no copied rows. pCore_SortAutoTrees runs for the whole master
                    // type on the same transaction, so it sees the tree row inserted above.
                    if (objTree.IsAuto)
                    {
                        DbCommand dCmd = m_db.GetStoredProcCommand("pCore_SortAutoTrees");
                        m_db.AddInParameter(dCmd, "@iMasterTypeId", DbType.Int32, objTree.MasterTypeId);
                        dCmd.CommandTimeout = 0;
                        m_db.ExecuteNonQuery(dCmd, objTran);
                    }
                });
                return GenerationResult(strError, iTreeId);
            }
            catch (Exception ex)
            {
                LogSaveStep("CreateTree", ex);
                return GenerationResult(ex.Message, 0);
            }
        }

        /// <summary>
        /// Deletes a tree of a master type: its rows, its view conditions and the tree. The main
        /// tree (0) stays.
        /// </summary>
        public ReturnMessege DeleteTree(int iTreeId, string strMasterName, string strModule, int iMasterTypeId, int iCompanyId)
        {
            // Checked before the database is touched: tree 0, the main tree, and negative ids are
            // refused.
            if (iTreeId <= 0)
            {
                return GenerationResult("Main tree cannot be deleted", iTreeId);
            }
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // Removes the tree's rows first, then its view conditions, then its
                    // cCore_TreeView row, all in one transaction.
                    ParameterizedSql.Execute(m_db, objTran, string.Format("delete from {0} where iTreeId = @p0", TreeDetailsTable(strModule, strMasterName)), iTreeId);
                    ParameterizedSql.Execute(m_db, objTran, "delete from cCore_ViewConditions where iTreeId = @p0", iTreeId);
                    ParameterizedSql.Execute(m_db, objTran, "delete from cCore_TreeView where iTreeId = @p0 and iMasterTypeId = @p1", iTreeId, iMasterTypeId);
                });
                return GenerationResult(strError, iTreeId);
            }
            catch (Exception ex)
            {
                LogSaveStep("DeleteTree", ex);
                return GenerationResult(ex.Message, iTreeId);
            }
        }

        /// <summary>
        /// The main tree's rows (tree 0) and the given tree's rows, each master with its parent,
        /// name and code, in sequence.
        /// </summary>
        public CompareTree GetCompareTree(string strMasterName, string strModule, int iTreeId, int iCompanyId)
        {
            CompareTree objCompareTree = new CompareTree();
            objCompareTree.TreeId = iTreeId;
            objCompareTree.ErrorMessege = "";
            try
            {
                EnsureGenerationDb(iCompanyId);
                // MainTree is always tree 0, even when iTreeId is also 0, so the two lists can be
                // shown side by side.
                objCompareTree.MainTree = ReadTreeRows(strModule, strMasterName, 0);
                objCompareTree.Tree = ReadTreeRows(strModule, strMasterName, iTreeId);
            }
            catch (Exception ex)
            {
                LogSaveStep("GetCompareTree", ex);
                objCompareTree.ErrorMessege = ex.Message;
            }
            return objCompareTree;
        }

        /// <summary>
        /// Rows whose master has iStatus 5 are left out. Rows come in iSequence order across the
        /// whole tree, not grouped by parent, and a null parent, name or code reads as 0 or "".
        /// </summary>
        private MasterTreeData[] ReadTreeRows(string strModule, string strMasterName, int iTreeId)
        {
            DataTable dt = ParameterizedSql.Table(m_db, null, string.Format(@"select T.iMasterId, isnull(T.iParentId,0) iParentId, isnull(M.sName,'') sName, isnull(M.sCode,'') sCode
                    from {0} T With (ReadUncommitted) join {1} M With (ReadUncommitted) on M.iMasterId = T.iMasterId
                    where T.iTreeId = @p0 and M.iStatus <> 5 order by T.iSequence", TreeDetailsTable(strModule, strMasterName), MasterMainTable(strModule, strMasterName)), iTreeId);
            return dt.Rows.Cast<DataRow>().Select(dr => new MasterTreeData
            {
                MasterId = Convert.ToInt32(dr["iMasterId"]),
                ParentId = Convert.ToInt32(dr["iParentId"]),
                Name = Convert.ToString(dr["sName"]),
                Code = Convert.ToString(dr["sCode"])
            }).ToArray();
        }

        /// <summary>
        /// Puts the masters under the parent in the tree, after its other children. A master
        /// cannot go under itself or one of the masters below it.
        /// </summary>
        public ReturnMessege ChangeTreeParent(string strMasterName, string strModule, int iTreeId, int[] arrMasterId, int iParentId, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // The masters are moved one by one, in array order, on one transaction, so
                    // each move sees the earlier ones. A refused move throws and ends the
                    // callback, and the masters after it are not moved. ID is the parent.
                    foreach (int iMasterId in arrMasterId ?? new int[0])
                    {
                        MoveUnderParent(objTran, strModule, strMasterName, iTreeId, iMasterId, iParentId);
                    }
                });
                return GenerationResult(strError, iParentId);
            }
            catch (Exception ex)
            {
                LogSaveStep("ChangeTreeParent", ex);
                return GenerationResult(ex.Message, iParentId);
            }
        }

        /// <summary>
        /// Applies the parents of the given tree rows (each master under its row's parent) in one
        /// transaction.
        /// </summary>
        public ReturnMessege ChangeTreeParentCompare(string strMasterName, string strModule, int iTreeId, MasterTreeData[] objMasterTreeData, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    foreach (MasterTreeData objRow in objMasterTreeData ?? new MasterTreeData[0])
                    {
                        // Each row gives its own parent. Rows are applied in array order, so a
                        // later row can move a master under one moved just before.
                        MoveUnderParent(objTran, strModule, strMasterName, iTreeId, objRow.MasterId, objRow.ParentId);
                    }
                });
                return GenerationResult(strError, iTreeId);
            }
            catch (Exception ex)
            {
                LogSaveStep("ChangeTreeParentCompare", ex);
                return GenerationResult(ex.Message, iTreeId);
            }
        }

        private void MoveUnderParent(DbTransaction objTran, string strModule, string strMasterName, int iTreeId, int iMasterId, int iParentId)
        {
            // The cycle query starts at the parent's row and follows iParentId upward until a row
            // whose parent is 0, then counts the moving master among those rows. Example: with C
            // under B under A, moving A under C walks C, B, A, finds A, and the move is refused.
            string strTree = TreeDetailsTable(strModule, strMasterName);
            // The parent's line up to the root: the master may not be on it.
            int iCycle = Convert.ToInt32(ParameterizedSql.Scalar(m_db, objTran, string.Format(@";with Up as (select iMasterId, iParentId from {0} where iTreeId = @p0 and iMasterId = @p1
                    union all select T.iMasterId, T.iParentId from {0} T join Up on T.iMasterId = Up.iParentId where T.iTreeId = @p0 and Up.iParentId <> 0)
                    select count(*) from Up where iMasterId = @p2", strTree), iTreeId, iParentId, iMasterId));
            // A parent of 0 has no row to start the walk from, so the count is 0 and a move to the
            // root is always allowed.
            if (iMasterId == iParentId || iCycle > 0)
            {
                throw new InvalidOperationException("A master cannot be moved under itself or under a master below it");
            }
            // The new sequence is the highest of the whole tree plus one, which also places the
            // master after all of its new siblings. A master with no row in the tree is updated
            // nowhere, and no error is raised.
            ParameterizedSql.Execute(m_db, objTran, string.Format(@"update {0} set iParentId = @p2,
                    iSequence = (select isnull(max(iSequence),0) + 1 from {0} where iTreeId = @p0)
                    where iTreeId = @p0 and iMasterId = @p1", strTree), iTreeId, iMasterId, iParentId);
        }

        /// <summary>
        /// Moves the listed masters, in their order, under the parent to the place of the drop
        /// master (before it); the masters from there on move down. With no drop master (or one
        /// not in the tree) they go to the end.
        /// </summary>
        public ReturnMessege ChangeSelectedRowsSequence(string strMasterName, string strModule, int iTreeId, int[] arrMasterId, int iDropId, int iParentId, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                // A null list is treated as empty, so only the drop-position lookup runs.
                arrMasterId = arrMasterId ?? new int[0];
                string strTree = TreeDetailsTable(strModule, strMasterName);
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // The drop master's current sequence, or null when it has no row in this tree.
                    object objDropSeq = ParameterizedSql.Scalar(m_db, objTran, string.Format("select iSequence from {0} where iTreeId = @p0 and iMasterId = @p1", strTree), iTreeId, iDropId);
                    int iSequence;
                    // The masters go to the end of the tree when the drop master is missing, or
                    // when it is itself one of the masters being moved.
                    if (objDropSeq == null || objDropSeq == DBNull.Value || arrMasterId.Contains(iDropId))
                    {
                        iSequence = Convert.ToInt32(ParameterizedSql.Scalar(m_db, objTran, string.Format("select isnull(max(iSequence),0) + 1 from {0} where iTreeId = @p0", strTree), iTreeId));
                    }
                    else
                    {
                        iSequence = Convert.ToInt32(objDropSeq);
                        List<object> lstValues = new List<object> { iTreeId, iSequence, arrMasterId.Length };
                        lstValues.AddRange(arrMasterId.Cast<object>());
                        // Example: drop master at sequence 5, moving [8,9]. Every other row of the
                        // tree at sequence 5 or above goes up by 2, so 5 becomes 7; then 8 takes 5
                        // and 9 takes 6. @p0 is the tree, @p1 the drop sequence, @p2 the count,
                        // and the ids start at @p3.
                        ParameterizedSql.Execute(m_db, objTran, string.Format("update {0} set iSequence = iSequence + @p2 where iTreeId = @p0 and iSequence >= @p1{1}", strTree,
                            arrMasterId.Length > 0 ? " and iMasterId not in (" + GenerationInList(3, arrMasterId.Length) + ")" : ""), lstValues.ToArray());
                    }
                    // The moved masters take consecutive sequences in array order and the given
                    // parent. No cycle check runs here, unlike MoveUnderParent.
                    for (int i = 0; i < arrMasterId.Length; i++)
                    {
                        ParameterizedSql.Execute(m_db, objTran, string.Format("update {0} set iParentId = @p2, iSequence = @p3 where iTreeId = @p0 and iMasterId = @p1", strTree), iTreeId, arrMasterId[i], iParentId, iSequence + i);
                    }
                });
                // The result's ID is the drop master's id, both on success and on failure.
                return GenerationResult(strError, iDropId);
            }
            catch (Exception ex)
            {
                LogSaveStep("ChangeSelectedRowsSequence", ex);
                return GenerationResult(ex.Message, iDropId);
            }
        }

        /// <summary>
        /// Swaps the places of two neighbouring masters of the tree; the moved one (the next one
        /// when moving up, else the previous one) comes back in ID.
        /// </summary>
        public ReturnMessege ChangeSequence(bool bMoveUp, string strMasterName, string strModule, int iTreeId, int iPreMasterId, int iNextMasterId, int iParentId, int iCompanyId)
        {
            // Chosen before the database call so the result carries it even on failure.
            int iMovedId = bMoveUp ? iNextMasterId : iPreMasterId;
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // S holds the current sequences of both masters, and each updated row joins to
                    // the other row (S.iMasterId <> T.iMasterId) and takes its sequence. Example:
                    // 4 and 5 become 5 and 4. Only rows under @p3 are updated; a row under another
                    // parent keeps its sequence, while the other row still takes it.
                    ParameterizedSql.Execute(m_db, objTran, string.Format(@"update T set iSequence = S.iSequence from {0} T
                            join (select iMasterId, iSequence from {0} where iTreeId = @p0 and iMasterId in (@p1, @p2)) S on S.iMasterId <> T.iMasterId
                            where T.iTreeId = @p0 and T.iMasterId in (@p1, @p2) and isnull(T.iParentId,0) = @p3", TreeDetailsTable(strModule, strMasterName)),
                        iTreeId, iPreMasterId, iNextMasterId, iParentId);
                });
                return GenerationResult(strError, iMovedId);
            }
            catch (Exception ex)
            {
                LogSaveStep("ChangeSequence", ex);
                return GenerationResult(ex.Message, iMovedId);
            }
        }

        /// <summary>
        /// Puts the masters under a parent of a tree in the order of one field of the master's
        /// main table (the name in the alternate language when sorting by name and one is given);
        /// they keep the places the parent's children had.
        /// </summary>
        public ReturnMessege SaveMasterSorting(SortingMaster objSortingMaster, int iAlternateLangId, int iCompId)
        {
            try
            {
                EnsureGenerationDb(iCompId);
                string strMain = MasterMainTable(objSortingMaster.Module, objSortingMaster.MasterName);
                // An empty sort field sorts by sName.
                string strField = string.IsNullOrEmpty(objSortingMaster.SortFieldName) ? "sName" : objSortingMaster.SortFieldName;
                string strSortColumn = "M." + QuoteColumnName(strField);
                string strJoin = "";
                // The alternate-language name is used only when sorting by sName. The left join on
                // the master's Language table and isnull fall back to the main name where no
                // translation exists.
                if (iAlternateLangId > 0 && strField == "sName")
                {
                    strJoin = string.Format(" left join {0} L on L.iMasterId = M.iMasterId and L.iLanguageId = @p2", QuoteTableName(string.Format("m{0}_{1}Language", objSortingMaster.Module, objSortingMaster.MasterName)));
                    strSortColumn = "isnull(L.sName, M.sName)";
                }
                // "desc" is appended for a descending sort; the iMasterId tie-break below always
                // runs ascending.
                string strOrder = strSortColumn + (objSortingMaster.Descending ? " desc" : "");
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // Places numbers the parent's children by their current sequence, and Sorted
                    // numbers the same children by the sort column, then by iMasterId. Joining on
                    // that number hands the old sequences out in the new order. Example: children
                    // C, A, B at 3, 7, 9 sorted by name give A 3, B 7, C 9. Rows under other
                    // parents keep their sequences, and @p2 is always bound, even when no Language
                    // join uses it.
                    ParameterizedSql.Execute(m_db, objTran, string.Format(@";with Places as (select iMasterId, iSequence, row_number() over (order by iSequence) iPlace from {0} where iTreeId = @p0 and isnull(iParentId,0) = @p1),
                            Sorted as (select T.iMasterId, row_number() over (order by {3}, T.iMasterId) iPlace from {0} T join {1} M on M.iMasterId = T.iMasterId{2} where T.iTreeId = @p0 and isnull(T.iParentId,0) = @p1)
                            update T set iSequence = P.iSequence from {0} T join Sorted S on S.iMasterId = T.iMasterId join Places P on P.iPlace = S.iPlace where T.iTreeId = @p0",
                        TreeDetailsTable(objSortingMaster.Module, objSortingMaster.MasterName), strMain, strJoin, strOrder), objSortingMaster.TreeId, objSortingMaster.ParentId, iAlternateLangId);
                });
                // The result's ID is the parent whose children were sorted.
                return GenerationResult(strError, objSortingMaster.ParentId);
            }
            catch (Exception ex)
            {
                LogSaveStep("SaveMasterSorting", ex);
                return GenerationResult(ex.Message, objSortingMaster.ParentId);
            }
        }

        #endregion

        #region Field values

        /// <summary>
        /// Writes one value into a field of many masters of a type, in the table the field belongs
        /// to (cCore_MasterFields/cCore_MasterTables), in one transaction.
        /// </summary>
        public ReturnMessege MassUpdate(MassUpdate objMassUpdate, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                // The field is looked up by id and must sit in a table under a tab of the given
                // master type; otherwise "Field not found" comes back and nothing is written.
                DataTable dtField = ParameterizedSql.Table(m_db, null, @"select F.sFieldName, T.sTableName from cCore_MasterFields F With (ReadUncommitted)
                            join cCore_MasterTables T With (ReadUncommitted) on T.iTableId = F.iTableId
                            join cCore_MasterTabs Tab With (ReadUncommitted) on Tab.iTabId = T.iTabId
                            where F.iFieldId = @p0 and Tab.iMasterId = @p1", objMassUpdate.FieldId, objMassUpdate.MasterTypeId);
                if (dtField.Rows.Count == 0)
                {
                    return GenerationResult("Field not found", 0);
                }
                string strField = Convert.ToString(dtField.Rows[0]["sFieldName"]);
                string strTable = Convert.ToString(dtField.Rows[0]["sTableName"]);
                // A null id list gives no updates, and Value then reports 0.
                int[] arrMasterIds = objMassUpdate.MasterIds ?? new int[0];
                int iCount = 0;
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    foreach (int iMasterId in arrMasterIds)
                    {
                        // One update per master, and the affected row counts are summed: a master
                        // with no row in that table adds 0. A null Value is written as DBNull,
                        // which clears the field.
                        iCount += ParameterizedSql.Execute(m_db, objTran, string.Format("update {0} set {1} = @p0 where iMasterId = @p1", QuoteTableName(strTable), QuoteColumnName(strField)),
                            objMassUpdate.Value ?? DBNull.Value, iMasterId);
                    }
                });
                ReturnMessege objReturnMessege = GenerationResult(strError, 0);
                // Value is the number of rows updated, as text, and ID is always 0.
                objReturnMessege.Value = iCount.ToString();
                return objReturnMessege;
            }
            catch (Exception ex)
            {
                LogSaveStep("MassUpdate", ex);
                return GenerationResult(ex.Message, 0);
            }
        }

        /// <summary>
        /// A field's audit trail (the field's changes in all masters), newest first.
        /// </summary>
        public AuditTrial[] GetAuditTrial(FieldInfo objFieldInfo, int iCompanyId)
        {
            List<AuditTrial> lstAudit = new List<AuditTrial>();
            try
            {
                EnsureGenerationDb(iCompanyId);
                // Filtered by field id only, so it holds that field's changes in every master. The
                // left join keeps entries whose user is gone, with an empty login name.
                DataTable dt = ParameterizedSql.Table(m_db, null, @"select A.iMasterId, A.iFieldId, isnull(A.sOldValue,'') sOldValue, isnull(A.sNewValue,'') sNewValue, A.iUserId, isnull(U.sLoginName,'') sLoginName, A.dModifiedDate
                            from mCore_MasterAuditTrial A With (ReadUncommitted) left join mSec_Users U With (ReadUncommitted) on U.iUserId = A.iUserId
                            where A.iFieldId = @p0 order by A.dModifiedDate desc", objFieldInfo.FieldId);
                foreach (DataRow dr in dt.Rows)
                {
                    AuditTrial objAudit = new AuditTrial();
                    objAudit.MasterId = Convert.ToInt32(dr["iMasterId"]);
                    objAudit.FieldId = Convert.ToInt32(dr["iFieldId"]);
                    objAudit.OldValue = Convert.ToString(dr["sOldValue"]);
                    objAudit.NewValue = Convert.ToString(dr["sNewValue"]);
                    objAudit.UserId = Convert.ToInt32(dr["iUserId"]);
                    objAudit.UserName = Convert.ToString(dr["sLoginName"]);
                    objAudit.ModifiedDate = Convert.ToDateTime(dr["dModifiedDate"]);
                    lstAudit.Add(objAudit);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the entries read before the exception still come
                // back.
                LogSaveStep("GetAuditTrial", ex);
            }
            return lstAudit.ToArray();
        }

        /// <summary>
        /// The next value of an auto-increment field: its parts (cCore_MasterFieldsIncrement, in
        /// order) put together — a part naming a field (TypeID) takes that field's value from the
        /// record (StartPosition/NumberOfChars cut it), a part of digits is the counter (its width
        /// and first value), any other part is text — and the counter one above the highest the
        /// field holds after that prefix. With bWithTrans the call runs on the save's transaction.
        /// </summary>
        public ReturnMessege GetIncremetalValue(SaveFieldIncrement objSaveFieldIncrement, bool bWithTrans, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                // With bWithTrans the reads run on m_Trans, the transaction field of the save in
                // progress, so values that save has already written count too. Otherwise they run
                // outside any transaction.
                DbTransaction objTran = bWithTrans ? m_Trans : null;
                DataTable dtParts = ParameterizedSql.Table(m_db, objTran, "select iSeq, iType, iTypeId, isnull(sValue,'') sValue, isnull(iStartPos,0) iStartPos, isnull(iNumChars,0) iNumChars from cCore_MasterFieldsIncrement where iFieldId = @p0 order by iSeq", objSaveFieldIncrement.FieldId);
                // Parts come in iSeq order, with null text read as "" and null positions as 0.
                // Convert.ToByte throws for values above 255, which the catch below turns into an
                // error result.
                List<FieldIncrement> lstParts = dtParts.Rows.Cast<DataRow>().Select(dr => new FieldIncrement
                {
                    Sequence = Convert.ToByte(dr["iSeq"]),
                    Type = Convert.ToByte(dr["iType"]),
                    TypeID = Convert.ToInt32(dr["iTypeId"]),
                    Value = Convert.ToString(dr["sValue"]),
                    StartPosition = Convert.ToByte(dr["iStartPos"]),
                    NumberOfChars = Convert.ToByte(dr["iNumChars"])
                }).ToList();
                Dictionary<int, string> dicFieldNames = new Dictionary<int, string>();
                // Field names are looked up only for parts that name a field, so
                // BuildIncrementValue can match the record's values by name as well as by id.
                foreach (FieldIncrement objPart in lstParts.Where(p => p.TypeID > 0))
                {
                    dicFieldNames[objPart.TypeID] = Convert.ToString(ParameterizedSql.Scalar(m_db, objTran, "select sFieldName from cCore_MasterFields where iFieldId = @p0", objPart.TypeID));
                }
                string strTable = QuoteTableName(objSaveFieldIncrement.TableName);
                string strField = QuoteColumnName(objSaveFieldIncrement.FieldName);
                // The callback receives the built prefix and returns every stored value of the
                // field that starts with it, on the same transaction choice.
                string strValue = BuildIncrementValue(lstParts, dicFieldNames, objSaveFieldIncrement.FieldValues, strPrefix =>
                {
                    // The backslash is escaped first so the escapes added after it are not
                    // doubled; %, _ and [ are LIKE wildcards and become literals. Example: prefix
                    // "A_1" searches "A\_1%".
                    DataTable dt = ParameterizedSql.Table(m_db, objTran, string.Format("select {0} from {1} where {0} like @p0 escape '\\'", strField, strTable),
                        strPrefix.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_").Replace("[", "\\[") + "%");
                    return dt.Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0]));
                });
                // ID is the increment field's id, and Value is the new text.
                ReturnMessege objReturnMessege = GenerationResult("", objSaveFieldIncrement.FieldId);
                objReturnMessege.Value = strValue;
                return objReturnMessege;
            }
            catch (Exception ex)
            {
                LogSaveStep("GetIncremetalValue", ex);
                return GenerationResult(ex.Message, objSaveFieldIncrement.FieldId);
            }
        }

        /// <summary>
        /// Puts an increment field's value together from its parts (see GetIncremetalValue); the
        /// values already held that start with the prefix come from the given reader.
        /// </summary>
        internal static string BuildIncrementValue(List<FieldIncrement> lstParts, Dictionary<int, string> dicFieldNames, IdNamePair[] arrFieldValues, Func<string, IEnumerable<string>> fnExisting)
        {
            // The prefix collects the parts before the counter and the suffix the parts after it.
            // Only the counter's digits vary between records.
            StringBuilder sbPrefix = new StringBuilder();
            StringBuilder sbSuffix = new StringBuilder();
            string strCounter = null;
            foreach (FieldIncrement objPart in lstParts.OrderBy(p => p.Sequence))
            {
                string strPart;
                // A field part takes the value whose ID is the part's TypeID, or whose Name equals
                // that field's name ignoring case, using its Tag as text. No match gives "".
                if (objPart.TypeID > 0)
                {
                    string strName = dicFieldNames.ContainsKey(objPart.TypeID) ? dicFieldNames[objPart.TypeID] : "";
                    IdNamePair objValue = (arrFieldValues ?? new IdNamePair[0]).FirstOrDefault(p => p.ID == objPart.TypeID || string.Equals(p.Name, strName, StringComparison.OrdinalIgnoreCase));
                    strPart = objValue == null ? "" : Convert.ToString(objValue.Tag);
                    // StartPosition is clipped to the value's length, so one past the end gives
                    // "". Example: "DELHI" with StartPosition 1 and NumberOfChars 2 becomes
                    // "ELHI", then "EL"; a NumberOfChars of 0 keeps the rest.
                    int iStart = Math.Min((int)objPart.StartPosition, strPart.Length);
                    strPart = strPart.Substring(iStart);
                    if (objPart.NumberOfChars > 0 && strPart.Length > objPart.NumberOfChars)
                    {
                        strPart = strPart.Substring(0, objPart.NumberOfChars);
                    }
                }
                else if (strCounter == null && objPart.Value.Length > 0 && objPart.Value.All(char.IsDigit))
                {
                    // Only the first all-digit text part becomes the counter. Its text is both the
                    // start value and the width, so "0001" starts at 1 and pads to four digits;
                    // later all-digit parts are ordinary text.
                    strCounter = objPart.Value;
                    continue;
                }
                else
                {
                    strPart = objPart.Value;
                }
                (strCounter == null ? sbPrefix : sbSuffix).Append(strPart);
            }
            // With no counter part every part went into the prefix, and the counter starts at 1
            // with a width of one.
            strCounter = strCounter ?? "1";
            string strPrefix = sbPrefix.ToString();
            string strSuffix = sbSuffix.ToString();
            // lNext starts at the counter's own value, so stored numbers below it never lower it.
            // A digit string longer than a long can hold makes Parse throw.
            long lNext = long.Parse(strCounter, CultureInfo.InvariantCulture);
            foreach (string strExisting in fnExisting(strPrefix))
            {
                // A stored value counts only if it is longer than the prefix and ends with the
                // suffix; an empty suffix matches every value.
                if (strExisting.Length <= strPrefix.Length || !strExisting.EndsWith(strSuffix))
                {
                    continue;
                }
                string strNumber = strExisting.Substring(strPrefix.Length, strExisting.Length - strPrefix.Length - strSuffix.Length);
                long lNumber;
                // Only all-digit middles count, and NumberStyles.None allows no sign or spaces.
                // Example: prefix "INV-", counter "0001", suffix "/A"; stored "INV-0007/A" and
                // "INV-12/A" lift lNext to 8 and then 13, and "INV-X9/A" is skipped.
                if (strNumber.Length > 0 && strNumber.All(char.IsDigit) && long.TryParse(strNumber, NumberStyles.None, CultureInfo.InvariantCulture, out lNumber) && lNumber >= lNext)
                {
                    lNext = lNumber + 1;
                }
            }
            // Continuing the example, 13 pads to "0013" and gives "INV-0013/A". A number wider
            // than the counter is not cut: after "9999" the next value has five digits.
            return strPrefix + lNext.ToString(CultureInfo.InvariantCulture).PadLeft(strCounter.Length, '0') + strSuffix;
        }

        /// <summary>
        /// Saves a record from the quick-create form through the masters API save (SaveMaster):
        /// sName, sCode and Alias are the record's name, code and alias, every value goes into its
        /// header row. The saved record's id comes back in ID.
        /// </summary>
        public ReturnMessege SaveQuickCreate(QuickCreateSave objQuickCreateSave, int iCompanyId, int UserId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                IdNamePair[] arrValues = objQuickCreateSave.Values ?? new IdNamePair[0];
                // Looks a value up by name, ignoring case; the first match's Tag comes back as
                // text and a missing name gives "".
                Func<string, string> fnValue = strName =>
                {
                    IdNamePair objPair = arrValues.FirstOrDefault(p => string.Equals(p.Name, strName, StringComparison.OrdinalIgnoreCase));
                    return objPair == null ? "" : Convert.ToString(objPair.Tag);
                };
                string strError = "";
                // The master's table name, expected in the form m{Module}_{Master}, which the
                // lines below split.
                string strMasterName = new MasterCommon(iCompanyId).GetMasterNameByMasterTypeId(objQuickCreateSave.MasterTypeId, iCompanyId, ref strError);
                if (strError.Length > 0)
                {
                    return GenerationResult(strError, 0);
                }
                MasterAPI objMasterAPI = new MasterAPI();
                objMasterAPI.MasterTypeId = objQuickCreateSave.MasterTypeId;
                objMasterAPI.MasterId = objQuickCreateSave.MasterId;
                // "mCore_Account" gives module "Core" and master "Account". A name without "_"
                // makes Substring throw, and the catch turns that into the error result.
                objMasterAPI.ModuleName = strMasterName.Substring(1, strMasterName.IndexOf('_') - 1);
                objMasterAPI.MasterName = strMasterName.Substring(strMasterName.IndexOf('_') + 1);
                objMasterAPI.Name = fnValue("sName");
                objMasterAPI.Code = fnValue("sCode");
                objMasterAPI.Alias = fnValue("Alias");
                objMasterAPI.ParentId = objQuickCreateSave.ParentId;
                objMasterAPI.TreeId = objQuickCreateSave.TreeId;
                objMasterAPI.IsGroup = objQuickCreateSave.IsGroup;
                objMasterAPI.UserId = UserId;
                objMasterAPI.CompanyId = iCompanyId;
                objMasterAPI.LanguageId = objQuickCreateSave.LanguageId;
                objMasterAPI.AlternateLanguageId = objQuickCreateSave.AltLanguageId;
                objMasterAPI.HeaderData = new MAPIHeaderData();
                objMasterAPI.HeaderData.MAPIDataRow = new MAPIDataRow();
                // Every value except Alias goes into the header row under its own name, including
                // sName and sCode. Alias reaches the record only through objMasterAPI.Alias.
                foreach (IdNamePair objPair in arrValues.Where(p => !string.Equals(p.Name, "Alias", StringComparison.OrdinalIgnoreCase)))
                {
                    objMasterAPI.HeaderData.MAPIDataRow.AddField(objPair.Name, objPair.Tag);
                }
                // SaveMaster may fill strError. An id of 0 or less with no error text still counts
                // as a failure.
                int iMasterId = SaveMaster(objMasterAPI, ref strError, iCompanyId, UserId);
                if (strError.Length == 0 && iMasterId <= 0)
                {
                    strError = "Master not saved";
                }
                return GenerationResult(strError, iMasterId);
            }
            catch (Exception ex)
            {
                LogSaveStep("SaveQuickCreate", ex);
                return GenerationResult(ex.Message, 0);
            }
        }

        #endregion

        #region Account and product settings

        /// <summary>
        /// A master's type settings: an account's account type, a product's product type and
        /// valuation method.
        /// </summary>
        public MasterSetTypeProperty GetMasterProperties(int iMasterId, int iMasterTypeId, int iCompanyId)
        {
            MasterSetTypeProperty objProperty = new MasterSetTypeProperty();
            objProperty.MasterTypeId = iMasterTypeId;
            objProperty.MasterIds = new int[] { iMasterId };
            objProperty.ErrorMessege = "";
            try
            {
                EnsureGenerationDb(iCompanyId);
                // Only accounts and products have settings here; any other type comes back with
                // the defaults. Convert.ToInt32 of a null scalar, for a missing account, gives 0.
                if (iMasterTypeId == (int)MasterType.Account)
                {
                    objProperty.AccountType = Convert.ToInt32(ParameterizedSql.Scalar(m_db, null, "select isnull(iAccountType,0) from mCore_Account With (ReadUncommitted) where iMasterId = @p0", iMasterId));
                }
                else if (iMasterTypeId == (int)MasterType.Product)
                {
                    DataTable dt = ParameterizedSql.Table(m_db, null, "select isnull(iProductType,0) iProductType, isnull(iValuationMethod,0) iValuationMethod from mCore_Product With (ReadUncommitted) where iMasterId = @p0", iMasterId);
                    // A missing product row leaves the product type and valuation method at their
                    // defaults.
                    if (dt.Rows.Count > 0)
                    {
                        objProperty.ProductType = Convert.ToInt32(dt.Rows[0]["iProductType"]);
                        objProperty.ValuationMethod = Convert.ToInt32(dt.Rows[0]["iValuationMethod"]);
                    }
                }
            }
            catch (Exception ex)
            {
                LogSaveStep("GetMasterProperties", ex);
                objProperty.ErrorMessege = ex.Message;
            }
            return objProperty;
        }

        /// <summary>
        /// Sets the account type of the given accounts, or the product type and valuation method
        /// of the given products, in one transaction.
        /// </summary>
        public ReturnMessege SaveMasterTypeOrProperty(MasterSetTypeProperty objMasterSetTypeProperty, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // Every listed master gets the same values. For types other than account and
                    // product the loop writes nothing and the call still succeeds.
                    foreach (int iMasterId in objMasterSetTypeProperty.MasterIds ?? new int[0])
                    {
                        if (objMasterSetTypeProperty.MasterTypeId == (int)MasterType.Account)
                        {
                            ParameterizedSql.Execute(m_db, objTran, "update mCore_Account set iAccountType = @p0 where iMasterId = @p1", objMasterSetTypeProperty.AccountType, iMasterId);
                        }
                        else if (objMasterSetTypeProperty.MasterTypeId == (int)MasterType.Product)
                        {
                            ParameterizedSql.Execute(m_db, objTran, "update mCore_Product set iProductType = @p0, iValuationMethod = @p1 where iMasterId = @p2", objMasterSetTypeProperty.ProductType, objMasterSetTypeProperty.ValuationMethod, iMasterId);
                        }
                    }
                });
                // On success ID is the master type id; on an exception it is 0.
                return GenerationResult(strError, objMasterSetTypeProperty.MasterTypeId);
            }
            catch (Exception ex)
            {
                LogSaveStep("SaveMasterTypeOrProperty", ex);
                return GenerationResult(ex.Message, 0);
            }
        }

        /// <summary>
        /// Replaces the account's split over departments (mCore_DeptAppropriation: value per
        /// department); true when saved.
        /// </summary>
        public bool SaveDeptAppropriation(DeptAppropriation[] arrDeptApp, int iAcctId, int iCompId)
        {
            EnsureGenerationDb(iCompId);
            // Delete and inserts share one transaction, so the stored split always equals the
            // array given. A null or empty array clears it. Failures are logged, and only true or
            // false comes back.
            string strError = ParameterizedSql.InTransaction(m_db, objTran =>
            {
                ParameterizedSql.Execute(m_db, objTran, "delete from mCore_DeptAppropriation where iAccountId = @p0", iAcctId);
                foreach (DeptAppropriation objApp in arrDeptApp ?? new DeptAppropriation[0])
                {
                    ParameterizedSql.Execute(m_db, objTran, "insert into mCore_DeptAppropriation (iAccountId, iDeptId, fValue) values (@p0, @p1, @p2)", iAcctId, objApp.DeptId, objApp.Value);
                }
            });
            if (strError.Length > 0)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "SaveDeptAppropriation", strError));
            }
            return strError.Length == 0;
        }

        /// <summary>
        /// The account's split over departments.
        /// </summary>
        public DeptAppropriation[] LoadDeptAppropriation(int iAccountId, int iCompId)
        {
            try
            {
                EnsureGenerationDb(iCompId);
                // Ordered by department. On a failure an empty array comes back, the same as for
                // an account with no split.
                return ParameterizedSql.Table(m_db, null, "select iDeptId, fValue from mCore_DeptAppropriation With (ReadUncommitted) where iAccountId = @p0 order by iDeptId", iAccountId)
                    .Rows.Cast<DataRow>().Select(dr => new DeptAppropriation(Convert.ToInt32(dr["iDeptId"]), Convert.ToDouble(dr["fValue"]))).ToArray();
            }
            catch (Exception ex)
            {
                LogSaveStep("LoadDeptAppropriation", ex);
                return new DeptAppropriation[0];
            }
        }

        /// <summary>
        /// Replaces a master's budget amounts (mCore_MasterBudget: an amount a period start date,
        /// account or product budget).
        /// </summary>
        public ReturnMessege SaveAcctBudgets(Budgets objBudgets, int iCompId)
        {
            try
            {
                EnsureGenerationDb(iCompId);
                // Dates and amounts pair by index, up to the shorter array: three dates with two
                // amounts store two rows and drop the third date.
                int[] arrDates = objBudgets.Dates ?? new int[0];
                decimal[] arrAmounts = objBudgets.Amounts ?? new decimal[0];
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // Only rows of the same kind (bAccount) are replaced, so a master's account
                    // budget and product budget stay apart.
                    ParameterizedSql.Execute(m_db, objTran, "delete from mCore_MasterBudget where iMasterId = @p0 and bAccount = @p1", objBudgets.MasterId, objBudgets.IsAccount);
                    for (int i = 0; i < arrDates.Length && i < arrAmounts.Length; i++)
                    {
                        ParameterizedSql.Execute(m_db, objTran, "insert into mCore_MasterBudget (iMasterId, bAccount, iDate, fAmount) values (@p0, @p1, @p2, @p3)", objBudgets.MasterId, objBudgets.IsAccount, arrDates[i], arrAmounts[i]);
                    }
                });
                return GenerationResult(strError, objBudgets.MasterId);
            }
            catch (Exception ex)
            {
                LogSaveStep("SaveAcctBudgets", ex);
                return GenerationResult(ex.Message, objBudgets.MasterId);
            }
        }

        /// <summary>
        /// A master's budget amounts by period, the account budget (bActType) or the product one.
        /// </summary>
        public Budgets GetBugdet(int iMasterId, bool bActType, int iCompId)
        {
            Budgets objBudgets = new Budgets();
            objBudgets.MasterId = iMasterId;
            objBudgets.IsAccount = bActType;
            objBudgets.ErrorMessege = "";
            try
            {
                EnsureGenerationDb(iCompId);
                DataTable dt = ParameterizedSql.Table(m_db, null, "select iDate, fAmount from mCore_MasterBudget With (ReadUncommitted) where iMasterId = @p0 and bAccount = @p1 order by iDate", iMasterId, bActType);
                // Both arrays follow the same iDate order, so Amounts[i] belongs to Dates[i], as
                // SaveAcctBudgets expects.
                objBudgets.Dates = dt.Rows.Cast<DataRow>().Select(dr => Convert.ToInt32(dr["iDate"])).ToArray();
                objBudgets.Amounts = dt.Rows.Cast<DataRow>().Select(dr => Convert.ToDecimal(dr["fAmount"])).ToArray();
            }
            catch (Exception ex)
            {
                LogSaveStep("GetBugdet", ex);
                objBudgets.ErrorMessege = ex.Message;
            }
            return objBudgets;
        }

        /// <summary>
        /// An account's credit settings: its credit limit, the credit-limit authorization of its
        /// group in the tree (mCore_MapCreditLimit), its limits by FA tag
        /// (mCore_DefineCreditLimitByFATag).
        /// </summary>
        public CreditManagementDtls GetCreditManagementDtls(int iMasterId, int iTreeId, int iCompanyId)
        {
            CreditManagementDtls objCredit = new CreditManagementDtls();
            objCredit.AccountId = iMasterId;
            objCredit.ErrorMessege = "";
            try
            {
                EnsureGenerationDb(iCompanyId);
                // The account's row in the given tree's view gives its limit and its parent group.
                // With no row the limit and the authorization stay 0.
                DataTable dt = ParameterizedSql.Table(m_db, null, "select isnull(fCreditLimit,0) fCreditLimit, isnull(iParentId,0) iParentId from vmCore_Account With (ReadUncommitted) where iMasterId = @p0 and iTreeId = @p1", iMasterId, iTreeId);
                if (dt.Rows.Count > 0)
                {
                    objCredit.CreditLimit = Convert.ToDouble(dt.Rows[0]["fCreditLimit"]);
                    // The authorization comes from the first mapping of the account's parent
                    // group; no mapping gives 0.
                    object objAuth = ParameterizedSql.Scalar(m_db, null, "select top 1 iCrLmtAuthId from mCore_MapCreditLimit With (ReadUncommitted) where iCustomergroupId = @p0", Convert.ToInt32(dt.Rows[0]["iParentId"]));
                    objCredit.CreditLimitAuthId = (objAuth == null || objAuth == DBNull.Value) ? 0 : Convert.ToInt32(objAuth);
                }
                // The FA-tag limits are read whatever the tree is. Each pair holds the tag id as
                // ID, the credit days as text in the name, and the limit as the third constructor
                // argument.
                objCredit.FATagLimits = ParameterizedSql.Table(m_db, null, "select iFATagId, isnull(dUserCreditLimit,0) dUserCreditLimit, isnull(iUserCreditDays,0) iUserCreditDays from mCore_DefineCreditLimitByFATag With (ReadUncommitted) where iAccountId = @p0 order by iFATagId", iMasterId)
                    .Rows.Cast<DataRow>().Select(dr => new IdNamePair(Convert.ToInt32(dr["iFATagId"]), Convert.ToString(dr["iUserCreditDays"]), Convert.ToDouble(dr["dUserCreditLimit"]))).ToArray();
            }
            catch (Exception ex)
            {
                LogSaveStep("GetCreditManagementDtls", ex);
                objCredit.ErrorMessege = ex.Message;
            }
            return objCredit;
        }

        /// <summary>
        /// Moves the postings of the given accounts (as account and as contra account) of the
        /// current year to the target account, in one transaction; the number of lines moved comes
        /// back in Value.
        /// </summary>
        public ReturnMessege SaveTranferAccount(AccountTransfer objAccountTransfer, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                // The target account is removed from the sources. Example: target 10 and sources
                // [10,12,13] leave [12,13]; an empty remainder returns an error before any write.
                int[] arrFrom = (objAccountTransfer.FromAccountIds ?? new int[0]).Where(i => i != objAccountTransfer.ToAccountId).ToArray();
                if (arrFrom.Length == 0)
                {
                    return GenerationResult("No account to transfer", objAccountTransfer.ToAccountId);
                }
                // The year id becomes the table suffix, so only postings in the current year's
                // tCore_Data table move.
                string strYear = FConvert.GetYearId(iCompanyId).ToString();
                List<object> lstValues = new List<object> { objAccountTransfer.ToAccountId };
                lstValues.AddRange(arrFrom.Cast<object>());
                string strIn = GenerationInList(1, arrFrom.Length);
                int iCount = 0;
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // Both updates bind the same values, the target as @p0 and the sources from
                    // @p1. One moves the lines booked on the sources (iBookNo), the other the
                    // lines that name them as contra account (iCode); a line matching both is
                    // counted twice in Value.
                    iCount += ParameterizedSql.Execute(m_db, objTran, string.Format("update tCore_Data_{0} set iBookNo = @p0 where iBookNo in ({1})", strYear, strIn), lstValues.ToArray());
                    iCount += ParameterizedSql.Execute(m_db, objTran, string.Format("update tCore_Data_{0} set iCode = @p0 where iCode in ({1})", strYear, strIn), lstValues.ToArray());
                });
                ReturnMessege objReturnMessege = GenerationResult(strError, objAccountTransfer.ToAccountId);
                objReturnMessege.Value = iCount.ToString();
                return objReturnMessege;
            }
            catch (Exception ex)
            {
                LogSaveStep("SaveTranferAccount", ex);
                return GenerationResult(ex.Message, objAccountTransfer.ToAccountId);
            }
        }

        /// <summary>
        /// An account's movement in the current year, by month or by the days of a month of a
        /// year: the opening balance (opening-balance vouchers), the credits (Issues) and the
        /// debits (Receipts), as BackTrack lines in Data.
        /// </summary>
        public ReturnMessege GetAcctBackTrack(BackTrackLoad objBackTrackSaving, int iCompanyId)
        {
            // ID is the selected row's id, which the query uses as the account (@p0).
            ReturnMessege objReturnMessege = GenerationResult("", objBackTrackSaving.SelectedRowId);
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strYear = FConvert.GetYearId(iCompanyId).ToString();
                // Day mode adds a Date_ column, groups and sorts by it, and limits the rows to the
                // chosen month and year; month mode groups by year and month only.
                string strDay = objBackTrackSaving.IsMonth ? "" : ", DATEPART(day, dbo.IntToDate(H.iDate))";
                // Masking iVoucherType with 0xff00 keeps its high byte, so type 0x0203 gives
                // 0x0200 = 512 and counts as opening balance. Issues is the absolute sum of
                // negative amounts, Receipts the sum of positive ones.
                string strQuery = string.Format(@"select DATEPART(year, dbo.IntToDate(H.iDate)) Year_, DATEPART(month, dbo.IntToDate(H.iDate)) Month_{1} {2},
                        sum(case when (H.iVoucherType & 0xff00) = 512 then D.mAmount1 else 0 end) OpeningBal,
                        abs(sum(case when (H.iVoucherType & 0xff00) <> 512 and D.mAmount1 < 0 then D.mAmount1 else 0 end)) Issues,
                        sum(case when (H.iVoucherType & 0xff00) <> 512 and D.mAmount1 > 0 then D.mAmount1 else 0 end) Receipts
                        from tCore_Data_{0} D With (ReadUncommitted) join tCore_Header_{0} H With (ReadUncommitted) on H.iHeaderId = D.iHeaderId
                        where D.iBookNo = @p0 {3}
                        group by DATEPART(year, dbo.IntToDate(H.iDate)), DATEPART(month, dbo.IntToDate(H.iDate)){1}
                        order by 1, 2{4}", strYear, strDay, objBackTrackSaving.IsMonth ? "" : "Date_",
                    objBackTrackSaving.IsMonth ? "" : "and DATEPART(month, dbo.IntToDate(H.iDate)) = @p1 and DATEPART(year, dbo.IntToDate(H.iDate)) = @p2",
                    objBackTrackSaving.IsMonth ? "" : ", 3");
                // All three values are always bound; in month mode @p1 and @p2 appear nowhere in
                // the SQL and are ignored.
                DataTable dt = ParameterizedSql.Table(m_db, null, strQuery, objBackTrackSaving.SelectedRowId, objBackTrackSaving.SelectedMonth, objBackTrackSaving.SelectedYear);
                List<BackTrack> lstBackTrack = new List<BackTrack>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Each line is built with the instance's m_objCalType.
                    BackTrack objLine = new BackTrack(m_objCalType);
                    objLine.Year = Convert.ToInt32(dr["Year_"]);
                    objLine.Month = Convert.ToInt32(dr["Month_"]);
                    if (!objBackTrackSaving.IsMonth)
                    {
                        objLine.Day = Convert.ToInt32(dr["Date_"]);
                    }
                    objLine.OpeningBalance = Convert.ToDecimal(dr["OpeningBal"]);
                    objLine.Issues = Convert.ToDecimal(dr["Issues"]);
                    objLine.Receipts = Convert.ToDecimal(dr["Receipts"]);
                    lstBackTrack.Add(objLine);
                }
                objReturnMessege.Data = lstBackTrack.ToArray();
            }
            catch (Exception ex)
            {
                LogSaveStep("GetAcctBackTrack", ex);
                objReturnMessege = GenerationResult(ex.Message, objBackTrackSaving.SelectedRowId);
            }
            return objReturnMessege;
        }

        /// <summary>
        /// Whether a product's new bin capacity holds the stock each bin has of it now (the bins'
        /// quantities of the current year); the bins it would not hold are named in the error.
        /// </summary>
        public object CheckbinCapacityforProduct(int iCompanyId, int iProductId, int changedBinCapcity, ref string strErrorMessege)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strYear = FConvert.GetYearId(iCompanyId).ToString();
                // Sums the product's quantity per bin in the current year and keeps only the bins
                // whose total is above the new capacity; a total equal to it passes. A bin with no
                // mCore_Bins row is named "".
                DataTable dt = ParameterizedSql.Table(m_db, null, string.Format(@"select isnull(M.sName,'') sName, sum(B.fQuantity) fQuantity
                        from tCore_Bins_{0} B With (ReadUncommitted) join tCore_Indta_{0} I With (ReadUncommitted) on I.iBodyId = B.iBodyId
                        left join mCore_Bins M With (ReadUncommitted) on M.iMasterId = B.iBin
                        where I.iProduct = @p0 group by B.iBin, M.sName having sum(B.fQuantity) > @p1", strYear), iProductId, changedBinCapcity);
                // Returns a boxed bool. False means either some bins hold too much or the check
                // failed, and the error text tells which.
                if (dt.Rows.Count > 0)
                {
                    strErrorMessege = "Bin capacity is less than the stock in bin(s): " + string.Join(", ", dt.Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr["sName"])).ToArray());
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogSaveStep("CheckbinCapacityforProduct", ex);
                strErrorMessege = ex.Message;
                return false;
            }
        }

        #endregion

        #region Product attributes and alternates

        /// <summary>
        /// The product attributes (mCore_Product_Attrs) of that name.
        /// </summary>
        public ProdAttributeDtls[] GetAttributes(string sName, ref string strErrorMessege, int iCompanyId)
        {
            EnsureGenerationDb(iCompanyId);
            // A null name is searched as "".
            return ReadProductAttributes("sName = @p0", sName ?? "", ref strErrorMessege);
        }

        private ProdAttributeDtls[] ReadProductAttributes(string strWhere, object objValue, ref string strErrorMessege)
        {
            try
            {
                // strWhere comes from this class's callers and holds @p0, which binds to objValue.
                // Rows are ordered by master, then attribute number, and any failure is logged
                // under GetAttributes with an empty array returned.
                return ParameterizedSql.Table(m_db, null, "select iMasterId, iAttrNo, isnull(sName,'') sName, isnull(sCode,'') sCode from mCore_Product_Attrs With (ReadUncommitted) where " + strWhere + " order by iMasterId, iAttrNo", objValue)
                    .Rows.Cast<DataRow>().Select(dr => new ProdAttributeDtls
                    {
                        MasterId = Convert.ToInt32(dr["iMasterId"]),
                        AttrNo = Convert.ToInt32(dr["iAttrNo"]),
                        Name = Convert.ToString(dr["sName"]),
                        Code = Convert.ToString(dr["sCode"])
                    }).ToArray();
            }
            catch (Exception ex)
            {
                LogSaveStep("GetAttributes", ex);
                strErrorMessege = ex.Message;
                return new ProdAttributeDtls[0];
            }
        }

        /// <summary>
        /// A product's alternate (type 1) and related (type 2) products, in their order.
        /// </summary>
        public AlternateRelatedProduct GetARProduct(ARProduct objARProduct, int iCompanyId)
        {
            AlternateRelatedProduct objAR = new AlternateRelatedProduct();
            objAR.ProductId = objARProduct.ProductId;
            objAR.ErrorMessege = "";
            try
            {
                EnsureGenerationDb(iCompanyId);
                DataTable dt = ParameterizedSql.Table(m_db, null, "select iLinkProductId, iType from mCore_AlternateRelatedProduct With (ReadUncommitted) where iProductId = @p0 order by iType, iSequence", objARProduct.ProductId);
                // One read serves both lists: type 1 rows become alternates and type 2 rows
                // related products, each in its saved iSequence order. Rows of any other type are
                // ignored.
                objAR.AlternateProducts = dt.Rows.Cast<DataRow>().Where(dr => Convert.ToInt32(dr["iType"]) == 1).Select(dr => Convert.ToInt32(dr["iLinkProductId"])).ToArray();
                objAR.RelatedProducts = dt.Rows.Cast<DataRow>().Where(dr => Convert.ToInt32(dr["iType"]) == 2).Select(dr => Convert.ToInt32(dr["iLinkProductId"])).ToArray();
            }
            catch (Exception ex)
            {
                LogSaveStep("GetARProduct", ex);
                objAR.ErrorMessege = ex.Message;
            }
            return objAR;
        }

        /// <summary>
        /// Replaces a product's alternate and related products.
        /// </summary>
        public ReturnMessege SaveARProduct(AlternateRelatedProduct objAlternateRelatedProduct, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // Every link of the product is deleted first, then alternates are stored as
                    // type 1 and related products as type 2. iSequence counts from 0 within each
                    // list, which is the order GetARProduct reads them in.
                    ParameterizedSql.Execute(m_db, objTran, "delete from mCore_AlternateRelatedProduct where iProductId = @p0", objAlternateRelatedProduct.ProductId);
                    int[][] arrLists = { objAlternateRelatedProduct.AlternateProducts ?? new int[0], objAlternateRelatedProduct.RelatedProducts ?? new int[0] };
                    for (int iType = 1; iType <= 2; iType++)
                    {
                        int[] arrIds = arrLists[iType - 1];
                        for (int i = 0; i < arrIds.Length; i++)
                        {
                            ParameterizedSql.Execute(m_db, objTran, "insert into mCore_AlternateRelatedProduct (iProductId, iLinkProductId, iType, iSequence) values (@p0, @p1, @p2, @p3)",
                                objAlternateRelatedProduct.ProductId, arrIds[i], iType, i);
                        }
                    }
                });
                return GenerationResult(strError, objAlternateRelatedProduct.ProductId);
            }
            catch (Exception ex)
            {
                LogSaveStep("SaveARProduct", ex);
                return GenerationResult(ex.Message, objAlternateRelatedProduct.ProductId);
            }
        }

        #endregion

        #region Masters XML export and import

        /// <summary>
        /// Writes the masters of the given types (their tables and fields, each record's rows in
        /// every table and its tree rows, the types' trees) as the masters XML FXMLReader reads; for
        /// a location only the records above the id last sent to it when new ones are asked for.
        /// The XML comes back in Value and is written to Masters.xml in the export folder when one
        /// is given.
        /// </summary>
        public ReturnMessege ExportMasterDataToXML(MDIERetrieve objMDIERetrieve, int iCompanyId, string strExportPath)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                StringBuilder sbXml = new StringBuilder();
                XmlWriterSettings objSettings = new XmlWriterSettings { OmitXmlDeclaration = true };
                using (XmlWriter objWriter = XmlWriter.Create(sbXml, objSettings))
                {
                    objWriter.WriteStartElement("Masters");
                    // Written as the bool's text, "True" or "False".
                    objWriter.WriteAttributeString("IsExportFromMaster", objMDIERetrieve.IsExportFromMaster.ToString());
                    foreach (SyncStatus objStatus in objMDIERetrieve.SyncStatus ?? new SyncStatus[0])
                    {
                        int iFromId = 0;
                        // For each master type, the sync details of the location being exported
                        // to.
                        SyncStatusDetails objDetails = (objStatus.arrSyncStatusDetails ?? new SyncStatusDetails[0]).FirstOrDefault(d => d.iLocationId == objMDIERetrieve.LocationId);
                        // Only a status asking for new records, with details for this location,
                        // starts after that location's last id. Example: iMaxId 150 writes ids
                        // above 150; otherwise iFromId stays 0 and every record goes out.
                        if (objStatus.bNew && objDetails != null)
                        {
                            iFromId = objDetails.iMaxId;
                        }
                        WriteMasterXml(objWriter, objStatus.iDocumentType, iFromId);
                    }
                    objWriter.WriteEndElement();
                }
                string strXml = sbXml.ToString();
                // The file is written, and overwritten, only when a folder is given; the XML comes
                // back in Value either way.
                if (!string.IsNullOrEmpty(strExportPath))
                {
                    File.WriteAllText(Path.Combine(strExportPath, "Masters.xml"), strXml, Encoding.UTF8);
                }
                ReturnMessege objReturnMessege = GenerationResult("", 0);
                objReturnMessege.Value = strXml;
                return objReturnMessege;
            }
            catch (Exception ex)
            {
                LogSaveStep("ExportMasterDataToXML", ex);
                return GenerationResult(ex.Message, 0);
            }
        }

        /// <summary>
        /// The masters another module's export refers to (a price book's, a letter of credit's):
        /// for each sync status the records of its master type whose ids it lists (iFailedIds),
        /// as the masters XML ImportDataFrmXMLToDB reads back; the XML comes back in Value.
        /// </summary>
        public ReturnMessege ExportMastersDataForOtherModules(MDIERetrieve objMDIERetrieve, int iCompanyId)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                StringBuilder sbXml = new StringBuilder();
                XmlWriterSettings objSettings = new XmlWriterSettings { OmitXmlDeclaration = true };
                using (XmlWriter objWriter = XmlWriter.Create(sbXml, objSettings))
                {
                    objWriter.WriteStartElement("Masters");
                    objWriter.WriteAttributeString("IsExportFromMaster", objMDIERetrieve.IsExportFromMaster.ToString());
                    foreach (SyncStatus objStatus in objMDIERetrieve.SyncStatus ?? new SyncStatus[0])
                    {
                        // Statuses without failed ids are skipped. With iFromId 0 every listed id
                        // that the main table holds can be written.
                        if (objStatus.iFailedIds != null && objStatus.iFailedIds.Length > 0)
                        {
                            WriteMasterXml(objWriter, objStatus.iDocumentType, 0, objStatus.iFailedIds);
                        }
                    }
                    objWriter.WriteEndElement();
                }
                ReturnMessege objReturnMessege = GenerationResult("", 0);
                objReturnMessege.Value = sbXml.ToString();
                return objReturnMessege;
            }
            catch (Exception ex)
            {
                LogSaveStep("ExportMastersDataForOtherModules", ex);
                return GenerationResult(ex.Message, 0);
            }
        }

        /// <summary>
        /// Writes one Master element: the type's tables with their fields, then Data with one
        /// Record per master holding a TableData per table, then TreeData with the type's trees.
        /// ImportMasterRecords reads the same shape back through FXMLReader.
        /// </summary>
        private void WriteMasterXml(XmlWriter objWriter, int iMasterTypeId, int iFromId, int[] arrMasterIds = null)
        {
            DataTable dtDef = ParameterizedSql.Table(m_db, null, "select sMasterName, sModule, isnull(bSearchBy,0) bSearchBy from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId = @p0", iMasterTypeId);
            // An unknown master type writes nothing, not even an empty Master element.
            if (dtDef.Rows.Count == 0)
            {
                return;
            }
            string strMasterName = Convert.ToString(dtDef.Rows[0]["sMasterName"]);
            string strModule = Convert.ToString(dtDef.Rows[0]["sModule"]);
            objWriter.WriteStartElement("Master");
            objWriter.WriteAttributeString("MasterName", strMasterName);
            objWriter.WriteAttributeString("ModuleName", strModule);
            objWriter.WriteAttributeString("MasterTypeId", iMasterTypeId.ToString());
            objWriter.WriteAttributeString("SearchBy", Convert.ToBoolean(dtDef.Rows[0]["bSearchBy"]).ToString());

            // The tables of the type's tabs, the one flagged as main table first, then by id;
            // TableType is written as "1" or "0".
            DataTable dtTables = ParameterizedSql.Table(m_db, null, @"select T.iTableId, T.sTableName, isnull(T.bTableType,0) bTableType from cCore_MasterTables T With (ReadUncommitted)
                    join cCore_MasterTabs Tab With (ReadUncommitted) on Tab.iTabId = T.iTabId where Tab.iMasterId = @p0 order by isnull(T.bMainTable,0) desc, T.iTableId", iMasterTypeId);
            List<string> lstTables = new List<string>();
            foreach (DataRow drTable in dtTables.Rows)
            {
                string strTable = Convert.ToString(drTable["sTableName"]);
                lstTables.Add(strTable);
                objWriter.WriteStartElement("Table");
                objWriter.WriteAttributeString("TableName", strTable);
                objWriter.WriteAttributeString("TableType", Convert.ToBoolean(drTable["bTableType"]) ? "1" : "0");
                objWriter.WriteStartElement("Fields");
                // Each field with its data type id, which is 0 when cCore_Fields has no row for
                // the field.
                foreach (DataRow drField in ParameterizedSql.Table(m_db, null, @"select F.sFieldName, isnull(D.iDataTypeId,0) iDataTypeId from cCore_MasterFields F With (ReadUncommitted)
                        left join cCore_Fields D With (ReadUncommitted) on D.iFieldId = F.iFieldId where F.iTableId = @p0 order by F.iFieldId", Convert.ToInt32(drTable["iTableId"])).Rows)
                {
                    objWriter.WriteStartElement("Field");
                    objWriter.WriteAttributeString("FieldName", Convert.ToString(drField["sFieldName"]));
                    objWriter.WriteAttributeString("DataType", Convert.ToString(drField["iDataTypeId"]));
                    objWriter.WriteEndElement();
                }
                objWriter.WriteEndElement();
                objWriter.WriteEndElement();
            }
            // The main table is put first when no tab lists it, and the tree table always goes
            // last, so each record's tree rows follow its data.
            string strMain = string.Format("m{0}_{1}", strModule, strMasterName);
            if (!lstTables.Contains(strMain))
            {
                lstTables.Insert(0, strMain);
            }
            lstTables.Add(strMain + "TreeDetails");

            objWriter.WriteStartElement("Data");
            // Masters above iFromId, in ascending id order, with rows whose iStatus is 5 left out.
            // The optional id list filters these rows one by one below, after all ids are read.
            DataTable dtIds = ParameterizedSql.Table(m_db, null, string.Format("select iMasterId from {0} With (ReadUncommitted) where iMasterId > @p0 and iStatus <> 5 order by iMasterId", QuoteTableName(strMain)), iFromId);
            foreach (DataRow drId in dtIds.Rows)
            {
                int iMasterId = Convert.ToInt32(drId["iMasterId"]);
                if (arrMasterIds != null && Array.IndexOf(arrMasterIds, iMasterId) < 0)
                {
                    continue;
                }
                objWriter.WriteStartElement("Record");
                foreach (string strTable in lstTables)
                {
                    objWriter.WriteStartElement("TableData");
                    objWriter.WriteAttributeString("TableName", strTable);
                    // Every row of the table for this master: one row for a header table, several
                    // for a body table, and one per tree for the tree table.
                    DataTable dtRows = ParameterizedSql.Table(m_db, null, string.Format("select * from {0} With (ReadUncommitted) where iMasterId = @p0", QuoteTableName(strTable)), iMasterId);
                    foreach (DataRow drRow in dtRows.Rows)
                    {
                        objWriter.WriteStartElement("Row");
                        foreach (DataColumn dc in dtRows.Columns)
                        {
                            // Null and binary columns are written as no attribute, so on import
                            // such a column is simply absent from the row.
                            if (drRow[dc] == DBNull.Value || dc.DataType == typeof(byte[]))
                            {
                                continue;
                            }
                            // Column names go through XmlConvert.EncodeLocalName and values
                            // through EncodeName, so a space becomes "_x0020_". Values are written
                            // with the invariant culture, so numbers and dates do not depend on
                            // the server's culture.
                            objWriter.WriteAttributeString(XmlConvert.EncodeLocalName(dc.ColumnName), XmlConvert.EncodeName(Convert.ToString(drRow[dc], CultureInfo.InvariantCulture)));
                        }
                        objWriter.WriteEndElement();
                    }
                    objWriter.WriteEndElement();
                }
                objWriter.WriteEndElement();
            }
            objWriter.WriteEndElement();

            objWriter.WriteStartElement("TreeData");
            // The type's trees from cCore_TreeView with their settings, null flags written as 0,
            // one attribute per column under its plain name.
            foreach (DataRow drTree in ParameterizedSql.Table(m_db, null, @"select iTreeId, isnull(sTreeName,'') sTreeName, isnull(bIsAuto,0) bIsAuto, isnull(bSort,0) bSort, isnull(bAlwaysAtZeroLevel,0) bAlwaysAtZeroLevel,
                    isnull(bAutoGroup,0) bAutoGroup, isnull(bIncludeGroups,0) bIncludeGroups, isnull(iFromTreeId,0) iFromTreeId from cCore_TreeView With (ReadUncommitted) where iMasterTypeId = @p0", iMasterTypeId).Rows)
            {
                objWriter.WriteStartElement("TreeRow");
                foreach (DataColumn dc in drTree.Table.Columns)
                {
                    objWriter.WriteAttributeString(dc.ColumnName, Convert.ToString(drTree[dc]));
                }
                objWriter.WriteEndElement();
            }
            objWriter.WriteEndElement();
            objWriter.WriteEndElement();
        }

        /// <summary>
        /// Imports a masters XML (the text given, or on the server the file at the import path):
        /// each record's main-table row is matched by code (else it takes the next free id), its
        /// other tables' rows are replaced, ids of masters named in the known mappings are mapped,
        /// all in one transaction. The new mappings come back in MasterIdCollection.
        /// </summary>
        public ReturnMessege ImportDataFrmXMLToDB(ImportDataFrmXMLToDB objImportDataFrmXMLToDB, int iCompanyId, string strImportPath, bool bIsServer)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strError = "";
                // On the server the file at the import path is read; otherwise the path is "" and
                // the XML text is parsed. A parse error returns before any transaction starts.
                List<MDIE> lstMasters = new FXMLReader().FDataImport(bIsServer ? strImportPath : "", objImportDataFrmXMLToDB.XMLValue, ref strError);
                if (strError.Length > 0)
                {
                    return GenerationResult(strError, 0);
                }
                // The caller's mappings are copied into a list that ImportMasterRecords extends
                // and that comes back in MasterIdCollection.
                List<MasterIdCollection> lstCollections = (objImportDataFrmXMLToDB.MasterIdCollections ?? new MasterIdCollection[0]).ToList();
                // Every master type of the XML is imported in one transaction, in document order.
                strError = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    foreach (MDIE objMaster in lstMasters)
                    {
                        ImportMasterRecords(objTran, objMaster, lstCollections);
                    }
                });
                ReturnMessege objReturnMessege = GenerationResult(strError, 0);
                objReturnMessege.MasterIdCollection = lstCollections.ToArray();
                return objReturnMessege;
            }
            catch (Exception ex)
            {
                LogSaveStep("ImportDataFrmXMLToDB", ex);
                return GenerationResult(ex.Message, 0);
            }
        }

        private void ImportMasterRecords(DbTransaction objTran, MDIE objMaster, List<MasterIdCollection> lstCollections)
        {
            // The record's table with this name, matched ignoring case, is taken as its main
            // table.
            string strMain = string.Format("m{0}_{1}", objMaster.ModuleName, objMaster.MasterName);
            // One mapping collection per master type, created when missing, so old ids only map to
            // new ids of the same type.
            MasterIdCollection objCollection = lstCollections.FirstOrDefault(c => c.MasterTypeId == objMaster.MasterTypeId);
            if (objCollection == null)
            {
                objCollection = new MasterIdCollection { MasterTypeId = objMaster.MasterTypeId };
                lstCollections.Add(objCollection);
            }
            // A positive number with a mapping becomes the new id, and anything else comes back
            // unchanged: 0, negatives, text and unmapped ids. Example: with old 12 mapped to 40,
            // "12" becomes "40". Mappings added earlier in this import count, so a parent imported
            // before its child is found.
            Func<string, string> fnMapId = strId =>
            {
                int iOld;
                if (!int.TryParse(strId, out iOld) || iOld <= 0)
                {
                    return strId;
                }
                MasterIdMapping objMap = objCollection.MasterIDs.FirstOrDefault(m => m.OldMasterId == iOld);
                return objMap == null ? strId : objMap.NewMasterId.ToString();
            };
            foreach (MDIERecord objRecord in objMaster.MDIERecord ?? new MDIERecord[0])
            {
                MDIETableData[] arrTables = objRecord.MDIETableData ?? new MDIETableData[0];
                MDIETableData objMainData = arrTables.FirstOrDefault(t => string.Equals(t.TableName, strMain, StringComparison.OrdinalIgnoreCase));
                // A record without a main-table row is skipped entirely, with no mapping and no
                // writes.
                if (objMainData == null || objMainData.MDIEFieldDataRow == null || objMainData.MDIEFieldDataRow.Length == 0)
                {
                    continue;
                }
                // Only the first main row supplies the old id and the code.
                MDIEFieldNameValue[] arrMainRow = objMainData.MDIEFieldDataRow[0].MDIEFieldNameValue ?? new MDIEFieldNameValue[0];
                MDIEFieldNameValue objOldId = arrMainRow.FirstOrDefault(f => f.FieldName == "iMasterId");
                MDIEFieldNameValue objCode = arrMainRow.FirstOrDefault(f => f.FieldName == "sCode");
                int iOldId = objOldId == null ? 0 : Convert.ToInt32(objOldId.Value);
                // A record is matched by sCode; without an sCode field it is always treated as
                // new.
                object objExisting = objCode == null ? null : ParameterizedSql.Scalar(m_db, objTran, string.Format("select iMasterId from {0} where sCode = @p0", QuoteTableName(strMain)), objCode.Value);
                bool bExists = objExisting != null && objExisting != DBNull.Value;
                // The next free id is read inside the transaction, so each new record sees the
                // earlier inserts: with a highest id of 40 the next records get 41, then 42.
                int iNewId = bExists ? Convert.ToInt32(objExisting) : Convert.ToInt32(ParameterizedSql.Scalar(m_db, objTran, string.Format("select isnull(max(iMasterId),0) + 1 from {0}", QuoteTableName(strMain))));
                // A repeated old id replaces its earlier mapping, so the latest record wins. A
                // missing iMasterId maps from 0.
                objCollection.MasterIDs.RemoveAll(m => m.OldMasterId == iOldId);
                objCollection.MasterIDs.Add(new MasterIdMapping { OldMasterId = iOldId, NewMasterId = iNewId });

                foreach (MDIETableData objTableData in arrTables)
                {
                    string strTable = QuoteTableName(objTableData.TableName);
                    // The main row of a matched master is updated in place. Its other tables are
                    // emptied for the master and refilled, and a new master's main row is
                    // inserted.
                    bool bMain = objTableData == objMainData;
                    if (!bMain)
                    {
                        ParameterizedSql.Execute(m_db, objTran, string.Format("delete from {0} where iMasterId = @p0", strTable), iNewId);
                    }
                    foreach (MDIEFieldDataRow objRow in objTableData.MDIEFieldDataRow ?? new MDIEFieldDataRow[0])
                    {
                        // The XML's iMasterId is dropped, and the new id takes its place as @p0;
                        // the remaining values bind from @p1 in field order.
                        List<MDIEFieldNameValue> lstFields = (objRow.MDIEFieldNameValue ?? new MDIEFieldNameValue[0]).Where(f => f.FieldName != "iMasterId").ToList();
                        List<object> lstValues = new List<object> { iNewId };
                        // Only iParentId is mapped, so tree rows point at the new ids; every other
                        // value is written as read.
                        lstValues.AddRange(lstFields.Select(f => (object)(f.FieldName == "iParentId" ? fnMapId(f.Value) : f.Value)));
                        // Column names are decoded with XmlConvert.DecodeName, the reverse of the
                        // export's EncodeLocalName, and then quoted.
                        string[] arrColumns = lstFields.Select(f => QuoteColumnName(XmlConvert.DecodeName(f.FieldName))).ToArray();
                        if (bMain && bExists)
                        {
                            if (arrColumns.Length > 0)
                            {
                                // With fields sName and sCode this builds "set sName = @p1, sCode
                                // = @p2 where iMasterId = @p0" (with the quoted names). A row with
                                // no fields besides iMasterId updates nothing.
                                ParameterizedSql.Execute(m_db, objTran, string.Format("update {0} set {1} where iMasterId = @p0", strTable,
                                    string.Join(", ", arrColumns.Select((c, i) => c + " = @p" + (i + 1)).ToArray())), lstValues.ToArray());
                            }
                        }
                        else
                        {
                            // With fields sName and sCode this builds "insert into T (iMasterId,
                            // sName, sCode) values (@p0, @p1, @p2)" (with the quoted names).
                            ParameterizedSql.Execute(m_db, objTran, string.Format("insert into {0} (iMasterId{1}) values (@p0{2})", strTable,
                                string.Concat(arrColumns.Select(c => ", " + c).ToArray()), string.Concat(arrColumns.Select((c, i) => ", @p" + (i + 1)).ToArray())), lstValues.ToArray());
                        }
                    }
                }
            }
        }

        #endregion

        #region Masters from another company

        /// <summary>
        /// Copies the records of every master type of this company from the older company's
        /// database (on the same server) into its tables: for each table of a master (its main,
        /// Language and TreeDetails tables and the tables of its tabs) that both databases hold,
        /// the columns both have, for the masters this company does not have yet; all in one
        /// transaction. False with the message when it fails.
        /// </summary>
        public bool ImportMastersData(ref string strErrorMsg, int iCompanyId, string strOldDatabase)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                // The old database's name is quoted like a table name and used as the first part
                // of db.dbo.table names.
                string strOldDb = QuoteTableName(strOldDatabase);
                List<string> lstTables = new List<string>();
                // For every master type: its main, Language and TreeDetails tables, plus the
                // tables of its tabs.
                foreach (DataRow dr in ParameterizedSql.Table(m_db, null, "select iMasterTypeId, sModule, sMasterName from cCore_MasterDef With (ReadUncommitted) order by iMasterTypeId").Rows)
                {
                    string strMain = string.Format("m{0}_{1}", dr["sModule"], dr["sMasterName"]);
                    lstTables.AddRange(new[] { strMain, strMain + "Language", strMain + "TreeDetails" });
                    lstTables.AddRange(ParameterizedSql.Table(m_db, null, @"select T.sTableName from cCore_MasterTables T With (ReadUncommitted)
                            join cCore_MasterTabs Tab With (ReadUncommitted) on Tab.iTabId = T.iTabId where Tab.iMasterId = @p0", Convert.ToInt32(dr["iMasterTypeId"]))
                        .Rows.Cast<DataRow>().Select(r => Convert.ToString(r["sTableName"])));
                }
                strErrorMsg = ParameterizedSql.InTransaction(m_db, objTran =>
                {
                    // A table listed twice, in any letter case, is copied once.
                    foreach (string strTable in lstTables.Distinct(StringComparer.OrdinalIgnoreCase))
                    {
                        string strOldTable = strOldDb + ".dbo." + QuoteTableName(strTable);
                        // The column names both databases' tables share, with computed columns
                        // left out because they cannot take inserted values. A table missing on
                        // either side gives object_id null and so no columns.
                        List<string> lstColumns = ParameterizedSql.Table(m_db, objTran, string.Format(@"select N.name from sys.columns N
                                join {0}.sys.columns O on O.name = N.name and O.object_id = object_id(@p1)
                                where N.object_id = object_id(@p0) and N.is_computed = 0", strOldDb), strTable, strOldTable)
                            .Rows.Cast<DataRow>().Select(r => Convert.ToString(r["name"])).ToList();
                        // Tables without iMasterId on both sides are skipped, and so is every
                        // table missing on either side.
                        if (!lstColumns.Contains("iMasterId"))
                        {
                            continue;
                        }
                        string strColumns = string.Join(",", lstColumns.Select(c => QuoteColumnName(c)).ToArray());
                        // When the target table has an identity column, identity_insert is turned
                        // on around the insert so the old ids are kept.
                        bool bIdentity = Convert.ToInt32(ParameterizedSql.Scalar(m_db, objTran, "select count(*) from sys.identity_columns where object_id = object_id(@p0)", strTable)) > 0;
                        // A master that already has any row in a table gets no rows of that table
                        // copied, which keeps a second run from duplicating rows.
                        ParameterizedSql.Execute(m_db, objTran, string.Format(@"{3}insert into {0} ({2}) select {2} from {1} O where not exists (select 1 from {0} N where N.iMasterId = O.iMasterId){4}",
                            QuoteTableName(strTable), strOldTable, strColumns,
                            bIdentity ? "set identity_insert " + QuoteTableName(strTable) + " on; " : "",
                            bIdentity ? "; set identity_insert " + QuoteTableName(strTable) + " off" : ""));
                    }
                });
            }
            catch (Exception ex)
            {
                LogSaveStep("ImportMastersData", ex);
                strErrorMsg = ex.Message;
            }
            // True when no error text came back, either from InTransaction or from the catch.
            return strErrorMsg.Length == 0;
        }

        #endregion
    }
}
