/*
 * Two POST actions for GST voucher and account triggers. QRCodeforB2C takes a voucher as JSON and
 * runs it through a chain of checks on preferences, e-invoice setup, voucher fields, approval
 * state and business type. For a B2C voucher with no e-invoice record it builds a UPI payment URI
 * followed by seller and invoice text, and writes that text to the voucher's QRCode extra field.
 * GSTINStateLoad handles customer, vendor or SGSTIN accounts that carry a valid GSTIN: it resolves
 * the account's master id from its code and passes it to the preference layer. Both actions store
 * the company id in Session before calling the controller's objBLPreferences and objBLGen
 * instances.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Returns (0, message) only for the specific validation failures below and (1, "") in
        /// every other case, including skipped checks; ValidateInput(false) lets the raw JSON
        /// through request validation even when field values contain markup-like characters.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult QRCodeforB2C(string objVoucher)
        {
            // A null or empty payload skips all work and reaches the final (1, "") return.
            if (!string.IsNullOrEmpty(objVoucher))
            {
                var xmlMsg = string.Empty;
                MetaDataVoucher iamx;
                // With NullValueHandling.Ignore, JSON nulls leave properties at their defaults
                // instead of assigning null to them.
                JsonSerializerSettings jss = new JsonSerializerSettings();
                jss.NullValueHandling = NullValueHandling.Ignore;
                iamx = JsonConvert.DeserializeObject<MetaDataVoucher>(objVoucher, jss);
                if (iamx != null)
                {
                    // The first header entry carries the session-level values (lite flag, session
                    // id, company, voucher type), so the header must not be empty; the remaining
                    // entries are the voucher's named fields.
                    var H1 = iamx.data.header.ToList()[0];

                    var vfields = iamx.data.header.ToList().Skip(1).ToList();
                    // Null entries are dropped here so that every later lookup on sFieldName can
                    // dereference each item.
                    vfields = vfields.ToList().Where(x => x != null).ToList();

                    bool isLyteVer = H1.LiteVersion;
                    Session["bValreNix_Version"] = isLyteVer;

                    var objsessionid = H1.SessionId;

                    int iCompId = H1.CompanyId;
                    Session["CompanyId"] = iCompId;

                    // The year id comes from the company alone and is used only to select the GST
                    // preferences row.
                    int year_id = FConvert.GetYearId(iCompId);

                    GSTPreferences objPref = objBLPreferences.GetPreferencesDetails(iCompId, year_id, ref xmlMsg);
                    // An iCDId of 0 or less means no preferences exist for this company and year,
                    // and the request ends as (1, "").
                    if (objPref != null && objPref.iCDId > 0)
                    {
                        // B2C QR generation must be switched on in preferences, and an e-invoice
                        // configuration (iEInvoiceId > 0) must also exist; if either is missing
                        // the request falls through as (1, "").
                        if (objPref.bQRCodeforB2C)
                        {
                            var objEInvoice = objBLPreferences.GetEInvoiceDetails(iCompId, ref xmlMsg);
                            if (objEInvoice.iEInvoiceId > 0)
                            {

                                int iVType = H1.iVoucherType;
                                // DocNo supplies the reference number used for every later lookup
                                // and update. The date is read from FieldText, so the invoice date
                                // printed in the text is the voucher's display text and not its
                                // stored value. Both fields must be present, because indexing [0]
                                // on an empty match throws.
                                string iRefNumber = Convert.ToString(vfields.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                                var dtVoucherDate = Convert.ToString(vfields.Where(x => x.sFieldName == "Date").ToList()[0].FieldText);

                                //check voucherheader fld - qrcode
                                var bAllowQRCode = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "QRCode", 1, ref xmlMsg);
                                // The voucher type must define a header field named QRCode, which
                                // is the same field that UpdateExtraFieldData writes at the end.
                                if (bAllowQRCode)
                                {
                                    // The mapping check applies only to vouchers that have a
                                    // QRCode field; an unmapped voucher type is the first case
                                    // that returns 0 with a message.
                                    var bVoucherMapping = objBLGen.IsVoucherMapped(iVType, ref xmlMsg);
                                    if (!bVoucherMapping)
                                        return Json(new t<int, string>(0, "Voucher does not mapped in preferences level."));

                                    //check the required condition for generating QRCode.
                                    //Authorisation check for InEditMode...
                                    xmlMsg = string.Empty;

                                    int iSuspend = 0;
                                    // The decision uses iSuspend, which is filled through ref, and
                                    // not the bool result. When BL_General.bAuthCheck is false,
                                    // iSuspend is forced to 1, so generation goes ahead whatever
                                    // the lookup returned. A value of 0 skips everything and
                                    // returns (1, "").
                                    bool isSuspended = objBLGen.IsVoucherSuspended(iCompId, iVType, iRefNumber, ref iSuspend, ref xmlMsg);
                                    if (BL_General.bAuthCheck == false)
                                        iSuspend = 1;
                                    if (iSuspend > 0)
                                    {

                                        // GstNoType is resolved in layers: the account's
                                        // BusinessType first, then a single matching section name,
                                        // then the voucher's stored BusinessTypes value. Each
                                        // later layer overrides an earlier one when it applies.
                                        var GstNoType = "";
                                        string iPartyAc = string.Empty;
                                        string iCustAC = string.Empty;
                                        int iLedgerId = 0;
                                        int isubLedgerId = 0;

                                        bool isSubleddger = false;

                                        // When sub-ledgers are enabled for GST, the party is
                                        // identified through the sub-ledger field, and a missing
                                        // sub-ledger is a hard error.
                                        if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                                        {
                                            isSubleddger = true;
                                            var Mastersname = objBLGen.GetMastersInfo(iCompId, ref xmlMsg);
                                            if (Mastersname == null)
                                            {
                                                Mastersname = new List<IdNameTag>();
                                            }
                                            string sSubLedgerMasterName = string.Empty;
                                            // The name of the master whose ID is 50 is used as the
                                            // voucher field name that holds the sub-ledger id. If
                                            // there is no such master, the name stays empty,
                                            // nothing matches, and iCustAC stays empty.
                                            if (Mastersname.Where(x => x.ID == 50).Count() > 0)
                                            {
                                                sSubLedgerMasterName = Mastersname.Where(x => x.ID == 50).ToList()[0].Name;
                                            }
                                            if (vfields.Where(x => x.sFieldName == sSubLedgerMasterName).Count() > 0)
                                            {
                                                iCustAC = Convert.ToString(vfields.Where(x => x.sFieldName == sSubLedgerMasterName).ToList()[0].FieldValue);
                                            }
                                            int subledId = 0;
                                            // Parse failure leaves subledId at 0, so an empty or
                                            // non-numeric value ends in the "Sub Legder is not
                                            // selected" error; for example, "" gives 0 and returns
                                            // 0.
                                            if (int.TryParse(iCustAC, out subledId))
                                            { }
                                            if (subledId > 0)
                                            {
                                                isubLedgerId = subledId;
                                            }
                                            else
                                            {
                                                return Json(new t<int, string>(0, "Sub Legder is not selected"));
                                            }
                                        }
                                        // The voucher category picks which field holds the party
                                        // account: 1 or 3 reads CustomerAC, 2 or 4 reads VendorAC,
                                        // and 5 to 8 reads Account. Any other category leaves
                                        // iPartyAc empty. The chosen field must exist, because [0]
                                        // is taken without a count check.
                                        int voucherny = objBLGen.GetTypeOfVoucher(iVType, ref xmlMsg);


                                        if (voucherny == 1 || voucherny == 3)
                                        {
                                            iPartyAc = Convert.ToString(vfields.Where(x => x.sFieldName == "CustomerAC").ToList()[0].FieldValue);
                                        }
                                        else if (voucherny == 2 || voucherny == 4)
                                        {
                                            iPartyAc = Convert.ToString(vfields.Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue);
                                        }
                                        else if (voucherny >= 5 && voucherny <= 8)
                                        {
                                            iPartyAc = Convert.ToString(vfields.Where(x => x.sFieldName == "Account").ToList()[0].FieldValue);
                                        }

                                        int intaccount = 0;
                                        // An empty or unparseable party value leaves intaccount at
                                        // 0, and the account lookup then runs with "0".
                                        if (int.TryParse(iPartyAc, out intaccount)) { }

                                        List<ValidateAccount> account = new List<ValidateAccount>();

                                        // With sub-ledgers enabled, the sub-ledger's data replaces
                                        // the party account's data as the source of BusinessType.
                                        if (isSubleddger)
                                        {
                                            account = objBLGen.GetSubLedgerData(iCompId, isubLedgerId.ToString(), ref xmlMsg);
                                        }
                                        else
                                        {
                                            account = objBLGen.GetAccountData(iCompId, intaccount.ToString(), ref xmlMsg);
                                        }

                                        // Only the first returned row's BusinessType is used; a
                                        // null or empty result leaves GstNoType as "".
                                        if (account != null)
                                        {
                                            if (account.Count > 0)
                                            {
                                                GstNoType = account[0].BusinessType;
                                            }
                                        }
                                        // For TCS/TDS Sections Data 
                                        var l_Masters = new BLPreferences().GetSectionsDataforEwayBill(iCompId, ref xmlMsg);
                                        // Exactly one section row for this voucher type makes its
                                        // section name the classification. Zero rows, or more than
                                        // one, fall through to the business-type lookup. l_Masters
                                        // is enumerated directly, so it must be non-null.
                                        if (l_Masters.Where(x => x.iVoucherType == iVType).Count() == 1)
                                        {
                                            GstNoType = l_Masters.Where(x => x.iVoucherType == iVType).ToList()[0].sSectionName;
                                        }
                                        else
                                        {
                                            // Only a result of 0 triggers a read of the
                                            // BusinessTypes value already stored on this voucher,
                                            // found through its header id. A non-empty stored
                                            // value overrides the account's classification; any
                                            // other result keeps it.
                                            int iResult = objBLPreferences.GetBusinessTypeFrom(iCompId, iVType, ref xmlMsg);
                                            if (iResult == 0)
                                            {
                                                var btype = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVType, "BusinessTypes", 1, ref xmlMsg);
                                                if (btype)
                                                {
                                                    int iHeaderId = objBLGen.GetHeaderId(iCompId, iVType, iRefNumber);
                                                    string strBusinessType = objBLGen.GetBusinessType(iVType, iHeaderId, ref xmlMsg);
                                                    if (!string.IsNullOrEmpty(strBusinessType))
                                                    {
                                                        GstNoType = strBusinessType;
                                                    }
                                                }
                                            }
                                        }

                                        // The comparison is exact and case-sensitive. Any
                                        // classification other than "B2C" returns (1, "") and
                                        // leaves the QRCode field untouched.
                                        if (GstNoType == "B2C")
                                        {

                                            if (objPref != null && objPref.iCDId > 0)
                                            {
                                                BLEInvoice objBLEInvoice = new BLEInvoice();
                                                GenEInvoiceData data = objBLEInvoice.GetGenEInvoiceData(iCompId, iVType, iRefNumber, ref xmlMsg);
                                                // A positive iId means an e-invoice record already
                                                // exists for this voucher number. In that case QR
                                                // generation is refused with the message below, and
                                                // only a voucher without such a record continues.
                                                if (data.iId <= 0)
                                                {
                                                    DataTable dtB2CQRcodeEntryData = objBLPreferences.GetB2CQRcodeEntryData(iCompId, objPref, iVType, iRefNumber, GstNoType, ref xmlMsg);
                                                    // A null table returns 0 with whatever message the
                                                    // data call left in xmlMsg. A table with zero rows
                                                    // falls through to the final (1, "") without
                                                    // updating QRCode.
                                                    if (dtB2CQRcodeEntryData != null)
                                                    {
                                                        if (dtB2CQRcodeEntryData.Rows.Count > 0)
                                                        {
                                                            var userInNum = string.Empty;
                                                            List<B2CQRcodeEntryData> qRcodeEntryData = objBLGen.ConvertToList<B2CQRcodeEntryData>(dtB2CQRcodeEntryData);
                                                            // The UPI URI is built step by step: the payee
                                                            // address follows pa=, and the name (pn), note (tn),
                                                            // amount (am), currency (cu) and mode parameters are
                                                            // appended later in that order.
                                                            string sQRString = "upi://pay?pa=";

                                                            B2CQRData objB2CQRData = new B2CQRData();
                                                            // A positive iTag means the bank details come from
                                                            // the master record selected on the voucher under
                                                            // that tag. Otherwise they come from GST
                                                            // preferences. Both branches enforce the same
                                                            // required fields.
                                                            if (objPref.iTag > 0)
                                                            {
                                                                int iMasterId = 0;
                                                                var Mastersname = objBLGen.GetMastersInfo(iCompId, ref xmlMsg);
                                                                if (Mastersname == null)
                                                                {
                                                                    Mastersname = new List<IdNameTag>();
                                                                }
                                                                var sName = objBLGen.GetMasterTableName(iCompId, objPref.iTag, ref xmlMsg);
                                                                // The default field name is the part of the master
                                                                // table name after its last underscore; for a table
                                                                // named "x_Branch" the voucher field looked up would
                                                                // be "Branch".
                                                                var sTagName = sName.Substring(sName.LastIndexOf("_") + 1);
                                                                if (!string.IsNullOrEmpty(sName))
                                                                {
                                                                    // A name listed in the masters info for this tag id
                                                                    // takes precedence over the name derived from the
                                                                    // table name.
                                                                    if (Mastersname.Where(x => x.ID == objPref.iTag).Count() > 0)
                                                                    {
                                                                        sTagName = Mastersname.Where(x => x.ID == objPref.iTag).ToList()[0].Name;
                                                                    }

                                                                    var selTag = vfields.Where(x => x.sFieldName == sTagName).ToList();
                                                                    if (selTag.Count > 0)
                                                                    {
                                                                        // When the tag field is absent from the voucher,
                                                                        // iMasterId stays 0 and the bank lookup runs with
                                                                        // master id 0.
                                                                        iMasterId = Convert.ToInt32(selTag[0].FieldValue);
                                                                    }
                                                                }
                                                                QRCodeBankData qRCodeBankData = objBLGen.GetMEQRCodeBankData(iCompId, objPref.iTag, iMasterId, ref xmlMsg);
                                                                objB2CQRData.SellerGstin = qRCodeBankData.sGSTIN;
                                                                // A missing UPI ID, account number or IFSC returns 0
                                                                // before any update, so whatever QRCode value is
                                                                // already stored stays as it is.
                                                                if (!string.IsNullOrEmpty(qRCodeBankData.sUPIID))
                                                                    sQRString += qRCodeBankData.sUPIID;
                                                                else
                                                                {
                                                                    return Json(new t<int, string>(0, "Selected Tag 'UPI ID' is mandatory."));
                                                                }


                                                                if (string.IsNullOrWhiteSpace(qRCodeBankData.sAccountNo) || string.IsNullOrWhiteSpace(qRCodeBankData.sBranchIFSC))
                                                                {
                                                                    return Json(new t<int, string>(0, "Selected Tag 'Account No' and 'Branch IFSC' details are mandatory."));
                                                                }

                                                                // userInNum keeps the UPI ID so it can be printed
                                                                // again in the seller section of the text block.
                                                                userInNum = qRCodeBankData.sUPIID;
                                                                objB2CQRData.PayeeBankAccountNo = qRCodeBankData.sAccountNo;
                                                                objB2CQRData.IFSC = qRCodeBankData.sBranchIFSC;

                                                                // The pn parameter carries the company name from the
                                                                // tag's bank record.
                                                                sQRString += "&pn=" + qRCodeBankData.sCompanyName;
                                                            }
                                                            else
                                                            {
                                                                // The preferences branch takes the seller GSTIN, UPI
                                                                // ID, account number, IFSC and company name from the
                                                                // GST preferences row instead of a master record.
                                                                objB2CQRData.SellerGstin = objPref.sGSTIN;
                                                                if (!string.IsNullOrEmpty(objPref.sUPIID))
                                                                   sQRString += objPref.sUPIID;
                                                                else
                                                                {
                                                                    return Json(new t<int, string>(0, "UPI Id is mandatory in GST Preferences."));
                                                                }


                                                                if (string.IsNullOrWhiteSpace(objPref.sAccountNo) || string.IsNullOrWhiteSpace(objPref.sBranchIFSC))
                                                                {
                                                                    return Json(new t<int, string>(0, "'Account No' and 'Branch IFSC' details are mandatory in GST Preferences."));
                                                                }

                                                                userInNum = objPref.sUPIID;
                                                                objB2CQRData.PayeeBankAccountNo = objPref.sAccountNo;
                                                                objB2CQRData.IFSC = objPref.sBranchIFSC;

                                                                sQRString += "&pn=" + objPref.sCompanyName;
                                                            }
                                                            objB2CQRData.INVNo = iRefNumber;
                                                            objB2CQRData.INVDt = dtVoucherDate.ToString();

                                                            // Tax totals are sums across all rows. Footer-level
                                                            // amounts are read from the first row only, because
                                                            // each footer flag there decides whether the
                                                            // voucher-level value is used.
                                                            if (qRcodeEntryData != null && qRcodeEntryData.Count > 0)
                                                            {
                                                                objB2CQRData.CGST = qRcodeEntryData.Sum(x => x.dCGSTAmount);
                                                                objB2CQRData.SGST = qRcodeEntryData.Sum(x => x.dSGSTAmount);
                                                                objB2CQRData.IGST = qRcodeEntryData.Sum(x => x.dIGSTAmount);
                                                                objB2CQRData.Cess = qRcodeEntryData.Sum(x => x.dCessAmount);

                                                                decimal dRoundOff = 0;
                                                                decimal dDiscount = 0;
                                                                decimal dOthCharges = 0;
                                                                decimal cessNonAdvol = 0;
                                                                decimal dstatecesamt = 0;
                                                                decimal dstatecesnonadvlamt = 0;

                                                                if (qRcodeEntryData[0].bFooterRoundOff == 1)
                                                                {
                                                                    dRoundOff = qRcodeEntryData[0].RoundOff;
                                                                }
                                                                if (qRcodeEntryData[0].bFooterDiscount == 1)
                                                                {
                                                                    dDiscount = qRcodeEntryData[0].Discount;
                                                                }
                                                                // Other charges come from the first row when they
                                                                // are a footer value, and are summed across rows
                                                                // otherwise. For example, with rows of 10 and 5 and
                                                                // the flag at 0 the result is 15; with the flag at 1
                                                                // it is 10.
                                                                if (qRcodeEntryData[0].bFooterOthChg == 1)
                                                                {
                                                                    dOthCharges = qRcodeEntryData[0].OtherCharges;
                                                                }
                                                                else
                                                                {
                                                                    dOthCharges = qRcodeEntryData.Sum(x => x.OtherCharges);
                                                                }
                                                                cessNonAdvol = qRcodeEntryData.Sum(x => x.CesNonAdVal);
                                                                objB2CQRData.CessNonAdvol = cessNonAdvol;
                                                                dstatecesamt = qRcodeEntryData.Sum(x => x.StateCesAmt);
                                                                dstatecesnonadvlamt = qRcodeEntryData.Sum(x => x.StateCesNonAdvlAmt);

                                                                // TotGSTAmt includes CGST, SGST, IGST, cess and
                                                                // non-ad-valorem cess, but not state cess, which is
                                                                // added only to the invoice total below.
                                                                objB2CQRData.TotGSTAmt = objB2CQRData.CGST + objB2CQRData.SGST + objB2CQRData.IGST + objB2CQRData.Cess + cessNonAdvol;
                                                                // When the summed taxable value is positive, the
                                                                // total is rebuilt as taxable value plus GST.
                                                                // Otherwise the rows' InvValue sum is used as it
                                                                // stands.
                                                                if (qRcodeEntryData.Sum(x => x.dTaxableValue) > 0)
                                                                {
                                                                    objB2CQRData.TotInvVal = qRcodeEntryData.Sum(x => x.dTaxableValue) + objB2CQRData.TotGSTAmt;
                                                                }
                                                                else
                                                                {
                                                                    objB2CQRData.TotInvVal = qRcodeEntryData.Sum(x => x.InvValue);
                                                                }
                                                                // The discount is subtracted by its magnitude,
                                                                // whatever its sign. Worked example: taxable 1000
                                                                // with CGST 90 and SGST 90 gives TotGSTAmt 180 and a
                                                                // total of 1180. A discount of -20 brings it to
                                                                // 1160, other charges of 10 to 1170, and a round-off
                                                                // of 0.4 to 1170.4.
                                                                objB2CQRData.TotInvVal = (objB2CQRData.TotInvVal - Math.Abs(dDiscount)) + dstatecesamt + dstatecesnonadvlamt + dOthCharges + dRoundOff;
                                                            }

                                                            // A total of zero or less stores an empty QRCode
                                                            // value instead of payment text. Both branches then
                                                            // return (1, "").
                                                            if (objB2CQRData.TotInvVal > 0)
                                                            {
                                                                string sNoteField = "Inv No:" + objB2CQRData.INVNo + ",Inv Dt:" + objB2CQRData.INVDt;
                                                                // The amount is written using the decimal's default
                                                                // string form under the current culture. The URI
                                                                // line ends with Environment.NewLine, and another
                                                                // "\n" is added after it when appended below.
                                                                sQRString += "&tn=" + sNoteField + "&am=" + objB2CQRData.TotInvVal + "&cu=" + "INR" + "&mode=" + "01" + Environment.NewLine;


                                                                // The stored text begins with the URI line, followed
                                                                // by a seller section and then an invoice section.
                                                                // The blank line after the IFSC line separates the
                                                                // two sections.
                                                                StringBuilder sb = new StringBuilder();
                                                                sb.AppendFormat("{0}", sQRString + "\n");
                                                                sb.AppendFormat("SELLER DETAILS:\n");
                                                                sb.AppendFormat("GSTIN - " + objB2CQRData.SellerGstin + "\n");
                                                                sb.AppendFormat("UPI ID - " + userInNum + "\n");
                                                                sb.AppendFormat("Bank A/c Number - " + objB2CQRData.PayeeBankAccountNo + "\n");
                                                                sb.AppendFormat("Bank IFSC Code - " + objB2CQRData.IFSC + Environment.NewLine + "\n");

                                                                sb.AppendFormat("INVOICE DETAILS:\n");
                                                                sb.AppendFormat("Number - " + objB2CQRData.INVNo + "\n");
                                                                sb.AppendFormat("Date - " + objB2CQRData.INVDt + "\n");
                                                                sb.AppendFormat("Amount - " + objB2CQRData.TotInvVal + "\n");
                                                                sb.AppendFormat("IGST - " + objB2CQRData.IGST + "\n");
                                                                sb.AppendFormat("CGST - " + objB2CQRData.CGST + "\n");
                                                                sb.AppendFormat("SGST - " + objB2CQRData.SGST + "\n");
                                                                sb.AppendFormat("Cess - " + objB2CQRData.Cess + "\n");
                                                                sb.AppendFormat("CessNonAdvol - " + objB2CQRData.CessNonAdvol + "\n");
                                                                sb.AppendFormat("Total Tax - " + objB2CQRData.TotGSTAmt + "\n");
                                                                // This plain text, not an encoded form, is the exact
                                                                // value passed to UpdateExtraFieldData for the
                                                                // voucher's QRCode field.
                                                                var base64 = sb.ToString();

                                                                objBLGen.UpdateExtraFieldData(iCompId, iVType, iRefNumber, "QRCode", base64, ref xmlMsg);
                                                                

                                                            }
                                                            else
                                                            {
                                                                objBLGen.UpdateExtraFieldData(iCompId, iVType, iRefNumber, "QRCode", "", ref xmlMsg);
                                                            }
                                                            // The response is (1, "") after either update
                                                            // branch; xmlMsg from the update is not inspected.
                                                            return Json(new t<int, string>(1, ""), JsonRequestBehavior.AllowGet);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The message returned here is whatever the
                                                        // entry-data call left in xmlMsg, which may be
                                                        // empty.
                                                        return Json(new t<int, string>(0, xmlMsg));
                                                    }
                                                }
                                                else
                                                {
                                                    // The reference number is put into the message so
                                                    // the user can see which invoice number is blocked.
                                                    xmlMsg = "Invoice No. '" + iRefNumber + "' was earlier raised for Einvoice and cancelled. Same Invoice no. cannot be used. ";
                                                    return Json(new t<int, string>(0, xmlMsg));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A non-B2C voucher is a normal outcome and reports
                                            // success without writing QRCode.
                                            return Json(new t<int, string>(1, ""), JsonRequestBehavior.AllowGet);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Every guard that fails without its own message ends here as (1, ""). The caller
            // therefore cannot tell a generated QR text from a skipped one.
            return Json(new t<int, string>(1, ""), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The passed iMasteridG is always replaced by the id looked up from sCode. The response is
        /// the same value built from 0 and an empty string on every path, so the caller never
        /// learns whether the load ran.
        /// </summary>
        [HttpPost]
        public ActionResult GSTINStateLoad(int MasterTypeId, int iMasteridG, string SName, int ICompId, int LoginId, string GSTIN, int iAccounttype, string sCode)
        {
            // CompanyId is written to Session before any business-layer call, in the same way as
            // the QR action.
            Session["CompanyId"] = ICompId;
            string sMsg = string.Empty;

            // Only the CUSTOMER, VENDOR and SGSTIN account categories are handled; any other
            // category returns at once.
            if (iAccounttype == (int)ENTITY_CATEGORY.CUSTOMER || iAccounttype == (int)ENTITY_CATEGORY.VENDOR || iAccounttype == (int)ENTITY_CATEGORY.SGSTIN)
            {
                if (!string.IsNullOrEmpty(GSTIN))
                {
                    BussinessEntities objBLE = new BussinessEntities();
                    // An empty GSTIN, or one that fails IsValidGSTIN, skips the load without a
                    // message or log entry.
                    if (objBLE.IsValidGSTIN(GSTIN))
                    {
                        // The account's master id is resolved from its code in the vmCore_Account
                        // master. A non-empty sMsg marks a failed lookup, which is logged instead
                        // of loaded.
                        iMasteridG = objBLPreferences.GetMasterIdByCode(ICompId, "vmCore_Account", sCode, ref sMsg);
                        if (string.IsNullOrEmpty(sMsg))
                        {
                            // The load result does not change the response.
                            bool bStatus = objBLPreferences.GSTINStateLoad(ICompId, LoginId, MasterTypeId, iMasteridG);
                        }
                        else
                        {
                            // The log entry carries a timestamp, the controller and action name,
                            // and the lookup message, so failures can be traced only through the
                            // log file.
                            FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " [GSTTriggersController] GSTINStateLoad : " + sMsg);
                        }
                    }
                }
            }
            return Json(new dw<int, string>(0, ""), JsonRequestBehavior.AllowGet);
        }
    }
}
