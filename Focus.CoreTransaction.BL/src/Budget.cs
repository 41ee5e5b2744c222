/*
 * Builds SQL condition fragments that narrow transaction rows by a user's master restrictions and
 * by group-wise selections of tags, product and account. CheckRoleMasters reads which master types
 * restrict a user, expands each restricted master to its leaf members and merges the ids per
 * master type. MasterRestrictionCondition turns that merged list into " And alias.column In (...)"
 * clauses for account, product and the three tag masters whose types come from TransactionPurchase
 * preferences 4, 5 and 6. GroupWiseFilterCondition builds "and alias.column in (...)" clauses for
 * one chosen tag, product or account, replacing a group with its direct leaf children.
 * MasterRestrictionCondition passes m_objDB to CheckRoleMasters as it stands, while
 * GroupWiseFilterCondition opens m_objDB for the company when it is still null.
 */
#region "Initialisation Section"

using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Common.BL;
using Focus.Transactions.DataStructs;
using Focus.RD.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Printing;
using System.IO.Compression;
using Focus.Transactions.BL;
using Focus.CoreMasters.BL;
using Focus.Masters.BL;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// This class implements IBudget
    /// </summary>
    public partial class Budget : IBudget
    {
        /// <summary>
        /// Company database handle shared by the public methods; GroupWiseFilterCondition creates
        /// it lazily and keeps it for later calls, including MasterRestrictionCondition.
        /// </summary>
        private Database m_objDB;
        private bool bBudgetType;
        private Int32 iBudgetAuthId;
        public CalendarType m_objCalType;
        private DbTransaction m_Trans;
        private DbConnection m_dbCon;
        private int m_iLevel;
        private bool bLevelAvailable;
        private int m_iApplicableLevel;
        private int m_iTypeId;
        public int iLogId;
        public ActionSource iActionSource;
        Utilities objUtilities;
        private SecurityLog objSecurityLog;

        private bool bLastRow;
        private string strSeqNos = string.Empty;
        private string m_strPlanName = string.Empty;
        private bool bSummaryMail = true;
        public bool bAuditLog;

        private List<int> m_ProductIds = new List<int>();
        private bool bChkAuth;

        #endregion

        #region "Public Methods"

        /// <summary>
        /// Returns null, runs no query and leaves arrMasterField unchanged when UserId is 1 or
        /// less. Otherwise it returns one pair per restricted master type, with ID set to the type
        /// id, Name set to the view name and Tag set to a comma-separated list of leaf master ids.
        /// It also replaces arrMasterField with one sName field entry per restricted row.
        /// </summary>
        public List<IdNamePair> CheckRoleMasters(int UserId, string strActionTypeFilter, ref List<FieldData> arrMasterField, Database objDb, int iCompId)
        {
            #region Variable Declarations
            int i;
            int j;
            string strQuery;
            FieldData objFieldData;
            List<string> ListPairs;
            List<IdNamePair> MasterPairs = null;
            List<IdNamePair> ShowPairs = null;
            DbCommand objCmd;
            IDataReader dr;
            #endregion

            #region Main Section

            // Get all masters which have been restricted 
            if (UserId > 1)
            {
                // The first branch reads the user's own restrictions. The second reads role
                // restrictions, but only for master types the user has no direct restriction on,
                // so a user-level setting overrides the role. Each row gives the view name
                // 'vr'+module+'_'+master, the restricted master id and its type id, and UNION
                // drops exact duplicate rows.
                strQuery = string.Format(@"
                SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId FROM 
                    mSec_UserMasterRestriction
                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_UserMasterRestriction.iMasterTypeId
                    WHERE mSec_UserMasterRestriction.iUserId = {0}
                    UNION 
                SELECT 'vr'+sModule+'_'+sMasterName[sMasterName],iMasterId,cCore_MasterDef.iMasterTypeId FROM 
                mSec_RolesMasters
                JOIN mSec_RoleHeader ON mSec_RolesMasters.iRoleId = mSec_RoleHeader.iRoleId
                JOIN mSec_Users_Roles ON mSec_Users_Roles.iERPRole =  mSec_RoleHeader.iRoleId
                JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_RolesMasters.iMasterTypeId
                WHERE iUserId = {0} and cCore_MasterDef.iMasterTypeId not in 
                (SELECT cCore_MasterDef.iMasterTypeId FROM 
                                    mSec_UserMasterRestriction
                                    JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = mSec_UserMasterRestriction.iMasterTypeId
                                    WHERE mSec_UserMasterRestriction.iUserId = {0}
                )", UserId);



                // The text is appended after the closing parenthesis of the NOT IN subquery, so
                // the iType condition joins the WHERE of the role branch only and never touches
                // direct user restrictions.
                if (!string.IsNullOrEmpty(strActionTypeFilter))
                {
                    List<string> lsActionTypes = new List<string>();
                    // Only entries that parse as integers are kept, so "1, 3,x,7" becomes "1,3,7".
                    // If nothing parses, "-1" is used, which leaves the role branch with no rows
                    // instead of dropping the filter.
                    foreach (string strActionType in strActionTypeFilter.Split(','))
                    {
                        int iActionType;
                        if (int.TryParse(strActionType.Trim(), out iActionType))
                        {
                            lsActionTypes.Add(iActionType.ToString());
                        }
                    }
                    strQuery += string.Format(" AND iType IN ({0})", lsActionTypes.Count > 0 ? string.Join(",", lsActionTypes.ToArray()) : "-1");
                }

                objCmd = objDb.GetSqlStringCommand(strQuery);
                dr = objDb.ExecuteReader(objCmd);
                ShowPairs = new List<IdNamePair>();
                MasterPairs = new List<IdNamePair>();

                while (dr.Read())
                {
                    // At this stage ID holds the restricted master id and Tag, the third
                    // constructor argument, holds the master type id. The loop below reads Tag as
                    // the type.
                    MasterPairs.Add(new IdNamePair(Convert.ToInt32(dr["iMasterId"]), Convert.ToString(dr["sMasterName"]), Convert.ToInt32(dr["iMasterTypeId"])));
                }
                dr.Close();

                arrMasterField = new List<FieldData>();        // Contains the FieldName and FieldId
                for (i = 0; i < MasterPairs.Count; i++)
                {
                    // Get the masterfieldid for Master Name.
                    strQuery = string.Format(@"SELECT iFieldId FROM cCore_MasterFields 
                        WHERE 
                        iTableId IN
                        (
	                        SELECT iTableId
	                        FROM cCore_MasterTables 
	                        JOIN cCore_MasterTabs ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
	                        JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
	                        WHERE  cCore_MasterDef.iMasterTypeId = {0}
	                        AND bMainTable = 1
                        ) 
                        and sFieldName = 'sName'", MasterPairs[i].Tag);

                    objCmd = objDb.GetSqlStringCommand(strQuery);
                    objFieldData = new FieldData();
                    objFieldData.FieldName = string.Format("{0}.sName", MasterPairs[i].Name);
                    objFieldData.FieldId = Convert.ToInt32(objDb.ExecuteScalar(objCmd));
                    arrMasterField.Add(objFieldData);

                    // Get the leaf masters below this master; if there are none, use the master itself
                    strQuery = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                    (   SELECT iMasterId, iParentId, bGroup
                        FROM {0}
                        WHERE iMasterId = {1} AND iTreeId = 0
                        UNION ALL  
                        SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                        FROM {0} AS R1
                        JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                    )SELECT iMasterId  FROM RecursionCTE WHERE bGroup = 0 ", MasterPairs[i].Name, MasterPairs[i].ID);


                    objCmd = objDb.GetSqlStringCommand(strQuery);
                    dr = objDb.ExecuteReader(objCmd);
                    ListPairs = new List<string>();
                    while (dr.Read())
                    {
                        ListPairs.Add(Convert.ToString(dr["iMasterId"]));
                    }
                    dr.Close();
                    // When the walk yields nothing, for example an empty group or no tree-0 row,
                    // the restricted master id itself is used so the type still gets a non-empty
                    // list.
                    if (ListPairs.Count == 0)
                    {
                        ListPairs.Add(MasterPairs[i].ID.ToString());
                    }
                    // Re-keys the pair by master type id, so several restricted masters of one
                    // type can merge into one entry below.
                    MasterPairs[i].ID = Convert.ToInt32(MasterPairs[i].Tag);

                    // Searches the result for this type. If it is found, its leaf ids are
                    // appended, so rows of type 5 with leaves "11,13" and "20" give Tag
                    // "11,13,20". Repeated ids are not removed. If the loop ends without a match,
                    // j equals Count and a new entry is added.
                    for (j = 0; j < ShowPairs.Count; j++)
                    {
                        if (ShowPairs[j].ID == MasterPairs[i].ID)
                        {
                            ShowPairs[j].Tag = string.Format("{0},{1}", ShowPairs[j].Tag, string.Join(",", ListPairs.ToArray()));
                            break;
                        }
                    }

                    if (j >= ShowPairs.Count)
                    {
                        ShowPairs.Add(new IdNamePair(MasterPairs[i].ID, MasterPairs[i].Name, string.Join(",", ListPairs.ToArray())));

                    }
                }

            }
            return ShowPairs;
            #endregion Main Section

        }

        /// <summary>
        /// Each tag, product or account argument adds a clause only when it is greater than zero. A
        /// tag also needs its preference to name a master type. With no clauses the result is
        /// whitespace only.
        /// </summary>
        public string GroupWiseFilterCondition(int iTag1, int iTag2, int iTag3, int iProductId, int iAccountId, int iCompanyId, string TableNameAlias)
        {
            if (m_objDB == null)
            {
                // Opened here only when unset, so a handle created by an earlier call is reused.
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }


            string strTag1Filter = string.Empty, strTag2Filter = string.Empty, strTag3Filter = string.Empty, strProductFilter = string.Empty, strAccountFilter = string.Empty;
            // The master type of tag 1 comes from TransactionPurchase preference 4, with 5 for tag
            // 2 and 6 for tag 3, the same mapping MasterRestrictionCondition uses. A value of 0 or
            // less means no tag type, and iTag1 is then ignored.
            int MasterTypeIdTag1 = Focus.TranSettings.BL._focus.company(iCompanyId).getPreferenceValue(Focus.TranSettings.DataStructs.PreferenceCategories.TransactionPurchase, 4);
            if (MasterTypeIdTag1 > 0 && iTag1 > 0)
            {
                string TableNameTag1 = string.Empty;
                // Resolves the master type to its 'vm'+module+'_'+master view, then asks whether
                // the chosen master is a group.
                string strQTag1 = string.Format(string.Format("select 'vm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", MasterTypeIdTag1));
                TableNameTag1 = Convert.ToString(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strQTag1));
                strQTag1 = string.Format(string.Format("select bGroup from {0} where iMasterId={1}", TableNameTag1, iTag1));


                // If the master row is missing, ExecuteScalar returns null, Convert.ToBoolean
                // gives false, and the id is used directly as a leaf.
                if (Convert.ToBoolean(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strQTag1)))
                {
                    // Only direct children that are leaves are taken, unlike the full recursive
                    // walk in CheckRoleMasters. With group 10 holding leaf 11 and subgroup 12,
                    // only 11 is matched, and leaves under 12 are left out.
                    strQTag1 = string.Format(string.Format("select iMasterId from {0} where iParentId = {1} and bGroup = 0", TableNameTag1, iTag1));
                    DbCommand objCmdTag = m_objDB.GetSqlStringCommand(strQTag1);
                    IDataReader drTag1 = m_objDB.ExecuteReader(objCmdTag);
                    List<string> LsListTag = new List<string>();

                    while (drTag1.Read())
                    {
                        LsListTag.Add(Convert.ToString(drTag1["iMasterId"]));
                    }
                    drTag1.Close();

                    if (LsListTag.Count > 0)
                    {
                        strTag1Filter = string.Format(" {0}.iTag1 in ({1})", TableNameAlias, string.Join(",", LsListTag.ToArray()));
                    }
                    else
                    {
                        // "in (-1)" matches no row, so a group without direct leaf children
                        // excludes everything instead of dropping the condition.
                        strTag1Filter = string.Format(" {0}.iTag1 in (-1)", TableNameAlias);
                    }
                }
                else
                {
                    strTag1Filter = string.Format(" {0}.iTag1 in ({1})", TableNameAlias, iTag1.ToString());
                }
            }

            string TableNameTag2 = string.Empty;
            // Tag 2 repeats the tag 1 steps, using preference 5 and the iTag2 column.
            int MasterTypeIdTag2 = Focus.TranSettings.BL._focus.company(iCompanyId).getPreferenceValue(Focus.TranSettings.DataStructs.PreferenceCategories.TransactionPurchase, 5);
            if (MasterTypeIdTag2 > 0 && iTag2 > 0)
            {
                string strQTag2 = string.Format(string.Format("select 'vm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", MasterTypeIdTag2));
                TableNameTag2 = Convert.ToString(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strQTag2));
                strQTag2 = string.Format(string.Format("select bGroup from {0} where iMasterId={1}", TableNameTag2, iTag2));
                if (Convert.ToBoolean(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strQTag2)))
                {
                    strQTag2 = string.Format(string.Format("select iMasterId from {0} where iParentId = {1} and bGroup = 0", TableNameTag2, iTag2));
                    DbCommand objCmdTag = m_objDB.GetSqlStringCommand(strQTag2);
                    IDataReader drTag2 = m_objDB.ExecuteReader(objCmdTag);
                    List<string> LsListTag = new List<string>();

                    while (drTag2.Read())
                    {
                        LsListTag.Add(Convert.ToString(drTag2["iMasterId"]));
                    }
                    drTag2.Close();

                    if (LsListTag.Count > 0)
                    {
                        strTag2Filter = string.Format(" {0}.iTag2 in ({1})", TableNameAlias, string.Join(",", LsListTag.ToArray()));
                    }
                    else
                    {
                        strTag2Filter = string.Format(" {0}.iTag2 in (-1)", TableNameAlias);
                    }
                }
                else
                {
                    strTag2Filter = string.Format(" {0}.iTag2 in ({1})", TableNameAlias, iTag2.ToString());
                }
            }


            string TableNameTag3 = string.Empty;
            // Tag 3 repeats the same steps, using preference 6 and the iTag3 column.
            int MasterTypeIdTag3 = Focus.TranSettings.BL._focus.company(iCompanyId).getPreferenceValue(Focus.TranSettings.DataStructs.PreferenceCategories.TransactionPurchase, 6);
            if (MasterTypeIdTag3 > 0 && iTag3 > 0)
            {
                string strQTag3 = string.Format(string.Format("select 'vm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", MasterTypeIdTag3));
                TableNameTag3 = Convert.ToString(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strQTag3));
                strQTag3 = string.Format(string.Format("select bGroup from {0} where iMasterId={1}", TableNameTag3, iTag3));
                if (Convert.ToBoolean(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strQTag3)))
                {
                    strQTag3 = string.Format(string.Format("select iMasterId from {0} where iParentId = {1} and bGroup = 0", TableNameTag3, iTag3));
                    DbCommand objCmdTag = m_objDB.GetSqlStringCommand(strQTag3);
                    IDataReader drTag3 = m_objDB.ExecuteReader(objCmdTag);
                    List<string> LsListTag = new List<string>();


                    while (drTag3.Read())
                    {
                        LsListTag.Add(Convert.ToString(drTag3["iMasterId"]));
                    }
                    drTag3.Close();

                    if (LsListTag.Count > 0)
                    {
                        strTag3Filter = string.Format(" {0}.iTag3 in ({1})", TableNameAlias, string.Join(",", LsListTag.ToArray()));
                    }
                    else
                    {
                        strTag3Filter = string.Format(" {0}.iTag3 in (-1)", TableNameAlias);
                    }
                }
                else
                {
                    strTag3Filter = string.Format(" {0}.iTag3 in ({1})", TableNameAlias, iTag3.ToString());
                }
            }


            // Product needs no preference and always reads the fixed vmCore_Product view. A group
            // is expanded to its direct leaf children as with the tags.
            if (iProductId > 0)
            {
                string strQProduct = string.Format("select bGroup from vmCore_Product where iMasterId={0}", iProductId);
                if (Convert.ToBoolean(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strQProduct)))
                {

                    strQProduct = string.Format("select iMasterId from vmCore_Product where iParentId = {0} and bGroup = 0", iProductId);
                    DbCommand objCmdTag = m_objDB.GetSqlStringCommand(strQProduct);
                    IDataReader drProduct = m_objDB.ExecuteReader(objCmdTag);
                    List<string> LsListTag = new List<string>();
                    while (drProduct.Read())
                    {
                        LsListTag.Add(Convert.ToString(drProduct["iMasterId"]));
                    }
                    drProduct.Close();

                    if (LsListTag.Count > 0)
                    {
                        strProductFilter = string.Format(" {0}.iProductId in ({1})", TableNameAlias, string.Join(",", LsListTag.ToArray()));
                    }
                    else
                    {
                        strProductFilter = string.Format(" {0}.iProductId in (-1)", TableNameAlias);
                    }
                }
                else
                {
                    strProductFilter = string.Format(" {0}.iProductId in ({1})", TableNameAlias, iProductId.ToString());
                }
            }
            // Account follows the same pattern against the fixed vmCore_Account view and the
            // iAccountId column.
            if (iAccountId > 0)
            {
                string strQCustomer = string.Format("select bGroup from vmCore_Account where iMasterId={0}", iAccountId);

                if (Convert.ToBoolean(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strQCustomer)))
                {
                    strQCustomer = string.Format("select iMasterId from vmCore_Account where iParentId = {0} and bGroup = 0", iAccountId);
                    DbCommand objCmdTag = m_objDB.GetSqlStringCommand(strQCustomer);
                    IDataReader drAccount = m_objDB.ExecuteReader(objCmdTag);
                    List<string> LsListTag = new List<string>();
                    while (drAccount.Read())
                    {
                        LsListTag.Add(Convert.ToString(drAccount["iMasterId"]));
                    }
                    drAccount.Close();
                    if (LsListTag.Count > 0)
                    {
                        strAccountFilter = string.Format(" {0}.iAccountId in ({1})", TableNameAlias, string.Join(",", LsListTag.ToArray()));
                    }
                    else
                    {
                        strAccountFilter = string.Format(" {0}.iAccountId in (-1)", TableNameAlias);
                    }
                }
                else
                {
                    strAccountFilter = string.Format(" {0}.iAccountId in ({1})", TableNameAlias, iAccountId.ToString());
                }
            }

            // "and " is added only to non-empty pieces, so the result can follow an existing
            // condition and unused filters add nothing but whitespace.
            if (strTag1Filter.Length > 0)
            {
                strTag1Filter = "and " + strTag1Filter;
            }

            if (strTag2Filter.Length > 0)
            {
                strTag2Filter = "and " + strTag2Filter;
            }

            if (strTag3Filter.Length > 0)
            {
                strTag3Filter = "and " + strTag3Filter;
            }

            if (strProductFilter.Length > 0)
            {
                strProductFilter = "and " + strProductFilter;
            }

            if (strAccountFilter.Length > 0)
            {
                strAccountFilter = "and " + strAccountFilter;
            }
            // Example with alias T, a leaf tag 1 of 7, and product group 50 holding leaves 51 and
            // 52: the result contains "and  T.iTag1 in (7)" and "and  T.iProductId in (51,52)"
            // separated by line breaks.
            return string.Format(@" {0} 
                               {1}
                               {2}
                               {3}
                               {4}
                            ", strTag1Filter, strTag2Filter, strTag3Filter, strProductFilter, strAccountFilter);

        }


        /// <summary>
        /// Returns an empty string when CheckRoleMasters yields null or no pairs, which happens for
        /// user ids 1 or less. Otherwise it returns one clause for each restricted type that maps
        /// to account, product or a tag column.
        /// </summary>
        public string MasterRestrictionCondition(int iUserId, int iCompanyId, string TableNameAlias)
        {
            // Declaration
            string Filter = string.Empty;
            // Reads the same preferences 4, 5 and 6 that GroupWiseFilterCondition uses to tie tag
            // columns to master types.
            int MasterType1 = Focus.TranSettings.BL._focus.company(iCompanyId).getPreferenceValue(Focus.TranSettings.DataStructs.PreferenceCategories.TransactionPurchase, 4);
            int MasterType2 = Focus.TranSettings.BL._focus.company(iCompanyId).getPreferenceValue(Focus.TranSettings.DataStructs.PreferenceCategories.TransactionPurchase, 5);
            int MasterType3 = Focus.TranSettings.BL._focus.company(iCompanyId).getPreferenceValue(Focus.TranSettings.DataStructs.PreferenceCategories.TransactionPurchase, 6);

            List<FieldData> FieldPair = new List<FieldData>();

            // Role restrictions are limited to action types 1, 3, 5 and 7. m_objDB must already be
            // set for users above 1, because this method does not open it.
            List<IdNamePair> pairs = this.CheckRoleMasters(iUserId, "1,3,5,7", ref FieldPair, m_objDB, iCompanyId);

            if (pairs != null && pairs.Count > 0)
            {

                // Account and Product are tested before the tag types, so if a tag preference
                // names one of those types, only the account or product clause is produced. Types
                // that match none of the five produce no clause.
                foreach (IdNamePair pair in pairs)
                {
                    if (pair.ID == (int)MasterType.Account)
                    {
                        // ",0" is always added to the list, so rows whose column is 0 still pass.
                        // Example: Tag "11,13" gives " And T.iAccountId  In (11,13,0)".
                        Filter += string.Format(" And {1}.iAccountId  In ({0})", pair.Tag + ",0", TableNameAlias);
                    }
                    else if (pair.ID == (int)MasterType.Product)
                    {
                        // Product restriction uses the same list-plus-zero form on iProductId.
                        Filter += string.Format(" And {1}.iProductId In ({0})", pair.Tag + ",0", TableNameAlias);
                    }
                    else if (pair.ID == MasterType1)
                    {
                        // Tag clauses apply when the restricted type equals the configured tag
                        // type. A preference of 0 can only match a pair whose type id is 0.
                        Filter += string.Format(" And {1}.iTag1 In ({0})", pair.Tag + ",0", TableNameAlias);
                    }
                    else if (pair.ID == MasterType2)
                    {
                        Filter += string.Format(" And {1}.iTag2 In ({0})", pair.Tag + ",0", TableNameAlias);
                    }
                    else if (pair.ID == MasterType3)
                    {
                        Filter += string.Format(" And {1}.iTag3 In ({0})", pair.Tag + ",0", TableNameAlias);
                    }
                }
            }
            // Clauses start with " And", so the result is meant to follow an existing condition,
            // and an empty result leaves that condition unchanged.
            return Filter;
        }
        #endregion
    }
}
