/*
 * Builds the ribbon toolbar for the transaction window from the voucher type, the voucher settings
 * and the company module rights, and offers a write-only setter for a security rights array.
 * InitializeRibbon first adds the main tab. It then asks rbnTrans for a stored structure keyed by
 * voucher type, user and company, and builds the layout by hand only when that call returns false.
 * The hand-built layout places each button by explicit column and row. Which buttons appear, and
 * where, depends on masked voucher type codes, flags in m_objVoucherSettings and the CDID object
 * held in the application properties. Modules with OnEvent 0 get their own tab, and on both paths
 * the ribbon ends up converted to a toolbar.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// Write-only: the setter stores the caller's array reference in m_arrSecurityRights
        /// without copying, so later changes the caller makes to that array are seen through the
        /// field, and there is no getter to read it back.
        /// </summary>
        public int[] SecurityRights
        {
            set { m_arrSecurityRights = value; }
        }

        /// <summary>
        /// Adds the main tab, then either relies on the structure rbnTrans loads or builds three
        /// groups on that tab (main, properties, print/barcode), plus an optional external modules
        /// tab. Buttons are placed by explicit column and row arguments, so the column and row
        /// counts passed to each AddGroup call must cover the largest cell any branch uses.
        /// </summary>
        private void InitializeRibbon()
        {
            int iTab = 0;
            // The main tab is created before the stored structure check, so it exists on both
            // paths, and its index is the tab argument for all three groups built below.
            iTab = rbnTrans.AddTab
            (
                GlobalPref.GetResourceValueResx("lblMain")
            );

            // When GetRibbonStructure returns true, the whole hand-built layout in this block is
            // skipped and only ConvertToToolBar runs. Edits to the layout here therefore take
            // effect only for voucher type, user and company combinations where it returns false.
            if (!rbnTrans.GetRibbonStructure(m_iVoucherType.ToString(), GlobalPref.iUserId, GlobalPref.iCompId))
            {
                // Both rights default to true, so with no CDID entry in the application properties
                // the rights-driven flag on Print, Print barcode, Export to XML and Settings is
                // passed as false.
                bool bFATag = true;
                bool bTranSetting = true;

                if (Application.Current.Properties["CDID"] != null)
                {
                    // PrintExport drives the flag argument on Print, Print barcode and Export to
                    // XML, and TranSettings drives the same argument on the Settings (voucher
                    // wizard) button.
                    CDID objCompInfo = Application.Current.Properties["CDID"] as CDID;
                    bFATag = objCompInfo.ModulesRights.FARights.PrintExport;
                    bTranSetting = objCompInfo.ModulesRights.FARights.TranSettings;
                }

                // Tests a single bit, 262144, of MiscFlag; when it is set, the main group gets an
                // extra Save version button and one extra row. This bit test is separate from
                // Misc.UpdateFA, which the properties group checks instead.
                bool bUpdateFA = (m_objVoucherSettings.Misc.MiscFlag & 262144UL) != 0;

                // Three columns wide. There are 3 rows for the nine standard buttons, or 4 when
                // Save version makes ten, because ten buttons in three columns spill into a fourth
                // row.
                int iGroup = rbnTrans.AddGroup
                (
                    "grpMain",
                    3,
                    bUpdateFA ? 4 : 3,
                    false,
                    iTab
                );

                // iCol and iRow walk the main group's grid left to right: each button takes the
                // current cell and post-increments iCol, and the checks against 3 wrap to the next
                // row. Without Save version the rows are New, Save, Delete / Prev, Next, Suspend /
                // Authorize, Reject, Stop. With it, every later button shifts one cell, so Delete
                // starts row 1 and Stop sits alone at column 0 of row 3.
                int iCol = 0;
                int iRow = 0;
                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("VoucherNew"),
                    "btn_New",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/New.png",
                    iCol++,
                    iRow,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("VoucherSave"),
                    "btn_Save",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/save.png",
                    iCol++,
                    iRow,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                // This button takes column 2 of row 0, which makes iCol 3 and triggers the wrap
                // before Delete. Without it, Delete takes that cell instead.
                if (bUpdateFA)
                {
                    rbnTrans.AddImageandTextButton
                    (
                        GlobalPref.GetResourceValueResx("VoucherSaveVersion"),
                        "btn_SaveVersion",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/save.png",
                        iCol++,
                        iRow,
                        1,
                        1,
                        23,
                        enumTextImageRelation.ImageAboveText,
                        false,
                        false,
                        iTab
                    );
                }

                // Each wrap check runs after a button has post-incremented iCol, so a value of 3
                // means the row is full. Without a check, the next button would be placed at
                // column 3, outside the three columns declared for the group.
                if (iCol == 3)
                {
                    iCol = 0;
                    ++iRow;
                }

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("VoucherDelete"),
                    "btn_Delete",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/delete.png",
                    iCol++,
                    iRow,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                if (iCol == 3)
                {
                    iCol = 0;
                    ++iRow;
                }

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("VoucherPrevious"),
                    "btn_Prev",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/Previous.png",
                    iCol++,
                    iRow,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                if (iCol == 3)
                {
                    iCol = 0;
                    ++iRow;
                }

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("VoucherNext"),
                    "btn_Next",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/Next.png",
                    iCol++,
                    iRow,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                if (iCol == 3)
                {
                    iCol = 0;
                    ++iRow;
                }

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("Suspend"),
                    "btn_Suspend",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/Suspend.png",
                    iCol++,
                    iRow,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                if (iCol == 3)
                {
                    iCol = 0;
                    ++iRow;
                }

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("Authorize"),
                    "btn_Authorize",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/Authorize.png",
                    iCol++,
                    iRow,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                if (iCol == 3)
                {
                    iCol = 0;
                    ++iRow;
                }

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("Reject"),
                    "btn_Reject",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/Cancel.png",
                    iCol++,
                    iRow,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                if (iCol == 3)
                {
                    iCol = 0;
                    ++iRow;
                }

                // Stop is the last button in the group, so no wrap check follows it.
                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("Stop"),
                    "btn_Stop",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/reject.png",
                    iCol++,
                    iRow,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                bool bIsPayment = false;
                bool bIsRec = false;

                // Masking with 65280 keeps bits 8 to 15 of the voucher type and drops the low
                // byte, so every type with the same high byte is classed together; for example
                // 4864 + 7 = 4871 masks to 4864 and counts as a payment. The compared values all
                // differ, so at most one of bIsPayment, bIsRec and bIsASV can be true.
                bIsPayment = ((m_iVoucherType & 65280) == 4864) ? true : false;
                bIsRec = ((m_iVoucherType & 65280) == 4608) ? true : false;

                bool bIsASV = ((m_iVoucherType & 65280) == 7168 || (m_iVoucherType & 65280) == 5888) ? true : false;

                // Row count for the properties group. m_bSalesType gives 5 rows; a payment voucher
                // or masked type 8704 or 2816 gives 4; anything else gives 3. The rows hold the fixed
                // buttons in rows 0 and 1, the optional buttons in row 2, and Auto allocate with
                // Update stock value reaching row 3.
                iGroup = rbnTrans.AddGroup
                (
                    "grpProperties",
                    3,
                    (m_bSalesType) ? 5 : (bIsPayment || (m_iVoucherType & 65280) == 8704 || (m_iVoucherType & 65280) == 2816) ? 4 : 3,
                    false,
                    iTab
                );

                // The properties group uses fixed cells. Row 0 holds Copy document, Revert to last
                // save and Print; row 1 holds Copy to clipboard, Paste and, at column 2, one
                // optional button chosen by the voucher type; row 2 holds the type-specific
                // buttons placed below.
                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("Copydocument"),
                    "btn_Copydocument",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/copy.png",
                    0,
                    0,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("RevertlastSave"),
                    "btn_Revert_to_lastSave",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/revert.png",
                    1,
                    0,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                // The flag argument before the tab index is !bFATag, so it is true only when CDID
                // is present and its PrintExport right is false.
                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("btnPrint"),
                    "btn_Print",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/print.png",
                    2,
                    0,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    !bFATag,
                    iTab
                );

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("CopytoClipboard"),
                    "btn_Copy_to_Clipboard",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/clipboard.png",
                    0,
                    1,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("Pastefromclipboard"),
                    "btn_Paste_from_clipboard",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/Paste.png",
                    1,
                    1,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                // Fills cell (2,1) for payments, for receipts and, when Misc.UpdateFA is set, for
                // bIsASV types. In every other case that cell goes to Mark convert, Auto allocate
                // or Posting details below.
                if (bIsPayment || bIsRec || (bIsASV && m_objVoucherSettings.Misc.UpdateFA))
                {
                    rbnTrans.AddImageandTextButton
                    (
                        GlobalPref.GetResourceValueResx("Raiseachequereturn"),
                        "btn_Raise_Chq_Ret",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/Cheque.png",
                        2,
                        1,
                        1,
                        1,
                        23,
                        enumTextImageRelation.ImageAboveText,
                        false,
                        false,
                        iTab
                    );
                }

                // Counts the cells at the start of row 2 taken before Suspend save. It becomes 1
                // when Posting details lands at column 1, which shifts Suspend save and Auto
                // allocate one cell right. Example: a payment puts Add to stock at (0,2) and
                // Posting details at (1,2), giving 1, so Suspend save goes to (2,2).
                int iPostingDetails = 0;

                // With Misc.UpdateFA set, (2,1) already holds Raise cheque return, so Mark convert
                // moves to the start of row 2 and Posting details follows at column 1. Without it,
                // Mark convert takes the still free cell (2,1).
                if (bIsASV)
                {
                    if (m_objVoucherSettings.Misc.UpdateFA)
                    {
                        rbnTrans.AddImageandTextButton
                        (
                            GlobalPref.GetResourceValueResx("MarkConvert"),
                            "btn_MarkConvert",
                            iGroup, 
                            @"/Focus.Transactions.UI;component/Resources/Link.png",
                            0,
                            2,
                            1,
                            1,
                            23,
                            enumTextImageRelation.ImageAboveText,
                            false,
                            false,
                            iTab
                        );
                    }
                    else
                    {
                        rbnTrans.AddImageandTextButton
                        (
                            GlobalPref.GetResourceValueResx("MarkConvert"),
                            "btn_MarkConvert",
                            iGroup,
                            @"/Focus.Transactions.UI;component/Resources/Link.png",
                            2,
                            1,
                            1,
                            1,
                            23,
                            enumTextImageRelation.ImageAboveText,
                            false,
                            false,
                            iTab
                        );
                    }
                }

                // Payments put Add to stock at the start of row 2, which is why their Posting
                // details goes to column 1 further down.
                if (bIsPayment)
                {
                    rbnTrans.AddImageandTextButton
                    (
                        GlobalPref.GetResourceValueResx("AddToStock"),
                        "btn_AddToStock",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/Save.png",
                        0,
                        2,
                        1,
                        1,
                        23,
                        enumTextImageRelation.ImageAboveText,
                        false,
                        false,
                        iTab
                    );
                }

                // Posting details lands in one of three cells, depending on what earlier branches
                // took. Receipts, and bIsASV types without Misc.UpdateFA, put it at (0,2). bIsASV
                // with Misc.UpdateFA puts it at (1,2) after Mark convert. Types that are none of
                // the three put it, or Auto allocate, at (2,1). Payments put it at (1,2) after Add
                // to stock.
                if (!bIsPayment && (bIsRec || bIsASV))
                {
                    if (bIsASV && m_objVoucherSettings.Misc.UpdateFA)
                    {
                        rbnTrans.AddImageandTextButton
                        (
                            GlobalPref.GetResourceValueResx("btnPostingDetails"),
                            "btn_Account",
                            iGroup,
                            @"/Focus.Transactions.UI;component/Resources/Detailed.png",
                            1,
                            2,
                            1,
                            1,
                            23,
                            enumTextImageRelation.ImageAboveText,
                            false,
                            false,
                            iTab
                        );

                        // Column 0 of row 2 holds Mark convert here, so the count moves Suspend
                        // save to column 2.
                        iPostingDetails++;
                    }
                    else
                    {
                        // Reached for receipts and for bIsASV types without Misc.UpdateFA, where
                        // (0,2) has not been used yet.
                        rbnTrans.AddImageandTextButton
                        (
                            GlobalPref.GetResourceValueResx("btnPostingDetails"),
                            "btn_Account",
                            iGroup,
                            @"/Focus.Transactions.UI;component/Resources/Detailed.png",
                            0,
                            2,
                            1,
                            1,
                            23,
                            enumTextImageRelation.ImageAboveText,
                            false,
                            false,
                            iTab
                        );
                    }
                }
                else if (!bIsPayment)
                {
                    // For masked type 11008, the free cell (2,1) gets Auto allocate instead of
                    // Posting details. The Auto allocate block further down excludes 11008, so
                    // btn_AutoAllocate is added only once for that type.
                    if ((m_iVoucherType & 65280) == 11008)
                    {
                        rbnTrans.AddImageandTextButton
                        (
                            "Auto Allocate",
                            "btn_AutoAllocate",
                            iGroup,
                            @"/Focus.Transactions.UI;component/Resources/Detailed.png",
                            2,
                            1,
                            1,
                            1,
                            23,
                            enumTextImageRelation.ImageAboveText,
                            false,
                            false,
                            iTab
                        );
                    }
                    else
                    {
                        rbnTrans.AddImageandTextButton
                        (
                            GlobalPref.GetResourceValueResx("btnPostingDetails"),
                            "btn_Account",
                            iGroup,
                            @"/Focus.Transactions.UI;component/Resources/Detailed.png",
                            2,
                            1,
                            1,
                            1,
                            23,
                            enumTextImageRelation.ImageAboveText,
                            false,
                            false,
                            iTab
                        );
                    }
                }
                else if (bIsPayment)
                {
                    // Reached only for payments, whose Add to stock already took (0,2).
                    rbnTrans.AddImageandTextButton
                        (
                        GlobalPref.GetResourceValueResx("btnPostingDetails"),
                        "btn_Account",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/Detailed.png",
                        1,
                        2,
                        1,
                        1,
                        23,
                        enumTextImageRelation.ImageAboveText,
                        false,
                        false,
                        iTab
                    );

                    iPostingDetails++;
                }

                // Masked type 8704 also gets Add to stock at (0,2), and Reverse entry at (2,2)
                // further down.
                if ((m_iVoucherType & 65280) == 8704)
                {
                    rbnTrans.AddImageandTextButton
                    (
                        GlobalPref.GetResourceValueResx("AddToStock"),
                        "btn_AddToStock",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/Save.png",
                        0,
                        2,
                        1,
                        1,
                        23,
                        enumTextImageRelation.ImageAboveText,
                        false,
                        false,
                        iTab
                    );
                }

                if (m_bSalesType)
                {
                    rbnTrans.AddImageandTextButton
                    (
                        GlobalPref.GetResourceValueResx("BOMInput"),
                        "btn_BOMInput",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/Save.png",
                        0,
                        2,
                        1,
                        1,
                        23,
                        enumTextImageRelation.ImageAboveText,
                        false,
                        false,
                        iTab
                    );
                }

                // Suspend save is added in row 2 on every hand-built path. Its column is 1 when
                // iPostingDetails is 0 and 2 when it is 1, so it sits right after whatever holds
                // the start of row 2.
                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("SuspendSave"),
                    "btn_SuspendSave",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/Suspend.png",
                    iPostingDetails + 1,
                    2,
                    1,
                    1,
                    23,
                    enumTextImageRelation.ImageAboveText,
                    false,
                    false,
                    iTab
                );

                // Reverse entry takes the last cell of row 2 for masked types 8704 and 3584.
                if ((m_iVoucherType & 65280) == 8704 || (m_iVoucherType & 65280) == 3584)
                {
                    rbnTrans.AddImageandTextButton
                    (
                        GlobalPref.GetResourceValueResx("ReverseEntry"),
                        "btn_ReverseJV",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/refresh.png",
                        2,
                        2,
                        1,
                        1,
                        23,
                        enumTextImageRelation.ImageAboveText,
                        false,
                        false,
                        iTab
                    );
                }

                // Adds Auto allocate and Update stock value for masked type 2816, or for
                // sales-type documents that are not inward documents and not type 11008 (that type
                // already got Auto allocate at (2,1)). Auto allocate goes in row 2, two cells past
                // the Posting details offset. Update stock value opens row 3, which these cases
                // get because their row count is 4 or 5.
                if ((m_iVoucherType & 65280) == 2816 || (!m_bInwardsDoc && (m_bSalesType && (m_iVoucherType & 65280) != 11008)))
                {
                    rbnTrans.AddImageandTextButton
                    (
                        "Auto Allocate",
                        "btn_AutoAllocate",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/Detailed.png",
                        iPostingDetails + 2,
                        2,
                        1,
                        1,
                        23,
                        enumTextImageRelation.ImageAboveText,
                        false,
                        false,
                        iTab
                    );

                    rbnTrans.AddImageandTextButton
                    (
                        "Update stock value",
                        "btn_UpdateStockVal",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/Detailed.png",
                        0,
                        3,
                        1,
                        1,
                        23,
                        enumTextImageRelation.ImageAboveText,
                        false,
                        false,
                        iTab
                    );
                }

                // bIsSales adds Print barcode and bIsBase adds Close link, so this one-column
                // group's row count is 3 plus one for each flag. A sales voucher used as a base
                // gets 5 rows; a non-sales voucher not used as a base gets 3.
                bool bIsSales = FConvert.IsItSales(m_iVoucherType);
                bool bIsBase = m_objVoucherSettings.UsedAsBase;

                iGroup = rbnTrans.AddGroup
                (
                    "grpPrintBarcode",
                    1,
                    ((bIsSales) ? ((bIsBase) ? 5 : 4) : ((bIsBase) ? 4 : 3)),
                    false,
                    iTab
                );

                // iCtr stacks the buttons down column 0. The optional buttons come first, so
                // Export to XML, Settings and Close fill the last three rows in every case.
                int iCtr = 0;

                if (bIsBase)
                {
                    rbnTrans.AddImageandTextButton
                    (
                        GlobalPref.GetResourceValueResx("CloseLink"),
                        "btn_CloseLink",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/Link.png",
                        0,
                        iCtr++,
                        1,
                        1,
                        45,
                        enumTextImageRelation.ImageBeforeText,
                        false,
                        false,
                        iTab
                    );
                }

                if (bIsSales)
                {
                    rbnTrans.AddImageandTextButton
                    (
                        GlobalPref.GetResourceValueResx("PrintBarcode"),
                        "btn_Printbarcode",
                        iGroup,
                        @"/Focus.Transactions.UI;component/Resources/barcode.png",
                        0,
                        iCtr++,
                        1,
                        1,
                        45,
                        enumTextImageRelation.ImageBeforeText,
                        false,
                        !bFATag,
                        iTab
                    );
                }

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("ExporttoXML"),
                    "btn_ExporttoXML",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/xml.png",
                    0,
                    iCtr++,
                    1,
                    1,
                    45,
                    enumTextImageRelation.ImageBeforeText,
                    false,
                    !bFATag,
                    iTab
                );

                // The Settings button's flag is !bTranSetting, so it is true only when CDID is
                // present and its TranSettings right is false.
                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("Settings"),
                    "btn_Voucher_Wizard",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/Wizard.png",
                    0,
                    iCtr++,
                    1,
                    1,
                    45,
                    enumTextImageRelation.ImageBeforeText,
                    false,
                    !bTranSetting,
                    iTab
                );

                rbnTrans.AddImageandTextButton
                (
                    GlobalPref.GetResourceValueResx("btnClose"),
                    "btn_Close",
                    iGroup,
                    @"/Focus.Transactions.UI;component/Resources/close.png",
                    0,
                    iCtr++,
                    1,
                    1,
                    45,
                    enumTextImageRelation.ImageBeforeText,
                    false,
                    false,
                    iTab
                );

                // External modules need both the window's m_bExternalModules flag and a non-null
                // array; the null check keeps the Where call below from running on a null array.
                if (m_bExternalModules && m_objVoucherSettings.ArrExternalModules != null)
                {
                    // Only modules with OnEvent 0 become buttons; if none match, no extra tab is
                    // added.
                    ExternalModules[] objExternalModules = m_objVoucherSettings.ArrExternalModules.Where(p => p.OnEvent == 0).ToArray();
                    if (objExternalModules.Length > 0)
                    {
                        // iTab now points at the new tab, so the group and buttons below are
                        // placed there rather than on the main tab.
                        iTab = rbnTrans.AddTab
                        (
                            GlobalPref.GetResourceValueResx("ExternalModules")
                        );

                        // One column, with one row per filtered module, matching the row index i
                        // that each button uses.
                        int iGroup1 = rbnTrans.AddGroup
                        (
                            "grpExternal",
                            1,
                            objExternalModules.Length,
                            false,
                            iTab
                        );

                        for (int i = 0; i < objExternalModules.Length; i++)
                        {
                            // Button names use the index within the filtered array, not within
                            // ArrExternalModules, so btnExternal0 is the first module with OnEvent
                            // 0. Any mapping from a button name back to a module must apply the
                            // same filter in the same order.
                            rbnTrans.AddImageandTextButton
                            (
                                objExternalModules[i].ButtonCaption,
                                "btnExternal" + i.ToString(),
                                iGroup1,
                                @"/Focus.Transactions.UI;component/Resources/Detailed.png",
                                0,
                                i,
                                1,
                                1,
                                45,
                                enumTextImageRelation.ImageBeforeText,
                                false,
                                false,
                                iTab
                            );
                        }
                    }
                }
            }
            // Runs on both paths, whether the structure was loaded or built here, so the ribbon
            // always ends in toolbar form.
            rbnTrans.ConvertToToolBar();
        }
    }
}
