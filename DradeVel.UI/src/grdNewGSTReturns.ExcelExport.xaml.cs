/*
 * Builds Excel upload workbooks for a GST return from the rows in lstTableSummary, with the layout
 * chosen by cmbTypeofReturn. With index 1 the rows are split by NRBusinessType into ten
 * categories. Each category is grouped and summed into its own record type, turned into a
 * DataTable by ToDataTable, and all ten tables are handed to UploadDataToAnx1ExcelTemplate
 * together with a template from the application's GST Template folder. With index 2 every row is
 * grouped per document into one purchase table for UploadDataToAnx2ExcelTemplate. Both paths write
 * a timestamped file under New GSTReturns Upload, try to open it, and report the outcome through
 * message boxes and, in places, the log file; the B2C pass rewrites amounts on the shared summary
 * items and is the only user of ToDecimalOrZero.
 */
#pragma warning disable CS0436 // Type conflicts with imported type
#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS0105
#pragma warning disable CS0200
#pragma warning disable CS0108
#pragma warning disable CS0109
#pragma warning disable CS0114
#pragma warning disable CS0211
#pragma warning disable CS0436
#pragma warning disable CS0466
#pragma warning disable CS0468
#pragma warning disable CS0618
#pragma warning disable CS0642
#pragma warning disable CS0649
#pragma warning disable CS0660
#pragma warning disable CS0729
#pragma warning disable CS0762
#pragma warning disable CS1570
#pragma warning disable CS1591
#pragma warning disable CS1601
#pragma warning disable CS1633
#pragma warning disable CS1634
#pragma warning disable CS1635
#pragma warning disable CS1668
#pragma warning disable CS1685
#pragma warning disable CS1998
#pragma warning disable CS2002
#pragma warning disable CS8019
#pragma warning disable CS8073
#pragma warning disable CS8600
#pragma warning disable CS8601
#pragma warning disable CS8602
#pragma warning disable CS8603
#pragma warning disable CS8604
#pragma warning disable CS8618
#pragma warning disable CS8625
#pragma warning disable CS8629
#pragma warning disable CS8631
#pragma warning disable CS8765
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using DradeVel.DataStructs;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : System.Windows.Controls.Grid
    {
        #region Export to excel

        /// <summary>
        /// Returns true only when the upload method reports a written workbook; every other outcome
        /// returns false. An empty lstTableSummary shows a no-data message. A type-of-return index
        /// other than 1 or 2 falls through to the shared return with no message. Amounts arrive as
        /// strings and are parsed with Convert, which follows the current culture.
        /// </summary>
        private bool ExportToExcel()
        {
            // All grouping, file checks and the opening of the result run inside this try. A
            // single unparseable value in any category therefore stops the whole export instead of
            // skipping that row.
            try 
            {
                // Stays false on every path that does not reach a successful upload, and is
                // returned at the shared exit near the end.
                bool isExported = false;
                // When the summary holds no rows, nothing is read from disk and only the no-data
                // message is shown.
                if (lstTableSummary.Count() > 0)
                {
                    // Index 1 builds the ten-table outward-supply workbook from the ANX1 template;
                    // the index 2 branch further down builds the purchase register instead.
                    if (cmbTypeofReturn.SelectedIndex == 1)
                    {
                        // Each table starts empty with no columns and is replaced only if its
                        // category yields grouped rows. The upload call therefore receives ten
                        // non-null tables, some of which may be empty.
                        DataTable dtElgB2C = new DataTable();
                        DataTable dtElgB2B = new DataTable();
                        DataTable dtELGEXP = new DataTable();
                        DataTable dtELGSEZ = new DataTable();
                        DataTable dtELGDe = new DataTable();
                        DataTable dtELGReverseCharge = new DataTable();
                        DataTable dtElgImportService = new DataTable();
                        DataTable dtElgImportGoods = new DataTable();
                        DataTable dtElgImportGoodsSez = new DataTable();
                        DataTable dtElgEcommerceSupplies = new DataTable();

                        // Result lists also start empty. A category whose source has no rows skips
                        // its grouping and keeps its empty list, and the Count checks before
                        // ToDataTable depend on that.
                        List<ANX1ExcelB2CInvoices> lstB2C = new List<ANX1ExcelB2CInvoices>();
                        List<ANX1ExcelB2BInvoices> lstB2B = new List<ANX1ExcelB2BInvoices>();
                        List<ANX1ExcelEXPInvoices> lstEXP = new List<ANX1ExcelEXPInvoices>();
                        List<ANX1ExcelSEZInvoices> lstSEZ = new List<ANX1ExcelSEZInvoices>();
                        List<ANX1ExcelDEInvoices> lstDe = new List<ANX1ExcelDEInvoices>();
                        List<ANX1ExcelREVInvoices> lstReverseCharge = new List<ANX1ExcelREVInvoices>();
                        List<ANX1ExcelIMPSInvoices> lstImportService = new List<ANX1ExcelIMPSInvoices>();
                        List<ANX1ExcelIMPGInvoices> lstImportGoods = new List<ANX1ExcelIMPGInvoices>();
                        List<ANX1ExcelIMPGSEZInvoices> lstImportGoodsSez = new List<ANX1ExcelIMPGSEZInvoices>();
                        List<ANX1ExcelEcomInvoices> lstEcommerceSupplies = new List<ANX1ExcelEcomInvoices>();

                        #region B2C

                        // Credit notes are set negative in place on the shared summary items, not
                        // on copies. Exporting twice without reloading lstTableSummary keeps them
                        // negative. For example, a taxable value of 500 becomes -500 on the first
                        // export and stays -500 on the second.
                        var lstB2CSource = lstTableSummary.Where(x => x.NRBusinessType == "B2C").ToList();
                        // Debit notes only round-trip through decimal, which normalises the text
                        // form of each amount. An empty amount is treated as zero here, as in the
                        // sums below.
                        lstB2CSource.ForEach(x => {
                            // DocumentType must match this text exactly, including case and
                            // spacing; rows of any other type keep their amounts as stored.
                            if (x.DocumentType == "Credit Note")
                            {
                                // Math.Abs before negation makes the result negative whatever sign
                                // was stored, so 200 and -200 both become -200.
                                x.TaxableValue = Convert.ToString(-Math.Abs(ToDecimalOrZero(x.TaxableValue)));
                                x.Integratedtax = Convert.ToString(-Math.Abs(ToDecimalOrZero(x.Integratedtax)));
                                x.Centraltax = Convert.ToString(-Math.Abs(ToDecimalOrZero(x.Centraltax)));
                                x.StateUTtax = Convert.ToString(-Math.Abs(ToDecimalOrZero(x.StateUTtax)));
                                x.Cess = Convert.ToString(-Math.Abs(ToDecimalOrZero(x.Cess)));
                            }
                            else if(x.DocumentType == "Debit Note")
                            {
                                // Debit notes keep their stored sign: 300 stays 300 and -300 stays
                                // -300.
                                x.TaxableValue = Convert.ToString(ToDecimalOrZero(x.TaxableValue));
                                x.Integratedtax = Convert.ToString(ToDecimalOrZero(x.Integratedtax));
                                x.Centraltax = Convert.ToString(ToDecimalOrZero(x.Centraltax));
                                x.StateUTtax = Convert.ToString(ToDecimalOrZero(x.StateUTtax));
                                x.Cess = Convert.ToString(ToDecimalOrZero(x.Cess));
                            }
                        });
                        // B2C rows collapse to one line per place of supply, IGST flag and rate,
                        // and document numbers are dropped. For example, two invoices to one place
                        // of supply at rate 18 with taxable values 1000 and 500, plus a credit
                        // note stored as 200, give one row with TaxableValue 1300. NRBusinessType
                        // is part of the key but has the same value for every row here.
                        lstB2C = lstB2CSource.GroupBy(x =>  new 
                        { x.NRBusinessType, x.PlaceofSupply, x.IGSTAct, x.Rate })
                         .Select(z => new ANX1ExcelB2CInvoices()
                         {                            
                             PlaceofSupply = z.Key.PlaceofSupply,                            
                             DiffTaxRate = string.Empty,
                             IsIGST = z.Key.IGSTAct,                          
                             Rate = Convert.ToDouble(z.Key.Rate),
                             TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                             IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                             CGST = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)),
                             SGST = z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)),
                             Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                         }).ToList();

                        #endregion

                        #region B2B

                        // Every category below follows one pattern: filter on the exact
                        // NRBusinessType code, group, then sum the amounts with empty strings
                        // counted as zero. Unlike B2C, credit notes in these categories keep
                        // whatever sign they were stored with.
                        var lstB2BSource = lstTableSummary.Where(x => x.NRBusinessType == "SalB2B").ToList();
                        // When this branch is skipped, lstB2B stays empty and the B2B table keeps
                        // no columns.
                        if (lstB2BSource.Count() > 0 && lstB2BSource != null)
                        {
                            // The key holds the document fields plus HSN and rate, so one document
                            // yields one row per distinct HSN and rate pair. For example, an
                            // invoice with items at HSN A rate 18 and HSN B rate 12 gives two rows
                            // carrying the same DocNo and DocValue. Items of one document need
                            // identical InvoiceValue text, or the document splits into further
                            // rows. LegalName is taken from sComapnyName for every row, not from
                            // the row itself.
                            lstB2B = lstB2BSource.GroupBy(x => new
                            { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.IGSTAct, x.HSN, x.Rate })
                            .Select(z => new ANX1ExcelB2BInvoices()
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
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                            }).ToList();
                        }
                       
                        #endregion

                        #region Export

                        // Export rows carry no GSTIN or place of supply. The key adds the export
                        // type, port and shipping bill fields, and only IGST and cess are summed;
                        // central and state tax are not part of this layout.
                        var lstEXPSource = lstTableSummary.Where(x => x.NRBusinessType == "EXP").ToList();
                        if (lstEXPSource.Count() > 0 && lstEXPSource != null)
                        {
                            lstEXP = lstEXPSource.GroupBy(x => new
                            { x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.ExportType, x.PortCode, x.ShippingBillNumber, x.ShippingBilldate, x.HSN, x.Rate })
                            .Select(z => new ANX1ExcelEXPInvoices()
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
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                            }).ToList();
                        }

                        #endregion

                        #region SEZ

                        // SEZ supplies come from EXPSEZ rows, a separate code from the plain EXP
                        // rows above. Each row has one NRBusinessType, so it lands in at most one
                        // of the two categories.
                        var lstSEZSource = lstTableSummary.Where(x => x.NRBusinessType == "EXPSEZ").ToList();
                        if (lstSEZSource.Count() > 0 && lstSEZSource != null)
                        {
                            // PaymentType maps the stored export type to a code. Exactly "SEZ
                            // supplies with payment" gives WPAY; any other text, including null or
                            // a different spelling, gives WOPAY.
                            lstSEZ = lstSEZSource.GroupBy(x => new
                            { x.GSTIN,x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.ExportType, x.HSN, x.Rate })
                            .Select(z => new ANX1ExcelSEZInvoices()
                            {
                                GSTIN = z.Key.GSTIN,
                                LegalName = sComapnyName,
                                DocType = z.Key.DocumentType,
                                DocNo = z.Key.DocumentNumber,
                                DocDate = z.Key.Documentdate,
                                DocValue = Convert.ToDouble(z.Key.InvoiceValue),
                                PlaceofSupply = z.Key.PlaceofSupply,
                                PaymentType = z.Key.ExportType == "SEZ supplies with payment" ? "WPAY" : "WOPAY",
                                DiffTaxRate = string.Empty,
                                ClaimRefund = string.Empty,
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                            }).ToList();
                        }

                        #endregion

                        #region Deemed

                        // Deemed-export rows use the same key as B2B and add an empty ClaimRefund
                        // column alongside the IGST flag.
                        var lstDeSource = lstTableSummary.Where(x => x.NRBusinessType == "DE").ToList();
                        if (lstDeSource.Count() > 0 && lstDeSource != null)
                        {
                            lstDe = lstDeSource.GroupBy(x => new
                            { x.GSTIN, x.DocumentType, x.DocumentNumber, x.Documentdate, x.InvoiceValue, x.PlaceofSupply, x.IGSTAct, x.HSN, x.Rate })
                            .Select(z => new ANX1ExcelDEInvoices()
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
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                            }).ToList();
                        }

                        #endregion

                        #region ReverseCharge

                        // Reverse-charge rows have no document number in their key. All documents
                        // from one supplier that share place of supply, document type, IGST flag,
                        // HSN and rate therefore merge into one row.
                        var lstReverseChargeSource = lstTableSummary.Where(x => x.NRBusinessType == "RCM").ToList();
                        if (lstReverseChargeSource.Count() > 0 && lstReverseChargeSource != null)
                        {
                            // SupplyType compares the first two characters of the place of supply
                            // with iPrefPOSCode padded to two digits. With iPrefPOSCode 7 the
                            // padded code is "07", so a place of supply starting "07" is
                            // Intra-State and one starting "27" is Inter-State. A null place of
                            // supply, or one shorter than two characters, throws and ends the
                            // export in the catch.
                            lstReverseCharge = lstReverseChargeSource.GroupBy(x => new
                            { x.GSTIN, x.PlaceofSupply, x.DocumentType, x.IGSTAct, x.HSN, x.Rate })
                             .Select(z => new ANX1ExcelREVInvoices()
                             {
                                 GSTIN = z.Key.GSTIN,
                                 LegalName = sComapnyName,
                                 PlaceofSupply = z.Key.PlaceofSupply,
                                 DiffTaxRate = string.Empty,
                                 IsIGST = z.Key.IGSTAct,
                                 SupplyType = z.Key.PlaceofSupply.Substring(0, 2) == iPrefPOSCode.ToString("00") ? "Intra-State" : "Inter-State",
                                 HSNCode = z.Key.HSN,
                                 Rate = Convert.ToDouble(z.Key.Rate),
                                 TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                 IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                 CGST = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)),
                                 SGST = z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)),
                                 Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                             }).ToList();
                        }

                        #endregion

                        #region ImportofServices

                        // Import-of-services rows are summed per place of supply, HSN and rate
                        // only, so different suppliers merge; no GSTIN or document field is
                        // written out.
                        var lstImportServiceSource = lstTableSummary.Where(x => x.NRBusinessType == "IMPS").ToList();
                        if (lstImportServiceSource.Count() > 0 && lstImportServiceSource != null)
                        {
                            lstImportService = lstImportServiceSource.GroupBy(x => new 
                            { x.PlaceofSupply, x.HSN, x.Rate })
                            .Select(z => new ANX1ExcelIMPSInvoices()
                            {
                                PlaceofSupply = z.Key.PlaceofSupply,                               
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                            }).ToList();
                        }

                        #endregion

                        #region ImportofGoods

                        // Import-of-goods rows are grouped per bill of entry with its port, date
                        // and value, then per place of supply, HSN and rate. DocumentType is
                        // written as the fixed text Bill of Entry, whatever the row holds.
                        var lstImportGoodsSource = lstTableSummary.Where(x => x.NRBusinessType == "IMPG").ToList();
                        if (lstImportGoodsSource.Count() > 0 && lstImportGoodsSource != null)
                        {
                            lstImportGoods = lstImportGoodsSource.GroupBy(x => new { x.PortCode, x.BillNumber, x.Billofentrydate, x.Billofentryvalue, x.PlaceofSupply, x.HSN, x.Rate })
                            .Select(z => new ANX1ExcelIMPGInvoices()
                            {
                                DocumentType= "Bill of Entry",
                                PortCode = z.Key.PortCode,
                                BillofEntryNumber = z.Key.BillNumber,
                                BillofEntryDate = z.Key.Billofentrydate,
                                BillofEntryValue = z.Key.Billofentryvalue,
                                PlaceofSupply = z.Key.PlaceofSupply,
                                HSNCode = z.Key.HSN,
                                Rate = Convert.ToDouble(z.Key.Rate),
                                TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                            }).ToList();
                        }

                        #endregion

                        #region ImportofgoodsfromSEZ

                        // Imports from SEZ keep the supplier GSTIN and the row's own document type
                        // in the key. The summed IGST and cess go into the IGSTPaid and CessPaid
                        // fields.
                        var lstImportGoodsSezSource = lstTableSummary.Where(x => x.NRBusinessType == "IMPGSEZ").ToList();
                        if (lstImportGoodsSezSource.Count() > 0 && lstImportGoodsSezSource != null)
                        {
                            lstImportGoodsSez = lstImportGoodsSezSource.GroupBy(x => new 
                            { x.GSTIN, x.DocumentType, x.PortCode, x.BillNumber, x.Billofentrydate, x.Billofentryvalue, x.PlaceofSupply, x.HSN, x.Rate })
                            .Select(z => new ANX1ExcelIMPGSEZInvoices()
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
                                CessPaid = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                            }).ToList();
                        }

                        #endregion

                        #region EcommercesSupplies

                        // E-commerce rows are grouped per operator GSTIN, document type and rate,
                        // but neither document type nor rate is copied out. Two result rows can
                        // therefore share a GSTIN with nothing visible showing how they differ.
                        // NetValofSupplies sums invoice value rather than taxable value, and the
                        // made and returned values are left empty.
                        var lstEcommerceSuppliesSource = lstTableSummary.Where(x => x.NRBusinessType == "EcomSales").ToList();

                        if (lstEcommerceSuppliesSource.Count() > 0 && lstEcommerceSuppliesSource != null)
                        {
                            lstEcommerceSupplies = lstEcommerceSuppliesSource.GroupBy(x => new { x.EcommerceGSTIN, x.DocumentType, x.Rate })
                            .Select(z => new ANX1ExcelEcomInvoices()
                            {
                                GSTINeCom = z.Key.EcommerceGSTIN,
                                LegalName = sComapnyName,
                                ValSuppliesmade = string.Empty,
                                ValSuppliesreturns = string.Empty,
                                NetValofSupplies = z.Sum(k => string.IsNullOrEmpty(k.InvoiceValue) ? 0 : Convert.ToDouble(k.InvoiceValue)),
                                IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                CGST = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)),
                                SGST = z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)),
                                Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                            }).ToList();
                        }

                        #endregion

                        // The count adds raw source rows before grouping, not the rows that will
                        // be written. So 19001 summary rows block the export even if they would
                        // group into a few hundred lines. Rows whose NRBusinessType matches no
                        // category are neither counted nor exported.
                        int count = lstB2CSource.Count() + lstB2BSource.Count() + lstEXPSource.Count() + lstSEZSource.Count() + lstDeSource.Count() + lstReverseChargeSource.Count() +
                            lstImportServiceSource.Count() + lstImportGoodsSource.Count() + lstImportGoodsSezSource.Count() + lstEcommerceSuppliesSource.Count();
                        // Both the template and the output location are built by plain
                        // concatenation onto the application base directory with no separator
                        // added, so the code relies on BaseDirectory ending with one.
                        string path = System.AppDomain.CurrentDomain.BaseDirectory.ToString();
                        string pathsample = path + "GST Template";
                        if (Directory.Exists(pathsample))
                        {
                            string pathExcel = pathsample + "\\Ret1_ANX1_Excel_Workbook_Template.xlsx";
                            if (File.Exists(pathExcel))
                            {
                                List<string> lstExported = new List<string>();
                                string path1 = string.Empty;
                                // The output folder is created on demand. A failure to create it
                                // throws into the catch.
                                string path3 = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "New GSTReturns Upload";
                                if (!Directory.Exists(path3))
                                {
                                    Directory.CreateDirectory(path3);
                                }
                                // Above 19000 source rows this block is skipped with no message,
                                // and the method ends at the shared return with false and no file
                                // written.
                                if (count <= 19000)
                                {
                                    // Only categories that produced grouped rows are converted;
                                    // the others keep their column-less tables from the start.
                                    if (lstB2C.Count > 0){dtElgB2C = ToDataTable(lstB2C);}
                                    if (lstB2B.Count > 0){dtElgB2B = ToDataTable(lstB2B);}
                                    if (lstEXP.Count > 0){dtELGEXP = ToDataTable(lstEXP);}
                                    if (lstSEZ.Count > 0){dtELGSEZ = ToDataTable(lstSEZ);}
                                    if (lstDe.Count > 0){dtELGDe = ToDataTable(lstDe);}
                                    if (lstReverseCharge.Count > 0){dtELGReverseCharge = ToDataTable(lstReverseCharge);}
                                    if (lstImportService.Count > 0){dtElgImportService = ToDataTable(lstImportService);}
                                    if (lstImportGoods.Count > 0){dtElgImportGoods = ToDataTable(lstImportGoods);}
                                    if (lstImportGoodsSez.Count > 0){dtElgImportGoodsSez = ToDataTable(lstImportGoodsSez);  }
                                    if (lstEcommerceSupplies.Count > 0){dtElgEcommerceSupplies = ToDataTable(lstEcommerceSupplies);}

                                    // The file name joins the period text, the current time as
                                    // HHmmss and the GSTIN. For example, a run at 14:05:09 gives
                                    // <period>_140509_<GSTIN>.xlsx, so two exports within the same
                                    // second produce the same name.
                                    path1 = path3 + "\\" + _Statuatoryreturns.sMonthQuarterFY + "_" + System.DateTime.Now.ToString("HHmmss") + "_" + sGSTIN + ".xlsx";
                                    // The ten tables are passed by position, so their order here
                                    // must match the parameter order of
                                    // UploadDataToAnx1ExcelTemplate.
                                    isExported = UploadDataToAnx1ExcelTemplate(pathExcel, path1, dtElgB2C, dtElgB2B, dtELGEXP, dtELGSEZ, dtELGDe, dtELGReverseCharge, dtElgImportService, dtElgImportGoods, dtElgImportGoodsSez, dtElgEcommerceSupplies);
                                    if (isExported)
                                    {
                                        lstExported.Add(path1);
                                        // The success message is shown before the file is opened,
                                        // and this path returns directly instead of reaching the
                                        // shared exit.
                                        FControls.FMessageBox.Show("Exported successfully.", "Focus8GST",MessageBoxButton.OK, MessageBoxImage.Information);
                                        if (File.Exists(path1))
                                        {
                                            // Process.Start hands the path to the shell, which
                                            // opens it with the program associated with the file
                                            // type. A COMException from that is ignored so a
                                            // completed export still returns true; other
                                            // exceptions reach the outer catch.
                                            try { System.Diagnostics.Process.Start(path1); }
                                            catch (System.Runtime.InteropServices.COMException) { };
                                        }
                                        return isExported;
                                    }
                                }
                            }
                            else
                            {
                                // A missing template, like a missing folder below, returns false
                                // at once with a message. Unlike the purchase-register path, these
                                // two cases are not written to the log.
                                FControls.FMessageBox.Show("New GSTReturns Upload template file (Ret1_ANX1_Excel_Workbook_Template.xlsx) does not exists in GST Template folder.", "Focus8GST",MessageBoxButton.OK, MessageBoxImage.Information);
                                return false;
                            }
                        }
                        else
                        {
                            FControls.FMessageBox.Show("GST Template folder does not exists in focus folder.", "Focus8GST",MessageBoxButton.OK, MessageBoxImage.Information);
                            return false;
                        }
                    }
                    else if(cmbTypeofReturn.SelectedIndex == 2)
                    {
                        // Purchase-register branch: the same folder checks and output naming, a
                        // different template, and no row limit.
                        string path = System.AppDomain.CurrentDomain.BaseDirectory.ToString();
                        string pathsample = path + "GST Template";
                        if (Directory.Exists(pathsample))
                        {
                            string pathExcel = pathsample + "\\Ret1_PurchaseRegister_Template V1.0.xlsx";
                            if (File.Exists(pathExcel))
                            {
                                DataTable dtExcelTemplate = new DataTable();
                                List<ANX2ExcelInvoices> lstExcelTemplate = new List<ANX2ExcelInvoices>();
                                // Every summary row is used here with no NRBusinessType filter,
                                // and credit notes keep their stored sign.
                                var lstPurchase = lstTableSummary.ToList();

                                // One row is produced per supplier GSTIN, business type and
                                // document, summing across that document's items. TypeofSupply is
                                // B2B only for PurB2B rows and empty for any other type. TotalTax
                                // adds the four tax sums, so CGST 45, SGST 45, IGST 0 and cess 0
                                // give 90. LegalName here comes from objPref.sCompanyName rather
                                // than sComapnyName.
                                lstExcelTemplate = lstPurchase.GroupBy(x => new { x.GSTIN, x.NRBusinessType, x.DocumentType, x.DocumentNumber, x.Documentdate })
                                    .Select(z => new ANX2ExcelInvoices()
                                    {
                                        GSTIN = z.Key.GSTIN,
                                        LegalName = objPref.sCompanyName,
                                        TypeofSupply = z.Key.NRBusinessType == "PurB2B" ? "B2B" : "",
                                        DocumentType = z.Key.DocumentType,
                                        DocumentNumber = z.Key.DocumentNumber,
                                        DocumentDate = z.Key.Documentdate,
                                        TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDouble(k.TaxableValue)),
                                        TotalTax = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)) +
                                        z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)) +
                                        z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)) +
                                        z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),

                                        IGST = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDouble(k.Integratedtax)),
                                        CGST = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDouble(k.Centraltax)),
                                        SGST = z.Sum(k => string.IsNullOrEmpty(k.StateUTtax) ? 0 : Convert.ToDouble(k.StateUTtax)),
                                        Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDouble(k.Cess)),
                                    }).ToList();
                                if (lstExcelTemplate.Count() > 0)
                                {
                                    dtExcelTemplate = ToDataTable(lstExcelTemplate);
                                }

                                string path1 = string.Empty;
                                string path3 = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "New GSTReturns Upload";
                                if (!Directory.Exists(path3))
                                {
                                    Directory.CreateDirectory(path3);
                                }
                                path1 = path3 + "\\" + _Statuatoryreturns.sMonthQuarterFY + "_" + System.DateTime.Now.ToString("HHmmss") + "_" + sGSTIN + ".xlsx";
                                isExported = false;
                                string errmsg = string.Empty;
                                // errmsg starts empty and is filled through ref by the upload
                                // method. It is the only failure detail shown and logged below.
                                isExported = UploadDataToAnx2ExcelTemplate(pathExcel, path1, dtExcelTemplate, ref errmsg);
                                if (isExported)
                                {
                                    FControls.FMessageBox.Show("Exported successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    if (File.Exists(path1))
                                    {
                                        try { System.Diagnostics.Process.Start(path1); }
                                        catch (System.Runtime.InteropServices.COMException) { }
                                    }
                                }
                                else
                                {
                                    FControls.FMessageBox.Show(errmsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    // The log line carries the current time and a method tag so it
                                    // can be traced back to this export.
                                    global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] ExportToExcel : " + errmsg);
                                }
                            }
                            else
                            {
                                // In this branch a missing file or folder is both shown and
                                // logged, and the method then returns false at the shared exit.
                                FControls.FMessageBox.Show("New GSTReturns Upload template file (Ret1_PurchaseRegister_Template V1.xlsx) does not exists in GST Template folder", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] ExportToExcel : New GSTReturns Upload template file (Ret1_PurchaseRegister_Template V1.xlsx) does not exists in GST Template folder");
                            }
                        }
                        else
                        {
                            FControls.FMessageBox.Show("GST Template folder does not exists in focus folder.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] ExportToExcel : GST Template folder does not exists in focus folder.");
                        }
                    }
                    // Shared exit for the purchase path and for an ANX1 export that was blocked or
                    // whose upload failed. It also returns false for any type-of-return index
                    // other than 1 or 2.
                    return isExported;
                }
                else
                {
                    FControls.FMessageBox.Show("No data found to export.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }
            catch (Exception ex)
            { 
                // Exceptions from either path end up here, including parse errors from Convert, a
                // short or null place of supply, and file system errors. The message is shown and
                // logged, and the method returns false.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] ExportToExcel : " + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Parses a stored amount for the B2C note adjustment. Null or empty gives 0; anything else
        /// goes through Convert.ToDecimal with the current culture and throws FormatException if it
        /// is not a number, which ends the export in the catch. For example, "250.75" under a
        /// culture that uses a dot as the decimal separator gives 250.75.
        /// </summary>
        private static decimal ToDecimalOrZero(string value)
        {
            return string.IsNullOrEmpty(value) ? 0 : Convert.ToDecimal(value);
        }

        #endregion
    }
}
