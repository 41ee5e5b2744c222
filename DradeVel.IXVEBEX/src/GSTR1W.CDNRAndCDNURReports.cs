/*
 * Turns the credit and debit note rows that GSTR1B returns for one company and date range into
 * grouped report lists, and passes them to GenerateJSON_CDNR or GenerateJSON_CDNUR; there is one
 * method per source list. Both methods follow the same path. When conv22064 is set, the rows are
 * first left-joined to the branch vouchers to override party type and GSTIN. The rows are then
 * split into sections and each section is grouped per note with its taxes summed. With conv22064
 * set, values are also rounded to whole units and sorted by date. The CDNUR method also reads the
 * session and relabels rows in place, so the order of its filters matters. When every section is
 * empty, or no note totals exist, both methods return GenerateJSON("0").
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.DataStructs;
using System.Web;
using System.Web.Script.Serialization;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Focus.GSTN.API;
using Focus.Transactions.BL;
using Focus.Masters.BL;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using System.Security.Cryptography;


namespace DradeVel.IXVEBEX
{   
    public partial class GSTR1W
    {
        private string GSTR1Report_CDNR(int CID, string DateFrom, string DateTo,string GSTN_State)
        {

            // CDNRC is the single source for every list below. With conv22064 set it is replaced
            // by the joined copy before any split, so every section sees the branch overrides.
            List<CDNRCDNURInvoices> CDNRC = new DradeVel.BL.GSTR1B().GSTR1Report_CDNRC(CID, DateFrom, DateTo);

            // conv22064 is read here and again before each rounding pass. One flag switches on
            // both the branch join and the rounding-and-date-sort path.
            if (conv22064)
            {
                // Lists the branch vouchers for the same dates, passing an empty string as the
                // last argument. The join below reads its vType, vNo, Period, rcm, CustType and
                // vTinNo columns.
                System.Data.DataTable DTBranch = Focus.Transactions.BL.VoucherBL.ListBranchVouchers(CID, DateFrom, DateTo, "");

                // This is a left join. Each source row is matched to branch rows on voucher type,
                // number and period. A row with no match still comes through once, with BRANCH
                // null, and keeps its own values. A row that matches several branch rows comes
                // through once per match. Only the fields assigned below are copied into the new
                // record. Any other field, such as HSN, Quantity, RoundOff or SalesPurAccount,
                // keeps its default, and later filters and groupings see that default.
                CDNRC = (from ROW in CDNRC
                         join BRANCH in DTBranch.AsEnumerable() on new
                         {
                             // The two anonymous keys must have the same property types to be
                             // equal, so VType is widened to Int64 to meet the Int64 vType column.
                             // The period is rebuilt from characters 3 to 6 and 0 to 1, so
                             // "MM/YYYY" becomes "YYYY-MM". A Period shorter than seven characters
                             // throws ArgumentOutOfRangeException, and a null one throws
                             // NullReferenceException.
                             VType = Convert.ToInt64(ROW.VType),
                             InvNo = ROW.InvNo,
                             Period = ROW.Period.Substring(3, 4) + "-" + ROW.Period.Substring(0, 2),
                         } equals new
                         {
                             // Field<Int64> cannot hold a null. A DBNull in the vType column
                             // therefore throws InvalidCastException instead of simply failing to
                             // match.
                             VType = BRANCH.Field<Int64>("vType"),
                             InvNo = BRANCH.Field<string>("vNo"),
                             Period = BRANCH.Field<string>("Period"),
                         }  into tempBranch


                         from BRANCH in tempBranch.DefaultIfEmpty()
                         select new CDNRCDNURInvoices
                         {
                             // ReverseCharge becomes "N" on every row, matched or not. On a match,
                             // rcm "N" makes both CustBType and BusinessType "B2B". Any other rcm,
                             // including DBNull, which Convert.ToString turns into "", takes
                             // CustBType from the CustType column and sets BusinessType to "B2C".
                             // An empty or DBNull vTinNo gives GSTIN "NA".
                             ReverseCharge = "N",
                             CustBType = BRANCH == null ? ROW.CustBType : Convert.ToString(BRANCH["rcm"]) == "N" ? "B2B" : Convert.ToString(BRANCH["CustType"]),
                             BusinessType = BRANCH == null ? ROW.BusinessType : Convert.ToString(BRANCH["rcm"]) == "N" ? "B2B" : "B2C",
                             CustomerVendor = ROW.CustomerVendor,
                             DocType = ROW.DocType,
                             Document = ROW.Document,
                             E_Commerce = ROW.E_Commerce,
                             EcomTIN = ROW.EcomTIN,
                             GSTIN = BRANCH == null ? ROW.GSTIN : Convert.ToString(BRANCH["vTinNo"]) == "" ? "NA" : Convert.ToString(BRANCH["vTinNo"]),
                             InvDate = ROW.InvDate,
                             InvNo = ROW.InvNo,
                             IsEXPInvoice = ROW.IsEXPInvoice,
                             iStatus = ROW.iStatus,
                             LedCode = ROW.LedCode,
                             NatureofDocument = ROW.NatureofDocument,
                             NumericPrefix = ROW.NumericPrefix,
                             Period = ROW.Period,
                             PlaceofSupply = ROW.PlaceofSupply,
                             ProdCategory = ROW.ProdCategory,
                             PurSale = ROW.PurSale,
                             VName = ROW.VName,
                             VType = ROW.VType,
                             Rate = ROW.Rate,
                             InvValue = ROW.InvValue,
                             TaxableValue = ROW.TaxableValue,
                             CGST = ROW.CGST,
                             SGST = ROW.SGST,
                             IGST = ROW.IGST,
                             Cess = ROW.Cess
                         }).DistinctProduct().ToList();
            }
            #region CDNR

            // The B2B section takes BusinessType "B2B", plus SEZ parties whose IsEXPInvoice is
            // "1". The two splits are not exclusive: a row with BusinessType "B2C", CustBType
            // "SEZ" and IsEXPInvoice "1" lands in both. A row meeting neither test is left out of
            // both.
            var CDNRB2B = CDNRC.Where(x => x.BusinessType == "B2B" || (x.CustBType == "SEZ" && x.IsEXPInvoice == "1")).ToList();
            // && binds tighter than ||, so the inner test reads: BusinessType "EXP", or CustBType
            // "EXP" with IsEXPInvoice "1". SEZ parties are then excluded from that part only. A
            // "B2C" row is taken whatever its CustBType.
            var CDNRB2G = CDNRC.Where(x => x.BusinessType == "B2C" || ((x.BusinessType == "EXP" || x.CustBType == "EXP" && x.IsEXPInvoice == "1") && x.CustBType != "SEZ")).ToList();

            // These hold one VoucherDocs entry per note for each split, and both go to
            // GenerateJSON_CDNR. Cancelled is "1" only when iStatus is exactly 1.
            var CDNRB2G_Doc = new List<VoucherDocs>();
            var CDNRB2B_Doc = new List<VoucherDocs>();
            string inv = "";
            // Only adjacent repeats are collapsed, because inv remembers just the previous InvNo.
            // InvNo order A, A, B, A gives three entries: A, B and A again. Since inv starts as
            // "", a first row with an empty InvNo adds no entry.
            foreach (var PSplit in CDNRB2G)
            {
                if (inv != PSplit.InvNo)
                {
                    CDNRB2G_Doc.Add(new VoucherDocs()
                    {
                        VoucherNo = PSplit.InvNo,
                        VoucherType = PSplit.VType,
                        NatureofDocument = PSplit.NatureofDocument,
                        Cancelled = PSplit.iStatus == 1 ? "1" : "0",
                        NumericPrefix = PSplit.NumericPrefix
                    });
                    inv = PSplit.InvNo;
                }
            }
            // Resetting inv is needed. Without it, a B2B list that opens with the last B2G InvNo
            // would lose its first entry.
            inv = "";
            foreach (var PSplit in CDNRB2B)
            {
                if (inv != PSplit.InvNo)
                {
                    CDNRB2B_Doc.Add(new VoucherDocs()
                    {
                        VoucherNo = PSplit.InvNo,
                        VoucherType = PSplit.VType,
                        NatureofDocument = PSplit.NatureofDocument,
                        Cancelled = PSplit.iStatus == 1 ? "1" : "0",
                        NumericPrefix = PSplit.NumericPrefix
                    });
                    inv = PSplit.InvNo;
                }
            }


            // Collects every InvNo that appears on more than one row. The VType in the projection
            // plays no part in the grouping key.
            var PSplit_CDNR = CDNRC.Select(x => new { x.InvNo, x.VType }).GroupBy(x => x.InvNo).Where(g => g.Count() > 1).Select(y => y.Key).ToList();

            // HSN-level lines of credit notes. It takes only rows whose Document is exactly
            // "CN-Sales" and whose HSN is not "Y". Quantity, value and every tax are negated so
            // the note reads as a reduction; a TaxableValue of 500 becomes -500.
            var CDNRCNote = CDNRC.Where(x => x.Document == "CN-Sales" && x.HSN != "Y").Select(y => new G2OnlineHSN
            {
                VType = y.VType,
                InvNo = y.InvNo,
                HSN = Convert.ToString(y.HSN),
                Description = y.Product,
                UQC = Convert.ToString(y.Units),
                Rate = y.Rate,
                TotalQuantity = y.Quantity * (-1),
                TotalValue = y.InvValue * (-1),
                TaxableValue = y.TaxableValue * (-1),
                IGST = y.IGST * (-1),
                CGST = y.CGST * (-1),
                SGST = y.SGST * (-1),
                Cess = y.Cess * (-1)
            }).ToList();

            // Debit-note HSN lines have the same shape but keep their signs.
            var CDNRDNote = CDNRC.Where(x => x.Document == "DN-Sales" && x.HSN != "Y").Select(y => new G2OnlineHSN
            {
                VType = y.VType,
                InvNo = y.InvNo,
                HSN = Convert.ToString(y.HSN),
                Description = y.Product,
                UQC = Convert.ToString(y.Units),
                Rate = y.Rate,
                TotalQuantity = y.Quantity,
                TotalValue = y.InvValue,
                TaxableValue = y.TaxableValue,
                IGST = y.IGST,
                CGST = y.CGST,
                SGST = y.SGST,
                Cess = y.Cess
            }).ToList();

            // Rows in the Exempted, Non-GST or Nil categories, with every tax forced to 0. Only
            // the count of this list is read below, to decide whether DATCDNR is built; the list
            // itself is not passed on.
            var CDNRExemp = CDNRC.Where(x => x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil").Select(x => new B2BB2CEXPInvoices
            {
                VType = x.VType,
                InvNo = x.InvNo,
                Document = x.Document,
                iPlaceofSupply = x.iPlaceofSupply,
                CViState = x.CViState,
                GSTIN = x.GSTIN,
                TaxableValue = x.TaxableValue,
                IGST = 0,
                CGST = 0,
                SGST = 0,
                Cess = 0,
                ProdCategory = x.ProdCategory
            }).DistinctProduct().ToList();

            // Per-note totals. The rows' InvValues are summed and the note's RoundOff,
            // OtherCharges and Discount are added as stored. For example, rows of 500 and 600 with
            // RoundOff 0.4, OtherCharges 10 and Discount 0 give 1110.4. Because those three are
            // part of the key, rows of one note that differ in any of them produce separate
            // totals. The list is empty only when CDNRC is empty.
            var CDNRNotes = CDNRC.GroupBy(y => new { y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount })
                           .Select(y => new CDNRCDNURInvoices
                           {
                               InvNo = y.Key.InvNo,
                               VType = y.Key.VType,
                               InvValue = y.Sum(z => z.InvValue) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount),
                           })
                           .ToList();

            // Starts as an empty list rather than null, so the Count checks at the end work when
            // there are no B2B rows.
            List<GSTR1Report> DATCDNRB2B = new List<GSTR1Report>();

            if (CDNRB2B.Count > 0)
            {

                 // Grouped per note. InvValue and the adjustment fields are in the key, so rows of
                 // one note that differ in any key field become separate report rows. The report's
                 // InvValue is recomputed as taxable value plus the four taxes; taxable 1000 with
                 // CGST 90 and SGST 90 gives 1180. The summed RoundOff, OtherCharges and Discount
                 // are not carried into the report row.
                 DATCDNRB2B = CDNRB2B
                          .GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply, x.GSTIN, x.CustomerVendor, x.SalesPurAccount, x.BusinessType, x.DocType, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.Document, x.InvValue, x.ReverseCharge, x.iPlaceofSupply, x.URType, x.JSONURType })
                          .Select(y => new CDNRCDNURInvoices()
                          {
                              VType = y.Key.VType,
                              VName = y.Key.VName,
                              InvNo = y.Key.InvNo,
                              InvDate = y.Key.InvDate,
                              GSTIN = y.Key.GSTIN,
                              InvValue = y.Key.InvValue,
                              TaxableValue = y.Sum(z => z.TaxableValue),
                              CustomerVendor = y.Key.CustomerVendor,
                              BusinessType = "CDNR",
                              CGST = y.Sum(z => z.CGST),
                              SGST = y.Sum(z => z.SGST),
                              IGST = y.Sum(z => z.IGST),
                              Cess = y.Sum(z => z.Cess),
                              RoundOff = y.Sum(z => z.RoundOff),
                              OtherCharges = y.Sum(z => z.OtherCharges),
                              Discount = y.Sum(z => z.Discount),
                              SalesPurAccount = y.Key.SalesPurAccount,
                              PlaceofSupply = y.Key.PlaceofSupply,
                              ReverseCharge = y.Key.ReverseCharge,
                              iPlaceofSupply = y.Key.iPlaceofSupply,
                              URType = y.Key.URType,
                              JSONURType = y.Key.JSONURType,
                              Document = y.Key.Document,
                              DocType = y.Key.DocType
                          }).Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = x.VName,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            CustomerVendor = x.CustomerVendor,
                            SalesPurAccount = x.SalesPurAccount,
                            InvValue = x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            PlaceofSupply = x.PlaceofSupply,
                            BusinessType = x.BusinessType,
                            ReverseCharge = x.ReverseCharge,
                            Document = x.Document
                        }).ToList();

                // Only with conv22064 set are values rounded and the list sorted by date, then
                // type, then padded number. Otherwise it is sorted by the padded number alone.
                if (conv22064)
                {
                    foreach (GSTR1Report x in DATCDNRB2B)
                    {
                        // Rounds the note value to a whole unit using its fraction in hundredths.
                        // Example: 1180.37 gives 37, the difference 63 is over
                        // 50, so 0.37 is taken off to give 1180.00. 1180.75 gives a difference of
                        // 25, so 0.25 is added to give 1181.00. 1180.5 gives 50, and a
                        // difference of 50 is not over 50, so halves round up. The same amount is
                        // moved on TaxableValue, so InvValue minus TaxableValue, the tax total,
                        // stays the same. This relies on "." being the decimal separator in the
                        // current culture; with another separator the value is left as it is.
                        if (x.InvValue.ToString().IndexOf(".") > -1 && x.InvValue - (int)x.InvValue != 0)
                        {
                            // Rounding to ten places clears binary noise. 1180.37 - 1180 is stored
                            // a little below 0.37, so the product is about 36.99999999999, which
                            // this turns back into 37.
                            var CDN_DEC = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
                            // Diff is the distance in hundredths up to the next whole unit. Over
                            // 50 means the value is nearer its floor.
                            var Diff = 100 - CDN_DEC;
                            if (Diff > 50)
                            {
                                x.TaxableValue = x.TaxableValue - (Convert.ToDouble(CDN_DEC) / 100);
                                x.InvValue = x.InvValue - (Convert.ToDouble(CDN_DEC) / 100);
                            }
                            else
                            {
                                x.TaxableValue = x.TaxableValue + (Convert.ToDouble(Diff) / 100);
                                x.InvValue = x.InvValue + (Convert.ToDouble(Diff) / 100);
                            }
                        }
                    }
                    // LINQ's OrderBy and ThenBy are stable, so rows that tie on all three keys
                    // keep their grouped order.
                    DATCDNRB2B = DATCDNRB2B.OrderBy(x=>x.InvDate).ThenBy(x=>x.VType).ThenBy(x => PadNumbers(x.InvNo)).ToList();
                }
                else
                {
                    DATCDNRB2B = DATCDNRB2B.OrderBy(x => PadNumbers(x.InvNo)).ToList();
                }
            }

            // Stays empty, not null, when there are no B2G rows.
            List<GSTR1Report> DATCDNRB2C = new List<GSTR1Report>();

            if (CDNRB2G.Count > 0)
            {
                 // Rate is part of the key, so a note carrying two rates gives two report rows,
                 // each with the same key InvValue. InvValue is taken from the key as stored, not
                 // recomputed as it is for B2B. Document keeps only its first character:
                 // "CN-Sales" gives "C", and null or blank gives "".
                 DATCDNRB2C = CDNRB2G
                          .GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.Rate, x.GSTIN, x.CustomerVendor, x.PlaceofSupply, x.ReverseCharge, x.Document, x.InvValue })
                          .Select(y => new GSTR1Report()
                          {
                              VType = y.Key.VType,
                              VName = y.Key.VName,
                              InvNo = y.Key.InvNo,
                              InvDate = y.Key.InvDate,
                              Rate = Convert.ToDouble(y.Key.Rate),
                              GSTIN = y.Key.GSTIN,
                              CustomerVendor = y.Key.CustomerVendor,
                              InvValue = y.Key.InvValue,
                              TaxableValue = y.Sum(z => z.TaxableValue),
                              CGST = y.Sum(z => z.CGST),
                              SGST = y.Sum(z => z.SGST),
                              IGST = y.Sum(z => z.IGST),
                              Cess = y.Sum(z => z.Cess),
                              PlaceofSupply = y.Key.PlaceofSupply,
                              ReverseCharge = y.Key.ReverseCharge,
                              BusinessType = "CDNR",
                              Document = string.IsNullOrWhiteSpace(y.Key.Document) ? "" : y.Key.Document.Length > 0 ? y.Key.Document.Substring(0, 1) : ""
                          }).ToList();

                // Same whole-unit rounding as the B2B list. Each rate row of a note is adjusted on
                // its own: a note of 1180.37 split over rates 5 and 18 yields two rows of 1180.00,
                // and each row's TaxableValue is lowered by 0.37.
                if (conv22064)
                {
                    foreach (GSTR1Report x in DATCDNRB2C)
                    {
                        if (x.InvValue.ToString().IndexOf(".") > -1 && x.InvValue - (int)x.InvValue != 0)
                        {
                            var CDN_DEC = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
                            var Diff = 100 - CDN_DEC;
                            if (Diff > 50)
                            {
                                x.TaxableValue = x.TaxableValue - (Convert.ToDouble(CDN_DEC) / 100);
                                x.InvValue = x.InvValue - (Convert.ToDouble(CDN_DEC) / 100);
                            }
                            else
                            {
                                x.TaxableValue = x.TaxableValue + (Convert.ToDouble(Diff) / 100);
                                x.InvValue = x.InvValue + (Convert.ToDouble(Diff) / 100);
                            }
                        }
                    }
                    // With conv22064 set, sorts by date, then type, then padded number; otherwise
                    // by padded number only.
                    DATCDNRB2C = DATCDNRB2C.OrderBy(x=>x.InvDate).ThenBy(x=>x.VType).ThenBy(x => PadNumbers(x.InvNo)).ToList();
                }
                else
                {
                    DATCDNRB2C = DATCDNRB2C.OrderBy(y => PadNumbers(y.InvNo)).ToList();
                }
            }


            // This list stays empty unless at least one exempt-class row exists.
            List<GSTR1Report> DATCDNR = new List<GSTR1Report>();
            // When it runs, this block groups all of CDNRC, not only the exempt rows. Taxable
            // notes are therefore listed here as well as in the B2B and B2C lists. No signs are
            // flipped and no rounding is applied in this section.
            if (CDNRExemp.Count > 0)
            {
                var CDNRGroup = CDNRC
                          .GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.Rate, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.BusinessType, x.ReverseCharge, x.Document, x.InvValue, x.EcomTIN, x.RoundOff, x.OtherCharges, x.Discount, x.ProdCategory })
                          .Select(y => new CDNRCDNURInvoices()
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
                              CGST = y.Sum(z => z.CGST),
                              SGST = y.Sum(z => z.SGST),
                              IGST = y.Sum(z => z.IGST),
                              Cess = y.Sum(z => z.Cess),
                              PlaceofSupply = y.Key.PlaceofSupply,
                              BusinessType = y.Key.BusinessType,
                              ReverseCharge = y.Key.ReverseCharge,
                              Document = y.Key.Document,
                              EcomTIN = y.Key.EcomTIN,
                              ProdCategory = y.Key.ProdCategory
                          }).ToList();

                // Taxable groups are labelled "CDNR" and keep the summed taxes of their rows.
                DATCDNR.AddRange(from x in CDNRGroup where x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil" select new GSTR1Report()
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
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "CDNR",
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document
                });

                // Exempt-class groups are labelled BusinessType "EXEMPT" with ReverseCharge
                // "EXEMPTCDN". These are the values that set them apart from the taxable groups in
                // this list. Their taxes are the sums of their source rows.
                DATCDNR.AddRange(from x in CDNRGroup
                                 where x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil"
                                 select new GSTR1Report()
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
                                     CGST = x.CGST,
                                     SGST = x.SGST,
                                     IGST = x.IGST,
                                     Cess = x.Cess,
                                     PlaceofSupply = x.PlaceofSupply,
                                     BusinessType = "EXEMPT",
                                     ReverseCharge = "EXEMPTCDN",
                                     Document = x.Document
                                 });
            }

            // The JSON is built only when some section has rows and note totals exist; otherwise
            // GenerateJSON is called with "0". The two VoucherDocs lists and the HSN note lines
            // are passed along with the grouped sections.
            if ((DATCDNRB2B.Count > 0 || DATCDNRB2C.Count > 0 || DATCDNR.Count > 0) && CDNRNotes.Count > 0)
                return GenerateJSON_CDNR(GSTN_State, DateFrom, DateTo, DATCDNRB2B, DATCDNRB2C, DATCDNR, CDNRNotes, CDNRB2G_Doc, CDNRB2B_Doc, CDNRCNote, CDNRDNote);
            else
            {
                return GenerateJSON("0");
            }
            #endregion
        }

        /// <summary>
        /// Follows the same path as GSTR1Report_CDNR. The rows are split by URType instead of
        /// BusinessType, and tax signs depend on VType.
        /// </summary>
        private string GSTR1Report_CDNUR(int CID, string DateFrom, string DateTo, string GSTN_State)
        {
            // Needs a live request: HttpContext.Current and its Session must be present. A missing
            // UserID in the session gives 0, since Convert.ToInt64 of null returns 0.
            SessionState.ReadOnlySession RS = new SessionState.ReadOnlySession(CID, Convert.ToInt64(HttpContext.Current.Session[Focus.Transactions.SessionVariables.Sessions.UserID]), HttpContext.Current.Session.SessionID);

            // The stored setting read through RS becomes the last argument of the fetch. A null
            // valueName gives false.
            List<CDNRCDNURInvoices> CDNURC = new DradeVel.BL.GSTR1B().GSTR1Report_CDNURC(CID, DateFrom, DateTo,Convert.ToBoolean(RS.FetchSingleData(121702).Result.valueName));

            // Same branch join as the CDNR method, but SalesPurAccount and URType are also copied.
            // Without URType, every URType filter below would see the default.
            if (conv22064)
            {
                System.Data.DataTable DTBranch = Focus.Transactions.BL.VoucherBL.ListBranchVouchers(CID, DateFrom, DateTo, "");

                CDNURC = (from ROW in CDNURC
                          join BRANCH in DTBranch.AsEnumerable() on new
                          {
                              // The key matches the CDNR join. VType is widened to Int64, and
                              // Period must be at least seven characters, laid out as "MM/YYYY",
                              // to become "YYYY-MM".
                              VType = Convert.ToInt64(ROW.VType),
                              InvNo = ROW.InvNo,
                              Period = ROW.Period.Substring(3, 4) + "-" + ROW.Period.Substring(0, 2),
                          } equals new
                          {
                              VType = BRANCH.Field<Int64>("vType"),
                              InvNo = BRANCH.Field<string>("vNo"),
                              Period = BRANCH.Field<string>("Period"),
                          } into tempBranch


                          from BRANCH in tempBranch.DefaultIfEmpty()
                          select new CDNRCDNURInvoices
                          {
                              // Same overrides as the CDNR join: ReverseCharge "N" on every row,
                              // rcm "N" giving "B2B", and an empty or DBNull vTinNo giving "NA".
                              ReverseCharge = "N",
                              CustBType = BRANCH == null ? ROW.CustBType : Convert.ToString(BRANCH["rcm"]) == "N" ? "B2B" : Convert.ToString(BRANCH["CustType"]),
                              BusinessType = BRANCH == null ? ROW.BusinessType : Convert.ToString(BRANCH["rcm"]) == "N" ? "B2B" : "B2C",
                              CustomerVendor = ROW.CustomerVendor,
                              DocType = ROW.DocType,
                              Document = ROW.Document,
                              E_Commerce = ROW.E_Commerce,
                              EcomTIN = ROW.EcomTIN,
                              GSTIN = BRANCH == null ? ROW.GSTIN : Convert.ToString(BRANCH["vTinNo"]) == "" ? "NA" : Convert.ToString(BRANCH["vTinNo"]),
                              InvDate = ROW.InvDate,
                              InvNo = ROW.InvNo,
                              IsEXPInvoice = ROW.IsEXPInvoice,
                              iStatus = ROW.iStatus,
                              LedCode = ROW.LedCode,
                              NatureofDocument = ROW.NatureofDocument,
                              NumericPrefix = ROW.NumericPrefix,
                              Period = ROW.Period,
                              PlaceofSupply = ROW.PlaceofSupply,
                              ProdCategory = ROW.ProdCategory,
                              PurSale = ROW.PurSale,
                              VName = ROW.VName,
                              VType = ROW.VType,
                              SalesPurAccount = ROW.SalesPurAccount,
                              URType = ROW.URType,
                              Rate = ROW.Rate,
                              InvValue = ROW.InvValue,
                              TaxableValue = ROW.TaxableValue,
                              CGST = ROW.CGST,
                              SGST = ROW.SGST,
                              IGST = ROW.IGST,
                              Cess = ROW.Cess
                          }).DistinctProduct().ToList();
            }
            #region CDNUR


            // The B2B section is exactly the URType "B2BUR" rows.
            var CDNURB2B = CDNURC.Where(x => x.URType == "B2BUR").ToList();
            // Taken before any relabelling, so in strict mode the EXPWOP rows are in this list.
            var CDNURB2G = CDNURC.Where(x => x.URType == "G2OnlineSales" || x.URType == "G2OfflineSales" || x.URType == "EXPWOP").ToList();
            var CDNURB2C = new List<CDNRCDNURInvoices>();

            // A missing EinvoicePaymentMode becomes "" through Convert.ToString and counts as not
            // strict. The test ignores case. In non-strict mode no labels change, so EXPWOP rows
            // stay in CDNURB2G and never reach the CBW list.
            if ((Convert.ToString(HttpContext.Current.Session["EinvoicePaymentMode"])).ToUpper() != "STRICT")
            {
                CDNURB2C = CDNURC.Where(x => x.URType == "G2OnlineSales" || x.URType == "G2OfflineSales" || x.URType == "B2CSUR" || x.URType == "CBW").ToList();
            }
            else
            {
                // Strict mode adds EXPWOP to this list so that the loop below can relabel those
                // rows.
                CDNURB2C = CDNURC.Where(x => x.URType == "G2OnlineSales" || x.URType == "G2OfflineSales" || x.URType == "B2CSUR" || x.URType == "CBW" || x.URType == "EXPWOP").ToList();

                if (CDNURB2C != null)
                {
                    if (CDNURB2C.Count > 0)
                    {
                        // Where and ToList copy references, not rows, so this relabel changes the
                        // same objects that CDNURC and CDNURB2G hold. These rows then read "CBW"
                        // everywhere until the B2G pass below relabels them "G2OnlineSales".
                        foreach (var ff in CDNURB2C)
                        {
                            if (ff.URType == "EXPWOP")
                                ff.URType = "CBW";
                        }
                    }
                }

                if (CDNURB2G != null)
                {
                    if (CDNURB2G.Count > 0)
                    {
                        // CBW is matched here because the loop above has just turned this list's
                        // EXPWOP rows into CBW. Rows that were CBW in the source never entered
                        // CDNURB2G, so they keep CBW and feed DATCDNURCBW.
                        foreach (var ff in CDNURB2G)
                        {
                            if (ff.URType == "EXPWOP" || ff.URType == "CBW")
                                ff.URType = "G2OnlineSales";
                        }
                    }
                }

            }
            // No VoucherDocs are collected in this method, so both lists reach GenerateJSON_CDNUR
            // empty.
            var CDNURB2G_Doc = new List<VoucherDocs>();
            var CDNURB2B_Doc = new List<VoucherDocs>();



            // Every document other than "DN-Sales" counts as a credit here, including a null
            // Document, whereas the CDNR method accepts only "CN-Sales". All values are negated,
            // as for CDNR credit lines.
            var CDNURCNote = CDNURC.Where(x => x.Document != "DN-Sales" && x.HSN != "Y").Select(y => new G2OnlineHSN
            {
                VType = y.VType,
                InvNo = y.InvNo,
                HSN = Convert.ToString(y.HSN),
                Description = y.Product,
                UQC = Convert.ToString(y.Units),
                Rate = y.Rate,
                TotalQuantity = y.Quantity * (-1),
                TotalValue = y.InvValue * (-1),
                TaxableValue = y.TaxableValue * (-1),
                IGST = y.IGST * (-1),
                CGST = y.CGST * (-1),
                SGST = y.SGST * (-1),
                Cess = y.Cess * (-1)
            }).ToList();

            // Debit-note HSN lines keep their signs.
            var CDNURDNote = CDNURC.Where(x => x.Document == "DN-Sales" && x.HSN != "Y").Select(y => new G2OnlineHSN
            {
                VType = y.VType,
                InvNo = y.InvNo,
                HSN = Convert.ToString(y.HSN),
                Description = y.Product,
                UQC = Convert.ToString(y.Units),
                Rate = y.Rate,
                TotalQuantity = y.Quantity,
                TotalValue = y.InvValue,
                TaxableValue = y.TaxableValue,
                IGST = y.IGST,
                CGST = y.CGST,
                SGST = y.SGST,
                Cess = y.Cess
            }).ToList();

            // As in the CDNR method, only this list's count is read. It decides whether DATCDNUR
            // is built.
            var CDNURExemp = CDNURC.Where(x => x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil").Select(x => new B2BB2CEXPInvoices
            {
                VType = x.VType,
                InvNo = x.InvNo,
                Document = x.Document,
                iPlaceofSupply = x.iPlaceofSupply,
                CViState = x.CViState,
                GSTIN = x.GSTIN,
                TaxableValue = x.TaxableValue,
                IGST = 0,
                CGST = 0,
                SGST = 0,
                Cess = 0,
                ProdCategory = x.ProdCategory
            }).DistinctProduct().ToList();

            // Per-note totals built the same way as CDNRNotes: summed InvValue plus RoundOff,
            // OtherCharges and Discount. The list is empty only when CDNURC is empty.
            var CDNURNotes = CDNURC.GroupBy(y => new { y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount })
                           .Select(y => new CDNRCDNURInvoices()
                           {
                               InvNo = y.Key.InvNo,
                               VType = y.Key.VType,
                               InvValue = y.Sum(z => z.InvValue) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount),
                           })
                           .ToList();

            // Stays empty, not null, when there are no B2BUR rows.
            List<GSTR1Report> DATCDNURB2B = new List<GSTR1Report>();

            if (CDNURB2B.Count > 0)
            {
                 // Exempt-class rows are dropped before grouping. Notes with VType 3 or 9 keep the
                 // summed tax as stored, and every other VType has its sums negated. For example,
                 // taxable rows of 300 and 200 give 500 for VType 3 but -500 for VType 5. InvValue
                 // comes from the key and is never negated.
                 DATCDNURB2B = CDNURB2B.Where(x => x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil")
                       .GroupBy(x => new { x.InvNo, x.VType, x.VName, x.InvDate, x.Rate, x.GSTIN, x.CustomerVendor, x.InvValue, x.RoundOff, x.OtherCharges, x.Discount, x.PlaceofSupply, x.BusinessType, x.ReverseCharge, x.Document, x.EcomTIN, x.ProdCategory })
                       .Select(y => y.Key.VType == 3 || y.Key.VType == 9
                       ? new CDNRCDNURInvoices()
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
                           CGST = y.Sum(z => z.CGST),
                           SGST = y.Sum(z => z.SGST),
                           IGST = y.Sum(z => z.IGST),
                           Cess = y.Sum(z => z.Cess),
                           PlaceofSupply = y.Key.PlaceofSupply,
                           BusinessType = y.Key.BusinessType,
                           ReverseCharge = y.Key.ReverseCharge,
                           Document = y.Key.Document,
                           EcomTIN = y.Key.EcomTIN,
                           ProdCategory = y.Key.ProdCategory
                       }
                       : new CDNRCDNURInvoices()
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
                           TaxableValue = y.Sum(z => z.TaxableValue) * (-1),
                           CGST = y.Sum(z => z.CGST) * (-1),
                           SGST = y.Sum(z => z.SGST) * (-1),
                           IGST = y.Sum(z => z.IGST) * (-1),
                           Cess = y.Sum(z => z.Cess) * (-1),
                           PlaceofSupply = y.Key.PlaceofSupply,
                           BusinessType = y.Key.BusinessType,
                           ReverseCharge = y.Key.ReverseCharge,
                           Document = y.Key.Document,
                           EcomTIN = y.Key.EcomTIN,
                           ProdCategory = y.Key.ProdCategory
                       }).Select(x => new GSTR1Report()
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
                           CGST = x.CGST,
                           SGST = x.SGST,
                           IGST = x.IGST,
                           Cess = x.Cess,
                           PlaceofSupply = x.PlaceofSupply,
                           BusinessType = "CDNR",
                           ReverseCharge = x.ReverseCharge,
                           Document = x.Document
                       }).ToList();

                // Same whole-unit rounding. A negative value rounds toward the higher number on a
                // half. For -1180.37, Math.Floor gives -1181 and the fraction is 63 hundredths;
                // Diff 37 is not over 50, so 0.37 is added to give -1180.00. -1180.5 gives -1180.
                if(conv22064)
                {
                    foreach (GSTR1Report x in (from x in DATCDNURB2B where x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil" select x).Distinct())
                    {
                        if (x.InvValue.ToString().IndexOf(".") > -1 && x.InvValue - (int)x.InvValue != 0)
                        {
                            var CDN_DEC = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
                            var Diff = 100 - CDN_DEC;
                            if (Diff > 50)
                            {
                                x.TaxableValue = x.TaxableValue - (Convert.ToDouble(CDN_DEC) / 100);
                                x.InvValue = x.InvValue - (Convert.ToDouble(CDN_DEC) / 100);
                            }
                            else
                            {
                                x.TaxableValue = x.TaxableValue + (Convert.ToDouble(Diff) / 100);
                                x.InvValue = x.InvValue + (Convert.ToDouble(Diff) / 100);
                            }
                        }
                    }
                    // With conv22064 set, sorts by date, then type, then padded number; otherwise
                    // by padded number only.
                    DATCDNURB2B = DATCDNURB2B.OrderBy(x=>x.InvDate).ThenBy(x=>x.VType).ThenBy(y => PadNumbers(y.InvNo)).ToList();
                }
                else
                {
                    DATCDNURB2B = DATCDNURB2B.OrderBy(y => PadNumbers(y.InvNo)).ToList();
                }
            }

            // Stays empty, not null, when the B2G list has no rows.
            List<GSTR1Report> DATCDNURB2C = new List<GSTR1Report>();

            if (CDNURB2G.Count > 0)
            {
                 // Uses the same sign rule by VType as the B2B section, on a smaller key.
                 // ReverseCharge, Document and GSTIN are not carried. Every report row gets GSTIN
                 // "URP", and its PlaceofSupply is the GSTN_State argument, whatever the row's own
                 // value.
                 DATCDNURB2C = CDNURB2G.Where(x => x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil")
                      .GroupBy(x => new { x.InvNo, x.VType, x.VName, x.InvDate, x.Rate, x.CustomerVendor, x.InvValue })
                      .Select(y => y.Key.VType == 3 || y.Key.VType == 9
                       ? new CDNRCDNURInvoices()
                       {
                           VType = y.Key.VType,
                           VName = y.Key.VName,
                           InvNo = y.Key.InvNo,
                           InvDate = y.Key.InvDate,
                           Rate = Convert.ToDouble(y.Key.Rate),
                           CustomerVendor = y.Key.CustomerVendor,
                           InvValue = y.Key.InvValue,
                           TaxableValue = y.Sum(z => z.TaxableValue),
                           CGST = y.Sum(z => z.CGST),
                           SGST = y.Sum(z => z.SGST),
                           IGST = y.Sum(z => z.IGST),
                           Cess = y.Sum(z => z.Cess)
                       }
                       : new CDNRCDNURInvoices()
                       {
                           VType = y.Key.VType,
                           VName = y.Key.VName,
                           InvNo = y.Key.InvNo,
                           InvDate = y.Key.InvDate,
                           Rate = Convert.ToDouble(y.Key.Rate),
                           CustomerVendor = y.Key.CustomerVendor,
                           InvValue = y.Key.InvValue,
                           TaxableValue = y.Sum(z => z.TaxableValue) * (-1),
                           CGST = y.Sum(z => z.CGST) * (-1),
                           SGST = y.Sum(z => z.SGST) * (-1),
                           IGST = y.Sum(z => z.IGST) * (-1),
                           Cess = y.Sum(z => z.Cess) * (-1)
                       })
                      .Select(x => new GSTR1Report()
                      {
                          VType = x.VType,
                          VName = x.VName,
                          InvNo = x.InvNo,
                          InvDate = x.InvDate,
                          GSTIN = "URP",
                          InvValue = x.InvValue,
                          TaxableValue = x.TaxableValue,
                          CGST = x.CGST,
                          SGST = x.SGST,
                          IGST = x.IGST,
                          Cess = x.Cess,
                          PlaceofSupply = GSTN_State,
                          BusinessType = "CDNR"
                      }).ToList();

                // Same rounding, including the negative case traced for the B2B list.
                if(conv22064)
                {
                    foreach (GSTR1Report x in (from x in DATCDNURB2C where x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil" select x).Distinct())
                    {
                        if (x.InvValue.ToString().IndexOf(".") > -1 && x.InvValue - (int)x.InvValue != 0)
                        {
                            var CDN_DEC = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
                            var Diff = 100 - CDN_DEC;
                            if (Diff > 50)
                            {
                                x.TaxableValue = x.TaxableValue - (Convert.ToDouble(CDN_DEC) / 100);
                                x.InvValue = x.InvValue - (Convert.ToDouble(CDN_DEC) / 100);
                            }
                            else
                            {
                                x.TaxableValue = x.TaxableValue + (Convert.ToDouble(Diff) / 100);
                                x.InvValue = x.InvValue + (Convert.ToDouble(Diff) / 100);
                            }
                        }
                    }
                    // With conv22064 set, sorts by date, then type, then padded number; otherwise
                    // by padded number only.
                    DATCDNURB2C = DATCDNURB2C.OrderBy(x=>x.InvDate).ThenBy(x=>x.VType).ThenBy(y => PadNumbers(y.InvNo)).ToList();
                }
                else
                {
                    DATCDNURB2C = DATCDNURB2C.OrderBy(y => PadNumbers(y.InvNo)).ToList();
                }
            }

            // Built on every call, with no count check, from the CDNURC rows whose URType is
            // "CBW"; in strict mode the EXPWOP rows are relabelled "G2OnlineSales" and stay out. Unlike the B2G
            // section, each row keeps its own place of supply, and Document keeps only its first
            // character. The BusinessType set on the intermediate record is not carried over; the
            // report row is always "CDNR".
            var DATCDNURCBW = CDNURC.Where(x => x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil" && x.URType == "CBW")
                                .GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.Rate, x.CustomerVendor, x.PlaceofSupply, x.ReverseCharge, x.Document, x.InvValue })
                                .Select(y => y.Key.VType == 3 || y.Key.VType == 9
                                ? new CDNRCDNURInvoices()
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    Rate = Convert.ToDouble(y.Key.Rate),
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    BusinessType = "CDNUR",
                                    Document = string.IsNullOrWhiteSpace(y.Key.Document) ? "" : y.Key.Document.Length > 0 ? y.Key.Document.Substring(0, 1) : ""

                                }
                                 : new CDNRCDNURInvoices()
                                 {
                                     VType = y.Key.VType,
                                     VName = y.Key.VName,
                                     InvNo = y.Key.InvNo,
                                     InvDate = y.Key.InvDate,
                                     Rate = Convert.ToDouble(y.Key.Rate),
                                     CustomerVendor = y.Key.CustomerVendor,
                                     InvValue = y.Key.InvValue,
                                     TaxableValue = y.Sum(z => z.TaxableValue) * (-1),
                                     CGST = y.Sum(z => z.CGST) * (-1),
                                     SGST = y.Sum(z => z.SGST) * (-1),
                                     IGST = y.Sum(z => z.IGST) * (-1),
                                     Cess = y.Sum(z => z.Cess) * (-1),
                                     PlaceofSupply = y.Key.PlaceofSupply,
                                     ReverseCharge = y.Key.ReverseCharge,
                                     BusinessType = "CDNR",
                                     Document = string.IsNullOrWhiteSpace(y.Key.Document) ? "" : y.Key.Document.Length > 0 ? y.Key.Document.Substring(0, 1) : ""

                                 }).Select(x => new GSTR1Report()
                                 {
                                     VType = x.VType,
                                     VName = x.VName,
                                     InvNo = x.InvNo,
                                     InvDate = x.InvDate,
                                     GSTIN = "URP",
                                     InvValue = x.InvValue,
                                     TaxableValue = x.TaxableValue,
                                     CGST = x.CGST,
                                     SGST = x.SGST,
                                     IGST = x.IGST,
                                     Cess = x.Cess,
                                     PlaceofSupply = x.PlaceofSupply,
                                     ReverseCharge = x.ReverseCharge,
                                     BusinessType = "CDNR",
                                     Document = x.Document,
                                     CustomerVendor = x.CustomerVendor
                                 }).ToList();

            // With conv22064 set, this rounding runs on every call, and an empty CBW list simply
            // loops zero times.
            if(conv22064)
            {
                foreach (GSTR1Report x in (from x in DATCDNURCBW where x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil" select x).Distinct())
                {
                    if (x.InvValue.ToString().IndexOf(".") > -1 && x.InvValue - (int)x.InvValue != 0)
                    {
                        var CDN_DEC = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
                        var Diff = 100 - CDN_DEC;
                        if (Diff > 50)
                        {
                            x.TaxableValue = x.TaxableValue - (Convert.ToDouble(CDN_DEC) / 100);
                            x.InvValue = x.InvValue - (Convert.ToDouble(CDN_DEC) / 100);
                        }
                        else
                        {
                            x.TaxableValue = x.TaxableValue + (Convert.ToDouble(Diff) / 100);
                            x.InvValue = x.InvValue + (Convert.ToDouble(Diff) / 100);
                        }
                    }
                }
                 // The CBW list is sorted in both branches, so GenerateJSON_CDNUR receives it in
                 // the same order as the other sections.
                 DATCDNURCBW = DATCDNURCBW.OrderBy(x=>x.InvDate).ThenBy(x=>x.VType).ThenBy(y => PadNumbers(y.InvNo)).ToList();
            }
            else
            {
                DATCDNURCBW = DATCDNURCBW.OrderBy(y => PadNumbers(y.InvNo)).ToList();
            }

            // This list stays empty unless at least one exempt-class row exists.
            List<GSTR1Report> DATCDNUR = new List<GSTR1Report>();
            if (CDNURExemp.Count > 0)
            {
                // When it runs, this block groups all of CDNURC, exempt and taxable alike. Unlike
                // the B2B and B2G sections, no sign is flipped by VType, so taxable notes appear
                // here with their sums as stored.
                var CDNURGroup = CDNURC
                          .GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.Rate, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.BusinessType, x.ReverseCharge, x.Document, x.InvValue, x.EcomTIN, x.RoundOff, x.OtherCharges, x.Discount, x.ProdCategory })
                          .Select(y => new CDNRCDNURInvoices()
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
                              CGST = y.Sum(z => z.CGST),
                              SGST = y.Sum(z => z.SGST),
                              IGST = y.Sum(z => z.IGST),
                              Cess = y.Sum(z => z.Cess),
                              PlaceofSupply = y.Key.PlaceofSupply,
                              BusinessType = y.Key.BusinessType,
                              ReverseCharge = y.Key.ReverseCharge,
                              Document = y.Key.Document,
                              EcomTIN = y.Key.EcomTIN,
                              ProdCategory = y.Key.ProdCategory
                          }).ToList();

                // Taxable groups are labelled "CDNR", with their summed taxes unchanged.
                DATCDNUR.AddRange(from x in CDNURGroup
                                  where x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil"
                                  select new GSTR1Report()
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
                                      CGST = x.CGST,
                                      SGST = x.SGST,
                                      IGST = x.IGST,
                                      Cess = x.Cess,
                                      PlaceofSupply = x.PlaceofSupply,
                                      BusinessType = "CDNR",
                                      ReverseCharge = x.ReverseCharge,
                                      Document = x.Document
                                  });

                // Exempt-class groups are labelled BusinessType "EXEMPT" with ReverseCharge
                // "EXEMPTCDN".
                DATCDNUR.AddRange(from x in CDNURGroup
                                  where x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil"
                                  select new GSTR1Report()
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
                                      CGST = x.CGST,
                                      SGST = x.SGST,
                                      IGST = x.IGST,
                                      Cess = x.Cess,
                                      PlaceofSupply = x.PlaceofSupply,
                                      BusinessType = "EXEMPT",
                                      ReverseCharge = "EXEMPTCDN",
                                      Document = x.Document
                                  });
            }

            

            // The CBW list also counts toward the check. A source holding only CBW rows still
            // produces JSON when note totals exist.
            if ((DATCDNURB2B.Count > 0 || DATCDNURB2C.Count > 0 || DATCDNUR.Count > 0 || DATCDNURCBW.Count > 0) && CDNURNotes.Count > 0)
                return GenerateJSON_CDNUR(GSTN_State, DateFrom, DateTo, DATCDNURB2B, DATCDNURB2C, DATCDNUR, DATCDNURCBW, CDNURNotes, CDNURB2G_Doc, CDNURB2B_Doc, CDNURCNote, CDNURDNote);
            else
            {
                return GenerateJSON("0");
            }
            #endregion
        }
    }
}
