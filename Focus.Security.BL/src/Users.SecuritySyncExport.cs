/*
 * Exports password policies, profiles, roles and users that a destination location has not yet
 * received, writes them to one XML file and returns, for each of the four data types, the highest
 * exported id per location. SecuritySyncExport first collects every location used in the four
 * security tables. It then turns each incoming status entry into SQL fragments: "id above last max
 * id" terms for new rows and "changed since last sent" terms for edited rows. The fragments are
 * joined into one UNION query over the full-joined tables, whose four id columns fill four id
 * lists, and ids that failed earlier are added to the same lists. Each list is then loaded into an
 * ExportSecurity object, policies directly and the rest through Roles and GetUsers, and the
 * per-location maxima become the returned statuses.
 */
using Focus.Security.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Focus.Security.BL
{
    public partial class Users : IUsers
    {
        /// <summary>
        /// <returns>SyncStatus</returns>
        /// Exports the Security data
        /// </summary>
        public Focus.Common.DataStructs.SyncStatus[] SecuritySyncExport(Focus.Common.DataStructs.SyncStatus[] arrSyncStatus, int iStartDate, int iStartTime, int iEndDate, int iEndTime, int iSourceLocId, int iDestinationLocId, ref string strErrorMsg, string strExportPath, long iLastSentDate, int iCompanyId)
        {
            // This local db shadows the class field of the same name inside the method, so every
            // unqualified db below is the local handle and only the explicit this.db reaches the
            // field.
            Database db = null;
            DbCommand cmd = null;
            // dr is reused for every reader in turn, and each use ends with Close before dr is
            // assigned the next reader.
            IDataReader dr = null;
            // exportSecurity is the object serialized at the end; its four arrays are set one at a
            // time as each data type is loaded, in the order policy, profile, role, user.
            ExportSecurity exportSecurity = new ExportSecurity();
            // role is used only for its GetProfiles and LoadRoles calls, each given a finished SQL
            // text and the company id.
            Roles role = new Roles();
            // data is replaced by a new PasswordPolicyData for every policy row read, so each
            // entry added to passwordPolicy is a separate instance.
            PasswordPolicyData data = new PasswordPolicyData();
            List<int> exportFaildLocations = new List<int>();
            // locations ends up holding each positive location from the four tables once, in the
            // order first met: users, profiles, password policies, then roles. That order carries
            // into the user location filter built later.
            List<int> locations = new List<int>();
            // The four id lists are filled from the batch query and from previously failed ids.
            // Each holds an id at most once, and its order sets the order of the matching IN list
            // and of the exported array.
            List<int> roleids = new List<int>();
            List<int> PasswordPolicyIds = new List<int>();
            List<int> userids = new List<int>();
            List<int> profileIds = new List<int>();
            // detailLocations is not deduplicated, since every status detail of every entry
            // appends its location, so the same location can appear several times.
            List<int> detailLocations = new List<int>();
            // securityExportStatuss is the return value. It gains one entry per data type that is
            // reached before any exception, always in the order policy, profile, role, user.
            List<Focus.Common.DataStructs.SyncStatus> securityExportStatuss = new List<Focus.Common.DataStructs.SyncStatus>();
            List<PasswordPolicyData> passwordPolicy = new List<PasswordPolicyData>();
            // syncStatus gathers the per-location details of one data type. ToArray copies it into
            // that type's status entry, and only then is the list cleared for the next type, so
            // earlier entries keep their own arrays.
            List<Focus.Common.DataStructs.SyncStatusDetails> syncStatus = new List<Focus.Common.DataStructs.SyncStatusDetails>();
            StringBuilder sbWhere = new StringBuilder();
            StringBuilder sbCondition = new StringBuilder();
            // sbWhere1 builds the location IN list for the user query. It is opened only when the
            // batch query runs and is closed in the step after the failed ids are merged.
            StringBuilder sbWhere1 = new StringBuilder();
            // sbTransfers accumulates every SELECT of the batch query together with its UNION
            // separators, across all data types, and runs once after the second pass.
            StringBuilder sbTransfers = new StringBuilder();
            // strSQL carries the four location queries; strPasswordPolicy carries every SQL text
            // built later, from the per-id policy reads to the profile, role and user queries.
            string strSQL = string.Empty;
            string strPasswordPolicy = string.Empty;
            // Both stay 0 when their date argument is 0. Every use of them sits behind the same
            // date test, so 0 never reaches the SQL as a bound.
            long iStartDateTime = 0;
            long iEndDateTime = 0;
            // iLocationId is scratch space for one row at a time in the four location reads.
            int iLocationId = 0;
            int bNew = 0;

            try
            {
                // The instance connection is used for the password-policy reads. The local db
                // below is used for every other query. Both come from the same company.
                this.db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                // Date 0 means no lower bound. Date and time are combined into one integer
                // date-time in the calendar in use, and that value is compared with
                // dbo.fCore_DateTimeToInt in SQL.
                if (iStartDate > 0)
                {
                    // IntToDate turns the integer start date into a Date in the calendar held by
                    // m_objCalType, so the bound uses the same calendar as the rest of the class.
                    Focus.Common.DataStructs.Date objTempDate = new Focus.Common.DataStructs.Date(m_objCalType).IntToDate(iStartDate);
                    // Time.IntToTime(iStartTime).TimeOfDay supplies the offset within the day. It
                    // is added to the date, wrapped in an FDateTime for the same calendar, and
                    // explicitly converted to the long that the SQL compares against.
                    iStartDateTime = (long)(new Focus.Common.DataStructs.FDateTime(objTempDate.Add(Focus.Common.DataStructs.Time.IntToTime(iStartTime).TimeOfDay), m_objCalType));
                }

                // Date 0 means no upper bound.
                if (iEndDate > 0)
                {
                    // The end bound is built the same way from iEndDate and iEndTime.
                    Focus.Common.DataStructs.Date objTempDate = new Focus.Common.DataStructs.Date(m_objCalType).IntToDate(iEndDate);
                    iEndDateTime = (long)(new Focus.Common.DataStructs.FDateTime(objTempDate.Add(Focus.Common.DataStructs.Time.IntToTime(iEndTime).TimeOfDay), m_objCalType));
                }

                // The file name is appended directly to the given path, so strExportPath must
                // already end with a directory separator.
                strExportPath = string.Format("{0}ExportSecurity.xml", strExportPath);

                // GetDatabase is called again with the same company id, this time into the local
                // db that the location reads and the batch query use.
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                // isnull turns a missing location into 0, so Convert.ToInt32 never meets DBNull,
                // and the positive test below then drops that 0.
                strSQL = string.Format(@"SELECT isnull(iLocationId, 0) from mSec_Users");
                cmd = db.GetSqlStringCommand(strSQL);
                dr = db.ExecuteReader(cmd);

                // Every distinct positive location found in the four security tables is collected.
                // A status detail for a location outside this list is ignored when the filters are
                // built.
                while (dr.Read())
                {
                    // The value is converted once into iLocationId, so the positive test and the
                    // duplicate test both use the same number.
                    iLocationId = Convert.ToInt32(dr[0]);
                    // Together these tests keep 0, negative values and repeats out of the list.
                    // For example, rows 3, 0, 3, 5 add only 3 and 5.
                    if (iLocationId > 0 && !locations.Contains(iLocationId))
                    {
                        locations.Add(Convert.ToInt32(dr[0]));
                    }  
                }
                // The reader is closed before dr is reassigned to the next table's query, so only
                // one reader is open at a time.
                dr.Close();

                // Profile locations are read second; any location not seen among users is appended
                // after the user locations.
                strSQL = string.Format(@"SELECT isnull(iLocationId, 0) from mSec_ProfileHeader");
                cmd = db.GetSqlStringCommand(strSQL);
                dr = db.ExecuteReader(cmd);

                while (dr.Read())
                {
                    iLocationId = Convert.ToInt32(dr[0]);
                    if (iLocationId > 0 && !locations.Contains(iLocationId))
                    {
                        locations.Add(Convert.ToInt32(dr[0]));
                    }
                }
                dr.Close();

                // Password-policy locations come third, in the same way.
                strSQL = string.Format(@"SELECT isnull(iLocationId, 0) from mSec_PasswordPolicy");
                cmd = db.GetSqlStringCommand(strSQL);
                dr = db.ExecuteReader(cmd);

                while (dr.Read())
                {
                    iLocationId = Convert.ToInt32(dr[0]);
                    if (iLocationId > 0 && !locations.Contains(iLocationId))
                    {
                        locations.Add(Convert.ToInt32(dr[0]));
                    }
                }
                dr.Close();

                // Role locations come last. After this read, the list is complete, and every later
                // pass checks each status detail against it.
                strSQL = string.Format(@"SELECT isnull(iLocationId, 0) from mSec_RoleHeader");
                cmd = db.GetSqlStringCommand(strSQL);
                dr = db.ExecuteReader(cmd);

                while (dr.Read())
                {
                    iLocationId = Convert.ToInt32(dr[0]);
                    if (iLocationId > 0 && !locations.Contains(iLocationId))
                    {
                        locations.Add(Convert.ToInt32(dr[0]));
                    }
                }
                dr.Close();

                // Both builders are replaced with fresh ones, so the first pass starts from empty
                // text.
                sbWhere = new StringBuilder();
                sbCondition = new StringBuilder();

                // First pass: builds combined id and edit filters across all data types. sbWhere
                // is rebuilt in the second pass; sbCondition is rebuilt only for types marked
                // bEdited, and for any other type the value from this pass is carried forward.
                // With a null or empty status array, both stay empty.
                if (arrSyncStatus != null && arrSyncStatus.Length != 0)
                {
                    // In this pass, these two collect terms from every entry, so terms for all
                    // four tables end up in a single OR chain rather than one chain per type.
                    StringBuilder sbWhereLoc = new StringBuilder();
                    StringBuilder sbWhereSyncLoc = new StringBuilder();

                    for (int iDocIndex = 0; iDocIndex < arrSyncStatus.Length; iDocIndex++)
                    {
                        // An entry whose details are null or empty adds no terms for its table.
                        if (arrSyncStatus[iDocIndex].arrSyncStatusDetails != null && arrSyncStatus[iDocIndex].arrSyncStatusDetails.Length != 0)
                        {
                            // Each detail describes one location, carrying that location's last
                            // max id and last sent date-time.
                            for (int iLocIndex = 0; iLocIndex < arrSyncStatus[iDocIndex].arrSyncStatusDetails.Length; iLocIndex++)
                            {
                                if (locations.Contains(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId))
                                {
                                    // The array index, not iDocumentType, picks the table alias.
                                    // Any index past 3 adds nothing.
                                    switch (iDocIndex)
                                    {
                                        case 0:
                                            // Only the sign of the detail's own location decides
                                            // which term shape is used: above 0 the terms are
                                            // pinned to that location, otherwise they are not.
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                // For a positive location, a row counts as new only
                                                // if its id is above the last max id sent for that
                                                // same location. For example, with iMaxId 40 and
                                                // location 3, the term is (PwdPolicy.iPwdPolicyId >
                                                // 40 AND PwdPolicy.iLocationId = 3). Terms for
                                                // several locations are joined with OR.
                                                sbWhereLoc.Append(string.Format(" {0} (PwdPolicy.iPwdPolicyId > {1} AND PwdPolicy.iLocationId = {2})", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId), Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId)));
                                                // A row counts as edited when its created and
                                                // modified stamps differ and it was either received
                                                // by sync or modified at or after the last sent
                                                // date-time for that location.
                                                sbWhereSyncLoc.Append(string.Format(" {2} ((PwdPolicy.iCreatedDate <> PwdPolicy.iModifiedDate OR PwdPolicy.iCreatedTime <> PwdPolicy.iModifiedTime) AND (PwdPolicy.iSyncReceivedDate >= {0} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(PwdPolicy.iModifiedDate)+' '+ dbo.fCore_IntToTime(PwdPolicy.iModifiedTime)) >= {0}) AND PwdPolicy.iLocationId = {1})", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId, sbWhereSyncLoc.Length == 0 ? "" : "OR"));
                                            }
                                            else
                                            {
                                                // A detail with location 0 or below still passes the
                                                // locations check only if 0 is in the list, and the
                                                // loader above never adds 0. When it does apply, the
                                                // term matches ids above the max across every
                                                // location.
                                                sbWhereLoc.Append(string.Format(" {0} PwdPolicy.iPwdPolicyId > {1}", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId)));
                                                // This is the same edit test as in the positive
                                                // branch but without the location clause, so it
                                                // applies to rows at any location.
                                                sbWhereSyncLoc.Append(string.Format(" {1} ((PwdPolicy.iCreatedDate <> PwdPolicy.iModifiedDate OR PwdPolicy.iCreatedTime <> PwdPolicy.iModifiedTime) AND (PwdPolicy.iSyncReceivedDate >= {0} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(PwdPolicy.iModifiedDate)+' '+ dbo.fCore_IntToTime(PwdPolicy.iModifiedTime)) >= {0}))", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, sbWhereSyncLoc.Length == 0 ? "" : "OR"));
                                            }
                                            break;
                                        // Profile terms use the same two shapes as case 0, on
                                        // ProfileHeader with iProfileId as the id.
                                        case 1:
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} (ProfileHeader.iProfileId > {1} AND ProfileHeader.iLocationId = {2})", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId), Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId)));
                                                sbWhereSyncLoc.Append(string.Format(" {2} ((ProfileHeader.iCreatedDate <> ProfileHeader.iModifiedDate OR ProfileHeader.iCreatedTime <> ProfileHeader.iModifiedTime) AND (ProfileHeader.iSyncReceivedDate >= {0} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(ProfileHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(ProfileHeader.iModifiedTime)) >= {0}) AND ProfileHeader.iLocationId = {1})", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId, sbWhereSyncLoc.Length == 0 ? "" : "OR"));
                                            }
                                            else
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} ProfileHeader.iProfileId > {1}", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId)));
                                                sbWhereSyncLoc.Append(string.Format(" {1} ((ProfileHeader.iCreatedDate <> ProfileHeader.iModifiedDate OR ProfileHeader.iCreatedTime <> ProfileHeader.iModifiedTime) AND (ProfileHeader.iSyncReceivedDate >= {0} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(ProfileHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(ProfileHeader.iModifiedTime)) >= {0}))", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, sbWhereSyncLoc.Length == 0 ? "" : "OR"));
                                            }
                                            break;
                                        // Role terms use the same shapes, on RoleHeader with
                                        // iRoleId as the id.
                                        case 2:
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} (RoleHeader.iRoleId > {1} AND RoleHeader.iLocationId = {2})", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId), Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId)));
                                                sbWhereSyncLoc.Append(string.Format(" {2} ((RoleHeader.iCreatedDate <> RoleHeader.iModifiedDate OR RoleHeader.iCreatedTime <> RoleHeader.iModifiedTime) AND (RoleHeader.iSyncReceivedDate >= {0} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(RoleHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(RoleHeader.iModifiedTime)) >= {0}) AND RoleHeader.iLocationId = {1})", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId, sbWhereSyncLoc.Length == 0 ? "" : "OR"));
                                            }
                                            else
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} RoleHeader.iRoleId > {1}", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId)));
                                                sbWhereSyncLoc.Append(string.Format(" {1} ((RoleHeader.iCreatedDate <> RoleHeader.iModifiedDate OR RoleHeader.iCreatedTime <> RoleHeader.iModifiedTime) AND (RoleHeader.iSyncReceivedDate >= {0} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(RoleHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(RoleHeader.iModifiedTime)) >= {0}))", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, sbWhereSyncLoc.Length == 0 ? "" : "OR"));
                                            }
                                            break;
                                        // User terms use the same shapes, on Users with iUserId as
                                        // the id.
                                        case 3:
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} (Users.iUserId > {1} AND Users.iLocationId = {2})", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId), Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId)));
                                                sbWhereSyncLoc.Append(string.Format(" {2} ((Users.iCreatedDate <> Users.iModifiedDate OR Users.iCreatedTime <> Users.iModifiedTime) AND (Users.iSyncReceivedDate >= {0} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(Users.iModifiedDate)+' '+ dbo.fCore_IntToTime(Users.iModifiedTime)) >= {0}) AND Users.iLocationId = {1})", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId, sbWhereSyncLoc.Length == 0 ? "" : "OR"));
                                            }
                                            else
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} Users.iUserId > {1}", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId)));
                                                sbWhereSyncLoc.Append(string.Format(" {1} ((Users.iCreatedDate <> Users.iModifiedDate OR Users.iCreatedTime <> Users.iModifiedTime) AND (Users.iSyncReceivedDate >= {0} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(Users.iModifiedDate)+' '+ dbo.fCore_IntToTime(Users.iModifiedTime)) >= {0}))", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, sbWhereSyncLoc.Length == 0 ? "" : "OR"));
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // Filters are wrapped in parentheses so that their OR terms stay grouped when
                    // AND is placed around them.
                    if (sbWhereLoc.Length > 0)
                    {
                        sbWhere.Append(string.Format("({0})", sbWhereLoc));
                    }

                    if (sbWhereSyncLoc.Length > 0)
                    {
                        sbCondition.Append(string.Format("({0})", sbWhereSyncLoc));
                    }
                }

                // bNew is compared with bModifiedDiffLoc in the destination-owned edit query. It
                // is 0 when source and destination are the same location and 1 otherwise.
                if (iSourceLocId == iDestinationLocId)
                {
                    bNew = 0;
                }
                else
                {
                    bNew = 1;
                }

                // These three hold the per-type fragments: the start bound, the end bound and the
                // never-edited test. Each is reset before a type's query is built.
                StringBuilder sbStartDate = new StringBuilder();
                StringBuilder sbEndDate = new StringBuilder();
                StringBuilder sbEditedDates = new StringBuilder();

                // Second pass over the same status array. Each entry marked bNew adds a query for
                // new records, and each entry marked bEdited adds a query for edited records. The
                // array index decides the data type: 0 is password policy, 1 is profile, 2 is role
                // and 3 is user. Callers must keep that order.
                for (int iDocIndex = 0; iDocIndex < arrSyncStatus.Length; iDocIndex++)
                {
                    // This is the entry's own bNew flag, not the local int bNew computed above.
                    if (arrSyncStatus[iDocIndex].bNew)
                    {
                        // A fresh builder per entry keeps this type's id terms apart from those of
                        // the other types.
                        StringBuilder sbWhereLoc = new StringBuilder();
                       
                        // sbWhere is rebuilt per data type, so the id filter from the first pass
                        // is thrown away here. Only this type's "id > last max id" terms reach its
                        // new-record query.
                        sbWhere = new StringBuilder();
                        // The date fragments are reset so that a bound written for the previous
                        // type's table never appears in this type's query.
                        sbStartDate = new StringBuilder();
                        sbEndDate = new StringBuilder();
                        sbEditedDates = new StringBuilder();
                        
                        // With null or empty details, sbWhere stays empty. The query then keeps
                        // every never-edited row inside the date window that is not at the
                        // destination, with no id limit.
                        if (arrSyncStatus[iDocIndex].arrSyncStatusDetails != null && arrSyncStatus[iDocIndex].arrSyncStatusDetails.Length != 0)
                        {
                            for (int iLocIndex = 0; iLocIndex < arrSyncStatus[iDocIndex].arrSyncStatusDetails.Length; iLocIndex++)
                            {
                                // This is the same location check as in the first pass, so only a
                                // location some local table uses gets an id term.
                                if (locations.Contains(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId))
                                {
                                    switch (iDocIndex)
                                    {                                
                                        case 0:                                  
                                            // Example: details for locations 3 and 5 with max ids
                                            // 40 and 12 build "(PwdPolicy.iPwdPolicyId > 40 AND
                                            // PwdPolicy.iLocationId = 3) OR
                                            // (PwdPolicy.iPwdPolicyId > 12 AND
                                            // PwdPolicy.iLocationId = 5)", so each location
                                            // resumes from its own last id.
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} (PwdPolicy.iPwdPolicyId > {1} AND PwdPolicy.iLocationId = {2})", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId), Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId)));
                                            }
                                            else
                                            {
                                                // A detail at location 0 or below that passes the
                                                // check adds an id term with no location clause, so
                                                // it compares against ids at every location.
                                                sbWhereLoc.Append(string.Format(" {0} PwdPolicy.iPwdPolicyId > {1}", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId)));
                                            }
                                            break;
                                        case 1:
                                            // Profile id terms are built exactly as in case 0, on
                                            // ProfileHeader.
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} (ProfileHeader.iProfileId > {1} AND ProfileHeader.iLocationId = {2})", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId), Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId)));
                                            }
                                            else
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} ProfileHeader.iProfileId > {1}", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId)));
                                            }
                                            break;
                                        case 2:
                                            // Role id terms are built exactly as in case 0, on
                                            // RoleHeader.
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} (RoleHeader.iRoleId > {1} AND RoleHeader.iLocationId = {2})", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId), Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId)));
                                            }
                                            else
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} RoleHeader.iRoleId > {1}", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId)));
                                            }
                                            break;
                                        case 3:
                                            // User id terms are built exactly as in case 0, on
                                            // Users.
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} (Users.iUserId > {1} AND Users.iLocationId = {2})", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId), Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId)));
                                            }
                                            else
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} Users.iUserId > {1}", sbWhereLoc.Length == 0 ? "" : "OR", Convert.ToInt32(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iMaxId)));
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }

                        // The wrapped chain becomes the first WHERE condition of this type's
                        // new-record query. When no terms were built, sbWhere stays empty and
                        // contributes nothing.
                        if (sbWhereLoc.Length > 0)
                        {
                            sbWhere.Append(string.Format("({0})", sbWhereLoc));
                        }

                        // The switch writes the created-date window and the never-edited test for
                        // this type's own table only.
                        switch (iDocIndex)
                        {
                            case 0:
                                // The row's created date-time is compared with the combined start
                                // bound, so only records created at or after that moment count as
                                // new.
                                if (iStartDate > 0)
                                {
                                    // Every data type prefixes AND here.
                                    sbStartDate.Append(string.Format("AND dbo.fCore_DateTimeToInt( dbo.IntToDate(PwdPolicy.iCreatedDate)+' '+ dbo.fCore_IntToTime(PwdPolicy.iCreatedTime)) >= {0}", iStartDateTime));
                                }

                                // The end bound is inclusive, so a row created exactly at
                                // iEndDateTime is kept.
                                if (iEndDate > 0)
                                {
                                    sbEndDate.Append(string.Format("AND dbo.fCore_DateTimeToInt( dbo.IntToDate(PwdPolicy.iCreatedDate)+' '+ dbo.fCore_IntToTime(PwdPolicy.iCreatedTime)) <= {0} ", iEndDateTime));
                                }

                                // New records are those never edited, so their created and
                                // modified date-times must be equal. This separates the new-record
                                // query from the edited-record query, which requires the stamps to
                                // differ.
                                sbEditedDates.Append(string.Format("{0} (dbo.fCore_DateTimeToInt( dbo.IntToDate(PwdPolicy.iCreatedDate)+' '+ dbo.fCore_IntToTime(PwdPolicy.iCreatedTime)) = dbo.fCore_DateTimeToInt( dbo.IntToDate(PwdPolicy.iModifiedDate)+' '+ dbo.fCore_IntToTime(PwdPolicy.iModifiedTime)) )", sbWhere.Length > 0 ? "AND" : ""));
                                break;
                            case 1:
                                // Profiles get the same created-date window and never-edited test,
                                // on ProfileHeader.
                                if (iStartDate > 0)
                                {
                                    sbStartDate.Append(string.Format("AND dbo.fCore_DateTimeToInt( dbo.IntToDate(ProfileHeader.iCreatedDate)+' '+ dbo.fCore_IntToTime(ProfileHeader.iCreatedTime)) >= {0}", iStartDateTime));
                                }

                                if (iEndDate > 0)
                                {
                                    sbEndDate.Append(string.Format("AND dbo.fCore_DateTimeToInt( dbo.IntToDate(ProfileHeader.iCreatedDate)+' '+ dbo.fCore_IntToTime(ProfileHeader.iCreatedTime)) <= {0} ", iEndDateTime));
                                }

                                // As in case 0, the leading AND is written only when sbWhere has
                                // text. With no id terms, the WHERE clause begins directly with
                                // this test and stays valid SQL.
                                sbEditedDates.Append(string.Format("{0} (dbo.fCore_DateTimeToInt( dbo.IntToDate(ProfileHeader.iCreatedDate)+' '+ dbo.fCore_IntToTime(ProfileHeader.iCreatedTime)) = dbo.fCore_DateTimeToInt( dbo.IntToDate(ProfileHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(ProfileHeader.iModifiedTime)) )", sbWhere.Length > 0 ? "AND" : ""));
                                break;
                            case 2:
                                // Roles get the same fragments, on RoleHeader.
                                if (iStartDate > 0)
                                {
                                    sbStartDate.Append(string.Format("AND dbo.fCore_DateTimeToInt( dbo.IntToDate(RoleHeader.iCreatedDate)+' '+ dbo.fCore_IntToTime(RoleHeader.iCreatedTime)) >= {0}", iStartDateTime));
                                }

                                if (iEndDate > 0)
                                {
                                    sbEndDate.Append(string.Format("AND dbo.fCore_DateTimeToInt( dbo.IntToDate(RoleHeader.iCreatedDate)+' '+ dbo.fCore_IntToTime(RoleHeader.iCreatedTime)) <= {0} ", iEndDateTime));
                                }

                                sbEditedDates.Append(string.Format("{0} (dbo.fCore_DateTimeToInt( dbo.IntToDate(RoleHeader.iCreatedDate)+' '+ dbo.fCore_IntToTime(RoleHeader.iCreatedTime)) = dbo.fCore_DateTimeToInt( dbo.IntToDate(RoleHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(RoleHeader.iModifiedTime)) )", sbWhere.Length > 0 ? "AND" : ""));
                                break;
                            case 3:
                                // Users get the same fragments, on Users.
                                if (iStartDate > 0)
                                {
                                    sbStartDate.Append(string.Format("AND dbo.fCore_DateTimeToInt( dbo.IntToDate(Users.iCreatedDate)+' '+ dbo.fCore_IntToTime(Users.iCreatedTime)) >= {0}", iStartDateTime));
                                }

                                if (iEndDate > 0)
                                {
                                    sbEndDate.Append(string.Format("AND dbo.fCore_DateTimeToInt( dbo.IntToDate(Users.iCreatedDate)+' '+ dbo.fCore_IntToTime(Users.iCreatedTime)) <= {0} ", iEndDateTime));
                                }

                                sbEditedDates.Append(string.Format("{0} (dbo.fCore_DateTimeToInt( dbo.IntToDate(Users.iCreatedDate)+' '+ dbo.fCore_IntToTime(Users.iCreatedTime)) = dbo.fCore_DateTimeToInt( dbo.IntToDate(Users.iModifiedDate)+' '+ dbo.fCore_IntToTime(Users.iModifiedTime)) )", sbWhere.Length > 0 ? "AND" : ""));
                                break;
                            default:
                                break;
                        }

                        // All four security tables are full-joined so that a record is found
                        // even when it has no link to the others. A missing side comes back as
                        // 0 through isnull, and the reader below skips 0 ids. Every row must
                        // also belong to a location other than the destination, so records
                        // that came from the destination are not sent back.
                        sbTransfers.Append(string.Format(@"SELECT isnull(PwdPolicy.iPwdPolicyId, 0) [PasswordPolicyId], isnull(ProfileHeader.iProfileId, 0) [ProfileId], isnull(RoleHeader.iRoleId, 0) [RoleId], isnull(Users.iUserId, 0) [UserId] FROM mSec_Users Users
                                                            full join mSec_PasswordPolicy PwdPolicy on Users.iPwdPolicyId = PwdPolicy.iPwdPolicyId
                                                            full join mSec_Users_Roles Roles on Users.iUserId = Roles.iUserId 
                                                            full join mSec_RoleHeader RoleHeader on RoleHeader.iRoleId = Roles.iERPRole
                                                            full join mSec_RolesProfiles RolesProfile on RolesProfile.iRoleId = RoleHeader.iRoleId
                                                            full join mSec_ProfileHeader ProfileHeader on ProfileHeader.iProfileId = RolesProfile.iProfileId  
                                                        WHERE {0} {1} {2} {3} AND ISNULL(Users.iLocationId, 0) <> {4} AND ISNULL(PwdPolicy.iLocationId, 0) <> {4} AND ISNULL(RoleHeader.iLocationId, 0) <> {4} AND ISNULL(ProfileHeader.iLocationId, 0) <> {4}"
                                                            , sbWhere, sbEditedDates.ToString(), sbStartDate.ToString(), sbEndDate.ToString(), iDestinationLocId));
                        // The separator is added even after the last query of the batch; the
                        // trailing text is cut off just before the batch runs.
                        sbTransfers.Append(" UNION ");
                    }

                    // An entry may set both bNew and bEdited. In that case its new-record query is
                    // followed by two edited-record queries on the same table within one batch.
                    if (arrSyncStatus[iDocIndex].bEdited)
                    {
                        // The edited-record condition is rebuilt per data type. sbStartDate and
                        // sbEndDate are reset so that the created-date filters added for new
                        // records do not leak into the modified-date filters.
                        sbCondition = new StringBuilder();
                        // A fresh builder gathers only this type's edit terms, one per accepted
                        // detail.
                        StringBuilder sbWhereLoc = new StringBuilder();

                        sbStartDate = new StringBuilder();
                        sbEndDate = new StringBuilder();

                        if (arrSyncStatus[iDocIndex].arrSyncStatusDetails != null && arrSyncStatus[iDocIndex].arrSyncStatusDetails.Length != 0)
                        {
                            for (int iLocIndex = 0; iLocIndex < arrSyncStatus[iDocIndex].arrSyncStatusDetails.Length; iLocIndex++)
                            {
                                // As in the other passes, a detail is used only when its location
                                // is one the local tables hold.
                                if (locations.Contains(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId))
                                {
                                    switch (iDocIndex)
                                    {                                        
                                        case 0:
                                            // Example: a detail at location 3 with
                                            // iLastSentDateTime 500 matches PwdPolicy rows at
                                            // location 3 whose created and modified stamps differ
                                            // and whose sync-received date or modified date-time
                                            // is 500 or more.
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} ((PwdPolicy.iCreatedDate <> PwdPolicy.iModifiedDate OR PwdPolicy.iCreatedTime <> PwdPolicy.iModifiedTime) AND (PwdPolicy.iSyncReceivedDate >= {1} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(PwdPolicy.iModifiedDate)+' '+ dbo.fCore_IntToTime(PwdPolicy.iModifiedTime)) >= {1}) AND PwdPolicy.iLocationId = {2})", sbWhereLoc.Length > 0 ? "OR" : "", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId));
                                            }
                                            else
                                            {
                                                // Without a location clause, the same edit test
                                                // covers rows at every location.
                                                sbWhereLoc.Append(string.Format(" {0} ((PwdPolicy.iCreatedDate <> PwdPolicy.iModifiedDate OR PwdPolicy.iCreatedTime <> PwdPolicy.iModifiedTime) AND (PwdPolicy.iSyncReceivedDate >= {1} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(PwdPolicy.iModifiedDate)+' '+ dbo.fCore_IntToTime(PwdPolicy.iModifiedTime)) >= {1}))", sbWhereLoc.Length > 0 ? "OR" : "", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime));
                                            }
                                            break;
                                        case 1:
                                            // Profile edit terms are built as in case 0, on
                                            // ProfileHeader.
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} ((ProfileHeader.iCreatedDate <> ProfileHeader.iModifiedDate OR ProfileHeader.iCreatedTime <> ProfileHeader.iModifiedTime) AND (ProfileHeader.iSyncReceivedDate >= {1} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(ProfileHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(ProfileHeader.iModifiedTime)) >= {1}) AND ProfileHeader.iLocationId = {2})", sbWhereLoc.Length > 0 ? "OR" : "", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId));
                                            }
                                            else
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} ((ProfileHeader.iCreatedDate <> ProfileHeader.iModifiedDate OR ProfileHeader.iCreatedTime <> ProfileHeader.iModifiedTime) AND (ProfileHeader.iSyncReceivedDate >= {1} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(ProfileHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(ProfileHeader.iModifiedTime)) >= {1}))", sbWhereLoc.Length > 0 ? "OR" : "", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime));
                                            }
                                            break;
                                        case 2:
                                            // Role edit terms are built as in case 0, on
                                            // RoleHeader.
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} ((RoleHeader.iCreatedDate <> RoleHeader.iModifiedDate OR RoleHeader.iCreatedTime <> RoleHeader.iModifiedTime) AND (RoleHeader.iSyncReceivedDate >= {1} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(RoleHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(RoleHeader.iModifiedTime)) >= {1}) AND RoleHeader.iLocationId = {2})", sbWhereLoc.Length > 0 ? "OR" : "", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId));
                                            }
                                            else
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} ((RoleHeader.iCreatedDate <> RoleHeader.iModifiedDate OR RoleHeader.iCreatedTime <> RoleHeader.iModifiedTime) AND (RoleHeader.iSyncReceivedDate >= {1} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(RoleHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(RoleHeader.iModifiedTime)) >= {1}))", sbWhereLoc.Length > 0 ? "OR" : "", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime));
                                            }
                                            break;
                                        case 3:
                                            // User edit terms are built as in case 0, on Users.
                                            if (arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId > 0)
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} ((Users.iCreatedDate <> Users.iModifiedDate OR Users.iCreatedTime <> Users.iModifiedTime) AND (Users.iSyncReceivedDate >= {1} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(Users.iModifiedDate)+' '+ dbo.fCore_IntToTime(Users.iModifiedTime)) >= {1}) AND Users.iLocationId = {2})", sbWhereLoc.Length > 0 ? "OR" : "", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime, arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId));
                                            }
                                            else
                                            {
                                                sbWhereLoc.Append(string.Format(" {0} ((Users.iCreatedDate <> Users.iModifiedDate OR Users.iCreatedTime <> Users.iModifiedTime) AND (Users.iSyncReceivedDate >= {1} OR dbo.fCore_DateTimeToInt( dbo.IntToDate(Users.iModifiedDate)+' '+ dbo.fCore_IntToTime(Users.iModifiedTime)) >= {1}))", sbWhereLoc.Length > 0 ? "OR" : "", arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLastSentDateTime));
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }

                        // When no term was built, sbCondition stays empty and the two queries
                        // below drop the clause. With no date bounds either, the first edited
                        // query then returns every row that the destination neither owns nor is
                        // editing.
                        if (sbWhereLoc.Length > 0)
                        {
                            sbCondition.Append(string.Format("({0})", sbWhereLoc));
                        }

                        // For edits, the window tests the modified date-time rather than the
                        // created one, so a record is kept when its last change falls between the
                        // bounds.
                        switch (iDocIndex)
                        {
                            case 0:
                                // Start bound for edited policies, on PwdPolicy's modified stamps.
                                if (iStartDate > 0)
                                {
                                    sbStartDate.Append(string.Format("{0} dbo.fCore_DateTimeToInt( dbo.IntToDate(PwdPolicy.iModifiedDate)+' '+ dbo.fCore_IntToTime(PwdPolicy.iModifiedTime)) >= {1}", sbStartDate.Length > 0 ? "OR" : "", iStartDateTime));
                                }

                                // End bound for edited policies, again inclusive.
                                if (iEndDate > 0)
                                {
                                    sbEndDate.Append(string.Format("{0} dbo.fCore_DateTimeToInt( dbo.IntToDate(PwdPolicy.iModifiedDate)+' '+ dbo.fCore_IntToTime(PwdPolicy.iModifiedTime)) <= {1}", sbEndDate.Length > 0 ? "OR" : "", iEndDateTime));
                                }
                                break;
                            case 1:
                                // Profiles get the same modified-date window, on ProfileHeader.
                                if (iStartDate > 0)
                                {
                                    sbStartDate.Append(string.Format("{0} dbo.fCore_DateTimeToInt( dbo.IntToDate(ProfileHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(ProfileHeader.iModifiedTime)) >= {1}", sbStartDate.Length > 0 ? "OR" : "", iStartDateTime));
                                }

                                if (iEndDate > 0)
                                {
                                    sbEndDate.Append(string.Format("{0} dbo.fCore_DateTimeToInt( dbo.IntToDate(ProfileHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(ProfileHeader.iModifiedTime)) <= {1}", sbEndDate.Length > 0 ? "OR" : "", iEndDateTime));
                                }
                                break;
                            case 2:
                                // Roles get the same modified-date window, on RoleHeader.
                                if (iStartDate > 0)
                                {
                                    sbStartDate.Append(string.Format("{0} dbo.fCore_DateTimeToInt( dbo.IntToDate(RoleHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(RoleHeader.iModifiedTime)) >= {1}", sbStartDate.Length > 0 ? "OR" : "", iStartDateTime));
                                }

                                if (iEndDate > 0)
                                {
                                    sbEndDate.Append(string.Format("{0} dbo.fCore_DateTimeToInt( dbo.IntToDate(RoleHeader.iModifiedDate)+' '+ dbo.fCore_IntToTime(RoleHeader.iModifiedTime)) <= {1}", sbEndDate.Length > 0 ? "OR" : "", iEndDateTime));
                                }
                                break;
                            case 3:
                                // Users get the same modified-date window, on Users.
                                if (iStartDate > 0)
                                {
                                    sbStartDate.Append(string.Format("{0} dbo.fCore_DateTimeToInt( dbo.IntToDate(Users.iModifiedDate)+' '+ dbo.fCore_IntToTime(Users.iModifiedTime)) >= {1}", sbStartDate.Length > 0 ? "OR" : "", iStartDateTime));
                                }

                                if (iEndDate > 0)
                                {
                                    sbEndDate.Append(string.Format("{0} dbo.fCore_DateTimeToInt( dbo.IntToDate(Users.iModifiedDate)+' '+ dbo.fCore_IntToTime(Users.iModifiedTime)) <= {1}", sbEndDate.Length > 0 ? "OR" : "", iEndDateTime));
                                }
                                break;
                            default:
                                break;
                        }

                        // This query covers edited records owned by other locations. Records being
                        // edited at the destination (iEditingLocation) are left out in both edited
                        // queries, so an edit the destination is still holding is not overwritten.
                        sbTransfers.Append(string.Format(@"SELECT isnull(PwdPolicy.iPwdPolicyId, 0) [PasswordPolicyId], isnull(ProfileHeader.iProfileId, 0) [ProfileId], isnull(RoleHeader.iRoleId, 0) [RoleId], isnull(Users.iUserId, 0) [UserId] FROM mSec_Users Users
                                                            full join mSec_PasswordPolicy PwdPolicy on Users.iPwdPolicyId = PwdPolicy.iPwdPolicyId
                                                            full join mSec_Users_Roles Roles on Users.iUserId = Roles.iUserId 
                                                            full join mSec_RoleHeader RoleHeader on RoleHeader.iRoleId = Roles.iERPRole
                                                            full join mSec_RolesProfiles RolesProfile on RolesProfile.iRoleId = RoleHeader.iRoleId
                                                            full join mSec_ProfileHeader ProfileHeader on ProfileHeader.iProfileId = RolesProfile.iProfileId  
                                                        WHERE 1 = 1 {0} {1} {2} AND ISNULL(Users.iLocationId, 0) <> {3} AND ISNULL(PwdPolicy.iLocationId, 0) <> {3} AND ISNULL(RoleHeader.iLocationId, 0) <> {3} AND ISNULL(ProfileHeader.iLocationId, 0) <> {3} 
                                                            AND ISNULL(Users.iEditingLocation, 0) <> {3} AND ISNULL(PwdPolicy.iEditingLocation, 0) <> {3} AND ISNULL(RoleHeader.iEditingLocation, 0) <> {3} AND ISNULL(ProfileHeader.iEditingLocation, 0) <> {3}"
                                                            , sbStartDate.Length > 0 ? "AND " + sbStartDate : "", sbEndDate.Length > 0 ? "AND " + sbEndDate : "", sbCondition.Length > 0 ? "AND" + sbCondition : "", iDestinationLocId));
                        // UNION ALL only joins the two edited queries. The outer UNION between
                        // data types still removes duplicate id rows, and the reader below also
                        // removes duplicates per id list.
                        sbTransfers.Append(" UNION ALL ");

                        // This query covers records owned by the destination itself. They are
                        // re-sent only when bModifiedDiffLoc matches bNew, that is, when they were
                        // changed at a location other than the owner.
                        sbTransfers.Append(string.Format(@" SELECT isnull(PwdPolicy.iPwdPolicyId, 0) [PasswordPolicyId], isnull(ProfileHeader.iProfileId, 0) [ProfileId], isnull(RoleHeader.iRoleId, 0) [RoleId], isnull(Users.iUserId, 0) [UserId] FROM mSec_Users Users
                                                            full join mSec_PasswordPolicy PwdPolicy on Users.iPwdPolicyId = PwdPolicy.iPwdPolicyId
                                                            full join mSec_Users_Roles Roles on Users.iUserId = Roles.iUserId 
                                                            full join mSec_RoleHeader RoleHeader on RoleHeader.iRoleId = Roles.iERPRole
                                                            full join mSec_RolesProfiles RolesProfile on RolesProfile.iRoleId = RoleHeader.iRoleId
                                                            full join mSec_ProfileHeader ProfileHeader on ProfileHeader.iProfileId = RolesProfile.iProfileId  
                                                        WHERE 1 = 1 {0} {1} {2} AND Users.iLocationId = {3} AND PwdPolicy.iLocationId = {3} AND RoleHeader.iLocationId = {3} AND ProfileHeader.iLocationId = {3}
                                                            AND (Users.bModifiedDiffLoc = {4} OR PwdPolicy.bModifiedDiffLoc = {4} OR RoleHeader.bModifiedDiffLoc = {4} OR ProfileHeader.bModifiedDiffLoc = {4}) 
                                                            AND ISNULL(Users.iEditingLocation, 0) <> {3} AND ISNULL(PwdPolicy.iEditingLocation, 0) <> {3} AND ISNULL(RoleHeader.iEditingLocation, 0) <> {3} AND ISNULL(ProfileHeader.iEditingLocation, 0) <> {3}"
                                                            , sbStartDate.Length > 0 ? "AND " + sbStartDate : "", sbEndDate.Length > 0 ? "AND " + sbEndDate : "", sbCondition.Length > 0 ? "AND" + sbCondition : "", iDestinationLocId, bNew));
                        // In the destination-owned query above, iLocationId is compared without
                        // ISNULL. A full-join row with any of the four sides missing therefore
                        // fails those tests, and only rows whose four sides all belong to the
                        // destination are returned. The leading 1 = 1 lets every optional fragment
                        // start with AND.
                        sbTransfers.Append(" UNION ");
                    }
                }

                // sbTransfers is empty only when no entry set bNew or bEdited. Then no batch query
                // runs, the id lists hold only failed ids, and sbWhere1 is never opened here.
                if (sbTransfers.Length > 0)
                {
                    // Every branch that adds a query to sbTransfers ends it with " UNION " (7
                    // characters). Removing the last 6 characters drops "UNION " and leaves one
                    // space, so the text is a single SELECT chain with no trailing operator. If a
                    // branch ever ended with a different separator, this count would have to
                    // change.
                    sbTransfers.Remove(sbTransfers.Length - 6, 6);

                    // The whole batch runs as a single command. Every SELECT in it returns the
                    // same four id columns in the same order, so the UNIONs line up.
                    cmd = db.GetSqlStringCommand(sbTransfers.ToString());
                    dr = db.ExecuteReader(cmd);
                    while (dr.Read())
                    {

                        // Each result row can carry ids for all four types. Ids of 0 come from
                        // unmatched full-join sides and are skipped, and each id is added to its
                        // list at most once.
                        if (Convert.ToInt32(dr[0]) > 0 && !PasswordPolicyIds.Contains(Convert.ToInt32(dr[0])))
                        {
                            // Column 0 feeds the policy list, 1 the profile list, 2 the role list
                            // and 3 the user list, matching the column order of every SELECT in
                            // the batch.
                            PasswordPolicyIds.Add(Convert.ToInt32(dr[0]));
                        }

                        if (Convert.ToInt32(dr[1]) > 0 && !profileIds.Contains(Convert.ToInt32(dr[1])))
                        {
                            profileIds.Add(Convert.ToInt32(dr[1]));
                        }

                        if (Convert.ToInt32(dr[2]) > 0 && !roleids.Contains(Convert.ToInt32(dr[2])))
                        {
                            roleids.Add(Convert.ToInt32(dr[2]));
                        }

                        if (Convert.ToInt32(dr[3]) > 0 && !userids.Contains(Convert.ToInt32(dr[3])))
                        {
                            userids.Add(Convert.ToInt32(dr[3]));
                        }
                    }
                    // The batch reader is closed before the location list is formatted and the
                    // per-id policy reads begin.
                    dr.Close();

                    // sbWhere1 starts the location list for the user query, in the form "(3, 5".
                    // It is closed with ")" further down.
                    if (locations.Count > 0)
                    {
                        sbWhere1.Append(string.Format("({0}", locations[0]));

                        // The loop starts at 1 because locations[0] already opened the list.
                        for (int iloc = 1; iloc < locations.Count; iloc++)
                        {
                            sbWhere1.Append(string.Format(", {0}", locations[iloc]));
                        }
                    }
                }

                // This third pass runs whether or not a batch query was built, so failed ids and
                // status locations are gathered even when nothing was flagged new or edited.
                for (int iDocIndex = 0; iDocIndex < arrSyncStatus.Length; iDocIndex++)
                {
                    // A null or empty failed-id array adds nothing for that entry.
                    if (arrSyncStatus[iDocIndex].iFailedIds != null && arrSyncStatus[iDocIndex].iFailedIds.Length != 0)
                    {
                        for (int ifaild = 0; ifaild < arrSyncStatus[iDocIndex].iFailedIds.Length; ifaild++)
                        {
                            // Ids that failed in an earlier export are sent again. They are added
                            // to the id list of the data type given by the array index.
                            int iFailedId = arrSyncStatus[iDocIndex].iFailedIds[ifaild];
                            // Every index above 2 selects userids, including indexes past 3.
                            List<int> failedIdList = iDocIndex == 0 ? PasswordPolicyIds : iDocIndex == 1 ? profileIds : iDocIndex == 2 ? roleids : userids;
                            // The Contains check stops an id that the batch query already found
                            // from being listed and exported twice.
                            if (!failedIdList.Contains(iFailedId))
                            {
                                failedIdList.Add(iFailedId);
                            }
                        }
                    }

                    // Only null is tested here; an empty details array simply runs no iterations.
                    if (arrSyncStatus[iDocIndex].arrSyncStatusDetails != null)
                    {
                        for (int iLocIndex = 0; iLocIndex < arrSyncStatus[iDocIndex].arrSyncStatusDetails.Length; iLocIndex++)
                        {
                            // Locations named in the incoming status are added to the user
                            // location filter even if no local table holds them.
                            detailLocations.Add(arrSyncStatus[iDocIndex].arrSyncStatusDetails[iLocIndex].iLocationId);
                        }
                    }
                }

                // The closing parenthesis is added here. With no known and no incoming locations,
                // sbWhere1 is "(NULL)", which matches no row.
                if (sbWhere1.Length > 0)
                {
                    // Example: known locations 3 and 5 with detail locations 5 and 7 give "(3, 5,
                    // 5, 7)".
                    if (detailLocations.Count > 0)
                    {

                        for (int iFaildLocs = 0; iFaildLocs < detailLocations.Count; iFaildLocs++)
                        {
                            sbWhere1.Append(string.Format(", {0}", detailLocations[iFaildLocs]));
                        }

                        // The list is closed after the detail locations, giving one complete IN
                        // list.
                        sbWhere1.Append(")");
                    }
                    else
                    {
                        sbWhere1.Append(")");
                    }
                }
                else 
                {
                    // sbWhere1 is empty here either because no batch query was built or because no
                    // local table holds a positive location.
                    if (detailLocations.Count > 0)
                    {
                        // The first detail location opens the list, and the loop below then adds
                        // every detail location, including the first one again. A repeated value
                        // in an IN list does not change the result.
                        sbWhere1.Append(string.Format("({0}", detailLocations[0]));

                        for (int iFaildLocs = 0; iFaildLocs < detailLocations.Count; iFaildLocs++)
                        {
                            sbWhere1.Append(string.Format(", {0}", detailLocations[iFaildLocs]));
                        }

                        sbWhere1.Append(")");
                    }
                    else
                    {
                        sbWhere1.Append("(NULL)");
                    }
                }

                // For each data type, the highest id sent per location is reported back. The
                // receiver uses it as the next iMaxId for that location.
                int iMaxId = 0;
                // Each policy id is read with its own query on this.db, in the order of the id
                // list, so n ids mean n round trips.
                for (int ipId = 0; ipId < PasswordPolicyIds.Count; ipId++)
                {
                    // The id is written straight into the SQL text. Columns are read back by
                    // position, so their order here must match the reads that follow.
                    strPasswordPolicy = string.Format(@"select iPwdPolicyId,sPwdPolicy,iMinPwdLength,iPwdComplexity,iNoPwdtoRemember,iPwdExpiryDays,
                                           iNoofInvalidAttempts,iLockoutPeriod,iLockoutUnit,bCantChangePwd,bChangePwdOnFirstLogin,bSendMail,sEMail,iLocationId 
                                           from mSec_PasswordPolicy where iPwdPolicyId = {0}", PasswordPolicyIds[ipId]);
                    cmd = this.db.GetSqlStringCommand(strPasswordPolicy);
                    dr = this.db.ExecuteReader(cmd);
                    // An id that no longer exists in mSec_PasswordPolicy is skipped, so it adds
                    // neither a record nor a location.
                    if (dr.Read())
                    {
                        data = new PasswordPolicyData();
                        data.PolicyID = Convert.ToInt32(dr[0]);
                        data.PolicyName = dr[1].ToString();
                        // A DBNull in any of these integer columns makes Convert.ToInt32 throw,
                        // and the catch then ends the whole export.
                        data.MinimumPwdLength = Convert.ToInt32(dr[2]);
                        data.PwdComplexity = Convert.ToInt32(dr[3]);
                        data.DoNotAllowPreviousPWD = Convert.ToInt32(dr[4]);
                        data.PwdExpiryDays = Convert.ToInt32(dr[5]);
                        data.NoOfInvalidAttempts = Convert.ToInt32(dr[6]);
                        data.LockOutPeriod = Convert.ToInt32(dr[7]);
                        data.LockOutUnit = Convert.ToInt32(dr[8]);
                        // The three flag columns are read through Convert.ToBoolean.
                        data.CannotChangePwd = Convert.ToBoolean(dr[9]);
                        data.ChangePwdAtLogin = Convert.ToBoolean(dr[10]);
                        data.SendEmail = Convert.ToBoolean(dr[11]);
                        data.Email = Convert.ToString(dr[12]);
                        // A null location is stored as 0. All policies with no location are
                        // therefore reported under location 0.
                        data.LocationId = dr[13] == DBNull.Value ? 0 : Convert.ToInt32(dr[13]);

                        // The policy is kept even if its location is 0, and it is then reported
                        // under location 0.
                        passwordPolicy.Add(data);

                        // exportFaildLocations holds the distinct locations actually exported for
                        // the current type. It is cleared before each type.
                        if (!exportFaildLocations.Contains(data.LocationId))
                        {
                            exportFaildLocations.Add(data.LocationId);
                        }
                    }
                    // Each per-id reader is closed before the next id is queried.
                    dr.Close();
                }

                // The array keeps the order of the id list: batch results first, then any failed
                // ids appended after them.
                exportSecurity.ArrPasswordPolicy = passwordPolicy.ToArray();

                // Locations are summarised in the order they were first met among the loaded
                // policies.
                for (int ilocs = 0; ilocs < exportFaildLocations.Count; ilocs++)
                {
                    // The maximum is reset per location, so one location's highest id never
                    // carries into the next.
                    iMaxId = 0;
                    for (int iPWdPolIndex = 0; iPWdPolIndex < passwordPolicy.Count; iPWdPolIndex++)
                    {
                        if (exportFaildLocations[ilocs] == passwordPolicy[iPWdPolIndex].LocationId)
                        {
                            // Ids are positive, so 0 means "no id seen yet". The running max then
                            // keeps the larger id. For example, policies 12 and 7 at location 2
                            // give iMaxId 12.
                            if (iMaxId == 0)
                            {
                                iMaxId = passwordPolicy[iPWdPolIndex].PolicyID;
                            }
                            else
                            {
                                iMaxId = (iMaxId > passwordPolicy[iPWdPolIndex].PolicyID ? iMaxId : passwordPolicy[iPWdPolIndex].PolicyID);
                            }
                        }
                    }

                    // A location is reported only when at least one record from it was exported.
                    // bStatus is always true here.
                    syncStatus.Add(new Focus.Common.DataStructs.SyncStatusDetails { iLocationId = exportFaildLocations[ilocs], iMaxId = iMaxId, bStatus = true });
                }
                // The status list is built in a fixed order: password policy, profile, role, then
                // user.
                securityExportStatuss.Add(new Focus.Common.DataStructs.SyncStatus { iDocumentType = Convert.ToInt32(Focus.Common.DataStructs.SecurityType.PWD_POLICY), arrSyncStatusDetails = syncStatus.ToArray() });

                // RoleIds first holds the profile id list and is replaced later for the role ids.
                StringBuilder RoleIds = new StringBuilder();
                // The ids are formatted as an IN list, for example "(4, 9, 15)". When the list is
                // empty the text is "(NULL)", which matches no row.
                if (profileIds.Count > 0)
                {
                    RoleIds.Append(String.Format("({0}", profileIds[0]));
                    // The loop starts at 1 because the first profile id already opened the list.
                    for (int iUserId = 1; iUserId < profileIds.Count; iUserId++)
                    {
                        RoleIds.Append(String.Format(", {0}", profileIds[iUserId]));
                    }
                    RoleIds.Append(")");
                }
                else
                {
                    RoleIds.Append("(NULL)");
                }

                // Both lists are cleared so the profile summary starts empty. The policy entry
                // above keeps the copy that ToArray made, so clearing does not change it.
                exportFaildLocations.Clear();
                syncStatus.Clear();
                // The profile query is passed to Roles.GetProfiles, which runs it for this
                // company.
                strPasswordPolicy = string.Format(@"select iProfileId, sProfileName,iLocationId from mSec_ProfileHeader where iProfileId in {0}", RoleIds);
                exportSecurity.ArrProfiles = role.GetProfiles(strPasswordPolicy, iCompanyId);

                // Profile locations come only from the profiles GetProfiles returned, so a listed
                // id that produced no profile adds no location.
                for (int ilocs = 0; ilocs < exportSecurity.ArrProfiles.Count(); ilocs++)
                {
                    if (!exportFaildLocations.Contains(exportSecurity.ArrProfiles[ilocs].LocationId))
                    {
                        exportFaildLocations.Add(exportSecurity.ArrProfiles[ilocs].LocationId);
                    }
                }

                // This is the same per-location maximum as for policies, taken over ProfileId.
                for (int ilocs = 0; ilocs < exportFaildLocations.Count; ilocs++)
                {
                    iMaxId = 0;
                    for (int iPWdPolIndex = 0; iPWdPolIndex < exportSecurity.ArrProfiles.Count(); iPWdPolIndex++)
                    {
                        if (exportFaildLocations[ilocs] == exportSecurity.ArrProfiles[iPWdPolIndex].LocationId)
                        {
                            if (iMaxId == 0)
                            {
                                iMaxId = exportSecurity.ArrProfiles[iPWdPolIndex].ProfileId;
                            }
                            else
                            {
                                iMaxId = (iMaxId > exportSecurity.ArrProfiles[iPWdPolIndex].ProfileId ? iMaxId : exportSecurity.ArrProfiles[iPWdPolIndex].ProfileId);
                            }
                        }
                    }

                    // Each profile location is reported with its highest loaded ProfileId, and
                    // bStatus is always true.
                    syncStatus.Add(new Focus.Common.DataStructs.SyncStatusDetails { iLocationId = exportFaildLocations[ilocs], iMaxId = iMaxId, bStatus = true });
                }
                // The profile entry follows the policy entry in the returned array.
                securityExportStatuss.Add(new Focus.Common.DataStructs.SyncStatus { iDocumentType = Convert.ToInt32(Focus.Common.DataStructs.SecurityType.PROFILE), arrSyncStatusDetails = syncStatus.ToArray() });

                // RoleIds is replaced so the role IN list does not continue the profile list.
                RoleIds = new StringBuilder();
                if (roleids.Count > 0)
                {
                    RoleIds.Append(String.Format("({0}", roleids[0]));
                    for (int iRoleId = 1; iRoleId < roleids.Count; iRoleId++)
                    {
                        RoleIds.Append(String.Format(", {0}", roleids[iRoleId]));
                    }
                    RoleIds.Append(")");
                }
                else
                {
                    RoleIds.Append("(NULL)");
                }
                // Both lists are cleared again so the role summary does not mix with the profile
                // one.
                exportFaildLocations.Clear();
                syncStatus.Clear();
                // Role ids collected from the joins are loaded the same way, through
                // Roles.LoadRoles.
                strPasswordPolicy = string.Format(@"select iRoleId,sRoleName,iPwdPolicyId,iLocationId from mSec_RoleHeader where iRoleId in {0}", RoleIds);
                exportSecurity.ArrRoles = role.LoadRoles(strPasswordPolicy, iCompanyId);

                // Role locations come from the roles LoadRoles returned.
                for (int ilocs = 0; ilocs < exportSecurity.ArrRoles.Count(); ilocs++)
                {
                    if (!exportFaildLocations.Contains(exportSecurity.ArrRoles[ilocs].LocationId))
                    {
                        exportFaildLocations.Add(exportSecurity.ArrRoles[ilocs].LocationId);
                    }
                }

                // This is the same per-location maximum, taken over RoleId.
                for (int ilocs = 0; ilocs < exportFaildLocations.Count; ilocs++)
                {
                    iMaxId = 0;
                    for (int iPWdPolIndex = 0; iPWdPolIndex < exportSecurity.ArrRoles.Count(); iPWdPolIndex++)
                    {
                        if (exportFaildLocations[ilocs] == exportSecurity.ArrRoles[iPWdPolIndex].LocationId)
                        {
                            if (iMaxId == 0)
                            {
                                iMaxId = exportSecurity.ArrRoles[iPWdPolIndex].RoleId;
                            }
                            else
                            {
                                iMaxId = (iMaxId > exportSecurity.ArrRoles[iPWdPolIndex].RoleId ? iMaxId : exportSecurity.ArrRoles[iPWdPolIndex].RoleId);
                            }
                        }
                    }

                    syncStatus.Add(new Focus.Common.DataStructs.SyncStatusDetails { iLocationId = exportFaildLocations[ilocs], iMaxId = iMaxId, bStatus = true });
                }
                // The role entry is the third in the returned array.
                securityExportStatuss.Add(new Focus.Common.DataStructs.SyncStatus { iDocumentType = Convert.ToInt32(Focus.Common.DataStructs.SecurityType.ROLE), arrSyncStatusDetails = syncStatus.ToArray() });

                // UserIds is built the same way as the profile and role lists, giving "(NULL)"
                // when userids is empty.
                StringBuilder UserIds = new StringBuilder();
                if (userids.Count > 0)
                {
                    UserIds.Append(String.Format("({0}", userids[0]));
                    for (int iUserId = 1; iUserId < userids.Count; iUserId++)
                    {
                        UserIds.Append(String.Format(", {0}", userids[iUserId]));
                    }
                    UserIds.Append(")");
                }
                else
                {
                    UserIds.Append("(NULL)");
                }

                // The lists are cleared before the user summary, as for the other types.
                exportFaildLocations.Clear();
                syncStatus.Clear();
                // Each user is joined to its role rows for the current year only, so a user with
                // no role row for that year is not exported. Users are also filtered by the
                // location list built above.
                strPasswordPolicy = string.Format(@"select users.iUserId,sLoginName,sLoginAbbr,iPwdPolicyId,sPassword,sUserName,sEmail,sPhone,sMobile,binImage,
                        iGroupId,sSecurityQuestion,sSecurityAnswer,iUserType,iLinkId,sDomainName,sDomainUser,bAccountDisabled,bSendEmailNotification,
                        bAllowMultipleLogin,bEmailonLoginFailure,bEmailUseronLoginSuccess,bDontLockAccount,iStatus,iLockedTill,iDays,iBlockFromDate,iBlockToDate,
                        iTimeRestrictionStartDate,iTimeRestrictionEndDate,iTimeRestrictionStartTime,iTimeRestrictionEndTime,iLocation,iLanguage,iTimeZone,
                        roles.iERPRole,roles.iCRMRole,iUserAccess,iNumInvalidAttempts,iAltLanguage,fVal0,fVal1,fVal2,fVal3,fVal4,iCreatedBy,iModifiedBy,iCreatedDate,
                        iModifiedDate,iCreatedTime,iModifiedTime,iLocationId from mSec_Users users join mSec_Users_Roles roles on roles.iUserId = users.iUserId 
                        where users.iUserId in {0} AND iLocationId in {1} AND roles.iYearId = {2}", UserIds.ToString(), sbWhere1.ToString(), Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId));
                // The second argument to GetUsers is passed as true. Its meaning is set inside
                // GetUsers.
                exportSecurity.ArrUsers = GetUsers(strPasswordPolicy, true, iCompanyId);

                // User locations come from the users GetUsers returned. These users have already
                // passed both the id list and the location list, so a user outside sbWhere1 never
                // contributes a location.
                for (int ilocs = 0; ilocs < exportSecurity.ArrUsers.Count(); ilocs++)
                {
                    if (!exportFaildLocations.Contains(exportSecurity.ArrUsers[ilocs].LocationId))
                    {
                        exportFaildLocations.Add(exportSecurity.ArrUsers[ilocs].LocationId);
                    }
                }

                // This is the same per-location maximum, taken over UserID.
                for (int ilocs = 0; ilocs < exportFaildLocations.Count; ilocs++)
                {
                    iMaxId = 0;
                    for (int iPWdPolIndex = 0; iPWdPolIndex < exportSecurity.ArrUsers.Count(); iPWdPolIndex++)
                    {
                        if (exportFaildLocations[ilocs] == exportSecurity.ArrUsers[iPWdPolIndex].LocationId)
                        {
                            if (iMaxId == 0)
                            {
                                iMaxId = exportSecurity.ArrUsers[iPWdPolIndex].UserID;
                            }
                            else
                            {
                                iMaxId = (iMaxId > exportSecurity.ArrUsers[iPWdPolIndex].UserID ? iMaxId : exportSecurity.ArrUsers[iPWdPolIndex].UserID);
                            }
                        }
                    }

                    // Each user location is reported with its highest loaded UserID.
                    syncStatus.Add(new Focus.Common.DataStructs.SyncStatusDetails { iLocationId = exportFaildLocations[ilocs], iMaxId = iMaxId, bStatus = true });
                }
                // The user entry is added last, so the returned array has one entry per data type
                // in export order.
                securityExportStatuss.Add(new Focus.Common.DataStructs.SyncStatus { iDocumentType = Convert.ToInt32(Focus.Common.DataStructs.SecurityType.USER), arrSyncStatusDetails = syncStatus.ToArray() });

                // The whole ExportSecurity object is written as one XML file, which replaces any
                // existing file at that path. If any earlier step throws, no file is written.
                var xml = new XmlSerializer(exportSecurity.GetType());
                // The writer opens the path built at the top. A missing directory makes this
                // constructor throw, so the catch runs and no file is written.
                StreamWriter objWriter = new StreamWriter(strExportPath);
                // Serialize writes the public members of ExportSecurity, including the four arrays
                // set above, even when some of them are empty.
                xml.Serialize(objWriter, exportSecurity);
                // Closing the writer flushes the XML and releases the file before the statuses are
                // returned.
                objWriter.Close();
            }
            catch (Exception ex)
            {
                // Any failure stops the export and puts only the message in strErrorMsg. The
                // statuses gathered up to that point are still returned, so a caller must check
                // strErrorMsg before trusting them.
                strErrorMsg = ex.Message;
            }
            // When nothing is exported, each data type that was reached still gets an entry, with
            // an empty details array.
            return securityExportStatuss.ToArray();
        }
    }
}
