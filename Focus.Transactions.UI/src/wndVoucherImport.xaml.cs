/*
 * A popup that reads XML pairing DocNo with VoucherType elements, asks the server for the distinct
 * voucher types, and lets the user tick voucher numbers for one type at a time in a grid. Choosing
 * a type in the combo box first saves the grid's current ticks into m_lstImport and then rebinds
 * the grid to the chosen type's entries. OK saves the ticks of the type on screen, exposes the
 * collected list through TransImportData and closes with DialogResult true. Cancel and Escape
 * close without setting DialogResult.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// One voucher type together with the voucher numbers ticked for it.
    /// </summary>
    public class TransactionImport
    {
        public string[] ArrVoucherNo { get; set; }
        public int VoucherType { get; set; }
    }

    /// <summary>
    /// Interaction logic for wndVoucherImport.xaml
    /// </summary>
    public partial class wndVoucherImport : FControls.FPopupWindow
    {
        /// <summary>
        /// Holds every DocNo and VoucherType pair read from the XML: ID is the document number and
        /// Name is the voucher type text. Tag carries the tick state that is bound to the grid's
        /// check column.
        /// </summary>
        System.Collections.Generic.List<global::Focus.Common.DataStructs.IdNamePair>
            m_lstIdName = new System.Collections.Generic.List<global::Focus.Common.DataStructs.IdNamePair>();
        System.Collections.Generic.List<TransactionImport>
            m_lstImport = new System.Collections.Generic.List<TransactionImport>();

        global::Focus.Common.DataStructs.IdNamePair[] arrIdName;
        TransactionImport[] objTransImport;

        /// <summary>
        /// The type whose entry in m_lstImport receives the grid's ticks on the next save; it is -1
        /// until the first selection.
        /// </summary>
        int m_iLastVoucherType;

        public TransactionImport[] TransImportData
        {
            get { return objTransImport; }
            set { objTransImport = value; }
        }

        public wndVoucherImport()
        {
            InitializeComponent();
            m_iLastVoucherType = -1;
        }

        public wndVoucherImport(string strXml)
        {
            InitializeComponent();
            m_iLastVoucherType = -1;
            GetDataFromXml(strXml);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            GetDataFromGrid(true);
            TransImportData = m_lstImport.ToArray();
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void cmbVoucherTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iVType = 0;
            int i = 0;

            if (cmbVoucherTypes.SelectedItem != null)
            {
                iVType = (cmbVoucherTypes.SelectedItem as global::Focus.Common.DataStructs.IdNamePair).ID;
            }

            // Matches each pair's Name against the selected ID as text, so ID 5 matches pairs
            // whose VoucherType was "5", and with no selection the filter matches "0".
            global::Focus.Common.DataStructs.IdNamePair[] arrItems =
                    m_lstIdName.Where(p => p.Name.ToString() == Convert.ToString(iVType)).ToArray();

            // Resets the ticks of the chosen type's entries every time that type is shown.
            for (i = 0; i < arrItems.Length; i++)
            {
                arrItems[i].Tag = false;
            }
            for (i = 0; i < arrItems.Length; i++)
            {
                if (Convert.ToBoolean(arrItems[i].Tag))
                {
                    grdVoucher.SetCellText(i, 0, true, true);
                }
            }

            // This must run before the rebind, because it reads the ticks still shown for the
            // previous type and files them through m_iLastVoucherType.
            GetDataFromGrid(false);
            grdVoucher.GridRows = arrItems.Count();
            grdVoucher.DataSource = arrItems;
            grdVoucher.DataBind();
        }

        private void GetDataFromGrid(bool bFromOk)
        {
            int i = 0;
            int v = -1;
            TransactionImport transImport = null;
            string strVoucherNo = null;
            System.Collections.Generic.List<string> lstVouchers = new System.Collections.Generic.List<string>();

            if (cmbVoucherTypes.SelectedItem != null)
            {
                v = (cmbVoucherTypes.SelectedItem as global::Focus.Common.DataStructs.IdNamePair).ID;
            }

            // Collects the voucher number of each ticked row once. A blank number counts as "0"
            // and zero is left out, and Convert.ToInt32 throws if the text is not an integer.
            for (i = 0; i < grdVoucher.GridRows; i++)
            {
                if(grdVoucher.GetText(i, 0) != null && (grdVoucher.GetText(i, 0)).ToString().ToLower() == "true")
                {
                    strVoucherNo = grdVoucher.GetText(i, 1) == null ? "0" : (grdVoucher.GetText(i, 1)).ToString();
                    if (!lstVouchers.Contains(strVoucherNo) && Convert.ToInt32(strVoucherNo) != 0)
                    {
                        lstVouchers.Add(strVoucherNo);
                    }
                }                
            }

            // Looks for the entry of the type shown last; i ends equal to the count when there is
            // none.
            for (i = 0; i < m_lstImport.Count; i++)
            {
                if (m_lstImport[i].VoucherType == m_iLastVoucherType)
                {
                    break;
                }
            }

            m_iLastVoucherType = v;
            // Trace for choosing types 5 then 7: the first call finds no -1 entry and adds {5,
            // empty}. The second fills entry 5 from the grid and adds an entry for 7. OK then
            // fills entry 7 without adding another.
            if (i >= m_lstImport.Count)
            {
                transImport = new TransactionImport();
                transImport.VoucherType = m_iLastVoucherType;
                transImport.ArrVoucherNo = lstVouchers.ToArray();
                m_lstImport.Add(transImport);
            }
            else
            {
                m_lstImport[i].ArrVoucherNo = lstVouchers.ToArray();
                if (bFromOk == false)
                {
                    transImport = new TransactionImport();
                    transImport.VoucherType = m_iLastVoucherType;
                    m_lstImport.Add(transImport);
                }
            }
        }

        private void GetDataFromXml(string strXml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            System.Xml.XmlTextWriter xmlTxtWriter = new System.Xml.XmlTextWriter(new System.IO.StringWriter());
            if (!string.IsNullOrEmpty(strXml))
            {
                xmlDoc = CreateXmlDocFromString(strXml);
            }

            xmlDoc.WriteTo(xmlTxtWriter);

            // The DocNo and VoucherType lists are paired by position, so the i-th element of each
            // forms one entry. A DocNo that is not an integer makes Convert.ToInt32 throw.
            XmlNodeList xNodeList_DocNo = xmlDoc.GetElementsByTagName("DocNo");
            XmlNodeList xNodeList_VType = xmlDoc.GetElementsByTagName("VoucherType");

            for (int i = 0; i < xNodeList_DocNo.Count; i++)
            {
                global::Focus.Common.DataStructs.IdNamePair idName = new global::Focus.Common.DataStructs.IdNamePair();
                idName.ID = Convert.ToInt32(xNodeList_DocNo[i].InnerText);
                idName.Name = xNodeList_VType[i].InnerText.ToString();

                m_lstIdName.Add(idName);
            }

            string[] arrParam = m_lstIdName.Select(p => p.Name).ToArray();

            // Sends every voucher type text, repeats included, along with the session id. The
            // returned pairs fill the combo box, which shows Name and selects by ID.
            global::Focus.Common.DataStructs.Output output =
                    GlobalPref.CallServeRequest(global::Focus.Common.DataStructs.TransMethods.GetDistinctVouchers,
                    arrParam, GlobalPref.strSessionId);

            arrIdName = (global::Focus.Common.DataStructs.IdNamePair[])output.ReturnData;

            cmbVoucherTypes.ItemsSource = arrIdName.Distinct();
            cmbVoucherTypes.DisplayMemberPath = "Name";
            cmbVoucherTypes.SelectedValuePath = "ID";

            // The first column binds Tag as a checkbox and is read back as column 0; the second
            // shows the document number from ID and is read back as column 1.
            FControls.GridColumnDetails col = new FControls.GridColumnDetails();
            col.HeaderText = GlobalPref.GetResourceValueResx("All");
            col.DataType = FControls.ColumnDataType.CheckBox;
            col.ColumnType = FControls.GridColumnType.CheckBox;
            col.Name = "SelectAll";
            col.DataPropertyname = "Tag";
            col.Width = 80;
            col.ArrayIndex = 0;
            grdVoucher.AddColumnToGrid(col);

            col = new FControls.GridColumnDetails();
            col.HeaderText = GlobalPref.GetResourceValueResx("VoucherNo");
            col.DataType = FControls.ColumnDataType.Integer;
            col.ReadOnly = true;
            col.Name = "Name";
            col.DataPropertyname = "ID";
            col.Width = 120;

            grdVoucher.AddColumnToGrid(col);
        }

        /// <summary>
        /// Throws the load error when the text fails to load. XmlResolver is null so no external
        /// resources are fetched.
        /// </summary>
        private XmlDocument CreateXmlDocFromString(string strXML)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            MemoryStream memoryStr = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(strXML));
            memoryStr.Flush();
            memoryStr.Position = 0;
            xmlDoc.Load(memoryStr);
            return xmlDoc;
        }

        private void FPopupWindow_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }    
}
