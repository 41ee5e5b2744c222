/*
 * Turns outward supply data from the tax filing model into grouped report rows for reconciliation.
 * PrepareGSTNRecoData reads the first entry of lstGST1AFilter to choose which sections to use and
 * whether to narrow them by buyer tax ID. Each chosen section goes to objBLG1 to be flattened into
 * line rows, which become GSTR1Report objects. Those line rows are appended to lstDVGST and then
 * grouped per invoice and rate into the matching list of a GSTR1Reco. The method shares the filter
 * list, the objBLG1 converter, the sError field and lstDVGST with the rest of the class. On any
 * exception it shows the message to the user, logs it and returns null.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using DradeVel.DataStructs;
using DradeVel.BL;
using System.Web.Security;
using System.Security.Cryptography;
using Focus.GSTN.API;
using System.Web.Script.Serialization;
using TelsaRix.Schema;
using System.Web;
using Microsoft.Win32.SafeHandles;
using System.Windows.Interop;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using FControls;
namespace DradeVel.UI
{
    public partial class grdMainGSTR1 : Grid
    {
        /// <summary>
        /// Takes the full outward supply model and returns a GSTR1Reco with five grouped lists,
        /// adding the ungrouped rows to lstDVGST as it goes. The argument is only read inside a
        /// section whose category is selected. A null argument with a selected section throws
        /// inside the try and ends in the catch path, so the method returns null rather than
        /// throwing.
        /// </summary>
        private GSTR1Reco PrepareGSTNRecoData(TelsaRix.Schema.Models.GSTR1.GSTR1_Total _RecoGSTR1Data)
        {
            // The result holds one grouped list for each category: b2b, b2cl, exp, cdnr and cdnur.
            GSTR1Reco objReco = new GSTR1Reco();
            // These five working lists are the selected rows for each section, one list per
            // category, and each section below reads only its own list.
            List<TelsaRix.Schema.Models.GSTR1.B2B_Outward> lstB2B;
            List<TelsaRix.Schema.Models.GSTR1.B2CL_Outward> lstB2Cl;
            List<TelsaRix.Schema.Models.GSTR1.EXP_Outward> lstexp;
            List<TelsaRix.Schema.Models.GSTR1.CDNR_Outward> lstcdnr;
            List<TelsaRix.Schema.Models.GSTR1.CDNUR_Outward> lstcdnur;
            try
            {
                // Each working list gets a fresh empty list before anything else runs, so every
                // one is non-null from here on. A section that is not selected, or whose source is
                // null or empty, simply stays empty and later yields an empty output list.
                lstB2B = new List<TelsaRix.Schema.Models.GSTR1.B2B_Outward>();
                lstB2Cl = new List<TelsaRix.Schema.Models.GSTR1.B2CL_Outward>();
                lstexp = new List<TelsaRix.Schema.Models.GSTR1.EXP_Outward>();
                lstcdnr = new List<TelsaRix.Schema.Models.GSTR1.CDNR_Outward>();
                lstcdnur = new List<TelsaRix.Schema.Models.GSTR1.CDNUR_Outward>();
                // The empty string means no filter for both values. Later checks compare against
                // "" directly, so both values must start empty and never be null.
                string sBusinessType=string.Empty;
                string sGSTIN=string.Empty;
                // Only the first filter entry is read, and any further entries are ignored. An
                // empty or missing filter leaves both values empty, which selects every category
                // and every buyer.
                if (lstGST1AFilter != null && lstGST1AFilter.Count > 0)
                {
                    // A category that is only whitespace counts as unset. It leaves the empty
                    // default in place and behaves like no filter.
                    if (!string.IsNullOrWhiteSpace(lstGST1AFilter[0].BusinessType))
                    {
                        sBusinessType = lstGST1AFilter[0].BusinessType;
                    }
                    // The buyer tax ID is read regardless of the category, so it can be set with
                    // any category. It only has an effect when the category is B2B or empty,
                    // because only the B2B and cdnr blocks read it.
                    if (!string.IsNullOrWhiteSpace(lstGST1AFilter[0].GSTIN))
                    {
                        sGSTIN = lstGST1AFilter[0].GSTIN;
                    }
                }
                
                   
                // Categories are compared by exact, case-sensitive equality with "B2B", "B2C" and
                // "EXP", or by being empty. Any other value, such as lowercase "b2b" or "CDNR",
                // matches no branch. Every section then stays empty and the result holds five
                // empty lists.
                if (sBusinessType == "" || sBusinessType == "B2B")
                {
                    // When the source section is null or has no rows, the working list keeps its
                    // fresh empty list. That is why the count check on the buyer filter below can
                    // run without a null check.
                    if (_RecoGSTR1Data.b2b != null && _RecoGSTR1Data.b2b.Count > 0)
                    {
                        // This takes the caller's list itself. The Where below builds a new list,
                        // so the filter does not change the source data.
                        lstB2B = _RecoGSTR1Data.b2b;
                    }
                    // The buyer tax ID filter applies only to B2B here and to cdnr below. The
                    // b2cl, exp and cdnur sections carry no ctin, so they are never narrowed by
                    // it.
                    if (!string.IsNullOrWhiteSpace(sGSTIN))
                    {
                        if (lstB2B.Count > 0)
                        {
                            // The match is exact and case-sensitive. A tax ID typed in different
                            // case or with spaces matches nothing and leaves B2B empty.
                            lstB2B = lstB2B.Where(x => x.ctin == sGSTIN).ToList();
                        }
                    }
                }
                
                // The filter value "B2C" selects the b2cl section, but its rows are tagged "B2CL".
                // Code that compares BusinessType must allow for both spellings.
                if (sBusinessType == "" || sBusinessType == "B2C")
                {
                    // Unlike B2B and cdnr, this section keeps every row even when a buyer tax ID
                    // is set.
                    if (_RecoGSTR1Data.b2cl != null && _RecoGSTR1Data.b2cl.Count > 0)
                    {
                        lstB2Cl = _RecoGSTR1Data.b2cl;
                    }
                }
                // Only the exact value "EXP" or an empty category selects exports. Choosing B2B or
                // B2C leaves exports empty.
                if (sBusinessType == "" || sBusinessType == "EXP")
                {
                    // Export rows are taken whole, and no other condition narrows them once the
                    // section is selected.
                    if (_RecoGSTR1Data.exp != null && _RecoGSTR1Data.exp.Count > 0)
                    {
                        lstexp = _RecoGSTR1Data.exp;
                    }
                }
                // Credit and debit notes are loaded only when no category is chosen. Choosing B2B,
                // B2C or EXP always leaves cdnr and cdnur empty.
                if (sBusinessType == "")
                {
                    // cdnr follows the B2B pattern: it takes the source list when that list has
                    // rows, then narrows it by ctin when a buyer tax ID was given.
                    if (_RecoGSTR1Data.cdnr != null && _RecoGSTR1Data.cdnr.Count > 0)
                    {
                        lstcdnr = _RecoGSTR1Data.cdnr;
                    }
                    // If a buyer tax ID is set but matches no note, cdnr ends up empty, while
                    // cdnur below still loads in full.
                    if (!string.IsNullOrWhiteSpace(sGSTIN))
                    {
                        if (lstcdnr.Count > 0)
                        {
                            lstcdnr = lstcdnr.Where(x => x.ctin == sGSTIN).ToList();
                        }
                    }
                }
                // cdnur uses the same empty-category test as cdnr, so the two note sections are
                // either both loaded or both left empty.
                if (sBusinessType == "")
                {
                    if (_RecoGSTR1Data.cdnur != null && _RecoGSTR1Data.cdnur.Count > 0)
                    {
                        lstcdnur = _RecoGSTR1Data.cdnur;
                    }
                }
                // The conversion is skipped when the list is empty, so objBLG1 is only called with
                // at least one invoice.
                List<TelsaRix.Schema.Models.GSTR1.B2BJs> lstb2bJs = new List<TelsaRix.Schema.Models.GSTR1.B2BJs>();
                // The working list is never null at this point, so this check comes down to
                // whether any B2B rows survived selection and the buyer filter. A buyer filter
                // that matched nothing lands in the else branch and gives an empty b2b list.
                if (lstB2B != null && lstB2B.Count > 0)
                {

                    // The same sError field is passed by reference to all five conversion calls,
                    // so any of them may change it before the method returns.
                    lstb2bJs = objBLG1.GetAPIGSTR1B2Binvoices(lstB2B, ref sError);
                    if (lstb2bJs != null && lstb2bJs.Count > 0)
                    {
                        var invoices = lstb2bJs.Select(x => new GSTR1Report
                        {
                            VType = x.VType,
                            VName = "",
                            CFS = x.cfs,
                            chksum = x.chksum,
                            Flag = x.flag,
                            InvNo = x.inum,
                            InvDate = x.idt,
                            GSTIN = x.ctin,
                            rchrg = x.rchrg,
                            pos = x.pos,
                            Document = x.inv_typ,
                            InvValue = Convert.ToDouble(x.val),
                            TaxableValue = Convert.ToDouble(x.txval),
                            CGST = Convert.ToDouble(x.camt),
                            SGST = Convert.ToDouble(x.samt),
                            IGST = Convert.ToDouble(x.iamt),
                            Cess = Convert.ToDouble(x.csamt),
                            Rate = Convert.ToDouble(x.rt),
                            BusinessType = "B2B"
                        }).ToList();
                        // lstDVGST keeps the ungrouped line-level rows, including chksum, which
                        // the grouped rows drop. It is only ever appended to here, so rows from
                        // earlier calls stay unless the caller clears it.
                        lstDVGST = lstDVGST.Concat(invoices).ToList();
                        // The grouping key is one invoice at one rate. Item lines of the same
                        // invoice and rate collapse into one row with summed tax amounts. Lines at
                        // different rates stay as separate rows. Example: lines at 18% with
                        // taxable 100 and 200, plus one at 5% with taxable 50, give two rows: 18%
                        // with 300 and 5% with 50.
                        var Result = invoices.GroupBy(x => new
                        {
                            x.VType,
                            x.VName,
                            x.CFS,
                            x.Flag,
                            x.InvNo,
                            x.InvDate,
                            x.InvValue,
                            x.GSTIN,
                            x.rchrg,
                            x.pos,
                            x.Document,
                            x.Rate
                        }).Select(y => new GSTR1Report
                        {
                            VType = y.Key.VType,
                            VName = y.Key.VName,
                            CFS = y.Key.CFS,
                            Flag = y.Key.Flag,
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            GSTIN = y.Key.GSTIN,
                            rchrg = y.Key.rchrg,
                            pos = y.Key.pos,
                            InvValue = y.Key.InvValue,
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess),
                            Rate = y.Key.Rate,
                            BusinessType = "B2B",
                            Document=y.Key.Document
                    }).ToList();
                        // Every section of objReco is set on every successful path, to a list that
                        // may be empty. Callers can therefore iterate without a null check unless
                        // the method returned null.
                        objReco.b2b = Result.Select(x => new GSTR1Report
                        {
                            VType = x.VType,
                            VName = x.VName,
                            CFS = x.CFS,
                            Flag = x.Flag,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            rchrg = x.rchrg,
                            pos = x.pos,
                            InvValue = x.InvValue,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            Rate = x.Rate,
                            BusinessType = x.BusinessType,
                            Document = x.Document
                    }).ToList();
                    }
                    else
                    {
                        // An empty result from the conversion gives an empty list, not null. Any
                        // message is left in sError for the caller to read.
                        objReco.b2b = new List<GSTR1Report>();
                    }
                }
                else
                {
                    // No B2B rows remained after selection and filtering, so b2b is set to an
                    // empty list instead of being left unset.
                    objReco.b2b = new List<GSTR1Report>();
                }
                // The b2cl pass repeats the B2B steps with its own converter. Its rows carry etin
                // and place of supply but never set CFS, GSTIN, rchrg or Document.
                List<TelsaRix.Schema.Models.GSTR1.B2CLJs> lstb2clJs = new List<TelsaRix.Schema.Models.GSTR1.B2CLJs>();
                // Only true when the category is empty or "B2C" and the source had b2cl rows. The
                // buyer filter has no part in this test.
                if (lstB2Cl != null && lstB2Cl.Count > 0)
                {
                    // This is called only with at least one b2cl row, and it uses the same shared
                    // sError.
                    lstb2clJs = objBLG1.GetAPIGSTR1B2CLinvoices(lstB2Cl, ref sError);
                    if (lstb2clJs != null && lstb2clJs.Count > 0)
                    {
                        // Large consumer invoices carry only integrated tax, so CGST and SGST are
                        // fixed at zero and their group sums stay zero.
                        var invoices = lstb2clJs.Select(x => new GSTR1Report
                        {
                            VType = x.VType,
                            VName = "",
                            chksum = x.chksum,
                            Flag = x.flag,
                            InvNo = x.inum,
                            InvDate = x.idt,
                            etin = x.etin,
                            pos = x.pos,
                            InvValue = Convert.ToDouble(x.val),
                            TaxableValue = Convert.ToDouble(x.txval),
                            CGST = 0.0,
                            SGST = 0.0,
                            IGST = Convert.ToDouble(x.iamt),
                            Cess = Convert.ToDouble(x.csamt),
                            Rate = Convert.ToDouble(x.rt),
                            BusinessType = "B2CL"
                        }).ToList();
                        // Within one call, lstDVGST receives the sections in a fixed order: B2B,
                        // b2cl, exp, cdnr, cdnur. The b2cl rows therefore follow any B2B rows.
                        // Each Concat and ToList makes a new list, so code holding the earlier
                        // list object will not see these rows.
                        lstDVGST = lstDVGST.Concat(invoices).ToList();
                        // CFS, GSTIN and Document are in this key but never set on b2cl rows, so
                        // they keep their defaults and do not split groups. The real split is by
                        // voucher type, flag, invoice number, date, value, place of supply and
                        // rate. InvValue comes from the key, not a sum. For example, three lines
                        // at one rate, each carrying an invoice value of 5000, give one row
                        // showing 5000, with taxable value and taxes added across the three.
                        var Result = invoices.GroupBy(x => new
                        {
                            x.VType,
                            x.VName,
                            x.CFS,
                            x.Flag,
                            x.InvNo,
                            x.InvDate,
                            x.InvValue,
                            x.GSTIN,
                            x.pos,
                            x.Document,
                            x.Rate

                        }).Select(y => new GSTR1Report
                        {
                            VType = y.Key.VType,
                            VName = y.Key.VName,
                            CFS = y.Key.CFS,
                            Flag = y.Key.Flag,
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            GSTIN = y.Key.GSTIN,
                            pos = y.Key.pos,
                            InvValue = y.Key.InvValue,
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess),
                            Rate = y.Key.Rate,
                            BusinessType = "B2CL",

                        }).ToList();

                        // A second projection copies each grouped row into a new GSTR1Report for
                        // the b2cl section. chksum is not carried over, so it stays only on the
                        // line rows in lstDVGST.
                        objReco.b2cl = Result.Select(x => new GSTR1Report
                        {
                            VType = x.VType,
                            VName = x.VName,
                            CFS = x.CFS,
                            Flag = x.Flag,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            pos = x.pos,
                            etin = x.etin,
                            InvValue = x.InvValue,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            Rate = x.Rate,
                            BusinessType = x.BusinessType,
                        }).ToList();
                    }
                    else
                    {
                        // The conversion returned null or nothing, but b2cl is still set to an
                        // empty list.
                        objReco.b2cl = new List<GSTR1Report>();
                    }
                }
                else
                {
                    // No b2cl rows were selected, which includes every case where the category is
                    // B2B or EXP.
                    objReco.b2cl = new List<GSTR1Report>();
                }
                // Exports go through the same three steps: convert, add the line rows to lstDVGST,
                // then group by invoice and rate.
                List<TelsaRix.Schema.Models.GSTR1.EXPJs> lstexpJs = new List<TelsaRix.Schema.Models.GSTR1.EXPJs>();
                // Only true when the category is empty or "EXP" and the source had export rows.
                if (lstexp != null && lstexp.Count > 0)
                {
                    // The returned EXPJs rows must supply exp_typ, sbpcode, sbnum and sbdt as well
                    // as the tax fields, because the mapping below reads all of them.
                    lstexpJs = objBLG1.GetAPIGSTR1EXPinvoices(lstexp, ref sError);
                    if (lstexpJs != null && lstexpJs.Count > 0)
                    {
                        // The shipping bill fields survive only in the line-level rows in
                        // lstDVGST. The grouped rows keep exp_typ, which is part of the key, so
                        // invoices of different export types never merge.
                        var invoices = lstexpJs.Select(x => new GSTR1Report
                        {
                            VType = x.VType,
                            VName = "",
                            chksum = x.chksum,
                            Flag = x.flag,
                            InvNo = x.inum,
                            InvDate = x.idt,
                            exp_typ=x.exp_typ,
                            sbpcode=x.sbpcode,
                            sbnum=x.sbnum,
                            sbdt=x.sbdt,
                            InvValue = Convert.ToDouble(x.val),
                            TaxableValue = Convert.ToDouble(x.txval),
                            CGST = 0.0,
                            SGST = 0.0,
                            IGST = Convert.ToDouble(x.iamt),
                            Cess = Convert.ToDouble(x.csamt),
                            Rate = Convert.ToDouble(x.rt),
                            BusinessType = "EXP"
                        }).ToList();
                        // The export line rows go after any B2B and b2cl rows added earlier in
                        // this call.
                        lstDVGST = lstDVGST.Concat(invoices).ToList();
                        // CFS and GSTIN are never set for export rows. They stay at their defaults
                        // and do not split groups.
                        var Result = invoices.GroupBy(x => new
                        {
                            x.VType,
                            x.VName,
                            x.CFS,
                            x.Flag,
                            x.InvNo,
                            x.InvDate,
                            x.InvValue,
                            x.GSTIN,
                            x.exp_typ,
                            x.Document,
                            x.Rate

                        }).Select(y => new GSTR1Report
                        {
                            VType = y.Key.VType,
                            VName = y.Key.VName,
                            CFS = y.Key.CFS,
                            Flag = y.Key.Flag,
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            GSTIN = y.Key.GSTIN,
                            exp_typ=y.Key.exp_typ,
                            InvValue = y.Key.InvValue,
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess),
                            Rate = y.Key.Rate,
                            BusinessType = "EXP",

                        }).ToList();

                        // The export projection keeps exp_typ but sets no pos, GSTIN or Document,
                        // because none of these were set on the export line rows.
                        objReco.exp = Result.Select(x => new GSTR1Report
                        {
                            VType = x.VType,
                            VName = x.VName,
                            CFS = x.CFS,
                            Flag = x.Flag,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            exp_typ=x.exp_typ,
                            InvValue = x.InvValue,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            Rate = x.Rate,
                            BusinessType = x.BusinessType,
                        }).ToList();
                    }
                    else
                    {
                        // The export conversion returned null or nothing, and exp becomes an empty
                        // list.
                        objReco.exp = new List<GSTR1Report>();
                    }
                }
                else
                {
                    // Exports were not selected or had no rows, so exp is still set, to an empty
                    // list.
                    objReco.exp = new List<GSTR1Report>();
                }
                // Notes to registered buyers reach this point only when no category was chosen,
                // already narrowed by ctin if a buyer tax ID was given.
                List<TelsaRix.Schema.Models.GSTR1.CDNRJs> lstcdnrJs = new List<TelsaRix.Schema.Models.GSTR1.CDNRJs>();
                if (lstcdnr != null && lstcdnr.Count > 0)
                {
                    // The returned CDNRJs rows supply the note fields nt_num, nt_dt and ntty
                    // together with the referenced invoice's inum and idt.
                    lstcdnrJs = objBLG1.GetAPIGSTR1CDNRinvoices(lstcdnr, ref sError);
                    if (lstcdnrJs != null && lstcdnrJs.Count > 0)
                    {
                        // For notes, InvNo and InvDate hold the note number and date, so grouping
                        // is per note. The original invoice number and date (inum, idt) and p_gst
                        // appear only in the line-level rows.
                        var invoices = lstcdnrJs.Select(x => new GSTR1Report
                        {
                            VType = x.VType,
                            VName = "",
                            CFS = x.cfs,
                            chksum = x.chksum,
                            Flag = x.flag,
                            InvNo = x.nt_num,
                            InvDate = x.nt_dt,
                            inum=x.inum,
                            idt=x.idt,
                            GSTIN = x.ctin,
                            InvValue = Convert.ToDouble(x.val),
                            TaxableValue = Convert.ToDouble(x.txval),
                            CGST = Convert.ToDouble(x.camt),
                            SGST = Convert.ToDouble(x.samt),
                            IGST = Convert.ToDouble(x.iamt),
                            Cess = Convert.ToDouble(x.csamt),
                            Rate = Convert.ToDouble(x.rt),
                            BusinessType = "CDNR",
                            Document = x.ntty,
                            p_gst = x.p_gst
                        }).ToList();
                        // On these line rows Document holds ntty, not an invoice type, so code
                        // reading lstDVGST by Document sees note types here.
                        lstDVGST = lstDVGST.Concat(invoices).ToList();
                        // A debit and a credit note with the same number and date stay apart,
                        // because Document is part of the key.
                        var Result = invoices.GroupBy(x => new
                        {
                            x.VType,
                            x.VName,
                            x.CFS,
                            x.Flag,
                            x.InvNo,
                            x.InvDate,
                            x.InvValue,
                            x.GSTIN,
                            x.Document,
                            x.Rate

                        }).Select(y => new GSTR1Report
                        {
                            VType = y.Key.VType,
                            VName = y.Key.VName,
                            CFS = y.Key.CFS,
                            Flag = y.Key.Flag,
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            GSTIN = y.Key.GSTIN,
                            InvValue = y.Key.InvValue,
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess),
                            Rate = y.Key.Rate,
                            BusinessType = "CDNR",
                            Document = y.Key.Document
                        }).ToList();

                        // The cdnr output keeps GSTIN, CFS and Document but has no pos or rchrg,
                        // because the note line rows never set them.
                        objReco.cdnr = Result.Select(x => new GSTR1Report
                        {
                            VType = x.VType,
                            VName = x.VName,
                            CFS = x.CFS,
                            Flag = x.Flag,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            InvValue = x.InvValue,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            Rate = x.Rate,
                            BusinessType = x.BusinessType,
                            Document = x.Document
                        }).ToList();
                    }
                    else
                    {
                        // The note conversion returned null or nothing, and cdnr becomes an empty
                        // list.
                        objReco.cdnr = new List<GSTR1Report>();
                    }
                }
                else
                {
                    // No cdnr rows remained, either because a category was chosen or because the
                    // buyer filter removed them all.
                    objReco.cdnr = new List<GSTR1Report>();
                }
                // Notes to unregistered buyers are never narrowed by the buyer tax ID and appear
                // only when the category is empty.
                List<TelsaRix.Schema.Models.GSTR1.CDNURJs> lstcdnurJs = new List<TelsaRix.Schema.Models.GSTR1.CDNURJs>();
                if (lstcdnur != null && lstcdnur.Count > 0)
                {
                    // This is the last conversion call, so any change it makes to sError is the
                    // one left when the method returns normally.
                    lstcdnurJs = objBLG1.GetAPIGSTR1CDNURinvoices(lstcdnur, ref sError);
                    if (lstcdnurJs != null && lstcdnurJs.Count > 0)
                    {
                        // Notes to unregistered buyers have no GSTIN or CFS. Only integrated tax
                        // is filled in, and typ is kept only on the line-level rows.
                        var invoices = lstcdnurJs.Select(x => new GSTR1Report
                        {
                            VType = x.VType,
                            VName = "",
                            chksum = x.chksum,
                            Flag = x.flag,
                            InvNo = x.nt_num,
                            InvDate = x.nt_dt,
                            inum=x.inum,
                            idt=x.idt,
                            InvValue = Convert.ToDouble(x.val),
                            TaxableValue = Convert.ToDouble(x.txval),
                            CGST = 0.0,
                            SGST = 0.0,
                            IGST = Convert.ToDouble(x.iamt),
                            Cess = Convert.ToDouble(x.csamt),
                            Rate = Convert.ToDouble(x.rt),
                            BusinessType = "CDNUR",
                            Document = x.ntty,
                            p_gst = x.p_gst,
                            typ = x.typ
                        }).ToList();
                        // These are the last line rows added to lstDVGST in this call.
                        lstDVGST = lstDVGST.Concat(invoices).ToList();
                        // CFS is left out of this key because these rows never set it.
                        var Result = invoices.GroupBy(x => new
                        {
                            x.VType,
                            x.VName,
                            x.Flag,
                            x.InvNo,
                            x.InvDate,
                            x.InvValue,
                            x.GSTIN,
                            x.Document,
                            x.Rate

                        }).Select(y => new GSTR1Report
                        {
                            VType = y.Key.VType,
                            VName = y.Key.VName,
                            Flag = y.Key.Flag,
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            GSTIN = y.Key.GSTIN,
                            InvValue = y.Key.InvValue,
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess),
                            Rate = y.Key.Rate,
                            BusinessType = "CDNUR",
                            Document = y.Key.Document

                        }).ToList();

                        // The cdnur output has no CFS field. Each row holds one note number, date,
                        // note type and rate, with the amounts summed across its lines.
                        objReco.cdnur = Result.Select(x => new GSTR1Report
                        {
                            VType = x.VType,
                            VName = x.VName,
                            Flag = x.Flag,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            InvValue = x.InvValue,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            Rate = x.Rate,
                            BusinessType = x.BusinessType,
                            Document = x.Document
                        }).ToList();
                    }
                    else
                    {
                        // The cdnur conversion returned null or nothing, and the section becomes
                        // an empty list.
                        objReco.cdnur = new List<GSTR1Report>();
                    }
                }
                else
                {
                    // No cdnur rows were selected, which covers every non-empty category.
                    objReco.cdnur = new List<GSTR1Report>();
                }
                // This is reached only after all five sections have been assigned, so none of the
                // lists is null here.
                return objReco;
            }
            catch (Exception ex)
            {
                // Any failure ends here and is shown in an error dialog, whether it is a null
                // argument reached in a selected section, an amount that cannot be converted, or
                // an exception from a converter.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // Only the exception message is logged, with the current local time and the method
                // name. The stack trace is not written.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] PrepareGSTNRecoData : " + ex.Message);
                // Null marks failure, so callers must check for it before reading any section.
                // lstDVGST may already hold line rows from sections converted before the
                // exception.
                return null;
            }
        }
    }
}
