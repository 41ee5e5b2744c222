/*
 * Registers GST hook rows in cCore_ExternalModule so that scripts or assembly methods run on
 * voucher events for one voucher type. InsertTrigger is a long sequence of regions: each one
 * checks that the voucher type exists in the current year's voucher table, then runs guarded
 * insert or delete statements, with web or desktop rows chosen by HttpRuntime.AppDomainAppId.
 * Field-level hooks rely on GetVoucherFieldID to find the field id, and the combined e-way bill
 * and e-invoice step relies on IsEwaybillEnable and IsEInvoiceEnable reading stored settings. The
 * order of the regions matters, because later ones delete rows that earlier ones add, and every
 * step overwrites the shared iRes, sMsg and sSql.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using FControls;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Registers GST hook rows in cCore_ExternalModule for one voucher type. iNOD and sBType
        /// select which hooks apply, bEWayBill and bEInvoice add the e-way bill and e-invoice
        /// hooks, and bEInvoiceImport switches e-invoice to the import hook. Errors come back
        /// through sErr.
        /// </summary>
        public int InsertTrigger(int iCompId, int iVType, string sBType, int iNOD, bool bEWayBill, ref string sErr, string swebURL = "", bool bEInvoice = false, bool bEInvoiceImport = false)
        {
            #region Variables
            // Every GetExecute result overwrites iRes. The state-load delete near the end runs on
            // every call that reaches it, so the returned value comes from that delete unless the
            // reset hook is executed after it.
            int iRes = 0;
            string sSql = string.Empty;
            string sSQL = string.Empty;
            // sMsg is the one message buffer passed to every data call. Each call can overwrite
            // what the previous one left, and only some branches copy it into sErr.
            string sMsg = string.Empty;
            string sCustomerPartner = string.Empty;
            #endregion

            try
            {
                #region Insert Triggers

                #region E-Way Bill Trigger

                // The e-way bill hooks are added only when the caller asks for them. This flag is
                // not read again from stored settings, unlike the combined popup step further
                // down.
                if (bEWayBill)
                {
                    // The voucher type must exist in the per-year voucher table before any hook is
                    // added. The table name ends in the current year id, for example
                    // cCore_Vouchers_3 when iYearID is 3. Tables[0] is read directly, so GetData
                    // is expected to return at least one table.
                    sSql = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where  iVoucherType=" + iVType.ToString();
                    DataSet dsVouchers = objBLReg.GetData(sSql, ref sMsg, iCompId);
                    // If GetData returns null here, the Tables access throws and the catch ends
                    // the call.
                    if (dsVouchers.Tables[0].Rows.Count > 0)
                    {
                        // HttpRuntime.AppDomainAppId is non-null only inside an ASP.NET
                        // application domain. Web installs get script hooks (iModuleType 3, a path
                        // under NorvaRa), and desktop installs get assembly hooks (iModuleType
                        // 0, DradeVel.UI.dll, class ClsDradeVel). Every feature below branches
                        // the same way, so a change to one kind usually needs the matching change
                        // to the other.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            #region NEW EWayBill and Transaction Type

                            // Each hook insert follows one pattern. The guard makes the call
                            // repeatable, so running it again adds no duplicate rows.
                            // iCallingOrder is one more than the highest order already linked to
                            // the same iLinkTypeId across all events, or 1 when none exist.
                            // Example: existing orders 1, 2 and 5 give 6.
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/EWayBill.js%' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                "iAvailableIn, iExecuteOnServer) " +
                                "VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/EWayBill.js', '', 'EWBValidate', @iCallingOrder, " + iVType.ToString() + ", 5,0,0) " +
                                "END";

                            // The result is kept only in iRes and is overwritten by the next
                            // statement, so a failed insert here does not reach sErr.
                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                            // This event 4 row has no function name and is matched by exact module
                            // name. A row whose sModuleName merely contains this path does not
                            // count as existing, unlike the LIKE test above.
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/GSTTriggers/EwayBill' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                "iAvailableIn, iExecuteOnServer) " +
                                "VALUES(4, '', 3, 'NorvaRa/GSTTriggers/EwayBill', '', '', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                                "END";

                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                            // A hook tied to a voucher field uses the field id as iLinkTypeId and
                            // 7 as iLinkType. Voucher-level hooks use the voucher type and 5. A
                            // zero field id means the field was not found, and no field hook is
                            // added.
                            int iExists = 0; int iFieldID = GetVoucherFieldID(iCompId, iVType, "TransactionType", ref iExists, ref sErr);
                            // The TransactionType branch of GetVoucherFieldID never writes its
                            // iBFieldID argument, so iExists stays 0. A lookup error is written to
                            // sErr, where a later step can replace it.
                            if (iFieldID != 0)
                            {
                                // Field-level calling order is counted among rows linked to the
                                // field id, separately from the voucher type's own hooks.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/EWBTransactionType.js%' and iModuleType=3 and iLinkTypeId=" + iFieldID.ToString() + " and iOnEvent = 1) " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                "iAvailableIn, iExecuteOnServer) " +
                                "VALUES(1, '', 3, 'NorvaRa/Scripts/Triggers/EWBTransactionType.js', '', 'TransType', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0,0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                            }
                            #endregion
                        }
                        else
                        {
                            #region Old EWayBill and TransactionType

                            // Desktop rows are matched on sFunctionName and link id only, not on
                            // module type or path. Any existing row with this function name for
                            // the voucher type therefore blocks the insert.
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'IsValidEWayBillEntry' and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(3, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'IsValidEWayBillEntry', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                "END";

                            // Desktop inserts list no iAvailableIn column, while most web inserts
                            // set it to 0.
                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'GenerateEWayBillData' and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(4, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'GenerateEWayBillData', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                "END";

                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                            int iExists = 0; int iFieldID = GetVoucherFieldID(iCompId, iVType, "TransactionType", ref iExists, ref sErr);
                            // The guard matches on function name, field id and iOnEvent 1, so a
                            // row for the same function on another event does not block this one.
                            if (iFieldID != 0)
                            {
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'IsValidEWBTransTypeEntry' and iLinkTypeId=" + iFieldID.ToString() + " and iOnEvent = 1) " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(1, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'IsValidEWBTransTypeEntry', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                            }
                            #endregion
                        }
                    }
                }
                #endregion

                #region E-Invoice Trigger

                // The e-invoice hooks depend on the bEInvoice argument. A call with only bEWayBill
                // set skips this whole region.
                if (bEInvoice)
                {
                    // The e-invoice block makes its own existence check so it does not depend on
                    // the e-way bill block having run.
                    string sGetSQL = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where  iVoucherType=" + iVType.ToString();
                    DataSet dsVouchers = objBLReg.GetData(sGetSQL, ref sMsg, iCompId);
                    if (dsVouchers.Tables[0].Rows.Count > 0)
                    {
                        // sMsg is cleared first, so the test below logs only a message from
                        // GetVTypesByBaseVType, not one left by the voucher lookup.
                        sMsg = string.Empty;
                        List<IdNamePair> alVTypes = objBLGen.GetVTypesByBaseVType("768,1280,2304,2560,7936,8192", ref sMsg, 0);
                        if (!string.IsNullOrEmpty(sMsg))
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] InsertTrigger Purchases : " + sMsg);
                        }
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            #region E-invoice New
                            // Import and generate are exclusive. An import call registers only the
                            // JSON import hook on event 8 and adds no generate or delete hooks.
                            if (bEInvoiceImport)
                            {
                                #region E-Invoice Json Import
                                // The import row is matched by exact module name and fires on
                                // event 8. Generate or delete rows already stored for the voucher
                                // type are left in place.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/GSTTriggers/EInvoiceJsonImportW' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                              "BEGIN " +
                              "DECLARE @iCallingOrder int " +
                              "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                              "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                              "iAvailableIn, iExecuteOnServer) " +
                              "VALUES(8, '', 3, 'NorvaRa/GSTTriggers/EInvoiceJsonImportW', '', '', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                              "END";

                                // The combined block further down deletes only generate and
                                // EwayBill rows, so import rows added here are never removed by
                                // this method.
                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                                #endregion
                            }
                            else
                            {
                                #region Generate E-Invoice

                                // This existence check has no iOnEvent filter, so any row for this
                                // script, including the event 20 row added next, stops the event 4
                                // row from being inserted. On a first run both rows are added
                                // because this statement runs first. If only the event 20 row
                                // remains, the event 4 row is not restored.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js%' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                "iAvailableIn, iExecuteOnServer) " +
                                "VALUES(4, '', 3, 'NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js', '', 'Generate', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                // Same script and function as the row above but on event 20. The
                                // check filters on iOnEvent=20, so it is independent of the event
                                // 4 row.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js%' and iOnEvent=20 and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                "iAvailableIn, iExecuteOnServer) " +
                                "VALUES(20, '', 3, 'NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js', '', 'Generate', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                                "END";

                                // The event 20 row gets its own calling order, which is one above
                                // the event 4 row when both are added in the same call. Example:
                                // existing orders up to 2 give the event 4 row 3 and this row 4.
                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                // The delete script is matched by exact module name with no event
                                // filter, so any row for this script on the voucher type blocks
                                // the insert.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/EInvoiceDeleteW.js' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                 "BEGIN " +
                                 "DECLARE @iCallingOrder int " +
                                 "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                 "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                 "iAvailableIn, iExecuteOnServer) " +
                                 "VALUES(5, '', 3, 'NorvaRa/Scripts/Triggers/EInvoiceDeleteW.js', '', 'Delete', @iCallingOrder, " + iVType.ToString() + ", 5, 0, 0) " +
                                 "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                // The TransactionType field hook is also registered here, so
                                // e-invoice alone gets it without e-way bill. The existence check
                                // stops a second row when both features add it.
                                int iExists = 0; int iFieldID = GetVoucherFieldID(iCompId, iVType, "TransactionType", ref iExists, ref sErr);
                                // A zero id, returned when no matching field row is found or the
                                // lookup fails, skips only the field hook. The voucher-level rows
                                // above are already written.
                                if (iFieldID != 0)
                                {
                                    sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/EWBTransactionType.js%' and iModuleType=3 and iLinkTypeId=" + iFieldID.ToString() + " and iOnEvent = 1) " +
                                    "BEGIN " +
                                    "DECLARE @iCallingOrder int " +
                                    "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                    "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                    "iAvailableIn, iExecuteOnServer) " +
                                    "VALUES(1, '', 3, 'NorvaRa/Scripts/Triggers/EWBTransactionType.js', '', 'TransType', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0,0) " +
                                    "END";

                                    iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                                }
                                #endregion
                            }
                            #endregion
                        }
                        else
                        {
                            #region E-invoice old

                            // The desktop side makes the same exclusive choice as the web side:
                            // either the EInvoiceJsonImport row, or the generate, delete and field
                            // rows, never both in one call.
                            if (bEInvoiceImport)
                            {
                                #region E-Invoice Json Import
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'EInvoiceJsonImport' and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(8, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'EInvoiceJsonImport', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                                #endregion
                            }
                            else
                            {
                                #region Generate E-Invoice

                                // On desktop, the e-invoice generate step registers EWBEInvPopup
                                // directly. When this branch has run in the same call, the
                                // combined block's IF NOT EXISTS guard finds this row and adds no
                                // second one.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'EWBEInvPopup' and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(4, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'EWBEInvPopup', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'EInvoiceDelete' and iLinkTypeId=" + iVType.ToString() + ") " +
                                 "BEGIN " +
                                 "DECLARE @iCallingOrder int " +
                                 "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                 "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                 "VALUES(5, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'EInvoiceDelete', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                 "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                // Separate variable names keep this lookup apart from the one in
                                // the sibling branch.
                                int iExistsE = 0; int iFieldIDE = GetVoucherFieldID(iCompId, iVType, "TransactionType", ref iExistsE, ref sErr);
                                // The guard matches by function name, field id and event 1 only,
                                // so it also sees a row added by the desktop e-way bill branch in
                                // the same call.
                                if (iFieldIDE != 0)
                                {
                                    sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'IsValidEWBTransTypeEntry' and iLinkTypeId=" + iFieldIDE.ToString() + " and iOnEvent = 1) " +
                                    "BEGIN " +
                                    "DECLARE @iCallingOrder int " +
                                    "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldIDE.ToString() + " " +
                                    "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                    "VALUES(1, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'IsValidEWBTransTypeEntry', @iCallingOrder, " + iFieldIDE.ToString() + ", 7, 0) " +
                                    "END";

                                    iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                                }
                                #endregion
                            }
                            #endregion
                        }
                    }
                }
                #endregion  
                
                #region E-Wayill Delete Trigger

                // The separate e-way bill delete hook is registered only when e-invoice is off.
                // With e-invoice on, the e-invoice branch registers its own delete hook on event 5
                // instead. Non-short-circuit & is harmless here because both operands are plain
                // bools.
                if (!bEInvoice & bEWayBill)
                {
                    // Web and desktop delete hooks are guarded differently. The web test uses
                    // exact module name and module type, and the desktop test uses only function
                    // name and link id.
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/EWayBillDeleteW.js' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                            "BEGIN " +
                             "DECLARE @iCallingOrder int " +
                             "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                             "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                             "iAvailableIn, iExecuteOnServer) " +
                             "VALUES(5, '', 3, 'NorvaRa/Scripts/Triggers/EWayBillDeleteW.js', '', 'Delete', @iCallingOrder, " + iVType.ToString() + ", 5, 0, 0) " +
                             "END";

                        iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                    }
                    else
                    {
                        sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'EWayBillDelete' and iLinkTypeId=" + iVType.ToString() + ") " +
                            "BEGIN " +
                            "DECLARE @iCallingOrder int " +
                            "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                            "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                            "VALUES(5, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'EWayBillDelete', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                            "END";

                        iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                    }                    
                }
                #endregion

                #region EWayBill and EInvoice

                // Enablement is read back from stored settings here rather than taken from
                // bEWayBill and bEInvoice. The combined popup is therefore set up whenever both
                // features are on for the voucher type, even if this call switched on only one of
                // them.
                bool bEwaybill = IsEwaybillEnable(iCompId, iVType, ref sMsg);
                // Both lookups share sMsg, so an error message from the first can be overwritten
                // by the second.
                bool bEInvoice_ = IsEInvoiceEnable(iCompId, iVType, ref sMsg);

                if (bEwaybill & bEInvoice_)
                {
                    string sGetSQL = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where  iVoucherType=" + iVType.ToString();
                    DataSet dsVouchers = objBLReg.GetData(sGetSQL, ref sMsg, iCompId);
                    // The voucher type is looked up again because this block can run even when
                    // neither feature flag was passed in this call.
                    if (dsVouchers.Tables[0].Rows.Count > 0)
                    {
                        #region Old

                        // With both features on, the separate generate hooks added earlier in this
                        // call are removed and replaced by one combined popup hook. This block
                        // must stay after the e-way bill and e-invoice blocks, or those blocks
                        // would add the separate hooks back.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            // On web, only the event 4 EwayBill row is removed here. The
                            // EWayBill.js validate row on event 3 and the TransactionType field
                            // hook stay in place.
                            sSql = "delete cCore_ExternalModule where sModuleName = 'NorvaRa/GSTTriggers/EwayBill' and iModuleType=3 and iLinkTypeId=" + iVType.ToString();

                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                            // The LIKE pattern has no event filter, so this removes both the event
                            // 4 and event 20 GenerateEInvoiceW.js rows.
                            sSql = "delete cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js%' and iModuleType=3 and iLinkTypeId=" + iVType.ToString();

                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                            // The popup takes the next calling order after the deletes, so it
                            // follows any hooks still linked to the voucher type rather than
                            // filling the removed rows' positions. Example: remaining rows at
                            // orders 1 and 3 give the popup order 4.
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/GSTTriggers/EWBEInvPopup' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                            "BEGIN " +
                            "DECLARE @iCallingOrder int " +
                            "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                            "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                            "iAvailableIn, iExecuteOnServer) " +
                            "VALUES(4, '', 3, 'NorvaRa/GSTTriggers/EWBEInvPopup', '', '', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                            "END";

                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                            // The combined popup gets a second row on event 20, matching the event
                            // 20 generate hook that was removed above.
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where iModuleType=3 and iOnEvent=20 "
                                + " and sModuleName = 'NorvaRa/GSTTriggers/AuthEWBEInvPopup' and iLinkTypeId=" + iVType.ToString() + ") " +
                                " BEGIN  DECLARE @iCallingOrder int  SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId = " + iVType.ToString() + " "
                            + " INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer)"
                            + "VALUES(20, '', 3, 'NorvaRa/GSTTriggers/AuthEWBEInvPopup', '', '', @iCallingOrder, " + iVType.ToString() + ", 5, 0)  END";

                            // This insert names no iAvailableIn column, unlike the other web
                            // inserts.
                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                        }
                        else
                        {
                            // Desktop equivalent of the web replacement above: the separate
                            // GenerateEWayBillData and GenerateEInvoice rows are deleted by
                            // function name, and EWBEInvPopup is added.
                            sSql = "delete cCore_ExternalModule where sFunctionName = 'GenerateEWayBillData' and iLinkTypeId=" + iVType.ToString();

                            // The deletes match on function name and link id only, so rows of any
                            // module type with that function name are removed.
                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                            sSql = "delete cCore_ExternalModule where sFunctionName = 'GenerateEInvoice' and iLinkTypeId=" + iVType.ToString();

                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                            // Desktop gets only the event 4 popup. There is no desktop counterpart
                            // of the web event 20 row.
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'EWBEInvPopup' and iLinkTypeId=" + iVType.ToString() + ") " +
                               "BEGIN " +
                               "DECLARE @iCallingOrder int " +
                               "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                               "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                               "VALUES(4, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'EWBEInvPopup', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                               "END";

                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                        }                       
                        #endregion                        
                    }
                }
                #endregion               
                
                #region Purchase and Sales Advance

                // These two lists widen the credit-note and debit-note tests below. A voucher type
                // in the list returned for the given bases takes that branch even when sBType is
                // neither of the branch's two names.
                List<IdNamePair> alAdvanceVoucher = new List<IdNamePair>();

                //Purchase Advance and Sales Advance
                alAdvanceVoucher = objBLGen.GetVTypesByBaseVType("2048,1792", ref sMsg, 0);
                sMsg = string.Empty;
                if (!string.IsNullOrEmpty(sMsg))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] InsertTrigger SalRExcessinStocks : " + sMsg);
                }

                //Purchase Return and Sales Return
                List<IdNamePair> alReturnVoucher = objBLGen.GetVTypesByBaseVType("6400", ref sMsg, 0);
                sMsg = string.Empty;
                if (!string.IsNullOrEmpty(sMsg))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] InsertTrigger Purchase Returns : " + sMsg);
                }
                #endregion  
                
                #region RCM Exceed
                // Allowedit gates both reverse-charge branches. Only a value of 1 lets them run.
                int Allowedit = GetRCMcalculateDetails(iCompId);
                // Clearing sMsg here drops messages left by the list lookups above.
                sMsg = string.Empty;

                // This if/else-if chain runs through the RCM, credit-note, debit-note and Others
                // regions, so at most one of them runs per call. A "Reverse Charge (UR Dealer)"
                // call whose iNOD or Allowedit values do not match either RCM branch falls through
                // to the credit-note test, then the debit-note test, then Others.
                if (sBType == "Advance Tax")
                {
                    // In Advance Tax, both the web and desktop hooks fire on event 3. The web row
                    // is matched by exact module name and the desktop row by function name.
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/RctTax.js' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                            "BEGIN " +
                           "DECLARE @iCallingOrder int " +
                           "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                           "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                           "iAvailableIn, iExecuteOnServer) " +
                           "VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/RctTax.js', '', 'AdvanceRctTax', @iCallingOrder, " + iVType.ToString() + ", 5, 0,0) " +
                           "END";

                        iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                    }
                    else
                    {
                        sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostAdvanceTax' and iLinkTypeId=" + iVType.ToString() + ") " +
                            "BEGIN " +
                            "DECLARE @iCallingOrder int " +
                            "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                            "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                            "VALUES(3, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'PostAdvanceTax', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                            "END";

                        iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                    }
                    // sErr gets the last message only when the final insert did not return 1. A
                    // failure in an earlier statement is overwritten by later ones.
                    if (iRes != 1) { sErr = sMsg; }
                }
                else if (sBType == "Advance (Reverse Charge Supplies)")
                {
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/PmtTax.js' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                             "BEGIN " +
                             "DECLARE @iCallingOrder int " +
                             "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                             "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                             "iAvailableIn, iExecuteOnServer) " +
                             "VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/PmtTax.js', '', 'AdvancePmtTax', @iCallingOrder, " + iVType.ToString() + ", 5, 0,0) " +
                             "END";

                        iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                    }
                    else
                    {
                        sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostPaymentsTax' and iLinkTypeId=" + iVType.ToString() + ") " +
                            "BEGIN " +
                            "DECLARE @iCallingOrder int " +
                            "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                            "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                            "VALUES(3, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'PostPaymentsTax', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                            "END";

                        iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                    }
                    if (iRes != 1) { sErr = sMsg; }
                }
                else if (sBType == "Reverse Charge (UR Dealer)" && iNOD == 1 && Allowedit == 1) //Sales RCM
                {
                    // The mask keeps only the high byte of the voucher type, so subtypes of one
                    // base share a test. Example: 769 & 0xff00 is 768. The branch continues only
                    // when the voucher type falls under one of the listed bases.
                    sSql = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where  iVoucherType&0xff00 in (768,1280) and iVoucherType=" + iVType.ToString() + "  ";
                    DataSet ds = objBLReg.GetData(sSql, ref sMsg, iCompId);
                    // When the query returns no DataSet, nothing in this branch runs and no error
                    // is set.
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // On each platform the reverse-charge hooks form a pair: a post hook
                            // on event 3 and a delete hook on event 5. Each is guarded separately,
                            // so a missing half is added again on the next run.
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/RCMExceed.js' and iModuleType = 3 and iLinkTypeId = " + iVType.ToString() + ") " +
                                 "BEGIN " +
                                 "DECLARE @iCallingOrder int " +
                                 "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                 "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iAvailableIn, iExecuteOnServer) " +
                                 "VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/RCMExceed.js', '', 'RCMExceedPost', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                                 "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/ReverseChargeDelete.js' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                    "BEGIN " +
                                    "DECLARE @iCallingOrder int " +
                                    "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                    "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                    "iAvailableIn, iExecuteOnServer) " +
                                    "VALUES(5, '', 3, 'NorvaRa/Scripts/Triggers/ReverseChargeDelete.js', '', 'RCMDelete', @iCallingOrder, " + iVType.ToString() + ", 5, 0, 0) " +
                                    "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                            }
                            else
                            {
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ReverseChargeExceed' and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(3, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'ReverseChargeExceed', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ReverseChargeDelete' and iLinkTypeId=" + iVType.ToString() + ") " +
                                 "BEGIN " +
                                 "DECLARE @iCallingOrder int " +
                                 "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                 "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                 "VALUES(5, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'ReverseChargeDelete', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                 "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                            }
                            // Only the delete hook's result is tested, because it overwrote the
                            // post hook's result in iRes.
                            if (iRes != 1) { sErr = sMsg; }

                            // The voucher type is switched to detailed posting whenever its
                            // reverse-charge hooks are set up. This runs whatever the result of
                            // the inserts, and its own result replaces iRes.
                            string itc = "update cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " set bDetailedPosting = 1 where iVoucherType=" + iVType.ToString();
                            // The update runs even when both hooks already existed, so repeating
                            // the call keeps bDetailedPosting at 1.
                            iRes = objBLReg.GetExecute(itc, ref sMsg, iCompId);
                        }
                    }
                }
                else if (sBType == "Reverse Charge (UR Dealer)" && iNOD == 0 && Allowedit == 1) //Purchase RCM
                {
                    // Purchase reverse charge accepts only the single base type listed. The hooks
                    // are the same as for sales, but bDetailedPosting is not changed here.
                    sSql = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where  iVoucherType&0xff00 in (4864) and iVoucherType=" + iVType.ToString() + "  ";
                    DataSet ds = objBLReg.GetData(sSql, ref sMsg, iCompId);
                    if (ds != null)
                    {
                        // A type outside the listed base ends the branch with nothing written.
                        // Once this branch is taken, the chain does not fall through to the later
                        // tests.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/RCMExceed.js' and iModuleType = 3 and iLinkTypeId = " + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iAvailableIn, iExecuteOnServer) " +
                                "VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/RCMExceed.js', '', 'RCMExceedPost', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/ReverseChargeDelete.js' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                    "BEGIN " +
                                    "DECLARE @iCallingOrder int " +
                                    "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                    "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                    "iAvailableIn, iExecuteOnServer) " +
                                     "VALUES(5, '', 3, 'NorvaRa/Scripts/Triggers/ReverseChargeDelete.js', '', 'RCMDelete', @iCallingOrder, " + iVType.ToString() + ", 5, 0, 0) " +
                                    "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                            }
                            else
                            {
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ReverseChargeExceed' and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(3, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'ReverseChargeExceed', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ReverseChargeDelete' and iLinkTypeId=" + iVType.ToString() + ") " +
                                 "BEGIN " +
                                 "DECLARE @iCallingOrder int " +
                                 "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                 "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                 "VALUES(5, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'ReverseChargeDelete', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                 "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                            }
                        }
                    }
                }
                #endregion

                #region Credit Notes 

                else if (sBType == "CN-Purchase" || sBType == "CN-Sales" || alAdvanceVoucher.Where(x => x.ID == iVType).Count() > 0)
                {
                    // Credit notes whose base type is in the listed set get a field-level hook on
                    // the inum field. Any other voucher reaching this branch gets a voucher-level
                    // tax hook instead.
                    string sGetSQL = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where iVoucherType&0xff00 in (1792,2048) and  iVoucherType=" + iVType.ToString();
                    DataSet dsVouchers = objBLReg.GetData(sGetSQL, ref sMsg, iCompId);
                    if (dsVouchers.Tables[0].Rows.Count > 0)
                    {
                        int iExists = 0; int iFieldID = GetVoucherFieldID(iCompId, iVType, "inum", ref iExists, ref sErr);
                        if (iFieldID != 0)
                        {
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                // In this branch the statement is only built. The single execute
                                // after the if/else runs it, so each path must leave its statement
                                // in sSql.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/PostReturns.js' and iModuleType=3 and iLinkTypeId=" + iFieldID.ToString() + ") " +
                                    "BEGIN " +
                                    "DECLARE @iCallingOrder int " +
                                    "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                    "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                    "iAvailableIn, iExecuteOnServer) " +
                                    "VALUES(1, '', 3, 'NorvaRa/Scripts/Triggers/PostReturns.js', '', 'PostReturnsValues', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0,0) " +
                                    "END";
                            }
                            else
                            {
                                // When more than two desktop PostReturnsValues rows exist for this
                                // field, all of them are deleted so the insert below can add a
                                // single fresh row. With one or two rows, both are kept. Example:
                                // three rows become zero here and one after the next statement.
                                // This must run before the insert, or the IF NOT EXISTS guard
                                // would see the old rows and add nothing.
                                sSql = "IF EXISTS(SELECT * FROM cCore_ExternalModule WHERE sFunctionName = 'PostReturnsValues' and iModuleType=0 and iLinkTypeId=" + iFieldID.ToString() + ") BEGIN Declare @iCount int " +
                                   "SELECT @iCount=  Count(*) from cCore_ExternalModule where sFunctionName = 'PostReturnsValues' and iModuleType=0 and iLinkTypeId=" + iFieldID.ToString() + "  " +
                                   "IF(@iCount>2) BEGIN Delete from cCore_ExternalModule where sFunctionName = 'PostReturnsValues' and iModuleType=0 and iLinkTypeId=" + iFieldID.ToString() + " END END";

                                // The cleanup statement's result is overwritten by the shared
                                // execute below, so only the insert's result decides sErr.
                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                // Both the cleanup and this guard filter on iModuleType 0, so web
                                // PostReturnsValues rows on the same field are neither counted nor
                                // deleted.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostReturnsValues' and iModuleType=0 and iLinkTypeId=" + iFieldID.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(1, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'PostReturnsValues', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0) " +
                                "END";
                            }
                        }
                    }
                    else // cn values not available.
                    {
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/CNDNTax.js' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                             "BEGIN " +
                             "DECLARE @iCallingOrder int " +
                             "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                             "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                             "iAvailableIn, iExecuteOnServer) " +
                             "VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/CNDNTax.js', '', 'PostCNDNTax', @iCallingOrder, " + iVType.ToString() + ", 5, 0,0) " +
                             "END";
                        }
                        else
                        {
                            // Desktop credit notes use PostCNotesTax and debit notes use
                            // PostDNotesTax, while the web branches of both register the same
                            // CNDNTax.js function, PostCNDNTax.
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostCNotesTax' and iLinkTypeId=" + iVType.ToString() + ") " +
                            "BEGIN " +
                            "DECLARE @iCallingOrder int " +
                            "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                            "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                            "VALUES(3, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'PostCNotesTax', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                            "END";
                        }
                    }

                    // Runs whichever statement the branches above built.
                    iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                    if (iRes != 1) { sErr = sMsg; }
                }
                #endregion

                #region Debit Notes 

                else if (sBType == "DN-Purchase" || sBType == "DN-Sales" || alReturnVoucher.Where(x => x.ID == iVType).Count() > 0)
                {
                    // Debit notes are matched on one masked base type. The same inum field hook is
                    // used as for credit notes, but without the duplicate cleanup.
                    string sGetSQL = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where iVoucherType&0xff00=6400 and  iVoucherType=" + iVType.ToString();
                    DataSet dsVouchers = objBLReg.GetData(sGetSQL, ref sMsg, iCompId);
                    if (dsVouchers.Tables[0].Rows.Count > 0)
                    {
                        int iExists = 0; int iFieldID = GetVoucherFieldID(iCompId, iVType, "inum", ref iExists, ref sErr);

                        if (iFieldID != 0)
                        {
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                // This web guard uses LIKE on PostReturns.js, while the
                                // credit-note web guard uses an exact match. A row whose module
                                // name only contains the path therefore blocks this insert but not
                                // that one.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/PostReturns.js%' and iModuleType=3 and iLinkTypeId=" + iFieldID.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                "iAvailableIn, iExecuteOnServer) " +
                                "VALUES(1, '', 3, 'NorvaRa/Scripts/Triggers/PostReturns.js', '', 'PostReturnsValues', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0,0) " +
                                "END";
                            }
                            else
                            {
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostReturnsValues' and iModuleType=0 and iLinkTypeId=" + iFieldID.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(1, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'PostReturnsValues', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0) " +
                                "END";
                            }
                        }
                    }
                    else // dn values not available.
                    {
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/CNDNTax.js' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                            "BEGIN " +
                            "DECLARE @iCallingOrder int " +
                            "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                            "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                            "iAvailableIn, iExecuteOnServer) " +
                            "VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/CNDNTax.js', '', 'PostCNDNTax', @iCallingOrder, " + iVType.ToString() + ", 5, 0,0) " +
                            "END";
                        }
                        else
                        {
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostDNotesTax' and iLinkTypeId=" + iVType.ToString() + ") " +
                            "BEGIN " +
                            "DECLARE @iCallingOrder int " +
                            "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                            "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                            "VALUES(3, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'PostDNotesTax', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                            "END";
                        }
                    }

                    iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                    if (iRes != 1) { sErr = sMsg; }
                }
                #endregion

                #region Others

                else if (iNOD != 2)
                {
                    // The Others branch runs for any iNOD other than 2 that no earlier branch
                    // took.
                    string sGetSQL = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where iVoucherType&0xff00 in (768,6400) and iVoucherType=" + iVType.ToString();
                    DataSet dsVouchers = objBLReg.GetData(sGetSQL, ref sMsg, iCompId);
                    if (dsVouchers != null)
                    {
                        if (dsVouchers.Tables[0].Rows.Count > 0)
                        {
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                iRes = 1;
                            }
                            else
                            {
                                iRes = 1;
                            }
                            if (iRes != 1) { sErr = sMsg; }

                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                iRes = 1;
                            }
                            else
                            {
                                iRes = 1;                               
                            }

                            if (iRes != 1) { sErr = sMsg; }
                        }
                    }
                    else
                    {
                        // A null DataSet is only logged, and the refund check below still runs.
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] InsertTrigger : " + sMsg.ToString());
                    }

                    // The refund check sits inside Others, so it is reached only when no earlier
                    // branch of the chain was taken and iNOD is not 2.
                    if (sBType == "Refund Voucher")
                    {
                        // Refund hooks apply only to the masked base type listed here. The web
                        // hook fires on event 4 while the desktop hook fires on event 3.
                        sSql = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where  iVoucherType&0xff00 = 4864 and iVoucherType=" + iVType.ToString() + " ";
                        dsVouchers = objBLReg.GetData(sSql, ref sMsg, iCompId);
                        if (dsVouchers != null)
                        {
                            if (dsVouchers.Tables[0].Rows.Count > 0)
                            {
                                if (HttpRuntime.AppDomainAppId != null)
                                {
                                    sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/PostRefundTax.js' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                        "BEGIN " +
                                        "DECLARE @iCallingOrder int " +
                                        "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                        "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                        "iAvailableIn, iExecuteOnServer) " +
                                        "VALUES(4, '', 3, 'NorvaRa/Scripts/Triggers/PostRefundTax.js', '', 'PostRefundTaxes', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                                        "END";
                                }
                                else
                                {
                                    sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'PostRefundPaymentsTax' and iLinkTypeId=" + iVType.ToString() + ") " +
                                    "BEGIN " +
                                    "DECLARE @iCallingOrder int " +
                                    "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                    "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                    "VALUES(3, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'PostRefundPaymentsTax', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                    "END";
                                }

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                                if (iRes != 1) { sErr = sMsg; }
                            }
                        }
                    }                   
                }
                #endregion

                #region B2B, B2C, EXP, IMP and RCM Sales

                // This block runs independently of the if/else chain above, so a reverse-charge
                // voucher can get both its RCM hooks and these place-of-supply hooks.
                if (sBType == "B2B" || sBType == "B2C" || sBType == "EXP" || sBType == "IMP" || sBType == "Reverse Charge (UR Dealer)")
                {
                    // This existence query has no masked-base filter, so any voucher type in this
                    // year's table qualifies.
                    sSql = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where  iVoucherType=" + iVType.ToString();
                    DataSet dsVouchers = objBLReg.GetData(sSql, ref sMsg, iCompId);
                    if (dsVouchers.Tables[0].Rows.Count > 0)
                    {
                        // Both place-of-supply hooks sit on the PlaceofSupply field: one on event
                        // 0 and one on event 1, each checked separately by event.
                        int iExists = 0; int iFieldID = GetVoucherFieldID(iCompId, iVType, "PlaceofSupply", ref iExists, ref sErr);
                        // Without a PlaceofSupply field id both field hooks are skipped, but the
                        // QR code step below still runs.
                        if (iFieldID != 0)
                        {
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                // POS.js on event 0 is checked separately from IGST.js on event 1,
                                // so either missing row is added again without affecting the
                                // other.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/POS.js' and iModuleType=3 and iLinkTypeId=" + iFieldID.ToString() + " and iOnEvent = 0) " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                "iAvailableIn, iExecuteOnServer) " +
                                "VALUES(0, '', 3, 'NorvaRa/Scripts/Triggers/POS.js', '', 'ISIGSTPosting', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0,0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                // The first field hook was executed just above. This second
                                // statement is run by the shared execute after the if/else.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/IGST.js' and iModuleType=3 and iLinkTypeId=" + iFieldID.ToString() + " and iOnEvent = 1) " +
                                 "BEGIN " +
                                 "DECLARE @iCallingOrder int " +
                                 "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                 "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                 "iAvailableIn, iExecuteOnServer) " +
                                 "VALUES(1, '', 3, 'NorvaRa/Scripts/Triggers/IGST.js', '', 'IGSTDataPost', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0,0) " +
                                 "END";
                            }
                            else
                            {
                                // The desktop pair is ISIGSTPOS on event 0 and ISIGST on event 1,
                                // each guarded by function name, field id and event.
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ISIGSTPOS' and iLinkTypeId=" + iFieldID.ToString() + " and iOnEvent = 0) " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(0, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'ISIGSTPOS', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0) " +
                                "END";

                                // The first desktop statement runs at once, and the second is left
                                // for the shared execute below, the same order as on web.
                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);

                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ISIGST' and iLinkTypeId=" + iFieldID.ToString() + " and iOnEvent = 1) " +
                                 "BEGIN " +
                                 "DECLARE @iCallingOrder int " +
                                 "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID.ToString() + " " +
                                 "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                 "VALUES(1, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'ISIGST', @iCallingOrder, " + iFieldID.ToString() + ", 7, 0) " +
                                 "END";
                            }

                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                        }

                        // The QR code step sits outside the field check, so it needs only the
                        // voucher type to exist.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            // The QR code hook is added only for B2C when iNOD is 1.
                            if (sBType == "B2C" && iNOD == 1)
                            {
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/QRCodeforB2C.js' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                    "BEGIN " +
                                    "DECLARE @iCallingOrder int " +
                                    "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                    "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                    "iAvailableIn, iExecuteOnServer) " +
                                    "VALUES(4, '', 3, 'NorvaRa/Scripts/Triggers/QRCodeforB2C.js', '', 'QRCode', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                                    "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                            }
                        }
                        else
                        {
                            if (sBType == "B2C" && iNOD == 1)
                            {
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'QRCodeforB2C' and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(4, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'QRCodeforB2C', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                            }
                        }
                    }
                }
                #endregion   
                
                #region Validation

                // Validation hooks are added for every iNOD except 2, whatever the branch above,
                // but never for reverse-charge vouchers.
                if (iNOD != 2)
                {
                    // The existence query runs again for validation because each region makes its
                    // own check and does not rely on earlier ones.
                    sSql = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where  iVoucherType=" + iVType.ToString();
                    DataSet dsVouchers = objBLReg.GetData(sSql, ref sMsg, iCompId);
                    if (dsVouchers.Tables[0].Rows.Count > 0)
                    {
                        // Web and desktop share the reverse-charge exclusion and differ only in
                        // the guard and row: a LIKE on VoucherValidation.js on web, and an exact
                        // GSTVoucherValidation function name on desktop.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            if (sBType != "Reverse Charge (UR Dealer)")
                            {
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/VoucherValidation.js%' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                    "BEGIN " +
                                    "DECLARE @iCallingOrder int " +
                                    "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                    "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                    "iAvailableIn, iExecuteOnServer) " +
                                    "VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/VoucherValidation.js', '', 'Validate', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                                    "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                            }
                        }
                        else
                        {

                            if (sBType != "Reverse Charge (UR Dealer)")
                            {
                                sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'GSTVoucherValidation' and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                "VALUES(3, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'GSTVoucherValidation', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                "END";

                                iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                            }
                        }
                    }
                }
                #endregion

                #region Voucher State Load

                // These deletes have no link-type filter, so every call removes the state-load
                // rows for all voucher types, not only iVType.
                if (HttpRuntime.AppDomainAppId != null)
                {
                    // StateLoad rows are removed only on web installs and GSTINStateLoad rows only
                    // on desktop installs. Nothing in this method inserts either kind.
                    sSql = "delete cCore_ExternalModule where sFunctionName='StateLoad'";

                    iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                }
                else
                {
                    sSql = "delete cCore_ExternalModule where sFunctionName='GSTINStateLoad'";

                    iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                }
                #endregion

                #region Postings on Sundry Debtors and Advance Tax for Purchase Voucher

                // Only iNOD 0 or 1 qualifies for the reset hook. The advance-tax base-type list is
                // fetched on every such call.
                if (iNOD == 0 || iNOD == 1)
                {
                    // A null list from this lookup throws in the test below only when sBType is
                    // B2B, because the list is read only after that comparison succeeds.
                    List<IdNamePair> alAdvTaxVoucher = objBLGen.GetVTypesByBaseVType("3328,5632,7424,6144,6912", ref sMsg, 0);
                    // && binds tighter than ||, so the advance-tax base-type list narrows only the
                    // B2B case. B2C, EXP, CN-Sales, DN-Sales and Advance Tax qualify for any
                    // voucher type once iNOD is 0 or 1.
                    if (sBType == "B2B" && alAdvTaxVoucher.Where(x => x.ID == iVType).Count() > 0
                        || sBType == "B2C" || sBType == "EXP" || sBType == "CN-Sales" || sBType == "DN-Sales" || sBType == "Advance Tax")
                    {
                        // The web reset hook is matched with LIKE on ResetV.js and the desktop one
                        // by the ResetGSTFlag function name. Both fire on event 4.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName like '%NorvaRa/Scripts/Triggers/ResetV.js%' and iModuleType=3 and iLinkTypeId=" + iVType.ToString() + ") " +
                                "BEGIN " +
                                "DECLARE @iCallingOrder int " +
                                "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType," +
                                "iAvailableIn, iExecuteOnServer) " +
                                "VALUES(4, '', 3, 'NorvaRa/Scripts/Triggers/ResetV.js', '', 'GSTFlag', @iCallingOrder, " + iVType.ToString() + ", 5,0, 0) " +
                                "END";

                            // This is the last statement on this path, so its result is what the
                            // method returns.
                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                        }
                        else
                        {
                            sSql = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ResetGSTFlag' and iLinkTypeId=" + iVType.ToString() + ") " +
                                    "BEGIN " +
                                    "DECLARE @iCallingOrder int " +
                                    "SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType.ToString() + " " +
                                    "INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) " +
                                    "VALUES(4, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'ResetGSTFlag', @iCallingOrder, " + iVType.ToString() + ", 5, 0) " +
                                    "END";

                            iRes = objBLReg.GetExecute(sSql, ref sMsg, iCompId);
                        }
                    }
                }
                #endregion

                #endregion
            }
            catch (Exception e)
            {
                // Statements that ran before the exception stay applied because nothing here rolls
                // them back. The caller receives the last iRes together with the exception
                // message.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] InsertTrigger : " + e.Message);
                // sErr is replaced by the exception message, which discards any earlier message
                // the regions above put there.
                sErr = e.Message;
                return iRes;
            }
            // iRes holds the result of the last statement executed, not an overall success flag.
            return iRes;
        }
    }
}
