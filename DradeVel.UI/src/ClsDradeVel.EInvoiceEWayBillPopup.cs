/*
 * Decides, once a sales-type voucher is saved, whether to offer e-Invoice (IRN) generation, e-Way
 * Bill generation, both, or nothing, and then starts the chosen path. EWBEInvPopup reads company
 * GST preferences, the voucher's suspend state, its mappings and its header extra fields to settle
 * a business type and a set of flags. It then routes to GenerateEWayBillData, GenerateEInvoice,
 * EInvoiceDelete or the wndEWBEInvPopup dialog. The e-Invoice paths first ask
 * GetGetTaxPayerAPIData whether the dashboard still shows credit and validity. Session.EwbByIRN
 * and Session.BusinessType are reset on every call and set only just before GenerateEInvoice runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.IO.Compression;
using System.Data;
using System.Web;
using TelsaRix.Schema;
using System.Data.SqlClient;
using Focus.Transactions.UI;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;
using TaxPayerTypes = DradeVel.DataStructs.TypeofTaxpayer;
using GSTN = Focus.GSTN;
namespace DradeVel.UI
{
    /// <summary>
    /// ClsDradeVel can be used to manage lots of events related to the GST functionality.
    /// Right now E-Invoice and E-Way bill functionality is provide
    /// </summary>
    public partial class ClsDradeVel
    {
        #region #E-Invoice EWayBill Section        
        /// <summary>
        /// EWBEInvPopup method can be used for E-invoice and EWayBill popup
        /// </summary>
        public bool EWBEInvPopup(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // Every return inside this try is true, whether or not anything was generated; only an
            // exception reaches the catch and yields false.
            try
            {
                #region  Variable Declaration
                // Both business-layer objects are local to this call. Fields such as objBLPref,
                // objBLGen and sError are shared by the whole class and are passed by ref to most
                // calls below.
                BLEInvoice objEInvoice = new BLEInvoice();
                BLEWaybill objBLEWaybill = new BLEWaybill();
                // The two session values are cleared here so a value left by an earlier voucher
                // cannot leak into this one. Later branches set them only immediately before
                // GenerateEInvoice.
                ClsDradeVel.Session.EwbByIRN = false;
                ClsDradeVel.Session.BusinessType = string.Empty;
                #endregion #Variable Declaration
                // A voucher with no body rows skips every check and falls through to the final
                // return true.
                if (objTrans.BodyData != null && objTrans.BodyData.Length > 0)
                {
                    #region Variables
                    // The company id comes from the WPF application property bag, and
                    // Convert.ToInt32 turns a missing entry into 0.
                    var iCompanyId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                    String sIRNNo = string.Empty, sEWBNo = string.Empty, sBusiness = string.Empty, sBusinessType = string.Empty;
                    Int32 iEWBNo = 0;
                    Boolean bShowEInvoice = false, bShowEWB = false, bIsExport = false;
                    #endregion Variables
                    //to check if the invoice is active
                    int iTransType = objTrans.Header.VoucherType;
                    string sDocNo = objTrans.Header.DocNo;
                    // The e-Invoice configuration is read once here. Its iEInvoiceId is checked in
                    // the edit branch and again later to set bEInvoice.
                    GSTEInvoice objGSTEInvoice = objBLPref.GetEInvoiceDetails(iCompanyId, ref sError);
                    int iSuspendStatus = 0;
                    bool bIsSuspended = objBLGen.IsVoucherSuspended(iCompanyId, iTransType, sDocNo, ref iSuspendStatus, ref sError);
                    // When an existing voucher is edited into a suspended state, no generation is
                    // offered. The method only deletes an existing IRN and then stops.
                    if (objTrans.Header.Flags.Editing)
                    {
                        if (bIsSuspended || objTrans.Header.Flags.Suspended)
                        {
                            // A status of 1 from GetEInvoiceStatus is treated as an IRN already
                            // generated. EInvoiceDelete is called only when an e-Invoice
                            // configuration also exists.
                            int iIsEInvGenerationCompleted = objEInvoice.GetEInvoiceStatus(iCompanyId, iTransType, sDocNo, ref sError);
                            //means IRN is generated
                            if (iIsEInvGenerationCompleted == 1 && objGSTEInvoice.iEInvoiceId > 0)
                            {
                                // The result of EInvoiceDelete is not used. The method returns
                                // true either way.
                                bool bShow = EInvoiceDelete(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                return true;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    // When BL_General.bAuthCheck is false, the status is forced to 1 so the
                    // suspend check below never stops the flow.
                    if (!BL_General.bAuthCheck)
                        iSuspendStatus = 1;
                    //checking already existence in the DB - if already there then it is considered as added and will not ask again
                    // if data not present in the DB it will ask each time
                    if (iSuspendStatus <= 0)
                        return true;
                    #region opening bool
                    // The first mapping whose iVoucherType matches the voucher decides e-Invoice
                    // visibility. A ShippingBill or ShippingBillToCustomer type marks the voucher
                    // as an export, and the e-Way Bill paths below then skip it.
                    List<EInvoice> lstEInvoice = objBLPref.GetEInvoiceMappingDetails(iCompanyId, ref sError);
                    if (lstEInvoice.Where(x => x.iVoucherType == iTransType).Count() > 0)
                    {
                        bShowEInvoice = true;
                        int iEInvoiceType = lstEInvoice.Where(x => x.iVoucherType == iTransType).ToList()[0].iVType;
                        if (iEInvoiceType == (int)EInvoiceTypes.ShippingBill || iEInvoiceType == (int)EInvoiceTypes.ShippingBillToCustomer)
                        {
                            bIsExport = true;
                        }
                    }
                    // sError is cleared before IsEInvoiceEnabled so that only an error from that
                    // call is left in it.
                    sError = string.Empty;

                    // Even with a mapping, e-Invoice stays off unless BLEWaybill reports it
                    // enabled for this company and voucher type.
                    if (!objBLEWaybill.IsEInvoiceEnabled(iCompanyId, iTransType, ref sError))
                        bShowEInvoice = false;

                    // A positive iEWId turns on the e-Way Bill side. iEWBNo keeps that id, and
                    // later branches test it with iEWBNo > 0.
                    GSTEWayBill objEWBMapDetail = objBLPref.GetEWayBill(iCompanyId, ref sError);
                    if (objEWBMapDetail.iEWId > 0)
                    {
                        bShowEWB = true;
                        iEWBNo = objEWBMapDetail.iEWId;
                    }

                    //neither eInvoice nor eway added
                    if (!bShowEInvoice && !bShowEWB)
                        return true;
                    //eInvoice not added but eway added
                    if (!bShowEInvoice && bShowEWB)
                    {
                        // With only the e-Way Bill side configured, the business-type and product
                        // checks below are skipped entirely.
                        GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                        return true;
                    }
                    // The SEZ check runs only when an e-Way Bill can be offered instead. With only
                    // e-Invoice configured, an SEZ supplier is not caught here.
                    if (bShowEWB)
                    {
                        int iTypeOfTaxpayerFromPref = 0; //To check the Ledger Type of Taxpayer in the GSTPreferences module
                        GSTPreferences objGSTPrefs = new GSTPreferences();

                        // GetiYearID.iYearID supplies the year used to read the year-specific GST
                        // preferences.
                        int iYearId = GetiYearID.iYearID;
                        objGSTPrefs = objBLPref.GetPreferencesDetails(iCompanyId, iYearId, ref sError);
                        if (objGSTPrefs != null)
                        {
                            // A positive iTag means the taxpayer type is kept per entity tag. The
                            // voucher's FA tag is looked up by document number, and the type is
                            // read for that tag. A missing tag (0 or less) leaves the type at 0,
                            // so it is never SEZ.
                            if (objGSTPrefs.iTag > 0)
                            {
                                sError = string.Empty;
                                int FATagID = objBLGen.GetFATagByVoucherNo(iTransType, sDocNo, ref sError);
                                if(FATagID>0)
                                iTypeOfTaxpayerFromPref = objBLGen.GetMultiEnityTagTypeOfTaxpayer(iCompanyId, objGSTPrefs.iTag, FATagID, ref sError);
                            }
                            else
                            {
                                // Without entity tags, the company-wide preference value is used
                                // directly.
                                iTypeOfTaxpayerFromPref = objGSTPrefs.iTypeofTaxPayer;
                            }
                        }
                        if (iTypeOfTaxpayerFromPref == (int)TaxPayerTypes.SEZ) // SEZ Unit
                        {
                            // For an SEZ supplier the user can only choose an e-Way Bill. Yes and
                            // No both end the method, so e-Invoice is never reached.
                            MessageBoxResult oMsg = FControls.FMessageBox.Show("Type of Taxpayer(supplier) is SEZ unit, then you cannot generate e-Invoice,Do you want to generate e-Way Bill ?", "e-Invoice", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (oMsg == MessageBoxResult.Yes)
                            {
                                GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                return true;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    List<VoucherMapping> lstEWayBillMap = objBLPref.GetSectionsDataforEwayBill(iCompanyId, ref sError);
                    // The section mapping is used only when exactly one entry matches this voucher
                    // type. Zero matches, or two or more, fall to the header/account branch.
                    if (lstEWayBillMap.Where(x => x.iVoucherType == iTransType).Count() == 1)
                    {
                        sBusinessType = lstEWayBillMap.Where(x => x.iVoucherType == iTransType).ToList()[0].sSectionName;

                        // For sales credit and debit notes, sBusinessType keeps the section name.
                        // The account's own business type goes into sBusiness instead, so a B2C
                        // customer on such a note still reaches the B2C path.
                        if (sBusinessType == "CN-Sales" || sBusinessType == "DN-Sales")
                        {
                            // Only the first body row's Book account is consulted. A Book of 0 or
                            // less leaves sBusiness empty.
                            if (objTrans.BodyData[0].Book > 0)
                            {
                                List<ValidateAccount> lstValidateAccount = objBLGen.GetAccountData(iCompanyId, objTrans.BodyData[0].Book.ToString(), ref sError);
                                if (lstValidateAccount != null)
                                {
                                    if (lstValidateAccount.Count > 0)
                                    {
                                        sBusiness = lstValidateAccount[0].BusinessType;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // GetBusinessTypeFrom decides whether the business type is read from a
                        // header field (AFMAPPING.HEADER) or from the first row's account.
                        int fAMapping = objBLPref.GetBusinessTypeFrom(iCompanyId, iTransType, ref sError);
                        if (fAMapping == (int)AFMAPPING.HEADER)
                        {
                            // The header value is read only if the voucher type actually carries a
                            // BusinessTypes field. An empty value leaves sBusinessType empty,
                            // which matches none of the routes below.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iTransType, "BusinessTypes", (int)GSTPrefFields.e_Invoice, ref sError))
                            {
                                string strBussinessType = objBLGen.GetBusinessType(iTransType, objTrans.Header.HeaderId, ref sError);
                                if (!string.IsNullOrEmpty(strBussinessType))
                                {
                                    sBusinessType = strBussinessType;
                                }
                            }
                        }
                        else
                        {
                            if (objTrans.BodyData[0].Book > 0)
                            {
                                List<ValidateAccount> lstValidateAccount = objBLGen.GetAccountData(iCompanyId, objTrans.BodyData[0].Book.ToString(), ref sError);
                                if (lstValidateAccount != null)
                                {
                                    if (lstValidateAccount.Count > 0)
                                    {
                                        sBusinessType = lstValidateAccount[0].BusinessType;
                                    }
                                }
                            }
                        }
                        // The ex_tp field can override whatever business type was found above. An
                        // export tax type sets it to EXP, which then takes the B2B/EXP route.
                        List<IDNameTag> HeaderFlds = objBLGen.GetFieldsId(iCompanyId, iTransType, "'ex_tp'", (int)EInvoiceFieldType.HeaderField);
                        if ((from y in HeaderFlds.Where(y => y.Tag == "ex_tp").ToList() select y).Count() > 0)
                        {
                            // Header extra fields are keyed by the field id combined with
                            // FrameworkLookup.BasicFeature through bitwise OR. The [0] lookup is
                            // safe because the count check just above found at least one ex_tp
                            // field.
                            List<IdNamePair> objIdNamePairSet = (from x in objTrans.HeaderExtra
                                                                 where x.ID == ((int)FrameworkLookup.BasicFeature | HeaderFlds.Where(y => y.Tag == "ex_tp").ToList()[0].Id)
                                                                 select x).ToList();

                            if (objIdNamePairSet.Count > 0)
                            {
                                int iTaxType = 1;
                                string sTaxType = Convert.ToString(objIdNamePairSet[0].Tag);
                                // If the tag does not parse, TryParse sets iTaxType to 0 rather
                                // than keeping the initial 1, so an unreadable tag never counts as
                                // export.
                                if (int.TryParse(sTaxType, out iTaxType)) { }
                                if (iTaxType == (int)FATaxType.Export)
                                {
                                    sBusinessType = "EXP";
                                }
                            }
                        }
                    }

                    // When e-Way Bill is configured, the voucher must still match an e-Way Bill
                    // section and carry a transport mode. Otherwise iEWBEnable is overwritten on
                    // the in-memory mapping, which is later handed to wndEWBEInvPopup.
                    if (bShowEWB)
                    {
                        // The extra condition passed to GetSectionDetailsbyVType limits the search
                        // to sections flagged bEWaybill = 1 whose iNatureOfDocument is not 2.
                        List<GSTFieldsMapping> lstTransSection = objBLPref.GetSectionDetailsbyVType(iCompanyId, iTransType, sBusinessType, ref sError, "s.bEWaybill = 1 and s.iNatureOfDocument <> 2");
                        if (lstTransSection == null || lstTransSection.Count() <= 0)
                        {
                            // No matching section sets iEWBEnable to 4. The method stops only if
                            // there is no e-Invoice to offer; otherwise it continues with
                            // e-Invoice.
                            objEWBMapDetail.iEWBEnable = 4;
                            if (!bShowEInvoice)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            List<IDNameTag> HeaderFlds = objBLGen.GetFieldsId(iCompanyId, iTransType, "'TransMode'", (int)EInvoiceFieldType.HeaderField);
                            int iTransMode = -1;
                            // A voucher type with no TransMode header field matches no extra
                            // field here, so iTransMode stays at -1.
                            List<IdNamePair> objIdNamePairSet = (from x in objTrans.HeaderExtra
                                                                 where HeaderFlds.Any(y => y.Tag == "TransMode") && x.ID == ((int)FrameworkLookup.BasicFeature | HeaderFlds.Where(y => y.Tag == "TransMode").ToList()[0].Id)
                                                                 select x).ToList();

                            if (objIdNamePairSet.Count > 0)
                            {
                                // The transport mode stays -1 when no field matches, and becomes 0
                                // when the tag is not numeric. Both cases fail the test below.
                                if (int.TryParse(Convert.ToString(objIdNamePairSet[0].Tag), out iTransMode)) { }
                            }
                            if (iTransMode <= 0)
                            {
                                // A missing or non-positive transport mode sets iEWBEnable to 5,
                                // with the same early exit as above when e-Invoice is not shown.
                                objEWBMapDetail.iEWBEnable = 5;
                                if (!bShowEInvoice)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    #endregion opening bool
                    // B2C vouchers never get an e-Invoice. If e-Way Bill is configured, they get
                    // one unless marked export, and the method stops here either way. For example,
                    // a CN-Sales note whose first account has business type B2C ends here through
                    // sBusiness.
                    if ((sBusinessType == "B2C" || sBusiness == "B2C") && iEWBNo > 0)
                    {
                        if (!bIsExport)
                            GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                        return true;
                    }

                    //either B2B, export, salesReturn
                    if (sBusinessType == "B2B" || sBusinessType == "EXP" || sBusinessType == "CN-Sales" || sBusinessType == "DN-Sales")
                    {
                        #region Variables
                        // get values from extra fields
                        string sEInvoiceNo = "-1";

                        // The stored numbers are read by extra-field Name, not by id. Blank or
                        // whitespace values count as not generated in the four-way branch below.
                        if (objTrans.HeaderExtra.ToList().Where(x => x.Name == "EWaybillNo").Count() > 0)
                        {
                            sEWBNo = Convert.ToString(objTrans.HeaderExtra.ToList().Where(x => x.Name == "EWaybillNo").ToList()[0].Tag);
                        }
                        if (objTrans.HeaderExtra.ToList().Where(x => x.Name == "IRNNumber").Count() > 0)
                        {
                            sIRNNo = Convert.ToString(objTrans.HeaderExtra.ToList().Where(x => x.Name == "IRNNumber").ToList()[0].Tag);
                        }
                        if (objTrans.HeaderExtra.ToList().Where(x => x.Name == "SubType").Count() > 0)
                        {
                            // SubType holds the invoice sub type used by the exempt-product check.
                            // If the field is absent, it stays "-1", which matches none of the
                            // IRNInvoiceSubType values tested below.
                            sEInvoiceNo = Convert.ToString(objTrans.HeaderExtra.ToList().Where(x => x.Name == "SubType").ToList()[0].Tag);
                        }
                        string sAutomaticGenerationOfEWayBillNo = string.Empty;
                        // bUpdateStocksEnabled is used, together with CN-Sales, to pick the
                        // credit-note variants of each branch.
                        bool bUpdateStocksEnabled = objBLGen.IsUpdateStocksEnabled(iCompanyId, iTransType, sDocNo, ref sAutomaticGenerationOfEWayBillNo);
                        sError = string.Empty;
                        #endregion Variables
                        //checking for exempted products
                        bool bExempt = false;
                        bool bExemptedGST = false;
                        List<int> lstProduct = new List<int>();
                        // GetNilNonGSTExempt returns one code per product. Entries equal to 2, 3
                        // or 5 are counted as exempt: if all entries are such codes, only bExempt
                        // is set; if they are mixed with others, bExemptedGST is set as well. For
                        // example, [2, 3] gives bExempt only, while [1, 2, 4] gives both flags.
                        lstProduct = objEInvoice.GetNilNonGSTExempt(iCompanyId, bIsExport, iTransType, sDocNo, ref sError);
                        if (lstProduct.Count > 0)
                        {
                            int iTaxable = lstProduct.Where(x => x == 2 || x == 3 || x == 5).Count();
                            if (iTaxable > 0)
                            {
                                bExempt = true;
                                if (iTaxable != lstProduct.Count)
                                {
                                    bExemptedGST = true;
                                }
                            }
                        }

                        bool bSaveIRNGen = false;
                        // For non-export vouchers, bSaveIRNGen is set when the product types
                        // include at least one 1 and no 0. For example, [1, 1] sets it and [1, 0]
                        // does not. The flag later removes the e-Way Bill choices from the popup,
                        // or sends an IRN-holding voucher straight to e-Way Bill.
                        if (!bIsExport)
                        {
                            List<int> lstProductType = objEInvoice.GetProductsType(iCompanyId, iTransType, sDocNo, ref sError);
                            if (lstProductType != null && lstProductType.Count > 0)
                            {
                                if (lstProductType.Where(x => x == 1).Count() > 0 && lstProductType.Where(x => x == 0).Count() <= 0)
                                {
                                    bSaveIRNGen = true;
                                }
                            }
                        }
                        bool bEInvoice = false;
                        // bEInvoice is only about whether an e-Invoice configuration exists.
                        // Without it, the popup branches return without showing anything.
                        if (objGSTEInvoice.iEInvoiceId > 0)
                        {
                            bEInvoice = true;
                        }
                        #region EInvoice
                        // The four branches below cover every combination of blank and stored IRN
                        // and e-Way Bill numbers, so exactly one of them runs.
                        if (string.IsNullOrWhiteSpace(sIRNNo) && !string.IsNullOrWhiteSpace(sEWBNo))
                        {
                            if (bShowEInvoice)
                            {
                                // When every product is exempt, no IRN is attempted. At most an
                                // e-Way Bill is generated, and only when it is configured and its
                                // enable value is not EWBEnable.No.
                                if (bExempt && !bExemptedGST) //if any of Progucts ivolved are exempted
                                {
                                    // skip the code below or don't show the pop up
                                    if (iEWBNo > 0 && objEWBMapDetail.iEWBEnable != (int)EWBEnable.No)
                                    {
                                        GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                    }
                                }
                                else
                                {
                                    int iEInvoice = -1;
                                    // If SubType does not parse, iEInvoice becomes 0 rather than
                                    // -1.
                                    if (int.TryParse(sEInvoiceNo, out iEInvoice)) { }
                                    // Mixed exempt and taxable products block the IRN for the
                                    // listed sub types with an error and stop. For any other sub
                                    // type, the flow goes on with an e-Way Bill only.
                                    if (bExemptedGST)
                                    {
                                        if (iEInvoice == (int)IRNInvoiceSubType.B2B || iEInvoice == (int)IRNInvoiceSubType.Others || iEInvoice == (int)IRNInvoiceSubType.Export || iEInvoice == (int)IRNInvoiceSubType.SezExport || iEInvoice == (int)IRNInvoiceSubType.DeemedExport)
                                        {
                                            FControls.FMessageBox.Show("Do not include exempted, nil, non-gst products along with taxable products in same invoice.", "Almeno-eInvoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return true;
                                            //as eInvoice can not be generated continue the flow without eInvoice
                                        }
                                        else
                                        {
                                            if (iEWBNo > 0 && objEWBMapDetail.iEWBEnable != (int)EWBEnable.No)
                                            {
                                                GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For a sales credit note that updates stock with both
                                        // sides configured, the user is simply asked about the
                                        // IRN. Session.BusinessType is set just before
                                        // GenerateEInvoice runs.
                                        if (sBusinessType == "CN-Sales" && bUpdateStocksEnabled && bShowEInvoice && bShowEWB)
                                        {

                                            MessageBoxResult oMsg = FControls.FMessageBox.Show("Do you want to generate e-Invoice IRN?", "e-Invoice", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                            if (oMsg == MessageBoxResult.Yes)
                                            {
                                                ClsDradeVel.Session.BusinessType = sBusinessType;
                                                GenerateEInvoice(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                            }
                                        }
                                        else
                                        {
                                            if (bEInvoice)
                                            {
                                                // A result of 1 from the dashboard check (no credit
                                                // left, or validity over) ends the method silently
                                                // without showing the popup.
                                                int iValid = GetGetTaxPayerAPIData(iCompanyId);
                                                if (iValid == 1)
                                                {
                                                    return true;
                                                }
                                                wndEWBEInvPopup objeInvPopup = new wndEWBEInvPopup(objTrans, objSettings, iFieldId, strFieldName, iRowindex, objEWBMapDetail, sBusinessType, iEInvoice, bExempt);
                                                // In this branch an e-Way Bill number is already
                                                // stored, and the combined option is switched off
                                                // before the other checks.
                                                objeInvPopup.rbnboth.IsEnabled = false;
                                                // Without e-Way Bill user details in EwbPopupData,
                                                // both e-Way Bill choices are disabled and None is
                                                // preselected, leaving only e-Invoice selectable by
                                                // hand.
                                                if (!EwbPopupData) //if User details does not provided
                                                {                                                        
                                                    objeInvPopup.rbnewb.IsEnabled = false;                                                        
                                                    objeInvPopup.rbnboth.IsEnabled = false;
                                                    objeInvPopup.rbneinv.IsChecked = false;
                                                    objeInvPopup.rbnNone.IsChecked = true;
                                                }
                                                else
                                                {
                                                    if (bSaveIRNGen)
                                                    {
                                                        objeInvPopup.rbnewb.IsEnabled = false;
                                                        objeInvPopup.rbnboth.IsEnabled = false;
                                                        objeInvPopup.rbneinv.IsChecked = false;
                                                        objeInvPopup.rbnNone.IsChecked = true;
                                                    }
                                                }
                                                // The popup is modal and its result is not read
                                                // here, so whatever it generates is handled inside
                                                // the window.
                                                objeInvPopup.ShowDialog();
                                            }
                                            else
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With e-Invoice not shown, an e-Way Bill is generated without the
                                // configuration checks that the other branches make.
                                GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(sIRNNo) && string.IsNullOrWhiteSpace(sEWBNo)) //Only sIRN stored but sEWayBillNo not stored
                        {
                            // For a stock-updating sales credit note with an IRN, only the e-Way
                            // Bill step remains, subject to configuration.
                            if (sBusinessType == "CN-Sales" && bUpdateStocksEnabled && (bShowEInvoice && bShowEWB))
                            {
                                if (iEWBNo > 0 && objEWBMapDetail.iEWBEnable != (int)EWBEnable.No)
                                {
                                    GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                }
                            }
                            //Irn stored but EwB not stored 
                            else if (bShowEInvoice && iEWBNo > 0 && objEWBMapDetail.iEWBEnable != (int)EWBEnable.No && objEWBMapDetail.iEWBEnable != (int)EWBEnable.Not_Applicable && !bIsExport)
                            {
                                if (bSaveIRNGen)
                                {
                                    // With bSaveIRNGen set, the e-Way Bill is generated directly
                                    // instead of asking about generation by IRN.
                                    GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                }
                                else
                                {
                                    MessageBoxResult oMsg = FControls.FMessageBox.Show("Do you want to generate e-Way Bill by IRN?", "e-Invoice", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                    if (oMsg == MessageBoxResult.Yes)
                                    {
                                        // Before generating, the stored e-Invoice data is checked.
                                        // If an e-Way Bill number already came back with the IRN,
                                        // the number, generation date and validity date are copied
                                        // into the voucher's extra fields, and the method stops
                                        // with a message.
                                        GenEInvoiceData objGenEInvoiceData = objEInvoice.GetGenEInvoiceData(iCompanyId, iTransType, sDocNo, ref sError);
                                        if (!string.IsNullOrWhiteSpace(objGenEInvoiceData.sEWayBillNo))
                                        {
                                            objBLGen.UpdateExtraFieldData(iCompanyId, iTransType, sDocNo, "EWaybillNo", objGenEInvoiceData.sEWayBillNo, ref sError);
                                            objBLGen.UpdateExtraFieldData(iCompanyId, iTransType, sDocNo, "EWBGenDt", objGenEInvoiceData.sEWayBillGenDt, ref sError);
                                            objBLGen.UpdateExtraFieldData(iCompanyId, iTransType, sDocNo, "EWBValiduptoDt", objGenEInvoiceData.sEWayBillValiduptoDt, ref sError);
                                            FControls.FMessageBox.Show("EwayBill is already generated for this IRN", "Almeno-eInvoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return true;
                                        }
                                        ClsDradeVel.Session.BusinessType = sBusinessType;
                                        // EwbByIRN is set to true together with the business type
                                        // right before GenerateEInvoice. Both values are reset at
                                        // the start of the next EWBEInvPopup call.
                                        ClsDradeVel.Session.EwbByIRN = true;
                                        GenerateEInvoice(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                    }
                                }
                            }

                            else if (iEWBNo > 0 && objEWBMapDetail.iEWBEnable != (int)EWBEnable.No)
                            {
                                // Reached when e-Invoice is off, the voucher is export, or the
                                // enable value is Not_Applicable. An e-Way Bill is still generated
                                // unless the value is EWBEnable.No.
                                GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(sIRNNo) && !string.IsNullOrWhiteSpace(sEWBNo))
                        {
                            // With both numbers already stored, GenerateEWayBillData is still
                            // called when e-Way Bill is configured and enabled.
                            if (iEWBNo > 0 && objEWBMapDetail.iEWBEnable != (int)EWBEnable.No)
                            {
                                GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                            }
                        }
                        else if (string.IsNullOrWhiteSpace(sIRNNo) && string.IsNullOrWhiteSpace(sEWBNo)) //Both sEWBNo and sIRN(e-Invoice No) not stored should ask for generation of sIRN
                        {
                            // When no usable e-Way Bill exists, or the voucher is an export, only
                            // an IRN can be offered, and only for an approved voucher.
                            if ((iEWBNo <= 0 || objEWBMapDetail.iEWBEnable == (int)EWBEnable.No) || bIsExport)
                            {
                                if (objTrans.Header.Flags.Approved)
                                {
                                    if (bShowEInvoice)
                                    {
                                        // In this branch exempt-only products end the method
                                        // silently. Mixed products show the error whatever the sub
                                        // type, unlike the other branches, which check the sub
                                        // type.
                                        if (bExempt && !bExemptedGST) // if any products involved are exempted
                                        {
                                            //skip the code below
                                            return true;
                                        }
                                        else if (bExemptedGST)
                                        {
                                            FControls.FMessageBox.Show("Do not include exempted, nil, non-gst products along with taxable products in same invoice.", "Almeno-eInvoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return true;
                                        }
                                        MessageBoxResult oMsg = FControls.FMessageBox.Show("Do you want to generate e-Invoice IRN?", "e-Invoice", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                        if (oMsg == MessageBoxResult.Yes)
                                        {
                                            ClsDradeVel.Session.BusinessType = sBusinessType;
                                            GenerateEInvoice(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                        }
                                    }
                                }

                            }
                            else if ((objEWBMapDetail.iEWBEnable != (int)EWBEnable.No && (iEWBNo > 0 && !bShowEInvoice))) //User chose to enter EWayBill without EInvoice popup
                            {
                                GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                            }
                            else
                            {
                                // The remaining case has both sides usable. It repeats the exempt
                                // handling of the first branch.
                                if (bExempt && !bExemptedGST) // if any products involved are exempted
                                {
                                    // skip the code below
                                    if (iEWBNo > 0 && objEWBMapDetail.iEWBEnable != (int)EWBEnable.No)
                                    {
                                        GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                    }
                                }
                                else
                                {
                                    int iEInvoice = -1;
                                    if (int.TryParse(sEInvoiceNo, out iEInvoice)) { }
                                    if (bExemptedGST)
                                    {
                                        if (iEInvoice == (int)IRNInvoiceSubType.B2B || iEInvoice == (int)IRNInvoiceSubType.Others || iEInvoice == (int)IRNInvoiceSubType.Export || iEInvoice == (int)IRNInvoiceSubType.SezExport || iEInvoice == (int)IRNInvoiceSubType.DeemedExport)
                                        {
                                            FControls.FMessageBox.Show("Do not include exempted, nil, non-gst products along with taxable products in same invoice.", "Almeno-eInvoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return true;
                                            //as eInvoice can not be generated continue the flow without eInvoice
                                        }
                                        else
                                        {
                                            if (iEWBNo > 0 && objEWBMapDetail.iEWBEnable != (int)EWBEnable.No)
                                            {
                                                GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                            }
                                        }
                                    }
                                    else
                                    {

                                        // For a stock-updating sales credit note, the IRN prompt
                                        // appears only once the voucher is approved. The e-Way
                                        // Bill is then attempted whether the user answered Yes or
                                        // No.
                                        if (sBusinessType == "CN-Sales" && bUpdateStocksEnabled && bShowEInvoice && bShowEWB)
                                        {
                                            if (objTrans.Header.Flags.Approved)
                                            {
                                                MessageBoxResult oMsg = FControls.FMessageBox.Show("Do you want to generate e-Invoice IRN?", "e-Invoice", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                                if (oMsg == MessageBoxResult.Yes)
                                                {
                                                    ClsDradeVel.Session.BusinessType = sBusinessType;
                                                    GenerateEInvoice(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                                }
                                                if (iEWBNo > 0 && objEWBMapDetail.iEWBEnable != (int)EWBEnable.No)
                                                {
                                                    GenerateEWayBillData(objTrans, objSettings, iFieldId, strFieldName, iRowindex);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (bEInvoice)
                                            {
                                                // check from api 
                                                //Check if taxpayer is enabled for e-Invoice generation
                                                int iValid = GetGetTaxPayerAPIData(iCompanyId);
                                                if (iValid == 1)
                                                {
                                                    return true;
                                                }
                                                // Unlike the first branch, the combined option stays
                                                // enabled here unless e-Way Bill user details are
                                                // missing or bSaveIRNGen is set.
                                                wndEWBEInvPopup objeInvPopup = new wndEWBEInvPopup(objTrans, objSettings, iFieldId, strFieldName, iRowindex, objEWBMapDetail, sBusinessType, iEInvoice, bExempt);
                                                if (!EwbPopupData)
                                                {
                                                    objeInvPopup.rbnewb.IsEnabled = false;
                                                    objeInvPopup.rbnboth.IsEnabled = false;
                                                    objeInvPopup.rbneinv.IsChecked = false;
                                                    objeInvPopup.rbnNone.IsChecked = true;
                                                }
                                                else
                                                {
                                                    if (bSaveIRNGen)
                                                    {
                                                        objeInvPopup.rbnewb.IsEnabled = false;
                                                        objeInvPopup.rbnboth.IsEnabled = false;
                                                        objeInvPopup.rbneinv.IsChecked = false;
                                                        objeInvPopup.rbnNone.IsChecked = true;
                                                    }
                                                }
                                                // The dialog blocks until closed, and the method
                                                // then falls through to return true.
                                                objeInvPopup.ShowDialog();
                                            }
                                            else
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion Inv
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                // Any exception is shown to the user and appended to Almeno8GSTEWayBill.log with a
                // timestamp. The caller then receives false.
                FControls.FMessageBox.Show(exc.Message, "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] EWBEInvPopup : " + exc.Message);
                return false;
            }
        }
        #endregion #E-Invoice EWayBill Section        
        /// <summary>
        /// Checks the e-Invoice balance and validity on the dashboard
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <returns> 0(Success),1(Fail)</returns>
        private int GetGetTaxPayerAPIData(int CompanyId)
        {
            // Returns 1 when the e-Invoice dashboard reports no remaining balance or a validity
            // date earlier than today, and 0 in every other case. These other cases include
            // missing dashboard data and any exception while the values are read.
            GSTN.API.Clients.EWayBill objEWBBL = new GSTN.API.Clients.EWayBill();
            string URL = GSTN.API.GSTNConstants.EInvoiceDashboardURL;
            string GSTIN = string.Empty;
            string CDID = objBLGen.GETFocus_CDID(false);
            long iCDID = 0;
            // A CDID that does not parse leaves iCDID at 0. That value is still sent to both
            // services.
            if (long.TryParse(CDID, out iCDID)) { }

            #region Get GSTIN -Client DashBoard Read GSTIN data from
            var iYearID = FConvert.GetYearId(CompanyId);
            // The GSTIN is taken from FConvert.CompanyCodeFromId, called with the company id minus
            // the year id returned by FConvert.GetYearId.
            GSTIN = FConvert.CompanyCodeFromId(CompanyId - iYearID);
            GSTN.API.Clients.EWayBill objCheckClient = new GSTN.API.Clients.EWayBill();
            GSTN.API.Models.EWayBill.CheckTaxpayer objTaxpayerParams = new GSTN.API.Models.EWayBill.CheckTaxpayer();
            objTaxpayerParams.iCDIDNo = iCDID;
            objTaxpayerParams.sGSTINNo = GSTIN;
            string CheckTaxpayerURL = GSTN.API.GSTNConstants.Check_TaxpayerURL;
            // The taxpayer check is sent with BackgroundTaskSalesInvEdit as its iCheckEnable
            // value.
            objTaxpayerParams.iCheckEnable = (int)FrameWorkEnums.BackgroundTask.BackgroundTaskSalesInvEdit;
            //to check if taxpayer is available or not
            Focus.GSTN.API.Models.EWayBill.FResult objFResultClient = objCheckClient.Check_Taxpayer(CheckTaxpayerURL, objTaxpayerParams);
            // A status of -1 or 0 from Check_Taxpayer blanks the GSTIN, so the dashboard below is
            // queried with only the CDID.
            if (objFResultClient.iStatus == -1 || objFResultClient.iStatus == 0)
            {
                GSTIN = string.Empty;
            }
            #endregion Read GSTIN data from
            // The dashboard call always happens, whatever the taxpayer check returned. Only the
            // GSTIN argument changes.
            Focus.GSTN.API.Models.EWayBill.FocusDashBoardData response = objEWBBL.GETEInvoiceDashboard(URL, iCDID, GSTIN);
            if (response.data != null)
            {
                try
                {
                    int EinvoiceCredits = response.data.EinvoiceCredits;
                    int EinvoicesGenerated = response.data.EinvoicesGenerated;
                    int EinvoiceBalance = response.data.EinvoiceBalance;
                    // A balance of exactly 0 fails at once, before the validity date is looked at.
                    // For example, a balance of 0 with validity far ahead still returns 1.
                    if (EinvoiceBalance == 0)
                    {
                        return 1;
                    }
                    // Today is formatted as dd/MM/yyyy and converted by objBLDate.StringToIntDate.
                    // The result is compared with the validity string after the same conversion,
                    // and a larger value for today returns 1.
                    int todaysdate = objBLDate.StringToIntDate(DateTime.Now.ToString("dd/MM/yyyy"));//get todays's date
                    int EInvoiceValidity = objBLDate.StringToIntDate(response.data.EInvoiceValidity);
                    if (todaysdate > EInvoiceValidity)
                    {
                        return 1;
                    }
                }
                catch (Exception)
                {
                    // A failure while reading or converting the dashboard values returns 0, so the
                    // caller goes on to show the popup.
                    return 0;
                }

            }
            return 0;
        }
    }

}
