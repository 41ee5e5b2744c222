/*
 * Builds and resets the data grids of a GST returns screen and sets up its ribbon toolbars, all
 * driven by the return type chosen in cmbTypeofReturn. DGVCreation turns a list of column captions
 * into WPF DataGrid columns, choosing each column's kind, width, alignment, read-only state and
 * binding path from the caption text. ResetGrids gives the tables of one return type fresh empty
 * item lists, then rebuilds the eight summary F-grids with no columns. InitializeRibbon adds a
 * titled tab, command buttons and enabled states to a ribbon, reading cmbTypeofReturn and
 * cmbPMTtype. DGVCreation and InitializeRibbon both depend on cmbTypeofReturn's index being set
 * before they run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using Focus.TranSettings.DataStructs;
using Focus.Common;
using System.Windows.Data;
using Focus.Transactions.UI;
using System.Dynamic;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        #region FGridCreation
        /// <summary>
        /// Rebuilds every column of fgv from lstCol, one column per entry in list order, and
        /// rewrites some entries of the caller's lstCol in place. After a call, the list may hold
        /// quarterly-filer captions, "Taxable Value" or short names such as "TaxPayableRC" instead
        /// of what was passed.
        /// </summary>
        private void DGVCreation(DataGrid fgv, List<string> lstCol)
        {
            try
            {

                // Each branch below assigns this before it is used, so a column's width depends
                // only on its own caption and never on the column before it.
                int ColWidthLarge = 120;

                // Clearing first means a repeat call replaces the old layout instead of appending
                // to it. If an exception stops the loop, the grid keeps only the columns added
                // before it.
                fgv.Columns.Clear();

                fgv.AutoGenerateColumns = false;

                // Declared outside the loop but replaced with a new column object in every
                // non-image pass, so no column object is shared.
                DataGridTextColumn DG = null;

                for (int k = 0; k < lstCol.Count; k++)
                {
                    // The "img" entry becomes a fixed 25-pixel template column that shows a
                    // picture. It has no header and no text binding.
                    if (lstCol[k] == "img")
                    {
                        //Style
                        Style ImgCellSty = new Style();
                        // This cell style gives the image cell a white background, black text, no
                        // border and centred alignment.
                        ImgCellSty.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                        ImgCellSty.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 255, 255, 255))));
                        ImgCellSty.Setters.Add(new Setter(Control.ForegroundProperty, new SolidColorBrush(Color.FromArgb(255, 0, 0, 0))));
                        ImgCellSty.Setters.Add(new Setter(Control.BorderBrushProperty, new BrushConverter().ConvertFromString("#FFDDDDDD")));
                        ImgCellSty.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0)));
                        ImgCellSty.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Center));

                        //cellimage
                        DataGridTemplateColumn colImgTemplate = new DataGridTemplateColumn();
                        colImgTemplate.Header = "";

                        // The template creates one Image element per row and binds its Source to
                        // the row's "img" property.
                        FrameworkElementFactory imgStatus = new FrameworkElementFactory(typeof(Image));
                        Binding ImagePath = new Binding("img");
                        ImagePath.Mode = BindingMode.TwoWay;
                        imgStatus.SetValue(Image.SourceProperty, ImagePath);

                        DataTemplate dataTemplate = new DataTemplate();
                        dataTemplate.VisualTree = imgStatus;

                        colImgTemplate.CellTemplate = dataTemplate;
                        colImgTemplate.CellStyle = ImgCellSty;
                        colImgTemplate.Width = 25;

                        fgv.Columns.Add(colImgTemplate);

                        fgv.CanUserAddRows = false;
                    }
                    else
                    {
                        // Text columns are editable unless a branch below marks them read-only.
                        // The serial-number and long description captions, and the two summary-row
                        // captions, are set read-only.
                        bool IsReadOnly = false;

                        // Serial-number columns are narrow (35) and read-only text columns.
                        if (lstCol[k] == "SNO" || lstCol[k] == "SNo")
                        {
                            DG = new DataGridTextColumn();
                            IsReadOnly = true;
                            ColWidthLarge = 35;
                        }
                        else if (lstCol[k] == "Description" || lstCol[k] == "Type of Supply" || lstCol[k] == "Type of Tax"
                            || lstCol[k] == "Outward/Inward Supply Type"
                            || lstCol[k] == "Type of inward supplies")
                        {
                            // Captions that hold long text get a 400-wide read-only text column.
                            DG = new DataGridTextColumn();
                            IsReadOnly = true;
                            ColWidthLarge = 400;
                        }
                        else
                        {
                            // Every other caption, including all amount captions, gets a 120-wide
                            // DataGridNumericColumn.
                            DG = new DataGridNumericColumn();
                            ColWidthLarge = 120;
                        }
                        // Index 9 is the return type whose ResetGrids branch clears the PMT
                        // tables. For every other index, the two "Tax already paid" captions are
                        // replaced with the longer quarterly-filer wording before they become
                        // headers.
                        int Type = cmbTypeofReturn.SelectedIndex;
                        if (Type != 9)
                        {
                            if (lstCol[k] == "Tax already paid (if any) Reverse Charge")
                            {
                                lstCol[k] = "Tax already paid, if any (Only for quarterly filers) Reverse Charge";
                            }
                            else if (lstCol[k] == "Tax already paid (if any) Other than Reverse Charge")
                            {
                                lstCol[k] = "Tax already paid, if any (Only for quarterly filers) Other than Reverse Charge";
                            }

                        }
                        // The header is taken here, before the renames below. Later renames change
                        // only the binding and the alignment, not the visible caption.
                        DG.Header = lstCol[k];
                        // Example: caption "Value" keeps "Value" as its header. It is then treated
                        // as "Taxable Value", so it is right-aligned and bound to "TaxableValue".
                        if (lstCol[k] == "Value")
                            lstCol[k] = "Taxable Value";

                        // This element style targets the TextBlock inside each cell and carries
                        // only the zero-value trigger added below.
                        Style columnStyle = new Style(typeof(TextBlock));

                        // This cell style always wraps text. The chain below adds alignment and
                        // colours according to the caption.
                        Style ColumnSty = new Style();
                        ColumnSty.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));

                        // Amount captions, including both wordings of the "Tax already paid"
                        // captions, get only right alignment. They keep the grid's default cell
                        // colours.
                        if (lstCol[k] == "Invoice Value" || lstCol[k] == "Taxable Value" || lstCol[k] == "IGST"
                        || lstCol[k] == "CGST" || lstCol[k] == "State/UT tax" || lstCol[k] == "Integrated tax"
                        || lstCol[k] == "Central tax" || lstCol[k] == "State tax" || lstCol[k] == "Cess" ||
                         lstCol[k] == "SGST/UTGST" || lstCol[k] == "Total taxable value" || lstCol[k] == "Total tax" ||
                         lstCol[k] == "Tax payable Reverse Charge" || lstCol[k] == "Tax payable Other than Reverse Charge" ||
                         lstCol[k] == "Tax paid Reverse Charge" || lstCol[k] == "Tax paid Other than Reverse Charge" ||
                         lstCol[k] == "Adjustment Reverse Charge" || lstCol[k] == "Adjustment Other than Reverse Charge" ||
                         lstCol[k] == "Tax/Cess" || lstCol[k] == "Interest" || lstCol[k] == "Late Fee" || lstCol[k] == "Tax"
                         || lstCol[k] == "Interest" || lstCol[k] == "Penalty" || lstCol[k] == "Fee" || lstCol[k] == "Other" || lstCol[k] == "Total"
                          || lstCol[k] == "Reverse Charge" || lstCol[k] == "Other than Reverse Charge"
                           || lstCol[k] == "Reverse Charge" || lstCol[k] == "Other than Reverse Charge"
                        || lstCol[k] == "Reverse Charge" || lstCol[k] == "Other than Reverse Charge"
                        || lstCol[k] == "Value" || lstCol[k] == "Tax payable Reverse Charge"
                         || lstCol[k] == "Tax payable Other than Reverse Charge" ||
                        lstCol[k] == "Tax already paid (if any) Reverse Charge"
                         || lstCol[k] == "Tax already paid (if any) Other than Reverse Charge"
                          || lstCol[k] == "Tax already paid, if any (Only for quarterly filers) Reverse Charge"
                         || lstCol[k] == "Tax already paid, if any (Only for quarterly filers) Other than Reverse Charge"
                        || lstCol[k] == "Adjustment of negative liability of previous tax period Reverse Charge"
                         || lstCol[k] == "Adjustment of negative liability of previous tax period Other than Reverse Charge"
                        || lstCol[k] == "Paid through ITC Integrated tax" || lstCol[k] == "Paid through ITC Central tax"
                        || lstCol[k] == "Paid through ITC State/UT tax" || lstCol[k] == "Paid through ITC Cess"
                        || lstCol[k] == "Paid in Cash Tax/Cess" || lstCol[k] == "Paid in Cash Interest" || lstCol[k] == "Paid in Cash Late Fee"
                       || lstCol[k] == "Interest Integrated tax" || lstCol[k] == "Interest Central tax" || lstCol[k] == "Interest State/UT tax"
                       || lstCol[k] == "Interest Cess" || lstCol[k] == "Late Fee Central tax" || lstCol[k] == "Late Fee State/UT tax"
                            )
                        {
                            ColumnSty.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right));
                        }
                        else if (lstCol[k] == "Number of Records")
                        {
                            // A count column is centred.
                            ColumnSty.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Center));
                        }
                        else if (lstCol[k] == "Tax payable Reverse Charge" || lstCol[k] == "Tax payable Other than Reverse Charge" ||
                             lstCol[k] == "Adjustment of negative liability of previous tax period Reverse Charge"
                         || lstCol[k] == "Adjustment of negative liability of previous tax period Other than Reverse Charge"
                        || lstCol[k] == "Paid through ITC Integrated tax" || lstCol[k] == "Paid through ITC Central tax"
                        || lstCol[k] == "Paid through ITC State/UT tax"
                        || lstCol[k] == "Paid through ITC Cess" || lstCol[k] == "Paid in Cash Tax/Cess" || lstCol[k] == "Paid in Cash Interest"
                        || lstCol[k] == "Paid in Cash Late Fee")
                        {
                            ColumnSty.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 255, 255, 255))));
                            ColumnSty.Setters.Add(new Setter(Control.ForegroundProperty, new SolidColorBrush(Color.FromArgb(255, 0, 0, 0))));
                            ColumnSty.Setters.Add(new Setter(Control.BorderBrushProperty, new BrushConverter().ConvertFromString("#FFDDDDDD")));
                            ColumnSty.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0)));
                            ColumnSty.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right));
                        }
                        else
                        {
                            // For all remaining captions: white background, black text, no border.
                            // "SNO", "SNo" and "No of Invoices" are centred, and everything else
                            // is left-aligned.
                            ColumnSty.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 255, 255, 255))));
                            ColumnSty.Setters.Add(new Setter(Control.ForegroundProperty, new SolidColorBrush(Color.FromArgb(255, 0, 0, 0))));
                            ColumnSty.Setters.Add(new Setter(Control.BorderBrushProperty, new BrushConverter().ConvertFromString("#FFDDDDDD")));
                            ColumnSty.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0)));
                            ColumnSty.Setters.Add(new Setter(TextBox.TextAlignmentProperty, lstCol[k] == "SNO" || lstCol[k] == "SNo" || lstCol[k] == "No of Invoices" || lstCol[k] == "img" ? TextAlignment.Center : TextAlignment.Left));
                        }

                        // Long tax-table captions are shortened to property names. For example,
                        // "Tax payable Reverse Charge" becomes "TaxPayableRC", and both wordings
                        // of "Tax already paid … Reverse Charge" become "TaxAlreadyPaidRC". The
                        // shortened name then feeds the binding path below.
                        if (lstCol[k] == "Tax payable Reverse Charge")
                        {
                            lstCol[k] = "TaxPayableRC";
                        }
                        else if (lstCol[k] == "Tax payable Other than Reverse Charge")
                        {
                            lstCol[k] = "TaxPayableOtherRC";
                        }
                        else if (lstCol[k] == "Tax already paid (if any) Reverse Charge" || lstCol[k] == "Tax already paid, if any (Only for quarterly filers) Reverse Charge")
                        {
                            lstCol[k] = "TaxAlreadyPaidRC";
                        }
                        else if (lstCol[k] == "Tax already paid (if any) Other than Reverse Charge" || lstCol[k] == "Tax already paid, if any (Only for quarterly filers) Other than Reverse Charge")
                        {
                            lstCol[k] = "TaxAlreadyPaidOtherRC";
                        }
                        else if (lstCol[k] == "Adjustment of negative liability of previous tax period Reverse Charge")
                        {
                            lstCol[k] = "AdjNegtiveRC";
                        }
                        else if (lstCol[k] == "Adjustment of negative liability of previous tax period Other than Reverse Charge")
                        {
                            lstCol[k] = "AdjNegtiveOtherRC";
                        }
                        // The two summary-row captions blank their header, bind to an existing
                        // text property and become read-only. Any other caption binds to itself
                        // with spaces, dots, "&", "/" and parentheses removed. For example,
                        // "State/UT tax" becomes "StateUTtax", and "Paid in Cash Late Fee" becomes
                        // "PaidinCashLateFee".
                        if (lstCol[k] == "E. Total value and tax liability [A + B + C+ D]")
                        {
                            DG.Header = "";
                            Binding bind = new Binding("TypeofSupply");
                            DG.Binding = bind;
                            IsReadOnly = true;
                        }
                        else if (lstCol[k] == "C. ITC available (net of reversals) (A- B)" || lstCol[k] == "E. Net ITC available (C-D)")
                        {
                            // Both ITC summary captions show the row's Description text instead of
                            // a numeric value.
                            DG.Header = "";
                            Binding bind = new Binding("Description");
                            DG.Binding = bind;
                            IsReadOnly = true;
                        }
                        else
                            DG.Binding = new Binding(lstCol[k].Replace(" ", "").Replace(".", "").Replace("&", "").Replace("/", "").Replace("(", "").Replace(")", ""));


                        // Sorting is turned off for every text column, so rows always stay in
                        // item-list order.
                        DG.IsReadOnly = IsReadOnly;
                        DG.CanUserSort = false;
                        DG.CellStyle = ColumnSty;
                        DG.FontSize = 11;
                        // ColWidthLarge here is the value chosen for this caption: 35, 400 or 120.
                        DG.Width = ColWidthLarge;
                        // When a cell's text is exactly "0", both its background and its
                        // foreground turn the same grey. Zero amounts therefore show as a plain
                        // grey block with no readable digits.
                        Trigger triSent = new Trigger();
                        triSent.Property = TextBlock.TextProperty;
                        triSent.Value = "0";
                        triSent.Setters.Add(new Setter(TextBlock.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 166, 166, 166))));
                        columnStyle.Triggers.Add(triSent);

                        triSent.Setters.Add(new Setter(TextBlock.ForegroundProperty, new SolidColorBrush(Color.FromArgb(255, 166, 166, 166))));
                        columnStyle.Triggers.Add(triSent);

                        DG.ElementStyle = columnStyle;

                        fgv.Columns.Add(DG);

                        // Adding rows is turned off for every built column. The flag is also set
                        // in the image branch, so it holds even when the list contains only "img".
                        fgv.CanUserAddRows = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user and appended, with a timestamp and the method
                // name, to Focus8GSTUI.log. The method then returns normally.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] DGVCreation : " + ex.Message);
            }
        }
        #endregion

        #region ResetGrids
        /// <summary>
        /// Empties the tables of the given return-type index, then always rebuilds the eight
        /// summary F-grids with no columns. Indexes without a branch here (5, 6, 8 and any others)
        /// clear no tables, but still reset the F-grids.
        /// </summary>
        private void ResetGrids(int iTypeofReturn)
        {
            try
            {
                // Index 0 owns the normal-form tables for sections 3 to 8. Each one receives its
                // own new empty list.
                if (iTypeofReturn == 0)
                {
                    // ItemsSource is set to null before each fresh empty list is assigned. Every
                    // grid ends with zero rows and no reference to the previous result list.
                    tbl_3ANF.ItemsSource = null;
                    tbl_3ANF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_Rtn3BNF.ItemsSource = null;
                    tbl_Rtn3BNF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_Rtn3CNF.ItemsSource = null;
                    tbl_Rtn3CNF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_Rtn3DNF.ItemsSource = null;
                    tbl_Rtn3DNF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_Rtn3ENF.ItemsSource = null;
                    tbl_Rtn3ENF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_4ANF.ItemsSource = null;
                    tbl_4ANF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_Rtn4BNF.ItemsSource = null;
                    tbl_Rtn4BNF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_Rtn4C.ItemsSource = null;
                    tbl_Rtn4C.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_Rtn4DNF.ItemsSource = null;
                    tbl_Rtn4DNF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_Rtn4E.ItemsSource = null;
                    tbl_Rtn4E.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_5NF.ItemsSource = null;
                    tbl_5NF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_6NF.ItemsSource = null;
                    tbl_6NF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_7NF.ItemsSource = null;
                    tbl_7NF.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_8NF.ItemsSource = null;
                    tbl_8NF.ItemsSource = new List<DGVGSTNormalForm>();
                }
                else if (iTypeofReturn == 1)
                {
                    // Indexes 1 and 2 each use one summary grid typed by Annexure1Summary.
                    DGVNA1Main.ItemsSource = null;
                    DGVNA1Main.ItemsSource = new List<Annexure1Summary>();
                }
                else if (iTypeofReturn == 2)
                {
                    DGVNA2Main.ItemsSource = null;
                    DGVNA2Main.ItemsSource = new List<Annexure1Summary>();
                }
                else if (iTypeofReturn == 3)
                {
                    // Index 3 owns the Sahaj/Sugam tables for sections 3 to 8, typed by
                    // DGVGSTNormalForm like the index-0 set.
                    tbl_SahajSugam_3A.ItemsSource = null;
                    tbl_SahajSugam_3A.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_3B.ItemsSource = null;
                    tbl_SahajSugam_3B.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_3C.ItemsSource = null;
                    tbl_SahajSugam_3C.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_3D.ItemsSource = null;
                    tbl_SahajSugam_3D.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_4A.ItemsSource = null;
                    tbl_SahajSugam_4A.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_4B.ItemsSource = null;
                    tbl_SahajSugam_4B.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_4C.ItemsSource = null;
                    tbl_SahajSugam_4C.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_4D.ItemsSource = null;
                    tbl_SahajSugam_4D.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_4E.ItemsSource = null;
                    tbl_SahajSugam_4E.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_5.ItemsSource = null;
                    tbl_SahajSugam_5.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_6.ItemsSource = null;
                    tbl_SahajSugam_6.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_7.ItemsSource = null;
                    tbl_SahajSugam_7.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_SahajSugam_8.ItemsSource = null;
                    tbl_SahajSugam_8.ItemsSource = new List<DGVGSTNormalForm>();
                }
                else if (iTypeofReturn == 4 || iTypeofReturn == 7)
                {
                    // Indexes 4 and 7 share one ANX-1 summary grid, so resetting either one clears
                    // the same grid.
                    DGVSahajSugamANX1Main.ItemsSource = null;
                    DGVSahajSugamANX1Main.ItemsSource = new List<Annexure1Summary>();
                }
                else if (iTypeofReturn == 9 )
                {
                    // Index 9 clears only the two PMT tables.
                    tbl_PMT_3.ItemsSource = null;
                    tbl_PMT_3.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_PMT_4.ItemsSource = null;
                    tbl_PMT_4.ItemsSource = new List<DGVGSTNormalForm>();
                }
                // These calls run for every index and pass an empty column list with both flags
                // false. The two-window grids of ANX-1, ANX-2 and both Sahaj/Sugam annexures are
                // reset together, whichever return type was passed.
                FGridCreation(FGVTSSW, new List<string>(), false, false);
                FGridCreation(FGVTSDW, new List<string>(), false, false);
                FGridCreation(FGVTSSWAnn2, new List<string>(), false, false);
                FGridCreation(FGVTSDWAnn2, new List<string>(), false, false);
                FGridCreation(FGVSahajSugamTSSWANX1, new List<string>(), false, false);
                FGridCreation(FGVSahajSugamTSDWANX1, new List<string>(), false, false);
                FGridCreation(FGVSahajSugamTSSWANX2, new List<string>(), false, false);
                FGridCreation(FGVSahajSugamTSDWANX2, new List<string>(), false, false);

            }
            catch (Exception ex)
            {
                // As in DGVCreation, an error is shown and logged and is not rethrown.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] ResetGrids : " + ex.Message);
            }
        }
        #endregion ResetGrids
        /// <summary>
        /// Fills one ribbon with a tab whose caption depends on the ribbon's Name and, for the
        /// Sahaj/Sugam ribbons, on cmbTypeofReturn's index. It then adds the command buttons and
        /// turns Export and Generate JSON on or off.
        /// </summary>
        private void InitializeRibbon(FTabRibbon RBTab)
        {
            try
            {
                // AddTab returns the tab id that every group and button call below is attached to.
                // A Name that matches no case leaves Tab at 0.
                int Tab = 0, Group = 0;

                // Each case sets both the tab caption and the ribbon Title. The Title carries a
                // leading space.
                switch (RBTab.Name)
                {
                    case "RBTabNormal":
                        Tab = RBTab.AddTab(@"GST RET-1 (Normal)");
                        RBTab.Title = " GST RET-1 (Normal)";
                        break;
                    case "RBTabNormalAnnexure1":
                        Tab = RBTab.AddTab(@"Normal ANX-1");
                        RBTab.Title = " Normal ANX-1";
                        break;
                    case "RBTabNormalAnnexure2":
                        Tab = RBTab.AddTab(@"Normal ANX-2");
                        RBTab.Title = " Normal ANX-2";
                        break;
                    case "RBTabSahajSugam":
                        // Index 3 labels this ribbon as Sahaj (RET-2). Any other index labels it
                        // as Sugam (RET-3).
                        if (cmbTypeofReturn.SelectedIndex == 3)
                        {
                            Tab = RBTab.AddTab(@"GST RET-2 (Sahaj)");
                            RBTab.Title = " GST RET-2 (Sahaj)";
                        }
                        else
                        {
                            Tab = RBTab.AddTab(@"GST RET-3 (Sugam)");
                            RBTab.Title = " GST RET-3 (Sugam)";
                        }

                        break;
                    case "RBTabSahajSugamAnnexure1":
                        // Only index 4 gives the Sahaj label. Index 7, which shares the ANX-1 grid
                        // in ResetGrids, falls to the Sugam label.
                        if (cmbTypeofReturn.SelectedIndex == 4)
                        {
                            Tab = RBTab.AddTab(@"Sahaj ANX-1");
                            RBTab.Title = " Sahaj ANX-1";
                        }
                        else
                        {
                            Tab = RBTab.AddTab(@"Sugam ANX-1");
                            RBTab.Title = " Sugam ANX-1";
                        }
                        break;
                    case "RBTabSahajSugamAnnexure2":
                        // Only index 5 gives the Sahaj ANX-2 label. Every other index shows Sugam
                        // ANX-2.
                        if (cmbTypeofReturn.SelectedIndex == 5)
                        {
                            Tab = RBTab.AddTab(@"Sahaj ANX-2");
                            RBTab.Title = " Sahaj ANX-2";
                        }
                        else
                        {
                            Tab = RBTab.AddTab(@"Sugam ANX-2");
                            RBTab.Title = " Sugam ANX-2";
                        }
                        break;
                    case "RBTabPMT":
                        Tab = RBTab.AddTab(@"GST PMT-08");
                        RBTab.Title = " GST PMT-08";
                        break;
                    default:
                        break;
                }
                // AddGroup returns the group id that the following button is placed in. Each group
                // here holds exactly one button.
                Group = RBTab.AddGroup("Back", 1, 1, false, Tab);
                RBTab.AddImageandTextButton("Back", "btnBack", Group, @"/DradeVel.BL;component/Images/Back.png", 0, 0, 1, 1, 30, enumTextImageRelation.TextUnderImage, false, false, Tab);

                // The Save Data button is left out only on the Sahaj/Sugam ANX-1 ribbon.
                if (RBTab.Name != "RBTabSahajSugamAnnexure1")
                {
                    Group = RBTab.AddGroup("SaveData", 1, 1, false, Tab);
                    RBTab.AddImageandTextButton("Save Data", "btnSaveData", Group, @"/DradeVel.BL;component/Images/Save.png", 0, 0, 1, 1, 30, enumTextImageRelation.TextUnderImage, false, false, Tab);
                }
                // Refresh, Reconcile and Settings exist only on the two ANX-2 ribbons.
                if (RBTab.Name == "RBTabNormalAnnexure2" || RBTab.Name == "RBTabSahajSugamAnnexure2")
                {
                    Group = RBTab.AddGroup("Refresh", 1, 1, false, Tab);
                    RBTab.AddImageandTextButton("Refresh", "btnRefresh", Group, @"/DradeVel.BL;component/Images/Refresh.png", 0, 0, 1, 1, 30, enumTextImageRelation.TextUnderImage, false, false, Tab);

                    Group = RBTab.AddGroup("Reconcile", 1, 1, false, Tab);
                    RBTab.AddImageandTextButton("Reconcile", "btnReconcile", Group, @"/DradeVel.BL;component/Images/Down1.png", 0, 0, 1, 1, 30, enumTextImageRelation.TextUnderImage, false, false, Tab);

                    Group = RBTab.AddGroup("Settings", 1, 1, false, Tab);
                    RBTab.AddImageandTextButton("Settings", "btnSettings", Group, @"/DradeVel.BL;component/Images/Customize.png", 0, 0, 1, 1, 30, enumTextImageRelation.TextUnderImage, false, false, Tab);
                }

                // Every ribbon gets Export, Generate JSON, Save and Close, in that order after the
                // type-specific groups.
                Group = RBTab.AddGroup("Export", 1, 1, false, Tab);
                RBTab.AddImageandTextButton("Export", "btnExport", Group, @"/DradeVel.BL;component/Images/Export.png", 0, 0, 1, 1, 30, enumTextImageRelation.TextUnderImage, false, false, Tab);

                Group = RBTab.AddGroup("GenerateJSON", 1, 1, false, Tab);
                RBTab.AddImageandTextButton("Generate JSON", "btnGenerateJSON", Group, @"/DradeVel.BL;component/Images/Export.png", 0, 0, 1, 1, 30, enumTextImageRelation.TextUnderImage, false, false, Tab);
                Group = RBTab.AddGroup("Save", 1, 1, false, Tab);
                RBTab.AddImageandTextButton("Save", "btnSave", Group, @"/DradeVel.BL;component/Images/Save.png", 0, 0, 1, 1, 30, enumTextImageRelation.TextUnderImage, false, false, Tab);
                // Save starts disabled. Other code must enable it by the name "btnSave" for it to
                // become usable.
                RBTab.DisableButton("btnSave");
                Group = RBTab.AddGroup("Close", 1, 2, false, Tab);
                RBTab.AddImageandTextButton("Close", "btnClose", Group, @"/DradeVel.BL;component/Images/close.png", 0, 0, 1, 2, 30, enumTextImageRelation.TextUnderImage, false, false, Tab);

                // The conversion runs only after every group and button has been added. The
                // enable/disable calls that follow act on the existing buttons by name.
                RBTab.ConvertToToolBar();

                // Example: index 0 gives Export off and Generate JSON on. Indexes 1 and 2 turn
                // both on.
                if (cmbTypeofReturn.SelectedIndex == 0)
                {
                    RBTab.DisableButton("btnExport");
                    RBTab.EnableButton("btnGenerateJSON");
                }
                else if (cmbTypeofReturn.SelectedIndex == 1 || cmbTypeofReturn.SelectedIndex == 2)
                {
                    RBTab.EnableButton("btnExport");
                    RBTab.EnableButton("btnGenerateJSON");
                }
                else if (cmbTypeofReturn.SelectedIndex == 9 && cmbPMTtype.SelectedIndex == 0)
                {
                    // PMT (index 9) offers JSON only when cmbPMTtype is at its first entry. With
                    // any other PMT type, it falls to the final branch.
                    RBTab.DisableButton("btnExport");
                    RBTab.EnableButton("btnGenerateJSON");
                }
                else
                {
                    // All remaining cases, such as indexes 3 to 8, disable both Export and
                    // Generate JSON.
                    RBTab.DisableButton("btnExport");
                    RBTab.DisableButton("btnGenerateJSON");
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and logged under the InitializeRibbon tag. A failure partway
                // through leaves the buttons added so far in place.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] InitializeRibbon : " + ex.Message);
            }

        }

    }
}
