/*
 * Prepares and sends cancellations of a voucher's e-invoice (IRN) and e-way bill. EInvoiceDelete
 * and EWayBillDelete each resolve the voucher number from the header id, load the GST preferences
 * into the class-wide objPref member, and pick the GSTIN (a multi-entity tag's or the company's).
 * Each returns the prepared CANCEL call as JSON, with a status telling whether the document is a
 * day old or more. EInvoiceAPIW takes such a call back, fills in the portal credentials on the
 * server, sends an optional e-way bill cancel first and the e-invoice call second through
 * EInvoiceAPICall, and folds both outcomes into one reply.
 */
namespace NorvaRa.Controllers
{
    using System;
    using System.Web;
    using System.Data;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;
    using DradeVel.BL;
    using DradeVel.DataStructs;
    using Newtonsoft.Json.Linq;
    using Focus.Common.DataStructs;

    public partial class GSTTriggersController : Controller
    {
        #region "GSTTriggers"

        /// <summary>
        /// Replies with status 3 when the voucher type has no e-invoice mapping or no e-invoice
        /// settings exist, and status 0 when no generated e-invoice with iStatus 1 is on record.
        /// Otherwise it replies status 1 or 2, with the prepared CANCEL call in data, any e-way
        /// bill cancel body in sEInvCancel, and a message for the user to confirm.
        /// </summary>
        [HttpPost]
        public ActionResult EInvoiceDelete(int CompID, int iVoucherType, int arrHeaderId, string sCDID, bool bLyteVersion)
        {
            string sRetMessage = string.Empty;
            string sRet = string.Empty;
            int iStatus = 0;
            BL_Registry objBL = new BL_Registry();
            BL_General objBLGeneral = new BL_General();
            BLPreferences objBLPref = new BLPreferences();
            BLEInvoice objBLEInvoice = new BLEInvoice();
            DradeVel.DataStructs.EInvoiceAPICall objCallData = new DradeVel.DataStructs.EInvoiceAPICall();

            // Both values are written to the session before any lookup, so they persist for later
            // requests in the same session even when this one returns early.
            Session["bValreNix_Version"] = bLyteVersion;
            Session["CompanyId"] = CompID;

            int iYearId = FConvert.GetYearId(CompID);
            string sVoucherNo = string.Empty;

            //Getting VoucherType
            string sQuery = "select v.sName,h.iHeaderId,h.iVoucherType,h.sVoucherNo from tCore_Header_" + iYearId + " h join tCore_Data_" + iYearId + " d on h.iHeaderId = d.iHeaderId join cCore_vouchers_" + iYearId +
                " v on h.iVoucherType = v.iVoucherType where h.iVoucherType = " + iVoucherType + " and d.iType = 0 and h.iHeaderId = " + arrHeaderId + "";
            // Only rows with d.iType 0 are joined; if none match, sVoucherNo stays empty and the
            // later lookups run with an empty voucher number.
            DataSet dsVoucherType = objBL.GetData(sQuery, ref sRetMessage, CompID);
            if (dsVoucherType != null)
            {
                if (dsVoucherType.Tables[0].Rows.Count > 0)
                {
                    sVoucherNo = Convert.ToString(dsVoucherType.Tables[0].Rows[0]["sVoucherNo"]);
                }
            }
            objPref = objBLPreferences.GetPreferencesDetails(CompID, iYearId, ref sRetMessage);
            List<DradeVel.DataStructs.EInvoice> lstEInvoice = objBLPref.GetEInvoiceMappingDetails(CompID, ref sRetMessage);
            if (lstEInvoice.Where(x => x.iVoucherType == iVoucherType).Count() <= 0)
            {
                return Json(new { status = 3, data = "" }, JsonRequestBehavior.AllowGet);
            }
            GSTEInvoice gSTEInv = objBLPreferences.GetEInvoiceDetails(CompID, ref sRetMessage);
            if (gSTEInv.iEInvoiceId <= 0)
            {
                return Json(new { status = 3, data = "" }, JsonRequestBehavior.AllowGet);
            }

            #region Multi Entity
            // With a multi-entity tag set in the preferences, the voucher's tag decides the GSTIN.
            // The credentials stored for that GSTIN replace the company-level ones when a tag
            // master exists; otherwise the company credentials stay and only a log line is
            // written.
            if (objPref.iTag > 0)
            {
                List<IdNameTag> lstEntity = objBLGen.GetMastersInfo(CompID, ref sRetMessage);
                if (lstEntity == null)
                {
                    lstEntity = new List<IdNameTag>();
                }
                int iTagId = objBLGen.GetFATagByVoucherNo(iVoucherType, sVoucherNo, ref sRetMessage);
                bool bIsGroupTag = false;
                decimal dAggregateTurnOverLFY = 0;
                decimal dAggregateTurnOverAprJun = 0;
                string sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(CompID, objPref.iTag, iTagId, ref bIsGroupTag, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sRetMessage);

                sRetMessage = string.Empty;
                GSTEInvoice gSTEInvoice = objBLGen.GetEInvoiceTagCredentialsByGSTIN(CompID, sGSTIN, ref sRetMessage);
                if (gSTEInvoice.iTagMasterId > 0)
                {
                    gSTEInv.sUserName = gSTEInvoice.sUserName;
                    gSTEInv.sPassword = gSTEInvoice.sPassword;
                    gSTEInv.sGSTIN = string.IsNullOrEmpty(gSTEInvoice.sGSTIN) ? "" : gSTEInvoice.sGSTIN;
                }
                else
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] EInvoiceDelete : e-Invoice Multi Entity Credentials data not exists.");
                }
            }
            else
            {
                gSTEInv.sGSTIN = objPref.sGSTIN;
            }
            #endregion

