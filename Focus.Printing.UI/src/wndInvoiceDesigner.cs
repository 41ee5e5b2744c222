using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Printing.UI
{
    /// <summary>
    /// The invoice (layout) window: given the fields to print in groups (HeaderGroups, each field
    /// with its values, one value per label), the voucher (TranData) and the layout chosen
    /// (Layout, of report ReportID/SubReportID, fetched by LoadLayout from the report service),
    /// it builds the printed document, shows it (ShowDialog, DisplayType) or prints it
    /// (ExecuteClickEvent). Each label prints TotalLabels[i] times (once when not given); with
    /// CurrentRowIndex set (not -1) only that row's label prints.
    /// </summary>
    public class wndInvoiceDesigner : Window
    {
        private readonly FlowDocumentScrollViewer m_viewer = new FlowDocumentScrollViewer();

        public wndInvoiceDesigner()
            : this(new int[0])
        {
        }

        /// <summary>
        /// With the user's rights on the screen (printing needs none of them).
        /// </summary>
        public wndInvoiceDesigner(int[] arrRights)
        {
            CurrentRowIndex = -1;
            Title = "Invoice Designer";
            Width = 800;
            Height = 600;
            Content = m_viewer;
            Loaded += (sender, e) => m_viewer.Document = BuildDocument();
        }

        public List<HeaderGroup> HeaderGroups { get; set; }

        public ReportList ReportType { get; set; }

        public int ReportID { get; set; }

        public int SubReportID { get; set; }

        public Module ModuleType { get; set; }

        public ComboData Layout { get; set; }

        /// <summary>
        /// The layout loaded by LoadLayout (null when none was loaded).
        /// </summary>
        public _Reports LayoutData { get; private set; }

        public Transaction TranData { get; set; }

        public int[] TotalLabels { get; set; }

        public int TotalLabel { get; set; }

        public int CurrentRowIndex { get; set; }

        public DisplayWindow DisplayType { get; set; }

        public bool IsBarcodePrint { get; set; }

        public bool IsEnableSpooling { get; set; }

        /// <summary>
        /// The body's fields to print, in groups as HeaderGroups (printed after them).
        /// </summary>
        public List<HeaderGroup> BodyGroups { get; set; }

        /// <summary>
        /// The voucher print's arrangement of the body (grouped rows, the fields of each grouped
        /// body by its control, the rows that are not the default ones and the group starts, the
        /// external module's data, the ageing values, the approval history, the document's
        /// attachment fields and attached documents (their paths in Name)); carried for the layout.
        /// </summary>
        public IdNamePair[] GroupedData { get; set; }

        public List<IdValuePair> BodyGroupData { get; set; }

        public List<int> NonDefaultRow { get; set; }

        public List<int> GroupingRow { get; set; }

        public object[,] ExternalModuleData { get; set; }

        public IdNamePair[] MiscellaneousValue { get; set; }

        public ApprovalHistoryDetail[] ApprovalHistoryData { get; set; }

        public List<IdNamePair> AttachmentFields { get; set; }

        public List<IdNamePair> AttachedDocumentData { get; set; }

        /// <summary>
        /// The items under an item set are hidden (their rows merged ahead).
        /// </summary>
        public bool IsAppliedHIUS { get; set; }

        /// <summary>
        /// The voucher is suspended.
        /// </summary>
        public bool IsSuspended { get; set; }

        /// <summary>
        /// The printer the print actions use (empty: the one chosen in the printer dialog, which
        /// is kept here for the next print when IsContinousPrint is set).
        /// </summary>
        public string PrinterName { get; set; }

        public bool IsContinousPrint { get; set; }

        /// <summary>
        /// The print actions write a PDF file (PDFFileName, else PrintDocFileName) instead of
        /// printing.
        /// </summary>
        public bool IsPrintToPdf { get; set; }

        public string PrintDocFileName { get; set; }

        public string PDFFileName { get; set; }

        /// <summary>
        /// Fetches the chosen layout of the report (RDMethods.GetLayout: report id, layout id) from
        /// the report service when a layout is chosen, and gives it with its id (null when none
        /// is chosen).
        /// </summary>
        public LayoutInformation LoadLayout(bool bLoad, bool bDesign = false)
        {
            if (Layout == null || Layout.ID <= 0)
                return null;
            Input objInput = new Input();
            objInput.Params = new object[] { RDMethods.GetLayout, Convert.ToUInt32(ReportID), Layout.ID };
            LayoutData = global::Focus.Conn.Connection.ServeRequest(ServiceType.RDService, objInput).ReturnData as _Reports;
            return new LayoutInformation { LayoutId = Layout.ID, Layout = LayoutData };
        }

        /// <summary>
        /// Runs an action: a preview shows the document, the print actions print it (Print asks
        /// for the printer, the others use the default one).
        /// </summary>
        public void ExecuteClickEvent(ClickEvent eEvent)
        {
            if (DisplayType == DisplayWindow.PREVIEW || DisplayType == DisplayWindow.FlashCom)
            {
                ShowDialog();
                return;
            }
            if (IsPrintToPdf)
            {
                PrintByAttachingDocuments(!string.IsNullOrEmpty(PDFFileName) ? PDFFileName : PrintDocFileName);
                return;
            }
            PrintDialog objDialog = new PrintDialog();
            if (!string.IsNullOrEmpty(PrinterName))
                objDialog.PrintQueue = new System.Printing.PrintQueue(new System.Printing.LocalPrintServer(), PrinterName);
            if (eEvent == ClickEvent.Print && (!IsContinousPrint || string.IsNullOrEmpty(PrinterName)))
            {
                if (objDialog.ShowDialog() != true)
                    return;
                PrinterName = objDialog.PrintQueue.FullName;
            }
            FlowDocument objDocument = BuildDocument();
            objDocument.PageWidth = objDialog.PrintableAreaWidth;
            objDocument.ColumnWidth = objDialog.PrintableAreaWidth;
            objDialog.PrintDocument(((IDocumentPaginatorSource)objDocument).DocumentPaginator, Layout != null ? Layout.Name : Title);
        }

        /// <summary>
        /// One block per label: the label's value of every field, under the field's name; label i
        /// repeats TotalLabels[i] times.
        /// </summary>
        internal FlowDocument BuildDocument()
        {
            FlowDocument objDocument = new FlowDocument();
            List<TemplateFields> lstFields = (HeaderGroups ?? new List<HeaderGroup>()).Concat(BodyGroups ?? new List<HeaderGroup>()).Where(p => p.Fields != null).SelectMany(p => p.Fields).ToList();
            int iLabels = lstFields.Count == 0 ? 0 : lstFields.Max(p => p.Values != null ? p.Values.Length : 0);
            for (int i = 0; i < iLabels; i++)
            {
                if (CurrentRowIndex >= 0 && i != CurrentRowIndex)
                    continue;
                int iCopies = TotalLabels != null && i < TotalLabels.Length ? TotalLabels[i] : 1;
                for (int j = 0; j < iCopies; j++)
                {
                    Section objLabel = new Section { BreakPageBefore = IsBarcodePrint && objDocument.Blocks.Count > 0 };
                    foreach (TemplateFields objField in lstFields)
                    {
                        object oValue = objField.Values != null && i < objField.Values.Length ? objField.Values[i] : null;
                        objLabel.Blocks.Add(new Paragraph(new Run(objField.Name + ": " + Convert.ToString(oValue))));
                    }
                    objDocument.Blocks.Add(objLabel);
                }
            }
            return objDocument;
        }

        /// <summary>
        /// Writes the document as an XPS file.
        /// </summary>
        public void SaveXPS(string strFileName)
        {
            using (XpsDocument objXps = new XpsDocument(strFileName, FileAccess.Write))
            {
                XpsDocument.CreateXpsDocumentWriter(objXps).Write(((IDocumentPaginatorSource)BuildDocument()).DocumentPaginator);
            }
        }

        /// <summary>
        /// Saves each page of an XPS file as a JPEG image (strImageFileName followed by the page
        /// number from 1, ".jpeg"); returns the number of pages.
        /// </summary>
        public int SaveXPSToImage(string strXpsFileName, string strImageFileName)
        {
            using (XpsDocument objXps = new XpsDocument(strXpsFileName, FileAccess.Read))
            {
                DocumentPaginator objPaginator = objXps.GetFixedDocumentSequence().DocumentPaginator;
                return SavePages(objPaginator, iPage => string.Format("{0}{1}.jpeg", strImageFileName, iPage), () => new JpegBitmapEncoder());
            }
        }

        /// <summary>
        /// Saves each page of the document as an image (strImageFileName, "_", the page number from
        /// 1, "." and the extension, whose name picks the format); returns the number of pages.
        /// </summary>
        public int SaveLayoutAsImage(string strImageFileName, string strExtension)
        {
            return SavePages(((IDocumentPaginatorSource)BuildDocument()).DocumentPaginator,
                iPage => string.Format("{0}_{1}.{2}", strImageFileName, iPage, strExtension), () => NewEncoder(strExtension));
        }

        /// <summary>
        /// Writes the document as a PDF file, one page image a page, followed by the pages of the
        /// attached documents that are PDF files (AttachedDocumentData, their paths in Name).
        /// </summary>
        public void PrintByAttachingDocuments(string strFileName)
        {
            string strImages = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            int iPages = SavePages(((IDocumentPaginatorSource)BuildDocument()).DocumentPaginator, iPage => string.Format("{0}_{1}.png", strImages, iPage), () => new PngBitmapEncoder());
            List<string> lstPdfs = new List<string>();
            string strPagesPdf = strImages + ".pdf";
            using (FileStream objStream = new FileStream(strPagesPdf, FileMode.Create))
            {
                iTextSharp.text.Document objPdf = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, 0, 0, 0, 0);
                iTextSharp.text.pdf.PdfWriter.GetInstance(objPdf, objStream);
                objPdf.Open();
                for (int iPage = 1; iPage <= iPages; iPage++)
                {
                    iTextSharp.text.Image objImage = iTextSharp.text.Image.GetInstance(File.ReadAllBytes(string.Format("{0}_{1}.png", strImages, iPage)));
                    objImage.ScaleToFit(iTextSharp.text.PageSize.A4.Width, iTextSharp.text.PageSize.A4.Height);
                    objPdf.NewPage();
                    objPdf.Add(objImage);
                }
                objPdf.Close();
            }
            lstPdfs.Add(strPagesPdf);
            if (AttachedDocumentData != null)
                lstPdfs.AddRange(AttachedDocumentData.Where(p => !string.IsNullOrEmpty(p.Name) && p.Name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) && File.Exists(p.Name)).Select(p => p.Name));
            MergePDFFiles(strFileName, lstPdfs.ToArray());
        }

        /// <summary>
        /// Writes the pages of the PDF files, in order, into one PDF file.
        /// </summary>
        public void MergePDFFiles(string strFileName, string[] arrFiles)
        {
            using (FileStream objStream = new FileStream(strFileName, FileMode.Create))
            {
                iTextSharp.text.Document objPdf = new iTextSharp.text.Document();
                iTextSharp.text.pdf.PdfCopy objCopy = new iTextSharp.text.pdf.PdfCopy(objPdf, objStream);
                objPdf.Open();
                foreach (string strFile in arrFiles)
                {
                    iTextSharp.text.pdf.PdfReader objReader = new iTextSharp.text.pdf.PdfReader(strFile);
                    for (int iPage = 1; iPage <= objReader.NumberOfPages; iPage++)
                        objCopy.AddPage(objCopy.GetImportedPage(objReader, iPage));
                    objReader.Close();
                }
                objPdf.Close();
            }
        }

        private static int SavePages(DocumentPaginator objPaginator, Func<int, string> fnFileName, Func<BitmapEncoder> fnEncoder)
        {
            objPaginator.ComputePageCount();
            for (int iPage = 0; iPage < objPaginator.PageCount; iPage++)
            {
                DocumentPage objPage = objPaginator.GetPage(iPage);
                RenderTargetBitmap objBitmap = new RenderTargetBitmap((int)objPage.Size.Width, (int)objPage.Size.Height, 96, 96, PixelFormats.Pbgra32);
                objBitmap.Render(objPage.Visual);
                BitmapEncoder objEncoder = fnEncoder();
                objEncoder.Frames.Add(BitmapFrame.Create(objBitmap));
                using (FileStream objStream = new FileStream(fnFileName(iPage + 1), FileMode.Create))
                    objEncoder.Save(objStream);
            }
            return objPaginator.PageCount;
        }

        private static BitmapEncoder NewEncoder(string strExtension)
        {
            switch ((strExtension ?? string.Empty).ToLowerInvariant())
            {
                case "jpg":
                case "jpeg":
                    return new JpegBitmapEncoder();
                case "bmp":
                    return new BmpBitmapEncoder();
                case "gif":
                    return new GifBitmapEncoder();
                case "tif":
                case "tiff":
                    return new TiffBitmapEncoder();
                default:
                    return new PngBitmapEncoder();
            }
        }
    }
}
