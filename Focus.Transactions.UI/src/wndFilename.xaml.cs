/*
 * Popup window for editing voucher series in a document-numbering grid. The constructor builds a
 * settings object and shares it with the grid. SetData loads series into that object and calls
 * setFlags. OK copies the grid's m_ocDocNumber back into FileName.
 */
using FControls;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace Focus.Transactions.UI
{
    public partial class wndFileName : FPopupWindow
    {
        private VWVoucherSeries[] m_FileName;
        public VWVoucherSeries[] FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }
        FVoucherGrid grd;
        public wndFileName()
        {
            InitializeComponent();
         
            // Field initializers run before this body, so m_VArrSource already exists when
            // Settings and Documents are created for the grid to share.
            m_VArrSource.m_VoucherSettings = new VWVoucherSettings();
            m_VArrSource.m_VoucherSettings.Documents = new VWDocument();

            grd = new GridDocumentNumberingTab();
            grd.m_VArrSource = m_VArrSource;
            grd.Name = "grdDocumentNumbering";
            // NaN is WPF's Auto size, so the grid sizes to its content and grdMain.
            grd.Width = Double.NaN;
            grd.Height = Double.NaN;
            grdMain.Children.Add(grd);
           
        }

        public CVArrSource m_VArrSource = new CVArrSource();
        public void SetData(VWVoucherSeries[] FileName)
        {
            m_VArrSource.m_VoucherSettings.VoucherSeries = FileName;
            grd.setFlags();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            m_FileName = (grdMain.Children[0] as GridDocumentNumberingTab).m_ocDocNumber.ToArray();

            // An empty result leaves the window open. A non-empty one sets DialogResult true,
            // which closes a window shown with ShowDialog.
            if (m_FileName.Length > 0)
            {
                this.DialogResult = true;
            }
            
        }

        private void bntCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so ShowDialog returns false.
            this.Close();
        }

      
    }
}
