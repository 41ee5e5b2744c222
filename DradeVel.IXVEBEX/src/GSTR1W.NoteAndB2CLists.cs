/*
 * Aggregates line-level transaction rows into rows for GSTR-1 report grids. Rows from
 * lstCDNURTransactions are grouped into one row per note and rate, or into place-of-supply and
 * rate summaries. Rows from lstTransactionsSchema with invoice type 3 are screened down to
 * invoices whose computed total is at most 250000, and those rows are tagged B2CL. Each builder
 * groups with LINQ, summing taxable value and tax amounts and carrying descriptive fields through
 * the group key, and the Get converters reshape the results into GSTR1Report or GridB2CSInvoices
 * rows. When the company's RoundOff setting is 2, the CDNUR paths move each invoice value to a
 * whole number. Most methods return null rather than an empty list when their source is null or
 * empty.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        #region Methods

        /// <summary>
        /// Builds one row per note and rate from lstCDNURTransactions, sorted newest first. Tax
        /// columns are summed, GSTIN and ReverseCharge are blank, and BusinessType is fixed to
        /// "CDNUR". Invoice values are rounded when the company RoundOff setting is 2.
        /// </summary>
        private List<CDNRCDNURInvoices> CDNURList()
        {
            // Stays null when the source list is null or empty, so callers must handle null and
            // not only an empty list.
            List<CDNRCDNURInvoices> srcdnurList = null;

            if (lstCDNURTransactions != null)
            {
                if (lstCDNURTransactions.Count > 0)
                {
                    srcdnurList = new List<CDNRCDNURInvoices>();
                    // Rate is in the key but is not written to the output, so a note whose lines
                    // carry two rates gives two rows with the same InvNo. Each of those rows
                    // repeats the InvValue taken from the key, while TaxableValue and the taxes
                    // are summed only over the lines at that rate. Any other key field that
                    // differs between lines of one note, such as Narration, also splits the note
                    // into separate rows.
                    var lst = lstCDNURTransactions.GroupBy(x => new
                    {
                        x.VType,
                        x.VName,
                        x.InvNo,
                        x.InvDate,
                        x.CustomerVendor,
                        x.URType,
                        x.Rate,
                        x.InvValue,
                        x.PlaceofSupply,
                        x.Document,
                        x.EcomTIN,
                        x.IsRegOriginnal,
                        x.SalesPurAccount,
                        x.Narration

                    }).Select(y => new CDNRCDNURInvoices
                    {
                        VType = y.Key.VType,
                        VName = y.Key.VName,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        GSTIN = "",
                        URType = y.Key.URType,
                        InvValue = y.Key.InvValue,
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        CustomerVendor = y.Key.CustomerVendor,
                        BusinessType = "CDNUR",
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        IGST = y.Sum(z => z.IGST),
                        Cess = y.Sum(z => z.Cess),
                        SalesPurAccount = y.Key.SalesPurAccount,
                        PlaceofSupply = y.Key.PlaceofSupply,
                        ReverseCharge = "",
                        Document = y.Key.Document,
                        EcomTIN = y.Key.EcomTIN,
                        IsRegOriginnal = y.Key.IsRegOriginnal,
                        Narration = y.Key.Narration
                    });
                    // Copies each grouped result into a new CDNRCDNURInvoices and materializes the
                    // list, so the rounding pass below changes these objects. The order is InvDate
                    // descending, then VType descending, then PadNumbers(InvNo) descending, so
                    // invoice numbers are compared after padding rather than as raw strings.
                    srcdnurList = lst.Select(x => new CDNRCDNURInvoices()
                    {
                        VType = x.VType,
                        VName = x.VName,
                        InvNo = x.InvNo,
                        InvDate = x.InvDate,
                        GSTIN = x.GSTIN,
                        CustomerVendor = x.CustomerVendor,
                        SalesPurAccount = x.SalesPurAccount,
                        InvValue = x.InvValue,
                        TaxableValue = x.TaxableValue,
                        CGST = x.CGST,
                        SGST = x.SGST,
                        IGST = x.IGST,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = x.BusinessType,
                        URType = x.URType,
                        ReverseCharge = x.ReverseCharge,
                        Document = x.Document,
                        EcomTIN = x.EcomTIN,
                        IsRegOriginnal = x.IsRegOriginnal,
                        Narration = x.Narration
                    }).OrderByDescending(x => x.InvDate).ThenByDescending(x => x.VType).ThenByDescending(x => PadNumbers(x.InvNo)).ToList();

                    // Setting 2 of the company's RoundOff option rounds each row's invoice value
                    // to a whole number. With any other value the amounts stay exactly as summed.
                    if (objGSTR1IXVEBEX.objCompany.RoundOff == 2)
                    {
                        srcdnurList.ForEach(x =>
                        {
                            // Only values whose string form contains a period reach the
                            // adjustment, so whole numbers are left alone.
                            if (x.InvValue.ToString().IndexOf(".") > -1)
                            {
                                // Convert.ToInt32 rounds to the nearest integer and throws
                                // OverflowException outside the Int32 range. A non-zero difference
                                // here means the value has a fractional part.
                                if ((x.InvValue - Convert.ToInt32(x.InvValue)) != 0)
                                {
                                    // d is the fractional part in hundredths, rounded to 10 places
                                    // to absorb floating-point noise. For example, 1234.60 gives
                                    // floor 1234, d = 60 and d1 = 40.
                                    var d = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
                                    var d1 = 100 - d;
                                    // d1 <= 50 means the fraction is 0.50 or more, so the value is
                                    // rounded up. For 1234.60, d1 = 40, and 1234.60 + 0.40 =
                                    // 1235.00. Exactly .50 gives d1 = 50 and is also rounded up.
                                    if (d1 <= 50)
                                    {
                                        // TaxableValue moves by the same amount as InvValue, so
                                        // the rounding difference is absorbed into the taxable
                                        // value and the tax columns stay unchanged.
                                        x.TaxableValue = x.TaxableValue + (Convert.ToDouble(d1) / 100);
                                        x.InvValue = x.InvValue + (Convert.ToDouble(d1) / 100);
                                    }
                                    else
                                    {
                                        // A fraction below 0.50 is dropped. For 1234.30, d = 30
                                        // and d1 = 70, so 0.30 is subtracted from both values,
                                        // giving an invoice value of 1234.00.
                                        x.TaxableValue = x.TaxableValue - (Convert.ToDouble(d) / 100);
                                        x.InvValue = x.InvValue - (Convert.ToDouble(d) / 100);
                                    }
                                }
                            }
                        });
                    }

                }
            }
            // Holds null when there was no source data, and otherwise the sorted and possibly
            // rounded rows.
            return srcdnurList;
        }
        /// <summary>
        /// Same grouping as CDNURList, but the previous invoice number, date and GSTIN are carried
        /// for amended notes. The result is neither re-sorted nor rounded, so it keeps the
        /// grouping's first-seen order and exact sums.
        /// </summary>
        private List<CDNRCDNURInvoices> CDNURList_Amended()
        {
            List<CDNRCDNURInvoices> srcdnurList = null;

            if (lstCDNURTransactions != null)
            {
                if (lstCDNURTransactions.Count > 0)
                {
                    srcdnurList = new List<CDNRCDNURInvoices>();
                    // The previous-invoice fields are part of the key, so lines of one note that
                    // differ in them become separate rows, each repeating the key's InvValue.
                    var lst = lstCDNURTransactions.GroupBy(x => new
                    {
                        x.VType,
                        x.VName,
                        x.InvNo,
                        x.InvDate,
                        x.CustomerVendor,
                        x.URType,
                        x.Rate,
                        x.InvValue,
                        x.PlaceofSupply,
                        x.Document,
                        x.EcomTIN,
                        x.IsRegOriginnal,
                        x.SalesPurAccount,
                        x.PrvInvoiceNo,
                        x.PrvInvoiceDate,
                        x.PrvGSTIN,
                        x.Narration


                    }).Select(y => new CDNRCDNURInvoices
                    {
                        VType = y.Key.VType,
                        VName = y.Key.VName,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        GSTIN = "",
                        URType = y.Key.URType,
                        InvValue = y.Key.InvValue,
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        CustomerVendor = y.Key.CustomerVendor,
                        BusinessType = "CDNUR",
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        IGST = y.Sum(z => z.IGST),
                        Cess = y.Sum(z => z.Cess),
                        SalesPurAccount = y.Key.SalesPurAccount,
                        PlaceofSupply = y.Key.PlaceofSupply,
                        ReverseCharge = "",
                        Document = y.Key.Document,
                        EcomTIN = y.Key.EcomTIN,
                        IsRegOriginnal = y.Key.IsRegOriginnal,
                        PrvInvoiceNo = y.Key.PrvInvoiceNo,
                        PrvInvoiceDate = y.Key.PrvInvoiceDate,
                        PrvGSTIN = y.Key.PrvGSTIN,
                        Narration = y.Key.Narration
                    });
                    // Returns null for a null or empty source. Otherwise the list holds one row
                    // per distinct key.
                    srcdnurList = lst.ToList();
                }
            }
            return srcdnurList;
        }
        /// <summary>
        /// Converts each CDNRCDNURInvoices entry one-to-one into a GSTR1Report row with no grouping
        /// or de-duplication, then applies the RoundOff 2 adjustment and the standard descending
        /// sort. Returns null for a null or empty input.
        /// </summary>
        private List<GSTR1Report> GetDistinctList(List<CDNRCDNURInvoices> glist)
        {
            List<GSTR1Report> gDistList = null;

            if (glist != null)
            {
                if (glist.Count() > 0)
                {
                    gDistList = new List<GSTR1Report>();

                    // Only the fields listed here are carried over. URType, IsRegOriginnal and
                    // Narration do not reach the report row, and CGST, SGST and IGST keep their
                    // names.
                    glist.ForEach(x =>
                    {
                        GSTR1Report gobj = new GSTR1Report();
                        gobj.VType = x.VType;
                        gobj.VName = x.VName;
                        gobj.InvNo = x.InvNo;
                        gobj.InvDate = x.InvDate;
                        gobj.GSTIN = x.GSTIN;
                        gobj.CustomerVendor = x.CustomerVendor;
                        gobj.SalesPurAccount = x.SalesPurAccount;
                        gobj.InvValue = x.InvValue;
                        gobj.TaxableValue = x.TaxableValue;
                        gobj.CGST = x.CGST;
                        gobj.SGST = x.SGST;
                        gobj.IGST = x.IGST;
                        gobj.Cess = x.Cess;
                        gobj.PlaceofSupply = x.PlaceofSupply;
                        gobj.BusinessType = x.BusinessType;
                        gobj.ReverseCharge = x.ReverseCharge;
                        gobj.Document = x.Document;
                        gobj.EcomTIN = x.EcomTIN;

                        gDistList.Add(gobj);
                    });


                    // Uses the same rounding rule as CDNURList: a fraction of .50 or more is
                    // rounded up, a smaller fraction is rounded down, and TaxableValue moves by
                    // the same amount. An input already rounded by CDNURList normally has a whole
                    // InvValue, so this pass leaves it unchanged.
                    if (objGSTR1IXVEBEX.objCompany.RoundOff == 2)
                    {
                        gDistList.ForEach(x =>
                        {
                            if (x.InvValue.ToString().IndexOf(".") > -1)
                            {
                                if ((x.InvValue - Convert.ToInt32(x.InvValue)) != 0)
                                {
                                    var d = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
                                    var d1 = 100 - d;
                                    if (d1 <= 50)
                                    {
                                        x.TaxableValue = x.TaxableValue + (Convert.ToDouble(d1) / 100);
                                        x.InvValue = x.InvValue + (Convert.ToDouble(d1) / 100);
                                    }
                                    else
                                    {
                                        x.TaxableValue = x.TaxableValue - (Convert.ToDouble(d) / 100);
                                        x.InvValue = x.InvValue - (Convert.ToDouble(d) / 100);
                                    }
                                }
                            }
                        });
                    }

                    // Sorting after rounding is harmless because none of the sort keys (InvDate,
                    // VType, padded InvNo) depend on the amounts.
                    gDistList = gDistList.OrderByDescending(x => x.InvDate).ThenByDescending(x => x.VType).ThenByDescending(x => PadNumbers(x.InvNo)).ToList();
                }
            }

            return gDistList;
        }
        /// <summary>
        /// Same as GetDistinctList, and it also copies IsRegOriginnal and the previous invoice
        /// number, date and GSTIN for amendment rows. Returns null for a null or empty input.
        /// </summary>
        private List<GSTR1Report> GetDistinctList_Amend(List<CDNRCDNURInvoices> glist)
        {
            List<GSTR1Report> gDistList = null;

            if (glist != null)
            {
                if (glist.Count() > 0)
                {
                    gDistList = new List<GSTR1Report>();

                    glist.ForEach(x =>
                    {
                        GSTR1Report gobj = new GSTR1Report();
                        gobj.VType = x.VType;
                        gobj.VName = x.VName;
                        gobj.InvNo = x.InvNo;
                        gobj.InvDate = x.InvDate;
                        gobj.GSTIN = x.GSTIN;
                        gobj.CustomerVendor = x.CustomerVendor;
                        gobj.SalesPurAccount = x.SalesPurAccount;
                        gobj.InvValue = x.InvValue;
                        gobj.TaxableValue = x.TaxableValue;
                        gobj.CGST = x.CGST;
                        gobj.SGST = x.SGST;
                        gobj.IGST = x.IGST;
                        gobj.Cess = x.Cess;
                        gobj.PlaceofSupply = x.PlaceofSupply;
                        gobj.BusinessType = x.BusinessType;
                        gobj.ReverseCharge = x.ReverseCharge;
                        gobj.Document = x.Document;
                        gobj.EcomTIN = x.EcomTIN;
                        // These four amendment fields are the only difference from
                        // GetDistinctList. Rounding and sorting follow the same rules.
                        gobj.IsRegOriginnal = x.IsRegOriginnal;
                        gobj.PrvInvoiceNo = x.PrvInvoiceNo;
                        gobj.PrvInvoiceDate = x.PrvInvoiceDate;
                        gobj.PrvGSTIN = x.PrvGSTIN;

                        gDistList.Add(gobj);
                    });


                    // Applies the same rounding as CDNURList when RoundOff is 2. A .50 fraction or
                    // more goes up and less goes down, with TaxableValue shifted by the same
                    // amount.
                    if (objGSTR1IXVEBEX.objCompany.RoundOff == 2)
                    {
                        gDistList.ForEach(x =>
                        {
                            if (x.InvValue.ToString().IndexOf(".") > -1)
                            {
                                if ((x.InvValue - Convert.ToInt32(x.InvValue)) != 0)
                                {
                                    var d = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
                                    var d1 = 100 - d;
                                    if (d1 <= 50)
                                    {
                                        x.TaxableValue = x.TaxableValue + (Convert.ToDouble(d1) / 100);
                                        x.InvValue = x.InvValue + (Convert.ToDouble(d1) / 100);
                                    }
                                    else
                                    {
                                        x.TaxableValue = x.TaxableValue - (Convert.ToDouble(d) / 100);
                                        x.InvValue = x.InvValue - (Convert.ToDouble(d) / 100);
                                    }
                                }
                            }
                        });
                    }

                    gDistList = gDistList.OrderByDescending(x => x.InvDate).ThenByDescending(x => x.VType).ThenByDescending(x => PadNumbers(x.InvNo)).ToList();
                }
            }

            return gDistList;
        }
        /// <summary>
        /// Summarizes lstCDNURTransactions into grid rows per voucher type, invoice, date,
        /// e-commerce type, place of supply, rate, e-commerce TIN and document. Taxable value and
        /// taxes are summed within each row. Returns null when the source is null or empty, and the
        /// result is not sorted.
        /// </summary>
        private List<GridB2CSInvoices> B2CSList()
        {
            List<GridB2CSInvoices> lstGridB2CSInvoices = null;

            if (lstCDNURTransactions != null)
            {
                if (lstCDNURTransactions.Count > 0)
                {
                    lstGridB2CSInvoices = new List<GridB2CSInvoices>();
                    // Because InvNo and VType are in the key, separate invoices never merge. Only
                    // lines of one invoice that share the rate and the other keys are combined.
                    var lst = lstCDNURTransactions.GroupBy(x => new
                    {
                        x.VType,
                        x.InvNo,
                        x.InvDate,
                        x.EcomType,
                        x.PlaceofSupply,
                        x.Rate,
                        x.EcomTIN,
                        x.Document

                    }).Select(y => new GridB2CSInvoices
                    {
                        VType = y.Key.VType,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                        Rate = y.Key.Rate,
                        Type = y.Key.EcomType,
                        EcomTIN = y.Key.EcomTIN,
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        IGST = y.Sum(z => z.IGST),
                        Cess = y.Sum(z => z.Cess),
                        Document = Convert.ToString(y.Key.Document)

                    });
                    lstGridB2CSInvoices = lst.ToList();
                }
            }
            return lstGridB2CSInvoices;
        }
        /// <summary>
        /// Builds place-of-supply and rate summary rows from a caller-supplied list. Unlike the
        /// other builders, it checks only for null, so an empty input yields an empty list and not
        /// null.
        /// </summary>
        private List<GridB2CSInvoices> GetB2CSList(List<CDNRCDNURInvoices> glist)
        {
            List<GridB2CSInvoices> objGridB2CSInvoices = null;

            if (glist != null)
            {
                objGridB2CSInvoices = new List<GridB2CSInvoices>();

                // InvNo and VType are not in the key, so all invoices sharing a date, place of
                // supply, e-commerce type, rate, TIN and document merge into one row. RoundOff,
                // OtherCharges and Discount are summed with the taxes.
                var lst = glist.GroupBy(x => new
                {
                    x.InvDate,
                    x.PlaceofSupply,
                    x.EcomType,
                    x.Rate,
                    x.EcomTIN,
                    x.Document
                }).Select(y => new GridB2CSInvoices
                {
                    InvDate = y.Key.InvDate.ToString(),
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    Rate = Convert.ToDouble(y.Key.Rate),
                    RoundOff = y.Sum(z => z.RoundOff),
                    OtherCharges = y.Sum(z => z.OtherCharges),
                    Discount = y.Sum(z => z.Discount),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    IGST = y.Sum(z => z.IGST),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    Cess = y.Sum(z => z.Cess),
                    Type = Convert.ToString(y.Key.EcomType),
                    EcomTIN = y.Key.EcomTIN,
                    Document = Convert.ToString(y.Key.Document)
                });
                objGridB2CSInvoices = lst.ToList();
            }
            return objGridB2CSInvoices;
        }
        /// <summary>
        /// Applies the same summary grouping as GetB2CSList, without InvNo, to
        /// lstCDNURTransactions. It returns null when that field is null or empty.
        /// </summary>
        private List<GridB2CSInvoices> B2CSList_Amended()
        {
            List<GridB2CSInvoices> lstGridB2CSInvoices = null;

            if (lstCDNURTransactions != null)
            {
                if (lstCDNURTransactions.Count > 0)
                {
                    // Invoices that share a date, place of supply, e-commerce type, rate, TIN and
                    // document merge here too. RoundOff, OtherCharges and Discount are summed
                    // along with the taxes.
                    lstGridB2CSInvoices = new List<GridB2CSInvoices>();
                    var lst = lstCDNURTransactions.GroupBy(x => new
                    {
                        x.InvDate,
                        x.PlaceofSupply,
                        x.EcomType,
                        x.Rate,
                        x.EcomTIN,
                        x.Document

                    }).Select(y => new GridB2CSInvoices
                    {
                        InvDate = y.Key.InvDate.ToString(),
                        PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                        Rate = Convert.ToDouble(y.Key.Rate),
                        RoundOff = y.Sum(z => z.RoundOff),
                        OtherCharges = y.Sum(z => z.OtherCharges),
                        Discount = y.Sum(z => z.Discount),
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        IGST = y.Sum(z => z.IGST),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        Cess = y.Sum(z => z.Cess),
                        Type = Convert.ToString(y.Key.EcomType),
                        EcomTIN = y.Key.EcomTIN,
                        Document = Convert.ToString(y.Key.Document)

                    });
                    lstGridB2CSInvoices = lst.ToList();
                }
            }
            return lstGridB2CSInvoices;
        }
        /// <summary>
        /// Keeps rows whose iFilingStatus is 1, 2 or 3 and drops every other status, including 0.
        /// Returns null for a null or empty input, and otherwise a new list that may be empty.
        /// </summary>
        private List<B2BB2CEXPInvoices> GetActiveInvoices(List<B2BB2CEXPInvoices> lst)
        {
            List<B2BB2CEXPInvoices> lstactive = null;
            if (lst != null)
            {
                if (lst.Count > 0)
                {
                    lstactive = lst.Where(x => x.iFilingStatus == 1 || x.iFilingStatus == 2 || x.iFilingStatus == 3).ToList();
                }
            }
            return lstactive;
        }
        /// <summary>
        /// Returns rows whose iFilingStatus is exactly 0, which is the status GetActiveInvoices
        /// drops. A null or empty input gives null.
        /// </summary>
        private List<B2BB2CEXPInvoices> GetDeletedInvoices(List<B2BB2CEXPInvoices> lst)
        {
            List<B2BB2CEXPInvoices> lstactive = null;
            if (lst != null)
            {
                if (lst.Count > 0)
                {
                    lstactive = lst.Where(x => x.iFilingStatus == 0).ToList();
                }
            }
            return lstactive;
        }
        /// <summary>
        /// Selects invoice-type-3 rows from lstTransactionsSchema, keeps the active ones, totals
        /// each invoice, and retains only invoices whose total is at most 250000. The kept rows are
        /// grouped per invoice and rate, and Nil, Non-GST and Exempted rows are dropped from the
        /// output.
        /// </summary>
        private List<B2BB2CEXPInvoices> B2CLList()
        {
            List<B2BB2CEXPInvoices> lstB2CLInvoices = null;
            // Rows count as domestic when OrgCountry is empty, null or "India". IsRegistered must
            // be 1 or null. Zero-rate rows pass only when their ProductCategory is Nil, Non-GST or
            // Exempted, so those rows still count toward the invoice total.
            var lstB2CLSchema = lstTransactionsSchema.Where(x => x.InvoiceType == 3 && (x.IsRegistered == 1 || x.IsRegistered == null) && (x.OrgCountry == "" || x.OrgCountry == "India" || x.OrgCountry == null) && (x.Rate > 0 || x.ProductCategory == "Nil" || x.ProductCategory == "Non-GST" || x.ProductCategory == "Exempted")).ToList();
            if (lstB2CLSchema != null)
            {
                if (lstB2CLSchema.Count > 0)
                {

                    lstB2CLInvoices = new List<B2BB2CEXPInvoices>();
                    // The list is non-empty at this point, so GetActiveInvoices returns a list
                    // rather than null, though it may be empty if no row is active.
                    lstB2CLSchema = GetActiveInvoices(lstB2CLSchema);
                    // RoundOff, OtherCharges and Discount are invoice-level values repeated on
                    // each line, and keying on them adds each one once per invoice rather than
                    // once per line. For example, lines with taxable 100000 + 120000, IGST 18000 +
                    // 21600 and RoundOff 0.4 total 259600.4.
                    var lstG = lstB2CLSchema.GroupBy(y => new
                    {
                        y.InvNo,
                        y.VType,
                        y.RoundOff,
                        y.OtherCharges,
                        y.Discount
                    }).Select(y => new B2BB2CEXPInvoices
                    {
                        InvNo = y.Key.InvNo,
                        VType = y.Key.VType,
                        InvValue = y.Sum(z => (z.TaxableValue + z.IGSTAmount + z.CGSTAmount + z.SGSTAmount + z.Cess)) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)
                    });
                    // Invoices totalling more than 250000 are dropped. The 259600.4 example fails
                    // this test, while one line of 100000 with IGST 18000 (total 118000) passes.
                    var lstB2CLSchemaAmt = lstG.Select(x => new B2BB2CEXPInvoices()
                    {
                        InvNo = x.InvNo,
                        VType = x.VType,
                        InvValue = x.InvValue
                    }).Where(x => x.InvValue <= 250000)
                   .ToList();

                    // If no invoice passes, lstB2CLInvoices stays the empty list created above
                    // rather than null.
                    if (lstB2CLSchemaAmt != null)
                    {
                        if (lstB2CLSchemaAmt.Count > 0)
                        {
                            // The inner join on InvNo and VType keeps only the line rows of
                            // invoices that passed the threshold.
                            lstB2CLSchema = lstB2CLSchema.Join(lstB2CLSchemaAmt, b2clInv => new { b2clInv.InvNo, b2clInv.VType }, b2clAmt => new { b2clAmt.InvNo, b2clAmt.VType }, (b2clInv, b2clAmt) => b2clInv).ToList();
                            // Regroups the kept lines per invoice and rate and sums the amounts.
                            // InvValue, RoundOff, OtherCharges and Discount come from the line
                            // rows through the key rather than from the computed total.
                            var lst = lstB2CLSchema.GroupBy(x => new
                            {
                                x.VType,
                                x.VName,
                                x.InvNo,
                                x.InvDate,
                                x.Rate,
                                x.CustomerVendor,
                                x.GSTIN,
                                x.PlaceofSupply,
                                x.BusinessType,
                                x.ReverseCharge,
                                x.Document,
                                x.InvValue,
                                x.EcomTIN,
                                x.RoundOff,
                                x.OtherCharges,
                                x.Discount,
                                x.ProdCategory
                            }).Select(y => new B2BB2CEXPInvoices
                            {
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
                                ProdCategory = y.Key.ProdCategory
                            });
                            // Zero-rated categories are removed only here, after they have counted
                            // toward the threshold total. The remaining rows are copied out and
                            // sorted by date, voucher type and padded invoice number, all
                            // descending.
                            lstB2CLInvoices = lst.Where(x => (x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil")).Select(x => new B2BB2CEXPInvoices()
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
                                CGSTAmount = x.CGSTAmount,
                                SGSTAmount = x.SGSTAmount,
                                IGSTAmount = x.IGSTAmount,
                                Cess = x.Cess,
                                PlaceofSupply = x.PlaceofSupply,
                                BusinessType = x.BusinessType,
                                ReverseCharge = x.ReverseCharge,
                                Document = x.Document,
                                EcomTIN = x.EcomTIN
                            }).OrderByDescending(x => x.InvDate).ThenByDescending(x => x.VType).ThenByDescending(x => PadNumbers(x.InvNo)).ToList();
                        }
                    }
                }
            }
            // Returns null when no schema row matches the first filter, an empty list when none
            // are active or none pass the threshold, and otherwise the sorted rows.
            return lstB2CLInvoices;
        }
        /// <summary>
        /// Merges the per-rate rows of each invoice into one GSTR1Report row and maps the
        /// CGSTAmount, SGSTAmount and IGSTAmount columns to CGST, SGST and IGST. Returns null for a
        /// null or empty input.
        /// </summary>
        private List<GSTR1Report> GetB2CLList(List<B2BB2CEXPInvoices> glist)
        {
            List<GSTR1Report> objGSTR1Report = null;

            if (glist != null)
            {
                if (glist.Count() > 0)
                {
                    objGSTR1Report = new List<GSTR1Report>();
                    // Rate is not in the key, so lines of one invoice at different rates collapse
                    // into a single row with summed taxes. InvValue comes from the key and is not
                    // summed.
                    var lst = glist.GroupBy(x => new
                    {
                        x.VType,
                        x.VName,
                        x.InvNo,
                        x.InvDate,
                        x.CustomerVendor,
                        x.GSTIN,
                        x.SalesPurAccount,
                        x.InvValue,
                        x.PlaceofSupply,
                        x.BusinessType,
                        x.ReverseCharge,
                        x.Document,
                        x.EcomTIN
                    }).Select(y => new B2BB2CEXPInvoices
                    {
                        VType = y.Key.VType,
                        VName = y.Key.VName,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        GSTIN = y.Key.GSTIN,
                        CustomerVendor = y.Key.CustomerVendor,
                        SalesPurAccount = y.Key.SalesPurAccount,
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
                    });
                    // BusinessType is fixed to "B2CL" whatever the input carried. The sort is
                    // InvDate, then VType, then padded InvNo, all descending.
                    objGSTR1Report = lst.Select(x => new GSTR1Report()
                    {
                        VType = x.VType,
                        VName = x.VName,
                        InvNo = x.InvNo,
                        InvDate = x.InvDate,
                        GSTIN = x.GSTIN,
                        CustomerVendor = x.CustomerVendor,
                        SalesPurAccount = x.SalesPurAccount,
                        InvValue = x.InvValue,
                        TaxableValue = x.TaxableValue,
                        CGST = x.CGSTAmount,
                        SGST = x.SGSTAmount,
                        IGST = x.IGSTAmount,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = "B2CL",
                        ReverseCharge = x.ReverseCharge,
                        Document = x.Document,
                        EcomTIN = x.EcomTIN
                    }).OrderByDescending(x => x.InvDate).ThenByDescending(x => x.VType).ThenByDescending(x => PadNumbers(x.InvNo)).ToList();
                }
            }
            return objGSTR1Report;
        }
        /// <summary>
        /// Same pipeline as B2CLList for amendments. The RoundOff, OtherCharges and Discount taken
        /// into account depend on the company RoundOff setting, and the previous invoice number,
        /// date, GSTIN and IsRegOriginnal are carried through.
        /// </summary>
        private List<B2BB2CEXPInvoices> B2CLList_Amended()
        {
            List<B2BB2CEXPInvoices> lstB2CLInvoices = null;
            var lstB2CLSchema = lstTransactionsSchema.Where(x => x.InvoiceType == 3 && (x.IsRegistered == 1 || x.IsRegistered == null) && (x.OrgCountry == "" || x.OrgCountry == "India" || x.OrgCountry == null) && (x.Rate > 0 || x.ProductCategory == "Nil" || x.ProductCategory == "Non-GST" || x.ProductCategory == "Exempted")).ToList();
            if (lstB2CLSchema != null)
            {
                if (lstB2CLSchema.Count > 0)
                {

                    lstB2CLInvoices = new List<B2BB2CEXPInvoices>();
                    lstB2CLSchema = GetActiveInvoices(lstB2CLSchema);
                    // With setting 1 only RoundOff is added to the total, with 2 all three
                    // adjustments are added, and with any other value each is 0. For example,
                    // taxable 200000, IGST 36000 and OtherCharges 20000 give 256000 under setting
                    // 2, which is excluded, but 236000 under setting 1, which is kept.
                    var lstG = lstB2CLSchema.GroupBy(x => new
                    {
                        x.InvNo,
                        x.VType,
                        RoundOff = objGSTR1IXVEBEX.objCompany.RoundOff == 1 || objGSTR1IXVEBEX.objCompany.RoundOff == 2 ? x.RoundOff : 0,
                        OtherCharges = objGSTR1IXVEBEX.objCompany.RoundOff == 2 ? x.OtherCharges : 0,
                        Discount = objGSTR1IXVEBEX.objCompany.RoundOff == 2 ? x.Discount : 0
                    }).Select(y => new B2BB2CEXPInvoices
                    {
                        InvNo = y.Key.InvNo,
                        VType = y.Key.VType,
                        InvValue = y.Sum(z => (z.TaxableValue + z.IGSTAmount + z.CGSTAmount + z.SGSTAmount + z.Cess)) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)
                    });
                    // The same 250000 upper limit as B2CLList is applied to the setting-dependent
                    // total.
                    var lstB2CLSchemaAmt = lstG.Select(x => new B2BB2CEXPInvoices()
                    {
                        InvNo = x.InvNo,
                        VType = x.VType,
                        InvValue = x.InvValue
                    }).Where(x => x.InvValue <= 250000)
                   .ToList();

                    if (lstB2CLSchemaAmt != null)
                    {
                        if (lstB2CLSchemaAmt.Count > 0)
                        {
                            lstB2CLSchema = lstB2CLSchema.Join(lstB2CLSchemaAmt, b2clInv => new { b2clInv.InvNo, b2clInv.VType }, b2clAmt => new { b2clAmt.InvNo, b2clAmt.VType }, (b2clInv, b2clAmt) => b2clInv).ToList();
                            // The same setting-dependent adjustments appear in this key, so the
                            // RoundOff, OtherCharges and Discount stored on output rows are 0 when
                            // the setting excludes them. ProdCategory is taken from
                            // ProductCategory, and the amendment fields further split groups.
                            var lst = lstB2CLSchema.GroupBy(x => new
                            {
                                x.VType,
                                x.VName,
                                x.InvNo,
                                x.InvDate,
                                x.Rate,
                                x.CustomerVendor,
                                x.GSTIN,
                                x.PlaceofSupply,
                                x.BusinessType,
                                x.ReverseCharge,
                                x.Document,
                                x.InvValue,
                                x.EcomTIN,
                                RoundOff = objGSTR1IXVEBEX.objCompany.RoundOff == 1 || objGSTR1IXVEBEX.objCompany.RoundOff == 2 ? x.RoundOff : 0,
                                OtherCharges = objGSTR1IXVEBEX.objCompany.RoundOff == 2 ? x.OtherCharges : 0,
                                Discount = objGSTR1IXVEBEX.objCompany.RoundOff == 2 ? x.Discount : 0,
                                ProdCategory = x.ProductCategory,
                                IsRegOriginnal = x.IsRegOriginnal,
                                PrvInvoiceNo = x.PrvInvoiceNo,
                                PrvInvoiceDate = x.PrvInvoiceDate,
                                PrvGSTIN = x.PrvGSTIN
                            }).Select(y => new B2BB2CEXPInvoices
                            {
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
                                ProdCategory = y.Key.ProdCategory,
                                IsRegOriginnal = y.Key.IsRegOriginnal,
                                PrvInvoiceNo = y.Key.PrvInvoiceNo,
                                PrvInvoiceDate = y.Key.PrvInvoiceDate,
                                PrvGSTIN = y.Key.PrvGSTIN
                            });
                            // Drops the Nil, Non-GST and Exempted groups, copies the rest
                            // including the amendment fields, and sorts them by date, voucher type
                            // and padded invoice number, all descending.
                            lstB2CLInvoices = lst.Where(x => (x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil")).Select(x => new B2BB2CEXPInvoices()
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
                                CGSTAmount = x.CGSTAmount,
                                SGSTAmount = x.SGSTAmount,
                                IGSTAmount = x.IGSTAmount,
                                Cess = x.Cess,
                                PlaceofSupply = x.PlaceofSupply,
                                BusinessType = x.BusinessType,
                                ReverseCharge = x.ReverseCharge,
                                Document = x.Document,
                                EcomTIN = x.EcomTIN,
                                IsRegOriginnal = x.IsRegOriginnal,
                                PrvInvoiceNo = x.PrvInvoiceNo,
                                PrvInvoiceDate = x.PrvInvoiceDate,
                                PrvGSTIN = x.PrvGSTIN
                            }).OrderByDescending(x => x.InvDate).ThenByDescending(x => x.VType).ThenByDescending(x => PadNumbers(x.InvNo)).ToList();
                        }
                    }
                }
            }
            // Returns null when no schema row matches the first filter, and an empty list when
            // rows match but none are active or pass the threshold.
            return lstB2CLInvoices;
        }
        /// <summary>
        /// Amendment counterpart of GetB2CLList: one GSTR1Report row per invoice, with BusinessType
        /// fixed to "B2CL" and IsRegOriginnal and the previous invoice number, date and GSTIN
        /// added. Returns null for a null or empty input.
        /// </summary>
        private List<GSTR1Report> GetB2CLList_Amend(List<B2BB2CEXPInvoices> glist)
        {
            List<GSTR1Report> objGSTR1Report = null;

            if (glist != null)
            {
                if (glist.Count() > 0)
                {
                    objGSTR1Report = new List<GSTR1Report>();
                    // Rate is excluded while the amendment fields are included, so rate rows of
                    // one invoice merge unless their previous-invoice data differs.
                    var lst = glist.GroupBy(x => new
                    {
                        x.VType,
                        x.VName,
                        x.InvNo,
                        x.InvDate,
                        x.CustomerVendor,
                        x.GSTIN,
                        x.SalesPurAccount,
                        x.InvValue,
                        x.PlaceofSupply,
                        x.BusinessType,
                        x.ReverseCharge,
                        x.Document,
                        x.EcomTIN,
                        x.IsRegOriginnal,
                        x.PrvInvoiceNo,
                        x.PrvInvoiceDate,
                        x.PrvGSTIN
                    }).Select(y => new B2BB2CEXPInvoices
                    {
                        VType = y.Key.VType,
                        VName = y.Key.VName,
                        InvNo = y.Key.InvNo,
                        InvDate = y.Key.InvDate,
                        GSTIN = y.Key.GSTIN,
                        CustomerVendor = y.Key.CustomerVendor,
                        SalesPurAccount = y.Key.SalesPurAccount,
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
                        EcomTIN = y.Key.EcomTIN,
                        IsRegOriginnal = y.Key.IsRegOriginnal,
                        PrvInvoiceNo = y.Key.PrvInvoiceNo,
                        PrvInvoiceDate = y.Key.PrvInvoiceDate,
                        PrvGSTIN = y.Key.PrvGSTIN
                    });
                    // Maps the summed amounts to the report's CGST, SGST and IGST columns and
                    // sorts by date, voucher type and padded invoice number, all descending.
                    objGSTR1Report = lst.Select(x => new GSTR1Report()
                    {
                        VType = x.VType,
                        VName = x.VName,
                        InvNo = x.InvNo,
                        InvDate = x.InvDate,
                        GSTIN = x.GSTIN,
                        CustomerVendor = x.CustomerVendor,
                        SalesPurAccount = x.SalesPurAccount,
                        InvValue = x.InvValue,
                        TaxableValue = x.TaxableValue,
                        CGST = x.CGSTAmount,
                        SGST = x.SGSTAmount,
                        IGST = x.IGSTAmount,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = "B2CL",
                        ReverseCharge = x.ReverseCharge,
                        Document = x.Document,
                        EcomTIN = x.EcomTIN,
                        IsRegOriginnal = x.IsRegOriginnal,
                        PrvInvoiceNo = x.PrvInvoiceNo,
                        PrvInvoiceDate = x.PrvInvoiceDate,
                        PrvGSTIN = x.PrvGSTIN
                    }).OrderByDescending(x => x.InvDate).ThenByDescending(x => x.VType).ThenByDescending(x => PadNumbers(x.InvNo)).ToList();
                }
            }
            return objGSTR1Report;
        }
        #endregion
    }
}
