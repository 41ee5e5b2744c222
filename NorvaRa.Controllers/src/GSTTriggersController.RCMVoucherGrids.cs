/*
 * Builds HTML table rows, as strings, from lists of reverse-charge voucher records, and checks a
 * summed tax rate against a fixed list of rates. BindVouchersData writes one editable row per
 * record: CGST, SGST and IGST text inputs whose starting values and enabled state depend on the
 * product category and on iIsIGST, plus a remarks input. BindCurrentVouchersData writes read-only
 * rows from the same kind of list, with the taxes shown as plain text. Both use the shared
 * objBLDate field to turn the integer bill date into a date. Errors are written to a log file and
 * handled differently by each method, while GetRatesValid returns 1 for a listed rate and 0
 * otherwise.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PagedList;
using Focus.Common.DataStructs;
using Newtonsoft.Json;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using ClosedXML.Excel;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        // used for Bind Vouchers Data
        public string BindVouchersData(List<ClsRMCVoucherData> lstRCMPurPmtVoucherData, ref string strError)
        {
            // Rows are appended to this string one by one. If an exception occurs partway through,
            // the rows already built are still returned and strError holds the message, so the
            // caller should check strError rather than the result. On success strError keeps
            // whatever value it came in with.
            string sTable = string.Empty;
            try
            {

                // An empty list gives an empty string. A null list throws on Count; that exception
                // is caught, logged and reported through strError.
                if (lstRCMPurPmtVoucherData.Count > 0)
                {

                    // count is the one-based row number. It appears in the first cell and in
                    // element ids such as txtCGST1, hdnProductCat1 and txtRemarks1, so the inputs
                    // of each row can be found by row number. It advances in step with i.
                    int count = 1;


                    for (int i = 0; i < lstRCMPurPmtVoucherData.Count; i++)
                    {
                        sTable += "<tr>";
                        sTable += "<td>" + count + "</td>";
                        // Hidden cells keep values in the row without displaying them. Their
                        // position among the cells is part of the row layout.
                        sTable += "<td hidden>" + lstRCMPurPmtVoucherData[i].iVoucherType + "</td>";
                        sTable += "<td>" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sVoucherName) + "</td>";
                        sTable += "<td>" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sVNO) + "</td>";
                        sTable += "<td>" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sBillNo) + "</td>";
                        // iBillDate is converted to int and passed to objBLDate.IntToDateTime, and
                        // the result is written as a two-digit day, two-digit month and four-digit
                        // year. A conversion failure jumps to the catch and stops building further
                        // rows.
                        sTable += "<td style=\"text-align: right;\">" + Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(lstRCMPurPmtVoucherData[i].iBillDate))).ToString("dd/MM/yyyy") + "</td>";
                        sTable += "<td hidden style=\"text-align: right;\">" + lstRCMPurPmtVoucherData[i].iBookNo + "</td>";
                        sTable += "<td style=\"text-align: right;\">" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sCutsVendor) + "</td>";
                        // Amount is shown with two decimals under the invariant culture, so the
                        // decimal point is always a dot; for example, 1234.5 becomes "1234.50".
                        sTable += "<td style=\"text-align: right;\">" + Convert.ToDecimal(lstRCMPurPmtVoucherData[i].Amount).ToString("F02", CultureInfo.InvariantCulture) + "</td>";
                        sTable += "<td style=\"text-align: left;\">" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sProductName) + "</td>";
                        sTable += "<td hidden>" + lstRCMPurPmtVoucherData[i].iProductCode + "</td>";
                        // The product category is kept in a hidden input with an attribute-encoded
                        // value, so quotes in the category cannot end the value attribute early.
                        sTable += "<td hidden><input type='hidden' id='hdnProductCat" + count + "' class='form-control input-sm gtextbox' style='text-align:right; height: 23px;' value='" + HttpUtility.HtmlAttributeEncode(lstRCMPurPmtVoucherData[i].sProductCategory) + "'></td>";
                        sTable += "<td style=\"text-align: right;\">" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sUnits) + "</td>";
                        sTable += "<td hidden style=\"text-align: right;\">" + lstRCMPurPmtVoucherData[i].iUnits + "</td>";
                        // For these three categories all three tax inputs start at 0.00 and stay
                        // editable, and the record's CGST, SGST, IGST and iIsIGST values are not
                        // used. The comparison is exact and case-sensitive, so "exempted" goes to
                        // the else branch.
                        if (lstRCMPurPmtVoucherData[i].sProductCategory == "Exempted" || lstRCMPurPmtVoucherData[i].sProductCategory == "Nil" || lstRCMPurPmtVoucherData[i].sProductCategory == "Non-GST")
                        {
                            sTable += "<td><input type='text' id='txtCGST" + count + "' class='form-control input-sm gtextbox' style='text-align:right; height: 23px;' value= '0.00'  onblur = \"focusinCatgoryCheckCGST(this)\"></td>";
                            sTable += "<td><input type='text' id='txtSGST" + count + "' class='form-control input-sm gtextbox' style='text-align:right; height: 23px;' value= '0.00'  onblur = \"focusinCatgoryCheck(this)\"></td>";
                            sTable += "<td><input type='text' id='txtIGST" + count + "' class='form-control input-sm gtextbox' style='text-align:right; height: 23px;' value= '0.00'  onblur = \"focusinCatgoryCheck(this)\"></td>";
                        }
                        else
                        {
                            string sCGSTText = "";
                            string sSGSTText = "";
                            // If either CGST or SGST lies between 0.12 and 0.13 inclusive, both
                            // are shown as "0.125", because two-decimal formatting would display
                            // 0.125 as 0.13. For example, CGST 0.12 and SGST 0.5 still give
                            // "0.125" for both.
                            if ((lstRCMPurPmtVoucherData[i].CGST >= Convert.ToDecimal(.12) && lstRCMPurPmtVoucherData[i].CGST <= Convert.ToDecimal(.13)) || (lstRCMPurPmtVoucherData[i].SGST >= Convert.ToDecimal(.12) && lstRCMPurPmtVoucherData[i].SGST <= Convert.ToDecimal(.13)))
                            {
                                sCGSTText = "0.125";
                                sSGSTText = "0.125";
                            }
                            else
                            {
                                sCGSTText = Convert.ToDecimal(lstRCMPurPmtVoucherData[i].CGST).ToString("F02", CultureInfo.InvariantCulture);
                                sSGSTText = Convert.ToDecimal(lstRCMPurPmtVoucherData[i].SGST).ToString("F02", CultureInfo.InvariantCulture);
                            }
                            // iIsIGST decides which inputs can be edited. A value of 2 makes all
                            // three editable with the record values. A value of 0 makes CGST and
                            // SGST editable and disables IGST at 0.00. Any other value disables
                            // CGST and SGST at 0.00 and leaves IGST editable.
                            if (lstRCMPurPmtVoucherData[i].iIsIGST == 2)
                            {
                                // On blur, the CGST input calls focusinCatgoryCheckCGST, while the
                                // SGST and IGST inputs call focusinCatgoryCheck.
                                sTable += "<td><input type='text' id='txtCGST" + count + "' class='form-control input-sm gtextbox' style='text-align:right; height: 23px;' value=" + sCGSTText + " onblur = \"focusinCatgoryCheckCGST(this)\"></td>";
                                sTable += "<td><input type='text' id='txtSGST" + count + "' class='form-control input-sm gtextbox' style='text-align:right; height: 23px;' value=" + sSGSTText + " onblur = \"focusinCatgoryCheck(this)\"></td>";
                                sTable += "<td><input type='text' id='txtIGST" + count + "' class='form-control input-sm gtextbox' style='text-align:right; height: 23px;' value=" + Convert.ToDecimal(lstRCMPurPmtVoucherData[i].IGST).ToString("F02", CultureInfo.InvariantCulture) + "  onblur = \"focusinCatgoryCheck(this)\"></td>";
                            }
                            else if (lstRCMPurPmtVoucherData[i].iIsIGST == 0)
                            {
                                sTable += "<td><input type='text' id='txtCGST" + count + "' class='form-control input-sm gtextbox' style='text-align:right; height: 23px;' value=" + sCGSTText + " onblur = \"focusinCatgoryCheckCGST(this)\"></td>";
                                sTable += "<td><input type='text' id='txtSGST" + count + "' class='form-control input-sm gtextbox' style='text-align:right; height: 23px;' value=" + sSGSTText + " onblur = \"focusinCatgoryCheck(this)\"></td>";
                                sTable += "<td><input type='text' id='txtIGST" + count + "' class='form-control input-sm gtextbox' disabled style='text-align:right; height: 23px;' value='0.00'></td>";
                            }
                            else
                            {
                                sTable += "<td><input type='text' id='txtCGST" + count + "' class='form-control input-sm gtextbox' disabled style='text-align:right; height: 23px;' value='0.00'></td>";
                                sTable += "<td><input type='text' id='txtSGST" + count + "' class='form-control input-sm gtextbox' disabled style='text-align:right; height: 23px;' value='0.00'></td>";
                                sTable += "<td><input type='text' id='txtIGST" + count + "' class='form-control input-sm gtextbox' style='text-align:right; height: 23px;' value=" + Convert.ToDecimal(lstRCMPurPmtVoucherData[i].IGST).ToString("F02", CultureInfo.InvariantCulture) + "  onblur = \"focusinCatgoryCheck(this)\"></td>";
                            }

                        }
                        sTable += "<td style=\"text-align: right;\">" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].snarration) + "</td>";
                        // The remarks input is prefilled with the attribute-encoded sRemarks and
                        // is editable in every branch.
                        sTable += "<td><input type='text' id='txtRemarks" + count + "' class='form-control input-sm gtextbox' style='text-align:left; height: 23px;' value='" + HttpUtility.HtmlAttributeEncode(lstRCMPurPmtVoucherData[i].sRemarks) + "'></td>";
                        // The trailing hidden cells carry quantity, tag value, iPurPmtType and
                        // sub-ledger in this fixed order after the remarks column.
                        sTable += "<td hidden style=\"text-align: right;\">" + lstRCMPurPmtVoucherData[i].dQty + "</td>";
                        sTable += "<td hidden style=\"text-align: right;\">" + lstRCMPurPmtVoucherData[i].iTagValue + "</td>";
                        sTable += "<td hidden style=\"text-align: right;\">" + lstRCMPurPmtVoucherData[i].iPurPmtType + "</td>";
                        sTable += "<td hidden style=\"text-align: right;\">" + lstRCMPurPmtVoucherData[i].iSubLedger + "</td>";
                        sTable += "</tr>";
                        count++;
                    }
                }
            }
            catch (Exception ex)
            {
                // The log line starts with the current local time. The message also goes to
                // strError, and the rows built before the failure are still returned below.
                FConvert.LogFile("EvraRa.log", System.DateTime.Now.ToString() + " [URDealerPurchase] BindVouchersData :" + ex.Message);
                strError = ex.Message;
            }
            return sTable;
        }


        /// <summary>
        /// Writes read-only rows with the taxes as text. There is no category or iIsIGST branching
        /// and no inputs. The layout differs from BindVouchersData: iTagValue sits right after the
        /// voucher type, and the product code, product category, unit number, quantity and
        /// iPurPmtType are absent. There is no error output; any failure returns an empty string.
        /// </summary>
        public string BindCurrentVouchersData(List<ClsRMCVoucherData> lstRCMPurPmtVoucherData)
        {
            string sTable = string.Empty;
            try
            {
                // An empty list returns an empty string. A null list throws, is caught, and also
                // returns an empty string.
                if (lstRCMPurPmtVoucherData.Count > 0)
                {
                    int count = 1;
                    for (int i = 0; i < lstRCMPurPmtVoucherData.Count; i++)
                    {
                        string sCGSTText = "";
                        string sSGSTText = "";
                        // The same 0.12 to 0.13 rule as in BindVouchersData turns both CGST and
                        // SGST into "0.125" when either one falls in that range.
                        if ((lstRCMPurPmtVoucherData[i].CGST >= Convert.ToDecimal(.12) && lstRCMPurPmtVoucherData[i].CGST <= Convert.ToDecimal(.13)) || (lstRCMPurPmtVoucherData[i].SGST >= Convert.ToDecimal(.12) && lstRCMPurPmtVoucherData[i].SGST <= Convert.ToDecimal(.13)))
                        {
                            sCGSTText = "0.125";
                            sSGSTText = "0.125";
                        }
                        else
                        {
                            sCGSTText = Convert.ToDecimal(lstRCMPurPmtVoucherData[i].CGST).ToString("F02", CultureInfo.InvariantCulture);
                            sSGSTText = Convert.ToDecimal(lstRCMPurPmtVoucherData[i].SGST).ToString("F02", CultureInfo.InvariantCulture);
                        }
                        sTable += "<tr>";
                        // Rows are numbered from 1, as in BindVouchersData.
                        sTable += "<td>" + count + "</td>";
                        sTable += "<td hidden>" + lstRCMPurPmtVoucherData[i].iVoucherType + "</td>";
                        sTable += "<td hidden>" + lstRCMPurPmtVoucherData[i].iTagValue + "</td>";
                        sTable += "<td>" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sVoucherName) + "</td>";
                        sTable += "<td>" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sVNO) + "</td>";
                        sTable += "<td>" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sBillNo) + "</td>";
                        sTable += "<td style=\"text-align: right;\">" + Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(lstRCMPurPmtVoucherData[i].iBillDate))).ToString("dd/MM/yyyy") + "</td>";
                        sTable += "<td hidden style=\"text-align: right;\">" + lstRCMPurPmtVoucherData[i].iBookNo + "</td>";
                        sTable += "<td style=\"text-align: right;\">" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sCutsVendor) + "</td>";
                        sTable += "<td style=\"text-align: right;\">" + Convert.ToDecimal(lstRCMPurPmtVoucherData[i].Amount).ToString("F02", CultureInfo.InvariantCulture) + "</td>";
                        sTable += "<td style=\"text-align: right;\">" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sProductName) + "</td>";
                        sTable += "<td style=\"text-align: right;\">" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sUnits) + "</td>";
                        // CGST, SGST and IGST are all shown whatever iIsIGST holds, so a zero tax
                        // appears as 0.00 rather than being blanked.
                        sTable += "<td style=\"text-align: right;\">" + sCGSTText + "</td>";
                        sTable += "<td style=\"text-align: right;\">" + sSGSTText + "</td>";
                        sTable += "<td style=\"text-align: right;\">" + Convert.ToDecimal(lstRCMPurPmtVoucherData[i].IGST).ToString("F02", CultureInfo.InvariantCulture) + "</td>";
                        sTable += "<td style=\"text-align: right;\">" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].snarration) + "</td>";
                        sTable += "<td style=\"text-align: right;\">" + HttpUtility.HtmlEncode(lstRCMPurPmtVoucherData[i].sRemarks) + "</td>";
                        sTable += "<td hidden style=\"text-align: right;\">" + lstRCMPurPmtVoucherData[i].iSubLedger + "</td>";
                        sTable += "</tr>";
                        count++;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("EvraRa.log", System.DateTime.Now.ToString() + " [URDealerPurchase] BindCurrentVouchersData :" + ex.Message);
                // Rows built before the failure are discarded, so the caller gets either the whole
                // table or nothing.
                sTable = string.Empty;
            }
            return sTable;
        }


        /// <summary>
        /// Returns 1 only when dRatesSum equals one of the listed rates exactly, and 0 otherwise.
        /// For example, 18 gives 1 and 17.99 gives 0. The comparison uses double equality, so a sum
        /// that differs from a listed rate only by floating-point error in its last bits also gives
        /// 0.
        /// </summary>
        private int GetRatesValid(double dRatesSum)
        {
            int iVal = 0;
            try
            {
                // The allowed rates include 0.0, so a zero sum counts as valid.
                List<double> dList = new List<double>() {
                0.0,0.1,0.25,1,1.5,3,5,6,7.5,12,18,28};
                if (dList.Count() > 0)
                {

                    // The loop does not stop at the first match. Since only one entry can equal
                    // the sum, the result is the same.
                    for (int i = 0; i < dList.Count(); i++)
                    {
                        if (dList[i] == dRatesSum)
                        {
                            iVal = 1;
                        }
                    }
                }
                return iVal;
            }
            catch (Exception ex)
            {
                // An exception also yields 0, the same result as no match, so callers cannot tell
                // a failure from an invalid rate.
                FConvert.LogFile("EvraRa.log", System.DateTime.Now.ToString() + " [URDealerPurchase] GetRatesValid : " + ex.Message);
                return 0;
            }
        }
    }

}
