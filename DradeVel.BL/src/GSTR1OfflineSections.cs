using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR1;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-1 offline tool's outward sections from the period's sales lines (the rows of
    /// BLGSTR1's GetGSTR1InvoicesforExcelUpload/GetB2CGSTR1InvoicesforExcelUpload, Document the
    /// business type the voucher is mapped under): which section a line goes to, the template's
    /// rows (ExcelB2BInvoices …, column order as the offline tool's sheets) and the JSON rows
    /// GenerateGSTR1OfflineJsonData reads. wndGSTR1ExcelCSVJSON's UploadExcelDataToOfflineTool
    /// writes them to the template or the JSON.
    /// </summary>
    public class GSTR1OfflineSections
    {
        /// <summary>
        /// An unregistered inter-state invoice above this value is B2CL, as the GSTR-1 loader's
        /// large-invoice check (InvValue &gt; 250000).
        /// </summary>
        public const double B2CLLimit = 250000;

        public List<ExcelB2BInvoices> B2B = new List<ExcelB2BInvoices>();
        public List<ExcelB2CLInvoices> B2CL = new List<ExcelB2CLInvoices>();
        public List<ExcelB2CSInvoices> B2CS = new List<ExcelB2CSInvoices>();
        public List<ExcelEXPInvoices> EXP = new List<ExcelEXPInvoices>();
        public List<ExcelHSN> HSN = new List<ExcelHSN>();
        public ExcelEXEMP EXEMP = new ExcelEXEMP();

        public List<B2BJs> B2BJson = new List<B2BJs>();
        public List<B2CLJs> B2CLJson = new List<B2CLJs>();
        public List<B2CSJs> B2CSJson = new List<B2CSJs>();
        public List<EXPJs> EXPJson = new List<EXPJs>();
        public List<HSNsummaryJs> HSNJson = new List<HSNsummaryJs>();
        public List<NILJs> NILJson = new List<NILJs>();

        /// <summary>
        /// Nil rated, exempted and non-GST lines (not exports) go to the exempt table only.
        /// </summary>
        public static bool IsExempt(B2BB2CEXPInvoices x)
        {
            return x.Document != "EXP" && (x.ProdCategory == "Nil" || x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST");
        }

        /// <summary>
        /// The section of a taxable line: exports EXP, a buyer with a GSTIN B2B, an unregistered
        /// buyer in another state whose invoice is above the limit B2CL, any other B2CS.
        /// </summary>
        public static string SectionOf(B2BB2CEXPInvoices x, double dInvoiceValue, int iPrefPlaceofSupply)
        {
            if (x.Document == "EXP") return "EXP";
            if (!string.IsNullOrWhiteSpace(x.GSTIN)) return "B2B";
            if (x.iPlaceofSupply != iPrefPlaceofSupply && dInvoiceValue > B2CLLimit) return "B2CL";
            return "B2CS";
        }

        /// <summary>
        /// The invoice's value: its lines' values (a B2C line already carries its invoice's total,
        /// GetB2CGSTR1InvoicesforExcelUpload summing it over the invoice, so it is taken once) and,
        /// once, its round-off, other charges and discount (as the notes' invoice totals are taken).
        /// </summary>
        public static Dictionary<string, double> InvoiceTotals(List<B2BB2CEXPInvoices> lstLines)
        {
            return lstLines.GroupBy(y => new { y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount })
                .GroupBy(g => InvoiceKey(g.First()))
                .ToDictionary(g => g.Key, g => g.Sum(y => (y.First().Document == "B2C" ? y.First().InvValue : y.Sum(z => z.InvValue)) + y.Key.RoundOff + y.Key.OtherCharges + y.Key.Discount));
        }

        static string InvoiceKey(B2BB2CEXPInvoices x)
        {
            return x.VType + "|" + x.InvNo;
        }

        static decimal Dec(double d)
        {
            return Math.Round(Convert.ToDecimal(d), 2);
        }

        /// <summary>
        /// The state code of the place of supply, as the notes' JSON writes it.
        /// </summary>
        static string Pos(int iPlaceofSupply)
        {
            return iPlaceofSupply.ToString("00");
        }

        /// <summary>
        /// Builds every outward section from the period's lines and the notes' nil rated, exempted
        /// and non-GST lines (a credit note's value taken off). iPrefPlaceofSupply is the
        /// company's (or the tag's) state code.
        /// </summary>
        public static GSTR1OfflineSections Build(List<B2BB2CEXPInvoices> lstLines, List<B2BB2CEXPInvoices> lstExemptNotes, int iPrefPlaceofSupply)
        {
            GSTR1OfflineSections objSec = new GSTR1OfflineSections();
            lstLines = lstLines.Where(x => x.iStatus == 1 && x.SuspendedDoc == 0).ToList();
            Dictionary<string, double> dicTotals = InvoiceTotals(lstLines);

            List<B2BB2CEXPInvoices> lstTaxable = lstLines.Where(x => !IsExempt(x)).ToList();
            var lstBySection = lstTaxable.GroupBy(x => SectionOf(x, dicTotals[InvoiceKey(x)], iPrefPlaceofSupply)).ToDictionary(g => g.Key, g => g.ToList());

            #region B2B
            if (lstBySection.ContainsKey("B2B"))
            {
                objSec.B2B = lstBySection["B2B"].GroupBy(x => new { x.GSTIN, x.CustomerVendor, x.InvNo, x.VType, x.InvDate, x.PlaceofSupply, x.iPlaceofSupply, x.ReverseCharge, x.EcomTIN, x.Rate })
                    .Select(y => new ExcelB2BInvoices() { GSTIN = y.Key.GSTIN, ReceiverName = y.Key.CustomerVendor, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, InvValue = dicTotals[y.Key.VType + "|" + y.Key.InvNo], PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, ApplicableTaxRate = string.Empty, InvType = "Regular", EcomTIN = y.Key.EcomTIN, Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), Cess = y.Sum(z => z.Cess) }).ToList();
                objSec.B2BJson = lstBySection["B2B"].GroupBy(x => new { x.GSTIN, x.InvNo, x.VType, x.InvDate, x.iPlaceofSupply, x.ReverseCharge, x.EcomTIN, x.Rate })
                    .Select(y => new B2BJs() { VType = y.Key.VType, ctin = y.Key.GSTIN, inum = y.Key.InvNo, idt = y.Key.InvDate, val = Dec(dicTotals[y.Key.VType + "|" + y.Key.InvNo]), pos = Pos(y.Key.iPlaceofSupply), rchrg = y.Key.ReverseCharge, etin = y.Key.EcomTIN, inv_typ = "R", rt = Dec(y.Key.Rate), txval = Dec(y.Sum(z => z.TaxableValue)), iamt = Dec(y.Sum(z => z.IGSTAmount)), camt = Dec(y.Sum(z => z.CGSTAmount)), samt = Dec(y.Sum(z => z.SGSTAmount)), csamt = Dec(y.Sum(z => z.Cess)) })
                    .OrderBy(x => x.ctin).ThenBy(x => x.inum).ToList();
            }
            #endregion

            #region B2CL
            if (lstBySection.ContainsKey("B2CL"))
            {
                objSec.B2CL = lstBySection["B2CL"].GroupBy(x => new { x.InvNo, x.VType, x.InvDate, x.PlaceofSupply, x.EcomTIN, x.Rate })
                    .Select(y => new ExcelB2CLInvoices() { InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, InvValue = dicTotals[y.Key.VType + "|" + y.Key.InvNo], PlaceofSupply = y.Key.PlaceofSupply, ApplicableTaxRate = string.Empty, Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), Cess = y.Sum(z => z.Cess), EcomTIN = y.Key.EcomTIN }).ToList();
                objSec.B2CLJson = lstBySection["B2CL"].GroupBy(x => new { x.InvNo, x.VType, x.InvDate, x.iPlaceofSupply, x.EcomTIN, x.Rate })
                    .Select(y => new B2CLJs() { VType = y.Key.VType, pos = Pos(y.Key.iPlaceofSupply), inum = y.Key.InvNo, idt = y.Key.InvDate, val = Dec(dicTotals[y.Key.VType + "|" + y.Key.InvNo]), etin = y.Key.EcomTIN, rt = Dec(y.Key.Rate), txval = Dec(y.Sum(z => z.TaxableValue)), iamt = Dec(y.Sum(z => z.IGSTAmount)), csamt = Dec(y.Sum(z => z.Cess)) })
                    .OrderBy(x => x.pos).ThenBy(x => x.inum).ToList();
            }
            #endregion

            #region B2CS
            if (lstBySection.ContainsKey("B2CS"))
            {
                // One row per place of supply, rate and e-commerce operator: "E" through an
                // operator, "OE" otherwise.
                var lstB2CS = lstBySection["B2CS"].GroupBy(x => new { x.PlaceofSupply, x.iPlaceofSupply, x.Rate, EcomTIN = x.EcomTIN ?? string.Empty });
                objSec.B2CS = lstB2CS.Select(y => new ExcelB2CSInvoices() { Type = y.Key.EcomTIN == string.Empty ? "OE" : "E", PlaceofSupply = y.Key.PlaceofSupply, ApplicableTaxRate = string.Empty, Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), Cess = y.Sum(z => z.Cess), EcomTIN = y.Key.EcomTIN }).ToList();
                objSec.B2CSJson = lstB2CS.Select(y => new B2CSJs() { sply_ty = y.Key.iPlaceofSupply == iPrefPlaceofSupply ? "INTRA" : "INTER", typ = y.Key.EcomTIN == string.Empty ? "OE" : "E", etin = y.Key.EcomTIN == string.Empty ? null : y.Key.EcomTIN, pos = Pos(y.Key.iPlaceofSupply), rt = Dec(y.Key.Rate), txval = Dec(y.Sum(z => z.TaxableValue)), iamt = Dec(y.Sum(z => z.IGSTAmount)), camt = Dec(y.Sum(z => z.CGSTAmount)), samt = Dec(y.Sum(z => z.SGSTAmount)), csamt = Dec(y.Sum(z => z.Cess)) }).ToList();
            }
            #endregion

            #region EXP
            if (lstBySection.ContainsKey("EXP"))
            {
                // With payment of tax when the line carries a rate, as the notes' export types.
                objSec.EXP = lstBySection["EXP"].GroupBy(x => new { x.InvNo, x.VType, x.InvDate, x.PortCode, x.ShippingBillNo, x.ShippingBillDate, x.Rate })
                    .Select(y => new ExcelEXPInvoices() { ExportType = y.Key.Rate > 0 ? "WPAY" : "WOPAY", InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, InvValue = dicTotals[y.Key.VType + "|" + y.Key.InvNo], PortCode = y.Key.PortCode, ShippingBillNo = y.Key.ShippingBillNo, ShippingBillDate = y.Key.ShippingBillDate, Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), Cess = y.Sum(z => z.Cess) }).ToList();
                objSec.EXPJson = lstBySection["EXP"].GroupBy(x => new { x.InvNo, x.VType, x.InvDate, x.PortCode, x.ShippingBillNo, x.ShippingBillDate, x.Rate })
                    .Select(y => new EXPJs() { exp_typ = y.Key.Rate > 0 ? "WPAY" : "WOPAY", VType = y.Key.VType, inum = y.Key.InvNo, idt = y.Key.InvDate, val = Dec(dicTotals[y.Key.VType + "|" + y.Key.InvNo]), sbpcode = y.Key.PortCode, sbnum = y.Key.ShippingBillNo, sbdt = y.Key.ShippingBillDate, rt = Dec(y.Key.Rate), txval = Dec(y.Sum(z => z.TaxableValue)), iamt = Dec(y.Sum(z => z.IGSTAmount)), csamt = Dec(y.Sum(z => z.Cess)) })
                    .OrderBy(x => x.exp_typ).ThenBy(x => x.inum).ToList();
            }
            #endregion

            #region HSN
            // A B2C line's value from its parts (its InvValue is the invoice's), as the GSTR-1
            // screen's B2CS HSN summary takes it.
            objSec.HSN = lstTaxable.Where(x => x.HSN != "Y").GroupBy(x => new { x.HSN, x.Product, x.Units, x.Rate })
                .Select(y => new ExcelHSN() { HSN = y.Key.HSN, Description = y.Key.Product, UQC = y.Key.Units, Rate = y.Key.Rate, TotalQuantity = y.Sum(z => z.Quantity), TotalValue = y.Sum(z => z.Document == "B2C" ? z.TaxableValue + z.IGSTAmount + z.CGSTAmount + z.SGSTAmount + z.Cess : z.InvValue), TaxableValue = y.Sum(z => z.TaxableValue), IGST = y.Sum(z => z.IGSTAmount), CGST = y.Sum(z => z.CGSTAmount), SGST = y.Sum(z => z.SGSTAmount), Cess = y.Sum(z => z.Cess) }).ToList();
            #endregion

            #region EXEMP
            List<B2BB2CEXPInvoices> lstExempt = lstLines.Where(IsExempt).Concat(lstExemptNotes).ToList();
            Func<bool, bool, ExcelEXEMPDetails> exemp = (bInter, bRegistered) =>
            {
                List<B2BB2CEXPInvoices> lst = lstExempt.Where(x => (x.iPlaceofSupply != iPrefPlaceofSupply) == bInter && !string.IsNullOrWhiteSpace(x.GSTIN) == bRegistered).ToList();
                return new ExcelEXEMPDetails() { NilRated = lst.Where(x => x.ProdCategory == "Nil").Sum(SignedValue), Exempted = lst.Where(x => x.ProdCategory == "Exempted").Sum(SignedValue), NonGST = lst.Where(x => x.ProdCategory == "Non-GST").Sum(SignedValue) };
            };
            objSec.EXEMP.InterStateRegisteredExemp = exemp(true, true);
            objSec.EXEMP.IntraStateRegisteredExemp = exemp(false, true);
            objSec.EXEMP.InterStateUnRegisteredExemp = exemp(true, false);
            objSec.EXEMP.IntraStateUnRegisteredExemp = exemp(false, false);
            if (lstExempt.Count > 0)
            {
                objSec.NILJson.Add(NilRow("INTRB2B", objSec.EXEMP.InterStateRegisteredExemp));
                objSec.NILJson.Add(NilRow("INTRAB2B", objSec.EXEMP.IntraStateRegisteredExemp));
                objSec.NILJson.Add(NilRow("INTRB2C", objSec.EXEMP.InterStateUnRegisteredExemp));
                objSec.NILJson.Add(NilRow("INTRAB2C", objSec.EXEMP.IntraStateUnRegisteredExemp));
            }
            #endregion

            return objSec;
        }

        /// <summary>
        /// A credit note lowers the supplies: its value counts negative.
        /// </summary>
        static double SignedValue(B2BB2CEXPInvoices x)
        {
            return x.Document == "CN-Sales" ? -x.TaxableValue : x.TaxableValue;
        }

        static NILJs NilRow(string sSupplyType, ExcelEXEMPDetails objDetails)
        {
            return new NILJs() { sply_ty = sSupplyType, nil_amt = Dec(objDetails.NilRated), expt_amt = Dec(objDetails.Exempted), ngsup_amt = Dec(objDetails.NonGST) };
        }

        /// <summary>
        /// The advances' table (received or adjusted, BLGSTR1's GetATInvoicesforExcelUpload /
        /// GetATADJInvoicesforExcelUpload rows): one row per place of supply and rate, the
        /// template's with the advance's net amount and cess (as the web part's GetExcelATADJInvoices
        /// takes them), the JSON's with the supply type from the place of supply against the
        /// company's state and the taxes; suspended advances left out.
        /// </summary>
        public static List<ATADJJs> Advances(List<ATInvoices> lstAdvances, int iPrefPlaceofSupply, out List<ExcelATADJInvoices> lstExcel)
        {
            var lst = lstAdvances.Where(x => x.iStatus == 1 && x.SuspendedDoc == 0).GroupBy(x => new { x.PlaceofSupply, x.iPlaceofSupply, x.Rate }).ToList();
            lstExcel = lst.Select(y => new ExcelATADJInvoices() { PlaceofSupply = y.Key.PlaceofSupply, ApplicableTaxRate = string.Empty, Rate = y.Key.Rate, NetAmount = y.Sum(z => z.NetAmount), Cess = y.Sum(z => z.Cess) }).ToList();
            return lst.Select(y => new ATADJJs() { pos = Pos(y.Key.iPlaceofSupply), sply_ty = y.Key.iPlaceofSupply == iPrefPlaceofSupply ? "INTRA" : "INTER", rt = Dec(y.Key.Rate), ad_amt = Dec(y.Sum(z => z.NetAmount)), iamt = Dec(y.Sum(z => z.IGSTAmount)), camt = Dec(y.Sum(z => z.CGSTAmount)), samt = Dec(y.Sum(z => z.SGSTAmount)), csamt = Dec(y.Sum(z => z.Cess)) })
                .OrderBy(x => x.pos).ThenBy(x => x.rt).ToList();
        }

        /// <summary>
        /// The sales' and the notes' HSN rows added together per HSN, description, unit and rate.
        /// </summary>
        public static List<ExcelHSN> MergeHSN(List<ExcelHSN> lstHSN)
        {
            return lstHSN.GroupBy(x => new { x.HSN, x.Description, x.UQC, x.Rate })
                .Select(y => new ExcelHSN() { HSN = y.Key.HSN, Description = y.Key.Description, UQC = y.Key.UQC, Rate = y.Key.Rate, TotalQuantity = y.Sum(z => z.TotalQuantity), TotalValue = y.Sum(z => z.TotalValue), TaxableValue = y.Sum(z => z.TaxableValue), IGST = y.Sum(z => z.IGST), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), Cess = y.Sum(z => z.Cess) }).ToList();
        }

        /// <summary>
        /// The HSN summary's JSON rows, numbered in order.
        /// </summary>
        public static List<HSNsummaryJs> HSNJsonRows(List<ExcelHSN> lstHSN)
        {
            int iNum = 0;
            return lstHSN.Select(y => new HSNsummaryJs() { num = (++iNum).ToString(), hsn_sc = y.HSN, desc = y.Description, uqc = y.UQC, rt = Dec(y.Rate), qty = Dec(y.TotalQuantity), val = Dec(y.TotalValue), txval = Dec(y.TaxableValue), iamt = Dec(y.IGST), camt = Dec(y.CGST), samt = Dec(y.SGST), csamt = Dec(y.Cess) }).ToList();
        }
    }
}
