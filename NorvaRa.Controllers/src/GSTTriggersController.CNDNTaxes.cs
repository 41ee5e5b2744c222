/*
 * Builds the HTML table rows for the tax lines of a credit or debit note and returns them as JSON
 * for client script to insert. For a new entry it emits one blank row. When editing, it walks the
 * posted tax lines, turns each line's CGST, SGST, IGST and cess amounts into percentage rates,
 * snaps those rates onto a fixed list of allowed rates, and writes one row per line. The static
 * flag BL_General.bCrDrbodyFlds picks between an account-and-invoice row layout and an item-based
 * row layout, and the JSON Status tells the caller which one was used. A voucher-mapping lookup
 * decides whether the extra purchase columns appear, and the client handler focusinaddtaxslabrow
 * is always wired to the last cell of each row.
 */
#region NameSpaces
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using DradeVel.DataStructs;
using DradeVel.Help;
using Newtonsoft.Json.Linq;
using Focus.Common;
using Focus.Common.DataStructs;

#endregion


namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {


        /// <summary>
        /// Accepts only POST. Takes the posted tax lines, an inclusive flag, an edit flag, the
        /// voucher type and the company id. Returns JSON whose retLstTaxes holds row markup, whose
        /// DNCNPurchase is "Yes" or "No", and whose Status is 0 or 1 depending on the layout.
        /// </summary>
        [HttpPost]
        public ActionResult GETCNDNTaxs(List<DradeVel.DataStructs.CNDNTaxes> LstTaxes, int InclusiveOrNot, Boolean bEditCaseOrNot, int iVoucherType, int iCompanyId)
        {
            // All row markup is built by concatenation into this one string. It is the only
            // rendered output, and it is returned whole at the end.
            string sHTML = "";
            // The company id goes into session state before any lookup runs, whichever branch is
            // taken afterwards.
            Session["CompanyId"] = iCompanyId;
            // Passed by ref to several business calls and never reset, so a message set by an
            // early call stays here and is written to the log again by every later inclusive row.
            string sException = string.Empty;
            // Reassigned for each row. It holds that row's sum of the four tax amounts, taken
            // before they are turned into rates.
            decimal dTotTax = 0;
            Boolean boolDebitEntryCrDr = false;
            // Only the invoice product lookup in the account layout uses the year id.
            int IyearId = FConvert.GetYearId(iCompanyId);


            // Only the first entry of this mapping list is ever examined, and only to set
            // boolDebitEntryCrDr.
            List<CLsCreditNotesBT> LstPurchasemapdCrNote = GetVouchersmappingDebitNotes(iCompanyId, iVoucherType, ref sException);
            // These three lists are fetched once and reused by every row. The state list is also
            // returned to the client in the Status 1 response.
            List<IDName> LstTypeofPurchase = GetTypeofPurchase();
            List<DradeVel.DataStructs.clsAccount> lstAccounts = objBlWGen.GetStates();
            List<DradeVel.DataStructs.ItemUnit> LstItems = objBlWGen.GetProductsNotinGroup();
            if (LstPurchasemapdCrNote.Count > 0)
            {
                // An empty list, a first entry for a different voucher type, or any other section
                // name leaves the flag false. For example, a first entry matching iVoucherType
                // with section "CN-Purchase" sets it true, and the type-of-purchase column is then
                // added.
                if (LstPurchasemapdCrNote[0].iVoucherType == iVoucherType)
                {
                    if (LstPurchasemapdCrNote[0].sSectionName == "DN-Purchase" || LstPurchasemapdCrNote[0].sSectionName == "CN-Purchase")
                    {
                        boolDebitEntryCrDr = true;
                    }
                }
            }


            // New entry: exactly one row with suffix 0 is emitted. Its amount comes from
            // LstTaxes[0], so the posted list must hold at least one element here.
            if (bEditCaseOrNot == false)
            {
                sHTML += "<tr>";
                // The hidden ddItem0 carries the chosen product id and starts at 0. The visible
                // txtItem0 is bound to the datalist 'Items' and calls getItemIdByItemname on blur.
                sHTML += "<td hidden><input type='text' list='Items' id='ddItem0' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='0'  ></td>";
                sHTML += "<td><input type='text' list='Items' id='txtItem0' class='form-control input-sm gtextbox grequired' style='text-align:left; height: 23px;min-width: 90px;' value='' onblur ='getItemIdByItemname(this)'></td>";
                // The format-and-parse step rounds the amount to two decimals, so 12.348 is shown
                // as 12.35.
                sHTML += "<td><input type='text' id='txtAmount0' class='form-control input-sm gtextbox decimal clsamt' style='text-align:right; height: 23px;' value=" + Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[0].Amount)) + " /></td>";
                // The tax cells of a new row start empty; rates appear only in edit rows.
                sHTML += "<td><input type='text' id='txtCGST0' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;'  /></td>";
                sHTML += "<td><input type='text' id='txtSGST0' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;'  /></td>";
                sHTML += "<td><input type='text' id='txtIGST0' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' /></td>";
                // Purchase case: cess is followed by a type-of-purchase select, which becomes the
                // last cell and so carries the row handler.
                if (boolDebitEntryCrDr)
                {
                    sHTML += "<td><input type='text' id='txtCess0' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' /></td>";
                    // focusinaddtaxslabrow fires when this select loses focus. In the non-purchase
                    // layout it fires instead when the cess box gains focus.
                    sHTML += "<td style='min-width:200px; max-width:200px;height:28px;'><select id='ddTypeofPurchase0' class='form-control' style='height:25px;' onblur = \"focusinaddtaxslabrow(this)\">";

                    foreach (IDName Type in LstTypeofPurchase)
                    {
                        // In a new row the option whose ID is 3 starts selected. Edit rows select
                        // the saved value instead.
                        if (Type.ID == 3)
                        {
                            // Names are HTML-encoded, while the integer ids are written as they
                            // are.
                            sHTML += "<option value = '" + Type.ID + "' selected='selected' >" + HttpUtility.HtmlEncode(Type.Name) + " </option>";
                        }
                        else
                        {
                            sHTML += "<option value = '" + Type.ID + "'>" + HttpUtility.HtmlEncode(Type.Name) + " </option>";
                        }
                    }
                    sHTML += "</select></td>";
                }
                else
                {
                    // Without the purchase column, the cess box is the last cell, so the row
                    // handler is attached to it on focusin.
                    sHTML += "<td><input type='text' id='txtCess0' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' onfocusin = \"focusinaddtaxslabrow(this)\" /></td>";
                }
                sHTML += "</tr>";
            }
            else
            {
                // This static flag chooses the layout. When set, each row shows account, invoice,
                // product, date, value, rates, inclusive check, hidden state and reason columns.
                // When clear, each row is item-based, matching the new-entry row.
                if (BL_General.bCrDrbodyFlds)
                {
                    // tr1 advances once per emitted row, so it always equals i. It forms the id
                    // suffix that lets the client address row n.
                    Int32 tr1 = 0;
                    // The accounts to post to and the reason list are loaded once for all rows.
                    List<AccountTopost> AccountNames = objBlWGen.GetAccountPost(iCompanyId);
                    List<IDName> ListResIssLst = GetResonIssueNotesData();

                    if (LstTaxes.Count() > 0)
                    {
                        for (int i = 0; i < LstTaxes.Count; i++)
                        {
                            // Converts the stored integer date through objBLDate.IntToDateTime and
                            // writes it back into the posted object as dd/MM/yyyy. The
                            // invoice-date cell later reads that field.
                            LstTaxes[i].sInvoiceDateb = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(LstTaxes[i].iInvoiceDateb))).ToString("dd/MM/yyyy");
                            // Every amount is cut to two decimals by the same format-and-parse
                            // step before any rate math, so the rates come from rounded values.
                            decimal amount = Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].Amount));
                            decimal CGSTAmount = Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].CGSTAmount));
                            decimal SGSTAmount = Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].SGSTAmount));
                            decimal IGSTAmount = Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].IGSTAmount));
                            decimal CessAmount = Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].CessAmount));
                            // The saved type of purchase is kept so its option can be preselected
                            // later in the row.
                            int TypeofPurchase = Convert.ToInt32(LstTaxes[i].iTypeofPurchase);
                            // This total of all four taxes is what the inclusive formula subtracts
                            // from the amount to get the taxable base.
                            dTotTax = IGSTAmount + CGSTAmount + SGSTAmount + CessAmount;
                            // InclusiveOrNot 1 treats the posted amount as possibly tax-inclusive.
                            // Any other value divides by the posted amount directly.
                            if (InclusiveOrNot == 1)
                            {
                                // The posting-account settings for the voucher's body fields are
                                // fetched again for every row. Entries are matched by sFieldName
                                // "CGST", "IGST" or "Cess".
                                List<DradeVel.DataStructs.AccountToPost> LstAccList = objBLGen.GetBodyFieldsPostAccounts(iVoucherType, ref sException);
                                List<IDName> LstVType = objBLGen.GetVTypesByBaseVType("4096", ref sException, iCompanyId);
                                // After filtering, a non-empty list means the current voucher type
                                // is among those returned for base "4096".
                                LstVType = LstVType.Where(x => x.ID == iVoucherType).ToList();
                                if (LstVType.Count > 0)
                                {
                                    if (LstAccList.Count > 0)
                                    {
                                        // Isactive stays false unless a matching field entry
                                        // exists for a tax that is actually positive.
                                        Boolean Isactive = false;
                                        // CGST is tried first and needs both CGST and SGST above
                                        // zero. IGST is consulted only when that test fails. In
                                        // each case the first matching entry's bDebitAcctToPost
                                        // decides.
                                        if (LstAccList.Where(x => x.sFieldName == "CGST").Count() > 0 && CGSTAmount > 0 && SGSTAmount > 0)
                                        {
                                            Isactive = LstAccList.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                        }
                                        else if (LstAccList.Where(x => x.sFieldName == "IGST").Count() > 0 && IGSTAmount > 0)
                                        {
                                            Isactive = LstAccList.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                        }
                                        if (Isactive)
                                        {
                                            // When flagged, the taxes are added to the amount so
                                            // that subtracting dTotTax later gives back the posted
                                            // amount. Example: Amount 1000, CGST 90, SGST 90,
                                            // flagged: amount becomes 1180, the divisor is 1180 −
                                            // 180 = 1000, and the CGST rate is 9.
                                            amount = amount + IGSTAmount + CGSTAmount + SGSTAmount;
                                        }
                                        // Cess is added under its own flag, independently of the
                                        // CGST/IGST decision.
                                        if (LstAccList.Where(x => x.sFieldName == "Cess").Count() > 0 && CessAmount > 0)
                                        {
                                            if (LstAccList.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                                            {
                                                amount = amount + CessAmount;
                                            }
                                        }
                                    }
                                }
                                // Repeats the same adjustment for base "3840", reusing LstAccList
                                // and starting from whatever amount the first check produced.
                                LstVType = objBLGen.GetVTypesByBaseVType("3840", ref sException, iCompanyId);
                                LstVType = LstVType.Where(x => x.ID == iVoucherType).ToList();
                                if (LstVType.Count > 0)
                                {
                                    if (LstAccList.Count > 0)
                                    {
                                        Boolean Isactive = false;
                                        if (LstAccList.Where(x => x.sFieldName == "CGST").Count() > 0 && CGSTAmount > 0 && SGSTAmount > 0)
                                        {
                                            Isactive = LstAccList.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                        }
                                        else if (LstAccList.Where(x => x.sFieldName == "IGST").Count() > 0 && IGSTAmount > 0)
                                        {
                                            Isactive = LstAccList.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                        }
                                        if (Isactive)
                                        {
                                            amount = amount + IGSTAmount + CGSTAmount + SGSTAmount;
                                        }
                                        if (LstAccList.Where(x => x.sFieldName == "Cess").Count() > 0 && CessAmount > 0)
                                        {
                                            if (LstAccList.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                                            {
                                                amount = amount + CessAmount;
                                            }
                                        }
                                    }
                                }
                                // Any collected message is appended with a timestamp to
                                // WelbeNo.log, and processing carries on with whatever lists were
                                // returned.
                                if (!string.IsNullOrEmpty(sException))
                                {
                                    FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " [GSTTrigger Controller]: GETCNDNTaxs - " + sException);
                                }
                                // The divisor is amount − dTotTax. Unflagged example: Amount 1180
                                // with CGST 90 and SGST 90 gives a divisor of 1000 and rates of 9
                                // each. CGST and SGST keep three decimals, which is enough to hold
                                // a value like 0.125. IGST and cess keep two.
                                if (CGSTAmount != 0) { CGSTAmount = Math.Round((CGSTAmount / (amount - dTotTax)) * 100, 3); }
                                if (SGSTAmount != 0) { SGSTAmount = Math.Round((SGSTAmount / (amount - dTotTax)) * 100, 3); }
                                if (IGSTAmount != 0) { IGSTAmount = Math.Round((IGSTAmount / (amount - dTotTax)) * 100, 2); }
                                if (CessAmount != 0) { CessAmount = Math.Round((CessAmount / (amount - dTotTax)) * 100, 2); }
                            }
                            else
                            {

                                // Exclusive path: rate = tax × 100 / amount. For example, IGST 50
                                // on 1000 gives 5.00. The amount itself is left unchanged.
                                if (CGSTAmount != 0) { CGSTAmount = Math.Round((CGSTAmount * 100) / amount, 3); }
                                if (SGSTAmount != 0) { SGSTAmount = Math.Round((SGSTAmount * 100) / amount, 3); }
                                if (IGSTAmount != 0) { IGSTAmount = Math.Round((IGSTAmount * 100) / amount, 2); }
                                if (CessAmount != 0) { CessAmount = Math.Round((CessAmount * 100) / amount, 2); }
                            }
                            // These are the rates the snapping below accepts as already valid.
                            // Membership is tested on double values, so only exact matches count.
                            List<double> lstTaxrates = new List<double>();
                            lstTaxrates.Add(0);
                            lstTaxrates.Add(0.1);
                            lstTaxrates.Add(0.25);
                            lstTaxrates.Add(1);
                            lstTaxrates.Add(1.5);
                            lstTaxrates.Add(3);
                            lstTaxrates.Add(5);
                            lstTaxrates.Add(6);
                            lstTaxrates.Add(7.5);
                            lstTaxrates.Add(12);
                            lstTaxrates.Add(18);
                            lstTaxrates.Add(28);
                            double DTaxRate = 0;
                            bool bIsITCGSTFlds = false;
                            // A non-zero IGST makes the IGST rate alone the row's rate and sets
                            // bIsITCGSTFlds, which turns off every CGST/SGST snap below. Otherwise
                            // the row's rate is CGST + SGST.
                            if (Math.Abs(IGSTAmount) > 0)
                            {
                                bIsITCGSTFlds = true;
                                DTaxRate = Convert.ToDouble(IGSTAmount);
                            }
                            else
                            {
                                DTaxRate = Convert.ToDouble(CGSTAmount) + Convert.ToDouble(SGSTAmount);
                            }
                            // Below 6 and not in the list, CGST and SGST are each set to half of a
                            // nearby allowed rate. Examples: 2.4 + 2.4 = 4.8 gives 2.5 each, 1.45
                            // + 1.45 = 2.9 gives 1.5 each, and 0.06 + 0.06 = 0.12 gives 0.125
                            // each. Sums from 1 to 2, exactly 4, and every IGST rate pass through
                            // unchanged.
                            if (!lstTaxrates.Contains(Convert.ToDouble(DTaxRate)) && DTaxRate < 6)
                            {
                                // The value 0.1 itself is in the list, so this branch only catches
                                // sums strictly between 0 and 0.1. The exact 0.1 case is handled
                                // after the snapping.
                                if (DTaxRate > 0 && DTaxRate <= 0.1 && !bIsITCGSTFlds)
                                {
                                    CGSTAmount = Convert.ToDecimal(0.05);
                                    SGSTAmount = Convert.ToDecimal(0.05);
                                }
                                else if (DTaxRate > 0.1 && DTaxRate < 1 && !bIsITCGSTFlds)
                                {
                                    CGSTAmount = Convert.ToDecimal(0.125);
                                    SGSTAmount = Convert.ToDecimal(0.125);
                                }
                                else if (DTaxRate > 2 && DTaxRate < 4 && !bIsITCGSTFlds)
                                {
                                    CGSTAmount = Convert.ToDecimal(1.5);
                                    SGSTAmount = Convert.ToDecimal(1.5);
                                }
                                else if (DTaxRate > 4 && DTaxRate < 6 && !bIsITCGSTFlds)
                                {
                                    CGSTAmount = Convert.ToDecimal(2.5);
                                    SGSTAmount = Convert.ToDecimal(2.5);
                                }
                            }
                            // Above 6 and not in the list, the rates are rounded to whole numbers.
                            // Floor is used when the floored rate is allowed, ceiling otherwise.
                            if (!lstTaxrates.Contains(Convert.ToDouble(DTaxRate)) && DTaxRate > 6)
                            {
                                if (bIsITCGSTFlds)
                                {
                                    // IGST example: 18.4 floors to 18, which is listed, so it
                                    // becomes 18. 17.6 floors to 17, which is not listed, so it is
                                    // raised to 18.
                                    double dflor = 0;
                                    dflor = Math.Floor(Convert.ToDouble(IGSTAmount));
                                    if (!lstTaxrates.Contains(dflor))
                                    {
                                        IGSTAmount = Math.Ceiling(IGSTAmount);
                                    }
                                    else { IGSTAmount = Math.Floor(IGSTAmount); }


                                }
                                else
                                {
                                    // The test uses the sum of both floors, and both halves move
                                    // in the same direction. Example: 9.2 + 9.2 has floors summing
                                    // to 18, so each becomes 9. 8.8 + 8.8 has floors summing to
                                    // 16, so each is raised to 9.
                                    double dflor = 0;
                                    dflor = Math.Floor(Convert.ToDouble(CGSTAmount)) + Math.Floor(Convert.ToDouble(SGSTAmount));
                                    if (!lstTaxrates.Contains(dflor))
                                    {
                                        CGSTAmount = Math.Ceiling(CGSTAmount);
                                        SGSTAmount = Math.Ceiling(SGSTAmount);
                                    }
                                    else
                                    {
                                        CGSTAmount = Math.Floor(CGSTAmount);
                                        SGSTAmount = Math.Floor(SGSTAmount);
                                    }
                                }
                            }
                            // A combined rate of exactly 0.1 is allowed and so skips the snapping
                            // above. Here it is split into 0.05 for CGST and 0.05 for SGST.
                            if (DTaxRate == 0.1 && !bIsITCGSTFlds)
                            {
                                CGSTAmount = Convert.ToDecimal(0.05);
                                SGSTAmount = Convert.ToDecimal(0.05);
                            }

                            // Account layout row. Every control id below ends with tr1.
                            sHTML += "<tr>";
                            // Lists every account to post to and preselects the one whose
                            // iMasterId equals the line's saved iAccount.
                            sHTML += "<td style='min-width:115px;height:28px;'><select id='ddAccountTypeb" + tr1 + "' class='form-control' style='height:25px;' onblur = \"focusinaddtaxslabrow(this)\">";
                            foreach (DradeVel.DataStructs.AccountTopost Val in AccountNames)
                            {
                                if (Val.iMasterId == LstTaxes[i].iAccount)
                                {
                                    sHTML += "<option value = '" + Val.iMasterId + "' selected='selected' >" + HttpUtility.HtmlEncode(Val.sName) + " </option>";
                                }
                                else
                                {
                                    sHTML += "<option value = '" + Val.iMasterId + "'>" + HttpUtility.HtmlEncode(Val.sName) + " </option>";
                                }
                            }
                            sHTML += "</select></td>";
                            // Shows the saved invoice reference, HTML-encoded, and calls the
                            // client function getInvoiceDataNew on blur.
                            sHTML += "<td><input type='text' id='txtInvoiceNo" + tr1 + "' class='form-control input-sm gtextbox decimal' style='text-align:left; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(LstTaxes[i].sInvoiceNob) + "' onblur =\"getInvoiceDataNew(this)\" ></td>";
                            if (!string.IsNullOrEmpty(LstTaxes[i].sInvoiceNob))
                            {
                                // The reference is split at its first colon. For "SI:125", "SI" is
                                // resolved to a voucher type through GetVoucherTypebyAbbr, and
                                // "125" is the invoice number used with the year id to load that
                                // invoice's products.
                                string sVoucherType = LstTaxes[i].sInvoiceNob.Substring(0, LstTaxes[i].sInvoiceNob.IndexOf(":"));
                                string sInvoiceNo = LstTaxes[i].sInvoiceNob.Substring(LstTaxes[i].sInvoiceNob.IndexOf(":") + 1);
                                int ivouchertype = objTriggers.GetVoucherTypebyAbbr(sVoucherType, iCompanyId);
                                List<IDName> ListofItems = new List<IDName>();
                                ListofItems = objBLGen.GetInvoiceProductsLst(iCompanyId, ivouchertype, sInvoiceNo, IyearId);
                                // With products found, the select starts with a blank option of
                                // value 0 and preselects the saved iProduct. Otherwise only the
                                // blank option is written.
                                if (ListofItems.Count() > 0)
                                {
                                    sHTML += "<td style='min-width:115px;height:28px;'>";
                                    sHTML += "<select id='ddItem" + tr1 + "' class='form-control' style='height:25px;'>";
                                    sHTML += "<option value ='0'></option>";
                                    for (int j = 0; j < ListofItems.Count(); j++)
                                    {
                                        if (ListofItems[j].ID == LstTaxes[i].iProduct)
                                        {
                                            sHTML += "<option value =" + ListofItems[j].ID + " selected='selected'>" + HttpUtility.HtmlEncode(ListofItems[j].Name) + "</option>";
                                        }
                                        else
                                        {
                                            sHTML += "<option value =" + ListofItems[j].ID + ">" + HttpUtility.HtmlEncode(ListofItems[j].Name) + "</option>";
                                        }
                                    }
                                    sHTML += "</select></td>";
                                }
                                else
                                {
                                    sHTML += "<td style='min-width:115px;height:28px;'><select id='ddItem" + tr1 + "' class='form-control' style='height:25px;'><option value ='0'></option></select></td>";
                                }
                            }
                            else
                            {
                                // With no invoice reference there is nothing to load, so the
                                // product select holds only the blank 0 option.
                                sHTML += "<td style='min-width:115px;height:28px;'><select id='ddItem" + tr1 + "' class='form-control' style='height:25px;'><option value ='0'></option></select></td>";
                            }
                            // Uses the dd/MM/yyyy text produced at the start of the row.
                            sHTML += "<td><input type='text' id='txtInvoiceDate" + tr1 + "' class='form-control input-sm gtextbox gstdatepicker' style='text-align:left; height: 23px;min-width: 90px;' value='" + LstTaxes[i].sInvoiceDateb + "' onclick='DatePicker()' /></td>";
                            sHTML += "<td><input type='text' id='txtInvoiceVal" + tr1 + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(LstTaxes[i].InvoiceValueb) + "' /></td>";
                            // Shows the amount after any inclusive adjustment, not necessarily the
                            // posted Amount.
                            sHTML += "<td><input type='text' id='txtAmount" + tr1 + "' class='form-control input-sm gtextbox decimal clsamt' style='text-align:right; height: 23px;min-width: 90px;' value='" + amount + "' /></td>";

                            // From here on, the tax cells hold percentage rates after conversion
                            // and snapping, not tax amounts.
                            sHTML += "<td><input type='text' id='txtCGST" + tr1 + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + CGSTAmount + "' /></td>";
                            sHTML += "<td><input type='text' id='txtSGST" + tr1 + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + SGSTAmount + "' /></td>";
                            sHTML += "<td><input type='text' id='txtIGST" + tr1 + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + IGSTAmount + "' /></td>";
                            sHTML += "<td><input type='text' id='txtCess" + tr1 + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + CessAmount + "' /></td>";
                            // A saved iInclusiveTaxb of 0 leaves the box unchecked; any other
                            // value checks it.
                            if (LstTaxes[i].iInclusiveTaxb == 0)
                            {
                                sHTML += "<td><input type='checkbox' id='ChkInclusive" + tr1 + "' class='form-control' style='text-align:left; height: 23px;' /></td>";
                            }
                            else
                            {
                                sHTML += "<td><input type='checkbox' id='ChkInclusive" + tr1 + "' class='form-control' style='text-align:left; height: 23px;' checked /></td>";
                            }
                            // The state select sits in a hidden cell but is still rendered, with
                            // the saved iStateNameb preselected, so the client can read it.
                            sHTML += "<td style='min-width:115px;height:28px;' hidden><select id='ddStateName" + tr1 + "' class='form-control' style='height:25px;' >";
                            foreach (DradeVel.DataStructs.clsAccount AccountBM in lstAccounts)
                            {
                                if (AccountBM.iMasterId == LstTaxes[i].iStateNameb)
                                {
                                    sHTML += "<option value = '" + AccountBM.iMasterId + "' selected='selected' >" + HttpUtility.HtmlEncode(AccountBM.sName) + " </option>";
                                }
                                else
                                {
                                    sHTML += "<option value = '" + AccountBM.iMasterId + "'>" + HttpUtility.HtmlEncode(AccountBM.sName) + " </option>";
                                }
                            }
                            sHTML += "</select></td>";
                            // Both branches emit the reason select. The purchase case also adds a
                            // type-of-purchase select that preselects the saved TypeofPurchase.
                            if (boolDebitEntryCrDr)
                            {
                                // Preselects the reason whose ID matches the saved iResonIssNoteb.
                                // If none matches, no option is marked selected.
                                sHTML += "<td style='min-width:115px;height:28px;'><select id='ddResonIssueNote" + tr1 + "' class='form-control' style='height:25px;'>";
                                foreach (IDName Typiss in ListResIssLst)
                                {
                                    if (Typiss.ID == LstTaxes[i].iResonIssNoteb)
                                    {
                                        sHTML += "<option value = '" + Typiss.ID + "' selected='selected' >" + HttpUtility.HtmlEncode(Typiss.Name) + " </option>";
                                    }
                                    else
                                    {
                                        sHTML += "<option value = '" + Typiss.ID + "'>" + HttpUtility.HtmlEncode(Typiss.Name) + " </option>";
                                    }
                                }
                                sHTML += "</select></td>";

                                sHTML += "<td style='min-width:200px; max-width:200px;height:28px;'><select id='ddTypeofPurchase" + tr1 + "' class='form-control' style='height:25px;'>";

                                foreach (IDName Type in LstTypeofPurchase)
                                {
                                    if (Type.ID == TypeofPurchase)
                                    {
                                        sHTML += "<option value = '" + Type.ID + "' selected='selected' >" + HttpUtility.HtmlEncode(Type.Name) + " </option>";
                                    }
                                    else
                                    {
                                        sHTML += "<option value = '" + Type.ID + "'>" + HttpUtility.HtmlEncode(Type.Name) + " </option>";
                                    }
                                }
                                sHTML += "</select></td>";
                            }
                            else
                            {
                                sHTML += "<td style='min-width:115px;height:28px;'><select id='ddResonIssueNote" + tr1 + "' class='form-control' style='height:25px;'>";
                                foreach (IDName Typiss in ListResIssLst)
                                {
                                    if (Typiss.ID == LstTaxes[i].iResonIssNoteb)
                                    {
                                        sHTML += "<option value = '" + Typiss.ID + "' selected='selected' >" + HttpUtility.HtmlEncode(Typiss.Name) + " </option>";
                                    }
                                    else
                                    {
                                        sHTML += "<option value = '" + Typiss.ID + "'>" + HttpUtility.HtmlEncode(Typiss.Name) + " </option>";
                                    }
                                }
                                sHTML += "</select></td>";
                            }
                            // Advancing tr1 keeps each row's ids unique.
                            tr1++;
                        }
                    }
                }
                else
                {


                    // Item layout. There is no count check here, so an empty list simply yields no
                    // rows. Ids use the loop index i.
                    for (int i = 0; i < LstTaxes.Count; i++)
                    {

                        // Rounding, rate conversion and snapping below follow exactly the same
                        // rules as the account layout, so the two layouts show identical rates for
                        // the same line.
                        decimal amount = Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].Amount));
                        decimal CGSTAmount = Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].CGSTAmount));
                        decimal SGSTAmount = Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].SGSTAmount));
                        decimal IGSTAmount = Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].IGSTAmount));
                        decimal CessAmount = Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].CessAmount));
                        int TypeofPurchase = Convert.ToInt32(LstTaxes[i].iTypeofPurchase);
                        dTotTax = IGSTAmount + CGSTAmount + SGSTAmount + CessAmount;
                        // The inclusive adjustment here also decides the value written to this
                        // row's amount cell.
                        if (InclusiveOrNot == 1)
                        {
                            List<DradeVel.DataStructs.AccountToPost> LstAccList = objBLGen.GetBodyFieldsPostAccounts(iVoucherType, ref sException);
                            List<IDName> LstVType = objBLGen.GetVTypesByBaseVType("4096", ref sException, iCompanyId);
                            LstVType = LstVType.Where(x => x.ID == iVoucherType).ToList();
                            if (LstVType.Count > 0)
                            {
                                if (LstAccList.Count > 0)
                                {
                                    Boolean Isactive = false;
                                    if (LstAccList.Where(x => x.sFieldName == "CGST").Count() > 0 && CGSTAmount > 0 && SGSTAmount > 0)
                                    {
                                        Isactive = LstAccList.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                    }
                                    else if (LstAccList.Where(x => x.sFieldName == "IGST").Count() > 0 && IGSTAmount > 0)
                                    {
                                        Isactive = LstAccList.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                    }
                                    if (Isactive)
                                    {
                                        amount = amount + IGSTAmount + CGSTAmount + SGSTAmount;
                                    }
                                    if (LstAccList.Where(x => x.sFieldName == "Cess").Count() > 0 && CessAmount > 0)
                                    {
                                        if (LstAccList.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                                        {
                                            amount = amount + CessAmount;
                                        }
                                    }
                                }
                            }
                            LstVType = objBLGen.GetVTypesByBaseVType("3840", ref sException, iCompanyId);
                            LstVType = LstVType.Where(x => x.ID == iVoucherType).ToList();
                            if (LstVType.Count > 0)
                            {
                                if (LstAccList.Count > 0)
                                {
                                    Boolean Isactive = false;
                                    if (LstAccList.Where(x => x.sFieldName == "CGST").Count() > 0 && CGSTAmount > 0 && SGSTAmount > 0)
                                    {
                                        Isactive = LstAccList.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                    }
                                    else if (LstAccList.Where(x => x.sFieldName == "IGST").Count() > 0 && IGSTAmount > 0)
                                    {
                                        Isactive = LstAccList.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                    }
                                    if (Isactive)
                                    {
                                        amount = amount + IGSTAmount + CGSTAmount + SGSTAmount;
                                    }
                                    if (LstAccList.Where(x => x.sFieldName == "Cess").Count() > 0 && CessAmount > 0)
                                    {
                                        if (LstAccList.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                                        {
                                            amount = amount + CessAmount;
                                        }
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(sException))
                            {
                                FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " [GSTTrigger Controller]: GETCNDNTaxs - " + sException);
                            }
                            if (CGSTAmount != 0) { CGSTAmount = Math.Round((CGSTAmount / (amount - dTotTax)) * 100, 3); }
                            if (SGSTAmount != 0) { SGSTAmount = Math.Round((SGSTAmount / (amount - dTotTax)) * 100, 3); }
                            if (IGSTAmount != 0) { IGSTAmount = Math.Round((IGSTAmount / (amount - dTotTax)) * 100, 2); }
                            if (CessAmount != 0) { CessAmount = Math.Round((CessAmount / (amount - dTotTax)) * 100, 2); }
                        }
                        else
                        {

                            if (CGSTAmount != 0) { CGSTAmount = Math.Round((CGSTAmount * 100) / amount, 3); }
                            if (SGSTAmount != 0) { SGSTAmount = Math.Round((SGSTAmount * 100) / amount, 3); }
                            if (IGSTAmount != 0) { IGSTAmount = Math.Round((IGSTAmount * 100) / amount, 2); }
                            if (CessAmount != 0) { CessAmount = Math.Round((CessAmount * 100) / amount, 2); }
                        }
                        // The same allowed-rate list and snapping thresholds are applied here as
                        // in the account layout.
                        List<double> lstTaxrates = new List<double>();
                        lstTaxrates.Add(0);
                        lstTaxrates.Add(0.1);
                        lstTaxrates.Add(0.25);
                        lstTaxrates.Add(1);
                        lstTaxrates.Add(1.5);
                        lstTaxrates.Add(3);
                        lstTaxrates.Add(5);
                        lstTaxrates.Add(6);
                        lstTaxrates.Add(7.5);
                        lstTaxrates.Add(12);
                        lstTaxrates.Add(18);
                        lstTaxrates.Add(28);
                        double DTaxRate = 0;
                        bool bIsITCGSTFlds = false;
                        if (Math.Abs(IGSTAmount) > 0)
                        {
                            bIsITCGSTFlds = true;
                            DTaxRate = Convert.ToDouble(IGSTAmount);
                        }
                        else
                        {
                            DTaxRate = Convert.ToDouble(CGSTAmount) + Convert.ToDouble(SGSTAmount);
                        }
                        if (!lstTaxrates.Contains(Convert.ToDouble(DTaxRate)) && DTaxRate < 6)
                        {
                            if (DTaxRate > 0 && DTaxRate <= 0.1 && !bIsITCGSTFlds)
                            {
                                CGSTAmount = Convert.ToDecimal(0.05);
                                SGSTAmount = Convert.ToDecimal(0.05);
                            }
                            else if (DTaxRate > 0.1 && DTaxRate < 1 && !bIsITCGSTFlds)
                            {
                                CGSTAmount = Convert.ToDecimal(0.125);
                                SGSTAmount = Convert.ToDecimal(0.125);
                            }
                            else if (DTaxRate > 2 && DTaxRate < 4 && !bIsITCGSTFlds)
                            {
                                CGSTAmount = Convert.ToDecimal(1.5);
                                SGSTAmount = Convert.ToDecimal(1.5);
                            }
                            else if (DTaxRate > 4 && DTaxRate < 6 && !bIsITCGSTFlds)
                            {
                                CGSTAmount = Convert.ToDecimal(2.5);
                                SGSTAmount = Convert.ToDecimal(2.5);
                            }
                        }
                        if (!lstTaxrates.Contains(Convert.ToDouble(DTaxRate)) && DTaxRate > 6)
                        {
                            if (bIsITCGSTFlds)
                            {
                                double dflor = 0;
                                dflor = Math.Floor(Convert.ToDouble(IGSTAmount));
                                if (!lstTaxrates.Contains(dflor))
                                {
                                    IGSTAmount = Math.Ceiling(IGSTAmount);
                                }
                                else { IGSTAmount = Math.Floor(IGSTAmount); }


                            }
                            else
                            {
                                double dflor = 0;
                                dflor = Math.Floor(Convert.ToDouble(CGSTAmount)) + Math.Floor(Convert.ToDouble(SGSTAmount));
                                if (!lstTaxrates.Contains(dflor))
                                {
                                    CGSTAmount = Math.Ceiling(CGSTAmount);
                                    SGSTAmount = Math.Ceiling(SGSTAmount);
                                }
                                else
                                {
                                    CGSTAmount = Math.Floor(CGSTAmount);
                                    SGSTAmount = Math.Floor(SGSTAmount);
                                }
                            }
                        }
                        if (DTaxRate == 0.1 && !bIsITCGSTFlds)
                        {
                            CGSTAmount = Convert.ToDecimal(0.05);
                            SGSTAmount = Convert.ToDecimal(0.05);
                        }

                        sHTML += "<tr>";
                        // With products loaded, the hidden ddItem keeps the saved iProduct, and
                        // the text box shows the name of the first product with that ID, or stays
                        // blank if none matches. With no products, both start empty with id 0.
                        if (Convert.ToInt32(LstItems.Count()) > 0)
                        {
                            sHTML += "<td hidden><input type='text' list='Items' id='ddItem" + i + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='" + LstTaxes[i].iProduct + "'  ></td>";
                            // The name is HTML-encoded before it goes into the value attribute.
                            if (LstItems.Where(x => x.ID == LstTaxes[i].iProduct).Count() > 0)
                            {
                                sHTML += "<td><input type='text' list='Items' id='txtItem" + i + "' class='form-control input-sm gtextbox grequired' style='text-align:left; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(LstItems.Where(x => x.ID == LstTaxes[i].iProduct).ToList()[0].Name) + "'  onblur ='getItemIdByItemname(this)'></td>";
                            }
                            else
                            {
                                sHTML += "<td><input type='text' list='Items' id='txtItem" + i + "' class='form-control input-sm gtextbox grequired' style='text-align:left; height: 23px;min-width: 90px;' value=''  onblur ='getItemIdByItemname(this)'></td>";
                            }
                        }
                        else
                        {
                            sHTML += "<td hidden><input type='text' list='Items' id='ddItem" + i + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='0'  ></td>";
                            sHTML += "<td><input type='text' list='Items' id='txtItem" + i + "' class='form-control input-sm gtextbox grequired' style='text-align:left; height: 23px;min-width: 90px;' value='' onblur ='getItemIdByItemname(this)'></td>";
                        }
                        // Inclusive rows show the adjusted amount. Exclusive rows re-round the
                        // posted Amount, which equals amount anyway because the exclusive path
                        // never changes it.
                        if (InclusiveOrNot == 1)
                        {
                            sHTML += "<td><input type='text' id='txtAmount" + i + "' class='form-control input-sm gtextbox decimal clsamt' style='text-align:right; height: 23px;' value=" + amount + " /></td>";
                        }
                        else
                        {
                            sHTML += "<td><input type='text' id='txtAmount" + i + "' class='form-control input-sm gtextbox decimal clsamt' style='text-align:right; height: 23px;' value=" + Convert.ToDecimal(String.Format("{0:0.00}", LstTaxes[i].Amount)) + " /></td>";
                        }
                        // These cells carry the rates produced above, not the posted tax amounts.
                        sHTML += "<td><input type='text' id='txtCGST" + i + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' value=" + CGSTAmount + " /></td>";
                        sHTML += "<td><input type='text' id='txtSGST" + i + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' value=" + SGSTAmount + " /></td>";
                        sHTML += "<td><input type='text' id='txtIGST" + i + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' value=" + IGSTAmount + " /></td>";
                        // As in the new-entry row, the purchase case ends with a type-of-purchase
                        // select that has the blur handler. Otherwise the cess box ends the row
                        // with the focusin handler.
                        if (boolDebitEntryCrDr)
                        {
                            sHTML += "<td><input type='text' id='txtCess" + i + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' value=" + CessAmount + " /></td>";
                            sHTML += "<td style='min-width:200px; max-width:200px;height:28px;'><select id='ddTypeofPurchase" + i + "' class='form-control' style='height:25px;' onblur = \"focusinaddtaxslabrow(this)\">";

                            foreach (IDName Type in LstTypeofPurchase)
                            {
                                if (Type.ID == TypeofPurchase)
                                {
                                    sHTML += "<option value = '" + Type.ID + "' selected='selected' >" + HttpUtility.HtmlEncode(Type.Name) + " </option>";
                                }
                                else
                                {
                                    sHTML += "<option value = '" + Type.ID + "'>" + HttpUtility.HtmlEncode(Type.Name) + " </option>";
                                }
                            }
                            sHTML += "</select></td>";
                        }
                        else
                        {
                            sHTML += "<td><input type='text' id='txtCess" + i + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' value=" + CessAmount + " onfocusin = \"focusinaddtaxslabrow(this)\" /></td>";
                        }
                        sHTML += "</tr>";
                    }
                }
                }
            // The purchase decision made from the voucher mapping is passed to the client as the
            // text "Yes" or "No".
            string bDNCNPurchase = string.Empty;
            if (boolDebitEntryCrDr)
            {
                bDNCNPurchase = "Yes";
            }
            else { bDNCNPurchase = "No"; }
            // Status 0 marks the account layout and returns only markup and the flag. Status 1
            // marks the item layout and also returns the state list from GetStates as AccountList.
            if (BL_General.bCrDrbodyFlds)
                {
                return Json(new { Status = 0, retLstTaxes = sHTML, DNCNPurchase = bDNCNPurchase });
            }
            else
            {
                return Json(new { Status = 1, retLstTaxes = sHTML, DNCNPurchase = bDNCNPurchase, AccountList = lstAccounts });
            }
            
        }

    }
}  
