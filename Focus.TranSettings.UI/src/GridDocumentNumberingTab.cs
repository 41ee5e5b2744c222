using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using Focus.TranSettings.DataStructs;

namespace Focus.TranSettings.UI
{
    /// <summary>
    /// The document numbering tab of the voucher settings: the parts of the numbering series
    /// (sequence, kind, field or text, start position, number of characters), edited in a grid;
    /// m_ocDocNumber holds the rows as edited.
    /// </summary>
    public class GridDocumentNumberingTab : FVoucherGrid
    {
        public ObservableCollection<VWVoucherSeries> m_ocDocNumber = new ObservableCollection<VWVoucherSeries>();

        private readonly DataGrid m_grdSeries = new DataGrid();

        public GridDocumentNumberingTab()
        {
            m_grdSeries.AutoGenerateColumns = false;
            m_grdSeries.CanUserAddRows = true;
            m_grdSeries.CanUserDeleteRows = true;
            AddColumn("Sequence", "Sequence");
            AddColumn("Type", "Type");
            AddColumn("Field / Text", "FieldValue");
            AddColumn("Start Position", "StartPosition");
            AddColumn("No. of Characters", "NumberOfChars");
            m_grdSeries.ItemsSource = m_ocDocNumber;
            Children.Add(m_grdSeries);
        }

        private void AddColumn(string strHeader, string strProperty)
        {
            m_grdSeries.Columns.Add(new DataGridTextColumn { Header = strHeader, Binding = new Binding(strProperty) });
        }

        /// <summary>
        /// Shows the numbering series of the settings.
        /// </summary>
        public override void setFlags()
        {
            m_ocDocNumber.Clear();
            foreach (VWVoucherSeries objSeries in m_VArrSource.m_VoucherSettings.VoucherSeries)
                m_ocDocNumber.Add(objSeries);
        }
    }
}
