/*
 * Builds, for one document type, the ordered array of field definitions used by a voucher screen:
 * fixed header fields, account and master fields, body columns, user-defined fields and, depending
 * on DocFldType, grid-only or session-only extras. It first gathers company preferences and the
 * document's own settings, each from the ProngHorn socket when that source is enabled, or
 * otherwise from the company's preference and voucher tables. It then walks a fixed series of
 * blocks, and each block appends fields that take the next iFieldOrder. User-defined fields from
 * GetExtraFields are split by flag bits into header, body, positioned and posting groups, which
 * are spliced in at set points. A failure in a guarded query stores its message in
 * m_strCatchException and makes the method return null.
 */
using System;
using System.Collections.Generic;
using Focus.Common;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.TranSettings.DataStructs;
using FilterCriteria = Focus.Masters.DataStructs.FilterCriteria;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using System.Linq;
using Focus.DataLayer;
using Focus.Pronghorn.BL;


namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        /// <summary>
        /// Builds the ordered list of header, body and footer field definitions for one document
        /// type. Each added field takes the next iFieldOrder, so the order of the blocks below is
        /// the order the fields appear in. Any caught exception sets m_strCatchException and
        /// returns null instead of a partial list.
        /// </summary>
        private VWVoucherFields[] GetDocFieldsInernal(int iVoucherType, int iCompId, DocFieldsType DocFldType, int iLoginId, int iLanguageId)
        {
            // Set true in the links block the first time a base document is found, and read only
            // by the session fields at the very end of the method.
            bool bBaseLinkRemarksFieldReq = false;
            // Filled from the document's master list by iPos: arrHeaderTags takes position 0 and
            // arrBodyTags takes position 1. Each is set back to null once its loop has run.
            IdNamePair[] arrHeaderTags = null, arrBodyTags = null;
            // A new object is assigned before each field is set up, so reusing this variable does
            // not touch fields already in the list. The few lines that edit tgSourceFld right
            // after adding it rely on the reverse, and change the list entry itself.
            VWVoucherFields tgSourceFld = null;
            // These user-defined field arrays are subsets of what GetExtraFields returns, chosen
            // by VTFIELDFLAG bits carried in each field's iFieldId. loFooterValueUDF is built only
            // for body-grid requests.
            VWVoucherFields[] loBodyUDF = null;
            VWVoucherFields[] loFooterUDF = null;
            VWVoucherFields[] loFooterValueUDF = null;
            VWVoucherFields[] loPostingUDF = null;
            // Fields are appended in display order, and nothing sorts them before the return. The
            // order of the blocks in this method is therefore the order the caller receives.
            List<VWVoucherFields> lfResult = new List<VWVoucherFields>();

            // One Database object for the company serves every query in the method.
            Database db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            System.Data.IDataReader loReader = null;
            System.Data.Common.DbCommand dbCommand = null;
            string sqlText = null;
            // The rate and quantity formulas start empty. They become text only for sales-group
            // types, where they are preloaded into the Rate and Quantity columns.
            string lsRateFormula = string.Empty;
            string lsQtyFormula = string.Empty;
            // These are the document's inventory and misc flag words. Most header settings below
            // are single bits tested against one of them.
            UInt64 lnInvFlags = 0, lnMiscFlags = 0;
            byte lnBatchPick = 0, lnReserveStock = 0;
            byte lnCurrencyPos = 0, lnDueDate = 0;
            bool bUpdateFA = false, bInputExchRate = false, bUpdateInvCanBeChanged = false, bAccInLine = false, lbUpdateInv = false;
            bool bNoItem = false, lbHideField = false, bDateReadOnly = false, lb_InputForPmt = false;
            bool lbHideAmount = false, lbHideAmountForUsers = false, bNoAccountRestriction = false, bNoPartyRestriction = false;
            bool bInputLCNo = false, bRevision = false;
            // The bill adjustment value is not tested here. It is passed on as iColMap on the
            // Reference field.
            int lnBillAdj = 0;
            short lnFieldOrder = 1;
            // bAcGot decides whether a header account field is added. Any of the account branches
            // sets it, and type 1022 clears it again.
            bool bAcGot = false;
            string lsFieldName = string.Empty;
            // nVouTypeForFilter is the document-type part of iVoucherType, kept by masking with
            // VTTYPE.DOC. The category flags below compare against it, but several later checks
            // (1022, 1023, the IsItSales(iVoucherType) calls) use the full iVoucherType, so the
            // two must not be swapped.
            short nVouTypeForFilter = (short)(iVoucherType & Convert.ToUInt16(VTTYPE.DOC));
            // Each category flag is a plain membership test on the masked type, and the lists
            // overlap. For example, 3328 is in both bSales and bInvoice, and 768 is in both
            // bPurchase and bInvoice, so later blocks can add fields for more than one category.
            bool bPurchase = nVouTypeForFilter == 768 || nVouTypeForFilter == 6400 || nVouTypeForFilter == 2304 || nVouTypeForFilter == 8192
                || nVouTypeForFilter == 2560 || nVouTypeForFilter == 1280 || nVouTypeForFilter == 8960 || nVouTypeForFilter == 9216;
            // The production order fields further down use these four types plus 2816, which is
            // not in this list.
            bool bProduction = nVouTypeForFilter == 6656 || nVouTypeForFilter == 1024 || nVouTypeForFilter == 6912 || nVouTypeForFilter == 1536;
            bool bSales = nVouTypeForFilter == 3328 || nVouTypeForFilter == 1792 || nVouTypeForFilter == 5632 || nVouTypeForFilter == 7424
                || nVouTypeForFilter == 6144 || nVouTypeForFilter == 12032 || nVouTypeForFilter == 11520 || nVouTypeForFilter == 11776;
            // bCashBank holds five types, but the multi-currency list and the four-type checks
            // further down leave 5120 out.
            bool bCashBank = nVouTypeForFilter == 4608 || nVouTypeForFilter == 4864 || nVouTypeForFilter == 5120 || nVouTypeForFilter == 7168 || nVouTypeForFilter == 5888;
            bool bJournal = nVouTypeForFilter == 3584 || nVouTypeForFilter == 8448 || nVouTypeForFilter == 3840 || nVouTypeForFilter == 4096
                || nVouTypeForFilter == 256 || nVouTypeForFilter == 4352 || nVouTypeForFilter == 8704;
            // bStock also includes every type that FConvert.IsItTransfer accepts, so transfer
            // documents go through the stock account and party rules.
            bool bStock = nVouTypeForFilter == 2048 || nVouTypeForFilter == 5376 || nVouTypeForFilter == 512 || FConvert.IsItTransfer(nVouTypeForFilter)
                || nVouTypeForFilter == 7936 || nVouTypeForFilter == 2816;
            // bInvoice decides the UpdateStock and RaiseReceipt header fields and is one of the
            // ways into the LC number check.
            bool bInvoice = nVouTypeForFilter == 3328 || nVouTypeForFilter == 1792 || nVouTypeForFilter == 768 || nVouTypeForFilter == 6400 || nVouTypeForFilter == 12032;

            /* Preference flags */
            bool bInputUnits = false, bAllowAltQty = false, bRMASupport = false, bRMAOnAltQty = false, bRMABeforeQuantity = false;
            bool bBatchBeforeQty = false, bEnableBatch = false, bExpDate = false, bMfgDate = false, bBatchRate = false;
            bool bShowBins = false, bHideBins = false, bDeptAppropriation = false, bReferenceBeforeAmount = false;
            bool bShowProductAlias = false, bProcessWise = false;
            int iInvTag = 0;
            int iFaTag = 0, iMandatoryTag1 = 0, iMandatoryTag2 = 0;
            byte lnProductionOptions = 0, lnRFID = 0;
            bool bIncludeAssets = false, bEnableSkid = false, bLocalExchange = false;
            byte btNomenclature = 0;
            AverageRateType averageRateType = AverageRateType.None;

            #region Load from preferences
            // Preferences come from one of two sources with the same meaning: the socket cache
            // when the company uses it with preferences enabled, or otherwise one combined query
            // on the company's preference table.
            if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetSocketFlag(iCompId).PreferenceEnabled)
            {
                // Each call asks for one category and field. Convert.ToBoolean treats any nonzero
                // value as true, so a stored 2 turns input units on just as 1 does.
                bInputUnits = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.Inventory), Convert.ToInt32(Inventory.InputUnits), iCompId));
                bAllowAltQty = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.Inventory), Convert.ToInt32(Inventory.AltUnits), iCompId));
                bShowProductAlias = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.Inventory), Convert.ToInt32(Inventory.ShowProductAlias), iCompId));
                // Convert.ToByte throws for a value outside 0 to 255. This branch has no try
                // block, so such a value reaches the caller as an exception.
                averageRateType = (AverageRateType)Convert.ToByte(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.Inventory), Convert.ToInt32(Inventory.AverageRateType), iCompId));
                bEnableBatch = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.InventoryBatch), Convert.ToInt32(InventoryBatch.EnableBatch), iCompId));
                bExpDate = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.InventoryBatch), Convert.ToInt32(InventoryBatch.CaptureExpDate), iCompId));
                bMfgDate = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.InventoryBatch), Convert.ToInt32(InventoryBatch.CaptureMfgDate), iCompId));
                bBatchRate = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.InventoryBatch), Convert.ToInt32(InventoryBatch.ShowBatchRate), iCompId));
                bRMABeforeQuantity = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.RMA), Convert.ToInt32(RMA.ShowRMAB4), iCompId));
                bRMASupport = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.RMA), Convert.ToInt32(RMA.RMASupport), iCompId));
                bRMAOnAltQty = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.RMA), Convert.ToInt32(RMA.RMAOnAltQty), iCompId));
                // The tag preferences hold master type ids, not switches. iInvTag and iFaTag are
                // later compared with the ids of the document's masters.
                iInvTag = ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.Tags), Convert.ToInt32(Tags.InvTagForGS), iCompId);
                iFaTag = ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.Tags), Convert.ToInt32(Tags.FATag), iCompId);
                bIncludeAssets = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.FixedAssets), Convert.ToInt32(FixedAssets.IncludeAssetsInPurchase), iCompId));
                bShowBins = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.Bins), Convert.ToInt32(Bins.ShowBinTrackingFields), iCompId));
                bEnableSkid = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.WMS), Convert.ToInt32(WMS.EnableSkid), iCompId));
                btNomenclature = Convert.ToByte(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.WMS), Convert.ToInt32(WMS.SkidNomenclature), iCompId));
                bLocalExchange = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.Miscelleneous), Convert.ToInt32(Miscelleneous.LocalCurrencyExchangeRate), iCompId));
                // The receivable and payable tags are master type ids. Each one that is above 0 is
                // later added to the list of mandatory masters.
                iMandatoryTag1 = ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.ARAP), Convert.ToInt32(ARAP.ReceivableTag), iCompId);
                iMandatoryTag2 = ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.ARAP), Convert.ToInt32(ARAP.PayableTag), iCompId);
                bProcessWise = Convert.ToBoolean(ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.MRP), Convert.ToInt32(DataStructs.MRP.ProcessWiseIssueReceipt), iCompId));
            }
            else
            {
                // Rows come back ordered by category and field. Each one is matched by category
                // and field id, so the order does not affect the result, and a missing row leaves
                // that flag at its default.
                sqlText = string.Format(@"select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId in ( {2}, {3}, {4}, {5} )  -- Input units, alt unit, Dis Product
                                        union all
                                        select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {6} and iFieldId in ( {7}, {8}, {9}, {10} ) -- Enable batch, exp. mfg
                                        union all 
                                        select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {11} and iFieldId in ( {12}, {13}, {14} )     -- RMA b4 qty, RMA support
                                        union all 
                                        select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {15} and iFieldId in ({16}, {17} )              -- Inv Tag, FA Tag
                                        union all 
                                        select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {18} and iFieldId = {19}              -- Include Assets in pur
                                        union all 
                                        select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {20} and iFieldId = {21}              -- Bins
                                        union all 
                                        select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {22} and iFieldId in ({23},{24})              -- WMS - Skid, nomenclature
                                        union all
                                        select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {25} and iFieldId = {26}              -- Misc local exchange
                                        union all
                                        select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {27} and iFieldId in ({28}, {29})              -- Misc local exchange
                                        -- Added By Sam Doe 15-03-2018
                                        union all
                                        select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {30} and iFieldId = {31}               --Allow User to Issues And Receive Process Wise
                                        order by 2, 3",
                    GetSuffix(iCompId),
                    (int)PreferenceCategories.Inventory, (int)Inventory.InputUnits, (int)Inventory.AltUnits, (int)Inventory.ShowProductAlias, (int)Inventory.AverageRateType,
                    (int)PreferenceCategories.InventoryBatch, (int)InventoryBatch.EnableBatch, (int)InventoryBatch.CaptureExpDate, (int)InventoryBatch.CaptureMfgDate, (int)InventoryBatch.ShowBatchRate,
                    (int)PreferenceCategories.RMA, (int)RMA.ShowRMAB4, (int)RMA.RMASupport, (int)RMA.RMAOnAltQty,
                    (int)PreferenceCategories.Tags, (int)Tags.InvTagForGS, (int)Tags.FATag,
                    (int)PreferenceCategories.FixedAssets, (int)FixedAssets.IncludeAssetsInPurchase,
                    (int)PreferenceCategories.Bins, (int)Bins.ShowBinTrackingFields,
                    (int)PreferenceCategories.WMS, (int)WMS.EnableSkid, (int)WMS.SkidNomenclature,
                    (int)PreferenceCategories.Miscelleneous, (int)Miscelleneous.LocalCurrencyExchangeRate,
                    (int)PreferenceCategories.ARAP, (int)ARAP.ReceivableTag, (int)ARAP.PayableTag,
                    (int)PreferenceCategories.MRP, (int)DataStructs.MRP.ProcessWiseIssueReceipt);

                // A failure anywhere in this read ends the whole method with null, before any
                // field has been built.
                try
                {
                    dbCommand = db.GetSqlStringCommand(sqlText);
                    loReader = db.ExecuteReader(dbCommand);
                    // Rows whose category or field id match no case below are read and ignored, so
                    // extra preference rows do no harm.
                    while (loReader.Read())
                    {
                        int nCategory = Convert.ToInt32(loReader["iCategory"]);
                        int nFieldId = Convert.ToInt32(loReader["iFieldId"]);
                        // Every value is read as an int first. Each case then narrows it to bool,
                        // byte or enum, as its flag needs.
                        int nValue = Convert.ToInt32(loReader["iValue"]);
                        switch ((PreferenceCategories)nCategory)
                        {
                            case PreferenceCategories.Inventory:
                                switch ((Inventory)nFieldId)
                                {
                                    case Inventory.InputUnits: bInputUnits = Convert.ToBoolean(nValue); break;
                                    case Inventory.AltUnits: bAllowAltQty = Convert.ToBoolean(nValue); break;
                                    case Inventory.ShowProductAlias: bShowProductAlias = Convert.ToBoolean(nValue); break;
                                    // This uses the same byte conversion as the socket branch, so
                                    // both sources give the same AverageRateType for the same
                                    // stored value.
                                    case Inventory.AverageRateType: averageRateType = (AverageRateType)Convert.ToByte(nValue); break;
                                }
                                break;
                            case PreferenceCategories.RMA:
                                switch ((RMA)nFieldId)
                                {
                                    case RMA.ShowRMAB4: bRMABeforeQuantity = Convert.ToBoolean(nValue); break;
                                    case RMA.RMASupport: bRMASupport = Convert.ToBoolean(nValue); break;
                                    case RMA.RMAOnAltQty: bRMAOnAltQty = Convert.ToBoolean(nValue); break;
                                }
                                break;
                            case PreferenceCategories.InventoryBatch:
                                switch ((InventoryBatch)nFieldId)
                                {
                                    case InventoryBatch.EnableBatch: bEnableBatch = Convert.ToBoolean(nValue); break;
                                    case InventoryBatch.CaptureExpDate: bExpDate = Convert.ToBoolean(nValue); break;
                                    case InventoryBatch.CaptureMfgDate: bMfgDate = Convert.ToBoolean(nValue); break;
                                    case InventoryBatch.ShowBatchRate: bBatchRate = Convert.ToBoolean(nValue); break;
                                }
                                break;
                            case PreferenceCategories.Tags:
                                switch ((Tags)nFieldId)
                                {
                                    // Tag preferences keep the stored int as a master type id,
                                    // with no conversion.
                                    case Tags.FATag: iFaTag = nValue; break;
                                    case Tags.InvTagForGS: iInvTag = nValue; break;
                                }
                                break;
                            case PreferenceCategories.FixedAssets:
                                switch ((FixedAssets)nFieldId)
                                {
                                    case FixedAssets.IncludeAssetsInPurchase: bIncludeAssets = Convert.ToBoolean(nValue); break;
                                }
                                break;
                            case PreferenceCategories.Bins:
                                switch ((Bins)nFieldId)
                                {
                                    case Bins.ShowBinTrackingFields: bShowBins = Convert.ToBoolean(nValue); break;
                                }
                                break;
                            case PreferenceCategories.WMS:
                                switch ((WMS)nFieldId)
                                {
                                    case WMS.EnableSkid: bEnableSkid = Convert.ToBoolean(nValue); break;
                                    // btNomenclature only chooses the caption of the Skid column
                                    // further down.
                                    case WMS.SkidNomenclature: btNomenclature = Convert.ToByte(nValue); break;
                                }
                                break;
                            case PreferenceCategories.Miscelleneous:
                                switch ((Miscelleneous)nFieldId)
                                {
                                    case Miscelleneous.LocalCurrencyExchangeRate: bLocalExchange = Convert.ToBoolean(nValue); break;
                                }
                                break;
                            case PreferenceCategories.ARAP:
                                switch ((ARAP)nFieldId)
                                {
                                    case ARAP.ReceivableTag: iMandatoryTag1 = Convert.ToInt32(nValue);
                                        break;
                                    case ARAP.PayableTag: iMandatoryTag2 = Convert.ToInt32(nValue);
                                        break;
                                }
                                break;
                            case PreferenceCategories.MRP:
                                switch ((DataStructs.MRP)nFieldId)
                                {
                                    // bProcessWise adds the mandatory SubProcess field right after
                                    // the production order number.
                                    case DataStructs.MRP.ProcessWiseIssueReceipt: bProcessWise = Convert.ToBoolean(nValue);
                                        break;
                                }
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // The message is kept in m_strCatchException for the caller, and the null
                    // result signals the failure.
                    m_strCatchException = e.Message;
                    return null;
                }
                finally
                {
                    // Closes the shared reader on both success and failure. The same loReader
                    // variable is reused by later queries.
                    if ((loReader != null) && !loReader.IsClosed)
                        loReader.Close();
                }
            }
            #endregion

            #region Batch rate captions
            // Both captions stay empty unless batch rate is on and a caption row exists. An empty
            // caption later drops its BatchRate1 or BatchRate2 column.
            string lsBatchRate1Caption = string.Empty;
            string lsBatchRate2Caption = string.Empty;
            if (bBatchRate)
            {
                // Captions are read only when batch rate is on, because they are used only in the
                // batch-rate block. A missing row leaves the caption empty.
                sqlText = string.Format(@"select iFieldId, sValue from cCore_PreferenceText{0} where iCategory = {1} and iFieldId in ({2}, {3})",
                    GetSuffix(iCompId),
                    (int)PreferenceCategories.InventoryBatch,
                    (int)InventoryBatch.BatchRateCaption1, (int)InventoryBatch.BatchRateCaption2);
                // This query runs outside any try block, so a failure here reaches the caller as
                // an exception rather than as a null result.
                loReader = db.ExecuteReader(System.Data.CommandType.Text, sqlText);
                while (loReader.Read())
                {
                    // Columns are read by position, in SELECT order: index 0 is iFieldId and index
                    // 1 is sValue.
                    switch ((InventoryBatch)Convert.ToInt32(loReader[0]))
                    {
                        case InventoryBatch.BatchRateCaption1: lsBatchRate1Caption = loReader[1].ToString(); break;
                        case InventoryBatch.BatchRateCaption2: lsBatchRate2Caption = loReader[1].ToString(); break;
                    }
                }
                loReader.Close();
            }
            #endregion

            #region Voucher settings
            // mstCust and loJson are used only when rules are attached to user-defined fields.
            // loJson is passed by ref to every GetRules call, so whatever one call leaves in it is
            // what the next call receives.
            MasterCustomization mstCust = new MasterCustomization();
            string loJson = string.Empty;
            // All of these document settings start as false, so a document type with no settings
            // row gets none of the optional fields they control.
            bool bReserve = false;
            bool bReleaseAllocation = false;
            bool bInvTagsInHeader = false;
            bool bVoucherBins = false;
            bool bEnableQC = false;
            bool bLocalExchRate = false;
            bool bMFcVcr = false;
            bool bUpdateBatch = false;
            // loVoucherDef is set only in the socket branch, and the SQL branch leaves it null.
            VoucherDef loVoucherDef = null;
            try
            {
                // Document settings come from the socket's voucher definition or from the
                // company's cCore_Vouchers row. Both branches fill the same locals, so every block
                // after this one works the same way for either source.
                if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetSocketFlag(iCompId).VoucherWizardEnabled)
                {
                    loVoucherDef = ProngHorn.LoadVoucherDefSocket(iVoucherType, iCompId);
                    // The integer settings are read through a VoucherDefInt cast, so the object
                    // the socket returns has to be of that type for these lines to succeed.
                    lnInvFlags = Convert.ToUInt64(((VoucherDefInt)loVoucherDef).iInvFlag);
                    lnMiscFlags = Convert.ToUInt64(((VoucherDefInt)loVoucherDef).iMiscFlag);
                    lnBatchPick = ((VoucherDefInt)loVoucherDef).iBatchPick;
                    lnReserveStock = ((VoucherDefInt)loVoucherDef).iReserveStock;
                    lnCurrencyPos = ((VoucherDefInt)loVoucherDef).iCurrencyPos;
                    lnDueDate = ((VoucherDefInt)loVoucherDef).iDueDate;
                    bUpdateFA = loVoucherDef.UpdateFA;
                    bAccInLine = loVoucherDef.AccInLine;
                    bInputExchRate = loVoucherDef.InputExchRate;
                    bUpdateInvCanBeChanged = loVoucherDef.UpdateInvCanBeChanged;
                    lbUpdateInv = loVoucherDef.UpdateInv;
                    lnBillAdj = ((VoucherDefInt)loVoucherDef).iARAPBillAdj;
                    lnProductionOptions = ((VoucherDefInt)loVoucherDef).iProdRateOpt;
                    // Only values above 1 turn on the Reserve column. A value of exactly 1 adds
                    // the MaxRelease column further down instead.
                    bReserve = lnReserveStock > 1;
                    // The header flags below are single bits of iInvFlag and iMiscFlag. They are
                    // decoded the same way in the socket branch and in the SQL branch, so a new
                    // bit has to be added to both.
                    bNoItem = (lnInvFlags & 128) != 0;
                    lbHideField = (lnInvFlags & 256) != 0;
                    // For example, iInvFlag 1284 is 1024 + 256 + 4. That sets lbHideAmount,
                    // lbHideField and bBatchBeforeQty and leaves every other inventory bit off.
                    lbHideAmount = (lnInvFlags & 1024) != 0;
                    lbHideAmountForUsers = (lnInvFlags & 2048) != 0;
                    bInvTagsInHeader = (lnInvFlags & 16384) != 0;
                    bHideBins = (lnInvFlags & 512) != 0;
                    bBatchBeforeQty = (lnInvFlags & 4) != 0;
                    // 67108864 is bit 26 of the inventory flags. It allows the ReleaseAlloc column
                    // after Quantity when the type permits release.
                    bReleaseAllocation = (lnInvFlags & 67108864) != 0;
                    bDeptAppropriation = (lnMiscFlags & 8) != 0;
                    bReferenceBeforeAmount = (lnMiscFlags & 32768) != 0;
                    bNoAccountRestriction = (lnMiscFlags & 512) != 0;
                    bNoPartyRestriction = (lnMiscFlags & 1024) != 0;
                    bDateReadOnly = (lnMiscFlags & 128) != 0;
                    lb_InputForPmt = (lnMiscFlags & 131072) != 0;
                    // 4194304 is bit 22. lbUpdateInv later forces this flag on as well.
                    bVoucherBins = (lnInvFlags & 4194304) != 0;
                    bInputLCNo = (lnMiscFlags & 1) != 0;
                    bRevision = (lnMiscFlags & 262144) != 0;
                    // Only an RFID value of exactly 1 adds an RFID column, and any other value
                    // leaves it out.
                    lnRFID = ((VoucherDefInt)loVoucherDef).iRFID;
                    bEnableQC = loVoucherDef.EnableQC;
                    bLocalExchRate = loVoucherDef.LocalExch;
                }
                else
                {
                    // Each column is built through FDataLayer.SQL_ISNULL with a default and is
                    // followed by its own name as the alias, so the reader can index every value
                    // by the plain column name.
                    sqlText = @"SELECT bInventory, " + FDataLayer.SQL_ISNULL("iDueDate", "0") + @"iDueDate, " +
                    FDataLayer.SQL_ISNULL("bUpdateFA", "0") + @"bUpdateFA, " + FDataLayer.SQL_ISNULL("bUpdateInv", "0") + @"bUpdateInv,
                                        " + FDataLayer.SQL_ISNULL("bAccInLine", "0") + @"bAccInLine, " + FDataLayer.SQL_ISNULL("iCurrencyPos", "0") + @"iCurrencyPos, "
                    + FDataLayer.SQL_ISNULL("bInputExchangeRate", "0") + @"bInputExchangeRate,
                                        " + FDataLayer.SQL_ISNULL("iReserveStock", "0") + @"iReserveStock, " + FDataLayer.SQL_ISNULL("iBatchPick", "0") + @"iBatchPick, "
                    + FDataLayer.SQL_ISNULL("bUpdateInvCanBeChanged", "0") + @"bUpdateInvCanBeChanged,
                                        " + FDataLayer.SQL_ISNULL("iInvFlag", "0") + @"iInvFlag, " + FDataLayer.SQL_ISNULL("iMiscFlag", "0") + @"iMiscFlag, " +
                    FDataLayer.SQL_ISNULL("iARAPBillAdj", "0") + @"iARAPBillAdj,"
                    + FDataLayer.SQL_ISNULL("iARAPOptions", "0") + @"iARAPOptions,
                                        " + FDataLayer.SQL_ISNULL("iProdRateOpt", "0") + @"iProdRateOpt, "
                    + FDataLayer.SQL_ISNULL("iReserveStock", "0") + @"iReserveStock, " + FDataLayer.SQL_ISNULL("iRFID", "0") + @"iRFID, " + FDataLayer.SQL_ISNULL("bEnableQC", "0") + @"bEnableQC, " +
                    FDataLayer.SQL_ISNULL("bRaiseProductionOrder", "0") + @"bRaiseProductionOrder,"
                    + FDataLayer.SQL_ISNULL("bDontRefreshRate", "0") + @"bDontRefreshRate, " + FDataLayer.SQL_ISNULL("bLocalExch", "0") + @"bLocalExch, " +
                    FDataLayer.SQL_ISNULL("bDontCheckCreditLimit", "0") + @"bDontCheckCreditLimit,
                                        " + FDataLayer.SQL_ISNULL("iPickEmailFrom", "-1") + @"iPickEmailFrom
                                        FROM cCore_Vouchers{0} WHERE iVoucherType={1}";

                    // {0} is the company table suffix and {1} the voucher type, so the WHERE picks
                    // the single row for this document type.
                    sqlText = string.Format(sqlText, GetSuffix(iCompId), iVoucherType);
                    dbCommand = db.GetSqlStringCommand(sqlText);
                    loReader = db.ExecuteReader(dbCommand);
                    // When the document type has no row, every setting keeps its default, and the
                    // method goes on with only the fields that need no setting.
                    if (loReader.Read())
                    {
                        lnInvFlags = Convert.ToUInt64(loReader["iInvFlag"]);
                        lnMiscFlags = Convert.ToUInt64(loReader["iMiscFlag"]);
                        lnBatchPick = Convert.ToByte(loReader["iBatchPick"]);
                        lnReserveStock = Convert.ToByte(loReader["iReserveStock"]);
                        lnCurrencyPos = Convert.ToByte(loReader["iCurrencyPos"]);
                        lnDueDate = Convert.ToByte(loReader["iDueDate"]);
                        bUpdateFA = Convert.ToBoolean(loReader["bUpdateFA"]);
                        bInputExchRate = Convert.ToBoolean(loReader["bInputExchangeRate"]);
                        bUpdateInvCanBeChanged = Convert.ToBoolean(loReader["bUpdateInvCanBeChanged"]);
                        bAccInLine = Convert.ToBoolean(loReader["bAccInLine"]);
                        lbUpdateInv = Convert.ToBoolean(loReader["bUpdateInv"]);
                        lnBillAdj = Convert.ToInt32(loReader["iARAPBillAdj"]);
                        lnProductionOptions = Convert.ToByte(loReader["iProdRateOpt"]);
                        bReserve = lnReserveStock > 1;
                        bNoItem = (lnInvFlags & 128) != 0;
                        lbHideField = (lnInvFlags & 256) != 0;
                        lbHideAmount = (lnInvFlags & 1024) != 0;
                        lbHideAmountForUsers = (lnInvFlags & 2048) != 0;
                        bInvTagsInHeader = (lnInvFlags & 16384) != 0;
                        bHideBins = (lnInvFlags & 512) != 0;
                        bBatchBeforeQty = (lnInvFlags & 4) != 0;
                        bReleaseAllocation = (lnInvFlags & 67108864) != 0;
                        bDeptAppropriation = (lnMiscFlags & 8) != 0;
                        bReferenceBeforeAmount = (lnMiscFlags & 32768) != 0;
                        bNoAccountRestriction = (lnMiscFlags & 512) != 0;
                        bNoPartyRestriction = (lnMiscFlags & 1024) != 0;
                        bDateReadOnly = (lnMiscFlags & 128) != 0;
                        lb_InputForPmt = (lnMiscFlags & 131072) != 0;
                        bVoucherBins = (lnInvFlags & 4194304) != 0;
                        bInputLCNo = (lnMiscFlags & 1) != 0;
                        bRevision = (lnMiscFlags & 262144) != 0;
                        lnRFID = Convert.ToByte(loReader["iRFID"]);
                        bEnableQC = Convert.ToBoolean(loReader["bEnableQC"]);
                        bLocalExchRate = Convert.ToBoolean(loReader["bLocalExch"]);
                    }
                    loReader.Close();
                    // The document's local exchange setting only counts when the company
                    // preference allows it. The socket branch above does not apply this check.
                    if (!bLocalExchange)
                    {
                        bLocalExchRate = false;
                    }
                }

                // Read after either branch so it works for both sources. Bit 27 (134217728) of the
                // inventory flags lets batches show even when the document does not update stock.
                bUpdateBatch = (lnInvFlags & 134217728) != 0;

                #region Document number, date and time
                // The three fixed header fields come first for every document type, before any
                // account or master field.
                tgSourceFld = new VWVoucherFields();
                // Resets the master type to 0 when the new field starts at -1, so these fixed
                // fields never carry -1.
                if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                // Field id 1 marks the document number. The ids in this method are fixed values
                // that identify a field, not positions, which are kept in iFieldOrder.
                tgSourceFld.iFieldId = 1;
                tgSourceFld.iDataTypeId = 0;
                tgSourceFld.sFieldName = "DocNo";
                tgSourceFld.sCaption = "DocNo";
                tgSourceFld.bMandatory = true;
                // lnFieldOrder starts at 1 and goes up by one for each field added, so DocNo is
                // always 1 and Date is always 2.
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                tgSourceFld.iFieldId = 2;
                tgSourceFld.iDataTypeId = 4;
                tgSourceFld.bBody = false;
                tgSourceFld.sFieldName = "Date";
                tgSourceFld.sCaption = "Date";
                tgSourceFld.bMandatory = true;
                // Read-only dates come from bit 7 (128) of the misc flags.
                tgSourceFld.bReadOnly = bDateReadOnly;
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                // Time sets its master type to 0 directly, instead of through the -1 check used by
                // the other fixed fields.
                tgSourceFld.iMasterTypeId = 0;
                tgSourceFld.iFieldId = 80;
                tgSourceFld.iDataTypeId = 5;
                tgSourceFld.bBody = false;
                tgSourceFld.sFieldName = "Time";
                tgSourceFld.sCaption = "Time";
                tgSourceFld.bMandatory = true;
                tgSourceFld.bHidden = true;
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                lfResult.Add(tgSourceFld);
                #endregion

                // arrMFC collects voucher types from the multi-currency preferences. It stays
                // empty for every type outside the four checked next.
                List<int> arrMFC = new List<int>();
                if (nVouTypeForFilter == 4864 || nVouTypeForFilter == 4608 || nVouTypeForFilter == 7168 || nVouTypeForFilter == 5888)
                {
                    if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetSocketFlag(iCompId).PreferenceEnabled)
                    {
                        // The loop bound of 7 matches "iFieldId < 7" in the SQL branch, so both
                        // sources read the same preference slots.
                        for (int i = 0; i < 7; i++)
                        {
                            // Each slot holds one value, and only values above 0 are kept in the
                            // list.
                            int iVal = ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.Multi_Currency), i, iCompId);
                            if (iVal > 0)
                            {
                                arrMFC.Add(iVal);
                            }
                        }
                    }
                    else
                    {
                        // The SQL branch reads the same seven slots and again keeps only the
                        // positive values.
                        sqlText = string.Format(@"select iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId < 7 ", GetSuffix(iCompId), (int)PreferenceCategories.Multi_Currency);
                        System.Data.IDataReader loReaderPref = db.ExecuteReader(System.Data.CommandType.Text, sqlText);
                        while (loReaderPref.Read())
                        {
                            int iVal = Convert.ToInt32(loReaderPref[0]);
                            if (iVal > 0)
                            {
                                arrMFC.Add(iVal);
                            }
                        }
                        loReaderPref.Close();
                    }
                }
                // A document type counts as a multi-currency voucher when its full iVoucherType
                // appears among the positive values of Multi_Currency preferences 0 to 6. That
                // list is only loaded for the four cash and bank types tested above, so every
                // other type leaves bMFcVcr false.
                if (arrMFC.Where(p => p == iVoucherType).ToArray().Length > 0)
                {
                    bMFcVcr = true;
                }

                #region Account fields
                // The bill reference flag covers two bits together (3145728 = bits 20 and 21).
                // Either one being set is enough.
                bool bBillRef = (lnMiscFlags & 3145728) != 0;
                // lnACFlag is built by OR-ing single bits and ends up as the field's AccTypes. It
                // stays 0 when the document lifts the account restriction.
                long lnACFlag = 0;
                int nAcFieldId = 0;
                string sFilter = string.Empty;
                AccountTypes loAccType = AccountTypes.None;
                // The three listed types get a plain Account field: no restriction bits are set,
                // and loAccType stays None.
                if (nVouTypeForFilter == 8448 || nVouTypeForFilter == 3840 || nVouTypeForFilter == 4096)
                {
                    bAcGot = true;
                    lsFieldName = "Account";
                    nAcFieldId = 4;
                }
                else if (bCashBank)
                {
                    bAcGot = true;
                    lsFieldName = "CashBankAC";
                    if (!bNoAccountRestriction)
                    {
                        if (bMFcVcr)
                            lnACFlag |= 1L << 39;
                        // Without multi-currency the cash or bank flags are 1 | 2 | (1L << 34) =
                        // 17179869187. A multi-currency voucher also adds 1L << 39, giving
                        // 566935683075.
                        lnACFlag |= 1L;
                        lnACFlag |= 2L;
                        lnACFlag |= 1L << 34;
                    }
                    nAcFieldId = 4;
                    loAccType = AccountTypes.CashOrBank;
                }
                else if ((((bInvoice || nVouTypeForFilter == 6144 || nVouTypeForFilter == 1280 || nVouTypeForFilter == 8960 || nVouTypeForFilter == 9216) | bProduction)
                    || nVouTypeForFilter == 5632 || nVouTypeForFilter == 2560 || nVouTypeForFilter == 11776 || nVouTypeForFilter == 7936)
                    && ((bUpdateFA | bBillRef) && !bAccInLine))
                {
                    // A header sales or purchase account needs the document to update accounts or
                    // use bill references, and not to take its account per line. When the account
                    // is per line, the body account block further down may add it instead.
                    bAcGot = true;
                    // The five listed types take SalesAC. Every other type reaching this branch,
                    // including the production ones, takes PurchaseAC.
                    lsFieldName = (nVouTypeForFilter == 3328 || nVouTypeForFilter == 1792 || nVouTypeForFilter == 5632 || nVouTypeForFilter == 6144 || nVouTypeForFilter == 11776)
                        ? "SalesAC" : "PurchaseAC";
                    if (!bNoAccountRestriction)
                    {
                        if (lsFieldName == "SalesAC")
                        {
                            lnACFlag |= 4L;
                            loAccType = AccountTypes.Sales;
                        }
                        else
                        {
                            if (bIncludeAssets)
                            {
                                lnACFlag |= 128L;
                                lnACFlag |= 1L << 32;
                            }
                            // The purchase flags are 8 | (1L << 31) = 2147483656. With assets
                            // included they also take 128 and 1L << 32, giving 6442451080.
                            lnACFlag |= 8L;
                            lnACFlag |= 1L << 31;
                            loAccType = AccountTypes.Purchase;
                        }
                    }
                    nAcFieldId = 3;
                }
                else if ((bUpdateFA & bStock) && !bAccInLine)
                {
                    // Stock documents reach this branch only when they update accounts and do not
                    // post the account per line.
                    bAcGot = true;
                    lsFieldName = (nVouTypeForFilter == 512 || nVouTypeForFilter == 2048) ? "PurchaseAC" : "StockAC";
                    if (!bNoAccountRestriction)
                    {
                        // The stock account set is 8 | 512 | 1024 | 128 | 256 | (1L << 31) =
                        // 2147485576.
                        lnACFlag |= 8L;
                        lnACFlag |= 512L;
                        lnACFlag |= 1024L;
                        lnACFlag |= 128L;
                        lnACFlag |= 256L;
                        lnACFlag |= 1L << 31;
                    }
                    // loAccType becomes Purchase even when the account restriction is lifted. The
                    // sales and purchase branch above sets its type only inside the restriction
                    // check.
                    loAccType = AccountTypes.Purchase;
                    nAcFieldId = 3;
                }

                // Type 1022 never gets a header account, even when one of the branches above
                // selected one. Its body carries StockAC and StockAdjAC instead.
                if (iVoucherType == 1022)
                    bAcGot = false;

                if (bAcGot)
                {
                    tgSourceFld = new VWVoucherFields();
                    if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.sFieldName = lsFieldName;
                    tgSourceFld.sCaption = lsFieldName;
                    tgSourceFld.iDataTypeId = 12;
                    tgSourceFld.iFieldId = nAcFieldId;
                    tgSourceFld.bMandatory = true;
                    // Header account fields end with master type 1 and data type 12, the same pair
                    // the body account columns use.
                    tgSourceFld.iMasterTypeId = 1;
                    tgSourceFld.sFilterCondition = sFilter;
                    tgSourceFld.Tag = loAccType;
                    // AccTypes carries the bit set built above and Tag carries the AccountTypes
                    // value. They are 0 and None when the chosen branch set neither.
                    tgSourceFld.AccTypes = lnACFlag;
                    lfResult.Add(tgSourceFld);
                }
                #endregion

                #region Customer and Vendor A/c
                // lnACFlag is reset so the header account's bits do not carry into the party
                // field. loAccType is not reset, and it keeps the header block's value until a
                // branch below replaces it.
                lnACFlag = 0;
                if (iVoucherType != 1022)
                {
                    // The party field is added for sales and purchase types and for 6912 and 1536.
                    // Stock types and 2816, 1024 and 6656 get it only when the document updates
                    // accounts.
                    if ((bSales | bPurchase) || nVouTypeForFilter == 6912 || nVouTypeForFilter == 1536
                        || ((bStock || (nVouTypeForFilter == 2816 || nVouTypeForFilter == 1024 || nVouTypeForFilter == 6656)) & bUpdateFA))
                    {
                        tgSourceFld = new VWVoucherFields();
                        if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        // The name is chosen in this order: sales first, then purchase, then stock
                        // types other than 2816, and WIPAC for everything else that gets here.
                        if (bSales)
                        {
                            tgSourceFld.sFieldName = "CustomerAC";
                            loAccType = AccountTypes.SundryDebtors;
                        }
                        else if (bPurchase)
                        {
                            tgSourceFld.sFieldName = "VendorAC";
                            loAccType = AccountTypes.SundryCreditors;
                        }
                        else if (bStock && nVouTypeForFilter != 2816)
                        {
                            tgSourceFld.sFieldName = "PartyAC";
                            loAccType = AccountTypes.SundryCreditors;
                        }
                        else
                        {
                            // WIPAC sets no account type of its own, so the Tag below keeps the
                            // loAccType the header account block left, unless the stock rule
                            // further down replaces it.
                            tgSourceFld.sFieldName = "WIPAC";
                        }

                        if (!bNoPartyRestriction)
                        {
                            // Stock documents override the party-type filter with the
                            // purchase-style account set, even though the field name above may be
                            // PartyAC or WIPAC.
                            if (bStock)
                            {
                                loAccType = AccountTypes.Purchase;
                                lnACFlag |= 8L;
                                lnACFlag |= 512L;
                                lnACFlag |= 1024L;
                                lnACFlag |= 128L;
                                lnACFlag |= 256L;
                            }
                            else
                            {
                                // A customer account sets bit 4 (1L << 4 = 16) and a vendor, party
                                // or WIP account sets bit 5 (32). Bits 6, 0 and 1 are added for
                                // all of them.
                                lnACFlag |= 1L << ((tgSourceFld.sFieldName == "CustomerAC" ? 5 : 6) - 1);
                                // The total for a customer field is 16 | 64 | 1 | 2 = 83. For any
                                // other name it is 32 | 64 | 1 | 2 = 99.
                                lnACFlag |= 64L;
                                lnACFlag |= 1L;
                                lnACFlag |= 2L;
                            }
                        }
                        else
                        {
                            // sFilter is never assigned anything other than empty in this method,
                            // so every account field gets an empty filter condition.
                            sFilter = string.Empty;
                        }
                        tgSourceFld.sCaption = "";
                        tgSourceFld.iDataTypeId = 12;
                        tgSourceFld.bMandatory = true;
                        tgSourceFld.iMasterTypeId = 1;
                        // The party field always uses id 4 and master type 1, whichever of the
                        // four names it carries.
                        tgSourceFld.iFieldId = 4;
                        tgSourceFld.Tag = loAccType;
                        tgSourceFld.AccTypes = lnACFlag;
                        tgSourceFld.sFilterCondition = sFilter;
                        lfResult.Add(tgSourceFld);
                    }
                }
                #endregion

                // Type 1022 skips every remaining optional header field in this block, from
                // UpdateStock through the session authorization fields.
                if (iVoucherType != 1022)
                {
                    #region Update stock and raise receipt
                    if (bInvoice)
                    {
                        tgSourceFld = new VWVoucherFields();
                        if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.sFieldName = "UpdateStock";
                        // The default follows the document's update-stock setting, and the user
                        // may change it only if the document allows it.
                        tgSourceFld.sDefaultValue = lbUpdateInv ? "1" : "0";
                        tgSourceFld.sCaption = "";
                        tgSourceFld.iDataTypeId = 2;
                        tgSourceFld.iFieldId = 20;
                        // When the document does not let the update-stock choice change, the field
                        // is read-only and keeps the default set above.
                        tgSourceFld.bReadOnly = !bUpdateInvCanBeChanged;
                        lfResult.Add(tgSourceFld);
                    }
                    if (bInvoice)
                    {
                        tgSourceFld = new VWVoucherFields();
                        if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.sFieldName = "RaiseReceipt";
                        tgSourceFld.sCaption = "";
                        tgSourceFld.iDataTypeId = 2;
                        // RaiseReceipt gets no default value and is never read-only here.
                        tgSourceFld.iFieldId = 21;
                        lfResult.Add(tgSourceFld);
                    }
                    #endregion

                    #region DUE DATE
                    // A due date setting of 1 puts the due date in the header. A setting of 2 puts
                    // it in the body near the end.
                    if (lnDueDate == 1)
                    {
                        tgSourceFld = new VWVoucherFields();
                        if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        // The four cash and bank types 5888 and 7168 call the date MaturityDate,
                        // except when they are multi-currency vouchers.
                        tgSourceFld.sFieldName = ((nVouTypeForFilter == 5888 || nVouTypeForFilter == 7168) && !bMFcVcr) ? ("MaturityDate") : ("DueDate");
                        // The caption copies the field name, so a multi-currency 5888 or 7168
                        // voucher is captioned DueDate.
                        tgSourceFld.sCaption = tgSourceFld.sFieldName;
                        tgSourceFld.iDataTypeId = 4;
                        tgSourceFld.iFieldId = 6;
                        // bClearDate is set on both forms of the due date, the header one here and
                        // the body one near the end.
                        tgSourceFld.bClearDate = true;
                        lfResult.Add(tgSourceFld);
                    }
                    #endregion

                    #region Transfer tags
                    if (FConvert.IsItTransfer(nVouTypeForFilter))
                    {
                        // Issues/receipts appears in the header only for non-WMS transfers that
                        // keep their tags in the body. WMS transfers add the first InvTag in the
                        // body instead.
                        if (!bInvTagsInHeader && !FConvert.IsItWMS(nVouTypeForFilter))
                        {
                            tgSourceFld = new VWVoucherFields();
                            if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                            tgSourceFld.iFieldOrder = lnFieldOrder++;
                            tgSourceFld.sFieldName = "IssuesReceipts";
                            tgSourceFld.iDataTypeId = 9;
                            tgSourceFld.sCaption = tgSourceFld.sFieldName;
                            tgSourceFld.iFieldId = 31;
                            lfResult.Add(tgSourceFld);
                        }
                        // InvTag goes in the header for every non-WMS transfer, and for WMS
                        // transfers only when tags are kept in the header.
                        if (bInvTagsInHeader || !FConvert.IsItWMS(nVouTypeForFilter))
                        {
                            tgSourceFld = new VWVoucherFields();
                            if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                            tgSourceFld.iFieldOrder = lnFieldOrder++;
                            tgSourceFld.sFieldName = "InvTag";
                            tgSourceFld.sCaption = "~InvTag~";
                            tgSourceFld.iDataTypeId = 12;
                            tgSourceFld.iFieldId = 86;
                            // Both header tag fields take the inventory tag master type from the
                            // preferences, which replaces the 0 set by the -1 check above.
                            tgSourceFld.iMasterTypeId = iInvTag;
                            tgSourceFld.bMandatory = true;
                            lfResult.Add(tgSourceFld);
                        }
                        if (bInvTagsInHeader)
                        {
                            tgSourceFld = new VWVoucherFields();
                            if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                            tgSourceFld.iFieldOrder = lnFieldOrder++;
                            tgSourceFld.sFieldName = "InvTag2";
                            tgSourceFld.sCaption = "~InvTag~ 2";
                            tgSourceFld.iDataTypeId = 12;
                            tgSourceFld.iFieldId = 87;
                            tgSourceFld.iMasterTypeId = iInvTag;
                            tgSourceFld.bMandatory = true;
                            lfResult.Add(tgSourceFld);
                        }
                    }
                    #endregion

                    #region Exchange rate
                    // A currency position of 1 puts Currency, and ExchangeRate if exchange-rate
                    // input is allowed, in the header with ids 10 and 11. Position 2 uses ids 14
                    // and 15 in the body instead.
                    if (lnCurrencyPos == 1)
                    {
                        tgSourceFld = new VWVoucherFields();
                        if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.sFieldName = "Currency";
                        tgSourceFld.sCaption = "";
                        tgSourceFld.iDataTypeId = 12;
                        tgSourceFld.iFieldId = 10;
                        lfResult.Add(tgSourceFld);
                        if (bInputExchRate)
                        {
                            tgSourceFld = new VWVoucherFields();
                            if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                            tgSourceFld.iFieldOrder = lnFieldOrder++;
                            tgSourceFld.sFieldName = "ExchangeRate";
                            tgSourceFld.sCaption = "";
                            tgSourceFld.iDataTypeId = 6;
                            tgSourceFld.iFieldId = 11;
                            lfResult.Add(tgSourceFld);
                        }
                    }
                    #endregion

                    #region Payment Terms
                    // Payment terms come from bit 17 (131072) of the misc flags.
                    if (lb_InputForPmt)
                    {
                        tgSourceFld = new VWVoucherFields();
                        if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.sFieldName = "PmtTerms";
                        tgSourceFld.sCaption = "";
                        tgSourceFld.iDataTypeId = 12;
                        tgSourceFld.iFieldId = 32;
                        lfResult.Add(tgSourceFld);
                    }
                    #endregion

                    #region LC No
                    // Limits LC number to the listed types. The field itself appears only when LC
                    // input is on or the voucher is multi-currency.
                    if ((bInvoice | bMFcVcr) || nVouTypeForFilter == 2560 || nVouTypeForFilter == 1280 || nVouTypeForFilter == 5632 || nVouTypeForFilter == 2560
                        || nVouTypeForFilter == 7424 || nVouTypeForFilter == 2304 || nVouTypeForFilter == 6144 || nVouTypeForFilter == 1280)
                    {
                        if (bInputLCNo | bMFcVcr)
                        {
                            tgSourceFld = new VWVoucherFields();
                            if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                            tgSourceFld.iFieldOrder = lnFieldOrder++;
                            tgSourceFld.sFieldName = "LCNO";
                            tgSourceFld.sCaption = tgSourceFld.sFieldName;
                            tgSourceFld.iDataTypeId = 12;
                            tgSourceFld.iFieldId = 29;
                            lfResult.Add(tgSourceFld);
                        }
                    }
                    #endregion

                    #region PDC status, revision and authorization
                    // PDC status, revision and authorization fields are returned only for session
                    // requests. Authorization fields are always included for those requests.
                    if (DocFldType == DocFieldsType.DTypeSession)
                    {
                        // PDC status is added only for 5888 and 7168, the same pair that uses the
                        // MaturityDate name.
                        if (nVouTypeForFilter == 5888 || nVouTypeForFilter == 7168)
                        {
                            tgSourceFld = new VWVoucherFields();
                            tgSourceFld.iFieldOrder = lnFieldOrder++;
                            tgSourceFld.sFieldName = "PDC Status";
                            tgSourceFld.sCaption = tgSourceFld.sFieldName;
                            tgSourceFld.iDataTypeId = 0;
                            tgSourceFld.iFieldId = 186;
                            lfResult.Add(tgSourceFld);
                        }
                        // The revision number comes from bit 18 (262144) of the misc flags.
                        if (bRevision)
                        {
                            tgSourceFld = new VWVoucherFields();
                            tgSourceFld.iFieldOrder = lnFieldOrder++;
                            tgSourceFld.sFieldName = "Revision number";
                            tgSourceFld.sCaption = tgSourceFld.sFieldName;
                            tgSourceFld.iDataTypeId = 1;
                            tgSourceFld.iFieldId = 117;
                            lfResult.Add(tgSourceFld);
                        }
                        // These session-only fields never go through the -1 master type check, so
                        // they keep the constructor's iMasterTypeId.
                        tgSourceFld = new VWVoucherFields();
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.sFieldName = "Authorize by";
                        tgSourceFld.sCaption = tgSourceFld.sFieldName;
                        tgSourceFld.iDataTypeId = 0;
                        tgSourceFld.iFieldId = 153;
                        lfResult.Add(tgSourceFld);
                        tgSourceFld = new VWVoucherFields();
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.sFieldName = "Authorize remarks";
                        tgSourceFld.sCaption = tgSourceFld.sFieldName;
                        tgSourceFld.iDataTypeId = 0;
                        tgSourceFld.iFieldId = 161;
                        lfResult.Add(tgSourceFld);
                        tgSourceFld = new VWVoucherFields();
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.sFieldName = "Authorize date";
                        tgSourceFld.sCaption = tgSourceFld.sFieldName;
                        tgSourceFld.iDataTypeId = 4;
                        tgSourceFld.iFieldId = 164;
                        lfResult.Add(tgSourceFld);
                    }
                    #endregion
                }
            }
            catch (Exception e)
            {
                // One catch covers the settings read and every header field built up to here. Any
                // error returns null, and the fields already built are dropped.
                m_strCatchException = e.Message;
                return null;
            }
            finally
            {
                // This closes the settings reader when an exception skipped its own Close call.
                if ((loReader != null) && !loReader.IsClosed)
                    loReader.Close();
            }
            #endregion

            // A document that updates stock always counts as using bins, whatever its own bins
            // flag says.
            if (lbUpdateInv)
                bVoucherBins = true;

            #region Masters
            // lstMasters keeps one entry per master type, in the document's iSeq order, with the
            // caption in Name and iPos in Tag.
            List<IdNamePair> lstMasters = new List<IdNamePair>();
            // arlMTypeId lists the master types that are shown as mandatory. It starts with the
            // fixed-asset and inventory tag preferences, then takes the receivable and payable
            // tags, then any master marked mandatory on the document.
            List<int> arlMTypeId = new List<int>();
            if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetSocketFlag(iCompId).PreferenceEnabled)
            {
                int nVal;
                foreach (int iFid in new int[] { (int)Tags.FATag, (int)Tags.InvTagForGS })
                {
                    nVal = ProngHorn.GetPrefValueFromSocket((int)PreferenceCategories.Tags, iFid, iCompId);
                    // The socket source can return the same master type for both tags, so it is
                    // checked here. The SQL branch gets the same effect from "distinct".
                    if (!arlMTypeId.Contains(nVal))
                        arlMTypeId.Add(nVal);
                }
            }
            else
            {
                // The SQL branch reads fields 0 and 1 of the Tags category, and distinct keeps one
                // row per value.
                sqlText = string.Format(@"select distinct iValue from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId in (0, 1)",
                GetSuffix(iCompId), (int)PreferenceCategories.Tags);
                loReader = db.ExecuteReader(System.Data.CommandType.Text, sqlText);
                while (loReader.Read())
                {
                    arlMTypeId.Add(Convert.ToInt32(loReader[0]));
                }
                loReader.Close();
            }
            // A zero receivable or payable tag means none is set, so it is not added.
            if (iMandatoryTag1 > 0)
                arlMTypeId.Add(iMandatoryTag1);
            if (iMandatoryTag2 > 0)
                arlMTypeId.Add(iMandatoryTag2);

            List<IdNamePair> arlMasterPos = new List<IdNamePair>();
            try
            {
                // The inner joins keep only masters that have a definition and a caption in
                // iLanguageId, so a master with no caption in that language gets no field. {0} is
                // the company suffix, {1} the voucher type and {2} the language.
                sqlText = string.Format(@"select iMasterType, iPos, sCaption sMasterName, ISNULL(sGroupName, '') sGroupName, ISNULL(bMandatory, 0) bMandatory from cCore_VoucherMasters{0} 
                                            join cCore_MasterDef on iMasterType = iMasterTypeId
                                            JOIN cCore_MasterLanguage ON cCore_MasterLanguage.iLinkId = iMasterType 
                                            AND iLanguageId = {2} AND cCore_MasterLanguage.iLinkTypeId = 0
                                            where iVoucherType = {1} order by iSeq", GetSuffix(iCompId), iVoucherType, iLanguageId);
                dbCommand = db.GetSqlStringCommand(sqlText);
                loReader = db.ExecuteReader(dbCommand);
                int iMasterType = 0;
                while (loReader.Read())
                {
                    iMasterType = Convert.ToInt32(loReader["iMasterType"]);
                    // Only the first row for each master type is kept, in iSeq order. A second row
                    // for the same type does not add a duplicate column and does not change the
                    // mandatory list.
                    if (lstMasters.Where(p => p.ID == iMasterType).ToArray().Length == 0)
                    {
                        lstMasters.Add(new IdNamePair(iMasterType, loReader["sMasterName"].ToString(), loReader["iPos"]));
                        // Holds the group name, with iPos in Tag, for each kept master. It is read
                        // by index i in the header-tag loop.
                        arlMasterPos.Add(new IdNamePair(iMasterType, loReader["sGroupName"].ToString(), loReader["iPos"]));
                        // A master marked mandatory on the document joins the same list as the tag
                        // and receivable/payable preferences. Any field whose master type is in
                        // that list is shown as mandatory.
                        if (Convert.ToBoolean(loReader["bMandatory"]))
                            arlMTypeId.Add(Convert.ToInt32(loReader["iMasterType"]));
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while reading the document's masters stores the message and returns
                // null, like the earlier guarded queries.
                m_strCatchException = e.Message;
                return null;
            }
            finally
            {
                if ((loReader != null) && !loReader.IsClosed)
                    loReader.Close();
            }

            if (lstMasters != null)
            {
                if (FConvert.IsItTransfer(nVouTypeForFilter))
                {
                    // On transfer documents the inventory tag master is left out here. It is added
                    // instead as the fixed InvTag / InvTag2 fields, either in the header or in the
                    // body.
                    lstMasters = lstMasters.Where(p => !(p.ID == iInvTag)).ToList();
                    // Both lists are filtered in the same way, so their indexes keep matching
                    // after the inventory tag is removed.
                    arlMasterPos = arlMasterPos.Where(p => !(p.ID == iInvTag)).ToList();
                }
                // iPos 0 places a master in the header and iPos 1 in the body. Masters with any
                // other position are not added anywhere.
                arrHeaderTags = lstMasters.Where(p => Convert.ToInt32(p.Tag) == 0).ToArray();
                arrBodyTags = lstMasters.Where(p => Convert.ToInt32(p.Tag) == 1).ToArray();
                // After this filter the list holds header positions only, and arlMasterPos[i]
                // supplies the group name of arrHeaderTags[i].
                arlMasterPos = arlMasterPos.Where(p => Convert.ToInt32(p.Tag) == 0).ToList();
            }

            if (arrHeaderTags != null)
            {
                // i indexes both arrHeaderTags and arlMasterPos. The two lists were built and
                // filtered in step, so they have the same length and order.
                for (int i = 0; i < arrHeaderTags.Length; i++)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.sFieldName = arrHeaderTags[i].Name;
                    tgSourceFld.sCaption = tgSourceFld.sFieldName;
                    // A header master is mandatory when its type is in arlMTypeId, for example
                    // when it is the fixed-asset tag or was marked mandatory on the document.
                    tgSourceFld.bMandatory = (arlMTypeId.Where(p => p == arrHeaderTags[i].ID).ToArray().Length == 0 ? false : true);
                    // Header master fields carry bit 28 over the master type id. For example,
                    // master type 5 gives 268435456 | 5 = 268435461, which keeps them apart from
                    // the fixed field ids and from the body form.
                    tgSourceFld.iFieldId = (1 << 28) | arrHeaderTags[i].ID;
                    // Every header master field is a lookup with data type 12, and its master type
                    // is stored as iMasterTypeId.
                    tgSourceFld.iDataTypeId = 12;
                    tgSourceFld.iMasterTypeId = arrHeaderTags[i].ID;
                    tgSourceFld.sGroupName = arlMasterPos[i].Name;
                    lfResult.Add(tgSourceFld);

                    // For type 1022 with average rate costing, the inventory tag header field
                    // stays in the list but is hidden and not required.
                    if (iVoucherType == 1022 && arrHeaderTags[i].ID == iInvTag && averageRateType != AverageRateType.None)
                    {
                        // tgSourceFld still points at the field just added to lfResult, so these
                        // two changes alter the list entry itself.
                        tgSourceFld.bHidden = true;
                        tgSourceFld.bMandatory = false;
                    }

                    // The local exchange rate field goes straight after the fixed-asset tag field,
                    // and only when the currency is in the header. When the currency is in the
                    // body, the field is added in the body currency block instead.
                    if ((lnCurrencyPos == 1 & bLocalExchRate) && arrHeaderTags[i].ID == iFaTag)
                    {
                        // The header local exchange rate shares id 145 with the body form. Only
                        // one of the two can be added, because they need currency positions 1 and
                        // 2.
                        tgSourceFld = new VWVoucherFields();
                        if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.sFieldName = "LocExchangeRate";
                        tgSourceFld.sCaption = "";
                        tgSourceFld.iDataTypeId = 6;
                        tgSourceFld.iFieldId = 145;
                        lfResult.Add(tgSourceFld);
                    }
                }
            }
            // Cleared once the header loop is done, because the header tags are not used again.
            arrHeaderTags = null;
            #endregion

            #region Production Order
            // The production order block runs for 2816 and for the four bProduction types.
            if (nVouTypeForFilter == 2816 || nVouTypeForFilter == 1024 || nVouTypeForFilter == 6656 || nVouTypeForFilter == 6912 || nVouTypeForFilter == 1536)
            {
                tgSourceFld = new VWVoucherFields();
                if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.sFieldName = "BatchNo";
                tgSourceFld.sCaption = "Production Order#";
                tgSourceFld.iDataTypeId = 12;
                tgSourceFld.iFieldId = 8;
                tgSourceFld.bMandatory = true;
                lfResult.Add(tgSourceFld);
                // SubProcess is added only when process-wise issue and receipt is on, and then as
                // a mandatory field right after the order number.
                if (bProcessWise)
                {
                    tgSourceFld = new VWVoucherFields();
                    if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.sFieldName = "SubProcess";
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iDataTypeId = 12;
                    tgSourceFld.iFieldId = 167;
                    tgSourceFld.bMandatory = true;
                    lfResult.Add(tgSourceFld);
                }
                tgSourceFld = new VWVoucherFields();
                if (tgSourceFld.iMasterTypeId == -1) tgSourceFld.iMasterTypeId = 0;
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.sFieldName = "ProdQty";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                // ProdQty is a numeric field with three decimals.
                tgSourceFld.iNoDecimal = 3;
                tgSourceFld.iFieldId = 9;
                lfResult.Add(tgSourceFld);
            }
            #endregion

            #region User defined fields
            // GetExtraFields supplies the document's user-defined fields, and its result is
            // checked for null before each use.
            VWVoucherFields[] loHeaderUDF = GetExtraFields(iVoucherType, db, iCompId, DocFldType, iLanguageId);
            if (loHeaderUDF != null)
            {
                // Each user-defined field gets its rules from mstCust.GetRules, keyed by its
                // iFieldId, with loJson carried across the calls by ref.
                for (int i = 0; i < loHeaderUDF.Length; i++)
                    loHeaderUDF[i].ArrRules = mstCust.GetRules(4, loHeaderUDF[i].iFieldId, ref loJson, iCompId);
            }
            VWVoucherFields[] loExtraH = null;
            if (loHeaderUDF != null)
            {
                // User-defined fields flagged HEADER_IN_BODY go into the header here, in the order
                // GetExtraFields returned them.
                loExtraH = loHeaderUDF.Where(p => (p.iFieldId & Convert.ToInt32(VTFIELDFLAG.HEADER_IN_BODY)) == Convert.ToInt32(VTFIELDFLAG.HEADER_IN_BODY)).ToArray();
            }
            if (loExtraH != null)
                lfResult.AddRange(loExtraH);

            if (loHeaderUDF != null)
            {
                // A single user-defined field can carry more than one of these flags, and it is
                // then added once for each list it falls into.
                loBodyUDF = loHeaderUDF.Where(p => (p.iFieldId & Convert.ToInt32(VTFIELDFLAG.VALUE_IN_BODY)) == Convert.ToInt32(VTFIELDFLAG.VALUE_IN_BODY)).ToArray();
                // Fields flagged VALUE_IN_HEADER become loFooterUDF and are placed in the body at
                // four points chosen by iPosition.
                loFooterUDF = loHeaderUDF.Where(p => (p.iFieldId & Convert.ToInt32(VTFIELDFLAG.VALUE_IN_HEADER)) == Convert.ToInt32(VTFIELDFLAG.VALUE_IN_HEADER)).ToArray();

                if (DocFldType == DocFieldsType.DTypeBodyGrid && loFooterUDF.Length > 0)
                {
                    // Value copies exist only for the body grid request. Every other request type
                    // leaves loFooterValueUDF null, and the position blocks below skip it.
                    loFooterValueUDF = new VWVoucherFields[loFooterUDF.Length];
                    for (int i = 0; i < loFooterValueUDF.Length; i++)
                    {
                        loFooterValueUDF[i] = new VWVoucherFields(loFooterUDF[i]);
                        // The value copy of a footer field uses the negated id, so 5 becomes -5.
                        // This keeps it distinct from the original field, which is added alongside
                        // it in the same position block.
                        loFooterValueUDF[i].iFieldId *= -1;
                        // The caption gets the word Value appended, so a field captioned Freight
                        // becomes Freight Value.
                        loFooterValueUDF[i].sCaption += " Value";
                    }
                }
                // Fields flagged ARAP_BEHAVIOUR_MASTER become posting fields, which are added near
                // the end together with their generated account fields.
                loPostingUDF = loHeaderUDF.Where(p => (p.iFieldId & Convert.ToInt32(VTFIELDFLAG.ARAP_BEHAVIOUR_MASTER)) == Convert.ToInt32(VTFIELDFLAG.ARAP_BEHAVIOUR_MASTER)).ToArray();
            }
            // Only the derived arrays are needed from here on, so the full list is released.
            loHeaderUDF = null;
            #endregion

            #region Body transfer tags
            // When tags are not in the header, transfers show them in the body. WMS transfers get
            // both InvTag and InvTag2, and others get InvTag2 only, because their InvTag is
            // already in the header.
            if (!bInvTagsInHeader && FConvert.IsItTransfer(nVouTypeForFilter))
            {
                if (FConvert.IsItWMS(nVouTypeForFilter))
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.iFieldId = 86;
                    tgSourceFld.sFieldName = "InvTag";
                    tgSourceFld.sCaption = "~InvTag~";
                    tgSourceFld.iDataTypeId = 12;
                    tgSourceFld.bMandatory = true;
                    tgSourceFld.iMasterTypeId = iInvTag;
                    // Body lookup columns in this part use a column width of 200.
                    tgSourceFld.iColumnWidth = 200;
                    lfResult.Add(tgSourceFld);
                }
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.iFieldId = 87;
                tgSourceFld.sFieldName = "InvTag2";
                tgSourceFld.sCaption = "~InvTag~ - 2";
                tgSourceFld.iDataTypeId = 12;
                tgSourceFld.bMandatory = true;
                tgSourceFld.iMasterTypeId = iInvTag;
                tgSourceFld.iColumnWidth = 200;
                lfResult.Add(tgSourceFld);
            }
            #endregion

            #region First Body
            if (arrBodyTags != null)
            {
                for (int i = 0; i < arrBodyTags.Length; i++)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    // Body master columns get bit 29 set on the master type id. For example,
                    // master type 5 gives 536870912 | 5 = 536870917, which keeps them apart from
                    // the header form at bit 28.
                    tgSourceFld.iFieldId = (1 << 29) | arrBodyTags[i].ID;
                    tgSourceFld.sFieldName = arrBodyTags[i].Name;
                    tgSourceFld.sCaption = tgSourceFld.sFieldName;
                    tgSourceFld.iDataTypeId = 12;
                    tgSourceFld.bMandatory = (arlMTypeId.Where(p => p == arrBodyTags[i].ID).ToArray().Length == 0 ? false : true);
                    tgSourceFld.iMasterTypeId = arrBodyTags[i].ID;
                    // On type 1022 with average rate costing, the body inventory tag column is
                    // hidden. Unlike the header form, it keeps its bMandatory value.
                    if (iVoucherType == 1022 && arrBodyTags[i].ID == iInvTag && averageRateType != AverageRateType.None)
                    {
                        tgSourceFld.bHidden = true;
                    }
                    lfResult.Add(tgSourceFld);
                }
            }
            arrBodyTags = null;

            // Cash, bank and journal documents get the body account column first, before any
            // amount column.
            if (bCashBank | bJournal)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                // Type 8704 has two body accounts: DrAccount here and CrAccount with id 39 below.
                // Every other cash, bank or journal type has a single Account column.
                tgSourceFld.sFieldName = nVouTypeForFilter != 8704 ? "Account" : "DrAccount";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 12;
                // Id 12 is also used by the per-line account column added later for other types,
                // and master type 1 is shared by every account field.
                tgSourceFld.iFieldId = 12;
                tgSourceFld.iMasterTypeId = 1;
                tgSourceFld.iColumnWidth = 200;
                lfResult.Add(tgSourceFld);
            }
            if (nVouTypeForFilter == 8704)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "CrAccount";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 12;
                tgSourceFld.iFieldId = 39;
                tgSourceFld.iMasterTypeId = 1;
                tgSourceFld.iColumnWidth = 200;
                lfResult.Add(tgSourceFld);
            }

            if (loBodyUDF != null)
            {
                // Cash, bank and journal types pull taxcode up to follow the account column.
                if ((bCashBank | bJournal) || nVouTypeForFilter == 8704)
                {
                    for (int i = 0; i < loBodyUDF.Length; i++)
                    {
                        // Pulling taxcode out of loBodyUDF once it is added stops it being added a
                        // second time with the rest of the body fields near the end. Only the
                        // first match is moved.
                        if (loBodyUDF[i].sFieldName.ToLower() == "taxcode")
                        {
                            // The array is rebuilt without the moved field, and the loop stops at
                            // once because its indexes no longer match the old array.
                            List<VWVoucherFields> lstRemaining = loBodyUDF.ToList();
                            lfResult.Add(loBodyUDF[i]);
                            lstRemaining.RemoveAt(i);
                            loBodyUDF = lstRemaining.ToArray();
                            break;
                        }
                    }
                }
            }
            #endregion

            #region Amount, Debit and Credit
            // Amount is used by cash and bank types and by 3840, 4096 and 8704. The other journal
            // types get Debit and Credit instead.
            if (bCashBank || nVouTypeForFilter == 3840 || nVouTypeForFilter == 4096 || nVouTypeForFilter == 8704)
            {
                // When reference-before-amount is set, Reference precedes Amount here. The later
                // block adds it after the body fields only when that flag is off, so it never
                // appears twice.
                if (((bUpdateFA || nVouTypeForFilter == 7168 || nVouTypeForFilter == 5888) & bReferenceBeforeAmount) && nVouTypeForFilter != 3840 && nVouTypeForFilter != 4096)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "Reference";
                    tgSourceFld.sCaption = tgSourceFld.sFieldName;
                    tgSourceFld.iFieldId = 83;
                    // iColMap carries the document's bill adjustment setting.
                    tgSourceFld.iColMap = lnBillAdj;
                    lfResult.Add(tgSourceFld);
                }
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Amount";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 16;
                lfResult.Add(tgSourceFld);

                if (DocFldType == DocFieldsType.DTypeBodyGrid)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "VoucherAmount";
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iDataTypeId = 6;
                    // Grid-only "Voucher" copies use bit 30 plus the id of the matching base
                    // field. 1073741824 + 16 = 1073741840 pairs with Amount (16). The same rule
                    // gives 18, 19, 26, 41, 28 and 75 for Debit, Credit, Quantity, AltQuantity,
                    // Gross and Net.
                    tgSourceFld.iFieldId = 1073741840;
                    lfResult.Add(tgSourceFld);
                }
            }

            if (bJournal && nVouTypeForFilter != 8704 && nVouTypeForFilter != 3840 && nVouTypeForFilter != 4096)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Debit";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 18;
                lfResult.Add(tgSourceFld);

                if (DocFldType == DocFieldsType.DTypeBodyGrid)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "VoucherDebit";
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iDataTypeId = 6;
                    // 1073741842 is 1073741824 + 18, the grid copy of Debit.
                    tgSourceFld.iFieldId = 1073741842;
                    lfResult.Add(tgSourceFld);
                }

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Credit";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 19;
                lfResult.Add(tgSourceFld);

                if (DocFldType == DocFieldsType.DTypeBodyGrid)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "VoucherCredit";
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iDataTypeId = 6;
                    // 1073741843 is 1073741824 + 19, the grid copy of Credit.
                    tgSourceFld.iFieldId = 1073741843;
                    lfResult.Add(tgSourceFld);
                }
            }
            #endregion

            // Documents that are not inward count as outward. This decides the RFID position,
            // batch editability, date capture and which rate tag is used.
            bool bOutward = !FConvert.IsItInwardVoucher(nVouTypeForFilter);

            #region RFID
            // RFID comes before the item on outward documents and after the batch details on
            // inward ones.
            if ((FConvert.IsItSales(iVoucherType) & bOutward) && lnRFID == 1)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "RFID";
                tgSourceFld.sCaption = "RFID";
                tgSourceFld.iDataTypeId = 0;
                tgSourceFld.iFieldId = 129;
                tgSourceFld.iColumnWidth = 120;
                lfResult.Add(tgSourceFld);
            }
            #endregion

            #region Item
            if (!bNoItem && FConvert.IsItSales(iVoucherType))
            {
                // The item column wraps only when the item master has exactly one field named
                // sDescription.
                sqlText = "select count(sFieldName) IsExist from vmuCore_MasterFields where iMasterId=2 and sFieldName='sDescription'";
                // The description check counts fields of master 2, the same master id the Item
                // column uses.
                dbCommand = db.GetSqlStringCommand(sqlText);
                // ExecuteScalar returns the count, so a count of 0 leaves word wrap off.
                int nDescriptionExists = Convert.ToInt32(db.ExecuteScalar(dbCommand));

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Item";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 12;
                tgSourceFld.iFieldId = 23;
                tgSourceFld.iMasterTypeId = 2;
                tgSourceFld.bWordWrap = nDescriptionExists == 1;
                tgSourceFld.iColumnWidth = 200;
                // For type 1023 the item is shown but cannot be edited.
                if (iVoucherType == 1023)
                    tgSourceFld.bReadOnly = true;
                lfResult.Add(tgSourceFld);

                if (bShowProductAlias)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "ProductAlias";
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iDataTypeId = 0;
                    // ProductAlias has id 0 and is shown wrapped and read-only.
                    tgSourceFld.iFieldId = 0;
                    tgSourceFld.bWordWrap = true;
                    tgSourceFld.bReadOnly = true;
                    lfResult.Add(tgSourceFld);
                }

                // Description, set quantity and taxcode are each moved up to follow the item, in
                // that order, with only the first match of each. Each one is removed from
                // loBodyUDF so the final AddRange does not repeat it.
                if (loBodyUDF != null)
                {
                    for (int i = 0; i < loBodyUDF.Length; i++)
                    {
                        string lsName = loBodyUDF[i].sFieldName.ToLower();
                        // Names are compared in lower case, so Description, SDescription and
                        // DescriptionYH all match.
                        if (lsName == "description" || lsName == "sdescription" || lsName == "descriptionyh")
                        {
                            List<VWVoucherFields> lstRemaining = loBodyUDF.ToList();
                            // Width 200 is set on the shared field object itself, so every later
                            // use of this instance sees the new width.
                            loBodyUDF[i].iColumnWidth = 200;
                            lfResult.Add(loBodyUDF[i]);
                            lstRemaining.RemoveAt(i);
                            loBodyUDF = lstRemaining.ToArray();
                            break;
                        }
                    }
                    for (int i = 0; i < loBodyUDF.Length; i++)
                    {
                        string lsName = loBodyUDF[i].sFieldName.ToLower();
                        // The set quantity check accepts setqty, isetqty and fsetqty in any letter
                        // case.
                        if (lsName == "setqty" || lsName == "isetqty" || lsName == "fsetqty")
                        {
                            List<VWVoucherFields> lstRemaining = loBodyUDF.ToList();
                            lfResult.Add(loBodyUDF[i]);
                            lstRemaining.RemoveAt(i);
                            loBodyUDF = lstRemaining.ToArray();
                            break;
                        }
                    }
                    for (int i = 0; i < loBodyUDF.Length; i++)
                    {
                        if (loBodyUDF[i].sFieldName.ToLower() == "taxcode")
                        {
                            List<VWVoucherFields> lstRemaining = loBodyUDF.ToList();
                            lfResult.Add(loBodyUDF[i]);
                            lstRemaining.RemoveAt(i);
                            loBodyUDF = lstRemaining.ToArray();
                            break;
                        }
                    }
                }
            }
            #endregion

            // Type 1022 shows an editable batch column when batches are enabled. It does not go
            // through the before- and after-quantity batch rules.
            if (iVoucherType == 1022 & bEnableBatch)
            {
                // This batch column is editable, unlike the outward batch columns added further
                // down.
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Batch";
                tgSourceFld.sCaption = "";
                tgSourceFld.iFieldId = 13;
                tgSourceFld.bReadOnly = false;
                tgSourceFld.iColumnWidth = 200;
                lfResult.Add(tgSourceFld);
            }

            #region Body account
            // lnBodyACFlag is kept apart from the header flags and starts at 0, so the body
            // account carries no restriction bits when bNoAccountRestriction is set.
            long lnBodyACFlag = 0;
            // A body account column is added for type 1022, and for sales-group, 5632 and 2560
            // types that post the account per line.
            if (iVoucherType == 1022 || (bAccInLine && (FConvert.IsItSales(iVoucherType) || nVouTypeForFilter == 5632 || nVouTypeForFilter == 2560)))
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                // The name is chosen in this order: StockAC for 1022, then the stock rule, then
                // Account for production, PurchaseAC for purchase, and SalesAC otherwise.
                if (iVoucherType == 1022)
                    tgSourceFld.sFieldName = "StockAC";
                else if (bStock)
                    tgSourceFld.sFieldName = (nVouTypeForFilter == 512 || nVouTypeForFilter == 2048) ? "PurchaseAC" : "StockAC";
                else
                    tgSourceFld.sFieldName = bProduction ? "Account" : (bPurchase ? "PurchaseAC" : "SalesAC");

                if (!bNoAccountRestriction)
                {
                    // SalesAC replaces the flags with 4 rather than OR-ing into them. The other
                    // cases build up the purchase set, with 128 added when assets are included.
                    if (tgSourceFld.sFieldName == "SalesAC")
                        lnBodyACFlag = 4L;
                    else if (bIncludeAssets)
                    {
                        // With assets included, the body purchase set is 8 | (1L << 31) | 128 =
                        // 2147483784. Without them it is 2147483656.
                        lnBodyACFlag |= 8L;
                        lnBodyACFlag |= 1L << 31;
                        lnBodyACFlag |= 128L;
                    }
                    else
                    {
                        lnBodyACFlag |= 8L;
                        lnBodyACFlag |= 1L << 31;
                    }
                }
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 12;
                // The body account always uses id 12, like the cash and journal Account column.
                tgSourceFld.iFieldId = 12;
                tgSourceFld.AccTypes = lnBodyACFlag;
                tgSourceFld.iMasterTypeId = 1;
                tgSourceFld.iColumnWidth = 200;
                lfResult.Add(tgSourceFld);
            }
            #endregion

            #region Stock adjustment
            if (iVoucherType == 1022)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "StockAdjAC";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 12;
                tgSourceFld.iFieldId = 39;
                // StockAdjAC has AccTypes 0, so it carries no account restriction bits.
                tgSourceFld.AccTypes = 0;
                tgSourceFld.iMasterTypeId = 1;
                tgSourceFld.iColumnWidth = 200;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "BalanceQty";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 181;
                tgSourceFld.iColumnWidth = 200;
                tgSourceFld.bReadOnly = true;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "AvgRate";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 182;
                tgSourceFld.iColumnWidth = 200;
                tgSourceFld.bReadOnly = true;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "BalanceStkVal";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 183;
                tgSourceFld.iColumnWidth = 200;
                tgSourceFld.bReadOnly = true;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "NewAvgRate";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 184;
                tgSourceFld.iColumnWidth = 200;
                // The two new-value columns stay editable, while the three balance columns before
                // them are read-only.
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "NewStkVal";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 185;
                tgSourceFld.iColumnWidth = 200;
                lfResult.Add(tgSourceFld);
            }
            #endregion

            #region Unit
            // The unit column is shown only when units are entered per line, the document carries
            // items, and the type is not 1022.
            if ((FConvert.IsItSales(iVoucherType) && !bNoItem) & bInputUnits && iVoucherType != 1022)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Unit";
                tgSourceFld.sCaption = "Unit";
                tgSourceFld.iDataTypeId = 12;
                tgSourceFld.iFieldId = 24;
                tgSourceFld.iMasterTypeId = 11;
                tgSourceFld.iColumnWidth = 120;
                lfResult.Add(tgSourceFld);
            }
            // Type 2816 adds the issue/receipt choice to the body. Its master type is set to -1.
            if (nVouTypeForFilter == 2816)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "IssRct";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 9;
                tgSourceFld.iFieldId = 31;
                tgSourceFld.iMasterTypeId = -1;
                lfResult.Add(tgSourceFld);
            }
            #endregion

            #region Pos 0
            // Footer user fields are placed by iPosition at four fixed points: 0 here, then 1
            // after links, 2 after rate, and 3 after gross. A field with any other position is
            // never added to the list.
            if (loFooterUDF != null)
            {
                // Position 0 fields follow the unit and IssRct columns and come before RMA, batch
                // and quantity.
                VWVoucherFields[] laFieldsExtra = loFooterUDF.Where(p => p.iPosition == 0).ToArray();
                if (laFieldsExtra != null)
                    lfResult.AddRange(laFieldsExtra);
                // Value fields are added right after their originals at the same position, and
                // only for body-grid requests.
                if (DocFldType == DocFieldsType.DTypeBodyGrid && loFooterValueUDF != null)
                {
                    laFieldsExtra = loFooterValueUDF.Where(p => p.iPosition == 0).ToArray();
                    if (laFieldsExtra != null)
                        lfResult.AddRange(laFieldsExtra);
                }
            }
            #endregion

            #region Rate and quantity formula
            if (FConvert.IsItSales(iVoucherType) && iVoucherType != 1022)
            {
                try
                {
                    // nRateBehaviour stays 0 when no settings row is found, which keeps the stored
                    // formula text unchanged.
                    int nRateBehaviour = 0;
                    if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetInitFlags(iCompId).VoucherWizardEnabled)
                    {
                        // In the socket branch the formulas come from the document definition
                        // loaded earlier. loVoucherDef is only set when the voucher wizard socket
                        // flag was on at that point.
                        nRateBehaviour = ((VoucherDefInt)loVoucherDef).iRateFormulaBehaviour;
                        lsRateFormula = loVoucherDef.strRateFormula;
                        lsQtyFormula = loVoucherDef.strQtyFormula;
                    }
                    else
                    {
                        // The SQL branch reads the behaviour and both formulas, with '' as the
                        // default passed to SQL_ISNULL for the two formulas.
                        sqlText = string.Format("select " + FDataLayer.SQL_ISNULL("iRateFormulaBehaviour", "0") + "iRateFormulaBehaviour, " + FDataLayer.SQL_ISNULL("sRateFormula", "''") + @"sRateFormula, 
                                                      " + FDataLayer.SQL_ISNULL("sQtyFormula", "''") + "sQtyFormula, " + FDataLayer.SQL_ISNULL("sEntryRestriction", "''") + @"sEntryRestriction  
                                                        from cCore_Vouchers{0} where iVoucherType = {1}", GetSuffix(iCompId), iVoucherType);
                        dbCommand = db.GetSqlStringCommand(sqlText);
                        loReader = db.ExecuteReader(dbCommand);
                        if (loReader.Read())
                        {
                            nRateBehaviour = Convert.ToInt32(loReader["iRateFormulaBehaviour"]);
                            lsRateFormula = loReader["sRateFormula"].ToString();
                            lsQtyFormula = loReader["sQtyFormula"].ToString();
                        }
                    }

                    // Behaviour 1, 17 and 18 map to fixed formulas. Any other value (0, 16, or
                    // anything above 18) keeps the formula text read from the document settings.
                    if (nRateBehaviour == 1)
                    {
                        // Behaviour 1 replaces any stored formula with rtstk.
                        lsRateFormula = "rtstk";
                    }
                    else if (nRateBehaviour > 1 && nRateBehaviour < 16)
                    {
                        int nRateTag = 0;
                        if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetSocketFlag(iCompId).PreferenceEnabled)
                        {
                            // An outward document reads the sales rate tag and an inward one reads
                            // the purchase rate tag. A missing preference row makes ExecuteScalar
                            // return null, which Convert.ToInt32 turns into 0.
                            nRateTag = ProngHorn.GetPrefValueFromSocket(Convert.ToInt32(PreferenceCategories.Tags), bOutward ? Convert.ToInt32(Tags.SalesRateTag) : Convert.ToInt32(Tags.PurchaseRateTag), iCompId);
                        }
                        else
                        {
                            sqlText = string.Format("select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} where iCategory = {1} and iFieldId = {2}",
                                GetSuffix(iCompId), (int)PreferenceCategories.Tags, bOutward ? (int)Tags.SalesRateTag : (int)Tags.PurchaseRateTag);
                            dbCommand = db.GetSqlStringCommand(sqlText);
                            // ExecuteScalar returns the first column of the first row, which is
                            // iValue.
                            nRateTag = Convert.ToInt32(db.ExecuteScalar(dbCommand));
                        }
                        // The account argument of the rate formula is "tgval(50)" when the company
                        // uses a sub-ledger, and "acc2" otherwise.
                        string lsAccount = IsSubLedger(iCompId, db) ? "tgval(50)" : "acc2";
                        // lsFormula ends with a comma so that the argument worked out from the
                        // behaviour can be appended to it.
                        string lsFormula = bOutward ? string.Format("salrt(prod,dt,{0},tgval({1}),", lsAccount, nRateTag) : string.Format("purrt(prod,dt,{0},tgval({1}),", lsAccount, nRateTag);
                        // The formula takes the behaviour minus 2 as its last argument. For
                        // example, behaviour 5 on an outward document with rate tag 7 and no
                        // sub-ledger gives "salrt(prod,dt,acc2,tgval(7),3)". Only behaviours 2 to
                        // 15 reach this branch.
                        lsRateFormula = lsFormula + (nRateBehaviour - 2).ToString() + ")";
                    }
                    else if (nRateBehaviour == 17)
                    {
                        lsRateFormula = "btrt";
                    }
                    else if (nRateBehaviour == 18)
                    {
                        lsRateFormula = "ordrt";
                    }
                }
                catch (Exception e)
                {
                    m_strCatchException = e.Message;
                    return null;
                }
                finally
                {
                    // This finally closes the formula reader opened in the SQL branch, even when
                    // the read threw.
                    if ((loReader != null) && !loReader.IsClosed)
                        loReader.Close();
                }
            }
            #endregion

            // RMA goes before quantity here, or after the bins and dates further down. The two
            // conditions differ only in bRMABeforeQuantity, so at most one of the two RMA fields
            // is added.
            if (bRMABeforeQuantity && ((FConvert.IsItSales(nVouTypeForFilter) & bRMASupport) & lbUpdateInv))
            {
                // RMA uses id 38 in both of its placements.
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "RMA";
                tgSourceFld.sCaption = tgSourceFld.sFieldName;
                tgSourceFld.iFieldId = 38;
                lfResult.Add(tgSourceFld);
            }

            #region Batch before quantity
            // bBatchShown starts false. Only the two batch blocks set it, and the mfg, expiry and
            // batch rate fields read it.
            bool bBatchShown = false;
            // The batch column is placed either before quantity (here) or after gross (below).
            // Both set bBatchShown, which the date and batch-rate fields depend on.
            if (bEnableBatch & bBatchBeforeQty)
            {
                // A batch column needs the document to update stock, to have the update-batch bit,
                // or to be a WMS batch type.
                if ((lbUpdateInv | bUpdateBatch) || FConvert.IsItWMSBatch(iVoucherType))
                {
                    // This test uses the masked type, while the Item and Quantity checks use the
                    // full iVoucherType.
                    if (FConvert.IsItSales(nVouTypeForFilter))
                    {
                        bBatchShown = true;
                        tgSourceFld = new VWVoucherFields();
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.bBody = true;
                        tgSourceFld.sFieldName = "Batch";
                        tgSourceFld.sCaption = "";
                        tgSourceFld.iFieldId = 13;
                        // On outward documents the batch is picked rather than typed, so it is
                        // read-only.
                        tgSourceFld.bReadOnly = bOutward;
                        lfResult.Add(tgSourceFld);
                    }
                }
            }
            #endregion

            #region Quantity
            if (FConvert.IsItSales(iVoucherType) && iVoucherType != 1022)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Quantity";
                // The quantity formula is preloaded into this column and into its grid copy below.
                tgSourceFld.sPreload = lsQtyFormula;
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 26;
                // Quantity becomes read-only when the RMA entry drives it, meaning RMA comes first
                // and is not tied to the alternate quantity, and only when stock is updated.
                tgSourceFld.bReadOnly = (bRMABeforeQuantity && !bRMAOnAltQty) & lbUpdateInv;
                // lbHideField hides Quantity and AltQuantity together.
                tgSourceFld.bHidden = lbHideField;
                lfResult.Add(tgSourceFld);

                // The release-allocation column is added only when the document flag is set and
                // the type allows it.
                if (bReleaseAllocation && FConvert.CanReleaseAllocation(iVoucherType))
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "ReleaseAlloc";
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iFieldId = 92;
                    tgSourceFld.bReadOnly = true;
                    lfResult.Add(tgSourceFld);
                }

                // 1073741850 is 1073741824 + 26, the grid copy of Quantity.
                if (DocFldType == DocFieldsType.DTypeBodyGrid)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "VoucherQuantity";
                    tgSourceFld.sPreload = lsQtyFormula;
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iDataTypeId = 6;
                    tgSourceFld.iFieldId = 1073741850;
                    tgSourceFld.bReadOnly = (lfResult[lfResult.Count - 1].iFieldId == 38);
                    tgSourceFld.bHidden = lbHideField;
                    lfResult.Add(tgSourceFld);
                }

                if (bAllowAltQty)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "AltQuantity";
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iDataTypeId = 6;
                    tgSourceFld.iFieldId = 41;
                    // When RMA is on the alternate quantity, that column is read-only instead of
                    // the main quantity.
                    tgSourceFld.bReadOnly = bRMABeforeQuantity & bRMAOnAltQty;
                    tgSourceFld.bHidden = lbHideField;
                    lfResult.Add(tgSourceFld);

                    if (DocFldType == DocFieldsType.DTypeBodyGrid)
                    {
                        tgSourceFld = new VWVoucherFields();
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.bBody = true;
                        tgSourceFld.sFieldName = "VoucherAltQuantity";
                        tgSourceFld.sCaption = "";
                        tgSourceFld.iDataTypeId = 6;
                        // 1073741865 is 1073741824 + 41, the grid copy of AltQuantity.
                        tgSourceFld.iFieldId = 1073741865;
                        tgSourceFld.bHidden = lbHideField;
                        lfResult.Add(tgSourceFld);
                    }
                }
            }
            #endregion

            #region Reserve
            if (bReserve)
            {
                // Reserve is placed by itself only when the bins block will not add its own
                // Reserve column. The inner condition also skips the case where "Batch after
                // amount" adds Reserve straight after Batch, so at most one Reserve column
                // results.
                if (!(FConvert.IsItSales(iVoucherType) & bShowBins & bVoucherBins) || bHideBins)
                {
                    if (iVoucherType != 1022)
                    {
                        // The standalone Reserve is added when batch is off, when batch goes
                        // before quantity, when the batch conditions fail, or when the masked type
                        // is not sales-group. For example, batch enabled and after amount on a
                        // sales-group document that updates stock skips it here, and the
                        // batch-after-amount block adds Reserve straight after Batch instead.
                        if (!bEnableBatch || bBatchBeforeQty
                            || ((!(lbUpdateInv | bUpdateBatch) && !FConvert.IsItWMSBatch(iVoucherType)) || !FConvert.IsItSales(nVouTypeForFilter)))
                        {
                            tgSourceFld = new VWVoucherFields();
                            tgSourceFld.iFieldOrder = lnFieldOrder++;
                            tgSourceFld.bBody = true;
                            tgSourceFld.sFieldName = "Reserve";
                            tgSourceFld.sCaption = "";
                            tgSourceFld.iFieldId = 22;
                            tgSourceFld.bReadOnly = true;
                            lfResult.Add(tgSourceFld);
                        }
                    }
                }
            }
            #endregion

            #region Links
            // lstBaseVouchers records each base document type that has already become a link
            // column.
            List<int> lstBaseVouchers = new List<int>();
            // The path and node tables are named with the id from FConvert.GetYearId. The vouchers
            // table, and the link detail tables read below, use the company suffix.
            sqlText = string.Format(@"Select distinct BaseVoucher.iVoucherType, cCore_Vouchers{0}.sName, iLinkPathId, iLinkValue, ISNULL(bLinkIsMandatory, 0) bLinkIsMandatory
                                        from mCore_LinkPath_{2} with (ReadUncommitted)
                                        join mCore_LinkNodes_{2} BaseVoucher with (ReadUncommitted) on BaseVoucher.iLinkId = mCore_LinkPath_{2}.iFromLinkId
                                        join mCore_LinkNodes_{2} LinkVoucher with (ReadUncommitted) on LinkVoucher.iLinkId = mCore_LinkPath_{2}.iToLinkId
                                        join cCore_Vouchers{0} with (ReadUncommitted) on BaseVoucher.iVoucherType = cCore_Vouchers{0}.iVoucherType
                                        where LinkVoucher.iVoucherType = {1}", GetSuffix(iCompId), iVoucherType, FConvert.GetYearId(iCompId));
            try
            {
                dbCommand = db.GetSqlStringCommand(sqlText);
                loReader = db.ExecuteReader(dbCommand);
                System.Data.Common.DbCommand loLinkCommand;
                System.Data.IDataReader loLinkReader;
                List<FilterCriteria> lstFilters = new List<FilterCriteria>();
                // The query returns one row per link path, so the same base document type can
                // arrive several times. Only the first row for each base type creates an "L-"
                // column, and its link path supplies the filters, link definition and mappings.
                while (loReader.Read())
                {
                    int iBaseVoucherType = Convert.ToInt32(loReader["iVoucherType"]);
                    // Switches on the base-link number and date session fields added near the end
                    // of the method. The switch only turns on when at least one base document
                    // links into this type.
                    if (lstBaseVouchers.Where(p => p == iBaseVoucherType).ToArray().Length == 0)
                    {
                        bBaseLinkRemarksFieldReq = true;
                        lstBaseVouchers.Add(iBaseVoucherType);
                        // lstFilters is reused for every base type, so it must be cleared here.
                        // Otherwise filters from an earlier link path would leak into this
                        // column's ArrFilterCriteria.
                        lstFilters.Clear();
                        tgSourceFld = new VWVoucherFields();
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.bBody = true;
                        // The column name is L- plus the base document's name, so a base named
                        // Orders gives L-Orders.
                        tgSourceFld.sFieldName = "L-" + loReader["sName"].ToString();
                        tgSourceFld.bMandatory = Convert.ToBoolean(loReader["bLinkIsMandatory"]);
                        tgSourceFld.sCaption = tgSourceFld.sFieldName;
                        // All link columns share id 35 and are read-only. iMasterLink tells them
                        // apart.
                        tgSourceFld.iFieldId = 35;
                        tgSourceFld.bReadOnly = true;
                        tgSourceFld.iMasterLink = iBaseVoucherType;
                        // Packs two values into one int: the base document type in the low 24 bits
                        // and the link value from bit 24 up. For example, base type 1281 with link
                        // value 2 gives 1281 | (2 << 24) = 33555713. A base type of 2^24 or more
                        // would collide with the link value bits.
                        tgSourceFld.iMasterLink |= Convert.ToInt32(loReader["iLinkValue"]) << 24;
                        int nLinkPathId = Convert.ToInt32(loReader["iLinkPathId"]);

                        // Filter fields come from the socket when links are enabled there, and
                        // otherwise from mCore_LinkFields for this path.
                        if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetSocketFlag(iCompId).LinkEnabled)
                        {
                            int[] arrFilterFields = ProngHorn.GetFilterFieldsForLink(nLinkPathId, iCompId);
                            if (arrFilterFields != null && arrFilterFields.Length != 0)
                            {
                                for (int k = 0; k < arrFilterFields.Length; k++)
                                {
                                    lstFilters.Add(new FilterCriteria() { FilterFieldID = arrFilterFields[k] });
                                }
                            }
                        }
                        else
                        {
                            sqlText = string.Format("select iFieldId from mCore_LinkFields{0} WITH (READUNCOMMITTED) where iLinkPathId = {1}", GetSuffix(iCompId), nLinkPathId);
                            loLinkCommand = db.GetSqlStringCommand(sqlText);
                            loLinkReader = db.ExecuteReader(loLinkCommand);
                            while (loLinkReader.Read())
                            {
                                lstFilters.Add(new FilterCriteria() { FilterFieldID = Convert.ToInt32(loLinkReader["iFieldId"]) });
                            }
                            if (loLinkReader != null && !loLinkReader.IsClosed)
                                loLinkReader.Close();
                        }
                        // ToArray takes a snapshot, so the Clear for the next base type does not
                        // empty this column's criteria.
                        tgSourceFld.ArrFilterCriteria = lstFilters.ToArray();

                        LinkDefinition loLinkDef = new LinkDefinition();
                        loLinkDef.LinkId = nLinkPathId;
                        if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetSocketFlag(iCompId).LinkEnabled)
                        {
                            // The socket branch fills nine settings. IsAllowBackDatedLinking,
                            // bConsolidateOnDoc and bAddToBase are read only in the SQL branch and
                            // are not set on this path.
                            LinkDef loSocketLinkDef = ProngHorn.LoadLinkDefSocket(nLinkPathId, iCompId);
                            loLinkDef.LoadPendingDoc = Convert.ToInt32(loSocketLinkDef.iLoadPendingDoc);
                            loLinkDef.LoadField = loSocketLinkDef.iLoadField;
                            loLinkDef.RaiseLinkDoc = loSocketLinkDef.bRaiseLinkDoc;
                            loLinkDef.LinkCannotExceedBaseValue = loSocketLinkDef.bLinkCannotExceedBaseValue;
                            loLinkDef.UseLinkForLoading = loSocketLinkDef.bUseLinkForLoading;
                            loLinkDef.LoadBaseDocDtlsAtLinking = loSocketLinkDef.bLoadBaseDocDtlsAtLinking;
                            loLinkDef.IsLinkOptional = loSocketLinkDef.bLinkIsOptional;
                            loLinkDef.IsDontSelectPartial = loSocketLinkDef.bDoNotAllowSelection;
                            loLinkDef.IsCheckStock = loSocketLinkDef.bCheckStock;
                        }
                        else
                        {
                            // The later flag columns come through ISNULL with 0, so a missing
                            // value reads as false.
                            sqlText = string.Format("select iLoadPendingDoc, iLoadField, bRaiseLinkDoc, bLinkCannotExceedBaseValue, bUseLinkForLoading, bLoadBaseDocDtlsAtLinking, bLinkIsOptional, bDoNotAllowSelection, ISNULL(bCheckStock, 0) bCheckStock, ISNULL(bAllowBackDatedLinking, 0) bAllowBackDatedLinking, ISNULL(bConsolidateondocument, 0) bConsolidateondocument, ISNULL(iActions, 0) iActions from mCore_LinkPath{0} WITH (READUNCOMMITTED) where iLinkPathId = {1}", GetSuffix(iCompId), nLinkPathId);
                            loLinkCommand = db.GetSqlStringCommand(sqlText);
                            loLinkReader = db.ExecuteReader(loLinkCommand);
                            // When no path row exists, loLinkDef keeps its defaults apart from
                            // LinkId.
                            if (loLinkReader.Read())
                            {
                                loLinkDef.LoadPendingDoc = Convert.ToInt32(loLinkReader["iLoadPendingDoc"]);
                                loLinkDef.LoadField = Convert.ToInt32(loLinkReader["iLoadField"]);
                                loLinkDef.RaiseLinkDoc = Convert.ToBoolean(loLinkReader["bRaiseLinkDoc"]);
                                loLinkDef.LinkCannotExceedBaseValue = Convert.ToBoolean(loLinkReader["bLinkCannotExceedBaseValue"]);
                                loLinkDef.UseLinkForLoading = Convert.ToBoolean(loLinkReader["bUseLinkForLoading"]);
                                loLinkDef.LoadBaseDocDtlsAtLinking = Convert.ToBoolean(loLinkReader["bLoadBaseDocDtlsAtLinking"]);
                                loLinkDef.IsLinkOptional = Convert.ToBoolean(loLinkReader["bLinkIsOptional"]);
                                loLinkDef.IsDontSelectPartial = Convert.ToBoolean(loLinkReader["bDoNotAllowSelection"]);
                                loLinkDef.IsCheckStock = Convert.ToBoolean(loLinkReader["bCheckStock"]);
                                loLinkDef.IsAllowBackDatedLinking = Convert.ToBoolean(loLinkReader["bAllowBackDatedLinking"]);
                                loLinkDef.bConsolidateOnDoc = Convert.ToBoolean(loLinkReader["bConsolidateondocument"]);
                                // Convert.ToBoolean makes any nonzero iActions true.
                                loLinkDef.bAddToBase = Convert.ToBoolean(loLinkReader["iActions"]);
                            }
                            if (loLinkReader != null && !loLinkReader.IsClosed)
                                loLinkReader.Close();
                        }

                        // Reads the mapping for the same link path as nLinkPathId, taken again
                        // from the outer reader. The inner reader must be closed before the next
                        // outer row, because the outer reader stays open across the whole loop.
                        sqlText = string.Format("select iBaseFieldId, iLinkFieldId from mCore_MapLinkFields{0} WITH (READUNCOMMITTED) where iLinkPathId = {1} --and iBaseFieldId <> iLinkFieldId", GetSuffix(iCompId), Convert.ToInt32(loReader["iLinkPathId"]));
                        loLinkCommand = db.GetSqlStringCommand(sqlText);
                        loLinkReader = db.ExecuteReader(loLinkCommand);
                        List<IdNamePair> lstMappings = new List<IdNamePair>();
                        while (loLinkReader.Read())
                        {
                            // Each mapping holds a base field id in ID and the linked field id in
                            // Tag.
                            lstMappings.Add(new IdNamePair() { ID = Convert.ToInt32(loLinkReader["iBaseFieldId"]), Tag = Convert.ToInt32(loLinkReader["iLinkFieldId"]) });
                        }
                        if (loLinkReader != null && !loLinkReader.IsClosed)
                            loLinkReader.Close();
                        loLinkDef.Mappings = lstMappings.ToArray();
                        // Tag holds the whole LinkDefinition for this column, including its
                        // mappings.
                        tgSourceFld.Tag = loLinkDef;
                        lfResult.Add(tgSourceFld);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while building link columns stores the message and returns null, and
                // the outer reader is closed in the finally below.
                m_strCatchException = e.Message;
                return null;
            }
            finally
            {
                if ((loReader != null) && !loReader.IsClosed)
                    loReader.Close();
            }
            #endregion

            // A reserve-stock value of exactly 1 adds MaxRelease. Values above 1 add the read-only
            // Reserve column instead.
            if (lnReserveStock == 1 && iVoucherType != 1022)
            {
                // MaxRelease follows the link columns and comes before the position 1 user fields.
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "MaxRelease";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 89;
                lfResult.Add(tgSourceFld);
            }

            #region Pos 1
            // Position 1 fields follow the link columns and MaxRelease.
            if (loFooterUDF != null)
            {
                VWVoucherFields[] laFieldsExtra = loFooterUDF.Where(p => p.iPosition == 1).ToArray();
                if (laFieldsExtra != null)
                    lfResult.AddRange(laFieldsExtra);
                if (DocFldType == DocFieldsType.DTypeBodyGrid && loFooterValueUDF != null)
                {
                    laFieldsExtra = loFooterValueUDF.Where(p => p.iPosition == 1).ToArray();
                    if (laFieldsExtra != null)
                        lfResult.AddRange(laFieldsExtra);
                }
            }
            #endregion

            #region Body currency
            // A currency position of 2 places currency, exchange rate and local exchange rate in
            // the body. A position of 1 put them in the header earlier.
            if (lnCurrencyPos == 2 && iVoucherType != 1022)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Currency";
                tgSourceFld.sCaption = tgSourceFld.sFieldName;
                tgSourceFld.iDataTypeId = 12;
                tgSourceFld.iFieldId = 14;
                lfResult.Add(tgSourceFld);

                if (bInputExchRate)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "ExchangeRate";
                    tgSourceFld.sCaption = tgSourceFld.sFieldName;
                    tgSourceFld.iDataTypeId = 6;
                    tgSourceFld.iFieldId = 15;
                    lfResult.Add(tgSourceFld);
                }
            }
            // The body local exchange rate needs the document setting. In the SQL branch that
            // setting was already cleared when the company preference is off.
            if (bLocalExchRate && lnCurrencyPos == 2 && iVoucherType != 1022)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "LocExchangeRate";
                tgSourceFld.sCaption = tgSourceFld.sFieldName;
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 145;
                lfResult.Add(tgSourceFld);
            }
            #endregion

            #region Rate
            if (FConvert.IsItSales(iVoucherType) && iVoucherType != 1022)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Rate";
                // A production rate option of 1 makes the rate read-only.
                tgSourceFld.bReadOnly = lnProductionOptions == 1;
                // The rate formula worked out above, or the stored one when no behaviour applied,
                // is preloaded into Rate.
                tgSourceFld.sPreload = lsRateFormula;
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 27;
                // Rate hides when fields or amounts are hidden. When only "hide amount for users"
                // is set, login 1 still sees it.
                tgSourceFld.bHidden = (lbHideField | lbHideAmount) || (lbHideAmountForUsers && iLoginId != 1);
                lfResult.Add(tgSourceFld);
            }
            #endregion

            #region Pos 2
            // Position 2 fields sit between Rate and Gross.
            if (loFooterUDF != null)
            {
                VWVoucherFields[] laFieldsExtra = loFooterUDF.Where(p => p.iPosition == 2).ToArray();
                if (laFieldsExtra != null)
                    lfResult.AddRange(laFieldsExtra);
                if (DocFldType == DocFieldsType.DTypeBodyGrid && loFooterValueUDF != null)
                {
                    laFieldsExtra = loFooterValueUDF.Where(p => p.iPosition == 2).ToArray();
                    if (laFieldsExtra != null)
                        lfResult.AddRange(laFieldsExtra);
                }
            }
            #endregion

            #region Gross
            if (FConvert.IsItSales(iVoucherType) && iVoucherType != 1022)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Gross";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.iFieldId = 28;
                // Gross hides on the amount flags only. lbHideField, which also hides Rate, does
                // not hide it.
                tgSourceFld.bHidden = lbHideAmount || (lbHideAmountForUsers && iLoginId != 1);
                lfResult.Add(tgSourceFld);

                if (DocFldType == DocFieldsType.DTypeBodyGrid)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "VoucherGross";
                    tgSourceFld.sCaption = tgSourceFld.sFieldName;
                    tgSourceFld.iDataTypeId = 6;
                    // 1073741852 is 1073741824 + 28, the grid copy of Gross.
                    tgSourceFld.iFieldId = 1073741852;
                    // The grid copy of gross follows only the general hide-amount flag, not the
                    // per-user one.
                    tgSourceFld.bHidden = lbHideAmount;
                    lfResult.Add(tgSourceFld);
                }
            }
            #endregion

            #region Pos 3
            // Position 3 fields come after Gross and before the batch and bins columns.
            if (loFooterUDF != null)
            {
                VWVoucherFields[] laFieldsExtra = loFooterUDF.Where(p => p.iPosition == 3).ToArray();
                if (laFieldsExtra != null)
                    lfResult.AddRange(laFieldsExtra);
                if (DocFldType == DocFieldsType.DTypeBodyGrid && loFooterValueUDF != null)
                {
                    laFieldsExtra = loFooterValueUDF.Where(p => p.iPosition == 3).ToArray();
                    if (laFieldsExtra != null)
                        lfResult.AddRange(laFieldsExtra);
                }
            }
            #endregion

            #region Batch after amount
            if (bEnableBatch && !bBatchBeforeQty)
            {
                if ((lbUpdateInv | bUpdateBatch) || FConvert.IsItWMSBatch(iVoucherType))
                {
                    if (FConvert.IsItSales(nVouTypeForFilter) && iVoucherType != 1022)
                    {
                        // Setting bBatchShown here lets the mfg and expiry dates and the batch
                        // rates further down appear.
                        bBatchShown = true;
                        tgSourceFld = new VWVoucherFields();
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.bBody = true;
                        tgSourceFld.sFieldName = "Batch";
                        tgSourceFld.sCaption = "";
                        tgSourceFld.iFieldId = 13;
                        tgSourceFld.bReadOnly = bOutward;
                        lfResult.Add(tgSourceFld);

                        // When the batch follows gross, Reserve goes straight after it, under the
                        // same bins condition as the standalone Reserve block.
                        if (bReserve)
                        {
                            if (!(FConvert.IsItSales(iVoucherType) & bShowBins & bVoucherBins) || bHideBins)
                            {
                                tgSourceFld = new VWVoucherFields();
                                tgSourceFld.iFieldOrder = lnFieldOrder++;
                                tgSourceFld.bBody = true;
                                tgSourceFld.sFieldName = "Reserve";
                                tgSourceFld.sCaption = "";
                                tgSourceFld.iFieldId = 22;
                                tgSourceFld.bReadOnly = true;
                                lfResult.Add(tgSourceFld);
                            }
                        }
                    }
                }
            }
            #endregion

            #region Bins
            // The bins block also adds Reserve, and transfers get a second bins column with id 84.
            if ((FConvert.IsItSales(iVoucherType) & bShowBins & bVoucherBins) && !bHideBins && iVoucherType != 1022)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Bins";
                tgSourceFld.bHidden = bHideBins;
                tgSourceFld.sCaption = tgSourceFld.sFieldName;
                tgSourceFld.iFieldId = 85;
                tgSourceFld.iDataTypeId = 12;
                // iMasterLink is 12 for both bins columns.
                tgSourceFld.iMasterLink = 12;
                lfResult.Add(tgSourceFld);

                if (FConvert.IsItTransfer(nVouTypeForFilter))
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "Bins 2";
                    tgSourceFld.bHidden = bHideBins;
                    tgSourceFld.sCaption = tgSourceFld.sFieldName;
                    // Bins 2 uses id 84 and Bins uses 85.
                    tgSourceFld.iFieldId = 84;
                    tgSourceFld.iDataTypeId = 12;
                    tgSourceFld.iMasterLink = 12;
                    lfResult.Add(tgSourceFld);
                }
                // This is the Reserve column that the standalone and batch blocks leave out when
                // bins are shown.
                if (bReserve)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "Reserve";
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iFieldId = 22;
                    tgSourceFld.bReadOnly = true;
                    lfResult.Add(tgSourceFld);
                }
            }
            #endregion

            #region Mfg and Exp dates
            // Manufacturing and expiry dates are asked for only on inward documents that already
            // show a batch column.
            if (bBatchShown && !bOutward && iVoucherType != 1022)
            {
                if (bMfgDate)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "MfgDate";
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iDataTypeId = 4;
                    tgSourceFld.iFieldId = 36;
                    lfResult.Add(tgSourceFld);
                }
                if (bExpDate)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "ExpDate";
                    tgSourceFld.sCaption = "";
                    tgSourceFld.iDataTypeId = 4;
                    tgSourceFld.iFieldId = 37;
                    lfResult.Add(tgSourceFld);
                }
            }
            #endregion

            // This is the RMA placement after bins and dates. It needs the same RMA support, stock
            // update and sales-group masked type as the before-quantity form.
            if (!bRMABeforeQuantity && iVoucherType != 1022 && ((FConvert.IsItSales(nVouTypeForFilter) & bRMASupport) & lbUpdateInv))
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "RMA";
                tgSourceFld.sCaption = tgSourceFld.sFieldName;
                tgSourceFld.iFieldId = 38;
                lfResult.Add(tgSourceFld);
            }

            // The inward RFID placement needs the same RFID value of 1 as the outward one.
            if (FConvert.IsItSales(iVoucherType) && !bOutward && lnRFID == 1)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "RFID";
                tgSourceFld.sCaption = "RFID";
                tgSourceFld.iDataTypeId = 0;
                tgSourceFld.iFieldId = 129;
                tgSourceFld.iColumnWidth = 120;
                lfResult.Add(tgSourceFld);
            }

            #region Skid
            // The skid and default status pair appear together, and only when skids are enabled.
            if (((FConvert.IsItSales(iVoucherType) && nVouTypeForFilter == 9216) || (!bOutward & lbUpdateInv)) & bEnableSkid)
            {
                // Skid fields appear for type 9216 in the sales group, or on inward documents that
                // update stock. In either case skids must be enabled.
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Skid";
                // A nomenclature of 0 uses the caption "Skid" and any other value uses "Pallet".
                tgSourceFld.sCaption = btNomenclature == 0 ? "Skid" : "Pallet";
                // The skid column is mandatory.
                tgSourceFld.bMandatory = true;
                tgSourceFld.iDataTypeId = 12;
                tgSourceFld.iFieldId = 130;
                tgSourceFld.iColumnWidth = 120;
                lfResult.Add(tgSourceFld);
            }
            if (((FConvert.IsItSales(iVoucherType) && nVouTypeForFilter == 9216) || (!bOutward & lbUpdateInv)) & bEnableSkid)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "DefaultStatus";
                tgSourceFld.sCaption = "Default Status";
                tgSourceFld.iDataTypeId = 9;
                // The default value lists status codes and their captions as pairs separated by
                // commas.
                tgSourceFld.sDefaultValue = "0,Available,1,Inspection,2,Hold,4,Damaged";
                tgSourceFld.iFieldId = 159;
                tgSourceFld.iColumnWidth = 120;
                lfResult.Add(tgSourceFld);
            }
            #endregion

            // QC status is shown only for sales-group types that have QC enabled, and never for
            // type 1022.
            if ((FConvert.IsItSales(iVoucherType) & bEnableQC) && iVoucherType != 1022)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "QCStatus";
                tgSourceFld.sCaption = "QC Status";
                tgSourceFld.iFieldId = 57;
                tgSourceFld.iColumnWidth = 120;
                lfResult.Add(tgSourceFld);
            }

            #region Reference and department
            // Reference is added here only when it was not already placed before Amount.
            if (bCashBank || (bJournal && nVouTypeForFilter != 3840 && nVouTypeForFilter != 4096))
            {
                // Reference needs the document to update accounts, or to be 7168 or 5888.
                if (bUpdateFA || nVouTypeForFilter == 7168 || nVouTypeForFilter == 5888)
                {
                    if (!bReferenceBeforeAmount)
                    {
                        tgSourceFld = new VWVoucherFields();
                        tgSourceFld.iFieldOrder = lnFieldOrder++;
                        tgSourceFld.bBody = true;
                        tgSourceFld.sFieldName = "Reference";
                        tgSourceFld.sCaption = "";
                        tgSourceFld.iFieldId = 83;
                        tgSourceFld.iColMap = lnBillAdj;
                        lfResult.Add(tgSourceFld);
                    }
                }
                // Department appropriation comes from bit 3 (8) of the misc flags.
                if (bDeptAppropriation)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.sFieldName = "DeptApprop";
                    tgSourceFld.sCaption = tgSourceFld.sFieldName;
                    tgSourceFld.iFieldId = 88;
                    lfResult.Add(tgSourceFld);
                }
            }
            #endregion

            #region Net, user and role
            // Net and the user, role and user-value fields exist only in the body grid request.
            if (DocFldType == DocFieldsType.DTypeBodyGrid)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "Net";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.sCaption = "";
                tgSourceFld.iFieldId = 75;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "VoucherNet";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.sCaption = "";
                // 1073741899 is 1073741824 + 75, the grid copy of Net.
                tgSourceFld.iFieldId = 1073741899;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                // User, Role and the user values are added as non-body fields.
                tgSourceFld.bBody = false;
                tgSourceFld.sFieldName = "User";
                tgSourceFld.iDataTypeId = 1;
                tgSourceFld.sCaption = "User";
                // User takes id 78, the same id as the session field Modified user. The two never
                // appear together, because one needs a body-grid request and the other a session
                // request.
                tgSourceFld.iFieldId = 78;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = false;
                tgSourceFld.sFieldName = "Role";
                tgSourceFld.iDataTypeId = 1;
                tgSourceFld.sCaption = "Role";
                tgSourceFld.iFieldId = 147;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = false;
                tgSourceFld.sFieldName = "UserVal1";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.sCaption = "User value 1";
                tgSourceFld.iFieldId = 148;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = false;
                tgSourceFld.sFieldName = "UserVal2";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.sCaption = "User value 2";
                tgSourceFld.iFieldId = 149;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = false;
                tgSourceFld.sFieldName = "UserVal3";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.sCaption = "User Value 3";
                tgSourceFld.iFieldId = 150;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = false;
                tgSourceFld.sFieldName = "UserVal4";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.sCaption = "User value 4";
                tgSourceFld.iFieldId = 151;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = false;
                tgSourceFld.sFieldName = "UserVal5";
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.sCaption = "User value 5";
                tgSourceFld.iFieldId = 152;
                lfResult.Add(tgSourceFld);
            }
            #endregion

            // Whatever body user fields were not pulled forward earlier are added here, in their
            // original order.
            if (loBodyUDF != null)
                lfResult.AddRange(loBodyUDF);

            // The body due date uses id 7, while the header form uses id 6.
            if (lnDueDate == 2 && iVoucherType != 1022)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.sFieldName = ((nVouTypeForFilter == 5888 || nVouTypeForFilter == 7168) && !bMFcVcr) ? "MaturityDate" : "DueDate";
                tgSourceFld.sCaption = "";
                tgSourceFld.iDataTypeId = 4;
                // The body due date is named by the same rule as the header one.
                tgSourceFld.iFieldId = 7;
                tgSourceFld.bBody = true;
                tgSourceFld.bClearDate = true;
                lfResult.Add(tgSourceFld);
            }

            #region Posting fields
            if (loPostingUDF != null)
            {
                // Posting fields get their generated debit and credit account fields only for add
                // and body-grid requests. Other request types receive the posting fields alone.
                if (DocFldType == DocFieldsType.DTypeAdd || DocFldType == DocFieldsType.DTypeBodyGrid)
                {
                    for (int k = 0; k < loPostingUDF.Length; k++)
                    {
                        // Each posting field is added just before its own Dr and Cr account
                        // fields.
                        lfResult.Add(loPostingUDF[k]);
                        if (loPostingUDF[k].bPostToAccount)
                        {
                            if (loPostingUDF[k].bAllowDebitAccount)
                            {
                                tgSourceFld = new VWVoucherFields();
                                tgSourceFld.iFieldOrder = lnFieldOrder++;
                                tgSourceFld.bBody = false;
                                // Posting debit-account fields take 134217728 (bit 27) + k + 1001,
                                // and credit fields take + k + 2001. For example, the first
                                // posting field (k = 0) gets 134218729 and 134219729. The two
                                // ranges stay apart only while there are fewer than 1000 posting
                                // fields.
                                tgSourceFld.iFieldId = 134217728 + k + 1001;
                                // Names and captions append DrAcc and Dr A/C to the posting
                                // field's own, so a posting field named Freight gives
                                // FreightDrAcc.
                                tgSourceFld.sFieldName = loPostingUDF[k].sFieldName + "DrAcc";
                                tgSourceFld.bHidden = loPostingUDF[k].bHidden;
                                tgSourceFld.sCaption = loPostingUDF[k].sCaption + "Dr A/C";
                                // The default account is stored as text from the posting field's
                                // configured account id.
                                tgSourceFld.sDefaultValue = Convert.ToString(loPostingUDF[k].iDebitAccount);
                                // The generated account fields are lookups with data type 12 and
                                // iMasterLink 1.
                                tgSourceFld.iDataTypeId = 12;
                                tgSourceFld.iMasterLink = 1;
                                lfResult.Add(tgSourceFld);
                            }
                            if (loPostingUDF[k].bAllowCreditAccount)
                            {
                                tgSourceFld = new VWVoucherFields();
                                tgSourceFld.iFieldOrder = lnFieldOrder++;
                                tgSourceFld.bBody = false;
                                // Credit-account ids start at 134219729 and rise by one per
                                // posting field index.
                                tgSourceFld.iFieldId = 134217728 + k + 2001;
                                tgSourceFld.sFieldName = loPostingUDF[k].sFieldName + "CrAcc";
                                tgSourceFld.bHidden = loPostingUDF[k].bHidden;
                                tgSourceFld.sCaption = loPostingUDF[k].sCaption + "Cr A/C";
                                tgSourceFld.sDefaultValue = Convert.ToString(loPostingUDF[k].iCreditAccount);
                                tgSourceFld.iDataTypeId = 12;
                                tgSourceFld.iMasterLink = 1;
                                lfResult.Add(tgSourceFld);
                            }
                        }
                    }
                }
                else
                {
                    // Other request types get the posting fields without any generated account
                    // fields.
                    lfResult.AddRange(loPostingUDF);
                }
            }
            #endregion

            #region Batch rates
            // Batch rates need a shown batch column on an inward document and the batch rate
            // preference.
            if ((bBatchShown && !bOutward) & bBatchRate)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.iDataTypeId = 6;
                tgSourceFld.sFieldName = "BatchRate";
                tgSourceFld.sCaption = "Batch Rate";
                tgSourceFld.iFieldId = 108;
                lfResult.Add(tgSourceFld);

                // A batch rate caption that is empty or missing leaves out that extra rate column.
                if (lsBatchRate1Caption != string.Empty)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.iDataTypeId = 6;
                    tgSourceFld.sFieldName = "BatchRate1";
                    tgSourceFld.sCaption = lsBatchRate1Caption;
                    tgSourceFld.iFieldId = 109;
                    lfResult.Add(tgSourceFld);
                }
                if (lsBatchRate2Caption != string.Empty)
                {
                    tgSourceFld = new VWVoucherFields();
                    tgSourceFld.iFieldOrder = lnFieldOrder++;
                    tgSourceFld.bBody = true;
                    tgSourceFld.iDataTypeId = 6;
                    tgSourceFld.sFieldName = "BatchRate2";
                    tgSourceFld.sCaption = lsBatchRate2Caption;
                    tgSourceFld.iFieldId = 110;
                    lfResult.Add(tgSourceFld);
                }
            }
            #endregion

            #region Session fields
            // Entry user and Modified user come last in a session request, followed only by the
            // base-link pair.
            if (DocFldType == DocFieldsType.DTypeSession)
            {
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.iDataTypeId = 0;
                tgSourceFld.sFieldName = "Entry user";
                tgSourceFld.sCaption = "Entry user";
                tgSourceFld.iFieldId = 73;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.iDataTypeId = 0;
                tgSourceFld.sFieldName = "Modified user";
                tgSourceFld.sCaption = "Modified user";
                tgSourceFld.iFieldId = 78;
                lfResult.Add(tgSourceFld);
            }
            // Base-link number and date are session fields, and only for documents that at least
            // one base document links into.
            if (DocFldType == DocFieldsType.DTypeSession & bBaseLinkRemarksFieldReq)
            {
                // The base-link fields use ids 143 and 144 and follow the entry and modified user
                // fields.
                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "BaseLinkDocNumber";
                tgSourceFld.sCaption = "Base Link doc. number";
                tgSourceFld.iDataTypeId = 0;
                tgSourceFld.iFieldId = 143;
                lfResult.Add(tgSourceFld);

                tgSourceFld = new VWVoucherFields();
                tgSourceFld.iFieldOrder = lnFieldOrder++;
                tgSourceFld.bBody = true;
                tgSourceFld.sFieldName = "BaseLinkDocdate";
                tgSourceFld.sCaption = "Base Link doc. date";
                tgSourceFld.iDataTypeId = 4;
                tgSourceFld.iFieldId = 144;
                lfResult.Add(tgSourceFld);
            }
            #endregion

            // Return the fields in the order they were added, which matches their iFieldOrder
            // values.
            return lfResult.ToArray();
        }
    }
}
