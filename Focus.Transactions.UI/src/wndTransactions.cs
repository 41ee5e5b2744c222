/*
 * Sets which ribbon buttons of the transaction screen are enabled, based on the user's security
 * right codes, the voucher type and the voucher settings. ImplementDefaultSecurity reads
 * m_arrSecurityRights, m_iVoucherType, m_bView, m_bAuthOnly, m_objVoucherSettings and GlobalPref,
 * then calls rbnTrans.EnableButton or DisableButton for each button. When the rights array is null
 * it shows a message, closes the screen and sets m_bClosing instead. The checks run in a fixed
 * order, so the last block that touches a button decides its final state. The voucher settings
 * must be assigned before the method runs, because they are read without a null check.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Linq;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Xml.XPath;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.Export;
using Focus.MRP;
using Focus.MRP.DataStructs;
using Focus.Printing;
using Focus.Printing.UI;
using Focus.Security.DataStructs;
using Focus.Transactions;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.RD.DataStructs;
using Focus.Company.DataStructs;
using Focus.Company;
using FControls;
using Microsoft.Win32;
using FocusWpfControls;
#endregion



namespace Focus.Transactions.UI
{
    /// <summary>
    /// Transaction entry screen. Holds the document being edited and enables or disables
    /// the ribbon commands according to the security rights of the user.
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        #region Declarations
        private object m_objPrevCellValue;
        private int m_iPrevCellValue;
        /// <summary>
        ///  holds VoucherType id.
        /// </summary>
        public int m_iVoucherType;
        /// <summary>
        /// Holds the document with all the levels of data - Header, Body and Footer.
        /// </summary>
        public Transaction m_objTrans;
        private bool bFullScreen;
        private bool bLoaded;
        private bool m_bSourceSingleSelectionInBin;
        private bool m_bTargetSingleSelectionInBin;

        int m_iHeaderCode = 0;
        int m_iHeaderBookNo = 0;
        int m_iHeaderInvTag = 0;
        int m_iHeaderFaTag = 0;
        int m_iCurrencyId = 0;
        Int32 m_iHeaderExchangeIndex = -1;
        Int32 m_iHeaderLocExchangeIndex = -1;
        int m_iPickCreditDaysFrom = 0;
        Int32 m_iDueDateType = 0;
        Int32 m_iDueDateValue = 0;

        int m_iTime = 0;
        int m_iNoOfDecimals = 0;
        int m_iPricebookTag = 7;
        int m_iOutputiItem = -1;
        Decimal m_dGeneralRoundOff = 0; // Captures the amount that has been rounded off
        Decimal m_dRatePreload = 0;
        VoucherFlags m_objFlags;

        List<Decimal> m_lstReceiptGross = null;

        #region Header floating (hidden) fields

        private double dOrigPopupHeight;
        // Body floating (hidden) fields and their column numbers,
        short m_iItemCol = -1,
        m_iRateCol = -1,
        m_iQtyCol = -1,
        m_iAltQtyCol = -1,
        m_iMaxReleaseCol = -1,
        m_iGrossCol = -1,
        m_iDebitCol = -1,
        m_iCreditCol = -1,
        m_iAmountCol = -1,
        m_iBookCol = -1,
        m_iCodeCol = -1,
        m_iTaxCodeCol = -1,
        m_iUnitCol = -1,
        m_iBatchCol = -1,
        m_iBatchRateCol = -1,
        m_iBatchRate1Col = -1,
        m_iBatchRate2Col = -1,
        m_iRMACol = -1,
        m_iBinsCol = -1,
        m_iBins2Col = -1,
        m_iIssueWHCol = -1,
        m_iBillwiseCol = -1,
        m_iExchangeRateCol = -1,
        m_iLocalExchangeRateCol = -1,
        m_iDueDateCol = -1,
        m_iCurrencyCol = -1,
        m_iMfgDateCol = -1,
        m_iExpDateCol = -1,
        m_iRctIssueCol = -1,
        m_iLRDate = -1,
        m_iLRDateCol = -1,
        m_iHeaderDueDateIndex = -1,
        m_iDescriptionCol = -1,
        m_iAliasCol = -1,
        m_iSetNameCol = -1,
        m_iSetCodeCol = -1,
        m_iSetRateCol = -1,
        m_iSetAliasCol = -1,
        m_iSetQtyCol = -1,
        m_iRctDiscountCol = -1,
        m_iRFIDCol = -1,
        m_iSkidCol = -1,
        m_iReserveCol = -1,
        m_iRelAllocCol = -1,
        m_iQCCol = -1,
        m_iDefStatCol = -1,
        m_iToSkidCol = -1,
        m_iFromSkidCol = -1;
        #endregion Header floating (hidden) fields
        /// <summary>
        /// Of these flags, ImplementDefaultSecurity reads m_bView and m_bAuthOnly. Only when both
        /// are true does it switch the ribbon into the restricted mode that disables New, Save,
        /// Suspend, Print and the copy, paste and reversal commands.
        /// </summary>
        bool
        m_bSalesType,
        m_bOnSaveBillwise,
        m_bUpdateFA,
        m_bNegative,
        m_bInwardsDoc,
        m_bView,
        m_bDirty,
        m_bBodyDirty,
        m_bHeaderIssues,
        m_bToggleSummary,
        m_bDontCheckBatch,
        m_bAuthOnly,
        m_bHideNet,
        m_bLinkModified,
        m_bBatchModified,
        m_bBinModified,
        m_bNoWHBin,
        m_bNoWH2Bin;

        #region Settings of voucher switches and other fields
        /// <summary>
        /// holds all the current selected voucher setting parameters.
        /// </summary>
        public VWVoucherSettings m_objVoucherSettings = null;
        double m_dAngle = 34;
        decimal m_dMaxIssueRct;
        FDateTimePicker dtDate;
        Date m_HeaderDueDate;

        bool m_bLoadingFromVersion,
        m_bToggleHeader,
        m_bExplicitlyDeleting,
        m_bExernalModuleCalling;

        double m_dScaleX = 1.0;
        double m_dSCaleY = 1.0;
        decimal m_dExchangeRate = 1.0M;
        string
        m_strOldVoucherNo,
        m_strItemFilter;
        AccountTypes m_BookHeader;
        AccountTypes m_CodeHeader;
        BillAdjustment[] m_arrBillAdjusted;
        #endregion Settings of voucher switches and other fields

        #region Client Globals

        // Rights for individual events
        public int[] m_arrSecurityRights;

        // For access to Info Panel Cell Values
        List<InfoColumns> m_lstInfoColumns;
        // For access to Info Panel Field Values
        List<InfoColumns> m_lstInfoFields;
        List<IdNamePair> m_lstUnitConversion,
        m_lstCurrencyExchange,
        m_lstDueDates,
        m_lstBodyCodeType,
        m_lstBodyBookType,
        m_lstInvBatches,
        m_lstRMANos,
        m_lstBillwiseData,
        m_lstBins,
        m_lstBins2,
        m_lstLinks,
        m_lstSetIds;

        List<LoadedData> m_lstLoadedData;

        List<IdNamePair> m_lstAccoutToPost, m_lstNoBatches, m_lstNoExpiry, m_lstNoMfg, m_lstNoRma, m_lstNoBins, m_lstProdBinCapacity,m_lstNoWHBins, m_lstNoWH2Bins;

        // Error management for required fields
        FErrorProvider objFErrorProvider = null;
        List<HeaderFieldProperties> m_lstHeaderFields = null;
        List<FooterFieldProperties> m_lstFooterFields = null;
        public List<IdNamePair> LinkFields;

        // Screen, Layout, Tags visible columns indexes
        List<Int32> m_lstScreenColIndex,
        m_lstLayoutColIndex,
            m_lstTagsColIndex;

        // For Storring Appropriation Details
        List<IdNamePair> m_lstAppropriation;

        // For Storing Reservation Details
        private List<IdNamePair> m_lstReservation;

        // For Storing Rel/Alloc
        private List<IdNamePair> m_lstRelAllocation;

        // For Storing Releases
        private List<IdNamePair> m_lstRelease;

        List<IdNamePair> m_lstMaxQtyForLink;
        List<Reservations> m_arrOldReservations;

        string m_strLastBatch;

        // For storing LinkColumns
        List<IdNamePair> m_lstLinkColumns;

        //To store Used Serial No in Item List
        List<IdNamePair> m_lstUsedBatchNo;
        List<IdNamePair> m_lstFreeRows = null;

        // To store the gridRowID's where popup needs to be opened
        List<Int32> m_lstOpenBillPop;

        // To store the gridRowID's and the Version
        List<int> m_lstVersion;

        List<AccountTypes> m_lstCodeTypes, m_lstBookTypes;

        bool m_bLoading = false;
        bool m_bLinkLoading = false;
        VWVoucherTriggers[] m_arrTriggers = null;

        public Byte m_iFailedReason = 10;

        // For module based externalization
        private bool m_bExternalModules;
        private bool m_bBatchInInf = false;
        private bool m_bBinInInf = false;
        private bool m_bRmaInInf = false;
        private bool m_bResInInf = false;
        private bool m_bARAPInInf = false;
        private bool m_bLCInInf = false;
        #endregion Client Globals

        #region General Loading Globals.
        // For Resetting the Transaction controls
        bool m_bResetting = false;
        /// <summary>
        /// ImplementDefaultSecurity sets this to true right after it closes the screen because the
        /// rights array is null.
        /// </summary>
        bool m_bClosing;

        bool m_bDontApplyScheme = false,
        m_bMaximized = false;
        decimal m_dVATPerc = 0.00M;
        int m_iItemPreload = 0,
        m_iLastHeaderMasterId = 0;
        byte m_iRoundingType = 1;

        bool ROUNDOFF = false;

        bool m_bZoomback = false;
        LoadTransactionBy m_objLoadBy;
        #endregion General Loading Globals

        #region MRP Globals

        ProductionOrderHeader objProductionHeader = null;
        ProductionReturnData objProductionRetData = null;
        List<ProdOutPutCostingPerData> lstProdOutPutCostingPerData = null;
        #endregion MRP Globals

        #region Scheme Globals
        Focus.Pos.UI.Schemes.SchemesErpImplAbstract m_Schemes = null;
        String[] m_arrUnitData = new String[4];
        #endregion Scheme Globals

        #region Screen Globals
        private Storyboard sbOpen;
        private VWVoucherFields[] m_arrFields;
        private UIElement m_objLastControl;
        private VWInfoPanel[] m_arrVWInfoPanel;
        private List<RatesParam> m_lstRatesParam;
        private List<ItemRates> m_lstItemRates;
        private List<MasterVars> m_lstMasterVars;
        private List<IdNamePair> m_lstColumnGroupFilter;
        private string _Title;
        private bool bResetCalledNotDone;
        private object[][] arrBodyData;
        private List<bool> lstIssRct;
        private bool m_bSaving;
        private bool m_bVersion;
        private SaveStatus objRet;
        private bool m_bSmsRemoved;
        private Output m_objReturn;
        private bool m_bSavingFinished;
        private bool m_bPrevSuspended;
        private bool m_bFromConvert;
        private string[] m_arrLinkVoucherNos;
        private bool m_bLoadingFromLinkCheckRule;
        private bool m_bLoaded;
        private int m_iLastBodyMasterId;
        private bool m_bLoadingSet;
        private bool m_bPasteFromClipboard;
        private UserFavorites m_objFavorites;
        #endregion Screen Globals
        #endregion Declarations

        /// <summary>
        /// Each right check uses a Where filter to test whether the code appears anywhere in
        /// m_arrSecurityRights. Duplicates in the array and the order of its codes therefore have
        /// no effect. A missing code disables the button and a present one enables it, except for
        /// right 351, whose presence disables copy and paste.
        /// </summary>
        private void ImplementDefaultSecurity()
        {
            // Below rights are required for any document
            if (m_arrSecurityRights == null)
            {
                // Only a null rights array takes this path. An empty array passes, and the later
                // checks then disable every button that needs a right code to be present.
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoViewRights"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // The method returns right after closing, so in this case no ribbon button state
                // is changed at all.
                this.CloseScreen(false);
                m_bClosing = true;
                return;
            }

            // always enable suspend button
            rbnTrans.EnableButton("btn_Suspend");

            // No later step in this method enables SaveVersion again, so it always ends up
            // disabled here.
            rbnTrans.DisableButton("btn_SaveVersion");

            // Now check for other rights
            // Edit/Save
            if (m_arrSecurityRights.Where(p => p == 2).ToArray().Length == 0 ||
                (FConvert.IsItWMSConfirm(m_iVoucherType) && ((m_iVoucherType & 0xFF00) != 11776)))
            {
                // This branch runs when right 2 is missing, or when FConvert.IsItWMSConfirm
                // accepts the voucher type and its high byte (m_iVoucherType & 0xFF00) is not
                // 11776 (0x2E00). Inside it, a WMS-confirm type whose high byte is 11264 (0x2C00)
                // loses only New and leaves Save untouched, even when right 2 is absent. For
                // example, type 0x2C05 masks to 0x2C00, which is 11264.
                if (FConvert.IsItWMSConfirm(m_iVoucherType) && (m_iVoucherType & 0xFF00) == 11264)
                {
                    rbnTrans.DisableButton("btn_New");
                }
                else
                {
                    // All other cases in this branch, including a plain lack of right 2, lose both
                    // Save and New.
                    rbnTrans.DisableButton("btn_Save");
                    rbnTrans.DisableButton("btn_New");

                }
            }
            else
            {
                // Reached only when right 2 is present and the type is either not a WMS
                // confirmation or has the high byte 11776. These enables can still be undone by
                // the authorize-only block and the accounting-tag check further down.
                rbnTrans.EnableButton("btn_Save");
                rbnTrans.EnableButton("btn_New");
            }

            // Authorize, Reject and Stop always start disabled here, and nothing later in this
            // method enables them.
            rbnTrans.DisableButton("btn_Authorize");
            rbnTrans.DisableButton("btn_Reject");
            rbnTrans.DisableButton("btn_Stop");

            // Right 206 alone decides the voucher wizard button; no later block changes it.
            if (m_arrSecurityRights.Where(p => p == 206).ToArray().Length == 0)
            {
                rbnTrans.DisableButton("btn_Voucher_Wizard");
            }
            else
            {
                rbnTrans.EnableButton("btn_Voucher_Wizard");
            }

            if (m_arrSecurityRights.Where(p => p == 258).ToArray().Length == 0)
            {
                rbnTrans.DisableButton("btn_Account");
            }
            else
            {
                rbnTrans.EnableButton("btn_Account");
            }

            // Print
            if (m_arrSecurityRights.Where(p => p == 7).ToArray().Length == 0)
            {
                // Right 7 governs Print, but the authorize-only block below can still disable it
                // afterwards.
                rbnTrans.DisableButton("btn_Print");
            }
            else
            {
                rbnTrans.EnableButton("btn_Print");
            }

            if (m_arrSecurityRights.Where(p => p == 6).ToArray().Length == 0)
            {

                // Right 6 alone decides Delete; no later block in this method touches it.
                rbnTrans.DisableButton("btn_Delete");

            }
            else
            {
                rbnTrans.EnableButton("btn_Delete");
            }

            if (m_arrSecurityRights.Where(p => p == 9).ToArray().Length == 0)
            {

                rbnTrans.DisableButton("btn_Printbarcode");

            }
            else
            {
                rbnTrans.EnableButton("btn_Printbarcode");
            }

            if (m_arrSecurityRights.Where(p => p == 13).ToArray().Length == 0)
            {

                rbnTrans.DisableButton("btn_ExporttoXML");

            }
            else
            {
                rbnTrans.EnableButton("btn_ExporttoXML");
            }

            if (m_arrSecurityRights.Where(p => p == 270).ToArray().Length == 0)
            {

                // Right 270 decides Suspend and overrides the unconditional enable at the top of
                // the method. The authorize-only block below can disable it again afterwards.
                rbnTrans.DisableButton("btn_Suspend");

            }
            else
            {
                rbnTrans.EnableButton("btn_Suspend");
            }

            // Authorize
            if (m_bView && m_bAuthOnly)
            {
                // This block runs after the Save, New, Print and Suspend checks, so it overrides
                // them when both m_bView and m_bAuthOnly are true. AddToStock, ReverseJV and
                // Raise_Chq_Ret are disabled here, but the checks for rights 316, 317 and 325 run
                // later and set their final state.
                rbnTrans.DisableButton("btn_New");
                rbnTrans.DisableButton("btn_Save");
                rbnTrans.DisableButton("btn_Suspend");
                rbnTrans.DisableButton("btn_Print");
                rbnTrans.DisableButton("btn_Paste_from_clipboard");
                rbnTrans.DisableButton("btn_Raise_Chq_Ret");
                rbnTrans.DisableButton("btn_Copydocument");
                rbnTrans.DisableButton("btn_Raise_Chq_Ret");
                rbnTrans.DisableButton("btn_AddToStock");
                rbnTrans.DisableButton("btn_ReverseJV");
            }

            // Close link rights
            if (m_objVoucherSettings.UsedAsBase)
            {
                // Close-link is only ever disabled here, and only for vouchers marked UsedAsBase
                // whose user lacks right 219. In every other case its state is left as it was
                // before this method.
                if (m_arrSecurityRights.Where(p => p == 219).ToArray().Length == 0)
                {
                    rbnTrans.DisableButton("btn_CloseLink");
                }
            }

            if (m_arrSecurityRights.Where(p => p == 309).ToArray().Length == 0)
            {

                // Right 309 alone controls the suspend-and-save button.
                rbnTrans.DisableButton("btn_SuspendSave");
            }
            else
            {

                rbnTrans.EnableButton("btn_SuspendSave");
            }

            if (m_arrSecurityRights.Where(p => p == 316).ToArray().Length == 0)
            {

                // Because this check runs after the authorize-only block, right 316 decides the
                // final state of AddToStock even in authorize-only mode.
                rbnTrans.DisableButton("btn_AddToStock");
            }
            else
            {

                rbnTrans.EnableButton("btn_AddToStock");
            }

            if (m_arrSecurityRights.Where(p => p == 317).ToArray().Length == 0)
            {

                // Likewise, right 317 decides the final state of ReverseJV regardless of the
                // earlier authorize-only disable.
                rbnTrans.DisableButton("btn_ReverseJV");
            }
            else
            {

                rbnTrans.EnableButton("btn_ReverseJV");
            }

            if (m_arrSecurityRights.Where(p => p == 325).ToArray().Length == 0)
            {

                // Right 325 decides the final state of Raise_Chq_Ret, overriding both disables in
                // the authorize-only block.
                rbnTrans.DisableButton("btn_Raise_Chq_Ret");
            }
            else
            {

                rbnTrans.EnableButton("btn_Raise_Chq_Ret");
            }

            // Copy and paste are left untouched for user ids of 1 or lower. For higher ids,
            // holding right 351 disables both buttons and lacking it enables them. Enabling paste
            // here overrides the disable from the authorize-only block.
            if (GlobalPref.iUserId > 1)
            {
                if (m_arrSecurityRights.Where(p => p == 351).ToArray().Length != 0)
                {
                    rbnTrans.DisableButton("btn_Copy_to_Clipboard");
                    rbnTrans.DisableButton("btn_Paste_from_clipboard");
                }
                else
                {
                    rbnTrans.EnableButton("btn_Copy_to_Clipboard");
                    rbnTrans.EnableButton("btn_Paste_from_clipboard");
                }                
            }

            // Mark-convert is checked only when the masked high byte is 7168 (0x1C00) or 5888
            // (0x1700); for other voucher types the button keeps its current state. For example,
            // type 0x1C03 & 0xFF00 gives 0x1C00, which is 7168, so right 345 decides the button.
            if ((m_iVoucherType & 0xFF00) == 7168 || (m_iVoucherType & 0xFF00) == 5888)
            {
                if (m_arrSecurityRights.Where(p => p == 345).ToArray().Length == 0)
                {
                    rbnTrans.DisableButton("btn_MarkConvert");
                }
                else
                {
                    rbnTrans.EnableButton("btn_MarkConvert");
                }
            }

            #region Accounting Parameter Module
            // When the FA Tag is not configured for the voucher, saving is disabled
            if (GlobalPref.Pref.FATag > 0)
            {
                // This check applies only when the global FA tag is positive and the voucher
                // settings have UpdateFA set. Because it runs last, it overrides any earlier
                // enabling of Save and New.
                if (m_objVoucherSettings.Misc.UpdateFA)
                {
                    bool bResult = false;
                    // bResult becomes true when the voucher has no masters list, or when none of
                    // its masters has MasterType equal to the FA tag. For example, with FATag 5
                    // and masters of types 3 and 4, no match is found, so Save and New are
                    // disabled.
                    if (m_objVoucherSettings.Documents.VoucherMasters == null)
                        bResult = true;
                    else if (m_objVoucherSettings.Documents.VoucherMasters.Where(p => p.MasterType == GlobalPref.Pref.FATag).ToArray().Length == 0)
                        bResult = true;

                    if (bResult)
                    {
                        rbnTrans.DisableButton("btn_New");
                        rbnTrans.DisableButton("btn_Save");
                        // The error box appears every time this method runs while the accounting
                        // tag is missing from the voucher's masters.
                        FMessageBox.Show("You will not be able to save document unless accounting tag is enabled.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            #endregion
        }
    }
}
