/*
 * Checks one voucher against the company's e-way bill settings, GST preferences, party or
 * sub-ledger address, mapped header fields, product data and tax lines, and copies what it reads
 * into the EWayBillHeader passed by ref. Settings are read first and can end the call with a
 * "quit" text. Only after that are the party, business type, field mapping, PIN and header fields
 * resolved, in that order, because later checks read values set by earlier ones. Messages collect
 * in arrListErrors, sPinErrors and sProductErrors and are joined only at the end. The class
 * members objBLPreferences, objBLGen, objBLDate, objBE and strError are shared by every step.
 */
using Focus.Common;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API.Models.EWayBill;
using IxlaBex.GST.BL;
using FControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace DradeVel.IXVEBEX
{
    public partial class ClsTriggersW
    {
        /// <summary>
        /// Validates one voucher before an e-way bill is generated for it and fills
        /// objEWayBillHeader as it reads the voucher. It returns three kinds of result: a string
        /// starting with "quit" (or "EWB not enabled") meaning no e-way bill applies, the joined
        /// error text, or an empty string. An empty string means either the voucher passed or
        /// validation was skipped, for example when iBook is not positive or the fields are not
        /// mapped. Any exception is logged and returns the text collected in result, or the
        /// exception message when nothing was collected.
        /// </summary>
        public string IsValidEWayBillEntry(bool bFocusVersion, int iCompanyId, Int64 iFocusCDID
            , int iHeaderId, int iVoucherType, int iFATag, int iVoucherDate
            , int iBook
            , string[] sArrProducts
            , ref EWayBillHeader objEWayBillHeader, List<EWayBillTaxes> lstTaxesTemp
            , List<IdNamePair> lstMasterTags, string StateName
            , List<DataStructs.Header> lstHeaderInfo
            , int iSubLedgerMasterId)
        {
            // Holds the joined error text that becomes the return value. Only the 250-line
            // rejection and the final join write to it. The catch block therefore falls back to it
            // only if the closing log call after the join throws, and otherwise reports the
            // exception message.
            string result = string.Empty;
            BLGeneralW objBLGenW = new BLGeneralW();
            // The value actually handed back. Every early exit assigns it and returns at once. The
            // normal path copies result into it just before leaving the try block, and the catch
            // also writes it, so one return statement at the end serves both paths.
            string response = string.Empty;
            try
            {
                // iBook is used below as the account record id, both for GetAccountData and for
                // master field reads with MaintainBy.Accounts. A non-positive value therefore
                // means there is no party to validate. This gate still tests iBook even when
                // sub-ledger on GST is enabled and the party is later taken from
                // iSubLedgerMasterId.
                if (iBook > 0)
                {
                    // Holds per-item messages, such as supply type and sub supply description
                    // errors and the texts returned by product validation. Unlike the two string
                    // accumulators, entries added here carry no trailing newline. They are placed
                    // before both accumulators when the result is joined.
                    List<string> arrListErrors = new List<string>();
                    // sExpImpPointPinError holds the mandatory message picked by whichever PIN
                    // branch runs, and is added only when that PIN is empty or not positive. The
                    // two field-name strings keep display names for the transport mode checks near
                    // the end. tempResult is a shared out-buffer passed by ref to most lookups,
                    // and each call can overwrite it.
                    string sProductErrors = string.Empty, sPinErrors = string.Empty
                        , sExpImpPointPinError = string.Empty
                        , sTransportDocNoFieldName = string.Empty, sTransDateFieldName = string.Empty
                        , tempResult = string.Empty;
                    // Taxpayer type used by the IGST-only rule in the tax loop. It is set from the
                    // tag lookup when a multi-entity tag is configured and the tagged entity is
                    // found, otherwise from the preferences. It stays 0 when no preference record
                    // is read, and then that rule does not fire.
                    int result1 = 0;
                    // Shipping detail mode from the preferences. In the PIN section it selects
                    // where the party PIN comes from: mode 1 together with a separate shipping
                    // master, mode 2, or any other value. It stays 0 when no preference record is
                    // read, which leads to the party account.
                    int iShippingDetails = 0;
                    // Whether the e-way bill is sent by SMS. The company setting sets it first,
                    // and a multi-entity tag can replace it. Together with bShowcontent it gates
                    // the validation body, and with content display off it makes eTransType
                    // mandatory.
                    bool bSendSMS = false;
                    // Master id of a separate shipping address master from the preferences. The
                    // default -1, like 0, fails the positive test, so shipping mode 1 then falls
                    // through to the party account instead of reading a shipping record.
                    int iShippingAddrSeparateMaster = -1;
                    double dApproxKM = 0;
                    // Set by any of the four supply type rules near the end. Once it is true, the
                    // sub type and document type matrix is skipped for this voucher, so a wrong
                    // supply type does not also produce sub type messages.
                    bool bSupplyTypeError = false;

                    // Business type of the voucher, refined in steps. It starts as the party's
                    // BusinessType (or B2C), may be replaced by a single section mapped for the
                    // voucher type, then by the BusinessTypes header field when the lookup returns
                    // 0, or it is forced to empty for the special base types. Its final value
                    // picks the field mapping and the EXP/IMP PIN path, and is stored in the
                    // header's BusinessType.
                    string sSuppType = string.Empty;
                    // Holds GSTR1, GSTR2 or an empty value, set from the voucher type just below.
                    // It is also passed to GetNatureOfDocumentByVtype, so an empty value reaches
                    // that lookup too.
                    string sGSTRType = string.Empty;
                    bool bEWBValidation = false;
                    // Whether e-way bill content is shown. The company setting sets it, and a
                    // multi-entity tag can later switch it either way. When both this and bSendSMS
                    // are false, the body is skipped and "EWB not enabled" is returned.
                    bool bShowcontent = false;
                    // State name derived from the preferences state code. It is set only when no
                    // multi-entity tag is configured. It is compared against PrefPIN after the
                    // party PIN has passed its own checks.
                    string sExpImpPointPinStatename = string.Empty;

                    // One body line per product id in sArrProducts, later given unit, HSN and tax
                    // rates. Position i must line up with tax line i in the tax loop. Before the
                    // 250-line limit is applied, the list is collapsed by HSN, unit and rates.
                    List<EWayBillBody> lstEWayBillBody = new List<EWayBillBody>();
                    // Product rows from GetProductData. It starts as an empty list, so a voucher
                    // with no products passes the null check before product validation. Only a
                    // lookup that returns null ends the call with strError.
                    List<ValidateProduct> lstProducts = new List<ValidateProduct>();
                    // Voucher field mapping for e-way bill fields. Each row pairs a parameter name
                    // such as TransMode with the voucher column (sColumn) and a display name
                    // (sFocusFieldName). Every header field read below goes through it and takes
                    // the first row for a parameter.
                    List<GSTFieldsMapping> lstGSTFields = new List<GSTFieldsMapping>();
                    // Replaced at once by the company settings lookup. Its iExpImpPointPIN value
                    // is read again in the PIN section to pick the export/import point master.
                    GSTEWayBill objGstewb = new GSTEWayBill();
                    // Carries a caller-supplied distance forward. The header value may later be
                    // overwritten from the mapped ApproxKM voucher field.
                    if (objEWayBillHeader.ApproxKM != 0)
                    {
                        dApproxKM = Convert.ToDouble(objEWayBillHeader.ApproxKM);
                    }  
                    // The company-level e-way bill settings decide whether validation runs at all.
                    // With no settings row, or an iEWId that is not positive, the voucher quits
                    // before anything else is read.
                    objGstewb = objBLPreferences.GetEWayBill(iCompanyId, ref strError);
                    if (objGstewb != null)
                    {
                        if (objGstewb.iEWId > 0)
                        {
                            // Online generation from the voucher must be switched on. Otherwise
                            // the voucher quits, so the content and SMS flags below are never
                            // looked at.
                            if (!objGstewb.bVoucherTrigger)
                            {
                                response = "quit-EWB online not enabled";
                                return response;
                            }
                            // bShowcontent and bSendSMS together gate the whole validation body
                            // further down. If both stay false, the method returns "EWB not
                            // enabled".
                            if (objGstewb.bShowcontent && objGstewb.bVoucherTrigger)
                            {
                                // bVoucherTrigger is always true at this point, because a false
                                // value has already returned above. Only bShowcontent decides this
                                // flag.
                                bShowcontent = true;
                            }
                            // Only an iSendMsgType of exactly 1 turns SMS on. Any other value
                            // leaves bSendSMS false unless a multi-entity tag sets it later.
                            if (objGstewb.iSendMsgType == 1)
                            {
                                bSendSMS = true;
                            }
                        }
                        else
                        {
                            response = "quit-EWB not enabled";
                            return response;
                        }
                    }
                    else
                    {
                        // The log entry is written only when the lookup left text in strError. The
                        // voucher quits in both cases.
                        if (!string.IsNullOrEmpty(strError))
                            FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : " + strError);

                        response = "quit-EWB not enabled";
                        return response;
                    }

                    // The voucher date is compared as the same integer form produced by objBLDate,
                    // so future-dated documents are reported rather than refused.
                    int iCurrDtInt = objBLDate.DateToInt(DateTime.Now);
                    // Both sides are integers in the same DateToInt form, so a larger iVoucherDate
                    // means a later date. The message is collected and validation goes on, so the
                    // user sees it together with the others. iCurrDtInt is reused later as the
                    // upper bound for the transport document date.
                    if (iVoucherDate > iCurrDtInt)
                    {
                        sProductErrors += "The Document Date should be less than or equal to current date." + Environment.NewLine;
                    }

                    // Four lists of voucher types, each loaded by base type below. lstVtypes is
                    // reused later for a different base-type set. lstVtypes3 and lstVtypes4 keep
                    // their values until the supply type rules near the end.
                    List<IdNamePair> lstVtypes = new List<IdNamePair>();
                    List<IdNamePair> lstVtypes2 = new List<IdNamePair>();
                    List<IdNamePair> lstVtypes3 = new List<IdNamePair>();
                    List<IdNamePair> lstVtypes4 = new List<IdNamePair>();

                    // Classifies the voucher type into the GSTR1 or GSTR2 group by its base type.
                    // A type in neither group leaves sGSTRType empty, and that skips the
                    // GSTR-based supply type checks further on.
                    lstVtypes = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,7424,1792,3840,4096,4608,4864,2048", ref tempResult, 0); //GSTR1
                    lstVtypes2 = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192,3840,4096", ref tempResult, 0); //GSTR2
                    // These two single-base lists drive their own supply type checks later,
                    // independent of the GSTR grouping.
                    lstVtypes3 = objBLGen.GetVTypesByBaseVType("1792", ref tempResult, 0);
                    lstVtypes4 = objBLGen.GetVTypesByBaseVType("6400", ref tempResult, 0);

                    // GSTR1 is tested first. Base types 3840 and 4096 appear in both lists, so a
                    // voucher type built on either of them is classed as GSTR1.
                    if (lstVtypes.Where(x => x.ID == iVoucherType).Count() > 0)
                        sGSTRType = "GSTR1";
                    else if (lstVtypes2.Where(x => x.ID == iVoucherType).Count() > 0)
                        sGSTRType = "GSTR2";

                    // Only the values 1 and 3 are read later, in the GSTR supply type rules. Any
                    // other nature of document leaves those rules without effect.
                    int iNatureofDoc = objBLGen.GetNatureOfDocumentByVtype(iVoucherType, sGSTRType, ref tempResult);
                       
                    
                    #region Bill-to-Ship-to
                    // Set when the voucher type belongs to the base types listed below. It only
                    // matters when the export/import point branches do not apply.
                    bool bIsBillToShipTOEnabled = false;
                    // Voucher types built on these bases take the party address straight from the
                    // account for the PIN check, instead of any shipping-address master.
                    List<IdNamePair> lstVtypesB2S = objBLGen.GetVTypesByBaseVType("2560,1280,768,2304,7936,8192", ref tempResult, 0);
                    // A null list leaves the flag false, and the shipping-detail rules then decide
                    // the PIN source.
                    if (lstVtypesB2S != null)
                        if (lstVtypesB2S.Where(x => x.ID == iVoucherType).Count() > 0)
                            bIsBillToShipTOEnabled = true;
                    #endregion

                    #region EInvoice API Validation 
                    bool bEinvApiValidationNeeded = false;
                    // Stays empty unless the e-invoice path is chosen below. In that case every
                    // later filter over it finds no bill-to, buyer, ship-to or seller rows.
                    List<EInvoiceMapping> lstAdrMapping = new List<EInvoiceMapping>();
                    GSTPreferences objPref = new GSTPreferences();

                    // The preferences are year-specific, so the year is resolved from the company
                    // before reading them.
                    int iYearId = FConvert.GetYearId(iCompanyId);
                    // A null result skips this whole block, including the PrefPIN checks at its
                    // end, and leaves the shipping settings and taxpayer type at their defaults.
                    objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref tempResult);
                    if (objPref != null)
                    {
                        // Tag name used in messages. It stays empty when no tag is configured.
                        string sTagName = string.Empty;
                        // Only a preference row with a positive iCDId is used. Otherwise the
                        // lookup text is logged and nothing is copied from the preferences. The
                        // PrefPIN check below still runs on whatever value the caller put in the
                        // header.
                        if (objPref.iCDId > 0)
                        {
                            // Address fields can be taken from the e-invoice mapping instead of
                            // the e-way bill mapping. That only applies when the voucher is mapped
                            // for e-invoice and is not of iVType 2 or a purchase credit or debit
                            // note section.
                            if (objPref.bEWBValuesFromEINV)
                            {
                                List<EInvoice> lstVoucherEInvMapping = new List<EInvoice>();
                                BLEInvoice objEinvApi = new BLEInvoice();
                                // E-invoice mapping for the whole company. The voucher type must
                                // be in it before the voucher list is read.
                                lstVoucherEInvMapping = objBLPreferences.GetEInvoiceMappingDetails(iCompanyId, ref tempResult);
                                if (lstVoucherEInvMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                {
                                    List<VoucherMapping> lstVouchers = new List<VoucherMapping>();
                                    // The e-invoice voucher list supplies iVType and sSectionName
                                    // for the exclusion test just below.
                                    lstVouchers = objEinvApi.GetEInvoiceVouchers(iCompanyId, ref tempResult);
                                    if (lstVouchers.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                    {
                                        // Only the first mapping row for this voucher type is
                                        // used. Any duplicates are ignored.
                                        VoucherMapping eInvBaseVoucher = lstVouchers.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                        if (eInvBaseVoucher.iVType != 2 && eInvBaseVoucher.sSectionName != "CN-Purchase"
                                            && eInvBaseVoucher.sSectionName != "DN-Purchase")
                                        {
                                            // This flag decides later whether the party, buyer,
                                            // ship-to and dispatch-from addresses are read through
                                            // the e-invoice mapping or through the e-way bill
                                            // field mapping.
                                            bEinvApiValidationNeeded = true;
                                            // Restricts the loaded e-invoice mapping to the
                                            // bill-to, seller, ship-to and buyer address sections.
                                            // Those are the only sections read later.
                                            string sEinvSection = "AND (iBDSIPRE IN (" + (int)EInvoiceMasterType.BillTo + "," + (int)EInvoiceMasterType.Seller
                                                + "," + (int)EInvoiceMasterType.ShipTo + "," + (int)EInvoiceMasterType.Buyer + "))";
                                            // The casts turn the enum members into the numbers
                                            // stored in iBDSIPRE, so the filter string holds plain
                                            // integers. For the later filters to find rows, the
                                            // same enum values must be used when filtering.
                                            lstAdrMapping = objEinvApi.GetEInvoiceSectionDetails(iCompanyId, iVoucherType, sEinvSection, ref tempResult);
                                        }
                                    }
                                }
                            }

                            // When validations are switched on in the preferences, the HSN/unit
                            // check and the tax rate checks further down are skipped, because both
                            // run only when bEWBValidation is false.
                            if (objPref.bValidations)
                            {
                                bEWBValidation = true;
                            }
                            // Copied whether or not validations are switched on, so the PIN source
                            // is chosen the same way in both cases.
                            iShippingDetails = objPref.iShippingDetails;
                            iShippingAddrSeparateMaster = objPref.iShipAddIsASeperateMaster;

                            // With a multi-entity tag configured, the seller GSTIN, PIN and state
                            // come from the tagged entity on this voucher rather than from the
                            // preferences.
                            if (objPref.iTag > 0)
                            {
                                // iFATag is the voucher's tagged record for the multi-entity
                                // master. A value of 0 or below means no entity is tagged.
                                int ifa_tag = iFATag;
                                // Resolves the table of the tag master so the tagged entity can be
                                // read from it. The result is used to build sTagName before it is
                                // checked for being empty.
                                string sMasterTableName = objBLGen.GetMasterTableName(iCompanyId, objPref.iTag, ref tempResult);
                                // The tag name used in messages is whatever follows the last
                                // underscore of the table name. If the name has no underscore, the
                                // whole name is used.
                                sTagName = sMasterTableName.Substring(sMasterTableName.LastIndexOf("_") + 1);
                                // Without a tagged entity, no entity data is read. PrefGSTIN,
                                // PrefPIN and iState keep the caller's values, the "not defined"
                                // message is added, and the GSTIN and state checks below then test
                                // those caller values.
                                if (ifa_tag > 0)
                                {
                                    if (!string.IsNullOrEmpty(sMasterTableName))
                                    {
                                        // Reads the entity's GSTIN, PIN, state, mobile number and
                                        // its content and SMS settings from the tagged record in
                                        // that table.
                                        ValidateMultiEntityTag objMET = objBLGen.GetEWayBillMultiEntityTagData(ifa_tag, sMasterTableName, ref tempResult);
                                        if (objMET != null)
                                        {
                                            // The entity's own setting replaces the company flag
                                            // in both directions. An entity can switch content
                                            // display off even when the company has it on, unless
                                            // tag credentials below force it back on.
                                            if (objMET.ShowContent)
                                            {
                                                bShowcontent = true;
                                            }
                                            else
                                            {
                                                bShowcontent = false;
                                            }

                                            // When tag-level credentials exist, they override the
                                            // entity's SMS setting. Either way the content flag is
                                            // forced on, so validation proceeds.
                                            GSTEWayBill objEWBTagCredentials = objBLGen.GetEWayBillTagCredentials(iCompanyId, objPref.iTag, ifa_tag, ref tempResult);
                                            // A null result keeps the entity's SendSMS and
                                            // ShowContent values as they were read.
                                            if (objEWBTagCredentials != null)
                                            {
                                                if (objEWBTagCredentials.bOnlineEwaybill_Tagwise)
                                                {
                                                    // A value of 2 is neither 1 nor the default path
                                                    // below, so bSendSMS ends up false and no mobile
                                                    // number is required.
                                                    objMET.SendSMS = 2;
                                                    bShowcontent = true;
                                                }
                                                else
                                                {
                                                    objMET.SendSMS = 0;
                                                    bShowcontent = true;
                                                }
                                            }
                                            
                                            // SendSMS is tested after the credentials step, so a
                                            // value rewritten above decides here. For example, an
                                            // entity stored with SendSMS 1 that also has tag
                                            // credentials ends with 2 or 0 and needs no mobile
                                            // number.
                                            if (objMET.SendSMS == 1)
                                            {
                                                bSendSMS = true;
                                                // An empty mobile number is reported but does not
                                                // stop validation, so the rest of the entity data is
                                                // still read.
                                                if (string.IsNullOrEmpty(objMET.Mobile))
                                                {
                                                    sProductErrors += " Multi Enity Tag (" + sTagName + ") Mobile field value is mandatory." + Environment.NewLine;
                                                }
                                            }
                                            else
                                            {
                                                bSendSMS = false;
                                            }
                                           
                                            // An entity without its own GSTIN falls back to the
                                            // GSTIN resolved for the tag group. The last-year
                                            // turnover from that lookup is then used for product
                                            // validation.
                                            if (string.IsNullOrEmpty(objMET.GSTIN))
                                            {
                                                if (string.IsNullOrEmpty(objMET.GSTIN))
                                                {
                                                    string sApplicableGSTIN = string.Empty;
                                                    decimal dlfy = 0;
                                                    decimal dcfy = 0;
                                                    bool bIsGroup = false;
                                                    tempResult = string.Empty;
                                                    // tempResult is cleared first so any text it holds
                                                    // afterwards comes from this lookup. Of the ref
                                                    // outputs, only dcfy is read below.
                                                    sApplicableGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, ifa_tag, ref bIsGroup, ref dcfy, ref dlfy, ref tempResult);

                                                    // An empty group GSTIN leaves PrefGSTIN as it was,
                                                    // so the mandatory check further down catches it.
                                                    if (!string.IsNullOrEmpty(sApplicableGSTIN))
                                                        objEWayBillHeader.PrefGSTIN = sApplicableGSTIN;


                                                    // A last-year turnover of zero or less is reported
                                                    // as missing. It is still copied into the
                                                    // preferences, so product validation receives that
                                                    // value.
                                                    if (dcfy <= 0)
                                                    {
                                                        sProductErrors += "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory in " + sTagName + "."
                                                            + Environment.NewLine;
                                                    }
                                                    objPref.fAggregateTurnOverLFY = dcfy;
                                                }
                                            }
                                            else
                                            {
                                                // The entity's own GSTIN is used as it is. The
                                                // turnover lookup is skipped in this case, so
                                                // fAggregateTurnOverLFY keeps the preference value
                                                // for product validation.
                                                objEWayBillHeader.PrefGSTIN = objMET.GSTIN;
                                            }
                                            // Spaces are removed from the PIN so that a value such
                                            // as "400 001" passes the numeric and length checks.
                                            objEWayBillHeader.PrefPIN = string.IsNullOrWhiteSpace(Convert.ToString(objMET.PIN)) ?
                                                                        "" : Convert.ToString(objMET.PIN).Replace(" ", "");
                                            // The entity state replaces the header state with no
                                            // check here. The positive-value check comes after the
                                            // entity block.
                                            objEWayBillHeader.iState = objMET.iState;
                                            // Cleared so that the taxpayer type lookup starts with
                                            // an empty error buffer.
                                            tempResult = string.Empty;

                                            // The taxpayer type of the tagged entity drives the
                                            // IGST-only rule in the tax loop, in place of the
                                            // preference value.
                                            result1 = objBLGen.GetMultiEnityTagTypeOfTaxpayer(iCompanyId, objPref.iTag, ifa_tag, ref tempResult);
                                        }
                                        else
                                        {
                                            // No entity data for the tagged record ends validation
                                            // and returns the lookup's error text as the result.
                                            response = tempResult;
                                            return response;
                                        }
                                    }
                                    else
                                    {
                                        // A missing table name for the tag also ends validation,
                                        // returning the lookup's error text.
                                        FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry - GetPreferencesDetails : " + tempResult);
                                        response = tempResult;
                                        return response;
                                    }
                                }
                                else
                                {
                                    sProductErrors += " Multi Enity Tag (" + sTagName + ") is not defined." + Environment.NewLine;
                                }

                                // These checks run whether or not an entity was found. With no
                                // tagged entity they test the values the caller supplied.
                                if (string.IsNullOrEmpty(objEWayBillHeader.PrefGSTIN))
                                {
                                    sProductErrors += " GSTIN is mandatory in " + sTagName + "." + Environment.NewLine;
                                }
                                else
                                {
                                    // Only a non-empty GSTIN reaches the format check, so an empty
                                    // value produces just the mandatory message.
                                    if (!objBE.IsValidGSTIN(objEWayBillHeader.PrefGSTIN))
                                    {
                                        sProductErrors += " GSTIN is not valid in " + sTagName + "." + Environment.NewLine;
                                    }
                                }

                                // The state must be positive. A value of 0 or a negative value
                                // counts as missing.
                                if (!(Convert.ToInt32(objEWayBillHeader.iState) > 0))
                                {
                                    sProductErrors += " State is mandatory in " + sTagName + "." + Environment.NewLine;
                                }
                            }
                            else
                            {
                                // Without a tag, the taxpayer type, the seller PIN and the seller
                                // state all come from the preferences.
                                result1 = objPref.iTypeofTaxPayer;
                                // The stored PIN is copied without the space removal used on the
                                // tag path. A value containing spaces therefore does not parse
                                // below and adds no PIN message.
                                objEWayBillHeader.PrefPIN = objPref.sPIN;
                                // Without a tag, the seller's state name comes from the state code
                                // in the preferences. It is checked against the seller PIN later,
                                // once a party PIN is valid.
                                sExpImpPointPinStatename = objBLGen.GetStatename(Convert.ToInt32(objPref.sStateCode));
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry - GetPreferencesDetails : " + tempResult);
                        }
                        // Holds the parsed seller PIN. Only its sign is used, while the length
                        // checks run on the string.
                        long lpin = 0;
                        // A PIN that does not parse as a number adds no error here at all. Only a
                        // parsed value of zero or less is reported as missing.
                        if (long.TryParse(Convert.ToString(objEWayBillHeader.PrefPIN), out lpin))
                        {
                            if (!(lpin > 0))
                            {
                                // The message points to where the PIN must be entered: the tag
                                // master when one is configured, otherwise the preferences.
                                if (objPref.iTag > 0)
                                {
                                    sProductErrors += " PIN is mandatory in " + sTagName + "." + Environment.NewLine;
                                }
                                else
                                {
                                    sProductErrors += " PIN is mandatory in Preferences." + Environment.NewLine;
                                }
                            }
                            else
                            {
                                // Length is checked on the string, so the parsed value alone
                                // cannot hide extra or missing digits. For example, "4000001"
                                // exceeds 6 characters and "40001" is short.
                                if (objEWayBillHeader.PrefPIN.Length > 6)
                                {
                                    sPinErrors += " PIN length can not exceed 6." + Environment.NewLine;

                                }
                                else if (objEWayBillHeader.PrefPIN.Length < 6)
                                {
                                    sPinErrors += " PIN must be between 100000 to 999999." + Environment.NewLine;
                                }
                            }
                        }
                    }
                    #endregion EInvoice end here

                    // With neither content display nor SMS enabled, nothing is validated and the
                    // method returns "EWB not enabled".
                    if (bShowcontent || bSendSMS)
                    {
                        // Records which master the party came from, so the later bill-to and buyer
                        // PIN and state reads query the same master with the matching id.
                        bool bIsSubLedgerEnabled = false;
                        List<ValidateAccount> lstAccounts = new List<ValidateAccount>();
                        // With sub-ledger on GST, the party is the sub-ledger record rather than
                        // the account, and every later party lookup uses the same choice.
                        if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                        {
                            bIsSubLedgerEnabled = true;
                            // With sub-ledger on GST, the party is looked up by
                            // iSubLedgerMasterId, and iBook plays no part in this lookup.
                            lstAccounts = objBLGen.GetSubLedgerData(iCompanyId, iSubLedgerMasterId.ToString(), ref tempResult);
                        }
                        else
                        {
                            // Otherwise the party is the account record iBook.
                            lstAccounts = objBLGen.GetAccountData(iCompanyId, iBook.ToString(), ref tempResult);
                        }
                        
                        // Starts as a new empty object. When no party row is found it stays that
                        // way, and later reads of PIN and StateName see its default values.
                        ValidateAccount objValidateAccount = new ValidateAccount();
                        if (lstAccounts != null)
                        {
                            if (lstAccounts.Count > 0)
                            {
                                // Only the first row is used when the lookup returns several.
                                objValidateAccount = lstAccounts[0];
                                // bFocusVersion also selects the export/import PIN path later, so
                                // it affects both the supply type and the PIN source.
                                if (bFocusVersion)
                                {
                                    // In this mode, a taxpayer type of 13 forces B2C regardless of
                                    // the account's business type.
                                    if (lstAccounts[0].iTypeofTaxpayer == 13)
                                    {
                                        sSuppType = "B2C";
                                    }
                                    else
                                    {
                                        sSuppType = objValidateAccount.BusinessType;
                                    }
                                }
                                else
                                {
                                    sSuppType = objValidateAccount.BusinessType;
                                }
                                // The party GSTIN is copied before any business type override, so
                                // it is set even when the business type is replaced later.
                                objEWayBillHeader.GSTIN = objValidateAccount.GSTIN;

                                if (bEinvApiValidationNeeded)
                                {
                                    // The bill-to e-invoice mapping, when present, replaces the
                                    // party's PIN and state with the values of the mapped master
                                    // fields.
                                    IEnumerable<EInvoiceMapping> shipTo = lstAdrMapping.Where(x => x.iBDSIPRE == (int)EInvoiceMasterType.BillTo);
                                    // Selects the bill-to rows of the e-invoice mapping. Their Pin
                                    // and State entries name the party master columns to read.
                                    if (shipTo.Count() > 0)
                                    {
                                        string sPinFieldName = string.Empty, sStateFieldName = string.Empty;
                                        if (shipTo.Where(x => x.sEInvoiceColumn == "Pin").Count() > 0)
                                        {
                                            // When several bill-to rows are mapped to Pin, the
                                            // master column of the first one is used.
                                            sPinFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sMasterColumn;
                                        }
                                        if (shipTo.Where(x => x.sEInvoiceColumn == "State").Count() > 0)
                                        {
                                            sStateFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "State").ToList()[0].sMasterColumn;
                                        }

                                        if (!string.IsNullOrWhiteSpace(sPinFieldName))
                                        {
                                            string sTagValue = string.Empty;
                                            if (bIsSubLedgerEnabled)
                                            {
                                                // The master type passed matches where the party
                                                // came from. The PIN is read from the sub-ledger
                                                // record when sub-ledger is on, and from the account
                                                // iBook otherwise.
                                                sTagValue = objBLGen.GetMasterTagFieldValue(iCompanyId, (int)MaintainBy.SubLedger,
                                                    iSubLedgerMasterId, sPinFieldName, ref tempResult);
                                            }
                                            else
                                            {
                                                sTagValue = objBLGen.GetMasterTagFieldValue(iCompanyId, (int)MaintainBy.Accounts,
                                                    iBook, sPinFieldName, ref tempResult);
                                            }

                                            // A mapped PIN field replaces the party PIN even when
                                            // its value is empty. That empty value then leads to
                                            // the mandatory message in the PIN section.
                                            objValidateAccount.PIN = string.IsNullOrWhiteSpace(sTagValue) ? "" : sTagValue;
                                        }
                                        if (!string.IsNullOrWhiteSpace(sStateFieldName))
                                        {
                                            string sStateValue = string.Empty;
                                            if (bIsSubLedgerEnabled)
                                            {
                                                sStateValue = objBLGen.GetMasterTagFieldValue(iCompanyId, (int)MaintainBy.SubLedger,
                                                    iSubLedgerMasterId, sStateFieldName, ref tempResult);
                                            }
                                            else
                                            {
                                                sStateValue = objBLGen.GetMasterTagFieldValue(iCompanyId,
                                                    (int)MaintainBy.Accounts, iBook, sStateFieldName, ref tempResult);
                                            }

                                            int state = 0;
                                            // The state field stores a master id. A non-numeric
                                            // value is treated as no state.
                                            if (int.TryParse(sStateValue, out state))
                                            {
                                                // Turns the stored state master id into a state
                                                // name, which the PIN-to-state match compares
                                                // against.
                                                sStateValue = objBLGen.GetStatenameFromMasterID(state);
                                            }
                                            else
                                            {
                                                sStateValue = "";
                                            }
                                            objValidateAccount.StateName = string.IsNullOrWhiteSpace(sStateValue) ? "" : sStateValue;
                                        }
                                    }
                                }
                            }
                        }
                        // The export type header field is optional. An unparseable value stores 0.
                        List<DataStructs.Header> lstExportType = lstHeaderInfo.Where(x => x.sFieldName == "ex_tp").ToList();
                        if (lstExportType.Count > 0)
                        {
                            int iConvert = 0;
                            if (int.TryParse(Convert.ToString(lstExportType[0].FieldValue), out iConvert))
                            {
                            }
                            objEWayBillHeader.ExportType = iConvert;
                        }


                        BLPreferences objPreferencesB = new BLPreferences();
                        // Sections set up for e-way bill across the company. Only the rows for
                        // this voucher type matter here.
                        List<VoucherMapping> lstVMDataForEWB = objPreferencesB.GetSectionsDataforEwayBill(iCompanyId, ref tempResult);

                        // A single section mapped for this voucher type overrides the supply type.
                        // With zero sections, or more than one, the earlier value is kept.
                        if (lstVMDataForEWB.Where(x => x.iVoucherType == iVoucherType).Count() == 1)
                        {
                            // For example, one section named CN-Sales for this voucher type makes
                            // the business type CN-Sales, and that later swaps the ship-to and
                            // dispatch-from roles.
                            sSuppType = lstVMDataForEWB.Where(x => x.iVoucherType == iVoucherType).ToList()[0].sSectionName;
                        }

                        // Voucher types built on these bases use the mapping with an empty
                        // business type and quit when nothing is mapped. All other types resolve a
                        // business type first.
                        lstVtypes = objBLGen.GetVTypesByBaseVType("6400,1792,2048", ref tempResult, 0);
                        if (lstVtypes == null)
                        {
                            FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : " + tempResult);
                        }
                        if (!(lstVtypes.Where(x => x.ID == iVoucherType).Count() > 0))
                        {
                            // A non-zero result keeps the business type found so far. Only 0 lets
                            // the voucher's own BusinessTypes header field decide.
                            int iActVtype = objBLPreferences.GetBusinessTypeFrom(iCompanyId, iVoucherType, ref tempResult);
                            
                            if (iActVtype == 0)
                            {
                                // The header field is read only when the voucher type actually has
                                // a BusinessTypes header field. A voucher without one keeps the
                                // party or section value.
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BusinessTypes", (int)GSTTaxRatesType.HeaderField, ref tempResult))
                                {
                                    // iHeaderId identifies this voucher's header record. An empty
                                    // result keeps the earlier value.
                                    string sBusinessType = objBLGen.GetBusinessType(iVoucherType, iHeaderId, ref tempResult);
                                    if (!string.IsNullOrEmpty(sBusinessType))
                                    {
                                        sSuppType = sBusinessType;
                                    }
                                }
                            }
                            // Export type 4 always reads the EXP field mapping, whatever business
                            // type was resolved.
                            if (objEWayBillHeader.ExportType == 4)
                            {
                                // ExportType was parsed from the ex_tp header field above, which
                                // is why that step must come before this choice of mapping.
                                lstGSTFields = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, "EXP", "s.bEWaybill = 1", ref tempResult, 0);
                            }
                            else
                            {
                                // The mapping lookup is keyed by business type, so one voucher
                                // type can have a different field set per business type. An empty
                                // result does not quit here. It ends with an empty string at the
                                // general mapping check below.
                                lstGSTFields = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, sSuppType, "s.bEWaybill = 1", ref tempResult, 0);
                            }
                        }
                        else
                        {
                            // The business type is cleared, replacing any party or section value.
                            // These vouchers are stored with an empty BusinessType and use the
                            // mapping kept under an empty key.
                            sSuppType = "";
                            lstGSTFields = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, "", "s.bEWaybill = 1", ref tempResult, 0);
                            // Only this branch quits on an empty mapping. The other branch
                            // continues to the general mapping check, which returns an empty
                            // string instead.
                            if (!(lstGSTFields.Count > 0))
                            {
                                FConvert.LogFile("EwayBill.log", DateTime.Now.ToString() + " ClsTriggersW:IsValidEWayBillEntry : E-Way Bill not enabled for this voucher.");
                                response = "quit-E-Way Bill voucher not enabled";
                                return response;
                            }
                        }
                        // Stored now because the ship-to and dispatch-from rules read BusinessType
                        // from the header, not from sSuppType.
                        objEWayBillHeader.BusinessType = sSuppType;

                        // The product ids are looked up in one call. If every product is a
                        // service, the voucher quits, since at least one goods HSN is required.
                        if (sArrProducts.Length > 0)
                        {
                            string sCheckIsServc = string.Join(",", sArrProducts);
                            if (!string.IsNullOrEmpty(sCheckIsServc))
                            {
                                // The lookup reports through strError, which is also what the call
                                // returns later if this lookup gives null.
                                lstProducts = objBLGen.GetProductData(sCheckIsServc, ref strError);
                                if (lstProducts != null)
                                {
                                    if (lstProducts.Count > 0)
                                    {
                                        // For example, two products flagged Y and none flagged N
                                        // quit. One Y and one N pass. A product whose flag is
                                        // neither Y nor N does not count as goods.
                                        if (lstProducts.Where(x => x.IsServc == "Y").Count() > 0 && !(lstProducts.Where(x => x.IsServc == "N").Count() > 0))
                                        {
                                            response = "quit-HSN code of at least one item should be of goods to generate e-Way Bill";
                                            return response;
                                        }
                                    }
                                }
                                // Each array element gets its own line, so a product id listed
                                // twice yields two lines. This keeps the body in step with the
                                // order of the tax lines.
                                foreach (string sProduct in sArrProducts)
                                {
                                    lstEWayBillBody.Add(new EWayBillBody { sProduct = sProduct });
                                }
                                lstEWayBillBody.ForEach(x =>
                                {
                                    // Each body line takes the unit and HSN of its product. The
                                    // product id must appear in lstProducts, otherwise the indexer
                                    // throws and the catch returns an error text.
                                    x.sUnits = lstProducts.Where(y => y.iMasterId == Convert.ToInt32(x.sProduct)).ToList()[0].Units;
                                    x.sHSN = lstProducts.Where(y => y.iMasterId == Convert.ToInt32(x.sProduct)).ToList()[0].HSN;
                                });
                            }
                        }


                        // Only these parameter names are passed to the field-id lookup, together
                        // with the fixed header fields listed in that call.
                        List<string> lstEWayBillFlds = new List<string>
                        {
                            "eTransType"
                            , "TransMode"
                            , "ApproxKM"
                            , "EWaybillNo"
                            , "TransName"
                            , "TransId"
                            , "TransDocNo"
                            , "TransDate"
                            , "SupplyType"
                            , "SubType"
                            , "DocType"
                            , "TransactionType"
                            , "EWayBillVehicleNo"
                            , "SubSupplyDescription"
                        };
                        // Keeps the mapped column of each listed parameter, so only mapped e-way
                        // bill fields are added to the field-id request.
                        List<string> arrData = (from c in lstGSTFields
                                                where lstEWayBillFlds.Any(y => y == c.sParameterName)
                                                select c.sColumn).ToList();

                        // The separator, together with the quotes around the fixed list, yields a
                        // quoted list. For example, columns A and B give
                        // ...,'EWBValiduptoDt','A','B'. With no mapped columns the list ends with
                        // an empty quoted entry.
                        string joinData = string.Join("','", arrData);
                        List<IDNameTag> lstHeaders = objBLGen.GetFieldsId(iCompanyId, iVoucherType, "'PIN','BillNo','BillDate','StateName','ex_tp','EWBReason','TripsheetNo','RemaingDistance','EWBValiduptoDt','" + joinData + "'",
                        (int)StatutoryReportType.GSTR1);

                        // No mapped e-way bill fields means there is nothing to check, so the
                        // result is an empty string rather than an error.
                        if (!(lstGSTFields.Count > 0))
                        {
                            FConvert.LogFile("EwayBill.log", DateTime.Now.ToString() + " ClsTriggersW:IsValidEWayBillEntry : E-Way bill Voucher fields are not mapped.");
                            response = string.Empty;
                            return response;
                        }

                        #region PIN -- Multi Entity Validation
                        // Marks that the PIN being checked is an export/import point PIN. It sends
                        // the PIN check to the branch that accepts 999999 and fills
                        // ExpImpStateCode.
                        bool bMultiEntityPin = false;
                        string sPin = string.Empty;
                        // Only the bFocusVersion export/import path sets this flag. Only then is
                        // the state derived from the PIN itself instead of matched against a state
                        // name.
                        bool bExpImpPinDataAvail = false;
                        // For exports and imports, the PIN checked is the export/import point PIN
                        // rather than the party PIN. In this mode, its state is later derived from
                        // the PIN itself.
                        if (bFocusVersion && (sSuppType == "EXP" || sSuppType == "IMP"))
                        {
                            bMultiEntityPin = true;
                            bExpImpPinDataAvail = true;
                            // The caller supplies this PIN in the header. Nothing is read from a
                            // master on this path.
                            sPin = objEWayBillHeader.ExpImpPointPin;
                            sExpImpPointPinError = " Exp/Imp Point PIN field value is mandatory." + Environment.NewLine;
                        }
                        else
                        {
                            // iExpImpPointPIN is the master that holds the export/import point
                            // records. This path applies only to the EXP and IMP business types.
                            if (objGstewb.iExpImpPointPIN > 0 && (sSuppType == "EXP" || sSuppType == "IMP"))
                            {
                                bMultiEntityPin = true;
                                int iMasterId = objGstewb.iExpImpPointPIN;
                                string sMasterTableName = objBLGen.GetMasterTableName(iCompanyId, iMasterId, ref tempResult);
                                // As with the tag master, the part after the last underscore names
                                // the master in messages.
                                string sTagName = sMasterTableName.Substring(sMasterTableName.LastIndexOf("_") + 1);
                                // The export/import point PIN is read from the record tagged on
                                // the voucher for that master. If no record is tagged, sPin stays
                                // empty and the mandatory message applies.
                                if (lstMasterTags.Count > 0 && lstMasterTags.Where(x => x.ID == Convert.ToInt32(iMasterId)).Count() > 0)
                                {
                                    string sStatename = string.Empty;
                                    if (!string.IsNullOrEmpty(Convert.ToString(lstMasterTags.Where(x => x.ID == Convert.ToInt32(iMasterId)).
                                        ToList()[0].Tag)))
                                    {
                                        // The tag value is the id of the record tagged on the
                                        // voucher for that master.
                                        int iTaggedRecId = Convert.ToInt32(lstMasterTags.Where(x => x.ID == Convert.ToInt32(iMasterId)).ToList()[0].Tag);
                                        if (iTaggedRecId > 0)
                                        {
                                            // StateName is passed by ref holding the column name
                                            // to read. After the call it holds the state value
                                            // returned by the lookup.
                                            StateName = "StateName";
                                            sPin = objBLGen.GetMasterTagFieldValueByTblName(sMasterTableName, iTaggedRecId, "PIN", ref StateName, ref tempResult);
                                        }
                                    }
                                    // This message is set even when the tagged record id is not
                                    // positive. An untagged record therefore still reports the PIN
                                    // as mandatory.
                                    sExpImpPointPinError = " Exp/Imp Point PIN Tag (" + sTagName + ")  PIN field value is mandatory." + Environment.NewLine;

                                }
                                else
                                {
                                    // Here sPin stays empty and no mandatory message is set, so
                                    // this is the only PIN message reported.
                                    sPinErrors += " Exp/Imp Point PIN Tag (" + sTagName + ") PIN field is not exist." + Environment.NewLine;
                                }
                            }
                            else
                            {

                                #region Multi Entity Validations (Pin, Statename)

                                if (bIsBillToShipTOEnabled)
                                {
                                    // The party address is used directly, including any PIN and
                                    // state already replaced from the bill-to e-invoice mapping.
                                    sPin = objValidateAccount.PIN;
                                    StateName = objValidateAccount.StateName;
                                    // This message has no newline of its own. The empty-PIN step
                                    // adds one when it appends the message.
                                    sExpImpPointPinError = " Vendor PIN field value is mandatory.";
                                }
                                else
                                {

                                    // Shipping detail mode 1 with a separate master reads the
                                    // address from the tagged shipping record. Mode 2 reads it
                                    // from the buyer mapping or from the voucher. Any other mode
                                    // uses the party account.
                                    if (iShippingDetails == 1 && iShippingAddrSeparateMaster > 0)
                                    {
                                        string sMasterTableName = objBLGen.GetMasterTableName(iCompanyId, iShippingAddrSeparateMaster, ref tempResult);
                                        string sTagName = sMasterTableName.Substring(sMasterTableName.LastIndexOf("_") + 1);
                                        // The shipping master must be among the voucher's master
                                        // tags. Otherwise the "not exist" message is added and
                                        // sPin stays empty.
                                        if (lstMasterTags.Count > 0 && lstMasterTags.Where(x => x.ID == Convert.ToInt32(iShippingAddrSeparateMaster)).Count() > 0)
                                        {
                                            string strSpecilization = string.Empty;
                                            int iTagRecId = 0;
                                            if (!string.IsNullOrEmpty(Convert.ToString(lstMasterTags.Where(x => x.ID == Convert.ToInt32(iShippingAddrSeparateMaster)).ToList()[0].Tag)))
                                            {
                                                iTagRecId = Convert.ToInt32(lstMasterTags.Where(x => x.ID == Convert.ToInt32(iShippingAddrSeparateMaster)).ToList()[0].Tag);
                                            }

                                            // A tag with no usable record id reports the shipping
                                            // address PIN as mandatory.
                                            if (iTagRecId > 0)
                                            {
                                                // The record's sCode decides whether this shipping
                                                // record supplies its own address or sends the check
                                                // back to the party.
                                                strSpecilization = objBLGen.GetMasterTagFieldValue(iCompanyId, Convert.ToInt32(iShippingAddrSeparateMaster), iTagRecId, "sCode",
                                                    ref tempResult);
                                                // A shipping record whose code is "NA" falls back to
                                                // the party account's PIN and state.
                                                if (strSpecilization == "NA")
                                                {
                                                    sPin = objValidateAccount.PIN;
                                                    StateName = objValidateAccount.StateName;
                                                    sExpImpPointPinError = " Customer PIN field value is mandatory." + Environment.NewLine;
                                                }
                                                else  // customer
                                                {
                                                    // With the e-invoice path, the buyer mapping names
                                                    // the columns to read from the shipping record.
                                                    // Without it, the PIN column is read by the fixed
                                                    // name PIN.
                                                    if (bEinvApiValidationNeeded)  // b2b einvoice enabled
                                                    {
                                                        IEnumerable<EInvoiceMapping> shipTo = lstAdrMapping.Where(x => x.iBDSIPRE == (int)EInvoiceMasterType.Buyer);
                                                        if (shipTo.Count() > 0)
                                                        {
                                                            string sPinFieldName = string.Empty, sStateFieldName = string.Empty;
                                                            if (shipTo.Where(x => x.sEInvoiceColumn == "Pin").Count() > 0)
                                                            {
                                                                sPinFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sMasterColumn;
                                                            }
                                                            if (shipTo.Where(x => x.sEInvoiceColumn == "State").Count() > 0)
                                                            {
                                                                sStateFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "State").ToList()[0].sMasterColumn;
                                                            }

                                                            if (!string.IsNullOrWhiteSpace(sPinFieldName))
                                                            {
                                                                // Unlike the bill-to step, these values come from
                                                                // the tagged shipping record rather than from the
                                                                // party master.
                                                                string sTagValue = objBLGen.GetMasterTagFieldValue(iCompanyId, iShippingAddrSeparateMaster,
                                                                    iTagRecId, sPinFieldName, ref tempResult);
                                                                sPin = string.IsNullOrWhiteSpace(sTagValue) ? "" : sTagValue;
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(sStateFieldName))
                                                            {
                                                                string StateValue = objBLGen.GetMasterTagFieldValue(iCompanyId, iShippingAddrSeparateMaster,
                                                                   iTagRecId, sStateFieldName, ref tempResult);
                                                                int state = 0;
                                                                if (int.TryParse(StateValue, out state))
                                                                {
                                                                    StateValue = objBLGen.GetStatenameFromMasterID(state);
                                                                }
                                                                else
                                                                {
                                                                    StateValue = "";
                                                                }
                                                                StateName = string.IsNullOrWhiteSpace(StateValue) ? "" : StateValue;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // As above, this column name is replaced by the
                                                        // state value returned through the ref parameter.
                                                        StateName = "StateNameName";
                                                        sPin = objBLGen.GetMasterTagFieldValueByTblName(sMasterTableName, iTagRecId, "PIN", ref StateName,
                                                           ref tempResult);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                sExpImpPointPinError = " Shipping Address Tag (" + sTagName + ")  PIN field value is mandatory." + Environment.NewLine;
                                            }
                                        }
                                        else
                                        {
                                            sPinErrors += " Shipping Address Tag (" + sTagName + ") PIN field is not exist." + Environment.NewLine;
                                        }
                                    }
                                    else if (iShippingDetails == 2)
                                    {
                                        if (bEinvApiValidationNeeded)  // b2b einvoice enabled
                                        {

                                            // In mode 2 with the e-invoice path, the buyer rows
                                            // may point either at party master columns or at
                                            // voucher header fields. This path sets no mandatory
                                            // message, so an empty PIN adds no error.
                                            IEnumerable<EInvoiceMapping> shipTo = lstAdrMapping.Where(x => x.iBDSIPRE == (int)EInvoiceMasterType.Buyer);
                                            if (shipTo.Count() > 0)
                                            {
                                                int iTmp = 0;
                                                if (shipTo.Where(x => x.sEInvoiceColumn == "Pin").Count() > 0)
                                                {
                                                    // A numeric mapped column means the value lives on
                                                    // the party master, under the master column.
                                                    // Otherwise the mapped column is a voucher header
                                                    // field and is read from lstHeaderInfo.
                                                    if (int.TryParse(shipTo.ToList().Where(x => x.sEInvoiceColumn == "Pin").
                                                        ToList()[0].sColumn, out iTmp))
                                                    {
                                                        string sPinFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sMasterColumn;
                                                        if (!string.IsNullOrWhiteSpace(sPinFieldName))
                                                        {
                                                            string sTagValue = string.Empty;

                                                            if (bIsSubLedgerEnabled)
                                                            {
                                                                sTagValue = objBLGen.GetMasterTagFieldValue(iCompanyId, (int)MaintainBy.SubLedger, iSubLedgerMasterId,
                                                                    sPinFieldName, ref tempResult);
                                                            }
                                                            else
                                                            {
                                                                sTagValue = objBLGen.GetMasterTagFieldValue(iCompanyId, (int)MaintainBy.Accounts, iBook,
                                                                    sPinFieldName, ref tempResult);
                                                            }


                                                            sPin = string.IsNullOrWhiteSpace(sTagValue) ? "" : sTagValue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        string sPinFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sColumn;

                                                        if (!string.IsNullOrWhiteSpace(sPinFieldName))
                                                        {
                                                            List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sPinFieldName)
                                                                .ToList();
                                                            if (lstHeader.Count > 0)
                                                            {
                                                                sPin = string.IsNullOrWhiteSpace(Convert.ToString(lstHeader[0].FieldValue)) ?
                                                                    "" : Convert.ToString(lstHeader[0].FieldValue);
                                                            }
                                                        }
                                                    }
                                                }


                                                if (shipTo.Where(x => x.sEInvoiceColumn == "State").Count() > 0)
                                                {
                                                    iTmp = 0;
                                                    if (int.TryParse(shipTo.ToList().Where(x => x.sEInvoiceColumn == "State").ToList()[0].sColumn, out iTmp))
                                                    {
                                                        string sStateFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "State").ToList()[0].sMasterColumn;
                                                        if (!string.IsNullOrWhiteSpace(sStateFieldName))
                                                        {
                                                            string sStateValue = string.Empty;

                                                            if (bIsSubLedgerEnabled)
                                                            {
                                                                sStateValue = objBLGen.GetMasterTagFieldValue(iCompanyId, (int)MaintainBy.SubLedger, iSubLedgerMasterId,
                                                                    sStateFieldName, ref tempResult);

                                                            }
                                                            else
                                                            {
                                                                sStateValue = objBLGen.GetMasterTagFieldValue(iCompanyId, (int)MaintainBy.Accounts, iBook,
                                                                    sStateFieldName, ref tempResult);

                                                            }

                                                            int iTmpV = 0;
                                                            if (int.TryParse(sStateValue, out iTmpV))
                                                            {
                                                                sStateValue = objBLGen.GetStatenameFromMasterID(iTmpV);
                                                            }
                                                            else
                                                            {
                                                                sStateValue = "";
                                                            }
                                                            StateName = string.IsNullOrWhiteSpace(sStateValue) ? "" : sStateValue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        string sStateFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "State").ToList()[0].sColumn;
                                                        if (!string.IsNullOrWhiteSpace(sStateFieldName))
                                                        {
                                                            List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sStateFieldName)
                                                                .ToList();
                                                            if (lstHeader.Count > 0)
                                                            {
                                                                int iTmpS = 0;
                                                                // The header state may hold a master id or plain
                                                                // text. Ids are turned into names, and text is used
                                                                // as it is.
                                                                if (int.TryParse(Convert.ToString(lstHeader[0].FieldValue), out iTmpS))
                                                                {
                                                                    StateName = objBLGen.GetStatenameFromMasterID(iTmpS);
                                                                }
                                                                else
                                                                {
                                                                    StateName = string.IsNullOrWhiteSpace(Convert.ToString(lstHeader[0].FieldValue)) ?
                                                                        "" : Convert.ToString(lstHeader[0].FieldValue);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The voucher PIN comes from the header supplied by
                                            // the caller. StateName keeps the value passed in, and
                                            // the state check uses it when it is not empty.
                                            sPin = objEWayBillHeader.PIN;
                                            sExpImpPointPinError = " Voucher PIN field value is mandatory." + Environment.NewLine;
                                        }
                                    }
                                    else
                                    {
                                        // Any other shipping mode, or mode 1 without a separate
                                        // master, uses the party PIN and state.
                                        sPin = objValidateAccount.PIN;
                                        StateName = objValidateAccount.StateName;
                                        sExpImpPointPinError = " Customer PIN field value is mandatory." + Environment.NewLine;
                                    }
                                }


                                #endregion
                            }
                        }

                        // An empty PIN adds only the mandatory message chosen by the branch above.
                        // If that branch set none, no error is added.
                        if (string.IsNullOrWhiteSpace(sPin))
                        {
                            if (!string.IsNullOrWhiteSpace(sExpImpPointPinError))
                            {
                                sProductErrors += sExpImpPointPinError + Environment.NewLine;
                            }
                        }
                        else
                        {
                            int iTmp = -1;
                            if (int.TryParse(Convert.ToString(sPin), out iTmp))
                            {
                                // A PIN that does not parse as an int is skipped silently. Only a
                                // parsed value of zero or less is reported.
                                if (!(iTmp > 0))
                                {
                                    sProductErrors += sExpImpPointPinError + Environment.NewLine;
                                }
                                else
                                {
                                    // The header PIN is overwritten only once the value parses as
                                    // a positive number. Otherwise the header keeps what the
                                    // caller set.
                                    objEWayBillHeader.PIN = sPin;

                                    // Length is checked on the text, so "12345" fails with the
                                    // range message. Longer values are not limited here.
                                    if (objEWayBillHeader.PIN.Length < 6)
                                    {
                                        sPinErrors += " PIN must be between 100000 to 999999." + Environment.NewLine;

                                    }
                                    // Reached for six or more characters. For example, 400001 goes
                                    // on to the state checks, and 1234567 is not stopped by length
                                    // here.
                                    if (!(objEWayBillHeader.PIN.Length < 6))
                                    {
                                        if (bMultiEntityPin || sSuppType == "EXP")
                                        {
                                            // 999999 stands for a place outside the country. The
                                            // state code is forced to 99 without any PIN-to-state
                                            // lookup.
                                            if (objEWayBillHeader.PIN == "999999")
                                            {
                                                objEWayBillHeader.ExpImpStateCode = "99";
                                                objEWayBillHeader.ExpImpState = objBLGen.GetStatename(99);
                                            }
                                            else
                                            {
                                                // In export/import point mode, the state is derived
                                                // from the PIN. Otherwise the PIN must belong to the
                                                // state named on the address, and an empty state
                                                // name skips that check.
                                                if (bExpImpPinDataAvail)
                                                {
                                                    // The PIN already parsed as an int above, so this
                                                    // conversion cannot fail.
                                                    string sExpImpState = objBLGen.GetState_fromPin(Convert.ToInt32(objEWayBillHeader.PIN));
                                                    if (string.IsNullOrEmpty(sExpImpState))
                                                    {
                                                        sPinErrors += "Pin Code is not valid." + Environment.NewLine;
                                                    }
                                                    else
                                                    {
                                                        // ExpImpStateCode and ExpImpState are both filled
                                                        // from the TIN returned for the state that the PIN
                                                        // maps to.
                                                        iTmp = objBLGen.GetStateTINFromName(sExpImpState);
                                                        objEWayBillHeader.ExpImpStateCode = Convert.ToString(iTmp);
                                                        objEWayBillHeader.ExpImpState = objBLGen.GetStatename(iTmp);
                                                    }
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrEmpty(StateName))
                                                    {
                                                        // A positive result means the PIN belongs to the
                                                        // named state. Zero or below adds the mismatch
                                                        // message and leaves the export/import state fields
                                                        // unset.
                                                        int ipin = objBLGen.GetPincode_fromState(StateName, objEWayBillHeader.PIN);
                                                        if (!(ipin > 0))
                                                        {
                                                            sPinErrors += "Pin Code is not valid for the selected State." + Environment.NewLine;
                                                        }
                                                        else
                                                        {
                                                            iTmp = objBLGen.GetStateTINFromName(StateName);
                                                            objEWayBillHeader.ExpImpStateCode = Convert.ToString(iTmp);
                                                            objEWayBillHeader.ExpImpState = objBLGen.GetStatename(iTmp);
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                        else
                                        {
                                            // A 999999 PIN is only accepted without a state check
                                            // when no business type was resolved.
                                            if (string.IsNullOrWhiteSpace(sSuppType) && objEWayBillHeader.PIN == "999999")
                                            {
                                                objEWayBillHeader.ExpImpStateCode = "99";
                                                objEWayBillHeader.ExpImpState = objBLGen.GetStatename(99);
                                            }
                                            else
                                            {
                                                // On this path the state checks only report.
                                                // ExpImpStateCode and ExpImpState are not filled.
                                                if (bExpImpPinDataAvail)
                                                {
                                                    string sExpImpState = objBLGen.GetState_fromPin(Convert.ToInt32(objEWayBillHeader.PIN));
                                                    if (string.IsNullOrEmpty(sExpImpState))
                                                    {
                                                        sPinErrors += "Pin Code is not valid." + Environment.NewLine;
                                                    }
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrEmpty(StateName))
                                                    {
                                                        int ipin = objBLGen.GetPincode_fromState(StateName, objEWayBillHeader.PIN);
                                                        if (!(ipin > 0))
                                                        {
                                                            sPinErrors += "Pin Code is not valid for the selected State." + Environment.NewLine;
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }

                                    // Checks the seller PIN against the preferences state. This
                                    // runs only when the party PIN was valid and the seller state
                                    // name was set, which happens only without a multi-entity tag.
                                    if (!(objEWayBillHeader.PrefPIN.Length < 6))
                                    {
                                        if (!string.IsNullOrEmpty(sExpImpPointPinStatename))
                                        {
                                            // A PrefPIN of six or more characters is matched
                                            // against the state name taken from the preferences
                                            // state code.
                                            int ipin = objBLGen.GetPincode_fromState(sExpImpPointPinStatename, objEWayBillHeader.PrefPIN);
                                            if (!(ipin > 0))
                                            {
                                                sPinErrors += "Preference Pin Code is not valid for the selected State." + Environment.NewLine;
                                            }
                                        }
                                    }


                                }

                            }

                        }

                        #endregion

                        #region Multi Entity Validues

                        // Reused for each parameter lookup below. Only its Count is examined.
                        List<GSTFieldsMapping> lstEWayBillFields;
                        string strTransModeFocusName, strApproxKMFocusName;
                        string strEWaybillNoFocusName, strEWayTransNameFocusName, strTransId, strTransIdFocusName;

                        // Display name of the vehicle number field, used in the transport mode
                        // messages near the end.
                        string strEWayBillVehicleMandatoryFields = "";

                        // Always true here, because an empty mapping has already returned above.
                        if (lstGSTFields.Count > 0)
                        {
                            // Without an eTransType mapping, the voucher is not treated as an
                            // e-way bill voucher, and an empty string is returned with no errors.
                            if (!(lstGSTFields.ToList().Where(x => x.sParameterName == "eTransType").Count() > 0))
                            {
                                FConvert.LogFile("EwayBill.log", DateTime.Now.ToString() + " ClsTriggersW:IsValidEWayBillEntry : E-Way bill Voucher fields are not mapped.");
                                response = string.Empty;
                                return response;
                            }
                            // The names are reset so that an unmapped vehicle or transporter field
                            // leaves an empty name in the later messages.
                            lstEWayBillFields = null;
                            strEWayBillVehicleMandatoryFields = string.Empty;
                            strTransId = string.Empty;

                            #region TransMode
                            // TransMode is read before every other header field, so a voucher that
                            // quits on it skips all the remaining reads.
                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "TransMode").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "TransMode").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "TransMode").ToList()[0].sColumn;
                                    strTransModeFocusName = lstGSTFields.Where(x => x.sParameterName == "TransMode").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        int iTransMode = -1;
                                        // A value that does not parse leaves TransMode as the
                                        // caller set it, and the quit test below then uses that
                                        // value.
                                        if (int.TryParse(Convert.ToString(lstHeader[0].FieldValue), out iTransMode))
                                        {
                                            objEWayBillHeader.TransMode = iTransMode;
                                            // FieldText is the displayed text of the selection,
                                            // kept next to the numeric value.
                                            objEWayBillHeader.sTransMode = Convert.ToString(lstHeader[0].FieldText);
                                        }
                                    }
                                    else
                                    {
                                        // When the mapped column is not on the voucher, the
                                        // message is added. The quit test still runs, and it
                                        // returns quit unless the caller had already set a
                                        // positive mode.
                                        sPinErrors += " " + strTransModeFocusName + " field is not exist in header." + Environment.NewLine;
                                    }
                                    // A transport mode that is missing or not positive returns
                                    // "quit". The voucher is skipped rather than reported, and all
                                    // errors collected so far are discarded.
                                    if (!(objEWayBillHeader.TransMode > 0))
                                    {
                                        response = "quit";
                                        return response;
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill eTrans Type field not created/mapped.");
                            }
                            #endregion

                            #region eTransType
                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "eTransType").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "eTransType").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "eTransType").ToList()[0].sColumn;
                                    string strTransTypeFocusName = lstGSTFields.Where(x => x.sParameterName == "eTransType").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        int iTransType = -1;
                                        if (int.TryParse(Convert.ToString(lstHeader[0].FieldValue), out iTransType))
                                        {
                                            // Like TransMode, a value that does not parse leaves
                                            // eTransType as the caller set it.
                                            objEWayBillHeader.eTransType = iTransType;
                                            objEWayBillHeader.seTransType = Convert.ToString(lstHeader[0].FieldText);
                                        }
                                    }
                                    else
                                    {
                                        sPinErrors += " " + strTransTypeFocusName + " field is not exist in header." + Environment.NewLine;
                                    }
                                    // eTransType is only required when SMS is on and content
                                    // display is off.
                                    if (bSendSMS && !bShowcontent)
                                    {
                                        if (!(objEWayBillHeader.eTransType > 0))
                                        {
                                            sProductErrors += " " + strTransTypeFocusName + " field value is mandatory." + Environment.NewLine;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill eTrans Type field not created/mapped.");
                            }
                            #endregion

                            #region ApproxKM
                            lstEWayBillFields = null;

                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "ApproxKM").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "ApproxKM").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "ApproxKM").ToList()[0].sColumn;
                                    strApproxKMFocusName = lstGSTFields.Where(x => x.sParameterName == "ApproxKM").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        int iTmp = -1;
                                        if (int.TryParse(Convert.ToString(lstHeader[0].FieldValue), out iTmp))
                                        {
                                            // A parsed header value replaces any distance the
                                            // caller supplied. A missing or unparseable value
                                            // keeps it.
                                            objEWayBillHeader.ApproxKM = iTmp;
                                        }
                                    }
                                    else
                                    {
                                        sPinErrors += " " + strApproxKMFocusName + " field is not exist in header." + Environment.NewLine;
                                    }
                                    // For example, 0 is reported as mandatory, 4500 is reported as
                                    // over the limit, and 4000 passes.
                                    if (!(objEWayBillHeader.ApproxKM > 0))
                                    {
                                        sProductErrors += " " + strApproxKMFocusName + " field value is mandatory." + Environment.NewLine;
                                    }
                                    else if (objEWayBillHeader.ApproxKM > 4000)
                                    {
                                        sProductErrors += "Distance (km) cannot be greater than 4000. Please enter valid number in km." + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Approx KM field not created/mapped.");
                            }
                            #endregion

                            #region EWayBillVehicleNo
                            lstEWayBillFields = null;

                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn;
                                    string sEWayBillVehicleNoFieldName = lstGSTFields.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // Taken as raw text. Its format is checked only in the
                                        // transport mode section.
                                        objEWayBillHeader.VehicleNo = Convert.ToString(lstHeader[0].FieldValue);
                                    }
                                    else
                                    {
                                        sPinErrors += " " + sEWayBillVehicleNoFieldName + " field is not exist in header." + Environment.NewLine;
                                    }
                                    // Kept for the transport mode messages. It stays empty when
                                    // the field is unmapped, so those messages then show no field
                                    // name.
                                    strEWayBillVehicleMandatoryFields = sEWayBillVehicleNoFieldName;
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Vehicle No field not created/mapped.");
                            }
                            #endregion

                            #region TransId
                            lstEWayBillFields = null;

                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "TransId").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "TransId").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "TransId").ToList()[0].sColumn;
                                    strTransIdFocusName = lstGSTFields.Where(x => x.sParameterName == "TransId").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // Stored as text. The transport mode section accepts it in
                                        // place of a vehicle number, except for mode 6.
                                        objEWayBillHeader.TransId = Convert.ToString(lstHeader[0].FieldValue);
                                    }
                                    else
                                    {
                                        sPinErrors += " " + strTransIdFocusName + " field is not exist in header." + Environment.NewLine;
                                    }
                                    strTransId = strTransIdFocusName;
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Trans Id field not created/mapped.");
                            }
                            #endregion

                            #region TransId GSTN API
                            IEnumerable<IdNamePair> lstTransporters = new List<IdNamePair>();
                            // The transporter GSTIN status check runs once for each entry in
                            // lstTransporters. Each one found inactive adds an error.
                            if (lstTransporters.Count() > 0)
                            {
                                GSTEInvoice objGSTEInv = new GSTEInvoice();
                                List<EInvoice> lstEInvMapping = objBLPreferences.GetEInvoiceMappingDetails(iCompanyId, ref tempResult);
                                if (lstEInvMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                {
                                    objGSTEInv = objBLPreferences.GetEInvoiceDetails(iCompanyId, ref tempResult);
                                    if (objGSTEInv.iEInvoiceId > 0)
                                    {
                                        List<VoucherMapping> lstVouchers = new List<VoucherMapping>();
                                        BLEInvoice objBLEInvoice = new BLEInvoice();
                                        lstVouchers = objBLEInvoice.GetEInvoiceVouchers(iCompanyId, ref tempResult);
                                        if (lstVouchers.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                        {
                                            VoucherMapping eInvBaseVoucher = lstVouchers.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                            if (eInvBaseVoucher.iVType != 2 && eInvBaseVoucher.sSectionName != "CN-Purchase"
                                                && eInvBaseVoucher.sSectionName != "DN-Purchase")
                                            {
                                                if (objPref.iTag > 0)
                                                {
                                                    bool bIsGroup = false;
                                                    decimal dlfy = 0;
                                                    decimal dcfy = 0;
                                                    string sApplicableGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iFATag, ref bIsGroup, ref dcfy, ref dlfy, ref tempResult);
                                                    tempResult = string.Empty;

                                                    GSTEInvoice objGSTEInvEnity = objBLGen.GetEInvoiceTagCredentialsByGSTIN(iCompanyId, sApplicableGSTIN,
                                                        ref tempResult);
                                                    if (objGSTEInvEnity.iTagMasterId > 0)
                                                    {
                                                        objGSTEInv.sUserName = objGSTEInvEnity.sUserName;
                                                        objGSTEInv.sPassword = objGSTEInvEnity.sPassword;
                                                        objGSTEInv.sGSTIN = objGSTEInvEnity.sGSTIN;
                                                    }
                                                }
                                                else
                                                {
                                                    objGSTEInv.sGSTIN = objPref.sGSTIN;
                                                }


                                                if (!string.IsNullOrWhiteSpace(objGSTEInv.sUserName) && !string.IsNullOrWhiteSpace(objGSTEInv.sPassword))
                                                {
                                                    eInvGetGSTINDetails objResp = new eInvGetGSTINDetails();
                                                    tempResult = string.Empty;

                                                    EInvoiceAPI objEinv = new EInvoiceAPI();
                                                    objEinv.iFocusCDID = iFocusCDID;
                                                    objEinv.iVoucherType = iVoucherType;
                                                    objEinv.sVoucherNo = "";
                                                    objEinv.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId);
                                                    objEinv.sUserName = objGSTEInv.sUserName;
                                                    objEinv.sPassword = objGSTEInv.sPassword;
                                                    objEinv.sGSTIN = objGSTEInv.sGSTIN;

                                                    foreach (IdNamePair p in lstTransporters)
                                                    {
                                                        bool bEInvAPI_GSTIN_Success = objBLEInvoice.EInvoiceGSTINAPI(objEinv, p.Name, ref objResp, ref tempResult);
                                                        if (bEInvAPI_GSTIN_Success)
                                                        {
                                                            if (objResp != null)
                                                            {
                                                                if (objResp.Status != "ACT")
                                                                {
                                                                    sProductErrors += " TransportId - " + p.Name + " is cancelled or not active";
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

                            #region TransDate
                            lstEWayBillFields = null;
                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "TransDate").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "TransDate").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "TransDate").ToList()[0].sColumn;
                                    string sTransDateFocusName = lstGSTFields.Where(x => x.sParameterName == "TransDate").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        objEWayBillHeader.TransDate = Convert.ToString(lstHeader[0].FieldValue);
                                        // The transport date is the raw header value as a 64-bit
                                        // integer, in the same scale as iVoucherDate, so the two
                                        // can be compared directly. A non-numeric value throws and
                                        // is handled by the outer catch.
                                        objEWayBillHeader.iTransDate = Convert.ToInt64(lstHeader[0].FieldValue);
                                    }
                                    else
                                    {
                                        sPinErrors += " " + sTransDateFocusName + " field is not exist in header." + Environment.NewLine;
                                    }
                                    // Kept so that the document-number section can name the date
                                    // field in its message.
                                    sTransDateFieldName = sTransDateFocusName;
                                    // When the column is not on the voucher, iTransDate keeps the
                                    // caller's value, so this test can still pass.
                                    if (!(objEWayBillHeader.iTransDate > 0))
                                    {
                                        sProductErrors += " " + sTransDateFocusName + " field value is mandatory." + Environment.NewLine;

                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Trans Date field not created/mapped.");
                            }
                            #endregion

                            #region EWaybillNo
                            lstEWayBillFields = null;

                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "EWaybillNo").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "EWaybillNo").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "EWaybillNo").ToList()[0].sColumn;
                                    strEWaybillNoFocusName = lstGSTFields.Where(x => x.sParameterName == "EWaybillNo").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // An empty number is allowed here. Only a non-empty value
                                        // must be numeric.
                                        objEWayBillHeader.EWaybillNo = Convert.ToString(lstHeader[0].FieldValue);
                                        if (!string.IsNullOrWhiteSpace(objEWayBillHeader.EWaybillNo))
                                        {
                                            decimal dRuslt = 0;
                                            // With its default style, decimal.TryParse also
                                            // accepts a sign, a decimal point and group
                                            // separators. For example, 1234567890 passes and ABC12
                                            // fails.
                                            if (!decimal.TryParse(objEWayBillHeader.EWaybillNo, out dRuslt))
                                            {
                                                sProductErrors += strEWaybillNoFocusName + " must be numeric value." + Environment.NewLine;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        sPinErrors += " " + strEWaybillNoFocusName + " field is not exist in header." + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill No field not created/mapped.");
                            }
                            #endregion

                            #region EWaytransName
                            lstEWayBillFields = null;

                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "TransName").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "TransName").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "TransName").ToList()[0].sColumn;
                                    strEWayTransNameFocusName = lstGSTFields.Where(x => x.sParameterName == "TransName").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // The transporter name is copied without any check.
                                        objEWayBillHeader.TransName = Convert.ToString(lstHeader[0].FieldValue);
                                    }
                                    else
                                    {
                                        sPinErrors += " " + strEWayTransNameFocusName + " field is not exist in header." + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    // Here the log is written when the mapped column is empty, not
                                    // when the parameter is missing.
                                    FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill No field not created/mapped.");
                                }
                            }
                            #endregion

                            #region TransDocNo
                            lstEWayBillFields = null;

                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "TransDocNo").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "TransDocNo").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "TransDocNo").ToList()[0].sColumn;
                                    string sTransDocNoFocusName = lstGSTFields.Where(x => x.sParameterName == "TransDocNo").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // Copied as text. It is required only for the transport
                                        // modes checked near the end.
                                        objEWayBillHeader.TransDocNo = Convert.ToString(lstHeader[0].FieldValue);
                                    }
                                    else
                                    {
                                        sPinErrors += " " + sTransDocNoFocusName + " field is not exist in header." + Environment.NewLine;
                                    }
                                    // Keeps the display name for the mandatory message in the
                                    // document-number section.
                                    sTransportDocNoFieldName = sTransDocNoFocusName;
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Trans DocNo field not created/mapped.");
                            }
                            #endregion

                            #region SupplyType
                            lstEWayBillFields = null;
                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "SupplyType").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "SupplyType").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "SupplyType").ToList()[0].sColumn;
                                    string sSupplyTypeFocusName = lstGSTFields.Where(x => x.sParameterName == "SupplyType").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // Convert.ToInt32 of a null header value gives 0, not -1.
                                        // The "< 0" checks below therefore only fire when a
                                        // negative value was stored.
                                        objEWayBillHeader.SupplyType = Convert.ToInt32(lstHeader[0].FieldValue);
                                        objEWayBillHeader.sSupplyType = Convert.ToString(lstHeader[0].FieldText);
                                    }
                                    else
                                    {
                                        // A missing header row adds a message and leaves
                                        // SupplyType as the caller set it.
                                        sPinErrors += " " + sSupplyTypeFocusName + " field value is mandatory." + Environment.NewLine;

                                    }
                                    if (objEWayBillHeader.SupplyType < 0)
                                    {
                                        sProductErrors += " " + sSupplyTypeFocusName + " selection is mandatory." + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Supply Type field not created/mapped.");
                            }
                            #endregion

                            #region SubType
                            lstEWayBillFields = null;
                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "SubType").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "SubType").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "SubType").ToList()[0].sColumn;
                                    string sSubTypeFocusName = lstGSTFields.Where(x => x.sParameterName == "SubType").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // Convert.ToInt32 throws on non-numeric text, and that
                                        // ends the call through the outer catch.
                                        objEWayBillHeader.SubType = Convert.ToInt32(lstHeader[0].FieldValue);
                                        objEWayBillHeader.sSubType = Convert.ToString(lstHeader[0].FieldText);
                                    }
                                    else
                                    {
                                        sPinErrors += " " + sSubTypeFocusName + " field value is mandatory." + Environment.NewLine;

                                    }
                                    if (objEWayBillHeader.SubType < 0)
                                    {
                                        sProductErrors += " " + sSubTypeFocusName + " selection is mandatory." + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Sub Type field not created/mapped.");
                            }
                            #endregion

                            #region DocType
                            lstEWayBillFields = null;
                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "DocType").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "DocType").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "DocType").ToList()[0].sColumn;
                                    string sDocTypeFocusName = lstGSTFields.Where(x => x.sParameterName == "DocType").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // Sub type and document type are stored as plain integers
                                        // here. The allowed pairs are checked in the matrix near
                                        // the end.
                                        objEWayBillHeader.DocType = Convert.ToInt32(lstHeader[0].FieldValue);
                                        objEWayBillHeader.sDocType = Convert.ToString(lstHeader[0].FieldText);
                                    }
                                    else
                                    {
                                        sPinErrors += " " + sDocTypeFocusName + " field value is mandatory." + Environment.NewLine;

                                    }
                                    if (objEWayBillHeader.DocType < 0)
                                    {
                                        sProductErrors += " " + sDocTypeFocusName + " selection is mandatory." + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Doc Type field not created/mapped.");
                            }
                            #endregion

                            #region Transaction Type
                            lstEWayBillFields = null;
                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "TransactionType").ToList();
                            if (lstEWayBillFields.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "TransactionType").ToList()[0].sColumn))
                                {
                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "TransactionType").ToList()[0].sColumn;
                                    string sTransactionTypeFocusName = lstGSTFields.Where(x => x.sParameterName == "TransactionType").ToList()[0].sFocusFieldName;
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // No message is added for a missing header row here, so
                                        // TransactionType then keeps the caller's value for the
                                        // tests below.
                                        objEWayBillHeader.TransactionType = Convert.ToInt32(lstHeader[0].FieldValue);
                                        objEWayBillHeader.sTransactionType = Convert.ToString(lstHeader[0].FieldText);
                                    }
                                    if (!(objEWayBillHeader.TransactionType > 0))
                                    {
                                        sPinErrors += " " + sTransactionTypeFocusName + " field value is mandatory." + Environment.NewLine;

                                    }
                                    if (!(objEWayBillHeader.TransactionType > 0))
                                    {
                                        sProductErrors += " " + sTransactionTypeFocusName + " selection is mandatory." + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Transaction Type field not created/mapped.");
                            }

                            // Transaction types above 1 need extra party fields, which
                            // TransTypeFieldsCheck reports as text. Both calls are identical, so
                            // the sub-ledger id is passed whether or not it is set.
                            if (objEWayBillHeader.TransactionType > 1)
                            {
                                string strTransTypStateName = string.Empty;
                                if (iSubLedgerMasterId > 0)
                                {
                                    // TransTypeFieldsCheck receives the transaction type, the
                                    // voucher type, the party, the sub-ledger id and the export
                                    // type, and returns message text. Any non-blank text is
                                    // appended as it is.
                                    strTransTypStateName = objBLPreferences.TransTypeFieldsCheck(iCompanyId, objEWayBillHeader.TransactionType
                                        , iVoucherType, iBook, iSubLedgerMasterId, objEWayBillHeader.ExportType);

                                }
                                else
                                {
                                    strTransTypStateName = objBLPreferences.TransTypeFieldsCheck(iCompanyId, objEWayBillHeader.TransactionType
                                       , iVoucherType, iBook, iSubLedgerMasterId, objEWayBillHeader.ExportType);
                                }
                                if (!string.IsNullOrWhiteSpace(strTransTypStateName))
                                {
                                    sProductErrors += strTransTypStateName;
                                }
                            }

                            #endregion

                            #region Ship To State
                            // Which address is the ship-to side depends on the business type. For
                            // CN-Sales, types 2 and 3 swap roles. Type 4 needs both the ship-to
                            // and the dispatch-from address.
                            if ((objEWayBillHeader.BusinessType == "CN-Sales" && objEWayBillHeader.TransactionType == 3)
                                || (objEWayBillHeader.BusinessType != "CN-Sales" && objEWayBillHeader.TransactionType == 2)
                                || objEWayBillHeader.TransactionType == 4)
                            {
                                // Display names and voucher columns for the ship-to state, city
                                // and PIN. Each stays empty when not mapped, and an empty column
                                // skips the checks for that field.
                                string sShipToStateFieldName = string.Empty, sShipToStateColumn = string.Empty,
                                    sShipToCityFieldName = string.Empty, sShipToCityColumn = string.Empty,
                                    sShipToPINFieldName = string.Empty, sShipToPINColumn = string.Empty;
                                if (bEinvApiValidationNeeded)  // b2b einvoice enabled
                                {

                                    // Reads the e-invoice ship-to rows named Stcd, Loc and Pin.
                                    // For each, the first row is used when its column is not
                                    // blank.
                                    IEnumerable<EInvoiceMapping> shipTo = lstAdrMapping.Where(x => x.iBDSIPRE == (int)EInvoiceMasterType.ShipTo);
                                    if (shipTo.Count() > 0)
                                    {
                                        if (shipTo.Where(x => x.sEInvoiceColumn == "Stcd").Count() > 0)
                                        {
                                            if (!string.IsNullOrWhiteSpace(shipTo.ToList().Where(x => x.sEInvoiceColumn == "Stcd").
                                                ToList()[0].sColumn))
                                            {
                                                sShipToStateFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "Stcd").ToList()[0].sFocusFieldName;
                                                sShipToStateColumn = shipTo.ToList().Where(x => x.sEInvoiceColumn == "Stcd").ToList()[0].sColumn;
                                            }
                                        }
                                        if (shipTo.Where(x => x.sEInvoiceColumn == "Loc").Count() > 0)
                                        {
                                            if (!string.IsNullOrWhiteSpace(shipTo.ToList().Where(x => x.sEInvoiceColumn == "Loc").
                                                ToList()[0].sColumn))
                                            {
                                                sShipToCityFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sFocusFieldName;
                                                sShipToCityColumn = shipTo.ToList().Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sColumn;
                                            }
                                        }
                                        if (shipTo.Where(x => x.sEInvoiceColumn == "Pin").Count() > 0)
                                        {
                                            if (!string.IsNullOrWhiteSpace(shipTo.ToList().Where(x => x.sEInvoiceColumn == "Pin").
                                                ToList()[0].sColumn))
                                            {
                                                sShipToPINFieldName = shipTo.ToList().Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sFocusFieldName;
                                                sShipToPINColumn = shipTo.ToList().Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sColumn;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    lstEWayBillFields = null;
                                    // Without the e-invoice path, the ShipToState, ShipToCity and
                                    // ShipToPIN parameters of the e-way bill mapping name the
                                    // columns.
                                    lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "ShipToState").ToList();
                                    if (lstEWayBillFields.Count > 0)
                                    {
                                        if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "ShipToState").ToList()[0].sColumn))
                                        {
                                            sShipToStateFieldName = lstGSTFields.Where(x => x.sParameterName == "ShipToState").ToList()[0].sFocusFieldName;
                                            sShipToStateColumn = lstGSTFields.Where(x => x.sParameterName == "ShipToState").ToList()[0].sColumn;
                                        }
                                    }

                                    lstEWayBillFields = null;
                                    lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "ShipToCity").ToList();
                                    if (lstEWayBillFields.Count > 0)
                                    {
                                        if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sColumn))
                                        {
                                            sShipToCityFieldName = lstGSTFields.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sFocusFieldName;
                                            sShipToCityColumn = lstGSTFields.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sColumn;
                                        }
                                    }

                                    lstEWayBillFields = null;
                                    lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "ShipToPIN").ToList();
                                    if (lstEWayBillFields.Count > 0)
                                    {
                                        if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sColumn))
                                        {
                                            sShipToPINFieldName = lstGSTFields.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sFocusFieldName;
                                            sShipToPINColumn = lstGSTFields.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sColumn;
                                        }
                                    }
                                }

                                #region MyRegion
                                if (!string.IsNullOrWhiteSpace(sShipToStateColumn))
                                {
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sShipToStateColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // The state is stored both as its numeric value and as its
                                        // displayed name. The name is what the PIN match below
                                        // uses.
                                        objEWayBillHeader.iShipToState = Convert.ToInt32(lstHeader[0].FieldValue);
                                        objEWayBillHeader.sShipToState = Convert.ToString(lstHeader[0].FieldText);
                                    }
                                    if (!(objEWayBillHeader.iShipToState > 0))
                                    {
                                        sPinErrors += " " + sShipToStateFieldName + " field value is mandatory." + Environment.NewLine;
                                    }
                                    if (!(objEWayBillHeader.iShipToState > 0))
                                    {
                                        sProductErrors += " " + sShipToStateFieldName + " selection is mandatory." + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill ShipToState field not created/mapped.");
                                }
                                #endregion

                                #region ShiptoCity
                                if (!string.IsNullOrWhiteSpace(sShipToCityColumn))
                                {
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sShipToCityColumn).ToList();
                                    tempResult = string.Empty;
                                    // A city field linked to a master stores the record id. The id
                                    // is validated, then replaced by the master's name. An
                                    // unlinked field uses the displayed text instead.
                                    int iRefMasterId = objBLGen.GetFieldMasterLink(iCompanyId, sShipToCityColumn, ref tempResult);
                                    if (iRefMasterId > 0)
                                    {
                                        if (lstHeader.Count > 0)
                                        {
                                            // For a field linked to a master, FieldValue holds the
                                            // record id as text.
                                            objEWayBillHeader.sShipToCity = Convert.ToString(lstHeader[0].FieldValue);
                                        }
                                        int iTmp = 0;
                                        if (int.TryParse(objEWayBillHeader.sShipToCity, out iTmp))
                                        {
                                            objEWayBillHeader.iShipToCity = iTmp;
                                        }
                                        if (!(objEWayBillHeader.iShipToCity > 0))
                                        {
                                            sProductErrors += " " + sShipToCityFieldName + " selection is mandatory." + Environment.NewLine;
                                        }
                                        tempResult = string.Empty;
                                        // The id, or 0 when it did not parse, is replaced by that
                                        // record's sName, so sShipToCity ends up holding the city
                                        // name.
                                        objEWayBillHeader.sShipToCity = objBLGen.GetMasterTagFieldValue(iCompanyId, iRefMasterId, objEWayBillHeader.iShipToCity,
                                            "sName", ref tempResult);
                                    }
                                    else
                                    {
                                        if (lstHeader.Count > 0)
                                        {
                                            objEWayBillHeader.sShipToCity = Convert.ToString(lstHeader[0].FieldText);
                                        }
                                        if (string.IsNullOrEmpty(objEWayBillHeader.sShipToCity))
                                        {
                                            // This message names the voucher column rather than
                                            // the display name.
                                            sProductErrors += " " + sShipToCityColumn + " field value is mandatory." + Environment.NewLine;
                                        }
                                    }
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill ShipToCity field not created/mapped.");
                                }
                                #endregion

                                #region ShipToPIN
                                if (!string.IsNullOrWhiteSpace(sShipToPINColumn))
                                {
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sShipToPINColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // The PIN is taken from the displayed text of the field,
                                        // not from its stored value.
                                        objEWayBillHeader.sShipToPin = Convert.ToString(lstHeader[0].FieldText);
                                    }
                                    if (string.IsNullOrWhiteSpace(objEWayBillHeader.sShipToPin))
                                    {
                                        sPinErrors += " " + sShipToPINFieldName + " field value is mandatory." + Environment.NewLine;
                                    }
                                    if (string.IsNullOrWhiteSpace(objEWayBillHeader.sShipToPin))
                                    {
                                        sProductErrors += " " + sShipToPINFieldName + " selection is mandatory." + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill ShipToPIN field not created/mapped.");
                                }

                                tempResult = string.Empty;
                                // The ship-to state value is turned into a TIN, and the TIN
                                // decides between the 999999 rules and the normal PIN-to-state
                                // match.
                                int iStateTIN = objBLGen.GetPlaceOfSupplyTIN(objEWayBillHeader.iShipToState, ref tempResult);
                                // State TIN 99 is "other country" and 97 is "other territory".
                                // Both require the ship-to PIN 999999. Deemed export (type 4) may
                                // not ship to another country at all.
                                if (iStateTIN == 99)
                                {
                                    if (objEWayBillHeader.ExportType == 4)
                                    {
                                        sProductErrors += "Ship To State can not be other country for Deemed Exports." + Environment.NewLine;
                                    }
                                    else
                                    {
                                        int iTmp = 0;
                                        // A non-numeric PIN leaves 0, which is not 999999, so the
                                        // error is raised.
                                        if (int.TryParse(objEWayBillHeader.sShipToPin, out iTmp))
                                        { }
                                        if (!(iTmp == 999999))
                                        {
                                            sProductErrors += "Ship To State selected is ‘OTHER COUNTRY’. Ship To PIN code must be 999999." + Environment.NewLine;
                                        }
                                    }

                                }
                                else if (iStateTIN == 97)
                                {
                                    int iTmp = 0;
                                    if (int.TryParse(objEWayBillHeader.sShipToPin, out iTmp))
                                    { }
                                    if (!(iTmp == 999999))
                                    {
                                        sProductErrors += "Ship To State selected is ‘OTHER TERRITORY’. Ship To PIN code must be 999999." + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    // For any other state, the state name and PIN must match. A
                                    // result of 0 means they do not.
                                    int ipin = objBLGen.GetPincode_fromState(objEWayBillHeader.sShipToState, objEWayBillHeader.sShipToPin);
                                    if (ipin == 0)
                                    {
                                        sProductErrors += "Ship To State (" + objEWayBillHeader.sShipToState + ") and Ship To PIN (" +
                                              objEWayBillHeader.sShipToPin + ") does not match." + Environment.NewLine;

                                    }
                                }
                                #endregion
                            }
                            #endregion

                            #region Dispatch From State
                            // Mirrors the ship-to rule with the roles swapped. For example, a
                            // voucher that is not CN-Sales with type 3 needs dispatch-from fields,
                            // and type 4 needs both sets.
                            if ((objEWayBillHeader.BusinessType == "CN-Sales" && objEWayBillHeader.TransactionType == 2)
                                || (objEWayBillHeader.BusinessType != "CN-Sales" && objEWayBillHeader.TransactionType == 3)
                                || objEWayBillHeader.TransactionType == 4)
                            {
                                string sDispatchFromStateFieldName = string.Empty, sDispatchFromStateColumn = string.Empty,
                                    sDispatchFromCityFieldName = string.Empty, sDispatchFromCityColumn = string.Empty,
                                    sDispatchFromPINFieldName = string.Empty, sDispatchFromPINColumn = string.Empty;
                                if (bEinvApiValidationNeeded)  // b2b einvoice enabled
                                {

                                    // The seller rows of the e-invoice mapping hold the
                                    // dispatch-from columns.
                                    IEnumerable<EInvoiceMapping> dispatchFrom = lstAdrMapping.Where(x => x.iBDSIPRE == (int)EInvoiceMasterType.Seller);
                                    if (dispatchFrom.Count() > 0)
                                    {
                                        if (dispatchFrom.Where(x => x.sEInvoiceColumn == "Stcd").Count() > 0)
                                        {
                                            if (!string.IsNullOrWhiteSpace(dispatchFrom.ToList().Where(x => x.sEInvoiceColumn == "Stcd").
                                                ToList()[0].sColumn))
                                            {
                                                sDispatchFromStateFieldName = dispatchFrom.ToList().Where(x => x.sEInvoiceColumn == "Stcd").ToList()[0].sFocusFieldName;
                                                sDispatchFromStateColumn = dispatchFrom.ToList().Where(x => x.sEInvoiceColumn == "Stcd").ToList()[0].sColumn;
                                            }
                                        }
                                        if (dispatchFrom.Where(x => x.sEInvoiceColumn == "Loc").Count() > 0)
                                        {
                                            if (!string.IsNullOrWhiteSpace(dispatchFrom.ToList().Where(x => x.sEInvoiceColumn == "Loc").
                                                ToList()[0].sColumn))
                                            {
                                                sDispatchFromCityFieldName = dispatchFrom.ToList().Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sFocusFieldName;
                                                sDispatchFromCityColumn = dispatchFrom.ToList().Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sColumn;
                                            }
                                        }
                                        if (dispatchFrom.Where(x => x.sEInvoiceColumn == "Pin").Count() > 0)
                                        {
                                            if (!string.IsNullOrWhiteSpace(dispatchFrom.ToList().Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sColumn))
                                            {
                                                sDispatchFromPINFieldName = dispatchFrom.ToList().Where(x => x.sEInvoiceColumn == "Pin")
                                                    .ToList()[0].sFocusFieldName;
                                                sDispatchFromPINColumn = dispatchFrom.ToList().Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sColumn;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    #region blank
                                    lstEWayBillFields = null;
                                    // Without the e-invoice path, the DispatchFrom parameters of
                                    // the e-way bill mapping name the columns.
                                    lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "DispatchFromState").ToList();
                                    if (lstEWayBillFields.Count > 0)
                                    {
                                        if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sColumn))
                                        {
                                            sDispatchFromStateFieldName = lstGSTFields.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sFocusFieldName;
                                            sDispatchFromStateColumn = lstGSTFields.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sColumn;
                                        }
                                    }

                                    lstEWayBillFields = null;
                                    lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "DispatchFromCity").ToList();
                                    if (lstEWayBillFields.Count > 0)
                                    {
                                        if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sColumn))
                                        {
                                            sDispatchFromCityFieldName = lstGSTFields.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sFocusFieldName;
                                            sDispatchFromCityColumn = lstGSTFields.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sColumn;
                                        }
                                    }

                                    lstEWayBillFields = null;
                                    lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "DispatchFromPIN").ToList();
                                    if (lstEWayBillFields.Count > 0)
                                    {
                                        if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sColumn))
                                        {
                                            sDispatchFromPINFieldName = lstGSTFields.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sFocusFieldName;
                                            sDispatchFromPINColumn = lstGSTFields.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sColumn;
                                        }
                                    }
                                    #endregion
                                }

                                #region  DispatchFromState
                                if (!string.IsNullOrWhiteSpace(sDispatchFromStateColumn))
                                {
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sDispatchFromStateColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // Stored as a number and as the displayed name. The name
                                        // feeds the PIN match below.
                                        objEWayBillHeader.iDispatchFromState = Convert.ToInt32(lstHeader[0].FieldValue);
                                        objEWayBillHeader.sDispatchFromState = Convert.ToString(lstHeader[0].FieldText);
                                    }
                                    if (!(objEWayBillHeader.iDispatchFromState > 0))
                                    {
                                        sPinErrors += " " + sDispatchFromStateFieldName + " field value is mandatory." + Environment.NewLine;

                                    }
                                    if (!(objEWayBillHeader.iDispatchFromState > 0))
                                    {
                                        sProductErrors += " " + sDispatchFromStateFieldName + " selection is mandatory." + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill DispatchFromState field not created/mapped.");
                                }
                                #endregion

                                #region  DispatchFromCity
                                if (!string.IsNullOrWhiteSpace(sDispatchFromCityColumn))
                                {
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sDispatchFromCityColumn).ToList();
                                    tempResult = string.Empty;
                                    // Same rule as the ship-to city: a linked field holds a record
                                    // id, which is checked and then replaced by the record's
                                    // sName.
                                    int iRefMasterId = objBLGen.GetFieldMasterLink(iCompanyId, sDispatchFromCityColumn, ref tempResult);
                                    if (iRefMasterId > 0)
                                    {
                                        if (lstHeader.Count > 0)
                                        {
                                            objEWayBillHeader.sDispatchFromCity = Convert.ToString(lstHeader[0].FieldValue);
                                        }
                                        int iTmp = 0;
                                        if (int.TryParse(objEWayBillHeader.sDispatchFromCity, out iTmp))
                                        {
                                            objEWayBillHeader.iDispatchFromCity = iTmp;
                                        }
                                        if (!(objEWayBillHeader.iDispatchFromCity > 0))
                                        {
                                            sProductErrors += " " + sDispatchFromCityFieldName + " selection is mandatory." + Environment.NewLine;
                                        }
                                        tempResult = string.Empty;
                                        objEWayBillHeader.sDispatchFromCity = objBLGen.GetMasterTagFieldValue(iCompanyId, iRefMasterId,
                                            objEWayBillHeader.iDispatchFromCity, "sName", ref tempResult);
                                    }
                                    else
                                    {
                                        if (lstHeader.Count > 0)
                                        {
                                            objEWayBillHeader.sDispatchFromCity = Convert.ToString(lstHeader[0].FieldText);
                                        }
                                        if (string.IsNullOrEmpty(objEWayBillHeader.sDispatchFromCity))
                                        {
                                            sProductErrors += " " + sDispatchFromCityFieldName + "  field value is mandatory." + Environment.NewLine;
                                        }
                                    }
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill DispatchFromCity field not created/mapped.");
                                }
                                #endregion

                                #region DispatchFromPIN
                                if (!string.IsNullOrWhiteSpace(sDispatchFromPINColumn))
                                {
                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sDispatchFromPINColumn).ToList();
                                    if (lstHeader.Count > 0)
                                    {
                                        // Taken from the displayed text, like the ship-to PIN.
                                        objEWayBillHeader.sDispatchFromPin = Convert.ToString(lstHeader[0].FieldText);
                                    }
                                    if (string.IsNullOrWhiteSpace(objEWayBillHeader.sDispatchFromPin))
                                    {
                                        sPinErrors += " " + sDispatchFromPINFieldName + " field value is mandatory." + Environment.NewLine;
                                    }
                                    if (string.IsNullOrWhiteSpace(objEWayBillHeader.sDispatchFromPin))
                                    {
                                        sProductErrors += " " + sDispatchFromPINFieldName + " selection is mandatory." + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill DispatchFromPIN field not created/mapped.");
                                }
                                // A dispatch-from PIN of 999999 skips the state match. An empty
                                // PIN still goes through the lookup.
                                if (objEWayBillHeader.sDispatchFromPin != "999999")
                                {
                                    // This runs even when no dispatch-from field was mapped, so
                                    // the lookup then receives whatever the header already held.
                                    int ipin = objBLGen.GetPincode_fromState(objEWayBillHeader.sDispatchFromState, objEWayBillHeader.sDispatchFromPin);
                                    if (ipin == 0)
                                    {
                                        sProductErrors += "Dispatch From State and Dispatch To PIN does not match." + Environment.NewLine;


                                    }
                                }
                                #endregion
                            }
                            #endregion

                            #region TransModeValidation (Vehicle No)
                            // Transport modes 1, 5 and 6 need a vehicle number or transporter id.
                            // Mode 6 (Ship-ODC) needs the vehicle number specifically. The
                            // transport date, if given, must fall between the document date and
                            // today.
                            if (!(objEWayBillHeader.TransMode != 1 && objEWayBillHeader.TransMode != 5) || objEWayBillHeader.TransMode == 6)
                            {
                                if (objEWayBillHeader.TransMode == 6)
                                {
                                    if (string.IsNullOrWhiteSpace(objEWayBillHeader.VehicleNo))
                                    {
                                        sProductErrors += " " + strEWayBillVehicleMandatoryFields + " field value is mandatory for Trans Mode Ship-ODC " + Environment.NewLine;
                                    }
                                }
                                // For mode 6 this test is always false, so a given vehicle number
                                // goes straight to the format check.
                                if (string.IsNullOrWhiteSpace(objEWayBillHeader.VehicleNo) && string.IsNullOrWhiteSpace(objEWayBillHeader.TransId)
                                    && (objEWayBillHeader.TransMode != 6))
                                {
                                    sProductErrors += " Either " + strEWayBillVehicleMandatoryFields + " or "
                                        + strTransId + " field value is mandatory." + Environment.NewLine;
                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(objEWayBillHeader.VehicleNo))
                                    {
                                        // objBE.IsValidVehicleNo decides the format. This message
                                        // carries no newline of its own.
                                        if (!objBE.IsValidVehicleNo(objEWayBillHeader.VehicleNo))
                                        {
                                            sProductErrors += "Vehicle No is not valid.It allows alphanumeric characters only.";
                                        }
                                    }
                                }

                                // For example, with document date d, a transport date before d or
                                // after today is reported. A date of 0 skips both checks.
                                if (objEWayBillHeader.iTransDate > 0)
                                {
                                    if (objEWayBillHeader.iTransDate < iVoucherDate)
                                    {
                                        sProductErrors += " Transport document date should be greater than or equal to Document date." + Environment.NewLine;
                                    }
                                    if (objEWayBillHeader.iTransDate > iCurrDtInt)
                                    {
                                        sProductErrors += "Transport document date should be less than or equal to current date." + Environment.NewLine;
                                    }

                                }
                            }
                            #endregion

                            #region TransMode (Doc No)
                            // Modes 2, 3, 4 and 6 need a transport document number. A negative
                            // date is reported as missing, while 0 falls to the comparison against
                            // the document date.
                            if (!(objEWayBillHeader.TransMode != 2 && objEWayBillHeader.TransMode != 3 && objEWayBillHeader.TransMode != 4)
                                || objEWayBillHeader.TransMode == 6)
                            {
                                // Transport mode 6 reaches both this block and the vehicle block
                                // above, so it needs a document number as well as a vehicle
                                // number.
                                if (string.IsNullOrWhiteSpace(objEWayBillHeader.TransDocNo))
                                {
                                    sProductErrors += sTransportDocNoFieldName + " field value is mandatory." + Environment.NewLine;
                                }
                                if (objEWayBillHeader.iTransDate < 0)
                                {
                                    sProductErrors += sTransDateFieldName + " field value is mandatory." + Environment.NewLine;
                                }
                                else
                                {
                                    if (objEWayBillHeader.iTransDate < iVoucherDate)
                                    {
                                        sProductErrors += "Transport document date should be greater than or equal to Document date." + Environment.NewLine;
                                    }
                                }

                            }
                            #endregion

                            #region GSTR2 or GSTR1 Validations
                            // The supply type must agree with the voucher's GSTR group and its
                            // nature of document, and with the two base-type lists loaded at the
                            // start. Any mismatch adds the same message once per rule that fails.
                            if (sGSTRType == "GSTR2" && iNatureofDoc == 1)
                            {
                                // For a GSTR2 voucher with nature 1, supply type 1 is rejected.
                                if (objEWayBillHeader.SupplyType == 1)
                                {
                                    arrListErrors.Add("Supply Type selection is wrong.");
                                    bSupplyTypeError = true;
                                }
                            }
                            else if (sGSTRType == "GSTR1" && (iNatureofDoc == 1 || iNatureofDoc == 3))
                            {
                                // For a GSTR1 voucher with nature 1 or 3, supply type 0 is
                                // rejected.
                                if (objEWayBillHeader.SupplyType == 0)
                                {
                                    arrListErrors.Add("Supply Type selection is wrong.");
                                    bSupplyTypeError = true;
                                }
                            }
                            // Voucher types in the first single-base list may not use supply type
                            // 1, whatever their GSTR group.
                            if (lstVtypes3.Where(x => x.ID == iVoucherType).Count() > 0)
                            {
                                if (objEWayBillHeader.SupplyType == 1)
                                {
                                    arrListErrors.Add("Supply Type selection is wrong.");
                                    bSupplyTypeError = true;
                                }
                            }
                            // Voucher types in the second single-base list may not use supply type
                            // 0.
                            if (lstVtypes4.Where(x => x.ID == iVoucherType).Count() > 0)
                            {
                                if (objEWayBillHeader.SupplyType == 0)
                                {
                                    arrListErrors.Add("Supply Type selection is wrong.");
                                    bSupplyTypeError = true;
                                }
                            }
                            #endregion

                            // Sub type and document type combinations are only checked when the
                            // supply type itself was accepted, so that wrong sub type messages do
                            // not pile up on top of a wrong supply type.
                            if (!bSupplyTypeError)
                            {

                                #region SupplyType Validation
                                // Each supply type has its own set of allowed sub types. A sub
                                // type outside that set is reported, and for each allowed sub type
                                // only the listed document types pass.
                                if (objEWayBillHeader.SupplyType == 0)
                                {
                                    if (objEWayBillHeader.SubType == 0)
                                    {
                                        // Sub type 0: document types 2, 3, 4 and 5 are rejected,
                                        // while 0, 1 and any value above 5 pass.
                                        if (!(objEWayBillHeader.DocType != 2 && objEWayBillHeader.DocType != 3 && objEWayBillHeader.DocType != 4)
                                            || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 1)
                                    {
                                        // Sub type 1: document types 0, 1, 3, 4 and 5 are
                                        // rejected, so of 0 to 5 only 2 passes.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 3
                                            && objEWayBillHeader.DocType != 4)
                                            || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 4)
                                    {
                                        // Sub type 4: document types 0, 1, 2, 4 and 5 are
                                        // rejected, so of 0 to 5 only 3 passes.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 2
                                            && objEWayBillHeader.DocType != 4)
                                            || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 5)
                                    {
                                        // Sub type 5 follows the same rule as sub type 4, so of 0
                                        // to 5 only document type 3 passes.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 2
                                            && objEWayBillHeader.DocType != 4)
                                            || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 6)
                                    {
                                        // Sub type 6 accepts only document type 3.
                                        if (!(objEWayBillHeader.DocType == 3))
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 7)
                                    {
                                        // Sub type 7: document types 0, 1, 2 and 4 are rejected.
                                        // Types 3 and 5 pass and lead on to the sub supply
                                        // description check.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 2)
                                            || objEWayBillHeader.DocType == 4)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                        else
                                        {
                                            lstEWayBillFields = null;
                                            // For sub type 7 the description field must be mapped,
                                            // present in the header and not blank.
                                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "SubSupplyDescription").ToList();
                                            if (lstEWayBillFields.Count > 0)
                                            {
                                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "SubSupplyDescription").
                                                    ToList()[0].sColumn))
                                                {
                                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sColumn;
                                                    string sSubSupplyDescriptionFieldName = lstGSTFields.Where(x => x.sParameterName == "SubSupplyDescription").
                                                        ToList()[0].sFocusFieldName;
                                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                                    if (lstHeader.Count > 0)
                                                    {
                                                        objEWayBillHeader.sSubSupplyDescription = Convert.ToString(lstHeader[0].FieldValue);
                                                        if (!string.IsNullOrWhiteSpace(objEWayBillHeader.sSubSupplyDescription))
                                                        {
                                                            // The sub supply description is limited to 20
                                                            // characters, and must be present when sub type 7 is
                                                            // chosen.
                                                            if (objEWayBillHeader.sSubSupplyDescription.Length > 20)
                                                            {
                                                                arrListErrors.Add("Sub Supply Description (" + sSubSupplyDescriptionFieldName + ") length can not exceed 20.");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            arrListErrors.Add("Sub Supply Description (" + sSubSupplyDescriptionFieldName + ") is mandatory.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        sPinErrors += " Sub Supply Description (" + sSubSupplyDescriptionFieldName + ") field is not exist in header." + Environment.NewLine;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // An unmapped description field is both reported to
                                                // the user and logged.
                                                arrListErrors.Add("Sub Supply Description field is not mapped.");
                                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Sub Supply Description field not created/mapped.");
                                            }
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 8)
                                    {
                                        // Sub type 8 rejects only document types 4 and 5.
                                        if (objEWayBillHeader.DocType == 5 || objEWayBillHeader.DocType == 4)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 11)
                                    {
                                        // Sub type 11: document types 0, 1, 2, 4 and 5 are
                                        // rejected, so of 0 to 5 only 3 passes.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 2
                                            && objEWayBillHeader.DocType != 4) || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else
                                    {
                                        // For supply type 0, sub types 2, 3, 9, 10 and any value
                                        // not listed are reported.
                                        sProductErrors += " Sub Type selection is wrong." + Environment.NewLine;

                                    }
                                }
                                else if (objEWayBillHeader.SupplyType == 1)
                                {
                                    if (objEWayBillHeader.SubType == 0)
                                    {
                                        // Supply type 1 with sub type 0: document types 2, 3, 4
                                        // and 5 are rejected, while 0 and 1 pass.
                                        if (!(objEWayBillHeader.DocType != 2 && objEWayBillHeader.DocType != 3 && objEWayBillHeader.DocType != 4)
                                            || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 2)
                                    {
                                        // Sub type 2 uses the same rule: 0 and 1 pass, and 2 to 5
                                        // are rejected.
                                        if (!(objEWayBillHeader.DocType != 2 && objEWayBillHeader.DocType != 3 && objEWayBillHeader.DocType != 4)
                                            || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 3)
                                    {
                                        // Sub type 3 accepts only document type 3.
                                        if (!(objEWayBillHeader.DocType == 3))
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 4)
                                    {
                                        // Sub type 4: of document types 0 to 5, only 3 passes.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 2
                                            && objEWayBillHeader.DocType != 4)
                                            || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 5)
                                    {
                                        // Sub type 5: of document types 0 to 5, only 3 passes.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 2
                                            && objEWayBillHeader.DocType != 4)
                                            || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 7)
                                    {
                                        // Sub type 7 with supply type 1 follows the same rule as
                                        // with supply type 0. Types 3 and 5 pass, and the
                                        // description is then checked.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 2)
                                            || objEWayBillHeader.DocType == 4)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                        else
                                        {
                                            lstEWayBillFields = null;
                                            lstEWayBillFields = lstGSTFields.Where(x => x.sParameterName == "SubSupplyDescription").ToList();
                                            if (lstEWayBillFields.Count > 0)
                                            {
                                                if (!string.IsNullOrEmpty(lstGSTFields.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sColumn))
                                                {
                                                    string sColumn = lstGSTFields.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sColumn;
                                                    string sSubSupplyDescriptionFieldName = lstGSTFields.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sFocusFieldName;
                                                    List<DataStructs.Header> lstHeader = lstHeaderInfo.Where(x => x.sFieldName == sColumn).ToList();
                                                    if (lstHeader.Count > 0)
                                                    {
                                                        objEWayBillHeader.sSubSupplyDescription = Convert.ToString(lstHeader[0].FieldValue);
                                                        if (!string.IsNullOrWhiteSpace(objEWayBillHeader.sSubSupplyDescription))
                                                        {
                                                            if (objEWayBillHeader.sSubSupplyDescription.Length > 20)
                                                            {
                                                                arrListErrors.Add("Sub Supply Description (" + sSubSupplyDescriptionFieldName + ") length can not exceed 20.");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            arrListErrors.Add("Sub Supply Description (" + sSubSupplyDescriptionFieldName + ") is mandatory.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        sPinErrors += " Sub Supply Description (" + sSubSupplyDescriptionFieldName + ") field is not exist in header." + Environment.NewLine;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                arrListErrors.Add("Sub Supply Description field is not mapped.");
                                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Sub Supply Description field not created/mapped.");
                                            }
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 8)
                                    {
                                        // Sub type 8 with supply type 1 rejects document types 2,
                                        // 4 and 5.
                                        if (!(objEWayBillHeader.DocType != 2 && objEWayBillHeader.DocType != 4) || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 9)
                                    {
                                        // Sub type 9: of document types 0 to 5, only 3 passes.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 2
                                            && objEWayBillHeader.DocType != 4) || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 10)
                                    {
                                        // Sub type 10: document types 0, 1, 2 and 4 are rejected,
                                        // while 3 and 5 pass.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 2)
                                            || objEWayBillHeader.DocType == 4)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else if (objEWayBillHeader.SubType == 11)
                                    {
                                        // Sub type 11: of document types 0 to 5, only 3 passes, as
                                        // with supply type 0.
                                        if (!(objEWayBillHeader.DocType != 0 && objEWayBillHeader.DocType != 1 && objEWayBillHeader.DocType != 2
                                            && objEWayBillHeader.DocType != 4) || objEWayBillHeader.DocType == 5)
                                        {
                                            sProductErrors += " Doc Type selection is wrong." + Environment.NewLine;
                                        }
                                    }
                                    else
                                    {
                                        // For supply type 1, sub types 1, 6 and any value not
                                        // listed are reported. A supply type other than 0 or 1
                                        // skips the whole matrix.
                                        sProductErrors += " Sub Type selection is wrong." + Environment.NewLine;

                                    }
                                }


                                #endregion

                            }
                        }
                        #endregion
                        #region Multi Entity Validations
                        // Only a transport mode below 0 is reported here. 0 passes this check.
                        if (!(objEWayBillHeader.TransMode > -1))
                        {
                            sProductErrors += " Transport field value is mandatory." + Environment.NewLine;
                        }
                        #endregion
                        #region ValidateProducts
                        GSTRValidate objGSTRValidate = new GSTRValidate();


                        // A failed product lookup returns its error text instead of any validation
                        // messages.
                        if (lstProducts == null)
                        {
                            response = strError;
                            return response;
                        }
                        lstEWayBillBody.ForEach(x =>
                        {
                            x.sUnits = lstProducts.Where(y => y.iMasterId == Convert.ToInt32(x.sProduct)).ToList()[0].Units;
                            x.sHSN = lstProducts.Where(y => y.iMasterId == Convert.ToInt32(x.sProduct)).ToList()[0].HSN;
                        });
                        // Skipped when the preferences switch validations on. No product messages
                        // are added in that case.
                        if (!bEWBValidation)
                        {

                            // The product list is only revalidated when some product has no HSN or
                            // no unit. Duplicate products are merged first, so each message
                            // appears once.
                            List<ValidateProduct> lstNillHSNnUnits = (from x in lstProducts where string.IsNullOrEmpty(x.HSN) || string.IsNullOrEmpty(x.Units) select x).ToList();
                            if (lstNillHSNnUnits.Count() > 0)
                            {
                                if (lstProducts.Count > 0)
                                {
                                    // The grouped rows carry only the seven key properties.
                                    // iMasterId and any other property of the original rows are
                                    // left at their defaults in the list passed on.
                                    lstProducts = lstProducts.GroupBy(x => new { x.Name, x.HSN, x.ProductCode, x.Units, x.FUnits, x.ProdCategory, x.IsServc }).
                                        Select(y => new ValidateProduct
                                        {
                                            Name = y.Key.Name,
                                            HSN = y.Key.HSN,
                                            ProductCode = y.Key.ProductCode,
                                            Units = y.Key.Units,
                                            FUnits = y.Key.FUnits,
                                            ProdCategory = y.Key.ProdCategory,
                                            IsServc = y.Key.IsServc
                                        }).ToList();

                                    int iVType = 0;
                                    // Vouchers dated before this integer date are validated with
                                    // iVType 0 instead of the EWayBill validation type. The date
                                    // integer comes from objBLDate and is compared as stored.
                                    if (!(iVoucherDate < 132515841))
                                    {
                                        iVType = (int)GstnValidationType.EWayBill;
                                    }
                                    // The turnover comes from the preferences or, with a tag, from
                                    // the group lookup earlier. Any error text from the call goes
                                    // to tempResult.
                                    List<string> lstStringResult = objGSTRValidate.GSTRValidateProduct(lstProducts, ref tempResult, iVType, false, objPref.fAggregateTurnOverLFY, false, false, 0);
                                    if (lstStringResult != null)
                                    {
                                        if (lstStringResult.Count > 0)
                                        {
                                            // Duplicate messages are removed before they are
                                            // appended to arrListErrors.
                                            lstStringResult = lstStringResult.Distinct().ToList();
                                            foreach (string p in lstStringResult)
                                            {
                                                arrListErrors.Add(p);
                                            }
                                        }
                                    }
                                }
                            }

                        }



                        #endregion
                        #region Tax Rates Validations
                        List<EWayBillTaxes> lstPostedEWayBillTaxes = new List<EWayBillTaxes>();
                        // These are the allowed total GST rates in percent. IGST is checked
                        // directly against them and CGST+SGST is checked as a sum.
                        List<double> lstServicesTaxRates = new List<double> { 0.0d, 0.1d, 0.25d, 1, 1.5, 3, 5, 6, 7.5, 12, 18, 28 };
                        // Runs once per tax line. Each pass fills the matching body line and adds
                        // one posted tax row.
                        for (int i = 0; i < lstTaxesTemp.Count; i++)
                        {

                            decimal dCGSTperc, dCGSTAmt, dSGSTperc, dSGSTAmt, dlIGSTperc, dlIGSTAmt, CessperAmt,
                                dTaxable = 0, dITaxable = 0, CessAmount = 0;
                            // Each value is converted to decimal, so the rate arithmetic below
                            // works in decimal.
                            dCGSTperc = Convert.ToDecimal(lstTaxesTemp[i].CGST);
                            dCGSTAmt = Convert.ToDecimal(lstTaxesTemp[i].CGSTAmount);
                            dSGSTperc = Convert.ToDecimal(lstTaxesTemp[i].SGST);
                            dSGSTAmt = Convert.ToDecimal(lstTaxesTemp[i].SGSTAmount);
                            dlIGSTperc = Convert.ToDecimal(lstTaxesTemp[i].IGST);
                            dlIGSTAmt = Convert.ToDecimal(lstTaxesTemp[i].IGSTAmount);
                            CessAmount = Convert.ToDecimal(lstTaxesTemp[i].Cess);
                            CessperAmt = Convert.ToDecimal(lstTaxesTemp[i].CessAmount);
                            dTaxable = Convert.ToDecimal(lstTaxesTemp[i].TaxableValue);
                            dITaxable = Convert.ToDecimal(lstTaxesTemp[i].TaxableAmount);

                            if (dITaxable <= 0)
                            {
                                if (dlIGSTperc > 0)
                                {
                                    // Rebuilds the taxable value from the tax when the line
                                    // carries none, because taxable equals tax amount times 100
                                    // over rate. For example, IGST 18% with an amount of 180 gives
                                    // 100 / 18 * 180 = 1000. Lines with IGST rate 0 and no
                                    // CGST/SGST keep a taxable value of 0.
                                    dITaxable = (100 / dlIGSTperc) * dlIGSTAmt;
                                    // dTaxable follows the derived value, so the posted row below
                                    // carries it.
                                    dTaxable = dITaxable;
                                }
                                else if (dCGSTperc > 0 && dSGSTperc > 0)
                                {
                                    // Uses the combined intra-state rate. For example, CGST 9%
                                    // with 90 and SGST 9% with 90 gives 100 / 18 * 180 = 1000.
                                    // Both rates must be positive, otherwise the line is left
                                    // underived.
                                    dITaxable = (100 / (dCGSTperc + dSGSTperc)) * (dCGSTAmt + dSGSTAmt);
                                    dTaxable = dITaxable;
                                }
                            }

                            if (!bEWBValidation)
                            {
                                // For a taxpayer type of 8 or 14, any CGST or SGST on a line is
                                // reported, so only IGST passes. result1 comes from the
                                // preferences, or from the multi-entity tag when a tag is
                                // configured.
                                if (result1 == 8 || result1 == 14)
                                {
                                    if (dCGSTperc > 0 || dSGSTperc > 0)
                                    {
                                        sProductErrors += "Line No: " + (i + 1) + " allow IGST tax rate only for SEZ unit or SEZ Developer(Supplier)." + Environment.NewLine;

                                    }
                                }
                                // IGST takes precedence: when it is positive, the CGST and SGST
                                // rates are not compared. For example, IGST 18 passes and IGST 14
                                // fails.
                                if (dlIGSTperc > 0)
                                {

                                    if (!lstServicesTaxRates.Contains(Convert.ToDouble(dlIGSTperc)))
                                    {
                                        sProductErrors += "Line No: " + (i + 1) + " has invalid tax rate(s)." + Environment.NewLine;
                                    }
                                }
                                else if (dCGSTperc > 0 && dSGSTperc > 0)
                                {
                                    // For example, CGST 9 with SGST 6 is reported as different
                                    // rates. A line where one of them is 0 and IGST is 0 is not
                                    // checked at all.
                                    if (dCGSTperc != dSGSTperc)
                                    {
                                        sProductErrors += "Line No: " + (i + 1) + " has CGST and SGST are different tax rates." + Environment.NewLine;
                                    }
                                    else
                                    {
                                        // The list holds total rates, so CGST and SGST are added
                                        // before the lookup. For example, 9 + 9 = 18 is accepted,
                                        // while 7 + 7 = 14 is rejected. The decimal values are
                                        // converted to double first, because List<double>.Contains
                                        // compares exact doubles.
                                        if (!lstServicesTaxRates.Contains(Convert.ToDouble(dCGSTperc) + Convert.ToDouble(dSGSTperc)))
                                        {
                                            sProductErrors += "Line No: " + (i + 1) + " has invalid tax rate(s)." + Environment.NewLine;
                                        }
                                    }
                                }
                            }

                            // Indexes lstEWayBillBody by the tax-line position. This assumes
                            // lstTaxesTemp has one entry per element of sArrProducts, in the same
                            // order. A tax list longer than the product list throws, and the outer
                            // catch then returns an error text.
                            lstEWayBillBody[i].dCGSTRate = dCGSTperc;
                            lstEWayBillBody[i].dSGSTRate = dSGSTperc;
                            lstEWayBillBody[i].dIGSTRate = dlIGSTperc;
                            // Property names are crossed here. EWayBillTaxes.Cess holds the cess
                            // rate and CessAmount holds the amount, matching how they were read at
                            // the top of the loop.
                            lstEWayBillBody[i].dCessRate = CessAmount;

                            // The posted row keeps the rates and amounts, with the derived taxable
                            // value when one was computed. TaxableAmount becomes the gross line
                            // value. For example, taxable 1000 with IGST 180 and cess 0 gives
                            // 1180.
                            lstPostedEWayBillTaxes.Add(new EWayBillTaxes
                            {
                                CGST = dCGSTperc,
                                SGST = dSGSTperc,
                                IGST = dlIGSTperc,
                                Cess = CessAmount,
                                TaxableValue = dTaxable,
                                CGSTAmount = dCGSTAmt,
                                SGSTAmount = dSGSTAmt,
                                IGSTAmount = dlIGSTAmt,
                                CessAmount = CessperAmt,
                                TaxableAmount = (dTaxable + dCGSTAmt + dSGSTAmt + dlIGSTAmt + CessperAmt)
                            });
                        }
                        #endregion

                        // Collapses lines that share HSN, unit and all four rates into one,
                        // keeping the first of each group. The 250-line limit below is therefore
                        // counted on the distinct combinations, not on the raw voucher lines.
                        lstEWayBillBody = lstEWayBillBody.GroupBy(x => new { x.sHSN, x.sUnits, x.dCGSTRate, x.dSGSTRate, x.dIGSTRate, x.dCessRate }).Select(y => y.First()).ToList();

                        // A voucher with more than 250 distinct HSN/unit/rate combinations is
                        // rejected outright, and no other collected errors are returned.
                        if (lstEWayBillBody.Count() > 250)
                        {
                            result = "More than 250 lines are not allowed in E-Way bill.";
                            response = result;
                            return response;
                        }

                        // Errors are only assembled when at least one tax line was posted. With an
                        // empty lstTaxesTemp, every collected error is dropped and an empty string
                        // is returned.
                        if (lstPostedEWayBillTaxes.Count() > 0)
                        {
                            decimal dTotalTaxable = lstPostedEWayBillTaxes.Sum(x => x.TaxableAmount);
                            #region Result validations
                            // Error order in the result is fixed: per-item messages added to
                            // arrListErrors earlier come first, then all PIN and field-existence
                            // messages as one block, then all other messages as one block.
                            if (!string.IsNullOrEmpty(sPinErrors))
                            {
                                arrListErrors.Add(sPinErrors);
                            }
                            if (!string.IsNullOrEmpty(sProductErrors))
                            {
                                arrListErrors.Add(sProductErrors);
                            }
                            if (arrListErrors.Count > 0)
                            {
                                // Items are joined with no separator. The two accumulated blocks
                                // already end in newlines, while the arrListErrors items do not.
                                for (int i = 0; i < arrListErrors.Count; i++)
                                {
                                    result += arrListErrors[i];
                                }
                                // The joined text is logged before it is returned.
                                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : " + result);
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        response = "EWB not enabled";
                        return response;
                    }
                }
                // Also reached when iBook is not positive, so such a voucher returns an empty
                // string and none of the checks run.
                response = result;
            }
            catch (Exception ex)
            {
                // The exception text is logged and also put into the returned text, so the result
                // is never empty after an exception.
                FConvert.LogFile("Focus8GSTWEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : " + ex.Message);
                response = string.IsNullOrEmpty(result) ? "E-Way Bill validation could not be completed. " + ex.Message : result;
            }
            return response;
        }
    }
}
