/*
 * Keeps a company database's GST setup in line with the running build. It regenerates e-invoice
 * views, adds or renames GST menu entries, and prepares the current year's GST section tables. The
 * three methods are independent of each other and talk to the database through business-layer
 * objects shared across this partial class (objBLPref, objBLReg). They also share the sError
 * field, which each method clears or overwrites. Every SQL statement is guarded by an existence
 * check or works on rows already known to need it, so rerunning a method should leave the data
 * unchanged. Exceptions are caught, logged to a file and reported back through sError or the
 * return value rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Web.Script.Serialization;
using System.Windows.Interop;
using System.Web.UI;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Rebuilds the e-invoice view for each mapped voucher type that has both a voucher mapping
        /// and section details. It reads the mappings through objBLPref and does the lookups and
        /// view creation through a fresh BLEInvoice. It returns true when the loop finishes even if
        /// some views were skipped or failed inside CreateEInvoiceView, and false only when an
        /// exception escapes. In that case sError holds the exception text.
        /// </summary>
        private bool EInvoiceViewsAlter(int iCompanyId)
        {
            try
            {
                // The shared error field is cleared first so a message left by an earlier
                // operation is not mistaken for one from this run.
                sError = string.Empty;
                BLEInvoice objBLEInvoice = new BLEInvoice();
                List<VoucherMapping> lstVouchers = new List<VoucherMapping>();
                // If this call returns null, the Where on the next line throws
                // ArgumentNullException, which lands in the catch block and makes the method
                // return false.
                List<EInvoice> objEInvoices = objBLPref.GetEInvoiceMappingDetails(iCompanyId,ref sError);
                // Only mappings whose iVType is 1 or 3 go on; for example, entries with iVType 1,
                // 2 and 3 leave only the first and third.
                objEInvoices = objEInvoices.Where(x => x.iVType == 1 || x.iVType==3).ToList();
                // Voucher mappings are fetched only when at least one e-invoice mapping survived
                // the filter; otherwise lstVouchers stays empty and the loop below does nothing.
                if (objEInvoices.Count > 0)
                {
                    lstVouchers = objBLEInvoice.GetEInvoiceVouchers(iCompanyId, ref sError);
                }
                foreach (EInvoice objinvoice in objEInvoices)
                {
                    // An e-invoice mapping with no voucher mapping of the same iVoucherType is
                    // skipped silently, so no view is created for it.
                    if (lstVouchers.Where(x => x.iVoucherType == objinvoice.iVoucherType).Count() > 0)
                    {
                        // When several voucher mappings share the voucher type, only the first one
                        // in list order supplies the export flag, count and selection flag.
                        VoucherMapping objVoucheMap = lstVouchers.Where(x => x.iVoucherType == objinvoice.iVoucherType).ToList()[0];
                        // The empty string is passed through as the third argument; a null or
                        // empty result means the type has no section details and its view is not
                        // built.
                        List<EInvoiceMapping> objEInvoiceMapping = objBLEInvoice.GetEInvoiceSectionDetails(iCompanyId, objinvoice.iVoucherType, "", ref sError);
                        if (objEInvoiceMapping != null && objEInvoiceMapping.Count > 0)
                        {
                            // The object handed to CreateEInvoiceView combines fields from both
                            // sources: the voucher type comes from the e-invoice mapping, while
                            // the export flag, iVMCount and bBTypeselection come from the voucher
                            // mapping, plus the section details just fetched.
                            EInvoice objCreationEInv = new EInvoice();
                            objCreationEInv.iVoucherType = objinvoice.iVoucherType;
                            objCreationEInv.bExpImpType = objVoucheMap.IsExportType;
                            objCreationEInv.iVMCount = objVoucheMap.iVMCount;
                            objCreationEInv.bBTypeselection = objVoucheMap.bBTypeselection;
                            objCreationEInv.EInvoiceMapping = objEInvoiceMapping;
                            // Cleared before each create call, so whatever message remains after
                            // the loop came from the latest call, not from an earlier voucher
                            // type.
                            sError = string.Empty;
                            // The result of the create call is not checked, so a failure for one
                            // voucher type does not stop the remaining types from being processed.
                            objBLEInvoice.CreateEInvoiceView(iCompanyId, objCreationEInv, false, ref sError);
                        }
                    }
                }
                return true;
            }
            catch(Exception ex)
            {
                // The exception text is both appended to the log with a timestamp and copied to
                // sError so the caller can show it.
                Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] EInvoiceViewsAlter : " + ex.Message);
                sError = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Adds or adjusts GST menu rows in mCore_Menu and their captions in cCore_MenuLanguages,
        /// choosing the set by GSTDBCreation.bLyte_Version. After the branch, a common block turns
        /// menu 4607 into a group and adds the 4608, 4609 and 4620 entries beneath it. The result
        /// of each GetExecute call is stored in iResult but never examined, so one failing
        /// statement does not stop the next. The method always returns an empty string; only an
        /// exception reaches sError here directly, besides whatever GetExecute itself writes there.
        /// </summary>
        public string Altermenus(int iCompanyId)
        {
            try
            {
                string sQry = string.Empty;
                int iResult = 0;
                // The two branches differ: when the flag is false, 4604 to 4607, 4610 and 4611 are
                // created and 4611 is captioned 'GSTR4 Offline'. When it is true, 4613 and 4616
                // are added and 4611 is captioned 'GSTR4'.
                if (GSTDBCreation.bLyte_Version == false)
                {
                    // The inserts run inside EXEC of a string, so single quotes inside it are
                    // doubled. Both rows are written only when menu 4604 is absent, making a
                    // second run do nothing.
                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4604) 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4604, ''mnuGSTR1'', ''GSTR1'', 1, 4602, 27, 103, 1)
	                                              INSERT INTO cCore_MenuLanguages values (4604,0,''GSTR1'')'
                                EXEC(@SQLString)
                            END";
                    // Menu 4604 is inserted with bGroup 1 under 4602 before 4605 and 4606, which
                    // name 4604 as their iMenuGroupId, so this statement must stay ahead of them.
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4605) 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4605,''mnuGSTR1Online'',''Online Filing'',0,4604,27,104,0)
	                                              INSERT INTO cCore_MenuLanguages values (4605,0,''Online Filing'')'
                                EXEC(@SQLString)
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4606) 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4606,''mnuGSTR1Offline'',''Offline Filing'',1,4604,27,105,0)
	                                              INSERT INTO cCore_MenuLanguages values (4606,0,''Offline Filing'')'
                                EXEC(@SQLString)
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    // Menu 4607 starts here as a non-group entry named mnuGSTR2A; the common block
                    // after the branch may rename it to mnuGSTR2 and make it a group.
                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4607) 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4607,''mnuGSTR2A'',''GSTR2A'',2,4602,27,106,0)
	                                              INSERT INTO cCore_MenuLanguages values (4607,0,''GSTR2A'')'
                                EXEC(@SQLString)
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);


                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4610) 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4610,''mnuGSTR3B'',''GSTR3B'',5,4602,27,109,0)
	                                              INSERT INTO cCore_MenuLanguages values (4610,0,''GSTR3B'')'
                                EXEC(@SQLString)
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    // The rename to 'GSTR4 Offline' runs before the insert below, so an existing
                    // 4611 captioned 'GSTR4' is updated in place, and the insert then sees the row
                    // and is skipped.
                    sQry = @"IF EXISTS(select 1 from mCore_Menu where iMenuId = 4611 and sMenuText ='GSTR4') 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'Update mCore_Menu set sMenuText=''GSTR4 Offline'' where iMenuId = 4611
	                                              Update cCore_MenuLanguages set sCaption=''GSTR4 Offline'' where iMenuId = 4611'
                                EXEC(@SQLString)
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    // The insert happens only when no row with id 4611 exists at all, whatever its
                    // caption.
                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4611) 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4611,''mnuGSTR4Offline'',''GSTR4 Offline'',6,4602,27,110,0)
	                                              INSERT INTO cCore_MenuLanguages values (4611,0,''GSTR4 Offline'')'
                                EXEC(@SQLString)
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4612) 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4612,''mnuGSTR9'',''GSTR9'',7,4602,27,111,0)
	                                              INSERT INTO cCore_MenuLanguages values (4612,0,''GSTR9'')'
                                EXEC(@SQLString)
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    // Menu row and caption row for 4614 are checked separately, so a menu row that
                    // already exists without its caption still gets the caption from the next
                    // statement.
                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4614 and sMenuText='Bulk EWay Bill') 
                            BEGIN
                                INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4614,'mnuBulkEwaybill','Bulk EWay Bill',9,4602,27,113,0)
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    sQry = @"IF NOT EXISTS(select 1 from cCore_MenuLanguages where iMenuId = 4614 and sCaption='Bulk EWay Bill') 
                            BEGIN
                                INSERT INTO cCore_MenuLanguages values (4614,0,'Bulk EWay Bill')
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    // The guard matches both id and text, so a row with id 4615 but a different
                    // sMenuText does not satisfy it and the insert is attempted anyway.
                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4615 and sMenuText='Update Masters') 
                            BEGIN
                                INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4615,'mnuUpdateMasters','Update Masters',10,4602,27,114,0)
                                INSERT INTO cCore_MenuLanguages values (4615,0,'Update Masters')
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    // Inserted with iMenuIndex 12; the final statement of the method moves this
                    // entry to index 50.
                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4617 and sMenuText='About GST') 
                            BEGIN
                                INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4617,'mnuAboutGST','About GST',12,4602,27,116,0)
                                INSERT INTO cCore_MenuLanguages values (4617,0,'About GST')
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                }
                else
                {
                    // Reverses the non-Lyte rename: a 4611 captioned 'GSTR4 Offline' goes back to
                    // 'GSTR4' in both tables, so switching the flag between runs toggles this
                    // caption.
                    sQry = @"IF EXISTS(select 1 from mCore_Menu where iMenuId = 4611 and sMenuText='GSTR4 Offline') 
                            BEGIN
                                DECLARE @SQLString NVARCHAR(MAX)
                                Set @SQLString = 'Update mCore_Menu set sMenuText=''GSTR4'' where iMenuId=4611
	                                              Update cCore_MenuLanguages set sCaption=''GSTR4'' where iMenuId=4611'
                                EXEC(@SQLString)
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);


                    // Unlike the non-Lyte branch, here menu 4612 is checked by id and text and the
                    // caption row is inserted in the same block.
                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4612 and sMenuText='GSTR9') 
                            BEGIN
                                INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4612,'mnuGSTR9','GSTR9',7,4602,27,111,0)
                                INSERT INTO cCore_MenuLanguages values (4612,0,'GSTR9')
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4613 and sMenuText='GSTR9A') 
                            BEGIN
                                INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4613,'mnuGSTR9A','GSTR9A',8,4602,27,112,0)
                                INSERT INTO cCore_MenuLanguages values (4613,0,'GSTR9A')
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4614 and sMenuText='Bulk EWay Bill') 
                            BEGIN
                                INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4614,'mnuBulkEwaybill','Bulk EWay Bill',9,4602,27,113,0)
                                INSERT INTO cCore_MenuLanguages values (4614,0,'Bulk EWay Bill')
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4615 and sMenuText='Update Masters') 
                            BEGIN
                                INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4615,'mnuUpdateMasters','Update Masters',10,4602,27,114,0)
                                INSERT INTO cCore_MenuLanguages values (4615,0,'Update Masters')
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    // Menu 4616 is created only in this branch, with iMenuIndex 11 under 4602.
                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4616 and sMenuText='Data Import/Export') 
                            BEGIN
                                INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4616,'mnuDataImpExp','Data Import/Export',11,4602,27,115,0)
                                INSERT INTO cCore_MenuLanguages values (4616,0,'Data Import/Export')
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    sQry = @"IF NOT EXISTS(select 1 from mCore_Menu where iMenuId = 4617 and sMenuText='About GST') 
                            BEGIN
                                INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4617,'mnuAboutGST','About GST',12,4602,27,116,0)
                                INSERT INTO cCore_MenuLanguages values (4617,0,'About GST')
                            END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                }

                // Runs in both modes: if no menu is named mnuGSTR2 yet, row 4607 becomes the GSTR2
                // group. It must come before 4608, 4609 and 4620, which use 4607 as their group
                // id; it touches no row when 4607 does not exist.
                sQry = @"IF NOT EXISTS(select iMenuId from mCore_Menu where sMenuName= 'mnuGSTR2')
                        BEGIN
                            update mCore_Menu set sMenuName='mnuGSTR2',sMenuText='GSTR2',bGroup=1 where iMenuId=4607
                            update cCore_MenuLanguages set sCaption='GSTR2' where iMenuId=4607
                          END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Menu 4608 now carries mnuGSTR2A under the 4607 group, taking over the name that
                // 4607 had before the rename above.
                sQry = @"IF NOT EXISTS(select iMenuId from mCore_Menu where iMenuId = 4608 and sMenuName= 'mnuGSTR2A')
                        BEGIN
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup)  values (4608,'mnuGSTR2A','GSTR2A',3,4607,27,107,0)
                            INSERT INTO cCore_MenuLanguages values (4608,0,'GSTR2A')
                        END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Separate caption check for language 0, so a 4608 menu row that exists without
                // its caption is repaired even though the previous block was skipped.
                sQry = @"IF NOT EXISTS(select iMenuId from cCore_MenuLanguages where iMenuId = 4608 and sCaption = 'GSTR2A' and iLanguageId = 0)
                        BEGIN
                            INSERT INTO cCore_MenuLanguages values (4608,0,'GSTR2A')
                        END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                sQry = @"IF NOT EXISTS(select iMenuId from mCore_Menu where iMenuId = 4609 and sMenuName= 'mnuGSTR2B')
                        BEGIN
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup) values (4609,'mnuGSTR2B','GSTR2B',4,4607,27,108,0)
                            INSERT INTO cCore_MenuLanguages values (4609,0,'GSTR2B')
                        END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Same repair for the 4609 caption when the menu row already existed.
                sQry = @"IF NOT EXISTS(select iMenuId from cCore_MenuLanguages where iMenuId = 4609 and sCaption = 'GSTR2B' and iLanguageId = 0)
                        BEGIN
                               INSERT INTO cCore_MenuLanguages values (4609,0,'GSTR2B')
                        END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                sQry = @"IF NOT EXISTS(select iMenuId from mCore_Menu where iMenuId = 4620 and sMenuName= 'mnuGSTR2BUnreconciled')
                        BEGIN
                            INSERT INTO mCore_Menu (iMenuId,sMenuName,sMenuText,iMenuIndex,iMenuGroupId,iType,iTypeId,bGroup)  values (4620,'mnuGSTR2BUnreconciled','GSTR2B Unreconciled',5,4607,27,119,0)
                            INSERT INTO cCore_MenuLanguages values (4620,0,'GSTR2B Unreconciled')
                        END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Same repair for the 4620 caption.
                sQry = @"IF NOT EXISTS(select iMenuId from cCore_MenuLanguages where iMenuId = 4620 and sCaption = 'GSTR2B Unreconciled' and iLanguageId = 0)
                        BEGIN
                            INSERT INTO cCore_MenuLanguages values (4620,0,'GSTR2B Unreconciled')
                        END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                // Only in the Lyte mode are the three new entries added to mSec_ProfileDetails for
                // profile 1 with action 1, each inserted unless that exact profile, menu and
                // action triple is already present.
                if (GSTDBCreation.bLyte_Version == true)
                {
                    sQry = @"IF NOT EXISTS(select iMenuId from mSec_ProfileDetails where iMenuId = 4608 and iProfileId = 1 and iActionId = 1)
                        BEGIN
                            INSERT INTO mSec_ProfileDetails values (1,4608,1)
                        END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);

                    sQry = @"IF NOT EXISTS(select iMenuId from mSec_ProfileDetails where iMenuId = 4609 and iProfileId = 1 and iActionId = 1)
                        BEGIN
                            INSERT INTO mSec_ProfileDetails values (1,4609,1)
                        END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);


                    sQry = @"IF NOT EXISTS(select iMenuId from mSec_ProfileDetails where iMenuId = 4620 and iProfileId = 1 and iActionId = 1)
                        BEGIN
                            INSERT INTO mSec_ProfileDetails values (1,4620,1)
                        END";
                    iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
                }


                // Placed last so it also corrects the index 12 that the inserts above give menu
                // 4617; afterwards the entry sits at index 50 in both modes.
                sQry = @"IF EXISTS(select iMenuId from mcore_menu where iMenuId = 4617 and iMenuIndex != 50 )
                        BEGIN
                            UPDATE mcore_menu set iMenuIndex = 50 where iMenuId=4617
                        END";
                iResult = objBLReg.GetExecute(sQry, ref sError, iCompanyId);
            }
            catch(Exception ex)
            {
                // Errors are logged and kept in sError, but the caller still receives an empty
                // string, so sError must be checked to detect a failure.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] Altermenus : " + ex.Message);
                sError = ex.Message;
            }
            return "";
        }




        /// <summary>
        /// Prepares the GST tables for the company's current year and returns an empty string when
        /// nothing fails, or a message. If preferences exist for that year but its section table is
        /// empty, the three section tables are refilled from the previous year's copies. If no
        /// preference rows exist, year-wise tables, procedures and views are created through
        /// GSTYearendDBCreation and its last result is returned.
        /// </summary>
        public string GSTYearend_DBchecking(int iYearId,int iCompId)
        {
            try
            {
                // iYearId is used only as this gate; a value of zero or below returns an empty
                // string with no database work.
                if (iYearId > 0)
                {
                    string sQry = string.Empty;
                    // Both year ids come from FConvert, the previous one from the company id minus
                    // one. The database name passed to the creation helpers is looked up with that
                    // same decremented id.
                    int iCurrentYear = FConvert.GetYearId(iCompId);
                    int iLastyear = FConvert.GetYearId(iCompId - 1);
                    string sLastDbName = FConvert.CompanyCodeFromId(iCompId - 1);
                    // The year id is concatenated straight into the SQL; a null DataSet skips all
                    // work and the method returns an empty string.
                    DataSet dsGSTPrefernce = objBLReg.GetData("select * from cGST_Preferences where iYearId=" + iCurrentYear, ref sError, iCompId);
                    if (dsGSTPrefernce != null)
                    {
                        // Rows for the current year mean the GST setup already exists, so only an
                        // empty section table needs filling; no rows send control to the creation
                        // branch below.
                        if(dsGSTPrefernce.Tables[0].Rows.Count>0)
                        {
                            // The count query assumes cGST_Sections_ with the current year suffix
                            // already exists; if it does not, the exception is caught and its
                            // message returned.
                            DataSet dsGSTSection = objBLReg.GetData("select count(*) icount from cGST_Sections_" + iCurrentYear, ref sError, iCompId);
                            if (dsGSTSection != null)
                            {
                                if (dsGSTSection.Tables[0].Rows.Count > 0)
                                {
                                    // Copying happens only when the current year has zero
                                    // sections; a year with any sections is left untouched.
                                    if (Convert.ToInt32(dsGSTSection.Tables[0].Rows[0]["icount"]) <= 0)
                                    {
                                        sError = string.Empty;
                                        // The two detail tables are cleared before the sections
                                        // table, so rows still in them cannot mix with the copied
                                        // rows. The year id is cast to varchar(3), so the table
                                        // suffix assumes ids of at most three digits.
                                        sQry = @"DECLARE @SQLString NVARCHAR(MAX) Declare @iCurrentYear int set @iCurrentYear = " + iCurrentYear + " Set @SQLString = 'delete cGST_SectionAccountdetails_' + cast(@iCurrentYear as varchar(3)) EXEC(@SQLString)";
                                        int iResult = objBLReg.GetExecute(sQry, ref sError, iCompId);

                                        sError = string.Empty;
                                        sQry = @"DECLARE @SQLString NVARCHAR(MAX) Declare @iCurrentYear int set @iCurrentYear = " + iCurrentYear + " Set @SQLString = 'delete cGST_Sectiondetails_' + cast(@iCurrentYear as varchar(3)) EXEC(@SQLString)";
                                        iResult = objBLReg.GetExecute(sQry, ref sError, iCompId);

                                        sError = string.Empty;
                                        sQry = @"DECLARE @SQLString NVARCHAR(MAX) Declare @iCurrentYear int set @iCurrentYear = " + iCurrentYear + " Set @SQLString = 'delete cGST_Sections_' + cast(@iCurrentYear as varchar(3)) EXEC(@SQLString)";
                                        iResult = objBLReg.GetExecute(sQry, ref sError, iCompId);

                                        sError = string.Empty;
                                        // For example, with a current year id of 5 and a previous
                                        // one of 4, this runs INSERT INTO cGST_Sections_5 (...)
                                        // SELECT ... FROM cGST_Sections_4. The column lists name
                                        // the same columns on both sides, so ids are carried over
                                        // unchanged.
                                        sQry = @"DECLARE @SQLString NVARCHAR(MAX) Declare @iLastYear int Declare @iCurrentYear int set @iLastYear = " + iLastyear + " set @iCurrentYear = " + iCurrentYear + " Set @SQLString = 'INSERT INTO cGST_Sections_' + cast(@iCurrentYear as varchar(3)) + '(iSId, sRetrunName, sSectionName, iNatureOfDocument, iVoucherType, bBTypeselection, bCreateExtrafieldsIndiffTab, bEWaybill,bValidateGSTIN) SELECT iSId, sRetrunName, sSectionName, iNatureOfDocument, iVoucherType, bBTypeselection, bCreateExtrafieldsIndiffTab, bEWaybill,bValidateGSTIN FROM cGST_Sections_'+ cast(@iLastYear as varchar(3))+'' EXEC(@SQLString)";
                                        iResult = objBLReg.GetExecute(sQry, ref sError, iCompId);

                                        sError = string.Empty;
                                        // Section details are copied after the sections so that
                                        // their iSId values refer to rows already present in the
                                        // new year's sections table.
                                        sQry = @"DECLARE @SQLString NVARCHAR(MAX) Declare @iLastYear int Declare @iCurrentYear int set @iLastYear = " + iLastyear + " set @iCurrentYear= " + iCurrentYear + " Set @SQLString ='INSERT INTO cGST_Sectiondetails_'+ cast(@iCurrentYear as varchar(3)) + '(iSDId,iSId,sParameterName,sFocusFieldName,sColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,bCustField) SELECT iSDId,iSId,sParameterName,sFocusFieldName,sColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,bCustField FROM cGST_Sectiondetails_'+ cast(@iLastYear as varchar(3))+'' EXEC(@SQLString)";
                                        iResult = objBLReg.GetExecute(sQry, ref sError, iCompId);

                                        sError = string.Empty;
                                        // Account details are copied last, and they too carry the
                                        // previous year's iSId values.
                                        sQry = @"DECLARE @SQLString NVARCHAR(MAX) Declare @iLastYear int Declare @iCurrentYear int set @iLastYear= " + iLastyear + " set @iCurrentYear= " + iCurrentYear + " Set @SQLString ='INSERT INTO cGST_SectionAccountdetails_'+ cast(@iCurrentYear as varchar(3)) + '(iSAId,iSId,sParameterName,iDrAccount,iCrAccount) SELECT iSAId,iSId,sParameterName,iDrAccount,iCrAccount FROM cGST_SectionAccountdetails_'+ cast(@iLastYear as varchar(3))+'' EXEC(@SQLString)";
                                        iResult = objBLReg.GetExecute(sQry, ref sError, iCompId);
                                    }
                                }
                            }
                        }
                        else
                        {
                        // The three helpers run in order: tables, then procedures, then views.
                        // Each gets the previous year id, the previous company code, the
                        // decremented company id and the current year.
                        GSTYearendDBCreation objGSTYearend = new GSTYearendDBCreation();
                        string sResult = objGSTYearend.TablesCreationYearWise_Newcopmany(iLastyear, sLastDbName, iCompId-1, iCurrentYear);
                        sResult = objGSTYearend.ProcedureCreationYearWise_Newcompany(iLastyear, sLastDbName, iCompId - 1, iCurrentYear);
                        sResult = objGSTYearend.ViewsCreationYearWise_Newcompany(iLastyear, sLastDbName, iCompId - 1, iCurrentYear);

                            // Only the view-creation result is returned; the messages from the
                            // table and procedure steps are overwritten without being checked.
                            return sResult;
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                // On an exception the message is logged and also returned, so the caller sees it
                // in the return value rather than in sError.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] GSTYearend_DBchecking : " + ex.Message);
                return ex.Message;
            }
            // Reached when iYearId is not positive, the preference query returned null, or the
            // section copy path finished; all of these give an empty string.
            return "";
        }
    }
}
