/*
 * Loads every stored setting of one voucher type for one company into a single VWVoucherSettings
 * graph, using a long fixed sequence of read-uncommitted queries against tables named with the
 * company suffix. The general voucher row is read first. Its VoucherType value then keys some
 * later sections, while others key directly on the iVoucherType argument. Views, screen fields,
 * layout fields and panels each lead to nested per-item queries for users, roles, fields, filter
 * criteria, external modules, series and info rows. All of these pass through one shared
 * ArrayList, which each step clears and converts to a typed array. External modules for fields
 * come from the ProngHorn service or from cCore_ExternalModule, depending on per-company flags.
 * Any exception stops the remaining sections, is logged and appended to sError, and the partly
 * filled object is still returned with VoucherType set to -1.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Win32;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using ExternalModules = Focus.TranSettings.DataStructs.ExternalModules;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DataLayer;
using P = Focus.Pronghorn.BL;
using M = Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.DatabaseFactory;
using C = Focus.Common.DataStructs;
using TS = Focus.TranSettings.BL;

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        // Reads the Voucher Settings into Voucher Settings Data Structure
        public VWVoucherSettings LoadVoucherSettings(int iVoucherType, int iComp,
            Database objDB, ref string sError)
        {
            // All SQL in this method is built by concatenation with the company suffix and integer
            // ids. The suffix selects the per-company table set, so each table name here depends
            // on it.
            string sSql = null;
            // The indices i and j are shared by the view, screen field, layout field and panel
            // loops, and each loop sets them at its start. Inside the views loop the per-field
            // loops use k and j, so the outer view index i is left alone.
            int i = 0;
            int j = 0;
            // The suffix is appended to every company-specific table name below. Tables written
            // without it, such as cCore_Fields, cCore_ExternalModule and mCore_Menu, are read as
            // shared tables.
            string suffix = FConvert.GetSuffix(iComp);
            // This single ArrayList is reused as a scratch buffer for every section. Every section
            // must clear it before filling it. Otherwise, items from an earlier section would be
            // cast to the wrong element type by ToArray and throw InvalidCastException.
            ArrayList arrVoucherReports = new ArrayList();
            // A single reader variable is reassigned by every section. When a using block ends,
            // the variable still refers to the disposed reader, which is why a Close call made on
            // it after a using block does no further work. The sections near the end assign it
            // without a using block and rely on their explicit Close calls.
            IDataReader objReader = null;
            DbConnection objCon = null;
            // Collects the iUniqueId of each layout field in read order. It is filled but not read
            // within this method.
            List<int> lstCardDetails = new List<int>();

            // The sub-objects are created up front so that every section can assign into them
            // without null checks. A caller also gets non-null Documents, Misc, Inventory,
            // IntraCompExportFlds, VTree and VoucherHP even when no rows exist or the load fails.
            VWVoucherSettings objVoucherSettings = new VWVoucherSettings();
            objVoucherSettings.Documents = new VWDocument();
            objVoucherSettings.Misc = new VWMiscellenous();
            objVoucherSettings.Inventory = new VWInventory();
            objVoucherSettings.IntraCompExportFlds = new VWIntraCompany();
            objVoucherSettings.VTree = new VWVoucherTree();
            objVoucherSettings.VoucherHP = new VWHirePurchase();
            // Any text the caller passed in is discarded here, so on return sError holds only
            // messages produced during this call, either from the filter-criteria reads or from
            // the catch block.
            sError = string.Empty;

            // A null objDB means the caller has no database handle, so one is obtained for this
            // company. The other arguments to GetDatabase are passed as fixed values.
            if (objDB == null) objDB = DatabaseWrapper.GetDatabase(iComp, -1, false);
            // GetDatabase and CreateConnection both run before the try. An exception from either
            // of them therefore goes straight to the caller instead of being logged and turned
            // into a VoucherType of -1. The using statement disposes the connection after the
            // finally block has already closed it.
            using (objCon = objDB.CreateConnection())
            {
                // Every section below shares this one try. The first failing query or conversion
                // skips all later sections, and sections that already ran keep what they loaded,
                // which is why a failed call can still return a partly populated object.
                try
                {
                    #region Voucher General Details

                    // bParent is 1 only when the low byte of iVoucherType is zero, because masking
                    // with 0xff00 leaves such a type unchanged. For example, 0x1200 & 0xff00 =
                    // 0x1200, so it is a parent, while 0x1203 & 0xff00 = 0x1200 differs from
                    // 0x1203, so it is not.
                    sSql = string.Format("SELECT \r\n                                                iVoucherType, iVoucherOrder, sName, sAbbr, bInventory, bParent = CASE (iVoucherType&0xff00) WHEN iVoucherType THEN 1 ELSE 0 END, iMenuGroupId, ISNULL(sPmtTermsFormula, '') sPmtTermsFormula, " + FDataLayer.SQL_ISNULL("bAdjustBillInLine", "0") + "bAdjustBillInLine, " + FDataLayer.SQL_ISNULL("iDefAcc", "-1") + "iDefAcc, " + FDataLayer.SQL_ISNULL("iDefACc2", "-1") + "iDefACc2, " + FDataLayer.SQL_ISNULL("iDueDate", "0") + "iDueDate, " + FDataLayer.SQL_ISNULL("iARAPBillAdj", "0") + "iARAPBillAdj, " + FDataLayer.SQL_ISNULL("bUpdateFA", "0") + "bUpdateFA, " + FDataLayer.SQL_ISNULL("bUpdateInv", "0") + "bUpdateInv, " + FDataLayer.SQL_ISNULL("bAccInLine", "0") + "bAccInLine, " + FDataLayer.SQL_ISNULL("bDetailedPosting", "0") + "bDetailedPosting, " + FDataLayer.SQL_ISNULL("bPostVAT", "0") + "bPostVAT, " + FDataLayer.SQL_ISNULL("bPostSalesTax", "0") + "bPostSalesTax, " + FDataLayer.SQL_ISNULL("bPostTDS", "0") + "bPostTDS, " + FDataLayer.SQL_ISNULL("bNoEditing", "0") + "bNoEditing, " + FDataLayer.SQL_ISNULL("iCurrencyPos", "0") + "iCurrencyPos, " + FDataLayer.SQL_ISNULL("bInputExchangeRate", "0") + "bInputExchangeRate, " + FDataLayer.SQL_ISNULL("bMaintainChequeSeries", "0") + "bMaintainChequeSeries, " + FDataLayer.SQL_ISNULL("bPostExchangeRateDiff", "0") + "bPostExchangeRateDiff, " + FDataLayer.SQL_ISNULL("iMiscFlag", "0") + "iMiscFlag, " + FDataLayer.SQL_ISNULL("iRuleOption", "0") + "iRuleOption, " + FDataLayer.SQL_ISNULL("iCostOfIssueAcc", "-1") + "iCostOfIssueAcc, " + FDataLayer.SQL_ISNULL("iSalesPurAcc", "-1") + "iSalesPurAcc, " + FDataLayer.SQL_ISNULL("iProdRateOpt", "0") + "iProdRateOpt, " + FDataLayer.SQL_ISNULL("iReserveStock", "0") + "iReserveStock, " + FDataLayer.SQL_ISNULL("iBatchPick", "0") + "iBatchPick, " + FDataLayer.SQL_ISNULL("bUpdateInvCanBeChanged", "0") + "bUpdateInvCanBeChanged, " + FDataLayer.SQL_ISNULL("iInvFlag", "0") + "iInvFlag, " + FDataLayer.SQL_ISNULL("bIntraCompTrans", "0") + "bIntraCompTrans, " + FDataLayer.SQL_ISNULL("bIntraCompEmail", "0") + "bIntraCompEmail, " + FDataLayer.SQL_ISNULL("bIntraCompAutoUpdate", "0") + "bIntraCompAutoUpdate, " + FDataLayer.SQL_ISNULL("bIntraCompSave", "0") + "bIntraCompSave, " + FDataLayer.SQL_ISNULL("iRateFormulaBehaviour", "0") + "iRateFormulaBehaviour,\r\n                                                sRateFormula,sQtyFormula, " + FDataLayer.SQL_ISNULL("iARAPOptions", "0") + "iARAPOptions, " + FDataLayer.SQL_ISNULL("iBarcodeOptions", "0") + "iBarcodeOptions, " + FDataLayer.SQL_ISNULL("iBarcodeField", "0") + "iBarcodeField," + FDataLayer.SQL_ISNULL("sEntryRestriction", "0") + "sEntryRestriction," + FDataLayer.SQL_ISNULL("sEntryRestrictMessage", "0") + "sEntryRestrictMessage," + FDataLayer.SQL_ISNULL("iWarnAndStop", "0") + "iWarnAndStop, " + FDataLayer.SQL_ISNULL("iRFID", "0") + "iRFID, " + FDataLayer.SQL_ISNULL("iNarrationFieldId", "0") + "iNarrationFieldId, " + FDataLayer.SQL_ISNULL("bEnableQC", "0") + "bEnableQC, " + FDataLayer.SQL_ISNULL("bRaiseProductionOrder", "0") + "bRaiseProductionOrder, " + FDataLayer.SQL_ISNULL("bDontRefreshRate", "0") + "bDontRefreshRate, " + FDataLayer.SQL_ISNULL("bLocalExch", "0") + "bLocalExch, " + FDataLayer.SQL_ISNULL("bDontCheckCreditLimit", "0") + "bDontCheckCreditLimit, " + FDataLayer.SQL_ISNULL("bPostCogs", "0") + "bPostCogs, " + FDataLayer.SQL_ISNULL("iACFilterID", "0") + "iACFilterID," + FDataLayer.SQL_ISNULL("sACFilterName", "0") + "sACFilterName," + FDataLayer.SQL_ISNULL("iItemFilterID", "0") + "iItemFilterID," + FDataLayer.SQL_ISNULL("sItemFilterName", "0") + "sItemFilterName," + FDataLayer.SQL_ISNULL("iPickEmailFrom", "0") + "iPickEmailFrom," + FDataLayer.SQL_ISNULL("iCashAc", "0") + "iCashAc," + FDataLayer.SQL_ISNULL("iRoundOffRate", "0") + "iRoundOffRate, " + FDataLayer.SQL_ISNULL("iBinsPick", "0") + "iBinsPick," + FDataLayer.SQL_ISNULL("bDontAcceptNegQty", "0") + "bDontAcceptNegQty," + FDataLayer.SQL_ISNULL("iOnlinePayment", "0") + "iOnlinePayment, " + FDataLayer.SQL_ISNULL("bDontRoundoffRate", "0") + "bDontRoundoffRate\r\n                                                FROM cCore_Vouchers" + suffix + "  with (ReadUncommitted) WHERE iVoucherType=" + iVoucherType);

                    // Most columns are wrapped in defaults, but iVoucherOrder, bInventory,
                    // iMenuGroupId, sName, sAbbr and the two formula columns are not. A NULL in
                    // one of the numeric or boolean ones makes its Convert call throw
                    // InvalidCastException and ends the load. A NULL name or abbreviation arrives
                    // as an empty string.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        // If several rows match, the last row wins, because each read overwrites
                        // the same fields. If no row matches, all these fields keep their default
                        // values and later sections still run using VoucherType 0.
                        while (objReader.Read())
                        {
                            // VoucherType and VTree.VoucherType come from the same column. When a
                            // row exists they equal iVoucherType, because the WHERE clause matched
                            // on that value.
                            objVoucherSettings.VoucherType = Convert.ToInt32(objReader["iVoucherType"]);
                            // The voucher name is written to three places at once: the document
                            // name, the tree's voucher name and the tree's base voucher.
                            objVoucherSettings.Documents.Name = objVoucherSettings.VTree.VoucherName
                               = objVoucherSettings.VTree.BaseVoucher = Convert.ToString(objReader["sName"]);
                            // In a chained assignment every target receives the same string, so
                            // Misc.Abbr and VTree.VoucherAbbr always match after this line.
                            objVoucherSettings.Misc.Abbr = objVoucherSettings.VTree.VoucherAbbr
                                = Convert.ToString(objReader["sAbbr"]);
                            // iVoucherOrder is narrowed to Int16, so the overflow rule noted for
                            // the byte columns below applies here with the Int16 range.
                            objVoucherSettings.VTree.VoucherOrder = Convert.ToInt16(objReader["iVoucherOrder"]);
                            objVoucherSettings.VTree.IsInventory = Convert.ToBoolean(objReader["bInventory"]);
                            // This comes from the computed bParent column, not from a stored flag.
                            objVoucherSettings.VTree.IsParent = Convert.ToBoolean(objReader["bParent"]);
                            objVoucherSettings.VTree.VoucherType = Convert.ToInt32(objReader["iVoucherType"]);

                            // A MenuGroupId of -1 read here triggers the fallback lookup in
                            // mCore_Menu at the end of the try. Any other value, including 0, is
                            // kept as read.
                            objVoucherSettings.Documents.MenuGroupId = Convert.ToInt32(objReader["iMenuGroupId"]);
                            // iDefAcc and iDefACc2 default to -1 in SQL, so a NULL default account
                            // arrives as -1 rather than 0.
                            objVoucherSettings.Misc.DefaultAccount1 = Convert.ToInt32(objReader["iDefAcc"]);
                            objVoucherSettings.Misc.DefaultAccount2 = Convert.ToInt32(objReader["iDefACc2"]);
                            // Several integer columns are narrowed with Convert.ToByte or
                            // Convert.ToInt16. A stored value outside 0..255 or the Int16 range
                            // throws OverflowException, which aborts the whole load through the
                            // catch block.
                            objVoucherSettings.Misc.DueDate = Convert.ToByte(objReader["iDueDate"]);
                            // iDueDate and iARAPBillAdj default to 0 when NULL. A stored value
                            // such as 300 fails Convert.ToByte.
                            objVoucherSettings.Misc.ARAPBillAdj = Convert.ToByte(objReader["iARAPBillAdj"]);
                            // If the provider returns a flag as a number rather than a bool,
                            // Convert.ToBoolean maps 0 to false and any other value to true, so
                            // for example 2 loads as true.
                            objVoucherSettings.Misc.UpdateFA = Convert.ToBoolean(objReader["bUpdateFA"]);
                            objVoucherSettings.Misc.UpdateInventory = Convert.ToBoolean(objReader["bUpdateInv"]);
                            objVoucherSettings.Misc.AccountInLine = Convert.ToBoolean(objReader["bAccInLine"]);
                            objVoucherSettings.Misc.DetailedPosting = Convert.ToBoolean(objReader["bDetailedPosting"]);
                            objVoucherSettings.Misc.PostVAT = Convert.ToBoolean(objReader["bPostVAT"]);
                            objVoucherSettings.Misc.PostSalesTax = Convert.ToBoolean(objReader["bPostSalesTax"]);
                            objVoucherSettings.Misc.PostTDS = Convert.ToBoolean(objReader["bPostTDS"]);
                            objVoucherSettings.Misc.NoEditing = Convert.ToBoolean(objReader["bNoEditing"]);
                            // CurrencyPos is held in a byte, so only 0 through 255 load, and a
                            // NULL column becomes 0.
                            objVoucherSettings.Misc.CurrencyPos = Convert.ToByte(objReader["iCurrencyPos"]);
                            objVoucherSettings.Misc.InputExchangeRate = Convert.ToBoolean(objReader["bInputExchangeRate"]);
                            objVoucherSettings.Misc.MaintainChequeSeries = Convert.ToBoolean(objReader["bMaintainChequeSeries"]);
                            // The PostExchangeRate property is filled from the column named
                            // bPostExchangeRateDiff.
                            objVoucherSettings.Misc.PostExchangeRate = Convert.ToBoolean(objReader["bPostExchangeRateDiff"]);
                            objVoucherSettings.Misc.UpdateInvCanBeChanged = Convert.ToBoolean(objReader["bUpdateInvCanBeChanged"]);
                            // MiscFlag and InventoryFlag are read as UInt64. A negative value
                            // stored in the column makes Convert.ToUInt64 throw.
                            objVoucherSettings.Misc.MiscFlag = Convert.ToUInt64(objReader["iMiscFlag"]);
                            // Columns are looked up by name, so the position of iARAPOptions in
                            // the SELECT list, after the formula columns, does not matter here.
                            // This differs from the linked-voucher queries near the end, which
                            // read by ordinal.
                            objVoucherSettings.Misc.RuleOption = Convert.ToByte(objReader["iRuleOption"]);
                            objVoucherSettings.Misc.ARAPOptions = Convert.ToByte(objReader["iARAPOptions"]);
                            // sPmtTermsFormula uses an inline ISNULL with an empty string. A NULL
                            // payment-terms formula therefore arrives as "", unlike the string
                            // columns wrapped in SQL_ISNULL with "0".
                            objVoucherSettings.Misc.PmtTermsFormula = Convert.ToString(objReader["sPmtTermsFormula"]);
                            objVoucherSettings.Misc.AdjustBillInLine = Convert.ToBoolean(objReader["bAdjustBillInLine"]);

                            // Both inventory account columns default to -1 when NULL, matching the
                            // two default account columns above.
                            objVoucherSettings.Inventory.CostOfIssueAccount = Convert.ToInt32(objReader["iCostOfIssueAcc"]);
                            objVoucherSettings.Inventory.SalesPurchaseAccount = Convert.ToInt32(objReader["iSalesPurAcc"]);
                            // ProductRate, ReserveFlags and BatchPick are single bytes, each
                            // defaulted to 0 in SQL and limited to 0 through 255.
                            objVoucherSettings.Inventory.ProductRate = Convert.ToByte(objReader["iProdRateOpt"]);
                            objVoucherSettings.Inventory.ReserveFlags = Convert.ToByte(objReader["iReserveStock"]);
                            objVoucherSettings.Inventory.BatchPick = Convert.ToByte(objReader["iBatchPick"]);
                            objVoucherSettings.Inventory.InventoryFlag = Convert.ToUInt64(objReader["iInvFlag"]);
                            // BarcodeFlags and BarcodeField are read as full Int32 values, so they
                            // are not held to the byte range used by the neighbouring inventory
                            // options.
                            objVoucherSettings.Inventory.BarcodeFlags = Convert.ToInt32(objReader["iBarcodeOptions"]);
                            objVoucherSettings.Inventory.BarcodeField = Convert.ToInt32(objReader["iBarcodeField"]);
                            objVoucherSettings.Inventory.BinsPick = Convert.ToByte(objReader["iBinsPick"]);
                            // iCashAc defaults to 0 when NULL, not to -1 like the other account
                            // columns. A missing cash account is therefore 0 while a missing sales
                            // or purchase account is -1.
                            objVoucherSettings.Inventory.CashAccount = Convert.ToInt32(objReader["iCashAc"]);
                            objVoucherSettings.Inventory.DoNotRoundOffRate = Convert.ToBoolean(objReader["bDontRoundoffRate"]);
                            objVoucherSettings.Inventory.DoNotAcceptNegQty = Convert.ToBoolean(objReader["bDontAcceptNegQty"]);
                            // These four intra-company flags go into the same IntraCompExportFlds
                            // object that the export-settings section fills later. Both sections
                            // write into one instance, and neither overwrites the other's
                            // properties.
                            objVoucherSettings.IntraCompExportFlds.IntraCompanyAutoUpdate = Convert.ToBoolean(objReader["bIntraCompAutoUpdate"]);
                            objVoucherSettings.IntraCompExportFlds.IntraCompanyTransaction = Convert.ToBoolean(objReader["bIntraCompTrans"]);
                            objVoucherSettings.IntraCompExportFlds.IntraCompanyEmail = Convert.ToBoolean(objReader["bIntraCompEmail"]);
                            objVoucherSettings.IntraCompExportFlds.IntraCompanySave = Convert.ToBoolean(objReader["bIntraCompSave"]);
                            // The column is converted to Int16 first and then widened to int, so
                            // the stored value must fit in Int16.
                            objVoucherSettings.RateFormulaBehaviour = (int)Convert.ToInt16(objReader["iRateFormulaBehaviour"]);
                            // These formula columns have no ISNULL wrapper. Convert.ToString
                            // returns an empty string for DBNull, so NULL arrives as "".
                            objVoucherSettings.RateFormula = Convert.ToString(objReader["sRateFormula"]);
                            objVoucherSettings.QtyFormula = Convert.ToString(objReader["sQtyFormula"]);
                            // sEntryRestriction and sEntryRestrictMessage are defaulted to "0" by
                            // SQL_ISNULL, not to "". A NULL column therefore arrives here as the
                            // text "0".
                            objVoucherSettings.RestrictFormula = Convert.ToString(objReader["sEntryRestriction"]);
                            objVoucherSettings.RestrictFormulaMessage = Convert.ToString(objReader["sEntryRestrictMessage"]);
                            // WarnAndStop is read as a byte with a SQL default of 0.
                            objVoucherSettings.WarnAndStop = Convert.ToByte(objReader["iWarnAndStop"]);
                            // RFID is stored on the inventory block even though the column sits
                            // among the general voucher settings.
                            objVoucherSettings.Inventory.RFID = Convert.ToByte(objReader["iRFID"]);
                            // iNarrationFieldId defaults to 0, so 0 is what a voucher without a
                            // narration field carries.
                            objVoucherSettings.Misc.NarrationFieldId = Convert.ToInt32(objReader["iNarrationFieldId"]);

                            // The QC, production-order and rate-refresh flags default to false
                            // through their SQL defaults of 0.
                            objVoucherSettings.Inventory.EnableQC = Convert.ToBoolean(objReader["bEnableQC"]);
                            objVoucherSettings.Inventory.RaiseProductionOrder = Convert.ToBoolean(objReader["bRaiseProductionOrder"]);
                            objVoucherSettings.Inventory.DontRefreshRate = Convert.ToBoolean(objReader["bDontRefreshRate"]);
                            objVoucherSettings.Misc.LocalExchangeRate = Convert.ToBoolean(objReader["bLocalExch"]);
                            objVoucherSettings.Misc.DontCheckCreditLimit = Convert.ToBoolean(objReader["bDontCheckCreditLimit"]);
                            // PickEmailFrom keeps the full Int32 range, unlike the byte-sized
                            // option columns.
                            objVoucherSettings.Misc.PickEmailFrom = Convert.ToInt32(objReader["iPickEmailFrom"]);
                            // The bPostCogs column is stored in the property named DontPostCogs.
                            objVoucherSettings.Misc.DontPostCogs = Convert.ToBoolean(objReader["bPostCogs"]);
                            // OnlinePayment is narrowed to byte after a SQL default of 0.
                            objVoucherSettings.Misc.OnlinePayment = Convert.ToByte(objReader["iOnlinePayment"]);

                            // The account and item filter ids default to 0. Their names default to
                            // the text "0", not to an empty string.
                            objVoucherSettings.Documents.AccountFilterMaster = Convert.ToInt32(objReader["iACFilterID"]);
                            // The filter name columns also default to "0" when NULL.
                            objVoucherSettings.Documents.AccountFilterField = Convert.ToString(objReader["sACFilterName"]);
                            objVoucherSettings.Documents.ProductFilterMaster = Convert.ToInt32(objReader["iItemFilterID"]);
                            objVoucherSettings.Documents.ProductFilterField = Convert.ToString(objReader["sItemFilterName"]);
                            // RoundOffBehaviour comes from iRoundOffRate and is held in a byte.
                            objVoucherSettings.Misc.RoundOffBehaviour = Convert.ToByte(objReader["iRoundOffRate"]);
                        }
                        // Closing inside the using block means the reader is closed once here and
                        // disposed again when the block exits. The variable then keeps referring
                        // to this closed reader until the next section reassigns it.
                        objReader.Close();
                    }
                    #endregion

                    #region Dependent Master

                    // Account and product dependency masters come from LoadDependentMaster. A null
                    // result leaves both properties at their defaults.
                    VWDocument objDependentMaster = LoadDependentMaster(iVoucherType, objDB, iComp);
                    // LoadDependentMaster receives the same objDB and iComp, so it works against
                    // the database handle chosen above, including one created here when the caller
                    // passed null.
                    if (objDependentMaster != null)
                    {
                        // Only the two dependency masters are copied from the returned document.
                        // Its other properties are not taken over.
                        objVoucherSettings.Documents.AccountDepandencyMaster = objDependentMaster.AccountDepandencyMaster;
                        objVoucherSettings.Documents.ProductDepandencyMaster = objDependentMaster.ProductDepandencyMaster;
                    }

                    #endregion

                    #region Language Settings
                    // The reader variable is handed over as it stands. At this point it refers to
                    // the reader already closed by the general details section.
                    LoadVoucherLanguage(objReader, objDB, objVoucherSettings, iComp);
                    #endregion

                    #region Intra Company Export
                    // This section and the following ones filter on
                    // objVoucherSettings.VoucherType, the value read from the voucher row. If that
                    // row was missing, they filter on 0 instead of on iVoucherType.
                    sSql = "SELECT iFieldId FROM cCore_VoucherExportFields" + suffix + "  with (ReadUncommitted) WHERE iVoucherType=" + objVoucherSettings.VoucherType;

                    // The query returns only iFieldId, so each row adds one boxed int to the
                    // buffer, and the int[] cast below succeeds only while the buffer holds
                    // nothing else.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            // Export field ids are kept in read order. With no ORDER BY, that
                            // order is whatever the database returns.
                            arrVoucherReports.Add(Convert.ToInt32(objReader["iFieldId"]));
                        }

                        // When no export fields exist, ArrVoucherExportFields is left unassigned
                        // rather than set to an empty array. The same applies to every "Count > 0"
                        // guard below, so consumers must handle null arrays.
                        if (arrVoucherReports.Count > 0)
                            objVoucherSettings.IntraCompExportFlds.ArrVoucherExportFields = (int[])arrVoucherReports.ToArray(typeof(int));
                        // The explicit Close is followed by disposal when the using block ends.
                        objReader.Close();
                    }
                    // The buffer is cleared here so the views section starts empty and its cast to
                    // VWViews[] does not meet stray ints.
                    arrVoucherReports.Clear();
                    #endregion

                    #region Voucher Views

                    // Views are loaded for this voucher type only, and each VWViews item later
                    // receives its own users, roles and fields.
                    sSql = "SELECT iViewId,sViewName,iOption,bAllowEntryManually,iLoadDocFrom FROM cCore_VoucherViews" + suffix +
                             "  with (ReadUncommitted) WHERE iVoucherType=" + objVoucherSettings.VoucherType;

                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            // iOption and iLoadDocFrom are narrowed to byte, while iViewId stays a
                            // full int because it keys every per-view query below.
                            arrVoucherReports.Add(new VWViews
                            {
                                iViewId = Convert.ToInt32(objReader["iViewId"]),
                                sViewName = Convert.ToString(objReader["sViewName"]),
                                iOption = Convert.ToByte(objReader["iOption"]),
                                bAllowEntryManually = Convert.ToBoolean(objReader["bAllowEntryManually"]),
                                iLoadDocFrom = Convert.ToByte(objReader["iLoadDocFrom"])

                            });
                        }

                        // VoucherViews stays null when the voucher has no views, and the null
                        // check before the per-view loop then skips all per-view work.
                        if (arrVoucherReports.Count > 0)
                            objVoucherSettings.VoucherViews = (VWViews[])arrVoucherReports.ToArray(typeof(VWViews));
                        objReader.Close();
                    }
                    #endregion
                    #region Voucher View Users and Roles

                    // Users, roles, fields, filter criteria and external modules are loaded per
                    // view. Each step issues its own query keyed by iViewId.
                    if (objVoucherSettings.VoucherViews != null && objVoucherSettings.VoucherViews.Length != 0)
                    {
                        // For a voucher with 2 views of 5 fields each, read from the table rather
                        // than the service, this loop issues 2 × 3 = 6 users, roles and fields
                        // queries. It also makes 10 filter-criteria calls and runs up to 10
                        // external-module queries, one for each field whose masked id is non-zero.
                        for (i = 0; i < objVoucherSettings.VoucherViews.Length; i++)
                        {
                            // This Clear is required at the top of each view. Without it, the
                            // previous view's external modules or filter criteria would be cast to
                            // int[] and throw.
                            arrVoucherReports.Clear();
                            // The view id is concatenated into the SQL as an integer, so the users
                            // query always matches on one exact view.
                            sSql = "SELECT iUserId FROM cCore_VoucherViewUsers" + suffix + "  with (ReadUncommitted) WHERE iViewId=" + objVoucherSettings.VoucherViews[i].iViewId;
                            using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                            {
                                while (objReader.Read())
                                {
                                    // NULL user ids are skipped here. Role ids below are not
                                    // checked, so a NULL iRoleId would throw on conversion.
                                    if (objReader["iUserId"] != System.DBNull.Value)
                                        arrVoucherReports.Add(Convert.ToInt32(objReader["iUserId"]));
                                }
                                // ArrUsers is assigned only when at least one non-NULL user id was
                                // found. Otherwise it stays unassigned for this view.
                                if (arrVoucherReports.Count > 0)
                                    objVoucherSettings.VoucherViews[i].ArrUsers = (int[])arrVoucherReports.ToArray(typeof(int));
                                objReader.Close();
                            }

                            arrVoucherReports.Clear();
                            sSql = "SELECT iRoleId FROM cCore_VoucherViewRoles" + suffix + "  with (ReadUncommitted) WHERE iViewId = " + objVoucherSettings.VoucherViews[i].iViewId;
                            using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                            {
                                while (objReader.Read())
                                {
                                    // Each role row becomes one int in the buffer, in database
                                    // order, and a duplicate role row appears twice in ArrRoles.
                                    arrVoucherReports.Add(Convert.ToInt32(objReader["iRoleId"]));
                                }
                                if (arrVoucherReports.Count > 0)
                                    objVoucherSettings.VoucherViews[i].ArrRoles = (int[])arrVoucherReports.ToArray(typeof(int));
                                objReader.Close();
                            }

                            arrVoucherReports.Clear();

                            // This query has no ORDER BY, so ArrFields follows the database row
                            // order. iFieldOrder is loaded into each field but is not used to sort
                            // here, unlike the screen and layout field queries, which order by
                            // iFieldOrder.
                            sSql = @"SELECT iViewFieldId,iViewId,iFieldOrder,iFieldId,sCaption,iFieldBehaviour,
                                                iDataTypeId,iMaxSize,sDefaultValue,iDisplayControlType,iCalenderType,iNoDecimal,
                                                bDefault,dMinimumValue,dMaximumValue,iMasterTypeId,sPreload,
                                                sRestrictFormula,iRoundOff,sRestrictMessage,iApportion,sGroupName,sEntryValidation,
                                                sValidationMessage,sToolTip,sBannerText,sRegularExpression,sErrorMessage,
                                                iColSpan,iRowSpan,iCharacterCasing,iTextAlign,biFont,iBackColor,
                                                bExternalModuleAttached,bRuleAttached FROM cCore_VoucherViewFields" + suffix +
                                                  @"  with (ReadUncommitted) 
                                                WHERE iViewId=" + objVoucherSettings.VoucherViews[i].iViewId;

                            // Every view field is stamped with the iVoucherType argument, not with
                            // the loaded VoucherType, so the two can differ when the voucher row
                            // was missing.
                            using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                            {
                                while (objReader.Read())
                                {
                                    // biFont has no ISNULL wrapper in this query. A NULL font
                                    // column is therefore mapped to an empty byte array here,
                                    // whereas the screen and layout field queries default it in
                                    // SQL.
                                    arrVoucherReports.Add(new VWVoucherFields
                                    {
                                        iViewFieldId = Convert.ToInt32(objReader["iViewFieldId"]),
                                        iFieldOrder = Convert.ToInt16(objReader["iFieldOrder"]),
                                        iFieldId = Convert.ToInt32(objReader["iFieldId"]),
                                        sCaption = Convert.ToString(objReader["sCaption"]),
                                        iFieldBehaviour = Convert.ToByte(objReader["iFieldBehaviour"]),
                                        iDataTypeId = Convert.ToByte(objReader["iDataTypeId"]),
                                        iMaxSize = Convert.ToInt32(objReader["iMaxSize"]),
                                        sDefaultValue = Convert.ToString(objReader["sDefaultValue"]),
                                        iDisplayControlType = Convert.ToByte(objReader["iDisplayControlType"]),
                                        iCalenderType = Convert.ToByte(objReader["iCalenderType"]),
                                        iNoDecimal = Convert.ToByte(objReader["iNoDecimal"]),
                                        bDefault = Convert.ToBoolean(objReader["bDefault"]),
                                        dMinimumValue = Convert.ToDouble(objReader["dMinimumValue"]),
                                        dMaximumValue = Convert.ToDouble(objReader["dMaximumValue"]),
                                        iMasterTypeId = Convert.ToInt32(objReader["iMasterTypeId"]),
                                        sPreload = Convert.ToString(objReader["sPreload"]),
                                        sRestrictFormula = Convert.ToString(objReader["sRestrictFormula"]),
                                        iRoundOff = Convert.ToByte(objReader["iRoundOff"]),
                                        sRestrictMessage = Convert.ToString(objReader["sRestrictMessage"]),
                                        iApportion = Convert.ToInt32(objReader["iApportion"]),
                                        sGroupName = Convert.ToString(objReader["sGroupName"]),
                                        sEntryValidation = Convert.ToString(objReader["sEntryValidation"]),
                                        sValidationMessage = Convert.ToString(objReader["sValidationMessage"]),
                                        sToolTip = Convert.ToString(objReader["sToolTip"]),
                                        sBannerText = Convert.ToString(objReader["sBannerText"]),
                                        sRegularExpression = Convert.ToString(objReader["sRegularExpression"]),
                                        sErrorMessage = Convert.ToString(objReader["sErrorMessage"]),
                                        iColSpan = Convert.ToByte(objReader["iColSpan"]),
                                        iRowSpan = Convert.ToByte(objReader["iRowSpan"]),
                                        iCharacterCasing = Convert.ToByte(objReader["iCharacterCasing"]),
                                        iTextAlign = Convert.ToByte(objReader["iTextAlign"]),
                                        biFont = objReader["biFont"] == DBNull.Value ? new byte[0] : (byte[])objReader["biFont"],
                                        iBackColor = Convert.ToInt32(objReader["iBackColor"]),
                                        bExternalModuleAttached = Convert.ToBoolean(objReader["bExternalModuleAttached"]),
                                        bRuleAttached = Convert.ToBoolean(objReader["bRuleAttached"]),
                                        iVoucherType = iVoucherType
                                    });
                                }
                                // When a view has no fields, ArrFields stays null and both
                                // per-field loops below skip that view.
                                if (arrVoucherReports.Count > 0)
                                    objVoucherSettings.VoucherViews[i].ArrFields = (VWVoucherFields[])arrVoucherReports.ToArray(typeof(VWVoucherFields));
                                objReader.Close();
                            }
                            // This loop runs only when the view has fields. It must finish before
                            // the external-module loop below, because that loop reads the masked
                            // iFieldId values it produces.
                            if (objVoucherSettings.VoucherViews != null && objVoucherSettings.VoucherViews.Length != 0 &&
                                                        objVoucherSettings.VoucherViews[i].ArrFields != null && objVoucherSettings.VoucherViews[i].ArrFields.Length != 0)
                            {
                                // iFieldId is rewritten in place on the array element. Anything
                                // that reads ArrFields after this loop, inside this method or in a
                                // caller, sees the masked id and not the stored one.
                                for (int k = 0; k < objVoucherSettings.VoucherViews[i].ArrFields.Length; k++)
                                {
                                    // iFieldId is masked with VTFIELDFLAG.FieldData so that flag
                                    // bits stored with the id are removed before the id is used.
                                    // The filter criteria lookup just below and the external
                                    // module lookup in the next loop both depend on this masking
                                    // happening first. Moving either lookup above this line would
                                    // query with the flagged id.
                                    objVoucherSettings.VoucherViews[i].ArrFields[k].iFieldId = objVoucherSettings.VoucherViews[i].ArrFields[k].iFieldId &
                                        Convert.ToInt32(VTFIELDFLAG.FieldData); //to remove == fields flag while loadding from db         
                                    arrVoucherReports.Clear();
                                    // ReadLayoutFieldFilterCriteria returns a new list, and that
                                    // list replaces arrVoucherReports. The Clear above therefore
                                    // applies to the previous list, and later Clear calls in this
                                    // view act on the returned one.
                                    arrVoucherReports = ReadLayoutFieldFilterCriteria(suffix, objVoucherSettings.VoucherViews[i].ArrFields[k].iFieldId, objDB, ref sError, iComp);
                                    // A field whose lookup returns an empty list keeps
                                    // ArrFilterCriteria unassigned.
                                    if (arrVoucherReports.Count > 0)
                                    {
                                        objVoucherSettings.VoucherViews[i].ArrFields[k].ArrFilterCriteria =
                                            (FilterCriteria[])arrVoucherReports.ToArray(typeof(FilterCriteria));
                                    }
                                }
                            }

                            if (objVoucherSettings.VoucherViews[i].ArrFields != null && objVoucherSettings.VoucherViews[i].ArrFields.Length != 0)
                            {
                                // This loop reuses j for the field index. The view index i stays
                                // fixed while all fields of the current view are processed.
                                for (j = 0; j < objVoucherSettings.VoucherViews[i].ArrFields.Length; j++)
                                {
                                    // Fields with id 0 get no external modules. The id tested here
                                    // is the masked one.
                                    if (objVoucherSettings.VoucherViews[i].ArrFields[j].iFieldId != 0)
                                    {
                                        // The buffer may still hold filter criteria from the last
                                        // ReadLayoutFieldFilterCriteria result, so this Clear must
                                        // come before modules are added.
                                        arrVoucherReports.Clear();
                                        // External modules come from the ProngHorn service when
                                        // socket mode is on and the voucher wizard is enabled for
                                        // this company. Otherwise they are read straight from
                                        // cCore_ExternalModule. Both paths fill the same buffer.
                                        if (P.ProngHorn.USESOCKET(iComp) && P.ProngHorn.GetInitFlags(iComp).VoucherWizardEnabled)
                                        {
                                            // The service is asked with the VOUCHERWIZDETAIL link
                                            // type and the masked field id, the same pair the
                                            // table query in the else branch uses, so both paths
                                            // look up the same key.
                                            C.ExternalModulesRec[] arrExtModule = P.ProngHorn.LoadExternalModule((int)ModuleLinksType.VOUCHERWIZDETAIL,
                                                                                            objVoucherSettings.VoucherViews[i].ArrFields[j].iFieldId, iComp);

                                            // A null array from the service is treated the same as
                                            // no modules.
                                            if (arrExtModule != null)
                                            {
                                                // Each service record is wrapped by the
                                                // ExternalModules constructor that takes a
                                                // C.ExternalModulesRec. The buffer therefore holds
                                                // ExternalModules on both paths, and the cast below
                                                // works either way.
                                                for (int b = 0; b < arrExtModule.Length; b++)
                                                    arrVoucherReports.Add(new ExternalModules(arrExtModule[b]));
                                            }
                                        }
                                        else
                                        {
                                            // iAvailableIn defaults to 0 when NULL. The other
                                            // module columns are converted without defaults.
                                            sSql = "SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder, " + FDataLayer.SQL_ISNULL("iAvailableIn", "0") + "iAvailableIn FROM cCore_ExternalModule  with (ReadUncommitted) WHERE (iLinkType=" + Convert.ToInt32(ModuleLinksType.VOUCHERWIZDETAIL) + " AND iLinkTypeId=" + objVoucherSettings.VoucherViews[i].ArrFields[j].iFieldId + ")";

                                            // This reader is opened once for each field with a
                                            // non-zero id, so the number of module queries grows
                                            // with the field count of every view.
                                            using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                            {
                                                while (objReader.Read())
                                                {
                                                    // Convert.ToString turns a NULL button caption,
                                                    // module, class or function name into an empty
                                                    // string. A NULL iOnEvent, iModuleType or
                                                    // iCallingOrder makes Convert.ToInt32 throw and ends
                                                    // the load.
                                                    arrVoucherReports.Add(new ExternalModules
                                                    {
                                                        OnEvent = Convert.ToInt32(objReader["iOnEvent"]),
                                                        ButtonCaption = Convert.ToString(objReader["sButton"]),
                                                        ModuleType = Convert.ToInt32(objReader["iModuleType"]),
                                                        ModuleName = Convert.ToString(objReader["sModuleName"]),
                                                        ClassName = Convert.ToString(objReader["sClassName"]),
                                                        FunctionName = Convert.ToString(objReader["sFunctionName"]),
                                                        CallingOrder = Convert.ToInt32(objReader["iCallingOrder"]),
                                                        AvailableIn = Convert.ToInt32(objReader["iAvailableIn"]),
                                                    });
                                                }
                                                objReader.Close();
                                            }
                                        }
                                        // ArrExternalModules is set only when at least one module
                                        // was found, so a field with none keeps a null array.
                                        if (arrVoucherReports.Count > 0)
                                            objVoucherSettings.VoucherViews[i].ArrFields[j].ArrExternalModules =
                                                (ExternalModules[])arrVoucherReports.ToArray(typeof(ExternalModules));
                                        // ToArray made a separate array, so clearing the buffer
                                        // here does not empty the ArrExternalModules just
                                        // assigned.
                                        arrVoucherReports.Clear();
                                    }
                                }
                            }
                        }
                        // The buffer is cleared after all views so the rules and masters sections
                        // start from an empty list.
                        arrVoucherReports.Clear();
                    }
                    #endregion

                    #region Voucher Rules

                    // View-level rules use RowTypeId.VOUCHERTYPEVIEW. Voucher-level rules are
                    // loaded later under RowTypeId.VOUCHERTYPE. The result is stored even if it is
                    // null.
                    Rules[] arrRules = LoadMasterRules((int)RowTypeId.VOUCHERTYPEVIEW, iVoucherType, iComp);
                    objVoucherSettings.ArrViewRules = arrRules;
                    #endregion

                    #region Voucher Trigger Rules
                    // Triggers are loaded for this voucher type. The third argument is passed as
                    // 0.
                    objVoucherSettings.VoucherTriggers = LoadVoucherTriggers(iVoucherType, iComp, 0);
                    #endregion

                    #region Voucher Masters

                    // The buffer is emptied here so that the masters cast starts from a clean
                    // list, whichever branches the views section took.
                    arrVoucherReports.Clear();
                    // Dependent master, field name, group and mandatory flag have SQL defaults, so
                    // older rows with NULLs still load. iSeq and iPos are narrowed to byte.
                    sSql = @"SELECT iSeq, iMasterType, iPos, ISNULL(iDependentMaster, 0)iDependentMaster, ISNULL(sFieldName, '')sFieldName, ISNULL(sGroupName, '')sGroupName, ISNULL(bMandatory,0)[bMandatory] FROM cCore_VoucherMasters" + suffix +
                                "  with (ReadUncommitted) WHERE iVoucherType=" + iVoucherType;
                    // Masters have no ORDER BY, so VoucherMasters follows the database row order.
                    // The element that receives the dependent pairs below is whichever master row
                    // the database returns first.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            // Columns are read by name, so the bracketed alias [bMandatory] on the
                            // ISNULL expression is what lets the bMandatory lookup resolve.
                            arrVoucherReports.Add(new VWVoucherMasters
                            {
                                MasterType = Convert.ToInt32(objReader["iMasterType"]),
                                Sequence = Convert.ToByte(objReader["iSeq"]),
                                Position = Convert.ToByte(objReader["iPos"]),
                                DependentMaster = Convert.ToInt32(objReader["iDependentMaster"]),
                                FieldName = Convert.ToString(objReader["sFieldName"]),
                                Group = Convert.ToString(objReader["sGroupName"]),
                                IsMandatorySelection = Convert.ToBoolean(objReader["bMandatory"])
                            });
                        }
                        // VoucherMasters stays null when no rows exist. The null check before the
                        // dependent pairs are attached relies on this.
                        if (arrVoucherReports.Count > 0)
                            objVoucherSettings.Documents.VoucherMasters = (VWVoucherMasters[])arrVoucherReports.ToArray(typeof(VWVoucherMasters));
                        objReader.Close();
                    }
                    arrVoucherReports.Clear();

                    //Dependent Masters
                    IdNamePair arrPairs = null;
                    // The list is built before it is known whether any masters exist, and ToArray
                    // below copies it into the first master.
                    List<IdNamePair> arrDependentMasters = new List<IdNamePair>();
                    // DISTINCT removes duplicate master and dependent pairs. Only master types
                    // above 2 are read.
                    sSql = @"SELECT distinct iMasterType, sDependentName, iDependentId FROM cCore_VoucherDependentMaster" + suffix +
                                "  with (ReadUncommitted) WHERE iVoucherType=" + iVoucherType + " AND iMasterType > 2";
                    // The WHERE clause excludes master types 1 and 2, so dependency rows for those
                    // master types never reach the list.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            // A new IdNamePair is created for every row, so the list holds
                            // distinct objects, and a later change to one entry does not affect
                            // the others.
                            arrPairs = new IdNamePair();
                            // Tag holds the master type as a boxed int, Name holds the dependent
                            // name and ID holds the dependent id.
                            arrPairs.Tag = Convert.ToInt32(objReader["iMasterType"]);
                            arrPairs.Name = Convert.ToString(objReader["sDependentName"]);
                            arrPairs.ID = Convert.ToInt32(objReader["iDependentId"]);
                            arrDependentMasters.Add(arrPairs);
                        }
                        // All dependent pairs are attached to the first voucher master only. When
                        // the voucher has no masters, the list is read and then discarded.
                        if (objVoucherSettings.Documents.VoucherMasters != null)
                            objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster = arrDependentMasters.ToArray();
                        objReader.Close();
                    }
                    #endregion

                    #region Voucher Serial Number

                    // The buffer is cleared again before the series rows are cast to
                    // VWVoucherSeries[].
                    arrVoucherReports.Clear();
                    // Series parts are ordered by iSeq, so VoucherSeries keeps that order.
                    sSql = "SELECT iSeq,iType,sField,iStartPos,iNumChars FROM cCore_VoucherSeries" + suffix +
                             "  with (ReadUncommitted) WHERE iVoucherType=" + iVoucherType + " order by iSeq";

                    // For example, stored parts with iSeq 3, 1 and 2 arrive as 1, 2, 3, so
                    // VoucherSeries[0] is the part with iSeq 1.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            // FieldValue uses ToString on the raw value, and DBNull.ToString
                            // returns an empty string, so a NULL sField becomes "". Type is read
                            // as Int32 here but as Int16 in the incremental series further down.
                            arrVoucherReports.Add(new VWVoucherSeries
                            {
                                Sequence = Convert.ToByte(objReader["iSeq"]),
                                Type = Convert.ToInt32(objReader["iType"]),
                                FieldValue = objReader["sField"].ToString(),
                                NumberOfChars = Convert.ToInt16(objReader["iNumChars"]),
                                StartPosition = Convert.ToInt16(objReader["iStartPos"])
                            });
                        }
                        // VoucherSeries stays null when the voucher has no series parts.
                        if (arrVoucherReports.Count > 0)
                            objVoucherSettings.VoucherSeries = (VWVoucherSeries[])arrVoucherReports.ToArray(typeof(VWVoucherSeries));
                        objReader.Close();
                    }
                    #endregion

                    #region Voucher Screen Fields

                    // This Clear empties whichever list the buffer refers to at this point, which
                    // can be one returned by the filter-criteria reads in the views section.
                    arrVoucherReports.Clear();
                    // The screen-field query joins cCore_Fields on a.iUniqueId and left-joins the
                    // language table. A field without a language row still loads, with an empty
                    // alias. iColMap defaults to -1 and iColumnWidth to 60 when NULL. Rows come
                    // back in iFieldOrder order.
                    sSql = @"SELECT a.iFieldId,bFooter, " + FDataLayer.SQL_ISNULL("iColMap", "-1") + @"iColMap,sCaption,fDefaultValue,
                                        iNoDecimal,bDefault,dMinimumValue,dMaximumValue,sFormula,sPreload,sRestrictFormula,iRoundOff,
                                        sRestrictMessage,iAddToNet,iAddToStock,iApportion,iPosition,
                                        bPostToAccount,bAllowDebitAccount,bAllowCreditAccount,iDebitAccount,iCreditAccount, isnull(sDrAccVariable,'')[sDrAccVariable], isnull(sCrAccVariable,'')[sCrAccVariable],sToolTip,sBannerText,
                                        sRegularExpression,sErrorMessage,sVariableName,iFieldOrder,bHidden,bReadOnly,bMandatory,
                                        bInformationField,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,
                                        bCannotBeExported,bCannotBeImported, " + FDataLayer.SQL_ISNULL("biFont", "0x") + @"biFont,iBackColor,bExternalModuleAttached,
                                        bRuleAttached,iFormulaBehaviour,bValueInBaseCurrency, ISNULL(bDisplayInBaseCurrency,0) bDisplayInBaseCurrency, ISNULL(bHideNet,0) bHideNet, ISNULL(l.sAlias, '') sAlias, fRoundOffTo, ISNULL(iColumnWidth,60)[iColumnWidth]
                                        FROM cCore_VoucherScreenFields" + suffix + @" a  with (ReadUncommitted) 
                                        JOIN cCore_Fields b  with (ReadUncommitted) ON a.iUniqueId=b.iFieldId 
                                        LEFT JOIN cCore_FieldsLanguage" + suffix + @" l  with (ReadUncommitted) on l.iFieldId = b.iFieldId
                                        WHERE iVoucherType = " + iVoucherType + " order by iFieldOrder";

                    // The join to cCore_Fields is an inner join, so a screen-field row whose
                    // iUniqueId has no cCore_Fields entry is dropped. If the language table holds
                    // more than one row for a field, that field appears once for each row.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            // bBody is the inverse of bFooter, so bFooter 1 loads as bBody false.
                            // sDefaultValue is the fDefaultValue column turned into text.
                            // FormulaBehaviour and the two base-currency flags are guarded against
                            // DBNull in C#, while bHideNet and iColumnWidth are guarded in SQL.
                            // When fRoundOffTo is NULL, it is derived from iNoDecimal through
                            // FConvert.ConvertRoundOff.
                            arrVoucherReports.Add(new VWVoucherFields
                            {
                                iFieldId = Convert.ToInt32(objReader["iFieldId"]),
                                iVoucherType = iVoucherType,
                                bBody = !Convert.ToBoolean(objReader["bFooter"]),
                                iColMap = Convert.ToInt32(objReader["iColMap"]),
                                sCaption = Convert.ToString(objReader["sCaption"]),
                                sDefaultValue = Convert.ToString(objReader["fDefaultValue"]),
                                iNoDecimal = Convert.ToByte(objReader["iNoDecimal"]),
                                bDefault = Convert.ToBoolean(objReader["bDefault"]),
                                dMinimumValue = Convert.ToDouble(objReader["dMinimumValue"]),
                                dMaximumValue = Convert.ToDouble(objReader["dMaximumValue"]),
                                sFormula = Convert.ToString(objReader["sFormula"]),
                                sPreload = Convert.ToString(objReader["sPreload"]),
                                sRestrictFormula = Convert.ToString(objReader["sRestrictFormula"]),
                                iRoundOff = Convert.ToByte(objReader["iRoundOff"]),
                                sRestrictMessage = Convert.ToString(objReader["sRestrictMessage"]),
                                iAddToNet = Convert.ToByte(objReader["iAddToNet"]),
                                iAddToStock = Convert.ToByte(objReader["iAddToStock"]),
                                iApportion = Convert.ToInt32(objReader["iApportion"]),
                                iPosition = Convert.ToByte(objReader["iPosition"]),
                                bPostToAccount = Convert.ToBoolean(objReader["bPostToAccount"]),
                                bAllowDebitAccount = Convert.ToBoolean(objReader["bAllowDebitAccount"]),
                                bAllowCreditAccount = Convert.ToBoolean(objReader["bAllowCreditAccount"]),
                                iDebitAccount = Convert.ToInt32(objReader["iDebitAccount"]),
                                sDrAccVariable = Convert.ToString(objReader["sDrAccVariable"]),
                                sCrAccVariable = Convert.ToString(objReader["sCrAccVariable"]),
                                iCreditAccount = Convert.ToInt32(objReader["iCreditAccount"]),
                                sToolTip = Convert.ToString(objReader["sToolTip"]),
                                sBannerText = Convert.ToString(objReader["sBannerText"]),
                                sRegularExpression = Convert.ToString(objReader["sRegularExpression"]),
                                sErrorMessage = Convert.ToString(objReader["sErrorMessage"]),
                                sVariableName = Convert.ToString(objReader["sVariableName"]),
                                iFieldOrder = Convert.ToInt16(objReader["iFieldOrder"]),
                                bHidden = Convert.ToBoolean(objReader["bHidden"]),
                                bReadOnly = Convert.ToBoolean(objReader["bReadOnly"]),
                                bMandatory = Convert.ToBoolean(objReader["bMandatory"]),
                                bInformationField = Convert.ToBoolean(objReader["bInformationField"]),
                                bAuditTrial = Convert.ToBoolean(objReader["bAuditTrial"]),
                                bNotAvailableForReports = Convert.ToBoolean(objReader["bNotAvailableForReports"]),
                                bMergeField = Convert.ToBoolean(objReader["bMergeField"]),
                                bMassUpdate = Convert.ToBoolean(objReader["bMassUpdate"]),
                                bCannotBeExported = Convert.ToBoolean(objReader["bCannotBeExported"]),
                                bCannotBeImported = Convert.ToBoolean(objReader["bCannotBeImported"]),
                                biFont = (byte[])objReader["biFont"],
                                iBackColor = Convert.ToInt32(objReader["iBackColor"]),
                                bExternalModuleAttached = Convert.ToBoolean(objReader["bExternalModuleAttached"]),
                                bRuleAttached = Convert.ToBoolean(objReader["bRuleAttached"]),
                                FormulaBehaviour = objReader["iFormulaBehaviour"] == DBNull.Value ? 0 : Convert.ToInt32(objReader["iFormulaBehaviour"]),
                                bValueInBaseCurrency = objReader["bValueInBaseCurrency"] != DBNull.Value && Convert.ToBoolean(objReader["bValueInBaseCurrency"]),
                                bDisplayInBaseCurrency = objReader["bDisplayInBaseCurrency"] != DBNull.Value && Convert.ToBoolean(objReader["bDisplayInBaseCurrency"]),
                                bHideNetFromSummary = Convert.ToBoolean(objReader["bHideNet"]),
                                sAlias = Convert.ToString(objReader["sAlias"]),
                                fRoundOffTo = objReader["fRoundOffTo"] == DBNull.Value ? FConvert.ConvertRoundOff(Convert.ToInt32(objReader["iNoDecimal"])) : Convert.ToDecimal(objReader["fRoundOffTo"]),
                                iColumnWidth = Convert.ToInt32(objReader["iColumnWidth"])

                            });
                        }
                        // ScreenFields stays null when the voucher has no screen fields, and the
                        // external-module loop below is then skipped.
                        if (arrVoucherReports.Count > 0)
                            objVoucherSettings.ScreenFields = (VWVoucherFields[])arrVoucherReports.ToArray(typeof(VWVoucherFields));
                        objReader.Close();
                    }
                    // External modules for screen fields use link type VOUCHERWIZSCREENFIELD and
                    // the raw iFieldId. Unlike view fields, no flag mask is applied first.
                    if (objVoucherSettings.ScreenFields != null && objVoucherSettings.ScreenFields.Length != 0)
                    {
                        // Reusing i is possible here because the views loop, which also used i,
                        // has already finished.
                        for (i = 0; i < objVoucherSettings.ScreenFields.Length; i++)
                        {
                            // Screen fields with id 0 get no module lookup, and their
                            // ArrExternalModules stays unassigned.
                            if (objVoucherSettings.ScreenFields[i].iFieldId != 0)
                            {
                                arrVoucherReports.Clear();
                                // USESOCKET and GetInitFlags are evaluated again for every screen
                                // field, not once for the whole section.
                                if (P.ProngHorn.USESOCKET(iComp) && P.ProngHorn.GetInitFlags(iComp).VoucherWizardEnabled)
                                {
                                    // The raw screen field id is sent to the service together with
                                    // the VOUCHERWIZSCREENFIELD link type.
                                    C.ExternalModulesRec[] arrExtModule = P.ProngHorn.LoadExternalModule((int)ModuleLinksType.VOUCHERWIZSCREENFIELD,
                                                                                    objVoucherSettings.ScreenFields[i].iFieldId, iComp);

                                    // A null result leaves the buffer empty, so the field ends up
                                    // with no ArrExternalModules, the same as a field whose query
                                    // returned no rows.
                                    if (arrExtModule != null)
                                    {
                                        for (int b = 0; b < arrExtModule.Length; b++)
                                            arrVoucherReports.Add(new ExternalModules(arrExtModule[b]));
                                    }
                                }

                                else
                                {
                                    // This table query differs from the view-field one only in its
                                    // link type. The cCore_ExternalModule table therefore holds
                                    // modules for several kinds of owner, told apart by iLinkType.
                                    sSql = "SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder, " + FDataLayer.SQL_ISNULL("iAvailableIn", "0") + "iAvailableIn FROM cCore_ExternalModule  with (ReadUncommitted) WHERE (iLinkType=" + Convert.ToInt32(
                                                                                            ModuleLinksType.VOUCHERWIZSCREENFIELD) + " AND iLinkTypeId=" + objVoucherSettings.ScreenFields[i].iFieldId + ")";

                                    // One module query runs for each screen field with a non-zero
                                    // id.
                                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                    {
                                        while (objReader.Read())
                                        {
                                            arrVoucherReports.Add(new ExternalModules
                                            {
                                                OnEvent = Convert.ToInt32(objReader["iOnEvent"]),
                                                ButtonCaption = Convert.ToString(objReader["sButton"]),
                                                ModuleType = Convert.ToInt32(objReader["iModuleType"]),
                                                ModuleName = Convert.ToString(objReader["sModuleName"]),
                                                ClassName = Convert.ToString(objReader["sClassName"]),
                                                FunctionName = Convert.ToString(objReader["sFunctionName"]),
                                                CallingOrder = Convert.ToInt32(objReader["iCallingOrder"]),
                                                AvailableIn = Convert.ToInt32(objReader["iAvailableIn"]),

                                            });
                                        }
                                        objReader.Close();
                                    }
                                }
                                // The cast is the same as for view fields. Both branches have put
                                // only ExternalModules items into the buffer.
                                if (arrVoucherReports.Count > 0)
                                    objVoucherSettings.ScreenFields[i].ArrExternalModules =
                                        (ExternalModules[])arrVoucherReports.ToArray(typeof(ExternalModules));
                                // The buffer is left empty so the next screen field starts clean.
                                arrVoucherReports.Clear();
                            }
                        }
                    }
                    #endregion

                    #region Body Fields Count
                    // No rows are added in either column-count section, so these Clear calls only
                    // keep the buffer empty for the layout fields that follow.
                    arrVoucherReports.Clear();
                    // TOP 0 still returns the result schema, so FieldCount reflects every column
                    // that SELECT * sees in the table.
                    sSql = "SELECT TOP 0 * FROM tCore_IndtaBodyScreenData" + suffix
                                + " with (ReadUncommitted) ";
                    // Integer division drops any remainder. For example, 31 or 32 columns also
                    // give 9, and a table with fewer than three columns gives -1.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        // The body screen data table is opened with TOP 0 only to read its column
                        // count; no rows are fetched. The count is divided by three and one is
                        // subtracted. For example, 30 columns give 30 / 3 - 1 = 9, which becomes
                        // the highest body column map index.
                        objVoucherSettings.iMaxScreenBodyMap = (objReader.FieldCount / 3) - 1;
                        objReader.Close();
                    }
                    #endregion

                    #region Footer Fields Count
                    arrVoucherReports.Clear();
                    // The footer count reads its own table with the same suffix, so the body and
                    // footer maps come from two independent table shapes.
                    sSql = "SELECT TOP 0 * FROM tCore_IndtaFooterScreenData" + suffix +
                        " with (ReadUncommitted) ";
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        // This is the same column-count derivation as for the body table. For
                        // example, 15 footer columns give 15 / 3 - 1 = 4. Adding or removing
                        // columns in that table shifts this value.
                        objVoucherSettings.iMaxScreenFooterMap = (objReader.FieldCount / 3) - 1;
                        objReader.Close();
                    }
                    #endregion

                    #region Voucher Layout Fields

                    // The buffer is cleared before the layout fields are cast to
                    // VWVoucherFields[].
                    arrVoucherReports.Clear();
                    // Layout fields join cCore_Fields on iUniqueId. biFont defaults to 0x0 when
                    // NULL and iUnique defaults to 0. iUniqueId appears twice in the select list,
                    // and the reader returns the first match by name.
                    sSql = @"SELECT a.iUniqueId, a.iFieldId,bHeader,sFieldName,sCaption,iDataTypeId,iMaxSize,
                                           sDefaultValue,iDisplayControlType,iCalenderType,iNoDecimal,bDefault,dMinimumValue,
                                           dMaximumValue,iMasterLink,sGroupName,sEntryValidation,sValidationMessage,sToolTip,iDebitAccount,iCreditAccount,
                                           sBannerText,sRegularExpression,sErrorMessage,sExternalTableName,sExternalValueMember,
                                           sExternalDisplayMember,sFilterCondition,sMandatoryFields,sVariableName,iFieldOrder,
                                           bHidden,bReadOnly,bMandatory,bClearDate,bInformationField,bSpellCheck,bAuditTrial,
                                           bNotAvailableForReports,bMergeField,bMassUpdate,bCannotBeExported,bCannotBeImported,
                                           iBehaviour,bWordWrap,iScrollBar,iColSpan,iRowSpan,iCharacterCasing,iTextAlign, " + FDataLayer.SQL_ISNULL("biFont", "0x0") + @"biFont,
                                           iBackColor,bExternalModuleAttached,bRuleAttached,iIntervalValue,iUniqueId, ISNULL(iUnique, 0) iUnique, ISNULL(l.sAlias, '') sAlias
                                           FROM cCore_VoucherFields" + suffix + @" a  with (ReadUncommitted) JOIN cCore_Fields b ON a.iUniqueId=b.iFieldId
                                           LEFT JOIN cCore_FieldsLanguage" + suffix + @" l  with (ReadUncommitted) on l.iFieldId = b.iFieldId
                                           WHERE iVoucherType = " + iVoucherType + " order by iFieldOrder";

                    // A layout row whose iUniqueId matches no cCore_Fields row is dropped by the
                    // inner join. Several language rows for one field duplicate that field.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            // bBody is the inverse of bHeader here, not of bFooter as for screen
                            // fields, so bHeader 1 loads as bBody false. iUnique is narrowed to
                            // byte after its SQL default of 0. bClearDate is the only flag guarded
                            // against DBNull in C#, and a NULL there reads as false.
                            arrVoucherReports.Add(new VWVoucherFields
                            {
                                iUniqueId = Convert.ToInt32(objReader["iUniqueId"]),
                                iFieldId = Convert.ToInt32(objReader["iFieldId"]),
                                iVoucherType = iVoucherType,
                                bBody = !Convert.ToBoolean(objReader["bHeader"]),
                                sFieldName = Convert.ToString(objReader["sFieldName"]),
                                sCaption = Convert.ToString(objReader["sCaption"]),
                                iDataTypeId = Convert.ToByte(objReader["iDataTypeId"]),
                                iMaxSize = Convert.ToInt32(objReader["iMaxSize"]),
                                sDefaultValue = Convert.ToString(objReader["sDefaultValue"]),
                                iDisplayControlType = Convert.ToByte(objReader["iDisplayControlType"]),
                                iCalenderType = Convert.ToByte(objReader["iCalenderType"]),
                                iNoDecimal = Convert.ToByte(objReader["iNoDecimal"]),
                                bDefault = Convert.ToBoolean(objReader["bDefault"]),
                                dMinimumValue = Convert.ToDouble(objReader["dMinimumValue"]),
                                dMaximumValue = Convert.ToDouble(objReader["dMaximumValue"]),
                                iMasterLink = Convert.ToInt32(objReader["iMasterLink"]),
                                sGroupName = Convert.ToString(objReader["sGroupName"]),
                                sEntryValidation = Convert.ToString(objReader["sEntryValidation"]),
                                sValidationMessage = Convert.ToString(objReader["sValidationMessage"]),
                                iCreditAccount = Convert.ToInt32(objReader["iCreditAccount"]),
                                iDebitAccount = Convert.ToInt32(objReader["iDebitAccount"]),
                                sToolTip = Convert.ToString(objReader["sToolTip"]),
                                sBannerText = Convert.ToString(objReader["sBannerText"]),
                                sRegularExpression = Convert.ToString(objReader["sRegularExpression"]),
                                sErrorMessage = Convert.ToString(objReader["sErrorMessage"]),
                                sExternalTableName = Convert.ToString(objReader["sExternalTableName"]),
                                sExternalValueMember = Convert.ToString(objReader["sExternalValueMember"]),
                                sExternalDisplayMember = Convert.ToString(objReader["sExternalDisplayMember"]),
                                sFilterCondition = Convert.ToString(objReader["sFilterCondition"]),
                                sMandatoryFields = Convert.ToString(objReader["sMandatoryFields"]),
                                sVariableName = Convert.ToString(objReader["sVariableName"]),
                                iFieldOrder = Convert.ToInt16(objReader["iFieldOrder"]),
                                bHidden = Convert.ToBoolean(objReader["bHidden"]),
                                bReadOnly = Convert.ToBoolean(objReader["bReadOnly"]),
                                bMandatory = Convert.ToBoolean(objReader["bMandatory"]),
                                bClearDate = objReader["bClearDate"] != DBNull.Value && Convert.ToBoolean(objReader["bClearDate"]),
                                bInformationField = Convert.ToBoolean(objReader["bInformationField"]),
                                bSpellCheck = Convert.ToBoolean(objReader["bSpellCheck"]),
                                bAuditTrial = Convert.ToBoolean(objReader["bAuditTrial"]),
                                bNotAvailableForReports = Convert.ToBoolean(objReader["bNotAvailableForReports"]),
                                bMergeField = Convert.ToBoolean(objReader["bMergeField"]),
                                bMassUpdate = Convert.ToBoolean(objReader["bMassUpdate"]),
                                bCannotBeExported = Convert.ToBoolean(objReader["bCannotBeExported"]),
                                bCannotBeImported = Convert.ToBoolean(objReader["bCannotBeImported"]),
                                iBehaviour = Convert.ToByte(objReader["iBehaviour"]),
                                bWordWrap = Convert.ToBoolean(objReader["bWordWrap"]),
                                iScrollBar = Convert.ToByte(objReader["iScrollBar"]),
                                iColSpan = Convert.ToByte(objReader["iColSpan"]),
                                iRowSpan = Convert.ToByte(objReader["iRowSpan"]),
                                iCharacterCasing = Convert.ToByte(objReader["iCharacterCasing"]),
                                iTextAlign = Convert.ToByte(objReader["iTextAlign"]),
                                biFont = (byte[])objReader["biFont"],
                                iBackColor = Convert.ToInt32(objReader["iBackColor"]),
                                bExternalModuleAttached = Convert.ToBoolean(objReader["bExternalModuleAttached"]),
                                bRuleAttached = Convert.ToBoolean(objReader["bRuleAttached"]),
                                iIntervalValue = Convert.ToInt32(objReader["iIntervalValue"]),
                                iUnique = Convert.ToByte(objReader["iUnique"]),
                                sAlias = Convert.ToString(objReader["sAlias"])
                            });

                            lstCardDetails.Add(Convert.ToInt32(objReader["iUniqueId"]));
                        }
                        // VoucherFields stays null when the voucher has no layout fields, and both
                        // per-field loops below are then skipped.
                        if (arrVoucherReports.Count > 0)
                            objVoucherSettings.VoucherFields = (VWVoucherFields[])arrVoucherReports.ToArray(typeof(VWVoucherFields));
                        objReader.Close();
                    }

                    // Filter criteria are attached to every layout field, including those with id
                    // 0.
                    if (objVoucherSettings.VoucherFields != null &&
                        objVoucherSettings.VoucherFields.Length != 0)
                    {
                        // Layout field ids are passed exactly as stored, with no
                        // VTFIELDFLAG.FieldData mask, unlike view field ids. sError is passed by
                        // ref, so messages from each call can build up across fields.
                        for (j = 0; j < objVoucherSettings.VoucherFields.Length; j++)
                        {
                            // arrVoucherReports is replaced by the list returned for each field.
                            // The Clear calls in the following loop work on whichever list was
                            // returned last.
                            arrVoucherReports = ReadLayoutFieldFilterCriteria(suffix, objVoucherSettings.VoucherFields[j].iFieldId, objDB, ref sError, iComp);
                            // A layout field with no criteria keeps ArrFilterCriteria unassigned.
                            if (arrVoucherReports.Count > 0)
                            {
                                objVoucherSettings.VoucherFields[j].ArrFilterCriteria =
                                    (FilterCriteria[])arrVoucherReports.ToArray(typeof(FilterCriteria));
                            }
                        }
                    }

                    // Modules and incremental series are loaded in a separate pass, after the
                    // filter criteria of every layout field have been attached.
                    if (objVoucherSettings.VoucherFields != null && objVoucherSettings.VoucherFields.Length != 0)
                    {
                        // i is reused again, since the screen-field loop has finished.
                        for (i = 0; i < objVoucherSettings.VoucherFields.Length; i++)
                        {
                            // Only non-zero field ids get external modules and an incremental
                            // series.
                            if (objVoucherSettings.VoucherFields[i].iFieldId != 0)
                            {
                                arrVoucherReports.Clear();
                                // The same socket and wizard checks are repeated for each layout
                                // field.
                                if (P.ProngHorn.USESOCKET(iComp) && P.ProngHorn.GetInitFlags(iComp).VoucherWizardEnabled)
                                {
                                    // Layout fields use the VOUCHERWIZLAYOUTFIELD link type with
                                    // the stored field id.
                                    C.ExternalModulesRec[] arrExtModule = P.ProngHorn.LoadExternalModule((int)ModuleLinksType.VOUCHERWIZLAYOUTFIELD,
                                                                                                        objVoucherSettings.VoucherFields[i].iFieldId, iComp);

                                    if (arrExtModule != null)
                                    {
                                        for (int b = 0; b < arrExtModule.Length; b++)
                                            arrVoucherReports.Add(new ExternalModules(arrExtModule[b]));
                                    }
                                }

                                else
                                {
                                    // The table path filters on the same link type and id as the
                                    // service call above.
                                    sSql = "SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder, " + FDataLayer.SQL_ISNULL("iAvailableIn", "0") + "iAvailableIn FROM cCore_ExternalModule  with (ReadUncommitted) WHERE (iLinkType=" + Convert.ToInt32(ModuleLinksType.VOUCHERWIZLAYOUTFIELD) + " AND iLinkTypeId=" + objVoucherSettings.VoucherFields[i].iFieldId + ")";

                                    // This is one query for each layout field with a non-zero id,
                                    // followed by the incremental-series query below, so each such
                                    // field costs up to two queries here.
                                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                    {
                                        while (objReader.Read())
                                        {
                                            arrVoucherReports.Add(new ExternalModules
                                            {
                                                OnEvent = Convert.ToInt32(objReader["iOnEvent"]),
                                                ButtonCaption = Convert.ToString(objReader["sButton"]),
                                                ModuleType = Convert.ToInt32(objReader["iModuleType"]),
                                                ModuleName = Convert.ToString(objReader["sModuleName"]),
                                                ClassName = Convert.ToString(objReader["sClassName"]),
                                                FunctionName = Convert.ToString(objReader["sFunctionName"]),
                                                CallingOrder = Convert.ToInt32(objReader["iCallingOrder"]),
                                                AvailableIn = Convert.ToInt32(objReader["iAvailableIn"]),

                                            });
                                        }
                                        objReader.Close();
                                    }
                                }

                                // ArrExternalModules is assigned only when at least one module
                                // exists for the field.
                                if (arrVoucherReports.Count > 0)
                                    objVoucherSettings.VoucherFields[i].ArrExternalModules =
                                        (ExternalModules[])arrVoucherReports.ToArray(typeof(ExternalModules));
                                // The buffer is cleared between the module cast and the series
                                // reads, so the VWVoucherSeries[] cast sees only series rows.
                                arrVoucherReports.Clear();

                                // The incremental series has no ORDER BY, so its part order
                                // follows whatever order the database returns.
                                sSql = "SELECT iSeq,iType,sField,iStartPos,iNumChars FROM cCore_VoucherFieldIncrement" + suffix +
                                             " with (ReadUncommitted) "
                                              + " WHERE iFieldId=" + objVoucherSettings.VoucherFields[i].iFieldId;

                                // Incremental series are keyed by field id alone, not by voucher
                                // type, so two vouchers that share a field id read the same series
                                // rows.
                                using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                {
                                    while (objReader.Read())
                                    {
                                        // Type is narrowed through Int16 here, so a stored type
                                        // outside the Int16 range throws, while the voucher series
                                        // section accepts a full Int32.
                                        arrVoucherReports.Add(new VWVoucherSeries
                                        {
                                            Sequence = Convert.ToByte(objReader["iSeq"]),
                                            Type = Convert.ToInt16(objReader["iType"]),
                                            FieldValue = objReader["sField"].ToString(),
                                            NumberOfChars = Convert.ToInt16(objReader["iNumChars"]),
                                            StartPosition = Convert.ToInt16(objReader["iStartPos"])
                                        });
                                    }
                                    // IncrementalSeries stays null for a field with no increment
                                    // rows.
                                    if (arrVoucherReports.Count > 0)
                                        objVoucherSettings.VoucherFields[i].IncrementalSeries = (VWVoucherSeries[])arrVoucherReports.ToArray(typeof(VWVoucherSeries));
                                    objReader.Close();
                                }
                                // The buffer is left empty for the next layout field and for the
                                // panels section.
                                arrVoucherReports.Clear();
                            }
                        }
                    }
                    #endregion

                    #region Voucher Rules
                    // The voucher rules are replaced only when the result is non-null, so a null
                    // result leaves ArrVoucherRules unset.
                    arrRules = LoadMasterRules((int)RowTypeId.VOUCHERTYPE, iVoucherType, iComp);
                    if (arrRules != null)
                        objVoucherSettings.ArrVoucherRules = arrRules;
                    #endregion

                    #region Voucher Panels Reports Settings

                    //Have added to read the Panel
                    arrVoucherReports.Clear();

                    // Panels filter on the loaded VoucherType, as the export fields and views do.
                    // The masters, series, screen field, layout field and hire-purchase sections
                    // filter on iVoucherType instead.
                    sSql = "SELECT iVoucherType,iPanelId,sPanelName,iSeq,iType FROM cCore_VoucherPanels" + suffix +
                             "  with (ReadUncommitted) WHERE iVoucherType=" + objVoucherSettings.VoucherType;

                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            // iSeq and iType are both read through Convert.ToByte. iType is then
                            // widened to int for the panel-type test below.
                            arrVoucherReports.Add(new VWVoucherPanels
                            {
                                iVoucherType = Convert.ToInt32(objReader["iVoucherType"]),
                                iPanelId = Convert.ToInt32(objReader["iPanelId"]),
                                sPanelName = Convert.ToString(objReader["sPanelName"]),
                                iSeq = Convert.ToByte(objReader["iSeq"]),
                                iType = (int)Convert.ToByte(objReader["iType"])
                            });
                        }

                        // VoucherPanels stays null when the voucher has no panels, and all
                        // per-panel queries are then skipped.
                        if (arrVoucherReports.Count > 0)
                            objVoucherSettings.VoucherPanels = (VWVoucherPanels[])arrVoucherReports.ToArray(typeof(VWVoucherPanels));
                        objReader.Close();
                    }
                    // The buffer is cleared before the per-panel queries start filling it.
                    arrVoucherReports.Clear();

                    //Have added to read the Reports in each panel
                    if (objVoucherSettings.VoucherPanels != null && objVoucherSettings.VoucherPanels.Length != 0)
                    {
                        // Panels are checked for null entries before use. Each panel loads its
                        // roles, users, info rows and, for types below 3, its report.
                        for (i = 0; i < objVoucherSettings.VoucherPanels.Length; i++)
                        {
                            if (objVoucherSettings.VoucherPanels[i] != null)
                            {
                                // Only panel types below 3 read a report. A panel of type 3 or
                                // above skips both report queries.
                                if ((int)objVoucherSettings.VoucherPanels[i].iType < 3)  //not for dynamic info panel type
                                {
                                    // Panel reports are keyed by panel id only.
                                    sSql = "SELECT iPanelReportId,iPanelId,sRSSURL,iReportId,iGraphType,iRefreshRate,iRefreshUnit FROM cCore_VoucherPanelReports" + suffix +
                                             "  with (ReadUncommitted) WHERE iPanelId=" + objVoucherSettings.VoucherPanels[i].iPanelId
                                            ;

                                    // The report rows are assigned directly to the panel, so this
                                    // section does not use the buffer.
                                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                    {
                                        while (objReader.Read())
                                        {
                                            // Each row replaces VoucherPanelReports, so only the
                                            // last report row for a panel is kept.
                                            objVoucherSettings.VoucherPanels[i].VoucherPanelReports = new VWVoucherPanelReports
                                            {
                                                iPanelReportId = Convert.ToInt32(objReader["iPanelReportId"]),
                                                iPanelId = Convert.ToInt32(objReader["iPanelId"]),
                                                sRSSURL = Convert.ToString(objReader["sRSSURL"]),
                                                iReportId = Convert.ToInt32(objReader["iReportId"]),
                                                iGraphType = Convert.ToByte(objReader["iGraphType"]),
                                                iRefreshRate = Convert.ToInt16(objReader["iRefreshRate"]),
                                                iRefreshUnit = Convert.ToByte(objReader["iRefreshUnit"])
                                            };
                                        }
                                        // The buffer is cleared inside the using block, before the
                                        // reader closes, so the report voucher types that follow
                                        // start from an empty list.
                                        arrVoucherReports.Clear();

                                        objReader.Close();
                                    }
                                    // When the report query returns no row, VoucherPanelReports
                                    // stays at its default. If that default is null, reading
                                    // iPanelReportId here throws and aborts the whole load.
                                    sSql = "SELECT iPanelReportId,iVoucherType FROM cCore_VoucherPanelRepVTypes" + suffix +
                                             "  with (ReadUncommitted) WHERE iPanelReportId=" + objVoucherSettings.VoucherPanels[i].VoucherPanelReports.iPanelReportId;

                                    // The report id used here is the one from the last report row
                                    // read above for this panel.
                                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                    {
                                        while (objReader.Read())
                                        {
                                            arrVoucherReports.Add(new VWVoucherPanelRepVTypes
                                            {
                                                iPanelReportId = Convert.ToInt32(objReader["iPanelReportId"]),
                                                iVoucherType = Convert.ToInt32(objReader["iVoucherType"])
                                            });
                                        }
                                        // RepVTypes hangs off the panel's report object, so it
                                        // exists only for panel types below 3.
                                        if (arrVoucherReports.Count > 0)
                                            objVoucherSettings.VoucherPanels[i].VoucherPanelReports.RepVTypes =
                                                (VWVoucherPanelRepVTypes[])arrVoucherReports.ToArray(typeof(VWVoucherPanelRepVTypes));
                                        objReader.Close();
                                    }
                                    // The buffer is cleared before the roles query, even though
                                    // the roles section clears it again.
                                    arrVoucherReports.Clear();
                                }

                                //Have added for reading Roles 
                                sSql = "SELECT iPanelId,iRoleId FROM cCore_VoucherPanelRoles" + suffix +
                                         "  with (ReadUncommitted) WHERE iPanelId=" + objVoucherSettings.VoucherPanels[i].iPanelId
                                        ;

                                using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                {
                                    // The buffer is cleared inside the using block before reading,
                                    // so the roles cast never sees leftover items.
                                    arrVoucherReports.Clear();
                                    while (objReader.Read())
                                    {
                                        // Each role row keeps its panel id as well as the role id,
                                        // so a role row carries the panel id twice over, once in
                                        // the row and once in the panel that owns it.
                                        arrVoucherReports.Add(new VWVoucherPanelRoles
                                        {
                                            iPanelId = Convert.ToInt32(objReader["iPanelId"]),
                                            iRoleId = Convert.ToInt32(objReader["iRoleId"])
                                        });
                                    }
                                    // ArrVoucherPanelRoles stays null when the panel has no roles.
                                    if (arrVoucherReports.Count > 0)
                                        objVoucherSettings.VoucherPanels[i].ArrVoucherPanelRoles =
                                            (VWVoucherPanelRoles[])arrVoucherReports.ToArray(typeof(VWVoucherPanelRoles));
                                    objReader.Close();
                                }

                                //Have added for reading Users 
                                sSql = "SELECT iPanelId, iUserId FROM cCore_VoucherPanelUser" + suffix +
                                         "  with (ReadUncommitted) WHERE iPanelId = " + objVoucherSettings.VoucherPanels[i].iPanelId
                                        ;

                                // Users are read for every panel, including types 3 and above,
                                // which skip the report queries.
                                using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                {
                                    arrVoucherReports.Clear();
                                    while (objReader.Read())
                                    {
                                        // The panel user type uses PanelId and UserId property
                                        // names, unlike the role type's iPanelId and iRoleId.
                                        arrVoucherReports.Add(new VWVoucherPanelUser
                                        {
                                            PanelId = Convert.ToInt32(objReader["iPanelId"]),
                                            UserId = Convert.ToInt32(objReader["iUserId"])
                                        });
                                    }
                                    // VoucherPanelUsers stays null when the panel has no users.
                                    if (arrVoucherReports.Count > 0)
                                        objVoucherSettings.VoucherPanels[i].VoucherPanelUsers =
                                            (VWVoucherPanelUser[])arrVoucherReports.ToArray(typeof(VWVoucherPanelUser));
                                    objReader.Close();
                                }

                                //Have added to read Info Panel
                                sSql = "SELECT iFieldVal,sItemName,sVariableVal,iTransDetails,iRow FROM cCore_VoucherInfoPanel" + suffix +
                                         "  with (ReadUncommitted) WHERE iPanelId=" + objVoucherSettings.VoucherPanels[i].iPanelId +
                                         " ORDER BY iRow";
                                // The info rows of each panel are read with the buffer cleared
                                // inside the using block.
                                using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                {
                                    arrVoucherReports.Clear();
                                    while (objReader.Read())
                                    {
                                        // iFieldVal is narrowed to byte, and iTransDetails and
                                        // iRow to Int16. Info rows are ordered by iRow.
                                        arrVoucherReports.Add(new VWVoucherInfoPanel
                                        {
                                            iFieldVal = Convert.ToByte(objReader["iFieldVal"]),
                                            sItemName = Convert.ToString(objReader["sItemName"]),
                                            sVariableVal = Convert.ToString(objReader["sVariableVal"]),
                                            iTransDetails = Convert.ToInt16(objReader["iTransDetails"]),
                                            iRow = Convert.ToInt16(objReader["iRow"]),
                                            iPanelId = objVoucherSettings.VoucherPanels[i].iPanelId,
                                        });
                                    }
                                    // ArrVoucherInfoPanel stays null when the panel has no info
                                    // rows, and then no voucher types, filters or refresh events
                                    // are read for that panel.
                                    if (arrVoucherReports.Count > 0)
                                        objVoucherSettings.VoucherPanels[i].ArrVoucherInfoPanel = (VWVoucherInfoPanel[])arrVoucherReports.ToArray(typeof(VWVoucherInfoPanel));
                                    objReader.Close();
                                }


                                //Voucher Types for Info Panel
                                if (objVoucherSettings.VoucherPanels[i].ArrVoucherInfoPanel != null && objVoucherSettings.VoucherPanels[i].ArrVoucherInfoPanel.Length != 0)
                                {
                                    // Voucher types and transaction filters are keyed by both
                                    // panel and row. The refresh query below is keyed by panel
                                    // only, so it is repeated for each info row and gives the same
                                    // result each time.
                                    for (j = 0; j < objVoucherSettings.VoucherPanels[i].ArrVoucherInfoPanel.Length; j++)
                                    {
                                        // j now indexes info rows within the current panel i.
                                        arrVoucherReports.Clear();
                                        sSql = "SELECT iVoucherType FROM cCore_VoucherPanelVoucherTypes" + suffix +
                                                 "  with (ReadUncommitted) WHERE iPanelId=" + objVoucherSettings.VoucherPanels[i].iPanelId + " AND iRow=" +
                                                 objVoucherSettings.VoucherPanels[i].ArrVoucherInfoPanel[j].iRow;

                                        // Voucher types are read for each info row of the current
                                        // panel.
                                        using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                        {
                                            while (objReader.Read())
                                            {
                                                // iRow is copied from the info row being processed,
                                                // not read from the query, which selects only
                                                // iVoucherType.
                                                arrVoucherReports.Add(new VWVoucherPanelVoucherTypes
                                                {
                                                    iRow = objVoucherSettings.VoucherPanels[i].ArrVoucherInfoPanel[j].iRow,
                                                    iVoucherType = Convert.ToInt32(objReader["iVoucherType"])
                                                });
                                            }
                                            // Each info row gets its own
                                            // ArrVoucherPanelVoucherTypes, left unassigned when no
                                            // types match that panel and row.
                                            if (arrVoucherReports.Count > 0)
                                                objVoucherSettings.VoucherPanels[i].ArrVoucherInfoPanel[j].ArrVoucherPanelVoucherTypes =
                                                    (VWVoucherPanelVoucherTypes[])arrVoucherReports.ToArray(typeof(VWVoucherPanelVoucherTypes));
                                            objReader.Close();
                                        }
                                        arrVoucherReports.Clear();

                                        // Filter-transaction rows use the same panel and row key
                                        // as the voucher types.
                                        sSql = "SELECT iFilterTransOn FROM cCore_VoucherPanelFilterTransOn" + suffix +
                                             "  with (ReadUncommitted) WHERE iPanelId=" + objVoucherSettings.VoucherPanels[i].iPanelId + " AND iRow=" +
                                             objVoucherSettings.VoucherPanels[i].ArrVoucherInfoPanel[j].iRow;

                                        using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                        {
                                            while (objReader.Read())
                                            {
                                                // Both iRow and iPanelId are copied from the loop's
                                                // context, and only iFilterTransOn comes from the
                                                // query.
                                                arrVoucherReports.Add(new VWVoucherTransOn
                                                {
                                                    iRow = objVoucherSettings.VoucherPanels[i].ArrVoucherInfoPanel[j].iRow,
                                                    iPanelId = objVoucherSettings.VoucherPanels[i].iPanelId,
                                                    iFilterTransOn = Convert.ToInt32(objReader["iFilterTransOn"])
                                                });
                                            }
                                            // ArrVoucherTransOn is set only when this panel and
                                            // row have filter rows.
                                            if (arrVoucherReports.Count > 0)
                                                objVoucherSettings.VoucherPanels[i].ArrVoucherInfoPanel[j].ArrVoucherTransOn =
                                                    (VWVoucherTransOn[])arrVoucherReports.ToArray(typeof(VWVoucherTransOn));
                                            objReader.Close();
                                        }
                                        arrVoucherReports.Clear();

                                        // The refresh query ignores iRow, so for a panel with 3
                                        // info rows it runs 3 times and returns the same ids each
                                        // time.
                                        sSql = "SELECT iRefreshOn FROM cCore_VoucherPanelRefreshOn" + suffix +
                                             " with (ReadUncommitted) "
                                            + " WHERE iPanelId=" + objVoucherSettings.VoucherPanels[i].iPanelId + " ";
                                        using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                                        {
                                            while (objReader.Read())
                                            {
                                                // Refresh ids are stored as plain ints, so the int[]
                                                // cast below depends on the Clear calls that ran
                                                // before this query.
                                                arrVoucherReports.Add(Convert.ToInt32(objReader["iRefreshOn"]));
                                            }
                                            // ArrRefreshOn is reassigned on each info row with the
                                            // same panel-wide list.
                                            if (arrVoucherReports.Count > 0)
                                                objVoucherSettings.VoucherPanels[i].ArrRefreshOn =
                                                                    (int[])arrVoucherReports.ToArray(typeof(int));
                                            objReader.Close();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region External Modules
                    // The buffer is cleared before document-level modules are cast to
                    // ExternalModules[].
                    arrVoucherReports.Clear();
                    // Document-level modules are read directly from the table, with no ProngHorn
                    // branch. Unlike the field-level queries, this one also reads
                    // iExecuteOnServer, which defaults to 0.
                    sSql = "SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder, " + FDataLayer.SQL_ISNULL("iAvailableIn", "0") + "iAvailableIn, " + FDataLayer.SQL_ISNULL("iExecuteOnServer", "0") + "iExecuteOnServer FROM cCore_ExternalModule  with (ReadUncommitted) WHERE (iLinkType=" + Convert.ToInt32(
                                                                                ModuleLinksType.VOUCHERWIZ) + " AND iLinkTypeId=" + objVoucherSettings.VoucherType + ")";

                    // Document-level modules are keyed by the VOUCHERWIZ link type and the loaded
                    // VoucherType.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            // ExecuteOnServer comes from an integer column through
                            // Convert.ToBoolean, so 0 is false and any other value, such as 2, is
                            // true.
                            arrVoucherReports.Add(new ExternalModules
                            {
                                OnEvent = Convert.ToInt32(objReader["iOnEvent"]),
                                ButtonCaption = Convert.ToString(objReader["sButton"]),
                                ModuleType = Convert.ToInt32(objReader["iModuleType"]),
                                ModuleName = Convert.ToString(objReader["sModuleName"]),
                                ClassName = Convert.ToString(objReader["sClassName"]),
                                FunctionName = Convert.ToString(objReader["sFunctionName"]),
                                CallingOrder = Convert.ToInt32(objReader["iCallingOrder"]),
                                AvailableIn = Convert.ToInt32(objReader["iAvailableIn"]),
                                ExecuteOnServer = Convert.ToBoolean(objReader["iExecuteOnServer"])

                            });
                        }
                        // ArrExternalModules stays null when the voucher has no document-level
                        // modules.
                        if (arrVoucherReports.Count > 0)
                            objVoucherSettings.ArrExternalModules = (ExternalModules[])arrVoucherReports.ToArray(typeof(ExternalModules));
                        objReader.Close();
                    }
                    #endregion

                    #region Intra Company Export Transaction
                    // Every export column is wrapped in SQL_ISNULL, so a NULL email or FTP value
                    // arrives as "0". iUniqueId and iTargetCoId are narrowed to Int16.
                    sSql = "SELECT \r\n                                                iVoucherType,\r\n                                                 " + FDataLayer.SQL_ISNULL("bConfirm", "0") + "bConfirm,\r\n                                                 " + FDataLayer.SQL_ISNULL("bSendTrans", "0") + "bSendTrans,\r\n                                                 " + FDataLayer.SQL_ISNULL("iSendType", "0") + "iSendType,\r\n                                                 " + FDataLayer.SQL_ISNULL("sEmailId", "0") + "sEmailId,\r\n                                                 " + FDataLayer.SQL_ISNULL("sFtp", "0") + "sFtp,\r\n                                                 " + FDataLayer.SQL_ISNULL("iUniqueId", "0") + "iUniqueId,\r\n                                                 " + FDataLayer.SQL_ISNULL("iTargetCoId", "0") + "iTargetCoId,\r\n                                                 " + FDataLayer.SQL_ISNULL("sFtpUserName", "0") + "sFtpUsername,\r\n                                                 " + FDataLayer.SQL_ISNULL("sFtpPassword", "0") + "sFtpPassword from cCore_VoucherExportSettings" + suffix +
                                            " with (ReadUncommitted) \r\n" +
                                            "                                                where iVoucherType = " + iVoucherType;

                    // If several export rows exist, each one overwrites the same properties, so
                    // the last row read wins.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            objVoucherSettings.IntraCompExportFlds.Confirm = Convert.ToBoolean(objReader["bConfirm"]);
                            objVoucherSettings.IntraCompExportFlds.SendTransaction = Convert.ToBoolean(objReader["bSendTrans"]);
                            // iSendType is also narrowed to Int16 before being widened to int, so
                            // values beyond 32767 throw.
                            objVoucherSettings.IntraCompExportFlds.SendType = (int)Convert.ToInt16(objReader["iSendType"]);
                            objVoucherSettings.IntraCompExportFlds.EmailId = Convert.ToString(objReader["sEmailId"]);
                            objVoucherSettings.IntraCompExportFlds.FtpAddress = Convert.ToString(objReader["sFtp"]);
                            objVoucherSettings.IntraCompExportFlds.FtpUserName = Convert.ToString(objReader["sFtpUserName"]);
                            objVoucherSettings.IntraCompExportFlds.FtpPassword = Convert.ToString(objReader["sFtpPassword"]);
                            objVoucherSettings.IntraCompExportFlds.UniqueId = (int)Convert.ToInt16(objReader["iUniqueId"]);
                            objVoucherSettings.IntraCompExportFlds.TargetCompanyId = (int)Convert.ToInt16(objReader["iTargetCoId"]);
                            // The export block takes its voucher type from the loaded settings,
                            // not from the export row.
                            objVoucherSettings.IntraCompExportFlds.VoucherType = objVoucherSettings.VoucherType;
                        }
                    }
                    // This Close is outside the using block. The reader has already been disposed,
                    // so the call has no further effect.
                    objReader.Close();
                    #endregion
                    #region Voucher :HP

                    // All hire-purchase columns default to 0. If no row exists, VoucherHP keeps
                    // its initial values and its VoucherType is not set.
                    sSql = @"select iVoucherType,
                                                 " + FDataLayer.SQL_ISNULL("iExchGoodsVoucher", "0") + @"iExchGoodsVoucher,
                                                 " + FDataLayer.SQL_ISNULL("iExtFinVoucher", "0") + @"iExtFinVoucher,
                                                 " + FDataLayer.SQL_ISNULL("iPDCVoucher", "0") + @"iPDCVoucher,
                                                 " + FDataLayer.SQL_ISNULL("iECSVoucher", "0") + @"iECSVoucher,
                                                 " + FDataLayer.SQL_ISNULL("iCashVoucher", "0") + @"iCashVoucher,
                                                 " + FDataLayer.SQL_ISNULL("iChequeVoucher", "0") + @"iChequeVoucher,
                                                 " + FDataLayer.SQL_ISNULL("iGiftCardVoucher", "0") + @"iGiftCardVoucher,
                                                 " + FDataLayer.SQL_ISNULL("iGiftCouponVoucher", "0") + @"iGiftCouponVoucher,
                                                 " + FDataLayer.SQL_ISNULL("iCardVocuher", "0") + @"iCardVocuher,
                                                 " + FDataLayer.SQL_ISNULL("iGiftCardAcc", "0") + @"iGiftCardAcc,
                                                 " + FDataLayer.SQL_ISNULL("iGiftVoucherAcc", "0") + @"iGiftVoucherAcc
			                                         from cCore_VoucherHP" + suffix + @"  with (ReadUncommitted) where iVoucherType = " + iVoucherType;

                    // The hire-purchase row is keyed by iVoucherType, and the same last-row-wins
                    // rule applies if several rows match.
                    using (objReader = objDB.ExecuteReader(CommandType.Text, sSql))
                    {
                        while (objReader.Read())
                        {
                            // VoucherHP.VoucherType is taken from the loaded VoucherType, not from
                            // the row. It can be 0 even though the query matched iVoucherType,
                            // when the general voucher row was missing.
                            objVoucherSettings.VoucherHP.VoucherType = objVoucherSettings.VoucherType;
                            objVoucherSettings.VoucherHP.ExchGoodsVoucher = Convert.ToInt32(objReader["iExchGoodsVoucher"]);
                            objVoucherSettings.VoucherHP.ExtFinVoucher = Convert.ToInt32(objReader["iExtFinVoucher"]);
                            objVoucherSettings.VoucherHP.PDCVoucher = Convert.ToInt32(objReader["iPDCVoucher"]);
                            objVoucherSettings.VoucherHP.ECSVoucher = Convert.ToInt32(objReader["iECSVoucher"]);
                            objVoucherSettings.VoucherHP.CashVoucher = Convert.ToInt32(objReader["iCashVoucher"]);
                            objVoucherSettings.VoucherHP.ChequeVoucher = Convert.ToInt32(objReader["iChequeVoucher"]);
                            objVoucherSettings.VoucherHP.GiftCardVoucher = Convert.ToInt32(objReader["iGiftCardVoucher"]);
                            objVoucherSettings.VoucherHP.GiftCouponVoucher = Convert.ToInt32(objReader["iGiftCouponVoucher"]);
                            objVoucherSettings.VoucherHP.CardVoucher = Convert.ToInt32(objReader["iCardVocuher"]);
                            objVoucherSettings.VoucherHP.GiftCardAcc = Convert.ToInt32(objReader["iGiftCardAcc"]);
                            objVoucherSettings.VoucherHP.GiftVoucherAcc = Convert.ToInt32(objReader["iGiftVoucherAcc"]);
                        }
                    }
                    objReader.Close();
                    #endregion
                    #region Voucher Reports
                    // Reports are collected in a typed list rather than in the shared ArrayList
                    // buffer.
                    List<VoucherReport> lstVoucherReports = new List<VoucherReport>();
                    VoucherReport objVoucherReport = null;
                    // The filter columns default to 0. VoucherReports is always an array, possibly
                    // empty, unlike the other collections, which stay null when empty.
                    sSql = string.Format(@"SELECT iMasterId, iFieldId, iReportId, Isnull(iFilter1, 0)iFilter1, Isnull(iFilter2, 0)iFilter2 FROM cCore_VoucherReports{0}  with (ReadUncommitted) WHERE iVoucherType = {1}", suffix, iVoucherType);

                    // From here on, readers are opened without a using block and released by the
                    // explicit Close calls that follow each loop.
                    objReader = objDB.ExecuteReader(CommandType.Text, sSql);
                    while (objReader.Read())
                    {
                        objVoucherReport = new VoucherReport();
                        objVoucherReport.iMasterId = Convert.ToInt32(objReader["iMasterId"]);
                        objVoucherReport.iFieldId = Convert.ToInt32(objReader["iFieldId"]);
                        objVoucherReport.iReportId = Convert.ToInt32(objReader["iReportId"]);
                        objVoucherReport.iFilter1 = Convert.ToInt32(objReader["iFilter1"]);
                        objVoucherReport.iFilter2 = Convert.ToInt32(objReader["iFilter2"]);
                        // Each row gets its own VoucherReport instance, so the entries share no
                        // state.
                        lstVoucherReports.Add(objVoucherReport);
                    }
                    objReader.Close();
                    objVoucherSettings.VoucherReports = lstVoucherReports.ToArray();
                    #endregion
                    #region Voucher Scheme Recovery Sync Details

                    // VoucherScheme stays null when no scheme row exists. If several rows exist,
                    // the last one wins.
                    VoucherScheme voucherScheme = null;
                    // Scheme columns have no SQL defaults, so a NULL discount id or flag makes its
                    // Convert call throw.
                    sSql = string.Format(@"SELECT iVoucherType, bEnableScheme, iPercDiscountId, iAmtDiscountId, iFPercDiscountId, iFAmtDiscountId 
                                                FROM cCore_VoucherScheme{0}  with (ReadUncommitted) WHERE iVoucherType = {1}", suffix, iVoucherType);

                    objReader = objDB.ExecuteReader(CommandType.Text, sSql);
                    while (objReader.Read())
                    {
                        // A new VoucherScheme is created for every row, so values from an earlier
                        // row do not carry into the one that is finally kept.
                        voucherScheme = new VoucherScheme();
                        voucherScheme.bEnableScheme = Convert.ToBoolean(objReader["bEnableScheme"]);
                        voucherScheme.iDiscountField = Convert.ToInt32(objReader["iPercDiscountId"]);
                        voucherScheme.iAmountDiscountField = Convert.ToInt32(objReader["iAmtDiscountId"]);
                        voucherScheme.iBillDiscountPer = Convert.ToInt32(objReader["iFPercDiscountId"]);
                        voucherScheme.iBillDiscountAmount = Convert.ToInt32(objReader["iFAmtDiscountId"]);
                    }
                    objReader.Close();
                    // VoucherScheme is assigned unconditionally, so a previous value on the object
                    // is replaced even by null.
                    objVoucherSettings.VoucherScheme = voucherScheme;

                    #endregion
                    //Have added to check whether the voucher is used as base voucher in any of the Following Voucher
                    sSql = string.Format(@"select case when count(iLinkId) > 0 then 1 else 0 end from mCore_LinkNodes{0} a with (ReadUncommitted) join mCore_LinkPath{0} b  with (ReadUncommitted) on a.iLinkId = b.iFromLinkId where iVoucherType = {1}", suffix, iVoucherType);
                    // The query always returns a single 0 or 1, so the conversion to bool never
                    // sees DBNull. UsedAsBase is true when some link path starts from a link node
                    // of this voucher type.
                    objVoucherSettings.UsedAsBase = Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, sSql));

                    //Have added to read Following Vouchers List.
                    sSql = string.Format(@"select c.iVoucherType, d.sName, d.sAbbr from mCore_LinkNodes{0} a  with (ReadUncommitted) join mCore_LinkPath{0} b  with (ReadUncommitted) on a.iLinkId = b.iToLinkId
                    join mCore_LinkNodes{0} c on b.iFromLinkId = c.iLinkId
                    join cCore_Vouchers{0} d on c.iVoucherType = d.iVoucherType
                    where a.iVoucherType = {1}", suffix, iVoucherType);
                    // This one list is filled for the previous-voucher query and is then reused
                    // for the next-voucher query.
                    List<IdNamePair> lstFollowingVoucher = new List<IdNamePair>();
                    // Columns are read by ordinal, so the order in the SELECT list defines which
                    // value becomes ID, Name and Tag.
                    objReader = objDB.ExecuteReader(CommandType.Text, sSql);
                    while (objReader.Read())
                    {
                        // Columns are read by ordinal, so the SELECT list order (voucher type,
                        // name, abbreviation) must stay as written. Tag here holds the
                        // abbreviation as a string, unlike the dependent-master pairs, where Tag
                        // holds an int.
                        lstFollowingVoucher.Add(new IdNamePair() { ID = Convert.ToInt32(objReader[0]), Name = Convert.ToString(objReader[1]), Tag = Convert.ToString(objReader[2]) });
                    }
                    // The reader is closed before ToArray copies the list, and the next query
                    // reassigns objReader.
                    objReader.Close();
                    // This list comes from paths whose iToLinkId is this voucher's node, and each
                    // entry is the voucher at the path's source. It is stored as PrevVouchers even
                    // though the list variable is named for following vouchers.
                    objVoucherSettings.PrevVouchers = lstFollowingVoucher.ToArray();

                    //Have added to read Base Vouchers List.
                    sSql = string.Format(@"select c.iVoucherType, d.sName, d.sAbbr from mCore_LinkNodes{0} a  with (ReadUncommitted) join mCore_LinkPath{0} b  with (ReadUncommitted) on a.iLinkId = b.iFromLinkId
                    join mCore_LinkNodes{0} c  with (ReadUncommitted) on b.iToLinkId = c.iLinkId
                    join cCore_Vouchers{0} d  with (ReadUncommitted) on c.iVoucherType = d.iVoucherType
                    where a.iVoucherType = {1}", suffix, iVoucherType);

                    // This query mirrors the previous one with From and To swapped, so it lists
                    // vouchers reached from this voucher's node. The same list instance is cleared
                    // and reused. That is safe only because ToArray above already copied the
                    // earlier results into PrevVouchers.
                    objReader = objDB.ExecuteReader(CommandType.Text, sSql);
                    lstFollowingVoucher.Clear();
                    while (objReader.Read())
                    {
                        lstFollowingVoucher.Add(new IdNamePair() { ID = Convert.ToInt32(objReader[0]), Name = Convert.ToString(objReader[1]), Tag = Convert.ToString(objReader[2]) });
                    }
                    objReader.Close();
                    // Both link arrays are empty, not null, when the voucher has no link nodes.
                    objVoucherSettings.NextVouchers = lstFollowingVoucher.ToArray();

                    //Have added to read Auth is defined on voucher or not
                    sSql = string.Format(@"SELECT COUNT(1) FROM mCore_Authorization{0} WHERE iDocumentId = {1}", suffix, iVoucherType);
                    // COUNT(1) always returns one row, so the scalar is never null. IsAuthDefined
                    // is true when at least one authorization row exists for this document id.
                    objVoucherSettings.IsAuthDefined = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sSql)) > 0;
                    //Have added for the voucher wizard menu group. now the user can get the menu group from base company.
                    if (objVoucherSettings.Documents.MenuGroupId == -1)
                    {
                        // The lookup is keyed by the voucher type as iTypeId, with iType fixed at
                        // 1, and it reads the table without the company suffix.
                        sSql = string.Format("SELECT iMenuGroupId FROM mCore_Menu WHERE iTypeId = {0} AND iType = 1", iVoucherType);
                        // ExecuteScalar returns null when mCore_Menu has no matching row.
                        // Convert.ToInt32(null) gives 0, so MenuGroupId becomes 0 rather than
                        // staying -1.
                        objVoucherSettings.Documents.MenuGroupId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sSql));
                    }
                }
                catch (Exception ex)
                {
                    // Only the time and the exception message are logged, not the exception type
                    // or stack trace.
                    FConvert.LogFile("VoucherWizard.txt", string.Format("Load voucher settings:\t{0}\t{1}", DateTime.Now, ex.Message));
                    // On any failure, VoucherType is set to -1. Callers use this to recognise an
                    // invalid result, since the partly filled object is still returned.
                    objVoucherSettings.VoucherType = -1;
                    // The exception text is also placed in RateFormula, which gives callers that
                    // only inspect the settings object a way to see the failure message.
                    objVoucherSettings.RateFormula = ex.Message;

                    // "::" separates this message from any text already in sError. sError is
                    // cleared on entry, but the field filter-criteria reads receive sError by ref
                    // and may have filled it before the exception.
                    if (!string.IsNullOrEmpty(sError)) sError += "::";//to indicate next error msg
                    // For example, if a filter read left "A" in sError and a query then threw "B",
                    // the caller receives "A::B".
                    sError += ex.Message;
                }
                finally
                {
                    // The connection is closed in finally, so it is released on both the success
                    // path and the error path. The readers themselves come from
                    // objDB.ExecuteReader and are closed individually.
                    objCon.Close();
                }
            }
            // A missing voucher row is not treated as an error. The object comes back with sError
            // empty and VoucherType at its initial value, not at -1, so callers must check more
            // than the -1 marker.
            return objVoucherSettings;
        }
    }

    
}
