/*
 * Builds the GSTR1 sections that SaveData uploads. It reads the invoice, note, advance, HSN,
 * exempt and voucher lists held on the class and filters each one by invoice type or supply type.
 * Repeated entries collapse to the first item of each key, amounts are rounded and each section is
 * sorted. The sections are B2B, export, B2CL, B2CS, advances, registered and unregistered notes,
 * HSN, nil-rated and documents. Report rows from lstDVGST are appended to several sections, which
 * are then sorted again, and every section is turned into a DataTable for UploadGSTR1JsonData.
 * Several steps assign to the filtered items themselves, not to copies: trailing spaces, blanked
 * product names and B2CS note adjustments stay on those objects after the call.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using TelsaRix.Schema.Models.GSTR1;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// API Calling BL
    /// </summary>
    public partial class BLGSTAPICalling
    {
        #region "Used for JSON Generate"

        /// <summary>
        /// Save Data Upload Json Format GSTR1
        /// </summary>
        /// <param name="sGSTNMonth"></param>
        /// <param name="iPrefPlaceofSupply"></param>
        /// <param name="sPrefGSTIN"></param>
        /// <param name="lstData"></param>
        /// <returns></returns>
        public string SaveData(int iCompId, string sGSTNMonth, int iPrefPlaceofSupply, string sPrefGSTIN, List<IDNameTag> lstData, GSTPreferences objPrefData)
        {
            // Every step runs inside this one try. An exception from a helper call, a null list or
            // a failed conversion goes to the catch at the end. The catch logs the error and
            // returns an empty string, so a failure before the upload call means nothing is
            // uploaded.
            try
            {
                string sRetPeriod = string.Empty;
                DataTable dtData = new DataTable();
                DataTable dataSource = new DataTable();
                // The return period is worked out from the month text exactly as it was passed in,
                // before the next line trims it and removes its spaces. Only GetSEDatesQry gets
                // the cleaned text. A month string with inner spaces therefore reaches
                // GetRetPeriod with those spaces still in it.
                sRetPeriod = objBLGen.GetRetPeriod(sGSTNMonth);
                List<SelectedData> lstMisData = new List<SelectedData>();

                sGSTNMonth = (sGSTNMonth.Trim()).Replace(" ", "");
                int iMonth = 0,
                    iYear = 0;
                // GetSEDatesQry returns a query clause and fills iMonth and iYear through ref. The
                // clause is kept for the delivery note queries near the end, where it is joined
                // after the voucher type condition.
                string sDateQry = objBLG1.GetSEDatesQry(sGSTNMonth, ref iMonth, ref iYear);

                // Starts empty, so when there are no upload items the report rows appended below
                // can fill the section on their own.
                List<TelsaRix.Schema.Models.GSTR1.B2BJs> lstB2BJsJsons = new List<TelsaRix.Schema.Models.GSTR1.B2BJs>();

                // Items are picked here by four invoice types, and on the next line by SplyTy "R".
                // An item that meets both conditions is in the list twice. The GroupBy below
                // collapses the two copies because they share one key.
                List<B2BB2CEXPInvoices> lstB2BUploadJsFilter = lstB2BUploadJs.Where(x => (x.InvoiceType == "B2B-Regular" || x.InvoiceType == "B2B-SEZ Units" || x.InvoiceType == "B2B-SEZ Development" || x.InvoiceType == "CN-B2B")).ToList();
                lstB2BUploadJsFilter = lstB2BUploadJsFilter.Concat(lstB2BUploadJs.Where(x => x.SplyTy == "R")).ToList();

                // With no B2B upload items this block is skipped, and only lstDVGST rows can add
                // entries further down.
                if (lstB2BUploadJsFilter.Count() > 0)
                {
                    // Appends a trailing space to Recipient_GSTIN on each visited item; an item
                    // listed twice gets two. The space is trimmed again when the value is copied
                    // into ctin, so the JSON value carries no trailing space.
                    lstB2BUploadJsFilter.ForEach(X => { X.Recipient_GSTIN = X.Recipient_GSTIN + ' '; });
                    // Items that share all nine key values collapse to the first one in list
                    // order. The Invoices lists of the other items in a group are never read, so
                    // each entry's invoices come only from its first item.
                    List<B2BB2CEXPInvoices> temp1 = lstB2BUploadJsFilter.GroupBy(i => new { i.Recipient_GSTIN, i.TaxRate, i.PhoneNumber, i.Email, i.POS, i.SplyTy, i.DiffPercntFlag, i.InvoiceType, i.AbsTaxRate })
                          .Select(g => g.First()).ToList();

                    // cfs is "N" only for B2B-Regular and CN-B2B. SEZ types, and items that came
                    // in only through SplyTy "R", get "Y". inv holds the first item's invoices
                    // sorted by inum, with Distinct removing repeats under the invoice type's
                    // equality.
                    lstB2BJsJsons = temp1.Select(i => new TelsaRix.Schema.Models.GSTR1.B2BJs
                    {
                        ctin = i.Recipient_GSTIN.Trim(),
                        cfs = ((i.InvoiceType == "B2B-Regular" || i.InvoiceType == "CN-B2B") ? "N" : "Y"),
                        inv = i.Invoices.OrderBy(c => c.inum).Distinct().ToList(),
                        phone = i.PhoneNumber,
                        pos = i.POS,
                        email = i.Email,
                        inv_typ = i.SplyTy,
                        diff_percent = i.DiffPercntFlag
                    }
                  ).ToList();

                    // LINQ OrderBy is stable and each call re-sorts the whole sequence, so the
                    // last call is the primary key. Entries end up ordered by inv_typ, then pos,
                    // then ctin. For example, two entries with equal inv_typ and pos stay in ctin
                    // order.
                    lstB2BJsJsons = lstB2BJsJsons.OrderBy(x => x.ctin).OrderBy(y => y.pos).OrderBy(z => z.inv_typ).ToList();

                }

                // Report rows use the same four invoice types but no SplyTy rule. They are not
                // grouped, so each row becomes its own entry with its Invoices list used exactly
                // as it stands.
                List<GSTR1Report> lstFilterDV = lstDVGST.Where(x => x.InvoiceType == "B2B-Regular" || x.InvoiceType == "B2B-SEZ Units" || x.InvoiceType == "B2B-SEZ Development" || x.InvoiceType == "CN-B2B").ToList();
                lstB2BJsJsons = lstB2BJsJsons.Concat(lstFilterDV.Select(i => new TelsaRix.Schema.Models.GSTR1.B2BJs
                {
                    ctin = i.Recipient_GSTIN.Trim(),
                    cfs = ((i.InvoiceType == "B2B-Regular" || i.InvoiceType == "CN-B2B") ? "N" : "Y"),
                    inv = i.Invoices,
                    phone = i.PhoneNumber,
                    pos = i.POS,
                    email = i.Email,
                    inv_typ = i.SplyTy,
                    diff_percent = i.DiffPercntFlag
                }
                      ).ToList()).ToList();
                // After the concat the report rows sit behind the upload entries. This second sort
                // merges both groups by inv_typ, pos and ctin.
                lstB2BJsJsons = lstB2BJsJsons.OrderBy(x => x.ctin).OrderBy(y => y.pos).OrderBy(z => z.inv_typ).ToList();

                // Stays empty unless export upload items or export report rows fill it below.
                List<TelsaRix.Schema.Models.GSTR1.EXPJs> lstExpJsJsons = new List<TelsaRix.Schema.Models.GSTR1.EXPJs>();

                // Export items come in by invoice type "Export", or by SplyTy EXPWOP or EXPWP. An
                // item meeting both conditions is listed twice until the GroupBy.
                List<B2BB2CEXPInvoices> lstEXPUploadJsFilter = lstEXPUploadJs.Where(x => x.InvoiceType == "Export").ToList();
                lstEXPUploadJsFilter = lstEXPUploadJsFilter.Concat(lstEXPUploadJs.Where(x => x.SplyTy == "EXPWOP" || x.SplyTy == "EXPWP").ToList()).ToList();

                if (lstEXPUploadJsFilter.Count() > 0)
                {
                    // IsDOCProcessed is part of the key. Two items with the same bill, port and
                    // shipping bill but a different processed flag therefore stay separate
                    // entries.
                    List<B2BB2CEXPInvoices> temp1 = lstEXPUploadJsFilter.GroupBy(i => new { i.Recipient_GSTIN, i.BillNumber, i.TaxRate, i.PortCode, i.sbNum, i.DiffPercntFlag, i.InvoiceType, i.IsDOCProcessed })
                          .Select(g => g.First()).ToList();
                    // exp_typ is copied from InvoiceType, so items taken in by SplyTy carry their
                    // own invoice type. Invoices with val 0 are dropped before sorting by inum.
                    lstExpJsJsons = temp1.Select(i => new TelsaRix.Schema.Models.GSTR1.EXPJs
                    {
                        exp_typ = i.InvoiceType,
                        inv = i.Invoices.Where(x => x.val == 0 ? false : true).OrderBy(x => x.inum).Distinct().ToList(),
                        diff_percent = i.DiffPercntFlag
                    }
                      ).ToList();

                    if (lstExpJsJsons != null && lstExpJsJsons.Count > 0)
                    {
                        // Groups whose invoices were all zero-valued now have an empty inv and are
                        // removed here before sorting. They never reach the export table.
                        lstExpJsJsons = lstExpJsJsons.Where(x => x.inv.Count() > 0).OrderBy(x => x.exp_typ).OrderBy(x => x.inv.Where(z => z.sbnum == default).FirstOrDefault() != default ? x.inv.Where(z => z.sbnum == default).FirstOrDefault().sbnum : "9999999999").OrderBy(y => y.inv.Where(z => z.sbdt == default).FirstOrDefault() != default ? y.inv.Where(z => z.sbdt == default).FirstOrDefault().sbdt : null).ToList();
                    }
                }

                //Export
                List<GSTR1Report> lstFilterDVEXP = lstDVGST.Where(x => x.InvoiceType == "Export").ToList();
                // Report export rows are appended with their Invoices untouched, so any
                // zero-valued invoices in them are kept. A row with an empty list is removed by
                // the filter that follows.
                lstExpJsJsons = lstExpJsJsons.Concat(lstFilterDVEXP.Select(i => new TelsaRix.Schema.Models.GSTR1.EXPJs
                {
                    exp_typ = i.InvoiceType,
                    inv = i.Invoices,
                    diff_percent = i.DiffPercntFlag
                }
                      ).ToList()).ToList();

                if (lstExpJsJsons != null && lstExpJsJsons.Count > 0)
                {
                    // The filter and sort are repeated over the combined list. Report rows with no
                    // invoices are dropped, and upload and report entries end up in one order.
                    lstExpJsJsons = lstExpJsJsons.Where(x => x.inv.Count() > 0).OrderBy(x => x.exp_typ).OrderBy(x => x.inv.Where(z => z.sbnum == default).FirstOrDefault() != default ? x.inv.Where(z => z.sbnum == default).FirstOrDefault().sbnum : "9999999999").OrderBy(y => y.inv.Where(z => z.sbdt == default).FirstOrDefault() != default ? y.inv.Where(z => z.sbdt == default).FirstOrDefault().sbdt : null).ToList();
                }

                List<TelsaRix.Schema.Models.GSTR1.B2CLJs> lstB2CLJsJsons = new List<TelsaRix.Schema.Models.GSTR1.B2CLJs>();
                // B2CL takes B2CL-Large and CN-B2CL by type, plus any item with SplyTy INTER. An
                // item in both lists appears twice until it is grouped.
                List<B2BB2CEXPInvoices> lstB2CLUploadJsFilter = lstB2CLUploadJs.Where(x => x.InvoiceType == "B2CL-Large" || x.InvoiceType == "CN-B2CL").ToList();
                lstB2CLUploadJsFilter = lstB2CLUploadJsFilter.Concat(lstB2CLUploadJs.Where(x => x.SplyTy == "INTER").ToList()).ToList();

                if (lstB2CLUploadJsFilter.Count() > 0)
                {
                    // Grouping is by place of supply, invoice number, rate, email, phone and diff
                    // flag. Only the first item of each group supplies the line items.
                    List<B2BB2CEXPInvoices> temp1 = lstB2CLUploadJsFilter.GroupBy(i => new { i.POS, i.InvoiceNo, i.TaxRate, i.Email, i.Phone, i.DiffPercntFlag })
                        .Select(g => g.First()).ToList();

                    // Every entry gets typ "OE" and sply_ty "INTER". Each invoice row becomes one
                    // item numbered by InvDetailsSerbNum, and the items are sorted by that number.
                    lstB2CLJsJsons = temp1.Select(i => new TelsaRix.Schema.Models.GSTR1.B2CLJs
                    {
                        pos = i.POS,
                        typ = "OE",
                        sply_ty = "INTER",
                        diff_percent = i.DiffPercntFlag,
                        itms = i.Invoices.Select(X => new JSON.Schema.Models.GSTR2.ItemJs()
                        {
                            num = X.InvDetailsSerbNum,
                            itm_det = new JSON.Schema.Models.GSTR2.ItemDetailJs()
                            {
                                rt = X.rt,
                                txval = X.txval,
                                csamt = X.csamt
                            }
                        }).OrderBy(y => y.num).ToList()
                    }
                      ).ToList();
                    // Math.Round with two digits uses the default midpoint-to-even rule, so 10.125
                    // becomes 10.12 and 10.375 becomes 10.38. Only txval and csamt are rounded; rt
                    // keeps its value.
                    lstB2CLJsJsons.ForEach(x => { x.itms.ToList().ForEach(y => { y.itm_det.txval = Math.Round(y.itm_det.txval, 2); y.itm_det.csamt = Math.Round(y.itm_det.csamt, 2); }); });
                    if (lstB2CLJsJsons != null && lstB2CLJsJsons.Count > 0)
                    {
                        // typ and sply_ty hold the same constant on every entry, so only pos
                        // changes the order. The stable sorts on the two constants keep that pos
                        // order.
                        lstB2CLJsJsons = lstB2CLJsJsons.OrderBy(x => x.sply_ty).OrderBy(y => y.pos).OrderBy(z => z.typ).ToList();
                    }
                }

                //B2CL
                List<GSTR1Report> lstFilterDVB2CL = lstDVGST.Where(x => x.InvoiceType == "B2CL-Large").ToList();
                // Report B2CL rows get the same fixed typ and sply_ty and the same item mapping,
                // but they are not grouped. They are appended after the rounding step above.
                lstB2CLJsJsons = lstB2CLJsJsons.Concat(lstFilterDVB2CL.Select(i => new TelsaRix.Schema.Models.GSTR1.B2CLJs
                {
                    pos = i.POS,
                    typ = "OE",
                    sply_ty = "INTER",
                    diff_percent = i.DiffPercntFlag,
                    itms = i.Invoices.Select(X => new JSON.Schema.Models.GSTR2.ItemJs()
                    {
                        num = X.InvDetailsSerbNum,
                        itm_det = new JSON.Schema.Models.GSTR2.ItemDetailJs()
                        {
                            rt = X.rt,
                            txval = X.txval,
                            csamt = X.csamt
                        }
                    }).OrderBy(y => y.num).ToList()
                }
                ).ToList()).ToList();
                if (lstB2CLJsJsons != null && lstB2CLJsJsons.Count > 0)
                {
                    // The combined list is sorted again, so report rows merge into pos order with
                    // the upload entries.
                    lstB2CLJsJsons = lstB2CLJsJsons.OrderBy(x => x.sply_ty).OrderBy(y => y.pos).OrderBy(z => z.typ).ToList();
                }

                // B2CS rows are already in the JSON type, so the list is copied and used directly
                // without grouping.
                List<TelsaRix.Schema.Models.GSTR1.B2CSJs> lstB2CSJs = lstB2CSUploadJs.ToList();
                List<TelsaRix.Schema.Models.GSTR1.B2CSJs> lstB2CSJRet = lstB2CSJs.Where(x => x.typ == "E").ToList();
                // Except removes the rows whose typ is "E". Being a set operation, it also drops
                // later duplicates among the remaining rows under the type's equality.
                lstB2CSJs = lstB2CSJs.Except(lstB2CSJRet).ToList();
                bool bIsB2Cndn = false;
                // With no preferences the method returns an empty string here. Every section built
                // above is discarded and the upload call is never reached.
                if (objPrefData != null)
                {
                    // The flag is converted from whatever type bB2CData holds. A value that
                    // Convert.ToBoolean cannot convert throws and ends in the catch.
                    bIsB2Cndn = Convert.ToBoolean(objPrefData.bB2CData);
                }
                else
                {
                    return string.Empty;
                }

                if (bIsB2Cndn)
                {
                    // Only notes whose InvoiceType is "B2B-Small(B2C Others)" adjust B2CS rows;
                    // the text must match exactly, and it reads "B2CS-Small(B2C Others)".
                    List<CDNRCDNURInvoices> lstCDNUR = lstCDNURUploadJsB2CS.Where(x => x.InvoiceType == "B2CS-Small(B2C Others)").ToList();
                    // Adjusting needs both B2CS rows and matching notes. When either list is
                    // empty, the B2CS rows pass on unchanged.
                    if (lstB2CSJs.Count > 0 && lstCDNUR.Count > 0)
                    {
                        // InvoiceNo is not part of the matching below, so the appended space does
                        // not change which rows are adjusted.
                        lstCDNUR.ForEach(x => { x.InvoiceNo = x.InvoiceNo + ' '; });
                        // Notes are not used up when they are applied. A note whose rates, typ and
                        // place equal those of two B2CS rows adjusts both rows.
                        for (int i = 0; i < lstB2CSJs.Count; i++)
                        {
                            // A note matches a B2CS row only when all four tax rates, typ and
                            // place of supply are equal. Every matching note is applied in turn.
                            List<CDNRCDNURInvoices> lstCDNURDetails = lstCDNUR.Where(X => X.InvDetailsTaxRateCGST == lstB2CSJs[i].InvDetailsTaxRateCGST
                              && X.InvDetailsTaxRateSGST == lstB2CSJs[i].InvDetailsTaxRateSGST
                              && X.InvDetailsTaxRateIGST == lstB2CSJs[i].InvDetailsTaxRateIGST
                              && X.InvDetailsTaxRateCess == lstB2CSJs[i].InvDetailsTaxRateCess
                              && X.typ == lstB2CSJs[i].typ 
                              && X.PlaceofSupply == lstB2CSJs[i].pos).ToList();

                            for (int c = 0; c < lstCDNURDetails.Count; c++)
                            {
                                CDNRCDNURInvoices obj = lstCDNURDetails[c];
                                // A note with a null or empty PlaceofSupply is skipped. A Document
                                // other than exactly "CN-Sales" or "DN-Sales" also leaves the row
                                // as it is.
                                if (!string.IsNullOrEmpty(obj.PlaceofSupply))
                                {
                                    if (obj.Document == "CN-Sales")
                                    {
                                        // A credit note subtracts and the result keeps its sign.
                                        // For example, txval 1000 with a note of 1200 gives -200.
                                        lstB2CSJs[i].txval = lstB2CSJs[i].txval - Convert.ToDecimal(obj.TaxableValue);
                                        lstB2CSJs[i].iamt = lstB2CSJs[i].iamt - Convert.ToDecimal(obj.IGST);
                                        lstB2CSJs[i].camt = lstB2CSJs[i].camt - Convert.ToDecimal(obj.CGST);
                                        lstB2CSJs[i].samt = lstB2CSJs[i].samt - Convert.ToDecimal(obj.SGST);
                                        lstB2CSJs[i].csamt = lstB2CSJs[i].csamt - Convert.ToDecimal(obj.Cess);
                                    }
                                    else if (obj.Document == "DN-Sales")
                                    {
                                        // A debit note adds its amounts.
                                        lstB2CSJs[i].txval = lstB2CSJs[i].txval + Convert.ToDecimal(obj.TaxableValue);
                                        // Each tax head moves with the taxable value. For example,
                                        // a debit note of 300 taxable and 54 IGST on a row with
                                        // 1000 and 180 gives 1300 and 234.
                                        lstB2CSJs[i].iamt = lstB2CSJs[i].iamt + Convert.ToDecimal(obj.IGST);
                                        lstB2CSJs[i].camt = lstB2CSJs[i].camt + Convert.ToDecimal(obj.CGST);
                                        lstB2CSJs[i].samt = lstB2CSJs[i].samt + Convert.ToDecimal(obj.SGST);
                                        lstB2CSJs[i].csamt = lstB2CSJs[i].csamt + Convert.ToDecimal(obj.Cess);
                                    }
                                }
                            }
                        }
                    }
                }

                // ToList copies the list but not the entries, so the rounding below changes the
                // B2CS objects themselves.
                List<TelsaRix.Schema.Models.GSTR1.B2CSJs> lstTempB2CSRound = lstB2CSJs.ToList();
                // Rounding happens after the note adjustments, so adjusted amounts are rounded as
                // well. Midpoints go to the even digit, so 10.125 gives 10.12 and 10.375 gives
                // 10.38.
                lstTempB2CSRound.ForEach(x => { x.txval = Math.Round(x.txval, 2); x.camt = Math.Round(x.camt, 2); x.iamt = Math.Round(x.iamt, 2); x.samt = Math.Round(x.samt, 2); x.csamt = Math.Round(x.csamt, 2); });
                // Rows with sply_ty INTRA get a null pos, and other rows keep theirs.
                lstTempB2CSRound.ForEach(x => { x.pos = x.sply_ty == "INTRA" ? null : x.pos; });

                // The last key is primary, so rows are ordered by sply_ty, then typ, then
                // ascending txval. A negative txval left by a credit note sorts ahead of positive
                // rows of the same kind.
                List<TelsaRix.Schema.Models.GSTR1.B2CSJs> lstB2CSSorted = lstTempB2CSRound.
                    OrderBy(x => x.txval).OrderBy(y => y.typ).OrderBy(z => z.sply_ty).ToList();
                lstB2CSJs = lstB2CSSorted;

                List<TelsaRix.Schema.Models.GSTR1.ATJs> lstATJs = new List<TelsaRix.Schema.Models.GSTR1.ATJs>();

                // Advance entries are counted only when Transaction is exactly "With Tax".
                List<ATInvoices> lstATUploadFilter = lstATUploadJs.Where(x => x.Transaction == "With Tax").ToList();
                if (lstATUploadFilter.Count() > 0)
                {
                    // One entry is made per pair of SourceOfSupply and AbsRateCess. Its single
                    // item takes ad_amt, rt and csamt from the group's first row, so amounts on
                    // the other rows in the group are not added.
                    lstATJs = lstATUploadFilter.GroupBy(i => new { i.SourceOfSupply, i.AbsRateCess })
                          .Select(g => g.First()).ToList().Select(i => new TelsaRix.Schema.Models.GSTR1.ATJs
                          {
                              pos = i.SourceOfSupply,
                              item = new List<JSON.Schema.Models.GSTR2.ItemJs>
                                {
                                        new JSON.Schema.Models.GSTR2.ItemJs
                                        {
                                            ad_amt = i.ad_amt,
                                            rt = i.rt,
                                            csamt= i.csamt

                                        }
                                }

                          }
                    ).ToList();
                    // Entries whose sply_ty reads INTRA lose their pos. The next line rounds
                    // ad_amt and csamt to two places.
                    lstATJs.ForEach(x => { x.pos = x.sply_ty == "INTRA" ? null : x.pos; });
                    lstATJs.ForEach(x => { x.item.ToList().ForEach(y => { y.ad_amt = Math.Round(y.ad_amt, 2); y.csamt = Math.Round(y.csamt, 2); }); });
                    // Default string ordering puts null values first, so entries whose pos was
                    // cleared lead the list.
                    lstATJs = lstATJs.OrderBy(x => x.pos).ToList();
                }

                List<TelsaRix.Schema.Models.GSTR1.ATADJJs> lstATADJJs = new List<TelsaRix.Schema.Models.GSTR1.ATADJJs>();

                // Adjustment entries follow the same rules as advances. Only "With Tax" rows are
                // used, each source and cess rate pair yields one entry from its first row, and
                // the entries are rounded and ordered by pos.
                List<ATADJInvoices> lstATADJFilter = lstATADJUploadJs.Where(x => x.Transaction == "With Tax").ToList();
                if (lstATADJFilter.Count() > 0)
                {
                    lstATADJJs = lstATADJFilter.GroupBy(i => new { i.SourceOfSupply, i.AbsRateCess })
                          .Select(g => g.First()).ToList().Select(i => new TelsaRix.Schema.Models.GSTR1.ATADJJs
                          {
                              pos = i.SourceOfSupply,
                              item = new List<JSON.Schema.Models.GSTR2.ItemJs>
                                {
                                        new JSON.Schema.Models.GSTR2.ItemJs
                                        {
                                            ad_amt = i.ad_amt,
                                            rt = i.rt,
                                            csamt= i.csamt

                                        }
                                }

                          }
                    ).ToList();
                    lstATADJJs.ForEach(x => { x.pos = x.sply_ty == "INTRA" ? null : x.pos; });
                    lstATADJJs.ForEach(x => { x.item.ToList().ForEach(y => { y.ad_amt = Math.Round(y.ad_amt, 2); y.csamt = Math.Round(y.csamt, 2); }); });
                    lstATADJJs = lstATADJJs.OrderBy(x => x.pos).ToList();
                }

                // Stays empty unless registered notes from the upload or report lists fill it.
                List<TelsaRix.Schema.Models.GSTR1.CDNRJs> lstCDNRJs = new List<TelsaRix.Schema.Models.GSTR1.CDNRJs>();
                // Registered-party notes come in by four note types or by Transaction "TBR
                // (OnReg)". A note that meets both is listed twice until it is grouped.
                List<CDNRCDNURInvoices> lstCDNR11Filtered = lstCDNRUploadJs.Where(x => x.InvoiceType == "CDNR-Regular" || x.InvoiceType == "CDNR-SEZ Units" || x.InvoiceType == "CDNR-SEZ Development" || x.InvoiceType == "CN-CDNR").ToList();
                lstCDNR11Filtered = lstCDNR11Filtered.Concat(lstCDNRUploadJs.Where(x => x.Transaction == "TBR (OnReg)").ToList()).ToList();

                if (lstCDNR11Filtered.Count() > 0)
                {
                    // The eleven-field key separates notes by party, place, note number, advance
                    // flag, note type, rates, state code and reverse charge. The first note of
                    // each group supplies nt.
                    List<CDNRCDNURInvoices> temp1 = lstCDNR11Filtered.GroupBy(i => new { i.Unregistered, i.GSTIN, i.PlaceofSupply, i.NoteNo, i.IsAdvance, i.NoteType, i.TaxRate, i.invtyp, i.AbsTaxRate, i.state_cd, i.ReverseCharge })
                        .Select(g => g.First()).ToList();

                    lstCDNRJs = temp1.Select(i => new TelsaRix.Schema.Models.GSTR1.CDNRJs
                    {
                        ctin = i.GSTIN,
                        nt = i.Invoices,
                        state_cd = i.state_cd,
                        reverse_charge = i.ReverseCharge
                    }
                      ).ToList();

                    if (lstCDNRJs != null && lstCDNRJs.Count > 0)
                    {
                        // The last key is primary. Entries are ordered by their note count turned
                        // into text, then by ctin, then reverse_charge, then state_cd.
                        lstCDNRJs = lstCDNRJs.OrderBy(x => x.state_cd).OrderBy(x => x.reverse_charge).OrderBy(y => y.ctin).OrderBy(x => x.nt.Count().ToString()).ToList();
                    }
                }

                //CDNR
                List<GSTR1Report> lstFilterDVCDNR = lstDVGST.Where(x => x.InvoiceType == "CDNR-Regular" || x.InvoiceType == "CDNR-SEZ Units" || x.InvoiceType == "CDNR-SEZ Development" || x.InvoiceType == "CN-CDNR").ToList();

                // Report note rows are mapped one entry per row and appended. The whole list is
                // then sorted again by the same keys.
                lstCDNRJs = lstCDNRJs.Concat(lstFilterDVCDNR.Select(i => new TelsaRix.Schema.Models.GSTR1.CDNRJs
                {
                    ctin = i.GSTIN,
                    nt = i.Invoices,
                    state_cd = i.state_cd,
                    reverse_charge = i.ReverseCharge
                }
                ).ToList()).ToList();

                if (lstCDNRJs != null && lstCDNRJs.Count > 0)
                {
                    lstCDNRJs = lstCDNRJs.OrderBy(x => x.state_cd).OrderBy(x => x.reverse_charge).OrderBy(y => y.ctin).OrderBy(x => x.nt.Count().ToString()).ToList();
                }

                List<TelsaRix.Schema.Models.GSTR1.CDNURJs> lstCDNURJs = new List<TelsaRix.Schema.Models.GSTR1.CDNURJs>();

                // Unregistered B2CL notes come from two lists: the upload list for CDNUR-B2CL or
                // CN-CDNUR, and lstFocusCDNURJs for CDNUR-B2CL only.
                List<CDNRCDNURInvoices> lstCDNURFilterB2CL = lstCDNURUploadJsB2CL.Where(x => x.InvoiceType == "CDNUR-B2CL" || x.InvoiceType == "CN-CDNUR").ToList();
                lstCDNURFilterB2CL = lstCDNURFilterB2CL.Concat(lstFocusCDNURJs.Where(x => x.InvoiceType == "CDNUR-B2CL").ToList()).ToList();

                if (lstCDNURFilterB2CL.Count() > 0)
                {
                    // This key holds InvoiceType where the registered key holds Unregistered, so
                    // notes of different types never share an entry.
                    List<CDNRCDNURInvoices> temp1 = lstCDNURFilterB2CL.GroupBy(i => new { i.InvoiceType, i.GSTIN, i.PlaceofSupply, i.NoteNo, i.IsAdvance, i.NoteType, i.TaxRate, i.invtyp, i.AbsTaxRate, i.state_cd, i.ReverseCharge })
                        .Select(g => g.First()).ToList();

                    // Each group's first note supplies itms_cdnur from its Invoices, along with
                    // state_cd and reverse_charge.
                    lstCDNURJs = temp1.Select(i => new TelsaRix.Schema.Models.GSTR1.CDNURJs
                    {
                        state_cd = i.state_cd,
                        itms_cdnur = i.Invoices,
                        reverse_charge = i.ReverseCharge
                    }
                      ).ToList();
                    if (lstCDNURJs != null && lstCDNURJs.Count > 0)
                    {
                        lstCDNURJs = lstCDNURJs.OrderBy(x => x.state_cd).OrderBy(x => x.reverse_charge).OrderBy(x => x.nt.Count().ToString()).OrderBy(x => x.nt[0].val.ToString()).ToList();
                    }
                }

                //CDNUR
                List<GSTR1Report> lstFilterDVCDNUR = lstDVGST.Where(x => x.InvoiceType == "CDNUR-B2CL").ToList();

                // Report CDNUR-B2CL rows are appended one entry per row.
                lstCDNURJs = lstCDNURJs.Concat(lstFilterDVCDNUR.Select(i => new TelsaRix.Schema.Models.GSTR1.CDNURJs
                {
                    state_cd = i.state_cd,
                    itms_cdnur = i.Invoices,
                    reverse_charge = i.ReverseCharge
                }
                ).ToList()).ToList();
                if (lstCDNURJs != null && lstCDNURJs.Count > 0)
                {
                    lstCDNURJs = lstCDNURJs.OrderBy(x => x.state_cd).OrderBy(x => x.reverse_charge).OrderBy(x => x.nt.Count().ToString()).OrderBy(x => x.nt[0].val.ToString()).ToList();
                }

                // Stays empty unless the HSN branch below runs, and then the HSN table is uploaded
                // with no rows.
                List<TelsaRix.Schema.Models.GSTR1.HSNsummaryJs> lstHSNSummaryrc = new List<TelsaRix.Schema.Models.GSTR1.HSNsummaryJs>();
                List<G2ExcelHSN> lstHSNTemp = new List<G2ExcelHSN>();

                // The HSN summary is built only when lstData and lstHSNTempJs both have items.
                // lstData is read only here, so a null or empty lstData leaves the HSN table
                // empty.
                if (lstData != null && lstData.Count > 0)
                {
                    if (lstHSNTempJs != null && lstHSNTempJs.Count > 0)
                    {
                        // Sales-return rows are copied into new G2ExcelHSN objects. TaxRate and
                        // PlaceofSupply are not set on the copies, so they keep the values the new
                        // objects start with.
                        List<G2ExcelHSN> lstHSNSalReturnsTemp = lstHSNSalReturnsTempJs.Where(y => y.IsSalesReturn == true).Select(x => new G2ExcelHSN
                        {
                            HSNCodes = x.HSNCodes,
                            TotalValue = x.TotalValue,
                            TotalQuantity = x.TotalQuantity,
                            Description = x.Description,
                            UQCCode = x.UQCCode,
                            TaxableValue = x.TaxableValue,
                            IGST = x.IGST,
                            AdvanceCess = x.AdvanceCess,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            Cess = x.Cess
                        }).ToList();
                        List<B2BB2CEXPInvoices> lstFilterHSNTemp = new List<B2BB2CEXPInvoices>();
                        // This uses the same B2B filter as the invoice table, and Distinct keeps a
                        // row matching both the type and SplyTy "R" only once in the sums below.
                        lstFilterHSNTemp = lstHSNTempJs.Where(x => x.InvoiceType == "B2B-Regular" || x.InvoiceType == "B2B-SEZ Units" || x.InvoiceType == "B2B-SEZ Development" || x.InvoiceType == "CN-B2B").Concat(lstHSNTempJs.Where(x => x.SplyTy == "R").ToList()).Distinct().ToList();
                        if (lstFilterHSNTemp.Count > 0)
                        {
                            // ToList copies only the list, so the loops below change the B2B HSN
                            // items held in lstHSNTempJs.
                            List<B2BB2CEXPInvoices> lstFilterHSNTemp1 = lstFilterHSNTemp.ToList();
                            if (lstFilterHSNTemp1.Count > 0)
                            {
                                foreach (var item in lstFilterHSNTemp1)
                                {
                                    // Product is blanked on every item in the list, so the
                                    // Description taken from the first Product of each group below
                                    // is always empty.
                                    item.Product = "";
                                }

                                foreach (var item in lstHSNSalReturnsTemp)
                                {
                                    // Return descriptions are blanked as well, so merged rows have
                                    // an empty description whichever list they come from.
                                    item.Description = "";
                                }

                                // For each HSN code, UQC and place of supply, TaxRate is the plain
                                // average and every amount is a sum. A NaN anywhere in a group
                                // makes that sum NaN, and NaN is replaced by 0. For example, rates
                                // 5 and 12 average to 8.5, while values 100 and NaN give 0.
                                List<G2ExcelHSN> temp1 = lstFilterHSNTemp1.GroupBy(i => new { i.HSNCodes, i.UQCCode, i.PlaceofSupply })
                                      .Select(y => new G2ExcelHSN
                                      {
                                          HSNCodes = y.Key.HSNCodes,
                                          TaxRate = double.IsNaN(y.Average(c => c.TaxRate)) ? 0.0 : y.Average(c => c.TaxRate),
                                          TotalValue = double.IsNaN(y.Sum(c => c.TotalValue)) ? 0.0 : y.Sum(c => c.TotalValue),
                                          TotalQuantity = double.IsNaN(y.Sum(c => c.TotalQuantity)) ? 0.0 : y.Sum(c => c.TotalQuantity),
                                          Description = y.Select(c => c.Product).FirstOrDefault(),
                                          UQCCode = y.Key.UQCCode,
                                          TaxableValue = double.IsNaN(y.Sum(c => c.TaxableValue)) ? 0.0 : y.Sum(c => c.TaxableValue),
                                          IGST = double.IsNaN(y.Sum(c => c.IGST)) ? 0.0 : y.Sum(c => c.IGST),
                                          AdvanceCess = double.IsNaN(y.Sum(c => c.AdvanceCess)) ? 0.0 : y.Sum(c => c.AdvanceCess),
                                          CGST = double.IsNaN(y.Sum(c => c.CGST)) ? 0.0 : y.Sum(c => c.CGST),
                                          SGST = double.IsNaN(y.Sum(c => c.SGST)) ? 0.0 : y.Sum(c => c.SGST),
                                          Cess = double.IsNaN(y.Sum(c => c.Cess)) ? 0.0 : y.Sum(c => c.Cess)
                                      }).ToList();

                                List<G2ExcelHSN> lstFinalHSN = new List<G2ExcelHSN>();
                                // Sales returns are netted only when there are any. Otherwise
                                // temp1 goes straight to the final grouping.
                                if (lstHSNSalReturnsTemp.Count > 0)
                                {
                                    // HSN Group by
                                    temp1 = temp1.GroupBy(i => new { i.HSNCodes, i.UQCCode, i.PlaceofSupply })
                                          .Select(y => new G2ExcelHSN
                                          {
                                              HSNCodes = y.Key.HSNCodes,
                                              TaxRate = double.IsNaN(y.Average(c => c.TaxRate)) ? 0.0 : y.Average(c => c.TaxRate),
                                              TotalValue = double.IsNaN(y.Sum(c => c.TotalValue)) ? 0.0 : y.Sum(c => c.TotalValue),
                                              TotalQuantity = double.IsNaN(y.Sum(c => c.TotalQuantity)) ? 0.0 : y.Sum(c => c.TotalQuantity),
                                              Description = y.Select(c => c.Description).FirstOrDefault(),
                                              UQCCode = y.Key.UQCCode,
                                              TaxableValue = double.IsNaN(y.Sum(c => c.TaxableValue)) ? 0.0 : y.Sum(c => c.TaxableValue),
                                              IGST = double.IsNaN(y.Sum(c => c.IGST)) ? 0.0 : y.Sum(c => c.IGST),
                                              AdvanceCess = double.IsNaN(y.Sum(c => c.AdvanceCess)) ? 0.0 : y.Sum(c => c.AdvanceCess),
                                              CGST = double.IsNaN(y.Sum(c => c.CGST)) ? 0.0 : y.Sum(c => c.CGST),
                                              SGST = double.IsNaN(y.Sum(c => c.SGST)) ? 0.0 : y.Sum(c => c.SGST),
                                              Cess = double.IsNaN(y.Sum(c => c.Cess)) ? 0.0 : y.Sum(c => c.Cess)
                                          }).ToList();

                                    // Returns are summed per HSN code, UQC and place of supply
                                    // before netting, under the same NaN rule.
                                    lstHSNSalReturnsTemp = lstHSNSalReturnsTemp.GroupBy(i => new { i.HSNCodes, i.UQCCode, i.PlaceofSupply })
                                          .Select(y => new G2ExcelHSN
                                          {
                                              HSNCodes = y.Key.HSNCodes,
                                              TaxRate = double.IsNaN(y.Average(c => c.TaxRate)) ? 0.0 : y.Average(c => c.TaxRate),
                                              TotalValue = double.IsNaN(y.Sum(c => c.TotalValue)) ? 0.0 : y.Sum(c => c.TotalValue),
                                              TotalQuantity = double.IsNaN(y.Sum(c => c.TotalQuantity)) ? 0.0 : y.Sum(c => c.TotalQuantity),
                                              Description = y.Select(c => c.Description).FirstOrDefault(),
                                              UQCCode = y.Key.UQCCode,
                                              TaxableValue = double.IsNaN(y.Sum(c => c.TaxableValue)) ? 0.0 : y.Sum(c => c.TaxableValue),
                                              IGST = double.IsNaN(y.Sum(c => c.IGST)) ? 0.0 : y.Sum(c => c.IGST),
                                              AdvanceCess = double.IsNaN(y.Sum(c => c.AdvanceCess)) ? 0.0 : y.Sum(c => c.AdvanceCess),
                                              CGST = double.IsNaN(y.Sum(c => c.CGST)) ? 0.0 : y.Sum(c => c.CGST),
                                              SGST = double.IsNaN(y.Sum(c => c.SGST)) ? 0.0 : y.Sum(c => c.SGST),
                                              Cess = double.IsNaN(y.Sum(c => c.Cess)) ? 0.0 : y.Sum(c => c.Cess)
                                          }).ToList();

                                    // Each return group reduces every sales row with the same HSN
                                    // code, UQC and TaxRate. Place of supply is not compared, so
                                    // one return reduces the matching rows of every place. For
                                    // example, sales of quantity 10 and value 1000, less a return
                                    // of 2 and 200, leave 8 and 800.
                                    for (int i = 0; i < lstHSNSalReturnsTemp.Count; i++)
                                    {
                                        List<G2ExcelHSN> lstHSNTemp1 = new List<G2ExcelHSN>();
                                        lstHSNTemp1 = temp1.Where(x => x.HSNCodes == lstHSNSalReturnsTemp[i].HSNCodes && x.UQCCode == lstHSNSalReturnsTemp[i].UQCCode && x.TaxRate == lstHSNSalReturnsTemp[i].TaxRate).ToList();
                                        foreach (var item in lstHSNTemp1)
                                        {
                                            item.TotalQuantity = item.TotalQuantity - lstHSNSalReturnsTemp[i].TotalQuantity;
                                            item.TotalValue = item.TotalValue - lstHSNSalReturnsTemp[i].TotalValue;
                                            item.TaxableValue = item.TaxableValue - lstHSNSalReturnsTemp[i].TaxableValue;
                                            item.IGST = item.IGST - lstHSNSalReturnsTemp[i].IGST;
                                            item.CGST = item.CGST - lstHSNSalReturnsTemp[i].CGST;
                                            item.SGST = item.SGST - lstHSNSalReturnsTemp[i].SGST;
                                            item.Cess = item.Cess - lstHSNSalReturnsTemp[i].Cess;
                                        }
                                    }

                                }
                                // lstHSN exceptional Items for the products & services group by uqc ,hsn code & POS
                                lstHSNTemp = temp1.GroupBy(i => new { i.HSNCodes, i.UQCCode, i.PlaceofSupply })
                                      .Select(y => new G2ExcelHSN
                                      {
                                          HSNCodes = y.Key.HSNCodes,
                                          TaxRate = double.IsNaN(y.Average(c => c.TaxRate)) ? 0.0 : y.Average(c => c.TaxRate),
                                          TotalValue = double.IsNaN(y.Sum(c => c.TotalValue)) ? 0.0 : y.Sum(c => c.TotalValue),
                                          TotalQuantity = double.IsNaN(y.Sum(c => c.TotalQuantity)) ? 0.0 : y.Sum(c => c.TotalQuantity),
                                          Description = y.Select(c => c.Description).FirstOrDefault(),
                                          UQCCode = y.Key.UQCCode,
                                          TaxableValue = double.IsNaN(y.Sum(c => c.TaxableValue)) ? 0.0 : y.Sum(c => c.TaxableValue),
                                          IGST = double.IsNaN(y.Sum(c => c.IGST)) ? 0.0 : y.Sum(c => c.IGST),
                                          AdvanceCess = double.IsNaN(y.Sum(c => c.AdvanceCess)) ? 0.0 : y.Sum(c => c.AdvanceCess),
                                          CGST = double.IsNaN(y.Sum(c => c.CGST)) ? 0.0 : y.Sum(c => c.CGST),
                                          SGST = double.IsNaN(y.Sum(c => c.SGST)) ? 0.0 : y.Sum(c => c.SGST),
                                          Cess = double.IsNaN(y.Sum(c => c.Cess)) ? 0.0 : y.Sum(c => c.Cess)
                                      }).ToList();
                            }
                            else if (lstHSNSalReturnsTemp.Count > 0)
                            {
                                lstHSNTemp = lstHSNSalReturnsTemp.GroupBy(i => new { i.HSNCodes, i.UQCCode, i.PlaceofSupply })
                                      .Select(y => new G2ExcelHSN
                                      {
                                          HSNCodes = y.Key.HSNCodes,
                                          TaxRate = double.IsNaN(y.Average(c => c.TaxRate)) ? 0.0 : y.Average(c => c.TaxRate),
                                          TotalValue = double.IsNaN(y.Sum(c => c.TotalValue)) ? 0.0 : y.Sum(c => c.TotalValue),
                                          TotalQuantity = double.IsNaN(y.Sum(c => c.TotalQuantity)) ? 0.0 : y.Sum(c => c.TotalQuantity),
                                          Description = y.Select(c => c.Description).FirstOrDefault(),
                                          UQCCode = y.Key.UQCCode,
                                          TaxableValue = double.IsNaN(y.Sum(c => c.TaxableValue)) ? 0.0 : y.Sum(c => c.TaxableValue),
                                          IGST = double.IsNaN(y.Sum(c => c.IGST)) ? 0.0 : y.Sum(c => c.IGST),
                                          AdvanceCess = double.IsNaN(y.Sum(c => c.AdvanceCess)) ? 0.0 : y.Sum(c => c.AdvanceCess),
                                          CGST = double.IsNaN(y.Sum(c => c.CGST)) ? 0.0 : y.Sum(c => c.CGST),
                                          SGST = double.IsNaN(y.Sum(c => c.SGST)) ? 0.0 : y.Sum(c => c.SGST),
                                          Cess = double.IsNaN(y.Sum(c => c.Cess)) ? 0.0 : y.Sum(c => c.Cess)
                                      }).ToList();
                            }
                        }
                        // Each row becomes one HSN entry, with the averaged TaxRate as rt and the
                        // netted sums as amounts. Nothing is rounded at this step.
                        lstHSNSummaryrc = lstHSNTemp.Select(i => new TelsaRix.Schema.Models.GSTR1.HSNsummaryJs
                        {
                            hsn_sc = i.HSNCodes,
                            qty = i.TotalQuantity,
                            rt = i.TaxRate,
                            txval = i.TaxableValue,
                            camt = i.CGST,
                            samt = i.SGST,
                            iamt = i.IGST,
                            val = i.TotalValue,
                            csamt = i.Cess,
                            ad_amt = i.AdvanceCess,
                            uqc = i.UQCCode
                        }).ToList();

                    }
                }

                // Stays empty when there are no exempt items, so the nil-rated table is then
                // uploaded with no rows.
                List<TelsaRix.Schema.Models.GSTR1.NILJs> lstNILs = new List<TelsaRix.Schema.Models.GSTR1.NILJs>();
                // lstExempInvoicesJs is read through Count with no null check. A null list throws
                // and ends in the catch.
                if (this.lstExempInvoicesJs.Count > 0)
                {
                    List<B2BB2CEXPInvoices> lstFilterExempInvoices = lstExempInvoicesJs.ToList();
                    List<B2BB2CEXPInvoices> lstTempExemp = new List<B2BB2CEXPInvoices>();
                    // B2B-type items are taken first and then removed from the rest with Except.
                    // An item that has a B2B type and SplyTy "R" is therefore counted once.
                    List<B2BB2CEXPInvoices> lstB2BExemp = lstFilterExempInvoices.Where(x => x.InvoiceType == "B2B-Regular" || x.InvoiceType == "B2B-SEZ Units" || x.InvoiceType == "B2B-SEZ Development" || x.InvoiceType == "CN-B2B").ToList();
                    lstTempExemp = lstTempExemp.Concat(lstB2BExemp).ToList();

                    lstFilterExempInvoices = lstFilterExempInvoices.Except(lstB2BExemp).ToList();
                    // Only B2B-type items and SplyTy "R" items reach the totals below. No other
                    // exempt item is summed.
                    lstTempExemp = lstTempExemp.Concat(lstFilterExempInvoices.Where(x => x.SplyTy == "R").ToList()).ToList();
                    if (lstTempExemp.Count > 0)
                    {
                        DradeVel.DataStructs.ExcelEXEMP objSetExcelEXEMP = new DradeVel.DataStructs.ExcelEXEMP();
                        DradeVel.DataStructs.ExcelEXEMP objExcelEXEMP = new DradeVel.DataStructs.ExcelEXEMP();

                        DradeVel.DataStructs.ExcelEXEMPDetails IntraStateRegisteredExemp = new DradeVel.DataStructs.ExcelEXEMPDetails();
                        DradeVel.DataStructs.ExcelEXEMPDetails IntraStateUnRegisteredExemp = new DradeVel.DataStructs.ExcelEXEMPDetails();
                        DradeVel.DataStructs.ExcelEXEMPDetails InterStateRegisteredExemp = new DradeVel.DataStructs.ExcelEXEMPDetails();
                        DradeVel.DataStructs.ExcelEXEMPDetails InterStateUnRegisteredExemp = new DradeVel.DataStructs.ExcelEXEMPDetails();

                        // Intra-state registered totals are the INTRA rows plus the EXT rows minus
                        // the R rows, each with IsRegCust true. For example, nil amounts of 500
                        // for INTRA, 100 for EXT and 50 for R give 550.
                        IntraStateRegisteredExemp.NilRated = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTRA" && (x.IsRegCust == true)).ToList().Sum(x => x.NilRated) + lstTempExemp.Where(x => x.SplyTy == "EXT" && (x.IsRegCust == true)).ToList().Sum(x => x.NilRated) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == true)).ToList().Sum(x => x.NilRated));
                        IntraStateRegisteredExemp.Exempted = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTRA" && (x.IsRegCust == true)).ToList().Sum(x => x.Exempted) + lstTempExemp.Where(x => x.SplyTy == "EXT" && (x.IsRegCust == true)).ToList().Sum(x => x.Exempted) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == true)).ToList().Sum(x => x.Exempted));
                        IntraStateRegisteredExemp.NonGST = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTRA" && (x.IsRegCust == true)).ToList().Sum(x => x.NonGST) + lstTempExemp.Where(x => x.SplyTy == "EXT" && (x.IsRegCust == true)).ToList().Sum(x => x.NonGST) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == true)).ToList().Sum(x => x.NonGST));

                        // Unregistered totals apply the same INTRA plus EXT minus R rule to rows
                        // with IsRegCust false.
                        IntraStateUnRegisteredExemp.NilRated = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTRA" && (x.IsRegCust == false)).ToList().Sum(x => x.NilRated) + lstTempExemp.Where(x => x.SplyTy == "EXT" && (x.IsRegCust == false)).ToList().Sum(x => x.NilRated) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == false)).ToList().Sum(x => x.NilRated));
                        IntraStateUnRegisteredExemp.Exempted = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTRA" && (x.IsRegCust == false)).ToList().Sum(x => x.Exempted) + lstTempExemp.Where(x => x.SplyTy == "EXT" && (x.IsRegCust == false)).ToList().Sum(x => x.Exempted) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == false)).ToList().Sum(x => x.Exempted));
                        IntraStateUnRegisteredExemp.NonGST = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTRA" && (x.IsRegCust == false)).ToList().Sum(x => x.NonGST) + lstTempExemp.Where(x => x.SplyTy == "EXT" && (x.IsRegCust == false)).ToList().Sum(x => x.NonGST) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == false)).ToList().Sum(x => x.NonGST));

                        // Inter-state totals add the INTER and EXPWOP rows and subtract the same R
                        // rows as the intra-state totals. Each R amount is therefore taken off
                        // both buckets of its registration kind.
                        InterStateRegisteredExemp.NilRated = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTER" && (x.IsRegCust == true)).ToList().Sum(x => x.NilRated) + lstTempExemp.Where(x => x.SplyTy == "EXPWOP" && (x.IsRegCust == true)).ToList().Sum(x => x.NilRated) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == true)).ToList().Sum(x => x.NilRated));
                        InterStateRegisteredExemp.Exempted = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTER" && (x.IsRegCust == true)).ToList().Sum(x => x.Exempted) + lstTempExemp.Where(x => x.SplyTy == "EXPWOP" && (x.IsRegCust == true)).ToList().Sum(x => x.Exempted) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == true)).ToList().Sum(x => x.Exempted));
                        InterStateRegisteredExemp.NonGST = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTER" && (x.IsRegCust == true)).ToList().Sum(x => x.NonGST) + lstTempExemp.Where(x => x.SplyTy == "EXPWOP" && (x.IsRegCust == true)).ToList().Sum(x => x.NonGST) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == true)).ToList().Sum(x => x.NonGST));

                        InterStateUnRegisteredExemp.NilRated = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTER" && (x.IsRegCust == false)).ToList().Sum(x => x.NilRated) + lstTempExemp.Where(x => x.SplyTy == "EXPWOP" && (x.IsRegCust == false)).ToList().Sum(x => x.NilRated) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == false)).ToList().Sum(x => x.NilRated));
                        InterStateUnRegisteredExemp.Exempted = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTER" && (x.IsRegCust == false)).ToList().Sum(x => x.Exempted) + lstTempExemp.Where(x => x.SplyTy == "EXPWOP" && (x.IsRegCust == false)).ToList().Sum(x => x.Exempted) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == false)).ToList().Sum(x => x.Exempted));
                        InterStateUnRegisteredExemp.NonGST = Convert.ToDouble(lstTempExemp.Where(x => x.SplyTy == "INTER" && (x.IsRegCust == false)).ToList().Sum(x => x.NonGST) + lstTempExemp.Where(x => x.SplyTy == "EXPWOP" && (x.IsRegCust == false)).ToList().Sum(x => x.NonGST) - lstTempExemp.Where(x => x.SplyTy == "R" && (x.IsRegCust == false)).ToList().Sum(x => x.NonGST));

                        objExcelEXEMP.IntraStateRegisteredExemp = IntraStateRegisteredExemp;
                        objExcelEXEMP.IntraStateUnRegisteredExemp = IntraStateUnRegisteredExemp;
                        objExcelEXEMP.InterStateRegisteredExemp = InterStateRegisteredExemp;
                        objExcelEXEMP.InterStateUnRegisteredExemp = InterStateUnRegisteredExemp;

                        if (objExcelEXEMP != null)
                        {
                            objSetExcelEXEMP = objExcelEXEMP;
                            #region ALL STATE wise NIL rated supplies
                            // When this branch runs, four entries are added in a fixed order:
                            // inter-state registered as INTRB2B, inter-state unregistered as
                            // INTRB2C, intra-state registered as INTRAB2B and intra-state
                            // unregistered as INTRAB2C. Each is added even when all its amounts
                            // are zero.
                            lstNILs.Add(new TelsaRix.Schema.Models.GSTR1.NILJs
                            {
                                nil_amt = Convert.ToDecimal(objSetExcelEXEMP.InterStateRegisteredExemp.NilRated),
                                expt_amt = Convert.ToDecimal(objSetExcelEXEMP.InterStateRegisteredExemp.Exempted),
                                ngsup_amt = Convert.ToDecimal(objSetExcelEXEMP.InterStateRegisteredExemp.NonGST),
                                sply_ty = "INTRB2B"
                            });
                            lstNILs.Add(new TelsaRix.Schema.Models.GSTR1.NILJs
                            {
                                nil_amt = Convert.ToDecimal(objSetExcelEXEMP.InterStateUnRegisteredExemp.NilRated),
                                expt_amt = Convert.ToDecimal(objSetExcelEXEMP.InterStateUnRegisteredExemp.Exempted),
                                ngsup_amt = Convert.ToDecimal(objSetExcelEXEMP.InterStateUnRegisteredExemp.NonGST),
                                sply_ty = "INTRB2C"
                            });
                            lstNILs.Add(new TelsaRix.Schema.Models.GSTR1.NILJs
                            {
                                nil_amt = Convert.ToDecimal(objSetExcelEXEMP.IntraStateRegisteredExemp.NilRated),
                                expt_amt = Convert.ToDecimal(objSetExcelEXEMP.IntraStateRegisteredExemp.Exempted),
                                ngsup_amt = Convert.ToDecimal(objSetExcelEXEMP.IntraStateRegisteredExemp.NonGST),
                                sply_ty = "INTRAB2B"
                            });
                            lstNILs.Add(new TelsaRix.Schema.Models.GSTR1.NILJs
                            {
                                nil_amt = Convert.ToDecimal(objSetExcelEXEMP.IntraStateUnRegisteredExemp.NilRated),
                                expt_amt = Convert.ToDecimal(objSetExcelEXEMP.IntraStateUnRegisteredExemp.Exempted),
                                ngsup_amt = Convert.ToDecimal(objSetExcelEXEMP.IntraStateUnRegisteredExemp.NonGST),
                                sply_ty = "INTRAB2C"
                            });
                            #endregion
                        }
                    }
                }

                // A voucher is left out when its GSTIN, with spaces and hyphens removed and
                // converted to upper case, equals URP, so "u r-p" is also dropped. A null GSTIN
                // throws on Replace and ends in the catch.
                List<VoucherDocs> lstVoucherDocs = lstVoucherDocsJs.Where(X => X.GSTIN.Replace(" ", "").Replace("-", "").Trim().ToUpper() != "URP").ToList();

                List<ExcelDocs> lstDocs = new List<ExcelDocs>();
                if (lstVoucherDocs.Count > 0)
                {
                    // Documents are summed per distinct txType. Within each type, only vouchers
                    // with IsSENo and IsGSTN both false are used.
                    List<int> lstTemp = lstVoucherDocs.Select(x => x.txType).Distinct().ToList();
                    for (int p = 0; p < lstTemp.Count; p++)
                    {
                        // Prefixes are collected from scratch for each txType, so two types never
                        // share a prefix range.
                        List<string> lstVoucherPrefix = new List<string>();
                        List<VoucherDocs> lstSalesInvoices = lstVoucherDocs.Where(z => z.txType == lstTemp[p] && z.IsSENo == false && z.IsGSTN == false).ToList();
                        // Outward-supply vouchers of the type are ordered by InvoiceNo. From and
                        // To below are the voucher numbers of the lowest and highest invoice
                        // numbers, not the lowest and highest voucher numbers.
                        List<VoucherDocs> temp5 = lstSalesInvoices.Where(x => x.NatureofDocument == "Outward Supply").OrderBy(y => y.InvoiceNo).ToList();
                        if (temp5.Count > 0)
                        {
                            if (temp5[0].NatureofDocument == "Outward Supply")
                            {
                                List<VoucherDocs> temp6 = temp5.Where(x => x.NatureofDocument == "Outward Supply").OrderBy(y => y.InvoiceNo).ToList();
                                List<VoucherDocs> temp7 = temp5.Where(x => x.NatureofDocument != "Outward Supply").OrderBy(y => y.InvoiceNo).ToList();

                                if (temp6.Count > 0)
                                {
                                    // TotalVouchers counts distinct voucher numbers and
                                    // CancelledVouchers counts distinct cancelled ones. For A1,
                                    // A2, A2 and A3 with A2 cancelled, the counts are 3 and 1.
                                    lstDocs.Add(new ExcelDocs()
                                    {
                                        NatureofDocument = "Invoices for outward supply",
                                        VoucherNoFrom = temp6[0].VoucherNo,
                                        VoucherNoTo = temp6[temp6.Count - 1].VoucherNo,
                                        TotalVouchers = temp6.Select(x => x.VoucherNo).ToList().Distinct().Count(),
                                        CancelledVouchers = temp6.Where(x => x.IsCancelled == true).Select(x => x.VoucherNo).ToList().Distinct().Count()
                                    });
                                }

                                if (temp7.Count > 0)
                                {
                                    lstDocs.Add(new ExcelDocs()
                                    {
                                        NatureofDocument = "Revised Invoice",
                                        VoucherNoFrom = temp7[0].VoucherNo,
                                        VoucherNoTo = temp7[temp7.Count - 1].VoucherNo,
                                        TotalVouchers = temp7.Select(x => x.VoucherNo).ToList().Distinct().Count(),
                                        CancelledVouchers = temp7.Where(x => x.IsCancelled == true).Select(x => x.VoucherNo).ToList().Distinct().Count()
                                    });
                                }
                            }
                            else
                            {
                                string NatureofDocument = string.Empty;
                                // A first voucher of nature Advance Tax is reported as Receipt
                                // Voucher. Any other nature keeps its own text.
                                if (temp5[0].NatureofDocument == "Advance Tax")
                                {
                                    NatureofDocument = "Receipt Voucher";
                                }
                                else
                                {
                                    NatureofDocument = temp5[0].NatureofDocument;
                                }
                                lstDocs.Add(new ExcelDocs()
                                {
                                    NatureofDocument = NatureofDocument,
                                    VoucherNoFrom = temp5[0].VoucherNo,
                                    VoucherNoTo = temp5[temp5.Count - 1].VoucherNo,
                                    TotalVouchers = temp5.Select(x => x.VoucherNo).ToList().Distinct().Count(),
                                    CancelledVouchers = temp5.Where(x => x.IsCancelled == true).Select(x => x.VoucherNo).ToList().Distinct().Count()
                                });
                            }
                        }

                        // Vouchers of every other nature are grouped by a prefix cut from their
                        // voucher numbers and scanned in VoucherNo order.
                        List<VoucherDocs> temp1 = lstSalesInvoices.Where(x => x.NatureofDocument != "Outward Supply").OrderBy(y => y.VoucherNo).ToList();

                        for (int i = 0; i < temp1.Count; i++)
                        {
                            bool bPrefix = false;
                            string sTemp = string.Empty;
                            string sPrefix = temp1[i].VoucherNo;
                            for (int j = 0; j < lstVoucherPrefix.Count; j++)
                            {
                                // A voucher is added as a new prefix only when it starts with
                                // none of the prefixes found so far. The first voucher always goes through
                                // because the loop does not run while the list is empty.
                                if (lstVoucherPrefix.Any(x => !string.IsNullOrEmpty(sPrefix) && sPrefix.StartsWith(x)))
                                {
                                    bPrefix = true;
                                }
                            }
                            if (!bPrefix)
                            {
                                // The prefix is found from the right. The number is reversed, and
                                // if GetSpecialCharIndex returns index i, the first i characters
                                // of the reversed text are cut off and the rest is reversed back.
                                // For "INV/123" and an index of 3 this keeps "INV/". With -1, the
                                // whole number becomes the prefix.
                                string sReverse = new String(sPrefix.Reverse().ToArray());
                                int index = GetSpecialCharIndex(sReverse);
                                if (index > -1)
                                {
                                    sReverse = sReverse.Substring(index);
                                    sTemp = new String(sReverse.Reverse().ToArray());
                                }
                                else
                                {
                                    sTemp = sPrefix;
                                }

                                // An empty result, such as an index equal to the length, adds no
                                // prefix, and that voucher is then counted only if it starts with
                                // a prefix found for another voucher.
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    lstVoucherPrefix.Add(sTemp);
                                }
                            }
                        }

                        if (lstVoucherPrefix.Count > 0)
                        {
                            for (int k = 0; k < lstVoucherPrefix.Count; k++)
                            {
                                // Every voucher that starts with a prefix is counted under it. The
                                // vouchers are ordered by VoucherNo to give the From and To range.
                                List<VoucherDocs> temp2 = temp1.Where(x => x.VoucherNo.StartsWith(lstVoucherPrefix[k])).OrderBy(y => y.VoucherNo).ToList();
                                if (temp2.Count > 0)
                                {
                                    if (temp2[0].NatureofDocument == "Outward Supply")
                                    {
                                        List<VoucherDocs> temp6 = temp2.Where(x => x.NatureofDocument == "Outward Supply").OrderBy(y => y.VoucherNo).ToList();
                                        List<VoucherDocs> temp7 = temp2.Where(x => x.NatureofDocument != "Outward Supply").OrderBy(y => y.VoucherNo).ToList();

                                        if (temp6.Count > 0)
                                        {
                                            lstDocs.Add(new ExcelDocs()
                                            {
                                                NatureofDocument = "Invoices for outward supply",
                                                VoucherNoFrom = temp6[0].VoucherNo,
                                                VoucherNoTo = temp6[temp6.Count - 1].VoucherNo,
                                                TotalVouchers = temp6.Select(x => x.VoucherNo).ToList().Distinct().Count(),
                                                CancelledVouchers = temp6.Where(x => x.IsCancelled == true).Select(x => x.VoucherNo).ToList().Distinct().Count()
                                            });
                                        }

                                        if (temp7.Count > 0)
                                        {
                                            lstDocs.Add(new ExcelDocs()
                                            {
                                                NatureofDocument = "Revised Invoice",
                                                VoucherNoFrom = temp7[0].VoucherNo,
                                                VoucherNoTo = temp7[temp7.Count - 1].VoucherNo,
                                                TotalVouchers = temp7.Select(x => x.VoucherNo).ToList().Distinct().Count(),
                                                CancelledVouchers = temp7.Where(x => x.IsCancelled == true).Select(x => x.VoucherNo).ToList().Distinct().Count()
                                            });
                                        }
                                    }
                                    else
                                    {
                                        string NatureofDocument = string.Empty;
                                        // The nature is read from the first voucher of the prefix
                                        // group and applies to the whole group. Advance Tax is
                                        // again reported as Receipt Voucher.
                                        if (temp2[0].NatureofDocument == "Advance Tax")
                                        {
                                            NatureofDocument = "Receipt Voucher";
                                        }
                                        else
                                        {
                                            NatureofDocument = temp2[0].NatureofDocument;
                                        }
                                        lstDocs.Add(new ExcelDocs()
                                        {
                                            NatureofDocument = NatureofDocument,
                                            VoucherNoFrom = temp2[0].VoucherNo,
                                            VoucherNoTo = temp2[temp2.Count - 1].VoucherNo,
                                            TotalVouchers = temp2.Select(x => x.VoucherNo).ToList().Distinct().Count(),
                                            CancelledVouchers = temp2.Where(x => x.IsCancelled == true).Select(x => x.VoucherNo).ToList().Distinct().Count()
                                        });
                                    }
                                }
                            }
                        }
                    }
                }

                if (lstDeliveryNotes.Count > 0)
                {
                    for (int n = 0; n < lstDeliveryNotes.Count; n++)
                    {
                        // For each delivery voucher type, the query joins the year-specific header
                        // table's voucher type condition with the date clause from GetSEDatesQry.
                        // Errors from the fetch are written to strError.
                        string Query = "tCore_Header_" + DradeVel.BL.GetiYearID.iYearID + ".iVoucherType = " + lstDeliveryNotes[n].iVoucherType + " and " + sDateQry;
                        List<ExcelDocsCount> lstExcelDocs3hlp = objBLG1.GetGSTR1ExcelDocsData(iCompId, 1, lstDeliveryNotes[n].iVoucherType, Query, ref strError);
                        // A null or empty result adds nothing for that voucher type, and the loop
                        // moves on to the next one.
                        if (lstExcelDocs3hlp != null)
                        {
                            if (lstExcelDocs3hlp.Count > 0)
                            {
                                // Rows with an empty Prefix are dropped and the rest are sorted by
                                // prefix. The same filtered rows are built four times, once for
                                // each delivery challan label below.
                                List<ExcelDocsCount> lstH = lstExcelDocs3hlp.Where(y => y.Prefix != "").OrderBy(x => x.Prefix).ToList();
                                List<ExcelDocsCount> lstI = lstExcelDocs3hlp.Where(y => y.Prefix != "").OrderBy(x => x.Prefix).ToList();
                                List<ExcelDocsCount> lstJ = lstExcelDocs3hlp.Where(y => y.Prefix != "").OrderBy(x => x.Prefix).ToList();
                                List<ExcelDocsCount> lstL = lstExcelDocs3hlp.Where(y => y.Prefix != "").OrderBy(x => x.Prefix).ToList();

                                if (lstH.Count > 0)
                                {
                                    // The entries returned for this label are appended to the
                                    // documents built from vouchers.
                                    List<ExcelDocs> lstDocHl = GetVoucherPrefixDocs(lstH, "Delivery Challan for job work");
                                    lstDocs = lstDocs.Concat(lstDocHl).ToList();
                                }

                                if (lstI.Count > 0)
                                {
                                    List<ExcelDocs> lstDocIm = GetVoucherPrefixDocs(lstI, "Delivery Challan for supply on approval");
                                    lstDocs = lstDocs.Concat(lstDocIm).ToList();
                                }

                                if (lstJ.Count > 0)
                                {
                                    List<ExcelDocs> lstDocId = GetVoucherPrefixDocs(lstJ, "Delivery Challan in case of liquid gas");
                                    lstDocs = lstDocs.Concat(lstDocId).ToList();
                                }

                                if (lstL.Count > 0)
                                {
                                    List<ExcelDocs> lstDocIf = GetVoucherPrefixDocs(lstL, "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)");
                                    lstDocs = lstDocs.Concat(lstDocIf).ToList();
                                }
                            }
                        }
                    }
                }


                if (lstPurInwardSupply != null)
                {
                    if (lstPurInwardSupply.Count > 0)
                    {
                        // Inward supplies from unregistered persons are added under their own
                        // label only when that list is present and has items.
                        List<ExcelDocs> lstInwardUrc = GetVoucherPrefixDocs(lstPurInwardSupply, "Invoices for inward supply from unregistered person");
                        lstDocs = lstDocs.Concat(lstInwardUrc).ToList();
                    }
                }

                if (lstDocs.Count > 0)
                {
                    // Each OrderBy on a bool puts false first, and because the sort is stable, the
                    // last call is the primary one. Entries of the last-listed nature therefore
                    // come first, then the one listed before it, and so on. Natures not in the
                    // list come last, in their earlier order.
                    lstDocs = lstDocs.OrderBy(x => x.NatureofDocument != "Invoices for outward supply").OrderBy(x => x.NatureofDocument != "Invoices for inward supply from unregistered person").OrderBy(x => x.NatureofDocument != "Revised Invoice").OrderBy(x => x.NatureofDocument != "Debit Note").OrderBy(x => x.NatureofDocument != "Credit Note").OrderBy(x => x.NatureofDocument != "Receipt Voucher").OrderBy(x => x.NatureofDocument != "Payment Voucher").OrderBy(x => x.NatureofDocument != "Refund Voucher").OrderBy(x => x.NatureofDocument != "Delivery Challan for job work").OrderBy(x => x.NatureofDocument != "Delivery Challan for supply on approval").OrderBy(x => x.NatureofDocument != "Delivery Challan in case of liquid gas").OrderBy(x => x.NatureofDocument != "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)").ToList();
                }

                List<TelsaRix.Schema.Models.GSTR1.DOCsJs> lstDOCsJs = new List<TelsaRix.Schema.Models.GSTR1.DOCsJs>();
                if (lstDocs.Count() > 0)
                {
                    // Each document's num comes from BLGSTAPI.DocNumber for its nature. The
                    // vouchers and counts go through Convert.ToInt32, and doc_typ keeps the nature
                    // text.
                    lstDOCsJs = lstDocs.Select(x => new TelsaRix.Schema.Models.GSTR1.DOCsJs() { num = BLGSTAPI.DocNumber(x.NatureofDocument, ref strError), totnum = Convert.ToInt32(x.TotalVouchers), cancel = Convert.ToInt32(x.CancelledVouchers), from = x.VoucherNoFrom, to = x.VoucherNoTo, net_issue = Convert.ToInt32(x.NetIssues), doc_typ = x.NatureofDocument }).ToList();
                    // Entries whose num came back as an empty string get a second lookup through
                    // DocNumberNew, based on doc_typ.
                    lstDOCsJs.Where(x => x.num == "").ToList().ForEach(X => X.num = BLGSTAPI.DocNumberNew(X.doc_typ, ref strError));
                    // num must parse as an integer here. A value that does not makes
                    // Convert.ToInt32 throw and ends in the catch with an empty result. The sort
                    // is stable, so entries with equal num keep the nature order set above.
                    lstDOCsJs = lstDOCsJs.OrderBy(x => Convert.ToInt32(x.num)).ToList();
                }

                #region UPLOAD
                string sIsData = string.Empty;
                // Each section list is turned into a DataTable by ToDataTable and passed in a
                // fixed order, along with the preferences, periods and GSTIN. The assignment runs
                // after the call returns, so the returned string replaces anything the method
                // wrote into sIsData through ref.
                sIsData = UploadGSTR1JsonData(objPrefData, sRetPeriod, sGSTNMonth, iPrefPlaceofSupply, sPrefGSTIN, ToDataTable<TelsaRix.Schema.Models.GSTR1.B2BJs>(lstB2BJsJsons), ToDataTable<TelsaRix.Schema.Models.GSTR1.EXPJs>(lstExpJsJsons), ToDataTable<TelsaRix.Schema.Models.GSTR1.B2CLJs>(lstB2CLJsJsons), ToDataTable<TelsaRix.Schema.Models.GSTR1.B2CSJs>(lstB2CSJs), ToDataTable<TelsaRix.Schema.Models.GSTR1.ATJs>(lstATJs), ToDataTable<TelsaRix.Schema.Models.GSTR1.ATADJJs>(lstATADJJs), ToDataTable<TelsaRix.Schema.Models.GSTR1.CDNRJs>(lstCDNRJs), ToDataTable<TelsaRix.Schema.Models.GSTR1.CDNURJs>(lstCDNURJs), ToDataTable<TelsaRix.Schema.Models.GSTR1.HSNsummaryJs>(lstHSNSummaryrc), ToDataTable<TelsaRix.Schema.Models.GSTR1.NILJs>(lstNILs), ToDataTable<TelsaRix.Schema.Models.GSTR1.DOCsJs>(lstDOCsJs), ref sIsData, ref strError);
                return sIsData;
                #endregion
            }
            catch (Exception ex)
            {
                // Only a timestamp and the exception message are logged. The empty string returned
                // here is the same one returned for missing preferences, so a caller cannot tell
                // the two cases apart.
                FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [GSTR1W] SaveData : " + ex.Message);
                return string.Empty;
            }
        }

        #endregion
    }
}
