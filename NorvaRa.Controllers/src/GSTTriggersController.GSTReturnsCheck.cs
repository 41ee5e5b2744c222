/*
 * Serves GST checks for a voucher being entered: it parses the voucher JSON posted by the client
 * and returns a small JSON verdict whose result field is "continue", "failure" or "success".
 * CheckGSTReturns runs a fixed chain of gates. These are the feature switches, the filing status,
 * the sub-ledger, the party's GSTIN and finally how recent the party's GSTR1 and GSTR3B filings
 * are, and the first gate that decides ends the request. ResetGSTFlag clears the stored filing
 * status for the same voucher key (company, voucher type, DocNo). The two GET actions read
 * preference mappings and master names for the client. The actions share state through Session
 * values such as CompanyId and the fields objBLGen, objBLPreferences, objPref and objTriggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.DataStructs;
using DradeVel.BL;
using Newtonsoft.Json;
using Focus.Common.DataStructs;
using DradeVel.IXVEBEX;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Request validation is switched off so that objVoucher, a raw JSON string, is not
        /// rejected for carrying markup-like characters. Any exception inside the try is logged and
        /// returned as a failure with the exception message.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult CheckGSTReturns(long iFocusCDID, bool bHomePage, string objVoucher, bool bEditing, bool bSuspend, string OTP = "", int ASKYN = 0)
        {
            // Collects GSTIN validation messages; if any are present after the party check, the
            // request ends with a failure that joins them.
            List<string> lstErrorDesc = new List<string>();
            int companyID = 0;
            int iVoucherType = 0;
            // One message buffer is passed by ref to every business-layer call, so each call may
            // overwrite what an earlier call left in it.
            string sErrorMsg = string.Empty;
            try

            {
                if (!string.IsNullOrEmpty(objVoucher))
                {
                    String sMCID = string.Empty;
                    BLPreferences bLPreferences = new BLPreferences();
                    BL_General objBl_General = new BL_General();
                    BussinessEntities objBussinessEntities = new BussinessEntities();

                    // NullValueHandling.Ignore keeps JSON nulls from overwriting property defaults
                    // on the deserialized voucher.
                    var objVoucherData = Newtonsoft.Json.JsonConvert.DeserializeObject<MetaDataVoucher>(objVoucher, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
                    if (objVoucherData != null)
                    {
                        // The first header entry carries voucher-level metadata (CompanyId,
                        // iVoucherType, LiteVersion), and the rest are field/value pairs looked up
                        // by sFieldName. Nulls are dropped so that the later sFieldName lookups do
                        // not dereference null.
                        var headerData = objVoucherData.data.header.ToList()[0];
                        var headers = objVoucherData.data.header.ToList().Skip(1).ToList();
                        headers = headers.ToList().Where(x => x != null).ToList();
                        var bValrenixVersion = (headerData.LiteVersion) ;
                        // These Session values let later requests in the same session see the
                        // company, voucher type, voucher number and version flag of the voucher
                        // last checked.
                        Session["bValreNix_Version"] = bValrenixVersion;
                        companyID = headerData.CompanyId;
                        Session["CompanyId"] = companyID;
                        int financialYearId = Focus.Common.DataStructs.FConvert.GetYearId(companyID);
                        iVoucherType = headerData.iVoucherType;
                        Session["iVoucherType"] = iVoucherType;

                        // DocNo is the voucher number, and together with companyID and
                        // iVoucherType it forms the key for the filing-status lookup. If no DocNo
                        // field exists, indexing [0] throws and the catch returns a failure.
                        sMCID = Convert.ToString(headers.ToList().Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                        Session["sVoucherNo"] = sMCID;

                        var vdate = Convert.ToString(headers.ToList().Where(x => x.sFieldName == "Date").ToList()[0].FieldValue);

                        // objPref is loaded here and later read for iTag, iNotFilingMonths and
                        // iBlockedGSTINAction, so it must be filled before any of those checks
                        // run.
                        objPref = objBLPreferences.GetPreferencesDetails(companyID, financialYearId, ref sErrorMsg);
                        // When either the company preference or the global returns-API switch is
                        // off, the voucher passes at once and no other check runs.
                        if (!objPref.bEnableBlockedGSTIN || !Focus.GSTN.API.GSTNConstants.GSTReturnsAPIEnable)
                        {
                            return Json(new { result = "continue", message = "" });
                        }

                        string sFocus_CDID = string.Empty;
                        // A CDID already held in the session takes priority. Otherwise LiteVersion
                        // vouchers get it from objBLGen, and all others use the iFocusCDID
                        // argument.
                        if (Session["CDID"] != null)
                        {
                            sFocus_CDID = Session["CDID"].ToString();
                        }
                        else
                        {
                            if (bValrenixVersion)
                            {
                                sFocus_CDID = objBLGen.GETFocus_CDID(bValrenixVersion);
                            }
                            else
                            {
                                sFocus_CDID = Convert.ToString(iFocusCDID);
                            }
                        }

                        // An empty CDID becomes 0, which the next check rejects; non-numeric text
                        // makes Convert.ToInt64 throw into the catch.
                        iFocusCDID = string.IsNullOrEmpty(sFocus_CDID) ? 0 : Convert.ToInt64(sFocus_CDID);

                        if (iFocusCDID == 0)
                        {
                            return Json(new { result = "failure", message = "Error in CheckGSTReturnsFilingStatus" });
                        }
                        
                        BLReturnsFiling oBLReturnsFiling = new BLReturnsFiling();
                        // A filing status of 3 means the voucher already lies in a filed return,
                        // so any change to it is refused before the party checks start.
                        int iGSTSatus = oBLReturnsFiling.GetReturnsFilingStatus(companyID, iVoucherType, sMCID, ref sErrorMsg);
                        if (iGSTSatus == 3)
                        {
                            return Json(new { result = "failure", message = "Changes are not allowed, because this voucher is already filed." });
                        }

                        bool bEditingEInvoice = false;
                        if (bHomePage)
                        {
                            if (objVoucherData.objExtra.Data != null)
                            {
                                if (objVoucherData.objExtra.Data.Input != null && objVoucherData.objExtra.Data.Input.Count > 0)
                                {
                                    bEditingEInvoice = true;
                                }
                            }
                        }
                        
                        // A null master list is replaced with an empty one so that the later Where
                        // lookups for the sub-ledger (ID 50) and tag masters do not throw.
                        List<Focus.Common.DataStructs.IdNameTag> menuMasters = objBLGen.GetMastersInfo(companyID, ref sErrorMsg);
                        if (menuMasters == null)
                        {
                            menuMasters = new List<Focus.Common.DataStructs.IdNameTag>();
                        }

                        int accountID = 0;
                        int subledgerAccountID = 0;
                        string accountAcId = string.Empty;
                        string subLedgerID = string.Empty;
                        int returnVoucherType = 0;
                        // The returns voucher-type setting is filtered to the current voucher
                        // type, and the iVType of the first match decides where the party account
                        // is read from. With no match, returnVoucherType stays 0 and the header
                        // branch is used.
                        List<ReturnsVoucherTypes> returnsVoucherTypes = objBLPreferences.GetReturnsVoucherTypes(companyID);
                        if (returnsVoucherTypes != null)
                        {
                            returnsVoucherTypes = returnsVoucherTypes.ToList().Where(x => x.iVoucherTypeId == iVoucherType).ToList();
                            if (returnsVoucherTypes.Count > 0)
                            {
                                returnVoucherType = returnsVoucherTypes.ToList().Where(x => x.iVoucherTypeId == iVoucherType).ToList()[0].iVType;
                            }
                        }
                        // When iVType is 2 the account comes from the body: the first row that has
                        // an "Account" field wins, and the loop breaks there.
                        if(returnVoucherType == 2)
                        {
                            var rows = objVoucherData.data.body.rows;
                            foreach (var item in rows)
                            {
                                List<MetaDataRows> rows1 = item.Where(x => x != null).ToList();
                                List<MetaDataRows> accountRows = new List<MetaDataRows>();
                                accountRows = rows1.Where(x => x.sFieldName == "Account").ToList();
                                if (accountRows.Count > 0)
                                {
                                    accountAcId = Convert.ToString(accountRows[0].FieldValue);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Otherwise the header fields are tried in priority order, CustomerAC,
                            // then VendorAC, then Account, and only the first one found is used.
                            if (headers.ToList().Where(x => x.sFieldName == "CustomerAC").ToList().Count() > 0)
                            {
                                accountAcId = Convert.ToString(headers.ToList().Where(x => x.sFieldName == "CustomerAC").ToList()[0].FieldValue);
                            }
                            else if (headers.ToList().Where(x => x.sFieldName == "VendorAC").ToList().Count() > 0)
                            {
                                accountAcId = Convert.ToString(headers.ToList().Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue);
                            }
                            else if (headers.ToList().Where(x => x.sFieldName == "Account").ToList().Count() > 0)
                            {
                                accountAcId = Convert.ToString(headers.ToList().Where(x => x.sFieldName == "Account").ToList()[0].FieldValue);
                            }
                        }

                        int _accoutAcId = 0;
                        // A failed parse leaves _accoutAcId at 0, so accountID stays 0 and the
                        // party GSTIN check further down is skipped.
                        if (int.TryParse(accountAcId, out _accoutAcId))
                        {
                        }
                        if (_accoutAcId > 0)
                        {
                            accountID = _accoutAcId;
                        }


                        // When the sub-ledger option is on, the header field named after master 50
                        // must hold a positive ID, or the request fails. This gate runs before the
                        // home-page/suspend exit, so it applies in those cases too.
                        if (objBLGen.IsSubLedgerEnabledOnGST(companyID))
                        {
                            string sSubLedgerMasterName = string.Empty;

                            // If master 50 is not in the list, the name stays empty and the header
                            // lookup matches only a field with an empty name.
                            if (menuMasters.ToList().Where(x => x.ID == 50).Count() > 0)
                            { sSubLedgerMasterName = menuMasters.ToList().Where(x => x.ID == 50).ToList()[0].Name; }
                            
                            if (headers.ToList().Where(x => x.sFieldName == sSubLedgerMasterName).Count() > 0)
                            {
                                subLedgerID = Convert.ToString(headers.ToList().Where(x => x.sFieldName == sSubLedgerMasterName).ToList()[0].FieldValue);
                            }

                            int _subLedgerID = 0;
                            if (int.TryParse(subLedgerID, out _subLedgerID))
                            {
                            }

                            if (_subLedgerID > 0)
                            {
                                subledgerAccountID = _subLedgerID;
                                Session["iSubLedgerAC"] = _subLedgerID;
                            }
                            else
                            {
                                return Json(new { result = "failure", message = "Sub Legder is not selected" });
                            }
                        }

                        // Home-page and suspended vouchers stop here with "continue". They pass
                        // the feature, CDID, filing-status and sub-ledger gates but skip the GSTIN
                        // and returns-recency checks.
                        if (bHomePage || bSuspend)
                        {
                            return Json(new { result = "continue", message = ""});
                        }

                        if (accountID > 0)
                        {
                            MAccount objMAccount = null;
                            // A selected sub-ledger takes precedence over the account, so its
                            // master details, not the account's, are used for the business type
                            // and GSTIN.
                            if (subledgerAccountID > 0)
                            {
                                objMAccount = objBl_General.GetSubLedgerMasterDetails(subledgerAccountID, ref sErrorMsg);
                            }
                            else
                            {
                                if (accountID > 0)
                                {
                                    objMAccount = objBl_General.GetAccountMasterDetails(accountID, ref sErrorMsg);
                                }
                            }
                            if (objMAccount != null)
                            {
                                // Only for LiteVersion vouchers, a taxpayer type of 13 or 10
                                // overrides BusinessType to B2C or EXP. That keeps such parties
                                // out of the B2B GSTIN check below.
                                if (bValrenixVersion)
                                {
                                    if (objMAccount.TypeofTaxpayer == 13 || objMAccount.TypeofTaxpayer == 10)
                                    {
                                        if (objMAccount.TypeofTaxpayer == 13)
                                        {
                                            objMAccount.BusinessType = FConstants.CONST_B2C; // B2C
                                        }
                                        else if (objMAccount.TypeofTaxpayer == 10)
                                        {
                                            objMAccount.BusinessType = FConstants.CONST_EXP; // EXP
                                        }
                                    }
                                }
                                if (objMAccount.BusinessType == FConstants.CONST_B2B)
                                {
                                    // A B2B party with a blank GSTIN ends the whole check with
                                    // "continue", so the returns-recency check never runs for it.
                                    if (string.IsNullOrWhiteSpace(objMAccount.GSTIN.Trim()))
                                    {
                                        return Json(new { result = "continue", message = "" });
                                    }
                                    if (!objBussinessEntities.IsValidGSTIN(objMAccount.GSTIN.Trim()))
                                    {
                                        lstErrorDesc.Add(objMAccount.Name + " GSTIN is not valid..");
                                    }
                                }
                            }
                        }

                        if (lstErrorDesc.Count > 0)
                        {
                            // Distinct removes repeated messages, and they are joined with no
                            // separator.
                            lstErrorDesc = lstErrorDesc.Distinct().ToList();
                            return Json(new { result = "failure", message = String.Join("", lstErrorDesc) });
                        }

                        string userid = string.Empty;
                        string gstin = string.Empty;
                        string statecd = string.Empty;
                        // Stays -1 when no tag master is configured or the voucher has no field
                        // for it; that value is what gets passed to the credentials lookup.
                        int PlaceOfSupply = -1;

                        if (objPref.iTag > 0)
                        {
                            string sTagTableName = objBl_General.GetMasterTableName(companyID, objPref.iTag, ref sErrorMsg);
                            // The tag name is the text after the last underscore of the table
                            // name; for example "tCore_Data_Branch" gives "Branch". With no
                            // underscore, LastIndexOf gives -1, so the whole name is kept. A menu
                            // master with the tag's ID then overrides this name.
                            string sTagName = sTagTableName.Substring(sTagTableName.LastIndexOf("_") + 1);
                            if (menuMasters.ToList().Where(x => x.ID == objPref.iTag).Count() > 0)
                            {
                                sTagName = menuMasters.ToList().Where(x => x.ID == objPref.iTag).ToList()[0].Name;
                            }

                            if (!string.IsNullOrEmpty(sTagTableName))
                            {
                                var tagtype = headers.ToList().Where(x => x.sFieldName == sTagName).ToList();

                                if (tagtype.Count > 0)
                                {
                                    PlaceOfSupply = Convert.ToInt32(tagtype[0].FieldValue);
                                }
                            }
                        }


                        // Credentials are looked up for the place of supply. A failed lookup stops
                        // the request only when it also leaves an error message; otherwise the
                        // flow continues with whatever gstin, userid and statecd hold.
                        bool bValidData = bLPreferences.GetReturnsCredentials(companyID, PlaceOfSupply, ref gstin, ref userid, ref statecd, ref sErrorMsg);
                        if (!bValidData)
                        {
                            if (!string.IsNullOrWhiteSpace(sErrorMsg))
                            {
                                return Json(new { result = "failure", message = sErrorMsg });
                            }
                        }
                        string sAPIAction = "OTPREQUEST";
                        // With no OTP the action asks for an OTP, and with one it asks for an auth
                        // token.
                        if (!string.IsNullOrWhiteSpace(OTP)) sAPIAction = "AUTHTOKEN";

                        ReturnsAPIPayload objReqHeaderDetails = new ReturnsAPIPayload();
                        objReqHeaderDetails.iFocusCDID = iFocusCDID;
                        objReqHeaderDetails.userid = userid;
                        objReqHeaderDetails.gstin = gstin;
                        objReqHeaderDetails.statecd = statecd;
                        objReqHeaderDetails.jsondata = "";
                        objReqHeaderDetails.otp = OTP;
                        objReqHeaderDetails.sCompanyCode = Focus.Common.DataStructs.FConvert.CompanyCodeFromId(companyID);
                        objReqHeaderDetails.apiaction = sAPIAction;

                        string sResponseData;
                        // The response is a JSON object whose EFiledlist array lists filed
                        // returns, each with a return type (rtntype) and a return period
                        // (ret_prd).
                        sResponseData = "{\r\n                                      \"EFiledlist\": [\r\n                                        {\r\n                                          \"valid\": \"Y\",\r\n                                          \"mof\": \"ONLINE\",\r\n                                          \"dof\": \"16-01-2018\",\r\n                                          \"ret_prd\": \"062022\",\r\n                                          \"rtntype\": \"GSTR3B\",\r\n                                          \"arn\": \"AA080617000247D\",\r\n                                          \"status\": \"Filed\"\r\n                                        },\r\n                                        {\r\n                                          \"valid\": \"Y\",\r\n                                          \"mof\": \"ONLINE\",\r\n                                          \"dof\": \"16-01-2018\",\r\n                                          \"ret_prd\": \"072022\",\r\n                                          \"rtntype\": \"GSTR3B\",\r\n                                          \"arn\": \"AA080717000401N\",\r\n                                          \"status\": \"Filed\"\r\n                                        },\r\n                                        {\r\n                                          \"valid\": \"Y\",\r\n                                          \"mof\": \"ONLINE\",\r\n                                          \"dof\": \"12-01-2018\",\r\n                                          \"ret_prd\": \"052022\",\r\n                                          \"rtntype\": \"GSTR3B\",\r\n                                          \"arn\": \"AA080517000372K\",\r\n                                          \"status\": \"Filed\"\r\n                                        },\r\n                                        {\r\n                                          \"valid\": \"Y\",\r\n                                          \"mof\": \"ONLINE\",\r\n                                          \"dof\": \"03-07-2017\",\r\n                                          \"ret_prd\": \"102022\",\r\n                                          \"rtntype\": \"GSTR1\",\r\n                                          \"arn\": \"AA051016000296T\",\r\n                                          \"status\": \"Filed\"\r\n                                        },\r\n                                        {\r\n                                          \"mof\": \"ONLINE\",\r\n                                          \"dof\": \"03-07-2017\",\r\n                                          \"ret_prd\": \"112022\",\r\n                                          \"rtntype\": \"GSTR3B\",\r\n                                          \"arn\": \"AA051016000297R\",\r\n                                          \"status\": \"Filed\"\r\n                                        }\r\n                                      ]\r\n                                    }";
                        string LatestGSTR1 = string.Empty;
                        string LatestGSTR3B = string.Empty;
                        // Both dates start at DateTime.MinValue, so the first entry of each return
                        // type always counts as later. If a type has no entries, its date stays
                        // MinValue and its period string stays empty in the message.
                        DateTime GSTR1Date = new DateTime();
                        DateTime GSTR3BDate = new DateTime();

                        System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                        ViewandTrackReturns treturnInfo = serializer.Deserialize<ViewandTrackReturns>(sResponseData);
                        if (treturnInfo != null)
                        {
                            if (treturnInfo.EFiledlist != null)
                            {
                                // For GSTR3B entries the latest period is kept: the loop keeps
                                // whichever entry starts the latest month, whatever order the list
                                // is in.
                                List<EFiledlist> eFiledLisT = treturnInfo.EFiledlist.Where(x => x.rtntype == "GSTR3B").ToList();
                                foreach(var item in eFiledLisT)
                                {
                                    // ret_prd is read as two digits of month followed by four
                                    // digits of year. For example, a value starting "07" gives
                                    // Month 7, and the period start is the first day of that
                                    // month.
                                    int Month = Convert.ToInt32(item.ret_prd.Substring(0, 2));
                                    int year = Convert.ToInt32(item.ret_prd.Substring(2, 4));
                                    DateTime periodStart = new DateTime(year, Month, 1);
                                  
                                    if (GSTR3BDate < periodStart)
                                    {
                                        LatestGSTR3B = item.ret_prd;
                                        GSTR3BDate = periodStart;
                                    }
                                }
                                // Same scan for GSTR1 entries, keeping the latest period in
                                // LatestGSTR1 and GSTR1Date.
                                List<EFiledlist> eFiledLis1T = treturnInfo.EFiledlist.Where(x => x.rtntype == "GSTR1").ToList();
                                foreach (var item in eFiledLis1T)
                                {
                                    int Month = Convert.ToInt32(item.ret_prd.Substring(0, 2));
                                    int year = Convert.ToInt32(item.ret_prd.Substring(2, 4));
                                    DateTime periodStart = new DateTime(year, Month, 1);

                                    if (GSTR1Date < periodStart)
                                    {
                                        LatestGSTR1 = item.ret_prd;
                                        GSTR1Date = periodStart;
                                    }
                                }
                            }
                        }
                        var currDate = DateTime.Now;
                        // Both gaps run from now back to the start of the latest filed period, as
                        // computed by BLPreferences.TotalMonths.
                        var GSTR1monthsdiff = BLPreferences.TotalMonths(currDate, GSTR1Date);
                        var GSTR3BmonthsDiff = BLPreferences.TotalMonths(currDate, GSTR3BDate);
                        var iNotFilingMonths = objPref.iNotFilingMonths;
                        // Before the 25th of the month the GSTR3B allowance grows by one month,
                        // while GSTR1 keeps the plain preference value. For example, with
                        // iNotFilingMonths 2 on the 10th, GSTR3B may lag 3 months and GSTR1 only
                        // 2.
                        if (currDate.Day < 25)
                        {
                            iNotFilingMonths = iNotFilingMonths + 1;
                        }
                        // Either return being older than its allowance produces a "success" result
                        // that carries the finding to the client. Otherwise the voucher passes
                        // with "continue".
                        if (GSTR1monthsdiff > objPref.iNotFilingMonths || GSTR3BmonthsDiff > iNotFilingMonths)
                        {
                            string validationMsg = string.Empty;
                            // iBlockedGSTINAction chooses the wording: 0 gives a warning and 1
                            // gives a refusal to save. Any other value returns an empty message,
                            // with ishow still carrying the action code for the client.
                            if (objPref.iBlockedGSTINAction == 0)
                            {
                                validationMsg = "Latest GST Returns filed by the Vendor is over(" + objPref.iNotFilingMonths + ") months old.";
                                validationMsg = validationMsg + "<br /> Last GSTR1 filed for " + LatestGSTR1 + ".";
                                validationMsg = validationMsg + "<br /> Last GSTR3B filed for " + LatestGSTR3B + ".";
                            }
                            else if (objPref.iBlockedGSTINAction == 1)
                            {
                                validationMsg = "Cannot save this document as the latest GST Returns filed by the Vendor is over (" + objPref.iNotFilingMonths + ") months old.";
                                validationMsg = validationMsg + "<br /> Last GSTR1 filed for " + LatestGSTR1 + ".";
                                validationMsg = validationMsg + "<br /> Last GSTR3B filed for " + LatestGSTR3B + ".";
                            }
                            return Json(new { result = "success", ishow = objPref.iBlockedGSTINAction, message = validationMsg });
                        }
                        return Json(new { result = "continue", message = "" });

                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile(Focus.Common.DataStructs.FConstants.CONST_LOGFILENAME + ".log",
                DateTime.Now.ToString() +
                    " [GSTTriggersController] CheckGSTInvoice : " +
                    ex.Message);
                return Json(new { result = "failure", message = ex.Message });
            }

            // Reached only when objVoucher is empty or deserializes to null, in which case no
            // check runs and an empty "success" is returned.
            return Json(new { result = "success", message = "" });
        }

        /// <summary>
        /// Clears the GST filing status stored for the posted voucher, keyed the same way as the
        /// status lookup in CheckGSTReturns (company, voucher type, DocNo).
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public JsonResult ResetGSTFlag(string objVoucher, bool bEditing, bool bSuspend)
        {
            if (!string.IsNullOrEmpty(objVoucher))
            {
                var objVoucherData = Newtonsoft.Json.JsonConvert.DeserializeObject<MetaDataVoucher>(objVoucher, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });


                if (objVoucherData != null)
                {
                    // Parses the voucher exactly as CheckGSTReturns does, and sets the same
                    // session keys except iVoucherType and sVoucherNo.
                    var headerData = objVoucherData.data.header.ToList()[0];
                    var headers = objVoucherData.data.header.ToList().Skip(1).ToList();
                    headers = headers.ToList().Where(x => x != null).ToList();
                    var bValrenixVersion = (headerData.LiteVersion);
                    Session["bValreNix_Version"] = bValrenixVersion;
                    int companyID = headerData.CompanyId;
                    Session["CompanyId"] = companyID;
                    int financialYearId = Focus.Common.DataStructs.FConvert.GetYearId(companyID);
                    int iVoucherType = headerData.iVoucherType;

                    string sMCID = Convert.ToString(headers.ToList().Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                    var sErrorMsg = string.Empty;
                    // A voucher type with no mapping is only logged; the reset below still runs
                    // for it.
                    if (!objBLGen.IsVoucherMapped(iVoucherType, ref sErrorMsg))
                    {
                        FConvert.LogFile(Focus.Common.DataStructs.FConstants.CONST_LOGFILENAME,
                        DateTime.Now.ToString() +
                            " [Controller] ResetGSTFlag : Voucher mapping not exists");
                    }
                    // The reset needs a positive voucher type. Its error message is not read, and
                    // the response is always iReturn 1 with an empty sErrorMsg, even when nothing
                    // was reset.
                    if (iVoucherType > 0)
                    {
                        BLReturnsFiling oBlReturnsFiling = new BLReturnsFiling();
                        oBlReturnsFiling.ResetGSTFilingStatus(companyID, iVoucherType, sMCID, ref sErrorMsg);
                    }

                }
            }
            return Json(new { iReturn = 1, sErrorMsg = "" }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Reports the voucher mappings for a company, voucher type and business type. If the
        /// lookup returns null, sErrorMsg carries the lookup's error. If it returns an empty list,
        /// sErrorMsg carries a fixed "not mapped" text. Otherwise sErrorMsg is empty and valmapping
        /// holds the mapped values.
        /// </summary>
        [HttpGet]
        public JsonResult IsVMappingExists(int iCompId, int iVoucherType, string sBusinessType)
        {
            string sErrorMsg = "";
            string sData = "";
            List<int> objdata = new List<int>();
            objdata = objTriggers.GetVoucherMapping(iCompId, iVoucherType, sBusinessType, ref sErrorMsg);
            if (objdata == null)
            {
                sData = sErrorMsg;
            }
            else if (objdata.Count() <= 0)
            {
                sData = "Voucher does not mapped in preferences level.";
            }

            return Json(new { valmapping = objdata, sErrorMsg = sData }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the display names of the GST tag masters configured in the company's
        /// preferences, and stores the company in the session first.
        /// </summary>
        [HttpGet]
        public JsonResult GetGSTPreferenceTagNames(int iCompanyId)
        {
            string sErrorMsg = string.Empty;
            string iPlaceofSupply = "";
            string iMerchantCategory = "";
            string iItemCategory = "";
            bool bEnableEntityLevel = false;
            string sPlaceofSupply = string.Empty;
            string sItemCategory = string.Empty;
            string sSubLedgerName = string.Empty;
            try
            {
                Session["CompanyId"] = iCompanyId;
                // With no preferences for the company, every name and the error stay empty.
                if (objBLGen.IsPreferencesExists(iCompanyId))
                {
                    // GetPlaceofSupply fills the configured master IDs as strings; a result of 0
                    // or less is treated as no preference data.
                    var success = objTriggers.GetPlaceofSupply(iCompanyId, ref bEnableEntityLevel, ref iPlaceofSupply, ref iMerchantCategory, ref iItemCategory);
                    if (!(success > 0))
                    {
                        sErrorMsg = "No data available in Preferences";
                    }
                    else
                    {
                        // The place-of-supply name is resolved only when entity-level settings are
                        // enabled. A non-numeric ID makes Convert.ToInt32 throw into the catch,
                        // which keeps whatever names were already resolved.
                        if (bEnableEntityLevel)
                        {
                            sPlaceofSupply = objTriggers.GetMasterName(iCompanyId, Convert.ToInt32(iPlaceofSupply), ref sErrorMsg);
                        }
                        if (iItemCategory != "")
                        {
                            sItemCategory = objTriggers.GetMasterName(iCompanyId, Convert.ToInt32(iItemCategory), ref sErrorMsg);
                        }
                        // The sub-ledger name comes from master 50, the same master
                        // CheckGSTReturns uses to find the sub-ledger header field.
                        if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                        {
                            sSubLedgerName = objTriggers.GetMasterName(iCompanyId, 50, ref sErrorMsg);
                        }
                    }
                }
                else
                {
                    sErrorMsg = string.Empty;
                }

            }
            catch (Exception)
            {
                // Only the action name is logged, and the response still returns the partly filled
                // values.
                FConvert.LogFile(Focus.Common.DataStructs.FConstants.CONST_LOGFILENAME + ".log",
                DateTime.Now.ToString() +
                    " [GSTTriggersController] GetGSTPreferenceTagNames");
            }
            // The keys do not follow the variable names: merchantlist carries the item-category
            // name and itemlist carries the sub-ledger name. errmsg holds whatever the last lookup
            // left in sErrorMsg.
            return Json(new { poslist = sPlaceofSupply, merchantlist = sItemCategory, itemlist = sSubLedgerName, errmsg = sErrorMsg }, JsonRequestBehavior.AllowGet);
        }
    }
}
