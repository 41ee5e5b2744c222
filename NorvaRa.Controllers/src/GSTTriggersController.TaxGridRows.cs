/*
 * Builds HTML table-row markup on the server for GST tax entry grids and credit/debit note grids,
 * and looks up whether a voucher type is mapped to a note section. Each row builder appends the
 * caller's row index to every control id, so the client-side handlers named in the markup can tell
 * one row's controls from another's. The two action methods store the company id in session, load
 * their lookup lists, and return the markup inside a JSON payload. bindGridByRole returns its
 * markup as a plain string instead. All three builders take their purchase-type dropdown from
 * GetTypeofPurchase, with entry 3 preselected.
 */
using DotNet.Highcharts;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using Focus.TranSettings.DataStructs;
using NorvaRa.Controllers;
using IxlaBex.GST.BL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;
using BarcodeLib;
using System.Drawing.Imaging;
using System.Drawing;
using QRCoder;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using DocumentFormat.OpenXml.Drawing.Charts;
using System.IO.Compression;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Office2013.Excel;
using NorvaRa.Models;
using System.Linq;
using Newtonsoft.Json;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Spreadsheet;
using Rectangle = System.Drawing.Rectangle;
using DocumentFormat.OpenXml.Office2010.Excel;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Returns JSON whose success is always true and whose Result holds one grid row as text.
        /// For example, irowcount 4 gives a first cell showing 5 and ids such as txtAccountTypeb4,
        /// txtAmount4 and ddCNUnits4. If a lookup call throws, the exception leaves the action and
        /// no JSON is produced.
        /// </summary>
        public ActionResult AddGSTTaxGridRow(int irowcount, string Trigger, string TypeofPur, int iCompId,int unitVisible)
        {
            string strError = string.Empty;
            // Stores the company id in session state for the rest of this session; GetAccountPost
            // is also given the id directly.
            Session["CompanyId"] = iCompId;

            string strProduct = "";
            strError = string.Empty;

            List<AccountTopost> lstGenPreferences = objBlWGen.GetAccountPost(iCompId);
            List<IDName> lstUnits = objBlWGen.GetUnitsData(ref strError);
            List<IDName> lstItemType = GetTypeofPurchase();

            strProduct = "<tr>";
            // The visible serial number is one-based while ids keep the zero-based index: index 0
            // shows 1 but its controls end in 0.
            strProduct = strProduct + "<td>" + (irowcount + 1) + "</td>";
            // The hidden cell starts at 0 and carries the same index suffix as the visible account
            // box next to it, so client code can pair the two by id.
            strProduct = strProduct + "<td hidden><input type='text' id='ddAccountTypeb" + irowcount + "' class='form-control input-sm gtextbox clAccountTypeb' value='0'></td>";
            strProduct = strProduct + "<td><input type='text' list='AccountsDL' id='txtAccountTypeb" + irowcount + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='' onfocusout='getGSTTaxAccountId(this)'></td>";
            strProduct = strProduct + "<td><input type='text' id='txtInvoiceNo" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:left; height: 23px;' onblur ='getGSTTaxInvoiceData(this)' /></td>";
            strProduct = strProduct + "<td><input type='text' id='txtInvoiceDate" + irowcount + "' class='form-control input-sm gtextbox gstdatepicker' style='text-align:left; height: 23px;' onclick='DatePicker()' /></td>";
            // Items use the same pattern as accounts: a hidden ddItem box with value 0, plus a
            // visible txtItem box that calls getGSTTaxUnitByItem on blur.
            strProduct = strProduct + "<td hidden><input type='text' list='Items' id='ddItem" + irowcount + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='0'></td>";
            strProduct = strProduct + "<td><input type='text' list='Items' id='txtItem" + irowcount + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' onblur ='getGSTTaxUnitByItem(this)' value=''></td>";
            // The amount and tax boxes restrict key presses through decimalNum. The four tax boxes
            // also call setOtherCharges on blur, and only the cess box calls focusinGSTTaxRow when
            // it gains focus.
            strProduct = strProduct + "<td><input type='text' id='txtAmount" + irowcount + "' class='form-control input-sm gtextbox decimal clsamt' style='text-align:right; height: 23px;' onkeypress='return decimalNum(event);'/></td>";
            strProduct = strProduct + "<td><input type='text' id='txtCGST" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' onblur ='setOtherCharges(this)' onkeypress='return decimalNum(event);'/></td>";
            strProduct = strProduct + "<td><input type='text' id='txtSGST" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' onblur ='setOtherCharges(this)' onkeypress='return decimalNum(event);'/></td>";
            strProduct = strProduct + "<td><input type='text' id='txtIGST" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' onblur ='setOtherCharges(this)' onkeypress='return decimalNum(event);'/></td>";
            strProduct = strProduct + "<td><input type='text' id='txtCess" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' onblur ='setOtherCharges(this)' onkeypress='return decimalNum(event);' onfocusin = \"focusinGSTTaxRow(this)\"/></td>";

            // The unit select is always emitted, and only its visibility changes. Any value other
            // than 1 (such as 0 or 2) hides the cell, but the ddCNUnits id still exists for client
            // code.
            if (unitVisible == 1)
            {
                strProduct = strProduct + "<td style='min-width:115px;height:28px;'><select id='ddCNUnits" + irowcount + "' class='form-control' style='height:25px;' >";

            }
            else
            {
                strProduct = strProduct + "<td style='min-width:115px;height:28px;' hidden><select id='ddCNUnits" + irowcount + "' class='form-control' style='height:25px;' >";
            }
            // Each unit becomes one option, in the order GetUnitsData returned it; an empty list
            // gives a select with no options.
            foreach (var item in lstUnits)
            {
                strProduct = strProduct + "<option value = '" + item.ID + "'>" + item.Name + " </option>";
            }
            strProduct = strProduct + "</select></td>";
            // The match is exact and case-sensitive, so "yes" or null falls through to the
            // other-charges dropdown.
            if (TypeofPur == "Yes")
            {
                strProduct = strProduct + "<td style='min-width:115px;height:28px;'><select id='ddTypeofPurchase" + irowcount + "' class='form-control' style='height:25px;' onblur = 'focusinaddtaxslabrowNew(this)'>";
                foreach (var item in lstItemType)
                {
                    // ID 3 is the "For Taxable Supply (T4)" entry of GetTypeofPurchase, so new
                    // rows default to it; renumbering that list changes the default.
                    if (item.ID == 3)
                    {
                        strProduct = strProduct + "<option value = '" + item.ID + "' selected='selected' >" + item.Name + " </option>";
                    }
                    else
                    {
                        strProduct = strProduct + "<option value = '" + item.ID + "'>" + item.Name + " </option>";
                    }
                }

                strProduct = strProduct + "</select></td>";
            }
            else
            {
                // Rows without purchase types get a two-option select that defaults to value 0
                // ("No") and calls getOtherCharges whenever the choice changes.
                strProduct = strProduct + "<td style='min-width:100px; max-width:100px;height:28px;'><select id='ddOtherCharges" + irowcount + "' class='form-control' style='height:25px;' onchange='getOtherCharges(this)'>";

                strProduct = strProduct + "<option value = '0' selected='selected'>No </option>";
                strProduct = strProduct + "<option value = '1'>Yes </option>";

                strProduct = strProduct + "</select></td>";
            }
            return Json(new { success = true, Result = strProduct });
        }

        /// <summary>
        /// Builds a credit/debit note row with the same id names as AddGSTTaxGridRow but no serial
        /// column. It adds an invoice value box, an inclusive checkbox and a hidden state select.
        /// The reason dropdown always comes from GetResonIssueNotesData.
        /// </summary>
        public ActionResult AddRowCNDNBodyFields(int irowcount, string TypeofPur, int iCompId)
        {
            Session["CompanyId"] = iCompId;

            string strProduct = "";
            string strError = string.Empty;

            List<AccountTopost> lstGenPreferences = objBlWGen.GetAccountPost(iCompId);
            List<IDName> lstrsnissueNotes = GetResonIssueNotesData();
            List<clsAccount> lstStates = objBlWGen.GetStates();           
            List<IDName> lstItemType = GetTypeofPurchase();
            
            strProduct = "<tr>";
            strProduct = strProduct + "<td hidden><input type='text' id='ddAccountTypeb" + irowcount + "' class='form-control input-sm gtextbox clAccountTypeb' value='0'></td>";
            strProduct = strProduct + "<td><input type='text' list='AccountsDL' id='txtAccountTypeb" + irowcount + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='' onfocusout='getGSTTaxAccountId(this)'></td>";
            // Unlike the tax grid row, the invoice number box here calls getInvoiceDataNew on
            // blur.
            strProduct = strProduct + "<td><input type='text' id='txtInvoiceNo" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:left; height: 23px;' onblur ='getInvoiceDataNew(this)' /></td>";
            // The item select starts with a single blank option of value 0, so any real items have
            // to be added to it on the client.
            strProduct = strProduct + "<td style='min-width:115px;height:28px;'><select id='ddItem" + irowcount + "' class='form-control' style='height:25px;'><option value ='0'></option></select></td>";
            strProduct = strProduct + "<td><input type='text' id='txtInvoiceDate" + irowcount + "' class='form-control input-sm gtextbox gstdatepicker' style='text-align:left; height: 23px;' onclick='DatePicker()' /></td>";
            strProduct = strProduct + "<td><input type='text' id='txtInvoiceVal" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' /></td>";
            strProduct = strProduct + "<td><input type='text' id='txtAmount" + irowcount + "' class='form-control input-sm gtextbox decimal clsamt' style='text-align:right; height: 23px;' /></td>";
            strProduct = strProduct + "<td><input type='text' id='txtCGST" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' /></td>";
            strProduct = strProduct + "<td><input type='text' id='txtSGST" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' /></td>";
            strProduct = strProduct + "<td><input type='text' id='txtIGST" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' /></td>";
            strProduct = strProduct + "<td><input type='text' id='txtCess" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' /></td>";
            // The inclusive checkbox starts unchecked, because no checked attribute is emitted.
            strProduct = strProduct + "<td><input type='checkbox' id='ChkInclusive" + irowcount + "' class='form-control' style='text-align:left; height: 23px;' /></td>";
            // The state select is always hidden and lists every state's iMasterId and sName. The
            // first state in the list is the default value.
            strProduct = strProduct + "<td style='min-width:115px;height:28px;' hidden><select id='ddStateName" + irowcount + "' class='form-control' style='height:25px;' >";
            foreach (var item in lstStates)
            {
                strProduct = strProduct + "<option value = '" + item.iMasterId + "'>" + item.sName + " </option>";
            }
            strProduct = strProduct + "</select></td>";

            // With "Yes" the row gets the reason select and then the purchase-type select, and
            // focusinaddtaxslabrowNew sits on the purchase-type select. Otherwise only the reason
            // select is emitted and it carries that handler instead. Either way, the row's last
            // select is the one that calls it.
            if (TypeofPur == "Yes")
            {

                strProduct = strProduct + "<td style='min-width:115px;height:28px;'><select id='ddResonIssueNote" + irowcount + "' class='form-control' style='height:25px;' >";
                foreach (var item in lstrsnissueNotes)
                {
                    strProduct = strProduct + "<option value = '" + item.ID + "'>" + item.Name + " </option>";
                }
                strProduct = strProduct + "</select></td>";

                strProduct = strProduct + "<td style='min-width:115px;height:28px;'><select id='ddTypeofPurchase" + irowcount + "' class='form-control' style='height:25px;' onblur = 'focusinaddtaxslabrowNew(this)'>";
                foreach (var item in lstItemType)
                {
                    if (item.ID == 3)
                    {
                        strProduct = strProduct + "<option value = '" + item.ID + "' selected='selected' >" + item.Name + " </option>";
                    }
                    else
                    {
                        strProduct = strProduct + "<option value = '" + item.ID + "'>" + item.Name + " </option>";
                    }
                }

                strProduct = strProduct + "</select></td>";
            }
            else
            {
                strProduct = strProduct + "<td style='min-width:115px;height:28px;'><select id='ddResonIssueNote" + irowcount + "' class='form-control' style='height:25px;' onblur = \"focusinaddtaxslabrowNew(this)\">";
                foreach (var item in lstrsnissueNotes)
                {
                    strProduct = strProduct + "<option value = '" + item.ID + "'>" + item.Name + " </option>";
                }
                strProduct = strProduct + "</select></td>";
            }
            return Json(new { success = true, Result = strProduct });
        }
        /// <summary>
        /// Returns the row as a plain string ending in &lt;/tr&gt;, unlike the JSON actions above.
        /// For example, Trigger "Sales" with irowcount 2 gives ddProduct2 filled from lstProducts,
        /// and then the amount and tax boxes with ids ending in 2.
        /// </summary>
        public string bindGridByRole(List<clscorProducts> lstProducts, int irowcount, string Trigger, string TypeofPur)
        {
            string strProduct = "";
            List<IDName> lstItemType = GetTypeofPurchase();
            strProduct = "<tr>";
            // This test and the next one are complementary, so a row gets either a product
            // dropdown or the item text pair, never both.
            if (Trigger != "PostNotesTax")
            {
                strProduct = strProduct + "<td style='min-width:200px; max-width:200px;height:28px;'><select id='ddProduct" + irowcount + "' class='form-control'>";
                foreach (var item in lstProducts)
                {
                    strProduct = strProduct + "<option value = '" + item.iMasterId + "'>" + item.sName + " </option>";

                }
                strProduct = strProduct + "</select></td>";
            }
                if (Trigger == "PostNotesTax")
                {
                    strProduct = strProduct + "<td hidden><input type='text' list='Items' id='ddItem" + irowcount + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;min-width: 90px;' value='0'  ></td>";
                    // Only the item entry for PostNotesTax carries the grequired class and looks
                    // up the item id on blur.
                    strProduct = strProduct + "<td><input type='text' list='Items' id='txtItem" + irowcount + "' class='form-control input-sm gtextbox grequired' style='text-align:left; height: 23px;min-width: 90px;' value='' onblur ='getItemIdByItemname(this)'></td>";
                }
            // The numeric boxes start at 0 here, whereas the action methods above leave them
            // empty.
            strProduct = strProduct + "<td><input type='text' id='txtAmount" + irowcount + "' class='form-control input-sm gtextbox decimal clsamt' style='text-align:right; height: 23px; ' value=0 /></td>";
            strProduct = strProduct + "<td><input type='text' id='txtCGST" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px; ' value=0 /></td>";
            strProduct = strProduct + "<td><input type='text' id='txtSGST" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px; ' value=0 /></td>";
            strProduct = strProduct + "<td><input type='text' id='txtIGST" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px; ' value=0 /></td>";


            // The cess cell takes one of three forms. PostNotesTax with "Yes" gives an empty cess
            // box plus a purchase-type select that calls focusinaddtaxslabrow on blur.
            // PostNotesTax without "Yes" gives an empty cess box with that handler on focus-in.
            // Any other trigger gives a zero cess box with the handler, and TypeofPur is ignored.
            if (Trigger == "PostNotesTax")
            {
                if (TypeofPur == "Yes")
                {
                    strProduct = strProduct + "<td><input type='text' id='txtCess" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' /></td>";

                    strProduct = strProduct + "<td style='min-width:200px; max-width:200px;height:28px;'><select id='ddTypeofPurchase" + irowcount + "' class='form-control' style='height:25px;' onblur = \"focusinaddtaxslabrow(this)\">";
                    foreach (var item in lstItemType)
                    {
                        if (item.ID == 3)
                        {
                            strProduct = strProduct + "<option value = '" + item.ID + "' selected='selected' >" + item.Name + " </option>";
                        }
                        else
                        {
                            strProduct = strProduct + "<option value = '" + item.ID + "'>" + item.Name + " </option>";
                        }
                    }

                    strProduct = strProduct + "</select></td>";
                }
                else
                {
                    strProduct = strProduct + "<td><input type='text' id='txtCess" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px;' onfocusin = \"focusinaddtaxslabrow(this)\" /></td>";
                }

            }
            else
            {
                strProduct = strProduct + "<td><input type='text' id='txtCess" + irowcount + "' class='form-control input-sm gtextbox decimal' style='text-align:right; height: 23px; ' value=0 onfocusin = \"focusinaddtaxslabrow(this)\" /></td>";
            }
            strProduct = strProduct + "</tr>";
            return strProduct;
        }
        /// <summary>
        /// Returns a new list on every call, so a caller may change its copy without affecting
        /// others. The IDs run from 0 to 6 in order, and the row builders depend on ID 3 existing
        /// to preselect it.
        /// </summary>
        public List<IDName> GetTypeofPurchase()
        {
            List<IDName> Types = new List<IDName>()
            {
                new IDName
                {
                    ID= 0,
                    Name = "For Other than Business (T1)"
                },
                    new IDName
                {
                    ID= 1,
                    Name = "For Exempt  Supply (T2)"
                },
                        new IDName
                {
                    ID= 2,
                    Name = "For Credit not available (T3)"
                },
                            new IDName
                {
                    ID= 3,
                    Name = "For Taxable Supply (T4)"
                },
                                new IDName
                {
                    ID= 4,
                    Name = "For Common Credit - Non Business"
                },
                                    new IDName
                {
                    ID= 5,
                    Name = "For Common Credit - Exempt Supply"
                },
                                    new IDName
                {
                    ID= 6,
                    Name = "For Ineligible Credit Section 17(5)"
                },
            };
            return Types;
        }
        /// <summary>
        /// Returns one entry for the voucher type iVType if that type is joined to one of the four
        /// note sections named in the query. It returns an empty list when there is no match. It
        /// returns null with strError set when the query fails or throws.
        /// </summary>
        public List<CLsCreditNotesBT> GetVouchersmappingDebitNotes(int iCompanyId, int iVType, ref string strError)
        {
            BL_Registry registryBL = new BL_Registry();
            string strQuery = string.Empty;
            string strMessg = string.Empty;
            List<CLsCreditNotesBT> obj = new List<CLsCreditNotesBT>();
            CLsCreditNotesBT data = new CLsCreditNotesBT();
            // The table names carry a year suffix taken from the company: for example, year id 5
            // gives cGST_Sections_5 and cCore_Vouchers_5.
            int iYearIdnew = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
            
            try
            {
                // The inner join keeps only voucher types that appear in both tables, and the
                // section name filter is exact text on four values.
                strQuery = "select s.iVoucherType,sSectionName from cGST_Sections_" + iYearIdnew + " s  inner join cCore_Vouchers_" + iYearIdnew + "  v  on v.iVoucherType = s.iVoucherType where (sSectionName='DN-Purchase' or sSectionName='DN-Sales' or sSectionName='CN-Purchase' or sSectionName='CN-Sales')  and v.iVoucherType=" + iVType + " ";
                System.Data.DataSet dsVouchers = registryBL.GetData(strQuery, ref strMessg, iCompanyId);
                // A null DataSet counts as failure: the message from GetData is logged, copied to
                // strError, and null is returned. When a DataSet is returned, only its first table
                // is read.
                if (dsVouchers != null)
                {
                    for (int i = 0; i < dsVouchers.Tables[0].Rows.Count; ++i)
                    {
                        // Each row gets a new instance, so every list entry is a separate object.
                        // The instance created before the loop is never added.
                        data = new CLsCreditNotesBT();
                        data.iVoucherType = Convert.ToInt32(dsVouchers.Tables[0].Rows[i]["iVoucherType"]);
                        data.sSectionName = Convert.ToString(dsVouchers.Tables[0].Rows[i]["sSectionName"]);

                        obj.Add(data);
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingNotes : GetData - " + strMessg);
                    strError = strMessg;
                    return null;
                }
            }
            catch (Exception strErrorException)
            {
                // Any exception, including a missing column during conversion, is logged under the
                // GetVouchersmappingNotes tag. The method then returns null with the exception
                // message in strError.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] GetVouchersmappingNotes : " + strErrorException.Message);
                strError = strErrorException.Message;
                obj = null;
                return null;
            }
            return obj;
        }

    }


}
