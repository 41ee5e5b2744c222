/*
 * Migrates data from a Focus7 company database into Focus8 in separate steps. Source-side steps
 * clean names and codes in Focus7 through m_F7db after CreateF7DbConnection has run for the
 * company code. Target-side steps write preferences, transactions, authorization flows, workflows
 * and master definitions through m_F8db for the year in m_iYearId. Authorization and workflow data
 * are read from Authorization.xml and Links.xml under m_sPath. Helper tables and columns (CurrMap,
 * TagsMapping and two cCore_MasterDef columns) are created before the steps that use them and
 * dropped afterwards. Every method except UpdateArabicVoucherTypes catches its exceptions, writes
 * them to MigrationLog.txt when bWriteLog is set, and in most cases returns the message through a
 * ref string.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;

namespace Focus.Masters.BL

{
    /// <summary>
    /// The class implements the methods to Migrate Focus7 data into Focus8.
    /// </summary>
    public partial class Migration
    {
        #region Language support issues
        /// <summary>
        /// <param name="sCompanyCode">string object Company code</param>
        /// <param name="strErrorMsg">string object Error message.</param>
        /// This function updates the ArabicName with the Name, when the single language configuration.
        /// </summary>
        public void CorrectArabicDataWhenSingleLanguage (string sCompanyCode, ref string strErrorMsg)
        {
            // Runs with the company code before anything touches m_F7db, so the updates below go
            // through whatever connection this call leaves in m_F7db.
            CreateF7DbConnection(sCompanyCode);
            try
            {
                // There is no WHERE clause, so ArabicName is replaced by Name on every custflds
                // row and any Arabic text already stored there is lost; vtypes gets the same
                // treatment below.
                string sSql = string.Format(@"  update custflds set ArabicName=Name");
                m_F7db.ExecuteNonQuery(CommandType.Text, sSql);

                sSql = string.Format(@"  update vtypes set ArabicName=Name");
                m_F7db.ExecuteNonQuery(CommandType.Text, sSql);
            }
            catch (Exception ex)
            {
                // If the custflds update throws, the vtypes update never runs; the log entry
                // depends on bWriteLog, but the message always reaches the caller through
                // strErrorMsg.
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                         DateTime.Now, MethodBase.GetCurrentMethod().Name, ex.ToString()));
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// <param name="strErrorMsg">string object Error message.</param>
        /// This function corrects certain invalid data in Focus7.
        /// </summary>
        public void CorrectInvalidData(ref string strErrorMsg)
        {
            // No CreateF7DbConnection call is made here, so m_F7db must already point at the
            // intended Focus7 database from an earlier call such as
            // CorrectArabicDataWhenSingleLanguage or CheckLanguageSupported.
            try
            {
                // The statements go as one batch, and their order matters. ArabicName is copied
                // from Name before Name is padded, then each is padded on its own. For example,
                // Name "SI" with Vt "12" ends up as Name "SI-12" and ArabicName "SI-12". Rows
                // whose TableName starts with "old" and voucher types with VoucherType 0 or less
                // are deleted. Negative Code and Code2 values are clamped to 0. The tablename <
                // 'u0040' test compares strings, not numbers.
                string sSql = string.Format(@"  delete custflds where substring(TableName,1,3)='old'
                                                    update custflds set ExtraFldLayoutName='' where tablename <'u0040' 
                                                    update vtypes set ArabicName=Name
                                                    update vtypes set Name =Name +'-'+ Vt where len(Name)<3
                                                    update vtypes set ArabicName =ArabicName +'-'+ Vt where len(ArabicName)<3
                                                    Delete from vtypes where VoucherType<=0

                                                    update custflds set Code=0 where Code<0
                                                    update custflds set Code2=0 where Code2<0

                                                    update TblSalesScreenColumn set Code=0 where Code<0
                                                    update TblSalesScreenColumn set Code2=0 where Code2<0

                                                    update vtypes set Code=0 where Code<0");
                m_F7db.ExecuteNonQuery(CommandType.Text, sSql);
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                         DateTime.Now, MethodBase.GetCurrentMethod().Name, ex.ToString()));
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// <param name="sCompanyCode">string object Company code</param>
        /// <param name="strErrorMsg">string object Error message.</param>
        /// This function checks whether the Arabic Language is Supported in the Focus7.
        /// </summary>
        public bool CheckLanguageSupported(string sCompanyCode, ref string strErrorMsg)
        {
            // Must run before m_F7db is queried; the count below reads whichever database this
            // call leaves selected.
            CreateF7DbConnection(sCompanyCode);
            try
            {
                // Counts voucher types whose ArabicName begins with "?" and inverts the result
                // with CASE: a count of 0 yields 1, and any other count yields 0. For example,
                // three such rows give 0.
                string sSql = string.Format(@"Select case count(*) when 0 then 1 else 0 end from vtypes 
                                                 where ArabicName like '{0}%'", "?");
                object value = m_F7db.ExecuteScalar(CommandType.Text, sSql);
                // Convert.ToBoolean turns 1 into true and 0 into false, so true means no
                // ArabicName starts with "?".
                return Convert.ToBoolean(value);
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                        DateTime.Now, MethodBase.GetCurrentMethod().Name, ex.ToString()));
                strErrorMsg = ex.Message;
                // A query failure also returns false, so callers can only tell it apart from a
                // real "not supported" by checking strErrorMsg.
                return false;
            }

        }

        /// <summary>
        /// <param name="sCompanyCode">string object Company code</param>
        /// <param name="strErrorMsg">string object Error message.</param>
        /// Retrieves the Voucher types having valid name from Focus7.
        /// </summary>
        public MigMaster[] GetArabicVoucherTypes(string sCompanyCode, ref string strErrorMsg)
        {
            // Must run before m_F7db is read, as in the other Focus7 methods here.
            CreateF7DbConnection(sCompanyCode);
            // Matching rows collect here and are turned into an array at the end, so a query with
            // no matches returns an empty array rather than null.
            List<MigMaster> arrVouchers = new List<MigMaster>();
            try
            {
                // Keeps rows whose ArabicName is non-empty and whose Name, uppercased with its
                // last three characters removed, still has text and contains no letter A to Z. A
                // Name of three characters or fewer leaves an empty prefix, so the CASE yields
                // NULL and NOT LIKE on NULL drops the row. For example, "1234567" keeps "1234" and
                // is returned, while "Sales" keeps "SA" and is dropped. Lines starting with -- are
                // SQL comments and have no effect.
                string sSql = string.Format(@"Select VoucherType,Vt,ArabicName,Name from vtypes 
                                                    where ArabicName <>'' 
                                                    and case  when substring(Upper(Name),1,len(name)- case when len(name)<3 then len(name) else 3 end) <>'' then  substring(Upper(Name),1,len(name)- case when len(name)<=3 then len(name) else 3 end) end not like '%[A-Z]%'                         
                                                    --and case  substring(Upper(Name),1,len(name)-3) when '' then 
															--case  substring(Upper(Name),1,len(name)-2) when '' then substring(Upper(Name),1,len(name)-1) else substring(Upper(Name),1,len(name)-2) end 
															--else substring(Upper(Name),1,len(Name)-3) end Not like '%[A-Z]%' 
                                                    ");
                using (IDataReader drMigMaster = m_F7db.ExecuteReader(CommandType.Text, sSql))
                {
                    while (drMigMaster.Read())
                    {
                        // VoucherType becomes ID, and Name, ArabicName and Vt are copied as
                        // strings. A NULL VoucherType makes Convert.ToInt32 throw, which ends the
                        // read through the catch block.
                        MigMaster objMigMaster = new MigMaster
                        {
                            ID = Convert.ToInt32(drMigMaster["VoucherType"]),
                            Name = drMigMaster["Name"].ToString(),
                            ArabicName = drMigMaster["ArabicName"].ToString(),
                            Vt = drMigMaster["Vt"].ToString()
                        };
                        arrVouchers.Add(objMigMaster);
                    }
                }

                // The reader is disposed by the using block before the array is built.
                return arrVouchers.ToArray();
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                        DateTime.Now, MethodBase.GetCurrentMethod().Name, ex.ToString()));
                strErrorMsg = ex.Message;
                // On failure the method returns null rather than a partial list, and the message
                // goes back in strErrorMsg.
                return null;
            }
        }

        /// <summary>
        /// <param name="arrMigMaster">Array of Voucher types details.</param>
        /// <param name="sCompanyCode">company code</param>
        /// <param name="strErrorMsg">string object Error message.</param>
        /// Updates the names of the Voucher types in Focus7.
        /// </summary>
        public void UpdateArabicVoucherTypes(MigMaster[] arrMigMaster, string sCompanyCode, ref string strErrorMsg)
        {
            // Must run before the loop so the updates go to this company's Focus7 database.
            CreateF7DbConnection(sCompanyCode);
            DbCommand objCmd = null;
            // A null or empty array does nothing. The loop has no try/catch, so a failing update
            // goes straight to the caller: earlier rows stay updated, later ones are skipped, and
            // strErrorMsg is not set.
            if ((arrMigMaster != null && arrMigMaster.Length > 0))
            {
                for (int iCounti = 0; iCounti < arrMigMaster.Length; iCounti++)
                {
                    // Each element gets its own parameterised command. Only Name is written,
                    // matched on VoucherType = ID, so elements shaped like those from
                    // GetArabicVoucherTypes can be passed back after their Name is edited.
                    objCmd = m_F7db.GetSqlStringCommand("update vtypes set Name= @Name where VoucherType=@VoucherType");
                    m_F7db.AddInParameter(objCmd, "@Name", DbType.String, arrMigMaster[iCounti].Name);
                    m_F7db.AddInParameter(objCmd, "@VoucherType", DbType.Int32, arrMigMaster[iCounti].ID);
                    // A CommandTimeout of 0 lets the command run with no time limit; the Focus8
                    // commands below use the same setting.
                    objCmd.CommandTimeout = 0;
                    m_F7db.ExecuteNonQuery(objCmd);
                }
            }
        }

        #endregion
        #region Migration Process
        /// <summary>
        /// <param name="arrCurrencyName">string array object Currency details.</param>
        /// <param name="strErrorMsg">string object Error message.</param>
        /// Update the default currency.
        /// </summary>
        private void UpdateDefaultCurrency(string[] arrCurrencyName, ref string strErrorMsg)
        {
            try
            {
                DbCommand preference = null;
                // These fixed category and field identifiers pick the preference row whose iValue
                // receives the currency id.
                int iCategoryIdDefCurr = 4;
                int iFieldIdDefCurr = 10;

                // Only the first entry of arrCurrencyName is used; a null or empty array leaves
                // the preference unchanged.
                if (arrCurrencyName != null && arrCurrencyName.Length > 0)
                {
                    MasterGeneration objMasterGeneration = new MasterGeneration(this.m_iCompanyId);
                    // If GetCurrencyId returns 0 or less the update is skipped, so an unknown
                    // currency name keeps the existing default.
                    int iCurrId = objMasterGeneration.GetCurrencyId(arrCurrencyName[0], false, this.m_iCompanyId);
                    if (iCurrId > 0)
                    {
                        // The table name is built from m_iYearId, so only that year's preference
                        // table is changed; the values are formatted into the SQL text, not passed
                        // as parameters.
                        preference = m_F8db.GetSqlStringCommand(
                          string.Format("update cCore_PreferenceVal_{0} set iValue={3} where iCategory={1} and iFieldId={2}",
                           m_iYearId, iCategoryIdDefCurr, iFieldIdDefCurr, iCurrId));
                        preference.CommandTimeout = 0;
                        m_F8db.ExecuteNonQuery(preference);
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are only logged. strErrorMsg is never assigned in this method, so
                // callers see no error.
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                         DateTime.Now, MethodBase.GetCurrentMethod().Name, ex.ToString()));
            }
        }

        /// <summary>
        /// <param name="strSourceDB">string object F7 database name.</param>
        /// Update the COGS settings.
        /// </summary>
        private void UpdateCOGSSettings(string strSourceDB)
        {
            try
            {
                DbCommand preference = null;
                int iCategoryIdInvSetting = 6;
                int iFieldIdIssueCOGS = 21;
                int iFieldIdReturnCOGS = 22;
                // The Focus7 source table is read by its three-part name through the Focus8
                // connection. "Focus5" is prefixed to strSourceDB and every "]" is doubled so the
                // name stays inside the brackets; for example, "ABC" becomes
                // [Focus5ABC]..TblSalesScreen.
                string sSql = string.Format("select max(PostCOGS) from [{0}]..TblSalesScreen", ("Focus5" + strSourceDB).Replace("]", "]]"));
                preference = m_F8db.GetSqlStringCommand(sSql);
                preference.CommandTimeout = 0;

                // MAX over an empty table returns NULL, and Convert.ToInt16 throws on DBNull, so
                // no preference is changed and the error is only logged.
                short iPostCOGS = Convert.ToInt16(m_F8db.ExecuteScalar(preference));
                // The two thresholds add up. A maximum PostCOGS of 1 sets only the issue field, 2
                // or more sets both the issue and return fields, and 0 or less sets neither. The
                // fields are only ever set to 1 here, never reset to 0.
                if (iPostCOGS > 0)
                {
                    preference = m_F8db.GetSqlStringCommand(
               string.Format("update cCore_PreferenceVal_{0} set iValue=1 where iCategory={1} and iFieldId={2}",
                m_iYearId, iCategoryIdInvSetting, iFieldIdIssueCOGS));
                    preference.CommandTimeout = 0;
                    m_F8db.ExecuteNonQuery(preference);
                }
                if (iPostCOGS > 1)
                {
                    preference = m_F8db.GetSqlStringCommand(
                  string.Format("update cCore_PreferenceVal_{0} set iValue=1 where iCategory={1} and iFieldId={2}",
                   m_iYearId, iCategoryIdInvSetting, iFieldIdReturnCOGS));
                    preference.CommandTimeout = 0;
                    m_F8db.ExecuteNonQuery(preference);
                }


            }
            catch (Exception ex)
            {
                // Errors are only logged; this method has no way to report them to the caller.
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                         DateTime.Now, MethodBase.GetCurrentMethod().Name, ex.ToString()));
            }
        }

        /// <summary>
        /// <param name="strSourceDB">string object F7 database name.</param>
        /// <param name="iYearId">YearId.</param>
        /// Update the Transaction data.
        /// </summary>
        private void UpdateTransactionData(string strSourceDB, int iYearId)
        {
            try
            {
                // All transaction migration happens inside the stored procedure pMig_F7toF8 on the
                // Focus8 database. This method only passes it the source database name and the
                // year.
                DbCommand objCmd = m_F8db.GetStoredProcCommand("pMig_F7toF8");
                // The "Focus5" prefix matches the one in UpdateCOGSSettings. No bracket escaping
                // is done here because the name is sent as a parameter value.
                m_F8db.AddInParameter(objCmd, "@SourceDB", DbType.String, "Focus5" + strSourceDB);
                // The year is sent as Int16, although the argument is an int.
                m_F8db.AddInParameter(objCmd, "@YearId", DbType.Int16, iYearId);
                objCmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(objCmd);
            }
            catch (Exception ex)
            {
                // A failure inside the procedure is logged and swallowed, so the calling sequence
                // carries on as if the step succeeded.
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                         DateTime.Now, MethodBase.GetCurrentMethod().Name, ex.ToString()));
            }
        }

        /// <summary>
        /// <param name="iCompanyId">Integer objeCT CompanyId.</param>
        /// <param name="sCompanyCode">string object CompanyCode.</param>
        /// <param name="strErrorMessage">string object Error message.</param>
        /// Update the Authorization and workflow details.
        /// </summary>
        public void MigrateAuthorization(int iCompanyId, string sCompanyCode, ref string strErrorMessage)
        {
            // One MasterCustomization instance saves every popup template created in the loops
            // below.
            MasterCustomization objMC = new MasterCustomization();
            XmlSerializer mySerializer = new XmlSerializer(typeof(Authcompanies));
            try
            {
                // m_sPath is joined directly to the file name, so it must already end with a path
                // separator. First() throws when no company entry has a CompanyCode equal to
                // sCompanyCode; that exception ends the method through the catch block and its
                // message goes to strErrorMessage.
                StreamReader myFileStream = new StreamReader(m_sPath + "Authorization.xml");
                Authcompanies Company = (Authcompanies)mySerializer.Deserialize(myFileStream);
                AuthCompany objAuth = Company.company.Where(p => p.CompanyCode == (sCompanyCode)).First();
                myFileStream.Close();

                // This list is created once, outside the loop over authorizations, and is
                // cleared for each voucher type, so each saved flow carries only its own levels.
                List<AuthorizationDetails> arrAuthDetails = new List<AuthorizationDetails>();
                // A company entry with no Authorization array means there is nothing to migrate:
                // an information line is logged and the method returns with no error.
                if (objAuth.Authorization == null)
                {
                    if (bWriteLog)
                        FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Information-: Authorization Not Available.",
                            DateTime.Now, "MigrateF7Data"));
                    return;
                }
                for (int i = 0; i < objAuth.Authorization.Length; i++)
                {
                    arrAuthDetails.Clear();
                    // Each AuthLevel becomes one AuthorizationDetails entry, and its Condition
                    // text fills both Description and Condition.
                    AuthLevel[] arrAuthLevel = objAuth.Authorization[i].AuthLevel;
                    for (int j = 0; j < arrAuthLevel.Length; j++)
                    {
                        List<AuthorizationUserSelection> arrUserSelection = new List<AuthorizationUserSelection>();
                        AuthorizationDetails objAuthDetails = new AuthorizationDetails();
                        objAuthDetails.Description = arrAuthLevel[j].Condition;
                        objAuthDetails.Condition = arrAuthLevel[j].Condition;
                        // LevelNo is shifted down by one, so LevelNo 1 becomes Level 0 and LevelNo
                        // 3 becomes Level 2.
                        objAuthDetails.Level = arrAuthLevel[j].LevelNo - 1;
                        objAuthDetails.Stage = (int)arrAuthLevel[j].Stage;
                        objAuthDetails.NodeType = true;
                        objAuthDetails.AuthorizationMode = 0;
                        objAuthDetails.SuspendCreditLimit = false;
                        Int32 iPopupTemplate = 0;
                        // A template (Type 4, named with the level index j) is created only when
                        // PopupMsg is non-empty. Its returned id goes into iPopupTemplate, which
                        // otherwise stays 0. A null PopupMsg throws here and ends the whole method
                        // through the catch block.
                        if (arrAuthLevel[j].PopupMsg.Length > 0)
                        {
                            SMSTemplates objtemplate = new SMSTemplates()
                            {
                                ScreenID = 0,
                                Type = 4,
                                ID = 0,
                                BodyFields = null,
                                Body = arrAuthLevel[j].PopupMsg,
                                Name = "Focus7 Popup Msg " + j
                            };
                            iPopupTemplate = objMC.SaveCustomTemplate(objtemplate, null, iCompanyId, ref strErrorMessage);
                        }
                        // A FullAuth flag of 1 changes the mode from its default of 0 to 1.
                        if (arrAuthLevel[j].Flags.FullAuth == 1)
                        { objAuthDetails.AuthorizationMode = 1; }

                        objAuthDetails.ApprovedEmailTemplateId = 0;
                        // With the Alert flag set, the same popup template id goes to both
                        // ApprovedAlertMsg and ApprovedSmsTemplateId; if the level had no popup
                        // message, that id is 0.
                        if (arrAuthLevel[j].Flags.Alert == 1)
                            objAuthDetails.ApprovedSmsTemplateId = objAuthDetails.ApprovedAlertMsg = iPopupTemplate;

                        // LoginIDs.Type 0 is looked up as a user and 1 as a role. Any other type
                        // adds no selection, so the level is saved with an empty list.
                        if (arrAuthLevel[j].LoginIDs.Type == 0)
                        {
                            // A user that is not found gives id 0. This is logged, but the
                            // selection is still added with UserSelectionFlagId 1 and the original
                            // login name.
                            int iUserId = GetUserIdByName(arrAuthLevel[j].LoginIDs.LoginName, ref strErrorMessage);
                            if (iUserId == 0)
                            {
                                if (bWriteLog)
                                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                                        DateTime.Now, "MigrateF7Data", "User Name " + arrAuthLevel[j].LoginIDs.LoginName + " not found"));
                            }
                            // strErrorMessage is the method's ref argument and is shared by every
                            // lookup, so once any earlier call has set it, this check passes and
                            // the same text is logged again.
                            if (strErrorMessage.Length > 0)
                            {
                                if (bWriteLog)
                                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                                        DateTime.Now, "MigrateF7Data", strErrorMessage));
                            }
                            arrUserSelection.Add(new AuthorizationUserSelection { UserId = iUserId, UserSelectionFlagId = 1, UserName = arrAuthLevel[j].LoginIDs.LoginName });
                        }
                        else if (arrAuthLevel[j].LoginIDs.Type == 1)
                        {
                            // Role lookups follow the same pattern: a role that is not found is
                            // still added, with RoleId 0 and UserSelectionFlagId 0.
                            int iRoleId = GeRoleIdByName(arrAuthLevel[j].LoginIDs.LoginName, ref strErrorMessage);
                            if (iRoleId == 0)
                            {
                                if (bWriteLog)
                                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                                        DateTime.Now, "MigrateF7Data", "Role Name " + arrAuthLevel[j].LoginIDs.LoginName + " not found"));
                            }
                            if (strErrorMessage.Length > 0)
                            {
                                if (bWriteLog)
                                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                                        DateTime.Now, "MigrateF7Data", strErrorMessage));

                            }
                            arrUserSelection.Add(new AuthorizationUserSelection { RoleId = iRoleId, UserSelectionFlagId = 0, RoleName = arrAuthLevel[j].LoginIDs.LoginName });
                        }

                        objAuthDetails.ListAuthorizationUserSelection = arrUserSelection;
                        // KeepUnposted is a sum of bits: Fa adds 1, Inventory adds 2 and Links
                        // adds 8. For example, Fa and Links together give 9, and all three give
                        // 11.
                        objAuthDetails.KeepUnposted = 0;

                        if (arrAuthLevel[j].Flags.Fa == 1)
                            objAuthDetails.KeepUnposted += 1;

                        if (arrAuthLevel[j].Flags.Inventory == 1)
                            objAuthDetails.KeepUnposted += 2;

                        if (arrAuthLevel[j].Flags.Links == 1)
                            objAuthDetails.KeepUnposted += 8;

                        arrAuthDetails.Add(objAuthDetails);
                    }
                    AuthorizationMasterTrans objAuthTrans = new AuthorizationMasterTrans();
                    objAuthTrans.AuthorizationId = 0;
                    // One flow is saved per Focus7 voucher type, named from the company code and
                    // the voucher type; for example, company "XYZ" with voucher type 5 gives
                    // "Focus7 Auth XYZ[5]". DocumentId holds the same voucher type.
                    objAuthTrans.AuthorizationName = "Focus7 Auth " + sCompanyCode + "[" + objAuth.Authorization[i].VoucherType + "]";
                    objAuthTrans.AuthorizationType = 2;
                    objAuthTrans.DocumentId = objAuth.Authorization[i].VoucherType;
                    objAuthTrans.AuthorizationDetails = arrAuthDetails.ToArray();
                    objAuthTrans.CreatedBy = 1;
                    objAuthTrans.ModifiedBy = 1;

                    Authorization objAuthorizationTrans = new Authorization();
                    int iReturn = 0;
                    // The save result lands in iReturn and strErrorMessage but is not checked, so
                    // a flow that fails to save does not stop the next voucher type.
                    objAuthorizationTrans.SaveAuthorizationFlow(iCompanyId, objAuthTrans, ref iReturn, ref strErrorMessage, false);
                }
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                         DateTime.Now, "MigrateAuthorization", ex.ToString()));
                strErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// <param name="strRoleName">string object Role Name.</param>
        /// <param name="strErrorMessage">string object Error message.</param>
        /// Retrieves the role Id by Name from Focus8.
        /// </summary>
        private int GeRoleIdByName(string strRoleName, ref string strErrorMessage)
        {
            // Returns 0 when no role matches, when the column is NULL or when the query fails;
            // callers treat 0 as not found.
            int iRoleId = 0;
            try
            {
                DbCommand objCmd = null;

                objCmd = m_F8db.DbProviderFactory.CreateCommand();
                objCmd.CommandType = CommandType.Text;
                // sRoleName is passed as a parameter and compared as given. If several roles share
                // the name, ExecuteScalar returns the id from the first row it reads.
                string sSql = @"Select iRoleId from mSec_RoleHeader where sRoleName=@RoleName 
                                                 ";
                objCmd = m_F8db.GetSqlStringCommand(sSql);
                m_F8db.AddInParameter(objCmd, "@RoleName", DbType.String, strRoleName);
                objCmd.CommandTimeout = 0;

                object value = m_F8db.ExecuteScalar(objCmd);
                // ExecuteScalar gives null when no row comes back and DBNull when the column is
                // NULL; both map to 0.
                iRoleId = value == DBNull.Value || value == null ? 0 : Convert.ToInt32(value);
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                        DateTime.Now, MethodBase.GetCurrentMethod().Name, ex.ToString()));
                iRoleId = 0;
                strErrorMessage = ex.Message;
            }
            return iRoleId;
        }

        /// <summary>
        /// <param name="strUserName">user name.</param>
        /// <param name="strError">string object Error message.</param>
        /// Retrives the user id by User Name from Focus8.
        /// </summary>
        private int GetUserIdByName(string strUserName, ref string strError)
        {
            // Like GeRoleIdByName, this returns 0 for no match, a NULL id or a failed query.
            int iUserId = 0;
            try
            {
                DbCommand objCmd = null;

                objCmd = m_F8db.DbProviderFactory.CreateCommand();
                objCmd.CommandType = CommandType.Text;
                // Both sides are uppercased, so the match ignores case: "admin" and "ADMIN" find
                // the same user.
                string sSql = @"Select iUserId from mSec_Users where UPPER(sLoginName)=@LoginName 
                                                 ";
                // A null strUserName throws here; the catch turns that into id 0 and puts the
                // exception message in strError.
                string sLoginName = strUserName.ToUpper();
                objCmd = m_F8db.GetSqlStringCommand(sSql);
                m_F8db.AddInParameter(objCmd, "@LoginName", DbType.String, sLoginName);
                objCmd.CommandTimeout = 0;

                object value = m_F8db.ExecuteScalar(objCmd);
                iUserId = value == DBNull.Value || value == null ? 0 : Convert.ToInt32(value);
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                        DateTime.Now, MethodBase.GetCurrentMethod().Name, ex.ToString()));
                iUserId = 0;
                strError = ex.Message;
            }
            return iUserId;

        }

        /// <summary>
        /// <param name="iCompanyId">Integer object CompanyId.</param>
        /// <param name="strErrorMessage">string object Error message.</param>
        /// Migrate the Workflow details from Focus7 to Focus8.
        /// </summary>
        private void MigrateLinks(int iCompanyId, ref string strErrorMessage)
        {
            // Workflows are read from Links.xml under m_sPath in the same way as authorizations,
            // but only the first company entry is used, whatever company is being migrated.
            XmlSerializer mySerializer = new XmlSerializer(typeof(Linkcompanies));
            try
            {
                StreamReader myFileStream = new StreamReader(m_sPath + "Links.xml");
                Linkcompanies Company = (Linkcompanies)mySerializer.Deserialize(myFileStream);
                // An empty company array throws here and is caught below. A null list from
                // getWorkFlowInfo means nothing is saved, and the stream is still closed
                // afterwards.
                List<WorkFlowInfo> arrWorkFlows = getWorkFlowInfo(Company.company[0]);
                if (arrWorkFlows != null)
                {
                    for (int i = 0; i < arrWorkFlows.Count; i++)
                    {
                        // Each workflow is saved on its own. A failed save is logged with the
                        // workflow name and the returned message, and the loop moves on.
                        WFReturnMessege ret = SaveWorkFlow(arrWorkFlows[i]);
                        if (!ret.Saved)
                        {
                            if (bWriteLog)
                                FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                                                DateTime.Now, "MigrateLinks", "workflow Name :[" + arrWorkFlows[i].WorkFlowName + "] not Created because " + Environment.NewLine + ret.ErrorMessege));
                        }
                    }
                }
                myFileStream.Close();
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, "MigrateLinks", ex.ToString()));
                // Only an exception reaches strErrorMessage; workflows that fail to save are
                // logged but leave it unchanged.
                strErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Migration of Master definition.
        /// </summary>
        public void AlterMasterDeff()
        {
            try
            {
                DbCommand cmdInfo = null;
                cmdInfo = m_F8db.DbProviderFactory.CreateCommand();
                cmdInfo.CommandType = CommandType.Text;
                string strSQL = "";
                // Adds two varchar(60) columns to cCore_MasterDef. CreateF7Masters passes
                // "sMainTableName" to UpdateMasterDeff, so this step has to run first. If the
                // columns already exist the ALTER fails, and the error is only logged.
                strSQL = string.Format(@"Alter table cCore_MasterDef Add sMainTableName varchar(60)
                                       Alter table cCore_MasterDef Add sExtraTableName varchar(60)
                                        ");
                cmdInfo = m_F8db.GetSqlStringCommand(strSQL.ToString());
                cmdInfo.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmdInfo);

            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                       DateTime.Now, "AlterMasterDeff", ex.ToString()));

            }
        }

        /// <summary>
        /// Drop the Master definition columns.
        /// </summary>
        public void AlterMasterDeffDropColumn()
        {
            try
            {
                DbCommand cmdInfo = null;
                cmdInfo = m_F8db.DbProviderFactory.CreateCommand();
                cmdInfo.CommandType = CommandType.Text;
                string strSQL = "";
                // Drops the same two columns as the cleanup counterpart of AlterMasterDeff, so it
                // belongs after CreateF7Masters. Failures are only logged.
                strSQL = string.Format(@"Alter table cCore_MasterDef drop column sMainTableName 
                                       Alter table cCore_MasterDef drop column  sExtraTableName 
                                        ");
                cmdInfo = m_F8db.GetSqlStringCommand(strSQL.ToString());
                cmdInfo.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmdInfo);

            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                      DateTime.Now, "AlterMasterDeff", ex.ToString()));

            }
        }

        /// <summary>
        /// Create the currency mapping table.
        /// </summary>
        public void CreateCurrencyMapTable()
        {
            try
            {
                DbCommand cmdInfo = null;
                cmdInfo = m_F8db.DbProviderFactory.CreateCommand();
                cmdInfo.CommandType = CommandType.Text;
                string strSQL = "";
                // CurrMap holds pairs of Focus7Id and Focus8Id and is read by
                // CurrencyPositionUpdate. If the table already exists the CREATE fails, and the
                // error is only logged.
                strSQL = string.Format(@"Create Table CurrMap(Focus7Id int, Focus8Id int) 
                                        ");
                cmdInfo = m_F8db.GetSqlStringCommand(strSQL.ToString());
                cmdInfo.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmdInfo);

            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                      DateTime.Now, "CreateCurrencyMapTable", ex.ToString()));

            }
        }

        /// <summary>
        /// <param name="iYearId">integer object YearId.</param>
        /// Update the currency.
        /// </summary>
        public void CurrencyPositionUpdate(int iYearId)
        {
            try
            {
                DbCommand cmdInfo = null;
                cmdInfo = m_F8db.DbProviderFactory.CreateCommand();
                cmdInfo.CommandType = CommandType.Text;
                string strSQL = "";
                // With zero or one row in CurrMap, every voucher in cCore_Vouchers_{iYearId} gets
                // iCurrencyPos 0; with two or more rows nothing changes. For example, a CurrMap
                // holding a single mapping resets every voucher. If CurrMap does not exist the
                // batch fails and is only logged, so this call belongs between
                // CreateCurrencyMapTable and DropCurrencyMapTable.
                strSQL = string.Format(@"declare @iCount int=0
                                            Select @iCount=count(*) from CurrMap
                                            if (@iCount<=1)
                                            begin
	                                            update cCore_Vouchers_{0} set iCurrencyPos=0 
                                            end 
                                        ", iYearId);
                cmdInfo = m_F8db.GetSqlStringCommand(strSQL.ToString());
                cmdInfo.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmdInfo);

            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                      DateTime.Now, "CurrencyPositionUpdate", ex.ToString()));

            }
        }

        /// <summary>
        /// Drop the currency mapping table.
        /// </summary>
        public void DropCurrencyMapTable()
        {
            try
            {
                DbCommand cmdInfo = null;
                cmdInfo = m_F8db.DbProviderFactory.CreateCommand();
                cmdInfo.CommandType = CommandType.Text;
                string strSQL = "";
                // Removes CurrMap once CurrencyPositionUpdate has run. Dropping a table that does
                // not exist fails, and the error is only logged.
                strSQL = string.Format(@"Drop Table CurrMap
                                        ");
                cmdInfo = m_F8db.GetSqlStringCommand(strSQL.ToString());
                cmdInfo.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmdInfo);

            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                      DateTime.Now, "DropCurrencyMapTable", ex.ToString()));

            }
        }

        /// <summary>
        /// Create the tags mapping table.
        /// </summary>
        public void CreateTagsMappingTable()
        {
            try
            {
                DbCommand cmdInfo = null;
                cmdInfo = m_F8db.DbProviderFactory.CreateCommand();
                cmdInfo.CommandType = CommandType.Text;
                string strSQL = "";
                // TagsMapping gets an identity Id, iF7TagId as tinyint (0 to 255), iF8TagId as
                // int, and bit flags bFA and bInv. It is removed by DropTagsMappingTable.
                strSQL = string.Format("Create Table TagsMapping(Id int identity(1,1),iF7TagId tinyint, iF8TagId Int, bFA bit, bInv bit) \r\n ");
                cmdInfo = m_F8db.GetSqlStringCommand(strSQL.ToString());
                cmdInfo.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmdInfo);

            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "CreateTagsMappingTable", ex.ToString()));
            }
        }

        /// <summary>
        /// Drop the tags mapping table.
        /// </summary>
        public void DropTagsMappingTable()
        {
            try
            {
                DbCommand cmdInfo = null;
                cmdInfo = m_F8db.DbProviderFactory.CreateCommand();
                cmdInfo.CommandType = CommandType.Text;
                string strSQL = "";
                // Cleanup counterpart of CreateTagsMappingTable; a missing table makes the DROP
                // fail, and that is only logged.
                strSQL = string.Format(@"Drop Table TagsMapping
                                        ");
                cmdInfo = m_F8db.GetSqlStringCommand(strSQL.ToString());
                cmdInfo.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmdInfo);
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                      DateTime.Now, "DropTagsMappingTable", ex.ToString()));

            }
        }

        /// <summary>
        /// Craete the F7 masters in F8 database.
        /// </summary>
        public void CreateF7Masters(int iCompanyId, ref string strErrorMessage)
        {
            try
            {


                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Method : {1} Creation focus7 Master Starts at {0}"
                        , DateTime.Now, "CreateF7Masters"));

                ReturnMessege objReturnMessege = new ReturnMessege();

                // m_arrMasterNames is walked by index, and m_arrMasterCaptions and
                // m_arrMasterAlias are read and written at the same index, so the three arrays
                // must line up and be at least as long as the names array. Empty names are
                // skipped.
                for (int iCounti = 0; iCounti < m_arrMasterNames.Length; iCounti++)
                {
                    if (m_arrMasterNames[iCounti] != string.Empty)
                    {
                        string strModule = "Core";
                        // The module comes from the name with spaces removed and lowercased. For
                        // example, "Work Center" becomes "workcenter" and maps to Mrp, and "Fixed
                        // Asset" maps to FixA. Any name not listed falls through to Core.
                        switch (m_arrMasterNames[iCounti].Replace(" ", "").ToLower())
                        {
                            case "plant":
                            case "supplyarea":
                            case "maintenanceparameter":
                            case "safetyinstructions":
                            case "capacity":
                            case "workcenter":
                            case "holiday":
                                strModule = "Mrp";
                                break;
                            case "qcfailurereason":
                            case "qcparameters":
                                strModule = "QC";
                                break;
                            case "insurance":
                            case "fixedasset":
                                strModule = "FixA";
                                break;
                            case "breakdownstandardreason":
                                strModule = "Mnt";
                                break;
                            case "employee":
                            case "designation":
                            case "position":
                            case "qualification":
                            case "specialization":
                            case "nationality":
                            case "skilltype":
                            case "skill":
                            case "sourcetype":
                            case "source":
                            case "roundtype":
                            case "grade":
                            case "scale":
                            case "coursetype":
                            case "course":
                            case "trainer":
                            case "airlinesector":
                                strModule = "Pay";
                                break;
                            case "outlet":
                            case "counter":
                            case "membertype":
                            case "giftvoucherdefinition":
                            case "category":
                            case "bankcardtype":
                            case "member":
                            case "discountvoucherdefinition":
                            case "floor":
                            case "section":
                            case "table":
                            case "guest":
                            case "voidremarks":
                            case "membercarddefinition":
                            case "returnremarks":
                            case "kitchendisplaysystem":
                                strModule = "Pos";
                                break;
                            default:
                                strModule = "Core";
                                break;
                        }

                        // An existing master type is looked up by the space-free name and the
                        // module; an ID above 0 means it already exists, and its caption then
                        // replaces the entry in m_arrMasterCaptions.
                        objReturnMessege = objMasterGeneration.GetMasterTypeIdByMasterName(m_arrMasterNames[iCounti].Replace(" ", ""), strModule);
                        if (objReturnMessege.ID > 0)
                        {
                            m_arrMasterCaptions[iCounti] = objMasterGeneration.GetMasterCaptionByMasterId(objReturnMessege.ID);
                            dicMasterNames.Add(m_arrMasterNames[iCounti], objReturnMessege.ID);
                            // The alias is written to an existing master only when the alternate
                            // and default languages differ. A blank alias falls back to the master
                            // name as given, spaces included.
                            if (!(m_iAlternateLanguage == m_iDefaultLanguage))
                            {
                                this.UpdateMasterAlias(objReturnMessege.ID, m_arrMasterAlias[iCounti] == "" ? m_arrMasterNames[iCounti] : m_arrMasterAlias[iCounti]);
                            }
                        }
                        else
                        {
                            // A new master is saved with the caption from m_arrMasterCaptions, the
                            // same alias fallback and the chosen module. A SaveMaster result above
                            // 0 triggers a second lookup to get the new type id.
                            MasterCustomization objMast = new MasterCustomization();
                            MasterDef objMasterDef = new MasterDef();
                            objMasterDef.Caption = m_arrMasterCaptions[iCounti];
                            objMasterDef.Alias = m_arrMasterAlias[iCounti] == "" ? m_arrMasterNames[iCounti] : m_arrMasterAlias[iCounti];
                            objMasterDef.AllowDuplicateNames = false;
                            objMasterDef.AllowRivisions = false;
                            objMasterDef.IsDefault = true;
                            objMasterDef.MasterId = 0;
                            objMasterDef.MasterName = m_arrMasterNames[iCounti].Replace(" ", "");
                            objMasterDef.Module = strModule;
                            objMasterDef.SearchBy = false;
                            bool saved = false;

                            int iReturn = objMast.SaveMaster(objMasterDef, 1000, 1, ref saved, m_iCompanyId, ref strErrorMessage);
                            if (iReturn > 0)
                            {
                                objReturnMessege = objMasterGeneration.GetMasterTypeIdByMasterName(m_arrMasterNames[iCounti].Replace(" ", ""), strModule);
                                if (objReturnMessege.ID > 0)
                                {
                                    dicMasterNames.Add(m_arrMasterNames[iCounti], objReturnMessege.ID);
                                }
                            }
                        }
                        // If SaveMaster returned 0 or less, or the second lookup found nothing,
                        // objReturnMessege still holds a non-positive ID, so the name is logged as
                        // invalid and no table data is copied.
                        if (objReturnMessege.ID > 0)
                        {
                            // With a valid id, the Focus7 main table name (GetF7TableName with 0)
                            // is recorded on the master definition, and then that table's rows are
                            // copied through InsertMainTableData.
                            UpdateMasterDeff(objReturnMessege.ID, "sMainTableName", GetF7TableName(iCounti, 0));
                            InsertMainTableData(objReturnMessege.ID, GetF7TableName(iCounti, 0), m_arrMasterNames[iCounti].Replace(" ", ""), iCompanyId,
                                ref strErrorMessage);
                        }
                        else
                        {
                            if (bWriteLog)
                                FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                                        DateTime.Now, "CreateF7Masters", "Invalid Master Name : " + m_arrMasterNames[iCounti].Replace(" ", "").ToString()));


                        }
                        // Indexes 0 and 1 never go into the temp table. From index 2 onward the
                        // insert runs even when the id is 0 or less.
                        if (iCounti > 1)
                        {
                            InsertMasterIntoTempTable(iCounti, objReturnMessege.ID, ref strErrorMessage);
                        }


                    }
                }
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Method : {1} Creation focus7 Master Ends at {0}"
                        , DateTime.Now, "CreateF7Masters"));
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                            DateTime.Now, "CreateF7Masters", ex.ToString()));
                // The full exception text, stack trace included, is returned here, where the other
                // methods return only ex.Message.
                strErrorMessage = ex.ToString();
            }
        }
        #endregion
    }
}
