/*
 * Builds a GSTR2 JSON upload from the rows a user selected in up to eight grids, writes it to a
 * file under the temp path and, for offline runs, saves a status for each selected voucher. One
 * long method walks the sections in a fixed order. Each section calls GetCheckedVnoVTypeBType on a
 * grid and matches the selections against member lists such as lstB2BJs, lstDVGST, lstIMPJs or
 * lstCNJs, by VType and InvNo or by bill number, date and GSTIN. It then writes flag and elg onto
 * the matched member objects in place, groups them by invoice and rate, and maps the groups to the
 * GSTR2 model types. The selections also fill lstDataHsn, lstDataHsnUR and lstjsondata, which
 * steer the later note and HSN sections and the final status save; the ten result lists go as
 * DataTables to objBLG2.UploadGSTR2JsonData, and the returned text is written by
 * objGSTR1OfflineW.CreateJSONFile. The result is the file path on success and otherwise null, an
 * empty string or a message, depending on where the run stopped.
 */
using System;
using DradeVel.DataStructs;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Focus.Common.DataStructs;
using GSTR2 = TelsaRix.Schema.Models.GSTR2;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {
        #region GSTR 2

        /// <summary>
        /// bOffline only decides whether statuses are saved at the end, and sDate is passed
        /// unchanged to UploadGSTR2JsonData. lstmatchdataGrid, lstMismatchdataGrid and lstDNAAGrid
        /// each feed two passes: their B2B rows go into lstp2b and their CDN rows into lstCDNtemp.
        /// lstavilableaccountGrid feeds the B2B rows, lstURDPurchaseGrid the B2CAS rows,
        /// lstimportGrid the IMPG and IMPS rows, lstadvpaymentGrid the AT rows and lstothersGrid
        /// the NIL rows.
        /// </summary>
        public string GenerateJson(bool bOffline, GSTPreferences objPref, List<GSTRReportDataSaving> lstmatchdataGrid,
            List<GSTRReportDataSaving> lstMismatchdataGrid, List<GSTRReportDataSaving> lstDNAAGrid,
            List<GSTRReportDataSaving> lstavilableaccountGrid, List<GSTRReportDataSaving> lstimportGrid,
            List<GSTRReportDataSaving> lstURDPurchaseGrid, List<GSTRReportDataSaving> lstothersGrid,
            List<GSTRReportDataSaving> lstadvpaymentGrid, String sDate)
        {

            // strOfflineFile stays empty until the file name is built, so no return before that
            // point can hand back a path.
            string strJsonData = string.Empty, strOfflineFile = string.Empty;
            // sPrefGSTIN is a member set before the try block; it is passed to the upload builder
            // and becomes part of the output file name.
            sPrefGSTIN = objPref.sGSTIN;
            try
            {
                // Turns true as soon as any section finds at least one member row matching a
                // selection; if it is still false once every section has run, the method returns a
                // message and writes no file.
                bool bJson = false;
                // lstDataHsn gathers the available-account, import and others selections, and
                // lstDataHsnUR the URD purchase and import selections; they later decide which
                // note and HSN rows are taken. lstjsondata gathers the selections whose statuses
                // are saved at the end.
                List<SelectedData> lstjsondata = new List<SelectedData>(), lstDataHsn = new List<SelectedData>(),
                lstDataHsnUR = new List<SelectedData>(),
                lstData = new List<SelectedData>();
                // lstdata1, lstdata2 and lstdata3 hold the match, mismatch and DNAA selections;
                // their B2B rows are removed in the first passes and their CDN rows in the later
                // CDNR blocks.
                List<SelectedData> lstdata1 = new List<SelectedData>();
                List<SelectedData> lstdata2 = new List<SelectedData>();
                List<SelectedData> lstdata3 = new List<SelectedData>();
                // Holds this call's B2B rows from the available-account grid before they are
                // appended to the member list lstp2b.
                List<GSTR2.B2BG2Js> lstPASd = new List<GSTR2.B2BG2Js>();


                /**************** B2B *******************/
                lstData = GetCheckedVnoVTypeBType(lstavilableaccountGrid);
                // A null selection list ends the run with null. The same check follows the match,
                // mismatch, DNAA, URD and import grids, so a null from a later grid returns after
                // earlier passes have already written flag and elg onto member objects and
                // appended to lstp2b.
                if (lstData == null)
                    return null;

                // The available-account selections join lstDataHsn even when none of them matches
                // lstB2BJs, so they still steer the CDNR own-note pass and the HSN summary.
                lstDataHsn = lstDataHsn.Concat(lstData).ToList();

                if (lstData != null && lstData.Count > 0)
                {
                    // Only lstB2BJs rows whose VType and InvNo both equal those of a selected row
                    // are taken; the selections join lstjsondata only when at least one such row
                    // exists.
                    var lstOnlineB2B = lstB2BJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                    if (lstOnlineB2B.Count() > 0)
                    {
                        bJson = true;

                        lstjsondata = lstjsondata.Concat(lstData).ToList();

                        List<B2BIMPRCMInvoices> lstB2BPATemp = new List<B2BIMPRCMInvoices>();
                        // Each matched row takes the Status of the first selected row with the
                        // same VType and InvNo. The index cannot fail, because the row was kept
                        // for having such a match. The flag is stored on the lstB2BJs object
                        // itself.
                        lstOnlineB2B.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);
                        // One entry per distinct InvNo and VType pair, used only to find the first
                        // row of each invoice.
                        lstB2BPATemp = lstOnlineB2B.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BIMPRCMInvoices
                        { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();
                        // iVType is set to 0 and never changed, so the inner loop calls
                        // Eligibility for the first row of each invoice and then breaks; the other
                        // rows of that invoice keep whatever elg they already had until the run
                        // copy below.
                        int iVType = 0;
                        foreach (var item in lstB2BPATemp)
                        {
                            iVType = 0;
                            var obj = lstOnlineB2B.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                            foreach (var item1 in obj)
                            {
                                if (iVType == 0)
                                {
                                    // Eligibility is worked out from ProdType, ProdCategory and
                                    // TypeofPurchase of that first row only.
                                    item1.elg = objBLG2.Eligibility(item1.ProdType, item1.ProdCategory, item1.TypeofPurchase);
                                }
                                break;
                            }
                        }
                        // Walks lstOnlineB2B in list order and copies the elg of the first row of
                        // each run of consecutive rows sharing VType and InvNo onto the rest of
                        // that run. Runs follow list order, not grouping: with rows A1, A2, B1, A3
                        // for invoices A and B, A2 takes the elg of A1, while A3 starts a new run
                        // and keeps its own. With the starting values 0 and empty, a first row
                        // with VType 0 and an empty InvNo counts as a continuation and gets an
                        // empty elg.
                        int int_VType = 0;
                        string stInvNo = string.Empty, ProductCategory1 = string.Empty;
                        foreach (var o in lstOnlineB2B)
                        {
                            if ((int_VType) == o.VType && stInvNo == o.InvNo)
                            {
                                o.elg = ProductCategory1;
                            }
                            else
                            {
                                int_VType = o.VType;
                                stInvNo = o.InvNo;
                                ProductCategory1 = string.Empty;
                                ProductCategory1 = o.elg;
                            }
                        }

                        lstOnlineB2B.ForEach(x =>
                        {
                            // A place of supply longer than two characters after trimming is cut
                            // to its first two, so "07-Name" becomes "07"; blank or shorter values
                            // are left as they are.
                            if (!string.IsNullOrWhiteSpace(x.PlaceofSupply) && x.PlaceofSupply.Trim().Length > 2)
                            {
                                x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                            }
                            // TypeofTaxpayers 8 or 14 together with ProdCategory Normal, Capital
                            // Goods or Reverse Charge gives SEWOP at rate 0 and SEWP at any other
                            // rate; every other row gets R. For example, type 14, Normal, rate 18
                            // gives SEWP, and type 1 with any category gives R. The category tests
                            // are exact and case-sensitive.
                            if ((x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)
                                && ((x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods") || x.ProdCategory == "Reverse Charge"))
                            {
                                if (x.Rate == 0)
                                    x.InvType = "SEWOP";
                                else
                                    x.InvType = "SEWP";
                            }
                            else
                                x.InvType = "R";
                        });

                        // Rows that share invoice number, rate, GSTIN, date, place of supply,
                        // reverse charge, invoice type, invoice value and elg become one row with
                        // summed taxable value and taxes. An invoice with lines at rate 18 worth
                        // 100 and 50 and one line at rate 5 worth 20 yields two rows: rate 18 with
                        // 150 and rate 5 with 20. VType is not in the key, so equal keys from
                        // different voucher types merge.
                        var lstgrpGSTIN = lstOnlineB2B.GroupBy(x => new { x.InvNo, x.Rate, x.GSTIN, x.InvDate, x.PlaceofSupply, x.ReverseCharge, x.InvType, x.InvValue, x.elg }).Select(y => new B2BIMPRCMInvoices
                        {
                            GSTIN = y.Key.GSTIN,
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            InvValue = y.Key.InvValue,
                            PlaceofSupply = y.Key.PlaceofSupply,
                            ReverseCharge = y.Key.ReverseCharge,
                            InvType = y.Key.InvType,
                            Rate = Convert.ToDouble(y.Key.Rate),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGSTAmount = y.Sum(z => z.CGSTAmount),
                            SGSTAmount = y.Sum(z => z.SGSTAmount),
                            IGSTAmount = y.Sum(z => z.IGSTAmount),
                            Cess = y.Sum(z => z.Cess),
                            elg = y.Key.elg
                        }).ToList();

                        // Maps each group to the model and converts the double amounts to decimal;
                        // flag and chksum are not filled in these rows, unlike the rows built from
                        // lstDVGST.
                        lstPASd = lstgrpGSTIN.Select(x => new GSTR2.B2BG2Js
                        {
                            ctin = x.GSTIN,
                            inum = x.InvNo,
                            idt = x.InvDate,
                            val = Convert.ToDecimal(x.InvValue),
                            pos = x.PlaceofSupply,
                            rchrg = x.ReverseCharge,
                            inv_typ = x.InvType,
                            rt = Convert.ToDecimal(x.Rate),
                            txval = Convert.ToDecimal(x.TaxableValue),
                            camt = Convert.ToDecimal(x.CGSTAmount),
                            samt = Convert.ToDecimal(x.SGSTAmount),
                            iamt = Convert.ToDecimal(x.IGSTAmount),
                            csamt = Convert.ToDecimal(x.Cess),
                            elg = x.elg

                        }).ToList();

                        // lstp2b is a member list that this method appends to rather than
                        // replaces, so anything already in it when the call starts is carried into
                        // the upload.
                        lstPASd = lstPASd.OrderBy(x => x.ctin).ToList();
                        lstp2b = lstp2b.Concat(lstPASd).ToList();
                    }
                }


                /**************** B2BA *******************/

                lstdata1 = GetCheckedVnoVTypeBType(lstmatchdataGrid);
                if (lstdata1 == null)
                    return null;

                // Only rows whose BusinessType is exactly B2B are taken here; the CDN rows stay in
                // lstdata1 for the later CDNR block.
                lstData = lstdata1.Where(x => x.BusinessType == "B2B").ToList();
                // Except also drops duplicate entries of lstdata1, and rows of any BusinessType
                // other than B2B or CDN remain in it without further use.
                lstdata1 = lstdata1.Except(lstData).ToList();

                if (lstData != null && lstData.Count > 0)
                {
                    // Only the B2B rows of lstDVGST are searched. The selected BillNo and BillDate
                    // are matched against InvNo and InvDate, together with GSTIN; the selection's
                    // own InvNo plays no part in this match.
                    var lstOnlineDataSaving = lstDVGST.Where(z => z.BusinessType == "B2B").Where(x => lstData.Any(y => ((y.BillNo == x.InvNo) && (y.BillDate == x.InvDate) && (x.GSTIN == y.GSTIN)))).ToList();
                    if (lstOnlineDataSaving.Count() > 0)
                    {
                        bJson = true;
                        lstjsondata = lstjsondata.Concat(lstData).ToList();
                        List<GSTR2.B2BG2Js> lstB2B = new List<GSTR2.B2BG2Js>();
                        // Flag is set on the lstDVGST objects from the first selection that passes
                        // the same three-field match.
                        lstOnlineDataSaving.ForEach(x => x.Flag = lstData.Where(y => ((y.BillNo == x.InvNo) && (y.BillDate == x.InvDate) && (x.GSTIN == y.GSTIN))).ToList()[0].Status);
                        // The key includes chksum and Flag as well as the invoice fields and the
                        // rate, so rows of one invoice that carry different flags or checksums
                        // come out as separate rows. Amounts are summed per key as decimals,
                        // turned into double here and back into decimal in the mapping below.
                        var lstgrpInvNo = lstOnlineDataSaving.GroupBy(x => new { x.GSTIN, x.chksum, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.rchrg, x.pos, x.Document, x.Rate, x.elg }).Select(y => new B2BIMPRCMInvoices
                        {
                            GSTIN = y.Key.GSTIN,
                            chksum = y.Key.chksum,
                            flag = y.Key.Flag,
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            InvValue = Convert.ToDouble(y.Key.InvValue),
                            PlaceofSupply = y.Key.pos,
                            ReverseCharge = y.Key.rchrg,
                            InvType = y.Key.Document,
                            Rate = Convert.ToDouble(y.Key.Rate),
                            TaxableValue = Convert.ToDouble(y.Sum(z => z.TaxableValue)),
                            CGSTAmount = Convert.ToDouble(y.Sum(z => z.CGST)),
                            SGSTAmount = Convert.ToDouble(y.Sum(z => z.SGST)),
                            IGSTAmount = Convert.ToDouble(y.Sum(z => z.IGST)),
                            Cess = Convert.ToDouble(y.Sum(z => z.Cess)),
                            elg = y.Key.elg
                        }).ToList();
                        // Unlike the available-account pass, chksum and flag are copied into the
                        // model rows.
                        lstB2B = lstgrpInvNo.Select(x => new GSTR2.B2BG2Js
                        {
                            ctin = x.GSTIN,
                            chksum = x.chksum,
                            flag = x.flag,
                            inum = x.InvNo,
                            idt = x.InvDate,
                            val = Convert.ToDecimal(x.InvValue),
                            pos = x.PlaceofSupply,
                            rchrg = x.ReverseCharge,
                            inv_typ = x.InvType,
                            rt = Convert.ToDecimal(x.Rate),
                            txval = Convert.ToDecimal(x.TaxableValue),
                            camt = Convert.ToDecimal(x.CGSTAmount),
                            samt = Convert.ToDecimal(x.SGSTAmount),
                            iamt = Convert.ToDecimal(x.IGSTAmount),
                            csamt = Convert.ToDecimal(x.Cess),
                            elg = x.elg
                        }).ToList();

                        lstB2B = lstB2B.OrderBy(x => x.ctin).ToList();
                        lstp2b = lstp2b.Concat(lstB2B).ToList();
                    }
                }


                /**************** CDNR *******************/

                lstdata2 = GetCheckedVnoVTypeBType(lstMismatchdataGrid);
                if (lstdata2 == null)
                    return null;

                // The mismatch grid is split the same way: its B2B rows are handled now and its
                // CDN rows stay in lstdata2.
                lstData = lstdata2.Where(x => x.BusinessType == "B2B").ToList();
                lstdata2 = lstdata2.Except(lstData).ToList();

                if (lstData != null && lstData.Count > 0)
                {

                    // In this pass the selections join lstjsondata before any lookup, so their
                    // statuses are saved at the end even when no lstDVGST row matches, although
                    // bJson is then left unchanged by this pass.
                    lstjsondata = lstjsondata.Concat(lstData).ToList();
                    // This match uses BillNo and GSTIN only, without a date, so a selection
                    // matches every B2B row of lstDVGST with that number and GSTIN whatever its
                    // date.
                    var lstOnlineDataSaving = lstDVGST.Where(z => z.BusinessType == "B2B").Where(x => lstData.Any(y => ((y.BillNo == x.InvNo) && (x.GSTIN == y.GSTIN)))).ToList();
                    if (lstOnlineDataSaving.Count() > 0)
                    {
                        bJson = true;
                        List<GSTR2.B2BG2Js> lstB2B = new List<GSTR2.B2BG2Js>();
                        // The flag lookup repeats the number and GSTIN match, so when two
                        // selections share both, every matched row takes the Status of the first
                        // of them.
                        lstOnlineDataSaving.ForEach(x => x.Flag = lstData.Where(y => ((y.BillNo == x.InvNo) && (x.GSTIN == y.GSTIN))).ToList()[0].Status);
                        // Grouping and mapping are the same as in the B2BA pass, so different
                        // flags or checksums again split one invoice into several rows.
                        var lstgrpInvNo = lstOnlineDataSaving.GroupBy(x => new { x.GSTIN, x.chksum, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.rchrg, x.pos, x.Document, x.Rate, x.elg })
                            .Select(y => new B2BIMPRCMInvoices
                            {
                                GSTIN = y.Key.GSTIN,
                                chksum = y.Key.chksum,
                                flag = y.Key.Flag,
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = Convert.ToDouble(y.Key.InvValue),
                                PlaceofSupply = y.Key.pos,
                                ReverseCharge = y.Key.rchrg,
                                InvType = y.Key.Document,
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = Convert.ToDouble(y.Sum(z => z.TaxableValue)),
                                CGSTAmount = Convert.ToDouble(y.Sum(z => z.CGST)),
                                SGSTAmount = Convert.ToDouble(y.Sum(z => z.SGST)),
                                IGSTAmount = Convert.ToDouble(y.Sum(z => z.IGST)),
                                Cess = Convert.ToDouble(y.Sum(z => z.Cess)),
                                elg = y.Key.elg
                            }).ToList();
                        lstB2B = lstgrpInvNo.Select(x => new GSTR2.B2BG2Js
                        {
                            ctin = x.GSTIN,
                            chksum = x.chksum,
                            flag = x.flag,
                            inum = x.InvNo,
                            idt = x.InvDate,
                            val = Convert.ToDecimal(x.InvValue),
                            pos = x.PlaceofSupply,
                            rchrg = x.ReverseCharge,
                            inv_typ = x.InvType,
                            rt = Convert.ToDecimal(x.Rate),
                            txval = Convert.ToDecimal(x.TaxableValue),
                            camt = Convert.ToDecimal(x.CGSTAmount),
                            samt = Convert.ToDecimal(x.SGSTAmount),
                            iamt = Convert.ToDecimal(x.IGSTAmount),
                            csamt = Convert.ToDecimal(x.Cess),
                            elg = x.elg
                        }).ToList();

                        lstB2B = lstB2B.OrderBy(x => x.ctin).ToList();
                        lstp2b = lstp2b.Concat(lstB2B).ToList();
                    }
                }

                /**************** DNAA *******************/

                lstdata3 = GetCheckedVnoVTypeBType(lstDNAAGrid);
                if (lstdata3 == null)
                    return null;

                // DNAA selections with BusinessType B2B are handled here; the CDN ones are handled
                // later.
                lstData = lstdata3.Where(x => x.BusinessType == "B2B").ToList();
                lstdata3 = lstdata3.Except(lstData).ToList();

                if (lstData != null && lstData.Count > 0)
                {
                    // Unlike the two passes above, this lookup covers every lstDVGST row whatever
                    // its BusinessType, matching the selection's InvNo, InvDate and GSTIN.
                    var lstOnlineDataSaving = lstDVGST.Where(x => lstData.Any(y => ((y.InvNo == x.InvNo) && (y.InvDate == x.InvDate) && (x.GSTIN == y.GSTIN)))).ToList();
                    if (lstOnlineDataSaving.Count() > 0)
                    {
                        // The selections of this pass are not added to lstjsondata, so this pass
                        // saves no status for them.
                        bJson = true;
                        List<GSTR2.B2BG2Js> lstB2B = new List<GSTR2.B2BG2Js>();
                        lstOnlineDataSaving.ForEach(x => x.Flag = lstData.Where(y => ((y.InvNo == x.InvNo) && (y.InvDate == x.InvDate) && (x.GSTIN == y.GSTIN))).ToList()[0].Status);
                        var lstgrpInvNo = lstOnlineDataSaving.GroupBy(x => new { x.GSTIN, x.chksum, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.rchrg, x.pos, x.Document, x.Rate, x.elg }).Select(y => new B2BIMPRCMInvoices
                        {
                            GSTIN = y.Key.GSTIN,
                            chksum = y.Key.chksum,
                            flag = y.Key.Flag,
                            InvNo = y.Key.InvNo,
                            InvDate = y.Key.InvDate,
                            InvValue = Convert.ToDouble(y.Key.InvValue),
                            PlaceofSupply = y.Key.pos,
                            ReverseCharge = y.Key.rchrg,
                            InvType = y.Key.Document,
                            Rate = Convert.ToDouble(y.Key.Rate),
                            TaxableValue = Convert.ToDouble(y.Sum(z => z.TaxableValue)),
                            CGSTAmount = Convert.ToDouble(y.Sum(z => z.CGST)),
                            SGSTAmount = Convert.ToDouble(y.Sum(z => z.SGST)),
                            IGSTAmount = Convert.ToDouble(y.Sum(z => z.IGST)),
                            Cess = Convert.ToDouble(y.Sum(z => z.Cess)),
                            elg = y.Key.elg
                        }).ToList();
                        lstB2B = lstgrpInvNo.Select(x => new GSTR2.B2BG2Js
                        {
                            ctin = x.GSTIN,
                            chksum = x.chksum,
                            flag = x.flag,
                            inum = x.InvNo,
                            idt = x.InvDate,
                            val = Convert.ToDecimal(x.InvValue),
                            pos = x.PlaceofSupply,
                            rchrg = x.ReverseCharge,
                            inv_typ = x.InvType,
                            rt = Convert.ToDecimal(x.Rate),
                            txval = Convert.ToDecimal(x.TaxableValue),
                            camt = Convert.ToDecimal(x.CGSTAmount),
                            samt = Convert.ToDecimal(x.SGSTAmount),
                            iamt = Convert.ToDecimal(x.IGSTAmount),
                            csamt = Convert.ToDecimal(x.Cess),
                            elg = x.elg
                        }).ToList();

                        lstB2B = lstB2B.OrderBy(x => x.ctin).ToList();
                        lstp2b = lstp2b.Concat(lstB2B).ToList();
                    }
                }
                // Orders the whole of lstp2b by ctin once all four passes have appended. OrderBy
                // keeps equal keys in their existing order, so the rows of one ctin stay in the
                // order their passes added them.
                lstp2b = lstp2b.OrderBy(x => x.ctin).ToList();

                // Stays empty unless the URD purchase grid has selections that match
                // lstSelfInvoicesJs.
                List<GSTR2.B2BG2Js> lstB2CSBtemp = new List<GSTR2.B2BG2Js>();

                /**************** B2CAS *******************/

                lstData = GetCheckedVnoVTypeBType(lstURDPurchaseGrid);
                if (lstData == null)
                    return null;

                // URD selections join lstDataHsnUR whether or not they match, which steers the
                // CDNUR pass and the HSN gathering below.
                lstDataHsnUR = lstDataHsnUR.Concat(lstData).ToList();

                if (lstData != null && lstData.Count > 0)
                {
                    // The selected rows are taken into a local list, so lstSelfInvoicesJs keeps
                    // every row for any later use on this object.
                    var lstValidSelf = lstSelfInvoicesJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                    if (lstValidSelf.Count() > 0)
                    {
                        lstjsondata = lstjsondata.Concat(lstData).ToList();
                        bJson = true;

                        // Each matched row takes the Status of its first matching selection, and
                        // elg is set to ip on every row before grouping, so elg never splits these
                        // groups.
                        lstValidSelf.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);
                        lstValidSelf.ForEach(x => x.elg = "ip");

                        // Groups by invoice number, date, value and rate. The place of supply is
                        // the preference value padded to two characters, so 7 becomes "07" and 27
                        // stays "27", and sply_ty is fixed to INTRA. Only taxable value, CGST and
                        // SGST are summed.
                        var lstgrpInvNoB2CSB = lstValidSelf.GroupBy(x => new { x.InvNo, x.InvDate, x.InvValue, x.Rate, x.elg })
                            .Select(y => new SelfInvoices
                            {
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = y.Key.InvValue,
                                PlaceofSupply = (iPrefPlaceofSupply.ToString().Length == 2) ? iPrefPlaceofSupply.ToString() : "0" + iPrefPlaceofSupply.ToString(),
                                sply_ty = "INTRA",
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = y.Sum(z => z.TaxableValue),
                                CGSTAmount = y.Sum(z => z.CGSTAmount),
                                SGSTAmount = y.Sum(z => z.SGSTAmount),
                                elg = y.Key.elg
                            }).ToList();
                        // These rows carry no ctin, flag or IGST, and reach the upload as a table
                        // of their own rather than through lstp2b.
                        lstB2CSBtemp = lstgrpInvNoB2CSB.Select(x => new GSTR2.B2BG2Js
                        {
                            inum = x.InvNo,
                            idt = x.InvDate,
                            val = Convert.ToDecimal(x.InvValue),
                            pos = x.PlaceofSupply,
                            sply_ty = x.sply_ty,
                            rt = Convert.ToDecimal(x.Rate),
                            txval = Convert.ToDecimal(x.TaxableValue),
                            camt = Convert.ToDecimal(x.CGSTAmount),
                            samt = Convert.ToDecimal(x.SGSTAmount),
                            elg = x.elg
                        }).ToList();

                    }

                }

                /**************** IMPG *******************/
                List<GSTR2.IMPGG2Js> lstIMPGtemp = new List<GSTR2.IMPGG2Js>(); List<GSTR2.IMPSG2Js> lstIMPStemp = new List<GSTR2.IMPSG2Js>();

                lstData = GetCheckedVnoVTypeBType(lstimportGrid);
                if (lstData == null)
                    return null;

                // Import selections join both lstDataHsn and lstDataHsnUR, so they count in the
                // CDNR own-note pass, the CDNUR pass and both HSN gathering steps.
                lstDataHsn = lstDataHsn.Concat(lstData).ToList();
                lstDataHsnUR = lstDataHsnUR.Concat(lstData).ToList();

                if (lstData != null && lstData.Count > 0)
                {
                    var lstOnlineImport = new List<B2BIMPRCMInvoices>();
                    // lstIMPJs rows are matched on VType and InvNo; the selections join
                    // lstjsondata only when at least one row matches.
                    lstOnlineImport = lstIMPJs.Where(x =>
                            lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                    if (lstOnlineImport.Count > 0)
                    {
                        bJson = true;
                        lstjsondata = lstjsondata.Concat(lstData).ToList();
                        lstOnlineImport.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);
                        // Rows are split on ProdType: exactly Goods goes to IMPG and exactly
                        // Service goes to IMPS. Rows with any other ProdType are matched and
                        // flagged but appear in neither output.
                        List<B2BIMPRCMInvoices> lstIMPG = lstOnlineImport.Where(x => x.ProdType == "Goods").ToList();
                        List<B2BIMPRCMInvoices> lstIMPS = lstOnlineImport.Where(x => x.ProdType == "Service").ToList();
                        if (lstIMPG.Count() > 0)
                        {
                            // The same first-row eligibility and run copy as in the B2B pass are
                            // applied to the goods rows alone, so runs are judged in lstIMPG
                            // order.
                            var lstB2BPATemp = lstIMPG.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BIMPRCMInvoices
                            { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();
                            int iVType = 0;
                            foreach (var item in lstB2BPATemp)
                            {
                                iVType = 0;
                                var obj = lstIMPG.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                                foreach (var item1 in obj)
                                {
                                    if (iVType == 0)
                                    {
                                        item1.elg = objBLG2.Eligibility(item1.ProdType, item1.ProdCategory, item1.TypeofPurchase);
                                    }
                                    break;
                                }
                            }
                            int int_VType = 0;
                            string stInvNo = string.Empty, ProductCategory1 = string.Empty;
                            foreach (var o in lstIMPG)
                            {
                                if ((int_VType) == o.VType && stInvNo == o.InvNo)
                                {
                                    o.elg = ProductCategory1;
                                }
                                else
                                {
                                    int_VType = o.VType;
                                    stInvNo = o.InvNo;
                                    ProductCategory1 = string.Empty;
                                    ProductCategory1 = o.elg;
                                }
                            }
                            // is_sez is Y for TypeofTaxpayers 8 or 14 and N otherwise, and it is
                            // part of the grouping key below.
                            lstIMPG.ForEach(x => x.is_sez = (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) ? "Y" : "N");

                            // One row per invoice number, date, value, rate, GSTIN, is_sez, port
                            // code and elg, with taxable value, IGST and cess summed; CGST and
                            // SGST are not carried.
                            var lstgrpInvNoIMPG = lstIMPG.GroupBy(x => new { x.InvNo, x.InvDate, x.InvValue, x.Rate, x.GSTIN, x.is_sez, x.port_code, x.elg }).Select(y => new B2BIMPRCMInvoices
                            {
                                GSTIN = y.Key.GSTIN,
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = y.Key.InvValue,
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = y.Sum(z => z.TaxableValue),
                                IGSTAmount = y.Sum(z => z.IGSTAmount),
                                Cess = y.Sum(z => z.Cess),
                                is_sez = y.Key.is_sez,
                                port_code = y.Key.port_code,
                                elg = y.Key.elg
                            }).ToList();
                            // A null or empty GSTIN becomes an empty stin, and the invoice number,
                            // date and value fill the boe fields.
                            lstIMPGtemp = lstgrpInvNoIMPG.Select(x => new GSTR2.IMPGG2Js
                            {
                                is_sez = x.is_sez,
                                stin = string.IsNullOrEmpty(x.GSTIN) ? "" : x.GSTIN,
                                boe_num = x.InvNo,
                                boe_dt = x.InvDate,
                                boe_val = Convert.ToDecimal(x.InvValue),
                                port_code = x.port_code,
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                iamt = Convert.ToDecimal(x.IGSTAmount),
                                csamt = Convert.ToDecimal(x.Cess),
                                elg = x.elg
                            }).ToList();
                        }
                        if (lstIMPS.Count() > 0)
                        {

                            // Service rows get the same eligibility treatment on their own list.
                            var lstB2BPATemp = lstIMPS.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BIMPRCMInvoices
                            { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();
                            int iVType = 0;
                            foreach (var item in lstB2BPATemp)
                            {
                                iVType = 0;
                                var obj = lstIMPS.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                                foreach (var item1 in obj)
                                {
                                    if (iVType == 0)
                                    {
                                        item1.elg = objBLG2.Eligibility(item1.ProdType, item1.ProdCategory, item1.TypeofPurchase);
                                    }
                                    break;
                                }
                            }
                            int int_VType = 0;
                            string stInvNo = string.Empty, ProductCategory1 = string.Empty;
                            foreach (var o in lstIMPS)
                            {
                                if ((int_VType) == o.VType && stInvNo == o.InvNo)
                                {
                                    o.elg = ProductCategory1;
                                }
                                else
                                {
                                    int_VType = o.VType;
                                    stInvNo = o.InvNo;
                                    ProductCategory1 = string.Empty;
                                    ProductCategory1 = o.elg;
                                }
                            }

                            // Grouped by invoice number, date, value, iPlaceofSupply, rate and
                            // elg, with taxable value, IGST and cess summed.
                            var lstgrpInvNoIMPS = lstIMPS.GroupBy(x => new { x.InvNo, x.InvDate, x.InvValue, x.iPlaceofSupply, x.Rate, x.elg }).Select(y => new B2BIMPRCMInvoices
                            {
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = y.Key.InvValue,
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = y.Sum(z => z.TaxableValue),
                                IGSTAmount = y.Sum(z => z.IGSTAmount),
                                Cess = y.Sum(z => z.Cess),
                                iPlaceofSupply = y.Key.iPlaceofSupply,
                                elg = y.Key.elg
                            }).ToList();
                            // pos is Convert.ToString of iPlaceofSupply with no padding added,
                            // unlike the padded preference value used in the B2CAS rows.
                            lstIMPStemp = lstgrpInvNoIMPS.Select(x => new GSTR2.IMPSG2Js
                            {
                                inum = x.InvNo,
                                idt = x.InvDate,
                                ival = Convert.ToDecimal(x.InvValue),
                                pos = Convert.ToString(x.iPlaceofSupply),
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                iamt = Convert.ToDecimal(x.IGSTAmount),
                                csamt = Convert.ToDecimal(x.Cess),
                                elg = x.elg
                            }).ToList();
                        }
                    }
                }

                //AD refund
                List<GSTR2.APG2Js> lstATtemp = new List<GSTR2.APG2Js>();
                // No null check ends the run here: a null or empty result skips the AT section.
                lstData = GetCheckedVnoVTypeBType(lstadvpaymentGrid);
                if (lstData != null && lstData.Count > 0)
                {
                    var lstOnlineAT = new List<ATADJAT3BInvoices>();
                    // lstAPJs rows match on VType and on the selected InvNo against VoucherNo.
                    lstOnlineAT = lstAPJs.Where(x =>
                            lstData.Any(y => y.VType == x.VType && y.InvNo == x.VoucherNo)).ToList();
                    if (lstOnlineAT.Count() > 0)
                    {
                        bJson = true;
                        lstjsondata = lstjsondata.Concat(lstData).ToList();
                        lstOnlineAT.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.VoucherNo).ToList()[0].Status);
                        // Rows are grouped by place of supply and rate only, so every selected
                        // voucher with the same pair collapses into one row: two vouchers at place
                        // 27 and rate 18 with net amounts 1000 and 500 give one row with adamt
                        // 1500.
                        var lstgrpPoSRt = lstOnlineAT.GroupBy(y => new { y.PlaceofSupply, y.Rate })
                            .Select(y => new ATInvoices
                            {
                                PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                Rate = Convert.ToDouble(y.Key.Rate),
                                NetAmount = y.Sum(z => z.NetAmount),
                                CGSTAmount = y.Sum(z => z.CGSTAmount),
                                SGSTAmount = y.Sum(z => z.SGSTAmount),
                                IGSTAmount = y.Sum(z => z.IGSTAmount),
                                Cess = y.Sum(z => z.Cess)
                            }).ToList();

                        // Rate and amounts are copied without a decimal conversion here.
                        lstATtemp = lstgrpPoSRt.Select(x => new GSTR2.APG2Js
                        {
                            pos = x.PlaceofSupply,
                            rt = x.Rate,
                            adamt = x.NetAmount,
                            camt = x.CGSTAmount,
                            samt = x.SGSTAmount,
                            iamt = x.IGSTAmount,
                            csamt = x.Cess,
                        }).ToList();

                        lstATtemp.ForEach(x =>
                        {
                            // The two-character cut runs after grouping, so place values that
                            // differed only after the second character stay separate rows with the
                            // same pos.
                            if (!string.IsNullOrWhiteSpace(x.pos) && x.pos.Trim().Length > 2)
                            {
                                x.pos = x.pos.Trim().Remove(2);
                            }
                        });
                        lstATtemp.ForEach(x =>
                        {
                            // sply_ty is INTRA when pos equals the preference value as text and
                            // INTER otherwise; with a preference of 27, pos "27" gives INTRA and
                            // pos "29" gives INTER.
                            if (x.pos == iPrefPlaceofSupply.ToString())
                            {
                                x.sply_ty = "INTRA";
                            }
                            else
                            {
                                x.sply_ty = "INTER";
                            }
                        });
                        // Sorted by pos for the upload table.
                        lstATtemp = lstATtemp.OrderBy(x => x.pos).ToList();
                    }
                }

                //AD refund adjusted
                List<GSTR2.APADJG2Js> lstATADJtemp = new List<GSTR2.APADJG2Js>();
                lstData = GetCheckedVnoVTypeBType(new List<GSTRReportDataSaving>());
                if (lstData != null && lstData.Count > 0)
                {
                    var lstOnlineAT = new List<ATADJAT3BInvoices>();
                    lstOnlineAT = lstAPADJJs.Where(x =>
                            lstData.Any(y => y.VType == x.VType && y.InvNo == x.VoucherNo)).ToList();
                    if (lstOnlineAT.Count() > 0)
                    {
                        bJson = true;
                        lstjsondata = lstjsondata.Concat(lstData).ToList();
                        lstOnlineAT.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.VoucherNo).ToList()[0].Status);
                        // Groups the lstAPADJJs matches by place of supply and rate, summing
                        // AdjAmount into adamt along with the taxes, and every value is converted
                        // to decimal for the model.
                        var lstOnlineAT1 = lstOnlineAT.GroupBy(y => new { y.PlaceofSupply, y.Rate })
                            .Select(y => new ATADJInvoices
                            {
                                PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                Rate = Convert.ToDouble(y.Key.Rate),
                                AdjAmount = y.Sum(z => z.AdjAmount),
                                CGSTAmount = y.Sum(z => z.CGSTAmount),
                                SGSTAmount = y.Sum(z => z.SGSTAmount),
                                IGSTAmount = y.Sum(z => z.IGSTAmount),
                                Cess = y.Sum(z => z.Cess)
                            }).ToList();

                        lstATADJtemp = lstOnlineAT1.Select(x => new GSTR2.APADJG2Js
                        {
                            pos = x.PlaceofSupply,
                            rt = Convert.ToDecimal(x.Rate),
                            adamt = Convert.ToDecimal(x.AdjAmount),
                            camt = Convert.ToDecimal(x.CGSTAmount),
                            samt = Convert.ToDecimal(x.SGSTAmount),
                            iamt = Convert.ToDecimal(x.IGSTAmount),
                            csamt = Convert.ToDecimal(x.Cess)
                        }).ToList();

                        lstATADJtemp.ForEach(x =>
                        {
                            // The same two-character cut and INTRA or INTER choice as for the AT
                            // rows.
                            if (!string.IsNullOrWhiteSpace(x.pos) && x.pos.Trim().Length > 2)
                            {
                                x.pos = x.pos.Trim().Remove(2);
                            }
                        });
                        lstATADJtemp.ForEach(x =>
                        {
                            if (x.pos == iPrefPlaceofSupply.ToString())
                            {
                                x.sply_ty = "INTRA";
                            }
                            else
                            {
                                x.sply_ty = "INTER";
                            }
                        });
                        lstATADJtemp = lstATADJtemp.OrderBy(x => x.pos).ToList();
                    }
                }

                /**************** CDNR *******************/
                List<GSTR2.CDNRG2Js> lstCDNtemp = new List<GSTR2.CDNRG2Js>();
                // The own-note part runs only when lstDataHsn has entries. The passes over the
                // CDN rows of lstdata1, lstdata2 and lstdata3 below run in any case.
                if (lstDataHsn != null && lstDataHsn.Count > 0)
                {
                    // lstCDNCDNRJs collects the B2B documents from lstCNJs and lstDNJs; each
                    // source list is read only when it is non-null and non-empty.
                    List<CDNRCDNURInvoices> lstCDNCDNRJs = new List<CDNRCDNURInvoices>();
                    List<CDNRCDNURInvoices> lstCDNCDNUR = new List<CDNRCDNURInvoices>();
                    if (lstCNJs != null && lstCNJs.Count > 0)
                        lstCDNCDNRJs = lstCDNCDNRJs.Concat(lstCNJs.Where(x => x.Document == "B2B")).ToList();
                    if (lstDNJs != null && lstDNJs.Count > 0)
                        lstCDNCDNRJs = lstCDNCDNRJs.Concat(lstDNJs.Where(x => x.Document == "B2B")).ToList();
                    // Only notes whose VType and InvNo match a selection in lstDataHsn stay. At
                    // this point the available-account and import grids decide which notes go in,
                    // because the others grid joins lstDataHsn only later.
                    lstCDNCDNRJs = lstCDNCDNRJs.Where(x => lstDataHsn.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                    if (lstCDNCDNRJs.Count > 0)
                    {
                        bJson = true;
                        // All of lstDataHsn joins lstjsondata, not just the matched entries, so
                        // rows already added by the B2B and import passes appear twice; the status
                        // saves group by VType and InvNo, which folds the repeats.
                        lstjsondata = lstjsondata.Concat(lstDataHsn).ToList();
                        lstCDNCDNRJs.ForEach(x => x.flag = lstDataHsn.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);
                        // Only notes with a non-empty GSTIN are kept for CDNR; notes without one
                        // are dropped here.
                        lstCDNCDNUR = lstCDNCDNRJs.Where(x => !string.IsNullOrEmpty(x.GSTIN)).ToList();
                        if (lstCDNCDNUR.Count() > 0)
                        {
                            // The same first-row eligibility and consecutive-run copy as the B2B
                            // pass, over the kept notes in list order.
                            var lstB2BPATemp = lstCDNCDNUR.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BIMPRCMInvoices
                            { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();
                            int iVType = 0;
                            foreach (var item in lstB2BPATemp)
                            {
                                iVType = 0;
                                var obj = lstCDNCDNUR.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                                foreach (var item1 in obj)
                                {
                                    if (iVType == 0)
                                    {
                                        item1.elg = objBLG2.Eligibility(item1.ProdType, item1.ProdCategory, item1.TypeofPurchase);
                                    }
                                    break;
                                }
                            }
                            int int_VType = 0;
                            string stInvNo = string.Empty, ProductCategory1 = string.Empty;
                            foreach (var o in lstCDNCDNUR)
                            {
                                if ((int_VType) == o.VType && stInvNo == o.InvNo)
                                {
                                    o.elg = ProductCategory1;
                                }
                                else
                                {
                                    int_VType = o.VType;
                                    stInvNo = o.InvNo;
                                    ProductCategory1 = string.Empty;
                                    ProductCategory1 = o.elg;
                                }
                            }

                            // The key holds note number, rate, date, place of supply, GSTIN, note
                            // type, value, the adjusted invoice number and date, reason, PreGST
                            // and elg. DocType is trimmed only in the result, so "C " and "C" form
                            // two groups that both come out as "C".
                            var lstgrpInvNoCDNr = lstCDNCDNUR.GroupBy(x => new { x.InvNo, x.Rate, x.InvDate, x.PlaceofSupply, x.GSTIN, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.elg }).Select(y => new CDNRCDNURInvoices
                            {
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = y.Key.InvValue,
                                PlaceofSupply = y.Key.PlaceofSupply,
                                DocType = y.Key.DocType.Trim(),
                                AdjInvNo = y.Key.AdjInvNo,
                                AdjInvDate = y.Key.AdjInvDate,
                                GSTIN = y.Key.GSTIN,
                                ReasonIssueNote = y.Key.ReasonIssueNote,
                                PreGST = y.Key.PreGST,
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = Convert.ToDouble(y.Sum(z => z.TaxableValue)),
                                CGST = Convert.ToDouble(y.Sum(z => z.CGST)),
                                SGST = Convert.ToDouble(y.Sum(z => z.SGST)),
                                IGST = Convert.ToDouble(y.Sum(z => z.IGST)),
                                Cess = Convert.ToDouble(y.Sum(z => z.Cess)),
                                elg = y.Key.elg
                            }).ToList();
                            // nt_num and nt_dt come from the note's own number and date, while
                            // inum and idt come from the adjusted invoice fields; place of supply,
                            // chksum and flag are not carried.
                            lstCDNtemp = lstgrpInvNoCDNr.Select(x => new GSTR2.CDNRG2Js
                            {
                                ctin = x.GSTIN,
                                nt_num = x.InvNo,
                                nt_dt = x.InvDate,
                                inum = x.AdjInvNo,
                                idt = x.AdjInvDate,
                                rsn = x.ReasonIssueNote,
                                p_gst = x.PreGST,
                                ntty = x.DocType,
                                val = Convert.ToDecimal(x.InvValue),
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                camt = Convert.ToDecimal(x.CGST),
                                samt = Convert.ToDecimal(x.SGST),
                                iamt = Convert.ToDecimal(x.IGST),
                                csamt = Convert.ToDecimal(x.Cess),
                                elg = x.elg
                            }).ToList();

                            // The lstDVGST CDN rows are appended after these, and the whole list
                            // is sorted again at the end.
                            lstCDNtemp = lstCDNtemp.OrderBy(x => x.ctin).ToList();
                        }
                    }
                }

                        // Takes the CDN rows left in lstdata1 by the B2BA pass; afterwards
                        // lstdata1 keeps only rows of other business types.
                        lstData = lstdata1.Where(x => x.BusinessType == "CDN").ToList();
                        lstdata1 = lstdata1.Except(lstData).ToList();

                        if (lstData != null && lstData.Count > 0)
                        {

                            List<GSTR2.CDNRG2Js> lstCDNR = new List<GSTR2.CDNRG2Js>();
                            // Only CDN rows of lstDVGST match, on InvNo, InvDate and GSTIN. The
                            // selections are not added to lstjsondata in this block or in the two
                            // after it.
                            var lstOnlineDataSaving = lstDVGST.Where(z => z.BusinessType == "CDN").Where(x => lstData.Any(y => ((y.InvNo == x.InvNo) && (y.InvDate == x.InvDate) && (x.GSTIN == y.GSTIN)))).ToList();
                            if (lstOnlineDataSaving.Count() > 0)
                            {
                                bJson = true;
                                lstOnlineDataSaving.ForEach(x => x.Flag = lstData.Where(y => ((y.InvNo == x.InvNo) && (y.InvDate == x.InvDate) && (x.GSTIN == y.GSTIN))).ToList()[0].Status);
                                // Groups straight into the model type. chksum, Flag, the note and
                                // adjusted invoice fields, value, document type, rate and elg form
                                // the key, and taxable value and taxes are summed and converted to
                                // decimal; value and rate are used as they are stored in lstDVGST.
                                var lstgrpInvNo = lstOnlineDataSaving.GroupBy(x => new { x.GSTIN, x.chksum, x.Flag, x.InvNo, x.InvDate, x.rsn, x.p_gst, x.inum, x.idt, x.InvValue, x.Document, x.Rate, x.elg }).Select(y => new GSTR2.CDNRG2Js
                                {
                                    ctin = y.Key.GSTIN,
                                    chksum = y.Key.chksum,
                                    flag = y.Key.Flag,
                                    nt_num = y.Key.InvNo,
                                    nt_dt = y.Key.InvDate,
                                    rsn = y.Key.rsn,
                                    p_gst = y.Key.p_gst,
                                    inum = y.Key.inum,
                                    idt = y.Key.idt,
                                    val = y.Key.InvValue,
                                    ntty = y.Key.Document,
                                    rt = y.Key.Rate,
                                    txval = Convert.ToDecimal(y.Sum(z => z.TaxableValue)),
                                    camt = Convert.ToDecimal(y.Sum(z => z.CGST)),
                                    samt = Convert.ToDecimal(y.Sum(z => z.SGST)),
                                    iamt = Convert.ToDecimal(y.Sum(z => z.IGST)),
                                    csamt = Convert.ToDecimal(y.Sum(z => z.Cess)),
                                    elg = y.Key.elg
                                }).ToList();
                                // Each of these blocks sorts by ctin before appending to
                                // lstCDNtemp.
                                lstCDNR = lstgrpInvNo.OrderBy(x => x.ctin).ToList();
                                lstCDNtemp = lstCDNtemp.Concat(lstCDNR).ToList();

                            }
                        }


                        /**************** CDNR *******************/

                        lstData = lstdata2.Where(x => x.BusinessType == "CDN").ToList();
                        // The mismatch grid's CDN rows use the same date-aware match as the other
                        // two CDN blocks, unlike its B2B pass, which ignores the date.
                        lstdata2 = lstdata2.Except(lstData).ToList();

                        if (lstData != null && lstData.Count > 0)
                        {

                            List<GSTR2.CDNRG2Js> lstCDNR = new List<GSTR2.CDNRG2Js>();
                            var lstOnlineDataSaving = lstDVGST.Where(z => z.BusinessType == "CDN").Where(x => lstData.Any(y => ((y.InvNo == x.InvNo) && (y.InvDate == x.InvDate) && (x.GSTIN == y.GSTIN)))).ToList();
                            if (lstOnlineDataSaving.Count() > 0)
                            {
                                bJson = true;
                                lstOnlineDataSaving.ForEach(x => x.Flag = lstData.Where(y => ((y.InvNo == x.InvNo) && (y.InvDate == x.InvDate) && (x.GSTIN == y.GSTIN))).ToList()[0].Status);
                                var lstgrpInvNo = lstOnlineDataSaving.GroupBy(x => new { x.GSTIN, x.chksum, x.Flag, x.InvNo, x.InvDate, x.rsn, x.p_gst, x.inum, x.idt, x.InvValue, x.Document, x.Rate, x.elg }).Select(y => new GSTR2.CDNRG2Js
                                {
                                    ctin = y.Key.GSTIN,
                                    chksum = y.Key.chksum,
                                    flag = y.Key.Flag,
                                    nt_num = y.Key.InvNo,
                                    nt_dt = y.Key.InvDate,
                                    rsn = y.Key.rsn,
                                    p_gst = y.Key.p_gst,
                                    inum = y.Key.inum,
                                    idt = y.Key.idt,
                                    val = y.Key.InvValue,
                                    ntty = y.Key.Document,
                                    rt = y.Key.Rate,
                                    txval = Convert.ToDecimal(y.Sum(z => z.TaxableValue)),
                                    camt = Convert.ToDecimal(y.Sum(z => z.CGST)),
                                    samt = Convert.ToDecimal(y.Sum(z => z.SGST)),
                                    iamt = Convert.ToDecimal(y.Sum(z => z.IGST)),
                                    csamt = Convert.ToDecimal(y.Sum(z => z.Cess)),
                                    elg = y.Key.elg
                                }).ToList();
                                lstCDNR = lstgrpInvNo.OrderBy(x => x.ctin).ToList();
                                lstCDNtemp = lstCDNtemp.Concat(lstCDNR).ToList();

                            }
                        }

                        /**************** CDNR *******************/

                        lstData = lstdata3.Where(x => x.BusinessType == "CDN").ToList();
                        // The DNAA CDN rows; here the lookup is limited to CDN rows of lstDVGST,
                        // unlike the DNAA B2B pass.
                        lstdata3 = lstdata3.Except(lstData).ToList();

                        if (lstData != null && lstData.Count > 0)
                        {

                            List<GSTR2.CDNRG2Js> lstCDNR = new List<GSTR2.CDNRG2Js>();
                            var lstOnlineDataSaving = lstDVGST.Where(z => z.BusinessType == "CDN").Where(x => lstData.Any(y => ((y.InvNo == x.InvNo) && (y.InvDate == x.InvDate) && (x.GSTIN == y.GSTIN)))).ToList();
                            if (lstOnlineDataSaving.Count() > 0)
                            {
                                bJson = true;
                                lstOnlineDataSaving.ForEach(x => x.Flag = lstData.Where(y => ((y.InvNo == x.InvNo) && (y.InvDate == x.InvDate) && (x.GSTIN == y.GSTIN))).ToList()[0].Status);
                                var lstgrpInvNo = lstOnlineDataSaving.GroupBy(x => new { x.GSTIN, x.chksum, x.Flag, x.InvNo, x.InvDate, x.rsn, x.p_gst, x.inum, x.idt, x.InvValue, x.Document, x.Rate, x.elg }).Select(y => new GSTR2.CDNRG2Js
                                {
                                    ctin = y.Key.GSTIN,
                                    chksum = y.Key.chksum,
                                    flag = y.Key.Flag,
                                    nt_num = y.Key.InvNo,
                                    nt_dt = y.Key.InvDate,
                                    rsn = y.Key.rsn,
                                    p_gst = y.Key.p_gst,
                                    inum = y.Key.inum,
                                    idt = y.Key.idt,
                                    val = y.Key.InvValue,
                                    ntty = y.Key.Document,
                                    rt = y.Key.Rate,
                                    txval = Convert.ToDecimal(y.Sum(z => z.TaxableValue)),
                                    camt = Convert.ToDecimal(y.Sum(z => z.CGST)),
                                    samt = Convert.ToDecimal(y.Sum(z => z.SGST)),
                                    iamt = Convert.ToDecimal(y.Sum(z => z.IGST)),
                                    csamt = Convert.ToDecimal(y.Sum(z => z.Cess)),
                                    elg = y.Key.elg
                                }).ToList();
                                lstCDNR = lstgrpInvNo.OrderBy(x => x.ctin).ToList();
                                lstCDNtemp = lstCDNtemp.Concat(lstCDNR).ToList();
                            }
                        }
                        // Final order for the whole CDNR table is ctin, then note type, note
                        // number and note date, so own-note rows and lstDVGST rows are interleaved
                        // by these fields.
                        lstCDNtemp = lstCDNtemp.OrderBy(x => x.ctin).ThenBy(x => x.ntty).ThenBy(x => x.nt_num).ThenBy(x => x.nt_dt).ToList();

                /**************** CDNUR *******************/
                List<GSTR2.CDNURG2Js> lstCDNURtemp = new List<GSTR2.CDNURG2Js>();
                // Runs only when there are URD purchase or import selections.
                if (lstDataHsnUR != null && lstDataHsnUR.Count > 0)
                {
                    // Collects the IMP documents from lstCNJs and lstDNJs and every row of
                    // lstCNURJs and lstDNURJs; each list is read only when non-null and non-empty.
                    List<CDNRCDNURInvoices> cdnurinvoices = new List<CDNRCDNURInvoices>();
                    List<CDNRCDNURInvoices> lstCDNCDNUR = new List<CDNRCDNURInvoices>();
                    if (lstCNJs != null && lstCNJs.Count > 0)
                        cdnurinvoices = cdnurinvoices.Concat(lstCNJs.Where(x => x.Document == "IMP")).ToList();
                    if (lstDNJs != null && lstDNJs.Count > 0)
                        cdnurinvoices = cdnurinvoices.Concat(lstDNJs.Where(x => x.Document == "IMP")).ToList();
                    if (lstCNURJs != null && lstCNURJs.Count > 0)
                        cdnurinvoices = cdnurinvoices.Concat(lstCNURJs).ToList();
                    if (lstDNURJs != null && lstDNURJs.Count > 0)
                        cdnurinvoices = cdnurinvoices.Concat(lstDNURJs).ToList();

                    // Keeps the notes whose VType and InvNo match a URD or import selection.
                    cdnurinvoices = cdnurinvoices.Where(x => lstDataHsnUR.Any(y => y.VType == x.VType
                                    && y.InvNo == x.InvNo)).ToList();

                    if (cdnurinvoices.Count > 0)
                    {
                        bJson = true;

                        // All of lstDataHsnUR joins lstjsondata, including selections that matched
                        // no note.
                        lstjsondata = lstjsondata.Concat(lstDataHsnUR).ToList();

                        // Each note takes the Status of its first matching selection; the note was
                        // kept for having one, so the index does not fail.
                        cdnurinvoices.ForEach(x => x.flag = lstDataHsnUR.Where(y => y.VType == x.VType
                                    && y.InvNo == x.InvNo).ToList()[0].Status);
                        lstCDNCDNUR = cdnurinvoices.ToList();
                        if (lstCDNCDNUR.Count() > 0)
                        {
                            // The same first-row eligibility and run copy as the other passes,
                            // over the notes in list order.
                            var lstB2BPATemp = lstCDNCDNUR.GroupBy(y => new { y.InvNo, y.VType }).Select(y => new B2BIMPRCMInvoices
                            { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();
                            int iVType = 0;
                            foreach (var item in lstB2BPATemp)
                            {
                                iVType = 0;
                                var obj = lstCDNCDNUR.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                                foreach (var item1 in obj)
                                {
                                    if (iVType == 0)
                                    {
                                        item1.elg = objBLG2.Eligibility(item1.ProdType, item1.ProdCategory, item1.TypeofPurchase);
                                    }
                                    break;
                                }
                            }
                            int int_VType = 0;
                            string stInvNo = string.Empty, ProductCategory1 = string.Empty;
                            foreach (var o in lstCDNCDNUR)
                            {
                                if ((int_VType) == o.VType && stInvNo == o.InvNo)
                                {
                                    o.elg = ProductCategory1;
                                }
                                else
                                {
                                    int_VType = o.VType;
                                    stInvNo = o.InvNo;
                                    ProductCategory1 = string.Empty;
                                    ProductCategory1 = o.elg;
                                }
                            }

                            // URType is part of the key and becomes inv_typ. No GSTIN is in the
                            // key, so notes from different suppliers whose other fields are all
                            // equal merge into one row with summed amounts.
                            var lstgrpInvNo = lstCDNCDNUR.GroupBy(x => new
                            {
                                x.InvNo,
                                x.Rate,
                                x.InvDate,
                                x.PlaceofSupply,
                                x.URType,
                                x.DocType,
                                x.InvValue,
                                x.AdjInvNo,
                                x.AdjInvDate,
                                x.ReasonIssueNote,
                                x.PreGST,
                                x.elg
                            }).Select(y => new CDNRCDNURInvoices
                            {
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = y.Key.InvValue,
                                PlaceofSupply = y.Key.PlaceofSupply,
                                DocType = y.Key.DocType,
                                AdjInvNo = y.Key.AdjInvNo,
                                AdjInvDate = y.Key.AdjInvDate,
                                inv_typ = y.Key.URType,
                                ReasonIssueNote = y.Key.ReasonIssueNote,
                                PreGST = y.Key.PreGST,
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = Convert.ToDouble(y.Sum(z => z.TaxableValue)),
                                CGST = Convert.ToDouble(y.Sum(z => z.CGST)),
                                SGST = Convert.ToDouble(y.Sum(z => z.SGST)),
                                IGST = Convert.ToDouble(y.Sum(z => z.IGST)),
                                Cess = Convert.ToDouble(y.Sum(z => z.Cess)),
                                elg = y.Key.elg
                            }).ToList();

                            // DocType is copied untrimmed here, unlike in the CDNR own-note rows.
                            lstCDNURtemp = lstgrpInvNo.Select(x => new GSTR2.CDNURG2Js
                            {
                                inv_typ = x.inv_typ,
                                ntty = x.DocType,
                                nt_num = x.InvNo,
                                nt_dt = x.InvDate,
                                inum = x.AdjInvNo,
                                idt = x.AdjInvDate,
                                rsn = x.ReasonIssueNote,
                                val = Convert.ToDecimal(x.InvValue),
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                camt = Convert.ToDecimal(x.CGST),
                                samt = Convert.ToDecimal(x.SGST),
                                iamt = Convert.ToDecimal(x.IGST),
                                csamt = Convert.ToDecimal(x.Cess),
                                p_gst = x.PreGST,
                                elg = x.elg
                            }).ToList();
                            // Sorted by note type, number and date, as these rows have no ctin.
                            lstCDNURtemp = lstCDNURtemp.OrderBy(x => x.ntty).ThenBy(x => x.nt_num).ThenBy(x => x.nt_dt).ToList();
                        }

                    }
                }

                //NIL
                List<GSTR2.NILG2Js> lstNILtemp = new List<GSTR2.NILG2Js>();

                // The others selections join lstDataHsn here, after the CDNR own-note pass has
                // read it, so they affect only the HSN summary.
                lstData = GetCheckedVnoVTypeBType(lstothersGrid);
                lstDataHsn = lstDataHsn.Concat(lstData).ToList();

                // NIL rows are built only when both the selections and lstNilSuppliesJs are
                // non-empty.
                if (lstData != null && lstData.Count > 0 && lstNilSuppliesJs != null && lstNilSuppliesJs.Count > 0)
                {
                    var lstOnlineNIL = new List<B2BIMPRCMInvoices>();
                    lstOnlineNIL = lstNilSuppliesJs.Where(x =>
                            lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                    if (lstOnlineNIL.Count() > 0)
                    {
                        bJson = true;
                        lstjsondata = lstjsondata.Concat(lstData).ToList();

                        lstOnlineNIL.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);

                        ExcelNil lstExcelNil = new ExcelNil();
                        ExcelNil lstIGSTExcelNil = new ExcelNil();
                        NilDetails StateExcelNil = new NilDetails();
                        NilDetails InterStateExcelNil = new NilDetails();

                        // Rows whose iPlaceofSupply equals the preference value are summed into
                        // StateExcelNil, and all others into InterStateExcelNil. cpddr sums rows
                        // with TypeofTaxpayers 1 whatever their category, while the other three
                        // sums use exact ProdCategory text, so one row can count twice. An
                        // own-place row of type 1, category Nil, taxable 100, and an other-place
                        // row of type 2, category Exempted, 40, give INTRA cpddr 100 and nilsply
                        // 100, and INTR exptdsply 40.
                        StateExcelNil.cpddr = lstOnlineNIL
                        .Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.TypeofTaxpayers == 1)
                        .Sum(x => x.TaxableValue);
                        StateExcelNil.NilRated = lstOnlineNIL
                        .Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.ProdCategory == "Nil")
                        .Sum(x => x.TaxableValue);
                        StateExcelNil.Exempted = lstOnlineNIL
                        .Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.ProdCategory == "Exempted")
                        .Sum(x => x.TaxableValue);
                        StateExcelNil.NonGST = lstOnlineNIL
                        .Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.ProdCategory == "Non-GST")
                        .Sum(x => x.TaxableValue);

                        InterStateExcelNil.cpddr = lstOnlineNIL
                        .Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.TypeofTaxpayers == 1)
                        .Sum(x => x.TaxableValue);
                        InterStateExcelNil.NilRated = lstOnlineNIL
                        .Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.ProdCategory == "Nil")
                        .Sum(x => x.TaxableValue);
                        InterStateExcelNil.Exempted = lstOnlineNIL
                        .Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.ProdCategory == "Exempted")
                        .Sum(x => x.TaxableValue);
                        InterStateExcelNil.NonGST = lstOnlineNIL
                        .Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.ProdCategory == "Non-GST")
                        .Sum(x => x.TaxableValue);

                        lstIGSTExcelNil.IntraStateRegisteredExemp = StateExcelNil;
                        lstIGSTExcelNil.InterStateRegisteredExemp = InterStateExcelNil;

                        if (lstIGSTExcelNil != null)
                        {
                            lstExcelNil = lstIGSTExcelNil;
                            // Two rows are added whenever this block runs: the
                            // InterStateRegisteredExemp sums first with sply_ty INTR, then the
                            // IntraStateRegisteredExemp sums with INTRA, even when every sum is
                            // zero.
                            lstNILtemp.Add(new GSTR2.NILG2Js
                            {
                                cpddr = Convert.ToDecimal(lstExcelNil.InterStateRegisteredExemp.cpddr),
                                nilsply = Convert.ToDecimal(lstExcelNil.InterStateRegisteredExemp.NilRated),
                                exptdsply = Convert.ToDecimal(lstExcelNil.InterStateRegisteredExemp.Exempted),
                                ngsply = Convert.ToDecimal(lstExcelNil.InterStateRegisteredExemp.NonGST),
                                sply_ty = "INTR"
                            });
                            lstNILtemp.Add(new GSTR2.NILG2Js
                            {
                                cpddr = Convert.ToDecimal(lstExcelNil.IntraStateRegisteredExemp.cpddr),
                                nilsply = Convert.ToDecimal(lstExcelNil.IntraStateRegisteredExemp.NilRated),
                                exptdsply = Convert.ToDecimal(lstExcelNil.IntraStateRegisteredExemp.Exempted),
                                ngsply = Convert.ToDecimal(lstExcelNil.IntraStateRegisteredExemp.NonGST),
                                sply_ty = "INTRA"
                            });

                        }
                    }
                }

                /**************** HSN *******************/
                List<GSTR2.HSNsummaryG2Js> lstHSNtemp = new List<GSTR2.HSNsummaryG2Js>();
                // lstHSNExcel holds the HSN rows built from lstHSNTempJs, and lstHSNSalReturnsTemp
                // the lstHSNSalReturnsTempJs rows that are subtracted from them.
                List<G2ExcelHSN> lstHSNExcel = new List<G2ExcelHSN>();
                List<G2ExcelHSN> lstHSNSalReturnsTemp = new List<G2ExcelHSN>();
                if (lstDataHsnUR != null && lstDataHsnUR.Count > 0)
                {
                    // Takes the lstHSNSalReturnsTempJs rows whose VType and InvNo appear in both
                    // lstDataHsnUR and lstDataHsn; the import grid is the only one that feeds both
                    // lists.
                    lstHSNSalReturnsTemp = lstHSNSalReturnsTemp.Concat(lstHSNSalReturnsTempJs.Where(x => lstDataHsnUR.Any(y => y.VType == x.VType && y.InvNo == x.InvNo))
                    .Where(x => lstDataHsn.Any(y => y.VType == x.VType && y.InvNo == x.InvNo))
                    .Select(y => new G2ExcelHSN
                    {
                        HSN = Convert.ToString(y.HSN),
                        Description = y.Description,
                        UQC = Convert.ToString(y.UQC),
                        TotalQuantity = y.TotalQuantity,
                        TotalValue = y.TotalValue,
                        TaxableValue = y.TaxableValue,
                        IGST = y.IGST,
                        CGST = y.CGST,
                        SGST = y.SGST,
                        Cess = y.Cess
                    }).ToList()).ToList();
                }
                // Rows already taken through lstDataHsnUR above are left out here, so an import
                // row is counted once.
                if (lstDataHsn != null && lstDataHsn.Count > 0)
                {
                    lstHSNSalReturnsTemp = lstHSNSalReturnsTemp.Concat(lstHSNSalReturnsTempJs.Where(x => lstDataHsn.Any(y => y.VType == x.VType && y.InvNo == x.InvNo))
                    .Where(x => !lstDataHsnUR.Any(y => y.VType == x.VType && y.InvNo == x.InvNo))
                    .Select(y => new G2ExcelHSN
                    {
                        HSN = Convert.ToString(y.HSN),
                        Description = y.Description,
                        UQC = Convert.ToString(y.UQC),
                        TotalQuantity = y.TotalQuantity,
                        TotalValue = y.TotalValue,
                        TaxableValue = y.TaxableValue,
                        IGST = y.IGST,
                        CGST = y.CGST,
                        SGST = y.SGST,
                        Cess = y.Cess
                    }).ToList()).ToList();
                }
                // HSN output needs both lstDataHsn entries and matched lstHSNTempJs rows. When no
                // lstHSNTempJs row matches, lstHSNExcel stays empty and the rows gathered above do
                // not reach the output.
                if (lstDataHsn != null && lstDataHsn.Count > 0 && lstHSNTempJs != null && lstHSNTempJs.Count > 0)
                {
                    var lstOnlineHSN = lstHSNTempJs.Where(x =>
                            lstDataHsn.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                    if (lstOnlineHSN.Count() > 0)
                    {
                        var lstG2OnlineHSN = lstOnlineHSN.ToList();
                        if (lstG2OnlineHSN.Count > 0)
                        {
                            foreach (var item in lstG2OnlineHSN)
                            {
                                // Product is blanked on the matched lstHSNTempJs objects
                                // themselves, and Description on every gathered row, so both sides
                                // group by HSN and unit alone and their keys can line up for the
                                // subtraction.
                                item.Product = "";
                            }
                            foreach (var item in lstHSNSalReturnsTemp)
                            {
                                item.Description = "";
                            }
                            // One row per HSN and unit, with quantity and amounts summed and
                            // TotalValue rebuilt as taxable value plus IGST, CGST, SGST and cess:
                            // lines with taxable 100 and IGST 18 and taxable 50 and IGST 9 give
                            // TotalValue 177 and taxable 150.
                            lstHSNExcel = lstG2OnlineHSN.GroupBy(x => new { x.HSN, x.Units, x.Product })
                                .Select(y => new G2ExcelHSN
                                {
                                    HSN = Convert.ToString(y.Key.HSN),
                                    Description = y.Key.Product,
                                    UQC = Convert.ToString(y.Key.Units),
                                    TotalQuantity = y.Sum(z => z.Quantity),
                                    TotalValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.IGSTAmount)
                                                    + y.Sum(z => z.CGSTAmount) + y.Sum(z => z.SGSTAmount)
                                                    + y.Sum(z => z.Cess),
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    IGST = y.Sum(z => z.IGSTAmount),
                                    CGST = y.Sum(z => z.CGSTAmount),
                                    SGST = y.Sum(z => z.SGSTAmount),
                                    Cess = y.Sum(z => z.Cess)
                                }).ToList();

                            if (lstHSNSalReturnsTemp.Count > 0)
                            {
                                // Regrouping on the text forms of HSN and UQC merges rows whose
                                // raw HSN or unit values differ but print the same.
                                lstHSNExcel = lstHSNExcel.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                              .Select(y => new G2ExcelHSN
                              {
                                  HSN = y.Key.HSN,
                                  Description = y.Key.Description,
                                  UQC = y.Key.UQC,
                                  TotalQuantity = y.Sum(z => z.TotalQuantity),
                                  TotalValue = y.Sum(z => z.TotalValue),
                                  TaxableValue = y.Sum(z => z.TaxableValue),
                                  IGST = y.Sum(z => z.IGST),
                                  CGST = y.Sum(z => z.CGST),
                                  SGST = y.Sum(z => z.SGST),
                                  Cess = y.Sum(z => z.Cess)
                              }).ToList();

                                // The gathered rows are summed per HSN, unit and blank
                                // description, with TotalValue rebuilt from their own amounts
                                // rather than taken from their stored TotalValue.
                                lstHSNSalReturnsTemp = lstHSNSalReturnsTemp.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                              .Select(y => new G2ExcelHSN
                              {
                                  HSN = Convert.ToString(y.Key.HSN),
                                  Description = Convert.ToString(y.Key.Description),
                                  UQC = Convert.ToString(y.Key.UQC),
                                  TotalQuantity = y.Sum(z => z.TotalQuantity),
                                  TotalValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.IGST)
                                                    + y.Sum(z => z.CGST) + y.Sum(z => z.SGST)
                                                    + y.Sum(z => z.Cess),
                                  TaxableValue = y.Sum(z => z.TaxableValue),
                                  IGST = y.Sum(z => z.IGST),
                                  CGST = y.Sum(z => z.CGST),
                                  SGST = y.Sum(z => z.SGST),
                                  Cess = y.Sum(z => z.Cess)
                              }).ToList();

                                // Each summed row is subtracted field by field from the
                                // lstHSNExcel row with the same HSN, unit and description, so
                                // taxable 150 less 30 leaves 120. A row with no such match is
                                // dropped rather than added, and results turn negative when the
                                // subtracted amounts are larger.
                                for (int i = 0; i < lstHSNSalReturnsTemp.Count; i++)
                                {
                                    var hsn = new List<G2ExcelHSN>();
                                    hsn = lstHSNExcel.Where(x => x.HSN == lstHSNSalReturnsTemp[i].HSN
                                            && x.UQC == lstHSNSalReturnsTemp[i].UQC &&
                                             x.Description == lstHSNSalReturnsTemp[i].Description).ToList();
                                    foreach (var item in hsn)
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

                            // A final regroup puts an apostrophe before each HSN, so "1234"
                            // becomes "'1234".
                            lstHSNExcel = lstHSNExcel.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                              .Select(y => new G2ExcelHSN
                              {
                                  HSN = "'" + Convert.ToString(y.Key.HSN),
                                  Description = y.Key.Description,
                                  UQC = y.Key.UQC,
                                  TotalQuantity = y.Sum(z => z.TotalQuantity),
                                  TotalValue = y.Sum(z => z.TotalValue),
                                  TaxableValue = y.Sum(z => z.TaxableValue),
                                  IGST = y.Sum(z => z.IGST),
                                  CGST = y.Sum(z => z.CGST),
                                  SGST = y.Sum(z => z.SGST),
                                  Cess = y.Sum(z => z.Cess)
                              }).ToList();
                        }
                        else
                        {
                            if (lstHSNSalReturnsTemp.Count > 0)
                            {
                                lstHSNExcel = lstHSNSalReturnsTemp.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                              .Select(y => new G2ExcelHSN
                              {
                                  HSN = "'" + Convert.ToString(y.Key.HSN),
                                  Description = Convert.ToString(y.Key.Description),
                                  UQC = Convert.ToString(y.Key.UQC),
                                  TotalQuantity = y.Sum(z => z.TotalQuantity),
                                  TotalValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.IGST)
                                                    + y.Sum(z => z.CGST) + y.Sum(z => z.SGST)
                                                    + y.Sum(z => z.Cess),
                                  TaxableValue = y.Sum(z => z.TaxableValue),
                                  IGST = y.Sum(z => z.IGST),
                                  CGST = y.Sum(z => z.CGST),
                                  SGST = y.Sum(z => z.SGST),
                                  Cess = y.Sum(z => z.Cess)
                              }).ToList();
                            }
                        }

                    }
                    // Maps the HSN rows to the model with each amount converted to decimal; this
                    // runs whenever lstDataHsn has entries, and gives an empty list when
                    // lstHSNExcel stayed empty.
                    lstHSNtemp = lstHSNExcel.Select(x => new GSTR2.HSNsummaryG2Js
                    {
                        hsn_sc = x.HSN,
                        desc = x.Description,
                        uqc = x.UQC,
                        qty = Convert.ToDecimal(x.TotalQuantity),
                        val = Convert.ToDecimal(x.TotalValue),
                        txval = Convert.ToDecimal(x.TaxableValue),
                        iamt = Convert.ToDecimal(x.IGST),
                        camt = Convert.ToDecimal(x.CGST),
                        samt = Convert.ToDecimal(x.SGST),
                        csamt = Convert.ToDecimal(x.Cess)
                    }).ToList();
                }

                // Reached only after every section has run. The message is logged and returned as
                // the result, and a caller can tell it from a file path only by its text.
                if (!bJson)
                {
                    FConvert.LogFile("Almeno8GSTWBL.txt", DateTime.Now.ToString() + " [GSTR2A] GenerateJson :Select at least one status action in any of the grid.");
                    return "Select at least one status action in any of the grid.";
                }

                // Passes the preference values and the ten section tables to the upload builder in
                // a fixed order; strError goes by reference and is what the method returns if the
                // builder gives back null.
                strJsonData = objBLG2.UploadGSTR2JsonData(objPref, sDate, iPrefPlaceofSupply, sPrefGSTIN,
                                                                        ToDataTable(lstp2b), ToDataTable(lstB2CSBtemp),
                    ToDataTable(lstIMPGtemp),
                    ToDataTable(lstIMPStemp), ToDataTable(lstATtemp), ToDataTable(lstATADJtemp),
                    ToDataTable(lstCDNtemp), ToDataTable(lstCDNURtemp), ToDataTable(lstHSNtemp),
                    ToDataTable(lstNILtemp),
                    ref strError);

                // The output folder is built one level at a time under the temp path: GSTR2
                // Upload, then GSTR2 Json, then a folder named from the current day, month and
                // year.
                string strFilePath = Path.GetTempPath() + "GSTR2 Upload";
                if (!Directory.Exists(strFilePath))
                {
                    Directory.CreateDirectory(strFilePath);
                }
                strFilePath += "\\GSTR2 Json";
                if (!Directory.Exists(strFilePath))
                {
                    Directory.CreateDirectory(strFilePath);
                }

                // The date is formatted as day, month and year, and the slashes are removed from
                // the text before it becomes the folder name.
                string strDate = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "");
                strFilePath += "\\" + strDate;
                if (!Directory.Exists(strFilePath))
                {
                    Directory.CreateDirectory(strFilePath);
                }

                // The file name joins returns_, the date, _R1_, the GSTIN, _online_ and the time
                // as hours, minutes and seconds; no extension is added here.
                string sRetFile = "\\returns_" + DateTime.Now.ToString("dd / MM / yyyy").Replace(" / ", "") + "_R1_" + sPrefGSTIN + "_online_" +
                                   DateTime.Now.ToString("HHmmss");
                strOfflineFile = strFilePath + sRetFile;

                // The bool from CreateJSONFile decides whether the method goes on.
                bool bRet = objGSTR1OfflineW.CreateJSONFile(strJsonData, strOfflineFile);

                // A failed write returns an empty string, which differs from the null of a failed
                // grid read and from the message strings.
                if (!bRet)
                    return string.Empty;

                string logMsg = "Json file created successfully \n [";
                // The success log is written before the null check on the upload text below.
                GSTR2UploadLog(logMsg, sRetFile);


                // A null upload text returns strError as the builder left it, after the file step
                // above has already run.
                if (strJsonData == null)
                {
                    FConvert.LogFile("Almeno8GSTWBL", DateTime.Now.ToString() + " [GSTR2A] GenerateJson : " + strError);
                    return strError;
                }
                else
                {
                    // Statuses are saved only for offline runs that collected at least one
                    // selection.
                    if (bOffline && lstjsondata.Count > 0)
                    {
                        // One entry per VType and InvNo pair, so repeats in lstjsondata collapse
                        // to a single JSON Generated tag.
                        var lstUpdate = lstjsondata.GroupBy(x => new { x.VType, x.InvNo })
                                .Select(y => new IDNameTag
                                {
                                    Id = y.Key.VType,
                                    Name = y.Key.InvNo,
                                    Tag = "JSON Generated"
                                }).ToList();
                        objBLGen.SaveGSTFilingStatus(lstUpdate, ref strError);
                        // A second save keeps each distinct Status per voucher, so a voucher
                        // gathered with two different statuses sends two entries. Both saves share
                        // strError, and their outcome does not change the return value.
                        var lstUpdate1 = lstjsondata.GroupBy(y => new { y.VType, y.InvNo, y.Status })
                              .Select(y => new IDNameTag
                              {
                                  Id = y.Key.VType,
                                  Name = y.Key.InvNo,
                                  Tag = y.Key.Status
                              }).ToList();
                        objBLGen.SaveGSTStatus(lstUpdate1, ref strError);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the try block is logged and its message returned in place of a
                // path. Member objects changed before the failure keep their new flag and elg
                // values, and lstp2b keeps what was appended.
                FConvert.LogFile("Almeno8GSTWBL", DateTime.Now.ToString() + " [GSTR2A] GenerateJson : " + ex.Message);
                return ex.Message;
            }

            // On success the result is the full path of the written file, without an extension.
            return strOfflineFile;


        }

        #endregion
    }
}
