/*
 * Loads the invoice lines for the table chosen in dbMain and groups them into one row per invoice
 * with summed tax amounts. It keeps the rows whose Document is "B2B" in the shared field all,
 * filters them by the chosen GSTIN and binds the result to grd. LoadGridDataFilteredWithChecks
 * then narrows a copy of all by document type and state without reloading, so it relies on
 * LoadGridDataWithChecks having filled all first. The chosen GSTIN is stored in GSTINNo before
 * SetDocument runs, and SetDocument recalculates the totals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DradeVel.BL;
using DradeVel.DataStructs;
using F = DradeVel.Help.clsCode;
using Helpb = DradeVel.Help.clsClass;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMain.xaml
    /// </summary>
    public partial class grdMainGSTR2A : Grid
    {
        #region GSTR2A
        private void LoadGridDataWithChecks()
        {
            // With no table selected the method returns before touching all or the grid, so the
            // previous contents stay bound.
            if (dbMain.DataObject == null) return;
            string SheetName = F.GetString(dbMain.DataObject, "T_Name", "");
            // The "B2B" sheet reads line items through GetB2BDatabyTable; any other sheet name
            // uses GetB2BIMPRCM. In both cases T_ID falls back to 0 when absent.
            if (SheetName == "B2B")
            {
                List<SelfInvoices> B2BData;
                SelfInvoicesBL objSelfInvoicesBL = new SelfInvoicesBL();

                B2BData = objSelfInvoicesBL.GetB2BDatabyTable(F.GetInt(dbMain.DataObject, "T_ID", 0));
                // InvValue is part of the key, so it is taken once per group rather than summed.
                // For example, three lines of one invoice with taxable values 100, 200 and 300
                // become one row with TaxableValue 600.
                var query = from x in B2BData
                            group x by new
                            {
                                x.VType,
                                x.VName,
                                x.InvNo,
                                x.InvDate,
                                x.InvValue,
                                x.CustomerVendor,
                                BusinessType = x.BusinessType
                            } into y
                            select y;

                // Each group holds at least one line, so FirstOrDefault always yields a row here;
                // Action and Filing come from that first line.
                var newgrp = query.Select(y => new GSTR2Report()
                {
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    CustomerVendor = y.Key.CustomerVendor,
                    InvValue = Convert.ToDecimal(y.Key.InvValue),   // ⬅ use grouped InvValue
                    TaxableValue = Convert.ToDecimal(y.Sum(z => z.TaxableValue)),
                    CGST = Convert.ToDecimal(y.Sum(z => z.CGSTAmount)),
                    SGST = Convert.ToDecimal(y.Sum(z => z.SGSTAmount)),
                    IGST = Convert.ToDecimal(y.Sum(z => z.IGSTAmount)),
                    BusinessType = y.Key.BusinessType,
                    Action = y.FirstOrDefault().Action,
                    Filing = y.FirstOrDefault().Filing
                }).ToList();

                // This second pass copies every field and sets Cess to zero, because the grouped
                // B2B source has no cess total.
                newgrp = newgrp.Select(x => new GSTR2Report()
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = 0m,
                    BusinessType = x.BusinessType,
                    Action = x.Action,
                    Filing = x.Filing
                }).ToList();

              // Only rows whose Document equals "B2B" are kept; this list is the source that the
              // filtered reload later copies from.
              all = newgrp.Where(x => x.Document == "B2B").ToList();


            }
            else
            {
                List<GSTR2Report> B2BData;
                SelfInvoicesBL objSelfInvoicesBL = new SelfInvoicesBL();

                B2BData = objSelfInvoicesBL.GetB2BIMPRCM(F.GetInt(dbMain.DataObject, "T_ID", 0));
                // The key here also carries BillNo, BillDate and GSTIN, so the later GSTIN filter
                // has a value to compare on.
                var query = from x in B2BData
                            group x by new
                            {
                                x.VType,
                                x.VName,
                                x.InvNo,
                                x.BillNo,
                                x.BillDate,
                                x.InvDate,
                                x.InvValue,
                                x.CustomerVendor,
                                x.GSTIN,
                                x.BusinessType
                            } into y
                            select new B2BIMPRCMInvoices()
                            {
                                // Amounts are summed as double in B2BIMPRCMInvoices and converted
                                // to decimal in the projection below.
                                VType = y.Key.VType,
                                VName = y.Key.VName,
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                BillNo = y.Key.BillNo,
                                BillDate = y.Key.BillDate,
                                GSTIN = y.Key.GSTIN,
                                CustomerVendor = y.Key.CustomerVendor,
                                InvValue = Convert.ToDouble(y.Key.InvValue), // ⬅ use grouped InvValue
                                TaxableValue = y.Sum(z => Convert.ToDouble(z.TaxableValue)),
                                CGST = y.Sum(z => Convert.ToDouble(z.CGST)),
                                SGST = y.Sum(z => Convert.ToDouble(z.SGST)),
                                IGST = y.Sum(z => Convert.ToDouble(z.IGST)),
                                Cess = y.Sum(z => Convert.ToDouble(z.Cess)),
                                BusinessType = y.Key.BusinessType,
                                TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                                Action = y.FirstOrDefault().Action,
                                Filing = y.FirstOrDefault().Filing
                            };

                // The grouping query runs once here; the following Select works on the
                // materialised list.
                List<B2BIMPRCMInvoices> SelfInvoiceslist = query.ToList();
                var newgrp = SelfInvoiceslist.Select(x => new GSTR2Report()
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    BillNo = x.BillNo,
                    BillDate = x.BillDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = Convert.ToDecimal(x.InvValue),
                    TaxableValue = Convert.ToDecimal(x.TaxableValue),
                    CGST = Convert.ToDecimal(x.CGST),
                    SGST = Convert.ToDecimal(x.SGST),
                    IGST = Convert.ToDecimal(x.IGST),
                    Cess = Convert.ToDecimal(x.Cess),
                    BusinessType = x.BusinessType,
                    TypeofPurchase = x.TypeofPurchase,
                    Action = x.Action,
                    Filing = x.Filing
                }).ToList();

                all = newgrp.Where(x => x.Document == "B2B").ToList();
            }

            String GSTINValue = "";
            // IsChecked is a nullable bool, and negating null stays null. The text box is
            // therefore used only when the box is explicitly unchecked; checked or indeterminate
            // both give "Others".
            if (!chkOthers.IsChecked == true)
            {
                GSTINValue = txt_GSTIN.Text;
            }
            else
            {
                GSTINValue = "Others";
            }

            // SetDocument reads the chosen GSTIN from GSTINNo, so it must be set before
            // SetDocument is called.
            GSTINNo = GSTINValue;

            // The match ignores case, so "29abc" equals "29ABC". Rows whose GSTIN is null never
            // match.
            if (string.Equals(GSTINValue, "", StringComparison.OrdinalIgnoreCase))
            {
                all = all.Where(x => string.Equals(x.GSTIN, GSTINValue, StringComparison.OrdinalIgnoreCase)).ToList();
                // The filtered list replaces all, so later filtered reloads start from this GSTIN
                // subset.
                grd.ItemsSource = all;
                SetDocument();
                return;
            }
            else
            {
                all = all.Where(x => string.Equals(x.GSTIN, GSTINValue, StringComparison.OrdinalIgnoreCase)).ToList();
                grd.ItemsSource = all;
                SetDocument();
                return;
            }
        }

        /// <summary>
        /// This works on a copy of all, so all itself is left unchanged. The radio buttons select
        /// Document "B2B", "C" or "D"; with none checked, every type is kept.
        /// </summary>
        private void LoadGridDataFilteredWithChecks()
        {
            List<GSTR2Report> list = all.ToList();

            if (rbb2b.IsChecked == true)
                list = list.Where(x => x.Document == "B2B").ToList();
            else if (rbImpg.IsChecked == true)
                list = list.Where(x => x.Document == "C").ToList();
            else if (rbImpgSez.IsChecked == true)
                list = list.Where(x => x.Document == "D").ToList();

            // With no state selected, the state step is skipped entirely.
            if (cmbState.SelectedValue != null)
            {
                int selectedvalue = Convert.ToInt32(cmbState.SelectedValue);
                string Parametervalue;
                Helpb helpb = new Helpb();
                DataTable dtable = new DataTable();
                dtable = helpb.StateGSTINNos(selectedvalue);

                // Each row filters the already narrowed list again. If the table returns codes 27
                // and 29, only GSTINs starting with both would survive, which leaves the list
                // empty.
                foreach (DataRow drRow in dtable.Rows)
                {
                    // The first two characters of each GSTINNo row are taken as the state code
                    // that GSTIN prefixes are compared against.
                    Parametervalue = drRow["GSTINNo"].ToString().Substring(0, 2);
                    if (GSTR2AMainWindow.OutwardInward == "I")
                    {
                        list = list.Where(x => x.GSTIN.Substring(0, 2) == Parametervalue).ToList();
                    }
                    else
                    {
                        // Outside the "I" mode the prefix comes from the active company's state,
                        // and only when that string has at least 3 characters. Otherwise the
                        // comparison value is null, and since Substring never returns null, no row
                        // matches.
                        string orgstate = GSTFilling2AMainWindow.helpers.OrgState(GSTFilling2AMainWindow.Company.GetActiveCompany());
                        list = list.Where(x => x.GSTIN.Substring(0, 2) == (orgstate != null && orgstate.Length >= 3 ? orgstate.Substring(0, 2) : (string)null)).ToList();
                    }
                }
            }

            // The list is bound without calling SetDocument, so UpdateTotals is not run after this
            // filter.
            grd.ItemsSource = list;
        }

        private void SetDocument()
        {
            // Totals are recalculated first; both branches below then return without further work.
            UpdateTotals();
            string Gstin = GSTINNo;

            if (string.Equals(Gstin, "", StringComparison.OrdinalIgnoreCase))
            {
                return;

            }
            else
            {
                return;
            }
        }

        #endregion
    }
}
