/*
 * Turns one period's invoice lists into GSTR-1 section data. Each non-null input list is grouped
 * and totalled, then mapped to section records stored in GSTR1ResponseData under the keys B2CL,
 * B2CS, EXP, B2B, CDNR, CDNUR, AT and TXPD. Matching display rows flagged "D" are appended to
 * ListGST1. GSTR1ResponseData is cleared at the start, but ListGST1 is only ever appended to here,
 * so rows from earlier calls remain unless the caller clears it. The B2CS step refills the product
 * lists on ValidateB2b, the CDNR step refills the CDNR product lists from the "HSNCodes" template,
 * and the grouped B2CS rows are returned.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BLApp = DradeVel.BL;
using BL = DradeVel.BL;
using UIApp = DradeVel.UI;
using GSTN = Focus.GSTN.API;
using GstnTPAPI = Focus.GSTN.API;
using IMAGE = System.Windows.Controls.Image;
using DradeVel.DataStructs;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DradeVel.UI;
using TelsaRix.Schema.Models.GSTR1;
using NILInvoices = TelsaRix.Schema.Models.GSTR1.NILJs;
using TelsaRix.Schema;
using System.IO.Compression;



namespace DradeVel.UI
{
    public partial class grdMainGSTR1 : Grid
    {
       
        #region GSTR1 CODE

        /// <summary>
        /// Any of the seven lists may be null, and a null list simply skips its section. The B2B
        /// and B2C detail part also depends on GlobalVariables.gB2bB2CImported, and the blocks run
        /// in a fixed order that sets the order of rows in ListGST1.
        /// </summary>
        private List<GridB2CSInvoices> GSTR1B2CDataFiltering(List<GridB2CSInvoices> B2Cnvoices, List<B2BB2CEXPInvoices> B2CLInvoices, List<ATInvoices> ATInvoices1, List<ATADJInvoices> ATADJInvoices1, List<CDNRCDNURInvoices> CDNRCDNURInvoices1, List<CDNRCDNURInvoices> CDNRBNURInvoices1, List<NILInvoices> NILInvoices1)
        {
            // Read only at the TXPD step, where adjustment records with a zero rate are compared
            // against this value.
            string EcomTIN = GlobalVariables.gGstin;
            // Cleared so that each section key can be added once per call. The dictionary rebuilt
            // at the end of the method throws on a repeated key, so a second Add of the same
            // section name would fail.
            GSTR1ResponseData.Clear();
            // Receives the final B2CS section records. It is declared here but only filled inside
            // the B2CS block further down.
            List<B2CSJs> B2CSJs2 = new List<B2CSJs>();


            List<GridB2CSInvoices> B2CSList141 = new List<GridB2CSInvoices>();
            if (B2Cnvoices != null)
            {
                // One summary row per distinct combination of type, EcomTIN, date, rate, place of
                // supply, business type and document, with taxable value and every tax summed.
                // Example: two lines sharing that key with taxable 100 and 250 and IGST 18 and 45
                // give one row with 350 and 63.
                B2CSList141.AddRange(B2Cnvoices.GroupBy(x => new { x.Type, x.EcomTIN, x.InvDate, x.Rate, x.PlaceofSupply, x.BusinessType, x.Document })
                .Select(y => new GridB2CSInvoices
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
                    Document = Convert.ToString(y.Key.Document),
                    BusinessType = Convert.ToString(y.Key.BusinessType)
                }));
            }
            // A deferred query over the summary rows with a non-zero InvValue, yielding their
            // dates. It is not materialised, so it is evaluated again against B2CSList141 each
            // time Contains is called in the B2CL step.
            var B2CSNPI = B2CSList141.Where(x => x.InvValue != 0).Select(x => x.InvDate);

            List<GridB2CSInvoices> B2CSList143 = new List<GridB2CSInvoices>();
            if (B2Cnvoices != null)
            {
                // Copies every B2C line with a non-zero invoice value into new objects, item, HSN
                // and unit fields included, so they can feed both the B2CS section and product
                // validation. Lines whose InvValue is exactly 0 are left out here.
                B2CSList143.AddRange(B2Cnvoices.Where(x => x.InvValue != 0).Select(x => new GridB2CSInvoices
                {
                    Type = x.Type,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = x.BusinessType,
                    EcomTIN = x.EcomTIN,
                    InvDate = x.InvDate,
                    Rate = x.Rate,
                    Document = x.Document,
                    ItemName = x.ItemName,
                    HSN = x.HSN,
                    ProductCode = x.ProductCode,
                    Units = x.Units,
                    FUnits = x.FUnits,
                    ProdCategory = x.ProdCategory,
                    IsServc = x.IsServc,
                    CNDNUnit = x.CNDNUnit,
                    
                }));
            }
            // A deferred list of the dates of those per-line rows, kept for pruning in the B2CS
            // step.
            var B2CSNPI1 = B2CSList143.Where(x => x.InvValue != 0).Select(x => x.InvDate);

            if (B2CLInvoices != null)
            {
                // The B2CL section maps each line to one record with no grouping. Double amounts
                // are converted to decimal for the section model.
                List<B2CLJs> B2CLJss = B2CLInvoices.Select(x => new B2CLJs
                {
                    inum = x.InvNo,
                    idt = x.InvDate,
                    val = Convert.ToDecimal(x.InvValue),
                    pos = x.PlaceofSupply,
                    rt = Convert.ToDecimal(x.Rate),
                    txval = Convert.ToDecimal(x.TaxableValue),
                    iamt = Convert.ToDecimal(x.IGSTAmount),
                    csamt = Convert.ToDecimal(x.Cess),
                    etin = x.EcomTIN
                }).ToList();
                foreach (var item in B2CLJss)
                {
                    // Keeps only the first two characters of the trimmed place of supply, so "
                    // 07-ABC " becomes "07". Blank values and values of two characters or fewer
                    // are left unchanged. The same rule is applied in every section below.
                    if (!string.IsNullOrWhiteSpace(item.pos) && item.pos.Trim().Length > 2)
                    {
                        item.pos = item.pos.Trim().Remove(2);
                    }
                }
                // The records are stored under "B2CL" before the display rows are built and
                // pruned, so the date filter below affects only what is shown, not the section
                // data.
                GSTR1ResponseData.Add("B2CL", B2CLJss);
                List<GSTR1Report> GSTR1ReportDatas = new List<GSTR1Report>();
                // One display row per B2CL record, flagged "D" and carrying the already trimmed
                // place of supply.
                GSTR1ReportDatas = B2CLJss.Select(y => new GSTR1Report()
                {
                    flag = "D",
                    inum = y.inum,
                    idt = y.idt,
                    val = Convert.ToDecimal(y.val),
                    pos = y.pos,
                    rt = Convert.ToDecimal(y.rt),
                    txval = Convert.ToDecimal(y.txval),
                    iamt = Convert.ToDecimal(y.iamt),
                    csamt = Convert.ToDecimal(y.csamt),
                    etin = y.etin,

                }).ToList();

                // Sorted by PadNumbers of the date, then the invoice number, then the place of
                // supply. Changing the key order changes the order of the rows in the grid.
                GSTR1ReportDatas = GSTR1ReportDatas.OrderBy(x => PadNumbers(x.idt))
                               .ThenBy(x => PadNumbers(x.inum))
                               .ThenBy(x => PadNumbers(x.pos)).ToList();
                // Drops display rows whose invoice date equals a date from the non-zero B2CS
                // summary rows. The matches are snapshotted with ToList first, so the list can be
                // changed safely inside the loop.
                var itemsToRemove5 = GSTR1ReportDatas.Where(x => B2CSNPI.Contains(x.idt)).ToList();
                foreach (var item in itemsToRemove5)
                {
                    GSTR1ReportDatas.Remove(item);
                }
                // B2CL rows go into ListGST1 first, and every later section appends after them.
                ListGST1.AddRange(GSTR1ReportDatas);
            }

            // B2CSList1412 holds the per-line report rows. B2CSList1413 holds one product record
            // per line, used for validation.
            List<GSTR1Report> B2CSList1412 = new List<GSTR1Report>();
            List<ValidateProduct> B2CSList1413 = new List<ValidateProduct>();
            // Both ValidateB2b product lists are emptied on every call and refilled only from B2C
            // lines with a non-zero value. With no B2C input they stay empty.
            ValidateB2b.ValidateProductHSNCode.Clear();
            ValidateB2b.ValidateProductCode.Clear();
            if (B2CSList143 != null)
            {
                B2CSList1412.AddRange(B2CSList143.Select(x => new GSTR1Report
                {
                    InvDate = x.InvDate,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = x.BusinessType,
                    EcomTIN = x.EcomTIN
                }));

                B2CSList1413.AddRange(B2CSList143.Select(x => new ValidateProduct
                {
                    Name = x.ItemName,
                    HSN = x.HSN,
                    ProductCode = x.ProductCode,
                    Units = x.Units,
                    FUnits = x.FUnits,
                    ProdCategory = x.ProdCategory,
                    IsServc = x.IsServc,
                    CNDNUnit = x.CNDNUnit
                }));

                // Grouping on every product field and keeping only the key yields one record per
                // distinct product combination. Example: three lines of the same item with the
                // same HSN, code and units give one record.
                ValidateB2b.ValidateProductHSNCode.AddRange(B2CSList1413.GroupBy(x => new
                {
                    x.Name,
                    x.HSN,
                    x.ProductCode,
                    x.Units,
                    x.FUnits,
                    x.ProdCategory,
                    x.IsServc,
                    x.CNDNUnit
                }).Select(y => new ValidateProduct
                {
                    Name = y.Key.Name,
                    HSN = y.Key.HSN,
                    ProductCode = y.Key.ProductCode,
                    Units = y.Key.Units,
                    FUnits = y.Key.FUnits,
                    ProdCategory = y.Key.ProdCategory,
                    IsServc = y.Key.IsServc,
                    CNDNUnit = y.Key.CNDNUnit
                }).ToList());

                // Anonymous types compare by value across all their properties, so Distinct here
                // removes repeated product combinations just as the grouping above does. The
                // survivors are then mapped back to ValidateProduct.
                ValidateB2b.ValidateProductCode.AddRange(B2CSList1413.Select(x => new
                {
                    ItemName = x.Name,
                    HSN = x.HSN,
                    ProductCode = x.ProductCode,
                    Units = x.Units,
                    FUnits = x.FUnits,
                    ProdCategory = x.ProdCategory,
                    IsServc = x.IsServc,
                    CNDNUnit = x.CNDNUnit
                }).Distinct().Select(x => new ValidateProduct
                {
                    Name = x.ItemName,
                    HSN = x.HSN,
                    ProductCode = x.ProductCode,
                    Units = x.Units,
                    FUnits = x.FUnits,
                    ProdCategory = x.ProdCategory,
                    IsServc = x.IsServc,
                    CNDNUnit = x.CNDNUnit
                }).ToList());
            }

            // B2CSList1412 is created above and is never null here, so this block runs on every
            // call. With no B2C input it stores an empty list under "B2CS".
            if (B2CSList1412 != null)
            {
                List<B2CSJs> B2CSJs1 = new List<B2CSJs>();
                // The section records come from the per-line copies, not from the grouped summary
                // rows, giving one record per B2C line with a non-zero invoice value.
                B2CSJs1 = B2CSList143.Select(x => new B2CSJs
                {
                    typ = x.Type,
                    etin = x.EcomTIN,
                    pos = x.PlaceofSupply,
                    rt = Convert.ToDecimal(x.Rate),
                    txval = Convert.ToDecimal(x.TaxableValue),
                    camt = Convert.ToDecimal(x.CGST),
                    samt = Convert.ToDecimal(x.SGST),
                    iamt = Convert.ToDecimal(x.IGST),
                    csamt = Convert.ToDecimal(x.Cess),

                }).ToList();
                // Removes records whose CGST, SGST and IGST are all zero. Cess is not checked, so
                // a line with camt 0, samt 0, iamt 0 and csamt 5 is removed.
                B2CSJs2 = B2CSJs1.Where(x => !(x.camt == 0 && x.samt == 0 && x.iamt == 0)).ToList();
                foreach (var item in B2CSJs2)
                {
                    if (!string.IsNullOrWhiteSpace(item.pos) && item.pos.Trim().Length > 2)
                    {
                        item.pos = item.pos.Trim().Remove(2);
                    }
                }
                // Ordered by rate, then by place of supply as plain text, then by PadNumbers of
                // the type, before being stored under "B2CS".
                B2CSJs2 = B2CSJs2.OrderBy(x => x.rt)
                                 .ThenBy(x => x.pos)
                                 .ThenBy(x => PadNumbers(x.typ)).ToList();
                GSTR1ResponseData.Add("B2CS", B2CSJs2);
                List<GSTR1Report> GSTR1ReportDatas = new List<GSTR1Report>();
                // Display rows come from the grouped summary rows whose InvValue is 0 and are
                // joined below with one row per B2C line.
                GSTR1ReportDatas = B2CSList141.Where(y => y.InvValue == 0).Select(y => new GSTR1Report()
                {
                    flag = "D",
                    Type = y.Type,
                    EcomTIN = y.EcomTIN,
                    pos = y.PlaceofSupply,
                    rt = Convert.ToDecimal(y.Rate),
                    txval = Convert.ToDecimal(y.TaxableValue),
                    camt = Convert.ToDecimal(y.CGST),
                    samt = Convert.ToDecimal(y.SGST),
                    iamt = Convert.ToDecimal(y.IGST),
                    csamt = Convert.ToDecimal(y.Cess),
                    Document = y.Document

                }).ToList();
                List<GSTR1Report> GSTR1ReportDatas1 = new List<GSTR1Report>();
                // A null EcomTIN becomes "" on these rows.
                GSTR1ReportDatas1 = B2CSList1412.Select(y => new GSTR1Report()
                {
                    flag = "D",
                    Type = y.Type,
                    EcomTIN = y.EcomTIN ?? "",
                    pos = y.PlaceofSupply,
                    rt = Convert.ToDecimal(y.Rate),
                    txval = Convert.ToDecimal(y.TaxableValue),
                    camt = Convert.ToDecimal(y.CGST),
                    samt = Convert.ToDecimal(y.SGST),
                    iamt = Convert.ToDecimal(y.IGST),
                    csamt = Convert.ToDecimal(y.Cess),
                    Document = y.Document
                }).ToList();


                GSTR1ReportDatas.AddRange(GSTR1ReportDatas1);

                // The combined rows are ordered by type, then EcomTIN, then PadNumbers of the
                // place of supply, and then appended to ListGST1.
                GSTR1ReportDatas = GSTR1ReportDatas.OrderBy(x => x.Type)
                              .ThenBy(x => x.EcomTIN)
                              .ThenBy(x => PadNumbers(x.pos)).ToList();
                ListGST1.AddRange(GSTR1ReportDatas);
                var itemsToRemove5 = GSTR1ReportDatas.Where(x => B2CSNPI1.Contains(x.idt)).ToList();
                foreach (var item in itemsToRemove5)
                {
                    GSTR1ReportDatas.Remove(item);
                }
            }

            List<B2BB2CEXPInvoices> Exp1Invoices = new List<B2BB2CEXPInvoices>();
            if (B2CLInvoices != null)
            {
                // Export lines are picked from the B2CL input by an InvType containing "EXP".
                // InvType must be non-null on every B2CL line, because Contains is called on it
                // both here and in the B2B step.
                Exp1Invoices.AddRange(B2CLInvoices.Where(x => x.InvType.Contains("EXP")));
            }

            if (Exp1Invoices.Count > 0)
            {
                List<B2BB2CEXPInvoices> ExpInvoices = new List<B2BB2CEXPInvoices>();
                ExpInvoices.AddRange(Exp1Invoices);
                // Trims the place of supply and replaces the four listed type labels with short
                // codes, so "Deemed Exp" becomes "DE". Any other label keeps its text.
                ExpInvoices.ToList().ForEach(x =>
                {
                    if (!string.IsNullOrWhiteSpace(x.PlaceofSupply) && x.PlaceofSupply.Trim().Length > 2)
                    {
                        x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                    }
                    switch (x.InvType)
                    {
                        case "Regular":
                            x.InvType = "R";
                            break;
                        case "SEZ supplies with payment":
                            x.InvType = "SEWP";
                            break;
                        case "SEZ supplies without payment":
                            x.InvType = "SEWOP";
                            break;
                        case "Deemed Exp":
                            x.InvType = "DE";
                            break;
                    }
                });


                List<B2BB2CEXPInvoices> GSTR1B2CInvoices12 = new List<B2BB2CEXPInvoices>();
                // One row per export invoice and rate. The key includes the number, date, type,
                // port code, shipping bill number and date, and invoice value, while taxable
                // value, IGST and cess are summed. Example: two 18 percent lines with taxable 1000
                // and 500 give one row of 1500.
                GSTR1B2CInvoices12.AddRange(ExpInvoices.GroupBy(x => new { x.InvNo, x.Rate, x.InvDate, x.InvType, x.PortCode, x.ShippingBillNo, x.ShippingBillDate, x.InvValue })
                .Select(y => new B2BB2CEXPInvoices
                {
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    InvValue = y.Key.InvValue,
                    InvType = y.Key.InvType,
                    PortCode = y.Key.PortCode,
                    ShippingBillNo = y.Key.ShippingBillNo,
                    ShippingBillDate = y.Key.ShippingBillDate,
                    Rate = y.Key.Rate,
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess)

                }));



                // Records whose export type is blank are dropped. A blank shipping bill number is
                // written as "".
                List<EXPJs> EXPJss1 = GSTR1B2CInvoices12.Select(x => new EXPJs
                {
                    exp_typ = x.InvType,
                    inum = x.InvNo,
                    idt = x.InvDate,
                    val = Convert.ToDecimal(x.InvValue),
                    sbpcode = x.PortCode,
                    sbnum = string.IsNullOrWhiteSpace(x.ShippingBillNo) ? "" : Convert.ToString(x.ShippingBillNo),
                    sbdt = x.ShippingBillDate,
                    rt = Convert.ToDecimal(x.Rate),
                    txval = Convert.ToDecimal(x.TaxableValue),
                    iamt = Convert.ToDecimal(x.IGSTAmount),
                    csamt = Convert.ToDecimal(x.Cess)
                }).Where(y => !string.IsNullOrWhiteSpace(y.exp_typ)).ToList();
                List<GSTR1Report> GSTR1ReportDatas = new List<GSTR1Report>();
                foreach (var item in EXPJss1)
                {
                    GSTR1Report GSTR1Report = new GSTR1Report();
                    // OrderByDescending on a true/false test puts matching lines first, and LINQ
                    // sorting is stable, so FirstOrDefault returns the first input line matching
                    // type, value, taxable value, IGST and cess. If none match, it returns the
                    // first line of the list, and it returns null only for an empty list, which
                    // leaves an empty report row.
                    var B2BB2CEXPInvoices = ExpInvoices.OrderByDescending(x => x.InvType == item.exp_typ && x.InvValue == Convert.ToDouble(item.val) && x.TaxableValue == Convert.ToDouble(item.txval)
                    && x.IGSTAmount == Convert.ToDouble(item.iamt) && x.Cess == Convert.ToDouble(item.csamt)).FirstOrDefault();
                    if (B2BB2CEXPInvoices != null)
                    {
                        GSTR1Report.exp_typ = item.exp_typ;
                        GSTR1Report.InvNo = B2BB2CEXPInvoices.InvNo;
                        GSTR1Report.InvDate = B2BB2CEXPInvoices.InvDate;
                        GSTR1Report.InvValue = B2BB2CEXPInvoices.InvValue;
                        GSTR1Report.sbpcode = B2BB2CEXPInvoices.PortCode;
                        GSTR1Report.sbnum = B2BB2CEXPInvoices.ShippingBillNo;
                        GSTR1Report.sbdt = B2BB2CEXPInvoices.ShippingBillDate;
                        // The rate and amounts come from the grouped record, while the number,
                        // dates, port and shipping bill come from the matched input line.
                        GSTR1Report.Rate = Convert.ToDouble(item.rt);
                        GSTR1Report.TaxableValue = Convert.ToDouble(item.txval);
                        GSTR1Report.IGST = Convert.ToDouble(item.iamt);
                        GSTR1Report.Cess = Convert.ToDouble(item.csamt);
                        GSTR1Report.flag = "D";
                    }
                    GSTR1ReportDatas.Add(GSTR1Report);
                }
                // The section records and the display rows are sorted separately, each by
                // PadNumbers of date, number and export type.
                EXPJss1 = EXPJss1.OrderBy(x => PadNumbers(x.idt))
                                 .ThenBy(x => PadNumbers(x.inum))
                                 .ThenBy(x => PadNumbers(x.exp_typ)).ToList();

                GSTR1ReportDatas = GSTR1ReportDatas.OrderBy(x => PadNumbers(x.InvDate))
                                 .ThenBy(x => PadNumbers(x.InvNo))
                                 .ThenBy(x => PadNumbers(x.exp_typ)).ToList();
                // "EXP" is stored only when at least one export line exists. Otherwise the key is
                // absent from GSTR1ResponseData.
                GSTR1ResponseData.Add("EXP", EXPJss1);

                ListGST1.AddRange(GSTR1ReportDatas);

            }
            // The B2B and B2C detail rows are built only when gB2bB2CImported is null or empty.
            // Otherwise this whole block is skipped and no "B2B" key is added.
            if (String.IsNullOrEmpty(GlobalVariables.gB2bB2CImported))
            {
                //#18 GSTR1B2CDetailedInvoices
                List<B2BB2CEXPInvoices> GSTR1B2CInvoices = new List<B2BB2CEXPInvoices>();
                if (B2CLInvoices != null)
                {
                    GSTR1B2CInvoices.AddRange(B2CLInvoices.Where(x => !x.InvType.Contains("EXP")));
                }
                List<B2BB2CEXPInvoices> GSTR1B2CInvoices1 = new List<B2BB2CEXPInvoices>();
                // One row per invoice and rate for the B2B section, with recipient GSTIN, reverse
                // charge, type and EcomTIN also in the key. Taxable value, all three taxes and
                // cess are summed within each group.
                GSTR1B2CInvoices1.AddRange(GSTR1B2CInvoices.GroupBy(x => new { x.InvNo, x.Rate, x.GSTIN, x.InvDate, x.PlaceofSupply, x.ReverseCharge, x.InvType, x.EcomTIN, x.InvValue })
                .Select(y => new B2BB2CEXPInvoices
                {
                    GSTIN = Convert.ToString(y.Key.GSTIN),
                    InvNo = Convert.ToString(y.Key.InvNo),
                    InvDate = Convert.ToString(y.Key.InvDate),
                    InvValue = Convert.ToDouble(y.Key.InvValue),
                    PlaceofSupply = Convert.ToString(y.Key.PlaceofSupply),
                    ReverseCharge = Convert.ToString(y.Key.ReverseCharge),
                    InvType = Convert.ToString(y.Key.InvType),
                    EcomTIN = Convert.ToString(y.Key.EcomTIN),
                    Rate = Convert.ToDouble(y.Key.Rate),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess)
                }));

                List<B2BJs> B2BJs1 = GSTR1B2CInvoices1.Select(x => new B2BJs
                {
                    ctin = x.GSTIN,
                    inum = x.InvNo,
                    idt = x.InvDate,
                    val = Convert.ToDecimal(x.InvValue),
                    pos = x.PlaceofSupply,
                    rchrg = x.ReverseCharge,
                    inv_typ = x.InvType,
                    etin = x.EcomTIN,
                    rt = Convert.ToDecimal(x.Rate),
                    txval = Convert.ToDecimal(x.TaxableValue),
                    camt = Convert.ToDecimal(x.CGSTAmount),
                    samt = Convert.ToDecimal(x.SGSTAmount),
                    iamt = Convert.ToDecimal(x.IGSTAmount),
                    csamt = Convert.ToDecimal(x.Cess)
                }).ToList();
                // Sorted by PadNumbers of date, number and recipient GSTIN, then stored under
                // "B2B".
                B2BJs1 = B2BJs1.OrderBy(x => PadNumbers(x.idt))
                                 .ThenBy(x => PadNumbers(x.inum))
                                 .ThenBy(x => PadNumbers(x.ctin)).ToList();
                GSTR1ResponseData.Add("B2B", B2BJs1);

                List<B2BB2CEXPInvoices> GSTR1B2CInvoices2 = new List<B2BB2CEXPInvoices>();
                // A second grouping without GSTIN, reverse charge or type, summing only taxable
                // value, IGST and cess. It feeds only the display rows built below, and none of
                // its output goes into GSTR1ResponseData.
                GSTR1B2CInvoices2.AddRange(GSTR1B2CInvoices.GroupBy(x => new { x.InvNo, x.Rate, x.InvDate, x.PlaceofSupply, x.EcomTIN, x.InvValue })
                .Select(y => new B2BB2CEXPInvoices
                {
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    InvValue = y.Key.InvValue,
                    PlaceofSupply = y.Key.PlaceofSupply,
                    EcomTIN = y.Key.EcomTIN,
                    Rate = Convert.ToDouble(y.Key.Rate),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess)

                }));

                List<B2BJs> B2BJss2 = GSTR1B2CInvoices2.Select(x => new B2BJs
                {
                    ctin = x.GSTIN,
                    inum = x.InvNo,
                    idt = x.InvDate,
                    val = Convert.ToDecimal(x.InvValue),
                    pos = x.PlaceofSupply,
                    rchrg = x.ReverseCharge,
                    inv_typ = x.InvType,
                    etin = x.EcomTIN,
                    rt = Convert.ToDecimal(x.Rate),
                    txval = Convert.ToDecimal(x.TaxableValue),
                    camt = Convert.ToDecimal(x.CGSTAmount),
                    samt = Convert.ToDecimal(x.SGSTAmount),
                    iamt = Convert.ToDecimal(x.IGSTAmount),
                    csamt = Convert.ToDecimal(x.Cess)
                }).ToList();

                List<GSTR1Report> B2B1Inv2 = new List<GSTR1Report>();
                foreach (var item in B2BJss2)
                {
                    GSTR1Report GSTR1Report = new GSTR1Report();
                    // The same first-match lookup as in the export block, here matching number,
                    // date, place of supply, EcomTIN and value against the non-export input lines.
                    var B2BB2CEXPInvoices = GSTR1B2CInvoices.OrderByDescending(x => x.InvNo == item.inum && x.InvDate == item.idt && x.PlaceofSupply == item.pos
                    && x.EcomTIN == item.etin && x.InvValue == Convert.ToDouble(item.val)).FirstOrDefault();
                    if (B2BB2CEXPInvoices != null)
                    {
                        GSTR1Report.flag = "D";
                        GSTR1Report.InvNo = B2BB2CEXPInvoices.InvNo;
                        GSTR1Report.InvDate = B2BB2CEXPInvoices.InvDate;
                        GSTR1Report.InvValue = B2BB2CEXPInvoices.InvValue;
                        GSTR1Report.PlaceofSupply = B2BB2CEXPInvoices.PlaceofSupply;
                        GSTR1Report.EcomTIN = B2BB2CEXPInvoices.EcomTIN;
                        GSTR1Report.Rate = Convert.ToDouble(item.rt);
                        GSTR1Report.TaxableValue = Convert.ToDouble(item.txval);
                        GSTR1Report.IGST = Convert.ToDouble(item.iamt);
                        GSTR1Report.Cess = Convert.ToDouble(item.csamt);
                    }
                    B2B1Inv2.Add(GSTR1Report);
                }

                // These B2CL-shaped records are trimmed and sorted only to drive the display rows
                // below. They are not stored under any key.
                List<B2CLJs> B2CSJss1 = GSTR1B2CInvoices2.Select(x => new B2CLJs
                {
                    inum = x.InvNo,
                    idt = x.InvDate,
                    val = Convert.ToDecimal(x.InvValue),
                    pos = x.PlaceofSupply,
                    rt = Convert.ToDecimal(x.Rate),
                    txval = Convert.ToDecimal(x.TaxableValue),
                    iamt = Convert.ToDecimal(x.IGSTAmount),
                    csamt = Convert.ToDecimal(x.Cess),
                    etin = x.EcomTIN
                }).ToList();
                foreach (var item in B2CSJss1)
                {
                    if (!string.IsNullOrWhiteSpace(item.pos) && item.pos.Trim().Length > 2)
                    {
                        item.pos = item.pos.Trim().Remove(2);
                    }
                }
                B2CSJss1 = B2CSJss1.OrderBy(x => PadNumbers(x.idt))
                                .ThenBy(x => PadNumbers(x.inum))
                                .ThenBy(x => PadNumbers(x.pos)).ToList();

                List<GSTR1Report> B2B1Inv1 = new List<GSTR1Report>();
                foreach (var item in B2CSJss1)
                {
                    GSTR1Report GSTR1Report = new GSTR1Report();
                    // This lookup matches on place of supply, value, taxable value, IGST, cess and
                    // rate rather than on invoice number.
                    var B2BB2CEXPInvoices = GSTR1B2CInvoices.OrderByDescending(x => x.PlaceofSupply == item.pos && x.InvValue == Convert.ToDouble(item.val) && x.TaxableValue == Convert.ToDouble(item.txval)
                    && x.IGSTAmount == Convert.ToDouble(item.iamt) && x.Cess == Convert.ToDouble(item.csamt) && x.Rate == Convert.ToDouble(item.rt)).FirstOrDefault();
                    if (B2BB2CEXPInvoices != null)
                    {
                        GSTR1Report.flag = "D";
                        GSTR1Report.InvNo = B2BB2CEXPInvoices.InvNo;
                        GSTR1Report.InvDate = B2BB2CEXPInvoices.InvDate;
                        GSTR1Report.InvValue = B2BB2CEXPInvoices.InvValue;
                        GSTR1Report.PlaceofSupply = B2BB2CEXPInvoices.PlaceofSupply;
                        GSTR1Report.EcomTIN = B2BB2CEXPInvoices.EcomTIN;
                        GSTR1Report.Rate = Convert.ToDouble(item.rt);
                        GSTR1Report.TaxableValue = Convert.ToDouble(item.txval);
                        GSTR1Report.IGST = Convert.ToDouble(item.iamt);
                        GSTR1Report.Cess = Convert.ToDouble(item.csamt);
                    }
                    B2B1Inv1.Add(GSTR1Report);
                }

                // Both display lists are sorted by PadNumbers of date and then number. B2B rows
                // are then appended before the B2C rows.
                B2B1Inv2 = B2B1Inv2.OrderBy(x => PadNumbers(x.InvDate))
                                 .ThenBy(x => PadNumbers(x.InvNo))
                                 .ThenBy(x => PadNumbers(x.GSTIN)).ToList();
                B2B1Inv1 = B2B1Inv1.OrderBy(x => PadNumbers(x.InvDate))
                                 .ThenBy(x => PadNumbers(x.InvNo))
                                 .ThenBy(x => PadNumbers(x.PlaceofSupply)).ToList();

                ListGST1.AddRange(B2B1Inv2);
                ListGST1.AddRange(B2B1Inv1);
            }
            if (CDNRCDNURInvoices1 != null)
            {
                // Place of supply is trimmed before grouping, so CDNR lines differing only after
                // the second character, such as "07-A" and "07-B", fall into the same group.
                CDNRCDNURInvoices1.ToList().ForEach(x =>
                {
                    if (!string.IsNullOrWhiteSpace(x.PlaceofSupply) && x.PlaceofSupply.Trim().Length > 2)
                    {
                        x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                    }
                });
                List<CDNRCDNURInvoices> GSTR1CDNRInvoices12 = new List<CDNRCDNURInvoices>();
                // The key covers note number and date, rate, place, GSTIN, note type, value, the
                // adjusted invoice's number and date, reason, pre-GST flag, reverse charge,
                // iPlaceofSupply and URType. InvType is not in the key and is taken from the
                // group's first line, and the NR fields repeat the same values and sums.
                GSTR1CDNRInvoices12.AddRange(CDNRCDNURInvoices1.GroupBy(x => new { x.InvNo, x.Rate, x.InvDate, x.PlaceofSupply, x.GSTIN, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.ReverseCharge, x.iPlaceofSupply, x.URType })
                .Select(y => new CDNRCDNURInvoices
                {
                    GSTIN = Convert.ToString(y.Key.GSTIN),
                    InvNo = Convert.ToString(y.Key.InvNo),
                    InvDate = Convert.ToString(y.Key.InvDate),
                    InvValue = Convert.ToDouble(y.Key.InvValue),
                    PlaceofSupply = Convert.ToString(y.Key.PlaceofSupply),
                    ReverseCharge = Convert.ToString(y.Key.ReverseCharge),
                    InvType = Convert.ToString(y.First().InvType),
                    AdjInvNo = Convert.ToString(y.Key.AdjInvNo),
                    AdjInvDate = Convert.ToString(y.Key.AdjInvDate),
                    ReasonIssueNote = Convert.ToString(y.Key.ReasonIssueNote),
                    DocType = Convert.ToString(y.Key.DocType),
                    PreGST = Convert.ToString(y.Key.PreGST),
                    Rate = Convert.ToDouble(y.Key.Rate),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess),
                    URType = Convert.ToString(y.Key.URType),
                    NRInvValue = Convert.ToDouble(y.Key.InvValue),
                    NRInvType = Convert.ToString(y.First().InvType),
                    NRPlaceofSupply = Convert.ToString(y.Key.PlaceofSupply),
                    NRReverseCharge = Convert.ToString(y.Key.ReverseCharge),
                    NRTaxableValue = y.Sum(z => z.TaxableValue),
                    NRCGSTAmount = y.Sum(z => z.CGSTAmount),
                    NRSGSTAmount = y.Sum(z => z.SGSTAmount),
                    NRIGSTAmount = y.Sum(z => z.IGSTAmount),
                    NRCess = y.Sum(z => z.Cess)

                }));

                // The note's own number and date go to nt_num and nt_dt, the adjusted invoice's
                // number and date go to inum and idt, and DocType becomes nt_typ.
                List<CDNR> CDNRJs1 = GSTR1CDNRInvoices12.Select(x => new CDNR
                {
                    ctin = Convert.ToString(x.GSTIN),
                    nt_num = Convert.ToString(x.InvNo),
                    nt_dt = Convert.ToString(x.InvDate),
                    inum = Convert.ToString(x.AdjInvNo),
                    idt = Convert.ToString(x.AdjInvDate),
                    val = Convert.ToDecimal(x.InvValue),
                    pos = Convert.ToString(x.PlaceofSupply),
                    rchrg = Convert.ToString(x.ReverseCharge),
                    rsn = Convert.ToString(x.ReasonIssueNote),
                    p_gst = Convert.ToString(x.PreGST),
                    nt_typ = Convert.ToString(x.DocType),
                    inv_typ = Convert.ToString(x.InvType),
                    rt = Convert.ToDecimal(x.Rate),
                    txval = Convert.ToDecimal(x.TaxableValue),
                    camt = Convert.ToDecimal(x.CGSTAmount),
                    samt = Convert.ToDecimal(x.SGSTAmount),
                    iamt = Convert.ToDecimal(x.IGSTAmount),
                    csamt = Convert.ToDecimal(x.Cess)
                }).ToList();
                // Holds the last record whose lookup gave null. It starts as a new CDNR that is
                // not in the list, and List.Remove does nothing for an object the list does not
                // hold.
                CDNR CDNRJs21 = new CDNR();
                List<GSTR1Report> GSTR1ReportDatasCDNR = new List<GSTR1Report>();
                foreach (var item in CDNRJs1)
                {
                    GSTR1Report GSTR1Report = new GSTR1Report();
                    // A first-match lookup against the ungrouped CDNR input, on GSTIN, note
                    // number, value and each tax amount.
                    var B2BB2CEXPInvoices = CDNRCDNURInvoices1.OrderByDescending(x => x.GSTIN == item.ctin && x.InvNo == item.nt_num && x.InvValue == Convert.ToDouble(item.val) && x.TaxableValue == Convert.ToDouble(item.txval)
                    && x.CGSTAmount == Convert.ToDouble(item.camt) && x.SGSTAmount == Convert.ToDouble(item.samt) && x.IGSTAmount == Convert.ToDouble(item.iamt) && x.Cess == Convert.ToDouble(item.csamt)).FirstOrDefault();
                    if (B2BB2CEXPInvoices != null)
                    {
                        GSTR1Report.flag = "D";
                        // The rate and amounts come from the grouped record, while the descriptive
                        // fields come from the matched input line.
                        GSTR1Report.Nt_typ = B2BB2CEXPInvoices.DocType;
                        GSTR1Report.InvDate = B2BB2CEXPInvoices.InvDate;
                        GSTR1Report.Rate = Convert.ToDouble(item.rt);
                        GSTR1Report.GSTIN = Convert.ToString(item.ctin);
                        GSTR1Report.InvNo = B2BB2CEXPInvoices.InvNo;
                        GSTR1Report.InvDate = B2BB2CEXPInvoices.InvDate;
                        GSTR1Report.PlaceofSupply = B2BB2CEXPInvoices.PlaceofSupply;
                        GSTR1Report.ReverseCharge = B2BB2CEXPInvoices.ReverseCharge;
                        GSTR1Report.InvType = B2BB2CEXPInvoices.InvType;
                        GSTR1Report.AdjInvNo = B2BB2CEXPInvoices.AdjInvNo;
                        GSTR1Report.AdjInvDate = B2BB2CEXPInvoices.AdjInvDate;
                        GSTR1Report.ReasonIssueNote = B2BB2CEXPInvoices.ReasonIssueNote;
                        GSTR1Report.DocType = B2BB2CEXPInvoices.DocType;
                        GSTR1Report.PreGST = B2BB2CEXPInvoices.PreGST;
                        GSTR1Report.TaxableValue = Convert.ToDouble(item.txval);
                        GSTR1Report.CGST = Convert.ToDouble(item.camt);
                        GSTR1Report.SGST = Convert.ToDouble(item.samt);
                        GSTR1Report.IGST = Convert.ToDouble(item.iamt);
                        GSTR1Report.Cess = Convert.ToDouble(item.csamt);
                        GSTR1Report.iPlaceofSupply = B2BB2CEXPInvoices.iPlaceofSupply;
                        GSTR1Report.URType = B2BB2CEXPInvoices.URType;
                    }
                    else
                    {
                        CDNRJs21 = item;
                    }
                    GSTR1ReportDatasCDNR.Add(GSTR1Report);
                }
                if (CDNRJs21 != null)
                {
                    CDNRJs1.Remove(CDNRJs21);
                }
                CDNRJs1 = CDNRJs1.OrderBy(x => PadNumbers(x.idt))
                                 .ThenBy(x => PadNumbers(x.inum))
                                 .ThenBy(x => PadNumbers(x.ctin)).ToList();

                // Display rows are sorted by PadNumbers of the adjusted invoice date, then its
                // number, then GSTIN. The section records are sorted separately above.
                GSTR1ReportDatasCDNR = GSTR1ReportDatasCDNR.OrderBy(x => PadNumbers(x.AdjInvDate))
                                .ThenBy(x => PadNumbers(x.AdjInvNo))
                                .ThenBy(x => PadNumbers(x.GSTIN)).ToList();
                GSTR1ResponseData.Add("CDNR", CDNRJs1);
                ListGST1.AddRange(GSTR1ReportDatasCDNR);


                string input1 = GSTR1ResponseData.Select(x => x.Value).ToJSON();
                List<ValidateProduct> ProductDetails1 = new List<ValidateProduct>();

                JToken token = JToken.Parse(input1);
                Dictionary<string, object> STR = new Dictionary<string, object>();
                STR.Add("CDNR", JArray.Parse(token[0].ToJSON()));
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("lstDistinctProd", new
                {
                    list = "lstDistinctProd"
                });
                data.Add("lstProdDetail", new
                {
                    list = "lstProdDetail"
                });

                // Requests content from the "HSNCodes" template, passing entries that name
                // lstDistinctProd and lstProdDetail. A non-empty result is parsed into
                // ValidateProduct records.
                string CDNRstr = new Templates().GetContent(data, "HSNCodes");
                // Cleared before the check, so an empty template result leaves both CDNR product
                // lists empty instead of holding the previous run's data.
                ValidateB2b.ValidateCDNRHSNCode.Clear();
                ValidateB2b.ValidateCDNRProductCode.Clear();
                if (CDNRstr != "")
                {
                    ValidateB2b.ValidateCDNRHSNCode = CDNRstr.ToList<ValidateProduct>();
                    ProductDetails1 = CDNRstr.ToList<ValidateProduct>();
                    List<ValidateProduct> B2CSList1415 = new List<ValidateProduct>();
                    // Distinct over an anonymous copy of every product field removes repeated
                    // products, as in the B2CS step.
                    B2CSList1415 = ProductDetails1.Select(x => new
                    {
                        ItemName = x.Name,
                        HSN = x.HSN,
                        ProductCode = x.ProductCode,
                        Units = x.Units,
                        FUnits = x.FUnits,
                        ProdCategory = x.ProdCategory,
                        IsServc = x.IsServc,
                        CNDNUnit = x.CNDNUnit
                    }).Distinct().Select(x => new ValidateProduct
                    {
                        Name = x.ItemName,
                        HSN = x.HSN,
                        ProductCode = x.ProductCode,
                        Units = x.Units,
                        FUnits = x.FUnits,
                        ProdCategory = x.ProdCategory,
                        IsServc = x.IsServc,
                        CNDNUnit = x.CNDNUnit
                    }).ToList();
                    ValidateB2b.ValidateCDNRProductCode = B2CSList1415;
                }

            }
            if (CDNRBNURInvoices1 != null)
            {
                // As in the CDNR block, trimming runs before grouping, so place values that differ
                // only after two characters merge into one group.
                CDNRBNURInvoices1.ToList().ForEach(x =>
                {
                    if (!string.IsNullOrWhiteSpace(x.PlaceofSupply) && x.PlaceofSupply.Trim().Length > 2)
                    {
                        x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                    }
                });
                List<CDNRCDNURInvoices> CDNURInvoices12 = new List<CDNRCDNURInvoices>();
                CDNURInvoices12.AddRange(CDNRBNURInvoices1.GroupBy(x => new { x.InvNo, x.Rate, x.InvDate, x.PlaceofSupply, x.GSTIN, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.ReverseCharge, x.iPlaceofSupply, x.URType })
                .Select(y => new CDNRCDNURInvoices
                {
                    InvNo = Convert.ToString(y.Key.InvNo),
                    Rate = Convert.ToDouble(y.Key.Rate),
                    GSTIN = Convert.ToString(y.Key.GSTIN),
                    InvDate = Convert.ToString(y.Key.InvDate),
                    PlaceofSupply = Convert.ToString(y.Key.PlaceofSupply),
                    DocType = Convert.ToString(y.Key.DocType),
                    InvValue = Convert.ToDouble(y.Key.InvValue),
                    AdjInvNo = Convert.ToString(y.Key.AdjInvNo),
                    AdjInvDate = Convert.ToString(y.Key.AdjInvDate),
                    ReasonIssueNote = Convert.ToString(y.Key.ReasonIssueNote),
                    PreGST = Convert.ToString(y.Key.PreGST),
                    ReverseCharge = Convert.ToString(y.Key.ReverseCharge),
                    InvType = Convert.ToString(y.First().InvType),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess),
                    URType = Convert.ToString(y.Key.URType),
                    NRInvValue = Convert.ToDouble(y.Key.InvValue),
                    NRInvType = Convert.ToString(y.First().InvType),
                    NRPlaceofSupply = Convert.ToString(y.Key.PlaceofSupply),
                    NRReverseCharge = Convert.ToString(y.Key.ReverseCharge),
                    NRTaxableValue = y.Sum(z => z.TaxableValue),
                    NRCGSTAmount = y.Sum(z => z.CGSTAmount),
                    NRSGSTAmount = y.Sum(z => z.SGSTAmount),
                    NRIGSTAmount = y.Sum(z => z.IGSTAmount),
                    NRCess = y.Sum(z => z.Cess)
                }));

                // URType becomes typ and DocType becomes ntty. These records carry no recipient
                // GSTIN.
                List<CDNUR> CDNURJs1 = CDNURInvoices12.Select(x => new CDNUR
                {
                    typ = Convert.ToString(x.URType),
                    nt_num = Convert.ToString(x.InvNo),
                    nt_dt = Convert.ToString(x.InvDate),
                    inum = Convert.ToString(x.AdjInvNo),
                    idt = Convert.ToString(x.AdjInvDate),
                    val = Convert.ToDecimal(x.InvValue),
                    pos = Convert.ToString(x.PlaceofSupply),
                    rsn = Convert.ToString(x.ReasonIssueNote),
                    p_gst = Convert.ToString(x.PreGST),
                    ntty = Convert.ToString(x.DocType),
                    inv_typ = Convert.ToString(x.InvType),
                    rt = Convert.ToDecimal(x.Rate),
                    txval = Convert.ToDecimal(x.TaxableValue),
                    camt = Convert.ToDecimal(x.CGSTAmount),
                    samt = Convert.ToDecimal(x.SGSTAmount),
                    iamt = Convert.ToDecimal(x.IGSTAmount),
                    csamt = Convert.ToDecimal(x.Cess)
                }).ToList();
                CDNUR CDNURJs21 = new CDNUR();
                List<GSTR1Report> GSTR1ReportDatasCDNR = new List<GSTR1Report>();
                foreach (var item in CDNURJs1)
                {
                    GSTR1Report GSTR1Report = new GSTR1Report();
                    // This lookup runs against the grouped list rather than the input lines,
                    // matching URType, note number, value and each amount.
                    var B2BB2CEXPInvoices = CDNURInvoices12.OrderByDescending(x => x.URType == item.typ && x.InvNo == item.nt_num && x.InvValue == Convert.ToDouble(item.val) && x.TaxableValue == Convert.ToDouble(item.txval)
                    && x.CGSTAmount == Convert.ToDouble(item.camt) && x.SGSTAmount == Convert.ToDouble(item.samt) && x.IGSTAmount == Convert.ToDouble(item.iamt) && x.Cess == Convert.ToDouble(item.csamt)).FirstOrDefault();
                    if (B2BB2CEXPInvoices != null)
                    {
                        GSTR1Report.flag = "D";
                        GSTR1Report.Nt_typ = B2BB2CEXPInvoices.DocType;
                        GSTR1Report.InvDate = B2BB2CEXPInvoices.InvDate;
                        GSTR1Report.Rate = Convert.ToDouble(item.rt);
                        // The unregistered type code fills the GSTIN column of the display row.
                        GSTR1Report.GSTIN = Convert.ToString(item.typ);
                        GSTR1Report.InvNo = B2BB2CEXPInvoices.InvNo;
                        GSTR1Report.InvDate = B2BB2CEXPInvoices.InvDate;
                        GSTR1Report.PlaceofSupply = B2BB2CEXPInvoices.PlaceofSupply;
                        GSTR1Report.ReverseCharge = B2BB2CEXPInvoices.ReverseCharge;
                        GSTR1Report.InvType = B2BB2CEXPInvoices.InvType;
                        GSTR1Report.AdjInvNo = B2BB2CEXPInvoices.AdjInvNo;
                        GSTR1Report.AdjInvDate = B2BB2CEXPInvoices.AdjInvDate;
                        GSTR1Report.ReasonIssueNote = B2BB2CEXPInvoices.ReasonIssueNote;
                        GSTR1Report.DocType = B2BB2CEXPInvoices.DocType;
                        GSTR1Report.PreGST = B2BB2CEXPInvoices.PreGST;
                        GSTR1Report.TaxableValue = Convert.ToDouble(item.txval);
                        GSTR1Report.CGST = Convert.ToDouble(item.camt);
                        GSTR1Report.SGST = Convert.ToDouble(item.samt);
                        GSTR1Report.IGST = Convert.ToDouble(item.iamt);
                        GSTR1Report.Cess = Convert.ToDouble(item.csamt);
                        GSTR1Report.iPlaceofSupply = B2BB2CEXPInvoices.iPlaceofSupply;
                        GSTR1Report.URType = B2BB2CEXPInvoices.URType;
                    }
                    else
                    {
                        CDNURJs21 = item;
                    }
                    GSTR1ReportDatasCDNR.Add(GSTR1Report);
                }
                if (CDNURJs21 != null)
                {
                    CDNURJs1.Remove(CDNURJs21);
                }
                // Sorted into a new list by PadNumbers of the adjusted invoice date, then number,
                // then invoice type. This sorted list is what gets stored under "CDNUR".
                List<CDNUR> CDNURJs11 = CDNURJs1.OrderBy(x => PadNumbers(x.idt))
                                 .ThenBy(x => PadNumbers(x.inum))
                                 .ThenBy(x => PadNumbers(x.inv_typ)).ToList();
                GSTR1ReportDatasCDNR = GSTR1ReportDatasCDNR.OrderBy(x => PadNumbers(x.AdjInvDate))
                                .ThenBy(x => PadNumbers(x.AdjInvNo))
                                .ThenBy(x => PadNumbers(x.URType)).ToList();
                GSTR1ResponseData.Add("CDNUR", CDNURJs11);
                ListGST1.AddRange(GSTR1ReportDatasCDNR);
            }

            //#19 GSTR1AdvDetailedInvoices

            if (ATInvoices1 != null)
            {
                // Advances are grouped by place of supply and rate, with NetAmount summed into
                // ad_amt. Trimming runs after grouping here, so "07-A" and "07-B" stay two records
                // that both show "07".
                List<ATJs> ATJss1 = ATInvoices1.GroupBy(x => new { x.PlaceofSupply, x.Rate })
                .Select(y => new ATInvoices
                {
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    Rate = Convert.ToDouble(y.Key.Rate),
                    NetAmount = y.Sum(z => z.NetAmount),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess)
                }).Select(x => new ATJs
                {
                    pos = x.PlaceofSupply,
                    rt = x.Rate,
                    ad_amt = x.NetAmount,
                    camt = x.CGSTAmount,
                    samt = x.SGSTAmount,
                    iamt = x.IGSTAmount,
                    csamt = x.Cess
                }).ToList();
                foreach (var item in ATJss1)
                {
                    if (!string.IsNullOrWhiteSpace(item.pos) && item.pos.Trim().Length > 2)
                    {
                        item.pos = item.pos.Trim().Remove(2);
                    }
                }
                // Ordered only by PadNumbers of the place of supply, then stored under "AT". No
                // display rows are added for this section.
                ATJss1 = ATJss1.OrderBy(x => PadNumbers(x.pos))
                                 .ToList();
                GSTR1ResponseData.Add("AT", ATJss1);
            }

            //#20 GSTR1AdjDetailedInvoices

            if (ATADJInvoices1 != null)
            {
                // Adjustments are grouped the same way, with AdjAmount summed into ad_amt and
                // amounts converted to decimal. The result is stored under "TXPD".
                List<ATADJJs> ATADJJss1 = ATADJInvoices1.GroupBy(x => new { x.PlaceofSupply, x.Rate })
                .Select(y => new ATADJInvoices
                {
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    Rate = Convert.ToDouble(y.Key.Rate),
                    AdjAmount = y.Sum(z => z.AdjAmount),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess)
                }).Select(x => new ATADJJs
                {
                    pos = x.PlaceofSupply,
                    rt = Convert.ToDecimal(x.Rate),
                    ad_amt = Convert.ToDecimal(x.AdjAmount),
                    camt = Convert.ToDecimal(x.CGSTAmount),
                    samt = Convert.ToDecimal(x.SGSTAmount),
                    iamt = Convert.ToDecimal(x.IGSTAmount),
                    csamt = Convert.ToDecimal(x.Cess)
                }).ToList();
                foreach (var item in ATADJJss1)
                {
                    if (!string.IsNullOrWhiteSpace(item.pos) && item.pos.Trim().Length > 2)
                    {
                        item.pos = item.pos.Trim().Remove(2);
                    }
                }
                ATADJJss1 = ATADJJss1.OrderBy(x => PadNumbers(x.pos))
                                 .ToList();
                // Removes records whose rate is 0 and whose place of supply equals the text held
                // in EcomTIN. All other records are kept.
                var itemsToRemove5 = ATADJJss1.Where(x => (x.rt == 0 && x.pos.ToString() == EcomTIN)).ToList();
                foreach (var item in itemsToRemove5)
                {
                    ATADJJss1.Remove(item);
                }
                GSTR1ResponseData.Add("TXPD", ATADJJss1);
            }
            // Deletes any existing file at this fixed path. This method writes no new file itself.
            if (File.Exists("C:\\Focus8API\\JSON\\GSTR1.json"))
            {
                File.Delete("C:\\Focus8API\\JSON\\GSTR1.json");
            }

            // Rebuilds the dictionary, dropping the "B2CS" entry only when its value's ToString()
            // is blank. Every other key is kept as is.
            GSTR1ResponseData = GSTR1ResponseData.Where(x => !(x.Key == "B2CS" && string.IsNullOrWhiteSpace(x.Value.ToString()))).ToDictionary(x => x.Key, x => x.Value);
            // Returns the grouped B2CS summary rows, not the section records or the display rows.
            return B2CSList141;
        }
        #endregion
    }
}
