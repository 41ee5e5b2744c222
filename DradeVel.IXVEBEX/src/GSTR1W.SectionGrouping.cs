/*
 * Splits a flat array of tax invoice lines into the report sections held by GSTR1Report arrays:
 * registered-buyer (B2B), small and large unregistered (B2C, B2CL), export and exempt. Lines are
 * filtered on GSTIN, invoice value against 250000, place of supply, business type, product
 * category and filing status. Lines that share an invoice header are then grouped, and their
 * taxable value, CGST, SGST, IGST and cess are summed. GetB2BB2CInvoices keeps only amended B2B
 * and B2CL headers and replaces the caller's array with them. GetGSTR1B2BB2CEXP builds the five
 * sections from deferred LINQ queries that only run when AddRange enumerates them, and it twice
 * swaps the shared Invoices array through B2BB2CEXP_Working_Dt_Append and
 * B2BB2CEXP_Working_Dt_Append1; a query built before a swap keeps reading the array it was built
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web;
using System.Net.Sockets;
using DradeVel.IXVEBEX;
using System.Xml.Linq;
using Newtonsoft.Json;
using DradeVel.BL;
using System.Web.Script.Serialization;

using DradeVel.DataStructs;


namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W 
    {
        /// <summary>
        /// Replaces the caller's array with one summary row per amended invoice header: first the
        /// B2B rows (non-empty GSTIN), then the B2CL rows (empty GSTIN, value above 250000). Lines
        /// of any other filing status are dropped, so an array with no amended lines comes back
        /// empty rather than unchanged. A null GSTIN compares unequal to "" and so lands in the B2B
        /// query, never in the B2CL one.
        /// </summary>
        public void GetB2BB2CInvoices(ref B2BB2CEXPInvoices[] Invoices)
        {
            // An exception thrown here, including one raised while AddRange runs a lazy query,
            // reaches the caller before Invoices is reassigned, so the caller's array is left as
            // it was.
            try
            {
                // B2B rows are added before B2CL rows, and this order is the order of the returned
                // array.
                List<B2BB2CEXPInvoices> lstRetVar = new List<B2BB2CEXPInvoices>();

                // Rate is not in this grouping key, so all lines of one amended B2B invoice
                // collapse into a single row. For example, a 5 percent line with taxable 1000 and
                // a 12 percent line with taxable 2000 give one row with TaxableValue 3000 and Rate
                // left unset. The key also holds iFilingStatus and InvValue, so lines whose
                // headers differ only in either field stay apart. Product category and export
                // business types are not filtered here.
                var b2bAmends = from Inv in Invoices.AsEnumerable()
                                where Inv.GSTIN != "" && 
                                Inv.iFilingStatus == (int)FilingStatus.Amended 
                                group Inv by new { Inv.iFilingStatus, Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.CustomerVendor, Inv.SalesPurAccount, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN } into y
                                select new B2BB2CEXPInvoices
                                {
                                    // Only this query copies iFilingStatus and SalesPurAccount
                                    // into its rows; the B2CL rows below leave both unset.
                                    iFilingStatus = y.Key.iFilingStatus,
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    SalesPurAccount = y.Key.SalesPurAccount,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    BusinessType = y.Key.BusinessType,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    Document = y.Key.Document,
                                    InvValue = y.Key.InvValue,
                                    EcomTIN = y.Key.EcomTIN,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                                    Cess = y.Sum(z => z.Cess)
                                };
                                
                // AddRange is the point where the grouping actually runs; until here the query is
                // only a definition.
                lstRetVar.AddRange(b2bAmends);

                //B2C(Large)
                var b2clAmends = from Inv in Invoices.AsEnumerable()
                                 where Inv.GSTIN == "" && Inv.InvValue > 250000 && Inv.PlaceofSupply != "OutsideIND" && Inv.BusinessType != "EXPWP" && Inv.BusinessType != "EXPWOP" && Inv.iFilingStatus == (int)FilingStatus.Amended && Inv.ProdCategory != "Exempted" && Inv.ProdCategory != "Non-GST" && Inv.ProdCategory != "Nil"
                                 group Inv by new { Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.Rate, Inv.CustomerVendor, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN } into y
                                 select new B2BB2CEXPInvoices
                                 {
                                     // The B2CL query keys on Rate, so an amended large invoice
                                     // with lines at two rates gives two rows, each with its own
                                     // sums. The threshold is strict, so an invoice of exactly
                                     // 250000 is not taken here. Lines with a place of supply of
                                     // "OutsideIND", an export business type, or an exempt,
                                     // non-GST or nil category are left out.
                                     VType = y.Key.VType,
                                     VName = y.Key.VName,
                                     InvNo = y.Key.InvNo,
                                     InvDate = y.Key.InvDate,
                                     Rate = Convert.ToDouble(y.Key.Rate),
                                     GSTIN = y.Key.GSTIN,
                                     CustomerVendor = y.Key.CustomerVendor,
                                     InvValue = y.Key.InvValue,
                                     TaxableValue = y.Sum(z => z.TaxableValue),
                                     CGSTAmount = y.Sum(z => z.CGSTAmount),
                                     SGSTAmount = y.Sum(z => z.SGSTAmount),
                                     IGSTAmount = y.Sum(z => z.IGSTAmount),
                                     Cess = y.Sum(z => z.Cess),
                                     PlaceofSupply = y.Key.PlaceofSupply,
                                     BusinessType = y.Key.BusinessType,
                                     ReverseCharge = y.Key.ReverseCharge,
                                     Document = y.Key.Document,
                                     EcomTIN = y.Key.EcomTIN
                                 };
                                 
                // These rows follow the B2B rows in the result.
                lstRetVar.AddRange(b2clAmends);

                // Only the caller's reference changes; ToArray builds a new array of new row
                // objects, and the array passed in is not altered.
                Invoices = lstRetVar.ToArray();

            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// Fills the five section arrays from the lines in Invoices, and may replace Invoices
        /// itself through the two append calls. Each section list is built from several queries
        /// appended in a fixed order, and a grouped row can reach more than one list. For instance,
        /// an edited or amended export line is picked up both by the general export query and by
        /// the export amendment query.
        /// </summary>
        public void GetGSTR1B2BB2CEXP(ref GSTR1Report[] B2B, ref GSTR1Report[] B2C, ref GSTR1Report[] B2CL, ref GSTR1Report[] EXP, ref GSTR1Report[] EXEMPT, ref B2BB2CEXPInvoices[] Invoices)
        {
            // Invoices is a ref parameter, so the swap made by B2BB2CEXP_Working_Dt_Append is
            // already visible to the caller if a later step throws. B2B, B2C, B2CL, EXP and EXEMPT
            // are only assigned at the very end and keep their old values in that case.
            try
            {

                // Each section has one accumulator, filled only by AddRange calls on deferred
                // queries and turned into the matching ref array after all queries have run.
                List<GSTR1Report> B2B_List = new List<GSTR1Report>();
                // B2C_List gets the per-invoice small unregistered rows, then their edited or
                // amended versions, then the rate-wise rows from the union near the end.
                List<GSTR1Report> B2C_List = new List<GSTR1Report>();
                // B2CL_List holds unamended large unregistered rows first and amended ones after
                // them.
                List<GSTR1Report> B2CL_List = new List<GSTR1Report>();
                // EXP_List receives general export rows first, then the edited or amended export
                // rows.
                List<GSTR1Report> EXP_List = new List<GSTR1Report>();
                // EXEMPT_List collects rows from four queries, with BusinessType forced to
                // "EXEMPT" for three of them and to "B2CL" for one.
                List<GSTR1Report> EXEMPT_List = new List<GSTR1Report>();
                //B2B
                //GST Varient
                var B2B_CreditNote = from Inv in Invoices.AsEnumerable()
                                     
                                     where Inv.GSTIN != "" && (Inv.iFilingStatus == (int)FilingStatus.NotFiled ||  Inv.iFilingStatus == (int)FilingStatus.Edited  || Inv.iFilingStatus == (int)FilingStatus.Amended) && (0d) + Inv.Rate >= 0d && Inv.VType == GSTVoucherTypes.CreditNote && (Inv.ProdCategory == "Exempted" || Inv.ProdCategory == "Non-GST" || Inv.ProdCategory == "Nil") && Inv.TaxableValue > 0d
                                     group Inv by new { Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.CustomerVendor, Inv.SalesPurAccount, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN } into y
                                     select new B2BB2CEXPInvoices
                                     {
                                         // Selects credit notes to registered buyers with status
                                         // NotFiled, Edited or Amended. They must be in an exempt,
                                         // non-GST or nil category and have positive taxable
                                         // value; lines with a negative rate are left out.
                                         // BusinessType is forced to "EXEMPT". The query is
                                         // enumerated for EXEMPT_List alone.
                                         VType = y.Key.VType,
                                         VName = y.Key.VName,
                                         InvNo = y.Key.InvNo,
                                         InvDate = y.Key.InvDate,
                                         CustomerVendor = y.Key.CustomerVendor,
                                         SalesPurAccount = y.Key.SalesPurAccount,
                                         GSTIN = y.Key.GSTIN,
                                         PlaceofSupply = y.Key.PlaceofSupply,
                                         BusinessType = "EXEMPT",
                                         ReverseCharge = y.Key.ReverseCharge,
                                         Document = y.Key.Document,
                                         InvValue = y.Key.InvValue,
                                         EcomTIN = y.Key.EcomTIN,
                                         TaxableValue = y.Sum(z => z.TaxableValue),
                                         CGSTAmount = y.Sum(z => z.CGSTAmount),
                                         SGSTAmount = y.Sum(z => z.SGSTAmount),
                                         IGSTAmount = y.Sum(z => z.IGSTAmount),
                                         Cess = y.Sum(z => z.Cess)
                                     };
                // Unlike the credit note query above, this one accepts every voucher type, credit
                // notes included, as long as the category is taxable and the business type is not
                // an export. Filing statuses other than NotFiled, Edited and Amended are skipped.
                // A line with a negative Rate is dropped before grouping, while a zero Rate
                // passes.
                var B2BInvoices = from Inv in Invoices.AsEnumerable()
                                  where Inv.GSTIN != "" && (Inv.iFilingStatus == (int)FilingStatus.NotFiled || Inv.iFilingStatus == (int)FilingStatus.Edited || Inv.iFilingStatus == (int)FilingStatus.Amended) && Inv.BusinessType != "EXPWP" && Inv.BusinessType != "EXPWOP" && (0d) + Inv.Rate >= 0d && Inv.ProdCategory != "Exempted" && Inv.ProdCategory != "Non-GST" && Inv.ProdCategory != "Nil"
                                  group Inv by new { Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.CustomerVendor, Inv.SalesPurAccount, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN } into y
                                  select new B2BB2CEXPInvoices
                                  {
                                      // The key spans the whole header, so two lines with one
                                      // invoice number that differ in, say, Document or
                                      // PlaceofSupply give two rows. Rate is not in the key, so
                                      // all rate lines of one invoice merge into one row.
                                      VType = y.Key.VType,
                                      VName = y.Key.VName,
                                      InvNo = y.Key.InvNo,
                                      InvDate = y.Key.InvDate,
                                      CustomerVendor = y.Key.CustomerVendor,
                                      SalesPurAccount = y.Key.SalesPurAccount,
                                      GSTIN = y.Key.GSTIN,
                                      PlaceofSupply = y.Key.PlaceofSupply,
                                      BusinessType = y.Key.BusinessType,
                                      ReverseCharge = y.Key.ReverseCharge,
                                      Document = y.Key.Document,
                                      InvValue = y.Key.InvValue,
                                      EcomTIN = y.Key.EcomTIN,
                                      TaxableValue = y.Sum(z => z.TaxableValue),
                                      CGSTAmount = y.Sum(z => z.CGSTAmount),
                                      SGSTAmount = y.Sum(z => z.SGSTAmount),
                                      IGSTAmount = y.Sum(z => z.IGSTAmount),
                                      Cess = y.Sum(z => z.Cess)
                                  };
                // These rows keep EcomTIN, while the exempt rows sent to EXEMPT_List below do not
                // set it.
                var dtDistCN = B2BInvoices.AsEnumerable().Select(x => new GSTR1Report()
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    CustomerVendor = x.CustomerVendor,
                    SalesPurAccount = x.SalesPurAccount,
                    GSTIN = x.GSTIN,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGSTAmount,
                    SGST = x.SGSTAmount,
                    IGST = x.IGSTAmount,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = x.BusinessType,
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document,
                    EcomTIN = x.EcomTIN
                });
                // Runs B2BInvoices now and maps CGSTAmount, SGSTAmount and IGSTAmount onto the
                // report's CGST, SGST and IGST. B2B_List receives no other rows.
                B2B_List.AddRange(dtDistCN);

                //Normal
                var B2B_distinct = B2B_CreditNote.AsEnumerable().Select(X => new GSTR1Report()
                {
                    VType = X.VType,
                    VName = X.VName,
                    InvNo = X.InvNo,
                    InvDate = X.InvDate,
                    CustomerVendor = X.CustomerVendor,
                    SalesPurAccount = X.SalesPurAccount,
                    GSTIN = X.GSTIN,
                    InvValue = X.InvValue,
                    TaxableValue = X.TaxableValue,
                    CGST = X.CGSTAmount,
                    SGST = X.SGSTAmount,
                    IGST = X.IGSTAmount,
                    Cess = X.Cess,
                    PlaceofSupply = X.PlaceofSupply,
                    BusinessType = X.BusinessType,
                    ReverseCharge = X.ReverseCharge,
                    Document = X.Document
                });
                // B2B_distinct holds the exempt registered-buyer credit notes and goes to
                // EXEMPT_List, not to B2B_List.
                EXEMPT_List.AddRange(B2B_distinct);

                //B2C
                var B2CInvoices = from Inv in Invoices.AsEnumerable()
                          where Inv.GSTIN == "" && Inv.InvValue <= 250000 && Inv.PlaceofSupply != "OutsideIND" && Inv.BusinessType != "EXPWP" && Inv.BusinessType != "EXPWOP" && (0d) + Inv.Rate >= 0d && Inv.ProdCategory != "Exempted" && Inv.ProdCategory != "Non-GST" && Inv.ProdCategory != "Nil"
                          group Inv by new { Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.Rate, Inv.CustomerVendor, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN } into y
                          select new B2BB2CEXPInvoices
                          {
                              // Small unregistered rows have an empty GSTIN and an InvValue up to
                              // and including 250000, so 250000 lands here and 250000.01 lands in
                              // the B2CL queries. No filing status filter applies here, unlike
                              // B2CAmendsCN below. Rate is part of the key, giving one row per
                              // invoice and rate.
                              VType = y.Key.VType,
                              VName = y.Key.VName,
                              InvNo = y.Key.InvNo,
                              InvDate = y.Key.InvDate,
                              Rate = Convert.ToDouble(y.Key.Rate),
                              GSTIN = y.Key.GSTIN,
                              CustomerVendor = y.Key.CustomerVendor,
                              InvValue = y.Key.InvValue,
                              TaxableValue = y.Sum(z => z.TaxableValue),
                              CGSTAmount = y.Sum(z => z.CGSTAmount),
                              SGSTAmount = y.Sum(z => z.SGSTAmount),
                              IGSTAmount = y.Sum(z => z.IGSTAmount),
                              Cess = y.Sum(z => z.Cess),
                              PlaceofSupply = y.Key.PlaceofSupply,
                              BusinessType = y.Key.BusinessType,
                              ReverseCharge = y.Key.ReverseCharge,
                              Document = y.Key.Document,
                              EcomTIN = y.Key.EcomTIN
                          };
                // dtB2C is enumerated twice: once by the AddRange below and again by the union
                // that reads it through B2CSN2. Each time, the grouping re-runs over the array
                // Invoices pointed to when B2CInvoices was built, even though Invoices is
                // reassigned in between. Distinct only drops rows that GSTR1Report's own equality
                // treats as equal.
                var dtB2C = B2CInvoices.AsEnumerable().Select(x => new GSTR1Report()
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    Rate = x.Rate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGSTAmount,
                    SGST = x.SGSTAmount,
                    IGST = x.IGSTAmount,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = x.BusinessType,
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document,
                    EcomTIN = x.EcomTIN
                }).Distinct();
                // These per-invoice B2C rows come first in B2C_List.
                B2C_List.AddRange(dtB2C);

                //B2CL
                var B2CL_CreditNote = from Inv in Invoices.AsEnumerable()
                                      where Inv.GSTIN == "" && Inv.InvValue > 250000 && Inv.PlaceofSupply != "OutsideIND" && Inv.BusinessType != "EXPWP" && Inv.BusinessType != "EXPWOP" && Inv.iFilingStatus != (int)FilingStatus.Amended && Inv.iFilingStatus != (int)FilingStatus.Edited && (0d) + Inv.Rate >= 0d && Inv.ProdCategory != "Exempted" && Inv.ProdCategory != "Non-GST" && Inv.ProdCategory != "Nil"
                                      group Inv by new { Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.Rate, Inv.CustomerVendor, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN, Inv.RoundOff, Inv.OtherCharges, Inv.Discount, Inv.ProdCategory } into y
                                      select new B2BB2CEXPInvoices
                                      {
                                          // Unamended large unregistered rows have an empty GSTIN,
                                          // an InvValue strictly above 250000, and any status
                                          // other than Edited or Amended. RoundOff, OtherCharges,
                                          // Discount and ProdCategory are part of the key, so
                                          // lines of one invoice that differ in any of them stay
                                          // in separate rows. ProdCategory is carried out so the
                                          // two queries below can split on it.
                                          VType = y.Key.VType,
                                          VName = y.Key.VName,
                                          InvNo = y.Key.InvNo,
                                          InvDate = y.Key.InvDate,
                                          Rate = Convert.ToDouble(y.Key.Rate),
                                          GSTIN = y.Key.GSTIN,
                                          CustomerVendor = y.Key.CustomerVendor,
                                          InvValue = y.Key.InvValue,
                                          RoundOff = y.Key.RoundOff,
                                          OtherCharges = y.Key.OtherCharges,
                                          Discount = y.Key.Discount,
                                          TaxableValue = y.Sum(z => z.TaxableValue),
                                          CGSTAmount = y.Sum(z => z.CGSTAmount),
                                          SGSTAmount = y.Sum(z => z.SGSTAmount),
                                          IGSTAmount = y.Sum(z => z.IGSTAmount),
                                          Cess = y.Sum(z => z.Cess),
                                          PlaceofSupply = y.Key.PlaceofSupply,
                                          BusinessType = y.Key.BusinessType,
                                          ReverseCharge = y.Key.ReverseCharge,
                                          Document = y.Key.Document,
                                          EcomTIN = y.Key.EcomTIN,
                                          ProdCategory=y.Key.ProdCategory
                                      };

                //B2CL GST
                var B2CL_distinctCN = B2CL_CreditNote.AsEnumerable().Where(x=>x.ProdCategory !="Exempted" && x.ProdCategory !="Non-GST" && x.ProdCategory !="Nil").Select(x => new GSTR1Report()
                    {
                        VType = x.VType,
                        VName = x.VName,
                        InvNo = x.InvNo,
                        InvDate = x.InvDate,
                        GSTIN = x.GSTIN,
                        CustomerVendor = x.CustomerVendor,
                        SalesPurAccount = x.SalesPurAccount,
                        InvValue = x.InvValue,
                        RoundOff = x.RoundOff,
                        OtherCharges = x.OtherCharges,
                        Discount = x.Discount,
                        TaxableValue = x.TaxableValue,
                        CGST = x.CGSTAmount,
                        SGST = x.SGSTAmount,
                        IGST = x.IGSTAmount,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = x.BusinessType,
                        ReverseCharge = x.ReverseCharge,
                        Document = x.Document

                    });
                // These rows go to B2CL_List with RoundOff, OtherCharges and Discount taken from
                // the key.
                B2CL_List.AddRange(B2CL_distinctCN);
                 
                //B2CL Non-GST
                var B2CL_distinct = B2CL_CreditNote.AsEnumerable().Where(x => x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil").Select(X => new GSTR1Report()
                    {
                        VType = X.VType,
                        VName = X.VName,
                        InvNo = X.InvNo,
                        InvDate = X.InvDate,
                        GSTIN = X.GSTIN,
                        CustomerVendor = X.CustomerVendor,
                        SalesPurAccount = X.SalesPurAccount,
                        InvValue = X.InvValue,
                        RoundOff = X.RoundOff,
                        OtherCharges = X.OtherCharges,
                        Discount = X.Discount,
                        TaxableValue = X.TaxableValue,
                        CGST = X.CGSTAmount,
                        SGST = X.SGSTAmount,
                        IGST = X.IGSTAmount,
                        Cess = X.Cess,
                        PlaceofSupply = X.PlaceofSupply,
                        BusinessType = "EXEMPT",
                        ReverseCharge = X.ReverseCharge,
                        Document = X.Document
                    });
                // Rows in an exempt, non-GST or nil category are relabelled "EXEMPT" and go to
                // EXEMPT_List instead of B2CL_List.
                EXEMPT_List.AddRange(B2CL_distinct);

                //GST Amends
                var B2CLAmendsCN = (from Inv in Invoices.AsEnumerable()
                                    where Inv.GSTIN == "" && Inv.InvValue > 250000 && Inv.PlaceofSupply != "OutsideIND" && Inv.BusinessType != "EXPWP" && Inv.BusinessType != "EXPWOP" && (Inv.iFilingStatus == (int)FilingStatus.Edited || Inv.iFilingStatus == (int)FilingStatus.Amended) && (0d) + Inv.Rate >= 0d && Inv.ProdCategory != "Exempted" && Inv.ProdCategory != "Non-GST" && Inv.ProdCategory != "Nil"
                                    group Inv by new { Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.Rate, Inv.CustomerVendor, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN, Inv.RoundOff, Inv.OtherCharges, Inv.Discount, Inv.ProdCategory } into y
                                    select new B2BB2CEXPInvoices
                                    {
                                        // Uses the same filter and key as B2CL_CreditNote, except
                                        // that only Edited or Amended lines pass. The two status
                                        // tests are exact complements, so each line meeting the
                                        // shared conditions falls into exactly one of the two
                                        // queries. Both queries read the array as it was before
                                        // the append call.
                                        VType = y.Key.VType,
                                        VName = y.Key.VName,
                                        InvNo = y.Key.InvNo,
                                        InvDate = y.Key.InvDate,
                                        Rate = Convert.ToDouble(y.Key.Rate),
                                        GSTIN = y.Key.GSTIN,
                                        CustomerVendor = y.Key.CustomerVendor,
                                        InvValue = y.Key.InvValue,
                                        RoundOff = y.Key.RoundOff,
                                        OtherCharges = y.Key.OtherCharges,
                                        Discount = y.Key.Discount,
                                        TaxableValue = y.Sum(z => z.TaxableValue),
                                        CGSTAmount = y.Sum(z => z.CGSTAmount),
                                        SGSTAmount = y.Sum(z => z.SGSTAmount),
                                        IGSTAmount = y.Sum(z => z.IGSTAmount),
                                        Cess = y.Sum(z => z.Cess),
                                        PlaceofSupply = y.Key.PlaceofSupply,
                                        BusinessType = y.Key.BusinessType,
                                        ReverseCharge = y.Key.ReverseCharge,
                                        Document = y.Key.Document,
                                        EcomTIN = y.Key.EcomTIN,
                                        ProdCategory=y.Key.ProdCategory
                                    });

                // Amended taxable-category rows go to B2CL_List after the unamended ones, keeping
                // BusinessType and EcomTIN.
                var B2CL_distinctAmendsCN = B2CLAmendsCN.AsEnumerable().Where(x => x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil").Select(X => new GSTR1Report()
                   {
                       VType = X.VType,
                       VName = X.VName,
                       InvNo = X.InvNo,
                       InvDate = X.InvDate,
                       GSTIN = X.GSTIN,
                       CustomerVendor = X.CustomerVendor,
                       SalesPurAccount = X.SalesPurAccount,
                       InvValue = X.InvValue,
                       RoundOff = X.RoundOff,
                       OtherCharges = X.OtherCharges,
                       Discount = X.Discount,
                       TaxableValue = X.TaxableValue,
                       CGST = X.CGSTAmount,
                       SGST = X.SGSTAmount,
                       IGST = X.IGSTAmount,
                       Cess = X.Cess,
                       PlaceofSupply = X.PlaceofSupply,
                       BusinessType = X.BusinessType,
                       ReverseCharge = X.ReverseCharge,
                       Document = X.Document,
                       EcomTIN = X.EcomTIN
                   });
                B2CL_List.AddRange(B2CL_distinctAmendsCN);

                // Picks amended groups whose InvValue is 0, or whose summed TaxableValue, CGST,
                // SGST, IGST and cess all compare exactly equal to 0. An example is an invoice
                // with lines of +1000 and -1000 taxable. Such a group also passes the query above,
                // so it reaches B2CL_List from both queries; only this copy sets iFilingStatus to
                // 1.
                var B2CL_distinctAmendsCNZero = B2CLAmendsCN.AsEnumerable().Where(x => x.InvValue == 0d  || (x.TaxableValue == 0d && x.CGSTAmount==0d && x.SGSTAmount==0d && x.IGSTAmount==0d && x.Cess==0d)).Select(X => new GSTR1Report()
                {
                    VType = X.VType,
                    VName = X.VName,
                    InvNo = X.InvNo,
                    InvDate = X.InvDate,
                    GSTIN = X.GSTIN,
                    CustomerVendor = X.CustomerVendor,
                    SalesPurAccount = X.SalesPurAccount,
                    InvValue = X.InvValue,
                    RoundOff = X.RoundOff,
                    OtherCharges = X.OtherCharges,
                    Discount = X.Discount,
                    TaxableValue = X.TaxableValue,
                    CGST = X.CGSTAmount,
                    SGST = X.SGSTAmount,
                    IGST = X.IGSTAmount,
                    Cess = X.Cess,
                    PlaceofSupply = X.PlaceofSupply,
                    BusinessType = X.BusinessType,
                    ReverseCharge = X.ReverseCharge,
                    Document = X.Document,
                    EcomTIN = X.EcomTIN,
                    iFilingStatus = 1
                });
                // The zero-value rows are appended after all other B2CL rows.
                B2CL_List.AddRange(B2CL_distinctAmendsCNZero);

                //B2CL NONGST
                var B2CL_distinctAmendsCNOthers = B2CLAmendsCN.AsEnumerable().Where(x => x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil").Select(X => new GSTR1Report()
                   {
                       iFilingStatus = X.iFilingStatus,
                       VType = X.VType,
                       VName = X.VName,
                       InvNo = X.InvNo,
                       InvDate = X.InvDate,
                       GSTIN = X.GSTIN,
                       CustomerVendor = X.CustomerVendor,
                       SalesPurAccount = X.SalesPurAccount,
                       InvValue = X.InvValue,
                       TaxableValue = X.TaxableValue,
                       CGST = X.CGSTAmount,
                       SGST = X.SGSTAmount,
                       IGST = X.IGSTAmount,
                       Cess = X.Cess,
                       PlaceofSupply = X.PlaceofSupply,
                       BusinessType = "B2CL",
                       ReverseCharge = X.ReverseCharge,
                       Document = X.Document,
                       EcomTIN = X.EcomTIN
                   });
                // Exempt-category amended rows go to EXEMPT_List labelled "B2CL" rather than
                // "EXEMPT", which sets them apart from the other exempt rows.
                EXEMPT_List.AddRange(B2CL_distinctAmendsCNOthers); 

                // Invoices is replaced with the array that B2BB2CEXP_Working_Dt_Append returns.
                // The call also writes Invoices through its out argument, but the assignment runs
                // after the call, so the return value is what remains. Every query built from here
                // on reads this new array; those built above still read the earlier one.
                Invoices = B2BB2CEXP_Working_Dt_Append(Invoices, out Invoices);              
              
                //B2C CNAmends
                var B2CAmendsCN = from Inv in Invoices.AsEnumerable()
                                  where Inv.GSTIN == "" && Inv.InvValue <= 250000 && Inv.PlaceofSupply != "OutsideIND" && Inv.BusinessType != "EXPWP" && Inv.BusinessType != "EXPWOP" && (Inv.iFilingStatus == (int)FilingStatus.Amended || Inv.iFilingStatus == (int)FilingStatus.Edited) && (0d) + Inv.Rate >= 0d && Inv.ProdCategory != "Exempted" && Inv.ProdCategory != "Non-GST" && Inv.ProdCategory != "Nil"
                                  group Inv by new { Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.Rate, Inv.CustomerVendor, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN, Inv.RoundOff, Inv.OtherCharges, Inv.Discount, Inv.ProdCategory } into y
                                  select new B2BB2CEXPInvoices
                                  {
                                      // Edited or amended small unregistered rows are read from
                                      // the array left by the append call. The key matches the
                                      // B2CL amendment query, including ProdCategory for the split
                                      // below.
                                      VType = y.Key.VType,
                                      VName = y.Key.VName,
                                      InvNo = y.Key.InvNo,
                                      InvDate = y.Key.InvDate,
                                      Rate = Convert.ToDouble(y.Key.Rate),
                                      GSTIN = y.Key.GSTIN,
                                      CustomerVendor = y.Key.CustomerVendor,
                                      InvValue = y.Key.InvValue,
                                      RoundOff = y.Key.RoundOff,
                                      OtherCharges = y.Key.OtherCharges,
                                      Discount = y.Key.Discount,
                                      TaxableValue = y.Sum(z => z.TaxableValue),
                                      CGSTAmount = y.Sum(z => z.CGSTAmount),
                                      SGSTAmount = y.Sum(z => z.SGSTAmount),
                                      IGSTAmount = y.Sum(z => z.IGSTAmount),
                                      Cess = y.Sum(z => z.Cess),
                                      PlaceofSupply = y.Key.PlaceofSupply,
                                      BusinessType = y.Key.BusinessType,
                                      ReverseCharge = y.Key.ReverseCharge,
                                      Document = y.Key.Document,
                                      EcomTIN = y.Key.EcomTIN,
                                      ProdCategory=y.Key.ProdCategory
                                  };
                // Taxable-category amended rows go to B2C_List with Rate kept and iFilingStatus
                // set to 1.
                var dtB2CAmendsCN = B2CAmendsCN.AsEnumerable().Where(x=>x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil").Select(x => new GSTR1Report()
                    {
                        VType = x.VType,
                        VName = x.VName,
                        InvNo = x.InvNo,
                        InvDate = x.InvDate,
                        Rate = x.Rate,
                        GSTIN = x.GSTIN,
                        CustomerVendor = x.CustomerVendor,
                        InvValue = x.InvValue,
                        TaxableValue = x.TaxableValue,
                        CGST = x.CGSTAmount,
                        SGST = x.SGSTAmount,
                        IGST = x.IGSTAmount,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = x.BusinessType,
                        ReverseCharge = x.ReverseCharge,
                        Document = x.Document,
                        EcomTIN = x.EcomTIN,
                        iFilingStatus = 1,
                    });
                // These rows follow the per-invoice B2C rows in B2C_List.
                B2C_List.AddRange(dtB2CAmendsCN);

                //AmendsB2C (B2C) NONGST
                var dtB2CAmendsCNOthers = B2CAmendsCN.AsEnumerable().Where(x => x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil" || (x.TaxableValue == 0d && x.CGSTAmount == 0d && x.SGSTAmount == 0d && x.IGSTAmount == 0d && x.Cess == 0d)).Select(x => new GSTR1Report()
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    Rate = x.Rate,
                    GSTIN = x.GSTIN,                 
                    CustomerVendor = x.CustomerVendor,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGSTAmount,
                    SGST = x.SGSTAmount,
                    IGST = x.IGSTAmount,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "EXEMPT",
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document,
                    EcomTIN = x.EcomTIN,
                    ProdCategory=x.ProdCategory,
                    iFilingStatus=x.iFilingStatus
                });
                // Rows in an exempt category, or whose summed amounts are all exactly zero, go to
                // EXEMPT_List as "EXEMPT". An all-zero taxable row was already added to B2C_List
                // above, so it lands in both lists.
                EXEMPT_List.AddRange(dtB2CAmendsCNOthers);

                // Collects the distinct Rate values over the current Invoices array; only their
                // sum is used, as a gate in the filter below.
                List<Double> Rates = new List<Double>();
                foreach (var inv in Invoices)
                {
                    // Contains compares doubles exactly, so 5 and 5.0 count once while 5 and
                    // 5.0000001 count as two values in the sum.
                    var Rate = Convert.ToDouble(inv.Rate);
                    if (!Rates.Contains(Rate))
                        Rates.Add(Rate);
                }
                // Uses the same small unregistered filter as the B2C query, but with no status
                // test and no per-line Rate test. Instead, Rates.Sum() > 0 admits either every
                // matching line or none. With distinct rates 0, 5 and 12 the sum is 17 and all
                // lines pass; with only 0, or with -5 and 5, the sum is 0 and RateInvoices is
                // empty. The query is lazy and is re-read by each grouping that enumerates it.
                var RateInvoices = Invoices.AsEnumerable().Where(x => x.GSTIN == "" && x.InvValue <= 250000 && x.PlaceofSupply != "OutsideIND" && x.BusinessType != "EXPWP" && x.BusinessType != "EXPWOP" && Rates.Sum() > 0d && x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil");
                // Groups by voucher type, invoice number, date, EcomType, place of supply, rate
                // and EcomTIN. Unlike B2CInvoices, it keys on EcomType, which it carries out as
                // Type, and ignores VName, customer and document.
                var B2CSN1 = (from Inv in RateInvoices
                              group Inv by new { Inv.VType, Inv.InvNo, Inv.InvDate, Inv.EcomType, Inv.PlaceofSupply, Inv.Rate, Inv.EcomTIN } into y
                              select new GridB2CSInvoices
                              {
                                  // PlaceofSupply is turned into text with ToString, which throws
                                  // for a line whose place of supply is null; the "OutsideIND"
                                  // test above lets null through.
                                  VType = y.Key.VType,
                                  InvNo = y.Key.InvNo,
                                  InvDate = y.Key.InvDate,
                                  PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                  Rate = y.Key.Rate,
                                  Type = y.Key.EcomType,
                                  EcomTIN = y.Key.EcomTIN,
                                  TaxableValue = y.Sum(z => z.TaxableValue),
                                  CGST = y.Sum(z => z.CGSTAmount),
                                  SGST = y.Sum(z => z.SGSTAmount),
                                  IGST = y.Sum(z => z.IGSTAmount),
                                  Cess = y.Sum(z => z.Cess)
                              }).AsEnumerable();

                // Turns the already grouped per-invoice B2C rows into grid rows. Type is not set
                // here, since dtB2C carries no EcomType.
                var B2CSN2 = dtB2C.AsEnumerable().Select(x => new GridB2CSInvoices
                {
                    VType = x.VType,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    PlaceofSupply = x.PlaceofSupply.ToString(),
                    Rate = x.Rate,
                    EcomTIN = x.EcomTIN,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess
                }).AsEnumerable();


                // Groups by date, EcomType, place of supply, rate, EcomTIN and InvValue, so all
                // invoices of one date with the same type, place, rate and value merge into one
                // row.
                var B2CSAmends = from Inv in RateInvoices
                                 group Inv by new { Inv.InvDate, Inv.EcomType, Inv.PlaceofSupply, Inv.Rate, Inv.EcomTIN, Inv.InvValue } into y
                                 select new GridB2CSInvoices
                                 {
                                     // InvNo is built from "AMEND-", then the first three
                                     // characters of EcomType with spaces removed and upper-cased,
                                     // then the rate text with dots and spaces removed, then a
                                     // hyphen and every digit of InvDate's string form. For
                                     // example, an EcomType of "x yz w" and a rate printing as
                                     // 12.5 give "AMEND-XYZ125-" followed by those digits. An
                                     // EcomType with fewer than three non-space characters makes
                                     // Substring throw ArgumentOutOfRangeException.
                                     VType = GSTVoucherTypes.B2CS,
                                     InvNo = "AMEND-"+Convert.ToString(y.Key.EcomType).Replace(" ", string.Empty).Substring(0, 3).ToUpper() + Convert.ToString(y.Key.Rate).Replace(".", string.Empty).Replace(" ", string.Empty) + "-" + string.Concat(Convert.ToString(y.Key.InvDate).Where(char.IsDigit)),
                                     InvDate = y.Key.InvDate,
                                     PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                     Rate = y.Key.Rate,
                                     Type = y.Key.EcomType,
                                     EcomTIN = y.Key.EcomTIN,
                                     TaxableValue = y.Sum(z => z.TaxableValue),
                                     CGST = y.Sum(z => z.CGSTAmount),
                                     SGST = y.Sum(z => z.SGSTAmount),
                                     IGST = y.Sum(z => z.IGSTAmount),
                                     Cess = y.Sum(z => z.Cess)
                                 };

                var B2CsAmendsNegative = B2CSAmends.AsEnumerable().Where(x => x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil" && x.TaxableValue < 0d).Sum(x => x.TaxableValue);
                var B2CsAmendsPostive = B2CSAmends.AsEnumerable().Where(x=>x.ProdCategory !="Exempted" && x.ProdCategory !="Non-GST" && x.ProdCategory !="Nil" && x.TaxableValue >=0d).Sum(x => x.TaxableValue);

                //AmendsB2CS-Individual
                var B2CAmends1 =  from Inv in RateInvoices
                                  group Inv by new { Inv.InvDate, Inv.EcomType, Inv.PlaceofSupply, Inv.Rate, Inv.GSTIN, Inv.InvValue, Inv.EcomTIN } into y
                                  select new GSTR1Report
                                  {
                                      // Uses the same grouping as B2CSAmends plus GSTIN, which is
                                      // always empty here because RateInvoices requires it. Each
                                      // row gets VType 18, VName "AMENDS-B2CS", the same
                                      // synthesized InvNo, EcomType as BusinessType, and Rate left
                                      // unset even though Rate is in the key. Since InvValue is in
                                      // the key, two invoices of one date, type, place and rate
                                      // but different values give two rows that share one InvNo.
                                      VType = 18,
                                      VName = "AMENDS-B2CS",
                                      InvNo = "AMEND-"+Convert.ToString(y.Key.EcomType).Replace(" ", string.Empty).Substring(0, 3).ToUpper() + Convert.ToString(y.Key.Rate).Replace(".", string.Empty).Replace(" ", string.Empty) + "-" + string.Concat(Convert.ToString(y.Key.InvDate).Where(char.IsDigit)),
                                      InvDate = y.Key.InvDate,
                                      PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                      GSTIN = y.Key.GSTIN,
                                      InvValue = y.Key.InvValue,
                                      TaxableValue = y.Sum(z => z.TaxableValue),
                                      CGST = y.Sum(z => z.CGSTAmount),
                                      SGST = y.Sum(z => z.SGSTAmount),
                                      IGST = y.Sum(z => z.IGSTAmount),
                                      Cess = y.Sum(z => z.Cess),
                                      BusinessType = y.Key.EcomType,
                                      EcomTIN = y.Key.EcomTIN
                                  };

                //Amends B2CS CN
                var B2CAmends2 = from Inv in Invoices.AsEnumerable()
                                 where Inv.GSTIN == "" && Inv.InvValue <= 250000 && Inv.PlaceofSupply != "OutsideIND" && Inv.BusinessType != "EXPWP" && Inv.BusinessType != "EXPWOP" && Inv.iFilingStatus == (int)FilingStatus.Amended && (0d) + Inv.Rate >= 0d && Inv.ProdCategory != "Exempted" && Inv.ProdCategory != "Non-GST" && Inv.ProdCategory != "Nil"
                                 group Inv by new { Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.Rate, Inv.CustomerVendor, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN, Inv.RoundOff, Inv.OtherCharges, Inv.Discount } into y
                                 select new GSTR1Report
                                 {
                                     // Per-invoice rows come from small unregistered lines with
                                     // status Amended only, so Edited lines are not taken. They
                                     // are read from the array left by the append call, with
                                     // RoundOff, OtherCharges and Discount in the key.
                                     VType = y.Key.VType,
                                     VName = y.Key.VName,
                                     InvNo = y.Key.InvNo,
                                     InvDate = y.Key.InvDate,
                                     Rate = Convert.ToDouble(y.Key.Rate),
                                     GSTIN = y.Key.GSTIN,
                                     CustomerVendor = y.Key.CustomerVendor,
                                     InvValue = y.Key.InvValue,
                                     RoundOff = y.Key.RoundOff,
                                     OtherCharges = y.Key.OtherCharges,
                                     Discount = y.Key.Discount,
                                     TaxableValue = y.Sum(z => z.TaxableValue),
                                     CGST = y.Sum(z => z.CGSTAmount),
                                     SGST = y.Sum(z => z.SGSTAmount),
                                     IGST = y.Sum(z => z.IGSTAmount),
                                     Cess = y.Sum(z => z.Cess),
                                     PlaceofSupply = y.Key.PlaceofSupply,
                                     BusinessType = y.Key.BusinessType,
                                     ReverseCharge = y.Key.ReverseCharge,
                                     Document = y.Key.Document,
                                     EcomTIN = y.Key.EcomTIN
                                 };

                // Union keeps the first occurrence of each row and drops later repeats, as judged
                // by the rows' own equality, in the order B2CSN1, B2CSN2, B2CAmends1, B2CAmends2.
                // The combined sequence is added to B2C_List as GSTR1Report rows. Enumerating it
                // re-runs RateInvoices for two groupings and B2CInvoices once more.
                var B2CSN = B2CSN1.Union(B2CSN2).Union(B2CAmends1).Union(B2CAmends2);
                // The rate-wise and amendment rows close B2C_List.
                B2C_List.AddRange(B2CSN);
                //EXP
                var EXPInvoices = from Inv in Invoices.AsEnumerable()
                          where (Inv.BusinessType == "EXPWP" || Inv.BusinessType == "EXPWOP") && (0d) + Inv.Rate >= 0d
                          group Inv by new { Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.Rate, Inv.CustomerVendor, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN } into y
                          select new B2BB2CEXPInvoices
                          {
                              // Export rows are every line whose BusinessType is EXPWP or EXPWOP
                              // with a non-negative rate, whatever its GSTIN or filing status,
                              // grouped per invoice and rate. InvoiceType is chosen from VType,
                              // not BusinessType: VType 13 gives EXPWP and any other VType gives
                              // EXPWOP, so an EXPWP line under another voucher type is typed
                              // EXPWOP. EXPType and Port get fixed text, and the shipping bill
                              // number and date repeat the invoice's own number and date.
                              VType = y.Key.VType,
                              VName = y.Key.VName,
                              InvNo = y.Key.InvNo,
                              InvDate = y.Key.InvDate,
                              Rate = Convert.ToDouble(y.Key.Rate),
                              GSTIN = y.Key.GSTIN,
                              CustomerVendor = y.Key.CustomerVendor,
                              InvValue = y.Key.InvValue,
                              TaxableValue = y.Sum(z => z.TaxableValue),
                              CGSTAmount = y.Sum(z => z.CGSTAmount),
                              SGSTAmount = y.Sum(z => z.SGSTAmount),
                              IGSTAmount = y.Sum(z => z.IGSTAmount),
                              Cess = y.Sum(z => z.Cess),
                              PlaceofSupply = y.Key.PlaceofSupply,
                              BusinessType = y.Key.BusinessType,
                              ReverseCharge = y.Key.ReverseCharge,
                              Document = y.Key.Document,
                              InvoiceType = y.Key.VType == 13 ? GSTInvoiceTypes.EXPWP : GSTInvoiceTypes.EXPWOP,
                              EXPType = "Regular",
                              Port = "INADIC1",
                              ShippingBillDate = y.Key.InvDate,
                              ShippingBillNo = y.Key.InvNo,
                              EcomTIN = y.Key.EcomTIN
                          };

                // Copies export rows into report rows for EXP_List, repeating the fixed EXPType,
                // Port and shipping bill values.
                var dtEXP = EXPInvoices.AsEnumerable().Select(x => new GSTR1Report()
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    Rate = x.Rate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    InvoiceType = x.InvoiceType,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGSTAmount,
                    SGST = x.SGSTAmount,
                    IGST = x.IGSTAmount,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = x.BusinessType,
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document,
                    EXPType = "Regular",
                    Port = "INADIC1",
                    ShippingBillDate = x.InvDate,
                    ShippingBillNo = x.InvNo,
                    EcomTIN = x.EcomTIN,
                    iFilingStatus=x.iFilingStatus
                });
                // General export rows come first in EXP_List.
                EXP_List.AddRange(dtEXP);

                //EXP CNAmends
                var EXPCNAmends = from Inv in Invoices.AsEnumerable()
                                  where (Inv.BusinessType == "EXPWP" || Inv.BusinessType == "EXPWOP") && (Inv.iFilingStatus== (int)FilingStatus.Edited || Inv.iFilingStatus == (int)FilingStatus.Amended)
                                  group Inv by new { Inv.VType, Inv.VName, Inv.InvNo, Inv.InvDate, Inv.Rate, Inv.CustomerVendor, Inv.GSTIN, Inv.PlaceofSupply, Inv.BusinessType, Inv.ReverseCharge, Inv.Document, Inv.InvValue, Inv.EcomTIN } into y
                                  select new B2BB2CEXPInvoices
                                  {
                                      // Takes edited or amended export lines with no Rate test, so
                                      // a negative-rate line of that status is taken here although
                                      // the query above skips it. Lines that pass both queries
                                      // reach EXP_List twice.
                                      VType = y.Key.VType,
                                      VName = y.Key.VName,
                                      InvNo = y.Key.InvNo,
                                      InvDate = y.Key.InvDate,
                                      Rate = Convert.ToDouble(y.Key.Rate),
                                      GSTIN = y.Key.GSTIN,
                                      CustomerVendor = y.Key.CustomerVendor,
                                      InvValue = y.Key.InvValue,
                                      TaxableValue = y.Sum(z => z.TaxableValue),
                                      CGSTAmount = y.Sum(z => z.CGSTAmount),
                                      SGSTAmount = y.Sum(z => z.SGSTAmount),
                                      IGSTAmount = y.Sum(z => z.IGSTAmount),
                                      Cess = y.Sum(z => z.Cess),
                                      PlaceofSupply = y.Key.PlaceofSupply,
                                      BusinessType = y.Key.BusinessType,
                                      ReverseCharge = y.Key.ReverseCharge,
                                      Document = y.Key.Document,
                                      InvoiceType = y.Key.VType == 13 ? GSTInvoiceTypes.EXPWP : GSTInvoiceTypes.EXPWOP,
                                      EXPType = "Regular",
                                      Port = "INADIC1",
                                      ShippingBillDate = y.Key.InvDate,
                                      ShippingBillNo = y.Key.InvNo,
                                      EcomTIN = y.Key.EcomTIN
                                  };

                // Each amended export row is marked with iFilingStatus 1; the other fields mirror
                // dtEXP.
                var dtEXPCNAmends = EXPCNAmends.AsEnumerable().Select(x => new GSTR1Report()
                {
                    iFilingStatus = 1,
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    Rate = x.Rate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    InvoiceType = x.InvoiceType,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGSTAmount,
                    SGST = x.SGSTAmount,
                    IGST = x.IGSTAmount,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = x.BusinessType,
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document,
                    EXPType = "Regular",
                    Port = "INADIC1",
                    ShippingBillDate = x.InvDate,
                    ShippingBillNo = x.InvNo,
                    EcomTIN = x.EcomTIN
                });
                // Amended export rows follow the general ones.
                EXP_List.AddRange(dtEXPCNAmends);
                
                // Swaps Invoices once more, for the array B2BB2CEXP_Working_Dt_Append1 returns; as
                // with the earlier call, the return value overrides the out write. No query here
                // reads the new array, so it only reaches the caller through the ref parameter.
                Invoices = B2BB2CEXP_Working_Dt_Append1(Invoices, out Invoices);

                // The section arrays are published only here, after every deferred query has run
                // inside an AddRange call.
                B2B = B2B_List.ToArray();
                B2C = B2C_List.ToArray();
                B2CL = B2CL_List.ToArray();
                EXP = EXP_List.ToArray();
                EXEMPT = EXEMPT_List.ToArray();
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }
    }
}
