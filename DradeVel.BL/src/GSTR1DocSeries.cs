using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The documents-issued section's series that the GSTR-1 screen (015's grdMainGSTR1.SaveJson), the
    /// offline export (GSTR1OfflineBooks: the window and the web) and 016's web GSTR-1 count (here, not in
    /// the screen, so that the web part, which loads no WPF class, counts them alike).
    /// </summary>
    public static class GSTR1DocSeries
    {
        /// <summary>
        /// The natures of document of the documents-issued section in the order of its numbers
        /// (doc_num 1 to 12), the order 016's web GSTR-1 lists them in.
        /// </summary>
        private static readonly string[] DocNatures =
        {
            "Invoices for outward supply",
            "Invoices for inward supply from unregistered person",
            "Revised Invoice",
            "Debit Note",
            "Credit Note",
            "Receipt Voucher",
            "Payment Voucher",
            "Refund Voucher",
            "Delivery Challan for job work",
            "Delivery Challan for supply on approval",
            "Delivery Challan in case of liquid gas",
            "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)"
        };

        /// <summary>
        /// The section number of a nature of document; null for a nature the section does not list.
        /// </summary>
        public static string GetDocNum(string sNatureofDocument)
        {
            int iIndex = Array.IndexOf(DocNatures, sNatureofDocument);
            return iIndex < 0 ? null : (iIndex + 1).ToString();
        }

        /// <summary>
        /// The prefix of a document number's series: the number without its closing digits
        /// ("INV/0012" gives "INV/"); a number of digits only has none.
        /// </summary>
        public static string GetAlphaNumericPrefix(string sVoucherNo)
        {
            if (string.IsNullOrEmpty(sVoucherNo))
            {
                return string.Empty;
            }
            return sVoucherNo.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
        }

        /// <summary>
        /// One document range per series of the given documents, as the screen's own invoice
        /// series are made: the numbers that start with the series' prefix and are digits after it,
        /// in order, from the first to the last, counted once each; the suspended ones are the
        /// cancelled.
        /// </summary>
        public static List<ExcelDocs> GetVoucherPrefixDocs(List<ExcelDocsCount> lstDocs, string sNatureofDocument)
        {
            List<ExcelDocs> lstExcelDocs = new List<ExcelDocs>();
            List<string> lstVoucherPrefix = lstDocs.Select(x => GetAlphaNumericPrefix(x.VoucherNo)).Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList();
            foreach (string sPrefix in lstVoucherPrefix)
            {
                List<ExcelDocsCount> lstByPref = lstDocs.Where(x => x.VoucherNo.StartsWith(sPrefix) && x.VoucherNo.Substring(sPrefix.Length).All(char.IsNumber)).OrderBy(x => x.VoucherNo).ToList();
                if (lstByPref.Count > 0)
                {
                    lstExcelDocs.Add(new ExcelDocs()
                    {
                        NatureofDocument = sNatureofDocument,
                        VoucherNoFrom = lstByPref[0].VoucherNo,
                        VoucherNoTo = lstByPref[lstByPref.Count - 1].VoucherNo,
                        TotalVouchers = lstByPref.Select(x => x.VoucherNo).Distinct().Count(),
                        CancelledVouchers = lstByPref.Where(w => w.SuspendedDoc == 1).Select(x => x.VoucherNo).Distinct().Count()
                    });
                }
            }
            return lstExcelDocs;
        }
    }
}
