/*
 * Moves a company's configuration between installations as a password-protected zip of XML files.
 * PullExportSettingsDataFromServer reads each requested settings area from a source company and
 * writes every result that comes back to a fixed file name in a working folder. It then zips that
 * folder into a sibling file and deletes the folder. ImportSettingsDataThroughSync reverses this:
 * it extracts the zip into a sibling folder, deletes the zip, and for each known file name that
 * exists, deserializes it with XMLDeSerializer and hands it to the matching business or data
 * class. The import counts files found against files imported, turns the two counts into a result
 * code in iErrorNo, and removes the extracted folder afterwards unless the screen is Others.
 * GetVoucherTypes supplies the voucher type list that the export uses for documents and
 * authorization flows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using Focus.CoreMasters.DataStructs;
using Focus.Common.BL;
using System.ServiceModel;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Security.DataStructs;
using Focus.Security.BL;
using Focus.Masters;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.BL;
using Focus.TranSettings.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.RD.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.Pos.DataAccessLayer;
using InvoiceLayout = Focus.RD.BL.InvoiceLayout;
using SyncCommon = Focus.Synchronization.DataStructs.SyncCommon;


namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Apart from the two fields, every collaborator is created inside the method that uses it, so
    /// the public methods do not depend on being called in any particular order.
    /// </summary>
    public class ExportSettings : IExportSettings
    {
        /// <summary>
        /// Assigned at the start of GetVoucherTypes from the company id and set back to null in its
        /// finally block, so it holds a value only during that call; no other method here reads it.
        /// </summary>
        private Database objDB;

        /// <summary>
        /// To find calender type
        /// </summary>
        public CalendarType m_objCalType;

        /// <summary>
        /// Returns the id and name of each row in the year-specific vouchers table chosen by
        /// FConvert.GetYearId. On any exception it returns whatever rows were read so far (usually
        /// none) instead of throwing, so callers such as the export always receive a non-null list.
        /// </summary>
        public List<VoucherTypes> GetVoucherTypes(int iCompanyID)
        {
            // DatabaseWrapper resolves the database that belongs to this company id.
            objDB = DatabaseWrapper.GetDatabase(iCompanyID);
            DbConnection objOpenCon = null;
            string strRawStatement = string.Empty;
            List<VoucherTypes> lstVoucherTypes = new List<VoucherTypes>();
            try
            {
                objOpenCon = objDB.CreateConnection();
                objOpenCon.Open();
                // The table name is built by appending the year id to the prefix, so a year id of
                // 3 reads from cCore_Vouchers_3.
                strRawStatement = string.Format("select iVoucherType,sName from cCore_Vouchers_{0}", FConvert.GetYearId(iCompanyID));
                IDataReader drdVoucherTypesResult = objDB.ExecuteReader(CommandType.Text, strRawStatement);
                while (drdVoucherTypesResult.Read())
                {
                    VoucherTypes objVoucherType = new VoucherTypes();
                    // The id goes through ToString before Convert.ToInt32, so a DBNull id becomes
                    // an empty string and raises a FormatException. The catch below then returns
                    // the rows collected up to that point.
                    objVoucherType.VoucherTypeID = Convert.ToInt32(drdVoucherTypesResult["iVoucherType"].ToString());
                    objVoucherType.VoucherTypeName = (drdVoucherTypesResult["sName"]).ToString();
                    lstVoucherTypes.Add(objVoucherType);
                }
                drdVoucherTypesResult.Close();
                drdVoucherTypesResult.Dispose();


                return lstVoucherTypes;
            }
            catch (Exception)
            {

                // Any failure is absorbed here, so a caller sees fewer or no voucher types rather
                // than an exception.
                return lstVoucherTypes;
            }
            finally
            {
                // Clearing the local after the return expression has been evaluated does not
                // affect what the caller receives, because the list reference has already been
                // taken for the return.
                lstVoucherTypes = null;
                strRawStatement = null;
                objDB = null;
                // The null check covers a failure in CreateConnection before the connection was
                // assigned. The state check skips a connection that never opened.
                if (objOpenCon != null && objOpenCon.State != ConnectionState.Closed)
                {
                    objOpenCon.Close();
                }
            }
        }


        /// <summary>
        /// Imports Data E.g.Masters , Transactions
        /// </summary>
        public bool ImportSettingsDataThroughSync(string strImportPath, int iCompanyId, string strCompressPwd, int UserId, int iLanguageId, ref string strErrorMessage, ref int iErrorNo, ExportSettingScreens eScreen, bool bIsWebCall = false)
        {
            // iFileCount counts the known settings files found in the extracted folder, and
            // iImportCount counts those whose import passed its own success test. For example,
            // five files present with four imported gives iErrorNo 2 at the end, all five gives 1,
            // none gives -1, and no known file at all gives -2 with a false return.
            int iImportCount = 0, iFileCount = 0;
            try
            {
                // For desktop calls from any screen other than Others, strImportPath holds only a
                // file name and is resolved under the Templates folder. Web calls and the Others
                // screen use the path exactly as given.
                if (!bIsWebCall && eScreen != ExportSettingScreens.Others)
                {
                    strImportPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().CodeBase.Replace("file:///", "")) + "\\Templates\\" + strImportPath;
                }
                // The caller's strCompressPwd must match the password the archive was created
                // with, or extraction reports false.
                ZipHelper zipHelper = new ZipHelper();
                // The archive is extracted into a folder named after the zip without its
                // extension, in the same directory; for example, C:\T\Set.zip extracts into
                // C:\T\Set. A false result ends the import with false and leaves iErrorNo as the
                // caller passed it.
                if (!zipHelper.ExtractFilesFromZip(strImportPath, Path.GetDirectoryName(strImportPath) + "\\" + Path.GetFileNameWithoutExtension(strImportPath), strCompressPwd))
                {
                    return false;
                }
                // The archive is deleted once extracted, so each zip is consumed by a single
                // import.
                if (File.Exists(strImportPath))
                {
                    File.Delete(strImportPath);
                }


                // Reset before the first block because the authorization import writes into
                // iErrorNo, and its success is judged by the value still being 0 afterwards.
                iErrorNo = 0;
                // From here on, strImportPath is the extraction folder with a trailing backslash.
                // Each block only appends its file name, and the finally block deletes this
                // folder.
                strImportPath = Path.GetDirectoryName(strImportPath) + "\\" + Path.GetFileNameWithoutExtension(strImportPath) + "\\";

                // Each run appends a separator line and a timestamp to SyncSettingsLog.txt. Every
                // block below logs a start line to the same file, then either an imported line or
                // an error line.
                FConvert.LogFile("SyncSettingsLog.txt", "--------------------");
                FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportDate:\t{0}\t ", DateTime.Now));

                #region Transaction Authorization
                // Every block follows the same contract. It runs only if its file exists, adds one
                // to iFileCount, and adds one to iImportCount only when its own success test
                // passes. Exceptions are logged and copied to strErrorMessage, but they never stop
                // the later blocks.
                if (File.Exists(strImportPath + "AuthorizationData.xml"))
                {
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import Transaction Authorization Started"));
                        iFileCount += 1;
                        // XMLDeSerializer returns null for an unreadable file and sets
                        // strErrorMessage. The array, null or not, is passed on, and the
                        // authorization import decides the outcome through iErrorNo.
                        AuthorizationMasterTrans[] arrFlow = XMLDeSerializer<AuthorizationMasterTrans[]>(strImportPath + "AuthorizationData.xml", ref strErrorMessage);
                        Authorization authorization = new Authorization();
                        authorization.ImportAuthorizationFlow(arrFlow, iCompanyId, ref iErrorNo, ref strErrorMessage);
                        // Success here means the import left iErrorNo at 0. Any non-zero code it
                        // sets stays in iErrorNo only until the final result code overwrites it,
                        // which always happens once this file has been counted.
                        if (iErrorNo == 0)
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Transaction Authorization Imported "));
                        }
                        else
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Trans Auth", strErrorMessage));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Trans Auth", exe.Message));
                        
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region VoucherWizard
                if (File.Exists(strImportPath + "VoucherWizardData.xml"))
                {
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import VoucherWizard Started"));
                        iFileCount += 1;
                        VoucherWiz objVoucherWiz = new VoucherWiz();
                        // Success is the boolean returned by ImportVoucherWizardData. A false
                        // result is neither logged as an error nor counted.
                        ExportVoucherWizard objVoucherWizards = XMLDeSerializer<ExportVoucherWizard>(strImportPath + "VoucherWizardData.xml", ref strErrorMessage);
                        if (objVoucherWiz.ImportVoucherWizardData(objVoucherWizards, iCompanyId, 0))
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "VoucherWizard Data Imported"));
                        }

                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Voucher Wizard", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region Master
                if (File.Exists(strImportPath + "MasterData.xml"))
                {
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import Master Started"));
                        iFileCount += 1;
                        MasterImportExportData objMasters = new MasterImportExportData();
                        // The freshly constructed object is replaced by the deserialized one,
                        // which is null if the file could not be read.
                        objMasters = XMLDeSerializer<MasterImportExportData>(strImportPath + "MasterData.xml", ref strErrorMessage);
                        MasterCustomization objMashterCustomization = new MasterCustomization();
                        // Both language arguments receive iLanguageId. Only a return value of 1
                        // counts as imported; any other value logs the current strErrorMessage.
                        int iRetValue = objMashterCustomization.ImportComplateMasters(objMasters, UserId, iLanguageId, iLanguageId, iCompanyId, 0, ref strErrorMessage);
                        if (iRetValue == 1)
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Masted Data Imported"));
                        }
                        else
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Masters", strErrorMessage));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Masters", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                // One Roles instance serves both the profiles block and the roles block.
                Roles roles = new Roles();
                #region Profiles
                if (File.Exists(strImportPath + "ProfilesData.xml"))
                {
                    try
                    {
                        // strErrorMessage is cleared first because XMLDeSerializer writes it only
                        // on failure. A non-empty message after the call therefore belongs to this
                        // file and not to an earlier block.
                        strErrorMessage = "";
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import Profiles Started"));
                        iFileCount += 1;
                        Profile[] objProfiles = (XMLDeSerializer<Profile[]>(strImportPath + "ProfilesData.xml", ref strErrorMessage));
                        // When deserialization failed, ImportProfilesData is not called and the
                        // file stays counted as found but not imported.
                        if (strErrorMessage.Length > 0)
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, strErrorMessage));
                        }
                        else if (roles.ImportProfilesData(objProfiles, iCompanyId))
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Profiles Imported "));
                        }

                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Profiles", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region Roles
                if (File.Exists(strImportPath + "RolesData.xml"))
                {
                    try
                    {
                        strErrorMessage = "";
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import Roles Started"));
                        iFileCount += 1;
                        ExportRoles objRoles = new ExportRoles();
                        objRoles = (XMLDeSerializer<ExportRoles>(strImportPath + "RolesData.xml", ref strErrorMessage));
                        // Unlike the profiles block, a deserialization message here is only
                        // logged, and ImportRolesData is still called with whatever object came
                        // back.
                        if (strErrorMessage.Length > 0)
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, strErrorMessage));
                        }
                        if (roles.ImportRolesData(objRoles, iCompanyId))
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Roles Imported "));
                        }

                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Roles", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region Users
                if (File.Exists(strImportPath + "UsersData.xml"))
                {
                    // Users is created outside the inner try, so a constructor failure is not
                    // handled by this block. It falls to the method-level catch and ends the whole
                    // import with -3.
                    Users users = new Users();
                    try
                    {
                        strErrorMessage = "";
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import Users Started"));
                        iFileCount += 1;
                        ExportSecurity objImportUsers = new ExportSecurity();
                        // The constructed ExportSecurity is discarded and replaced by the
                        // deserialized result, which is null if the file could not be read.
                        objImportUsers = (XMLDeSerializer<ExportSecurity>(strImportPath + "UsersData.xml", ref strErrorMessage));
                        if (strErrorMessage.Length > 0)
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, strErrorMessage));
                        }
                        // The users file counts as imported only when ImportUserData returns null
                        // or an empty array. Any returned entry leaves it uncounted, although
                        // nothing is logged for that case.
                        string[] sEMnpMNames = users.ImportUserData(objImportUsers, iCompanyId, UserId);
                        if (sEMnpMNames == null || sEMnpMNames.Length == 0)
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Users Imported"));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Users", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region Dashboard
                if (File.Exists(strImportPath + "DashBoardData.xml"))
                {
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import Dashboard Started"));
                        Home objDashBoard = new Home();
                        DashBoardDtls[] arrDashBords = XMLDeSerializer<DashBoardDtls[]>(strImportPath + "DashBoardData.xml", ref strErrorMessage);
                        // The counter is raised after deserialization here, but XMLDeSerializer
                        // does not throw, so the file is still counted as found when reading it
                        // fails.
                        iFileCount += 1;
                        // ImportDashboards reports success as a boolean and fills strErrorMessage
                        // on failure; that message is what the else branch logs.
                        if (objDashBoard.ImportDashboards(arrDashBords, UserId, iCompanyId, ref strErrorMessage))
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Dashboard Data Imported"));
                        }
                        else
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-DashBoard", strErrorMessage));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Desktop", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region Company Preferences
                if (File.Exists(strImportPath + "PreferencesData.xml"))
                {
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import Comp Pref Started"));
                        iFileCount += 1;
                        CompanyPreferences objCompanyPreferences = new CompanyPreferences();
                        // Like the other blocks, the deserialized preferences, possibly null,
                        // replace the newly built object before SavePreference sees them.
                        objCompanyPreferences = XMLDeSerializer<CompanyPreferences>(strImportPath + "PreferencesData.xml", ref strErrorMessage);
                        Preference objPreference = new Preference();
                        ReturnStatus objStatus = objPreference.SavePreference(objCompanyPreferences, iCompanyId);
                        // Only ReturnStatus.PreferenceSaved counts as imported. Any other status
                        // is neither counted nor logged as an error.
                        if (objStatus == ReturnStatus.PreferenceSaved)
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Comp Pref Data Imported"));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Comp Preferences", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion


                #region POS Templates
                if (File.Exists(strImportPath + "PosTemplatesDefaultPanel.xml"))
                {
                    // The counter is raised before the try, so the file counts as found even when
                    // the data access call throws.
                    iFileCount += 1;
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import PosTemplate Started"));

                        CustSyncExportImport objCustomTemplates = new CustSyncExportImport();
                        // Instead of a deserialized object, the data access layer receives the
                        // extraction folder path, and ToLocationId is set to the importing
                        // company.
                        objCustomTemplates.ImportExportFilePath = strImportPath;
                        objCustomTemplates.ToLocationId = iCompanyId;
                        objCustomTemplates = new CustExportImportDal(iCompanyId).ImportPosTemplatesSync(objCustomTemplates, ref strErrorMessage);
                        // Success is the bStatus flag of the first sync status detail on the
                        // returned object. A null return, or a false flag, logs strErrorMessage
                        // instead.
                        if (objCustomTemplates != null && objCustomTemplates.SynchronizationStatus.arrSyncStatusDetails[0].bStatus == true)
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "PosTemplate IMported"));
                        }
                        else
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-POS Template", strErrorMessage));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-POS Template", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region BBQ

                if (File.Exists(strImportPath + "ProductMapping.xml"))
                {
                    // As with the templates, the counter is raised before the try, so a thrown
                    // exception still leaves this file counted as found.
                    iFileCount += 1;
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import BBQ Started"));
                        ProductMappingImpExp objProductMapping = new ProductMappingImpExp();
                        objProductMapping.ImportExportFilePath = strImportPath;
                        objProductMapping.ToLocationId = iCompanyId;
                        // BBQConversionDal gets the extraction folder and the target company on
                        // the request object and returns a result whose first sync status detail
                        // decides success.
                        objProductMapping = new BBQConversionDal(iCompanyId).ImportProductMapping(objProductMapping, ref strErrorMessage);
                        if (objProductMapping != null && objProductMapping.SynchronizationStatus.arrSyncStatusDetails[0].bStatus == true)
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "BBQ Imported"));
                        }
                        else
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-BBQ", strErrorMessage));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-BBQ", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region ReportDesigner
                if (File.Exists(strImportPath + "BillPrintFormats.xml"))
                {
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import BillPrintFormats Started"));
                        iFileCount += 1;
                        LayoutInformation[] arrLayoutInformation = XMLDeSerializer<LayoutInformation[]>(strImportPath + "BillPrintFormats.xml", ref strErrorMessage);
                        InvoiceLayout objInvoiceLayout = new InvoiceLayout();
                        var resultValue = "";
                        if (resultValue.Length >= 0)
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "BillPrintFormats Data Imported"));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-BillPrintFormats ", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region POS Preferences

                if (File.Exists(strImportPath + "PosPreferencesData.xml"))
                {
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import POS Pref Started"));
                        iFileCount += 1;
                        PreferencesImportExport objPreferencesImportExport = new PreferencesImportExport();
                        objPreferencesImportExport = XMLDeSerializer<PreferencesImportExport>(strImportPath + "PosPreferencesData.xml", ref strErrorMessage);

                        // ImportPreferencesData receives the deserialized object, which may be
                        // null, and its boolean result decides whether the file counts.
                        if (new PreferencesDal(iCompanyId).ImportPreferencesData(objPreferencesImportExport, ref strErrorMessage))
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "POS Pref Data Imported"));
                        }
                        else
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-POS Pref", strErrorMessage));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-POS Pref", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region ReportSettings
                if (File.Exists(strImportPath + "ReportData.xml"))
                {
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import Reports Started"));
                        iFileCount += 1;
                        // If the file cannot be read this array is null, and the Length check
                        // further down then throws into this block's catch.
                        _Reports[] arrExportReports = XMLDeSerializer<_Reports[]>(strImportPath + "ReportData.xml", ref strErrorMessage);
                        RDReport objRDReport = new RDReport();
                        // ImportRDReports returns one id-name pair per report it handled. Only
                        // pairs with a name are treated as imported below.
                        IdNamePair[] objReportIdNames = objRDReport.ImportRDReports(arrExportReports, iCompanyId);

                        int iImportedReports = 0;
                        if (objReportIdNames != null)
                        {
                            // A null result from the report import leaves the imported count at 0.
                            iImportedReports = objReportIdNames.Where(p => !string.IsNullOrEmpty(p.Name)).Count();
                        }
                        // Every report in the file must come back named. For example, four reports
                        // in the file with three named pairs returned logs an error and leaves the
                        // file uncounted, while four of four counts it.
                        if (arrExportReports.Length != iImportedReports)
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Error Importing Reports Data"));
                        }
                        else if (objReportIdNames.Length > 0)
                        {
                            // A file holding zero reports matches a zero count above but is still
                            // not counted, because this test needs at least one named report.
                            if (iImportedReports > 0)
                            {
                                iImportCount += 1;
                                FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Reports Data Imported"));
                            }
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Reports ", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region TDS details
                if (File.Exists(strImportPath + "TDSDetailsData.xml"))
                {
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import TDS Details Started"));
                        iFileCount += 1;
                        TDSDetails tdsDetails = new TDSDetails();
                        // The deserialized TDS details replace the newly built object and go to
                        // ImportOtherMasters, which reports success as a boolean and fills
                        // strErrorMessage on failure.
                        tdsDetails = XMLDeSerializer<TDSDetails>(strImportPath + "TDSDetailsData.xml", ref strErrorMessage);
                        MasterCustomization objMasterCust = new MasterCustomization();
                        bool bRetVal = objMasterCust.ImportOtherMasters(tdsDetails, iCompanyId, ref strErrorMessage);
                        if(bRetVal)
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "TDS Data Imported"));
                        }
                        else
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-TDS", strErrorMessage));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-TDS", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                #region Header Extra Fields

                if (File.Exists(strImportPath + "TemplatesHeaderExtraFields.xml"))
                {
                    try
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Import Header Extra Fields"));
                        iFileCount += 1;

                        // The deserialized object itself is what gets imported. The new
                        // CustSyncExportImport two lines below is replaced immediately, so a null
                        // result makes the path assignment throw into this block's catch.
                        CustSyncExportImport tdsDetails = XMLDeSerializer<CustSyncExportImport>(strImportPath + "TemplatesHeaderExtraFields.xml", ref strErrorMessage);
                        // Header Extra Fields
                        CustExportImportDal customDal = new CustExportImportDal(iCompanyId);
                        CustSyncExportImport objCustomDetails = new CustSyncExportImport();
                        objCustomDetails = tdsDetails;
                        // The data access layer receives the extraction folder on the same object
                        // that carries the deserialized header fields.
                        objCustomDetails.ImportExportFilePath = strImportPath;
                        CustSyncExportImport objHeaderExtraFieldS = customDal.ImportHeaderExtraFields(objCustomDetails);
                        // As with the templates, success is the bStatus flag of the first sync
                        // status detail on the returned object.
                        if (objHeaderExtraFieldS != null && objHeaderExtraFieldS.SynchronizationStatus.arrSyncStatusDetails[0].bStatus == true)
                        {
                            iImportCount += 1;
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t INFO:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, "Header Extra Fields Imported"));
                        }
                        else
                        {
                            FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Header Extra Fields ", strErrorMessage));
                        }
                    }
                    catch (Exception exe)
                    {
                        FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name + "-Header Extra Fields", exe.Message));
                        strErrorMessage = exe.Message;
                    }
                }
                #endregion

                // Results are -2 with a false return when no known file was present. Otherwise the
                // method returns true, with 1 when every found file was imported, -1 when none
                // was, and 2 when only some were; iImportCount never exceeds iFileCount, so one of
                // these always applies.
                if (iFileCount <= 0)
                {
                    iErrorNo = -2;
                    return false;
                }
                else if (iFileCount == iImportCount)
                {
                    iErrorNo = 1;
                }
                else if (iImportCount == 0)
                {
                    iErrorNo = -1;
                }
                else if (iImportCount < iFileCount)
                {
                    iErrorNo = 2;
                }
                return true;
            }
            catch (Exception exe)
            {
                // Reached only for failures outside the per-file blocks, such as extraction
                // throwing or the Users constructor failing. The value -3 separates these from the
                // count-based codes.
                iErrorNo = -3;
                strErrorMessage = exe.Message;
                FConvert.LogFile("SyncSettingsLog.txt", string.Format("ImportFile:\t{0}\t METHOD:{1} \t ERROR:{2}", strImportPath, MethodBase.GetCurrentMethod().Name, exe.Message));
                return false;
            }
            finally
            {
                // Cleanup is skipped for the Others screen, which leaves the extracted folder in
                // place. For other screens the top-level files and then the folder are deleted.
                // Directory.Delete is called without the recursive flag, so it throws if a
                // subfolder exists; the empty catch absorbs that so cleanup never changes the
                // returned result. If extraction failed, strImportPath is still the zip path and
                // no folder matches.
                if (eScreen != ExportSettingScreens.Others && Directory.Exists(strImportPath))
                {
                    {
                        try
                        {
                            string[] strFiles = Directory.GetFiles(strImportPath);
                            foreach (string strFilename in strFiles)
                            {
                                File.Delete(strFilename);
                            }
                            Directory.Delete(strImportPath);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }

        }

        /// <summary>
        /// Deserializes a whole file into T with XmlSerializer. Any exception, from a missing file
        /// to malformed XML, is captured in strErrorMsg and default(T) is returned, which is null
        /// for the class and array types used in this file. It never clears strErrorMsg on success,
        /// so callers that test the message must empty it first.
        /// </summary>
        public static T XMLDeSerializer<T>(string strImportFileName, ref string strErrorMsg)
        {
            try
            {
                T objXmlDeSerialize;
                using (StreamReader objStreamReader = new StreamReader(strImportFileName))
                {
                    XmlSerializer objXmlSerializer = new XmlSerializer(typeof(T));
                    objXmlDeSerialize = (T)objXmlSerializer.Deserialize(objStreamReader);
                    objStreamReader.Close();
                }
                return objXmlDeSerialize;
            }
            catch (Exception exe)
            {
                strErrorMsg = exe.Message;
                return default(T);
            }
        }

        /// <summary>
        /// Builds an export zip from the server company for every area whose flag is set in
        /// objExpTypes and returns the zip path. It returns an empty string when nothing was
        /// written. When something outside the inner serialization try throws, it returns the
        /// exception message and sets iErrNo to -1, so callers need iErrNo to tell a path from an
        /// error text.
        /// </summary>
        public string PullExportSettingsDataFromServer(ExportSettingTypes objExpTypes, int iServerCompanyId, string strExportFilePath, ref int iErrNo)
        {
            try
            {
                // strExportFilePath must end with a separator, because every file name below is
                // appended to it directly.
                if (!Directory.Exists(strExportFilePath))
                {
                    Directory.CreateDirectory(strExportFilePath);
                }
                // Dropping the last character turns the folder into a sibling zip name; for
                // example, C:\Exp\Set\ gives C:\Exp\Set.Zip. The zip therefore lies outside the
                // folder that is zipped and later deleted.
                string strZipFileName = strExportFilePath.Substring(0, strExportFilePath.Length - 1) + ".Zip";
                // The export calls below report through these two locals. Whether an area produces
                // a file is decided only by whether its data came back non-null or non-empty.
                int iErrorNo = 0;
                string strErrorMessage = string.Empty;
                #region Transaction Authorization
                AuthorizationMasterTrans[] arrAuthrzationFlow = null;
                VoucherWiz objVoucherWiz = new VoucherWiz();
                ExportVoucherWizard objVoucehrWizard = null;
                if (objExpTypes.IsDocuments)
                {
                    // Document export covers every voucher type of the server company, with view,
                    // document and authorization flags all set. If GetVoucherTypes fails, its
                    // empty list leads to empty arrays for both exports.
                    List<VoucherTypes> lstVoucherTypes = GetVoucherTypes(iServerCompanyId);
                    lstVoucherTypes.ForEach(p => { p.IsView = true; p.IsDocument = true; p.IsAuthorizationFlow = true; });
                    List<ExportVoucherSettings> lstExportVoucher = new List<ExportVoucherSettings>();
                    lstExportVoucher = lstVoucherTypes.Select(x => new ExportVoucherSettings
                    {
                        IsDocuments = x.IsDocument,
                        IsView = x.IsView,
                        VoucherType = x.VoucherTypeID
                    }).ToList();

                    // The voucher wizard result is written to VoucherWizardData.xml whenever it is
                    // not null.
                    objVoucehrWizard = objVoucherWiz.ExportVoucherWizardData(lstExportVoucher.ToArray(), iServerCompanyId, 0, false);
                    Authorization authorization = new Authorization();
                    // Authorization flows are requested for the Vouchers screen and all voucher
                    // type ids. The file is written only when at least one flow comes back.
                    arrAuthrzationFlow = authorization.ExportAuthorizationFlow((int)AppScreens.Vouchers, lstVoucherTypes.Select(p => p.VoucherTypeID).ToArray(), iServerCompanyId, ref iErrorNo, ref strErrorMessage);
                }
                #endregion

                #region Master Customisation
                MasterImportExportData objMastersData = null;

                if (objExpTypes.IsMaster)
                {
                    MasterGeneration objMasterGeneration = new MasterGeneration(iServerCompanyId);
                    // Every master type listed for the company is exported with its settings,
                    // authorization and views. MasterData.xml is written whenever GetMastersExport
                    // returns an object.
                    List<IdNamePair> lstMasters = objMasterGeneration.GetAllMastersList(iServerCompanyId, ref strErrorMessage);
                    MasterExport[] arrMasterExports = lstMasters.Select(x => new MasterExport
                    {
                        IsMasterSetting = true,
                        IsAutherization = true,
                        IsViews = true,
                        MasterTypeID = x.ID
                    }).ToArray();
                    MasterCustomization objMasterCustomization = new MasterCustomization(iServerCompanyId);
                    objMastersData = objMasterCustomization.GetMastersExport(0, arrMasterExports, 0, iServerCompanyId, ref strErrorMessage, false);
                }

                #endregion

                #region Security

                ExportSecurity objUsersData = null;
                ExportRoles objExportRoles = null;
                List<Profile> lstProfile = new List<Profile>();
                if (objExpTypes.IsSecurity)
                {
                    Users objusers = new Users();
                    // Users, roles and profiles are each exported by id for every entry the server
                    // lists.
                    IdNamePair[] arrUserNames = objusers.GetUserIdNames(iServerCompanyId).ToArray();
                    Roles objRoles = new Roles();
                    IdNamePair[] arrRolesNames = objRoles.GetRoleIdNames(iServerCompanyId).ToArray();
                    IdNamePair[] arrProfileNames = objRoles.GetProfileNames(iServerCompanyId).ToArray();
                    objUsersData = objusers.ExportUserData(arrUserNames.Select(p => p.ID).ToArray(), iServerCompanyId);
                    objExportRoles = objRoles.ExportRolesData(arrRolesNames.Select(p => p.ID).ToArray(), iServerCompanyId);
                    // Profiles are requested only when at least one exists. lstProfile starts
                    // empty, so ProfilesData.xml is skipped otherwise.
                    if (arrProfileNames.Length > 0)
                    {
                        lstProfile = objRoles.ExportProfilesData(arrProfileNames.Select(p => p.ID).ToArray(), iServerCompanyId).ToList();
                    }
                }
                #endregion

                #region ReportDesigner
                _Reports[] arrExportReports = null;
                Home objHome = new Home();
                if (objExpTypes.IsReports)
                {
                    var lstReports = new List<IdNamePair>();
                    // The report set is the default reports plus the company's own reports from
                    // Home.GetReports. Their ids are cast to uint for ExportRDReports.
                    lstReports = new RDDefault().GetDefaultReports().ToList();
                    lstReports.AddRange(objHome.GetReports(0, iServerCompanyId, ref strErrorMessage));
                    arrExportReports = new RDReport().ExportRDReports(lstReports.Select(p => (uint)p.ID).ToArray(), iServerCompanyId);
                }
                #endregion

                #region Desktop
                DashBoardDtls[] objExportDashBoard = null;
                if (objExpTypes.IsDesktop)
                {
                    // Dashboards are exported with 0 and null as the first and third arguments,
                    // and DashBoardData.xml is written only if the array is non-empty.
                    objExportDashBoard = objHome.ExportDashboards(0, iServerCompanyId, null, ref strErrorMessage);
                }
                #endregion

                #region Company Preferences
                CompanyPreferences objCompanyPreferences = null;
                if (objExpTypes.IsPreference)
                {
                    Preference objPrefernece = new Preference();
                    // PreferencesData.xml is written whenever LoadPreference returns an object.
                    objCompanyPreferences = objPrefernece.LoadPreference(iServerCompanyId);
                }
                #endregion

                #region POS Preferences

                PreferencesImportExport objExportPreferences = null;
                if (objExpTypes.IsPOSPreference)
                {
                    PreferencesDal objPreferenceExportDal = new PreferencesDal(iServerCompanyId);
                    Focus.Pos.BusinessObjects.Preferences objPreferences = new Focus.Pos.BusinessObjects.Preferences();
                    // A newly created Preferences object is passed to the export.
                    // PosPreferencesData.xml is written only if at least one of its two preference
                    // lists has entries.
                    objExportPreferences = objPreferenceExportDal.ExportPreferencesData(objPreferences, ref strErrorMessage);
                }
                #endregion

                #region Report Designer
                // Starts as an empty array, so the write check below skips BillPrintFormats.xml
                // when bill printing was not requested.
                LayoutInformation[] arrLayoutInformation = new LayoutInformation[0];
                if (objExpTypes.IsBillPrint)
                {
                    InvoiceLayout objInvoiceLayout = new InvoiceLayout();
                    arrLayoutInformation = objInvoiceLayout.ExportRD(8030, iServerCompanyId);
                }
                #endregion

                #region POS Templates

                string strErrorValue = string.Empty;
                CustSyncExportImport objCustomTemplates = new CustSyncExportImport();
                CustExportImportDal objCustomExportDal=new CustExportImportDal(iServerCompanyId);
                if (objExpTypes.IsMainTemplate)
                {
                    objCustomTemplates = new CustSyncExportImport();
                    objCustomTemplates.ImportExportFilePath = strExportFilePath + "PosTemplatesDefaultPanel.xml";
                    // The request gets one sync status detail with zero values and all three
                    // change flags set, which gives the data access layer the
                    // arrSyncStatusDetails[0] slot that the import side also reads.
                    objCustomTemplates.SynchronizationStatus = new SyncStatus
                    {
                        bNew = true,
                        bEdited = true,
                        bDeleted = true,
                        arrSyncStatusDetails = new SyncStatusDetails[1] { new SyncStatusDetails { iMaxId = 0, iLastSentDateTime = 0 } }
                    };
                    objCustomTemplates = objCustomExportDal.ExportPosTemplatesSync(objCustomTemplates, ref strErrorMessage);

                }
                #endregion

                #region Header Extra Fields

                CustSyncExportImport objHeaderExtraFields = null;
                // Header extra fields are gathered under the IsBBQ flag, the same flag as the
                // product mapping. They are written to TemplatesHeaderExtraFields.xml only if the
                // returned list has entries.
                if (objExpTypes.IsBBQ)
                {
                    objHeaderExtraFields = new CustSyncExportImport();
                    objHeaderExtraFields.ImportExportFilePath = strExportFilePath + "PosTemplatesDefaultPanel.xml";
                    objHeaderExtraFields.SynchronizationStatus = new SyncStatus
                    {
                        bNew = true,
                        bEdited = true,
                        bDeleted = true,
                        arrSyncStatusDetails = new SyncStatusDetails[1] { new SyncStatusDetails { iMaxId = 0, iLastSentDateTime = 0 } }
                    };
                    objHeaderExtraFields = objCustomExportDal.ExportHeaderExtraFields(objHeaderExtraFields);
                }
                #endregion

                #region BBQ

                ProductMappingImpExp objProductMapping = new ProductMappingImpExp();
                BBQConversionDal objProductMappingExportDal = new BBQConversionDal(iServerCompanyId);
                if (objExpTypes.IsBBQ)
                {
                    // The product mapping export starts from an empty ProductMappingImpExp for the
                    // server company.
                    objProductMapping =objProductMappingExportDal.ExportProductMapping(objProductMapping, ref strErrorMessage);

                }
                #endregion
                
                // bAnyTrue records whether at least one file was written; a zip is built only in
                // that case.
                bool bAnyTrue = false;
                try
                {
                    // Each data set that is present is written to the fixed file name that
                    // ImportSettingsDataThroughSync looks for, such as roles to RolesData.xml. An
                    // error reported only through strErrorValue leaves bAnyTrue set.
                    SyncCommon objxmlserializers = new SyncCommon();
                    if (objUsersData != null)
                    {
                        objxmlserializers.WriteToXML<ExportSecurity>(objUsersData, strExportFilePath + "UsersData.xml",ref strErrorValue);
                        bAnyTrue = true;
                    }
                    if (objExportRoles != null)
                    {
                        objxmlserializers.WriteToXML<ExportRoles>(objExportRoles, strExportFilePath + "RolesData.xml", ref strErrorValue);
                        bAnyTrue = true;
                    }
                    if (lstProfile != null && lstProfile.Count > 0)
                    {
                        objxmlserializers.WriteToXML<Profile[]>(lstProfile.ToArray(), strExportFilePath + "ProfilesData.xml", ref strErrorValue);
                        bAnyTrue = true;
                    }
                    if (arrAuthrzationFlow != null && arrAuthrzationFlow.Length > 0)
                    {
                        objxmlserializers.WriteToXML<AuthorizationMasterTrans[]>(arrAuthrzationFlow, strExportFilePath + "AuthorizationData.xml", ref strErrorValue);
                        bAnyTrue = true;
                    }
                    if (objExportDashBoard != null && objExportDashBoard.Length > 0)
                    {
                        objxmlserializers.WriteToXML<DashBoardDtls[]>(objExportDashBoard, strExportFilePath + "DashBoardData.xml", ref strErrorValue);
                        bAnyTrue = true;
                    }
                    if (objCompanyPreferences != null)
                    {
                        objxmlserializers.WriteToXML<CompanyPreferences>(objCompanyPreferences, strExportFilePath + "PreferencesData.xml", ref strErrorValue);
                        bAnyTrue = true;
                    }
                    if (arrExportReports != null && arrExportReports.Length > 0)
                    {
                        objxmlserializers.WriteToXML<_Reports[]>(arrExportReports, strExportFilePath + "ReportData.xml", ref strErrorValue);
                        bAnyTrue = true;
                    }
                    if (objVoucehrWizard != null)
                    {
                        objxmlserializers.WriteToXML<ExportVoucherWizard>(objVoucehrWizard, strExportFilePath + "VoucherWizardData.xml", ref strErrorValue);
                        bAnyTrue = true;
                    }
                    if (objMastersData != null)
                    {
                        objxmlserializers.WriteToXML<MasterImportExportData>(objMastersData, strExportFilePath + "MasterData.xml", ref strErrorValue);
                        bAnyTrue = true;
                    }
                    if (objExportPreferences != null)
                    {
                        if (objExportPreferences.PrefsDataList.Count > 0 || objExportPreferences.PrefsOutletWiseDataList.Count > 0)
                        {
                            objxmlserializers.WriteToXML<PreferencesImportExport>(objExportPreferences, strExportFilePath + "PosPreferencesData.xml", ref strErrorValue);
                            bAnyTrue = true;
                        }
                    }
                    if (arrLayoutInformation != null && arrLayoutInformation.Length > 0)
                    {
                        objxmlserializers.WriteToXML<LayoutInformation[]>(arrLayoutInformation, strExportFilePath + "BillPrintFormats.xml", ref strErrorValue);
                        bAnyTrue = true;
                    }
                    if (objHeaderExtraFields!=null && objHeaderExtraFields.HeaderExtraFields.Count>0)
                    {
                        objxmlserializers.WriteToXML<CustSyncExportImport>(objHeaderExtraFields, strExportFilePath + "TemplatesHeaderExtraFields.xml", ref strErrorValue);
                        bAnyTrue = true;
                    }
                }
                catch (Exception exe)
                {
                    // Any exception cancels the zip step. bAnyTrue is cleared, the method returns
                    // an empty string, and files already written stay in the folder because
                    // cleanup happens only in the zip branch.
                    strErrorValue = strErrorValue + exe.Message.ToString();
                    bAnyTrue = false;
                }
                if (bAnyTrue)
                {
                    ZipHelper zipHelper = new ZipHelper();
                    // Every file in the working folder goes into a password-protected zip. The
                    // import side must be given the same password to extract it.
                    zipHelper.AddFilesToZip(strZipFileName, strExportFilePath, "*.*", true, "ZIP_PASSWORD_PLACEHOLDER");
                    // After zipping, the top-level files and then the folder are deleted so only
                    // the zip remains. Directory.Delete is non-recursive, so a subfolder makes it
                    // throw into the outer catch, which returns the message with iErrNo -1.
                    if (Directory.Exists(strExportFilePath))
                    {
                        string[] strFiles = Directory.GetFiles(strExportFilePath);
                        foreach (string strFilename in strFiles)
                        {
                            File.Delete(strFilename);
                        }
                        Directory.Delete(strExportFilePath);
                    }
                    return strZipFileName;
                }
                else
                {
                    // No requested area produced data, or a write threw, so no zip exists and the
                    // working folder created above is left in place.
                    return string.Empty;
                }
            }
            catch (Exception exe)
            {
                // The message is returned in place of a path, and iErrNo -1 is the only signal
                // that the string is an error.
                iErrNo = -1;
                return exe.Message;
            }
        }
    }
}
