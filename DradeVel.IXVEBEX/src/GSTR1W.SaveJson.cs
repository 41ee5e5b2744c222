/*
 * Builds the GSTR1 return sections for one period from invoice, note, HSN, exemption and document
 * lists held by the class, and passes them to UploadGSTR1JsonData, whose string result it returns.
 * Each invoice section filters its source list, folds repeated invoices by grouping, converts the
 * rows through HInfo, appends converted rows from lstDVGST that carry the section's flag, and
 * sorts the result. The sections run in a fixed order but none reads another's output. At the end
 * every list becomes a DataTable through ToDataTable. Checksum fields on the shared invoice items
 * are changed in place, and any exception is logged and returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using ClosedXML.Excel;
using System.IO;
using System.Web.Hosting;
using System.Web.Script.Serialization;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;
using TelsaRix.Schema.Models.GSTR2A;
using Focus.Transactions.Web;
using System.ServiceModel;
using DradeVel.IXVEBEX;
using TelsaRix.Schema.Models.GSTR1;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        #region "Elvavio - GSTR1 Json Data"
        /// <summary>
        /// Returns whatever UploadGSTR1JsonData returns, or an empty string when any step throws.
        /// sGSTNMonth drives both the return period and the date condition used for delivery notes.
        /// iPrefPlaceofSupply replaces the place of supply on every B2CS, AT and ATADJ row. lstData
        /// is the set of HSN IDs that decides which HSN rows are summarised. lstSelectedB2CSData
        /// supplies the B2CS rows and must not be null. objPrefData, sPrefGSTIN and sTransactionlog
        /// go unchanged to the upload call, which may write to sTransactionlog through ref. iCompId
        /// is used only for the delivery-note document query.
        /// </summary>
        public string GetSaveGSTR1JSON(int iCompId, GSTR1UploadJs _GSTR1UploadJs, string sGSTNMonth, int iPrefPlaceofSupply, string sPrefGSTIN, List<IDNameTag> lstData
                , List<GridB2CSInvoices> lstSelectedB2CSData, GSTPreferences objPrefData, ref string sTransactionlog)
        {
            
            // Every step below runs inside this try. An out-of-range Substring on an invoice or
            // note number, a null source list, or a failing data call anywhere in the method ends
            // in the catch, which makes the method return an empty string instead of throwing.
            try
            {
                // Passed by ref to GetGSTR1ExcelDocsData and to UploadGSTR1JsonData, so either
                // call can put error text into it.
                string strError = string.Empty;
                DataTable dtGSTR1Data = new DataTable();
                DataTable dt_Misc = new DataTable();
                // The return period is taken from the month text exactly as the caller passed it,
                // before the spaces are removed on the next steps.
                string strRetPeriod = objBLGen.GetRetPeriod(sGSTNMonth);

                List<SelectedData> lstMisData = new List<SelectedData>();


                // Leading, trailing and inner spaces are removed, so a month text with a space
                // between its parts reaches GetSEDatesQry as one token.
                sGSTNMonth = sGSTNMonth.Trim().Replace(" ", "");
                int iFromYearID = 0;
                int iToYearID = 0;
                // GetSEDatesQry fills iFromYearID and iToYearID through ref. The returned text is
                // a SQL condition that is later joined into the delivery-note filter string, so it
                // must be valid as a fragment after an "and".
                string sDateBetweenQry  = objBLG1.GetSEDatesQry(sGSTNMonth, ref iFromYearID, ref iToYearID);


                // Each list on the parameter that arrives as null is replaced with an empty list,
                // so a partly filled object carries no nulls afterwards. When the parameter itself
                // is null, nothing is done here. The sections below read source lists of the same
                // names from class members, not from _GSTR1UploadJs.
                if (_GSTR1UploadJs != null)
                {
                    if (_GSTR1UploadJs.lstB2BUploadJs == null)
                    {
                        _GSTR1UploadJs.lstB2BUploadJs = new List<B2BB2CEXPInvoices>();
                    }
                    if (_GSTR1UploadJs.lstEXPUploadJs == null)
                    {
                        _GSTR1UploadJs.lstEXPUploadJs = new List<B2BB2CEXPInvoices>();
                    }
                    if (_GSTR1UploadJs.lstB2CLUploadJs == null)
                    {
                        _GSTR1UploadJs.lstB2CLUploadJs = new List<B2BB2CEXPInvoices>();
                    }
                    if (_GSTR1UploadJs.lstB2CSUploadJs == null)
                    {
                        _GSTR1UploadJs.lstB2CSUploadJs = new List<TelsaRix.Schema.Models.GSTR1.B2CSJs>();
                    }
                    if (_GSTR1UploadJs.lstCDNURUploadJsB2CS == null)
                    {
                        _GSTR1UploadJs.lstCDNURUploadJsB2CS = new List<CDNRCDNURInvoices>();
                    }
                    if (_GSTR1UploadJs.lstCDNURUploadJsB2CL == null)
                    {
                        _GSTR1UploadJs.lstCDNURUploadJsB2CL = new List<CDNRCDNURInvoices>();
                    }
                    if (_GSTR1UploadJs.lstATUploadJs == null)
                    {
                        _GSTR1UploadJs.lstATUploadJs = new List<ATInvoices>();
                    }
                    if (_GSTR1UploadJs.lstATADJUploadJs == null)
                    {
                        _GSTR1UploadJs.lstATADJUploadJs = new List<ATADJInvoices>();
                    }
                    if (_GSTR1UploadJs.lstCDNRUploadJs == null)
                    {
                        _GSTR1UploadJs.lstCDNRUploadJs = new List<CDNRCDNURInvoices>();
                    }
                    if (_GSTR1UploadJs.lstHSNTempJs == null)
                    {
                        _GSTR1UploadJs.lstHSNTempJs = new List<B2BB2CEXPInvoices>();
                    }
                    if (_GSTR1UploadJs.lstExempInvoicesJs == null)
                    {
                        _GSTR1UploadJs.lstExempInvoicesJs = new List<B2BB2CEXPInvoices>();
                    }
                    if (_GSTR1UploadJs.lstVoucherDocsJs == null)
                    {
                        _GSTR1UploadJs.lstVoucherDocsJs = new List<VoucherDocs>();
                    }
                    if (_GSTR1UploadJs.lstHSNSalReturnsTempJs == null)
                    {
                        _GSTR1UploadJs.lstHSNSalReturnsTempJs = new List<G2OnlineHSN>();
                    }
                }

                #region "B2B Invoices"
                List<TelsaRix.Schema.Models.GSTR1.B2BJs> lstB2B = new List<TelsaRix.Schema.Models.GSTR1.B2BJs>();
                // Keeps invoices from the class member lstB2BUploadJs that have at least one
                // detail line typed "B2B" with chksum_append set. Invoices whose details carry
                // neither type, or carry it without the flag, are left out of the B2B section.
                List<B2BB2CEXPInvoices> lstptB2BUploadJs = (from Item in lstB2BUploadJs where Item.lstB2BB2CEXPInvoiceItemsDetails.Any(p => p.b_s_typ == "B2B" && p.chksum_append == true) select Item).ToList();
                // Appends invoices that have a flagged "SEWP" detail line. An invoice with both a
                // flagged B2B line and a flagged SEWP line is now in the list twice. The grouping
                // below folds such repeats into one, because every key field of the two entries
                // has the same value.
                lstptB2BUploadJs = (lstptB2BUploadJs.Concat((from Item in lstB2BUploadJs where Item.lstB2BB2CEXPInvoiceItemsDetails.Any(p => p.b_s_typ == "SEWP" && p.chksum_append == true) select Item).ToList())).ToList();
                // When no invoice qualifies, this block is skipped and lstB2B keeps only the rows
                // that come from lstDVGST below.
                if (lstptB2BUploadJs.Count() > 0)
                {
                    // For each selected invoice, only the first detail line typed B2B or SEWP is
                    // changed. Six characters of invoice_no starting at index 14 (the 15th to 20th
                    // characters) are read as an Int64 and added to that line's chksum_total. For
                    // example, if those characters are "000042", 42 is added. An invoice_no
                    // shorter than 20 characters, or one with non-digits there, throws and ends in
                    // the catch. The change is made on the shared item objects.
                    lstptB2BUploadJs.ForEach(Item => Item.lstB2BB2CEXPInvoiceItemsDetails.Where(p => p.b_s_typ == "B2B" || p.b_s_typ == "SEWP").Take(1).ToList().ForEach
                        (Itm => Itm.chksum_total = Itm.chksum_total + (Convert.ToInt64(Itm.invoice_no.Substring(14, 6)))));
                    // Invoices whose key fields all match fall into one group and only one of them
                    // is kept. The sort key is computed from gr.First() for every member, so all
                    // members of a group tie. Because OrderByDescending is stable, FirstOrDefault
                    // then returns the group's first invoice in list order.
                    lstptB2BUploadJs = (from Item in lstptB2BUploadJs
                                        group Item by new { Item.d_crt, Item.invoice_no, Item.b_s_typ, Item.pos, Item.RefVoucherNo, Item.RefVoucherDate, Item.h_sec, Item.ctin, Item.InvoiceType, Item.chksum_total }
                                            into gr
                                        select gr.OrderByDescending(x => gr.First().lstB2BB2CEXPInvoiceItemsDetails.Sum(z => z.tax_P + z.tax_S + z.tax_C + z.tax_I + z.tax_cs)).FirstOrDefault()).ToList();
                    // Each kept invoice is turned into one B2BJs row by HInfo._NEW.
                    lstB2B = lstptB2BUploadJs.Select(Item => HInfo._NEW(Item)).ToList();
                    // LINQ OrderBy is stable, and each later OrderBy becomes the main key. The
                    // chain therefore sorts by ctin, then dt within the same ctin, then inum
                    // within the same date. For example, two rows with the same ctin and the same
                    // dt end up in inum order.
                    lstB2B = (lstB2B.OrderBy(x => x.inum).OrderBy(x => x.dt).OrderBy(x => x.ctin)).ToList();
                }

                // Rows from lstDVGST flagged B2B == 1 or SEWP == 1 are converted by HInfo._NEWGST
                // and appended after the upload rows.
                List<GSTR1Report> lstB2BGST = (lstDVGST.Where(Item => Item.B2B == 1 || Item.SEWP == 1)).ToList();
                lstB2B = (lstB2B.Concat(lstB2BGST.Select(Item => HInfo._NEWGST(Item)).ToList())).ToList();
                // The sort runs again because the concatenation only appended the lstDVGST rows at
                // the end. Sorting after appending mixes them into the ctin, dt, inum order.
                lstB2B = (lstB2B.OrderBy(x => x.inum).OrderBy(x => x.dt).OrderBy(x => x.ctin)).ToList();
                #endregion

                #region "Exports Invoices"
                List<TelsaRix.Schema.Models.GSTR1.EXPJs> lstEXP = new List<TelsaRix.Schema.Models.GSTR1.EXPJs>();
                // Export selection only checks for any detail line with chksum_append set. It does
                // not check b_s_typ, so every flagged invoice in the class member lstEXPUploadJs
                // qualifies.
                List<B2BB2CEXPInvoices> lstptEXPUploadJs = (from Item in lstEXPUploadJs where Item.lstB2BB2CEXPInvoiceItemsDetails.Any(p => p.chksum_append == true) select Item).ToList();
                // The same query is appended again, so each selected export invoice appears twice
                // at this point. The grouping below folds the pair, because the two entries have
                // the same key values.
                lstptEXPUploadJs = (lstptEXPUploadJs.Concat((from Item in lstEXPUploadJs where Item.lstB2BB2CEXPInvoiceItemsDetails.Any(p => p.chksum_append == true) select Item).ToList())).ToList();
                if (lstptEXPUploadJs.Count() > 0)
                {
                    // The grouping key has no pos and no b_s_typ, unlike B2B. As in B2B, every
                    // member gets the sort key of gr.First(), so the stable sort keeps the first
                    // invoice of each group. No checksum is added to export invoices before
                    // grouping.
                    lstptEXPUploadJs = (from Item in lstptEXPUploadJs
                                        group Item by new { Item.d_crt, Item.h_sec, Item.ctin, Item.RefVoucherNo, Item.RefVoucherDate, Item.invoice_no, Item.chksum_total, Item.InvoiceType }
                                            into gr
                                        select gr.OrderByDescending(x => gr.First().lstB2BB2CEXPInvoiceItemsDetails.Sum(z => z.tax_P + z.tax_S + z.tax_C + z.tax_I + z.tax_cs)).FirstOrDefault()).ToList();
                    // HInfo._NEW converts each kept export invoice into an EXPJs row. The result
                    // is then ordered by ctin, dt and inum through the same stable OrderBy chain
                    // used for B2B.
                    lstEXP = lstptEXPUploadJs.Select(Item => HInfo._NEW(Item)).ToList();
                    lstEXP = (lstEXP.OrderBy(x => x.inum).OrderBy(x => x.dt).OrderBy(x => x.ctin)).ToList();
                }

                // Rows from lstDVGST flagged EXP == 1 are appended through HInfo._NEWGST, and the
                // list is sorted again afterwards.
                List<GSTR1Report> lstEXPGST = (lstDVGST.Where(Item => Item.EXP == 1)).ToList();
                lstEXP = (lstEXP.Concat(lstEXPGST.Select(Item => HInfo._NEWGST(Item)).ToList())).ToList();
                lstEXP = (lstEXP.OrderBy(x => x.inum).OrderBy(x => x.dt).OrderBy(x => x.ctin)).ToList();
                #endregion

                #region "B2CL Invoices"
                List<TelsaRix.Schema.Models.GSTR1.B2CLJs> lstB2CL = new List<TelsaRix.Schema.Models.GSTR1.B2CLJs>();
                // B2CL takes invoices from the class member lstB2CLUploadJs that have a flagged
                // "B2CL" detail line. The next step appends those with a flagged "SEWOP" line.
                List<B2BB2CEXPInvoices> lstptB2CLUploadJs = (from Item in lstB2CLUploadJs where Item.lstB2BB2CEXPInvoiceItemsDetails.Any(p => p.b_s_typ == "B2CL" && p.chksum_append == true) select Item).ToList();
                lstptB2CLUploadJs = (lstptB2CLUploadJs.Concat((from Item in lstB2CLUploadJs where Item.lstB2BB2CEXPInvoiceItemsDetails.Any(p => p.b_s_typ == "SEWOP" && p.chksum_append == true) select Item).ToList())).ToList();
                if (lstptB2CLUploadJs.Count() > 0)
                {
                    // The key holds pos but not ctin, so invoices that differ only in ctin fold
                    // together. The stable sort on a key taken from gr.First() keeps each group's
                    // first invoice.
                    lstptB2CLUploadJs = (from Item in lstptB2CLUploadJs
                                         group Item by new { Item.d_crt, Item.invoice_no, Item.b_s_typ, Item.pos, Item.RefVoucherNo, Item.RefVoucherDate, Item.h_sec, Item.chksum_total }
                                             into gr
                                             select gr.OrderByDescending(x => gr.First().lstB2BB2CEXPInvoiceItemsDetails.Sum(z => z.tax_P + z.tax_S + z.tax_C + z.tax_I + z.tax_cs)).FirstOrDefault()).ToList();
                    lstB2CL = lstptB2CLUploadJs.Select(Item => HInfo._NEW(Item)).ToList();
                    // etin is blanked only on rows built from the upload list. Rows appended from
                    // lstDVGST below keep whatever HInfo._NEWGST sets.
                    lstB2CL.ForEach(z => z.etin = String.Empty);
                    // Through the stable chain, the order becomes pos first, then dt, then inum.
                    lstB2CL = (lstB2CL.OrderBy(x => x.inum).OrderBy(x => x.dt).OrderBy(x => x.pos)).ToList();
                }

                // Rows from lstDVGST flagged B2CL == 1 or SEWOP == 1 are appended, then the list
                // is sorted again into the same pos, dt, inum order.
                List<GSTR1Report> lstB2CLGST = (lstDVGST.Where(Item => Item.B2CL == 1 || Item.SEWOP == 1)).ToList();
                lstB2CL = (lstB2CL.Concat(lstB2CLGST.Select(Item => HInfo._NEWGST(Item)).ToList())).ToList();
                lstB2CL = (lstB2CL.OrderBy(x => x.inum).OrderBy(x => x.dt).OrderBy(x => x.pos)).ToList();                
                #endregion

                #region "B2CS Invoices"
                List<TelsaRix.Schema.Models.GSTR1.B2CSJs> lstB2CS = new List<TelsaRix.Schema.Models.GSTR1.B2CSJs>();
                // Count is read directly here, so a null lstSelectedB2CSData throws and the method
                // returns an empty string.
                if (lstSelectedB2CSData.Count > 0)
                {
                    // Rows typed "SEZWP" or "SEZWOP" are collected so that they can be taken out
                    // of the B2CS section.
                    var grParam = lstSelectedB2CSData.Where(x => x.b_s_typ == "SEZWP" || x.b_s_typ == "SEZWOP").ToList();                    
                    // Except removes those rows. It also has set behaviour, so entries that are
                    // equal under GridB2CSInvoices' equality appear only once in the result.
                    lstSelectedB2CSData = lstSelectedB2CSData.Except(grParam).ToList();
                    // When every selected row was an SEZ row, lstB2CS stays empty and no B2CS rows
                    // are sent.
                    if (lstSelectedB2CSData.Count > 0)
                    {
                        lstB2CS = (lstSelectedB2CSData.Select(z => HInfo._NEW(z))).ToList();
                    }
                }
                var lstB2CSConv = lstB2CS.ToList();
                lstB2CSConv.ForEach(y => y.etin = String.Empty);
                // Every B2CS row gets the preferred place of supply as text, whatever pos
                // HInfo._NEW produced. For example, iPrefPlaceofSupply 27 gives pos "27" on every
                // row.
                lstB2CSConv.ForEach(z => z.pos = Convert.ToString(iPrefPlaceofSupply));
                // The stable chain sorts by pos, then sply_ty, then rt. After the step above every
                // pos is the same, so in effect the rows are ordered by sply_ty and then by rate.
                lstB2CS = (lstB2CSConv.OrderBy(x => x.rt).OrderBy(x => x.sply_ty).OrderBy(x => x.pos)).ToList();
                #endregion

                #region "AT JSON Data"
                List<TelsaRix.Schema.Models.GSTR1.ATJs> lstAT = new List<TelsaRix.Schema.Models.GSTR1.ATJs>();
                // Only entries typed "AT" from the class member lstATUploadJs are used. No
                // chksum_append flag is checked for advances.
                List<ATInvoices> lsAT = (from Item in lstATUploadJs where Item.b_s_typ == "AT" select Item).ToList();
                if (lsAT.Count() > 0)
                {
                    // b_s_typ is "AT" for every entry, so there is one group per pos. The group's
                    // first entry is kept, because the sort key comes from gr.First() and the sort
                    // is stable. For example, entries with pos 27, 27 and 29 leave two rows.
                    lsAT = (from Item in lsAT
                            group Item by new { Item.b_s_typ, Item.pos }
                                into gr
                                select gr.OrderByDescending(x => gr.First().rt).FirstOrDefault()).ToList();
                    lstAT = lsAT.Select(Item => HInfo._NEW(Item)).ToList();
                    lstAT.ForEach(Itm => Itm.etin = String.Empty);
                    // pos is overwritten with the preferred place of supply after the grouping.
                    // Rows that were kept because their pos values differed now carry the same
                    // pos.
                    lstAT.ForEach(Itm => Itm.pos = Convert.ToString(iPrefPlaceofSupply));
                    lstAT = (lstAT.OrderBy(x => x.pos)).ToList();
                }
                #endregion

                #region "ATADJ Invoices"
                List<TelsaRix.Schema.Models.GSTR1.ATADJJs> lstATADJ = new List<TelsaRix.Schema.Models.GSTR1.ATADJJs>();
                // Entries typed "ADJ" are kept only when at least one of rt, iamt, camt, samt or
                // csamt is non-zero. An adjustment whose values are all zero is dropped before
                // grouping.
                List<ATADJInvoices> lsATADJ = (from Item in lstATADJUploadJs where Item.b_s_typ == "ADJ" && (Item.rt != 0 || Item.iamt != 0 || Item.camt != 0 || Item.samt != 0 || Item.csamt != 0) select Item).ToList();
                if (lsATADJ.Count() > 0)
                {
                    // As for AT, each pos keeps one adjustment: the group's first entry, because
                    // every member sorts on gr.First().rt.
                    lsATADJ = (from Item in lsATADJ
                               group Item by new { Item.b_s_typ, Item.pos }
                                   into gr
                                   select gr.OrderByDescending(x => gr.First().rt).FirstOrDefault()).ToList();
                    lstATADJ = lsATADJ.Select(Item => HInfo._NEW(Item)).ToList();
                    lstATADJ.ForEach(Itm => Itm.etin = String.Empty);
                    // As for AT, every adjustment row gets the preferred place of supply, and etin
                    // is blanked on each one before the rows are sorted by pos.
                    lstATADJ.ForEach(Itm => Itm.pos = Convert.ToString(iPrefPlaceofSupply));
                    lstATADJ = (lstATADJ.OrderBy(x => x.pos)).ToList();
                }
                #endregion

                #region "CDNR Invoices"
                List<TelsaRix.Schema.Models.GSTR1.CDNRJs> lstCDNR = new List<TelsaRix.Schema.Models.GSTR1.CDNRJs>();
                // Registered notes come from the class member lstCDNRUploadJs. A note qualifies
                // when it has any detail with ntty "C", or a "D" detail with chksum_append set. A
                // "C" detail needs no flag.
                List<CDNRCDNURInvoices> lstCDNRInvs = (from Item in lstCDNRUploadJs where Item.lstCDNRCDNURItemsDetails.Any(p => p.ntty == "C"
                                                        || (p.ntty == "D" && p.chksum_append == true)) select Item).ToList();
                // Appends notes that have an "R" detail, or an "RR" detail with chksum_append set.
                // A note that matches both tests is listed twice until the grouping folds the
                // repeat.
                lstCDNRInvs = (lstCDNRInvs.Concat((from Item in lstCDNRUploadJs where Item.lstCDNRCDNURItemsDetails.Any(p => p.ntty == "R"
                                                    || (p.ntty == "RR" && p.chksum_append == true)) select Item).ToList())).ToList();
                if (lstCDNRInvs.Count() > 0)
                {
                    // Unlike B2B, every detail line of every selected note is changed. Six
                    // characters of nt_num starting at index 8 (the 9th to 14th characters) are
                    // read as an Int64 and added to chksum_total. For example, "000123" there adds
                    // 123. An nt_num shorter than 14 characters throws and ends in the catch.
                    lstCDNRInvs.ForEach(Item => Item.lstCDNRCDNURItemsDetails.ForEach
                        (Itm => Itm.chksum_total = Itm.chksum_total + (Convert.ToInt64(Itm.nt_num.Substring(8, 6)))));
                    // The key covers the invoice, note number and date, party, reason and other
                    // header fields. Notes that share all of them fold together, and each group's
                    // first note survives the stable sort on a key taken from gr.First().
                    lstCDNRInvs = (from Item in lstCDNRInvs
                                    group Item by new { Item.d_crt, Item.invoice_no, Item.RefVoucherNo, Item.RefVoucherDate, Item.ctin, Item.pos, Item.ntty, Item.nt_num, Item.nt_dt
                                                        , Item.d_pbk, Item.reason, Item.p_gst, Item.InvoiceType, Item.chksum_total }
                                       into gr
                                       select gr.OrderByDescending(x => gr.First().lstCDNRCDNURItemsDetails.Sum(z => z.tax_P + z.tax_S + z.tax_C + z.tax_I + z.tax_cs)).FirstOrDefault()).ToList();
                    lstCDNR = lstCDNRInvs.Select(Item => HInfo._NEW(Item)).ToList();
                    // The chained stable OrderBy calls give pos as the main key, then ctin, then
                    // nt_dt, then nt_num.
                    lstCDNR = (lstCDNR.OrderBy(x => x.nt_num).OrderBy(x => x.nt_dt).OrderBy(x => x.ctin).OrderBy(y => y.pos)).ToList();
                }
                
                // Rows from lstDVGST flagged CDNR == 1 are appended through HInfo._NEWGST and
                // sorted again into the same order.
                List<GSTR1Report> lstCDNRGST = (lstDVGST.Where(Item => Item.CDNR == 1)).ToList();
                lstCDNR = (lstCDNR.Concat(lstCDNRGST.Select(Item => HInfo._NEWGST(Item)).ToList())).ToList();
                lstCDNR = (lstCDNR.OrderBy(x => x.nt_num).OrderBy(x => x.nt_dt).OrderBy(x => x.ctin).OrderBy(y => y.pos)).ToList();                
                #endregion

                #region "CDNUR Invoices"
                List<TelsaRix.Schema.Models.GSTR1.CDNURJs> lstCDNUR = new List<TelsaRix.Schema.Models.GSTR1.CDNURJs>();
                // Unregistered notes of types "C" and flagged "D" come from the class member
                // lstCDNURUploadJsB2CL.
                List<CDNRCDNURInvoices> lstCDNURInvs = (from Item in lstCDNURUploadJsB2CL where Item.lstCDNRCDNURItemsDetails.Any(p => p.ntty == "C"
                                                        || (p.ntty == "D" && p.chksum_append == true)) select Item).ToList();
                // The "R" and flagged "RR" notes for this section come from a different member,
                // lstFocusCDNURJs, not from lstCDNURUploadJsB2CL.
                lstCDNURInvs = (lstCDNURInvs.Concat((from Item in lstFocusCDNURJs where Item.lstCDNRCDNURItemsDetails.Any(p => p.ntty == "R"
                                                    || (p.ntty == "RR" && p.chksum_append == true)) select Item).ToList())).ToList();
                if (lstCDNURInvs.Count() > 0)
                {
                    // The same nt_num checksum rule as CDNR is applied to every detail line of
                    // every selected unregistered note. The same length requirement holds: nt_num
                    // must have at least 14 characters.
                    lstCDNURInvs.ForEach(Item => Item.lstCDNRCDNURItemsDetails.ForEach
                        (Itm => Itm.chksum_total = Itm.chksum_total + (Convert.ToInt64(Itm.nt_num.Substring(8, 6)))));
                    // This key has no d_pbk and no p_gst, unlike the CDNR key. Each group keeps
                    // its first note.
                    lstCDNURInvs = (from Item in lstCDNURInvs
                                    group Item by new { Item.d_crt, Item.RefVoucherNo, Item.RefVoucherDate, Item.invoice_no, Item.ctin, Item.pos, Item.ntty, Item.nt_num, 
                                                    Item.nt_dt, Item.reason, Item.chksum_total, Item.InvoiceType }
                                        into gr
                                        select gr.OrderByDescending(x => gr.First().lstCDNRCDNURItemsDetails.Sum(z => z.tax_P + z.tax_S + z.tax_C + z.tax_I + z.tax_cs)).FirstOrDefault()).ToList();
                    lstCDNUR = lstCDNURInvs.Select(Item => HInfo._NEW(Item)).ToList();
                    lstCDNUR = (lstCDNUR.OrderBy(x => x.nt_num).OrderBy(x => x.nt_dt).OrderBy(x => x.ctin).OrderBy(y => y.pos)).ToList();
                }
                
                // Rows from lstDVGST flagged CDNUR == 1 are appended, and the list is re-sorted by
                // pos, ctin, nt_dt and nt_num.
                List<GSTR1Report> lstCDNURGST = (lstDVGST.Where(Item => Item.CDNUR == 1)).ToList();
                lstCDNUR = (lstCDNUR.Concat(lstCDNURGST.Select(Item => HInfo._NEWGST(Item)).ToList())).ToList();
                lstCDNUR = (lstCDNUR.OrderBy(x => x.nt_num).OrderBy(x => x.nt_dt).OrderBy(x => x.ctin).OrderBy(y => y.pos)).ToList();
                #endregion

                #region "HSN JSON Data"
                List<TelsaRix.Schema.Models.GSTR1.HSNsummaryJs> lstHSN = new List<TelsaRix.Schema.Models.GSTR1.HSNsummaryJs>();
                List<G2ExcelHSN> lsthsndt = new List<G2ExcelHSN>();
                // lstData acts as the set of allowed HSN IDs. When it is null or empty, lstHSN
                // stays empty and no HSN summary is sent.
                if (lstData != null && lstData.Count > 0)
                {
                    // Sales rows are required. When lstHSNTempJs is empty, even existing return
                    // rows produce no HSN output.
                    if (lstHSNTempJs != null && lstHSNTempJs.Count > 0)
                    {
                        // Return rows whose iHsnTax matches an ID in lstData are turned into
                        // G2ExcelHSN rows, ready to be netted against sales.
                        List<G2ExcelHSN> lstHSNSalReturnsTemp = (from Item in lstHSNSalReturnsTempJs
                                                                 where (from l in lstData
                                                                        where l.ID == Item.iHsnTax
                                                                        select l.ID).Any()
                                                                 select new G2ExcelHSN
                                                                 {
                                                                     HSNCode = Item.vHsnTax,
                                                                     Description = Item.vProductDesc,
                                                                     UQC = Item.vUqc,
                                                                     TotalQuantity = Convert.ToDouble(Item.nTotalQuantity),
                                                                     TotalValue = Convert.ToDouble(Item.nCgstAmt + Item.nIgstAmt + Item.nSgstAmtt + Item.nCessAmt),
                                                                     TaxableValue = Convert.ToDouble(Item.nCgstAmt + Item.nIgstAmt + Item.nSgstAmtt),
                                                                     IGST = Convert.ToDouble(Item.nIgstAmt),
                                                                     CGST = Convert.ToDouble(Item.nCgstAmt),
                                                                     SGST = Convert.ToDouble(Item.nSgstAmtt),
                                                                     Cess = Convert.ToDouble(Item.nCessAmt)
                                                                 }).ToList();
                        List<B2BB2CEXPInvoices> lsthsn = new List<B2BB2CEXPInvoices>();
                        // Sales rows are picked when their iHsnTax is in lstData. The next step
                        // adds rows whose iChapter is in lstData.
                        lsthsn = (from Item in lstHSNTempJs where (from l in lstData where l.ID == Item.iHsnTax select l.ID).Any() select Item).ToList();
                        lsthsn = (lsthsn.Concat((from Item in lstHSNTempJs where (from l in lstData where l.ID == Item.iChapter select l.ID).Any() select Item).ToList())).ToList();
                        if (lsthsn.Count > 0)
                        {
                            // A new list holding the same item objects, so the blanking below also
                            // changes the items in lstHSNTempJs.
                            List<B2BB2CEXPInvoices> lsthsndt1 = lsthsn.ToList();
                            if (lsthsndt1.Count > 0)
                            {
                                foreach (var Item in lsthsndt1)
                                {
                                    // Product is blanked on every selected sales item before
                                    // grouping.
                                    Item.Product = "";
                                }
                                foreach (var Itm in lstHSNSalReturnsTemp)
                                {
                                    // Description is blanked on every return row. Returns then
                                    // group by HSN code, UQC and Tax alone.
                                    Itm.Description = "";
                                }
                                // Sales lines are summed per HSNCode, Description, UQC and Tax.
                                // Quantity, taxable value, tax amounts and cess are added across
                                // the group's lines.
                                lsthsndt = (from l in lsthsndt1
                                            group l by new { l.HSNCode, l.Description, l.UQC, l.Tax }
                                                into g
                                                select new G2ExcelHSN
                                                {
                                                    HSNCode = g.First().HSNCode,
                                                    Description = g.First().Description,
                                                    UQC = g.First().UQC,
                                                    TotalQuantity = g.Sum(p => Convert.ToDouble(p.Qty)),
                                                    TotalValue = g.Sum(p => (Convert.ToDouble(p.Qty) * Convert.ToDouble(p.Rate) * (1 + (p.Tax / 100)) + Convert.ToDouble(p.CessAmt))),
                                                    TaxableValue = g.Sum(p => Convert.ToDouble(p.Qty) * Convert.ToDouble(p.Rate)),
                                                    IGST = g.Sum(p => p.Tax == 0 ? 0 : ((p.LT15 == 0) ? (Math.Round((Convert.ToDouble(p.Qty) * Convert.ToDouble(p.Rate) * p.Tax / 100), 2)) : 0)),
                                                    CGST = g.Sum(p => p.Tax == 0 ? 0 : ((p.GT15 == 1 && p.stType == "Local") ? (Math.Round((Convert.ToDouble(p.Qty) * Convert.ToDouble(p.Rate) * ((p.Tax / 2) / 100)), 2)) : 0)),
                                                    SGST = g.Sum(p => p.Tax == 0 ? 0 : ((p.GT15 == 1 && p.stType == "Local") ? (Math.Round((Convert.ToDouble(p.Qty) * Convert.ToDouble(p.Rate) * ((p.Tax / 2) / 100)), 2)) : 0)),
                                                    Cess = g.Sum(p => Convert.ToDouble(p.CessAmt))
                                                }).ToList();
                                
                                // Netting against returns happens only when return rows were
                                // found. Otherwise the sales totals go on unchanged.
                                if (lstHSNSalReturnsTemp.Count > 0)
                                {
                                    // The sales summary is grouped again on the same key and its
                                    // already-summed fields are added, so each key ends up as one
                                    // row.
                                    lsthsndt = (from l in lsthsndt
                                                group l by new { l.HSNCode, l.Description, l.UQC, l.Tax }
                                                    into g
                                                    select new G2ExcelHSN
                                                    {
                                                        HSNCode = g.First().HSNCode,
                                                        Description = g.First().Description,
                                                        UQC = g.First().UQC,
                                                        TotalQuantity = g.Sum(p => Convert.ToDouble(p.TotalQuantity)),
                                                        TotalValue = g.Sum(p => Convert.ToDouble(p.TotalValue)),
                                                        TaxableValue = g.Sum(p => Convert.ToDouble(p.TaxableValue)),
                                                        IGST = g.Sum(p => Convert.ToDouble(p.IGST)),
                                                        CGST = g.Sum(p => Convert.ToDouble(p.CGST)),
                                                        SGST = g.Sum(p => Convert.ToDouble(p.SGST)),
                                                        Cess = g.Sum(p => Convert.ToDouble(p.Cess))
                                                    }).ToList();
                                    // Return rows are summed per key. Their Description is blank,
                                    // so rows with the same HSN, UQC and Tax merge.
                                    lstHSNSalReturnsTemp = (from l in lstHSNSalReturnsTemp
                                                            group l by new { l.HSNCode, l.Description, l.UQC, l.Tax }
                                                                into g
                                                                select new G2ExcelHSN
                                                                {
                                                                    HSNCode = g.First().HSNCode,
                                                                    Description = g.First().Description,
                                                                    UQC = g.First().UQC,
                                                                    TotalQuantity = g.Sum(p => Convert.ToDouble(p.TotalQuantity)),
                                                                    TotalValue = g.Sum(p => Convert.ToDouble(p.TotalValue)),
                                                                    TaxableValue = g.Sum(p => Convert.ToDouble(p.TaxableValue)),
                                                                    IGST = g.Sum(p => Convert.ToDouble(p.IGST)),
                                                                    CGST = g.Sum(p => Convert.ToDouble(p.CGST)),
                                                                    SGST = g.Sum(p => Convert.ToDouble(p.SGST)),
                                                                    Cess = g.Sum(p => Convert.ToDouble(p.Cess))
                                                                }).ToList();
                                    // Each return group is subtracted from every sales row with
                                    // the same HSNCode and UQC; Tax is not compared. For example,
                                    // sales with quantity 10, taxable 1000 and IGST 180, less
                                    // returns with 2, 200 and 36, leave 8, 800 and 144. Totals go
                                    // below zero when returns exceed sales. A return group with no
                                    // matching sales row leaves no trace.
                                    for (int i = 0; i < lstHSNSalReturnsTemp.Count; i++)
                                    {
                                        List<G2ExcelHSN> lstGrp = new List<G2ExcelHSN>();
                                        lstGrp = (from l in lsthsndt
                                                  where l.HSNCode == lstHSNSalReturnsTemp[i].HSNCode &&
                                                  l.UQC == lstHSNSalReturnsTemp[i].UQC
                                                  select l).ToList();
                                        foreach (var Item in lstGrp)
                                        {
                                            Item.TotalQuantity = Item.TotalQuantity - lstHSNSalReturnsTemp[i].TotalQuantity;
                                            Item.TotalValue = Item.TotalValue - lstHSNSalReturnsTemp[i].TotalValue;
                                            Item.TaxableValue = Item.TaxableValue - lstHSNSalReturnsTemp[i].TaxableValue;
                                            Item.IGST = Item.IGST - lstHSNSalReturnsTemp[i].IGST;
                                            Item.CGST = Item.CGST - lstHSNSalReturnsTemp[i].CGST;
                                            Item.SGST = Item.SGST - lstHSNSalReturnsTemp[i].SGST;
                                            Item.Cess = Item.Cess - lstHSNSalReturnsTemp[i].Cess;
                                        }
                                    }
                                } //End of Adjusting Sales Return and Debit Notes Values

                                // After netting, rows that share HSN, description, UQC and Tax are
                                // merged once more into single summary rows.
                                lsthsndt = (from l in lsthsndt
                                            group l by new { l.HSNCode, l.Description, l.UQC, l.Tax }
                                                into g
                                                select new G2ExcelHSN
                                                {
                                                    HSNCode = g.First().HSNCode,
                                                    Description = g.First().Description,
                                                    UQC = g.First().UQC,
                                                    TotalQuantity = g.Sum(p => Convert.ToDouble(p.TotalQuantity)),
                                                    TotalValue = g.Sum(p => Convert.ToDouble(p.TotalValue)),
                                                    TaxableValue = g.Sum(p => Convert.ToDouble(p.TaxableValue)),
                                                    IGST = g.Sum(p => Convert.ToDouble(p.IGST)),
                                                    CGST = g.Sum(p => Convert.ToDouble(p.CGST)),
                                                    SGST = g.Sum(p => Convert.ToDouble(p.SGST)),
                                                    Cess = g.Sum(p => Convert.ToDouble(p.Cess))
                                                }).ToList();
                            }
                            else if (lstHSNSalReturnsTemp.Count > 0)
                            {
                                lsthsndt = (from l in lstHSNSalReturnsTemp
                                            group l by new { l.HSNCode, l.Description, l.UQC, l.Tax }
                                                into g
                                            select new G2ExcelHSN
                                            {
                                                HSNCode = g.First().HSNCode,
                                                Description = g.First().Description,
                                                UQC = g.First().UQC,
                                                TotalQuantity = g.Sum(p => Convert.ToDouble(p.TotalQuantity)),
                                                TotalValue = g.Sum(p => Convert.ToDouble(p.TotalValue)),
                                                TaxableValue = g.Sum(p => Convert.ToDouble(p.TaxableValue)),
                                                IGST = g.Sum(p => Convert.ToDouble(p.IGST)),
                                                CGST = g.Sum(p => Convert.ToDouble(p.CGST)),
                                                SGST = g.Sum(p => Convert.ToDouble(p.SGST)),
                                                Cess = g.Sum(p => Convert.ToDouble(p.Cess))                                                
                                            }).ToList();
                            }
                        }
                        // Each summary row becomes one HSNsummaryJs row. num and hsn_rt are set to
                        // 0, the HSN code is turned into text, and the double totals are converted
                        // to decimal.
                        lstHSN = (from Item in lsthsndt
                                  select new TelsaRix.Schema.Models.GSTR1.HSNsummaryJs()
{ num = 0, hsn_sc = Item.HSNCode.ToString(), uqc = Item.UQC, qty = Convert.ToDecimal(Item.TotalQuantity), val = Convert.ToDecimal(Item.TotalValue),
  txval = Convert.ToDecimal(Item.TaxableValue), iamt = Convert.ToDecimal(Item.IGST), camt = Convert.ToDecimal(Item.CGST), samt = Convert.ToDecimal(Item.SGST),
  csamt = Convert.ToDecimal(Item.Cess), desc = Item.Description, hsn_rt = 0 }).ToList();
                    }
                }
                #endregion

                #region "NIL Invoices"
                List<TelsaRix.Schema.Models.GSTR1.NILJs> lstNIL = new List<TelsaRix.Schema.Models.GSTR1.NILJs>();
                // Count is read directly, so a null lstExempInvoicesJs throws and the method
                // returns an empty string.
                if (lstExempInvoicesJs.Count > 0)
                {
                    List<B2BB2CEXPInvoices> lsnilinv = lstExempInvoicesJs.ToList();
                    List<B2BB2CEXPInvoices> lstMerge = new List<B2BB2CEXPInvoices>();
                    // Invoices typed "UQDI" or "URTDI" are taken whole into lstMerge.
                    List<B2BB2CEXPInvoices> lsnilinv1 = (lsnilinv.Where(i => i.b_s_typ == "UQDI" || i.b_s_typ == "URTDI")).ToList();
                    lstMerge = (lstMerge.Concat(lsnilinv1)).ToList();
                    // Except removes those invoices from the remaining list, so the "DI" test on
                    // the next step only looks at the rest.
                    lsnilinv = (lsnilinv.Except(lsnilinv1)).ToList();
                    // Of the remaining invoices, any with a detail line typed "DI" is also added
                    // to lstMerge.
                    lstMerge = (lstMerge.Concat((from Item in lsnilinv where Item.lstB2BB2CEXPInvoiceItemsDetails.Any(p => p.b_s_typ == "DI") select Item).ToList())).ToList();
                    
                    // When nothing was merged, no NIL rows are built and lstNIL goes to the upload
                    // empty.
                    if (lstMerge.Count > 0)
                    {
                        DradeVel.DataStructs.ExcelEXEMP ExportCreation = new ExcelEXEMP();
                        DradeVel.DataStructs.ExcelEXEMP ExportCreationfinal = new ExcelEXEMP();   
                        DradeVel.DataStructs.ExcelEXEMPDetails IntraStateRegistered = new ExcelEXEMPDetails();
                        DradeVel.DataStructs.ExcelEXEMPDetails IntraStateUnRegistered = new ExcelEXEMPDetails();
                        DradeVel.DataStructs.ExcelEXEMPDetails InterStateRegistered = new ExcelEXEMPDetails();
                        DradeVel.DataStructs.ExcelEXEMPDetails InterStateUnRegistered = new ExcelEXEMPDetails();

                        // For each UQDI invoice, and then for each URTDI invoice, the amount is
                        // the sum of its lines' txval. An INTRAB2B invoice also adds camt + samt,
                        // and an INTRAB2C invoice also adds iamt. The lstDVGST NilRated totals for
                        // UQDI and URTDI are then subtracted. For example, one UQDI INTRAB2B
                        // invoice with txval 1000, camt 90 and samt 90 gives 1180; less a lstDVGST
                        // NilRated of 200, this leaves 980.
                        IntraStateRegistered.NilRated = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval))) 
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval))) 
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.NilRated) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.NilRated));
                        // Same sum over the UQDI and URTDI invoices in lstMerge, but the lstDVGST
                        // deduction comes from Exempted.
                        IntraStateRegistered.Exempted = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.Exempted) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.Exempted));
                        // Same sum again, with the lstDVGST deduction taken from NonGST.
                        IntraStateRegistered.NonGST = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.NonGST) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.NonGST));

                        // Uses the expression of the IntraStateRegistered block, with the lstDVGST
                        // deduction taken from NilRated, Exempted and NonGST in turn.
                        IntraStateUnRegistered.NilRated = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.NilRated) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.NilRated));
                        IntraStateUnRegistered.Exempted = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.Exempted) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.Exempted));
                        IntraStateUnRegistered.NonGST = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.NonGST) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.NonGST));

                        // Built with the same UQDI and URTDI sums and lstDVGST deductions as the
                        // intra-state blocks.
                        InterStateRegistered.NilRated = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.NilRated) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.NilRated));
                        InterStateRegistered.Exempted = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.Exempted) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.Exempted));
                        InterStateRegistered.NonGST = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.NonGST) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.NonGST));

                        // Built with the same UQDI and URTDI sums and lstDVGST deductions as the
                        // blocks above.
                        InterStateUnRegistered.NilRated = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.NilRated) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.NilRated));
                        InterStateUnRegistered.Exempted = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.Exempted) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.Exempted));
                        InterStateUnRegistered.NonGST = Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "UQDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            + Convert.ToDouble(lstMerge.Where(i => (i.b_s_typ == "URTDI")).Sum(r => ((r.lstB2BB2CEXPInvoiceItemsDetails.Sum(x => Convert.ToDouble(x.txval)))
                            + ((r.sply_ty == "INTRAB2B") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.camt) + Convert.ToDouble(z.samt)))
                            : ((r.sply_ty == "INTRAB2C") ? (r.lstB2BB2CEXPInvoiceItemsDetails.Sum(z => Convert.ToDouble(z.iamt))) : 0)))))
                            - Convert.ToDouble(lstDVGST.Where(x => x.b_s_typ == "UQDI").Sum(r => r.NonGST) + lstDVGST.Where(j => j.b_s_typ == "URTDI").Sum(r => r.NonGST));

                        // The four detail objects are attached to one ExcelEXEMP, from which the
                        // four NIL rows are read.
                        ExportCreationfinal.IntraStateRegisteredExemp = IntraStateRegistered;
                        ExportCreationfinal.IntraStateUnRegisteredExemp = IntraStateUnRegistered;
                        ExportCreationfinal.InterStateRegisteredExemp = InterStateRegistered;
                        ExportCreationfinal.InterStateUnRegisteredExemp = InterStateUnRegistered;
                        
                        if (ExportCreationfinal != null)
                        {
                            ExportCreation = ExportCreationfinal;

                            // Four NIL rows are always added, even when every amount is zero.
                            // Their order is inter-state registered "INTRB2B", inter-state
                            // unregistered "INTRB2C", intra-state registered "INTRAB2B" and
                            // intra-state unregistered "INTRAB2C". Each double is converted to
                            // decimal.
                            lstNIL.Add(new TelsaRix.Schema.Models.GSTR1.NILJs() { nil_amt = Convert.ToDecimal(ExportCreation.InterStateRegisteredExemp.NilRated), 
                                expt_amt = Convert.ToDecimal(ExportCreation.InterStateRegisteredExemp.Exempted), ngsup_amt = Convert.ToDecimal(ExportCreation.InterStateRegisteredExemp.NonGST), 
                                sply_ty = "INTRB2B" });

                            lstNIL.Add(new TelsaRix.Schema.Models.GSTR1.NILJs() { nil_amt = Convert.ToDecimal(ExportCreation.InterStateUnRegisteredExemp.NilRated),
                                expt_amt = Convert.ToDecimal(ExportCreation.InterStateUnRegisteredExemp.Exempted), ngsup_amt = Convert.ToDecimal(ExportCreation.InterStateUnRegisteredExemp.NonGST), 
                                sply_ty = "INTRB2C" });

                            lstNIL.Add(new TelsaRix.Schema.Models.GSTR1.NILJs() { nil_amt = Convert.ToDecimal(ExportCreation.IntraStateRegisteredExemp.NilRated),
                                expt_amt = Convert.ToDecimal(ExportCreation.IntraStateRegisteredExemp.Exempted), ngsup_amt = Convert.ToDecimal(ExportCreation.IntraStateRegisteredExemp.NonGST), 
                                sply_ty = "INTRAB2B" });

                            lstNIL.Add(new TelsaRix.Schema.Models.GSTR1.NILJs() { nil_amt = Convert.ToDecimal(ExportCreation.IntraStateUnRegisteredExemp.NilRated),
                                expt_amt = Convert.ToDecimal(ExportCreation.IntraStateUnRegisteredExemp.Exempted), ngsup_amt = Convert.ToDecimal(ExportCreation.IntraStateUnRegisteredExemp.NonGST), 
                                sply_ty = "INTRAB2C" });
                        }
                    }
                }
                #endregion                                

                #region "DOCS Invoices"
                // Document rows whose To is an empty string are left out. The remaining rows are
                // handled one transaction type at a time.
                List<VoucherDocs> lstVD = (from Item in lstVoucherDocsJs where Item.To != "" select Item).ToList();
                List<DradeVel.DataStructs.ExcelDocs> lstDocs = new List<ExcelDocs>();
                if (lstVD.Count > 0)
                {
                    // Each distinct TransTypeID gets its own pass, in the order the types first
                    // appear.
                    List<int> lstTemp = lstVD.Select(x => x.TransTypeID).Distinct().ToList();
                    for (int i = 0; i < lstTemp.Count; i++)
                    {
                        List<VoucherDocs> lstVoucherPrefix = new List<VoucherDocs>();
                        List<string> lstVoucherUniquePrefix = new List<string>();
                        // All rows of the current type, including those without a voucher number.
                        // The prefix pass below reads this list.
                        List<VoucherDocs> lst = (from Item in lstVD where Item.TransTypeID == lstTemp[i] select Item).ToList();
                        // Rows without a voucher number are dropped. The stable sort by SrNo keeps
                        // the input order among rows with the same SrNo.
                        List<VoucherDocs> lstValidVouchers = (from deep in lst where deep.VoucherNo != "" select deep).ToList().OrderBy(deep => deep.SrNo).ToList(); ;
                        if (lstValidVouchers.Count > 0)
                        {
                            // The nature of the first row in SrNo order decides how the whole type
                            // is reported.
                            if (lstValidVouchers[0].NatureofDocument == "Outward Supply")
                            {
                                // Outward-supply rows with SrNo 1 to 3 form the invoice range, and
                                // rows with SrNo 4 to 5 form the revised-invoice range. Rows with
                                // any other SrNo are not reported in this branch.
                                List<VoucherDocs> lstOutwrdValidVouchers = (from deep in lstValidVouchers where deep.SrNo >= 1 && deep.SrNo <= 3 select deep).ToList().OrderBy(deep => deep.SrNo).ToList(); ;
                                List<VoucherDocs> lstOutwrdINvValidVouchers =  new List<VoucherDocs>();
                                lstOutwrdINvValidVouchers = (from deep in lstValidVouchers where deep.SrNo >= 4 && deep.SrNo <= 5 select deep).ToList().OrderBy(deep => deep.SrNo).ToList(); ;

                                if (lstOutwrdValidVouchers.Count > 0)
                                {
                                    // From is the first voucher number in SrNo order and To is the
                                    // last. Total counts distinct voucher numbers, and Cancelled
                                    // counts distinct numbers marked "Yes". For example, A1, A2,
                                    // A2 and A3 with A3 cancelled give from A1, to A3, total 3 and
                                    // cancelled 1.
                                    lstDocs.Add(new ExcelDocs { NatureofDocument = "Invoices for outward supply", VoucherNoFrom = lstOutwrdValidVouchers[0].VoucherNo, 
                                        VoucherNoTo = lstOutwrdValidVouchers[lstOutwrdValidVouchers.Count - 1].VoucherNo,
                                        TotalVouchers = ((from Voucherno in lstOutwrdValidVouchers select Voucherno.VoucherNo).Distinct()).Count(),
                                        CancelledVouchers = (lstOutwrdValidVouchers.Where(z => z.Cancelled == "Yes").Select(x => x.VoucherNo).Distinct()).Count()
                                });

                                }

                                if (lstOutwrdINvValidVouchers.Count > 0)
                                {
                                    lstDocs.Add(new ExcelDocs
                                    {
                                        NatureofDocument = "Revised Invoice",
                                        VoucherNoFrom = lstOutwrdINvValidVouchers[0].VoucherNo,
                                        VoucherNoTo = lstOutwrdINvValidVouchers[lstOutwrdINvValidVouchers.Count - 1].VoucherNo,
                                        TotalVouchers = ((from Voucherno in lstOutwrdINvValidVouchers select Voucherno.VoucherNo).Distinct()).Count(),
                                        CancelledVouchers = (lstOutwrdINvValidVouchers.Where(z => z.Cancelled == "Yes").Select(x => x.VoucherNo).Distinct()).Count()
                                    });
                                }
                            }
                            else
                            {
                                string sND = String.Empty;
                                // Rows whose nature is "Advance Tax" are reported as "Receipt
                                // Voucher". Any other nature is used as it stands.
                                if (lstValidVouchers[0].NatureofDocument == "Advance Tax")
                                {
                                    sND = "Receipt Voucher";
                                }
                                else
                                {
                                    sND = lstValidVouchers[0].NatureofDocument;
                                }
                                lstDocs.Add(new ExcelDocs
                                {
                                    NatureofDocument = sND,
                                    VoucherNoFrom = lstValidVouchers[0].VoucherNo,
                                    VoucherNoTo = lstValidVouchers[lstValidVouchers.Count - 1].VoucherNo,
                                    TotalVouchers = ((from Voucherno in lstValidVouchers select Voucherno.VoucherNo).Distinct()).Count(),
                                    CancelledVouchers = (lstValidVouchers.Where(z => z.Cancelled == "Yes").Select(x => x.VoucherNo).Distinct()).Count()
                                });
                            }
                        }

                        // Non-empty voucher numbers of this type, ordered as strings, are scanned
                        // to collect each distinct prefix.
                        var lsttemp1 = (from Item in lst where Item.VoucherNo != "" select Item).ToList().OrderBy(x => x.VoucherNo);
                        for (int k = 0; k < lsttemp1.Count(); k++)
                        {
                            string TempNaturesVouchers = string.Empty;
                            bool bPrefixExists = false;
                            TempNaturesVouchers = string.Empty;
                            string sVN = lsttemp1.ElementAt(k).VoucherNo;
                            // The prefix is whatever GetAlphaNumericPrefix returns for this
                            // voucher number. Null or empty results are ignored.
                            TempNaturesVouchers = GetAlphaNumericPrefix(sVN);

                            if (!string.IsNullOrEmpty(TempNaturesVouchers))
                            {
                                // Together with Any, this loop adds a prefix only if it is not
                                // stored yet. When the list is still empty, the loop body does not
                                // run, so the first prefix found is always added. A prefix shared
                                // by several vouchers is stored once.
                                for (int j = 0; j < lstVoucherUniquePrefix.Count; j++)
                                {
                                    if (lstVoucherUniquePrefix.Any(d => d.Equals(TempNaturesVouchers)))
                                    {
                                        bPrefixExists = true;
                                        break;
                                    }
                                }
                                if (!bPrefixExists)
                                {
                                    lstVoucherUniquePrefix.Add(TempNaturesVouchers);
                                }
                            }
                        }
                        // Each distinct prefix produces its own summary entries. These come in
                        // addition to the per-type summary built above.
                        if (lstVoucherUniquePrefix.Count > 0)
                        {
                            for (int k = 0; k < lstVoucherUniquePrefix.Count; k++)
                            {
                                // Vouchers of this type whose number starts with the prefix,
                                // ordered as strings.
                                List<VoucherDocs> lstTemp1 = (from deep in lst where deep.VoucherNo != "" && deep.VoucherNo.StartsWith(lstVoucherUniquePrefix[k]) select deep).ToList().OrderBy(deep => deep.VoucherNo).ToList().OrderBy(deep => deep.VoucherNo).ToList();
                                if (lstTemp1.Count > 0)
                                {
                                    // Only numbers with the same length as the first one after
                                    // sorting are kept. For example, "INV10" sorts before "INV9"
                                    // because '1' comes before '9', so the length is 5 and "INV9"
                                    // falls out of this range.
                                    lstTemp1 = (from deep in lstTemp1 where deep.VoucherNo.Length == lstTemp1.First().VoucherNo.Length select deep).ToList().OrderBy(deep => deep.VoucherNo).ToList().OrderBy(deep => deep.VoucherNo).ToList();
                                    // The split by SrNo matches the per-type summary, but the
                                    // lists are ordered by voucher number. From and To are
                                    // therefore the lowest and highest numbers in string order.
                                    if (lstTemp1[0].NatureofDocument == "Outward Supply")
                                    {
                                        List<VoucherDocs> lstOutwrdValidVouchers1 = (from deep in lstTemp1 where deep.SrNo >= 1 && deep.SrNo <= 3 select deep).ToList().OrderBy(deep => deep.VoucherNo).ToList(); ;
                                        List<VoucherDocs> lstOutwrdINvValidVouchers1 = new List<VoucherDocs>();
                                        lstOutwrdINvValidVouchers1 = (from deep in lstTemp1 where deep.SrNo >= 4 && deep.SrNo <= 5 select deep).ToList().OrderBy(deep => deep.VoucherNo).ToList(); ;
                                        if (lstOutwrdValidVouchers1.Count > 0)
                                        {
                                            lstDocs.Add(new ExcelDocs
                                            {
                                                NatureofDocument = "Invoices for outward supply",
                                                VoucherNoFrom = lstOutwrdValidVouchers1[0].VoucherNo,
                                                VoucherNoTo = lstOutwrdValidVouchers1[lstOutwrdValidVouchers1.Count - 1].VoucherNo,
                                                TotalVouchers = ((from Voucherno in lstOutwrdValidVouchers1 select Voucherno.VoucherNo).Distinct()).Count(),
                                                CancelledVouchers = (lstOutwrdValidVouchers1.Where(z => z.Cancelled == "Yes").Select(x => x.VoucherNo).Distinct()).Count()
                                            });
                                        }

                                        if (lstOutwrdINvValidVouchers1.Count > 0)
                                        {
                                            lstDocs.Add(new ExcelDocs
                                            {
                                                NatureofDocument = "Revised Invoice",
                                                VoucherNoFrom = lstOutwrdINvValidVouchers1[0].VoucherNo,
                                                VoucherNoTo = lstOutwrdINvValidVouchers1[lstOutwrdINvValidVouchers1.Count - 1].VoucherNo,
                                                TotalVouchers = ((from Voucherno in lstOutwrdINvValidVouchers1 select Voucherno.VoucherNo).Distinct()).Count(),
                                                CancelledVouchers = (lstOutwrdINvValidVouchers1.Where(z => z.Cancelled == "Yes").Select(x => x.VoucherNo).Distinct()).Count()
                                            });
                                        }
                                    }
                                    else
                                    {
                                        string sND = String.Empty;
                                        // As in the per-type summary, "Advance Tax" is relabelled
                                        // "Receipt Voucher" for this prefix range.
                                        if (lstTemp1[0].NatureofDocument == "Advance Tax")
                                        {
                                            sND = "Receipt Voucher";
                                        }
                                        else
                                        {
                                            sND = lstTemp1[0].NatureofDocument;
                                        }
                                        lstDocs.Add(new ExcelDocs
                                        {
                                            NatureofDocument = sND,
                                            VoucherNoFrom = lstTemp1[0].VoucherNo,
                                            VoucherNoTo = lstTemp1[lstTemp1.Count - 1].VoucherNo,
                                            TotalVouchers = ((from Voucherno in lstTemp1 select Voucherno.VoucherNo).Distinct()).Count(),
                                            CancelledVouchers = (lstTemp1.Where(z => z.Cancelled == "Yes").Select(x => x.VoucherNo).Distinct()).Count()

                                        });
                                    }

                                }

                            }
                        }
                    }
                }

                #region GST G2A2LB NatOfDoc & Vouchers
                // Count is read directly, so a null lstDeliveryNotes throws and the method returns
                // an empty string.
                if (lstDeliveryNotes.Count > 0)
                {
                    for (int i = 0; i < lstDeliveryNotes.Count; i++)
                    {
                        // The filter names the header table with the year id from
                        // DradeVel.BL.GetiYearID.iYearID. It adds the voucher type as an equality
                        // test and appends the date condition from GetSEDatesQry. All values are
                        // joined as text.
                        string sSQL = "tCore_Header_" + DradeVel.BL.GetiYearID.iYearID + ".iVoucherType = " + lstDeliveryNotes[i].iVoucherType + " and " + sDateBetweenQry;
                        // One query per delivery-note voucher type, with the company id, 1, the
                        // voucher type and the filter text. Errors come back through strError.
                        List<ExcelDocsCount> lstDN = objBLG1.GetGSTR1ExcelDocsData(iCompId, 1, lstDeliveryNotes[i].iVoucherType, sSQL, ref strError);
                    
                        // A null or empty result adds nothing for this voucher type.
                        if (lstDN != null && lstDN.Count() > 0)
                        {
                            // Rows with a voucher number go into lstDN1, lstDN3 and lstDN4, each
                            // ordered by voucher number. Rows without one go into lstDN2.
                            List<ExcelDocsCount> lstDN1 = (from Item in lstDN where Item.VoucherNo != "" orderby Item.VoucherNo select Item).ToList();
                            List<ExcelDocsCount> lstDN2 = (from Item in lstDN where Item.VoucherNo == "" orderby Item.VoucherNo select Item).ToList();
                            List<ExcelDocsCount> lstDN3 = (from Item in lstDN where Item.VoucherNo != "" orderby Item.VoucherNo select Item).ToList();
                            List<ExcelDocsCount> lstDN4 = (from Item in lstDN where Item.VoucherNo != "" orderby Item.VoucherNo select Item).ToList();

                            if (lstDN1.Count > 0)
                            {
                                // GetVoucherPrefixDocs receives the rows and the nature label
                                // under which they are reported. Its entries are appended to
                                // lstDocs.
                                List<ExcelDocs> lstDNTmp = GetVoucherPrefixDocs(lstDN1, "Delivery Challan for job work");
                                lstDocs = (lstDocs.Concat(lstDNTmp)).ToList();
                            }

                            if (lstDN2.Count > 0)
                            {
                                List<ExcelDocs> lstDNTmp = GetVoucherPrefixDocs(lstDN2, "Delivery Challan for supply on approval");
                                lstDocs = (lstDocs.Concat(lstDNTmp)).ToList();
                            }

                            if (lstDN3.Count > 0)
                            {
                                List<ExcelDocs> lstDNTmp = GetVoucherPrefixDocs(lstDN3, "Delivery Challan in case of liquid gas");
                                lstDocs = (lstDocs.Concat(lstDNTmp)).ToList();
                            }

                            if (lstDN4.Count > 0)
                            {
                                List<ExcelDocs> lstDNTmp = GetVoucherPrefixDocs(lstDN4, "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)");
                                lstDocs = (lstDocs.Concat(lstDNTmp)).ToList();
                            }
                        }
                    }
                }

                // Unlike lstDeliveryNotes, a null lstPurInwardSupply is tolerated and simply adds
                // nothing.
                if (lstPurInwardSupply != null)
                {
                    if (lstPurInwardSupply.Count > 0)
                    {
                        List<ExcelDocs> lstDNTmp = GetVoucherPrefixDocs(lstPurInwardSupply, "Invoices for inward supply from unregistered person");
                        lstDocs = (lstDocs.Concat(lstDNTmp)).ToList();
                    }
                }
                #endregion

                if (lstDocs.Count > 0)
                {
                    // OrderBy on a bool puts false before true, and each later stable OrderBy
                    // becomes the main key. The result: natures not named in the chain come first.
                    // After them come "Invoices for outward supply", "Revised Invoice", "Debit
                    // Note" and the rest, in the order the chain names them. Entries with the same
                    // nature keep their existing order.
                    lstDocs = (lstDocs.OrderBy(x => x.NatureofDocument == "Invoices for outward supply").OrderBy(x => x.NatureofDocument == "Revised Invoice")
                            .OrderBy(x => x.NatureofDocument == "Debit Note").OrderBy(x => x.NatureofDocument == "Credit Note").OrderBy(x => x.NatureofDocument == "Refund Voucher")
                            .OrderBy(x => x.NatureofDocument == "Receipt Voucher").OrderBy(x => x.NatureofDocument == "Revised Receipt voucher").OrderBy(x => x.NatureofDocument == "Invoice for inward supply from unregistered person")
                            .OrderBy(x => x.NatureofDocument == "Delivery Challans for job work").OrderBy(x => x.NatureofDocument == "Delivery Challan for supply on approval")
                            .OrderBy(x => x.NatureofDocument == "Delivery Challan in case of liquid gas").OrderBy(x => x.NatureofDocument == "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)")).ToList();
                }

                List<DOCsJs> docs = new List<DOCsJs>();
                if (lstDocs.Count > 0)
                {                                           
                    // Each ExcelDocs entry is converted to a DOCsJs row by HInfo._NEW.
                    docs = lstDocs.Select(x => HInfo._NEW(x)).ToList();
                    // HInfo.DOC_ISSUE is called only for rows whose from_ and to are both
                    // non-empty.
                    docs.Where(x => (x.from_ != String.Empty && x.to != String.Empty)).ToList().ForEach(x => HInfo.DOC_ISSUE(x));
                    // The stable sort by num keeps the nature order from above among rows with
                    // equal num.
                    docs = docs.OrderBy(x=>x.num).ToList();
                }
                
                #endregion
                #region GSTR1 Json File
                    List<DOCsJs> docsTemp = docs.ToList();
                    string responsereturn = string.Empty;
                    // Each section list is turned into a DataTable by ToDataTable. The tables go
                    // to the upload together with the period, the trimmed month, the preferred
                    // place of supply, the GSTIN and the preferences. responsereturn, strError and
                    // sTransactionlog are passed by ref.
                    string responseresult = UploadGSTR1JsonData(objPrefData,strRetPeriod, sGSTNMonth, iPrefPlaceofSupply, sPrefGSTIN, ToDataTable(lstB2B), ToDataTable(lstEXP), ToDataTable(lstB2CL),
                                                         ToDataTable(lstB2CS), ToDataTable(lstAT), ToDataTable(lstATADJ), ToDataTable(lstCDNR), ToDataTable(lstCDNUR), ToDataTable(lstHSN),
                                                         ToDataTable(lstNIL), ToDataTable(docsTemp), ref responsereturn, ref strError, ref sTransactionlog);
                    // The upload's result is returned unchanged.
                    return responseresult;
                #endregion
            }
            catch (Exception Ex)
            {
                // Only the exception message is written, with a timestamp and the method tag, to
                // Focus8GSTWBL.log. The stack trace is not logged.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [GSTR1W] GetSaveGSTR1JSON : " + Ex.Message);
                // Every failure gives the caller the same empty string. Anything the upload
                // already wrote to sTransactionlog before the exception stays in it.
                return string.Empty;
            }            
        }
        #endregion                        
    }
}
