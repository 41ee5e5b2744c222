using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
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
        /// Fetches the chosen layout of the report (RDMethods.GetLayout: report id, layout id) from
        /// the report service when bLoad is set and a layout is chosen.
        /// </summary>
        public void LoadLayout(bool bLoad, bool bDesign = false)
        {
            if (!bLoad || Layout == null || Layout.ID <= 0)
                return;
            Input objInput = new Input();
            objInput.Params = new object[] { RDMethods.GetLayout, Convert.ToUInt32(ReportID), Layout.ID };
            LayoutData = global::Focus.Conn.Connection.ServeRequest(ServiceType.RDService, objInput).ReturnData as _Reports;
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
            PrintDialog objDialog = new PrintDialog();
            if (eEvent == ClickEvent.Print && objDialog.ShowDialog() != true)
                return;
            FlowDocument objDocument = BuildDocument();
            objDocument.PageWidth = objDialog.PrintableAreaWidth;
            objDocument.ColumnWidth = objDialog.PrintableAreaWidth;
            objDialog.PrintDocument(((IDocumentPaginatorSource)objDocument).DocumentPaginator, Layout != null ? Layout.Name : Title);
        }

        /// <summary>
        /// One block per label: the label's value of every field, under the field's name; label i
        /// repeats TotalLabels[i] times.
        /// </summary>
        private FlowDocument BuildDocument()
        {
            FlowDocument objDocument = new FlowDocument();
            List<TemplateFields> lstFields = (HeaderGroups ?? new List<HeaderGroup>()).Where(p => p.Fields != null).SelectMany(p => p.Fields).ToList();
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
    }
}
