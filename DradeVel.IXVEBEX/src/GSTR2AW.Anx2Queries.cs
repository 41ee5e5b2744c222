/*
 * Turns tax invoice lines into per-invoice report rows, either by grouping lines on a key and
 * summing their amounts or by copying rows one-for-one between the GSTR2Report and
 * B2BIMPRCMInvoices shapes. GSTAnx2B2B_IMP_RCM_Process and GSTAnx2B2B_IMP_RCM_Query are a pair:
 * the first groups report rows into invoice records holding double amounts, and the second maps
 * those records back to decimal report rows. GSTAnx2B2BSQuery first picks one rate per invoice and
 * keeps only the lines at that rate before grouping. The methods share no state, and each builds
 * and returns a new list from its argument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Dynamic;
using System.Data.SqlClient;
using System.Transactions;
using DradeVel.DataStructs;
using DradeVel.BL;
using System.Data.OleDb;
using TelsaRix.Schema;
using ClosedXML.Excel;
using System.Windows;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {

        public GSTR2AW()
        {


        }

        /// <summary>
        /// Produces one row per distinct combination of the seven key fields, with TaxableValue,
        /// CGST, SGST and IGST summed over the group's lines. For example, two lines of one invoice
        /// with taxable values 100 and 50 become a single row with 150. InvValue is part of the key
        /// and is not summed, so lines that differ only in InvValue stay as separate rows. Cess is
        /// never set here.
        /// </summary>
        public List<GSTR2Report> GSTAnx2B2BSBL(List<SelfInvoices> Invoice)
        {
            List<GSTR2Report> listData = new List<GSTR2Report>();
            try
            {
                // The anonymous-type key compares every listed field by value, so a difference in
                // any one of them starts a new group.
                listData.AddRange(from x in Invoice
                                  group x by new
                                  {
                                      x.VType,
                                      x.VName,
                                      x.InvNo,
                                      x.InvDate,
                                      x.InvValue,
                                      x.CustomerVendor,
                                      x.BusinessType
                                  } into y
                                  select new GSTR2Report()
                                  {
                                      // Fields outside the key come from the group's first line,
                                      // and a group always holds at least one line, so
                                      // FirstOrDefault returns that line here.
                                      VType = y.Key.VType,
                                      VName = y.Key.VName,
                                      InvNo = y.Key.InvNo,
                                      InvDate = y.Key.InvDate,
                                      CustomerVendor = y.Key.CustomerVendor,
                                      InvValue = Convert.ToDecimal(y.Key.InvValue),
                                      TaxableValue = Convert.ToDecimal(y.Sum(z => z.TaxableValue)),
                                      CGST = Convert.ToDecimal(y.Sum(z => z.CGSTAmount)),
                                      SGST = Convert.ToDecimal(y.Sum(z => z.SGSTAmount)),
                                      IGST = Convert.ToDecimal(y.Sum(z => z.IGSTAmount)),
                                      BusinessType = y.Key.BusinessType,
                                      Action = y.FirstOrDefault().Action,
                                      Filing = y.FirstOrDefault().Filing
                                  });

                return listData;
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown with its original stack trace, so callers
                // still receive the exception.
                ExceptionLogger.LogError(ex);
                throw;
            }

        }

        /// <summary>
        /// Copies each row into a new GSTR2Report, one output per input and in the same order, with
        /// Cess forced to zero. BillNo, GSTIN, Rate and TypeofPurchase are not copied and keep
        /// their defaults.
        /// </summary>
        public List<GSTR2Report> GSTAnx2CDNSQuery(List<GSTR2Report> Invoice)
        {
            List<GSTR2Report> listData = new List<GSTR2Report>();

            listData.AddRange(from x in Invoice
                              select new GSTR2Report()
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
                                  Cess = decimal.Zero,
                                  BusinessType = x.BusinessType,
                                  Action = x.Action,
                                  Filing = x.Filing
                              });

            return listData;

        }

        /// <summary>
        /// Groups like GSTAnx2B2BSBL but adds BillNo, BillDate and GSTIN to the key, so lines with
        /// the same invoice number but a different bill or GSTIN are kept apart. Each line's
        /// amounts, Cess included, are converted to double before they are summed. TypeofPurchase,
        /// Action and Filing come from the group's first line.
        /// </summary>
        public List<B2BIMPRCMInvoices> GSTAnx2B2B_IMP_RCM_Process(List<GSTR2Report> Invoice)
        {
            List<B2BIMPRCMInvoices> listData = new List<B2BIMPRCMInvoices>();
            try
            {
                listData.AddRange(from x in Invoice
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
                                      VType = y.Key.VType,
                                      VName = y.Key.VName,
                                      InvNo = y.Key.InvNo,
                                      InvDate = y.Key.InvDate,
                                      BillNo = y.Key.BillNo,
                                      BillDate = y.Key.BillDate,
                                      GSTIN = y.Key.GSTIN,
                                      CustomerVendor = y.Key.CustomerVendor,
                                      InvValue = Convert.ToDouble(y.Key.InvValue),
                                      TaxableValue = y.Sum(z => Convert.ToDouble(z.TaxableValue)),
                                      CGST = y.Sum(z => Convert.ToDouble(z.CGST)),
                                      SGST = y.Sum(z => Convert.ToDouble(z.SGST)),
                                      IGST = y.Sum(z => Convert.ToDouble(z.IGST)),
                                      Cess = y.Sum(z => Convert.ToDouble(z.Cess)),
                                      BusinessType = y.Key.BusinessType,
                                      TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                                      Action = y.FirstOrDefault().Action,
                                      Filing = y.FirstOrDefault().Filing
                                  });

                return listData;
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so the exception reaches the caller after it is recorded.
                ExceptionLogger.LogError(ex);
                throw;
            }

        }

        /// <summary>
        /// Maps each grouped invoice back to a GSTR2Report, converting its double amounts to
        /// decimal, so the result can go on to the other report queries. Convert.ToDecimal throws
        /// OverflowException for a double that is NaN, infinite or outside the decimal range. Rate
        /// is not carried across and keeps its default.
        /// </summary>
        public List<GSTR2Report> GSTAnx2B2B_IMP_RCM_Query(List<B2BIMPRCMInvoices> Invoice)
        {
            List<GSTR2Report> listData = new List<GSTR2Report>();

            listData.AddRange(from x in Invoice
                              select new GSTR2Report()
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
                              });

            return listData;

        }

        /// <summary>
        /// Copies each row one-for-one and includes Rate and TypeofPurchase. Action and Filing are
        /// not copied, so they keep their defaults in the result.
        /// </summary>
        public List<GSTR2Report> GSTAnx2B2BSRCMSQuery(List<GSTR2Report> Invoice)
        {
            List<GSTR2Report> listData = new List<GSTR2Report>();

            listData.AddRange(from x in Invoice
                              select new GSTR2Report()
                              {
                                  VType = x.VType,
                                  VName = x.VName,
                                  BillNo = x.BillNo,
                                  BillDate = x.BillDate,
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
                                  TypeofPurchase = x.TypeofPurchase
                              });

            return listData;

        }

        /// <summary>
        /// Reduces each invoice to the lines at a single chosen rate and then groups those lines.
        /// The chosen rate is the highest rate on the invoice when it is above zero, and otherwise
        /// the lowest. For example, an invoice with lines at 5 and 12 yields one row at 12 with
        /// only the 12 line's amounts, and the 5 line is dropped entirely.
        /// </summary>
        public List<GSTR2Report> GSTAnx2B2BSQuery(List<GSTR2Report> Invoice)
        {
            List<GSTR2Report> listData = new List<GSTR2Report>();
            // Holds one entry per invoice key, with its chosen Rate filled in by the ForEach
            // below.
            List<GSTR2Report> SelfInvoice = new List<GSTR2Report>();

            // BillNo is part of this key, but the rate lookups and the match below ignore it.
            // Entries that differ only in BillNo therefore get the same rate and match the same
            // lines.
            SelfInvoice.AddRange(from x in Invoice
                                 group x by new { x.InvNo, x.VType, x.BillNo, x.GSTIN } into y

                                 select new GSTR2Report()
                                 {
                                     VType = y.Key.VType,
                                     InvNo = y.Key.InvNo,
                                     BillNo = y.Key.BillNo,
                                     GSTIN = y.Key.GSTIN
                                 });

            SelfInvoice.ForEach(x =>
            {
                // The filter always matches at least the lines that formed this entry, so Max
                // never runs over an empty sequence.
                decimal maxRate = Invoice.Where(z => z.GSTIN == x.GSTIN && z.InvNo == x.InvNo && z.VType == x.VType).Max(z => z.Rate);
                // The minimum is used only when the maximum is zero or below. If all rates are
                // zero, both give zero and only the zero-rate lines are kept.
                x.Rate = maxRate > 0 ? maxRate :
                Invoice.Where(z => z.GSTIN == x.GSTIN && z.InvNo == x.InvNo && z.VType == x.VType).Min(z => z.Rate);
            }

            );

            // A line is kept only if some entry has the same GSTIN, InvNo, VType and the chosen
            // Rate. This scans SelfInvoice once for every line. Because GroupBy keeps groups in
            // the order their first line appears, sorting first puts the output in GSTIN, InvNo,
            // Rate order.
            listData.AddRange(from x in Invoice
                              where SelfInvoice.Any(s => s.GSTIN == x.GSTIN && s.InvNo == x.InvNo && s.VType == x.VType && s.Rate == x.Rate)
                              orderby x.GSTIN, x.InvNo, x.Rate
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
                                  x.BusinessType,
                                  x.Rate
                              } into y
                              select new GSTR2Report()
                              {
                                  // Rate is part of the key, so every output row carries the
                                  // single rate selected for its invoice. TypeofPurchase comes
                                  // from the group's first line.
                                  VType = y.Key.VType,
                                  VName = y.Key.VName,
                                  InvNo = y.Key.InvNo,
                                  InvDate = y.Key.InvDate,
                                  BillNo = y.Key.BillNo,
                                  BillDate = y.Key.BillDate,
                                  GSTIN = y.Key.GSTIN,
                                  CustomerVendor = y.Key.CustomerVendor,
                                  InvValue = y.Key.InvValue,
                                  TaxableValue = y.Sum(z => z.TaxableValue),
                                  CGST = y.Sum(z => z.CGST),
                                  SGST = y.Sum(z => z.SGST),
                                  IGST = y.Sum(z => z.IGST),
                                  Cess = y.Sum(z => z.Cess),
                                  BusinessType = y.Key.BusinessType,
                                  Rate = y.Key.Rate,
                                  TypeofPurchase = y.FirstOrDefault().TypeofPurchase
                              });

            return listData;

        }
    }

}
