/*
 * Generates e-invoice IRNs in bulk for a list of vouchers, and can also request e-Way Bills in the
 * same call. It first loads company preferences and e-invoice credentials; when preferences carry
 * a tag, the credentials, GSTIN and previous-year turnover come from the tag entry chosen by
 * iTagVal. It then drops vouchers whose voucher type has no e-invoice view. Each remaining voucher
 * is checked (supply type, HSN codes, export country code, transport fields), turned into JSON by
 * the business layer, schema-checked and posted to the e-invoice API, and a returned IRN is saved
 * and written into the voucher's extra fields. Results go into success and error lists that drive
 * one closing message box, an optional log file and a grid rebuild, and every return path yields
 * an empty string.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.EInvoice;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using static DradeVel.DataStructs.Enumeration;
using MessageBox = FControls.FMessageBox;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdBulkEInvoice.xaml
    /// </summary>
    public partial class grdBulkEInvoice : Grid
    {
        /// <summary>
        /// Generate IRN
        /// </summary>
        public string GenerateBulkInvoice(int CompanyId, int chkEWBEINVOICE, int iTagVal, List<BulkEInvoiceData> LstBulkEInvoiceData)
        {
            #region
            // sMsg is passed by ref into almost every business-layer call, so it holds whatever
            // the last call left. The resets before the credential, schema and API calls keep a
            // reader from seeing text left by an earlier step.
            string sMsg = string.Empty;
            int iTagType = iTagVal;
            // Counts only vouchers whose API response carried an e-Way Bill number. It picks the
            // wording of the closing message, "IRN and e-Way Bill" versus "IRN" alone, and is not
            // the number of IRNs generated.
            int iSucessCnt = 0;
            // Convert.ToString on a missing application property returns an empty string rather
            // than null.
            string sGSPSessionId = System.Convert.ToString(Application.Current.Properties["SessionId"]);
            // The year id both selects the preferences and forms the suffix of each
            // per-voucher-type view name. For example, voucher type 5 in year 7 is looked up as
            // "vGST_EInvoice5_7".
            int iYearId = FConvert.GetYearId(CompanyId);
            // Overwrites the shared objPref. Later steps read iTag, sGSTIN, iTypeofTaxPayer,
            // iShippingDetails, bReportUOM and fAggregateTurnOverLFY from it, and the multi-entity
            // branch replaces the turnover with the entity's own figure.
            objPref = objBLPref.GetPreferencesDetails(CompanyId, iYearId, ref sMsg);
            // Stays an empty instance unless the multi-entity branch loads tag credentials into
            // it; it is handed to the JSON builder in both cases.
            var objGSTEInvoice = new GSTEInvoice();
            bool bIsEWayBill = false;
            bool bIsMultiEntity = false;
            // Set when an IRN is created but no e-Way Bill number comes back and the API returned
            // info details; it selects the warning outcome of the summary.
            bool bIsPartialGenerated = false;
            // Shared ref counter for business-layer calls; it is reset to zero before each call
            // that fills it.
            int iDev = 0;
            // Set after the loop to the number of success messages, including partial ones.
            int iGeneratEInvSuccessCnt = 0;
            List<VoucherMapping> lstSections = new List<VoucherMapping>();
            // Gives, per voucher type, the iVType and IsExportType values used to work out the
            // export code when the section list does not settle it.
            List<VoucherMapping> lstVoucherMapping = _BLEInvoice.GetEInvoiceVouchers(CompanyId, ref sMsg);
            // Only the local reference is reassigned by the filtering below, because each
            // Where(...).ToList() builds a new list. The caller's list keeps every voucher.
            var lstBulkEInvoiceData = LstBulkEInvoiceData;
            // Only the value 1 turns on e-Way Bill generation together with the IRN. Any other
            // value requests the IRN alone.
            if (chkEWBEINVOICE == 1)
            {
                bIsEWayBill = true;
            }

            // When a voucher type has exactly one entry here, its section name becomes the
            // voucher's export code and the mapping's IsExportType is used as is.
            lstSections = objBLPref.GetSectionsDataforEwayBill(CompanyId, ref sMsg);



            // A positive iEInvoiceId means e-invoicing is set up for the company. Otherwise the
            // whole body is skipped and the final return is reached, with no message and no grid
            // refresh.
            var objEInvoice = objBLPref.GetEInvoiceDetails(CompanyId, ref sMsg);

            if (objEInvoice.iEInvoiceId > 0)
            {
                // A positive iTag means multi-entity mode. Credentials, GSTIN and turnover are
                // then taken from the tag master entry picked by iTagVal rather than from company
                // preferences.
                if (objPref.iTag > 0)
                {
                    var sTableName = objBLGen.GetMasterTableName(iCompId, objPref.iTag, ref sMsg);
                    // Takes the text after the last underscore of the table name; a name ending in
                    // "_12" gives "12". If there is no underscore, LastIndexOf returns -1 and the
                    // whole name is kept.
                    var iduplaId = sTableName.Substring(sTableName.LastIndexOf("_") + 1);
                    bIsMultiEntity = true;

                    // Get pervious year Enitity tag gstin aggregate turn over
                    // get previous year gstin turnover from master tag base selected year
                    decimal dAggregateTurnOver = 0;
                    string sGSTINLastFY = string.Empty;
                    // Fills the entity's previous-year GSTIN and aggregate turnover through ref
                    // parameters.
                    int iMultiEntityGstinLastYear = objBLGen.GetMultiEnityTagGSTINATOLastFY(iCompId, objPref.iTag, iTagVal, ref sGSTINLastFY, ref dAggregateTurnOver, ref sMsg);
                    // The entity turnover replaces the preference value, so the six-digit HSN rule
                    // below is judged on the entity and not on the company.
                    objPref.fAggregateTurnOverLFY = dAggregateTurnOver;

                    // Cleared so the credential lookup's message is not mixed with the turnover
                    // lookup's message.
                    sMsg = string.Empty;

                    objGSTEInvoice = objBLGen.GetEInvoiceTagCredentials(iCompId, objPref.iTag, iTagVal, ref sMsg);
                    // A positive iTagMasterId means credentials exist for the chosen entity.
                    // Without them the method logs the problem and returns before any voucher is
                    // touched, and the user sees no message.
                    if (objGSTEInvoice.iTagMasterId > 0)
                    {
                        // The tag's user name and password replace the company ones in
                        // objEInvoice, which is the object the API request reads its credentials
                        // from.
                        objEInvoice.sUserName = objGSTEInvoice.sUserName;
                        objEInvoice.sPassword = objGSTEInvoice.sPassword;

                        var sMultiEntityTagGSTIN = objBLGen.GetMultiEnityTagGSTIN(iCompId, objPref.iTag, objGSTEInvoice.iTagMasterId, ref sMsg);
                        // The GSTIN is set on both objects so the JSON builder (given
                        // objGSTEInvoice) and the API request (built from objEInvoice) use the
                        // same value; a null lookup becomes "".
                        objEInvoice.sGSTIN = string.IsNullOrEmpty(sMultiEntityTagGSTIN) ? "" : sMultiEntityTagGSTIN;
                        objGSTEInvoice.sGSTIN = string.IsNullOrEmpty(sMultiEntityTagGSTIN) ? "" : sMultiEntityTagGSTIN;
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [grdBulkEInvoice] GenerateEInvoice : e-Invoice Multi Entity Credentials data not exists.");
                        return "";
                    }
                }
                else
                {
                    // In single-entity mode the GSTIN sent to the API is the company GSTIN from
                    // preferences.
                    objEInvoice.sGSTIN = objPref.sGSTIN;
                }
                List<EInvoicePreferencesData> lstEInvoicePreferencesData = new List<EInvoicePreferencesData>();
                // The preferences view data is loaded only in single-entity mode. In multi-entity
                // mode the JSON builder receives an empty list.
                if (!bIsMultiEntity)
                {
                    sMsg = string.Empty;
                    lstEInvoicePreferencesData = _BLEInvoice.GetEInvoicePreferencesData(CompanyId, ref iDev, ref sMsg);
                    // A null or empty preferences list stops the whole run with only a log entry.
                    if (lstEInvoicePreferencesData == null || lstEInvoicePreferencesData.Count <= 0)
                    {
                        SetLog.Log("Focus8GSTWUI", DateTime.Now.ToString() + " GenerateEInvoiceEWayBill : e-Invoice Preferences view data not exists.");
                        return "";
                    }
                }
                var lstErrorMsg = new List<string>();
                var lstSuccessMsg = new List<string>();
                var lstDeletevoucher = new List<int>();

                // Each voucher type is listed once so its view is checked once. For example,
                // vouchers of types 5, 5 and 7 give [5, 7].
                var lstDistinctVType = lstBulkEInvoiceData.Select(x => x.VoucherType).Distinct().ToList();

                // Supplies the Id and Name pairs used to name a voucher type in the "view not
                // exists" message.
                var lstIDNameTag = EInvoiceVouchers();
                for (int i = 0; i < lstDistinctVType.Count; i++)
                {
                    var sViewName_1 = "vGST_EInvoice" + lstDistinctVType[i] + "_" + iYearId;

                    // A voucher type whose year-specific view is missing is queued for removal and
                    // gets a single error for the whole type, not one per voucher.
                    if (!_BLEInvoice.IsEInvoiceViewExists(CompanyId, sViewName_1, ref sMsg))
                    {
                        lstDeletevoucher.Add(lstDistinctVType[i]);
                        // Takes the name of the first entry whose Id matches the voucher type.
                        string row = lstIDNameTag.Where(x => x.Id == lstDistinctVType[i]).ToList()[0].Name;
                        lstErrorMsg.Add("[" + row + "] E-Invoice view not exists.");
                    }
                }


                // Each pass removes every voucher of one queued type. With types [5, 7] and the
                // view for 7 missing, only the type-5 vouchers remain.
                foreach (var item in lstDeletevoucher)
                {
                    lstBulkEInvoiceData = lstBulkEInvoiceData.Where(x => x.VoucherType != item).ToList();
                }




                var LstEInvoice = new List<EInvoice>();

                // Runs once per voucher, not once per type, so a type with several vouchers gets
                // several identical entries; the country-code lookup later takes the first one.
                foreach (var objBulkEInvData in lstBulkEInvoiceData)
                {
                    var objEInvoice_1 = new EInvoice();
                    objEInvoice_1.iVoucherType = objBulkEInvData.VoucherType;
                    // The filter text names the CntCode column, so only the country-code mapping
                    // row is requested for the voucher type.
                    var sWhere = "AND (sd.sEInvoiceColumn = 'CntCode')";
                    var lstEInvoiceMapping = _BLEInvoice.GetEInvoiceSectionDetails(CompanyId, objBulkEInvData.VoucherType, sWhere, ref sMsg);
                    // Only voucher types that have a country-code mapping get an entry. Export
                    // vouchers of other types later fail with "Country code is required".
                    if (lstEInvoiceMapping.Count > 0)
                    {
                        objEInvoice_1.EInvoiceMapping = lstEInvoiceMapping;
                        LstEInvoice.Add(objEInvoice_1);
                    }
                }

                // Main per-voucher loop. Each voucher ends in one of four ways: an error message
                // and continue, a silent continue (already generated, or no IRN returned), a
                // success message, or a warning-style success message.
                foreach (var item in lstBulkEInvoiceData)
                {
                    var sSupplyType = "";
                    // A blank supply type adds an error, but the voucher is not skipped here. It
                    // goes on with sSupplyType set to "", and that error alone later routes the
                    // summary to the error branch.
                    if (!string.IsNullOrWhiteSpace(item.SupplyType))
                    {
                        sSupplyType = item.SupplyType;
                    }
                    else
                    {
                        lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] Supply Type can not be empty.");

                    }


                    // Cannot generate Doc No. that is recorded as a B2C or IMP supply type
                    if (sSupplyType == "B2CS" || sSupplyType == "B2CL" || sSupplyType == "B2C")
                    {
                        lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] IRN not generated for B2C voucher.");
                        continue;

                    }
                    else if (sSupplyType == "IMP")
                    {
                        lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] IRN not generated for IMP voucher.");
                        continue;

                    }


                    // A missing transaction type adds an error without skipping the voucher, so
                    // the voucher is still posted but the summary takes the error path.
                    if (item.TransactionType <= 0)
                    {
                        lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] Transaction Type field can not be empty.");
                    }

                    var sEwayBillView = "";
                    // Vouchers that already hold their results are skipped without a message. With
                    // e-Way Bill on, both the IRN and the e-Way Bill number must be present to
                    // skip, so a voucher with an IRN but no e-Way Bill number is sent again.
                    // Without e-Way Bill, any IRN is enough to skip.
                    if (bIsEWayBill)
                    {
                        if (!string.IsNullOrWhiteSpace(item.IRNNumber) && !string.IsNullOrWhiteSpace(item.EWBNumber))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(item.IRNNumber))
                        {
                            continue;
                        }
                    }

                    // bIsExportType marks the credit/debit-note path (VType 5 or 6) despite its
                    // name. IsExportType drives the port-code check and is passed to the JSON
                    // builder.
                    bool bIsExportType = false;
                    bool IsExportType = false;
                    var sEwbExportCntCode = "";
                    // Exactly one section row for the voucher type settles the export code. The
                    // [0] index on the voucher mapping then expects that mapping to hold a row for
                    // the type as well.
                    if (lstSections.Where(x => x.iVoucherType == item.VoucherType).Count() == 1)
                    {
                        sEwbExportCntCode = lstSections.Where(x => x.iVoucherType == item.VoucherType).ToList()[0].sSectionName;
                        IsExportType = lstVoucherMapping.Where(x => x.iVoucherType == item.VoucherType).ToList()[0].IsExportType;
                    }
                    else
                    {
                        if (lstVoucherMapping.Where(x => x.iVoucherType == item.VoucherType).Count() > 0)
                        {

                            // The first mapping row for the voucher type decides the iVType; only
                            // the value 1 goes on to derive an export code.
                            int iVType = lstVoucherMapping.Where(x => x.iVoucherType == item.VoucherType).ToList()[0].iVType;

                            if (iVType == 1)
                            {
                                // Export and SEZ supply types collapse to "EXP", which sets
                                // IsExportType. For example, "SEZWOP" gives "EXP" and true, while
                                // "B2B" stays "B2B" and false.
                                if (item.SupplyType == "EXPWP" || item.SupplyType == "EXPWOP" || item.SupplyType == "SEZWP" || item.SupplyType == "SEZWOP" || item.SupplyType == "SEZWP")
                                {
                                    sEwbExportCntCode = "EXP";
                                }
                                else
                                {
                                    sEwbExportCntCode = item.SupplyType;
                                }

                                if (sEwbExportCntCode == "EXP")
                                {
                                    IsExportType = true;
                                }
                            }
                        }
                    }

                    // Reset before the voucher-data call, which fills iDev through its ref
                    // parameter.
                    iDev = 0;

                    var lstCNDNDtls = new List<EInvoiceCNDNDtls>();
                    // Loads the voucher's rows from its e-invoice view. A null result and an empty
                    // result both end in the same "view data not exists" error at the bottom of
                    // the loop.
                    var lstEInvoiceData = _BLEInvoice.GetEInvoiceData(CompanyId, item.VoucherType, item.VoucherNo, ref iDev, ref sMsg);


                    if (lstEInvoiceData != null)
                    {
                        if (lstEInvoiceData.Count > 0)
                        {
                            EInvoiceTranDtls objEInvoiceTranDtls;
                            EwbDtls objEWayBillExcelJSON;

                            // VType 5 and 6 are validated on note rows from the credit/debit-note
                            // query instead of the view rows. bIsExportType flags this path for
                            // the JSON builder.
                            if (item.VType == 5 || item.VType == 6)
                            {
                                bIsExportType = true;

                                sMsg = string.Empty;
                                bool bReferenceForCDNeInvoice = false;
                                // The query also reports through bReferenceForCDNeInvoice whether
                                // the voucher refers to an e-invoice. Zero rows with that flag set
                                // rejects the voucher; zero rows without it continues with an
                                // empty note list.
                                var dtResultCDN = _BLEInvoice.GetCreditDebitNoteData(CompanyId, item.VoucherType, item.VoucherNo, objPref.bReportUOM, ref bReferenceForCDNeInvoice, ref sMsg);
                                if (dtResultCDN != null)
                                {
                                    if (dtResultCDN.Rows.Count > 0)
                                    {
                                        lstCNDNDtls = objBLGen.ConvertToList<EInvoiceCNDNDtls>(dtResultCDN);
                                    }
                                    else
                                    {
                                        if (bReferenceForCDNeInvoice)
                                        {
                                            SetLog.Log("Focus8GSTWUI", DateTime.Now.ToString() + " GenerateEInvoiceEWayBill : [" + item.VoucherName + " : " + item.VoucherNo + "] Body Item field not created.");
                                            lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] Body Item field not created.");
                                            continue;
                                        }
                                    }
                                }

                                if (lstCNDNDtls != null)
                                {
                                    if (lstCNDNDtls.Count > 0)
                                    {
                                        // Rows with non-zero OtherCharges are not products and are
                                        // exempt from the HSN checks. The offending product names
                                        // are joined with commas into one message.
                                        if (lstCNDNDtls.Where(x => string.IsNullOrWhiteSpace(x.HSN) && x.OtherCharges==0).Count() > 0)
                                        {
                                            //HSN/SAC code can not be empty for productss
                                            var sProductName = string.Join(",", lstCNDNDtls.Where(x => string.IsNullOrWhiteSpace(x.HSN) && x.OtherCharges == 0).ToList().Select(x => x.Product));
                                            lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] HSNSAC code can not be empty for products (" + sProductName + ").");

                                            continue;
                                        }
                                        // The six-digit HSN rule applies only when the aggregate
                                        // turnover is above 50,000,000 and the first note row's
                                        // iDate is at or above the given threshold. For example,
                                        // HSN "8471" (four characters) fails, while "847130"
                                        // passes.
                                        if (objPref.fAggregateTurnOverLFY > 50000000 && lstCNDNDtls[0].iDate >= 30209)
                                        {
                                            if (lstCNDNDtls.Where(x => !string.IsNullOrWhiteSpace(x.HSN) && x.OtherCharges == 0 && x.HSN.Length < 6).Count() > 0)
                                            {
                                                //HSN/SAC code length must be atleast 6 digits for productss
                                                var sProductName = string.Join(",", lstCNDNDtls.Where(x => !string.IsNullOrWhiteSpace(x.HSN) && x.OtherCharges == 0 && x.HSN.Length < 6).ToList().Select(x => x.Product));
                                                lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] HSNSAC code length must be atleast 6 digits for products (" + sProductName + ").");
                                                continue;
                                            }
                                        }


                                    }
                                }

                            }
                            else
                            {

                                // View rows have no OtherCharges exemption. Every row needs an
                                // ItemHsnCd, and the product description names the offending rows.
                                if (lstEInvoiceData.Where(x => string.IsNullOrWhiteSpace(x.ItemHsnCd)).Count() > 0)
                                {
                                    //HSN/SAC code can not be empty for productss
                                    var sProductName = string.Join(",", lstEInvoiceData.Where(x => string.IsNullOrWhiteSpace(x.ItemHsnCd)).ToList().Select(x => x.ItemPrdDesc));
                                    lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] HSNSAC code can not be empty for products (" + sProductName + ").");

                                    continue;
                                }
                                // The same turnover limit applies as on the note path, but the
                                // iDate threshold differs and is compared against the first view
                                // row.
                                if (objPref.fAggregateTurnOverLFY > 50000000 && lstEInvoiceData[0].iDate >= 132515841)
                                {
                                    if (lstEInvoiceData.Where(x => !string.IsNullOrWhiteSpace(x.ItemHsnCd) && x.ItemHsnCd.Length < 6).Count() > 0)
                                    {
                                        //HSN/SAC code length must be atleast 6 digits for productss
                                        var sProductName = string.Join(",", lstEInvoiceData.Where(x => !string.IsNullOrWhiteSpace(x.ItemHsnCd) && x.ItemHsnCd.Length < 6).ToList().Select(x => x.ItemPrdDesc));
                                        lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] HSNSAC code length must be atleast 6 digits for products (" + sProductName + ").");
                                        continue;
                                    }
                                }
                            }


                            // Built fresh for each voucher, so the supply type, reverse-charge
                            // flag, document type and e-commerce GSTIN never carry over from the
                            // previous voucher.
                            objEInvoiceTranDtls = new EInvoiceTranDtls();

                            // On the note path, only EXPWP and EXPWOP switch on the export flag.
                            // RegRev is taken from the first note row, or from the view rows when
                            // there are no note rows.
                            if (bIsExportType)
                            {
                                if (sSupplyType == "EXPWP" || sSupplyType == "EXPWOP")
                                {
                                    IsExportType = true;
                                }

                                objEInvoiceTranDtls.SupTyp = sSupplyType;
                                // When there are no note rows, any view row with a service product
                                // category gives "Y", otherwise "N". This is the same rule the two
                                // branches below use.
                                objEInvoiceTranDtls.RegRev = (lstCNDNDtls != null && lstCNDNDtls.Count > 0) ? lstCNDNDtls[0].ReverseCharge : (lstEInvoiceData.Where(x => x.iProductCategory == (int)enmProduct.ProductService).Count() > 0 ? "Y" : "N");
                            }
                            else if (item.VType == 3)//sales CRN 
                            {
                                // Sales credit notes read the view rows, as ordinary invoices do,
                                // but EXPWP and EXPWOP also switch the export flag on.
                                if (sSupplyType == "EXPWP" || sSupplyType == "EXPWOP")
                                {
                                    IsExportType = true;
                                }

                                objEInvoiceTranDtls.SupTyp = sSupplyType;

                                if (lstEInvoiceData.Where(x => x.iProductCategory == (int)enmProduct.ProductService).Count() > 0)
                                {
                                    objEInvoiceTranDtls.RegRev = "Y";
                                }
                                else
                                {
                                    objEInvoiceTranDtls.RegRev = "N";
                                }


                            }
                            else
                            {
                                objEInvoiceTranDtls.SupTyp = sSupplyType;

                                if (lstEInvoiceData.Where(x => x.iProductCategory == (int)enmProduct.ProductService).Count() > 0)
                                {
                                    objEInvoiceTranDtls.RegRev = "Y";
                                }
                                else
                                {
                                    objEInvoiceTranDtls.RegRev = "N";
                                }
                            }

                            // For example, VType 4 gives "DBN", VType 5 gives "CRN", and VType 1
                            // falls through to "INV".
                            if (item.VType == 3 || item.VType == 5) //Sales CRN, Purchase CRN
                            {
                                objEInvoiceTranDtls.DocTyp = "CRN";
                            }
                            else if (item.VType == 4 || item.VType == 6) //Sales DBN, Purchase DBN
                            {
                                objEInvoiceTranDtls.DocTyp = "DBN";
                            }
                            else
                            {
                                objEInvoiceTranDtls.DocTyp = "INV";
                            }

                            if (!bIsMultiEntity)
                            {
                                // In single-entity mode, EcmGstin carries the company GSTIN only
                                // when the taxpayer type is 5; any other type sends an empty
                                // value.
                                if (objPref.iTypeofTaxPayer == 5)
                                {
                                    objEInvoiceTranDtls.EcmGstin = objPref.sGSTIN;
                                }
                                else
                                {
                                    objEInvoiceTranDtls.EcmGstin = "";
                                }
                            }
                            else
                            {
                                // Stamps the chosen entity tag onto the first view row before the
                                // rows reach the JSON builder.
                                lstEInvoiceData[0].iFaTag = iTagVal;
                                var sEntityTaxpayerGSTIN = string.Empty;
                                decimal dMETaxpayerTurnOverLFY = 0;
                                decimal dMETaxpayerTurnOverInvDate = 0;

                                // Reads the taxpayer type and GSTIN of the entity picked by
                                // iTagVal. Type 5 puts that entity's GSTIN into EcmGstin, just as
                                // type 5 does for the company in single-entity mode.
                                var iTaxpayerType = objBLGen.GetMETagTypeofTaxpayersGSTIN(iCompId, objPref.iTag, iTagVal, ref sEntityTaxpayerGSTIN, ref sMsg, ref dMETaxpayerTurnOverLFY, ref dMETaxpayerTurnOverInvDate);
                                if (iTaxpayerType == 5)
                                {
                                    objEInvoiceTranDtls.EcmGstin = sEntityTaxpayerGSTIN;
                                }
                                else
                                {
                                    objEInvoiceTranDtls.EcmGstin = "";
                                }

                            }

                            // Exports with or without payment need a two-letter country code. It
                            // is resolved through the voucher type's CntCode mapping and then
                            // checked before any JSON is built.
                            if (objEInvoiceTranDtls.SupTyp == "EXPWP" || objEInvoiceTranDtls.SupTyp == "EXPWOP")
                            {
                                string sExCnt = string.Empty;
                                string sEwbExportCntCode_1 = string.Empty;
                                string sColumn = string.Empty;

                                if (LstEInvoice.Where(x => x.iVoucherType == item.VoucherType).Count() > 0)
                                {
                                    // Uses the first cached entry for the voucher type. The
                                    // entries were built in the loop above, one per voucher, so
                                    // duplicates do not change the result.
                                    var lstEInvoiceMapping = LstEInvoice.Where(x => x.iVoucherType == item.VoucherType).ToList()[0].EInvoiceMapping;
                                    if (lstEInvoiceMapping != null && lstEInvoiceMapping.Count > 0)
                                    {
                                        if (lstEInvoiceMapping.Where(x => x.sEInvoiceColumn == "CntCode").Count() > 0)
                                        {
                                            var objCntCodeMapping = lstEInvoiceMapping.Where(x => x.sEInvoiceColumn == "CntCode").ToList()[0];
                                            // When the mapping points at a column, sColumn decides
                                            // how its value is read. An sColumn of 1 treats the
                                            // value as a country master id and looks up
                                            // Alpha2Code. Any other value, including text that
                                            // fails to parse (left at 0), takes the column text
                                            // itself, upper-cased.
                                            if (objCntCodeMapping.iHBSFM == (int)enmHBSFM.Column)
                                            {
                                                int iColumn = 0;
                                                if (int.TryParse(objCntCodeMapping.sColumn, out iColumn))
                                                { }
                                                if (iColumn == 1)//Alpha-2 Code
                                                {
                                                    int iMaterTypeDestId = new BL_General().GetMasterTypeId(CompanyId, "Country", "Core", ref sMsg);

                                                    int itagmasterIddest = 0;
                                                    // A non-numeric ExportCntCode leaves the id at 0,
                                                    // and the master lookup is then made with id 0.
                                                    if (int.TryParse(lstEInvoiceData[0].ExportCntCode, out itagmasterIddest))
                                                    { }

                                                    string sEwbExport = new BL_General().GetMasterTagFieldValue(CompanyId, iMaterTypeDestId, itagmasterIddest, "Alpha2Code", ref sMsg);
                                                    // Only a non-blank lookup result replaces sExCnt, so
                                                    // a failed lookup leaves it empty and produces the
                                                    // "required" error.
                                                    if (!string.IsNullOrWhiteSpace(sEwbExport))
                                                    {
                                                        sExCnt = string.IsNullOrWhiteSpace(sEwbExport) ? "" : sEwbExport.ToUpper();
                                                    }
                                                }
                                                else//Numaric Code
                                                {
                                                    sExCnt = string.IsNullOrWhiteSpace(lstEInvoiceData[0].ExportCntCode) ? "" : lstEInvoiceData[0].ExportCntCode.ToUpper();
                                                }
                                            }
                                            else
                                            {
                                                string sCountryAlpha2Code = string.Empty;
                                                string sCountryId = lstEInvoiceData[0].ExportCntCodeMasterId;

                                                // Without a column mapping, the country comes from
                                                // the master id field. Only a positive integer id
                                                // triggers a lookup, so "0", "" or "abc" all end in
                                                // an empty code.
                                                if (!string.IsNullOrWhiteSpace(sCountryId))
                                                {
                                                    int iCountry = 0;
                                                    if (int.TryParse(sCountryId, out iCountry))
                                                    {
                                                        if (iCountry > 0)
                                                        {
                                                            int iResultsCountry = new BL_General().GetMasterTypeId(CompanyId, "Country", "Core", ref sMsg);
                                                            sCountryAlpha2Code = new BL_General().GetMasterTagFieldValue(CompanyId, iResultsCountry, iCountry, "Alpha2Code", ref sMsg);
                                                        }
                                                    }
                                                }
                                                sExCnt = string.IsNullOrWhiteSpace(sCountryAlpha2Code) ? "" : sCountryAlpha2Code.ToUpper();
                                            }
                                        }
                                    }
                                }

                                // An empty code rejects the voucher before the length and validity
                                // checks run.
                                if (string.IsNullOrWhiteSpace(sExCnt))
                                {
                                    lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] Country code is required for export transactions).");

                                    continue;
                                }
                                if (!string.IsNullOrWhiteSpace(sExCnt.Trim()))
                                {
                                    // Codes are trimmed before checking. For example, "IND" fails
                                    // on length, while "in" was already upper-cased to "IN" and
                                    // goes on to IsValidCountryCode; a one-letter code also
                                    // reaches that check.
                                    if (sExCnt.Trim().Length > 2)
                                    {

                                        lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] Country code ('" + sExCnt.Trim() + "') length must be 2 characters.");
                                        continue;
                                    }
                                    else
                                    {
                                        if (!objBE.IsValidCountryCode(sExCnt.Trim()))
                                        {
                                            lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] Country Code ('" + sExCnt.Trim() + "') is not valid.");
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] Country code is required for export transactions).");
                                    continue;
                                }
                            }

                            int iTyp = 0;
                            // The address layout combines the e-invoice dispatch setting with the
                            // preference shipping setting. For example, dispatch 0 with shipping 1
                            // gives BillFromDispatchFrom, and dispatch 1 with shipping 0 gives
                            // BillFromBillTo.
                            if (objEInvoice.iDispatchDetails == 0)
                            {
                                if (objPref.iShippingDetails == 0)
                                {
                                    iTyp = (int)RegType.BillFrom;
                                }
                                else
                                {
                                    iTyp = (int)RegType.BillFromDispatchFrom;
                                }
                            }
                            else
                            {
                                if (objPref.iShippingDetails == 0)
                                {
                                    iTyp = (int)RegType.BillFromBillTo;
                                }
                                else
                                {
                                    iTyp = (int)RegType.BillFromDispatchFromBillTo;
                                }
                            }

                            objEInvoiceTranDtls.iTyp = iTyp; //1 - Bill From,  2 - Bill From - Bill To, 3 - Bill From - Dispatch From ,4 - Bill From - Dispatch From - Bill To

                            // Always created, so the JSON builder receives an empty transport
                            // object when e-Way Bill is off or no transport row exists.
                            objEWayBillExcelJSON = new TelsaRix.Schema.Models.EInvoice.EwbDtls();
                            if (bIsEWayBill)
                            {
                                var lstEWayBillExcelJSON = new List<EWayBillExcelJSON>();

                                // Transport details come back as a table; a null or empty table
                                // leaves the list empty and the transport object untouched.
                                var dtEWayBillExcelJSONResult = _BLEInvoice.GetEInvoiceEWayBillData(CompanyId, item.VoucherType, item.VoucherNo, ref sMsg);
                                if (dtEWayBillExcelJSONResult != null)
                                {
                                    if (dtEWayBillExcelJSONResult.Rows.Count > 0)
                                    {
                                        lstEWayBillExcelJSON = objBLGen.ConvertToList<EWayBillExcelJSON>(dtEWayBillExcelJSONResult);
                                    }
                                }


                                if (lstEWayBillExcelJSON.Count > 0)
                                {
                                    // Transport fields are filled only when the first row has a
                                    // positive transport mode code. Otherwise TransMode is set to
                                    // null, which later counts as "not 1" in the Part-A/Part-B
                                    // wording.
                                    if (lstEWayBillExcelJSON[0].TransModeCode > 0)
                                    {
                                        objEWayBillExcelJSON.TransId = string.IsNullOrWhiteSpace(lstEWayBillExcelJSON[0].TransId) ? "" : lstEWayBillExcelJSON[0].TransId;
                                        objEWayBillExcelJSON.TransName = string.IsNullOrWhiteSpace(lstEWayBillExcelJSON[0].TransName) ? "" : lstEWayBillExcelJSON[0].TransName;

                                        objEWayBillExcelJSON.TransMode = Convert.ToString(lstEWayBillExcelJSON[0].TransModeCode);
                                        int iApproxKM = 0;
                                        // The ApproxKM text is parsed as an integer. For example,
                                        // "120" gives a distance of 120, while non-numeric text
                                        // leaves it at 0.
                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(lstEWayBillExcelJSON[0].ApproxKM)))
                                        {
                                            try
                                            {
                                                if (int.TryParse(Convert.ToString(lstEWayBillExcelJSON[0].ApproxKM), out iApproxKM))
                                                {
                                                    objEWayBillExcelJSON.Distance = iApproxKM;
                                                }
                                                objEWayBillExcelJSON.Distance = iApproxKM;
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                        else
                                        {
                                            objEWayBillExcelJSON.Distance = 0;
                                        }

                                        objEWayBillExcelJSON.TransDocNo = string.IsNullOrWhiteSpace(lstEWayBillExcelJSON[0].TransDocNo) ? "" : lstEWayBillExcelJSON[0].TransDocNo;
                                        // A numeric transport date is kept as its digit string;
                                        // text that does not parse gives "0". An empty value
                                        // leaves TransDocDt unset.
                                        string sTransDocDt = Convert.ToString(lstEWayBillExcelJSON[0].iTransDate);
                                        if (!string.IsNullOrWhiteSpace(sTransDocDt))
                                        {
                                            long ldtNormalDate = 0;
                                            if (!string.IsNullOrEmpty(sTransDocDt) && long.TryParse(sTransDocDt, out ldtNormalDate))
                                            {
                                                objEWayBillExcelJSON.TransDocDt = ldtNormalDate.ToString();
                                            }
                                            else
                                            {
                                                objEWayBillExcelJSON.TransDocDt = "0"; ;
                                            }
                                        }


                                        objEWayBillExcelJSON.VehNo = string.IsNullOrWhiteSpace(lstEWayBillExcelJSON[0].VehicleNo) ? "" : lstEWayBillExcelJSON[0].VehicleNo;

                                        // Missing fields build one comma-separated list. For
                                        // example, a blank mode and a negative distance give
                                        // "Trans Mode, Approx KM", while a negative distance alone
                                        // gives " Approx KM" with a leading space.
                                        string mandatory = string.Empty;
                                        string sSepr = string.Empty;

                                        if (string.IsNullOrWhiteSpace(objEWayBillExcelJSON.TransMode))
                                        {
                                            mandatory += "Trans Mode";
                                        }

                                        if (objEWayBillExcelJSON.Distance < 0)
                                        {
                                            sSepr = mandatory != "" ? ", " : " ";
                                            mandatory = mandatory + sSepr + "Approx KM";
                                        }



                                        iApproxKM = 0;

                                        // iApproxKM is reused here to hold the parsed transport
                                        // mode. Modes up to 1, and mode 5, need a vehicle number
                                        // or a transporter id; any other mode needs a transport
                                        // document number, so mode 3 without one adds "Trans
                                        // DocNo".
                                        if (int.TryParse(objEWayBillExcelJSON.TransMode, out iApproxKM))
                                        {
                                            if (iApproxKM <= 1 || iApproxKM == 5)
                                            {
                                                if (string.IsNullOrWhiteSpace(objEWayBillExcelJSON.VehNo))
                                                {
                                                    if (string.IsNullOrWhiteSpace(objEWayBillExcelJSON.TransId))
                                                    {
                                                        sSepr = mandatory != "" ? ", " : " ";
                                                        mandatory = mandatory + sSepr + "Vehicle No/Trans Id";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (string.IsNullOrWhiteSpace(objEWayBillExcelJSON.TransDocNo))
                                                {
                                                    sSepr = mandatory != "" ? ", " : " ";
                                                    mandatory = mandatory + sSepr + "Trans DocNo";
                                                }
                                            }
                                        }




                                        // The error is recorded without skipping the voucher, so
                                        // it still goes on to JSON building and the API call, and
                                        // the summary takes the error path.
                                        if (!string.IsNullOrWhiteSpace(mandatory))
                                        {
                                            mandatory += " field(s) can not be empty. ";

                                            lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] e-Way Bill " + mandatory);

                                        }
                                    }
                                    else
                                    {
                                        objEWayBillExcelJSON.TransMode = null;
                                    }
                                }
                            }

                            if (bIsEWayBill)
                            {
                                // With e-Way Bill on, an export-flagged voucher with no port code
                                // and an EXPWP or EXPWOP supply type is skipped. The message
                                // suggests generating the IRN alone.
                                string sEwbExport = lstEInvoiceData[0].ExportPort;
                                if (IsExportType && string.IsNullOrWhiteSpace(sEwbExport))
                                {
                                    if (objEInvoiceTranDtls.SupTyp == "EXPWP" || objEInvoiceTranDtls.SupTyp == "EXPWOP")
                                    {
                                        lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] 'Port Code' is required to generate EWB and IRN. Do not select Generate EWB with eInvoice.You can generate EWB later for this document.");
                                        continue;

                                    }

                                }
                            }



                            // Hands every value gathered above to the JSON builder. In
                            // multi-entity mode this includes the tag credentials and an empty
                            // preferences list, along with the note rows and both export flags.
                            string sEInvoice = _BLEInvoice.GenerateEInvoiceJSON(CompanyId, objPref,
                               objGSTEInvoice, bIsMultiEntity, objPref.iTag, objEInvoiceTranDtls, lstEInvoiceData, lstEInvoicePreferencesData, bIsEWayBill, objEWayBillExcelJSON, IsExportType, item.TransactionType, bIsExportType, lstCNDNDtls, ref sMsg);

                            var data = new TelsaRix.Schema.Models.EInvoice.eInvoice_Data();
                            sMsg = string.Empty;
                            // The JSON is parsed back into the schema model only for validation;
                            // the original sEInvoice string is what is posted to the API.
                            data = JsonConvert.DeserializeObject<TelsaRix.Schema.Models.EInvoice.eInvoice_Data>(sEInvoice);

                            SchemaValidator objSchemaValidator = new SchemaValidator();
                            var objSchemaResponse = objSchemaValidator.ValidateEInvoiceSchema(data, ref sMsg);
                            // A failed schema check always skips the voucher, but an error is
                            // recorded only when the validator supplied a message, so a failure
                            // with no message leaves no trace.
                            if (!objSchemaResponse.result)
                            {
                                if (!string.IsNullOrEmpty(sMsg))
                                {
                                    SetLog.Log("Focus8GSTWUI", DateTime.Now.ToString() + " GenerateEInvoiceEWayBill : [" + item.VoucherName + " : " + item.VoucherNo + "] Validate EInvoice Schema Error : " + sMsg);
                                    lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] Validate e-Invoice Schema Error : " + sMsg);
                                }
                                continue;
                            }

                            #region e-Invoice
                            string sCDID = objBLGen.GETFocus_CDID(false);
                            long lCDID = 0;
                            // A non-numeric value leaves lCDID at 0.
                            if (long.TryParse(sCDID, out lCDID))
                            { }

                            EInvoiceAPI objEInvoiceAPI = new EInvoiceAPI();

                            objEInvoiceAPI.iFocusCDID = lCDID;
                            objEInvoiceAPI.iVoucherType = item.VoucherType;
                            objEInvoiceAPI.sVoucherNo = item.VoucherNo;

                            objEInvoiceAPI.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                            // Credentials and GSTIN come from objEInvoice, which holds the company
                            // values or the tag values written in the multi-entity branch.
                            objEInvoiceAPI.sUserName = objEInvoice.sUserName;
                            objEInvoiceAPI.sPassword = objEInvoice.sPassword;
                            objEInvoiceAPI.sGSTIN = objEInvoice.sGSTIN;
                            objEInvoiceAPI.sAPIaction = "INVOICE";

                            var lstEInvoiceAPIResponse = new EInvoiceAPIResponse();
                            sMsg = string.Empty;
                            iDev = 0;
                            // A false result records the API's message and skips the voucher; iDev
                            // and sMsg are cleared first so they reflect only this call.
                            bool bEInvoiceAPIResult = _BLEInvoice.EInvoiceAPI(objEInvoiceAPI, sEInvoice, ref lstEInvoiceAPIResponse, ref sMsg, ref iDev);

                            if (!bEInvoiceAPIResult)
                            {
                                lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] API Error : " + sMsg);
                                continue;
                            }

                            // Only a returned IRN counts as success. A true result without an IRN
                            // falls to the silent continue at the end of this block.
                            if (!string.IsNullOrEmpty(lstEInvoiceAPIResponse.Irn))
                            {
                                var objGenEInvoiceData = new GenEInvoiceData();
                                objGenEInvoiceData.iVoucherType = item.VoucherType;
                                objGenEInvoiceData.sVoucherNo = item.VoucherNo;

                                objGenEInvoiceData.sEInvAckNo = string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.AckNo) ? "" : lstEInvoiceAPIResponse.AckNo;
                                objGenEInvoiceData.sEInvAckDt = string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.AckDt) ? "" : lstEInvoiceAPIResponse.AckDt;
                                objGenEInvoiceData.sEInvIRN = lstEInvoiceAPIResponse.Irn;
                                objGenEInvoiceData.sEInvSignedInvoice = string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.SignedInvoice) ? "" : lstEInvoiceAPIResponse.SignedInvoice;
                                string sEInvQRCode = string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.SignedQRCode) ? "" : lstEInvoiceAPIResponse.SignedQRCode;
                                objGenEInvoiceData.sEInvSignedQRCode = sEInvQRCode;
                                objGenEInvoiceData.sEInvCancelDate = "";
                                // Any status other than "ACT" is stored as cancelled.
                                objGenEInvoiceData.iStatus = lstEInvoiceAPIResponse.Status == "ACT" ? (int)IRNStatus.ACT : (int)IRNStatus.CNL;
                                //If focus8GST already has EwayBill data saved for voucher, overwrite only EInvoice data fields and continue using old data in db 
                                //for EWayBill data fields.

                                if (!string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.EwbNo))
                                {
                                    // Only responses carrying an e-Way Bill number raise
                                    // iSucessCnt and are stored with the combined IRN and e-Way
                                    // Bill generation type.
                                    iSucessCnt++;
                                    objGenEInvoiceData.sEWayBillNo = string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.EwbNo) ? "" : lstEInvoiceAPIResponse.EwbNo;
                                    objGenEInvoiceData.sEWayBillGenDt = string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.EwbDt) ? "" : lstEInvoiceAPIResponse.EwbDt;
                                    objGenEInvoiceData.sEWayBillValiduptoDt = string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.EwbValidTill) ? "" : lstEInvoiceAPIResponse.EwbValidTill;
                                    objGenEInvoiceData.sEWayBillCancelDate = "";
                                    objGenEInvoiceData.iEWayBillStatus = (int)IRNStatus.ACT;
                                    objGenEInvoiceData.iGenType = (int)ChkGenType.AsIRNEwb;
                                }
                                else
                                {
                                    // With no stored record, the e-Way Bill fields are saved blank
                                    // with a cancelled status.
                                    var objGetGenEInvoiceData = _BLEInvoice.GetGenEInvoiceData(CompanyId, item.VoucherType, item.VoucherNo, ref sMsg);
                                    if (objGetGenEInvoiceData != null)
                                    {
                                        objGenEInvoiceData.sEWayBillNo = string.IsNullOrWhiteSpace(objGetGenEInvoiceData.sEWayBillNo) ? "" : objGetGenEInvoiceData.sEWayBillNo;
                                        objGenEInvoiceData.sEWayBillGenDt = string.IsNullOrWhiteSpace(objGetGenEInvoiceData.sEWayBillGenDt) ? "" : objGetGenEInvoiceData.sEWayBillGenDt;
                                        objGenEInvoiceData.sEWayBillValiduptoDt = string.IsNullOrWhiteSpace(objGetGenEInvoiceData.sEWayBillValiduptoDt) ? "" : objGetGenEInvoiceData.sEWayBillValiduptoDt;
                                        objGenEInvoiceData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(objGetGenEInvoiceData.sEWayBillCancelDate) ? "" : objGetGenEInvoiceData.sEWayBillCancelDate;
                                        objGenEInvoiceData.iEWayBillStatus = objGetGenEInvoiceData.iEWayBillStatus;
                                    }
                                    else
                                    {
                                        objGenEInvoiceData.sEWayBillNo = "";
                                        objGenEInvoiceData.sEWayBillGenDt = "";
                                        objGenEInvoiceData.sEWayBillValiduptoDt = "";
                                        objGenEInvoiceData.sEWayBillCancelDate = "";
                                        objGenEInvoiceData.iEWayBillStatus = (int)IRNStatus.CNL;
                                    }

                                    objGenEInvoiceData.iGenType = (int)ChkGenType.AsIRN;
                                }

                                sMsg = string.Empty;
                                // The save result is not checked, so the extra-field updates below
                                // run even if this save fails.
                                _BLEInvoice.SaveGenEInvoiceData(CompanyId, objGenEInvoiceData, ref sMsg);

                                sMsg = string.Empty;
                                string sMsgEwbJSON = lstEInvoiceAPIResponse.Irn;

                                // Writes the IRN, signed QR code, acknowledgement number and date
                                // into the voucher's extra fields. Each call overwrites results
                                // and sMsg, so only the last outcome remains in them.
                                var results = objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "IRNNumber", lstEInvoiceAPIResponse.Irn, ref sMsg);
                                results = objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "QRCode", sEInvQRCode, ref sMsg);
                                results = objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "AckNo", lstEInvoiceAPIResponse.AckNo, ref sMsg);
                                results = objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "AckDt", lstEInvoiceAPIResponse.AckDt, ref sMsg);
                                if (objEInvoice.bAttachJson)
                                {
                                    if (lstEInvoiceData.Count > 0 && !string.IsNullOrWhiteSpace(sMsgEwbJSON))
                                    {
                                        sMsg = string.Empty;
                                        // The file name has the form AckNo_<ack no>_<day month
                                        // year digits>_<HHmmss>.json. Both "/" and "-" are
                                        // stripped from the date, since the "/" in the format
                                        // string becomes the culture's date separator.
                                        string sEwbFileName = "AckNo_" + lstEInvoiceAPIResponse.AckNo + "_" + DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "").Replace("-", "") + "_" + DateTime.Now.ToString("HHmmss") + ".json";

                                        var objVerifySignedInvoice = new VerifySignedInvoice();
                                        objVerifySignedInvoice.AckNo = lstEInvoiceAPIResponse.AckNo;
                                        objVerifySignedInvoice.AckDt = lstEInvoiceAPIResponse.AckDt;
                                        objVerifySignedInvoice.Irn = lstEInvoiceAPIResponse.Irn;
                                        objVerifySignedInvoice.SignedInvoice = lstEInvoiceAPIResponse.SignedInvoice;
                                        objVerifySignedInvoice.SignedQRCode = lstEInvoiceAPIResponse.SignedQRCode;
                                        objVerifySignedInvoice.Status = lstEInvoiceAPIResponse.Status;

                                        objVerifySignedInvoice.EwbNo = lstEInvoiceAPIResponse.EwbNo;
                                        objVerifySignedInvoice.EwbDt = lstEInvoiceAPIResponse.EwbDt;
                                        objVerifySignedInvoice.EwbValidTill = lstEInvoiceAPIResponse.EwbValidTill;

                                        // The response fields, including any e-Way Bill number,
                                        // date and validity, are serialised as indented JSON.
                                        string sJson = JsonConvert.SerializeObject(objVerifySignedInvoice, Formatting.Indented);
                                    }
                                }

                                if (bIsEWayBill)
                                {
                                    // e-Way Bill fields are written only when both the number and
                                    // the date came back. The validity date is written only when
                                    // present, and reason, tripsheet and remaining distance are
                                    // reset to "0", "" and "0".
                                    if (!string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.EwbNo) && !string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.EwbDt))
                                    {
                                        //Save QR-Code to database and update EWB No to item no.
                                        results = objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "EWaybillNo", lstEInvoiceAPIResponse.EwbNo, ref sMsg);
                                        results = objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "EWBGenDt", lstEInvoiceAPIResponse.EwbDt, ref sMsg);
                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.EwbValidTill))
                                        {
                                            results = objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "EWBValiduptoDt", lstEInvoiceAPIResponse.EwbValidTill, ref sMsg);
                                        }
                                        results = objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "EWBReason", "0", ref sMsg);
                                        results = objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "TripsheetNo", "", ref sMsg);
                                        results = objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "RemaingDistance", "0", ref sMsg);
                                        var sApproxKM = string.Empty;
                                        var bIsFound1 = false;
                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.Remarks))
                                        {
                                            // The server-calculated distance is taken from the
                                            // text after the first colon, with "KM" and spaces
                                            // removed; "Pin-Pin calc distance: 245 KM" gives
                                            // "245". A remark with no colon throws inside the try,
                                            // and the distance is left unchanged.
                                            if (lstEInvoiceAPIResponse.Remarks.Contains("Pin-Pin calc distance"))
                                            {
                                                try
                                                {
                                                    bIsFound1 = true;
                                                    var lst = lstEInvoiceAPIResponse.Remarks.Split(':');
                                                    sApproxKM = lst[1].Replace("KM", "").Replace(" ", "");
                                                    objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "ApproxKM", sApproxKM, ref sMsg);
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }

                                        // Fallback when Remarks held no distance: InfoDtl is read
                                        // as a JSON list, and the first entry whose Desc carries
                                        // the distance text is parsed the same way. Any parse
                                        // failure, or a null Desc, is swallowed.
                                        if (!bIsFound1 && !string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.InfoDtl))
                                        {
                                            if (lstEInvoiceAPIResponse.InfoDtl.Contains("Pin-Pin calc distance"))
                                            {
                                                try
                                                {
                                                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                                                    var lst = serializer.Deserialize<List<EInvoiceInfoDtl>>(lstEInvoiceAPIResponse.InfoDtl);
                                                    if (lst != null && lst.Count > 0)
                                                    {
                                                        if (lst.Where(x => x.Desc.Contains("Pin-Pin calc distance")).Count() > 0)
                                                        {
                                                            var sRemarks = lst.Where(x => x.Desc.Contains("Pin-Pin calc distance")).ToList()[0].Desc;
                                                            var lstResult = sRemarks.Split(':');
                                                            sApproxKM = lstResult[1].Replace("KM", "").Replace(" ", "");
                                                            objBLGen.UpdateExtraFieldData(iCompId, objEInvoiceAPI.iVoucherType, objEInvoiceAPI.sVoucherNo, "ApproxKM", sApproxKM, ref sMsg);
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }

                                        // A vehicle number, or any transport mode other than "1"
                                        // (including the null mode set earlier), reports Part-A
                                        // and Part-B. Only mode "1" without a vehicle number
                                        // reports Part-A alone.
                                        if (!string.IsNullOrWhiteSpace(objEWayBillExcelJSON.VehNo))
                                        {
                                            lstSuccessMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] IRN [" + lstEInvoiceAPIResponse.Irn + "] is generated and e-Waybill No [" + lstEInvoiceAPIResponse.EwbNo + "] Part-A and Part-B is generated.");
                                        }
                                        else if (objEWayBillExcelJSON.TransMode != "1")
                                        {
                                            lstSuccessMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] IRN [" + lstEInvoiceAPIResponse.Irn + "] is generated and e-Waybill No [" + lstEInvoiceAPIResponse.EwbNo + "] Part-A and Part-B is generated.");
                                        }
                                        else
                                        {
                                            lstSuccessMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] IRN [" + lstEInvoiceAPIResponse.Irn + "] is generated and e-Waybill No [" + lstEInvoiceAPIResponse.EwbNo + "] Part-A is generated.");
                                        }
                                        // Skips the plain IRN message below, so each voucher gets
                                        // exactly one success line.
                                        continue;

                                    }
                                    else
                                    {
                                        // An IRN with no e-Way Bill but with info details counts
                                        // as partial, and the details are appended to the success
                                        // line. Without info details, the voucher falls through to
                                        // the plain IRN message.
                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceAPIResponse.InfoDtl))
                                        {
                                            bIsPartialGenerated = true;
                                            var sResults = lstEInvoiceAPIResponse.InfoDtl;
                                            lstSuccessMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] IRN [" + lstEInvoiceAPIResponse.Irn + "] is generated. " + sResults);
                                            continue;
                                        }
                                    }
                                }

                                lstSuccessMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] IRN [" + lstEInvoiceAPIResponse.Irn + "] is generated.");

                            }
                            else
                            {
                                // No IRN in the response: the voucher is skipped and no message is
                                // recorded.
                                continue;
                            }
                            #endregion e-Invoice
                        }
                        else
                        {
                            // The view returned no rows for this voucher; the error is both logged
                            // and reported.
                            SetLog.Log("Focus8GSTWUI", DateTime.Now.ToString() + " GenerateEInvoiceEWayBill : [" + item.VoucherName + " : " + item.VoucherNo + "] e-Invoice Voucher view data not exists.");
                            lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] e-Invoice Voucher view data not exists.");
                            continue;
                        }

                    }
                    else
                    {
                        // A null result from the voucher-data call is reported the same way as an
                        // empty one.
                        SetLog.Log("Focus8GSTWUI", DateTime.Now.ToString() + " GenerateEInvoiceEWayBill : [" + item.VoucherName + " : " + item.VoucherNo + "] e-Invoice Voucher view data not exists.");
                        lstErrorMsg.Add("[" + item.VoucherName + " : " + item.VoucherNo + "] e-Invoice Voucher view data not exists.");
                        continue;
                    }
                }

                int iLogErrorStatus = 0;
                string IsBulkLoss = string.Empty;
                string success = string.Empty;
                string Error = string.Empty;
                var LogResult = string.Empty;



                // Success lines are joined with line breaks; their count, including partial lines,
                // decides whether anything succeeded.
                if (lstSuccessMsg.Count > 0)
                {
                    iGeneratEInvSuccessCnt = lstSuccessMsg.Count;
                    for (int i = 0; i < lstSuccessMsg.Count; i++)
                    {
                        success = success + lstSuccessMsg[i] + Environment.NewLine;
                    }
                }

                if (lstErrorMsg.Count > 0)
                {
                    for (int i = 0; i < lstErrorMsg.Count; i++)
                    {
                        Error = Error + lstErrorMsg[i] + Environment.NewLine;
                    }
                }


                // The success branch needs at least one success and no error at all. A single
                // error sends the run to the error branch even when most vouchers succeeded.
                if (iGeneratEInvSuccessCnt > 0 && string.IsNullOrWhiteSpace(Error))
                {
                    // Partial generation shows a notice, opens the combined log under a
                    // time-stamped name, rebuilds the grid and returns early.
                    if (bIsPartialGenerated)
                    {
                        iLogErrorStatus = (int)LogErrorStatus.Warning;
                        IsBulkLoss = "IRN and e-Way Bill generated partially, check the log.";
                        MessageBox.Show(IsBulkLoss, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        string sLogFileName = "eInvoice_" + DateTime.Now.ToString("HHmmss") + ".log";
                        _BLEInvoice.EInvoiceLogOpen("e-Invoice", success + Error, sLogFileName, true);

                        CreateColumnsForBulkEInvoiceFGrid();
                        BindFocusDataToGrid();
                        return "";
                    }
                    else
                    {
                        iLogErrorStatus = (int)LogErrorStatus.Success;
                        // The e-Way Bill wording appears only when the option matches the combined
                        // licence value and at least one response carried an e-Way Bill number.
                        if (chkEWBEINVOICE == (int)CompanyLicense.Ewaybillwitheinvoice)
                        {
                            IsBulkLoss = iSucessCnt > 0 ? "IRN and e-Way Bill generated successfully" : "IRN generated successfully";
                        }
                        else
                        {
                            IsBulkLoss = "IRN generated successfully";
                        }
                    }
                }
                else if (!string.IsNullOrWhiteSpace(Error))
                {
                    // Error path: when some vouchers succeeded, the message starts with their
                    // success wording and then the failure note is appended.
                    iLogErrorStatus = (int)LogErrorStatus.GenericError;
                    string sLogFileName = "eInvoice_" + DateTime.Now.ToString("HHmmss") + ".log";
                    if (iGeneratEInvSuccessCnt > 0)
                    {
                        if (chkEWBEINVOICE == (int)CompanyLicense.Ewaybillwitheinvoice)
                        {
                            IsBulkLoss = iSucessCnt > 0 ? "IRN and e-Way Bill generated successfully and some vouchers " : "IRN generated successfully and some vouchers ";
                        }
                        else
                        {
                            IsBulkLoss = "IRN generated successfully and some vouchers ";
                        }
                    }
                    IsBulkLoss += "IRN or e-Way Bill generation failed, Check the log.";
                    // The Yes/No answer is passed as the last argument of the log call, and the
                    // combined success and error text is written either way.
                    if (MessageBox.Show(IsBulkLoss, "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        _BLEInvoice.EInvoiceLogOpen("e-Invoice", success + Error, sLogFileName, true);
                    }
                    else
                    {
                        _BLEInvoice.EInvoiceLogOpen("e-Invoice", success + Error, sLogFileName, false);
                    }
                    // The grid columns are rebuilt and the data rebound after an error, the same
                    // as after success, so generated IRNs show at once.
                    CreateColumnsForBulkEInvoiceFGrid();
                    BindFocusDataToGrid();

                    return "";
                }

                // Reached after full success, or when there were neither successes nor errors (for
                // example, every voucher was already generated); in that case the message box
                // shows an empty text.
                MessageBox.Show(IsBulkLoss, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);

                CreateColumnsForBulkEInvoiceFGrid();
                var iBindFocusDataToGridResult = BindFocusDataToGrid();
                return "";
            }
            // Reached only when the company has no e-invoice settings. No message is shown and the
            // grid is not refreshed.
            return "";
            #endregion
        }
    }
}
