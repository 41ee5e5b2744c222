/*
 * Turns B2CS sales rows into GSTR-1 summary data: one method nets credit notes against sales, and
 * the other writes the filtered rows to a JSON file. UpdatedNegativeTransactions groups rows by
 * type, e-commerce TIN, date, rate, place of supply, business type and document, then makes
 * credit-note totals negative and relabels every group as B2CS. JSONGSTR1B2CS loads the rows for a
 * date range through ClraSyncBl and maps them to B2CSJs records. It trims and sorts those records,
 * wraps them with the company's profile details and serializes them to a file named after the
 * GSTIN. The two methods share no state and can be called in any order.
 */
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema.Models;
using TelsaRix.Schema.Models.GSTR1;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.Transactions.Web;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Web;
using System.Web.UI;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        /// <summary>
        /// Returns the input collapsed to one row per grouping key, with credit-note amounts
        /// negated and every row relabelled B2CS, so that callers can sum the rows directly.
        /// </summary>
        public IEnumerable<GridB2CSInvoices> UpdatedNegativeTransactions(IEnumerable<GridB2CSInvoices> iEnumerable)
        {
            // A null input returns a new empty list rather than throwing.
            if (iEnumerable == null || iEnumerable.Count() < 0)
            {
                iEnumerable = new List<GridB2CSInvoices>();
                return iEnumerable;
            }
            // The first grouping sums the taxable value and each tax over rows that share all
            // seven key fields, keeping sales, debit notes and credit notes apart because Document
            // is part of the key.
            List<GridB2CSInvoices> ss = iEnumerable.GroupBy(x => new { x.Type, x.EcomTIN, x.InvDate, x.Rate, x.PlaceofSupply, x.BusinessType, x.Document }).Select(y => new GridB2CSInvoices()
            {
                Type = Convert.ToString(y.Key.Type),
                EcomTIN = Convert.ToString(y.Key.EcomTIN),
                InvDate = y.Key.InvDate.ToString(),
                Rate = Convert.ToDouble(y.Key.Rate),
                PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                TaxableValue = y.Sum(z => z.TaxableValue),
                IGST = y.Sum(z => z.IGST),
                CGST = y.Sum(z => z.CGST),
                SGST = y.Sum(z => z.SGST),
                Cess = y.Sum(z => z.Cess),
                BusinessType = Convert.ToString(y.Key.BusinessType),
                Document = Convert.ToString(y.Key.Document)
            }).ToList();
            // Only the sign of the amounts changes here; Rate is never negated. For example, a
            // CN-Sales group with taxable value 200 and CGST 18 becomes -200 and -18, while
            // DN-Sales and any other document keep their values.
            ss.ToList().ForEach(x =>
            {
                if (x.Document == "DN-Sales")
                {
                    x.TaxableValue = Convert.ToDouble(x.TaxableValue);
                    x.Rate = Convert.ToDouble(x.Rate);
                    x.CGST = Convert.ToDouble(x.CGST);
                    x.SGST = Convert.ToDouble(x.SGST);
                    x.IGST = Convert.ToDouble(x.IGST);
                    x.Cess = Convert.ToDouble(x.Cess);
                }
                else if (x.Document == "CN-Sales")
                {
                    x.TaxableValue = Convert.ToDouble(x.TaxableValue) * -1;
                    x.Rate = Convert.ToDouble(x.Rate);
                    x.CGST = Convert.ToDouble(x.CGST) * -1;
                    x.SGST = Convert.ToDouble(x.SGST) * -1;
                    x.IGST = Convert.ToDouble(x.IGST) * -1;
                    x.Cess = Convert.ToDouble(x.Cess) * -1;
                }
            });
            // Setting BusinessType and Document to the same value on every row removes the
            // document distinction, so rows that differed only by document now share a grouping
            // key.
            ss = ss.Select(x => new GridB2CSInvoices()
            {
                EcomTIN = x.EcomTIN,
                Type = x.Type,
                InvDate = x.InvDate,
                InvValue = x.InvValue,
                TaxableValue = x.TaxableValue,
                Rate = x.Rate,
                CGST = x.CGST,
                SGST = x.SGST,
                IGST = x.IGST,
                Cess = x.Cess,
                PlaceofSupply = x.PlaceofSupply,
                BusinessType = "B2CS",
                Document = "B2CS"
            }).ToList();

            // The second grouping adds the signed rows under the shared key, so a sale of 1000
            // with CGST 90 and the credit note above net to 800 and 72. InvValue is not set in
            // this projection, and the Where clause filters on it.
            List<GridB2CSInvoices> obj = ss.GroupBy(x => new { x.Type, x.EcomTIN, x.InvDate, x.Rate, x.PlaceofSupply, x.BusinessType, x.Document }).Select(y => new GridB2CSInvoices()
            {
                Type = Convert.ToString(y.Key.Type),
                EcomTIN = Convert.ToString(y.Key.EcomTIN),
                InvDate = y.Key.InvDate.ToString(),
                Rate = Convert.ToDouble(y.Key.Rate),
                PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                TaxableValue = y.Sum(z => z.TaxableValue),
                IGST = y.Sum(z => z.IGST),
                CGST = y.Sum(z => z.CGST),
                SGST = y.Sum(z => z.SGST),
                Cess = y.Sum(z => z.Cess),
                BusinessType = Convert.ToString(y.Key.BusinessType),
                Document = Convert.ToString(y.Key.Document)
            }).Where(x => x.InvValue != 0).OrderBy(x => x.InvDate).ToList();
            List<GSTR1Report> obj1 = obj.Select(z => new GSTR1Report()
            {
                InvDate = z.InvDate,
                Rate = z.Rate,
                InvValue = z.InvValue,
                TaxableValue = z.TaxableValue,
                CGST = z.CGST,
                SGST = z.SGST,
                IGST = z.IGST,
                Cess = z.Cess,
                PlaceofSupply = z.PlaceofSupply,
                BusinessType = z.BusinessType,
                EcomTIN = z.EcomTIN

            }).ToList();
            DataTable dtdd = ToDataTable(obj1);

            List<GridB2CSInvoices> obg = obj.Where(x => x.InvValue != 0).OrderBy(x => x.InvDate).ToList();
            List<GSTR1Report> obgReport = obg.Select(z => new GSTR1Report()
            {
                InvDate = z.InvDate,
                InvValue = z.InvValue,
                TaxableValue = z.TaxableValue,
                CGST = z.CGST,
                SGST = z.SGST,
                IGST = z.IGST,
                Cess = z.Cess,
                PlaceofSupply = z.PlaceofSupply,
                BusinessType = z.BusinessType,
                EcomTIN = z.EcomTIN
            }).ToList();
            DataTable dt = ToDataTable(obgReport);
            dtdd.Merge(dt);
            // The caller receives ss, the relabelled list from the first grouping, and not the
            // netted groups. Credit notes therefore come back as separate negative rows.
            return ss;
        }

        /// <summary>
        /// Builds the B2CS section for the period and writes it to a file under the profile's
        /// GSTR-1 JSON folder. It returns nothing, and no file is written when the GSTIN check
        /// fails.
        /// </summary>
        public void JSONGSTR1B2CS(DateTime FromDate, DateTime ToDate, UserProfile Profile)
        {
            ClraSyncBl CSClassic = new ClraSyncBl();
            B2BB2CEXPGridSyncSales objGridB2CSInvoices = CSClassic.GetGSTR1B2CSInvoices(FromDate, ToDate, null);
            List<GridB2CSInvoices> CumGridList = objGridB2CSInvoices.gSTR1B2CsInvoices.ToList();

            // Rows whose CGST, SGST and IGST are all zero are left out.
            List<B2CSJs> UserInput = CumGridList.Where(x => !(x.CGST == 0 && x.SGST == 0 && x.IGST == 0)).Select(x => new B2CSJs
            {
                typ = x.Type,
                etin = x.EcomTIN,
                pos = x.POSCode,
                rt = Convert.ToDecimal(x.Rate),
                txval = Convert.ToDecimal(x.TaxableValue),
                camt = Convert.ToDecimal(x.CGST),
                samt = Convert.ToDecimal(x.SGST),
                iamt = Convert.ToDecimal(x.IGST),
                csamt = Convert.ToDecimal(x.Cess)
            }).ToList();

            // For example, a pos value of " 07 abc " is trimmed to "07 abc" and cut to "07".
            // Values of two characters or fewer, and blank values, stay as they are.
            UserInput.ForEach(x =>
            {
                if (!string.IsNullOrWhiteSpace(x.pos) && x.pos.Trim().Length > 2)
                {
                    x.pos = x.pos.Trim().Remove(2);
                }
            });

            // The order is highest rate first, then place of supply, then the key that PadNumbers
            // returns for the type.
            UserInput = UserInput.OrderByDescending(x => x.rt).ThenBy(x => x.pos).ThenBy(x => PadNumbers(x.typ)).ToList();

            // DatePattern records the build time down to hundredths of a second, and both dates
            // use the view date format from BaseConstants.
            B2BB2CEXPInvoiceAmendFile response = new B2BB2CEXPInvoiceAmendFile
            {
                RefundVoucher = false,
                SortBy = "B2CS",
                DatePattern = System.DateTime.Now.ToString("yyMMddHHmmssff"),
                CompanyName = Profile.Name,
                CompanyCode = Profile.CompCode,
                GSTIN = Profile.ProfileInfo.GSTNNo,
                FromDate = FromDate.ToString(BaseConstants.VIEWSTATS_DATE_FORMAT),
                ToDate = ToDate.ToString(BaseConstants.VIEWSTATS_DATE_FORMAT),
                B2CSInvoices = UserInput
            };
            // The file is only written when the GSTIN has exactly 15 characters. Otherwise the
            // method returns without an error or any output.
            if (response.GSTIN != null && response.GSTIN.Length == 15)
            {
                // Null properties, such as a missing etin, are left out of the JSON entirely
                // instead of being written as null.
                string JsonFile = JsonConvert.SerializeObject(response, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                // The folder path is joined without a separator, so it must end with one.
                System.IO.File.WriteAllText(Profile.GSTR1JSONFOLDERPATH + string.Concat(Convert.ToString(response.GSTIN), "_GSTR1B2CS_", DateTime.Now.ToString("yyMMddHHmmssff"), ".json"), JsonFile);
            }
        }
    }
}
