/*
 * Maps stored preference settings to readable text for an audit log, and makes the database and
 * metadata changes that some preference changes need for one company. Each helper opens that
 * company's database through DatabaseWrapper.GetDatabase and builds table names by appending a
 * company suffix (FConvert.GetSuffix) to a base name, so the same code serves each company's
 * tables. The field helpers fill an ExtraField and pass it to
 * MasterCustomization.CreateExtraField, which adds a custom field to a master. The menu helpers
 * add and remove rows in mCore_Menu and its dependent rights and language tables. Most failures
 * are caught and kept in a message field rather than thrown.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;

using Focus.TranSettings.DataStructs;
using ExternalModules = Focus.TranSettings.DataStructs.ExternalModules;
using Budgets = Focus.TranSettings.DataStructs.Budgets;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using System.Linq;

namespace Focus.TranSettings.BL
{
    public partial class Preference : FBase, IPreference
    {
        #region Private Functions
        /// <summary>
        /// Turns a category and a numeric field id into a caption by casting the id to the enum
        /// that belongs to that category and reading its description. For example,
        /// PreferenceCategories.Tags with Tags.LabelTagging gives the description text of
        /// LabelTagging. The cast does not check the id, so the id must be a member of the matching
        /// enum for a real caption to come back.
        /// </summary>
        private string GetFieldName(PreferenceCategories oCategory, int iFieldId)
        {
            // Each case picks its own enum because field ids are only unique within a category;
            // the same number means different fields under different categories.
            switch (oCategory)
            {
                case PreferenceCategories.Tags:         // Tags
                    return EnumUtils.DescriptionOf((Tags)iFieldId);

                case PreferenceCategories.Account:      // Accounts
                    return EnumUtils.DescriptionOf((Focus.TranSettings.DataStructs.Account)iFieldId);

                case PreferenceCategories.Budgets:      // Budgets
                    return EnumUtils.DescriptionOf((Budgets)iFieldId);

                case PreferenceCategories.ARAP:         // ARAP
                    return EnumUtils.DescriptionOf((ARAP)iFieldId);

                case PreferenceCategories.Misc:         // Miscellaneous
                    return EnumUtils.DescriptionOf((Miscelleneous)iFieldId);

                case PreferenceCategories.PDC:          // PDC
                    return EnumUtils.DescriptionOf((PDC)iFieldId);

                case PreferenceCategories.Inventory:    // Inventory
                    return EnumUtils.DescriptionOf((Inventory)iFieldId);

                case PreferenceCategories.InventoryBatch:   // Inventory Batch
                    return EnumUtils.DescriptionOf((InventoryBatch)iFieldId);

                case PreferenceCategories.Bins:         // Bins
                    return EnumUtils.DescriptionOf((Bins)iFieldId);

                case PreferenceCategories.HP:         // Hirer Purchase
                    return EnumUtils.DescriptionOf((HirePurchase)iFieldId);

                case PreferenceCategories.QA:         // Quotatino Analysis
                    return EnumUtils.DescriptionOf((QuotationAnalysis)iFieldId);

                case PreferenceCategories.Print:        // Print
                    return EnumUtils.DescriptionOf((Print)iFieldId);

                case PreferenceCategories.Internet:     // Internet
                    return EnumUtils.DescriptionOf((Internet)iFieldId);

                case PreferenceCategories.MailSettings: // Mail
                    return EnumUtils.DescriptionOf((MailSettings)iFieldId);

                case PreferenceCategories.ABC:          // ABC Analysis
                    return EnumUtils.DescriptionOf((ABCAnalysis)iFieldId);

                case PreferenceCategories.Masters:      // Masters
                    return EnumUtils.DescriptionOf((DataStructs.Masters)iFieldId);

                case PreferenceCategories.Info:         // Information
                    return EnumUtils.DescriptionOf((Info)iFieldId);

                case PreferenceCategories.Prouction:         // Production
                    return EnumUtils.DescriptionOf((Production)iFieldId);

                case PreferenceCategories.MRP:         // MRP
                    return EnumUtils.DescriptionOf((DataStructs.MRP)iFieldId);

                case PreferenceCategories.QualityControl:         // Quality Control
                    return EnumUtils.DescriptionOf((QualityControl)iFieldId);

                case PreferenceCategories.FixedAssets:         // Fixed Assets
                    return EnumUtils.DescriptionOf((FixedAssets)iFieldId);

                case PreferenceCategories.TempDirectories:       // Template Directories
                    return EnumUtils.DescriptionOf((TemplateDirectories)iFieldId);

                case PreferenceCategories.DataManagment:       // Data Management
                    return EnumUtils.DescriptionOf((DataStructs.DataManagement)iFieldId);
                
                case PreferenceCategories.VAT:       // VAT
                    return EnumUtils.DescriptionOf((VAT)iFieldId);
                case PreferenceCategories.GST:       //GST
                    return EnumUtils.DescriptionOf((GST)iFieldId);
                case PreferenceCategories.TDS:       //TDS
                    return EnumUtils.DescriptionOf((TDS)iFieldId);
                case PreferenceCategories.POS:       //POS
                    return EnumUtils.DescriptionOf((DataStructs.POS)iFieldId);
                case PreferenceCategories.AutoIndent:    //AutoIndent
                    return EnumUtils.DescriptionOf((AutoIndent)iFieldId);
                case PreferenceCategories.RMA:  //RMA
                    return EnumUtils.DescriptionOf((RMA)iFieldId);
                case PreferenceCategories.RFID:       //RFID
                    return EnumUtils.DescriptionOf((RFID)iFieldId);
                case PreferenceCategories.WMS:
                    return EnumUtils.DescriptionOf((WMS)iFieldId);
                case PreferenceCategories.LetterOfCredit:       //LetterOfCredit
                    return EnumUtils.DescriptionOf((LetterOfCredit)iFieldId);
                case PreferenceCategories.PronghornSettings:
                    return EnumUtils.DescriptionOf((PronghornSettings)iFieldId);

                // Categories with no case here fall through and the raw id is returned as text.
                default:
                    break;
            }
            // Also the result for any unhandled category, so a log line still shows something,
            // e.g. id 42 becomes "42".
            return System.Convert.ToString(iFieldId);
        }

        private string GetFieldValue(PreferenceCategories oCategory, int iFieldId)
        {
            // -1 is handled first and shown as "Blank", so it never reaches the switch.
            if (iFieldId == -1)
                return "Blank";
            // Values 0 and 1 are shown as checkbox states, and any other value, e.g. 7, is shown
            // as its number "7". A real value of 0 or 1 in a non-checkbox field is therefore still
            // shown as Uncheck or Checked.
            switch (iFieldId)
            {
                case 1:
                    return "Checked";
                case 0:
                    return "Uncheck";
                default:
                    return System.Convert.ToString(iFieldId);
            }
        }

        /// <summary>
        /// Returns the INSERT text only; nothing is executed here, so the caller has to collect and
        /// run the statement. bIsInt picks the Value table, with the value written unquoted, or the
        /// Text table, with the value quoted. The table name is the base name plus sSuffix.
        /// </summary>
        private string SavePreferencefAuditLog(int iLogId, int iCategoryId, int iFieldId, object oValue, string sSuffix, bool bIsInt)
        {
            // Example: log 7, category 3, field 12, value 5, suffix "0" gives "INSERT INTO
            // cCore_PrefAuditLogDetailsValue0 VALUES (7,3,12,5);". On the text path each single
            // quote is doubled so the literal stays closed, e.g. it's becomes 'it''s'.
            if (bIsInt)
                return string.Format("INSERT INTO cCore_PrefAuditLogDetailsValue{0} VALUES ({1},{2},{3},{4});",
                                                                        sSuffix, iLogId, iCategoryId, iFieldId, oValue);
            else
                return string.Format("INSERT INTO cCore_PrefAuditLogDetailsText{0} VALUES ({1},{2},{3},'{4}');",
                                                                        sSuffix, iLogId, iCategoryId, iFieldId, Convert.ToString(oValue).Replace("'", "''"));
        }

        // Deleting the External Modules and its Multi Language Menu
        private void DeleteExternalModuleMenus(int iCompId)
        {
            Database objDB = null;
            DbCommand dbCmd = null;
            IDataReader objReader = null;
            string sSQL = string.Empty;            
            List<int> exmenuIds = new List<int>();
            int iMenuId = 0;
            int i = 0;
            // Opened once and used for both the read and all the deletes, so every change goes to
            // the same company database.
            objDB = DatabaseWrapper.GetDatabase(iCompId);
            try
            {
                // Only menus with id above 90000 and of the External type are chosen, which is the
                // id range CreateExternalModuleMenu allocates from.
                sSQL = string.Format("SELECT iMenuId FROM mCore_Menu WHERE iMenuId > 90000 AND iType = {0};", (int)MenuTypes.External);
                dbCmd = objDB.GetSqlStringCommand(sSQL);
                objReader = objDB.ExecuteReader(dbCmd);
                // The ids are copied into a list first so the reader can be closed before any
                // delete runs, and no reader stays open on the database while the deletes run.
                while (objReader.Read())
                {
                    iMenuId = Convert.ToInt32(objReader["iMenuId"]);
                    exmenuIds.Add(iMenuId);
                }
                objReader.Close();
                for (i=0;i< exmenuIds.Count;i++)
                {
                    // Rows that point at the menu in rights, user log, profile and language tables
                    // are removed before the menu row itself, so no row is left pointing at a menu
                    // that no longer exists.
                    sSQL = string.Format(@"DELETE FROM mSec_RolesExtraRights WHERE iMenuId = {0}
                                            DELETE FROM tSec_UserLogDetails WHERE iMenuId = {0}
                                            DELETE FROM mSec_ProfileDetails WHERE iMenuId = {0}
                                            DELETE FROM mSec_MenuSpecificRights WHERE iMenuId = {0}
                                            DELETE from cCore_MenuLanguages where iMenuId = {0}
                                            DELETE FROM mCore_Menu WHERE iMenuId = {0};", exmenuIds[i]);

                    dbCmd = objDB.GetSqlStringCommand(sSQL);
                    objDB.ExecuteNonQuery(dbCmd);
                }
            }
            catch (Exception ex)
            {
                // An error stops the loop, so menus after the failing one stay in place; the
                // message is kept in m_sError and nothing is thrown.
                m_sError = ex.Message;
            }
        }

        /// <summary>
        /// Adds a menu for each external module that has a menu name and has no menu with the same
        /// generated name yet, or deletes it when it exists and is marked ToBeDeleted. New ids are
        /// written back into the array so the caller can see them.
        /// </summary>
        private void CreateExternalModuleMenu(ExternalModules[] ArrExternalModules, int iCompId)
        {
            int i = 0;
            Database objDB = null;
            DbCommand dbCmd = null;
            IDataReader objReader = null;
            String sSQL = string.Empty;            
            String sName = string.Empty;
            int iMenuCnt = 0;

            // A null array does nothing; entries with a null or empty MenuName are skipped.
            if (ArrExternalModules != null)
            {
                for (i = 0; i < ArrExternalModules.Length; i++)
                {
                    if (ArrExternalModules[i].MenuName != null && ArrExternalModules[i].MenuName.Length > 0)
                    {
                        // Any error for one module is swallowed here, so the loop moves on to the
                        // next module and the caller is not told.
                        try
                        {
                            objDB = DatabaseWrapper.GetDatabase(iCompId);
                            // The next free id above 90000: with ids 90001 to 90003 in use this
                            // gives 90004, and with none in use ISNULL gives 90000 + 1 = 90001. It
                            // is read again for each module, so each insert takes the id that
                            // follows the previous one.
                            sSQL = String.Format("SELECT ISNULL( MAX(iMenuId), 90000)+1 FROM mCore_Menu WHERE iMenuId > 90000");
                            dbCmd = objDB.GetSqlStringCommand(sSQL);
                            iMenuCnt = Convert.ToInt32(objDB.ExecuteScalar(dbCmd));
                            // The stored name is "mnu" plus the menu name passed through
                            // FConvert.GetValidName; this generated name, not the caption, decides
                            // whether the menu already exists.
                            sName = "mnu" + FConvert.GetValidName(ArrExternalModules[i].MenuName);
                            sSQL = "SELECT * FROM mCore_Menu WHERE sMenuName = @sMenuName";
                            dbCmd = objDB.GetSqlStringCommand(sSQL);
                            objDB.AddInParameter(dbCmd, "@sMenuName", DbType.String, sName);
                            // ExecuteScalar returns the first column of the first row. When no row
                            // matches it returns null, which converts to false, so the insert path
                            // runs. When a row exists, its first column is converted instead.
                            if (!Convert.ToBoolean(objDB.ExecuteScalar(dbCmd)))
                            {
                                // The new id is also used as iTypeId, the menu index is fixed at 1
                                // and bGroup at 0; the name, caption and URL go in as parameters
                                // rather than spliced text.
                                sSQL = string.Format(@"INSERT INTO mCore_Menu(iMenuId, sMenuName, sMenuText, iMenuIndex,iMenuGroupId, iType, iTypeId, bGroup, sURL)
                                                        VALUES( {0}, @sMenuName, @sMenuText, {1}, {2}, {3}, {4}, {5}, @sURL);", iMenuCnt,
                                                1, ArrExternalModules[i].MenuGroupId, (int)MenuTypes.External, iMenuCnt, 0);
                                dbCmd = objDB.GetSqlStringCommand(sSQL.ToString());
                                objDB.AddInParameter(dbCmd, "@sMenuName", DbType.String, sName);
                                objDB.AddInParameter(dbCmd, "@sMenuText", DbType.String, ArrExternalModules[i].MenuName);
                                // A null ModuleName is stored as an empty string rather than NULL.
                                objDB.AddInParameter(dbCmd, "@sURL", DbType.String, (object)ArrExternalModules[i].ModuleName ?? string.Empty);
                                objDB.ExecuteNonQuery(dbCmd);
                                // Gives the new menu one specific-rights row with action 1.
                                sSQL = string.Format(@"INSERT INTO mSec_MenuSpecificRights (iMenuId, iActionId) VALUES ({0}, 1);", iMenuCnt);
                                dbCmd = objDB.GetSqlStringCommand(sSQL.ToString());
                                objDB.ExecuteNonQuery(dbCmd);
                                //insert into language related tables.
                                sSQL = String.Format("SELECT iLanguageId from cCore_LanguageSupported");
                                dbCmd = objDB.GetSqlStringCommand(sSQL);
                                objReader = objDB.ExecuteReader(dbCmd);
                                // One caption row is added per supported language, and each one
                                // uses the plain MenuName because no translations are available
                                // here.
                                List<int> Languagelist = new List<int>();

                                while (objReader.Read())
                                {
                                    Languagelist.Add(Convert.ToInt32(objReader["iLanguageId"]));
                                }
                                objReader.Close();
                                sSQL = "";
                                // The inserts are joined into one batch, and every statement
                                // reuses the single @sCaption parameter added below, so the batch
                                // runs in one call.
                                for (int loopcount = 0; loopcount < Languagelist.Count; loopcount++)
                                {
                                    sSQL += string.Format(@"INSERT INTO cCore_MenuLanguages(iMenuId, iLanguageId, sCaption) VALUES( {0}, {1}, @sCaption);",
                                                          iMenuCnt, Languagelist[loopcount]);
                                }

                                dbCmd = objDB.GetSqlStringCommand(sSQL);
                                objDB.AddInParameter(dbCmd, "@sCaption", DbType.String, ArrExternalModules[i].MenuName);
                                objDB.ExecuteNonQuery(dbCmd);
                                // Only set on the insert path; an existing menu keeps whatever
                                // MenuId the caller passed in.
                                ArrExternalModules[i].MenuId = iMenuCnt;
                            }
                            else
                            {
                                // An existing menu is removed only when the module is flagged
                                // ToBeDeleted. The delete uses the MenuId carried on the module,
                                // not the id of the row that was found by name.
                                if (ArrExternalModules[i].ToBeDeleted)
                                {
                                    // Language and rights rows go before the mCore_Menu row, in
                                    // the same order DeleteExternalModuleMenus uses.
                                    sSQL = string.Format("DELETE FROM cCore_MenuLanguages WHERE iMenuId = {0}", ArrExternalModules[i].MenuId);
                                    dbCmd = objDB.GetSqlStringCommand(sSQL.ToString());
                                    objDB.ExecuteNonQuery(dbCmd);                                    
                                    sSQL = string.Format("DELETE FROM mSec_MenuSpecificRights WHERE iMenuId = {0}", ArrExternalModules[i].MenuId);
                                    dbCmd = objDB.GetSqlStringCommand(sSQL.ToString());
                                    objDB.ExecuteNonQuery(dbCmd);
                                    sSQL = string.Format("Delete from mCore_Menu where iMenuId ={0}", ArrExternalModules[i].MenuId);
                                    dbCmd = objDB.GetSqlStringCommand(sSQL.ToString());
                                    objDB.ExecuteNonQuery(dbCmd);
                                }
                            }

                        }
                        catch (Exception)
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one integer preference value from the suffixed value table. When there is no row,
        /// ExecuteScalar gives null, which Convert.ToInt32 turns into 0.
        /// </summary>
        private int GetPrefValue(string sSuffix, int iCategoryId, int iFieldId, Database objDB)
        {
            return Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("SELECT iValue FROM cCore_PreferenceVal{0} WHERE iCategory = {1} AND iFieldId = {2}", sSuffix, iCategoryId, iFieldId)));
        }
        /// <summary>
        /// The text twin of GetPrefValue; when there is no row, null converts to an empty string.
        /// </summary>
        private string GetPrefValueAsText(string sSuffix, int iCategoryId, int iFieldId, Database objDB)
        {
            return Convert.ToString(objDB.ExecuteScalar(CommandType.Text, string.Format("SELECT sValue FROM cCore_PreferenceText{0} WHERE iCategory = {1} AND iFieldId = {2}", sSuffix, iCategoryId, iFieldId)));
        }
        #endregion 

        #region Public Methods

        public bool CogsUpdateFA(int iCompId)
        {
            try
            {
            }
            catch (System.Exception objEx)
            {
                m_strCatchException = objEx.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates the UpdateFA value of the vouchers
        /// </summary>
        /// <param name="iValue"></param>
        /// <param name="iCompId"></param>
        private void UpdateFATAG(int iValue, int iCompId)
        {
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompId);
                // Masking with 0xFF00 keeps only bits 8 to 15 of iVoucherType, so every type with
                // the same high byte is matched. For example 5890 & 0xFF00 = 5888, so a voucher of
                // type 5890 is updated along with one of type 5888.
                objDB.ExecuteNonQuery(CommandType.Text, string.Format("UPDATE cCore_Vouchers{0} SET bUpdateFA = {1} WHERE (iVoucherType & 0xFF00) IN ({2}, {3})", FConvert.GetSuffix(iCompId),iValue,5888, 7168));
            }
            catch (System.Exception objEx)
            {
                // Failures are kept in m_strCatchException and not thrown, so the caller must
                // check that field to find out about them.
                m_strCatchException = objEx.Message;
            }
        }

        /// <summary>
        /// Creates the VAT fields on the FA tag master and on the tax table.
        /// </summary>
        /// <param name="iCompId"></param>
        private void UpdateVATMultipleEntity(int iCompId)
        {
            try
            {

                // The company's FA tag master type; when it is 0 or less nothing is created.
                int iMasterTypeId = _focus.company(iCompId).faTagId;
                string sResult = string.Empty;

                ExtraField objExtraFields = new ExtraField();
                MasterCustomization objMasterCust = new MasterCustomization();

                if (iMasterTypeId > 0)
                {

                    // A new ExtraField is made for each field so that settings from one field,
                    // such as LinkMasterId or TableType, do not carry over to the next. sResult is
                    // shared by all calls and the return values are not checked, so a failed field
                    // does not stop the rest.
                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "Form Type";
                    objExtraFields.FieldName = "FormType";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.EntityText;
                    objExtraFields.DisplayControlId = 0;
                    objExtraFields.MaxSize = 30; 
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "Tax Form Filing Type";
                    objExtraFields.FieldName = "TaxFormFilingType";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.EntityText;
                    objExtraFields.DisplayControlId = 0;
                    objExtraFields.MaxSize = 30; 
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "TRN";
                    objExtraFields.FieldName = "TRN";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.EntityText;
                    objExtraFields.DisplayControlId = 0;
                    objExtraFields.MaxSize = 30; 
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "Taxable Person Name(English)";
                    objExtraFields.FieldName = "TaxablePersonNameEnglish";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.EntityText;
                    objExtraFields.DisplayControlId = 0;
                    objExtraFields.MaxSize = 30; 
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "Taxable Person Name(Arabic)";
                    objExtraFields.FieldName = "TaxablePersonNameArabic";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.EntityText;
                    objExtraFields.DisplayControlId = 0;
                    objExtraFields.MaxSize = 30; 
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "Taxable Person Address";
                    objExtraFields.FieldName = "TaxablePersonAddress";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.EntityText;
                    objExtraFields.DisplayControlId = 0;
                    objExtraFields.MaxSize = 30;
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "Tax Agency Name";
                    objExtraFields.FieldName = "TaxAgencyName";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.EntityText;
                    objExtraFields.DisplayControlId = 0;
                    objExtraFields.MaxSize = 30; 
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "TAN";
                    objExtraFields.FieldName = "TAN";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.EntityText;
                    objExtraFields.DisplayControlId = 0;
                    objExtraFields.MaxSize = 30;
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "Tax Agent Name";
                    objExtraFields.FieldName = "TaxAgentName";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.EntityText;
                    objExtraFields.DisplayControlId = 0;
                    objExtraFields.MaxSize = 30; 
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "TAAN";
                    objExtraFields.FieldName = "TAAN";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.EntityText;
                    objExtraFields.DisplayControlId = 0;
                    objExtraFields.MaxSize = 30; 
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    // The last of the FA tag fields and the only linked one: it stores iMasterId
                    // and shows sName from master 8, and it uses display control 4 where the text
                    // fields use 0.
                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = iMasterTypeId;
                    objExtraFields.FieldCaption = "Country";
                    objExtraFields.FieldName = "iCountry";
                    objExtraFields.TabCaption = "VAT Settings";
                    objExtraFields.DataTypeId = (int)DataType.LinkedMasters;
                    objExtraFields.LinkMasterId = 8;
                    objExtraFields.ValueMember = "iMasterId";
                    objExtraFields.DisplayMember = "sName";
                    objExtraFields.MandatoryFields = "iMasterId, sName";
                    objExtraFields.DisplayControlId = 4;
                    objExtraFields.MaxSize = 30; 
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    // To add the field on Tax Table
                    objExtraFields = new ExtraField();
                    // From here on the fields go on the stock item master with TableType set,
                    // which puts them under the "VAT Table" tab instead of on the FA tag master.
                    objExtraFields.MasterTypeId = (int)MasterTypes.StockItemMaster;
                    objExtraFields.FieldCaption = "Country";
                    objExtraFields.FieldName = "iCountry";
                    objExtraFields.TabCaption = "VAT Table";
                    objExtraFields.DataTypeId = (int)DataType.LinkedMasters;
                    objExtraFields.LinkMasterId = 8;
                    objExtraFields.ValueMember = "iMasterId";
                    objExtraFields.DisplayMember = "sName";
                    objExtraFields.MandatoryFields = "iMasterId, sName";
                    objExtraFields.DisplayControlId = 4;
                    objExtraFields.TableType = true;
                    objExtraFields.MaxSize = 30; 
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                    objExtraFields = new ExtraField();
                    objExtraFields.MasterTypeId = (int)MasterTypes.StockItemMaster;
                    objExtraFields.FieldCaption = "Tax category";
                    objExtraFields.FieldName = "iTaxCategory";
                    objExtraFields.TabCaption = "VAT Table";
                    objExtraFields.DataTypeId = (int)DataType.Dropdown;
                    objExtraFields.DisplayControlId = (int)DisplayControl.Combo;
                    // The dropdown's choices are given as one comma-separated string.
                    objExtraFields.DefaultValue = "0,Taxable,1,Zero,2,Exempted,3,FZ Services";
                    objExtraFields.TableType = true;
                    objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);

                }
            }
            catch (System.Exception objEx)
            {
                m_strCatchException = objEx.Message;
            }
        }

        private void UpdateWMSSkidNomenclature(int iCompId, int iNewValue, Database objDB)
        {
            try
            {
                // 0 renames every master caption that is exactly "Pallet" to "Skid"; any other
                // value renames "Skid" to "Pallet". Both paths also set the caption of menu 147,
                // for language 0 only, so the two texts stay in step.
                if (iNewValue == 0)
                {
                    objDB.ExecuteNonQuery(CommandType.Text, @"update cCore_MasterLanguage set sCaption = 'Skid' where sCaption = 'Pallet';
                    update cCore_MenuLanguages set sCaption = 'Skid Definition' where iMenuId = 147 and iLanguageId = 0;");
                }
                else
                {
                    objDB.ExecuteNonQuery(CommandType.Text, @"update cCore_MasterLanguage set sCaption = 'Pallet' where sCaption = 'Skid';
                    update cCore_MenuLanguages set sCaption = 'Pallet Definition' where iMenuId = 147 and iLanguageId = 0;");
                }
            }
            catch (System.Exception objEx)
            {
                // Errors are stored in m_strCatchException and not thrown.
                m_strCatchException = objEx.Message;
            }
        }


        #region Create Currency Menu on Accounts
        /// <summary>
        /// This function will create the Currency field on the given master
        /// </summary>
        public bool Preferencechange(int iMasterTypeId, int iCompId)
        {
            // sResult receives the message from CreateExtraField but is not returned; the caller
            // only gets the bool.
            string sResult = "";
            MasterCustomization objMasterCust = new MasterCustomization();
            ExtraField objExtraFields = new ExtraField();

            objExtraFields.MasterTypeId = iMasterTypeId;
            objExtraFields.FieldCaption = "Currency";
            objExtraFields.FieldName = "iCurrencyId";
            objExtraFields.TabCaption = "General";
            // Links the field to mCore_Currency, storing iCurrencyId and showing sCode, with
            // display control 4 as used for the linked Country field above.
            objExtraFields.DataTypeId = 14;
            objExtraFields.ExternlTableName = "mCore_Currency";
            objExtraFields.DisplayMember = "sCode";
            objExtraFields.ValueMember = "iCurrencyId";
            objExtraFields.DisplayControlId = 4;
            return objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);
        }
        /// <summary>
        /// Passes straight to MasterCustomization for the given tag; the result message is
        /// discarded and only the bool is returned.
        /// </summary>
        public bool PrintLayoutTagchange(int iTagId, int iCompId)
        {
            string sResult = "";
            MasterCustomization objMasterCust = new MasterCustomization();
            return objMasterCust.UpdateMasterWithPrintLayoutGrid(ref sResult, iCompId, iTagId);

        }

        /// <summary>
        /// Adds a yes/no checkbox field bDontMaintainBin to the General tab of the given master and
        /// returns whether it was created.
        /// </summary>
        private bool DontMaintainBin(int iMasterTypeId, int iCompId)
        {
            string sResult = "";
            MasterCustomization objMasterCust = new MasterCustomization();
            ExtraField objExtraFields = new ExtraField();
            objExtraFields.MasterTypeId = iMasterTypeId;
            objExtraFields.FieldCaption = "Do not maintain bin";
            objExtraFields.FieldName = "bDontMaintainBin";
            objExtraFields.TabCaption = "General";
            objExtraFields.DataTypeId = (int)DataType.YesNo;
            objExtraFields.DisplayControlId = (int)DisplayControl.Checkbox;
            return objMasterCust.CreateExtraField(objExtraFields, ref sResult, iCompId);
        }

        /// <summary>
        /// Adds an integer "Expiry Days" field to the Settings tab of the stock item master; the
        /// result is ignored.
        /// </summary>
        private void CreateExpiryDaysField(int iCompId)
        {
            string strResult = string.Empty;
            MasterCustomization objMasterCust = new MasterCustomization();
            ExtraField objExFields = new ExtraField();

            objExFields.MasterTypeId = (int)MasterTypes.StockItemMaster;
            objExFields.FieldCaption = "Expiry Days";
            objExFields.FieldName = "iExpiryDays";
            objExFields.TabCaption = "Settings";
            objExFields.DataTypeId = (int)DataType.NumericInteger;
            objMasterCust.CreateExtraField(objExFields, ref strResult, iCompId);
        }

        #endregion

        /// <summary>
        /// To Get the Lable Tagging Enable Status
        /// </summary>
        /// <param name="iComp"></param>
        /// <returns></returns>
        private int LoadTagValue(int iComp)
        {
            var dbCmd = (DbCommand)null;
            string sSQL = string.Empty;
            var objDatabase = DatabaseWrapper.GetDatabase(iComp);
            // The same query as GetPrefValue for the LabelTagging field in the Tags category, but
            // it opens its own database from the company id. When there is no row the result is 0.
            sSQL = string.Format("SELECT iValue FROM cCore_PreferenceVal{0} WHERE iCategory = {1} AND iFieldId = {2}",
                                                FConvert.GetSuffix(iComp), (int)PreferenceCategories.Tags, (int)Tags.LabelTagging);
            dbCmd = objDatabase.GetSqlStringCommand(sSQL);
            return Convert.ToInt32(objDatabase.ExecuteScalar(dbCmd));
        }

        /// <summary>
        /// Checks whether tCore_Data{suffix} holds FA tagged, inventory tagged or imported transactions
        /// </summary>
        /// <param name="iComp"></param>
        /// <returns>tagvalues</returns>
        public PrefTagData IsPreferencesCheck(int iComp)
        {
            // Fills each flag from a count over the suffixed tCore_Data table, and a flag is true
            // as soon as one row matches.
            Database objDB = null;
            DbCommand objDbCmd = null;
            PrefTagData objPrefTagData = new PrefTagData();

            string sSQL = string.Empty;
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iComp);
                //Check FA Tagged
                sSQL = string.Format("SELECT Count(1) FROM tCore_Data{0} WHERE iFaTag > 0", FConvert.GetSuffix(iComp));
                objDbCmd = objDB.GetSqlStringCommand(sSQL);
                // A count of 0 gives false and any positive count gives true.
                objPrefTagData.FATag = (Convert.ToInt32(objDB.ExecuteScalar(objDbCmd)) > 0 ? true : false);

                //Check INV Tagged
                sSQL = string.Format("SELECT Count(1) FROM tCore_Data{0} WHERE iInvTag > 0", FConvert.GetSuffix(iComp));
                objDbCmd = objDB.GetSqlStringCommand(sSQL);
                objPrefTagData.InvTag = (Convert.ToInt32(objDB.ExecuteScalar(objDbCmd)) > 0 ? true : false);

                //Check IsImportedData
                sSQL = string.Format(@"SELECT ISNULL(COUNT(1),0)[IsImported] FROM tCore_Data{0} WHERE (CAST(iTransactionId/4294967296 as int)) <> 
                                          (SELECT iLocationId FROM mCore_Company)", FConvert.GetSuffix(iComp));
                // Dividing iTransactionId by 4294967296 (2^32) keeps its upper 32 bits. For
                // example, 8589934593 = 2 × 2^32 + 1 gives 2, and that row is counted only if the
                // company's iLocationId is not 2. The subquery must return one row from
                // mCore_Company; otherwise the query fails and the catch below is reached.
                objDbCmd = objDB.GetSqlStringCommand(sSQL);
                objPrefTagData.IsImportedData = (Convert.ToInt32(objDB.ExecuteScalar(objDbCmd)) > 0 ? true : false);
            }
            catch (System.Exception objEx)
            {
                // The error text goes into sSQL and is lost, so flags not yet reached keep
                // whatever value the new PrefTagData started with, and the object is still
                // returned.
                sSQL = objEx.Message;
            }
            finally
            {
                // Only the connection of the last command built is checked, and it is closed only
                // if it is still open.
                if (objDbCmd != null)
                    if (objDbCmd.Connection != null)
                        if (objDbCmd.Connection.State != System.Data.ConnectionState.Closed)
                            objDbCmd.Connection.Close();
            }
            return objPrefTagData;
        }
        #endregion
    }
}
