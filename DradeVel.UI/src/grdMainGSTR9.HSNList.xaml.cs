/*
 * Builds the HSN summary rows for the GSTR-9 grid out of a flat list of document lines. Lines are
 * grouped by document kind, HSN, units and rate, and the amounts are summed. Sales debit and
 * credit notes are then folded into the matching outward supply groups, and purchase credit and
 * debit notes into the matching inward supply groups. Note groups with no matching supply group
 * are added as rows of their own. Those from sales credit notes and purchase debit notes have
 * their amounts negated first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;
using FControls;
using Focus.GSTN.API;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using TelsaRix.Schema;
using System.Windows.Markup;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for mainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {
        /// <summary>
        /// Returns outward supply rows first, then inward supply rows, then unmatched DN-Sales,
        /// CN-Purchase, CN-Sales and DN-Purchase groups, in that order. Rows whose Document is none
        /// of the six exact, case-sensitive labels are dropped. Empty input gives an empty list,
        /// and any exception gives null.
        /// </summary>
        private List<GSTR9HSN> GetHSNList(List<GSTR9HSN> lstHSN)
        {
            // Stays empty and is returned as is when no input row carries a recognised Document
            // label.
            List<GSTR9HSN> lstflt = new List<GSTR9HSN>();
            
            try
            {
                // Each group becomes a fresh GSTR9HSN, so the adjustments below never touch the
                // caller's rows. Example: two Outward Supply lines with HSN 1001, NOS, rate 18 and
                // taxable values 100 and 50 become one row with 150.
                List<GSTR9HSN> lstOS = lstHSN.Where(x => x.Document == "Outward Supply").GroupBy(x => new { x.Document, x.HSN, x.Units, x.Rate }).Select(y => new GSTR9HSN
                {
                    Document = y.Key.Document,
                    HSN = y.Key.HSN,
                    Units = y.Key.Units,
                    Rate = y.Key.Rate,
                    Quantity = y.Sum(z => z.Quantity),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess),
                    TaxableValue = y.Sum(z => z.TaxableValue)
                }).ToList();


                // Inward Supply lines are grouped on the same four keys, giving one row per HSN,
                // units and rate.
                List<GSTR9HSN> lstIS = lstHSN.Where(x => x.Document == "Inward Supply").GroupBy(x => new { x.Document, x.HSN, x.Units, x.Rate }).Select(y => new GSTR9HSN
                {
                    Document = y.Key.Document,
                    HSN = y.Key.HSN,
                    Units = y.Key.Units,
                    Rate = y.Key.Rate,
                    Quantity = y.Sum(z => z.Quantity),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess),
                    TaxableValue = y.Sum(z => z.TaxableValue)
                }).ToList();

                // Document is fixed within each of these lists, so HSN, units and rate alone
                // identify a row, and the lookups below find at most one match.
                List<GSTR9HSN> lstCND = lstHSN.Where(x => x.Document == "CN-Sales").GroupBy(x => new { x.Document, x.HSN, x.Units, x.Rate }).Select(y => new GSTR9HSN
                {
                    Document = y.Key.Document,
                    HSN = y.Key.HSN,
                    Units = y.Key.Units,
                    Rate = y.Key.Rate,
                    Quantity = y.Sum(z => z.Quantity),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess),
                    TaxableValue = y.Sum(z => z.TaxableValue)
                }).ToList();

                // Sales debit notes are grouped the same way and later added to the matching
                // outward supply rows.
                List<GSTR9HSN> lstDNS = lstHSN.Where(x => x.Document == "DN-Sales").GroupBy(x => new { x.Document, x.HSN, x.Units, x.Rate }).Select(y => new GSTR9HSN
                {
                    Document = y.Key.Document,
                    HSN = y.Key.HSN,
                    Units = y.Key.Units,
                    Rate = y.Key.Rate,
                    Quantity = y.Sum(z => z.Quantity),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess),
                    TaxableValue = y.Sum(z => z.TaxableValue)
                }).ToList();


                // Purchase debit notes are later subtracted from the matching inward supply rows.
                List<GSTR9HSN> lstDNP = lstHSN.Where(x => x.Document == "DN-Purchase").GroupBy(x => new { x.Document, x.HSN, x.Units, x.Rate }).Select(y => new GSTR9HSN
                {
                    Document = y.Key.Document,
                    HSN = y.Key.HSN,
                    Units = y.Key.Units,
                    Rate = y.Key.Rate,
                    Quantity = y.Sum(z => z.Quantity),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess),
                    TaxableValue = y.Sum(z => z.TaxableValue)
                }).ToList();

                // Purchase credit notes are later added to the matching inward supply rows.
                List<GSTR9HSN> lstCNP = lstHSN.Where(x => x.Document == "CN-Purchase").GroupBy(x => new { x.Document, x.HSN, x.Units, x.Rate }).Select(y => new GSTR9HSN
                {
                    Document = y.Key.Document,
                    HSN = y.Key.HSN,
                    Units = y.Key.Units,
                    Rate = y.Key.Rate,
                    Quantity = y.Sum(z => z.Quantity),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess),
                    TaxableValue = y.Sum(z => z.TaxableValue)
                }).ToList();               

                if (lstOS.Count > 0)
                {
                    foreach (GSTR9HSN item in lstOS)
                    {
                        // The match uses HSN, units and rate only, because Document differs
                        // between the supply list and the note list.
                        List<GSTR9HSN> lstDND_Itm = lstDNS.Where(x => x.HSN == item.HSN && x.Units == item.Units && x.Rate == item.Rate).ToList();
                        List<GSTR9HSN> lstCND_Itm = lstCND.Where(x => x.HSN == item.HSN && x.Units == item.Units && x.Rate == item.Rate).ToList();

                        if (lstDND_Itm.Count > 0)
                        {
                            // Sales debit notes raise the outward supply figures. Continuing the
                            // example, a DN-Sales group of 20 on the same key takes taxable value
                            // from 150 to 170.
                            item.Quantity = item.Quantity + lstDND_Itm.Sum(x => x.Quantity);
                            item.TaxableValue = item.TaxableValue + lstDND_Itm.Sum(x => x.TaxableValue);
                            item.CGSTAmount = item.CGSTAmount + lstDND_Itm.Sum(x => x.CGSTAmount);
                            item.SGSTAmount = item.SGSTAmount + lstDND_Itm.Sum(x => x.SGSTAmount);
                            item.IGSTAmount = item.IGSTAmount + lstDND_Itm.Sum(x => x.IGSTAmount);
                            item.Cess = item.Cess + lstDND_Itm.Sum(x => x.Cess);
                            // Keeps every DN-Sales group except the one just merged, so it is not
                            // added again as an unmatched row at the end.
                            lstDNS = lstDNS.Where(x => !(x.HSN == item.HSN && x.Units == item.Units) || !(x.Rate == item.Rate)).ToList();
                        }
                        if (lstCND_Itm.Count > 0)
                        {
                            // Sales credit notes lower the figures. A CN-Sales group of 30 on the
                            // same key takes 170 down to 140, and the merged row keeps the
                            // "Outward Supply" label.
                            item.Quantity = item.Quantity - lstCND_Itm.Sum(x => x.Quantity);
                            item.TaxableValue = item.TaxableValue - lstCND_Itm.Sum(x => x.TaxableValue);
                            item.CGSTAmount = item.CGSTAmount - lstCND_Itm.Sum(x => x.CGSTAmount);
                            item.SGSTAmount = item.SGSTAmount - lstCND_Itm.Sum(x => x.SGSTAmount);
                            item.IGSTAmount = item.IGSTAmount - lstCND_Itm.Sum(x => x.IGSTAmount);
                            item.Cess = item.Cess - lstCND_Itm.Sum(x => x.Cess);
                            // Removes the merged credit-note group so that only unmatched CN-Sales
                            // groups reach the negation step below.
                            lstCND = lstCND.Where(x => !(x.HSN == item.HSN && x.Units == item.Units) || !(x.Rate == item.Rate)).ToList();
                        }
                    }
                    // The adjusted outward supply rows are the first entries of the result.
                    lstflt = lstflt.Concat(lstOS).ToList();
                }

                if (lstIS.Count > 0)
                {
                    foreach (GSTR9HSN item in lstIS)
                    {
                        // Both purchase note lists are searched by HSN, units and rate, just as on
                        // the sales side.
                        List<GSTR9HSN> lstCNP_Itm = lstCNP.Where(x => x.HSN == item.HSN && x.Units == item.Units && x.Rate == item.Rate).ToList();
                        List<GSTR9HSN> lstDNP_Itm = lstDNP.Where(x => x.HSN == item.HSN && x.Units == item.Units && x.Rate == item.Rate).ToList();

                        if (lstCNP_Itm.Count > 0)
                        {
                            // On the inward side, CN-Purchase groups are added to the matching
                            // supply row, the reverse of the sales side's credit handling.
                            item.Quantity = item.Quantity + lstCNP_Itm.Sum(x => x.Quantity);
                            item.TaxableValue = item.TaxableValue + lstCNP_Itm.Sum(x => x.TaxableValue);
                            item.CGSTAmount = item.CGSTAmount + lstCNP_Itm.Sum(x => x.CGSTAmount);
                            item.SGSTAmount = item.SGSTAmount + lstCNP_Itm.Sum(x => x.SGSTAmount);
                            item.IGSTAmount = item.IGSTAmount + lstCNP_Itm.Sum(x => x.IGSTAmount);
                            item.Cess = item.Cess + lstCNP_Itm.Sum(x => x.Cess);
                            // The merged CN-Purchase group is removed so it is not also added as
                            // an unmatched row.
                            lstCNP = lstCNP.Where(x => !(x.HSN == item.HSN && x.Units == item.Units) || !(x.Rate == item.Rate)).ToList();
                        }
                        if (lstDNP_Itm.Count > 0)
                        {
                            // DN-Purchase groups are subtracted from the matching inward supply
                            // row.
                            item.Quantity = item.Quantity - lstDNP_Itm.Sum(x => x.Quantity);
                            item.TaxableValue = item.TaxableValue - lstDNP_Itm.Sum(x => x.TaxableValue);
                            item.CGSTAmount = item.CGSTAmount - lstDNP_Itm.Sum(x => x.CGSTAmount);
                            item.SGSTAmount = item.SGSTAmount - lstDNP_Itm.Sum(x => x.SGSTAmount);
                            item.IGSTAmount = item.IGSTAmount - lstDNP_Itm.Sum(x => x.IGSTAmount);
                            item.Cess = item.Cess - lstDNP_Itm.Sum(x => x.Cess);
                            // The merged DN-Purchase group is removed before any negation is
                            // applied.
                            lstDNP = lstDNP.Where(x => !(x.HSN == item.HSN && x.Units == item.Units) || !(x.Rate == item.Rate)).ToList();
                        }
                    }
                    lstflt = lstflt.Concat(lstIS).ToList(); ;
                }

                // The unmatched DN-Sales and CN-Purchase groups are added with positive amounts
                // and keep their own Document label.
                if (lstDNS.Count > 0)                
                    lstflt = lstflt.Concat(lstDNS).ToList(); ;
                if (lstCNP.Count > 0)                
                    lstflt = lstflt.Concat(lstCNP).ToList();
                if (lstCND.Count > 0)
                {
                    // Unmatched CN-Sales groups have their five amount fields negated, while
                    // Quantity keeps its summed positive value. For example, a CN-Sales group of
                    // 40 with no outward match is added with taxable value -40.
                    lstCND.ForEach(x => {x.TaxableValue = x.TaxableValue * -1; x.CGSTAmount = x.CGSTAmount * -1; x.SGSTAmount = x.SGSTAmount * -1;
                                         x.IGSTAmount = x.IGSTAmount * -1; x.Cess = x.Cess * -1; });
                    lstflt = lstflt.Concat(lstCND).ToList();
                }
                if (lstDNP.Count > 0)
                {
                    // Unmatched DN-Purchase groups are negated the same way, with Quantity left
                    // unchanged, and make up the last entries.
                    lstDNP.ForEach(x => {x.TaxableValue = x.TaxableValue * -1; x.CGSTAmount = x.CGSTAmount * -1; x.SGSTAmount = x.SGSTAmount * -1;
                                         x.IGSTAmount = x.IGSTAmount * -1; x.Cess = x.Cess * -1; });
                    lstflt = lstflt.Concat(lstDNP).ToList();
                }
            }
            catch (Exception ex)
            {
                using(new OverrideCursor(Cursors.Arrow))
                {
                }
                // An error is shown to the user and written with a timestamp to the log file.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] GetHSNList : " + ex.Message);
                // A failure returns null rather than a partial list, so callers must check for
                // null before binding the result.
                return null;
            }
            return lstflt;

        }
    }
}
