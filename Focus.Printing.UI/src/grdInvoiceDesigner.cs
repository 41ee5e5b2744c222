using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;

namespace Focus.Printing.UI
{
    /// <summary>
    /// The invoice designer as a panel a screen hosts (028's VAT return screen grdVATInput): the
    /// fields to print in groups (HeaderGroups) on the chosen layout (Layout, of report
    /// ReportID/SubReportId) shown in the panel (LoadLayout, and the button actions its host
    /// runs through ExecuteClickEvent: "btnNew" a new layout with the fields, "btnPrint" printed
    /// as wndInvoiceDesigner prints); its Close button raises CloseClick.
    /// </summary>
    public class grdInvoiceDesigner : Grid
    {
        public delegate void CloseEventHandler(object sender);

        public event CloseEventHandler CloseClick;

        private readonly wndInvoiceDesigner m_objDesigner = new wndInvoiceDesigner();

        private readonly FlowDocumentScrollViewer m_viewer = new FlowDocumentScrollViewer();

        public grdInvoiceDesigner()
        {
            HeaderGroups = new List<HeaderGroup>();
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Children.Add(m_viewer);
            Button btnClose = new Button { Content = "Close", Width = 75, Margin = new Thickness(3), HorizontalAlignment = HorizontalAlignment.Right };
            SetRow(btnClose, 1);
            btnClose.Click += (sender, e) =>
            {
                if (CloseClick != null)
                    CloseClick(this);
            };
            Children.Add(btnClose);
        }

        public int ReportID { get; set; }

        public int SubReportId { get; set; }

        public Module ModuleType { get; set; }

        public List<HeaderGroup> HeaderGroups { get; set; }

        public ComboData Layout { get; set; }

        public IdNamePair[] MiscellaneousValue { get; set; }

        public DisplayWindow DisplayType { get; set; }

        /// <summary>
        /// Loads the chosen layout from the report service (as wndInvoiceDesigner does) and shows
        /// the document in the panel.
        /// </summary>
        public LayoutInformation LoadLayout(bool bLoad, bool bDesign)
        {
            SetDesigner();
            LayoutInformation objLayout = m_objDesigner.LoadLayout(bLoad, bDesign);
            m_viewer.Document = m_objDesigner.BuildDocument();
            return objLayout;
        }

        /// <summary>
        /// Runs the designer's button of that name: btnNew shows the fields on a new (unsaved)
        /// layout, btnPrint prints the document with the printer dialog.
        /// </summary>
        public void ExecuteClickEvent(string strButton)
        {
            SetDesigner();
            if (strButton == "btnNew")
            {
                m_objDesigner.Layout = null;
                m_viewer.Document = m_objDesigner.BuildDocument();
            }
            else if (strButton == "btnPrint")
            {
                m_objDesigner.DisplayType = DisplayWindow.Screen;
                m_objDesigner.ExecuteClickEvent(ClickEvent.Print);
            }
        }

        private void SetDesigner()
        {
            m_objDesigner.ReportID = ReportID;
            m_objDesigner.SubReportID = SubReportId;
            m_objDesigner.ModuleType = ModuleType;
            m_objDesigner.HeaderGroups = HeaderGroups;
            m_objDesigner.Layout = Layout;
            m_objDesigner.MiscellaneousValue = MiscellaneousValue;
            m_objDesigner.DisplayType = DisplayType;
        }
    }
}
