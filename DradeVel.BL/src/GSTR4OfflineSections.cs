using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR4;
using B2BIMPRCMInvoices = DradeVel.DataStructs.B2BIMPRCMInvoices;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-4 offline tool's inward sections and outward turnover of a quarter, from the
    /// purchase lines (BLGSTR4's GetGSTR4PurchaseInvoicesforInwardSupplies, BusinessType the
    /// section the voucher is mapped under: B2B or IMP) and the sales lines
    /// (GetGSTR4SalesInvoicesforOutwardSupplies): the template's rows (ExcelGSTR4B2BInvoices …)
    /// and the JSON rows UploadGSTR4JsonData reads. wndGSTR4ExcelCSVJSON's
    /// UploadExcelDataToOfflineTool writes them to the template or the JSON.
    /// </summary>
    public class GSTR4OfflineSections
    {
        public List<ExcelGSTR4B2BInvoices> B2B = new List<ExcelGSTR4B2BInvoices>();
        public List<ExcelGSTR4B2BURInvoices> B2BUR = new List<ExcelGSTR4B2BURInvoices>();
        public List<ExcelGSTR4IMPSInvoices> IMPS = new List<ExcelGSTR4IMPSInvoices>();
        public List<B2BG4Js> B2BJson = new List<B2BG4Js>();
        public List<B2BURG4Js> B2BURJson = new List<B2BURG4Js>();
        public List<IMPSG4Js> IMPSJson = new List<IMPSG4Js>();
        public List<ExcelTXOS> TXOS = new List<ExcelTXOS>();

        /// <summary>
        /// A purchase from a registered supplier (the GSTR-4 purchases' B2B check: not non-GST,
        /// some value or gross).
        /// </summary>
        public static bool IsB2B(B2BIMPRCMInvoices x)
        {
            return x.BusinessType == "B2B" && !string.IsNullOrWhiteSpace(x.GSTIN) && x.ProdCategory != "Non-GST" && (x.TaxableValue > 0 || x.IndtaGross > 0);
        }

        /// <summary>
        /// A purchase from a supplier without a GSTIN.
        /// </summary>
        public static bool IsB2BUR(B2BIMPRCMInvoices x)
        {
            return x.BusinessType == "B2B" && string.IsNullOrWhiteSpace(x.GSTIN) && x.ProdCategory != "Non-GST" && (x.TaxableValue > 0 || x.IndtaGross > 0);
        }

        /// <summary>
        /// An import of services (the imports' normal services, as the GSTR-4 purchases' check).
        /// </summary>
        public static bool IsIMPS(B2BIMPRCMInvoices x)
        {
            return x.BusinessType == "IMP" && x.ProdType == "Service" && x.ProdCategory == "Normal";
        }

        /// <summary>
        /// The turnover table's line of a composition taxpayer type: 1 (1%) the first line, 11
        /// (2%) the second, 12 (5%) the third, as the GSTR-9A screen maps the same types to their
        /// rates (1, 2, 5) and UploadGSTR4JsonData reads line 3 as 5%; 0 for any other type.
        /// </summary>
        public static int TurnoverRow(int iCompoundTaxPayerType)
        {
            if (iCompoundTaxPayerType == 1) return 1;
            if (iCompoundTaxPayerType == 11) return 2;
            if (iCompoundTaxPayerType == 12) return 3;
            return 0;
        }

        static string Pos(int iPlaceofSupply)
        {
            return iPlaceofSupply.ToString("00");
        }

        static string SupplyType(int iPlaceofSupply, int iPrefPlaceofSupply)
        {
            return iPlaceofSupply == iPrefPlaceofSupply ? "Intra State" : "Inter State";
        }

        /// <summary>
        /// The invoice's value: its lines' values and its round-off, other charges and discount once.
        /// </summary>
        static Dictionary<string, double> InvoiceTotals(List<B2BIMPRCMInvoices> lstLines)
        {
            return lstLines.GroupBy(y => new { y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount })
                .GroupBy(g => g.Key.VType + "|" + g.Key.InvNo)
                .ToDictionary(g => g.Key, g => g.Sum(y => y.Sum(z => z.InvValue) + y.Key.RoundOff + y.Key.OtherCharges + y.Key.Discount));
        }

        /// <summary>
        /// Builds the inward sections from the quarter's purchase lines and the turnover table
        /// from its sales lines: the first line the rate-free (nil, exempted, non-GST) turnover,
        /// the second the taxable turnover on the taxpayer type's line.
        /// </summary>
        public static GSTR4OfflineSections Build(List<B2BIMPRCMInvoices> lstPurchases, List<B2BB2CEXPInvoices> lstSales, int iPrefPlaceofSupply, int iCompoundTaxPayerType)
        {
            GSTR4OfflineSections objSec = new GSTR4OfflineSections();
            lstPurchases = lstPurchases.Where(x => x.iStatus == 1).ToList();
            Dictionary<string, double> dicTotals = InvoiceTotals(lstPurchases);

            var lstB2B = lstPurchases.Where(IsB2B).GroupBy(x => new { x.GSTIN, x.InvNo, x.VType, x.InvDate, x.PlaceofSupply, x.iPlaceofSupply, x.ReverseCharge, x.InvType, x.Rate }).ToList();
            objSec.B2B = lstB2B.Select(y => new ExcelGSTR4B2BInvoices() { GSTIN = y.Key.GSTIN, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, InvValue = dicTotals[y.Key.VType + "|" + y.Key.InvNo], PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, InvType = y.Key.InvType, Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), Cess = y.Sum(z => z.Cess), Action = "Add" }).ToList();
            objSec.B2BJson = lstB2B.Select(y => new B2BG4Js() { VType = y.Key.VType, flag = "A", ctin = y.Key.GSTIN, inum = y.Key.InvNo, idt = y.Key.InvDate, val = dicTotals[y.Key.VType + "|" + y.Key.InvNo], pos = Pos(y.Key.iPlaceofSupply), sply_ty = y.Key.iPlaceofSupply == iPrefPlaceofSupply ? "INTRA" : "INTER", rchrg = string.IsNullOrEmpty(y.Key.ReverseCharge) ? "N" : y.Key.ReverseCharge.Substring(0, 1), inv_typ = "R", rt = y.Key.Rate, txval = y.Sum(z => z.TaxableValue), iamt = y.Sum(z => z.IGSTAmount), camt = y.Sum(z => z.CGSTAmount), samt = y.Sum(z => z.SGSTAmount), csamt = y.Sum(z => z.Cess) })
                .OrderBy(x => x.ctin).ThenBy(x => x.inum).ToList();

            var lstB2BUR = lstPurchases.Where(IsB2BUR).GroupBy(x => new { x.InvNo, x.VType, x.InvDate, x.PlaceofSupply, x.iPlaceofSupply, x.Rate }).ToList();
            objSec.B2BUR = lstB2BUR.Select(y => new ExcelGSTR4B2BURInvoices() { InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, InvValue = dicTotals[y.Key.VType + "|" + y.Key.InvNo], PlaceofSupply = y.Key.PlaceofSupply, SupplyType = SupplyType(y.Key.iPlaceofSupply, iPrefPlaceofSupply), Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), Cess = y.Sum(z => z.Cess), Action = "Add" }).ToList();
            objSec.B2BURJson = lstB2BUR.Select(y => new B2BURG4Js() { VType = y.Key.VType, flag = "A", inum = y.Key.InvNo, idt = y.Key.InvDate, val = dicTotals[y.Key.VType + "|" + y.Key.InvNo], pos = y.Key.iPlaceofSupply, sply_ty = y.Key.iPlaceofSupply == iPrefPlaceofSupply ? "INTRA" : "INTER", rt = y.Key.Rate, txval = y.Sum(z => z.TaxableValue), iamt = y.Sum(z => z.IGSTAmount), camt = y.Sum(z => z.CGSTAmount), samt = y.Sum(z => z.SGSTAmount), csamt = y.Sum(z => z.Cess) })
                .OrderBy(x => x.inum).ToList();

            var lstIMPS = lstPurchases.Where(IsIMPS).GroupBy(x => new { x.InvNo, x.VType, x.InvDate, x.PlaceofSupply, x.iPlaceofSupply, x.Rate }).ToList();
            objSec.IMPS = lstIMPS.Select(y => new ExcelGSTR4IMPSInvoices() { InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, InvValue = dicTotals[y.Key.VType + "|" + y.Key.InvNo], PlaceofSupply = y.Key.PlaceofSupply, Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), Cess = y.Sum(z => z.Cess), Action = "Add" }).ToList();
            objSec.IMPSJson = lstIMPS.Select(y => new IMPSG4Js() { VType = y.Key.VType, flag = "A", inum = y.Key.InvNo, idt = y.Key.InvDate, val = dicTotals[y.Key.VType + "|" + y.Key.InvNo], pos = Pos(y.Key.iPlaceofSupply), sply_ty = "INTER", rt = y.Key.Rate, txval = y.Sum(z => z.TaxableValue), iamt = y.Sum(z => z.IGSTAmount), csamt = y.Sum(z => z.Cess) })
                .OrderBy(x => x.inum).ToList();

            List<B2BB2CEXPInvoices> lstOutward = lstSales.Where(x => x.iStatus == 1).ToList();
            if (lstOutward.Count > 0)
            {
                Func<B2BB2CEXPInvoices, bool> rateFree = x => x.ProdCategory == "Nil" || x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST";
                objSec.TXOS.Add(new ExcelTXOS() { Row = 0, Turnover = Math.Round(lstOutward.Where(rateFree).Sum(x => x.TaxableValue), 2) });
                objSec.TXOS.Add(new ExcelTXOS() { Row = TurnoverRow(iCompoundTaxPayerType), Turnover = Math.Round(lstOutward.Where(x => !rateFree(x)).Sum(x => x.TaxableValue), 2) });
            }
            return objSec;
        }
    }
}
