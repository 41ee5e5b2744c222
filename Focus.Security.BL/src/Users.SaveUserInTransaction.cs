/*
 * Writes one user and everything attached to it inside a caller's transaction. For a new user a
 * bare mSec_Users row is inserted first; then one update sets every column from UserData. Each
 * child table (year roles, login domains and computers, master restrictions, POS limits) is
 * cleared for the user and refilled. All commands run on the shared db field with the given
 * transaction, so nothing is committed here and a thrown error leaves the caller to roll back.
 * USER_VALUES supplies the update's SET clause and ExecuteForUser runs the per-user deletes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.Security.DataStructs;

namespace Focus.Security.BL
{
    public partial class Users
    {
        private const string USER_VALUES = @"sLoginName = @sLoginName, sLoginAbbr = @sLoginAbbr, iPwdPolicyId = @iPwdPolicyId, sPassword = @sPassword,
                                sUserName = @sUserName, sEmail = @sEmail, sEmailPwd = @sEmailPwd, sPhone = @sPhone, sMobile = @sMobile, binImage = @binImage,
                                biSignature = @biSignature, iGroupId = @iGroupId, sSecurityQuestion = @sSecurityQuestion, sSecurityAnswer = @sSecurityAnswer,
                                iUserType = @iUserType, iLinkId = @iLinkId, sDomainName = @sDomainName, sDomainUser = @sDomainUser,
                                bAccountDisabled = @bAccountDisabled, bSendEmailNotification = @bSendEmailNotification, bAllowMultipleLogin = @bAllowMultipleLogin,
                                bEmailonLoginFailure = @bEmailonLoginFailure, bEmailUseronLoginSuccess = @bEmailUseronLoginSuccess, bDontLockAccount = @bDontLockAccount,
                                iDays = @iDays, iBlockFromDate = @iBlockFromDate, iBlockToDate = @iBlockToDate,
                                iTimeRestrictionStartDate = @iTimeRestrictionStartDate, iTimeRestrictionEndDate = @iTimeRestrictionEndDate,
                                iTimeRestrictionStartTime = @iTimeRestrictionStartTime, iTimeRestrictionEndTime = @iTimeRestrictionEndTime,
                                iLocation = @iLocation, iLanguage = @iLanguage, iAltLanguage = @iAltLanguage, iTimeZone = @iTimeZone, iUserAccess = @iUserAccess,
                                fVal0 = @fVal0, fVal1 = @fVal1, fVal2 = @fVal2, fVal3 = @fVal3, fVal4 = @fVal4, bEmailAuthPermission = @bEmailAuthPermission,
                                sAuthenticationCode = @sAuthenticationCode";

        /// <summary>
        /// Saves the user on the given transaction: the user row (mSec_Users; user id 0 adds one),
        /// its roles for this year (mSec_Users_Roles), domains and computers it may log in from,
        /// master restrictions and, for a POS user, its POS limits (mSec_UsersPOS). A stored user's
        /// changes are logged first (CreateUserLog) unless bSkipLog. The password is stored as it
        /// comes (the cipher the client made). A failure throws, so that the caller rolls back;
        /// the user's id goes into lstPendingKeys. Returns the user's id and login name.
        /// </summary>
        private IdNamePair SaveUser(UserData objUserDetails, bool bPOSUser, DbConnection conn, ref DbTransaction tran, int iSuccess,
            ref List<int> lstPendingKeys, bool bSkipLog, int iCompanyId, int iLocationId)
        {
            // Today's date as an int from the Gregorian calendar, and the current time as an int;
            // both stamp creation and modification.
            int iDate = new Date().GetToday(CalendarType.Gregorian).Value;
            int iTime = (int)Time.Now;
            // Any id of 0 or below is treated as a new user.
            bool bNewUser = objUserDetails.UserID <= 0;

            // Change logging runs before any write, and only for an existing user when bSkipLog is
            // false and both UserPhoto and UserSignature are non-null; in every other case no log
            // is made.
            if (!bNewUser && !bSkipLog && objUserDetails.UserPhoto != null && objUserDetails.UserSignature != null)
                CreateUserLog(objUserDetails, bPOSUser, iCompanyId, objUserDetails.CreatedBy, iDate, iTime);

            DbCommand cmd;
            // A new user gets only the login name, zero status and attempt count, location and
            // creation stamp here, and the update below fills the rest, so new and existing users
            // share one path. The identity from select @@IDENTITY is written back into
            // objUserDetails.UserID, so the caller's object carries the new id afterwards.
            if (bNewUser)
            {
                cmd = db.GetSqlStringCommand(@"insert into mSec_Users(sLoginName, iStatus, iNumInvalidAttempts, iLocationId, iCreatedBy, iCreatedDate, iCreatedTime)
                                                values(@sLoginName, 0, 0, @iLocationId, @iUser, @iDate, @iTime); select @@IDENTITY");
                db.AddInParameter(cmd, "@sLoginName", DbType.String, objUserDetails.LoginName);
                db.AddInParameter(cmd, "@iLocationId", DbType.Int32, iLocationId);
                db.AddInParameter(cmd, "@iUser", DbType.Int32, objUserDetails.CreatedBy);
                db.AddInParameter(cmd, "@iDate", DbType.Int32, iDate);
                db.AddInParameter(cmd, "@iTime", DbType.Int32, iTime);
                objUserDetails.UserID = Convert.ToInt32(db.ExecuteScalar(cmd, tran));
            }

            // The modified fields are set for new users too, to the same date and time as their
            // creation.
            cmd = db.GetSqlStringCommand("update mSec_Users set " + USER_VALUES +
                ", iModifiedBy = @iUser, iModifiedDate = @iDate, iModifiedTime = @iTime where iUserId = @iUserId");
            db.AddInParameter(cmd, "@iUserId", DbType.Int32, objUserDetails.UserID);
            db.AddInParameter(cmd, "@sLoginName", DbType.String, objUserDetails.LoginName);
            // Null strings are stored as empty strings, a missing GroupData as -1, and a missing
            // POSData or code as an empty sAuthenticationCode.
            db.AddInParameter(cmd, "@sLoginAbbr", DbType.String, objUserDetails.LoginAbbreviation ?? string.Empty);
            db.AddInParameter(cmd, "@iPwdPolicyId", DbType.Int32, objUserDetails.PasswordPolicy);
            db.AddInParameter(cmd, "@sPassword", DbType.String, objUserDetails.Password ?? string.Empty);
            db.AddInParameter(cmd, "@sUserName", DbType.String, objUserDetails.FullName ?? string.Empty);
            db.AddInParameter(cmd, "@sEmail", DbType.String, objUserDetails.Email ?? string.Empty);
            db.AddInParameter(cmd, "@sEmailPwd", DbType.String, objUserDetails.EmailPwd ?? string.Empty);
            db.AddInParameter(cmd, "@sPhone", DbType.String, objUserDetails.Phone ?? string.Empty);
            db.AddInParameter(cmd, "@sMobile", DbType.String, objUserDetails.Mobile ?? string.Empty);
            // The cast to object lets ?? fall back to DBNull.Value for a null byte array.
            db.AddInParameter(cmd, "@binImage", DbType.Binary, (object)objUserDetails.UserPhoto ?? DBNull.Value);
            db.AddInParameter(cmd, "@biSignature", DbType.Binary, (object)objUserDetails.UserSignature ?? DBNull.Value);
            db.AddInParameter(cmd, "@iGroupId", DbType.Int32, objUserDetails.GroupData == null ? -1 : objUserDetails.GroupData.ID);
            db.AddInParameter(cmd, "@sSecurityQuestion", DbType.String, objUserDetails.SecurityQues ?? string.Empty);
            db.AddInParameter(cmd, "@sSecurityAnswer", DbType.String, objUserDetails.SecurityAnswer ?? string.Empty);
            db.AddInParameter(cmd, "@iUserType", DbType.Int32, objUserDetails.LinkType);
            db.AddInParameter(cmd, "@iLinkId", DbType.Int32, objUserDetails.LinkTypeValue);
            db.AddInParameter(cmd, "@sDomainName", DbType.String, objUserDetails.DomainName ?? string.Empty);
            db.AddInParameter(cmd, "@sDomainUser", DbType.String, objUserDetails.DomainUser ?? string.Empty);
            db.AddInParameter(cmd, "@bAccountDisabled", DbType.Boolean, objUserDetails.AccountDisabled);
            db.AddInParameter(cmd, "@bSendEmailNotification", DbType.Boolean, objUserDetails.EmailNotification);
            db.AddInParameter(cmd, "@bAllowMultipleLogin", DbType.Boolean, objUserDetails.MultiLogin);
            db.AddInParameter(cmd, "@bEmailonLoginFailure", DbType.Boolean, objUserDetails.EmailOnLoginFailure);
            db.AddInParameter(cmd, "@bEmailUseronLoginSuccess", DbType.Boolean, objUserDetails.EmailOnLoginSucess);
            db.AddInParameter(cmd, "@bDontLockAccount", DbType.Boolean, objUserDetails.DoNotLockAcct);
            db.AddInParameter(cmd, "@iDays", DbType.Byte, objUserDetails.Weekdays);
            db.AddInParameter(cmd, "@iBlockFromDate", DbType.Int32, objUserDetails.BlockFromDate);
            db.AddInParameter(cmd, "@iBlockToDate", DbType.Int32, objUserDetails.BlockToDate);
            db.AddInParameter(cmd, "@iTimeRestrictionStartDate", DbType.Int32, objUserDetails.RestrictionStartDate);
            db.AddInParameter(cmd, "@iTimeRestrictionEndDate", DbType.Int32, objUserDetails.RestrictionEndDate);
            db.AddInParameter(cmd, "@iTimeRestrictionStartTime", DbType.Int32, objUserDetails.RestrictionStartTime);
            db.AddInParameter(cmd, "@iTimeRestrictionEndTime", DbType.Int32, objUserDetails.RestrictionEndTime);
            db.AddInParameter(cmd, "@iLocation", DbType.Int32, objUserDetails.Location);
            db.AddInParameter(cmd, "@iLanguage", DbType.Int32, objUserDetails.Language);
            db.AddInParameter(cmd, "@iAltLanguage", DbType.Int32, objUserDetails.AltLanguage);
            db.AddInParameter(cmd, "@iTimeZone", DbType.Int32, objUserDetails.TimeZone);
            db.AddInParameter(cmd, "@iUserAccess", DbType.Int32, objUserDetails.UserAccess);
            db.AddInParameter(cmd, "@fVal0", DbType.Decimal, objUserDetails.UserValue0);
            db.AddInParameter(cmd, "@fVal1", DbType.Decimal, objUserDetails.UserValue1);
            db.AddInParameter(cmd, "@fVal2", DbType.Decimal, objUserDetails.UserValue2);
            db.AddInParameter(cmd, "@fVal3", DbType.Decimal, objUserDetails.UserValue3);
            db.AddInParameter(cmd, "@fVal4", DbType.Decimal, objUserDetails.UserValue4);
            db.AddInParameter(cmd, "@bEmailAuthPermission", DbType.Boolean, objUserDetails.IsEmailAuthPermission);
            db.AddInParameter(cmd, "@sAuthenticationCode", DbType.String, objUserDetails.POSData == null ? string.Empty : objUserDetails.POSData.AuthenticationCode ?? string.Empty);
            db.AddInParameter(cmd, "@iUser", DbType.Int32, objUserDetails.CreatedBy);
            db.AddInParameter(cmd, "@iDate", DbType.Int32, iDate);
            db.AddInParameter(cmd, "@iTime", DbType.Int32, iTime);
            db.ExecuteNonQuery(cmd, tran);

            int iUserId = objUserDetails.UserID;
            // Roles are kept per year. Only the rows for the current year from FConvert.GetYearId
            // are deleted and one row is inserted, so other years' roles stay. A null ERPRole is
            // stored as role 0.
            int iYearId = FConvert.GetYearId(iCompanyId);
            ExecuteForUser(tran, "delete from mSec_Users_Roles where iUserId = @iUserId and iYearId = @iYearId", iUserId, iYearId);
            cmd = db.GetSqlStringCommand("insert into mSec_Users_Roles(iUserId, iERPRole, iCRMRole, iYearId) values(@iUserId, @iERPRole, @iCRMRole, @iYearId)");
            db.AddInParameter(cmd, "@iUserId", DbType.Int32, iUserId);
            db.AddInParameter(cmd, "@iERPRole", DbType.Int32, objUserDetails.ERPRole == null ? 0 : objUserDetails.ERPRole.ID);
            db.AddInParameter(cmd, "@iCRMRole", DbType.Int32, objUserDetails.CRMRole);
            db.AddInParameter(cmd, "@iYearId", DbType.Int32, iYearId);
            db.ExecuteNonQuery(cmd, tran);

            // Computers are deleted first because they are found through the user's domain rows;
            // deleting the domains first would leave this query unable to reach their computer
            // rows. iYearId is passed but not bound, since this text has no @iYearId.
            ExecuteForUser(tran, @"delete from mSec_UserComputers where iDomainResId in (select iDomainRestrictionId from mSec_UserDomains where iUserId = @iUserId);
                                   delete from mSec_UserDomains where iUserId = @iUserId", iUserId, iYearId);
            foreach (DomainRestrictions objDomain in objUserDetails.DomainRestrictions ?? new DomainRestrictions[0])
            {
                // Each domain's new identity links its computer rows. A null DomainRestrictions or
                // DomainComputers array adds nothing, which leaves the user with no rows of that
                // kind after the deletes.
                cmd = db.GetSqlStringCommand("insert into mSec_UserDomains(iUserId, sDomainName) values(@iUserId, @sDomainName); select @@IDENTITY");
                db.AddInParameter(cmd, "@iUserId", DbType.Int32, iUserId);
                db.AddInParameter(cmd, "@sDomainName", DbType.String, objDomain.DomainName);
                int iDomainResId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));
                foreach (string strComputer in objDomain.DomainComputers ?? new string[0])
                {
                    cmd = db.GetSqlStringCommand("insert into mSec_UserComputers(iDomainResId, sComputerName) values(@iDomainResId, @sComputerName)");
                    db.AddInParameter(cmd, "@iDomainResId", DbType.Int32, iDomainResId);
                    db.AddInParameter(cmd, "@sComputerName", DbType.String, strComputer);
                    db.ExecuteNonQuery(cmd, tran);
                }
            }

            ExecuteForUser(tran, "delete from mSec_UserMasterRestriction where iUserId = @iUserId", iUserId, iYearId);
            // One row is written per master inside each permission, tagged with that permission's
            // MasterType. For example, two permissions with 3 and 0 masters give 3 rows.
            foreach (MasterPermission objPermission in objUserDetails.MasterPermission ?? new MasterPermission[0])
            {
                foreach (MasterNType objMaster in objPermission.Masters ?? new MasterNType[0])
                {
                    cmd = db.GetSqlStringCommand("insert into mSec_UserMasterRestriction(iUserId, iMasterTypeId, iMasterId, iType) values(@iUserId, @iMasterTypeId, @iMasterId, @iType)");
                    db.AddInParameter(cmd, "@iUserId", DbType.Int32, iUserId);
                    db.AddInParameter(cmd, "@iMasterTypeId", DbType.Int32, objPermission.MasterType);
                    db.AddInParameter(cmd, "@iMasterId", DbType.Int32, objMaster.MasterId);
                    db.AddInParameter(cmd, "@iType", DbType.Byte, objMaster.Type);
                    db.ExecuteNonQuery(cmd, tran);
                }
            }

            // POS limits are rewritten only when bPOSUser is set and POSData is present; otherwise
            // the user's existing mSec_UsersPOS rows are kept as they are.
            if (bPOSUser && objUserDetails.POSData != null)
            {
                UserPOSData objPOS = objUserDetails.POSData;
                ExecuteForUser(tran, "delete from mSec_UsersPOS where iUserId = @iUserId", iUserId, iYearId);
                cmd = db.GetSqlStringCommand(@"insert into mSec_UsersPOS(iUserId, iUserType, iOutletId, fMaxCrTrans, fMaxRetTrans, bMaxCrTransApprovalReq, bMaxRetTransApprovalReq,
                                                fMaxDiscountPerTransPercentage, fMaxDiscountPerTransAmt, fMaxDiscountPerShiftPercentage, fMaxDiscountPerShiftAmt, fMaxShortagePerEOD,
                                                bDiscountPerDay, bDiscountPerShift, bDiscountPerEOD, iCutOffPrice)
                                                values(@iUserId, @iUserType, @iOutletId, @fMaxCrTrans, @fMaxRetTrans, @bMaxCrTransApprovalReq, @bMaxRetTransApprovalReq,
                                                @fMaxDiscountPerTransPercentage, @fMaxDiscountPerTransAmt, @fMaxDiscountPerShiftPercentage, @fMaxDiscountPerShiftAmt, @fMaxShortagePerEOD,
                                                @bDiscountPerDay, @bDiscountPerShift, @bDiscountPerEOD, @iCutOffPrice)");
                db.AddInParameter(cmd, "@iUserId", DbType.Int32, iUserId);
                db.AddInParameter(cmd, "@iUserType", DbType.Int16, objPOS.UserType);
                db.AddInParameter(cmd, "@iOutletId", DbType.Int32, objPOS.OutletId);
                db.AddInParameter(cmd, "@fMaxCrTrans", DbType.Decimal, objPOS.MaxCrTrans);
                db.AddInParameter(cmd, "@fMaxRetTrans", DbType.Decimal, objPOS.MaxRetTrans);
                db.AddInParameter(cmd, "@bMaxCrTransApprovalReq", DbType.Boolean, objPOS.MaxCrTransApprovalReq);
                db.AddInParameter(cmd, "@bMaxRetTransApprovalReq", DbType.Boolean, objPOS.MaxRetTransApprovalReq);
                db.AddInParameter(cmd, "@fMaxDiscountPerTransPercentage", DbType.Decimal, objPOS.MaxDiscountPerTransPercentage);
                db.AddInParameter(cmd, "@fMaxDiscountPerTransAmt", DbType.Decimal, objPOS.MaxDiscountPerTransAmt);
                db.AddInParameter(cmd, "@fMaxDiscountPerShiftPercentage", DbType.Decimal, objPOS.MaxDiscountPerShiftPercentage);
                db.AddInParameter(cmd, "@fMaxDiscountPerShiftAmt", DbType.Decimal, objPOS.MaxDiscountPerShiftAmt);
                db.AddInParameter(cmd, "@fMaxShortagePerEOD", DbType.Decimal, objPOS.MaxShortagePerEOD);
                db.AddInParameter(cmd, "@bDiscountPerDay", DbType.Boolean, objPOS.DiscountPerDay);
                db.AddInParameter(cmd, "@bDiscountPerShift", DbType.Boolean, objPOS.DiscountPerShift);
                db.AddInParameter(cmd, "@bDiscountPerEOD", DbType.Boolean, objPOS.DiscountPerEOD);
                db.AddInParameter(cmd, "@iCutOffPrice", DbType.Byte, objPOS.CutOffPrice);
                db.ExecuteNonQuery(cmd, tran);
            }

            // Reached only if every statement succeeded, since any failure throws past it; the id
            // is added once per call, for new and existing users alike.
            lstPendingKeys.Add(iUserId);
            return new IdNamePair(iUserId, objUserDetails.LoginName);
        }

        private void ExecuteForUser(DbTransaction tran, string strSql, int iUserId, int iYearId)
        {
            DbCommand cmd = db.GetSqlStringCommand(strSql);
            db.AddInParameter(cmd, "@iUserId", DbType.Int32, iUserId);
            if (strSql.Contains("@iYearId"))
                db.AddInParameter(cmd, "@iYearId", DbType.Int32, iYearId);
            db.ExecuteNonQuery(cmd, tran);
        }
    }
}
