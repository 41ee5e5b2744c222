/*
 * Validates a sales or purchase voucher for e-way billing before it is saved, starting from the
 * voucher JSON posted by the client. The voucher's first header entry supplies company, session
 * and version settings, and the remaining header entries and body rows are turned into product
 * ids, per-row tax rates and e-way bill header fields. The voucher's type must have a GST mapping;
 * the tax column names come from that mapping or from fixed defaults. The gathered data is passed
 * to ClsTriggersW.IsValidEWayBillEntry, and its message decides the string returned. Results are
 * also written to Session (tax rows, product array, header, popup flag, validation text), so later
 * requests in the same session read the state this call leaves.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Focus.Common.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using System.Xml.XPath;


namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        #region Method to GET EwayBillingData
        /// <summary>
        /// Method to GET EwayBillingData
        /// </summary>
        /// <param name="bFocusVersion"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        [ValidateInput(false)]
        public string EwayBillingData(bool bFocusVersion, string sF8Session, int iCompanyId, int iHeaderId, string sDocNumber, int iVoucherType, int iFATag, int iVoucherDate, int iBook, string[] sArrProducts, EWayBillHeader objEWayBillHeader, List<EWayBillTaxes> lstTaxesTemp, List<IdNamePair> lstMsterFields, string StateName, string objVoucher)
        {
            // Times the whole call so the elapsed time can be written to the company log at the
            // end, whatever branch the validation takes.
            Stopwatch overallWatch = new Stopwatch();
            overallWatch.Start();

            // Clears any validation message from an earlier call so a stale error is not shown for
            // this voucher.
            Session["EWBValidation"] = null;
            // Stays zero unless the company uses sub-ledgers on GST and the voucher names a
            // positive sub-ledger id.
            int selectedSubLedgerId = 0;
            // Holds the validator's message. It stays empty on every path that does not reach
            // IsValidEWayBillEntry, and the tail of the method treats empty as "no validation
            // error".
            string result = string.Empty;
            ClsTriggersW objW = new ClsTriggersW();
            List<EWayBillTaxes> lststaticEwaybilltaxes = new List<EWayBillTaxes>();
            string connectionError = string.Empty;
            bool bJSONExists = false;
            // Running index into lstMsterFields while master captions are matched; it goes up once
            // per field, so it always equals the current loop position.
            int iPlaceOfSuppl = 0;
            BL_Registry objRegis = new BL_Registry();

            Session["CompanyId"] = iCompanyId;

            List<FCoreMaster> objMaster = new List<FCoreMaster>();
            List<IdNamePair> lstMsterFieldsTags = new List<IdNamePair>();

            // The generated-JSON check uses the flag passed in by the caller, before it is
            // replaced by the voucher's own LiteVersion value further down.
            if (bFocusVersion)
            {                 
                // Its result only matters at the end: when validation returns nothing and JSON
                // already exists for this document, the method returns "JsonInfo" instead of
                // enabling the popup.
                bJSONExists = objBLGen.CheckJSONGenerated(iCompanyId, iVoucherType, sDocNumber);
            }            
            objMaster = objBLGen.GetFConfigureMasters();
            // A null list from the caller is replaced so that master fields found in the voucher
            // can still be added to it below.
            if (lstMsterFields == null)
                lstMsterFields = new List<IdNamePair>();

            // With no voucher JSON the whole mapping and validation block is skipped. result stays
            // empty, so the call returns "JsonInfo" or an empty string with the popup enabled.
            if (!string.IsNullOrEmpty(objVoucher))
            {
                List<VoucherMapping> lstVoucherMapping = new List<VoucherMapping>();
                MetaDataVoucher oldDoc = new MetaDataVoucher();
                try
                {
                    string voucherString = objVoucher;
                    // Null JSON values are ignored, so properties missing from the payload keep
                    // the defaults set by MetaDataVoucher's constructor.
                    JsonSerializerSettings m = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                    oldDoc = JsonConvert.DeserializeObject<MetaDataVoucher>(voucherString, m);
                }
                catch (Exception writeEx)
                {
                    // A parse failure is only logged. oldDoc then keeps the empty instance created
                    // above, so the null check that follows does not skip processing in that case.
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] EwayBillingData : " + writeEx.Message.ToString());
                }

                if (oldDoc != null)
                {
                    #region Set Voucher level informations & Validation.
                    // The first header entry carries voucher-level data (company, session, lite
                    // flag, voucher type). All later entries, with nulls removed, form
                    // salesHeaders, the list of field/value pairs used throughout the rest of the
                    // method.
                    Header Headers = oldDoc.data.header.ToList()[0];
                    List<Header> salesHeaders = oldDoc.data.header.ToList();

                    salesHeaders = salesHeaders.ToList().Where(x => x != null).ToList();
                    salesHeaders = salesHeaders.ToList().Skip(1).ToList();

                    // Only header metadata with data type id 12 is considered. Each such field,
                    // other than the account, place-of-supply, city and state fields listed below,
                    // is copied into lstMsterFields as a name/value pair when the voucher carries
                    // a value for it.
                    List<MetaDataHeader> VType = Headers.MetaDataHeader.Where(x => x.iDataTypeId == 12).ToList();
                    foreach (MetaDataHeader masterType in VType)
                    {
                        string masterFieldName = masterType.sFieldName;
                        if (masterFieldName != "SalesAC" && masterFieldName != "CustomerAC" && masterFieldName != "VendorAC" && masterFieldName != "PlaceofSupply" && masterFieldName != "City" && masterFieldName != "StateName")
                        {
                            // A value is matched on both field name and field id. Fields the
                            // voucher has no value for are skipped rather than added empty.
                            List<Header> header = salesHeaders.ToList().Where(x => x.sFieldName == masterFieldName && x.iFieldId == masterType.iFieldId).ToList();
                            if (header.Count == 0) continue;
                            IdNamePair laps = new IdNamePair();
                            laps.Name = header[0].sFieldName;
                            laps.Tag = header[0].FieldValue;
                            lstMsterFields.Add(laps);
                        }
                    }

                    // Each collected field whose name equals a configured master caption gets that
                    // master's type id as its ID. The caption and tag are assigned back from the
                    // same entries, and fields with no matching caption keep ID unset.
                    if (lstMsterFields.Count > 0)
                    {
                        foreach (IdNamePair fields in lstMsterFields)
                        {
                            if (objMaster.ToList().Where(x => x.sCaption == fields.Name).ToList().Count() > 0)
                            {
                                fields.ID = objMaster.ToList().Where(x => x.sCaption == fields.Name).ToList()[0].iMasterTypeId;
                                fields.Name = objMaster.ToList().Where(x => x.sCaption == fields.Name).ToList()[0].sCaption;
                                var val = lstMsterFields[iPlaceOfSuppl].Tag;
                                fields.Tag = val;
                            }
                            iPlaceOfSuppl = iPlaceOfSuppl + 1;
                        }
                    }

                    // The voucher's own lite flag overrides the caller's bFocusVersion for the
                    // rest of the method. It is also stored in Session and in the static
                    // GSTDBCreation.bLyte_Version, which other code sharing that static will see.
                    bool bFocusLiteVersion = Headers.LiteVersion;

                    Session["sSessionId"] = Headers.SessionId;
                    Session["bValreNix_Version"] = bFocusLiteVersion;
                    GSTDBCreation.bLyte_Version = bFocusLiteVersion;
                    bFocusVersion = bFocusLiteVersion;
                    // The company id from the voucher replaces the parameter, so preferences,
                    // mappings and validation all use the voucher's company. Session["CompanyId"]
                    // still holds the value set earlier from the parameter.
                    iCompanyId = Headers.CompanyId;
                    int iYearId = FConvert.GetYearId(iCompanyId);
                    // Loads preferences for the company's current year into the controller's
                    // objPref field, where they are available to other controller members.
                    objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref connectionError);
                    int iDocDate = Headers.AccountingDate;
                    iVoucherType = Headers.iVoucherType;
                    string sVoucherAbbreviation = Headers.sVoucherAbbreviation;
                    List<List<MetaDataRows>> Rows = oldDoc.data.body.rows;
                    // Stores the field header entries, without the first metadata entry, for later
                    // requests in the session.
                    Session["VoucherHeader"] = salesHeaders.ToList();
                    #endregion

                    #region Method to validate Voucher Mapping with source data
                    // Validation only continues when the company has at least one
                    // invoice-validation section mapped to this voucher type. Otherwise nothing is
                    // validated and result stays empty.
                    List<VoucherMapping> objVouMap = objBLPreferences.GetSectionsDataforInvoiceValidation(iCompanyId, ref connectionError);
                    if (objVouMap != null)
                    {
                        int iVoucherMapCount = objVouMap.Where(x => x.iVoucherType == iVoucherType).Count();
                        if (iVoucherMapCount > 0)
                        {
                            int i = 1;
                            List<int> lstMasterIds = new List<int>();
                            List<GSTFieldsMapping> lstMappingRes = new List<GSTFieldsMapping>();
                            List<MProduct> objMProduct = new List<MProduct>();

                            // When several mappings exist for the voucher type, only the first
                            // one's section name and type are used.
                            lstVoucherMapping = objVouMap.ToList().Where(x => x.iVoucherType == iVoucherType).ToList();

                            iVoucherMapCount = lstVoucherMapping[0].iVMCount;
                            string sectionName = lstVoucherMapping[0].sSectionName;
                            // For mapping types 1 and 2 the GST field mapping is looked up by
                            // section name. For any other type it is looked up with an empty
                            // section name.
                            if (lstVoucherMapping[0].iVType == 1 || lstVoucherMapping[0].iVType == 2)
                            {
                                lstMappingRes = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, sectionName, "", ref connectionError);
                            }
                            else
                            {
                                lstMappingRes = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, "", "", ref connectionError);
                            }
                            // Default column names for the row tax fields. They are only replaced
                            // from the mapping when the voucher is not a full version.
                            string sCGSTField = "CGST";
                            string sSGSTField = "SGST";
                            string sIGSTField = "IGST";
                            string sCessField = "Cess";
                            string sTaxableValue = "Taxable Value";

                            if (!bFocusVersion)
                            {
                                // Maps the GST parameters crt, srt, irt, csrt and txval to the
                                // voucher's own column names. The "Inp" text is removed from the
                                // mapped name, so a mapped name such as InpCGST is matched against
                                // a body column called CGST.
                                List<GSTFieldsMapping> lstMap = lstMappingRes.ToList().Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt" || x.sParameterName == "txval").ToList();
                                if (lstMap != null)
                                {
                                    if (lstMap.Where(x => x.sParameterName == "crt").Count() > 0)
                                    { sCGSTField = lstMap.ToList().Where(x => x.sParameterName == "crt").ToList()[0].sFocusFieldName.Replace("Inp", ""); }
                                    if (lstMap.Where(x => x.sParameterName == "srt").Count() > 0)
                                    { sSGSTField = lstMap.ToList().Where(x => x.sParameterName == "srt").ToList()[0].sFocusFieldName.Replace("Inp", ""); }
                                    if (lstMap.Where(x => x.sParameterName == "irt").Count() > 0)
                                    { sIGSTField = lstMap.ToList().Where(x => x.sParameterName == "irt").ToList()[0].sFocusFieldName.Replace("Inp", ""); }
                                    if (lstMap.Where(x => x.sParameterName == "csrt").Count() > 0)
                                    { sCessField = lstMap.ToList().Where(x => x.sParameterName == "csrt").ToList()[0].sFocusFieldName.Replace("Inp", ""); }
                                    if (lstMap.Where(x => x.sParameterName == "txval").Count() > 0)
                                    { sTaxableValue = lstMap.ToList().Where(x => x.sParameterName == "txval").ToList()[0].sFocusFieldName.Replace("Inp", ""); }
                                }
                            }

                            // Each body row becomes one MProduct with a 1-based Row number. A row
                            // is added even when it has no product or tax columns, and its missing
                            // values stay at their defaults.
                            foreach (List<MetaDataRows> gVType in Rows)
                            {
                                MProduct oMProduct = new MProduct();
                                oMProduct.Row = i;
                                Decimal vale = 0;

                                List<MetaDataRows> gVt = gVType.ToList().Where(x => x != null).ToList();

                                // The product id comes from a column named Product or Item.
                                // Convert.ToInt32 throws if that value is not numeric.
                                List<MetaDataRows> sVType = gVt.ToList().Where(x => x.sFieldName == "Product" || x.sFieldName == "Item").ToList();
                                if (sVType.Count > 0)
                                {
                                    lstMasterIds.Add(Convert.ToInt32(sVType[0].FieldValue));
                                    oMProduct.MasterId = Convert.ToInt32(sVType[0].FieldValue);
                                }

                                sVType = gVt.ToList().Where(x => x.sFieldName == sCGSTField).ToList();
                                if (sVType.Count > 0)
                                {
                                    // A tax value is stored only when it parses as a decimal.
                                    // Blank or non-numeric cells leave the rate at its default
                                    // instead of throwing.
                                    if (Decimal.TryParse(Convert.ToString(sVType[0].FieldValue), out vale))
                                    {
                                        oMProduct.CGST = Convert.ToDecimal(sVType[0].FieldValue);
                                    }
                                }
                                sVType = gVt.ToList().Where(x => x.sFieldName == sSGSTField).ToList();
                                if (sVType.Count > 0)
                                {
                                    vale = 0;
                                    if (Decimal.TryParse(Convert.ToString(sVType[0].FieldValue), out vale))
                                    {
                                        oMProduct.SGST = Convert.ToDecimal(sVType[0].FieldValue);
                                    }
                                }
                                sVType = gVt.ToList().Where(x => x.sFieldName == sIGSTField).ToList();
                                if (sVType.Count > 0)
                                {
                                    vale = 0;
                                    if (Decimal.TryParse(Convert.ToString(sVType[0].FieldValue), out vale))
                                    {
                                        oMProduct.IGST = Convert.ToDecimal(sVType[0].FieldValue);
                                    }
                                }
                                sVType = gVt.ToList().Where(x => x.sFieldName == sCessField).ToList();
                                if (sVType.Count > 0)
                                {
                                    vale = 0;
                                    if (Decimal.TryParse(Convert.ToString(sVType[0].FieldValue), out vale))
                                    {
                                        oMProduct.Cess = Convert.ToDecimal(sVType[0].FieldValue);
                                    }
                                }
                                // The taxable value column is read the same way. A row whose
                                // taxable value does not parse gets zero tax amounts below.
                                sVType = gVt.ToList().Where(x => x.sFieldName == sTaxableValue).ToList();
                                if (sVType.Count > 0)
                                {
                                    vale = 0;
                                    if (Decimal.TryParse(Convert.ToString(sVType[0].FieldValue), out vale))
                                    {
                                        oMProduct.TaxableValue = Convert.ToDecimal(sVType[0].FieldValue);
                                    }
                                }
                                i = i + 1;
                                objMProduct.Add(oMProduct);
                            }

                            if (objMProduct != null && objMProduct.Count > 0)
                            {
                                string sEntityMissIds = string.Empty;
                                string MultipleEntityTag = "";
                                string sCompanyState = "";
                                string sCompanyCountry = "";
                                bool isMultipleEntityExists = false;
                                string idTag = string.Empty;
                                string stateTag = string.Empty;
                                // GetPlaceofSupply reports through its ref parameters whether
                                // multiple entities are enabled and which master type id marks the
                                // entity. Its return value is not used further.
                                int iPlaceofSuppl = objTriggers.GetPlaceofSupply(iCompanyId, ref isMultipleEntityExists, ref MultipleEntityTag, ref sCompanyState, ref sCompanyCountry);
                                if (isMultipleEntityExists)
                                {
                                    if (isMultipleEntityExists)
                                    {
                                        // MultipleEntityTag is converted to an int and compared
                                        // with the master type ids set on lstMsterFields above.
                                        // The first match's tag replaces iFATag, which is then
                                        // kept in Session.
                                        lstMsterFieldsTags = lstMsterFields.Where(x => x.ID == Convert.ToInt32(MultipleEntityTag)).ToList();
                                    }
                                    if (lstMsterFieldsTags.Count > 0)
                                    {
                                        iFATag = Convert.ToInt32(lstMsterFieldsTags[0].Tag);
                                    }
                                    Session["iFATag"] = iFATag;
                                }
                                else
                                {
                                    // Clears any entity tag left in Session from an earlier
                                    // voucher when the company has no multiple entities.
                                    Session["iFATag"] = null;
                                }

                                if (objMProduct.Count > 0 && objMProduct != null)
                                {
                                    // The caller's product array is replaced with one master id
                                    // per body row. sArrProducts and lststaticEwaybilltaxes
                                    // therefore share the same index for each row.
                                    sArrProducts = new string[objMProduct.Count];
                                    for (int iRow = 0; iRow < objMProduct.Count; iRow++)
                                    {
                                        sArrProducts[iRow] = objMProduct[iRow].MasterId.ToString();
                                        EWayBillTaxes objTaxes = new EWayBillTaxes();
                                        objTaxes.CGST = objMProduct[iRow].CGST;
                                        objTaxes.SGST = objMProduct[iRow].SGST;
                                        objTaxes.IGST = objMProduct[iRow].IGST;
                                        objTaxes.Cess = objMProduct[iRow].Cess;
                                        objTaxes.TaxableValue = objMProduct[iRow].TaxableValue;
                                        // Each amount is the taxable value times the rate divided
                                        // by 100. For example, a taxable value of 1000 with CGST 9
                                        // gives a CGSTAmount of 90, and with IGST 18 gives an
                                        // IGSTAmount of 180.
                                        objTaxes.CGSTAmount = objMProduct[iRow].TaxableValue * objMProduct[iRow].CGST / 100;
                                        objTaxes.SGSTAmount = objMProduct[iRow].TaxableValue * objMProduct[iRow].SGST / 100;
                                        objTaxes.IGSTAmount = objMProduct[iRow].TaxableValue * objMProduct[iRow].IGST / 100;
                                        objTaxes.CessAmount = objMProduct[iRow].TaxableValue * objMProduct[iRow].Cess / 100;
                                        objTaxes.TaxableAmount = objMProduct[iRow].TaxableValue;
                                        lststaticEwaybilltaxes.Add(objTaxes);
                                    }
                                    Session["lststaticEwaybilltaxes"] = lststaticEwaybilltaxes;
                                    Session["lstProductArray"] = sArrProducts;

                                    // Each optional header field below is copied onto
                                    // objEWayBillHeader only when the voucher has it, so fields
                                    // the voucher lacks keep the values the caller passed.
                                    // objEWayBillHeader itself must not be null.
                                    List<Header> lstHeaderField = salesHeaders.Where(x => x.sFieldName == "eTransType").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        objEWayBillHeader.eTransType = Convert.ToInt32(lstHeaderField[0].FieldValue);
                                    }
                                    // The first of CustomerAC, VendorAC or WIPAC in header order
                                    // supplies the book id. If none is present, the iBook
                                    // parameter is kept and stored.
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "CustomerAC" || x.sFieldName == "VendorAC" || x.sFieldName == "WIPAC").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        iBook = Convert.ToInt32(lstHeaderField[0].FieldValue);
                                    }
                                    Session["iBook"] = iBook;
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "Date").ToList();
                                    // Date and DocNo are read without a presence check, so a
                                    // voucher lacking either header throws here.
                                    iVoucherDate = Convert.ToInt32(lstHeaderField[0].FieldValue);
                                    Session["DocDate"] = iVoucherDate;
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "DocNo").ToList();
                                    sDocNumber = Convert.ToString(lstHeaderField[0].FieldValue);
                                    Session["DocNumber"] = sDocNumber;
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "StateName").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        // The state is taken from the field's display text, not
                                        // its value. The StateName parameter is kept when the
                                        // header has no state.
                                        StateName = Convert.ToString(lstHeaderField[0].FieldText);
                                    }
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "TransMode").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        objEWayBillHeader.TransMode = Convert.ToInt32(lstHeaderField[0].FieldValue);
                                    }
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "PIN").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        // PIN codes have all spaces removed, and blank values
                                        // become an empty string.
                                        objEWayBillHeader.PIN = string.IsNullOrWhiteSpace(Convert.ToString(lstHeaderField[0].FieldValue)) ? "" : Convert.ToString(lstHeaderField[0].FieldValue).Replace(" ", "");
                                    }
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "ExpImpPointPin").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        objEWayBillHeader.ExpImpPointPin = string.IsNullOrWhiteSpace(Convert.ToString(lstHeaderField[0].FieldValue)) ? "" : Convert.ToString(lstHeaderField[0].FieldValue).Replace(" ", "");
                                    }
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "TransactionType").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        objEWayBillHeader.TransactionType = Convert.ToInt32(lstHeaderField[0].FieldValue);
                                    }
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "EWBReason").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        objEWayBillHeader.EWBReason = Convert.ToInt32(lstHeaderField[0].FieldValue);
                                    }
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "TripsheetNo").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        objEWayBillHeader.TripsheetNo = Convert.ToString(lstHeaderField[0].FieldValue);
                                    }
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "RemaingDistance").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        objEWayBillHeader.RemaingDistance = Convert.ToInt32(lstHeaderField[0].FieldValue);
                                    }
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "EWBGenDt").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        objEWayBillHeader.EWBGenDt = Convert.ToString(lstHeaderField[0].FieldValue);
                                    }
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "EWBValiduptoDt").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        objEWayBillHeader.EWBValiduptoDt = Convert.ToString(lstHeaderField[0].FieldValue);
                                    }
                                    lstHeaderField = salesHeaders.Where(x => x.sFieldName == "EWBCancelDt").ToList();
                                    if (lstHeaderField != null && lstHeaderField.Count > 0)
                                    {
                                        objEWayBillHeader.EWBCancelDt = Convert.ToString(lstHeaderField[0].FieldValue);
                                    }

                                    // When sub-ledgers are enabled for GST, the sub-ledger master
                                    // is the configured master with type id 50. Its value is read
                                    // from the header field named by that master's caption.
                                    if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                                    {
                                        string sSubLedgerMasterName = string.Empty;
                                        string sSubLedgerId = string.Empty;
                                        if (objMaster.Where(x => x.iMasterTypeId == 50).Count() > 0)
                                        {
                                            sSubLedgerMasterName = objMaster.Where(x => x.iMasterTypeId == 50).ToList()[0].sCaption;
                                        }
                                        if (salesHeaders.Where(x => x.sFieldName == sSubLedgerMasterName).Count() > 0)
                                        {
                                            sSubLedgerId = Convert.ToString(salesHeaders.Where(x => x.sFieldName == sSubLedgerMasterName).ToList()[0].FieldValue);
                                        }
                                        int iSubLedgerId = 0;
                                        // An absent, non-numeric or zero sub-ledger id parses to
                                        // zero or below and ends the call before validation.
                                        int.TryParse(sSubLedgerId, out iSubLedgerId);
                                        if (iSubLedgerId > 0)
                                        {
                                            selectedSubLedgerId = iSubLedgerId;
                                        }
                                        else
                                        {
                                            // result is still empty at this point, so the method
                                            // returns an empty string. The sub-ledger message is
                                            // left in Session["EWBValidation"], the tax rows are
                                            // cleared and the popup is disabled.
                                            Session["EWBValidation"] = "Sub Legder is not selected";
                                            if (result.Contains("quit"))
                                            {
                                                Session["lststaticEwaybilltaxes"] = new List<EWayBillTaxes>();
                                                Session["Enablepopup"] = "false";
                                                return string.Empty;
                                            }
                                            Session["lststaticEwaybilltaxes"] = new List<EWayBillTaxes>();
                                            Session["Enablepopup"] = "false";
                                            return result;
                                        }
                                    }

                                    string sDocumentId = string.Empty;

                                    // A document id already in the session is reused. Otherwise it
                                    // is fetched for the current lite/full version. An empty id
                                    // becomes zero.
                                    if (Session["CDID"] != null)
                                    {
                                        sDocumentId = Session["CDID"].ToString();
                                    }
                                    else
                                    {
                                        sDocumentId = objBLGen.GETFocus_CDID(bFocusLiteVersion);
                                    }

                                    Int64 CDID = string.IsNullOrEmpty(sDocumentId) ? 0 : Convert.ToInt64(sDocumentId);

                                    // The validator receives all collected data and may update
                                    // objEWayBillHeader through ref. The updated header is then
                                    // kept in Session, whatever message is returned.
                                    result = objW.IsValidEWayBillEntry(bFocusVersion, iCompanyId, CDID, iHeaderId, iVoucherType, iFATag, iVoucherDate, iBook, sArrProducts, ref objEWayBillHeader, lststaticEwaybilltaxes, lstMsterFields, StateName, salesHeaders, selectedSubLedgerId);
                                    Session["objEwaybillHeader"] = objEWayBillHeader;
                                }
                            }
                            else
                            {
                                // A voucher type with a mapping but no body rows ends here with an
                                // empty result, skipping the timing log and the session updates at
                                // the end.
                                return result;
                            }
                        }
                    }
                    #endregion
                }
            }
            overallWatch.Stop();
            TimeSpan ts = overallWatch.Elapsed;
            // Formats the elapsed time as hours:minutes:seconds.milliseconds, tagged with the
            // voucher type and document number.
            string data = string.Format("GSTBeforeSave CheckEWayBillEntry [" + iVoucherType + " : " + sDocNumber + "] is " + "{0:00}:{1:00}:{2:00}.{3}",
               ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);

            WriteLogFile(data, iCompanyId);
            // An empty result means no validation message. The call then returns "JsonInfo" when
            // JSON was already generated for the document; otherwise it enables the popup and
            // returns an empty string.
            if (string.IsNullOrEmpty(result))
            {
                if (bJSONExists)
                {
                    connectionError = "JsonInfo";
                }
                else
                {
                    Session["Enablepopup"] = "true";
                    connectionError = result;
                }
            }
            else
            {
                // Any validation message is kept in Session, and the stored tax rows are cleared
                // so no popup is built from them.
                Session["EWBValidation"] = result;
                // A message containing "quit" is recorded but not returned: the caller gets an
                // empty string. Any other message is returned as the error text.
                if (result.Contains("quit"))
                {
                    Session["lststaticEwaybilltaxes"] = new List<EWayBillTaxes>();
                    Session["Enablepopup"] = "false";
                    connectionError = string.Empty;
                }
                else
                {
                    Session["lststaticEwaybilltaxes"] = new List<EWayBillTaxes>();
                    Session["Enablepopup"] = "false";
                    connectionError = result;
                }
            }
            return connectionError;
        }
        #endregion
    }
}
