/*
 * Records an audit trail of edits to a user account. CreateUserLog compares the incoming UserData
 * with what LoadUser returns for the same user, company and POS flag. It collects one entry per
 * changed field into three lists: text values, photo and signature images, and restriction
 * entries. SaveUserLogDetails then writes one header row for the edit and uses that header's
 * identity to insert the detail rows, all in one transaction on one connection. Nothing is written
 * when all three lists are empty, and a failure is rolled back and written to a daily text log
 * instead of being thrown to the caller.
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
    public partial class Users : IUsers
    {
        /// <summary>
        /// Builds the change set for one edit of a user and saves it. Old values are whatever
        /// LoadUser returns for NewUserDetails.UserID, so each field is diffed against that
        /// snapshot and the result reflects only the differences between the two objects. iDate,
        /// iTime and createdBy are not used here; they are passed through unchanged to
        /// SaveUserLogDetails for the header row.
        /// </summary>
        private void CreateUserLog(UserData NewUserDetails, bool bPOSUser, int iCompanyId, int createdBy, int iDate, int iTime)
        {
            // The three lists match the three detail tables SaveUserLogDetails writes: field
            // changes as text, image changes as bytes, and restriction entry changes.
            List<UserLogDtls> lstLogDetails = new List<UserLogDtls>();
            List<UserImageLogDtls> lstImageData = new List<UserImageLogDtls>();
            List<UserRestrictionEntryLogDtls> lstEntryData = new List<UserRestrictionEntryLogDtls>();

            // The snapshot all comparisons below read from. Because the UserID is taken from
            // NewUserDetails, the old and new values always belong to the same user.
            UserData currentUserData = LoadUser(NewUserDetails.UserID, bPOSUser, iCompanyId);

            // Walks the members returned for the UserLogFields enum and casts each pair's ID back
            // to the enum. A member with no matching case falls through the switch and produces no
            // entry, so adding an enum member alone logs nothing until a case is written for it.
            foreach (IdNamePair curpair in EnumUtils.GetEnumMembers(UserLogFields.USER, true))
            {
                // FieldId in each entry is curpair.ID, so the stored field id is the enum's
                // numeric value.
                UserLogFields curfield = (UserLogFields)curpair.ID;
                switch (curfield)
                {
                    case UserLogFields.USER:
                        // String != in C# compares values ordinally, so a change in letter case
                        // alone, e.g. "admin" to "Admin", counts as a change and is logged.
                        if (NewUserDetails.LoginName != currentUserData.LoginName)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.LoginName,
                                OldValue = currentUserData.LoginName
                            });
                        break;
                    case UserLogFields.ROLE:
                        // A role change is only logged when the stored role already has a name.
                        // Going from a null name to any role adds no entry.
                        if (currentUserData.ERPRole.Name != null)
                            if (NewUserDetails.ERPRole.Name != currentUserData.ERPRole.Name)
                                lstLogDetails.Add(new UserLogDtls
                                {
                                    FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                    NewValue = NewUserDetails.ERPRole.Name,
                                    OldValue = currentUserData.ERPRole.Name
                                });
                        break;
                    case UserLogFields.POLICY:
                        // Same guard as the role: a policy assigned where the stored policy name
                        // was null is not logged.
                        if (currentUserData.PasswordPolicyName != null)
                            if (NewUserDetails.PasswordPolicyName != currentUserData.PasswordPolicyName)
                                lstLogDetails.Add(new UserLogDtls
                                {
                                    FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                    NewValue = NewUserDetails.PasswordPolicyName,
                                    OldValue = currentUserData.PasswordPolicyName
                                });
                        break;
                    case UserLogFields.PASSWORD:
                        // The actual password values never reach the log. Any difference stores
                        // the fixed marker text on both sides, so the log shows only that a change
                        // happened.
                        if (NewUserDetails.Password != currentUserData.Password)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = "Changed",
                                OldValue = "Changed"
                            });
                        break;
                    case UserLogFields.FULLNAME:
                        if (NewUserDetails.FullName != currentUserData.FullName)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.FullName,
                                OldValue = currentUserData.FullName
                            });
                        break;
                    case UserLogFields.ABBREV:
                        if (NewUserDetails.LoginAbbreviation != currentUserData.LoginAbbreviation)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.LoginAbbreviation,
                                OldValue = currentUserData.LoginAbbreviation
                            });
                        break;
                    case UserLogFields.SECQUES:
                        if (NewUserDetails.SecurityQues != currentUserData.SecurityQues)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.SecurityQues,
                                OldValue = currentUserData.SecurityQues
                            });
                        break;
                    case UserLogFields.SECANS:
                        // As with the password, the answer itself is not stored; the entry carries
                        // fixed marker text for new and old.
                        if (NewUserDetails.SecurityAnswer != currentUserData.SecurityAnswer)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = "Security Answer Changed",
                                OldValue = "-----"
                            });
                        break;
                    case UserLogFields.DOMUSER:
                        if (NewUserDetails.DomainUser != currentUserData.DomainUser)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.DomainUser,
                                OldValue = currentUserData.DomainUser
                            });
                        break;
                    case UserLogFields.USERVAL0:
                        // The five UserValue fields are compared with != and stored through
                        // ToString, so the logged text is whatever ToString gives for their type.
                        if (NewUserDetails.UserValue0 != currentUserData.UserValue0)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.UserValue0.ToString(),
                                OldValue = currentUserData.UserValue0.ToString()
                            });
                        break;
                    case UserLogFields.USERVAL1:
                        if (NewUserDetails.UserValue1 != currentUserData.UserValue1)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.UserValue1.ToString(),
                                OldValue = currentUserData.UserValue1.ToString()
                            });
                        break;
                    case UserLogFields.USERVAL2:
                        if (NewUserDetails.UserValue2 != currentUserData.UserValue2)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.UserValue2.ToString(),
                                OldValue = currentUserData.UserValue2.ToString()
                            });
                        break;
                    case UserLogFields.USERVAL3:
                        if (NewUserDetails.UserValue3 != currentUserData.UserValue3)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.UserValue3.ToString(),
                                OldValue = currentUserData.UserValue3.ToString()
                            });
                        break;
                    case UserLogFields.USERVAL4:
                        if (NewUserDetails.UserValue4 != currentUserData.UserValue4)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.UserValue4.ToString(),
                                OldValue = currentUserData.UserValue4.ToString()
                            });
                        break;
                    case UserLogFields.EMAIL:
                        if (NewUserDetails.Email != currentUserData.Email)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.Email,
                                OldValue = currentUserData.Email
                            });
                        break;
                    case UserLogFields.EMAILPASSWORD:
                        // The email password is handled like the security answer: a difference is
                        // logged with fixed marker text only.
                        if (NewUserDetails.EmailPwd != currentUserData.EmailPwd)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = "Email Password Changed",
                                OldValue = "---"
                            });
                        break;
                    case UserLogFields.PHONE:
                        if (NewUserDetails.Phone != currentUserData.Phone)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.Phone,
                                OldValue = currentUserData.Phone
                            });
                        break;
                    case UserLogFields.MOBILE:
                        if (NewUserDetails.Mobile != currentUserData.Mobile)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.Mobile,
                                OldValue = currentUserData.Mobile
                            });
                        break;
                    case UserLogFields.LANGUAGE:
                        // Language and AltLanguage are stored through ToString, so the log holds
                        // that text form and not a display name.
                        if (NewUserDetails.Language != currentUserData.Language)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.Language.ToString(),
                                OldValue = currentUserData.Language.ToString()
                            });
                        break;
                    case UserLogFields.ALTLANGUAGE:
                        if (NewUserDetails.AltLanguage != currentUserData.AltLanguage)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.AltLanguage.ToString(),
                                OldValue = currentUserData.AltLanguage.ToString()
                            });
                        break;
                    case UserLogFields.USERIMAGE:
                        // Images are compared by length only. A replacement photo of the same size
                        // (e.g. 2048 bytes old, 2048 bytes new) adds no entry. With ?. a null
                        // stored photo gives a null length, which differs from any int, so a first
                        // photo is logged with a null old value.
                        if (NewUserDetails.UserPhoto.Length != currentUserData.UserPhoto?.Length)
                            lstImageData.Add(new UserImageLogDtls
                            {
                                IsUser = true, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.UserPhoto,
                                OldValue = currentUserData.UserPhoto
                            });
                        break;
                    case UserLogFields.SIGNIMAGE:
                        // Same length-only rule as the photo: a signature of equal byte length is
                        // treated as unchanged.
                        if (NewUserDetails.UserSignature.Length != currentUserData.UserSignature?.Length)
                            lstImageData.Add(new UserImageLogDtls
                            {
                                IsUser = false, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.UserSignature,
                                OldValue = currentUserData.UserSignature
                            });
                        break;
                    case UserLogFields.LINKTYPE:
                        // LinkTypeValue and TimeZone are compared with != and logged with their
                        // ToString text.
                        if (NewUserDetails.LinkTypeValue != currentUserData.LinkTypeValue)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.LinkTypeValue.ToString(),
                                OldValue = currentUserData.LinkTypeValue.ToString()
                            });
                        break;
                    case UserLogFields.TIMEZONE:
                        if (NewUserDetails.TimeZone != currentUserData.TimeZone)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.TimeZone.ToString(),
                                OldValue = currentUserData.TimeZone.ToString()
                            });
                        break;
                    case UserLogFields.ACCTDISABLED:
                        // The boolean flags from here to EMAILLOGINFAILURE log through
                        // bool.ToString, so entries read "True" or "False".
                        if (NewUserDetails.AccountDisabled != currentUserData.AccountDisabled)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.AccountDisabled.ToString(),
                                OldValue = currentUserData.AccountDisabled.ToString()
                            });
                        break;
                    case UserLogFields.NOTLOCKED:
                        if (NewUserDetails.DoNotLockAcct != currentUserData.DoNotLockAcct)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.DoNotLockAcct.ToString(),
                                OldValue = currentUserData.DoNotLockAcct.ToString()
                            });
                        break;
                    case UserLogFields.MULTILOGIN:
                        if (NewUserDetails.MultiLogin != currentUserData.MultiLogin)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.MultiLogin.ToString(),
                                OldValue = currentUserData.MultiLogin.ToString()
                            });
                        break;
                    case UserLogFields.EMAILNOTIFY:
                        if (NewUserDetails.EmailNotification != currentUserData.EmailNotification)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.EmailNotification.ToString(),
                                OldValue = currentUserData.EmailNotification.ToString()
                            });
                        break;
                    case UserLogFields.EMAILLOGINSUCCESS:
                        if (NewUserDetails.EmailOnLoginSucess != currentUserData.EmailOnLoginSucess)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.EmailOnLoginSucess.ToString(),
                                OldValue = currentUserData.EmailOnLoginSucess.ToString()
                            });
                        break;
                    case UserLogFields.EMAILLOGINFAILURE:
                        if (NewUserDetails.EmailOnLoginFailure != currentUserData.EmailOnLoginFailure)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.EmailOnLoginFailure.ToString(),
                                OldValue = currentUserData.EmailOnLoginFailure.ToString()
                            });
                        break;
                    case UserLogFields.CRMROLE:
                        // CRMRole is compared directly and stored with ToString, not by any name
                        // lookup.
                        if (NewUserDetails.CRMRole != currentUserData.CRMRole)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.CRMRole.ToString(),
                                OldValue = currentUserData.CRMRole.ToString()
                            });
                        break;
                    case UserLogFields.RSTRSTARTDT:
                        // Block dates are held as ints. They are compared as ints first, and only
                        // a difference is converted to dates for readable text.
                        if (NewUserDetails.BlockFromDate != currentUserData.BlockFromDate)
                        {
                            CalendarType type = CalendarType.GREGORIAN;
                            // Each int is turned into a DateTime through a Date helper set to the
                            // Gregorian calendar. The "MM-dd-yyyy" pattern gives month first, e.g.
                            // a date of the 7th of March becomes "03-07-" followed by the
                            // four-digit year.
                            DateTime oldData=new Date(type).IntToDate(currentUserData.BlockFromDate);
                            DateTime newData=new Date(type).IntToDate(NewUserDetails.BlockFromDate);

                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = newData.ToString("MM-dd-yyyy"),
                                OldValue = oldData.ToString("MM-dd-yyyy")
                            });
                        }

                        break;
                    case UserLogFields.RSTRENDDT:
                        // Same conversion and format as the block start date, applied to
                        // BlockToDate.
                        if (NewUserDetails.BlockToDate != currentUserData.BlockToDate)
                        {
                            CalendarType type = CalendarType.GREGORIAN;
                            DateTime oldData = new Date(type).IntToDate(currentUserData.BlockToDate);
                            DateTime newData = new Date(type).IntToDate(NewUserDetails.BlockToDate);

                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = newData.ToString("MM-dd-yyyy"),
                                OldValue = oldData.ToString("MM-dd-yyyy")
                            });
                        }

                        break;
                    case UserLogFields.RSTRSTARTTM:
                        // This case, labelled as a start time, compares and logs
                        // RestrictionStartDate, using the same int-to-date conversion and
                        // "MM-dd-yyyy" text as the block dates.
                        if (NewUserDetails.RestrictionStartDate != currentUserData.RestrictionStartDate)
                        {
                            CalendarType type = CalendarType.GREGORIAN;
                            DateTime oldData = new Date(type).IntToDate(currentUserData.RestrictionStartDate);
                            DateTime newData = new Date(type).IntToDate(NewUserDetails.RestrictionStartDate);

                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = newData.ToString("MM-dd-yyyy"),
                                OldValue = oldData.ToString("MM-dd-yyyy")
                            });
                        }

                        break;
                    case UserLogFields.RSTRENDTM:
                        // Likewise this end case logs RestrictionEndDate as a date, not a time.
                        if (NewUserDetails.RestrictionEndDate != currentUserData.RestrictionEndDate)
                        {
                            CalendarType type = CalendarType.GREGORIAN;
                            DateTime oldData = new Date(type).IntToDate(currentUserData.RestrictionEndDate);
                            DateTime newData = new Date(type).IntToDate(NewUserDetails.RestrictionEndDate);

                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = newData.ToString("MM-dd-yyyy"),
                                OldValue = oldData.ToString("MM-dd-yyyy")
                            });
                        }

                        break;
                    case UserLogFields.RSTSTARTTM:
                        // The time ints go through Time.IntToTime and only the TimeOfDay part is
                        // kept. Its TimeSpan text has the form hours:minutes:seconds, e.g.
                        // "09:30:00", and any date portion is dropped.
                        if (NewUserDetails.RestrictionStartTime != currentUserData.RestrictionStartTime)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = Time.IntToTime(NewUserDetails.RestrictionStartTime).TimeOfDay
                                    .ToString(),
                                OldValue = Time.IntToTime(currentUserData.RestrictionStartTime).TimeOfDay
                                    .ToString()
                            });
                        break;
                    case UserLogFields.RSTENDTM:
                        // The end time uses the same conversion and text form as the start time.
                        if (NewUserDetails.RestrictionEndTime != currentUserData.RestrictionEndTime)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = Time.IntToTime(NewUserDetails.RestrictionEndTime).TimeOfDay
                                    .ToString(),
                                OldValue = Time.IntToTime(currentUserData.RestrictionEndTime).TimeOfDay
                                    .ToString()
                            });
                        break;
                    case UserLogFields.RSTWEEK:
                        // Weekdays is compared directly and logged with ToString, so the stored
                        // text is that raw form rather than a list of day names.
                        if (NewUserDetails.Weekdays != currentUserData.Weekdays)
                            lstLogDetails.Add(new UserLogDtls
                            {
                                FieldId = curpair.ID, UserId = NewUserDetails.UserID,
                                NewValue = NewUserDetails.Weekdays.ToString(),
                                OldValue =currentUserData.Weekdays.ToString()
                            });
                        break;
                }
            }

            // Restriction entry differences are computed separately by getRestrictionEntryChanges
            // from the same two objects, and the result replaces the empty list created above. All
            // three lists then go to SaveUserLogDetails in a single call, so one header covers the
            // whole edit.
            lstEntryData = getRestrictionEntryChanges(NewUserDetails, currentUserData);


            //CreateUserLog add in database
            SaveUserLogDetails(NewUserDetails.UserID, lstLogDetails, lstImageData, lstEntryData, iCompanyId, createdBy,
                iDate, iTime);
        }

        /// <summary>
        /// Persists one edit's audit data. It inserts a header row, reads its identity as the audit
        /// id, then inserts one detail row per list item into the matching table, using the shared
        /// transaction for every statement. Errors are caught here, so the caller cannot tell
        /// whether the log was saved.
        /// </summary>
        private void SaveUserLogDetails(int iUserId,List<UserLogDtls> lstUserLogDtlsFinal, List<UserImageLogDtls> lstImageFinal, List<UserRestrictionEntryLogDtls> lstUserRestrictionEntryLogDtlsFinal, int iCompanyId, int createdBy, int iDate, int iTime)
        {
            // Daily log file name: day, then month, then year, each padded to at least two digits,
            // so the fifth of March gives "0503" followed by the full four-digit year. Both the
            // header trace and the error message go to this file.
            string sLogFile = string.Format("NewUserLog{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
            // Assigns the class's db field for this company, so later code in the class that reads
            // db sees the database picked here.
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            // The three are declared outside try so catch and finally can test them. They stay
            // null when nothing needs saving, which is why both blocks check for null.
            DbConnection dbConnection = null;
            DbTransaction dbTransaction = null;
            DbCommand dbCommand = null;

            try
            {
                // With no changes at all, no connection is opened and no header row is created, so
                // an edit without differences leaves no trace in the tables.
                if (lstUserLogDtlsFinal.Count > 0 || lstImageFinal.Count > 0 || lstUserRestrictionEntryLogDtlsFinal.Count > 0)
                {
                    dbConnection = db.CreateConnection();
                    dbConnection.Open();
                    // All header and detail inserts share this transaction. Either the whole edit
                    // is recorded or, after the rollback below, none of it is.
                    dbTransaction = dbConnection.BeginTransaction();


                    // This trace line is written only when bWriteLog is set. The error line in the
                    // catch block is written regardless.
                    if (bWriteLog) Common.DataStructs.FConvert.LogFile(sLogFile, "NewUser log created with User Id - " + iUserId);

                    // The header insert and "select @@identity" run as one batch, so the scalar
                    // result is the identity generated by this insert. The ids and date/time ints
                    // are formatted straight into the SQL text.
                    string sQuery = string.Format(string.Format("insert into tSec_Users_LogHeader(iUserId,iModifiedDate,iModifiedTime,iCreatedby) values({0},{1},{2},{3});select @@identity", iUserId, iDate, iTime, createdBy));
                    dbCommand = db.GetSqlStringCommand(sQuery);
                    // The command is bound to the connection that owns the transaction, and
                    // ExecuteScalar also receives that transaction, so the header row stays
                    // uncommitted until Commit.
                    dbCommand.Connection = dbConnection;
                    dbCommand.CommandType = CommandType.Text;

                    // iAuditId links every detail row below to this header. Convert.ToInt32 turns
                    // the numeric identity the batch returns into an int.
                    int iAuditId = Convert.ToInt32(db.ExecuteScalar(dbCommand, dbTransaction));


                    //save log details
                    for (int i = 0; i < lstUserLogDtlsFinal.Count; i++)
                    {
                        // The audit id and field id are inlined as numbers, while the old and new
                        // text go through parameters, so quotes or other characters in
                        // user-entered values do not alter the statement.
                        sQuery = string.Format(
                            "insert into tSec_Users_LogDetails(iAuditId,iFieldId,sOldValue,sNewValue) values({0},{1},@oldValue,@newValue);",
                            iAuditId, lstUserLogDtlsFinal[i].FieldId);
                        dbCommand = db.GetSqlStringCommand(sQuery);
                        dbCommand.Connection = dbConnection;
                        dbCommand.CommandType = CommandType.Text;
                        // A null value is stored as an empty string, e.g. a first email address
                        // logs its old value as "".
                        db.AddInParameter(dbCommand, "@oldValue", DbType.String, lstUserLogDtlsFinal[i].OldValue ?? string.Empty);
                        db.AddInParameter(dbCommand, "@newValue", DbType.String, lstUserLogDtlsFinal[i].NewValue ?? string.Empty);
                        db.ExecuteNonQuery(dbCommand, dbTransaction);
                    }

                    //save image details
                    for (int i = 0; i < lstImageFinal.Count; i++)
                    {
                        // Images go to their own table. bIsUser is written as 1 for the photo and
                        // 0 for the signature, following the IsUser flag set in CreateUserLog.
                        sQuery = string.Format(
                            string.Format(
                                "insert into tSec_Users_ImagesLogDetails(iAuditId,bIsUser,bImageOld,bImageNew) values({0},{1},@imageOld,@imageNew);",
                                iAuditId, lstImageFinal[i].IsUser ? 1 : 0));
                        dbCommand = db.GetSqlStringCommand(sQuery);
                        dbCommand.Connection = dbConnection;
                        dbCommand.CommandType = CommandType.Text;
                        // Image bytes are bound as binary parameters. The old value can be null
                        // when the stored user had no image.
                        db.AddInParameter(dbCommand, "@imageOld", DbType.Binary, lstImageFinal[i].OldValue);
                        db.AddInParameter(dbCommand, "@imageNew", DbType.Binary, lstImageFinal[i].NewValue);
                        db.ExecuteNonQuery(dbCommand, dbTransaction);
                    }

                    //save restriction entry log details
                    for (int i = 0; i < lstUserRestrictionEntryLogDtlsFinal.Count; i++)
                    {

                        // Every value of a restriction entry row is inlined into the SQL text
                        // through string formatting, with IsAdd written as 1 or 0. No parameters
                        // are added for this table.
                        sQuery = string.Format(
                            string.Format(
                                @"insert into tSec_Users_RestrictionEntryLogDetails(iAuditId,iMasterTypeId,iOldValue,iNewValue,iEntryOld,iEntryNew,bIsAdd)
                        values({0},{1},{2},{3},{4},{5},{6});",
                                iAuditId, lstUserRestrictionEntryLogDtlsFinal[i].MastertypeId,
                                lstUserRestrictionEntryLogDtlsFinal[i].OldValue,
                                lstUserRestrictionEntryLogDtlsFinal[i].NewValue,
                                lstUserRestrictionEntryLogDtlsFinal[i].OldEntryValue,
                                lstUserRestrictionEntryLogDtlsFinal[i].NewEntryValue,
                                lstUserRestrictionEntryLogDtlsFinal[i].IsAdd ? 1 : 0));

                        dbCommand = db.GetSqlStringCommand(sQuery);
                        dbCommand.Connection = dbConnection;
                        dbCommand.CommandType = CommandType.Text;
                        // Each statement runs with the shared transaction, so if a later row
                        // fails, all earlier rows, including the header, are rolled back together.
                        db.ExecuteNonQuery(dbCommand, dbTransaction);
                    }



                    // Commit is reached only after every header and detail insert has succeeded,
                    // so a partial audit never becomes visible.
                    dbTransaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // The transaction exists only once the connection has opened, so a failure before
                // that point skips the rollback. The exception is logged and not rethrown.
                if (dbTransaction != null) dbTransaction.Rollback();
                Common.DataStructs.FConvert.LogFile(sLogFile, "Error Occur : " + ex.Message);
            }
            finally
            {
                // Disposing the connection runs on every path, including the early path where it
                // was never created and the error path after rollback.
                if (dbConnection != null) dbConnection.Dispose();
            }

        }
    }
}
