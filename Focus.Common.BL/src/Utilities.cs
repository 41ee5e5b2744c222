/*
 * Provides shared database helpers for one company, chosen by a company id: walking parent/child
 * master trees with recursive SQL, building SQL filter fragments that limit masters to what a user
 * or role may see, filling invoice HTML layouts, finding approver e-mail addresses, creating
 * link-balance views, writing action logs, storing uploaded files and keeping per-user voucher
 * favourites. Most methods get their own Database from DatabaseWrapper.GetDatabase(iCompId); a few
 * take one from the caller. They build SQL text with string.Format and mostly turn failures into
 * an empty result, a message string or the m_strCatchException field instead of throwing. Several
 * methods return comma-separated id lists or WHERE fragments to be spliced into other queries. The
 * fragment from the first GetMasterGroupHierarchy overload refers to aliases a and l1 to l6, which
 * AddJoins inserts into the target query.
 */
using System.Collections.Generic;
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.DataLayer;
using Focus.DatabaseFactory;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using Focus.Common.BL;

namespace Focus.Common.BL
{
    /// <summary>
    /// Holds no per-company state: every method receives the company id, or a Database, that it
    /// works on, so one instance can serve several companies; the only field keeps the last caught
    /// exception message.
    /// </summary>
    public class Utilities : IUtilities
    {
        /// <summary>
        /// Written by the catch blocks of the hierarchy helpers, which then return their empty
        /// default instead of the error; IsMasterHierarchy writes it and also rethrows.
        /// </summary>
        private string m_strCatchException;

        //***********************************************
        //IsMasterHierarchy
        //***********************************************
        public bool IsMasterHierarchy(int iMasterTypeId, int iChild, int iParent, int iCompId)
        {
            // Returns true when iChild lies at or below iParent in the tree of master type
            // iMasterTypeId. It first resolves the master's view name from cCore_MasterDef, then
            // walks down from iParent with a recursive CTE and counts the collected rows whose
            // iMasterId equals iChild. The CTE's anchor row is iParent itself, so passing the same
            // id for iChild and iParent also yields true.
            Database objDB = null;
            IDataReader objReader = null;
            string strQry = string.Empty;
            string sMasterName = string.Empty;
            bool bResult = false;

            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompId);

                // The view name is composed in SQL as 'vm' + sModule + '_' + sMasterName; for
                // example sModule 'Core' and sMasterName 'Item' give 'vmCore_Item'.
                // GetMasterHierarchy uses the 'm' prefix instead.
                strQry = string.Format("select 'vm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId = {0}", iMasterTypeId);
                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                if (objReader.Read())
                {
                    sMasterName = objReader[0].ToString();
                }
                // The first reader is closed before the second ExecuteReader, so the next query
                // does not start while this result set is still open.
                objReader.Close();

                // No definition row means the master type is unknown, so the method answers false
                // without building a query on an empty table name.
                if (sMasterName == string.Empty)
                {
                    return false;
                }

                // The anchor member selects iParent, and the recursive member keeps adding rows
                // whose iParentId equals an id already collected, so the CTE holds iParent and all
                // its descendants. Example: tree 10 → 20 → 30 with iParent 10 and iChild 30
                // collects 10, 20 and 30; the count for 30 is 1, giving true. A chain deeper than
                // SQL Server's default MAXRECURSION of 100 raises an error, which the catch
                // records and rethrows.
                strQry = string.Format(" with RecursionCTE (iMasterId, iParentId)  " +
                                             " as  " +
                                             " (  " +
                                             "   select iMasterId, iParentId  " +
                                             "      from {0}" +
                                             "      where iMasterId = {1}" +
                                             "   union all  " +
                                             "   select R1.iMasterId, R1.iParentId" +
                                             "      from {0} as R1" +
                                             "     join RecursionCTE as R2 on R2.iMasterId = R1.iParentId" +
                                             "  )  " +
                                             "select COUNT(iMasterId) from RecursionCTE where iMasterId = {2}", sMasterName, iParent, iChild);
                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                if (objReader.Read())
                {
                    // COUNT returns one row even when nothing matches, so Read succeeds and a zero
                    // count maps to false.
                    bResult = Convert.ToInt32(objReader[0]) > 0 ? true : false;
                }
                objReader.Close();
            }
            catch (Exception ex)
            {
                // Unlike the other hierarchy helpers, this method keeps the message and rethrows,
                // so database errors reach the caller.
                m_strCatchException = ex.Message;
                throw;
            }
            finally
            {
            }

