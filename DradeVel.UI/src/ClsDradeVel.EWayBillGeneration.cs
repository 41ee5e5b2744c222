/*
 * Validates a saved voucher's e-way bill data and then either opens the e-way bill popup or offers
 * to send an SMS. It works through a fixed sequence. Guards skip empty or excluded vouchers.
 * Register and tag settings choose the popup route (bIsClaimsReversal) or the SMS route
 * (bIs49Hnsn). Preferences or a multi-entity tag supply the supplier GSTIN and PIN, and an
 * optional e-invoice supplies buyer, shipping and dispatch values. Mapped header extra fields are
 * then read one parameter at a time into objEWayBill. Tax lines are checked against rate slabs,
 * and body lines are grouped by HSN before the popup is shown, or the SMS text is built and sent.
 */
using FControls;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Media;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel;
using System.Runtime.InteropServices;
using Focus.Common;
using System.Globalization;
using Focus.TranSettings.DataStructs;
using System.IO.Compression;
using Icon = System.Drawing.Icon;
using MessageBox = System.Windows.MessageBox;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Transaction = Focus.Transactions.DataStructs.Transaction;
using IDName = Focus.Common.DataStructs.IdNamePair;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Checks a saved voucher's e-way bill data and then either opens wndEWayBillPopup or
        /// offers to send an SMS. It returns false only in three cases: the field-mapping list is
        /// null, Bill No or Bill Date is missing for IRN voucher types, or an exception is caught.
        /// Every other early exit, including every validation failure, returns true.
        /// </summary>
        public bool GenerateEWayBillData(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // Header extra-field IDs are stored as the field id OR-ed with this flag (bit 26). For
            // example, field id 12 is looked up as 12 | 67108864 = 67108876. Every HeaderExtra
            // lookup below depends on this encoding.
            const int iFldConstHdr = 67108864;
            // Collects messages for missing or invalid values. Each appended message ends with a
            // new line, so several problems read as separate lines.
            string sMsg = string.Empty;
            List<string> lstReason = new List<string>();
            // Passed by ref to nearly every business-layer call, which can fill it with error
            // text. Some branches show or log it, and it is cleared before several calls so text
            // from an earlier call is not mixed into a later message.
            string WriteMsg = string.Empty;
            // Set to the log file name right before each LogFile call. Every logged validation
            // failure in this method goes to that same file.
            string sEWayBillLogFile = string.Empty;
            // The single header object that every step fills in. It is handed to the popup window
            // at the end or read for the SMS text, so any field not set along the way keeps its
            // default.
            EWayBillHeader objEWayBill = new EWayBillHeader();
            // Maps e-way bill parameter names (sParameterName) to voucher columns (sColumn) and
            // display names (sFocusFieldName). It is loaded once the business type is known, and
            // every header read below is driven by it.
            List<GSTFieldsMapping> lstFieldMapping = new List<GSTFieldsMapping>();
            // The business type. It is first copied from the account, then possibly replaced by
            // the single mapped section or by the voucher's own BusinessTypes field, and cleared
            // for some base voucher types. It also chooses the mapping set and the PIN source.
            string sCustType = string.Empty;
            // Holds the HSN of the first product, read in the product check. It only goes into the
            // SMS text.
            string sProductHSN = string.Empty;
            // Reused for one parameter at a time. Each block assigns it the entries for one
            // sParameterName and reads element 0 of that list.
            List<GSTFieldsMapping> lstMap = null;
            int iAcId, iVoucherType;
            // The document number identifies the voucher in every database lookup below. The date
            // string is also reused in the SMS text.
            string sDocNo = string.Empty, sDocDate = string.Empty;
            DateTime dtDate;
            // Replaced by the stored preferences further down. Its shipping settings, tag
            // configuration and the e-invoice switch steer later branches.
            GSTPreferences objGSTPref = new GSTPreferences();
            // The year id is used together with the company id to load the GST preferences.
            int iYearId = GetiYearID.iYearID;
            // Mode 0 and master -1 mean no shipping-address master is in use. Only preferences
            // with a positive iCDId change them, and they then decide where the destination PIN is
            // read from.
            int iShippingDetails = 0, iShippingAddrSeparateMaster = -1;
            // The popup-route flag. It starts false, and only the register settings or a
            // multi-entity tag can turn it on.
            bool bIsClaimsReversal = false;
            // The SMS-route flag. It starts false and is set by register send type 1 or a tag with
            // SendSMS 1. When both flags stay false, the method only runs its early checks.
            bool bIs49Hnsn = false;

            // Any exception thrown in this block, such as a failed conversion or an index into an
            // empty list, lands in the catch below and makes the method return false.
            try
            {
                // A voucher with no body rows has nothing to move, so it is skipped. Later code
                // reads BodyData[0] without further checks, so this guard must stay first.
                if (objTrans.BodyData == null || objTrans.BodyData.Length == 0)
                {
                    return true;
                }

                // The header id is passed later to GetBusinessType when the business type is read
                // from the voucher itself.
                iAcId = objTrans.Header.HeaderId;
                // The voucher type keys the mapping, section, e-invoice and field-id lookups that
                // follow.
                iVoucherType = objTrans.Header.VoucherType;

                // The document number doubles as invoice number and document number on the e-way
                // bill. It is also the key for reading stored e-invoice and entry data.
                sDocNo = objTrans.Header.DocNo;
                // The header date is stored as an integer and converted here. It is rendered as
                // dd/MM/yyyy, and that string is later reused in the SMS text.
                dtDate = Convert.ToDateTime(objBLDate.IntToDateTime(objTrans.Header.Date));
                sDocDate = dtDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

                // Invoice type, number and date are filled before any route check, so they are
                // already set if a later step returns.
                objEWayBill.InvoiceType = iVoucherType;
                objEWayBill.InvoiceNo = sDocNo;
                objEWayBill.InvoiceDate = sDocDate;
                objEWayBill.DocumentNo = sDocNo;

                objGSTPref = new GSTPreferences();

                // The company id is read from the application properties. Convert.ToInt32 turns a
                // missing (null) entry into 0, and every business-layer call below is then made
                // for company 0.
                int iCompanyId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                BLEInvoice objBL = new BLEInvoice();
                // Loads the type code of each product on the voucher. Only the presence of codes 0
                // and 1 matters here.
                List<int> lstProductTypes = objBL.GetProductsType(iCompanyId, iVoucherType, sDocNo, ref WriteMsg);
                if (lstProductTypes != null && lstProductTypes.Count > 0)
                {
                    // Skips the voucher only when it has products of type 1 and none of type 0. A
                    // mixed voucher, or one with no type data at all, continues.
                    if (lstProductTypes.Where(x => x == 1).Count() > 0 && lstProductTypes.Where(x => x == 0).Count() <= 0)
                    {
                        return true;
                    }
                }

                // A new register object is created here but is replaced at once by the stored
                // register settings.
                GSTEWayBill objEWBRegister = new GSTEWayBill();
                // Without a configured e-way bill register (iEWId > 0) with voucher trigger on,
                // nothing further happens.
                objEWBRegister = objBLPref.GetEWayBill(iCompanyId, ref WriteMsg);
                if (objEWBRegister != null)
                {
                    // A positive register id marks an e-way bill register as configured for the
                    // company. Otherwise the method returns without doing anything.
                    if (objEWBRegister.iEWId > 0)
                    {
                        if (!objEWBRegister.bVoucherTrigger)
                            return true;

                        // bIsClaimsReversal decides later whether the popup window is shown.
                        // bIs49Hnsn decides whether an SMS message is built.
                        if (objEWBRegister.bShowcontent && objEWBRegister.bVoucherTrigger)
                            bIsClaimsReversal = true;

                        // Send type 1 selects the SMS route and takes the mobile number from the
                        // register. Send type 2 has its own header fields read further down.
                        if (objEWBRegister.iSendMsgType == 1)
                        {
                            bIs49Hnsn = true;
                            // Under send type 1 the SMS recipient is the register's mobile number.
                            // A multi-entity tag with its own SMS setting replaces it later.
                            objEWayBill.Mobile = objEWBRegister.sMobileNo;
                        }
                        else if (objEWBRegister.iSendMsgType == 2)
                        {
                        }
                    }
                    else
                        return true;
                }
                else
                {
                    // The error box appears only when the register call reported text. A silent
                    // null simply ends processing.
                    if (!string.IsNullOrEmpty(WriteMsg))
                        FMessageBox.Show(WriteMsg, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                    return true;
                }

                int ivouchers = 0;
                // Asks the business layer whether the stored voucher is suspended. That stored
                // state or the header's own Suspended flag counts below.
                bool bIsVoucherSuspended = objBLGen.IsVoucherSuspended(iCompanyId, iVoucherType, sDocNo, ref ivouchers, ref WriteMsg);

                // When an already-saved voucher is edited while suspended, the method only deals
                // with a possible cancellation and never regenerates.
                if (objTrans.Header.Flags.Editing)
                {
                    // Only an edited voucher that is suspended, either in storage or in the
                    // current header, takes this branch. An edited voucher that is not suspended
                    // goes through the normal generation checks.
                    if (bIsVoucherSuspended || objTrans.Header.Flags.Suspended)
                    {
                        BLEInvoice objBLE = new BLEInvoice();
                        // Reads the stored e-invoice/e-way record for this voucher. Its id, e-way
                        // bill status, generation type and generation time decide whether a cancel
                        // is attempted.
                        GenEInvoiceData objModifiedEIN = objBLE.GetGenEInvoiceData(iCompanyId, iVoucherType, sDocNo, ref WriteMsg);

                        // Cancellation is considered only for a stored record with e-way bill
                        // status 1 and generation type 1.
                        if (objModifiedEIN.iId > 0 && objModifiedEIN.iEWayBillStatus == 1 && objModifiedEIN.iGenType==1)
                        {
                            if (!string.IsNullOrWhiteSpace(objModifiedEIN.sEWayBillGenDt))
                            {
                                // The stored generation time is parsed with the class's
                                // cultureinfo, so its text must follow that culture's date format.
                                // A parse failure throws and ends the method with false through
                                // the catch.
                                DateTime dtEWayBillGen = DateTime.Parse(objModifiedEIN.sEWayBillGenDt, cultureinfo);

                                // The current local time is taken once and reused for both the
                                // date part and the time part of the comparison value.
                                DateTime dtCurrentTime = DateTime.Now;

                                // Rebuilds the current time as a zero-padded yyyy-MM-dd string
                                // plus HH:mm:ss, so that month 3 becomes "03". It is then parsed
                                // back to a DateTime for comparison with the stored generation
                                // time.
                                string sCurrentTime = String.Format(@"{0}-{1}-{2}", dtCurrentTime.Year, dtCurrentTime.Month.ToString().Length == 1 ? "0" + dtCurrentTime.Month : dtCurrentTime.Month + "", dtCurrentTime.Day.ToString().Length == 1 ? "0" + dtCurrentTime.Day : dtCurrentTime.Day + "");
                                var strCurrentTimeTime = dtCurrentTime.ToString("HH:mm:ss");

                                // Joins the padded date with the HH:mm:ss time and parses it back.
                                // dtCurrent therefore matches DateTime.Now to the second and drops
                                // the fraction.
                                DateTime dtCurrent = Convert.ToDateTime(sCurrentTime + " " + strCurrentTimeTime);

                                // This counts whole days, not hours. Cancellation is attempted
                                // only when less than one full day has elapsed since generation.
                                // The returned result is not used, and the method returns true
                                // either way.
                                int iTotalHours = (dtCurrent - dtEWayBillGen).Days;

                                if (iTotalHours <= 0)
                                {
                                    // The cancel goes through EWayBillDelete with the "EWBCANCEL"
                                    // action and the caller's settings, field id and row index.
                                    bool bResult = EWayBillDelete(objTrans, objSettings, iFieldId, "EWBCANCEL", iRowindex);
                                }
                            }
                        }
                        return true;
                    }
                }

                // Set when the voucher type derives from one of the listed base types. It later
                // makes the account PIN the destination PIN and makes Bill No and Bill Date
                // mandatory.
                bool bgenerateirn = false;
                // These are the base voucher types treated as IRN-generating. For them, the vendor
                // PIN and the Bill No/Bill Date are required later.
                List<IDName> vouchertypelist = objBLGen.GetVTypesByBaseVType("2560,1280,768,2304,7936,8192", ref WriteMsg, 0);

                // A null list means the lookup failed, and bgenerateirn then stays false.
                if (vouchertypelist != null)
                {
                    if (vouchertypelist.Where(x => x.ID == iVoucherType).Count() > 0)
                        bgenerateirn = true;
                }

                // Preferences with iCDId <= 0 are only logged. Processing still continues with
                // whatever defaults the object holds.
                objGSTPref = objBLPref.GetPreferencesDetails(iCompanyId, iYearId, ref WriteMsg);

                if (objGSTPref != null)
                {
                    if (objGSTPref.iCDId > 0)
                    {
                        // These two values pick the destination PIN source later: the shipping
                        // master (mode 1 with a master id) or the voucher's own PIN field (mode
                        // 2).
                        iShippingDetails = objGSTPref.iShippingDetails;
                        iShippingAddrSeparateMaster = objGSTPref.iShipAddIsASeperateMaster;

                        // With a multi-entity tag configured, the supplier GSTIN, PIN and last-FY
                        // turnover come from the tag picked on the first body row, not from
                        // company preferences.
                        if (objGSTPref.iTag > 0)
                        {
                            // The tag value is taken only from the first body row, so a voucher
                            // whose rows carry different tags is handled as the first row's tag.
                            int iTag = objTrans.BodyData[0].FATag;

                            // Resolves the table behind the tag master. Its name supplies both the
                            // tag lookups and the tag name used in messages.
                            string sTableName = objBLGen.GetMasterTableName(iCompanyId, objGSTPref.iTag, ref WriteMsg);
                            // The tag name is the part of the table name after the last underscore
                            // and is used only in messages. With no underscore, the whole name is
                            // kept.
                            string sTagName = sTableName.Substring(sTableName.LastIndexOf("_") + 1);

                            // A first row with no tag value (0 or less) ends processing with the
                            // "not defined" message.
                            if (iTag > 0)
                            {
                                // An empty table name means the master could not be resolved. The
                                // business-layer message is shown and processing ends.
                                if (!string.IsNullOrEmpty(sTableName))
                                {
                                    // Reads the tag's e-way bill settings: the content flag,
                                    // SendSMS, mobile, GSTIN, PIN and turnover. A null result
                                    // skips the whole tag block, and the supplier GSTIN and PIN
                                    // then stay unset.
                                    ValidateMultiEntityTag objTagData = objBLGen.GetEWayBillMultiEntityTagData(iTag, sTableName, ref WriteMsg);

                                    if (objTagData != null)
                                    {
                                        // At tag level, ShowContent alone decides the popup route
                                        // and overrides what the register chose.
                                        if (objTagData.ShowContent) //Apply for tag
                                        {
                                            bIsClaimsReversal = true;
                                        }
                                        else //Don't apply for tag
                                        {
                                            bIsClaimsReversal = false;
                                        }

                                        // Tag credentials are looked up per tag value. A null
                                        // result keeps the register credentials and the tag's own
                                        // SendSMS value.
                                        GSTEWayBill objTagSettings = objBLGen.GetEWayBillTagCredentials(iCompanyId, objGSTPref.iTag, iTag, ref WriteMsg);

                                        if (objTagSettings != null)
                                        {
                                            // Tag-level credentials override the register's.
                                            // Online tag-wise mode forces the popup route (SendSMS
                                            // = 2). Either branch sets bIsClaimsReversal to true.
                                            if (objTagSettings.bOnlineEwaybill_Tagwise)
                                            {
                                                bIsClaimsReversal = true;
                                                objTagData.SendSMS = 2;
                                                // The register object is changed in place, so the
                                                // popup window built at the end receives the tag's
                                                // user name and password instead of the register's.
                                                objEWBRegister.UserName = objTagSettings.UserName;
                                                objEWBRegister.Password = objTagSettings.Password;
                                            }
                                            else
                                            {
                                                bIsClaimsReversal = true;
                                                objTagData.SendSMS = 0;
                                            }
                                        }

                                        // SendSMS == 1 makes the tag's mobile mandatory. Any other
                                        // value turns the SMS route off.
                                        if (objTagData.SendSMS == 1) //Send SMS 
                                        {
                                            // The tag's SMS setting replaces the register's send
                                            // type 1 choice, whether that choice was on or off.
                                            bIs49Hnsn = true;

                                            if (string.IsNullOrEmpty(objTagData.Mobile))
                                            {
                                                sMsg = sMsg + " Multi Enity Tag (" + sTagName + ") Mobile field value is mandatory." + Environment.NewLine;

                                                return true;
                                            }

                                            objEWayBill.Mobile = objTagData.Mobile;
                                        }
                                        else
                                        {
                                            bIs49Hnsn = false;
                                        }

                                        // A GSTIN stored on the tag itself takes priority over the
                                        // one in the tag master.
                                        string sGSTIN = objTagData.GSTIN;

                                        // When the tag has no GSTIN of its own, the GSTIN and the
                                        // turnover are fetched from the tag master. Either branch
                                        // refreshes dATOLastFY before the check below.
                                        if (string.IsNullOrEmpty(sGSTIN))
                                        {
                                            string sGSTIN_L = string.Empty;
                                            decimal dAggregateTurnOverLFY = 0;
                                            decimal dAggregateTurnOverAprJun = 0;
                                            bool bisGroup = false; WriteMsg = string.Empty;

                                            // Returns the GSTIN from the tag master and fills the
                                            // last-FY and April–June turnover by ref. Only the
                                            // last-FY figure is copied onto the tag data.
                                            sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objGSTPref.iTag, iTag, ref bisGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref WriteMsg);
                                            objTagData.dATOLastFY = dAggregateTurnOverLFY;
                                        }
                                        else
                                        {
                                            decimal dAggregateTurnOverLFY = 0;
                                            decimal dAggregateTurnOverAprJun = 0;
                                            string sGSTIN_L = string.Empty;

                                            // The tag's own GSTIN is kept here. This call is used
                                            // for the turnover figure it returns by ref.
                                            int itypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(iCompanyId, objGSTPref.iTag, iTag, ref sGSTIN_L, ref WriteMsg, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun);
                                            objTagData.dATOLastFY = dAggregateTurnOverLFY;
                                        }

                                        // A zero or negative last-FY turnover stops processing.
                                        // Its value then replaces the company's
                                        // fAggregateTurnOverLFY.
                                        if (objTagData.dATOLastFY <= 0)
                                        {
                                            sMsg = sMsg + " Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for Multi Enity Tag (" + sTagName + ")." + Environment.NewLine;
                                            return true;
                                        }

                                        // The chosen GSTIN becomes the supplier (preference) GSTIN
                                        // on the e-way bill. An empty one stops processing with a
                                        // message.
                                        if (!string.IsNullOrEmpty(sGSTIN))
                                        {
                                            objEWayBill.PrefGSTIN = sGSTIN;

                                        }
                                        else
                                        {
                                            sMsg = sMsg + " Multi Enity Tag (" + sTagName + ") GSTIN value is mandatory." + Environment.NewLine;
                                            return true;
                                        }

                                        // The supplier PIN comes from the tag data without any
                                        // check for empty or non-numeric values.
                                        objEWayBill.PrefPIN = objTagData.PIN;
                                        // Writing the tag turnover into the preferences object
                                        // means the popup sees the tag's figure as the company
                                        // turnover.
                                        objGSTPref.fAggregateTurnOverLFY = objTagData.dATOLastFY;
                                    }
                                }
                                else
                                {
                                    FMessageBox.Show(WriteMsg, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return true;
                                }
                            }
                            else
                            {
                                sMsg = sMsg + " Multi Enity Tag (" + sTagName + ") is not defined." + Environment.NewLine;
                                return true;
                            }
                        }
                        else
                        {
                            // Without a tag master, the supplier PIN and GSTIN come straight from
                            // company preferences.
                            objEWayBill.PrefPIN = objGSTPref.sPIN;
                            objEWayBill.PrefGSTIN = objGSTPref.sGSTIN;
                        }
                    }
                    else
                    {
                        // Preferences without a positive id are only logged. Shipping mode stays 0
                        // and the supplier GSTIN and PIN stay empty.
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData - GetPreferencesDetails : " + WriteMsg);
                    }
                }

                // Stays false unless the e-invoice lookup returns at least one row. It then
                // switches buyer, shipping and dispatch values from voucher fields to e-invoice
                // values.
                bool bIsSuppType = false;
                // Starts empty, so code that checks its count sees zero rows when no e-invoice
                // data is loaded.
                List<EInvoiceEWayBillData> lstEInvoiceEWayBillData = new List<EInvoiceEWayBillData>();
                // Holds the e-invoice section mappings. The ship-to and dispatch branches later
                // search it for the "Loc" column of sections 3 and 2.
                List<EInvoiceMapping> lstEInvoiceMapping = new List<EInvoiceMapping>();

                // When e-way values are taken from the e-invoice, sales-type sections supply
                // buyer, shipping and dispatch data. Purchase sections (iVType 2, CN/DN-Purchase)
                // are excluded.
                if (objGSTPref.bEWBValuesFromEINV)
                {
                    // This instance serves all the e-invoice lookups in this block.
                    BLEInvoice objEINV = new BLEInvoice();

                    // The voucher type must appear in the company's e-invoice mapping and in its
                    // e-invoice voucher list before any e-invoice values are used.
                    List<EInvoice> lstEINV = objBLPref.GetEInvoiceMappingDetails(iCompanyId, ref WriteMsg);

                    if (lstEINV.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                    {
                        List<VoucherMapping> lstEInvVouchers = objEINV.GetEInvoiceVouchers(iCompanyId, ref WriteMsg);

                        if (lstEInvVouchers.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                        {
                            // Only the first e-invoice voucher entry for this voucher type is
                            // checked for its section and voucher kind.
                            VoucherMapping objEINVvouchers = lstEInvVouchers.Where(x => x.iVoucherType == iVoucherType).ToList()[0];

                            if (objEINVvouchers.iVType != 2 && objEINVvouchers.sSectionName != "CN-Purchase" && objEINVvouchers.sSectionName != "DN-Purchase")
                            {
                                // Produces the filter "AND (iBDSIPRE IN (1,2,3,8,7))". Later code
                                // picks iBDSIPRE 3 for ship-to and 2 for dispatch location
                                // mappings.
                                string sEInvQry = @"AND (iBDSIPRE IN (" + 1 + "," + 2 + "," + 3 + "," + 8 + "," + 7 + "))";
                                // Loads only the mapping sections named in the filter. An empty
                                // result leaves bIsSuppType false.
                                lstEInvoiceMapping = objEINV.GetEInvoiceSectionDetails(iCompanyId, iVoucherType, sEInvQry, ref WriteMsg);

                                if (lstEInvoiceMapping.Count > 0)
                                {
                                    // Packs the voucher type, document number and section mappings
                                    // into a request so the stored e-invoice values for this
                                    // voucher can be read back.
                                    EInvoice objEINV1 = new EInvoice();
                                    objEINV1.iVoucherType = iVoucherType;
                                    objEINV1.sVoucherNo = sDocNo;
                                    objEINV1.EInvoiceMapping = lstEInvoiceMapping;
                                    lstEInvoiceEWayBillData = objEINV.GetEWayBillValuesFromEInvoice(iCompanyId, objEINV1, ref WriteMsg);

                                    if (lstEInvoiceEWayBillData != null && lstEInvoiceEWayBillData.Count > 0)
                                    {
                                        // bIsSuppType is true only when the e-invoice returned at
                                        // least one row. Every later lstEInvoiceEWayBillData[0]
                                        // access relies on this flag.
                                        bIsSuppType = true;
                                    }
                                    else
                                    {
                                        // Resets a null or empty result to an empty list. No later
                                        // code indexes it, because bIsSuppType stays false.
                                        lstEInvoiceEWayBillData = new List<EInvoiceEWayBillData>();
                                    }
                                }
                            }
                        }
                    }
                }

                // Keeps its initial true value in this method. The product check therefore always
                // requires an HSN, and the popup receives true.
                bool bContinue = true;

                // All field validation and output happen only when the popup route or the SMS
                // route is active. Otherwise the method returns true after this block.
                if (bIsClaimsReversal || bIs49Hnsn)
                {
                    // Holds pairs of master id and selected tag value. Master-based lookups below
                    // (exp/imp point, shipping master, transporter) find their tag value here.
                    List<IdNamePair> deptlist = new List<IdNamePair>();
                    // Scratch list for header extra entries that match one field id. It is
                    // reassigned before every read.
                    List<IdNamePair> deptlist1 = null;

                    // Builds a master-id to tag-value list from the first body row's tags. The
                    // Exp/Imp point and shipping masters are appended from the FA or Inventory
                    // tag, according to the master's Tag flag (0 or 1).
                    for (int i = 0; i < objTrans.BodyData[0].Tags.Count(); i++)
                    {
                        // Copies every tag on the first body row. Masters picked on other rows are
                        // not seen by the lookups below.
                        deptlist.Add(new IdNamePair { ID = objTrans.BodyData[0].Tags[i].ID, Tag = objTrans.BodyData[0].Tags[i].Tag });
                    }

                    WriteMsg = string.Empty;
                    // Lists the FA/Inventory tag masters with a Tag value of 0 or 1. That value
                    // tells which of the first row's two tags holds the master's selection.
                    List<IdNamePair> FAInvdeptlist = objBLGen.GetFAInventoryTagMasters(ref WriteMsg);

                    // Runs only when the register's exp/imp point master is one of the
                    // FA/Inventory tag masters. Otherwise it is found only if it was already among
                    // the row tags.
                    if (FAInvdeptlist.Where(x => x.ID == objEWBRegister.iExpImpPointPIN).Count() > 0)
                    {
                        var obj = FAInvdeptlist.Where(x => x.ID == objEWBRegister.iExpImpPointPIN).ToList()[0];

                        if (Convert.ToInt32(obj.Tag) == 0)
                        {
                            deptlist.Add(new IdNamePair { ID = obj.ID, Tag = objTrans.BodyData[0].FATag });
                        }
                        else if (Convert.ToInt32(obj.Tag) == 1)
                        {
                            deptlist.Add(new IdNamePair { ID = obj.ID, Tag = objTrans.BodyData[0].InvTag });
                        }
                    }

                    // The shipping-address master is added only when shipping details mode is 1.
                    if (FAInvdeptlist.Where(x => iShippingDetails == 1 && x.ID == iShippingAddrSeparateMaster).Count() > 0)
                    {
                        // Uses the same FA/Inventory choice as the exp/imp point, but for the
                        // separate shipping-address master.
                        var obj = FAInvdeptlist.Where(x => x.ID == iShippingAddrSeparateMaster).ToList()[0];

                        if (Convert.ToInt32(obj.Tag) == 0)
                        {
                            deptlist.Add(new IdNamePair { ID = obj.ID, Tag = objTrans.BodyData[0].FATag });
                        }
                        else if (Convert.ToInt32(obj.Tag) == 1)
                        {
                            deptlist.Add(new IdNamePair { ID = obj.ID, Tag = objTrans.BodyData[0].InvTag });
                        }
                    }

                    // Filled below from the e-invoice or the account buyer PIN.
                    string sBuyerPin = string.Empty;

                    // This holds a state code despite its name. It stays "0" when the state value
                    // is not numeric.
                    string sBillingPin = "0";
                    // The buyer account is taken from the Book of the first body row.
                    int iAccountId = objTrans.BodyData[0].Book;
                    // The account id is sent as text. The first returned row supplies PIN, state,
                    // business type and GSTIN.
                    List<ValidateAccount> lstAccountData = objBLGen.GetAccountData(iCompanyId, iAccountId.ToString(), ref WriteMsg);

                    // Starts as an empty account. When no account row is found, later reads of its
                    // PIN return the object's default value.
                    ValidateAccount objAccount = new ValidateAccount();

                    if (lstAccountData != null)
                    {
                        int iStateCode = 0;

                        if (lstAccountData.Count > 0)
                        {
                            objAccount = lstAccountData[0];

                            // The buyer PIN and state come from the e-invoice data when available;
                            // otherwise they come from the account on the first body row.
                            if (bIsSuppType) //values from e-invoice
                            {
                                sBuyerPin = lstEInvoiceEWayBillData[0].BuyerPin;

                                int istateCode = 0;
                                // TryParse accepts only a numeric state value. For example, "27"
                                // is kept as "27", while a state name leaves sBillingPin at "0".
                                if (int.TryParse(lstEInvoiceEWayBillData[0].BuyerState, out istateCode))
                                    sBillingPin = istateCode.ToString();
                            }
                            else //values from account
                            {
                                sBuyerPin = objAccount.PIN;
                                if (int.TryParse(objAccount.StateName, out iStateCode)) //copy account stateName to eway billing state
                                    sBillingPin = iStateCode.ToString();
                            }
                            // Business type and buyer GSTIN always come from the account, even
                            // when PIN and state come from the e-invoice.
                            sCustType = objAccount.BusinessType;
                            objEWayBill.BusinessType = sCustType;
                            objEWayBill.GSTIN = objAccount.GSTIN;
                        }
                    }

                    // Looks up the header field id of the export-type field by its name 'ex_tp'.
                    // The export type is read only when that field exists.
                    List<DradeVel.DataStructs.IDNameTag> lstHeaderExportTypeFld = objBLGen.GetFieldsId(iCompanyId, iVoucherType, @"'ex_tp'", 1);
                    int iHexpTypeVal = 0;
                    bool bExpTypeChk = false;
                    if (lstHeaderExportTypeFld.Where(y => y.Tag == "ex_tp").ToList().Count() > 0)
                    {
                        // Finds the header extra entry whose id is the ex_tp field id combined
                        // with the header flag.
                        deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderExportTypeFld.Where(y => y.Tag == "ex_tp").ToList()[0].Id | iFldConstHdr)).ToList();
                        if (deptlist1.Count > 0)
                        {
                            int iExpTypeVal = 0;
                            string sHExpTypeVal = Convert.ToString(deptlist1[0].Tag);
                            // A non-numeric export type leaves ExportType unset and iExpTypeVal at
                            // 0. For an EXP business type that still counts as 0.
                            if (int.TryParse(sHExpTypeVal, out iExpTypeVal))
                            {
                                iHexpTypeVal = iExpTypeVal;
                                objEWayBill.ExportType = iHexpTypeVal;
                            }
                            // An EXP business type with export type 0 or 1 sets bExpTypeChk.
                            if (sCustType == "EXP" && iExpTypeVal <= 1)
                            {
                                bExpTypeChk = true;
                            }
                        }
                    }

                    // Loads the section mapped to each voucher type, whose name can replace the
                    // business type.
                    List<VoucherMapping> lstSec = new BLPreferences().GetSectionsDataforEwayBill(iCompanyId, ref WriteMsg);

                    // A voucher type mapped to exactly one section takes that section name as the
                    // business type, overriding the account's type. If it maps to zero or to
                    // several sections, nothing is overridden.
                    if (lstSec.Where(x => x.iVoucherType == iVoucherType).Count() == 1) 
                    {
                        sCustType = lstSec.Where(x => x.iVoucherType == iVoucherType).ToList()[0].sSectionName;
                        objEWayBill.BusinessType = sCustType;
                    }
                    

                    // These base voucher types ignore the business type when their field mapping
                    // is loaded.
                    List<IDName> vouchertypelist2 = objBLGen.GetVTypesByBaseVType("6400,1792,2048", ref WriteMsg, 0);

                    if (vouchertypelist2 == null)
                    {
                        FMessageBox.Show(WriteMsg, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // For these base voucher types, the business type is cleared and mappings are
                    // read without the e-way bill filter. Export type 4 forces the EXP mapping
                    // set.
                    if (vouchertypelist2.Where(x => x.ID == iVoucherType).Count() > 0)
                    {
                        sCustType = "";
                        // Empty business type and empty filter: the mapping for these voucher
                        // types is loaded without the e-way bill section filter.
                        lstFieldMapping = objBLPref.GetVoucherMappingDatabyVtBt(iVoucherType, "", "", ref WriteMsg, 0);
                    }
                    else
                    {
                        // A result of 0 means the voucher type has no fixed business type. It is
                        // then read from the voucher's BusinessTypes header field, if the voucher
                        // has one.
                        int iBusinessType = objBLPref.GetBusinessTypeFrom(iCompanyId, iVoucherType, ref WriteMsg);
                        if (iBusinessType == 0)
                        {
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BusinessTypes", 1, ref WriteMsg))
                            {
                                // Reads the business type code chosen on this voucher, located by
                                // its header id. An empty result keeps the earlier type.
                                string sBTC = objBLGen.GetBusinessType(iVoucherType, iAcId, ref WriteMsg);

                                if (!string.IsNullOrEmpty(sBTC))
                                {
                                    sCustType = sBTC;
                                    objEWayBill.BusinessType = sCustType;
                                }
                            }
                        }

                        // Export type 4 loads the EXP mapping set whatever the business type is,
                        // while objEWayBill.BusinessType keeps its earlier value.
                        if (iHexpTypeVal == 4)
                        {
                            lstFieldMapping = objBLPref.GetVoucherMappingDatabyVtBt(iVoucherType, "EXP", "s.bEWaybill = 1", ref WriteMsg, 0);
                        }
                        else
                            lstFieldMapping = objBLPref.GetVoucherMappingDatabyVtBt(iVoucherType, sCustType, "s.bEWaybill = 1", ref WriteMsg, 0);
                    }


                    // These parameters are stored in voucher header fields. Their mapped column
                    // names are added to the field-id query so their ids come back with the fixed
                    // fields.
                    List<string> lstEWayBillFlds = new List<string>();
                    lstEWayBillFlds.Add("eTransType");
                    lstEWayBillFlds.Add("TransMode");
                    lstEWayBillFlds.Add("ApproxKM");
                    lstEWayBillFlds.Add("EWaybillNo");
                    lstEWayBillFlds.Add("TransName");
                    lstEWayBillFlds.Add("TransId");
                    lstEWayBillFlds.Add("TransDocNo");
                    lstEWayBillFlds.Add("TransDate");
                    lstEWayBillFlds.Add("SupplyType");
                    lstEWayBillFlds.Add("SubType");
                    lstEWayBillFlds.Add("DocType");
                    lstEWayBillFlds.Add("TransactionType");
                    lstEWayBillFlds.Add("EWayBillVehicleNo");
                    lstEWayBillFlds.Add("ShipToState");
                    lstEWayBillFlds.Add("ShipToCity");
                    lstEWayBillFlds.Add("ShipToPIN");
                    lstEWayBillFlds.Add("DispatchFromState");
                    lstEWayBillFlds.Add("DispatchFromCity");
                    lstEWayBillFlds.Add("DispatchFromPIN");

                    // Collects the voucher columns mapped to e-way bill parameters so their header
                    // field ids can be fetched in one call.
                    List<string> lstFlds = lstFieldMapping.Where(x => lstEWayBillFlds.Any(y => y == x.sParameterName)).Select(c => c.sColumn).ToList();
                    // Joined with "','" because the result is placed inside the quoted list below.
                    // Columns A and B produce ...,'EWBCancelDt','A','B'.
                    string sFldnames = string.Join("','", lstFlds);

                    // Fetches header field ids in one query. Each returned entry carries the field
                    // name in Tag and the field id in Id, and all later header reads search it by
                    // Tag.
                    List<IDNameTag> lstHeaderFlds = objBLGen.GetFieldsId(iCompanyId, iVoucherType, @"'PIN', 'BillNo', 'BillDate','StateName','ex_tp','EWBReason','TripsheetNo','RemaingDistance','EWBGenDt','EWBValiduptoDt','EWBCancelDt','" + sFldnames + "'", 1);

                    // The transaction type is read first. The PIN source and the ship-to and
                    // dispatch rules below depend on it.
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "TransactionType").ToList();

                    // Transaction type must be mapped and must be positive. Later rules use it to
                    // decide between ship-to and dispatch-from validation, and between the
                    // export-port and shipping PIN.
                    if (lstMap.Count > 0)
                    {
                        // A TransactionType mapping with an empty column skips the read, so
                        // TransactionType keeps its default and the destination checks then see
                        // that default.
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "TransactionType").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "TransactionType").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "TransactionType").ToList())[0].sFocusFieldName;

                            // The usual header read: the mapped column name is found in
                            // lstHeaderFlds, its id is OR-ed with the header flag, and the
                            // matching HeaderExtra entry is taken. If the name is not in
                            // lstHeaderFlds, indexing the empty list throws and the catch returns
                            // false.
                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                            if (deptlist1.Count > 0)
                            {
                                // The header value is converted to a number. A non-numeric value
                                // throws and ends in the catch.
                                objEWayBill.TransactionType = Convert.ToInt32(deptlist1[0].Tag);
                            }

                            if (objEWayBill.TransactionType <= 0)
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field value is mandatory.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Transaction Type field not created/mapped.");
                        return true;
                    }

                    // Receives the destination PIN from whichever source the branches below
                    // choose.
                    string sPinCode_getFromfld = string.Empty;
                    // Holds the message matching the chosen PIN source. It is appended to sMsg
                    // only when that PIN turns out empty or not positive.
                    string sMsg2 = string.Empty;
                    // Passed by ref to master lookups as the extra field to return. After the call
                    // it holds that field's value, which is resolved to a state below.
                    string sPinCode_getFromfromFld = string.Empty;

                    // Picks the destination PIN in priority order: export/import point (EXP/IMP
                    // only), then the vendor PIN for IRN voucher types, then the shipping master,
                    // then the voucher header PIN, and finally the account PIN. sMsg2 holds the
                    // message that goes with whichever source was chosen.
                    if ((objEWBRegister.iExpImpPointPIN > 0) && (sCustType == "EXP" || sCustType == "IMP"))
                    {
                        // The exp/imp point master id from the register. It is used only for EXP
                        // and IMP business types.
                        int iExpImpPointPIN = objEWBRegister.iExpImpPointPIN;
                        // The table name is needed both for reading the PIN and for the tag name
                        // in messages.
                        string sTableName = objBLGen.GetMasterTableName(iCompanyId, iExpImpPointPIN, ref WriteMsg);
                        string sTagName = sTableName.Substring(sTableName.LastIndexOf("_") + 1);

                        //Header
                        if (deptlist.Count > 0 && deptlist.Where(x => x.ID == Convert.ToInt32(iExpImpPointPIN)).Count() > 0)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(deptlist.Where(x => x.ID == Convert.ToInt32(iExpImpPointPIN)).ToList()[0].Tag)))
                            {
                                // The tag value is the selected master record. A value of 0 or
                                // less leaves the PIN empty, and the check below then stops
                                // processing.
                                int iExpImpMasterId = Convert.ToInt32(deptlist.Where(x => x.ID == Convert.ToInt32(iExpImpPointPIN)).ToList()[0].Tag);

                                if (iExpImpMasterId > 0)
                                {
                                    // Passed by ref so the call can return the state name
                                    // alongside the PIN. That state name is resolved to a code
                                    // further down.
                                    sPinCode_getFromfromFld = "StateName";

                                    // Returns the master record's PIN and, through the ref
                                    // argument, its StateName value.
                                    sPinCode_getFromfld = objBLGen.GetMasterTagFieldValueByTblName(sTableName, iExpImpMasterId, "PIN", ref sPinCode_getFromfromFld, ref WriteMsg);
                                }
                            }

                            // This message is prepared even when a PIN was found. It is used only
                            // if that PIN fails the checks below.
                            sMsg2 = " Exp/Imp Point PIN Tag (" + sTagName + ")  PIN field value is mandatory.";
                        }
                        else
                        {
                            // A missing exp/imp point tag is only noted. sMsg2 stays empty and the
                            // empty PIN check below ends processing.
                            sMsg = sMsg + " Exp/Imp Point PIN Tag (" + sTagName + ") PIN field is not exist." + Environment.NewLine;
                        }

                        //Invoice
                        if (bIsSuppType)
                        {
                            // The export port from the e-invoice decides whether the e-invoice
                            // shipping PIN replaces the tag PIN.
                            string sTempPort = lstEInvoiceEWayBillData[0].ExportPort;

                            // With e-invoice data, transaction types 1 and 3 replace the tag PIN
                            // with the e-invoice shipping PIN (spaces removed), but only when an
                            // export port is present.
                            if (objEWayBill.TransactionType == 1 || objEWayBill.TransactionType == 3)
                            {
                                if (!string.IsNullOrWhiteSpace(sTempPort))
                                {
                                    // The tag PIN is discarded first, so a blank e-invoice
                                    // shipping PIN leaves the destination PIN empty and stops
                                    // processing.
                                    sPinCode_getFromfld = string.Empty;

                                    if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin))
                                    {
                                        // Spaces are removed so a PIN such as "400 001" becomes
                                        // "400001" before the numeric checks.
                                        sPinCode_getFromfld = lstEInvoiceEWayBillData[0].ShippingPin.Replace(" ", "");

                                        sMsg2 = " Exp/Imp Point PIN Tag PIN field value is mandatory.";
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (bgenerateirn)
                        {
                            // For IRN voucher types the buyer (vendor) account PIN is the
                            // destination PIN, ahead of any shipping setting.
                            sPinCode_getFromfld = objAccount.PIN;

                            sMsg2 = " Vendor PIN field value is mandatory.";
                        }
                        else if (iShippingDetails == 1 && iShippingAddrSeparateMaster > 0) //Separate master
                        {
                            // Mode 1 with a positive master id reads the PIN from the
                            // shipping-address master selected on the voucher.
                            int iShipMasterId = iShippingAddrSeparateMaster;
                            string sTableName = objBLGen.GetMasterTableName(iCompanyId, iShipMasterId, ref WriteMsg);
                            string sTagName = sTableName.Substring(sTableName.LastIndexOf("_") + 1);

                            if (deptlist.Count > 0 && deptlist.Where(x => x.ID == Convert.ToInt32(iShipMasterId)).Count() > 0)
                            {
                                int iTagVal = 0;

                                // An empty tag value leaves iTagVal at 0. That leads to the
                                // mandatory-PIN message with an empty PIN.
                                if (!string.IsNullOrEmpty(Convert.ToString(deptlist.Where(x => x.ID == Convert.ToInt32(iShipMasterId)).ToList()[0].Tag)))
                                {
                                    iTagVal = Convert.ToInt32(deptlist.Where(x => x.ID == Convert.ToInt32(iShipMasterId)).ToList()[0].Tag);
                                }

                                if (iTagVal > 0)
                                {
                                    // Reads the sCode of the selected shipping record. Only the
                                    // code "NA" is treated specially.
                                    string tbTagValueCode = objBLGen.GetMasterTagFieldValue(iCompanyId, Convert.ToInt32(iShipMasterId), iTagVal, "sCode", ref WriteMsg);

                                    // The shipping master code "NA" means no separate shipping
                                    // address, so the account PIN is used.
                                    if (tbTagValueCode == "NA") //If no, Shipping address
                                    {
                                        sPinCode_getFromfld = objAccount.PIN;

                                        sMsg2 = " Customer PIN field value is mandatory.";
                                    }
                                    else
                                    {
                                        //Shipped Address
                                        if (bIsSuppType)
                                        {
                                            // With e-invoice data, the buyer's shipping PIN is
                                            // used and no state field is fetched, so
                                            // sPinCode_getFromfromFld stays empty.
                                            sPinCode_getFromfld = lstEInvoiceEWayBillData[0].BuyerShippingPin;
                                        }
                                        else
                                        {
                                            // Asks the master lookup for the StateNameName field
                                            // alongside the PIN. Its value is resolved to the
                                            // exp/imp state below.
                                            sPinCode_getFromfromFld = "StateNameName";
                                            // Returns the PIN of the selected shipping record and
                                            // fills sPinCode_getFromfromFld with the requested
                                            // field's value.
                                            sPinCode_getFromfld = objBLGen.GetMasterTagFieldValueByTblName(sTableName, iTagVal, "PIN", ref sPinCode_getFromfromFld, ref WriteMsg);
                                        }
                                    }
                                }
                                else
                                {
                                    // No selection on the shipping master yields an empty PIN, so
                                    // this message is shown with the failure below.
                                    sMsg2 = " Shipping Address Tag (" + sTagName + ")  PIN field value is mandatory.";
                                }
                            }
                            else
                            {
                                // A shipping master that is not among the row tags is only noted,
                                // and the empty PIN check ends processing.
                                sMsg = sMsg + " Shipping Address Tag (" + sTagName + ") PIN field is not exist." + Environment.NewLine;
                            }
                        }
                        else if (iShippingDetails == 2) //Based on transaction
                        {
                            // Mode 2 reads the PIN from the transaction itself: from the e-invoice
                            // buyer shipping PIN or from the voucher's PIN header field.
                            if (bIsSuppType)
                            {
                                sPinCode_getFromfld = lstEInvoiceEWayBillData[0].BuyerShippingPin;

                                sMsg2 = " Voucher PIN field value is mandatory.";
                            }
                            else
                            {
                                // The PIN field id is fetched directly by name and combined with
                                // the header flag, without going through lstHeaderFlds.
                                deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (Convert.ToInt32(objBLGen.getFieldId(iCompanyId, iVoucherType, "PIN", 1)) | iFldConstHdr)).ToList();

                                if (deptlist1.Count > 0)
                                {
                                    sPinCode_getFromfld = Convert.ToString(deptlist1[0].Tag);

                                    sMsg2 = " Voucher PIN field value is mandatory.";
                                }
                                else
                                {
                                    sMsg = sMsg + " PIN field is not exist in header.";
                                }
                            }
                        }
                        else
                        {
                            // With no special shipping setup, the buyer account PIN is used.
                            sPinCode_getFromfld = objAccount.PIN;

                            sMsg2 = " Customer PIN field value is mandatory.";
                        }
                    }

                    // An empty, zero or negative PIN stops processing. A PIN that is numeric but
                    // shorter than 6 characters also stops it, silently.
                    if (string.IsNullOrEmpty(sPinCode_getFromfld))
                    {
                        // Every source that produced no PIN ends here with its own message in
                        // sMsg.
                        sMsg = sMsg + sMsg2 + Environment.NewLine;
                        return true;
                    }

                    int ipincode = -1;
                    // A non-numeric PIN skips this block, so the export/import state is left unset
                    // rather than rejected.
                    if (int.TryParse(Convert.ToString(sPinCode_getFromfld), out ipincode))
                    {
                        if (ipincode <= 0)
                        {
                            sMsg = sMsg + sMsg2 + Environment.NewLine;
                            return true;
                        }

                        // The PIN is stored as text. The length check that follows compares
                        // characters, so "40001" (5 characters) stops processing.
                        objEWayBill.PIN = sPinCode_getFromfld;

                        if (objEWayBill.PIN.Length < 6)
                        {
                            return true;
                        }

                        string StateCode = "0";
                        // Resolves the state text returned by the master lookup into a
                        // place-of-supply name and code. When no state text was fetched, the name
                        // is looked up from an empty string.
                        objEWayBill.ExpImpState = objBLGen.GetPlaceOfSupplyCodefromName(sPinCode_getFromfromFld, ref StateCode, ref WriteMsg);

                        objEWayBill.ExpImpStateCode = StateCode;
                    }

                    // Returns false here, unlike the other mapping checks. The business-layer
                    // message is shown first.
                    if (lstFieldMapping == null)
                    {
                        FMessageBox.Show(WriteMsg, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }

                    // An empty mapping list is logged and ends processing with true.
                    if (lstFieldMapping.Count <= 0)
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way bill Voucher fields are not mapped correctly.");
                        return true;
                    }

                    // Send type 2 requires these header fields to exist. Reason, tripsheet, dates
                    // and remaining distance are copied as they are; only the cancel date is
                    // optional.
                    if (objEWBRegister.iSendMsgType == 2)
                    {
                        // Reads the EWB reason header field. A non-numeric value leaves EWBReason
                        // unset without failing.
                        deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "EWBReason").ToList()[0].Id | iFldConstHdr)).ToList();

                        if (deptlist1.Count > 0)
                        {
                            int EWbReason = -1;

                            if (int.TryParse(Convert.ToString(deptlist1[0].Tag), out EWbReason))
                            {
                                objEWayBill.EWBReason = EWbReason;
                            }
                        }
                        else
                        {
                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : EWB Reason field is not exist in header.");
                            return true;
                        }

                        // Tripsheet number is copied as text and may be empty.
                        deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "TripsheetNo").ToList()[0].Id | iFldConstHdr)).ToList();

                        if (deptlist1.Count > 0)
                        {
                            objEWayBill.TripsheetNo = Convert.ToString(deptlist1[0].Tag);
                        }
                        else
                        {
                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Tripsheet No field is not exist in header.");
                            return true;
                        }

                        // Generation date is copied as text, without parsing.
                        deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "EWBGenDt").ToList()[0].Id | iFldConstHdr)).ToList();

                        if (deptlist1.Count > 0)
                        {
                            objEWayBill.EWBGenDt = Convert.ToString(deptlist1[0].Tag);
                        }
                        else
                        {
                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : EWB GenDt is not exist in header.");
                            return true;
                        }

                        // Valid-up-to date is copied as text, without parsing.
                        deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "EWBValiduptoDt").ToList()[0].Id | iFldConstHdr)).ToList();

                        if (deptlist1.Count > 0)
                        {
                            objEWayBill.EWBValiduptoDt = Convert.ToString(deptlist1[0].Tag);
                        }
                        else
                        {
                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : EWB ValiduptoDt is not exist in header.");
                            return true;
                        }

                        // Remaining distance is kept only when numeric. A non-numeric value is
                        // ignored.
                        deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "RemaingDistance").ToList()[0].Id | iFldConstHdr)).ToList();

                        if (deptlist1.Count > 0)
                        {
                            int iRemaingDistance = -1;

                            if (int.TryParse(Convert.ToString(deptlist1[0].Tag), out iRemaingDistance))
                            {
                                objEWayBill.RemaingDistance = iRemaingDistance;
                            }
                        }
                        else
                        {
                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Remaing Distance field is not exist in header.");
                            return true;
                        }

                        // A missing cancel-date field is the one send type 2 field that does not
                        // stop processing.
                        deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "EWBCancelDt").ToList()[0].Id | iFldConstHdr)).ToList();

                        if (deptlist1.Count > 0)
                        {
                            objEWayBill.EWBCancelDt = Convert.ToString(deptlist1[0].Tag);
                        }
                    }

                    // No eTransType mapping means the voucher's e-way bill fields are treated as
                    // unmapped.
                    if (lstFieldMapping.Where(x => x.sParameterName == "eTransType").ToList().Count() <= 0)
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way bill Voucher fields are not mapped.");
                        return true;
                    }

                    string sDistance = string.Empty;
                    string sVehicle = string.Empty;
                    // -1 marks the mode as not read. When the mapped column is empty, the mode
                    // stays -1 and none of the mode-specific checks below apply.
                    objEWayBill.TransMode = -1;
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "TransMode").ToList();

                    if (lstMap.Count > 0)
                    {

                        // A TransMode mapping with an empty column is skipped. The mode then stays
                        // -1 and the later vehicle and document checks do not apply.
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "TransMode").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "TransMode").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "TransMode").ToList())[0].sFocusFieldName;

                            // Finds the transport mode header entry for the mapped column, using
                            // the same header-flag id encoding.
                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                            if (deptlist1.Count > 0)
                            {
                                int iTransMode = -1;
                                // A non-numeric mode value leaves TransMode at -1 rather than
                                // failing.
                                if (int.TryParse(Convert.ToString(deptlist1[0].Tag), out iTransMode))
                                {
                                    // A mode of zero or less stops processing. This makes the 0
                                    // case in the name mapping below unreachable.
                                    if (iTransMode <= 0)
                                    {
                                        return true;
                                    }
                                    // The numeric mode is kept for the mode-based checks. The text
                                    // name goes into the popup data.
                                    objEWayBill.TransMode = iTransMode;
                                    // Modes 5 and 6 are labelled Road and Ship, and 4 is also
                                    // labelled Ship. Other modes take their name from the
                                    // TransMode enum.
                                    if (iTransMode == 0 || iTransMode == 5)
                                        objEWayBill.sTransMode = "Road";
                                    else if (iTransMode == 4 || iTransMode == 6)
                                        objEWayBill.sTransMode = "Ship";
                                    else
                                        objEWayBill.sTransMode = ((TransMode)objEWayBill.TransMode).ToString();
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill eTrans Type field not created/mapped.");
                        return true;
                    }

                    // Starts at -1, so a missing or non-numeric value counts as not positive in
                    // the SMS-only check.
                    objEWayBill.eTransType = -1;
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "eTransType").ToList();

                    if (lstMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "eTransType").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "eTransType").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "eTransType").ToList())[0].sFocusFieldName;

                            // Finds the eTransType header entry for the mapped column.
                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                            if (deptlist1.Count > 0)
                            {
                                int ieTransType = -1;
                                // A non-numeric eTransType keeps -1. That blocks the SMS-only
                                // route and passes on the popup route.
                                if (int.TryParse(Convert.ToString(deptlist1[0].Tag), out ieTransType))
                                {
                                    objEWayBill.eTransType = ieTransType;
                                }

                                // A non-positive eTransType blocks only the SMS-only route. The
                                // popup route accepts it.
                                if (bIs49Hnsn && !bIsClaimsReversal)
                                {
                                    if (objEWayBill.eTransType <= 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill eTrans Type field not created/mapped.");
                        return true;
                    }

                    lstMap = null;
                    // Starts at -1, so a mapped but non-numeric distance fails the mandatory check
                    // below.
                    objEWayBill.ApproxKM = -1;
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "ApproxKM").ToList();

                    if (lstMap.Count > 0)
                    {
                        // An ApproxKM mapping with an empty column skips every distance check, and
                        // ApproxKM stays -1 in the SMS text and the popup.
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "ApproxKM").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "ApproxKM").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "ApproxKM").ToList())[0].sFocusFieldName;

                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();
                            if (deptlist1.Count > 0)
                            {
                                int iApproxKM = -1;

                                if (int.TryParse(Convert.ToString(deptlist1[0].Tag), out iApproxKM))
                                {
                                    // The distance must lie in 1..4000 km. A non-numeric value
                                    // leaves -1 and is rejected by the check that follows.
                                    if (iApproxKM <= 0)
                                    {
                                        return true;
                                    }
                                    // Positive distances are stored. For example, 250 passes and
                                    // 4500 is rejected by the 4000 limit below.
                                    objEWayBill.ApproxKM = iApproxKM;
                                }

                                if (objEWayBill.ApproxKM <= 0)
                                {
                                    sEWayBillLogFile = "BeldaVikEWayBill.log";
                                    Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field value is mandatory.");
                                    return true;
                                }

                                if (objEWayBill.ApproxKM > 4000)
                                {
                                    sEWayBillLogFile = "BeldaVikEWayBill.log";
                                    Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Distance(km) cannot be greater than 4000.Please enter valid number in km.");
                                    return true;
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Approx KM field not created/mapped.");
                        return true;
                    }

                    lstMap = null;
                    // The vehicle number mapping must exist. An empty mapped column skips the read
                    // and leaves VehicleNo unset.
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList();

                    if (lstMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList())[0].sFocusFieldName;

                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                            if (deptlist1.Count > 0)
                            {
                                // Copied as text. A blank value is rejected only for modes that
                                // require a vehicle.
                                objEWayBill.VehicleNo = Convert.ToString(deptlist1[0].Tag);
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Vehicle No field not created/mapped.");
                        return true;
                    }

                    lstMap = null;
                    // The transporter id must be mapped. It can stand in for the vehicle number in
                    // modes 1 and 5.
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "TransId").ToList();

                    if (lstMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "TransId").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "TransId").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "TransId").ToList())[0].sFocusFieldName;

                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();
                            if (deptlist1.Count > 0)
                            {
                                // Copied as text without any format check.
                                objEWayBill.TransId = Convert.ToString(deptlist1[0].Tag);
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Trans Id field not created/mapped.");
                        return true;
                    }

                    lstMap = null;
                    // The transport document number is optional when unmapped. Only modes 2, 3, 4
                    // and 6 require its value later.
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "TransDocNo").ToList();

                    if (lstMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "TransDocNo").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "TransDocNo").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "TransDocNo").ToList())[0].sFocusFieldName;

                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                            if (deptlist1.Count > 0)
                            {
                                objEWayBill.TransDocNo = Convert.ToString(deptlist1[0].Tag);
                            }
                            else
                            {
                                // A missing Trans Doc No field is only noted, not fatal. It is
                                // still required for modes 2, 3, 4 and 6.
                                sMsg = sMsg + " " + sLedgerField + " field is not exist in header." + Environment.NewLine;
                            }
                        }
                    }
                    else
                    {
                        // An unmapped TransDocNo is logged without returning, unlike most other
                        // mappings.
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Trans DocNo field not created/mapped.");
                    }

                    lstMap = null;
                    // The transport date mapping is required. Its value drives the
                    // not-before-voucher-date checks.
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "TransDate").ToList();

                    if (lstMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "TransDate").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "TransDate").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "TransDate").ToList())[0].sFocusFieldName;

                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                            if (deptlist1.Count > 0)
                            {
                                int iTransDate = -1;
                                // A non-numeric date leaves both TransDate and iTransDate unset.
                                // Modes 2, 3, 4 and 6 then fail the empty-date check.
                                if (int.TryParse(Convert.ToString(deptlist1[0].Tag), out iTransDate))
                                {
                                    // A zero date value defaults to today, but iTransDate stays 0.
                                    // As a result, the not-before-voucher-date check below is
                                    // skipped for every mode.
                                    if (iTransDate > 0)
                                    {
                                        // The stored integer is converted to dd/MM/yyyy text for
                                        // display. The raw integer is kept for comparison with the
                                        // header date, which is stored in the same integer form.
                                        objEWayBill.TransDate = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(deptlist1[0].Tag))).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                        objEWayBill.iTransDate = Convert.ToInt32(deptlist1[0].Tag);
                                    }
                                    else
                                    {
                                        // Today's date is used as the transport date text when the
                                        // field holds 0 or a negative value.
                                        objEWayBill.TransDate = DateTime.Now.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Trans Date field not created/mapped.");
                        return true;
                    }

                    // Modes 1 and 5 need a vehicle number or a transporter id. Mode 6 needs a
                    // vehicle number. Any vehicle number given must pass IsValidVehicleNo.
                    if (objEWayBill.TransMode == 1 || objEWayBill.TransMode == 5 || objEWayBill.TransMode == 6)
                    {
                        if (objEWayBill.TransMode == 6)
                        {
                            if (string.IsNullOrEmpty(objEWayBill.VehicleNo.Trim()))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(objEWayBill.VehicleNo.Trim()) && string.IsNullOrEmpty(objEWayBill.TransId.Trim()))
                            {
                                return true;
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(objEWayBill.VehicleNo))
                        {
                            // Any vehicle number given in these modes must pass the business-layer
                            // format check, or processing stops silently.
                            if (objBE.IsValidVehicleNo(objEWayBill.VehicleNo) == false)
                            {
                                return true;
                            }
                        }

                        // Both values are stored integer dates, so a smaller number means an
                        // earlier day. A transport date before the voucher date stops processing.
                        if (Convert.ToInt32(objEWayBill.iTransDate) > 0)
                        {
                            if (Convert.ToInt32(objEWayBill.iTransDate) < objTrans.Header.Date)
                            {
                                return true;
                            }
                        }
                    }

                    // These modes need a transport document number and date. The date may not
                    // precede the voucher date; both are compared as stored integers.
                    if (objEWayBill.TransMode == 2 || objEWayBill.TransMode == 3 || objEWayBill.TransMode == 4 || objEWayBill.TransMode == 6)
                    {
                        // Document-based modes need a transport document number. A missing one
                        // stops processing without a message.
                        if (string.IsNullOrWhiteSpace(objEWayBill.TransDocNo))
                        {
                            return true;
                        }

                        if (string.IsNullOrWhiteSpace(objEWayBill.TransDate))
                        {
                            return true;
                        }

                        if (Convert.ToInt32(objEWayBill.iTransDate) > 0 && Convert.ToInt32(objEWayBill.iTransDate) < objTrans.Header.Date)
                        {
                            return true;
                        }
                    }

                    lstMap = null;
                    // The e-way bill number field must be mapped and present. It may be blank
                    // before a bill is generated.
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "EWaybillNo").ToList();

                    if (lstMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "EWaybillNo").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "EWaybillNo").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "EWaybillNo").ToList())[0].sFocusFieldName;

                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                            if (deptlist1.Count > 0)
                            {
                                // The stored bill number text goes to the popup. Values such as
                                // "123456789012" pass the decimal check that follows.
                                objEWayBill.EWaybillNo = Convert.ToString(deptlist1[0].Tag);

                                if (!string.IsNullOrWhiteSpace(objEWayBill.EWaybillNo))
                                {
                                    decimal dTemp;
                                    // Any value that parses as a decimal is accepted as an e-way
                                    // bill number. A blank value is allowed.
                                    if (!decimal.TryParse(objEWayBill.EWaybillNo, out dTemp))
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : EWaybillNo must be numeric value.");
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill No field not created/mapped.");
                        return true;
                    }

                    lstMap = null;
                    // The transporter name mapping is optional. When it is absent, processing
                    // continues with no name.
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "TransName").ToList();

                    if (lstMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "TransName").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "TransName").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "TransName").ToList())[0].sFocusFieldName;

                            int iTransName = 0;
                            // A numeric mapping column means the transporter comes from a master
                            // tag, whose sName is used. A non-numeric column is read directly from
                            // the header.
                            if (int.TryParse(sFieldId, out iTransName))
                            {
                                // A numeric column is treated as a master id and must be among the
                                // row tags. Otherwise nothing is read and no message is added.
                                if (deptlist.Count > 0 && deptlist.Where(x => x.ID == (Convert.ToInt32(sFieldId))).Count() > 0)
                                {
                                    // Resolves the transporter master's table so its sName can be
                                    // read for the selected record.
                                    string sTableName = objBLGen.GetMasterTableName(iCompanyId, Convert.ToInt32(sFieldId), ref WriteMsg);
                                    string sTagName = sTableName.Substring(sTableName.LastIndexOf("_") + 1);

                                    if (!string.IsNullOrEmpty(Convert.ToString(deptlist.Where(x => x.ID == Convert.ToInt32(sFieldId)).ToList()[0].Tag)))
                                    {
                                        // The row tag value is the selected transporter record.
                                        // Only a positive value is looked up.
                                        int iTransNameTag = Convert.ToInt32(deptlist.Where(x => x.ID == Convert.ToInt32(sFieldId)).ToList()[0].Tag);

                                        if (iTransNameTag > 0)
                                        {
                                            string sTransNameFld = string.Empty;
                                            // Reads the selected record's sName. sTransNameFld is
                                            // passed empty, so no extra field is requested.
                                            objEWayBill.TransName = objBLGen.GetMasterTagFieldValueByTblName(sTableName, iTransNameTag, "sName", ref sTransNameFld, ref WriteMsg);

                                        }
                                    }

                                    // An empty transporter name is only noted in sMsg and does not
                                    // stop processing.
                                    if (string.IsNullOrEmpty(objEWayBill.TransName))
                                    {
                                        sMsg = sMsg + " Trans Name (" + sLedgerField + ") field value is mandatory." + Environment.NewLine;
                                    }
                                }

                            }
                            else
                            {
                                // A non-numeric column is looked up as a header field, and the
                                // name is taken as typed.
                                deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                                if (deptlist1.Count > 0)
                                {
                                    objEWayBill.TransName = Convert.ToString(deptlist1[0].Tag);
                                }
                                else
                                {
                                    sEWayBillLogFile = "BeldaVikEWayBill.log";
                                    Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // A TransName mapping with an empty column stops processing. Here the
                            // log reuses the E-Way Bill No wording.
                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill No field not created/mapped.");
                            return true;
                        }
                    }

                    //Supply Type
                    lstMap = null;
                    // Supply type must be mapped and present. Its value is converted to a number
                    // and passed on unchecked.
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "SupplyType").ToList();

                    if (lstMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "SupplyType").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "SupplyType").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "SupplyType").ToList())[0].sFocusFieldName;

                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                            if (deptlist1.Count > 0)
                            {
                                // A non-numeric supply type throws during conversion and ends in
                                // the catch with false.
                                objEWayBill.SupplyType = Convert.ToInt32(deptlist1[0].Tag);
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Supply Type field not created/mapped.");
                        return true;
                    }

                    //Sub Type
                    lstMap = null;
                    // Sub type must be mapped and present. Sub type 7 also needs a description.
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "SubType").ToList();

                    if (lstMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "SubType").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "SubType").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "SubType").ToList())[0].sFocusFieldName;

                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                            if (deptlist1.Count > 0)
                            {
                                // The sub type is converted to a number. Sub type 7 alone opens
                                // the description checks below.
                                objEWayBill.SubType = Convert.ToInt32(deptlist1[0].Tag);

                                //Sub Supply Description
                                if (objEWayBill.SubType == 7)
                                {
                                    lstMap = null;
                                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList();

                                    if (lstMap.Count > 0)
                                    {
                                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "SubSupplyDescription").ToList())[0].sColumn))
                                        {
                                            sFieldId = (lstMap.Where(x => x.sParameterName == "SubSupplyDescription").ToList())[0].sColumn;
                                            sLedgerField = (lstMap.Where(x => x.sParameterName == "SubSupplyDescription").ToList())[0].sFocusFieldName;

                                            // SubSupplyDescription is not one of the parameters
                                            // added to the field-id query, so its field id is
                                            // fetched here by column name.
                                            int iTempFieldid = objBLGen.getFieldId(iCompanyId, iVoucherType, sFieldId, 1);
                                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | iFldConstHdr)).ToList();

                                            if (deptlist1.Count > 0)
                                            {
                                                objEWayBill.sSubSupplyDescription = Convert.ToString(deptlist1[0].Tag);

                                                if (!string.IsNullOrWhiteSpace(objEWayBill.sSubSupplyDescription))
                                                {
                                                    // The description is limited to 20 characters. For
                                                    // example, a 21-character text stops processing.
                                                    if (objEWayBill.sSubSupplyDescription.Length > 20)
                                                    {
                                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Sub Supply Description (" + sLedgerField + ") length can not exceed 20.");
                                                        return true;
                                                    }
                                                }
                                                else
                                                {
                                                    sEWayBillLogFile = "BeldaVikEWayBill.log";
                                                    Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Sub Supply Description (" + sLedgerField + ") is mandatory.");
                                                    return true;
                                                }
                                            }
                                            else
                                            {
                                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Sub Supply Description (" + sLedgerField + ") field is not exist in header.");
                                                return true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Sub Supply Description field is not mapped.");
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Sub Type field not created/mapped.");
                        return true;
                    }

                    //Doc Type
                    lstMap = null;
                    // Document type must be mapped and present. Its numeric value is passed on
                    // without checks.
                    lstMap = lstFieldMapping.Where(x => x.sParameterName == "DocType").ToList();

                    if (lstMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "DocType").ToList())[0].sColumn))
                        {
                            string sFieldId = (lstMap.Where(x => x.sParameterName == "DocType").ToList())[0].sColumn;
                            string sLedgerField = (lstMap.Where(x => x.sParameterName == "DocType").ToList())[0].sFocusFieldName;

                            deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                            if (deptlist1.Count > 0)
                            {
                                objEWayBill.DocType = Convert.ToInt32(deptlist1[0].Tag);
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field is not exist in header.");
                                return true;
                            }
                        }
                    }
                    else
                    {
                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Doc Type field not created/mapped.");
                        return true;
                    }

                    //Ship to state, Ship to city and Ship to pincode validation
                    if (objEWayBill.BusinessType == "CN-Sales" && objEWayBill.TransactionType == 3 || objEWayBill.BusinessType != "CN-Sales" && objEWayBill.TransactionType == 2 || objEWayBill.TransactionType == 4)
                    {
                        if (bIsSuppType)
                        {
                            // With e-invoice data, the ship-to state comes from the e-invoice
                            // state code and is then matched to a state master id.
                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingStcd))
                            {
                                objEWayBill.sShipToState = Convert.ToString(lstEInvoiceEWayBillData[0].ShippingStcd);

                                if (!string.IsNullOrEmpty(objEWayBill.sShipToState))
                                {
                                    // GetStateMasterIdFromName turns the e-invoice state text into
                                    // the state master id stored on the e-way bill.
                                    objEWayBill.iShipToState = objBLGen.GetStateMasterIdFromName(objEWayBill.sShipToState);
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Ship To State field not created/mapped.");
                                return true;
                            }

                            // The ship-to city must be present in the e-invoice data. It may hold
                            // a master record id instead of a name.
                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingLoc))
                            {
                                objEWayBill.sShipToCity = Convert.ToString(lstEInvoiceEWayBillData[0].ShippingLoc);

                                string sFldValue = string.Empty;
                                string sFieldId = string.Empty;

                                // The e-invoice location may be a master tag id. When its mapped
                                // field links to a master, the id is resolved to the master's
                                // sName; otherwise the text is used as it is.
                                List<EInvoiceMapping> lstEInvoiceMappingLocTag = lstEInvoiceMapping.Where(x => x.iBDSIPRE == 3).ToList();

                                if (lstEInvoiceMappingLocTag.Count() > 0)
                                {
                                    if (lstEInvoiceMappingLocTag.Where(x => x.sEInvoiceColumn == "Loc").Count() > 0)
                                    {
                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceMappingLocTag.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sColumn))
                                        {
                                            sFldValue = lstEInvoiceMappingLocTag.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sFocusFieldName;
                                            sFieldId = lstEInvoiceMappingLocTag.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sColumn;
                                        }
                                    }
                                }

                                WriteMsg = string.Empty;

                                // Looks up which master the mapped Loc field links to. With no Loc
                                // mapping the field id is empty, and the text value is used as it
                                // stands.
                                int iMasterId = objBLGen.GetFieldMasterLink(iCompanyId, sFieldId, ref WriteMsg);

                                if (iMasterId > 0)
                                {
                                    int iOrginalTag = 0;
                                    // A linked master needs a numeric record id. For example,
                                    // "Pune" fails to parse and stops processing, while "42" is
                                    // resolved to that record's name.
                                    if (int.TryParse(objEWayBill.sShipToCity, out iOrginalTag))
                                    {
                                        objEWayBill.iShipToCity = iOrginalTag;
                                    }


                                    if (objEWayBill.iShipToCity <= 0)
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Ship To City field value is mandatory.");
                                        return true;
                                    }

                                    WriteMsg = string.Empty;
                                    // Replaces the record id with the master's sName, so the popup
                                    // shows a city name.
                                    objEWayBill.sShipToCity = objBLGen.GetMasterTagFieldValue(iCompanyId, iMasterId, objEWayBill.iShipToCity, "sName", ref WriteMsg);
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(objEWayBill.sShipToCity))
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Ship To City field value is mandatory.");
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Ship To City field not created/mapped.");
                                return true;
                            }

                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin))
                            {
                                objEWayBill.sShipToPin = Convert.ToString(lstEInvoiceEWayBillData[0].ShippingPin);

                                bool bTempVal1 = false;
                                // The PIN is checked against the state text from the e-invoice. A
                                // blank state leaves the check false and stops processing.
                                if (!string.IsNullOrEmpty(objEWayBill.sShipToState))
                                {
                                    // The PIN must belong to the chosen state, according to
                                    // GetPincode_fromState. An unresolved state also fails this
                                    // check.
                                    int iStateMaPincode = objBLGen.GetPincode_fromState(objEWayBill.sShipToState, objEWayBill.sShipToPin);

                                    if (iStateMaPincode > 0)
                                    {
                                        bTempVal1 = true;
                                    }
                                }

                                if (!bTempVal1)
                                {
                                    sEWayBillLogFile = "BeldaVikEWayBill.log";
                                    Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Ship To PinCode is not valid for the Ship To selected State.");
                                    return true;
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Ship To Pin field not created/mapped.");
                                return true;
                            }
                        }
                        else
                        {
                            lstMap = null;
                            string sShipToStateGet = string.Empty;
                            // Without e-invoice data, ship-to state, city and PIN must come from
                            // mapped header fields.
                            lstMap = lstFieldMapping.Where(x => x.sParameterName == "ShipToState").ToList();

                            if (lstMap.Count > 0)
                            {
                                if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "ShipToState").ToList())[0].sColumn))
                                {
                                    string sFieldId = (lstMap.Where(x => x.sParameterName == "ShipToState").ToList())[0].sColumn;
                                    string sLedgerField = (lstMap.Where(x => x.sParameterName == "ShipToState").ToList())[0].sFocusFieldName;

                                    deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                                    if (deptlist1.Count > 0)
                                    {
                                        // The state field holds a master record id. Zero or
                                        // negative values stop processing below.
                                        objEWayBill.iShipToState = Convert.ToInt32(deptlist1[0].Tag);
                                    }

                                    if (objEWayBill.iShipToState <= 0)
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field value is mandatory.");
                                        return true;
                                    }

                                    WriteMsg = string.Empty;

                                    // The state's name is read only when the field links to a
                                    // master. Without a link, sShipToStateGet stays empty and the
                                    // PIN check below fails.
                                    int iMasterId = objBLGen.GetFieldMasterLink(iCompanyId, sFieldId, ref WriteMsg);

                                    if (iMasterId > 0)
                                    {
                                        WriteMsg = string.Empty;
                                        // The state name read here is used only for the
                                        // PIN-to-state check. The e-way bill keeps the numeric
                                        // state id.
                                        sShipToStateGet = objBLGen.GetMasterTagFieldValue(iCompanyId, iMasterId, objEWayBill.iShipToState, "sName", ref WriteMsg);
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Ship To State field not created/mapped.");
                                return true;
                            }

                            lstMap = null;
                            // The ship-to city follows the same master-or-text rule as the
                            // e-invoice branch, but reads the header field.
                            lstMap = lstFieldMapping.Where(x => x.sParameterName == "ShipToCity").ToList();

                            if (lstMap.Count > 0)
                            {
                                if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "ShipToCity").ToList())[0].sColumn))
                                {
                                    string sFieldId = (lstMap.Where(x => x.sParameterName == "ShipToCity").ToList())[0].sColumn;
                                    string sLedgerField = (lstMap.Where(x => x.sParameterName == "ShipToCity").ToList())[0].sFocusFieldName;

                                    deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                                    if (deptlist1.Count > 0)
                                    {
                                        // Copies the city field as text. It may hold a master
                                        // record id, which is resolved below when the field links
                                        // to a master.
                                        objEWayBill.sShipToCity = Convert.ToString(deptlist1[0].Tag);
                                    }

                                    WriteMsg = string.Empty;

                                    int iMasterId = objBLGen.GetFieldMasterLink(iCompanyId, sFieldId, ref WriteMsg);

                                    if (iMasterId > 0)
                                    {
                                        int iOrginalTag = 0;
                                        if (int.TryParse(objEWayBill.sShipToCity, out iOrginalTag))
                                        {
                                            objEWayBill.iShipToCity = iOrginalTag;
                                        }


                                        if (objEWayBill.iShipToCity <= 0)
                                        {
                                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field value is mandatory.");
                                            return true;
                                        }

                                        WriteMsg = string.Empty;
                                        objEWayBill.sShipToCity = objBLGen.GetMasterTagFieldValue(iCompanyId, iMasterId, objEWayBill.iShipToCity, "sName", ref WriteMsg);
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(objEWayBill.sShipToCity))
                                        {
                                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field value is mandatory.");
                                            return true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Ship To City field not created/mapped.");
                                return true;
                            }

                            lstMap = null;
                            // The ship-to PIN must be mapped, present and non-empty. It is then
                            // checked against the state name resolved above.
                            lstMap = lstFieldMapping.Where(x => x.sParameterName == "ShipToPIN").ToList();

                            if (lstMap.Count > 0)
                            {
                                if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "ShipToPIN").ToList())[0].sColumn))
                                {
                                    string sFieldId = (lstMap.Where(x => x.sParameterName == "ShipToPIN").ToList())[0].sColumn;
                                    string sLedgerField = (lstMap.Where(x => x.sParameterName == "ShipToPIN").ToList())[0].sFocusFieldName;

                                    deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                                    if (deptlist1.Count > 0)
                                    {
                                        objEWayBill.sShipToPin = Convert.ToString(deptlist1[0].Tag);

                                        if (string.IsNullOrEmpty(objEWayBill.sShipToPin))
                                        {
                                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field value is mandatory.");
                                            return true;
                                        }

                                        bool bTempVal1 = false;
                                        if (!string.IsNullOrEmpty(sShipToStateGet))
                                        {
                                            // A positive result means the PIN belongs to the
                                            // ship-to state. For example, a PIN outside the chosen
                                            // state returns no match and stops processing.
                                            int iStateMaPincode = objBLGen.GetPincode_fromState(sShipToStateGet, objEWayBill.sShipToPin);

                                            if (iStateMaPincode > 0)
                                            {
                                                bTempVal1 = true;
                                            }
                                        }

                                        if (!bTempVal1)
                                        {
                                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Ship To PinCode is not valid for the Ship To selected State.");
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Ship To PIN field not created/mapped.");
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Ship To PIN field not created/mapped.");
                                return true;
                            }
                        }
                    }

                    //Dispatch from state, Dispatch from city and Dispatch from pincode validation
                    if (objEWayBill.BusinessType == "CN-Sales" && objEWayBill.TransactionType == 2 || objEWayBill.BusinessType != "CN-Sales" && objEWayBill.TransactionType == 3 || objEWayBill.TransactionType == 4)
                    {
                        if (bIsSuppType)
                        {
                            // With e-invoice data, the dispatch state must be present. It is
                            // matched to a state master id the same way as the ship-to state.
                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchStcd))
                            {

                                objEWayBill.sDispatchFromState = Convert.ToString(lstEInvoiceEWayBillData[0].DispatchStcd);

                                if (!string.IsNullOrEmpty(objEWayBill.sDispatchFromState))
                                {
                                    objEWayBill.iDispatchFromState = objBLGen.GetStateMasterIdFromName(objEWayBill.sDispatchFromState);
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Dispatch From State field not created/mapped.");
                                return true;
                            }

                            // The dispatch city follows the same master-id resolution as the
                            // ship-to city, using the e-invoice mapping of section 2.
                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchLoc))
                            {
                                objEWayBill.sDispatchFromCity = Convert.ToString(lstEInvoiceEWayBillData[0].DispatchLoc);

                                string sFldValue = string.Empty;
                                string sFieldId = string.Empty;

                                List<EInvoiceMapping> lstEInvoiceMappingLocTag = lstEInvoiceMapping.Where(x => x.iBDSIPRE == 2).ToList();

                                if (lstEInvoiceMappingLocTag.Count() > 0)
                                {
                                    if (lstEInvoiceMappingLocTag.Where(x => x.sEInvoiceColumn == "Loc").Count() > 0)
                                    {
                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceMappingLocTag.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sColumn))
                                        {
                                            sFldValue = lstEInvoiceMappingLocTag.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sFocusFieldName;
                                            sFieldId = lstEInvoiceMappingLocTag.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sColumn;
                                        }
                                    }
                                }

                                WriteMsg = string.Empty;

                                int iMasterId = objBLGen.GetFieldMasterLink(iCompanyId, sFieldId, ref WriteMsg);

                                if (iMasterId > 0)
                                {
                                    int iOrginalTag = 0;
                                    if (int.TryParse(objEWayBill.sDispatchFromCity, out iOrginalTag))
                                    {
                                        objEWayBill.iDispatchFromCity = iOrginalTag;
                                    }

                                    if (objEWayBill.iDispatchFromCity <= 0)
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Dispatch From City field value is mandatory.");
                                        return true;
                                    }

                                    WriteMsg = string.Empty;
                                    objEWayBill.sDispatchFromCity = objBLGen.GetMasterTagFieldValue(iCompanyId, iMasterId, objEWayBill.iDispatchFromCity, "sName", ref WriteMsg);
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(objEWayBill.sDispatchFromCity))
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Dispatch From City field value is mandatory.");
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Dispatch From City field not created/mapped.");
                                return true;
                            }

                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchPin))
                            {
                                // The dispatch PIN is kept as text. Only values other than 999999
                                // are checked against the dispatch state.
                                objEWayBill.sDispatchFromPin = Convert.ToString(lstEInvoiceEWayBillData[0].DispatchPin);

                                // A dispatch PIN of 999999 skips the PIN-to-state check.
                                if (objEWayBill.sDispatchFromPin != "999999")
                                {
                                    bool bTempVal1 = false;
                                    if (!string.IsNullOrEmpty(objEWayBill.sDispatchFromState))
                                    {
                                        int iStateMaPincode = objBLGen.GetPincode_fromState(objEWayBill.sDispatchFromState, objEWayBill.sDispatchFromPin);

                                        if (iStateMaPincode > 0)
                                        {
                                            bTempVal1 = true;
                                        }
                                    }

                                    if (!bTempVal1)
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Dispatch From PinCode is not valid for the Dispatch From selected State.");
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Dispatch From City field not created/mapped.");
                                return true;
                            }
                        }
                        else
                        {

                            lstMap = null;
                            string sDispatchFromStateGet = string.Empty;
                            // Without e-invoice data, dispatch state, city and PIN come from
                            // mapped header fields, in the same pattern as the ship-to fields.
                            lstMap = lstFieldMapping.Where(x => x.sParameterName == "DispatchFromState").ToList();

                            if (lstMap.Count > 0)
                            {
                                if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "DispatchFromState").ToList())[0].sColumn))
                                {
                                    string sFieldId = (lstMap.Where(x => x.sParameterName == "DispatchFromState").ToList())[0].sColumn;
                                    string sLedgerField = (lstMap.Where(x => x.sParameterName == "DispatchFromState").ToList())[0].sFocusFieldName;

                                    deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                                    if (deptlist1.Count > 0)
                                    {
                                        // The dispatch state field holds a master record id. Zero
                                        // or negative values stop processing.
                                        objEWayBill.iDispatchFromState = Convert.ToInt32(deptlist1[0].Tag);
                                    }

                                    if (objEWayBill.iDispatchFromState <= 0)
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field value is mandatory.");
                                        return true;
                                    }

                                    WriteMsg = string.Empty;

                                    int iMasterId = objBLGen.GetFieldMasterLink(iCompanyId, sFieldId, ref WriteMsg);

                                    if (iMasterId > 0)
                                    {
                                        WriteMsg = string.Empty;
                                        // The state name read here is used only for the dispatch
                                        // PIN-to-state check.
                                        sDispatchFromStateGet = objBLGen.GetMasterTagFieldValue(iCompanyId, iMasterId, objEWayBill.iDispatchFromState, "sName", ref WriteMsg);
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Dispatch From State field not created/mapped.");
                                return true;
                            }

                            lstMap = null;
                            lstMap = lstFieldMapping.Where(x => x.sParameterName == "DispatchFromCity").ToList();

                            if (lstMap.Count > 0)
                            {
                                if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "DispatchFromCity").ToList())[0].sColumn))
                                {
                                    string sFieldId = (lstMap.Where(x => x.sParameterName == "DispatchFromCity").ToList())[0].sColumn;
                                    string sLedgerField = (lstMap.Where(x => x.sParameterName == "DispatchFromCity").ToList())[0].sFocusFieldName;

                                    deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                                    if (deptlist1.Count > 0)
                                    {
                                        // The dispatch city is taken as text and resolved through
                                        // its master when the field links to one.
                                        objEWayBill.sDispatchFromCity = Convert.ToString(deptlist1[0].Tag);
                                    }

                                    WriteMsg = string.Empty;

                                    int iMasterId = objBLGen.GetFieldMasterLink(iCompanyId, sFieldId, ref WriteMsg);

                                    if (iMasterId > 0)
                                    {
                                        int iOrginalTag = 0;
                                        if (int.TryParse(objEWayBill.sDispatchFromCity, out iOrginalTag))
                                        {
                                            objEWayBill.iDispatchFromCity = iOrginalTag;
                                        }

                                        if (objEWayBill.iDispatchFromCity <= 0)
                                        {
                                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field value is mandatory.");
                                            return true;
                                        }

                                        WriteMsg = string.Empty;
                                        objEWayBill.sDispatchFromCity = objBLGen.GetMasterTagFieldValue(iCompanyId, iMasterId, objEWayBill.iDispatchFromCity, "sName", ref WriteMsg);
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(objEWayBill.sDispatchFromCity))
                                        {
                                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field value is mandatory.");
                                            return true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Dispatch From City field not created/mapped.");
                                return true;
                            }

                            lstMap = null;
                            lstMap = lstFieldMapping.Where(x => x.sParameterName == "DispatchFromPIN").ToList();

                            if (lstMap.Count > 0)
                            {
                                if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "DispatchFromPIN").ToList())[0].sColumn))
                                {
                                    string sFieldId = (lstMap.Where(x => x.sParameterName == "DispatchFromPIN").ToList())[0].sColumn;
                                    string sLedgerField = (lstMap.Where(x => x.sParameterName == "DispatchFromPIN").ToList())[0].sFocusFieldName;

                                    deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                                    if (deptlist1.Count > 0)
                                    {
                                        // The dispatch PIN has no 999999 exemption in this branch.
                                        // Every value must match the dispatch state.
                                        objEWayBill.sDispatchFromPin = Convert.ToString(deptlist1[0].Tag);

                                        if (string.IsNullOrEmpty(objEWayBill.sDispatchFromPin))
                                        {
                                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + sLedgerField + " field value is mandatory.");
                                            return true;
                                        }

                                        bool bTempVal1 = false;
                                        if (!string.IsNullOrEmpty(sDispatchFromStateGet))
                                        {
                                            int iStateMaPincode = objBLGen.GetPincode_fromState(sDispatchFromStateGet, objEWayBill.sDispatchFromPin);

                                            if (iStateMaPincode > 0)
                                            {
                                                bTempVal1 = true;
                                            }
                                        }

                                        if (!bTempVal1)
                                        {
                                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : Dispatch From PinCode is not valid for the Dispatch From selected State.");
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        sEWayBillLogFile = "BeldaVikEWayBill.log";
                                        Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Dispatch From PIN field not created/mapped.");
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                sEWayBillLogFile = "BeldaVikEWayBill.log";
                                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Dispatch From PIN field not created/mapped.");
                                return true;
                            }
                        }
                    }

                    // IRN voucher types require both Bill No and Bill Date. A missing mapping is
                    // only logged here, but the combined check at the end returns false.
                    if (bgenerateirn)
                    {
                        //Bill No
                        lstMap = null;
                        // An unmapped Bill No is only logged. The mandatory check after Bill Date
                        // then returns false.
                        lstMap = lstFieldMapping.Where(x => x.sParameterName == "BillNo").ToList();

                        if (lstMap.Count > 0)
                        {
                            if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "BillNo").ToList())[0].sColumn))
                            {
                                string sFieldId = (lstMap.Where(x => x.sParameterName == "BillNo").ToList())[0].sColumn;
                                string sLedgerField = (lstMap.Where(x => x.sParameterName == "BillNo").ToList())[0].sFocusFieldName;

                                deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                                if (deptlist1.Count > 0)
                                {
                                    // Copied as text. An empty value fails the combined check
                                    // below.
                                    objEWayBill.BillNo = Convert.ToString(deptlist1[0].Tag);
                                }
                                else
                                {
                                    sMsg = sMsg + " " + sLedgerField + " field is not exist in header." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Bill No field not created/mapped.");
                        }

                        //Bill Date
                        lstMap = null;
                        lstMap = lstFieldMapping.Where(x => x.sParameterName == "BillDate").ToList();

                        if (lstMap.Count > 0)
                        {
                            if (!string.IsNullOrEmpty((lstMap.Where(x => x.sParameterName == "BillDate").ToList())[0].sColumn))
                            {
                                string sFieldId = (lstMap.Where(x => x.sParameterName == "BillDate").ToList())[0].sColumn;
                                string sLedgerField = (lstMap.Where(x => x.sParameterName == "BillDate").ToList())[0].sFocusFieldName;

                                deptlist1 = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldId).ToList()[0].Id | iFldConstHdr)).ToList();

                                if (deptlist1.Count > 0)
                                {
                                    int iBillDate = -1;
                                    // A non-numeric Bill Date leaves BillDate empty, so the
                                    // combined check returns false.
                                    if (int.TryParse(Convert.ToString(deptlist1[0].Tag), out iBillDate))
                                    {
                                        if (iBillDate > 0)
                                        {
                                            // This format call passes no culture, so the "/"
                                            // separators follow the current culture's date
                                            // separator, unlike the invariant dates above.
                                            objEWayBill.BillDate = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(deptlist1[0].Tag))).ToString("dd/MM/yyyy");
                                        }
                                        else
                                        {
                                            // A zero or negative Bill Date becomes today's date
                                            // and satisfies the combined check.
                                            objEWayBill.BillDate = DateTime.Now.Date.ToString("dd/MM/yyyy");
                                        }
                                    }
                                }
                                else
                                {
                                    sMsg = sMsg + " " + sLedgerField + " field is not exist in header." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            sEWayBillLogFile = "BeldaVikEWayBill.log";
                            Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : E-Way Bill Bill Date field not created/mapped.");
                        }

                        // Missing either value shows a message box and returns false, one of the
                        // three false results of this method.
                        if (string.IsNullOrEmpty(objEWayBill.BillNo) || string.IsNullOrEmpty(objEWayBill.BillDate))
                        {
                            FMessageBox.Show("Bill No and Bill Date are mandatory.", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }

                    // Collects the product id of each body row that has Sales data. Rows without
                    // it are left out of the product and tax checks.
                    List<int> lstProductIns = new List<int>();

                    // Only rows with Sales data count as product lines. Every product needs units,
                    // and also needs an HSN while bContinue is true. The first product's HSN goes
                    // into the SMS text.
                    for (int i = 0; i < objTrans.BodyData.Count(); i++)
                    {
                        if (objTrans.BodyData[i].Sales != null)
                        {
                            lstProductIns.Add(objTrans.BodyData[i].Sales.Product);
                        }
                    }

                    if (lstProductIns.Count > 0)
                    {
                        GSTRValidate ObjGSTRV = new GSTRValidate();

                        // Product ids are joined with commas. For example, products 15 and 22
                        // produce "15,22" for the product lookup.
                        string sNewMsg = string.Join(",", lstProductIns);

                        if (!string.IsNullOrEmpty(sNewMsg))
                        {
                            // Reads HSN and units for the listed products so missing values can be
                            // found before any tax work.
                            List<ValidateProduct> objProdValidate = objBLGen.GetProductData(sNewMsg, ref WriteMsg);

                            List<ValidateProduct> objProdValResults = new List<ValidateProduct>();

                            // While bContinue is true, a product missing either HSN or units
                            // fails. The units-only check applies only when bContinue is false.
                            if (bContinue)
                                objProdValResults = objProdValidate.Where(x => string.IsNullOrEmpty(x.HSN) || string.IsNullOrEmpty(x.Units)).ToList();
                            else
                                objProdValResults = objProdValidate.Where(x => string.IsNullOrEmpty(x.Units)).ToList();

                            // Any product with missing data stops processing without a message.
                            if (objProdValResults.Count() > 0)
                            {
                                return true;
                            }
                            // Takes the HSN of the first row returned by the product lookup, which
                            // may not match the first body row.
                            sProductHSN = objProdValidate[0].HSN;
                        }
                    }

                    // Holds one tax entry per product line. Its summed totals give the SMS amount
                    // and decide whether output is produced at all.
                    List<EWayBillTaxes> lstTaxes = new List<EWayBillTaxes>();
                    List<double> objTaxRates = new List<double>();

                    // The rate slabs accepted for a line: IGST alone, or CGST+SGST as a sum.
                    objTaxRates.Add(0.00);
                    objTaxRates.Add(0.10);
                    objTaxRates.Add(0.25);
                    objTaxRates.Add(1.00);
                    objTaxRates.Add(1.50);
                    objTaxRates.Add(3.00);
                    objTaxRates.Add(5.00);
                    objTaxRates.Add(6.00);
                    objTaxRates.Add(7.50);
                    objTaxRates.Add(12.00);
                    objTaxRates.Add(18.00);
                    objTaxRates.Add(28.00);

                    string sCGSTRT = string.Empty, sSGSTRT = string.Empty, sIGSTRT = string.Empty, sCesRT = string.Empty,sTxValue = string.Empty;
                    // Picks the mappings for CGST, SGST, IGST and cess rates and for the taxable
                    // value. Their field names locate the matching body screen fields.
                    List<GSTFieldsMapping> lstTaxMap = lstFieldMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt" || x.sParameterName == "txval").ToList();

                    if (lstTaxMap != null)
                    {
                        // A tax mapping that is absent leaves its name empty. That field is then
                        // not read from the body.
                        if (lstTaxMap.Where(x => x.sParameterName == "crt").Count() > 0)
                        {
                            // "Inp" is stripped from the mapped field name so it matches the body
                            // ScreenData field names.
                            sCGSTRT = lstTaxMap.Where(x => x.sParameterName == "crt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                        }

                        if (lstTaxMap.Where(x => x.sParameterName == "srt").Count() > 0)
                        {
                            sSGSTRT = lstTaxMap.Where(x => x.sParameterName == "srt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                        }

                        if (lstTaxMap.Where(x => x.sParameterName == "irt").Count() > 0)
                        {
                            sIGSTRT = lstTaxMap.Where(x => x.sParameterName == "irt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                        }

                        if (lstTaxMap.Where(x => x.sParameterName == "csrt").Count() > 0)
                        {
                            sCesRT = lstTaxMap.Where(x => x.sParameterName == "csrt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                        }

                        if (lstTaxMap.Where(x => x.sParameterName == "txval").Count() > 0)
                        {
                            sTxValue = lstTaxMap.Where(x => x.sParameterName == "txval").ToList()[0].sFocusFieldName.Replace("Inp", "");
                        }
                    }

                    // The same Sales-only rows are walked again to read each line's rates and
                    // amounts.
                    for (int i = 0; i < objTrans.BodyData.Count(); i++)
                    {
                        if (objTrans.BodyData[i].Sales != null)
                        {
                            // Every rate and amount starts at 0 for each line, so a field missing
                            // from the row counts as zero tax.
                            int iIndex = i; decimal dCGSTRate = 0, dSGSTRate = 0, dIGSTRate = 0, dCessRate = 0, dTaxableValue = 0, dCGSTAmount = 0, dSGSTAmount = 0, dIGSTAmount = 0, dCessAmount = 0, dTaxableAmount = 0;
                            for (int j = 0; j < objTrans.BodyData[iIndex].Sales.ScreenData.Count(); j++)
                            {
                                string sFieldName = objTrans.BodyData[iIndex].Sales.ScreenData[j].FieldName;
                                // Screen fields are matched by name. For a rate field, Input holds
                                // the rate and Value holds the tax amount.
                                if (sFieldName == sCGSTRT)//'crt'
                                {
                                    // Convert.ToDecimal throws on a value it cannot convert, which
                                    // ends the method through the catch.
                                    dCGSTRate = Convert.ToDecimal(objTrans.BodyData[iIndex].Sales.ScreenData[j].Input);
                                    dCGSTAmount = Convert.ToDecimal(objTrans.BodyData[iIndex].Sales.ScreenData[j].Value);
                                }
                                else if (sFieldName == sSGSTRT)//is "srt"
                                {
                                    dSGSTRate = Convert.ToDecimal(objTrans.BodyData[iIndex].Sales.ScreenData[j].Input);
                                    dSGSTAmount = Convert.ToDecimal(objTrans.BodyData[iIndex].Sales.ScreenData[j].Value);
                                }
                                else if (sFieldName == sIGSTRT)//is "irt"
                                {
                                    dIGSTRate = Convert.ToDecimal(objTrans.BodyData[iIndex].Sales.ScreenData[j].Input);
                                    dIGSTAmount = Convert.ToDecimal(objTrans.BodyData[iIndex].Sales.ScreenData[j].Value);
                                }
                                else if (sFieldName == sCesRT)//is "csrt"
                                {
                                    dCessRate = Convert.ToDecimal(objTrans.BodyData[iIndex].Sales.ScreenData[j].Input);
                                    dCessAmount = Convert.ToDecimal(objTrans.BodyData[iIndex].Sales.ScreenData[j].Value);
                                }
                                else if (sFieldName == sTxValue)//is "txval"
                                {
                                    // For the taxable-value field, Input is kept as the value and
                                    // Value as the amount. A non-positive amount triggers the
                                    // derivation below.
                                    dTaxableValue = Convert.ToDecimal(objTrans.BodyData[iIndex].Sales.ScreenData[j].Input);
                                    dTaxableAmount = Convert.ToDecimal(objTrans.BodyData[iIndex].Sales.ScreenData[j].Value);
                                }
                            }

                            // Without a taxable amount, it is derived from tax. For example, IGST
                            // 18% with 180 tax gives (100/18)*180 = 1000. CGST 9 + SGST 9 with 90
                            // + 90 tax gives (100/18)*180 = 1000.
                            if (dTaxableAmount <= 0)
                            {
                                if (dIGSTRate > 0)
                                {
                                    // Division happens only when the IGST rate is positive, so a
                                    // zero rate never divides.
                                    dTaxableAmount = (100 / dIGSTRate) * dIGSTAmount;
                                    dTaxableValue = dTaxableAmount;
                                }
                                else if (dCGSTRate > 0 && dSGSTRate > 0)
                                {
                                    dTaxableAmount = (100 / (dCGSTRate + dSGSTRate)) * (dCGSTAmount + dSGSTAmount);
                                    dTaxableValue = dTaxableAmount;
                                }
                            }

                            // IGST takes priority. A line with any positive IGST rate is checked
                            // as IGST only.
                            if (dIGSTRate > 0)
                            {
                                // The rate is compared as a double. For example, 18 matches the
                                // 18.00 slab and 17 stops processing.
                                if (!objTaxRates.Contains(Convert.ToDouble(dIGSTRate)))
                                {
                                    return true;
                                }
                            }
                            else if (dCGSTRate > 0 && dSGSTRate > 0)
                            {
                                // CGST and SGST must be equal and their sum must be a slab, for
                                // example 9 + 9 = 18 or 2.5 + 2.5 = 5. A line outside the slabs
                                // stops processing.
                                if (dCGSTRate != dSGSTRate || !objTaxRates.Contains(Convert.ToDouble(dCGSTRate) + Convert.ToDouble(dSGSTRate)))
                                {
                                    return true;
                                }
                            }

                            // TaxableAmount holds the line's full value. For example, taxable 1000
                            // with CGST 90 and SGST 90 gives 1180.
                            lstTaxes.Add(new EWayBillTaxes
                            {
                                CGST = dCGSTRate,
                                SGST = dCGSTRate,
                                IGST = dCGSTRate,
                                Cess = dCessRate,
                                TaxableValue = dTaxableValue,
                                CGSTAmount = dCGSTAmount,
                                SGSTAmount = dSGSTAmount,
                                IGSTAmount = dIGSTAmount,
                                CessAmount = dCessAmount,
                                TaxableAmount = dTaxableValue + dCGSTAmount + dSGSTAmount + dIGSTAmount + dCessAmount
                            });
                        }
                    }

                    if (lstTaxes.Count > 0)
                    {
                        // The total is invoice value per line (taxable value plus all taxes),
                        // summed across lines for the SMS amount.
                        decimal dtotalAmount = lstTaxes.Sum(x => x.TaxableAmount);

                        // The mapping list was checked earlier, so this condition holds whenever
                        // the code gets here.
                        if (lstFieldMapping != null && lstFieldMapping.Count > 0)
                        {
                            if (bIs49Hnsn)
                            {
                                List<string> lstMessageGenerator = new List<string>();
                                // The message begins with the EWBG keyword. The parts that follow
                                // are appended in a fixed order.
                                lstMessageGenerator.Add("EWBG");
                                // SMS format: EWBG, the transaction type name, the GSTIN (or URP
                                // when blank), PIN, document number, date, amount with two
                                // decimals in invariant culture (1234.5 becomes 1234.50), HSN, km
                                // and vehicle, separated by spaces.
                                lstMessageGenerator.Add(((ETransType)objEWayBill.eTransType).ToString());
                                // An eTransType of 0 turns the SMS route off after the text is
                                // built. With the popup route off as well, nothing is sent.
                                if (objEWayBill.eTransType == 0)
                                    bIs49Hnsn = false;
                                // A buyer with no GSTIN appears as URP in the message.
                                if (string.IsNullOrEmpty(objEWayBill.GSTIN))
                                    lstMessageGenerator.Add("URP");
                                else
                                    lstMessageGenerator.Add(objEWayBill.GSTIN);
                                lstMessageGenerator.Add(objEWayBill.PIN);
                                lstMessageGenerator.Add(sDocNo);
                                lstMessageGenerator.Add(sDocDate.Replace("-", "/"));
                                lstMessageGenerator.Add(dtotalAmount.ToString("F2", CultureInfo.InvariantCulture));
                                lstMessageGenerator.Add(sProductHSN);
                                lstMessageGenerator.Add(objEWayBill.ApproxKM.ToString());
                                lstMessageGenerator.Add(objEWayBill.VehicleNo);
                                // The parts are joined with single spaces. For example, amount
                                // 1234.5, HSN 8471, 120 km and the vehicle number become
                                // consecutive tokens.
                                objEWayBill.SMSMessage = string.Join(" ", lstMessageGenerator.ToArray());
                            }

                            // Reduces to bIsClaimsReversal. The popup takes precedence, and the
                            // SMS is sent directly only when the popup route is off.
                            if (bIsClaimsReversal & bIs49Hnsn || bIsClaimsReversal && !bIs49Hnsn)
                            {
                                // Loads the voucher's e-way bill body rows using the field
                                // mapping. These rows, not the tax list above, feed the popup.
                                DataTable dt = objBLPref.GetEWayBillEntryData(iCompanyId, iVoucherType, sDocNo, lstFieldMapping, ref WriteMsg);

                                // Other charges, round-off, discount and the cess figures start at
                                // zero. They are then summed per line or taken from the footer,
                                // according to the first row's flags.
                                decimal OtherCharges = 0.00M;
                                decimal fRoundOff = 0.00M;
                                decimal fDiscount = 0.00M;
                                decimal CesNonAdvAmt = 0.00M;
                                decimal StateCesAmt = 0.00M;
                                decimal StateCesNonAdvlAmt = 0.00M;
                                decimal FinalOthChrg = 0.00M;

                                // With no body rows, no popup is shown and the method returns
                                // true.
                                if (dt.Rows.Count > 0)
                                {
                                    // Converts the data table into e-way bill body objects so they
                                    // can be grouped.
                                    List<EWayBillBody> lsteWayBillBody = objBLGen.ConvertToList<EWayBillBody>(dt);
                                    List<EWayBillBody> lsthsnsum;

                                    if (lsteWayBillBody.Count > 0)
                                    {
                                        string srthsn = "";
                                        string srtUnits = "";
                                        List<EWayBillBody> lstHsntmp = new List<EWayBillBody>();

                                        // mytemp refers to the same list, not a copy. Renaming
                                        // products below also changes the lines it returns.
                                        List<EWayBillBody> mytemp = lsteWayBillBody;
                                        for (int i = 0; i < lsteWayBillBody.Count; i++)
                                        {
                                            string sHSN = lsteWayBillBody[i].sHSN;
                                            string sUQC = lsteWayBillBody[i].sUnits;

                                            // Lines sharing HSN and units are given the product
                                            // name of the first such line. This keeps the grouping
                                            // below from splitting them by product.
                                            if (srthsn != sHSN || srtUnits != sUQC)
                                            {
                                                var varTemp = mytemp.Where(x => x.sHSN == sHSN && x.sUnits == sUQC).ToList();
                                                if (varTemp.Count > 0)
                                                {
                                                    lstHsntmp = lstHsntmp.Concat(varTemp).ToList();
                                                }

                                                // Holds the product name of the first line with this
                                                // HSN and units, which is copied to every such line.
                                                string sSMSUnits = lsteWayBillBody.Where(x => x.sHSN == sHSN && x.sUnits == sUQC).ToList()[0].sProduct;

                                                var lstSameHSNUnitLines = lsteWayBillBody.Where(x => x.sHSN == sHSN && x.sUnits == sUQC).ToList();

                                                foreach (EWayBillBody eWB in lstSameHSNUnitLines)
                                                {
                                                    eWB.sProduct = sSMSUnits;
                                                }
                                            }


                                            // Remembers the last HSN and units seen, so
                                            // consecutive lines with the same pair skip the
                                            // rename.
                                            srthsn = sHSN;
                                            srtUnits = sUQC;

                                            // Footer flags from the first row decide the sources.
                                            // With flag 0, charges are summed per line; with flag
                                            // 1, the single footer amount from row 0 replaces the
                                            // sum.
                                            if (lsteWayBillBody[0].bFooterOthChg == 0)
                                            {
                                                // Flag 0 means charges are kept per line, so each
                                                // line's amount is added. For example, 10 and 15
                                                // give 25.
                                                OtherCharges = OtherCharges + lsteWayBillBody[i].OtherCharges;
                                            }

                                            if (lsteWayBillBody[0].bFooterCesNonAdVal == 0)
                                            {
                                                CesNonAdvAmt = CesNonAdvAmt + lsteWayBillBody[i].CesNonAdVal;
                                            }

                                            if (lsteWayBillBody[0].bFooterStateCes == 0)
                                            {
                                                StateCesAmt = StateCesAmt + lsteWayBillBody[i].StateCesAmt;
                                            }

                                            if (lsteWayBillBody[0].bFooterStateCesNonAdvlAmt == 0)
                                            {
                                                StateCesNonAdvlAmt = StateCesNonAdvlAmt + lsteWayBillBody[i].StateCesNonAdvlAmt;
                                            }
                                        }

                                        // Round-off and discount are read only from the footer. A
                                        // flag other than 1 leaves them at zero.
                                        if (lsteWayBillBody[0].bFooterRoundOff == 1)
                                        {
                                            fRoundOff = lsteWayBillBody[0].RoundOff;
                                        }

                                        if (lsteWayBillBody[0].bFooterOthChg == 1)
                                        {
                                            OtherCharges = lsteWayBillBody[0].OtherCharges;
                                        }

                                        if (lsteWayBillBody[0].bFooterDiscount == 1)
                                        {
                                            fDiscount = lsteWayBillBody[0].Discount;
                                        }

                                        if (lsteWayBillBody[0].bFooterCesNonAdVal == 1)
                                        {
                                            CesNonAdvAmt = lsteWayBillBody[0].CesNonAdVal;
                                        }

                                        if (lsteWayBillBody[0].bFooterStateCes == 1)
                                        {
                                            StateCesAmt = lsteWayBillBody[0].StateCesAmt;
                                        }

                                        if (lsteWayBillBody[0].bFooterStateCesNonAdvlAmt == 1)
                                        {
                                            StateCesNonAdvlAmt = lsteWayBillBody[0].StateCesNonAdvlAmt;
                                        }

                                    // Other value = other charges + state cess + state
                                    // non-advalorem cess + round-off − discount. For example, 100
                                    // + 0 + 0 + 0.4 − 10 = 90.4. It is stamped on every line so
                                    // the grouping key stays equal across them.
                                    FinalOthChrg = OtherCharges + StateCesAmt + StateCesNonAdvlAmt + fRoundOff - fDiscount;
                                    }

                                    for (int i = 0; i < lsteWayBillBody.Count; i++)
                                    {
                                        // Every line gets the same other-value and non-advalorem
                                        // cess totals, so these fields never split a group.
                                        lsteWayBillBody[i].OtherValueCalcValue = FinalOthChrg;

                                        lsteWayBillBody[i].CesNonAdValCalcValue = CesNonAdvAmt;
                                    }

                                    // One output row per HSN, units, vehicle and rate combination,
                                    // with quantities and amounts summed.
                                    lsthsnsum = lsteWayBillBody.GroupBy(x => new
                                    {
                                        x.sHSN,
                                        x.sUnits,
                                        x.VehicleNo,
                                        x.dCGSTRate,
                                        x.dSGSTRate,
                                        x.dIGSTRate,
                                        x.dCessRate,
                                        x.OtherValueCalcValue,
                                        x.CesNonAdValCalcValue
                                    }).Select(y => new EWayBillBody()
                                    {
                                        sHSN = Convert.ToString(y.Key.sHSN),
                                        sUnits = y.Key.sUnits,
                                        VehicleNo = y.Key.VehicleNo,
                                        dQuantity = y.Sum(z => z.dQuantity),
                                        dIGSTRate = Convert.ToDecimal(y.Key.dIGSTRate),
                                        dCGSTRate = Convert.ToDecimal(y.Key.dCGSTRate),
                                        dSGSTRate = Convert.ToDecimal(y.Key.dSGSTRate),
                                        dCessRate = Convert.ToDecimal(y.Key.dCessRate),
                                        dTaxableValue = y.Sum(z => z.dTaxableValue),
                                        dCGSTAmount = y.Sum(z => z.dCGSTAmount),
                                        dSGSTAmount = y.Sum(z => z.dSGSTAmount),
                                        dIGSTAmount = y.Sum(z => z.dIGSTAmount),
                                        dCessAmount = y.Sum(z => z.dCessAmount),
                                        OtherValueCalcValue = y.Key.OtherValueCalcValue,
                                        CesNonAdValCalcValue = y.Key.CesNonAdValCalcValue
                                    }).ToList();

                                    // The grouped list is empty only if there were no body lines,
                                    // and the popup is then skipped.
                                    if (lsthsnsum.Count > 0)
                                    {
                                        // The popup receives the preferences, the register
                                        // (possibly holding tag credentials), the e-way bill
                                        // header, the grouped lines and the e-invoice values,
                                        // together with both route flags and the approval state.
                                        wndEWayBillPopup sampwindow = new wndEWayBillPopup(objGSTPref, objEWBRegister, objEWayBill, lsthsnsum, bIs49Hnsn, bContinue, objTrans.Header.Flags.Approved, bIsSuppType, lstEInvoiceEWayBillData);
                                        // ShowDialog blocks until the popup closes. The method
                                        // then returns true whatever happened in the popup.
                                        sampwindow.ShowDialog();
                                    }
                                }
                            }
                            else if (bIs49Hnsn)
                            {
                                // The prompt shows the exact SMS text in brackets so it can be
                                // checked before sending.
                                string smsg1 = "[" + objEWayBill.SMSMessage + "]" + Environment.NewLine + " It will send sms";

                                FDtlsMessgebox diaSelMat = new FDtlsMessgebox();
                                diaSelMat.AddOption("OK", smsg1 ?? "");
                                diaSelMat.AddOption("Cancel", "It will return to screen");
                                diaSelMat.Show("DradeVel", "Do you want send SMS?", " Else Select Cancel", false, true);
                                // The chosen option is read after the dialog closes. Its index
                                // follows the order in which the options were added.
                                int iOp = diaSelMat.SelectedOption;

                                // Option 0 is OK. Cancel sends nothing, and both paths return
                                // true.
                                if (iOp == 0)
                                {
                                    // The SMS gateway URL comes from configuration. An empty value
                                    // shows an error and sends nothing.
                                    string smsurl = objBLGen.SMSUrl();

                                    if (string.IsNullOrEmpty(smsurl))
                                    {
                                        FMessageBox.Show("SMS URL can not be empty (Define URL in configuration settings).", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                    else
                                    {
                                        // Sends the prepared message to the mobile from the
                                        // register or tag. The result only decides whether a
                                        // success message is shown.
                                        bool bSMSResult = objBLGen.SendGSTSMS(smsurl, objEWayBill.Mobile, objEWayBill.SMSMessage);

                                        // A failed send shows no message.
                                        if (bSMSResult)
                                        {
                                            FMessageBox.Show("E-Way bill generated and sms sent successfully.", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        }
                                    }
                                }

                                return true;
                            }
                        }
                    }
                }

                // Every path that reaches here, including both output routes, reports success to
                // the caller.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is shown, logged and reported as false.
                FMessageBox.Show(ex.Message, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);

                // The same exception text shown to the user is also written to the e-way bill log
                // with a timestamp.
                sEWayBillLogFile = "BeldaVikEWayBill.log";
                Focus.Common.DataStructs.FConvert.LogFile(sEWayBillLogFile, DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWayBillData : " + ex.Message);

                return false;
            }
        }
    }
}
