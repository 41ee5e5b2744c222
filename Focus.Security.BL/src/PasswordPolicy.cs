/*
 * Stores, reads and deletes a company's password policies in mSec_PasswordPolicy, and each call
 * opens the company database through DatabaseWrapper.GetDatabase. SavePasswordPolicy uses
 * CheckPolicyName to pick the row to change: a name match wins, then a stored PolicyID, and with
 * neither it inserts. LoadPasswordPolicy reads the columns by position in the order POLICY_COLUMNS
 * lists them. DeletePasswordPolicy refuses while users or roles still refer to the policy. The
 * class keeps no state between calls, so the methods may be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Security.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Security.BL
{
    /// <summary>
    /// The password policies of a company (mSec_PasswordPolicy). Users and roles refer to a policy
    /// by its iPwdPolicyId; an import refers to it by its name.
    /// </summary>
    public class PasswordPolicy : IPwdPolicy
    {
        /// <summary>
        /// The order matters: LoadPasswordPolicy reads dr[0] to dr[13] by position, so moving or
        /// inserting a column here shifts every field it fills.
        /// </summary>
        private const string POLICY_COLUMNS = @"iPwdPolicyId,sPwdPolicy,iMinPwdLength,iPwdComplexity,iNoPwdtoRemember,iPwdExpiryDays,
                                           iNoofInvalidAttempts,iLockoutPeriod,iLockoutUnit,bCantChangePwd,bChangePwdOnFirstLogin,bSendMail,sEMail,iLocationId";

        /// <summary>
        /// Saves the policy and returns its id, -1 when it could not be saved. A policy whose name
        /// is stored already updates that one (so an imported policy finds the local one by name);
        /// else a PolicyID that is stored is updated (a rename); else the policy is added.
        /// </summary>
        public int SavePasswordPolicy(PasswordPolicyData objPasswordPolicy, int iCompanyId)
        {
            // Any failure, including one in the name lookup, is logged to FUser.Log and becomes
            // -1; ImportRolesData in Roles tests for exactly -1.
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                int iPolicyId = 0;
                // CheckPolicyName sets iPolicyId to the id of the row with this name, or to 0.
                // Only when no name matches and PolicyID is positive is that id looked up.
                // Example: policy 7 renamed to "Strict" with no "Strict" stored finds row 7, so
                // row 7 is renamed; if row 7 is gone, iPolicyId stays 0 and a new row is added. If
                // the name belongs to a row other than PolicyID, that other row is the one
                // updated.
                if (!CheckPolicyName(objPasswordPolicy.PolicyName, ref iPolicyId, iCompanyId) && objPasswordPolicy.PolicyID > 0)
                {
                    DbCommand cmdFind = db.GetSqlStringCommand("select count(*) from mSec_PasswordPolicy where iPwdPolicyId = @iPwdPolicyId");
                    db.AddInParameter(cmdFind, "@iPwdPolicyId", DbType.Int32, objPasswordPolicy.PolicyID);
                    if (Convert.ToInt32(db.ExecuteScalar(cmdFind)) > 0)
                        iPolicyId = objPasswordPolicy.PolicyID;
                }

                // Audit stamps are integers: a Gregorian date value and Time.Now cast to int. The
                // same pair fills the created columns on insert or the modified columns on update.
                int iDate = new Date().GetToday(CalendarType.Gregorian).Value;
                int iTime = (int)Time.Now;
                string strSql;
                if (iPolicyId > 0)
                {
                    strSql = @"update mSec_PasswordPolicy set sPwdPolicy = @sPwdPolicy, iMinPwdLength = @iMinPwdLength, iPwdComplexity = @iPwdComplexity,
                                iNoPwdtoRemember = @iNoPwdtoRemember, iPwdExpiryDays = @iPwdExpiryDays, iNoofInvalidAttempts = @iNoofInvalidAttempts,
                                iLockoutPeriod = @iLockoutPeriod, iLockoutUnit = @iLockoutUnit, bCantChangePwd = @bCantChangePwd,
                                bChangePwdOnFirstLogin = @bChangePwdOnFirstLogin, bSendMail = @bSendMail, sEMail = @sEMail,
                                iModifiedBy = @iUser, iModifiedDate = @iDate, iModifiedTime = @iTime
                                where iPwdPolicyId = @iPwdPolicyId";
                }
                else
                {
                    // The trailing select @@IDENTITY makes the ExecuteScalar below return the id
                    // of the new row.
                    strSql = @"insert into mSec_PasswordPolicy(sPwdPolicy,iMinPwdLength,iPwdComplexity,iNoPwdtoRemember,iPwdExpiryDays,iNoofInvalidAttempts,
                                iLockoutPeriod,iLockoutUnit,bCantChangePwd,bChangePwdOnFirstLogin,bSendMail,sEMail,iLocationId,iCreatedBy,iCreatedDate,iCreatedTime)
                                values(@sPwdPolicy,@iMinPwdLength,@iPwdComplexity,@iNoPwdtoRemember,@iPwdExpiryDays,@iNoofInvalidAttempts,
                                @iLockoutPeriod,@iLockoutUnit,@bCantChangePwd,@bChangePwdOnFirstLogin,@bSendMail,@sEMail,@iLocationId,@iUser,@iDate,@iTime);
                                select @@IDENTITY";
                }
                DbCommand cmd = db.GetSqlStringCommand(strSql);
                db.AddInParameter(cmd, "@sPwdPolicy", DbType.String, objPasswordPolicy.PolicyName);
                db.AddInParameter(cmd, "@iMinPwdLength", DbType.Int32, objPasswordPolicy.MinimumPwdLength);
                db.AddInParameter(cmd, "@iPwdComplexity", DbType.Int32, objPasswordPolicy.PwdComplexity);
                db.AddInParameter(cmd, "@iNoPwdtoRemember", DbType.Int32, objPasswordPolicy.DoNotAllowPreviousPWD);
                db.AddInParameter(cmd, "@iPwdExpiryDays", DbType.Int32, objPasswordPolicy.PwdExpiryDays);
                db.AddInParameter(cmd, "@iNoofInvalidAttempts", DbType.Int32, objPasswordPolicy.NoOfInvalidAttempts);
                db.AddInParameter(cmd, "@iLockoutPeriod", DbType.Int32, objPasswordPolicy.LockOutPeriod);
                db.AddInParameter(cmd, "@iLockoutUnit", DbType.Int32, objPasswordPolicy.LockOutUnit);
                db.AddInParameter(cmd, "@bCantChangePwd", DbType.Boolean, objPasswordPolicy.CannotChangePwd);
                db.AddInParameter(cmd, "@bChangePwdOnFirstLogin", DbType.Boolean, objPasswordPolicy.ChangePwdAtLogin);
                db.AddInParameter(cmd, "@bSendMail", DbType.Boolean, objPasswordPolicy.SendEmail);
                // A null Email is stored as an empty string, so it reads back as empty, not null.
                db.AddInParameter(cmd, "@sEMail", DbType.String, objPasswordPolicy.Email ?? string.Empty);
                // CreatedBy is the acting user for both branches: it fills iCreatedBy on insert
                // and iModifiedBy on update.
                db.AddInParameter(cmd, "@iUser", DbType.Int32, objPasswordPolicy.CreatedBy);
                db.AddInParameter(cmd, "@iDate", DbType.Int32, iDate);
                db.AddInParameter(cmd, "@iTime", DbType.Int32, iTime);
                // Each branch gets only the parameters its statement needs. Only the update gets
                // @iPwdPolicyId and only the insert gets @iLocationId, so an update never changes
                // the stored location.
                if (iPolicyId > 0)
                {
                    db.AddInParameter(cmd, "@iPwdPolicyId", DbType.Int32, iPolicyId);
                    db.ExecuteNonQuery(cmd);
                    return iPolicyId;
                }
                db.AddInParameter(cmd, "@iLocationId", DbType.Int32, objPasswordPolicy.LocationId);
                return Convert.ToInt32(db.ExecuteScalar(cmd));
            }
            catch (Exception ex)
            {
                FConvert.LogFile("FUser.Log", ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Every policy of the company, by id.
        /// </summary>
        public PasswordPolicyData[] LoadPasswordPolicy(int iCompanyId)
        {
            List<PasswordPolicyData> lstPolicies = new List<PasswordPolicyData>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // Every row is returned, with no location filter, ordered by id; an empty table gives
            // an empty array. Errors are not caught here and reach the caller.
            DbCommand cmd = db.GetSqlStringCommand("select " + POLICY_COLUMNS + " from mSec_PasswordPolicy order by iPwdPolicyId");
            using (IDataReader dr = db.ExecuteReader(cmd))
            {
                while (dr.Read())
                {
                    PasswordPolicyData data = new PasswordPolicyData();
                    // Only iLocationId is checked for DBNull. Convert.ToInt32 and
                    // Convert.ToBoolean throw on DBNull, so the other numeric and flag columns
                    // must hold values.
                    data.PolicyID = Convert.ToInt32(dr[0]);
                    data.PolicyName = dr[1].ToString();
                    data.MinimumPwdLength = Convert.ToInt32(dr[2]);
                    data.PwdComplexity = Convert.ToInt32(dr[3]);
                    data.DoNotAllowPreviousPWD = Convert.ToInt32(dr[4]);
                    data.PwdExpiryDays = Convert.ToInt32(dr[5]);
                    data.NoOfInvalidAttempts = Convert.ToInt32(dr[6]);
                    data.LockOutPeriod = Convert.ToInt32(dr[7]);
                    data.LockOutUnit = Convert.ToInt32(dr[8]);
                    data.CannotChangePwd = Convert.ToBoolean(dr[9]);
                    data.ChangePwdAtLogin = Convert.ToBoolean(dr[10]);
                    data.SendEmail = Convert.ToBoolean(dr[11]);
                    data.Email = Convert.ToString(dr[12]);
                    data.LocationId = dr[13] == DBNull.Value ? 0 : Convert.ToInt32(dr[13]);
                    lstPolicies.Add(data);
                }
            }
            return lstPolicies.ToArray();
        }

        /// <summary>
        /// Deletes the policy; empty when deleted, else why not (a user or role still has it, or
        /// the error).
        /// </summary>
        public string DeletePasswordPolicy(int iPwdPolicyID, int iCompanyId)
        {
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // One scalar adds the references from users and from roles. For example, 2 users
                // and 1 role give 3, and any total above 0 stops the delete before the table is
                // touched.
                DbCommand cmd = db.GetSqlStringCommand(@"select (select count(*) from mSec_Users where iPwdPolicyId = @iPwdPolicyId)
                                                        + (select count(*) from mSec_RoleHeader where iPwdPolicyId = @iPwdPolicyId)");
                db.AddInParameter(cmd, "@iPwdPolicyId", DbType.Int32, iPwdPolicyID);
                if (Convert.ToInt32(db.ExecuteScalar(cmd)) > 0)
                    return "Password policy is assigned to users or roles";

                // An id that is not stored deletes nothing and still returns an empty string.
                cmd = db.GetSqlStringCommand("delete from mSec_PasswordPolicy where iPwdPolicyId = @iPwdPolicyId");
                db.AddInParameter(cmd, "@iPwdPolicyId", DbType.Int32, iPwdPolicyID);
                db.ExecuteNonQuery(cmd);
                return string.Empty;
            }
            catch (Exception ex)
            {
                // The error is returned as its message and not logged, unlike in
                // SavePasswordPolicy.
                return ex.Message;
            }
        }

        /// <summary>
        /// Whether a policy of this name is stored; iPwdPolicyId comes back as its id (0 when
        /// there is none), so a caller saving policy iPwdPolicyId sees whether the name is taken by
        /// another one.
        /// </summary>
        public bool CheckPolicyName(string strPolicyName, ref int iPwdPolicyId, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // The name is compared as the database collation compares it. If several rows share
            // the name, ExecuteScalar takes the id from the first row returned. Errors are not
            // caught here.
            DbCommand cmd = db.GetSqlStringCommand("select iPwdPolicyId from mSec_PasswordPolicy where sPwdPolicy = @sPwdPolicy");
            db.AddInParameter(cmd, "@sPwdPolicy", DbType.String, strPolicyName);
            object objId = db.ExecuteScalar(cmd);
            // With no matching row ExecuteScalar returns null, which maps to 0 and a false result.
            iPwdPolicyId = (objId == null || objId == DBNull.Value) ? 0 : Convert.ToInt32(objId);
            return iPwdPolicyId > 0;
        }
    }
}
