/*
 * Drives printing, PDF export, preview, layout design, e-mailing and Excel filling for one or more
 * vouchers from a popup window. A caller sets VoucherType (after IsPrintBarcode, which that setter
 * reads), the transaction or its header ids, and the option flags. The embedded grid then raises
 * PrintVoucherClicked, and that handler dispatches on the pressed button. Most paths call
 * GetPrintObject, which loads the chosen layout and rearranges body rows for hidden set items and
 * for order, group or club settings. It then gathers field groups whose values come from
 * m_objTransaction into a wndInvoiceDesigner that produces the output. Rearranging replaces
 * m_objTransaction.BodyData in place, and m_arrNonDefaultRow, m_objLayoutInfo and the cached
 * m_arrDefualtFields are shared across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;
using Focus.Transactions.DataStructs;
using Microsoft.Win32;
using FControls;
using InvoiceFunction = Focus.RD.DataStructs.AggregateFunction;
using DOC = Focus.Common.DataStructs.VTFIELDID;
using VOUCHER_TYPE = Focus.Common.DataStructs.VTTYPE;
using DisplayPreference = Focus.TranSettings.DataStructs.DisplayPreferences;
using EmailsPreference = Focus.TranSettings.DataStructs.MailSettings;
using Focus.Export;


namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndPrintVoucher.xaml
    /// </summary>
    public partial class wndVoucherLayout : FPopupWindow
    {
        /// <summary>
        /// Ids of the user's permitted actions. They are checked for the Print_Unauthorised and
        /// Reprints actions and handed to every wndInvoiceDesigner built here. The field is null
        /// after the parameterless constructor, which skips both checks.
        /// </summary>
        int[] m_arrRights;
        /// <summary>
        /// Mail message edited through the EmailOption dialog. It is built once from the grid's
        /// address, CC and subject boxes, kept between clicks, and passed to the grid as MailData
        /// when a mail is sent.
        /// </summary>
        FMailMesseges m_oMsg;
        /// <summary>
        /// Sender password returned by the email dialog; handed to the grid before each send.
        /// </summary>
        String m_strFromPwd;
        /// <summary>
        /// True when the rights include Print_Unauthorised. It lets the User details group fetch
        /// approving users' contacts even for a voucher that is not approved.
        /// </summary>
        bool m_bPrintUnAuthorizeDocument;
        /// <summary>
        /// Field id and tag of each order, group or club level taken from the active body control.
        /// ArrangeGroupingData resets it on every call, and ArrangeClubByData uses it to decide
        /// which fields print the group name.
        /// </summary>
        List<IdValuePair> m_arrNewLevelsOrderBy;
        /// <summary>
        /// Set when a grid button is clicked; PrintVoucher(int, string) reports the time elapsed
        /// since this moment.
        /// </summary>
        private DateTime m_dtExecutionStart;

        /// <summary>
        /// Document number and header id of the voucher being output. Both are refreshed from the
        /// transaction header before each print and sent with the print and email counters.
        /// </summary>
        String m_strVoucherNo;
        int m_iHeaderId = 0;
        /// <summary>
        /// Full voucher type code. Masked with VTTYPE.ALL it gives the voucher family tested in
        /// GetVoucherFields.
        /// </summary>
        int m_iVoucherType;

        /// <summary>
        /// Header ids of every voucher to output. In Print and PDF the first entry is served by the
        /// transaction already set, and later ones are loaded by id. SendMail and PrintAndSendMail
        /// load every entry.
        /// </summary>
        int[] m_arrTranIds;

        List<int> m_lstProducts = new List<int>();
        List<string> m_arrProductNames = new List<string>();
        /// <summary>
        /// Voucher being output. Grouping steps replace its BodyData with reordered rows, so after
        /// GetPrintObject it may no longer hold the rows in their stored order.
        /// </summary>
        Transaction m_objTransaction;

        /// <summary>
        /// Field catalogue for the voucher type. It is built on the first GetVoucherFields call and
        /// reused while non-null, also by the Excel fill and by GetAttachmentFields.
        /// </summary>
        IdNamePair[] m_arrDefualtFields;
        /// <summary>
        /// Indexes of body rows the designer treats as non-default. FilterProducts,
        /// UpdateNonDefaultRow and IsValidCondition rebuild or clear it. Loading another voucher
        /// sets it to null, and ArrangeGroupByData empties it.
        /// </summary>
        List<int> m_arrNonDefaultRow;
        /// <summary>
        /// Positions of group-heading rows after headings are inserted. It is built only while
        /// null, so it reflects the first voucher grouped by this window.
        /// </summary>
        List<int> m_arrGroupingRow;
        /// <summary>
        /// Layout last loaded through a designer. Its pages drive grouping, hidden set items,
        /// ageing, attachments and modifier printing.
        /// </summary>
        LayoutInformation m_objLayoutInfo;

        /// <summary>
        /// Print count returned by the server after the last counted print.
        /// </summary>
        public Int16 m_iPrintCount = 0;
        int m_iDocumentSet = 0;
        /// <summary>
        /// Selects barcode layouts in the combo filter and makes each designer use sub-report 1.
        /// </summary>
        bool m_bPrintBarcode;
        /// <summary>
        /// Passed to the designer by PrintVoucher(int, string) as its PDF switch.
        /// </summary>
        bool m_bPrintToPDF;
        /// <summary>
        /// When true, GetPrintObject adds the LC fields group.
        /// </summary>
        bool m_bLinkToLC;
        /// <summary>
        /// Raised by GetVoucherFields when it meets a credit-period field; GetPrintObject then adds
        /// the payment-terms group. It is reset at the start of each GetPrintObject.
        /// </summary>
        bool m_bPaymentTerm;
        /// <summary>
        /// Guards the single Formula field per field build; GetVoucherFields sets it and
        /// GetPrintObject clears it.
        /// </summary>
        bool m_bFormulaAdded;
        /// <summary>
        /// Mirrors the grid's attachment checkbox. When true, GetPrintObject collects attached
        /// documents even if the layout lists none.
        /// </summary>
        bool m_bPrintAttachedDocument;
        /// <summary>
        /// True while the layout has a club-by body whose columns carry conditions.
        /// GetVoucherFields then skips club-by and group-by arrangement of body values.
        /// </summary>
        bool m_bClubByWithCondition;

        /// <summary>
        /// Body row count recorded by ArrangeGroupingData when reordering produced more rows than
        /// the body holds, else 0. GetVoucherFields halves it for transfer vouchers and passes it
        /// to GetBodyValue.
        /// </summary>
        int m_iOrderByBins;

        public wndVoucherLayout()
        {
            InitializeComponent();
            // The layout combo reads from a company-specific view whose name ends with the suffix
            // FConvert.GetSuffix returns for the current company id.
            m_grdPrintVoucher.m_optLayout.TableView = String.Format("cCore_InvoiceLayout{0}", FConvert.GetSuffix(GlobalPref.iCompId));
            // Captures the checkbox's initial state; m_grdPrintVoucher_AttachDocOnPrint keeps the
            // flag in step afterwards.
            m_bPrintAttachedDocument = m_grdPrintVoucher.chkPrintAttachmentDocument.IsChecked.Value;
        }

        public wndVoucherLayout(int[] arrActions)
        {
            // Same set-up as the parameterless constructor, plus the rights used for reprint
            // checks, unauthorised printing and the grid's own security.
            InitializeComponent();
            m_arrRights = arrActions;
            if (m_arrRights != null)
                m_bPrintUnAuthorizeDocument = m_arrRights.Where(p => p == (int)Common.UI.UserActions.Print_Unauthorised).Count() > 0;
            m_grdPrintVoucher.m_optLayout.TableView = String.Format("cCore_InvoiceLayout{0}", FConvert.GetSuffix(GlobalPref.iCompId));
            // The grid applies the same action ids to its own controls.
            m_grdPrintVoucher.ImplementSecurity(arrActions);
            m_bPrintAttachedDocument = m_grdPrintVoucher.chkPrintAttachmentDocument.IsChecked.Value;
        }

        /// <summary>
        /// Transaction (voucher data) of the document that needs to be printed.
        /// </summary>
        public Transaction Transaction { set { m_objTransaction = value; if (m_objTransaction != null) m_objTransaction.BodyData = FilterProducts(); else m_grdPrintVoucher.IsDataNotExists = true; } }

        /// <summary>
        /// This Array will contain header ids of a document.
        /// </summary>
        public int[] TransactionIds { set { m_arrTranIds = value; } }

        /// <summary>
        /// Document set Id. 
        /// This value will be assigned manually.
        /// </summary>
        public int DocumentSet { get { return m_iDocumentSet; } set { m_iDocumentSet = value; } }

        /// <summary>
        /// To print voucher in PDF format. Document Set Id and Printer Id will be ignored in this case.
        /// </summary>
        public bool IsPrintToPDF { get { return m_bPrintToPDF; } set { m_bPrintToPDF = value; } }

        /// <summary>
        /// Besides storing the type, the setter narrows the layout combo to layouts of this voucher
        /// type in the voucher module. It reads m_bPrintBarcode at that moment, so IsPrintBarcode
        /// has to be set first for barcode layouts to be listed. Setting it afterwards leaves the
        /// ordinary filter in place.
        /// </summary>
        public int VoucherType
        {
            set
            {
                m_iVoucherType = value;
                if (m_bPrintBarcode)
                    m_grdPrintVoucher.m_optLayout.Filter = String.Format("iReportId = {0} AND iModule = {1} AND iSubReportId = 1", m_iVoucherType, (byte)Common.DataStructs.Module.Vouchers);
                else
                    m_grdPrintVoucher.m_optLayout.Filter = String.Format("iReportId = {0} AND iModule = {1} AND (iSubReportId = 0 OR iSubReportId IS NULL)", m_iVoucherType, (byte)Common.DataStructs.Module.Vouchers);
                // By default Subreport Id will be 0, For Barode it is 1 .. 
                m_grdPrintVoucher.VoucherType = m_iVoucherType;
            }
        }

        public String VoucherNo { set { m_strVoucherNo = value; } }

        public int HeaderId { set { m_iHeaderId = value; } }

        /// <summary>
        /// Only a true value acts: it points the layout combo at the same company view and shrinks
        /// the window to a height of 200. Setting false afterwards keeps the height already
        /// applied.
        /// </summary>
        public bool IsPrintBarcode
        {
            set
            {
                m_bPrintBarcode = value;
                if (m_bPrintBarcode)
                {
                    m_grdPrintVoucher.m_optLayout.TableView = String.Format("cCore_InvoiceLayout{0}", FConvert.GetSuffix(GlobalPref.iCompId));
                    // Adjust Window size for Barcode Printing
                    this.Height = 200;
                }
            }
        }

        public bool IsLinkToLetterOfCredit { set { m_bLinkToLC = value; } }

        /// <summary>
        /// Set true by ClickPrintCount after any counted print, so callers can read it once the
        /// window closes.
        /// </summary>
        public bool Printed { get; set; }

        #region Products & Discounts

        /// <summary>
        /// Returns the body rows sorted by RowType and records which rows are not default
        /// printable. The server receives the product and rate of each Normal row and answers with
        /// default printable fields. When the answer's length differs from the row count, every row
        /// whose product matches none of the answer's ids, or that has no Sales part, is listed.
        /// With equal lengths the list is left as it was. Indexes refer to the sorted order, which
        /// is the order the Transaction setter assigns back to BodyData.
        /// </summary>
        TransBody[] FilterProducts()
        {
            List<TransBody> lstTranbObj = null;
            IdNamePair[] arrNonDefaultField = null;
            lstTranbObj = new List<TransBody>();
            // Default-field matching runs only when the first row carries sales data.
            if (m_objTransaction != null && m_objTransaction.BodyData != null && m_objTransaction.BodyData.Length > 0 && m_objTransaction.BodyData[0].Sales != null)
            {
                arrNonDefaultField = (IdNamePair[])GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetDefaultPrintableFields, m_objTransaction.BodyData.Where(p => p.RowType == _RowType.Normal).Select(p => new IdNamePair(p.Sales.Product, String.Empty, p.Sales.Rate)).ToList(), GlobalPref.iCompId });
                // OrderBy is stable, so rows of the same RowType keep their stored order.
                lstTranbObj.AddRange(m_objTransaction.BodyData.OrderBy(p => p.RowType));

                // It works this way if there is extra body and which is not derived from Header..
                if (arrNonDefaultField != null && arrNonDefaultField.Length != lstTranbObj.Count)
                {
                    m_arrNonDefaultRow = new List<int>();
                    for (int i = 0; i < lstTranbObj.Count; i++)
                    {
                        int j = 0;
                        for (; j < arrNonDefaultField.Length; j++)
                        {
                            if (lstTranbObj[i].Sales != null && lstTranbObj[i].Sales.Product == arrNonDefaultField[j].ID)
                                break;
                        }
                        // j reaches the end only when no id matched.
                        if (j >= arrNonDefaultField.Length)
                            m_arrNonDefaultRow.Add(i);
                    }
                }
            }
            else
            {
                // Reached when the body is empty or its first row has no sales part. Every row
                // that is not Normal is then marked non-default.
                lstTranbObj.AddRange(m_objTransaction.BodyData.OrderBy(p => p.RowType));
                m_arrNonDefaultRow = new List<int>();
                for (int i = 0; i < lstTranbObj.Count; i++)
                {
                    if (lstTranbObj[i].RowType != _RowType.Normal)
                        m_arrNonDefaultRow.Add(i);
                }
            }
            return lstTranbObj.ToArray();
        }

        #endregion

        /// <summary>
        /// Runs the action for the grid button pressed. Print, PDF and PrintAndSendMail walk every
        /// voucher in m_arrTranIds and every row of the chosen document set; the other buttons act
        /// on the current voucher or layout. Any exception is only traced, and by then the window
        /// is already closed for every button except EmailOption.
        /// </summary>
        private void m_grdPrintVoucher_PrintVoucherClicked(object Sender, ClickButton e)
        {
            wndInvoiceDesigner objPrint = null;
            TranSettings.DataStructs.DocumentSetBody[] arrDocSet = null;
            TranSettings.DataStructs.DocumentSetBody documentSet = null;

            // EmailOption leaves the window open, so a later SendMail click can still come from
            // it. Every other button closes the window first and then works from the fields and
            // grid values already set.
            if (e != ClickButton.EmailOption)
                this.Close();

            m_dtExecutionStart = DateTime.Now;
            try
            {
                // Draft mode replaces the whole switch below; DraftModePrinting acts only on New,
                // Modify and Print.
                if (m_grdPrintVoucher.DraftModePrinting)
                {
                    DraftModePrinting(e);
                }
                else
                {
                    // One pass when no id list was given, meaning only the transaction already set
                    // is used.
                    int iArrayLength = m_arrTranIds != null ? m_arrTranIds.Length : 1;

                    switch (e)
                    {
                        case ClickButton.Print:
                            {
                                /*
                                 * Document Set
                                 */
                                if (m_grdPrintVoucher.m_optDocSet.SelectedID > 0)
                                {
                                    // Each document-set row names a layout, an optional printer
                                    // and an advance filter; one print is made per passing row.
                                    arrDocSet = LoadDocumentset(m_grdPrintVoucher.m_optDocSet.SelectedID);
                                }

                                iArrayLength = m_arrTranIds != null ? m_arrTranIds.Length : 1;

                                // Printer name and continuous flag are carried from one designer
                                // to the next. After the first print, later prints in this loop
                                // reuse the printer the designer reported.
                                String strPrinterName = null;
                                bool isContinuousPrint = false;

                                for (int iCount = 0; iCount < iArrayLength; iCount++)
                                {
                                    // The first voucher is the one set through the Transaction
                                    // property. Later ones are loaded by id, and their non-default
                                    // rows start null because FilterProducts is not rerun for
                                    // them.
                                    if (iCount > 0)
                                    {
                                        m_arrNonDefaultRow = null;
                                        m_objTransaction = General.LoadVoucherById(m_iVoucherType,
                                                           m_arrTranIds[iCount]);
                                    }

                                    if (m_objTransaction != null && m_objTransaction.Header != null)
                                    {
                                        // Keeps the number and header id used by ClickPrintCount
                                        // in step with the voucher now loaded.
                                        m_strVoucherNo = m_objTransaction.Header.DocNo;
                                        m_iHeaderId = m_objTransaction.Header.HeaderId;
                                    }

                                    if (m_arrRights != null && m_arrRights.Length > 0)
                                    {
                                        // A user whose rights list is non-empty but lacks Reprints
                                        // cannot print a voucher already printed once. The whole
                                        // loop stops at that voucher.
                                        if ((m_arrRights.Where(p => p == (int)Common.UI.UserActions.Reprints).ToArray().Length == 0) && (m_objTransaction.Header.PrintCount > 0))
                                        {
                                            FMessageBox.Show("Reprint voucher permission not given");
                                            return;
                                        }
                                    }

                                    // One designer per voucher, reused for every document-set row.
                                    objPrint = GetPrintObject();

                                    // Without a document set the loop runs once with documentSet
                                    // null.
                                    for (int i = 0; i < (arrDocSet != null ? arrDocSet.Length : 1); i++)
                                    {
                                        if (arrDocSet != null)
                                        {
                                            documentSet = arrDocSet[i];
                                        }

                                        // A print-locked or suspended voucher ends the whole
                                        // operation, including vouchers not yet reached.
                                        if (m_objTransaction != null && m_objTransaction.Header.Flags.CantPrint)
                                        {
                                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPrintLock"), null, MessageBoxButton.OK, MessageBoxImage.Warning);
                                            return;
                                        }

                                        if (m_objTransaction != null && m_objTransaction.Header.Flags.Suspended)
                                        {
                                            FMessageBox.Show("Data has been suspended. You cannot print this document", null, MessageBoxButton.OK,
                                                MessageBoxImage.Warning);
                                            return;
                                        }
                                        // A printer name left by the previous print replaces the
                                        // designer's own choice.
                                        if (!String.IsNullOrEmpty(strPrinterName))
                                            objPrint.PrinterName = strPrinterName;
                                        objPrint.IsContinousPrint = isContinuousPrint;

                                        if (documentSet != null)
                                        {
                                            // A row prints only when its filter passes.
                                            // IsValidCondition also rebuilds m_arrNonDefaultRow
                                            // from the rows that fail, and that list goes to the
                                            // designer before the row's layout is loaded.
                                            if (IsValidCondition(documentSet.AdvanceFilter))
                                            {
                                                objPrint.NonDefaultRow = m_arrNonDefaultRow;
                                                objPrint.Layout = new ComboData(documentSet.LayoutId, String.Empty);
                                                // LoadLayout's second argument is true here because
                                                // a document set is in use.
                                                m_objLayoutInfo = objPrint.LoadLayout(false, arrDocSet != null);
                                                // A printer named in the row wins over the
                                                // carried-over name.
                                                if (!String.IsNullOrEmpty(documentSet.Printer))
                                                    objPrint.PrinterName = documentSet.Printer;
                                                objPrint.ExecuteClickEvent(ClickEvent.PrintOnly);
                                            }
                                        }
                                        else
                                        {
                                            objPrint.ExecuteClickEvent(ClickEvent.PrintOnly);
                                        }

                                        // Read back after printing; when the designer reports no
                                        // printer name, the print is not counted. With a document
                                        // set the count runs once per row, including rows whose
                                        // filter failed, once a printer name is known.
                                        strPrinterName = objPrint.PrinterName;
                                        isContinuousPrint = objPrint.IsContinousPrint;
                                        if (!String.IsNullOrEmpty(strPrinterName))
                                        {
                                            ClickPrintCount(m_iVoucherType, m_strVoucherNo, m_iHeaderId);
                                        }
                                    }

                                    // Vouchers loaded inside this loop get their load flag updated
                                    // on the server; the first one, supplied by the caller, does
                                    // not.
                                    if (iCount > 0)
                                    {
                                        GlobalPref.CallServeRequest(TransMethods.UpdateLoadFlag, m_objTransaction.Header.HeaderId);
                                    }
                                }
                                // The remembered print queue in the application properties is
                                // cleared after the batch.
                                Application.Current.Properties["LastPrintQueue"] = null;
                            }
                            break;

                        case ClickButton.ToPDF:
                            {
                                String sFilePath = null;
                                String sFolderPath = null;

                                SaveFileDialog dlg = null;
                                System.Windows.Forms.FolderBrowserDialog fbdlg = null;
                                // One voucher asks for a file name, suggested by GetFileName.
                                // Several vouchers ask for a folder, and each file in it is named
                                // by GetFileName for its own voucher.
                                if (iArrayLength == 1)
                                {
                                    dlg = new SaveFileDialog();
                                    dlg.DefaultExt = "pdf";
                                    dlg.Filter = "PDF Files | *.pdf";
                                    dlg.FileName = GetFileName();

                                    // ShowDialog gives null or false on cancel; only true keeps
                                    // the chosen name.
                                    bool? Result = dlg.ShowDialog();
                                    if (Result == true)
                                    {
                                        sFilePath = dlg.FileName;
                                    }
                                }
                                else
                                {
                                    fbdlg = null;
                                    fbdlg = new System.Windows.Forms.FolderBrowserDialog();
                                    fbdlg.ShowNewFolderButton = true;

                                    if (fbdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        sFolderPath = fbdlg.SelectedPath;
                                    }
                                }

                                // Cancelling either dialog ends the action before anything is
                                // loaded or printed.
                                if (String.IsNullOrEmpty(sFilePath) && String.IsNullOrEmpty(sFolderPath))
                                    return;

                                if (m_grdPrintVoucher.m_optDocSet.SelectedID > 0)
                                {
                                    arrDocSet = LoadDocumentset(m_grdPrintVoucher.m_optDocSet.SelectedID);
                                }

                                // Temporary per-row PDFs to merge. The list is emptied for each
                                // voucher, so the merge after the loop sees only the last
                                // voucher's files.
                                List<String> lstMergedFiles = new List<String>();

                                for (int iCount = 0; iCount < iArrayLength; iCount++)
                                {
                                    if (iCount > 0)
                                    {
                                        m_arrNonDefaultRow = null;
                                        m_objTransaction = General.LoadVoucherById(m_iVoucherType,
                                                           m_arrTranIds[iCount]);
                                    }

                                    if (m_objTransaction != null && m_objTransaction.Header != null)
                                    {
                                        m_strVoucherNo = m_objTransaction.Header.DocNo;
                                        m_iHeaderId = m_objTransaction.Header.HeaderId;
                                    }

                                    lstMergedFiles.Clear();

                                    objPrint = GetPrintObject();

                                    for (int i = 0; i < (arrDocSet != null ? arrDocSet.Length : 1); i++)
                                    {
                                        if (arrDocSet != null)
                                        {
                                            documentSet = arrDocSet[i];
                                        }
                                        if (m_objTransaction != null && m_objTransaction.Header.Flags.CantPrint)
                                        {
                                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPrintLock"), null, MessageBoxButton.OK, MessageBoxImage.Warning);
                                            return;
                                        }

                                        if (m_objTransaction != null && m_objTransaction.Header.Flags.Suspended)
                                        {
                                            FMessageBox.Show("Data has been suspended. You cannot print this document", null, MessageBoxButton.OK,
                                                MessageBoxImage.Warning);
                                            return;
                                        }

                                        if (e == ClickButton.ToPDF)
                                        {
                                            // PrintDocFileName is the final target and PDFFileName
                                            // a temporary file.
                                            objPrint.IsPrintToPdf = true;
                                            // In folder mode each voucher's target is the folder,
                                            // a backslash, GetFileName() and the .pdf extension.
                                            if (!String.IsNullOrEmpty(sFolderPath))
                                                objPrint.PrintDocFileName = String.Format("{0}\\{1}.pdf", sFolderPath, GetFileName());
                                            else
                                                objPrint.PrintDocFileName = sFilePath;
                                            // Example: layout text Invoice gives a temporary name
                                            // such as Invoice483920.pdf in the temp folder, the
                                            // number coming from FConvert.RandomNumber(100000,
                                            // 999999).
                                            objPrint.PDFFileName = string.Format("{0}{1}{2}.pdf", Path.GetTempPath(), m_grdPrintVoucher.m_optLayout.Text,
                                                                            FConvert.RandomNumber(100000, 999999));
                                        }

                                        if (documentSet != null)
                                        {
                                            if (IsValidCondition(documentSet.AdvanceFilter))
                                            {
                                                objPrint.NonDefaultRow = m_arrNonDefaultRow;
                                                objPrint.Layout = new ComboData(documentSet.LayoutId, String.Empty);
                                                if (!String.IsNullOrEmpty(documentSet.Printer))
                                                    objPrint.PrinterName = documentSet.Printer;
                                                objPrint.ExecuteClickEvent(ClickEvent.PrintOnly);
                                            }
                                        }
                                        else
                                        {
                                            objPrint.ExecuteClickEvent(ClickEvent.PrintOnly);
                                        }

                                        // Each row's temporary PDF is kept for merging, and every
                                        // row pass is counted whether or not its filter passed.
                                        if (!String.IsNullOrEmpty(objPrint.PDFFileName))
                                        {
                                            lstMergedFiles.Add(objPrint.PDFFileName);
                                        }
                                        ClickPrintCount(m_iVoucherType, m_strVoucherNo, m_iHeaderId);
                                    }

                                    if (iCount > 0)
                                    {
                                        GlobalPref.CallServeRequest(TransMethods.UpdateLoadFlag, m_objTransaction.Header.HeaderId);
                                    }
                                }

                                if (objPrint != null)
                                {
                                    // Merging into sFilePath happens when more than one temporary
                                    // file exists or no final name was set. Example: one voucher
                                    // and a two-row document set whose rows both pass give two
                                    // temporary files, merged into the chosen file. In folder mode
                                    // sFilePath is null here.
                                    if (lstMergedFiles.Count > 1 || String.IsNullOrEmpty(objPrint.PrintDocFileName))
                                        objPrint.MergePDFFiles(sFilePath, lstMergedFiles.ToArray());
                                }
                            }
                            break;

                        case ClickButton.Preview:
                            {
                                // Preview needs a selected layout and a loaded voucher, and
                                // applies the same lock and suspension checks as Print.
                                if (m_grdPrintVoucher.m_optLayout.SelectedID > 0 && m_objTransaction != null)
                                {
                                    if (m_objTransaction.Header.Flags.CantPrint)
                                    {
                                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPrintLock"), null, MessageBoxButton.OK, MessageBoxImage.Warning);
                                        return;
                                    }
                                    if (m_objTransaction.Header.Flags.Suspended)
                                    {
                                        FMessageBox.Show("Data has been suspended. You cannot print this document", null, MessageBoxButton.OK,
                                            MessageBoxImage.Warning);
                                        return;
                                    }
                                    // bReDraw true is handed to LoadLayout for preview and modify.
                                    objPrint = GetPrintObject(false, true);
                                    objPrint.DisplayType = DisplayWindow.Preview;
                                    // Preview runs modally; nothing is printed or counted from
                                    // here.
                                    objPrint.ShowDialog();
                                }
                            }
                            break;

                        case ClickButton.New:
                            {
                                // bNew skips loading any layout, so the designer opens empty but
                                // with all voucher fields available.
                                objPrint = GetPrintObject(true);
                                objPrint.ShowDialog();
                            }
                            break;

                        case ClickButton.Modify:
                            {
                                if (m_grdPrintVoucher.m_optLayout.SelectedID > 0)
                                {
                                    objPrint = GetPrintObject(false, true);
                                    objPrint.ShowDialog();
                                }
                            }
                            break;

                        case ClickButton.EmailOption:
                            {
                                Common.UI.wndEmail wndMail = new Common.UI.wndEmail();
                                // Default sender pairs are fetched once per session for users with
                                // an id above 1 and cached on CurrentData.
                                if (CurrentData.get().UserId > 1 && CurrentData.get().DefaultEmails == null)
                                {
                                    CurrentData.get().DefaultEmails = (IdNamePair[])(GlobalPref.CallServeRequest(TransMethods.DefaultEmails, CurrentData.get().UserId).ReturnData);
                                }
                                // Fallback: a single pair with id 3 built from the From and Pass
                                // email preferences.
                                if (CurrentData.get().DefaultEmails == null)
                                {
                                    CurrentData.get().DefaultEmails = new IdNamePair[] { new IdNamePair(3, CurrentData.get().GetPreferenceText(PreferenceCategories.Emails, (int)EmailsPreference.From),
                                        CurrentData.get().GetPreferenceText(PreferenceCategories.Emails, (int)EmailsPreference.Pass)) };
                                }
                                // The message is seeded from the grid's boxes only the first time;
                                // addresses are split on semicolons.
                                if (m_oMsg == null)
                                {
                                    m_oMsg = new FMailMesseges();
                                    m_oMsg.TO = m_grdPrintVoucher.txtEmail.Text.Split(new char[] { ';' });
                                    m_oMsg.CC = m_grdPrintVoucher.txtCCEmail.Text.Split(new char[] { ';' });
                                    m_oMsg.Subject = m_grdPrintVoucher.txtSubject.Text;
                                }
                                wndMail.FromEmail = CurrentData.get().DefaultEmails;
                                wndMail.MailData = m_oMsg;
                                // Edits and the password are kept only when the dialog is
                                // confirmed.
                                if (wndMail.ShowDialog() == true)
                                {
                                    m_oMsg = wndMail.MailData;
                                    m_strFromPwd = wndMail.FromPassword;
                                }
                            }
                            break;

                        case ClickButton.SendMail:
                            {
                                // With a layout and an id list, every id is loaded and mailed.
                                // Otherwise only the current voucher is mailed.
                                if (m_grdPrintVoucher.m_optLayout.SelectedID > 0 && m_arrTranIds != null && m_arrTranIds.Length > 0)
                                {
                                    for (int iCount = 0; iCount < iArrayLength; iCount++)
                                    {
                                        // Each loaded voucher replaces m_objTransaction, so after
                                        // the loop the window holds the last one.
                                        m_objTransaction = General.LoadVoucherById(m_iVoucherType, m_arrTranIds[iCount]);
                                        objPrint = GetPrintObject();
                                        // Continuous mode applies from the second voucher on.
                                        SendInvoiceMail(objPrint, iCount > 0);
                                    }
                                }
                                else if (m_objTransaction != null)
                                {
                                    objPrint = GetPrintObject();
                                    SendInvoiceMail(objPrint);
                                }
                            }
                            break;

                        case ClickButton.PrintAndSendMail:
                            {
                                if (m_grdPrintVoucher.m_optDocSet.SelectedID > 0)
                                {
                                    arrDocSet = LoadDocumentset(m_grdPrintVoucher.m_optDocSet.SelectedID);
                                }

                                for (int iCount = 0; iCount < iArrayLength; iCount++)
                                {
                                    // With no id list the single pass uses the voucher already
                                    // set.
                                    if (m_arrTranIds != null && iCount < m_arrTranIds.Length)
                                    {
                                        m_objTransaction = General.LoadVoucherById(m_iVoucherType, m_arrTranIds[iCount]);
                                    }

                                    // A document with CantPrint skips printing and mailing here
                                    // without a message, unlike Print and PDF.
                                    if (m_objTransaction != null && m_objTransaction.Header != null && !m_objTransaction.Header.Flags.CantPrint)
                                    {
                                        m_strVoucherNo = m_objTransaction.Header.DocNo;
                                        m_iHeaderId = m_objTransaction.Header.HeaderId;
                                        objPrint = GetPrintObject();

                                        // Each passing document-set row prints with its own layout
                                        // and printer; without a set the designer's layout prints
                                        // once. Printing is counted and the mail sent once per
                                        // voucher, using the designer as last configured.
                                        if (arrDocSet != null && arrDocSet.Length > 0)
                                        {
                                            foreach (var item in arrDocSet)
                                            {
                                                if (IsValidCondition(item.AdvanceFilter))
                                                {
                                                    objPrint.Layout = new ComboData(item.LayoutId, String.Empty);
                                                    objPrint.PrinterName = item.Printer;
                                                    // The row's layout is reloaded before printing.
                                                    m_objLayoutInfo = objPrint.LoadLayout(false, arrDocSet != null);
                                                    objPrint.ExecuteClickEvent(ClickEvent.PrintOnly);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            objPrint.ExecuteClickEvent(ClickEvent.PrintOnly);
                                        }

                                        ClickPrintCount(m_iVoucherType, m_strVoucherNo, m_iHeaderId);
                                        // The mail is rendered from the same designer, on the
                                        // layout last applied to it.
                                        SendInvoiceMail(objPrint);
                                    }
                                }
                            }
                            break;

                        // Opens the document-set editor for a new set of this voucher type.
                        case ClickButton.CreateDocSet:
                            {
                                wndDocumentSet docSet = new wndDocumentSet();
                                docSet.VoucherType = m_iVoucherType;
                                docSet.ShowDialog();

                            }
                            break;

                        case ClickButton.EditDocSet:
                            {
                                if (m_grdPrintVoucher.m_optDocSet.SelectedID > 0)
                                {
                                    // Opens the editor on the set selected in the grid.
                                    wndDocumentSet docSet = new wndDocumentSet(m_grdPrintVoucher.m_optDocSet.SelectedID);
                                    docSet.VoucherType = m_iVoucherType;
                                    docSet.ShowDialog();
                                }

                            }
                            break;
                        case ClickButton.ToExcel:
                            {
                                // Excel fill: the user picks an .xlsx template and then a target
                                // path. The template is copied there, placeholder cells are found,
                                // resolved against the voucher and written back, and the copy is
                                // saved.
                                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                                dlg.Filter = "Excel Files | *.xlsx";
                                // Any cell whose text contains this character is treated as a
                                // placeholder.
                                String FieldStart = "&";
                                List<DualIdPair> FoundFields = new List<DualIdPair>();

                                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    try
                                    {
                                        int j = 0;
                                        int k = 0;
                                        int i = 0;
                                        // Only the first 250 by 200 cells are scanned, with j as
                                        // the first and i as the second index into the sheet.
                                        int WorksheetCount = 250;
                                        int WorksheetColumn = 200;
                                        FExcel Table = null;
                                        String FileName = string.Empty;
                                        System.Windows.Forms.SaveFileDialog dlg2 = new System.Windows.Forms.SaveFileDialog();
                                        dlg2.Filter = "Excel Files | *.xlsx";
                                        if (dlg2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                        {
                                            FileName = dlg2.FileName;
                                            // An existing target file is deleted first, then the
                                            // template is copied to that path.
                                            if (File.Exists(FileName))
                                            {
                                                File.Delete(FileName);

                                            }
                                            File.Copy(dlg.FileName, FileName);
                                        }
                                        // When the save dialog is cancelled no copy exists and
                                        // nothing further happens.
                                        if (FileName != string.Empty && File.Exists(FileName))
                                        {
                                            Table = new FExcel(FileName, false, false);
                                        }

                                        if (Table != null)
                                        {
                                            j = 0;
                                            for (; j < WorksheetCount; j++)
                                            {
                                                i = 0;
                                                for (; i < WorksheetColumn; i++)
                                                {
                                                    // Convert.ToString turns a null cell into an empty
                                                    // string, so blank cells never match.
                                                    string cellText = Convert.ToString(Table.GetCellText(j, i));
                                                    if (cellText.Contains(FieldStart))
                                                    {
                                                        // The first character is dropped, on the assumption
                                                        // that the marker leads. Example: &Name.Code becomes
                                                        // Name.Code; the cell then shows Name, and Name.Code
                                                        // is recorded with its position.
                                                        cellText = cellText.Remove(0, 1);
                                                        Table.SetCellText(j, i, cellText.Split('.')[0]);
                                                        FoundFields.Add(new DualIdPair(j, i, cellText));
                                                    }
                                                }
                                            }
                                        }

                                        if (FoundFields.Count > 0)
                                        {
                                            // Values come from the current voucher, or from the
                                            // first id when none is set.
                                            if (m_objTransaction == null && m_arrTranIds != null && m_arrTranIds.Length > 0)
                                            {
                                                m_objTransaction = General.LoadVoucherById(m_iVoucherType, m_arrTranIds[0]);
                                            }

                                            CVArrSource objArr = new CVArrSource();
                                            List<IdNamePair> lstDocFields = new List<IdNamePair>();
                                            // The cached field catalogue is used when
                                            // GetVoucherFields has already built it; otherwise a
                                            // Net field followed by the voucher's document fields.
                                            if (m_arrDefualtFields != null)
                                                lstDocFields = m_arrDefualtFields.ToList();
                                            else
                                            {
                                                lstDocFields.Add(new IdNamePair((int)DOC.NET, "Net", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.Numeric, MasterType = 0, Filter = String.Empty }));
                                                lstDocFields.AddRange(objArr.GetDocFields(m_iVoucherType, true));
                                            }

                                            for (int Count = 0; Count < FoundFields.Count; Count++)
                                            {
                                                List<object> TranValues = null;
                                                bool bBody = false;

                                                // this part of code for Multiple Level Lookups in Excel 
                                                // Here we accept data like &Name.Code for master values For Eg : &Name->Account->Code
                                                // The First field is assumed to be a non transaction field
                                                // Hence the filter will be the master id that it is linked to
                                                String[] arrLookupField = Convert.ToString(FoundFields[Count].Value).Split(new Char[] { '.' });
                                                // The part before the first dot names the field;
                                                // later parts pick a master property in
                                                // GetTranValues.
                                                String masterName = arrLookupField.Length > 1 ? arrLookupField[0] : Convert.ToString(FoundFields[Count].Value);
                                                String validName = FConvert.GetValidName(masterName).Replace("_", "");
                                                for (int Sub = 0; Sub < lstDocFields.ToArray().Length; Sub++)
                                                {
                                                    // Names are compared without underscores and in
                                                    // upper case through Compare, a prefix match. The
                                                    // first catalogue entry whose name starts with the
                                                    // placeholder name, or is a prefix of it, wins.
                                                    if (Compare(FConvert.GetValidName(lstDocFields[Sub].Name.ToString()).Replace("_", "").ToUpper(), validName.ToUpper()))
                                                    {
                                                        TranValues = GetTranValues(lstDocFields[Sub], arrLookupField, ref bBody);

                                                        // A plain Quantity placeholder prints each value as
                                                        // its absolute amount.
                                                        if (validName.ToUpper() == "QUANTITY" && masterName.ToUpper() == "QUANTITY")
                                                        {
                                                            for (int ValueCount = 0; ValueCount < TranValues.Count; ValueCount++)
                                                            {
                                                                TranValues[ValueCount] = Convert.ToDecimal(TranValues[ValueCount]) < 0 ? (object)(-Convert.ToDecimal(TranValues[ValueCount])) : TranValues[ValueCount];
                                                            }
                                                        }

                                                        // Net values are summed into one total; any other
                                                        // matched field keeps its list.
                                                        if (lstDocFields[Sub].ID != (int)DOC.NET)
                                                            break;

                                                        // Example: Net values 10, 20.5 and -5 become the
                                                        // single value 25.5.
                                                        decimal Count2 = TranValues.Sum(a => Convert.ToDecimal(a));
                                                        TranValues = new List<object>();
                                                        TranValues.Add(Count2);
                                                        break;
                                                    }
                                                }

                                                // Body fields keep all values joined by @; header
                                                // fields keep only the first value.
                                                if (TranValues != null && TranValues.Count > 0)
                                                {
                                                    if (bBody)
                                                        FoundFields[Count].Value = string.Join("@", (TranValues.Select(p => Convert.ToString(p))).ToArray());
                                                    else
                                                        FoundFields[Count].Value = TranValues[0];
                                                }
                                            }
                                            int temp = 0;
                                            k = 0;
                                            for (; k < FoundFields.Count; k++)
                                            {
                                                int m = 0;
                                                j = FoundFields[k].Id;
                                                i = FoundFields[k].SubId;
                                                // A value holding @ is a list: its parts go into the
                                                // cells below the placeholder, which keeps the field
                                                // name. Example: a placeholder at j=3 holding A@B@C
                                                // writes A, B and C at j=4, 5 and 6.
                                                string[] row = Convert.ToString(FoundFields[k].Value).Split(new Char[] { '@' });
                                                if (row.Length > 1)
                                                {
                                                    temp = j;
                                                    m = row.Length;
                                                    int v = 0;
                                                    for (; v < row.Length; v++)
                                                    {
                                                        Table.SetCellText(++j, i, Convert.ToString(row[v]));
                                                    }
                                                }
                                                else if (j > temp)
                                                {
                                                    // m is reset to 0 on each pass, so a single value on
                                                    // a later row still lands in the placeholder cell
                                                    // itself, as in the branch below.
                                                    Table.SetCellText(j + m, i, Convert.ToString(FoundFields[k].Value));
                                                }
                                                else
                                                {
                                                    Table.SetCellText(j, i, Convert.ToString(FoundFields[k].Value));
                                                }
                                            }
                                            // Saves and closes the workbook copy before reporting
                                            // completion.
                                            Table.Save();
                                            Table.Close();
                                            General.StatusBar.SetMessage(FStatusControl.ImageType.Information, "Print in Excel is completed.", "Print in Excel is completed.");
                                            FMessageBox.Show("Voucher imported successfully.", "Notification", MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Errors in the Excel fill are only traced; the user sees
                                        // no message.
                                        GlobalPref.TraceError(ex.Message);
                                    }
                                }
                                break;
                            }

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any button are only traced.
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the shorter string is a prefix of the longer one, so equal strings and
        /// an empty string match. The comparison is ordinal and case-sensitive, and callers
        /// upper-case both sides. Examples: NET and NETVALUE match, while QTY and QUANTITY differ
        /// at the second character.
        /// </summary>
        public static bool Compare(string vField, string sField)
        {
            bool IsMatching = true;
            if (vField.Length > sField.Length)
            {
                string temp = vField;
                vField = sField;
                sField = temp;
            }
            for (int Counter = 0; Counter < vField.Length; Counter++)
            {
                if (vField[Counter] != sField[Counter])
                {
                    IsMatching = false;
                    break;
                }
            }
            return IsMatching;
        }

        /// <summary>
        /// Builds the suggested PDF name from the voucher abbreviation in the cached
        /// VoucherSettings entry for the header's voucher type, a hyphen and the cleaned document
        /// number. It falls back to the layout combo text when the settings are absent, hold no
        /// matching entry or carry a different tag type.
        /// </summary>
        private String GetFileName()
        {
            if (Application.Current.Properties["VoucherSettings"] != null && m_objTransaction != null && m_objTransaction.Header != null)
            {
                IdNamePair[] CurVouchers = (((List<IdNamePair>)Application.Current.Properties["VoucherSettings"]).Where(p => p.ID == m_objTransaction.Header.VoucherType)).ToArray();
                if (CurVouchers.Length > 0 && CurVouchers[0].Tag != null && CurVouchers[0].Tag.GetType() == typeof(VWVoucherSettings))
                {
                    // Example: abbreviation SI and a document number that GetValidName leaves as
                    // 12 give SI-12.
                    return ((VWVoucherSettings)CurVouchers[0].Tag).VTree.VoucherAbbr + "-" + FConvert.GetValidName(m_objTransaction.Header.DocNo);
                }
            }
            return m_grdPrintVoucher.m_optLayout.Text;
        }

        /// <summary>
        /// Builds a designer loaded with the selected layout and every field group for
        /// m_objTransaction; bNew skips the layout and bReDraw is passed to LoadLayout. Order
        /// matters: rows are rearranged first because field values are read from BodyData
        /// afterwards, and the header and body calls build the catalogue that GetAttachmentFields
        /// reads. When no layout is loaded, m_objLayoutInfo keeps whatever an earlier load left,
        /// and the grouping steps use it.
        /// </summary>
        private wndInvoiceDesigner GetPrintObject(bool bNew = false, bool bReDraw = false)
        {
            String strSlab = String.Empty;
            String strAgeingValue = String.Empty;
            wndInvoiceDesigner objPrintDesightAlt = null;
            PageBodyClass objLayoutBody = null;
            PageBody[] arrBodyColumns = null;
            IdNamePair[] arrGroupData = null;
            List<IdValuePair> arrBodySequence = null;
            IdNamePair[] arrGroupDataHIUS = null;
            List<IdValuePair> arrBodySequenceHIUS = null;
            List<HeaderGroup> lstBodyGrp = null;
            List<TransBody> arrTransDataHIUS = null;
            List<TransBody> arrTransData = null;
            List<IdValuePair> arrGroupedDatas = null;
            int iGroupingType = -1;
            int iBodyCount = 0;

            // Payment terms are detected afresh for each designer.
            m_bPaymentTerm = false;
            // Each new designer gets its own Formula field.
            m_bFormulaAdded = false;

            // The rights go to a designer created fresh for each call.
            objPrintDesightAlt = new wndInvoiceDesigner(m_arrRights);
            objPrintDesightAlt.ReportID = m_iVoucherType;
            // Barcode layouts use sub-report 1, all others 0.
            objPrintDesightAlt.SubReportID = (m_bPrintBarcode ? 1 : 0);
            objPrintDesightAlt.ModuleType = Common.DataStructs.Module.Vouchers;

            if (m_grdPrintVoucher.m_optLayout.SelectedID > 0 && !bNew)
            {
                objPrintDesightAlt.Layout = new ComboData { ID = m_grdPrintVoucher.m_optLayout.SelectedID, Name = m_grdPrintVoucher.m_optLayout.Text };
                // The first page's header controls may name an external module whose result is
                // handed to the designer.
                m_objLayoutInfo = objPrintDesightAlt.LoadLayout(bReDraw, false);
                if (m_objLayoutInfo.Pages != null && m_objLayoutInfo.Pages.Length > 0)
                {
                    objPrintDesightAlt.ExternalModuleData = GetExtenalModuledata(m_objLayoutInfo.Pages[0].PageHeader);
                }
            }

            // Hidden set items are collected first; their groups are later merged with any order,
            // group or club groups.
            ArrangeDataByHideItemUnderSet(ref arrGroupDataHIUS, ref arrBodySequenceHIUS, ref arrTransDataHIUS);
            objPrintDesightAlt.IsAppliedHIUS = (arrGroupDataHIUS != null && arrGroupDataHIUS.Length > 0);

            // Separate grouping per body applies only when the layout has more than one detail
            // body and at least one of them orders, groups or clubs rows.
            arrGroupedDatas = GetGroupByBody(m_objLayoutInfo, ref iBodyCount);
            if (iBodyCount > 1 && (arrGroupedDatas != null && arrGroupedDatas.Count > 0))/* for group by**/
            {
                List<IdValuePair> lstBodyGroups = new List<IdValuePair>();
                // Grouping rewrites BodyData. The stored rows are restored between bodies so each
                // grouped body starts from them, except when a club-by body has conditions, in
                // which case the rearranged rows stay.
                TransBody[] CachedBody = m_objTransaction.BodyData;
                for (int k = 0; k < arrGroupedDatas.Count; k++)
                {
                    if (arrGroupedDatas[k].Value != null && arrGroupedDatas[k].Value.GetType() == typeof(PageHeader))
                    {
                        // Checked per grouped body, since it decides whether club-by arrangement
                        // runs for that body's values.
                        m_bClubByWithCondition = IsConditionWithClubBy(m_objLayoutInfo);
                        ArrangeGroupingData(m_objLayoutInfo, ref arrGroupData, ref iGroupingType, ref objLayoutBody, ref arrBodySequence, ref arrTransData, ref arrBodyColumns, (PageHeader)arrGroupedDatas[k].Value);
                        AdjustDataByHIUS(arrGroupDataHIUS, ref arrGroupData, arrBodySequenceHIUS, ref arrBodySequence, arrTransDataHIUS, arrTransData);
                        // Each grouped body gets its own Body group keyed by the body control's
                        // UID; GroupedData ends up holding the last body's groups.
                        lstBodyGroups.Add(new IdValuePair(arrGroupedDatas[k].ID, GetVoucherFields("Body", InvoiceFieldType.BodyField, arrGroupData, objLayoutBody, iGroupingType, m_objLayoutInfo != null && m_objLayoutInfo.IsSuspendNet, arrBodySequence, arrBodyColumns)));
                        objPrintDesightAlt.GroupedData = arrGroupData;
                    }

                    m_bClubByWithCondition = false;
                    arrGroupData = null;
                    iGroupingType = 0;
                    objLayoutBody = null;
                    arrBodySequence = null;
                    arrTransData = null;
                    arrBodyColumns = null;
                    // With the flag cleared, each grouped body and then the general Header group
                    // receive their own Formula field.
                    m_bFormulaAdded = false;

                    // With more than one grouped body and no club-by conditions, the stored rows
                    // come back before the next body is processed.
                    if (arrGroupedDatas.Count > 1 && !IsConditionWithClubBy(m_objLayoutInfo))
                    {
                        m_objTransaction.BodyData = CachedBody;
                    }
                }
                if (lstBodyGroups.Count > 0)
                {
                    objPrintDesightAlt.BodyGroupData = lstBodyGroups;
                    // The cached rows are restored once more after the loop, under the same
                    // condition.
                    if (!IsConditionWithClubBy(m_objLayoutInfo))
                    {
                        m_objTransaction.BodyData = CachedBody;
                        CachedBody = null;
                    }
                }
            }
            else
            {
                m_bClubByWithCondition = IsConditionWithClubBy(m_objLayoutInfo);
                ArrangeGroupingData(m_objLayoutInfo, ref arrGroupData, ref iGroupingType, ref objLayoutBody, ref arrBodySequence, ref arrTransData, ref arrBodyColumns);
                AdjustDataByHIUS(arrGroupDataHIUS, ref arrGroupData, arrBodySequenceHIUS, ref arrBodySequence, arrTransDataHIUS, arrTransData);
                // GroupedData holds the groups of the single body that orders, groups or clubs
                // rows.
                objPrintDesightAlt.GroupedData = arrGroupData;
            }

            objPrintDesightAlt.HeaderGroups = GetVoucherFields("Header", InvoiceFieldType.HeaderField); // Header field
            // In the multi-body branch the locals were reset above, so this general Body group is
            // built from restored rows without grouping; grouped values travel in BodyGroupData.
            objPrintDesightAlt.BodyGroups = GetVoucherFields("Body", InvoiceFieldType.BodyField, arrGroupData, objLayoutBody, iGroupingType, m_objLayoutInfo != null && m_objLayoutInfo.IsSuspendNet, arrBodySequence, arrBodyColumns); // Body field

            objPrintDesightAlt.NonDefaultRow = m_arrNonDefaultRow;
            objPrintDesightAlt.GroupingRow = m_arrGroupingRow;

            // Add the Attachment
            objPrintDesightAlt.AttachmentFields = GetAttachmentFields(objPrintDesightAlt.HeaderGroups, objPrintDesightAlt.BodyGroups);

            // Added only when the header or body build met a credit-period field.
            if (m_bPaymentTerm)
            {
                lstBodyGrp = GetVoucherFields("Payment terms fields", InvoiceFieldType.PaymentTermFields); // Payment
                objPrintDesightAlt.BodyGroups.AddRange(lstBodyGrp);
            }

            // Attached documents are gathered when the checkbox is on or the layout lists
            // documents to attach.
            if (m_bPrintAttachedDocument || (m_objLayoutInfo != null && m_objLayoutInfo.AttachDocuments != null && m_objLayoutInfo.AttachDocuments.Length > 0))
                objPrintDesightAlt.AttachedDocumentData = GetAttachedDocument(objPrintDesightAlt.AttachmentFields, objPrintDesightAlt.HeaderGroups, objPrintDesightAlt.BodyGroups);

            // Null when the layout shows no base voucher group for the linked type, so nothing is
            // added.
            lstBodyGrp = GetBaseVoucherFields(false);// Base Voucher
            if (lstBodyGrp != null)
                objPrintDesightAlt.BodyGroups.AddRange(lstBodyGrp);

            // Null for vouchers that neither update FA nor are receipts or payments.
            lstBodyGrp = GetVoucherFields("Reference fields", InvoiceFieldType.ReferenceField);//Reference Fields
            if (lstBodyGrp != null)
                objPrintDesightAlt.BodyGroups.AddRange(lstBodyGrp);

            if (m_bLinkToLC)
            {
                lstBodyGrp = GetVoucherFields("LC fields", InvoiceFieldType.LCFields);//LC Fields
                objPrintDesightAlt.BodyGroups.AddRange(lstBodyGrp);
            }

            if (m_iVoucherType == 3331)
                objPrintDesightAlt.BodyGroups.AddRange(GetVoucherFields("Voucher specific", InvoiceFieldType.VoucherSpecific)); //POS

            //Add for Creating and Modified by and date and Time
            objPrintDesightAlt.BodyGroups.AddRange(GetVoucherFields("User details", InvoiceFieldType.UserDetails));//User

            // The Company group is the last group added.
            objPrintDesightAlt.BodyGroups.AddRange(GetCompanyFields("Company", (int)InvoiceFieldType.CompanyValue));//Company

            #region Xtra Footer
            ChangeBodyDataIfAppliedClubBy(arrBodySequence);
            // The designer receives the transaction after all rearranging, so its BodyData matches
            // the row order in which field values were read.
            objPrintDesightAlt.TranData = m_objTransaction;


            // The suspended state is handed to the designer; it is false without a voucher.
            objPrintDesightAlt.IsSuspended = m_objTransaction != null ? m_objTransaction.Header.Flags.Suspended : false;

            //Miscellaneous
            var ageingSlabs = CurrentData.get().GetPreferenceTextsUptoIds(PreferenceCategories.Reports, (int)CustomerAgeingPreference.Slab1, (int)CustomerAgeingPreference.Slab7);
            // Ageing values are fetched only when the layout shows miscellaneous fields.
            objPrintDesightAlt.MiscellaneousValue = GetCustomerAgeingValues(m_objLayoutInfo, ageingSlabs);
            if (m_objTransaction != null && m_objTransaction.Header != null)
            {
                // Approval history for the header, as returned by the report server.
                objPrintDesightAlt.ApprovalHistoryData = (ApprovalHistoryDetail[])GlobalPref.CallServeRequestRD(new object[] { RDMethods.ApprovalHistory, m_objTransaction.Header.HeaderId });
            }

            #endregion

            return objPrintDesightAlt;
        }

        /// <summary>
        /// Renders the designer's layout to temporary files and asks the grid to send them with a
        /// message chosen by voucher type. Only a voucher with body rows is mailed. A non-empty
        /// error from the grid is traced and ends the call; otherwise the email count is updated
        /// and a success message shown.
        /// </summary>
        private void SendInvoiceMail(wndInvoiceDesigner wndInvDesigner, bool bContinousMail = false)
        {

            string errorMessage = null;
            if (m_objTransaction != null
                && m_objTransaction.BodyData != null && m_objTransaction.BodyData.Length > 0)
            {

                // Temporary name built from the cleaned layout text and a six-digit random number.
                string xpsFilePath = string.Format("{0}{1}{2}.xps", Path.GetTempPath(), FConvert.GetValidName(m_grdPrintVoucher.m_optLayout.Text),
                                                FConvert.RandomNumber(100000, 999999));
                string imgFilePath = null;
                List<IdNamePair> lstMailAttachments = new List<IdNamePair>();

                List<IdNamePair> lstAttachedDocuments = GetAttachedDocument(m_objTransaction, m_objLayoutInfo);

                // With the SendXPSAsImage display preference on, the layout is saved as XPS and
                // each page becomes a JPEG attachment. Otherwise a single PDF is attached.
                if (CurrentData.get().GetPreferenceValue(PreferenceCategories.Display, (int)DisplayPreference.SendXPSAsImage) > 0)
                {
                    wndInvDesigner.SaveXPS(xpsFilePath);

                    imgFilePath = string.Format("{0}{1}{2}", Path.GetTempPath(), FConvert.GetValidName(m_grdPrintVoucher.m_optLayout.Text),
                                                FConvert.RandomNumber(100000, 999999));
                    var iPages = wndInvDesigner.SaveXPSToImage(xpsFilePath, imgFilePath);
                    for (int iCount = 0; iCount < iPages; iCount++)
                    {// Add multiple attchments to send .. 
                        // Example: base Invoice654321 and three pages attach Invoice6543211.jpeg
                        // through Invoice6543213.jpeg, because the page number directly follows
                        // the base.
                        lstMailAttachments.Add(new IdNamePair(iCount, string.Format("{0}{1}.jpeg", imgFilePath, iCount + 1), false));
                    }

                }


                else
                {
                    // Example: Invoice123456.xps in the temp folder becomes Invoice123456PDF.pdf.
                    imgFilePath = xpsFilePath.Replace(".xps", "PDF.pdf");
                    // With language id 0, PrintByAttachingDocuments writes the file; any other
                    // language uses the designer's PDF print mode.
                    if (CurrentData.get().LanguageId == 0)
                        wndInvDesigner.PrintByAttachingDocuments(imgFilePath);
                    else
                    {
                        wndInvDesigner.PrintDocFileName = imgFilePath;
                        wndInvDesigner.IsPrintToPdf = true;
                        wndInvDesigner.ExecuteClickEvent(ClickEvent.PrintOnly);
                    }


                    // The PDF entry uses id -1 and tag true, whereas image pages use their page
                    // index and false.
                    lstMailAttachments.Add(new IdNamePair(-1, imgFilePath, true));
                }
                IdNamePair oInfo = m_grdPrintVoucher.VoucherInfo;
                string strVouhername = string.Empty;
                if (oInfo != null)
                    strVouhername = oInfo.Name;
                // The grid's voucher info keeps its previous name but now carries this voucher's
                // type and document number.
                m_grdPrintVoucher.VoucherInfo = new IdNamePair(m_iVoucherType, strVouhername, m_objTransaction.Header.DocNo);
                // For each later voucher in a continuous run, the address box is cleared when
                // pick-email is checked.
                if (bContinousMail)
                {
                    if (m_grdPrintVoucher.chkPickEmail.IsChecked == true)
                        m_grdPrintVoucher.txtEmail.Text = string.Empty;
                }
                // With no address, the grid receives a BookNo: the first row's Code for repacking
                // vouchers (type masked with 0xFF00), and its Book for all others.
                if (string.IsNullOrEmpty(m_grdPrintVoucher.txtEmail.Text))
                {
                    if ((m_objTransaction.Header.VoucherType & 0xFF00) == (int)VOUCHER_TYPE.RepackingInward || (m_objTransaction.Header.VoucherType & 0xFF00) == (int)VOUCHER_TYPE.RepackingOutward)
                        m_grdPrintVoucher.BookNo = (int)m_objTransaction.BodyData[0].Code;
                    else
                        m_grdPrintVoucher.BookNo = (int)m_objTransaction.BodyData[0].Book;
                }
                m_grdPrintVoucher.FromPassword = m_strFromPwd;
                m_grdPrintVoucher.MailData = m_oMsg;

                if (lstMailAttachments != null && lstMailAttachments.Count > 0)
                {
                    string sMessage = string.Empty;
                    // The masked family picks the message: sales, sales return, receipt and
                    // purchase order have their own text, and all others a generic one.
                    VTTYPE vType = (VTTYPE)(m_objTransaction.Header.VoucherType & 0xFF00);
                    switch (vType)
                    {
                        case VTTYPE.SALES:
                            bool pmtTerm = true;
                            // Sales messages ask for payment unless the first billwise entry has a
                            // ref type other than 0; a row without billwise data also asks for
                            // payment.
                            if (m_objTransaction.BodyData[0].BillwiseData != null && m_objTransaction.BodyData[0].BillwiseData.Length > 0)
                            {
                                pmtTerm = m_objTransaction.BodyData[0].BillwiseData[0].iRefType == 0;
                            }
                            if (pmtTerm)
                                sMessage = "Please find your invoice attached.\nPlease remit payment at your earliest convenience.\nThank you for your business - we appreciate it very much.";
                            else
                                sMessage = "Please find your invoice attached.\nThank you for your business - we appreciate it very much.";
                            break;
                        case VTTYPE.SALESRETURN:
                            sMessage = "Please find your invoice attached.";
                            break;
                        case VTTYPE.RECEIPT:
                            sMessage = "Please find your receipt attached.";
                            break;
                        case VTTYPE.PURCHASEORDER:
                            sMessage = "Please review the attached Purchase Order and send us an order confirmation with delivery date.\nThank you for your service.";
                            break;
                        default:
                            sMessage = "Please find your document attached.";
                            break;
                    }
                    // The signature uses the company name stored in the application properties.
                    sMessage += string.Format("\n\nSincerely,\n{0}", (Application.Current.Properties[General.ApplicationData.Company.ToString()] as Company.DataStructs.CompanyStruct).CompanyName);

                    // The grid fills errorMessage by reference on failure.
                    m_grdPrintVoucher.SendEmail(lstMailAttachments.ToArray(), ref errorMessage, bContinousMail, lstAttachedDocuments, sMessage);
                }
            }

            if (!String.IsNullOrEmpty(errorMessage))
            {
                General.TraceError(errorMessage);
                return;
            }
            else
            {
                // Counted with the address text as it stands after the send.
                ClickEmailCount(m_iVoucherType, m_strVoucherNo, m_iHeaderId, m_grdPrintVoucher.txtEmail.Text);
                General.ShowMessage("Mail Sent successfully");
            }
        }

        /// <summary>
        /// Collects the documents the layout asks to attach. For each attachment id in the layout,
        /// it takes header documents with that id and body-extra documents with that id whose data
        /// exceeds 20 bytes. It returns null without a layout list; a document repeats once per
        /// matching row or repeated layout id.
        /// </summary>
        private List<IdNamePair> GetAttachedDocument(Transaction objTransaction, LayoutInformation objLayout)
        {
            List<IdNamePair> lstAttachedDocuments = null;
            if (objTransaction != null && objLayout != null && objLayout.AttachDocuments != null && objLayout.AttachDocuments.Length > 0)
            {
                lstAttachedDocuments = new List<IdNamePair>();
                for (int i = 0; i < objLayout.AttachDocuments.Length; i++)
                {
                    if (objTransaction.HeaderDocs != null && objTransaction.HeaderDocs.Length > 0)
                    {
                        for (int j = 0; j < objTransaction.HeaderDocs.Length; j++)
                        {
                            // Header document tags are pairs holding the file name and the data.
                            if (objTransaction.HeaderDocs[j].ID == objLayout.AttachDocuments[i].ID)
                                lstAttachedDocuments.Add(new IdNamePair(objTransaction.HeaderDocs[j].ID, ((IdNamePair)objTransaction.HeaderDocs[j].Tag).Name, ((IdNamePair)objTransaction.HeaderDocs[j].Tag).Tag));
                        }
                    }

                    if (objTransaction.BodyData != null && objTransaction.BodyData.Length > 0)
                    {
                        for (int j = 0; j < objTransaction.BodyData.Length; j++)
                        {
                            if (objTransaction.BodyData[j].BodyExtra != null && objTransaction.BodyData[j].BodyExtra.Length > 0)
                            {
                                for (int k = 0; k < objTransaction.BodyData[j].BodyExtra.Length; k++)
                                {
                                    if (objTransaction.BodyData[j].BodyExtra[k].Tag != null && objTransaction.BodyData[j].BodyExtra[k].Tag.GetType() == typeof(DocumentData)
                                        && objTransaction.BodyData[j].BodyExtra[k].ID == objLayout.AttachDocuments[i].ID &&
                                        ((DocumentData)objTransaction.BodyData[j].BodyExtra[k].Tag).FileData.Length > 20)
                                        lstAttachedDocuments.Add(new IdNamePair(objTransaction.BodyData[j].BodyExtra[k].ID,
                                            ((DocumentData)objTransaction.BodyData[j].BodyExtra[k].Tag).FileName, ((DocumentData)objTransaction.BodyData[j].BodyExtra[k].Tag).FileData));

                                }
                            }
                        }
                    }
                }
            }
            return lstAttachedDocuments;
        }

        /// <summary>
        /// Resolves one Excel placeholder to values. A header value comes back as a single item;
        /// when the header yields null, one value per Normal body row is returned and bBodyField is
        /// set. For selection lists the second placeholder part picks the form: Code, Name, or any
        /// other name read as a master field. GlobalPref.IsDontConvertField and IsMasterCode are
        /// global switches read by GlobalPref's value getters, so they are set right before each
        /// read.
        /// </summary>
        private List<object> GetTranValues(IdNamePair objDocField, string[] arrMasters, ref bool bBodyField)
        {
            object oHeader = null;
            GlobalPref.IsDontConvertField = false;
            List<object> arrBody = new List<object>();
            TemplateFields objField = new TemplateFields();

            objField.FieldId = objDocField.ID;
            objField.Name = objDocField.Name;
            // The catalogue entry's tag holds the TranMasterInfo with data type and master type.
            TranMasterInfo objInfo = (TranMasterInfo)objDocField.Tag;
            objField.DataType = (MasterDataType)objInfo.DataType;
            objField.MasterType = objInfo.MasterType;
            if (objField.DataType == MasterDataType.SelectionList)
            {
                GlobalPref.IsMasterCode = false;
                GlobalPref.IsDontConvertField = true;
                // Example: &Account.Code on a selection field goes to the Code case. Since the
                // master is neither Currency nor VendorAC, the header value stays null and each
                // Normal row's code is read below.
                if (arrMasters.Length > 1)
                {
                    switch (arrMasters[1])
                    {
                        case "Code":
                            GlobalPref.IsMasterCode = true;
                            if (arrMasters[0] == "Currency")
                            {
                                oHeader = GlobalPref.GetHeaderValue(objField.FieldId, objField.DataType, objField.MasterType, m_objTransaction);
                                // A currency code is looked up through the report server's
                                // currency lookup, using the Code field selector and the header
                                // value as text.
                                oHeader = GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetCurrencyMaster, (int)CurrencyType.Transaction, (int)CurrencyMasterField.Code, Convert.ToString(oHeader), -2 });
                            }
                            if (arrMasters[0] == "VendorAC")
                            {
                                GlobalPref.IsDontConvertField = false;
                                oHeader = GlobalPref.GetHeaderValue(objField.FieldId, objField.DataType, objField.MasterType, m_objTransaction);
                            }
                            break;
                        case "Name":
                            GlobalPref.IsDontConvertField = false;
                            oHeader = GlobalPref.GetHeaderValue(objField.FieldId, objField.DataType, objField.MasterType, m_objTransaction);
                            if (arrMasters[0] == "Currency")
                            {
                                // A currency name goes through the same lookup with the Id field
                                // selector.
                                oHeader = GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetCurrencyMaster, (int)CurrencyType.Transaction, (int)CurrencyMasterField.Id, Convert.ToString(oHeader), -2 });
                            }
                            break;
                        default:
                            // Other parts name a master property. The id comes from the first
                            // row's Code for account fields, from its Book for book fields, and is
                            // 0 otherwise.
                            int MasterId = 0;
                            if (m_objTransaction.BodyData != null && m_objTransaction.BodyData.Length > 0)
                            {
                                if (objField.FieldId == (int)DOC.ACCOUNT || objField.FieldId == (int)DOC.ACCOUNT2)
                                    MasterId = (int)m_objTransaction.BodyData[0].Code;
                                else if (objField.FieldId == (int)DOC.BOOK || objField.FieldId == (int)DOC.BOOK2)
                                    MasterId = (int)m_objTransaction.BodyData[0].Book;

                                oHeader = General.LoadMasterFieldValue(new IdNamePair(objField.MasterType, arrMasters[1], MasterId));
                            }
                            break;
                    }
                }
            }
            else
                oHeader = GlobalPref.GetHeaderValue(objField.FieldId, objField.DataType, objField.MasterType, m_objTransaction);
            // A null header value means a body field or an unresolved lookup; values are then read
            // per Normal row.
            if (oHeader == null)
            {
                for (int Count = 0; Count < m_objTransaction.BodyData.Length; Count++)
                {
                    if (m_objTransaction.BodyData[Count].RowType == _RowType.Normal)
                    {
                        // The Code suffix decides whether codes or names come back, and the flags
                        // are restored after each read.
                        if (objField.DataType == MasterDataType.SelectionList)
                        {
                            GlobalPref.IsDontConvertField = false;
                            GlobalPref.IsMasterCode = false;
                            if (arrMasters.Length > 1 && arrMasters[1] == "Code")
                                GlobalPref.IsMasterCode = true;
                            // Each Normal row gives one value, in body order.
                            arrBody.Add(GlobalPref.GetBodyValue(objField.FieldId, objField.DataType, objField.MasterType, m_objTransaction, Count));
                            GlobalPref.IsDontConvertField = true;
                            GlobalPref.IsMasterCode = false;
                        }
                        else
                            arrBody.Add(GlobalPref.GetBodyValue(objField.FieldId, objField.DataType, objField.MasterType, m_objTransaction, Count));
                    }
                }
                // The caller joins body values with @.
                bBodyField = true;
            }
            else
            {
                arrBody.Add(oHeader);
            }
            return arrBody;
        }

        private void ChangeBodyDataIfAppliedClubBy(List<IdValuePair> arrBodySequence)
        {
            if (arrBodySequence != null && arrBodySequence.Count > 0)
            {
                arrBodySequence = arrBodySequence.OrderBy(p => p.Value).ToList();
                List<TransBody> arrBody = new List<TransBody>();
                for (int iCount = 0; iCount < arrBodySequence.Count; iCount++)
                {
                    arrBody.Add(m_objTransaction.BodyData[arrBodySequence[iCount].ID]);
                }
            }
        }

        /// <summary>
        /// Runs the external module named by the first page-header body class with namespace, class
        /// and function all set, and returns its two-dimensional result. The DLL name gets .dll
        /// appended unless it already contains it. The function is called as Class.Function with
        /// the transaction and that control's columns. Returns null when no control names one.
        /// </summary>
        private object[,] GetExtenalModuledata(PageHeader[] arrPageHeader)
        {
            Scheduler objscheduler = new Scheduler();
            object[,] arrExternalModuleData = null;
            for (int iCount = 0; iCount < arrPageHeader.Length; iCount++)
            {
                if (arrPageHeader[iCount].PageBodyClass != null && !String.IsNullOrEmpty(arrPageHeader[iCount].PageBodyClass.ExternalModuleNamespace) &&
                   !String.IsNullOrEmpty(arrPageHeader[iCount].PageBodyClass.ExternalModuleClass) && !String.IsNullOrEmpty(arrPageHeader[iCount].PageBodyClass.ExternalModuleFunction))
                {
                    // Example: namespace Ext.Module, class Calc and function Run call Calc.Run
                    // from Ext.Module.dll.
                    arrExternalModuleData = (object[,])objscheduler.DynamicDllFunctionInvoke((arrPageHeader[iCount].PageBodyClass.ExternalModuleNamespace.Contains(".dll") ? arrPageHeader[iCount].PageBodyClass.ExternalModuleNamespace : arrPageHeader[iCount].PageBodyClass.ExternalModuleNamespace + ".dll"),
                        arrPageHeader[iCount].PageBodyClass.ExternalModuleClass + "." + arrPageHeader[iCount].PageBodyClass.ExternalModuleFunction, m_objTransaction, arrPageHeader[iCount].PageBody);
                    break;
                }
            }
            return arrExternalModuleData;
        }

        private void PrintVoucher()
        {
        }

        /// <summary>
        /// Builds a temporary file path from the layout name, the document number and a random
        /// six-digit number, with the ImageFormats name of the display image-format preference as
        /// extension.
        /// </summary>
        private string getFileName()
        {
            return String.Format("{0}{1}{2}{3}.{4}", Path.GetTempPath(), FConvert.GetValidName(m_grdPrintVoucher.m_optLayout.Text), FConvert.GetValidName(m_objTransaction.Header.DocNo),
                                    FConvert.RandomNumber(100000, 999999), (ImageFormats)(byte)CurrentData.get().GetPreferenceValue(PreferenceCategories.Display, (int)DisplayPreference.ImageFormat));
        }

        #region Event Handler

        private void FPopupWindow_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes the window from any focused control.
            if (e.Key == System.Windows.Input.Key.Escape)
                this.Close();
        }

        #endregion

        #region Exposed Methods

        /// <summary>
        /// Print Voucher based on the arguments supplied.
        /// If this method is called, all Voucher Types will be Printed.
        /// </summary>
        /// <param name="iLayoutId"></param>
        public void PrintVoucher(int iLayoutId, string strPrinterName)
        {
            // Prints directly, without the dialog, using the given layout and printer. The voucher
            // comes from the transaction already set, then the first id, then the stored voucher
            // number, in that order; lock and suspension stop it with a message.
            PageBodyClass objLayoutBody = null;
            PageBody[] arrBodyColumns = null;
            String strSlabs = String.Empty;
            String strSelectedSlabs = String.Empty;
            wndInvoiceDesigner objPrintDesightAlt = null;
            TranSettings.DataStructs.DocumentSetBody[] arrDocSet = null;
            IdNamePair[] arrGroupData = null;
            List<HeaderGroup> lstHeaderGrp = null;
            List<IdValuePair> arrBodySequence = null;
            IdNamePair[] arrGroupDataHIUS = null;
            List<IdValuePair> arrBodySequenceHIUS = null;
            List<TransBody> arrTransDataHIUS = null;
            List<TransBody> arrTransData = null;
            int iGroupingType = -1;
            int iOrderByPrintCount = 1;

            if (m_objTransaction == null && m_arrTranIds != null && m_arrTranIds.Length > 0)
            {
                m_objTransaction = General.LoadVoucherById(m_iVoucherType, m_arrTranIds[0]);
            }

            if (m_objTransaction == null)
            {
                if (!String.IsNullOrEmpty(m_strVoucherNo))
                {
                    m_objTransaction = General.LoadVoucher(m_iVoucherType, m_strVoucherNo, -1, true);
                }
            }

            if (m_objTransaction != null && m_objTransaction.Header != null)
            {
                m_strVoucherNo = m_objTransaction.Header.DocNo;
                m_iHeaderId = m_objTransaction.Header.HeaderId;
            }
            if (m_objTransaction != null && m_objTransaction.Header.Flags.CantPrint)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPrintLock"), null, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (m_objTransaction != null && m_objTransaction.Header.Flags.Suspended)
            {
                FMessageBox.Show("Data has been suspended. You cannot print this document", null, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A document set selected on the grid still applies here, overriding layout and
            // printer for each passing row.
            if (m_grdPrintVoucher.m_optDocSet.SelectedID > 0)
            {
                arrDocSet = LoadDocumentset(m_grdPrintVoucher.m_optDocSet.SelectedID);
            }

            objPrintDesightAlt = new wndInvoiceDesigner(m_arrRights);
            objPrintDesightAlt.PrinterName = strPrinterName;
            // The layout is loaded by id only; its name stays empty.
            objPrintDesightAlt.Layout = new ComboData { ID = iLayoutId, Name = string.Empty };
            objPrintDesightAlt.ReportID = m_iVoucherType;
            objPrintDesightAlt.SubReportID = (m_bPrintBarcode ? 1 : 0);
            objPrintDesightAlt.ModuleType = Common.DataStructs.Module.Vouchers;
            objPrintDesightAlt.IsPrintToPdf = m_bPrintToPDF;

            // A positive copy count in the layout repeats the whole build and print.
            m_objLayoutInfo = objPrintDesightAlt.LoadLayout(false, false);
            if (m_objLayoutInfo.NoOfCopies > 0)
                iOrderByPrintCount = m_objLayoutInfo.NoOfCopies;

            for (int iPrintCount = 0; iPrintCount < iOrderByPrintCount; iPrintCount++)
            {
                // Each copy rebuilds the groups, and the hidden-set and grouping steps start from
                // the BodyData the previous pass left.
                ArrangeDataByHideItemUnderSet(ref arrGroupDataHIUS, ref arrBodySequenceHIUS, ref arrTransDataHIUS);
                objPrintDesightAlt.IsAppliedHIUS = (arrGroupDataHIUS != null && arrGroupDataHIUS.Length > 0);
                ArrangeGroupingData(m_objLayoutInfo, ref arrGroupData, ref iGroupingType, ref objLayoutBody, ref arrBodySequence, ref arrTransData, ref arrBodyColumns);
                AdjustDataByHIUS(arrGroupDataHIUS, ref arrGroupData, arrBodySequenceHIUS, ref arrBodySequence, arrTransDataHIUS, arrTransData);

                objPrintDesightAlt.HeaderGroups = GetVoucherFields("Header", InvoiceFieldType.HeaderField); // Header field
                // Null body columns make every club-by aggregate a sum, Rate included, because
                // GetColumnFunctionType returns Sum without columns.
                objPrintDesightAlt.BodyGroups = GetVoucherFields("Body", InvoiceFieldType.BodyField, arrGroupData, objLayoutBody, iGroupingType, m_objLayoutInfo.IsSuspendNet, arrBodySequence, null); // Body field
                objPrintDesightAlt.NonDefaultRow = m_arrNonDefaultRow;

                if (m_bPaymentTerm)
                {
                    lstHeaderGrp = GetVoucherFields("Payment terms fields", InvoiceFieldType.PaymentTermFields); // Payment
                    objPrintDesightAlt.BodyGroups.AddRange(lstHeaderGrp);
                }

                lstHeaderGrp = GetBaseVoucherFields(false);// Base Voucher
                if (lstHeaderGrp != null)
                    objPrintDesightAlt.BodyGroups.AddRange(lstHeaderGrp);

                lstHeaderGrp = GetVoucherFields("Reference fields", InvoiceFieldType.ReferenceField); // Reference Fields
                if (lstHeaderGrp != null)
                    objPrintDesightAlt.BodyGroups.AddRange(lstHeaderGrp);

                // LC fields are added here whether or not IsLinkToLetterOfCredit was set.
                lstHeaderGrp = GetVoucherFields("LC fields", InvoiceFieldType.LCFields); //LC Fields
                objPrintDesightAlt.BodyGroups.AddRange(lstHeaderGrp);

                if (m_iVoucherType == 3331)
                    objPrintDesightAlt.BodyGroups.AddRange(GetVoucherFields("Voucher specific", InvoiceFieldType.VoucherSpecific)); //POS

                #region Xtra body

                ChangeBodyDataIfAppliedClubBy(arrBodySequence);
                objPrintDesightAlt.TranData = m_objTransaction;

                //Miscellaneous
                var ageingSlabs = CurrentData.get().GetPreferenceTextsUptoIds(PreferenceCategories.Reports, (int)CustomerAgeingPreference.Slab1, (int)CustomerAgeingPreference.Slab7);
                objPrintDesightAlt.MiscellaneousValue = GetCustomerAgeingValues(m_objLayoutInfo, ageingSlabs);
                objPrintDesightAlt.BodyGroups.AddRange(GetCompanyFields("Company", (int)InvoiceFieldType.CompanyValue));//Company
                // Elapsed time is measured from the stamp of the last grid click.
                General.ShowMessage(String.Format("Execution time : {0:f3} sec", (DateTime.Now - m_dtExecutionStart).TotalSeconds));
                #endregion body

                if (arrDocSet != null && arrDocSet.Length > 0)
                {
                    foreach (var item in arrDocSet)
                    {
                        if (IsValidCondition(item.AdvanceFilter))
                        {
                            objPrintDesightAlt.Layout = new ComboData(item.LayoutId, String.Empty);
                            // Each passing set row prints with its own layout and printer, while
                            // the fields were built for the layout loaded above.
                            objPrintDesightAlt.PrinterName = item.Printer;
                            objPrintDesightAlt.ExecuteClickEvent(ClickEvent.PrintOnly);
                        }
                    }
                }
                else
                {
                    objPrintDesightAlt.ExecuteClickEvent(ClickEvent.PrintOnly);
                }
            }

            // Counted once, after all copies.
            ClickPrintCount(m_iVoucherType, m_strVoucherNo, m_iHeaderId);
        }

        #endregion

        /// <summary>
        /// Marks the window as having printed and asks the server to raise the voucher's print
        /// count; the returned count is kept.
        /// </summary>
        private void ClickPrintCount(int iVoucherType, string strVoucherNo, int iHeaderId)
        {
            this.Printed = true;
            // The server returns the updated count, which Convert.ToInt16 converts.
            Output ret = GlobalPref.CallServeRequest(TransMethods.UpdatePrintCount, iVoucherType, strVoucherNo, iHeaderId, GlobalPref.iCompId);
            m_iPrintCount = Convert.ToInt16(ret.ReturnData);
        }

        /// <summary>
        /// Records an email send for the voucher with the address text, today's date in the
        /// configured calendar and the current time.
        /// </summary>
        private void ClickEmailCount(int iVoucherType, string strVoucherNo, int iHeaderId, string strEmailId)
        {
            GlobalPref.CallServeRequest(TransMethods.UpdateEmailCount, iVoucherType, strVoucherNo, iHeaderId, strEmailId, new Common.DataStructs.Date(GlobalPref.CalType).GetToday(GlobalPref.CalType).Value, new Common.DataStructs.Time(DateTime.Now).Value, GlobalPref.iCompId);

        }

        /// <summary>
        /// Builds one field group of the requested kind, each field carrying its values for the
        /// current voucher. The first call also builds m_arrDefualtFields, the catalogue that
        /// Header and Body groups walk. Header groups take non-body fields with one value; Body
        /// groups take body fields with one value per printed row, then apply group-by or club-by
        /// layout. Reference fields return null when they do not apply; every other kind returns a
        /// one-group list.
        /// </summary>
        public List<HeaderGroup> GetVoucherFields(string sHeader, 
                                                  InvoiceFieldType iGroupIdType,
                                                  IdNamePair[] arrOrderedData = null, 
                                                  PageBodyClass objLayoutBody = null,
                                                  int iGroupingType = -1, bool bDontIncludeSuspendAmount = false, List<IdValuePair> arrBodySequence = null, PageBody[] arrBodyColumns = null)
        {
            HeaderGroup objHeaderGroupLastRef = null;
            TemplateFields objField = null;
            TranMasterInfo objInfo = null;
            List<HeaderGroup> lstHeaderGrp = null;
            List<TemplateFields> lstTemplateFields = null;
            List<object> arrValues = null;
            List<object> arrRateValues = null;
            IdNamePair[] arrFrst = null;
            List<IdNamePair> lstProd = null;
            bool bIsSDFieldId = false;
            bool bIsItIeconsign = false;
            TransactionPrintCommon objTransactionPrintCommon = null;
            CVArrSource objArr = null;

            // Voucher family code: the type masked with VTTYPE.ALL.
            short m_iVTAT = (short)(m_iVoucherType & Convert.ToUInt16(Common.DataStructs.VTTYPE.ALL));

            lstHeaderGrp = new List<HeaderGroup>();
            objArr = new CVArrSource();
            objTransactionPrintCommon = new TransactionPrintCommon();

            if (m_arrDefualtFields == null)
            {
                m_arrDefualtFields = objArr.GetDocFields(m_iVoucherType, true);
                lstProd = new List<IdNamePair>();
                for (int iCount = 0; iCount < m_arrDefualtFields.Length; iCount++)
                {
                    // For repacking and WIP, the book field tied to master type 1 is renamed Cr
                    // Account or Dr Account.
                    if (m_iVTAT == (int)VOUCHER_TYPE.Repacking || m_iVTAT == (int)VOUCHER_TYPE.WIP)
                    {
                        if (m_arrDefualtFields[iCount].ID == (int)DOC.BOOK && ((TranMasterInfo)m_arrDefualtFields[iCount].Tag).MasterType == 1)
                        {
                            m_arrDefualtFields[iCount].Name = (m_iVTAT == (int)VOUCHER_TYPE.Repacking) ? "Cr Account" : "Dr Account";
                        }
                    }
                    // Batch and bin-skid fields on outward vouchers pull in the extra date and bin
                    // fields below.
                    if (m_arrDefualtFields[iCount].ID == (int)DOC.BATCH && !FConvert.IsItInwardVoucher(m_iVTAT))
                    {
                        bIsSDFieldId = true;
                    }
                    if (m_arrDefualtFields[iCount].ID == (int)DOC.BINSKID && !FConvert.IsItInwardVoucher(m_iVTAT))
                    {
                        bIsItIeconsign = true;
                    }

                    // Fields with the VALUE flag bit get a companion with the negated id and Value
                    // appended to the name, added near the end. Example: a flagged field named Qty
                    // gains a field named Qty Value.
                    if ((m_arrDefualtFields[iCount].ID & (int)VTFIELDFLAG.VALUE) == (int)VTFIELDFLAG.VALUE)
                    {
                        IdNamePair newVal = new IdNamePair(m_arrDefualtFields[iCount].ID * -1, m_arrDefualtFields[iCount].Name + " Value", m_arrDefualtFields[iCount].Tag);
                        lstProd.Add(newVal);
                    }
                }
                if (m_arrDefualtFields != null && m_arrDefualtFields.Length > 0)
                {
                    // Eight header-level audit fields are appended: created by, name, date and
                    // time, then the same four for modified.
                    Array.Resize(ref m_arrDefualtFields, m_arrDefualtFields.Length + 8);
                    m_arrDefualtFields[m_arrDefualtFields.Length - 8] = new IdNamePair((int)DOC.CREATEDBY, "Created by", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.String, MasterType = 0, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 7] = new IdNamePair((int)DOC.CREATEDBYNAME, "Created by name", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.String, MasterType = 0, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 6] = new IdNamePair((int)DOC.CREATEDDATE, "Created date", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.Date, MasterType = 0, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 5] = new IdNamePair((int)DOC.CREATEDTIME, "Created time", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.Time, MasterType = 0, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 4] = new IdNamePair((int)DOC.MODIFIEDBY, "Modified by", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.String, MasterType = 0, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 3] = new IdNamePair((int)DOC.MODIFIEDBYNAME, "Modified by name", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.String, MasterType = 0, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 2] = new IdNamePair((int)DOC.MODIFIEDDATE, "Modified date", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.Date, MasterType = 0, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 1] = new IdNamePair((int)DOC.MODIFIEDTIME, "Modified time", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.Time, MasterType = 0, Filter = String.Empty });

                    // Five more entries follow, plus two when batches apply. Example: 28 entries
                    // after the audit fields grow to 35; indexes 28 and 29 get expiry and
                    // manufacturing date, 30 to 32 the three Net fields, 33 print count and 34
                    // revision number.
                    Array.Resize(ref m_arrDefualtFields, m_arrDefualtFields.Length + (5 + (bIsSDFieldId ? 2 : 0)));
                    // The three Net entries share DOC.NET and differ only in MasterType 0, -1 and
                    // -2, which the value getters receive.
                    m_arrDefualtFields[m_arrDefualtFields.Length - 5] = new IdNamePair((int)DOC.NET, "Net", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.Numeric, MasterType = 0, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 4] = new IdNamePair((int)DOC.NET, "Net (base currency)", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.Numeric, MasterType = -1, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 3] = new IdNamePair((int)DOC.NET, "Net (local currency)", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.Numeric, MasterType = -2, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 2] = new IdNamePair((int)DOC.PRINTCOUNT, "Print count", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.Integer, MasterType = 0, Filter = String.Empty });
                    m_arrDefualtFields[m_arrDefualtFields.Length - 1] = new IdNamePair((int)DOC.REVISIONNO, "Revision number", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.Integer, MasterType = 0, Filter = String.Empty });
                    if (bIsSDFieldId)
                    {
                        m_arrDefualtFields[m_arrDefualtFields.Length - 6] = new IdNamePair((int)DOC.MANUFACTURINGDATE, "Manufacturing date", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.String, MasterType = 0, Filter = String.Empty });
                        m_arrDefualtFields[m_arrDefualtFields.Length - 7] = new IdNamePair((int)DOC.EXPIRYDATE, "Expiry date", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.String, MasterType = 0, Filter = String.Empty });
                    }

                    // Further entries are appended by concatenation in this order: authorize
                    // status, authorize date, voucher net, base document number when a
                    // from-document field exists, bin fields, value companions and finally email
                    // count.
                    IdNamePair[] arrTemp = new IdNamePair[] { };
                    arrTemp = arrTemp.Concat(m_arrDefualtFields).ToArray();
                    arrTemp = arrTemp.Concat(new[] { new IdNamePair((int)DOC.AUTHORIZESTATUS, "Authorize status", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.String, MasterType = 0, Filter = String.Empty }) }).ToArray();
                    arrTemp = arrTemp.Concat(new[] { new IdNamePair((int)DOC.AUTHORIZEDATE, "Authorize date", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.Date, MasterType = 0, Filter = String.Empty }) }).ToArray();
                    arrTemp = arrTemp.Concat(new[] { new IdNamePair((int)DOC.VOUCHERNET, "Voucher net", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.Numeric, MasterType = 0, Filter = String.Empty }) }).ToArray();
                    if (m_arrDefualtFields.Where(p => p.ID == (int)DOC.FROMDOCNO).Count() > 0)
                    {
                        // Base doc no reuses the from-document field's tag, so it gets the same
                        // data type and master.
                        IdNamePair cFld = m_arrDefualtFields.Where(p => p.ID == (int)DOC.FROMDOCNO).Select(p => p).FirstOrDefault();
                        arrTemp = arrTemp.Concat(new[] { new IdNamePair((int)DOC.BASETRANO, "Base doc no", (object)cFld.Tag) }).ToArray();
                    }
                    m_arrDefualtFields = arrTemp;
                    arrTemp = new IdNamePair[] { };

                    if (bIsItIeconsign)
                    {
                        arrTemp = arrTemp.Concat(m_arrDefualtFields).ToArray();
                        arrTemp = arrTemp.Concat(new[] { new IdNamePair((int)DOC.BINSKIDNO, "Bin Skid no", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.SelectionList, MasterType = 0, Filter = String.Empty }) }).ToArray();
                        arrTemp = arrTemp.Concat(new[] { new IdNamePair((int)DOC.BINS, "Bin details", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.String, MasterType = 0, Filter = String.Empty }) }).ToArray();

                        m_arrDefualtFields = arrTemp;
                        arrTemp = new IdNamePair[] { };
                    }

                    if (lstProd.Count > 0)
                    {
                        arrTemp = arrTemp.Concat(m_arrDefualtFields).ToArray();
                        arrTemp = arrTemp.Concat(lstProd).ToArray();
                        m_arrDefualtFields = arrTemp;
                        arrTemp = new IdNamePair[] { };
                    }
                    arrTemp = arrTemp.Concat(m_arrDefualtFields).ToArray();
                    arrTemp = arrTemp.Concat(new[] { new IdNamePair((int)DOC.EMAILCOUNT, "Email count", new TranMasterInfo { IsBodyField = false, DataType = (int)Common.DataStructs.MasterDataType.Integer, MasterType = 0, Filter = String.Empty }) }).ToArray();
                    m_arrDefualtFields = arrTemp;
                    arrTemp = new IdNamePair[] { };
                }
            }
            objHeaderGroupLastRef = new HeaderGroup();
            // The group id is the field-type value.
            objHeaderGroupLastRef.MasterId = (int)iGroupIdType;
            objHeaderGroupLastRef.GroupName = sHeader;
            lstTemplateFields = new List<TemplateFields>();
            #region head
            switch (iGroupIdType)
            {
                case InvoiceFieldType.UserDetails:
                    if (m_objTransaction != null)
                    {
                        UserContactDetails[] usercontact = null;
                        // Contacts are fetched only for approved vouchers or for users allowed to
                        // print unauthorised ones; all others get an empty list.
                        if (m_objTransaction.Header.Flags.Approved || m_bPrintUnAuthorizeDocument)
                        {
                            // Retrieve the Approving Users Details with Contact information
                            usercontact = (UserContactDetails[])GlobalPref.CallServeRequestRD(new object[] { RDMethods.UserContactDetails, m_objTransaction.Header.HeaderId, CurrentData.get().UserId, GlobalPref.iCompId });
                        }
                        else
                        {
                            // With an empty list, GetUserSpecificFields is asked for the
                            // single-contact field set.
                            usercontact = new UserContactDetails[0];
                        }
                        // The field set depends on whether more than one contact came back.
                        arrFrst = objTransactionPrintCommon.GetUserSpecificFields(usercontact != null && usercontact.Length > 1);
                        for (int iCount = 0; iCount < arrFrst.Length; iCount++)
                        {
                            objField = new TemplateFields();
                            objField.FieldId = arrFrst[iCount].ID;
                            objField.Name = arrFrst[iCount].Name;
                            // The name picks the type: Employee fields become selection lists of
                            // master type 800, and signature fields become images.
                            if (arrFrst[iCount].Name.Contains("Employee"))
                            {
                                objField.DataType = MasterDataType.SelectionList;
                                objField.MasterType = 800;
                            }
                            else if (arrFrst[iCount].Name.ToLower().Contains("signature"))
                            {
                                objField.DataType = MasterDataType.Image;
                            }
                            // Values are worked out per field from the contacts, the current user
                            // and the voucher.
                            objField.Values = objTransactionPrintCommon.GetUserSpecificValues(arrFrst[iCount].ID, usercontact, CurrentData.get().UserId, m_objTransaction);
                            lstTemplateFields.Add(objField);
                        }
                    }
                    break;
                case InvoiceFieldType.VoucherSpecific:
                    arrFrst = objTransactionPrintCommon.GetVoucherSpecificFields();
                    for (int iCount = 0; iCount < arrFrst.Length; iCount++)
                    {
                        objField = new TemplateFields();
                        objField.FieldId = arrFrst[iCount].ID;
                        objField.Name = arrFrst[iCount].Name;
                        // Values come from the body rows; see GetVoucherSpecificValues.
                        objField.Values = GetVoucherSpecificValues(arrFrst[iCount].ID);
                        lstTemplateFields.Add(objField);
                    }
                    break;
                case InvoiceFieldType.ReferenceField:
                    // Reference fields exist only for vouchers that update FA or whose family is
                    // receipt or payment; otherwise the method returns null instead of a group.
                    if (m_objTransaction != null && m_objTransaction.Header != null && m_objTransaction.Header.Flags != null &&
                        (m_objTransaction.Header.Flags.UpdateFA || (m_objTransaction.Header.VoucherType & (int)VTTYPE.ALL) == (int)VOUCHER_TYPE.Receipt || (m_objTransaction.Header.VoucherType & (int)VTTYPE.ALL) == (int)VOUCHER_TYPE.Payment))
                    {
                        arrFrst = objTransactionPrintCommon.GetReferenceFields();
                        for (int iCount = 0; iCount < arrFrst.Length; iCount++)
                        {
                            objField = new TemplateFields();
                            objField.FieldId = arrFrst[iCount].ID;
                            objField.Name = arrFrst[iCount].Name;
                            objField.DataType = (MasterDataType)arrFrst[iCount].Tag;
                            // Values come from billwise data; see GetReferenceValues.
                            objField.Values = GetReferenceValues(arrFrst[iCount].ID);
                            lstTemplateFields.Add(objField);
                        }
                    }
                    else
                        return null;
                    break;
                case InvoiceFieldType.LCFields:

                    List<LCDetailsForReport> lstLCDetails = null;
                    if (m_objTransaction != null)
                    {
                        // LC terms are looked up by document number.
                        Output ret = GlobalPref.CallServeRequest(TransMethods.GetLCTerms, m_objTransaction.Header.DocNo);
                        if (ret != null)
                        {
                            lstLCDetails = (List<LCDetailsForReport>)ret.ReturnData;
                        }
                    }

                    arrFrst = objTransactionPrintCommon.GetLCFields();
                    for (int iCount = 0; iCount < arrFrst.Length; iCount++)
                    {
                        objField = new TemplateFields();
                        objField.FieldId = arrFrst[iCount].ID;
                        objField.Name = arrFrst[iCount].Name;
                        objField.DataType = (MasterDataType)arrFrst[iCount].Tag;

                        if (objField.DataType == MasterDataType.SelectionList)
                            objField.MasterType = (int)MasterType.Account;
                        objField.Values = objTransactionPrintCommon.GetLCValues(lstLCDetails, arrFrst[iCount].ID);
                        lstTemplateFields.Add(objField);
                    }
                    break;
                case InvoiceFieldType.PaymentTermFields:
                    List<PaymentTermForReport> lstPaytermDetails = null;
                    if (m_objTransaction != null)
                    {
                        // Payment terms come from the header's payment-term id.
                        Output ret = GlobalPref.CallServeRequest(TransMethods.GetPayterms, m_objTransaction.Header.PmtTerm);
                        if (ret != null)
                        {
                            lstPaytermDetails = (List<PaymentTermForReport>)ret.ReturnData;
                        }
                    }
                    arrFrst = objTransactionPrintCommon.GetPaymentTermFields();
                    for (int iCount = 0; iCount < arrFrst.Length; iCount++)
                    {
                        objField = new TemplateFields();
                        objField.FieldId = arrFrst[iCount].ID;
                        objField.Name = arrFrst[iCount].Name;
                        objField.DataType = (MasterDataType)arrFrst[iCount].Tag;
                        objField.Values = objTransactionPrintCommon.GetPaymentTermsValues(lstPaytermDetails, arrFrst[iCount].ID);
                        lstTemplateFields.Add(objField);
                    }
                    break;
                #endregion head
                case InvoiceFieldType.HeaderField:
                case InvoiceFieldType.BodyField:
                    GlobalPref.IsDontConvertField = true;
                    // Walks the catalogue in order; the same catalogue serves both the Header and
                    // the Body call.
                    for (int iCount = 0; iCount < m_arrDefualtFields.Length; iCount++)
                    {
                        arrValues = new List<object>();

                        objField = new TemplateFields();
                        objField.FieldId = m_arrDefualtFields[iCount].ID;
                        objField.Name = m_arrDefualtFields[iCount].Name;
                        objInfo = (TranMasterInfo)m_arrDefualtFields[iCount].Tag;
                        objField.DataType = (MasterDataType)(objInfo.DataType);
                        objField.MasterType = objInfo.MasterType;

                        // Date-like batch and set fields are printed as plain strings.
                        if (objField.FieldId == (int)DOC.EXPIRYDATE || objField.FieldId == (int)DOC.MANUFACTURINGDATE || objField.FieldId == (int)DOC.BINSKID || objField.FieldId == (int)DOC.SETDATE)
                            objField.DataType = MasterDataType.String;

                        // Selection lists on masters above 1 with ids under 5000, except
                        // Particulars, are named after their master, which is substituted for
                        // ~InvTag~ when present. Example: Tax ~InvTag~ with master Branch becomes
                        // Tax Branch.
                        if (objField.DataType == MasterDataType.SelectionList && objField.MasterType > 1 && objField.FieldId < 5000 && objField.FieldId != (int)DOC.PARTICULARS)
                        {
                            String MasterName = CurrentData.get().Masters.Where(p => p.ID == objField.MasterType).Select(p => p.Name).FirstOrDefault();
                            if (m_arrDefualtFields[iCount].Name.Contains("~InvTag~"))
                            {
                                objField.Name = m_arrDefualtFields[iCount].Name.Replace("~InvTag~", MasterName);
                            }
                            else
                            {
                                objField.Name = MasterName;
                            }
                        }

                        GlobalPref.IsDontConvertField = true;
                        // DateTime fields use MasterType -1 and are converted.
                        if (objField.DataType == MasterDataType.DateTime)
                        {
                            objField.MasterType = -1;
                            GlobalPref.IsDontConvertField = false;
                        }


                        // Met in either call, this turns on the payment-terms group in
                        // GetPrintObject.
                        if (objField.FieldId == (int)DOC.CREDITPERIOD)
                        {
                            m_bPaymentTerm = true;
                        }
                        // In the Header call only non-body fields are valued, and body fields
                        // there only contribute the Formula field. The Body call skips header
                        // fields entirely.
                        if (!objInfo.IsBodyField && (iGroupIdType == InvoiceFieldType.HeaderField))
                        {
                            // These header fields are printed as strings.
                            if (objField.FieldId == (int)DOC.CREDITPERIOD || objField.FieldId == (int)DOC.CREATEDBY || objField.FieldId == (int)DOC.MODIFIEDBY ||
                                objField.FieldId == (int)DOC.CREATEDBYNAME || objField.FieldId == (int)DOC.MODIFIEDBYNAME)
                            {
                                objField.DataType = MasterDataType.String;
                            }

                            if (m_objTransaction != null)
                            {
                                // Date, credit period and user fields are converted; created-by
                                // and modified-by are read as master codes.
                                if (objField.FieldId == (int)DOC.DATE || objField.FieldId == (int)DOC.CREDITPERIOD || objField.FieldId == (int)DOC.CREATEDBY || objField.FieldId == (int)DOC.MODIFIEDBY
                                    || objField.FieldId == (int)DOC.CREATEDBYNAME || objField.FieldId == (int)DOC.MODIFIEDBYNAME)
                                {
                                    GlobalPref.IsDontConvertField = false;
                                    if (objField.FieldId == (int)DOC.CREATEDBY || objField.FieldId == (int)DOC.MODIFIEDBY)
                                    {
                                        GlobalPref.IsMasterCode = true;
                                    }
                                }

                                if (objField.FieldId == (int)DOC.OPENBAL || objField.FieldId == (int)DOC.BILLSTAG)
                                {
                                    GlobalPref.IsDontConvertField = false;
                                    objField.DataType = MasterDataType.String;
                                }

                                // The flags return to their defaults right after the read.
                                arrValues.Add(GlobalPref.GetHeaderValue(objField.FieldId, objField.DataType, objField.MasterType, m_objTransaction));
                                GlobalPref.IsDontConvertField = true;
                                GlobalPref.IsMasterCode = false;

                            }
                            else
                            {
                                // Without a voucher, header fields show 0.
                                arrValues.Add("0");
                            }
                            objField.Values = arrValues.ToArray();
                            lstTemplateFields.Add(objField);
                        }
                        else if (objInfo.IsBodyField)
                        {
                            // In journal, repacking and WIP vouchers the second account field is
                            // named Account2.
                            if (m_iVTAT == (int)VOUCHER_TYPE.Journal || m_iVTAT == (int)VOUCHER_TYPE.Repacking || m_iVTAT == (int)VOUCHER_TYPE.WIP)
                            {
                                if (m_arrDefualtFields[iCount].ID == (int)DOC.ACCOUNT2)
                                {
                                    objField.Name = "Account2";
                                }
                            }

                            // The Formula field is added once, ahead of the first body field, and
                            // carries the whole transaction as its value. It is not added again
                            // until GetPrintObject resets the flag for a new designer or between
                            // grouped bodies.
                            if (m_bFormulaAdded == false)
                            {
                                lstTemplateFields.Add(AddFormulaField());
                                m_bFormulaAdded = true;
                            }

                            if (iGroupIdType == InvoiceFieldType.BodyField)
                            {
                                #region Suspended Net
                                // One value per printed row: Normal rows always count, header rows
                                // only for Net.
                                if (m_objTransaction != null && m_objTransaction.BodyData != null && m_objTransaction.BodyData.Length > 0)
                                {
                                    int iPreBodyId = 0;
                                    int iIUSOIndex = 0;
                                    int iOrderCount = 0;
                                    for (int iCount1 = 0; iCount1 < m_objTransaction.BodyData.Length; iCount1++)
                                    {
                                        if ((m_objTransaction.BodyData[iCount1].RowType == _RowType.Normal || (m_objTransaction.BodyData[iCount1].RowType == _RowType.Header && objField.FieldId == (int)DOC.NET)))
                                        {
                                            // Net is 0 for rows whose FA is suspended and that are
                                            // deleted.
                                            if (objField.FieldId == (int)DOC.NET && m_objTransaction.BodyData[iCount1].Flags.SuspendFA && m_objTransaction.BodyData[iCount1].AuthStatus == _AuthStatus.Deleted)
                                            {
                                                arrValues.Add(0);
                                            }
                                            else if (objField.FieldId == (int)DOC.NET && m_objTransaction.BodyData[0].Book != m_objTransaction.BodyData[iCount1].Book && FConvert.IsItSales(m_iVTAT))
                                            {
                                                arrValues.Add(0);
                                            }
                                            else
                                            {
                                                // Transfer vouchers without ordering or grouping
                                                // print only the first half of their rows. Example:
                                                // six Normal rows print rows 0 to 2. When
                                                // m_iOrderByBins is set, rows are skipped once
                                                // iOrderCount has reached half of it.
                                                if (arrOrderedData == null && iGroupingType == (int)OrderByPrintLayout.NoGrouping &&  /* for graning as Grouping*/ FConvert.IsItTransfer(m_objTransaction.Header.VoucherType))
                                                {
                                                    if (m_iOrderByBins > 0)
                                                    {
                                                        if (iOrderCount >= m_iOrderByBins / 2)
                                                            continue;
                                                    }
                                                    else
                                                    {
                                                        if (iCount1 >= m_objTransaction.BodyData.Where(p => p.RowType == _RowType.Normal).Count() / 2)
                                                            continue;
                                                    }
                                                }

                                                // Rows whose modifier should not print give 0 for
                                                // every field.
                                                if (m_objTransaction.BodyData[iCount1].Sales != null && !IsPrintModiferProduct(m_objTransaction.BodyData[iCount1].Sales.POSData, m_objTransaction.BodyData[iCount1].Sales.Rate))
                                                {
                                                    arrValues.Add(0);
                                                }
                                                else if (m_objTransaction.BodyData[iCount1].Flags.SuspendFA & bDontIncludeSuspendAmount && objField.FieldId == (int)DOC.NET)
                                                {
                                                    arrValues.Add(0);
                                                }
                                                else if (objField.FieldId == (int)DOC.QTY && m_objTransaction.BodyData[iCount1].Sales != null && m_objTransaction.BodyData[iCount1].Sales.POSData != null &&
                                                    m_objTransaction.BodyData[iCount1].Sales.POSData.ModifierId > 0)
                                                {
                                                    if (m_objLayoutInfo != null && !m_objLayoutInfo.IsDonotPrintQuantityforModifiers)
                                                    {
                                                        arrValues.Add(GlobalPref.GetBodyValue(objField.FieldId, objField.DataType, objField.MasterType, m_objTransaction, iCount1, iIUSOIndex, m_iOrderByBins));
                                                    }
                                                    else
                                                    {
                                                        arrValues.Add(string.Empty);
                                                    }
                                                }
                                                else
                                                {
                                                    // iIUSOIndex counts rows within a run sharing one
                                                    // BodyId, and iOrderCount counts runs. Example:
                                                    // BodyIds 5, 5, 7 give indexes 0, 1, 0 and a count
                                                    // of 2. A first BodyId of 0 does not start a run.
                                                    if (iPreBodyId != m_objTransaction.BodyData[iCount1].BodyId)
                                                    {
                                                        iIUSOIndex = 0;
                                                        iOrderCount++;
                                                    }
                                                    else
                                                    {
                                                        iIUSOIndex++;
                                                    }
                                                    // Row index, index within its BodyId run and the bin
                                                    // count all reach the body value getter.
                                                    arrValues.Add(GlobalPref.GetBodyValue(objField.FieldId, objField.DataType, objField.MasterType, m_objTransaction, iCount1, iIUSOIndex, m_iOrderByBins));
                                                    iPreBodyId = m_objTransaction.BodyData[iCount1].BodyId;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A voucher without rows gives a single 0.
                                    arrValues.Add("0");
                                }
                                #endregion Suspended Net

                                #region Club By
                                // Group-by inserts heading or subtotal rows, while order-by and
                                // club-by collapse values to one per group. Both are skipped when
                                // a club-by body has column conditions.
                                if (arrOrderedData != null && !m_bClubByWithCondition)
                                {
                                    if (iGroupingType == (int)OrderByPrintLayout.GroupBy)
                                    {
                                        ArrangeGroupByData(arrOrderedData, objLayoutBody, objField.FieldId, objField.DataType, arrBodySequence, arrBodyColumns, ref arrValues);
                                    }
                                    else
                                    {
                                        ArrangeClubByData(arrOrderedData, objLayoutBody, objField.FieldId, objField.Name, objField.DataType, arrRateValues, arrBodySequence, arrBodyColumns, ref arrValues);
                                    }
                                }
                                #endregion Club By

                                objField.Values = arrValues.ToArray();

                                lstTemplateFields.Add(objField);
                            }
                        }
                    }
                    break;
            }
            // The group is returned even when it holds no fields.
            objHeaderGroupLastRef.Fields = lstTemplateFields.ToArray();
            lstHeaderGrp.Add(objHeaderGroupLastRef);
            return lstHeaderGrp;
        }

        /// <summary>
        /// Formula field of numeric type whose single value is the whole transaction object.
        /// </summary>
        private TemplateFields AddFormulaField()
        {
            TemplateFields oFormula = new TemplateFields { FieldId = (int)INVOICE_FIELD.FORMULA, Name = "Formula", DataType = MasterDataType.Numeric, Values = new object[1] };
            ((object[])oFormula.Values)[0] = m_objTransaction;
            return oFormula;
        }

        /// <summary>
        /// Only suitable for the transaction which contains base data.
        /// </summary>
        /// <returns></returns>
        private bool IsBaseVoucherFieldsInLayout(int iVoucherType)
        {
            if (m_objLayoutInfo != null && m_objLayoutInfo.Pages != null && m_objLayoutInfo.Pages.Length > 0 && m_objLayoutInfo.Pages[0].PageHeader != null)
            {
                String sHeader = String.Format("Base {0}", EnumUtils.DescriptionOf((VTTYPE)iVoucherType));
                for (int iCount = 0; iCount < m_objLayoutInfo.Pages[0].PageHeader.Length; iCount++)
                {
                    // Only detail-level controls, with UID up to LayoutPageHeader.Detail, have
                    // their columns searched.
                    if (m_objLayoutInfo.Pages[0].PageHeader[iCount].UID <= Convert.ToInt32(LayoutPageHeader.Detail))
                    {
                        if (m_objLayoutInfo.Pages[0].PageHeader[iCount].PageBody != null)
                        {
                            for (int iCount1 = 0; iCount1 < m_objLayoutInfo.Pages[0].PageHeader[iCount].PageBody.Length; iCount1++)
                            {
                                if (m_objLayoutInfo.Pages[0].PageHeader[iCount].PageBody[iCount1].Column.Contains(sHeader))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    if (m_objLayoutInfo.Pages[0].PageHeader[iCount].Text.Contains(sHeader))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one Base group per linked voucher type from the vouchers each Normal row was
        /// created from. With bLoadFields false, the method returns null as soon as a linked row's
        /// first link type is not shown in the layout. The first link of a type creates its group;
        /// later links of a type already seen append their values to the fields of the first group
        /// in the list. Returns null for a voucher without rows.
        /// </summary>
        private List<HeaderGroup> GetBaseVoucherFields(bool bLoadFields)
        {
            bool bIsItIeconsign = false;
            int j = 0;
            int k = 0;
            String sPrevVNo = null;
            HeaderGroup objHeaderGroupLastRef = null;
            TemplateFields objField = null;
            TranMasterInfo objInfo = null;
            Transaction objTranData = null;
            IdNamePair[] arrDataField = null;
            List<TemplateFields> lstTemplateFields = null;
            List<HeaderGroup> lstHeaderGrp = null;
            List<object> arrValues = null;
            List<int> arrTran = null;
            bool bImpl = false;
            CVArrSource objArr = null;
            if (m_objTransaction != null && m_objTransaction.BodyData != null && m_objTransaction.BodyData.Length > 0)
            {
                lstHeaderGrp = new List<HeaderGroup>();
                arrTran = new List<int>();
                int iBody = 0;
                k = 0;
                for (; k < m_objTransaction.BodyData.Length; k++)
                {
                    TransBody objBody = m_objTransaction.BodyData[k];
                    if (objBody.RowType == _RowType.Normal)
                    {
                        if (objBody.Links != null && objBody.Links.Length > 0)
                        {
                            if (!bLoadFields && !IsBaseVoucherFieldsInLayout(objBody.Links[0].VoucherType))
                            {
                                return null;
                            }
                            foreach (DataLink objLink in objBody.Links)
                            {
                                bImpl = false;
                                // bImpl marks a voucher type met in an earlier link.
                                foreach (int arrTranx in arrTran)
                                {
                                    if (arrTranx == objLink.VoucherType)
                                    {
                                        bImpl = true;
                                        break;
                                    }
                                }
                                // Every link's type is recorded, repeats included.
                                arrTran.Add(objLink.VoucherType);

                                // The base voucher is reloaded only when a link names a different,
                                // non-empty voucher number; it is loaded by the link's RefId.
                                if (objTranData == null || (!String.IsNullOrEmpty(objLink.VoucherNo) && objLink.VoucherNo != sPrevVNo))
                                {
                                    sPrevVNo = objLink.VoucherNo;
                                    iBody = 0;
                                    objTranData = General.LoadVoucherById(objLink.VoucherType, objLink.RefId, LoadTransactionBy.RefId);
                                }
                                if (objTranData != null && objTranData.BodyData != null)
                                {
                                    // The base row is the one whose TransactionId equals the
                                    // link's RefId; otherwise iBody keeps its last value.
                                    for (int L = 0; L < objTranData.BodyData.Length; L++)
                                    {
                                        if (objTranData.BodyData[L].TransactionId == objLink.RefId)
                                        {
                                            iBody = L;
                                            break;
                                        }
                                    }
                                }

                                if (bImpl)
                                {
                                    // iBody is passed first and incremented afterwards.
                                    UpdatebaseBody(objTranData, arrDataField, objLink.UsedValue, m_objTransaction.BodyData.Length, iBody++, ref lstHeaderGrp);
                                }
                                else
                                {
                                    objArr = new CVArrSource();
                                    // The field list is built from the first link's voucher type
                                    // and reused for later types.
                                    if (arrDataField == null)
                                    {
                                        arrDataField = objArr.GetDocFields(objLink.VoucherType);
                                        for (j = 0; j < arrDataField?.Length; j++)
                                        {
                                            if (arrDataField[j].ID == (int)DOC.BATCH && !FConvert.IsItInwardVoucher(objLink.VoucherType))
                                            {
                                                bIsItIeconsign = true;
                                                break;
                                            }
                                        }
                                        if (arrDataField != null && arrDataField.Length > 0)
                                        {
                                            // Appends Net, plus expiry and manufacturing date when
                                            // batches apply. Example: 10 fields grow to 13, with
                                            // expiry at 10, manufacturing at 11 and Net at 12.
                                            Array.Resize(ref arrDataField, arrDataField.Length + 1 + (bIsItIeconsign ? 2 : 0));
                                            arrDataField[arrDataField.Length - 1] = new IdNamePair((int)DOC.NET, "Net", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.Numeric, MasterType = 0, Filter = String.Empty });

                                            if (bIsItIeconsign)
                                            {
                                                arrDataField[arrDataField.Length - 2] = new IdNamePair((int)DOC.MANUFACTURINGDATE, "Manufacturing date", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.String, MasterType = 0, Filter = String.Empty });
                                                arrDataField[arrDataField.Length - 3] = new IdNamePair((int)DOC.EXPIRYDATE, "Expiry date", new TranMasterInfo { IsBodyField = true, DataType = (int)Common.DataStructs.MasterDataType.String, MasterType = 0, Filter = String.Empty });
                                            }
                                        }
                                    }

                                    objHeaderGroupLastRef = new HeaderGroup();
                                    objHeaderGroupLastRef.MasterId = objLink.VoucherType;
                                    objHeaderGroupLastRef.GroupName = String.Format("Base {0}", EnumUtils.DescriptionOf((VTTYPE)(objLink.VoucherType)));
                                    lstTemplateFields = new List<TemplateFields>();
                                    GlobalPref.IsDontConvertField = true;
                                    for (j = 0; j < arrDataField.Length; j++)
                                    {
                                        arrValues = new List<object>();

                                        objField = new TemplateFields();
                                        objField.FieldId = arrDataField[j].ID;
                                        objField.Name = arrDataField[j].Name;
                                        objInfo = (TranMasterInfo)arrDataField[j].Tag;
                                        objField.DataType = (MasterDataType)(objInfo.DataType);

                                        // Date and time field names carry the base voucher
                                        // description, keeping them apart from the current
                                        // voucher's own fields.
                                        if (objField.DataType == MasterDataType.Date || objField.DataType == MasterDataType.Time)
                                        {
                                            objField.Name = arrDataField[j].Name + " " + EnumUtils.DescriptionOf((VTTYPE)(objLink.VoucherType));
                                        }

                                        objField.MasterType = objInfo.MasterType;
                                        if (!objInfo.IsBodyField)
                                        {
                                            // Header fields take the base voucher's header value;
                                            // body fields take row iBody of the base voucher.
                                            arrValues.Add(GlobalPref.GetHeaderValue(objField.FieldId, objField.DataType, objField.MasterType, objTranData));

                                            objField.Values = arrValues.ToArray();
                                            lstTemplateFields.Add(objField);
                                        }
                                        else
                                        {
                                            arrValues.Add(GlobalPref.GetBodyValue(objField.FieldId, objField.DataType, objField.MasterType, objTranData, iBody));
                                            objField.Values = arrValues.ToArray();
                                            lstTemplateFields.Add(objField);
                                        }
                                    }
                                    objHeaderGroupLastRef.Fields = lstTemplateFields.ToArray();

                                    lstHeaderGrp.Add(objHeaderGroupLastRef);
                                }
                            }
                        }
                    }
                }
                return lstHeaderGrp;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Appends one more value to each field of arrGroup[0] that appears in arrDocFields,
        /// matched by id. Quantity gets the link's used value, body fields the value of row
        /// iRowIndex, and header fields the header value. Each additional link grows every matched
        /// field by one value.
        /// </summary>
        private void UpdatebaseBody(Transaction objTran, IdNamePair[] arrDocFields, decimal dUsedValue, int iBodyLength, int iRowIndex, ref List<HeaderGroup> arrGroup)
        {
            int i, j;
            List<object> arrValue = null;
            for (i = 0; i < arrGroup[0].Fields.Length; i++)
            {
                for (j = 0; j < arrDocFields.Length; j++)
                {
                    if (arrGroup[0].Fields[i].FieldId == arrDocFields[j].ID)
                    {
                        arrValue = new List<object>();
                        arrValue.AddRange((object[])arrGroup[0].Fields[i].Values);

                        if (arrGroup[0].Fields[i].FieldId == (int)DOC.QTY)
                        {
                            // Quantity of a repeated link is the amount the link used, not the
                            // base row's quantity.
                            arrValue.Add(dUsedValue);
                        }
                        else if (((TranMasterInfo)arrDocFields[j].Tag).IsBodyField)
                            arrValue.Add(GlobalPref.GetBodyValue(arrGroup[0].Fields[i].FieldId, arrGroup[0].Fields[i].DataType, arrGroup[0].Fields[i].MasterType, objTran, iRowIndex));
                        else
                            arrValue.Add(GlobalPref.GetHeaderValue(arrGroup[0].Fields[i].FieldId, arrGroup[0].Fields[i].DataType, arrGroup[0].Fields[i].MasterType, objTran));

                        arrGroup[0].Fields[i].Values = arrValue.ToArray();
                        break;
                    }
                }
            }
        }

        #region Send Mail

        /// <summary>
        /// Resolves the voucher for the core overload: the transaction already set wins, otherwise
        /// it is loaded by type and number. With neither, the other overload sends nothing and
        /// returns Success.
        /// </summary>
        public string SendMail(int iVoucherType, string sVoucehrNo, int iLayoutId, string sTo, String[] arrCC = null, String[] arrBCC = null, 
                               String strSubject = null, String strBodyMessage = null)
        {
            Transaction objTran = ((m_objTransaction != null) ? m_objTransaction : (!String.IsNullOrEmpty(sVoucehrNo) ? General.LoadVoucher(iVoucherType, sVoucehrNo, -1, true) : null));
            return SendMail(objTran, iLayoutId, sTo, arrCC, arrBCC, strSubject, strBodyMessage);
        }

        /// <summary>
        /// Mails a voucher printed with the given layout as a PDF and returns Success or the
        /// sender's error text. Nothing happens, and Success is returned, when the layout id is not
        /// positive or the voucher is null. The call changes this window's state: transaction,
        /// selected layout, voucher type and the attachment flag.
        /// </summary>
        public string SendMail(Transaction objTransaction, int iLayoutId, string sTo, String[] arrCC = null, String[] arrBCC = null,
                               String strSubject = null, String strBodyMessage = null)
        {
            String strRet ="Success";
            String strPDFFileName;
            String sFrom = null;
            String sFrompwd = null;
            List<FMailAttachments> lstAtt = new List<FMailAttachments>();

            if (iLayoutId > 0 && objTransaction != null)
            {
                if (objTransaction.Footer != null)
                {
                    // Footer field ids are masked with 0xFFFFFF in place on the caller's
                    // transaction.
                    for (int iCount = 0; iCount < objTransaction.Footer.Length; iCount++)
                    {
                        ((ScreenData)objTransaction.Footer[iCount]).FieldId = ((ScreenData)objTransaction.Footer[iCount]).FieldId & 0xFFFFFF;
                    }
                }

                m_objTransaction = objTransaction;
                // Selecting the layout on the grid's combo is how GetPrintObject learns which
                // layout to load.
                m_grdPrintVoucher.m_optLayout.SelectedID = iLayoutId;
                m_iVoucherType = objTransaction.Header.VoucherType;
                // Forces GetPrintObject to gather attached documents.
                m_bPrintAttachedDocument = true;
                wndInvoiceDesigner objInvDesigner = GetPrintObject();
                strPDFFileName = string.Format("{0}{1}{2}.xps", Path.GetTempPath(), String.Empty,
                                                FConvert.RandomNumber(100000, 999999));
                // Example: 483920.xps in the temp folder becomes 483920PDF.pdf.
                strPDFFileName = strPDFFileName.Substring(0, strPDFFileName.LastIndexOf('.')) + "PDF.pdf";

                // The PDF is written to strPDFFileName.
                objInvDesigner.PrintByAttachingDocuments(strPDFFileName);
                FMailMesseges oMail = new FMailMesseges();
                // Several addresses are separated by semicolons.
                if (sTo.Contains(";"))
                    oMail.TO = sTo.Split(new char[] { ';' });
                else
                    oMail.TO = new String[] { sTo };
                oMail.CC = arrCC;
                oMail.BCC = arrBCC;
                if (CurrentData.get().UserId > 1 && CurrentData.get().DefaultEmails == null)
                {
                    CurrentData.get().DefaultEmails = (IdNamePair[])(GlobalPref.CallServeRequest(TransMethods.DefaultEmails, CurrentData.get().UserId).ReturnData);
                }

                // The first default sender and its tag as password are used, else the From and
                // Pass email preferences.
                if (CurrentData.get().DefaultEmails != null && CurrentData.get().DefaultEmails.Length > 0)
                {
                    sFrom = CurrentData.get().DefaultEmails[0].Name;
                    sFrompwd = Convert.ToString(CurrentData.get().DefaultEmails[0].Tag);
                }
                else
                {
                    sFrom = CurrentData.get().GetPreferenceText(PreferenceCategories.Emails, (int)EmailsPreference.From);
                    sFrompwd = CurrentData.get().GetPreferenceText(PreferenceCategories.Emails, (int)EmailsPreference.Pass);
                }
                oMail.FromEmail = sFrom;
                // The chained assignment sets both to true.
                oMail.IsBodyHtml = oMail.IsNonAsync = true;
                // The attachment is given by file name only, with no bytes.
                lstAtt.Add(new FMailAttachments { Attachment = null, AttachmentName = strPDFFileName });
                oMail.MailAttachments = lstAtt.ToArray();

                if (!String.IsNullOrEmpty(strBodyMessage))
                {
                    oMail.Messege = strBodyMessage;
                }
                else
                {
                    oMail.Messege = "Please find attached the Focus9 document.";
                }

                oMail.Subject = String.IsNullOrEmpty(strSubject) ? string.Format("Focus 9 Document") : strSubject;

                SentMessege send = new SentMessege();
                Utilities utility = new Utilities();
                // The shared SMTP settings object from the application properties is modified with
                // this sender's credentials.
                SMTPSettings objSettings = Application.Current.Properties["MailSettings"] as SMTPSettings;
                objSettings.FromUserName = sFrom;
                objSettings.FromPassword = sFrompwd;
                oMail.CompanyInfo = CurrentData.get().CompanyName;
                send = utility.SendEmail(oMail, objSettings);
                // A failed send is logged to SendMail.txt and its message returned; a null result
                // counts as success.
                if (send != null && !send.Sent)
                {
                    FConvert.LogFile("SendMail.txt", string.Format("Error : {0}", send.ErrorMessege));
                    strRet = send.ErrorMessege;
                }
            }
            return strRet;
        }
        #endregion

        /// <summary>
        /// Mails a voucher rendered as PNG pages for authorisation, using only the email
        /// preferences as sender.
        /// </summary>
        public string SendAuthMail(Transaction objTransaction, int iLayoutId, String[] sTo, String strSubject = "", String strMsg = "")
        {
            int i = 0;
            int iPageCount = 0;
            String strRetResult = null;
            String sFrom = null;
            String sFrompwd = null;
            String strImageFileName = null;
            String sImageExtn = null;
            byte[] iBuffer = null;
            SMTPSettings objSettings = null;
            FMailMesseges oMail = null;
            List<FMailAttachments> lstAtt = null;
            sFrom = CurrentData.get().GetPreferenceText(PreferenceCategories.Emails, (int)EmailsPreference.From);
            sFrompwd = CurrentData.get().GetPreferenceText(PreferenceCategories.Emails, (int)EmailsPreference.Pass);
            // Runs only when the layout id is positive, the voucher exists, sender and password
            // are set and SMTP settings are stored.
            if (iLayoutId > 0 && objTransaction != null &&
                String.IsNullOrEmpty(sFrom) == false && String.IsNullOrEmpty(sFrompwd) == false &&
                Application.Current.Properties["MailSettings"] != null)
            {
                if (objTransaction.Footer != null && objTransaction.Footer.Length > 0)
                {
                    for (int iCount = 0; iCount < objTransaction.Footer.Length; iCount++)
                    {
                        ((ScreenData)objTransaction.Footer[iCount]).FieldId = ((ScreenData)objTransaction.Footer[iCount]).FieldId & 0xFFFFFF;
                    }
                }

                // State is set the same way as in SendMail, so the window's transaction, type and
                // layout change.
                m_objTransaction = objTransaction;
                m_iVoucherType = objTransaction.Header.VoucherType;
                m_grdPrintVoucher.m_optLayout.SelectedID = iLayoutId;

                wndInvoiceDesigner objInvDesigner = GetPrintObject();
                sImageExtn = "png";
                strImageFileName = string.Format("{0}{1}{2}", Path.GetTempPath(), String.Empty,
                                                FConvert.RandomNumber(100000, 999999));

                // SaveLayoutAsImage returns the page count, and pages are read from files named
                // base, underscore, page number. Example: base 123456 with two pages gives
                // 123456_1.png and 123456_2.png.
                iPageCount = objInvDesigner.SaveLayoutAsImage(strImageFileName, sImageExtn);
                lstAtt = new List<FMailAttachments>();

                for (i = 0; i < iPageCount; i++)
                {
                    String strFileIndexName = String.Format("{0}_{1}.{2}", strImageFileName, i + 1, sImageExtn);
                    iBuffer = File.ReadAllBytes(strFileIndexName);
                    lstAtt.Add(new FMailAttachments { Attachment = iBuffer, AttachmentName = Path.GetFileName(strFileIndexName) });
                }

                oMail = new FMailMesseges();
                oMail.TO = sTo;
                oMail.FromEmail = sFrom;
                // Unlike SendMail, this send is not marked non-async.
                oMail.IsNonAsync = false;
                oMail.IsBodyHtml = true;
                oMail.MailAttachments = lstAtt.ToArray();
                oMail.Messege = strMsg == ""? "Authorization required for the vouher":strMsg;
                oMail.Subject = strSubject == "" ? "Focus8 : Voucher authorization" : strSubject;

                Utilities utility = new Utilities();
                objSettings = Application.Current.Properties["MailSettings"] as SMTPSettings;
                objSettings.FromUserName = sFrom;
                objSettings.FromPassword = sFrompwd;
                // SendAsBody is set on the shared settings object and stays set for later users of
                // it.
                objSettings.SendAsBody = true;
                oMail.CompanyInfo = CurrentData.get().CompanyName;
                utility.SendEmail(oMail, objSettings);
            }
            return strRetResult;
        }

        /// <summary>
        /// One value per Sales row whose modifier prints, so the list can be shorter than the body.
        /// Modification names come from rows without a modifier, modifier names from rows with one.
        /// The language field gives the product code in the alternate language, and the filter
        /// field the product filter master value. A voucher without rows gives a single 0.
        /// </summary>
        private object[] GetVoucherSpecificValues(int iFieldId)
        {
            List<object> arrValues = new List<object>();

            if (m_objTransaction != null && m_objTransaction.BodyData != null && m_objTransaction.BodyData.Length > 0)
            {
                for (int iCount = 0; iCount < m_objTransaction.BodyData.Length; iCount++)
                {
                    if (m_objTransaction.BodyData[iCount].Sales != null && IsPrintModiferProduct(m_objTransaction.BodyData[iCount].Sales.POSData, m_objTransaction.BodyData[iCount].Sales.Rate))
                    {
                        switch (iFieldId)
                        {
                            case (int)TransactionPrintCommon.VoucherSpecificFields.ModificationName:
                                if (m_objTransaction.BodyData[iCount].Sales.POSData == null || (m_objTransaction.BodyData[iCount].Sales.POSData != null && m_objTransaction.BodyData[iCount].Sales.POSData.ModifierId == 0))
                                    arrValues.Add(GlobalPref.GetMasterValue((int)MasterType.Product, m_objTransaction.BodyData[iCount].Sales.Product, true));
                                else
                                    arrValues.Add(string.Empty);
                                break;

                            case (int)TransactionPrintCommon.VoucherSpecificFields.ModifierName:
                                if (m_objTransaction.BodyData[iCount].Sales.POSData != null && m_objTransaction.BodyData[iCount].Sales.POSData.ModifierId > 0)
                                    arrValues.Add(GlobalPref.GetMasterValue((int)MasterType.Product, m_objTransaction.BodyData[iCount].Sales.Product, true));
                                else
                                    arrValues.Add(string.Empty);
                                break;

                            case (int)TransactionPrintCommon.VoucherSpecificFields.ModificationLanguageName:
                                if (m_objTransaction.BodyData[iCount].Sales.POSData == null || (m_objTransaction.BodyData[iCount].Sales.POSData != null && m_objTransaction.BodyData[iCount].Sales.POSData.ModifierId == 0))
                                    arrValues.Add(GlobalPref.GetMasterCode((int)MasterType.Product, m_objTransaction.BodyData[iCount].Sales.Product, CurrentData.get().AlternateLanguageId));
                                else
                                    arrValues.Add(string.Empty);
                                break;

                            case (int)TransactionPrintCommon.VoucherSpecificFields.ProductFilter:
                                if (m_objTransaction.BodyData[iCount].Sales != null && m_objTransaction.BodyData[iCount].Sales.Product > 0)
                                {
                                    arrValues.Add(GlobalPref.GetMasterValue((int)MasterType.PctFilter, m_objTransaction.BodyData[iCount].Sales.Product, true));
                                }
                                else
                                    arrValues.Add(string.Empty);
                                break;
                        }
                    }
                }
            }
            else
            {
                arrValues.Add("0");
            }

            return arrValues.ToArray();
        }

        /// <summary>
        /// One string per body row that is Normal or produced text, built from its billwise
        /// entries. List-type fields join their texts with a space and a line break. Amount fields
        /// format the accumulated decTemp.
        /// </summary>
        private object[] GetReferenceValues(int iFieldId)
        {
            bool bIsOutStandingAmt = false;
            bool bIsGroupSeperater = false;
            String strValue = null;
            decimal decTemp = 0;
            int iIndex = 0;
            int iLast = 0;
            // At least two decimals are printed.
            int iCurrDecimals = CurrentData.get().Currency.NoofDecimals < 2 ? 2 : CurrentData.get().Currency.NoofDecimals;
            List<String> lststr = new List<string>();
            List<String> lstAmtValues = null;
            lstAmtValues = new List<String>();
            if (m_objTransaction != null && m_objTransaction.BodyData != null && m_objTransaction.BodyData.Length > 0)
            {
                // With the OutstandingWithZero report preference enabled, zero amounts are printed
                // too.
                bIsOutStandingAmt = CurrentData.get().GetPreferenceValue(PreferenceCategories.Reports, (int)ReportsPreference.OutstandingWithZero) == (int)GeneralPreferences.Enable;
                bIsGroupSeperater = CurrentData.get().GetPreferenceValue(PreferenceCategories.Display, (int)DisplayPreference.ShowGroupSeparator) == (int)GeneralPreferences.Enable;

                for (int iCount = 0; iCount < m_objTransaction.BodyData.Length; iCount++)
                {
                    lstAmtValues.Clear();
                    decTemp = 0;
                    if (m_objTransaction.BodyData[iCount].BillwiseData != null)
                    {
                        for (int iCount1 = 0; iCount1 < m_objTransaction.BodyData[iCount].BillwiseData.Length; iCount1++)
                        {
                            switch (iFieldId)
                            {
                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceAmount:
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo != null)
                                        decTemp = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo.OrginalTransactionAmount;
                                    else
                                        decTemp = 0;

                                    // Example: with the preference disabled an amount of 0 adds
                                    // nothing; with it enabled, 0 is printed.
                                    if ((!bIsOutStandingAmt && decTemp != 0) || bIsOutStandingAmt)
                                    {
                                        lstAmtValues.Add(RD.DataStructs.RDCommon.InsertComma(decTemp, iCurrDecimals, bIsGroupSeperater).ToString());
                                    }
                                    break;
                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceReceived:
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo != null)
                                        decTemp = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo.AdjustedTransactionAmount;
                                    else
                                        decTemp = 0;

                                    if ((!bIsOutStandingAmt && decTemp != 0) || bIsOutStandingAmt)
                                    {
                                        lstAmtValues.Add(RD.DataStructs.RDCommon.InsertComma(decTemp, iCurrDecimals, bIsGroupSeperater).ToString());
                                    }
                                    break;
                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceOutstanding:
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo != null)
                                        decTemp = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo.BalanceTransactionAmount;
                                    else
                                        decTemp = 0;

                                    if ((!bIsOutStandingAmt && decTemp != 0) || bIsOutStandingAmt)
                                    {
                                        lstAmtValues.Add(RD.DataStructs.RDCommon.InsertComma(decTemp, iCurrDecimals, bIsGroupSeperater).ToString());
                                    }
                                    else
                                    {
                                        // An empty entry keeps outstanding lines aligned with
                                        // their references.
                                        lstAmtValues.Add("");
                                    }
                                    break;

                                case (int)TransactionPrintCommon.ReferenceFields.NewReferenceAmount:
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].iRefType == (int)Common.DataStructs.BillType.NewReference)
                                    {
                                        // Only the last new-reference amount of the row remains in
                                        // decTemp.
                                        decTemp = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].OriginalAmountTC;
                                    }
                                    break;

                                case (int)TransactionPrintCommon.ReferenceFields.ReferenceBasedOnTotalInvcAmt:
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].iRefType == (int)Common.DataStructs.BillType.NewReference)
                                    {
                                        decTemp = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].OriginalAmountTC;
                                        if ((!bIsOutStandingAmt && decTemp != 0) || bIsOutStandingAmt)
                                            lstAmtValues.Add(string.Format("New reference : {0}", RD.DataStructs.RDCommon.InsertComma(decTemp, iCurrDecimals, bIsGroupSeperater).ToString()));
                                    }
                                    else if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo != null)
                                    {
                                        decTemp = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo.AdjustedTransactionAmount;

                                        if (((!bIsOutStandingAmt && decTemp != 0) || bIsOutStandingAmt) && m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference != null)
                                        {
                                            // Example: reference INV/12 : Advance with 50 adjusted
                                            // gives INV/12 : 50.
                                            iIndex = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference.IndexOf(" : ");
                                            string str = null;
                                            if (iIndex > 0)
                                            {
                                                str = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference.Substring(0, iIndex);
                                                lstAmtValues.Add(string.Format("{0} : {1}", str, RD.DataStructs.RDCommon.InsertComma(decTemp, iCurrDecimals, bIsGroupSeperater).ToString()));
                                            }
                                        }
                                    }
                                    break;
                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceDiscount:
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo != null)
                                        decTemp = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo.DiscountTransactionAmount;
                                    else
                                        decTemp = 0;

                                    if ((!bIsOutStandingAmt && decTemp != 0) || bIsOutStandingAmt)
                                    {
                                        lstAmtValues.Add(RD.DataStructs.RDCommon.InsertComma(decTemp, iCurrDecimals, bIsGroupSeperater).ToString());
                                    }
                                    break;

                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceDueDate:
                                    // The due date is printed as a Date in the configured
                                    // calendar.
                                    lstAmtValues.Add((new Date(m_objTransaction.BodyData[iCount].BillwiseData[iCount1].dDueDate, GlobalPref.CalType)).ToString());
                                    break;

                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceName:
                                    // Ref type 0 reads New Reference, 1 reads On Account, and
                                    // others their reference text.
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].iRefType == 0)
                                        lstAmtValues.Add("New Reference");
                                    else if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].iRefType == 1)
                                        lstAmtValues.Add("On Account");
                                    else
                                        lstAmtValues.Add(m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference);
                                    break;
                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceNo:
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference != null)
                                    {
                                        // The invoice number is the text before the separator;
                                        // INV/12 : Advance gives INV/12.
                                        iIndex = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference.IndexOf(" : ");
                                        if (iIndex > 0)
                                        {
                                            lstAmtValues.Add(m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference.Substring(0, iIndex));
                                        }
                                    }
                                    break;

                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceReference:
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference != null)
                                    {
                                        //Here (IMPORTANT) if sNarration is Null and we add the value to sReference then the referance value will be shown in the narrations column too.
                                        //sReference column valueholds the Billname and the sNarration column holds the combination of sReference and Narration
                                        //so the sReference value shouldn't be add to the sNarration
                                        if (!string.IsNullOrEmpty(m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sBillNo))
                                        {
                                            // Removing the bill number changes sReference on the
                                            // transaction itself, so later reads see the shortened
                                            // text.
                                            m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference.Replace(m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sBillNo, string.Empty);
                                        }
                                        // Takes the text after the separator. Example: INV/12 :
                                        // Advance gives Advance. Without the separator IndexOf
                                        // returns -1, so the text from the third character on is
                                        // printed.
                                        iIndex = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference.IndexOf(" : ") + 3;
                                        iLast = m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference.Length;

                                        if (iIndex > 0 && iLast > iIndex)
                                        {
                                            lstAmtValues.Add(m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference.Substring(iIndex, (iLast - iIndex)));
                                        }
                                    }
                                    break;
                                case (int)TransactionPrintCommon.ReferenceFields.ChequeNo:
                                    // The cheque number is read from the Account master for the
                                    // entry's code, with conversion on.
                                    GlobalPref.IsDontConvertField = false;
                                    lstAmtValues.Add(GlobalPref.GetMasterValue((int)MasterType.Account, m_objTransaction.BodyData[iCount].BillwiseData[iCount1].iCode, false));
                                    GlobalPref.IsDontConvertField = true;
                                    break;
                                case (int)TransactionPrintCommon.ReferenceFields.TransactionNarration:
                                    if (!string.IsNullOrEmpty(m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sNarration))
                                    {
                                        lstAmtValues.Add((m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sNarration));
                                    }
                                    break;

                                case (int)TransactionPrintCommon.ReferenceFields.PDCNo:
                                    // Without a bill number, a blank is added only when a
                                    // reference exists.
                                    if (!string.IsNullOrEmpty(m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sBillNo))
                                    {
                                        lstAmtValues.Add(m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sBillNo);
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(m_objTransaction.BodyData[iCount].BillwiseData[iCount1].sReference))
                                        {
                                            lstAmtValues.Add("");
                                        }
                                    }
                                    break;
                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceAmountInForeignCurrency:
                                    // Foreign-currency amounts add up over all entries of the row.
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo != null)
                                        decTemp += m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo.OrginalTransactionAmount;
                                    else
                                        decTemp += m_objTransaction.BodyData[iCount].BillwiseData[iCount1].mBAIDInvoiceCurrency;
                                    break;
                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceReceivedInForeignCurrency:
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo != null)
                                        decTemp += m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo.AdjustedTransactionAmount;
                                    else
                                        decTemp += m_objTransaction.BodyData[iCount].BillwiseData[iCount1].mAAIDInvoiceCurrency;
                                    break;
                                case (int)TransactionPrintCommon.ReferenceFields.InvoiceDiscountInForeignCurrency:
                                    if (m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo != null)
                                        decTemp += m_objTransaction.BodyData[iCount].BillwiseData[iCount1].BillBaseInfo.DiscountTransactionAmount;
                                    break;
                            }
                        }
                    }
                    if (lstAmtValues.Count > 0 || m_objTransaction.BodyData[iCount].RowType == _RowType.Normal)
                    {
                        // Ids up to InvoiceReference in enum order, plus narration, PDC number and
                        // the combined reference field, are list fields.
                        if (iFieldId <= (int)TransactionPrintCommon.ReferenceFields.InvoiceReference || iFieldId == (int)TransactionPrintCommon.ReferenceFields.TransactionNarration ||
                            iFieldId == (int)TransactionPrintCommon.ReferenceFields.PDCNo || iFieldId == (int)TransactionPrintCommon.ReferenceFields.ReferenceBasedOnTotalInvcAmt)
                            strValue = string.Join(" " + "\r\n", lstAmtValues.ToArray());
                        else
                            if ((!bIsOutStandingAmt && decTemp != 0) || bIsOutStandingAmt)
                                strValue = RD.DataStructs.RDCommon.InsertComma(decTemp, iCurrDecimals, bIsGroupSeperater).ToString();
                        lststr.Add(strValue);
                    }
                }
            }
            else
            {
                lststr.Add("0");
            }

            return lststr.ToArray();
        }

        /// <summary>
        /// False only for a modifier row under the DonotPrintPriceForModification option with a
        /// rate of 0 or less. Every other case, including no loaded layout, prints.
        /// </summary>
        private bool IsPrintModiferProduct(TransPOS oPosData, decimal dRate)
        {
            bool bRet = true;
            if (m_objLayoutInfo != null)
            {
                if (oPosData != null && oPosData.ModifierId > 0)
                {
                    switch (m_objLayoutInfo.ModifierOption)
                    {
                        case ModifierPrintOption.DonotPrintModification:
                            bRet = true;
                            break;
                        case ModifierPrintOption.DonotPrintPriceForModification:
                            bRet = dRate > 0 ? true : false;
                            break;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Builds the Company group from the company's extra fields, led by a Company Logo field
        /// with id 101. Without extra fields an empty list comes back, so there is no logo either.
        /// </summary>
        public List<HeaderGroup> GetCompanyFields(string sHeader, int iGroupId)
        {
            int i = 0;
            HeaderGroup objHeaderGroup = null;
            TemplateFields objField = null;
            List<TemplateFields> lstTemplateFields = null;
            List<HeaderGroup> lstHeaderGrp = null;
            global::Focus.Masters.DataStructs.CompanyExtraField[] arrExtraField = null;

            lstHeaderGrp = new List<HeaderGroup>();

            arrExtraField = (global::Focus.Masters.DataStructs.CompanyExtraField[])GlobalPref.CallServeRequestMasters(MastersMethods.CompanyExtraFields);
            if (arrExtraField != null && arrExtraField.Length > 0)
            {
                objHeaderGroup = new HeaderGroup();
                objHeaderGroup.MasterId = iGroupId;
                objHeaderGroup.GroupName = sHeader;
                lstTemplateFields = new List<TemplateFields>();
                Company.DataStructs.CompanyStruct objComp = (Company.DataStructs.CompanyStruct)Application.Current.Properties[General.ApplicationData.Company.ToString()];

                // Company Logo 
                objField = new TemplateFields();
                objField.FieldId = 101;
                objField.Name = "Company Logo";
                // The logo is an image when longer than 10 bytes, otherwise an empty string.
                if (objComp.CompanyLogo != null && objComp.CompanyLogo.Length > 10)
                {
                    objField.DataType = MasterDataType.Image;
                    objField.Values = new object[] { objComp.CompanyLogo };
                }
                else
                {
                    objField.DataType = MasterDataType.String;
                    objField.Values = new object[] { string.Empty };
                }
                lstTemplateFields.Add(objField);

                for (i = 0; i < arrExtraField.Length; i++)
                {
                    objField = new TemplateFields();
                    objField.FieldId = arrExtraField[i].FieldId;
                    objField.Name = arrExtraField[i].FieldName;
                    objField.DataType = (MasterDataType)arrExtraField[i].DataType;
                    // Selection lists take the linked master and a Company prefix; other types use
                    // MasterType -1.
                    objField.MasterType = objField.DataType == MasterDataType.SelectionList ? arrExtraField[i].LinkMasterId : -1;

                    if (objField.DataType == MasterDataType.SelectionList)
                    {
                        objField.Name = "Company " + arrExtraField[i].FieldName;
                    }

                    objField.Values = new object[] { arrExtraField[i].Value };
                    lstTemplateFields.Add(objField);
                }

                objHeaderGroup.Fields = lstTemplateFields.ToArray();

                lstHeaderGrp.Add(objHeaderGroup);
            }
            return lstHeaderGrp;
        }

        /// <summary>
        /// Flattens the fields of both group lists, header groups first.
        /// </summary>
        List<TemplateFields> GetTotalFields(List<HeaderGroup> lstHeaderGrp, List<HeaderGroup> lstBodyGrp)
        {
            int i;
            List<TemplateFields> lstValue = new List<TemplateFields>();
            if (lstHeaderGrp != null && lstHeaderGrp.Count > 0)
            {
                i = 0;
                for (; i < lstHeaderGrp.Count; i++)
                {
                    lstValue.AddRange(lstHeaderGrp[i].Fields);
                }
            }
            if (lstBodyGrp != null && lstBodyGrp.Count > 0)
            {
                i = 0;
                for (; i < lstBodyGrp.Count; i++)
                {
                    lstValue.AddRange(lstBodyGrp[i].Fields);
                }
            }
            return lstValue;
        }

        /// <summary>
        /// Lists attachment-capable fields. These are catalogue fields of FileUpload or Image type,
        /// plus fields the server returns for the masters used by selection-list fields, the
        /// Account master and, in sales vouchers, the Product master. The AddRange below relies on
        /// m_arrDefualtFields having been built by GetVoucherFields.
        /// </summary>
        private List<IdNamePair> GetAttachmentFields(List<HeaderGroup> lstHeaderGrp, List<HeaderGroup> lstBodyGrp)
        {
            List<IdNamePair> lstValue = null;
            List<int> arrMasInfo = new List<int>();
            List<TemplateFields> lstAttFields = new List<TemplateFields>();

            List<TemplateFields> lstTotal = GetTotalFields(lstHeaderGrp, lstBodyGrp);

            if (m_arrDefualtFields != null)
            {
                lstValue = (from p in m_arrDefualtFields where (p.Tag as TranMasterInfo).DataType == (int)MasterDataType.FileUpload || (p.Tag as TranMasterInfo).DataType == (int)MasterDataType.Image select p).ToList();
            }
            // Master types of all selection-list fields in both groups, duplicates included.
            arrMasInfo = (from p in lstTotal where p.DataType == MasterDataType.SelectionList select p.MasterType).ToList();

            // Account is always asked for, so the server call always runs.
            arrMasInfo.Add((int)MasterType.Account);
            if (FConvert.IsItSales(m_iVoucherType))
                arrMasInfo.Add((int)MasterType.Product);
            if (arrMasInfo.Count > 0)
            {
                Output ret = GlobalPref.CallServeRequest(TransMethods.GetAttachmentField, arrMasInfo.ToArray());
                lstValue.AddRange((IdNamePair[])ret.ReturnData);
            }
            return lstValue;
        }

        /// <summary>
        /// Gathers document data to print with the voucher: header documents with a non-empty name,
        /// documents in body extras of Normal rows, and master attachments looked up on the server.
        /// Returns null without a transaction.
        /// </summary>
        private List<IdNamePair> GetAttachedDocument(List<IdNamePair> arrDocField, List<HeaderGroup> lstHeaderGrp, List<HeaderGroup> lstBodyGrp)
        {
            List<TemplateFields> lstTotal = new List<TemplateFields>();

            #region Start Preparing Report...

            List<IdNamePair> lstAttachedDocuments = null;
            List<IdNamePair> lstLookupValues = new List<IdNamePair>();
            List<object> arrValue = new List<object>();

            if (m_objTransaction != null)
            {
                lstAttachedDocuments = new List<IdNamePair>();
                if (m_objTransaction.HeaderDocs != null && m_objTransaction.HeaderDocs.Length > 0)
                {
                    for (int i = 0; i < m_objTransaction.HeaderDocs.Length; i++)
                    {
                        if (((IdNamePair)m_objTransaction.HeaderDocs[i].Tag).Name != string.Empty)
                            lstAttachedDocuments.Add(new IdNamePair(m_objTransaction.HeaderDocs[i].ID, ((IdNamePair)m_objTransaction.HeaderDocs[i].Tag).Name, ((IdNamePair)m_objTransaction.HeaderDocs[i].Tag).Tag));
                    }
                }

                if (m_objTransaction.BodyData != null && m_objTransaction.BodyData.Length > 0)
                {
                    for (int i = 0; i < m_objTransaction.BodyData.Length; i++)
                    {
                        if (m_objTransaction.BodyData[i].BodyExtra != null && m_objTransaction.BodyData[i].BodyExtra.Length > 0 && m_objTransaction.BodyData[i].RowType == _RowType.Normal)
                        {
                            for (int iCount = 0; iCount < m_objTransaction.BodyData[i].BodyExtra.Length; iCount++)
                            {
                                // Unlike the layout-driven overload, body documents are taken
                                // without a size check and whatever their id.
                                if (m_objTransaction.BodyData[i].BodyExtra[iCount].Tag != null && m_objTransaction.BodyData[i].BodyExtra[iCount].Tag.GetType() == typeof(DocumentData))
                                    lstAttachedDocuments.Add(new IdNamePair(m_objTransaction.BodyData[i].BodyExtra[iCount].ID, ((DocumentData)m_objTransaction.BodyData[i].BodyExtra[iCount].Tag).FileName, ((DocumentData)m_objTransaction.BodyData[i].BodyExtra[iCount].Tag).FileData));
                            }
                        }
                    }
                }

                lstTotal = GetTotalFields(lstHeaderGrp, lstBodyGrp);
                if (arrDocField != null && arrDocField.Count > 0)
                {
                    foreach (IdNamePair d in arrDocField)
                    {
                        // Fields whose tag is an int name a master type; the values of the first
                        // template field on that master are used.
                        if (d.Tag.GetType() == typeof(int))
                        {
                            //For master attachment Document..
                            if ((from p in lstTotal where p.MasterType == Convert.ToInt32(d.Tag) select (object[])p.Values).ToList().Count > 0)
                            {
                                arrValue = (from p in lstTotal where p.MasterType == Convert.ToInt32(d.Tag) select (object[])p.Values).First().ToList();
                                lstLookupValues.Add(new IdNamePair(d.ID, arrValue));
                            }
                        }
                    }
                }
                List<IdNamePair> lstLookup = new List<IdNamePair>();
                if (lstLookupValues.Count > 0)
                {
                    for (int m = 0; m < lstLookupValues.Count; m++)
                    {
                        // Each lookup's value list becomes one comma-joined string before the
                        // server call. Example: values 12 and 15 are sent as 12,15.
                        lstLookupValues[m].Tag = string.Join(",", ((List<object>)lstLookupValues[m].Tag).ToArray());
                    }
                    #region Sending to Server

                    // The server answers with the attached files for those master values.
                    IdNamePair[] arrDocResult = (IdNamePair[])GlobalPref.CallServeRequest(TransMethods.GetLookUpFile, lstLookupValues.ToArray()).ReturnData;

                    lstAttachedDocuments.AddRange(arrDocResult.ToArray<IdNamePair>());
                    #endregion
                }
            }
            #endregion
            return lstAttachedDocuments;
        }

        // Loads Customer Ageing Values
        IdNamePair[] GetCustomerAgeingValues(LayoutInformation objLayoutInfo, string[] arrSlabs)
        {
            int iField;
            List<IdNamePair> lstValues = new List<IdNamePair>();
            bool bMonthly = false;

            if (IsAgeingFieldsInLayout(objLayoutInfo, ref bMonthly))
            {
                // It should be the first transaction ideally..
                if (m_objTransaction != null && m_objTransaction.BodyData != null && m_objTransaction.Header != null && m_objTransaction.BodyData.Length > 0 && m_objTransaction.BodyData[0].Book > 0)
                {
                    AccountAgeingInput objInput = new AccountAgeingInput();
                    // The account is the first row's Book.
                    objInput.MasterIds = new int[] { m_objTransaction.BodyData[0].Book };
                    objInput.EndDate = m_objTransaction.Header.Date;

                    objInput.LanguageId = CurrentData.get().AlternateLanguageId;
                    objInput.IncludeMonthlySlab = bMonthly;
                    AccountAgeingDetails[] arrDetails = null;

                    // Retrieve the Ageing information
                    arrDetails = ((PrintTagDetails)GlobalPref.CallServeRequestRD(new object[] { RDMethods.AccountAgeing, objInput })).AgeingDetails;

                    if (arrDetails != null && arrDetails.Length > 0)
                    {
                        string lastSlab = null;
                        lstValues.Add(new IdNamePair((int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_MONTHLY, "Ageing month-wise", arrDetails[0].MonthlySlab));
                        lstValues.Add(new IdNamePair((int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_BALANCE, "Ageing balance", arrDetails[0].Balance));

                        if (arrSlabs != null && arrSlabs.Length > 0)
                        {
                            int iCounter = 0;
                            iField = (int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB1;
                            for (iCounter = 0; iCounter + 1 < arrSlabs.Length && iField <= (int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB7; iCounter += 2, iField++)
                            {
                                switch ((INVOICE_FIELD)iField)
                                {
                                    case INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB1:
                                        lstValues.Add(new IdNamePair(iField, arrSlabs[iCounter], arrDetails[0].Slab1));
                                        break;
                                    case INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB2:
                                        lstValues.Add(new IdNamePair(iField, arrSlabs[iCounter], arrDetails[0].Slab2));
                                        break;
                                    case INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB3:
                                        lstValues.Add(new IdNamePair(iField, arrSlabs[iCounter], arrDetails[0].Slab3));
                                        break;
                                    case INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB4:
                                        lstValues.Add(new IdNamePair(iField, arrSlabs[iCounter], arrDetails[0].Slab4));
                                        break;
                                    case INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB5:
                                        lstValues.Add(new IdNamePair(iField, arrSlabs[iCounter], arrDetails[0].Slab5));
                                        break;
                                    case INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB6:
                                        lstValues.Add(new IdNamePair(iField, arrSlabs[iCounter], arrDetails[0].Slab6));
                                        break;
                                    case INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB7:
                                        lstValues.Add(new IdNamePair(iField, arrSlabs[iCounter], arrDetails[0].Slab7));
                                        break;
                                }
                                lastSlab = arrSlabs[iCounter + 1];
                            }
                        }
                        else
                        {
                            // Add all henceforth..
                            lstValues.Add(new IdNamePair((int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB1, "Ageing slab1", arrDetails[0].Slab1));
                            // Without preference texts, all seven slabs get default labels and the
                            // last entry reads > Ageing slab7.
                            lstValues.Add(new IdNamePair((int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB2, "Ageing slab2", arrDetails[0].Slab2));
                            lstValues.Add(new IdNamePair((int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB3, "Ageing slab3", arrDetails[0].Slab3));
                            lstValues.Add(new IdNamePair((int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB4, "Ageing slab4", arrDetails[0].Slab4));
                            lstValues.Add(new IdNamePair((int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB5, "Ageing slab5", arrDetails[0].Slab5));
                            lstValues.Add(new IdNamePair((int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB6, "Ageing slab6", arrDetails[0].Slab6));
                            lstValues.Add(new IdNamePair((int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_SLAB7, "Ageing slab7", arrDetails[0].Slab7));
                            lastSlab = "Ageing slab7";
                        }

                        lstValues.Add(new IdNamePair((int)INVOICE_FIELD.CUSTOMER_AGEING_ANALYSIS_GREATERTHAN_SLAB, string.Format("> {0}", lastSlab), arrDetails[0].GreterThanLastSlab));
                    }
                }
            }
            return lstValues.ToArray();
        }

        /// <summary>
        /// Scans first-page body columns of body controls, and label texts, for names starting with
        /// miscellaneous., ignoring case. An exact miscellaneous.ageing month-wise also sets
        /// bMonthly, after which scanning stops.
        /// </summary>
        private bool IsAgeingFieldsInLayout(LayoutInformation objLayoutInformation, ref bool bMonthly)
        {
            bool bIsinLayout = false;
            if (objLayoutInformation != null && objLayoutInformation.Pages != null && objLayoutInformation.Pages.Length > 0 && objLayoutInformation.Pages[0].PageHeader != null)
            {
                for (int iCount = 0; iCount < objLayoutInformation.Pages[0].PageHeader.Length; iCount++)
                {
                    if (objLayoutInformation.Pages[0].PageHeader[iCount].Type == ControlType.BodyControl && objLayoutInformation.Pages[0].PageHeader[iCount].PageBody != null)
                    {
                        for (int iCount1 = 0; iCount1 < objLayoutInformation.Pages[0].PageHeader[iCount].PageBody.Length; iCount1++)
                        {
                            if (objLayoutInformation.Pages[0].PageHeader[iCount].PageBody[iCount1].Column.ToLower().StartsWith("miscellaneous."))
                            {
                                bIsinLayout = true;
                                if (objLayoutInformation.Pages[0].PageHeader[iCount].PageBody[iCount1].Column.ToLower() == "miscellaneous.ageing month-wise")
                                    bMonthly = true;
                            }
                        }
                    }
                    if (objLayoutInformation.Pages[0].PageHeader[iCount].Type == ControlType.Label && objLayoutInformation.Pages[0].PageHeader[iCount].Text.ToLower().StartsWith("miscellaneous."))
                    {
                        bIsinLayout = true;
                        if (objLayoutInformation.Pages[0].PageHeader[iCount].Text.ToLower() == "miscellaneous.ageing month-wise")
                            bMonthly = true;
                    }
                    if (bMonthly)    // ageing monthly is found and there is no need to scan further 
                        break;
                }
            }
            return bIsinLayout;
        }

        /// <summary>
        /// Returns the rows of the document set with this id, as stored on the server.
        /// </summary>
        private TranSettings.DataStructs.DocumentSetBody[] LoadDocumentset(int iDocumentSetid)
        {
            DocumentSetHeader objDocSet = (DocumentSetHeader)GlobalPref.CallServeRequest(TransMethods.LoadDocumentSet, iDocumentSetid).ReturnData;
            return objDocSet.DocumentBody;
        }

        /// <summary>
        /// With no filter or no voucher the row passes and m_arrNonDefaultRow becomes null.
        /// Otherwise the server evaluates the filter per row and UpdateNonDefaultRow decides.
        /// </summary>
        private bool IsValidCondition(AdvanceFilterQuery[] arrFilter)
        {
            if (arrFilter != null && arrFilter.Length > 0 && m_objTransaction != null)
            {
                // The reply is read as one flag per row.
                bool[] arrRet = (bool[])GlobalPref.CallServeRequest(TransMethods.GetAdvanceFilteredRows, arrFilter, m_objTransaction, true).ReturnData;
                return UpdateNonDefaultRow(arrRet);
            }
            else
                m_arrNonDefaultRow = null;

            return true;
        }

        /// <summary>
        /// Lists the indexes of rows the filter rejected and returns false when their number equals
        /// the count of Normal rows. Example: three Normal rows and one header row with results
        /// false, false, false, true list 0, 1 and 2; three equals three, so the document-set row
        /// is skipped.
        /// </summary>
        private bool UpdateNonDefaultRow(bool[] arrRet)
        {
            int normalCount = 0;
            if (m_arrNonDefaultRow == null)
            {
                m_arrNonDefaultRow = new List<int>();
            }
            m_arrNonDefaultRow.Clear();
            for (int i = 0; i < m_objTransaction.BodyData.Length; i++)
            {
                if (m_objTransaction.BodyData[i].RowType == _RowType.Normal)
                    normalCount++;
            }
            for (int i = 0; i < arrRet.Length; i++)
            {
                if (!arrRet[i])
                {
                    m_arrNonDefaultRow.Add(i);
                }
            }

            return !(m_arrNonDefaultRow.Count == normalCount);
        }

        /// <summary>
        /// Counts detail-level body controls into iBodyCount, which the caller starts at 0, and
        /// returns those with order, group or club settings keyed by UID. &amp;&amp; binds tighter
        /// than ||, so any one of the three settings qualifies.
        /// </summary>
        private List<IdValuePair> GetGroupByBody(LayoutInformation oLayoutInfo, ref int iBodyCount)
        {
            List<IdValuePair> arrGroupedBodies = new List<IdValuePair>();

            if (oLayoutInfo != null && oLayoutInfo.Pages != null && oLayoutInfo.Pages.Length > 0 && oLayoutInfo.Pages[0].PageHeader != null && oLayoutInfo.Pages[0].PageHeader.Length > 0)
                foreach (PageHeader oHdr in oLayoutInfo.Pages[0].PageHeader)
                {
                    if (oHdr.UID <= (int)LayoutPageHeader.Detail && oHdr.PageBodyClass != null)
                    {
                        ++iBodyCount;
                        if (oHdr.PageBodyClass.OrderBy != null && oHdr.PageBodyClass.OrderBy.Length > 0 || oHdr.PageBodyClass.GroupByOption != null &&
                            oHdr.PageBodyClass.GroupByOption.GroupBy != null && oHdr.PageBodyClass.GroupByOption.GroupBy.Length > 0
                            || oHdr.PageBodyClass.ClubByOption != null && oHdr.PageBodyClass.ClubByOption.ClubBy != null && oHdr.PageBodyClass.ClubByOption.ClubBy.Length > 0)
                        {
                            arrGroupedBodies.Add(new IdValuePair(oHdr.UID, oHdr));
                        }
                    }
                }

            return arrGroupedBodies;
        }

        /// <summary>
        /// True when a detail-level club-by body has any column with a non-empty condition.
        /// </summary>
        private bool IsConditionWithClubBy(LayoutInformation oLayoutInfo)
        {
            if (oLayoutInfo != null && oLayoutInfo.Pages != null && oLayoutInfo.Pages.Length > 0 && oLayoutInfo.Pages[0].PageHeader != null && oLayoutInfo.Pages[0].PageHeader.Length > 0)
                foreach (PageHeader oHdr in oLayoutInfo.Pages[0].PageHeader)
                {
                    if (oHdr.UID <= (int)LayoutPageHeader.Detail && oHdr.PageBodyClass != null && oHdr.PageBodyClass.ClubByOption != null && oHdr.PageBodyClass.ClubByOption.ClubBy != null && oHdr.PageBodyClass.ClubByOption.ClubBy.Length > 0)
                    {
                        for (int iCounter = 0; iCounter < oHdr.PageBody.Length; iCounter++)
                        {
                            if (oHdr.PageBody[iCounter].Condition != null && oHdr.PageBody[iCounter].Condition.Length > 0)
                                return true;
                        }
                    }
                }

            return false;
        }

        /// <summary>
        /// Reads order, group or club settings from the given body control, or else from the first
        /// detail control that has any, fetches the ordered rows from the report server and
        /// rearranges them. Results go out through the ref parameters: groups, grouping type, body
        /// class, columns, row sequence and reordered rows. When a control sets several options the
        /// later block overrides, so club beats group and group beats order.
        /// </summary>
        private void ArrangeGroupingData(LayoutInformation oLayoutInfo, ref IdNamePair[] arrGroupData, ref int iGroupingType, ref PageBodyClass objLayoutBody, ref List<IdValuePair> arrBodySequence, ref List<TransBody> arrTransData, ref PageBody[] arrBodyColumns, PageHeader oBodyControl = null)
        {
            bool bDontClubIfUnitPresent = false;
            bool bDontClubByRate = false;
            bool bIsItLevelType = false;
            OrderByData[] arrOrderByData = null;
            List<int> arrBody = null;
            List<int> arrOrderBody = null;

            // Reset so that a body without settings leaves no levels behind.
            m_arrNewLevelsOrderBy = null;
            if (m_objTransaction == null)
                return;

            if (oBodyControl != null)
            {
                objLayoutBody = oBodyControl.PageBodyClass;
                arrBodyColumns = oBodyControl.PageBody;
                // Ordering by a field whose name contains Bins 2. asks the server for level data;
                // this is kept only for transfer vouchers.
                if (oBodyControl.PageBodyClass.OrderBy != null && oBodyControl.PageBodyClass.OrderBy.Length > 0)
                {
                    iGroupingType = 0;
                    arrBody = new List<int>();
                    m_arrNewLevelsOrderBy = new List<IdValuePair>();
                    foreach (IdNamePair objOrderBody in oBodyControl.PageBodyClass.OrderBy)
                    {
                        arrBody.Add(objOrderBody.ID);
                        m_arrNewLevelsOrderBy.Add(new IdValuePair(objOrderBody.ID, objOrderBody.Tag));
                        if (!string.IsNullOrEmpty(objOrderBody.Name))
                        {
                            if (objOrderBody.Name.Contains("Bins 2."))
                            {
                                bIsItLevelType = true;
                            }
                        }
                    }
                }

                if (oBodyControl.PageBodyClass.GroupByOption != null && oBodyControl.PageBodyClass.GroupByOption.GroupBy != null && oBodyControl.PageBodyClass.GroupByOption.GroupBy.Length > 0)
                {
                    iGroupingType = 1;
                    arrBody = new List<int>();
                    m_arrNewLevelsOrderBy = new List<IdValuePair>();
                    foreach (IdNamePair objOrderBody in oBodyControl.PageBodyClass.GroupByOption.GroupBy)
                    {
                        arrBody.Add(objOrderBody.ID);
                        m_arrNewLevelsOrderBy.Add(new IdValuePair(objOrderBody.ID, objOrderBody.Tag));
                    }
                }

                if (oBodyControl.PageBodyClass.ClubByOption != null && oBodyControl.PageBodyClass.ClubByOption.ClubBy != null && oBodyControl.PageBodyClass.ClubByOption.ClubBy.Length > 0)
                {
                    iGroupingType = 2;
                    arrBody = new List<int>();
                    m_arrNewLevelsOrderBy = new List<IdValuePair>();
                    foreach (IdNamePair objOrderBody in oBodyControl.PageBodyClass.ClubByOption.ClubBy)
                    {
                        arrBody.Add(objOrderBody.ID);
                        m_arrNewLevelsOrderBy.Add(new IdValuePair(objOrderBody.ID, objOrderBody.Tag));
                    }
                }
            }
            else if (oLayoutInfo != null && oLayoutInfo.Pages != null && oLayoutInfo.Pages.Length > 0 && oLayoutInfo.Pages[0].PageHeader != null && oLayoutInfo.Pages[0].PageHeader.Length > 0)
                foreach (PageHeader oHdr in oLayoutInfo.Pages[0].PageHeader)
                {
                    if (oHdr.UID <= (int)LayoutPageHeader.Detail && oHdr.PageBodyClass != null)
                    {
                        // Body class and columns follow each detail control until one with
                        // settings stops the loop, so without settings the last control's values
                        // are kept.
                        objLayoutBody = oHdr.PageBodyClass;
                        arrBodyColumns = oHdr.PageBody;

                        // Ordering..
                        if (oHdr.PageBodyClass.OrderBy != null && oHdr.PageBodyClass.OrderBy.Length > 0)
                        {
                            iGroupingType = 0;
                            arrBody = new List<int>();
                            m_arrNewLevelsOrderBy = new List<IdValuePair>();
                            foreach (IdNamePair objOrderBody in oHdr.PageBodyClass.OrderBy)
                            {
                                arrBody.Add(objOrderBody.ID);
                                m_arrNewLevelsOrderBy.Add(new IdValuePair(objOrderBody.ID, objOrderBody.Tag));
                                if (!string.IsNullOrEmpty(objOrderBody.Name))
                                {
                                    if (objOrderBody.Name.Contains("Bins 2."))
                                    {
                                        bIsItLevelType = true;
                                    }
                                }
                            }
                        }

                        // For Group By
                        if (oHdr.PageBodyClass.GroupByOption != null && oHdr.PageBodyClass.GroupByOption.GroupBy != null && oHdr.PageBodyClass.GroupByOption.GroupBy.Length > 0)
                        {
                            iGroupingType = 1;
                            arrBody = new List<int>();
                            m_arrNewLevelsOrderBy = new List<IdValuePair>();
                            foreach (IdNamePair objOrderBody in oHdr.PageBodyClass.GroupByOption.GroupBy)
                            {
                                arrBody.Add(objOrderBody.ID);
                                m_arrNewLevelsOrderBy.Add(new IdValuePair(objOrderBody.ID, objOrderBody.Tag));
                            }
                        }

                        // For Club By
                        if (oHdr.PageBodyClass.ClubByOption != null && oHdr.PageBodyClass.ClubByOption.ClubBy != null && oHdr.PageBodyClass.ClubByOption.ClubBy.Length > 0)
                        {
                            iGroupingType = 2;
                            arrBody = new List<int>();
                            m_arrNewLevelsOrderBy = new List<IdValuePair>();
                            foreach (IdNamePair objOrderBody in oHdr.PageBodyClass.ClubByOption.ClubBy)
                            {
                                arrBody.Add(objOrderBody.ID);
                                m_arrNewLevelsOrderBy.Add(new IdValuePair(objOrderBody.ID, objOrderBody.Tag));
                            }
                        }

                        // exit on first ... 
                        if (arrBody != null && arrBody.Count > 0)
                            break;
                    }
                }

            // Transfer vouchers are treated apart in several steps below.
            bool bIsItTransfer = FConvert.IsItTransfer(m_objTransaction.Header.VoucherType);

            bIsItLevelType = bIsItLevelType && bIsItTransfer;

            if (m_objTransaction != null && m_objTransaction.BodyData != null && m_objTransaction.BodyData.Length > 0)
            {
                arrOrderBody = new List<int>();
                int iPrevUnit = -1;
                // Only used to see whether any row exists; transfers count main rows only.
                foreach (TransBody objBodydata in m_objTransaction.BodyData)
                {

                    if (bIsItTransfer)
                    {
                        if (objBodydata.MainBodyId == 0)
                        {
                            arrOrderBody.Add(objBodydata.BodyId);
                        }
                    }
                    else
                    {
                        arrOrderBody.Add(objBodydata.BodyId);
                    }

                    if (objBodydata.Sales != null && objBodydata.Sales.Unit > 0)
                    {
                        // Ends true only when the last unit-bearing row's unit differs from the
                        // one before it. Example: units 1, 2, 2 end false; units 1, 1, 2 end true.
                        bDontClubIfUnitPresent = iPrevUnit > 0 && !(iPrevUnit == objBodydata.Sales.Unit); // for partial conversion                                               
                        iPrevUnit = objBodydata.Sales.Unit;
                    }
                }
            }
            // The server is asked only when rows exist and some setting supplied level fields.
            if (arrOrderBody != null && arrOrderBody.Count > 0 && arrBody != null && arrBody.Count > 0)
            {
                OrderByInput objInput = new OrderByInput();
                objInput.HeaderId = m_objTransaction.Header.HeaderId;
                objInput.VoucherType = m_objTransaction.Header.VoucherType;
                objInput.FieldId = m_arrNewLevelsOrderBy.ToArray();
                objInput.IsToMasterIIDST = bIsItLevelType;
                // The server receives header id, voucher type, the level fields and the level
                // flag.
                arrOrderByData = (OrderByData[])GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetOrderByData, objInput });
            }

            #region For ordered

            // Transfers are never split by unit or rate.
            if (bIsItTransfer)
            {
                bDontClubIfUnitPresent = bDontClubByRate = false;
            }

            switch (iGroupingType)
            {
                case (int)OrderByPrintLayout.OrderBy:
                    if (arrOrderByData != null && arrOrderByData.Length > 0)
                    {
                        // For plain ordering the returned groups are discarded; only the reordered
                        // rows and sequence are kept.
                        OrderByData(arrOrderByData, ref m_objTransaction, ref arrTransData, bDontClubByRate, bDontClubIfUnitPresent, ref arrBodySequence, 1, bIsItLevelType);
                    }
                    break;

                case (int)OrderByPrintLayout.GroupBy:
                case (int)OrderByPrintLayout.ClubBy:

                    if (arrOrderByData != null && arrOrderByData.Length > 0)
                    {
                        // Club-by in sales splits rows of different rates when the layout's
                        // IsDontClubIfRateDifferent is set.
                        if (FConvert.IsItSales(m_iVoucherType) && iGroupingType == (int)OrderByPrintLayout.ClubBy)
                            bDontClubByRate = objLayoutBody != null && objLayoutBody.ClubByOption != null ? FConvert.IsItSales(m_iVoucherType) ? objLayoutBody.ClubByOption.IsDontClubIfRateDifferent : false : false;
                        // Groups from group-by or club-by feed the value arrangement in
                        // GetVoucherFields.
                        arrGroupData = OrderByData(arrOrderByData, ref m_objTransaction, ref arrTransData, bDontClubByRate, bDontClubIfUnitPresent, ref arrBodySequence, arrBody.Count, bIsItLevelType);
                        if (m_arrGroupingRow == null && iGroupingType == (int)OrderByPrintLayout.GroupBy)
                        {
                            m_arrGroupingRow = new List<int>();
                            // Heading positions shift by one per earlier heading. Example: groups
                            // at 0, 3 and 5 give rows 0, 4 and 7.
                            for (int i = 0; i < arrGroupData.Length; i++)
                                m_arrGroupingRow.Add(arrGroupData[i].ID + i);
                        }
                    }
                    break;
            }

            // Example: a 10-row body reordered into 12 rows sets m_iOrderByBins to 10; otherwise
            // it is 0.
            m_iOrderByBins = 0;
            if (arrTransData != null && arrTransData.Count > m_objTransaction.BodyData.Length)
                m_iOrderByBins = m_objTransaction.BodyData.Length;

            #endregion For ordered           
        }

        /// <summary>
        /// Adds one row per group to one field's values. Numeric fields get a subtotal carrying the
        /// bold marker, or 0; other fields get the group name with the bold marker, or an empty
        /// string. Insertions shift positions, so each group lands at its ID plus the count of
        /// earlier insertions. Example: values a, b, c, d with groups X at 0 and Y at 2 become X,
        /// a, b, Y, c, d.
        /// </summary>
        private void ArrangeGroupByData(IdNamePair[] arrOrderedData, PageBodyClass objBodyClass, int iFieldId, MasterDataType objType, List<IdValuePair> arrBodySequence, PageBody[] arrBodyColumns, ref List<object> arrValues)
        {
            decimal[] decSubTotal = null;
            int i = 0;
            int j = 0;
            int iLast = 0;

            if (objBodyClass.GroupByOption != null)
            {
                if (objBodyClass.GroupByOption.IsPrintGroupHeading || objBodyClass.GroupByOption.IsPrintSubTotal)
                {
                    if (objType == MasterDataType.Numeric && objBodyClass.GroupByOption.IsPrintSubTotal)
                    {
                        // Subtotals sum the values from a group's start up to the next group's
                        // start or the list end; Rate keeps a subtotal of 0. Example: values 1, 2,
                        // 3, 4 with groups at 0 and 2 give 3 and 7.
                        decSubTotal = new decimal[arrOrderedData.Length];

                        for (i = 0; i < arrOrderedData.Length; i++)
                        {
                            if (iFieldId != (int)DOC.RATE)
                            {
                                iLast = i < arrOrderedData.Length - 1 ? arrOrderedData[i + 1].ID : arrValues.Count;
                                j = arrOrderedData[i].ID;
                                for (; j < iLast; j++)
                                {
                                    decSubTotal[i] += Convert.ToDecimal(arrValues[j]);
                                }
                            }
                        }
                    }

                    for (i = 0; i < arrOrderedData.Length; i++)
                    {
                        // The shared non-default row list is emptied once grouping runs.
                        if (m_arrNonDefaultRow != null && m_arrNonDefaultRow.Count > 0)
                        {
                            m_arrNonDefaultRow.Clear();
                        }

                        if (objType == MasterDataType.Numeric)
                        {
                            if (objBodyClass.GroupByOption.IsPrintSubTotal)
                            {
                                arrValues.Insert(arrOrderedData[i].ID + i, string.Format("<B>{0}", decSubTotal[i]));
                            }
                            else
                            {
                                arrValues.Insert(arrOrderedData[i].ID + i, 0);
                            }
                        }
                        else
                        {
                            if (objBodyClass.GroupByOption.IsPrintGroupHeading && arrOrderedData[i].ID + i < arrValues.Count)
                            {
                                arrValues.Insert(arrOrderedData[i].ID + i, string.Format("<B>{0}", arrOrderedData[i].Name));
                            }
                            else
                            {
                                arrValues.Insert(arrOrderedData[i].ID + i, string.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collapses one field's values to a single value per group. Numbers are aggregated by the
        /// column's function, batches join distinct values with commas, text fields take the value
        /// at the group start, and some fields take the group name. The result is then sorted by
        /// the original row index of each group's first row through arrBodySequence; groups without
        /// an entry there drop out.
        /// </summary>
        private void ArrangeClubByData(IdNamePair[] arrOrderedData, PageBodyClass objBodyClass, int iFieldId, string sFieldName, MasterDataType objType, List<object> arrRateValues, List<IdValuePair> arrBodySequence, PageBody[] arrBodyColumns, ref List<object> arrValues)
        {
            decimal[] decSubTotal = null;
            string[] strValues = null;
            List<IdValuePair> lstGetValue = null;
            int i = 0;
            int j = 0;
            int iLast = 0;
            string strParticulars = "";

            if (objBodyClass.ClubByOption != null)
            {
                if (objType == MasterDataType.Numeric || objType == MasterDataType.Integer)
                {
                    decSubTotal = new decimal[arrOrderedData.Length];
                    for (i = 0; i < arrOrderedData.Length; i++)
                    {
                        List<decimal> ddecValues = new List<decimal>();

                        strParticulars = "";
                        // The first group starts at 0, so rows ahead of its ID count toward it.
                        iLast = i < arrOrderedData.Length - 1 ? arrOrderedData[i + 1].ID : arrValues.Count;
                        int iFirst = i == 0 ? 0 : arrOrderedData[i].ID;


                        // A Rate group's tag is passed as row type; the HIUS TYPE tag keeps the
                        // aggregate from being an average.
                        if (iFieldId == (int)DOC.RATE && arrOrderedData[i].Tag != null)
                        {
                            strParticulars = Convert.ToString(arrOrderedData[i].Tag);
                        }

                        j = iFirst;
                        for (; j < iLast; j++)
                        {
                            if (j < arrValues.Count)
                            {
                                // Blank values count as 0 and are written back as 0.
                                if (string.IsNullOrEmpty(Convert.ToString(arrValues[j])))
                                    arrValues[j] = 0;

                                ddecValues.Add(Convert.ToDecimal(arrValues[j]));
                            }
                        }
                        decSubTotal[i] = 0;

                        if (ddecValues.Count > 0)
                        {
                            // The function comes from the layout column; see
                            // GetColumnFunctionType.
                            switch (GetColumnFunctionType(iFieldId, sFieldName, arrBodyColumns, strParticulars))
                            {
                                case InvoiceFunction.Average:
                                    decSubTotal[i] = ddecValues.Sum() / ddecValues.Count;
                                    break;
                                case InvoiceFunction.Count:
                                    decSubTotal[i] = ddecValues.Count;
                                    break;
                                case InvoiceFunction.Maximum:
                                    decSubTotal[i] = ddecValues.Max();
                                    break;
                                case InvoiceFunction.Minimum:
                                    decSubTotal[i] = ddecValues.Min();
                                    break;
                                case InvoiceFunction.Sum:
                                default:
                                    decSubTotal[i] = ddecValues.Sum();
                                    break;
                            }
                        }
                    }
                }
                else if (iFieldId == (int)DOC.BATCH)
                {
                    strValues = new string[arrOrderedData.Length];
                    for (i = 0; i < arrOrderedData.Length; i++)
                    {
                        List<string> lststrValues = new List<string>();
                        iLast = i < arrOrderedData.Length - 1 ? arrOrderedData[i + 1].ID : arrValues.Count;
                        j = arrOrderedData[i].ID;
                        for (; j < iLast; j++)
                        {
                            if (j < arrValues.Count)
                            {
                                lststrValues.Add(Convert.ToString(arrValues[j]));
                            }
                        }
                        // Example: batches B1, B1, B2 in one group print as B1,B2.
                        strValues[i] = string.Join(",", lststrValues.Distinct().ToArray());
                    }
                }
                lstGetValue = new List<IdValuePair>();
                for (i = 0; i < arrOrderedData.Length; i++)
                {
                    if (objType == MasterDataType.Numeric || objType == MasterDataType.Integer)
                    {
                        lstGetValue.Add(new IdValuePair(arrOrderedData[i].ID, decSubTotal[i]));
                    }
                    else if (arrOrderedData[i].ID < arrValues.Count)
                    {
                        if (iFieldId == (int)DOC.SALESALE || iFieldId == (int)DOC.ACCOUNT2)
                        {
                            // These fields print name, a tilde and the value, with the bold
                            // marker; groups named $ by AdjustDataByHIUS repeat the value in place
                            // of a name.
                            if (arrOrderedData[i].Name == "$")
                            {
                                lstGetValue.Add(new IdValuePair(arrOrderedData[i].ID, string.Format("<B>{0}~{1}", arrValues[arrOrderedData[i].ID], arrValues[arrOrderedData[i].ID])));
                            }
                            else
                            {
                                lstGetValue.Add(new IdValuePair(arrOrderedData[i].ID, string.Format("<B>{0}~{1}", arrOrderedData[i].Name, arrValues[arrOrderedData[i].ID])));
                            }
                        }
                        else if (sFieldName.ToLower() == "set name")
                        {
                            // Set name and particulars print the value at the group's first row.
                            lstGetValue.Add(new IdValuePair(arrOrderedData[i].ID, string.Format("{0}", arrValues[arrOrderedData[i].ID])));
                        }
                        else if (iFieldId == (int)DOC.PARTICULARS)
                        {
                            lstGetValue.Add(new IdValuePair(arrOrderedData[i].ID, string.Format("{0}", arrValues[arrOrderedData[i].ID])));
                        }
                        else if (iFieldId == (int)DOC.BATCH && strValues != null && i < strValues.Length)
                        {
                            lstGetValue.Add(new IdValuePair(arrOrderedData[i].ID, strValues[i]));
                        }
                        else
                        {
                            switch (objType)
                            {
                                case MasterDataType.String:
                                case MasterDataType.Date:
                                case MasterDataType.SelectionList:
                                    // The check compares i, not the group's start, with the list
                                    // length.
                                    if (i < arrValues.Count)
                                    {
                                        lstGetValue.Add(new IdValuePair(arrOrderedData[i].ID, string.Format("{0}", arrValues[arrOrderedData[i].ID])));
                                        continue;
                                    }
                                    break;
                            }

                            // Other types print the group name only when the field is one of the
                            // club-by levels. Levels are matched on their tag value for selection
                            // lists and on their id otherwise, with or without the 0xFFFFFF mask;
                            // other fields get no entry for that group.
                            if (m_arrNewLevelsOrderBy != null)
                            {
                                for (j = 0; j < m_arrNewLevelsOrderBy.Count; j++)
                                {
                                    bool bFnd = false;

                                    if (objType == MasterDataType.SelectionList)
                                    {
                                        bFnd = (int)(m_arrNewLevelsOrderBy[j].Value) == iFieldId || (int)(m_arrNewLevelsOrderBy[j].Value) == (iFieldId & 0xFFFFFF);
                                    }
                                    else
                                    {
                                        bFnd = m_arrNewLevelsOrderBy[j].ID == iFieldId || m_arrNewLevelsOrderBy[j].ID == (iFieldId & 0xFFFFFF);
                                    }
                                    if (bFnd)
                                    {
                                        lstGetValue.Add(new IdValuePair(arrOrderedData[i].ID, arrOrderedData[i].Name));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Example: groups at 0 and 2 whose first rows were body rows 4 and 1 come out with
                // group 2's value first.
                arrValues = (from p in lstGetValue join q in arrBodySequence on p.ID equals q.ID orderby q.Value select p.Value).ToList();
            }
        }

        /// <summary>
        /// Picks the aggregate for a club-by column; without columns the answer is Sum. Rate
        /// averages unless the row type is HIUS TYPE. Otherwise the column with the same field id
        /// decides, then the column whose name, after a single dot, equals the field name; Sum is
        /// the default. Example: column Body.Quantity matches field name Quantity.
        /// </summary>
        private InvoiceFunction GetColumnFunctionType(int iFieldId, string sFieldName, PageBody[] arrBodyColumn, string sRowType)
        {
            if (arrBodyColumn != null)
            {
                int iCount = 0;
                if (iFieldId == (int)DOC.RATE && sRowType != "HIUS TYPE")
                {
                    return InvoiceFunction.Average;
                }
                for (iCount = 0; iCount < arrBodyColumn.Length; iCount++)
                {
                    if (iFieldId == arrBodyColumn[iCount].FieldId)
                    {
                        return arrBodyColumn[iCount].FunctionType;
                    }
                }

                if (!string.IsNullOrEmpty(sFieldName))
                {
                    for (iCount = 0; iCount < arrBodyColumn.Length; iCount++)
                    {
                        string sCompareField = arrBodyColumn[iCount].Column;
                        string[] arrDataField = sCompareField.Split(new char[] { '.' });
                        if (arrDataField.Length == 2)
                        {
                            sCompareField = arrDataField[1];
                        }
                        if (sFieldName == sCompareField)
                        {
                            return arrBodyColumn[iCount].FunctionType;
                        }
                    }
                }
            }
            return InvoiceFunction.Sum;
        }

        /// <summary>
        /// Merges hidden-set rows with the rows from ordering and makes the result the voucher's
        /// BodyData. Set rows come first; when other groups exist, their indexes and those of the
        /// row sequence are shifted by the number of set rows and appended. Without other groups,
        /// each Normal row outside a set becomes its own group named $, and rows other than Normal
        /// are not carried over. Without set rows, reordered rows simply replace BodyData.
        /// </summary>
        private void AdjustDataByHIUS(IdNamePair[] arrGroupDataHIUS, ref IdNamePair[] arrGroupData, List<IdValuePair> arrBodySequenceHIUS, ref List<IdValuePair> arrBodySequence, List<TransBody> arrTransDataHIUS, List<TransBody> arrTransData)
        {
            List<TransBody> lstTran = new List<TransBody>();
            int i;
            List<IdNamePair> lstHIUS = new List<IdNamePair>();

            if (arrGroupDataHIUS != null && arrGroupDataHIUS.Length > 0)
            {
                lstTran.AddRange(arrTransDataHIUS);
                lstHIUS.AddRange(arrGroupDataHIUS);

                //adjust the group and body Index 
                if (arrGroupData != null && arrGroupData.Length > 0)
                {
                    for (int iCount = 0; iCount < arrGroupData.Length; iCount++)
                    {
                        // Example: four set rows shift groups at 0 and 2 to 4 and 6.
                        arrGroupData[iCount].ID += lstTran.Count;
                    }
                    for (int iCount = 0; iCount < arrBodySequence.Count; iCount++)
                    {
                        arrBodySequence[iCount].ID += lstTran.Count;
                    }
                    //key merge
                    lstHIUS.AddRange(arrGroupData);
                    // Group indexes in the caller's lists are changed in place, and the hidden-set
                    // sequence list is extended.
                    arrBodySequenceHIUS.AddRange(arrBodySequence);
                    //Voucher data merge
                    lstTran.AddRange(arrTransData);
                }
                else
                {
                    for (i = 0; i < m_objTransaction.BodyData.Length; i++)
                    {
                        if (m_objTransaction.BodyData[i].RowType == _RowType.Normal && m_objTransaction.BodyData[i].Sales.SetId == 0)
                        {
                            lstHIUS.Add(new IdNamePair(lstTran.Count, "$"));
                            arrBodySequenceHIUS.Add(new IdValuePair(lstTran.Count, i));
                            lstTran.Add(m_objTransaction.BodyData[i]);
                        }
                    }
                }
                // Groups, sequence and rows are handed back and written to BodyData.
                arrGroupData = lstHIUS.ToArray();
                arrBodySequence = arrBodySequenceHIUS;
                m_objTransaction.BodyData = lstTran.ToArray();
            }
            else if (arrTransData != null && arrTransData.Count > 0)
            {
                m_objTransaction.BodyData = arrTransData.ToArray();
            }

        }

        /// <summary>
        /// HIUS :Hide item under item set
        /// </summary>
        /// <param name="arrOrderedData"></param>
        /// <param name="arrTransData"></param>
        private void ArrangeDataByHideItemUnderSet(ref IdNamePair[] arrGroupDataHIUS, ref List<IdValuePair> arrBodySequenceHIUS, ref List<TransBody> arrTransDataHIUS)
        {
            int i = 0;
            int iCount;
            int iCompareId = -1;
            int iProdId = 0;
            arrTransDataHIUS = new List<TransBody>();
            int[] arrSetId;
            List<IdNamePair> lstGrp = new List<IdNamePair>();
            List<TransBody> lstTrans = null;

            if (!FConvert.IsItSales(m_iVoucherType) || m_objLayoutInfo == null || m_objTransaction == null || m_objLayoutInfo.Pages.Length < 1)
                return;

            foreach (PageHeader objPageControl in m_objLayoutInfo.Pages[0].PageHeader)
            {
                if (objPageControl.UID <= (int)LayoutPageHeader.Detail && objPageControl.PageBodyClass != null)
                {
                    // if it is false then break and return..
                    if (objPageControl.PageBodyClass.IsHideItemUnderItemSet == false)
                    {
                        // The option is read from the first detail body only.
                        break;
                    }

                    // A row whose product equals its set id is a set header. With headers present,
                    // only non-Normal rows, set headers and rows outside sets are kept, and
                    // arrGroupDataHIUS is left as passed in.
                    if (m_objTransaction.BodyData.Where(p => p.Sales != null && p.Sales.Product == p.Sales.SetId).ToArray().Count() > 0)
                    {
                        m_objTransaction.BodyData = m_objTransaction.BodyData.Where(p => p.RowType != _RowType.Normal || p.Sales.Product == p.Sales.SetId || p.Sales.SetId == 0).ToArray();
                        return;
                    }

                    arrSetId = m_objTransaction.BodyData.Where(p => p.RowType == _RowType.Normal && p.Sales != null && p.Sales.SetId > 0).GroupBy(p => p.Sales.SetId).Select(p => p.Key).OrderBy(p => p).ToArray();
                    if (arrSetId == null || m_objTransaction == null)
                        break;

                    lstTrans = new List<TransBody>();
                    arrBodySequenceHIUS = new List<IdValuePair>();

                    for (i = 0; i < arrSetId.Length; i++)
                    {
                        for (iCount = 0; iCount < m_objTransaction.BodyData.Length; iCount++)
                        {
                            if (m_objTransaction.BodyData[iCount].RowType == _RowType.Normal)
                            {
                                iProdId = m_objTransaction.BodyData[iCount].Sales.SetId;
                                if (arrSetId[i] == iProdId)
                                {
                                    if (iCompareId != arrSetId[i])
                                    {
                                        // Each set starts a group at the position of its first row
                                        // in the new list.
                                        lstGrp.Add(new IdNamePair(lstTrans.Count, "", "HIUS TYPE"));
                                        arrBodySequenceHIUS.Add(new IdValuePair(lstTrans.Count, iCount));
                                        iCompareId = arrSetId[i];
                                    }
                                    lstTrans.Add(m_objTransaction.BodyData[iCount]);
                                }
                            }
                        }
                    }

                    // No set rows means no groups.
                    if (lstTrans.Count <= 0)
                        break;

                    arrTransDataHIUS = lstTrans;
                    break;
                }
            }
            arrGroupDataHIUS = lstGrp.ToArray();
        }

        /// <summary>
        /// Lays body rows out in the server's order and marks where groups start. Each server entry
        /// pulls in the Normal rows with its BodyId. A new group starts when its particulars differ
        /// from the previous entry's or, with several levels, when any level differs, later levels
        /// being forgotten once an earlier one changes. Reordered rows with non-Normal rows
        /// appended go to arrTransData; Normal rows the server omits are dropped.
        /// </summary>
        private IdNamePair[] OrderByData(OrderByData[] arrOrderByData,
                                ref Transaction objTranData, ref List<TransBody> arrTransData,
                                bool bDontClubByRate, bool bDontClubIfUnitPresent, 
                                ref List<IdValuePair> arrBodySequence,
                                int iOrderByCount, bool bToMasterInStockTransfer)
        {
            String prevFld = null;
            int iIndex;
            int iBodyId;

            bool bFlag;
            bool bCls = false;
            string[] arrithString = null;
            List<IdNamePair> lstGroup = new List<IdNamePair>();
            List<TransBody> arrBody = new List<TransBody>();

            lstGroup = new List<IdNamePair>();
            if (arrOrderByData != null && objTranData != null)
            {
                arrBody = new List<TransBody>();
                arrBodySequence = new List<IdValuePair>();

                // One slot per level when ordering by more than one field.
                arrithString = iOrderByCount > 1 ? new string[iOrderByCount] : null;

                for (int k = 0; k < arrOrderByData.Length; k++)
                {
                    for (int l = 0; l < objTranData.BodyData.Length; l++)
                    {
                        if (objTranData.BodyData[l].RowType == _RowType.Normal)
                        {
                            iBodyId = objTranData.BodyData[l].BodyId;
                            // Server entries are matched to rows by BodyId.
                            if (arrOrderByData[k].BodyId == iBodyId)
                            {
                                bFlag = true;
                                iIndex = 0;
                                bCls = false;
                                if (iOrderByCount > 1)
                                {
                                    // Example: with two levels, a previous X,P and a new X,Q
                                    // differ at level 1, so a group named X starts. Particulars
                                    // whose level count differs from iOrderByCount never start a
                                    // group.
                                    string[] arrith = arrOrderByData[k].Particulars.Split(new char[] { ',' });

                                    if (arrithString.Length == arrith.Length)
                                    {
                                        for (iIndex = 0; iIndex < arrithString.Length; iIndex++)
                                        {
                                            if (arrithString[iIndex] != arrith[iIndex])
                                            {
                                                if (arrithString.Length > iIndex && arrithString[iIndex] != arrith[iIndex])
                                                {
                                                    for (int lm = iIndex + 1; lm < arrithString.Length; lm++)
                                                    {
                                                        arrithString[lm] = null;
                                                    }
                                                }

                                                bCls = true;
                                                arrithString[iIndex] = (string)arrith[iIndex];
                                                break;
                                            }
                                            else
                                            {
                                                arrithString[iIndex] = (string)arrith[iIndex];
                                            }
                                        }
                                    }
                                    // The group name keeps only the first level.
                                    arrOrderByData[k].Particulars = arrith[0];

                                    iIndex = 0;
                                }
                                else
                                {
                                    // Single level: particulars A, A, B start groups at rows 0 and
                                    // 2.
                                    bCls = prevFld != arrOrderByData[k].Particulars;
                                }

                                if (bCls)
                                {
                                    // A new group records its start in the reordered list and the
                                    // row's original index.
                                    lstGroup.Add(new IdNamePair(arrBody.Count, arrOrderByData[k].Particulars));
                                    arrBodySequence.Add(new IdValuePair(arrBody.Count, l));

                                    prevFld = arrOrderByData[k].Particulars;
                                }
                                else
                                {
                                    bFlag = false;
                                    // Within a group a row may split off or join its twin.
                                    // Scanning back, an earlier row of the same product (or Code
                                    // outside sales) with another unit starts a new group, while
                                    // one with the same unit stops the scan at its index.
                                    if (bDontClubIfUnitPresent && objTranData.BodyData[l].Sales != null)
                                    {
                                        for (iIndex = arrBody.Count - 1; iIndex >= 0; iIndex--)
                                        {
                                            if (objTranData.BodyData[l].Sales.Unit != arrBody[iIndex].Sales.Unit &&
                                                arrOrderByData[k].ID == (FConvert.IsItSales(m_iVoucherType) ? arrBody[iIndex].Sales.Product : arrBody[iIndex].Code))
                                            {
                                                bFlag = true;
                                            }
                                            else if (objTranData.BodyData[l].Sales.Unit == arrBody[iIndex].Sales.Unit && arrOrderByData[k].ID == (FConvert.IsItSales(m_iVoucherType) ? arrBody[iIndex].Sales.Product : arrBody[iIndex].Code))
                                            {
                                                bFlag = false;
                                                break;
                                            }
                                        }
                                    }

                                    // The rate check works the same way, and its result overrides
                                    // the unit check's.
                                    if (bDontClubByRate && objTranData.BodyData[l].Sales != null)
                                    {
                                        for (iIndex = arrBody.Count - 1; iIndex >= 0; iIndex--)
                                        {
                                            if (objTranData.BodyData[l].Sales.Rate != arrBody[iIndex].Sales.Rate &&
                                                arrOrderByData[k].ID == (FConvert.IsItSales(m_iVoucherType) ? arrBody[iIndex].Sales.Product : arrBody[iIndex].Code))
                                            {
                                                bFlag = true;
                                            }
                                            else if (objTranData.BodyData[l].Sales.Rate == arrBody[iIndex].Sales.Rate && arrOrderByData[k].ID == (FConvert.IsItSales(m_iVoucherType) ? arrBody[iIndex].Sales.Product : arrBody[iIndex].Code))
                                            {
                                                bFlag = false;
                                                break;
                                            }
                                        }
                                    }
                                    if (bFlag)
                                    {
                                        lstGroup.Add(new IdNamePair(arrBody.Count, arrOrderByData[k].Particulars));
                                        arrBodySequence.Add(new IdValuePair(arrBody.Count, l));
                                    }
                                }
                                if (bFlag == true)
                                {
                                    arrBody.Add(objTranData.BodyData[l]);
                                }
                                else if (bDontClubByRate == false && bDontClubIfUnitPresent == false)
                                {
                                    // Without split options a row simply joins the current group.
                                    arrBody.Add(objTranData.BodyData[l]);
                                }
                                else if (iIndex == -1)
                                {
                                    // When no twin was found the row is appended at the end.
                                    arrBody.Add(objTranData.BodyData[l]);
                                }
                                else
                                {
                                    // The row goes right after its matching twin, and group and
                                    // sequence indexes past that point move up by one.
                                    arrBody.Insert(iIndex + 1, objTranData.BodyData[l]);
                                    for (int lm = 0; lm < lstGroup.Count; lm++)
                                    {
                                        if (lstGroup[lm].ID >= iIndex + 1)
                                        {
                                            lstGroup[lm].ID = lstGroup[lm].ID + 1;
                                        }
                                    }
                                    for (int lm = 0; lm < arrBodySequence.Count; lm++)
                                    {
                                        if (arrBodySequence[lm].ID >= iIndex + 1)
                                        {
                                            arrBodySequence[lm].ID = arrBodySequence[lm].ID + 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (arrBody.Count > 0)
                {
                    arrTransData = arrBody;
                    // Rows other than Normal follow the reordered rows, and arrTransData becomes
                    // this list itself.
                    arrTransData.AddRange(objTranData.BodyData.Where(p => p.RowType != _RowType.Normal).ToArray());
                }
            }
            return lstGroup.ToArray();
        }

        /// <summary>
        /// Keeps m_bPrintAttachedDocument equal to the grid's checkbox.
        /// </summary>
        private void m_grdPrintVoucher_AttachDocOnPrint(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                m_bPrintAttachedDocument = true;
            }
            else
            {
                m_bPrintAttachedDocument = false;
            }
        }

        /// <summary>
        /// Handles draft-mode layouts. A full print designer is built only to lend its header and
        /// body groups to the draft designer. New opens it blank, Modify opens it with the selected
        /// draft layout, and Print prints that layout; other buttons do nothing.
        /// </summary>
        private void DraftModePrinting(ClickButton e)
        {
            wndDMPDesigner objDMPPrint = null;
            objDMPPrint = new wndDMPDesigner();

            wndInvoiceDesigner objDesignerInstance = GetPrintObject();
            objDMPPrint.HeaderGroups = objDesignerInstance.HeaderGroups;
            objDMPPrint.BodyGroups = objDesignerInstance.BodyGroups;

            switch (e)
            {
                case ClickButton.New:
                    objDMPPrint.Title = "New";
                    objDMPPrint.ShowDialog();
                    break;
                case ClickButton.Modify:
                    objDMPPrint.LayoutId = m_grdPrintVoucher.m_optDMPLayout.SelectedID;
                    objDMPPrint.ShowDialog();
                    break;
                case ClickButton.Print:
                    objDMPPrint.CallPrint(m_grdPrintVoucher.m_optDMPLayout.SelectedID);
                    break;
            }
        }
    }
}
