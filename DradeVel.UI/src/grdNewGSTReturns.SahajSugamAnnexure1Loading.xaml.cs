/*
 * Builds the summary grid for an Annexure-1 return inside the grdNewGSTReturns grid control.
 * LoadSahajSugamAnnexure1Data pulls two result sets from objNGR, one through GetANX1ANX2Data and
 * one through GetANX1ANX2ReturnsData, and joins their five lists. It shows the exclusion list in
 * its own grid. It then flips the sign of credit notes outside RCM and of debit notes under RCM,
 * and totals the supplier-wise rows per party and the main rows per business and document type. It
 * lays those totals out as numbered sections: B2C first, then either RCM alone or B2B and RCM,
 * depending on cmbTypeofReturn. The class-level lists lstTableSummary, lstSupplierWise,
 * lstDocumentWise and lstMainSummary are overwritten on each run, and each failure path shows a
 * message box and returns false.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;
using DataObject = System.Windows.DataObject;
using DataTable = System.Data.DataTable;
using Grid = System.Windows.Controls.Grid;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using TextBox = System.Windows.Controls.TextBox;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridRow = System.Windows.Controls.DataGridRow;
using ProgressBar = System.Windows.Controls.ProgressBar;
using Line = System.Windows.Shapes.Line;
using Label = System.Windows.Controls.Label;
using System.Web.UI;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        #region <---NonPOS Service Report-->

        /// <summary>
        /// Returns true once DGVSahajSugamANX1Main holds the merged section rows. Returns false
        /// after showing an error when either fetch yields nothing usable or any step throws.
        /// Callers should check the result before using the class-level lists, because a failure
        /// partway through can leave them holding data from the first fetch only.
        /// </summary>
        private bool LoadSahajSugamAnnexure1Data()
        {
            // Every exception below, including a failed string-to-number conversion, is caught at
            // the end and turned into a false result.
            try
            {
                Annexure1Summary objData = new Annexure1Summary();
                List<Annexure1Summary> lstAnnx1Main = new List<Annexure1Summary>();
                // These start empty and are replaced by the fetched lists when the first fetch
                // succeeds.
                List<ExclusionData> lstExclusionDetails = new List<ExclusionData>();

                // Both fetches share this variable and can write error text into it through ref.
                string sMsg = string.Empty;
                // The first fetch reads the invoice side. The period goes in as one string, with
                // the from and to values joined by " and ", so A and B become "A and B".
                var lstREturnData = objNGR.GetANX1ANX2Data(iCompId, cmbTypeofReturn.SelectedIndex, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.Preferences.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate, _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref sMsg);
                // The fetch counts as usable when the result exists and at least one of its first
                // three lists is non-null. Item4 and Item5 are not checked here.
                if (lstREturnData != null && ((lstREturnData.Item1 != null || lstREturnData.Item2 != null) || lstREturnData.Item3 != null))
                {
                    // The tuple order is fixed: Item1 is the table summary, Item2 the exclusions,
                    // Item3 the main summary rows, Item4 the supplier-wise rows and Item5 the
                    // document-wise rows. The second fetch relies on the same order.
                    lstTableSummary = lstREturnData.Item1;
                    lstExclusionDetails = lstREturnData.Item2;
                    lstAnnx1Main = lstREturnData.Item3;

                    // lstSupplierWise and lstDocumentWise are class-level, so from here on other
                    // code on this control sees the freshly fetched rows.
                    lstSupplierWise = lstREturnData.Item4;
                    lstDocumentWise = lstREturnData.Item5;
                }
                else
                {
                    // When sMsg is blank, the fallback text names the invoice fetch, so the user
                    // can tell which of the two fetches failed.
                    FControls.FMessageBox.Show(string.IsNullOrWhiteSpace(sMsg) ? "Error (Inovices) in database." : sMsg, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return false;
                }
                lstREturnData=null;
                // The second fetch uses the same arguments for the returns side. Its lists are
                // appended to the first fetch's lists, so every later total covers both.
                lstREturnData = objNGR.GetANX1ANX2ReturnsData(iCompId, cmbTypeofReturn.SelectedIndex, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.Preferences.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate, _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref sMsg);
                if (lstREturnData != null && ((lstREturnData.Item1 != null || lstREturnData.Item2 != null) || lstREturnData.Item3 != null))
                {
                    // Concat keeps both sets. A party or document type present in both fetches
                    // therefore appears twice here, and only the GroupBy steps further down merge
                    // those entries.
                    lstTableSummary = lstTableSummary.Concat(lstREturnData.Item1).ToList();
                    lstExclusionDetails = lstExclusionDetails.Concat(lstREturnData.Item2).ToList();
                    lstAnnx1Main = lstAnnx1Main.Concat(lstREturnData.Item3).ToList();

                    lstSupplierWise = lstSupplierWise.Concat(lstREturnData.Item4).ToList();
                    lstDocumentWise = lstDocumentWise.Concat(lstREturnData.Item5).ToList();
                }
                else
                {
                    // This uses the same fallback as above but with the Returns wording. At this
                    // point the class-level lists still hold only the first fetch's data.
                    FControls.FMessageBox.Show(string.IsNullOrWhiteSpace(sMsg) ? "Error (Returns) in database." : sMsg, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return false;
                }

                // The exclusion grid is filled before any totals are built. It stays populated
                // even if a later step throws and the method returns false.
                BindDataintoFGrids<DradeVel.DataStructs.ExclusionData>(FGVSahajSugamExclusionData, lstExclusionDetails);

                List<Annexure1Summary> lstAnnexure1MainFinal = new List<Annexure1Summary>();
                List<Annexure1Summary> lstAnnexure1Main = new List<Annexure1Summary>();

                // Supplier-wise totals are built only when there are rows. With zero rows the list
                // is left as fetched.
                if (lstSupplierWise.Count > 0)
                {
                    lstSupplierWise.ForEach(x =>
                    {
                        // The main-summary loop below shares this sign rule. Credit notes outside
                        // RCM and debit notes under RCM are stored as negative amounts, so summing
                        // reduces the totals: an invoice of 1000 and a credit note of 150 for the
                        // same party end as 850. Credit notes under RCM and debit notes outside
                        // RCM keep their sign. The change is made in place on the fetched objects.
                        if (x.DocumentType == "Credit Note" && x.NRBusinessType != "RCM")
                        {
                            // A null or empty string counts as 0; a non-numeric string throws,
                            // which lands in the catch and makes the method return false.
                            x.TotalInvoicevalue = Convert.ToString(ToDecimalOrZero(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(ToDecimalOrZero(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(ToDecimalOrZero(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(ToDecimalOrZero(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(ToDecimalOrZero(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(ToDecimalOrZero(x.TotalCess) * -1);
                        }
                        else if (x.DocumentType == "Debit Note" && x.NRBusinessType == "RCM")
                        {
                            // This applies the same negation as the credit-note branch, to debit
                            // notes whose business type is RCM.
                            x.TotalInvoicevalue = Convert.ToString(ToDecimalOrZero(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(ToDecimalOrZero(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(ToDecimalOrZero(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(ToDecimalOrZero(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(ToDecimalOrZero(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(ToDecimalOrZero(x.TotalCess) * -1);
                        }
                    });

                    // This collapses the rows to one per party and business-type key. DocumentType
                    // is not in the key, so invoices and notes for one party fold into a single
                    // row; that is why the signs were set first. Each amount is summed as a
                    // decimal and each count as an int, with null or empty strings counted as 0.
                    // The result replaces lstSupplierWise with new Annexure1TableSummary objects.
                    lstSupplierWise = lstSupplierWise.GroupBy(x => new { x.NRBusinessType, x.Customervendor, x.Customervendorname, x.CustomerVendorCode, x.PlaceofSupply, x.GSTIN, x.RecipientGSTINUIN, x.GSTINPAN, x.RecipientGSTINPAN, x.EcommerceGSTIN, x.OriginalCustomervendor,x.OriginalCustomervendorname, x.RevisedCustomervendor, x.RevisedCustomervendorname, x.OriginalGSTIN, x.RevisedGSTIN,x.OriginalRecipientGSTINUIN }
                            ).Select(y => new Annexure1TableSummary
                            {
                                NRBusinessType = y.Key.NRBusinessType,
                                Customervendor = y.Key.Customervendor,
                                Customervendorname = y.Key.Customervendorname,
                                CustomerVendorCode = y.Key.CustomerVendorCode,
                                PlaceofSupply = y.Key.PlaceofSupply,
                                GSTIN = y.Key.GSTIN,
                                RecipientGSTINUIN = y.Key.RecipientGSTINUIN,
                                EcommerceGSTIN = y.Key.EcommerceGSTIN,
                                GSTINPAN = y.Key.GSTINPAN,
                                RecipientGSTINPAN = y.Key.RecipientGSTINPAN,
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
                                RevisedCustomervendorname = y.Key.RevisedCustomervendorname,
                                OriginalGSTIN = y.Key.OriginalGSTIN,
                                RevisedGSTIN = y.Key.RevisedGSTIN,
                                OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN,
                            }).ToList();
                }

                // This applies the same sign rule to the main summary rows, covering TaxableValue,
                // the three tax fields and cess. The count fields stay positive.
                lstAnnx1Main.ForEach(x =>
                {
                    if (x.DocumentType == "Credit Note" && x.NRBusinessType != "RCM")
                    {
                        // ToDecimalOrZero maps a blank field to 0 before negation, so a blank
                        // TaxableValue comes out as the text of zero rather than staying blank.
                        x.TaxableValue = Convert.ToString(ToDecimalOrZero(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(ToDecimalOrZero(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(ToDecimalOrZero(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(ToDecimalOrZero(x.Statetax) * -1);
                        x.Cess = Convert.ToString(ToDecimalOrZero(x.Cess) * -1);
                    }
                    else if (x.DocumentType == "Debit Note" && x.NRBusinessType == "RCM")
                    {
                        x.TaxableValue = Convert.ToString(ToDecimalOrZero(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(ToDecimalOrZero(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(ToDecimalOrZero(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(ToDecimalOrZero(x.Statetax) * -1);
                        x.Cess = Convert.ToString(ToDecimalOrZero(x.Cess) * -1);
                    }
                });

                // This builds one row per business type and document type, so B2C Invoice and B2C
                // Credit Note stay as separate rows. Totaltaxablevalue is filled from the
                // TaxableValue sum and StatetaxUTtax from the Statetax sum, so each pair always
                // carries equal values. Fields that are neither in the key nor summed, such as
                // VType, are not set on the new rows.
                lstAnnx1Main = lstAnnx1Main.GroupBy(x => new { x.NRBusinessType, x.DocumentType }).Select(z => new Annexure1Summary
                {
                    NRBusinessType = z.Key.NRBusinessType,
                    DocumentType = z.Key.DocumentType,
                    NumberofRecords = z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)).ToString(),
                    NoofInvoices = z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)).ToString(),
                    TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDecimal(k.TaxableValue)).ToString(),
                    Totaltaxablevalue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDecimal(k.TaxableValue)).ToString(),
                    Centraltax = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDecimal(k.Centraltax)).ToString(),
                    Statetax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? 0 : Convert.ToDecimal(k.Statetax)).ToString(),
                    StatetaxUTtax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? 0 : Convert.ToDecimal(k.Statetax)).ToString(),
                    Integratedtax = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDecimal(k.Integratedtax)).ToString(),
                    Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDecimal(k.Cess)).ToString(),
                }).ToList();

                // This object is never filled in this method, so the placeholder rows built from
                // it carry only the default values of a new Annexure1Summary.
                Annexure1Summary grandToatalSubTable = new Annexure1Summary();
                List<Annexure1Summary> lstDocumentWiseDetils = new List<Annexure1Summary>();
                // Section 1 gets one row per B2C document type taken from the grouped list.
                lstDocumentWiseDetils = lstAnnx1Main.Where(x => x.NRBusinessType == "B2C").ToList();
                if (lstDocumentWiseDetils.Count > 0)
                {
                    foreach (Annexure1Summary docDat in lstDocumentWiseDetils)
                    {
                        // NoofInvoices is set from the record count, so both count columns show
                        // the same number in these rows. Totaltaxablevalue repeats TaxableValue,
                        // and StateUTtax repeats Statetax.
                        lstAnnexure1MainFinal.Add(new Annexure1Summary
                        {
                            bExpand = "false",
                            SNO = "1",
                            VType = docDat.VType,
                            DocumentType = docDat.DocumentType,
                            NoofInvoices = docDat.NumberofRecords,
                            NumberofRecords = docDat.NumberofRecords,
                            OutwardInwardSupplyType = "3A- Supplies to unregistered persons/consumers (B2C)",
                            TaxableValue = docDat.TaxableValue,
                            Totaltaxablevalue = docDat.TaxableValue,
                            Centraltax = docDat.Centraltax,
                            Statetax = docDat.Statetax,
                            StateUTtax = docDat.Statetax,
                            Integratedtax = docDat.Integratedtax,
                            Cess = docDat.Cess,
                        });
                    }
                }
                else
                {
                    // With no B2C rows, one placeholder row keeps section 1 in the grid. It has no
                    // DocumentType. If its fields are null or empty, the final grouping counts
                    // them as 0, which gives 0.00 amounts and blank counts.
                    lstAnnexure1MainFinal.Add(new Annexure1Summary
                    {
                        bExpand = "false",
                        SNO = "1",
                        NumberofRecords = grandToatalSubTable.NumberofRecords,
                        OutwardInwardSupplyType = "3A- Supplies to unregistered persons/consumers (B2C)",
                        TaxableValue = Convert.ToString(grandToatalSubTable.TaxableValue),
                        Centraltax = Convert.ToString(grandToatalSubTable.Centraltax),
                        Statetax = Convert.ToString(grandToatalSubTable.Statetax),
                        Integratedtax = Convert.ToString(grandToatalSubTable.Integratedtax),
                        Cess = Convert.ToString(grandToatalSubTable.Cess),
                    });
                }
                // Return type index 4 gets only an RCM section, numbered 2. Every other index gets
                // B2B as section 2 and RCM as section 3. The SNO strings decide both the final
                // grouping and, through the order in which rows are added, the row order in the
                // grid.
                if ((cmbTypeofReturn.SelectedIndex == 4))
                {
                    // This is the same per-document-type copy as the B2C block, filtered on RCM.
                    lstDocumentWiseDetils = lstAnnx1Main.Where(x => x.NRBusinessType == "RCM").ToList();
                    if (lstDocumentWiseDetils.Count > 0)
                    {
                        foreach (Annexure1Summary docDat in lstDocumentWiseDetils)
                        {
                            lstAnnexure1MainFinal.Add(new Annexure1Summary
                            {
                                bExpand = "false",
                                SNO = "2",
                                VType = docDat.VType,
                                DocumentType = docDat.DocumentType,
                                NoofInvoices = docDat.NumberofRecords,
                                NumberofRecords = docDat.NumberofRecords,
                                OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                                TaxableValue = docDat.TaxableValue,
                                Totaltaxablevalue = docDat.TaxableValue,
                                Centraltax = docDat.Centraltax,
                                Statetax = docDat.Statetax,
                                StateUTtax = docDat.Statetax,
                                Integratedtax = docDat.Integratedtax,
                                Cess = docDat.Cess,
                            });
                        }
                    }
                    else
                    {
                        // This placeholder keeps the RCM section present when there are no RCM
                        // rows.
                        lstAnnexure1MainFinal.Add(new Annexure1Summary
                        {
                            bExpand = "false",
                            SNO = "2",
                            NumberofRecords = grandToatalSubTable.NumberofRecords,
                            OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                            TaxableValue = Convert.ToString(grandToatalSubTable.TaxableValue),
                            Centraltax = Convert.ToString(grandToatalSubTable.Centraltax),
                            Statetax = Convert.ToString(grandToatalSubTable.Statetax),
                            Integratedtax = Convert.ToString(grandToatalSubTable.Integratedtax),
                            Cess = Convert.ToString(grandToatalSubTable.Cess),
                        });
                    }
                }
                else
                {
                    // Only the business type SalB2B feeds the B2B section. Grouped rows with a
                    // business type other than B2C, RCM or SalB2B appear in no section, and under
                    // index 4 SalB2B rows are left out as well.
                    lstDocumentWiseDetils = lstAnnx1Main.Where(x => x.NRBusinessType == "SalB2B").ToList();
                    if (lstDocumentWiseDetils.Count > 0)
                    {
                        foreach (Annexure1Summary docDat in lstDocumentWiseDetils)
                        {
                            lstAnnexure1MainFinal.Add(new Annexure1Summary
                            {
                                bExpand = "false",
                                SNO = "2",
                                VType = docDat.VType,
                                DocumentType = docDat.DocumentType,
                                NoofInvoices = docDat.NumberofRecords,
                                NumberofRecords = docDat.NumberofRecords,
                                OutwardInwardSupplyType = "3B- Supplies to registered persons (B2B) (other than those attracting reverse charge)(including edit/amendment))",
                                TaxableValue = docDat.TaxableValue,
                                Totaltaxablevalue = docDat.TaxableValue,
                                Centraltax = docDat.Centraltax,
                                Statetax = docDat.Statetax,
                                StateUTtax = docDat.Statetax,
                                Integratedtax = docDat.Integratedtax,
                                Cess = docDat.Cess,
                            });
                        }
                    }
                    else
                    {
                        // This placeholder keeps section 2 present when there are no SalB2B rows.
                        lstAnnexure1MainFinal.Add(new Annexure1Summary
                        {
                            bExpand = "false",
                            SNO = "2",
                            NumberofRecords = grandToatalSubTable.NumberofRecords,
                            OutwardInwardSupplyType = "3B- Supplies to registered persons (B2B) (other than those attracting reverse charge)(including edit/amendment))",
                            TaxableValue = Convert.ToString(grandToatalSubTable.TaxableValue),
                            Centraltax = Convert.ToString(grandToatalSubTable.Centraltax),
                            Statetax = Convert.ToString(grandToatalSubTable.Statetax),
                            Integratedtax = Convert.ToString(grandToatalSubTable.Integratedtax),
                            Cess = Convert.ToString(grandToatalSubTable.Cess),
                        });
                    }

                    // RCM is numbered 3 here because B2B already took 2.
                    lstDocumentWiseDetils = lstAnnx1Main.Where(x => x.NRBusinessType == "RCM").ToList();
                    if (lstDocumentWiseDetils.Count > 0)
                    {
                        foreach (Annexure1Summary docDat in lstDocumentWiseDetils)
                        {
                            lstAnnexure1MainFinal.Add(new Annexure1Summary
                            {
                                bExpand = "false",
                                SNO = "3",
                                VType = docDat.VType,
                                DocumentType = docDat.DocumentType,
                                NoofInvoices = docDat.NumberofRecords,
                                NumberofRecords = docDat.NumberofRecords,
                                OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                                TaxableValue = docDat.TaxableValue,
                                Totaltaxablevalue = docDat.TaxableValue,
                                Centraltax = docDat.Centraltax,
                                Statetax = docDat.Statetax,
                                StateUTtax = docDat.Statetax,
                                Integratedtax = docDat.Integratedtax,
                                Cess = docDat.Cess,
                            });
                        }
                    }
                    else
                    {
                        lstAnnexure1MainFinal.Add(new Annexure1Summary
                        {
                            bExpand = "false",
                            SNO = "3",
                            NumberofRecords = grandToatalSubTable.NumberofRecords,
                            OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                            TaxableValue = Convert.ToString(grandToatalSubTable.TaxableValue),
                            Centraltax = Convert.ToString(grandToatalSubTable.Centraltax),
                            Statetax = Convert.ToString(grandToatalSubTable.Statetax),
                            Integratedtax = Convert.ToString(grandToatalSubTable.Integratedtax),
                            Cess = Convert.ToString(grandToatalSubTable.Cess),
                        });
                    }
                }

                // lstMainSummary keeps the per-document-type rows, with their DocumentType, before
                // the next line merges them. That GroupBy builds a new list, so this reference
                // still points at the unmerged rows.
                lstMainSummary = lstAnnexure1MainFinal;


                // This merges each section into one grid row, with amounts formatted to two
                // decimals and counts blanked when their sum is 0 or less. For example, B2C
                // Invoice with 5 records and 1000 taxable plus B2C Credit Note with 2 records and
                // -200 give one section 1 row of 7 records and 800.00. Sections keep the order in
                // which their rows were added, because GroupBy keeps the order in which it first
                // sees each key.
                lstAnnexure1MainFinal = lstAnnexure1MainFinal.GroupBy(x => new { x.SNO, x.OutwardInwardSupplyType }).Select(z => new Annexure1Summary
                {
                    bExpand = "false",
                    SNO = z.Key.SNO,
                    OutwardInwardSupplyType = z.Key.OutwardInwardSupplyType,
                    NumberofRecords = z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)) <= 0 ? "" : z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)).ToString(),
                    NoofInvoices = z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)) <= 0 ? "" : z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)).ToString(),
                    TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDecimal(k.TaxableValue)).ToString("F02"),
                    Totaltaxablevalue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDecimal(k.TaxableValue)).ToString("F02"),
                    Centraltax = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDecimal(k.Centraltax)).ToString("F02"),
                    Statetax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? 0 : Convert.ToDecimal(k.Statetax)).ToString("F02"),
                    StateUTtax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? 0 : Convert.ToDecimal(k.Statetax)).ToString("F02"),
                    Integratedtax = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDecimal(k.Integratedtax)).ToString("F02"),
                    Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDecimal(k.Cess)).ToString("F02"),
                }).ToList();

                // The grid shows only these merged section rows. The detail stays in
                // lstMainSummary and lstSupplierWise.
                DGVSahajSugamANX1Main.ItemsSource = lstAnnexure1MainFinal;
                // True means both grids and the class-level lists are filled from this run.
                return true;
            }
            catch (System.Exception ex)
            {
                // Shows the exception text, then appends a timestamped line naming this method to
                // the UI log file before falling through to return false.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] " + "LoadSahajSugamAnnexure1Data() : " + ex.Message.ToString());
            }
            // Only the catch reaches this line. The fetch failures return false earlier, and the
            // successful path returns true above.
            return false;
        }
        #endregion
    }
}
