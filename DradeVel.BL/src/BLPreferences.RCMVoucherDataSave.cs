/*
 * Rewrites the RCM tax details of saved vouchers from grid rows and posts each voucher again, or
 * blanks those details when a reset is asked for. The code first builds one RCMResetSave per
 * voucher type, caching field ids, tax column names and screen field ids. It then walks the grid
 * voucher by voucher and reloads each one by number. Kind 0 vouchers get new screen data, amounts
 * and bill-wise totals; other kinds get new body extra fields. Each voucher is posted in-process
 * under ASP.NET or through the server connection otherwise. Successful posts are counted against
 * the number of distinct vouchers to return 1 or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using Focus.GSTN;
using System.Windows;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Common.BL;
using Focus.Conn;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using Newtonsoft.Json;
using Focus.CoreMasters.BL;
using System.Windows.Controls;
using System.Data;
using System.Web;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
       

        #region Reset/Save RCM voucher Data


        /// <summary>
        /// Returns 1 only when every distinct voucher in lstGridData posts, and 0 on an empty list,
        /// a rejected or unanswered post, or any exception. bClear blanks the grid rows' editable
        /// fields before they are written, so the same call resets vouchers instead of saving them.
        /// objTrVoucherW goes to the voucher loader and, under ASP.NET, also supplies the log,
        /// company and login ids for posting.
        /// </summary>
        public int ResetOrSaveRCMVoucherData(int iCompId, List<ClsRMCVoucherData> lstGridData, bool bClear, TransVoucherW objTrVoucherW = null)
        {
            // iret is the flag returned; isuccess goes up by one per posted voucher and down by
            // one per rejected one; TotalVCount is how many vouchers are expected to post.
            int iret = 0;
            int isuccess = 0;
            int TotalVCount = 0;
            try
            {
                // Cache keyed by voucher type, filled once here so the row loop below only has to
                // look values up.
                List<RCMResetSave> lstObjRCMResetSave = new List<RCMResetSave>();
                var VchType = lstGridData.Select(x => x.iVoucherType).Distinct().ToList();
                foreach (var item in VchType)
                {
                    RCMResetSave objRCMResetSave = new RCMResetSave();
                    objRCMResetSave.iVoucherType = item;
                    // The kind is taken from the first grid row of each type, so all rows of one
                    // voucher type are treated as the same kind.
                    objRCMResetSave.iPurPmtType = lstGridData.Where(x => x.iVoucherType == item).ToList()[0].iPurPmtType;
                    // Header field id of the narration, later OR-ed with FieldValue.Tag when the
                    // voucher header is rewritten.
                    var lstHeaderFlds = objBLGen.GetFieldsId(iCompId, item, "'sNarration'", 1);
                    objRCMResetSave.HeaderFlds = lstHeaderFlds;
                    // Kind 1 needs body field ids for remarks, item, units and both tax columns,
                    // which the body-extra branch reads; every other kind gets screen field ids,
                    // which the kind 0 branch reads.
                    if (objRCMResetSave.iPurPmtType == 1)
                    {
                        string sCGSTCol = string.Empty;
                        string sSGSTCol = string.Empty;
                        // The first rate column entry gives the CGST column name and the second
                        // the SGST name; with no rate columns both names stay empty and are still
                        // passed to the field lookup.
                        var objRateColumns = objBLGen.GetRatesColumns(item, "");
                        if (objRateColumns.Count() > 0)
                        {
                            sCGSTCol = objRateColumns[0].CGST;
                            sSGSTCol = objRateColumns[1].SGST;
                        }
                        var lstBodyFlds = objBLGen.GetFieldsId(iCompId, item, "'sRemarks','Item','Units','" + sCGSTCol + "','" + sSGSTCol + "'", 0);
                        objRCMResetSave.BodyFlds = lstBodyFlds;
                        objRCMResetSave.sCGSTCol = sCGSTCol;
                        objRCMResetSave.sSGSTCol = sSGSTCol;
                    }
                    else
                    {
                        // Rate columns filtered for purchases; if none come back nothing is cached
                        // for this type, and the later ScrFlds lookups depend on it being filled.
                        var objRateColumns = objBLGen.GetRatesColumns(item, "Purchase");
                        if (objRateColumns.Count() > 0)
                        {
                            // The last three characters are cut off the column name before it is
                            // used as a screen caption, e.g. a 12-character name keeps its first
                            // 9.
                            string sCGSTCol = objRateColumns[0].CGST.Substring(0, objRateColumns[0].CGST.Length - 3);
                            string sSGSTCol = objRateColumns[1].SGST.Substring(0, objRateColumns[0].CGST.Length - 3);
                            // Screen field ids for both tax columns and Discount; the kind 0
                            // branch later picks them by sCaption.
                            var lstscrFlds = objBLGen.GetScreenFieldIds(item, "'" + sCGSTCol + "','" + sSGSTCol+"','Discount'");
                            objRCMResetSave.ScrFlds = lstscrFlds;
                            objRCMResetSave.sCGSTCol = sCGSTCol;
                            objRCMResetSave.sSGSTCol = sSGSTCol;
                        }
                    }
                    lstObjRCMResetSave.Add(objRCMResetSave);
                }

                List<ClsRMCVoucherData> lstGrid = new List<ClsRMCVoucherData>();

                // An empty grid posts nothing and returns 0.
                if (lstGridData.Count() > 0)
                {
                    // iVType and sVoucherNo remember the previous row's voucher; starting at 0 and
                    // empty makes the first row start a new voucher unless it has type 0 and an
                    // empty number itself.
                    int iVType = 0;
                    string sVoucherNo = string.Empty;
                    RCMResetSave objRCMResetSave = new RCMResetSave();
                    // One expected post per distinct (voucher number, type) pair, e.g. rows V1/5,
                    // V1/5 and V2/5 give 2.
                    TotalVCount = lstGridData.GroupBy(d => new { d.sVNO, d.iVoucherType }).Count();
                    // A voucher is processed when a row's type or number differs from the row
                    // before it, so rows of one voucher must be adjacent; a split voucher would be
                    // loaded and posted twice and the counts would not match.
                    for (int i = 0; i < lstGridData.Count(); i++)
                    {
                        var varvType = lstGridData[i].iVoucherType;
                        var varvVNo = lstGridData[i].sVNO;
                        if (iVType != varvType)
                        {
                            // The cached settings are switched only when the type changes, so they
                            // stay valid across consecutive vouchers of one type.
                            objRCMResetSave = lstObjRCMResetSave.Where(x => x.iVoucherType == varvType).ToList()[0];
                        }
                        if (iVType != varvType || sVoucherNo != varvVNo)
                        {
                            // All rows of the current voucher, taken from the whole list; their
                            // order decides which body row each grid row writes to.
                            lstGrid = lstGridData.Where(x => x.iVoucherType == varvType && x.sVNO == varvVNo).ToList();

                            // Kind 0 takes the screen-data path and is logged as Purchases; any
                            // other kind takes the body-extra path logged as Payments.
                            if (lstGrid[0].iPurPmtType == 0)
                            {
                                if (bClear)
                                {
                                    // Resetting blanks the narration and zeroes tax rates and
                                    // amounts on these rows, so the steps below write empty tax
                                    // values back into the voucher.
                                    lstGrid.ForEach(x => { x.snarration = ""; x.SGST = 0; x.CGST = 0; x.CGSTAmount = 0; x.SGSTAmount = 0; });
                                }
                                Transaction Trans = new Transaction();
                                // The saved voucher is reloaded and edited in place; one that does
                                // not load is not posted, which leaves isuccess short of the
                                // total.
                                Trans = objBLGen.LoadVoucherByVoucherNo(lstGrid[0].iVoucherType, lstGrid[0].sVNO, objTrVoucherW);
                                if (Trans != null)
                                {

                                    // arrBody keeps the unfiltered body rows so bill-wise data can
                                    // still be read after BodyData is cut down to item rows.
                                    var arrBody = Trans.BodyData.ToList();

                                    var arrHeader = Trans.Header;
                                    var arrHExtra = Trans.HeaderExtra;
                                    var arrBody1 = Trans.BodyData;

                                    // Each normal item row's Discount input, the last one if the
                                    // field repeats and 0 if it is missing, in the same order as
                                    // the filtered rows so it can be written back unchanged.
                                    var arrDiscount = arrBody1.Where(p => p.RowType == _RowType.normalItem).Select(p => p.Sales.ScreenData.Where(sd => sd.FieldName == "Discount").Select(sd => Convert.ToDecimal(sd.Input)).LastOrDefault()).ToArray();
                                    // Runs once per original body row, and every pass writes the
                                    // same values, so the result matches a single pass.
                                    for (int l = 0; l < arrBody1.Count(); l++)
                                    {
                                        decimal dDiscount = 0;
                                        // Non-item rows are dropped here, so grid row j writes to
                                        // the j-th normal item row; the voucher needs at least as
                                        // many item rows as the grid has rows for it.
                                        Trans.BodyData = Trans.BodyData.Where(p => p.RowType == _RowType.normalItem).ToArray();
                                        Trans.Header.Flags.Editing = true;

                                        //Get Discount Value Start
                                        for (int k = 0; k < arrBody1[l].Sales.ScreenData.Count(); k++)
                                        {
                                            var s = arrBody1[l].Sales.ScreenData[k].FieldName;
                                            switch (s)
                                            {
                                                case "Discount":
                                                    dDiscount = Convert.ToDecimal(arrBody1[l].Sales.ScreenData[k].Input);
                                                    break;
                                            }

                                        }
                                        //Get Discount Value End


                                        Trans.HeaderExtra = new IdNamePair[1];
                                        Trans.HeaderExtra[0] = new IdNamePair();

                                        // The header extras become a single narration entry: the
                                        // narration field id OR-ed with FieldValue.Tag, holding
                                        // the first grid row's narration.
                                        var iNrtTag = lstObjRCMResetSave.Where(x => x.iVoucherType == objRCMResetSave.iVoucherType).ToList()[0].HeaderFlds.Where(x => x.Tag == "sNarration").ToList()[0].Id;
                                        Trans.HeaderExtra[0].ID = iNrtTag | (int)FieldValue.Tag;
                                        Trans.HeaderExtra[0].Tag = lstGrid[0].snarration;

                                        for (int j = 0; j < lstGrid.Count(); j++)
                                        {
                                            // Each body row gets the voucher total, not its own
                                            // amount: rows of 100 and 200 with CGST amounts 9 and
                                            // 18 and SGST amounts 9 and 18 give 354 when saving,
                                            // and 300 when resetting.
                                            var dExTotal = lstGrid.Sum(x => x.Amount);
                                            if (!bClear)
                                            {
                                                dExTotal = dExTotal + lstGrid.Sum(x => x.CGSTAmount) + lstGrid.Sum(x => x.SGSTAmount);
                                            }

                                            // Screen data is replaced by exactly three entries,
                                            // CGST, SGST and Discount, dropping any other screen
                                            // fields on the row; each id and column map comes from
                                            // the cached screen fields matched by caption.
                                            Trans.BodyData[j].Sales.ScreenData = new ScreenData[3];
                                            Trans.BodyData[j].Sales.ScreenData[0] = new ScreenData();
                                            var lstSCGST = lstObjRCMResetSave.Where(x => x.iVoucherType == objRCMResetSave.iVoucherType).ToList()[0].ScrFlds.Where(x => x.sCaption == objRCMResetSave.sCGSTCol).ToList();
                                            Trans.BodyData[j].Sales.ScreenData[0].FieldId = lstSCGST[0].iFieldId;
                                            Trans.BodyData[j].Sales.ScreenData[0].ColMap = Convert.ToInt16(lstSCGST[0].iColMap);
                                            // Input holds the rate and Value the tax amount from
                                            // the grid row.
                                            Trans.BodyData[j].Sales.ScreenData[0].Input = lstGrid[j].CGST;
                                            Trans.BodyData[j].Sales.ScreenData[0].Value = lstGrid[j].CGSTAmount;

                                            Trans.BodyData[j].Sales.ScreenData[1] = new ScreenData();
                                            var lstSSGST = lstObjRCMResetSave.Where(x => x.iVoucherType == objRCMResetSave.iVoucherType).ToList()[0].ScrFlds.Where(x => x.sCaption == objRCMResetSave.sSGSTCol).ToList();
                                            Trans.BodyData[j].Sales.ScreenData[1].FieldId = lstSSGST[0].iFieldId;
                                            Trans.BodyData[j].Sales.ScreenData[1].ColMap = Convert.ToInt16(lstSSGST[0].iColMap);
                                            Trans.BodyData[j].Sales.ScreenData[1].Input = lstGrid[j].SGST;
                                            Trans.BodyData[j].Sales.ScreenData[1].Value = lstGrid[j].SGSTAmount;

                                            Trans.BodyData[j].Sales.ScreenData[2] = new ScreenData();
                                            var lstDisc = lstObjRCMResetSave.Where(x => x.iVoucherType == objRCMResetSave.iVoucherType).ToList()[0].ScrFlds.Where(x => x.sCaption == "Discount").ToList();
                                            Trans.BodyData[j].Sales.ScreenData[2].FieldId = lstDisc[0].iFieldId;
                                            Trans.BodyData[j].Sales.ScreenData[2].ColMap = Convert.ToInt16(lstDisc[0].iColMap);
                                            // Discount is written back as read, so neither a save
                                            // nor a reset changes it.
                                            Trans.BodyData[j].Sales.ScreenData[2].Input = arrDiscount[j];
                                            
                                            // The two amount slots hold the total with opposite
                                            // signs, e.g. -354 and 354, and the original amounts
                                            // are set to match.
                                            Trans.BodyData[j].Amounts[0] = -dExTotal;
                                            Trans.BodyData[j].Amounts[1] = dExTotal;
                                            
                                            Trans.BodyData[j].OriginalAmounts[0] = -dExTotal;
                                            Trans.BodyData[j].OriginalAmounts[1] = dExTotal;

                                            // Bill-wise settlement is handled once, on the
                                            // voucher's last grid row, reading the unfiltered body
                                            // row at the same index.
                                            if (j == lstGrid.Count() - 1)
                                            {
                                                // Slot 0 is for the first type-0 adjustment, slot 1
                                                // for the first type-1, and slots from 2 on for
                                                // every type-2 entry; with no type-2 entries one
                                                // empty slot 2 is kept, so three type-2 entries give
                                                // 5 slots and none give 3.
                                                int asCount = 2, irCount = 0;
                                                irCount = arrBody[j].BillwiseData.Where(x => x.iRefType == 2).Count();

                                                if (irCount > 0)
                                                {
                                                    asCount = asCount + irCount;
                                                }
                                                else
                                                {
                                                    asCount = asCount + 1;
                                                }
                                                // arrBill is only read by the null check below and
                                                // is not put back into the voucher.
                                                var arrBill = new BillAdjustment[asCount];

                                                if ((arrBody[j].BillwiseData.Where(x => x.iRefType == 0).Count()) > 0)
                                                {
                                                    arrBill[0] = arrBody[j].BillwiseData.Where(x => x.iRefType == 0).ToList()[0];
                                                }
                                                else
                                                {
                                                    arrBill[0] = null;
                                                }
                                                if (arrBody[j].BillwiseData.Where(x => x.iRefType == 1).Count() > 0)
                                                {
                                                    arrBill[1] = arrBody[j].BillwiseData.Where(x => x.iRefType == 1).ToList()[0];
                                                }
                                                else
                                                {
                                                    arrBill[1] = null;
                                                }

                                                if (arrBody[j].BillwiseData.Where(x => x.iRefType == 2).Count() > 0)
                                                {
                                                    int xCount = 2;
                                                    var arrIRBill = arrBody[j].BillwiseData.Where(x => x.iRefType == 2).ToList();

                                                    for (int k = 0; k < arrIRBill.Count; k++)
                                                    {
                                                        arrBill[xCount] = arrIRBill[k];
                                                        xCount = xCount + 1;
                                                    }
                                                }
                                                else
                                                {
                                                    arrBill[2] = null;
                                                }
                                                // With neither a type-1 nor a type-2 adjustment, the
                                                // row's first bill-wise entry is set to the new
                                                // total in every currency field so it matches the
                                                // rewritten amounts; otherwise bill-wise amounts
                                                // stay as loaded.
                                                if (arrBill[1] == null && arrBill[2] == null)
                                                {
                                                    Trans.BodyData[j].BillwiseData[0].mAAdIDBaseCurrency = dExTotal;
                                                    Trans.BodyData[j].BillwiseData[0].mAAdIDInvoiceCurrency = dExTotal;
                                                    Trans.BodyData[j].BillwiseData[0].mAAIDBaseCurrency = dExTotal;
                                                    Trans.BodyData[j].BillwiseData[0].mAAIDInvoiceCurrency = dExTotal;
                                                    Trans.BodyData[j].BillwiseData[0].mBAIDInvoiceCurrency = dExTotal;
                                                    Trans.BodyData[j].BillwiseData[0].mBATDBaseCurrency = dExTotal;
                                                    Trans.BodyData[j].BillwiseData[0].mBATDBillCurrency = dExTotal;
                                                    Trans.BodyData[j].BillwiseData[0].mNativeCurrency = dExTotal;
                                                    Trans.BodyData[j].BillwiseData[0].OriginalAmount = dExTotal;
                                                    Trans.BodyData[j].BillwiseData[0].OriginalAmountTC = dExTotal;
                                                }
                                            }
                                        }
                                    }

                                    // objStatus stays null when no status comes back, and the
                                    // voucher then counts neither as posted nor as rejected.
                                    VoucherPostStatus objStatus = null;
                                    string sMessage = string.Empty;
                                    string sjMessage = string.Empty;

                                    // A non-null app domain id means the code runs inside ASP.NET,
                                    // so the voucher is posted in-process with ids from
                                    // objTrVoucherW; otherwise it goes to the server with the log
                                    // id held in the WPF application properties.
                                    if (HttpRuntime.AppDomainAppId != null)
                                    {
                                        Focus.Transactions.BL.Transactions objBLT = new Focus.Transactions.BL.Transactions();
                                        objBLT.bInfPresent = true;
                                        objStatus = objBLT.PostVoucher(Trans, objTrVoucherW.iLogId, objTrVoucherW.iCompId, objTrVoucherW.iLoginId, ref sjMessage, false, false, 0);
                                    }
                                    else
                                    {
                                        Output odj_Output = Focus.Conn.Connection.CallServeRequest(ServiceType.Trans, TransMethods.PostVoucher, Trans, Convert.ToInt32(Application.Current.Properties["LogId"]));
                                        if (odj_Output != null)
                                        {
                                            objStatus = odj_Output.ReturnData as VoucherPostStatus;
                                        }
                                        // sMessage is filled only on the server path and is logged
                                        // only when the post is rejected.
                                        sMessage = odj_Output.Message;
                                    }
                                    
                                    // A post adds one to isuccess; a rejection logs the server
                                    // message and the first status message and takes one away, so
                                    // one rejection is enough to make the final comparison fail.
                                    if (objStatus != null)
                                    {
                                        if (objStatus.Posted)
                                        {
                                            isuccess = isuccess + 1;
                                        }
                                        else
                                        {
                                            if (sMessage != "")
                                            {
                                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " ResetOrSaveRCMVoucherData Purchases: " + sMessage.ToString());
                                            }
                                            var msg = objStatus.Messages[0].ToString();
                                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " ResetOrSaveRCMVoucherData Purchases: " + msg.ToString());
                                            iret = 0;
                                            isuccess = isuccess - 1;
                                        }
                                    }


                                }


                            }
                            else
                            {
                                // Resetting clears narration, remarks, product, unit and both tax
                                // rates but keeps the amounts, so the tax values computed below
                                // come out as 0.
                                if (bClear)
                                {
                                    lstGrid.ForEach(x => { x.snarration = ""; x.sRemarks = ""; x.iProductCode = 0; x.iUnits = 0; x.sUnits = ""; x.SGST = 0; x.CGST = 0; });
                                }
                                Transaction Trans = new Transaction();
                                // As in the kind 0 branch, a voucher that does not load is not
                                // posted and leaves the count short.
                                Trans = objBLGen.LoadVoucherByVoucherNo(lstGrid[0].iVoucherType, lstGrid[0].sVNO, objTrVoucherW);
                                if (Trans != null)
                                {
                                    var arrHeader = Trans.Header;
                                    var arrHExtra = Trans.HeaderExtra;
                                    var arrBody = Trans.BodyData;

                                    // The first pass drops non-item rows so grid row j maps to the
                                    // j-th item row; later passes repeat the same writes.
                                    for (int i1 = 0; i1 < arrBody.Count(); i1++)
                                    {
                                        Trans.BodyData = Trans.BodyData.Where(p => p.RowType == _RowType.normalItem).ToArray();
                                        Trans.Header.Flags.Editing = true;

                                        Trans.HeaderExtra = new IdNamePair[1];
                                        Trans.HeaderExtra[0] = new IdNamePair();




                                        // The header extras become only the narration entry from
                                        // the first grid row, flagged with FieldValue.Tag.
                                        var iNrtTag = lstObjRCMResetSave.Where(x => x.iVoucherType == objRCMResetSave.iVoucherType).ToList()[0].HeaderFlds.Where(x => x.Tag == "sNarration").ToList()[0].Id;
                                        Trans.HeaderExtra[0].ID = iNrtTag | (int)FieldValue.Tag;
                                        Trans.HeaderExtra[0].Tag = lstGrid[0].snarration;

                                        for (int j = 0; j < lstGrid.Count(); j++)
                                        {
                                            // FATag comes from the grid row's tag value, and the
                                            // body extras are replaced by exactly five entries:
                                            // remarks, item, units, CGST and SGST, each id OR-ed
                                            // with FieldValue.Abrevation.
                                            Trans.BodyData[j].FATag = lstGrid[j].iTagValue;
                                            Trans.BodyData[j].BodyExtra = new IdNamePair[5];
                                            // Each id is the first cached body field whose Tag
                                            // matches; a missing field throws, and the catch then
                                            // ends the whole run with 0.
                                            var iRemarksTag = lstObjRCMResetSave.Where(x => x.iVoucherType == objRCMResetSave.iVoucherType).ToList()[0].BodyFlds.Where(x => x.Tag == "sRemarks").ToList()[0].Id;
                                            Trans.BodyData[j].BodyExtra[0] = new IdNamePair();
                                            Trans.BodyData[j].BodyExtra[0].ID = iRemarksTag | (int)FieldValue.Abrevation;
                                            Trans.BodyData[j].BodyExtra[0].Tag = lstGrid[j].sRemarks;


                                            var iItemTag = lstObjRCMResetSave.Where(x => x.iVoucherType == objRCMResetSave.iVoucherType).ToList()[0].BodyFlds.Where(x => x.Tag == "Item").ToList()[0].Id;
                                            Trans.BodyData[j].BodyExtra[1] = new IdNamePair();
                                            Trans.BodyData[j].BodyExtra[1].ID = iItemTag | (int)FieldValue.Abrevation;
                                            Trans.BodyData[j].BodyExtra[1].Tag = lstGrid[j].iProductCode;

                                            var iUnitTag = lstObjRCMResetSave.Where(x => x.iVoucherType == objRCMResetSave.iVoucherType).ToList()[0].BodyFlds.Where(x => x.Tag == "Units").ToList()[0].Id;
                                            Trans.BodyData[j].BodyExtra[2] = new IdNamePair();
                                            Trans.BodyData[j].BodyExtra[2].ID = iUnitTag | (int)FieldValue.Abrevation;
                                            // A unit id of 0 writes an empty unit name instead of
                                            // looking one up.
                                            if (lstGrid[j].iUnits != 0)
                                            {
                                                string unitname = objBLGen.GetUnitNameByID(lstGrid[j].iUnits);
                                                Trans.BodyData[j].BodyExtra[2].Tag = unitname;
                                            }
                                            else
                                            {
                                                Trans.BodyData[j].BodyExtra[2].Tag = "";
                                            }

                                            var iCGSTTag = lstObjRCMResetSave.Where(x => x.iVoucherType == objRCMResetSave.iVoucherType).ToList()[0].BodyFlds.Where(x => x.Tag == objRCMResetSave.sCGSTCol).ToList()[0].Id;

                                            // Tax amount is the row amount times the rate percent,
                                            // rounded to two places: 1234.56 at rate 9 gives
                                            // 111.1104, stored as 111.11.
                                            decimal dCGST = Math.Round((lstGrid[j].Amount) * (lstGrid[j].CGST / 100), 2);

                                            Trans.BodyData[j].BodyExtra[3] = new IdNamePair();
                                            Trans.BodyData[j].BodyExtra[3].ID = iCGSTTag | (int)FieldValue.Abrevation;
                                            Trans.BodyData[j].BodyExtra[3].Tag = dCGST;

                                            var iSGSTTag = lstObjRCMResetSave.Where(x => x.iVoucherType == objRCMResetSave.iVoucherType).ToList()[0].BodyFlds.Where(x => x.Tag == objRCMResetSave.sSGSTCol).ToList()[0].Id;

                                            decimal dSGST = Math.Round((lstGrid[j].Amount) * (lstGrid[j].SGST / 100), 2);

                                            Trans.BodyData[j].BodyExtra[4] = new IdNamePair();
                                            Trans.BodyData[j].BodyExtra[4].ID = iSGSTTag | (int)FieldValue.Abrevation;
                                            Trans.BodyData[j].BodyExtra[4].Tag = dSGST;
                                        }
                                    }


                                   

                                    VoucherPostStatus objStatus = null;
                                    string sMessage = string.Empty;
                                    string sjMessage = string.Empty;
                                    
                                    // Posted the same way as in the kind 0 branch: in-process
                                    // under ASP.NET, through the server otherwise.
                                    if (HttpRuntime.AppDomainAppId != null)
                                    {
                                        Focus.Transactions.BL.Transactions objBLT = new Focus.Transactions.BL.Transactions();
                                        objBLT.bInfPresent = true;
                                        objStatus = objBLT.PostVoucher(Trans, objTrVoucherW.iLogId, objTrVoucherW.iCompId, objTrVoucherW.iLoginId, ref sjMessage, false, false, 0);
                                    }
                                    else
                                    {
                                        Output odj_Output = Focus.Conn.Connection.CallServeRequest(ServiceType.Trans, TransMethods.PostVoucher, Trans, Convert.ToInt32(Application.Current.Properties["LogId"]));
                                        if (odj_Output != null)
                                        {
                                            objStatus = odj_Output.ReturnData as VoucherPostStatus;
                                        }
                                        sMessage = odj_Output.Message;
                                    }



                                    // Counted as in the kind 0 branch, with rejections logged
                                    // under Payments.
                                    if (objStatus != null)
                                    {
                                        if (objStatus.Posted)
                                        {
                                            isuccess = isuccess + 1;
                                        }
                                        else
                                        {
                                            if (sMessage != "")
                                            {
                                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " ResetOrSaveRCMVoucherData Payments: " + sMessage.ToString());
                                            }
                                            var msg = objStatus.Messages[0].ToString();
                                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " ResetOrSaveRCMVoucherData Payments: " + msg.ToString());
                                            iret = 0;
                                            isuccess = isuccess - 1;
                                        }
                                    }

                                }
                            }
                        }

                        // Remembering the last type and number is what makes the following rows of
                        // the same voucher skip the processing above.
                        iVType = varvType;
                        sVoucherNo = varvVNo;
                    }

                    // 1 only when the successful posts exactly equal the number of distinct
                    // vouchers.
                    if (TotalVCount == isuccess)
                    {
                        iret = 1;
                    }
                    else
                    {
                        iret = 0;
                    }
                }
                return iret;
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing cached field or an index past the end of a
                // list, is logged with its message and returned as 0; vouchers posted earlier in
                // the run are not undone here.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] ResetOrSaveRCMVoucherData : " + ex.Message);
                return 0;
            }
        }
        #endregion


    }
}
