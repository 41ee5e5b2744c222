/*
 * Reads and writes one company's profiles, roles, role rights and menu data, and each call opens
 * the company database through DatabaseWrapper.GetDatabase. Lists go through GetProfiles and
 * LoadRoles, which take a complete select and then run further queries per row to attach menu
 * actions, or profiles and the policy name; ReadMenuPermissions groups rows that are ordered by
 * menu. SaveProfile and SaveRole write the header and then replace all its detail rows in one
 * transaction. Export loads rows by id, while import matches roles, profiles and password policies
 * by name in the target company, saving the policies before the roles. Deletes first count
 * references and refuse while any exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Security.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Security.BL
{
    /// <summary>
    /// Profiles and roles of a company. A profile (mSec_ProfileHeader) is a set of menu actions
    /// (mSec_ProfileDetails: iMenuId, iActionId); a role (mSec_RoleHeader) holds profiles
    /// (mSec_RolesProfiles), a password policy, master restrictions (mSec_RolesMasters) and rights
    /// beyond its profiles (mSec_RolesExtraRights); a user gets a role through mSec_Users_Roles.
    /// </summary>
    public class Roles : IRoles
    {
        /// <summary>
        /// LoadRoles and GetProfiles read these columns by name, so any select passed to them must
        /// include them.
        /// </summary>
        private const string ROLE_COLUMNS = "iRoleId,sRoleName,iPwdPolicyId,iLocationId";
        private const string PROFILE_COLUMNS = "iProfileId,sProfileName,iLocationId";

        #region Profiles

        /// <summary>
        /// Deletes nothing and returns AssignedToRole while any role holds the profile. Errors are
        /// logged to FRoles.Log and returned as DatabaseError.
        /// </summary>
        public DeleteProfileStatus DeleteProfile(int iProfileId, int iCompanyId)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                if (Count(db, "select count(*) from mSec_RolesProfiles where iProfileId = @iId", iProfileId) > 0)
                    return DeleteProfileStatus.AssignedToRole;
                // Details go before their header, in one batch sent without a transaction.
                Execute(db, "delete from mSec_ProfileDetails where iProfileId = @iId; delete from mSec_ProfileHeader where iProfileId = @iId", iProfileId);
                return DeleteProfileStatus.Deleted;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("FRoles.Log", ex.Message);
                return DeleteProfileStatus.DatabaseError;
            }
        }

        public IdNamePair[] GetProfileIdNames(int iCompanyId)
        {
            return GetIdNames("select iProfileId, sProfileName from mSec_ProfileHeader order by sProfileName", iCompanyId);
        }

        /// <summary>
        /// This returns the same list as GetProfileIdNames: ids and names ordered by name.
        /// </summary>
        public IdNamePair[] GetProfileNames(int iCompanyId)
        {
            return GetProfileIdNames(iCompanyId);
        }

        /// <summary>
        /// Every profile with its menu actions.
        /// </summary>
        public Profile[] LoadProfiles(int iCompanyId)
        {
            return GetProfiles("select " + PROFILE_COLUMNS + " from mSec_ProfileHeader order by sProfileName", iCompanyId);
        }

        public Profile[] ExportProfilesData(int[] arrProfileId, int iCompanyId)
        {
            // Null or empty input returns an empty array without a query, since "in ()" would not
            // be valid SQL.
            if (arrProfileId == null || arrProfileId.Length == 0)
                return new Profile[0];
            // The ids are joined into the statement text. With no order by, rows come back in
            // whatever order the database gives.
            return GetProfiles(string.Format("select " + PROFILE_COLUMNS + " from mSec_ProfileHeader where iProfileId in ({0})",
                FConvert.ArrayToCommaSeparated(arrProfileId)), iCompanyId);
        }

        /// <summary>
        /// The profiles strSql selects (iProfileId, sProfileName, iLocationId first), each with its
        /// menus and actions (the action's name from mSec_Actions).
        /// </summary>
        public Profile[] GetProfiles(string strSql, int iCompanyId)
        {
            // All headers are read and their reader closed before any detail query, so only one
            // reader is open at a time. Each profile then costs one more query, so 5 profiles take
            // 6 queries.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<Profile> lstProfiles = new List<Profile>();
            using (IDataReader dr = db.ExecuteReader(db.GetSqlStringCommand(strSql)))
            {
                while (dr.Read())
                {
                    lstProfiles.Add(new Profile
                    {
                        ProfileId = Convert.ToInt32(dr["iProfileId"]),
                        ProfileName = Convert.ToString(dr["sProfileName"]),
                        LocationId = dr["iLocationId"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iLocationId"])
                    });
                }
            }
            foreach (Profile objProfile in lstProfiles)
            {
                // The left join keeps a detail whose action is missing from mSec_Actions, giving
                // it an empty name. Ordering by menu is required, because ReadMenuPermissions
                // starts a new menu each time iMenuId changes.
                DbCommand cmd = db.GetSqlStringCommand(@"select d.iMenuId, d.iActionId, isnull(a.sAction, '') sAction from mSec_ProfileDetails d
                                                        left join mSec_Actions a on a.iActionId = d.iActionId
                                                        where d.iProfileId = @iId order by d.iMenuId, d.iActionId");
                db.AddInParameter(cmd, "@iId", DbType.Int32, objProfile.ProfileId);
                objProfile.MenuPermission = ReadMenuPermissions(db, cmd);
            }
            return lstProfiles.ToArray();
        }

        /// <summary>
        /// Saves the profile and its menu actions; empty when saved, else the error. Profile id 0
        /// adds a profile.
        /// </summary>
        public string SaveProfile(Profile objProfileData, int iCompanyId)
        {
            // The connection and transaction are this method's own, so the header and its details
            // are saved together or not at all, and finally always closes the connection. A
            // failure while opening them happens before the try and reaches the caller as an
            // exception.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection conn = db.CreateConnection();
            conn.Open();
            DbTransaction tran = conn.BeginTransaction();
            try
            {
                int iDate = new Date().GetToday(CalendarType.Gregorian).Value;
                int iTime = (int)Time.Now;
                DbCommand cmd;
                // The update ends with select @iId and the insert with select @@IDENTITY, so one
                // ExecuteScalar gives the profile id either way. An update leaves iLocationId as
                // it is stored.
                if (objProfileData.ProfileId > 0)
                {
                    cmd = db.GetSqlStringCommand(@"update mSec_ProfileHeader set sProfileName = @sName, iModifiedBy = @iUser, iModifiedDate = @iDate, iModifiedTime = @iTime
                                                    where iProfileId = @iId; select @iId");
                    db.AddInParameter(cmd, "@iId", DbType.Int32, objProfileData.ProfileId);
                }
                else
                {
                    cmd = db.GetSqlStringCommand(@"insert into mSec_ProfileHeader(sProfileName, iLocationId, iCreatedBy, iCreatedDate, iCreatedTime)
                                                    values(@sName, @iLocationId, @iUser, @iDate, @iTime); select @@IDENTITY");
                    db.AddInParameter(cmd, "@iLocationId", DbType.Int32, objProfileData.LocationId);
                }
                db.AddInParameter(cmd, "@sName", DbType.String, objProfileData.ProfileName);
                db.AddInParameter(cmd, "@iUser", DbType.Int32, objProfileData.CreatedBy);
                db.AddInParameter(cmd, "@iDate", DbType.Int32, iDate);
                db.AddInParameter(cmd, "@iTime", DbType.Int32, iTime);
                // The id is written back into objProfileData, so after an insert the caller's
                // object holds the new id, and it keeps that id even if the transaction later
                // rolls back.
                objProfileData.ProfileId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));

                // Details are replaced as a whole: every row for the profile is deleted, then each
                // menu and action pair is inserted. For example, two menus with 3 and 1 actions
                // give 4 rows; a null MenuPermission or ActionData leaves the profile with no
                // rows.
                Execute(db, tran, "delete from mSec_ProfileDetails where iProfileId = @iId", objProfileData.ProfileId);
                foreach (MenuPermission objMenu in objProfileData.MenuPermission ?? new MenuPermission[0])
                {
                    foreach (IdNamePair objAction in objMenu.ActionData ?? new IdNamePair[0])
                    {
                        // Each insert runs on tran so it joins the open transaction instead of
                        // running outside it.
                        cmd = db.GetSqlStringCommand("insert into mSec_ProfileDetails(iProfileId, iMenuId, iActionId) values(@iId, @iMenuId, @iActionId)");
                        db.AddInParameter(cmd, "@iId", DbType.Int32, objProfileData.ProfileId);
                        db.AddInParameter(cmd, "@iMenuId", DbType.Int32, objMenu.MenuId);
                        db.AddInParameter(cmd, "@iActionId", DbType.Int32, objAction.ID);
                        db.ExecuteNonQuery(cmd, tran);
                    }
                }
                tran.Commit();
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Rollback undoes both the header and the details. The message is returned and not
                // logged.
                tran.Rollback();
                return ex.Message;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Whether a profile of this name is stored; iProfileId comes back as its id, 0 when there
        /// is none.
        /// </summary>
        public bool CheckProfileName(string strProfileName, ref int iProfileId, int iCompanyId)
        {
            // IdOfName does the exact-name lookup and returns 0 when there is no match.
            iProfileId = IdOfName("select iProfileId from mSec_ProfileHeader where sProfileName = @sName", strProfileName, iCompanyId);
            return iProfileId > 0;
        }

        /// <summary>
        /// Saves the profiles under their names: a stored name is updated, a new one added. True
        /// when every profile was saved.
        /// </summary>
        public bool ImportProfilesData(Profile[] arrProfile, int iCompanayId)
        {
            // Each profile is saved in its own transaction, so a failure leaves the profiles
            // before it saved. The result only tells whether any profile failed, not which one.
            bool bAllSaved = true;
            foreach (Profile objProfile in arrProfile ?? new Profile[0])
            {
                int iProfileId = 0;
                // The incoming ProfileId is replaced by the local id of the same name, or by 0 so
                // that SaveProfile inserts. Menu and action ids are saved exactly as they arrive.
                CheckProfileName(objProfile.ProfileName, ref iProfileId, iCompanayId);
                objProfile.ProfileId = iProfileId;
                if (SaveProfile(objProfile, iCompanayId).Length > 0)
                    bAllSaved = false;
            }
            return bAllSaved;
        }

        #endregion

        #region Roles

        public IdNamePair[] GetRoleIdNames(int iCompanyId)
        {
            return GetIdNames("select iRoleId, sRoleName from mSec_RoleHeader order by sRoleName", iCompanyId);
        }

        /// <summary>
        /// The roles that users have as their CRM role (mSec_Users_Roles.iCRMRole).
        /// </summary>
        public IdNamePair[] GetCRMRoles(int iCompanyId)
        {
            // Distinct is needed because several users can share one CRM role, which would
            // otherwise repeat it.
            return GetIdNames(@"select distinct r.iRoleId, r.sRoleName from mSec_RoleHeader r
                                join mSec_Users_Roles u on u.iCRMRole = r.iRoleId order by r.sRoleName", iCompanyId);
        }

        public Role[] GetRoles(int iCompanyId)
        {
            return LoadRoles("select " + ROLE_COLUMNS + " from mSec_RoleHeader order by sRoleName", iCompanyId);
        }

        /// <summary>
        /// Returns null when no role has the id.
        /// </summary>
        public Role LoadRole(int iRoleId, int iCompanyId)
        {
            Role[] arrRoles = ExportRoles(new int[] { iRoleId }, iCompanyId);
            return arrRoles.Length > 0 ? arrRoles[0] : null;
        }

        public Role[] ExportRoles(int[] arrRoleId, int iCompanyId)
        {
            if (arrRoleId == null || arrRoleId.Length == 0)
                return new Role[0];
            return LoadRoles(string.Format("select " + ROLE_COLUMNS + " from mSec_RoleHeader where iRoleId in ({0})",
                FConvert.ArrayToCommaSeparated(arrRoleId)), iCompanyId);
        }

        /// <summary>
        /// The roles with the password policies they have, to be imported elsewhere by name.
        /// </summary>
        public ExportRoles ExportRolesData(int[] arrRoleId, int iCompanyId)
        {
            // All of the company's policies are loaded, and only those whose id some exported role
            // uses are kept; a role with PwdPolicyId 0 matches none.
            Role[] arrRoles = ExportRoles(arrRoleId, iCompanyId);
            PasswordPolicyData[] arrPolicies = new PasswordPolicy().LoadPasswordPolicy(iCompanyId);
            return new ExportRoles
            {
                Roles = arrRoles,
                PasswordPolicies = arrPolicies.Where(p => arrRoles.Any(r => r.PwdPolicyId == p.PolicyID)).ToArray()
            };
        }

        /// <summary>
        /// Imports exported roles with their password policies; true when all were saved.
        /// </summary>
        public bool ImportRolesData(ExportRoles objExportRoles, int iCompanyId)
        {
            bool bAllSaved = true;
            PasswordPolicy objPolicy = new PasswordPolicy();
            // Policies are saved before roles so that ImportRoles can find them by name.
            // SavePasswordPolicy updates the policy with the same name or adds a new one.
            foreach (PasswordPolicyData objPolicyData in objExportRoles.PasswordPolicies ?? new PasswordPolicyData[0])
            {
                if (objPolicy.SavePasswordPolicy(objPolicyData, iCompanyId) == -1)
                    bAllSaved = false;
            }
            // The roles are imported even when a policy failed. The result is true only if no role
            // failed and no policy returned -1.
            return ImportRoles(objExportRoles.Roles ?? new Role[0], iCompanyId).Length == 0 && bAllSaved;
        }

        /// <summary>
        /// Saves roles coming from another company: the role, its profiles and its password policy
        /// are found by name here (profiles not found here are dropped). Returns the ids (as
        /// exported) of the roles that could not be saved.
        /// </summary>
        public int[] ImportRoles(Role[] arrRoles, int iCompanyId)
        {
            List<int> lstFailed = new List<int>();
            foreach (Role objRole in arrRoles)
            {
                // The exported id is kept for the failure list before RoleId is overwritten with
                // the local id of the same name, or with 0 so that SaveRole inserts.
                int iExportedId = objRole.RoleId;
                int iId = 0;
                CheckRoleName(objRole.RoleName, ref iId, iCompanyId);
                objRole.RoleId = iId;
                // With an empty policy name, PwdPolicyId keeps the value it came with; with a name
                // that is not stored here, it becomes 0.
                if (!string.IsNullOrEmpty(objRole.PasswordPolicyName))
                    objRole.PwdPolicyId = IdOfName("select iPwdPolicyId from mSec_PasswordPolicy where sPwdPolicy = @sName", objRole.PasswordPolicyName, iCompanyId);
                List<IdNamePair> lstProfiles = new List<IdNamePair>();
                foreach (IdNamePair objProfile in objRole.Profiles ?? new IdNamePair[0])
                {
                    // Profiles are matched by name only. For example, exported profiles "A" and
                    // "B" with only "B" stored here leave the role holding "B" under its local id.
                    int iProfileId = IdOfName("select iProfileId from mSec_ProfileHeader where sProfileName = @sName", objProfile.Name, iCompanyId);
                    if (iProfileId > 0)
                        lstProfiles.Add(new IdNamePair(iProfileId, objProfile.Name));
                }
                objRole.Profiles = lstProfiles.ToArray();
                // The role's own LocationId is passed as the location, which is used only when the
                // role is inserted.
                if (!SaveRole(objRole, iCompanyId, objRole.LocationId))
                    lstFailed.Add(iExportedId);
            }
            return lstFailed.ToArray();
        }

        /// <summary>
        /// The roles strSql selects (iRoleId, sRoleName, iPwdPolicyId, iLocationId first), each
        /// with its profiles (id and name) and its password policy's name.
        /// </summary>
        public Role[] LoadRoles(string strSql, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<Role> lstRoles = new List<Role>();
            // Headers are read first, then each role costs two queries, one for its profiles and
            // one for its policy name, so 3 roles take 7 queries.
            using (IDataReader dr = db.ExecuteReader(db.GetSqlStringCommand(strSql)))
            {
                while (dr.Read())
                {
                    lstRoles.Add(new Role
                    {
                        RoleId = Convert.ToInt32(dr["iRoleId"]),
                        RoleName = Convert.ToString(dr["sRoleName"]),
                        PwdPolicyId = dr["iPwdPolicyId"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iPwdPolicyId"]),
                        LocationId = dr["iLocationId"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iLocationId"])
                    });
                }
            }
            foreach (Role objRole in lstRoles)
            {
                // With no order by, the order of the profiles follows the database.
                DbCommand cmd = db.GetSqlStringCommand(@"select p.iProfileId, p.sProfileName from mSec_RolesProfiles rp
                                                        join mSec_ProfileHeader p on p.iProfileId = rp.iProfileId where rp.iRoleId = @iId");
                db.AddInParameter(cmd, "@iId", DbType.Int32, objRole.RoleId);
                List<IdNamePair> lstProfiles = new List<IdNamePair>();
                using (IDataReader dr = db.ExecuteReader(cmd))
                {
                    while (dr.Read())
                        lstProfiles.Add(new IdNamePair(Convert.ToInt32(dr[0]), Convert.ToString(dr[1])));
                }
                objRole.Profiles = lstProfiles.ToArray();

                // This also runs for PwdPolicyId 0; finding no row gives a null
                // PasswordPolicyName, which ImportRoles treats as having no policy.
                cmd = db.GetSqlStringCommand("select sPwdPolicy from mSec_PasswordPolicy where iPwdPolicyId = @iId");
                db.AddInParameter(cmd, "@iId", DbType.Int32, objRole.PwdPolicyId);
                object objName = db.ExecuteScalar(cmd);
                objRole.PasswordPolicyName = objName == null || objName == DBNull.Value ? null : Convert.ToString(objName);
            }
            return lstRoles.ToArray();
        }

        /// <summary>
        /// Saves the role header and its profiles. Role id 0 adds a role (at iLocationId).
        /// </summary>
        public bool SaveRole(Role objRoleData, int iCompanyId, int iLocationId)
        {
            // The transaction covers the header and the profile links, as in SaveProfile. Errors
            // inside the try are logged to FRoles.Log and give false.
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbConnection conn = db.CreateConnection();
            conn.Open();
            DbTransaction tran = conn.BeginTransaction();
            try
            {
                DbCommand cmd;
                // The update leaves iLocationId unchanged, so the iLocationId argument only
                // matters for an insert.
                if (objRoleData.RoleId > 0)
                {
                    cmd = db.GetSqlStringCommand(@"update mSec_RoleHeader set sRoleName = @sName, iPwdPolicyId = @iPolicy, iModifiedBy = @iUser,
                                                    iModifiedDate = @iDate, iModifiedTime = @iTime where iRoleId = @iId; select @iId");
                    db.AddInParameter(cmd, "@iId", DbType.Int32, objRoleData.RoleId);
                }
                else
                {
                    cmd = db.GetSqlStringCommand(@"insert into mSec_RoleHeader(sRoleName, iPwdPolicyId, iLocationId, iCreatedBy, iCreatedDate, iCreatedTime)
                                                    values(@sName, @iPolicy, @iLocationId, @iUser, @iDate, @iTime); select @@IDENTITY");
                    db.AddInParameter(cmd, "@iLocationId", DbType.Int32, iLocationId);
                }
                db.AddInParameter(cmd, "@sName", DbType.String, objRoleData.RoleName);
                db.AddInParameter(cmd, "@iPolicy", DbType.Int32, objRoleData.PwdPolicyId);
                db.AddInParameter(cmd, "@iUser", DbType.Int32, objRoleData.CreatedBy);
                db.AddInParameter(cmd, "@iDate", DbType.Int32, new Date().GetToday(CalendarType.Gregorian).Value);
                db.AddInParameter(cmd, "@iTime", DbType.Int32, (int)Time.Now);
                // Either statement ends by selecting the id, so RoleId holds the stored or new id,
                // and it keeps that id even if the transaction later rolls back.
                objRoleData.RoleId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));

                // The profile links are replaced as a whole, and null Profiles clears them. Master
                // restrictions and extra rights are not touched by this save.
                Execute(db, tran, "delete from mSec_RolesProfiles where iRoleId = @iId", objRoleData.RoleId);
                foreach (IdNamePair objProfile in objRoleData.Profiles ?? new IdNamePair[0])
                {
                    cmd = db.GetSqlStringCommand("insert into mSec_RolesProfiles(iRoleId, iProfileId) values(@iId, @iProfileId)");
                    db.AddInParameter(cmd, "@iId", DbType.Int32, objRoleData.RoleId);
                    db.AddInParameter(cmd, "@iProfileId", DbType.Int32, objProfile.ID);
                    db.ExecuteNonQuery(cmd, tran);
                }
                tran.Commit();
                return true;
            }
            catch (Exception ex)
            {
                tran.Rollback();
                FConvert.LogFile("FRoles.Log", ex.Message);
                return false;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Whether a role of this name is stored; iRoleId comes back as its id, 0 when there is
        /// none.
        /// </summary>
        public bool CheckRoleName(string strRoleName, ref int iRoleId, int iCompanyId)
        {
            iRoleId = IdOfName("select iRoleId from mSec_RoleHeader where sRoleName = @sName", strRoleName, iCompanyId);
            return iRoleId > 0;
        }

        public DeleteRoleStatus DeleteRoleDetails(int iRoleId, int iCompanyId)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // A role counts as in use when any user has it as their ERP role or their CRM
                // role.
                if (Count(db, "select count(*) from mSec_Users_Roles where iERPRole = @iId or iCRMRole = @iId", iRoleId) > 0)
                    return DeleteRoleStatus.AssignedToUser;
                // Child rows (profiles, master restrictions, extra rights) go before the header,
                // in one batch sent without a transaction.
                Execute(db, @"delete from mSec_RolesProfiles where iRoleId = @iId; delete from mSec_RolesMasters where iRoleId = @iId;
                              delete from mSec_RolesExtraRights where iRoleId = @iId; delete from mSec_RoleHeader where iRoleId = @iId", iRoleId);
                return DeleteRoleStatus.Deleted;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("FRoles.Log", ex.Message);
                return DeleteRoleStatus.DatabaseError;
            }
        }

        public RoleInfo[] GetRoleNames(int iCompanyId)
        {
            // Wraps GetRoleIdNames, so the roles stay ordered by name.
            return GetRoleIdNames(iCompanyId).Select(p => new RoleInfo { RoleId = p.ID, RoleName = p.Name }).ToArray();
        }

        /// <summary>
        /// The rights the role has beyond its profiles and those it is denied.
        /// </summary>
        public TransactionRights LoadTransactionRights(int iRoleId, int iCompId)
        {
            // Rows with bAdd = 1 are rights added beyond the role's profiles and rows with bAdd =
            // 0 are rights denied. Both go through ReadMenuPermissions, so each list is grouped by
            // menu, and a role with no rows gets two empty arrays.
            Database db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            TransactionRights objRights = new TransactionRights { RoleId = iRoleId };
            DbCommand cmd = db.GetSqlStringCommand(@"select e.iMenuId, e.iActionId, isnull(a.sAction, '') sAction from mSec_RolesExtraRights e
                                                    left join mSec_Actions a on a.iActionId = e.iActionId
                                                    where e.iRoleId = @iId and e.bAdd = 1 order by e.iMenuId, e.iActionId");
            db.AddInParameter(cmd, "@iId", DbType.Int32, iRoleId);
            objRights.Add = ReadMenuPermissions(db, cmd);
            cmd = db.GetSqlStringCommand(@"select e.iMenuId, e.iActionId, isnull(a.sAction, '') sAction from mSec_RolesExtraRights e
                                          left join mSec_Actions a on a.iActionId = e.iActionId
                                          where e.iRoleId = @iId and e.bAdd = 0 order by e.iMenuId, e.iActionId");
            db.AddInParameter(cmd, "@iId", DbType.Int32, iRoleId);
            objRights.Remove = ReadMenuPermissions(db, cmd);
            return objRights;
        }

        /// <summary>
        /// Sets the modules (bit 1 financial, bit 2 inventory; the login reads them as
        /// iModulePermission) of the roles that hold the profile.
        /// </summary>
        public bool UpdateRoleModulePermission(int iProfileId, bool bFinancial, bool bInventory, int iCompId)
        {
            try
            {
                // If no role holds the profile, no row changes and true is still returned.
                Database db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                DbCommand cmd = db.GetSqlStringCommand(@"update mSec_RoleHeader set iModulePermission = @iPermission
                                                        where iRoleId in (select iRoleId from mSec_RolesProfiles where iProfileId = @iId)");
                // Financial only gives 1, inventory only 2, both 3 and neither 0. The value
                // replaces iModulePermission and is not OR-ed into it, for every role holding the
                // profile.
                db.AddInParameter(cmd, "@iPermission", DbType.Int32, (bFinancial ? 1 : 0) | (bInventory ? 2 : 0));
                db.AddInParameter(cmd, "@iId", DbType.Int32, iProfileId);
                db.ExecuteNonQuery(cmd);
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("FRoles.Log", ex.Message);
                return false;
            }
        }

        #endregion

        #region Menus and masters

        /// <summary>
        /// The authorization items a menu can have.
        /// </summary>
        public MenuItems[] LoadMenuItemDetails(int iCompanyId)
        {
            // Returns every value of the MenuItems enum; neither the company id nor the database
            // is used.
            return (MenuItems[])Enum.GetValues(typeof(MenuItems));
        }

        /// <summary>
        /// The master types a role can be restricted on (cCore_MasterDef).
        /// </summary>
        public IdNamePair[] GetMasters(int iCompanyId)
        {
            return GetIdNames("select iMasterTypeId, sMasterName from cCore_MasterDef order by iMasterTypeId", iCompanyId);
        }

        public MasterTrees[] GetMasterTrees(int iCompanyId)
        {
            // The master types come back in iMasterTypeId order, as GetMasters returns them.
            return GetMasters(iCompanyId).Select(p => new MasterTrees { MasterTypeId = p.ID, MasterName = p.Name }).ToArray();
        }

        /// <summary>
        /// Every menu with the actions its menu type offers.
        /// </summary>
        public MenuValues[] GetMenuValues(int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // The left join gives one row per action of the menu's type, or a single row with a
            // null action when the type has none. Ordering by menu lets the loop start a new
            // MenuValues each time iMenuId changes.
            DbCommand cmd = db.GetSqlStringCommand(@"select m.iMenuId, m.sMenuName, r.iActionId from mCore_Menu m
                                                    left join mSec_MenuTypeRights r on r.iMenuType = m.iType order by m.iMenuId, r.iActionId");
            List<MenuValues> lstMenus = new List<MenuValues>();
            List<int> lstActions = new List<int>();
            MenuValues objMenu = null;
            using (IDataReader dr = db.ExecuteReader(cmd))
            {
                while (dr.Read())
                {
                    int iMenuId = Convert.ToInt32(dr["iMenuId"]);
                    // For example, rows (1,10), (1,11), (2,null) give menu 1 the actions [10,11]
                    // and menu 2 an empty array.
                    if (objMenu == null || objMenu.MenuId != iMenuId)
                    {
                        if (objMenu != null)
                            objMenu.Actions = lstActions.ToArray();
                        objMenu = new MenuValues { MenuId = iMenuId, MenuName = Convert.ToString(dr["sMenuName"]) };
                        lstMenus.Add(objMenu);
                        lstActions = new List<int>();
                    }
                    if (dr["iActionId"] != DBNull.Value)
                        lstActions.Add(Convert.ToInt32(dr["iActionId"]));
                }
            }
            // The last menu gets its actions here, because no later row closes it inside the loop.
            if (objMenu != null)
                objMenu.Actions = lstActions.ToArray();
            return lstMenus.ToArray();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The first two columns are read by position as id and name. A DBNull id makes
        /// Convert.ToInt32 throw, while a DBNull name becomes an empty string.
        /// </summary>
        private static IdNamePair[] GetIdNames(string strSql, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            List<IdNamePair> lstIdNames = new List<IdNamePair>();
            using (IDataReader dr = db.ExecuteReader(db.GetSqlStringCommand(strSql)))
            {
                while (dr.Read())
                    lstIdNames.Add(new IdNamePair(Convert.ToInt32(dr[0]), Convert.ToString(dr[1])));
            }
            return lstIdNames.ToArray();
        }

        private static int IdOfName(string strSql, string strName, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand cmd = db.GetSqlStringCommand(strSql);
            db.AddInParameter(cmd, "@sName", DbType.String, strName);
            object objId = db.ExecuteScalar(cmd);
            return (objId == null || objId == DBNull.Value) ? 0 : Convert.ToInt32(objId);
        }

        private static int Count(Database db, string strSql, int iId)
        {
            DbCommand cmd = db.GetSqlStringCommand(strSql);
            db.AddInParameter(cmd, "@iId", DbType.Int32, iId);
            return Convert.ToInt32(db.ExecuteScalar(cmd));
        }

        private static void Execute(Database db, string strSql, int iId)
        {
            DbCommand cmd = db.GetSqlStringCommand(strSql);
            db.AddInParameter(cmd, "@iId", DbType.Int32, iId);
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// This version runs on tran, so the delete takes part in the caller's transaction and is
        /// undone by its rollback.
        /// </summary>
        private static void Execute(Database db, DbTransaction tran, string strSql, int iId)
        {
            DbCommand cmd = db.GetSqlStringCommand(strSql);
            db.AddInParameter(cmd, "@iId", DbType.Int32, iId);
            db.ExecuteNonQuery(cmd, tran);
        }

        /// <summary>
        /// Rows of iMenuId, iActionId, sAction ordered by menu, gathered per menu.
        /// </summary>
        private static MenuPermission[] ReadMenuPermissions(Database db, DbCommand cmd)
        {
            // The rows must arrive ordered by iMenuId, or a menu split into two runs yields two
            // entries. For example, (5,1,Add), (5,2,Edit), (7,1,Add) give menu 5 with Add and
            // Edit, and menu 7 with Add. lstActions is set on the first row, because that row
            // always starts a menu.
            List<MenuPermission> lstMenus = new List<MenuPermission>();
            List<IdNamePair> lstActions = null;
            MenuPermission objMenu = null;
            using (IDataReader dr = db.ExecuteReader(cmd))
            {
                while (dr.Read())
                {
                    int iMenuId = Convert.ToInt32(dr["iMenuId"]);
                    if (objMenu == null || objMenu.MenuId != iMenuId)
                    {
                        if (objMenu != null)
                            objMenu.ActionData = lstActions.ToArray();
                        objMenu = new MenuPermission { MenuId = iMenuId };
                        lstMenus.Add(objMenu);
                        lstActions = new List<IdNamePair>();
                    }
                    lstActions.Add(new IdNamePair(Convert.ToInt32(dr["iActionId"]), Convert.ToString(dr["sAction"])));
                }
            }
            // The last menu gets its actions after the loop; with no rows, the result is an empty
            // array.
            if (objMenu != null)
                objMenu.ActionData = lstActions.ToArray();
            return lstMenus.ToArray();
        }

        #endregion
    }
}
