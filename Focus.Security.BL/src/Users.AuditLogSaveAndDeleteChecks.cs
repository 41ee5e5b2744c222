/*
 * Reads and writes user-security data for a company database: it builds audit records of
 * restriction changes between two versions of a user, reads those audit headers and details back
 * for display, saves a user inside one transaction, authenticates POS codes, checks login names,
 * and runs count queries that say whether a user is still referenced by transactions,
 * authorizations, views, reports, panels or audit logs. Each public method first sets the shared
 * db field from the company id, so whatever runs next on the same instance uses the most recently
 * chosen company database. Read methods catch failures and return empty results instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;

using Focus.Security.DataStructs;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using System.Linq;




namespace Focus.Security.BL
{
    /// <summary>
    /// Class for handling Users Data
    /// </summary>
    public partial class Users : IUsers
    {
        #region Get Restriction Entry 
        /// <summary>
        /// Compares the permission sets of the new and old user and returns one log row per change.
        /// Master types are split into three groups: present only in new (added), present only in
        /// old (removed), and present in both (compared entry by entry). Example: old types {1,2},
        /// new types {2,3} gives added {3}, removed {1} and common {2}. Only permissions whose
        /// Masters array is non-empty count, so a type with an empty list is treated as absent.
        /// </summary>
        private List<UserRestrictionEntryLogDtls> getRestrictionEntryChanges(UserData objNewUserDetails, UserData objOldUserDetails)
        {
            List<UserRestrictionEntryLogDtls> objListRestrictionEntryLogDtls = new List<UserRestrictionEntryLogDtls>();

            string strOldData = string.Empty;
            string strNewData = string.Empty;

            //Adding New Changes
            MasterPermission[] NewEntry = objNewUserDetails.MasterPermission?.Where(p => p.Masters != null && p.Masters.Length > 0)?.ToArray();
            // The old user's MasterPermission is dereferenced without a null check, so the caller
            // must supply a non-null array for the old details. The new side tolerates null.
            MasterPermission[] OldEntry = objOldUserDetails.MasterPermission.Where(p => p.Masters != null && p.Masters.Length > 0).ToArray();

            // When the new user has no permission array, the new column list stays null, and so do
            // the added, removed and common sets below, so the method returns an empty list.
            int[] arrNewEntryCols = NewEntry?.Select(p => p.MasterType).ToArray();
            int[] arrOldEntryCols = OldEntry != null ? OldEntry.Select(p => p.MasterType).ToArray() : null;
            int[] arrNew = null;
            int[] arrOld = null;
            if (arrOldEntryCols != null)
            {
                // Types in new but not old; Except also removes duplicates.
                arrNew = (arrNewEntryCols != null) ? arrNewEntryCols.Except(arrOldEntryCols).ToArray() : null;
            }
            if (arrNewEntryCols != null)
            {
                // Types in old but not new, which become delete rows.
                arrOld = (arrOldEntryCols != null) ? arrOldEntryCols.Except(arrNewEntryCols).ToArray() : null;
            }

            int[] arrExist = null;
            if (arrNewEntryCols != null)
            {
                // Types present on both sides, whose masters are compared by position further
                // down.
                arrExist = (arrOldEntryCols != null) ? arrOldEntryCols.Intersect(arrNewEntryCols).ToArray() : null;
            }
            MasterPermission[] NewExist = null;

            //--for add restrictions
            MasterPermission[] NewData = null;
            if (arrNew != null)
            {
                // Every master under a newly added type becomes an IsAdd row, with the old fields
                // set to 0 because nothing existed before.
                NewData = objNewUserDetails.MasterPermission?.Where(p => arrNew.Contains(p.MasterType))?.ToArray();
                for (int i = 0; i < (NewData?.Length ?? 0); i++)
                {
                    MasterNType[] masters = NewData[i].Masters;
                    for (int j = 0; j < masters.Length; j++)
                    {
                        objListRestrictionEntryLogDtls.Add(new UserRestrictionEntryLogDtls { MastertypeId = NewData[i].MasterType, UserId = objNewUserDetails.UserID, NewEntryValue = (int)masters[j].Type, NewValue = masters[j].MasterId, OldEntryValue = 0, OldValue = 0, IsAdd = true });
                    }
                }
            }
            //--for delete restrictions
            MasterPermission[] oldData = null;
            if (arrOld != null)
            {
                // Mirror of the add case: each master under a removed type becomes a row with the
                // new fields at 0 and IsAdd false. UserId still comes from the new details.
                oldData = objOldUserDetails.MasterPermission?.Where(p => arrOld.Contains(p.MasterType)).ToArray();
                for (int i = 0; i < (oldData?.Length ?? 0); i++)
                {
                    MasterNType[] masters = oldData[i].Masters;
                    for (int j = 0; j < masters.Length; j++)
                    {
                        objListRestrictionEntryLogDtls.Add(new UserRestrictionEntryLogDtls { MastertypeId = oldData[i].MasterType, UserId = objNewUserDetails.UserID, NewEntryValue = 0, NewValue = 0, OldEntryValue = (int)masters[j].Type, OldValue = masters[j].MasterId, IsAdd = false });
                    }
                }
            }
            //--for both exist
            if (arrExist != null)
            {
                // Selects the new-side permissions for the common types. The old-side partner is
                // looked up one at a time inside the loop.
                NewExist = objNewUserDetails.MasterPermission?.Where(p => arrExist.Contains(p.MasterType)).ToArray();
            }

            for (int i = 0; i < (NewExist?.Length ?? 0); i++)
            {
                int iRowCount = 0;
                int iRestCount = 0;
                bool bIsAdd = false;
                // First() takes the first old permission of this type, so a second old entry with
                // the same MasterType is never compared.
                MasterPermission opm = OldEntry.Where(p => p.MasterType == NewExist[i].MasterType).First();
                MasterNType[] NewData1 = NewExist[i].Masters;
                MasterNType[] OldData1 = opm.Masters;
                // Masters are matched by position, not by id. The shorter list sets how many pairs
                // are compared, and the surplus decides the direction. Example: new has 3 masters
                // and old has 2, so 2 pairs are compared, 1 extra is logged, and bIsAdd is true.
                // Equal lengths give no surplus and bIsAdd false.
                if (NewData1.Length > OldData1.Length)
                {
                    iRowCount = OldData1.Length;
                    iRestCount = NewData1.Length - OldData1.Length;
                    bIsAdd = true;
                }
                else if (OldData1.Length > NewData1.Length)
                {
                    iRowCount = NewData1.Length;
                    iRestCount = OldData1.Length - NewData1.Length;
                    bIsAdd = false;
                }
                else
                {
                    iRowCount = NewData1.Length;
                    iRestCount = 0;
                    bIsAdd = false;
                }
                // Because matching is positional, two lists holding the same masters in a
                // different order still produce change rows.
                for (int j = 0; j < iRowCount; j++)
                {
                    // A different master id at the same position is logged with only NewValue and
                    // OldValue set; the entry fields keep their default values. The row carries
                    // the length-based bIsAdd flag, not a per-entry one.
                    if (NewData1[j].MasterId != OldData1[j].MasterId)
                    {
                        //Added new changes
                        objListRestrictionEntryLogDtls.Add(new UserRestrictionEntryLogDtls { MastertypeId = NewExist[i].MasterType, UserId = objNewUserDetails.UserID, NewValue = NewData1[j].MasterId, OldValue = OldData1[j].MasterId, IsAdd = bIsAdd });
                    }
                    // A change of entry type is logged as a separate row from an id change, so a
                    // position where both the id and the type differ yields two rows.
                    if (NewData1[j].Type != OldData1[j].Type)
                    {
                        objListRestrictionEntryLogDtls.Add(new UserRestrictionEntryLogDtls { MastertypeId = NewExist[i].MasterType, UserId = objNewUserDetails.UserID, NewEntryValue = (int)NewData1[j].Type, OldEntryValue = (int)OldData1[j].Type, IsAdd = bIsAdd });
                    }
                }
                // The surplus entries start at index iRowCount in whichever list is longer.
                // Example: new has 3 and old has 2, so new[2] is logged with OldValue 0. If old is
                // the longer list, the extra old entries are logged with NewValue 0.
                for (int j = 0; j < iRestCount; j++)
                {
                    if (bIsAdd)
                    {
                        //If New has more recordsnd then old Then added new changes
                        objListRestrictionEntryLogDtls.Add(new UserRestrictionEntryLogDtls { MastertypeId = NewExist[i].MasterType, UserId = objNewUserDetails.UserID, NewValue = NewData1[iRowCount + j].MasterId, OldValue = 0, IsAdd = bIsAdd });
                    }
                    else
                    {
                        //If Old has more recordsnd then new Then added deleted changes
                        objListRestrictionEntryLogDtls.Add(new UserRestrictionEntryLogDtls { MastertypeId = NewExist[i].MasterType, UserId = objNewUserDetails.UserID, NewValue = 0, OldValue = OldData1[iRowCount + j].MasterId, IsAdd = bIsAdd });
                    }
                }
            }

            // The list can be empty but is never null.
            return objListRestrictionEntryLogDtls;
        }
        #endregion

        /// <summary>
        /// Retrieves the added and modified user headers
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public UserAuditHeader[] GetUserLogHeader(Int32 iUserId, Int32 iCompanyId)
        {
            // Resets the shared db field to this company's database before any query runs.
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            var conn = db.CreateConnection();
            List<UserAuditHeader> userLogHeaderList = new List<UserAuditHeader>();
            string strSql = string.Empty;
            try
            {
                conn.Open();

                // The date and time are turned into display strings in SQL: style 105 gives
                // dd-mm-yyyy. The table is joined to mSec_Users twice, once for the audited user
                // (U) and once for the creator (U1). These are inner joins, so a header whose user
                // or creator has no row in mSec_Users is left out.
                strSql = string.Format(@"select iAuditId,U.sLoginName,convert(varchar, dbo.IntToDate(tSec_Users_LogHeader.iModifiedDate), 105)  iModifiedDate,dbo.fCore_IntToTime(tSec_Users_LogHeader.iModifiedTime) iModifiedTime,U1.sLoginName sUserName  from tSec_Users_LogHeader
                join mSec_Users U on U.iUserId=tSec_Users_LogHeader.iUserId
                join mSec_Users U1 on U1.iUserId=tSec_Users_LogHeader.iCreatedby
                where tSec_Users_LogHeader.iUserId={0}", iUserId);

                var dbCommand = db.GetSqlStringCommand(strSql);
                var dr = db.ExecuteReader(dbCommand);

                while (dr.Read())
                {
                    // A row that fails conversion is skipped, and the rows around it are still
                    // returned.
                    try
                    {
                        UserAuditHeader audit = new UserAuditHeader();
                        audit.AuditId = Convert.ToInt32(dr["iAuditId"]);
                        audit.UserName = Convert.ToString(dr["sLoginName"]);
                        audit.Date = Convert.ToString(dr["iModifiedDate"]);
                        audit.Time = Convert.ToString(dr["iModifiedTime"]);
                        audit.CreatedBy = Convert.ToString(dr["sUserName"]);
                        userLogHeaderList.Add(audit);
                    }
                    catch (Exception ex)
                    { }
                }
                dr.Close();
            }

            catch (Exception ex)
            {
                // Any failure while opening or reading discards rows already collected, so the
                // caller gets an empty array rather than a partial list.
                conn.Close();
                userLogHeaderList.Clear();
            }

            finally
            {
                // Runs after both the success and failure paths, and closes the connection only if
                // the catch block has not already closed it.
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            return userLogHeaderList.ToArray();
        }

        /// <summary>
        /// To get Audit details for user logs
        /// </summary>
        /// <param name="iAuditId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="iLanguageId"></param>
        /// <returns></returns>
        public UserLogAuditHeader GetUserLogDetails(Int32 iAuditId, Int32 iCompanyId, Int32 iLanguageId = 0)
        {
            // Builds a UserLogAuditHeader from three reads for one audit id: field changes, image
            // changes and restriction-entry changes. A failure in any of them empties both lists,
            // so the method never returns partial data.
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            var conn = db.CreateConnection();
            UserLogAuditHeader uha = new UserLogAuditHeader();
            List<UserAuditDetails> lstUserAuditDetails = new List<UserAuditDetails>();
            List<UserRestrictionEnttryAuditDetails> lstuserRestrictionEntry = new List<UserRestrictionEnttryAuditDetails>();
            try
            {
                Common.DataStructs.EnumUtils.GetEnumMembers(default(UserLogFields), true);
                conn.Open();

                // Field-level changes already hold old and new values as text, keyed by a numeric
                // field id.
                string strSql = string.Format(@"select iFieldId,sOldValue,sNewValue from tSec_Users_LogDetails
                where iAuditId={0}", iAuditId);
                var dbCommand = db.GetSqlStringCommand(strSql);
                var dbReader = db.ExecuteReader(dbCommand);
                while (dbReader.Read())
                {
                    try
                    {
                        UserAuditDetails aud = new UserAuditDetails();
                        aud.FieldId = Convert.ToInt32(dbReader["iFieldId"]);
                        aud.OldValue = Convert.ToString(dbReader["sOldValue"]);
                        aud.NewValue = Convert.ToString(dbReader["sNewValue"]);
                        lstUserAuditDetails.Add(aud);
                    }
                    catch (Exception ex)
                    { }
                }
                dbReader.Close();

                // Image changes are read only through the bIsUser flag, and the image columns are
                // never read. Each row becomes a field entry whose old and new text are both
                // "Changed".
                strSql = string.Format(@"select bIsUser,bImageOld,bImageNew from tSec_Users_ImagesLogDetails
                where iAuditId={0}", iAuditId);
                dbCommand = db.GetSqlStringCommand(strSql);
                dbReader = db.ExecuteReader(dbCommand);
                while (dbReader.Read())
                {
                    try
                    {
                        UserAuditDetails aud = new UserAuditDetails();
                        // A flag of 0 maps to field id 48 (user image); any other value maps to 49
                        // (signature image).
                        if (Convert.ToByte(dbReader["bIsUser"]) == 0)
                        {
                            aud.FieldId = 48;
                            aud.FieldName = "UserImage";
                        }
                        else
                        {
                            aud.FieldId = 49;
                            aud.FieldName = "SignatureImage";
                        }

                        aud.OldValue = "Changed";
                        aud.NewValue = "Changed";
                        lstUserAuditDetails.Add(aud);
                    }
                    catch (Exception ex)
                    { }
                }
                dbReader.Close();

                // Dynamic SQL that turns stored master ids into names. It first gathers the
                // distinct master types that appear in the restriction log, across all audits, and
                // builds each type's table name as 'm' + module + '_' + master name. For each type
                // it adds a CASE branch and a pair of left joins to that table's Language table,
                // aliased OM<id> and NM<id>, limited to the requested language and to rows of that
                // type. So a row of type 7 reads its names from OM7.sName and NM7.sName, and rows
                // of other types fall to the empty-string default. If no types are found, a
                // fallback query filtered on audit id 0 still returns the same column names.
                strSql = string.Format(@"
                                declare @Lang int
                                set @Lang={0}
                                declare @AuditId int
                                set @AuditId={1}

                                declare @MasterTable table (Id int identity(1,1),iMasterTypeId int,sTableName varchar(200))
                                declare @RowCount int=0
                                insert into @MasterTable
                                select distinct RE.iMasterTypeId,'m'+sModule+'_'+cCore_MasterDef.sMasterName from tSec_Users_RestrictionentryLogDetails RE
                                join cCore_MasterDef on  cCore_MasterDef.iMasterTypeId=RE.iMasterTypeId
                                set @RowCount=@@ROWCOUNT
                                declare @oldValueColumn varchar(max)=''
                                declare @oldValuejoin varchar(max)=''
                                declare @NewValueColumn varchar(max)=''
                                declare @NewValuejoin varchar(max)=''


                                declare @loop int=1
                                while @loop <= @RowCount
                                begin
                                  declare @imasterid int=0
                                  declare @sTableName varchar(200)=''
                                  select @imasterid=iMasterTypeId,@sTableName=sTableName from @MasterTable where Id=@loop
                                  set @oldValueColumn =@oldValueColumn + ' when '+cast(@imasterid as varchar(10))+' then OM'+cast(@imasterid as varchar(10))+'.sName '
                                  set @NewValueColumn =@NewValueColumn + ' when '+cast(@imasterid as varchar(10))+' then NM'+cast(@imasterid as varchar(10))+'.sName '
                                  set @oldValuejoin=@oldValuejoin+' left join '+@sTableName+'Language OM'+cast(@imasterid as varchar(10))+' on Rest.iOldValue= OM'+cast(@imasterid as varchar(10))+'.iMasterId and OM'+cast(@imasterid as varchar(10))+'.iLanguageId='+cast(@Lang as varchar(10))+' and Rest.iMasterTypeId='+cast(@imasterid as varchar(10))+''
                                  set @NewValuejoin=@NewValuejoin+' left join '+@sTableName+'Language NM'+cast(@imasterid as varchar(10))+' on Rest.iNewValue= NM'+cast(@imasterid as varchar(10))+'.iMasterId and NM'+cast(@imasterid as varchar(10))+'.iLanguageId='+cast(@Lang as varchar(10))+' and Rest.iMasterTypeId='+cast(@imasterid as varchar(10))+''

                                  set @loop=@loop+1
                                end


                                declare @Query varchar(max)
                                set @Query='select  ML.sCaption,case Rest.iMasterTypeId '+@oldValueColumn+' else '''' end OldValue,
                                                   case Rest.iMasterTypeId '+@NewValueColumn+' else '''' end NewValue,iEntryOld,iEntryNew,case bIsAdd when 0 then ''Remove'' else ''Added'' end [Status]
                                from tSec_Users_RestrictionentryLogDetails Rest
                                join cCore_MasterDef on cCore_MasterDef.iMasterTypeId = Rest.iMasterTypeId
                                join cCore_MasterLanguage ML on ML.iLinkId =cCore_MasterDef.iMasterTypeId and iLinkTypeId=0 and iLanguageId='+cast(@Lang as varchar(10))+'
                                '+(@oldValuejoin + @NewValuejoin)+' 
                                where Rest.iAuditId='+cast(@AuditId as varchar(10))+'
                                '
                                if(@RowCount=0)
								begin
								set @Query='select  '''' sCaption,'''' OldValue,'''' NewValue,iEntryOld,iEntryNew,case bIsAdd when 0 then ''Remove'' else ''Added'' end [Status]
                                from tSec_Users_RestrictionentryLogDetails 
                                where tSec_Users_RestrictionentryLogDetails.iAuditId=0'
								end
                                --print (@Query)
                                exec (@Query)", iLanguageId, iAuditId);



                // The reader yields the caption, the old and new display names, the raw entry
                // values and an 'Added' or 'Remove' status built from bIsAdd.
                dbCommand = db.GetSqlStringCommand(strSql);
                dbReader = db.ExecuteReader(dbCommand);
                while (dbReader.Read())
                {
                    try
                    {
                        UserRestrictionEnttryAuditDetails aud = new UserRestrictionEnttryAuditDetails();
                        aud.MasterName = Convert.ToString(dbReader["sCaption"]);
                        aud.OldValue = Convert.ToString(dbReader["OldValue"]);
                        aud.NewValue = Convert.ToString(dbReader["NewValue"]);
                        // The entry-type numbers iEntryOld and iEntryNew are passed to the caller
                        // as strings in OldAction and NewAction.
                        aud.OldAction = Convert.ToString(dbReader["iEntryOld"]);
                        aud.NewAction = Convert.ToString(dbReader["iEntryNew"]);
                        aud.status = Convert.ToString(dbReader["Status"]);
                        lstuserRestrictionEntry.Add(aud);
                    }
                    catch (Exception ex)
                    { }
                }
                dbReader.Close();

            }
            catch (Exception ex)
            {
                conn.Close();
                lstUserAuditDetails.Clear();
                lstuserRestrictionEntry.Clear();
            }

            finally
            {
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            // Both arrays are always assigned, empty after a failure, so the caller never sees
            // null collections on this header.
            uha.UserAuditDetails = lstUserAuditDetails.ToArray();
            uha.UserRestrictionEnttryDetails = lstuserRestrictionEntry.ToArray();
            return uha;
        }

        /// <summary>
        /// Saves the user
        /// </summary>
        /// <param name="objUserDetails"></param>
        /// <returns>id name pair</returns>
        public IdNamePair SaveUser(UserData objUserDetails, Boolean bPOSUser, Int32 iCompanyId, Int32 iLocationId)
        {
            // Opens a connection and a transaction and delegates the work to the overload that
            // takes them. A thrown exception rolls the transaction back; otherwise it is
            // committed.
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection conn = null;
            DbTransaction tran = null;

            int iSuccess = 0;
            List<int> lstPendingKeys = new List<int>();

            IdNamePair objIdNamePair = null;
            objIdNamePair = new IdNamePair();
            try
            {

                conn = db.CreateConnection();
                conn.Open();
                tran = conn.BeginTransaction();
                // iSuccess is passed by value, so the callee cannot change it here. Only the catch
                // block below can set it negative and cause a rollback. The transaction is passed
                // by ref, so the callee may replace it, and the replaced one is what gets
                // committed or rolled back.
                objIdNamePair = SaveUser(objUserDetails, bPOSUser, conn, ref tran, iSuccess, ref lstPendingKeys, false, iCompanyId, iLocationId);
            }

            catch (Exception ex)
            {
                // On failure the exception message goes back in Name, with ID -1 as the marker the
                // caller can test.
                iSuccess = -1;
                objIdNamePair.ID = -1;
                objIdNamePair.Name = ex.Message;
            }
            finally
            {
                if (tran != null)
                {
                    // Commit or rollback happens in finally, after the result has been built, so
                    // the outcome is fixed before the connection is closed.
                    if (iSuccess >= 0)
                    {
                        tran.Commit();
                    }
                    else
                    {
                        tran.Rollback();
                    }
                }
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            // Any returned name, whether a success name or an error message, is appended with a
            // timestamp to SecuritySave.txt through FConvert.LogFile.
            if (objIdNamePair != null && objIdNamePair.Name != null)
                Common.DataStructs.FConvert.LogFile("SecuritySave.txt", string.Format("{0} : {1}", DateTime.Now, objIdNamePair.Name));
            return objIdNamePair;
        }

        /// <summary>
        /// To Authenticate the user login for POS
        /// </summary>
        /// <param name="strAuthCode"></param>
        /// <returns></returns>
        public Common.DataStructs.IdNamePair Authenticate(string strAuthCode, Int32 iCompId)
        {
            // Uses a local Database rather than the shared field, so this call does not change
            // which company the other methods use.
            Database db = DatabaseWrapper.GetDatabase(iCompId);
            Common.DataStructs.IdNamePair objResult = new Common.DataStructs.IdNamePair();
        
            objResult.ID = 0;
            string sqlCmd = @"select mSec_Users.iUserId, mSec_UsersPOS.iUserType from mSec_Users join mSec_UsersPOS
                                            on mSec_Users.iUserId = mSec_UsersPOS.iUserId
                                            where sAuthenticationCode = @AuthCode";
            DbCommand dbCommand = db.GetSqlStringCommand(sqlCmd);
            // The code is sent as a parameter, and a null code is sent as an empty string.
            db.AddInParameter(dbCommand, "@AuthCode", DbType.String, strAuthCode ?? string.Empty);
            IDataReader dr = db.ExecuteReader(dbCommand);
            // Only the first matching row is read. ID stays 0 when no POS user has this code;
            // otherwise ID is the user id and Tag is the POS user type.
            if (dr.Read())
            {
                objResult.ID = Convert.ToInt32(dr[0]);
                objResult.Tag = Convert.ToInt32(dr[1]);
            }

            dr.Close();
            return objResult;

        }

        /// <summary>
        /// To check the login name
        /// </summary>
        /// <param name="strLoginName"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public Boolean CheckLoginName(string strLoginName, Int32 iCompanyId)
        {
            // Returns true when the login name is taken, comparing case-insensitively by
            // upper-casing both sides.
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            Int32 iUserId = 0;
            DbCommand dbCommand = null;

            try
            {
                string strSql = "select iUserId from mSec_Users where upper(sLoginName) =@LoginName";
                dbCommand = db.GetSqlStringCommand(strSql);
                db.AddInParameter(dbCommand, "@LoginName", DbType.String, strLoginName.ToUpper());
                // ExecuteScalar returns null when no row matches, and Convert.ToInt32 turns that
                // into 0, so 0 means the name is not found.
                iUserId = Convert.ToInt32(db.ExecuteScalar(dbCommand));

                // The literal name "Users & Groups" reports true even when no user row has it, so
                // that name always counts as taken.
                if (strLoginName == "Users & Groups" && iUserId == 0)
                {
                    return true;
                }
                else if (iUserId > 0)
                {
                    return true;
                }

                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                // On error the message is kept in m_strCatchError and the method answers false,
                // the same answer as "name not found".
                m_strCatchError = ex.Message;
                return false;
            }
            finally
            {
                if (dbCommand.Connection.State == ConnectionState.Open)
                {
                    dbCommand.Connection.Close();
                }
            }
        }

        public Boolean CanAutorizedUserDeleted(Int32 iUserId, Int32 iCompanyId)
        {
            // Returns true for every input, without reading the database.
            return true;
        }

        #region Midel  Functions

        /// <summary>
        /// To Check User can be deleted
        /// </summary>
        /// <param name="iUserId"></param>
        /// <returns></returns>
        public Boolean CanUserBeDeleted(Int32 iUserId, Int32 iCompanyId)
        {
            // Returns true only when the user appears at least once as an individual (bRole = 0)
            // budget authorizer in tCore_BudgetAuthUser; a count of 0 returns false.
            string sSql = string.Empty;
            DbCommand dbCommand = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            sSql = string.Format("select COUNT(1) from tCore_BudgetAuthUser where bRole = 0 AND iRoleOrUserId = {0}", iUserId);
            dbCommand = db.GetSqlStringCommand(sSql);
            if (Convert.ToInt32(db.ExecuteScalar(dbCommand)) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// To Validate is user has transcations
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        private Boolean IfUserHasTransactions(Int32 iUserId, Int32 iCompanyId)
        {
            string sSql = string.Empty;
            DbCommand dbCommand = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            // Table names carry a company suffix from FConvert.GetSuffix, so each company's
            // transaction headers are counted separately. Any header row created by this user
            // makes the result true.
            sSql = string.Format("select count(*) from tCore_Header{0} where iUserId = {1}", Common.DataStructs.FConvert.GetSuffix(iCompanyId), iUserId);
            dbCommand = db.GetSqlStringCommand(sSql);
            if (Convert.ToInt32(db.ExecuteScalar(dbCommand)) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// To Validate is user has pending authorization
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        private Boolean IfUserHasPendingAuth(Int32 iUserId, Int32 iCompanyId)
        {
            // Checks two sources and stops at the first that finds something.
            string sSql = string.Empty;
            string suffix = Common.DataStructs.FConvert.GetSuffix(iCompanyId);
            DbCommand dbCommand = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            // First source: transaction authorizations assigned to this user individually (bRole =
            // 0) and still at status 0.
            sSql = string.Format("select count(*) from tCore_TransAuthUsers{0} where bRole = 0 and iRoleOrUserId = {1} and iStatus = 0", suffix, iUserId);
            dbCommand = db.GetSqlStringCommand(sSql);
            bool bHasPendingAuth = Convert.ToInt32(db.ExecuteScalar(dbCommand)) > 0;
            if (!bHasPendingAuth)
            {
                // Second source, queried only when the first count is 0: authorization definitions
                // that select this user, with selection flag 0, by id. The same suffix is used for
                // both joined tables.
                sSql = string.Format(@"select count(1)   from mCore_AuthorizationDetails{0} a join mCore_AuthorizationUserSelection{1} b on a.iAuthorizationDetailId = b.iAuthorizationDetailId
                                     where iUserSelectionFlag = 0 and iUserOrRoleOrDesignationId =  {2}", suffix, suffix, iUserId);
                dbCommand = db.GetSqlStringCommand(sSql);
                bHasPendingAuth = Convert.ToInt32(db.ExecuteScalar(dbCommand)) > 0;
            }
            return bHasPendingAuth;
        }

        /// <summary>
        /// To Validate is user has views
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        private Boolean IfUserHasViews(Int32 iUserId, Int32 iCompanyId)
        {
            string sSql = string.Empty;
            DbCommand dbCommand = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            // True when the user is assigned to at least one voucher view in this company's
            // cCore_VoucherViewUsers table.
            sSql = string.Format("select count(*) from cCore_VoucherViewUsers{0} where iUserId = {1}", Common.DataStructs.FConvert.GetSuffix(iCompanyId), iUserId);
            dbCommand = db.GetSqlStringCommand(sSql);
            if (Convert.ToInt32(db.ExecuteScalar(dbCommand)) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// To Validate the user has reports or not
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        private Boolean IfUserHasReports(Int32 iUserId, Int32 iCompanyId)
        {
            string sSql = string.Empty;
            DbCommand dbCommand = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            // True when this company's cCore_Reports holds at least one report whose creator is
            // this user.
            sSql = string.Format("select count(*) FROM cCore_Reports{0} where iCreatedBy = {1}", Common.DataStructs.FConvert.GetSuffix(iCompanyId), iUserId);
            dbCommand = db.GetSqlStringCommand(sSql);
            if (Convert.ToInt32(db.ExecuteScalar(dbCommand)) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// To Validate user has panel or not
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        private Boolean IfUserHasPanel(Int32 iUserId, Int32 iCompanyId)
        {
            string sSql = string.Empty;
            DbCommand dbCommand = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            // True when the user is linked to at least one voucher panel in this company's
            // cCore_VoucherPanelUser table.
            sSql = string.Format("select count(*) FROM cCore_VoucherPanelUser{0} where iUserId = {1}", Common.DataStructs.FConvert.GetSuffix(iCompanyId), iUserId);
            dbCommand = db.GetSqlStringCommand(sSql);
            if (Convert.ToInt32(db.ExecuteScalar(dbCommand)) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// To Validate user has audit log or not
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        private Boolean IfUserHasAuditLog(Int32 iUserId, Int32 iCompanyId)
        {
            string sSql = string.Empty;
            DbCommand dbCommand = null;
            db = DatabaseWrapper.GetDatabase(iCompanyId);
            // Counts transaction audit entries made in sessions where this user logged in without
            // failure; a null bFailed counts as not failed. Any such entry returns true.
            sSql = string.Format("select count(*) from tCore_TransAuditLog{0} where iSessionId in (select iSessionId from tSec_UserLog where iUserId = {1} and ISNULL(bFailed, 0) = 0)", Common.DataStructs.FConvert.GetSuffix(iCompanyId), iUserId);
            dbCommand = db.GetSqlStringCommand(sSql);
            if (Convert.ToInt32(db.ExecuteScalar(dbCommand)) <= 0)
            {
                return false;
            }
            return true;
        }

        #endregion //Midel Functions
    }
}
