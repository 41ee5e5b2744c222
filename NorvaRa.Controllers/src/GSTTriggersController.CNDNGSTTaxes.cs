/*
 * Builds the HTML table rows for the tax lines of a credit or debit note and returns them as JSON
 * for the page to insert. For each saved line, the CGST, SGST, IGST and Cess amounts become
 * percentage rates of the line amount. In inclusive mode the amount is first grossed up when the
 * voucher type's posting settings say so. Each rate is then snapped toward a fixed list of rates.
 * The first voucher mapping decides whether the voucher is treated as purchase or sales, which
 * picks the extra columns and the returned valueTax flag. A static BL_General flag chooses between
 * a dropdown layout and a datalist layout, and a new entry gets a single blank row instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.DataStructs;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using FControls;
using Focus.Common.DataStructs;
using System.Data;
using System.Web.UI;
using ClosedXML.Excel;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using System.Web.UI.WebControls;
using DradeVel.UI;
using Newtonsoft.Json;
using Focus.GSTN.API;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// LstTaxes carries the saved lines. InclusiveOrNot equal to 1 selects the inclusive rate
        /// formula, and any other value selects the exclusive one. When bEditCaseOrNot is false,
        /// one blank row is returned and LstTaxes is ignored. iVoucherType is matched against the
        /// voucher mappings, the base-type lists and the E-invoice mapping. iCompanyId scopes every
        /// lookup and is also stored in session.
        /// </summary>
        [HttpPost]
        public ActionResult GETCNDNGSTTaxs(List<DradeVel.DataStructs.CNDNTaxes> LstTaxes, int InclusiveOrNot, bool bEditCaseOrNot, int iVoucherType, int iCompanyId)
        {
            // All row markup is appended to this one string. When the edit path has no lines it
            // stays empty, so the client receives an empty value.
            string sGSTTaxs = "";
            // Writing the company id to session makes it available to later requests from the same
            // session, not just this call.
            Session["CompanyId"] = iCompanyId;
            // Every lookup below receives this string by ref and nothing clears it. An error from
            // an early call is therefore still present when the log check runs inside the
            // inclusive branch.
            string sErrorMessage = string.Empty;
            // Holds the sum of the current line's four tax amounts, taken before they are turned
            // into rates. It is overwritten for each line and is only read by the inclusive
            // formula.
            decimal TaxsTotalAmount = 0;
            // Set to true only for a purchase section mapping. It decides between the
            // type-of-purchase and other-charges columns and sets the returned valueTax.
            bool bResonIssueNote = false;

            // Returned to the client. It becomes 1 only in the datalist layout, when the units
            // column is shown visibly.
            int iReportUOM = 0;
            // Once any row sets this flag it stays true for every later row of the same call.
            bool FlagE_Invoice = false;
            // YearId scopes the invoice product lookup and the preferences read further down.
            int YearId = FConvert.GetYearId(iCompanyId);

            // The mapping list is only inspected at index 0, so the order the lookup returns
            // matters.
            List<CLsCreditNotesBT> lstreason = GetVouchersmappingDebitNotes(iCompanyId, iVoucherType, ref sErrorMessage);
            // These four lookups run once per call, whichever path is taken. objStateAccount is
            // also sent back to the client in the datalist layout.
            List<IDName> lstTypeofPurchase = GetTypeofPurchase();
            List<DradeVel.DataStructs.clsAccount> objStateAccount = objBlWGen.GetStates();
            List<IDName> lstClosingUnits = objBlWGen.GetUnitsData(ref sErrorMessage);
            List<DradeVel.DataStructs.ItemUnit> itemsLists = objBlWGen.GetProductsNotinGroup();

            // The voucher counts as purchase only when the first mapping has this exact voucher
            // type and its section name is one of the two purchase strings. An empty list or any
            // other section leaves it as sales.
            if (lstreason.Count > 0)
            {
                if (lstreason[0].iVoucherType == iVoucherType)
                {
                    if (lstreason[0].sSectionName == "DN-Purchase" || lstreason[0].sSectionName == "CN-Purchase")
                    {
                        bResonIssueNote = true;
                    }

                }
            }
            // New entry: emits one row whose ids all end in 0 and carry no values, so the client
            // can number further rows from 1.
            if (bEditCaseOrNot == false)
            {
                sGSTTaxs += "<tr>";
                sGSTTaxs += "<td><input type='text' id='txtAmount0' class='form-control input-sm gtextbox decimal clsamt' style='text-align:right; height: 23px;' /></td>";
                sGSTTaxs += "<td><input type='text' id='txtCGST0' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;'  /></td>";
                sGSTTaxs += "<td><input type='text' id='txtSGST0' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;'  /></td>";
                sGSTTaxs += "<td><input type='text' id='txtIGST0' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' /></td>";
                // In purchase mode the Cess box gets no focus handler. The type-of-purchase select
                // calls focusinaddtaxslabrow on blur instead. In sales mode the Cess box calls it
                // on focus-in.
                if (bResonIssueNote) // Purchase tax splits
                {
                    sGSTTaxs += "<td><input type='text' id='txtCess0' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' /></td>";
                    sGSTTaxs += "<td style='min-width:200px; max-width:200px;height:28px;'><select id='ddTypeofPurchase0' class='form-control' style='height:25px;' onblur = \"focusinaddtaxslabrow(this)\">";
                    foreach (IDName dr in lstTypeofPurchase)
                    {
                        // A new row preselects the option whose ID is 3. Edited rows select the
                        // line's own iTypeofPurchase instead.
                        if (dr.ID == 3)
                        {
                            sGSTTaxs += "<option value = '" + dr.ID + "' selected='selected' >" + dr.Name + " </option>";
                        }
                        else
                        {
                            sGSTTaxs += "<option value = '" + dr.ID + "'>" + dr.Name + " </option>";
                        }
                    }
                    sGSTTaxs += "</select></td>";
                }
                else
                {
                    sGSTTaxs += "<td><input type='text' id='txtCess0' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' onfocusin = \"focusinaddtaxslabrow(this)\" /></td>";
                }
                sGSTTaxs += "</tr>";
            }
            else
            {
                // When the static flag is true, each row is built from select dropdowns and the
                // response carries Status 0. When false, text inputs bound to datalists are used,
                // a serial-number column is added, and Status 1 comes back with the state list.
                if (BL_General.bCrDrbodyFlds == true)
                {
                    // Count is incremented once per line, so it equals i. It provides the numeric
                    // suffix that ties a row's element ids together on the client.
                    int Count = 0;
                    // The account list is loaded once per call and matched to each line by
                    // iMasterId against iAccount. With no match no option is marked selected, and
                    // the browser shows the first one.
                    List<DradeVel.DataStructs.AccountTopost> lstAccount = objBlWGen.GetAccountPost(iCompanyId);

                    // Reason options are loaded only for this layout and are emitted in both the
                    // purchase and the sales branch.
                    List<IDName> lstResonIssueNote = GetResonIssueNotesData();

                    if (LstTaxes.Count() > 0)
                    {
                        for (int i = 0; i < LstTaxes.Count; i++)
                        {
                            // This layout converts the stored integer date for every line without
                            // checking it. The datalist layout converts only when the value is
                            // positive.
                            LstTaxes[i].sInvoiceDateb = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(LstTaxes[i].iInvoiceDateb))).ToString("dd/MM/yyyy");

                            // Each figure is formatted to two decimals and parsed back, so the
                            // rate arithmetic starts from rounded amounts. For example, an amount
                            // of 90.456 becomes 90.46.
                            decimal dAmount = Convert.ToDecimal(string.Format("{0:0.00}", LstTaxes[i].Amount));
                            decimal dCGST = Convert.ToDecimal(string.Format("{0:0.00}", LstTaxes[i].CGSTAmount));
                            decimal dSGST = Convert.ToDecimal(string.Format("{0:0.00}", LstTaxes[i].SGSTAmount));
                            decimal dIGST = Convert.ToDecimal(string.Format("{0:0.00}", LstTaxes[i].IGSTAmount));

                            decimal dCess = Convert.ToDecimal(string.Format("{0:0.00}", LstTaxes[i].CessAmount));
                            int iTypeofPurchase = LstTaxes[i].iTypeofPurchase;

                            // The total is taken from the rounded amounts before any of them
                            // becomes a rate. The inclusive formula later subtracts it to get back
                            // the pre-tax base.
                            TaxsTotalAmount = dIGST + dCGST + dSGST + dCess;

                            if (InclusiveOrNot == 1)  // Inclusive
                            {
                                // Reads the per-field posting settings for this voucher type. The
                                // CGST, IGST and Cess entries carry bDebitAcctToPost, which
                                // decides whether those taxes are added back into the amount. The
                                // same lookups are repeated for every line.
                                List<AccountToPost> lstPrinting = objBLGen.GetBodyFieldsPostAccounts(iVoucherType, ref sErrorMessage);
                                // Keeps only the entry whose ID equals iVoucherType. The gross-up
                                // below therefore runs only when the voucher type is listed under
                                // base type "4096".
                                List<IDName> lstVoucherCSISections = objBLGen.GetVTypesByBaseVType("4096", ref sErrorMessage, iCompanyId);
                                lstVoucherCSISections = lstVoucherCSISections.Where(x => x.ID == iVoucherType).ToList();
                                if (lstVoucherCSISections.Count > 0)
                                {
                                    if (lstPrinting.Count > 0)
                                    {
                                        bool bCGSTCredit = false;
                                        // The CGST entry is consulted only when both CGST and SGST
                                        // are positive. Otherwise the IGST entry is used when IGST
                                        // is positive, and the first matching entry's
                                        // bDebitAcctToPost decides. If neither case applies, the
                                        // flag stays false.
                                        if (lstPrinting.Where(x => x.sFieldName == "CGST").Count() > 0 && dCGST > 0 && dSGST > 0)
                                        {
                                            bCGSTCredit = lstPrinting.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                        }
                                        else if (lstPrinting.Where(x => x.sFieldName == "IGST").Count() > 0 && dIGST > 0)
                                        {
                                            bCGSTCredit = lstPrinting.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                        }

                                        if (bCGSTCredit)
                                        {
                                            // The gross-up adds all three taxes together. For
                                            // example, amount 1000 with CGST 90 and SGST 90
                                            // becomes 1180.
                                            dAmount = dAmount + dIGST + dCGST + dSGST;
                                        }
                                        // Cess is decided separately from its own entry, and only
                                        // when the Cess amount is positive.
                                        if (lstPrinting.Where(x => x.sFieldName == "Cess").Count() > 0 && dCess > 0)
                                        {
                                            if (lstPrinting.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                                            {
                                                dAmount += dCess;
                                            }
                                        }
                                    }
                                }


                                // The same gross-up is repeated for voucher types listed under
                                // base type "3840", with its own flag. It starts from whatever
                                // amount the block above left and does not depend on that block
                                // having run.
                                List<IDName> lstDebitNoteVoucher = objBLGen.GetVTypesByBaseVType("3840", ref sErrorMessage, iCompanyId);
                                lstDebitNoteVoucher = lstDebitNoteVoucher.Where(x => x.ID == iVoucherType).ToList();
                                if (lstDebitNoteVoucher.Count > 0)
                                {
                                    if (lstPrinting.Count > 0)
                                    {
                                        bool bCGSTDebit = false;
                                        if (lstPrinting.Where(x => x.sFieldName == "CGST").Count() > 0 && dCGST > 0 && dSGST > 0)
                                        {
                                            bCGSTDebit = lstPrinting.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                        }
                                        else if (lstPrinting.Where(x => x.sFieldName == "IGST").Count() > 0 && dIGST > 0)
                                        {
                                            bCGSTDebit = lstPrinting.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                        }

                                        if (bCGSTDebit)
                                        {
                                            dAmount = dAmount + dIGST + dCGST + dSGST;
                                        }
                                        if (lstPrinting.Where(x => x.sFieldName == "Cess").Count() > 0 && dCess > 0)
                                        {
                                            if (lstPrinting.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                                            {
                                                dAmount += dCess;
                                            }
                                        }
                                    }
                                }
                                // Any message collected so far is appended to the log file with a
                                // timestamp. Processing carries on with whatever data the lookups
                                // did return.
                                if (!string.IsNullOrEmpty(sErrorMessage))
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTrigger Controller]: GETCNDNTaxs - " + sErrorMessage);
                                // Inclusive rate = tax / (amount − line tax total) × 100. For
                                // example, after the gross-up to 1180 with total tax 180, the base
                                // is 1000 and CGST 90 gives 9.000. A zero tax is skipped and stays
                                // 0.
                                if (dCGST != decimal.Zero)
                                {
                                    dCGST = Math.Round((dCGST / (dAmount - TaxsTotalAmount) * 100), 3);
                                }
                                if (dSGST != decimal.Zero)
                                {
                                    dSGST = Math.Round((dSGST / (dAmount - TaxsTotalAmount) * 100), 3);
                                }
                                if (dIGST != decimal.Zero)
                                {
                                    // IGST and Cess rates are rounded to two places, while CGST
                                    // and SGST keep three. That allows half-rates such as 0.125 to
                                    // survive.
                                    dIGST = Math.Round((dIGST / (dAmount - TaxsTotalAmount) * 100), 2);
                                }
                                if (dCess != decimal.Zero)
                                {
                                    dCess = Math.Round((dCess / (dAmount - TaxsTotalAmount) * 100), 2);
                                }
                            }
                            else // Exclusive
                            {
                                // Exclusive rate = tax × 100 / amount. For example, amount 1000
                                // with IGST 180 gives 18.00, and CGST 90 gives 9.000.
                                if (dCGST != decimal.Zero)
                                {
                                    dCGST = Math.Round((dCGST * 100 / dAmount), 3);
                                }
                                if (dSGST != decimal.Zero)
                                {
                                    dSGST = Math.Round((dSGST * 100 / dAmount), 3);
                                }
                                if (dIGST != decimal.Zero)
                                {
                                    dIGST = Math.Round((dIGST * 100 / dAmount), 2);
                                }
                                if (dCess != decimal.Zero)
                                {
                                    dCess = Math.Round((dCess * 100 / dAmount), 2);
                                }
                            }
                            // This is the set of combined rates the snapping logic accepts as
                            // final. GST_Total is compared by exact double equality, so a value
                            // like 17.999 counts as not listed.
                            List<double> Taxs = new List<double>();
                            Taxs.Add(0);
                            Taxs.Add(0.1);
                            Taxs.Add(0.25);
                            Taxs.Add(1);
                            Taxs.Add(1.5);
                            Taxs.Add(3);
                            Taxs.Add(5);
                            Taxs.Add(6);
                            Taxs.Add(7.5);
                            Taxs.Add(12);
                            Taxs.Add(18);
                            Taxs.Add(28);

                            double GST_Total = 0.0;
                            bool Inter_State = false;
                            // A non-zero IGST, negative included because of Abs, marks the line
                            // inter-state and makes IGST the total. Otherwise the total is the sum
                            // of the CGST and SGST rates.
                            if (System.Math.Abs(dIGST) > 0)
                            {
                                Inter_State = true;
                                GST_Total = System.Convert.ToDouble(dIGST);
                            }
                            else
                            {
                                GST_Total = System.Convert.ToDouble(dCGST) + System.Convert.ToDouble(dSGST);
                            }

                            // Below 6, an unlisted total is snapped only for intra-state lines, in
                            // these ranges: (0, 0.1] gives 0.05 each, (0.1, 1) gives 0.125 each,
                            // (2, 4) gives 1.5 each and (4, 6) gives 2.5 each. For example, 1.48 +
                            // 1.48 = 2.96 becomes 1.5 and 1.5. Totals from 1 to 2, exactly 2 or 4,
                            // negative totals and inter-state lines are left unchanged.
                            if (Taxs.Contains(Convert.ToDouble(GST_Total)) == false && GST_Total < 6)
                            {
                                if (GST_Total > 0 && GST_Total <= 0.1 && Inter_State == false)
                                {
                                    dCGST = new decimal(0.05);
                                    dSGST = new decimal(0.05);
                                }
                                else if (GST_Total > 0.1 && GST_Total < 1 && Inter_State == false)
                                {
                                    dCGST = new decimal(0.125);
                                    dSGST = new decimal(0.125);
                                }
                                else if (GST_Total > 2 && GST_Total < 4 && Inter_State == false)
                                {
                                    dCGST = new decimal(1.5);
                                    dSGST = new decimal(1.5);
                                }
                                else if (GST_Total > 4 && GST_Total < 6 && Inter_State == false)
                                {
                                    dCGST = new decimal(2.5);
                                    dSGST = new decimal(2.5);
                                }
                            }
                            // Above 6, an unlisted total is settled by looking at the floors of
                            // the rates. A total of exactly 6 is listed, so it never reaches this
                            // block.
                            if (Taxs.Contains(Convert.ToDouble(GST_Total)) == false && GST_Total > 6)
                            {
                                // Inter-state example: IGST 17.99 has floor 17, which is not
                                // listed, so it is rounded up to 18. IGST 18.02 has floor 18,
                                // which is listed, so it is rounded down to 18.
                                if (Inter_State)
                                {
                                    double temp = 0.0;
                                    temp = Math.Floor(System.Convert.ToDouble(dIGST));
                                    if (Taxs.Contains(temp) == false)
                                    {
                                        dIGST = Math.Ceiling(dIGST);

                                    }
                                    else
                                    {
                                        dIGST = Math.Floor(dIGST);
                                    }
                                }
                                else
                                {
                                    // Intra-state lines add the two floors and round both halves
                                    // the same way. For example, 8.99 + 8.99 has floors summing to
                                    // 16, which is not listed, so both become 9. 6.02 + 6.02 has
                                    // floors summing to 12, which is listed, so both become 6.
                                    double temp = 0.0;
                                    temp = Math.Floor(System.Convert.ToDouble(dCGST)) + Math.Floor(System.Convert.ToDouble(dSGST));
                                    if (Taxs.Contains(temp) == false)
                                    {
                                        dCGST = Math.Ceiling(dCGST);
                                        dSGST = Math.Ceiling(dSGST);
                                    }
                                    else
                                    {
                                        dCGST = Math.Floor(dCGST);
                                        dSGST = Math.Floor(dSGST);
                                    }
                                }
                            }
                            // A total of exactly 0.1 is listed, so it skips the blocks above and
                            // is split here into 0.05 each. This check looks only at GST_Total, so
                            // it also runs when the 0.1 came from IGST, and dIGST is left as it
                            // is.
                            if (GST_Total == 0.1)
                            {
                                dCGST = new decimal(0.05);
                                dSGST = new decimal(0.05);
                            }

                            sGSTTaxs += "<tr>";

                            // Every control in the row carries the same Count suffix, so client
                            // scripts can find the sibling fields of a row.
                            sGSTTaxs += "<td style='min-width:115px;height:28px;'><select id='ddAccountTypeb" + Count + "' class='form-control' style='height:25px;' onblur = \"focusinaddtaxslabrow(this)\">";
                            foreach (DradeVel.DataStructs.AccountTopost dr in lstAccount)
                            {
                                if (dr.iMasterId == LstTaxes[i].iAccount)
                                {
                                    sGSTTaxs += "<option value = '" + dr.iMasterId + "' selected='selected' >" + dr.sName + " </option>";
                                }
                                else
                                {
                                    sGSTTaxs += "<option value = '" + dr.iMasterId + "'>" + dr.sName + " </option>";
                                }
                            }
                            sGSTTaxs += "</select></td>";
                            // The invoice number is HTML-encoded into the value, and leaving the
                            // field calls getInvoiceDataNew.
                            sGSTTaxs += "<td><input type='text' id='txtInvoiceNo" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:left; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(LstTaxes[i].sInvoiceNob) + "' onblur =\"getInvoiceDataNew(this)\" ></td>";
                            if (!string.IsNullOrEmpty(LstTaxes[i].sInvoiceNob))
                            {
                                // The stored invoice number is expected in the form abbreviation,
                                // colon, number. The abbreviation resolves the voucher type and
                                // the rest is the invoice number. A value without a colon makes
                                // IndexOf return -1, and Substring then throws.
                                string abbr = LstTaxes[i].sInvoiceNob.Substring(0, LstTaxes[i].sInvoiceNob.IndexOf(":"));
                                string InvNo = LstTaxes[i].sInvoiceNob.Substring(LstTaxes[i].sInvoiceNob.IndexOf(":") + 1);
                                int voutype = objTriggers.GetVoucherTypebyAbbr(abbr, iCompanyId);
                                List<IDName> itemsList = objBLGen.GetInvoiceProductsLst(iCompanyId, voutype, InvNo, YearId);
                                // A blank option with value 0 comes first, and the line's saved
                                // iProduct is preselected when it is among the invoice's products.
                                // Otherwise the blank option shows.
                                if (itemsList.Count() > 0)
                                {
                                    sGSTTaxs += "<td style='min-width:115px;height:28px;'>";
                                    sGSTTaxs += "<select id='ddItem" + Count + "' class='form-control' style='height:25px;'>";
                                    sGSTTaxs += "<option value ='0'></option>";
                                    for (int j = 0; j < itemsList.Count(); j++)
                                    {
                                        if (itemsList[j].ID == LstTaxes[i].iProduct)
                                        {
                                            sGSTTaxs += "<option value =" + itemsList[j].ID + " selected='selected'>" + HttpUtility.HtmlEncode(itemsList[j].Name) + "</option>";
                                        }
                                        else
                                        {
                                            sGSTTaxs += "<option value =" + itemsList[j].ID + ">" + HttpUtility.HtmlEncode(itemsList[j].Name) + "</option>";
                                        }
                                    }
                                    sGSTTaxs += "</select></td>";
                                }
                                else
                                {
                                    // This fallback keeps the row's column count and the ddItem id
                                    // stable, with only the value 0 available.
                                    sGSTTaxs += "<td style='min-width:115px;height:28px;'><select id='ddItem" + Count + "' class='form-control' style='height:25px;'><option value ='0'></option></select></td>";

                                }

                            }
                            else
                            {
                                sGSTTaxs += "<td style='min-width:115px;height:28px;'><select id='ddItem" + Count + "' class='form-control' style='height:25px;'><option value ='0'></option></select></td>";
                            }
                            // The amount cell shows the grossed-up amount in inclusive mode. The
                            // four tax cells now hold rates rather than the amounts that were
                            // received.
                            sGSTTaxs += "<td><input type='text' id='txtInvoiceDate" + Count + "' class='form-control input-sm gtextbox gstdatepicker' style='text-align:left; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(LstTaxes[i].sInvoiceDateb) + "' onclick='DatePicker()' /></td>";
                            sGSTTaxs += "<td><input type='text' id='txtInvoiceVal" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(LstTaxes[i].InvoiceValueb) + "' /></td>";
                            sGSTTaxs += "<td><input type='text' id='txtAmount" + Count + "' class='form-control input-sm gtextbox decimal clsamt' style='text-align:right; height: 23px;min-width: 90px;' value='" + dAmount + "' /></td>";
                            sGSTTaxs += "<td><input type='text' id='txtCGST" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + dCGST + "' /></td>";
                            sGSTTaxs += "<td><input type='text' id='txtSGST" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + dSGST + "' /></td>";
                            sGSTTaxs += "<td><input type='text' id='txtIGST" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + dIGST + "' /></td>";
                            sGSTTaxs += "<td><input type='text' id='txtCess" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + dCess + "' /></td>";
                            // The checkbox is rendered checked for any non-zero iInclusiveTaxb.
                            if (LstTaxes[i].iInclusiveTaxb == 0)
                            {
                                sGSTTaxs += "<td><input type='checkbox' id='ChkInclusive" + Count + "' class='form-control' style='text-align:left; height: 23px;' /></td>";
                            }
                            else
                            {
                                sGSTTaxs += "<td><input type='checkbox' id='ChkInclusive" + Count + "' class='form-control' style='text-align:left; height: 23px;' checked /></td>";
                            }
                            // The state column is hidden but still carries a select with the
                            // line's saved iStateNameb preselected, so the value is available to
                            // client scripts.
                            sGSTTaxs += "<td style='min-width:115px;height:28px;' hidden><select id='ddStateName" + Count + "' class='form-control' style='height:25px;' >";
                            foreach (DradeVel.DataStructs.clsAccount dr in objStateAccount)
                            {
                                if (dr.iMasterId == LstTaxes[i].iStateNameb)
                                {
                                    sGSTTaxs += "<option value = '" + dr.iMasterId + "' selected='selected' >" + dr.sName + " </option>";
                                }
                                else
                                {
                                    sGSTTaxs += "<option value = '" + dr.iMasterId + "'>" + dr.sName + " </option>";
                                }
                            }
                            sGSTTaxs += "</select></td>";

                            // The reason select is emitted in both cases. Only purchase mode adds
                            // the type-of-purchase select after it, so purchase rows have one more
                            // cell.
                            if (bResonIssueNote) // Purchase tax splits
                            {
                                sGSTTaxs += "<td style='min-width:115px;height:28px;'><select id='ddResonIssueNote" + Count + "' class='form-control' style='height:25px;'>";
                                foreach (IDName dr in lstResonIssueNote)
                                {
                                    if (dr.ID == LstTaxes[i].iResonIssNoteb)
                                    {
                                        sGSTTaxs += "<option value = '" + dr.ID + "' selected='selected' >" + dr.Name + " </option>";
                                    }
                                    else
                                    {
                                        sGSTTaxs += "<option value = '" + dr.ID + "'>" + dr.Name + " </option>";
                                    }
                                }
                                sGSTTaxs += "</select></td>";
                                sGSTTaxs += "<td style='min-width:200px; max-width:200px;height:28px;'><select id='ddTypeofPurchase" + Count + "' class='form-control' style='height:25px;'>";
                                foreach (IDName dr in lstTypeofPurchase)
                                {
                                    if (dr.ID == iTypeofPurchase)
                                    {
                                        sGSTTaxs += "<option value = '" + dr.ID + "' selected='selected' >" + dr.Name + " </option>";
                                    }
                                    else
                                    {
                                        sGSTTaxs += "<option value = '" + dr.ID + "'>" + dr.Name + " </option>";
                                    }
                                }
                                sGSTTaxs += "</select></td>";

                            }
                            else
                            {
                                sGSTTaxs += "<td style='min-width:115px;height:28px;'><select id='ddResonIssueNote" + Count + "' class='form-control' style='height:25px;'>";
                                foreach (IDName dr in lstResonIssueNote)
                                {
                                    if (dr.ID == LstTaxes[i].iResonIssNoteb)
                                    {
                                        sGSTTaxs += "<option value = '" + dr.ID + "' selected='selected' >" + dr.Name + " </option>";
                                    }
                                    else
                                    {
                                        sGSTTaxs += "<option value = '" + dr.ID + "'>" + dr.Name + " </option>";
                                    }
                                }
                                sGSTTaxs += "</select></td>";
                            }
                            Count++;
                        }
                    }
                }
                else
                {
                    // This is the datalist layout. Accounts and items are typed into text inputs,
                    // with the matching ids kept in hidden inputs.
                    int Count = 0;
                    List<DradeVel.DataStructs.AccountTopost> lstAccount = objBlWGen.GetAccountPost(iCompanyId);
                    // A null or empty list produces no rows and an empty value.
                    if (LstTaxes != null)
                    {
                        if (LstTaxes.Count() > 0)
                        {
                            // These defaults come from the voucher JSON of the first line. They
                            // fill the invoice number and date of any line that has no invoice
                            // number of its own.
                            string sAdvRefInvoiceNo = string.Empty;
                            int iInvoiceDate = 0;

                            // Only the first line is checked. Its JSON is read only when its own
                            // invoice number is blank and the JSON text is present.
                            if (string.IsNullOrWhiteSpace(LstTaxes[0].sInvoiceNob))
                            {
                                if (!string.IsNullOrWhiteSpace(LstTaxes[0].objVoucher))
                                {
                                    string sVoucherJson = LstTaxes[0].objVoucher;
                                    // NullValueHandling.Ignore means null members in the JSON
                                    // leave the matching properties at their defaults instead of
                                    // being assigned null.
                                    var settings = new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore,
                                    };
                                    var objV1 = JsonConvert.DeserializeObject<DradeVel.DataStructs.MetaDataVoucher>(sVoucherJson, settings);
                                    if (objV1 != null)
                                    {
                                        // The first entry of data.header is excluded from the
                                        // search list and null entries are dropped. Only the
                                        // remaining headers are searched.
                                        var header = objV1.data.header.ToList()[0];
                                        List<DradeVel.DataStructs.Header> lstHeaders = objV1.data.header.ToList().Skip(1).ToList();
                                        lstHeaders = lstHeaders.ToList().Where(x => x != null).ToList();
                                        // The first header named "inum" supplies the invoice
                                        // number. The first named "idt" supplies the date, which
                                        // is parsed as an integer. A failed parse leaves
                                        // iInvoiceDate at 0.
                                        if (lstHeaders.ToList().Where(x => x.sFieldName == "inum").Count() > 0)
                                        {
                                            sAdvRefInvoiceNo = Convert.ToString(lstHeaders.ToList().Where(x => x.sFieldName == "inum").ToList()[0].FieldValue);
                                        }
                                        if (lstHeaders.ToList().Where(x => x.sFieldName == "idt").Count() > 0)
                                        {
                                            string sIDate = Convert.ToString(lstHeaders.ToList().Where(x => x.sFieldName == "idt").ToList()[0].FieldValue);
                                            if (Int32.TryParse(sIDate, out iInvoiceDate)) { }
                                        }
                                    }
                                }
                            }
                            for (int i = 0; i < LstTaxes.Count; i++)
                            {
                                // The date is converted only when it is positive. Otherwise
                                // sInvoiceDateb is kept exactly as it was received.
                                if (LstTaxes[i].iInvoiceDateb > 0)
                                {
                                    LstTaxes[i].sInvoiceDateb = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(LstTaxes[i].iInvoiceDateb))).ToString("dd/MM/yyyy");
                                }

                                // The rounding, rate conversion and snapping from here down to the
                                // 0.1 split repeat the dropdown layout step for step. A change to
                                // one should be mirrored in the other, or the two layouts will
                                // show different rates for the same line.
                                decimal dAmount = Convert.ToDecimal(string.Format("{0:0.00}", LstTaxes[i].Amount));
                                decimal dCGST = Convert.ToDecimal(string.Format("{0:0.00}", LstTaxes[i].CGSTAmount));
                                decimal dSGST = Convert.ToDecimal(string.Format("{0:0.00}", LstTaxes[i].SGSTAmount));
                                decimal dIGST = Convert.ToDecimal(string.Format("{0:0.00}", LstTaxes[i].IGSTAmount));

                                decimal dCess = Convert.ToDecimal(string.Format("{0:0.00}", LstTaxes[i].CessAmount));
                                int iTypeofPurchase = LstTaxes[i].iTypeofPurchase;

                                TaxsTotalAmount = dIGST + dCGST + dSGST + dCess;

                                // Same inclusive gross-up as in the dropdown layout. Base types
                                // "4096" and "3840" are each checked against iVoucherType, and the
                                // posting settings are read again for every line.
                                if (InclusiveOrNot == 1)  // Inclusive
                                {
                                    List<AccountToPost> lstPrinting = objBLGen.GetBodyFieldsPostAccounts(iVoucherType, ref sErrorMessage);
                                    List<IDName> lstVoucherCSISections = objBLGen.GetVTypesByBaseVType("4096", ref sErrorMessage, iCompanyId);
                                    lstVoucherCSISections = lstVoucherCSISections.Where(x => x.ID == iVoucherType).ToList();
                                    if (lstVoucherCSISections.Count > 0)
                                    {
                                        if (lstPrinting.Count > 0)
                                        {
                                            bool bCGSTCredit = false;
                                            if (lstPrinting.Where(x => x.sFieldName == "CGST").Count() > 0 && dCGST > 0 && dSGST > 0)
                                            {
                                                bCGSTCredit = lstPrinting.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                            }
                                            else if (lstPrinting.Where(x => x.sFieldName == "IGST").Count() > 0 && dIGST > 0)
                                            {
                                                bCGSTCredit = lstPrinting.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                            }

                                            if (bCGSTCredit)
                                            {
                                                dAmount = dAmount + dIGST + dCGST + dSGST;
                                            }
                                            if (lstPrinting.Where(x => x.sFieldName == "Cess").Count() > 0 && dCess > 0)
                                            {
                                                if (lstPrinting.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                                                {
                                                    dAmount += dCess;
                                                }
                                            }
                                        }
                                    }


                                    List<IDName> lstDebitNoteVoucher = objBLGen.GetVTypesByBaseVType("3840", ref sErrorMessage, iCompanyId);
                                    lstDebitNoteVoucher = lstDebitNoteVoucher.Where(x => x.ID == iVoucherType).ToList();
                                    if (lstDebitNoteVoucher.Count > 0)
                                    {
                                        if (lstPrinting.Count > 0)
                                        {
                                            bool bCGSTDebit = false;
                                            if (lstPrinting.Where(x => x.sFieldName == "CGST").Count() > 0 && dCGST > 0 && dSGST > 0)
                                            {
                                                bCGSTDebit = lstPrinting.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                            }
                                            else if (lstPrinting.Where(x => x.sFieldName == "IGST").Count() > 0 && dIGST > 0)
                                            {
                                                bCGSTDebit = lstPrinting.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                            }

                                            if (bCGSTDebit)
                                            {
                                                dAmount = dAmount + dIGST + dCGST + dSGST;
                                            }
                                            if (lstPrinting.Where(x => x.sFieldName == "Cess").Count() > 0 && dCess > 0)
                                            {
                                                if (lstPrinting.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                                                {
                                                    dAmount += dCess;
                                                }
                                            }
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(sErrorMessage))
                                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTrigger Controller]: GETCNDNTaxs - " + sErrorMessage);
                                    // Same inclusive formula. For example, amount 1000 grossed up
                                    // to 1180 with CGST 90 and SGST 90 gives 90 / (1180 − 180) ×
                                    // 100 = 9.000 for each.
                                    if (dCGST != decimal.Zero)
                                    {
                                        dCGST = Math.Round((dCGST / (dAmount - TaxsTotalAmount) * 100), 3);
                                    }
                                    if (dSGST != decimal.Zero)
                                    {
                                        dSGST = Math.Round((dSGST / (dAmount - TaxsTotalAmount) * 100), 3);
                                    }
                                    if (dIGST != decimal.Zero)
                                    {
                                        dIGST = Math.Round((dIGST / (dAmount - TaxsTotalAmount) * 100), 2);
                                    }
                                    if (dCess != decimal.Zero)
                                    {
                                        dCess = Math.Round((dCess / (dAmount - TaxsTotalAmount) * 100), 2);
                                    }
                                }
                                else // Exclusive
                                {
                                    if (dCGST != decimal.Zero)
                                    {
                                        dCGST = Math.Round((dCGST * 100 / dAmount), 3);
                                    }
                                    if (dSGST != decimal.Zero)
                                    {
                                        dSGST = Math.Round((dSGST * 100 / dAmount), 3);
                                    }
                                    if (dIGST != decimal.Zero)
                                    {
                                        dIGST = Math.Round((dIGST * 100 / dAmount), 2);
                                    }
                                    if (dCess != decimal.Zero)
                                    {
                                        dCess = Math.Round((dCess * 100 / dAmount), 2);
                                    }
                                }
                                // Same accepted-rate list and snapping rules as the dropdown
                                // layout, applied to this line's rates.
                                List<double> Taxs = new List<double>();
                                Taxs.Add(0);
                                Taxs.Add(0.1);
                                Taxs.Add(0.25);
                                Taxs.Add(1);
                                Taxs.Add(1.5);
                                Taxs.Add(3);
                                Taxs.Add(5);
                                Taxs.Add(6);
                                Taxs.Add(7.5);
                                Taxs.Add(12);
                                Taxs.Add(18);
                                Taxs.Add(28);

                                double GST_Total = 0.0;
                                bool Inter_State = false;
                                if (System.Math.Abs(dIGST) > 0)
                                {
                                    Inter_State = true;
                                    GST_Total = System.Convert.ToDouble(dIGST);
                                }
                                else
                                {
                                    GST_Total = System.Convert.ToDouble(dCGST) + System.Convert.ToDouble(dSGST);
                                }

                                if (Taxs.Contains(Convert.ToDouble(GST_Total)) == false && GST_Total < 6)
                                {
                                    if (GST_Total > 0 && GST_Total <= 0.1 && Inter_State == false)
                                    {
                                        dCGST = new decimal(0.05);
                                        dSGST = new decimal(0.05);
                                    }
                                    else if (GST_Total > 0.1 && GST_Total < 1 && Inter_State == false)
                                    {
                                        dCGST = new decimal(0.125);
                                        dSGST = new decimal(0.125);
                                    }
                                    else if (GST_Total > 2 && GST_Total < 4 && Inter_State == false)
                                    {
                                        dCGST = new decimal(1.5);
                                        dSGST = new decimal(1.5);
                                    }
                                    else if (GST_Total > 4 && GST_Total < 6 && Inter_State == false)
                                    {
                                        dCGST = new decimal(2.5);
                                        dSGST = new decimal(2.5);
                                    }
                                }
                                if (Taxs.Contains(Convert.ToDouble(GST_Total)) == false && GST_Total > 6)
                                {
                                    if (Inter_State)
                                    {
                                        double temp = 0.0;
                                        temp = Math.Floor(System.Convert.ToDouble(dIGST));
                                        if (Taxs.Contains(temp) == false)
                                        {
                                            dIGST = Math.Ceiling(dIGST);

                                        }
                                        else
                                        {
                                            dIGST = Math.Floor(dIGST);
                                        }
                                    }
                                    else
                                    {
                                        double temp = 0.0;
                                        temp = Math.Floor(System.Convert.ToDouble(dCGST)) + Math.Floor(System.Convert.ToDouble(dSGST));
                                        if (Taxs.Contains(temp) == false)
                                        {
                                            dCGST = Math.Ceiling(dCGST);
                                            dSGST = Math.Ceiling(dSGST);
                                        }
                                        else
                                        {
                                            dCGST = Math.Floor(dCGST);
                                            dSGST = Math.Floor(dSGST);
                                        }
                                    }
                                }
                                if (GST_Total == 0.1)
                                {
                                    dCGST = new decimal(0.05);
                                    dSGST = new decimal(0.05);
                                }

                                sGSTTaxs += "<tr>";
                                // The first cell shows a 1-based serial number, so a Count of 0
                                // displays as 1.
                                sGSTTaxs += "<td>" + (Count + 1) + "</td>";
                                // The hidden input keeps the numeric account id under class
                                // clAccountTypeb. The visible input next to it shows the account
                                // name.
                                sGSTTaxs += "<td hidden><input type='text' id='ddAccountTypeb" + Count + "' class='form-control input-sm gtextbox clAccountTypeb' value='" + LstTaxes[i].iAccount + "'></td>";

                                // The name is found by matching iMasterId to the line's iAccount.
                                // With no match the visible text is empty while the hidden id
                                // keeps the saved value.
                                if (lstAccount.Where(x => x.iMasterId == LstTaxes[i].iAccount).Count() > 0)
                                {
                                    sGSTTaxs += "<td><input type='text' list='AccountsDL' id='txtAccountTypeb" + Count + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(lstAccount.Where(x => x.iMasterId == LstTaxes[i].iAccount).ToList()[0].sName) + "' onfocusout='getGSTTaxAccountId(this)'></td>";
                                }
                                else
                                {
                                    sGSTTaxs += "<td><input type='text' list='AccountsDL' id='txtAccountTypeb" + Count + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='' onfocusout='getGSTTaxAccountId(this)'></td>";
                                }

                                // A line's own invoice number and date are used when it has them
                                // or when no advance reference was found. Otherwise the number
                                // from the voucher JSON is filled in, together with the date from
                                // its idt header.
                                if (string.IsNullOrWhiteSpace(sAdvRefInvoiceNo) || !string.IsNullOrWhiteSpace(LstTaxes[i].sInvoiceNob))
                                {
                                    sGSTTaxs += "<td><input type='text' id='txtInvoiceNo" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:left; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(LstTaxes[i].sInvoiceNob) + "' onblur =\"getGSTTaxInvoiceData(this)\" ></td>";
                                    sGSTTaxs += "<td><input type='text' id='txtInvoiceDate" + Count + "' class='form-control input-sm gtextbox gstdatepicker' style='text-align:left; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(LstTaxes[i].sInvoiceDateb) + "' onclick='DatePicker()' /></td>";
                                }
                                else
                                {
                                    sGSTTaxs += "<td><input type='text' id='txtInvoiceNo" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:left; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(sAdvRefInvoiceNo) + "' onblur =\"getGSTTaxInvoiceData(this)\" ></td>";
                                    // When idt was absent or unparsable, iInvoiceDate is 0, and
                                    // that 0 still goes through IntToDateTime before formatting.
                                    if (iInvoiceDate > 0)
                                    {
                                        string dInvoicedate = Convert.ToDateTime(objBLDate.IntToDateTime(iInvoiceDate)).ToString("dd/MM/yyyy");
                                        sGSTTaxs += "<td><input type='text' id='txtInvoiceDate" + Count + "' class='form-control input-sm gtextbox gstdatepicker' style='text-align:left; height: 23px;min-width: 90px;' value='" + dInvoicedate + "' onclick='DatePicker()' /></td>";
                                    }
                                    else
                                    {
                                        string dInvoicedate = Convert.ToDateTime(objBLDate.IntToDateTime(iInvoiceDate)).ToString("dd/MM/yyyy");
                                        sGSTTaxs += "<td><input type='text' id='txtInvoiceDate" + Count + "' class='form-control input-sm gtextbox gstdatepicker' style='text-align:left; height: 23px;min-width: 90px;' value='" + dInvoicedate + "' onclick='DatePicker()' /></td>";
                                    }

                                }
                                // The hidden ddItem holds the product id and the visible txtItem
                                // holds the product name looked up in itemsLists. Leaving txtItem
                                // calls getGSTTaxUnitByItem. When itemsLists is empty, the id is 0
                                // and no blur handler is attached.
                                if (itemsLists.Count() > 0)
                                {
                                    sGSTTaxs += "<td hidden><input type='text' list='Items' id='ddItem" + Count + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='" + LstTaxes[i].iProduct + "'  ></td>";
                                    if (itemsLists.Where(x => x.ID == LstTaxes[i].iProduct).Count() > 0)
                                    {
                                        sGSTTaxs += "<td><input type='text' list='Items' id='txtItem" + Count + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='" + HttpUtility.HtmlEncode(itemsLists.Where(x => x.ID == LstTaxes[i].iProduct).ToList()[0].Name) + "'  onblur ='getGSTTaxUnitByItem(this)'></td>";
                                    }
                                    else
                                    {
                                        sGSTTaxs += "<td><input type='text' list='Items' id='txtItem" + Count + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value=''  onblur ='getGSTTaxUnitByItem(this)'></td>";
                                    }
                                }
                                else
                                {
                                    sGSTTaxs += "<td hidden><input type='text' list='Items' id='ddItem" + Count + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='0'  ></td>";
                                    sGSTTaxs += "<td><input type='text' list='Items' id='txtItem" + Count + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value=''></td>";
                                }

                                // The rate inputs call setOtherCharges on blur, and every input
                                // filters keystrokes through decimalNum. The Cess box also calls
                                // focusinGSTTaxRow on focus-in.
                                sGSTTaxs += "<td><input type='text' id='txtAmount" + Count + "' class='form-control input-sm gtextbox decimal clsamt' style='text-align:right; height: 23px;min-width: 90px;' value='" + dAmount + "' onkeypress='return decimalNum(event);'/></td>";
                                sGSTTaxs += "<td><input type='text' id='txtCGST" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + dCGST + "' onblur ='setOtherCharges(this)' onkeypress='return decimalNum(event);'/></td>";
                                sGSTTaxs += "<td><input type='text' id='txtSGST" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + dSGST + "' onblur ='setOtherCharges(this)' onkeypress='return decimalNum(event);'/></td>";
                                sGSTTaxs += "<td><input type='text' id='txtIGST" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + dIGST + "' onblur ='setOtherCharges(this)' onkeypress='return decimalNum(event);'/></td>";
                                sGSTTaxs += "<td><input type='text' id='txtCess" + Count + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;min-width: 90px;' value='" + dCess + "' onblur ='setOtherCharges(this)' onkeypress='return decimalNum(event);' onfocusin = \"focusinGSTTaxRow(this)\"/></td>";
                                // The E-invoice mapping is fetched again for every line. A mapping
                                // for this voucher type sets FlagE_Invoice.
                                List<EInvoice> lstEmappingdetails = objBLPreferences.GetEInvoiceMappingDetails(iCompanyId, ref sErrorMessage);

                                if (lstEmappingdetails.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                {
                                    FlagE_Invoice = true;
                                }
                                // objPref is a member of the controller and is reassigned here on
                                // every line. Anything else reading it sees the last company and
                                // year preferences loaded.
                                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, YearId, ref sErrorMessage);
                                // The units select is visible only when bReportUOM is false and
                                // the voucher type is E-invoice mapped, and then iReportUOM
                                // becomes 1. In every other case it is still emitted, but hidden.
                                if ((objPref.bReportUOM == false) && FlagE_Invoice == true)
                                {
                                    iReportUOM = 1;
                                    sGSTTaxs += "<td style='min-width:200px; max-width:200px;height:28px;'><select id='ddCNUnits" + Count + "' class='form-control' style='height:25px;' >";
                                }
                                else
                                {
                                    sGSTTaxs += "<td style='min-width:200px; max-width:200px;height:28px;' hidden><select id='ddCNUnits" + Count + "' class='form-control' style='height:25px;' >";
                                }

                                // The unit option matching the line's iCDUnits is preselected.
                                // With no match the browser shows the first unit.
                                foreach (IDName dr in lstClosingUnits)
                                {
                                    if (dr.ID == LstTaxes[i].iCDUnits)
                                    {
                                        sGSTTaxs += "<option value = '" + dr.ID + "' selected='selected' >" + dr.Name + " </option>";
                                    }
                                    else
                                    {
                                        sGSTTaxs += "<option value = '" + dr.ID + "'>" + dr.Name + " </option>";
                                    }
                                }
                                sGSTTaxs += "</select></td>";

                                // Purchase rows get the type-of-purchase select with the saved
                                // value preselected. Sales rows get an other-charges Yes/No
                                // select, which calls getOtherCharges when changed.
                                if (bResonIssueNote) // Purchase tax splits
                                {
                                    sGSTTaxs += "<td style='min-width:200px; max-width:200px;height:28px;'><select id='ddTypeofPurchase" + Count + "' class='form-control' style='height:25px;'>";
                                    foreach (IDName dr in lstTypeofPurchase)
                                    {
                                        if (dr.ID == iTypeofPurchase)
                                        {
                                            sGSTTaxs += "<option value = '" + dr.ID + "' selected='selected' >" + dr.Name + " </option>";
                                        }
                                        else
                                        {
                                            sGSTTaxs += "<option value = '" + dr.ID + "'>" + dr.Name + " </option>";
                                        }
                                    }
                                    sGSTTaxs += "</select></td>";
                                }
                                else
                                {
                                    sGSTTaxs += "<td style='min-width:100px; max-width:100px;height:28px;'><select id='ddOtherCharges" + Count + "' class='form-control' style='height:25px;' onchange='getOtherCharges(this)'>";
                                    // An iOtherCharges of 0 selects No, and any other value
                                    // selects Yes.
                                    if (LstTaxes[i].iOtherCharges == 0)
                                    {
                                        sGSTTaxs += "<option value = '0' selected='selected'>No </option>";
                                        sGSTTaxs += "<option value = '1'>Yes </option>";
                                    }
                                    else
                                    {
                                        sGSTTaxs += "<option value = '0'>No </option>";
                                        sGSTTaxs += "<option value = '1' selected='selected'>Yes </option>";
                                    }
                                    sGSTTaxs += "</select></td>";
                                }
                                Count++;
                            }
                        }
                    }
                }
            }
            // valueTax tells the client which extra column the rows carry: "Yes" for purchase and
            // "No" for sales.
            string TaxBased = string.Empty;
            if (bResonIssueNote)
            {
                TaxBased = "Yes"; // Purchase
            }
            else
            {
                TaxBased = "No"; // Sales
            }
            // The dropdown layout answers with Status 0. The datalist layout answers with Status 1
            // and adds the state list as objClosingClosingAccount. iReportUOM can only be 1 in
            // that second case.
            if (BL_General.bCrDrbodyFlds == true)
            {
                return Json(new
                {
                    Status = 0,
                    value = sGSTTaxs,
                    valueTax = TaxBased,
                    iReportUOM = iReportUOM
                });
            }
            else
            {
                return Json(new
                {
                    Status = 1,
                    value = sGSTTaxs,
                    valueTax = TaxBased,
                    objClosingClosingAccount = objStateAccount,
                    iReportUOM = iReportUOM
                });
            }
        }
    }
}
