/*
 * Holds the stateless filters, grouping keys, group projections and string selectors that LINQ
 * grouping queries use to turn invoice rows into GSTR-4 Excel rows and JSON records. Each pipeline
 * follows the same pattern: a predicate picks rows by business type, category or document nature,
 * and a key builder forms a composite key. A projection then rebuilds one record per group,
 * copying the key fields and summing the tax amounts. Selectors return PadNumbers of a date,
 * number or code, or return a rate. The void methods cut place-of-supply, reverse-charge and
 * supply-type codes to fixed widths on the object passed in.
 */
namespace DradeVel.IXVEBEX
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Security.Cryptography;
    using System.Web;
    using System.Xml.Serialization;
    using ClosedXML.Excel;
    using ClosedXML.Excel.CalcEngine;
    using Focus.Common.DataStructs;
    using DradeVel.BL;
    using DradeVel.DataStructs;
    using TelsaRix.Schema.Models.GSTR4;
    using Focus.Masters.BL;
    using Focus.Masters.DataStructs;
    using Focus.TranSettings.BL;
    using Focus.TranSettings.DataStructs;
    using Focus.Transactions.BL;
    using Focus.Transactions.DataStructs;
    using Newtonsoft.Json;
    using SD = System.Data;

    public partial class GSTR4OfflineW
    {
        private sealed partial class ajn {
	        /// <summary>
	        /// True only when BusinessType is exactly "B2B" and ProdCategory is anything but
	        /// "Non-GST", so a null ProdCategory passes. Comparisons are case-sensitive, so "b2b"
	        /// fails; zdh and zeg repeat this test.
	        /// </summary>
	        internal bool zdd(B2BIMPRCMInvoices x) => x.BusinessType == "B2B" && x.ProdCategory != "Non-GST";
            /// <summary>
            /// Grouping on GSTIN alone lets zdf emit one row per distinct GSTIN with every other
            /// field left at its default.
            /// </summary>
            internal dz<string> zde(B2BIMPRCMInvoices x) => new dz<string>(x.GSTIN);
            internal B2BIMPRCMInvoices zdf(IGrouping<dz<string>, B2BIMPRCMInvoices> y) => new B2BIMPRCMInvoices() { GSTIN = y.Key.GSTIN };
	        /// <summary>
	        /// A row is kept if either TaxableValue or IndtaGross is positive; taxable 0 with
	        /// IndtaGross 50 is kept, while both zero is dropped.
	        /// </summary>
	        internal bool zdg(B2BIMPRCMInvoices x) => x.TaxableValue > 0 || x.IndtaGross > 0;
	        internal bool zdh(B2BIMPRCMInvoices x) => x.BusinessType == "B2B" && x.ProdCategory != "Non-GST";
	        /// <summary>
	        /// Rows that match on all eight parts, from GSTIN to Rate, fall into one group, so an
	        /// invoice with lines at 5 and 12 percent yields two groups.
	        /// </summary>
	        internal es<string, string, string, double, string, string, string, double> zdi(B2BIMPRCMInvoices x) => new es<string, string, string, double, string, string, string, double>(x.GSTIN, x.InvNo, x.InvDate, x.InvValue, x.PlaceofSupply, x.ReverseCharge, x.InvType, x.Rate);
	        internal string zdo(ExcelGSTR4B2BInvoicesLyte x) => PadNumbers(x.InvDate);
	        internal string zdp(ExcelGSTR4B2BInvoicesLyte x) => PadNumbers(x.InvNo);
	        /// <summary>
	        /// All three equalities must hold exactly, so only import rows with ProdType "Service"
	        /// and ProdCategory "Normal" pass; zdu, zdx and zer use the same test.
	        /// </summary>
	        internal bool zdq(B2BIMPRCMInvoices x) => x.BusinessType == "IMP" && x.ProdType == "Service" && x.ProdCategory == "Normal";
	        /// <summary>
	        /// InvValue is part of the key, so if one InvNo and VType carry two different InvValue
	        /// figures, zds returns two rows for that voucher.
	        /// </summary>
	        internal fe<string, int, double> zdr(B2BIMPRCMInvoices x) => new fe<string, int, double>(x.InvNo, x.VType, x.InvValue);
	        internal B2BIMPRCMInvoices zds(IGrouping<fe<string, int, double>, B2BIMPRCMInvoices> y) => new B2BIMPRCMInvoices() { InvNo = y.Key.InvNo, VType = y.Key.VType, InvValue = y.Key.InvValue };
	        internal double zdt(B2BIMPRCMInvoices x) => x.InvValue;
	        internal bool zdu(B2BIMPRCMInvoices x) => x.BusinessType == "IMP" && x.ProdType == "Service" && x.ProdCategory == "Normal";
	        /// <summary>
	        /// Unlike zdr, this key leaves out InvValue, so zdw returns exactly one row per invoice
	        /// number and voucher type.
	        /// </summary>
	        internal b<string, int> zdv(B2BIMPRCMInvoices x) => new b<string, int>(x.InvNo, x.VType);
	        internal B2BIMPRCMInvoices zdw(IGrouping<b<string, int>, B2BIMPRCMInvoices> y) => new B2BIMPRCMInvoices() { InvNo = y.Key.InvNo, VType = y.Key.VType };
	        internal bool zdx(B2BIMPRCMInvoices x) => x.BusinessType == "IMP" && x.ProdType == "Service" && x.ProdCategory == "Normal";
	        /// <summary>
	        /// The import-of-services key has no GSTIN or reverse-charge part; lines sharing
	        /// number, date, value, place and rate merge.
	        /// </summary>
	        internal et<string, string, double, string, double> zdy(B2BIMPRCMInvoices x) => new et<string, string, double, string, double>(x.InvNo, x.InvDate, x.InvValue, x.PlaceofSupply, x.Rate);
	        internal string zee(ExcelGSTR4IMPSInvoicesLyte x) => PadNumbers(x.InvDate);
	        internal string zef(ExcelGSTR4IMPSInvoicesLyte x) => PadNumbers(x.InvNo);
	        internal bool zeg(B2BIMPRCMInvoices x) => x.BusinessType == "B2B" && x.ProdCategory != "Non-GST";
	        internal es<string, string, string, double, string, string, string, double> zeh(B2BIMPRCMInvoices x) => new es<string, string, string, double, string, string, string, double>(x.GSTIN, x.InvNo, x.InvDate, x.InvValue, x.PlaceofSupply, x.ReverseCharge, x.InvType, x.Rate);
	        /// <summary>
	        /// Header fields come from the key, inv_typ is always "R" whatever the key's InvType
	        /// holds, and the five amounts are summed over the group. For example, taxable lines of
	        /// 600 and 400 give txval 1000.
	        /// </summary>
	        internal B2BG4Js zei(IGrouping<es<string, string, string, double, string, string, string, double>, B2BIMPRCMInvoices> y) => new B2BG4Js() { ctin = y.Key.GSTIN, inum = y.Key.InvNo, idt = y.Key.InvDate, val = y.Key.InvValue, pos = y.Key.PlaceofSupply, rchrg = y.Key.ReverseCharge, inv_typ = "R", rt = y.Key.Rate, txval = y.Sum(z => z.TaxableValue), camt = y.Sum(z => z.CGSTAmount), samt = y.Sum(z => z.SGSTAmount), iamt = y.Sum(z => z.IGSTAmount), csamt = y.Sum(z => z.Cess) };
	        internal string zeo(B2BG4Js x) => PadNumbers(x.idt);
	        internal string zep(B2BG4Js x) => PadNumbers(x.inum);
	        /// <summary>
	        /// Non-blank values are trimmed and cut: " Yes " becomes "Y" and "27-X" becomes "27". A
	        /// value already short enough, such as "Y ", is left untouched, keeping its space.
	        /// </summary>
	        internal void zeq(B2BG4Js x) {
		        if (string.IsNullOrWhiteSpace(x.rchrg) == false && x.rchrg.Trim().Length > 1)
			        x.rchrg = x.rchrg.Trim().Remove(1);
		        if (string.IsNullOrWhiteSpace(x.pos) == false && x.pos.Trim().Length > 2)
			        x.pos = x.pos.Trim().Remove(2);
	        }
	        internal bool zer(B2BIMPRCMInvoices x) => x.BusinessType == "IMP" && x.ProdType == "Service" && x.ProdCategory == "Normal";
	        internal et<string, string, double, string, double> zes(B2BIMPRCMInvoices x) => new et<string, string, double, string, double>(x.InvNo, x.InvDate, x.InvValue, x.PlaceofSupply, x.Rate);
	        /// <summary>
	        /// The import record sums only taxable value, IGST and cess; CGST and SGST amounts on
	        /// the lines are not carried over.
	        /// </summary>
	        internal IMPSG4Js zet(IGrouping<et<string, string, double, string, double>, B2BIMPRCMInvoices> y) => new IMPSG4Js() { inum = y.Key.InvNo, idt = y.Key.InvDate, val = y.Key.InvValue, pos = y.Key.PlaceofSupply, rt = y.Key.Rate, txval = y.Sum(z => z.TaxableValue), iamt = y.Sum(z => z.IGSTAmount), csamt = y.Sum(z => z.Cess) };
	        internal string zex(IMPSG4Js x) => PadNumbers(x.idt);
	        internal string zey(IMPSG4Js x) => PadNumbers(x.inum);
	        /// <summary>
	        /// Only pos is cut, to its first two characters after trimming; blank or null values
	        /// are left as they are.
	        /// </summary>
	        internal void zez(IMPSG4Js x) {
		        if (string.IsNullOrWhiteSpace(x.pos) == false && x.pos.Trim().Length > 2)
			        x.pos = x.pos.Trim().Remove(2);
	        }
	        internal b<string, int> zfa(SelfInvoices y) => new b<string, int>(y.InvNo, y.VType);
	        /// <summary>
	        /// This takes InvValue from the first line of a voucher. Because each line repeats the
	        /// invoice value, a two-line invoice of 1000 gives 1000 here.
	        /// </summary>
	        internal SelfInvoices zfb(IGrouping<b<string, int>, SelfInvoices> y) => new SelfInvoices() { InvNo = y.Key.InvNo, VType = y.Key.VType, InvValue = y.First().InvValue };
	        /// <summary>
	        /// Lines that share all six key parts merge. zfe sums taxable value, CGST and SGST,
	        /// sets Cess to 0 and does not set IGST.
	        /// </summary>
	        internal ew<string, string, string, string, double, double> zfd(SelfInvoices x) => new ew<string, string, string, string, double, double>(x.InvNo, x.InvDate, x.PlaceofSupply, x.SupplyType, x.Rate, x.InvValue);
	        internal ExcelGSTR4B2BURInvoicesLyte zfe(IGrouping<ew<string, string, string, string, double, double>, SelfInvoices> y) => new ExcelGSTR4B2BURInvoicesLyte() { InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, InvValue = y.Key.InvValue, PlaceofSupply = y.Key.PlaceofSupply, SupplyType = y.Key.SupplyType, Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGSTAmount), SGST = y.Sum(z => z.SGSTAmount), Cess = 0 };
	        internal string zfi(ExcelGSTR4B2BURInvoicesLyte x) => PadNumbers(x.InvDate);
	        internal string zfj(ExcelGSTR4B2BURInvoicesLyte x) => PadNumbers(x.InvNo);
	        /// <summary>
	        /// This key uses the integer iPlaceofSupply and sply_ty in place of the string fields
	        /// used by zfd. zfl sets iamt and csamt to 0 regardless of the lines.
	        /// </summary>
	        internal ex<string, string, int, string, double, double> zfk(SelfInvoices x) => new ex<string, string, int, string, double, double>(x.InvNo, x.InvDate, x.iPlaceofSupply, x.sply_ty, x.InvValue, x.Rate);
	        internal B2BURG4Js zfl(IGrouping<ex<string, string, int, string, double, double>, SelfInvoices> y) => new B2BURG4Js() { inum = y.Key.InvNo, idt = y.Key.InvDate, val = y.Key.InvValue, pos = y.Key.iPlaceofSupply, sply_ty = y.Key.sply_ty, rt = y.Key.Rate, txval = y.Sum(z => z.TaxableValue), camt = y.Sum(z => z.CGSTAmount), samt = y.Sum(z => z.SGSTAmount), iamt = 0, csamt = 0 };
	        internal string zfp(B2BURG4Js x) => PadNumbers(x.idt);
	        internal string zfq(B2BURG4Js x) => PadNumbers(x.inum);
	        /// <summary>
	        /// True for every NatureofDocument other than exactly "Advance Tax", null included.
	        /// </summary>
	        internal bool zfr(ATInvoices x) => x.NatureofDocument != "Advance Tax";
	        /// <summary>
	        /// Copies only voucher identity, rate and amounts; PlaceofSupply, SupplyType and
	        /// NatureofDocument stay at their defaults on the copy.
	        /// </summary>
	        internal ATInvoices zfs(ATInvoices x) => new ATInvoices() { VType = x.VType, VoucherNo = x.VoucherNo, Rate = x.Rate, TaxableValue = x.TaxableValue, CGSTAmount = x.CGSTAmount, SGSTAmount = x.SGSTAmount, IGSTAmount = x.IGSTAmount, Cess = x.Cess };
	        internal bool zft(ATInvoices x) => x.NetAmount > 0;
	        /// <summary>
	        /// Combined intra-state rate, for example 9 plus 9 gives 18; zfv returns the IGST rate
	        /// on its own.
	        /// </summary>
	        internal double zfu(ATInvoices x) => x.CGSTRate + x.SGSTRate;
	        internal double zfv(ATInvoices x) => x.IGSTRate;
	        internal bool zfw(ATInvoices x) => x.iStatus == 1;
	        /// <summary>
	        /// Projects the document-tracking fields only, with VType renamed to VoucherType; no
	        /// amounts are carried.
	        /// </summary>
	        internal VoucherDocs zfx(ATInvoices x) => new VoucherDocs() { VoucherType = x.VType, VoucherNo = x.VoucherNo, NatureofDocument = x.NatureofDocument, NumericPrefix = x.NumericPrefix, iStatus = x.iStatus };
	        internal bool zfy(ATInvoices x) => x.NatureofDocument == "Advance Tax";
	        /// <summary>
	        /// Lines that share place, rate and supply type merge. zga calls ToString on the key's
	        /// PlaceofSupply and SupplyType, so both must be non-null there.
	        /// </summary>
	        internal ey<string, double, string> zfz(ATInvoices x) => new ey<string, double, string>(x.PlaceofSupply, x.Rate, x.SupplyType);
	        internal ATInvoices zga(IGrouping<ey<string, double, string>, ATInvoices> y) => new ATInvoices() { PlaceofSupply = y.Key.PlaceofSupply.ToString(), SupplyType = y.Key.SupplyType.ToString(), Rate = Convert.ToDouble(y.Key.Rate), TaxableValue = y.Sum(z => z.TaxableValue), CGSTAmount = y.Sum(z => z.CGSTAmount), SGSTAmount = y.Sum(z => z.SGSTAmount), IGSTAmount = y.Sum(z => z.IGSTAmount), Cess = y.Sum(z => z.Cess) };
	        /// <summary>
	        /// Maps the Amount-suffixed tax fields to the shorter CGST, SGST and IGST names of the
	        /// Excel row.
	        /// </summary>
	        internal ExcelGSTR4ATADJInvoicesLyte zgg(ATInvoices x) => new ExcelGSTR4ATADJInvoicesLyte() { PlaceofSupply = x.PlaceofSupply, SupplyType = x.SupplyType, Rate = x.Rate, TaxableValue = x.TaxableValue, CGST = x.CGSTAmount, SGST = x.SGSTAmount, IGST = x.IGSTAmount, Cess = x.Cess };
	        internal string zgh(ExcelGSTR4ATADJInvoicesLyte x) => PadNumbers(x.PlaceofSupply);
	        internal string zgi(ExcelGSTR4ATADJInvoicesLyte x) => PadNumbers(x.SupplyType);
	        internal double zgj(ExcelGSTR4ATADJInvoicesLyte x) => x.Rate;
	        internal ey<string, double, string> zgk(ATInvoices x) => new ey<string, double, string>(x.PlaceofSupply, x.Rate, x.SupplyType);
	        /// <summary>
	        /// The summed TaxableValue goes into ad_amt; the tax and cess fields are summed as they
	        /// are.
	        /// </summary>
	        internal ATG4Js zgl(IGrouping<ey<string, double, string>, ATInvoices> y) => new ATG4Js() { pos = y.Key.PlaceofSupply, sply_ty = y.Key.SupplyType, rt = y.Key.Rate, ad_amt = y.Sum(z => z.TaxableValue), camt = y.Sum(z => z.CGSTAmount), samt = y.Sum(z => z.SGSTAmount), iamt = y.Sum(z => z.IGSTAmount), csamt = y.Sum(z => z.Cess) };
	        internal string zgr(ATG4Js x) => PadNumbers(x.pos);
	        internal string zgs(ATG4Js x) => PadNumbers(x.sply_ty);
	        internal double zgt(ATG4Js x) => x.rt;
	        /// <summary>
	        /// pos is cut to two characters. sply_ty is cut to five characters and upper-cased only
	        /// when its trimmed length exceeds five, so "Inter-State" becomes "INTER" but "intra"
	        /// stays lower case.
	        /// </summary>
	        internal void zgu(ATG4Js x) {
		        if (string.IsNullOrWhiteSpace(x.pos) == false && x.pos.Trim().Length > 2)
			        x.pos = x.pos.Trim().Remove(2);
		        if (string.IsNullOrWhiteSpace(x.sply_ty) == false && x.sply_ty.Trim().Length > 5)
			        x.sply_ty = x.sply_ty.Trim().Remove(5).ToUpper();
	        }
	        /// <summary>
	        /// Mirrors zfs for adjustment rows, taking the voucher number from InvNo.
	        /// </summary>
	        internal ATInvoices zgv(ATADJInvoices x) => new ATInvoices() { VType = x.VType, VoucherNo = x.InvNo, Rate = x.Rate, TaxableValue = x.TaxableValue, CGSTAmount = x.CGSTAmount, SGSTAmount = x.SGSTAmount, IGSTAmount = x.IGSTAmount, Cess = x.Cess };
	        /// <summary>
	        /// Same rate split as zfu and zfv, applied to adjustment rows.
	        /// </summary>
	        internal double zgw(ATADJInvoices x) => x.CGSTRate + x.SGSTRate;
	        internal double zgx(ATADJInvoices x) => x.IGSTRate;
	        internal bool zgy(ATADJInvoices x) => x.iStatus == 1;
	        /// <summary>
	        /// Unlike zfr, this keeps only rows whose NatureofDocument is exactly "Advance Tax".
	        /// </summary>
	        internal bool zgz(ATADJInvoices x) => x.NatureofDocument == "Advance Tax";
	        internal ey<string, double, string> zha(ATADJInvoices x) => new ey<string, double, string>(x.PlaceofSupply, x.Rate, x.SupplyType);
	        /// <summary>
	        /// As in zga, the key's PlaceofSupply and SupplyType must be non-null because ToString
	        /// is called on them.
	        /// </summary>
	        internal ATADJInvoices zhb(IGrouping<ey<string, double, string>, ATADJInvoices> y) => new ATADJInvoices() { PlaceofSupply = y.Key.PlaceofSupply.ToString(), SupplyType = y.Key.SupplyType.ToString(), Rate = Convert.ToDouble(y.Key.Rate), TaxableValue = y.Sum(z => z.TaxableValue), CGSTAmount = y.Sum(z => z.CGSTAmount), SGSTAmount = y.Sum(z => z.SGSTAmount), IGSTAmount = y.Sum(z => z.IGSTAmount), Cess = y.Sum(z => z.Cess) };
	        internal ExcelGSTR4ATADJInvoicesLyte zhh(ATADJInvoices x) => new ExcelGSTR4ATADJInvoicesLyte() { PlaceofSupply = x.PlaceofSupply, SupplyType = x.SupplyType, Rate = x.Rate, TaxableValue = x.TaxableValue, CGST = x.CGSTAmount, SGST = x.SGSTAmount, IGST = x.IGSTAmount, Cess = x.Cess };
	        internal string zhi(ExcelGSTR4ATADJInvoicesLyte x) => PadNumbers(x.PlaceofSupply);
	        internal string zhj(ExcelGSTR4ATADJInvoicesLyte x) => PadNumbers(x.SupplyType);
	        internal double zhk(ExcelGSTR4ATADJInvoicesLyte x) => x.Rate;
	        internal ey<string, double, string> zhl(ATADJInvoices x) => new ey<string, double, string>(x.PlaceofSupply, x.Rate, x.SupplyType);
	        /// <summary>
	        /// Builds the adjustment record the same way as zgl, with summed TaxableValue placed in
	        /// ad_amt.
	        /// </summary>
	        internal ATADJG4Js zhm(IGrouping<ey<string, double, string>, ATADJInvoices> y) => new ATADJG4Js() { pos = y.Key.PlaceofSupply, sply_ty = y.Key.SupplyType, rt = y.Key.Rate, ad_amt = y.Sum(z => z.TaxableValue), camt = y.Sum(z => z.CGSTAmount), samt = y.Sum(z => z.SGSTAmount), iamt = y.Sum(z => z.IGSTAmount), csamt = y.Sum(z => z.Cess) };
	        internal string zhs(ATADJG4Js x) => PadNumbers(x.pos);
	        internal string zht(ATADJG4Js x) => PadNumbers(x.sply_ty);
	        internal double zhu(ATADJG4Js x) => x.rt;
	        /// <summary>
	        /// Same cutting rules as zgu: pos to two characters, and sply_ty to five upper-cased
	        /// characters only when longer than five.
	        /// </summary>
	        internal void zhv(ATADJG4Js x) {
		        if (string.IsNullOrWhiteSpace(x.pos) == false && x.pos.Trim().Length > 2)
			        x.pos = x.pos.Trim().Remove(2);
		        if (string.IsNullOrWhiteSpace(x.sply_ty) == false && x.sply_ty.Trim().Length > 5)
			        x.sply_ty = x.sply_ty.Trim().Remove(5).ToUpper();
	        }
	        /// <summary>
	        /// Drops only the exact documents "CN-Sales" and "DN-Sales"; a null Document passes.
	        /// </summary>
	        internal bool zhw(CDNRCDNURInvoices x) => x.Document != "CN-Sales" && x.Document != "DN-Sales";
	        internal int zhx(CDNRCDNURInvoices x) => x.RefAdjVType;
	        /// <summary>
	        /// True when Product is non-null and non-empty; a whitespace-only Product still passes.
	        /// </summary>
	        internal bool zhy(CDNRCDNURInvoices x) => string.IsNullOrEmpty(x.Product) == false;
        }
    }
}
