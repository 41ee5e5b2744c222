using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using PagedList;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Runs a GSTR1 save in a fixed order. It settles which GSTIN and place of supply apply,
        /// builds the upload JSON from either the caller's selections or the offline-tool path,
        /// gets an access token and posts the JSON with action RETSAVE. Every outcome is returned
        /// as JSON. bError is false for validation failures, token or API failures and exceptions.
        /// It is true only once the save call itself has returned success.
        /// </summary>
        [HttpPost]
        public ActionResult SaveGSTR1API(int CompanyId, string sDate, GSTR1Filter objfilter, string gstinAPI, string userid, string fp, List<IDNameTag> lstData, List<GridB2CSInvoices> lstSelectedB2CData, bool bExcludeEInvData)
        {
            try
            {
                string retstrQry = string.Empty;
                string customerstrQry = string.Empty;
                string stockitemstrQry = string.Empty;
                List<GSTR1Report> objData = new List<GSTR1Report>();
                string sCompanyState = string.Empty;
                // These controller-level fields are assigned, not declared, here. Resetting them
                // first stops values left by an earlier call from leaking into this one. -1 marks
                // the place of supply and the tag as not yet resolved.
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;

                GSTR1OfflineW gstroffw = new GSTR1OfflineW();
                BLReturnsFiling objRetFiling = new BLReturnsFiling();

                // The preferences loaded here are changed further down: taxpayer type and both
                // turnover values are overwritten in the tag branch. The changed object is then
                // handed to the JSON builders and the report grid.
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, GetiYearID.iYearID, ref strError);

                // Only the first entry of this filter list is read for the tag (TagVal). The whole
                // list is passed on unchanged to the report and offline builders.
                List<GSTR1Filter> objfilterdata = GSTRFilterdata(CompanyId, objfilter);
                // Spaces are removed from sDate before every lookup that uses it. Only the values
                // 1 and 0 of this flag are tested below, and they decide whether an old GSTIN may
                // be chosen.
                int iIsDD = objBLGen.GetDamanDiuFlag(sDate.Replace(" ", ""));
                // When preferences define a tag, the GSTIN, place of supply and state all come
                // from the tag picked in the filter. Otherwise they come from the company
                // preference fields in the else branch.
                if (objPref.iTag > 0)
                {
                    List<TagDetails> tags = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);
                    // A null tag list returns whatever error text GetTagsData left in strError. An
                    // empty list falls through instead, leaving sPrefGSTIN empty and
                    // iPrefPlaceofSupply at -1.
                    if (tags != null)
                    {
                        if (tags.Count() > 0)
                        {
                            string sTagName = tags[0].MasterName;
                            string sCompanyGSTIN = string.Empty;
                            bool IsGroup = false;
                            if (objfilterdata != null && objfilterdata.Count() > 0)
                            {
                                // If the filter is missing or its first TagVal is zero or
                                // negative, the method returns with an empty message and bError
                                // false.
                                if (objfilterdata.Count() > 0 && objfilterdata[0].TagVal > 0)
                                {
                                    iMultiTag = objfilterdata[0].TagVal;
                                    if (iMultiTag <= 0)
                                    {
                                        return Json(new { bError = false, message = sTagName + " selection is mandatory in filter.", filepath = "" });
                                    }

                                    decimal fAggregateTurnOverLFY = 0;
                                    decimal fAggregateTurnOverAprJun = 0;
                                    // This call fills the tag's GSTIN and both turnover figures
                                    // through ref. Its return value replaces the taxpayer type
                                    // held in the preferences.
                                    objPref.iTypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(CompanyId, objPref.iTag, iMultiTag, ref sCompanyGSTIN, ref strError, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun);
                                    // Zero counts as missing here, so a last-year turnover of 0
                                    // stops the save just as a negative one does.
                                    if (fAggregateTurnOverLFY <= 0)
                                    {
                                        return Json(new { bError = false, message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag(" + sTagName + ").", filepath = "" });
                                    }

                                    int iOLDGSTINSTCode = 0;
                                    strError = string.Empty;
                                    // When the flag is 1 the old-GSTIN lookup is skipped.
                                    // iOLDGSTINSTCode then stays 0, which forces the else branch
                                    // below.
                                    string sOLDGSTIN = iIsDD == 1 ? "" : objBLGen.GetMETagOLDGSTINState(CompanyId, objPref.iTag, iMultiTag, ref iOLDGSTINSTCode, ref strError);

                                    // The old GSTIN is used only when the flag is 0 and the
                                    // looked-up state code equals 25. In that case 25 itself also
                                    // becomes the place of supply.
                                    if (iIsDD == 0 && iOLDGSTINSTCode == 25)
                                    {
                                        if (string.IsNullOrWhiteSpace(sOLDGSTIN))
                                            return Json(new { bError = false, message = "Selected tag(" + sTagName + ") in filter OLD GSTIN can not be empty.", filepath = "" });

                                        sPrefGSTIN = sOLDGSTIN;
                                        iPrefPlaceofSupply = iOLDGSTINSTCode;
                                    }
                                    else
                                    {
                                        if (string.IsNullOrWhiteSpace(sCompanyGSTIN))
                                            return Json(new { bError = false, message = "Selected tag(" + sTagName + ") in filter GSTIN can not be empty.", filepath = "" });

                                        // In this branch the place of supply comes from the tag's
                                        // state lookup, not from a GSTIN prefix.
                                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(CompanyId, objPref.iTag, iMultiTag, ref IsGroup, ref strError);
                                        sPrefGSTIN = sCompanyGSTIN;
                                    }
                                    // This check runs after both branches. So even when the old
                                    // GSTIN was chosen, the tag must still have a current GSTIN.
                                    if (string.IsNullOrWhiteSpace(sCompanyGSTIN))
                                        return Json(new { bError = false, message = "Selected tag(" + sTagName + ") in filter GSTIN can not be empty.", filepath = "" });

                                    // The turnover figures are copied into the preferences so that
                                    // the JSON builders downstream read the tag's values.
                                    objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                                    objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;
                                }
                                else
                                    return Json(new { bError = false, message = "", filepath = "" });
                            }
                            else
                                return Json(new { bError = false, message = "", filepath = "" });

                            // If the state lookup returns nothing, the tag id itself is used as
                            // the state text. For example, iMultiTag 7 gives "7".
                            sCompanyState = objBLGen.GetMultiEnityTagIsGroup(CompanyId, objPref.iTag, iMultiTag, ref strError);
                            if (string.IsNullOrWhiteSpace(sCompanyState))
                                sCompanyState = iMultiTag.ToString();
                        }
                    }
                    else
                        return Json(new { bError = false, message = strError, filepath = "" });
                }
                else
                {
                    int iOLDSTCode = 0;
                    // The result is taken only through the out value. A missing or non-numeric old
                    // state code leaves 0, which sends control to the else branch.
                    if (Int32.TryParse(objPref.sOLDStateCode, out iOLDSTCode)) { }

                    // Example: sOLDStateCode "5" with the flag at 0 selects the old GSTIN and
                    // place of supply 5. With the flag at 1, the current GSTIN is used instead.
                    if (iIsDD == 0 && iOLDSTCode > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iOLDSTCode;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // A non-numeric state code makes Convert.ToInt32 throw. The outer catch
                        // then returns the exception message.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }

                int iStartDateId = 0;
                int iEndDateId = 0;
                // The returned start-date string and the two date ids filled by ref are passed
                // together to whichever builder runs next.
                string sStDate = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref iStartDateId, ref iEndDateId);
                string uploadJSONData = string.Empty;
                // The raw period text, spaces included, is kept in a controller-level field.
                sRetDate = sDate;
                string gstin = sPrefGSTIN;
                string strDirPath = string.Empty;
                int ireturn = 0;

                // If either list arrives, the JSON is built from Focus data filtered by the
                // caller's choices. If both are null, the offline-tool path produces the JSON on
                // its own.
                if (lstData != null || lstSelectedB2CData != null)
                {
                    // Null lists are replaced with empty ones so that the Concat and foreach below
                    // can run without null checks.
                    if (lstData == null)
                        lstData = new List<IDNameTag>();

                    if (lstSelectedB2CData == null)
                        lstSelectedB2CData = new List<GridB2CSInvoices>();

                    string serrortext = string.Empty;
                    List<GridB2CSInvoices> lstB2CSData = new List<GridB2CSInvoices>();
                    List<GridB2CSInvoices> lstVstrInvDatas = new List<GridB2CSInvoices>();

                    GSTR1FocusSyncRecoData objSyncReco = new GSTR1FocusSyncRecoData();
                    // The result has two uses. SyncB2CSData supplies the detailed rows regrouped
                    // below, and UploadJs is passed to the JSON builder even when no B2CS rows
                    // come back.
                    objSyncReco = objGSTR1W.FocusDataToGSTR1ReportGrid(CompanyId, sDate, sStDate, objfilterdata, objPref, iMultiTag, sCustFilterQry, sCompanyState, iPrefPlaceofSupply, ref strError, ref serrortext, iStartDateId, iEndDateId, bExcludeEInvData, false);
                    if (objSyncReco.SyncB2CSData != null && objSyncReco.SyncB2CSData.Count > 0)
                    {
                        lstVstrInvDatas = objSyncReco.SyncB2CSData;
                        if (lstVstrInvDatas.Count > 0)
                        {
                            // When bB2CData is 0, the detail rows are rewritten in place so they
                            // match the selected rows' format. InvDate keeps only the part after
                            // the first hyphen. PlaceofSupply "12-Name" becomes POSCode "12" and
                            // PlaceofSupply "Name". A value with two hyphens such as "a-b-c" keeps
                            // only "b".
                            if (objPref.bB2CData == 0)
                            {
                                lstVstrInvDatas.ForEach(k =>
                                {
                                    if (!string.IsNullOrWhiteSpace(k.InvDate) && k.InvDate.Contains("-"))
                                        k.InvDate = k.InvDate.Split('-')[1].Trim().ToString();

                                    if (!string.IsNullOrWhiteSpace(k.PlaceofSupply) && k.PlaceofSupply.Contains("-"))
                                    {
                                        k.POSCode = k.PlaceofSupply.Split('-')[0].Trim();
                                        k.PlaceofSupply = k.PlaceofSupply.Split('-')[1].Trim();
                                    }
                                });
                            }

                            // Each selected summary row is rebuilt from the detail rows that share
                            // its date, rate, place-of-supply code, type and e-commerce TIN.
                            foreach (GridB2CSInvoices selectedB2C in lstSelectedB2CData)
                            {
                                string InvDate = selectedB2C.InvDate;
                                double Rate = selectedB2C.Rate;
                                string PlaceOfSupply = selectedB2C.PlaceofSupply;
                                string POSCode = "";
                                // The code is taken from the text before the first hyphen. If the
                                // selected place of supply has no hyphen, POSCode stays "" and
                                // only detail rows whose POSCode is exactly "" can match.
                                if (!string.IsNullOrWhiteSpace(PlaceOfSupply) && PlaceOfSupply.Contains("-"))
                                {
                                    POSCode = PlaceOfSupply.Split('-')[0].Trim();
                                }
                                double dCGST = selectedB2C.CGST;
                                double dSGST = selectedB2C.SGST;
                                double dIGST = selectedB2C.IGST;
                                double dCess = selectedB2C.Cess;
                                double dTaxableValue = selectedB2C.TaxableValue;
                                // "OE" is used when no e-commerce TIN is given and "E" when one
                                // is. The null TIN is turned into "" so the string comparison
                                // below has a value to test.
                                string EcomType = "OE";
                                string EcomTIN = string.IsNullOrWhiteSpace(selectedB2C.EcomTIN) ? "" : selectedB2C.EcomTIN;
                                if (!string.IsNullOrWhiteSpace(EcomTIN))
                                {
                                    EcomType = "E";
                                }

                                // Every field is compared exactly, and Rate is compared as a
                                // double with ==. A rate that differs in the last bit does not
                                // match.
                                List<GridB2CSInvoices> lstSelectedInvData = lstVstrInvDatas.Where(x => x.InvDate == InvDate && x.Rate == Rate && x.POSCode == POSCode && x.Type == EcomType && x.EcomTIN == EcomTIN).ToList();

                                if (lstSelectedInvData.Count > 0)
                                {
                                    // The matched invoices are added to lstData as VType/InvNo
                                    // pairs tagged "B2CS". That list feeds the JSON builder and is
                                    // later used to record filing status.
                                    lstData = lstData.Concat(lstSelectedInvData.Select(x => new IDNameTag { Id = x.VType, Name = x.InvNo, Tag = "B2CS" }).ToList()).ToList();

                                    // The amounts sent with the selected row are discarded. The
                                    // totals are rebuilt only from the matched detail rows.
                                    dCGST = 0;
                                    dSGST = 0;
                                    dIGST = 0;
                                    dCess = 0;
                                    dTaxableValue = 0;

                                    // Rows whose Document is "CN-Sales" are subtracted and all
                                    // other rows are added. Example: taxable values 1000 and 400
                                    // plus a CN-Sales of 300 give 1100. A total can go negative if
                                    // credit notes outweigh sales.
                                    lstSelectedInvData.ForEach(k =>
                                    {
                                        if (k.Document == "CN-Sales")
                                        {
                                            dCGST = dCGST - k.CGST;
                                            dSGST = dSGST - k.SGST;
                                            dIGST = dIGST - k.IGST;
                                            dCess = dCess - k.Cess;
                                            dTaxableValue = dTaxableValue - k.TaxableValue;
                                        }
                                        else
                                        {
                                            dCGST = dCGST + k.CGST;
                                            dSGST = dSGST + k.SGST;
                                            dIGST = dIGST + k.IGST;
                                            dCess = dCess + k.Cess;
                                            dTaxableValue = dTaxableValue + k.TaxableValue;
                                        }
                                    });

                                    // If no code was read from the selected row, it falls back to
                                    // the first matched detail row's code.
                                    if (string.IsNullOrWhiteSpace(POSCode))
                                    {
                                        POSCode = lstSelectedInvData[0].POSCode;
                                    }

                                    // The summary row keeps the caller's full PlaceofSupply text,
                                    // alongside the separate code. Both Document and BusinessType
                                    // are set to "B2CS".
                                    GridB2CSInvoices b2cinv = new GridB2CSInvoices() { InvDate = InvDate, Rate = Rate, PlaceofSupply = PlaceOfSupply, POSCode = POSCode, Type = EcomType, EcomTIN = EcomTIN, Document = "B2CS", BusinessType = "B2CS", CGST = dCGST, SGST = dSGST, IGST = dIGST, Cess = dCess, TaxableValue = dTaxableValue };
                                    lstB2CSData.Add(b2cinv);
                                }
                            }
                        }
                    }
                    strDirPath = string.Empty;
                    // The builder may set strDirPath through ref. That value is checked right
                    // after this branch.
                    uploadJSONData = objGSTR1W.GetSaveGSTR1JSON(CompanyId, objSyncReco.UploadJs, sDate, iPrefPlaceofSupply, sPrefGSTIN, lstData, lstB2CSData, objPref, ref strDirPath);
                }
                else
                {
                    // In this path ireturn and strDirPath are filled by ref, and the JSON text is
                    // returned directly.
                    uploadJSONData = gstroffw.UploadExcelDataToOfflineTool(CompanyId, sDate, sStDate, objfilterdata, sCustFilterQry, iMultiTag, iPrefPlaceofSupply, true, sPrefGSTIN, sCompanyState, objPref, "Lyte", ref ireturn, iStartDateId, iEndDateId, bExcludeEInvData, ref strDirPath);
                }

                // A ".log" path is returned to the client as filepath instead of uploading
                // anything. This check comes before the empty-JSON check, so the log path is
                // reported even when no JSON was produced.
                if (strDirPath.Contains(".log"))
                    return Json(new { bError = false, message = "", filepath = strDirPath });
                else if (string.IsNullOrWhiteSpace(uploadJSONData))
                    return Json(new { bError = false, message = "Json generation falied." });

                if (!string.IsNullOrWhiteSpace(uploadJSONData))
                {
                    long lFocus_cdId = 0;
                    string sretPeriod = string.Empty;
                    string gstn = string.Empty;
                    string stateCode = string.Empty;

                    // The period is sent to the validation step without spaces. It is converted by
                    // GetRetPeriod only just before RETSAVE.
                    sretPeriod = sDate.Replace(" ", "");
                    int iMTag = 0;
                    // A tag id is passed only when preferences use tags. Otherwise 0 is sent.
                    if (objPref.iTag > 0)
                        iMTag = iMultiTag;
                    // The validation fills gstn, stateCode and userid through ref, so the userid
                    // supplied by the caller can be overwritten before it goes into the payload.
                    bool bValidAPIData = new ClsDradeVel().IsValidReturnsPayloadData(CompanyId, sretPeriod, iMTag, ref gstn, ref userid, ref stateCode, ref strError);
                    if (bValidAPIData)
                    {
                        // The CDID stored in the session is preferred. The business-layer lookup
                        // is used only when the session has none.
                        if (Session["CDID"] != null)
                            lFocus_cdId = Convert.ToInt64(Session["CDID"].ToString());
                        else
                            lFocus_cdId = Convert.ToInt64(objBLGen.GETFocus_CDID(false));

                        ReturnsAPIPayload apipayload = new ReturnsAPIPayload();
                        apipayload.iFocusCDID = lFocus_cdId;
                        apipayload.userid = userid;
                        apipayload.gstin = gstn;
                        apipayload.statecd = stateCode;
                        apipayload.jsondata = "";
                        apipayload.otp = "";
                        apipayload.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                        // The first call uses action OTPREQUEST with empty JSON and OTP, only to
                        // obtain an access token.
                        apipayload.apiaction = "OTPREQUEST";
                        string sAccToken = string.Empty;
                        bool bAccToken = objBLGen.GSTReturnsAPIAccessToken(apipayload, ref sAccToken, ref strError);
                        if (bAccToken)
                        {
                            // A successful call that returns no token sends back message "OTP"
                            // with the GSTIN, the user id and the state code (in fp), so the
                            // client can carry on with the OTP step.
                            if (string.IsNullOrWhiteSpace(sAccToken))
                                return Json(new { bError = false, message = "OTP", gstnAPI = gstn, userid = userid, fp = stateCode });
                            else
                            {
                                apipayload.accesstoken = sAccToken;
                                if (!string.IsNullOrWhiteSpace(apipayload.accesstoken))
                                {
                                    // The period is converted only here. The converted value is
                                    // what goes to the API and is saved in the API details below.
                                    sretPeriod = objBLGen.GetRetPeriod(sretPeriod);
                                    apipayload.otp = "";
                                    apipayload.apiaction = "RETSAVE";
                                    apipayload.retperiod = sretPeriod;
                                    apipayload.jsondata = uploadJSONData;
                                    string retsponsestr = string.Empty;
                                    ReturnsStatusInfo retstatusinfo = new ReturnsStatusInfo();
                                    // This second call reuses the same payload, now with the
                                    // token, the period, the JSON and action RETSAVE. It fills the
                                    // raw response string and the parsed status through ref.
                                    bool bRetStus = objBLGen.GSTReturnsAPI(1, apipayload, ref retsponsestr, ref retstatusinfo, ref strError);
                                    if (bRetStus)
                                    {
                                        if (retstatusinfo != null)
                                        {
                                            // Only status codes P and IP count as processed. For
                                            // these the API detail row is saved with "1", and the
                                            // ids in lstData get their filing status recorded.
                                            if (retstatusinfo.data.status_cd == "P" || retstatusinfo.data.status_cd == "IP")
                                            {
                                                objRetFiling.SaveAPIDetails(CompanyId, gstn, userid, sretPeriod, "GSTR1", "Save GSTR1", retstatusinfo.data.reference_id, "1", System.Environment.MachineName, System.DateTime.Now, true);
                                                string StrActionAPIError = string.Empty;
                                                objRetFiling.SaveReturnsFilingStatus(CompanyId, 1, lstData, ref StrActionAPIError);
                                                return Json(new { bError = true, message = "Data is successfully processed." });
                                            }
                                            else if (retstatusinfo.data.status_cd == "PE")
                                            {
                                                // For PE the detail row is saved with "0". Any error
                                                // report is serialized to JSON, logged under a
                                                // GSTIN-and-period file name and appended to the
                                                // message.
                                                objRetFiling.SaveAPIDetails(CompanyId, gstn, userid, sretPeriod, "GSTR1", "Save GSTR1", retstatusinfo.data.reference_id, "0", System.Environment.MachineName, System.DateTime.Now, true);
                                                string sresponse = string.Empty;
                                                if (retstatusinfo.data.error_report != null)
                                                {
                                                    System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                                                    string sJson = js.Serialize(retstatusinfo.data.error_report);
                                                    sresponse = sJson.ToString();
                                                }
                                                if (!string.IsNullOrWhiteSpace(sresponse))
                                                {
                                                    FConvert.LogFile("Returns_" + gstn + "_" + sretPeriod, DateTime.Now.ToString() + " [Controller] : Upload GSTR1 PE Response: " + sresponse);
                                                }
                                                return Json(new { bError = true, message = "Data Processed with errors." + sresponse });
                                            }
                                            else if (retstatusinfo.data.status_cd == "ER")
                                            {
                                                // For ER the message is built from the code and
                                                // description. For example "Error Code: X and
                                                // Description: Y", or "Error Description: Y" when
                                                // only the description exists. It is logged even if
                                                // empty.
                                                objRetFiling.SaveAPIDetails(CompanyId, gstn, userid, sretPeriod, "GSTR1", "Save GSTR1", retstatusinfo.data.reference_id, "0", System.Environment.MachineName, System.DateTime.Now, true);
                                                string sresponse = string.Empty;
                                                if (retstatusinfo.data.error_report != null)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(retstatusinfo.data.error_report.error_cd))
                                                        sresponse = "Error Code: " + retstatusinfo.data.error_report.error_cd;
                                                    if (!string.IsNullOrWhiteSpace(retstatusinfo.data.error_report.error_msg))
                                                    {
                                                        if (string.IsNullOrWhiteSpace(sresponse))
                                                            sresponse = "Error Description: " + retstatusinfo.data.error_report.error_msg;
                                                        else
                                                            sresponse += " and Description: " + retstatusinfo.data.error_report.error_msg;
                                                    }
                                                }
                                                FConvert.LogFile("Returns_" + gstn + "_" + sretPeriod, DateTime.Now.ToString() + " [Controller] : Upload GSTR1 ER Response: " + sresponse);
                                                return Json(new { bError = true, message = "Data Processed with errors." + sresponse });
                                            }
                                            else
                                            {
                                                // Any other status is saved with "0" and logged, and
                                                // its status code and reference id are returned to
                                                // the client.
                                                objRetFiling.SaveAPIDetails(CompanyId, gstn, userid, sretPeriod, "GSTR1", "Save GSTR1", retstatusinfo.data.reference_id, "0", System.Environment.MachineName, System.DateTime.Now, true);
                                                FConvert.LogFile("Returns_" + gstn + "_" + sretPeriod, DateTime.Now.ToString() + " [Controller] : Upload GSTR1 Response status: " + retstatusinfo.data.status_cd);
                                                return Json(new { bError = true, message = "Save GSTR1 API status - " + retstatusinfo.data.status_cd + ", Reference Id: " + retstatusinfo.data.reference_id });
                                            }
                                        }
                                        else
                                            return Json(new { bError = true, message = "Save GSTR1 API success - " + retsponsestr });
                                    }
                                    else
                                        return Json(new { bError = false, message = strError });
                                }
                            }
                        }
                        else
                            return Json(new { bError = false, message = strError });
                    }
                    else
                        return Json(new { bError = false, message = strError });
                }
                // Fallback response with an empty message and filepath.
                return Json(new { bError = false, message = "", filepath = "" });
            }
            catch (Exception ex)
            {
                // Any exception in this method is logged to a fixed log file. Its message is
                // returned with bError false and an empty filepath.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : SaveGSTR1API - " + ex.Message);
                return Json(new { bError = false, message = ex.Message, filepath = "" });
            }
        }
    }
}
