/*
 * Builds a GST return workbook from tax summary lines and returns the path it builds for the file,
 * or an empty string when no workbook is written. For the "Anx1" form it first gives every line
 * its document's total invoice value. It then splits the lines by business type into ten
 * categories and groups and sums each one into its own row type. Each non-empty set becomes a
 * DataTable, and all ten tables go to UploadDataToExcelAnx1Template together with the template
 * path and the output path. For the "Anx2" form it groups all lines per document into purchase
 * rows for UploadDataToAnx2ExcelTemplate. Both forms read a template from a GST Template folder
 * under the application base directory, write into a time-stamped folder under the temp path, and
 * report problems through the ref error string and a log file.
 */
using System;
using System.IO;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Linq;
using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// On success this returns the output path. Depending on the path taken, strError gets an
        /// exception message, a missing-data or missing-template message, or whatever
        /// UploadDataToAnx2ExcelTemplate leaves in it. Some paths return empty without touching
        /// strError: an sForm other than "Anx1" or "Anx2", an Anx1 run over the line limit, and a
        /// missing Anx2 template or folder. sComapnyName fills LegalName on most Anx1 rows.
        /// iPrefPlaceofSupply is the state code compared for reverse charge rows. sGSTIN and
        /// objReturns.sMonthQuarterFY make up the file name.
        /// </summary>
        public string ExportExcel(List<Annexure1TableSummary> lstTableSummary, string sComapnyName, int iPrefPlaceofSupply, string sGSTIN, StatuatoryReturns objReturns, string sForm, ref string strError)
        {
            // This stays empty unless an output path is built, and the catch block clears it
            // again, so any exception ends in an empty return.
            string sReturnPath = string.Empty;
            try
            {
                
                // A null list makes Count() throw ArgumentNullException, which the outer catch
                // turns into strError. An empty list logs "No data found to export." and returns
                // an empty path.
                if (lstTableSummary.Count() > 0)
                {
                    // sForm is compared exactly and case-sensitively. Any other value falls
                    // through both branches, so the method returns an empty path and leaves
                    // strError as the caller passed it.
                    if (sForm == "Anx1")
                    {
                        // A category with no rows keeps its empty DataTable with no columns, and
                        // the table is still passed to the template writer in that state.
                        DataTable dtB2B = new DataTable();
                        DataTable dtB2C = new DataTable();
                        DataTable dtEXP = new DataTable();
                        DataTable dtSEZ = new DataTable();
                        DataTable dtDE = new DataTable();
                        DataTable dtRCM = new DataTable();
                        DataTable dtIMPS = new DataTable();
                        DataTable dtIMPG = new DataTable();
                        DataTable dtIMPGSEZ = new DataTable();
                        DataTable dtECOM = new DataTable();
                        List<ANX1ExcelB2CInvoices> lstB2C = new List<ANX1ExcelB2CInvoices>();
                        List<ANX1ExcelB2BInvoices> lstB2B = new List<ANX1ExcelB2BInvoices>();
                        List<ANX1ExcelEXPInvoices> lstExp = new List<ANX1ExcelEXPInvoices>();
                        List<ANX1ExcelSEZInvoices> lstSez = new List<ANX1ExcelSEZInvoices>();
                        List<ANX1ExcelDEInvoices> lstDe = new List<ANX1ExcelDEInvoices>();
                        List<ANX1ExcelREVInvoices> lstRev = new List<ANX1ExcelREVInvoices>();
                        List<ANX1ExcelIMPSInvoices> lstImps = new List<ANX1ExcelIMPSInvoices>();
                        List<ANX1ExcelIMPGInvoices> lstImpg = new List<ANX1ExcelIMPGInvoices>();
                        List<ANX1ExcelIMPGSEZInvoices> lstImpgSez = new List<ANX1ExcelIMPGSEZInvoices>();
                        List<ANX1ExcelEcomInvoices> lstEcom = new List<ANX1ExcelEcomInvoices>();

                        #region Get Invoice Value Based on DocumentNumber
                        // Builds one entry per DocumentNumber and VoucherType pair whose
                        // InvoiceValue is the decimal sum over all of that document's lines, with
                        // null or empty counted as 0. Text that is not a number makes
                        // Convert.ToDecimal throw, which aborts the whole export. Example: two
                        // lines of one document holding 100 and 50 give a total of 150.
                        List<Annexure1TableSummary> lstTableSummaryLatest = lstTableSummary.GroupBy(y => new { y.DocumentNumber, y.VoucherType }).Select(y => new Annexure1TableSummary()
                        {
                            DocumentNumber = y.Key.DocumentNumber,
                            VoucherType = y.Key.VoucherType,
                            InvoiceValue = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.InvoiceValue) ? 0 : Convert.ToDecimal(z.InvoiceValue)))
                        }).ToList();

                        foreach (var item in lstTableSummaryLatest)
                        {
                            // The whole list is scanned once per document, so this step's cost
                            // grows with the number of documents times the number of lines.
                            var lstLatest = lstTableSummary.Where(x => x.VoucherType == item.VoucherType && x.DocumentNumber == item.DocumentNumber).ToList();

                            foreach (var z in lstLatest)
                            {
                                z.InvoiceValue = item.InvoiceValue;
                            }
                        }

                        #endregion

                        #region B2C sales
                        // Only lines whose NRBusinessType is exactly "B2C" are taken here. Lines
                        // whose type matches none of the ten categories below never reach a sheet,
                        // and they are not counted toward the line limit either.
                        var lstT1B2C = lstTableSummary.Where(x => x.NRBusinessType == "B2C").ToList();

                        // Credit notes get all five amounts negated. Debit notes pass through
                        // SugamAmt with their sign kept. These rewrites, like the invoice totals,
                        // stay on the caller's objects, so a second export over the same list
                        // negates the already changed credit notes again.
                        lstT1B2C.ForEach(x =>
                        {
                            if (x.DocumentType == "Credit Note")
                            {
                                // A null or empty amount counts as 0, as in the sums below. A
                                // non-numeric one throws, and the catch then aborts the whole
                                // export.
                                x.TaxableValue = Convert.ToString(SugamAmt(x.TaxableValue) * -1);
                                x.Integratedtax = Convert.ToString(SugamAmt(x.Integratedtax) * -1);
                                x.Centraltax = Convert.ToString(SugamAmt(x.Centraltax) * -1);
                                x.StateUTtax = Convert.ToString(SugamAmt(x.StateUTtax) * -1);
                                x.Cess = Convert.ToString(SugamAmt(x.Cess) * -1);
                            }
                            else if (x.DocumentType == "Debit Note")
                            {
                                x.TaxableValue = Convert.ToString(SugamAmt(x.TaxableValue));
                                x.Integratedtax = Convert.ToString(SugamAmt(x.Integratedtax));
                                x.Centraltax = Convert.ToString(SugamAmt(x.Centraltax));
                                x.StateUTtax = Convert.ToString(SugamAmt(x.StateUTtax));
                                x.Cess = Convert.ToString(SugamAmt(x.Cess));
                            }
                        });

                        // Collapses the B2C lines into one row per place of supply, IGST flag and
                        // rate, with all five amounts summed. NRBusinessType is always "B2C" at
                        // this point, so it never splits a group. Example: an invoice with a
                        // taxable value of 1000 and a credit note of 200 (now -200) at the same
                        // place and rate give one row with 800. No document number or date
                        // survives into these rows.
                        lstB2C = lstT1B2C.GroupBy(x => new { x.NRBusinessType, x.PlaceofSupply, x.IGSTAct, x.Rate }).Select(z => new ANX1ExcelB2CInvoices()
                        {
                            PlaceofSupply = z.Key.PlaceofSupply,
                            DiffTaxRate = string.Empty,
                            IsIGST = z.Key.IGSTAct,
                            Rate = Convert.ToDouble(z.Key.Rate),
                            TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                            IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                            CGST = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)),
                            SGST = z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)),
                            Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                        }).ToList();

                        #endregion

                        #region B2B sales
                        // B2B sales are selected by the value "SalB2B", not "B2B".
                        var lstAXB2Bsales = lstTableSummary.Where(x => x.NRBusinessType == "SalB2B").ToList();


                        // When no line matches, lstB2B stays the empty list created above and no
                        // B2B table is built. Every category below uses the same guard.
                        if (lstAXB2Bsales.Count() > 0 && lstAXB2Bsales != null)
                        {
                            // Produces one row per document and HSN/rate pair, since GSTIN, type,
                            // number, date, total, place of supply, IGST flag, HSN and rate
                            // together form the key. A document with two rates therefore gives two
                            // rows that share the same DocValue. DocValue reads the document total
                            // written earlier, and LegalName is sComapnyName on every row.
                            lstB2B = lstAXB2Bsales.GroupBy(x => new { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.IGSTAct, x.HSN, x.Rate }).Select(z => new ANX1ExcelB2BInvoices()
                            {
                                GSTIN = z.Key.GSTIN,
                                LegalName = sComapnyName,
                                DocType = z.Key.DocumentType,
                                DocNo = z.Key.DocumentNumber,
                                DocDate = z.Key.Documentdate,
                                DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                                PlaceofSupply = z.Key.PlaceofSupply,
                                DiffTaxRate = string.Empty,
                                IsIGST = z.Key.IGSTAct,
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                CGST = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)),
                                SGST = z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                            }).ToList();
                        }

                        #endregion

                        #region EXP sales
                        var lstAXEXPsales = lstTableSummary.Where(x => x.NRBusinessType == "EXP").ToList();


                        if (lstAXEXPsales.Count() > 0 && lstAXEXPsales != null)
                        {
                            // Export rows carry no GSTIN or place of supply and sum only taxable
                            // value, IGST and cess, so any CGST or SGST on these lines is dropped.
                            // Port code and shipping bill number and date are part of the key, so
                            // lines of one document that differ in them land in separate rows.
                            lstExp = lstAXEXPsales.GroupBy(x => new { x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.ExportType, x.PortCode, x.ShippingBillNumber, x.ShippingBilldate, x.HSN, x.Rate }).Select(z => new ANX1ExcelEXPInvoices()
                            {
                                DocType = z.Key.DocumentType,
                                DocNo = z.Key.DocumentNumber,
                                DocDate = z.Key.Documentdate,
                                DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                                ExportType = z.Key.ExportType,
                                PortCode = z.Key.PortCode,
                                ShippingBillNo = z.Key.ShippingBillNumber,
                                ShippingBillDate = z.Key.ShippingBilldate,
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                            }).ToList();
                        }

                        #endregion

                        #region EXPSEZ sales
                        var lstAXSEZsales = lstTableSummary.Where(x => x.NRBusinessType == "EXPSEZ").ToList();


                        if (lstAXSEZsales.Count() > 0 && lstAXSEZsales != null)
                        {
                            // PaymentType is "WPAY" only when ExportType equals "SEZ supplies with
                            // payment" exactly. Any other text, including null or a change of
                            // case, gives "WOPAY". DiffTaxRate and ClaimRefund are written as
                            // empty strings.
                            lstSez = lstAXSEZsales.GroupBy(x => new { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.ExportType, x.HSN, x.Rate }).Select(z => new ANX1ExcelSEZInvoices()
                            {
                                GSTIN = z.Key.GSTIN,
                                LegalName = sComapnyName,
                                DocType = z.Key.DocumentType,
                                DocNo = z.Key.DocumentNumber,
                                DocDate = z.Key.Documentdate,
                                DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                                PlaceofSupply = z.Key.PlaceofSupply,
                                PaymentType = (z.Key.ExportType == "SEZ supplies with payment") ? "WPAY" : "WOPAY",
                                DiffTaxRate = string.Empty,
                                ClaimRefund = string.Empty,
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                            }).ToList();
                        }

                        #endregion

                        #region DE sales
                        var lstAXDEsales = lstTableSummary.Where(x => x.NRBusinessType == "DE").ToList();


                        if (lstAXDEsales.Count() > 0 && lstAXDEsales != null)
                        {
                            // These rows are keyed like the B2B rows and sum all five amounts.
                            // ClaimRefund and DiffTaxRate are written empty.
                            lstDe = lstAXDEsales.GroupBy(x => new { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.IGSTAct, x.HSN, x.Rate }).Select(z => new ANX1ExcelDEInvoices()
                            {
                                GSTIN = z.Key.GSTIN,
                                LegalName = sComapnyName,
                                DocType = z.Key.DocumentType,
                                DocNo = z.Key.DocumentNumber,
                                DocDate = z.Key.Documentdate,
                                DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                                PlaceofSupply = z.Key.PlaceofSupply,
                                DiffTaxRate = string.Empty,
                                IsIGST = z.Key.IGSTAct,
                                ClaimRefund = string.Empty,
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                CGST = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)),
                                SGST = z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                            }).ToList();
                        }

                        #endregion

                        #region Reverse Charge sales
                        var lstAXRCMsales = lstTableSummary.Where(x => x.NRBusinessType == "RCM").ToList();


                        if (lstAXRCMsales.Count() > 0 && lstAXRCMsales != null)
                        {
                            // Reverse charge rows are not built per document. Lines are pooled by
                            // party GSTIN, place of supply, document type, IGST flag, HSN and
                            // rate, and the document type splits groups without being written to
                            // the row. SupplyType compares the first two characters of
                            // PlaceofSupply with iPrefPlaceofSupply padded to two digits. With a
                            // value of 7 the code is "07", so "07-..." gives "Intra-State" and
                            // "27-..." gives "Inter-State". A null place of supply, or one shorter
                            // than two characters, throws and aborts the export.
                            lstRev = lstAXRCMsales.GroupBy(x => new { x.GSTIN, x.PlaceofSupply, x.DocumentType, x.IGSTAct, x.HSN, x.Rate }).Select(z => new ANX1ExcelREVInvoices()
                            {
                                GSTIN = z.Key.GSTIN,
                                LegalName = sComapnyName,
                                PlaceofSupply = z.Key.PlaceofSupply,
                                DiffTaxRate = string.Empty,
                                IsIGST = z.Key.IGSTAct,
                                SupplyType = (z.Key.PlaceofSupply.Substring(0, 2) == iPrefPlaceofSupply.ToString("00")) ? "Intra-State" : "Inter-State",
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                CGST = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)),
                                SGST = z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                            }).ToList();
                        }

                        #endregion

                        #region IMPS sales
                        var lstAXIMPSsales = lstTableSummary.Where(x => x.NRBusinessType == "IMPS").ToList();


                        if (lstAXIMPSsales.Count() > 0 && lstAXIMPSsales != null)
                        {
                            // Import of services rows group only by place of supply, HSN and rate,
                            // and sum taxable value, IGST and cess. No party or document fields
                            // are kept.
                            lstImps = lstAXIMPSsales.GroupBy(x => new { x.PlaceofSupply, x.HSN, x.Rate }).Select(z => new ANX1ExcelIMPSInvoices()
                            {
                                PlaceofSupply = z.Key.PlaceofSupply,
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                            }).ToList();
                        }

                        #endregion

                        #region IMPG sales
                        var lstAXIMPGsales = lstTableSummary.Where(x => x.NRBusinessType == "IMPG").ToList();


                        if (lstAXIMPGsales.Count() > 0 && lstAXIMPGsales != null)
                        {
                            // Every import of goods row gets the fixed document type "Bill of
                            // Entry". The bill of entry value is copied from the group key as it
                            // is, while taxable value, IGST and cess are summed over the group.
                            lstImpg = lstAXIMPGsales.GroupBy(x => new { x.PortCode, x.BillNumber, x.Billofentrydate, x.Billofentryvalue, x.PlaceofSupply, x.HSN, x.Rate }).Select(z => new ANX1ExcelIMPGInvoices()
                            {
                                DocumentType = "Bill of Entry",
                                PortCode = z.Key.PortCode,
                                BillofEntryNumber = z.Key.BillNumber,
                                BillofEntryDate = z.Key.Billofentrydate,
                                BillofEntryValue = z.Key.Billofentryvalue,
                                PlaceofSupply = z.Key.PlaceofSupply,
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                            }).ToList();
                        }

                        #endregion

                        #region IMPGSEZ sales
                        var lstAXIMPGSEZsales = lstTableSummary.Where(x => x.NRBusinessType == "IMPGSEZ").ToList();


                        if (lstAXIMPGSEZsales.Count() > 0 && lstAXIMPGSEZsales != null)
                        {
                            // SEZ import rows add party GSTIN, LegalName and document type to the
                            // bill of entry key. They write the IGST and cess sums into IGSTPaid
                            // and CessPaid.
                            lstImpgSez = lstAXIMPGSEZsales.GroupBy(x => new { x.GSTIN, x.DocumentType, x.PortCode, x.BillNumber, x.Billofentrydate, x.Billofentryvalue, x.PlaceofSupply, x.HSN, x.Rate }).Select(z => new ANX1ExcelIMPGSEZInvoices()
                            {
                                GSTIN = z.Key.GSTIN,
                                LegalName = sComapnyName,
                                DocType = z.Key.DocumentType,
                                PortCode = z.Key.PortCode,
                                BillofEntryNumber = z.Key.BillNumber,
                                BillofEntryDate = z.Key.Billofentrydate,
                                BillofEntryValue = z.Key.Billofentryvalue,
                                PlaceofSupply = z.Key.PlaceofSupply,
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGSTPaid = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                CessPaid = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                            }).ToList();
                        }

                        #endregion

                        #region Ecom sales
                        // E-commerce lines are grouped by the operator's EcommerceGSTIN, document
                        // type and rate, not by the line's own GSTIN.
                        var lstAXEcomsales = lstTableSummary.Where(x => x.NRBusinessType == "EcomSales").ToList();


                        if (lstAXEcomsales.Count() > 0 && lstAXEcomsales != null)
                        {
                            // NetValofSupplies sums InvoiceValue, which after the earlier step
                            // holds the whole invoice total on every line. Lines are therefore
                            // taken once per document within each group. The made and returned
                            // supply columns are left empty.
                            lstEcom = lstAXEcomsales.GroupBy(x => new { x.EcommerceGSTIN, x.DocumentType, x.Rate }).Select(z => new ANX1ExcelEcomInvoices()
                            {
                                GSTINeCom = z.Key.EcommerceGSTIN,
                                LegalName = sComapnyName,
                                ValSuppliesmade = string.Empty,
                                ValSuppliesreturns = string.Empty,
                                NetValofSupplies = z.GroupBy(k => new { k.DocumentNumber, k.VoucherType }).Sum(d => string.IsNullOrEmpty(d.First().InvoiceValue) ? 0 : Convert.ToDouble(d.First().InvoiceValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                CGST = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)),
                                SGST = z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                            }).ToList();
                        }

                        #endregion

                        // Counts source lines before grouping, not the rows that will be written.
                        // Example: 12000 B2B lines that collapse into 3000 rows still count 12000
                        // toward the 19000 limit checked below.
                        int iTotalRecords = lstT1B2C.Count() + lstAXB2Bsales.Count() + lstAXEXPsales.Count() + lstAXSEZsales.Count() + lstAXDEsales.Count() + lstAXRCMsales.Count() + lstAXIMPSsales.Count() + lstAXIMPGsales.Count() + lstAXIMPGSEZsales.Count() + lstAXEcomsales.Count();

                        #region Template read from folder
                        // The template is read from a GST Template folder under the application's
                        // base directory, so the program's install folder has to contain it.
                        string sSystemDriveUrl = AppDomain.CurrentDomain.BaseDirectory.ToString();
                        string sTempPathUrl = sSystemDriveUrl + "GST Template";
                        // If the folder or the template file is missing, strError is set, the
                        // message is logged and the return path stays empty.
                        if (Directory.Exists(sTempPathUrl))
                        {
                            string sFileConnStr = sTempPathUrl + "\\Ret1_ANX1_Excel_Workbook_Template.xlsx"; ;
                            if (File.Exists(sFileConnStr))
                            {
                                #region Export Results
                                //Folder Create                            
                                string sExportPath = Path.GetTempPath() + "New GSTReturns Upload";
                                // Builds the output folder as New GSTReturns Upload, then Anx1
                                // Excel, then a time stamp, all under the user's temp path,
                                // creating each level that does not exist yet.
                                if (!Directory.Exists(sExportPath))
                                {
                                    Directory.CreateDirectory(sExportPath);
                                }
                                sExportPath += "\\Anx1 Excel";
                                if (!Directory.Exists(sExportPath))
                                {
                                    Directory.CreateDirectory(sExportPath);
                                }
                                // The stamp is the day, month and year digits, an underscore, then
                                // hours, minutes and seconds. Two exports in the same second
                                // therefore share a folder, and with the same period and GSTIN
                                // they also build the same file name.
                                string sExportDate = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + "_" + DateTime.Now.ToString("HHmmss");
                                sExportPath = sExportPath + "\\" + sExportDate;
                                if (!Directory.Exists(sExportPath))
                                {
                                    Directory.CreateDirectory(sExportPath);
                                }
                                string folderPathDesktopWin7And32b = @"C:\\Windows\\SysWOW64\\config\\systemprofile\\Desktop";
                                string folderPathDesktopWin7And64b = @"C:\\Windows\\System32\\config\\systemprofile\\Desktop";
                                #region GrantPermission
                                // If the Desktop folder under either system profile is missing,
                                // this calls objBLGen's GrantPermission and GrantAccess on that
                                // profile folder and then creates the Desktop folder. Any
                                // exception is swallowed, so the export goes on whether or not
                                // these folders could be made.
                                try
                                {
                                    if (!Directory.Exists(folderPathDesktopWin7And32b))
                                    {
                                        objBLGen.GrantPermission(@"C:\\Windows\\SysWOW64\\config\\systemprofile");
                                        objBLGen.GrantAccess(@"C:\\Windows\\SysWOW64\\config\\systemprofile");
                                        Directory.CreateDirectory(folderPathDesktopWin7And32b);
                                    }
                                    if (!Directory.Exists(folderPathDesktopWin7And64b))
                                    {
                                        objBLGen.GrantPermission(@"C:\\Windows\\System32\\config\\systemprofile");
                                        objBLGen.GrantAccess(@"C:\\Windows\\System32\\config\\systemprofile");
                                        Directory.CreateDirectory(folderPathDesktopWin7And64b);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                #endregion
                                // Above 19000 counted lines nothing is written. No table is built,
                                // strError is not set, no log entry is made, and the method
                                // returns an empty path.
                                if (iTotalRecords <= 19000)
                                {
                                    if (lstB2C.Count > 0)
                                    {
                                        dtB2C = ToDataTable(lstB2C);
                                    }
                                    if (lstB2B.Count > 0)
                                    {
                                        dtB2B = ToDataTable(lstB2B);
                                    }
                                    if (lstExp.Count > 0)
                                    {
                                        dtEXP = ToDataTable(lstExp);
                                    }
                                    if (lstSez.Count > 0)
                                    {
                                        dtSEZ = ToDataTable(lstSez);
                                    }
                                    if (lstDe.Count > 0)
                                    {
                                        dtDE = ToDataTable(lstDe);
                                    }
                                    if (lstRev.Count > 0)
                                    {
                                        dtRCM = ToDataTable(lstRev);
                                    }
                                    if (lstImps.Count > 0)
                                    {
                                        dtIMPS = ToDataTable(lstImps);
                                    }
                                    if (lstImpg.Count > 0)
                                    {
                                        dtIMPG = ToDataTable(lstImpg);
                                    }
                                    if (lstImpgSez.Count > 0)
                                    {
                                        dtIMPGSEZ = ToDataTable(lstImpgSez);
                                    }
                                    if (lstEcom.Count > 0)
                                    {
                                        dtECOM = ToDataTable(lstEcom);
                                    }

                                    // The file name joins objReturns.sMonthQuarterFY, the current
                                    // time as HHmmss and the GSTIN. DateTime.Now is read again
                                    // here, so the seconds can differ from the folder stamp if the
                                    // clock moves on in between.
                                    sReturnPath = sExportPath + "\\" + objReturns.sMonthQuarterFY + "_" + DateTime.Now.ToString("HHmmss") + "_" + sGSTIN + ".xlsx";

                                    // All ten tables are passed in a fixed order, along with the
                                    // template path and the output path. Nothing here checks the
                                    // writer's result, so if it returns without throwing,
                                    // sReturnPath is returned; if it throws, the catch clears
                                    // sReturnPath.
                                    UploadDataToExcelAnx1Template(sFileConnStr, sReturnPath, dtB2C, dtB2B, dtEXP, dtSEZ, dtDE, dtRCM, dtIMPS, dtIMPG, dtIMPGSEZ, dtECOM);

                                }
                                #endregion
                            }
                            else
                            {
                                strError = "New GSTReturns Upload template file (ANX1_Excel_Workbook_Template.xlsx) does not exists in GST Template folder.";
                                FConvert.LogFile("VelteLor", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportAnx1Excel : " + strError);
                            }
                        }
                        else
                        {
                            strError = "GST Template folder does not exists in focus folder.";
                            FConvert.LogFile("VelteLor", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportAnx1Excel : " + strError);
                        }
                        #endregion
                    }
                    else if (sForm == "Anx2")
                    {
                        // The Anx2 branch uses the purchase register template from the same
                        // folder. It skips the invoice total rewrite, the credit note sign change
                        // and the 19000 line limit that the Anx1 branch applies.
                        string sSystemDriveUrl = AppDomain.CurrentDomain.BaseDirectory.ToString();
                        string sTempPathUrl = sSystemDriveUrl + "GST Template";
                        if (Directory.Exists(sTempPathUrl))
                        {
                            string sFileConnStr = sTempPathUrl + "\\Ret1_PurchaseRegister_Template V1.0.xlsx"; ;
                            if (File.Exists(sFileConnStr))
                            {
                                DataTable dtTemp = new DataTable();
                                var lstPur = new List<ANX2ExcelInvoices>();
                                // All lines are taken, whatever their NRBusinessType.
                                var lstAXPursales = lstTableSummary.ToList();

                                // Produces one row per party GSTIN, business type and document.
                                // LegalName comes from objReturns.Preferences.sCompanyName, not
                                // from sComapnyName. TypeofSupply is "B2B" only for "PurB2B" lines
                                // and empty otherwise. TotalTax adds the four tax sums, so IGST of
                                // 18 and cess of 2 on one document give 20 when CGST and SGST are
                                // 0.
                                lstPur = lstAXPursales.GroupBy(x => new { x.GSTIN, x.NRBusinessType, x.DocumentType, x.DocumentNumber, x.Documentdate }).Select(z => new ANX2ExcelInvoices()
                                {
                                    GSTIN = z.Key.GSTIN,
                                    LegalName = objReturns.Preferences.sCompanyName,
                                    TypeofSupply = z.Key.NRBusinessType == "PurB2B" ? "B2B" : "",
                                    DocumentType = z.Key.DocumentType,
                                    DocumentNumber = z.Key.DocumentNumber,
                                    DocumentDate = z.Key.Documentdate,
                                    TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                    TotalTax = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)) + z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)) + z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)) + z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                                    IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                    CGST = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)),
                                    SGST = z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)),
                                    Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess))
                                }).ToList();

                                if (lstPur.Count > 0)
                                {
                                    dtTemp = ToDataTable(lstPur);
                                }

                                sReturnPath = string.Empty;

                                #region Export Path
                                // Uses the same folder layout and time stamp as the Anx1 branch,
                                // with Anx2 Excel in place of Anx1 Excel.
                                string sExportPath = Path.GetTempPath() + "New GSTReturns Upload";
                                if (!Directory.Exists(sExportPath))
                                {
                                    Directory.CreateDirectory(sExportPath);
                                }
                                sExportPath += "\\Anx2 Excel";
                                if (!Directory.Exists(sExportPath))
                                {
                                    Directory.CreateDirectory(sExportPath);
                                }
                                string sExportDate = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + "_" + DateTime.Now.ToString("HHmmss");
                                sExportPath = sExportPath + "\\" + sExportDate;
                                if (!Directory.Exists(sExportPath))
                                {
                                    Directory.CreateDirectory(sExportPath);
                                }
                                string folderPathDesktopWin7And32b = @"C:\\Windows\\SysWOW64\\config\\systemprofile\\Desktop";
                                string folderPathDesktopWin7And64b = @"C:\\Windows\\System32\\config\\systemprofile\\Desktop";
                                #region GrantPermission
                                // Runs the same system profile Desktop folder setup as the Anx1
                                // branch, and swallows any exception in the same way.
                                try
                                {
                                    if (!Directory.Exists(folderPathDesktopWin7And32b))
                                    {
                                        objBLGen.GrantPermission(@"C:\\Windows\\SysWOW64\\config\\systemprofile");
                                        objBLGen.GrantAccess(@"C:\\Windows\\SysWOW64\\config\\systemprofile");
                                        Directory.CreateDirectory(folderPathDesktopWin7And32b);
                                    }
                                    if (!Directory.Exists(folderPathDesktopWin7And64b))
                                    {
                                        objBLGen.GrantPermission(@"C:\\Windows\\System32\\config\\systemprofile");
                                        objBLGen.GrantAccess(@"C:\\Windows\\System32\\config\\systemprofile");
                                        Directory.CreateDirectory(folderPathDesktopWin7And64b);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                #endregion
                                sReturnPath = sExportPath + "\\" + objReturns.sMonthQuarterFY + "_" + DateTime.Now.ToString("HHmmss") + "_" + sGSTIN + ".xlsx";

                                bool bIsPurchaseFile = false;
                                // strError is cleared first, so after the call it holds only the
                                // upload's own message.
                                strError = string.Empty;
                                // sReturnPath is already set and is returned whatever this call
                                // returns, so callers have to read strError as well to learn of a
                                // failure.
                                bIsPurchaseFile = UploadDataToAnx2ExcelTemplate(sFileConnStr, sReturnPath, dtTemp, sGSTIN, objReturns, ref strError);

                                if (!bIsPurchaseFile)
                                {
                                    // Anx2 logs to "VelteLor.log", while the Anx1 branch above
                                    // logs to "VelteLor".
                                    FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportExcel : " + strError);
                                }
                                #endregion
                            }
                            else
                            {
                                // A missing purchase template or GST Template folder is only
                                // logged. strError keeps whatever the caller passed in, and the
                                // returned path stays empty.
                                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportExcel : New GSTReturns Upload template file (PurchaseRegister_Template V1.xlsx) does not exists in GST Template folder");
                            }
                        }
                        else
                        {
                            FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportExcel : GST Template folder does not exists in focus folder.");
                        }
                    }
                }
                else
                {
                    strError = "No data found to export.";
                    FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportExcel : " + strError);
                }
            }
            catch (Exception e)
            {
                // Any exception from parsing, grouping, folder creation or the template writers
                // ends up here. Its message goes to strError and to the log, and any folders
                // created before the failure are left in place.
                strError = e.Message;
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportExcel : " + e.Message);
                sReturnPath = string.Empty;
            }
            // A non-empty value is the path built for the workbook. An empty one means no writer
            // was called or an exception was caught.
            return sReturnPath;
        }
    }
}
