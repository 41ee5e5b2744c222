/*
 * Builds the columns of the GSTR9 section grids from a list of column names. DGVCreation first
 * picks a Description width based on which grid it was given. It then turns each name into a
 * read-only text column, an editable text column or an editable numeric column, with its own
 * width, alignment, binding path and a trigger that greys out cells showing "0". Three tax names
 * are rewritten in the caller's list as it goes. Any exception is shown to the user and appended
 * to a log file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using FControls;
using Focus.Common.DataStructs;
using DataGridNumericColumn = DradeVel.UI.grdStatuatoryReturns.DataGridNumericColumn;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {
        #region Controls Initiation
        /// <summary>
        /// Clears and rebuilds the columns of fgv from lstCol, in list order. Which branch a name
        /// takes depends both on the name and on which grid fgv is.
        /// </summary>
        private void DGVCreation(DataGrid fgv, List<string> lstCol)
        {
            try
            {
                // _srno carries the width of the column being built. CT_width is the Description
                // width, which stays 400 for any grid not matched below.
                int _srno = 0, CT_width = 400;
                string _hdr = string.Empty;

                // Only the Description column uses CT_width. For example, dgPTIII7 gets a 720-wide
                // Description, while an unlisted grid keeps 400.
                if (fgv == dgPTII4)
                {
                    CT_width = 610;
                }

                else if (fgv == dgPTII5)
                {
                    CT_width = 610;
                }

                else if (fgv == dgPTIII6)
                {
                    CT_width = 650;
                }

                else if (fgv == dgPTIII7)
                {
                    CT_width = 720;
                }

                else if (fgv == dgPTIII8)
                {
                    CT_width = 720;
                }
                else if (fgv == dgPTIV9)
                {
                    CT_width = 495;
                }
                else if (fgv == dgPTV14)
                {
                    CT_width = 510;
                }
                else if (fgv == dgPTV10)
                {
                    CT_width = 600;
                }

                else if (fgv == dgPTVI15)
                {
                    CT_width = 370;
                }

                else if (fgv == dgPTVI16)
                {
                    CT_width = 600;
                }

                else if (fgv == dgPTVI17)
                {
                    CT_width = 495;
                }

                else if (fgv == dgPTVI18)
                {
                    CT_width = 495;
                }

                // Clearing first lets the same grid be rebuilt without duplicate columns. Turning
                // off auto-generation stops the bound data from adding its own columns.
                fgv.Columns.Clear();
                fgv.AutoGenerateColumns = false;
                DataGridTextColumn textCol = null;

                for (int i = 0; i < lstCol.Count; i++)
                {
                    bool blRead = false;

                    // SNO never sets _hdr, so its header is empty when it comes first, or else the
                    // previous column's header.
                    if (lstCol[i] == "SNO")
                    {
                        blRead = true;
                        textCol = new DataGridTextColumn();
                        _srno = 30;
                    }
                    else if (lstCol[i] == "Description")
                    {
                        blRead = true;
                        textCol = new DataGridTextColumn();
                        _srno = CT_width;
                        _hdr = lstCol[i];
                    }
                    else if (lstCol[i] == "Type")
                    {
                        blRead = true;
                        textCol = new DataGridTextColumn();
                        // Inside this branch the name is always "Type", so the width is always 80.
                        _srno = lstCol[i] == "Type" ? 80 : 120;
                        _hdr = lstCol[i];
                    }
                    else if (fgv == dgPTVI17 || fgv == dgPTVI18)
                    {
                        blRead = true;
                        textCol = new DataGridTextColumn();
                        if (lstCol[i] == "HSN Code")
                        {
                            _srno = 250;
                        }
                        else if(lstCol[i] == "UQC") 
                        {
                            _srno = 160;
                        }
                        else
                        {
                            _srno = 120;
                        }
                        _hdr = lstCol[i];
                    }
                    else if (fgv == dgPTV14 || fgv == dgPTVI19)
                    {
                        blRead = false;
                        textCol = new DataGridTextColumn();
                        if (lstCol[i] == "Description")
                        {
                            _srno = 500;
                        } 
                        else if (lstCol[i] == "Payable" || lstCol[i] == "Paid")
                        {
                            _srno = 350;
                        }
                        else
                        {
                            _srno = 250;
                        }
                        _hdr = lstCol[i];
                    }
                    else
                    {
                        textCol = new DataGridNumericColumn();
                        _srno = 120;
                        _hdr = lstCol[i];
                    }

                    Style sView = new Style(typeof(TextBlock));
                    Style cS = new Style();
                    cS.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                    // Amount-like names are right-aligned. Central, State/UT and Integrated Tax
                    // are renamed inside lstCol itself, so the caller's list is changed. The
                    // header keeps the long name, because _hdr was set before the rename, but the
                    // binding uses CGST, SGST or IGST.
                    if (lstCol[i] == "Taxable Value" || lstCol[i] == "Central Tax" || lstCol[i] == "StateTax /UT Tax" || lstCol[i] == "Integrated Tax" || 
                        lstCol[i] == "Cess" || lstCol[i] == "Total Quantity" || lstCol[i] == "Rate of Tax" || lstCol[i] == "Payable"|| lstCol[i] == "Paid" ||
                        lstCol[i] == "Interest" || lstCol[i] == "Penalty" || lstCol[i] == "latefeeOthers" || lstCol[i] == "TaxPayable" || lstCol[i] == "Paidthroughcash")
                    {
                        if (lstCol[i] == "Central Tax")
                        {
                            lstCol[i] = "CGST";
                        }
                        else if (lstCol[i] == "StateTax /UT Tax")
                        {
                            lstCol[i] = "SGST";
                        }
                        else if (lstCol[i] == "Integrated Tax")
                        {
                            lstCol[i] = "IGST";
                        }
                        cS.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right));
                    }
                    else
                    {
                        // Every other column is left-aligned. All of them except HSN Code and UQC
                        // also get a white background, black text and no border.
                        if (lstCol[i] != "HSN Code" && lstCol[i] != "UQC")
                        {
                            cS.Setters.Add(new Setter(TextBox.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 255, 255, 255))));
                            cS.Setters.Add(new Setter(TextBox.ForegroundProperty, new SolidColorBrush(Color.FromArgb(255, 0, 0, 0))));
                            cS.Setters.Add(new Setter(TextBox.BorderBrushProperty, new BrushConverter().ConvertFromString("#FFDDDDDD")));
                            cS.Setters.Add(new Setter(TextBox.BorderThicknessProperty, new Thickness(0, 0, 0, 0)));
                        }
                        cS.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Left));
                    }
                    textCol.Header = _hdr;
                    // The binding path is the name with spaces, "&" and "/" removed. For example,
                    // "Taxable Value" binds to TaxableValue and "HSN Code" binds to HSNCode.
                    textCol.Binding = new Binding(lstCol[i].Replace(" ", "").Replace("&", "").Replace("/", ""));
                    textCol.IsReadOnly = blRead;
                    textCol.CanUserSort = false;
                    textCol.CellStyle = cS;
                    textCol.FontSize = 11;
                    textCol.Width = _srno;
                    // When a cell's displayed text is exactly "0", the trigger sets both its
                    // background and foreground to the same grey, so the zero blends into the
                    // cell.
                    Trigger tr = new Trigger();
                    tr.Property = TextBlock.TextProperty;
                    tr.Value = "0";
                    tr.Setters.Add(new Setter(TextBlock.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 166, 166, 166))));
                    sView.Triggers.Add(tr);
                    tr.Setters.Add(new Setter(TextBlock.ForegroundProperty, new SolidColorBrush(Color.FromArgb(255, 166, 166, 166))));
                    sView.Triggers.Add(tr);
                    textCol.ElementStyle = sView;
                    fgv.Columns.Add(textCol);
                    fgv.CanUserAddRows = false;
                }

            }
            catch (Exception ex)
            {
                // The error is shown and then logged with a timestamp. Columns added before the
                // failure stay on the grid.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1Summary] FGVCreation1to5 : " + ex.Message.ToString());
            }
        }
        #endregion
    }
}
