/*
 * Shows two lists of GST line items side by side in a popup, one grid for each list passed to the
 * constructor, and closes on Escape or the ribbon's Close button. The constructor builds the
 * ribbon toolbar and stores both lists. The Loaded handler then gives both grids the same column
 * layout and fills each grid, plus its header text boxes, from its list when that list is not
 * empty. Ribbon setup, column creation, binding and button clicks each catch their own exceptions,
 * show the message in a box and append a timestamped line to Focus8GSTUI.log, so failures do not
 * leave the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xaml;
using FControls;

using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;


namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndGSTR1ADetailedView.xaml
    /// </summary>
    public partial class wndGSTR1ADetailedView : FPopupWindow
    {
        /// <summary>
        /// Object of BL_DateTime
        /// </summary>
        BL_DateTime objBLDatetime = new BL_DateTime();

        /// <summary>
        /// object of List<GSTRFields>
        /// </summary>
        List<GSTRFields> lstGFGST = new List<GSTRFields>();
        /// <summary>
        /// Holds the second constructor argument, which fills fgFocusData, while lstGFGST fills
        /// fgGST1AData; the constructor replaces both initial empty lists with the caller's own
        /// list objects.
        /// </summary>
        List<GSTRFields> lstGFFocus = new List<GSTRFields>();
        /// <summary>
        /// Initializes a new instance of the <see cref="wndGSTR1ADetailedView"/> class.
        /// </summary>
        /// <param name="lstGSTR1A">The LST c GSTR1 A.</param>
        /// <param name="lstGSTFocus">The LST GST focus.</param>
        public wndGSTR1ADetailedView(List<GSTRFields> lstGSTR1A, List<GSTRFields> lstGSTFocus)
        {
            // InitializeComponent creates the XAML controls, including RBTabGSTR1ADetailedView, so
            // it has to run before InitializeRibbon adds tabs and buttons to that control.
            InitializeComponent();
            InitializeRibbon();
            // The lists are stored by reference, so changes the caller makes before the window
            // loads appear in the grids.
            lstGFGST = lstGSTR1A;
            lstGFFocus = lstGSTFocus;
        }

        /// <summary>
        /// Handles the Loaded event of the GSTR1ADetailedView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void GSTR1ADetailedView_Loaded(object sender, RoutedEventArgs e)
        {
            // Columns are built on both grids before any binding, because BindFGDetialdView writes
            // cells by column Name and relies on these columns existing.
            CreateReportColumnsforDataGridView(fgGST1AData);
            CreateReportColumnsforDataGridView(fgFocusData);
            // The Count check matters because BindFGDetialdView reads lstGF[0] for the header
            // fields; with an empty list that grid keeps only its column layout.
            if (lstGFGST.Count > 0)
                BindFGDetialdView(lstGFGST, fgGST1AData);

            if (lstGFFocus.Count > 0)
                BindFGDetialdView(lstGFFocus, fgFocusData);

            // PreviewKeyDown is a tunnelling event, so the window sees Escape before focused
            // children such as the grids handle it.
            this.PreviewKeyDown += new KeyEventHandler(HandleKeys);
        }

        /// <summary>
        /// Handles the keys.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            // Only Escape is acted on, and the event is not marked handled, so every other key
            // continues to the focused control.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Handles the OnClick event of the ribbon.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void RBTabGSTR1ADetailedView_OnClick(object sender, MouseEventArgs e)
        {
            try
            {

                FButton rbtn = sender as FButton;

                // The cases match the button name strings passed to AddImageandTextButton in
                // InitializeRibbon, so a button renamed there needs its case renamed here too.
                switch (rbtn.Name)
                {
                    case "btnClose":
                        {
                            this.Close();
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // Each log line holds the current time, the class name in brackets, the method
                // name and the exception message, the same format used by the other catch blocks
                // in this window.
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndGSTR1ADetailedView] RBTabGSTR1ADetailedView_OnClick() : " + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Initializes the ribbon.
        /// </summary>
        private void InitializeRibbon()
        {
            try
            {
                int iIndexTab = 0;
                int iIndexGroup = 0;

                // AddTab returns the tab index, and every AddGroup and AddImageandTextButton call
                // below passes it so the groups land on this tab.
                iIndexTab = RBTabGSTR1ADetailedView.AddTab("GSTR1A Detailed View");

                // Each group is created first, and its returned index is passed to the next button
                // call; iIndexGroup is reused, so each button must follow its own group.
                iIndexGroup = RBTabGSTR1ADetailedView.AddGroup("Accept", 1, 1, false, iIndexTab);
                RBTabGSTR1ADetailedView.AddImageandTextButton("Accept", "btnAccept", iIndexGroup, "/DradeVel.BL;component/Images/Accept.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iIndexTab);

                iIndexGroup = RBTabGSTR1ADetailedView.AddGroup("Reject", 1, 1, false, iIndexTab);
                RBTabGSTR1ADetailedView.AddImageandTextButton("Reject", "btnReject", iIndexGroup, "/DradeVel.BL;component/Images/Reject.jpg", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iIndexTab);

                iIndexGroup = RBTabGSTR1ADetailedView.AddGroup("Modify", 1, 1, false, iIndexTab);
                RBTabGSTR1ADetailedView.AddImageandTextButton("Modify", "btnModify", iIndexGroup, "/DradeVel.BL;component/Images/Modify.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iIndexTab);

                iIndexGroup = RBTabGSTR1ADetailedView.AddGroup("Notify", 1, 1, false, iIndexTab);
                RBTabGSTR1ADetailedView.AddImageandTextButton("Notify", "btnNotify", iIndexGroup, "/DradeVel.BL;component/Images/Notify.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iIndexTab);

                iIndexGroup = RBTabGSTR1ADetailedView.AddGroup("Close", 1, 2, false, iIndexTab);
                RBTabGSTR1ADetailedView.AddImageandTextButton("Close", "btnClose", iIndexGroup, "/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.ImageAboveText, false, false, iIndexTab);

                // ConvertToToolBar runs after every group and button has been added, so the whole
                // tab is presented in toolbar form.
                RBTabGSTR1ADetailedView.ConvertToToolBar();

                RBTabGSTR1ADetailedView.Title = " GSTR1A Detailed View";
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndGSTR1ADetailedView] InitializeRibbon : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Creates the report columnsfor data grid view.
        /// </summary>
        private void CreateReportColumnsforDataGridView(FGrid dataGrdiView)
        {
            try
            {
                // Clearing the columns first lets this method run again on the same grid without
                // adding a second set of columns.
                dataGrdiView.Columns.Clear();
                if (dataGrdiView.GridRows > 0)
                {
                    dataGrdiView.Columns.Clear();
                }

                GridColumnDetails columnDetails = null;

                // The first column, iSId, is hidden and read-only; the binding loop never writes
                // to it.
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "iSId",
                    DataPropertyname = "iSId",
                    Name = "iSId",
                    ColumnType = GridColumnType.Textbox,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.Both,
                    ReadOnly = true,
                    Hidden = true,
                    Width = 20
                };
                // Columns appear in the order they are added, and each Name is the key SetCellText
                // uses when rows are filled.
                dataGrdiView.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Item Name",
                    DataPropertyname = "Item",
                    Name = "Item",
                    ColumnType = GridColumnType.Textbox,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.Both,
                    ReadOnly = true,
                    Hidden = false,
                    Width = 140
                };
                dataGrdiView.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "HSN/SAC Code",
                    DataPropertyname = "HSNSAC",
                    Name = "HSNSAC",
                    ColumnType = GridColumnType.Textbox,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.Both,
                    ReadOnly = true,
                    Hidden = false,
                    Width = 100
                };
                dataGrdiView.AddColumnToGrid(columnDetails);

                // The monetary columns (invoice value, taxable value, CGST, SGST, IGST, Cess) are
                // all Decimal, right-aligned, read-only and 100 wide.
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Inv Value",
                    DataPropertyname = "InvValue",
                    Name = "InvValue",
                    ColumnType = GridColumnType.Textbox,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Hidden = false,
                    Width = 100
                };
                dataGrdiView.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Taxable Value",
                    DataPropertyname = "TaxableValue",
                    Name = "TaxableValue",
                    ColumnType = GridColumnType.Textbox,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Hidden = false,
                    Width = 100
                };
                dataGrdiView.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "CGST",
                    DataPropertyname = "CGST",
                    Name = "CGST",
                    ColumnType = GridColumnType.Textbox,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Hidden = false,
                    Width = 100
                };
                dataGrdiView.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "SGST",
                    DataPropertyname = "SGST",
                    Name = "SGST",
                    ColumnType = GridColumnType.Textbox,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Hidden = false,
                    Width = 100
                };
                dataGrdiView.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "IGST",
                    DataPropertyname = "IGST",
                    Name = "IGST",
                    ColumnType = GridColumnType.Textbox,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Hidden = false,
                    Width = 100
                };
                dataGrdiView.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Cess",
                    DataPropertyname = "Cess",
                    Name = "Cess",
                    ColumnType = GridColumnType.Textbox,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Hidden = false,
                    Width = 100
                };
                dataGrdiView.AddColumnToGrid(columnDetails);

                // Users cannot add rows but can delete them, and each row shows a serial number
                // and a check box.
                dataGrdiView.AllowUserToAddRows = false;
                dataGrdiView.AllowUserToDeleteRows = true;
                dataGrdiView.CellSelection = true;
                dataGrdiView.RowHeaderVisible = true;
                dataGrdiView.ShowSerialNumber = true;
                dataGrdiView.ShowCheckBox = true;
                // GridRows is set to 1 and DataBind applies the columns and settings above before
                // BindFGDetialdView adds data rows with AddRowToGrid.
                dataGrdiView.GridRows = 1;
                dataGrdiView.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndGSTR1ADetailedView] CreateReportColumnsforDataGridView : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Binds the Flex Grid for Detailed View
        /// </summary>
        /// <param name="lstGF">The LST g f.</param>
        /// <param name="FG">The f g.</param>
        private void BindFGDetialdView(List<GSTRFields> lstGF, FGrid FG)
        {
            try
            {
                // A reference comparison chooses which header text boxes to fill; a grid that
                // matches neither field still gets its rows but no header values.
                if (FG == fgFocusData)
                {
                    // The header values come only from the first entry, so a differing voucher
                    // number, date, GSTIN or name on a later entry is not shown.
                    txtFVNo.Text = lstGF[0].VNo;
                    // VDate goes through Convert.ToInt32 and then BL_DateTime.IntToDate for
                    // display; if either step throws, the catch below reports it before any row of
                    // this grid is filled.
                    int intVDate = Convert.ToInt32(lstGF[0].VDate);
                    Date dtDate = objBLDatetime.IntToDate(intVDate);
                    txtFVDate.Text = dtDate.ToString();
                    txtFGSTIN.Text = lstGF[0].GSTIN;
                    txtFCustName.Text = lstGF[0].CustomerVendor;
                }
                else if (FG == fgGST1AData)
                {
                    // The GST-side header shows only GSTIN and customer or vendor name, with no
                    // voucher number or date.
                    txtGSTIN.Text = lstGF[0].GSTIN;
                    txtCustName.Text = lstGF[0].CustomerVendor;
                }

              


                // Each pass adds a row and then writes entry i into row index i by column Name;
                // for example, three entries write to rows 0, 1 and 2. The names used here must
                // match those in CreateReportColumnsforDataGridView.
                for (int i = 0; i < lstGF.Count; i++)
                {
                    FG.AddRowToGrid();
                    FG.SetCellText(i, "Item", lstGF[i].Item);
                    FG.SetCellText(i, "HSNSAC", lstGF[i].HSNSAC);
                    FG.SetCellText(i, "InvValue", lstGF[i].InvValue);
                    FG.SetCellText(i, "TaxableValue", lstGF[i].TaxableValue);
                    FG.SetCellText(i, "CGST", lstGF[i].CGST);
                    FG.SetCellText(i, "SGST", lstGF[i].SGST);
                    FG.SetCellText(i, "IGST", lstGF[i].IGST);
                    FG.SetCellText(i, "Cess", lstGF[i].Cess);

                }
            }
            catch (Exception ex)
            {
                // An exception partway through the loop leaves the rows already written in place,
                // so the grid may show a partial list alongside the error message.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndGSTR1ADetailedView] CreateReportColumnsforDataGridView : " + ex.Message.ToString());
            }
        }
    }
}
