/*
 * Fetches the GSTR-1 return summary for one company and period from the GST portal and returns it
 * to the client as JSON. It resets the class-level fields, loads preferences and picks the GSTIN
 * and place of supply. These come either from a multi-entity tag chosen in the filter or from
 * company settings, with an old-GSTIN path steered by a flag derived from the period. It then runs
 * the payload check and looks up a saved access token. Without a token it asks the client for an
 * OTP; with one it calls the summary API and maps the reply into 20 fixed rows, sent as HTML and
 * JSON.
 */
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using Focus.TranSettings.DataStructs;
using NorvaRa.Models;
using TelsaRix.Schema;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Web.UI;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using System.Web.Mvc;
using QRCoder;
using Newtonsoft.Json.Linq;
using TelsaRix.Schema.Models;
using System.Net.Http;
using TelsaRix.Schema.Models.GSTR1;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region GSTR1 - Json File Generation - GSTN AUTH - Online Live

        /// <summary>
        /// Every path returns a JsonResult, never a view, and every failure carries Status false.
        /// CompanyId drives the preference, tag and company-code lookups, and objfilter is first
        /// expanded into filter rows before any tag value is read. userid is passed by ref into the
        /// payload check further down. So the user id placed in the portal payload, and echoed back
        /// when an OTP is needed, is whatever that check leaves in it, which may differ from the
        /// value the client posted.
        /// </summary>
        [HttpPost]
        public ActionResult GSTR1SummaryAPIData(int CompanyId, string sDate, GSTR1Filter objfilter, string gstinAPI, string userid, string fp)
        {
            string strCombinedMultiEntityTag = string.Empty,
                sFilterGSTIN = string.Empty,
                sFilterGSTIN_Is_GroupbyTag = string.Empty;
            List<GSTR1Report> objListGSTR1 = new List<GSTR1Report>();
            string sMultiEntityTag_IsGroup = string.Empty;
            GSTR1OfflineW objBLGSTR1Save = new GSTR1OfflineW();
            BLReturnsFiling objBlReturnsFiling = new BLReturnsFiling();
            try
            {
                #region One Obj

                // These fields are shared with the rest of the partial class, so they are reset at
                // the start of every request. Otherwise a value left over from an earlier request
                // could be used.
                sPrefGSTIN = string.Empty;
                // -1 means not yet chosen. iPrefPlaceofSupply is assigned again on every path that
                // goes on to the payload check: from the old-GSTIN lookup or the group-state
                // lookup in tag mode, and from sOLDStateCode or sStateCode otherwise.
                iPrefPlaceofSupply = -1;
                // iMultiTag is set only in tag mode, from the first filter row. When tags are off
                // it stays -1 for the whole request, and the payload check then receives 0 instead
                // of this field.
                iMultiTag = -1;

                // Preferences are read per request for the company and the year id taken from
                // GetiYearID. objPref is dereferenced right after this call without a null test.
                // If the call returns null, reading objPref.iTag throws, and the catch block
                // answers with the exception text instead of whatever strError holds.
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, Convert.ToInt32(GetiYearID.iYearID), ref strError);

                // Only element 0 of this list is read later, and only when the company works with
                // tags. In tag mode a null list, an empty list, or a first row whose TagVal is not
                // positive each end the request with Status false and an empty Message.
                List<GSTR1Filter> lstGSTR1Filter = GSTRFilterdata(CompanyId, objfilter);

                // Spaces are removed from sDate so forms such as "04 2024" and "042024" give the
                // same period key. The flag chooses between the old-GSTIN path and the
                // current-GSTIN path.
                int iIsDamanDiuState = objBLGen.GetDamanDiuFlag(sDate.Replace(" ", ""));

                // A positive iTag means the company works with multi-entity tags. The GSTIN, state
                // and turnover then come from the tag chosen in the filter rather than from the
                // company preferences.
                if (objPref.iTag > 0)
                {
                    //Get Tag Name.
                    List<TagDetails> objtag = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);
                    // A null tag list is treated as a failed lookup. The matching else branch near
                    // the end of the tag block returns strError, as left by GetTagsData, as the
                    // Message, and that text may itself be empty.
                    if (objtag != null)
                    {
                        // A non-null but empty tag list skips the whole tag block without
                        // returning. sPrefGSTIN then stays empty and iMultiTag stays -1, so the
                        // payload check below runs with an empty GSTIN and receives -1 as the tag
                        // value, because iTag is still positive.
                        if (objtag.Count() > 0)
                        {
                            // Only the first tag's MasterName is read, and only to build the
                            // messages returned below. For example, a tag named Branch with no
                            // last-year turnover produces "Aggregate Turnover Last Financial Year
                            // (ATO (Last FY)) is mandatory for selected tag(Branch)."
                            string sTagName = objtag[0].MasterName;
                            // sMultiTagGSTIN receives the selected tag's current GSTIN by ref from
                            // the taxpayer-type lookup. It becomes sPrefGSTIN only on the
                            // current-GSTIN branch, yet it is checked for emptiness on both
                            // branches. sMultitag_Is_GroupbyTag is declared here alongside it.
                            string sMultiTagGSTIN = string.Empty,
                                sMultitag_Is_GroupbyTag = string.Empty;
                            // Filled by ref only by the group-state lookup on the current-GSTIN
                            // branch. On the old-GSTIN branch that lookup is not called, so the
                            // flag keeps its initial false.
                            bool bIsMultitag_GroupByTag = false;

                            // Both a null list and an empty list take the matching else branch at
                            // the end of this block. That branch returns Status false with an
                            // empty Message, so the client receives no text saying which input was
                            // missing.
                            if (lstGSTR1Filter != null && lstGSTR1Filter.Count() > 0)
                            {
                                // Only the first filter row's TagVal is read. A value of zero or
                                // less returns an error with an empty message.
                                if (lstGSTR1Filter.Count() > 0 && lstGSTR1Filter[0].TagVal > 0)
                                {
                                    // The tag id is kept in the class-level field rather than a
                                    // local. That makes it visible to the rest of this request,
                                    // and it is the same number later copied into
                                    // iMultiEntityTagVal for the payload check.
                                    iMultiTag = lstGSTR1Filter[0].TagVal;

                                    if (iMultiTag <= 0)
                                    {
                                        return Json(new { Status = false, Message = sTagName + " selection is mandatory in filter.", Path = "" });
                                    }
                                    else
                                    {
                                        // Both turnovers start at zero and are filled by ref from
                                        // the lookup on the next line. Only the last-year figure
                                        // is validated. The AprJun figure is copied onto objPref
                                        // as returned, even when it is zero.
                                        decimal fAggregateTurnOverLFY = decimal.Zero,
                                        fAggregateTurnOverAprJun = decimal.Zero;
                                        // The return value replaces objPref.iTypeofTaxPayer, so
                                        // for the rest of this request the in-memory preferences
                                        // describe the selected tag rather than the company. That
                                        // overwrite happens before the turnover check. A request
                                        // that then stops on a zero turnover has already changed
                                        // this field on objPref.
                                        objPref.iTypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(CompanyId, Convert.ToInt32(objPref.iTag), iMultiTag, ref sMultiTagGSTIN, ref strError, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun);
                                        // Last-year aggregate turnover is required for the
                                        // selected tag. Zero or a negative value stops the request
                                        // before any portal call is made.
                                        if (fAggregateTurnOverLFY <= 0)
                                        {
                                            return Json(new { Status = false, Message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag(" + sTagName + ").", Path = "" });
                                        }

                                        // This local and the class field iPrefPlaceofSupply differ
                                        // only in the case of one letter. The local receives the
                                        // old-GSTIN state by ref and is compared with 25 just
                                        // below. Only the field keeps the chosen place of supply
                                        // once this block ends.
                                        int iPrefPlaceOfSupply = 0;
                                        // Cleared so that, after the old-GSTIN lookup, strError
                                        // holds only what that lookup writes and not text left
                                        // behind by the taxpayer-type and turnover lookup just
                                        // before it.
                                        strError = string.Empty;
                                        // When the Daman-Diu flag is 1, the old-GSTIN lookup is
                                        // skipped and the state comes out as 0, so the
                                        // current-GSTIN branch below is taken.
                                        string sPrefOLDGSTIN = iIsDamanDiuState == 1 ? "" : objBLGen.GetMETagOLDGSTINState(CompanyId, Convert.ToInt32(objPref.iTag), iMultiTag, ref iPrefPlaceOfSupply, ref strError);

                                        // State code 25 with the flag 0 uses the tag's old GSTIN
                                        // and that state. Every other case uses the tag's current
                                        // GSTIN and its group state.
                                        if (iIsDamanDiuState == 0 && iPrefPlaceOfSupply == 25)
                                        {
                                            // On this branch an empty old GSTIN stops the request,
                                            // even when the tag has a current GSTIN. The code
                                            // never swaps the old path for the current one when
                                            // the old value is missing.
                                            if (string.IsNullOrWhiteSpace(sPrefOLDGSTIN))
                                            {
                                                return Json(new { Status = false, Message = "Selected tag(" + sTagName + ") in filter OLD GSTIN can not be empty.", Path = "" });
                                            }
                                            else
                                            {
                                                // The GSTIN and the state 25 both come from the same
                                                // old-GSTIN lookup, so on this path the pair sent on
                                                // to the payload check always belongs to one record.
                                                sPrefGSTIN = sPrefOLDGSTIN;
                                                iPrefPlaceofSupply = iPrefPlaceOfSupply;
                                            }
                                        }
                                        else
                                        {
                                            // The GSTIN here was filled by the taxpayer-type
                                            // lookup, not by the old-GSTIN lookup. This branch
                                            // also runs when the flag is 1, where the old lookup
                                            // was skipped and its state stayed 0.
                                            if (string.IsNullOrWhiteSpace(sMultiTagGSTIN))
                                            {
                                                return Json(new { Status = false, Message = "Selected tag(" + sTagName + ") in filter GSTIN can not be empty.", Path = "" });
                                            }
                                            else
                                            {
                                                // The returned state is stored as the place of
                                                // supply as it comes back, with no range test.
                                                // bIsMultitag_GroupByTag is filled by ref as a side
                                                // output of the same call.
                                                iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(CompanyId, Convert.ToInt32(objPref.iTag), iMultiTag, ref bIsMultitag_GroupByTag, ref strError);

                                                // On the current-GSTIN path the GSTIN and the state
                                                // come from two separate lookups for the same
                                                // company, tag group and tag id.
                                                sPrefGSTIN = sMultiTagGSTIN;
                                            }
                                        }

                                        // The current tag GSTIN must be non-empty even when the
                                        // old GSTIN was chosen above.
                                        if (string.IsNullOrWhiteSpace(sMultiTagGSTIN))
                                        {
                                            return Json(new { Status = false, Message = "Selected tag(" + sTagName + ") in filter GSTIN can not be empty.", Path = "" });
                                        }

                                        // The two turnovers are written to objPref only after
                                        // every check in this block has passed. An early return
                                        // therefore leaves these two fields as loaded, although
                                        // iTypeofTaxPayer has already been replaced above.
                                        objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                                        objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;
                                    }
                                }
                                else
                                {
                                    // Reached when the first filter row's TagVal is zero or
                                    // negative. The response has Status false, an empty Message
                                    // and an empty Path, the same shape as the other validation
                                    // failures.
                                    return Json(new { Status = false, Message = "", Path = "" });
                                }
                            }
                            else
                            {
                                // Reached when the filter list is null or has no rows while tags
                                // are on, with the same empty-message response as the branch
                                // above.
                                return Json(new { Status = false, Message = "", Path = "" });
                            }

                            // When the tag has no group value, the tag id itself is used as its
                            // text.
                            sMultiEntityTag_IsGroup = objBLGen.GetMultiEnityTagIsGroup(CompanyId, Convert.ToInt32(objPref.iTag), iMultiTag, ref strError);
                            if (string.IsNullOrWhiteSpace(sMultiEntityTag_IsGroup))
                            {
                                sMultiEntityTag_IsGroup = iMultiTag.ToString();
                            }
                        }
                    }
                    else
                    {
                        // Reached only when GetTagsData returns null. Message carries strError as
                        // that call left it, which may be empty.
                        return Json(new { Status = false, Message = strError, Path = "" });
                    }
                }
                else
                {
                    // Non-tag path: the GSTIN and state come from the loaded preferences. For
                    // example, sOLDStateCode "25" with the flag 0 picks sOLDGSTIN and place of
                    // supply 25. An empty or "0" sOLDStateCode, or the flag 1, picks sGSTIN and
                    // sStateCode.
                    int iOLDStateCode = 0;

                    // A missing or non-numeric old state code leaves iOLDStateCode at 0, which
                    // selects the current GSTIN branch.
                    if (int.TryParse(objPref.sOLDStateCode, out iOLDStateCode)) { }

                    // Unlike the tag path, any positive old state code selects the old GSTIN here,
                    // not only 25. With sOLDStateCode "7" and the flag 0, the old GSTIN and state
                    // 7 are used.
                    if (iIsDamanDiuState == 0 && iOLDStateCode > 0)
                    {
                        // The old GSTIN from the preferences is copied as it is, with no emptiness
                        // test on this path.
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        // The parsed old state code becomes the place of supply, so it is always
                        // positive on this branch.
                        iPrefPlaceofSupply = iOLDStateCode;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // An empty state code gives place of supply 0. A non-numeric one throws
                        // from Convert.ToInt32 and is reported through the catch block.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }

                // Holds the id taken from the session or from objBLGen below. It is set only after
                // the payload check succeeds, so on a failed check the 0 here is never sent
                // anywhere.
                long sFocus_CDID = 0;
                // sgstin starts as the GSTIN chosen above. It is passed by ref to the payload
                // check together with userid and spl, and that call may replace all three. The
                // values left after that call go into the portal payload and are returned to the
                // client in the OTP reply.
                string srtnprd = string.Empty,
                    spl = string.Empty,
                    sgstin = sPrefGSTIN;

                // This compact period is what the payload check receives. It is reassigned later
                // with the converted period for the summary call, and that converted value is what
                // the client gets back as GSTRTYPE.
                srtnprd = sDate.Replace(" ", "");

                int iMultiEntityTagVal = 0;
                // The tag value is passed on only in tag mode; without tags it is 0.
                if (objPref.iTag > 0)
                {
                    iMultiEntityTagVal = iMultiTag;
                }

                //1. Get GSTIN & PLACE_OF_SUPPLY based on date range. 
                bool bValidReturnsPayloadData = new ClsDradeVel().IsValidReturnsPayloadData(CompanyId, srtnprd, iMultiEntityTagVal, ref sgstin, ref userid, ref spl, ref strError);
                // When the check returns false, control goes to the matching else branch near the
                // end of the method, which returns strError under ErrMsg rather than under
                // Message.
                if (bValidReturnsPayloadData)
                {
                    //Get Focus CDID
                    if (Session["CDID"] != null)
                    {
                        // The CDID in the session is used first, and the value from objBLGen is
                        // used only when the session has none.
                        sFocus_CDID = Convert.ToInt64(Session["CDID"].ToString());
                    }
                    else
                    {
                        // Both sources go through Convert.ToInt64, so a non-numeric session value
                        // or lookup result throws and ends in the catch block. The session value
                        // is read through ToString first, so it may be stored either as text or as
                        // a number.
                        sFocus_CDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                    }

                    // A single payload object serves both portal calls. For the token lookup it
                    // carries the OTPREQUEST action with empty otp and jsondata. The summary call
                    // later reuses the same object after changing those fields and adding
                    // accesstoken.
                    ReturnsAPIPayload apipostobj = new ReturnsAPIPayload();
                    apipostobj.iFocusCDID = sFocus_CDID;
                    apipostobj.userid = userid;
                    apipostobj.gstin = sgstin;
                    // statecd takes the state returned by the payload check in spl, not
                    // iPrefPlaceofSupply, so the state sent to the portal is whatever that check
                    // supplied.
                    apipostobj.statecd = spl;
                    apipostobj.jsondata = "";
                    apipostobj.otp = "";
                    // The company code is derived from CompanyId on the server rather than taken
                    // from any value the client sent.
                    apipostobj.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                    apipostobj.apiaction = "OTPREQUEST";

                    // Filled by ref from the token lookup. An empty value after a successful
                    // lookup means no saved token exists, which leads to the OTP reply.
                    string strSavedAccessToken = string.Empty;
                    // A false result means the token lookup itself failed, which is different from
                    // finding no saved token.
                    bool bValidAccessToken = objBLGen.GSTReturnsAPIAccessToken(apipostobj, ref strSavedAccessToken, ref strError);

                    if (bValidAccessToken)
                    {
                        if (string.IsNullOrWhiteSpace(strSavedAccessToken))
                        {
                            // An empty saved token with a successful check means no portal session
                            // exists yet. The client is told to ask for an OTP and gets back the
                            // GSTIN, user id and state code to send with it.
                            return Json(new { Status = false, Message = "OTP", GSTrtnprd = sgstin, Userid = userid, StateCd = spl });
                        }
                        else
                        {
                            // The saved token is attached to the payload, so the summary request
                            // reuses the stored portal session without asking the user for a new
                            // OTP.
                            apipostobj.accesstoken = strSavedAccessToken;

                            #region GSTR1

                            if (!string.IsNullOrWhiteSpace(apipostobj.accesstoken))
                            {
                                // One serializer instance is used twice: it reads the portal
                                // response into Summary_Outward and later writes the row list back
                                // out as JSON text for OBJJSON.
                                JavaScriptSerializer oJS1 = new JavaScriptSerializer();

                                // The period is converted only after the payload check, which used
                                // the plain value from sDate with spaces removed.
                                srtnprd = objBLGen.GetRetPeriod(srtnprd);

                                #region GSTR1 Summary

                                {
                                    // The same payload object that was used for the token lookup
                                    // is reused for the summary call. Only the action, the period
                                    // and the cleared OTP and data fields change.
                                    apipostobj.otp = "";
                                    apipostobj.apiaction = "RETSUM";
                                    apipostobj.retperiod = srtnprd;
                                    apipostobj.jsondata = "";

                                    string sMessage = string.Empty;
                                    // Receives the portal reply by ref. Only its response text is
                                    // read below, as the input for deserialization and as the raw
                                    // text returned to the client.
                                    ReturnsStatusInfo objReturnsStatusInfo = new ReturnsStatusInfo(); ;

                                    // Cleared again so that any failure text after this call comes
                                    // from the summary request alone and not from the payload or
                                    // token steps.
                                    strError = string.Empty;
                                    // The leading 1 is passed as the first argument to
                                    // GSTGETReturnsAPI.
                                    bool bOutput = objBLGen.GSTGETReturnsAPI(1, apipostobj, ref sMessage, ref objReturnsStatusInfo, ref strError);
                                    // A false result goes to the matching else branch, which
                                    // returns strError under ErrMsg, or a fixed text when strError
                                    // is empty.
                                    if (bOutput)
                                    {
                                        // A true result with a null response matches none of the
                                        // inner branches. It falls through every block to the
                                        // generic Status false return at the end, with an empty
                                        // Message and no ErrMsg.
                                        if (objReturnsStatusInfo.response != null)
                                        {
                                            // bIsGSTR1 becomes the Status of the final reply. It
                                            // is true only when the response had a sec_sum list
                                            // and false when the all-zero table is sent.
                                            bool bIsGSTR1 = false;
                                            // sGSTR1Summary stays empty when sec_sum is missing,
                                            // so in that case the client receives the zero table
                                            // but no raw response text.
                                            string sGSTR1Summary = string.Empty,
                                                sGSTR1TableFormat = string.Empty,
                                                sSummaryJson = string.Empty;

                                            // Rows are appended in a fixed order, and each row
                                            // also carries its own SlNo. The HTML and the JSON
                                            // both show the SlNo values, and here they match the
                                            // list positions from 1 to 20.
                                            List<APISummary> lstAPISummary = new List<APISummary>();

                                            // The response is expected to be the outward-supply
                                            // summary JSON. A body that cannot be deserialized
                                            // throws and is reported through the catch block.
                                            Summary_Outward objGSTR1Summary = oJS1.Deserialize<Summary_Outward>(objReturnsStatusInfo.response);

                                            // Only null is tested here. An empty sec_sum list
                                            // still takes this branch: every lookup below finds
                                            // nothing, so the reply holds 20 zero rows with Status
                                            // true.
                                            if (objGSTR1Summary.sec_sum != null)
                                            {
                                                // The flag is set before any section lookup. If a
                                                // duplicate section later makes SingleOrDefault
                                                // throw, the catch block answers and this flag is
                                                // never returned.
                                                bIsGSTR1 = true;

                                                // SingleOrDefault throws when the portal sends the
                                                // same section name twice. The catch block then
                                                // turns that into an error response, so a duplicate
                                                // section fails the whole request instead of being
                                                // summed.
                                                SecSum b2b_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "B2B").SingleOrDefault();
                                                // Section names are compared with ==, which is exact
                                                // and case-sensitive. A name such as "b2b" with
                                                // different case or surrounding spaces would not
                                                // match, and the row would be filled with zeros.
                                                if (b2b_sec_sum != null)
                                                {
                                                    // TotalTaxValue adds the four tax heads, and
                                                    // TotalValue adds the taxable value on top of them.
                                                    // For example, ttl_tax 10000, ttl_cgst 900, ttl_sgst
                                                    // 900, ttl_igst 0 and ttl_cess 100 give
                                                    // TotalTaxValue 1900 and TotalValue 11900.
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 1,
                                                        Particulars = "4A, 4B, 4C, 6B, 6C - B2B Invoices",
                                                        TotalRecordCount = b2b_sec_sum.ttl_rec,
                                                        TotalTaxableValue = b2b_sec_sum.ttl_tax,
                                                        TotalCGST = b2b_sec_sum.ttl_cgst,
                                                        TotalSGST = b2b_sec_sum.ttl_sgst,
                                                        TotalIGST = b2b_sec_sum.ttl_igst,
                                                        TotalCess = b2b_sec_sum.ttl_cess,
                                                        TotalTaxValue = (b2b_sec_sum.ttl_cgst + b2b_sec_sum.ttl_sgst + b2b_sec_sum.ttl_igst + b2b_sec_sum.ttl_cess),
                                                        TotalValue = (b2b_sec_sum.ttl_tax + b2b_sec_sum.ttl_cgst + b2b_sec_sum.ttl_sgst + b2b_sec_sum.ttl_igst + b2b_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    // A section the portal leaves out still gets a zero
                                                    // row, so SlNo values and row positions stay fixed
                                                    // from 1 to 20.
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 1,
                                                        Particulars = "4A, 4B, 4C, 6B, 6C - B2B Invoices",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 2 maps sec_nm "B2CL". Each section is searched
                                                // for separately in the whole sec_sum list, so a
                                                // portal section whose name is not listed in this
                                                // method is ignored and never reaches the table or
                                                // the JSON.
                                                SecSum b2cl_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "B2CL").SingleOrDefault();
                                                if (b2cl_sec_sum != null)
                                                {
                                                    // For example, ttl_tax 250000 with ttl_igst 45000
                                                    // and no CGST, SGST or cess gives TotalTaxValue
                                                    // 45000 and TotalValue 295000.
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 2,
                                                        Particulars = "5A, 5B - B2C (Large) Invoices",
                                                        TotalRecordCount = b2cl_sec_sum.ttl_rec,
                                                        TotalTaxableValue = b2cl_sec_sum.ttl_tax,
                                                        TotalCGST = b2cl_sec_sum.ttl_cgst,
                                                        TotalSGST = b2cl_sec_sum.ttl_sgst,
                                                        TotalIGST = b2cl_sec_sum.ttl_igst,
                                                        TotalCess = b2cl_sec_sum.ttl_cess,
                                                        TotalTaxValue = (b2cl_sec_sum.ttl_cgst + b2cl_sec_sum.ttl_sgst + b2cl_sec_sum.ttl_igst + b2cl_sec_sum.ttl_cess),
                                                        TotalValue = (b2cl_sec_sum.ttl_tax + b2cl_sec_sum.ttl_cgst + b2cl_sec_sum.ttl_sgst + b2cl_sec_sum.ttl_igst + b2cl_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    // The zero row keeps the same Particulars text as
                                                    // the filled row. The label alone does not show
                                                    // whether the portal sent B2CL; only the zero record
                                                    // count and values show that.
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 2,
                                                        Particulars = "5A, 5B - B2C (Large) Invoices",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 3 maps "CDNR". Amounts are copied without any
                                                // sign change, so whatever sign the portal gives to
                                                // notes carries into both derived totals.
                                                SecSum cdnr_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "CDNR").SingleOrDefault();
                                                if (cdnr_sec_sum != null)
                                                {
                                                    // For example, ttl_tax -2000, ttl_cgst -180 and
                                                    // ttl_sgst -180, with no IGST or cess, give
                                                    // TotalTaxValue -360 and TotalValue -2360.
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 3,
                                                        Particulars = "9B - Credit / Debit Notes (Registered)",
                                                        TotalRecordCount = cdnr_sec_sum.ttl_rec,
                                                        TotalTaxableValue = cdnr_sec_sum.ttl_tax,
                                                        TotalCGST = cdnr_sec_sum.ttl_cgst,
                                                        TotalSGST = cdnr_sec_sum.ttl_sgst,
                                                        TotalIGST = cdnr_sec_sum.ttl_igst,
                                                        TotalCess = cdnr_sec_sum.ttl_cess,
                                                        TotalTaxValue = (cdnr_sec_sum.ttl_cgst + cdnr_sec_sum.ttl_sgst + cdnr_sec_sum.ttl_igst + cdnr_sec_sum.ttl_cess),
                                                        TotalValue = (cdnr_sec_sum.ttl_tax + cdnr_sec_sum.ttl_cgst + cdnr_sec_sum.ttl_sgst + cdnr_sec_sum.ttl_igst + cdnr_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 3,
                                                        Particulars = "9B - Credit / Debit Notes (Registered)",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 4 maps "CDNUR". It fills the same ten fields
                                                // as rows 1 to 3, so the HTML loop renders it with
                                                // the full numeric layout.
                                                SecSum cdnur_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "CDNUR").SingleOrDefault();
                                                if (cdnur_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 4,
                                                        Particulars = "9B - Credit / Debit Notes (Unregistered)",
                                                        TotalRecordCount = cdnur_sec_sum.ttl_rec,
                                                        TotalTaxableValue = cdnur_sec_sum.ttl_tax,
                                                        TotalCGST = cdnur_sec_sum.ttl_cgst,
                                                        TotalSGST = cdnur_sec_sum.ttl_sgst,
                                                        TotalIGST = cdnur_sec_sum.ttl_igst,
                                                        TotalCess = cdnur_sec_sum.ttl_cess,
                                                        TotalTaxValue = (cdnur_sec_sum.ttl_cgst + cdnur_sec_sum.ttl_sgst + cdnur_sec_sum.ttl_igst + cdnur_sec_sum.ttl_cess),
                                                        TotalValue = (cdnur_sec_sum.ttl_tax + cdnur_sec_sum.ttl_cgst + cdnur_sec_sum.ttl_sgst + cdnur_sec_sum.ttl_igst + cdnur_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 4,
                                                        Particulars = "9B - Credit / Debit Notes (Unregistered)",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 5 maps "EXP". The same five-field sum applies,
                                                // so a section that reports only IGST and cess
                                                // yields TotalTaxValue equal to ttl_igst plus
                                                // ttl_cess.
                                                SecSum exp_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "EXP").SingleOrDefault();
                                                if (exp_sec_sum != null)
                                                {
                                                    // For example, ttl_tax 80000 with ttl_igst 14400 and
                                                    // ttl_cess 0 gives TotalTaxValue 14400 and
                                                    // TotalValue 94400.
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 5,
                                                        Particulars = "6A - Exports Invoices",
                                                        TotalRecordCount = exp_sec_sum.ttl_rec,
                                                        TotalTaxableValue = exp_sec_sum.ttl_tax,
                                                        TotalCGST = exp_sec_sum.ttl_cgst,
                                                        TotalSGST = exp_sec_sum.ttl_sgst,
                                                        TotalIGST = exp_sec_sum.ttl_igst,
                                                        TotalCess = exp_sec_sum.ttl_cess,
                                                        TotalTaxValue = (exp_sec_sum.ttl_cgst + exp_sec_sum.ttl_sgst + exp_sec_sum.ttl_igst + exp_sec_sum.ttl_cess),
                                                        TotalValue = (exp_sec_sum.ttl_tax + exp_sec_sum.ttl_cgst + exp_sec_sum.ttl_sgst + exp_sec_sum.ttl_igst + exp_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 5,
                                                        Particulars = "6A - Exports Invoices",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Rows 6 to 10 map "B2BA", "B2CLA", "EXPA", "CDNRA"
                                                // and "CDNURA" with the same formulas as rows 1 to
                                                // 5. The amended totals are separate rows and are
                                                // never added into the earlier rows.
                                                SecSum b2ba_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "B2BA").SingleOrDefault();
                                                if (b2ba_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 6,
                                                        Particulars = "9A - Amended B2B Invoices",
                                                        TotalRecordCount = b2ba_sec_sum.ttl_rec,
                                                        TotalTaxableValue = b2ba_sec_sum.ttl_tax,
                                                        TotalCGST = b2ba_sec_sum.ttl_cgst,
                                                        TotalSGST = b2ba_sec_sum.ttl_sgst,
                                                        TotalIGST = b2ba_sec_sum.ttl_igst,
                                                        TotalCess = b2ba_sec_sum.ttl_cess,
                                                        TotalTaxValue = (b2ba_sec_sum.ttl_cgst + b2ba_sec_sum.ttl_sgst + b2ba_sec_sum.ttl_igst + b2ba_sec_sum.ttl_cess),
                                                        TotalValue = (b2ba_sec_sum.ttl_tax + b2ba_sec_sum.ttl_cgst + b2ba_sec_sum.ttl_sgst + b2ba_sec_sum.ttl_igst + b2ba_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 6,
                                                        Particulars = "9A - Amended B2B Invoices",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 7 maps "B2CLA". The found and missing branches
                                                // of every block add a row with the same SlNo, so
                                                // removing or reordering a block would shift every
                                                // later row in both the HTML and the JSON.
                                                SecSum b2cla_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "B2CLA").SingleOrDefault();
                                                if (b2cla_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 7,
                                                        Particulars = "9A - Amended B2C ( Large ) Invoices",
                                                        TotalRecordCount = b2cla_sec_sum.ttl_rec,
                                                        TotalTaxableValue = b2cla_sec_sum.ttl_tax,
                                                        TotalCGST = b2cla_sec_sum.ttl_cgst,
                                                        TotalSGST = b2cla_sec_sum.ttl_sgst,
                                                        TotalIGST = b2cla_sec_sum.ttl_igst,
                                                        TotalCess = b2cla_sec_sum.ttl_cess,
                                                        TotalTaxValue = (b2cla_sec_sum.ttl_cgst + b2cla_sec_sum.ttl_sgst + b2cla_sec_sum.ttl_igst + b2cla_sec_sum.ttl_cess),
                                                        TotalValue = (b2cla_sec_sum.ttl_tax + b2cla_sec_sum.ttl_cgst + b2cla_sec_sum.ttl_sgst + b2cla_sec_sum.ttl_igst + b2cla_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 7,
                                                        Particulars = "9A - Amended B2C ( Large ) Invoices",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 8 maps "EXPA". The Particulars text must stay
                                                // identical in the found branch, the missing branch
                                                // and the fallback list, since the client sees the
                                                // same label whichever branch produced the row.
                                                SecSum expa_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "EXPA").SingleOrDefault();
                                                if (expa_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 8,
                                                        Particulars = "9A - Amended Exports Invoices",
                                                        TotalRecordCount = expa_sec_sum.ttl_rec,
                                                        TotalTaxableValue = expa_sec_sum.ttl_tax,
                                                        TotalCGST = expa_sec_sum.ttl_cgst,
                                                        TotalSGST = expa_sec_sum.ttl_sgst,
                                                        TotalIGST = expa_sec_sum.ttl_igst,
                                                        TotalCess = expa_sec_sum.ttl_cess,
                                                        TotalTaxValue = (expa_sec_sum.ttl_cgst + expa_sec_sum.ttl_sgst + expa_sec_sum.ttl_igst + expa_sec_sum.ttl_cess),
                                                        TotalValue = (expa_sec_sum.ttl_tax + expa_sec_sum.ttl_cgst + expa_sec_sum.ttl_sgst + expa_sec_sum.ttl_igst + expa_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 8,
                                                        Particulars = "9A - Amended Exports Invoices",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 9 maps "CDNRA". As with row 3, amounts keep
                                                // the sign they arrive with.
                                                SecSum cdnra_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "CDNRA").SingleOrDefault();
                                                if (cdnra_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 9,
                                                        Particulars = "9C - Amended Credit/Debit Notes (Registered)",
                                                        TotalRecordCount = cdnra_sec_sum.ttl_rec,
                                                        TotalTaxableValue = cdnra_sec_sum.ttl_tax,
                                                        TotalCGST = cdnra_sec_sum.ttl_cgst,
                                                        TotalSGST = cdnra_sec_sum.ttl_sgst,
                                                        TotalIGST = cdnra_sec_sum.ttl_igst,
                                                        TotalCess = cdnra_sec_sum.ttl_cess,
                                                        TotalTaxValue = (cdnra_sec_sum.ttl_cgst + cdnra_sec_sum.ttl_sgst + cdnra_sec_sum.ttl_igst + cdnra_sec_sum.ttl_cess),
                                                        TotalValue = (cdnra_sec_sum.ttl_tax + cdnra_sec_sum.ttl_cgst + cdnra_sec_sum.ttl_sgst + cdnra_sec_sum.ttl_igst + cdnra_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 9,
                                                        Particulars = "9C - Amended Credit/Debit Notes (Registered)",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 10 maps "CDNURA", the last section row before
                                                // the heading row is appended.
                                                SecSum cdnura_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "CDNURA").SingleOrDefault();
                                                if (cdnura_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 10,
                                                        Particulars = "9C - Amended Credit/Debit Notes (Unregistered)",
                                                        TotalRecordCount = cdnura_sec_sum.ttl_rec,
                                                        TotalTaxableValue = cdnura_sec_sum.ttl_tax,
                                                        TotalCGST = cdnura_sec_sum.ttl_cgst,
                                                        TotalSGST = cdnura_sec_sum.ttl_sgst,
                                                        TotalIGST = cdnura_sec_sum.ttl_igst,
                                                        TotalCess = cdnura_sec_sum.ttl_cess,
                                                        TotalTaxValue = (cdnura_sec_sum.ttl_cgst + cdnura_sec_sum.ttl_sgst + cdnura_sec_sum.ttl_igst + cdnura_sec_sum.ttl_cess),
                                                        TotalValue = (cdnura_sec_sum.ttl_tax + cdnura_sec_sum.ttl_cgst + cdnura_sec_sum.ttl_sgst + cdnura_sec_sum.ttl_igst + cdnura_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 10,
                                                        Particulars = "9C - Amended Credit/Debit Notes (Unregistered)",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                //heading section - GSTR-1 - Other Details
                                                lstAPISummary.Add(new APISummary()
                                                {
                                                    SlNo = 11,
                                                    Particulars = "GSTR-1 - Other Details",
                                                    TotalRecordCount = 0,
                                                    TotalTaxableValue = 0,
                                                    TotalCGST = 0,
                                                    TotalSGST = 0,
                                                    TotalIGST = 0,
                                                    TotalCess = 0,
                                                    TotalTaxValue = 0,
                                                    TotalValue = 0
                                                });

                                                // Row 11, added just above, is a heading only. The
                                                // HTML loop matches its Particulars text and blanks
                                                // all its value cells, so its zeros never show. Row
                                                // 12 maps "B2CS".
                                                SecSum b2cs_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "B2CS").SingleOrDefault();
                                                if (b2cs_sec_sum != null)
                                                {
                                                    // For example, ttl_tax 40000 with ttl_cgst 1000,
                                                    // ttl_sgst 1000 and no IGST or cess gives
                                                    // TotalTaxValue 2000 and TotalValue 42000.
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 12,
                                                        Particulars = "7 - B2C (Others)",
                                                        TotalRecordCount = b2cs_sec_sum.ttl_rec,
                                                        TotalTaxableValue = b2cs_sec_sum.ttl_tax,
                                                        TotalCGST = b2cs_sec_sum.ttl_cgst,
                                                        TotalSGST = b2cs_sec_sum.ttl_sgst,
                                                        TotalIGST = b2cs_sec_sum.ttl_igst,
                                                        TotalCess = b2cs_sec_sum.ttl_cess,
                                                        TotalTaxValue = (b2cs_sec_sum.ttl_cgst + b2cs_sec_sum.ttl_sgst + b2cs_sec_sum.ttl_igst + b2cs_sec_sum.ttl_cess),
                                                        TotalValue = (b2cs_sec_sum.ttl_tax + b2cs_sec_sum.ttl_cgst + b2cs_sec_sum.ttl_sgst + b2cs_sec_sum.ttl_igst + b2cs_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 12,
                                                        Particulars = "7 - B2C (Others)",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 13 maps "NIL" differently from the rest. It
                                                // reads three supply amounts instead of ttl_tax and
                                                // the tax heads, and it sets every tax field to
                                                // zero.
                                                SecSum nil_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "NIL").SingleOrDefault();
                                                if (nil_sec_sum != null)
                                                {
                                                    // Taxable value and total value are both the sum of
                                                    // ttl_nilsup_amt, ttl_expt_amt and ttl_ngsup_amt.
                                                    // For example, 500, 300 and 200 give 1000 in both
                                                    // columns and 0 in every tax column.
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 13,
                                                        Particulars = "8A, 8B, 8C, 8D - Nil Rated Supplies",
                                                        TotalRecordCount = nil_sec_sum.ttl_rec,
                                                        TotalTaxableValue = nil_sec_sum.ttl_nilsup_amt + nil_sec_sum.ttl_expt_amt + nil_sec_sum.ttl_ngsup_amt,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = nil_sec_sum.ttl_nilsup_amt + nil_sec_sum.ttl_expt_amt + nil_sec_sum.ttl_ngsup_amt
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 13,
                                                        Particulars = "8A, 8B, 8C, 8D - Nil Rated Supplies",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 14 maps "B2CSA". It sits after the nil row
                                                // rather than next to row 12, and the fallback list
                                                // keeps the same order.
                                                SecSum b2csa_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "B2CSA").SingleOrDefault();
                                                if (b2csa_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 14,
                                                        Particulars = "10 - Amended B2C(Others)",
                                                        TotalRecordCount = b2csa_sec_sum.ttl_rec,
                                                        TotalTaxableValue = b2csa_sec_sum.ttl_tax,
                                                        TotalCGST = b2csa_sec_sum.ttl_cgst,
                                                        TotalSGST = b2csa_sec_sum.ttl_sgst,
                                                        TotalIGST = b2csa_sec_sum.ttl_igst,
                                                        TotalCess = b2csa_sec_sum.ttl_cess,
                                                        TotalTaxValue = (b2csa_sec_sum.ttl_cgst + b2csa_sec_sum.ttl_sgst + b2csa_sec_sum.ttl_igst + b2csa_sec_sum.ttl_cess),
                                                        TotalValue = (b2csa_sec_sum.ttl_tax + b2csa_sec_sum.ttl_cgst + b2csa_sec_sum.ttl_sgst + b2csa_sec_sum.ttl_igst + b2csa_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 14,
                                                        Particulars = "10 - Amended B2C(Others)",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 15 maps "AT". Its ttl_tax goes into the
                                                // taxable column, the same as every other standard
                                                // section.
                                                SecSum at_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "AT").SingleOrDefault();
                                                if (at_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 15,
                                                        Particulars = "11A(1), 11A(2) - Tax Liability (Advances Received)",
                                                        TotalRecordCount = at_sec_sum.ttl_rec,
                                                        TotalTaxableValue = at_sec_sum.ttl_tax,
                                                        TotalCGST = at_sec_sum.ttl_cgst,
                                                        TotalSGST = at_sec_sum.ttl_sgst,
                                                        TotalIGST = at_sec_sum.ttl_igst,
                                                        TotalCess = at_sec_sum.ttl_cess,
                                                        TotalTaxValue = (at_sec_sum.ttl_cgst + at_sec_sum.ttl_sgst + at_sec_sum.ttl_igst + at_sec_sum.ttl_cess),
                                                        TotalValue = (at_sec_sum.ttl_tax + at_sec_sum.ttl_cgst + at_sec_sum.ttl_sgst + at_sec_sum.ttl_igst + at_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 15,
                                                        Particulars = "11A(1), 11A(2) - Tax Liability (Advances Received)",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 16 maps "ATA". If the portal omits it, a zero
                                                // row is added and Status is not affected.
                                                SecSum ata_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "ATA").SingleOrDefault();
                                                if (ata_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 16,
                                                        Particulars = "11A - Amended Tax Liability (Advance Received)",
                                                        TotalRecordCount = ata_sec_sum.ttl_rec,
                                                        TotalTaxableValue = ata_sec_sum.ttl_tax,
                                                        TotalCGST = ata_sec_sum.ttl_cgst,
                                                        TotalSGST = ata_sec_sum.ttl_sgst,
                                                        TotalIGST = ata_sec_sum.ttl_igst,
                                                        TotalCess = ata_sec_sum.ttl_cess,
                                                        TotalTaxValue = (ata_sec_sum.ttl_cgst + ata_sec_sum.ttl_sgst + ata_sec_sum.ttl_igst + ata_sec_sum.ttl_cess),
                                                        TotalValue = (ata_sec_sum.ttl_tax + ata_sec_sum.ttl_cgst + ata_sec_sum.ttl_sgst + ata_sec_sum.ttl_igst + ata_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 16,
                                                        Particulars = "11A - Amended Tax Liability (Advance Received)",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 17 maps "TXPD" with the standard five-field
                                                // sum for the two totals.
                                                SecSum txpd_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "TXPD").SingleOrDefault();
                                                if (txpd_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 17,
                                                        Particulars = "11B(1), 11B(2) - Adjustment of Advances",
                                                        TotalRecordCount = txpd_sec_sum.ttl_rec,
                                                        TotalTaxableValue = txpd_sec_sum.ttl_tax,
                                                        TotalCGST = txpd_sec_sum.ttl_cgst,
                                                        TotalSGST = txpd_sec_sum.ttl_sgst,
                                                        TotalIGST = txpd_sec_sum.ttl_igst,
                                                        TotalCess = txpd_sec_sum.ttl_cess,
                                                        TotalTaxValue = (txpd_sec_sum.ttl_cgst + txpd_sec_sum.ttl_sgst + txpd_sec_sum.ttl_igst + txpd_sec_sum.ttl_cess),
                                                        TotalValue = (txpd_sec_sum.ttl_tax + txpd_sec_sum.ttl_cgst + txpd_sec_sum.ttl_sgst + txpd_sec_sum.ttl_igst + txpd_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 17,
                                                        Particulars = "11B(1), 11B(2) - Adjustment of Advances",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 18 maps "TXPDA", the last row built from
                                                // tax-bearing amounts before the HSN and document
                                                // rows.
                                                SecSum txpda_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "TXPDA").SingleOrDefault();
                                                if (txpda_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 18,
                                                        Particulars = "11B - Amendment of Adjustment of Advances",
                                                        TotalRecordCount = txpda_sec_sum.ttl_rec,
                                                        TotalTaxableValue = txpda_sec_sum.ttl_tax,
                                                        TotalCGST = txpda_sec_sum.ttl_cgst,
                                                        TotalSGST = txpda_sec_sum.ttl_sgst,
                                                        TotalIGST = txpda_sec_sum.ttl_igst,
                                                        TotalCess = txpda_sec_sum.ttl_cess,
                                                        TotalTaxValue = (txpda_sec_sum.ttl_cgst + txpda_sec_sum.ttl_sgst + txpda_sec_sum.ttl_igst + txpda_sec_sum.ttl_cess),
                                                        TotalValue = (txpda_sec_sum.ttl_tax + txpda_sec_sum.ttl_cgst + txpda_sec_sum.ttl_sgst + txpda_sec_sum.ttl_igst + txpda_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 18,
                                                        Particulars = "11B - Amendment of Adjustment of Advances",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 19 maps "HSN". Its totals are shown as sent
                                                // and are not compared with the sum of rows 1 to 18.
                                                SecSum hsn_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "HSN").SingleOrDefault();
                                                if (hsn_sec_sum != null)
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 19,
                                                        Particulars = "12 - HSN-wise summary of outward supplies",
                                                        TotalRecordCount = hsn_sec_sum.ttl_rec,
                                                        TotalTaxableValue = hsn_sec_sum.ttl_tax,
                                                        TotalCGST = hsn_sec_sum.ttl_cgst,
                                                        TotalSGST = hsn_sec_sum.ttl_sgst,
                                                        TotalIGST = hsn_sec_sum.ttl_igst,
                                                        TotalCess = hsn_sec_sum.ttl_cess,
                                                        TotalTaxValue = (hsn_sec_sum.ttl_cgst + hsn_sec_sum.ttl_sgst + hsn_sec_sum.ttl_igst + hsn_sec_sum.ttl_cess),
                                                        TotalValue = (hsn_sec_sum.ttl_tax + hsn_sec_sum.ttl_cgst + hsn_sec_sum.ttl_sgst + hsn_sec_sum.ttl_igst + hsn_sec_sum.ttl_cess)
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 19,
                                                        Particulars = "12 - HSN-wise summary of outward supplies",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // Row 20 maps "DOC_ISSUE". It is the only row that
                                                // takes its record count from net_doc_issued instead
                                                // of ttl_rec.
                                                SecSum doc_issue_sec_sum = objGSTR1Summary.sec_sum.Where(x => x.sec_nm == "DOC_ISSUE").SingleOrDefault();
                                                if (doc_issue_sec_sum != null)
                                                {
                                                    // All money fields are zero here, and the HTML loop
                                                    // prints only the count for this row. For example,
                                                    // net_doc_issued 150 shows as 150 with the other
                                                    // value cells blank.
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 20,
                                                        Particulars = "13 - Documents Issued",
                                                        TotalRecordCount = doc_issue_sec_sum.net_doc_issued,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }
                                                else
                                                {
                                                    lstAPISummary.Add(new APISummary()
                                                    {
                                                        SlNo = 20,
                                                        Particulars = "13 - Documents Issued",
                                                        TotalRecordCount = 0,
                                                        TotalTaxableValue = 0,
                                                        TotalCGST = 0,
                                                        TotalSGST = 0,
                                                        TotalIGST = 0,
                                                        TotalCess = 0,
                                                        TotalTaxValue = 0,
                                                        TotalValue = 0
                                                    });
                                                }

                                                // The raw portal response is returned as it arrived,
                                                // alongside the rows built from it.
                                                sGSTR1Summary = objReturnsStatusInfo.response;
                                            }
                                            else
                                            {
                                                // When the portal response has no sec_sum, the same
                                                // 20 rows are built with zeros so the client always
                                                // gets a full table. Status stays false through
                                                // bIsGSTR1 in this case.
                                                lstAPISummary = new List<APISummary>() {
                                                new APISummary {
                                                    // The fallback list repeats the 20 Particulars texts
                                                    // word for word. The HTML loop picks rows 11 and 20
                                                    // by those exact strings, so a label changed in the
                                                    // section blocks must be changed here as well.
                                                    SlNo = 1,
                                                Particulars = "4A, 4B, 4C, 6B, 6C - B2B Invoices",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 2,
                                                                Particulars = "5A, 5B - B2C (Large) Invoices",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 3,
                                                                Particulars = "9B - Credit / Debit Notes (Registered)",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 4,
                                                                Particulars = "9B - Credit / Debit Notes (Unregistered)",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 5,
                                                                Particulars = "6A - Exports Invoices",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 6,
                                                                Particulars = "9A - Amended B2B Invoices",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 7,
                                                                Particulars = "9A - Amended B2C ( Large ) Invoices",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 8,
                                                                Particulars = "9A - Amended Exports Invoices",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 9,
                                                                Particulars = "9C - Amended Credit/Debit Notes (Registered)",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 10,
                                                                Particulars = "9C - Amended Credit/Debit Notes (Unregistered)",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 11,
                                                                Particulars = "GSTR-1 - Other Details",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 12,
                                                                Particulars = "7 - B2C (Others)",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 13,
                                                                Particulars = "8A, 8B, 8C, 8D - Nil Rated Supplies",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 14,
                                                                Particulars = "10 - Amended B2C(Others)",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 15,
                                                                Particulars = "11A(1), 11A(2) - Tax Liability (Advances Received)",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 16,
                                                                Particulars = "11A - Amended Tax Liability (Advance Received)",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 17,
                                                                Particulars = "11B(1), 11B(2) - Adjustment of Advances",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 18,
                                                                Particulars = "11B - Amendment of Adjustment of Advances",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 19,
                                                                Particulars = "12 - HSN-wise summary of outward supplies",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                },
                                                new APISummary {
                                                    SlNo = 20,
                                                                Particulars = "13 - Documents Issued",
                                                TotalRecordCount = 0,
                                                TotalTaxableValue = 0,
                                                TotalCGST = 0,
                                                TotalSGST = 0,
                                                TotalIGST = 0,
                                                TotalCess = 0,
                                                TotalTaxValue = 0,
                                                TotalValue = 0
                                                }
                                               };
                                            }

                                            // Rows are built by string concatenation, one tr per
                                            // row. Each row has ten td cells in this order: SlNo,
                                            // Particulars, count, taxable, CGST, SGST, IGST, cess,
                                            // total value and the hidden tax total.
                                            string sTotalSummaryTableRow = string.Empty;

                                            // Both branches above leave 20 rows in the list, so
                                            // the HTML and the JSON are built on every path that
                                            // reaches this point.
                                            if (lstAPISummary.Count > 0)
                                            {
                                                // Numbers are appended in their default string form
                                                // for the current culture. No fixed decimal places
                                                // or separators are applied, so the client receives
                                                // the values as they were converted here.
                                                foreach (APISummary objAPI in lstAPISummary)
                                                {
                                                    // These text matches pick the special row layouts.
                                                    // Renaming either Particulars string makes that row
                                                    // fall through to the full numeric layout.
                                                    if (objAPI.Particulars == "GSTR-1 - Other Details")
                                                    {
                                                        // Heading row: every value cell is left blank, but
                                                        // the same column count is kept so the table stays
                                                        // aligned.
                                                        sTotalSummaryTableRow += "<tr><td style='text-align: right;'>" + objAPI.SlNo + "</td><td>" + objAPI.Particulars + "</td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;display: none;'></td></tr>";
                                                    }
                                                    else if (objAPI.Particulars == "13 - Documents Issued")
                                                    {
                                                        // Only the record count is shown for documents
                                                        // issued; the money cells are left blank.
                                                        sTotalSummaryTableRow += "<tr><td style='text-align: right;'>" + objAPI.SlNo + "</td><td>" + objAPI.Particulars + "</td><td style='text-align: right;'>" + objAPI.TotalRecordCount + "</td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;'></td><td style='text-align: right;display: none;'></td></tr>";
                                                    }
                                                    else
                                                    {
                                                        // The hidden last cell carries TotalTaxValue so
                                                        // client code can read it without showing it as a
                                                        // column.
                                                        sTotalSummaryTableRow += "<tr><td style='text-align: right;'>" + objAPI.SlNo + "</td><td>" + objAPI.Particulars + "</td><td style='text-align: right;'>" + objAPI.TotalRecordCount + "</td><td style='text-align: right;'>" + objAPI.TotalTaxableValue + "</td><td style='text-align: right;'>" + objAPI.TotalCGST + "</td><td style='text-align: right;'>" + objAPI.TotalSGST + "</td><td style='text-align: right;'>" + objAPI.TotalIGST + "</td><td style='text-align: right;'>" + objAPI.TotalCess + "</td><td style='text-align: right;'>" + objAPI.TotalValue + "</td><td style='text-align: right;display: none;'>" + objAPI.TotalTaxValue + "</td></tr>";
                                                    }
                                                }
                                                // The JSON keeps every row, including the heading
                                                // row, in SlNo order 1 to 20, matching the HTML
                                                // rows.
                                                sGSTR1TableFormat = oJS1.Serialize(lstAPISummary); ;
                                            }

                                            // Status is true only when sec_sum was present. GSTR1
                                            // holds the raw response text, GSTRTYPETABLE the HTML
                                            // rows, OBJJSON the serialized rows and GSTRTYPE the
                                            // converted period. ErrMsg is always empty on this
                                            // path.
                                            return Json(new { Status = bIsGSTR1, GSTRTYPE = srtnprd, GSTR1 = sGSTR1Summary, GSTRTYPETABLE = sTotalSummaryTableRow, OBJJSON = sGSTR1TableFormat, ErrMsg = "" });
                                        }

                                    }
                                    else
                                    {
                                        // A fallback message is supplied so the client never gets
                                        // an empty error when the call fails silently.
                                        if (string.IsNullOrWhiteSpace(strError))
                                        {
                                            strError = "Summary data not found";
                                        }
                                        // From the portal calls onward, failures use the ErrMsg
                                        // key. The GSTIN setup failures above use Message instead,
                                        // so a client reading this reply has to check both keys.
                                        return Json(new { Status = false, ErrMsg = strError });
                                    }
                                }
                                #endregion
                            }

                            #endregion
                        }
                    }
                    else
                    {
                        // Reached when the token lookup itself reports failure. ErrMsg carries
                        // strError as that lookup left it.
                        return Json(new { Status = false, ErrMsg = strError });
                    }
                }
                else
                {
                    // Reached when the payload check returns false. ErrMsg carries the strError it
                    // produced, which can also hold text from the earlier lookups if that check
                    // wrote none.
                    return Json(new { Status = false, ErrMsg = strError });
                }
                #endregion

                // This point is reached only when no earlier branch returned, for example when the
                // saved token is present but is reset to empty before the summary call.
                return Json(new { Status = false, Message = "", Path = "" });
            }
            catch (Exception e)
            {
                // The exception message is written to the log and also sent back to the client in
                // Message.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : FileGSTR1API - " + e.Message);
                // Path is empty in every reply this method sends, whether it succeeds or fails.
                return Json(new { Status = false, Message = e.Message, Path = "" });
            }
        }
        #endregion

    }
}
