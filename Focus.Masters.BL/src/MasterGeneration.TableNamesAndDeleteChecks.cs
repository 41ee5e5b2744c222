using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The private helpers of MasterGeneration's delete, list, tree, quick-create and save pieces:
    /// a master type's tables (cCore_MasterDef: 'm'+sModule+'_'+sMasterName, its revision table
    /// 'mr'+…, iLastDefId), the usage checks a delete runs (transactions, pending authorization,
    /// MRP BOMs, budgets, other masters' link fields, schemes, price books, CRM approval), the
    /// list's tree query and its rights, the header audit trail (mCore_MasterAuditTrial) and the
    /// small id-list/parameter builders.
    /// </summary>
    public partial class MasterGeneration : IMaster
    {
        #region Master definition

        /// <summary>
        /// The master type's main table ('m'+sModule+'_'+sMasterName); "" and the error in
        /// strError when it can't be read.
        /// </summary>
        internal string GetMasterName(int iMasterTypeId, int iCompanyId, ref string strError)
        {
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                object objName = ParameterizedSql.Scalar(m_db, null, "select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId=@p0", iMasterTypeId);
                return objName == null || objName == DBNull.Value ? "" : objName.ToString();
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// The master type's revision table ('mr'+sModule+'_'+sMasterName) when it allows
        /// revisions, else "".
        /// </summary>
        private string GetRevisionMasterName(int iMasterTypeId, int iCompanyId, ref string strError)
        {
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                object objName = ParameterizedSql.Scalar(m_db, null, "select 'mr'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId=@p0 and isnull(bAllowRevision,0)=1", iMasterTypeId);
                return objName == null || objName == DBNull.Value ? "" : objName.ToString();
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// The id of the master type's last default (system) record: records up to it can't be
        /// deleted.
        /// </summary>
        private int GetLastDefaultRecordId(int iMasterTypeId, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, "select isnull(iLastDefId,0) from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId=@p0", iMasterTypeId));
        }

        /// <summary>
        /// The lock hint for a master table: none for the account and product masters (type 0
        /// with their table name, or any type up to 2), WITH (READUNCOMMITTED) for the others.
        /// </summary>
        private string NonReadUncommited(int iMasterTypeId, string strMasterName)
        {
            string strReadUncommited = "WITH (READUNCOMMITTED)";
            if (iMasterTypeId == 0 && strMasterName.Length > 0)
            {
                if (strMasterName.ToLower() == "mcore_account" || strMasterName.ToLower() == "mcore_product")
                {
                    strReadUncommited = "";
                }
            }
            else if (iMasterTypeId <= 2)
            {
                strReadUncommited = "";
            }
            return strReadUncommited;
        }

        /// <summary>
        /// Whether the company keeps its documents in MongoDB (mCore_Company.bIsMongoDBEnable,
        /// where the column exists).
        /// </summary>
        private bool IsMongoEnabled(int iCompanyId, ref string strError)
        {
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                object objEnabled = ParameterizedSql.Scalar(m_db, null, @"if exists(select table_name from INFORMATION_SCHEMA.COLUMNS where data_type = 'bit' and column_name='bIsMongoDBEnable' and table_name='mCore_Company')
                    exec sp_executesql N'select top 1 isnull(bIsMongoDBEnable,0) from mCore_Company'
                else
                    select 0");
                return ParameterizedSql.ToInt(objEnabled) > 0;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The number of decimals the lists show (the numeric preference, field 0, of the year).
        /// </summary>
        private int GetNoOfDecimals(int iYearId)
        {
            string strSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory=@p0 and iFieldId=@p1", iYearId);
            return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, strSql, Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Numerics), 0));
        }

        /// <summary>
        /// Numeric field data types the list's other test leaves out (integer 9 and the number
        /// types 17 to 19): their columns are read with isnull(…,0).
        /// </summary>
        private bool CheckDataType(int iDataTypeId)
        {
            return iDataTypeId == 9 || iDataTypeId == 17 || iDataTypeId == 18 || iDataTypeId == 19;
        }

        #endregion

        #region Id lists and parameters

        /// <summary>
        /// The ids joined with commas (no leading or trailing comma); "" for null.
        /// </summary>
        private string GetSelectedRowsValues(int[] arrIds)
        {
            return arrIds == null ? "" : string.Join(",", arrIds);
        }

        /// <summary>
        /// The ids joined with commas; "" for null.
        /// </summary>
        private string GetCommaSeperatedStringFromIntArray(int[] arrIds)
        {
            return GetSelectedRowsValues(arrIds);
        }

        /// <summary>
        /// The comma-separated ids as the XML the masters' queries read through
        /// @AccountClubBy.nodes('/R'): one &lt;R iR="row" ID="id"/&gt; an id, in order. Entries
        /// that are not numbers are left out.
        /// </summary>
        private string GetMasterIdsXML(string strMasterIds)
        {
            StringBuilder sbXml = new StringBuilder();
            int iRow = 0;
            foreach (string strId in (strMasterIds ?? "").Split(','))
            {
                int iId;
                if (int.TryParse(strId.Trim(), out iId))
                {
                    iRow++;
                    sbXml.AppendFormat("<R iR=\"{0}\" ID=\"{1}\"/>", iRow, iId);
                }
            }
            return sbXml.ToString();
        }

        /// <summary>
        /// A parameter that a procedure hands a value back through; string outputs get room for
        /// the procedures' messages.
        /// </summary>
        private DbParameter AddOutParameter(string strParamName, DbType dbtType, object objValue, ParameterDirection pdDirection)
        {
            DbParameter dbParam = m_db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = strParamName;
            dbParam.DbType = dbtType;
            dbParam.Value = objValue;
            if (dbtType == DbType.String)
            {
                dbParam.Size = 1000;
            }
            dbParam.Direction = pdDirection;
            return dbParam;
        }

        /// <summary>
        /// A master as the Pronghorn masters cache takes it (sName, sCode, its parent in the given
        /// tree as iParentId, fCreditLimit where the master table has it, else 0); empty and the
        /// error in strError when it can't be read.
        /// </summary>
        public Dictionary<string, string> GetRecordForPronghorn(int iCompanyId, int iMasterId, int iMasterTypeId, int iTreeId, ref string strError)
        {
            Dictionary<string, string> dicRecord = new Dictionary<string, string>();
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                string strTable = GetMasterName(iMasterTypeId, iCompanyId, ref strError);
                if (strTable.Length == 0)
                {
                    return dicRecord;
                }
                string strSql = string.Format(@"select M.sName, M.sCode, isnull(T.iParentId,0) iParentId, {1} fCreditLimit
                    from {0} M {2} left join {0}TreeDetails T With (ReadUncommitted) on T.iMasterId = M.iMasterId and T.iTreeId = @p1
                    where M.iMasterId = @p0",
                    strTable, ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, "select case when col_length(@p0, 'fCreditLimit') is null then 0 else 1 end", strTable)) == 1 ? "isnull(M.fCreditLimit,0)" : "0",
                    NonReadUncommited(0, strTable));
                DataTable dt = ParameterizedSql.Table(m_db, null, strSql, iMasterId, iTreeId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataColumn dc in dt.Columns)
                    {
                        dicRecord[dc.ColumnName] = Convert.ToString(dt.Rows[0][dc]);
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
            return dicRecord;
        }

        #endregion

        #region Delete checks

        /// <summary>
        /// The selected masters and every master under them in any of the type's trees
        /// ({table}TreeDetails), each once, the selection first.
        /// </summary>
        private List<int> GetHirarchyFromAllTree(string strMasterTableName, int iMasterTypeId, ref string strError, int[] arrMasterId)
        {
            List<int> lstMasterIds = new List<int>(arrMasterId.Distinct());
            try
            {
                string strSql = string.Format(@"with Hierarchy (iMasterId) as
                    (
                        select cast(value as int) from dbo.fCore_SplitStringListWithIndex(@p0)
                        union all
                        select T.iMasterId from {0}TreeDetails T With (ReadUncommitted)
                        join Hierarchy H on T.iParentId = H.iMasterId
                        where T.iMasterId <> H.iMasterId
                    )
                    select distinct iMasterId from Hierarchy option (maxrecursion 0)", strMasterTableName);
                DataTable dt = ParameterizedSql.Table(m_db, null, strSql, string.Join(",", arrMasterId));
                foreach (DataRow dr in dt.Rows)
                {
                    int iMasterId = Convert.ToInt32(dr[0]);
                    if (!lstMasterIds.Contains(iMasterId))
                    {
                        lstMasterIds.Add(iMasterId);
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
            return lstMasterIds;
        }

        /// <summary>
        /// True when the master waits for approval in CRM: its user table (mu…) has an
        /// iApprovalStatus column holding the pending status (115, what the authorization writes
        /// for status 0).
        /// </summary>
        private bool CheckRecordInCRM(int iMasterId, int iMasterTypeId, ref string strMsg, ref string strError)
        {
            try
            {
                object objPending = ParameterizedSql.Scalar(m_db, null, @"declare @TableName varchar(200)=''
                    select @TableName='mu'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId=@p0
                    if exists(select * from sys.columns where name='iApprovalStatus' and object_id in (select object_id from sys.objects where name=@TableName))
                    begin
                        declare @Query nvarchar(max) = N'select count(*) from ' + quotename(@TableName) + N' With (ReadUncommitted) where iMasterId=@iMasterId and iApprovalStatus=115'
                        exec sp_executesql @Query, N'@iMasterId int', @iMasterId=@p1
                    end
                    else
                        select 0", iMasterTypeId, iMasterId);
                bool bPending = ParameterizedSql.ToInt(objPending) > 0;
                if (bPending)
                {
                    strMsg = "Master record is pending for approval in CRM.";
                }
                return bPending;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// How often the year's transactions use the master: an account as a document's book
        /// account (tCore_Data.iBookNo), an item on a line (tCore_Indta.iProduct), any other master
        /// as the document's tag (tCore_Data_Tags.iTag{type}, where the type is a tag).
        /// </summary>
        private int GetExistingMasterCountInTrans(int iMasterId, int iMasterTypeId, int iYearId, int iCompanyId, ref string strError)
        {
            try
            {
                string strSql;
                if (iMasterTypeId == (int)MasterType.Account)
                {
                    strSql = string.Format("select count(*) from tCore_Data_{0} With (ReadUncommitted) where iBookNo=@p0", iYearId);
                }
                else if (iMasterTypeId == (int)MasterType.Item)
                {
                    strSql = string.Format("select count(*) from tCore_Indta_{0} With (ReadUncommitted) where iProduct=@p0", iYearId);
                }
                else
                {
                    strSql = string.Format(@"if col_length('tCore_Data_Tags_{0}', 'iTag{1}') is not null
                        exec sp_executesql N'select count(*) from tCore_Data_Tags_{0} With (ReadUncommitted) where iTag{1}=@iMasterId', N'@iMasterId int', @iMasterId=@p0
                    else
                        select 0", iYearId, iMasterTypeId);
                }
                return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, strSql, iMasterId));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// How often the year's transaction lines post to the account (tCore_Data.iCode, the
        /// debit/credit account of a line); 0 for other master types.
        /// </summary>
        private int GetExistingMasterCountInDebitCreditAccount(int iMasterId, int iMasterTypeId, int iYearId, int iCompanyId, ref string strError)
        {
            if (iMasterTypeId != (int)MasterType.Account)
            {
                return 0;
            }
            try
            {
                return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, string.Format("select count(*) from tCore_Data_{0} With (ReadUncommitted) where iCode=@p0", iYearId), iMasterId));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// The master's pending, active authorization entries (tCore_MasterAuth iStatus 0).
        /// </summary>
        private int CheckRecordInAuthorization(int iMasterId, int iMasterTypeId, string strMasterTableName, int iYearId)
        {
            return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, "select count(*) from tCore_MasterAuth With (ReadUncommitted) where iMasterTypeId=@p0 and iMasterId=@p1 and iStatus=0 and bInActive=0", iMasterTypeId, iMasterId));
        }

        /// <summary>
        /// The BOM lines that use the item (mMrp_BOMBody.iProductId).
        /// </summary>
        private int CheckMrpBom(int iMasterId, int iMasterTypeId, string strMasterTableName, int iYearId)
        {
            return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, "if object_id('mMrp_BOMBody') is not null select count(*) from mMrp_BOMBody With (ReadUncommitted) where iProductId=@p0 else select 0", iMasterId));
        }

        /// <summary>
        /// The budget lines of the account or item (mCore_Budget_Details.iAccountId/iProductId);
        /// 0 for other master types.
        /// </summary>
        private int CheckForBudget(int iMasterId, int iMasterTypeId, string strMasterTableName, int iYearId, int iCompanyId)
        {
            string strColumn = iMasterTypeId == (int)MasterType.Account ? "iAccountId" : iMasterTypeId == (int)MasterType.Item ? "iProductId" : "";
            if (strColumn.Length == 0)
            {
                return 0;
            }
            return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, string.Format("if object_id('mCore_Budget_Details') is not null select count(*) from mCore_Budget_Details With (ReadUncommitted) where {0}=@p0 else select 0", strColumn), iMasterId));
        }

        /// <summary>
        /// The live records of other masters whose link fields (cCore_MasterFields.iLinkMasterId
        /// of this type) hold the master.
        /// </summary>
        private List<DeleteMasterDtls> GetExistingMasterCountInMaster(int iMasterId, int iMasterTypeId, string strMasterTableName, ref string strError)
        {
            List<DeleteMasterDtls> lstUsers = new List<DeleteMasterDtls>();
            try
            {
                DataTable dtLinks = ParameterizedSql.Table(m_db, null, @"select F.sFieldName, T.sTableName, D.iMasterTypeId, 'm'+D.sModule+'_'+D.sMasterName sMainTable
                    from cCore_MasterFields F With (ReadUncommitted)
                    join cCore_MasterTables T With (ReadUncommitted) on T.iTableId = F.iTableId
                    join cCore_MasterTabs Tab With (ReadUncommitted) on Tab.iTabId = T.iTabId
                    join cCore_MasterDef D With (ReadUncommitted) on D.iMasterTypeId = Tab.iMasterId
                    where F.iLinkMasterId = @p0", iMasterTypeId);
                foreach (DataRow drLink in dtLinks.Rows)
                {
                    string strTable = Convert.ToString(drLink["sTableName"]);
                    string strMainTable = Convert.ToString(drLink["sMainTable"]);
                    string strSql = string.Format(@"if col_length('{0}', '{1}') is not null
                        exec sp_executesql N'select distinct L.iMasterId from {0} L With (ReadUncommitted) join {2} M With (ReadUncommitted) on M.iMasterId = L.iMasterId where L.{1} = @iMasterId and M.iStatus <> 5', N'@iMasterId int', @iMasterId=@p0",
                        strTable, Convert.ToString(drLink["sFieldName"]), strMainTable);
                    DataTable dtUsers = ParameterizedSql.Table(m_db, null, strSql, iMasterId);
                    foreach (DataRow drUser in dtUsers.Rows)
                    {
                        lstUsers.Add(new DeleteMasterDtls { MasterTypeId = Convert.ToInt32(drLink["iMasterTypeId"]), MasterId = Convert.ToInt32(drUser[0]), MasterName = strMainTable });
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
            return lstUsers;
        }

        /// <summary>
        /// The point-of-sale schemes (mPos_…Scheme… tables) that name the item (iProductId) or
        /// account (iAccountId), a table each.
        /// </summary>
        private List<DeleteMasterDtls> GetExistingMasterCountInSchemes(int iMasterId, int iMasterTypeId, string strMasterTableName, ref string strError)
        {
            List<DeleteMasterDtls> lstSchemes = new List<DeleteMasterDtls>();
            string strColumn = iMasterTypeId == (int)MasterType.Account ? "iAccountId" : iMasterTypeId == (int)MasterType.Item ? "iProductId" : "";
            if (strColumn.Length == 0)
            {
                return lstSchemes;
            }
            try
            {
                DataTable dtTables = ParameterizedSql.Table(m_db, null, "select TABLE_NAME from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME like 'mPos[_]%Scheme%' and COLUMN_NAME = @p0", strColumn);
                foreach (DataRow dr in dtTables.Rows)
                {
                    string strTable = Convert.ToString(dr[0]);
                    int iCount = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, string.Format("select count(*) from {0} With (ReadUncommitted) where {1}=@p0", strTable, strColumn), iMasterId));
                    if (iCount > 0)
                    {
                        lstSchemes.Add(new DeleteMasterDtls { MasterTypeId = 0, MasterId = iMasterId, MasterName = strTable });
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
            return lstSchemes;
        }

        /// <summary>
        /// The selling and buying price-book lines of the item (iProductId) or account
        /// (iAccountId); 0 for other master types.
        /// </summary>
        private int GetExistingPriceBookCount(int iMasterId, int iMasterTypeId, int iYearId, int iCompanyId, ref string strError)
        {
            string strColumn = iMasterTypeId == (int)MasterType.Account ? "iAccountId" : iMasterTypeId == (int)MasterType.Item ? "iProductId" : "";
            if (strColumn.Length == 0)
            {
                return 0;
            }
            try
            {
                return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, string.Format(@"select (select count(*) from mCore_SellingPriceBookDetails With (ReadUncommitted) where {0}=@p0)
                    + (select count(*) from mCore_BuyingPriceBookDetails With (ReadUncommitted) where {0}=@p0)", strColumn), iMasterId));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return 0;
            }
        }

        #endregion

        #region List and tree

        /// <summary>
        /// The ids of the type's masters waiting for this user's authorization (pending, active
        /// tCore_MasterAuth entries whose pending user entry names the user or one of the user's
        /// roles), joined with commas.
        /// </summary>
        private string GetUnAuthorizedMasterIds(int iUserId, int iMasterTypeId)
        {
            DataTable dt = ParameterizedSql.Table(m_db, null, @"select distinct A.iMasterId from tCore_MasterAuth A With (ReadUncommitted)
                join tCore_MasterAuthUsers U With (ReadUncommitted) on U.iAuthId = A.iAuthId
                where A.iMasterTypeId = @p0 and A.iStatus = 0 and A.bInActive = 0 and U.iStatus = 0
                and ((isnull(U.bRole,0) = 0 and U.iRoleOrUserId = @p1)
                  or (U.bRole = 1 and U.iRoleOrUserId in (select iERPRole from mSec_Users_Roles With (ReadUncommitted) where iUserId = @p1)))", iMasterTypeId, iUserId);
            return string.Join(",", dt.Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0])).ToArray());
        }

        /// <summary>
        /// The query (in Value) for the groups of a tree as the list's tree shows them: code,
        /// name, the alternate language's name as alias, parent, status, the do-not-restrict flag
        /// and the account or item type (with the attribute flag for items). With account/item
        /// types given, only the groups above masters of those types are listed.
        /// </summary>
        private ReturnMessege GetTreeDataNew(string strTableName, string strExtraCondition, string strAccProdIds, bool bIsAccountRestriction, int iTreeId, int iMasterTypeId, int iLanguageId, int iAltLanguageId, int iYearId)
        {
            ReturnMessege objReturn = new ReturnMessege { ErrorMessege = "", Value = "" };
            string strTypeColumn = iMasterTypeId == 1 ? "iAccountType" : iMasterTypeId == 2 ? "iProductType" : "";
            StringBuilder sbQuery = new StringBuilder();
            string strTypeFilter = "";
            if (strTypeColumn.Length > 0 && !string.IsNullOrEmpty(strAccProdIds))
            {
                // The groups above the masters of the given types, walked up the tree.
                sbQuery.AppendFormat(@"with Groups (iMasterId) as
                    (
                        select T.iParentId from {0}TreeDetails T With (ReadUncommitted) join {0} M {1} on M.iMasterId = T.iMasterId
                        where T.iTreeId = {2} and M.bGroup = 0 and M.iStatus <> 5 and M.{3} in ({4})
                        union all
                        select T.iParentId from {0}TreeDetails T With (ReadUncommitted) join Groups G on T.iMasterId = G.iMasterId
                        where T.iTreeId = {2} and T.iParentId > 0
                    )
                    ", strTableName, NonReadUncommited(0, strTableName), iTreeId, strTypeColumn, strAccProdIds);
                strTypeFilter = " and M.iMasterId in (select iMasterId from Groups)";
            }
            sbQuery.AppendFormat(@"select M.iMasterId, isnull(T.iParentId,0) iParentId, isnull(M.sName,'') sName, isnull(M.sCode,'') sCode, isnull(L.sName,'') sAlias,
                    isnull(M.iStatus,0) iStatus, isnull(M.bDoNotRestrict,0) bDoNotRestrict{0}
                    from {1} M {2}
                    join {1}TreeDetails T With (ReadUncommitted) on T.iMasterId = M.iMasterId and T.iTreeId = {3}
                    left join {1}Language L With (ReadUncommitted) on L.iMasterId = M.iMasterId and L.iLanguageId = {4}
                    where M.bGroup = 1 and M.iMasterId > 0 and M.iStatus <> 5{5} {6}
                    order by T.iSequence option (maxrecursion 0)",
                iMasterTypeId == 1 ? ", M.iAccountType" : iMasterTypeId == 2 ? ", M.iProductType, isnull(M.bIsAttribute,0) bIsAttribute" : "",
                strTableName, NonReadUncommited(0, strTableName), iTreeId, iAltLanguageId, strTypeFilter, strExtraCondition ?? "");
            objReturn.Value = sbQuery.ToString();
            objReturn.Saved = true;
            return objReturn;
        }

        /// <summary>
        /// The masters of the type the user may (or, with Exclude, may not) use for the given
        /// actions (iType &amp; 7 in strActionTypeFilter): the user's own restriction when there
        /// is one, else the roles', each group widened to the masters under it in the tree. Empty
        /// for the administrator (user 1) and for users with no restriction.
        /// </summary>
        private List<MasterRights> CheckRoleMastersForMasterType(int UserId, string strActionTypeFilter, int iMasterTypeId, Database objDb, int iCompId, int iTreeId)
        {
            List<MasterRights> lstRights = new List<MasterRights>();
            if (UserId <= 1)
            {
                return lstRights;
            }
            bool bUserRestriction = ParameterizedSql.ToInt(ParameterizedSql.Scalar(objDb, null, "select count(1) from mSec_UserMasterRestriction With (ReadUncommitted) where iUserId=@p0 and iMasterTypeId=@p1", UserId, iMasterTypeId)) > 0;
            string strRights = bUserRestriction
                ? @"select R.iMasterId, case when R.iType & 0x8 > 0 then 1 else 0 end bExclude from mSec_UserMasterRestriction R With (ReadUncommitted)
                    where R.iUserId = @p0 and R.iMasterTypeId = @p1"
                : @"select R.iMasterId, case when R.iType & 0x8 > 0 then 1 else 0 end bExclude from mSec_RolesMasters R With (ReadUncommitted)
                    join mSec_Users_Roles UR With (ReadUncommitted) on UR.iERPRole = R.iRoleId
                    where UR.iUserId = @p0 and R.iMasterTypeId = @p1";
            if (!string.IsNullOrEmpty(strActionTypeFilter))
            {
                strRights += " and (R.iType & 0x7) in (select cast(value as int) from dbo.fCore_SplitStringListWithIndex(@p2))";
            }
            DataTable dtRights = ParameterizedSql.Table(objDb, null, strRights, UserId, iMasterTypeId, strActionTypeFilter ?? "");
            if (dtRights.Rows.Count == 0)
            {
                return lstRights;
            }
            string strView = Convert.ToString(ParameterizedSql.Scalar(objDb, null, "select 'vr'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId=@p0", iMasterTypeId));
            foreach (IGrouping<bool, DataRow> grpRights in dtRights.Rows.Cast<DataRow>().GroupBy(dr => Convert.ToInt32(dr["bExclude"]) == 1))
            {
                string strIds = string.Join(",", grpRights.Select(dr => Convert.ToString(dr["iMasterId"])).ToArray());
                DataTable dtLeaves = ParameterizedSql.Table(objDb, null, string.Format(@"with RecursionCTE (iMasterId, iParentId, bGroup) as
                    (
                        select iMasterId, iParentId, bGroup from {0} where iMasterId in (select cast(value as int) from dbo.fCore_SplitStringListWithIndex(@p0)) and iTreeId = @p1
                        union all
                        select R1.iMasterId, R1.iParentId, R1.bGroup from {0} R1 join RecursionCTE R2 on R1.iParentId = R2.iMasterId where R1.iTreeId = @p1
                    )
                    select iMasterId from RecursionCTE where bGroup = 0", strView), strIds, iTreeId);
                List<string> lstIds = dtLeaves.Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0])).ToList();
                // No leaves: the chosen ids stand for themselves; else a 0 closes the list.
                lstIds.Add(lstIds.Count == 0 ? strIds : "0");
                lstRights.Add(new MasterRights(iMasterTypeId, strView, string.Join(",", lstIds.ToArray()), grpRights.Key));
            }
            return lstRights;
        }

        #endregion

        #region Quick create

        /// <summary>
        /// The field's filter rows (cCore_MasterFieldsFilter); null and the error in strError
        /// when they can't be read.
        /// </summary>
        private FilterCriteria[] GetFilterCriteria(int iFieldId, ref string strError)
        {
            try
            {
                DataTable dt = ParameterizedSql.Table(m_db, null, "select sFilterOnColumnName, iFilterOnColumn, iOperator, iCompareWith, iFilterField, sLinkField, iConjunction from cCore_MasterFieldsFilter With (ReadUncommitted) where iFieldId=@p0", iFieldId);
                return dt.Rows.Cast<DataRow>().Select(dr => new FilterCriteria
                {
                    FilterOnColumnValue = Convert.ToInt32(dr["iFilterOnColumn"]),
                    FilterOnColumn = Convert.ToString(dr["sFilterOnColumnName"]),
                    OperatorID = Convert.ToInt32(dr["iOperator"]),
                    CompareWith = Convert.ToByte(dr["iCompareWith"]),
                    FilterFieldID = Convert.ToInt32(dr["iFilterField"]),
                    LinkField = Convert.ToString(dr["sLinkField"]),
                    Conjunction = Convert.ToInt32(dr["iConjunction"])
                }).ToArray();
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The parts an incremental field's value is made of (cCore_MasterFieldsIncrement, in
        /// order); null and the error in strError when they can't be read.
        /// </summary>
        private FieldIncrement[] GetIncrementalConditions(int iFieldId, ref string strError)
        {
            try
            {
                DataTable dt = ParameterizedSql.Table(m_db, null, "select iSeq, iType, iTypeId, isnull(sValue,'') sValue, isnull(iStartPos,0) iStartPos, isnull(iNumChars,0) iNumChars from cCore_MasterFieldsIncrement With (ReadUncommitted) where iFieldId=@p0 order by iSeq", iFieldId);
                return dt.Rows.Cast<DataRow>().Select(dr => new FieldIncrement
                {
                    FieldID = iFieldId,
                    Sequence = Convert.ToByte(dr["iSeq"]),
                    Type = Convert.ToByte(dr["iType"]),
                    TypeID = Convert.ToInt32(dr["iTypeId"]),
                    Value = Convert.ToString(dr["sValue"]),
                    StartPosition = Convert.ToByte(dr["iStartPos"]),
                    NumberOfChars = Convert.ToByte(dr["iNumChars"])
                }).ToArray();
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        #endregion

        #region Audit trail

        /// <summary>
        /// Before a header table's row is rewritten, records the changes of its audit-trail
        /// fields (mCore_MasterAuditTrial: old and new value, user, time) on the save's
        /// transaction. "" when done, else the error.
        /// </summary>
        private string SaveHeaderAuditTrial(int iMasterDataLoop, MasterDataInfo objMasterDataInfo, int iMasterId, int iCompanyId, int UserId)
        {
            try
            {
                MasterTableData objTable = objMasterDataInfo.MasterData[iMasterDataLoop];
                if (objTable.FieldProperties == null || objTable.FormData == null || objTable.FormData.Length == 0)
                {
                    return "";
                }
                List<int> lstAudit = new List<int>();
                for (int i = 0; i < objTable.FieldProperties.Length; i++)
                {
                    if (objTable.FieldProperties[i].AuditTrial && objTable.FieldProperties[i].FieldName != "iMasterId")
                    {
                        lstAudit.Add(i);
                    }
                }
                if (lstAudit.Count == 0)
                {
                    return "";
                }
                string strSelect = string.Format("select {0} from {1} where iMasterId=@p0", string.Join(",", lstAudit.Select(i => objTable.FieldProperties[i].FieldName).ToArray()), objTable.TableName);
                DataTable dtOld = ParameterizedSql.Table(m_db, m_Trans, strSelect, iMasterId);
                object[] arrNew = ((object[][])objTable.FormData[0].ObjData)[0];
                for (int j = 0; j < lstAudit.Count; j++)
                {
                    string strOld = dtOld.Rows.Count > 0 ? Convert.ToString(dtOld.Rows[0][j]) : "";
                    string strNew = Convert.ToString(arrNew[lstAudit[j]]);
                    if (strOld != strNew)
                    {
                        ParameterizedSql.Execute(m_db, m_Trans, "insert into mCore_MasterAuditTrial (iMasterId, iFieldId, sOldValue, sNewValue, iUserId, dModifiedDate) values (@p0, @p1, @p2, @p3, @p4, getdate())",
                            iMasterId, objTable.FieldProperties[lstAudit[j]].FieldId, strOld, strNew, UserId);
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                LogSaveStep("SaveHeaderAuditTrial", ex);
                return ex.Message;
            }
        }

        #endregion
    }
}