            DradeVel.DataStructs.GenEInvoiceData genEInv = objBLEInvoice.GetGenEInvoiceData(CompID, iVoucherType, sVoucherNo, ref sRetMessage);
            // Only a generated e-invoice with iStatus 1 is cancelled. If its acknowledgement date
            // is empty, the block below is skipped, iStatus stays 0, and the reply is status 1
            // carrying the empty call object made at the top.
            if (genEInv.iId > 0 && genEInv.iStatus == 1)
            {
                string sEInvAckDt = genEInv.sEInvAckDt;
                string sEInvCancel = string.Empty;
                if (!string.IsNullOrEmpty(sEInvAckDt))
                {
                    DateTime dtEInvoiceDate = Convert.ToDateTime(sEInvAckDt);
                    DateTime cDate = DateTime.Now;
                    // Rebuilds the current time as yyyy-MM-dd HH:mm:ss and parses it back, which
                    // drops the fractional seconds before the day difference is taken.
                    string sCurrDateNText = cDate.Year + "-" + (cDate.Month.ToString().Length == 1 ? "0" + cDate.Month.ToString() : cDate.Month.ToString()) + "-" + (cDate.Day.ToString().Length == 1 ? "0" + cDate.Day.ToString() : cDate.Day.ToString());
                    string sTime = cDate.ToString("HH:mm:ss");
                    System.DateTime dtCurrentDate = Convert.ToDateTime(sCurrDateNText + " " + sTime);
                    // Cancel reason code 2 with its remark forms the e-invoice cancel body; the
                    // e-way bill cancel below uses its own code 3.
                    DradeVel.DataStructs.CancelEInvoiceData sData = new DradeVel.DataStructs.CancelEInvoiceData
                    {
                        Irn = genEInv.sEInvIRN,
                        CnlRsn = "2",
                        CnlRem = "Data Entry Mistake"
                    };
                    string jSonBody = Newtonsoft.Json.JsonConvert.SerializeObject(sData);

                    //Get eWaybill no for cancel eWaybill
                    string ewbNo = objBLGeneral.GetEWaybillNoData(CompID, iVoucherType, sVoucherNo, arrHeaderId, ref sRetMessage);
                    if (!string.IsNullOrWhiteSpace(ewbNo))
                    {
                        CancelEWaybillData objEWayBill;
                        CancelEWaybillData ewbCnl = new CancelEWaybillData();
                        ewbCnl.ewbNo = ewbNo;
                        ewbCnl.cancelRsnCode = "3";    // Data Entry mistake
                        ewbCnl.cancelRmrk = "Data Entry mistake";
                        objEWayBill = ewbCnl;
                        sEInvCancel = Newtonsoft.Json.JsonConvert.SerializeObject(objEWayBill);
                    }
                    long lFocusCDID;
                    string sRecCDIDEnt = string.Empty;
                    // A CDID posted as JSON wins; otherwise one is fetched. An empty value becomes
                    // 0, while a non-numeric one makes Convert.ToInt64 throw out of the action, as
                    // nothing here catches it.
                    if (!string.IsNullOrWhiteSpace(sCDID))
                    {
                        ClsCDID clsCDID = Newtonsoft.Json.JsonConvert.DeserializeObject<ClsCDID>(sCDID);
                        if (clsCDID != null)
                        {
                            sRecCDIDEnt = clsCDID.CDIDValue;
                        }
                    }
                    else
                    {
                        sRecCDIDEnt = objBLGen.GETFocus_CDID(bLyteVersion);
                    }
                    lFocusCDID = string.IsNullOrEmpty(sRecCDIDEnt) ? 0 : Convert.ToInt64(sRecCDIDEnt);

                    // The header carries no user name or password; EInvoiceAPIW adds them from the
                    // preferences when the call is posted back, looking them up by this GSTIN for
                    // multi-entity companies.
                    EInvoiceAPI EInvAPIHeader = new EInvoiceAPI();
                    EInvAPIHeader.iFocusCDID = lFocusCDID;
                    EInvAPIHeader.iVoucherType = iVoucherType;
                    EInvAPIHeader.sVoucherNo = sVoucherNo;
                    EInvAPIHeader.sCompanyCode = FConvert.CompanyCodeFromId(CompID);
                    EInvAPIHeader.sGSTIN = gSTEInv.sGSTIN;
                    EInvAPIHeader.sAPIaction = "CANCEL";
                    objCallData = new DradeVel.DataStructs.EInvoiceAPICall();
                    objCallData.sHeader = EInvAPIHeader;
                    objCallData.sBody = jSonBody;
                    objCallData.GenEInvData = genEInv;
                    // TimeSpan.Days truncates, so an acknowledgement 23 hours old gives 0 and
                    // status 1, while 25 hours gives 1 and status 2; an acknowledgement dated in
                    // the future gives a negative count and is treated like 0.
                    iStatus = (dtCurrentDate - dtEInvoiceDate).Days;
                }
                if (iStatus > 0)
                {
                    return Json(new { status = 2, type = 3, data = objCallData, sEInvCancel = sEInvCancel, message = "IRN cannot be cancelled as it was generated before 24 hours. Do you want to continue in Focus?" }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string sMessage = "e-Invoice will be cancelled on e-Invoice Portal. Do you want to continue in Focus?";
                    if (!string.IsNullOrWhiteSpace(sEInvCancel))
                    {
                        sMessage = "e-Invoice and e-Waybill will be cancelled on respective portal. Do you want to continue in Focus?";
                    }

                    return Json(new { status = 1, type = 3, data = objCallData, sEInvCancel = sEInvCancel, message = sMessage }, JsonRequestBehavior.AllowGet);

                }
            }
            return Json(new { status = 0 }, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Mirrors EInvoiceDelete for an e-way bill generated on its own. It replies status 3 when
        /// the voucher type is mapped for e-invoice and e-invoice settings exist, and status 0
        /// unless a record has iEWayBillStatus 1 and iGenType 1. Otherwise it replies status 1 or 2
        /// by the age of the e-way bill.
        /// </summary>
        [HttpPost]
        public ActionResult EWayBillDelete(int CompID, int iVoucherType, int arrHeaderId, string sCDID, bool bLyteVersion)
        {
            string sRetMessage = string.Empty;
            string sRet = string.Empty;
            int iStatus = 0;
            BL_Registry objBL = new BL_Registry();
            BL_General objBLGeneral = new BL_General();
            BLPreferences objBLPref = new BLPreferences();
            BLEInvoice objBLEInvoice = new BLEInvoice();
            DradeVel.DataStructs.EInvoiceAPICall objCallData = new DradeVel.DataStructs.EInvoiceAPICall();

            Session["bValreNix_Version"] = bLyteVersion;
            Session["CompanyId"] = CompID;

            int iYearId = FConvert.GetYearId(CompID);
            string sVoucherNo = string.Empty;

            //Getting VoucherType
            string sQuery = "select v.sName,h.iHeaderId,h.iVoucherType,h.sVoucherNo from tCore_Header_" + iYearId + " h join tCore_Data_" + iYearId + " d on h.iHeaderId = d.iHeaderId join cCore_vouchers_" + iYearId +
                " v on h.iVoucherType = v.iVoucherType where h.iVoucherType = " + iVoucherType + " and d.iType = 0 and h.iHeaderId = " + arrHeaderId + "";
            DataSet dsVoucherType = objBL.GetData(sQuery, ref sRetMessage, CompID);
            if (dsVoucherType != null)
            {
                if (dsVoucherType.Tables[0].Rows.Count > 0)
                {
                    sVoucherNo = Convert.ToString(dsVoucherType.Tables[0].Rows[0]["sVoucherNo"]);
                }
            }
            objPref = objBLPreferences.GetPreferencesDetails(CompID, iYearId, ref sRetMessage);
            GSTEInvoice gSTEInv = objBLPreferences.GetEInvoiceDetails(CompID, ref sRetMessage);
            // When no e-invoice settings exist, the mapping is not consulted at all, so every
            // voucher type goes on to the e-way bill check.
            if (gSTEInv.iEInvoiceId > 0)
            {
                List<DradeVel.DataStructs.EInvoice> lstEInvoice = objBLPref.GetEInvoiceMappingDetails(CompID, ref sRetMessage);
                if (lstEInvoice.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                {
                    return Json(new { status = 3, data = "" }, JsonRequestBehavior.AllowGet);
                }
            }
            string sGSTIN = string.Empty;
            // Only the GSTIN is taken here; unlike EInvoiceDelete, no credentials are looked up,
            // and EInvoiceAPIW resolves them later from the header's GSTIN.
            if (objPref.iTag > 0)
            {
                List<IdNameTag> lstEntity = objBLGen.GetMastersInfo(CompID, ref sRetMessage);
                if (lstEntity == null)
                {
                    lstEntity = new List<IdNameTag>();
                }
                int iTagId = objBLGen.GetFATagByVoucherNo(iVoucherType, sVoucherNo, ref sRetMessage);
                bool bIsGroupTag = false;
                decimal dAggregateTurnOverLFY = 0;
                decimal dAggregateTurnOverAprJun = 0;
                sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(CompID, objPref.iTag, iTagId, ref bIsGroupTag, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sRetMessage);
            }
            else
            {
                sGSTIN = objPref.sGSTIN;
            }
            DradeVel.DataStructs.GenEInvoiceData genEInv = objBLEInvoice.GetGenEInvoiceData(CompID, iVoucherType, sVoucherNo, ref sRetMessage);
            if (genEInv.iId > 0 && genEInv.iEWayBillStatus == 1 && genEInv.iGenType == 1)
            {
                string sEWayBillCancel = string.Empty;
                string sEWayBillGenDt = genEInv.sEWayBillGenDt;
                if (!string.IsNullOrEmpty(sEWayBillGenDt))
                {
                    DateTime dtEWayBillDate = Convert.ToDateTime(sEWayBillGenDt);
                    DateTime cDate = DateTime.Now;
                    string sCurrDateNText = cDate.Year + "-" + (cDate.Month.ToString().Length == 1 ? "0" + cDate.Month.ToString() : cDate.Month.ToString()) + "-" + (cDate.Day.ToString().Length == 1 ? "0" + cDate.Day.ToString() : cDate.Day.ToString());
                    string sTime = cDate.ToString("HH:mm:ss");
                    DateTime dtCurrentDate = Convert.ToDateTime(sCurrDateNText + " " + sTime);

                    string ewbNo = objBLGeneral.GetEWaybillNoData(CompID, iVoucherType, sVoucherNo, arrHeaderId, ref sRetMessage);
                    // Without an e-way bill number the body stays empty, yet the CANCEL call is
                    // still returned with status 1 or 2.
                    if (!string.IsNullOrWhiteSpace(ewbNo))
                    {
                        CancelEWaybillData objEWayBill;
                        CancelEWaybillData ewbCnl = new CancelEWaybillData();
                        ewbCnl.ewbNo = ewbNo;
                        ewbCnl.cancelRsnCode = "3";    // Data Entry mistake
                        ewbCnl.cancelRmrk = "Data Entry mistake";
                        objEWayBill = ewbCnl;
                        sEWayBillCancel = Newtonsoft.Json.JsonConvert.SerializeObject(objEWayBill);
                    }

                    long lFocusCDID;
                    string sRecCDIDEnt = string.Empty;
                    if (!string.IsNullOrWhiteSpace(sCDID))
                    {
                        ClsCDID clsCDID = Newtonsoft.Json.JsonConvert.DeserializeObject<ClsCDID>(sCDID);
                        if (clsCDID != null)
                        {
                            sRecCDIDEnt = clsCDID.CDIDValue;
                        }
                    }
                    else
                    {
                        sRecCDIDEnt = objBLGen.GETFocus_CDID(bLyteVersion);
                    }
                    lFocusCDID = string.IsNullOrEmpty(sRecCDIDEnt) ? 0 : Convert.ToInt64(sRecCDIDEnt);

                    EInvoiceAPI EInvAPIHeader = new EInvoiceAPI();
                    EInvAPIHeader.iFocusCDID = lFocusCDID;
                    EInvAPIHeader.iVoucherType = iVoucherType;
                    EInvAPIHeader.sVoucherNo = sVoucherNo;
                    EInvAPIHeader.sCompanyCode = FConvert.CompanyCodeFromId(CompID);
                    EInvAPIHeader.sGSTIN = sGSTIN;
                    EInvAPIHeader.sAPIaction = "CANCEL";
                    objCallData = new DradeVel.DataStructs.EInvoiceAPICall();
                    objCallData.sHeader = EInvAPIHeader;
                    // Here the e-way bill cancel JSON is the call's body itself, and no separate
                    // cancel field is returned.
                    objCallData.sBody = sEWayBillCancel;
                    objCallData.GenEInvData = genEInv;
                    // Day count as in EInvoiceDelete: whole days since the e-way bill date,
                    // truncated, so anything under 24 hours gives 0.
                    iStatus = (dtCurrentDate - dtEWayBillDate).Days;
                }
                if (iStatus > 0)
                {
                    return Json(new { status = 2, type = 3, data = objCallData, message = "e-Way Bill cannot be cancelled as it was generated before 24 hours. Do you want to continue in Focus?" }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    string sMessage = "e-Way Bill will be cancelled on respective portal. Do you want to continue in Focus?";
                    return Json(new { status = 1, type = 3, data = objCallData, message = sMessage }, JsonRequestBehavior.AllowGet);
                }
            }
            return Json(new { status = 0 }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Sends a prepared call: eInvoiceAPI is the serialized EInvoiceAPICall, and eWaybillAPI,
        /// when given, is a body sent first under a copy of the same header. Replies status 1 when
        /// either send reports a non-zero iStatus and status 0 otherwise. Anything that throws
        /// gives status 0 with a fixed message.
        /// </summary>
        [HttpPost]
        public ActionResult EInvoiceAPIW(int iCompanyId, int eInvoiceAPIType, string eInvoiceAPI, string eWaybillAPI)
        {
            try
            {
                int iStatusCode = 0;
                string strMessage = "";
                int status = 0;

                int iStatus = 0;
                DradeVel.DataStructs.EWBResponse eWBResponse = null;

                // The portal credentials stay on the server: the header posted back gets them here,
                // from the e-invoice preferences (a multi-entity tag's by the header's GSTIN).
                if (!string.IsNullOrWhiteSpace(eInvoiceAPI))
                {
                    DradeVel.DataStructs.EInvoiceAPICall objCallData = JsonConvert.DeserializeObject<DradeVel.DataStructs.EInvoiceAPICall>(eInvoiceAPI);
                    if (objCallData != null && objCallData.sHeader != null)
                    {
                        string sError = string.Empty;
                        GSTPreferences objGSTPref = objBLPreferences.GetPreferencesDetails(iCompanyId, FConvert.GetYearId(iCompanyId), ref sError);
                        GSTEInvoice gSTEInv = objBLPreferences.GetEInvoiceDetails(iCompanyId, ref sError);
                        // For a multi-entity company, the credentials stored for the header's
                        // GSTIN are used when a tag master exists for it; otherwise, and for
                        // single-entity companies, the company-level e-invoice credentials go in.
                        GSTEInvoice gSTEInvoice = objGSTPref.iTag > 0 ? objBLGen.GetEInvoiceTagCredentialsByGSTIN(iCompanyId, objCallData.sHeader.sGSTIN, ref sError) : null;
                        if (gSTEInvoice != null && gSTEInvoice.iTagMasterId > 0)
                        {
                            gSTEInv = gSTEInvoice;
                        }
                        objCallData.sHeader.sUserName = gSTEInv.sUserName;
                        objCallData.sHeader.sPassword = gSTEInv.sPassword;
                        // Reserializing here matters for order: the e-way bill copy below is made
                        // from this string, so it carries the same credentials.
                        eInvoiceAPI = JsonConvert.SerializeObject(objCallData);
                    }
                }

                if (!string.IsNullOrWhiteSpace(eWaybillAPI))             // eWaybillAPI has data
                {
                    //deserialize eInvoiceAPI and replace its body with the eWaybill data

                    JsonSerializerSettings jsettings = new JsonSerializerSettings();
                    // JSON null values are skipped while reading, so those members keep their
                    // constructor defaults instead of being set to null.
                    jsettings.NullValueHandling = NullValueHandling.Ignore;

                    DradeVel.DataStructs.EInvoiceAPICall deserializedEInv = JsonConvert.DeserializeObject<DradeVel.DataStructs.EInvoiceAPICall>(eInvoiceAPI, jsettings);

                    if (deserializedEInv != null)
                    {
                        deserializedEInv.sBody = eWaybillAPI;
                        eWaybillAPI = JsonConvert.SerializeObject(deserializedEInv);

                        // The e-way bill goes first, with fourth argument 1, so that its
                        // EWBResponse can be passed into the e-invoice call that follows.
                        DradeVel.DataStructs.EInvoiceAPICallResponse eInvResWB = EInvoiceAPICall(iCompanyId, eInvoiceAPIType, eWaybillAPI, 1, null, null);
                        iStatus = eInvResWB.iStatus;
                        strMessage = strMessage + eInvResWB.message;
                        eWBResponse = eInvResWB.EWBResponse;
                    }
                }
                // The e-invoice call runs in every case, with fourth argument 0 and whatever e-way
                // bill response was obtained, null when none was sent.
                DradeVel.DataStructs.EInvoiceAPICallResponse eInvRes = EInvoiceAPICall(iCompanyId, eInvoiceAPIType, eInvoiceAPI, 0, null, eWBResponse);
                Session["status_from"] = eInvRes.status_from;
                iStatusCode = eInvRes.iStatus;
                // Messages are joined in order, e-way bill first, with two spaces before the
                // e-invoice message even when the first is empty.
                strMessage = strMessage + "  " + eInvRes.message;

                if (iStatusCode != 0 || iStatus != 0)
                {
                    status = 1;
                }
                return Json(new { status = status, data = strMessage }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] EInvoiceAPICall : " + ex.Message.ToString());
                return Json(new { status = 0, data = "e-Invoice API exception" }, JsonRequestBehavior.AllowGet);
            }

        }
        #endregion
    }
}
