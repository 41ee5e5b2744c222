/*
 * Handles bulk e-way bill work for a company: it checks a bill's validity date, saves edited grid
 * rows, builds JSON or Excel output, and shapes rows for printing. GenerateBulkEwayBillJson and
 * GenerateExcel follow the same path. Each one turns every row's text date into an integer date,
 * saves the rows with UpdateEWayBillData, reads the cached list stored under the Session key
 * "staticlstEWayBillData", and hands both lists to EwayBillW. The two private helpers also match
 * grid rows against that session list, so rows only print when the list holds their item lines.
 * GetFGridPrintData collapses each invoice's item lines into one summary row, and
 * GetConsolatedGridPrintData groups summary rows by tripsheet number.
 */
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using DradeVel.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.OleDb;


namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Returns JSON whose certficateExpiry flag is true unless the given validity date is
        /// earlier than today, compared by calendar day. A null or whitespace argument skips the
        /// check and returns true with an empty message.
        /// </summary>
        public ActionResult EwbCheckValidity(string Validupto)
        {
            bool bisValid = true;
            string strErrorMessage = string.Empty;
            if (!string.IsNullOrWhiteSpace(Validupto))
            {
                BL_DateTime objBL_DateTime = new BL_DateTime();
                DateTime DCurrentDate = DateTime.Now;
                
                // Rebuilds today as a zero-padded dd/MM/yyyy string and parses it back, so the
                // time of day is dropped; day 5 and month 3 give "05/03/" followed by the year.
                string sToDate = (DCurrentDate.Day.ToString().Length == 1 ? "0" + DCurrentDate.Day.ToString() : DCurrentDate.Day.ToString()) + "/" + (DCurrentDate.Month.ToString().Length == 1 ? "0" + DCurrentDate.Month.ToString() : DCurrentDate.Month.ToString()) + "/" + DCurrentDate.Year;
                DCurrentDate = (DateTime)objBL_DateTime.StringToDate(sToDate);

                // Only the text before the first space is used, so any time part of the validity
                // value is ignored.
                string[] strArrayTimeStamp = Validupto.Split(new string[] { " " }, StringSplitOptions.None);
                // A slash value is read as day/month/year, and a dash value as year-month-day with
                // its order reversed; dash parts Y, 3 and 7 become "07/03/Y". Either form needs at
                // least three parts.
                string[] strArr = strArrayTimeStamp[0].Contains("/") ? strArrayTimeStamp[0].Split(new string[] { "/" }, StringSplitOptions.None) : strArrayTimeStamp[0].Split(new string[] { "-" }, StringSplitOptions.None);
                string sValidupto = "";
                if (strArrayTimeStamp[0].Contains("/"))
                {
                    sValidupto=(strArr[0].Length == 1 ? "0" + strArr[0] : strArr[0]) + "/" + (strArr[1].Length == 1 ? "0" + strArr[1] : strArr[1]) + "/" + strArr[2];
                }
                else
                {
                    sValidupto = (strArr[2].Length == 1 ? "0" + strArr[2] : strArr[2]) + "/" + (strArr[1].Length == 1 ? "0" + strArr[1] : strArr[1]) + "/" + strArr[0];
                }

                DateTime dTempDt = (DateTime)objBL_DateTime.StringToDate(sValidupto);
                // Only a strictly later today counts as expired, so a bill valid up to today still
                // passes.
                if (DateTime.Compare(DCurrentDate, dTempDt) > 0)
                {
                    strErrorMessage = "Selected E-Way bill validity period is expired.";
                    bisValid = false;
                }
            }
            // The client reads the validity result under the property name certficateExpiry,
            // spelled as it stands here.
            return Json(new
            {
                certficateExpiry = bisValid,
                strErrorMessage = strErrorMessage
            });
        }

        /// <summary>
        /// Saves the grid rows, then builds the e-way bill JSON for the given date range and
        /// returns it. It returns an empty string when the list is null or empty, when the builder
        /// returns blank text, or after a logged exception.
        /// </summary>
        [HttpPost]
        public string GenerateBulkEwayBillJson(int CompanyId, string FromDate, string Todate, List<EWayBillExcelJSON> lstGridData, bool ChkProductName, List<EWBTransactionType> lstEWBTransactionType)
        {
            BL_DateTime objBL_DateTime = new BL_DateTime();
            EwayBillW objEwayBillW = new EwayBillW();
            string strResult = string.Empty;

            try
            {
                if (lstGridData != null)
                {
                    if (lstGridData.Count > 0)
                    {
                        // The year id and GST preferences for the company are loaded here only so
                        // they can be passed on to GenerateEWBJSON.
                        int iYearId = FConvert.GetYearId(CompanyId);
                        GSTPreferences _objPref = new BLPreferences().GetPreferencesDetails(CompanyId, iYearId, ref strError);
                        // The text range bounds are converted to the integer date form used by the
                        // builder, then widened to long.
                        long lFromDate = Convert.ToInt64(objBL_DateTime.StringToIntDate(FromDate));
                        long lTodate = Convert.ToInt64(objBL_DateTime.StringToIntDate(Todate));
                        
                        // The integer date is written into each row in place, so both the save and
                        // the JSON build see iTransDate.
                        foreach (EWayBillExcelJSON dr in lstGridData)
                        {
                            dr.iTransDate = objBL_DateTime.StringToIntDate(dr.sTransDate);
                        }

                        // result = 1 -> success; -1 -> failure
                        int result = objBLPreferences.UpdateEWayBillData(CompanyId, lstGridData, ref strError);
                        // JSON generation runs whatever value the save returned.
                        List<EWayBillExcelJSON> lstEWayBill = new List<EWayBillExcelJSON>();
                        // Falls back to an empty list when the session holds no cached e-way bill
                        // rows.
                        if (Session["staticlstEWayBillData"] != null)
                        {
                            lstEWayBill = (List<EWayBillExcelJSON>)Session["staticlstEWayBillData"];
                        }

                        // The builder receives both the edited grid rows and the cached session
                        // rows, along with the range, the product-name choice and the transaction
                        // types.
                        string DataSetResult = objEwayBillW.GenerateEWBJSON(CompanyId, true, lFromDate, lTodate, lstGridData, lstEWayBill, ChkProductName, false, lstEWBTransactionType, _objPref, ref strError);

                        // A blank builder result falls through to the empty strResult, so the
                        // caller sees the same empty string as on an exception.
                        if (!string.IsNullOrWhiteSpace(DataSetResult))
                        {
                            strResult = DataSetResult;
                            return strResult;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] GenerateBulkEwayBillJson : " + exc.Message.ToString());
                return strResult;
            }
            return strResult;
        }

        /// <summary>
        /// Same flow as GenerateBulkEwayBillJson, but it calls the Excel builder and uses no date
        /// range or preferences. With no verb attribute, MVC lets any HTTP verb reach it.
        /// </summary>
        public string GenerateExcel(int CompanyId, List<EWayBillExcelJSON> lstGridData, bool ChkProductName)
        {
            EwayBillW objEwayBillW = new EwayBillW();
            BL_DateTime objBL_DateTime = new BL_DateTime();
            string strResult = string.Empty;
            try
            {
                if (lstGridData != null)
                {
                    if (lstGridData.Count > 0)
                    {   
                            // Converts each row's text transaction date to the integer form in
                            // place before the rows are saved.
                            foreach (EWayBillExcelJSON dr in lstGridData)
                            {
                            dr.iTransDate = objBL_DateTime.StringToIntDate(dr.sTransDate);
                            }

                            // result = 1 -> success; -1 -> failure
                            int result = objBLPreferences.UpdateEWayBillData(CompanyId, lstGridData, ref strError);
                            List<EWayBillExcelJSON> lstEWayBill = new List<EWayBillExcelJSON>();
                            if (Session["staticlstEWayBillData"] != null)
                            {
                                lstEWayBill = (List<EWayBillExcelJSON>)Session["staticlstEWayBillData"];
                            }
                            // Excel text is built from the edited rows plus the cached session
                            // rows; a blank result leaves the empty string as the return value.
                            string DataSetResult = objEwayBillW.GenerateEWBExcel(lstGridData, lstEWayBill, ChkProductName, ref strError);

                            if (!string.IsNullOrWhiteSpace(DataSetResult))
                            {
                                strResult = DataSetResult;
                                return strResult;
                            }
                        
                    }
                }
            }
            catch (Exception exc)
            {
                // This log entry is tagged GetEwayBillBulkData, so failures of this method appear
                // under that name in the log.
                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] GetEwayBillBulkData : " + exc.Message.ToString());
                return strResult;
            }
            return strResult;
        }

        /// <summary>
        /// Saves edited grid rows and reports the outcome as the text "Success" or "Error". A null
        /// or empty list returns "Error" without calling the save.
        /// </summary>
        [HttpPost]
        public string UpdateEwayBill(int CompanyId, List<EWayBillExcelJSON> lstUpdateGridData)
        {
            string result = string.Empty;
            try
            {
                if (lstUpdateGridData != null)
                {
                    if (lstUpdateGridData.Count > 0)
                    {
                        // Any return value other than -1 is treated as success.
                        int z = objBLPreferences.UpdateEWayBillData(CompanyId, lstUpdateGridData, ref strError);
                        // z = -1 - failure. z=1 - success
                        if (z == -1)
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] UpdateEwayBill : EWaybill updation failed. ");
                            return result = "Error";
                        }
                        FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] UpdateEwayBill : Successfully updated. ");
                        return result = "Success";
                    }
                }
            }
            catch (Exception exc)
            {
                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] UpdateEwayBill :" + exc.Message);
                return result = "Error";
            }
            return result = "Error";
        }

        /// <summary>
        /// To form the print rows from lstGridData
        /// </summary>
        private List<EWayBillExcelJSON> GetFGridPrintData(int iCompanyId, GSTPreferences objPref, long lFromDate, long lTodate, List<EWayBillExcelJSON> lstGridData, ref List<EInvoiceEWayBillData> _EInvoiceEWayBillData, ref string sErrorMsg)
        {
            // Builds one print row for each grid row that has an e-way bill number, a positive
            // voucher type and an invoice number, and that matches lines in the session cache. A
            // grid row repeated for the same invoice yields a repeated print row.
            List<EWayBillExcelJSON> lstFGridPrintData = new List<EWayBillExcelJSON>();
            try
            {
                string s = string.Empty;
                // When the preference is on, e-invoice values for the period are collected into
                // the ref list for each distinct voucher type in the grid. A type is skipped if it
                // has no e-invoice mapping, if its voucher mapping is Others, or if its section is
                // CN-Purchase or DN-Purchase.
                if (objPref.bEWBValuesFromEINV == true)
                {
                    List<int> lstInvoiceType = lstGridData.Select(x => x.VType).Distinct().ToList();
                    foreach (int i in lstInvoiceType)
                    {
                        var objBLEInvoice = new BLEInvoice();
                        // The mapping list is fetched again for every voucher type, and the error
                        // text it writes into s is never read.
                        List<EInvoice> EInvoice = objBLPreferences.GetEInvoiceMappingDetails(iCompanyId, ref s);
                        if (EInvoice.Where(x => x.iVoucherType == i).Count() > 0)
                        {
                            List<VoucherMapping> objVoucher = objBLEInvoice.GetEInvoiceVouchers(iCompanyId, ref s);
                            if (objVoucher.Where(x => x.iVoucherType == i).Count() > 0)
                            {
                                // When several voucher mappings share the type, only the first is
                                // used.
                                VoucherMapping objVoucherMapping = objVoucher.Where(x => x.iVoucherType == i).ToList()[0];
                                if (objVoucherMapping.iVType != (int)ControlType.Others && objVoucherMapping.sSectionName != "CN-Purchase" && objVoucherMapping.sSectionName != "DN-Purchase")
                                {
                                    // The filter text is made only of the integer values of five
                                    // e-invoice section members: round off, discount, other
                                    // charges, shipping bill number and port code.
                                    string sCriteria = "AND (iBDSIPRE IN (" + (int)EInvoiceSection.Round_Off_Amount + "," + (int)EInvoiceSection.Discount + "," + (int)EInvoiceSection.Other_Charges + "," + (int)EInvoiceSection.Shipping_Bill_No + "," + (int)EInvoiceSection.Port_Code + "))";
                                    List<EInvoiceMapping> objSection = objBLEInvoice.GetEInvoiceSectionDetails(iCompanyId, i, sCriteria, ref s);
                                    if (objSection != null && objSection.Count > 0)
                                    {
                                        EInvoice objEInvoice = new EInvoice();
                                        objEInvoice.iVoucherType = i;
                                        objEInvoice.EInvoiceMapping = objSection;
                                        objEInvoice.lFromDate = lFromDate;
                                        objEInvoice.lToDate = lTodate;

                                        List<EInvoiceEWayBillData> lstEWBData = objBLEInvoice.GetEWayBillValuesFromEInvoice(iCompanyId, objEInvoice, ref s);
                                        if (lstEWBData == null || lstEWBData.Count == 0)
                                        {
                                            lstEWBData = new List<EInvoiceEWayBillData>();
                                        }
                                        if (lstEWBData.Count > 0)
                                        {
                                            // New values are appended to whatever the caller
                                            // already put in the ref list, so the caller must pass
                                            // a non-null list here.
                                            _EInvoiceEWayBillData = _EInvoiceEWayBillData.Concat(lstEWBData).ToList();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                foreach(EWayBillExcelJSON dr in lstGridData)
                {
                    string InvoiceNo = string.Empty;
                    string sEWayBillNo = string.Empty;
                    string sIRN = string.Empty;
                    string sAck_No = string.Empty;
                    string sAck_Date = string.Empty;
                    // Blank invoice, e-way bill, IRN and acknowledgement fields are all normalised
                    // to empty strings before the checks below.
                    int iVType = dr.VType;
                    if (!String.IsNullOrWhiteSpace(dr.InvNo))
                    {
                        InvoiceNo = dr.InvNo;
                    }
                    if (!String.IsNullOrWhiteSpace(dr.EWayBillNo))
                    {
                        sEWayBillNo = dr.EWayBillNo;
                    }
                    if (!String.IsNullOrWhiteSpace(dr.IRNNumber))
                    {
                        sIRN = dr.IRNNumber;
                    }
                    if (!String.IsNullOrWhiteSpace(dr.AckNo))
                    {
                        sAck_No = dr.AckNo;
                    }
                    if (!String.IsNullOrWhiteSpace(dr.AckDt))
                    {
                        sAck_Date = dr.AckDt;
                    }

                    if (!String.IsNullOrWhiteSpace(sEWayBillNo) && iVType > 0 && !String.IsNullOrWhiteSpace(InvoiceNo))
                    {
                        List<EWayBillExcelJSON> lstEWayBill = new List<EWayBillExcelJSON>();

                        // The session list is read again for each grid row; when it is missing,
                        // the empty list means no print row is produced.
                        if (Session["staticlstEWayBillData"] != null)
                        {
                            lstEWayBill = (List<EWayBillExcelJSON>)Session["staticlstEWayBillData"];
                        }

                        // Session rows with the same voucher type and invoice number are the item
                        // lines of one invoice. The first of them supplies the header fields used
                        // below.
                        if(lstEWayBill.Where(x=>x.VType == iVType && x.InvNo == InvoiceNo).Count()>0)
                        {
                            bool isPinFromEinvoice = false;
                            bool isShippingFromEInvoice = false;
                            // The rows in lstTemp are the objects held in the session list, so
                            // setting CustState below also changes the cached session data.
                            List<EWayBillExcelJSON> lstTemp = lstEWayBill.Where(x => x.VType == iVType && x.InvNo == InvoiceNo).ToList();
                            string strCustGSTIN = string.Empty;
                            if (String.IsNullOrWhiteSpace(lstTemp[0].CustGSTIN))
                            {
                                // A customer without a GSTIN is printed with the code "URP".
                                strCustGSTIN = "URP";
                            }
                            else
                            {
                                strCustGSTIN = lstTemp[0].CustGSTIN;
                            }
                            // For EXP rows with transaction type code 1 or 3, the customer state
                            // is looked up from the customer PIN. A PIN of 999999 maps to the name
                            // for place-of-supply code 99, and a PIN that is not numeric parses to
                            // 0.
                            if (lstTemp[0].sBType == "EXP")
                            {
                                if (lstTemp[0].TransactionTypeCode == 1 || lstTemp[0].TransactionTypeCode == 3)
                                {
                                    s = string.Empty;
                                    string sChkPIN = lstTemp[0].CustPIN;
                                    int iPincode = 0;
                                    int.TryParse(sChkPIN, out iPincode);
                                    string sChkState = string.Empty;
                                    if (iPincode != 999999)
                                        sChkState = objBLGen.GetState_fromPin(iPincode);
                                    else
                                        sChkState = objBLGen.GetPlaceOfSupplyCodeName(99, ref s);
                                    if (!String.IsNullOrWhiteSpace(sChkState))
                                    {
                                        lstTemp[0].CustState = sChkState;
                                    }
                                    // The pin flag is set for every row in this branch, even when
                                    // no e-invoice data matches.
                                    isPinFromEinvoice = true;
                                    List<EInvoiceEWayBillData> objEWBData = new List<EInvoiceEWayBillData>();
                                    if (_EInvoiceEWayBillData != null && _EInvoiceEWayBillData.Count > 0)
                                    {
                                        // Looks up this invoice's e-invoice values; only the first
                                        // match is used for the export port and shipping PIN.
                                        objEWBData = _EInvoiceEWayBillData.Where(x => x.VoucherType == iVType && x.VoucherNo == InvoiceNo).ToList();
                                        s = string.Empty;
                                        int iExportType = 0;
                                        string sExportType = objBLGen.GetExportTypeValue(iVType, InvoiceNo, ref s);
                                        int.TryParse(sExportType, out iExportType);
                                        string sExportPort = objEWBData.Count > 0 ? objEWBData[0].ExportPort : string.Empty;
                                        if (!String.IsNullOrWhiteSpace(sExportPort))
                                        {
                                            // The shipping PIN replaces the customer PIN only when
                                            // an export port is present and the export type is
                                            // Direct_Export or SEZ_Exports. Spaces are removed
                                            // from the PIN before it is parsed.
                                            if (iExportType == (int)SubSupplyType.Direct_Export || iExportType == (int)SubSupplyType.SEZ_Exports)
                                            {
                                                isShippingFromEInvoice = true;
                                                sChkPIN = string.Empty;
                                                if(!String.IsNullOrWhiteSpace(objEWBData[0].ShippingPin))
                                                    sChkPIN = objEWBData[0].ShippingPin.Replace(" ","");
                                                iPincode = 0;
                                                int.TryParse(sChkPIN, out iPincode);
                                                sChkState = string.Empty;
                                                if (iPincode != 999999)
                                                    sChkState = objBLGen.GetState_fromPin(iPincode);
                                                else
                                                    sChkState = objBLGen.GetPlaceOfSupplyCodeName(99, ref s);
                                                if (!String.IsNullOrWhiteSpace(sChkState))
                                                {
                                                    lstTemp[0].CustState = sChkState;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // State names in "code-Name" form are reduced to the upper-cased text
                            // after the first hyphen, so "07-Abc" prints as "ABC" and any text
                            // after a second hyphen is dropped.
                            string sFromGSTState = lstTemp[0].PrefStateName;
                            if(!String.IsNullOrWhiteSpace(sFromGSTState))
                            {
                                if(sFromGSTState.IndexOf("-") > -1)
                                {
                                    string[] sStates = sFromGSTState.Split(new string[] { "-" }, StringSplitOptions.None);
                                    sFromGSTState = sStates[1].ToUpper();
                                }
                            }
                            string sToGSTState = lstTemp[0].CustState;
                            if (!String.IsNullOrWhiteSpace(sToGSTState))
                            {
                                if (sToGSTState.IndexOf("-") > -1)
                                {
                                    string[] sStates = sToGSTState.Split(new string[] { "-" }, StringSplitOptions.None);
                                    sToGSTState = sStates[1].ToUpper();
                                }
                            }
                            // The footer flags are read from the first line only. NoDelete sums
                            // that amount over every line, while Delete takes the first line's
                            // value once; two lines with other charges of 10 and 5 give 15 or 10.
                            // Round off and discount are counted only under Delete.
                            decimal decRoundOFF = 0.00m;
                            decimal srchDecOthChrgs = 0.00m;
                            decimal decDicount = 0.00m;
                            decimal decNcvalue = 0.00m;
                            decimal decStatesCessadv = 0.00m;
                            decimal decStatesCessNAdv = 0.00m;
                            decimal decHdrValues = 0.00m;
                            for (int iRow = 0; iRow < lstTemp.Count; iRow++)
                            {
                                if (lstTemp[0].bFooterOthChg == (int)FooterDelete.NoDelete)
                                {                                    
                                    srchDecOthChrgs += lstTemp[iRow].OtherCharges;
                                }
                                if(lstTemp[0].bFooterCesNonAdVal == (int)FooterDelete.NoDelete)
                                {                                    
                                    decNcvalue += lstTemp[iRow].CesNonAdVal;
                                }
                                if (lstTemp[0].bFooterStateCes == (int)FooterDelete.NoDelete)
                                {                                    
                                    decStatesCessadv += lstTemp[iRow].StateCesAmt;
                                }
                                if(lstTemp[0].bFooterStateCesNonAdvlAmt == (int)FooterDelete.NoDelete)
                                {                                    
                                    decStatesCessNAdv += lstTemp[iRow].StateCesNonAdvlAmt;
                                }
                                if(lstTemp[0].bFooterRoundOff == (int)FooterDelete.Delete)
                                {
                                    decRoundOFF = lstTemp[0].RoundOff;                                    
                                }
                                if(lstTemp[0].bFooterOthChg == (int)FooterDelete.Delete)
                                {
                                    srchDecOthChrgs = lstTemp[0].OtherCharges;                                    
                                }
                                if(lstTemp[0].bFooterDiscount == (int)FooterDelete.Delete)
                                {
                                    decDicount = lstTemp[0].Discount;                                    
                                }
                                if(lstTemp[0].bFooterCesNonAdVal == (int)FooterDelete.Delete)
                                {
                                    decNcvalue = lstTemp[0].CesNonAdVal;                                    
                                }
                                if (lstTemp[0].bFooterStateCes == (int)FooterDelete.Delete)
                                {
                                    decStatesCessadv = lstTemp[0].StateCesAmt;
                                }
                                if(lstTemp[0].bFooterStateCesNonAdvlAmt == (int)FooterDelete.Delete)
                                {
                                    decStatesCessNAdv = lstTemp[0].StateCesNonAdvlAmt;
                                }
                                // The header total is recomputed on every pass, and the value from
                                // the last pass is the one used below.
                                decHdrValues = srchDecOthChrgs + decStatesCessadv + decStatesCessNAdv + decRoundOFF - decDicount;
                            }

                            // Invoice value is the sum over all lines of taxable value, CGST,
                            // SGST, IGST and cess, plus the header total and the non-ad-valorem
                            // cess. For example, 100 + 9 + 9, plus other charges of 2, less a
                            // discount of 1, gives 119.
                            decimal decINVValue = ((lstTemp.Sum(x => x.TaxableValue))
                           + (lstTemp.Sum(x => x.CGSTAmount))
                           + (lstTemp.Sum(x => x.SGSTAmount))
                           + (lstTemp.Sum(x => x.IGSTAmount))
                           + (lstTemp.Sum(x => x.CessAmount)));

                            decINVValue = decINVValue + decHdrValues + decNcvalue;

                            // The HSN shown is taken from the line with the highest taxable value.
                            // A code shorter than four characters gets a single leading zero, and
                            // extra lines are counted in a suffix; three lines led by "998" print
                            // "0998 - ( + 2)".
                            List<EWayBillExcelJSON> lstHSN = lstTemp.OrderByDescending(x => x.TaxableValue).ToList();
                            string sHSN = lstHSN[0].HSN.Length < 4 ? '0' + lstHSN[0].HSN : lstHSN[0].HSN;
                            sHSN = lstHSN.Count > 1 ? sHSN + " - ( + " + (lstHSN.Count - 1) + ")" : sHSN;

                            // The summary row copies header fields from the first item line and
                            // uses the normalised states, computed value, HSN text and both
                            // e-invoice flags.
                            lstFGridPrintData.Add(new EWayBillExcelJSON()
                            {
                                VType = iVType,
                                InvNo = InvoiceNo,
                                InvDate = lstTemp[0].InvDate,
                                EWayBillNo = sEWayBillNo,
                                EWBGenDt = lstTemp[0].EWBGenDt,
                                EWBCancelDt = lstTemp[0].EWBCancelDt,
                                EWBValiduptoDt = lstTemp[0].EWBValiduptoDt,
                                PrefGSTIN = lstTemp[0].PrefGSTIN,
                                PrefCompName = lstTemp[0].PrefCompName,
                                ApproxKM = lstTemp[0].ApproxKM,
                                PrefCity = lstTemp[0].PrefCity,
                                PrefStateName = sFromGSTState,
                                PrefPIN = lstTemp[0].PrefPIN,
                                CustGSTIN = strCustGSTIN,
                                CustName = lstTemp[0].CustName,
                                CustCity = lstTemp[0].CustCity,
                                CustState = sToGSTState,
                                CustPIN = lstTemp[0].CustPIN,
                                TransactionType = lstTemp[0].TransactionType,
                                SupplyType = lstTemp[0].SupplyType,
                                SubType = lstTemp[0].SubType,
                                SubSupplyDescription = lstTemp[0].SubSupplyDescription,
                                TransMode = lstTemp[0].TransMode,
                                HSN = sHSN,
                                InvValue = decINVValue,
                                TransDocNo = lstTemp[0].TransDocNo,
                                TransDate = lstTemp[0].TransDate,
                                VehicleNo = lstTemp[0].VehicleNo,
                                TripsheetNo = lstTemp[0].TripsheetNo,
                                TripsheetDt = lstTemp[0].TripsheetDt,
                                TransId = lstTemp[0].TransId,
                                TransName = lstTemp[0].TransName,
                                IRNNumber = sIRN,
                                AckNo = sAck_No,
                                AckDt = sAck_Date,
                                PickPinfromeInvoice = isPinFromEinvoice,
                                PickShipDetailsfromeInvoice = isShippingFromEInvoice
                            });
                        }
                    }
                }
                return lstFGridPrintData;
            }
            catch (Exception exc)
            {
                // After an exception, the rows built before the failure are still returned.
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdEWayBill] GetFGridVoucherData : " + exc.Message);
                return lstFGridPrintData;
            }
        }

        /// <summary>
        /// Groups print rows by tripsheet number, keeping the order in which each number first
        /// appears, and builds one consolidated print object per group. Null or empty input returns
        /// an empty list.
        /// </summary>
        private List<EWayBillConsolidatePrint> GetConsolatedGridPrintData(List<EWayBillExcelJSON> lstGridPrintTripsheetDataTemp)
        {
            List<EWayBillConsolidatePrint> lstConsolidatedFinalGridPrintData = new List<EWayBillConsolidatePrint>();
            if (lstGridPrintTripsheetDataTemp != null){
                if (lstGridPrintTripsheetDataTemp.Count > 0)
                {
                    List<string> lstTemp = lstGridPrintTripsheetDataTemp.Select(x => x.TripsheetNo).Distinct().ToList();
                    for (int i = 0; i < lstTemp.Count; i++)
                    {
                        // Items are ordered by the numeric value of the e-way bill number. A null
                        // number sorts as 0, and non-numeric text throws, which this method does
                        // not catch.
                        List<EWayBillExcelJSON> lstItems = lstGridPrintTripsheetDataTemp.Where(x => x.TripsheetNo == lstTemp[i]).OrderBy(x=>Convert.ToInt64(x.EWayBillNo)).ToList();
                        EWayBillConsolidatePrint obj = new EWayBillConsolidatePrint();
                        List<ConsolidatedItemDetails> lstItemDetails = new List<ConsolidatedItemDetails>();
                        // The tripsheet number itself is used as the consolidated e-way bill
                        // number.
                        obj.ConsolidatedEWayBillNo = lstTemp[i];
                        if (!String.IsNullOrWhiteSpace(lstItems[0].TripsheetDt))
                        {
                            string[] sDates = lstItems[0].TripsheetDt.Split(new string[] { " " }, StringSplitOptions.None);
                            // Only the text before the first space of the tripsheet date is kept,
                            // which drops any time part.
                            obj.Date = sDates[0];
                        }
                        // Transporter, vehicle, origin and mode come from the item with the lowest
                        // e-way bill number.
                        obj.TransporterID = lstItems[0].TransId;
                        obj.VehicleNo = lstItems[0].VehicleNo;
                        obj.From = lstItems[0].PrefCity + "-" + lstItems[0].PrefStateName;
                        obj.Mode = lstItems[0].TransMode;

                        foreach (EWayBillExcelJSON item in lstItems)
                        {
                            ConsolidatedItemDetails items = new ConsolidatedItemDetails();
                            // Each item's label is its e-way bill number, followed by the date
                            // part of its generation timestamp when that timestamp is present.
                            string strGenDateee = item.EWayBillNo;
                            if (!String.IsNullOrWhiteSpace(item.EWBGenDt))
                            {
                                string[] sGenDate = item.EWBGenDt.Split(new string[] { " " }, StringSplitOptions.None);
                                strGenDateee += " - " + sGenDate[0];
                            }
                            items.EWaybillNoDate = strGenDateee;
                            items.EWaybillBy = item.PrefGSTIN;
                            items.DocumentNoDate = item.InvNo + " - " + item.InvDate;
                            items.To = item.CustCity + " - " + item.CustState + " - " + item.CustPIN;
                            // The invoice value is formatted with the default ToString, so the
                            // decimal separator follows the current culture.
                            items.Value = item.InvValue.ToString();
                            if (!String.IsNullOrWhiteSpace(item.EWBValiduptoDt))
                            {
                                string[] sValidFrom = item.EWBValiduptoDt.Split(new string[] { " " }, StringSplitOptions.None);
                                // Only the date part of the validity timestamp is printed; a blank
                                // validity leaves ValidTillDate unset.
                                items.ValidTillDate = sValidFrom[0];
                            }
                            lstItemDetails.Add(items);
                        }
                        obj.ItemDetails = lstItemDetails;
                        lstConsolidatedFinalGridPrintData.Add(obj);
                    }
                }
            }
            return lstConsolidatedFinalGridPrintData;
        }

    }
}
