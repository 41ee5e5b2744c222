using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using Newtonsoft.Json;
using SetLog = TelsaRix.Schema.SetLog;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        #region Post Return Values

        /// <summary>
        /// Every exit returns an anonymous JSON object with lstDetails, sInvNo, iInvDate,
        /// dInvValue, PostId, iVType, PrefCondition and sQuery, but iNoteType, iReverseCharge and
        /// sMEString appear only on some exits, so the client must cope with missing keys.
        /// Rejections send sInvNo back as an empty string and iInvDate and dInvValue as 0.
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so objVoucher
        /// JSON containing characters such as '&lt;' still reaches the method. DocDate and
        /// iSubLedger are 0 when they are not posted.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public JsonResult PostReturnsValues(int CompID, int iVoucherType, int iPOS, string sInvNo, int iInvDate, decimal dInvValue, int iMultiTagVal,int iBook, string objVoucher,int DocDate=0  , int iSubLedger=0)
        {
            // Logs the posted document date on entry, so the value later compared with the invoice
            // date can be traced in the log.
            SetLog.Log("Focus8GSTWUI.log", DateTime.Now.ToString()+ " PostReturnsValues DocumentDate - "+ DocDate);
            // Puts the company id into session state, where later requests in the same session can
            // read it; this happens before any validation, so it happens even when the request is
            // rejected.
            Session["CompanyId"] = CompID;
            // Set from the header's LiteVersion flag. When true, export-class rows with
            // TypeofTaxpayers 13 or 10 get their BusinessType rewritten before classification. It
            // stays false when objVoucher is blank or does not parse to an object.
            bool pflag = false;
            // Decides which party check applies to the invoice: the sub-ledger when true, the book
            // (iBook) otherwise.
            bool bSubLedger = false;
            // Passed by ref to most lookups, and each call may overwrite it, so its value at any
            // point reflects only the latest call that set it.
            string sError = "";
            // The message returned as PrefCondition; it is an empty string on every success exit.
            string sPrefCondition = "";
            // Returned as sQuery; it becomes "Stop" only when a detail lookup produced no rows and
            // reported an error text.
            string sQuery = "";
            // Returned as sMEString; it becomes "Show" only when several invoices match the
            // entered number.
            string sMEString = "";
            // Read once from the static GetiYearID. Whether it is 0 or positive decides which path
            // handles an "ABBR:number" invoice. The condition strings built for the EXP lookups
            // read GetiYearID.iYearID again instead of using this local.
            int iYearID = GetiYearID.iYearID;
            // Company place-of-supply state code, returned as PostId on success. It stays 0 when
            // GetPlaceofSupply does not return 1 or no rule below sets it.
            int iStateCode = 0;
            // Section name of the current voucher type's return mapping. Its lowercase form
            // containing "sales" or "pur" drives the direction checks and the sType filters
            // further down.
            string sBTypes = string.Empty;
            string sSectType = string.Empty;
            // Defaults to "No", which maps to ID 1 in lstReverseChargeNew. It becomes "Yes" (ID 2)
            // only when the invoice's top product category is "Reverse Charge".
            string sReverseCharge = "No";
            // Name looked up in lstNotesType to produce iNoteType. If no section rule sets it, it
            // stays empty and iNoteType stays 0.
            string sNoteSupplyType = "";
            int iReverseCharge = 0;
            int iNoteType = 0;
            // Return-section mapping rows for the current voucher type; only the first row is
            // used.
            List<CLsCreditNotesBT> lst = new List<CLsCreditNotesBT>();
            // This local shadows the controller field of the same name. Every JSON response sends
            // this local, and the field is assigned only when several invoices match.
            List<ClsReturnsTax> lstDetails = new List<ClsReturnsTax>();
            // Computed before any check, so every response, including the early rejections,
            // carries the voucher's type.
            int iVType = objBLGen.GetTypeOfVoucher(iVoucherType, ref sError);
            // When sub-ledgers are enabled for the company, a sub-ledger must be chosen before
            // anything else is looked up.
            if (objBLGen.IsSubLedgerEnabledOnGST(CompID))
            {
                bSubLedger = true;
                // A missing sub-ledger (0 or negative) rejects the request at once with cleared
                // invoice fields, before preferences are loaded or the voucher JSON is read.
                if (iSubLedger <= 0)
                {
                    sPrefCondition = "Sub Legder is not selected";
                    sQuery = "";
                    sMEString = "";
                    iPOS = 0;
                    sInvNo = "";
                    iInvDate = 0;
                    dInvValue = 0;
                    return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString, iNoteType, iReverseCharge }, JsonRequestBehavior.AllowGet);
                }
            }

            // Stores the preferences in the shared objPref field. Later steps read iTag, iCDId,
            // iStateName and bInvNoValidate from it.
            objPref = objBLPreferences.GetPreferencesDetails(CompID, FConvert.GetYearId(CompID), ref sError);
            // Raw state value taken from the voucher header fields; it stays 0 when objVoucher is
            // blank or no header field matches the tag name.
            int iStateName = 0;
            // A blank objVoucher skips the header parsing, leaving pflag false and iStateName 0.
            if (!string.IsNullOrWhiteSpace(objVoucher))
            {
                // NullValueHandling.Ignore makes null JSON values leave properties at their
                // defaults instead of assigning null to them.
                var myMeta = JsonConvert.DeserializeObject<MetaDataVoucher>(objVoucher, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                if (myMeta != null)
                {
                    // The first header element carries LiteVersion, and the remaining elements are
                    // field name/value pairs. For headers [h0, null, {sFieldName "State",
                    // FieldValue "29"}], header is h0 and lstheader ends up with one entry once
                    // nulls are dropped.
                    Header header = myMeta.data.header.ToList()[0];
                    List<Header> lstheader = myMeta.data.header.ToList().Skip(1).ToList();
                    lstheader = lstheader.Where(x => x != null).ToList();
                    pflag = header.LiteVersion;
                    // Saves the LiteVersion flag under the bValreNix_Version session key, so other
                    // requests in the session can read it.
                    Session["bValreNix_Version"] = pflag;
                    // A null masters list is replaced by an empty one, so the Where calls below
                    // run without a null check.
                    List<IdNameTag> lstMastersInfo = objBLGen.GetMastersInfo(CompID, ref sError);
                    if (lstMastersInfo == null)
                    {
                        lstMastersInfo = new List<IdNameTag>();
                    }
                    // Table name of the master chosen by the preference tag; its suffix gives the
                    // default field name to look for among the header fields.
                    string sMasterTable = objBLGen.GetMasterTableName(CompID, objPref.iTag, ref sError);
                    // The default tag name is the text after the last underscore: "tbl_x_Region"
                    // gives "Region". With no underscore, LastIndexOf returns -1 and the whole
                    // name is kept.
                    string sTagName = sMasterTable.Substring(sMasterTable.LastIndexOf("_") + 1);
                    if (!string.IsNullOrEmpty(sMasterTable))
                    {
                        // A masters-info entry with the same ID as the preference tag overrides
                        // the suffix name with its own Name.
                        if (lstMastersInfo.Where(x => x.ID == objPref.iTag).Count() > 0)
                        {
                            sTagName = lstMastersInfo.Where(x => x.ID == objPref.iTag).ToList()[0].Name;
                        }

                        // Matches header fields by exact, case-sensitive name. The first match's
                        // FieldValue is converted to the state value, so a FieldValue of "29"
                        // gives 29.
                        List<Header> lstTag = lstheader.Where(x => x.sFieldName == sTagName).ToList();
                        if (lstTag.Count > 0)
                        {
                            iStateName = Convert.ToInt32(lstTag[0].FieldValue);
                        }
                    }
                }
            }

            // Company state compared with the invoice state when choosing B2CL or B2CS. It stays
            // -1 unless bCrDrNewPopup is set, and then every real invoice state differs from it,
            // so large B2C invoices always classify as B2CL.
            int CondCstate = -1;
            // The company state is worked out only when the static bCrDrNewPopup flag is on and
            // preferences were loaded.
            if (BL_General.bCrDrNewPopup)
            {
                if (objPref != null)
                {
                    // iCDId greater than 0 sends the choice through the tag check below. Otherwise
                    // the preference's own state is used.
                    if (objPref.iCDId > 0)
                    {
                        if (objPref.iTag > 0)
                        {
                            // With a tag configured, the header state value is turned into a
                            // master id. If the header gave no value (0), CondCstate stays -1.
                            if (iStateName > 0)
                            {
                                // Looks up the master id for the header's state value under the
                                // preference tag; that id is compared with invoice state codes.
                                CondCstate = objBLGen.GetMEPOSMasterId(CompID, objPref.iTag, iStateName, ref sError);
                            }
                        }
                        else
                        {
                            // No tag is configured, so the state stored in the preferences is used
                            // directly.
                            CondCstate = objPref.iStateName;
                        }
                    }
                    else
                    {
                        // When iCDId is not positive, the preference state is used whatever the
                        // tag setting.
                        CondCstate = objPref.iStateName;
                    }
                }
            }
            // Lookup from reverse-charge name to the ID sent as iReverseCharge: "" is 0, "No" is
            // 1, "Yes" is 2.
            List<IdNamePair> lstReverseChargeNew = new List<IdNamePair>();
            {
                lstReverseChargeNew.Add(new IdNamePair() { ID = 0, Name = "" });
                lstReverseChargeNew.Add(new IdNamePair() { ID = 1, Name = "No" });
                lstReverseChargeNew.Add(new IdNamePair() { ID = 2, Name = "Yes" });
            }

            // Lookup from note supply type name to the ID sent as iNoteType. For example, "B2CL"
            // gives 3 and "Regular" gives 1; a name not in the list leaves iNoteType at 0.
            List<IdNamePair> lstNotesType = new List<IdNamePair>();
            {
                lstNotesType.Add(new IdNamePair() { ID = 0, Name = "" });
                lstNotesType.Add(new IdNamePair() { ID = 1, Name = "Regular" });
                lstNotesType.Add(new IdNamePair() { ID = 2, Name = "B2CS" });
                lstNotesType.Add(new IdNamePair() { ID = 3, Name = "B2CL" });
                lstNotesType.Add(new IdNamePair() { ID = 4, Name = "EXPWP" });
                lstNotesType.Add(new IdNamePair() { ID = 5, Name = "EXPWOP" });
                lstNotesType.Add(new IdNamePair() { ID = 6, Name = "SEWP" });
                lstNotesType.Add(new IdNamePair() { ID = 7, Name = "SEWOP" });
                lstNotesType.Add(new IdNamePair() { ID = 8, Name = "DE" });
                lstNotesType.Add(new IdNamePair() { ID = 9, Name = "IntraState IGST" });
               
            }

            // All invoice resolution needs preferences. Without them the method goes straight to
            // the final return with default values.
            if (objBLGen.IsPreferencesExists(CompID))
            {
                // The mapping is used only if its first row is for the requested voucher type. A
                // null list, an empty list or a mismatched first row also ends at the final
                // return.
                lst = objTriggers.GetVouchersmappingReturns(CompID, iVoucherType, ref sError);
                if (lst != null)
                {
                    if (lst.Count() > 0)
                    {
                        if (lst[0].iVoucherType == iVoucherType)
                        {
                            sBTypes = lst[0].sSectionName;
                            // A "DN-Sales" section overrides the voucher's own type with the
                            // DebitNote constant, so the response's iVType reports a debit note.
                            if (sBTypes == "DN-Sales")
                            {
                                iVType = (int)CGSTAppConstants.Transaction.DebitNote;
                            }
                            string sCompanyLocationMasterId = "";
                            string sMasterTable = "";
                            string sTag = "";
                            bool bStateFromLocation = false;
                            int iPOSiTag = 0;
                            string sLocationValue = string.Empty;
                            string sCompanyLocationStateCode = string.Empty;
                            // Fills the location flag, the location master id, a master table text
                            // and a tag through ref. Only a return status of 1 is used; any other
                            // status leaves iStateCode at 0.
                            int iStatus = objTriggers.GetPlaceofSupply(CompID, ref bStateFromLocation, ref sCompanyLocationMasterId, ref sMasterTable, ref sTag);   // GET THE COMPANY LOCATION STATE CODE //
                            if (iStatus == 1)
                            {
                                if (bStateFromLocation == true)
                                {
                                    // Convert.ToInt32 gives 0 for a null id, and that sends
                                    // control to the sMasterTable branch. Non-numeric text throws
                                    // FormatException.
                                    iPOSiTag = Convert.ToInt32(sCompanyLocationMasterId);
                                }
                                if (iPOSiTag > 0)
                                {
                                    // A location master id without a multi-entity value
                                    // (iMultiTagVal 0) leaves iStateCode at 0.
                                    if (iMultiTagVal > 0)
                                    {
                                        string sStateCodeLocation = objTriggers.GetStateCodefromMultipleEntity(CompID, iPOSiTag, iMultiTagVal);
                                        // The state code comes back as text from the multi-entity
                                        // lookup and must be numeric for this conversion.
                                        iStateCode = Convert.ToInt32(sStateCodeLocation);
                                    }
                                }
                                else
                                {
                                    // Here sMasterTable is converted to the state code, so in this
                                    // case the ref argument carries the code as digits, such as
                                    // "27" giving 27.
                                    iStateCode = Convert.ToInt32(sMasterTable);
                                }

                            }
                            // A blank invoice number skips all lookups and goes to the reset
                            // response at the end of this block.
                            if (!string.IsNullOrWhiteSpace(sInvNo))
                            {
                                // Path for "ABBR:number" input when the current year id is 0.
                                // Other input, including prefixed input when the year id is
                                // positive, takes the else path.
                                if (sInvNo.Contains(":") && iYearID == 0)
                                {
                                    List<ClsReturnsTax> lstInvDetails = new List<ClsReturnsTax>();
                                    // Splits on the first colon only: "SI:1045" gives "SI" and
                                    // "1045", and "SI:A:1" gives "SI" and "A:1".
                                    string sVoucherTypeAbbr = sInvNo.Substring(0, sInvNo.IndexOf(":"));
                                    string sInvoiceNo = sInvNo.Substring(sInvNo.IndexOf(":") + 1);
                                    // Turns the abbreviation into the invoice's voucher type, then
                                    // into its transaction type, for the direction check.
                                    int iVType1 = objBLGen.GetVoucherTypebyAbbr(CompID, sVoucherTypeAbbr);
                                    int iTypeOfVoucher = objBLGen.GetTypeOfVoucher(iVType1, ref sError);
                                    // The invoice's voucher must match the return section's
                                    // direction: Sales when the section name contains "sales" (any
                                    // case), Purchase when it contains "pur". A section containing
                                    // neither word rejects every prefixed number.
                                    if (!((sBTypes.ToLower().Contains("sales") && iTypeOfVoucher == (int)CGSTAppConstants.Transaction.Sales) || (sBTypes.ToLower().Contains("pur") && iTypeOfVoucher == (int)CGSTAppConstants.Transaction.Purchase)))
                                    {
                                        sPrefCondition = "Invoice No is not valid.";
                                        sQuery = "";
                                        sMEString = "";
                                        sInvNo = "";
                                        iInvDate = 0;
                                        dInvValue = 0;
                                        // Rejection for a prefix of the wrong direction; unlike
                                        // later exits, this response leaves out iNoteType and
                                        // iReverseCharge.
                                        return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString }, JsonRequestBehavior.AllowGet);
                                    }
                                    // Builds lstInp, the list of tax columns the detail lookup
                                    // should read for the invoice's voucher type, using that
                                    // type's first mapped section.
                                    List<VoucherMapping> lstVouchermap = objTriggers.GetSectionsDataforPostReturnValues(CompID, iVType1, ref sError);
                                    List<GSTFieldsMapping> lstInp = new List<GSTFieldsMapping>();
                                    string sSecNameInp = string.Empty;
                                    if (lstVouchermap != null)
                                    {
                                        if (lstVouchermap.Count > 0)
                                        {

                                            // Only the first section mapped to the invoice's
                                            // voucher type is used, both for the field mapping and
                                            // for the detail lookup below.
                                            sSecNameInp = lstVouchermap[0].sSectionName;
                                            var lstfields = objTriggers.GetVoucherMappingDatabyRnVtBt(CompID, iVType1, sSecNameInp, ref sError);
                                            // A null field list is logged with the current sError
                                            // and replaced by an empty one, which leaves lstInp
                                            // empty.
                                            if (lstfields == null)
                                            {
                                                SetLog.Log("Focus8GSTWUI.log", DateTime.Now.ToString() + " PostReturnsValues - " + sError);
                                                lstfields = new List<GSTFieldsMapping>();
                                            }
                                            // Removes duplicate mappings that share field name,
                                            // column and table, keeping the first of each group.
                                            lstfields = lstfields.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName }).Select(y => y.First()).ToList();
                                            List<string> lstFlds = new List<string>();
                                            lstFlds.Add("CGSTInp");
                                            lstFlds.Add("SGSTInp");
                                            lstFlds.Add("IGSTInp");
                                            lstFlds.Add("CessInp");
                                            lstFlds.Add("Taxable ValueInp");
                                            // Keeps only the five input-side tax fields, whose
                                            // names end in "Inp".
                                            lstfields = lstfields.Where(y => lstFlds.Any(x => x == y.sFocusFieldName)).ToList<GSTFieldsMapping>();
                                            List<string> lstTrans = new List<string>();
                                            lstTrans.Add("CGST");
                                            lstTrans.Add("SGST");
                                            lstTrans.Add("IGST");
                                            lstTrans.Add("Cess");
                                            lstTrans.Add("Taxable Value");
                                            // Maps each tax name to its column. A mapping of
                                            // "CGSTInp" to column "c5" adds {sColumn "c5",
                                            // sParameterName "CGST"}.
                                            foreach (var item in lstTrans)
                                            {
                                                if (lstfields.Where(x => x.sFocusFieldName == item + "Inp").Count() > 0)
                                                {
                                                    string sColumnValue = lstfields.Where(x => x.sFocusFieldName == item + "Inp").ToList()[0].sColumn;
                                                    // Here a tax whose mapping is missing or has an
                                                    // empty column gets no entry, so lstInp can hold
                                                    // fewer than five items.
                                                    if (!string.IsNullOrEmpty(sColumnValue))
                                                    {
                                                        lstInp.Add(new GSTFieldsMapping { sColumn = sColumnValue, sParameterName = item });
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // With invoice-number validation on in the preferences, the
                                    // detail lookup is skipped. The empty list then leads to the
                                    // "Test" response below.
                                    if (objPref.bInvNoValidate)
                                    {
                                        lstInvDetails = new List<ClsReturnsTax>();
                                    }
                                    else
                                    {
                                        // Fetches the invoice's tax rows for its voucher type and
                                        // number, using the column list. The book and sub-ledger
                                        // are passed on to the lookup.
                                        lstInvDetails = objTriggers.GetDetailsByVTForSI(CompID, -1, iVType1, sInvoiceNo, lstInp, sSecNameInp, ref sError, iBook,iSubLedger);

                                    }
                                    // Section mappings used to classify the note supply type. How
                                    // many mappings exist for the invoice's voucher type chooses
                                    // the rule applied.
                                    List<VoucherMapping> lstVoucherMapping = objBLPreferences.GetSectionsDataforExcelUpload(CompID, ref sError);
                                    if (iVType1 > 0)
                                    {
                                        // With exactly one section for the voucher type, the
                                        // section name alone decides the supply type.
                                        if (lstVoucherMapping.Where(x => x.iVoucherType == iVType1).Count() == 1)
                                        {
                                            sSecNameInp = lstVoucherMapping.Where(y => y.iVoucherType == iVType1).ToList()[0].sSectionName;
                                            if (!string.IsNullOrEmpty(sSecNameInp))
                                            {
                                                // B2B invoices always give "Regular".
                                                if (sSecNameInp == "B2B")
                                                {
                                                    sNoteSupplyType = "Regular";
                                                }
                                                else if (sSecNameInp == "B2C")
                                                {
                                                    // B2CL needs a state differing from CondCstate and
                                                    // an amount beyond ±250000. With amount 300000,
                                                    // state 29 and CondCstate 27 the result is B2CL. An
                                                    // amount of 200000, or a state equal to CondCstate,
                                                    // gives B2CS. An empty detail list also gives B2CS.
                                                    if (lstInvDetails.Count > 0 && lstInvDetails[0].iStateCode != CondCstate && (lstInvDetails[0].dAmount > 250000 || lstInvDetails[0].dAmount < -250000))
                                                    {
                                                        sNoteSupplyType = "B2CL";
                                                    }
                                                    else
                                                    {
                                                        sNoteSupplyType = "B2CS";
                                                    }
                                                }
                                                else if (sSecNameInp == "EXP")
                                                {
                                                    // The condition text names the year-suffixed header
                                                    // table and doubles single quotes: with year id 3,
                                                    // voucher type 12 and number O'1 it reads
                                                    // tCore_Header_3.iVoucherType = 12 and
                                                    // tCore_Header_3.sVoucherNo = 'O''1'.
                                                    string sConditioninvNo = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVType1 + " and tCore_Header_" + GetiYearID.iYearID + 
                                                    ".sVoucherNo = '" + sInvoiceNo.Replace("'", "''") + "'";
                                                    List<AdjustedInvoiceData> lstdata = objBLPreferences.GetCNDNAdjustedInvoiceData((int)CGSTAppConstants.ClassType.Export, true, iVType1, sConditioninvNo, ref sError,CompID);
                                                    // If the export lookup finds no row, the supply type
                                                    // stays empty and iNoteType stays 0.
                                                    if(lstdata.Count >0)
                                                    {
                                                        sNoteSupplyType = lstdata[0].ExcelExportType;
                                                    }
                                                   
                                                }
                                            }
                                        }
                                        else if (lstVoucherMapping.Where(x => x.iVoucherType == iVType1).Count() > 1)
                                        {
                                            // With several sections for the voucher type, the
                                            // first entry's bBTypeselection flag chooses between a
                                            // Pos-class query and an Export-class query.
                                            bool bBtypeSelection = lstVoucherMapping.Where(y => y.iVoucherType == iVType1).ToList()[0].bBTypeselection;
                                            if (!bBtypeSelection)
                                            {
                                                List<AdjustedInvoiceData> lIstData = new List<AdjustedInvoiceData>();
                                                string sConditioninvNo = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVType1 + " and tCore_Header_" + GetiYearID.iYearID +
                                               ".sVoucherNo = '" + sInvoiceNo.Replace("'", "''") + "'";
                                                // The boolean argument is true when any of the
                                                // voucher type's sections is EXP.
                                                if (lstVoucherMapping.Where(x => x.iVoucherType == iVType1 && x.sSectionName == "EXP").Count() > 0)
                                                {
                                                    lIstData = objBLPreferences.GetCNDNAdjustedInvoiceData((int)CGSTAppConstants.ClassType.Pos, true, iVType1, sConditioninvNo, ref sError,CompID);
                                                }
                                                else
                                                {
                                                    lIstData = objBLPreferences.GetCNDNAdjustedInvoiceData((int)CGSTAppConstants.ClassType.Pos, false, iVType1, sConditioninvNo, ref sError, CompID);
                                                }
                                                if (lIstData.Count > 0)
                                                {
                                                    // The first returned row's BusinessType replaces the
                                                    // section name and decides the supply type.
                                                    sSecNameInp = lIstData[0].BusinessType;
                                                    if (sSecNameInp == "B2B")
                                                    {
                                                        // A B2B invoice of InvType "Deemed Exp" takes its
                                                        // export type text; every other B2B invoice gives
                                                        // "Regular".
                                                        if (lIstData[0].InvType == "Deemed Exp")
                                                        {
                                                            sNoteSupplyType = lIstData[0].ExcelExportType;
                                                        }
                                                        else
                                                        {
                                                            sNoteSupplyType = "Regular";
                                                        }
                                                    }
                                                    else if (sSecNameInp == "B2C")
                                                    {
                                                        // Same threshold rule as the single-section case,
                                                        // applied to the invoice's first detail row.
                                                        if (lstInvDetails.Count > 0 && lstInvDetails[0].iStateCode != CondCstate && (lstInvDetails[0].dAmount > 250000 || lstInvDetails[0].dAmount < -250000))
                                                        {
                                                            sNoteSupplyType = "B2CL";
                                                        }
                                                        else
                                                        {
                                                            sNoteSupplyType = "B2CS";
                                                        }
                                                    }
                                                    else if (sSecNameInp == "EXP")
                                                    {
                                                        sNoteSupplyType = lIstData[0].ExcelExportType;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // With bBTypeselection set, the Export class is
                                                // queried instead of Pos, with the same EXP flag
                                                // rule.
                                                List<AdjustedInvoiceData> lIstData = new List<AdjustedInvoiceData>();
                                                string sConditioninvNo = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVType1 + " and tCore_Header_" + GetiYearID.iYearID +
                                               ".sVoucherNo = '" + sInvoiceNo.Replace("'", "''") + "'";
                                                if (lstVoucherMapping.Where(x => x.iVoucherType == iVType1 && x.sSectionName == "EXP").Count() > 0)
                                                {
                                                    lIstData = objBLPreferences.GetCNDNAdjustedInvoiceData((int)CGSTAppConstants.ClassType.Export, true, iVType1, sConditioninvNo, ref sError, CompID);
                                                }
                                                else
                                                {
                                                    lIstData = objBLPreferences.GetCNDNAdjustedInvoiceData((int)CGSTAppConstants.ClassType.Export, false, iVType1, sConditioninvNo, ref sError, CompID);
                                                }
                                                if (lIstData.Count > 0)
                                                {
                                                    // In the lite version, rows with TypeofTaxpayers 13
                                                    // are treated as B2C and rows with 10 as EXP before
                                                    // classification. Only the first row's result is
                                                    // used afterward.
                                                    if (pflag)
                                                    {
                                                        lIstData.ForEach(x =>
                                                        {
                                                            if (x.TypeofTaxpayers == 13 || x.TypeofTaxpayers == 10)
                                                            {
                                                                if (x.TypeofTaxpayers == 13)
                                                                {
                                                                    x.BusinessType = "B2C";
                                                                }
                                                                else if (x.TypeofTaxpayers == 10)
                                                                {
                                                                    x.BusinessType = "EXP";
                                                                }
                                                            }
                                                        });
                                                    }

                                                    sSecNameInp = lIstData[0].BusinessType;
                                                    if (sSecNameInp == "B2B")
                                                    {
                                                        if (lIstData[0].InvType == "Deemed Exp")
                                                        {
                                                            sNoteSupplyType = lIstData[0].ExcelExportType;
                                                        }
                                                        else
                                                        {
                                                            sNoteSupplyType = "Regular";
                                                        }
                                                    }
                                                    else if (sSecNameInp == "B2C")
                                                    {
                                                        if (lstInvDetails.Count > 0 && lstInvDetails[0].iStateCode != CondCstate && (lstInvDetails[0].dAmount > 250000 || lstInvDetails[0].dAmount < -250000))
                                                        {
                                                            sNoteSupplyType = "B2CL";
                                                        }
                                                        else
                                                        {
                                                            sNoteSupplyType = "B2CS";
                                                        }
                                                    }
                                                    else if (sSecNameInp == "EXP")
                                                    {
                                                        sNoteSupplyType = lIstData[0].ExcelExportType;
                                                    }
                                                }

                                            }


                                        }
                                    }

                                    // Clears errors left by the lookups above before the
                                    // reverse-charge and ID steps that follow.
                                    sError = string.Empty;
                                    // The category lookup uses the current voucher type
                                    // (iVoucherType) and the number without its prefix. Only an
                                    // exact "Reverse Charge" result switches reverse charge to
                                    // "Yes".
                                    string sCatgory = objBLGen.GetTopProductCategory(CompID, iVoucherType, sInvoiceNo);
                                    if (sCatgory == "Reverse Charge")
                                    {
                                        sReverseCharge = "Yes";
                                    }
                                    // Turns the supply type name into its ID, so "B2CS" gives 2.
                                    // An empty name or a name outside the list keeps 0.
                                    if (!string.IsNullOrEmpty(sNoteSupplyType) && lstNotesType.Where(x => x.Name == sNoteSupplyType).Count() > 0)
                                    {
                                        iNoteType = lstNotesType.Where(x => x.Name == sNoteSupplyType).ToList()[0].ID;
                                    }
                                    // "No" gives 1 and "Yes" gives 2.
                                    if (!string.IsNullOrEmpty(sReverseCharge) && lstReverseChargeNew.Where(x => x.Name == sReverseCharge).Count() > 0)
                                    {
                                        iReverseCharge = lstReverseChargeNew.Where(x => x.Name == sReverseCharge).ToList()[0].ID;
                                    }
                                    // No detail rows: the response says why, based on the
                                    // validation setting and the error text.
                                    if (lstInvDetails.Count() <= 0)
                                    {
                                        if (objPref.bInvNoValidate)
                                        {
                                            // With validation on, the literal "Test" is returned
                                            // as the message, along with cleared invoice fields.
                                            sPrefCondition = "Test";
                                            sQuery = "";
                                            sMEString = "";
                                            iPOS = 0;
                                            sInvNo = "";
                                            iInvDate = 0;
                                            dInvValue = 0;
                                            return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString }, JsonRequestBehavior.AllowGet);
                                        }
                                        else
                                        {
                                            // A non-empty error text is returned with sQuery
                                            // "Stop", and the posted invoice fields are left as
                                            // they were.
                                            if (sError != "")
                                            {
                                                sPrefCondition = sError;
                                                sQuery = "Stop";
                                                sMEString = "";
                                                return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString }, JsonRequestBehavior.AllowGet);
                                            }
                                            else
                                            {
                                                // The message is built from sInvNo before sInvNo is
                                                // cleared; the other way round, the number would be
                                                // missing from the message.
                                                sPrefCondition = "Invoice Number '" + sInvNo + "' is not available in Focus.";
                                                sQuery = "";
                                                sMEString = "";
                                                iPOS = 0;
                                                sInvNo = "";
                                                iInvDate = 0;
                                                dInvValue = 0;
                                                return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString }, JsonRequestBehavior.AllowGet);
                                            }
                                        }

                                    }

                                    // Only the first detail row's party is compared. A different
                                    // sub-ledger or book rejects the invoice even though the row
                                    // was found.
                                    if (bSubLedger)
                                    {
                                        if (iSubLedger != lstInvDetails[0].iSubLedger)
                                        {
                                            sPrefCondition = "Invoice number is not respective to selected Sub Ledger master.";
                                            sQuery = "";
                                            sMEString = "";
                                            iPOS = 0;
                                            sInvNo = "";
                                            iInvDate = 0;
                                            dInvValue = 0;
                                            return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString, iNoteType, iReverseCharge }, JsonRequestBehavior.AllowGet);
                                        }

                                    }
                                    else
                                    {
                                        if (iBook != lstInvDetails[0].iBook)
                                        {
                                            sPrefCondition = "Invoice number is not respective to selected customer/Vendor.";
                                            sQuery = "";
                                            sMEString = "";
                                            iPOS = 0;
                                            sInvNo = "";
                                            iInvDate = 0;
                                            dInvValue = 0;
                                            return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString, iNoteType, iReverseCharge }, JsonRequestBehavior.AllowGet);
                                        }
                                    }
                                    // On success the detail rows are copied into the local list
                                    // that the response sends.
                                    lstDetails = lstInvDetails.ToList();
                                    if (lstDetails.Count() > 0)
                                    {
                                        sPrefCondition = ""; 
                                        sQuery = "";
                                        sMEString = "";
                                        // Success: PostId carries the company state code, together
                                        // with the note type and reverse-charge IDs worked out
                                        // above.
                                        return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = iStateCode, iVType, PrefCondition = sPrefCondition, sQuery, sMEString, iNoteType, iReverseCharge }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                                else
                                {
                                    // Path for numbers without a prefix, and for prefixed numbers
                                    // when the year id is positive. The whole text is the voucher
                                    // number unless the prefix is split off below.
                                    List<ClsReturnsTax> lstReturns = new List<ClsReturnsTax>();
                                    string sVoucherNo = sInvNo;
                                    // Abbr - appended
                                    if (sInvNo.Contains(":") && iYearID > 0)
                                    {
                                        // Same split as the other path: the text before the first
                                        // colon is the voucher abbreviation and the rest is the
                                        // number.
                                        string VoucherTypeName = sInvNo.Substring(0, sInvNo.IndexOf(":"));
                                        sVoucherNo = sInvNo.Substring(sInvNo.IndexOf(":") + 1);
                                        int IVoucherType = objBLGen.GetVoucherTypebyAbbr(CompID, VoucherTypeName);
                                        int iTypeOfVoucher = objBLGen.GetTypeOfVoucher(IVoucherType, ref sError);
                                        // Same direction rule as the other path: the prefixed
                                        // voucher must be Sales for a "sales" section and Purchase
                                        // for a "pur" section.
                                        if (!((sBTypes.ToLower().Contains("sales") && iTypeOfVoucher == (int)CGSTAppConstants.Transaction.Sales) || (sBTypes.ToLower().Contains("pur") && iTypeOfVoucher == (int)CGSTAppConstants.Transaction.Purchase)))
                                        {
                                            sPrefCondition = "Invoice No is not valid.";
                                            sQuery = "";
                                            sMEString = "";
                                            sInvNo = "";
                                            iInvDate = 0;
                                            dInvValue = 0;
                                            return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString,iNoteType,iReverseCharge }, JsonRequestBehavior.AllowGet);
                                        }
                                        // Builds the tax column list for the prefixed voucher type
                                        // the same way as the other path, except for how unmapped
                                        // taxes are handled.
                                        List<VoucherMapping> lstVouchermap = objTriggers.GetSectionsDataforPostReturnValues(CompID, IVoucherType, ref sError);
                                        List<GSTFieldsMapping> lstInp = new List<GSTFieldsMapping>();
                                        string sSecNameInp = string.Empty;
                                        if (lstVouchermap != null)
                                        {
                                            if (lstVouchermap.Count > 0)
                                            {
                                                sSecNameInp = lstVouchermap[0].sSectionName;
                                                // Field mappings for the voucher type and its first
                                                // section; a null result is logged and treated as
                                                // empty.
                                                var lstfields = objTriggers.GetVoucherMappingDatabyRnVtBt(CompID, IVoucherType, sSecNameInp, ref sError);
                                                if (lstfields == null)
                                                {
                                                    SetLog.Log("Focus8GSTWUI.log", DateTime.Now.ToString() + " PostReturnsValues - " + sError);
                                                    lstfields = new List<GSTFieldsMapping>();
                                                }
                                                // Drops duplicate mappings by field name, column and
                                                // table, then keeps the five "Inp" tax fields.
                                                lstfields = lstfields.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName }).Select(y => y.First()).ToList();
                                                List<string> lstFlds = new List<string>();
                                                lstFlds.Add("CGSTInp");
                                                lstFlds.Add("SGSTInp");
                                                lstFlds.Add("IGSTInp");
                                                lstFlds.Add("CessInp");
                                                lstFlds.Add("Taxable ValueInp");
                                                lstfields = lstfields.Where(y => lstFlds.Any(x => x == y.sFocusFieldName)).ToList<GSTFieldsMapping>();
                                                List<string> lstTrans = new List<string>();
                                                lstTrans.Add("CGST");
                                                lstTrans.Add("SGST");
                                                lstTrans.Add("IGST");
                                                lstTrans.Add("Cess");
                                                lstTrans.Add("Taxable Value");
                                                // Maps each tax name to its mapped column, in the
                                                // order CGST, SGST, IGST, Cess, Taxable Value.
                                                foreach (var item in lstTrans)
                                                {
                                                    if (lstfields.Where(x => x.sFocusFieldName == item + "Inp").Count() > 0)
                                                    {
                                                        string sColumnValue = lstfields.Where(x => x.sFocusFieldName == item + "Inp").ToList()[0].sColumn;
                                                        if (!string.IsNullOrEmpty(sColumnValue))
                                                        {
                                                            lstInp.Add(new GSTFieldsMapping { sColumn = sColumnValue, sParameterName = item });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // In this path a tax with no mapping still gets an
                                                        // entry with an empty column. A tax mapped to an
                                                        // empty column gets none.
                                                        lstInp.Add(new GSTFieldsMapping { sColumn = "", sParameterName = item });
                                                    }
                                                }
                                            }
                                        }
                                        // Fetches the tax rows for the prefixed voucher type and
                                        // number. Invoice-number validation does not skip this
                                        // lookup here.
                                        lstReturns = objTriggers.GetDetailsByVTForSI(CompID, -1, IVoucherType, sVoucherNo, lstInp, sSecNameInp, ref sError, iBook, iSubLedger);
                                    }
                                    else
                                    {
                                      // Without a usable prefix, validation on means no lookup and
                                      // an empty list. Otherwise every voucher type is searched
                                      // (-1) with no column list.
                                      if (objPref.bInvNoValidate)
                                        {
                                            lstReturns = new List<ClsReturnsTax>();
                                        }
                                        else
                                        {
                                            lstReturns = objTriggers.GetDetailsByVTForSI(CompID, -1, -1, sVoucherNo, null, "", ref sError, iBook, iSubLedger);
                                            // When exactly one invoice matches, its state code is
                                            // replaced by the first state code that
                                            // VoucherInvoiceNoExistorNot returns for its invoice
                                            // number under the current voucher type. With zero or
                                            // several matches, the state codes stay as the search
                                            // returned them.
                                            if(lstReturns.Count == 1 )
                                            {
                                                List<ClsNotesTaxRates> lstData = objTriggers.VoucherInvoiceNoExistorNot(lstReturns[0].sInvoiceNo, CompID, iVoucherType, ref sError);
                                                lstReturns.ForEach(x => x.iStateCode = lstData[0].iStateCode);
                                            }

                                        }
                                        
                                    }

                                    // Supply type and reverse charge are worked out only when rows
                                    // exist. They use the first row's voucher type because the
                                    // number had no prefix.
                                    if (lstReturns.Count() > 0)
                                    {
                                        string sSecNameInp = string.Empty;
                                        List<VoucherMapping> lstVoucherMapping = objBLPreferences.GetSectionsDataforExcelUpload(CompID, ref sError);
                                        int iVouType = lstReturns[0].iVType;
                                        if (iVouType > 0)
                                        {
                                            // Exactly one section for the first row's voucher type
                                            // lets the section name alone decide the supply type.
                                            if (lstVoucherMapping.Where(x => x.iVoucherType == iVouType).Count() == 1)
                                            {
                                                sSecNameInp = lstVoucherMapping.Where(y => y.iVoucherType == iVouType).ToList()[0].sSectionName;
                                                if (!string.IsNullOrEmpty(sSecNameInp))
                                                {
                                                    if (sSecNameInp == "B2B")
                                                    {
                                                        sNoteSupplyType = "Regular";
                                                    }
                                                    else if (sSecNameInp == "B2C")
                                                    {
                                                        // Same B2CL rule: a state different from CondCstate
                                                        // and an amount above 250000 or below -250000. No
                                                        // count check is needed because rows are known to
                                                        // exist here.
                                                        if (lstReturns[0].iStateCode != CondCstate && (lstReturns[0].dAmount > 250000 || lstReturns[0].dAmount < -250000))
                                                        {
                                                            sNoteSupplyType = "B2CL";
                                                        }
                                                        else
                                                        {
                                                            sNoteSupplyType = "B2CS";
                                                        }
                                                    }
                                                    else if (sSecNameInp == "EXP")
                                                    {
                                                        // Same condition text as the prefixed path, built
                                                        // from sVoucherNo with single quotes doubled.
                                                        string sConditioninvNo = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVouType + " and tCore_Header_" + GetiYearID.iYearID +
                                                        ".sVoucherNo = '" + sVoucherNo.Replace("'", "''") + "'";
                                                        List<AdjustedInvoiceData> lstdata = objBLPreferences.GetCNDNAdjustedInvoiceData((int)CGSTAppConstants.ClassType.Export, true, iVouType, sConditioninvNo, ref sError, CompID);
                                                        if (lstdata.Count > 0)
                                                        {
                                                            sNoteSupplyType = lstdata[0].ExcelExportType;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (lstVoucherMapping.Where(x => x.iVoucherType == iVouType).Count() > 1)
                                            {
                                                // Several sections: the first entry's
                                                // bBTypeselection flag picks the Pos-class or
                                                // Export-class lookup of the invoice.
                                                bool bBtypeSelection = lstVoucherMapping.Where(y => y.iVoucherType == iVouType).ToList()[0].bBTypeselection;
                                                if (!bBtypeSelection)
                                                {
                                                    List<AdjustedInvoiceData> lIstData = new List<AdjustedInvoiceData>();
                                                    string sConditioninvNo = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVouType + " and tCore_Header_" + GetiYearID.iYearID +
                                                   ".sVoucherNo = '" + sVoucherNo.Replace("'", "''") + "'";
                                                    // The lookup's boolean argument is true when any
                                                    // section of this voucher type is EXP.
                                                    if (lstVoucherMapping.Where(x => x.iVoucherType == iVouType && x.sSectionName == "EXP").Count() > 0)
                                                    {
                                                        lIstData = objBLPreferences.GetCNDNAdjustedInvoiceData((int)CGSTAppConstants.ClassType.Pos, true, iVouType, sConditioninvNo, ref sError, CompID);
                                                    }
                                                    else
                                                    {
                                                        lIstData = objBLPreferences.GetCNDNAdjustedInvoiceData((int)CGSTAppConstants.ClassType.Pos, false, iVouType, sConditioninvNo, ref sError, CompID);
                                                    }
                                                    if (lIstData.Count > 0)
                                                    {
                                                        // Classification then follows the first returned
                                                        // row's BusinessType, with "Deemed Exp" B2B invoices
                                                        // taking their export type text.
                                                        sSecNameInp = lIstData[0].BusinessType;
                                                        if (sSecNameInp == "B2B")
                                                        {
                                                            if (lIstData[0].InvType == "Deemed Exp")
                                                            {
                                                                sNoteSupplyType = lIstData[0].ExcelExportType;
                                                            }
                                                            else
                                                            {
                                                                sNoteSupplyType = "Regular";
                                                            }
                                                        }
                                                        else if (sSecNameInp == "B2C")
                                                        {
                                                            if (lstReturns[0].iStateCode != CondCstate && (lstReturns[0].dAmount > 250000 || lstReturns[0].dAmount < -250000))
                                                            {
                                                                sNoteSupplyType = "B2CL";
                                                            }
                                                            else
                                                            {
                                                                sNoteSupplyType = "B2CS";
                                                            }
                                                        }
                                                        else if (sSecNameInp == "EXP")
                                                        {
                                                            sNoteSupplyType = lIstData[0].ExcelExportType;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    List<AdjustedInvoiceData> lIstData = new List<AdjustedInvoiceData>();
                                                    string sConditioninvNo = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVouType + " and tCore_Header_" + GetiYearID.iYearID +
                                                   ".sVoucherNo = '" + sVoucherNo.Replace("'", "''") + "'";
                                                    if (lstVoucherMapping.Where(x => x.iVoucherType == iVouType && x.sSectionName == "EXP").Count() > 0)
                                                    {
                                                        // Export-class lookup for voucher types whose first
                                                        // mapping has bBTypeselection set.
                                                        lIstData = objBLPreferences.GetCNDNAdjustedInvoiceData((int)CGSTAppConstants.ClassType.Export, true, iVouType, sConditioninvNo, ref sError, CompID);
                                                    }
                                                    else
                                                    {
                                                        lIstData = objBLPreferences.GetCNDNAdjustedInvoiceData((int)CGSTAppConstants.ClassType.Export, false, iVouType, sConditioninvNo, ref sError,CompID);
                                                    }
                                                    if (lIstData.Count > 0)
                                                    {
                                                        // In the lite version, TypeofTaxpayers 13 becomes
                                                        // B2C and 10 becomes EXP on every row, though only
                                                        // the first row decides the supply type.
                                                        if(pflag)
                                                        {
                                                           lIstData.ForEach(x =>
                                                           {
                                                               if (x.TypeofTaxpayers == 13 || x.TypeofTaxpayers == 10)
                                                               {
                                                                   if (x.TypeofTaxpayers == 13)
                                                                   {
                                                                       x.BusinessType = "B2C";
                                                                   }
                                                                   else if (x.TypeofTaxpayers == 10)
                                                                   {
                                                                       x.BusinessType = "EXP";
                                                                   }
                                                               }
                                                           });
                                                         }
                                                            
                                                        sSecNameInp = lIstData[0].BusinessType;
                                                        if (sSecNameInp == "B2B")
                                                        {
                                                            if (lIstData[0].InvType == "Deemed Exp")
                                                            {
                                                                sNoteSupplyType = lIstData[0].ExcelExportType;
                                                            }
                                                            else
                                                            {
                                                                sNoteSupplyType = "Regular";
                                                            }
                                                        }
                                                        else if (sSecNameInp == "B2C")
                                                        {
                                                            if (lstReturns[0].iStateCode != CondCstate && (lstReturns[0].dAmount > 250000 || lstReturns[0].dAmount < -250000))
                                                            {
                                                                sNoteSupplyType = "B2CL";
                                                            }
                                                            else
                                                            {
                                                                sNoteSupplyType = "B2CS";
                                                            }
                                                        }
                                                        else if (sSecNameInp == "EXP")
                                                        {
                                                            sNoteSupplyType = lIstData[0].ExcelExportType;
                                                        }
                                                    }
                                                }

                                            }
                                        }

                                        // Clears lookup errors before the reverse-charge category
                                        // check and the name-to-ID mapping.
                                        sError = string.Empty;
                                        // Uses the current voucher type and the number without its
                                        // prefix to read the top product category.
                                        string sCatgory = objBLGen.GetTopProductCategory(CompID, iVoucherType, sVoucherNo);
                                        if (sCatgory == "Reverse Charge")
                                        {
                                            sReverseCharge = "Yes";
                                        }
                                        if (!string.IsNullOrEmpty(sNoteSupplyType) && lstNotesType.Where(x => x.Name == sNoteSupplyType).Count() > 0)
                                        {
                                            iNoteType = lstNotesType.Where(x => x.Name == sNoteSupplyType).ToList()[0].ID;
                                        }
                                        if (!string.IsNullOrEmpty(sReverseCharge) && lstReverseChargeNew.Where(x => x.Name == sReverseCharge).Count() > 0)
                                        {
                                            iReverseCharge = lstReverseChargeNew.Where(x => x.Name == sReverseCharge).ToList()[0].ID;
                                        }
                            
                                    }
                                    // No rows: validation on returns "Test". A lookup error
                                    // returns "Stop". Otherwise the number is searched again to
                                    // tell "not found" apart from "wrong party".
                                    if (lstReturns.Count() <= 0)
                                    {
                                        if (objPref.bInvNoValidate)
                                        {
                                            sPrefCondition = "Test";
                                            sQuery = "";
                                            sMEString = "";
                                            iPOS = 0;
                                            sInvNo = "";
                                            iInvDate = 0;
                                            dInvValue = 0;
                                            return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString, iNoteType, iReverseCharge }, JsonRequestBehavior.AllowGet);
                                        }
                                        else
                                        {
                                            if (sError != "")
                                            {
                                                sPrefCondition = sError;
                                                sQuery = "Stop";
                                                sMEString = "";
                                                // The list sent here is the empty result, so the
                                                // client gets no rows along with the error text.
                                                lstDetails = lstReturns.ToList();
                                                return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString, iNoteType, iReverseCharge }, JsonRequestBehavior.AllowGet);
                                            }

                                        }
                                        // Searches again with book and sub-ledger 0 so matches for
                                        // any party come back, which separates an unknown number
                                        // from one booked to another party.
                                        lstReturns = objTriggers.GetDetailsByVTForSI(CompID, -1, -1, sVoucherNo, null, "", ref sError, 0, 0);

                                        // Keeps sType "1" rows for sales sections and sType "2"
                                        // rows for purchase sections. A section with neither word
                                        // keeps all rows.
                                        if (sBTypes.ToLower().Contains("sales"))
                                        {
                                            lstReturns = lstReturns.Where(x => x.sType == "1").ToList();
                                        }
                                        else if (sBTypes.ToLower().Contains("pur"))
                                        {
                                            lstReturns = lstReturns.Where(x => x.sType == "2").ToList();
                                        }
                                        // No rows left means the number does not exist for this
                                        // direction. Otherwise it exists but belongs to another
                                        // sub-ledger or customer/vendor.
                                        if (lstReturns.Count() <= 0)
                                        {
                                            sPrefCondition = "Invoice Number '" + sInvNo + "' is not available in Focus.";
                                        }
                                        else
                                        {
                                            if (bSubLedger)
                                            {
                                                sPrefCondition = "Invoice number is not respective to selected Sub Ledger master.";

                                            }
                                            else
                                            {
                                                sPrefCondition = "Invoice number is not respective to selected customer/Vendor.";

                                            }
                                        }

                                        sQuery = "";
                                        iPOS = 0;
                                        sInvNo = "";
                                        iInvDate = 0;
                                        dInvValue = 0;
                                        // This response leaves out sMEString, iNoteType and
                                        // iReverseCharge.
                                        return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery }, JsonRequestBehavior.AllowGet);
                                    }
                                    if (bSubLedger)
                                    {
                                        // Passes if any returned row belongs to the selected
                                        // sub-ledger, not only the first row.
                                        if (lstReturns.Where(x => x.iSubLedger == iSubLedger).Count() <= 0)
                                        {
                                            sPrefCondition = "Invoice number '" + sInvNo + "' is not respective to selected Sub Ledger master.";
                                            sQuery = "";
                                            sMEString = "";
                                            iPOS = 0;
                                            sInvNo = "";
                                            iInvDate = 0;
                                            dInvValue = 0;
                                            return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString, iNoteType, iReverseCharge }, JsonRequestBehavior.AllowGet);
                                        }

                                    }
                                    else
                                    {
                                        // Passes if any returned row was booked against the
                                        // selected iBook.
                                        if (lstReturns.Where(x => x.iBook == iBook).Count() <= 0)
                                        {
                                            sPrefCondition = "Invoice Number '" + sInvNo + "' is not respective to selected customer/Vendor.";
                                            sQuery = "";
                                            sMEString = "";
                                            iPOS = 0;
                                            sInvNo = "";
                                            iInvDate = 0;
                                            dInvValue = 0;
                                            return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString, iNoteType, iReverseCharge }, JsonRequestBehavior.AllowGet);
                                        }

                                    }
                                    // The direction filter runs after the party check. With three
                                    // rows of which two have sType "1", a sales section keeps two
                                    // rows.
                                    if (sBTypes.ToLower().Contains("sales"))
                                    {
                                        lstReturns = lstReturns.Where(x => x.sType == "1").ToList();
                                    }
                                    else if (sBTypes.ToLower().Contains("pur"))
                                    {
                                        lstReturns = lstReturns.Where(x => x.sType == "2").ToList();
                                    }
                                    int count = lstReturns.Count();
                                    // Rows that exist only in the other direction leave none, and
                                    // the number is reported as unavailable for the selected
                                    // party.
                                    if (count == 0)
                                    {
                                        sPrefCondition = "Invoice Number '" + sInvNo + "' is not available for the Selected customer/Vendor.";
                                        sQuery = "";
                                        sMEString = "";
                                        iPOS = 0;
                                        sInvNo = "";
                                        iInvDate = 0;
                                        dInvValue = 0;
                                        return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = iStateCode, iVType, PrefCondition = sPrefCondition, sQuery, sMEString }, JsonRequestBehavior.AllowGet);
                                    }
                                    // A single match is checked against the document date and then
                                    // fetched again with its tax columns.
                                    if (count == 1)
                                    {
                                        SetLog.Log("Focus8GSTWUI.log", DateTime.Now.ToString() + " Invoice Date - " + lstReturns[0].iDate);
                                        // The invoice date must not be later than DocDate: an
                                        // iDate of 120 with a DocDate of 100 is rejected, and
                                        // equal values pass. A DocDate that was not posted (0)
                                        // rejects any positive invoice date.
                                        if (lstReturns[0].iDate > DocDate)
                                        {
                                            sPrefCondition = "Document date should always be greater than or equal to Invoice date.";
                                            sQuery = "";
                                            sMEString = "";
                                            iPOS = 0;
                                            sInvNo = "";
                                            iInvDate = 0;
                                            dInvValue = 0;
                                            return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = iStateCode, iVType, PrefCondition = sPrefCondition, sQuery, sMEString }, JsonRequestBehavior.AllowGet);
                                        }
                                        // Uses the matched row's own voucher type to find the
                                        // section and tax columns for the full detail lookup.
                                        int IVType1 = lstReturns[0].iVType;
                                        string sVoucherName = objBLGen.GetsAbbrByVType(IVType1, ref sError);
                                        // Builds the tax column list as in the year-zero path:
                                        // unmapped taxes and empty columns are left out.
                                        List<VoucherMapping> lstVouchermap = objTriggers.GetSectionsDataforPostReturnValues(CompID, IVType1, ref sError);
                                        List<GSTFieldsMapping> lstInp = new List<GSTFieldsMapping>();
                                        string sSecNameInp = string.Empty;
                                        if (lstVouchermap != null)
                                        {
                                            if (lstVouchermap.Count > 0)
                                            {

                                                sSecNameInp = lstVouchermap[0].sSectionName;
                                                var lstfields = objTriggers.GetVoucherMappingDatabyRnVtBt(CompID, IVType1, sSecNameInp, ref sError);
                                                if (lstfields == null)
                                                {
                                                    SetLog.Log("Focus8GSTWUI.log", DateTime.Now.ToString() + " PostReturnsValues - " + sError);
                                                    lstfields = new List<GSTFieldsMapping>();
                                                }
                                                lstfields = lstfields.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName }).Select(y => y.First()).ToList();
                                                List<string> lstFlds = new List<string>();
                                                lstFlds.Add("CGSTInp");
                                                lstFlds.Add("SGSTInp");
                                                lstFlds.Add("IGSTInp");
                                                lstFlds.Add("CessInp");
                                                lstFlds.Add("Taxable ValueInp");
                                                lstfields = lstfields.Where(y => lstFlds.Any(x => x == y.sFocusFieldName)).ToList<GSTFieldsMapping>();
                                                List<string> lstTrans = new List<string>();
                                                lstTrans.Add("CGST");
                                                lstTrans.Add("SGST");
                                                lstTrans.Add("IGST");
                                                lstTrans.Add("Cess");
                                                lstTrans.Add("Taxable Value");
                                                foreach (var item in lstTrans)
                                                {
                                                    if (lstfields.Where(x => x.sFocusFieldName == item + "Inp").Count() > 0)
                                                    {
                                                        string sColumnValue = lstfields.Where(x => x.sFocusFieldName == item + "Inp").ToList()[0].sColumn;
                                                        if (!string.IsNullOrEmpty(sColumnValue))
                                                        {
                                                            lstInp.Add(new GSTFieldsMapping { sColumn = sColumnValue, sParameterName = item });
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The detail rows come from a second lookup. If it returns
                                        // nothing, no branch below returns and the method reaches
                                        // the final return with an empty list.
                                        lstReturns = objTriggers.GetDetailsByVTForSI(CompID, -1, IVType1, sVoucherNo, lstInp, sSecNameInp, ref sError, iBook, iSubLedger);
                                        lstDetails = lstReturns.ToList();
                                        if (lstDetails.Count() > 0)
                                        {
                                            // Compares only the first row's sub-ledger or book
                                            // with the selection; a mismatch rejects the invoice
                                            // with cleared fields.
                                            if (bSubLedger)
                                            {
                                                if (iSubLedger != lstReturns[0].iSubLedger)
                                                {
                                                    sPrefCondition = "Invoice number is not respective to selected Sub Ledger master.";
                                                    sQuery = "";
                                                    sMEString = "";
                                                    iPOS = 0;
                                                    sInvNo = "";
                                                    iInvDate = 0;
                                                    dInvValue = 0;
                                                    return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString }, JsonRequestBehavior.AllowGet);
                                                }
                                            }
                                            else
                                            {
                                                if (iBook != lstReturns[0].iBook)
                                                {
                                                    sPrefCondition = "Invoice number is not respective to selected customer/Vendor.";
                                                    sQuery = "";
                                                    sMEString = "";
                                                    iPOS = 0;
                                                    sInvNo = "";
                                                    iInvDate = 0;
                                                    dInvValue = 0;
                                                    return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = 0, iVType, PrefCondition = sPrefCondition, sQuery, sMEString }, JsonRequestBehavior.AllowGet);
                                                }

                                            }
                                            // Success for a single match: rows, company state
                                            // code, note type and reverse-charge IDs are returned.
                                            sPrefCondition = "";
                                            sQuery = "";
                                            sMEString = "";
                                            return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = iStateCode, iVType, PrefCondition = sPrefCondition, sQuery, sMEString, iNoteType, iReverseCharge }, JsonRequestBehavior.AllowGet);
                                        }
                                    }
                                    else if (count > 1)
                                    {
                                        // Several matches are returned as a list so one can be
                                        // chosen. The rows are also kept in the controller's
                                        // lstDetails field.
                                        lstDetails = lstReturns.ToList();
                                        this.lstDetails = lstReturns.ToList();
                                        sPrefCondition = "";
                                        sQuery = "";
                                        // "Show" in sMEString marks the multiple-match response.
                                        // DocDate is echoed as iDocDate alongside the rows.
                                        sMEString = "Show";
                                        return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = iStateCode, iVType, PrefCondition = sPrefCondition, sQuery, sMEString, iDocDate = DocDate }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                            }
                            else
                            {
                                // Blank invoice number: the response clears the invoice fields and
                                // returns empty messages, with PostId set to the company state
                                // code.
                                sPrefCondition = "";
                                // sQuery takes the empty message, so both PrefCondition and sQuery
                                // are empty strings.
                                sQuery = sPrefCondition;
                                iPOS = 0;
                                sInvNo = "";
                                iInvDate = 0;
                                dInvValue = 0;
                                return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = iStateCode, iVType, PrefCondition = sPrefCondition, sQuery }, JsonRequestBehavior.AllowGet);
                            }
                        }
                    }
                }
            }
            // Reached when preferences are missing, the return mapping is absent or belongs to
            // another voucher type, or a path found no rows on its final lookup. Values computed
            // so far are sent with no rejection message.
            return Json(new { lstDetails, sInvNo, iInvDate = iInvDate, dInvValue, PostId = iStateCode, iVType, PrefCondition = sPrefCondition, sQuery, iNoteType, iReverseCharge }, JsonRequestBehavior.AllowGet);

        }
        #endregion
    }
}
