/*
 * Normalizes GSTR-4 ledger rows for JSON and spreadsheet export, and derives summary figures from
 * them. The small Update… methods each change one record in place: they round amounts to two
 * places, cut party identifiers to their first 15 characters, shorten place-of-supply and HSN
 * text, and map display wording to short codes. UpdateB2BB2CEXPInvoices sets BusinessType and
 * ValidGSTIN, and GenerateStaticsForResultB2B then filters and counts on those two fields.
 * GenerateExcelCDNR and GenerateExcelCDNUR filter and group credit and debit note lines into
 * per-note, per-rate rows, pad their numbers with PadNumbers and round note values to whole units.
 * The other helpers read voucher numbers from tbl_Voucher_Master, fold an indirect gross amount
 * into report totals, build voucher prefixes and zero-padded sort keys, and offset advance
 * records.
 */
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema.Models;
using TelsaRix.Schema.Models.GSTR4;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Businesstype = DradeVel.DataStructs.SelectBusinessTypes;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR4OfflineW
    {
        #region Update Records for JSON
        /// <summary>
        /// Prepares an A_ref_no for JSON in place: it clears a zero rate, turns an empty hsn_n into
        /// null and trims ctin.
        /// </summary>
        public static void UpdateInvoicesForJson(A_ref_no x)
        {
            // The rate is cleared only when all three conditions hold: rt is 0, nt_num is the text
            // "0" and ty is not "N". A zero rate stays 0 on a record whose nt_num is "12" or whose
            // ty is "N".
            if (x.rt == 0 && x.nt_num == "0" && x.ty != "N") 
            {
                x.rt = null;
            }

            // A present but zero-length hsn_n becomes null, so later code has one form for "no
            // HSN" instead of two.
            if (x.hsn_n == null || x.hsn_n.Length == 0)
                x.hsn_n = null;

            // Update GSTIN to remove the serial number at the end (...GSTIN_Counter)
            if (!String.IsNullOrWhiteSpace(x.ctin) && x.ctin.Trim().Length > 15)
                x.ctin = x.ctin.Trim().Remove(15);
            else if (!String.IsNullOrWhiteSpace(x.ctin))
                x.ctin = x.ctin.Trim();
        }

        /// <summary>
        /// Cuts ctin the same way as UpdateInvoicesForJson. A ctin of 15 characters or fewer is not
        /// trimmed here, so its surrounding spaces stay.
        /// </summary>
        public static void UpdateB2BInvoicesForJson(B2B_Invoices x)
        {
            // Update GSTIN to remove the serial number at the end (...GSTIN_Counter)
            if (!String.IsNullOrWhiteSpace(x.ctin) && x.ctin.Trim().Length > 15)
                x.ctin = x.ctin.Trim().Remove(15);
            
            // Only the two exact display texts are mapped. Any other non-blank inv_typ, including
            // one that is already a code, passes through unchanged, and a blank one is left alone.
            if (!String.IsNullOrWhiteSpace(x.inv_typ))
            {
                if (x.inv_typ == "Regular B2B")
                    x.inv_typ = "R";
                else if (x.inv_typ == "Bill of supply")
                    x.inv_typ = "EXPWT";

            }

            // Exactly "No" becomes "N", and every other non-blank text, such as "Yes", becomes
            // "Y". A null or blank rchrg is left as it is.
            if (!String.IsNullOrWhiteSpace(x.rchrg))
            {
                x.rchrg = (x.rchrg == "No" ? "N" : "Y");
            }

        }
        #endregion

        /// <summary>
        /// Rounds the four tax amounts and cuts or nulls the HSN code in place.
        /// </summary>
        public static void UpdateHSNRateForJson(HSNSummaryOutward x)
        {
            // Math.Round without a mode rounds a midpoint to the even digit, so 1.125 gives 1.12
            // and 1.375 gives 1.38.
            x.IGST = Math.Round(x.IGST, 2);
            x.CGST = Math.Round(x.CGST, 2);
            x.SGST = Math.Round(x.SGST, 2);
            x.Cess = Math.Round(x.Cess, 2);

            // A code longer than eight characters keeps its first eight, so "123456789" becomes
            // "12345678". Nothing is trimmed first, so leading spaces count toward the eight.
            if (!String.IsNullOrWhiteSpace(x.Hsn) && x.Hsn.Length > 8)
                x.Hsn = x.Hsn.Remove(8);

            // An empty string becomes null so a missing code has a single form. A whitespace-only
            // code passes both checks unchanged.
            if (x.Hsn == null || x.Hsn.Length == 0)
                x.Hsn = null;
        }

        /// <summary>
        /// Fills a missing Name or ProductCode from the other field and uses "Product" when both
        /// are empty. For example, Name null with ProductCode "A7" gives Name "A7". Name "Bolt"
        /// with ProductCode "" gives ProductCode "Bolt". With both empty, Name becomes "Product"
        /// and the second test then copies it into ProductCode.
        /// </summary>
        public static void UpdateRecordsWithEmptyProduct(ValidateProduct x)
        {
            if (String.IsNullOrEmpty(x.Name) && String.IsNullOrEmpty(x.ProductCode))
                x.Name = "Product";

            if (String.IsNullOrWhiteSpace(x.ProductCode))
                x.ProductCode = x.Name;

            if (String.IsNullOrEmpty(x.Name))
                x.Name = x.ProductCode;
        }

        /// <summary>
        /// Applies the same fallback to Product and ProductCode. When both are empty, both are set
        /// to "Product" at once, so the two following tests find nothing left to fill.
        /// </summary>
        public static void UpdateRecordsWithEmptyProductandProdCode(B2BB2CEXPInvoices x)
        {
            if (String.IsNullOrEmpty(x.Product) && String.IsNullOrEmpty(x.ProductCode))
                x.Product = x.ProductCode = "Product";
            if (String.IsNullOrWhiteSpace(x.ProductCode))
                x.ProductCode = x.Product;
            if (String.IsNullOrEmpty(x.Product))
                x.Product = x.ProductCode;
        }

        /// <summary>
        /// Sets BusinessType from TypeofTaxpayers, and sets ValidGSTIN and, for some types,
        /// ValidProduct on one line in place. Unregistered persons give "B2C" and exports give
        /// "EXP". Composition, SEZ and every other type give "B2B".
        /// </summary>
        public static void UpdateB2BB2CEXPInvoices(B2BB2CEXPInvoices x)
        {
            // The GSTIN rule for B2C and EXP lines is the reverse of the B2B branches: ValidGSTIN
            // is 1 only when GSTIN is empty.
            if (x.TypeofTaxpayers == VoucherTypeTaxPayers.UnregisteredPersons || x.TypeofTaxpayers == VoucherTypeTaxPayers.Exports)
            {
                if (x.TypeofTaxpayers == VoucherTypeTaxPayers.UnregisteredPersons)
                    x.BusinessType = "B2C";
                else if (x.TypeofTaxpayers == VoucherTypeTaxPayers.Exports)
                    x.BusinessType = "EXP";

                // A GSTIN on these vouchers needs a review
                if (!string.IsNullOrEmpty(x.GSTIN))
                    x.ValidGSTIN = 0;
                else
                    x.ValidGSTIN = 1;

                // A "Reverse Charge" category marks the product invalid. ValidProduct is only ever
                // set to 0 in this method, never back to 1, so a value set earlier survives any
                // other category.
                if (x.ProdCategory == "Reverse Charge")
                    x.ValidProduct = 0;
            }
            else if (x.TypeofTaxpayers == VoucherTypeTaxPayers.Composition || x.TypeofTaxpayers == VoucherTypeTaxPayers.SEZ)
            {
                // Composition and SEZ lines count as B2B. A missing GSTIN makes ValidGSTIN 0, and
                // a reverse-charge category makes ValidProduct 0, as in the branch above.
                x.BusinessType = "B2B";
                if (string.IsNullOrEmpty(x.GSTIN))
                    x.ValidGSTIN = 0;
                else
                    x.ValidGSTIN = 1;

                if (x.ProdCategory == "Reverse Charge")
                    x.ValidProduct = 0;
            }
            else
            {
                // All remaining types get the same GSTIN rule but no ValidProduct check, so a
                // reverse-charge category is accepted on these lines.
                x.BusinessType = "B2B";
                if (string.IsNullOrEmpty(x.GSTIN))
                    x.ValidGSTIN = 0;
                else
                    x.ValidGSTIN = 1;
            }

        }

        /// <summary>
        /// Builds one GSTR1ExportStatistics, in B2B, B2C and EXP blocks, from lines already
        /// classified by UpdateB2BB2CEXPInvoices. Invoice counts group lines by InvNo and VType, so
        /// three lines of invoice 12 under VType 5 plus one line of invoice 12 under VType 6 count
        /// as two invoices. Value and tax totals add line by line. A line whose BusinessType is
        /// none of the three texts appears in no figure.
        /// </summary>
        public static GSTR1ExportStatistics GenerateStaticsForResultB2B(List<B2BB2CEXPInvoices> x)
        {
            GSTR1ExportStatistics stats = new GSTR1ExportStatistics();

            //-------------------------------------------------------------
            // B2B,Composition,UnRegister

            stats.TotB2BInvoices = (from y in x
                                    where (y.BusinessType == "B2B")
                                    group new { y } by new { y.InvNo, y.VType } into z
                                    select z).Count();
            // Sums InvValue, not TaxableValue, over B2B lines with a positive taxable value or a
            // positive IndtaGross. A line where both are zero or negative adds nothing.
            stats.TotB2BTaxableValue = (from y in x
                                        where (y.BusinessType == Businesstype.B2B.ToString()) && (y.TaxableValue > 0 || y.IndtaGross > 0)
                                        select y.InvValue ).Sum();

            // The same InvValue sum, but over every B2B line outside the NonGST category, whatever
            // the line's sign.
            stats.TotB2BCNTaxableValue = (from y in x
                                          where (y.BusinessType == Businesstype.B2B.ToString()) && y.ProdCategory != ProductCategory.NonGST
                                          select y.InvValue).Sum();
            // Adds InvValue plus Cess per voucher group and then across groups. With lines of 100
            // + 2 and 50 + 1 on one voucher, the figure is 153.
            stats.TotB2BInvValue = (from y in x
                                    where (y.BusinessType == Businesstype.B2B.ToString()) 
                                    group new { y } by new { y.InvNo, y.VType } into z
                                    select z.Sum(a=>a.y.InvValue+a.y.Cess)).Sum();
            // Only lines whose CGST plus SGST is positive contribute, so a line with negative tax
            // cannot lower this total.
            stats.TotB2BInputTax = (from y in x
                                    where (y.BusinessType == Businesstype.B2B.ToString()) && (y.CGST + y.SGST) > 0
                                    select (y.CGST + y.SGST)).Sum();
            // IGST follows the same rule: lines with zero or negative IGST are skipped.
            stats.TotB2BIGSTTax = (from y in x
                                   where (y.BusinessType == Businesstype.B2B.ToString()) && y.IGST > 0
                                   select y.IGST).Sum();
            // Counts B2B lines, not vouchers, that have ValidGSTIN 0 and iStatus 1. A voucher with
            // four such lines adds four.
            stats.ErrorGSTB2B = (from y in x
                                 where (y.BusinessType == Businesstype.B2B.ToString()) && (y.ValidGSTIN == 0) && (y.iStatus==1)
                                 select y).Count();
            // Exempted, NonGST and Nil lines add their TaxableValue whatever its sign.
            stats.TotB2BExemptInvValue = (from y in x
                                          where (y.BusinessType == Businesstype.B2B.ToString()) && (y.ProdCategory == ProductCategory.Exempted || y.ProdCategory == ProductCategory.NonGST || y.ProdCategory == ProductCategory.Nil )
                                          select (y.TaxableValue)).Sum();
            //-------------------------------------------------------------
            // B2C - Large

            stats.TotB2CLargeInvoices = (from y in x
                                         where (y.BusinessType == "B2C")
                                         group new { y } by new { y.InvNo, y.VType } into z
                                         select z).Count();
            // The B2C figures mirror the B2B ones. This total sums InvValue over lines with a
            // positive TaxableValue or IndtaGross.
            stats.TotB2CLargeInvoicesValue = (from y in x
                                              where (y.BusinessType == Businesstype.B2C.ToString() && (y.TaxableValue>0 || y.IndtaGross>0))
                                              select y.InvValue).Sum();
            stats.TotB2CLInvValue = (from y in x
                                     where y.BusinessType == Businesstype.B2C.ToString()
                                     group new { y } by new { y.InvNo, y.VType } into z
                                     select z.Sum(a => a.y.InvValue + a.y.Cess)).Sum();
            stats.TotB2CLInputTax = (from y in x
                                     where y.BusinessType == Businesstype.B2C.ToString() && (y.CGST + y.SGST) > 0
                                     select(y.CGST+y.SGST)).Sum();
            stats.TotB2CLIGSTTax = (from y in x
                                    where y.BusinessType == Businesstype.B2C.ToString() && y.IGST > 0
                                    select y.IGST).Sum();
            // Counts active B2C lines whose BillType is "RetailB2CSmall". Other B2C lines never
            // raise this count.
            stats.ErrorIntraB2CL = (from y in x
                                    where (y.BusinessType == Businesstype.B2C.ToString() && y.BillType == "RetailB2CSmall" )  &&(y.iStatus == 1)
                                    select y).Count();
            // This exempt figure starts with the B2C lines here and is raised by the EXP lines
            // further down.
            stats.TotB2CLExemptInvValue = (from y in x
                                           where (y.BusinessType == Businesstype.B2C.ToString()) && (y.ProdCategory == ProductCategory.Exempted || y.ProdCategory == ProductCategory.NonGST || y.ProdCategory == ProductCategory.Nil)
                                           select (y.TaxableValue)).Sum();
            //-------------------------------------------------------------
            // EXP

            stats.TotImpGInvoices = (from y in x
                                     where y.BusinessType == "EXP" 
                                     group new { y } by new { y.InvNo, y.VType } into z
                                     select z).Count();
            // Sums InvValue over every EXP line, with no sign or category filter.
            stats.TotImpGInvoicesValue = (from y in x
                                          where y.BusinessType == Businesstype.EXP.ToString()
                                          select (y.InvValue)).Sum();
            // Unlike the B2B and B2C totals, the export total adds TaxableValue plus Cess, not
            // InvValue plus Cess.
            stats.TotEXPInvValue = (from y in x
                                    where y.BusinessType == Businesstype.EXP.ToString()
                                    group new { y } by new { y.InvNo, y.VType } into z
                                    select z.Sum(a => a.y.TaxableValue + a.y.Cess)).Sum();
            // Counts active EXP lines that carry a positive taxable value or IndtaGross.
            // Zero-value export lines are left out.
            stats.ErrorIntraEXP = (from y in x
                                   where (y.BusinessType == Businesstype.EXP.ToString()) && (y.iStatus == 1) && (y.TaxableValue > 0 || y.IndtaGross > 0)
                                   select y).Count();
                                    
            // Adds export exempt, non-GST and nil values into TotB2CLExemptInvValue, so that field
            // ends as the B2C and EXP total together. No separate export exempt figure is kept.
            stats.TotB2CLExemptInvValue += (from y in x
                                            where (y.BusinessType == Businesstype.EXP.ToString()) && (y.ProdCategory == ProductCategory.Exempted || y.ProdCategory == ProductCategory.NonGST || y.ProdCategory == ProductCategory.Nil)
                                            select (y.TaxableValue)).Sum();

            
            return stats;
        
        }
        /// <summary>
        /// Prepares a B2BIMPRCMInvoices line for JSON in place: it rounds amounts, cuts GSTIN,
        /// shortens PlaceofSupply and maps flag and text fields.
        /// </summary>
        public static void UpdateB2BIMPRCMInvoicesForJson(B2BIMPRCMInvoices x)
        {
            // Each amount is rounded on its own, so the rounded taxes can differ by a cent or two
            // from the rounded InvValue.
            x.Rate = Math.Round(x.Rate, 2);
            x.InvValue = Math.Round(x.InvValue, 2);
            x.IGST = Math.Round(x.IGST, 2);
            x.SGST = Math.Round(x.SGST, 2);
            x.CGST = Math.Round(x.CGST, 2);
            x.Cess = Math.Round(x.Cess, 2);

            // Update GSTIN to remove the serial number at the end (...GSTIN_Counter)
            if (!String.IsNullOrWhiteSpace(x.GSTIN) && x.GSTIN.Trim().Length > 15)
                x.GSTIN = x.GSTIN.Trim().Remove(15);

            // Keeps only the first two characters of PlaceofSupply. A one-character value makes
            // Remove(2) throw ArgumentOutOfRangeException, so a non-blank value must have at least
            // two characters.
            if (!String.IsNullOrWhiteSpace(x.PlaceofSupply))
                x.PlaceofSupply = x.PlaceofSupply.Remove(2);

            // bAmended is 1 only when BillType equals the Amendment member's text. It is 0 for any
            // other BillType or a null one.
            if (x.BillType == BillType.Amendment.ToString())
                x.bAmended = 1;
            else
                x.bAmended = 0;

            // The else belongs to the inner if. For a non-blank SupplyType, the InterState
            // member's text becomes "Inter State", and any other text, "Inter State" itself
            // included, becomes "Intra State". The method therefore has to run only once per
            // record; a blank value is left untouched.
            if (!String.IsNullOrWhiteSpace(x.SupplyType))
                if (x.SupplyType == SupplyType.InterState.ToString())
                    x.SupplyType = "Inter State";
                else
                    x.SupplyType = "Intra State";

            // DocType becomes "NA" when it equals the NA member's text and is otherwise replaced
            // by the line's Document text. A blank DocType is left as is.
            if (!String.IsNullOrWhiteSpace(x.DocType))
                if (x.DocType == NoteType.NA.ToString())
                    x.DocType = "NA";
                else
                    x.DocType = x.Document;
        }

        /// <summary>
        /// Only Val is rounded to two places; the rest of the record is untouched.
        /// </summary>
        public static void UpdateExempRateForJson(ExempSaleOutward x)
        {
            x.Val = Math.Round(x.Val, 2);
        }

        /// <summary>
        /// Rounds each export turnover amount to two places, each on its own.
        /// </summary>
        public static void UpdateExpTurnOverForJson(exp_turnovers_js x)
        {
            x.exp_tur = Math.Round(x.exp_tur, 2);
            x.tax_val = Math.Round(x.tax_val, 2);
            x.iamt = Math.Round(x.iamt, 2);
            x.csamt = Math.Round(x.csamt, 2);
            x.val = Math.Round(x.val, 2);
            x.samt = Math.Round(x.samt, 2);
        }

        /// <summary>
        /// Rounds the amounts and the rate rt to two places each.
        /// </summary>
        public static void UpdateExportInvoicesForJson(ExportInvoices x)
        {
            x.txval = Math.Round(x.txval, 2);
            x.val = Math.Round(x.val, 2);
            x.iamt = Math.Round(x.iamt, 2);
            x.csamt = Math.Round(x.csamt, 2);
            x.rt = Math.Round(x.rt, 2);
        }

        public static void UpdateAdvanceRecForJson(AtSupplies x)
        {
            x.iamt = Math.Round(x.iamt, 2);
            x.csamt = Math.Round(x.csamt, 2);
            x.omam = Math.Round(x.omam, 2);
            x.ad_amt = Math.Round(x.ad_amt, 2);
            x.samt = Math.Round(x.samt, 2);
        }

        /// <summary>
        /// Rounds the same five amounts as UpdateAdvanceRecForJson and also rounds rt.
        /// </summary>
        public static void UpdateATRecForJson(AtSupplies x)
        {
            x.iamt = Math.Round(x.iamt, 2);
            x.csamt = Math.Round(x.csamt, 2);
            x.samt = Math.Round(x.samt, 2);
            x.rt = Math.Round(x.rt, 2);
            x.ad_amt = Math.Round(x.ad_amt, 2);
            x.omam = Math.Round(x.omam, 2);
        }

        /// <summary>
        /// Pads a one-character HSNCode with a leading zero, so "7" becomes "07". Longer codes are
        /// unchanged, and a null HSNCode throws NullReferenceException.
        /// </summary>
        public static void UpdateHSNForExcel(HSN hsn)
        {
            hsn.HSNCode = hsn.HSNCode.PadLeft(2, '0');
        }

        /// <summary>
        /// Rate becomes null only when it is 0 and Hsn is the text "0". Any other zero rate stays.
        /// </summary>
        public static void UpdateInvoicesForExcel(ExcelInvoices x)
        {
            if (x.Rate == 0 && x.Hsn == "0")
            {
                x.Rate = null;
            }
        }

        /// <summary>
        /// InvNo is zero-padded only when InvNoF is set; otherwise it stays as read.
        /// </summary>
        public static void ProcessInvoicesForExcel(ExcelInvoices x)
        {
            if (x.InvNoF)
                x.InvNo= PadNumbers(x.InvNo);
        }

        public static void GenerateExcelB2B(List<B2BB2CEXPInvoices> x, IGSTGSTINCache gstingCache)
        {

        }

        /// <summary>
        /// Trims ctin and keeps at most its first 15 characters, the same rule
        /// UpdateInvoicesForJson applies.
        /// </summary>
        public static void UpdateB2BForExcel(A_ref_no x)
        {
            if (!string.IsNullOrWhiteSpace(x.ctin) && x.ctin.Trim().Length > 15)
                x.ctin = x.ctin.Trim().Remove(15);
            else if (!string.IsNullOrWhiteSpace(x.ctin))
                x.ctin = x.ctin.Trim();
        }

        /// <summary>
        /// Unlike UpdateB2B_B2BCForExcel, this always overwrites inv_typ. The Bill_of_supply
        /// member's text or "Bill of supply" gives "EXPWT", and anything else, null included, gives
        /// "R".
        /// </summary>
        public static void UpdateB2B_B2BCInvoicesForExcel(B2B_Invoices x)
        {
            if (!string.IsNullOrWhiteSpace(x.ctin) && x.ctin.Trim().Length > 15)
                x.ctin = x.ctin.Trim().Remove(15);

            if (x.inv_typ == Doc_type.Bill_of_supply.ToString() || x.inv_typ == "Bill of supply")
                x.inv_typ = "EXPWT";
            else
                x.inv_typ = "R";

            // A flag of "N" forces rchrg to "N". Otherwise exactly "No" gives "N", and any other
            // value, null included, gives "Y".
            if (x.flag == "N")
                x.rchrg = "N";
            else
                x.rchrg = (x.rchrg == "No" ? "N" : "Y");
        }

        /// <summary>
        /// Handles ctin and inv_typ the same way as UpdateB2BInvoicesForJson but does not map
        /// rchrg.
        /// </summary>
        public static void UpdateB2B_B2BCForExcel(B2B_Invoices x)
        {
            if (!string.IsNullOrWhiteSpace(x.ctin) && x.ctin.Trim().Length > 15)
                x.ctin = x.ctin.Trim().Remove(15);

            if (!string.IsNullOrWhiteSpace(x.inv_typ))
            {
                if (x.inv_typ == "Regular B2B")
                    x.inv_typ = "R";
                else if (x.inv_typ == "Bill of supply")
                    x.inv_typ = "EXPWT";

            }
        }
        /// <summary>
        /// Shortens ntty, p_gst and rchrg to their first character after trimming, so " Yes"
        /// becomes "Y". A value that is already one character long after trimming keeps its
        /// surrounding spaces.
        /// </summary>
        public static void UpdateCDNDInvoicesForJson(CDNDG4Js x)
        {
            if (!String.IsNullOrWhiteSpace(x.ntty) && x.ntty.Trim().Length > 1)
                x.ntty = x.ntty.Trim().Remove(1);

            if (!String.IsNullOrWhiteSpace(x.p_gst) && x.p_gst.Trim().Length > 1)
                x.p_gst = x.p_gst.Trim().Remove(1);

            // Only the exact text "Intra State" maps to "INTRA". Any other non-blank value,
            // "INTRA" included, maps to "INTER", so this must run once per record.
            if (!String.IsNullOrWhiteSpace(x.sply_ty))
            {
                if (x.sply_ty == "Intra State")
                    x.sply_ty = "INTRA";
                else
                    x.sply_ty = "INTER";
            }

            if (!String.IsNullOrWhiteSpace(x.rchrg) && x.rchrg.Trim().Length > 1)
                x.rchrg = x.rchrg.Trim().Remove(1);
        }

        /// <summary>
        /// Applies the same mapping as UpdateCDNDInvoicesForJson to a CDNRG4Js record.
        /// </summary>
        public static void UpdateCDNRInvoicesForJson(CDNRG4Js x)
        {
            if (!String.IsNullOrWhiteSpace(x.ntty) && x.ntty.Trim().Length > 1)
                x.ntty = x.ntty.Trim().Remove(1);

            if (!String.IsNullOrWhiteSpace(x.p_gst) && x.p_gst.Trim().Length > 1)
                x.p_gst = x.p_gst.Trim().Remove(1);

            if (!String.IsNullOrWhiteSpace(x.sply_ty))
            {
                if (x.sply_ty == "Intra State")
                    x.sply_ty = "INTRA";
                else
                    x.sply_ty = "INTER";
            }

            if (!String.IsNullOrWhiteSpace(x.rchrg) && x.rchrg.Trim().Length > 1)
                x.rchrg = x.rchrg.Trim().Remove(1);
        }

        /// <summary>
        /// Builds spreadsheet rows for active sales credit and debit notes, meaning lines with
        /// iStatus 1 and Document "CN-Sales" or "DN-Sales". gstingCache.InwardGSTINTypeImport
        /// splits the rows: the first pass keeps rows whose lookup returns 0 and marks them
        /// IsInward 1, and the second pass keeps rows returning 1 and marks them IsInward 0.
        /// Without a cache, both passes send their grouped rows to DataAccessOffice.CacheGSTDetail
        /// and build no spreadsheet rows. Every row that is built gets numbered, labelled, padded
        /// and rounded to a whole note value.
        /// </summary>
        public static void GenerateExcelCDNR(List<CDNRCDNURInvoices> CDNR, IGSTGSTINCache gstingCache)
        {
            // This grouping is non-empty exactly when some line passes the filter, so its Count
            // only decides whether the first pass runs.
            var exportCDNR = (from x in CDNR.Where(x => x.iStatus == 1 &&
                                                (x.Document == "CN-Sales" ||
                                                x.Document == "DN-Sales"))
                              group x by new
                              {
                                  x.InvNo,
                                  x.VType,
                                  x.RoundOff
                              } into y
                              select new CDNRCDNURInvoices
                              {
                                  InvNo = y.Key.InvNo,
                                  VType = y.Key.VType,
                                  InvValue = y.Sum(z => z.InvValue) + Convert.ToDouble(y.Key.RoundOff)
                              }).ToList();
            if (exportCDNR.Count > 0)
            {
                // Lines are grouped by note, rate and header fields, so each group is one rate
                // slab of one note with its tax amounts summed. GSTIN is kept on these rows.
                var SaveB2BInvoices = (from x in CDNR.Where(x => x.iStatus == 1 &&
                                                               (x.Document == "CN-Sales" ||
                                                               x.Document == "DN-Sales"))
                                       group x by new
                                       {
                                           x.GSTIN,
                                           x.InvNo,
                                           x.Rate,
                                           x.InvDate,
                                           x.PlaceofSupply,
                                           x.DocType,
                                           x.InvValue,
                                           x.AdjInvNo,
                                           x.AdjInvDate,
                                           x.ReasonIssueNote,
                                           x.PreGST,
                                           x.SupplyType,
                                           x.InwardSupplyType,
                                           x.ReverseCharge
                                       } into y
                                       select new CDNRCDNURInvoices
                                        {
                                            InvNo = y.Key.InvNo,
                                            InvDate = y.Key.InvDate,
                                            InvValue = y.Key.InvValue,
                                            PlaceofSupply = y.Key.PlaceofSupply,
                                            DocType = y.Key.DocType,
                                            AdjInvNo = y.Key.AdjInvNo,
                                            AdjInvDate = y.Key.AdjInvDate,
                                            SupplyType = y.Key.SupplyType,
                                            InwardSupplyType = y.Key.InwardSupplyType,
                                            ReverseCharge = y.Key.ReverseCharge,
                                            ReasonIssueNote = y.Key.ReasonIssueNote,
                                            PreGST = y.Key.PreGST,
                                            Rate = Convert.ToDouble(y.Key.Rate),
                                            TaxableValue = y.Sum(z => z.TaxableValue),
                                            CGST = y.Sum(z => z.CGST),
                                            SGST = y.Sum(z => z.SGST),
                                            IGST = y.Sum(z => z.IGST),
                                            Cess = y.Sum(z => z.Cess),
                                            GSTIN = y.Key.GSTIN
                                        }).ToList();
                // With no cache, every row is written through CacheGSTDetail instead. The lookups
                // below are skipped when there is no cache.
                if (gstingCache == null)
                {
                    foreach (var t in SaveB2BInvoices)
                    {
                        // The sValues entries are positional, so reordering them changes which
                        // field CacheGSTDetail sees in each slot. Rate and InvValue are sent as
                        // current-culture text.
                        InitializeExcel init = new InitializeExcel(new bool[] { false, false }, false, true, false);
                        init.sValues = new string[] {t.GSTIN, t.InvNo, t.InvDate,
                                                            t.AdjInvNo, t.AdjInvDate, t.PreGST, t.InwardSupplyType, t.DocType, t.ReasonIssueNote,t.SupplyType, t.ReverseCharge,t.Rate.ToString(),
                                                            t.InvValue.ToString()};
                        init.returnType = ReturnType.GSTR4.ToString();
                        init.section = Section.CDNR.ToString();
                        DataAccessOffice.CacheGSTDetail(init);
                    }
                }

                // With no cache, the Where yields nothing, so query is empty and the steps below
                // do nothing. With a cache, ToList blocks on InwardGSTINTypeImport through Result
                // once per row and keeps rows whose lookup returns 0. The key here omits
                // PlaceofSupply, so rows that differ only in that field are merged and their taxes
                // summed.
                var query = (from x in SaveB2BInvoices.Where(x => gstingCache != null && gstingCache.InwardGSTINTypeImport(x.GSTIN).Result == 0)
                             group x by new
                             {
                                 x.GSTIN,
                                 x.InvNo,
                                 x.InvDate,
                                 x.AdjInvNo,
                                 x.AdjInvDate,
                                 x.PreGST,
                                 x.InwardSupplyType,
                                 x.DocType,
                                 x.ReasonIssueNote,
                                 x.SupplyType,
                                 x.ReverseCharge,
                                 x.Rate,
                                 x.InvValue
                             } into y
                             select new ExcelGSTR4CDNRInvoices
                             {
                                 // A null GSTIN becomes an empty string for the sheet. ValidGSTIN
                                 // is 0 for a null or empty GSTIN and 1 otherwise.
                                 GSTIN = (y.Key.GSTIN == null ? string.Empty : y.Key.GSTIN),
                                 InvNo = y.Key.InvNo,
                                 InvDate = y.Key.InvDate,
                                 InvValue = y.Key.InvValue,
                                 AdjInvNo = y.Key.AdjInvNo,
                                 AdjInvDate = y.Key.AdjInvDate,
                                 PreGST = (y.Key.PreGST == null ? string.Empty : y.Key.PreGST),
                                 DocType = y.Key.DocType,
                                 ReasonIssueNote = y.Key.ReasonIssueNote.ToString().Replace("<br>", Environment.NewLine),
                                 SupplyType = y.Key.SupplyType,
                                 InwardSupplyType = y.Key.InwardSupplyType,
                                 ReverseCharge = y.Key.ReverseCharge,
                                 ValidGSTIN = (string.IsNullOrEmpty(y.Key.GSTIN) ? 0 : 1),
                                 Rate = y.Key.Rate,
                                 TaxableValue = y.Sum(z => z.TaxableValue),
                                 CGST = y.Sum(z => z.CGST),
                                 SGST = y.Sum(z => z.SGST),
                                 IGST = y.Sum(z => z.IGST),
                                 Cess = y.Sum(z => z.Cess)
                             }).ToList();

                query.ForEach(z => z.Action = "Add");
                // SrNo is the row's one-based position in query, found with IndexOf, so rows are
                // numbered 1, 2, 3 in list order.
                query.ForEach(z => z.SrNo = query.IndexOf(z) + 1);
                query.ForEach(z => z.SheetName = Section.CDNR.ToString());
                // A negative InvValue labels the row "credit"; zero and positive values give
                // "debit".
                query.ForEach(z => z.BillType = (Convert.ToDecimal(z.InvValue) < 0 ? "credit" : "debit"));
                // Dashes become slashes before padding, so "12-3-7" ends as "0012/0003/0007". A
                // null InvDate or AdjInvDate throws at this step.
                query.ForEach(z => z.InvDate = PadNumbers(z.InvDate.Replace('-', '/')));
                query.ForEach(z => z.AdjInvDate = PadNumbers(z.AdjInvDate.Replace('-', '/')));
                query.ForEach(z => z.AdjInvNo = PadNumbers(z.AdjInvNo));
                query.ForEach(z => z.InvNo = PadNumbers(z.InvNo));
                // This pass marks its rows IsInward 1; the second pass marks its rows 0.
                query.ForEach(z => z.IsInward = 1);


                // Moves each non-whole invoice value to a whole number and shifts the taxable
                // value by the same amount. For example, 100.25 gives a residue of 25 and
                // nRoundOff 75, so 0.25 is subtracted to give 100.00. For 100.75 the residue is
                // 75 and nRoundOff 25, so 0.25 is added to give 101.00.
                foreach (var t in query)
                {
                    // The dot test reads InvValue as formatted by the current culture, so rounding
                    // happens only where that culture writes a dot as the decimal separator.
                    if (t.InvValue.ToString().IndexOf(".") > -1)
                    {
                        // Whole values skip rounding. Convert.ToInt32 throws OverflowException for
                        // values outside the int range.
                        if (t.InvValue - Convert.ToInt32(t.InvValue) != 0)
                        {
                            // The residue is the fraction after the dot in hundredths, so 100.5
                            // gives 50 and 100.736 gives 73.6.
                            var sResidue = Math.Round((t.InvValue - Math.Floor(t.InvValue)) * 100, 10);

                            // nRoundOff is the amount, in hundredths, still missing to reach the
                            // next whole unit.
                            var nRoundOff = 100 - sResidue;

                            // An exact half rounds up: 100.50 has residue 50 and nRoundOff 50,
                            // which is not above 50, so 0.50 is added to give 101.00. For negative
                            // values Math.Floor moves down, so -100.25 has residue 75 and becomes
                            // -100.00, while -100.75 has residue 25 and becomes -101.00. Rounding
                            // the residue to ten places makes 100.1 give 10 rather than
                            // 9.99999999999943.
                            if (nRoundOff > 50)
                            {
                                // Only TaxableValue and InvValue shift; CGST, SGST, IGST and Cess
                                // keep their summed values.
                                t.TaxableValue -= Convert.ToDouble(sResidue) / 100;
                                t.InvValue -= Convert.ToDouble(sResidue) / 100;
                            }
                            else
                            {
                                t.TaxableValue += Convert.ToDouble(nRoundOff) / 100;
                                t.InvValue += Convert.ToDouble(nRoundOff) / 100;
                            }
                        }
                    }
                }
            }

            // The second pass regroups the same filtered lines directly. Its key omits
            // PlaceofSupply and ReverseCharge, so lines that differ only in those fields merge,
            // and ReverseCharge is not copied onto these rows.
            var export = (from x in CDNR.Where(x => x.iStatus == 1 &&
                                                (x.Document == "CN-Sales" ||
                                                x.Document == "DN-Sales"))
                          group x by new
                          {
                              x.GSTIN,
                              x.InvNo,
                              x.InvDate,
                              x.AdjInvNo,
                              x.AdjInvDate,
                              x.PreGST,
                              x.DocType,
                              x.ReasonIssueNote,
                              x.SupplyType,
                              x.InwardSupplyType,
                              x.Rate,
                              x.InvValue
                          } into y
                          select new CDNRCDNURInvoices
                          {
                              GSTIN = y.Key.GSTIN,
                              InvNo = y.Key.InvNo,
                              InvDate = y.Key.InvDate,
                              InvValue = y.Key.InvValue,
                              AdjInvNo = y.Key.AdjInvNo,
                              AdjInvDate = y.Key.AdjInvDate,
                              PreGST = y.Key.PreGST,
                              DocType = y.Key.DocType,
                              ReasonIssueNote = y.Key.ReasonIssueNote.ToString(),
                              SupplyType = y.Key.SupplyType,
                              InwardSupplyType = y.Key.InwardSupplyType,
                              Rate = y.Key.Rate,
                              TaxableValue = y.Sum(z => z.TaxableValue),
                              CGST = y.Sum(z => z.CGST),
                              SGST = y.Sum(z => z.SGST),
                              IGST = y.Sum(z => z.IGST),
                              Cess = y.Sum(z => z.Cess)
                          }).ToList();
            if (export.Count > 0)
            {
                // Without a cache, each row of this pass is also sent to CacheGSTDetail, so one
                // note can reach it from both passes.
                if (gstingCache == null)
                {
                    foreach (var t in export)
                    {
                        InitializeExcel init = new InitializeExcel(new bool[] { false, false }, false, true, false);
                        init.sValues = new string[] {t.GSTIN, t.InvNo, t.InvDate,
                                                            t.AdjInvNo, t.AdjInvDate, t.PreGST, t.InwardSupplyType, t.DocType, t.ReasonIssueNote,t.SupplyType, t.ReverseCharge,t.Rate.ToString(),
                                                            t.InvValue.ToString()};
                        init.returnType = ReturnType.GSTR4.ToString();
                        init.section = Section.CDNR.ToString();
                        DataAccessOffice.CacheGSTDetail(init);
                    }
                }

                // Only rows whose lookup returns 1 are kept here. With no cache the list is empty
                // and the loops below do nothing.
                var exportRecord = (from x in export.Where(x => gstingCache != null && gstingCache.InwardGSTINTypeImport(x.GSTIN).Result == 1)
                                    group x by new
                                    {
                                        x.GSTIN,
                                        x.InvNo,
                                        x.InvDate,
                                        x.AdjInvNo,
                                        x.AdjInvDate,
                                        x.PreGST,
                                        x.InwardSupplyType,
                                        x.DocType,
                                        x.ReasonIssueNote,
                                        x.SupplyType,
                                        x.ReverseCharge,
                                        x.Rate,
                                        x.InvValue
                                    } into y
                                    select new ExcelGSTR4CDNRInvoices
                                    {
                                        GSTIN = (y.Key.GSTIN == null ? string.Empty : y.Key.GSTIN),
                                        InvNo = y.Key.InvNo,
                                        InvDate = y.Key.InvDate,
                                        InvValue = y.Key.InvValue,
                                        AdjInvNo = y.Key.AdjInvNo,
                                        AdjInvDate = y.Key.AdjInvDate,
                                        PreGST = (y.Key.PreGST == null ? string.Empty : y.Key.PreGST),
                                        DocType = y.Key.DocType,
                                        ReasonIssueNote = y.Key.ReasonIssueNote.ToString().Replace("<br>", Environment.NewLine),
                                        SupplyType = y.Key.SupplyType,
                                        InwardSupplyType = y.Key.InwardSupplyType,
                                        ReverseCharge = y.Key.ReverseCharge,
                                        ValidGSTIN = (string.IsNullOrEmpty(y.Key.GSTIN) ? 0 : 1),
                                        Rate = y.Key.Rate,
                                        TaxableValue = y.Sum(z => z.TaxableValue),
                                        CGST = y.Sum(z => z.CGST),
                                        SGST = y.Sum(z => z.SGST),
                                        IGST = y.Sum(z => z.IGST),
                                        Cess = y.Sum(z => z.Cess)
                                    }).ToList();

                exportRecord.ForEach(z => z.Action = "Add");
                exportRecord.ForEach(z => z.SrNo = exportRecord.IndexOf(z) + 1);
                exportRecord.ForEach(z => z.SheetName = Section.CDNR.ToString());
                exportRecord.ForEach(z => z.BillType = (Convert.ToDecimal(z.InvValue) < 0 ? "credit" : "debit"));
                exportRecord.ForEach(z => z.InvDate = PadNumbers(z.InvDate.Replace('-', '/')));
                exportRecord.ForEach(z => z.AdjInvDate = PadNumbers(z.AdjInvDate.Replace('-', '/')));
                exportRecord.ForEach(z => z.AdjInvNo = PadNumbers(z.AdjInvNo));
                exportRecord.ForEach(z => z.InvNo = PadNumbers(z.InvNo));
                // These rows are marked IsInward 0, the opposite of the first pass.
                exportRecord.ForEach(z => z.IsInward = 0);


                // Uses the same whole-unit rounding as the first pass, with the same threshold and
                // half-up rule.
                foreach (var t in exportRecord)
                {
                    if (t.InvValue.ToString().IndexOf(".") > -1)
                    {
                        if (t.InvValue - Convert.ToInt32(t.InvValue) != 0)
                        {
                            var sResidue = Math.Round((t.InvValue - Math.Floor(t.InvValue)) * 100, 10);

                            var nRoundOff = 100 - sResidue;

                            if (nRoundOff > 50)
                            {
                                t.TaxableValue -= Convert.ToDouble(sResidue) / 100;
                                t.InvValue -= Convert.ToDouble(sResidue) / 100;
                            }
                            else
                            {
                                t.TaxableValue += Convert.ToDouble(nRoundOff) / 100;
                                t.InvValue += Convert.ToDouble(nRoundOff) / 100;
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// The spreadsheet variant only cuts GSTIN and shortens PlaceofSupply to two characters,
        /// with no rounding or flag mapping. A non-blank PlaceofSupply must have at least two
        /// characters.
        /// </summary>
        public static void UpdateB2BIMPRCMForExcel(B2BIMPRCMInvoices x)
        {
            if (!String.IsNullOrWhiteSpace(x.GSTIN) && x.GSTIN.Trim().Length > 15)
                x.GSTIN = x.GSTIN.Trim().Remove(15);

            if (!String.IsNullOrWhiteSpace(x.PlaceofSupply))
                x.PlaceofSupply = x.PlaceofSupply.Remove(2);
        }

        /// <summary>
        /// PlaceofSupply keeps its first two characters; a one-character value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void UpdateATRecForExcel(ATInvoices x)
        {

            if (!String.IsNullOrWhiteSpace(x.PlaceofSupply))
                x.PlaceofSupply = x.PlaceofSupply.Remove(2);

        }

        #region Generate CDNUR JSON Object

        /// <summary>
        /// Maps ntty, p_gst and supply type as the other note methods do, but leaves rchrg alone.
        /// GenerateExcelCDNUR calls it once per record.
        /// </summary>
        public static void UpdateCDNURInvoicesForJson(CDNURG4Js x)
        {
            if (!String.IsNullOrWhiteSpace(x.ntty) && x.ntty.Trim().Length > 1)
                x.ntty = x.ntty.Trim().Remove(1);

            if (!String.IsNullOrWhiteSpace(x.p_gst) && x.p_gst.Trim().Length > 1)
                x.p_gst = x.p_gst.Trim().Remove(1);

            if (!String.IsNullOrWhiteSpace(x.sply_ty))
            {
                if (x.sply_ty == "Intra State")
                    x.sply_ty = "INTRA";
                else
                    x.sply_ty = "INTER";
            }
        }

        /// <summary>
        /// Builds note rows for the CDNUR section from every line passed in, with no iStatus or
        /// Document filter. The first pass sums lines per note and rate, reprojects them with
        /// Action "Add", sorts them by padded date and number, and rounds each note value to a
        /// whole unit. The second pass regroups the raw lines and maps them to CDNURG4Js objects
        /// with flag "A", sorted and normalized.
        /// </summary>
        public static void GenerateExcelCDNUR(List<CDNRCDNURInvoices> CDNR)
        {
            var exportCDNR = (from x in CDNR
                              group x by new
                              {
                                  x.InvNo,
                                  x.VType,
                                  x.RoundOff
                              } into y
                              select new CDNRCDNURInvoices
                              {
                                  InvNo = y.Key.InvNo,
                                  VType = y.Key.VType,
                                  InvValue = y.Sum(z => z.InvValue) + Convert.ToDouble(y.Key.RoundOff),
                              }).ToList();
            // As in GenerateExcelCDNR, this count is non-zero exactly when the input list has at
            // least one line.
            if (exportCDNR.Count > 0)
            {
                // InvValue is part of the key, so each group keeps the note's value as read while
                // TaxableValue and the taxes are summed per rate.
                var SaveB2BInvoices = (from x in CDNR
                                       group x by new
                                       {
                                           x.InvNo,
                                           x.Rate,
                                           x.InvDate,
                                           x.PlaceofSupply,
                                           x.DocType,
                                           x.InvValue,
                                           x.AdjInvNo,
                                           x.AdjInvDate,
                                           x.ReasonIssueNote,
                                           x.PreGST,
                                           x.SupplyType,
                                           x.InwardSupplyType,
                                           x.ReverseCharge
                                       } into y
                                       select new CDNRCDNURInvoices
                                        {
                                            InvNo = y.Key.InvNo,
                                            InvDate = y.Key.InvDate,
                                            InvValue = y.Key.InvValue,
                                            PlaceofSupply = y.Key.PlaceofSupply,
                                            DocType = y.Key.DocType,
                                            AdjInvNo = y.Key.AdjInvNo,
                                            AdjInvDate = y.Key.AdjInvDate,
                                            SupplyType = y.Key.SupplyType,
                                            InwardSupplyType = y.Key.InwardSupplyType,
                                            ReverseCharge = y.Key.ReverseCharge,
                                            ReasonIssueNote = y.Key.ReasonIssueNote,
                                            PreGST = y.Key.PreGST,
                                            Rate = Convert.ToDouble(y.Key.Rate),
                                            TaxableValue = y.Sum(z => z.TaxableValue),
                                            CGST = y.Sum(z => z.CGST),
                                            SGST = y.Sum(z => z.SGST),
                                            IGST = y.Sum(z => z.IGST),
                                            Cess = y.Sum(z => z.Cess)
                                        }).ToList();

                // These rows carry only summed TaxableValue and Cess; CGST, SGST and IGST are not
                // copied.
                var query = (from x in SaveB2BInvoices
                             group x by new
                             {
                                 x.GSTIN,
                                 x.InvNo,
                                 x.InvDate,
                                 x.AdjInvNo,
                                 x.AdjInvDate,
                                 x.PreGST,
                                 x.DocType,
                                 x.ReasonIssueNote,
                                 x.SupplyType,
                                 x.InwardSupplyType,
                                 x.Rate,
                                 x.InvValue
                             } into y
                             select new ExcelGSTR4CDNURInvoices
                             {
                                 InvNo = y.Key.InvNo,
                                 InvDate = y.Key.InvDate,
                                 AdjInvNo = y.Key.AdjInvNo,
                                 AdjInvDate = y.Key.AdjInvDate,
                                 DocType = y.Key.DocType,
                                 SupplyType = y.Key.SupplyType,
                                 InwardSupplyType = y.Key.InwardSupplyType,
                                 InvValue = y.Key.InvValue,
                                 Rate = y.Key.Rate,
                                 TaxableValue = y.Sum(z => z.TaxableValue),
                                 Cess = y.Sum(z => z.Cess),
                             }).ToList();

                // Padding the sort keys makes numbers sort by value. "9" and "10" become "0009"
                // and "0010", so note 9 comes before note 10, where plain text order would put
                // "10" first.
                query = (from x in query
                         select new ExcelGSTR4CDNURInvoices
                         {
                             InvNo = x.InvNo,
                             InvDate = x.InvDate,
                             AdjInvNo = x.AdjInvNo,
                             AdjInvDate = x.AdjInvDate,
                             DocType = x.DocType,
                             SupplyType = x.SupplyType,
                             InwardSupplyType = x.InwardSupplyType,
                             InvValue = x.InvValue,
                             Rate = x.Rate,
                             TaxableValue = x.TaxableValue,
                             Cess = x.Cess,
                             Action = "Add"
                         }).OrderBy(x => PadNumbers(x.InvDate))
                           .ThenBy(x => PadNumbers(x.InvNo)).ToList();

                // Uses the same whole-unit rounding as GenerateExcelCDNR: a fraction below one
                // half rounds down, and one half or more rounds up.
                foreach (var t in query)
                {
                    if (t.InvValue.ToString().IndexOf(".") > -1)
                    {
                        if (t.InvValue - Convert.ToInt32(t.InvValue) != 0)
                        {
                            var sResidue = Math.Round((t.InvValue - Math.Floor(t.InvValue)) * 100, 10);

                            var nRoundOff = 100 - sResidue;

                            if (nRoundOff > 50)
                            {
                                t.TaxableValue -= Convert.ToDouble(sResidue) / 100;
                                t.InvValue -= Convert.ToDouble(sResidue) / 100;
                            }
                            else
                            {
                                t.TaxableValue += Convert.ToDouble(nRoundOff) / 100;
                                t.InvValue += Convert.ToDouble(nRoundOff) / 100;
                            }
                        }
                    }
                }
            }
            // Groups raw lines by note, rate and header fields. PlaceofSupply is not in the key,
            // so lines that differ only there are summed together.
            var export = (from x in CDNR
                          group x by new
                          {
                              x.GSTIN,
                              x.InvNo,
                              x.InvDate,
                              x.AdjInvNo,
                              x.AdjInvDate,
                              x.PreGST,
                              x.InwardSupplyType,
                              x.DocType,
                              x.ReasonIssueNote,
                              x.SupplyType,
                              x.ReverseCharge,
                              x.Rate,
                              x.InvValue
                          } into y
                          select new CDNRCDNURInvoices
                          {
                              InvNo = y.Key.InvNo,
                              InvDate = y.Key.InvDate,
                              InvValue = y.Key.InvValue,
                              AdjInvNo = y.Key.AdjInvNo,
                              AdjInvDate = y.Key.AdjInvDate,
                              PreGST = y.Key.PreGST,
                              DocType = y.Key.DocType,
                              ReasonIssueNote = y.Key.ReasonIssueNote.ToString(),
                              SupplyType = y.Key.SupplyType,
                              InwardSupplyType = y.Key.InwardSupplyType,
                              Rate = y.Key.Rate,
                              TaxableValue = y.Sum(z => z.TaxableValue),
                              CGST = y.Sum(z => z.CGST),
                              SGST = y.Sum(z => z.SGST),
                              IGST = y.Sum(z => z.IGST),
                              Cess = y.Sum(z => z.Cess)
                          }).ToList();

            if (export.Count > 0)
            {
                // Maps each group to the JSON field names with flag "A". The sort calls PadNumbers
                // on nt_dt, nt_num and ntty, so all three must be non-null or Regex.Replace throws
                // ArgumentNullException.
                var exportRecord = (from x in export
                                    select new CDNURG4Js
                                    {
                                        flag = "A",
                                        nt_num = x.InvNo,
                                        nt_dt = x.InvDate,
                                        sply_ty = x.SupplyType,
                                        val = x.InvValue,
                                        inum = x.AdjInvNo,
                                        idt = x.AdjInvDate,
                                        ntty = x.DocType,
                                        p_gst = x.PreGST,
                                        typ = x.InwardSupplyType,
                                        rt = x.Rate,
                                        txval = x.TaxableValue,
                                        camt = x.CGST,
                                        samt = x.SGST,
                                        iamt = x.IGST,
                                        csamt = x.Cess
                                    }).OrderBy(x => PadNumbers(x.nt_dt))
                                      .ThenBy(x => PadNumbers(x.nt_num))
                                      .ThenBy(x => PadNumbers(x.ntty)).ToList();

                // The mapping runs once here, after sorting, so ntty is sorted in its full form
                // before it is cut to one character.
                exportRecord.ForEach(x => UpdateCDNURInvoicesForJson(x));
            }


        }
        #endregion
        /// <summary>
        /// Totals the taxable values of "CN-Sales" and "DN-Sales" lines, split into taxable
        /// categories ("Normal", "Capital Goods") and exempt ones ("Exempted", "Non-GST", "Nil").
        /// Lines count whatever their iStatus. Lines with any other Document or category add
        /// nothing, and every other statistics field stays at its default.
        /// </summary>
        public static GSTR1ExportStatistics GenerateStaticsForResultCDN(List<CDNRCDNURInvoices> x)
        {
            GSTR1ExportStatistics stats = new GSTR1ExportStatistics();

            stats.TotCNCDNURTaxableValue = (from y in x
                                            where y.Document == "CN-Sales" && (y.ProdCategory == "Normal" || y.ProdCategory == "Capital Goods")
                                            select y.TaxableValue).Sum();

            stats.TotCNCDNURExemptInvValue = (from y in x
                                              where y.Document == "CN-Sales" && (y.ProdCategory == "Exempted" || y.ProdCategory == "Non-GST" || y.ProdCategory == "Nil")
                                              select y.TaxableValue).Sum();

            stats.TotDNCDNURTaxableValue = (from y in x
                                            where y.Document == "DN-Sales" && (y.ProdCategory == "Normal" || y.ProdCategory == "Capital Goods")
                                            select y.TaxableValue).Sum();

            stats.TotDNCDNURExemptInvValue = (from y in x
                                              where y.Document == "DN-Sales" && (y.ProdCategory == "Exempted" || y.ProdCategory == "Non-GST" || y.ProdCategory == "Nil")
                                              select y.TaxableValue).Sum();

            return stats;
        }

        /// <summary>
        /// Projects each line with iStatus 1 into a VoucherDocs entry, one for one and without
        /// grouping. A note with three active lines therefore yields three entries with the same
        /// VoucherNo.
        /// </summary>
        public static List<VoucherDocs> generateVoucherDocs(List<CDNRCDNURInvoices> x)
        {
            var Docs = (from y in x
                        where y.iStatus == 1
                        select new VoucherDocs
                        {
                            VoucherType = y.VType,
                            VoucherNo = y.InvNo,
                            NatureofDocument = y.NatureofDocument,
                            NumericPrefix = y.NumericPrefix,
                            iStatus = y.iStatus
                        }).ToList();
            return Docs;

        }

        /// <summary>
        /// Does the same projection for B2BIMPRCMInvoices lines, except that NumericPrefix is not
        /// copied and keeps its default.
        /// </summary>
        public static List<VoucherDocs> generateVoucherDocs(List<B2BIMPRCMInvoices> x)
        {
            var Docs = (from y in x
                        where y.iStatus == 1
                        select new VoucherDocs
                        {
                            VoucherType = y.VType,
                            VoucherNo = y.InvNo,
                            NatureofDocument = y.NatureofDocument,
                            iStatus = y.iStatus
                        }).ToList();
            return Docs;

        }

        /// <summary>
        /// Appends a stub line for every voucher of the given party and type whose number starts
        /// with a prefix built from nBooksFrom. getFinancialYear splits the first eight digits into
        /// two groups of four, so nBooksFrom 12345678 gives the prefix "1234-5678@" and the LIKE
        /// pattern "1234-5678@%".
        /// </summary>
        public static void AddingRRVouchers(string sSupplier, int nBooksFrom, int nVType, List<CDNRCDNURInvoices> RRInvoices)
        {

            string BooksFrom = getFinancialYear(nBooksFrom).Replace("/", "") + "@";


            string Query = @"select Voucher_No from tbl_Voucher_Master where Party_Code = @PartyCode AND Voucher_Type= @VoucherType AND Voucher_No LIKE @VoucherNo";

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(Query, FA.CommonFunctions.Details.cmdet.cmdConnect2());
            // A null supplier is queried as an empty Party_Code, but the stub lines still receive
            // the original sSupplier, null included.
            cmd.Parameters.AddWithValue("@PartyCode", sSupplier ?? string.Empty);
            // Voucher_Type is bound as text, so a type of 3 is sent as "3".
            cmd.Parameters.AddWithValue("@VoucherType", nVType.ToString());
            cmd.Parameters.AddWithValue("@VoucherNo", BooksFrom + "%");

            // The reader is drained into a list and closed before any stub line is built.
            System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader();

            List<string> Vouchers = new List<string>();

            while (reader.Read())
            {
                Vouchers.Add(reader["Voucher_No"].ToString());
            }

            reader.Close();

            foreach (var t in Vouchers)
            {
                // Each stub carries only the number, party, type, iStatus 1 and the Normal
                // category, and its amounts stay at their defaults. Voucher numbers already in
                // RRInvoices are added again without a check.
                CDNRCDNURInvoices docs = new CDNRCDNURInvoices();
                docs.InvNo = t;
                docs.GSTIN = sSupplier;
                docs.VType = nVType;
                docs.iStatus = 1;
                docs.ProdCategory = ProductCategory.Normal;
                RRInvoices.Add(docs);
            }
        }

        /// <summary>
        /// Does the same lookup and stub creation as the CDNRCDNURInvoices overload, but builds
        /// B2BIMPRCMInvoices lines.
        /// </summary>
        public static void AddingRRVouchers(string sSupplier, int nBooksFrom, int nVType, List<B2BIMPRCMInvoices> RRInvoices)
        {

            string BooksFrom = getFinancialYear(nBooksFrom).Replace("/", "") + "@";


            string Query = @"select Voucher_No from tbl_Voucher_Master where Party_Code = @PartyCode AND Voucher_Type= @VoucherType AND Voucher_No LIKE @VoucherNo";

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(Query, FA.CommonFunctions.Details.cmdet.cmdConnect2());
            cmd.Parameters.AddWithValue("@PartyCode", sSupplier ?? string.Empty);
            cmd.Parameters.AddWithValue("@VoucherType", nVType.ToString());
            cmd.Parameters.AddWithValue("@VoucherNo", BooksFrom + "%");

            System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader();

            List<string> Vouchers = new List<string>();

            while (reader.Read())
            {
                Vouchers.Add(reader["Voucher_No"].ToString());
            }

            reader.Close();

            foreach (var t in Vouchers)
            {
                B2BIMPRCMInvoices docs = new B2BIMPRCMInvoices();
                docs.InvNo = t;
                docs.GSTIN = sSupplier;
                docs.VType = nVType;
                docs.iStatus = 1;
                docs.ProdCategory = ProductCategory.Normal;
                RRInvoices.Add(docs);
            }
        }

        /// <summary>
        /// Adds to output.DataTable[HeaderFlag] an amount derived from IndirectGross and
        /// compTaxRate, which is given in percent (1 means 1%), and returns the same output object.
        /// A zero IndirectGross changes nothing.
        /// </summary>
        public static OutputRecord UpdateIndirectGross(OutputRecord output,
                                        GSTR4OutputStats stats, int IndirectGross,
                                        string HeaderFlag, double compTaxRate)
        {

            if (IndirectGross > 0)
            {
                compTaxRate /= 100;
                // tax is compTaxRate with a floor of 0.01, so a 0.5 percent rate counts as 1
                // percent in the round-off formulas. The taxable-value formulas use the rate
                // without the floor.
                double tax = (compTaxRate < 0.01 ? 0.01 : compTaxRate);
                double gross = (double)IndirectGross / 100;

                double roundOff = 0;
                double taxableValue = 0;
                double grossTaxableValue = 0;

                if (HeaderFlag == ToFromConstants.ROUNDOFF)
                {
                    // gross * 100 equals IndirectGross, so with IndirectGross 250 and a 1 percent
                    // rate the ROUNDOFF header grows by 2.5.
                    roundOff = (gross * 100) * tax;
                    output.DataTable[HeaderFlag] += roundOff;
                }
                else if (HeaderFlag == ToFromConstants.B2BEXPORT_INVOICETAXABLEVALUE ||
                    HeaderFlag == ToFromConstants.GSTINWISE_B2BTAXABLEVALUE ||
                    HeaderFlag == ToFromConstants.B2CL_TOTALINVOICEVALUE ||
                    HeaderFlag == ToFromConstants.EXEMPTINVOICES_EXEMPTEDVALUE ||
                    HeaderFlag == ToFromConstants.NIL_RATEDSUPPLIES)
                {
                    // grossTaxableValue is 100 plus IndirectGross. With IndirectGross 250 and a 1
                    // percent rate it is 350, and 350 / 1.01 ≈ 346.53 is added to the header.
                    grossTaxableValue = (1 + ((double)IndirectGross / 100)) * 100;
                    taxableValue = grossTaxableValue / (1 + compTaxRate);
                    output.DataTable[HeaderFlag] += taxableValue;
                }
                else
                {
                    grossTaxableValue = (1 + ((double)IndirectGross / 100)) * 100;
                    taxableValue = grossTaxableValue / (1 + compTaxRate);
                    // For any other header, the tax part of that gross divided by twice the rate
                    // is added. With 250 and 1 percent that is (350 − 346.53) / 2 / 0.01 ≈ 173.27.
                    roundOff = (grossTaxableValue - taxableValue) / 2 / compTaxRate;
                    output.DataTable[HeaderFlag] += roundOff;
                }

            }

            // For a negative IndirectGross, the taxable list lacks GSTINWISE_B2BTAXABLEVALUE, so
            // that header takes the round-off formula. With −250 and 1 percent, a taxable header
            // gets (100 − 250) / 1.01 ≈ −148.51, and any other header gets −250 × 0.01 = −2.5.
            if (IndirectGross < 0)
            {
                compTaxRate /= 100;
                double gross = (double)IndirectGross / 100;
                double tax = (compTaxRate < 0.01 ? 0.01 : compTaxRate);
                double roundOff = 0;
                double taxableValue = 0;
                double grossTaxableValue = 0;

                if (HeaderFlag == ToFromConstants.B2BEXPORT_INVOICETAXABLEVALUE ||
                    HeaderFlag == ToFromConstants.B2CL_TOTALINVOICEVALUE ||
                    HeaderFlag == ToFromConstants.EXEMPTINVOICES_EXEMPTEDVALUE ||
                    HeaderFlag == ToFromConstants.NIL_RATEDSUPPLIES)
                {
                    grossTaxableValue = (1 + ((double)IndirectGross / 100)) * 100;
                    taxableValue = grossTaxableValue / (1 + compTaxRate);
                    output.DataTable[HeaderFlag] += taxableValue;
                }
                else if (HeaderFlag != "TotalCredit" && HeaderFlag != "TotalDebit")
                {
                    roundOff = (gross * 100) * tax;
                    output.DataTable[HeaderFlag] += roundOff;
                }
                else
                {
                    roundOff = (gross * 100) * tax;
                    output.DataTable[HeaderFlag] += roundOff;
                }
            }
            return output;
        }

        /// <summary>
        /// Returns a four-character prefix, trailing space included, for the exact pairs of CN or
        /// DN with Sales or Purchase. Any other pair, a null value or a different casing gives "PR
        /// ".
        /// </summary>
        public static string AddingPrefixforCNandDN(string sVType, string InvoiceType)
        {
            string FindVoucherNo = "";

            if (sVType == "CN" && InvoiceType == "Sales")
                FindVoucherNo = "CNS ";
            else if (sVType == "DN" && InvoiceType == "Sales")
                FindVoucherNo = "DNS ";
            else if (sVType == "DN" && InvoiceType == "Purchase")
                FindVoucherNo = "DNP ";
            else if (sVType == "CN" && InvoiceType == "Purchase")
                FindVoucherNo = "CNP ";
            else
                FindVoucherNo = "PR ";

            return FindVoucherNo;
        }

        /// <summary>
        /// Only the exact text "Purchase" gives "P "; every other value, null included, gives "S ".
        /// </summary>
        public static string AddingInvoiceTypePrefix(string InvoiceType)
        {

            string FindVoucherNo = "";

            if (InvoiceType == "Purchase")
                FindVoucherNo = "P ";
            else
                FindVoucherNo = "S ";


            return FindVoucherNo;
        }

        /// <summary>
        /// Pads every run of digits to at least four characters and leaves longer runs as they are,
        /// so "INV/7/12345" becomes "INV/0007/12345". As a sort key, it orders numbers of up to
        /// four digits by value. A null input makes Regex.Replace throw ArgumentNullException.
        /// </summary>
        public static string PadNumbers(string input)
        {
            return Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(4, '0'));
        }

        /// <summary>
        /// For each record with a non-negative omam or ad_amt, finds the first record with the same
        /// typ, pos and rt whose omam or ad_amt is negative. It lowers ad_amt by the absolute omam
        /// of that match, so ad_amt 100 against a match with omam −30 becomes 70. A record with one
        /// negative and one non-negative amount belongs to both sequences. Both sequences are lazy,
        /// so each lookup sees ad_amt values already changed by earlier steps.
        /// </summary>
        public static void UpdateAdvanceRecords(List<AtSupplies> atSupplies)
        {
            var positiveAtValues = atSupplies.Where(x => x.omam >= 0 || x.ad_amt >= 0);
            var negativeAtValues = atSupplies.Where(x => x.omam < 0 || x.ad_amt < 0);
            foreach (var item in positiveAtValues)
            {
                var negativeAtValue = negativeAtValues.
                                        Where(x => x.typ == item.typ &&
                                         x.pos == item.pos &&
                                         x.rt == item.rt).FirstOrDefault();
                if (negativeAtValue != null)
                {
                    item.ad_amt -= Math.Abs(negativeAtValue.omam);
                }
            }
        }

        /// <summary>
        /// Joins the first four and the next four decimal digits of nBookEnds with a dash, so
        /// 12345678 gives "1234-5678". Fewer than eight digits makes Substring throw
        /// ArgumentOutOfRangeException, and any digits after the eighth are dropped.
        /// </summary>
        private static string getFinancialYear(int nBookEnds)
        {
            string sFyStart = nBookEnds.ToString().Substring(0, 4);
            string sFyEnds = nBookEnds.ToString().Substring(4, 4);
            return sFyStart + '-' + sFyEnds;
        }
    }
}
