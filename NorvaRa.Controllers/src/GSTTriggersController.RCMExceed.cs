/*
 * Receives a posted voucher as JSON and decides whether it takes part in reverse-charge (RCM)
 * self-invoicing, returning the RCM rows the client should act on. One action runs the whole flow:
 * it deserializes the voucher, reads header fields, checks preferences, currency, sub ledger and
 * multi-entity tag setup, then builds one ClsRMCVoucherData per qualifying body row. Those rows
 * are merged with the RCM purchase and payment rows already stored for the same day or month, and
 * the self-invoice already posted for that period is checked so it can be reposted or deleted when
 * the voucher has moved out of it. Every exit returns JSON whose result is 0 for no RCM work, 1
 * for an error message, or 4 with the gathered RCM data. It writes Session CompanyId and the
 * controller field objPref, and calls the controller fields objBLGen, objBLPreferences, objBLDate
 * and objTriggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.IXVEBEX;
using Newtonsoft.Json;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;
using NullValueHandling = Newtonsoft.Json.NullValueHandling;
using System.Data;
using DradeVel.BL;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using FControls;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// This method is used to post the Data of Sections Of RCM
        /// </summary>
        /// <param name="objVoucher"></param>
        /// <param name="bEditing"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult RCMExceed(string objVoucher, bool bEditing)
        {
            #region Declarations
            // error is passed by ref into many business calls and is cleared and reused between
            // them, so its text at any point belongs to the most recent call. iLineId indexes
            // objVoucherIdName while that list is walked, so it must start at 0 and advance once
            // per entry.
            string error = string.Empty; int iLineId = 0;
            InvoiceValidationW InvoiceValidationWObj = new InvoiceValidationW();
            // objBLPref is a local instance used for the RCM section lookups and stored-row
            // queries. Preference details are read through the objBLPreferences field instead.
            BLPreferences objBLPref = new BLPreferences();
            List<VoucherMapping> objVoucherMapping = new List<VoucherMapping>();
            BL_General objGeneral = new BL_General();
            // Starts null and becomes an empty list before use. It gathers header master fields as
            // name/value pairs, which are later given master type ids from the configured masters.
            List<Focus.Common.DataStructs.IdNamePair> objVoucherIdName = null;
            List<FCoreMaster> objCoreMaster = new List<FCoreMaster>();
            // Receives the header entries whose ID equals the multi-entity master type, so the
            // selected tag value can be read from the first one.
            List<Focus.Common.DataStructs.IdNamePair> listTagNames = new List<Focus.Common.DataStructs.IdNamePair>();
            BL_Registry objRegistry = new BL_Registry();
            #endregion
            // Any exception in parsing, conversion or list indexing is caught at the end, logged,
            // and returned as result 1 carrying the exception message. Many lookups below index
            // [0] on a filtered list and depend on this to turn a missing field into an error
            // response.
            try
            {
                // ValidateInput(false) lets the raw JSON pass request validation.
                // NullValueHandling.Ignore leaves properties at their defaults when the JSON
                // carries explicit nulls.
                MetaDataVoucher objVt = JsonConvert.DeserializeObject<MetaDataVoucher>(objVoucher,
                                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                // A null result (for example, the JSON text null) skips every check and falls
                // through to the final Result 0 response.
                if (objVt != null)
                {
                    // The first element of data.header carries the voucher-level metadata
                    // (company, user, language, voucher type, abbreviation, row info). The
                    // elements after it are single header fields, each with sFieldName, iFieldId,
                    // FieldValue and FieldText.
                    var header = objVt.data.header.ToList()[0];

                    var data = objVt.data.header.ToList().Skip(1).ToList();
                    // Null entries are dropped because every later lookup dereferences
                    // x.sFieldName.
                    data = data.Where(x => x != null).ToList();

                    bool bLiteVersion = header.LiteVersion;
                    int iCompanyId = header.CompanyId;
                    int iBookNo = 0;
                    string strBookIds = string.Empty;
                    // Stores the voucher's company in session, so later requests in the same
                    // session see this company.
                    Session["CompanyId"] = iCompanyId;
                    int iUserId = header.LoginId;
                    int iLanguageId = header.LanguageId;
                    int iDate = header.AccountingDate;
                    int iVoucherType = header.iVoucherType;
                    string sAbbr = header.sVoucherAbbreviation;
                    int iBalCount = header.RowsInfo.iValidRows;
                    string sPrx = string.Empty;
                    // DocNo and Date must be present among the header fields. Indexing [0] on an
                    // empty match throws, which the catch returns as result 1.
                    string strCurrentVNO = Convert.ToString(data.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                    string strDate = Convert.ToString(data.Where(x => x.sFieldName == "Date").ToList()[0].FieldValue);
                    int isDateInt = 0;
                    // The voucher date travels as an integer-encoded date. If it doesn't parse,
                    // isDateInt stays 0 and is then compared against the RCM start date as 0.
                    if (Int32.TryParse(strDate, out isDateInt)) { }

                    // One inner list per body row. Each inner list holds that row's field cells
                    // and may contain nulls, which are filtered out row by row below.
                    List<List<MetaDataRows>> objRows = objVt.data.body.rows;
                    string strTagFilter = string.Empty;
                    string strSubledgerid = string.Empty;
                    string strSubledger = string.Empty;
                    int iSubLedgerTag = 0;
                    int iSubLedgerBook = 0;
                    string sTagFieldName = string.Empty;
                    // Holds the company's year id and is used only as the second key when reading
                    // preferences. It is unrelated to the iTagValue written on output records.
                    int iTagValue = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
                    // Configured masters pair a caption with a master type id. They are used to
                    // turn header field names into master type ids and to find the caption of the
                    // sub ledger master.
                    objCoreMaster = objBLGen.GetFConfigureMasters();

                    #region Get Voucher Names
                    if (objVoucherIdName == null)
                        objVoucherIdName = new List<Focus.Common.DataStructs.IdNamePair>();

                    #region GetDetails
                    // Fills the objPref field for this company and year. Most of the switches read
                    // later (currency reporting, RCM modes, start date, tag) come from it.
                    objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iTagValue, ref error);
                    // When transaction currency is reported, the header must carry a Currency
                    // field whose value converts to 47. A missing field or any other id returns
                    // result 1 with the rupee message.
                    if (objPref.bReportTransCurrency)
                    {
                        string Errors = string.Empty;
                        if (data.ToList().Where(x => x.sFieldName == "Currency").ToList()
                            .Count() <= 0)
                        {
                            Errors = "Transaction Currency must be in Indian Rupees (INR)";
                        }
                        else
                        {
                            var iCurrencyId = Convert.ToInt32(
                                data.ToList().Where(x => x.sFieldName == "Currency").ToList()[0]
                                    .FieldValue);
                            if (iCurrencyId != 47)
                            {
                                Errors = "Transaction Currency must be in Indian Rupees (INR)";
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(Errors))
                        {
                            return Json(new { result = 1, msg = Errors });
                        }

                    }

                    #region Vendor Fields
                    // Header metadata fields with iDataTypeId 12 are scanned. The ledger and place
                    // fields named in the switch are skipped. Each other field that has a value
                    // entry in data with the same name and field id is recorded with that name and
                    // value.
                    var mtVendor = header.MetaDataHeader.ToList().Where(x => x.iDataTypeId == 12).ToList();
                    foreach (var item in mtVendor)
                    {
                        string sMasterfieldName = item.sFieldName;
                        switch (sMasterfieldName)
                        {
                            case "SalesAC":
                            case "CustomerAC":
                            case "VendorAC":
                            case "PlaceofSupply":
                            case "City":
                            case "StateName":
                                break;
                            default:
                                var l = data.ToList().Where(x => x.sFieldName == sMasterfieldName &&
                                    x.iFieldId == item.iFieldId).ToList();
                                // A header field with no value in data is skipped, so the [0]
                                // below never runs on an empty list.
                                if (l.Count == 0) break;
                                // The braces after the constructor form an ordinary statement
                                // block, not an object initializer, so the two assignments run as
                                // plain statements on objVouc.
                                Focus.Common.DataStructs.IdNamePair objVouc = new Focus.Common.DataStructs.IdNamePair();
                                {
                                    objVouc.Name = l[0].sFieldName;
                                    objVouc.Tag = l[0].FieldValue;
                                };
                                objVoucherIdName.Add(objVouc);
                                break;
                        }
                    }
                    #endregion

                    // Each gathered entry whose Name equals a configured master caption gets ID
                    // set to that master's iMasterTypeId. The multi-entity step matches on this
                    // ID, so an entry whose name matches no caption keeps its default ID and can't
                    // be picked as the tag.
                    if (objVoucherIdName.Count > 0)
                    {
                        foreach (Focus.Common.DataStructs.IdNamePair objVtype in objVoucherIdName)
                        {
                            if (objCoreMaster.ToList().Where(x => x.sCaption == objVtype.Name).ToList().Count() > 0)
                            {
                                objVtype.ID = objCoreMaster.ToList().Where(x =>
                                    x.sCaption == objVtype.Name).ToList()[0].iMasterTypeId;
                                objVtype.Name = objCoreMaster.ToList().Where(x =>
                                    x.sCaption == objVtype.Name).ToList()[0].sCaption;
                                objVtype.Tag = objVoucherIdName[iLineId].Tag;
                            }
                            iLineId++;
                        }
                    }

                    #region Multi-Entity
                    // If preferences came back null, all RCM handling is skipped and the final
                    // Result 0 response is sent.
                    if (objPref != null)
                    {
                        // A non-positive iCDId is treated as no preference data. The voucher is
                        // let through with result 0 and an empty message after logging.
                        if (objPref.iCDId <= 0)
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeExceed : No data available in Preferences.");
                            return Json(new { result = 0, msg = "" });
                        }
                        // Both the daily and the monthly self-invoice switches must not be off.
                        // Which one actually applies is checked again once the product categories
                        // decide between monthly and daily mode.
                        if (objPref.bRCMCalculate == 0 && objPref.bRCMMonthlycalculate == 0)
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeExceed : Self-Invoice data not enabled in Preferences level.");
                            return Json(new { result = 0, msg = "" });
                        }

                        // bMultiEntity, MultipleEntityTag, sDes and sScreenName are filled by the
                        // place-of-supply lookup. bSubLedger records whether the sub ledger path
                        // was taken, because it later changes the book ids, the GSTIN check and
                        // the self-invoice comparison.
                        bool bMultiEntity = false;
                        bool bSubLedger = false;
                        string MultipleEntityTag = string.Empty;
                        string sDes = string.Empty;
                        string sScreenName = string.Empty;
                        string sEffctVOc = "01-02-2019";
                        Focus.Common.DataStructs.Date effctDate = objBLDate.StringToDate(sEffctVOc);
                        // The RCM start date comes from preferences and is compared with the
                        // voucher's integer date as a plain integer.
                        int iRCMAppDate = objPref.iRCMMonthlyAppDate;

                        // Vouchers dated before the RCM start date are let through with result 0
                        // and a log entry. An unparsed date (isDateInt 0) is handled the same way
                        // whenever the start date is positive.
                        if (isDateInt < iRCMAppDate)
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeExceed :  The reverse charge mechanism should work only after selected date under Enable Self-Invoice posting for RCM services under Section 9(3).");
                            return Json(new { result = 0, msg = "" });
                        }
                        // With sub ledger enabled for GST, the caption of the master whose type id
                        // is 50 names the header field holding the chosen sub ledger. Its value
                        // gives the id and its FieldText the display name used as the party name
                        // on output records.
                        if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                        {
                            bSubLedger = true;
                            string strSubLedgTag = string.Empty;
                            if (objCoreMaster.ToList().Where(x => x.iMasterTypeId == 50).Count() > 0)
                            {
                                strSubLedgTag = objCoreMaster.ToList().Where(x => x.iMasterTypeId == 50).ToList()[0].sCaption;
                            }
                            if (data.ToList().Where(x => x.sFieldName == strSubLedgTag).Count() > 0)
                            {
                                strSubledgerid = Convert.ToString(data.ToList().Where(x => x.sFieldName == strSubLedgTag).ToList()[0].FieldValue);
                                strSubledger = Convert.ToString(data.ToList().Where(x => x.sFieldName == strSubLedgTag).ToList()[0].FieldText);
                            }
                            int iSubLedger = 0;
                            // A value that doesn't parse leaves iSubLedger 0. For example, an
                            // unselected sub ledger or a non-numeric value both end in the "Sub
                            // Legder is not selected" result 1.
                            if (int.TryParse(strSubledgerid, out iSubLedger)) { }
                            if (iSubLedger > 0)
                            {
                                // iSubLedgerBook stays 0 whenever sub ledger is off. Output
                                // records, the book id list and the self-invoice comparison test
                                // it for being greater than 0 or compare it directly.
                                iSubLedgerBook = iSubLedger;
                            }
                            else
                            {
                                return Json(new { result = 1, msg = "Sub Legder is not selected" });
                            }
                        }
                        // Lists the voucher types registered for RCM, each with a Tag. The error
                        // texts call the Tag 2 type the RCM Self Invoices voucher. Tag 0 types are
                        // read through GetRCMExistPurchaseVoucherData and Tag 1 types through
                        // GetRCMExistPaymentVoucherData. A null list ends in Result 0.
                        List<Focus.Common.DataStructs.IdNameTag> lstRCMVTypes = objBLPref.GetRCMVouchersSections(iCompanyId, ref error);
                        if (lstRCMVTypes != null)
                        {
                            // Without a Tag 2 type nothing further is checked. When several exist,
                            // only the first is used.
                            if (lstRCMVTypes.Where(x => Convert.ToInt32(x.Tag) == 2).Count() > 0)
                            {
                                // The checks in this block run against the self-invoice voucher
                                // type, not the voucher being saved. They make sure that type can
                                // receive what the current voucher will bring.
                                int iRCMVType = lstRCMVTypes.Where(x => Convert.ToInt32(x.Tag) == 2).ToList()[0].ID;
                                if (bSubLedger)
                                {
                                    // When sub ledger is on, the self-invoice voucher must have
                                    // the master whose type id is 50 enabled. Otherwise result 1
                                    // names the gap before any rows are built.
                                    if (!objBLGen.IsMasterEnabledOnVoucher(iCompanyId, iRCMVType, 50))
                                    {
                                        return Json(new { result = 1, msg = " Sub Ledger master not enabled in RCM Self Invoices voucher." });
                                    }
                                }
                                if (objPref.bReportTransCurrency)
                                {
                                    // When transaction currency is reported, the self-invoice
                                    // voucher must have currency enabled too, or result 1 is
                                    // returned.
                                    if (!objBLGen.CheckEnableCurrency(iCompanyId, iRCMVType))
                                    {
                                        return Json(new { result = 1, msg = " Currency not enabled in RCM Self Invoices voucher." });
                                    }
                                }
                                List<IDNameTag> lstFields = new List<IDNameTag>();
                                // Asks the self-invoice voucher type for these four fields. The
                                // Tag of each returned item carries the field name and is matched
                                // below. The trailing 0 selects the same lookup mode for the
                                // self-invoice type, while 1 is used for the current voucher's
                                // header fields.
                                lstFields = objBLGen.GetFieldsId(iCompanyId, iRCMVType, "'VNO','BillNo','BillDate','Remarks'", 0);
                                List<string> strFields = new List<string>();
                                // Each required field absent from the returned Tags is collected
                                // under a readable label. For example, if only VNO and Remarks
                                // come back, the message reads "Bill No,Bill Date field(s) is not
                                // exists in RCM Self Invoices voucher."
                                if (!(lstFields.Where(y => y.Tag == "VNO").ToList().Count() > 0))
                                {
                                    strFields.Add("VNO");
                                }
                                if (!(lstFields.Where(y => y.Tag == "BillNo").ToList().Count() > 0))
                                {
                                    strFields.Add("Bill No");
                                }
                                if (!(lstFields.Where(y => y.Tag == "BillDate").ToList().Count() > 0))
                                {
                                    strFields.Add("Bill Date");
                                }
                                if (!(lstFields.Where(y => y.Tag == "Remarks").ToList().Count() > 0))
                                {
                                    strFields.Add("Remarks");
                                }
                                if (strFields.Count > 0)
                                {
                                    string sMissingFields = string.Join(",", strFields.ToArray());
                                    if (!string.IsNullOrWhiteSpace(sMissingFields))
                                    {
                                        return Json(new { result = 1, msg = sMissingFields + " field(s) is not exists in RCM Self Invoices voucher." });
                                    }
                                }
                                // Only voucher types that are themselves in the RCM list continue;
                                // other types fall through to Result 0. The matching entry's Tag
                                // then picks between the vendor-header layout (Tag 0) and the
                                // per-row Account layout, and its Name becomes sVoucherName on
                                // each output record.
                                List<Focus.Common.DataStructs.IdNameTag> strVType = lstRCMVTypes.Where(x => x.ID == iVoucherType).ToList();
                                if (strVType.Count() > 0)
                                {
                                    List<IDNameTag> lstheader = new List<IDNameTag>();
                                    // A positive objPref.iTag turns on tag handling.
                                    // GetPlaceofSupply fills MultipleEntityTag with a master type
                                    // id, the header entry with that ID supplies the chosen tag
                                    // value, and that value becomes iSubLedgerTag. A missing or
                                    // zero tag value returns result 1 with "FATag is not defined".
                                    if (objPref.iTag > 0)
                                    {
                                        bool bPlaceOfSupply = false;
                                        objTriggers.GetPlaceofSupply(iCompanyId, ref bPlaceOfSupply, ref MultipleEntityTag, ref sDes, ref sScreenName);
                                        if (bPlaceOfSupply)
                                        {
                                            // Convert.ToInt32 throws on an empty or non-numeric
                                            // MultipleEntityTag. The outer catch then returns
                                            // result 1.
                                            listTagNames = objVoucherIdName.Where(x => x.ID == Convert.ToInt32(MultipleEntityTag)).ToList();
                                            if (listTagNames.Count > 0)
                                            {
                                                iSubLedgerTag = Convert.ToInt32(listTagNames[0].Tag);
                                            }
                                            // bMultiEntity follows the place-of-supply answer. It
                                            // is passed to every stored-row query and to the
                                            // repost call, and it decides whether a tag change
                                            // forces a self-invoice rebuild.
                                            bMultiEntity = bPlaceOfSupply;
                                        }
                                        if (iSubLedgerTag > 0)
                                        {
                                            // The tag's master table name comes from objPref.iTag.
                                            // GetRCMTagGSTIN then reads the tag's GSTIN and fills
                                            // sPrx with its voucher prefix. The prefix is later
                                            // returned to the client as sVoucherPrx.
                                            string sTableName = objBLGen.GetMasterTableName(iCompanyId, Convert.ToInt32(objPref.iTag), ref error);
                                            string sTagGSTIN = objBLGen.GetRCMTagGSTIN(iSubLedgerTag, sTableName, ref sPrx);
                                            if (!string.IsNullOrEmpty(sTagGSTIN))
                                            {
                                                if (sPrx != "")
                                                {
                                                    // The filter is built as text and passed unchanged
                                                    // to every stored-row and self-invoice lookup below.
                                                    // For tag 7 it reads " AND data.iFaTag = 7".
                                                    strTagFilter = " AND data.iFaTag = " + iSubLedgerTag;
                                                }
                                                else
                                                {
                                                    return Json(new { result = 1, msg = "Multi Entity Tag Voucher Prefix is not defined" });
                                                }
                                            }
                                            else
                                            {
                                                // When the tag itself has no GSTIN, its group tag is
                                                // looked up and, if non-zero, read instead, so a
                                                // prefix can be inherited from the group. With no
                                                // group, sPrx keeps whatever the first lookup left
                                                // in it.
                                                int iGroupTagId = objBLGen.GetGroupTagId(iSubLedgerTag, sTableName);
                                                if (iGroupTagId != 0)
                                                {
                                                    sTagGSTIN = objBLGen.GetRCMTagGSTIN(iGroupTagId, sTableName, ref sPrx);
                                                }
                                                // Both branches require a non-empty prefix. Without
                                                // one the voucher is rejected with result 1 rather
                                                // than posted without a prefix.
                                                if (sPrx != "")
                                                {
                                                    strTagFilter = " AND data.iFaTag = " + iSubLedgerTag;
                                                }
                                                else
                                                {
                                                    return Json(new { result = 1, msg = "Multi Entity Tag Voucher Prefix is not defined" });
                                                }
                                            }
                                            // sTagFieldName is the column expression handed to the
                                            // stored-row queries so their results carry the tag as
                                            // iTagValue. The non-tag path supplies a constant
                                            // under the same alias, so both paths pass a column in
                                            // the same shape.
                                            sTagFieldName = "data.iFaTag iTagValue";
                                        }
                                        else
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] RCMExceed : FATag is not defined");
                                            return Json(new { result = 1, msg = "FATag is not defined" });
                                        }
                                    }
                                    else
                                    {
                                        sTagFieldName = " '' iTagValue";
                                    }
                                    // Checks the current voucher's header (mode 1) for sNarration,
                                    // BillNo and BillDate. Only sNarration is enforced: without it
                                    // result 1 is returned with a log entry, whatever the layout.
                                    lstheader = objBLGen.GetFieldsId(iCompanyId, iVoucherType, "'sNarration','BillNo','BillDate'", 1);
                                    if (!(lstheader.Where(y => y.Tag == "sNarration").ToList().Count() > 0))
                                    {
                                        string iNarration = string.Empty;
                                        if (Convert.ToInt32(strVType[0].Tag) == 0)
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] RCMExceed : Narration field is not defined in header(Purchase-RCM).");
                                            return Json(new { result = 1, msg = "Narration field is not defined in header(Purchase-RCM)." });
                                        }
                                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] RCMExceed : Narration field is not defined in header(Purchase-RCM).");
                                        return Json(new { result = 1, msg = "Narration field is not defined in header(Purchase-RCM)." });
                                    }
                                    else
                                    {
                                        // Each list is keyed by 1-based row position. lstProduct
                                        // gets product or item ids, lstBook gets account ids, and
                                        // lstGross gets amounts above zero, so entries from the
                                        // same row share an ID.
                                        List<IDName> lstProduct = new List<IDName>();
                                        List<IDName> lstBook = new List<IDName>();
                                        List<IDName> lstGross = new List<IDName>();
                                        string strField = string.Empty;
                                        // Tag 0 layout: the party is the header VendorAC, so every
                                        // row with a product or item is paired with that one book
                                        // number. For example, rows [Item 15, Gross 100] and [Item
                                        // 22, Gross 0] give products {1:15, 2:22}, books {1:V,
                                        // 2:V} and gross {1:100}.
                                        if (Convert.ToInt32(strVType[0].Tag) == 0)
                                        {
                                            int iVendor = 0;
                                            // VendorAC must exist among the header fields here, or
                                            // the [0] throws and result 1 comes back. A value that
                                            // doesn't parse, or one that is not positive, leaves
                                            // iBookNo at 0.
                                            string strVendorAC = Convert.ToString(data.ToList().Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue);
                                            if (int.TryParse(strVendorAC, out iVendor))
                                            { }
                                            if (iVendor > 0)
                                            {
                                                iBookNo = iVendor;
                                            }
                                            // count advances for every row, including rows without
                                            // a product, so IDs are row positions rather than
                                            // product counts.
                                            int count = 0;
                                            foreach (List<MetaDataRows> row in objRows)
                                            {
                                                List<MetaDataRows> row1 = row.Where(x => x != null).ToList();
                                                List<MetaDataRows> rows = row1.Where(x => x.sFieldName == "Product" || x.sFieldName == "Item").ToList();
                                                if (rows.Count > 0)
                                                {
                                                    lstProduct.Add(new IDName
                                                    {
                                                        ID = count + 1,
                                                        Name = Convert.ToString(rows[0].FieldValue)
                                                    });
                                                    lstBook.Add(new IDName
                                                    {
                                                        ID = count + 1,
                                                        Name = Convert.ToString(iBookNo)
                                                    });
                                                }
                                                rows = row1.Where(x => x.sFieldName == "Gross").ToList();
                                                if (rows.Count > 0)
                                                {
                                                    decimal convRow = 0;
                                                    // A Gross value that doesn't parse leaves convRow 0,
                                                    // so that row gets no gross entry.
                                                    if (decimal.TryParse(Convert.ToString(rows[0].FieldValue), out convRow))
                                                    { }
                                                    if (convRow > 0)
                                                    {
                                                        lstGross.Add(new IDName
                                                        {
                                                            ID = count + 1,
                                                            Name = Convert.ToString(rows[0].FieldValue)
                                                        });
                                                    }
                                                }
                                                count++;
                                            }
                                        }
                                        else
                                        {
                                            // Per-row layout: each row's own Account cell feeds
                                            // lstBook, so one voucher can name several parties.
                                            // Rows with an Amount above zero feed lstGross.
                                            int count = 0;
                                            foreach (List<MetaDataRows> row in objRows)
                                            {
                                                List<MetaDataRows> row1 = row.Where(x => x != null).ToList();
                                                List<MetaDataRows> rows = row1.Where(x => x.sFieldName == "Account").ToList();
                                                if (rows.Count > 0)
                                                {
                                                    lstBook.Add(new IDName
                                                    {
                                                        ID = count + 1,
                                                        Name = Convert.ToString(rows[0].FieldValue)
                                                    });
                                                }
                                                rows = row1.Where(x => x.sFieldName == "Product" || x.sFieldName == "Item").ToList();
                                                if (rows.Count > 0)
                                                {
                                                    lstProduct.Add(new IDName
                                                    {
                                                        ID = count + 1,
                                                        Name = Convert.ToString(rows[0].FieldValue)
                                                    });
                                                }
                                                rows = row1.Where(x => x.sFieldName == "Amount").ToList();
                                                if (rows.Count > 0)
                                                {
                                                    decimal convRow = 0;
                                                    if (decimal.TryParse(Convert.ToString(rows[0].FieldValue), out convRow))
                                                    { }
                                                    if (convRow > 0)
                                                    {
                                                        lstGross.Add(new IDName
                                                        {
                                                            ID = count + 1,
                                                            Name = Convert.ToString(rows[0].FieldValue)
                                                        });
                                                    }
                                                }
                                                count++;
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(strField))
                                        {
                                            return Json(new { result = 1, msg = strField });
                                        }
                                        else
                                        {
                                            List<ValidateAccount> lstBooksdata = new List<ValidateAccount>();
                                            List<ValidateAccount> lstBooksdata1 = new List<ValidateAccount>();
                                            List<ValidateProduct> lstProductsdata = new List<ValidateProduct>();
                                            // With sub ledger on, the chosen sub ledger is checked
                                            // and becomes the only book id. Otherwise the distinct
                                            // row accounts are checked: books 12, 12 and 30 give
                                            // "12,30". In both cases at least one returned record
                                            // must have a blank GSTIN, or the voucher is let
                                            // through with result 0, matching the logged rule.
                                            if (bSubLedger)
                                            {
                                                lstBooksdata = objBLGen.GetSubLedgerData(iCompanyId, Convert.ToString(iSubLedgerBook), ref error);
                                                if (lstBooksdata != null)
                                                {
                                                    // GSTIN is trimmed before the blank test, so a value
                                                    // made only of spaces counts as empty.
                                                    if (lstBooksdata.Where(x => string.IsNullOrEmpty(x.GSTIN.Trim())).Count() > 0)
                                                    { }
                                                    else
                                                    {
                                                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeExceed : Selected Sub Ledger master GSTIN must be empty.");
                                                        return Json(new { result = 0, msg = "" });
                                                    }
                                                }
                                                // strBookIds limits every stored-row query and the
                                                // book-limited self-invoice lookup to these parties.
                                                strBookIds = Convert.ToString(iSubLedgerBook);
                                            }
                                            else
                                            {

                                                if (lstBook.Count > 0)
                                                {
                                                    // Each account id is converted to an int, so a
                                                    // non-numeric account value throws and ends in
                                                    // result 1. Distinct keeps the id list short when
                                                    // many rows share one account.
                                                    string sBookIds = string.Join(",", lstBook.Select(x => Convert.ToInt32(x.Name)).Distinct().ToArray());
                                                    lstBooksdata = objBLGen.GetAccountData(iCompanyId, sBookIds, ref error);
                                                    if (lstBooksdata != null)
                                                    {
                                                        if (lstBooksdata.Where(x => string.IsNullOrEmpty(x.GSTIN.Trim())).Count() > 0)
                                                        { }
                                                        else
                                                        {
                                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeExceed : Selected customer GSTIN must be empty.");
                                                            return Json(new { result = 0, msg = "" });
                                                        }
                                                    }
                                                    // When lstBook is empty and sub ledger is off,
                                                    // strBookIds stays empty and no account check is
                                                    // made.
                                                    strBookIds = sBookIds;
                                                }
                                            }
                                            if (lstProduct.Count > 0)
                                            {
                                                // Products are fetched by id with duplicates kept. A
                                                // voucher that mixes "Reverse Charge" products with
                                                // any other category is rejected with result 1, so
                                                // each voucher is wholly reverse-charge or wholly
                                                // not.
                                                string sProdIds = string.Join(",", lstProduct.Select(x => Convert.ToInt32(x.Name)).ToArray());
                                                lstProductsdata = objBLGen.GetProductData(sProdIds, ref error);
                                                if (lstProductsdata.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0 && lstProductsdata.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                                                {
                                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeExceed : Enter separate invoice for Reverse Charge products.");
                                                    return Json(new { result = 1, msg = "Enter separate invoice for Reverse Charge products." });
                                                }
                                            }

                                            // Any "Reverse Charge" product switches on monthly
                                            // mode. With no products, lstProductsdata stays empty
                                            // and daily mode applies. The period starts as the
                                            // single voucher day.
                                            bool bRCMMonthly = false;
                                            int iFromDate = isDateInt;
                                            int iToDate = isDateInt;
                                            if (lstProductsdata.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0)
                                            {
                                                bRCMMonthly = true;
                                            }
                                            // Carries the company and user ids for the repost and
                                            // delete calls made when an existing self-invoice has
                                            // to be rebuilt. iLogId is fixed at 1.
                                            TransVoucherW objTransactionData = new TransVoucherW()
                                            {
                                                iLogId = 1,
                                                iCompId = iCompanyId,
                                                iLoginId = iUserId
                                            };
                                            // Monthly mode requires the monthly switch and daily
                                            // mode the daily switch. The one not enabled lets the
                                            // voucher through with result 0, even though the
                                            // earlier check passed on the other switch.
                                            if (bRCMMonthly)
                                            {
                                                if (objPref.bRCMMonthlycalculate == 0)
                                                {
                                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeExceed : Self-Invoice Monthly data not enabled in Preferences level.");
                                                    return Json(new { result = 0, msg = "" });
                                                }
                                                // Monthly mode widens the period to the whole
                                                // calendar month of the voucher date. For a June
                                                // voucher, _FromDate is "01-6-" plus the year and
                                                // _ToDate is "30-6-" plus the year, and both are
                                                // turned back into integer dates through
                                                // StringToDate and DateToInt.
                                                DateTime _DateTime = Convert.ToDateTime(objBLDate.IntToDateTime(isDateInt));
                                                string _FromDate = "01-" + _DateTime.Month + "-" + _DateTime.Year;
                                                iFromDate = objBLDate.DateToInt(objBLDate.StringToDate(_FromDate));
                                                int _Days = DateTime.DaysInMonth(_DateTime.Year, _DateTime.Month);
                                                string _ToDate = _Days + "-" + _DateTime.Month + "-" + _DateTime.Year;
                                                iToDate = objBLDate.DateToInt(objBLDate.StringToDate(_ToDate));
                                            }
                                            else
                                            {
                                                if (objPref.bRCMCalculate == 0)
                                                {
                                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeExceed : Self-Invoice Daily data not enabled in Preferences level.");
                                                    return Json(new { result = 0, msg = "" });
                                                }
                                            }
                                            // Holds one record per qualifying row of the current
                                            // voucher. Its fields are filled differently by the
                                            // two layouts below.
                                            List<ClsRMCVoucherData> lstVoucherData = new List<ClsRMCVoucherData>();
                                            if (Convert.ToInt32(strVType[0].Tag) == 0)
                                            {
                                                // Vendor layout: VendorAC is read again for its id
                                                // and display name. Here a missing field is
                                                // tolerated, so iBookNo keeps its earlier value and
                                                // the vendor name stays empty.
                                                int iBookCash = 0;
                                                string strVendName = string.Empty;
                                                if (data.ToList().Where(x => x.sFieldName == "VendorAC").ToList().Count() > 0)
                                                {
                                                    string strVendorAC = Convert.ToString(data.ToList().Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue);
                                                    if (int.TryParse(strVendorAC, out iBookCash))
                                                    { }
                                                    if (iBookCash > 0)
                                                    {
                                                        iBookNo = iBookCash;
                                                    }
                                                    strVendName = Convert.ToString(data.ToList().Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldText);
                                                }
                                                error = string.Empty;
                                                string sCGST = string.Empty;
                                                string sSGST = string.Empty;
                                                string sIGST = string.Empty;
                                                string sTaxableValue = string.Empty;
                                                // The RCM section setup maps the names crt, srt, irt
                                                // and txval to the field tags that carry them on
                                                // this voucher type. The "Inp" text is removed from
                                                // each tag to get the body field name, so a tag
                                                // "InpX" becomes "X". A name that isn't mapped
                                                // leaves its string empty and that column unused.
                                                List<IDNameTag> lstEnabledFields = objBLPreferences.GetRMCSectionDetailsRateColumns(iCompanyId, iVoucherType, ref error);
                                                if (lstEnabledFields.Count > 0)
                                                {
                                                    if (lstEnabledFields.Where(x => x.Name == "crt").Count() > 0)
                                                    {
                                                        string strTag = lstEnabledFields.Where(x => x.Name == "crt").ToList()[0].Tag;
                                                        if (!string.IsNullOrWhiteSpace(strTag))
                                                        {
                                                            sCGST = strTag.Replace("Inp", "");
                                                        }
                                                    }
                                                    if (lstEnabledFields.Where(x => x.Name == "srt").Count() > 0)
                                                    {
                                                        string strTag = lstEnabledFields.Where(x => x.Name == "srt").ToList()[0].Tag;
                                                        if (!string.IsNullOrWhiteSpace(strTag))
                                                        {
                                                            sSGST = strTag.Replace("Inp", "");
                                                        }
                                                    }
                                                    if (lstEnabledFields.Where(x => x.Name == "irt").Count() > 0)
                                                    {
                                                        string strTag = lstEnabledFields.Where(x => x.Name == "irt").ToList()[0].Tag;
                                                        if (!string.IsNullOrWhiteSpace(strTag))
                                                        {
                                                            sIGST = strTag.Replace("Inp", "");
                                                        }
                                                    }
                                                    if (lstEnabledFields.Where(x => x.Name == "txval").Count() > 0)
                                                    {
                                                        string strTag = lstEnabledFields.Where(x => x.Name == "txval").ToList()[0].Tag;
                                                        if (!string.IsNullOrWhiteSpace(strTag))
                                                        {
                                                            sTaxableValue = strTag.Replace("Inp", "");
                                                        }
                                                    }
                                                }
                                                // Every body row yields a record in this layout,
                                                // with no category filter. The taxable amount comes
                                                // from the mapped txval field when one is
                                                // configured, otherwise from Gross. A row lacking
                                                // the chosen field keeps amount 0.
                                                foreach (List<MetaDataRows> row in objRows)
                                                {
                                                    DateTime _DateTime = Convert.ToDateTime(objBLDate.IntToDateTime(isDateInt));
                                                    // The month is zero-padded, so month 4 becomes "04".
                                                    // It is later compared as text with the padded month
                                                    // of an existing self-invoice, so both sides must be
                                                    // built this way.
                                                    string _Month = _DateTime.Month < 10 ? "0" + _DateTime.Month : Convert.ToString(_DateTime.Month);
                                                    string _Year = Convert.ToString(_DateTime.Year);
                                                    List<MetaDataRows> row1 = row.Where(x => x != null).ToList();
                                                    decimal dblAmount = 0;
                                                    if (!string.IsNullOrWhiteSpace(sTaxableValue))
                                                    {
                                                        if (row1.Where(x => x.sFieldName == sTaxableValue).Count() > 0)
                                                        {
                                                            dblAmount = Convert.ToDecimal(row1.Where(x => x.sFieldName == sTaxableValue).ToList()[0].FieldValue);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (row1.Where(x => x.sFieldName == "Gross").Count() > 0)
                                                        {
                                                            dblAmount = Convert.ToDecimal(row1.Where(x => x.sFieldName == "Gross").ToList()[0].FieldValue);
                                                        }
                                                    }

                                                    // Voucher-level values (type, date, name, number,
                                                    // bill number and date, IGST flag, narration,
                                                    // exchange rate) repeat on every row's record. Only
                                                    // amount, product, quantity and rates vary by row.
                                                    ClsRMCVoucherData objvoucherdata = new ClsRMCVoucherData();
                                                    objvoucherdata.iVoucherType = iVoucherType;
                                                    objvoucherdata.Date = isDateInt;
                                                    objvoucherdata.sVoucherName = strVType[0].Name;
                                                    objvoucherdata.sVNO = strCurrentVNO;
                                                    if (data.ToList().Where(x => x.sFieldName == "BillNo").Count() > 0)
                                                    {
                                                        objvoucherdata.sBillNo = Convert.ToString(data.ToList().Where(x => x.sFieldName == "BillNo").ToList()[0].FieldValue);
                                                    }
                                                    if (data.ToList().Where(x => x.sFieldName == "BillDate").Count() > 0)
                                                    {
                                                        // BillDate and IsIGST are converted with
                                                        // Convert.ToInt32, so a non-numeric value throws and
                                                        // ends in result 1. Each is left at its default when
                                                        // the header lacks the field.
                                                        objvoucherdata.iBillDate = Convert.ToInt32(data.ToList().Where(x => x.sFieldName == "BillDate").ToList()[0].FieldValue);
                                                    }
                                                    if (data.ToList().Where(x => x.sFieldName == "IsIGST").Count() > 0)
                                                    {
                                                        objvoucherdata.iIsIGST = Convert.ToInt32(data.ToList().Where(x => x.sFieldName == "IsIGST").ToList()[0].FieldValue);
                                                    }
                                                    objvoucherdata.iBookNo = iBookNo;
                                                    objvoucherdata.iSubLedger = iSubLedgerBook;
                                                    // The party name shown is the sub ledger's text when
                                                    // one is chosen, otherwise the vendor's display
                                                    // name.
                                                    if (iSubLedgerBook > 0)
                                                    {
                                                        objvoucherdata.sCutsVendor = strSubledger;
                                                    }
                                                    else
                                                    {
                                                        objvoucherdata.sCutsVendor = strVendName;
                                                    }
                                                    objvoucherdata.Amount = dblAmount;
                                                    // Every row must have a Product or Item cell. A row
                                                    // without one throws at [0], and the whole request
                                                    // returns result 1.
                                                    int iProduct = Convert.ToInt32(row1.Where(x => x.sFieldName == "Product" || x.sFieldName == "Item").ToList()[0].FieldValue);
                                                    objvoucherdata.iProductCode = iProduct;
                                                    // Name, category and unit details come from the
                                                    // product lookup done earlier. A product it didn't
                                                    // return leaves these fields at their defaults.
                                                    if (lstProductsdata.Where(x => x.iMasterId == iProduct).Count() > 0)
                                                    {
                                                        objvoucherdata.sProductName = lstProductsdata.Where(x => x.iMasterId == iProduct).ToList()[0].Name;
                                                        objvoucherdata.sProductCategory = lstProductsdata.Where(x => x.iMasterId == iProduct).ToList()[0].ProdCategory;
                                                        objvoucherdata.sUnits = lstProductsdata.Where(x => x.iMasterId == iProduct).ToList()[0].FUnits;
                                                        objvoucherdata.iUnits = lstProductsdata.Where(x => x.iMasterId == iProduct).ToList()[0].iUnit;
                                                    }
                                                    // Quantity is copied only when the cell is present
                                                    // and not blank, so a blank cell leaves dQty at its
                                                    // default instead of failing the decimal conversion.
                                                    if (row1.Where(x => x.sFieldName == "Quantity").Count() > 0)
                                                    {
                                                        if (row1.Where(x => x.sFieldName == "Quantity").ToList()[0].FieldValue.ToString() != "")
                                                        {
                                                            objvoucherdata.dQty = Convert.ToDecimal(row1.Where(x => x.sFieldName == "Quantity").ToList()[0].FieldValue);
                                                        }
                                                    }
                                                    // In this layout CGST, SGST and IGST hold the mapped
                                                    // rate cells as they are. A configured rate field
                                                    // missing from a row throws at [0] and ends in
                                                    // result 1.
                                                    if (!string.IsNullOrWhiteSpace(sCGST))
                                                    {
                                                        objvoucherdata.CGST = Convert.ToDecimal(row1.Where(x => x.sFieldName == sCGST).ToList()[0].FieldValue);
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(sSGST))
                                                    {
                                                        objvoucherdata.SGST = Convert.ToDecimal(row1.Where(x => x.sFieldName == sSGST).ToList()[0].FieldValue);
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(sIGST))
                                                    {
                                                        objvoucherdata.IGST = Convert.ToDecimal(row1.Where(x => x.sFieldName == sIGST).ToList()[0].FieldValue);
                                                    }
                                                    if (data.ToList().Where(x => x.sFieldName == "sNarration").Count() > 0)
                                                    {
                                                        objvoucherdata.snarration = Convert.ToString(data.ToList().Where(x => x.sFieldName == "sNarration").ToList()[0].FieldValue);
                                                    }
                                                    objvoucherdata.sRemarks = "";
                                                    // iTagValue carries the selected multi-entity tag,
                                                    // or 0 without one. sMonth and sYear let a later
                                                    // save detect that the voucher moved to another
                                                    // month.
                                                    objvoucherdata.iTagValue = iSubLedgerTag;
                                                    objvoucherdata.sMonth = _Month;
                                                    objvoucherdata.sYear = _Year;
                                                    objvoucherdata.iPurPmtType = 0;
                                                    // Exchange rate defaults to 1 when the header has no
                                                    // ExchangeRate field. decimal.TryParse writes 0 to
                                                    // its out value when parsing fails, so an unparsable
                                                    // rate gives 0, not 1.
                                                    decimal dblExChRate = 1;
                                                    if (data.ToList().Where(x => x.sFieldName == "ExchangeRate").Count() > 0)
                                                    {
                                                        string strExChRate = Convert.ToString(data.ToList().Where(x => x.sFieldName == "ExchangeRate").ToList()[0].FieldValue);
                                                        if (decimal.TryParse(strExChRate, out dblExChRate)) { }
                                                    }
                                                    objvoucherdata.dExchangeRate = dblExChRate;
                                                    // SelfInvVoucherNo ties records to the voucher that
                                                    // produced them. It is the abbreviation, a colon and
                                                    // the document number, so abbreviation PR with
                                                    // number 15 gives "PR:15". Self-invoice lookups and
                                                    // the exclusions below match on this text.
                                                    objvoucherdata.SelfInvVoucherNo = sAbbr + ":" + strCurrentVNO;
                                                    lstVoucherData.Add(objvoucherdata);
                                                }
                                            }
                                            else
                                            {
                                                // Per-row Account layout: each row builds its own
                                                // record with its own party taken from the row.
                                                foreach (List<MetaDataRows> row in objRows)
                                                {
                                                    List<MetaDataRows> row1 = row.Where(x => x != null).ToList();
                                                    int iProduct = Convert.ToInt32(row1.Where(x => x.sFieldName == "Product" || x.sFieldName == "Item").ToList()[0].FieldValue);
                                                    // Rows whose product is Exempted, Nil or Non-GST are
                                                    // skipped. Products missing from the lookup are
                                                    // kept, because the test only excludes known
                                                    // categories.
                                                    if (lstProductsdata.Where(x => x.iMasterId == iProduct && (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")).Count() <= 0)
                                                    {
                                                        DateTime _DateTime = Convert.ToDateTime(objBLDate.IntToDateTime(isDateInt));
                                                        string _Month = _DateTime.Month < 10 ? "0" + _DateTime.Month : Convert.ToString(_DateTime.Month);
                                                        string _Year = Convert.ToString(_DateTime.Year);
                                                        // Every kept row must carry an Amount cell, which
                                                        // serves as the taxable value for the rate
                                                        // calculation below.
                                                        decimal dblAmount = Convert.ToDecimal(row1.Where(x => x.sFieldName == "Amount").ToList()[0].FieldValue);
                                                        ClsRMCVoucherData objvoucherdata = new ClsRMCVoucherData();
                                                        objvoucherdata.iVoucherType = iVoucherType;
                                                        objvoucherdata.Date = isDateInt;
                                                        objvoucherdata.sVoucherName = strVType[0].Name;
                                                        objvoucherdata.sVNO = strCurrentVNO;
                                                        if (data.ToList().Where(x => x.sFieldName == "BillNo").Count() > 0)
                                                        {
                                                            objvoucherdata.sBillNo = Convert.ToString(data.ToList().Where(x => x.sFieldName == "BillNo").ToList()[0].FieldValue);
                                                        }
                                                        if (data.ToList().Where(x => x.sFieldName == "BillDate").Count() > 0)
                                                        {
                                                            objvoucherdata.iBillDate = Convert.ToInt32(data.ToList().Where(x => x.sFieldName == "BillDate").ToList()[0].FieldValue);
                                                        }
                                                        // The row's Account gives both the book number and
                                                        // the party name. When a sub ledger is chosen, its
                                                        // name then replaces the account name.
                                                        if (row1.Where(x => x.sFieldName == "Account").Count() > 0)
                                                        {
                                                            objvoucherdata.iBookNo = Convert.ToInt32(row1.Where(x => x.sFieldName == "Account").ToList()[0].FieldValue);
                                                            objvoucherdata.sCutsVendor = Convert.ToString(row1.Where(x => x.sFieldName == "Account").ToList()[0].FieldText);
                                                        }
                                                        objvoucherdata.iSubLedger = iSubLedgerBook;
                                                        if (iSubLedgerBook > 0)
                                                        {
                                                            objvoucherdata.sCutsVendor = strSubledger;
                                                        }
                                                        objvoucherdata.Amount = dblAmount;
                                                        objvoucherdata.iProductCode = iProduct;
                                                        if (lstProductsdata.Where(x => x.iMasterId == iProduct).Count() > 0)
                                                        {
                                                            objvoucherdata.sProductName = lstProductsdata.Where(x => x.iMasterId == iProduct).ToList()[0].Name;
                                                            objvoucherdata.sProductCategory = lstProductsdata.Where(x => x.iMasterId == iProduct).ToList()[0].ProdCategory;
                                                            objvoucherdata.iUnits = lstProductsdata.Where(x => x.iMasterId == iProduct).ToList()[0].iUnit;
                                                        }
                                                        // Units text comes from the row's Units cell rather
                                                        // than the product record, and quantity is fixed at
                                                        // 1 for this layout.
                                                        if (row1.Where(x => x.sFieldName == "Units").Count() > 0)
                                                        {
                                                            objvoucherdata.sUnits = Convert.ToString(row1.Where(x => x.sFieldName == "Units").ToList()[0].FieldValue);
                                                        }
                                                        objvoucherdata.dQty = 1;
                                                        // Here the tax cells hold amounts, and the rate is
                                                        // derived as amount × 100 ÷ taxable value, rounded
                                                        // to 2 places. Amount 1000 with crt 90 gives CGST 9
                                                        // and CGSTAmount 90. A zero Amount gives rate 0
                                                        // instead of dividing by zero, and a missing cell
                                                        // sets both values to 0.
                                                        if (row1.Where(x => x.sFieldName == "crt").Count() > 0)
                                                        {
                                                            // A blank cell is turned into null, and
                                                            // Convert.ToDecimal returns 0 for null, so an empty
                                                            // tax cell counts as no tax rather than throwing.
                                                            object RCMCGST = row1.Where(x => x.sFieldName == "crt").ToList()[0].FieldValue.ToString() == "" ? null : row1.Where(x => x.sFieldName == "crt").ToList()[0].FieldValue;
                                                            decimal dblSGST = Convert.ToDecimal(RCMCGST);
                                                            decimal dblSGSTRate = dblAmount == 0 ? 0 : Math.Round(dblSGST * 100 / dblAmount, 2);
                                                            objvoucherdata.CGST = dblSGSTRate;
                                                            objvoucherdata.CGSTAmount = dblSGST;
                                                        }
                                                        else
                                                        {
                                                            objvoucherdata.CGST = 0.00M;
                                                            objvoucherdata.CGSTAmount = 0.00M;
                                                        }
                                                        if (row1.Where(x => x.sFieldName == "srt").Count() > 0)
                                                        {
                                                            object RCMSGST = row1.Where(x => x.sFieldName == "srt").ToList()[0].FieldValue == "" ? null : row1.Where(x => x.sFieldName == "srt").ToList()[0].FieldValue;
                                                            decimal dblSGST = Convert.ToDecimal(RCMSGST);
                                                            decimal dblSGSTRate = dblAmount == 0 ? 0 : Math.Round(dblSGST * 100 / dblAmount, 2);
                                                            objvoucherdata.SGST = dblSGSTRate;
                                                            objvoucherdata.SGSTAmount = dblSGST;
                                                        }
                                                        else
                                                        {
                                                            objvoucherdata.SGST = 0.00M;
                                                            objvoucherdata.SGSTAmount = 0.00M;
                                                        }
                                                        if (row1.Where(x => x.sFieldName == "irt").Count() > 0)
                                                        {
                                                            object RCMIGST = row1.Where(x => x.sFieldName == "irt").ToList()[0].FieldValue.ToString() == "" ? null : row1.Where(x => x.sFieldName == "irt").ToList()[0].FieldValue;
                                                            decimal dblSGST = Convert.ToDecimal(RCMIGST);
                                                            decimal dblSGSTRate = dblAmount == 0 ? 0 : Math.Round(dblSGST * 100 / dblAmount, 2);
                                                            objvoucherdata.IGST = dblSGSTRate;
                                                            objvoucherdata.IGSTAmount = dblSGST;
                                                        }
                                                        else
                                                        {
                                                            objvoucherdata.IGST = 0.00M;
                                                            objvoucherdata.IGSTAmount = 0.00M;
                                                        }
                                                        if (data.ToList().Where(x => x.sFieldName == "sNarration").Count() > 0)
                                                        {
                                                            objvoucherdata.snarration = Convert.ToString(data.ToList().Where(x => x.sFieldName == "sNarration").ToList()[0].FieldValue);
                                                        }
                                                        if (row1.Where(x => x.sFieldName == "sRemarks").Count() > 0)
                                                        {
                                                            objvoucherdata.sRemarks = Convert.ToString(row1.Where(x => x.sFieldName == "sRemarks").ToList()[0].FieldValue);
                                                        }
                                                        objvoucherdata.iTagValue = iSubLedgerTag;
                                                        objvoucherdata.sMonth = _Month;
                                                        objvoucherdata.sYear = _Year;
                                                        // The payment type is 0 in the vendor layout and 1
                                                        // here. iIsIGST is fixed at 2 for every record this
                                                        // layout builds.
                                                        objvoucherdata.iPurPmtType = 1;
                                                        objvoucherdata.iIsIGST = 2;

                                                        decimal dblExChRate = 1;
                                                        if (data.ToList().Where(x => x.sFieldName == "ExchangeRate").Count() > 0)
                                                        {
                                                            string strExChRate = Convert.ToString(data.ToList().Where(x => x.sFieldName == "ExchangeRate").ToList()[0].FieldValue);
                                                            if (decimal.TryParse(strExChRate, out dblExChRate)) { }
                                                        }
                                                        objvoucherdata.dExchangeRate = dblExChRate;
                                                        objvoucherdata.SelfInvVoucherNo = sAbbr + ":" + strCurrentVNO;
                                                        lstVoucherData.Add(objvoucherdata);
                                                    }
                                                }
                                            }

                                            // Once the current voucher has produced records,
                                            // stored RCM rows for the same period, books and tag
                                            // filter are gathered. The first pass covers every Tag
                                            // 0 type, using its section columns and gross column,
                                            // and the second covers every Tag 1 type. When no
                                            // records were produced, nothing is gathered and the
                                            // response is Result 0.
                                            if (lstVoucherData.Count > 0)
                                            {
                                                int iCount = 0;
                                                List<ClsRMCVoucherData> lstRCMVoucherData = new List<ClsRMCVoucherData>();
                                                List<IdNameTag> lstPaymentType = lstRCMVTypes.Where(x => Convert.ToInt32(x.Tag) == 0).ToList();
                                                if (lstPaymentType.Count > 0)
                                                {
                                                    for (int i = 0; i < lstPaymentType.Count; i++)
                                                    {
                                                        string strsColumn = string.Empty;
                                                        string strGrossVal = string.Empty;
                                                        // Each type's column names come from its RCM section
                                                        // setup. A result of 0 logs the error and returns
                                                        // result 1 with that text, stopping the merge
                                                        // part-way.
                                                        int iResultOutput = objBLPref.GetRMCSectionDetailsColumnVlaues(iCompanyId, lstPaymentType[i].ID, ref strsColumn, ref strGrossVal, ref error);
                                                        if (iResultOutput == 0) { FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] RCMExceed : " + error); return Json(new { result = 1, msg = error }); }
                                                        // iCount records whether lstRCMVoucherData has been
                                                        // assigned yet. The first call's list replaces the
                                                        // empty starting list, and later lists are appended
                                                        // to it.
                                                        if (iCount == 0)
                                                        {
                                                            lstRCMVoucherData = objBLPref.GetRCMExistPurchaseVoucherData(iCompanyId, lstPaymentType[i].ID, iFromDate, iToDate, strsColumn, strGrossVal, bMultiEntity, sTagFieldName, strTagFilter, bRCMMonthly, 0, strBookIds);
                                                            iCount = 1;
                                                        }
                                                        else
                                                        {
                                                            List<ClsRMCVoucherData> lstRCMVoucherData1 = new List<ClsRMCVoucherData>();
                                                            lstRCMVoucherData1 = objBLPref.GetRCMExistPurchaseVoucherData(iCompanyId, lstPaymentType[i].ID, iFromDate, iToDate, strsColumn, strGrossVal, bMultiEntity, sTagFieldName, strTagFilter, bRCMMonthly, 0, strBookIds);
                                                            lstRCMVoucherData.AddRange(lstRCMVoucherData1);
                                                        }
                                                    }
                                                }
                                                // Reset for the payment pass. On its first call,
                                                // rows already gathered from the purchase pass are
                                                // appended to rather than replaced.
                                                iCount = 0;
                                                List<IdNameTag> lstRccVouType = lstRCMVTypes.Where(x => Convert.ToInt32(x.Tag) == 1).ToList();
                                                if (lstRccVouType.Count > 0)
                                                {
                                                    for (int i = 0; i < lstRccVouType.Count; i++)
                                                    {
                                                        string strsColumn = string.Empty;
                                                        int iResultOutput = objBLPref.GetRMCSectionDetailsColumns(iCompanyId, lstRccVouType[i].ID, ref strsColumn, ref error);
                                                        if (iResultOutput == 0) { FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] RCMExceed : " + error); return Json(new { result = 1, msg = error }); }
                                                        if (iCount == 0)
                                                        {
                                                            if (lstRCMVoucherData.Count > 0)
                                                            {
                                                                List<ClsRMCVoucherData> lstRCMVoucherData1 = new List<ClsRMCVoucherData>();
                                                                lstRCMVoucherData1 = objBLPref.GetRCMExistPaymentVoucherData(iCompanyId, lstRccVouType[i].ID, iFromDate, iToDate, strsColumn, bMultiEntity, sTagFieldName, strTagFilter, bRCMMonthly, 0, strBookIds);
                                                                lstRCMVoucherData.AddRange(lstRCMVoucherData1);
                                                                iCount = 1;
                                                            }
                                                            else
                                                            {
                                                                lstRCMVoucherData = objBLPref.GetRCMExistPaymentVoucherData(iCompanyId, lstRccVouType[i].ID, iFromDate, iToDate, strsColumn, bMultiEntity, sTagFieldName, strTagFilter, bRCMMonthly, 0, strBookIds);
                                                                iCount = 1;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            List<ClsRMCVoucherData> lstRCMVoucherData1 = new List<ClsRMCVoucherData>();

                                                            lstRCMVoucherData1 = objBLPref.GetRCMExistPaymentVoucherData(iCompanyId, lstRccVouType[i].ID, iFromDate, iToDate, strsColumn, bMultiEntity, sTagFieldName, strTagFilter, bRCMMonthly, 0, strBookIds);
                                                            lstRCMVoucherData.AddRange(lstRCMVoucherData1);
                                                        }
                                                    }
                                                }
                                                // A new voucher simply adds its records to the
                                                // stored ones. When editing, stored rows with the
                                                // same voucher type and number as the current
                                                // records are removed first, so the voucher's saved
                                                // rows aren't counted twice. With stored rows for
                                                // numbers 10 and 11 and number 11 being edited, the
                                                // 11 rows are replaced by the current ones.
                                                if (!bEditing)
                                                {
                                                    if (lstRCMVoucherData == null)
                                                    {
                                                        lstRCMVoucherData = new List<ClsRMCVoucherData>();
                                                    }
                                                    lstRCMVoucherData.AddRange(lstVoucherData);
                                                }
                                                else if (bEditing)
                                                {
                                                    if (lstRCMVoucherData != null)
                                                    {
                                                        lstRCMVoucherData = lstRCMVoucherData.Where(x => !lstVoucherData.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO)).ToList();
                                                        lstRCMVoucherData.AddRange(lstVoucherData);
                                                    }
                                                }
                                                // Looks up the self-invoice already posted for this
                                                // period and tag filter without a book restriction.
                                                // The number found is returned to the client as
                                                // SelfInvStatus.
                                                string strMonthlySelfInvVouNo = objBLGen.GetRCMSelfInvoiceExistsVoucherNo(iCompanyId, bRCMMonthly, iFromDate, iToDate, strTagFilter, ref error, "");
                                                if (lstRCMVoucherData != null)
                                                {
                                                    // An empty merged list means no RCM rows exist for
                                                    // the period, and the response falls through to
                                                    // Result 0.
                                                    if (lstRCMVoucherData.Count > 0)
                                                    {
                                                        bool bRCMCalculate = false;
                                                        bool bClearData = false;
                                                        error = string.Empty;
                                                        // The self-invoice type id is returned as iRCMVType
                                                        // so the client knows which voucher type to post
                                                        // into.
                                                        int iRCMSelfInvVType = lstRCMVTypes.Where(x => Convert.ToInt32(x.Tag) == 2).ToList()[0].ID;
                                                        // Repeats the self-invoice lookup limited to
                                                        // strBookIds. A non-empty number means a
                                                        // self-invoice already covers these parties in the
                                                        // period, which sets bRCMCalculate and changes how
                                                        // the returned list is built.
                                                        string strSelfInvVouNo = objBLGen.GetRCMSelfInvoiceExistsVoucherNo(iCompanyId, bRCMMonthly, iFromDate, iToDate, strTagFilter, ref error, strBookIds);
                                                        if (!string.IsNullOrEmpty(strSelfInvVouNo))
                                                        {
                                                            bRCMCalculate = true;
                                                        }
                                                        // Monthly mode only: the self-invoice linked to this
                                                        // voucher's SelfInvVoucherNo is found and its stored
                                                        // rows are read. Only the first self-invoice number
                                                        // returned is used.
                                                        if (bRCMMonthly)
                                                        {
                                                            error = string.Empty;
                                                            List<string> strSelfInvoiceVNos = objBLGen.GetSelfInvoiceVoucherNoByVNo(lstVoucherData[0].SelfInvVoucherNo, ref error);
                                                            if (strSelfInvoiceVNos.Count > 0)
                                                            {
                                                                error = string.Empty;
                                                                List<ClsRMCVoucherData> selfinvoicelist = objBLPref.GetSelfInvoicesData(iCompanyId, strSelfInvoiceVNos[0], ref error);
                                                                if (selfinvoicelist != null && selfinvoicelist.Count > 0)
                                                                {
                                                                    List<ClsRMCVoucherData> currentselfinvoicelist = selfinvoicelist.Where(x => x.SelfInvVoucherNo == lstVoucherData[0].SelfInvVoucherNo).ToList();
                                                                    if (currentselfinvoicelist.Count > 0)
                                                                    {
                                                                        DateTime _DateTime = Convert.ToDateTime(objBLDate.IntToDateTime(currentselfinvoicelist[0].Date));
                                                                        string _Month = _DateTime.Month < 10 ? "0" + _DateTime.Month : Convert.ToString(_DateTime.Month);
                                                                        string _Year = Convert.ToString(_DateTime.Year);
                                                                        // The voucher leaves its self-invoice when any of
                                                                        // these hold: the month or year differs (stored
                                                                        // "02", current "03"), the self-invoice's book is no
                                                                        // longer among this voucher's books, the sub ledger
                                                                        // changed with sub ledger on, or the tag changed
                                                                        // with multi-entity on.
                                                                        if ((_Month != lstVoucherData[0].sMonth || _Year != lstVoucherData[0].sYear) ||
                                                                            lstBook.Where(x => x.Name == Convert.ToString(currentselfinvoicelist[0].iBookNo)).Count() <= 0 ||
                                                                            (bSubLedger && iSubLedgerBook != currentselfinvoicelist[0].iSubLedger) ||
                                                                            (bMultiEntity && (iSubLedgerTag != currentselfinvoicelist[0].iTagValue)))
                                                                        {
                                                                            // The other vouchers' rows are reposted through
                                                                            // PostMonthDiffRCMVouchers under the first remaining
                                                                            // row's type and date. When this voucher was the
                                                                            // only contributor, the self-invoice voucher itself
                                                                            // is deleted instead. Either outcome is only logged,
                                                                            // and the method carries on.
                                                                            selfinvoicelist = selfinvoicelist.Where(x => x.SelfInvVoucherNo != lstVoucherData[0].SelfInvVoucherNo).ToList();
                                                                            if (selfinvoicelist.Count > 0)
                                                                            {
                                                                                int iCreated = objBLPref.PostMonthDiffRCMVouchers(iCompanyId, selfinvoicelist[0].iVoucherType, selfinvoicelist, selfinvoicelist[0].Date, bMultiEntity, true, objTransactionData);
                                                                                if (iCreated > 0)
                                                                                {
                                                                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] RCMExceed : Data posted successfully.");
                                                                                }
                                                                                else
                                                                                {
                                                                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] RCMExceed :  Self Invoices data posted failed.");
                                                                                }
                                                                            }
                                                                            else
                                                                            {

                                                                                if (currentselfinvoicelist != null && currentselfinvoicelist.Count > 0)
                                                                                {
                                                                                    string vNo = currentselfinvoicelist[0].sVNO;
                                                                                    if (vNo != "")
                                                                                    {
                                                                                        Focus.Transactions.BL.Transactions tranObj = new Focus.Transactions.BL.Transactions();
                                                                                        // Deletes the self-invoice by its own voucher type
                                                                                        // and number, using the company and user ids carried
                                                                                        // in objTransactionData. On failure the first
                                                                                        // reported error is logged.
                                                                                        Focus.Transactions.DataStructs.VoucherDeleteStatus delResult = tranObj.DeleteVoucher(currentselfinvoicelist[0].iVoucherType, vNo, objTransactionData.iLogId, objTransactionData.iCompId, objTransactionData.iLoginId);
                                                                                        if (delResult.Deleted)
                                                                                        {
                                                                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] RCMExceed : Self Invoice deleted successfully.");
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] RCMExceed : DeleteRowSelfInvoicesVoucher : Self Invoice delete failed - " + delResult.Errors[0].ToString());
                                                                                        }
                                                                                    }
                                                                                }

                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            string strOutputCurrentVoucherData = string.Empty;
                                                            string result = string.Empty;
                                                            string strCurrentVoucherData = string.Empty;
                                                            List<ClsRMCVoucherData> lstVoucherData1 = new List<ClsRMCVoucherData>();
                                                            bClearData = false;
                                                            int iCurrentVType = iVoucherType;
                                                            string sCurrentVNO = strCurrentVNO;
                                                            // lstRCMVoucherData1 refers to the same merged list
                                                            // and is narrowed below, while lstRCMVoucherData is
                                                            // reassigned to the list that is returned.
                                                            List<ClsRMCVoucherData> lstRCMVoucherData1 = lstRCMVoucherData;
                                                            // Without an existing self-invoice for these books,
                                                            // only the current voucher's records are returned,
                                                            // formatted by BindVouchersData into msg.
                                                            if (!bRCMCalculate)
                                                            {
                                                                lstVoucherData1 = lstRCMVoucherData1.Where(x => x.iVoucherType == iCurrentVType && x.sVNO == sCurrentVNO).ToList();
                                                                lstRCMVoucherData = lstVoucherData1;
                                                                result = BindVouchersData(lstVoucherData1, ref strOutputCurrentVoucherData);
                                                            }
                                                            else
                                                            {
                                                                // With an existing self-invoice, the returned list
                                                                // starts with the current voucher's records and is
                                                                // followed by stored rows of other vouchers
                                                                // belonging to that self-invoice.
                                                                // BindCurrentVouchersData formats those other rows
                                                                // into ResultOutput. If the self-invoice has no
                                                                // stored rows, the full merged list is kept.
                                                                List<ClsRMCVoucherData> selfinvoicelist = new List<ClsRMCVoucherData>();
                                                                if (!string.IsNullOrWhiteSpace(strSelfInvVouNo))
                                                                {
                                                                    selfinvoicelist = objBLPref.GetSelfInvoicesData(iCompanyId, strSelfInvVouNo, ref error);
                                                                }
                                                                lstVoucherData1 = lstRCMVoucherData1.Where(x => x.iVoucherType == iCurrentVType && x.sVNO == sCurrentVNO).ToList();
                                                                result = BindVouchersData(lstVoucherData1, ref strOutputCurrentVoucherData);
                                                                if (selfinvoicelist.Count > 0)
                                                                {
                                                                    lstRCMVoucherData1 = lstRCMVoucherData1.Where(x => selfinvoicelist.Any(y => y.SelfInvVoucherNo == x.SelfInvVoucherNo)).ToList();
                                                                    lstRCMVoucherData = lstVoucherData1;
                                                                    // Rows carrying the current voucher's
                                                                    // SelfInvVoucherNo are removed from the
                                                                    // other-voucher part, so the current records appear
                                                                    // only once in the concatenated list.
                                                                    lstRCMVoucherData1 = lstRCMVoucherData1.Where(x => x.SelfInvVoucherNo != sAbbr + ":" + strCurrentVNO).ToList();
                                                                    lstRCMVoucherData = lstRCMVoucherData.Concat(lstRCMVoucherData1).ToList();
                                                                    strCurrentVoucherData = BindCurrentVouchersData(lstRCMVoucherData1);
                                                                }
                                                            }
                                                            // BindVouchersData may fill
                                                            // strOutputCurrentVoucherData. Result 4 is returned
                                                            // only while that stays empty, carrying the
                                                            // formatted text as msg, the other vouchers' text as
                                                            // ResultOutput, the rows and flags in RCMDataList,
                                                            // and the unrestricted self-invoice number as
                                                            // SelfInvStatus.
                                                            if (string.IsNullOrEmpty(strOutputCurrentVoucherData))
                                                            {
                                                                RCMExceedW objRCMData = new RCMExceedW();
                                                                // The client gets back the parsed voucher it sent,
                                                                // along with the RCM rows, the mode flags, the
                                                                // voucher prefix, the self-invoice type and the
                                                                // posted self-invoice number.
                                                                objRCMData.VoucherData = objVt;
                                                                objRCMData.RCMData = lstRCMVoucherData;
                                                                objRCMData.bReverseCharge = bRCMMonthly;
                                                                objRCMData.bRCMCalculate = bRCMCalculate;
                                                                objRCMData.bClearData = bClearData;
                                                                objRCMData.bMultiEntity = bMultiEntity;
                                                                objRCMData.sVoucherPrx = sPrx;
                                                                objRCMData.iRCMVType = iRCMSelfInvVType;
                                                                objRCMData.sSelfInvoicePostedVNo = strSelfInvVouNo;
                                                                return Json(new { result = 4, msg = result, ResultOutput = strCurrentVoucherData, RCMDataList = objRCMData, SelfInvStatus = strMonthlySelfInvVouNo });
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    #endregion
                    #endregion
                }
                // Reached whenever no branch has returned yet. That includes a null
                // deserialization, a missing self-invoice type, a voucher type outside the RCM
                // list, no records built, an empty merged list, or non-empty output from
                // BindVouchersData.
                return Json(new { Result = 0, msg = "" });
            }
            catch (Exception e)
            {
                // An exception is logged with its message and sent back as result 1, so the client
                // shows the message instead of an error page.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [GSTTriggerController] RCMExceed : " + e.Message);
                return Json(new { result = 1, msg = e.Message });
            }
        }
    }
}
