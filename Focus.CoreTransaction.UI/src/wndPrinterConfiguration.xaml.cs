/*
 * Hosts a grid for editing printer routing rows. Each row ties a print type (New, Order, Void,
 * Bill, Bill Settlement) to a menu category or item, a section, a template and primary, alternate
 * and duplicate printer names. The constructor loads lookup lists and rows from the
 * CoreTransaction service and the installed printer names from WMI. GetGridData rebuilds
 * m_lstPCDtls, the collection bound to grdPC, and flattens the menu tree into an indented list for
 * the category picker. Cell handlers keep category and item exclusive, reject duplicate rows and
 * keep a blank row at the end. Save sends the filtered rows back and reloads; OK sends a test page
 * through TestPrint, which shares a StreamReader field with the PrintPage handler.
 */
#region Using Directives

using Focus.CoreTransaction.DataStructs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using UDS = Focus.Common;
using FControls;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using Focus.Conn;
using System.Management;

#endregion  // End of Using Directives


namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndPrinterConfiguration.xaml
    /// </summary>
    public partial class wndPrinterConfiguration : Grid
    {
        #region Private Data Members
        /// <summary>
        /// Printer names found by GetNetworkPrinters, with a blank entry first so a printer can be
        /// left unset.
        /// </summary>
        public List<IdNamePair> m_lstPrinterTypes { get; set; }
        /// <summary>
        /// Print types offered in the Type column; each ID is a PrinterConfigType value and the
        /// Name is the text that cmbPrintTypes_SelectionChanged matches on.
        /// </summary>
        public List<IdNamePair> m_lstPrintTypes { get; set; }
        /// <summary>
        /// Print templates, taken from result key 3 of the GetAllPrinterConfigurations call.
        /// </summary>
        public List<IdNamePair> m_lstTemplates { get; set; }

        /// <summary>
        /// Menu tree flattened into one list, with indented names showing depth; it is rebuilt only
        /// when the service returns more than one menu entry.
        /// </summary>
        public List<RestMenu> m_lstRestMenus { get; set; }
        /// <summary>
        /// Order types built from the OrderType enum, with the numeric value as ID and the enum
        /// name as display text.
        /// </summary>
        public List<IdNamePair> m_lstOrderType { get; set; }
        /// <summary>
        /// Font for the test page, created again on each PrintPage call.
        /// </summary>
        private System.Drawing.Font verdana10Font;
        /// <summary>
        /// Shared between TestPrint, which opens it on the temp file, and PrintTextFileHandler,
        /// which reads lines from it while the page prints.
        /// </summary>
        private System.IO.StreamReader reader;
        /// <summary>
        /// Rows shown in grdPC; GetGridData replaces the instance on every load, so code must not
        /// keep a reference across a reload.
        /// </summary>
        private ObservableCollection<PrinterConfig> m_lstPCDtls = new ObservableCollection<PrinterConfig>();
        /// <summary>
        /// Set by TestPrint when a print attempt throws; btnOk_Click clears it first and reads it
        /// after each attempt to decide whether to try further printers.
        /// </summary>
        private bool m_bCheckAlternatePrinter = false;
        /// <summary>
        /// Config ids sent with the save request as one comma-separated string.
        /// </summary>
        private List<int> m_lstDeltedRecords = new List<int>();
        #endregion

        #region Constructors
        public wndPrinterConfiguration()
        {
            // Controls such as grdPC and chkConsAllItems must exist before GetGridData binds and
            // sets them, so this call has to come first.
            this.InitializeComponent();

            // Each loader catches and shows its own errors, so a failed data load still lets the
            // printer list load.
            GetGridData();
            GetNetworkPrinters();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Appends the descendants of menu iChaildId to lstOrderRestMenus depth-first, each
        /// directly after its parent. iLevel picks the indent (0 gives three spaces, 1 gives eight,
        /// anything else none), and iType keeps only children of that Type. Called with level 0 and
        /// type 1, it adds type-1 children with three spaces. Every recursive call then passes
        /// level 1 and type 2, so all deeper type-2 descendants get eight spaces and children of
        /// any other type are skipped along with their subtrees.
        /// </summary>
        private void GetChaildItems(List<RestMenu> lstRestDetails, ref List<RestMenu> lstOrderRestMenus, int iChaildId, int iLevel, int iType)
        {
            try
            {
                string sName = string.Empty;
                if (iLevel == 0)
                {
                    sName = "   ";
                }
                else if (iLevel == 1)
                {
                    sName = "        ";
                }

                // The loop runs only when the menu has at least one child, of any type; the Type
                // filter is applied inside the loop.
                if (lstRestDetails != null && lstRestDetails.Where(p => p.ParentId == iChaildId).Count() >= 1 && lstRestDetails.Where(p => p.ParentId == iChaildId) != null)
                {
                    try
                    {
                        // ToArray takes a snapshot of the matching children before the loop
                        // starts.
                        foreach (RestMenu res in lstRestDetails.Where(p => p.ParentId == iChaildId && p.Type == iType).ToArray())
                        {
                            // New RestMenu objects are added, so the indented names never change
                            // the entries in the source list.
                            lstOrderRestMenus.Add(new RestMenu
                            {
                                RestMenuId = res.RestMenuId,
                                MenuTemplatId = res.MenuTemplatId,
                                Group = res.Group,
                                ParentId = res.ParentId,
                                Name = sName + res.Name,
                                Type = res.Type,
                                Sequence = res.Sequence
                            });

                            // Recursing here, before the next sibling, puts each item's children
                            // right under it in the flat list.
                            GetChaildItems(lstRestDetails, ref lstOrderRestMenus, res.RestMenuId, 1, 2);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// To get all PrinterConfiguration
        /// </summary>
        public void GetGridData()
        {
            try
            {                
                // Display names here are compared as strings in cmbPrintTypes_SelectionChanged, so
                // renaming one changes which fields are cleared there.
                m_lstPrintTypes = new List<IdNamePair>();
                m_lstPrintTypes.Add(new IdNamePair { ID = (int)PrinterConfigType.New, Name = "New" });
                m_lstPrintTypes.Add(new IdNamePair { ID = (int)PrinterConfigType.ProductionOrder, Name = "Order" });
                m_lstPrintTypes.Add(new IdNamePair { ID = (int)PrinterConfigType.ProductionOrderVoid, Name = "Void" });
                m_lstPrintTypes.Add(new IdNamePair { ID = (int)PrinterConfigType.Bill, Name = "Bill" });
                m_lstPrintTypes.Add(new IdNamePair { ID = (int)PrinterConfigType.BillSettelment, Name = "Bill Settlement" });

                m_lstOrderType = new List<IdNamePair>();

                m_lstOrderType.Add(new IdNamePair { ID = Convert.ToInt32(OrderType.POSORDER), Name = Convert.ToString(OrderType.POSORDER)});
                m_lstOrderType.Add(new IdNamePair { ID = Convert.ToInt32(OrderType.POSBILL), Name = Convert.ToString(OrderType.POSBILL)});
                m_lstOrderType.Add(new IdNamePair { ID = Convert.ToInt32(OrderType.RESTOTAKEAWAY), Name = Convert.ToString(OrderType.RESTOTAKEAWAY)});
                m_lstOrderType.Add(new IdNamePair { ID = Convert.ToInt32(OrderType.RESTOTABLES), Name = Convert.ToString(OrderType.RESTOTABLES) });
                m_lstOrderType.Add(new IdNamePair { ID = Convert.ToInt32(OrderType.RESTOHOMEDELIVERY), Name = Convert.ToString(OrderType.RESTOHOMEDELIVERY) });
                m_lstOrderType.Add(new IdNamePair { ID = Convert.ToInt32(OrderType.RESTODELIVERYCOLLECTION), Name = Convert.ToString(OrderType.RESTODELIVERYCOLLECTION) });
                m_lstOrderType.Add(new IdNamePair { ID = Convert.ToInt32(OrderType.AGGREGATORS), Name = Convert.ToString(OrderType.AGGREGATORS) });
                m_lstOrderType.Add(new IdNamePair { ID = Convert.ToInt32(OrderType.ONLINEORDERING), Name = Convert.ToString(OrderType.ONLINEORDERING) });
                m_lstOrderType.Add(new IdNamePair { ID = Convert.ToInt32(OrderType.ACCOUNTORDER), Name = Convert.ToString(OrderType.ACCOUNTORDER) });

                // Reset before the call, so a load that returns no data leaves the grid empty
                // rather than showing stale rows.
                m_lstPCDtls = new ObservableCollection<PrinterConfig>();
                Dictionary<int, object> dicResults = new Dictionary<int, object>();
                
                List<RestMenu> lstMenus = new List<RestMenu>();
                List<RestMenu> lstRestMenus = new List<RestMenu>();
               
                // The service returns a Dictionary keyed 1 to 3: key 1 holds a PrinterConfigHeader
                // with the rows and the consolidate flag, key 2 the flat RestMenu list, and key 3
                // the template list.
                Output op = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetAllPrinterConfigurations);

                // A non-empty Message means the call failed; the method returns before the grid is
                // rebound.
                if (op.Message != string.Empty)
                {
                    MessageBox.Show(op.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                if (op.ReturnData != null)
                {
                    dicResults = (Dictionary<int, object>)op.ReturnData;
                    List<PrinterConfig> lstPCS = null;
                    
                    foreach (KeyValuePair<int, object> Kpair in dicResults)
                    {
                        if (Kpair.Key == 1)
                        {
                            lstPCS = ((PrinterConfigHeader)Kpair.Value).lstPrinterConfig;
                            chkConsAllItems.IsChecked = ((PrinterConfigHeader)Kpair.Value).bConsAllItems;
                        }                        
                        else if (Kpair.Key == 2)
                        {
                            lstMenus = (List<RestMenu>)Kpair.Value;
                        }
                        else if(Kpair.Key == 3)
                        {
                            m_lstTemplates = (List<IdNamePair>)Kpair.Value;
                        }
                    }

                    // With zero or one menu entry the flattening is skipped and m_lstRestMenus
                    // keeps its previous value.
                    if (lstMenus != null && lstMenus.Count > 1)
                    {
                        // A blank entry with id -1 and type -1 heads the list, so a category can
                        // be cleared by picking it.
                        lstRestMenus.Add(new RestMenu { RestMenuId = -1, Name = string.Empty,Type = -1 });

                        // Each category is added unindented and followed at once by its subtree,
                        // giving a list such as Drinks, '   Hot', '        Tea', Food.
                        foreach (RestMenu res in lstMenus.Where(p => p.Type ==(int)RestMenuType.Category).ToArray())
                        {
                            lstRestMenus.Add(new RestMenu
                            {
                                RestMenuId = res.RestMenuId,
                                MenuTemplatId = res.MenuTemplatId,
                                Group = res.Group,
                                ParentId = res.ParentId,
                                Name = res.Name,
                                Type = res.Type,
                                Sequence = res.Sequence
                            });

                            GetChaildItems(lstMenus, ref lstRestMenus,res.RestMenuId,0,1);
                        }
                        
                        m_lstRestMenus = lstRestMenus;

                    }

                    // The constructor throws if lstPCS is null, that is when key 1 was absent; the
                    // outer catch then shows the message.
                    m_lstPCDtls = new ObservableCollection<PrinterConfig>(lstPCS);                    
                }

                // Binding only after the collection is built means the grid sees the complete set
                // of rows in one change.
                grdPC.ItemsSource = m_lstPCDtls;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// To set primary printer/alternate printer
        /// </summary>
        /// <param name="objPCS"></param>
        /// <param name="strPrinterName"></param>
        private void TestPrint(PrinterConfig objPCS, string strPrinterName)
        {
            // Writes a fixed line of text to a temp file and prints it on strPrinterName,
            // recording "ok" or "fail" text from resources in the row's PrinterStatus.
            // PrintDocument.Print runs the PrintPage handler before returning, so the reader stays
            // open for the whole job and is closed afterwards. Exceptions thrown inside
            // PrintTextFileHandler are handled there, so this catch sees failures from file setup,
            // printer selection and Print itself.
            try
            {
                    if(objPCS != null)
                {
                    string filePath = System.IO.Path.GetTempFileName();
                    // FileMode.Open works because GetTempFileName has already created the empty
                    // file.
                    using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Write, FileShare.None))
                    {
                        // UTF8Encoding(true) asks for a byte order mark, but GetBytes returns only
                        // the encoded text, so the file holds just the sentence.
                        Byte[] info = new UTF8Encoding(true).GetBytes("This is some text in the file.");
                        fs.Write(info, 0, info.Length);
                    }

                    // Kept in a field because PrintTextFileHandler has no other way to reach the
                    // file.
                    reader = new System.IO.StreamReader(filePath);
                    PrintDocument pd = new PrintDocument { PrinterSettings = { PrinterName = strPrinterName } };

                    pd.PrintPage += new PrintPageEventHandler(PrintTextFileHandler);
                    pd.Print();

                    // IndexOf finds the row by reference, so objPCS must still be in m_lstPCDtls;
                    // each call overwrites the status, so the last printer tried decides what the
                    // row shows.
                    m_lstPCDtls[m_lstPCDtls.IndexOf(objPCS)].PrinterStatus = GlobalPref.GetResourceValueResx("ok_print").ToString();                   
                    reader.Close();
                }
            }
            catch (Exception)
            {
                m_lstPCDtls[m_lstPCDtls.IndexOf(objPCS)].PrinterStatus = GlobalPref.GetResourceValueResx("fail_print").ToString();                
                reader.Close();
                // Tells btnOk_Click to go on to the alternate and duplicate printers.
                m_bCheckAlternatePrinter = true;
            }
        }        
        #endregion


        #region Events
       
        /// <summary>
        /// OK button event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Tests the printers of the selected row in turn: primary first, then alternate and
            // duplicate when the primary is missing or a test failed. Because the flag is only
            // ever set, never cleared between attempts, once the primary fails both the alternate
            // and the duplicate are tried. For example, a failed primary and a working alternate
            // still lead to a test on the duplicate, and the row ends with that last result.
            try
            {
                PrinterConfig objPCS = grdPC.SelectedItem as PrinterConfig;

                if (objPCS != null)
                {
                    // Cleared so a failure from an earlier click does not trigger the fallback
                    // printers.
                    m_bCheckAlternatePrinter = false;
                    if (objPCS.PrinterName != null && objPCS.PrinterName != string.Empty)
                    {
                        TestPrint(objPCS, objPCS.PrinterName);
                    }

                    // The flag can be set here by the primary's failure; in the next block it can
                    // also have been set by the alternate's failure.
                    if (m_bCheckAlternatePrinter || string.IsNullOrEmpty(objPCS.PrinterName))
                    {
                        if (!string.IsNullOrEmpty(objPCS.AltPrinterName))
                        {
                            TestPrint(objPCS, objPCS.AltPrinterName);
                        }
                    }

                    if (m_bCheckAlternatePrinter || string.IsNullOrEmpty(objPCS.PrinterName))
                    {
                        if (!string.IsNullOrEmpty(objPCS.DupPrinterName))
                        {
                            TestPrint(objPCS, objPCS.DupPrinterName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// To set alternate printers list
        /// </summary>
        private void GetNetworkPrinters()
        {
            // Win32_Printer through WMI lists the printers this machine knows about, including
            // connected network printers.
            try
            {
                m_lstPrinterTypes = new List<IdNamePair>();
                int i = 0;

                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Printer");
                ManagementObjectCollection col = searcher.Get();

                // Blank first entry so the printer columns can be left empty.
                m_lstPrinterTypes.Add(new IdNamePair { ID = 0, Name = "" });

                foreach (ManagementObject strName in col)
                {
                    // Each printer's ID is a running index from zero in the order WMI returns
                    // them; the Name is the printer name PrintDocument expects.
                    m_lstPrinterTypes.Add(new IdNamePair { ID = i, Name = strName["Name"].ToString() });
                    i++;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Save Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Sends every kept row, the consolidate flag and the comma-joined delete ids to
            // SetPrinterConfig, then reloads from the server on success so the grid shows saved
            // ids and values.
            try
            {
                PrinterConfigHeader PrintConfgigHeader = new PrinterConfigHeader();

                List<PrinterConfig> lstPCS = new List<PrinterConfig>();

                if (m_lstPCDtls != null && m_lstPCDtls.Count>0)
                {
                    lstPCS = m_lstPCDtls.ToList<PrinterConfig>();
                }

                if (lstPCS != null && lstPCS.Count > 0)
                {
                   // TypeId >= 0 drops the placeholder row that grdPC_CurrentCellChanged adds with
                   // TypeId -1, and rows with neither a primary nor an alternate printer name are
                   // left out as well.
                   lstPCS= lstPCS.Where(p => p.TypeId >= 0 && ( p.PrinterName != null || p.AltPrinterName != null)).ToList<PrinterConfig>();
                }

                // IsChecked is nullable; comparing with true maps both false and the indeterminate
                // null to false.
                PrintConfgigHeader.bConsAllItems = chkConsAllItems.IsChecked == true ? true : false;
                PrintConfgigHeader.lstPrinterConfig = lstPCS;

                // For ids 3 and 7 the second argument is "3,7"; an empty list gives an empty
                // string.
                Output op = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.SetPrinterConfig,
                                                        PrintConfgigHeader, string.Join(",", m_lstDeltedRecords.Select(p => p.ToString()).ToArray()));
                if (op.Message != string.Empty)
                {
                    MessageBox.Show(op.Message,
                          GlobalPref.GetResourceValueResx("grdMessage").ToString(),
                          MessageBoxButton.OK,
                          MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgPrintConfigSuccess").ToString(), GlobalPref.GetResourceValueResx("wndPrinterConfig").ToString(),
                          MessageBoxButton.OK,
                          MessageBoxImage.Information);
                    // Replaces m_lstPCDtls and rebinds the grid, dropping local edits and
                    // placeholder rows.
                    GetGridData();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// To close the tab item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    // The control expects to be the content of an FMDITabItem hosted in an
                    // FMDITab; any other parent makes a cast throw, and the inner catch shows that
                    // message.
                    FMDITabItem tabItmBrowser = (FMDITabItem)this.Parent;
                    FMDITab ftmItem = (FMDITab)((FMDITabItem)this.Parent).Parent;
                    ftmItem.RemoveTabItem(tabItmBrowser);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                            MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// To validate cell of grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdPC_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Stops editing of the Menus and Item columns on New, Bill and Bill Settlement rows,
            // which take no category or item. Columns are matched by header text, so renaming a
            // header in the XAML turns this check off for that column.
            try
            {
                PrinterConfig objPCS = e.Row.DataContext as PrinterConfig;

                if (objPCS != null)
                {
                    if (((objPCS.TypeId == (int)PrinterConfigType.BillSettelment || objPCS.TypeId == (int)PrinterConfigType.Bill || objPCS.TypeId == (int)PrinterConfigType.New )
                                                         && e.Column.Header.ToString() == "Menus"))
                    {
                        e.Cancel = true;
                    }

                    if (((objPCS.TypeId == (int)PrinterConfigType.BillSettelment || objPCS.TypeId == (int)PrinterConfigType.Bill || objPCS.TypeId == (int)PrinterConfigType.New)
                                                         && e.Column.Header.ToString() == "Item"))
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// To print a file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ppeArgs"></param>
        void PrintTextFileHandler(object sender, PrintPageEventArgs ppeArgs)
        {
            try
            {
                // Lines per page is the margin height over the font's line height, both in the
                // Graphics units. For a 900-unit margin and a 16-unit line, 900 / 16 = 56.25, and
                // count < 56.25 lets counts 0 to 56 through, so up to 57 lines are drawn.
                verdana10Font = new System.Drawing.Font("Verdana", 10);

                System.Drawing.Graphics g = ppeArgs.Graphics;
                float linesPerPage = 0;
                float yPos = 0;
                int count = 0;
                float leftMargin = ppeArgs.MarginBounds.Left;
                float topMargin = ppeArgs.MarginBounds.Top;
                string line = null;

                // Calculate the number of lines per page.
                linesPerPage = ppeArgs.MarginBounds.Height / verdana10Font.GetHeight(g);
                // count is tested first, so once the page is full ReadLine is skipped and line
                // keeps the last line drawn; line becomes null only when the reader runs out.
                while (count < linesPerPage && ((line = reader.ReadLine()) != null))
                {
                    // Each line sits one line height below the last, starting at the top margin.
                    yPos = topMargin + (count * verdana10Font.GetHeight(g));
                    g.DrawString(line, verdana10Font, System.Drawing.Brushes.Black,
                                 leftMargin, yPos, new System.Drawing.StringFormat());
                    count++;
                }

                // If more lines exist, print another page.
                if (line != null)
                    ppeArgs.HasMorePages = true;
                else
                    ppeArgs.HasMorePages = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// To validate the cell sections(Printer,category,menu)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the picked menu entry's id as the row's category. Picking a top-level
            // category is refused with a message, and the row's category is reset to -1 and blank.
            // The selected RestMenu object itself is also blanked, so any list holding that object
            // now shows it with an empty name and id -1 until GetGridData rebuilds the menu list.
            try
            {
                PrinterConfig objPCS = grdPC.CurrentItem as PrinterConfig;
              
                if (sender != null)
                {
                    RestMenu res = (sender as ComboBox).SelectedItem as RestMenu;

                    if (res != null)
                    {
                        objPCS.CategoryId = res.RestMenuId;

                        // Only entries below a category, such as the indented ones built by
                        // GetChaildItems, may be chosen.
                        if (res.Type == (int)RestMenuType.Category)
                        {
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgNoCategory").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(),
                                                    MessageBoxButton.OK, MessageBoxImage.Information);
                            objPCS.CategoryName = string.Empty;
                            objPCS.CategoryId = -1;
                             res.Name = string.Empty;                               
                            res.RestMenuId = -1;
                        }
                    }
                }

                if (objPCS != null)
                {                   
                    // Category and item are exclusive: after a pick in Menus an existing item is
                    // cleared, and after a pick in Item an existing category is cleared, so each
                    // row routes by one or the other.
                    switch (grdPC.CurrentCell.Column.Header.ToString())
                    {
                        case "Menus":
                            if (objPCS.CategoryId > 0 && objPCS.ItemId != 0 && objPCS.ItemName != string.Empty)
                            {
                                objPCS.ItemName = string.Empty;
                                objPCS.ItemId = 0;
                            }
                            break;

                        case "Item":
                            if (objPCS.ItemId > 0 && objPCS.CategoryId != 0 && objPCS.CategoryName != string.Empty)
                            {
                                objPCS.CategoryId = 0;
                                objPCS.CategoryName = string.Empty;
                            }
                            break;

                        default:
                            break;
                    }
                }              
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }
        

        /// <summary>
        /// to select the printer from the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="o"></param>
        private void optCategory_SelectedIDChanged(object sender, OptionArgs o)
        {
            // Applies the same category-or-item rule as cmbCategory_SelectionChanged when the
            // option control's selection changes, without storing an id itself.
            try
            {
                PrinterConfig objPCS = grdPC.CurrentItem as PrinterConfig;

                if (objPCS != null)
                {
                    switch (grdPC.CurrentCell.Column.Header.ToString())
                    {
                        case "Menus":
                            if (objPCS.CategoryId > 0 && objPCS.ItemId != 0 && objPCS.ItemName != string.Empty)
                            {
                                objPCS.ItemName = string.Empty;
                                objPCS.ItemId = 0;
                            }
                            break;

                        case "Item":
                            if (objPCS.ItemId > 0 && objPCS.CategoryId != 0 && objPCS.CategoryName != string.Empty)
                            {
                                objPCS.CategoryId = 0;
                                objPCS.CategoryName = string.Empty;
                            }
                            break;

                        default:
                            break;
                    }
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// To disable the delete press option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdPC_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Stops the grid's own row delete, so rows are removed only through btnDelete_Click,
            // which also deletes saved rows on the server.
            if (e.Key == Key.Delete)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// To check for duplication
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdPC_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Rejects a row that repeats another row's print type and category in the same
            // section, and blanks the edited row's type, category and section. The compared set
            // holds only rows with type, category and section names filled in. The edited row is
            // counted too when it is in that set, so the check asks for more than one match: two
            // rows both Order, category 12, section Bar give a count of 2 and the edit is undone.
            try
            {
                string sHeader = e.Column.Header as string;

                // Only edits to these three columns can create a duplicate, so other columns skip
                // the check.
                if (sHeader == "Type" || sHeader == "Menus" || sHeader == "Section")
                {
                    PrinterConfig objPCS = e.Row.DataContext as PrinterConfig;

                    List<PrinterConfig> lstPCDtlss = m_lstPCDtls.Where(p => p.TypeItem != null && p.CategoryName != null && p.SectionName != null).ToList<PrinterConfig>(); 

                    if (objPCS.TypeItem != string.Empty && objPCS.CategoryName != string.Empty &&
                        lstPCDtlss.Where(p => p.TypeItem == objPCS.TypeItem && p.CategoryId == objPCS.CategoryId 
                                             && (p.SectionName == objPCS.SectionName || p.SectionName == null)).Count() > 1)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgDuplicate").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(),
                                                            MessageBoxButton.OK, MessageBoxImage.Information);
                        objPCS.SectionName = null;
                        objPCS.SectionId = 0;
                        objPCS.TypeItem = null;
                        objPCS.TypeId = 0;
                        objPCS.CategoryName = null;
                        objPCS.CategoryId = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }

        private void grdPC_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // Keeps a blank row at the end of the grid: when no row is left with an empty
                // print type, a new placeholder with TypeId -1 is added for the user to fill in.
                List<PrinterConfig> lstPCD = grdPC.ItemsSource.OfType<PrinterConfig>().ToList<PrinterConfig>().FindAll(p => p.TypeItem == null);

                if (lstPCD == null || lstPCD.Count <= 0)
                {
                    m_lstPCDtls.Add(new PrinterConfig { TypeId = -1 });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }
        #endregion

        /// <summary>
        /// To set selected printer type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbPrintTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears fields that do not apply to the chosen print type, matched by the display
            // names built in GetGridData. Order and Void clear the section; Bill, Void and New
            // clear item and category; Void therefore clears all three, and Bill Settlement clears
            // nothing. The chosen ID is then cast to PrinterType and stored on the selected row.
            try
            {
                if (sender != null )
                {
                    ComboBox cmb = sender as ComboBox;

                    if (cmb.SelectedItem != null)
                    {
                        if ((cmb.SelectedItem as IdNamePair).Name == "Order" || (cmb.SelectedItem as IdNamePair).Name == "Void")
                        {                         
                            (grdPC.SelectedItem as PrinterConfig).SectionId = 0;
                            (grdPC.SelectedItem as PrinterConfig).SectionName = string.Empty;
                        }

                        if ((cmb.SelectedItem as IdNamePair).Name == "Bill" || (cmb.SelectedItem as IdNamePair).Name == "Void" || (cmb.SelectedItem as IdNamePair).Name == "New")
                        {
                            (grdPC.SelectedItem as PrinterConfig).ItemId = 0;
                            (grdPC.SelectedItem as PrinterConfig).ItemName = string.Empty;
                            (grdPC.SelectedItem as PrinterConfig).CategoryId = 0;
                            (grdPC.SelectedItem as PrinterConfig).CategoryName = string.Empty;
                        }

                        (grdPC.SelectedItem as PrinterConfig).PrinterTypeId = (PrinterType)(cmb.SelectedItem as IdNamePair).ID;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// To delete the grid cell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected row after confirmation. Rows with a PrinterConfigId above zero
            // already exist on the server and are deleted there at once. Rows never saved have no
            // id and are only removed from the grid.
            if (grdPC.SelectedItem == null)
            {
                MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectRecord").ToString(), GlobalPref.GetResourceValueResx("wndPrinterConfig").ToString(),
                         MessageBoxButton.OK,
                         MessageBoxImage.Information);
                return;
            }

            PrinterConfig objSelectedItem = grdPC.SelectedItem as PrinterConfig;
            if (objSelectedItem != null)
            {
                if (MessageBox.Show(GlobalPref.GetResourceValueResx("msgDelQ").ToString(), GlobalPref.GetResourceValueResx("wndPrinterConfig").ToString(),
                         MessageBoxButton.OKCancel,
                         MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    if (objSelectedItem.PrinterConfigId > 0)
                    {
                        Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.DeletePrinterConfig,
                                                        objSelectedItem.PrinterConfigId);
                    }

                    // Removing from the bound ObservableCollection takes the row out of the grid
                    // at once.
                    m_lstPCDtls.Remove(objSelectedItem);

                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgDelSucces").ToString(), GlobalPref.GetResourceValueResx("wndPrinterConfig").ToString(),
                         MessageBoxButton.OK,
                         MessageBoxImage.Information);                    
                }
            }
        }

        /// <summary>
        /// Selctes the template for the order.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the id of the picked template, from the list loaded under key 3, into the
            // current row's TemplateId.
            try
            {
                PrinterConfig objPCS = grdPC.CurrentItem as PrinterConfig;

                if (sender != null)
                {
                    IdNamePair objIdName = (sender as ComboBox).SelectedItem as IdNamePair;

                    if (objIdName != null)
                    {
                        objPCS.TemplateId = objIdName.ID;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK,
                                        MessageBoxImage.Error);
            }
        }
    }
}
