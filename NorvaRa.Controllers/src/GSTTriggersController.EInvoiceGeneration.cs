/*
 * Decides, for one posted voucher, whether an e-invoice IRN should be skipped, cancelled,
 * confirmed, previewed or requested. It answers with a JSON Result whose first value is a status
 * code: 0 error text, 1 nothing to do, 2 cancel refused, 3 cancel payload, 4 schema log path, 5
 * question, 6 preview. The voucher JSON is split into a header and name/value fields, then
 * preferences, voucher mappings, party data and credentials are loaded, with many early returns.
 * It reads and writes controller fields (objPref, objBLGen, objBLPreferences) and Session keys.
 * The portal is called only on a request with Preview nonzero, after which an e-way bill print may
 * be built.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.GSTN.API.Models.EWayBill;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.EInvoice;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using FControls;
using System.Diagnostics;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// objVoucher is the MetaDataVoucher JSON. InvType is compared with InvoiceOnly (1) to turn
        /// on the e-way bill field checks, the port code checks and the GSTIN block-status lookup.
        /// ASKYN 0 allows a confirmation question before the body is built, and Preview 0 stops
        /// after schema validation with a preview. ValidateInput(false) stops ASP.NET request
        /// validation from rejecting the posted JSON when it holds markup-like characters.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GenerateEInvoice(string objVoucher, int InvType, int ASKYN = 0, int Preview = 0)
        {
            #region Decalre Variable

            // Timing starts at entry, so the duration logged after the portal call also covers
            // every database lookup and all JSON building before it, not only the remote call.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // Clears error text left in the session by an earlier request; this method writes long
            // errors to a different key, eInvErrMsg.
            Session["ErrMsg"] = null;

            // Becomes the first value of the final Result. Each path that reaches the end without
            // a portal call (empty input, null deserialization, null preferences, iCDId not
            // positive) returns 0 with an empty message.
            int iStatus = 0;// Error
            string Msg = string.Empty;
            // Receives the e-way bill print output from GenerateOnlinePrint and is stored in
            // Session["PrintGrid"] at the end; it stays empty when no e-way bill print was built.
            string Msg1 = string.Empty;
            string sErrorMsg = string.Empty;

            // Set once the multi-entity tag branch has run. It decides below whether company-level
            // e-invoice preference rows are read and where EcmGstin comes from, and it is passed
            // to GenerateEInvoiceJSON.
            bool TagFlag = false;

            // Taken from the header's LiteVersion; it changes how business type and TransCategory
            // are derived from the taxpayer type and is passed to the CDID lookup.
            bool bValreNix_Version = false;

            // sEinvBTYPE holds the raw party field text (customer, vendor or account); sAccount
            // holds the resolved business type such as B2B, B2C, EXP or IMP; sObserveMsg is the
            // preview text saved to Session["ValDtlsGrid"].
            string sObserveMsg = string.Empty, sAccount = string.Empty, sEinvBTYPE = string.Empty, sSubLedgerMasterName = string.Empty, sSubLedger = string.Empty;
            // Parsed party and sub-ledger ids; each stays 0 when absent and both are later passed
            // to GenerateEWBJson for the e-way bill print.
            int iAccountID = 0, iSubLedgerID = 0;

            var objBLEInvoice = new BLEInvoice();

            var objBLPref = new BLPreferences();

            List<VoucherMapping> lstEInvoiceVouchers = new List<VoucherMapping>();

            // Used below only for the GSTIN format check that comes before the block-status
            // lookup.
            var objBL = new BussinessEntities();
            #endregion

            // A null or empty payload skips all work and falls to the final return with status 0
            // and an empty message.
            if (!string.IsNullOrEmpty(objVoucher))
            {
                #region Deserialize Object into Key Value Pair

                // Stays a new, empty object unless the tag branch loads entity credentials into
                // it; it is passed to GenerateEInvoiceJSON in both cases.
                GSTEInvoice objGSTEInvoice = new GSTEInvoice();
                // With NullValueHandling.Ignore, JSON nulls leave the target properties at their
                // defaults instead of assigning null. A null result also falls to the final status
                // 0 return.
                MetaDataVoucher oMVObj = JsonConvert.DeserializeObject<MetaDataVoucher>(objVoucher, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                #endregion

                if (oMVObj != null)
                {
                    // The first header entry carries the request-wide values (session id, company,
                    // version, voucher type, accounting date, FA tag); the list must hold at least
                    // one entry.
                    Header oHeader = oMVObj.data.header.ToList()[0];

                    // The remaining entries are the voucher's fields as name/value pairs. Every
                    // later field lookup (DocNo, CustomerAC, TransMode, tag and sub-ledger names)
                    // searches this list by sFieldName and takes the first match.
                    List<Header> oData = oMVObj.data.header.ToList().Skip(1).ToList().ToList();

                    // Null entries are dropped so the sFieldName lookups below never dereference a
                    // null element.
                    oData = oData.Where(x => x != null).ToList();

                    bValreNix_Version = oHeader.LiteVersion;

                    // These session values let later requests in the same session see the version
                    // and the company chosen here.
                    Session["bValreNix_Version"] = bValreNix_Version;

                    string sSessionId = oHeader.SessionId;

                    int iCompanyId = oHeader.CompanyId;

                    Session["CompanyId"] = iCompanyId;

                    int iYearId = FConvert.GetYearId(iCompanyId);

                    // Assigns the controller's objPref. The rest of this method reads it for
                    // GSTIN, tag, taxpayer type, shipping details and UOM settings, and passes it
                    // whole to GenerateEInvoiceJSON.
                    objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref sErrorMsg);

                    if (objPref != null)
                    {
                        // Without a positive iCDId the whole body is skipped and the request ends
                        // with status 0 and no message.
                        if (objPref.iCDId > 0)
                        {
                            bool isExportType = false;
                            int iVType = 0;
                            string sVoucherName = string.Empty, sSectionName = string.Empty;

                            #region Voucher Variables
                            int iAccountingDate = oHeader.AccountingDate;

                            int iVoucherType = oHeader.iVoucherType;

                            string sVoucherAbbreviation = oHeader.sVoucherAbbreviation;

                            // DocNo must be present among the fields. Its first value becomes the
                            // voucher number that, with company and voucher type, keys every later
                            // lookup.
                            string sVoucherNo = Convert.ToString(oData.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);

                            // Default tag value from the header; the tag branch below may replace
                            // it with the value of the tag's own voucher field.
                            int iFATag = oHeader.iFATag;

                            #endregion

                            var eInvCompMapp = objBLPref.GetEInvoiceMappingDetails(iCompanyId, ref sErrorMsg);

                            // A voucher type with no e-invoice preference mapping stops with
                            // status 0 and a message before any party or credential data is read.
                            if (eInvCompMapp.Where(x => x.iVoucherType == iVoucherType).Count() <= 0)
                            {
                                return Json(new Result<int, string>(0, "E-Invoice Preferences mapping details not found."));
                            }

                            bool isLedger = false;
                            // When GST is driven by sub-ledger, a sub-ledger must be chosen on the
                            // voucher, and the party data for the business-type checks comes from
                            // that sub-ledger instead of the account.
                            if(objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                            {
                                isLedger = true;
                                List<IdNameTag> lstMasters = objBLGen.GetMastersInfo(iCompanyId, ref sErrorMsg);
                                // A null masters list is replaced by an empty one, so the ID
                                // lookups below find nothing instead of failing.
                                if (lstMasters == null)
                                {
                                    lstMasters = new List<IdNameTag>();
                                }
                                // The master with ID 50 supplies the field name under which the
                                // voucher carries the sub-ledger value; when that master is
                                // absent, sSubLedgerMasterName keeps its initial value.
                                if(lstMasters.Where(x => x.ID == 50).Count() > 0)
                                {
                                    sSubLedgerMasterName = lstMasters.Where(x => x.ID == 50).ToList()[0].Name;
                                }
                                if (oData.Where(x => x.sFieldName == sSubLedgerMasterName).Count() > 0)
                                {
                                    sSubLedger = Convert.ToString(oData.Where(x => x.sFieldName == sSubLedgerMasterName).ToList()[0].FieldValue);
                                }
                                int iSubLedg = 0;
                                // A non-numeric value leaves iSubLedg at 0. Text, zero and
                                // negative values therefore all end in the "not selected" error
                                // with status 0.
                                if (int.TryParse(sSubLedger, out iSubLedg)) { }
                                if(iSubLedg > 0)
                                {
                                    iSubLedgerID = iSubLedg;
                                }
                                else
                                {
                                    return Json(new Result<int, string>(0, "Sub Legder is not selected"));
                                }
                            }

                            //Get Meta EInv Voucher Details
                            lstEInvoiceVouchers = objBLEInvoice.GetEInvoiceVouchers(iCompanyId, ref sErrorMsg);

                            // When this voucher type is not in the e-invoice voucher list, the
                            // whole business-type block is skipped. iVType then stays 0,
                            // sVoucherName stays empty and the B2C/IMP exit in this block does not
                            // happen.
                            if (lstEInvoiceVouchers.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                            {
                                var oMetaEInvVoucherMapp = lstEInvoiceVouchers.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                iVType = oMetaEInvVoucherMapp.iVType;
                                sVoucherName = oMetaEInvVoucherMapp.sVoucherName;
                                sSectionName = oMetaEInvVoucherMapp.sSectionName;
                                // iVType chooses the field that holds the party: 1 or 3 read
                                // CustomerAC, 2 or 4 read VendorAC, and 5 to 8 read Account; the
                                // chosen field must exist. Any other iVType leaves sEinvBTYPE
                                // empty, so iAccountID stays 0 and no account is loaded.
                                if (iVType == 1 || iVType == 3)
                                {
                                    sEinvBTYPE = Convert.ToString(oData.Where(x => x.sFieldName == "CustomerAC").ToList()[0].FieldValue);
                                }
                                else if (iVType == 2 || iVType == 4)
                                {
                                    sEinvBTYPE = Convert.ToString(oData.Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue);
                                }
                                else if (iVType >= 5 && iVType <= 8)
                                {
                                    sEinvBTYPE = Convert.ToString(oData.Where(x => x.sFieldName == "Account").ToList()[0].FieldValue);
                                }

                                // On failure int.TryParse sets iAccountID to 0, which the account
                                // lookup below treats as having no party.
                                if (int.TryParse(sEinvBTYPE, out iAccountID)) { }
                                //Buyer or Seller
                                ValidateAccount oValidateAccount = new ValidateAccount();
                                // oValidateAccount keeps its default instance when no record is
                                // found, so the taxpayer-type and BusinessType reads below see
                                // default values rather than null. In either mode only the first
                                // returned record is used.
                                if (isLedger)
                                {
                                    if (iSubLedgerID > 0)
                                    {
                                        var lstMasters = objBLGen.GetSubLedgerData(iCompanyId, iSubLedgerID.ToString(), ref sErrorMsg);
                                        if (lstMasters != null)
                                        {
                                            if (lstMasters.Count > 0)
                                            {
                                                oValidateAccount = lstMasters[0];
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (iAccountID > 0)
                                    {
                                        var lstAccData = objBLGen.GetAccountData(iCompanyId, iAccountID.ToString(), ref sErrorMsg);
                                        if (lstAccData != null)
                                        {
                                            if (lstAccData.Count > 0)
                                            {
                                                oValidateAccount = lstAccData[0];
                                            }
                                        }
                                    }
                                }

                                // With more than one mapping for the voucher type, the section
                                // name is only a starting value. The business type is then
                                // resolved per voucher, either from the stored voucher value or
                                // from the party record.
                                if (oMetaEInvVoucherMapp.iVMCount > 1)
                                {
                                    //1 single or more VoucherType
                                    sAccount = oMetaEInvVoucherMapp.sSectionName;

                                    // bBTypeselection 0 (marked User) means the business type was
                                    // chosen on the voucher, so it is read back from the database
                                    // by voucher number; earlier error text is cleared first.
                                    if (Convert.ToInt32(oMetaEInvVoucherMapp.bBTypeselection) == 0) //User
                                    {
                                        sErrorMsg = string.Empty;
                                        sAccount = objBLGen.GetVoucherBTypeByVoucherNo(iCompanyId, iVoucherType, sVoucherNo, ref sErrorMsg);
                                    }
                                    else
                                    {
                                        // In the lite version only the taxpayer type overrides the
                                        // section name. Exempted gives B2C; SEZ supplier, SEZ
                                        // developer and Deemed give EXP; any other type keeps
                                        // sSectionName.
                                        if (bValreNix_Version)
                                        {
                                            if (oValidateAccount.iTypeofTaxpayer == (int)TaxPayerType.Exempted)
                                            {
                                                sAccount = "B2C";
                                            }
                                            else if (oValidateAccount.iTypeofTaxpayer == (int)TaxPayerType.SEZSupplier || oValidateAccount.iTypeofTaxpayer == (int)TaxPayerType.SEZDeveloper || oValidateAccount.iTypeofTaxpayer == (int)TaxPayerType.Deemed)
                                            {
                                                sAccount = "EXP";
                                            }
                                        }
                                        else
                                        {
                                            // In the full version the party's BusinessType
                                            // replaces the section name, and an Exempted taxpayer
                                            // is forced to B2C whatever that value is. For
                                            // example, BusinessType B2B with taxpayer type
                                            // Exempted ends as B2C and exits below.
                                            sAccount = oValidateAccount.BusinessType;
                                            if (oValidateAccount.iTypeofTaxpayer == (int)TaxPayerType.Exempted)
                                            {
                                                sAccount = "B2C";
                                            }
                                        }
                                    }

                                    // With several mappings, the export flag comes from the
                                    // mapping only when the resolved type is EXP. Otherwise it
                                    // stays false unless the credit/debit note or
                                    // transaction-category checks below set it.
                                    if (sAccount == "EXP")
                                    {
                                        isExportType = oMetaEInvVoucherMapp.IsExportType;
                                    }
                                }
                                else
                                {
                                    //1:1 - Voucher:B2B,B2C,EXP,Nill Non GST Exem etc..
                                    isExportType = oMetaEInvVoucherMapp.IsExportType;

                                    // For a 1:1 mapping the section name is the business type, and
                                    // the export flag was already copied without condition. The
                                    // per-voucher resolution below runs only when B2C is mapped.
                                    sAccount = oMetaEInvVoucherMapp.sSectionName;

                                    if (oMetaEInvVoucherMapp.IsB2CMapped)
                                    {
                                        // Same resolution as in the multi-mapping branch: the
                                        // user-chosen type from the database, or else the lite or
                                        // full taxpayer rules.
                                        if (Convert.ToInt32(oMetaEInvVoucherMapp.bBTypeselection) == 0) //User
                                        {
                                            sErrorMsg = string.Empty;
                                            sAccount = objBLGen.GetVoucherBTypeByVoucherNo(iCompanyId, iVoucherType, sVoucherNo, ref sErrorMsg);
                                        }
                                        else
                                        {
                                            if (bValreNix_Version)
                                            {
                                                if (oValidateAccount.iTypeofTaxpayer == (int)TaxPayerType.Exempted)
                                                {
                                                    sAccount = "B2C";
                                                }
                                                else if (oValidateAccount.iTypeofTaxpayer == (int)TaxPayerType.SEZSupplier || oValidateAccount.iTypeofTaxpayer == (int)TaxPayerType.SEZDeveloper || oValidateAccount.iTypeofTaxpayer == (int)TaxPayerType.Deemed)
                                                {
                                                    sAccount = "EXP";
                                                }
                                            }
                                            else
                                            {
                                                sAccount = oValidateAccount.BusinessType;
                                                if (oValidateAccount.iTypeofTaxpayer == (int)TaxPayerType.Exempted)
                                                {
                                                    sAccount = "B2C";
                                                }
                                            }
                                        }
                                    }
                                }

                                // B2C and IMP vouchers are outside e-invoicing. The skip is logged
                                // and answered with status 1, which the caller receives as nothing
                                // to do rather than as an error.
                                if (sAccount == "B2C" || sAccount == "IMP")
                                {
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice : e-Invoice not generated for B2C/IMP.");
                                    return Json(new Result<int, string>(1, ""));
                                }
                            }

                            //Get e-Invoice credential  
                            GSTEInvoice objEInvDetails = objBLPreferences.GetEInvoiceDetails(iCompanyId, ref sErrorMsg);

                            // Company-level credentials must exist; without them the request is
                            // logged and ends with status 1, not with an error.
                            if (objEInvDetails.iEInvoiceId <= 0)
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice : e-Invoice credentials not found.");
                                return Json(new Result<int, string>(1, ""));
                            }

                            // A positive iTag turns on multi-entity mode. The user name, password
                            // and GSTIN then come from the entity selected by the voucher's tag
                            // field rather than from the company.
                            if (objPref.iTag > 0)
                            {
                                //Get Metadata Tag Values

                                List<IdNameTag> lstMasters = objBLGen.GetMastersInfo(iCompanyId, ref sErrorMsg);

                                if (lstMasters == null)
                                {
                                    lstMasters = new List<IdNameTag>();
                                }

                                var SelectedTagTableName = objBLGen.GetMasterTableName(iCompanyId, objPref.iTag, ref sErrorMsg);
                                // The fallback tag name is the table name after its last
                                // underscore, so "a_b_c" gives "c"; with no underscore LastIndexOf
                                // returns -1 and the whole name is kept. A matching entry in
                                // lstMasters then replaces it with the master's name.
                                string sTagName = SelectedTagTableName.Substring(SelectedTagTableName.LastIndexOf("_") + 1);
                                if (!string.IsNullOrEmpty(SelectedTagTableName))
                                {
                                    if (lstMasters.Where(x => x.ID == objPref.iTag).Count() > 0)
                                    {
                                        sTagName = lstMasters.Where(x => x.ID == objPref.iTag).ToList()[0].Name;
                                    }
                                    // The voucher field named after the tag holds the selected tag
                                    // id. When that field is present its value must convert to an
                                    // integer, and it replaces the header's iFATag.
                                    var oHDList = oData.Where(x => x.sFieldName == sTagName).ToList();
                                    if (oHDList.Count > 0)
                                    {
                                        iFATag = Convert.ToInt32(oHDList[0].FieldValue);
                                    }
                                }

                                // TagFlag is set whether or not the tag field was found, so a
                                // voucher without that field uses the header's iFATag for the
                                // entity lookup.
                                TagFlag = true;

                                bool bGroupByBillToShipTo = false;
                                decimal dAggregateTurnOverLFY = 0;
                                decimal dAggregateTurnOverAprJun = 0;
                                //Get [Multi Entity : Tag Grand GSTIN? IsGroup?]
                                var SelectedTagGrandGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iFATag, ref bGroupByBillToShipTo, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sErrorMsg);
                                // Clears text left by the entity lookup so that sErrorMsg reflects
                                // only the credential lookup that follows.
                                sErrorMsg = string.Empty;
                                //Get EInvoice Tag Credentials
                                objGSTEInvoice = objBLGen.GetEInvoiceTagCredentialsByGSTIN(iCompanyId, SelectedTagGrandGSTIN, ref sErrorMsg);

                                // Only the credentials are copied; the rest of objEInvDetails
                                // (dispatch setting, JSON-attach flag, id) still comes from the
                                // company row. A null or empty entity GSTIN is stored as an empty
                                // string. Without an entity credential row the request fails with
                                // status 0.
                                if (objGSTEInvoice.iTagMasterId > 0)
                                {
                                    objEInvDetails.sUserName = objGSTEInvoice.sUserName;
                                    objEInvDetails.sPassword = objGSTEInvoice.sPassword;
                                    objEInvDetails.sGSTIN = string.IsNullOrEmpty(objGSTEInvoice.sGSTIN) ? "" : objGSTEInvoice.sGSTIN;
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice : e-Invoice Multi Entity Credentials data not exists.");

                                    return Json(new Result<int, string>(0, "e-Invoice Multi Entity Credentials data not exists."));
                                }
                            }
                            else
                            {
                                // Single-entity mode keeps the company user name and password and
                                // takes the GSTIN from preferences.
                                objEInvDetails.sGSTIN = objPref.sGSTIN;
                            }

                            // Reads any earlier generation record for this voucher. iId above 0
                            // with iStatus 1 marks an IRN already generated, which sends the
                            // request into the cancel checks.
                            GenEInvoiceData oGenEInvoiceData = objBLEInvoice.GetGenEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref sErrorMsg);

                            string sIRNJson = string.Empty;
                            sErrorMsg = string.Empty;
                            iStatus = 0;
                            int iAuth = 0;
                            EInvoiceAPI oEInvoiceAPI = new EInvoiceAPI();

                            // Besides returning the suspended flag, this call fills iAuth, which
                            // must end above 0 for generation to continue.
                            var blnVoucherIsSuspended = objBLGen.IsVoucherSuspended(iCompanyId, iVoucherType, sVoucherNo, ref iAuth, ref sErrorMsg);

                            // When the static authorization check is switched off, every voucher
                            // counts as assigned.
                            if (BL_General.bAuthCheck == false) { iAuth = 1; }

                            // For an IRN that is already generated, a voucher that is not
                            // suspended needs nothing and returns status 1; only a suspended
                            // voucher goes on to the cancellation checks.
                            if (oGenEInvoiceData.iId > 0 && oGenEInvoiceData.iStatus == 1) //Generated
                            {
                                //Voucher is suspend?
                                if (blnVoucherIsSuspended == false)
                                {
                                    //Generated E-INVOICE -> Cancel E-INVOICE
                                    return Json(new Result<int, string>(1, ""));
                                }
                                
                                // Convert.ToDateTime parses the acknowledgement date text under
                                // the current culture, so the text must be in a format that
                                // culture accepts.
                                string GetIRNDt = oGenEInvoiceData.sEInvAckDt;

                                // Filled only when the voucher carries an EWaybillNo field. If the
                                // acknowledgement date is empty, none of the cancel branches below
                                // run, and control falls through to the authorization check and to
                                // regeneration.
                                string strEWaybill = string.Empty;

                                //IRN Cancel Msg
                                if (!String.IsNullOrEmpty(GetIRNDt))
                                {
                                    DateTime expDate = Convert.ToDateTime(GetIRNDt);

                                    DateTime RequestDate = DateTime.Now;

                                    // Builds the current date as yyyy-MM-dd with zero padding, so
                                    // month 3 becomes "03" and day 9 becomes "09". Joined with the
                                    // HH:mm:ss time and parsed back, it gives the current time
                                    // without fractions of a second.
                                    string sDt = RequestDate.Year + "-" + (RequestDate.Month.ToString().Length == 1 ? "0" + RequestDate.Month.ToString() : RequestDate.Month.ToString()) + "-" + (RequestDate.Day.ToString().Length == 1 ? "0" + RequestDate.Day.ToString() : RequestDate.Day.ToString());

                                    string sTime = RequestDate.ToString("HH:mm:ss");

                                    DateTime sourceDate = Convert.ToDateTime(sDt + " " + sTime);

                                    // TimeSpan.Days counts whole days only. Cancellation is
                                    // allowed 23 hours 59 minutes after acknowledgement (Days 0)
                                    // but refused at 24 hours 1 minute (Days 1). An
                                    // acknowledgement date in the future gives a negative span and
                                    // also allows cancellation.
                                    TimeSpan day = sourceDate - expDate;

                                    if (day.Days > 0) //24 hours check for E-INVOICE and EWAYBILL Cancel validations
                                    {
                                        if (blnVoucherIsSuspended == true)
                                        {
                                            // After one full day a suspended voucher can no longer
                                            // be cancelled; status 2 carries the reason to the
                                            // caller.
                                            return Json(new Result<int, string>(2, "IRN was generated before 24 hours."));
                                        }
                                        else
                                        {
                                            return Json(new Result<int, string>(1, ""));
                                        }
                                    }
                                    else //Valid [For Cancel] 
                                    {
                                        //Voucher is suspend?
                                        if (blnVoucherIsSuspended == true)
                                        {
                                            // The status is read again from the database before a
                                            // cancel request is built; any value other than 1 ends
                                            // with status 2 and no message.
                                            int iEInvStatus = objBLEInvoice.GetEInvoiceStatus(iCompanyId, iVoucherType, sVoucherNo, ref sErrorMsg);

                                            if (iEInvStatus == 1) //Generated
                                            {
                                                var oEInvoiceAPICall = new EInvoiceAPICall();

                                                // Each cancellation from this path sends the same
                                                // fixed reason code and remark; the IRN comes from
                                                // the stored generation record.
                                                CancelEInvoiceData objCancelEInvoiceData = new CancelEInvoiceData()
                                                {
                                                    Irn = oGenEInvoiceData.sEInvIRN,
                                                    CnlRsn = "2",
                                                    CnlRem = "Data Entry Mistake"
                                                };

                                                sIRNJson = Newtonsoft.Json.JsonConvert.SerializeObject(objCancelEInvoiceData);

                                                // When the voucher carries an EWaybillNo field, a
                                                // matching e-way bill cancel body is prepared as
                                                // well, also with a fixed reason code and remark.
                                                if (oData.Where(x => x.sFieldName == "EWaybillNo").ToList().Count > 0)
                                                {
                                                    string strEWBnumber = Convert.ToString(oData.Where(x => x.sFieldName == "EWaybillNo").ToList()[0].FieldValue);
                                                    CancelEWaybillData objEWBIRN = new CancelEWaybillData()
                                                    {
                                                        ewbNo = strEWBnumber,
                                                        cancelRsnCode = "3",
                                                        cancelRmrk = "Data Entry mistake"
                                                    };

                                                    strEWaybill = Newtonsoft.Json.JsonConvert.SerializeObject(objEWBIRN);
                                                }

                                                string strCDID = string.Empty;

                                                // The CDID comes from the session when present and
                                                // from the CDID lookup otherwise. An empty value
                                                // becomes 0; any other value must be numeric for
                                                // Convert.ToInt64.
                                                if (Session["CDID"] != null)
                                                {
                                                    strCDID = Session["CDID"].ToString();
                                                }
                                                else
                                                {
                                                    strCDID = objBLGen.GETFocus_CDID(bValreNix_Version);
                                                }

                                                long lCDID = string.IsNullOrEmpty(strCDID) ? 0 : Convert.ToInt64(strCDID);

                                                // The header identifies the caller id, company,
                                                // voucher and GSTIN, and sAPIaction labels the body
                                                // as a cancel request.
                                                oEInvoiceAPI.iFocusCDID = lCDID;
                                                oEInvoiceAPI.iVoucherType = iVoucherType;
                                                oEInvoiceAPI.sVoucherNo = sVoucherNo;
                                                oEInvoiceAPI.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId);
                                                oEInvoiceAPI.sGSTIN = objEInvDetails.sGSTIN;
                                                oEInvoiceAPI.sAPIaction = "CANCEL";

                                                oEInvoiceAPICall = new EInvoiceAPICall()
                                                {
                                                    sHeader = oEInvoiceAPI,
                                                    sBody = sIRNJson,
                                                    GenEInvData = oGenEInvoiceData
                                                };

                                                // The confirmation text mentions the e-way bill only
                                                // when an e-way bill cancel body was prepared.
                                                string msg = "e-Invoice will be cancelled on e-Invoice Portal.";

                                                if (!string.IsNullOrWhiteSpace(strEWaybill))
                                                {
                                                    msg = "e-Invoice and e-Waybill will be cancelled on respective portal.";
                                                }

                                                // No portal call is made here. Status 3 hands back
                                                // the prepared call, the e-way bill cancel JSON
                                                // (which may be empty) and the confirmation text for
                                                // the caller to act on.
                                                return Json(new Result2<int, int, EInvoiceAPICall, string, string>(3, 4, oEInvoiceAPICall, strEWaybill, msg) { }, JsonRequestBehavior.AllowGet);
                                            }
                                            else
                                            {
                                                return Json(new Result<int, string>(2, ""));
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //Voucher is suspend?
                                if (blnVoucherIsSuspended == true)
                                {
                                    // A suspended voucher with no generated IRN has nothing to
                                    // cancel and returns status 1. Past this point, a voucher
                                    // whose iAuth is not above 0 also returns status 1.
                                    return Json(new Result<int, string>(1, ""));
                                }
                            }
                            //Suspend validation
                            if (iAuth <= 0) //Don't Allow Unassigned Vouchers
                            {
                                //Unassigned Voucher - Not Allowed..!!
                                return Json(new Result<int, string>(1, ""));
                            }
                            //*** Get Body - IRN

                            if (ASKYN == 0)
                            {
                                // For an authorized voucher on a call with ASKYN 0, pre-checks run
                                // and the request stops with a question before the body is built;
                                // a call with ASKYN nonzero skips this block. It is skipped too
                                // when there are no voucher mapping rows, or when any row for this
                                // voucher type has e-way bill enabled.
                                PreferenceVM objPreferenceVM = new PreferenceVM();
                                List<VoucherMapping> lstVMessages = objPreferenceVM.GetVoucherMappingData(iCompanyId, 0, false, ref sErrorMsg);
                                if (lstVMessages.Count > 0)
                                {
                                    bool IsEWaybill = false;
                                    var lstEWaybillVoucher = lstVMessages.Where(x => x.iVoucherType == iVoucherType).ToList();

                                    foreach (var oVoucher in lstEWaybillVoucher)
                                    {
                                        if (oVoucher.bEWaybill)
                                        {
                                            // IsEWaybill ends true if any mapping row for this
                                            // voucher type has bEWaybill set; it is never reset to
                                            // false inside the loop.
                                            IsEWaybill = oVoucher.bEWaybill;
                                        }
                                    }

                                    if (!IsEWaybill)
                                    {
                                        bool IsNillNonGST = false;
                                        int iHeaderId = 0;

                                        // iVType 5 and 6 ask GetNilNonGSTExempt for its
                                        // nil/non-GST variant of the check.
                                        if (iVType == 5 || iVType == 6)
                                        {
                                            IsNillNonGST = true;
                                        }
                                        // A type 3 voucher whose transaction category is B2CS or
                                        // B2CL gets status 1 before the question is asked; a
                                        // header id of 0 skips this check.
                                        if (iVType == 3) //CreditNote
                                        {
                                            //Customer - B2CL,B2CS - Validation
                                            iHeaderId = objBLGen.GetHeaderId(iCompanyId, iVoucherType, sVoucherNo);
                                            if (iHeaderId > 0)
                                            {
                                                string strTransCategory = objBLEInvoice.GetTransCategory(iCompanyId, iHeaderId, iVoucherType);
                                                if (strTransCategory == "B2CS" || strTransCategory == "B2CL")
                                                {
                                                    return Json(new Result<int, string>(1, ""));
                                                }
                                            }
                                        }

                                        bool bIsAnyNill = false;
                                        bool bIsAnyWithNill = false;

                                        sErrorMsg = string.Empty;
                                        var lstHSN = objBLEInvoice.GetNilNonGSTExempt(iCompanyId, IsNillNonGST, iVoucherType, sVoucherNo, ref sErrorMsg);

                                        if (lstHSN.Count > 0)
                                        {
                                            // Counts lines whose product category is Exempted, Nil
                                            // or NonGST. With 4 lines and 1 such line, both flags
                                            // are set and the mixing error is returned. With 4 of
                                            // 4, only bIsAnyNill is set and status 1 is returned.
                                            // With 0 of 4, the question is asked.
                                            int iHSNs = lstHSN.Where(x => x == (int)ProductGSTCategory.Exempted || x == (int)ProductGSTCategory.Nil || x == (int)ProductGSTCategory.NonGST).Count();

                                            if (iHSNs > 0)
                                            {
                                                bIsAnyNill = true;

                                                if (iHSNs != lstHSN.Count)
                                                {
                                                    bIsAnyWithNill = true;
                                                }
                                            }
                                        }

                                        if (bIsAnyWithNill)
                                        {
                                            return Json(new Result<int, string>(0, "Do not include exempted, nil, non-gst products along with taxable products in same invoice."));
                                        }

                                        // An invoice made up only of exempt, nil or non-GST lines
                                        // needs no IRN and returns status 1.
                                        if (bIsAnyNill && !bIsAnyWithNill)
                                        {
                                            return Json(new Result<int, string>(1, ""));
                                        }

                                        // Status 5 carries the question to the caller; nothing has
                                        // been generated or stored yet.
                                        return Json(new Result<int, string>(5, "Do you want to generate e-Invoice IRN?"));
                                    }
                                }
                            }

                            // Both are set in the category step below; sCNDNReason stays empty for
                            // iVType 5 and 6.
                            bool IsDebitCreditNote = false;
                            string sCNDNReason = string.Empty;

                            List<EInvoiceCNDNDtls> lsteInvCNDNDtls = new List<EInvoiceCNDNDtls>();
                            // Loads the invoice body rows for this voucher. A null or empty result
                            // means the e-invoice view is missing and ends with a remap message.
                            // On the generation path iStatus is later overwritten by the portal
                            // response.
                            List<EInvoiceData> GetIRNBody = objBLEInvoice.GetEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref iStatus, ref sErrorMsg);

                            if (GetIRNBody != null)
                            {
                                if (GetIRNBody.Count > 0)
                                {
                                    #region To Get MetaData

                                    //Type of Invoice: { 1 : { "e-Invoice Without eWay Bill" ,{ 2 : { "Both eWay Bill and e-Invoice" } }
                                    int InvoiceOnly = 1;


                                    bool IsEWBByTransaction = false;

                                    #region Credit(Sales Return)/Debit(Sales Return)
                                    // iVType 5 and 6 are treated as credit/debit notes: their
                                    // supply type and reverse-charge flag come from the note data,
                                    // not from the invoice rows.
                                    if (iVType == 5 || iVType == 6)
                                    {
                                        IsDebitCreditNote = true;

                                        sErrorMsg = string.Empty;
                                        bool bReportUOM_IgnorePortUOM = false;

                                        // The call sets bReportUOM_IgnorePortUOM. An empty table
                                        // with that flag set is logged and returns status 1; an
                                        // empty table without it continues with no note details. A
                                        // null table returns status 1.
                                        DataTable dt = objBLEInvoice.GetCreditDebitNoteData(iCompanyId, iVoucherType, sVoucherNo, objPref.bReportUOM, ref bReportUOM_IgnorePortUOM, ref sErrorMsg);

                                        if (dt != null)
                                        {
                                            if (dt.Rows.Count > 0)
                                            {
                                                lsteInvCNDNDtls = objBLGen.ConvertToList<EInvoiceCNDNDtls>(dt);
                                            }
                                            else
                                            {
                                                if (bReportUOM_IgnorePortUOM)
                                                {
                                                    FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice :  Body Item field not created.");
                                                    return Json(new Result<int, string>(1, ""));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice : Credit/Debit Note data empty.");
                                            return Json(new Result<int, string>(1, ""));
                                        }
                                    }
                                    #endregion

                                    // Collects supply type, reverse charge, document type,
                                    // EcmGstin and dispatch type for GenerateEInvoiceJSON; any
                                    // field not set below keeps its default.
                                    EInvoiceTranDtls objeInvTranDtls = new EInvoiceTranDtls();

                                    // For notes the first note row decides. B2CS or B2CL exits
                                    // with status 1, EXPWP or EXPWOP marks the export type, and
                                    // the row's category and reverse-charge flag become SupTyp and
                                    // RegRev. With no note rows SupTyp and RegRev stay unset.
                                    if (IsDebitCreditNote)
                                    {
                                        if (lsteInvCNDNDtls.Count > 0)
                                        {
                                            var strTransCategory = lsteInvCNDNDtls[0].NoteSupplyType;
                                            if (strTransCategory == "B2CS" || strTransCategory == "B2CL")
                                            {
                                                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice : e-Invoice not generated for B2CS and B2CL.");
                                                return Json(new Result<int, string>(1, ""));
                                            }

                                            if (strTransCategory == "EXPWP" || strTransCategory == "EXPWOP")
                                            {
                                                isExportType = true;
                                            }

                                            objeInvTranDtls.SupTyp = strTransCategory;
                                            objeInvTranDtls.RegRev = lsteInvCNDNDtls[0].ReverseCharge;
                                        }
                                    }
                                    else if (iVType == 3)
                                    {
                                        // For iVType 3 the transaction category of the first body
                                        // row's header is used the same way. Reverse charge is Y
                                        // when any row has an RCM product, and the mapping reason
                                        // becomes CNDNSales.
                                        string strTransCategory = objBLEInvoice.GetTransCategory(iCompanyId, GetIRNBody[0].HeaderId, iVoucherType);

                                        if (strTransCategory == "B2CS" || strTransCategory == "B2CL")
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice : e-Invoice not generated for B2CS and B2CL.");
                                            return Json(new Result<int, string>(1, ""));
                                        }
                                        if (strTransCategory == "EXPWP" || strTransCategory == "EXPWOP")
                                        {
                                            isExportType = true;
                                        }
                                        objeInvTranDtls.SupTyp = strTransCategory;


                                        if (GetIRNBody.Where(x => x.iProductCategory == (int)(ProductGSTCategory.RCM)).Count() > 0)
                                        {
                                            objeInvTranDtls.RegRev = "Y";
                                        }
                                        else
                                        {
                                            objeInvTranDtls.RegRev = "N";
                                        }

                                        sCNDNReason = "CNDNSales";
                                    }
                                    else
                                    {
                                        // For other vouchers the first body row's TransCategory
                                        // may be rewritten. The lite version maps taxpayer types
                                        // as in the business-type step. The full version turns B2B
                                        // or EXP for SEZ or Deemed taxpayers, and B2B with a
                                        // DEEMED export type, into EXP.
                                        if (bValreNix_Version == true)
                                        {
                                            if (GetIRNBody[0].TypeofTaxpayers == (int)TaxPayerType.Exempted)
                                            {
                                                GetIRNBody[0].TransCategory = "B2C";
                                            }
                                            else if (GetIRNBody[0].TypeofTaxpayers == (int)TaxPayerType.SEZSupplier || GetIRNBody[0].TypeofTaxpayers == (int)TaxPayerType.SEZDeveloper || GetIRNBody[0].TypeofTaxpayers == (int)TaxPayerType.Deemed)
                                            {
                                                GetIRNBody[0].TransCategory = "EXP";
                                            }
                                        }
                                        else
                                        {
                                            if ((GetIRNBody[0].TransCategory == "B2B" || GetIRNBody[0].TransCategory == "EXP") && (GetIRNBody[0].TypeofTaxpayers == (int)TaxPayerType.SEZSupplier || GetIRNBody[0].TypeofTaxpayers == (int)TaxPayerType.SEZDeveloper || GetIRNBody[0].TypeofTaxpayers == (int)TaxPayerType.Deemed)
                                                || (GetIRNBody[0].TransCategory == "B2B" && GetIRNBody[0].ExportType == (int)ExportType.DEEMED))
                                            {
                                                GetIRNBody[0].TransCategory = "EXP";
                                            }
                                        }

                                        // The B2C/IMP exit is repeated here on the body data, and
                                        // it also applies when the voucher type was not in the
                                        // e-invoice voucher list.
                                        if (GetIRNBody[0].TransCategory == "B2C" || GetIRNBody[0].TransCategory == "IMP")
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice : e-Invoice not generated for B2C/IMP.");
                                            return Json(new Result<int, string>(1, ""));
                                        }

                                        // EXP rows get their supply type from the export type:
                                        // direct export with or without payment gives EXPWP or
                                        // EXPWOP, SEZ with or without payment gives SEZWP or
                                        // SEZWOP, and deemed gives DEXP. Any other export type
                                        // leaves SupTyp unset. sCNDNReason picks the field mapping
                                        // used for the vehicle number below.
                                        if (GetIRNBody[0].TransCategory == "EXP")
                                        {
                                            if (GetIRNBody[0].ExportType == (int)ExportType.DIRECTWPAYMENT)
                                            {
                                                objeInvTranDtls.SupTyp = "EXPWP";
                                            }
                                            else if (GetIRNBody[0].ExportType == (int)ExportType.DIRECTWOPAYMENT)
                                            {
                                                objeInvTranDtls.SupTyp = "EXPWOP";
                                            }
                                            else if (GetIRNBody[0].ExportType == (int)ExportType.SEZWITHPAYMENT)
                                            {
                                                objeInvTranDtls.SupTyp = "SEZWP";
                                            }
                                            else if (GetIRNBody[0].ExportType == (int)ExportType.SEZWITHOUTPAYMENT)
                                            {
                                                objeInvTranDtls.SupTyp = "SEZWOP";
                                            }
                                            else if (GetIRNBody[0].ExportType == (int)ExportType.DEEMED)
                                            {
                                                objeInvTranDtls.SupTyp = "DEXP";
                                            }

                                            sCNDNReason = "EXP";
                                        }
                                        else
                                        {
                                            objeInvTranDtls.SupTyp = "B2B";
                                            sCNDNReason = "B2B";
                                        }

                                        // Reverse charge is Y as soon as one body row has an RCM
                                        // product category, otherwise N.
                                        if (GetIRNBody.Where(x => x.iProductCategory == (int)(ProductGSTCategory.RCM)).Count() > 0)
                                        {
                                            objeInvTranDtls.RegRev = "Y";
                                        }
                                        else
                                        {
                                            objeInvTranDtls.RegRev = "N";
                                        }
                                    }

                                    // The document type follows iVType: 3 and 5 give CRN, 4 and 6
                                    // give DBN, and any other value, including 0 for a voucher
                                    // type not in the list, gives INV.
                                    if (iVType == 3 || iVType == 5)
                                    {
                                        objeInvTranDtls.DocTyp = "CRN";
                                    }
                                    else if (iVType == 4 || iVType == 6)
                                    {
                                        objeInvTranDtls.DocTyp = "DBN";
                                    }
                                    else
                                    {
                                        objeInvTranDtls.DocTyp = "INV";
                                    }

                                    List<EInvoicePreferencesData> lsteInvReferences = new List<EInvoicePreferencesData>();

                                    // Company-level e-invoice preference rows are read only
                                    // outside tag mode; an empty or null result is only logged and
                                    // passed on as it is. In tag mode the list stays empty.
                                    if (!TagFlag)
                                    {
                                        sErrorMsg = string.Empty;
                                        iStatus = 0;

                                        lsteInvReferences = objBLEInvoice.GetEInvoicePreferencesData(iCompanyId, ref iStatus, ref sErrorMsg);

                                        if (lsteInvReferences == null || !(lsteInvReferences.Count > 0))
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice :  E-Invoice Preferences view data not exists.");
                                        }

                                        // EcmGstin is filled only when the taxpayer type is 5,
                                        // taken from preferences here and from the tag entity in
                                        // tag mode; otherwise it is an empty string.
                                        if (objPref.iTypeofTaxPayer == 5)
                                        {
                                            objeInvTranDtls.EcmGstin = objPref.sGSTIN;
                                        }
                                        else
                                        {
                                            objeInvTranDtls.EcmGstin = "";
                                        }
                                    }
                                    else
                                    {
                                        string sGSTIN = string.Empty;
                                        decimal dAggregateTurnOverLFY = 0, dAggregateTurnOverAprJun = 0;

                                        int typeoftaxpayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(iCompanyId, objPref.iTag, iFATag, ref sGSTIN, ref sErrorMsg, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun);
                                        if (typeoftaxpayer == 5)
                                        {
                                            objeInvTranDtls.EcmGstin = sGSTIN;
                                        }
                                        else
                                        {
                                            objeInvTranDtls.EcmGstin = "";
                                        }
                                    }

                                    #region Dispatch Details
                                    // iTyp combines two settings: dispatch 0 with shipping 0 gives
                                    // 1, dispatch 0 with shipping set gives 3, dispatch set with
                                    // shipping 0 gives 2, and both set give 4.
                                    if (objEInvDetails.iDispatchDetails == 0)
                                    {
                                        if (objPref.iShippingDetails == 0)
                                        {
                                            objeInvTranDtls.iTyp = 1;
                                        }
                                        else
                                        {
                                            objeInvTranDtls.iTyp = 3;
                                        }
                                    }
                                    else
                                    {
                                        if (objPref.iShippingDetails == 0)
                                        {
                                            objeInvTranDtls.iTyp = 2;
                                        }
                                        else
                                        {
                                            objeInvTranDtls.iTyp = 4;
                                        }
                                    }
                                    #endregion

                                    // The transaction type defaults to 1 when the voucher has no
                                    // TransactionType field. A field that is present must be
                                    // numeric, and a value of 0 is rejected with status 0.
                                    int iTrans = 1;


                                    if (oData.Where(x => x.sFieldName == "TransactionType").ToList().Count > 0)
                                    {
                                        var stransaction = Convert.ToString(oData.Where(x => x.sFieldName == "TransactionType").ToList()[0].FieldValue);
                                        iTrans = Convert.ToInt32(stransaction);

                                        if (iTrans == 0)
                                        {
                                            return Json(new Result<int, string>(0, "Transaction Type field can not be empty."));
                                        }
                                    }

                                    // Stays empty unless the InvoiceOnly branch fills it. It is
                                    // passed to GenerateEInvoiceJSON and EInvoiceAPICall, and its
                                    // Distance is used on the print.
                                    EwbDtls objEwbDtls = new EwbDtls();

                                    // Transport fields are gathered and checked only when InvType
                                    // equals InvoiceOnly; otherwise objEwbDtls stays empty and
                                    // IsEWBByTransaction stays false.
                                    if (InvType == InvoiceOnly)
                                    {
                                        string sVehicleNoCol = "VehicleNo";

                                        // The vehicle number column defaults to VehicleNo, unless
                                        // the EWayBillVehicleNo parameter for this voucher type
                                        // and sCNDNReason maps a column that is not empty.
                                        List<GSTFieldsMapping> lsteInvReferencesMappFields = objBLPreferences.GetVoucherMappingDatabyVtBtEINVEWB(iCompanyId, iVoucherType, sCNDNReason, ref sErrorMsg);

                                        if (lsteInvReferencesMappFields.Count > 0)
                                        {
                                            var VehicleNoMapp = lsteInvReferencesMappFields.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList();
                                            if (VehicleNoMapp.Count > 0)
                                            {
                                                if (!string.IsNullOrEmpty(lsteInvReferencesMappFields.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn))
                                                {
                                                    sVehicleNoCol = lsteInvReferencesMappFields.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn;
                                                }
                                            }
                                        }

                                        #region Eway Bill
                                        IsEWBByTransaction = true;

                                        if (oData.Where(x => x.sFieldName == "TransId").ToList().Count > 0)
                                        {
                                            objEwbDtls.TransId = Convert.ToString(oData.Where(x => x.sFieldName == "TransId").ToList()[0].FieldValue);
                                        }
                                        if (oData.Where(x => x.sFieldName == "TransName").ToList().Count > 0)
                                        {
                                            objEwbDtls.TransName = Convert.ToString(oData.Where(x => x.sFieldName == "TransName").ToList()[0].FieldValue);
                                        }
                                        //Transport Mode            
                                        if (oData.Where(x => x.sFieldName == "TransMode").ToList().Count > 0)
                                        {
                                            objEwbDtls.TransMode = Convert.ToString(oData.Where(x => x.sFieldName == "TransMode").ToList()[0].FieldValue);
                                        }
                                        if (oData.Where(x => x.sFieldName == "ApproxKM").ToList().Count > 0)
                                        {
                                            // ApproxKM must convert to an integer; without that
                                            // field Distance keeps its default.
                                            objEwbDtls.Distance = Convert.ToInt32(oData.Where(x => x.sFieldName == "ApproxKM").ToList()[0].FieldValue);
                                        }
                                        if (oData.Where(x => x.sFieldName == "TransDocNo").ToList().Count > 0)
                                        {
                                            objEwbDtls.TransDocNo = Convert.ToString(oData.Where(x => x.sFieldName == "TransDocNo").ToList()[0].FieldValue);
                                        }
                                        if (oData.Where(x => x.sFieldName == "TransDate").ToList().Count > 0)
                                        {
                                            objEwbDtls.TransDocDt = Convert.ToString(oData.Where(x => x.sFieldName == "TransDate").ToList()[0].FieldValue);
                                        }
                                        if (oData.Where(x => x.sFieldName == sVehicleNoCol).ToList().Count > 0)
                                        {
                                            objEwbDtls.VehNo = Convert.ToString(oData.Where(x => x.sFieldName == sVehicleNoCol).ToList()[0].FieldValue);
                                        }

                                        // Missing items are gathered into one message: the
                                        // separator is ", " after an earlier item and a single
                                        // space otherwise. Empty TransMode with a negative
                                        // distance gives "Trans Mode, Approx KM"; a negative
                                        // distance alone gives " Approx KM".
                                        string sErrMsg = string.Empty, strSeperator = string.Empty;

                                        //Transport Mode
                                        if (string.IsNullOrWhiteSpace(objEwbDtls.TransMode))
                                        {
                                            sErrMsg = "Trans Mode";
                                        }
                                        //Approximate Distance
                                        if (objEwbDtls.Distance < 0)
                                        {
                                            strSeperator = sErrMsg != "" ? ", " : " ";
                                            sErrMsg = sErrMsg + strSeperator + "Approx KM";
                                        }

                                        // The mode checks run only when TransMode parses as an
                                        // integer. Values up to 1, and 5, need a vehicle number or
                                        // a transporter id; 6 needs a vehicle number; any other
                                        // value needs a transport document number.
                                        int iTransportMode = 0;

                                        //Check Not Empty
                                        if (int.TryParse(objEwbDtls.TransMode, out iTransportMode))
                                        {
                                            if (iTransportMode <= 1 || iTransportMode == 5 || iTransportMode == 6)
                                            {
                                                if (iTransportMode == 6)
                                                {
                                                    //Validation Vehicle No
                                                    if (string.IsNullOrWhiteSpace(objEwbDtls.VehNo))
                                                    {
                                                        strSeperator = sErrMsg != "" ? ", " : " ";
                                                        sErrMsg = sErrMsg + strSeperator + "Vehicle No";
                                                    }
                                                }
                                                else
                                                {
                                                    //For Road - Validation Vehicle No (OR) Trans Id
                                                    if (string.IsNullOrWhiteSpace(objEwbDtls.VehNo))
                                                    {
                                                        if (string.IsNullOrWhiteSpace(objEwbDtls.TransId))
                                                        {
                                                            strSeperator = sErrMsg != "" ? ", " : " ";
                                                            sErrMsg = sErrMsg + strSeperator + "Vehicle No/Trans Id";
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                //For Rail, Air, Ship - Validation Trans DocNo
                                                if (string.IsNullOrWhiteSpace(objEwbDtls.TransDocNo))
                                                {
                                                    strSeperator = sErrMsg != "" ? ", " : " ";
                                                    sErrMsg = sErrMsg + strSeperator + "Trans DocNo";
                                                }
                                            }
                                        }

                                        // Any gathered item stops the request with status 0, for
                                        // example "Trans Mode, Approx KM field(s) can not be
                                        // empty. ".
                                        if (!string.IsNullOrWhiteSpace(sErrMsg))
                                        {
                                            sErrMsg = sErrMsg + " field(s) can not be empty. ";
                                            return Json(new Result<int, string>(0, sErrMsg));
                                        }

                                        #endregion
                                    }
                                    #region Port Code
                                    // For InvoiceOnly requests, an export with supply type EXPWP
                                    // or EXPWOP needs the first body row's port code, and that
                                    // code, trimmed, must exist for the company.
                                    if (InvType == InvoiceOnly)
                                    {
                                        string strPortCode = GetIRNBody[0].ExportPort;

                                        if ((isExportType) && (objeInvTranDtls.SupTyp == "EXPWP" || objeInvTranDtls.SupTyp == "EXPWOP"))
                                        {
                                            if (string.IsNullOrWhiteSpace(strPortCode))
                                            {
                                                return Json(new Result<int, string>(0, "\'Port Code\' is required to generate \'Both\' EWB and IRN. Select \'EInvoice\' to generate IRN without EWB.You can generate EWB later for this document."));
                                            }
                                            else if (!objBLGen.IsPortCodeExists(iCompanyId, strPortCode.Trim()))
                                            {
                                                return Json(new Result<int, string>(0, "Port Code(" + strPortCode.Trim() + ") not exists."));
                                            }
                                        }
                                    }
                                    #endregion
                                    // The body JSON is built from everything gathered above. An
                                    // empty result returns status 0 with the builder's message, or
                                    // with a generic message when the builder gave none.
                                    sErrorMsg = string.Empty;

                                    //Generate JSON
                                    sIRNJson = objBLEInvoice.GenerateEInvoiceJSON(iCompanyId, objPref, objGSTEInvoice, TagFlag, objPref.iTag, objeInvTranDtls, GetIRNBody, lsteInvReferences, IsEWBByTransaction, objEwbDtls, isExportType, iTrans, IsDebitCreditNote, lsteInvCNDNDtls, ref sErrorMsg);

                                    if (string.IsNullOrWhiteSpace(sIRNJson))
                                    {
                                        if (!string.IsNullOrWhiteSpace(sErrorMsg))
                                        {
                                            return Json(new Result<int, string>(0, sErrorMsg));
                                        }
                                        else
                                        {
                                            return Json(new Result<int, string>(0, "Error in GenerateEInvoiceJSON"));
                                        }
                                    }
                                    string sSchemapath = string.Empty;
                                    eInvoice_Data eInvoice_Data = new eInvoice_Data();

                                    // The body is parsed back into the eInvoice_Data model with
                                    // JavaScriptSerializer, so the schema validator can check it
                                    // and the preview can read ValDtls.
                                    JavaScriptSerializer js = new JavaScriptSerializer();

                                    eInvoice_Data = js.Deserialize<eInvoice_Data>(sIRNJson);

                                    SchemaValidator objSchemaValidator = new SchemaValidator();

                                    sErrorMsg = string.Empty;

                                    SchemaResponse objSchemaResp = objSchemaValidator.ValidateEInvoiceSchema(eInvoice_Data, ref sErrorMsg);

                                    // A schema failure returns status 4 with the validator's log
                                    // file path, which is filled only when running under an
                                    // ASP.NET app domain; the validator's error text is written to
                                    // the log file.
                                    if (objSchemaResp.result == false)
                                    {
                                        if (HttpRuntime.AppDomainAppId != null)
                                        {
                                            sSchemapath = objSchemaResp.logfilepath;
                                        }

                                        if (!string.IsNullOrEmpty(sErrorMsg))
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice : Validate EInvoice Schema Error : " + sErrorMsg);
                                        }

                                        return Json(new Result3<int, string>(4, sSchemapath) { }, JsonRequestBehavior.AllowGet);
                                    }

                                    // Preview 0 stops here with status 6 and the value-details
                                    // preview text; only a request with Preview nonzero goes on to
                                    // the portal.
                                    if (Preview == 0)
                                    {
                                        sObserveMsg = GenerateEinvoicePreview(IsDebitCreditNote, eInvoice_Data.ValDtls);
                                        return Json(new Result1<int, string>(6, sObserveMsg) { }, JsonRequestBehavior.AllowGet);
                                    }

                                    // The CDID is resolved again as in the cancel path: session
                                    // first, then the lookup, with an empty value meaning 0.
                                    string strCDID1 = string.Empty;

                                    if (Session["CDID"] != null)
                                    {
                                        strCDID1 = Session["CDID"].ToString();
                                    }
                                    else
                                    {
                                        strCDID1 = objBLGen.GETFocus_CDID(bValreNix_Version);
                                    }

                                    long lCDID1 = string.IsNullOrEmpty(strCDID1) ? 0 : Convert.ToInt64(strCDID1);
                                    
                                    // A new header for generation. Unlike the cancel header, it
                                    // carries the user name and password, which may have been
                                    // replaced by entity credentials above, and the INVOICE
                                    // action.
                                    oEInvoiceAPI = new EInvoiceAPI();

                                    oEInvoiceAPI.iFocusCDID = lCDID1;
                                    oEInvoiceAPI.iVoucherType = iVoucherType;
                                    oEInvoiceAPI.sVoucherNo = sVoucherNo;
                                    oEInvoiceAPI.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId);
                                    oEInvoiceAPI.sUserName = objEInvDetails.sUserName;
                                    oEInvoiceAPI.sPassword = objEInvDetails.sPassword;
                                    oEInvoiceAPI.sGSTIN = objEInvDetails.sGSTIN;

                                    
                                    
                                    oEInvoiceAPI.sAPIaction = "INVOICE";

                                    #region GSTIN Blacklist Validation
                                    // For InvoiceOnly requests, a GSTIN that is not blank and
                                    // passes IsValidGSTIN is looked up, and a block status of B
                                    // stops with status 0. A failed lookup, null details or an
                                    // invalid GSTIN do not stop generation.
                                    if(InvType == InvoiceOnly)
                                    {
                                        Focus.GSTN.API.Models.EWayBill.eInvGetGSTINDetails objGSTINDetails = new Focus.GSTN.API.Models.EWayBill.eInvGetGSTINDetails();
                                        sErrorMsg = string.Empty;
                                        List<IDName> lstGSTINEInv = new List<IDName>();

                                        if(!string.IsNullOrWhiteSpace(oEInvoiceAPI.sGSTIN))
                                        {
                                            if (objBL.IsValidGSTIN(oEInvoiceAPI.sGSTIN.Trim()))
                                            {
                                                lstGSTINEInv.Add(new IDName() { ID = 1, Name = oEInvoiceAPI.sGSTIN});
                                            }
                                        }

                                        if (lstGSTINEInv.Count > 0)
                                        {
                                            var sRespResult = objBLEInvoice.EInvoiceGSTINAPI(oEInvoiceAPI, lstGSTINEInv[0].Name, ref objGSTINDetails, ref sErrorMsg);

                                            if (sRespResult)
                                            {

                                                if (objGSTINDetails != null)
                                                {
                                                    if (Convert.ToString(objGSTINDetails.BlkStatus) == "B")
                                                    {
                                                        return Json(new Result<int, string>(0, "EWayBill will not be generated for blocked User -" + lstGSTINEInv[0].Name));
                                                    }
                                                }
                                            }

                                        }
                                    }
                                    #endregion

                                    var oEInvoicejson = new EInvoiceAPICall();

                                    oEInvoicejson = new EInvoiceAPICall()
                                    {
                                        sHeader = oEInvoiceAPI,
                                        sBody = sIRNJson,
                                        GenEInvData = oGenEInvoiceData
                                    };


                                    // The header, the body and the stored generation record are
                                    // serialized together and sent through EInvoiceAPICall with 1
                                    // as the second argument; the response's status_from is kept
                                    // in the session.
                                    var strEInvjson = Newtonsoft.Json.JsonConvert.SerializeObject(oEInvoicejson);


                                    //E-INV-EWB IRN GENERATE PART
                                    EInvoiceAPICallResponse oEInvoiceAPICallResponse = EInvoiceAPICall(iCompanyId, 1, strEInvjson, InvType, objEwbDtls, null);


                                    Session["status_from"] = oEInvoiceAPICallResponse.status_from;


                                    // The stopwatch stops after the portal call, and the elapsed
                                    // time is logged per company as
                                    // hours:minutes:seconds.milliseconds, so 1.234 seconds appears
                                    // as 00:00:01.234.
                                    stopwatch.Stop();

                                    TimeSpan ts = stopwatch.Elapsed;

                                    var strLog = string.Format("API execution time for E-INVOICE Portal [" + iVoucherType + " : " + sVoucherNo + "] is {0:00}:{1:00}:{2:00}.{3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);

                                    WriteLogFile(strLog, iCompanyId);

                                    // The response status becomes the final status. With 0 the
                                    // response message is kept as error text; with any other value
                                    // it is kept as the success message.
                                    iStatus = oEInvoiceAPICallResponse.iStatus;

                                    if (iStatus == 0) //Error
                                    {
                                        sErrorMsg = oEInvoiceAPICallResponse.message;
                                    }
                                    else //Success
                                    {
                                        Msg = oEInvoiceAPICallResponse.message;

                                        string IRN = oEInvoiceAPICallResponse.Irn;

                                        // AckNo and AckDt from the response are reused on the
                                        // e-way bill print.
                                        var oAPIResp = oEInvoiceAPICallResponse.EInvoiceAPIResponse;

                                        string AckNo = oAPIResp.AckNo;
                                        string AckDt = oAPIResp.AckDt;
                                        // The preview text is built again after success so that
                                        // Session["ValDtlsGrid"] shows the submitted values.
                                        sObserveMsg = GenerateEinvoicePreview(IsDebitCreditNote, eInvoice_Data.ValDtls);
                                        // When JSON attachment is on and an IRN came back, the
                                        // signed response fields are gathered into a
                                        // VerifySignedInvoice and serialized with indentation; the
                                        // name combines AckNo with today's day, month and year
                                        // digits.
                                        if (objEInvDetails.bAttachJson)
                                        {
                                            if (GetIRNBody.Count > 0 && !string.IsNullOrWhiteSpace(IRN))
                                            {
                                                string signedinvoicefilename = "AckNo_" + AckNo + "_" + DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "").Replace("-", "") + ".json";
                                                VerifySignedInvoice objVerifySignedInvoice = new VerifySignedInvoice();
                                                objVerifySignedInvoice.AckNo = oAPIResp.AckNo;
                                                objVerifySignedInvoice.AckDt = oAPIResp.AckDt;
                                                objVerifySignedInvoice.Irn = oAPIResp.Irn;
                                                objVerifySignedInvoice.SignedInvoice = oAPIResp.SignedInvoice;
                                                objVerifySignedInvoice.SignedQRCode = oAPIResp.SignedQRCode;
                                                objVerifySignedInvoice.Status = oAPIResp.Status;
                                                objVerifySignedInvoice.EwbNo = oAPIResp.EwbNo;
                                                objVerifySignedInvoice.EwbDt = oAPIResp.EwbDt;
                                                objVerifySignedInvoice.EwbValidTill = oAPIResp.EwbValidTill;
                                                string strsignedinvoicejson = JsonConvert.SerializeObject(objVerifySignedInvoice, Newtonsoft.Json.Formatting.Indented);
                                            }
                                        }

                                        //E-Waybill-Print
                                        if (oEInvoiceAPICallResponse.bEWayBill && oEInvoiceAPICallResponse.EWBResponse != null)
                                        {

                                            // A print is built only when the response reports an
                                            // e-way bill with details, GenerateEWBJson returns
                                            // text that is not blank and does not contain ".log",
                                            // and the response has an EwbNo.
                                            PrintEWB objEWBPrint = new PrintEWB();

                                            EWBResponse objEInvEWBResp = oEInvoiceAPICallResponse.EWBResponse;

                                            // Lookup tables for the printed reason and mode. The
                                            // subSupplyType in the e-way bill JSON must match an
                                            // entry here, because the first match is read
                                            // directly.
                                            List<IDName> lstSubDesc = new List<IDName>();

                                            lstSubDesc.Add(new IDName() { ID = 1, Name = "Supply" });
                                            lstSubDesc.Add(new IDName() { ID = 2, Name = "Import" });
                                            lstSubDesc.Add(new IDName() { ID = 3, Name = "Export" });
                                            lstSubDesc.Add(new IDName() { ID = 4, Name = "Job Work" });
                                            lstSubDesc.Add(new IDName() { ID = 5, Name = "For Own Use" });
                                            lstSubDesc.Add(new IDName() { ID = 6, Name = "Job work Returns" });
                                            lstSubDesc.Add(new IDName() { ID = 7, Name = "Sales Return" });
                                            lstSubDesc.Add(new IDName() { ID = 8, Name = "Others" });
                                            lstSubDesc.Add(new IDName() { ID = 9, Name = "SKD/CKD/Lots" });
                                            lstSubDesc.Add(new IDName() { ID = 10, Name = "Line Sales" });
                                            lstSubDesc.Add(new IDName() { ID = 11, Name = "Recipient  Not Known" });
                                            lstSubDesc.Add(new IDName() { ID = 12, Name = "Exhibition or Fairs" });

                                            List<IDName> lstTransMode = new List<IDName>();

                                            lstTransMode.Add(new IDName() { ID = 1, Name = "Road" });
                                            lstTransMode.Add(new IDName() { ID = 2, Name = "\tRail" });
                                            lstTransMode.Add(new IDName() { ID = 3, Name = "\tAir" });
                                            lstTransMode.Add(new IDName() { ID = 4, Name = "\tShip" });
                                            lstTransMode.Add(new IDName() { ID = 5, Name = "\tinTransit" });

                                            string strGenBy = string.Empty, strVehNo = string.Empty;
                                            // Builds the e-way bill JSON again for this voucher
                                            // from the parsed account and sub-ledger ids; strGenBy
                                            // and strVehNo are filled through ref.
                                            string strGenEWBJson = GenerateEWBJson(iCompanyId, false, iVoucherType, sVoucherNo, iAccountID, iSubLedgerID, true, true, ref strGenBy, ref strVehNo);

                                            if (!string.IsNullOrWhiteSpace(strGenEWBJson) && strGenEWBJson.Contains(".log") == false)
                                            {
                                                // JObject.Parse needs valid JSON, and each key read
                                                // below with ToString must be present in it.
                                                JObject EWBJSON = JObject.Parse(strGenEWBJson);
                                                if (objEInvEWBResp.EwbNo != null && objEInvEWBResp.EwbNo != "")
                                                {
                                                    // The count returned here decides the "more codes"
                                                    // suffix of the printed HSN code.
                                                    sErrorMsg = string.Empty; int iHSNCounts = objBLEInvoice.GetEINVEWBHSNCount(iCompanyId, objPref, iVoucherType, sVoucherNo, ref sErrorMsg);

                                                    objEWBPrint.EWay_Bill_no = Convert.ToString(objEInvEWBResp.EwbNo);

                                                    objEWBPrint.EWay_Bill_Date = objEInvEWBResp.EwbDt;

                                                    objEWBPrint.IRNNumber = IRN;

                                                    objEWBPrint.AckNo = AckNo;
                                                    objEWBPrint.AckDt = AckDt;
                                                    // When the response has no distance, the distance
                                                    // entered on the voucher is used instead.
                                                    if (string.IsNullOrWhiteSpace(objEInvEWBResp.Distance))
                                                    {
                                                        objEInvEWBResp.Distance = Convert.ToString(objEwbDtls.Distance);
                                                    }

                                                    // With a transport mode set, Valid_From shows the
                                                    // e-way bill date with the distance in brackets;
                                                    // without one it states that Part B is missing and
                                                    // uses transDistance from the JSON.
                                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(EWBJSON["transMode"])))
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(objEInvEWBResp.Distance))
                                                        {
                                                            objEWBPrint.Valid_From = objEInvEWBResp.EwbDt + "[" + objEInvEWBResp.Distance + "Kms]";
                                                        }
                                                        else
                                                        {
                                                            objEWBPrint.Valid_From = objEInvEWBResp.EwbDt;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        objEWBPrint.Valid_From = " Not valid for Movement as Part B is not entered [" + Convert.ToString(EWBJSON["transDistance"]) + "Kms]";
                                                    }

                                                    objEWBPrint.Entered_Date = objEInvEWBResp.EwbDt;

                                                    if (!string.IsNullOrEmpty(objEInvEWBResp.EwbValidTill))
                                                    {
                                                        objEWBPrint.Valid_To = objEInvEWBResp.EwbValidTill;
                                                    }
                                                    //URD,REGISTERED TRADER
                                                    objEWBPrint.Generated_By = strGenBy.ToString() + "," + EWBJSON["fromTrdName"];

                                                    // Generated_By is strGenBy followed by the sender
                                                    // trade name, and the same text is printed on the
                                                    // supplier GSTIN line.
                                                    objEWBPrint.GSTIN_of_Supplier = objEWBPrint.Generated_By;

                                                    // For transaction types 3 and 4 the dispatch state
                                                    // comes from actFromStateCode instead of
                                                    // fromStateCode. A state name that contains a dash
                                                    // is cut to its second dash-separated part in upper
                                                    // case, so "aa-bb" becomes "BB".
                                                    string fromState = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["fromStateCode"]));
                                                    if (Convert.ToInt32(EWBJSON["transactionType"]) == 3 || Convert.ToInt32(EWBJSON["transactionType"]) == 4)
                                                    {
                                                        fromState = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["actFromStateCode"]));
                                                    }

                                                    if (!string.IsNullOrEmpty(fromState))
                                                    {
                                                        if (fromState.IndexOf("-") > -1)
                                                        {
                                                            string[] strSplit = fromState.Split(new string[] { "-" }, StringSplitOptions.None);
                                                            fromState = strSplit[1].ToUpper();
                                                        }
                                                    }

                                                    // The printed delivery state comes from
                                                    // actToStateCode and is cut at the dash in the same
                                                    // way as the dispatch state.
                                                    string toState = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["toStateCode"]));

                                                    if (Convert.ToInt32(EWBJSON["transactionType"]) == 2 || Convert.ToInt32(EWBJSON["transactionType"]) == 4)
                                                    {
                                                        toState = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["actToStateCode"]));
                                                    }
                                                    else
                                                    {
                                                        toState = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["actToStateCode"]));
                                                    }

                                                    if (!string.IsNullOrEmpty(toState))
                                                    {
                                                        if (toState.IndexOf("-") > -1)
                                                        {
                                                            string[] strSplit = toState.Split(new string[] { "-" }, StringSplitOptions.None);
                                                            toState = strSplit[1].ToUpper();
                                                        }
                                                    }

                                                    objEWBPrint.FromPlace = EWBJSON["fromPlace"].ToString();

                                                    objEWBPrint.Place_of_Dispatch = EWBJSON["fromPlace"].ToString() + "," + fromState + "-" + EWBJSON["fromPincode"].ToString();

                                                    objEWBPrint.GSTIN_of_Recipient = EWBJSON["toGstin"].ToString() + "," + EWBJSON["toTrdName"];

                                                    objEWBPrint.Place_of_Delivery = EWBJSON["toPlace"].ToString() + "," + toState + "-" + EWBJSON["toPincode"].ToString();

                                                    objEWBPrint.Document_No = EWBJSON["docNo"].ToString();

                                                    objEWBPrint.Document_Date = EWBJSON["docDate"].ToString();

                                                    // Transaction types 1 to 4 map to Regular, Bill
                                                    // To-Ship To, Bill From-Ship From and Combination of
                                                    // 2 and 3; any other value prints as empty.
                                                    objEWBPrint.Transaction_Type = Convert.ToInt32(EWBJSON["transactionType"]) == 1 ? "Regular" : Convert.ToInt32(EWBJSON["transactionType"]) == 2 ? "Bill To-Ship To" : Convert.ToInt32(EWBJSON["transactionType"]) == 3 ? "Bill From-Ship From" : Convert.ToInt32(EWBJSON["transactionType"]) == 4 ? "Combination of 2 and 3" : "";

                                                    objEWBPrint.Value_of_Goods = string.Format("{0:0.00}", EWBJSON["totInvValue"].ToString());

                                                    // The reason starts with Outward or Inward from
                                                    // supplyType, then the sub-supply name. For
                                                    // subSupplyType 8 with a description, the
                                                    // description is added, as in "Outward - Others -
                                                    // text"; otherwise type 1 gives "Outward - Supply".
                                                    if (Convert.ToInt32(EWBJSON["subSupplyType"]) == 8 && !string.IsNullOrWhiteSpace(Convert.ToString(EWBJSON["subSupplyDesc"])))
                                                    {
                                                        objEWBPrint.Reason_for_Transportation = (Convert.ToString(EWBJSON["supplyType"]) == "O" ? "Outward" : Convert.ToString(EWBJSON["supplyType"]) == "I" ? "Inward" : "") + " - " + lstSubDesc.Where(x => x.ID == Convert.ToInt32(EWBJSON["subSupplyType"])).ToList()[0].Name + " - " + Convert.ToString(EWBJSON["subSupplyDesc"]);
                                                    }
                                                    else
                                                    {
                                                        objEWBPrint.Reason_for_Transportation = (Convert.ToString(EWBJSON["supplyType"]) == "O" ? "Outward" : Convert.ToString(EWBJSON["supplyType"]) == "I" ? "Inward" : "") + " - " + lstSubDesc.Where(x => x.ID == Convert.ToInt32(EWBJSON["subSupplyType"])).ToList()[0].Name;
                                                    }

                                                    objEWBPrint.Entered_By = strGenBy.ToString();

                                                    // The vehicle number and the transport document are
                                                    // joined with " & ": vehicle only, document and date
                                                    // only, or vehicle, document and date.
                                                    string strvehicle = string.Empty;

                                                    if (!string.IsNullOrWhiteSpace((Convert.ToString(EWBJSON["vehicleNo"]))))
                                                    {
                                                        strvehicle = Convert.ToString(EWBJSON["vehicleNo"]);
                                                    }

                                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(EWBJSON["transDocNo"])))
                                                    {
                                                        strvehicle = string.IsNullOrWhiteSpace(strvehicle) ? Convert.ToString(EWBJSON["transDocNo"]) + " & " + Convert.ToString(EWBJSON["transDocDate"]) : strvehicle + " & " + Convert.ToString(EWBJSON["transDocNo"]) + " & " + Convert.ToString(EWBJSON["transDocDate"]);
                                                    }

                                                    objEWBPrint.Veh_No_or_Transdoc_No = strvehicle;

                                                    // Items are sorted by taxable amount, highest first,
                                                    // so the printed HSN is the largest item's code,
                                                    // with a leading 0 when it is shorter than 4
                                                    // characters. With iHSNCounts 3 and code "996" the
                                                    // print shows "0996 - ( + 2)"; with iHSNCounts 1 and
                                                    // two items it shows "0996 - ( + 1)".
                                                    List<HSNCode> lstItms = EWBJSON["itemList"].ToObject<List<HSNCode>>();

                                                    lstItms = lstItms.OrderByDescending(x => x.taxableAmount).ToList();
                                                    string sHSNCode = lstItms[0].hsnCode.Length < 4 ? "0" + lstItms[0].hsnCode : lstItms[0].hsnCode;
                                                    objEWBPrint.HSNCode = iHSNCounts > 1 ? sHSNCode + " - ( + " + (iHSNCounts - 1) + ")" : (lstItms.Count > 1 ? sHSNCode + " - ( + " + (lstItms.Count - 1) + ")" : sHSNCode);

                                                    // Mode is looked up in lstTransMode only when
                                                    // transMode is not empty, and stays unset otherwise.
                                                    if (!string.IsNullOrEmpty(EWBJSON["transMode"].ToString()))
                                                    {
                                                        objEWBPrint.Mode = lstTransMode.Where(x => x.ID == Convert.ToInt32(EWBJSON["transMode"])).ToList()[0].Name;
                                                    }

                                                    // The consolidated e-way bill and multi-vehicle
                                                    // lines always print a dash.
                                                    objEWBPrint.CEWBNo = "-";

                                                    objEWBPrint.MultiVehicleInfo = "-";

                                                    // Transporter shows the id and name joined by " & "
                                                    // when both exist, otherwise whichever one is
                                                    // present, and stays unset when neither is.
                                                    if (!string.IsNullOrEmpty(EWBJSON["transporterId"].ToString()) && !string.IsNullOrEmpty(EWBJSON["transporterName"].ToString()))
                                                    {
                                                        objEWBPrint.Transporter = EWBJSON["transporterId"].ToString() + " & " + EWBJSON["transporterName"].ToString();
                                                    }
                                                    else if (!string.IsNullOrEmpty(EWBJSON["transporterId"].ToString()))
                                                    {
                                                        objEWBPrint.Transporter = EWBJSON["transporterId"].ToString();
                                                    }
                                                    else if (!string.IsNullOrEmpty(EWBJSON["transporterName"].ToString()))
                                                    {
                                                        objEWBPrint.Transporter = EWBJSON["transporterName"].ToString();
                                                    }
                                                    // The rendered print is kept in Msg1 and saved to
                                                    // Session["PrintGrid"] at the end.
                                                    Msg1 = GenerateOnlinePrint(objEWBPrint);
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice : e-Invoice Voucher view data not exists.");
                                    // The empty and the null body cases both end with status 0 and
                                    // ask for the voucher to be remapped; sVoucherName is empty
                                    // when the voucher type was not in the e-invoice voucher list.
                                    return Json(new Result<int, string>(0, "Please remap [" + sVoucherName + "] for e-Invoice generation."));
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTTriggersController] GenerateEInvoice : e-Invoice Voucher view data not exists.");
                                return Json(new Result<int, string>(0, "Please remap [" + sVoucherName + "] for e-Invoice generation."));
                            }

                            // After a failed portal call the error text becomes the message. Above
                            // 700 characters it moves to Session["eInvErrMsg"] and the caller
                            // receives "empty", so an 800-character error returns "empty" with the
                            // full text kept in the session.
                            if (iStatus == 0)
                            {
                                Msg = sErrorMsg;
                                if (sErrorMsg.Length > 700)
                                {
                                    Session["eInvErrMsg"] = sErrorMsg;
                                    Msg = "empty";
                                }
                            }
                            else if (iStatus == 2)
                            {
                                // A portal status of 2 is reported as a missing e-invoice view
                                // with a fixed re-save message.
                                Msg = "E-Invocie view not exists. Re-save E-Inovice voucher mapping";
                            }
                        }
                    }
                }
            }

            // Both session values are written on every path that reaches this point; on the early
            // paths that skip generation they are empty strings.
            Session["ValDtlsGrid"] = sObserveMsg;

            Session["PrintGrid"] = Msg1;

            // Returns the final status with Msg, which holds the portal message on success and the
            // error text, or "empty", on failure.
            return Json(new Result<int, string>(iStatus, Msg) { }, JsonRequestBehavior.AllowGet);
        }
    }
}
