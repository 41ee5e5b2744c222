/*
 * Posts reverse-charge self-invoices built from the rows a user edited in the client grid. The
 * request carries an RCMExceedW payload, holding the source voucher, its stored RCM rows, product
 * categories and flags, plus the grid rows themselves. Each grid row is validated and copied with
 * CGST, SGST and IGST amounts rounded to two decimals, and stored rows whose rates changed are
 * updated in place. An optional self-invoice without vendor account is then reloaded, stripped of
 * lines now covered elsewhere, and either deleted or posted again. Finally bReverseCharge and
 * bClearData choose between PostRCMSelfInvoicesVouchers and ResetOrSaveRCMVoucherData, and the
 * current voucher's tax values are returned to the grid.
 */
using Focus.Common;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using NorvaRa.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        #region Self Invoice

        #region PostSelfInvoiceClick
        /// <summary>
        /// Returns JSON whose returnValue is 4 when Update FA is on for RCM, and 1 with sMsg for a
        /// validation failure or an exception. A value of 3 comes with iValidRows and the per-row
        /// tax list after processing. A value of 0 means there was no voucher, no VoucherData or no
        /// grid rows. sInvNoWithoutVendorAcc names an existing self-invoice without vendor account;
        /// when it is empty, that step is skipped.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult PostSelfInvoiceClick(string objVoucher, List<ClsRMCVoucherData> templstGridData, string sInvNoWithoutVendorAcc="")
        {
            List<RCMSetValues> lstRCMValues = null;
            string sMulTagAndDim = string.Empty;
            int iDivTime;
            int count = 0;
            // CGST, SGST, IGST and drRate are declared once for the whole method and are not reset
            // for each row. The consistency check and the tax amounts therefore read whatever the
            // latest row assigned, and an empty IGST keeps the previous row's IGST.
            decimal CGST=0, SGST=0, IGST=0;
            double drRate = 0;
            BLPreferences objBLPref = null;
            BL_General objGeneral = null;
            try
            {
                if (objVoucher != null)
                {
                    // Posting is refused while the RCM voucher has Update FA enabled; in that case
                    // nothing is validated or saved.
                    if (objBLGen.IsUpdateFAEnabled("RCM"))
                    {
                        return Json(new { returnValue = 4, sMsg = "Update FA checkbox is checked for Self Invoice voucher. Can not post entries unless it is unchecked" });
                    }
                    lstRCMValues = new List<RCMSetValues>();
                    string sMessage = string.Empty;
                    iDivTime = 0;
                    count = 0;
                    CGST = 0; SGST = 0; IGST = 0;
                    drRate = 0;
                    objBLPref = new BLPreferences();
                    objGeneral = new BL_General();
                    // The posted string wraps the voucher JSON together with the stored RCM rows,
                    // product categories and the flags that steer the branches below. Null JSON
                    // values are skipped, so those members keep their defaults.
                    RCMExceedW objData = Newtonsoft.Json.JsonConvert.DeserializeObject<RCMExceedW>(objVoucher, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
                    MetaDataVoucher objVoucherData = objData.VoucherData;
                    if (objVoucherData != null)
                    {
                        // Element 0 of the header list holds the session context, and the rest are
                        // field/value pairs from which DocNo and Date are read. A missing DocNo or
                        // Date throws and comes back as returnValue 1.
                        Header objHeader = objVoucherData.data.header.ToList()[0];
                        // iValidRows is only read here and is returned unchanged with a successful
                        // result.
                        int iValidRows = objHeader.RowsInfo.iValidRows;
                        List<Header> lstHeaderInData = objVoucherData.data.header.ToList().Skip(1).ToList();
                        lstHeaderInData = lstHeaderInData.Where(x => x != null).ToList();
                        bool liteVersion = objHeader.LiteVersion;
                        int iCompanyId = objHeader.CompanyId;
                        Session["CompanyId"] = iCompanyId;
                        int iLoginId = objHeader.LoginId;
                        int iLanguageId = objHeader.LanguageId;
                        int iAccDate = objHeader.AccountingDate;
                        int iVoucherType = objHeader.iVoucherType;
                        string sVoucherAbbre = objHeader.sVoucherAbbreviation;
                        string sCurVNO = Convert.ToString(lstHeaderInData.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                        string sDate = Convert.ToString(lstHeaderInData.Where(x => x.sFieldName == "Date").ToList()[0].FieldValue);
                        // iDivTime holds the voucher date in integer form, or 0 if the Date value
                        // is not numeric. It becomes the Date of every new row and the posting
                        // date passed to PostRCMSelfInvoicesVouchers.
                        if (int.TryParse(sDate, out iDivTime))
                        {
                        }
                        List<List<MetaDataRows>> dtcolData = objVoucherData.data.body.rows;
                        List<ClsRMCVoucherData> lstRCMData = new List<ClsRMCVoucherData>();
                        lstRCMData = objData.RCMData;
                        // Stored rows of the voucher being saved, matched by type and number. Its
                        // first row supplies month or year, sub-ledger and exchange rate for every
                        // grid row, so an empty match throws inside the loop.
                        var lstCurrentVoucherdata = lstRCMData.Where(x => x.iVoucherType == iVoucherType && x.sVNO == sCurVNO).ToList();
                        List<ClsRMCVoucherData> lstRCMVchData = new List<ClsRMCVoucherData>();
                        // Records the type and number of stored vouchers whose rates were changed
                        // from the grid, so their rows can be saved again before posting.
                        List<ClsRMCVoucherData> lstExcludeRows = new List<ClsRMCVoucherData>();
                        // Records whether row 0 carried IGST; every later row must use the same
                        // kind of tax.
                        bool bFirstRowFlag = false;
                        // Each grid row is validated and copied in turn. The first failing check
                        // returns returnValue 1 at once, and nothing from this request is saved.
                        for (int i = 0; i < templstGridData.Count; i++)
                        {
                            decimal CGSTAmt = 0m, SGSTAmt = 0m, IGSTAmt = 0m, Amt = 0m;
                            List<ValidateProduct> lstValidate = new List<ValidateProduct>();
                            ClsRMCVoucherData objRCMData = new ClsRMCVoucherData();
                            objRCMData.iVoucherType = templstGridData[i].iVoucherType;
                            objRCMData.Date = iDivTime;
                            objRCMData.sVNO = Convert.ToString(templstGridData[i].sVNO);
                            objRCMData.sBillNo = Convert.ToString(templstGridData[i].sBillNo);
                            string result3 = Convert.ToString(templstGridData[i].sBillDate);
                            // sBillDate arrives as text and is stored in the integer date form
                            // used by the other date fields.
                            Date employeedate = objBLDate.StringToDate(result3);
                            int Emdateint = objBLDate.DateToInt(employeedate);
                            objRCMData.iBillDate = Emdateint;
                            // A non-zero product code is required. The product's master data is
                            // fetched here for the HSN check further down.
                            if (Convert.ToInt32((templstGridData[i].iProductCode)) != 0)
                            {
                                objRCMData.iProductCode = Convert.ToInt32(templstGridData[i].iProductCode);
                                lstValidate = objBLGen.GetProductData(Convert.ToString(templstGridData[i].iProductCode), ref sMessage);
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] btnSave_Click : Product Code/Name field is mandatory.");
                                return Json(new { returnValue = 1, sMsg = "Product Code/Name field is mandatory." });
                            }
                            // Units (UQC) must be non-zero, and the CGST% and SGST% values must be
                            // non-empty. An empty IGST is allowed and simply skips the IGST
                            // checks.
                            if (Convert.ToInt32(templstGridData[i].iUnits) != 0)
                            {
                                objRCMData.iUnits = Convert.ToInt32(templstGridData[i].iUnits);
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] btnSave_Click : UQC field is mandatory");
                                return Json(new { returnValue = 1, sMsg = "UQC field is mandatory" });
                            }
                            if (Convert.ToString(templstGridData[i].CGST) != "")
                            {
                                objRCMData.CGST = Convert.ToDecimal(templstGridData[i].CGST);
                                CGST = Convert.ToDecimal(templstGridData[i].CGST);
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] btnSave_Click : CGST% field is mandatory");
                                return Json(new { returnValue = 1, sMsg = "CGST% field is mandatory" });
                            }
                            if (Convert.ToString(templstGridData[i].SGST) != "")
                            {
                                objRCMData.SGST = Convert.ToDecimal(templstGridData[i].SGST);
                                SGST = Convert.ToDecimal(templstGridData[i].SGST);
                                // The rate check runs twice: first on CGST+SGST, then on
                                // CGST+SGST+IGST once IGST is known. Example: CGST 9 and SGST 9
                                // give 18, and with IGST 0 the second check tests 18 again. A
                                // return of 0 from GetRatesValid rejects the row.
                                drRate = Convert.ToDouble(Math.Abs((CGST + SGST)));
                                int iApprovedRate = GetRatesValid(drRate);
                                if (iApprovedRate == 0)
                                {
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] btnSave_Click : Tax rate is not valid");
                                    return Json(new { returnValue = 1, sMsg = "Tax rate is not valid" });
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] btnSave_Click : SGST% field is mandatory");
                                return Json(new { returnValue = 1, sMsg = "SGST% field is mandatory" });
                            }
                            if (Convert.ToString(templstGridData[i].IGST) != "")
                            {
                                objRCMData.IGST = Convert.ToDecimal(templstGridData[i].IGST);
                                IGST = Convert.ToDecimal(templstGridData[i].IGST);
                                drRate = Convert.ToDouble(Math.Abs((CGST + SGST + IGST)));
                                int iApprovedRate = GetRatesValid(drRate);
                                if (iApprovedRate == 0)
                                {
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] btnSave_Click : Tax rate is not valid");
                                    return Json(new { returnValue = 1, sMsg = "Tax rate is not valid" });
                                }
                                // Only row 0 sets the flag, and only when its IGST is positive.
                                if (i == 0 && IGST > 0)
                                {
                                    bFirstRowFlag = true;
                                }
                            }
                            if (i > 0)
                            {
                                // Example: row 0 has IGST 18, so the flag is true, and a later row
                                // with CGST 9 and SGST 9 gives 18 > 0 and is rejected. If row 0
                                // used CGST/SGST instead, any later positive IGST is rejected.
                                if ((bFirstRowFlag && (CGST + SGST > 0)) || (!bFirstRowFlag && (IGST > 0)))
                                {
                                    return Json(new { returnValue = 1, sMsg = "All rows must be either CGST/SGST or IGST tax" });
                                }
                            }
                            // Each tax amount is Amount × rate / 100, rounded through a
                            // two-decimal string. For example, 1234.56 at 9% is 111.1104, stored
                            // as 111.11. A zero rate leaves that amount at 0.
                            Amt = Convert.ToDecimal(templstGridData[i].Amount);
                            if (CGST > 0)
                            {
                                CGSTAmt = Convert.ToDecimal((Amt * CGST / 100).ToString("F02"));
                                objRCMData.CGSTAmount = CGSTAmt;
                            }
                            if (SGST > 0)
                            {
                                SGSTAmt = Convert.ToDecimal((Amt * SGST / 100).ToString("F02"));
                                objRCMData.SGSTAmount = SGSTAmt;
                            }
                            if (IGST > 0)
                            {
                                IGSTAmt = Convert.ToDecimal((Amt * IGST / 100).ToString("F02"));
                                objRCMData.IGSTAmount = IGSTAmt;
                            }
                            if (lstValidate.Count > 0)
                            {
                                // A product whose HSN begins with either listed prefix, on a row
                                // above 1500, must carry some tax. A zero tax total rejects the
                                // row and names the product in the message.
                                if (lstValidate[0].HSN.StartsWith("9965") || lstValidate[0].HSN.StartsWith("9967"))
                                {
                                    if (Amt > 1500)
                                    {
                                        decimal iTotalTax = CGSTAmt + SGSTAmt + IGSTAmt;
                                        if (iTotalTax == 0)
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] btnSave_Click : Tax rate is not valid");
                                            return Json(new { returnValue = 1, sMsg = "Tax is mandatory for product '" + lstValidate[0].Name + "'" });
                                        }
                                    }
                                }
                            }
                            // If the stored data already holds this voucher's row for the same
                            // product, that row is checked for changed rates. lstrows holds the
                            // same objects as lstRCMData, so the assignments below change the
                            // stored row itself.
                            if (lstRCMData.Where(x => x.iVoucherType == objRCMData.iVoucherType && x.sVNO == objRCMData.sVNO && x.iProductCode == objRCMData.iProductCode).Count() > 0)
                            {
                                var lstrows = lstRCMData.Where(x => x.iVoucherType == objRCMData.iVoucherType && x.sVNO == objRCMData.sVNO && x.iProductCode == objRCMData.iProductCode).ToList();
                                if (lstrows.Count > 0)
                                {
                                    // Only a rate difference triggers the update. With identical
                                    // rates the stored row is left alone and its voucher is not
                                    // queued for saving again.
                                    if (lstrows[0].CGST != CGST || lstrows[0].SGST != SGST || lstrows[0].IGST != IGST)
                                    {
                                        lstrows[0].CGST = CGST;
                                        lstrows[0].SGST = SGST;
                                        lstrows[0].IGST = IGST;
                                        lstrows[0].CGSTAmount = CGSTAmt;
                                        lstrows[0].SGSTAmount = SGSTAmt;
                                        lstrows[0].IGSTAmount = IGSTAmt;
                                        // Queues the stored voucher's type and number so its
                                        // updated rows are saved before the regular post.
                                        lstExcludeRows.Add(new ClsRMCVoucherData { iVoucherType = objRCMData.iVoucherType, sVNO = objRCMData.sVNO });
                                    }
                                }
                            }
                            // Amount, quantity, narration, book, remarks, tag value and
                            // purchase/payment type are copied from the grid row as entered.
                            objRCMData.Amount = Amt;
                            objRCMData.dQty = Convert.ToDecimal(templstGridData[i].dQty);
                            objRCMData.snarration = Convert.ToString(templstGridData[i].snarration);
                            objRCMData.iBookNo = Convert.ToInt32(templstGridData[i].iBookNo);
                            objRCMData.sRemarks = Convert.ToString(templstGridData[i].sRemarks);
                            objRCMData.iTagValue = Convert.ToInt32(templstGridData[i].iTagValue);
                            // The period depends on bRCMCalculate. When it is false, month and
                            // year come from the first stored row of any voucher; when true, from
                            // the current voucher's first stored row. An empty list throws here.
                            if (!objData.bRCMCalculate)
                            {
                                objRCMData.sMonth = lstRCMData[0].sMonth;
                                objRCMData.sYear = lstRCMData[0].sYear;
                            }
                            else
                            {
                                objRCMData.sMonth = lstCurrentVoucherdata[0].sMonth;
                                objRCMData.sYear = lstCurrentVoucherdata[0].sYear;
                            }
                            // Sub-ledger and exchange rate always come from the current voucher's
                            // stored row, never from the grid.
                            objRCMData.iSubLedger = lstCurrentVoucherdata[0].iSubLedger;

                            objRCMData.iPurPmtType = templstGridData[i].iPurPmtType;
                            objRCMData.dExchangeRate = lstCurrentVoucherdata[0].dExchangeRate;
                            lstRCMVchData.Add(objRCMData);
                        }
                    List<ValidateProduct> lstProducts = objData.Products;
                    // From here lstRCMData holds only other vouchers' stored rows. The current
                    // voucher is represented by the validated grid rows in lstRCMVchData.
                    lstRCMData = lstRCMData.Where(x => lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO) == false).ToList();
                    string sSelfInvoicePostedVNo = objData.sSelfInvoicePostedVNo;
                        // This local objPref carries the company and login for the post and delete
                        // calls below. It shadows the controller's objPref member within this
                        // method.
                        TransVoucherW objPref = new DradeVel.DataStructs.TransVoucherW
                        {
                            iLogId = 1,
                            iCompId = iCompanyId,
                            iLoginId = iLoginId
                        };
                        #region SelfInvoicesWithoutVendorAc
                        // Self-invoice without vendor account: when a voucher number is given,
                        // that voucher is loaded and its lines are compared with the rows being
                        // posted now. It is then either deleted or rewritten and posted again.
                        string sSelfInvoiceVoucherNo = sInvNoWithoutVendorAcc;
                        if (!string.IsNullOrEmpty(sSelfInvoiceVoucherNo))
                        {
                            int itagDim = 0;
                            string dtNarration = string.Empty;
                            var sRCMVoucherSections = objBLPref.GetRCMVouchersSections(iCompanyId, ref sMessage); //For loading Sec Names in Sections Drop Down
                            // The RCM section whose Tag is 2 supplies the voucher type for
                            // loading, deleting and posting again. If no such section exists, the
                            // [0] index throws into the catch block.
                            int iSecTagId = sRCMVoucherSections.Where(x => Convert.ToInt32(x.Tag) == 2).ToList()[0].ID;
                            Focus.Transactions.DataStructs.Transaction objcheck = new Focus.Transactions.DataStructs.Transaction();
                            TransVoucherW objLoadPref = null;
                            objcheck = objBLGen.LoadVoucherByVoucherNo(iSecTagId, sSelfInvoiceVoucherNo, objLoadPref);


                            Focus.Transactions.DataStructs.TransBody[] dtdataInput = objcheck.BodyData;
                            List<ClsRMCVoucherData> lstRCMDataToPost = new List<ClsRMCVoucherData>();
                            ClsRMCVoucherData objData1 = new ClsRMCVoucherData();
                            if (dtdataInput != null)
                            {
                                List<IDNameTag> lstNarFieldInMultiAcc = objBLGen.GetFieldsId(iCompanyId, iSecTagId, "'sNarration'", 1);
                                if (lstNarFieldInMultiAcc.Count > 0)
                                {
                                    if (lstNarFieldInMultiAcc.Where(y => y.Tag == "sNarration").ToList().Count > 0)
                                    {
                                        // HeaderExtra ids are the field id combined by bitwise OR
                                        // with a fixed value. The raw id from GetFieldsId is
                                        // converted the same way before it is compared.
                                        itagDim = lstNarFieldInMultiAcc.Where(y => y.Tag == "sNarration").ToList()[0].Id | 67108864;
                                    }
                                }


                                // The narration comes from the header entry with that combined id;
                                // if no entry matches, dtNarration stays empty.
                                for (int i = 0; i < objcheck.HeaderExtra.Count(); i++)
                                {
                                    if (objcheck.HeaderExtra[i].ID == itagDim)
                                    {
                                        dtNarration = Convert.ToString(objcheck.HeaderExtra[i].Tag);
                                    }
                                }
                                // Rebuilds one ClsRMCVoucherData per body line. Product, quantity,
                                // gross and FA tag come from the line itself, and VNO, BillNo,
                                // BillDate and Remarks from its BodyExtra entries by name. The
                                // three tax rates come from its ScreenData by field name.
                                for (int i = 0; i < dtdataInput.Count(); i++)
                                {
                                    objData1 = new ClsRMCVoucherData();
                                    objData1.snarration = dtNarration;
                                    objData1.iTagValue = objcheck.BodyData[i].FATag;
                                    objData1.iProductCode = objcheck.BodyData[i].Sales.Product;
                                    objData1.dQty = objcheck.BodyData[i].Sales.Quantity;
                                    objData1.Amount = objcheck.BodyData[i].Sales.Gross;
                                    for (int j = 0; j < dtdataInput[i].BodyExtra.Count(); j++)
                                    {
                                        switch (dtdataInput[i].BodyExtra[j].Name)
                                        {
                                            case "VNO":
                                                objData1.sVNO = Convert.ToString(dtdataInput[i].BodyExtra[j].Tag);
                                                break;
                                            case "BillNo":
                                                objData1.sBillNo = Convert.ToString(dtdataInput[i].BodyExtra[j].Tag);
                                                break;
                                            case "BillDate":
                                                objData1.iBillDate = Convert.ToInt32(dtdataInput[i].BodyExtra[j].Tag);
                                                break;
                                            case "Remarks":
                                                objData1.sRemarks = Convert.ToString(dtdataInput[i].BodyExtra[j].Tag);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    for (int j = 0; j < dtdataInput[i].Sales.ScreenData.Count(); j++)
                                    {
                                        switch (dtdataInput[i].Sales.ScreenData[j].FieldName)
                                        {
                                            case "CGST":
                                                objData1.CGST = Convert.ToDecimal(dtdataInput[i].Sales.ScreenData[j].Input);
                                                break;
                                            case "SGST":
                                                objData1.SGST = Convert.ToDecimal(dtdataInput[i].Sales.ScreenData[j].Input);
                                                break;
                                            case "IGST":
                                                objData1.IGST = Convert.ToDecimal(dtdataInput[i].Sales.ScreenData[j].Input);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    lstRCMDataToPost.Add(objData1);
                                }

                                // Gathers the current voucher's grid rows plus the other stored
                                // rows. Any reloaded line whose sVNO equals a SelfInvVoucherNo in
                                // that set is dropped, leaving only the lines the regular posting
                                // does not cover.
                                List<ClsRMCVoucherData> lstSelfInvoiceData = new List<ClsRMCVoucherData>();
                                lstCurrentVoucherdata = lstRCMVchData.Where(x => x.iVoucherType == iVoucherType && x.sVNO == sCurVNO).ToList();
                                lstSelfInvoiceData = lstSelfInvoiceData.Concat(lstCurrentVoucherdata.ToList()).ToList();
                                if (!objData.bRCMCalculate)
                                {
                                    lstRCMData = lstRCMData.Where(x => lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO) == false).ToList();
                                }
                                lstSelfInvoiceData = lstSelfInvoiceData.Concat(lstRCMData.ToList()).ToList();
                                lstRCMDataToPost = lstRCMDataToPost.Where(x => lstSelfInvoiceData.Any(y => y.SelfInvVoucherNo == x.sVNO) == false).ToList();

                                // With no lines left, the without-vendor voucher is deleted. The
                                // result is only logged and does not change the returned value.
                                if (lstRCMDataToPost.Count <= 0)
                                {
                                    Focus.Transactions.DataStructs.VoucherDeleteStatus status = null;
                                    Focus.Transactions.BL.Transactions objTrans = new Focus.Transactions.BL.Transactions();
                                    status = objTrans.DeleteVoucher(iSecTagId, Convert.ToString(sSelfInvoiceVoucherNo), objPref.iLogId, objPref.iCompId, objPref.iLoginId);
                                    if (status.Deleted)
                                    {
                                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GSTTriggersController] PostSelfInvoiceClick  : Self Invoice without VendorAc deleted successfully.");
                                    }
                                    else
                                    {
                                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [GSTTriggersController] PostSelfInvoiceClick  : Self Invoice without VendorAc delete failed - " + status.Errors[0]);
                                    }
                                }
                                else
                                {
                                    // Field ids are fetched again for the rewrite: the header
                                    // narration, the four body tag fields, and the CGST, SGST and
                                    // IGST screen columns with their column maps. Tag ids are ORed
                                    // with their fixed values as when reading, and a field that is
                                    // not found keeps id 0.
                                    itagDim = 0;
                                    int iVNOTagDiminID = 0;
                                    int iBillNoTagDiminID = 0;
                                    int iBillDateTagDiminID = 0;
                                    int iRemarksTagDiminID = 0;
                                    int iCGSTMapID = 0;
                                    short iCGSTmap = 0;
                                    int iSGSTMapID = 0;
                                    short iSGSTmap = 0;
                                    int iIGSTMapID = 0;
                                    short iIGSTmap = 0;
                                    lstNarFieldInMultiAcc = objBLGen.GetFieldsId(iCompanyId, iSecTagId, "'sNarration'", 1);
                                    List<IDNameTag> lstTagsInMultiAcc = objBLGen.GetFieldsId(iCompanyId, iSecTagId, "'VNO','BillNo','BillDate','Remarks'", 0);
                                    List<ClsScreenFields> lstFieldDetail = objBLGen.GetScreenFieldIds(iSecTagId, "'CGST','SGST','IGST'");
                                    if (lstNarFieldInMultiAcc.Count > 0)
                                    {
                                        if (lstNarFieldInMultiAcc.Where(y => y.Tag == "sNarration").ToList().Count > 0)
                                        {
                                            itagDim = lstNarFieldInMultiAcc.Where(y => y.Tag == "sNarration").ToList()[0].Id | 67108864;
                                        }
                                    }
                                    if (lstTagsInMultiAcc.Count > 0)
                                    {
                                        if (lstTagsInMultiAcc.Where(y => y.Tag == "VNO").ToList().Count > 0)
                                        {
                                            iVNOTagDiminID = lstTagsInMultiAcc.Where(y => y.Tag == "VNO").ToList()[0].Id | 16777216;
                                        }
                                        if (lstTagsInMultiAcc.Where(y => y.Tag == "BillNo").ToList().Count > 0)
                                        {
                                            iBillNoTagDiminID = lstTagsInMultiAcc.Where(y => y.Tag == "BillNo").ToList()[0].Id | 16777216;
                                        }
                                        if (lstTagsInMultiAcc.Where(y => y.Tag == "BillDate").ToList().Count > 0)
                                        {
                                            iBillDateTagDiminID = lstTagsInMultiAcc.Where(y => y.Tag == "BillDate").ToList()[0].Id | 16777216;
                                        }
                                        if (lstTagsInMultiAcc.Where(y => y.Tag == "Remarks").ToList().Count > 0)
                                        {
                                            iRemarksTagDiminID = lstTagsInMultiAcc.Where(y => y.Tag == "Remarks").ToList()[0].Id | 16777216;
                                        }
                                    }
                                    if (lstFieldDetail.Count > 0)
                                    {
                                        if (lstFieldDetail.Where(y => y.sCaption == "CGST").ToList().Count > 0)
                                        {
                                            iCGSTMapID = lstFieldDetail.Where(y => y.sCaption == "CGST").ToList()[0].iFieldId;
                                            iCGSTmap = Convert.ToInt16(lstFieldDetail.Where(y => y.sCaption == "CGST").ToList()[0].iColMap);
                                        }
                                        if (lstFieldDetail.Where(y => y.sCaption == "SGST").ToList().Count > 0)
                                        {
                                            iSGSTMapID = lstFieldDetail.Where(y => y.sCaption == "SGST").ToList()[0].iFieldId;
                                            iSGSTmap = Convert.ToInt16(lstFieldDetail.Where(y => y.sCaption == "SGST").ToList()[0].iColMap);
                                        }
                                        if (lstFieldDetail.Where(y => y.sCaption == "IGST").ToList().Count > 0)
                                        {
                                            iIGSTMapID = lstFieldDetail.Where(y => y.sCaption == "IGST").ToList()[0].iFieldId;
                                            iIGSTmap = Convert.ToInt16(lstFieldDetail.Where(y => y.sCaption == "IGST").ToList()[0].iColMap);
                                        }
                                    }
                                    // The loaded voucher is reused as the posting document.
                                    // HeaderExtra is replaced by the narration alone, taken from
                                    // the first remaining line, and BodyData is rebuilt with one
                                    // line per remaining row.
                                    objcheck.HeaderExtra = new Focus.Common.DataStructs.IdNamePair[1];
                                    objcheck.HeaderExtra[0] = new Focus.Common.DataStructs.IdNamePair();
                                    objcheck.HeaderExtra[0].ID = itagDim;
                                    objcheck.HeaderExtra[0].Tag = lstRCMDataToPost[0].snarration;
                                    objcheck.BodyData = new Focus.Transactions.DataStructs.TransBody[lstRCMDataToPost.Count()];
                                    for (int k = 0; k < lstRCMDataToPost.Count(); k++)
                                    {
                                        string sBodyInvoiceNo = string.Empty;
                                        objcheck.BodyData[k] = new Focus.Transactions.DataStructs.TransBody();
                                        objcheck.BodyData[k].FATag = lstRCMDataToPost[k].iTagValue;
                                        objcheck.BodyData[k].Sales = new Focus.Transactions.DataStructs.TransSales();
                                        objcheck.BodyData[k].Sales.Product = lstRCMDataToPost[k].iProductCode;
                                        // Quantity follows the source voucher's kind: the absolute
                                        // row quantity for a Purchase voucher, otherwise 1. When
                                        // the row has no voucher type, the type is found from the
                                        // abbreviation before ':' in sVNO, e.g. "PV:15" looks up
                                        // "PV".
                                        if (lstRCMDataToPost[k].iVoucherType == 0)
                                        {
                                            string sVno = lstRCMDataToPost[k].sVNO;
                                            string[] split = sVno.Split(':');
                                            string verificationCode = split[0];
                                            int iVotetype = objBLGen.GetVoucherTypebyAbbr(iCompanyId, verificationCode);
                                            string stype = objBLPref.PurchasePaymentVoucher(iCompanyId, iVotetype);
                                            if (stype == "Purchase")
                                            {
                                                objcheck.BodyData[k].Sales.Quantity = Math.Abs(lstRCMDataToPost[k].dQty);
                                            }
                                            else
                                            {
                                                objcheck.BodyData[k].Sales.Quantity = 1;
                                            }
                                        }
                                        else
                                        {
                                            var stype = objBLPref.PurchasePaymentVoucher(iCompanyId, lstRCMDataToPost[k].iVoucherType);
                                            if (stype == "Purchase")
                                            {
                                                objcheck.BodyData[k].Sales.Quantity = Math.Abs(lstRCMDataToPost[k].dQty);
                                            }
                                            else
                                            {
                                                objcheck.BodyData[k].Sales.Quantity = 1;
                                            }
                                        }
                                        objcheck.BodyData[k].Sales.Gross = lstRCMDataToPost[k].Amount;
                                        objcheck.BodyData[k].Sales.OrigGross = lstRCMDataToPost[k].Amount;
                                        objcheck.BodyData[k].BodyExtra = new Focus.Common.DataStructs.IdNamePair[4];
                                        // BodyExtra order is fixed as VNO, BillNo, BillDate,
                                        // Remarks. A VNO without ':' gets its voucher type's
                                        // abbreviation in front, e.g. "15" becomes "PV:15", so
                                        // every line stores the abbreviation:number form.
                                        string temp = lstRCMDataToPost[k].sVNO;
                                        if (!temp.Contains(":"))
                                        {
                                            string sVoucherAbbr = objBLGen.GetsAbbrByVType(lstRCMDataToPost[k].iVoucherType, ref sMessage);
                                            sBodyInvoiceNo = sVoucherAbbr + ":" + lstRCMDataToPost[k].sVNO;
                                            objcheck.BodyData[k].BodyExtra[0] = new Focus.Common.DataStructs.IdNamePair();
                                            objcheck.BodyData[k].BodyExtra[0].ID = iVNOTagDiminID;
                                            objcheck.BodyData[k].BodyExtra[0].Tag = sBodyInvoiceNo;
                                        }
                                        else
                                        {
                                            objcheck.BodyData[k].BodyExtra[0] = new Focus.Common.DataStructs.IdNamePair();
                                            objcheck.BodyData[k].BodyExtra[0].ID = iVNOTagDiminID;
                                            objcheck.BodyData[k].BodyExtra[0].Tag = lstRCMDataToPost[k].sVNO;
                                        }

                                        objcheck.BodyData[k].BodyExtra[1] = new Focus.Common.DataStructs.IdNamePair();
                                        objcheck.BodyData[k].BodyExtra[1].ID = iBillNoTagDiminID;
                                        objcheck.BodyData[k].BodyExtra[1].Tag = lstRCMDataToPost[k].sBillNo;
                                        objcheck.BodyData[k].BodyExtra[2] = new Focus.Common.DataStructs.IdNamePair();
                                        objcheck.BodyData[k].BodyExtra[2].ID = iBillDateTagDiminID;
                                        objcheck.BodyData[k].BodyExtra[2].Tag = lstRCMDataToPost[k].iBillDate;
                                        objcheck.BodyData[k].BodyExtra[3] = new Focus.Common.DataStructs.IdNamePair();
                                        objcheck.BodyData[k].BodyExtra[3].ID = iRemarksTagDiminID;
                                        objcheck.BodyData[k].BodyExtra[3].Tag = lstRCMDataToPost[k].sRemarks;
                                        // ScreenData holds the three rate inputs at positions 0, 1
                                        // and 2 (CGST, SGST, IGST), each tied to its screen field
                                        // id and column map.
                                        objcheck.BodyData[k].Sales.ScreenData = new Focus.Transactions.DataStructs.ScreenData[3];
                                        objcheck.BodyData[k].Sales.ScreenData[0] = new Focus.Transactions.DataStructs.ScreenData();
                                        objcheck.BodyData[k].Sales.ScreenData[0].FieldId = iCGSTMapID;
                                        objcheck.BodyData[k].Sales.ScreenData[0].ColMap = iCGSTmap;
                                        objcheck.BodyData[k].Sales.ScreenData[0].Input = lstRCMDataToPost[k].CGST;

                                        objcheck.BodyData[k].Sales.ScreenData[1] = new Focus.Transactions.DataStructs.ScreenData();
                                        objcheck.BodyData[k].Sales.ScreenData[1].FieldId = iSGSTMapID;
                                        objcheck.BodyData[k].Sales.ScreenData[1].ColMap = iSGSTmap;
                                        objcheck.BodyData[k].Sales.ScreenData[1].Input = lstRCMDataToPost[k].SGST;

                                        objcheck.BodyData[k].Sales.ScreenData[2] = new Focus.Transactions.DataStructs.ScreenData();
                                        objcheck.BodyData[k].Sales.ScreenData[2].FieldId = iIGSTMapID;
                                        objcheck.BodyData[k].Sales.ScreenData[2].ColMap = iIGSTmap;
                                        objcheck.BodyData[k].Sales.ScreenData[2].Input = lstRCMDataToPost[k].IGST;
                                    }
                                    Focus.Transactions.DataStructs.VoucherPostStatus SelfPostStatus = null;
                                    Focus.Transactions.BL.Transactions objTran = new Focus.Transactions.BL.Transactions();

                                    // The rebuilt voucher is posted with bInfPresent set. The
                                    // outcome, with sMessage on failure, is only logged and does
                                    // not change the returned value.
                                    objTran.bInfPresent = true;
                                    SelfPostStatus = objTran.PostVoucher(objcheck, objPref.iLogId, objPref.iCompId, objPref.iLoginId, ref sMessage, false, false, 0);
                                    if (SelfPostStatus != null)
                                    {
                                        if (SelfPostStatus.Posted)
                                        {
                                            FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [GSTTriggersController] PostSelfInvoiceClick : Self invoice without vendorAc Self Invoices posted successfully.");
                                        }
                                        else
                                        {
                                            FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [GSTTriggersController] PostSelfInvoiceClick : ReverseCharge Self Invoices without vendorAc posted failed - " + sMessage);
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                        // The main posting runs only when the grid produced rows; with none, the
                        // method falls through to returnValue 0.
                        if (lstRCMVchData != null)
                        {
                            if (lstRCMVchData.Count > 0)
                            {
                                // With bReverseCharge, the current voucher's grid rows are merged
                                // with the other stored rows and posted together with the true
                                // flag, without filtering by product category.
                                if (objData.bReverseCharge)
                                {
                                    List<ClsRMCVoucherData> lstMergerData = new List<ClsRMCVoucherData>();
                                    lstCurrentVoucherdata = lstRCMVchData.Where(x => x.iVoucherType == iVoucherType && x.sVNO == sCurVNO).ToList();
                                    lstMergerData = lstMergerData.Concat(lstCurrentVoucherdata.ToList()).ToList();
                                    // When bRCMCalculate is false, the other stored rows are
                                    // filtered again against the grid rows' voucher type and
                                    // number before the merge.
                                    if (!objData.bRCMCalculate)
                                    {
                                        lstRCMData = lstRCMData.Where(x => lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO) == false).ToList();
                                    }
                                    lstMergerData = lstMergerData.Concat(lstRCMData.ToList()).ToList();

                                    int postsuccess = objBLPref.PostRCMSelfInvoicesVouchers(iCompanyId, objData.iRCMVType, lstMergerData, iDivTime, objData.bMultiEntity, true, objData.sVoucherPrx, sSelfInvoicePostedVNo, objPref, "");
                                    if (postsuccess > 0)
                                    {
                                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] PostSelfInvoiceClick : Data posted successfully.");
                                    }
                                    else
                                    {
                                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] PostSelfInvoiceClick :  Self Invoices data posted failed.");
                                    }
                                }
                                else
                                {
                                    // With bClearData, the other stored rows go to
                                    // ResetOrSaveRCMVoucherData with the clear flag and nothing is
                                    // posted. When no such rows remain, no call is made; a count
                                    // of 1 counts as success.
                                    if (objData.bClearData)
                                    {
                                        lstCurrentVoucherdata = lstRCMVchData.Where(x => x.iVoucherType == iVoucherType && x.sVNO == sCurVNO).ToList();
                                        lstRCMData = lstRCMData.Where(x => lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO) == false).ToList(); // to exclude current row for clear and save
                                        if (lstRCMData.Count() > 0)
                                        {
                                            count = objBLPref.ResetOrSaveRCMVoucherData(iCompanyId, lstRCMData, objData.bClearData, objPref);
                                            if (count == 1)
                                            {
                                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Data posted successfully ");
                                            }
                                            else
                                            {
                                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Data posted failed ");
                                            }
                                        }
                                    }
                                    else if (!objData.bClearData)
                                    {
                                        // Regular save: grid rows of the current voucher are kept
                                        // unless objData.Products lists their product as Exempted,
                                        // Nil or Non-GST. The other stored rows are then appended.
                                        List<ClsRMCVoucherData> lstSelfInvoice = new List<ClsRMCVoucherData>();
                                        lstCurrentVoucherdata = lstRCMVchData.Where(x => x.iVoucherType == iVoucherType && x.sVNO == sCurVNO).ToList();
                                        foreach (var item in lstCurrentVoucherdata)
                                        {
                                            if (!(lstProducts.Where(x => x.iMasterId == item.iProductCode && (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")).Count() > 0))
                                            {
                                                lstSelfInvoice.Add(item);
                                            }
                                        }
                                        if (!objData.bRCMCalculate)
                                        {
                                            lstRCMData = lstRCMData.Where(x => lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO) == false).ToList();
                                        }
                                        lstSelfInvoice = lstSelfInvoice.Concat(lstRCMData.ToList()).ToList();
                                        // Stored vouchers whose rates changed in the loop above,
                                        // other than the current voucher, are saved first with
                                        // their updated rows. This makes the stored data match
                                        // what is posted next.
                                        if (lstExcludeRows.Count > 0)
                                        {
                                            List<ClsRMCVoucherData> lstExcludeData = new List<ClsRMCVoucherData>();
                                            lstExcludeRows = lstExcludeRows.Where(x => lstCurrentVoucherdata.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO) == false).ToList();  // to exclude current row
                                            if (lstExcludeRows.Count > 0)
                                            {
                                                foreach (var item in lstExcludeRows)
                                                {
                                                    lstExcludeData = lstExcludeData.Concat(lstRCMData.Where(x => x.iVoucherType == item.iVoucherType && x.sVNO == item.sVNO).ToList()).ToList();
                                                }
                                                int iupdatesuccess = objBLPref.ResetOrSaveRCMVoucherData(iCompanyId, lstExcludeData, false, objPref);
                                                if (iupdatesuccess == 1)
                                                {
                                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ResetRCMVoucher : Data data updated successfully ");
                                                }
                                                else
                                                {
                                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ResetRCMVoucher : Data updated failed ");
                                                }
                                            }

                                        }
                                        // Posts the combined rows with the false flag. Only a
                                        // positive result counts as success, and either way only a
                                        // log entry follows.
                                        int postsuccess = objBLPref.PostRCMSelfInvoicesVouchers(iCompanyId, objData.iRCMVType, lstSelfInvoice, iDivTime, objData.bMultiEntity, false, objData.sVoucherPrx, sSelfInvoicePostedVNo, objPref, "");
                                        if (postsuccess > 0)
                                        {
                                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Data posted successfully.");
                                        }
                                        else
                                        {
                                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Self Invoices data posted failed.");
                                        }
                                    }
                                }

                                // Builds the values returned to the grid for the current voucher's
                                // rows. For iPurPmtType 0 these are the rates under CGST, SGST and
                                // IGST; otherwise they are the computed amounts under crt, srt and
                                // irt.
                                for (int s = 0; s < lstCurrentVoucherdata.Count; s++)
                                {
                                    RCMSetValues objRCMSetValues = new RCMSetValues();
                                    if (lstCurrentVoucherdata[s].iPurPmtType == 0)
                                    {
                                        if (Convert.ToString(lstCurrentVoucherdata[s].CGST) != "")
                                        {
                                            objRCMSetValues.CGST = "CGST";
                                            objRCMSetValues.CGSTValue = Convert.ToString(lstCurrentVoucherdata[s].CGST);
                                        }
                                        if (Convert.ToString(lstCurrentVoucherdata[s].SGST) != "")
                                        {
                                            objRCMSetValues.SGST = "SGST";
                                            objRCMSetValues.SGSTValue = Convert.ToString(lstCurrentVoucherdata[s].SGST);
                                        }
                                        if (Convert.ToString(lstCurrentVoucherdata[s].IGST) != "")
                                        {
                                            objRCMSetValues.IGST = "IGST";
                                            objRCMSetValues.IGSTValue = Convert.ToString(lstCurrentVoucherdata[s].IGST);
                                        }
                                        objRCMSetValues.iPurPmtType = 0;
                                        lstRCMValues.Add(objRCMSetValues);
                                    }
                                    else
                                    {
                                        if (Convert.ToString(lstCurrentVoucherdata[s].CGST) != "")
                                        {
                                            objRCMSetValues.CGST = "crt";
                                            objRCMSetValues.CGSTValue = Convert.ToString(lstCurrentVoucherdata[s].CGSTAmount);
                                        }
                                        if (Convert.ToString(lstCurrentVoucherdata[s].SGST) != "")
                                        {
                                            objRCMSetValues.SGST = "srt";
                                            objRCMSetValues.SGSTValue = Convert.ToString(lstCurrentVoucherdata[s].SGSTAmount);
                                        }
                                        if (Convert.ToString(lstCurrentVoucherdata[s].IGST) != "")
                                        {
                                            objRCMSetValues.IGST = "irt";
                                            objRCMSetValues.IGSTValue = Convert.ToString(lstCurrentVoucherdata[s].IGSTAmount);
                                        }
                                        objRCMSetValues.iPurPmtType = 1;
                                        lstRCMValues.Add(objRCMSetValues);
                                    }
                                }
                                // iValidRows from the voucher header is passed back unchanged
                                // alongside the per-row values.
                                return Json(new { returnValue = 3, sMsg = "", iValidRows = iValidRows, lstRCMVchData = lstRCMValues });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including the index and conversion failures noted above, are logged
                // and returned as returnValue 1 with their message.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] PostSelfInvoiceClick : " + ex.Message);
                return Json(new { returnValue = 1, sMsg = ex.Message });
            }
            // Reached when objVoucher or VoucherData is null, or when the grid produced no rows.
            return Json(new { returnValue = 0, sMsg = "" });
        }
        #endregion
        #endregion
    }
}
