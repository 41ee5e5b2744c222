/*
 * Turns grid rows into posted self-invoice vouchers and returns 1 or 0. It first settles the
 * voucher type, then reads that type's header and body field ids and its CGST, SGST and IGST
 * column ids. With reverse charge on, rows are grouped into one voucher per group, and every
 * group's prefix is checked before anything is deleted or posted. With it off, all rows go into
 * one voucher. In both paths a caller-named old self invoice is deleted before posting. Each
 * voucher is posted in process under a web host, or otherwise through a server request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DradeVel.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Conn;
using System.Web;
using System.Data;
using Focus.Common.DataStructs;
using Page = System.Windows.Controls.Page;
using Focus.DatabaseFactory;
using Focus.Transactions.BL;
using Focus.CoreMasters.BL;
using Focus.TranSettings.BL;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Posts self-invoice vouchers for the rows in lstGridData and returns 1 when the last
        /// voucher posted reports success. It returns 0 on failure, on a missing prefix, on an
        /// exception (which is logged), or when no status comes back. An empty list posts nothing
        /// and returns 0.
        /// </summary>
        public int PostRCMSelfInvoicesVouchers(int iCompId, int iRCMVoucherType, List<ClsRMCVoucherData> lstGridData, int iVCurrDate, bool bMulEntity, bool bReverseCharge, string sTagVoucherPrefix = null, string sDelReverseChargeSelfInvNo = null, TransVoucherW objTrVoucherW = null, string sSameSelfInvNo = "")
        {
            // iStat is what the method returns. It stays 0 until a post comes back with Posted
            // set, so any path that posts nothing returns 0.
            int iStat = 0;
            int iVoucherType = 0;
            // These are filled by ref from GetPlaceofSupply. Only sPOfSupply is read afterwards,
            // converted to int and passed to GetVoucherPrefixbyTag.
            bool bEInv = false;
            string sPOfSupply = string.Empty;
            string sGSTIN = string.Empty;
            string sPOfDesc = string.Empty;
            int iStateId = 0;

            try
            {
                // sVoucherPrefix is a scratch string. It is passed by ref both to GetsAbbrByVType
                // and to the in-process PostVoucher, and its value is what the failure logs print.
                string sVoucherPrefix = string.Empty;
                // objPre is the single Transaction that every voucher is built in. In the grouped
                // path it is replaced after a post only on the in-process branch.
                Transaction objPre = new Transaction();
                // sVNo receives each new document number by ref from GetNextVNo and is shared
                // across all groups.
                string sVNo = string.Empty;
                // sVoucherAbbr lives outside the group loops. When a group's tag is 0 no lookup
                // runs, so it keeps the prefix from an earlier lookup, or stays empty if none has
                // run.
                string sVoucherAbbr = string.Empty;
                bool bSubLedger = false;
                bool bTransCurrency = false;

                // A caller-supplied voucher type wins; otherwise the type with abbreviation "RCM"
                // is looked up.
                if (iRCMVoucherType > 0)
                    iVoucherType = iRCMVoucherType;
                else
                    iVoucherType = objBLGen.GetVoucherTypebyAbbr(iCompId, "RCM");

                // For an empty list even the delete of sDelReverseChargeSelfInvNo is skipped, so
                // this method cannot be used only to remove an old self invoice.
                if (lstGridData.Count > 0)
                {
                    int iYearID = GetiYearID.iYearID;

                    // Sub-ledger and transaction currency handling apply only when objTrVoucherW
                    // is supplied. Without it, both stay off.
                    if (objTrVoucherW != null)
                    {
                        // Turning this on does three things. Grouping uses the sub-ledger instead
                        // of the book number, the vendor header field is blanked, and each body
                        // line gets a sub-ledger tag.
                        if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                            bSubLedger = true;
                        // Transaction currency adds an exchange rate and a currency id to body
                        // lines in the grouped path only. The single-voucher path never reads
                        // bTransCurrency.
                        if (objBLGen.IsReportTransCurrencyEnabled(iCompId))
                            bTransCurrency = true;
                    }

                    // The narration and vendor ids and the four body ids hold a looked-up field id
                    // combined with a FieldValue flag. The three GST ids hold a plain field id,
                    // paired with a column map below.
                    int iVendorACId = 0, iNarTag = 0, iRemarksTag = 0, iVNOTag = 0, iBillNoTag = 0, iBillDateTag = 0, iCGSTFId = 0, iSGSTFId = 0, iIGSTFId = 0;

                    // Column maps are narrowed to short from the iColMap values that
                    // GetScreenFieldIds returns.
                    short iCGSTMap = 0, iSGSTMap = 0, iIGSTMap = 0;

                    // Field ids not found stay 0 and are still written into the voucher with id 0.
                    var gridTags = objBLGen.GetFieldsId(iCompId, iVoucherType, "'sNarration','VendorAC'", 1);
                    // The last argument picks header fields (1) or body fields (0) of the same
                    // voucher type. Names are passed as one quoted, comma-separated list.
                    var gridBodyTags = objBLGen.GetFieldsId(iCompId, iVoucherType, "'VNO','BillNo','BillDate','Remarks'", 0);
                    // GST columns are matched by caption with an exact, case-sensitive string
                    // compare. A column under any other caption is not found, and its id and map
                    // stay 0.
                    var gridScreenFields = objBLGen.GetScreenFieldIds(iVoucherType, "'CGST','SGST','IGST'");

                    // Each lookup filters the list twice, once to test for a match and once to
                    // take it. With duplicate tags, the first in list order wins.
                    if (gridTags.Count > 0)
                    {
                        // Header fields get FieldValue.Tag and the body fields below get
                        // FieldValue.Abrevation, each applied by bitwise OR onto the looked-up id.
                        if (gridTags.Where(y => y.Tag == "sNarration").ToList().Count > 0)
                            iNarTag = gridTags.Where(y => y.Tag == "sNarration").ToList()[0].Id | (int)FieldValue.Tag;
                        if (gridTags.Where(y => y.Tag == "VendorAC").ToList().Count > 0)
                            iVendorACId = gridTags.Where(y => y.Tag == "VendorAC").ToList()[0].Id | (int)FieldValue.Tag;
                    }

                    if (gridBodyTags.Count > 0)
                    {
                        // The VNO body field is later filled with the source reference
                        // (abbreviation, colon, source number), not with this voucher's own
                        // number.
                        if (gridBodyTags.Where(y => y.Tag == "VNO").ToList().Count > 0)
                            iVNOTag = gridBodyTags.Where(y => y.Tag == "VNO").ToList()[0].Id | (int)FieldValue.Abrevation;
                        if (gridBodyTags.Where(y => y.Tag == "BillNo").ToList().Count > 0)
                            iBillNoTag = gridBodyTags.Where(y => y.Tag == "BillNo").ToList()[0].Id | (int)FieldValue.Abrevation;
                        if (gridBodyTags.Where(y => y.Tag == "BillDate").ToList().Count > 0)
                            iBillDateTag = gridBodyTags.Where(y => y.Tag == "BillDate").ToList()[0].Id | (int)FieldValue.Abrevation;
                        if (gridBodyTags.Where(y => y.Tag == "Remarks").ToList().Count > 0)
                            iRemarksTag = gridBodyTags.Where(y => y.Tag == "Remarks").ToList()[0].Id | (int)FieldValue.Abrevation;
                    }

                    if (gridScreenFields.Count > 0)
                    {
                        if (gridScreenFields.Where(y => y.sCaption == "CGST").ToList().Count > 0)
                        {
                            // Only the first caption match is used. Its field id and column map
                            // are copied into the matching ScreenData slot of every line.
                            iCGSTFId = gridScreenFields.Where(y => y.sCaption == "CGST").ToList()[0].iFieldId;
                            // Convert.ToInt16 throws if the column map is outside the short range;
                            // the outer catch then returns 0.
                            iCGSTMap = System.Convert.ToInt16(gridScreenFields.Where(y => y.sCaption == "CGST").ToList()[0].iColMap);
                        }
                        if (gridScreenFields.Where(y => y.sCaption == "SGST").ToList().Count > 0)
                        {
                            iSGSTFId = gridScreenFields.Where(y => y.sCaption == "SGST").ToList()[0].iFieldId;
                            iSGSTMap = System.Convert.ToInt16(gridScreenFields.Where(y => y.sCaption == "SGST").ToList()[0].iColMap);
                        }
                        if (gridScreenFields.Where(y => y.sCaption == "IGST").ToList().Count > 0)
                        {
                            iIGSTFId = gridScreenFields.Where(y => y.sCaption == "IGST").ToList()[0].iFieldId;
                            iIGSTMap = System.Convert.ToInt16(gridScreenFields.Where(y => y.sCaption == "IGST").ToList()[0].iColMap);
                        }
                    }

                    // bReverseCharge chooses between one voucher per group dated at month end and
                    // one voucher for all rows dated as passed in.
                    if (bReverseCharge)
                    {
                        // lstDelInvNo never holds more than one number, and it is emptied right
                        // after each delete call.
                        List<string> lstDelInvNo = new List<string>();

                        // lstMonthYear holds one key object per group, with only the key fields
                        // set, and the rows are fetched again by filter later. For example, with
                        // sub-ledgers off, rows for March book 10 tag 1, March book 10 tag 2 and
                        // April book 10 tag 1 make three groups, and so three vouchers.
                        List<ClsRMCVoucherData> lstMonthYear = new List<ClsRMCVoucherData>();
                        // Groups are keyed by month, year and branch tag, plus the sub-ledger when
                        // sub-ledgers are on or the book number when they are off. Each key
                        // becomes one voucher.
                        if (bSubLedger)
                            lstMonthYear = lstGridData.GroupBy(x => new { x.sMonth, x.sYear, x.iSubLedger, x.iTagValue })
                                  .Select(y => new ClsRMCVoucherData { sMonth = y.Key.sMonth, sYear = y.Key.sYear, iSubLedger = y.Key.iSubLedger, iTagValue = y.Key.iTagValue }).ToList().OrderBy(x => Convert.ToInt32(x.Date)).ToList();
                        else
                            lstMonthYear = lstGridData.GroupBy(x => new { x.sMonth, x.sYear, x.iBookNo, x.iTagValue })
                                  .Select(y => new ClsRMCVoucherData { sMonth = y.Key.sMonth, sYear = y.Key.sYear, iBookNo = y.Key.iBookNo, iTagValue = y.Key.iTagValue }).ToList().OrderBy(x => Convert.ToInt32(x.Date)).ToList();

                        // The first pass only checks that every group can get a branch prefix. It
                        // runs before anything is deleted or posted, so a single missing prefix
                        // aborts the whole run with nothing changed.
                        int iPrefixValid = 1;
                        // Only row 0 of each group is examined, and only when bMulEntity is set
                        // and sTagVoucherPrefix is empty. In every other case this loop checks
                        // nothing and iPrefixValid stays 1.
                        foreach (ClsRMCVoucherData item in lstMonthYear)
                        {
                            List<ClsRMCVoucherData> lstVouch = new List<ClsRMCVoucherData>();

                            if (bSubLedger)
                            {
                                // These filters must use the same key fields as the grouping
                                // above, or rows would be dropped or posted twice.
                                lstVouch = lstGridData.Where(x => x.sMonth == item.sMonth && x.sYear == item.sYear && x.iSubLedger == item.iSubLedger && x.iTagValue == item.iTagValue).ToList();
                            }
                            else
                            {
                                lstVouch = lstGridData.Where(x => x.sMonth == item.sMonth && x.sYear == item.sYear && x.iBookNo == item.iBookNo && x.iTagValue == item.iTagValue).ToList();
                            }

                            for (int i = 0; i < lstVouch.Count(); i++)
                            {
                                if (i == 0)
                                {
                                    if (bMulEntity)
                                    {
                                        // When the caller supplies a tag prefix, no lookup is
                                        // needed and this group passes the check.
                                        if (!string.IsNullOrEmpty(sTagVoucherPrefix)) { }

                                        else
                                        {

                                            // The place of supply is read again for every group.
                                            // If sPOfSupply is not numeric, Convert.ToInt32 throws
                                            // and the catch returns 0 before anything is deleted.
                                            int iTemp = objBLGen.GetPlaceofSupply(0, ref bEInv, ref sPOfSupply, ref sGSTIN, ref sPOfDesc, ref iStateId, iCompId);

                                            string sVou = string.Empty;
                                            int iTagValue = lstVouch[i].iTagValue;
                                            // With a tag of 0 the lookup is skipped, so the result
                                            // depends on sVoucherAbbr from earlier groups. It is
                                            // empty at the start, which fails the check, while a
                                            // value left by an earlier group passes.
                                            if (iTagValue != 0)
                                                sVoucherAbbr = GetVoucherPrefixbyTag(iCompId, Convert.ToInt32(sPOfSupply), iTagValue, ref sVou);

                                            if (sVoucherAbbr == "")
                                            {
                                                // sVou is filled by the lookup, so it stays empty in
                                                // the message when the tag was 0. iPrefixValid is
                                                // never reset, so the loop goes on and logs every
                                                // failing group.
                                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRCMSelfInvoicesVouchers : FATag or Voucherprefix for " + sVou + " is not defined");
                                                iPrefixValid = 0;
                                            }
                                        }
                                    }

                                }
                            }
                        }

                        // Stops here when any group lacked a prefix; the log names each tag that
                        // failed.
                        if (iPrefixValid == 0)
                            return 0;

                        // This pass deletes, numbers, builds and posts each group in lstMonthYear
                        // order. A group whose post fails does not stop the groups after it.
                        foreach (ClsRMCVoucherData item in lstMonthYear)
                        {
                            // The replaced self invoice is deleted once, at the start of the
                            // first group, before that group's voucher is built. The number is
                            // cleared once the first group takes it (below), so later groups
                            // neither delete it again nor reuse it.
                            if (!string.IsNullOrEmpty(sDelReverseChargeSelfInvNo))
                            {
                                lstDelInvNo.Add(sDelReverseChargeSelfInvNo);
                            }
                            if (lstDelInvNo.Count > 0)
                            {
                                // iRet is not checked, so the first group is built and posted
                                // whether or not the delete succeeded.
                                int iRet = DeleteSInvVouchers(iVoucherType, lstDelInvNo, objTrVoucherW);
                                // Emptying the list keeps later groups from calling
                                // DeleteSInvVouchers again. The parameter is cleared later, at row
                                // 0 of the first group.
                                lstDelInvNo.Clear();
                            }

                            List<ClsRMCVoucherData> lstVouch = new List<ClsRMCVoucherData>();

                            if (bSubLedger)
                            {
                                lstVouch = lstGridData.Where(x => x.sMonth == item.sMonth && x.sYear == item.sYear && x.iSubLedger == item.iSubLedger && x.iTagValue == item.iTagValue).ToList();
                            }
                            else
                            {
                                lstVouch = lstGridData.Where(x => x.sMonth == item.sMonth && x.sYear == item.sYear && x.iBookNo == item.iBookNo && x.iTagValue == item.iTagValue).ToList();
                            }

                            // Each voucher is dated from the latest purchase date in its group,
                            // not from the date passed in.
                            iVCurrDate = lstVouch.Max(t => t.Date);

                            // BodyData is sized to the group, so row i of lstVouch becomes body
                            // line i and no line is left unset.
                            objPre.BodyData = new TransBody[lstVouch.Count()];

                            // qty holds an exchange rate, not a quantity. It stays 0 when
                            // transaction currency is off, and is then never written to a line.
                            decimal qty = 0;
                            for (int i = 0; i < lstVouch.Count(); i++)
                            {
                                // Row 0 of each group does all the per-voucher setup: exchange
                                // rate, number, voucher type, DocNo and month-end date.
                                if (i == 0)
                                {
                                    // The exchange rate is read from the first row only and
                                    // applied to every row of the voucher.
                                    if (bTransCurrency)
                                    {
                                        // For example, if the first row's rate is 82.5 and a later
                                        // row's is 83, every line of this voucher posts 82.5.
                                        qty = lstVouch[i].dExchangeRate;
                                    }

                                    // A number is drawn in one of three ways: from the caller's
                                    // tag prefix, from a prefix looked up by the first row's tag
                                    // and the place of supply, or from the voucher type's default
                                    // with an empty prefix.
                                    if (bMulEntity)
                                    {
                                        if (!string.IsNullOrEmpty(sTagVoucherPrefix))
                                        {
                                            // sVNo is cleared before GetNextVNo fills it through
                                            // ref.
                                            sVNo = string.Empty;
                                            objBLGen.GetNextVNo(iCompId, iVoucherType, ref sVNo, true, objTrVoucherW, sTagVoucherPrefix);
                                        }
                                        else
                                        {
                                            int iTemp = objBLGen.GetPlaceofSupply(0, ref bEInv, ref sPOfSupply, ref sGSTIN, ref sPOfDesc, ref iStateId, iCompId);

                                            string sVou = string.Empty;
                                            int iTagValue = lstVouch[i].iTagValue;
                                            if (iTagValue != 0)
                                                sVoucherAbbr = GetVoucherPrefixbyTag(iCompId, Convert.ToInt32(sPOfSupply), iTagValue, ref sVou);

                                            // If the lookup gives an empty prefix here, the method
                                            // returns 0 at once. Any earlier groups stay posted
                                            // and the old self invoice stays deleted.
                                            if (sVoucherAbbr != "")
                                            {
                                                sVNo = string.Empty;
                                                objBLGen.GetNextVNo(iCompId, iVoucherType, ref sVNo, true, objTrVoucherW, sVoucherAbbr);
                                            }
                                            else
                                            {
                                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRCMSelfInvoicesVouchers : FATag or Voucherprefix is not defined");
                                                return 0;
                                            }
                                        }
                                    }

                                    else
                                    {
                                        objBLGen.GetNextVNo(iCompId, iVoucherType, ref sVNo, true, objTrVoucherW, "");
                                    }

                                    objPre.Header.VoucherType = iVoucherType;

                                    // When a self invoice is being replaced, its old number is
                                    // reused as DocNo of the first group's voucher so the document
                                    // keeps its number; the new sVNo drawn above is not used then.
                                    // Later groups post under their own new sVNo.
                                    if (!string.IsNullOrEmpty(sDelReverseChargeSelfInvNo))
                                    {
                                        objPre.Header.DocNo = sDelReverseChargeSelfInvNo;
                                        sDelReverseChargeSelfInvNo = null;
                                    }
                                    else { objPre.Header.DocNo = sVNo; }

                                    // The date is then moved to the last day of that month. For
                                    // example, a group whose latest purchase falls on 12 March is
                                    // dated 31 March, and one in February 2024 is dated 29
                                    // February.
                                    DateTime tranDate = (DateTime)objBLDate.IntToDate(iVCurrDate);
                                    int DaysinRCMMonth = DateTime.DaysInMonth(tranDate.Year, tranDate.Month);
                                    var dt = new DateTime(tranDate.Year, tranDate.Month, DaysinRCMMonth);
                                    iVCurrDate = objBLDate.DateToInt(dt);
                                    // iVCurrDate is overwritten with the month-end value, so the
                                    // caller's date is never used in the grouped path.
                                    objPre.Header.Date = iVCurrDate;
                                }

                                // HeaderExtra is rebuilt for every row, so the header ends up with
                                // the narration and book of the last row in the group.
                                objPre.HeaderExtra = new IdNamePair[2];
                                objPre.HeaderExtra[0] = new IdNamePair();
                                objPre.HeaderExtra[0].ID = iNarTag;
                                objPre.HeaderExtra[0].Tag = lstVouch[i].snarration;
                                objPre.HeaderExtra[1] = new IdNamePair();
                                objPre.HeaderExtra[1].ID = iVendorACId;
                                // With sub-ledgers on, the vendor header field is set to 0 and the
                                // sub-ledger goes on each body row instead.
                                if (!bSubLedger)
                                    objPre.HeaderExtra[1].Tag = lstVouch[i].iBookNo;
                                else
                                    objPre.HeaderExtra[1].Tag = 0;

                                // The reference combines the source voucher type abbreviation and
                                // number, for example "PV:123".
                                string sRefAbbr = objBLGen.GetsAbbrByVType(lstVouch[i].iVoucherType, ref sVoucherPrefix);
                                string refno = sRefAbbr + ":" + lstVouch[i].sVNO;

                                objPre.BodyData[i] = new TransBody();
                                // All lines of a group carry the same FATag, because iTagValue is
                                // part of the group key.
                                objPre.BodyData[i].FATag = lstVouch[i].iTagValue;

                                if (bSubLedger)
                                {
                                    // The tag entry's ID is fixed at 50. Its value is the row's
                                    // sub-ledger, which is the same on every line of the group
                                    // because iSubLedger is part of the key.
                                    objPre.BodyData[i].Tags = new IdNamePair[1];
                                    objPre.BodyData[i].Tags[0] = new IdNamePair();
                                    objPre.BodyData[i].Tags[0].ID = 50;
                                    objPre.BodyData[i].Tags[0].Tag = lstVouch[i].iSubLedger;
                                }

                                if (bTransCurrency)
                                {
                                    // The currency id is a fixed value written on every line, not
                                    // read from the row.
                                    objPre.BodyData[i].ExchangeRate = qty;
                                    objPre.BodyData[i].CurrencyId = 47;
                                }

                                objPre.BodyData[i].BodyExtra = new IdNamePair[4];
                                objPre.BodyData[i].BodyExtra[0] = new IdNamePair();
                                objPre.BodyData[i].BodyExtra[0].ID = iVNOTag;
                                objPre.BodyData[i].BodyExtra[0].Tag = refno;
                                objPre.BodyData[i].BodyExtra[1] = new IdNamePair();
                                objPre.BodyData[i].BodyExtra[1].ID = iBillNoTag;
                                objPre.BodyData[i].BodyExtra[1].Tag = lstVouch[i].sBillNo;
                                objPre.BodyData[i].BodyExtra[2] = new IdNamePair();
                                objPre.BodyData[i].BodyExtra[2].ID = iBillDateTag;
                                objPre.BodyData[i].BodyExtra[2].Tag = lstVouch[i].iBillDate;
                                objPre.BodyData[i].BodyExtra[3] = new IdNamePair();
                                objPre.BodyData[i].BodyExtra[3].ID = iRemarksTag;
                                objPre.BodyData[i].BodyExtra[3].Tag = lstVouch[i].sRemarks;

                                // Each grid row becomes one TransSales line with its product,
                                // quantity, gross amount and three GST inputs.
                                objPre.BodyData[i].Sales = new TransSales();
                                objPre.BodyData[i].Sales.Product = lstVouch[i].iProductCode;

                                // A nonzero purchase/payment type posts a quantity of 1. Otherwise
                                // the absolute quantity is used, so a negative quantity such as -5
                                // posts as 5.
                                if (lstVouch[i].iPurPmtType == 0)
                                {
                                    objPre.BodyData[i].Sales.Quantity = Math.Abs(lstVouch[i].dQty);
                                }
                                else
                                {
                                    objPre.BodyData[i].Sales.Quantity = 1;
                                }

                                // Gross and OrigGross both take the row Amount with its sign. A
                                // negative amount therefore posts as negative even though the
                                // quantity is made positive.
                                objPre.BodyData[i].Sales.Gross = lstVouch[i].Amount;
                                objPre.BodyData[i].Sales.OrigGross = lstVouch[i].Amount;

                                // All three ScreenData entries are always present, in CGST, SGST,
                                // IGST order. A column that was not found still posts its amount,
                                // with field id and map 0.
                                objPre.BodyData[i].Sales.ScreenData = new ScreenData[3];
                                objPre.BodyData[i].Sales.ScreenData[0] = new ScreenData();
                                objPre.BodyData[i].Sales.ScreenData[0].FieldId = iCGSTFId;
                                objPre.BodyData[i].Sales.ScreenData[0].ColMap = iCGSTMap;
                                objPre.BodyData[i].Sales.ScreenData[0].Input = lstVouch[i].CGST;
                                objPre.BodyData[i].Sales.ScreenData[1] = new ScreenData();
                                objPre.BodyData[i].Sales.ScreenData[1].FieldId = iSGSTFId;
                                objPre.BodyData[i].Sales.ScreenData[1].ColMap = iSGSTMap;
                                objPre.BodyData[i].Sales.ScreenData[1].Input = lstVouch[i].SGST;
                                objPre.BodyData[i].Sales.ScreenData[2] = new ScreenData();
                                objPre.BodyData[i].Sales.ScreenData[2].FieldId = iIGSTFId;
                                objPre.BodyData[i].Sales.ScreenData[2].ColMap = iIGSTMap;
                                objPre.BodyData[i].Sales.ScreenData[2].Input = lstVouch[i].IGST;
                            }

                            VoucherPostStatus objSaveStatus = null;
                            // When running under a web host, the voucher is posted in-process
                            // using the caller's log and company ids, which requires
                            // objTrVoucherW. Otherwise it goes through the transaction service
                            // with the desktop LogId.
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                // objTrVoucherW is dereferenced on this branch. A null wrapper
                                // under a web host throws NullReferenceException, which the catch
                                // logs and turns into 0, while groups posted earlier remain
                                // posted.
                                Focus.Transactions.BL.Transactions transactionsBL = new Focus.Transactions.BL.Transactions();
                                transactionsBL.bInfPresent = true;
                                objSaveStatus = transactionsBL.PostVoucher(objPre, objTrVoucherW.iLogId, objTrVoucherW.iCompId, objTrVoucherW.iLoginId, ref sVoucherPrefix, false, false, 0);
                                // Only this branch replaces objPre after posting. In the service
                                // branch the same object carries into the next group, where
                                // BodyData is reassigned but the header fields are overwritten
                                // only at row 0.
                                objPre = new Transaction();
                            }
                            else
                            {
                                // If the LogId property is missing, the indexer gives null and
                                // Convert.ToInt32 turns that into 0.
                                var objOutput = Connection.CallServeRequest(ServiceType.Transaction, Focus.Common.DataStructs.TransMethods.PostVoucher, objPre, Convert.ToInt32(Application.Current.Properties["LogId"]));
                                if (objOutput != null)
                                {
                                    // The as cast leaves objSaveStatus null for a null or
                                    // non-status return. iStat then keeps the value set by the
                                    // previous group.
                                    objSaveStatus = objOutput.ReturnData as VoucherPostStatus;
                                }
                            }

                            if (objSaveStatus != null)
                            {
                                if (objSaveStatus.Posted)
                                {
                                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] PostRCMSelfInvoicesVouchers : ReverseCharge Self Invoices posted successfully.");
                                    // iStat is overwritten for each group, so the return value
                                    // reflects only the last group posted. Earlier failures are
                                    // visible only in the log.
                                    iStat = 1;
                                }
                                else
                                {
                                    // On the server branch PostVoucher never receives
                                    // sVoucherPrefix, so this message shows whatever
                                    // GetsAbbrByVType last left in it.
                                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] PostRCMSelfInvoicesVouchers : ReverseCharge Self Invoices posted failed - " + sVoucherPrefix);
                                    iStat = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // In this path all rows go into a single voucher dated with iVCurrDate as
                        // passed in, with no month-end adjustment.
                        List<string> lstDelInvNo = new List<string>();
                        // Unlike the grouped path, the deleted number is not reused: this voucher
                        // always takes the freshly drawn sVNo.
                        if (!string.IsNullOrEmpty(sDelReverseChargeSelfInvNo))
                        {
                            lstDelInvNo.Add(sDelReverseChargeSelfInvNo);
                        }
                        if (lstDelInvNo.Count > 0)
                        {
                            // iRet is not checked here either, so numbering and posting go on
                            // whether or not the delete succeeded.
                            int iRet = DeleteSInvVouchers(iVoucherType, lstDelInvNo, objTrVoucherW);
                        }

                        // This single voucher is posted once, so a missing prefix found here
                        // returns 0 before anything is posted. Deletion above has already run by
                        // then.
                        objPre.BodyData = new TransBody[lstGridData.Count()];

                        // Every grid row goes into this one voucher, whatever its month, tag or
                        // book.
                        for (int i = 0; i < lstGridData.Count(); i++)
                        {
                            if (i == 0)
                            {                                
                                if (bMulEntity)
                                {
                                    if (!string.IsNullOrEmpty(sTagVoucherPrefix))
                                    {
                                        // In this path GetNextVNo gets false as its fourth
                                        // argument, where the grouped path passes true.
                                        objBLGen.GetNextVNo(iCompId, iVoucherType, ref sVNo, false, objTrVoucherW, sTagVoucherPrefix);
                                    }
                                    else
                                    {
                                        // As in the grouped path, a non-numeric sPOfSupply makes
                                        // Convert.ToInt32 throw, and the catch returns 0.
                                        int iTemp = objBLGen.GetPlaceofSupply(0, ref bEInv, ref sPOfSupply, ref sGSTIN, ref sPOfDesc, ref iStateId, iCompId);

                                        string sVou = string.Empty;
                                        // Only the first row's tag chooses the prefix, so rows
                                        // with other tags are numbered under it. A first-row tag
                                        // of 0 skips the lookup, leaves sVoucherAbbr empty and
                                        // ends the method with 0.
                                        int iTagValue = lstGridData[i].iTagValue;
                                        if (iTagValue != 0)
                                            sVoucherAbbr = GetVoucherPrefixbyTag(iCompId, Convert.ToInt32(sPOfSupply), iTagValue, ref sVou);

                                        if (sVoucherAbbr != "")
                                        {
                                            objBLGen.GetNextVNo(iCompId, iVoucherType, ref sVNo, false, objTrVoucherW, sVoucherAbbr);
                                        }
                                        else
                                        {
                                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRCMSelfInvoicesVouchers : FATag or Voucherprefix is not defined");
                                            return 0;
                                        }
                                    }
                                }
                                else
                                    objBLGen.GetNextVNo(iCompId, iVoucherType, ref sVNo, false, objTrVoucherW, "");

                                objPre.Header.VoucherType = iVoucherType;
                                objPre.Header.DocNo = sVNo;
                                objPre.Header.Date = iVCurrDate;
                            }

                            // Only the narration goes into the header here, with no vendor account
                            // field. Because the array is rebuilt for each row, the header ends up
                            // with the last row's narration.
                            objPre.HeaderExtra = new IdNamePair[1];
                            objPre.HeaderExtra[0] = new IdNamePair();
                            objPre.HeaderExtra[0].ID = iNarTag;
                            objPre.HeaderExtra[0].Tag = lstGridData[i].snarration;

                            string sRefAbbr = objBLGen.GetsAbbrByVType(lstGridData[i].iVoucherType, ref sVoucherPrefix);
                            string refno = sRefAbbr + ":" + lstGridData[i].sVNO;

                            objPre.BodyData[i] = new TransBody();
                            // Each line keeps its own FATag, so one voucher can hold lines of
                            // several tags. No sub-ledger tag, exchange rate or currency is set in
                            // this path.
                            objPre.BodyData[i].FATag = lstGridData[i].iTagValue;

                            objPre.BodyData[i].BodyExtra = new IdNamePair[4];
                            objPre.BodyData[i].BodyExtra[0] = new IdNamePair();
                            objPre.BodyData[i].BodyExtra[0].ID = iVNOTag;
                            objPre.BodyData[i].BodyExtra[0].Tag = refno;
                            objPre.BodyData[i].BodyExtra[1] = new IdNamePair();
                            objPre.BodyData[i].BodyExtra[1].ID = iBillNoTag;
                            objPre.BodyData[i].BodyExtra[1].Tag = lstGridData[i].sBillNo;
                            objPre.BodyData[i].BodyExtra[2] = new IdNamePair();
                            objPre.BodyData[i].BodyExtra[2].ID = iBillDateTag;
                            objPre.BodyData[i].BodyExtra[2].Tag = lstGridData[i].iBillDate;
                            objPre.BodyData[i].BodyExtra[3] = new IdNamePair();
                            objPre.BodyData[i].BodyExtra[3].ID = iRemarksTag;
                            objPre.BodyData[i].BodyExtra[3].Tag = lstGridData[i].sRemarks;

                            objPre.BodyData[i].Sales = new TransSales();
                            objPre.BodyData[i].Sales.Product = lstGridData[i].iProductCode;

                            // Quantity follows the same rule as the grouped path: 1 for a nonzero
                            // iPurPmtType, otherwise the absolute value of dQty.
                            if (lstGridData[i].iPurPmtType == 0)
                            {
                                objPre.BodyData[i].Sales.Quantity = Math.Abs(lstGridData[i].dQty);
                            }
                            else
                            {
                                objPre.BodyData[i].Sales.Quantity = 1;
                            }

                            objPre.BodyData[i].Sales.Gross = lstGridData[i].Amount;
                            objPre.BodyData[i].Sales.OrigGross = lstGridData[i].Amount;

                            objPre.BodyData[i].Sales.ScreenData = new ScreenData[3];
                            objPre.BodyData[i].Sales.ScreenData[0] = new ScreenData();
                            objPre.BodyData[i].Sales.ScreenData[0].FieldId = iCGSTFId;
                            objPre.BodyData[i].Sales.ScreenData[0].ColMap = iCGSTMap;
                            objPre.BodyData[i].Sales.ScreenData[0].Input = lstGridData[i].CGST;
                            objPre.BodyData[i].Sales.ScreenData[1] = new ScreenData();
                            objPre.BodyData[i].Sales.ScreenData[1].FieldId = iSGSTFId;
                            objPre.BodyData[i].Sales.ScreenData[1].ColMap = iSGSTMap;
                            objPre.BodyData[i].Sales.ScreenData[1].Input = lstGridData[i].SGST;
                            objPre.BodyData[i].Sales.ScreenData[2] = new ScreenData();
                            objPre.BodyData[i].Sales.ScreenData[2].FieldId = iIGSTFId;
                            objPre.BodyData[i].Sales.ScreenData[2].ColMap = iIGSTMap;
                            objPre.BodyData[i].Sales.ScreenData[2].Input = lstGridData[i].IGST;
                        }

                        VoucherPostStatus objSaveStatus = null;
                        // objTrVoucherW is required here as well. A null wrapper under a web host
                        // throws, and the catch returns 0 after the old self invoice has already
                        // been deleted.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            Focus.Transactions.BL.Transactions transactionsBL = new Focus.Transactions.BL.Transactions();
                            transactionsBL.bInfPresent = true;
                            objSaveStatus = transactionsBL.PostVoucher(objPre, objTrVoucherW.iLogId, objTrVoucherW.iCompId, objTrVoucherW.iLoginId, ref sVoucherPrefix, false, false, 0);
                        }
                        else
                        {
                            var objOutput = Connection.CallServeRequest(ServiceType.Transaction, Focus.Common.DataStructs.TransMethods.PostVoucher, objPre, Convert.ToInt32(Application.Current.Properties["LogId"]));
                            if (objOutput != null)
                            {
                                objSaveStatus = objOutput.ReturnData as VoucherPostStatus;
                            }
                        }

                        // This voucher is posted only once, so a null status leaves iStat at 0.
                        if (objSaveStatus != null)
                        {
                            if (objSaveStatus.Posted)
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] PostRCMSelfInvoicesVouchers : Normal/Capital Goods Self Invoices posted successfully.");
                                iStat = 1;
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] PostRCMSelfInvoicesVouchers : Normal/Capital Goods Self Invoices posted failed.");
                                iStat = 0;
                            }
                        }
                    }
                }

                // Every path that did not return early ends here. The value is 1 only if the last
                // status returned reported Posted.
                return iStat;
            }

            catch (Exception ex)
            {
                // Only the exception message is logged, to the same file as the post results, and
                // the caller just gets 0. Deletes and group posts that ran before the exception
                // are not undone.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] PostRCMSelfInvoicesVouchers : " + ex.Message);
                return 0;
            }
        }
    }
}
