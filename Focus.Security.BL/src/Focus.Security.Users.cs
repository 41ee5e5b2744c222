/*
 * Loads security settings exported from another site (password policies, profiles, roles and
 * users) and writes them into a company database, re-linking records by name rather than by the
 * exported IDs. SecuritySyncImport reads ExportSecurity.xml, turns each matching element into an
 * object through GetDataFromXml and passes the bundle to the private ImportUserData. That overload
 * runs one import stage per kind and folds each stage's failures into SyncStatus entries grouped
 * by location, while the public ImportUserData runs the same stages but reports only failed login
 * names. GetLockedUser separately lists users whose lock-until value lies ahead.
 */
#region Using Directives
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using Focus.Security.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.DatabaseFactory;


#endregion

namespace Focus.Security.BL
{
    /// <summary>
    /// Class to handle all database operations related to Users
    /// </summary>
    public partial class Users : IUsers
    {
        #region Method to Import Export Data
        /// <param name="strImportPath"></param>
        /// <param name="strErrorMsg"></param>
        /// <param name="iLoginId"></param>
        /// <returns></returns>
        public SyncStatus[] SecuritySyncImport(string strImportPath, ref string strErrorMsg, int iLoginId, int iCompanyId)
        {
            // Returns null only when an exception reaches the catch below, and strErrorMsg then
            // holds its message. A missing export file is not an error: the empty document yields
            // empty arrays and the import runs with nothing to save.
            XmlDocument Document = new XmlDocument();
            // Clearing the resolver keeps Load from fetching external DTDs or entities referenced
            // by the export file.
            Document.XmlResolver = null;
            XmlTextWriter textWriter = new XmlTextWriter(new StringWriter());
            XmlNodeList tableList;
            ExportSecurity ExportSecurity = new ExportSecurity();
            List<UserData> UserDatas = new List<UserData>();
            List<Role> Roles = new List<Role>();
            List<Profile> Profiles = new List<Profile>();
            List<PasswordPolicyData> PasswordPolicies = new List<PasswordPolicyData>();
            SyncStatus[] syncStatus = null;
            try
            {
                // Plain concatenation with no separator, so strImportPath must already end with a
                // directory separator for the file name to land inside that folder.
                strImportPath = String.Format("{0}{1}", strImportPath, "ExportSecurity.xml");

                // When the file is missing the document stays empty, so every GetElementsByTagName
                // below returns zero nodes and all four arrays end up empty rather than null.
                if (File.Exists(strImportPath) == true)
                {
                    Document.Load(strImportPath);
                }

                Document.WriteTo(textWriter);
                textWriter.Close();
                //// For UserData
                tableList = Document.GetElementsByTagName("UserData");

                string tableXML; int i;
                // GetElementsByTagName matches elements with this name at any depth. Each node's
                // OuterXml is deserialized on its own, so the element name must be the root name
                // XmlSerializer expects for UserData, otherwise Deserialize throws and the whole
                // import stops in the catch.
                for (i = 0; i < tableList.Count; i++)
                {
                    tableXML = tableList[i].OuterXml;
                    UserData UserData = new UserData();
                    // The new instance only supplies the type; the deserialized object is what
                    // gets added to the list.
                    UserDatas.Add((UserData)GetDataFromXml(tableXML, UserData.GetType()));
                }

                //// For Roles
                tableList = Document.GetElementsByTagName("Role");

                // Same pattern for roles: the search is document-wide, so any element named Role
                // anywhere in the file is deserialized as a Role.
                for (i = 0; i < tableList.Count; i++)
                {
                    tableXML = tableList[i].OuterXml;
                    Role Role = new Role();
                    Roles.Add((Role)GetDataFromXml(tableXML, Role.GetType()));
                }

                //// For Profiles
                tableList = Document.GetElementsByTagName("Profile");

                for (i = 0; i < tableList.Count; i++)
                {
                    tableXML = tableList[i].OuterXml;
                    Profile Profile = new Profile();
                    Profiles.Add((Profile)GetDataFromXml(tableXML, Profile.GetType()));
                }

                //// For PwdPolicies
                tableList = Document.GetElementsByTagName("PasswordPolicyData");

                for (i = 0; i < tableList.Count; i++)
                {
                    tableXML = tableList[i].OuterXml;
                    PasswordPolicyData PasswordPolicy = new PasswordPolicyData();
                    PasswordPolicies.Add((PasswordPolicyData)GetDataFromXml(tableXML, PasswordPolicy.GetType()));
                }

                // The arrays are never null at this point, so the null checks in the private
                // ImportUserData pass and every stage runs, even with zero items.
                ExportSecurity.ArrUsers = UserDatas.ToArray();
                ExportSecurity.ArrRoles = Roles.ToArray();
                ExportSecurity.ArrProfiles = Profiles.ToArray();
                ExportSecurity.ArrPasswordPolicy = PasswordPolicies.ToArray();

                // Exceptions raised inside the private overload's try are caught there into
                // strErrorMsg, and the statuses gathered before the failure are still returned.
                syncStatus = ImportUserData(ExportSecurity, ref strErrorMsg, iCompanyId, iLoginId);
            }
            catch (Exception _Ex)
            {
                // syncStatus stays null on this path, so callers must check for null as well as
                // for an empty array.
                strErrorMsg = _Ex.Message;
            }
            return syncStatus;
        }

