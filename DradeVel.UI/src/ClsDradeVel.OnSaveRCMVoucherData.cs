/*
 * Builds a list of voucher-data rows from one saved transaction, one row per qualifying body line,
 * and returns it. The first entry of lstTempV picks the mode: a Tag of zero reads item rows and
 * takes each rate straight from the row's screen data. Any other Tag reads every body line whose
 * account has a blank GSTIN and turns tax amounts held in body extra fields into percentages of
 * the line amount. Both modes first take narration, bill number and bill date from the header
 * extra fields. They then map field tags to extra-field IDs, using lstHeaderFlds, lstBodyFlds and
 * rate-column names from objBLGen. Any exception shows a message box, writes a log line, fills
 * sErrMsg and returns null instead of a partial list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Web.UI;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Windows;
using Focus.Common.DataStructs;
using Focus.Common.Constants;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Transactions.DataStructs;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        public List<ClsRMCVoucherData> GetOnSaveRCMVoucherData(int iCompId, Transaction objTr, List<IdNameTag> lstTempV, List<ValidateAccount> lstAccts, List<ValidateProduct> lstProducts, List<IDNameTag> lstHeaderFlds, List<IDNameTag> lstBodyFlds, int iFATagValue, ref string sErrMsg)
        {
            List<ClsRMCVoucherData> lstRcmVch = new List<ClsRMCVoucherData>();
            // This instance is replaced before every row is filled, so each added row is a
            // separate object.
            ClsRMCVoucherData objVD = new ClsRMCVoucherData();
            try
            {
                decimal decSgstP = 0, decCgstP = 0, decIgstP = 0;
                string sNarration = string.Empty, sRemarks = string.Empty;
                string sBillNo = string.Empty;
                string sUnits = string.Empty;
                int iBillDate = 0;
                int iIsIGST = 0;
                decimal decQty = 0, decAmt = 0, decDiscVal = 0;
                string sAdd, sAnd, schk;

                var lstBody = objTr.BodyData;
                int iVoucherType = objTr.Header.VoucherType;
                string sVoucherNo = objTr.Header.DocNo;
                int iDate = objTr.Header.Date;
                // The transaction date is an int and is converted through objBLDate; the month and
                // year strings below are taken from the converted DateTime.
                DateTime dt = Convert.ToDateTime(objBLDate.IntToDateTime(iDate));
                // Zero-pads the month to two digits: March gives "03", November gives "11".
                string sMonth = dt.Month < 10 ? "0" + dt.Month.ToString() : Convert.ToString(dt.Month);
                string sYear = Convert.ToString(dt.Year);

                // Only lstTempV[0] is read; an empty lstTempV throws here and the catch returns
                // null.
                if (Convert.ToInt32(lstTempV[0].Tag) == 0)
                {
                    int ictrl = 0, ibtrl = 0, ivalctrl1 = 0, ivalctrl2 = 0, ivalctrl3 = 0;
                    sAdd = string.Empty; sAnd = string.Empty; schk = string.Empty;
                    var lstCtrls = objBLGen.GetRatesColumns(iVoucherType, "Purchase");

                    if (lstCtrls.Count() > 0)
                    {
                        // Cuts the last three characters off the rate column name to get the
                        // screen field name matched against ScreenData below; a 10-character name
                        // keeps its first 7. All three cuts use the length of the CGST name.
                        sAdd = lstCtrls[0].CGST.Substring(0, lstCtrls[0].CGST.Length - 3);
                        sAnd = lstCtrls[1].SGST.Substring(0, lstCtrls[0].CGST.Length - 3);
                        schk = lstCtrls[2].IGST.Substring(0, lstCtrls[0].CGST.Length - 3);
                    }

                    // The header field Id is OR'd with 67108864 to form the ID that HeaderExtra
                    // entries carry. If the tag is absent the value stays 0, so only a HeaderExtra
                    // entry with ID 0 would match it.
                    if (lstHeaderFlds.Where(y => y.Tag == "sNarration").Count() > 0) { ictrl = lstHeaderFlds.Where(y => y.Tag == "sNarration").ToList()[0].Id | 67108864; }
                    if (lstHeaderFlds.Where(y => y.Tag == "BillNo").Count() > 0) { ivalctrl1 = lstHeaderFlds.Where(y => y.Tag == "BillNo").ToList()[0].Id | 67108864; }
                    if (lstHeaderFlds.Where(y => y.Tag == "BillDate").Count() > 0) { ivalctrl2 = lstHeaderFlds.Where(y => y.Tag == "BillDate").ToList()[0].Id | 67108864; }
                    if (lstHeaderFlds.Where(y => y.Tag == "IsIGST").Count() > 0) { ivalctrl3 = lstHeaderFlds.Where(y => y.Tag == "IsIGST").ToList()[0].Id | 67108864; }

                    // Each HeaderExtra entry is tested against all four IDs; if several entries
                    // share an ID, the last one read wins.
                    for (int i = 0; i < objTr.HeaderExtra.Count(); i++)
                    {
                        if (objTr.HeaderExtra[i].ID == ictrl) { sNarration = Convert.ToString(objTr.HeaderExtra[i].Tag); }
                        if (objTr.HeaderExtra[i].ID == ivalctrl1) { sBillNo = Convert.ToString(objTr.HeaderExtra[i].Tag); }
                        if (objTr.HeaderExtra[i].ID == ivalctrl2) { iBillDate = Convert.ToInt32(objTr.HeaderExtra[i].Tag); }
                        if (objTr.HeaderExtra[i].ID == ivalctrl3) { iIsIGST = Convert.ToInt32(objTr.HeaderExtra[i].Tag); }
                    }

                    for (int i = 0; i < lstBody.Count(); i++)
                    {
                        // Only rows of type Item produce output; other row types are skipped
                        // without affecting any state.
                        if (objTr.BodyData[i].RowType == Focus.Common.DataStructs._RowType.Item)
                        {
                            decAmt = objTr.BodyData[i].Sales.Gross;
                            int iBookNo = objTr.BodyData[i].Book;
                            int iProduct = objTr.BodyData[i].Sales.Product;
                            int iUnit = objTr.BodyData[i].Sales.Unit;
                            decQty = objTr.BodyData[i].Sales.Quantity;

                            ibtrl = objTr.BodyData[i].Sales.ScreenData.Count();

                            // decDiscVal and the three rates are declared outside the loop and are
                            // reset per row. A row with no Discount or rate field gets zero.
                            decDiscVal = 0; decCgstP = 0; decSgstP = 0; decIgstP = 0;
                            // Field names are compared exactly; the last screen-data entry with a
                            // matching name sets the value. Discount is read from Value and the
                            // rates from Input.
                            for (int n = 0; n < ibtrl; n++)
                            {
                                if (objTr.BodyData[i].Sales.ScreenData[n].FieldName == "Discount")
                                {
                                    decDiscVal = objTr.BodyData[i].Sales.ScreenData[n].Value;
                                }
                                if (objTr.BodyData[i].Sales.ScreenData[n].FieldName == sAdd)
                                {
                                    decCgstP = objTr.BodyData[i].Sales.ScreenData[n].Input;
                                }
                                if (objTr.BodyData[i].Sales.ScreenData[n].FieldName == sAnd)
                                {
                                    decSgstP = objTr.BodyData[i].Sales.ScreenData[n].Input;
                                }
                                if (objTr.BodyData[i].Sales.ScreenData[n].FieldName == schk)
                                {
                                    decIgstP = objTr.BodyData[i].Sales.ScreenData[n].Input;
                                }
                            }

                            // Discount is taken off the gross amount: Gross 1000 with Discount 50
                            // gives an Amount of 950.
                            if (decDiscVal != decimal.Zero)
                            {
                                decAmt = decAmt - decDiscVal;
                            }

                            objVD = new ClsRMCVoucherData();
                            objVD.iVoucherType = iVoucherType;
                            objVD.Date = iDate;
                            objVD.sVoucherName = lstTempV[0].Name;
                            objVD.sVNO = sVoucherNo;
                            objVD.sBillNo = sBillNo;
                            objVD.iBillDate = iBillDate;
                            // Takes the first account whose iMasterId equals the row's Book.
                            // ToList()[0] throws ArgumentOutOfRangeException when there is no
                            // match, which ends in the catch and a null result.
                            objVD.iBookNo = lstAccts.Where(x => x.iMasterId == iBookNo).ToList()[0].iMasterId;
                            objVD.sCutsVendor = lstAccts.Where(x => x.iMasterId == iBookNo).ToList()[0].Name;
                            objVD.Amount = decAmt;
                            objVD.iProductCode = iProduct;
                            // The unit comes from the product list, not from the row's own Unit; a
                            // missing product throws as above.
                            objVD.iUnits = lstProducts.Where(x => x.iMasterId == iProduct).ToList()[0].iUnit;
                            objVD.dQty = decQty;
                            objVD.CGST = decCgstP;
                            objVD.SGST = decSgstP;
                            objVD.IGST = decIgstP;
                            objVD.snarration = sNarration;
                            objVD.sRemarks = "";

                            objVD.iTagValue = iFATagValue;
                            objVD.sMonth = sMonth;
                            objVD.sYear = sYear;
                            // Item-row mode stores 0 here and line mode stores 1, which tells the
                            // two kinds of row apart.
                            objVD.iPurPmtType = 0;
                            objVD.iIsIGST = iIsIGST;

                            // The abbreviation is fetched again for every row, always with the
                            // same voucher type.
                            string sAbbr = objBLGen.GetsAbbrByVType(iVoucherType, ref sError);

                            // Joins abbreviation and document number with a colon: "PV" and "12"
                            // give "PV:12".
                            objVD.SelfInvVoucherNo = sAbbr + ":" + sVoucherNo;

                            lstRcmVch.Add(objVD);
                        }
                    }
                }
                else
                {
                    string sCgst = string.Empty; string sSgst = string.Empty; string sIgst = string.Empty;
                    int ictrl = 0, ivalctrl1 = 0, ivalctrl2 = 0, ivalctrl3 = 0, ivalctrl4 = 0;
                    int ivalctrl = 0, ibtrl1 = 0, ibtrl2 = 0, ibtrl3 = 0, ivalctrl5 = 0, ivalctrl6 = 0, ivalctrl7 = 0;

                    // This mode passes an empty string rather than "Purchase" and keeps the full
                    // column names uncut, because they are turned into field IDs below.
                    var lstCtrls = objBLGen.GetRatesColumns(iVoucherType, "");

                    if (lstCtrls.Count() > 0)
                    {
                        sCgst = lstCtrls[0].CGST; sSgst = lstCtrls[1].SGST; sIgst = lstCtrls[2].IGST;
                    }

                    if (lstHeaderFlds.Where(y => y.Tag == "sNarration").Count() > 0) { ictrl = lstHeaderFlds.Where(y => y.Tag == "sNarration").ToList()[0].Id | 67108864; }
                    if (lstHeaderFlds.Where(y => y.Tag == "BillNo").Count() > 0) { ivalctrl1 = lstHeaderFlds.Where(y => y.Tag == "BillNo").ToList()[0].Id | 67108864; }
                    if (lstHeaderFlds.Where(y => y.Tag == "BillDate").Count() > 0) { ivalctrl2 = lstHeaderFlds.Where(y => y.Tag == "BillDate").ToList()[0].Id | 67108864; }

                    // Body field Ids are OR'd with 16777216 to match the IDs carried by BodyExtra
                    // entries; an absent tag leaves 0.
                    if (lstBodyFlds.Where(y => y.Tag == "sRemarks").Count() > 0) { ibtrl1 = lstBodyFlds.Where(y => y.Tag == "sRemarks").ToList()[0].Id | 16777216; }
                    if (lstBodyFlds.Where(y => y.Tag == "Item").Count() > 0) { ibtrl2 = lstBodyFlds.Where(y => y.Tag == "Item").ToList()[0].Id | 16777216; }
                    if (lstBodyFlds.Where(y => y.Tag == "Units").Count() > 0) { ibtrl3 = lstBodyFlds.Where(y => y.Tag == "Units").ToList()[0].Id | 16777216; }

                    // Each rate column name is resolved to a field id and OR'd the same way.
                    // ivalctrl4, ivalctrl6 and ivalctrl3 end up holding the CGST, SGST and IGST
                    // BodyExtra IDs.
                    ivalctrl = objBLGen.getFieldId(iCompId, iVoucherType, sCgst, 0);
                    ivalctrl4 = ivalctrl | 16777216;

                    ivalctrl5 = objBLGen.getFieldId(iCompId, iVoucherType, sSgst, 0);
                    ivalctrl6 = ivalctrl5 | 16777216;

                    ivalctrl7 = objBLGen.getFieldId(iCompId, iVoucherType, sIgst, 0);
                    ivalctrl3 = ivalctrl7 | 16777216;

                    // IsIGST is not read in this mode, so iIsIGST keeps its initial 0 and is never
                    // assigned to the rows.
                    for (int i = 0; i < objTr.HeaderExtra.Count(); i++)
                    {
                        if (objTr.HeaderExtra[i].ID == ictrl) { sNarration = Convert.ToString(objTr.HeaderExtra[i].Tag); }
                        if (objTr.HeaderExtra[i].ID == ivalctrl1) { sBillNo = Convert.ToString(objTr.HeaderExtra[i].Tag); }
                        if (objTr.HeaderExtra[i].ID == ivalctrl2) { iBillDate = Convert.ToInt32(objTr.HeaderExtra[i].Tag); }
                    }

                    for (int i = 0; i < lstBody.Count(); i++)
                    {
                        // In this mode the account comes from the line's Code, not from Book as in
                        // item-row mode.
                        int iBookNo = objTr.BodyData[i].Code;
                        // Reset per line, so a line with no Item field keeps product 0.
                        int iProduct = 0;

                        // Only lines whose account has an empty or all-space GSTIN are used. A
                        // null GSTIN makes Trim() throw, which ends in the catch.
                        if (lstAccts.Where(x => x.iMasterId == iBookNo && string.IsNullOrEmpty(x.GSTIN.Trim())).ToList().Count() > 0)
                        {
                            // Every line takes its amount from OrigAmount. decAmt is not reset for
                            // lines that fail the GSTIN check. The three rates, sRemarks and sUnits
                            // are reset per line, so a line missing one of these fields gets zero
                            // or an empty string.
                            decAmt = objTr.BodyData[i].OrigAmount;
                            decCgstP = 0; decSgstP = 0; decIgstP = 0; sRemarks = string.Empty; sUnits = string.Empty;

                            for (int n = 0; n < objTr.BodyData[i].BodyExtra.Count(); n++)
                            {
                                if (objTr.BodyData[i].BodyExtra[n].ID == ibtrl1)
                                {
                                    sRemarks = Convert.ToString(objTr.BodyData[i].BodyExtra[n].Tag);
                                }

                                if (objTr.BodyData[i].BodyExtra[n].ID == ibtrl2)
                                {
                                    iProduct = Convert.ToInt32(objTr.BodyData[i].BodyExtra[n].Tag);
                                }

                                if (objTr.BodyData[i].BodyExtra[n].ID == ibtrl3)
                                {
                                    sUnits = Convert.ToString(objTr.BodyData[i].BodyExtra[n].Tag);
                                }

                                if (objTr.BodyData[i].BodyExtra[n].ID == ivalctrl4)
                                {
                                    decCgstP = Convert.ToDecimal(objTr.BodyData[i].BodyExtra[n].Tag);
                                    // Turns the stored tax amount into a percentage of the line
                                    // amount, rounded to two places: 90 on 1000 gives 9.00. A zero
                                    // amount makes the division throw DivideByZeroException, which
                                    // ends in the catch.
                                    decCgstP = Math.Round((decCgstP * 100) / decAmt, 2);
                                }

                                if (objTr.BodyData[i].BodyExtra[n].ID == ivalctrl6)
                                {
                                    decSgstP = Convert.ToDecimal(objTr.BodyData[i].BodyExtra[n].Tag);
                                    decSgstP = Math.Round((decSgstP * 100) / decAmt, 2);
                                }

                                if (objTr.BodyData[i].BodyExtra[n].ID == ivalctrl3)
                                {
                                    decIgstP = Convert.ToDecimal(objTr.BodyData[i].BodyExtra[n].Tag);
                                    decIgstP = Math.Round((decIgstP * 100) / decAmt, 2);
                                }
                            }

                            // Skips lines whose product is in the Exempted, Nil or Non-GST
                            // category. A product id found in no entry of lstProducts, including
                            // 0, passes and is written.
                            if (lstProducts.Where(x => x.iMasterId == iProduct && (x.ProdCategory == "Exempted" || x.ProdCategory=="Nil" || x.ProdCategory=="Non-GST")).ToList().Count()==0)
                            {
                                objVD =  new ClsRMCVoucherData();
                            objVD.iVoucherType = iVoucherType;
                            objVD.Date = iDate;
                            objVD.sVoucherName = lstTempV[0].Name;
                            objVD.sVNO = sVoucherNo;
                            objVD.sBillNo = sBillNo;
                            objVD.iBillDate = iBillDate;
                            objVD.iBookNo = lstAccts.Where(x => x.iMasterId == iBookNo).ToList()[0].iMasterId;
                            objVD.sCutsVendor = lstAccts.Where(x => x.iMasterId == iBookNo).ToList()[0].Name;
                            objVD.Amount = decAmt;
                            objVD.iProductCode = iProduct;
                            // Quantity is fixed at one in this mode, since lines carry an amount
                            // rather than a quantity.
                            objVD.dQty = decimal.One;
                            objVD.sUnits = sUnits;
                            objVD.CGST = decCgstP;
                            objVD.SGST = decSgstP;
                            objVD.IGST = decIgstP;
                            objVD.snarration = sNarration;
                            objVD.sRemarks = sRemarks;

                            objVD.iTagValue = iFATagValue;
                            objVD.sMonth = sMonth;
                            objVD.sYear = sYear;
                            // Marks these rows as coming from line mode, as opposed to the 0
                            // stored for item rows.
                            objVD.iPurPmtType = 1;

                            string sAbbr = objBLGen.GetsAbbrByVType(iVoucherType, ref sError);

                            objVD.SelfInvVoucherNo = sAbbr + ":" + sVoucherNo;

                            lstRcmVch.Add(objVD);
                            }
                        }
                    }
                }

                // The list may be empty when no line qualifies; callers get null only through the
                // catch.
                return lstRcmVch;
            }
            catch (Exception ee)
            {
                // The same handling covers every failure above: missing accounts or products, null
                // GSTIN, zero amounts and bad conversions of Tag values.
                FMessageBox.Show(ee.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetCurrentVoucherData : " + ee.Message);
                // sErrMsg is only written on failure; on success it keeps whatever the caller
                // passed in.
                sErrMsg = ee.Message;
                return null;
            }
        }
    }
}
