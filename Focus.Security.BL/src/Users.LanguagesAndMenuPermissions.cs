/*
 * Reads the language list and per-user menu permissions from a company database and answers
 * whether a login holds a given action on a voucher type. LoadMenus turns the ordered rows of one
 * SQL query into DetailedMenuPermission objects, one per menu, each carrying its action ids. It
 * then prunes empty groups, reshapes the result for the light version and stores it in the shared
 * lstUserMenus cache, keyed by user, language, company and light flag. ClearMenuCache drops every
 * cached entry of one company. UseHasVoucherRight chains through GetUsersForMenuAction and
 * GetRolesForMenuAction: voucher type to menu id, menu and action to roles, roles to the users
 * holding them in the current year.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Security.DataStructs;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Pos.DataAccessLayer;
using Focus.Common.BL;
using Focus.DataLayer;

namespace Focus.Security.BL
{
    public partial class Users : IUsers
    {
        /// <summary>
        /// Loads LanguageSupported Table
        /// </summary>
        /// <returns>Array of IdName Pair(Language Id and Language)</returns>
        public IdNamePair[] GetLanguages(int iCompanyId)
        {
            // Collects one pair per row; bDefault is selected but never read.
            List<IdNamePair> lg = new List<IdNamePair>();
            // Assigns the shared db field, so the database is picked per call from the company id.
            db = DatabaseWrapper.GetDatabase(iCompanyId);

            string sSql = String.Format("select iLanguageId,sDescription,bDefault from cCore_LanguageSupported");
            DbCommand cmdSearch = db.GetSqlStringCommand(sSql);

            try
            {
                // Columns are read by position: 0 is the language id and 1 is its description.
                IDataReader dr = db.ExecuteReader(cmdSearch);
                while (dr.Read())
                {
                    IdNamePair Idnamepair = new IdNamePair();
                    Idnamepair.ID = Convert.ToInt32(dr[0]);
                    Idnamepair.Name = dr[1].ToString();

                    // add Language to list
                    lg.Add(Idnamepair);
                }
                // The reader is closed only on the success path.
                dr.Close();
                return lg.ToArray();
            }
            catch (Exception ex)
            {
                // Clear array of IdName Pair(Language ID and Language)
                lg.Clear();
                // On any exception the result is a one-element array with ID -1 and the exception
                // message as Name, so callers detect failure by that id instead of by catching.
                IdNamePair lname = new IdNamePair();
                lname.ID = -1;
                lname.Name = ex.Message;
                lg.Add(lname);
                return lg.ToArray();
            }
            finally
            {
                if (cmdSearch.Connection.State != ConnectionState.Closed)
                    cmdSearch.Connection.Close();
            }
        }

        /// <summary>
        /// Resolves a role to one user who holds it in the current year and returns that user's
        /// menus, as loaded and cached for that user id. "top 1" has no ORDER BY, so which user is
        /// picked is not defined. If no user holds the role, ExecuteScalar yields null,
        /// Convert.ToInt32(null) gives 0, and menus are loaded for user 0.
        /// </summary>
        public DetailedMenuPermission[] LoadMenusByRole(int iRoleId, int iLaguageId, int iCompanyId)
        {
            var objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            // The role id and year id are integers formatted straight into the SQL text.
            var query = $"select top 1 iUserId from mSec_Users_Roles where iERPRole = {iRoleId} and iYearId = {FConvert.GetYearId(iCompanyId)}";
            var userId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, query));
            return LoadMenus(userId, iLaguageId, iCompanyId, false);
        }

        public void ClearMenuCache(int iCompId)
        {
            // After RemoveAt, the next element shifts into slot X, so X-- makes the loop re-check
            // that slot. With entries A(comp 1), B(comp 1), C(comp 2) and iCompId 1, A is removed
            // at 0, X goes back to -1 and then 0, so B is still checked and removed.
            for (Int32 X = 0; X < lstUserMenus.Count; X++)
            {
                if (lstUserMenus[X].CompId == iCompId)
                {
                    lstUserMenus.RemoveAt(X);
                    X--;
                }
            }
        }

        /// <summary>
        /// Loads Menus for user from Database
        /// </summary>
        /// <param name="iUserId">User id</param>
        /// <param name="iLaguageId">Language Id</param>
        /// <param name="iCompanyId">Company id</param>
        /// <param name="bLightVersion">is light version</param>
        /// <param name="bFromAPI">is from api</param>
        /// <returns></returns>
        public DetailedMenuPermission[] LoadMenus(int iUserId, int iLaguageId, int iCompanyId, bool bLightVersion = false, bool bFromAPI = false)
        {
            // The cache key is user, language, company and light flag; bFromAPI is not part of the
            // key.
            var Menus = lstUserMenus.Where(p => p.UserId == iUserId && p.LanguageId == iLaguageId && p.CompId == iCompanyId && p.LiteVersion == bLightVersion).ToArray();

            // API calls skip this cache read and, further down, the cache write, so they always
            // query the database.
            if (!bFromAPI)
            {
                if (Menus.Length > 0)
                    return Menus[0].Menus;
            }

            List<DetailedMenuPermission> dms = new List<DetailedMenuPermission>();

            db = DatabaseWrapper.GetDatabase(iCompanyId);
            string sSql;

            DbCommand cmdSearch = null;
            bool bLoadFailed = false;

            // User 1 gets every menu with the actions its menu type grants, minus the exceptions
            // table. Menu-specific rights are then added. SQL Server evaluates EXCEPT and UNION
            // left to right, so the specific rights added last are not removed by the exceptions.
            if (iUserId == 1)
                sSql = @"select  a.iMenuId, c.iActionId, a.sMenuName, b.sCaption, " + DataLayer.FDataLayer.SQL_ISNULL("a.sShortcutKey", "''") + @"sShortcutKey, a.iMenuIndex, a.iType, a.iTypeId, a.bGroup, " + DataLayer.FDataLayer.SQL_ISNULL("a.iMenuGroupId", "-1") + @"iMenuGroupId,isnull(a.bAddSeperator,0) bAddSeperator, ISNULL(a.bAddIcon, 0) bAddIcon, ISNULL(a.bAddDesc, 0) bAddDesc, isnull(iAccessibility, 0) iAccessibility, ISNULL(sURL, '') sURL from mCore_Menu a join cCore_MenuLanguages b on a.iMenuId = b.iMenuId join mSec_MenuTypeRights c on a.iType = c.iMenuType where iLanguageId = " + iLaguageId.ToString() + @"
                    except
                    select  a.iMenuId, c.iActionId, a.sMenuName, b.sCaption, ISNULL(a.sShortcutKey, '') sShortcutKey, a.iMenuIndex, a.iType, a.iTypeId, a.bGroup, ISNULL(a.iMenuGroupId, -1) iMenuGroupId, 
                    isnull(a.bAddSeperator,0) bAddSeperator, ISNULL(a.bAddIcon, 0) bAddIcon, ISNULL(a.bAddDesc, 0) bAddDesc, isnull(iAccessibility, 0) iAccessibility, ISNULL(sURL, '') sURL from mCore_Menu a  join cCore_MenuLanguages b on a.iMenuId = b.iMenuId join mSec_MenuExceptions c on a.iMenuId = c.iMenuId where iLanguageId = " + iLaguageId.ToString() + @"
                    union
                    select a.iMenuId, c.iActionId, a.sMenuName, b.sCaption, " + DataLayer.FDataLayer.SQL_ISNULL("a.sShortcutKey", "''") + @"sShortcutKey, a.iMenuIndex, a.iType, a.iTypeId, a.bGroup, " + DataLayer.FDataLayer.SQL_ISNULL("a.iMenuGroupId", "-1") + @"iMenuGroupId,isnull(a.bAddSeperator,0) bAddSeperator, ISNULL(a.bAddIcon, 0) bAddIcon, ISNULL(a.bAddDesc, 0) bAddDesc, isnull(iAccessibility, 0) iAccessibility, ISNULL(sURL, '') sURL from mCore_Menu a join cCore_MenuLanguages b on a.iMenuId = b.iMenuId  join mSec_MenuSpecificRights c on a.iMenuId = c.iMenuId where iLanguageId = " + iLaguageId.ToString();
            else
                sSql = String.Format(@"Select mCore_Menu.iMenuId,RightsTable.iActionId, mCore_Menu.sMenuName,
                    cCore_MenuLanguages.sCaption, " + DataLayer.FDataLayer.SQL_ISNULL("mCore_Menu.sShortcutKey", "''") + @"sShortcutKey, mCore_Menu.iMenuIndex,
                    mCore_Menu.iType,mCore_Menu.iTypeId,mCore_Menu.bGroup, " + DataLayer.FDataLayer.SQL_ISNULL("mCore_Menu.iMenuGroupId", "-1") + @"iMenuGroupId ,isnull(bAddSeperator,0) bAddSeperator, ISNULL(bAddIcon, 0) bAddIcon, ISNULL(bAddDesc, 0) bAddDesc, isnull(iAccessibility, 0) iAccessibility, ISNULL(sURL, '') sURL
                    from
                    ( 
                        select iMenuId, iActionId from mSec_ProfileDetails where iProfileId in 
                        (
                            select iProfileId from mSec_RolesProfiles a 
                            join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iUserId = {0} and r.iYearId = {1}
                        )
                        union 
                        select iMenuId, iActionId from mSec_RolesExtraRights a 
                        join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iUserId = {0} and r.iYearId = {1} and bAdd = 1 
                        except 
                        select iMenuId, iActionId from mSec_RolesExtraRights a 
                        join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iUserId = {0} and r.iYearId = {1} and bAdd = 0
                        union 
                        select iMenuId, 1 from mCore_Menu where bGroup = 1
                    ) as RightsTable
                    inner join mCore_Menu on mCore_Menu.iMenuId = RightsTable.iMenuId
                    join cCore_MenuLanguages on cCore_MenuLanguages.iMenuId = mCore_Menu.iMenuId
                    where iLanguageId = {2}", iUserId, FConvert.GetYearId(iCompanyId), iLaguageId);

            // The light version wraps the whole query and drops rows whose iAccessibility is 2;
            // the ORDER BY is appended afterwards so it applies to the outer query.
            if (bLightVersion)
                sSql = string.Format("SELECT * FROM ({0}) m where iAccessibility <> 2", sSql);

            // Rows of one menu share its group and index, so this order puts them next to each
            // other. The loop below depends on that, because it starts a new menu only when
            // iMenuId changes between consecutive rows.
            sSql += " order by iMenuGroupId,iMenuIndex, iMenuId";

            cmdSearch = db.GetSqlStringCommand(sSql);

            try
            {
                IDataReader dr = db.ExecuteReader(cmdSearch);

                DetailedMenuPermission dmCurMenu = null;
                List<int> lstActions = null;

                // iMenuIdPrevious starts at 0, so the first row always starts a menu. iTempCount
                // is 0 there, so the finalize step is skipped for that row.
                int iMenuIdPrevious = 0, iMenuIdCurrent = 0, iTempCount = 0;


                while (dr.Read())
                {
                    iMenuIdCurrent = Convert.ToInt32(dr["iMenuId"]);
                    if (iMenuIdCurrent != iMenuIdPrevious)
                    {
                        // Finalizes the previous menu before starting a new one. For users other
                        // than 1, a menu whose action list contains 282 is removed entirely;
                        // otherwise its collected actions become its ActionId array.
                        if (iMenuIdCurrent != iMenuIdPrevious && iTempCount != 0)
                        {
                            if (iUserId != 1)
                            {
                                //exceptions
                                if (lstActions.Contains(282))
                                    dms.Remove(dmCurMenu);
                                else
                                    dmCurMenu.ActionId = lstActions.ToArray();
                            }
                            else
                            {
                                dmCurMenu.ActionId = lstActions.ToArray();
                            }
                        }

                        // Each menu gets a fresh action list.
                        lstActions = new List<int>();

                        dmCurMenu = new DetailedMenuPermission();
                        dmCurMenu.MenuId = Convert.ToInt32(dr["iMenuId"]);
                        dmCurMenu.MenuName = Convert.ToString(dr["sMenuName"]);
                        dmCurMenu.MenuText = Convert.ToString(dr["sCaption"]);
                        dmCurMenu.MenuType = Convert.ToInt32(dr["iType"]);
                        dmCurMenu.TypeId = Convert.ToInt32(dr["iTypeId"]);
                        dmCurMenu.ShortcutKey = Convert.ToString(dr["sShortcutKey"]);
                        dmCurMenu.AddSeperator = Convert.ToBoolean(dr["bAddSeperator"]);
                        dmCurMenu.MenuIndex = Convert.ToInt32(dr["iMenuIndex"]);
                        dmCurMenu.IsGroup = Convert.ToBoolean(dr["bGroup"]);
                        dmCurMenu.MenuGroupId = Convert.ToInt32(dr["iMenuGroupId"]);
                        dmCurMenu.AddIcon = Convert.ToBoolean(dr["bAddIcon"]);
                        dmCurMenu.AddDesc = Convert.ToBoolean(dr["bAddDesc"]);
                        dmCurMenu.Accessibility = Convert.ToByte(dr["iAccessibility"]);
                        dmCurMenu.URL = Convert.ToString(dr["sURL"]);
                        
                        // The first row's action is always kept, even in the light version. The
                        // light-version filters below apply only to the second and later rows of a
                        // menu.
                        var iSubAction = Convert.ToInt32(dr["iActionId"]);

                        lstActions.Add(iSubAction);

                        dms.Add(dmCurMenu);
                    }
                    else
                    {
                        // Further rows of the same menu only contribute their action id. In the
                        // light version, some ids are dropped depending on the menu id, or else on
                        // the menu type taken from the menu's first row.
                        if (!bLightVersion)
                        {
                            var iSubAction = Convert.ToInt32(dr["iActionId"]);
                            lstActions.Add(iSubAction);
                        }
                        else
                        {
                            var iSubAction = Convert.ToInt32(dr["iActionId"]);
                            // Menu 17 keeps only actions below 214; for example 200 is kept, while
                            // 214 and 300 are dropped.
                            if (iMenuIdCurrent == 17)
                            {
                                if (iSubAction < 214)
                                    lstActions.Add(iSubAction);
                            }
                            else if (iMenuIdCurrent == 72)
                            {
                                if (iSubAction != 78)
                                    lstActions.Add(iSubAction);
                            }
                            else if (iMenuIdCurrent == 76 || iMenuIdCurrent == 80)
                            {
                                if (iSubAction != 13 && iSubAction != 78 && iSubAction != 7)
                                    lstActions.Add(iSubAction);
                            }
                            else if (dmCurMenu.MenuType == 0)
                            {
                                // Type 0 menus that match none of the menu ids above drop any
                                // action in this set and keep every other one.
                                if (!new[] { 13, 29, 40, 42, 43, 44, 48, 50, 51, 52, 53, 54, 55, 56, 64, 65, 66, 67, 250, 284, 285, 76, 78, 204, 300 }.Contains(iSubAction))
                                    lstActions.Add(iSubAction);
                            }
                            else if (dmCurMenu.MenuType == 1)
                            {
                                if (!new[] { 13, 206, 43, 76, 204 }.Contains(iSubAction))
                                    lstActions.Add(iSubAction);
                            }
                            else if (dmCurMenu.MenuType == 5)
                            {
                                if (!new[] { 25, 26, 27, 209, 210, 211 }.Contains(iSubAction))
                                    lstActions.Add(iSubAction);
                            }
                            else
                                lstActions.Add(iSubAction);
                        }
                    }

                    iTempCount++;
                    // Recorded after the row is processed, so the next row compares against this
                    // menu.
                    iMenuIdPrevious = Convert.ToInt32(dr["iMenuId"]);
                }

                // The last menu gets no following row to trigger finalizing, so it is finalized
                // here by the same rule. If the query returned no rows, lstActions and dmCurMenu
                // are still null, so this step throws and the catch below produces the error
                // result.
                if (iUserId != 1)
                {
                    //exceptions
                    if (lstActions.Contains(282))
                        dms.Remove(dmCurMenu);
                    else
                        dmCurMenu.ActionId = lstActions.ToArray();
                }
                else
                {
                    dmCurMenu.ActionId = lstActions.ToArray();
                }

                dr.Close();
            }
            catch (Exception ex)
            {
                // On failure the result is a single entry with MenuId -1 and the error text as its
                // name, mirroring GetLanguages; callers must check for that id. This error result
                // is not cached below.
                dms.Clear();
                DetailedMenuPermission dmPermission = new DetailedMenuPermission();
                dmPermission.MenuId = -1;
                dmPermission.MenuName = ex.Message;
                dms.Add(dmPermission);
                bLoadFailed = true;
            }
            finally
            {
                if (cmdSearch.Connection.State != ConnectionState.Closed)
                    cmdSearch.Connection.Close();
            }

            // Groups are gathered once before pruning; a group with no remaining child is removed
            // from the list.
            var arrGroups = dms.Where(p => p.IsGroup).ToArray();

            // A group counts as non-empty if any remaining entry, group or not, has a MenuGroupId
            // equal to its MenuId; removal is by reference. After a failed load, dms holds only
            // the -1 entry, which is not a group, so nothing is removed.
            for (int i = arrGroups.Length - 1; i >= 0; i--)
            {
                if (dms.Where(p => p.MenuGroupId == arrGroups[i].MenuId).ToArray().Length == 0)
                    dms.Remove(arrGroups[i]);
            }

            // The same pass runs twice over the same group snapshot, so a group left without
            // members by removing its empty subgroups in the first pass is removed here.
            for (int i = arrGroups.Length - 1; i >= 0; i--)
            {
                if (dms.Where(p => p.MenuGroupId == arrGroups[i].MenuId).ToArray().Length == 0)
                    dms.Remove(arrGroups[i]);
            }

            // The light version moves menus 6, 1000, 60 and 135, when present, to the top level
            // (MenuGroupId -1) with indices 1 to 4. Each lookup re-queries the list by id.
            if (bLightVersion)
            {
                if (dms.Where(s => s.MenuId == 6).SingleOrDefault() != null)
                {
                    dms.Where(s => s.MenuId == 6).SingleOrDefault().MenuIndex = 1;
                    dms.Where(s => s.MenuId == 6).SingleOrDefault().MenuGroupId = -1;
                }

                if (dms.Where(s => s.MenuId == 1000).SingleOrDefault() != null)
                {
                    dms.Where(s => s.MenuId == 1000).SingleOrDefault().MenuIndex = 2;
                    dms.Where(s => s.MenuId == 1000).SingleOrDefault().MenuGroupId = -1;
                }

                if (dms.Where(s => s.MenuId == 60).SingleOrDefault() != null)
                {
                    dms.Where(s => s.MenuId == 60).SingleOrDefault().MenuIndex = 3;
                    dms.Where(s => s.MenuId == 60).SingleOrDefault().MenuGroupId = -1;
                }

                if (dms.Where(s => s.MenuId == 135).SingleOrDefault() != null)
                {
                    dms.Where(s => s.MenuId == 135).SingleOrDefault().MenuIndex = 4;
                    dms.Where(s => s.MenuId == 135).SingleOrDefault().MenuGroupId = -1;
                }

                // Re-sorts by the same key the SQL used, so the moved menus fall into place among
                // the top-level entries.
                dms = ((from p in dms
                       orderby p.MenuGroupId, p.MenuIndex, p.MenuId
                       select p) as IEnumerable<DetailedMenuPermission>).ToList();
            }

            //Cache menus
            if (!bFromAPI && !bLoadFailed)
            {
                // ToArray copies the list but not the DetailedMenuPermission objects, so the
                // cached array and the returned array share the same menu objects.
                UserMenus objUserMenus = new UserMenus();
                objUserMenus.UserId = iUserId;
                objUserMenus.LanguageId = iLaguageId;
                objUserMenus.CompId = iCompanyId;
                objUserMenus.LiteVersion = bLightVersion;
                objUserMenus.Menus = dms.ToArray();
                lstUserMenus.Add(objUserMenus);
            }

            return dms.ToArray();
        }

        public bool UseHasVoucherRight(int iVoucherType, int iLoginId, int iActionId, int iCompanyId, Database objDB = null)
        {
            // Login 1 is always granted, matching how LoadMenus gives user 1 all menus.
            if (iLoginId == 1)
                return true;

            if (objDB == null)
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            
            // A voucher type maps to the menu with iType 1 and that iTypeId. If there is none,
            // ExecuteScalar yields null, which converts to menu id 0.
            var query = $"select iMenuId from mCore_Menu where iType = 1 and iTypeId = {iVoucherType}";

            var iMenuId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, query));

            var Users = GetUsersForMenuAction(iMenuId, iActionId, iCompanyId, objDB);

            // Null means no role grants the action, so the login is denied.
            if (Users == null)
                return false;

            if (Users.Where(p => p == iLoginId).ToArray().Length > 0)
                return true;

            return false;
        }

        public int[] GetUsersForMenuAction(int iMenuId, int iActionId, int iCompId, Database objDB = null)
        {
            if (objDB == null)
                objDB = DatabaseWrapper.GetDatabase(iCompId);

            // Roles are found first; the users are then read from the role assignments of the
            // current year.
            var Roles = GetRolesForMenuAction(iMenuId, iActionId, iCompId, objDB);

            // Returning early also keeps an empty list out of the IN clause below.
            if (Roles == null || Roles.Length == 0)
                return null;

            // A user holding several qualifying roles appears once per role, so the returned array
            // can hold duplicates.
            var strRoles = FConvert.ArrayToCommaSeparated(Roles);
            List<int> lstUsers = new List<int>();

            var query = $"select iUserId from mSec_Users_Roles where iYearId = {FConvert.GetYearId(iCompId)} and iERPRole in ({strRoles})";

            var dr = objDB.ExecuteReader(CommandType.Text, query);
            while (dr.Read())
            {
                lstUsers.Add(Convert.ToInt32(dr[0]));
            }
            dr.Close();

            return lstUsers.ToArray();
        }

        private int[] GetRolesForMenuAction(int iMenuId, int iActionId, int iCompId, Database objDB)
        {
            if (objDB == null)
                objDB = DatabaseWrapper.GetDatabase(iCompId);
            
            // The script numbers every role in mSec_RoleHeader from 0 via the identity column and
            // visits them one by one. For each role it builds that role's rights set, with the
            // same union/except order as LoadMenus, and counts the rows matching the menu and
            // action. Roles with a count above 0 are returned. Here group menus are added with
            // action 0, not 1. A role with no mSec_Users_Roles row for the year gets no profile or
            // extra rights, so it can match only a group menu with action 0.
            var query = $@"DECLARE @Roles TABLE 
                                            ( 
                                                 iId INT identity(0,1), 
                                                 iRoleId int
                                            )
                                            DECLARE @RolesAvl TABLE 
                                            ( 
                                                 iRoleId int
                                            )

                                            insert into @Roles select iRoleId from mSec_RoleHeader
                                            declare @iRoleId int
                                            declare @i int
                                            set @i = 0
                                            declare @iTemp int
                                            declare @iCount int
                                            select @iCount = count(*) from @Roles

                                            while @i < @iCount
                                            begin

                                                select @iRoleId = iRoleId from @Roles where iId = @i

                                                select @iTemp = count(iMenuId) from
                                                (
                                                select iMenuId, iActionId from mSec_ProfileDetails where iProfileId in 
                                                (
	                                                select iProfileId from mSec_RolesProfiles a 
	                                                join mSec_Users_Roles r on r.iERPRole = a.iRoleId 
	                                                where r.iERPRole = @iRoleId and r.iYearId = {FConvert.GetYearId(iCompId)}
                                                )
                                                union 
                                                select iMenuId, iActionId from mSec_RolesExtraRights a 
                                                join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iERPRole = @iRoleId and r.iYearId = {FConvert.GetYearId(iCompId)} and bAdd = 1 
                                                except 
                                                select iMenuId, iActionId from mSec_RolesExtraRights a 
                                                join mSec_Users_Roles r on r.iERPRole = a.iRoleId where r.iERPRole = @iRoleId and r.iYearId = {FConvert.GetYearId(iCompId)} and bAdd = 0
                                                union 
                                                select iMenuId, 0 from mCore_Menu where bGroup = 1
                                                )aa where iMenuId = {iMenuId} and iActionId = {iActionId}

                                                if @iTemp > 0
	                                                insert into @RolesAvl values(@iRoleId)
                                            	
                                                set @i += 1
                                            end

                                            select * from @RolesAvl";

            // Each row holds one role id from @RolesAvl.
            var dr = objDB.ExecuteReader(CommandType.Text, query);
            List<int> lstRoles = new List<int>();
            while (dr.Read())
            {
                lstRoles.Add(Convert.ToInt32(dr[0]));
            }
            dr.Close();

            return lstRoles.ToArray();
        }

    }
}
