/*
 * Reads the stored GSTR-2A B2B invoices and the CDNR/CDNUR credit and debit notes for one company,
 * channel and division, and reshapes them into one list of GSTR2Report rows. B2B invoices are
 * copied across field by field. Notes are split by Document into credit and debit lists,
 * relabelled, filtered, grouped per note and appended. The combined list is then walked row by
 * row: the GSTIN's two-character prefix is compared with the company state code, the company info
 * and party master are looked up, and GSTR2AB2B is called. Any exception stops the walk and is
 * handed, with its message, to ExportGSTR2AExcel instead of being rethrown.
 */
#region "Imports"

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ClosedXML.Excel;
using System.Web.Configuration;

using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Transactions.Web;
using Focus.TranSettings.BL;

using Focus.Common.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FControls;
using Focus.Masters.DataStructs;

#endregion

namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {
        /// <summary>
        /// chancode, DBCompGSTNo and DivNo are the keys for every fetch and call below. StateCode
        /// is the company's state code and is compared as a plain string with the first two
        /// characters of each GSTIN. bImport is used only on the error path. The method returns
        /// nothing, so a caller learns of a failure only through ExportGSTR2AExcel.
        /// </summary>
        public void ImportGSTR2AExcelTransFromYear(bool bImport, int DBCompGSTNo, int chancode, string StateCode, int DivNo, string sRetType, bool IronmanBL)
        {
            bool bcigt = IronmanBL;
            string ConnStatus = "True";
            Godown godownDetail = new Godown();
            string TCS;
            int iGodown;
            Deductee deducteeObj = new Deductee();
            GSTCompInfo gCompInfo = new GSTCompInfo();
            List<B2BIMPRCMInvoices> b2lst = new List<B2BIMPRCMInvoices>();
            List<CDNRCDNURInvoices> cdllst = new List<CDNRCDNURInvoices>();
            DataSet StateSetCash;
            List<GSTR2Report> g2rptlist = new List<GSTR2Report>();
            InvDoc docObj;

            // One try covers the whole job. A failure in any fetch, conversion or per-row call
            // ends everything after it. Rows already handled by GSTR2AB2B before the failure stay
            // handled.
            try
            {

                // The B2B invoice rows come back already typed. Only their amounts are converted
                // to decimal for GSTR2Report; the text and date fields are copied as they are.
                b2lst = VGst.GetGstr2AB2BInvListDB<B2BIMPRCMInvoices>(chancode, DBCompGSTNo, DivNo, FromRetType.GSTR2AB2B);
                // B2BList1 is the list the final loop walks. Every note row built later is
                // appended to it, so invoices and notes end up in the same per-row processing.
                List<GSTR2Report> B2BList1 = b2lst.Select(x => new GSTR2Report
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
                    CGST = Convert.ToDecimal(x.CGSTAmount),
                    SGST = Convert.ToDecimal(x.SGSTAmount),
                    IGST = Convert.ToDecimal(x.IGSTAmount),
                    Cess = Convert.ToDecimal(x.Cess),
                    BusinessType = x.BusinessType,
                    TypeofPurchase = x.TypeofPurchase,
                    Action=x.Action,
                    Filing=x.Filing
                }).ToList();

                List<VoucherDocs> VDocsList1 = b2lst.Select(x => new VoucherDocs
                {
                    VoucherType = x.VType,
                    VoucherNo = x.InvNo,
                    NatureofDocument = x.NatureofDocument,
                    iStatus = x.iStatus
                }).ToList();

                // A single fetch returns both credit and debit notes. They are told apart only by
                // their Document text.
                cdllst = VGst.GetGSTR2A_CDNRCDNUR<CDNRCDNURInvoices>(chancode, DBCompGSTNo, DivNo, FromRetType.GSTR2ACDNR);

                // These are exact, case-sensitive string matches. A row whose Document is anything
                // else, including a different casing or trailing space, falls into neither list
                // and is dropped.
                List<CDNRCDNURInvoices> cdnrcnlst = cdllst.Where(x => x.Document == "CN-Purchase").ToList();
                List<CDNRCDNURInvoices> cdnrdnlst = cdllst.Where(x => x.Document == "DN-Purchase").ToList();
                // BusinessType is stamped "B2B" first so that the swap below moves "B2B" into
                // Document. The filters further down test Document == "B2B", so reordering these
                // steps would leave them with nothing to match.
                cdnrcnlst.ForEach(z => z.BusinessType = "B2B");
                cdnrdnlst.ForEach(z => z.BusinessType = "B2B");
                // After the swap, Document holds "B2B" and BusinessType holds the note kind,
                // "CN-Purchase" or "DN-Purchase". These are the values the report rows carry.
                cdnrcnlst.ForEach(x => { x.Document = x.BusinessType; x.BusinessType = "CN-Purchase"; });
                cdnrdnlst.ForEach(x => { x.Document = x.BusinessType; x.BusinessType = "DN-Purchase"; });

                var cdnrcnlst2 = cdnrcnlst.GroupBy(y => new { y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount }).Select(y => new CDNRCDNURInvoices
                {
                    InvNo = y.Key.InvNo,
                    VType = y.Key.VType,
                    InvValue = y.Sum(z => z.TaxableValue + z.IGST + z.CGST + z.SGST + z.Cess) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)

                }).ToList();

                // && binds tighter than ||, so this keeps a B2B row when either of two cases
                // holds. In the first, TypeofTaxpayers is 1 and ProdCategory is none of Exempted,
                // Nil or Non-GST. In the second, TypeofTaxpayers is not 1 and ProdCategory is one
                // of the three. For example, type 1 with "Nil" is dropped, type 2 with "Nil" is
                // kept, and type 1 with a null ProdCategory is kept because every != test passes.
                var cdnrlst = cdnrcnlst.Where(x => x.Document == "B2B" && (x.TypeofTaxpayers == 1 && x.ProdCategory != "Exempted" && x.ProdCategory != "Nil" && x.ProdCategory != "Non-GST" ||
                 (x.TypeofTaxpayers != 1 && (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")))).ToList();

                // The matched credit-note rows lose their tax amounts but keep TaxableValue. The
                // grouped rows below therefore report the taxable value with zero IGST, CGST, SGST
                // and cess.
                cdnrlst.ForEach(item =>
                {
                    item.IGST = 0.00;
                    item.CGST = 0.00;
                    item.SGST = 0.00;
                    item.Cess = 0.00;
                });

                // Lines are merged only when all nine key fields agree, including InvValue and
                // TypeofTaxpayers. Two lines of one note, with taxable 600 and 400, become one row
                // with taxable 1000 and zero tax. Fields outside the key come from the group's
                // first line, which always exists. Rate is not copied, so crdbiclst1 reads the
                // value a new CDNRCDNURInvoices starts with.
                var cdnrclst2 = cdnrlst.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.TypeofTaxpayers }).
                    Select(y => new CDNRCDNURInvoices
                    {
                        VType = y.Key.VType,
                        VName = y.Key.VName,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        GSTIN = y.Key.GSTIN,
                        CustomerVendor = y.Key.CustomerVendor,
                        InvValue = y.Key.InvValue,
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        IGST = y.Sum(z => z.IGST),
                        Cess = y.Sum(z => z.Cess),
                        BusinessType = y.Key.BusinessType,
                        TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                        ProdCategory = y.FirstOrDefault().ProdCategory,
                        Action = y.FirstOrDefault().Action,
                        Filing = y.FirstOrDefault().Filing

                    }).ToList();

                // The double amounts become decimal here. Convert.ToDecimal of a double throws
                // OverflowException for NaN, infinity or values beyond decimal range, and that
                // exception ends the run through the catch.
                List<GSTR2Report> crdbiclst1 = cdnrclst2.Select(x => new GSTR2Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = Convert.ToDecimal(x.InvValue),
                    TaxableValue = Convert.ToDecimal(x.TaxableValue),
                    CGST = Convert.ToDecimal(x.CGST),
                    SGST = Convert.ToDecimal(x.SGST),
                    IGST = Convert.ToDecimal(x.IGST),
                    Cess = Convert.ToDecimal(x.Cess),
                    Rate = Convert.ToDecimal(x.Rate),
                    BusinessType = x.BusinessType,
                    TypeofTaxpayers = x.TypeofTaxpayers,
                    ProdCategory = x.ProdCategory,
                    TypeofPurchase = x.TypeofPurchase,
                    Action = x.Action,
                    Filing = x.Filing
                }).ToList();

                // The same grouped credit-note rows are put in invoice shape: the tax totals move
                // to the CGSTAmount, SGSTAmount and IGSTAmount properties. The result is appended
                // to b2lst next to the fetched invoices.
                List<B2BIMPRCMInvoices> cbdiclst1 = cdnrclst2.Select(y => new B2BIMPRCMInvoices
                {
                    VType = y.VType,
                    VName = y.VName,
                    InvNo = y.InvNo,
                    InvDate = y.InvDate,
                    GSTIN = y.GSTIN,
                    CustomerVendor = y.CustomerVendor,
                    InvValue = y.InvValue,
                    TaxableValue = y.TaxableValue,
                    CGSTAmount = y.CGST,
                    SGSTAmount = y.SGST,
                    IGSTAmount = y.IGST,
                    Cess = y.Cess,
                    BusinessType = y.BusinessType,
                    TypeofTaxpayers = y.TypeofTaxpayers,
                    ProdCategory = y.ProdCategory,
                    TypeofPurchase = y.TypeofPurchase,
                    Action = y.Action,
                    Filing = y.Filing
                }).ToList();

                var cdnrclst3 = cdnrcnlst.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.Document, x.Rate }).
                    Select(y => new CDNRCDNURInvoices
                    {
                        VType = y.Key.VType,
                        VName = y.Key.VName,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        GSTIN = y.Key.GSTIN,
                        CustomerVendor = y.Key.CustomerVendor,
                        InvValue = y.Key.InvValue,
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        IGST = y.Sum(z => z.IGST),
                        Cess = y.Sum(z => z.Cess),
                        BusinessType = y.Key.BusinessType,
                        Document = y.Key.Document,
                        Rate = y.Key.Rate,
                        TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                        Action = y.FirstOrDefault().Action,
                        Filing = y.FirstOrDefault().Filing
                    }).ToList();

                List<GSTR2Report> crdbiclst2 = cdnrclst3.Select(x => new GSTR2Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
                    TaxableValue = Convert.ToDecimal(x.TaxableValue),
                    CGST = Convert.ToDecimal(x.CGST),
                    SGST = Convert.ToDecimal(x.SGST),
                    IGST = Convert.ToDecimal(x.IGST),
                    Cess = Convert.ToDecimal(x.Cess),
                    Rate = Convert.ToDecimal(x.Rate),
                    BusinessType = x.BusinessType,
                    Document = x.Document,
                    TypeofPurchase = x.TypeofPurchase,
                    Action = x.Action,
                    Filing = x.Filing
                }).ToList();

                // The registered credit-note rows are appended after all B2B invoices. The loop
                // therefore meets invoices first, then these rows, then debit notes.
                B2BList1.AddRange(crdbiclst1);
                b2lst.AddRange(cbdiclst1);

                var cdnrdnlst2 = cdnrdnlst.GroupBy(y => new { y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount }).Select(y => new CDNRCDNURInvoices
                {
                    InvNo = y.Key.InvNo,
                    VType = y.Key.VType,
                    InvValue = y.Sum(z => z.TaxableValue + z.IGST + z.CGST + z.SGST + z.Cess) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)

                }).ToList();

                // This applies the same taxpayer-type and product-category rule as the credit-note
                // filter, over the debit notes whose Document was swapped to "B2B".
                var cdnrdlst = cdnrdnlst.Where(x => x.Document == "B2B" && (x.TypeofTaxpayers == 1 && x.ProdCategory != "Exempted" && x.ProdCategory != "Nil" && x.ProdCategory != "Non-GST" ||
                 (x.TypeofTaxpayers != 1 && (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")))).ToList();

                // As with credit notes, the matched debit-note rows keep TaxableValue and lose all
                // four tax amounts before grouping.
                cdnrdlst.ForEach(item =>
                {
                    item.IGST = 0.00;
                    item.CGST = 0.00;
                    item.SGST = 0.00;
                    item.Cess = 0.00;
                });

                // The grouping key is identical to the credit-note one. Debit-note lines merge
                // only when VType, VName, InvNo, InvDate, InvValue, party, GSTIN, BusinessType and
                // TypeofTaxpayers all match.
                var cdnrdlst2 = cdnrdlst.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.TypeofTaxpayers }).
                    Select(y => new CDNRCDNURInvoices
                    {
                        VType = y.Key.VType,
                        VName = y.Key.VName,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        GSTIN = y.Key.GSTIN,
                        CustomerVendor = y.Key.CustomerVendor,
                        InvValue = y.Key.InvValue,
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        IGST = y.Sum(z => z.IGST),
                        Cess = y.Sum(z => z.Cess),
                        BusinessType = y.Key.BusinessType,
                        TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                        ProdCategory = y.FirstOrDefault().ProdCategory,
                        Action = y.FirstOrDefault().Action,
                        Filing = y.FirstOrDefault().Filing
                    }).ToList();

                // The merged debit-note rows are converted to report rows, with the same
                // double-to-decimal conversion and overflow behaviour as the credit-note rows.
                List<GSTR2Report> drdbiclst1 = cdnrdlst2.Select(x => new GSTR2Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = Convert.ToDecimal(x.InvValue),
                    TaxableValue = Convert.ToDecimal(x.TaxableValue),
                    CGST = Convert.ToDecimal(x.CGST),
                    SGST = Convert.ToDecimal(x.SGST),
                    IGST = Convert.ToDecimal(x.IGST),
                    Cess = Convert.ToDecimal(x.Cess),
                    Rate = Convert.ToDecimal(x.Rate),
                    BusinessType = x.BusinessType,
                    TypeofTaxpayers = x.TypeofTaxpayers,
                    ProdCategory = x.ProdCategory,
                    TypeofPurchase = x.TypeofPurchase,
                    Action = x.Action,
                    Filing = x.Filing
                }).ToList();

                // This is the invoice-shaped copy of the merged debit-note rows, with the tax
                // totals renamed to the *Amount properties.
                List<B2BIMPRCMInvoices> dbdiclst1 = cdnrdlst2.Select(y => new B2BIMPRCMInvoices
                {
                    VType = y.VType,
                    VName = y.VName,
                    InvNo = y.InvNo,
                    InvDate = y.InvDate,
                    GSTIN = y.GSTIN,
                    CustomerVendor = y.CustomerVendor,
                    InvValue = y.InvValue,
                    TaxableValue = y.TaxableValue,
                    CGSTAmount = y.CGST,
                    SGSTAmount = y.SGST,
                    IGSTAmount = y.IGST,
                    Cess = y.Cess,
                    BusinessType = y.BusinessType,
                    TypeofTaxpayers = y.TypeofTaxpayers,
                    ProdCategory = y.ProdCategory,
                    TypeofPurchase = y.TypeofPurchase,
                    Action = y.Action,
                    Filing = y.Filing
                }).ToList();

                var cdnrdlst3 = cdnrdnlst.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.Document, x.Rate }).
                    Select(y => new CDNRCDNURInvoices
                    {
                        VType = y.Key.VType,
                        VName = y.Key.VName,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        GSTIN = y.Key.GSTIN,
                        CustomerVendor = y.Key.CustomerVendor,
                        InvValue = y.Key.InvValue,
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        IGST = y.Sum(z => z.IGST),
                        Cess = y.Sum(z => z.Cess),
                        BusinessType = y.Key.BusinessType,
                        Document = y.Key.Document,
                        Rate = y.Key.Rate,
                        TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                        Action = y.FirstOrDefault().Action,
                        Filing = y.FirstOrDefault().Filing
                    }).ToList();

                List<GSTR2Report> drdbiclst2 = cdnrdlst3.Select(x => new GSTR2Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
                    TaxableValue = Convert.ToDecimal(x.TaxableValue),
                    CGST = Convert.ToDecimal(x.CGST),
                    SGST = Convert.ToDecimal(x.SGST),
                    IGST = Convert.ToDecimal(x.IGST),
                    Cess = Convert.ToDecimal(x.Cess),
                    Rate = Convert.ToDecimal(x.Rate),
                    BusinessType = x.BusinessType,
                    Document = x.Document,
                    TypeofPurchase = x.TypeofPurchase,
                    Action = x.Action,
                    Filing = x.Filing
                }).ToList();

                // Registered debit-note rows follow the credit-note rows in B2BList1, and their
                // invoice-shaped copies follow in b2lst.
                B2BList1.AddRange(drdbiclst1);
                b2lst.AddRange(dbdiclst1);

                // The credit/debit split is run again over the whole fetched list, matching on the
                // current Document value.
                var cdnurlstcn = cdllst.Where(x => x.Document == "CN-Purchase").ToList();
                var cdnurlstdn = cdllst.Where(x => x.Document == "DN-Purchase").ToList();
                // The same Document/BusinessType swap is applied here, but BusinessType is not
                // first set to "B2B". Document therefore takes whatever BusinessType the row
                // already carries.
                cdnurlstcn.ForEach(x => { x.Document = x.BusinessType; x.BusinessType = "CN-Purchase"; });
                cdnurlstdn.ForEach(x => { x.Document = x.BusinessType; x.BusinessType = "DN-Purchase"; });

                var cdnurlst2cn = cdnurlstcn.GroupBy(y => new { y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount }).Select(y => new CDNRCDNURInvoices
                {
                    InvNo = y.Key.InvNo,
                    VType = y.Key.VType,
                    InvValue = y.Sum(z => z.TaxableValue + z.IGST + z.CGST + z.SGST + z.Cess) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)

                }).ToList();

                // Because Rate is part of the key, each note gives one row per tax rate. A note
                // with a 5% line of taxable 200 and an 18% line of taxable 800 becomes two rows,
                // with taxable 200 and 800, and each row carries the note's full InvValue from the
                // key. Document is fixed to "CN-Purchase", and the reference, billing, port and
                // shipping fields come from the group's first line.
                var cnurlst2 = cdnurlstcn.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.Document, x.Rate }).
                    Select(y => new GSTR2Report
                    {
                        VType = y.Key.VType,
                        VName = y.Key.VName,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        GSTIN = y.Key.GSTIN,
                        CustomerVendor = y.Key.CustomerVendor,
                        InvValue = Convert.ToDecimal(y.Key.InvValue),
                        TaxableValue = Convert.ToDecimal(y.Sum(z => z.TaxableValue)),
                        CGST = Convert.ToDecimal(y.Sum(z => z.CGST)),
                        SGST = Convert.ToDecimal(y.Sum(z => z.SGST)),
                        IGST = Convert.ToDecimal(y.Sum(z => z.IGST)),
                        Cess = Convert.ToDecimal(y.Sum(z => z.Cess)),
                        Rate = Convert.ToDecimal(y.Key.Rate),
                        BusinessType = y.Key.BusinessType,
                        Document = "CN-Purchase",
                        PreGST = y.FirstOrDefault().PreGST,
                        RefNdr = y.FirstOrDefault().RefNdr,
                        RefInvno = y.FirstOrDefault().RefInvno,
                        RefInvDate = y.FirstOrDefault().RefInvDate,
                        BillingAdd = y.FirstOrDefault().BillingAdd,
                        PortCode = y.FirstOrDefault().PortCode,
                        BillingNo = y.FirstOrDefault().BillingNo,
                        BillingDate = y.FirstOrDefault().BillingDate,
                        ShippingBillDate = y.FirstOrDefault().ShippingBillDate,
                        DiffPercent = y.FirstOrDefault().DiffPercent,
                        TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                        Action = y.FirstOrDefault().Action,
                        Filing = y.FirstOrDefault().Filing
                    }).ToList();

                var cdnurlst2dn = cdnurlstdn.GroupBy(y => new { y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount }).Select(y => new CDNRCDNURInvoices
                {
                    InvNo = y.Key.InvNo,
                    VType = y.Key.VType,
                    InvValue = y.Sum(z => z.TaxableValue + z.IGST + z.CGST + z.SGST + z.Cess) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)

                }).ToList();

                // Unlike the credit-note rows, InvValue here is the sum of the grouped lines with
                // cess. Taxable 1000 with CGST 90, SGST 90 and cess 10 gives 1190.
                var dnurlst2 = cdnurlstdn.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.Document, x.Rate }).
                    Select(y => new GSTR2Report
                    {
                        VType = y.Key.VType,
                        VName = y.Key.VName,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        GSTIN = y.Key.GSTIN,
                        CustomerVendor = y.Key.CustomerVendor,
                        InvValue = Convert.ToDecimal(y.Sum(z => z.TaxableValue + z.CGST + z.SGST + z.IGST + z.Cess)),
                        TaxableValue = Convert.ToDecimal(y.Sum(z => z.TaxableValue)),
                        CGST = Convert.ToDecimal(y.Sum(z => z.CGST)),
                        SGST = Convert.ToDecimal(y.Sum(z => z.SGST)),
                        IGST = Convert.ToDecimal(y.Sum(z => z.IGST)),
                        Cess = Convert.ToDecimal(y.Sum(z => z.Cess)),
                        Rate = Convert.ToDecimal(y.Key.Rate),
                        BusinessType = y.Key.BusinessType,
                        Document = "DN-Purchase",
                        PreGST = y.FirstOrDefault().PreGST,
                        RefNdr = y.FirstOrDefault().RefNdr,
                        RefInvno = y.FirstOrDefault().RefInvno,
                        RefInvDate = y.FirstOrDefault().RefInvDate,
                        BillingAdd = y.FirstOrDefault().BillingAdd,
                        PortCode = y.FirstOrDefault().PortCode,
                        BillingNo = y.FirstOrDefault().BillingNo,
                        BillingDate = y.FirstOrDefault().BillingDate,
                        ShippingBillDate = y.FirstOrDefault().ShippingBillDate,
                        DiffPercent = y.FirstOrDefault().DiffPercent,
                        TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                        Action = y.FirstOrDefault().Action,
                        Filing = y.FirstOrDefault().Filing
                    }).ToList();

                // The unregistered debit-note rows are added before the unregistered credit-note
                // rows, so the loop reaches them in that order.
                B2BList1.AddRange(dnurlst2);

                B2BList1.AddRange(cnurlst2);

                TransactionSettings TranSettingsObj = new TransactionSettings();

                bool ExTran;
                string seltType;
                // Each row drives its own company-info lookup, party lookup and GSTR2AB2B call, so
                // the number of service calls grows with the row count. Rows are handled strictly
                // in list order.
                foreach (GSTR2Report item in B2BList1)
                {
                    ExTran = false;
                    seltType = "I";

                    GSTEntitiesIXVEBEX compEntity = new GSTEntitiesIXVEBEX();
                    PartyDet partyDetail = new PartyDet();
                    // A fresh CommonStatewiseIXVEBEX is created for each row and serves both the
                    // company-info lookup and the party lookup for that row.
                    CommonStatewiseIXVEBEX PS = new CommonStatewiseIXVEBEX();

                    // The company's state code is written onto the report row itself before any
                    // lookup, so the row carries it from here on.
                    item.CompanyStateCode = StateCode;
                    string StateCodeCheck;
                    bool IsInter = false;
                    // Length > 1 guarantees Substring(0, 2) has two characters to take. A GSTIN of
                    // zero or one character gives an empty prefix. A null GSTIN throws
                    // NullReferenceException here, which ends the loop through the catch.
                    if (item.GSTIN.Length > 1)
                        StateCodeCheck = item.GSTIN.Substring(0, 2);
                    else
                        StateCodeCheck = "";
                    // A GSTIN starting "27" is intra-state for StateCode "27" and inter-state for
                    // "29". An empty prefix also counts as inter-state unless StateCode is itself
                    // empty.
                    if (StateCodeCheck != StateCode)
                        IsInter = true;

                    #region "Check & Insert Party Details"
                    // The company info is fetched with the same arguments on every pass. Only its
                    // GSTNNo is used below, as an argument to the party lookup.
                    gCompInfo = PS.GetAssCompInfo(DBCompGSTNo, chancode, getM: false);

                    // The row's GSTIN is passed in two argument positions, together with the
                    // inter-state flag and the company GSTIN. FromRetType.GSTR2AB2B is passed for
                    // every row, including credit- and debit-note rows.
                    partyDetail = PS.GetPartyWiseMaster(item.GSTIN, item.CustomerVendor, IsInter, item.GSTIN, 0, "", gCompInfo.GSTNNo,FromRetType.GSTR2AB2B);
                    #endregion

                    #region "Check & Insert Party Details"

                    string State = StateName(StateCode);

                    TransactionSettings TranSettings = new TransactionSettings();
                    TranSettings.GetTranSettings();
                    bool IsDesc = TranSettings.bNarrationSm;


                    bool GSTAV = false;
                    bool TCSAV = false;
                    bool TOApp = false;
                    bool GRNAV = false;

                    // Only the company keys and this row's party lookup result are passed. The
                    // report row itself is not an argument, so any amounts it holds do not reach
                    // this call through the arguments shown.
                    GSTR2AB2B(chancode, DBCompGSTNo, partyDetail, "",true);

                    #endregion
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown. Its message and bImport go to ExportGSTR2AExcel
                // with the same company, channel and division keys, and the method then returns
                // normally.
                VGstNet vGst = new VGstNet();
                vGst.ExportGSTR2AExcel(chancode, DBCompGSTNo, DivNo, "", bImport, ex.Message.ToString());
            }
        }
    }
}
