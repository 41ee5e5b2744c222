/*
 * Adds and removes rows in the cCore_ExternalModule table, each of which ties a function (in a
 * script path or in an assembly and class) to an event (iOnEvent) for one link type id such as a
 * master type, a voucher type or a voucher field. Every method builds SQL text and runs it through
 * objBLReg.GetExecute (or GetData for lookups) against the database of the given company id. The
 * rows chosen depend on HttpRuntime.AppDomainAppId: when it is non-null the code runs inside an
 * ASP.NET application and works on script rows with iModuleType 3, otherwise on rows that name an
 * assembly and class. Inserts are wrapped in IF NOT EXISTS, so a repeated call adds no second copy
 * of the same row. Statement errors come back through ref strings, and the methods with a try
 * block log exceptions instead of throwing them.
 */
using System;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System.Windows.Controls;
using System.Windows;
using System.Web;
using System.Runtime.CompilerServices;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// A type of 0 registers GSTINValidate for the account master (link type 1) or, with
        /// bSubLegder, for link type 50. Any other type removes those same rows. With
        /// bShipMasterValidateGSTIN the same insert or delete is also run for iMasterTypeId. The
        /// returned value is whatever the final statement at the end of the method gives, so the
        /// result of the extra iMasterTypeId statement is overwritten.
        /// </summary>
        public int InsertAccountMasterTrigger(int iCompId, int type, bool bShipMasterValidateGSTIN, int iMasterTypeId, string swebURL, ref string sErr, bool bSubLegder = false)
        {
            string sExecErr = string.Empty;
            string sSQL = string.Empty;
            string exSQL = string.Empty;
            int _iResult = 0;
            // A non-null AppDomainAppId means the code is hosted in ASP.NET. That selects the
            // script-based rows (module type 3, a .js path); the else branch uses the
            // assembly-based rows (module type 1).
            if (System.Web.HttpRuntime.AppDomainAppId != null)
            {

                // Only 0 means insert; every other value, negative ones included, falls through to
                // the delete branch.
                if (type == 0)
                {
                    if (bSubLegder)
                    {
                        int iSubLedgerMasterTypeId = 50;
                        // The new row gets the next calling order for that link type:
                        // ISNULL(max+1, 1) over the existing rows. For example, calling orders 1,
                        // 2 and 4 give 5, and no rows at all give 1. The existence check matches
                        // on the script path, module type and link type, so a second call inserts
                        // nothing.
                        sSQL = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/GSTINValidate.js' and iModuleType=3 and iLinkTypeId=" + iSubLedgerMasterTypeId + ") BEGIN DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iSubLedgerMasterTypeId + " INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType,iAvailableIn, iExecuteOnServer,iExModType) VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/GSTINValidate.js', '', 'GSTINValidate', @iCallingOrder, " + iSubLedgerMasterTypeId + ",0,0,0,0) END";
                    }
                    else
                    {
                        sSQL = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/GSTINValidate.js' and iModuleType=3 and iLinkTypeId=1) BEGIN DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=1 INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType,iAvailableIn, iExecuteOnServer,iExModType) VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/GSTINValidate.js', '', 'GSTINValidate', @iCallingOrder, 1,0,0,0,0) END";
                    }
                    // This extra statement runs here, before the main sSQL, which is only executed
                    // after both branches have joined.
                    if (bShipMasterValidateGSTIN)
                    {
                        exSQL = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/GSTINValidate.js' and iModuleType=3 and iLinkTypeId=" + iMasterTypeId + ") BEGIN DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iMasterTypeId + " INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType,iAvailableIn, iExecuteOnServer,iExModType) VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/GSTINValidate.js', '', 'GSTINValidate', @iCallingOrder, " + iMasterTypeId + ",0,0,0,0) END";
                        // The shared sExecErr buffer receives any error text from this statement.
                        // It is then reused by the main statement.
                        _iResult = objBLReg.GetExecute(exSQL, ref sExecErr, iCompId);
                    }
                }
                else
                {
                    // The delete filters match on function name rather than script path, so they
                    // remove every GSTINValidate script row for the link type, whichever file it
                    // points to.
                    if (bSubLegder)
                    {
                        int iSubLedgerMasterTypeId = 50;
                        sSQL = "delete from cCore_ExternalModule where iLinkTypeId=" + iSubLedgerMasterTypeId + " and sFunctionName='GSTINValidate' and iModuleType=3";
                    }
                    else
                    {
                        sSQL = "delete from cCore_ExternalModule where iLinkTypeId=1 and sFunctionName='GSTINValidate' and iModuleType=3";
                    }
                    // The iMasterTypeId row is removed only when the flag is set, so the caller
                    // must pass the same flag it used for the insert to undo it fully.
                    if (bShipMasterValidateGSTIN)
                    {
                        exSQL = "delete from cCore_ExternalModule where iLinkTypeId=" + iMasterTypeId + " and sFunctionName='GSTINValidate' and iModuleType=3";
                        _iResult = objBLReg.GetExecute(exSQL, ref sExecErr, iCompId);
                    }
                }
            }
            else
            {
                // The desktop path has no sub-ledger case: bSubLegder is ignored here and only
                // link type 1, plus iMasterTypeId when flagged, are handled.
                if (type == 0)
                {
                    // This existence check looks only at function name, module type 1 and link
                    // type 1. Any existing GSTINValidate assembly row for link 1 therefore blocks
                    // the insert, whatever its module or class. The last value, 1, differs from
                    // the 0 used for iExModType in the web rows.
                    sSQL = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'GSTINValidate' and iModuleType=1 AND iLinkTypeId = 1) BEGIN DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=1 INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType,iAvailableIn, iExecuteOnServer,iExModType) VALUES(3, '', 1, 'DradeVel.UI.dll', 'ClsDradeVel', 'GSTINValidate', @iCallingOrder, 1,0,0,0,1) END";

                    if (bShipMasterValidateGSTIN)
                    {
                        exSQL = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'GSTINValidate' and iModuleType=1 AND iLinkTypeId = " + iMasterTypeId + ") BEGIN DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iMasterTypeId + " INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType,iAvailableIn, iExecuteOnServer,iExModType) VALUES(3, '', 1, 'DradeVel.UI.dll', 'ClsDradeVel', 'GSTINValidate', @iCallingOrder, " + iMasterTypeId + ",0,0,0,1) END";
                        _iResult = objBLReg.GetExecute(exSQL, ref sExecErr, iCompId);
                    }
                }
                else
                {
                    // The delete is limited to module type 1, so script rows for the same link
                    // type stay untouched.
                    sSQL = "delete from cCore_ExternalModule where iLinkTypeId=1 and sFunctionName='GSTINValidate' and iModuleType=1";

                    if (bShipMasterValidateGSTIN)
                    {
                        exSQL = "delete from cCore_ExternalModule where iLinkTypeId=" + iMasterTypeId + " and sFunctionName='GSTINValidate' and iModuleType=1";
                        _iResult = objBLReg.GetExecute(exSQL, ref sExecErr, iCompId);
                    }
                }
            }
            // The main statement always runs last, whichever branch built it. Its result is the
            // method's return value.
            _iResult = objBLReg.GetExecute(sSQL, ref sExecErr, iCompId);
            return _iResult;
        }
        /// <summary>
        /// Looks for EWBTransactionType.js TransType rows that appear more than once for the same
        /// event and link type. If any such group exists, every matching TransType row is deleted,
        /// not just the surplus copies.
        /// </summary>
        public void RemoveWebRepeatedTriggers(int iCompId)
        {
            try
            {
                string sSQL = string.Empty;
                string sErr = string.Empty;
                // GROUP BY iOnEvent, iLinkTypeId with HAVING COUNT > 1 returns one row per
                // repeated pair. For example, three rows for event 3 on link 10 give one result
                // row with TotalCount 3, while single rows give nothing.
                sSQL = "select distinct COUNT(iOnEvent) TotalCount,iLinkTypeId from cCore_ExternalModule where iModuleType = 3 and sModuleName like '%NorvaRa/Scripts/Triggers/EWBTransactionType.js%' and sFunctionName= 'TransType' GROUP BY iOnEvent,iLinkTypeId having (COUNT(iOnEvent) > 1)";
                DataSet ds = objBLReg.GetData(sSQL, ref sErr, iCompId);
                // A null DataSet or one without tables, such as when GetData fails, skips the
                // delete. The error text stays in sErr, which is local and never reported.
                if (ds!=null && ds.Tables.Count>0)
                {
                    if (ds.Tables[0].Rows.Count>0)
                    {
                        // The delete has no iOnEvent or iLinkTypeId filter, so it clears the
                        // TransType script rows for all link types at once.
                        sSQL = "DELETE FROM cCore_ExternalModule WHERE iModuleType = 3 AND sModuleName like '%NorvaRa/Scripts/Triggers/EWBTransactionType.js%' AND sFunctionName='TransType'";                  
                        objBLReg.GetExecute(sSQL,ref sErr, iCompId);
                    }
                }


            }
            catch (Exception ex)
            {
                // Exceptions are only logged with a timestamp. The caller gets no signal, since
                // the method returns nothing.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] RemoveWebRepeatedTriggers : " + ex.Message);
            }
        }
        /// <summary>
        /// Removes the trigger rows tied to one voucher type iVType, chosen by the business type
        /// text sBType, and then the place-of-supply rows found through the voucher's PlaceofSupply
        /// field. Each statement's error text lands in exSQL. After a statement the code treats any
        /// result other than 1 as a failure and copies exSQL into sErr, so sErr holds the last
        /// failure.
        /// </summary>
        public int DeleteExternalModule(int iCompId, int iVType, string sBType, ref string sErr)
        {
            int _iResult = 0;
            // The incoming sErr is set aside and sErr is cleared, so on return it carries only
            // messages from this call.
            string sOriginalErrs = sErr;
            sErr = "";
            string sSQL = string.Empty;
            string aSQL = string.Empty;
            string exSQL = string.Empty;
            try
            {
                // The sBType comparisons are exact and case-sensitive. Text that matches none of
                // the listed names goes to the final else block, which handles voucher types by
                // number.
                if (sBType == "Advance Tax")
                {
                    if (System.Web.HttpRuntime.AppDomainAppId != null)//web
                    {
                        
                    }
                    else
                    {
                        // This removes only rows whose module is the assembly and ClsDradeVel
                        // class. Rows with the same function name but another module pass the IF
                        // EXISTS test, yet are left in place.
                        sSQL = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostAdvanceTax' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='PostAdvanceTax' END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                        if (_iResult != 1)
                        {
                            sErr = exSQL;
                        }
                    }


                }
                else if (sBType == "Advance (Reverse Charge Supplies)")
                {
                    if (System.Web.HttpRuntime.AppDomainAppId != null)//web
                    {

                    }
                    else
                    {
                        sSQL = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostPaymentsTax' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='PostPaymentsTax' END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                        if (_iResult != 1)
                        {
                            sErr = exSQL;
                        }
                    }


                }
                else if (sBType == "CN-Purchase" || sBType == "CN-Sales")
                {
                    if (System.Web.HttpRuntime.AppDomainAppId != null)//web
                    {

                    }
                    else
                    {
                        // Credit notes of both purchase and sales share one cleanup: PostCNotesTax
                        // and ValidateReturnsData on the voucher type. Then PostReturnsValues is
                        // removed from the voucher's inum field.
                        sSQL = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostCNotesTax' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='PostCNotesTax' END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                        if (_iResult != 1)
                        {
                            sErr = exSQL;
                        }


                        // The result of the PostCNotesTax delete is overwritten here, but any
                        // failure it had was already copied to sErr above.
                        string sSQL1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ValidateReturnsData' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='ValidateReturnsData' END";
                        _iResult = objBLReg.GetExecute(sSQL1, ref exSQL, iCompId);
                        if (_iResult != 1)
                        {
                            sErr = exSQL;
                        }


                        int iCrBilField = 0;
                        // GetVoucherFieldID is asked for the inum field of this voucher type and
                        // also fills iCrBilField. This branch only uses the returned field id.
                        int SourcefieldId1 = GetVoucherFieldID(iCompId, iVType, "inum", ref iCrBilField, ref sErr);
                        // A zero field id is treated as not found, and the PostReturnsValues
                        // delete is skipped.
                        if (SourcefieldId1 != 0)
                        {
                            // The link type here is the field id, not the voucher type.
                            // PostReturnsValues rows are therefore attached to a voucher field.
                            sSQL1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostReturnsValues' and iLinkTypeId=" + SourcefieldId1.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + SourcefieldId1.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='PostReturnsValues' END";
                            _iResult = objBLReg.GetExecute(sSQL1, ref exSQL, iCompId);
                            if (_iResult != 1)
                            {
                                sErr = exSQL;
                            }
                        }
                    }

                }
                else if (sBType == "DN-Purchase" || sBType == "DN-Sales")
                {
                    if (System.Web.HttpRuntime.AppDomainAppId != null)//web
                    {

                    }
                    else
                    {
                        // Debit notes follow the same three steps as credit notes, with
                        // PostDNotesTax in place of PostCNotesTax.
                        sSQL = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostDNotesTax' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='PostDNotesTax' END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                        if (_iResult != 1)
                        {
                            sErr = exSQL;
                        }
                        string sSQL1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ValidateReturnsData' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='ValidateReturnsData' END";
                        _iResult = objBLReg.GetExecute(sSQL1, ref exSQL, iCompId);
                        if (_iResult != 1)
                        {
                            sErr = exSQL;
                        }

                        int iCrBilField = 0;
                        int SourcefieldId1 = GetVoucherFieldID(iCompId, iVType, "inum", ref iCrBilField, ref sErr);
                        if (SourcefieldId1 != 0)
                        {
                            sSQL1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostReturnsValues' and iLinkTypeId=" + SourcefieldId1.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + SourcefieldId1.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='PostReturnsValues' END";
                            _iResult = objBLReg.GetExecute(sSQL1, ref exSQL, iCompId);
                            if (_iResult != 1)
                            {
                                sErr = exSQL;
                            }
                        }
                    }

                }
                else
                {
                    // The voucher table name is built from the current year id. The mask keeps
                    // only the high byte of the type. For example, 773 (0x0305) masked gives
                    // 0x0300 = 768 and matches, while 0x0405 gives 1024 and is left out. So the
                    // deletes below run only when iVType is in one of the two masked groups.
                    string sCQuery = "Select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID + " where iVoucherType&0xff00 IN (768,6400) and iVoucherType=" + iVType;
                    DataSet dsType = objBLReg.GetData(sCQuery, ref exSQL, iCompId);
                    // Tables[0] is read without checking the table count, so a DataSet with no
                    // tables would throw and land in the catch block.
                    if (dsType != null)
                    {
                        if (dsType.Tables[0].Rows.Count > 0)
                        {
                            // Only the second of these two deletes, UpdateDataNAAccounts, is
                            // checked for failure. A failing GSTR2DataNA delete leaves no mark in
                            // sErr.
                            sSQL = "IF  EXISTS(select * from cCore_ExternalModule where sFunctionName = 'GSTR2DataNA' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='GSTR2DataNA' END";
                            _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);

                            sSQL = "IF  EXISTS(select * from cCore_ExternalModule where sFunctionName = 'UpdateDataNAAccounts' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='UpdateDataNAAccounts' END";
                            _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                            if (_iResult != 1)
                            {
                                sErr = exSQL;
                            }
                        }
                    }
                    else
                    {
                        // A null DataSet means the lookup failed. Its error text in exSQL is
                        // logged but not copied to sErr.
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] InsertTrigger : " + exSQL.ToString());
                    }
                }

                int iVchTypeId = 0;

                // This place-of-supply cleanup runs after every sBType branch. GetVoucherFieldID
                // returns the PlaceofSupply field id and sets iVchTypeId, which the desktop branch
                // below uses as a separate link type.
                int iFieldId = GetVoucherFieldID(iCompId, iVType, "PlaceofSupply", ref iVchTypeId, ref sErr);
                if (iFieldId != 0)
                {
                    // Web rows are keyed by the field id for both the POS.js and IGST.js scripts.
                    if (System.Web.HttpRuntime.AppDomainAppId != null)//web
                    {
                        // The existence check and the delete both look at rows linked to
                        // iFieldId.
                        sSQL = "IF  EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ISIGSTPosting' and iModuleType=3 and iLinkTypeId=" + iFieldId.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iFieldId.ToString() + " AND sModuleName='NorvaRa/Scripts/Triggers/POS.js'  AND  sFunctionName='ISIGSTPosting' AND iModuleType=3 END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                        // The existence check and the delete both use function name
                        // IGSTDataPost.
                        sSQL = "IF  EXISTS(select * from cCore_ExternalModule where sFunctionName = 'IGSTDataPost' and iLinkTypeId=" + iFieldId.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iFieldId.ToString() + " AND sModuleName='NorvaRa/Scripts/Triggers/IGST.js' AND  sFunctionName='IGSTDataPost' AND iModuleType=3 END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                    }
                    else
                    {
                        // On the desktop the two rows use different link types: ISIGSTPOS is keyed
                        // by iVchTypeId from the field lookup, and ISIGST by the field id itself.
                        sSQL = "IF  EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ISIGSTPOS' and iLinkTypeId=" + iVchTypeId.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVchTypeId.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='ISIGSTPOS' END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                        sSQL = "IF  EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ISIGST' and iLinkTypeId=" + iFieldId.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iFieldId.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='ISIGST' END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                    }

                    // This check covers only the last statement of whichever branch ran. The
                    // earlier statement's failure text can still be in exSQL, but it is not looked
                    // at by itself.
                    if (_iResult != 1)
                    {
                        sErr = exSQL;
                    }

                    if (System.Web.HttpRuntime.AppDomainAppId != null)//web
                    {
                      
                    }
                    else
                    {
                        // IsFileVoucher is keyed by the voucher type, not the field. It is still
                        // only removed when a PlaceofSupply field was found.
                        string sSQL1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'IsFileVoucher' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='IsFileVoucher' END";
                        _iResult = objBLReg.GetExecute(sSQL1, ref exSQL, iCompId);
                        if (_iResult != 1)
                        {
                            sErr = exSQL;
                        }
                    }
                }

                // This runs after the place-of-supply cleanup, so the E-invoice rows go last.
                if (sBType == "EInvoice")
                {
                    if (System.Web.HttpRuntime.AppDomainAppId != null)//web
                    {
                        // The web existence checks use a LIKE pattern on the file name, and none
                        // of these statements filter by iLinkTypeId. They remove the E-invoice
                        // script rows for every voucher type, not only iVType. Their failures are
                        // not copied to sErr.
                        sSQL = "IF EXISTS(select 1 from cCore_ExternalModule where sModuleName like '%EInvoiceValidateW.js%' AND sFunctionName = 'Validate' and iModuleType = 3)BEGIN DELETE FROM cCore_ExternalModule WHERE sModuleName='NorvaRa/Scripts/Triggers/EInvoiceValidateW.js' AND sFunctionName='Validate' AND iModuleType = 3 END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);

                        // Unlike the other two, this delete also uses LIKE, so rows whose path
                        // merely contains the trigger path are removed as well.
                        sSQL = "IF EXISTS(select 1 from cCore_ExternalModule where sModuleName like '%GenerateEInvoiceW.js%' AND sFunctionName = 'Generate' and iModuleType = 3)BEGIN DELETE FROM cCore_ExternalModule WHERE sModuleName like '%NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js%' AND sFunctionName='Generate' AND iModuleType = 3 END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);


                        sSQL = "IF EXISTS(select 1 from cCore_ExternalModule where sModuleName like '%EInvoiceDeleteW.js%' AND sFunctionName = 'Delete' and iModuleType = 3)BEGIN DELETE FROM cCore_ExternalModule WHERE sModuleName='NorvaRa/Scripts/Triggers/EInvoiceDeleteW.js' AND sFunctionName='Delete' AND iModuleType = 3 END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                    }
                    else
                    {
                        // The desktop E-invoice rows are limited to iVType and the assembly and
                        // class, and each delete is checked separately.
                        sSQL = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'EInvoiceValidate' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='EInvoiceValidate' END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                        if (_iResult != 1)
                        {
                            sErr = exSQL;
                        }
                        
                        sSQL = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'GenerateEInvoice' and iLinkTypeId=" + iVType.ToString() + ") BEGIN DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType.ToString() + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='GenerateEInvoice' END";
                        _iResult = objBLReg.GetExecute(sSQL, ref exSQL, iCompId);
                        if (_iResult != 1)
                        {
                            sErr = exSQL;
                        }
                    }

                }
            }

            catch (Exception ex)
            {
                // The log entry carries the exception message, and sErr is replaced by it. The
                // returned value is whatever the last finished statement gave, or 0 if none ran.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] InsertTrigger : " + ex.Message);
                sErr = ex.Message;
                return _iResult;
            }
            return _iResult;
        }

        /// <summary>
        /// Removes the E-invoice generate and delete triggers for one voucher type. The rows are
        /// matched by script path on the web and by function name on the desktop. The return value
        /// comes from the second delete.
        /// </summary>
        public int DeleteEInvoiceTriggers(int iCompId, int iVType, ref string sErr)
        {
            int _iResult = 0;            
            string sSQL = string.Empty;
            string exSQL = string.Empty;
            try
            {              
                // On the web both deletes are limited to script rows (module type 3) for iVType,
                // and the paths are matched with LIKE.
                if (System.Web.HttpRuntime.AppDomainAppId != null)
                {
                    _iResult = objBLReg.GetExecute("delete cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js%' and iModuleType=3 and iLinkTypeId=" + iVType.ToString(), ref exSQL, iCompId);
                    _iResult = objBLReg.GetExecute("delete cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/EInvoiceDeleteW.js%' and iModuleType=3 and iLinkTypeId=" + iVType.ToString(), ref exSQL, iCompId);
                }
                else
                {                  
                    // The desktop deletes match function name and link type only, so rows with
                    // these names are removed whatever their module, class or module type.
                    _iResult = objBLReg.GetExecute("delete cCore_ExternalModule where sFunctionName = 'GenerateEInvoice' and iLinkTypeId=" + iVType.ToString(), ref exSQL, iCompId);
                    _iResult = objBLReg.GetExecute("delete cCore_ExternalModule where sFunctionName = 'EInvoiceDelete' and iLinkTypeId=" + iVType.ToString(), ref exSQL, iCompId);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] InsertTrigger : " + ex.Message);
                sErr = ex.Message;
                return _iResult;
            }
            // Error text from the statements stays in exSQL and is not passed back. sErr is only
            // written when an exception is caught.
            return _iResult;
        }
    }
}
