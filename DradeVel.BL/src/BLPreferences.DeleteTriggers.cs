/*
 * Removes trigger registrations from the cCore_ExternalModule table for one voucher type, undoing
 * the hooks that attach GST-related handlers to that voucher type or to fields on it.
 * DeleteVMTriggers builds each removal as a guarded IF EXISTS ... DELETE batch and runs it through
 * objBLReg.GetExecute against the company database. It gathers failure text into the ref sErr
 * string and carries on instead of stopping at the first failed step. The flags and sBType decide
 * which rows go. The e-invoice path returns early; otherwise the business-type chain, the
 * place-of-supply block and the voucher-validation block run in that order. Each group has a web
 * form and a desktop form, picked by whether the process is hosted in ASP.NET. Field-level hooks
 * are located through GetVoucherFieldID, whose result is the id stored in iLinkTypeId.
 */
using System;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using System.Data;
using System.Linq;
using System.Web;
using System.ComponentModel.Design;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Returns 1 once a removal pass finishes, whether through the e-invoice early return or
        /// the full business-type pass. Returns 0 when bLyte_Version is true or an exception is
        /// thrown. Failed SQL steps do not change the return value; they only add text to sErr, so
        /// callers must inspect sErr as well as the result. iNOD equal to 2 skips the refund and
        /// voucher-validation removals. sBType is matched against exact, case-sensitive strings.
        /// </summary>
        public int DeleteVMTriggers(int iCompId, int iVType, string sBType, int iNOD, ref string sErr, string swebURL = "", bool bEWayBill = false, bool bEInvoice = false)
        {
            // Rebuilt before each GetExecute call, so after a failure it holds only the batch that
            // was built last.
            string sql1 = string.Empty;
            // Filled by GetExecute and GetData and reused for every step. It is copied or appended
            // into sErr only when a step's status is not 1.
            string sErrMsg = string.Empty;
            // iValue stays 0 until the end of the full pass, so any exception thrown inside the
            // try leads to a 0 result. iChk holds GetExecute's status, and only 1 is treated as
            // success.
            int iValue = 0, iChk = 0;
            try
            {
                // When bLyte_Version is true, every block below is skipped: no rows are deleted,
                // sErr is left as passed in, and the method returns 0.
                if (GSTDBCreation.bLyte_Version == false)
                {
                    // The e-way bill removal does not return on its own. With bEWayBill true and
                    // bEInvoice false, the business-type, place-of-supply and validation sections
                    // below still run in the same call.
                    if (bEWayBill == true)
                    {
                        // A non-null AppDomainAppId means the code is hosted in ASP.NET, so the
                        // web hooks (iModuleType=3, script or route paths) are removed. Otherwise
                        // the desktop hooks in DradeVel.UI.dll (iModuleType=0) are removed.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            // The IF EXISTS guard means a missing row is not an error; the DELETE
                            // runs only when a matching row is present. iVType is an int written
                            // straight into the SQL text. For example, iVType 2561 yields
                            // "...iLinkTypeId=2561...".
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/GSTTriggers/CheckEWayBillEntry' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                    "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/GSTTriggers/CheckEWayBillEntry' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            // The first two e-way bill failures assign sErr = sErrMsg and so
                            // replace any earlier text. The later steps append their message after
                            // a newline.
                            if (iChk != 1)
                                sErr = sErrMsg;
                            // LIKE with % on both sides matches any stored module path that
                            // contains this script path, such as one with a prefix or a trailing
                            // query string. The DELETE additionally requires
                            // sFunctionName='EWBValidate', so other functions from the same script
                            // stay.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/EWayBill.js%' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                    "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName like '%NorvaRa/Scripts/Triggers/EWayBill.js%' AND sFunctionName='EWBValidate' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErrMsg;
                            // Exact name match: this row is removed only when sModuleName equals
                            // the route text character for character.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/GSTTriggers/EwayBill' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                    "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/GSTTriggers/EwayBill' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // Exact path match, and the DELETE also requires
                            // sFunctionName='Delete', so other functions registered from this
                            // script are kept.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/EWayBillDeleteW.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                    "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/Scripts/Triggers/EWayBillDeleteW.js' AND sFunctionName='Delete' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // iTypeId receives GetVoucherFieldID's second output. sErr is passed
                            // by ref here, so the lookup can write into the same error string the
                            // removal steps use.
                            int iTypeId = 0;
                            // The transaction-type hook is registered on a field of the voucher,
                            // not on the voucher type itself. The field id returned here becomes
                            // the iLinkTypeId to delete.
                            int iFValue = GetVoucherFieldID(iCompId, iVType, "TransactionType", ref iTypeId, ref sErr);
                            // A result of 0 means the voucher type has no TransactionType field,
                            // so there is no field hook to remove.
                            if (iFValue != 0)
                            {
                                // The EXISTS test looks for the EWBTransactionType.js path, but
                                // the DELETE matches only link id, module type 3 and
                                // sFunctionName='TransType'. Once the script row exists, every web
                                // row with that function name on this field is removed, whatever
                                // its module path.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/EWBTransactionType.js%' and iModuleType=3 and iLinkTypeId=" + iFValue + ") BEGIN " +
                                    "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iFValue + " AND iModuleType=3 AND sFunctionName='TransType' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                            }
                        }
                        else
                        {
                            // Desktop rows are identified by assembly DradeVel.UI.dll, class
                            // ClsDradeVel and function name. The EXISTS test checks only function
                            // name, module type 0 and link id, while the DELETE checks all of
                            // them.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'IsValidEWayBillEntry' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND sFunctionName='IsValidEWayBillEntry' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // Same guarded pattern for the desktop data-generation hook on this
                            // voucher type.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'GenerateEWayBillData' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND sFunctionName='GenerateEWayBillData' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // Desktop delete hook. From here on, failures are appended to sErr,
                            // never replacing it.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'EWayBillDelete' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='EWayBillDelete' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // The field lookup runs again here because this is the desktop side of
                            // the host check. Only one of the two branches executes per call.
                            int iTypeId = 0;
                            int iFValue = GetVoucherFieldID(iCompId, iVType, "TransactionType", ref iTypeId, ref sErr);
                            // With no TransactionType field (0), the desktop field hook is
                            // skipped.
                            if (iFValue != 0)
                            {
                                // Unlike the web variant, this DELETE repeats the assembly, class
                                // and function filters, so only the ClsDradeVel registration on
                                // the field is removed.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'IsValidEWBTransTypeEntry' and iModuleType=0 and iLinkTypeId=" + iFValue + ") BEGIN " +
                                "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iFValue + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='IsValidEWBTransTypeEntry' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                            }
                        }
                    }
                    // Evaluated after the e-way bill block, so with both flags true both sets of
                    // hooks are removed before the early return below.
                    if (bEInvoice == true)
                    {
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            // The wildcard LIKE plus sFunctionName='Generate' removes the generate
                            // handler wherever the stored path contains this script name.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js%' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                   "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName like '%NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js%' AND sFunctionName='Generate' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // This and the next web step assign sErr = sErrMsg on failure,
                            // discarding any messages collected earlier in the call.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/GSTTriggers/EWBEInvPopup' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                  "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/GSTTriggers/EWBEInvPopup' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErrMsg;
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/GSTTriggers/AuthEWBEInvPopup' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                 "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/GSTTriggers/AuthEWBEInvPopup' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErrMsg;
                            // Exact path match plus function name 'Delete'.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/EInvoiceDeleteW.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                  "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/Scripts/Triggers/EInvoiceDeleteW.js' AND sFunctionName='Delete' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // Removes the web JSON-import route registered on this voucher type.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/GSTTriggers/EInvoiceJsonImportW' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                  "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/GSTTriggers/EInvoiceJsonImportW' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // The same TransactionType field hook is also removed by the e-way
                            // bill web path. When both flags are set, the second guarded batch
                            // finds nothing and deletes nothing.
                            int iTypeId = 0;
                            int iFValue = GetVoucherFieldID(iCompId, iVType, "TransactionType", ref iTypeId, ref sErr);
                            if (iFValue != 0)
                            {
                                // As in the e-way bill branch, the DELETE ignores module path and
                                // removes every web 'TransType' row on the field once the script
                                // row exists.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/EWBTransactionType.js%' and iModuleType=3 and iLinkTypeId=" + iFValue + ") BEGIN " +
                                    "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iFValue + " AND iModuleType=3 AND sFunctionName='TransType' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                            }
                        }
                        else
                        {
                            // Desktop e-invoice generation hook, matched by assembly, class,
                            // module type 0 and function name.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'GenerateEInvoice' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='GenerateEInvoice' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // Desktop popup hook; its failure is appended to sErr.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'EWBEInvPopup' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='EWBEInvPopup' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'EInvoiceDelete' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='EInvoiceDelete' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // Desktop JSON-import hook.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'EInvoiceJsonImport' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='EInvoiceJsonImport' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // Desktop counterpart of the field-hook removal, keyed to the
                            // TransactionType field id.
                            int iTypeId = 0;
                            int iFValue = GetVoucherFieldID(iCompId, iVType, "TransactionType", ref iTypeId, ref sErr);
                            if (iFValue != 0)
                            {
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'IsValidEWBTransTypeEntry' and iModuleType=0 and iLinkTypeId=" + iFValue + ") BEGIN " +
                                "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iFValue + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='IsValidEWBTransTypeEntry' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                            }
                        }
                        // Returns 1 even when steps failed, so sErr is the only sign of trouble.
                        // The post-tax, place-of-supply and voucher-validation removals never run
                        // on this path.
                        return 1;
                    }
                    // Starts the business-type section with an empty message buffer, so a failure
                    // report here is not prefixed by text from the e-way bill steps.
                    sErrMsg = string.Empty;
                    #region Post Tax

                    // Only one arm of this chain runs. A value matching none of the names, with
                    // iNOD equal to 2, removes nothing in this region.
                    if (sBType == "Advance Tax")
                    {
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            // The web variant keeps the guard and the DELETE on the same module
                            // path, and also requires function name 'AdvanceRctTax'.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/RctTax.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                           "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/Scripts/Triggers/RctTax.js' AND iModuleType=3 AND sFunctionName='AdvanceRctTax' END";
                        }
                        else
                        {
                            // The desktop variant does not filter on iModuleType. Any row with
                            // this assembly, class and function name on the voucher type is
                            // removed.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostAdvanceTax' and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='PostAdvanceTax' END";
                        }
                        // A single execute serves both host variants, since sql1 was set in
                        // whichever branch ran.
                        iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                        if (iChk != 1)
                            sErr = sErr + Environment.NewLine + sErrMsg;
                    }
                    else if (sBType == "Advance (Reverse Charge Supplies)")
                    {
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            // Same shape as the advance-tax web removal, for the payments script
                            // and its 'AdvancePmtTax' function.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/PmtTax.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                           "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/Scripts/Triggers/PmtTax.js' AND iModuleType=3 AND sFunctionName='AdvancePmtTax' END";
                        }
                        else
                        {
                            // Desktop payments-tax hook, again without an iModuleType filter.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostPaymentsTax' and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='PostPaymentsTax' END";
                        }
                        iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                        if (iChk != 1)
                            sErr = sErr + Environment.NewLine + sErrMsg;
                    }
                    else if (sBType == "Reverse Charge (UR Dealer)")
                    {
                        // This value also appears in the place-of-supply condition further down,
                        // so reverse-charge vouchers lose both these hooks and the place-of-supply
                        // hooks.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            // Removes the web route for the reverse-charge limit handler.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/GSTTriggers/ReverseChargeExceed' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/GSTTriggers/ReverseChargeExceed' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // Removes the posting function registered from RCMExceed.js.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/RCMExceed.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                           "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/Scripts/Triggers/RCMExceed.js' AND iModuleType=3 AND  sFunctionName='RCMExceedPost' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            // The delete script is removed by path alone, so every function
                            // registered from it on this voucher type goes.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/ReverseChargeDelete.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/Scripts/Triggers/ReverseChargeDelete.js' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                        }
                        else
                        {
                            // Desktop pair of reverse-charge hooks, each matched by assembly,
                            // class and function name without an iModuleType filter.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ReverseChargeExceed' and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='ReverseChargeExceed' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ReverseChargeDelete' and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='ReverseChargeDelete' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                        }
                    }
                    else if (sBType == "CN-Purchase" || sBType == "CN-Sales" || sBType == "DN-Purchase" || sBType == "DN-Sales")
                    {
                        // Holds a lookup that decides whether the tax-posting hook is removed; the
                        // returns-validation hook is removed regardless.
                        string sqlS = string.Empty;

                        // The mask keeps the high byte of the voucher type. For example, 1793 &
                        // 0xff00 = 1792, which is in the list, and the row must also equal iVType
                        // exactly. For debit notes, 6401 & 0xff00 = 6400.
                        if (sBType == "CN-Purchase" || sBType == "CN-Sales")
                            sqlS = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID + " where iVoucherType&0xff00 in (1792,2048) and " +
                                     " iVoucherType=" + iVType;
                        else
                            sqlS = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID + " where iVoucherType&0xff00=6400 and " +
                                     " iVoucherType=" + iVType;

                        // The result is read through Tables[0] in both host branches below.
                        DataSet dsS = objBLReg.GetData(sqlS, ref sErrMsg, iCompId);
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            // This parses as (Rows.Count > 0) == false, so the tax-posting hooks
                            // are removed only when the lookup returns no rows. When rows exist
                            // they are kept.
                            if (dsS.Tables[0].Rows.Count > 0 == false)
                            {
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/GSTTriggers/PostNotesTax' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/GSTTriggers/PostNotesTax' AND iModuleType=3 END";
                                // This step's status is overwritten by the next call before any
                                // check, so only the CNDNTax.js step can add a message to sErr.
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/CNDNTax.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/Scripts/Triggers/CNDNTax.js' AND iModuleType=3 AND sFunctionName='PostCNDNTax' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                            }
                            // Runs whatever the row count was, removing the web returns-validation
                            // script for every credit or debit note type.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/ValidateReturnsData.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                        "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/Scripts/Triggers/ValidateReturnsData.js' AND iModuleType=3 END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                        }
                        else
                        {
                            // Same no-rows rule as the web branch above.
                            if (dsS.Tables[0].Rows.Count > 0 == false)
                            {
                                // The debit-note DELETE requires iModuleType=0, while the
                                // credit-note DELETE below has no module-type filter.
                                if (sBType == "DN-Purchase" || sBType == "DN-Sales")
                                {
                                    sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostDNotesTax' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                                    "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  iModuleType=0 AND sFunctionName='PostDNotesTax' END";
                                }
                                else
                                {
                                    sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostCNotesTax' and iLinkTypeId=" + iVType + ") BEGIN " +
                                   "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='PostCNotesTax' END";
                                }
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                            }
                            // Desktop returns-validation removal, run regardless of the row count
                            // and without an iModuleType filter.
                            sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ValidateReturnsData' and iLinkTypeId=" + iVType + ") BEGIN " +
                           "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND  sFunctionName='ValidateReturnsData' END";
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;

                        }
                        // Receives GetVoucherFieldID's second output. The lookup shares sErr by
                        // ref.
                        int iIValue = 0;
                        // The returns-posting hook is attached to the voucher's "inum" field, so
                        // its field id is the link id to delete.
                        int iValue1 = GetVoucherFieldID(iCompId, iVType, "inum", ref iIValue, ref sErr);
                        // If the voucher has no "inum" field (0), nothing further is removed for
                        // credit and debit notes.
                        if (iValue1 != 0)
                        {
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                // Web variant: path and function name 'PostReturnsValues' both
                                // must match.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/PostReturns.js' and iModuleType=3 and iLinkTypeId=" + iValue1 + ") BEGIN " +
                                "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iValue1 + " AND sModuleName='NorvaRa/Scripts/Triggers/PostReturns.js' AND iModuleType=3 AND sFunctionName='PostReturnsValues' END";
                            }
                            else
                            {
                                // Desktop variant for the same field hook.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostReturnsValues' and iModuleType=0 and iLinkTypeId=" + iValue1 + ") BEGIN " +
                               "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iValue1 + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='PostReturnsValues' END";
                            }
                            iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                            if (iChk != 1)
                                sErr = sErr + Environment.NewLine + sErrMsg;
                        }
                    }
                    else if (iNOD != 2)
                    {
                        if (sBType == "Refund Voucher")
                        {
                            // Refund types are recognised by the high byte: for example, 4865 &
                            // 0xff00 = 4864, and the type must also equal iVType.
                            string sql = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID + " where " +
                                       " iVoucherType&0xff00 = 4864 and iVoucherType=" + iVType + " ";
                            DataSet ds = objBLReg.GetData(sql, ref sErrMsg, iCompId);
                            // A null DataSet skips the removal silently, adding no text to sErr.
                            if (ds != null)
                            {
                                // Opposite of the credit and debit note rule: here the hook is
                                // removed only when the lookup returns rows.
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    if (HttpRuntime.AppDomainAppId != null)
                                    {
                                        // As with the transaction-type field, the guard checks the
                                        // script path but the DELETE matches only module type and
                                        // function name 'PostRefundTaxes'.
                                        sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/PostRefundTax.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND iModuleType=3 AND sFunctionName='PostRefundTaxes' END";
                                    }
                                    else
                                    {
                                        // Desktop refund-tax hook.
                                        sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostRefundPaymentsTax' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                               "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='PostRefundPaymentsTax' END";
                                    }
                                    iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                    if (iChk != 1)
                                        sErr = sErr + Environment.NewLine + sErrMsg;
                                }
                            }
                        }
                    }
                    #endregion
                    // A separate if, not part of the chain above, so it runs after whichever
                    // post-tax arm matched. Reverse-charge vouchers are processed by both.
                    if (sBType == "B2B" ||  sBType == "B2C" ||  sBType == "EXP" ||  sBType == "IMP" || sBType == "Reverse Charge (UR Dealer)")
                    {
                        int iPValue = 0;
                        // The place-of-supply hooks are attached to the PlaceofSupply field, so
                        // the field id is the link id.
                        int iPosValue = GetVoucherFieldID(iCompId, iVType, "PlaceofSupply", ref iPValue, ref sErr);
                        // A result of 0 means the voucher has no PlaceofSupply field, so neither
                        // hook is touched.
                        if (iPosValue != 0)
                        {
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                // First of two web functions on the field; each is removed by its
                                // own guarded batch, so one can fail while the other succeeds.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/POS.js' and iModuleType=3 and iLinkTypeId=" + iPosValue + ") BEGIN " +
                                "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iPosValue + " AND sModuleName='NorvaRa/Scripts/Triggers/POS.js' AND iModuleType=3 AND sFunctionName='ISIGSTPosting' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                                // Second web hook on the same field, matched by IGST.js path and
                                // 'IGSTDataPost'.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/IGST.js' and iModuleType=3 and iLinkTypeId=" + iPosValue + ") BEGIN " +
                                    "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iPosValue + " AND sModuleName='NorvaRa/Scripts/Triggers/IGST.js' AND iModuleType=3 AND sFunctionName='IGSTDataPost' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                            }
                            else
                            {
                                // Desktop place-of-supply pair: 'ISIGSTPOS' here and 'ISIGST'
                                // below, both keyed to the field id.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ISIGSTPOS' and iModuleType=0 and iLinkTypeId=" + iPosValue + ") BEGIN " +
                                "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iPosValue + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='ISIGSTPOS' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ISIGST' and iModuleType=0 and iLinkTypeId=" + iPosValue + ") BEGIN " +
                                "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iPosValue + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='ISIGST' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                            }
                        }
                    }
                    #region Voucher Validation
                    // Runs for every sBType, including names that matched nothing above, but only
                    // when iNOD is not 2.
                    if (iNOD != 2)
                    {
                        // No mask here; any row whose iVoucherType equals iVType counts.
                        string sql = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID + " where " +
                                        " iVoucherType=" + iVType;
                        DataSet ds = objBLReg.GetData(sql, ref sErrMsg, iCompId);
                        // Validation hooks are removed only when rows are returned. A null DataSet
                        // throws here, and the catch then sets sErr and returns 0.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                // Wildcard path match plus function name 'Validate'.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/VoucherValidation.js%' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                 "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName like '%NorvaRa/Scripts/Triggers/VoucherValidation.js%' AND sFunctionName='Validate' AND iModuleType=3 END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                                // Wildcard path match plus function name 'GSTFlag'.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/ResetV.js%' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                                 "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName like '%NorvaRa/Scripts/Triggers/ResetV.js%' AND sFunctionName='GSTFlag' AND iModuleType=3 END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                                // The QR-code hook is removed only for B2C vouchers, inside the
                                // same rows-found condition.
                                if (sBType == "B2C")
                                {
                                    sql1 = "IF EXISTS(select * from cCore_ExternalModule where sModuleName='NorvaRa/Scripts/Triggers/QRCodeforB2C.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='NorvaRa/Scripts/Triggers/QRCodeforB2C.js' AND sFunctionName='QRCode' AND iModuleType=3 END";
                                    iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                    if (iChk != 1)
                                        sErr = sErr + Environment.NewLine + sErrMsg;
                                }
                            }
                            else
                            {
                                // Desktop validation pair: 'GSTVoucherValidation' and, next,
                                // 'ResetGSTFlag'.
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'GSTVoucherValidation' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                                "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='GSTVoucherValidation' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                                sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ResetGSTFlag' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                            "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='ResetGSTFlag' END";
                                iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                if (iChk != 1)
                                    sErr = sErr + Environment.NewLine + sErrMsg;
                                // Desktop QR-code removal, again only for B2C.
                                if (sBType == "B2C")
                                {
                                    sql1 = "IF EXISTS(select * from cCore_ExternalModule where sFunctionName = 'QRCodeforB2C' and iModuleType=0 and iLinkTypeId=" + iVType + ") BEGIN " +
                                   "DELETE FROM cCore_ExternalModule WHERE iLinkTypeId=" + iVType + " AND sModuleName='DradeVel.UI.dll' AND sClassName='ClsDradeVel' AND iModuleType=0 AND  sFunctionName='QRCodeforB2C' END";
                                    iChk = objBLReg.GetExecute(sql1, ref sErrMsg, iCompId);
                                    if (iChk != 1)
                                        sErr = sErr + Environment.NewLine + sErrMsg;
                                }
                            }
                        }
                    }
                    #endregion
                    // Reached only on the non-e-invoice path once every block has run; messages
                    // collected in sErr do not stop it from becoming 1.
                    iValue = 1;
                }
                // Yields 1 after the full pass, or 0 when bLyte_Version is true.
                return iValue;
            }
            catch (Exception ex)
            {
                // Writes one line to DradeVelBL.log, made of the current time, the class and
                // method tag, and the exception message.
                FConvert.LogFile("DradeVelBL.log", DateTime.Now + " [BLPreferences] DeleteVMTriggers : " + ex.Message);
                // Replaces everything collected in sErr so far with the exception message alone.
                sErr = ex.Message;
            }
            // Reached only from the catch, where iValue is still 0, since the assignment to 1 is
            // the last statement before the try's own return.
            return iValue;
        }

    }
}
