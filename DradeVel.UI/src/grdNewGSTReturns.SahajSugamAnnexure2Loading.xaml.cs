/*
 * Loads and prepares Sahaj/Sugam annexure data for the GST returns screen, fills two table-name
 * pickers and drives the read-only ANX-1 summary grid. LoadSahajSugamAnnexure2Data reads invoice
 * rows and then return rows through objNGR. It appends the second set to the first in the shared
 * fields lstTableSummary, lstSupplierWise and lstDocumentWise, flips the sign of chosen note types
 * and rolls supplier rows up per party. The table-name pickers start with a blank entry, and the
 * double-click handler relies on that order: summary row n maps to picker index n + 1. All but the
 * row-loading handler catch exceptions, show them in a message box and log them.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using TelsaRix.Schema;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        /// <summary>
        /// Returns true only when both reads give data and no step throws. A failure shows a
        /// message and returns false, and the shared lists keep whatever was assigned before the
        /// failure.
        /// </summary>
        private Boolean LoadSahajSugamAnnexure2Data()
        {
            try
            {
                // A freshly constructed summary supplies the starting figures, so the eight rows
                // below carry identical values and differ only in SNO and label.
                Annexure1Summary cls = new Annexure1Summary();
                // Fixed layout of the ANX-2 main grid: a heading row, the Accepted, Rejected and
                // Pending rows lettered a to c, then sub-total and gross ITC rows with an empty
                // SNO.
                List<Annexure1Summary> lstSummary = new List<Annexure1Summary>()
                {
                    new Annexure1Summary() { SNO = "1", NumberofRecords = cls.NumberofRecords, Typeofinwardsupplies = "3A - (3B) - Inward Supplies from registered persons (B2B) - (Other than supplies attracting Reverse Charge))", TaxableValue = Convert.ToString(cls.TaxableValue), Totaltax = Convert.ToString(cls.Totaltax), Centraltax = Convert.ToString(cls.Centraltax), Statetax = Convert.ToString(cls.Statetax), Integratedtax = Convert.ToString(cls.Integratedtax), Cess = Convert.ToString(cls.Cess) },
                    new Annexure1Summary() { SNO = "a", NumberofRecords = cls.NumberofRecords, Typeofinwardsupplies = "Accepted", TaxableValue = Convert.ToString(cls.TaxableValue), Totaltax = Convert.ToString(cls.Totaltax), Centraltax = Convert.ToString(cls.Centraltax), Statetax = Convert.ToString(cls.Statetax), Integratedtax = Convert.ToString(cls.Integratedtax), Cess = Convert.ToString(cls.Cess) },
                    new Annexure1Summary() { SNO = "b", NumberofRecords = cls.NumberofRecords, Typeofinwardsupplies = "Rejected", TaxableValue = Convert.ToString(cls.TaxableValue), Totaltax = Convert.ToString(cls.Totaltax), Centraltax = Convert.ToString(cls.Centraltax), Statetax = Convert.ToString(cls.Statetax), Integratedtax = Convert.ToString(cls.Integratedtax), Cess = Convert.ToString(cls.Cess) },
                    new Annexure1Summary() { SNO = "c", NumberofRecords = cls.NumberofRecords, Typeofinwardsupplies = "Pending", TaxableValue = Convert.ToString(cls.TaxableValue), Totaltax = Convert.ToString(cls.Totaltax), Centraltax = Convert.ToString(cls.Centraltax), Statetax = Convert.ToString(cls.Statetax), Integratedtax = Convert.ToString(cls.Integratedtax), Cess = Convert.ToString(cls.Cess) },
                    new Annexure1Summary() { SNO = "", NumberofRecords = cls.NumberofRecords, Typeofinwardsupplies = "Sub-total", TaxableValue = Convert.ToString(cls.TaxableValue), Totaltax = Convert.ToString(cls.Totaltax), Centraltax = Convert.ToString(cls.Centraltax), Statetax = Convert.ToString(cls.Statetax), Integratedtax = Convert.ToString(cls.Integratedtax), Cess = Convert.ToString(cls.Cess) },
                    new Annexure1Summary() { SNO = "", NumberofRecords = cls.NumberofRecords, Typeofinwardsupplies = "Gross ITC available [1a]", TaxableValue = Convert.ToString(cls.TaxableValue), Totaltax = Convert.ToString(cls.Totaltax), Centraltax = Convert.ToString(cls.Centraltax), Statetax = Convert.ToString(cls.Statetax), Integratedtax = Convert.ToString(cls.Integratedtax), Cess = Convert.ToString(cls.Cess) },
                    new Annexure1Summary() { SNO = "", NumberofRecords = cls.NumberofRecords, Typeofinwardsupplies = "Gross ITC rejected [1b]", TaxableValue = Convert.ToString(cls.TaxableValue), Totaltax = Convert.ToString(cls.Totaltax), Centraltax = Convert.ToString(cls.Centraltax), Statetax = Convert.ToString(cls.Statetax), Integratedtax = Convert.ToString(cls.Integratedtax), Cess = Convert.ToString(cls.Cess) },
                    new Annexure1Summary() { SNO = "", NumberofRecords = cls.NumberofRecords, Typeofinwardsupplies = "Gross ITC pending [1c]", TaxableValue = Convert.ToString(cls.TaxableValue), Totaltax = Convert.ToString(cls.Totaltax), Centraltax = Convert.ToString(cls.Centraltax), Statetax = Convert.ToString(cls.Statetax), Integratedtax = Convert.ToString(cls.Integratedtax), Cess = Convert.ToString(cls.Cess) },
                };

                Annexure1Summary cls1 = new Annexure1Summary();
                List<Annexure1Summary> lstReturnSummary = new List<Annexure1Summary>();
                List<ExclusionData> lstExclusion = new List<ExclusionData>();
                // Passed by ref to each read so the data layer can hand back its own error text.
                string sErrMsg = string.Empty;
                // First read, for invoice data. It takes the company, the selected return type
                // index, the constants 2 and 0, the taxpayer, tag and place-of-supply settings,
                // and the period as one string with the from and to dates joined by " and ".
                var drANX1 = objNGR.GetANX1ANX2Data(iCompId,
                                                     cmbTypeofReturn.SelectedIndex,
                                                     2,
                                                     0,
                                                     _Statuatoryreturns.iTypeofTaxpayers,
                                                     _Statuatoryreturns.Preferences.iTag,
                                                     _Statuatoryreturns.iTagMasterId,
                                                     _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate,
                                                     _Statuatoryreturns.iPrefPOSCode,
                                                     _Statuatoryreturns.iShipAddIsASeperateMaster,
                                                     ref sErrMsg);
                if (drANX1 != null)
                {
                    // Data counts as present when any of the first three items is non-null; the
                    // fourth and fifth items are taken as they are, without a check.
                    if (drANX1.Item1 != null || drANX1.Item2 != null || drANX1.Item3 != null) //Annexture1 Summary data
                    {
                        // These assignments replace the field lists rather than extend them, which
                        // drops anything left from an earlier load and gives the second read a
                        // fresh base to append to.
                        lstTableSummary = drANX1.Item1;
                        lstExclusion = drANX1.Item2;
                        lstReturnSummary = drANX1.Item3;
                        lstSupplierWise = drANX1.Item4;
                        lstDocumentWise = drANX1.Item5;
                    }
                    else
                    {
                        // The data layer's message is preferred, and the fixed text appears only
                        // when sErrMsg came back blank or whitespace.
                        FMessageBox.Show(string.IsNullOrWhiteSpace(sErrMsg) ? "Error (Inovices) in database." : sErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }         
                }
                else
                {
                    FMessageBox.Show(string.IsNullOrWhiteSpace(sErrMsg) ? "Error (Inovices) in database." : sErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // Both are reset before the second read so that a result or message from the first
                // read cannot be taken for one from this read.
                drANX1 = null;
                sErrMsg = string.Empty;
                // Second read, with the same arguments, for return-side rows. It has to follow the
                // first read because its results are appended to the lists that read filled.
                drANX1 = objNGR.GetANX1ANX2ReturnsData(iCompId,
                                                     cmbTypeofReturn.SelectedIndex,
                                                     2,
                                                     0,
                                                     _Statuatoryreturns.iTypeofTaxpayers,
                                                     _Statuatoryreturns.Preferences.iTag,
                                                     _Statuatoryreturns.iTagMasterId,
                                                     _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate,
                                                     _Statuatoryreturns.iPrefPOSCode,
                                                     _Statuatoryreturns.iShipAddIsASeperateMaster,
                                                     ref sErrMsg);
                if (drANX1 != null)
                {
                    if (drANX1.Item1 != null || drANX1.Item2 != null || drANX1.Item3 != null) //Annexture1 Summary data
                    {
                        // Enumerable.Concat throws ArgumentNullException when either side is null,
                        // so a null item from either read ends in the catch block and a false
                        // result.
                        lstTableSummary = lstTableSummary.Concat(drANX1.Item1).ToList();
                        lstExclusion = lstExclusion.Concat(drANX1.Item2).ToList();
                        lstReturnSummary = lstReturnSummary.Concat(drANX1.Item3).ToList();
                        lstSupplierWise = lstSupplierWise.Concat(drANX1.Item4).ToList();
                        lstDocumentWise = lstDocumentWise.Concat(drANX1.Item5).ToList();
                    }
                    else
                    {
                        // Same message rule as the first read; only the fixed fallback text
                        // differs.
                        FMessageBox.Show(string.IsNullOrWhiteSpace(sErrMsg) ? "Error (Returns) in database." : sErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                {
                    FMessageBox.Show(string.IsNullOrWhiteSpace(sErrMsg) ? "Error (Returns) in database." : sErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // Exclusion Data Binding
                BindDataintoFGrids<ExclusionData>(FGVSahajSugamExclusionDataANX2, lstExclusion);

                // The sign pass and the roll-up run only when at least one supplier row came back.
                if (lstSupplierWise.Count > 0)
                {
                    // Negation takes a null or empty amount as 0, as the sums below do.
                    lstSupplierWise.ForEach(x =>
                    {
                        // Credit notes of every business type except the six named here are
                        // negated, and the else-if negates debit notes of exactly those six types;
                        // all other rows keep their sign. The comparisons are exact,
                        // case-sensitive string matches. For example, a B2B Credit Note of 500
                        // becomes -500, an RCM Debit Note of 200 becomes -200, and an RCM Credit
                        // Note of 500 stays 500.
                        if (x.DocumentType == "Credit Note" && x.NRBusinessType != "PurB2B" && x.NRBusinessType != "RCM" && x.NRBusinessType != "IMPS" && x.NRBusinessType != "IMPG" && x.NRBusinessType != "IMPGSEZ" && x.NRBusinessType != "ISD")
                        {
                            // All six amount fields flip together and are written back as text,
                            // while NoofInvoices keeps its sign.
                            x.TotalInvoicevalue = Convert.ToString(ToDecimalOrZero(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(ToDecimalOrZero(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(ToDecimalOrZero(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(ToDecimalOrZero(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(ToDecimalOrZero(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(ToDecimalOrZero(x.TotalCess) * -1);
                        }
                        else if (x.DocumentType == "Debit Note" && (x.NRBusinessType == "PurB2B" || x.NRBusinessType == "RCM" || x.NRBusinessType == "IMPS" || x.NRBusinessType == "IMPG" || x.NRBusinessType == "IMPGSEZ" || x.NRBusinessType == "ISD"))
                        {
                            x.TotalInvoicevalue = Convert.ToString(ToDecimalOrZero(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(ToDecimalOrZero(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(ToDecimalOrZero(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(ToDecimalOrZero(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(ToDecimalOrZero(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(ToDecimalOrZero(x.TotalCess) * -1);
                        }
                    });

                    // Must run after the sign pass so that negated notes reduce the totals. Rows
                    // sharing all fourteen key fields collapse into one new Annexure1TableSummary
                    // with summed count and amounts. RevisedCustomervendorname comes from the
                    // group's first row, and fields outside the projection, such as DocumentType,
                    // are not carried over. A blank value adds 0, but non-numeric text makes
                    // Convert throw into the catch. Example: a 1000 invoice and a 200 B2B credit
                    // note, already -200, for one party give TotalInvoicevalue 800.
                    lstSupplierWise = lstSupplierWise.GroupBy(x => new { x.NRBusinessType, x.Customervendor, x.Customervendorname, x.CustomerVendorCode, x.PlaceofSupply, x.GSTIN, x.RecipientGSTINUIN, x.EcommerceGSTIN, x.OriginalCustomervendor, x.OriginalCustomervendorname, x.RevisedCustomervendor, x.OriginalGSTIN, x.RevisedGSTIN, x.OriginalRecipientGSTINUIN })
                      .Select(y => new Annexure1TableSummary()
                      {
                          NRBusinessType = y.Key.NRBusinessType,
                          Customervendor = y.Key.Customervendor,
                          Customervendorname = y.Key.Customervendorname,
                          CustomerVendorCode = y.Key.CustomerVendorCode,
                          PlaceofSupply = y.Key.PlaceofSupply,
                          GSTIN = y.Key.GSTIN,
                          RecipientGSTINUIN = y.Key.RecipientGSTINUIN,
                          EcommerceGSTIN = y.Key.EcommerceGSTIN,
                          NoofInvoices = y.Sum(z => string.IsNullOrEmpty(z.NoofInvoices) ? 0 : Convert.ToInt32(z.NoofInvoices)).ToString(),
                          TotalInvoicevalue = y.Sum(z => string.IsNullOrEmpty(z.TotalInvoicevalue) ? 0 : Convert.ToDecimal(z.TotalInvoicevalue)).ToString(),
                          Totaltaxablevalue = y.Sum(z => string.IsNullOrEmpty(z.Totaltaxablevalue) ? 0 : Convert.ToDecimal(z.Totaltaxablevalue)).ToString(),
                          TotalIntegratedtax = y.Sum(z => string.IsNullOrEmpty(z.TotalIntegratedtax) ? 0 : Convert.ToDecimal(z.TotalIntegratedtax)).ToString(),
                          TotalCentraltax = y.Sum(z => string.IsNullOrEmpty(z.TotalCentraltax) ? 0 : Convert.ToDecimal(z.TotalCentraltax)).ToString(),
                          TotalStateUTtax = y.Sum(z => string.IsNullOrEmpty(z.TotalStateUTtax) ? 0 : Convert.ToDecimal(z.TotalStateUTtax)).ToString(),
                          TotalCess = y.Sum(z => string.IsNullOrEmpty(z.TotalCess) ? 0 : Convert.ToDecimal(z.TotalCess)).ToString(),
                          OriginalCustomervendor = y.Key.OriginalCustomervendor,
                          OriginalCustomervendorname = y.Key.OriginalCustomervendorname,
                          RevisedCustomervendor = y.Key.RevisedCustomervendor,
                          RevisedCustomervendorname = y.First().RevisedCustomervendorname,
                          OriginalGSTIN = y.Key.OriginalGSTIN,
                          RevisedGSTIN = y.Key.RevisedGSTIN,
                          OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN
                      }).ToList();

                }

                // In the return summary every Debit Note row is negated whatever its business
                // type, and only the five amounts below change sign.
                lstReturnSummary.ForEach(x =>
                {
                    if (x.DocumentType == "Debit Note")
                    {
                        x.TaxableValue = Convert.ToString(ToDecimalOrZero(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(ToDecimalOrZero(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(ToDecimalOrZero(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(ToDecimalOrZero(x.Statetax) * -1);
                        x.Cess = Convert.ToString(ToDecimalOrZero(x.Cess) * -1);
                    }
                });

                // The main ANX-2 grid is bound to the eight fixed rows built at the start, not to
                // the lists loaded above.
                DGVSahajSugamANX2Main.ItemsSource = lstSummary;
            }
            catch (Exception ex)
            {
                // Any exception from the reads, the Concat calls, the conversions or the binding
                // lands here and makes the method return false.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The log line records the current time, the method name and the exception
                // message.
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] LoadSahajSugamAnnexure2Data() : " + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the ANX-1 table picker. The entry list depends on the return type index: 4 adds
        /// RCM as ID 2, 7 adds B2B as ID 2 and RCM as ID 3, and any other index leaves only the
        /// blank entry and B2C.
        /// </summary>
        private void BindSahajSugamANX1TableNames()
        {
            try
            {
                List<IDName> lstTableSR = new List<IDName>();
                // The blank entry at index 0 is what shifts every real table to index row + 1 in
                // the double-click handler.
                lstTableSR.Add(new IDName() { ID = 0, Name = "" });
                lstTableSR.Add(new IDName() { ID = 1, Name = "3A- Supplies to unregistered persons/consumers (B2C)" });
                if (cmbTypeofReturn.SelectedIndex == 4)
                {
                    lstTableSR.Add(new IDName() { ID = 2, Name = "3H- Inward supplies attracting reverse charge (RCM)" });
                }
                else if (cmbTypeofReturn.SelectedIndex == 7)
                {
                    lstTableSR.Add(new IDName() { ID = 2, Name = "3B- Supplies to registered persons (B2B) (other than those attracting reverse charge)(including edit/amendment))" });
                    lstTableSR.Add(new IDName() { ID = 3, Name = "3H- Inward supplies attracting reverse charge (RCM)" });
                }

                // SelectedValue yields the ID and the list shows Name. Selecting index 0 leaves
                // the picker on the blank entry after every rebind.
                cmbSahajSugamTableNameANX1.ItemsSource = lstTableSR;
                cmbSahajSugamTableNameANX1.DisplayMemberPath = "Name";
                cmbSahajSugamTableNameANX1.SelectedValuePath = "ID";
                cmbSahajSugamTableNameANX1.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] BindSahajSugamANX1TableNames : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Fills the ANX-2 table picker with a blank entry and the single B2B inward table, then
        /// selects the blank entry.
        /// </summary>
        private void BindSahajSugamANX2TableNames()
        {
            try
            {
                List<IDName> lstTableSR = new List<IDName>();
                lstTableSR.Add(new IDName() { ID = 0, Name = "" });
                lstTableSR.Add(new IDName() { ID = 1, Name = "3A - (3B) - Inward Supplies from registered persons (B2B) - (Other than supplies attracting Reverse Charge))" });

                cmbSahajSugamTableNameANX2.ItemsSource = lstTableSR;
                cmbSahajSugamTableNameANX2.DisplayMemberPath = "Name";
                cmbSahajSugamTableNameANX2.SelectedValuePath = "ID";
                cmbSahajSugamTableNameANX2.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] BindSahajSugamANX2TableNames : " + ex.Message.ToString());
            }
        }

        #region DataGrid Events

        /// <summary>
        /// DGVSahajSugamANX1Main grid Event implemented along with clrReadOnly and Read Only Property.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DGVSahajSugamANX1Main_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Every row is tinted with clrReadOnly and disabled, so the ANX-1 summary is view-only
            // and no cell can be edited.
            e.Row.Background = new SolidColorBrush(clrReadOnly);
            e.Row.IsEnabled = false;
        }

        /// <summary>
        /// DGVSahajSugamANX1Main DataGrid Mouse Double click event for summary
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DGVSahajSugamANX1Main_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Marked handled before anything else so the double-click does not bubble further,
                // even when a later step throws.
                e.Handled = true;
                // The row is found from the mouse position, and -1 means the click missed every
                // row, in which case nothing happens.
                int prevRowIndex = GetDataGridItemCurrentRowIndex(e.GetPosition, DGVSahajSugamANX1Main);
                if (prevRowIndex > -1)
                {
                    List<string> lstStatusColumnCaptions = new List<string>();
                    // Captions handed to the sub-grid window for its columns.
                    lstStatusColumnCaptions = new List<string>() { "Document Type", "No of Invoices", "Total taxable value", "Integrated tax", "Central tax", "State tax/UT tax", "Cess" };
                    // The clicked index picks the label from this list that is passed to the
                    // window; an index past the list's end throws into the catch.
                    List<Annexure1Summary> lstAnnexure1Summary = GetSahajSugamAnnexure1Data();
                    string strrow = lstAnnexure1Summary[prevRowIndex].OutwardInwardSupplyType;
                    // Summary rows are matched by SNO, which is the row index plus one, so row 0
                    // matches SNO "1". If no row matches, [0] throws and the catch reports it.
                    string NumberofRecords = lstMainSummary.Where(x => x.SNO == (prevRowIndex + 1).ToString()).ToList()[0].NumberofRecords;
                    // A blank record count means there is nothing to break down, so no window
                    // opens.
                    if (!string.IsNullOrEmpty(NumberofRecords))
                    {
                        wndSummarySubGrid wndstatus = new wndSummarySubGrid(strrow, lstStatusColumnCaptions, lstMainSummary.Where(x => x.SNO == (prevRowIndex + 1).ToString()).ToList());
                        // ShowDialog blocks until the window closes, so iAnn1Navigate is read only
                        // after the user has finished with it.
                        wndstatus.ShowDialog();
                        // A value of -1 or lower means no navigation. Values 0, 1 and 2 pick
                        // document type entries 1, 2 and 3, and any higher value switches the
                        // table and tabs without changing the document type.
                        if (wndstatus.iAnn1Navigate > -1)
                        {
                            // Row n maps to table-name entry n + 1 because of the blank first
                            // entry, so row 0 selects B2C.
                            cmbSahajSugamTableNameANX1.SelectedIndex = prevRowIndex + 1;

                            if (wndstatus.iAnn1Navigate == 0)
                            {
                                cmbSahajSugamTSSDocumentTypeANX1.SelectedIndex = 1;
                            }
                            else if (wndstatus.iAnn1Navigate == 1)
                            {
                                cmbSahajSugamTSSDocumentTypeANX1.SelectedIndex = 2;
                            }
                            else if (wndstatus.iAnn1Navigate == 2)
                            {
                                cmbSahajSugamTSSDocumentTypeANX1.SelectedIndex = 3;
                            }

                            //Navigate to relavent tabs
                            tabSahajSugamTableSummaryAnn1.IsSelected = true;
                            // The table-summary tab is selected first and then its document-wise
                            // tab, so the view ends on the document list for the chosen table and
                            // type.
                            tabSahajSugamTSDocumentWiseANX1.IsSelected = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are shown and logged but not rethrown, so the grid stays usable
                // after a failed double-click.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] DGVSahajSugamANX1Main_MouseDoubleClick : " + ex.Message.ToString());
            }
        }
        #endregion
    }
}