            return bResult;
        }

        //***********************************************
        //GetMasterHierarchy
        //***********************************************
        public string GetMasterHierarchy(int iMasterTypeId, int iGroupId, int iCompId)
        {
            // Returns the comma-separated ids of all non-group (bGroup = 0) descendants of
            // iGroupId, without iGroupId itself. It returns an empty string when the type id is
            // not positive, the type is unknown, there are no such descendants or a query fails. A
            // type id of 0 or less returns before any database access.
            if (iMasterTypeId <= 0)
            {
                return string.Empty;
            }
            Database objDB = null;
            IDataReader objReader = null;
            string strQry = string.Empty;
            string strMasterName = string.Empty;
            string strResult = string.Empty;

            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompId);

                // The 'm' prefix gives the master table itself rather than the 'vm' view; the
                // table is joined to its matching TreeDetails table below to get the tree columns.
                strQry = string.Format("select 'm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId = {0}", iMasterTypeId);
                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                if (objReader.Read())
                {
                    strMasterName = objReader[0].ToString();
                }
                objReader.Close();

                if (strMasterName == string.Empty)
                {
                    return string.Empty;
                }

                // Derived table that combines the master's bGroup with iTreeId and iParentId from
                // <name>TreeDetails; for a resolved name mCore_Item it reads
                // mCore_ItemTreeDetails. Both format slots receive the same name.
                string strLeftJoin = string.Format("(select a.iMasterId, iTreeId, iParentId, bGroup from {0} a join {1}TreeDetails b on a.iMasterId = b.iMasterId)", strMasterName, strMasterName);

                // The anchor is iGroupId, limited to iTreeId = 0, and the recursion follows
                // children (R1.iParentId = R2.iMasterId). Only leaves are returned. Example: group
                // 5 has child group 6, and items 7 and 8 sit under 6. The rows returned are 7 and
                // 8; 5 is dropped by the <> test and 6 by bGroup = 0.
                strQry = string.Format(@"with RecursionCTE (iMasterId, iParentId, bGroup)  
                                        as  
                                        (  
	                                        select iMasterId, iParentId, bGroup
	                                        from {1} Mast
	                                        where iMasterId = {0} and iTreeId = 0
	                                        union all  
	                                        select R1.iMasterId, R1.iParentId, R1.bGroup
	                                        from {1} R1
	                                        join RecursionCTE as R2 on R1.iParentId = R2.iMasterId
                                        )  
                                        select iMasterId from RecursionCTE where bGroup = 0 and iMasterId <> {0}", iGroupId, strLeftJoin);
                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                StringBuilder obj = new StringBuilder("");
                while (objReader.Read())
                {
                    // Each id is written with a trailing comma, so 7 and then 8 give "7,8,"; the
                    // last comma is cut off below.
                    obj.Append(string.Format("{0},", Convert.ToInt32(objReader[0])));
                }
                objReader.Close();

                strResult = obj.ToString();

                if (strResult != string.Empty)
                {
                    // Removing the final comma leaves a list that fits directly inside an SQL IN
                    // (...). An empty result is left untouched, because Substring with length -1
                    // would throw.
                    strResult = strResult.Substring(0, strResult.Length - 1);
                }
            }
            catch (Exception ex)
            {
                // The error is recorded but not rethrown, so a failed query looks to the caller
                // like a group with no members.
                m_strCatchException = ex.Message;
            }
            finally
            {
            }

            return strResult;
        }

        //***********************************************
        //AddJoins
        //***********************************************
        public string AddJoins(string strQuery, string strMaster, int iCompId)
        {
            // Inserts six chained LEFT JOINs to the master's TreeDetails table, aliased l1 to l6,
            // just before the last "where " in strQuery. A query whose main table is aliased a can
            // then see up to six ancestor levels of each row, which the fragments from
            // GetMasterGroupHierarchy test.
            int iFinYearId = FConvert.GetYearId(iCompId);
            // The first character of strMaster is dropped and "TreeDetails" appended, so the view
            // name 'vmCore_Item' returned through GetMasterGroupHierarchy's strMaster becomes
            // 'mCore_ItemTreeDetails'. A null or empty strMaster makes this line throw.
            strMaster = strMaster.Substring(1, strMaster.Length - 1) + "TreeDetails";
            // Each level joins the previous alias on iParentId and keeps only iTreeId = 0 rows.
            // Because the joins are LEFT joins, the lN columns turn NULL once the chain runs out
            // of parents, which the fragments handle with ISNULL or with IN tests.
            string strTemp = string.Format(@"left join {0} l1 on a.iParentId = l1.iMasterId and l1.iTreeId = 0
                                    left join {1} l2 on l1.iParentId = l2.iMasterId and l2.iTreeId = 0
                                    left join {2} l3 on l2.iParentId = l3.iMasterId and l3.iTreeId = 0
                                    left join {3} l4 on l3.iParentId = l4.iMasterId and l4.iTreeId = 0
                                    left join {4} l5 on l4.iParentId = l5.iMasterId and l5.iTreeId = 0
                                    left join {5} l6 on l5.iParentId = l6.iMasterId and l6.iTreeId = 0", strMaster, strMaster, strMaster, strMaster, strMaster, strMaster);
            // LastIndexOf finds the last, case-sensitive occurrence, so the joins land before the
            // outer WHERE even when a subquery contains an earlier one. strQuery must contain a
            // lowercase "where "; otherwise the index is -1 and Insert throws.
            int iIndex = strQuery.LastIndexOf("where ");
            strQuery = strQuery.Insert(iIndex, strTemp);
            return strQuery;
        }

        //***********************************************
        //GetMasterGroupHierarchy
        //***********************************************
        public string GetMasterGroupHierarchy(string strMasterName, bool bMasterName, int iUserId, bool bCheckInUser, int iCompId, ref string strMaster, ref bool bIsGroup)
        {
            // Builds an SQL filter fragment that limits rows of one master type to the masters a
            // user may see, to be appended after a WHERE. The ref parameters return the master
            // view name, for AddJoins, and whether any restricted entry is a group. User id 1 gets
            // no restriction and returns before strMaster and bIsGroup are reset, so both keep the
            // values the caller passed in.
            if (iUserId == 1)
            {
                return string.Empty;
            }

            bIsGroup = false;
            Database objDB = null;
            IDataReader objReader = null;
            string strQry = string.Empty;
            strMaster = string.Empty;
            string strResult = string.Empty;
            objDB = DatabaseWrapper.GetDatabase(iCompId);

            int iMasterTypeId = 0;
            string strLeft = string.Empty;

            // strMasterName holds either a numeric type id as text (bMasterName false, e.g. "5")
            // or a master name that is looked up in cCore_MasterDef. This part is outside the try,
            // so a non-numeric id or a failed lookup reaches the caller. An unknown name makes
            // ExecuteScalar return null, which Convert.ToInt32 turns into type 0.
            if (!bMasterName)
            {
                iMasterTypeId = Convert.ToInt32(strMasterName);
            }
            else
            {
                strQry = "SELECT iMasterTypeId FROM cCore_MasterDef WHERE sMasterName = @sMasterName";
                DbCommand cmdMaster = objDB.GetSqlStringCommand(strQry);
                // The name is sent as a parameter, and a null name is sent as an empty string.
                objDB.AddInParameter(cmdMaster, "@sMasterName", DbType.String, strMasterName ?? string.Empty);
                iMasterTypeId = Convert.ToInt32(objDB.ExecuteScalar(cmdMaster));
            }

            try
            {
                // Resolves the 'vm' view for the type; when no definition exists, the method
                // returns an empty fragment.
                strQry = string.Format("select 'vm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId = {0}", iMasterTypeId);
                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                if (objReader.Read())
                {
                    strMaster = objReader[0].ToString();
                }
                objReader.Close();

                if (strMaster == string.Empty)
                {
                    return string.Empty;
                }

                StringBuilder obj = new StringBuilder("");

                // With bCheckInUser, the restrictions assigned directly to the user are read from
                // mSec_UserMasterRestriction. Otherwise they come from every role the user holds
                // in mSec_Users_Roles. Both queries keep only entries whose iType has the lowest
                // bit (value 1) set, and both join the master view to get each entry's bGroup.
                if (bCheckInUser)
                {
                    strQry = string.Format(@"select mSec_UserMasterRestriction.iMasterId, bGroup, iType from mSec_UserMasterRestriction join {0} on mSec_UserMasterRestriction.iMasterId = {0}.iMasterId
                                            where iUserId = {1} and iMasterTypeId = {2} AND (iType & 1) > 0", strMaster, iUserId, iMasterTypeId);
                }
                else
                {
                    // The literal 1 fills slot {2}, giving the same (iType & 1) > 0 test as the
                    // user branch; slot {3} is the view name used in the join.
                    strQry = string.Format(@"SELECT mSec_RolesMasters.iMasterId, bGroup, mSec_RolesMasters.iType FROM mSec_RolesMasters JOIN mSec_Users_Roles ON mSec_RolesMasters.iRoleId = mSec_Users_Roles.iERPRole
                                        join {3} on {3}.iMasterId = mSec_RolesMasters.iMasterId  
                                        WHERE mSec_Users_Roles.iUserId = {0} AND mSec_RolesMasters.iMasterTypeId = {1} AND (mSec_RolesMasters.iType & {2}) > 0", iUserId, iMasterTypeId, 1, strMaster);                    
                }

                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                string strTemp = string.Empty;
                bool bDoNotRestrict = false;
                int iRecord = 0;
                while (objReader.Read())
                {
                    // Only the first row's iType decides the mode: if its value-8 bit is set, the
                    // whole list becomes an exclusion list instead of an inclusion list. The query
                    // has no ORDER BY, so the database decides which row comes first.
                    if (iRecord == 0 && ((Convert.ToInt32(objReader["iType"]) & 8) > 0))
                    {
                        bDoNotRestrict = true;
                    }
                    
                    // A single group row is enough to mark the result as group-based, which
                    // switches to the six-level ancestor test below.
                    if (Convert.ToBoolean(objReader[1]))
                    {
                        bIsGroup = true;
                    }
                    obj.Append(string.Format("{0},", Convert.ToInt32(objReader[0])));
                    iRecord++;
                }
                objReader.Close();

                // No matching entries means no restriction for this type, so an empty fragment is
                // returned and the caller's query stays unfiltered by master.
                if (obj.ToString() == string.Empty)
                {
                    return string.Empty;
                }

                strResult = obj.ToString();

                if (strResult != string.Empty)
                {
                    // Trims the trailing comma, e.g. ids 7 and 9 give "7,9".
                    strResult = strResult.Substring(0, strResult.Length - 1);
                }

                // With groups in the list, a row matches through its own id or any of its six
                // ancestors (a and l1 to l6). This fragment therefore only works on a query that
                // has already passed through AddJoins.
                if (bIsGroup)
                {
                    if (bDoNotRestrict)
                    {
                        // Exclusion mode: every level must lie outside the list. ISNULL turns the
                        // missing ancestors of shallow rows into 0, because NULL NOT IN (...) is
                        // unknown and would drop the row. Example with list "7,9": a row whose l2
                        // is 9 is filtered out, while a top-level row with no parents survives.
                        strLeft = string.Format(@" AND ( ISNULL(a.iMasterId, 0) not in ({0}) AND ISNULL(l1.iMasterId, 0) not in ({0}) AND ISNULL(l2.iMasterId, 0) not in ({0}) AND ISNULL(l3.iMasterId, 0) not in ({0}) AND ISNULL(l4.iMasterId, 0) not in ({0}) AND ISNULL(l5.iMasterId, 0) not in ({0}) AND ISNULL(l6.iMasterId, 0) not in ({0}) )", strResult);
                    }
                    else
                    {
                        // Inclusion mode: any level found in the list lets the row through, and
                        // NULL levels simply fail their IN test. The closing bDoNotRestrict = 1
                        // term refers to a column of the target query, not to the local variable
                        // of the same name.
                        strLeft = string.Format(@" AND ( a.iMasterId in ({0}) OR l1.iMasterId in ({0}) OR l2.iMasterId in ({0}) OR l3.iMasterId in ({0}) OR l4.iMasterId in ({0}) OR l5.iMasterId in ({0}) OR l6.iMasterId in ({0}) or bDoNotRestrict = 1)", strResult);
                    }
                }
                else
                {
                    // Without groups only the row's own id is compared, so no ancestor joins are
                    // needed.
                    if (strResult != string.Empty)
                    {
                        if (bDoNotRestrict)
                        {
                            strLeft = string.Format(@" AND a.iMasterId NOT IN ({0})", strResult);
                        }
                        else
                        {
                            strLeft = string.Format(@" AND (a.iMasterId in ({0}) or bDoNotRestrict = 1)", strResult);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is recorded in m_strCatchException, and the method returns strLeft as
                // built up to that point.
                m_strCatchException = ex.Message;
            }
            finally
            {
            }

            return strLeft;
        }

        //***********************************************
        //GetMasterGroupHierarchy
        //***********************************************
        public string GetMasterGroupHierarchy(int iMasterTypeId, int iUserId, int iCompId)
        {
            // Returns the comma-separated ids of every master reachable downward from the masters
            // granted to the user's roles for this type (iType lowest bit set), including the
            // granted masters themselves. User id 1, an unknown type, no grants or a query error
            // give an empty string.
            if (iUserId == 1)
            {
                return string.Empty;
            }

            Database objDB = null;
            IDataReader objReader = null;
            string strQry = string.Empty;
            string strMaster = string.Empty;
            string strResult = string.Empty;
            objDB = DatabaseWrapper.GetDatabase(iCompId);

            try
            {
                strQry = string.Format("select 'vm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId = {0}", iMasterTypeId);
                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                if (objReader.Read())
                {
                    strMaster = objReader[0].ToString();
                }
                else
                {
                    strMaster = string.Empty;
                }

                objReader.Close();

                if (strMaster == string.Empty)
                {
                    return string.Empty;
                }

                strQry = string.Format(@"SELECT iMasterId FROM mSec_RolesMasters JOIN mSec_Users_Roles ON mSec_RolesMasters.iRoleId = mSec_Users_Roles.iERPRole  
                    WHERE mSec_Users_Roles.iUserId = {0} AND mSec_RolesMasters.iMasterTypeId = {1} AND (mSec_RolesMasters.iType & {2}) > 0", iUserId, iMasterTypeId, 1);

                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                string strTemp = string.Empty;

                while (objReader.Read())
                {
                    // Builds an OR chain instead of an IN list: grants 4 and 11 give " iMasterId =
                    // 4 OR iMasterId = 11 ". The chain is wrapped in parentheses as the CTE anchor
                    // condition, so the iTreeId = 0 test applies to every grant.
                    strTemp = strTemp + string.Format("{0} iMasterId = {1} ", (strTemp.Length == 0 ? string.Empty : "OR"), objReader["iMasterId"]);
                }
                objReader.Close();

                // No grants means nothing to expand, and the empty string is returned.
                if (strTemp == string.Empty)
                {
                    return strTemp;
                }

                // The anchor holds every granted master and the recursion adds their descendants;
                // both groups and leaves are returned. When one granted master lies under another,
                // its subtree is reached twice through UNION ALL, so the list can hold duplicate
                // ids, which do not change the result of an IN test.
                strQry = string.Format(@"with RecursionCTE (iMasterId, iParentId, bGroup)  
                                        as  
                                        (  
	                                        select iMasterId, iParentId, bGroup
	                                        from {1}
	                                        where {0} and iTreeId = 0
	                                        union all  
	                                        select R1.iMasterId, R1.iParentId, R1.bGroup
	                                        from {1} as R1
	                                        join RecursionCTE as R2 on R1.iParentId = R2.iMasterId
                                        )  
                                        select iMasterId from RecursionCTE --where bGroup = 1 or (bGroup = 0 and iParentId is null)", "(" + strTemp + ")", strMaster);

                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                StringBuilder obj = new StringBuilder("");
                while (objReader.Read())
                {
                    obj.Append(string.Format("{0},", Convert.ToInt32(objReader[0])));
                }
                objReader.Close();

                strResult = obj.ToString();

                if (strResult != string.Empty)
                {
                    strResult = strResult.Substring(0, strResult.Length - 1);
                }
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
            }
            finally
            {
            }

            return strResult;
        }

        //***********************************************
        //GetMasterHierarchyUp
        //***********************************************
        public string GetMasterHierarchyUp(int iMasterTypeId, int iGroupId, int iCompId)
        {
            // Returns iGroupId and all its ancestors as a comma-separated list by walking upward
            // through iParentId; GetMasterHierarchy uses the same source but walks downward. A
            // type id of 0 or less, an unknown type or an error gives an empty string.
            if (iMasterTypeId <= 0)
            {
                return string.Empty;
            }
            
            Database objDB = null;
            IDataReader objReader = null;
            string strQry = string.Empty;
            string strMasterName = string.Empty;
            string strResult = string.Empty;

            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompId);

                strQry = string.Format("select 'm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId = {0}", iMasterTypeId);
                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                if (objReader.Read())
                {
                    strMasterName = objReader[0].ToString();
                }
                else
                {
                    strMasterName = string.Empty;
                }

                objReader.Close();

                if (strMasterName == string.Empty)
                {
                    return strMasterName;
                }

                string strLeftJoin = string.Format("(select a.iMasterId, iTreeId, iParentId, bGroup from {0} a join {1}TreeDetails b on a.iMasterId = b.iMasterId)", strMasterName, strMasterName);

                // The recursive join is reversed (R1.iMasterId = R2.iParentId), so each step
                // fetches the parent of the last row found. Example: chain 30 → 20 → 10 with
                // iGroupId 30 yields ids 30, 20 and 10. The anchor itself is included, no bGroup
                // filter applies, and the walk stops when a row's iParentId matches no master.
                strQry = string.Format(@"with RecursionCTE (iMasterId, iParentId, bGroup)  
                                        as  
                                        (  
	                                        select iMasterId, iParentId, bGroup
	                                        from {1} Mast
	                                        where iMasterId = {0} and iTreeId = 0
	                                        union all  
	                                        select R1.iMasterId, R1.iParentId, R1.bGroup
	                                        from {1} R1
	                                        join RecursionCTE as R2 on R1.iMasterId = R2.iParentId
                                        )  
                                        select iMasterId from RecursionCTE", iGroupId, strLeftJoin);
                objReader = objDB.ExecuteReader(CommandType.Text, strQry);

                StringBuilder obj = new StringBuilder("");
                while (objReader.Read())
                {
                    obj.Append(string.Format("{0},", Convert.ToInt32(objReader[0])));
                }
                objReader.Close();

                strResult = obj.ToString();

                if (strResult != string.Empty)
                {
                    strResult = strResult.Substring(0, strResult.Length - 1);
                }
            }
            catch (Exception ex)
            {
                // As in GetMasterHierarchy, an error leaves strResult empty or partly built, and
                // it is returned without rethrowing.
                m_strCatchException = ex.Message;
            }
            finally
            {
            }

            return strResult;
        }

        //*******************************************************
        //Method to Check IsCompanyClosed Year or not
        //*******************************************************
        public bool IsCompanyClosed(int iCompId, Database objDB)
        {
            // A company counts as closed for its current year when tCore_Company_Details has any
            // row with a higher iYearId than FConvert.GetYearId reports; e.g. current year 3 and a
            // row with iYearId 4 give true. objDB comes from the caller and is expected to be that
            // company's database, because the count does not filter on iCompanyId.
            byte iYearId = FConvert.GetYearId(iCompId);
            string sQry = string.Format("select count(iCompanyId) from tCore_Company_Details where iYearId > {0}", iYearId);
            if ((Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sQry))) <= 0)
            {
                return false;
            }
            return true;
        }

        //******************************************************************
        //GenerateTemplate
        //This method takes Template Layout and Data as input parameters...
        //and returns the Generated HTML
        //******************************************************************
        public string GenerateTemplate(int iLayoutId, HeaderGroup[] arrHeaderGroup, int iCompanyId)
        {
            // Loads the layout HTML for iLayoutId and replaces each <<Group.Field>> or
            // <<Group.Field.Index>> placeholder with a value from arrHeaderGroup. Placeholders are
            // handled from left to right until no complete one remains.
            string strHtmlSource = string.Empty;
            string strSubQuery = string.Empty;
            string sSubstring = null;
            string sValue = null;
            string[] sArray = null;
            int iIndex1;
            int iIndex2;
            int i;
            int j;
            int iArrayIndex;

            Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);

            // The connection created here is disposed at the end of the block; the finally below
            // also closes the command's connection if one is attached and still open.
            using (objDB.CreateConnection())
            {
                DbCommand cmd = null;
                try
                {
                    // sHtml is passed through FDataLayer.SQL_ISNULL with '' as the fallback, and
                    // the table name gets the company suffix from FConvert.GetSuffix. A missing
                    // layout row makes ExecuteScalar return null, which Convert.ToString turns
                    // into an empty string, so the loop below is skipped.
                    strSubQuery = string.Format("SELECT " + FDataLayer.SQL_ISNULL("sHtml", "''") + "sHtml FROM cCore_InvoiceLayout{0} WHERE iLayoutId={1}", FConvert.GetSuffix(iCompanyId), iLayoutId);
                    cmd = objDB.GetSqlStringCommand(strSubQuery);
                    strHtmlSource = Convert.ToString(objDB.ExecuteScalar(cmd));
                }
                catch (Exception ex)
                {
                    // On failure the exception message becomes the template text and goes through
                    // the same placeholder loop, so callers get the message in place of HTML.
                    strHtmlSource = string.Empty;
                    strHtmlSource = ex.Message;
                }
                finally
                {
                    if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State != ConnectionState.Closed))
                    {
                        cmd.Connection.Close();
                    }
                }
            }

            if (strHtmlSource.Length > 0)
            {
                while (true)
                {
                    // IndexOf returns -1 when no "<<" is left, so iIndex1 becomes 1, which ends
                    // the loop; otherwise iIndex1 points just past the "<<".
                    iIndex1 = strHtmlSource.IndexOf("<<") + 2;
                    if (iIndex1 == 1)
                    {
                        break;
                    }

                    // The closing ">>" is searched from just after the opener; when there is none,
                    // the loop stops and the rest of the text is returned as it is.
                    iIndex2 = strHtmlSource.IndexOf(">>", iIndex1);
                    if (iIndex2 > -1)
                    {
                        if (iIndex2 >= iIndex1)
                        {
                            // Example: for "Total: <<Header.Amount.1>>" the key is
                            // "Header.Amount.1", which splits into group Header, field Amount and
                            // index 1.
                            sSubstring = strHtmlSource.Substring(iIndex1, iIndex2 - iIndex1);
                            sArray = sSubstring.Split('.');
                            sValue = string.Empty;
                            // Keys with fewer than two parts, such as <<Amount>>, keep sValue
                            // empty and are replaced with nothing; so are keys whose group or
                            // field is not found.
                            if (sArray != null && sArray.Length >= 2)
                            {
                                for (i = 0; i < arrHeaderGroup.Length; i++)
                                {
                                    // Group and field names are compared case-sensitively. The
                                    // outer break stops after the first group with a matching
                                    // name, so later groups with the same name are not searched
                                    // even when the first one lacks the field.
                                    if (arrHeaderGroup[i].GroupName == sArray[0])
                                    {
                                        for (j = 0; j < arrHeaderGroup[i].Fields.Length; j++)
                                        {
                                            if (arrHeaderGroup[i].Fields[j].Name == sArray[1])
                                            {
                                                if (sArray.Length > 2)
                                                {
                                                    try
                                                    {
                                                        // A non-numeric index falls back to 0. A negative or
                                                        // too-large index leaves sValue empty, so the
                                                        // placeholder is removed.
                                                        iArrayIndex = Convert.ToInt32(sArray[2]);
                                                    }
                                                    catch
                                                    {
                                                        iArrayIndex = 0;
                                                    }
                                                    // Values must hold an object[]; the index check
                                                    // keeps the element access within its length.
                                                    if (((iArrayIndex > -1) && (iArrayIndex < ((object[])arrHeaderGroup[i].Fields[j].Values).Length)))
                                                    {
                                                        sValue = Convert.ToString(((object[])arrHeaderGroup[i].Fields[j].Values)[iArrayIndex]);
                                                    }
                                                }
                                                else
                                                {
                                                    // Without an index the first element is used, so
                                                    // Values must contain at least one element here.
                                                    sValue = Convert.ToString(((object[])arrHeaderGroup[i].Fields[j].Values)[0]);
                                                }
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            // Replace removes every occurrence of this exact placeholder at once.
                            // Repeated placeholders are therefore filled in one pass, and the next
                            // IndexOf finds a different one.
                            strHtmlSource = strHtmlSource.Replace("<<" + sSubstring + ">>", sValue);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return strHtmlSource;
        }

        //***********************************************
        //LoadInvoiceHtmlSource
        //This method will return html source of Invoice Template
        //***********************************************
        public string LoadInvoiceHtmlSource(int iLayoutId, int iCompId)
        {
            // Returns the raw layout HTML for iLayoutId without filling placeholders. It logs the
            // start, the query and the end to Email.txt through FConvert.LogFile. On error the
            // message is logged and returned in place of the HTML.
            FConvert.LogFile("Email.txt", "BL Start;iLayoutId:" + iLayoutId);
            DbCommand cmd = null;
            string strQry = string.Empty;
            string sHtml = string.Empty;

            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompId);

                //Create Connection...
                objDB.CreateConnection();

                strQry = string.Format("SELECT " + FDataLayer.SQL_ISNULL("sHtml", "''") + "sHtml FROM cCore_InvoiceLayout{0} WHERE iLayoutId={1}", FConvert.GetSuffix(iCompId), iLayoutId);
                cmd = objDB.GetSqlStringCommand(strQry);
                FConvert.LogFile("Email.txt", strQry);
                sHtml = Convert.ToString(objDB.ExecuteScalar(cmd));
                FConvert.LogFile("Email.txt", "BL End;iLayoutId:" + iLayoutId);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Email.txt", ex.Message);
                sHtml = ex.Message;
            }
            finally
            {
                // Closes the command's connection only when one is attached and not already
                // closed.
                if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State != ConnectionState.Closed))
                {
                    cmd.Connection.Close();
                }
            }
            return sHtml;
        }

        //***********************************************
        //GetAuthorizedUserEmailIds
        //***********************************************
        public string[] GetAuthorizedUserEmailIds(UserLevelTypes objLevelType, int iAuthDetailId, int iCurrentLevel, int iOwnerId, Database objDB, int iCompId)
        {
            // Collects the distinct e-mail addresses to notify for an authorization step.
            // objLevelType chooses the owner and/or which level rows of the same authorization to
            // read. Each level row names either a user or a role, and both are resolved to
            // addresses from mSec_Users. None returns null, and so do All and andAbove at level 0.
            DbCommand cmd = null;
            string strQuery = string.Empty;
            string strLevelValue = string.Empty;
            List<string> objMailIds = new List<string>();

            // Example with iCurrentLevel 2: All reads level 1 only and andAbove reads levels 0 and
            // 1. andBelow and andOwnerandBelow read level 0. andOwner adds the owner's address and
            // reads level 1, and Owner returns just the owner.
            switch (objLevelType)
            {
                case UserLevelTypes.None:
                    return null;

                case UserLevelTypes.All:
                    if (iCurrentLevel == 0)
                    {
                        return null;
                    }

                    strLevelValue = string.Format("iLevel = {0}", iCurrentLevel - 1);
                    break;

                case UserLevelTypes.andAbove:
                    if (iCurrentLevel == 0)
                    {
                        return null;
                    }

                    strLevelValue = string.Format("iLevel <= {0}", iCurrentLevel - 1);
                    break;

                case UserLevelTypes.andBelow:
                    strLevelValue = "iLevel = 0";
                    break;

                case UserLevelTypes.Owner:
                    strQuery = string.Format("select isnull(sEmail, '') sEmail from mSec_Users where iUserId = {0}", iOwnerId);
                    cmd = objDB.GetSqlStringCommand(strQuery);

                    // The owner's address comes back through ISNULL, so a user without an e-mail
                    // yields an empty string; iOwnerId must exist in mSec_Users for ExecuteScalar
                    // to return a value.
                    return new string[] { objDB.ExecuteScalar(cmd).ToString() };

                case UserLevelTypes.andOwner:
                    strQuery = string.Format("select isnull(sEmail, '') sEmail from mSec_Users where iUserId = {0}", iOwnerId);
                    cmd = objDB.GetSqlStringCommand(strQuery);

                    objMailIds.Add(objDB.ExecuteScalar(cmd).ToString());

                    // At level 0 there is no previous level to read (iCurrentLevel - 1 would be
                    // -1), so only the owner's address is returned.
                    if (iCurrentLevel == 0)
                    {
                        return objMailIds.ToArray();
                    }

                    strLevelValue = string.Format("iLevel = {0}", iCurrentLevel - 1);
                    break;

                case UserLevelTypes.andOwnerandBelow:
                    strQuery = string.Format("select isnull(sEmail, '') sEmail from mSec_Users where iUserId = {0}", iOwnerId);
                    cmd = objDB.GetSqlStringCommand(strQuery);

                    objMailIds.Add(objDB.ExecuteScalar(cmd).ToString());
                    strLevelValue = "iLevel = 0";
                    break;
            }

            // Both builders start with "(" and collect ids with trailing commas; the final comma
            // is later swapped for ")" to form an SQL list such as "(3,8)".
            StringBuilder objUsers = new StringBuilder("(");
            StringBuilder objRoles = new StringBuilder("(");

            // The subquery finds the authorization that iAuthDetailId belongs to, so every detail
            // row of that authorization at the chosen level or levels is read, not only
            // iAuthDetailId itself.
            strQuery = string.Format(@"select iUserSelectionFlag, iUserOrRoleOrDesignationId from mCore_AuthorizationDetails{0} a 
                                    join mCore_AuthorizationUserSelection{0} b
                                    on a.iAuthorizationDetailId = b.iAuthorizationDetailId
                                    where iAuthorizationId = (select iAuthorizationId from mCore_AuthorizationDetails{0} where iAuthorizationDetailId = {1}) 
                                    and {2}", FConvert.GetSuffix(iCompId), iAuthDetailId, strLevelValue);
            cmd = objDB.GetSqlStringCommand(strQuery);
            IDataReader objReader = objDB.ExecuteReader(cmd);

            while (objReader.Read())
            {
                // iUserSelectionFlag 0 marks a user id; any other value is looked up as a role
                // through mSec_Users_Roles.iERPRole.
                if (Convert.ToInt32(objReader[0]) == 0)
                {
                    objUsers.Append(objReader[1].ToString() + ",");
                }
                else
                {
                    objRoles.Append(objReader[1].ToString() + ",");
                }
            }
            // Only a builder that received ids is closed with ")". A builder still equal to "("
            // means no ids, and its query below is skipped.
            if (objRoles.ToString() != "(")
            {
                // Replace limited to the final character turns "(3,8," into "(3,8)" without
                // touching the inner commas.
                objRoles.Replace(',', ')', objRoles.Length - 1, 1);
            }
            if (objUsers.ToString() != "(")
            {
                objUsers.Replace(',', ')', objUsers.Length - 1, 1);
            }

            if (objReader != null && !objReader.IsClosed)
            {
                objReader.Close();
            }

            if (objRoles.ToString() != "(")
            {
                // Role members are taken from mSec_Users_Roles for the company's current year
                // only, and users with an empty sEmail are skipped.
                strQuery = string.Format(@"select sEmail from mSec_Users a join mSec_Users_Roles b
                                        on a.iUserId = b.iUserId and b.iYearId = {0}
                                        where b.iERPRole in {1} and sEmail <> ''", FConvert.GetYearId(iCompId), objRoles.ToString());
                cmd = objDB.GetSqlStringCommand(strQuery);
                objReader = objDB.ExecuteReader(cmd);
                while (objReader.Read())
                {
                    objMailIds.Add(objReader[0].ToString());
                }
                if (objReader != null && !objReader.IsClosed)
                {
                    objReader.Close();
                }
            }

            if (objUsers.ToString() != "(")
            {
                strQuery = string.Format("select sEmail from mSec_Users where iUserId in {0} and sEmail <> ''", objUsers.ToString());
                cmd = objDB.GetSqlStringCommand(strQuery);
                objReader = objDB.ExecuteReader(cmd);
                while (objReader.Read())
                {
                    objMailIds.Add(objReader[0].ToString());
                }
                if (objReader != null && !objReader.IsClosed)
                {
                    objReader.Close();
                }
            }

            // Distinct removes addresses reached by more than one path, such as a user listed
            // directly and through a role, or an owner who also holds a listed role.
            return (objMailIds.Distinct<string>()).ToArray<string>();
        }

        public void CreateLinkView(int iLinkPathId, int iCompId)
        {
            // Creates or alters two views for one link path and year, vCore_Links<path>_<year> and
            // vCore_AllLinks<path>_<year>. They aggregate base and linked quantities per iRefId
            // into Base, Balance, a filter column, an auto-close value and a status code. The
            // filter column and any extra join are chosen from the path's field ids. The links
            // summed are this path plus, unless bDoNotClubCommonBase is set, every other path that
            // starts from the same voucher type.
            int FinYearId = FConvert.GetYearId(iCompId);

            List<int> lstFieldIds = new List<int>();
            // ",0" makes the view's iFilter a constant 0 when no field qualifies; the leading
            // comma lets the value follow the Balance column directly in the SELECT list.
            String strFields = ",0";

            Database objDB = DatabaseWrapper.GetDatabase(iCompId);
            string strSQLQry = string.Format("SELECT iFieldId from mCore_LinkFields_{0} where iLinkPathId = {1}", FinYearId, iLinkPathId);
            IDataReader rows = objDB.ExecuteReader(CommandType.Text, strSQLQry);
            while (rows.Read())
            {
                lstFieldIds.Add(Convert.ToInt32(rows[0]));
            }
            rows.Close();

            // The preference values with iCategory 0 and iFieldId 0 and 1 are read into iFaTag and
            // iInvTag, which are compared below with the low 24 bits of flagged field ids.
            int iFaTag = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory = {1} and iFieldId = {2}", FinYearId, 0, 0)));
            int iInvTag = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory = {1} and iFieldId = {2}", FinYearId, 0, 1)));
            string strJoin = ""; int iBaseFieldId = 0;
            // The first matching rule wins. Field 4 or 39 gives iBookNo, otherwise 3 or 12 gives
            // iCode. Next, a field with bit 0x20000000 or 0x10000000 set whose low 24 bits equal
            // iFaTag gives iFaTag, then the same test against iInvTag gives iInvTag. Any other
            // flagged field gives iTag<n> plus a join to the tags table, and field 23 gives
            // iProduct. Only the first two rules set iBaseFieldId.
            if (lstFieldIds.Count > 0)
            {
                if (lstFieldIds.Where(p => p == 4 ||
                    p == 39).ToArray().Length > 0)
                {
                    // Takes the first matching id in the order the fields were read, so fields
                    // read as 39 then 4 give 39.
                    iBaseFieldId = lstFieldIds.Where(p => p == 4 ||
                    p == 39).ToArray()[0];
                    strFields = ",iBookNo";
                }
                else if (lstFieldIds.Where(p => p == 3 ||
                    p == 12).ToArray().Length > 0)
                {
                    iBaseFieldId = lstFieldIds.Where(p => p == 3 ||
                    p == 12).ToArray()[0];
                    strFields = ",iCode";
                }
                else if (lstFieldIds.Where(p => ((p & 0X20000000) > 0 || (p & 0X10000000) > 0) && (p & 0XFFFFFF) == iFaTag).ToArray().Length > 0)
                {
                    strFields = ",iFaTag";
                }
                else if (lstFieldIds.Where(p => ((p & 0X20000000) > 0 || (p & 0X10000000) > 0) && (p & 0XFFFFFF) == iInvTag).ToArray().Length > 0)
                {
                    strFields = ",iInvTag";
                }
                else if (lstFieldIds.Where(p => (p & 0X20000000) > 0 || (p & 0X10000000) > 0).ToArray().Length > 0)
                {                    
                    int[] oTags = lstFieldIds.Where(p => (p & 0X20000000) > 0 || (p & 0X10000000) > 0).ToArray();
                    if (oTags.Length > 0)
                    {
                        // n is the low 24 bits of the first flagged field id; e.g. 0x10000005
                        // gives iTag5. The join brings the tCore_Data_Tags_<year> columns into the
                        // view, matched on iBodyId.
                        strFields = string.Format(",iTag{0}", (oTags[0] & 0XFFFFFF));
                        strJoin = string.Format("join tCore_Data_Tags_{0} on tCore_Data_{1}.iBodyId = tCore_Data_Tags_{2}.iBodyId", FinYearId, FinYearId, FinYearId);
                    }
                }
                else if (lstFieldIds.Where(p => p == 23).ToArray().Length > 0)
                {
                    strFields = ",iProduct";
                }
            }
            // When a base field was chosen and its mapped iLinkFieldId for this path is above 500,
            // the filter reverts to the constant 0.
            if (iBaseFieldId > 0 && Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format(@"select iLinkFieldId from mCore_MapLinkFields_{0} with(ReadUncommitted) where iLinkPathId = {1} and iBaseFieldId = {2}", FinYearId, iLinkPathId, iBaseFieldId))) > 500)
            {
                strFields = ",0";
            }
            // The voucher type of the path's starting link node, used below to find other paths
            // that start from the same voucher type.
            int iVoucherType = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select a.iVoucherType from mCore_LinkNodes_{0} a join mCore_LinkPath_{1} b on a.iLinkId = b.iFromLinkId where b.iLinkPathId = {2}", FinYearId, FinYearId, iLinkPathId)));
            bool IsDoNotAddClubbingsToViews = Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, string.Format(@"select bDoNotClubCommonBase from mCore_LinkPath_{0} p  with(ReadUncommitted) where iLinkPathId = {1}", FinYearId, iLinkPathId)));

            string sAdditionalLinkPathIds = iLinkPathId.ToString();
            // Unless bDoNotClubCommonBase is set, every other path whose from-node has the same
            // voucher type is appended, so path 12 with siblings 15 and 18 gives "12,15,18" and
            // the view sums links from all of them.
            if (!IsDoNotAddClubbingsToViews)
            {
                strSQLQry = string.Format(@"select cast(iLinkPathId as varchar) from mCore_LinkPath_{0} a  with(ReadUncommitted)
                            join mCore_LinkNodes_{1} b  with(ReadUncommitted) on a.iFromLinkId = b.iLinkId
                            join mCore_LinkNodes_{2} c  with(ReadUncommitted) on a.iToLinkId = c.iLinkId
                            where b.iVoucherType = {3} and iLinkPathId <> {4}", FinYearId, FinYearId, FinYearId, iVoucherType, iLinkPathId);
                rows = objDB.ExecuteReader(CommandType.Text, strSQLQry);
                while (rows.Read())
                {
                    sAdditionalLinkPathIds += ",";
                    sAdditionalLinkPathIds += Convert.ToString(rows[0]);
                }
                rows.Close();
            }

            // Group-by list for the inner query: just iRefId for the constant filter, otherwise
            // iRefId plus the filter column, e.g. "iRefId,iBookNo".
            string sAlter = (strFields == ",0") ? "iRefId" : string.Format("iRefId{0}", strFields);
            // ALTER is used when sys.objects already holds a view of that name and CREATE
            // otherwise, so the method can be run again for the same path and year.
            string sSqlAlter = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select count(type) from sys.objects where name = 'vCore_Links{0}_{1}' and type = 'V'", iLinkPathId, FinYearId))) > 0 ? "ALTER" : "CREATE";
            // The inner query works per iRefId. Base sums fValue of this path's unsuspended base
            // rows, skipping rows held by QC status when bDonotupdatelinkunlessQCisdone is set.
            // Balance is Base minus linked rows from every listed path: iActions 0 adds fValue and
            // other actions subtract it. Links with iTransactionId 0 on this path are ignored, and
            // an iAutoClose of 0 shows as 9999. The outer query keeps references with a base row
            // on this path and derives iStatus: 2 or 3 when closed, depending on iCDate, otherwise
            // 0 or 1.
            strSQLQry = string.Format(@"{0} view vCore_Links{1}_{2} as 
            select data.iRefId, data.Base, data.Balance, data.iFilter, cast(ISNULL(l.bClosed, 0) as int) bClosed, data.iAutoClose
            ,case when cast(ISNULL(bClosed, 0) as int) = 1 then case when MAX(cast(ISNULL(iCDate, 0) as int)) = 0 then 2 else 3 end else  
            case when sum(case when bUseLinkForLoading = 1 then 0 else case when bBase = 0 then case when ISNULL(bSuspended, 0) = 0 and bSuspendLinkSaved = 0 then case when l.iTransactionId = 0  
            and iLinkId = {3} then 0 else case when iActions = 0 then fValue else -fValue end end else 0 end else 0 end end) = 0 then 0 else 1 end end iStatus
            from
            (
                select iRefId, 
                sum(case when bBase = 1 then case when ISNULL(bSuspended, 0) = 0 and bSuspendBaseSaved = 0 then case when bDonotupdatelinkunlessQCisdone = 1 and ISNULL(iQCStatus, 0) = 1 then 0 else case when iLinkId = {4} then fValue else 0 end end else 0 end else 0 end) Base,
                sum(case when bBase = 1 then case when ISNULL(bSuspended, 0) = 0 and bSuspendBaseSaved = 0 then case when bDonotupdatelinkunlessQCisdone = 1 and ISNULL(iQCStatus, 0) = 1 then 0 else case when iLinkId = {5} then fValue else 0 end end else 0 end else 0 end) -
                sum(case when bUseLinkForLoading = 1 then 0 else case when bBase = 0 then case when ISNULL(bSuspended, 0) = 0 and bSuspendLinkSaved = 0 then case when tCore_Links_{6}.iTransactionId = 0
                and iLinkPathId = {7} then 0 else case when iActions = 0 then fValue else -fValue end end else 0 end else 0 end end) Balance
                {8} iFilter, case when iAutoClose = 0 then 9999 else iAutoClose end iAutoClose
                from tCore_Links_{9}
                join mCore_LinkPath_{10} with(ReadUncommitted) on tCore_Links_{11}.iLinkId = mCore_LinkPath_{12}.iLinkPathId
                join tCore_Data_{13} on tCore_Data_{14}.iTransactionId = tCore_Links_{15}.iTransactionId
                left join tCore_Indta_{16} on tCore_Data_{17}.iBodyId = tCore_Indta_{18}.iBodyId
                join tCore_Header_{19}
                on tCore_Data_{20}.iHeaderId = tCore_Header_{21}.iHeaderId
                {22}
                where iLinkId in ({23}) and bFreeQty = 0 and iAuthStatus < 2 and bSuspendBaseSaved = 0
                group by {24}, case when iAutoClose = 0 then 9999 else iAutoClose end
            ) data join tCore_Links_{25} l on data.iRefId = l.iRefId and iLinkId = {26} and bBase = 1
            join mCore_LinkPath_{27} with(ReadUncommitted) on l.iLinkId = mCore_LinkPath_{28}.iLinkPathId
            join tCore_Data_{29} on l.iRefId = tCore_Data_{30}.iTransactionId
            join tCore_Header_{31} on tCore_Data_{32}.iHeaderId = tCore_Header_{33}.iHeaderId
            group by data.iRefId, data.Base, data.Balance, data.iFilter, ISNULL(l.bClosed, 0), data.iAutoClose", sSqlAlter, iLinkPathId, FinYearId, iLinkPathId, iLinkPathId, iLinkPathId, FinYearId, iLinkPathId, strFields,
                FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId,
                strJoin, sAdditionalLinkPathIds, sAlter, FinYearId, iLinkPathId,
                FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId);
            // The generated SQL is written to Link.txt through FConvert.LogFile before it runs, so
            // a failing statement can be inspected. Execution errors are not caught here and reach
            // the caller.
            FConvert.LogFile("Link.txt", strSQLQry);
            objDB.ExecuteNonQuery(CommandType.Text, strSQLQry);

            //Select ALL View
            sSqlAlter = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select count(type) from sys.objects where name = 'vCore_AllLinks{0}_{1}' and type = 'V'", iLinkPathId, FinYearId))) > 0 ? "ALTER" : "CREATE";
            // vCore_AllLinks repeats the first view, but its inner WHERE drops the iAuthStatus < 2
            // and bSuspendBaseSaved = 0 conditions. The arguments are identical: slots 1, 3, 4, 5,
            // 7 and 26 take the path id, 8 the filter column, 22 the extra join, 23 the path list,
            // 24 the group-by list and all the others the year.
            strSQLQry = string.Format(@"{0} view vCore_AllLinks{1}_{2} as 
            select data.iRefId, data.Base, data.Balance, data.iFilter, cast(ISNULL(l.bClosed, 0) as int) bClosed, data.iAutoClose
            ,case when cast(ISNULL(bClosed, 0) as int) = 1 then case when MAX(cast(ISNULL(iCDate, 0) as int)) = 0 then 2 else 3 end else  
            case when sum(case when bUseLinkForLoading = 1 then 0 else case when bBase = 0 then case when ISNULL(bSuspended, 0) = 0 and bSuspendLinkSaved = 0 then case when l.iTransactionId = 0  
            and iLinkId = {3} then 0 else case when iActions = 0 then fValue else -fValue end end else 0 end else 0 end end) = 0 then 0 else 1 end end iStatus
            from
            (
                select iRefId, 
                sum(case when bBase = 1 then case when ISNULL(bSuspended, 0) = 0 and bSuspendBaseSaved = 0 then case when bDonotupdatelinkunlessQCisdone = 1 and ISNULL(iQCStatus, 0) = 1 then 0 else case when iLinkId = {4} then fValue else 0 end end else 0 end else 0 end) Base,
                sum(case when bBase = 1 then case when ISNULL(bSuspended, 0) = 0 and bSuspendBaseSaved = 0 then case when bDonotupdatelinkunlessQCisdone = 1 and ISNULL(iQCStatus, 0) = 1 then 0 else case when iLinkId = {5} then fValue else 0 end end else 0 end else 0 end) -
                sum(case when bUseLinkForLoading = 1 then 0 else case when bBase = 0 then case when ISNULL(bSuspended, 0) = 0 and bSuspendLinkSaved = 0 then case when tCore_Links_{6}.iTransactionId = 0
                and iLinkPathId = {7} then 0 else case when iActions = 0 then fValue else -fValue end end else 0 end else 0 end end) Balance
                {8} iFilter, case when iAutoClose = 0 then 9999 else iAutoClose end iAutoClose
                from tCore_Links_{9}
                join mCore_LinkPath_{10} with(ReadUncommitted) on tCore_Links_{11}.iLinkId = mCore_LinkPath_{12}.iLinkPathId
                join tCore_Data_{13} on tCore_Data_{14}.iTransactionId = tCore_Links_{15}.iTransactionId
                left join tCore_Indta_{16} on tCore_Data_{17}.iBodyId = tCore_Indta_{18}.iBodyId
                join tCore_Header_{19}
                on tCore_Data_{20}.iHeaderId = tCore_Header_{21}.iHeaderId
                {22}
                where iLinkId in ({23}) and bFreeQty = 0
                group by {24}, case when iAutoClose = 0 then 9999 else iAutoClose end
            ) data join tCore_Links_{25} l on data.iRefId = l.iRefId and iLinkId = {26} and bBase = 1
            join mCore_LinkPath_{27} with(ReadUncommitted) on l.iLinkId = mCore_LinkPath_{28}.iLinkPathId
            join tCore_Data_{29} on l.iRefId = tCore_Data_{30}.iTransactionId
            join tCore_Header_{31} on tCore_Data_{32}.iHeaderId = tCore_Header_{33}.iHeaderId
            group by data.iRefId, data.Base, data.Balance, data.iFilter, ISNULL(l.bClosed, 0), data.iAutoClose", sSqlAlter, iLinkPathId, FinYearId, iLinkPathId, iLinkPathId, iLinkPathId, FinYearId, iLinkPathId, strFields,
                FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId,
                strJoin, sAdditionalLinkPathIds, sAlter, FinYearId, iLinkPathId,
                FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId, FinYearId);
            FConvert.LogFile("Link.txt", strSQLQry);
            objDB.ExecuteNonQuery(CommandType.Text, strSQLQry);
        }

        public byte IsMasterBelongsToGroup(int iMasterId, int iGroupId, MasterTypeId TypeId, int iCompanyId, ref string sError)
        {
            // Returns 1 when iGroupId is an ancestor of iMasterId in the account or product tree,
            // else 0. Any other type returns 0 without a database call, and errors go to sError
            // with 0 returned.
            string strQuery = string.Empty;
            IDataReader objReader = null;
            byte result = 0;
            try
            {
                sError = string.Empty;
                if (TypeId == MasterTypeId.AccountGroup)
                {
                    // The T-SQL loop climbs one iParentId per pass, for at most 8 passes, and
                    // stops on reaching @iParentId or a NULL. Example: 50 → 20 → 5 with group 5
                    // ends after two passes with @iCurrentId 5, giving 1. A lookup that finds no
                    // row leaves @iCurrentId unchanged, so the loop repeats until the pass limit.
                    // A group id of 0 equals the starting @iCurrentId, so the loop is skipped and
                    // the result is 1.
                    strQuery = string.Format(@"DECLARE @iParentId int = {1}
                                            DECLARE @iMasterId int = {0}
                                            DECLARE @iCurrentId int = 0
                                            DECLARE @iRecordCount int = 0
                                            WHILE @iCurrentId <> @iParentId AND @iCurrentId IS NOT NULL AND @iRecordCount < 8
                                            BEGIN
	                                            SELECT @iCurrentId = iParentId FROM mCore_AccountTreeDetails WHERE ISNULL(iMasterId, 0) = @iMasterId 
	                                            SET @iMasterId = @iCurrentId
	                                            SET @iRecordCount = @iRecordCount + 1
                                            END
                                            SELECT CASE WHEN ISNULL(@iCurrentId, 0) = @iParentId THEN 1 ELSE 0 END", iMasterId, iGroupId);
                }
                else if (TypeId == MasterTypeId.ProductGroup)
                {
                    // The same upward walk over mCore_ProductTreeDetails.
                    strQuery = string.Format(@"DECLARE @iParentId int = {1}
                                            DECLARE @iMasterId int = {0}
                                            DECLARE @iCurrentId int = 0
                                            DECLARE @iRecordCount int = 0
                                            WHILE @iCurrentId <> @iParentId AND @iCurrentId IS NOT NULL AND @iRecordCount < 8
                                            BEGIN
	                                            SELECT @iCurrentId = iParentId FROM mCore_ProductTreeDetails WHERE ISNULL(iMasterId, 0) = @iMasterId 
	                                            SET @iMasterId = @iCurrentId
	                                            SET @iRecordCount = @iRecordCount + 1
                                            END
                                            SELECT CASE WHEN ISNULL(@iCurrentId, 0) = @iParentId THEN 1 ELSE 0 END", iMasterId, iGroupId);
                }

                if (!string.IsNullOrEmpty(strQuery))
                {
                    objReader = DatabaseWrapper.GetDatabase(iCompanyId).ExecuteReader(CommandType.Text, strQuery);
                    if (objReader.Read())
                    {
                        result = Convert.ToByte(objReader[0]);
                    }
                    // Closing, disposing and clearing the reader here leaves nothing for the
                    // finally block, which only acts when an exception cut this path short.
                    objReader.Close();
                    objReader.Dispose();
                    objReader = null;
                }
            }
            catch (Exception ex)
            {
                sError = ex.Message;
            }
            finally
            {
                if (objReader != null)
                {
                    if (!objReader.IsClosed)
                    {
                        objReader.Close();
                    }
                    objReader.Dispose();
                    objReader = null;
                }
            }
            return result;
        }

        //*******************************************************
        //Update Logs on Log Master Activities
        //*******************************************************
        public int UpdateLog(SecurityLog objLog, int iCompId, int iAuditId = 0, CalendarType objCalType = CalendarType.Default)
        {
            // Writes one row of tSec_ActionLogs. Create inserts a row with the start date and time
            // and returns its new id. Any other action type updates the row given by iAuditId with
            // the end date, end time and result, and returns iAuditId unchanged. The id from the
            // Create call is the one to pass back when closing the entry.
            string strQry = string.Empty;
            Database objDB = DatabaseWrapper.GetDatabase(iCompId);
            DbCommand cmd;

            if (objLog.ActionType == AuditActionType.Create)
            {
                // The date comes from Date.GetToday for the requested calendar and the time from
                // Time.Now cast to int. Only sStringVal is a parameter; the numeric values are
                // formatted into the text, and SELECT @@IDENTITY returns the id the insert
                // generated.
                strQry = string.Format(@"insert into tSec_ActionLogs 
            (iModuleId, iSreenId, iRecordId, iActionId, iStatDate, iStartTime, iLogId, iSource, iIntVal, iLongVal, sStringVal) 
            values ({0}, {1}, {2}, {3}, {4}, {5}, 
            {6}, {7}, {8}, {9},@sStringVal);SELECT @@IDENTITY", (short)objLog.ModuleId, objLog.ScreenId, objLog.RecordId, (short)objLog.ActionId, new Date().GetToday(objCalType).Value, (int)Time.Now,
                objLog.LogId, (byte)objLog.Source, objLog.IntVal, objLog.LongVal);
                cmd = objDB.GetSqlStringCommand(strQry);
                objDB.AddInParameter(cmd, "@sStringVal", DbType.String);
                objDB.SetParameterValue(cmd, "@sStringVal", objLog.StringVal);
                iAuditId = Convert.ToInt32(objDB.ExecuteScalar(cmd));
            }
            else
            {
                strQry = string.Format(@"Update tSec_ActionLogs set iRecordId={0}, iEndDate ={1}, iEndTime={2},
                                        iIntVal={3}, iLongVal={4}, iResult={5} ", objLog.RecordId, new Date().GetToday(objCalType).Value, (int)Time.Now,
                objLog.IntVal, objLog.LongVal, objLog.Result);
                // sStringVal is only overwritten when StringVal is not null, so a null keeps the
                // text saved at creation; the parameter is added in both cases.
                if (objLog.StringVal != null)
                {
                    strQry += string.Format(", sStringVal=@sStringVal ");
                }
                strQry += string.Format(" where iAuditId={0}", iAuditId);
                cmd = objDB.GetSqlStringCommand(strQry);
                objDB.AddInParameter(cmd, "@sStringVal", DbType.String);
                objDB.SetParameterValue(cmd, "@sStringVal", objLog.StringVal);
                objDB.ExecuteNonQuery(cmd);
            }
            return iAuditId;
        }

        public IdValuePair[] GetActionLog(int iRecordId, MenuTypes oModuleId, LogActions oAction, int iCompanyId)
        {
            // Returns the latest log entry for a module and action as five id/value pairs,
            // filtered by record only when iRecordId is positive. No entry gives an empty array,
            // and an error gives one pair with id -1 holding the message.
            string sQry = null;
            IDataReader objReader = null;
            List<IdValuePair> oLog = null;
            try
            {
                oLog = new List<IdValuePair>();
                sQry = string.Format(@"SELECT TOP 1 iStatDate, iStartTime, iSource, sStringVal, ISNULL(sUserName,sLoginName)[sUserName]
                FROM tSec_ActionLogs 
                JOIN tSec_UserLog ON tSec_UserLog.iSessionId = tSec_ActionLogs.iLogId
                JOIN mSec_Users ON mSec_Users.iUserId = tSec_UserLog.iUserId
                WHERE iModuleId = {0} AND iActionId = {1}", (int)oModuleId, (int)oAction);
                if (iRecordId > 0)
                {
                    sQry += string.Format(" AND iRecordId = {0}", iRecordId);
                }
                // Sorting newest first by date and then time makes TOP 1 the latest entry; the
                // user name falls back to sLoginName when sUserName is NULL.
                sQry += " ORDER BY iStatDate DESC, iStartTime DESC";

                objReader = DatabaseWrapper.GetDatabase(iCompanyId).ExecuteReader(CommandType.Text, sQry);
                if (objReader.Read())
                {
                    // Pairs are keyed 2 for the date, 80 for the start time, 159 for the source,
                    // 23 for the string value and 73 for the user name.
                    oLog.Add(new IdValuePair(2, objReader["iStatDate"]));
                    oLog.Add(new IdValuePair(80, objReader["iStartTime"]));
                    oLog.Add(new IdValuePair(159, objReader["iSource"]));
                    oLog.Add(new IdValuePair(23, objReader["sStringVal"]));
                    oLog.Add(new IdValuePair(73, objReader["sUserName"]));
                }
                objReader.Close();
            }
            catch (Exception ex)
            {
                oLog.Add(new IdValuePair(-1, ex.Message));
            }

            return oLog.ToArray();
        }

        public string GetFileUploadUrl(string sFilePath, string sDatetime, int iCompId)
        {
            DbCommand cmd = null;
            Database objDB = null;
            String sSql = null;
            string strreturn = string.Empty;

            string sWebUrl, sPath, sDestinationPath;

            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompId);

                //Search database for the file store server url and path
                sSql = "Select 'http://' + sServerName +case when len(sVirtualDuirectory) > 0 then + '/' + sVirtualDuirectory else '' end ServerUrl  from tCore_UploadFileServerDetail";
                cmd = objDB.GetSqlStringCommand(sSql);
                sWebUrl = Convert.ToString(objDB.ExecuteScalar(cmd));

                sSql = "Select sServerPath from tCore_UploadFileServerDetail";
                cmd = objDB.GetSqlStringCommand(sSql);
                sPath = Convert.ToString(objDB.ExecuteScalar(cmd));
                if (string.IsNullOrEmpty(sWebUrl))
                {
                    strreturn = "Error: Upload file server name not found";
                }
                else
                {
                    // Keeps the part after the last backslash, so "C:\in\a.pdf" gives "a.pdf";
                    // with no backslash LastIndexOf is -1 and the whole string is kept.
                    string sFile = sFilePath.Substring(sFilePath.LastIndexOf('\\') + 1, (sFilePath.Length - (sFilePath.LastIndexOf('\\') + 1)));
                    DateTime dtDate = DateTime.Now;
                    Random myRnd = new Random();
                    // The folder name is "File" followed by the year, then month, day, hour,
                    // minute and second as two digits, the milliseconds, and a random non-negative
                    // int. Two uploads in the same millisecond therefore differ unless their
                    // random values match.
                    string sDateFolder = string.Format("File{0}{1:00}{2:00}{3:00}{4:00}{5:00}{6:00}", dtDate.Year, dtDate.Month, dtDate.Day, dtDate.Hour, dtDate.Minute, dtDate.Second, dtDate.Millisecond) + myRnd.Next();
                    string sDestinationFolder = sPath + "App_Data\\uploads\\" + sDateFolder;
                    //Create Folder
                    if (!(Directory.Exists(sDestinationFolder)))
                    {
                        Directory.CreateDirectory(sDestinationFolder);
                    }
                    sDestinationPath = Path.Combine(sDestinationFolder, sFile);
                    // When the source file does not exist, the folder is still created but nothing
                    // is copied or recorded, and the method returns an empty string.
                    if (File.Exists(sFilePath))
                    {
                        //Copy the file onto the file store
                        File.Copy(sFilePath, sDestinationPath);

                        Utilities objUtilities = new Utilities();

                        sSql = "INSERT INTO tCore_UploadFileDetails (sFileName,dtCreatedDatetime) VALUES (@sFileName,@dtCreatedDatetime);SELECT @@IDENTITY";

                        cmd = objDB.GetSqlStringCommand(sSql);
                        objDB.AddInParameter(cmd, "@sFileName", DbType.String, sDateFolder + "\\" + sFile);
                        objDB.AddInParameter(cmd, "@dtCreatedDatetime", DbType.String, sDatetime ?? string.Empty);
                        // The new identity is converted with Convert.ToInt32 and then widened to
                        // long.
                        long iFileId = Convert.ToInt32(objDB.ExecuteScalar(cmd));
                        // Example: server address <url>, file id 42 and company 7 give
                        // "<url>/ft/df?u=42|7".
                        strreturn = string.Format("{0}/ft/df?u={1}|{2}", sWebUrl, iFileId, iCompId);
                    }
                }
            }
            catch
            {
                // Any failure, such as copying onto an existing path or a folder that cannot be
                // created, returns this fixed message instead of the exception text.
                strreturn = "File not Found from SaveFileUploadUrl";
                return strreturn;
            }
            return strreturn;
        }


        public string DownloadUploadedFileUrl(long iFileId, int iCompId)
        {
            DbCommand cmd = null;
            Database objDB = null;
            String sSql = null;
            string strreturn = string.Empty;

            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompId);
                sSql = "select sServerPath from tCore_UploadFileServerDetail";
                cmd = objDB.GetSqlStringCommand(sSql);
                string sPath = Convert.ToString(objDB.ExecuteScalar(cmd));

                sSql = string.Format("select sFileName from tCore_UploadFileDetails where iFileId={0}", iFileId);
                cmd = objDB.GetSqlStringCommand(sSql);
                return sPath + @"App_Data\uploads\" + Convert.ToString(objDB.ExecuteScalar(cmd));
            }
            catch
            {
                return "";
            }
        }

        public string SaveUserFavorite(UserVoucherFavorite oData, UserFavoriteType oType, int iCompId)
        {
            // Saves one favourite setting for a user and voucher type: oType picks layout, barcode
            // layout, view, draft mode or SMS template. It updates the existing
            // cCore_VoucherFavorite row or inserts a new one, and returns null on success or an
            // error message.
            string sSql = null, sError = null, sSuffix = null;
            Database objDB = null;
            // Invalid input is reported without a database call: a null object, a user id below 1,
            // or a voucher type of 0 or less.
            if (oData == null || oData.UserId < 1 || oData.VoucherType <= 0)
            {
                sError = "Invalid input data";
            }
            else
            {
                try
                {
                    sSuffix = FConvert.GetSuffix(iCompId);
                    objDB = DatabaseWrapper.GetDatabase(iCompId);
                    sSql = string.Format("SELECT COUNT(1) FROM cCore_VoucherFavorite{0} WITH (READUNCOMMITTED) WHERE iUserId = {1} AND iVoucherType = {2}",
                        sSuffix, oData.UserId, oData.VoucherType);
                    // Existence is checked with a READUNCOMMITTED count, and a separate statement
                    // then updates or inserts.
                    if (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sSql)) > 0)
                    {
                        //update
                        switch (oType)
                        {
                            case UserFavoriteType.Layout:
                                // Updates write a layout, barcode layout or view id only when it
                                // is positive. Otherwise sSql still holds the count query, which
                                // ExecuteNonQuery runs without changing data, so the stored value
                                // is kept; an unlisted oType behaves the same way.
                                if (oData.PrintLayoutId > 0)
                                {
                                    sSql = string.Format(@"UPDATE cCore_VoucherFavorite{0} SET iLayoutId = {1} WHERE iUserId = {2} AND iVoucherType = {3}",
                                        sSuffix, oData.PrintLayoutId, oData.UserId, oData.VoucherType);
                                }
                                break;

                            case UserFavoriteType.BarcodeLayout:
                                if (oData.PrintBarcodeLayoutId > 0)
                                {
                                    sSql = string.Format(@"UPDATE cCore_VoucherFavorite{0} SET iBarcodeLayoutId = {1} WHERE iUserId = {2} AND iVoucherType = {3}",
                                        sSuffix, oData.PrintBarcodeLayoutId, oData.UserId, oData.VoucherType);
                                }
                                break;

                            case UserFavoriteType.View:
                                if (oData.ViewId > 0)
                                {
                                    sSql = string.Format(@"UPDATE cCore_VoucherFavorite{0} SET iViewId = {1} WHERE iUserId = {2} AND iVoucherType = {3}",
                                        sSuffix, oData.ViewId, oData.UserId, oData.VoucherType);
                                }
                                break;

                            case UserFavoriteType.IsDraftMode:
                                // Draft mode and SMS template are written whatever their value;
                                // the bool is stored as 1 or 0.
                                sSql = string.Format(@"UPDATE cCore_VoucherFavorite{0} SET bPrintDraftMode = {1} WHERE iUserId = {2} AND iVoucherType = {3}",
                                    sSuffix, (oData.IsPrintDraftMode ? 1 : 0), oData.UserId, oData.VoucherType);
                                break;
                            case UserFavoriteType.SmsTemplate:
                                sSql = string.Format(@"UPDATE cCore_VoucherFavorite{0} SET iSmsTemplate = {1} WHERE iUserId = {2} AND iVoucherType = {3}",
                                    sSuffix, oData.SmsTemplateId, oData.UserId, oData.VoucherType);
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        //insert
                        switch (oType)
                        {
                            case UserFavoriteType.Layout:
                                // Inserts write only the chosen column and leave the others at
                                // their table defaults; unlike updates, they write the id even
                                // when it is 0.
                                sSql = string.Format(@"INSERT INTO cCore_VoucherFavorite{0}(iUserId, iVoucherType, iLayoutId) VALUES({1}, {2}, {3})",
                                    sSuffix, oData.UserId, oData.VoucherType, oData.PrintLayoutId);
                                break;

                            case UserFavoriteType.BarcodeLayout:
                                sSql = string.Format(@"INSERT INTO cCore_VoucherFavorite{0}(iUserId, iVoucherType, iBarcodeLayoutId) VALUES({1}, {2}, {3})",
                                    sSuffix, oData.UserId, oData.VoucherType, oData.PrintBarcodeLayoutId);
                                break;

                            case UserFavoriteType.View:
                                sSql = string.Format(@"INSERT INTO cCore_VoucherFavorite{0}(iUserId, iVoucherType, iViewId) VALUES({1}, {2}, {3})",
                                    sSuffix, oData.UserId, oData.VoucherType, oData.ViewId);
                                break;

                            case UserFavoriteType.IsDraftMode:
                                sSql = string.Format(@"INSERT INTO cCore_VoucherFavorite{0}(iUserId, iVoucherType, bPrintDraftMode) VALUES({1}, {2}, {3})",
                                    sSuffix, oData.UserId, oData.VoucherType, (oData.IsPrintDraftMode ? 1 : 0));
                                break;

                            case UserFavoriteType.SmsTemplate:
                                sSql = string.Format(@"INSERT INTO cCore_VoucherFavorite{0}(iUserId, iVoucherType, iSmsTemplate) VALUES({1}, {2}, {3})",
                                    sSuffix, oData.UserId, oData.VoucherType, oData.SmsTemplateId);
                                break;

                            default:
                                break;
                        }
                    }
                    if (!string.IsNullOrEmpty(sSql))
                    {
                        objDB.ExecuteNonQuery(CommandType.Text, sSql);
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged with its stack trace to UserFavoriteType.log, and the
                    // message is returned to the caller.
                    FConvert.LogFile("UserFavoriteType.log", string.Format("Exception in SaveUserFavorite : {0}, Detail : {1}", ex.Message, ex.StackTrace));
                    sError = ex.Message;
                }
            }
            return sError;
        }

        public string UpdateUserFavorite(UserVoucherFavorite oData, int iCompId)
        {
            // Writes all five favourite settings at once, exactly as given, updating the existing
            // row or inserting one. Unlike SaveUserFavorite, ids of 0 overwrite stored values.
            // Returns null on success or an error message.
            string sSql = null, sError = null, sSuffix = null;
            Database objDB = null;
            if (oData == null || oData.UserId < 1 || oData.VoucherType <= 0)
            {
                sError = "Invalid input data";
            }
            else
            {
                try
                {
                    sSuffix = FConvert.GetSuffix(iCompId);
                    objDB = DatabaseWrapper.GetDatabase(iCompId);
                    sSql = string.Format("SELECT COUNT(1) FROM cCore_VoucherFavorite{0} WITH (READUNCOMMITTED) WHERE iUserId = {1} AND iVoucherType = {2}",
                        sSuffix, oData.UserId, oData.VoucherType);
                    if (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sSql)) > 0)
                    {
                        //update
                        sSql = string.Format(@"UPDATE cCore_VoucherFavorite{0} 
SET iLayoutId = {1}, iViewId = {2}, iBarcodeLayoutId = {3}, bPrintDraftMode = {4}, iSmsTemplate = {5} 
                            WHERE iUserId = {6} AND iVoucherType = {7}",
                            sSuffix, oData.PrintLayoutId, oData.ViewId, oData.PrintBarcodeLayoutId, (oData.IsPrintDraftMode ? 1 : 0), oData.SmsTemplateId, oData.UserId, oData.VoucherType);
                    }
                    else
                    {
                        //insert
                        sSql = string.Format(@"INSERT INTO cCore_VoucherFavorite{0}(iUserId, iVoucherType, iLayoutId, iViewId, iBarcodeLayoutId, bPrintDraftMode, iSmsTemplate) 
                            VALUES({1}, {2}, {3}, {4}, {5}, {6}, {7})",
                            sSuffix, oData.UserId, oData.VoucherType, oData.PrintLayoutId, oData.ViewId, oData.PrintBarcodeLayoutId, (oData.IsPrintDraftMode ? 1 : 0), oData.SmsTemplateId);
                    }
                    if (!string.IsNullOrEmpty(sSql))
                    {
                        objDB.ExecuteNonQuery(CommandType.Text, sSql);
                    }
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("UserFavoriteType.log", string.Format("Exception in UpdateUserFavorite : {0}, Detail : {1}", ex.Message, ex.StackTrace));
                    sError = ex.Message;
                }
            }
            return sError;
        }

        public UserVoucherFavorite LoadUserFavorite(int iUserId, int iVoucherType, int iCompId)
        {
            // Returns an object carrying the requested user and voucher type. Its settings stay at
            // their defaults when no row exists or either id is not positive, and an exception is
            // signalled by setting UserId to -1.
            string sSql = null, sSuffix = null;
            UserVoucherFavorite oData = null;
            IDataReader oReader = null;
            oData = new UserVoucherFavorite();
            oData.UserId = iUserId;
            oData.VoucherType = iVoucherType;

            try
            {
                if (iUserId > 0 && iVoucherType > 0)
                {
                    sSuffix = FConvert.GetSuffix(iCompId);
                    Database objDB = DatabaseWrapper.GetDatabase(iCompId);
                    // ISNULL maps unset columns to 0, so the Convert calls below do not receive
                    // DBNull.
                    sSql = string.Format(@"SELECT ISNULL(iViewId,0)[iViewId], ISNULL(iLayoutId,0)[iLayoutId], 
                        ISNULL(iBarcodeLayoutId,0)[iBarcodeLayoutId], ISNULL(bPrintDraftMode,0)[bPrintDraftMode], ISNULL(iSmsTemplate,0)[iSmsTemplate]
                        FROM cCore_VoucherFavorite{0} WHERE iUserId = {1} AND iVoucherType = {2} ",
                        sSuffix, iUserId, iVoucherType);

                    oReader = objDB.ExecuteReader(CommandType.Text, sSql);
                    if (oReader.Read())
                    {
                        oData.ViewId = Convert.ToInt32(oReader["iViewId"]);
                        oData.PrintLayoutId = Convert.ToInt32(oReader["iLayoutId"]);
                        oData.PrintBarcodeLayoutId = Convert.ToInt32(oReader["iBarcodeLayoutId"]);
                        oData.IsPrintDraftMode = Convert.ToBoolean(oReader["bPrintDraftMode"]);
                        oData.SmsTemplateId = Convert.ToInt32(oReader["iSmsTemplate"]);
                    }
                    oReader.Close();
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("UserFavoriteType.log", string.Format("Exception in LoadUserFavorite : {0}, Detail : {1}", ex.Message, ex.StackTrace));
                oData.UserId = -1; //Exception
            }
            return oData;
        }

        public string getLastAccessSession(int iMenuId, int iUserId, CalendarType objCalType, int iCompanyId)
        {
            // Describes the previous session for a menu, a user or both as text: an optional user
            // name, the open date and time, and on a new line the machine name, with the domain in
            // brackets when present. No matching session gives an empty string, and an error gives
            // "!" followed by the message.
            string sQry = null, sResult = null;
            IDataReader objReader = null;
            Date oClockIn = new Date(objCalType);

            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                // Inner TOP 2 keeps the two newest rows. RANK, partitioned by iMenuId, gives the
                // older one rank 2 when both share a menu, and the outer query keeps only that
                // row. Rows with equal date and time share a rank, and two rows from different
                // menus both rank 1, so either case yields no result.
                sQry = @"SELECT TOP 2 ISNULL(sUserName,sLoginName)[sUserName], iOpenDate, iOpenTime, sMachineName, a.sDomainName, RANK() OVER(PARTITION BY iMenuId ORDER BY iOpenDate DESC, iOpenTime DESC)[rank]
                FROM tSec_UserLog a JOIN tSec_UserLogDetails b ON a.iSessionId = b.iSessionId
                JOIN mSec_Users c ON c.iUserId = a.iUserId";
                if (iMenuId > 0)
                {
                    sQry += string.Format(" WHERE iMenuId = {0}", iMenuId);
                }
                // User ids above 1 add a user filter, joined with AND or starting the WHERE
                // depending on whether the menu filter was added.
                if (iUserId > 1)
                {
                    sQry += string.Format(" {0} a.iUserId = {1}", (iMenuId > 0 ? "AND" : "WHERE"), iUserId);
                }
                sQry += " ORDER BY iOpenDate DESC, iOpenTime DESC";
                sQry = string.Format("SELECT * FROM({0})a WHERE rank = 2", sQry);
                sResult = string.Empty;
                objReader = objDB.ExecuteReader(CommandType.Text, sQry);
                if (objReader.Read())
                {
                    oClockIn.Value = Convert.ToInt32(objReader["iOpenDate"]);
                    // The user name is prepended only for a menu query without a user filter
                    // (iUserId 1 or less); the date is formatted through the Date created for
                    // objCalType and the time through FConvert.IntToStringTime.
                    if (iMenuId > 0 && iUserId <= 1)
                    {
                        sResult += string.Format("{0} ", objReader["sUserName"]);
                    }
                    sResult += string.Format("{0} {1}", oClockIn, FConvert.IntToStringTime(Convert.ToInt32(objReader["iOpenTime"])));
                    sResult += string.Format("\n{0}", objReader["sMachineName"]);
                    if (!string.IsNullOrEmpty(Convert.ToString(objReader["sDomainName"])))
                    {
                        sResult += string.Format("[{0}]", objReader["sDomainName"]);
                    }
                }
                objReader.Close();
            }
            catch (Exception ex)
            {
                sResult = string.Format("!{0}", ex.Message);
            }
            return sResult;
        }

        public string DeleteUserFavorite(int iUserId, int iCompId)
        {
            // Removes every favourite row of the user across all voucher types; a user id of 0 or
            // less does nothing. Returns null on success or the error message.
            string sSql = null, sSuffix = null, sError = null;
            try
            {
                if (iUserId > 0)
                {
                    sSuffix = FConvert.GetSuffix(iCompId);
                    Database objDB = DatabaseWrapper.GetDatabase(iCompId);
                    sSql = string.Format("DELETE FROM cCore_VoucherFavorite{0} WHERE iUserId = {1} ", sSuffix, iUserId);
                    objDB.ExecuteNonQuery(CommandType.Text, sSql);
                }
            }
            catch (Exception ex)
            {
                sError = ex.Message;
            }
            return sError;
        }

        public int[] GetCompanyIdList(ref string sError, bool bPronghornEnabledOnly = false)
        {
            // Lists company ids by scanning the server's database names, and with
            // bPronghornEnabledOnly keeps only companies whose preference at iCategory 37,
            // iFieldId 0 is positive. A failed scan returns an empty array. Per-company errors are
            // appended to sError, separated by "::", and that company is left out.
            string sQry = string.Empty;
            int iIndex = 0;
            List<int> oCompanyId = null;
            List<int> oRetval = null;

            try
            {
                sError = string.Empty;
                oCompanyId = new List<int>();
                Database objDB = DatabaseWrapper.GetDatabase(-1);
                // The LIKE pattern matches names made of the six-character prefix followed by
                // exactly three characters, since each underscore matches one character.
                // SUBSTRING(name, 7, 3) extracts those three characters as the company code for
                // FConvert.CompanyIdFromCode. The one name excluded by the lowercase comparison is
                // skipped.
                sQry = @"SELECT SUBSTRING(name, 7, 3) FROM sys.sysdatabases where name like 'Focus8___' and lower(name) <> 'focus8erp'";
                // The using block disposes the reader even when CompanyIdFromCode throws partway
                // through the list.
                using (IDataReader reader = objDB.ExecuteReader(CommandType.Text, sQry))
                {
                    while (reader.Read())
                    {
                        oCompanyId.Add(FConvert.CompanyIdFromCode(reader[0].ToString()));
                    }
                }
            }
            catch (Exception exc)
            {
                sError = exc.Message;
                return new int[0];
            }
            if (!bPronghornEnabledOnly)
            {
                return oCompanyId.ToArray();
            }
            oRetval = new List<int>();
            for (iIndex = 0; iIndex < oCompanyId.Count; iIndex++)
            {
                try
                {
                    Database objDB = DatabaseWrapper.GetDatabase(oCompanyId[iIndex]);
                    // The preference is read from cCore_PreferenceVal_0 in each company's own
                    // database, and a positive iValue keeps the company.
                    sQry = string.Format("SELECT iValue FROM cCore_PreferenceVal_0 WHERE iCategory = {0} AND iFieldId = {1}", 37, 0);
                    if (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sQry)) > 0)
                    {
                        oRetval.Add(oCompanyId[iIndex]);
                    }
                }
                catch (Exception exc)
                {
                    if (!string.IsNullOrEmpty(sError))
                    {
                        sError = sError + "::";
                    }
                    sError = sError + exc.Message;
                }
            }
            return oRetval.ToArray();
        }
    }
}
