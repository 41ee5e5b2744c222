/*
 * Decides whether a sales or purchase voucher may be saved by checking the data an e-way bill
 * would need, all inside one method of the partial class ClsDradeVel. The method reads setup,
 * preferences, products, accounts, tag masters and field mappings through the class-level
 * objBLPref, objBLGen, objBLDate and objBE objects. Every lookup reports problems through the
 * shared sError field, which is why sError is cleared before some calls. Control runs in a fixed
 * order: first the early exits for future dates, missing setup, service-only items and edits of a
 * pending e-way bill; then the company or multi-entity tag GSTIN, turnover and PIN checks; then,
 * only when the portal or tag flags are on, the delivery PIN sources, mapped header fields,
 * addresses, supply and doc types, products and line tax rates. Field problems are buffered and
 * shown together at the end, while setup and credential problems return at once, and the
 * class-level EwbPopupData flag is cleared when no transport mode is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System.Windows;
using Focus.GSTN.API.Models.EWayBill;
using Application = System.Windows.Application;
using MessageBox = FControls.FMessageBox;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using IDName = Focus.Common.DataStructs.IdNamePair;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Runs before a sales or purchase voucher is saved. Returns false to block the save and
        /// true to let it go ahead. Most problems are collected into sEWBErrorsMandFields,
        /// sEWBErrorsIsValidFields and lstErrorLines and shown together in one message at the end.
        /// Configuration and credential failures show their own message and return at once. Any
        /// exception is shown and logged, and the save is blocked.
        /// </summary>
        public bool IsValidEWayBillEntry(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // Everything from here to the final return shares one handler. Exceptions from the
            // business-layer calls end in the catch, and so do Convert.ToInt32 on header tags,
            // Convert.ToDecimal on body cells and [0] indexing on an empty filtered list. The
            // catch shows the message, writes the log line and returns false. Any new read added
            // below gets the same outcome for bad input unless it is guarded where it is made.
            try
            {
                // A voucher with no body rows skips every check and falls through to the final
                // return true.
                if (objTrans.BodyData != null && objTrans.BodyData.Length > 0)
                {
                    // Filled only at the very end by joining lstErrorLines in order. No early
                    // return reads it, so it is still empty on every path that leaves before the
                    // final report.
                    string sValidateErrorMessage = string.Empty;
                    // Holds messages that have no trailing newline of their own. The two string
                    // buffers below carry one Environment.NewLine per entry.
                    List<string> lstErrorLines = new List<string>();

                    // Collects missing-value and wrong-value messages: tag and preference data,
                    // transport rules, address fields, PIN-to-state mismatches for ship-to and
                    // dispatch, the doc type matrix and line tax errors. At the end it becomes a
                    // single item of lstErrorLines, placed after sEWBErrorsIsValidFields, so its
                    // lines appear second in the shown message.
                    string sEWBErrorsMandFields = string.Empty;
                    // Collects messages about mapped fields that cannot be found among the voucher
                    // header values, plus the PIN length and delivery PIN-to-state messages. At
                    // the end it goes into lstErrorLines ahead of sEWBErrorsMandFields.
                    // Supply-type and product messages already in lstErrorLines still come before
                    // both.
                    string sEWBErrorsIsValidFields = string.Empty;

                    // Starts false. It is set from the company e-way bill setup when bShowcontent
                    // and the voucher trigger are both on, then replaced outright by a
                    // multi-entity tag's ShowContent when a tag row is found. When it is false and
                    // bIsValidationTags is true, the eTransType value becomes mandatory.
                    bool bEWBValidationFrmAPI = false;
                    // Starts false. Company send type 1 sets it. A tag's SendSMS value then
                    // replaces that decision: 1 sets it and also makes the tag's Mobile value
                    // mandatory, and any other value clears it.
                    bool bIsValidationTags = false;
                    // Starts false and copies objPref.bValidations only when preferences load and
                    // iCDId is above 0. While it is false, the validation block runs three extra
                    // steps: the product validator, matching of the fixed captions CGST, SGST,
                    // IGST, Cess and Taxable Value, and the per-line tax rate checks. When it is
                    // true, all three are skipped.
                    bool bValidations = false;
                    // Business type used to choose PIN and address rules. It starts from the
                    // account row. It can then be replaced by the only section mapped to the
                    // voucher type and, for voucher types outside the sales and note group, by the
                    // BusinessTypes header field. Later code compares it with EXP, IMP, CN-Sales
                    // and DN-Sales.
                    string sBusinessType = string.Empty;
                    // Mapping rows that link each e-way bill parameter name (sParameterName) to a
                    // voucher column (sColumn) and to a caption used in messages
                    // (sFocusFieldName). Each header value read in the validation block starts by
                    // looking up its parameter here. A parameter with no row is only logged.
                    List<GSTFieldsMapping> lstFieldsMapping = new List<GSTFieldsMapping>();

                    // Working record for values read from tags, preferences and the voucher
                    // header, such as PINs, states, transport fields and the supply, sub and doc
                    // types. Later checks compare the fields stored here. The method returns only
                    // a bool, so nothing in this record leaves the call.
                    EWayBillHeader objEWayBillData = new EWayBillHeader();
                    // Copied from preferences only when iCDId is above 0, and 0 otherwise. It
                    // selects the delivery PIN source: FROMADDRESSTAG reads a shipping address tag
                    // master, FROMVOUCHER reads voucher header fields, and any other value uses
                    // the party account.
                    int iShippingDetails = 0;
                    // -1 means the preferences were never read. The shipping-address tag branches
                    // only act when this is above 0.
                    int iCompiShipAddrSeparateMaster = -1;

                    // Set by any of the four supply-direction checks near the end. Once it is
                    // true, the sub type and doc type matrix is skipped entirely, so only the
                    // direction message is shown for the types.
                    bool bIsSupplyTypeValidate = false;
                    // GSTR1 for the sales group, GSTR2 for the purchase group, or empty. It is
                    // passed to the nature-of-document lookup and gates the SEZ unit and deemed
                    // export direction checks.
                    string sReturnType = string.Empty;
                    // Nature of document for this voucher type and return type. It is only used in
                    // the supply-direction checks, where it is compared with ApplicableSez.SEZUNIT
                    // and ApplicableSez.DEEMEDEXPORT.
                    int iNOD = 0;
                    // State name paired with the delivery PIN. Depending on the source, it is the
                    // account's state, a state name read back through a ref argument, or a name
                    // turned from a state master id. While it is empty, the delivery PIN is never
                    // checked against a state and no export state code is set.
                    string sEWBPayStateName = string.Empty;
                    // Name of the company preference state. It is filled only when no multi-entity
                    // tag is configured, and only then is the preference PIN compared with a state
                    // near the end of the delivery PIN checks.
                    string sPrefStateName = string.Empty;

                    // One entry per body row that has Sales data, in row order. Each entry holds
                    // the product id, units, HSN and the four tax rates. After the rates are
                    // filled, entries with the same HSN, units and rates are merged, and the
                    // merged count is held to 250.
                    List<EWayBillBody> lstEWayBill = new List<EWayBillBody>();
                    // Product master data for the sales rows. It decides the service-only exit,
                    // supplies units and HSN for each line, and after merging is passed to the
                    // product validator. Once the validation block runs, a null or empty list
                    // stops the save with Select Item.
                    List<ValidateProduct> lstValProduct = new List<ValidateProduct>();

                    // Book and the tag values read later come from the first body row only, so the
                    // first row must carry the party account and tags.
                    int iBookId = objTrans.BodyData[0].Book;
                    // Header id of this voucher. It is used only to read the voucher's
                    // BusinessTypes header field.
                    int iHeaderId = objTrans.Header.HeaderId;
                    // Voucher type id. Almost every later lookup is keyed on it: the voucher
                    // groups, nature of document, the e-invoice record, field mappings, field ids
                    // and section rows.
                    int iVoucherType = objTrans.Header.VoucherType;
                    // Integer-encoded document date, in the same encoding that DateToInt gives. It
                    // is compared with today, compared with transport dates through
                    // objTrans.Header.Date, and compared with a fixed threshold that sets the SAC
                    // length for the product validator.
                    int iDocumentDate = objTrans.Header.Date;

                    // Empty preferences, used only for the first iTypeofTaxpayers value. It is
                    // replaced by the loaded preferences once the service-only and edit exits have
                    // been passed.
                    GSTPreferences objPref = new GSTPreferences();
                    // Year id, used only to load preferences for the company and year.
                    int iYearId = GetiYearID.iYearID;
                    // Company id from the application properties. A missing property reads back as
                    // null, which Convert.ToInt32 turns into 0, so every company-keyed lookup
                    // would then run for company 0.
                    int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                    // This starts from a fresh GSTPreferences. It is replaced further down by the
                    // loaded preferences, and then by the multi-entity tag's taxpayer type when a
                    // tag is configured.
                    int iTypeofTaxpayers = objPref.iTypeofTaxPayer;

                    GSTEWayBill objEWayBill = new GSTEWayBill();
                    // Company e-way bill setup. Besides the gate flags read just below, later
                    // steps use its iExpImpPointPIN and iSendMsgType. A tag with its own online
                    // credentials writes UserName, Password or iSendMsgType onto this same object
                    // for the rest of the call. Problems from the lookup come back through the
                    // shared sError field.
                    objEWayBill = objBLPref.GetEWayBill(iCompId, ref sError);

                    // DateToInt encodes dates as comparable integers. The document date and the
                    // transport dates are compared in the same encoding, so a date from tomorrow
                    // is rejected here before anything else runs.
                    int iProcessDate = objBLDate.DateToInt(DateTime.Now);
                    // The date check runs before the setup flags are looked at, so it blocks a
                    // future-dated voucher even when e-way bill validation is not set up. Equal
                    // values, meaning today, pass.
                    if (iDocumentDate > iProcessDate)
                    {
                        MessageBox.Show("The Document Date should be less than or equal to current date", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }

                    // Returns true, so the save is allowed, when there is no e-way bill setup, the
                    // setup id is 0, or the voucher trigger is off. Validation only runs when
                    // e-way bill generation is configured to fire from vouchers.
                    if (objEWayBill != null)
                    {
                        if (objEWayBill.iEWId > 0)
                        {
                            if (objEWayBill.bVoucherTrigger == false)
                            {
                                return true;
                            }

                            // bEWBValidationFrmAPI and bIsValidationTags decide whether the whole
                            // field validation block further down runs. A multi-entity tag can
                            // override both.
                            if (objEWayBill.bShowcontent && objEWayBill.bVoucherTrigger)
                            {
                                bEWBValidationFrmAPI = true;
                            }

                            // Send type 1 turns on tag validation here. Send type 2 is not handled
                            // at this point; it matters only later, where a tag's online
                            // credentials are checked.
                            if (objEWayBill.iSendMsgType == 1)
                            {
                                bIsValidationTags = true;
                            }
                        }
                        else
                        {
                            // A setup record with id 0 or less counts as no setup, and the voucher
                            // passes without further checks.
                            return true;
                        }
                    }
                    else
                    {
                        // If reading the setup failed, the error is shown but the save still goes
                        // ahead.
                        if (!string.IsNullOrEmpty(sError))
                        {
                            MessageBox.Show(sError, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                        return true;
                    }

                    // Product ids of the sales rows, with duplicates kept. Example: rows for
                    // products 12, 12 and 40 give the comma list "12,12,40" below.
                    List<int> lstProductIds = new List<int>();
                    // Only body rows with Sales data count as item lines. lstEWayBill gets one
                    // entry per such row, with the product id kept as a string so it can be joined
                    // to product data later.
                    for (int i = 0; i < objTrans.BodyData.Length; i++)
                    {
                        if (objTrans.BodyData[i].Sales != null)
                        {
                            lstProductIds.Add(objTrans.BodyData[i].Sales.Product);
                            lstEWayBill.Add(new EWayBillBody { sProduct = objTrans.BodyData[i].Sales.Product.ToString() });
                        }
                    }

                    // With no sales rows, the lookup is skipped and lstValProduct stays empty. The
                    // service test then cannot return early. If the validation block runs, the
                    // empty list stops the save with Select Item.
                    if (lstProductIds.Count > 0)
                    {
                        string sProductIds = string.Join(",", lstProductIds);
                        if (!string.IsNullOrEmpty(sProductIds))
                        {
                            // The rows returned here drive three later steps: the service-only
                            // exit just below, the unit and HSN lookup for each line, and the
                            // product validator. A null result is kept as null and is caught by
                            // the Select Item check.
                            lstValProduct = objBLGen.GetProductData(sProductIds, ref sError);

                            if (lstValProduct != null && lstValProduct.Count > 0)
                            {
                                // If at least one product is a service ("Y") and none is goods
                                // ("N"), no e-way bill is needed and the voucher passes. A mix of
                                // goods and services is still validated. Values other than "Y" and
                                // "N" are ignored by this test.
                                if (lstValProduct.Where(x => x.IsServc == "Y").Count() > 0 && !(lstValProduct.Where(x => x.IsServc == "N").Count() > 0))
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    // Base voucher type codes passed as a comma list. A voucher type in the first
                    // group is treated as GSTR1 and one in the second as GSTR2. The sales group is
                    // tested first, so a type that falls in both groups is treated as GSTR1.
                    List<IDName> lstBaseSalesVouchers = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,7424,1792,3840,4096,4608,4864,2048", ref sError);
                    // Purchase group codes for GSTR2. They are used only in the else branch of the
                    // test below.
                    List<IDName> lstBasePurchaseVouchers = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192,3840,4096", ref sError);
                    // Credit and debit note voucher types. They are used later to check that the
                    // supply direction matches the note.
                    List<IDName> lstCRedit = objBLGen.GetVTypesByBaseVType("1792", ref sError);
                    List<IDName> lstDebit = objBLGen.GetVTypesByBaseVType("6400", ref sError);

                    if (lstBaseSalesVouchers.Where(x => x.ID == iVoucherType).Count() > 0)
                    {
                        sReturnType = "GSTR1";
                    }
                    else if (lstBasePurchaseVouchers.Where(x => x.ID == iVoucherType).Count() > 0)
                    {
                        sReturnType = "GSTR2";
                    }

                    // With sReturnType still empty (the voucher type is in neither group), this is
                    // called with an empty return type.
                    iNOD = objBLGen.GetNatureOfDocumentByVtype(iVoucherType, sReturnType, ref sError);

                    // Document number of the voucher. It keys the e-invoice record lookup for
                    // edits and is also set as sVoucherNo on the GSTIN status request.
                    string sEWBTaxPrefDocNo = objTrans.Header.DocNo;

                    // When an existing, non-suspended voucher is edited and its e-invoice record
                    // shows a pending e-way bill from a GENERATE run, the user is only asked
                    // whether to continue. Every path inside this branch returns, so none of the
                    // field validation below runs for such edits.
                    if (objTrans.Header.Flags.Editing)
                    {
                        // Suspended vouchers, like new ones, skip the e-invoice prompts and go
                        // straight on to the checks below.
                        if (!objTrans.Header.Flags.Suspended)
                        {
                            #region "Check IRN Generated only"
                            BLEInvoice objBLEInvocie = new BLEInvoice();
                            // The lookup is keyed on company, voucher type and document number. An
                            // iId of 0 or less means there is no e-invoice record, and the edit
                            // goes on into the normal checks.
                            GenEInvoiceData objGenEInvoceData = objBLEInvocie.GetGenEInvoiceData(iCompId, iVoucherType, sEWBTaxPrefDocNo, ref sError);

                            if (objGenEInvoceData.iId > 0)
                            {
                                // Only a record created by GENERATE whose e-way bill is still
                                // EWBPENDING triggers the prompts and the early returns. A record
                                // with any other status or generation type leaves this branch, and
                                // the edit goes through the normal checks.
                                if (objGenEInvoceData.iEWayBillStatus == (int)EInvoiceEWayBillStatus.EWBPENDING
                                    && objGenEInvoceData.iGenType == (int)EInvoiceGenType.GENERATE)
                                {
                                    if (!string.IsNullOrWhiteSpace(objGenEInvoceData.sEWayBillGenDt))
                                    {
                                        // Parsed with the class-level cultureinfo, so the stored
                                        // date string must match that culture's format.
                                        DateTime dtGenEWB = DateTime.Parse(objGenEInvoceData.sEWayBillGenDt, cultureinfo);

                                        DateTime dtNow = System.DateTime.Now;
                                        // Rebuilds "now" as "yyyy-MM-dd HH:mm:ss" text and parses
                                        // it back. This drops the sub-second part so the
                                        // difference is taken at whole-second precision.
                                        // Convert.ToDateTime uses the current culture for this
                                        // parse.
                                        string sNowDate = dtNow.Year + "-" + (dtNow.Month.ToString().Length == 1 ? "0" + dtNow.Month : dtNow.Month.ToString()) + "-" + (dtNow.Day.ToString().Length == 1 ? "0" + dtNow.Day : dtNow.Day.ToString());
                                        // Month and day were padded above, so the date text is
                                        // always yyyy-MM-dd: month 3 becomes "03" and day 15 stays
                                        // "15". HH gives a 24-hour clock, so two in the afternoon
                                        // is "14".
                                        string sNowTime = dtNow.ToString("HH:mm:ss");
                                        DateTime dtNowDatetime = Convert.ToDateTime(sNowDate + " " + sNowTime);

                                        //24 Hours
                                        TimeSpan varDate = dtNowDatetime - dtGenEWB;
                                        // Days counts only whole days, so iHours is above 0 once
                                        // at least 24 hours have passed. Example: 23 h 59 min
                                        // gives 0 and 24 h 1 min gives 1. The variable holds days
                                        // despite its name.
                                        int iHours = varDate.Days;

                                        if (iHours > 0)
                                        {
                                            string sIsValidMsg = "e-Way Bill was generated before 24 hours. Do you want to continue in Focus?";
                                            FDtlsMessgebox objMsgBox = new FDtlsMessgebox();
                                            objMsgBox.AddOption("Yes", "It will continue");
                                            objMsgBox.AddOption("No", "Return to Focus");
                                            objMsgBox.Show("DradeVel", sIsValidMsg, " Else Select No", false, true);

                                            // SelectedOption counts from the first added option
                                            // ("Yes"). Any other choice, or a higher value,
                                            // returns false and keeps the user in the voucher.
                                            if (objMsgBox.SelectedOption > 0)
                                            {
                                                return false;
                                            }

                                            // After the 24-hour prompt the method returns without
                                            // showing the cancellation prompt below.
                                            return true;
                                        }
                                        // Reached only when less than one whole day has passed
                                        // since generation, or when the generation time is in the
                                        // future.
                                        FDtlsMessgebox objMsgBox1 = new FDtlsMessgebox();
                                        objMsgBox1.AddOption("Yes", "It will continue");
                                        objMsgBox1.AddOption("No", "Return to Focus");
                                        // Shown when the e-way bill is less than 24 hours old:
                                        // editing goes on to cancel it on the portal.
                                        objMsgBox1.Show("DradeVel", "e-Way Bill will be cancelled on e-Way Bill Portal. Do you want to continue in Focus?", " Else Select No", false, true);

                                        // Yes is option 0, so choosing it skips this return and
                                        // falls through to return true, which lets the edit
                                        // continue.
                                        if (objMsgBox1.SelectedOption > 0)
                                        {
                                            return false;
                                        }
                                    }

                                    // Also reached when no generation date is stored. The edit is
                                    // then allowed with no prompt.
                                    return true;
                                }
                            }
                            #endregion
                        }
                    }

                    // Set when the voucher type is in the export sales group. When the export or
                    // import point PIN tag does not apply, it makes the delivery PIN and state
                    // come from the party account, with the vendor message.
                    bool bIsExptSales = false;

                    #region "Exp Sales"
                    // Voucher types treated as export sales. Such vouchers take the pay-PIN from
                    // the vendor account further down.
                    List<IDName> lstBaseSalesExpVouchers = objBLGen.GetVTypesByBaseVType("2560,1280,768,2304,7936,8192", ref sError);

                    // A null list leaves bIsExptSales false, so the voucher then follows the
                    // shipping-details rules for its delivery PIN.
                    if (lstBaseSalesExpVouchers != null)
                    {
                        if (lstBaseSalesExpVouchers.Where(x => x.ID == iVoucherType).Count() > 0)
                        {
                            bIsExptSales = true;
                        }
                    }
                    #endregion

                    // Set only when preferences take e-way bill values from e-invoice and the
                    // voucher type passes the checks below. While it is true, the BILLING, EXPORT,
                    // SHIPPING and DISPATCH rows of lstSection decide which fields supply the
                    // account PIN and state, the delivery PIN and state, and the ship-to and
                    // dispatch-from addresses.
                    bool bEWBValFromEINV = false;
                    // Section rows for billing, dispatch, shipping and export, filled only when
                    // bEWBValFromEINV is set. Each row pairs an e-invoice column name in
                    // sEInvoiceColumn, such as Pin, State, Stcd or Loc, with a voucher column
                    // (sColumn), a master column (sMasterColumn) and a caption (sFocusFieldName).
                    List<EInvoiceMapping> lstSection = new List<EInvoiceMapping>();

                    // Reloads preferences for the company and year. This replaces the empty object
                    // created earlier. If it returns null, the whole tag, PIN and state section
                    // below is skipped.
                    objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                    // A null result skips this whole section. In that case bValidations stays
                    // false, iShippingDetails stays 0, no preference or tag PIN is read and no PIN
                    // check is made. iTypeofTaxpayers then keeps the value from the empty
                    // preferences object.
                    if (objPref != null)
                    {
                        // Preference value of the taxpayer type. A configured tag replaces it near
                        // the end of the tag branch. Whatever value is left decides the SEZ
                        // IGST-only rule in the line tax loop.
                        iTypeofTaxpayers = objPref.iTypeofTaxPayer;
                        // Display name of the multi-entity tag master, filled only when a tag is
                        // configured. Tag messages use it, while the same messages name
                        // Preferences when no tag is configured.
                        string sTagName = string.Empty;

                        // Everything from here up to the PIN checks depends on iCDId being above
                        // 0. With 0 or below, only a log line is written, and PrefPIN is not
                        // filled from preferences or a tag. The PIN checks after this branch still
                        // run on whatever PrefPIN holds.
                        if (objPref.iCDId > 0)
                        {
                            // Address fields are then read from the e-invoice section mapping
                            // instead of the plain e-way bill mapping. This applies only when the
                            // voucher type is mapped for e-invoice and is not IRSA or a purchase
                            // credit or debit note.
                            if (objPref.bEWBValuesFromEINV)
                            {
                                BLEInvoice objBLEInvoice = new BLEInvoice();
                                // Each step narrows the match. The voucher type must be in the
                                // e-invoice mapping list, then in the e-invoice voucher list.
                                // Failing any step leaves bEWBValFromEINV false and keeps the
                                // plain e-way bill mapping in use.
                                List<EInvoice> lstEInvMapping = objBLPref.GetEInvoiceMappingDetails(iCompId, ref sError);

                                if (lstEInvMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                {
                                    List<VoucherMapping> lstVoucherMapping = objBLEInvoice.GetEInvoiceVouchers(iCompId, ref sError);

                                    if (lstVoucherMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                    {
                                        // Only the first voucher mapping for this type is tested
                                        // for IRSA and the purchase note sections. Further rows
                                        // for the same type are ignored.
                                        VoucherMapping objVoucherMapping = lstVoucherMapping.Where(x => x.iVoucherType == iVoucherType).ToList()[0];

                                        if (objVoucherMapping.iVType != (int)EInvVoucherType.IRSA &&
                                            objVoucherMapping.sSectionName != "CN-Purchase" &&
                                            objVoucherMapping.sSectionName != "DN-Purchase")
                                        {
                                            bEWBValFromEINV = true;

                                            // Limits the section rows to billing, dispatch,
                                            // shipping and export. Example result: "AND (iBDSIPRE
                                            // IN (1,2,3,4))" if those enum values were 1 to 4.
                                            string sWhere = "AND (iBDSIPRE IN ("
                                                          + (int)BDSIPRE.BILLING + ","
                                                          + (int)BDSIPRE.DISPATCH + ","
                                                          + (int)BDSIPRE.SHIPPING + ","
                                                          + (int)BDSIPRE.EXPORT + "))";

                                            // Section rows for this voucher type, limited by the
                                            // filter built above. They are read only while
                                            // bEWBValFromEINV is true.
                                            lstSection = objBLEInvoice.GetEInvoiceSectionDetails(iCompId, iVoucherType, sWhere, ref sError);
                                        }
                                    }
                                }
                            }

                            // Only a true value turns bValidations on, and nothing later sets it
                            // back. The product and rate checks are then skipped for the rest of
                            // the call.
                            if (objPref.bValidations == true)
                            {
                                bValidations = true;
                            }

                            iShippingDetails = objPref.iShippingDetails;

                            // Shipping address tag master id from preferences. It replaces -1
                            // here, so once preferences with iCDId above 0 are read, the
                            // address-tag branches can act when this id is above 0.
                            iCompiShipAddrSeparateMaster = objPref.iShipAddIsASeperateMaster;

                            // A multi-entity tag is configured. GSTIN, PIN, state, turnover and
                            // SMS settings then come from the tag master chosen on the voucher,
                            // not from company preferences.
                            if (objPref.iTag > 0)
                            {
                                // Tag master id chosen on the first row's FA tag. A value of 0 or
                                // less means no tag was picked, and the else branch below then
                                // blocks the save without looking at the table name.
                                int iTempTagBook = objTrans.BodyData[0].FATag;

                                // Table name of the configured tag master; a failed lookup writes
                                // its message into sError. An empty name shows that error and
                                // skips the tag data, but validation goes on with the company
                                // flags.
                                string sTableName = objBLGen.GetMasterTableName(iCompId, objPref.iTag, ref sError);

                                // Keeps the text after the last underscore as the display name.
                                // Example: "a_b_Branch" gives "Branch". With no underscore,
                                // LastIndexOf gives -1 and the whole name is kept.
                                sTagName = sTableName.Substring(sTableName.LastIndexOf("_") + 1);

                                if (iTempTagBook > 0)
                                {
                                    if (!string.IsNullOrEmpty(sTableName))
                                    {

                                        ValidateMultiEntityTag objItem = new ValidateMultiEntityTag();
                                        // Tag row supplying ShowContent, SendSMS, Mobile, PIN,
                                        // iState and GSTIN. A null result skips all tag checks and
                                        // leaves PrefPIN unset for the PIN checks below.
                                        objItem = objBLGen.GetEWayBillMultiEntityTagData(iTempTagBook, sTableName, ref sError);

                                        if (objItem != null)
                                        {
                                            // The tag's own ShowContent and SendSMS settings
                                            // replace the flags taken from the company e-way bill
                                            // setup.
                                            if (objItem.ShowContent)
                                            {
                                                bEWBValidationFrmAPI = true;
                                            }
                                            else
                                            {
                                                bEWBValidationFrmAPI = false;
                                            }

                                            if (objItem.SendSMS == 1)
                                            {
                                                bIsValidationTags = true;

                                                if (string.IsNullOrEmpty(objItem.Mobile))
                                                {
                                                    // Added only when SendSMS is 1. With SMS off, an
                                                    // empty mobile number is accepted.
                                                    sEWBErrorsMandFields += " Multi Enity Tag (" + sTagName + ") Mobile field value is mandatory." + Environment.NewLine;
                                                }
                                            }
                                            else
                                            {
                                                bIsValidationTags = false;
                                            }

                                            // Spaces are stripped so "560 001" is validated as
                                            // "560001".
                                            objEWayBillData.PrefPIN = string.IsNullOrWhiteSpace(Convert.ToString(objItem.PIN)) ? "" : Convert.ToString(objItem.PIN).Replace(" ", "");
                                            // State id from the tag. It is checked after the GSTIN
                                            // block, where 0 or less adds the State is mandatory
                                            // message.
                                            objEWayBillData.iState = objItem.iState;

                                            // GSTIN set on the tag row itself. When it is empty,
                                            // the GSTIN of the tag's group is used for all the
                                            // checks that follow.
                                            string sGSTIN = objItem.GSTIN;
                                            if (string.IsNullOrEmpty(sGSTIN))
                                            {
                                                bool bIsGroup = false;
                                                decimal dAggregateTurnOverLFY = 0, dAggregateTurnOverAprJun = 0;
                                                // No GSTIN on the tag itself: the GSTIN and
                                                // last-year turnover are taken from the tag's group.
                                                sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iTempTagBook, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);

                                                // Overwrites the preference turnover with the group
                                                // figure. This is also the value the product
                                                // validator receives later.
                                                objPref.fAggregateTurnOverLFY = dAggregateTurnOverLFY;
                                            }
                                            else
                                            {
                                                decimal dAggregateTurnOverLFY = 0, dAggregateTurnOverAprJun = 0;
                                                string sTaxpayerType = string.Empty;
                                                int iTypeofTaxpayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(iCompId, objPref.iTag, iTempTagBook, ref sTaxpayerType, ref sError, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun);

                                                // Same field as in the group branch, so the turnover
                                                // check below works the same way for both sources.
                                                objPref.fAggregateTurnOverLFY = dAggregateTurnOverLFY;
                                            }

                                            // The last-year aggregate turnover comes from the tag
                                            // or its group. A zero or negative value is reported
                                            // as missing.
                                            if (objPref.fAggregateTurnOverLFY <= decimal.Zero)
                                            {
                                                sEWBErrorsMandFields += "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory in " + sTagName + "." + Environment.NewLine;
                                            }

                                            // GSTIN rules in order: an empty value is mandatory, a
                                            // value objBE.IsValidGSTIN rejects is not valid, and
                                            // only a valid GSTIN gets its credentials read and
                                            // becomes PrefGSTIN.
                                            if (string.IsNullOrEmpty(sGSTIN))
                                            {
                                                sEWBErrorsMandFields += " GSTIN is mandatory in " + sTagName + "." + Environment.NewLine;
                                            }
                                            else if (!objBE.IsValidGSTIN(sGSTIN))
                                            {
                                                sEWBErrorsMandFields += " GSTIN is not valid in " + sTagName + "." + Environment.NewLine;
                                            }
                                            else
                                            {
                                                #region "Get EWayBill Credantials"

                                                string sUnregisterBusState = string.Empty;
                                                // Credentials for the tag or its group. A null
                                                // result leaves the company user name, password and
                                                // send type unchanged.
                                                GSTEWayBill objTagEB = objBLGen.GetEWayBillTagCredentials(iCompId, objPref.iTag, iTempTagBook, ref sUnregisterBusState);
                                                if (objTagEB != null)
                                                {
                                                    // Send type 2 with tag-wise online e-way bill turned
                                                    // on needs the tag's user name and password. A
                                                    // missing credential stops the save at once. With
                                                    // tag-wise online turned off, the send type drops to
                                                    // manual for this run.
                                                    if (objEWayBill.iSendMsgType == 2)
                                                    {
                                                        if (objTagEB.bOnlineEwaybill_Tagwise == true)
                                                        {
                                                            if (string.IsNullOrEmpty(objTagEB.UserName) || string.IsNullOrEmpty(objTagEB.Password))
                                                            {
                                                                MessageBox.Show("Provide E-Way Bill Online credentials for either selected " + sTagName + " master or group.", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                                                                return false;
                                                            }

                                                            // Overwrites the company credentials on objEWayBill
                                                            // with the tag's, so the rest of this call sees the
                                                            // tag's user name and password.
                                                            objEWayBill.UserName = objTagEB.UserName;
                                                            objEWayBill.Password = objTagEB.Password;
                                                        }
                                                        else
                                                        {
                                                            objEWayBill.iSendMsgType = (int)EWBSendMsgType.MANUAL;
                                                        }
                                                    }
                                                }

                                                #endregion

                                                // Stored only for a valid GSTIN. An empty or
                                                // rejected GSTIN leaves PrefGSTIN unset.
                                                objEWayBillData.PrefGSTIN = sGSTIN;
                                            }

                                            // A state of 0 or below is reported whatever the GSTIN
                                            // outcome, so one tag can produce the turnover, GSTIN
                                            // and state messages together.
                                            if (Convert.ToInt32(objEWayBillData.iState) <= 0)
                                            {
                                                sEWBErrorsMandFields += " State is mandatory in " + sTagName + "." + Environment.NewLine;
                                            }

                                            // Cleared so an error left by the credential lookup is
                                            // not carried into the next call.
                                            sError = string.Empty;
                                            // Taxpayer type of the tag. It replaces the preference
                                            // value and is what the SEZ IGST-only rule in the line
                                            // tax loop tests.
                                            iTypeofTaxpayers = objBLGen.GetMultiEnityTagTypeOfTaxpayer(iCompId, objPref.iTag, iTempTagBook, ref sError);
                                        }
                                    }
                                    else
                                    {
                                        // The table name for the tag could not be read. The error
                                        // is shown, but validation goes on.
                                        MessageBox.Show(sError, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    // A multi-entity tag is configured but none is selected on the
                                    // voucher, so the save is blocked.
                                    MessageBox.Show(" Multi Enity Tag (" + sTagName + ") is not defined.", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return false;
                                }

                            }
                            else
                            {
                                // With no multi-entity tag, the company preference PIN and state
                                // are used. sPrefStateName is only filled here, so the preference
                                // PIN-to-state check near the end runs only in this case.
                                objEWayBillData.PrefPIN = objPref.sPIN;
                                // The preference state code is turned into a number before the
                                // TIN-to-name lookup; for example, "12" becomes 12. A code that is
                                // not numeric makes Convert.ToInt32 throw, and the catch blocks
                                // the save.
                                sPrefStateName = objBLGen.GetStatenamefromTIN(Convert.ToInt32(objPref.sStateCode));
                            }
                        }
                        else
                        {
                            // Failing to read preferences is only logged. The voucher still goes
                            // on to the checks below.
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry - GetPreferencesDetails : " + sError);
                        }

                        long liPrefPIN = 0;
                        // PIN rules: the value must parse as a positive number and be exactly 6
                        // characters long. Example: "56001" gives the between-100000-and-999999
                        // message, "5600011" gives the length message, and "abc" or "" is reported
                        // as missing.
                        if (long.TryParse(Convert.ToString(objEWayBillData.PrefPIN), out liPrefPIN))
                        {
                            if (liPrefPIN <= 0)
                            {
                                if (objPref.iTag > 0)
                                {
                                    sEWBErrorsMandFields += " PIN is mandatory in " + sTagName + "." + Environment.NewLine;
                                }
                                else
                                {
                                    sEWBErrorsMandFields += " PIN is mandatory in Preferences." + Environment.NewLine;
                                }
                            }
                            else
                            {
                                // Length counts characters, so leading zeros count too. Example:
                                // "056001" parses as 56001 yet passes as six characters.
                                if (objEWayBillData.PrefPIN.Length > 6)
                                {
                                    sEWBErrorsIsValidFields += " PIN length can not exceed 6." + Environment.NewLine;
                                }
                                else if (objEWayBillData.PrefPIN.Length < 6)
                                {
                                    sEWBErrorsIsValidFields += " PIN must be between 100000 to 999999." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            if (objPref.iTag > 0)
                            {
                                sEWBErrorsMandFields += " PIN is mandatory in " + sTagName + "." + Environment.NewLine;
                            }
                            else
                            {
                                sEWBErrorsMandFields += " PIN is mandatory in Preferences." + Environment.NewLine;
                            }
                        }
                    }

                    // Always true here. It is passed to the product validator as-is.
                    bool bLowerVersion = true;

                    // The field-by-field validation below runs only when the portal content
                    // display or the tag validation flag is on. Otherwise the voucher passes with
                    // only the checks above.
                    if (bEWBValidationFrmAPI || bIsValidationTags)
                    {
                        // Tag values keyed by tag master id. Lookups below always take the first
                        // pair with a matching ID. A value added after the row's own tags is only
                        // read when its id is not already among them.
                        List<IdNamePair> lstIdNamePairs = new List<IdNamePair>();
                        // Builds the tag id/value pairs from the first body row. The export/import
                        // point tag and the shipping address tag are added next, so later lookups
                        // by master id find them.
                        for (int i = 0; i < objTrans.BodyData[0].Tags.Count(); i++)
                        {
                            lstIdNamePairs.Add(new IdNamePair
                            {
                                ID = objTrans.BodyData[0].Tags[i].ID,
                                Tag = objTrans.BodyData[0].Tags[i].Tag
                            });
                        }

                        // Cleared so the tag master lookup starts with no leftover error text from
                        // the preference reads.
                        sError = string.Empty;
                        // Each entry pairs a tag master id with its book type, held in Tag.
                        // Convert.ToInt32 on that Tag decides whether the FA tag or the inventory
                        // tag of the first row supplies the value.
                        List<IdNamePair> lstTagMasters = objBLGen.GetFAInventoryTagMasters(ref sError);
                        // The tag that holds the export/import point PIN can sit on the FA tag or
                        // the inventory tag of the row. Its book type decides which of the two
                        // values is used.
                        if (lstTagMasters.Where(x => x.ID == objEWayBill.iExpImpPointPIN).Count() > 0)
                        {
                            IdNamePair objTagMaster = lstTagMasters.Where(x => x.ID == objEWayBill.iExpImpPointPIN).ToList()[0];
                            // FA and inventory are the only book types handled. A master of any
                            // other book type adds no pair, and later lookups by its id find
                            // nothing.
                            if (Convert.ToInt32(objTagMaster.Tag) == (int)BookType.FA)
                            {
                                lstIdNamePairs.Add(new IdNamePair
                                {
                                    ID = objTagMaster.ID,
                                    Tag = objTrans.BodyData[0].FATag
                                });
                            }
                            else if (Convert.ToInt32(objTagMaster.Tag) == (int)BookType.Inventory)
                            {
                                lstIdNamePairs.Add(new IdNamePair
                                {
                                    ID = objTagMaster.ID,
                                    Tag = objTrans.BodyData[0].InvTag
                                });
                            }
                        }

                        // Only relevant when shipping details come from a separate address tag
                        // master.
                        if (lstTagMasters.Where(x => iShippingDetails == (int)EWBShippingDetails.FROMADDRESSTAG && x.ID == iCompiShipAddrSeparateMaster).Count() > 0)
                        {
                            // Reached only when shipping details come from the address tag and the
                            // configured address master is among the FA and inventory tag masters.
                            // With -1, no master matches.
                            IdNamePair objTagMaster = lstTagMasters.Where(x => x.ID == iCompiShipAddrSeparateMaster).ToList()[0];
                            if (Convert.ToInt32(objTagMaster.Tag) == (int)BookType.FA)
                            {
                                lstIdNamePairs.Add(new IdNamePair
                                {
                                    ID = objTagMaster.ID,
                                    Tag = objTrans.BodyData[0].FATag
                                });
                            }
                            else if (Convert.ToInt32(objTagMaster.Tag) == (int)BookType.Inventory)
                            {
                                lstIdNamePairs.Add(new IdNamePair
                                {
                                    ID = objTagMaster.ID,
                                    Tag = objTrans.BodyData[0].InvTag
                                });
                            }

                        }

                        // Account data is read for the first row's book. The first returned row
                        // gives the business type and the default PIN and state.
                        List<ValidateAccount> lstAccount = objBLGen.GetAccountData(iCompId, Convert.ToString(objTrans.BodyData[0].Book), ref sError);
                        // A blank account stays in use when no row comes back. The later PIN,
                        // state and business type reads then see its default values.
                        ValidateAccount objAccountInfo = new ValidateAccount();
                        if (lstAccount != null)
                        {
                            if (lstAccount.Count > 0)
                            {
                                // Only the first returned row is used, even if the book yields
                                // several.
                                objAccountInfo = lstAccount[0];
                                sBusinessType = objAccountInfo.BusinessType;

                                #region "EINV Section Talbe (Pin & State)"
                                // With e-invoice mapping, the billing PIN and state come from the
                                // account master fields named in the BILLING section rows. A state
                                // stored as a master id is turned into its state name. Anything
                                // that does not parse as an id becomes "".
                                if (bEWBValFromEINV)
                                {
                                    IEnumerable<EInvoiceMapping> lstFilter = lstSection.Where(x => x.iBDSIPRE == (int)BDSIPRE.BILLING);
                                    if (lstFilter.Count() > 0)
                                    {
                                        string sPinFld = string.Empty;
                                        string sStateFld = string.Empty;

                                        if (lstFilter.Where(x => x.sEInvoiceColumn == "Pin").Count() > 0)
                                        {
                                            sPinFld = lstFilter.Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sMasterColumn;
                                        }

                                        if (lstFilter.Where(x => x.sEInvoiceColumn == "State").Count() > 0)
                                        {
                                            sStateFld = lstFilter.Where(x => x.sEInvoiceColumn == "State").ToList()[0].sMasterColumn;
                                        }

                                        if (!string.IsNullOrWhiteSpace(sPinFld))
                                        {
                                            // The party book from the first row names the account
                                            // whose field is read, and Book.Sundry is passed as
                                            // the master type. An empty result becomes "", so a
                                            // mapped but blank PIN field gives an empty account
                                            // PIN.
                                            string sPinVal = objBLGen.GetMasterTagFieldValue(iCompId, (int)Book.Sundry, iBookId, sPinFld, ref sError);
                                            objAccountInfo.PIN = string.IsNullOrWhiteSpace(sPinVal) ? "" : sPinVal;
                                        }

                                        if (!string.IsNullOrWhiteSpace(sStateFld))
                                        {
                                            string sStateVal = objBLGen.GetMasterTagFieldValue(iCompId, (int)Book.Sundry, iBookId, sStateFld, ref sError);
                                            int iMasterStateId = 0;
                                            // Example: "17" is looked up as a state master id and
                                            // becomes that state's name. Text or an empty value
                                            // becomes "", and the account then has no state name.
                                            if (int.TryParse(sStateVal, out iMasterStateId))
                                            {
                                                sStateVal = objBLGen.GetStatenameFromMasterID(iMasterStateId);
                                            }
                                            else
                                            {
                                                sStateVal = "";
                                            }

                                            objAccountInfo.StateName = string.IsNullOrWhiteSpace(sStateVal) ? "" : sStateVal;
                                        }
                                    }
                                }
                                #endregion
                            }
                        }

                        // Sections mapped for e-way bill across the company's voucher types. The
                        // test below counts only those for this voucher type.
                        List<VoucherMapping> lstSectionsEWB = new BLPreferences().GetSectionsDataforEwayBill(iCompId, ref sError);
                        // The section name overrides the account's business type only when exactly
                        // one section is mapped to this voucher type.
                        if (lstSectionsEWB.Where(x => x.iVoucherType == iVoucherType).Count() == 1)
                        {
                            sBusinessType = lstSectionsEWB.Where(x => x.iVoucherType == iVoucherType).ToList()[0].sSectionName;
                        }

                        // Debit note, credit note and sales base types. Voucher types in this
                        // group take the full field mapping. All others first try to settle the
                        // business type and then take the mapping filtered to e-way bill fields.
                        List<IDName> lstSalesVouchers = objBLGen.GetVTypesByBaseVType("6400,1792,2048", ref sError);

                        if (lstSalesVouchers == null)
                        {
                            MessageBox.Show(sError, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                        // For voucher types outside the listed debit note, credit note and sales
                        // bases, with no business type set in preferences, a "BusinessTypes"
                        // header field on the voucher supplies it. The mapping is then limited to
                        // e-way bill fields.
                        if (!(lstSalesVouchers.Where(x => x.ID == iVoucherType).Count() > 0))
                        {
                            // 0 means preferences give no business type for this voucher type.
                            // Only then is the voucher's own header field consulted.
                            int iBusinessType = objBLPref.GetBusinessTypeFrom(iCompId, iVoucherType, ref sError);
                            if (iBusinessType == 0)
                            {
                                // The header field is read only when a header field named
                                // BusinessTypes exists for this voucher type. An empty value
                                // leaves sBusinessType as it was.
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "BusinessTypes", (int)FieldType.HEADER, ref sError))
                                {
                                    string sBTypeValue = objBLGen.GetBusinessType(iVoucherType, iHeaderId, ref sError);
                                    if (!string.IsNullOrEmpty(sBTypeValue))
                                    {
                                        sBusinessType = sBTypeValue;
                                    }
                                }
                            }

                            lstFieldsMapping = objBLPref.GetVoucherMappingDatabyVtBt(iVoucherType, sBusinessType, "s.bEWaybill = 1", ref sError);
                        }
                        else
                        {
                            // Voucher types in the group get every mapped parameter, with no
                            // business type and no filter.
                            lstFieldsMapping = objBLPref.GetVoucherMappingDatabyVtBt(iVoucherType, "", "", ref sError);
                        }

                        // Parameters whose columns are voucher header fields looked up through
                        // GetFieldsId. TransMode, eTransType, ApproxKM and the vehicle,
                        // transporter, document, date and type fields all index into
                        // lstHeaderFlds, so each must be listed here. Address fields, which are
                        // read later through getFieldId, do not depend on this list.
                        List<string> lstEWayBillFlds = new List<string> {"eTransType","TransMode", "ApproxKM", "EWaybillNo"
                                                                        , "TransName","TransId"
                                                                        , "TransDocNo","TransDate"
                                                                        , "SupplyType","SubType","DocType"
                                                                        , "TransactionType"
                                                                        , "EWayBillVehicleNo"
                                                                        , "ShipToState","ShipToCity","ShipToPIN"
                                                                        , "DispatchFromState","DispatchFromCity","DispatchFromPIN"};
                        // Turns the mapped e-way bill parameters into their voucher column names.
                        // These are used to fetch header field ids.
                        List<string> lstParamName = lstFieldsMapping.Where(x => lstEWayBillFlds.Any(y => y == x.sParameterName)).Select(c => c.sColumn).ToList();
                        // Joined with "','" so each column appears as its own quoted item in the
                        // list below. Example: columns A and B give "...,'ex_tp','A','B'".
                        string sParamNames = string.Join("','", lstParamName);
                        // PIN, BillNo, BillDate, StateName and ex_tp are always requested,
                        // followed by the mapped columns. The outer quotes around the joined list
                        // come from this literal. Example: with no mapped columns, the list ends
                        // in 'ex_tp','' with one empty name.
                        List<IDNameTag> lstHeaderFlds = objBLGen.GetFieldsId(iCompId, iVoucherType, "'PIN', 'BillNo', 'BillDate','StateName', 'ex_tp','" + sParamNames + "'", 1);

                        // ex_tp is always requested. When the voucher has no such field or no
                        // value, ExportType keeps its initial value.
                        if (lstHeaderFlds.Where(y => y.Tag == "ex_tp").ToList().Count() > 0)
                        {
                            // HeaderExtra ids are the field id OR'ed with FieldId.STRING. Every
                            // header lookup below matches on that combined id.
                            List<IdNamePair> lstName = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "ex_tp").ToList()[0].Id | (int)FieldId.STRING)).ToList();
                            if (lstName.Count > 0)
                            {
                                int iSupplyType = 0;
                                string sTag = Convert.ToString(lstName[0].Tag);
                                // A value that does not parse leaves the export type at 0.
                                if (int.TryParse(sTag, out iSupplyType)) { }
                                objEWayBillData.ExportType = iSupplyType;
                            }
                        }

                        #region "E-Way Bill - Euro Pay"
                        // True only when the export or import point PIN tag is the delivery PIN
                        // source. It widens the export PIN rules further down, so an IMP business
                        // type is checked like EXP.
                        bool bEuroPay = false;
                        // Delivery PIN from the source chosen below. It is later stripped of
                        // spaces, parsed, checked for length and compared with sEWBPayStateName.
                        string sEWBPayPinCode = string.Empty;
                        // Message naming where the PIN should be entered, such as the vendor, the
                        // customer, the voucher or a tag. It is added when the chosen source gives
                        // no PIN, or a PIN of 0 or less.
                        string sEWBPayErrorMsg = string.Empty;
                        // Display name of the tag master used in PIN messages, taken from the text
                        // after the last underscore of its table name.
                        string sEWBPayFldValue = string.Empty;

                        // Export or import business types with an export/import point PIN tag take
                        // the pay-PIN and its state from that tag master. Otherwise the source
                        // depends on export sales or on the shipping-details setting.
                        if (objEWayBill.iExpImpPointPIN > 0 && (sBusinessType == "EXP" || sBusinessType == "IMP"))
                        {
                            bEuroPay = true;

                            // Tag master id that holds the export or import point PIN. Its value
                            // on the first row was added to lstIdNamePairs earlier when the master
                            // is an FA or inventory tag.
                            int iTempEWBExpImpPointPinTag = objEWayBill.iExpImpPointPIN;
                            string sTableName = objBLGen.GetMasterTableName(iCompId, iTempEWBExpImpPointPinTag, ref sError);

                            sEWBPayFldValue = sTableName.Substring(sTableName.LastIndexOf("_") + 1);

                            // The tag must have been added to lstIdNamePairs from the first row.
                            // If it was not, the PIN field is reported as not existing and no PIN
                            // message is set.
                            if (lstIdNamePairs.Count > 0 && lstIdNamePairs.Where(x => x.ID == Convert.ToInt32(iTempEWBExpImpPointPinTag)).Count() > 0)
                            {
                                int iMasterTagId = 0;
                                // An empty tag value leaves iMasterTagId at 0. No PIN is read, and
                                // the message set below is then reported as missing.
                                if (!string.IsNullOrEmpty(Convert.ToString(lstIdNamePairs.Where(x => x.ID == Convert.ToInt32(iTempEWBExpImpPointPinTag)).ToList()[0].Tag)))
                                {
                                    iMasterTagId = Convert.ToInt32(lstIdNamePairs.Where(x => x.ID == Convert.ToInt32(iTempEWBExpImpPointPinTag)).ToList()[0].Tag);
                                    if (iMasterTagId > 0)
                                    {
                                        sEWBPayStateName = "StateName";
                                        // sEWBPayStateName goes in holding the state column name
                                        // to read and comes back through ref with the value read.
                                        sEWBPayPinCode = objBLGen.GetMasterTagFieldValueByTblName(sTableName, iMasterTagId, "PIN", ref sEWBPayStateName, ref sError);
                                    }
                                }

                                // Set whether or not a PIN was read. It is only used if the PIN
                                // comes back empty or not above 0.
                                sEWBPayErrorMsg = " Exp/Imp Point PIN Tag (" + sEWBPayFldValue + ")  PIN field value is mandatory.";
                            }
                            else
                            {
                                sEWBErrorsIsValidFields += " Exp/Imp Point PIN Tag (" + sEWBPayFldValue + ") PIN field is not exist." + Environment.NewLine;
                            }
                        }
                        else
                        {
                            if (bIsExptSales)
                            {
                                // For export sales, the party account row supplies both the PIN
                                // and its state name.
                                sEWBPayPinCode = objAccountInfo.PIN;
                                sEWBPayStateName = objAccountInfo.StateName;
                                sEWBPayErrorMsg = " Vendor PIN field value is mandatory.";
                            }
                            else
                            {
                                // This branch needs FROMADDRESSTAG and a configured address
                                // master. FROMADDRESSTAG with no configured master falls through
                                // to the party account branch at the end.
                                if (iShippingDetails == (int)EWBShippingDetails.FROMADDRESSTAG && iCompiShipAddrSeparateMaster > 0)
                                {
                                    string sTableName = objBLGen.GetMasterTableName(iCompId, iCompiShipAddrSeparateMaster, ref sError);
                                    sEWBPayFldValue = sTableName.Substring(sTableName.LastIndexOf("_") + 1);
                                    if (lstIdNamePairs.Count > 0 && lstIdNamePairs.Where(x => x.ID == Convert.ToInt32(iCompiShipAddrSeparateMaster)).Count() > 0)
                                    {
                                        int iMasterTagId = 0;
                                        if (!string.IsNullOrEmpty(Convert.ToString(lstIdNamePairs.Where(x => x.ID == Convert.ToInt32(iCompiShipAddrSeparateMaster)).ToList()[0].Tag)))
                                        {
                                            iMasterTagId = Convert.ToInt32(lstIdNamePairs.Where(x => x.ID == Convert.ToInt32(iCompiShipAddrSeparateMaster)).ToList()[0].Tag);
                                        }

                                        if (iMasterTagId > 0)
                                        {
                                            // The sCode of the selected shipping address decides
                                            // whether the address master or the party account
                                            // supplies the PIN.
                                            string sCode = objBLGen.GetMasterTagFieldValue(iCompId, Convert.ToInt32(iCompiShipAddrSeparateMaster), iMasterTagId, "sCode", ref sError);

                                            // A shipping address of "NA" means no separate
                                            // ship-to. The customer account PIN and state are used
                                            // instead.
                                            if (sCode == "NA")
                                            {
                                                sEWBPayPinCode = objAccountInfo.PIN;
                                                sEWBPayStateName = objAccountInfo.StateName;
                                                sEWBPayErrorMsg = " Customer PIN field value is mandatory.";
                                            }
                                            else
                                            {
                                                #region "EINV Section Table PIN & State"
                                                // Under e-invoice mapping, the EXPORT section rows
                                                // name the PIN and state fields on the shipping
                                                // address master. States are stored as master ids
                                                // and turned into names.
                                                if (bEWBValFromEINV)
                                                {
                                                    // Under e-invoice mapping, the EXPORT rows name the
                                                    // fields to read from the selected shipping address
                                                    // master rather than from the account. No
                                                    // missing-PIN message is set anywhere on this
                                                    // branch, so an empty PIN from a real shipping
                                                    // address is not reported.
                                                    IEnumerable<EInvoiceMapping> lstFilter = lstSection.Where(x => x.iBDSIPRE == (int)BDSIPRE.EXPORT);
                                                    if (lstFilter.Count() > 0)
                                                    {
                                                        string sPinFld = string.Empty;
                                                        string sStateFld = string.Empty;

                                                        if (lstFilter.Where(x => x.sEInvoiceColumn == "Pin").Count() > 0)
                                                        {
                                                            sPinFld = lstFilter.Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sMasterColumn;
                                                        }

                                                        if (lstFilter.Where(x => x.sEInvoiceColumn == "State").Count() > 0)
                                                        {
                                                            sStateFld = lstFilter.Where(x => x.sEInvoiceColumn == "State").ToList()[0].sMasterColumn;
                                                        }

                                                        if (!string.IsNullOrWhiteSpace(sPinFld))
                                                        {
                                                            // Field read from the shipping address master for
                                                            // the selected tag value. An empty result leaves the
                                                            // delivery PIN empty.
                                                            string sPinVal = objBLGen.GetMasterTagFieldValue(iCompId, iCompiShipAddrSeparateMaster, iMasterTagId, sPinFld, ref sError);
                                                            sEWBPayPinCode = string.IsNullOrWhiteSpace(sPinVal) ? "" : sPinVal;
                                                        }

                                                        if (!string.IsNullOrWhiteSpace(sStateFld))
                                                        {
                                                            string sStateVal = objBLGen.GetMasterTagFieldValue(iCompId, iCompiShipAddrSeparateMaster, iMasterTagId, sStateFld, ref sError);
                                                            int iMasterStateId = 0;
                                                            if (int.TryParse(sStateVal, out iMasterStateId))
                                                            {
                                                                sStateVal = objBLGen.GetStatenameFromMasterID(iMasterStateId);
                                                            }
                                                            else
                                                            {
                                                                sStateVal = "";
                                                            }

                                                            sEWBPayStateName = string.IsNullOrWhiteSpace(sStateVal) ? "" : sStateVal;
                                                        }
                                                    }
                                                }
                                                #endregion
                                                else
                                                {
                                                    sEWBPayStateName = "StateNameName";

                                                    sEWBPayPinCode = objBLGen.GetMasterTagFieldValueByTblName(sTableName, iMasterTagId, "PIN", ref sEWBPayStateName, ref sError);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the first row's shipping address tag is
                                            // empty or 0. Only this message is set, and it is
                                            // reported because the delivery PIN stays empty.
                                            sEWBPayErrorMsg = " Shipping Address Tag (" + sEWBPayFldValue + ")  PIN field value is mandatory.";
                                        }
                                    }
                                    else
                                    {
                                        // The configured address master is not among the row's tag
                                        // pairs.
                                        sEWBErrorsIsValidFields += " Shipping Address Tag (" + sEWBPayFldValue + ") PIN field is not exist." + Environment.NewLine;
                                    }
                                }
                                else if (iShippingDetails == (int)EWBShippingDetails.FROMVOUCHER)
                                {
                                    #region "EINV Section Table PIN & State"
                                    if (bEWBValFromEINV)
                                    {
                                        // No missing-PIN message is set on this path, so an empty
                                        // PIN from the e-invoice EXPORT rows is not reported.
                                        IEnumerable<EInvoiceMapping> lstFilter = lstSection.Where(x => x.iBDSIPRE == (int)BDSIPRE.EXPORT);
                                        if (lstFilter.Count() > 0)
                                        {
                                            int iTempFieldid = 0;

                                            if (lstFilter.Where(x => x.sEInvoiceColumn == "Pin").Count() > 0)
                                            {
                                                string sPinVal = lstFilter.Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sColumn;
                                                // A numeric sColumn means the value lives on the
                                                // party's account master, under sMasterColumn. A
                                                // non-numeric sColumn is a voucher header field
                                                // name.
                                                if (int.TryParse(sPinVal, out iTempFieldid))
                                                {
                                                    sPinVal = lstFilter.Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sMasterColumn;
                                                    if (!string.IsNullOrWhiteSpace(sPinVal))
                                                    {
                                                        sPinVal = objBLGen.GetMasterTagFieldValue(iCompId, (int)Book.Sundry, iBookId, sPinVal, ref sError);
                                                        sEWBPayPinCode = string.IsNullOrWhiteSpace(sPinVal) ? "" : sPinVal;
                                                    }
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrWhiteSpace(sPinVal))
                                                    {
                                                        // Header field id for the named column. HeaderExtra
                                                        // values are then matched on that id combined with
                                                        // FieldId.STRING.
                                                        iTempFieldid = objBLGen.getFieldId(iCompId, iVoucherType, sPinVal, (int)FieldType.HEADER);
                                                        List<IdNamePair> objTemp = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | (int)FieldId.STRING)).ToList();
                                                        if (objTemp.Count() > 0)
                                                        {
                                                            sEWBPayPinCode = Convert.ToString(objTemp[0].Tag);
                                                        }
                                                    }
                                                }
                                            }

                                            if (lstFilter.Where(x => x.sEInvoiceColumn == "State").Count() > 0)
                                            {
                                                int iTempStateId = 0;
                                                string sStateVal = lstFilter.Where(x => x.sEInvoiceColumn == "State").ToList()[0].sColumn;
                                                // Same numeric-versus-text rule as for the PIN: a
                                                // numeric column reads the state from the party
                                                // account, and a text column reads it from a header
                                                // field.
                                                if (int.TryParse(sStateVal, out iTempStateId))
                                                {
                                                    sStateVal = lstFilter.Where(x => x.sEInvoiceColumn == "State").ToList()[0].sMasterColumn;
                                                    if (!string.IsNullOrWhiteSpace(sStateVal))
                                                    {
                                                        sStateVal = objBLGen.GetMasterTagFieldValue(iCompId, (int)Book.Sundry, iBookId, sStateVal, ref sError);
                                                        int iMasterStateId = 0;
                                                        if (int.TryParse(sStateVal, out iMasterStateId))
                                                        {
                                                            sStateVal = objBLGen.GetStatenameFromMasterID(iMasterStateId);
                                                        }
                                                        else
                                                        {
                                                            sStateVal = "";
                                                        }

                                                        sEWBPayStateName = string.IsNullOrWhiteSpace(sStateVal) ? "" : sStateVal;
                                                    }
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrWhiteSpace(sStateVal))
                                                    {
                                                        iTempFieldid = objBLGen.getFieldId(iCompId, iVoucherType, sStateVal, (int)FieldType.HEADER);
                                                        List<IdNamePair> objTemp = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | (int)FieldId.STRING)).ToList();
                                                        if (objTemp.Count() > 0)
                                                        {
                                                            // The header value is a state master id.
                                                            // Convert.ToInt32 throws on text, and the catch then
                                                            // blocks the save.
                                                            int iMasterStateId = Convert.ToInt32(objTemp[0].Tag);
                                                            sEWBPayStateName = objBLGen.GetStatenameFromMasterID(iMasterStateId);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                    else
                                    {
                                        // With no e-invoice mapping, the PIN is read from a header
                                        // field literally named "PIN".
                                        List<IdNamePair> objTemp = objTrans.HeaderExtra.Where(x => x.ID == (Convert.ToInt32(objBLGen.getFieldId(iCompId, iVoucherType, "PIN", (int)FieldType.HEADER)) | (int)FieldId.STRING)).ToList();
                                        // No state is read on this path, so sEWBPayStateName stays
                                        // empty and the delivery PIN is not compared with a state.
                                        if (objTemp.Count() > 0)
                                        {
                                            sEWBPayPinCode = Convert.ToString(objTemp[0].Tag);
                                            sEWBPayErrorMsg = " Voucher PIN field value is mandatory." + Environment.NewLine;
                                        }
                                        else
                                        {
                                            sEWBErrorsIsValidFields += " PIN field is not exist in header." + Environment.NewLine;
                                        }
                                    }

                                }
                                else
                                {
                                    // Default for all other shipping-detail settings: the party
                                    // account gives the PIN and state.
                                    sEWBPayPinCode = objAccountInfo.PIN;
                                    sEWBPayStateName = objAccountInfo.StateName;
                                    sEWBPayErrorMsg = " Customer PIN field value is mandatory.";
                                }
                            }
                        }

                        // An empty pay-PIN is only reported when a message was set for that
                        // source. Sources that never set a message leave an empty PIN unreported.
                        if (string.IsNullOrWhiteSpace(sEWBPayPinCode))
                        {
                            if (!string.IsNullOrWhiteSpace(sEWBPayErrorMsg))
                            {
                                sEWBErrorsMandFields += sEWBPayErrorMsg + Environment.NewLine;
                            }
                        }
                        else
                        {
                            long iTempEWBPayLongPin = -1;
                            // Spaces are stripped before parsing, the same as for the preference
                            // PIN.
                            sEWBPayPinCode = string.IsNullOrWhiteSpace(Convert.ToString(sEWBPayPinCode)) ? "" : Convert.ToString(sEWBPayPinCode).Replace(" ", "");
                            // Example: "560 001" was turned into "560001" above and parses.
                            // "56A001" does not parse and is neither stored nor reported on this
                            // path.
                            if (long.TryParse(Convert.ToString(sEWBPayPinCode), out iTempEWBPayLongPin))
                            {
                                // Zero or a negative number counts as missing and adds the
                                // source's message.
                                if (iTempEWBPayLongPin <= 0)
                                {
                                    sEWBErrorsMandFields += sEWBPayErrorMsg + Environment.NewLine;
                                }
                                else
                                {
                                    objEWayBillData.PIN = sEWBPayPinCode;
                                    // Lengths under 6 are reported. Lengths over 6 are not
                                    // reported on this path.
                                    if (objEWayBillData.PIN.Length < 6)
                                    {
                                        sEWBErrorsIsValidFields += " PIN must be between 100000 to 999999." + Environment.NewLine;
                                    }

                                    // A value of seven or more digits also goes on to the state
                                    // lookups below.
                                    if (objEWayBillData.PIN.Length >= 6)
                                    {
                                        // Export rules apply when the PIN came from the export or
                                        // import point tag, or when the business type is EXP.
                                        if (bEuroPay || sBusinessType == "EXP")
                                        {
                                            // 999999 is the out-of-country PIN. It maps straight
                                            // to state code 99 with no PIN-to-state lookup.
                                            if (objEWayBillData.PIN == "999999")
                                            {
                                                objEWayBillData.ExpImpStateCode = "99";
                                                objEWayBillData.ExpImpState = objBLGen.GetStatename(99);
                                            }
                                            else
                                            {
                                                // With no state name, no PIN-to-state check runs and
                                                // no export state code is set.
                                                if (!string.IsNullOrEmpty(sEWBPayStateName))
                                                {
                                                    int ipinStateTIN;
                                                    // GetPincode_fromState returns 0 or less when the
                                                    // PIN does not belong to the named state. For
                                                    // exports, a matching state's TIN is also stored as
                                                    // the export/import state.
                                                    ipinStateTIN = objBLGen.GetPincode_fromState(sEWBPayStateName, objEWayBillData.PIN);

                                                    if (ipinStateTIN <= 0)
                                                    {
                                                        sEWBErrorsIsValidFields += "Pin Code is not valid for the selected State." + Environment.NewLine;
                                                    }
                                                    else
                                                    {

                                                        int iStateTin;
                                                        // The state code goes into ExpImpStateCode as text,
                                                        // and ExpImpState is the name read back for that
                                                        // code.
                                                        iStateTin = objBLGen.GetStateTINFromName(sEWBPayStateName);
                                                        objEWayBillData.ExpImpStateCode = iStateTin.ToString();
                                                        objEWayBillData.ExpImpState = objBLGen.GetStatename(iStateTin);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Credit and debit notes on sales also accept 999999
                                            // without a state lookup. Other business types always
                                            // check the PIN against the state when a state name is
                                            // known.
                                            if ((sBusinessType == "CN-Sales" || sBusinessType == "DN-Sales") && objEWayBillData.PIN == "999999")
                                            {
                                                objEWayBillData.ExpImpStateCode = "99";
                                                objEWayBillData.ExpImpState = objBLGen.GetStatename(99);
                                            }
                                            else
                                            {
                                                // With no state name, the PIN is accepted without a
                                                // state check.
                                                if (!string.IsNullOrEmpty(sEWBPayStateName))
                                                {
                                                    int ipinStateTIN;
                                                    ipinStateTIN = objBLGen.GetPincode_fromState(sEWBPayStateName, objEWayBillData.PIN);
                                                    if (ipinStateTIN <= 0)
                                                    {
                                                        sEWBErrorsIsValidFields += "Pin Code is not valid for the selected State." + Environment.NewLine;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Reached only once the pay-PIN is a positive number. It also
                                    // needs sPrefStateName, which is set only when no multi-entity
                                    // tag is used.
                                    if (objEWayBillData.PrefPIN.Length >= 6)
                                    {
                                        if (!string.IsNullOrEmpty(sPrefStateName))
                                        {
                                            #region "Pref GSTIN Validation"
                                            int ipinStateTIN;
                                            // 0 or below means the preference PIN does not belong
                                            // to the preference state.
                                            ipinStateTIN = objBLGen.GetPincode_fromState(sPrefStateName, objEWayBillData.PrefPIN);
                                            if (ipinStateTIN <= 0)
                                            {
                                                sEWBErrorsIsValidFields += "Preference PIN Code is not valid for the selected State." + Environment.NewLine;
                                            }
                                            #endregion
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        // A null mapping means the lookup failed, so the save is blocked. An empty
                        // mapping, or one without eTransType, is only logged and the voucher
                        // passes. A voucher type that is not set up for e-way bill is never
                        // blocked here.
                        if (lstFieldsMapping == null)
                        {
                            // sError holds whatever the most recent lookup wrote, since every call
                            // above shares it.
                            MessageBox.Show(sError, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }

                        if (!(lstFieldsMapping.Count > 0))
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way bill Voucher fields are not mapped correctly.");
                            return true;
                        }

                        if (lstFieldsMapping.Where(x => x.sParameterName == "eTransType").ToList().Count() == 0)
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way bill Voucher fields are not mapped.");
                            return true;
                        }

                        #region "TransMode"
                        // Reused for each parameter in turn. Each section tests it only for having
                        // a row, then filters lstFieldsMapping again to get the column and
                        // caption.
                        List<GSTFieldsMapping> lstTempFldMapping = null;
                        // Caption of the mapped vehicle field, used in the transporter messages.
                        // It stays empty when the vehicle parameter is not mapped.
                        string EWayBillVehicleNo = string.Empty;
                        // Caption of the mapped transporter id field, used in the either-or
                        // message. It stays empty when that parameter is not mapped.
                        string sTransIdFld = string.Empty;
                        // -1 marks "not read". Every mapped header value below starts from a
                        // sentinel and keeps it when the field is missing or does not parse.
                        objEWayBillData.TransMode = -1;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "TransMode").ToList();
                        if (lstTempFldMapping.Count > 0)
                        {
                            // The early return below only runs when TransMode is mapped to a
                            // column. An unmapped mode, or a mapping with an empty column, keeps
                            // -1, and all the later checks still run.
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "TransMode").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "TransMode").ToList()[0].sColumn;
                                string sTransModeFld = lstFieldsMapping.Where(x => x.sParameterName == "TransMode").ToList()[0].sFocusFieldName;

                                // Indexing [0] assumes the mapped column was among the ids
                                // returned by GetFieldsId.
                                List<IdNamePair> lstTempName = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstTempName.Count > 0)
                                {
                                    int iTransMode = -1;
                                    string sTag = Convert.ToString(lstTempName[0].Tag);
                                    // Example: "1" sets TransMode to 1, while "" or text leaves
                                    // -1.
                                    if (int.TryParse(sTag, out iTransMode))
                                    {
                                        objEWayBillData.TransMode = iTransMode;
                                    }
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sTransModeFld + " field is not exist in header." + Environment.NewLine;
                                }

                                // No transport mode, or 0, means no e-way bill for this voucher.
                                // The popup flag is cleared and the save goes ahead with none of
                                // the later checks.
                                if (objEWayBillData.TransMode <= 0)
                                {
                                    EwbPopupData = false;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill eTrans Type field not created/mapped.");
                        }
                        #endregion

                        #region "eTransType"
                        // Stays -1 until a numeric header value is read.
                        objEWayBillData.eTransType = -1;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "eTransType").ToList();
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "eTransType").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "eTransType").ToList()[0].sColumn;
                                string sTransTypeFld = lstFieldsMapping.Where(x => x.sParameterName == "eTransType").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstTempName = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstTempName.Count > 0)
                                {
                                    int iTransMode = -1;
                                    string sTag = Convert.ToString(lstTempName[0].Tag);
                                    if (int.TryParse(sTag, out iTransMode))
                                    {
                                        objEWayBillData.eTransType = iTransMode;
                                    }
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sTransTypeFld + " field is not exist in header." + Environment.NewLine;
                                }

                                // eTransType is required only when tag validation is on and portal
                                // display is off.
                                if (bIsValidationTags == true && bEWBValidationFrmAPI == false)
                                {
                                    // A missing, empty or non-numeric value stays -1 and counts as
                                    // missing here, and so does 0.
                                    if (objEWayBillData.eTransType <= 0)
                                    {
                                        sEWBErrorsMandFields += " " + sTransTypeFld + " field value is mandatory." + Environment.NewLine;
                                    }
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill eTrans Type field not created/mapped.");
                        }
                        #endregion

                        #region "EWayBillApproxKM"
                        lstTempFldMapping = null;
                        // Stays -1 until a numeric header value is read, so a missing field ends
                        // up in the mandatory check below.
                        objEWayBillData.ApproxKM = -1;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "ApproxKM").ToList();
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "ApproxKM").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "ApproxKM").ToList()[0].sColumn;
                                string sApproxKMFocFld = lstFieldsMapping.Where(x => x.sParameterName == "ApproxKM").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstTempName = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstTempName.Count > 0)
                                {
                                    int iApproxKM = -1;
                                    string sTag = Convert.ToString(lstTempName[0].Tag);
                                    if (int.TryParse(sTag, out iApproxKM))
                                    {
                                        objEWayBillData.ApproxKM = iApproxKM;
                                    }
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sApproxKMFocFld + " field is not exist in header." + Environment.NewLine;
                                }

                                // The distance must be from 1 to 4000 km. Example: 0 and -1 are
                                // reported as missing, and 4001 as too large.
                                if (objEWayBillData.ApproxKM <= 0)
                                {
                                    // A missing header field gives both the not-exist message and
                                    // this one, because ApproxKM then stays -1.
                                    sEWBErrorsMandFields += " " + sApproxKMFocFld + " field value is mandatory." + Environment.NewLine;
                                }

                                if (objEWayBillData.ApproxKM > 4000)
                                {
                                    sEWBErrorsMandFields += "Distance (km) cannot be greater than 4000. Please enter valid number in km." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill Approx KM field not created/mapped.");
                        }
                        #endregion

                        #region "V Ehicle No"
                        lstTempFldMapping = null;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList();
                        // Caption of the vehicle field. It is empty when the parameter is not
                        // mapped.
                        string sVehNoFld = string.Empty;
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn;
                                sVehNoFld = lstFieldsMapping.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstVehicleNo = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstVehicleNo.Count > 0)
                                {
                                    // Stored as text, exactly as entered.
                                    objEWayBillData.VehicleNo = Convert.ToString(lstVehicleNo[0].Tag);
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sVehNoFld + " field is not exist in header." + Environment.NewLine;
                                }
                                // Keeps the field caption for the "Either vehicle or transporter
                                // id" messages below.
                                EWayBillVehicleNo = sVehNoFld;
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill Vehicle No field not created/mapped.");
                        }
                        #endregion

                        #region "TransId"
                        lstTempFldMapping = null;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "TransId").ToList();
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "TransId").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "TransId").ToList()[0].sColumn;
                                string sTransIdFocFld = lstFieldsMapping.Where(x => x.sParameterName == "TransId").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstTransId = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstTransId.Count > 0)
                                {
                                    // Stored as entered. Only whether it is blank matters, in the
                                    // either-or rule below.
                                    objEWayBillData.TransId = Convert.ToString(lstTransId[0].Tag);
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sTransIdFocFld + " field is not exist in header." + Environment.NewLine;
                                }
                                // Kept for the either-or message. It stays empty when the
                                // parameter is not mapped.
                                sTransIdFld = sTransIdFocFld;
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill Trans Id field not created/mapped.");
                        }
                        #endregion

                        // This is built empty here, so the transporter GSTIN status block below
                        // only acts when this list has entries.
                        List<IDName> lstTransportGST = new List<IDName>();

                        #region "Transporter GSTIN Validations"
                        if (lstTransportGST.Count > 0)
                        {
                            GSTEInvoice objGSTEInvoice = new GSTEInvoice();
                            string sFocusCDID = objBLGen.GETFocus_CDID(false);

                            long iFocusCDID = 0;
                            if (long.TryParse(sFocusCDID, out iFocusCDID)) { }

                            List<EInvoice> lstEInvMapping = objBLPref.GetEInvoiceMappingDetails(iCompId, ref sError);
                            if (lstEInvMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                            {
                                objGSTEInvoice = objBLPref.GetEInvoiceDetails(iCompId, ref sError);
                                if (objGSTEInvoice.iEInvoiceId > 0)
                                {
                                    List<VoucherMapping> lstVoucherMapping = new BLEInvoice().GetEInvoiceVouchers(iCompId, ref sError);
                                    if (lstVoucherMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                    {
                                        VoucherMapping objVoucherMapping = lstVoucherMapping.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                        if (objVoucherMapping.iVType != (int)EInvVoucherType.IRSA &&
                                            objVoucherMapping.sSectionName != "CN-Purchase" &&
                                            objVoucherMapping.sSectionName != "DN-Purchase")
                                        {
                                            if (objPref.iTag > 0)
                                            {
                                                bool bIsGroup = false;
                                                decimal dAggregateTurnOverLFY = 0, dAggregateTurnOverAprJun = 0;

                                                string sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, objTrans.BodyData[0].FATag, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                                                sError = string.Empty;
                                                GSTEInvoice MultiEntitytag = objBLGen.GetEInvoiceTagCredentialsByGSTIN(iCompId, sGSTIN, ref sError);
                                                if (MultiEntitytag.iTagMasterId > 0)
                                                {
                                                    objGSTEInvoice.sUserName = MultiEntitytag.sUserName;
                                                    objGSTEInvoice.sPassword = MultiEntitytag.sPassword;
                                                    objGSTEInvoice.sGSTIN = MultiEntitytag.sGSTIN;
                                                }
                                            }
                                            else
                                            {
                                                objGSTEInvoice.sGSTIN = objPref.sGSTIN;
                                            }

                                            if (!string.IsNullOrWhiteSpace(objGSTEInvoice.sUserName) && !string.IsNullOrWhiteSpace(objGSTEInvoice.sPassword))
                                            {
                                                eInvGetGSTINDetails einvgstpos = new eInvGetGSTINDetails();

                                                sError = string.Empty;
                                                EInvoiceAPI objEInvAPI = new EInvoiceAPI();
                                                objEInvAPI.iFocusCDID = iFocusCDID;
                                                objEInvAPI.iVoucherType = iVoucherType;
                                                objEInvAPI.sVoucherNo = sEWBTaxPrefDocNo;
                                                objEInvAPI.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                                                objEInvAPI.sUserName = objGSTEInvoice.sUserName;
                                                objEInvAPI.sPassword = objGSTEInvoice.sPassword;
                                                objEInvAPI.sGSTIN = objGSTEInvoice.sGSTIN;

                                                foreach (IDName namePair in lstTransportGST)
                                                {
                                                    bool bSuccess = (new BLEInvoice()).EInvoiceGSTINAPI(objEInvAPI, namePair.Name, ref einvgstpos, ref sError);

                                                    if (bSuccess)
                                                    {
                                                        if (einvgstpos != null)
                                                        {
                                                            // Any status other than "ACT" from the GSTIN lookup
                                                            // blocks the save for that transporter id.
                                                            if (einvgstpos.Status != "ACT")
                                                            {
                                                                MessageBox.Show("TransportId - " + namePair.Name + " is cancelled or not active", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                                return false;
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

                        #region "TransDocNo"
                        lstTempFldMapping = null;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "TransDocNo").ToList();
                        // Caption of the transport document number field, used in the rail, air
                        // and ship messages.
                        string sTransDocFld = string.Empty;
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "TransDocNo").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "TransDocNo").ToList()[0].sColumn;
                                sTransDocFld = lstFieldsMapping.Where(x => x.sParameterName == "TransDocNo").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstTransDocNo = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstTransDocNo.Count > 0)
                                {
                                    // Stored as entered. A blank value counts as missing for rail,
                                    // air, ship and Ship-ODC.
                                    objEWayBillData.TransDocNo = Convert.ToString(lstTransDocNo[0].Tag);
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sTransDocFld + " field is not exist in header." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill Trans DocNo field not created/mapped.");
                        }
                        #endregion

                        #region "TransDate"
                        lstTempFldMapping = null;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "TransDate").ToList();
                        // Caption of the transport date field, used in the rail, air and ship
                        // messages.
                        string sTransDateFld = string.Empty;
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "TransDate").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "TransDate").ToList()[0].sColumn;
                                sTransDateFld = lstFieldsMapping.Where(x => x.sParameterName == "TransDate").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstTransDate = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstTransDate.Count > 0)
                                {
                                    int iTempTransDate = -1;
                                    if (int.TryParse(Convert.ToString(lstTransDate[0].Tag), out iTempTransDate))
                                    {
                                        // Transport dates are kept only when they parse as a
                                        // positive integer in the same encoding as the document
                                        // date. That allows the plain integer comparisons below.
                                        if (iTempTransDate > 0)
                                        {
                                            // Both the text and the number are kept. The text
                                            // decides whether a date was given, and the number is
                                            // used in the date comparisons.
                                            objEWayBillData.TransDate = Convert.ToString(lstTransDate[0].Tag);
                                            objEWayBillData.iTransDate = Convert.ToInt64(lstTransDate[0].Tag);
                                        }
                                    }
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sTransDateFld + " field is not exist in header." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill Trans Date field not created/mapped.");
                        }
                        #endregion

                        #region "Transporter Validations"
                        // Road, in-transit and Ship-ODC need a vehicle number or a transporter id.
                        // Ship-ODC always needs the vehicle number.
                        if (objEWayBillData.TransMode == (int)EnumTransportMode.ROAD || objEWayBillData.TransMode == (int)EnumTransportMode.INTRANSIT
                            || objEWayBillData.TransMode == (int)EWayBillTransMode.ShipODC)
                        {
                            if (objEWayBillData.TransMode == (int)EWayBillTransMode.ShipODC)
                            {
                                if (string.IsNullOrEmpty(objEWayBillData.VehicleNo.Trim()))
                                {
                                    sEWBErrorsMandFields += " Either " + EWayBillVehicleNo + " field value is mandatory for Ship-ODC. " + Environment.NewLine;
                                }
                            }

                            // Ship-ODC is left out here because its vehicle number is already
                            // required above.
                            if (string.IsNullOrWhiteSpace(objEWayBillData.VehicleNo)
                                && string.IsNullOrWhiteSpace(objEWayBillData.TransId)
                                && objEWayBillData.TransMode != (int)EWayBillTransMode.ShipODC)
                            {
                                sEWBErrorsMandFields += " Either " + EWayBillVehicleNo + " or " + sTransIdFld + " field value is mandatory." + Environment.NewLine;
                            }

                            // Only a non-blank number is checked for format. A blank one is
                            // handled by the either-or rule.
                            if (!string.IsNullOrWhiteSpace(objEWayBillData.VehicleNo))
                            {
                                if (!objBE.IsValidVehicleNo(objEWayBillData.VehicleNo))
                                {
                                    sEWBErrorsMandFields += "Vehicle No is not valid.It allows alphanumeric characters only.";

                                }
                            }

                            // The transport date must fall between the document date and today,
                            // both inclusive.
                            if (objEWayBillData.iTransDate > 0)
                            {
                                // Example: with document date d, a transport date of d - 1 is
                                // reported, and d itself passes.
                                if (Convert.ToInt32(objEWayBillData.iTransDate) < objTrans.Header.Date)
                                {
                                    sEWBErrorsMandFields += " Transport document date should be greater than or equal to Document date." + Environment.NewLine;
                                }

                                // iProcessDate is today's encoded date from the start of the
                                // method, so a transport date after today is reported.
                                if (objEWayBillData.iTransDate > iProcessDate)
                                {
                                    sEWBErrorsMandFields += "Transport document date should be less than or equal to current date." + Environment.NewLine;
                                }
                            }
                        }

                        // Rail, air, ship and Ship-ODC need the transport document number and
                        // date.
                        if (objEWayBillData.TransMode == (int)EnumTransportMode.RAIL
                            || objEWayBillData.TransMode == (int)EnumTransportMode.AIR
                            || objEWayBillData.TransMode == (int)EnumTransportMode.SHIP
                            || objEWayBillData.TransMode == (int)EWayBillTransMode.ShipODC)
                        {
                            if (string.IsNullOrWhiteSpace(objEWayBillData.TransDocNo))
                            {
                                sEWBErrorsMandFields += sTransDocFld + " field value is mandatory." + Environment.NewLine;
                            }

                            // TransDate is set only for a positive parsed value, so zero, text or
                            // a missing field all count as not given.
                            if (string.IsNullOrWhiteSpace(objEWayBillData.TransDate))
                            {
                                sEWBErrorsMandFields += sTransDateFld + " field value is mandatory." + Environment.NewLine;
                            }
                            else
                            {
                                // A non-blank TransDate means iTransDate was filled from the same
                                // header value, so this comparison uses the date that was given.
                                if (Convert.ToInt32(objEWayBillData.iTransDate) < objTrans.Header.Date)
                                {
                                    sEWBErrorsMandFields += " Transport document date should be greater than or equal to Document date." + Environment.NewLine;
                                }
                            }
                        }
                        #endregion

                        #region "EWaybillNo"
                        lstTempFldMapping = null;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "EWaybillNo").ToList();
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "EWaybillNo").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "EWaybillNo").ToList()[0].sColumn;
                                string sEWbNoFld = lstFieldsMapping.Where(x => x.sParameterName == "EWaybillNo").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstEWayBillNo = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstEWayBillNo.Count > 0)
                                {
                                    // A blank number is accepted. Only a non-blank one is checked.
                                    objEWayBillData.EWaybillNo = Convert.ToString(lstEWayBillNo[0].Tag);
                                    if (!string.IsNullOrWhiteSpace(objEWayBillData.EWaybillNo))
                                    {
                                        decimal deNo;
                                        // Checks only that the number parses as a decimal. Its
                                        // length is not checked.
                                        if (!decimal.TryParse(objEWayBillData.EWaybillNo, out deNo))
                                        {
                                            // Example: "12A3456" is rejected, while "1,234.5"
                                            // passes, since decimal.TryParse accepts group
                                            // separators and a decimal point under the current
                                            // culture.
                                            sEWBErrorsMandFields += sEWbNoFld + " must be numeric value." + Environment.NewLine;
                                        }
                                    }
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sEWbNoFld + " field is not exist in header." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill No field not created/mapped.");
                        }
                        #endregion

                        #region "TransName"
                        lstTempFldMapping = null;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "TransName").ToList();
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "TransName").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "TransName").ToList()[0].sColumn;
                                string sTransName = lstFieldsMapping.Where(x => x.sParameterName == "TransName").ToList()[0].sFocusFieldName;
                                int iMasterId = 0;
                                bool bIsValidFld = true;
                                // A numeric column is a tag master id and only has to be present
                                // in the tag pairs. A text column is read from the header.
                                if (int.TryParse(sColumn, out iMasterId))
                                {
                                    // Example: a column "105" is read as tag master id 105. That
                                    // id must be among the first row's tag pairs, or the field is
                                    // reported as not existing.
                                    if (!(lstIdNamePairs.Count > 0 && lstIdNamePairs.Where(x => x.ID == Convert.ToInt32(sColumn)).Count() > 0))
                                    {
                                        bIsValidFld = false;
                                    }
                                }
                                else
                                {
                                    List<IdNamePair> lstTransName = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                    if (lstTransName.Count > 0)
                                    {
                                        objEWayBillData.EWaybillNo = Convert.ToString(lstTransName[0].Tag);
                                    }
                                    else
                                    {
                                        bIsValidFld = false;
                                    }
                                }

                                if (bIsValidFld == false)
                                {
                                    sEWBErrorsIsValidFields += " " + sTransName + " field is not exist in header." + Environment.NewLine;
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill No field not created/mapped.");
                            }
                        }
                        #endregion

                        #region "SupplyType"
                        lstTempFldMapping = null;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "SupplyType").ToList();
                        string sSupplyTypeFocFld = string.Empty;
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "SupplyType").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "SupplyType").ToList()[0].sColumn;
                                sSupplyTypeFocFld = lstFieldsMapping.Where(x => x.sParameterName == "SupplyType").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstSupplyType = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstSupplyType.Count > 0)
                                {
                                    // Supply, sub and doc types are read with Convert.ToInt32. A
                                    // non-numeric tag throws and is caught by the outer catch,
                                    // which blocks the save.
                                    objEWayBillData.SupplyType = Convert.ToInt32(lstSupplyType[0].Tag);
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sSupplyTypeFocFld + " field value is mandatory." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill Supply Type field not created/mapped.");
                        }
                        #endregion

                        #region "SubType"
                        lstTempFldMapping = null;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "SubType").ToList();
                        string sSubTypeFocFld = string.Empty;
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "SubType").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "SubType").ToList()[0].sColumn;
                                sSubTypeFocFld = lstFieldsMapping.Where(x => x.sParameterName == "SubType").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstSubType = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstSubType.Count > 0)
                                {
                                    // Same conversion as SupplyType. The value feeds the doc type
                                    // matrix below.
                                    objEWayBillData.SubType = Convert.ToInt32(lstSubType[0].Tag);
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sSubTypeFocFld + " field value is mandatory." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill Sub Type field not created/mapped.");
                        }
                        #endregion

                        #region "DocType"
                        lstTempFldMapping = null;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "DocType").ToList();
                        string sDocTypeFocFld = string.Empty;
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "DocType").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "DocType").ToList()[0].sColumn;
                                sDocTypeFocFld = lstFieldsMapping.Where(x => x.sParameterName == "DocType").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstDocType = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstDocType.Count > 0)
                                {
                                    // Same conversion as SupplyType. The value is checked against
                                    // the sub type in the matrix below.
                                    objEWayBillData.DocType = Convert.ToInt32(lstDocType[0].Tag);
                                }
                                else
                                {
                                    sEWBErrorsIsValidFields += " " + sDocTypeFocFld + " field value is mandatory." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill Doc Type field not created/mapped.");
                        }
                        #endregion

                        #region "TransactionType"
                        lstTempFldMapping = null;
                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "TransactionType").ToList();
                        string sTransactionTypeFocFld = string.Empty;
                        if (lstTempFldMapping.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "TransactionType").ToList()[0].sColumn))
                            {
                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "TransactionType").ToList()[0].sColumn;
                                sTransactionTypeFocFld = lstFieldsMapping.Where(x => x.sParameterName == "TransactionType").ToList()[0].sFocusFieldName;

                                List<IdNamePair> lstTransactionType = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sColumn).ToList()[0].Id | (int)FieldId.STRING)).ToList();
                                if (lstTransactionType.Count > 0)
                                {
                                    // A non-numeric value throws, as with the other type fields.
                                    objEWayBillData.TransactionType = Convert.ToInt32(lstTransactionType[0].Tag);
                                }
                                // A transaction type that is missing or 0 is reported.
                                if (!(objEWayBillData.TransactionType > 0))
                                {
                                    sEWBErrorsIsValidFields += " " + sTransactionTypeFocFld + " field value is mandatory." + Environment.NewLine;
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : E-Way Bill Transaction Type field not created/mapped.");
                        }
                        #endregion

                        string sMsg = string.Empty;
                        // Types above 1 (non-regular) get extra field checks from preferences. The
                        // returned text is appended as-is.
                        if (objEWayBillData.TransactionType > 1)
                        {
                            // ExportType is the ex_tp value read earlier. The fifth argument is
                            // passed as 0.
                            sMsg = objBLPref.TransTypeFieldsCheck(iCompId, objEWayBillData.TransactionType,
                                                                            iVoucherType, iBookId, 0, objEWayBillData.ExportType);
                            sEWBErrorsMandFields = sEWBErrorsMandFields + sMsg;
                        }

                        // Ship-to fields are required for "bill to / dispatch from" and for the
                        // combined type. On a sales credit note the direction is reversed, so
                        // "bill from / dispatch to" is used. The dispatch-from block below mirrors
                        // this.
                        if (((sBusinessType == "CN-Sales") && (objEWayBillData.TransactionType == (int)EWBTransType.BillFrmDispatchTo)) ||
                            ((sBusinessType != "CN-Sales") && (objEWayBillData.TransactionType == (int)EWBTransType.BillToDispatchFrm)) ||
                             objEWayBillData.TransactionType == (int)EWBTransType.CombBillFrmDispatchTo)
                        {
                            // Each caption is used in the messages, and each column is looked up
                            // as a header field. An empty column skips that field with only a log
                            // line.
                            string sShipToStateErrMsg = string.Empty;
                            string sShipToStateFld = string.Empty;
                            string sShipToCityErrMsg = string.Empty;
                            string sShipToCityFld = string.Empty;
                            string sShipToPinErrMsg = string.Empty;
                            string sShipToPinFld = string.Empty;

                            #region "EINV Section Table ShipTo State, City & Pin"
                            // Field names come from the e-invoice SHIPPING section when that
                            // mapping is active. Otherwise they come from the e-way bill parameter
                            // mapping.
                            if (bEWBValFromEINV)
                            {
                                IEnumerable<EInvoiceMapping> lstFilter = lstSection.Where(x => x.iBDSIPRE == (int)BDSIPRE.SHIPPING);
                                if (lstFilter.Count() > 0)
                                {
                                    // Stcd, Loc and Pin are the e-invoice column names this
                                    // mapping uses for state, city and PIN. A row with a blank
                                    // column leaves that field unmapped.
                                    if (lstFilter.Where(x => x.sEInvoiceColumn == "Stcd").Count() > 0)
                                    {
                                        if (!string.IsNullOrWhiteSpace(lstFilter.Where(x => x.sEInvoiceColumn == "Stcd").ToList()[0].sColumn))
                                        {
                                            sShipToStateErrMsg = lstFilter.Where(x => x.sEInvoiceColumn == "Stcd").ToList()[0].sFocusFieldName;
                                            sShipToStateFld = lstFilter.Where(x => x.sEInvoiceColumn == "Stcd").ToList()[0].sColumn;
                                        }
                                    }

                                    if (lstFilter.Where(x => x.sEInvoiceColumn == "Loc").Count() > 0)
                                    {
                                        if (!string.IsNullOrWhiteSpace(lstFilter.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sColumn))
                                        {
                                            sShipToCityErrMsg = lstFilter.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sFocusFieldName;
                                            sShipToCityFld = lstFilter.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sColumn;
                                        }
                                    }

                                    if (lstFilter.Where(x => x.sEInvoiceColumn == "Pin").Count() > 0)
                                    {
                                        if (!string.IsNullOrWhiteSpace(lstFilter.Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sColumn))
                                        {
                                            sShipToPinErrMsg = lstFilter.Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sFocusFieldName;
                                            sShipToPinFld = lstFilter.Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sColumn;
                                        }
                                    }
                                }
                            }
                            else
                            #endregion
                            {
                                // Plain e-way bill mapping: the ShipToState, ShipToCity and
                                // ShipToPIN rows supply caption and column.
                                lstTempFldMapping = null;
                                lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "ShipToState").ToList();
                                if (lstTempFldMapping.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "ShipToState").ToList()[0].sColumn))
                                    {
                                        sShipToStateErrMsg = lstFieldsMapping.Where(x => x.sParameterName == "ShipToState").ToList()[0].sFocusFieldName;
                                        sShipToStateFld = lstFieldsMapping.Where(x => x.sParameterName == "ShipToState").ToList()[0].sColumn;
                                    }
                                }

                                lstTempFldMapping = null;
                                lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "ShipToCity").ToList();
                                if (lstTempFldMapping.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sColumn))
                                    {
                                        sShipToCityErrMsg = lstFieldsMapping.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sFocusFieldName;
                                        sShipToCityFld = lstFieldsMapping.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sColumn;
                                    }
                                }

                                lstTempFldMapping = null;
                                lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "ShipToPIN").ToList();
                                if (lstTempFldMapping.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sColumn))
                                    {
                                        sShipToPinErrMsg = lstFieldsMapping.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sFocusFieldName;
                                        sShipToPinFld = lstFieldsMapping.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sColumn;
                                    }
                                }
                            }

                            #region "ShipToState"
                            if (!string.IsNullOrWhiteSpace(sShipToStateFld))
                            {
                                // The column name is turned into a header field id here, rather
                                // than taken from lstHeaderFlds.
                                int iTempFieldid = objBLGen.getFieldId(iCompId, iVoucherType, sShipToStateFld, (int)FieldType.HEADER);
                                List<IdNamePair> lstValues = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | (int)FieldId.STRING)).ToList();

                                if (lstValues.Count > 0)
                                {
                                    int ipoistate = 0;
                                    // A non-numeric value leaves 0, which counts as not selected.
                                    if (int.TryParse(Convert.ToString(lstValues[0].Tag), out ipoistate)) { }

                                    objEWayBillData.iShipToState = ipoistate;
                                }

                                if (!(objEWayBillData.iShipToState > 0))
                                {
                                    sEWBErrorsMandFields += " " + sShipToStateErrMsg + " selection is mandatory." + Environment.NewLine;
                                }
                                else
                                {
                                    // The state name is needed for the PIN-to-state match at the
                                    // end of this block.
                                    objEWayBillData.sShipToState = objBLGen.GetStatenameFromMasterID(objEWayBillData.iShipToState);
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill ShipToState field not created/mapped.");
                            }
                            #endregion

                            #region "ShipToCity"
                            if (!string.IsNullOrWhiteSpace(sShipToCityFld))
                            {
                                int iTempFieldid = objBLGen.getFieldId(iCompId, iVoucherType, sShipToCityFld, (int)FieldType.HEADER);
                                List<IdNamePair> lstValues = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | (int)FieldId.STRING)).ToList();

                                sError = string.Empty;
                                int iTemp = objBLGen.GetFieldMasterLink(iCompId, sShipToCityFld, ref sError);

                                // If the city field links to a master, the value is a master id
                                // and is replaced by that master's sName. Otherwise the value is
                                // free text and only has to be non-empty.
                                if (iTemp > 0)
                                {
                                    if (lstValues.Count > 0)
                                    {
                                        objEWayBillData.sShipToCity = Convert.ToString(lstValues[0].Tag);
                                    }

                                    int iCityId = 0;
                                    // Example: "57" is taken as city master id 57. Free text
                                    // leaves iShipToCity as it was, and the city is reported as
                                    // not selected unless that value is above 0.
                                    if (int.TryParse(objEWayBillData.sShipToCity, out iCityId))
                                    {
                                        objEWayBillData.iShipToCity = iCityId;
                                    }

                                    if (!(objEWayBillData.iShipToCity > 0))
                                    {
                                        sEWBErrorsMandFields += " " + sShipToCityErrMsg + " selection is mandatory." + Environment.NewLine;
                                    }

                                    sError = string.Empty;
                                    // Replaces the id text with the linked master's sName. This
                                    // runs even when no city was selected.
                                    objEWayBillData.sShipToCity = objBLGen.GetMasterTagFieldValue(iCompId, iTemp, objEWayBillData.iShipToCity, "sName", ref sError);
                                }
                                else
                                {
                                    if (lstValues.Count > 0)
                                    {
                                        objEWayBillData.sShipToCity = Convert.ToString(lstValues[0].Tag);
                                    }

                                    // A city field without a master link only has to be non-empty.
                                    if (string.IsNullOrEmpty(objEWayBillData.sShipToCity))
                                    {
                                        sEWBErrorsMandFields += " " + sShipToCityErrMsg + " field value is mandatory." + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill ShipToCity field not created/mapped.");
                            }
                            #endregion

                            #region "ShipToPin"
                            if (!string.IsNullOrWhiteSpace(sShipToPinFld))
                            {
                                int iTempFieldid = objBLGen.getFieldId(iCompId, iVoucherType, sShipToPinFld, (int)FieldType.HEADER);
                                List<IdNamePair> lstValues = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | (int)FieldId.STRING)).ToList();

                                if (lstValues.Count > 0)
                                {
                                    // Stored as entered. Spaces are not stripped, unlike for the
                                    // delivery PIN.
                                    objEWayBillData.sShipToPin = Convert.ToString(lstValues[0].Tag);
                                }

                                if (string.IsNullOrWhiteSpace(objEWayBillData.sShipToPin))
                                {
                                    sEWBErrorsMandFields += " " + sShipToPinErrMsg + " field value is mandatory." + Environment.NewLine;
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill ShipToPIN field not created/mapped.");
                            }
                            #endregion

                            sError = string.Empty;
                            // Classifies the ship-to state as another country, another territory
                            // or a normal state, which decides the PIN rule below.
                            int iToplace = objBLGen.GetPlaceOfSupplyTIN(objEWayBillData.iShipToState, ref sError);

                            // Ship-to states that resolve to another country or another territory
                            // need PIN 999999. Another country is not allowed for deemed exports.
                            // A PIN that does not parse counts as 0, so it is rejected.
                            if (iToplace == (int)ApplicableSez.OTHERCOUNTRY)
                            {
                                if (objEWayBillData.ExportType == (int)EWBExportType.DeemedExport)
                                {
                                    sEWBErrorsMandFields += "Ship To State can not be other country for Deemed Exports." + Environment.NewLine;
                                }
                                else
                                {
                                    int iTempPin = 0;
                                    if (int.TryParse(objEWayBillData.sShipToPin, out iTempPin))
                                    {
                                    }

                                    if (iTempPin != 999999)
                                    {
                                        sEWBErrorsMandFields += "Ship To State selected is ‘OTHER COUNTRY’. Ship To PIN code must be 999999." + Environment.NewLine;
                                    }
                                }
                            }
                            else if (iToplace == (int)ApplicableSez.OTHERTERRITORY)
                            {
                                int iTempPin = 0;
                                if (int.TryParse(objEWayBillData.sShipToPin, out iTempPin))
                                {
                                }

                                if (iTempPin != 999999)
                                {
                                    sEWBErrorsMandFields += "Ship To State selected is ‘OTHER TERRITORY’. Ship To PIN code must be 999999." + Environment.NewLine;
                                }
                            }
                            else
                            {
                                #region "ShipTo State & Pin Validation"
                                int iPinNameT1 = 0;
                                // The ship-to PIN goes in as entered, so the state lookup sees any
                                // spaces the user typed.
                                iPinNameT1 = objBLGen.GetPincode_fromState(objEWayBillData.sShipToState, objEWayBillData.sShipToPin);

                                // 0 means the PIN does not belong to the ship-to state. Only 0 is
                                // rejected here, while the pay-PIN check above also rejects
                                // negative values.
                                if (iPinNameT1 == 0)
                                {
                                    sEWBErrorsMandFields += "Ship To State (" + objEWayBillData.sShipToState + ") and Ship To PIN (" + objEWayBillData.sShipToPin + ") does not match." + Environment.NewLine;
                                }
                                #endregion
                            }
                        }

                        #region "DispatchFrom"
                        if (((sBusinessType == "CN-Sales") && (objEWayBillData.TransactionType == (int)EWBTransType.BillToDispatchFrm))
                            || ((sBusinessType != "CN-Sales") && (objEWayBillData.TransactionType == (int)EWBTransType.BillFrmDispatchTo)) ||
                             objEWayBillData.TransactionType == (int)EWBTransType.CombBillFrmDispatchTo)
                        {
                            // Same caption and column pairs as for ship-to, taken from the
                            // DISPATCH rows or from the DispatchFrom parameters.
                            string sDispatchFromStateErrMsg = string.Empty;
                            string sDispatchFromStateFld = string.Empty;
                            string sDispatchFromCityErrMsg = string.Empty;
                            string sDispatchFromCityFld = string.Empty;
                            string sDispatchFromPinErrMsg = string.Empty;
                            string sDispatchFromPinFld = string.Empty;

                            #region "EINV Section Table ShipFrom State, City & Pin"
                            if (bEWBValFromEINV)
                            {
                                IEnumerable<EInvoiceMapping> lstFilter = lstSection.Where(x => x.iBDSIPRE == (int)BDSIPRE.DISPATCH);
                                if (lstFilter.Count() > 0)
                                {
                                    if (lstFilter.Where(x => x.sEInvoiceColumn == "Stcd").Count() > 0)
                                    {
                                        if (!string.IsNullOrWhiteSpace(lstFilter.Where(x => x.sEInvoiceColumn == "Stcd").ToList()[0].sColumn))
                                        {
                                            sDispatchFromStateErrMsg = lstFilter.Where(x => x.sEInvoiceColumn == "Stcd").ToList()[0].sFocusFieldName;
                                            sDispatchFromStateFld = lstFilter.Where(x => x.sEInvoiceColumn == "Stcd").ToList()[0].sColumn;
                                        }
                                    }

                                    if (lstFilter.Where(x => x.sEInvoiceColumn == "Loc").Count() > 0)
                                    {
                                        if (!string.IsNullOrWhiteSpace(lstFilter.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sColumn))
                                        {
                                            sDispatchFromCityErrMsg = lstFilter.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sFocusFieldName;
                                            sDispatchFromCityFld = lstFilter.Where(x => x.sEInvoiceColumn == "Loc").ToList()[0].sColumn;
                                        }
                                    }

                                    if (lstFilter.Where(x => x.sEInvoiceColumn == "Pin").Count() > 0)
                                    {
                                        if (!string.IsNullOrWhiteSpace(lstFilter.Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sColumn))
                                        {
                                            sDispatchFromPinErrMsg = lstFilter.Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sFocusFieldName;
                                            sDispatchFromPinFld = lstFilter.Where(x => x.sEInvoiceColumn == "Pin").ToList()[0].sColumn;
                                        }
                                    }
                                }
                            }
                            else
                            #endregion
                            {
                                lstTempFldMapping = null;
                                lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromState").ToList();
                                if (lstTempFldMapping.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sColumn))
                                    {
                                        sDispatchFromStateErrMsg = lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sFocusFieldName;
                                        sDispatchFromStateFld = lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sColumn;
                                    }
                                }

                                lstTempFldMapping = null;
                                lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromCity").ToList();
                                if (lstTempFldMapping.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sColumn))
                                    {
                                        sDispatchFromCityErrMsg = lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sFocusFieldName;
                                        sDispatchFromCityFld = lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sColumn;
                                    }
                                }

                                lstTempFldMapping = null;
                                lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromPIN").ToList();
                                if (lstTempFldMapping.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sColumn))
                                    {
                                        sDispatchFromPinErrMsg = lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sFocusFieldName;
                                        sDispatchFromPinFld = lstFieldsMapping.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sColumn;
                                    }
                                }
                            }

                            #region "DispatchFromState"
                            if (!string.IsNullOrWhiteSpace(sDispatchFromStateFld))
                            {
                                int iTempFieldid = objBLGen.getFieldId(iCompId, iVoucherType, sDispatchFromStateFld, (int)FieldType.HEADER);
                                List<IdNamePair> lstValues = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | (int)FieldId.STRING)).ToList();

                                if (lstValues.Count > 0)
                                {
                                    int ipoistate = 0;
                                    // As for ship-to, text or an empty value leaves 0, which is
                                    // reported as not selected.
                                    if (int.TryParse(Convert.ToString(lstValues[0].Tag), out ipoistate)) { }

                                    objEWayBillData.iDispatchFromState = ipoistate;
                                }
                                if (!(objEWayBillData.iDispatchFromState > 0))
                                {
                                    sEWBErrorsMandFields += " " + sDispatchFromStateErrMsg + " selection is mandatory." + Environment.NewLine;
                                }
                                else
                                {
                                    objEWayBillData.sDispatchFromState = objBLGen.GetStatenameFromMasterID(objEWayBillData.iDispatchFromState);
                                }

                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill DispatchFromState field not created/mapped.");
                            }
                            #endregion

                            #region "DispatchFromCity"
                            if (!string.IsNullOrWhiteSpace(sDispatchFromCityFld))
                            {
                                int iTempFieldid = objBLGen.getFieldId(iCompId, iVoucherType, sDispatchFromCityFld, (int)FieldType.HEADER);
                                List<IdNamePair> lstValues = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | (int)FieldId.STRING)).ToList();

                                sError = string.Empty;
                                // A linked master means the value is a city master id, which is
                                // replaced by its sName below. Otherwise the value is free text.
                                int iTemp = objBLGen.GetFieldMasterLink(iCompId, sDispatchFromCityFld, ref sError);

                                if (iTemp > 0)
                                {
                                    if (lstValues.Count > 0)
                                    {
                                        objEWayBillData.sDispatchFromCity = Convert.ToString(lstValues[0].Tag);
                                    }

                                    int iCityId = 0;
                                    if (int.TryParse(objEWayBillData.sDispatchFromCity, out iCityId))
                                    {
                                        objEWayBillData.iDispatchFromCity = iCityId;
                                    }

                                    if (!(objEWayBillData.iDispatchFromCity > 0))
                                    {
                                        sEWBErrorsMandFields += " " + sDispatchFromCityErrMsg + " selection is mandatory." + Environment.NewLine;
                                    }

                                    sError = string.Empty;
                                    // Runs even when no city was selected, as for ship-to.
                                    objEWayBillData.sDispatchFromCity = objBLGen.GetMasterTagFieldValue(iCompId, iTemp, objEWayBillData.iDispatchFromCity, "sName", ref sError);
                                }
                                else
                                {
                                    if (lstValues.Count > 0)
                                    {
                                        objEWayBillData.sDispatchFromCity = Convert.ToString(lstValues[0].Tag);
                                    }
                                    if (string.IsNullOrEmpty(objEWayBillData.sDispatchFromCity))
                                    {
                                        sEWBErrorsMandFields += " " + sDispatchFromCityErrMsg + "  field value is mandatory." + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill DispatchFromCity field not created/mapped.");
                            }
                            #endregion

                            #region "DispatchFromPin"
                            if (!string.IsNullOrWhiteSpace(sDispatchFromPinFld))
                            {
                                int iTempFieldid = objBLGen.getFieldId(iCompId, iVoucherType, sDispatchFromPinFld, (int)FieldType.HEADER);
                                List<IdNamePair> lstValues = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | (int)FieldId.STRING)).ToList();

                                if (lstValues.Count > 0)
                                {
                                    objEWayBillData.sDispatchFromPin = Convert.ToString(lstValues[0].Tag);
                                }

                                if (string.IsNullOrWhiteSpace(objEWayBillData.sDispatchFromPin))
                                {
                                    sEWBErrorsMandFields += " " + sDispatchFromPinErrMsg + " field value is mandatory." + Environment.NewLine;
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill DispatchFromPIN field not created/mapped.");
                            }
                            #endregion

                            // Only 0 is rejected, as for ship-to. The check runs even when the
                            // dispatch fields are not mapped, using whatever state name and PIN
                            // objEWayBillData holds.
                            int iDisStateTin = objBLGen.GetPincode_fromState(objEWayBillData.sDispatchFromState, objEWayBillData.sDispatchFromPin);
                            if (iDisStateTin == 0)
                            {
                                sEWBErrorsMandFields += "Dispatch From State and Dispatch To PIN does not match." + Environment.NewLine;
                            }
                        }
                        #endregion

                        #region OtherMandatoryFields

                        // Checks that the supply direction fits the document. SEZ-unit purchases
                        // may not be outward. SEZ or deemed-export sales, and credit notes, may
                        // not be inward. Debit notes may not be outward.
                        if (sReturnType == "GSTR2" && iNOD == (int)ApplicableSez.SEZUNIT)
                        {
                            if (objEWayBillData.SupplyType == (int)EWBSupplyType.OUTWARD)
                            {
                                lstErrorLines.Add("Supply Type selection is wrong.");
                                bIsSupplyTypeValidate = true;
                            }
                        }
                        else if (sReturnType == "GSTR1" && (iNOD == (int)ApplicableSez.SEZUNIT || iNOD == (int)ApplicableSez.DEEMEDEXPORT))
                        {
                            if (objEWayBillData.SupplyType == (int)EWBSupplyType.INWARD)
                            {
                                lstErrorLines.Add("Supply Type selection is wrong.");
                                bIsSupplyTypeValidate = true;
                            }
                        }

                        // The credit and debit note checks run whatever the return type, so a note
                        // can also be caught by the SEZ checks above.
                        if (lstCRedit.Where(x => x.ID == iVoucherType).Count() > 0)
                        {
                            if (objEWayBillData.SupplyType == (int)EWBSupplyType.OUTWARD)
                            {
                                lstErrorLines.Add("Supply Type selection is wrong.");
                                bIsSupplyTypeValidate = true;
                            }
                        }

                        if (lstDebit.Where(x => x.ID == iVoucherType).Count() > 0)
                        {
                            if (objEWayBillData.SupplyType == (int)EWBSupplyType.INWARD)
                            {
                                lstErrorLines.Add("Supply Type selection is wrong.");
                                bIsSupplyTypeValidate = true;
                            }
                        }

                        // The sub type and doc type matrix runs only when the supply direction
                        // passed. This avoids piling doc type errors on top of a wrong direction.
                        if (!bIsSupplyTypeValidate)
                        {
                            // Only INWARD and OUTWARD are handled, and any other supply type skips
                            // the matrix with no message. Within each sub type, the listed doc
                            // types are refused and every other doc type passes.
                            if (objEWayBillData.SupplyType == (int)EWBSupplyType.INWARD)
                            {
                                if (objEWayBillData.SubType == (int)EWBSubtype.Supply)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.DeliveryChallan ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Import)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.DeliveryChallan ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.For_Own_Use)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Job_Work_Returns)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Sales_Return)
                                {
                                    // Inward sales returns accept only a delivery challan.
                                    if (!(objEWayBillData.DocType == (int)EWBDocType.DeliveryChallan))
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Others)
                                {
                                    // Others is the only sub type where a doc type that passes
                                    // also requires the sub supply description.
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                    else
                                    {
                                        lstTempFldMapping = null;
                                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList();
                                        if (lstTempFldMapping.Count > 0)
                                        {
                                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sColumn))
                                            {
                                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sColumn;
                                                string sSubSupplyDescFld = lstFieldsMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sFocusFieldName;

                                                // The description column is turned into a header
                                                // field id, as for the address fields.
                                                int iTempFieldid = objBLGen.getFieldId(iCompId, iVoucherType, sColumn, (int)FieldType.HEADER);
                                                List<IdNamePair> lstValues = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | (int)FieldId.STRING)).ToList();
                                                if (lstValues.Count > 0)
                                                {
                                                    objEWayBillData.sSubSupplyDescription = Convert.ToString(lstValues[0].Tag);
                                                    if (!string.IsNullOrWhiteSpace(objEWayBillData.sSubSupplyDescription))
                                                    {
                                                        // The sub supply description for sub type "Others"
                                                        // must be 1 to 20 characters. Example: 21 characters
                                                        // is rejected.
                                                        if (objEWayBillData.sSubSupplyDescription.Length > 20)
                                                        {
                                                            lstErrorLines.Add("Sub Supply Description (" + sSubSupplyDescFld + ") length can not exceed 20.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lstErrorLines.Add("Sub Supply Description (" + sSubSupplyDescFld + ") is mandatory.");
                                                    }
                                                }
                                                else
                                                {
                                                    // The field is mapped but has no value in the
                                                    // header, so both the not-exist and the not-mapped
                                                    // messages are added.
                                                    sEWBErrorsIsValidFields += " Sub Supply Description (" + sSubSupplyDescFld + ") field is not exist in header." + Environment.NewLine;
                                                    sEWBErrorsMandFields += "Sub Supply Description field is not mapped." + Environment.NewLine;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // There is no mapping row at all for the description.
                                            sEWBErrorsMandFields += "Sub Supply Description field is not mapped." + Environment.NewLine;
                                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Sub Supply Description field not created/mapped.");
                                        }
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.SKD_CKD_Lots)
                                {
                                    // Inward SKD/CKD lots refuse only Others and credit notes.
                                    // Outward ones also refuse a bill of entry.
                                    if (objEWayBillData.DocType == (int)EWBDocType.Others || objEWayBillData.DocType == (int)EWBDocType.CreditNote)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Exhibition_Orfairs)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    // Sub types handled only for outward supply, such as Export,
                                    // Job_Work, Line_Sales and Recipient_Not_Known, are reported
                                    // here.
                                    sEWBErrorsMandFields += " Sub Type selection is wrong." + Environment.NewLine;
                                }
                            }
                            else if (objEWayBillData.SupplyType == (int)EWBSupplyType.OUTWARD)
                            {
                                if (objEWayBillData.SubType == (int)EWBSubtype.Supply)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.DeliveryChallan ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Export)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.DeliveryChallan ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Job_Work)
                                {
                                    // Outward job work accepts only a delivery challan.
                                    if (!(objEWayBillData.DocType == (int)EWBDocType.DeliveryChallan))
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.For_Own_Use)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Job_Work_Returns)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Others)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                    else
                                    {
                                        lstTempFldMapping = null;
                                        lstTempFldMapping = lstFieldsMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList();
                                        if (lstTempFldMapping.Count > 0)
                                        {
                                            if (!string.IsNullOrEmpty(lstFieldsMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sColumn))
                                            {
                                                string sColumn = lstFieldsMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sColumn;
                                                string sSubSupplyDescFld = lstFieldsMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sFocusFieldName;

                                                int iTempFieldid = objBLGen.getFieldId(iCompId, iVoucherType, sColumn, (int)FieldType.HEADER);
                                                List<IdNamePair> lstValues = objTrans.HeaderExtra.Where(x => x.ID == (iTempFieldid | (int)FieldId.STRING)).ToList();
                                                if (lstValues.Count > 0)
                                                {
                                                    objEWayBillData.sSubSupplyDescription = Convert.ToString(lstValues[0].Tag);
                                                    if (!string.IsNullOrWhiteSpace(objEWayBillData.sSubSupplyDescription))
                                                    {
                                                        if (objEWayBillData.sSubSupplyDescription.Length > 20)
                                                        {
                                                            lstErrorLines.Add("Sub Supply Description (" + sSubSupplyDescFld + ") length can not exceed 20.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lstErrorLines.Add("Sub Supply Description (" + sSubSupplyDescFld + ") is mandatory.");
                                                    }
                                                }
                                                else
                                                {
                                                    sEWBErrorsIsValidFields += " Sub Supply Description (" + sSubSupplyDescFld + ") field is not exist in header." + Environment.NewLine;
                                                    sEWBErrorsMandFields += "Sub Supply Description field is not mapped." + Environment.NewLine;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            sEWBErrorsMandFields += "Sub Supply Description field is not mapped." + Environment.NewLine;
                                            FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsTriggersW] IsValidEWayBillEntry : E-Way Bill Sub Supply Description field not created/mapped.");
                                        }
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.SKD_CKD_Lots)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Line_Sales)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Recipient_Not_Known)
                                {
                                    // Recipient not known still accepts Others and delivery
                                    // challans.
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else if (objEWayBillData.SubType == (int)EWBSubtype.Exhibition_Orfairs)
                                {
                                    if (objEWayBillData.DocType == (int)EWBDocType.TaxInvoice ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfSupply ||
                                        objEWayBillData.DocType == (int)EWBDocType.BillOfEntry ||
                                        objEWayBillData.DocType == (int)EWBDocType.CreditNote ||
                                        objEWayBillData.DocType == (int)EWBDocType.Others)
                                    {
                                        sEWBErrorsMandFields += " Doc Type selection is wrong." + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    // Import and Sales_Return, which are handled only for inward
                                    // supply, are reported here for outward supply, as is any
                                    // other sub type not listed.
                                    sEWBErrorsMandFields += " Sub Type selection is wrong." + Environment.NewLine;
                                }
                            }
                        }
                        #endregion

                        // No product data (no sales rows, or the lookup failed) blocks the save
                        // with "Select Item".
                        if (lstValProduct == null || lstValProduct.Count == 0)
                        {
                            // This is shown and returned at once, before the buffered errors, so
                            // none of the other messages appear for this save.
                            MessageBox.Show("Select Item", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }

                        lstEWayBill.ForEach(x =>
                        {
                            // Each line takes units and HSN from the first product record with the
                            // same master id. The [0] lookup expects every line's product to be
                            // present in lstValProduct.
                            x.sUnits = lstValProduct.Where(y => y.iMasterId == Convert.ToInt32(x.sProduct)).ToList()[0].Units;
                            x.sHSN = lstValProduct.Where(y => y.iMasterId == Convert.ToInt32(x.sProduct)).ToList()[0].HSN;
                        });
                        // The product validator runs only while bValidations is false.
                        if (!bValidations)
                        {
                            // The merged records below carry only the listed fields, not
                            // iMasterId. The unit and HSN lookup above therefore has to run before
                            // this step.
                            if (lstValProduct.Count > 0)
                            {
                                // Duplicate product records are merged on all the listed fields. A
                                // product that appears on several rows is then validated once.
                                // Errors are also made distinct below.
                                lstValProduct = lstValProduct.GroupBy(x => new { x.Name, x.HSN, x.ProductCode, x.Units, x.FUnits, x.ProdCategory, x.IsServc })
                                                             .Select(y => new ValidateProduct
                                                             {
                                                                 Name = y.Key.Name,
                                                                 HSN = y.Key.HSN,
                                                                 ProductCode = y.Key.ProductCode,
                                                                 Units = y.Key.Units,
                                                                 FUnits = y.Key.FUnits,
                                                                 ProdCategory = y.Key.ProdCategory,
                                                                 IsServc = y.Key.IsServc

                                                             }).ToList();

                                int iSeviceSacLength = 0;

                                // From this document date onward, the product validator is passed
                                // 6 as iSeviceSacLength. Earlier dates pass 0.
                                if (iDocumentDate >= 132515841)
                                {
                                    iSeviceSacLength = 6;
                                }

                                GSTRValidate bllVal = new GSTRValidate();
                                // The validator receives the merged products, the SAC length,
                                // bLowerVersion, the last-year turnover from preferences or the
                                // tag, two false flags and GSTR3B as the tax type.
                                List<string> lstErrors = bllVal.GSTRValidateProduct(lstValProduct, ref sError, iSeviceSacLength, bLowerVersion, objPref.fAggregateTurnOverLFY,
                    false, false, (int)GSTTaxtype.GSTR3B);

                                // A null result is treated like no errors. Each message is added
                                // to lstErrorLines without a newline.
                                if (lstErrors != null)
                                {
                                    if (lstErrors.Count > 0)
                                    {
                                        lstErrors = lstErrors.Distinct().ToList();
                                        foreach (string s in lstErrors)
                                        {
                                            lstErrorLines.Add(s);
                                        }
                                    }
                                }
                            }
                        }

                        // Filled once per sales row in the loop below. The final report only runs
                        // when it has entries.
                        List<EWayBillTaxes> lstEInvoiceTax = new List<EWayBillTaxes>();
                        List<double> lstTaxesAllow = new List<double>();
                        // GST rates accepted for a line, in percent. IGST must be in this list.
                        // For CGST plus SGST, their sum must be. Example: 9 + 9 = 18 is accepted
                        // and 7 + 7 = 14 is not.
                        lstTaxesAllow.Add(0);
                        lstTaxesAllow.Add(0.1);
                        lstTaxesAllow.Add(0.25);
                        lstTaxesAllow.Add(1);
                        lstTaxesAllow.Add(1.5);
                        lstTaxesAllow.Add(3);
                        lstTaxesAllow.Add(5);
                        lstTaxesAllow.Add(6);
                        lstTaxesAllow.Add(7.5);
                        lstTaxesAllow.Add(12);
                        lstTaxesAllow.Add(18);
                        lstTaxesAllow.Add(28);

                        string sCGST = string.Empty;
                        string sSGST = string.Empty;
                        string sIGST = string.Empty;
                        string sCess = string.Empty;
                        string sTaxableVal = string.Empty;

                        // crt, srt, irt, csrt and txval are the parameters for the CGST, SGST,
                        // IGST, cess and taxable value captions, as the assignments below show.
                        List<GSTFieldsMapping> lstFldTax = lstFieldsMapping.Where(x => x.sParameterName == "crt"
                        || x.sParameterName == "srt"
                        || x.sParameterName == "irt"
                        || x.sParameterName == "csrt"
                        || x.sParameterName == "txval").ToList();

                        if (lstFldTax != null)
                        {
                            if (lstFldTax.Where(x => x.sParameterName == "crt").Count() > 0)
                            {
                                // "Inp" is stripped from the mapped field names so that the
                                // captions match the body column captions.
                                sCGST = lstFldTax.Where(x => x.sParameterName == "crt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                            }

                            if (lstFldTax.Where(x => x.sParameterName == "srt").Count() > 0)
                            {
                                sSGST = lstFldTax.Where(x => x.sParameterName == "srt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                            }

                            if (lstFldTax.Where(x => x.sParameterName == "irt").Count() > 0)
                            {
                                sIGST = lstFldTax.Where(x => x.sParameterName == "irt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                            }

                            if (lstFldTax.Where(x => x.sParameterName == "csrt").Count() > 0)
                            {
                                sCess = lstFldTax.Where(x => x.sParameterName == "csrt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                            }

                            if (lstFldTax.Where(x => x.sParameterName == "txval").Count() > 0)
                            {
                                sTaxableVal = lstFldTax.Where(x => x.sParameterName == "txval").ToList()[0].sFocusFieldName.Replace("Inp", "");
                            }
                        }

                        // Position in lstEWayBill, which holds sales rows only. It advances once
                        // per sales row, so each row's rates land on the entry created for that
                        // row in the first loop.
                        int iSalesRow = 0;
                        for (int i = 0; i < objTrans.BodyData.Count(); i++)
                        {
                            if (objTrans.BodyData[i].Sales != null)
                            {
                                int iRowNo = i;
                                decimal dCGSTRate = 0;
                                decimal dCGSTAmount = 0;
                                decimal dSGSTRate = 0;
                                decimal dSGSTAmount = 0;
                                decimal dIGSTRate = 0;
                                decimal dIGSTAmount = 0;
                                decimal dCessRate = 0;
                                decimal dCessAmount = 0;
                                decimal dTxValue = 0;
                                // Holds the Input of the taxable value column, or the worked-back
                                // taxable value. This value, not dTxValue, becomes TaxableValue in
                                // lstEInvoiceTax.
                                decimal ldummy = 0;

                                for (int miCol = 0; miCol < objTrans.BodyData[iRowNo].Sales.ScreenData.Count(); miCol++)
                                {
                                    string sCaption = objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].FieldName;

                                    // Rates come from the column Input and amounts from the column
                                    // Value. The fixed captions below are also matched when
                                    // bValidations is off. A later matching column overwrites an
                                    // earlier one.
                                    if (sCaption == sCGST)
                                    {
                                        // Input and Value are converted with Convert.ToDecimal. A
                                        // cell that cannot be converted throws, and the catch
                                        // blocks the save.
                                        dCGSTRate = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Input);
                                        dCGSTAmount = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Value);
                                    }
                                    else if (sCaption == sSGST)
                                    {
                                        dSGSTRate = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Input);
                                        dSGSTAmount = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Value);
                                    }
                                    else if (sCaption == sIGST)
                                    {
                                        dIGSTRate = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Input);
                                        dIGSTAmount = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Value);
                                    }
                                    else if (sCaption == sCess)
                                    {
                                        dCessRate = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Input);
                                        dCessAmount = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Value);
                                    }
                                    else if (sCaption == sTaxableVal)
                                    {
                                        ldummy = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Input);
                                        dTxValue = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Value);
                                    }

                                    // The fixed captions are checked after the mapped ones for the
                                    // same column. A column named CGST that is also the mapped
                                    // caption is therefore read twice, with the same result.
                                    if (!bValidations)
                                    {
                                        if (sCaption == "CGST")
                                        {
                                            dCGSTRate = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Input);
                                            dCGSTAmount = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Value);
                                        }

                                        else if (sCaption == "SGST")
                                        {
                                            dSGSTRate = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Input);
                                            dSGSTAmount = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Value);
                                        }

                                        else if (sCaption == "IGST")
                                        {
                                            dIGSTRate = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Input);
                                            dIGSTAmount = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Value);
                                        }

                                        else if (sCaption == "Cess")
                                        {
                                            dCessRate = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Input);
                                            dCessAmount = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Value);
                                        }

                                        else if (sCaption == "Taxable Value")
                                        {
                                            ldummy = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Input);
                                            dTxValue = Convert.ToDecimal(objTrans.BodyData[iRowNo].Sales.ScreenData[miCol].Value);
                                        }
                                    }
                                }

                                // With no taxable value column, it is worked back from tax.
                                // Example: IGST 18% with amount 180 gives 100 / 18 × 180 = 1000.
                                // CGST 9 + SGST 9 with amounts 90 + 90 gives 100 / 18 × 180 =
                                // 1000. With no tax rates, it stays 0.
                                if (dTxValue <= 0)
                                {
                                    if (dIGSTRate > decimal.Zero)
                                    {
                                        dTxValue = 100 / dIGSTRate * dIGSTAmount;
                                        ldummy = dTxValue;
                                    }
                                    else if (dCGSTRate > decimal.Zero && dSGSTRate > decimal.Zero)
                                    {
                                        dTxValue = 100 / (dCGSTRate + dSGSTRate) * (dCGSTAmount + dSGSTAmount);
                                        ldummy = dTxValue;
                                    }
                                }

                                if (!bValidations)
                                {
                                    // SEZ units and developers may carry IGST only. Any CGST or
                                    // SGST on a line is reported with its 1-based row number.
                                    if (iTypeofTaxpayers == (int)TaxpayerType.SEZUNIT
                                        || iTypeofTaxpayers == (int)TaxpayerType.DEVELOPERS)
                                    {
                                        if (dCGSTRate > decimal.Zero || dSGSTRate > decimal.Zero)
                                        {
                                            // i + 1 counts every body row, not only sales rows.
                                            // Example: a sales line in the third row of a voucher
                                            // is reported as Line No: 3.
                                            sEWBErrorsMandFields += "Line No: " + (i + 1) + " allow IGST tax rate only for SEZ unit or SEZ Developer(Supplier)." + Environment.NewLine;
                                        }
                                    }

                                    // IGST is checked when it is above 0. CGST and SGST are
                                    // checked only when IGST is 0 and both are above 0. Example:
                                    // CGST 9 with SGST 0 is not checked at all.
                                    if (dIGSTRate > decimal.Zero)
                                    {
                                        // Compared as double against the allowed list. Example:
                                        // 18.00m becomes 18.0 and matches, while 18.5 does not.
                                        if (!lstTaxesAllow.Contains(Convert.ToDouble(dIGSTRate)))
                                        {
                                            sEWBErrorsMandFields += "Line No: " + (i + 1) + " has invalid tax rate(s)." + Environment.NewLine;
                                        }
                                    }
                                    else if (dCGSTRate > decimal.Zero && dSGSTRate > decimal.Zero)
                                    {
                                        // CGST and SGST must be equal halves. Example: 9 and 9
                                        // pass, while 6 and 12 are reported even though they sum
                                        // to 18.
                                        if (dCGSTRate != dSGSTRate)
                                        {
                                            sEWBErrorsMandFields += "Line No: " + (i + 1) + " has CGST and SGST are different tax rates." + Environment.NewLine;
                                        }
                                        else
                                        {
                                            if (!lstTaxesAllow.Contains(Convert.ToDouble(dCGSTRate) + Convert.ToDouble(dSGSTRate)))
                                            {
                                                sEWBErrorsMandFields += "Line No: " + (i + 1) + " has invalid tax rate(s)." + Environment.NewLine;
                                            }
                                        }
                                    }
                                }

                                // These rates, together with HSN and units, decide which lines are
                                // merged before the 250-line limit.
                                lstEWayBill[iSalesRow].dCGSTRate = dCGSTRate;
                                lstEWayBill[iSalesRow].dSGSTRate = dSGSTRate;
                                lstEWayBill[iSalesRow].dIGSTRate = dIGSTRate;
                                lstEWayBill[iSalesRow].dCessRate = dCessRate;
                                iSalesRow++;

                                // TaxableAmount adds the taxable base and all four tax amounts.
                                // Example: 1000 + 90 + 90 + 0 + 0 gives 1180.
                                lstEInvoiceTax.Add(new EWayBillTaxes
                                {
                                    CGST = dCGSTRate,
                                    SGST = dCGSTRate,
                                    IGST = dCGSTRate,
                                    Cess = dCessRate,
                                    TaxableValue = ldummy,
                                    CGSTAmount = dCGSTAmount,
                                    SGSTAmount = dSGSTAmount,
                                    IGSTAmount = dIGSTAmount,
                                    CessAmount = dCessAmount,
                                    TaxableAmount = ldummy + dCGSTAmount + dSGSTAmount + dIGSTAmount + dCessAmount
                                });
                            }
                        }

                        // Lines are merged by HSN, units and all four rates, keeping the first of
                        // each group. The 250-line limit is applied after this merge. Example: 300
                        // rows in 2 HSN/rate combinations count as 2 lines.
                        lstEWayBill = lstEWayBill.GroupBy(x => new
                        { x.sHSN, x.sUnits, x.dCGSTRate, x.dSGSTRate, x.dIGSTRate, x.dCessRate })
                                        .Select(y => y.First()).ToList();

                        // This check comes before the error report. A voucher with too many merged
                        // lines therefore shows only this message and none of the buffered errors.
                        if (lstEWayBill.Count > 250)
                        {
                            MessageBox.Show("More than 250 lines are not allowed in E-Way bill", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }

                        // Errors are reported only when at least one sales row was processed.
                        if (lstEInvoiceTax.Count > 0)
                        {
                            // The field-exists errors go first, then the mandatory and value
                            // errors. lstErrorLines may already hold supply-type and product
                            // errors added earlier.
                            if (!string.IsNullOrEmpty(sEWBErrorsIsValidFields))
                            {
                                lstErrorLines.Add(sEWBErrorsIsValidFields);
                            }

                            if (!string.IsNullOrEmpty(sEWBErrorsMandFields))
                            {
                                lstErrorLines.Add(sEWBErrorsMandFields);
                            }

                            if (lstErrorLines.Count > 0)
                            {
                                for (int i = 0; i < lstErrorLines.Count; i++)
                                {
                                    // Entries are joined with no separator. The buffered strings
                                    // end in a newline, but the single messages added to
                                    // lstErrorLines do not, so they run into the next text.
                                    sValidateErrorMessage = sValidateErrorMessage + lstErrorLines[i];
                                }

                                if (!string.IsNullOrEmpty(sValidateErrorMessage.Trim()))
                                {
                                    MessageBox.Show(sValidateErrorMessage, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                // Blocks the save whenever any error line exists, even if the
                                // joined message is blank and nothing is shown.
                                return false;
                            }
                        }
                    }
                }

                // Also reached for vouchers with no body rows, and when the validation block was
                // skipped by the flags.
                return true;
            }
            catch (Exception ex)
            {
                // Shows the exception text as it is, and the next line appends it with a timestamp
                // to Focus8GSTEWayBill.log, the same file used for the mapping notes.
                MessageBox.Show(ex.Message, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] IsValidEWayBillEntry : " + ex.Message);
                return false;
            }
        }
    }
}
