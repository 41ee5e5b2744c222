/*
 * Enables VAT for one company in a single pass over its database. SaveVATWizard drops cached
 * document fields for the company, adds VAT menu entries, and creates the place-of-supply and
 * jurisdiction masters. It then adds extra fields to several masters, builds and seeds the
 * mCore_TaxRate table, and hands the collected ids and settings to CareateVATFields. Last, it
 * writes the new module flags to tCore_Company_Details. The order matters: later steps link to
 * master ids and field names created earlier, and the module flags are read before they are
 * overwritten. InsertMastersInViews separately appends master columns to every view of a voucher
 * type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Masters.BL;
using Focus.Common.BL;
using Focus.DataLayer;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.RD.DataStructs;

namespace Focus.TranSettings.BL
{
    public partial class Preference :FBase, IPreference
    {

        /// <summary>
        /// Returns iVatStatus once the module flags are stored, or -1 if only that final update
        /// throws; any earlier failure propagates as an exception.
        /// </summary>
        public int SaveVATWizard(int iVatStatus, VATFields[] arrSelectedVouchers, int iCompId)
        {
            FConvert.LogFile("EnableVAT.log", "Enabling VAT");

            // Removes every cached entry whose ID equals the company id, so any later use of the
            // cache is rebuilt after the new VAT fields exist.
            for (int iIndex = 0; iIndex < VoucherWiz.m_lstAllDocFlds.Count; iIndex++)
            {
                if (VoucherWiz.m_lstAllDocFlds[iIndex].ID == iCompId)
                {
                    // The post-decrement keeps the loop on the same index after removal, so the
                    // element that shifts down is checked too. With IDs [5,5,7] and company 5,
                    // both 5s are removed and 7 stays.
                    VoucherWiz.m_lstAllDocFlds.RemoveAt(iIndex--);
                }
            }

            MasterCustomization objMaster = new MasterCustomization();
            string sMessage = "";
            bool bError = false;

            int iTaxCode = 0;
            Database objDB = null;
            DbCommand objCmd = null;
            string sSql = string.Empty;

            // Every later query and command runs against this company database handle.
            objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            int iYearId = FConvert.GetYearId(iCompId);
            // The query has no filter, so ExecuteScalar takes the first row's code. Upper-casing
            // it lets the exact-case comparisons against "OMN", "SAU" and similar codes below
            // match.
            string sCountryCode = Convert.ToString(objDB.ExecuteScalar(CommandType.Text,
                            "select UPPER(b.sCode)" +
                            "from tCore_Company_Details a join mCore_Country b on a.iCountryId = b.iMasterId"));

            // Guarded by IF NOT EXISTS, so running the wizard again adds no second menu, right or
            // caption row for menu 212.
            sSql = @"IF NOT EXISTS (Select iMenuId from mCore_Menu where iMenuId=212)
                        BEGIN 
                            INSERT INTO mCore_Menu(iMenuId, sMenuName, sMenuText, iMenuIndex,iMenuGroupId, iType, iTypeId, bGroup)
                            VALUES(212, 'mnuVATAuditFile', 'VAT audit file', 4, 207, 5, 212, 0);
                            INSERT INTO mSec_MenuSpecificRights (iMenuId, iActionId) VALUES (212,1)
                            INSERT INTO cCore_MenuLanguages (iMenuId, iLanguageId,sCaption) VALUES (212,0,'VAT audit file')
                        END";
            objDB.ExecuteNonQuery(CommandType.Text, sSql);

            // The whole block depends on menu 211's text. Once the rename has happened, later runs
            // skip the right deletion and the menu 213 updates as well.
            sSql = @"IF NOT EXISTS (Select iMenuId from mCore_Menu where iMenuId = 211 AND sMenuText = 'VAT summary report')
                        BEGIN
                            UPDATE mCore_Menu SET sMenuText = 'VAT summary report' WHERE iMenuId = 211
                            UPDATE cCore_MenuLanguages SET sCaption = 'VAT summary report' WHERE iMenuId = 211
                            DELETE FROM mSec_MenuSpecificRights WHERE iMenuId IN(214)
	                        update mCore_Menu set sMenuText ='VAT return report' where iMenuId=213
	                        UPDATE cCore_MenuLanguages SET sCaption = 'VAT return report' WHERE iMenuId = 213
                            UPDATE mCore_Menu SET iType = 5 WHERE iMenuId = 213
                        END";
            objDB.ExecuteNonQuery(CommandType.Text, sSql);

            FConvert.LogFile("EnableVAT.log", "Creating place of supply");
            // Both SaveMaster calls share sMessage, so it holds whatever the later call left.
            int iPlaceOfSupply = objMaster.SaveMaster(new MasterDef() { IsDefault = true, MasterName = "PlaceOfSupply", Caption = "Place of supply", Alias = "", Module = "Core" }, 1000, 51, ref bError, iCompId, ref sMessage);

            FConvert.LogFile("EnableVAT.log", "Save master");
            // A result below 2 is not used as a master type id. The id is read back from
            // cCore_MasterDef by name instead, so later fields link to the stored definition
            // whatever SaveMaster returned.
            if (iPlaceOfSupply < 2)
            {
                iPlaceOfSupply = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, "select iMasterTypeId from cCore_MasterDef where sMasterName = 'PlaceOfSupply' and sModule = 'Core'"));
            }

            FConvert.LogFile("EnableVAT.log", "Creating Jurisdiction");
            bool bJurisdictionError = false;
            int iJurisdiction = objMaster.SaveMaster(new MasterDef() { IsDefault = true, MasterName = "Jurisdiction", Caption = "Jurisdiction", Alias = "", Module = "Core" }, 1000, 51, ref bJurisdictionError, iCompId, ref sMessage);

            FConvert.LogFile("EnableVAT.log", "Save master");
            if (iJurisdiction < 2)
            {
                iJurisdiction = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, "select iMasterTypeId from cCore_MasterDef where sMasterName = 'Jurisdiction' and sModule = 'Core'"));
            }

            FConvert.LogFile("EnableVAT.log", "Both masters created");
            // The tax code master type id is only passed on to CareateVATFields. ExecuteScalar
            // yields null when no row matches, and Convert.ToInt32(null) gives 0.
            iTaxCode = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, "select iMasterTypeId from cCore_MasterDef where sMasterName = 'TaxCode' and sModule = 'Core'"));

            // Runs only when a positive place-of-supply id was found and its SaveMaster call
            // reported no error. Both tax code resets live inside this block.
            if (iPlaceOfSupply > 0 && !bError)
            {
                ExtraField fldTaxable = new ExtraField();
                fldTaxable.MasterTypeId = iPlaceOfSupply;
                fldTaxable.FieldCaption = "Taxable";
                fldTaxable.FieldName = "Taxable";
                fldTaxable.TabCaption = "General";
                fldTaxable.DataTypeId = (int)DataType.LookUp;
                fldTaxable.DisplayControlId = (int)GUIControl.ComboBox;
                // The lookup list pairs each stored number with its caption, so 0 shows as Yes and
                // 1 as No. The same pattern is used by the other lookup fields below.
                fldTaxable.DefaultValue = "0,Yes,1,No";
                objMaster.CreateExtraField(fldTaxable, ref sMessage, iCompId);
                FConvert.LogFile("EnableVAT.log", "Inserting default");
                // Default records of kind 0 are written before the tax code tables are cleared,
                // and kind 1 is written after; that order must be kept.
                InsertDefaultRecords(0, iCompId);
                FConvert.LogFile("EnableVAT.log", "Default inserted");

                // Each table is touched only if it exists. The root row 0's parent is cleared
                // before rows above 0 are deleted, so the kept row does not point at a removed
                // row. The reseed to 0 makes the next identity value 1, after the kept row.
                sSql = @"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'mCore_TaxCodeLanguage') AND type in (N'U'))
                        Delete From mCore_TaxCodeLanguage Where iMasterId>0
                        IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'mCore_TaxCodeTreeDetails') AND type in (N'U'))
                        Update mCore_TaxCodeTreeDetails Set iParentId= null Where iMasterId=0
                        IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'mCore_TaxCodeTreeDetails') AND type in (N'U'))
                        Delete From mCore_TaxCodeTreeDetails Where iMasterId>0
                        IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'mCore_TaxCode') AND type in (N'U'))
                        Delete From mCore_TaxCode Where iMasterId>0
                        DBCC CHECKIDENT(mCore_TaxCode, RESEED, 0)";
                objDB.ExecuteNonQuery(CommandType.Text, sSql);

                FConvert.LogFile("EnableVAT.log", "Inserting def 2");
                InsertDefaultRecords(1, iCompId);
                FConvert.LogFile("EnableVAT.log", "Def 2 inserted");
            }
            FConvert.LogFile("EnableVAT.log", "Adding fields in product master");
            ExtraField fldExtra_ProdMaster = new ExtraField();

            fldExtra_ProdMaster = new ExtraField();
            fldExtra_ProdMaster.MasterTypeId = 2;
            fldExtra_ProdMaster.FieldCaption = "Tax category";
            fldExtra_ProdMaster.FieldName = "TaxCategory";
            fldExtra_ProdMaster.TabCaption = "Settings";
            fldExtra_ProdMaster.DataTypeId = (int)DataType.LookUp;
            fldExtra_ProdMaster.DisplayControlId = (int)GUIControl.ComboBox;
            // Four choices with values 0 to 3. The variable name of this field is looked up later
            // and passed to CareateVATFields.
            fldExtra_ProdMaster.DefaultValue = "0,Taxable,1,Zero,2,Exempted,3,FZ Services";
            objMaster.CreateExtraField(fldExtra_ProdMaster, ref sMessage, iCompId);

            fldExtra_ProdMaster = new ExtraField();
            fldExtra_ProdMaster.MasterTypeId = 2;
            fldExtra_ProdMaster.FieldCaption = "VAT expense account";
            fldExtra_ProdMaster.FieldName = "VATExpenseAccount";
            fldExtra_ProdMaster.TabCaption = "Other Details";
            // Data type 12 with display control 4 is the combination every field here uses when it
            // links to another master; LinkMasterId names the master it points to.
            fldExtra_ProdMaster.DataTypeId = 12;
            fldExtra_ProdMaster.DisplayControlId = 4;
            fldExtra_ProdMaster.LinkMasterId = 1;
            objMaster.CreateExtraField(fldExtra_ProdMaster, ref sMessage, iCompId);

            FConvert.LogFile("EnableVAT.log", "Adding field in account master");
            ExtraField fldExtra_AccMaster = new ExtraField();
            fldExtra_AccMaster.MasterTypeId = 1;
            fldExtra_AccMaster.FieldCaption = "Place of supply";
            fldExtra_AccMaster.FieldName = "PlaceOfSupply";
            fldExtra_AccMaster.TabCaption = "VAT Settings";
            fldExtra_AccMaster.DataTypeId = 12;
            fldExtra_AccMaster.DisplayControlId = 4;
            // Links account records to the place-of-supply master found above. If that lookup
            // failed, iPlaceOfSupply is 0 here.
            fldExtra_AccMaster.LinkMasterId = iPlaceOfSupply;
            objMaster.CreateExtraField(fldExtra_AccMaster, ref sMessage, iCompId);

            fldExtra_AccMaster = new ExtraField();
            fldExtra_AccMaster.MasterTypeId = 1;
            fldExtra_AccMaster.FieldCaption = "TRN";
            fldExtra_AccMaster.FieldName = "TRN";
            fldExtra_AccMaster.TabCaption = "VAT Settings";
            fldExtra_AccMaster.DataTypeId = (int)DataType.String;
            fldExtra_AccMaster.DisplayControlId = (int)GUIControl.Text;
            fldExtra_AccMaster.MaxSize = 30;
            objMaster.CreateExtraField(fldExtra_AccMaster, ref sMessage, iCompId);

            fldExtra_AccMaster = new ExtraField();
            fldExtra_AccMaster.MasterTypeId = 1;
            fldExtra_AccMaster.FieldCaption = "Reverse charge";
            fldExtra_AccMaster.FieldName = "ReverseCharge";
            fldExtra_AccMaster.TabCaption = "VAT Settings";
            fldExtra_AccMaster.DataTypeId = (int)DataType.LookUp;
            fldExtra_AccMaster.DisplayControlId = (int)GUIControl.ComboBox;
            fldExtra_AccMaster.DefaultValue = "0,No,1,Yes";
            objMaster.CreateExtraField(fldExtra_AccMaster, ref sMessage, iCompId);

            // Read before the final update replaces iModulesImplemented with iVatStatus, so these
            // decisions use the value the company had before the wizard ran.
            int iModuleImplemented = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, String.Format("select iModulesImplemented from tCore_Company_Details where iYearId = {0}", iYearId)));
            // Either flag bit marks VAT. For example, 1024 | 524288 = 525312 sets bIsVAT and also
            // passes the next test.
            bool bIsVAT = (iModuleImplemented & 1024) > 0 || (iModuleImplemented & 16384) > 0;
            // When this bit is set, master type 50 gets the same three VAT fields as master type
            // 1.
            if ((iModuleImplemented & 524288) > 0)
            {
                fldExtra_AccMaster = new ExtraField();
                fldExtra_AccMaster.MasterTypeId = 50;
                fldExtra_AccMaster.FieldCaption = "Place of supply";
                fldExtra_AccMaster.FieldName = "PlaceOfSupply";
                fldExtra_AccMaster.TabCaption = "VAT Settings";
                fldExtra_AccMaster.DataTypeId = 12;
                fldExtra_AccMaster.DisplayControlId = 4;
                fldExtra_AccMaster.LinkMasterId = iPlaceOfSupply;
                objMaster.CreateExtraField(fldExtra_AccMaster, ref sMessage, iCompId);

                fldExtra_AccMaster = new ExtraField();
                fldExtra_AccMaster.MasterTypeId = 50;
                fldExtra_AccMaster.FieldCaption = "TRN";
                fldExtra_AccMaster.FieldName = "TRN";
                fldExtra_AccMaster.TabCaption = "VAT Settings";
                fldExtra_AccMaster.DataTypeId = (int)DataType.String;
                fldExtra_AccMaster.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMaster.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMaster, ref sMessage, iCompId);

                fldExtra_AccMaster = new ExtraField();
                fldExtra_AccMaster.MasterTypeId = 50;
                fldExtra_AccMaster.FieldCaption = "Reverse charge";
                fldExtra_AccMaster.FieldName = "ReverseCharge";
                fldExtra_AccMaster.TabCaption = "VAT Settings";
                fldExtra_AccMaster.DataTypeId = (int)DataType.LookUp;
                fldExtra_AccMaster.DisplayControlId = (int)GUIControl.ComboBox;
                fldExtra_AccMaster.DefaultValue = "0,No,1,Yes";
                objMaster.CreateExtraField(fldExtra_AccMaster, ref sMessage, iCompId);
            }
            
            int iJURId = 0;
            int iAccId = 0;
            // Reads preference fields 0 and 1 of category 0 in the current year's table. ISNULL
            // turns a missing value into 0, which the checks below treat as not set.
            sSql = String.Format("select ISNULL(iValue, 0) iValue from cCore_PreferenceVal_{0} where iCategory = 0 and iFieldId in (0,1) order by iFieldId", iYearId);
            IDataReader reader = objDB.ExecuteReader(CommandType.Text, sSql);
            // Rows are taken by position, not by iFieldId. The first row fills iJURId and the
            // second fills iAccId; with no rows both stay 0.
            if (reader.Read())
            {
                iJURId = Convert.ToInt32(reader[0]);
            }
            if (reader.Read())
            {
                iAccId = Convert.ToInt32(reader[0]);
            }
            reader.Close();
            string sTaxCategory = string.Empty;
            sSql = String.Format("select ISNULL(iValue, 0) iValue from cCore_PreferenceVal_{0} where iCategory = {1} and iFieldId = {2}", iYearId, (int)Preference.Preferences.Transactions, (int)TransactionAttributes.IsUAEVAT);
            // The stored value becomes a bool: nonzero is true. A missing row gives null, and
            // Convert.ToBoolean(null) is false.
            bool IsUAE = Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, sSql));

            // Adds place of supply to the master named by preference field 1, only when a VAT bit
            // was set and that preference is nonzero.
            if (bIsVAT && iAccId > 0)
            {
                ExtraField fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iAccId;
                fldExtra_AccMstr.FieldCaption = "Place of supply";
                fldExtra_AccMstr.FieldName = "PlaceOfSupply";
                fldExtra_AccMstr.TabCaption = "General";
                fldExtra_AccMstr.DataTypeId = 12;
                fldExtra_AccMstr.DisplayControlId = 4;
                fldExtra_AccMstr.LinkMasterId = iPlaceOfSupply;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);
            }
            // The master named by preference field 0 gets a link to the jurisdiction master.
            // Default records of kind 2 are inserted only after that field exists.
            if (iJURId > 0)
            {
                ExtraField fldExtra_Jur = new ExtraField();
                fldExtra_Jur.MasterTypeId = iJURId;
                fldExtra_Jur.FieldCaption = "Jurisdiction";
                fldExtra_Jur.FieldName = "Jurisdiction";
                fldExtra_Jur.TabCaption = "General";
                fldExtra_Jur.DataTypeId = 12;
                fldExtra_Jur.DisplayControlId = 4;
                fldExtra_Jur.LinkMasterId = iJurisdiction;
                objMaster.CreateExtraField(fldExtra_Jur, ref sMessage, iCompId);

                // Only a company whose country code is OMN gets the extra date field on this
                // master.
                if (sCountryCode == "OMN")
                {
                    FConvert.LogFile("EnableVAT.log", "OMAN VAT, adding effective date");
                    fldExtra_Jur = new ExtraField();
                    fldExtra_Jur.MasterTypeId = iJURId;
                    fldExtra_Jur.FieldCaption = "VAT Date";
                    fldExtra_Jur.FieldName = "iVATDate";
                    fldExtra_Jur.TabCaption = "General";
                    fldExtra_Jur.DataTypeId = (int)DataType.Date;
                    fldExtra_Jur.DisplayControlId = (int)GUIControl.Date;
                    objMaster.CreateExtraField(fldExtra_Jur, ref sMessage, iCompId);
                }
               
                InsertDefaultRecords(2, iCompId);
            }
            // Needs both a jurisdiction master preference and the IsUAEVAT transaction setting.
            // Each field below is a text field of at most 30 characters on the VAT Settings tab.
            if ((iJURId > 0) && IsUAE)
            {
                ExtraField fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iJURId;
                fldExtra_AccMstr.FieldCaption = "Form Type";
                fldExtra_AccMstr.FieldName = "FormType";
                fldExtra_AccMstr.TabCaption = "VAT Settings";
                fldExtra_AccMstr.DataTypeId = (int)DataType.String;
                fldExtra_AccMstr.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMstr.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);

                fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iJURId;
                fldExtra_AccMstr.FieldCaption = "Tax Form Filing Type";
                fldExtra_AccMstr.FieldName = "TaxFormFilingType";
                fldExtra_AccMstr.TabCaption = "VAT Settings";
                fldExtra_AccMstr.DataTypeId = (int)DataType.String;
                fldExtra_AccMstr.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMstr.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);

                fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iJURId;
                fldExtra_AccMstr.FieldCaption = "TRN";
                fldExtra_AccMstr.FieldName = "TRN";
                fldExtra_AccMstr.TabCaption = "VAT Settings";
                fldExtra_AccMstr.DataTypeId = (int)DataType.String;
                fldExtra_AccMstr.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMstr.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);

                fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iJURId;
                fldExtra_AccMstr.FieldCaption = "Taxable Person Name(English)";
                fldExtra_AccMstr.FieldName = "TaxablePersonNameEnglish";
                fldExtra_AccMstr.TabCaption = "VAT Settings";
                fldExtra_AccMstr.DataTypeId = (int)DataType.String;
                fldExtra_AccMstr.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMstr.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);

                fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iJURId;
                fldExtra_AccMstr.FieldCaption = "Taxable Person Name(Arabic)";
                fldExtra_AccMstr.FieldName = "TaxablePersonNameArabic";
                fldExtra_AccMstr.TabCaption = "VAT Settings";
                fldExtra_AccMstr.DataTypeId = (int)DataType.String;
                fldExtra_AccMstr.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMstr.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);

                fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iJURId;
                fldExtra_AccMstr.FieldCaption = "Taxable Person Address";
                fldExtra_AccMstr.FieldName = "TaxablePersonAddress";
                fldExtra_AccMstr.TabCaption = "VAT Settings";
                fldExtra_AccMstr.DataTypeId = (int)DataType.String;
                fldExtra_AccMstr.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMstr.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);

                fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iJURId;
                fldExtra_AccMstr.FieldCaption = "TaxAgencyName";
                fldExtra_AccMstr.FieldName = "Tax Agency Name";
                fldExtra_AccMstr.TabCaption = "VAT Settings";
                fldExtra_AccMstr.DataTypeId = (int)DataType.String;
                fldExtra_AccMstr.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMstr.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);

                fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iJURId;
                fldExtra_AccMstr.FieldCaption = "TAN";
                fldExtra_AccMstr.FieldName = "TAN";
                fldExtra_AccMstr.TabCaption = "VAT Settings";
                fldExtra_AccMstr.DataTypeId = (int)DataType.String;
                fldExtra_AccMstr.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMstr.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);

                fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iJURId;
                fldExtra_AccMstr.FieldCaption = "Tax Agent Name";
                fldExtra_AccMstr.FieldName = "TaxAgentName";
                fldExtra_AccMstr.TabCaption = "VAT Settings";
                fldExtra_AccMstr.DataTypeId = (int)DataType.String;
                fldExtra_AccMstr.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMstr.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);

                fldExtra_AccMstr = new ExtraField();
                fldExtra_AccMstr.MasterTypeId = iJURId;
                fldExtra_AccMstr.FieldCaption = "TAAN";
                fldExtra_AccMstr.FieldName = "TAAN";
                fldExtra_AccMstr.TabCaption = "VAT Settings";
                fldExtra_AccMstr.DataTypeId = (int)DataType.String;
                fldExtra_AccMstr.DisplayControlId = (int)GUIControl.Text;
                fldExtra_AccMstr.MaxSize = 30;
                objMaster.CreateExtraField(fldExtra_AccMstr, ref sMessage, iCompId);
            }


            // The existence check makes table creation and rate seeding happen once. A second run
            // finds the table and leaves its rows as they are.
            int TableExist = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, @"SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'mCore_TaxRate'"));

            if (TableExist == 0)
            {
                // Creation date and time default to integers produced by dbo.datetoint and
                // dbo.fCore_TimeToInt from the server clock; the modified columns are left for
                // callers to fill.
                sSql = @"create table mCore_TaxRate
                            (
	                            iId int identity(1,1),
	                            iTaxCode int,
	                            iTaxCat tinyint,
	                            iJuris int,
	                            iPlaceSupply int,
	                            fPerc decimal(10,2),
                                iType tinyint,
                                iAffectDate int,
                                iUserId int,
                                iCreatedDate int default dbo.datetoint(getdate()),
                                iCreatedTime int default dbo.fCore_TimeToInt(convert(varchar(10),getDate(),108)),
                                iModifiedDate int,
                                iModifiedTime int,
                                iModifiedBy int,
                                iCountryId int
                            )";
                objDB.ExecuteNonQuery(CommandType.Text, sSql);
                // With the IsUAEVAT setting on, rates for all four listed countries are seeded
                // whatever the company's own country code is.
                if (IsUAE)
                {
                    InsertTaxRates(objDB, VATCountries.UAE, iYearId);
                    InsertTaxRates(objDB, VATCountries.Saudi, iYearId);
                    InsertTaxRates(objDB, VATCountries.Oman, iYearId);
                    InsertTaxRates(objDB, VATCountries.Bahrain, iYearId);
                }
                else
                {
                    // Otherwise the company country picks one rate set. "ARE" and "UAE" both map
                    // to UAE, and any other code leaves mCore_TaxRate empty.
                    switch (sCountryCode)
                    {
                        case "SAU":
                            InsertTaxRates(objDB, VATCountries.Saudi, iYearId);
                            break;
                        case "ARE":
                        case "UAE":
                            InsertTaxRates(objDB, VATCountries.UAE, iYearId);
                            break;
                        case "OMN":
                            InsertTaxRates(objDB, VATCountries.Oman, iYearId);
                            break;
                        case "BHR":
                            InsertTaxRates(objDB, VATCountries.Bahrain, iYearId);
                            break;
                        case "NPL":
                            InsertTaxRates(objDB, VATCountries.Nepal, iYearId);
                            break;
                        default:
                            break;
                    }
                }
            }
            // Reads the variable name given to the TaxCategory field created on master 2 above. An
            // empty string results if it is not found.
            sTaxCategory = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, "select sVariableName from vmuCore_MasterFields where iMasterId = 2 and sFieldName = 'TaxCategory'"));
            // One query fetches four transaction settings, and the loop routes each row by its
            // iFieldId. Any setting without a row keeps its default of 0.
            sSql = String.Format("select iFieldId, iValue from cCore_PreferenceVal_{0} where iCategory = {1} and iFieldId in ({2},{3},{4},{5}) order by iFieldId", iYearId, (int)Preference.Preferences.Transactions, (int)TransactionSettings.DefPriceListLocation, (int)TransactionSettings.EnableRefDate, (int)TransactionSettings.UseHdrDefaultAgent, (int)TransactionSettings.SalesTaxCalcBase);
            IDataReader fieldsReader = objDB.ExecuteReader(CommandType.Text, sSql);
            int iPriceList = 0, iRefDate = 0, iRefDefAgent = 0, iTaxCalcBase = 0;
            while (fieldsReader.Read())
            {
                int iFieldId = Convert.ToInt32(fieldsReader[0]);
                if (iFieldId == (int)TransactionSettings.DefPriceListLocation)
                {
                    iPriceList = Convert.ToInt32(fieldsReader[1]);
                }
                else if (iFieldId == (int)TransactionSettings.EnableRefDate)
                {
                    iRefDate = Convert.ToInt32(fieldsReader[1]);
                }
                else if (iFieldId == (int)TransactionSettings.SalesTaxCalcBase)
                {
                    iTaxCalcBase = Convert.ToInt32(fieldsReader[1]);
                }
                else
                {
                    // UseHdrDefaultAgent is the only id left in the IN list, so the final branch
                    // receives it.
                    iRefDefAgent = Convert.ToInt32(fieldsReader[1]);
                }
            }
            fieldsReader.Close();
            FConvert.LogFile("EnableVAT.log", "Creating VAT field");
            // Must come after all masters, extra fields and settings above, since it receives
            // their ids, the TaxCategory variable name and the iJURId preference.
            CareateVATFields(arrSelectedVouchers, iPlaceOfSupply, iTaxCode, iJurisdiction, sTaxCategory, iPriceList, iRefDate, iRefDefAgent, iTaxCalcBase, bIsVAT, iJURId, iCompId);

            try
            {
                // Overwrites the module flags with iVatStatus as given; the caller's value
                // replaces the flags entirely and is not merged with the old ones.
                sSql = String.Format("UPDATE tCore_Company_Details SET iModulesImplemented = {0} WHERE iYearId = {1}",
                    iVatStatus,
                    FConvert.GetYearId(iCompId)
                    );

                objCmd = objDB.GetSqlStringCommand(sSql);
                objDB.ExecuteNonQuery(objCmd);
            }
            catch
            {
                // Only a failure of this last update is turned into -1. Everything created earlier
                // remains in the database.
                return -1;
            }
            finally
            {
            }

            return iVatStatus;
        }

        /// <summary>
        /// Appends one column per master to every view of the voucher type. The views are read from
        /// the company-specific table chosen by the suffix.
        /// </summary>
        private void InsertMastersInViews(int iVoucherType, IdNamePair[] arrMasterId, int iCompId, Database objDB)
        {
            string sSuffix = FConvert.GetSuffix(iCompId);
            string sSql = string.Format("SELECT iViewId FROM cCore_VoucherViews{0} WHERE iVoucherType={1}", sSuffix, iVoucherType);
            DbCommand objCmd = objDB.GetSqlStringCommand(sSql);
            // All view ids are collected and the reader is closed before any insert runs, so the
            // later commands do not overlap an open reader.
            IDataReader reader = objDB.ExecuteReader(objCmd);
            List<int> objViewId = new List<int>();
            while (reader.Read())
            {
                objViewId.Add(Convert.ToInt32(reader["iViewId"]));
            }
            reader.Close();
            if (objViewId.Count > 0)
            {
                for (int iIndex = 0; iIndex < objViewId.Count; iIndex++)
                {
                    // New fields go after the view's current highest order. With a maximum of 7
                    // and two masters, they get orders 8 and 9.
                    int iFieldOrder = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select max(iFieldOrder) from cCore_VoucherViewFields{0} where iViewId = {1}", sSuffix, objViewId[iIndex])));
                    for (int iMasterIndex = 0; iMasterIndex < arrMasterId.Length; iMasterIndex++)
                    {
                        // Setting the 0x10000000 bit marks the field id as a master id. For
                        // example, master 5 gives 0x10000005, which is 268435461.
                        int iFieldId = 0x10000000 | (int)arrMasterId[iMasterIndex].ID;
                        // Values are positional, so the literal list must match the column order
                        // of cCore_VoucherViewFields. The name and font are placed as parameter
                        // markers and bound below rather than formatted into the text.
                        sSql = string.Format(@"insert into cCore_VoucherViewFields{0}
                        values ({1},{2},{3},{4},0,12,0,'',0,0,0,0,0.00000,0.00000,{5},'','',0,'',0,'','','','','','','',0,0,0,0,{6},0,0,0,0,120, 0, 0)", sSuffix, objViewId[iIndex], (iFieldOrder + iMasterIndex + 1), iFieldId, "@sName", arrMasterId[iMasterIndex].ID, "@biFont");
                        objCmd = objDB.GetSqlStringCommand(sSql);
                        objDB.AddInParameter(objCmd, "@sName", DbType.String, arrMasterId[iMasterIndex].Name);
                        // An empty byte array is bound for the font column.
                        objDB.AddInParameter(objCmd, "@biFont", DbType.Binary, new byte[0]);
                        objDB.ExecuteScalar(objCmd);
                    }
                }
            }

        }


    }
}