        /// <summary>
        /// Common method which calls the subsequent methods to import the data
        /// The errors occurred during importing are returned
        /// </summary>
        /// <param name="objExportSecurity"></param>
        /// <returns></returns>
        public string[] ImportUserData(ExportSecurity objExportSecurity, int iCompanyId, int iLoginId)
        {
            // Only users that fail to save are reported, by login name; failures of policies,
            // profiles and roles are not returned. Any exception collapses the result into a
            // single entry starting with "Error ". The company ID comes before the login ID here,
            // the reverse of the private overload's order.
            if (bWriteLog)
                FConvert.LogFile(strFileName, "--> Importing users called");
            Database objDB = null;
            DbCommand objCmd = null;
            string strSqlCmd = string.Empty;
            List<string> failedImports = new List<string>();
            List<int> failedRoles = new List<int>();
            List<int> failedUsers = new List<int>();
            int iLocationId = 0;
            Roles objRole = new Roles();
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                if (objExportSecurity != null)
                {
                    // ExecuteScalar takes the first column of the first row. ISNULL maps a null
                    // location to 0, and an empty table gives null, which Convert.ToInt32 also
                    // turns into 0.
                    strSqlCmd = "select ISNULL(iLocationId, 0) iLocationId from mCore_Company WITH (READUNCOMMITTED)";
                    objCmd = objDB.GetSqlStringCommand(strSqlCmd);
                    // Stages run in dependency order: roles resolve their password policy and
                    // profiles by name, and users resolve their role and policy by name, so those
                    // records must exist first. The failure lists returned by the policy and role
                    // stages are not used in this overload.
                    iLocationId = Convert.ToInt32(objDB.ExecuteScalar(objCmd));
                    //// Import Passowrd Policy data
                    ImportPasswordPolicy(objExportSecurity.ArrPasswordPolicy, objDB, iLoginId, iCompanyId);
                    //// Import Profiles data
                    objRole.ImportProfilesData(objExportSecurity.ArrProfiles, iCompanyId);
                    //// Import Roles data
                    ImportRoles(objExportSecurity.ArrRoles, objDB, iLoginId, iCompanyId, iLocationId);

                    //// Import Users data
                    for (int i = 0; i < objExportSecurity.ArrUsers.Length; i++)
                    {
                        // Only users carrying a positive exported UserID are imported here,
                        // whereas the private overload passes every user. ArrUsers must not be
                        // null, otherwise the loop throws and the catch returns the error entry.
                        if (objExportSecurity.ArrUsers[i].UserID > 0)
                        {
                            // ImportUser returns the ID from SaveUser; -1 is treated as failure
                            // and any other value counts as saved.
                            if (ImportUser(objExportSecurity.ArrUsers[i], objDB, iLoginId, iCompanyId, iLocationId) == -1)
                            {
                                if (bWriteLog)
                                    FConvert.LogFile(strFileName, "User saving failed: " + objExportSecurity.ArrUsers[i].LoginName);
                                if (objExportSecurity.ArrUsers[i] != null)
                                {
                                    failedImports.Add(objExportSecurity.ArrUsers[i].LoginName);
                                    // This write to UsersFailed.txt does not depend on bWriteLog,
                                    // so each failed login is recorded there with a timestamp.
                                    FConvert.LogFile("UsersFailed.txt", string.Format("{0} : Failed to import user {1}", DateTime.Now, objExportSecurity.ArrUsers[i].LoginName));
                                }
                            }
                            else
                            {
                                if (bWriteLog)
                                    FConvert.LogFile(strFileName, "User saved: " + objExportSecurity.ArrUsers[i].LoginName);
                            }
                        }
                    }
                }
                // An empty array means every eligible user was saved, or objExportSecurity was
                // null.
                return failedImports.ToArray();
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile(strFileName, "Exception in importing user: " + ex.Message);
                // Names already collected are dropped, so callers detect an exception by a single
                // entry prefixed "Error ".
                failedImports.Clear();
                failedImports.Add("Error " + ex.Message);
                return failedImports.ToArray();
            }
        }
        /// <summary>
        /// UserSync More User PassWordpolicy Saveprofile  RoleSave
        /// </summary>
        /// <param name="objExportSecurity"></param>
        /// <returns></returns>
        private SyncStatus[] ImportUserData(ExportSecurity objExportSecurity, ref string strErrorMsg, int iCompanyId, int iLoginId)
        {
            // Each stage reports failures as IdNamePair values with the record ID in ID and the
            // exported location in Tag. The loops below group them by location into SyncStatus
            // entries whose iDocumentType marks the stage: 0 password policies, 1 profiles, 2
            // roles, 3 users. Every entry carries a single detail with bStatus false and that
            // location.
            Roles objRole = new Roles();
            Database objDB = null;
            var objDBConnection = default(DbConnection);
            var objCmd = default(DbCommand);
            IDataReader objDr;
            int i = 0;
            string strSqlCmd = string.Empty;
            string strChkSqlCmd = string.Empty;
            IdNamePair objIdNamePair = new IdNamePair();
            StringBuilder sblIdNamePair = new StringBuilder();
            List<SyncStatus> objSyncStatus = new List<SyncStatus>();
            List<IdNamePair> lstIdNamePair = new List<IdNamePair>();
            List<int> arrPwdPolicyId = new List<int>();
            List<int> failedPasswordPolicy = new List<int>();
            List<int> failedProfile = new List<int>();
            List<int> arrMenuId = new List<int>();
            List<int> arrActionId = new List<int>();
            int iLocationId = 0;
            int iFailedLocationId = 0;
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // This connection stays open for the whole import and is closed in the finally
                // block; the commands below are executed through objDB without being attached to
                // it.
                objDBConnection = objDB.CreateConnection();
                objDBConnection.Open();
                if (objExportSecurity != null)
                {
                    strSqlCmd = "select ISNULL(iLocationId, 0) iLocationId from mCore_Company WITH (READUNCOMMITTED)";
                    objCmd = objDB.GetSqlStringCommand(strSqlCmd);
                    iLocationId = Convert.ToInt32(objDB.ExecuteScalar(objCmd));
                    //// Import Passowrd Policy data
                    //// 3-Usersync
                    lstIdNamePair = ImportPasswordPolicy(objExportSecurity.ArrPasswordPolicy, objDB, iLoginId, iCompanyId);
                    // Groups failures by location. Example: failures (ID 5, Tag 2), (7, 3), (9,
                    // 2), (5, 2) give two entries: location 2 with IDs [5, 9] after Distinct, and
                    // location 3 with [7]. failedPasswordPolicy holds the locations already
                    // handled, so later pairs of the same location are skipped. The cost is
                    // quadratic in the number of failures.
                    i = 0;
                    for (; i < lstIdNamePair.Count; i++)
                    {
                        iFailedLocationId = Convert.ToInt32(lstIdNamePair[i].Tag);
                        // arrPwdPolicyId is a scratch buffer reused for each location and each
                        // stage, so it is emptied before collecting.
                        arrPwdPolicyId.Clear();
                        if (failedPasswordPolicy.Contains(iFailedLocationId) == false)
                        {
                            for (int j = 0; j < lstIdNamePair.Count; j++)
                            {
                                if (Convert.ToInt32(lstIdNamePair[j].Tag) == iFailedLocationId)
                                {
                                    arrPwdPolicyId.Add(lstIdNamePair[j].ID);
                                }
                            }
                            failedPasswordPolicy.Add(iFailedLocationId);
                            objSyncStatus.Add(new SyncStatus()
                            {
                                iDocumentType = 0,
                                iFailedIds = arrPwdPolicyId.Distinct().ToArray(),
                                arrSyncStatusDetails = new SyncStatusDetails[]
                                {
                                        new SyncStatusDetails
                                        {
                                            bStatus = false,
                                            iLocationId = iFailedLocationId
                                        }
                                }
                            });
                        }
                    }
                    // Emptied so a stage that is skipped because its array is null leaves no stale
                    // failures behind.
                    lstIdNamePair.Clear();

                    //// Import Profiles data
                    //// 3-Usersync
                    if (objExportSecurity.ArrProfiles != null)
                    {
                        // All local menu and action IDs are loaded once and passed in, so
                        // ImportProfiles can skip menus this database lacks and insert missing
                        // actions without querying per item.
                        strSqlCmd = "select iMenuId from mCore_Menu";
                        objCmd = objDB.GetSqlStringCommand(strSqlCmd);
                        objDr = objDB.ExecuteReader(objCmd);
                        while (objDr.Read())
                        {
                            arrMenuId.Add(Convert.ToInt32(objDr[0]));
                        }
                        objDr.Close();

                        strSqlCmd = "select iActionId from mSec_Actions";
                        objCmd = objDB.GetSqlStringCommand(strSqlCmd);
                        objDr = objDB.ExecuteReader(objCmd);
                        while (objDr.Read())
                        {
                            arrActionId.Add(Convert.ToInt32(objDr[0]));
                        }
                        objDr.Close();

                        lstIdNamePair = ImportProfiles(objExportSecurity.ArrProfiles, arrMenuId.ToArray(), arrActionId.ToArray(), objDB, iLoginId, iCompanyId);
                        // The buffer and the seen-location list still hold values from the policy
                        // stage, so both are reset before grouping profile failures.
                        arrPwdPolicyId.Clear();
                        failedPasswordPolicy.Clear();
                        i = 0;
                        for (; i < lstIdNamePair.Count; i++)
                        {
                            iFailedLocationId = Convert.ToInt32(lstIdNamePair[i].Tag);
                            arrPwdPolicyId.Clear();
                            if (failedPasswordPolicy.Contains(iFailedLocationId) == false)
                            {
                                for (int j = 0; j < lstIdNamePair.Count; j++)
                                {
                                    if (Convert.ToInt32(lstIdNamePair[j].Tag) == iFailedLocationId)
                                    {
                                        arrPwdPolicyId.Add(lstIdNamePair[j].ID);
                                    }
                                }
                                failedPasswordPolicy.Add(iFailedLocationId);
                                // ImportProfiles can report the same profile several times, once
                                // per failed action or detail insert; Distinct reduces that to one
                                // ID per location.
                                objSyncStatus.Add(new SyncStatus()
                                {
                                    iDocumentType = 1,
                                    iFailedIds = arrPwdPolicyId.Distinct().ToArray(),
                                    arrSyncStatusDetails = new SyncStatusDetails[]
                                    {
                                        new SyncStatusDetails
                                        {
                                            bStatus = false,
                                            iLocationId = iFailedLocationId
                                        }
                                    }
                                });
                            }
                        }
                    }
                    lstIdNamePair.Clear();

                    //// Import Roles data
                    //// 3-Usersync
                    if (objExportSecurity.ArrRoles != null)
                    {
                        // ImportRoles returns only roles whose SaveRole call failed, with the IDs
                        // it looked up by name in this database, or 0 for names unknown here.
                        lstIdNamePair = ImportRoles(objExportSecurity.ArrRoles, objDB, iLoginId, iCompanyId, iLocationId);
                        // Reset again so role failures are grouped independently of the profile
                        // stage.
                        arrPwdPolicyId.Clear();
                        failedPasswordPolicy.Clear();
                        i = 0;
                        for (; i < lstIdNamePair.Count; i++)
                        {
                            iFailedLocationId = Convert.ToInt32(lstIdNamePair[i].Tag);
                            arrPwdPolicyId.Clear();
                            if (failedPasswordPolicy.Contains(iFailedLocationId) == false)
                            {
                                for (int j = 0; j < lstIdNamePair.Count; j++)
                                {
                                    if (Convert.ToInt32(lstIdNamePair[j].Tag) == iFailedLocationId)
                                    {
                                        arrPwdPolicyId.Add(lstIdNamePair[j].ID);
                                    }
                                }
                                failedPasswordPolicy.Add(iFailedLocationId);
                                objSyncStatus.Add(new SyncStatus()
                                {
                                    iDocumentType = 2,
                                    iFailedIds = arrPwdPolicyId.Distinct().ToArray(),
                                    arrSyncStatusDetails = new SyncStatusDetails[]
                                    {
                                        new SyncStatusDetails
                                        {
                                            bStatus = false,
                                            iLocationId = iFailedLocationId
                                        }
                                    }
                                });
                            }
                        }
                    }
                    lstIdNamePair.Clear();


                    //// Import Users data
                    //// 3-Usersync
                    if (objExportSecurity.ArrUsers != null)
                    {
                        // Every user is passed, regardless of its exported UserID.
                        for (i = 0; i < objExportSecurity.ArrUsers.Length; i++)
                        {
                            if (ImportUser(objExportSecurity.ArrUsers[i], objDB, iLoginId, iCompanyId, iLocationId) == -1)
                            {
                                // ImportUser has already replaced UserID with the ID found for the
                                // login name in this database, or 0 when none matched, before
                                // saving, so that value is what gets recorded; Tag is the location
                                // carried in the export.
                                lstIdNamePair.Add(new IdNamePair()
                                {
                                    ID = objExportSecurity.ArrUsers[i].UserID,
                                    Tag = objExportSecurity.ArrUsers[i].LocationId
                                });
                            }
                        }

                        // Reset so user failures are grouped independently of the role stage.
                        arrPwdPolicyId.Clear();
                        failedPasswordPolicy.Clear();
                        i = 0;
                        for (; i < lstIdNamePair.Count; i++)
                        {
                            iFailedLocationId = Convert.ToInt32(lstIdNamePair[i].Tag);
                            arrPwdPolicyId.Clear();
                            if (failedPasswordPolicy.Contains(iFailedLocationId) == false)
                            {
                                for (int j = 0; j < lstIdNamePair.Count; j++)
                                {
                                    if (Convert.ToInt32(lstIdNamePair[j].Tag) == iFailedLocationId)
                                    {
                                        arrPwdPolicyId.Add(lstIdNamePair[j].ID);
                                    }
                                }
                                failedPasswordPolicy.Add(iFailedLocationId);
                                objSyncStatus.Add(new SyncStatus()
                                {
                                    iDocumentType = 3,
                                    iFailedIds = arrPwdPolicyId.Distinct().ToArray(),
                                    arrSyncStatusDetails = new SyncStatusDetails[]
                                    {
                                        new SyncStatusDetails
                                        {
                                            bStatus = false,
                                            iLocationId = iFailedLocationId
                                        }
                                    }
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { strErrorMsg = ex.Message; }
            finally
            {
                // Closes the connection opened at the start, also when a stage threw.
                if (objDBConnection.State != ConnectionState.Closed)
                    objDBConnection.Close();
            }
            // Holds failures only. An empty array means every stage succeeded or there was nothing
            // to import; after an exception the entries gathered before it are still returned,
            // with strErrorMsg set.
            return objSyncStatus.ToArray();
        }

        /// <summary>
        /// XML To Object
        /// </summary>
        /// <param name="strXML"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        private object GetDataFromXml(string strXml, Type t)
        {
            // Deserializes one element's outer XML into type t. The root element must match what
            // XmlSerializer expects for t, otherwise Deserialize throws InvalidOperationException,
            // which propagates to the caller's catch. A new serializer is built on every call.
            XmlSerializer objSerializer = new XmlSerializer(t);
            StringReader objSreader = new StringReader(strXml);
            XmlTextReader objXreader = new XmlTextReader(objSreader);
            // No resolver, so DTD or entity references inside the fragment are not fetched.
            objXreader.XmlResolver = null;

            object objSObject;
            objSObject = objSerializer.Deserialize(objXreader);
            objXreader.Close();
            objSreader.Close();

            return objSObject;
        }

        /// <summary>
        /// Import Process of Password Policies
        /// </summary>
        /// <param name="arrPasswordPolicy"></param>
        /// <param name="objDB"></param>
        /// <param name="iLoginId"></param>
        /// <param name="iCompanyId"></param>
        private List<IdNamePair> ImportPasswordPolicy(PasswordPolicyData[] arrPasswordPolicy, Database objDB, int iLoginId, int iCompanyId)
        {
            // Saves each exported policy through SavePasswordPolicy with the importing login as
            // creator. Policies whose save returns -1 are returned as (PolicyID, exported
            // LocationId) pairs; a null array gives an empty list.
            string strSqlCmd = string.Empty;
            PasswordPolicy objPwdPolicy = new PasswordPolicy();
            List<IdNamePair> lstIdNamePair = new List<IdNamePair>();
            if (arrPasswordPolicy != null)
            {
                for (int i = 0; i < arrPasswordPolicy.Length; i++)
                {
                    // CreatedBy is overwritten on the caller's array element, so the
                    // ExportSecurity object is changed in place.
                    arrPasswordPolicy[i].CreatedBy = iLoginId;
                    // -1 marks a failed save; the pair added below is what the caller groups by
                    // location.
                    if (objPwdPolicy.SavePasswordPolicy(arrPasswordPolicy[i], iCompanyId) == -1)
                    {
                        if (bWriteLog)
                            FConvert.LogFile(strFileName, "Password policy: \"" + arrPasswordPolicy[i].PolicyName + "\" imported");
                        lstIdNamePair.Add(new IdNamePair()
                        {
                            ID = arrPasswordPolicy[i].PolicyID,
                            Tag = arrPasswordPolicy[i].LocationId
                        });
                    }
                }
            }
            return lstIdNamePair;
        }

        /// <summary>
        /// Import Process of Profiles
        /// </summary>
        /// <param name="arrProfiles"></param>
        /// <param name="objDB"></param>
        /// <param name="iLoginId"></param>
        /// <param name="iCompanyId"></param>
        private List<IdNamePair> ImportProfiles(Profile[] arrProfiles, int[] arrMenuIDs, int[] arrActionIDs, Database objDB, int iLoginId, int iCompanyId)
        {
            // For each exported profile, inserts or updates its header by name, then rebuilds its
            // detail rows. All mSec_ProfileDetails rows for the profile are deleted and
            // re-inserted from MenuPermission, skipping menus absent from arrMenuIDs and first
            // inserting actions absent from arrActionIDs. Failures come back as (ProfileId,
            // exported LocationId) pairs, possibly several per profile.
            DbCommand cmd = null;
            DbConnection objDBConnection = null;
            Roles objRole = new Roles();
            List<IdNamePair> lstIdNamePair = new List<IdNamePair>();
            string strSqlCmd = string.Empty;
            string sSqlCmd = string.Empty;
            int iMenuId = 0;
            int iProfileId = 0;
            int iLocationId = 0;

            if (arrProfiles != null)
            {
                // A separate connection is opened for the action and detail inserts, which attach
                // it to their command explicitly.
                objDBConnection = objDB.CreateConnection();
                objDBConnection.Open();
                // Company location, 0 if null or if mCore_Company has no row; it becomes
                // iLocationId of inserted and updated headers.
                strSqlCmd = "select ISNULL(iLocationId, 0) from mCore_Company";
                cmd = objDB.GetSqlStringCommand(strSqlCmd);
                iLocationId = Convert.ToInt32(objDB.ExecuteScalar(cmd));
                for (int i = 0; i < arrProfiles.Length; i++)
                {
                    arrProfiles[i].CreatedBy = iLoginId;
                    bool bIsLocationpresent = false;
                    // CheckProfileName reports whether the name already exists and may return its
                    // local ID through the ref argument. iProfileId is declared outside the loop,
                    // so its value is shared across iterations.
                    bool bNameExists = objRole.CheckProfileName(arrProfiles[i].ProfileName, ref iProfileId, iCompanyId);
                    // The exported ProfileId is replaced by the local one only when a positive ID
                    // comes back.
                    if (iProfileId > 0)
                        arrProfiles[i].ProfileId = iProfileId;

                    // New profile: inserted with editing location 0, the company location, and
                    // bModifiedDiffLoc 0 because bIsLocationpresent is still false. Today's date
                    // and time serve as both created and modified stamps. The name is not
                    // formatted into the text; it is bound as @sProfileName when the command runs.
                    if (bNameExists == false)
                    {
                        
                        strSqlCmd = string.Format("insert into mSec_ProfileHeader(sProfileName," +
                            "iCreatedBy,iCreatedDate,iCreatedTime, iSyncReceivedDate,iEditingLocation, iLocationId, bModifiedDiffLoc" +
                            ", iModifiedDate, iModifiedTime) " +
                              "values(@sProfileName,{1},{2},{3},{4},{5},{6},{7},{8},{9})",
                            arrProfiles[i].ProfileName, arrProfiles[i].CreatedBy, new Date().GetToday(m_objCalType).Value,
                             (int)Time.Now, new FDateTime().NowLong(m_objCalType), 0, iLocationId, !bIsLocationpresent ? 0 : 1, new Date().GetToday(m_objCalType).Value,
                             (int)Time.Now);
                    }
                    else if (arrProfiles[i].ProfileId != 0)
                    {
                        // Existing profile: if its header was stored under a location other than
                        // this company's, the update sets bModifiedDiffLoc to 1 and moves
                        // iEditingLocation to the company location; otherwise the two are already
                        // equal and the flag is 0. Example: stored location 4 and company location
                        // 7 give iEditingLocation 7, iLocationId 7 and flag 1.
                        sSqlCmd = string.Format("select ISNULL(iLocationId, 0) from mSec_ProfileHeader where iProfileId = {0}", arrProfiles[i].ProfileId);
                        cmd = objDB.GetSqlStringCommand(sSqlCmd);
                        int iEditingLocation = Convert.ToInt32(objDB.ExecuteScalar(cmd));
                        if (iLocationId != iEditingLocation)
                        {
                            bIsLocationpresent = true;
                            iEditingLocation = iLocationId;
                        }
                        // {0} again stands for the name, which is bound as a parameter. The other
                        // placeholders are filled from the arguments in order, with {1} the
                        // profile ID in the WHERE clause.
                        strSqlCmd = string.Format("Update mSec_ProfileHeader set sProfileName=@sProfileName, iModifiedBy = {2}, iModifiedDate = {3}, iModifiedTime = {4}, iSyncReceivedDate = {5}"+
                            ", iEditingLocation = {6}, iLocationId = {7}, bModifiedDiffLoc = {8} where iProfileId = {1}",
                            arrProfiles[i].ProfileName, arrProfiles[i].ProfileId, arrProfiles[i].CreatedBy, new Date().GetToday(m_objCalType).Value, (int)Time.Now, new FDateTime().NowLong(m_objCalType)
                            , iEditingLocation, iLocationId, !bIsLocationpresent ? 0 : 1);
                    }
                    cmd = objDB.GetSqlStringCommand(strSqlCmd);
                    objDB.AddInParameter(cmd, "@sProfileName", DbType.String, arrProfiles[i].ProfileName);
                    // Zero affected rows counts as a failure, and the detail rows are then left
                    // untouched.
                    if (Convert.ToInt32(objDB.ExecuteNonQuery(cmd)) <= 0)
                    {
                        lstIdNamePair.Add(new IdNamePair()
                        {
                            ID = arrProfiles[i].ProfileId,
                            Tag = arrProfiles[i].LocationId
                        });
                    }
                    else
                    {
                        // The ID is read back by name, so a header inserted just above gets its
                        // detail rows under the ID the database gave it.
                        strSqlCmd = "select iProfileId from mSec_ProfileHeader where sProfileName=@sProfileName";
                        DbCommand objCmd = objDB.GetSqlStringCommand(strSqlCmd);
                        objDB.AddInParameter(objCmd, "@sProfileName", DbType.String, arrProfiles[i].ProfileName);
                        iProfileId = Convert.ToInt32(objDB.ExecuteScalar(objCmd));
                        ////For Editing a role we are deleting the corresponding mSec_ProfileDetails and re-creating it
                        strSqlCmd = String.Format("delete from mSec_ProfileDetails where iProfileId = {0}", iProfileId);
                        cmd = objDB.GetSqlStringCommand(strSqlCmd);
                        // Deleting zero rows returns 0, which still passes, so a new profile goes
                        // on to insert its details.
                        if (Convert.ToInt32(objDB.ExecuteNonQuery(cmd)) >= 0)
                        {
                            for (int col = 0; col < arrProfiles[i].MenuPermission.Length; col++)
                            {
                                iMenuId = arrProfiles[i].MenuPermission[col].MenuId;
                                // Menus missing from this database are skipped without being
                                // reported.
                                if (arrMenuIDs.Contains(arrProfiles[i].MenuPermission[col].MenuId))
                                {
                                    for (int row = 0; row < arrProfiles[i].MenuPermission[col].ActionData.Length; row++)
                                    {
                                        // Actions unknown here are inserted into mSec_Actions with
                                        // their exported ID and name. The command object is reused
                                        // on the import connection, so its earlier parameters are
                                        // cleared first.
                                        if (!arrActionIDs.Contains(arrProfiles[i].MenuPermission[col].ActionData[row].ID))
                                        {
                                            strSqlCmd = String.Format("insert into mSec_Actions(iActionId, sAction) values({0},@sAction)",
                                                    arrProfiles[i].MenuPermission[col].ActionData[row].ID);
                                            cmd.Connection = objDBConnection;
                                            cmd.CommandType = CommandType.Text;
                                            cmd.CommandText = strSqlCmd;
                                            cmd.Parameters.Clear();
                                            objDB.AddInParameter(cmd, "@sAction", DbType.String, arrProfiles[i].MenuPermission[col].ActionData[row].Name);
                                            // A -1 result records the profile as failed and skips
                                            // the detail row for this action.
                                            if (Convert.ToInt32(objDB.ExecuteNonQuery(cmd)) == -1)
                                            {
                                                lstIdNamePair.Add(new IdNamePair()
                                                {
                                                    ID = arrProfiles[i].ProfileId,
                                                    Tag = arrProfiles[i].LocationId
                                                });
                                                continue;
                                            }
                                            // The new action ID is appended to the local list, so
                                            // later profiles that reference it do not insert it
                                            // again.
                                            arrActionIDs = arrActionIDs.Concat(new int[] { arrProfiles[i].MenuPermission[col].ActionData[row].ID }).ToArray();
                                        }

                                        // The details were just deleted, so this count only finds
                                        // rows added earlier in this same loop, such as an action
                                        // listed twice under one menu, and prevents duplicate
                                        // rows.
                                        strSqlCmd = string.Format("select COUNT(*) from mSec_ProfileDetails where iActionId = {0} and iMenuId = {1} and iProfileId = {2}", 
                                            arrProfiles[i].MenuPermission[col].ActionData[row].ID, iMenuId, iProfileId);
                                        cmd = objDB.GetSqlStringCommand(strSqlCmd);
                                        if (Convert.ToInt32(objDB.ExecuteScalar(cmd)) <= 0)
                                        {
                                            // The command built for the count is retargeted to the
                                            // import connection and reused for the insert.
                                            sSqlCmd = String.Format("insert into mSec_ProfileDetails(iProfileId,iMenuId,iActionId) values({0},{1},{2})",
                                                iProfileId, iMenuId, arrProfiles[i].MenuPermission[col].ActionData[row].ID);
                                            cmd.Connection = objDBConnection;
                                            cmd.CommandType = CommandType.Text;
                                            cmd.CommandText = sSqlCmd;
                                            // Failures are recorded without stopping the loop, so
                                            // one profile may be reported several times.
                                            if (Convert.ToInt32(objDB.ExecuteNonQuery(cmd)) == -1)
                                            {
                                                lstIdNamePair.Add(new IdNamePair()
                                                {
                                                    ID = arrProfiles[i].ProfileId,
                                                    Tag = arrProfiles[i].LocationId
                                                });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A negative result from the delete marks the whole profile as failed
                            // and skips its details.
                            lstIdNamePair.Add(new IdNamePair()
                            {
                                ID = arrProfiles[i].ProfileId,
                                Tag = arrProfiles[i].LocationId
                            });
                        }
                    }
                }
            }
            return lstIdNamePair;
        }
        /// <summary>
        /// Import Process of Roles
        /// </summary>
        /// <param name="arrRoles"></param>
        /// <param name="objDB"></param>
        /// <param name="iLoginId"></param>
        /// <param name="iCompanyId"></param>
        private List<IdNamePair> ImportRoles(Role[] arrRoles, Database objDB, int iLoginId, int iCompanyId, int iLocationId)
        {
            // Re-links each exported role to this database by name, looking up its password
            // policy, its profiles and its own ID, then saves it through Roles.SaveRole. Roles
            // whose save returns false come back as (RoleId, exported LocationId) pairs. arrRoles
            // must not be null, since the loop reads its length directly.
            if (bWriteLog)
                FConvert.LogFile(strFileName, "--> Importing roles called");
            Roles objRole = new Roles();
            DbCommand cmd;
            IDataReader objDr;
            IdNamePair objIdNamePair = new IdNamePair();
            List<IdNamePair> lstIdNamePair;
            lstIdNamePair = new List<IdNamePair>();
            var objSql = new StringBuilder();
            List<IdNamePair> failedRole = new List<IdNamePair>();
            string strSqlCmd;
            for (int i = 0; i < arrRoles.Length; i++)
            {
                arrRoles[i].CreatedBy = iLoginId;
                // Reset for each role, so a role without profiles does not reuse the previous
                // role's IN list.
                objSql = new StringBuilder();
                // Builds the IN list of parameter names, one per profile. Example: three profiles
                // give "(@sProfileName0, @sProfileName1, @sProfileName2)". With no profiles objSql
                // stays empty and the profile lookup below is skipped.
                if (arrRoles[i].Profiles != null && arrRoles[i].Profiles.Length > 0)
                {
                    objSql.Append("(@sProfileName0");

                    for (int j = 1; j < arrRoles[i].Profiles.Length; j++)
                    {
                        objSql.Append(String.Format(", @sProfileName{0}", j));
                    }
                    objSql.Append(")");
                }
                ////The original IDs are lost. So we have to look into db to fetch the IDs and reassign it to the class variable
                strSqlCmd = "select iPwdPolicyId from mSec_PasswordPolicy where sPwdPolicy = @sPwdPolicy";
                cmd = objDB.GetSqlStringCommand(strSqlCmd);
                objDB.AddInParameter(cmd, "@sPwdPolicy", DbType.String, arrRoles[i].PasswordPolicyName);
                objDr = objDB.ExecuteReader(cmd);
                // When no policy with that name exists, PwdPolicyId keeps the exported value.
                if (objDr.Read())
                {
                    arrRoles[i].PwdPolicyId = Convert.ToInt32(objDr[0]);
                }
                objDr.Close();

                if (objSql.Length > 0)
                {
                    // Only the parameter names are formatted into the text; the profile names
                    // themselves are bound below.
                    strSqlCmd = String.Format("select iProfileId from mSec_ProfileHeader where sProfileName in {0}", objSql);
                    cmd = objDB.GetSqlStringCommand(strSqlCmd);
                    for (int j = 0; j < arrRoles[i].Profiles.Length; j++)
                    {
                        objDB.AddInParameter(cmd, "@sProfileName" + j, DbType.String, arrRoles[i].Profiles[j].Name);
                    }
                    objDr = objDB.ExecuteReader(cmd);
                    // The list is shared across roles, so it is cleared before reading, and
                    // ToArray then gives the role its own copy.
                    lstIdNamePair.Clear();
                    while (objDr.Read())
                    {
                        objIdNamePair = new IdNamePair();
                        objIdNamePair.ID = Convert.ToInt32(objDr[0]);
                        lstIdNamePair.Add(objIdNamePair);
                    }
                    objDr.Close();
                    // Profiles is replaced by pairs carrying only an ID. Names not found here are
                    // dropped, and the order follows the query result rather than the export.
                    arrRoles[i].Profiles = lstIdNamePair.ToArray();
                }
                strSqlCmd = "select iRoleId from mSec_RoleHeader where sRoleName = @sRoleName";
                cmd = objDB.GetSqlStringCommand(strSqlCmd);
                objDB.AddInParameter(cmd, "@sRoleName", DbType.String, arrRoles[i].RoleName);
                objDr = objDB.ExecuteReader(cmd);
                if (objDr.Read())
                {
                    arrRoles[i].RoleId = Convert.ToInt32(objDr[0]);
                }
                else
                {
                    // 0 for a role name unknown here; this is the value SaveRole receives and the
                    // one a failure reports.
                    arrRoles[i].RoleId = 0;
                }
                objDr.Close();

                // iLocationId is the company location read by the caller from mCore_Company.
                if (objRole.SaveRole(arrRoles[i], iCompanyId, iLocationId) == false)
                {
                    if (bWriteLog)
                        FConvert.LogFile(strFileName, "Role saving failed: " + arrRoles[i].RoleName);
                    failedRole.Add(new IdNamePair()
                    {
                        ID = arrRoles[i].RoleId,
                        Tag = arrRoles[i].LocationId
                    });
                }
                else
                {
                    if (bWriteLog)
                        FConvert.LogFile(strFileName, "Role saved: " + arrRoles[i].RoleName);
                }
            }
            return failedRole;
        }

        /// <summary>
        /// Import Process of Users
        /// </summary>
        /// <param name="objUserData"></param>
        /// <param name="objDB"></param>
        /// <param name="iLoginId"></param>
        /// <param name="iCompanyId"></param>
        private int ImportUser(UserData objUserData, Database objDB, int iLoginId, int iCompanyId, int iLocationId)
        {
            // Rewrites the exported user's references to this database's IDs by matching names,
            // then saves it through SaveUser with true as the second argument and returns the
            // resulting ID, which callers compare against -1. The UserData object is modified in
            // place.
            DbCommand cmd = null;
            IDataReader objDr = null;
            List<string> allProfile = new List<string>();
            IdNamePair profile = new IdNamePair();
            string strSqlCmd = string.Empty;

            objUserData.CreatedBy = iLoginId;
            //// Check if the user already exists
            strSqlCmd = "select iUserId from mSec_Users where UPPER(sLoginName) = @sLoginName";
            cmd = objDB.GetSqlStringCommand(strSqlCmd);
            // Both sides are upper-cased, so the login match ignores letter case.
            objDB.AddInParameter(cmd, "@sLoginName", DbType.String, objUserData.LoginName.ToUpper());
            objDr = objDB.ExecuteReader(cmd);
            if (objDr.Read())
            {
                objUserData.UserID = Convert.ToInt32(objDr[0]);
            }
            else
            {
                // No match: the user, and its POS record if present, are passed to SaveUser with
                // ID 0.
                objUserData.UserID = 0;
                if (objUserData.POSData != null)
                    objUserData.POSData.UserId = 0;
            }
            objDr.Close();
            // For a known user, POSData.UserId is reset and then set only if an mSec_UsersPOS row
            // exists, so a user without one is sent with POS ID 0.
            if (objUserData.UserID > 0 && objUserData.POSData != null)
            {
                //// There is a chance the POS data would be null, in that case we need not check for  it (POS is NULL only if FACAPPOS is not being used)
                strSqlCmd = String.Format("select iUserId from mSec_UsersPOS where iUserId = {0}", objUserData.UserID);
                cmd = objDB.GetSqlStringCommand(strSqlCmd);
                objDr = objDB.ExecuteReader(cmd);
                objUserData.POSData.UserId = 0;
                if (objDr.Read())
                {
                    objUserData.POSData.UserId = Convert.ToInt32(objDr[0]);
                }
                objDr.Close();
            }
            // If the role name is not found here, ERPRole.ID keeps the exported value.
            if (objUserData.ERPRole != null)
            {
                //// role id at site may be diff from the role id of the data importing, because of this role name is sent.
                strSqlCmd = "select iRoleId from mSec_RoleHeader where sRoleName = @sRoleName";
                cmd = objDB.GetSqlStringCommand(strSqlCmd);
                objDB.AddInParameter(cmd, "@sRoleName", DbType.String, objUserData.ERPRole.Name);
                objDr = objDB.ExecuteReader(cmd);
                if (objDr.Read())
                {
                    objUserData.ERPRole.ID = Convert.ToInt32(objDr[0]);
                }
                objDr.Close();
            }
            //// Check if the multi lingional support is being given
            strSqlCmd = String.Format("select iLanguageId from cCore_LanguageSupported where iLanguageId = {0}", objUserData.AltLanguage);
            cmd = objDB.GetSqlStringCommand(strSqlCmd);
            objDr = objDB.ExecuteReader(cmd);
            // An alternative language not listed in cCore_LanguageSupported is reset to 0;
            // AltLanguage is formatted into the query as a number.
            if (objDr.Read() == false)
            {
                objUserData.AltLanguage = 0;
            }
            objDr.Close();

            strSqlCmd = "select iPwdPolicyId from mSec_PasswordPolicy where sPwdPolicy = @sPwdPolicy";

            cmd = objDB.GetSqlStringCommand(strSqlCmd);
            objDB.AddInParameter(cmd, "@sPwdPolicy", DbType.String, objUserData.PasswordPolicyName);
            objDr = objDB.ExecuteReader(cmd);
            // As with roles, a policy name missing here leaves the exported PasswordPolicy ID in
            // place.
            if (objDr.Read())
            {
                objUserData.PasswordPolicy = Convert.ToInt32(objDr[0]);
            }
            objDr.Close();

            return SaveUser(objUserData, true, iCompanyId, iLocationId).ID;
        }
        #endregion

        public IdNamePair[] GetLockedUser(int iCompanyId)
        {
            // Lists users with iStatus 2 whose iLockedTill is nonzero and later than the current
            // moment, encoded through FDateTime with m_objCalType. Each user comes back as an ID,
            // login name and lock-until value in Tag. On any exception the result is a single pair
            // with ID -1 and the exception message as Name.
            List<IdNamePair> oIdNameList = new List<IdNamePair>();
            // Assigns the class-level db field rather than a local, so the database chosen here
            // stays set on this instance afterwards.
            db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            var objCmd = default(DbCommand);
            IDataReader objReader = null;
            DateTime oDateTime = DateTime.Now;

            try
            {
                string strSqlCommand = string.Format("SELECT iUserId, sLoginName,iLockedTill FROM mSec_Users WHERE iStatus = 2");
                objCmd = db.GetSqlStringCommand(strSqlCommand);
                objReader = db.ExecuteReader(objCmd);
                while (objReader.Read())
                {
                    IdNamePair oIdName = new IdNamePair();
                    oIdName.ID = Convert.ToInt32(objReader["iUserId"]);
                    oIdName.Name = objReader["sLoginName"].ToString();
                    oIdName.Tag = Convert.ToInt64(objReader["iLockedTill"]);
                    // Rows with 0 are left out. Otherwise both values are compared as long
                    // integers: a stored value equal to or below the current FDateTime value has
                    // already passed, so that user is skipped.
                    if (Convert.ToInt64(oIdName.Tag) != 0)
                    {
                        if (Convert.ToInt64(oIdName.Tag) > new FDateTime(oDateTime,m_objCalType).Value)
                        {
                            oIdNameList.Add(oIdName);
                        }
                    }
                }

                objReader.Close();
            }
            catch (Exception _Ex)
            {
                // Users read before the exception are discarded, so callers can test for the
                // single ID -1 entry.
                oIdNameList.Clear();
                oIdNameList.Add(new IdNamePair { ID = -1, Name = _Ex.Message });
            }
            return oIdNameList.ToArray();
        }
    }
}
