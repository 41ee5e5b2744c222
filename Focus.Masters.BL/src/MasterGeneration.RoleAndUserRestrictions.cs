/*
 * Builds, for one user and one master type, a comma-separated list of the master ids that user may
 * see, by reading restriction rows and expanding them through a master tree. Both methods turn the
 * matching ids into an OR filter. They then run a recursive query over the master table and its
 * TreeDetails table for the given tree, adding masters flagged bDoNotRestrict and, unless
 * exclusion is on, the parents of matched non-group rows. The first method reads user restrictions
 * with bit 1 set, falls back to role restrictions, and reports through bExclude whether any row
 * had bit 8. The second reads user restrictions by entry type and takes bExclude as input.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;

namespace Focus.Masters.BL
{
    public partial class MasterGeneration : IMaster
    {
        /// <summary>
        /// Returns the visible ids as a comma-separated string. bExclude is only ever set to true
        /// here and never reset, so the value the caller passes in carries through.
        /// </summary>
        public string MastersCheckRoleMasters(int UserId, string strMasterType, bool IsMasterName, int iEntryType, int iCoId, string MasterTableName, int TreeId, ref bool bExclude)
        {
            string strSql =null;
            string whr = string.Empty;
            DbCommand cmd = null;
            IDataReader idrd = null;
            string tableName = string.Empty;
            List<int> UserMasters = new List<int>();
            string sNestedIn = string.Empty;
            // User ids of 1 or less and blank master types skip every query and fall through to
            // the empty result.
            if (UserId > 1 && strMasterType != null && strMasterType.Trim().Length > 0)
            {
                tableName = MasterTableName;
                // Every query below interpolates the table name, so an empty one returns "" at
                // once.
                if (tableName == string.Empty)
                    return "";

                // Only user restriction rows with bit 1 of iType set are read, and only for
                // masters present in the given table because of the join.
                strSql = string.Format(@"select mSec_UserMasterRestriction.iMasterId, mSec_UserMasterRestriction.iType from mSec_UserMasterRestriction join {0} on mSec_UserMasterRestriction.iMasterId = {0}.iMasterId
                                            where iUserId = {1} and iMasterTypeId = @MasterTypeId AND (mSec_UserMasterRestriction.iType & 1) > 0", tableName, UserId);
                cmd = m_db.GetSqlStringCommand(strSql);
                m_db.AddInParameter(cmd, "@MasterTypeId", DbType.String, strMasterType);
                idrd = m_db.ExecuteReader(cmd);
                while (idrd.Read())
                {
                    // Each row appends one equality term with OR between terms; ids 5 and 9 give "
                    // M.iMasterId = 5 OR M.iMasterId = 9 ".
                    whr += string.Format("{0} M.iMasterId = {1} ", whr.Length == 0 ? string.Empty : "OR", idrd["iMasterId"]);
                    // Bit 8 on any single row turns exclusion on for the whole result.
                    if ((Convert.ToInt32(idrd[1])  & 8) > 0)
                        bExclude = true;
                }
                idrd.Close();
                // Role restrictions apply only when the user has no user-level rows. Here
                // iEntryType is used as a bit mask, so an entry type of 2 matches iType 2, 3, 6
                // and so on.
                if (whr == string.Empty)
                {
                    strSql = string.Format(@"SELECT iMasterId, mSec_RolesMasters.iType FROM mSec_RolesMasters JOIN mSec_Users_Roles ON mSec_RolesMasters.iRoleId = mSec_Users_Roles.iERPRole  
                    WHERE mSec_Users_Roles.iUserId = {0} AND mSec_RolesMasters.iMasterTypeId = @MasterTypeId AND (mSec_RolesMasters.iType & {1}) > 0", UserId, iEntryType);
                    cmd = m_db.GetSqlStringCommand(strSql);
                    m_db.AddInParameter(cmd, "@MasterTypeId", DbType.String, strMasterType);
                    idrd = m_db.ExecuteReader(cmd);
                    while (idrd.Read())
                    {
                        whr += string.Format("{0} M.iMasterId = {1} ", whr.Length == 0 ? string.Empty : "OR", idrd["iMasterId"]);
                        if ((Convert.ToInt32(idrd[1])  & 8) > 0)
                            bExclude = true;
                    }

                    idrd.Close();
                }

                // Without exclusion, the union also returns the parent of each non-group row in
                // the expansion, so groups holding allowed masters appear too.
                if (!bExclude)
                    {
                        sNestedIn = @"union all
                SELECT iParentId iMasterId FROM RecursionCTE where iParentId is not null and bGroup=0";
                    }

                if (whr != null && whr.Length > 0)
                {
                    // The query starts at the matched active masters in tree TreeId and walks
                    // downward, adding each active child whose parent is already in the set.
                    // Active masters with bDoNotRestrict = 1 are added regardless of the filter.
                    strSql = string.Format(@"WITH RecursionCTE (iMasterId,iParentId,bGroup) AS  
                (  
                   SELECT M.iMasterId,T.iParentId,M.bGroup FROM {0} M
                   inner join {0}TreeDetails T on M.iMasterId= T.iMasterId
                   WHERE ({1}) and iStatus = 0 and iTreeId={2}
                   UNION ALL  
                   SELECT R1.iMasterId,RT1.iParentId,R1.bGroup FROM {0} AS R1 
				   inner join {0}TreeDetails RT1 on R1.iMasterId= RT1.iMasterId
				   JOIN RecursionCTE AS R2 ON R2.iMasterId = RT1.iParentId and iStatus = 0 and iTreeId={2}
                )  
                Select Distinct iMasterId from(                
                SELECT iMasterId FROM RecursionCTE
                union all 
				SELECT iMasterId FROM {0} where bDoNotRestrict = 1 and iStatus = 0
                {3}
                ) A", tableName, whr, TreeId, sNestedIn);
                    cmd = m_db.GetSqlStringCommand(strSql);
                    idrd = m_db.ExecuteReader(cmd);
                    whr = null;

                    while (idrd.Read())
                    {
                        UserMasters.Add(Convert.ToInt32(idrd["iMasterId"]));
                        
                    }
                    idrd.Close();
                   
                }

            }

            // Distinct is applied again before joining, and an empty list gives "".
            if (UserMasters?.Count > 0)
                return string.Join(",", UserMasters.Distinct());
            else
                return "";
        }


        /// <summary>
        /// Same shape as the method above, but it reads only user restrictions, matched against
        /// iEntryType as a bit mask, with no role fallback. bExclude decides only whether parent
        /// ids are added.
        /// </summary>
        public string MastersCheckUserMasters(int UserId, string strMasterType, bool IsMasterName, int iEntryType, int iCoId, string MasterTableName, int TreeId,bool bExclude)
        {
            string strSql = null;
            string whr = string.Empty;
            DbCommand cmd = null;
            IDataReader idrd = null;
            string tableName = string.Empty;
            string sNestedIn = string.Empty;
            List<int> UserMasters = new List<int>();
            if (!bExclude) 
                {
                        sNestedIn = @"union all
                SELECT iParentId iMasterId FROM RecursionCTE where iParentId is not null and bGroup=0";
            }
            if (UserId > 1 && strMasterType != null && strMasterType.Trim().Length > 0)
            {
                tableName = MasterTableName;

                // There is no join to the master table here, so ids missing from it still enter
                // the filter. The tree query returns only rows that exist in the table.
                strSql = string.Format(@"SELECT iMasterId FROM mSec_UserMasterRestriction
                    WHERE mSec_UserMasterRestriction.iUserId = {0} AND mSec_UserMasterRestriction.iMasterTypeId = @MasterTypeId AND (mSec_UserMasterRestriction.iType & {1}) > 0", UserId, iEntryType);
                cmd = m_db.GetSqlStringCommand(strSql);
                m_db.AddInParameter(cmd, "@MasterTypeId", DbType.String, strMasterType);
                idrd = m_db.ExecuteReader(cmd);
                while (idrd.Read())
                {
                    whr += string.Format("{0} M.iMasterId = {1} ", whr.Length == 0 ? string.Empty : "OR", idrd["iMasterId"]);
                }
                idrd.Close();



                // With no matching row the tree query is skipped and "" is returned, so
                // bDoNotRestrict masters are not returned on their own.
                if (whr != null && whr.Length > 0)
                {
                    strSql = string.Format(@"WITH RecursionCTE (iMasterId,iParentId, bGroup) AS  
                (  
                   SELECT M.iMasterId,T.iParentId,M.bGroup FROM {0} M
                   inner join {0}TreeDetails T on M.iMasterId= T.iMasterId
                   WHERE ({1}) and iStatus = 0 and iTreeId={2}
                   UNION ALL  
                   SELECT R1.iMasterId,RT1.iParentId,R1.bGroup FROM {0} AS R1 
                   inner join {0}TreeDetails RT1 on R1.iMasterId= RT1.iMasterId
                   JOIN RecursionCTE AS R2 ON R2.iMasterId = RT1.iParentId and iStatus = 0 and iTreeId={2}
                )  
                Select Distinct iMasterId from(                
                SELECT iMasterId FROM RecursionCTE
                union all 
				SELECT iMasterId FROM {0} where bDoNotRestrict = 1 and iStatus = 0
                {3}
                ) A", tableName, whr, TreeId, sNestedIn);
                    cmd = m_db.GetSqlStringCommand(strSql);
                    idrd = m_db.ExecuteReader(cmd);
                    whr = null;

                    while (idrd.Read())
                    {
                        UserMasters.Add(Convert.ToInt32(idrd["iMasterId"]));
                    }
                    idrd.Close();
                }


            }

            // Ids repeated through the union are removed before joining. If nothing is collected,
            // the result is "".
            if (UserMasters?.Count > 0)
                return string.Join(",", UserMasters.Distinct());
            else
                return "";
        }

    }
}
