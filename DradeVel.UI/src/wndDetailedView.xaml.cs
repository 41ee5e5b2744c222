/*
 * Shows two lists of GST report rows for one vendor in two read-only grids, and can email a PDF
 * built from both lists. The constructor stores the lists and context strings in fields, builds
 * the ribbon and grid columns, collapses the group box whose list is empty, then calls BindData.
 * BindData fills the header text boxes from the first row of each list and adds one grid row per
 * report row. The Notify button goes through RBTabDetailedView_OnClick to SendNotify, which copies
 * both lists into GSTRFields, asks for a recipient through wndNotifyData, writes a PDF under the
 * application folder and hands the file to objBLG2.SendingEmail. Every handler catches its own
 * exceptions, shows a message box and appends a line to the UI log file.
 */
using System;
using System.IO;
using System.Data;
using FControls;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using DradeVel.BL;


namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndDetailedView.xaml
    /// </summary>
    public partial class wndDetailedView : FControls.FPopupWindow
    {
        BL_DateTime objBLDatetime = new BL_DateTime();
        /// <summary>
        /// Rows shown in fgGSTData and sent as GSTList by SendNotify. The constructor replaces this
        /// empty list with the caller's list reference, so the caller and this window share the
        /// same list object.
        /// </summary>
        List<DradeVel.DataStructs.GSTR2Report> lstGST2A = new List<DradeVel.DataStructs.GSTR2Report>();
        /// <summary>
        /// Rows shown in fgFocusData and sent as FocusList by SendNotify. The constructor replaces
        /// this list with the caller's reference. When this list has rows, SendNotify takes the
        /// vendor name, file name and default address from it before it looks at lstGST2A.
        /// </summary>
        List<DradeVel.DataStructs.GSTR2Report> lstGFFocus = new List<DradeVel.DataStructs.GSTR2Report>();
        /// <summary>
        /// Business-layer object that SendNotify calls to email the generated PDF.
        /// </summary>
        BLGSTR2 objBLG2 = new BLGSTR2();
        /// <summary>
        /// GeneratePDF and SendingEmail fill this by ref. SendNotify uses it as the error text to
        /// show, and tests whether it is empty to pick between that text and a generic message.
        /// </summary>
        string sError = string.Empty;
        /// <summary>
        /// Name of the grid the caller selected. SendNotify turns three known grid names into
        /// report titles and passes any other value through unchanged.
        /// </summary>
        string stabGridName = string.Empty;
        /// <summary>
        /// Vendor name from the caller. BindData writes it into txtGSTVendorName last, so it
        /// replaces whatever name the GST rows supplied.
        /// </summary>
        string sDetailedViewVendor = string.Empty;
        /// <summary>
        /// Company name passed to the PDF and mail calls. SendNotify stops with an error message
        /// when this is blank or whitespace.
        /// </summary>
        string sCompName = string.Empty;

        public wndDetailedView(List<DradeVel.DataStructs.GSTR2Report> lstGSTR2A, List<DradeVel.DataStructs.GSTR2Report> lstGSTFocus, string sVendor, string sSelectedGridData, string sCompanyName, bool bMatchedGrid, int iFormType = 0 )
        {
            InitializeComponent();
            InitializeRibbon();

            // Only 0, the default, gives the GSTR-2A caption. Any other value, such as 1, labels
            // the same group box as counter-party data.
            if(iFormType == 0)
            {
                grpGSTR2A.Header = " GSTR-2A Data";
            }
            else
            {
                grpGSTR2A.Header = "Counter Party Data";
            }
            // Both lists must be non-null. The Count() calls below throw on a null list, and the
            // constructor has no catch.
            lstGST2A = lstGSTR2A;
            lstGFFocus = lstGSTFocus;
            stabGridName = sSelectedGridData;
            sDetailedViewVendor = sVendor;
            sCompName = sCompanyName;

            // Builds the columns before binding. BindData rebuilds them as well, so the window can
            // also be refreshed by calling BindData alone.
            CreateReportColumnsforDataGridView(fgFocusData);
            CreateReportColumnsforDataGridView(fgGSTData);
            // PreviewKeyDown is a tunnelling event, so Escape reaches HandleKeys before a focused
            // grid or text box can handle it.
            this.PreviewKeyDown += new KeyEventHandler(HandleKeys);

            // The first matching branch wins. If both lists are empty, only the GSTR-2A group
            // collapses and the accounts group stays visible with no rows. In either collapse case
            // the detail area shrinks to 400 so that the single remaining group fills it.
            if (lstGST2A.Count() > 0 && lstGFFocus.Count() > 0)
            {

            }
            else if (lstGST2A.Count() <= 0 )
            {
                grpGSTR2A.Visibility = Visibility.Collapsed;
                DetailedView.Height = 400;
            }
            else if(lstGFFocus.Count() <= 0 )
            {
                grpFocus.Visibility = Visibility.Collapsed;
                DetailedView.Height = 400;
            }

            // Fills the text boxes and grids from the lists stored above. This must come after the
            // field assignments.
            BindData();
        }

        #region Form level events

        /// <summary>
        /// Closes the window on Escape and ignores every other key.
        /// </summary>
        void HandleKeys(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Dispatches ribbon clicks by the button's Name, which InitializeRibbon sets. Unknown
        /// names do nothing. A sender that is not an FButton leaves objFButton null, so the switch
        /// throws, and the catch below shows and logs the error.
        /// </summary>
        private void RBTabDetailedView_OnClick(object sender, MouseEventArgs e)
        {
            try
            {
                FButton objFButton = sender as FButton;
                switch (objFButton.Name)
                {
                    case "btnNotify":
                        SendNotify();
                        break;
                    case "btnClose":
                        Close();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception oEx)
            {
                FMessageBox.Show(oEx.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndDetailedView] RBTabDetailedView_OnClick : " + oEx.Message.ToString());
            }
        }

        /// <summary>
        /// Builds one "Detailed View" tab with a Notify group and a Close group, one button in
        /// each. It then turns the ribbon into a toolbar and sets its title.
        /// </summary>
        private void InitializeRibbon()
        {
            try
            {
                int iTabId = 0;
                int iGroupId = 0;

                iTabId = RBTabDetailedView.AddTab("Detailed View");

                iGroupId = RBTabDetailedView.AddGroup("Notify", 1, 1, false, iTabId);
                // The name "btnNotify" must match the case label in RBTabDetailedView_OnClick, or
                // clicking the button does nothing.
                RBTabDetailedView.AddImageandTextButton("Notify", "btnNotify", iGroupId, "/DradeVel.BL;component/Images/Notify.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTabId);

                iGroupId = RBTabDetailedView.AddGroup("Close", 1, 2, false, iTabId);
                // "btnClose" must likewise match the switch in RBTabDetailedView_OnClick.
                RBTabDetailedView.AddImageandTextButton("Close", "btnClose", iGroupId, "/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.ImageAboveText, false, false, iTabId);

                RBTabDetailedView.ConvertToToolBar();
                RBTabDetailedView.Title = "  " + "Detailed View";
            }
            catch (Exception oEx)
            {
                FMessageBox.Show(oEx.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndDetailedView] InitializeRibbon : " + oEx.Message.ToString());
            }
        }

        #endregion

        #region grid Events
        /// <summary>
        /// Defines the ten column layout shared by both grids. The visible column names must match
        /// the names that BindDGVDetialdView passes to SetCellText. A mismatched name leaves that
        /// column blank or makes the call fail inside the bind's catch.
        /// </summary>
        private void CreateReportColumnsforDataGridView(FGrid dataGrdiView)
        {
            try
            {
                dataGrdiView.Columns.Clear();
                if (dataGrdiView.GridRows > 0)
                {
                    dataGrdiView.Columns.Clear();
                }

                GridColumnDetails oGCD = null;
                // The iSId, Item and HSNSAC columns are hidden, and BindDGVDetialdView never
                // writes them. They exist only as part of the layout.
                oGCD = new GridColumnDetails() { HeaderText = "iSId", DataPropertyname = "iSId", Name = "iSId", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Character, ReadOnly = true, Hidden = true, Width = 20 };
                dataGrdiView.AddColumnToGrid(oGCD);

                oGCD = new GridColumnDetails() { HeaderText = "Item Name", DataPropertyname = "Item", Name = "Item", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Character, ReadOnly = true, Hidden = true, Width = 140 };
                dataGrdiView.AddColumnToGrid(oGCD);

                oGCD = new GridColumnDetails() { HeaderText = "HSN/SAC Code", DataPropertyname = "HSNSAC", Name = "HSNSAC", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Character, ReadOnly = true, Hidden = true, Width = 100 };
                dataGrdiView.AddColumnToGrid(oGCD);

                // The remaining seven columns are right-aligned and numeric. They are filled with
                // two-decimal text by BindDGVDetialdView.
                oGCD = new GridColumnDetails() { HeaderText = "Rate", DataPropertyname = "Rate", Name = "Rate", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Numeric, ReadOnly = true, Hidden = false, Width = 100 };
                dataGrdiView.AddColumnToGrid(oGCD);

                oGCD = new GridColumnDetails() { HeaderText = "Inv Value", DataPropertyname = "InvValue", Name = "InvValue", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Numeric, ReadOnly = true, Hidden = false, Width = 100 };
                dataGrdiView.AddColumnToGrid(oGCD);

                oGCD = new GridColumnDetails() { HeaderText = "Taxable Value", DataPropertyname = "TaxableValue", Name = "TaxableValue", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Numeric, ReadOnly = true, Hidden = false, Width = 100 };
                dataGrdiView.AddColumnToGrid(oGCD);

                oGCD = new GridColumnDetails() { HeaderText = "CGST", DataPropertyname = "CGST", Name = "CGST", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Numeric, ReadOnly = true, Hidden = false, Width = 100 };
                dataGrdiView.AddColumnToGrid(oGCD);

                oGCD = new GridColumnDetails() { HeaderText = "SGST", DataPropertyname = "SGST", Name = "SGST", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Numeric, ReadOnly = true, Hidden = false, Width = 100 };
                dataGrdiView.AddColumnToGrid(oGCD);

                oGCD = new GridColumnDetails() { HeaderText = "IGST", DataPropertyname = "IGST", Name = "IGST", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Numeric, ReadOnly = true, Hidden = false, Width = 100 };
                dataGrdiView.AddColumnToGrid(oGCD);

                oGCD = new GridColumnDetails() { HeaderText = "Cess", DataPropertyname = "Cess", Name = "Cess", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Numeric, ReadOnly = true, Hidden = false, Width = 100 };
                dataGrdiView.AddColumnToGrid(oGCD);

                dataGrdiView.AllowUserToAddRows = false;
                dataGrdiView.AllowUserToDeleteRows = true;
                dataGrdiView.CellSelection = true;
                dataGrdiView.RowHeaderVisible = true;
                dataGrdiView.ShowSerialNumber = true;
                dataGrdiView.ShowCheckBox = true;

                // Resets the grid to a single row and rebinds, so each call starts from the same
                // layout before rows are added.
                dataGrdiView.GridRows = 1;
                dataGrdiView.DataBind();

            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndDetailedView] CreateReportColumnsforDataGridView : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Clears every header text box, rebuilds both grids' columns, then refills each grid only
        /// from a list that has rows. The caller's vendor name is written last.
        /// </summary>
        void BindData()
        {
            try
            {
                txtFVNo.Clear();
                txtFVDate.Clear();
                txtFBillNo.Clear();
                txtFBillDate.Clear();
                txtFGSTIN.Clear();
                txtFVendorName.Clear();

                txtFBillNo.Clear();
                txtFBillDate.Clear();

                txtGSTGSTIN.Clear();
                txtGSTVendorName.Clear();
                txtGSTBillNo.Clear();
                txtGSTBillDate.Clear();

                CreateReportColumnsforDataGridView(fgFocusData);
                CreateReportColumnsforDataGridView(fgGSTData);

                // The Count guards are required because BindDGVDetialdView reads element 0 without
                // checking. With an empty list it would raise an index error, which would be
                // caught and shown as a message box.
                if (lstGST2A.Count > 0)
                    BindDGVDetialdView(lstGST2A, fgGSTData);

                if (lstGFFocus.Count > 0)
                    BindDGVDetialdView(lstGFFocus, fgFocusData);

                // Runs after binding, so it replaces the CustomerVendor value that
                // BindDGVDetialdView took from lstGST2A[0]. For example, a row vendor "A" and a
                // caller vendor "B" end up as "B".
                txtGSTVendorName.Text = sDetailedViewVendor;
            }
            catch (Exception oEx)
            {
                FMessageBox.Show(oEx.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndDetailedView] BindData : " + oEx.Message);
            }
        }

        /// <summary>
        /// Fills header text boxes from the first row, choosing the set of boxes by comparing FGV
        /// with the two grid references. It then writes seven numeric cells per row. The GST side
        /// has no voucher boxes, so its InvNo and InvDate go into the bill number and date boxes.
        /// </summary>
        void BindDGVDetialdView(List<DradeVel.DataStructs.GSTR2Report> lstGF, FGrid FGV)
        {
            try
            {
                if (FGV == fgFocusData)
                {
                    txtFVNo.Text = lstGF[0].InvNo;
                    txtFVDate.Text = lstGF[0].InvDate;
                    txtFBillNo.Text = lstGF[0].BillNo;
                    txtFBillDate.Text = lstGF[0].BillDate;
                    txtFGSTIN.Text = lstGF[0].GSTIN;
                    txtFVendorName.Text = lstGF[0].CustomerVendor;
                }
                else if(FGV == fgGSTData)
                {
                    txtGSTBillNo.Text = lstGF[0].InvNo;
                    txtGSTBillDate.Text = lstGF[0].InvDate;
                    txtGSTGSTIN.Text = lstGF[0].GSTIN;
                    txtGSTVendorName.Text = lstGF[0].CustomerVendor;
                }

                // Each value is formatted with "F02" and the invariant culture, giving exactly two
                // decimals and a dot separator whatever the user's locale. For example, 1234.5
                // becomes "1234.50" and 0.005 rounds to two places.
                for (int i = 0; i < lstGF.Count; i++)
                {
                    FGV.AddRowToGrid();

                    FGV.SetCellText(i, "Rate", lstGF[i].Rate.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                    FGV.SetCellText(i, "InvValue", lstGF[i].InvValue.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                    FGV.SetCellText(i, "TaxableValue", lstGF[i].TaxableValue.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                    FGV.SetCellText(i, "CGST", lstGF[i].CGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                    FGV.SetCellText(i, "SGST", lstGF[i].SGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                    FGV.SetCellText(i, "IGST", lstGF[i].IGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                    FGV.SetCellText(i, "Cess", lstGF[i].Cess.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndDetailedView] BindDGVDetialdView : " + ex.Message);
            }

        }

        #endregion

        private void DetailedView_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        #region GenerateationBind

        void SendNotify()
        {
            try
            {

                string path = System.IO.Path.GetTempPath();

                // The PDF folder comes from the application base directory. Later the code appends
                // "GSTR2 Upload" with no separator, so it relies on this path ending in one, which
                // BaseDirectory normally does.
                path = AppDomain.CurrentDomain.BaseDirectory.ToString();

                string VendorName = "";
                string Email = "";
                string FileName = "";
                string CompName = "";
                // Never reassigned below, so GeneratePDF receives true on both sending paths.
                bool IsFocus = true;

                string GridName = stabGridName;
                List<DradeVel.DataStructs.GSTR2Report> _FocusList = lstGFFocus;
                List<DradeVel.DataStructs.GSTR2Report> _GSTList = lstGST2A;
                // Turns the grid name into the report title used in the PDF and mail. For example,
                // "fgDAAccounts" becomes "Available in Accounts"; any unlisted name is used as it
                // is.
                if (GridName == "fgMismatchedData")
                {
                    GridName = "Mismatched";
                }
                else if (GridName == "fgDAAccounts")
                {
                    GridName = "Available in Accounts";
                }
                else if (GridName == "fgDNAAccounts")
                {
                    GridName = "Not Available in Accounts";
                }

                List<DradeVel.DataStructs.GSTRFields> FocusList = new List<DradeVel.DataStructs.GSTRFields>();
                // When the accounts list has rows, it sets the vendor name from txtFVendorName,
                // which holds row 0's CustomerVendor. The file name becomes vendor, space, GSTIN,
                // ".pdf", and the default address field is set to row 0's GSTIN. For example,
                // vendor "ABC" with GSTIN "G1" gives "ABC G1.pdf".
                if (_FocusList != null)
                {
                    if (_FocusList.Count() > 0)
                    {
                        VendorName = txtFVendorName.Text;
                        FileName = VendorName + " " + _FocusList[0].GSTIN + ".pdf";
                        Email = _FocusList[0].GSTIN;
                        for (int iCount = 0; iCount < _FocusList.Count; iCount++)
                        {
                            // Copies each row field by field. VType feeds VoucherType and VName
                            // feeds Vtype, so the two type fields are cross-named between the
                            // structs.
                            FocusList.Add(new DradeVel.DataStructs.GSTRFields()
                            {
                                VoucherType = _FocusList[iCount].VType,
                                Vtype = _FocusList[iCount].VName,
                                VNo = _FocusList[iCount].InvNo,
                                VDate = _FocusList[iCount].InvDate,
                                BillNo = _FocusList[iCount].BillNo,
                                BillDate = _FocusList[iCount].BillDate,
                                iTag = _FocusList[iCount].iTag,
                                GSTIN = _FocusList[iCount].GSTIN,
                                CustomerVendor = _FocusList[iCount].CustomerVendor,
                                BusinessType = _FocusList[iCount].BusinessType,
                                Item = _FocusList[iCount].Item,
                                HSNSAC = _FocusList[iCount].HSNSAC,
                                InvValue = _FocusList[iCount].InvValue,
                                TaxableValue = _FocusList[iCount].TaxableValue,
                                CGST = _FocusList[iCount].CGST,
                                SGST = _FocusList[iCount].SGST,
                                IGST = _FocusList[iCount].IGST,
                                Cess = _FocusList[iCount].Cess,
                                Rate = _FocusList[iCount].Rate,
                                Select = _FocusList[iCount].Select,
                                Flag = _FocusList[iCount].Flag,
                                sReferenceType = _FocusList[iCount].sReferenceType
                            });
                        }
                    }
                }

                List<DradeVel.DataStructs.GSTRFields> GSTList = new List<DradeVel.DataStructs.GSTRFields>();
                if (_GSTList != null)
                {
                    if (_GSTList.Count() > 0)
                    {
                        // Each of these three values is taken from the GST side only if the
                        // accounts side left it empty, so the accounts list takes precedence. If
                        // lstGFFocus is empty and lstGST2A has one row, all three come from
                        // txtGSTVendorName and lstGST2A[0].
                        if(string.IsNullOrEmpty(FileName))
                        {
                            VendorName = txtGSTVendorName.Text;
                            FileName = VendorName + " " + _GSTList[0].GSTIN + ".pdf";
                        }

                        if (string.IsNullOrEmpty(VendorName))
                        {
                            VendorName = txtGSTVendorName.Text;
                        }

                        if (string.IsNullOrEmpty(Email))
                        {
                            Email = _GSTList[0].GSTIN;
                        }

                        for (int iCount = 0; iCount < _GSTList.Count; iCount++)
                        {
                            // BillNo and BillDate reuse InvNo and InvDate for GST rows, matching
                            // how BindDGVDetialdView shows those rows' invoice fields in the bill
                            // boxes.
                            GSTList.Add(new DradeVel.DataStructs.GSTRFields()
                            {
                                VoucherType = _GSTList[iCount].VType,
                                Vtype = _GSTList[iCount].VName,
                                VNo = _GSTList[iCount].InvNo,
                                VDate = _GSTList[iCount].InvDate,
                                BillNo = _GSTList[iCount].InvNo,
                                BillDate = _GSTList[iCount].InvDate,
                                iTag = _GSTList[iCount].iTag,
                                GSTIN = _GSTList[iCount].GSTIN,
                                CustomerVendor = _GSTList[iCount].CustomerVendor,
                                BusinessType = _GSTList[iCount].BusinessType,
                                Item = _GSTList[iCount].Item,
                                HSNSAC = _GSTList[iCount].HSNSAC,
                                InvValue = _GSTList[iCount].InvValue,
                                TaxableValue = _GSTList[iCount].TaxableValue,
                                CGST = _GSTList[iCount].CGST,
                                SGST = _GSTList[iCount].SGST,
                                IGST = _GSTList[iCount].IGST,
                                Cess = _GSTList[iCount].Cess,
                                Rate = _GSTList[iCount].Rate,
                                Select = _GSTList[iCount].Select,
                                Flag = _GSTList[iCount].Flag,
                                sReferenceType = _GSTList[iCount].sReferenceType
                            });
                        }
                    }
                }

                // ShowDialog blocks until the dialog closes. Only then are its sEmailId and
                // bCustomerVendor read, prefilled from the VendorName and Email values worked out
                // above.
                wndNotifyData Data = new wndNotifyData(VendorName, Email, false);
                Data.ShowDialog();

                string Mail = Data.sEmailId;
                bool IsCustVend = Data.bCustomerVendor;

                CompName = sCompName;

                // Checked after the dialog, so the user has already answered it before a missing
                // company name stops the send.
                if (string.IsNullOrWhiteSpace(CompName))
                {
                    FMessageBox.Show("Company Name is not defined in the respective Tag.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The customer/vendor path needs both a vendor name and an address. It keeps the
                // file name chosen from the lists and reports an error for each missing value.
                if (IsCustVend == true)
                {
                        if (!string.IsNullOrWhiteSpace(VendorName))
                        {
                            if (!string.IsNullOrWhiteSpace(Mail))
                            {
                                path = path + "GSTR2 Upload";

                                PDFCreation objPDF = new PDFCreation();

                                bool IsPDFCreated;
                                // The using block sets a wait cursor and restores the cursor when
                                // it is disposed, which covers both the PDF generation and the
                                // mail call.
                                using (new OverrideCursor(Cursors.Wait))
                                {
                                    IsPDFCreated = objPDF.GeneratePDF(path, FileName, FocusList, GSTList, GridName, VendorName, CompName, IsFocus, ref sError);
                                    if (IsPDFCreated)
                                    {
                                        // The full file path is the folder plus a backslash plus
                                        // FileName. A true result means the mail was sent. A false
                                        // result shows sError if that has text, and otherwise
                                        // shows the no-address message.
                                        bool chk = objBLG2.SendingEmail(path + "\\" + FileName, Mail, CompName, GridName, ref sError);
                                        if (chk)
                                        {
                                            new OverrideCursor(Cursors.Arrow);
                                            FMessageBox.Show("Mail sent successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                        else if (sError != "")
                                        {
                                            new OverrideCursor(Cursors.Arrow);
                                            FMessageBox.Show(this.sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                        else
                                        {
                                            new OverrideCursor(Cursors.Arrow);
                                            FMessageBox.Show("Mail cannot be sent as there is no Email address available for selected vendor.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                    else
                                    {
                                        // A failed PDF is only logged here. The user sees no
                                        // message box in this case.
                                        new OverrideCursor(Cursors.Arrow);
                                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndDetailedView] GeneratePDF : " + sError.ToString());
                                    }
                                }
                                new OverrideCursor(Cursors.Arrow);
                            }
                            else
                            {
                                new OverrideCursor(Cursors.Arrow);
                                FMessageBox.Show("Mail cannot be sent as there is no Email address available for selected vendor.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] btnDNAAccountsNotify_Click : Mail cannot be sent as there is/are no Email addresse(s) available for selected vendor(s).");
                            }
                        }
                        else
                        {
                            new OverrideCursor(Cursors.Arrow);
                            FMessageBox.Show("Vendor is not available for selected voucher.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] btnDNAAccountsNotify_Click : Vendor is not available for selected voucher.");
                            return;
                        }
                }
                else
                {
                    // The other path checks only for an address. It sends nothing and shows
                    // nothing when Mail is blank, and it does not check that a vendor name exists.
                    if (!string.IsNullOrWhiteSpace(Mail))
                    {
                        // The file name is rebuilt from the prefilled Email value, not the Mail
                        // the user entered. For example, vendor "ABC" with list value "G1" gives
                        // "ABC G1.pdf" whatever address was typed.
                        FileName = VendorName + " " + Email + ".pdf";
                        path = path + "GSTR2 Upload";
                        PDFCreation objPDF = new PDFCreation();

                        bool IsPDFCreated;
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            IsPDFCreated = objPDF.GeneratePDF(path, FileName, FocusList, GSTList, GridName, VendorName, CompName, IsFocus, ref sError);
                            if (IsPDFCreated)
                            {

                                // Uses the same result handling as the customer/vendor path:
                                // success message, then sError, then the generic no-address
                                // message.
                                bool chk = objBLG2.SendingEmail(path + "\\" + FileName, Mail, CompName, GridName, ref sError);
                                if (chk)
                                {
                                    new OverrideCursor(Cursors.Arrow);
                                    FMessageBox.Show("Mail sent successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                                else if (sError != "")
                                {
                                    new OverrideCursor(Cursors.Arrow);
                                    FMessageBox.Show(this.sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                else
                                {
                                    new OverrideCursor(Cursors.Arrow);
                                    FMessageBox.Show("Mail cannot be sent as there is/are no Email addresse(s) available for selected vendor(s).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                new OverrideCursor(Cursors.Arrow);
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndDetailedView] GeneratePDF : " + this.sError.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from building the lists, the dialog, the PDF or the mail call ends
                // up here. It is shown to the user and logged with the method name.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndDetailedView] SendNotify : " + ex.Message.ToString());
            }
        }
        #endregion
    }
}
