/*
 * Saves the GST preference form and then sets up the integrations it enables, answering with a
 * JSON object whose key tells the client the outcome. The posted GSTPreferences is normalised
 * (shipping, e-commerce operator, tag master, accounting year, application dates) and compared
 * with the stored preferences, which are reloaded into the shared objPref field. It is then saved.
 * After a successful save, returns-API, e-invoice and e-way bill credentials are checked against
 * the online services. Their settings are stored, and triggers, master fields and voucher fields
 * are created. Many steps return early with a keyed message, skipping everything after them while
 * the saved preferences row remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Data;
using Focus.GSTN.API.Models;
using Focus.GSTN.API.Models.EWayBill;
using DradeVel.BL;
using Newtonsoft.Json;
using System.IO;
using Focus.GSTN.API;
using FControls;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        [HttpPost]
        public ActionResult Preference(long iAccountYear, int iCompId, int iLoginId, string PIN, GSTPreferences obj, bool bEcom_etinSeparateMaster, bool bEcom_etinExtranField, bool rcm, bool bReportUOM,
        bool ValideInvoicenumber, GSTIntegration objintegration, bool chkeWayBillShowContent, bool chkeWayBillVouchers, bool rbeWayBillSendSMS, bool rbeWayBillOnline, string MobileNo, string UserName, string Password,
        int iExpImpPointPIN, string Address1, string Address2, string City, List<VoucherMapping> chklstEwaybillVouchers, List<GSTEWayBill> GSTEWayBill, bool IsEinvoiceEnabled, bool bAttachJson, bool DispatchCompDetails_checked, bool DispatchdetailsSepMas_checked,
        List<GSTEInvoice> Einvoicelist, bool IsMultiEntityChecked)
        {
            // sGSTHostName is passed to every trigger this action creates, including the account
            // master, RCM and voucher triggers.
            string sGSTHostName = GetValueofGSTHostName();
            // -1 means no separate master. These locals keep the chosen shipping and tag master
            // ids and names after the obj fields are adjusted. They feed CreateMasterExtraFields
            // and the tag-master steps at the end.
            int iShipSelection = -1, iTagIsASeperateMaster = -1;
            string sShippingMasterName = string.Empty, sTagMasterName = string.Empty;
            bool bRetvalue = true;
            int YearId = FConvert.GetYearId(iCompId);
            BL_DateTime objblgst = new BL_DateTime();
            GSTEInvoice objGSTEInvoice = new GSTEInvoice();
            try
            {
                // The single-entity e-invoice settings (credentials and dispatch master) are read
                // from the first list entry. With an empty or null list a blank GSTEInvoice is
                // used, and its values then drive the dispatch check and the credential defaults.
                if (Einvoicelist != null && Einvoicelist.Count > 0)
                {
                    objGSTEInvoice = Einvoicelist.ToList()[0];
                }
                obj.sPIN = PIN;
                string sAcYear = string.Empty;
                if (rcm == true)
                {
                    obj.bRCMCalculate = 1;
                }
                else
                {
                    obj.bRCMCalculate = 0;
                }

                // Shipping mode 0 uses the account master itself (id 1, name 'Account'). Mode 2
                // has no shipping master (-1). Both modes switch off GSTIN validation for the
                // shipping master. Mode 1 keeps the posted separate master and name. Any other
                // value leaves iShipSelection at -1 and the name empty.
                if (obj.iShippingDetails == 0)
                {
                    obj.iShipAddIsASeperateMaster = 1;
                    iShipSelection = 1;
                    sShippingMasterName = "Account";
                    obj.bShipMasterValidateGSTIN = false;
                }
                else if (obj.iShippingDetails == 1)
                {
                    iShipSelection = obj.iShipAddIsASeperateMaster;
                    sShippingMasterName = obj.sShipAddIsASeperateMaster;
                }
                else if (obj.iShippingDetails == 2)
                {
                    obj.iShipAddIsASeperateMaster = -1;
                    obj.bShipMasterValidateGSTIN = false;
                }

                if (!obj.bTypeofSignature)
                {
                    obj.bTypeofSignature = false;
                }
                else
                {
                    obj.bTypeofSignature = true;
                }
                obj.sPAN = obj.sPAN;
                // Only one e-commerce operator source is kept. Choosing a separate master turns
                // the extra-field flag off, and choosing the extra-field option sets the master to
                // -1. With neither option ticked, both posted values stay as they are.
                if (bEcom_etinSeparateMaster)
                {
                    obj.bEcom_etin = false;
                    obj.iEComOperatorAsASeparateMaster = Convert.ToInt32(obj.iEComOperatorAsASeparateMaster);
                }
                else if (bEcom_etinExtranField)
                {
                    obj.iEComOperatorAsASeparateMaster = -1;
                    obj.bEcom_etin = true;
                    obj.sEtinAsExtraField = obj.sEtinAsExtraField;

                }
                // A tag master of 0 or above makes the preferences multi-entity, and the company
                // row's taxpayer type and state are cleared to -1. Later steps test
                // iTagIsASeperateMaster with > 0 in some places and > -1 in others, so a value of
                // 0 takes only some of the multi-entity paths.
                if (obj.iTag > -1)
                {
                    iTagIsASeperateMaster = obj.iTag;
                    sTagMasterName = obj.sTag;
                    obj.iTypeofTaxPayer = -1;
                    obj.iStateName = -1;
                }

                // The accounting year text is built from the account year's start date. A start
                // month of January to March belongs to the year that began the previous April.
                // Example: February 2024 gives '2023-2024', while April 2024 gives '2024-2025'. A
                // zero or negative iAccountYear leaves the text empty.
                int FyrYear = 0, FyrMonth = 0, fromAccountingY;
                fromAccountingY = Convert.ToInt32(iAccountYear);
                if (fromAccountingY > 0)
                {
                    FyrYear = objblgst.IntToDate(fromAccountingY).Year;
                    FyrMonth = objblgst.IntToDate(fromAccountingY).Month;

                    if (FyrYear > 0)
                    {
                        switch (FyrMonth)
                        {
                            case 1:
                            case 2:
                            case 3:
                                sAcYear = (FyrYear - 1) + "-" + FyrYear;
                                break;
                            default:
                                sAcYear = FyrYear + "-" + (FyrYear + 1);
                                break;

                        }
                    }

                }
                obj.sAccountingYear = sAcYear;
                string sGSTDate = obj.sGSTRegistrationDate;

                // iCDID is a controller field. SavePreferencesDetails below takes it by reference,
                // and the integration, e-invoice and e-way bill saves use its value afterwards.
                obj.iCDId = iCDID;
                obj.iCompanyId = iCompId;

                // Created code for Assign Company Code #FA_Lyte_2_RL/ NAV_Lyte_25
                obj.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);

                int iYearId = FConvert.GetYearId(iCompId);
                // The stored preferences are reloaded into the shared objPref field so that the
                // posted shipping choice can be compared with what is already saved.
                objPref = new GSTPreferences();

                objPref = objBLPreferences.GetPreferencesDetails(iCompId, iYearId, ref strError);
                
                // START : COD - Code added to show Error message when vouchers created for GSTEInovice is not having save button
                List<EInvoice> lstEInvoiceMapping = objBLPreferences.GetEInvoiceMappingDetails(iCompId, ref strError);
                // These checks run only when e-invoice vouchers are mapped. The shipping and
                // dispatch change checks are nested inside this block, so a company without such
                // mappings can change both settings freely.
                if (lstEInvoiceMapping != null && lstEInvoiceMapping.Count > 0)
                {
                    // Voucher types returned by GetEInvoiceViewNotExistsVouchers are joined with
                    // commas into the Error reply. Nothing has been saved yet at this point.
                    List<string> lstVtypesNotExists = _BLEInvoice.GetEInvoiceViewNotExistsVouchers(iCompId, lstEInvoiceMapping);
                    if (lstVtypesNotExists != null && lstVtypesNotExists.Count > 0)
                    {
                        string sViewNotExsitsVtypes = String.Join(", ", lstVtypesNotExists);
                        return Json(new
                        {
                            Error = "Please remap e-Invocie vouchers: " + sViewNotExsitsVtypes,
                        });
                    }
                    // END : COD - Code added to show Error message when vouchers created for GSTEInovice is not having save button

                    if (objPref != null)
                    {
                        // Any change of shipping mode, or a different separate shipping master
                        // while mode 1 stays, is refused with the SDA key before anything is
                        // saved. Example: stored mode 1 with master 5 and posted mode 1 with
                        // master 7 returns SDA.
                        if ((objPref.iShippingDetails == 0 && obj.iShippingDetails != 0) ||
                            (objPref.iShippingDetails == 1 && obj.iShippingDetails != 1) ||
                            (objPref.iShippingDetails == 2 && obj.iShippingDetails != 2) ||
                            (objPref.iShippingDetails == 1 && obj.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster != obj.iShipAddIsASeperateMaster))
                        {
                            return Json(new
                            {
                                SDA = "SDA"
                            });
                        }

                        // START : Code added For EInvocie Dispatch 
                        _EInvoicePref = new GSTEInvoice();
                        _EInvoicePref = objBLPreferences.GetEInvoiceDetails(iCompId, ref strError);
                        if (_EInvoicePref != null)
                        {
                            // E-invoice dispatch follows the same rule. Moving between company
                            // details (0) and a separate master (1), or picking another dispatch
                            // master while keeping 1, returns DDA. The posted master id comes from
                            // the first Einvoicelist entry, so an empty list compares against the
                            // default value.
                            if ((_EInvoicePref.iDispatchDetails == 0 && !DispatchCompDetails_checked && DispatchdetailsSepMas_checked) ||
                            (_EInvoicePref.iDispatchDetails == 1 && DispatchCompDetails_checked && !DispatchdetailsSepMas_checked) ||
                            (_EInvoicePref.iDispatchDetails == 1 && DispatchdetailsSepMas_checked && _EInvoicePref.iDispatchSeparateMaster != objGSTEInvoice.iDispatchSeparateMaster))
                            {
                                return Json(new
                                {
                                    DDA = "DDA"
                                });
                            }
                            
                        }
                        // END : Code added For EInvocie Dispatch
                    }
                }
                // The registration date text is converted to an integer date only when it is
                // given. Otherwise the posted integer value is kept unchanged.
                if (!string.IsNullOrWhiteSpace(sGSTDate))
                {
                    obj.iGSTRegistrationDate = Convert.ToInt64(objblgst.StringToIntDate(sGSTDate));
                }
                obj.iProductVersion = 8;
               
                string sDllVersion = string.Empty;
                // The patch version is read from the executable under bin when that file exists. A
                // blank result keeps the posted sPatchVersion. The path is logged only when
                // iWritelogValue is 1.
                string sHelpPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                string sDllPath = sHelpPath + @"bin\Focus.Company.UI.exe";

                if (iWritelogValue == 1)
                    FConvert.LogFile("DradeVelHelp.log", DateTime.Now.ToString() + " [wndAbout]  :  dll Path " + sDllPath);

                if (System.IO.File.Exists(sDllPath))
                {
                    sDllVersion = new DradeVel.Help.ClsGSTHelp().GetVersionFromDll(sDllPath);
                }
                if (!string.IsNullOrWhiteSpace(sDllVersion))
                {
                    obj.sPatchVersion = sDllVersion;
                }

                obj.iYearId = YearId;
                // Created and modified dates are both set to today's integer date on every save.
                obj.iCreatedDate = Convert.ToInt32(objblgst.DateToInt(DateTime.Now));
                obj.iModifiedDate = Convert.ToInt32(objblgst.DateToInt(DateTime.Now));

                obj.bReportUOM = bReportUOM;
                obj.bInvNoValidate = ValideInvoicenumber;

                // Under the bValreNix_Version session flag, monthly RCM also marks monthly
                // self-invoices as posted, and the two address lines and the city are copied into
                // the integration object. CityCreation returns a city id, and the city is set only
                // when that id is positive.
                if (Convert.ToBoolean(Session["bValreNix_Version"]) == true)
                {
                    if (obj.bRCMMonthlycalculate == 1)
                    {
                        obj.bMonthlySelfInvoicesPosted = 1;
                    }
                    objintegration.sAddress = Address1;
                    objintegration.sAddress1 = Address2;

                    int iCity = objBLPreferences.CityCreation(iCompId, City, iLoginId, ref strError);
                    if (iCity > 0)
                    {
                        objintegration.iCity = iCity;
                        objintegration.sCity = City;
                    }
                }

                // The month-year text becomes the integer date of that month's first day. Spaces
                // are removed, the last four characters are read as the year, and the rest is
                // parsed as a full month name in the current culture. Example: 'April 2024'
                // becomes 'April2024', then year 2024 and month 4, giving '01-4-2024'. Text that
                // does not parse throws and lands in the catch below.
                if (!string.IsNullOrWhiteSpace(obj.sRCMMonthlyAppDate))
                {
                    BL_DateTime objGST = new BL_DateTime();
                    string sRCMMonthlyAppDate = obj.sRCMMonthlyAppDate.Trim().Replace(" ", "");
                    int year = Convert.ToInt32(sRCMMonthlyAppDate.Substring(Math.Max(0, sRCMMonthlyAppDate.Length - 4)));
                    int imonth = DateTime.ParseExact(sRCMMonthlyAppDate.Remove(Math.Max(0, sRCMMonthlyAppDate.Length - 4)), "MMMM", System.Globalization.CultureInfo.CurrentCulture).Month;
                    string fromdate = "01-" + imonth + "-" + year;
                    Date cDate = objGST.StringToDate(fromdate);
                    int iFromdate = objGST.DateToInt(cDate);
                    obj.iRCMMonthlyAppDate = iFromdate;
                }
                else
                {
                    // When no RCM monthly date is given, today's integer date is stored.
                    BL_DateTime objGST = new BL_DateTime();
                    obj.iRCMMonthlyAppDate = objGST.DateToInt(DateTime.Now);
                }
                
                // The CNDN delink date uses the same month-year parsing. It is set only when
                // delinking is on and a date is given; otherwise the posted integer stays.
                if (obj.iCNDNdelink > 0)
                {
                    if (!string.IsNullOrWhiteSpace(obj.sCNDNdelinkAppdate))
                    {
                        BL_DateTime objGST = new BL_DateTime();
                        string CNDNdelinkAppdate = obj.sCNDNdelinkAppdate.Trim().Replace(" ", "");
                        int year = Convert.ToInt32(CNDNdelinkAppdate.Substring(Math.Max(0, CNDNdelinkAppdate.Length - 4)));
                        int imonth = DateTime.ParseExact(CNDNdelinkAppdate.Remove(Math.Max(0, CNDNdelinkAppdate.Length - 4)), "MMMM", System.Globalization.CultureInfo.CurrentCulture).Month;
                        string fromdate = "01-" + imonth + "-" + year;
                        Date cDate = objGST.StringToDate(fromdate);
                        int iFromdate = objGST.DateToInt(cDate);
                        obj.iCNDNdelinkdate = iFromdate;
                    }
                }

                bool bIsFLyte = Convert.ToBoolean(Session["bValreNix_Version"]);
                bool bIsValid = false;
                // The B2C QR flag is saved as off at first, and the posted choice is remembered.
                // It is written back with a second save only after every e-invoice credential
                // passes below, so the flag ends up on only when e-invoice is enabled and
                // validated in this same request.
                bool bQRCacheChecked = obj.bQRCodeforB2C;
                obj.bQRCodeforB2C = false;
                // A positive result continues with the integration setup. Every early return after
                // this point leaves the saved preferences in place.
                int iData = objBLPreferences.SavePreferencesDetails(obj, ref bRetvalue, ref strError, ref iCDID, bIsFLyte);
                if (iData > 0)
                {
                    // Returns-API credentials are checked only when that API is switched on and a
                    // user name is given.
                    if (GSTNConstants.GSTReturnsAPIEnable == true && !string.IsNullOrWhiteSpace(objintegration.sUserName))
                    {
                        bool bStatus = true;
                        string sSMessage = string.Empty;
                        string sCDID = string.Empty;
                        string statecd = obj.sStateCode;
                        // The CDID comes from the session, or from objBLGen when the session has
                        // none. Inside this block iCDID is this local long, not the controller
                        // field used before and after it. A value of 0 stops the request with
                        // GSTE.
                        if (Session["CDID"] != null)
                        {
                            sCDID = Session["CDID"].ToString();
                        }
                        else
                        {
                            sCDID = objBLGen.GETFocus_CDID(bIsFLyte);
                        }
                        long iCDID = string.IsNullOrWhiteSpace(sCDID) ? 0 : Convert.ToInt64(sCDID);
                        if (iCDID == 0)
                        {
                            return Json(new
                            {
                                GSTE = "Error in Save Preferences Details",
                            });
                        }
                        Focus.GSTN.API.Clients.EWayBill objfocus = new Focus.GSTN.API.Clients.EWayBill();
                        Focus.GSTN.API.Models.EWayBill.CheckTaxpayer objPay = new Focus.GSTN.API.Models.EWayBill.CheckTaxpayer();
                        objPay.iCDIDNo = iCDID;
                        objPay.sGSTINNo = obj.sGSTIN;
                        string url = GSTNConstants.Check_TaxpayerURL;
                        objPay.iCheckEnable = 4;
                        // The taxpayer check with iCheckEnable 4 fails on status -1 or 0. The
                        // reply then carries the service's message, or a fixed support message
                        // when that message is blank.
                        FResult result = objfocus.Check_Taxpayer(url, objPay);
                        if (result.iStatus == -1 || result.iStatus == 0)
                        {
                            string sMsg = "";
                            if (!string.IsNullOrWhiteSpace(result.sMessage))
                            {
                                sMsg = result.sMessage;
                            }
                            else
                            {
                                sMsg = "Please contact Northwind Support for enabling GST online integration feature for your GSTIN";
                            }
                            return Json(new
                            {
                                GSTE = sMsg,
                            });
                        }
                        ReturnsAPIPayload objpayload = new ReturnsAPIPayload();
                        objpayload.iFocusCDID = iCDID;
                        objpayload.userid = objintegration.sUserName.Trim();
                        objpayload.gstin = obj.sGSTIN.Trim();
                        objpayload.statecd = statecd;
                        objpayload.jsondata = "";
                        objpayload.otp = "";
                        objpayload.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                        // An OTP is requested for this user and GSTIN. Success with a blank status
                        // returns GSTE 'OTP' with the GSTIN, user and state code so the client can
                        // ask for the OTP. That reply ends the request before the integration,
                        // e-invoice and e-way bill settings are saved. Success with a non-blank
                        // status carries on, and failure returns the credentials message.
                        objpayload.apiaction = "OTPREQUEST";
                        string sOTPStatus = string.Empty, sOTPmessage = string.Empty;
                        bool bOTPRequest = objBLGen.GSTReturnsAPIAccessToken(objpayload, ref sOTPStatus, ref sOTPmessage);
                        if (bOTPRequest == true)
                        {
                            if (string.IsNullOrWhiteSpace(sOTPStatus))
                            {
                                return Json(new
                                {
                                    GSTE = "OTP",
                                    sGSTIN = obj.sGSTIN.Trim(),
                                    sMobNo = objintegration.sUserName.Trim(),
                                    State = statecd,
                                });
                            }
                        }
                        else
                        {
                            bStatus = false;
                        }

                        if (bStatus == false)
                        {
                            return Json(new
                            {
                                GSTE = "Provide valid credentials as created by you for enabling online integration for Northwind Systems as your GSP on the GST portal.",
                            });
                        }
                    }

                    // SAVE INTEGRATION DETAILS
                    objintegration.iCDId = iCDID;
                    // Here iCDID is the controller field again. A negative result is only logged,
                    // and the save continues.
                    int iIntegration = objBLPreferences.SaveIntegrationDetails(iCompId, objintegration, iCDID, ref strError);
                    if (iIntegration < 0)
                    {
                        if (!string.IsNullOrWhiteSpace(strError))
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SaveIntegrationDetails : " + strError);
                        }
                    }
                    // Taxpayer details are saved from the company row only when there is no tag
                    // master (-1 or 0). Multi-entity taxpayer rows are written per entity in the
                    // e-invoice and e-way bill steps.
                    if (iTagIsASeperateMaster == -1 || iTagIsASeperateMaster == 0)
                    {
                        SaveTaxpayerdetails(obj, objintegration);
                    }

                    // The product category field gets the listed default values only when
                    // IsMasterFldDefaultValueUpdate returns false. Whichever way it goes, failures
                    // are only logged.
                    if (!objBLGen.IsMasterFldDefaultValueUpdate("ProductCategory", "0,Normal,1,Capital Goods,2,Exempted,3,Non-GST,4,Reverse Charge,5,Nil", "Product", ref strError))
                    {
                        List<ClsMasterFields> objMasterValues = new List<ClsMasterFields>() { new ClsMasterFields { sMasterName = "Product", sDefaultValue = "0,Normal,1,Capital Goods,2,Exempted,3,Non-GST,4,Reverse Charge,5,Nil", sFieldName = "ProductCategory" } };

                        int iUpdatedCount = objBLGen.UpdateMasterDefaultValue(iCompId, objMasterValues, ref strError);
                        if (iUpdatedCount > 0)
                        {

                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Preference : UpdateMasterDefaultValue - Success ");
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(strError))
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Preference : UpdateMasterDefaultValue - " + strError);
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(strError))
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Preference : IsMasterFldDefaultValueUpdate - " + strError);
                        }
                    }
                    // The e-invoice setup builds objEInvoice (dispatch choice and JSON attachment
                    // flag) and objMLst, the list of credentials to validate. objMLst holds either
                    // one entry with the company GSTIN or one entry per tag entity.
                    if (IsEinvoiceEnabled == true) // E-Invoice
                    {
                        int iTag_Selection = -1;
                        List<GSTEInvoice> objlst = new List<GSTEInvoice>();
                        List<GSTEInvoice> objMLst = new List<GSTEInvoice>();
                        GSTEInvoice objEInvoice = new GSTEInvoice();
                        List<IDNameTag> lstVMW = new List<IDNameTag>();
                        objEInvoice.iEInvoiceId = iCDID;
                        objEInvoice.iDispatchDetails = -1;
                        objEInvoice.bAttachJson = bAttachJson;
                        // Dispatch details stay -1 when neither option is ticked. Company details
                        // give 0 with master 0. A separate master gives 1, with the master id
                        // taken from the first list entry.
                        if (DispatchCompDetails_checked)
                        {
                            objEInvoice.iDispatchDetails = 0;
                            objEInvoice.iDispatchSeparateMaster = 0;
                        }
                        else if (DispatchdetailsSepMas_checked)
                        {
                            objEInvoice.iDispatchDetails = 1;
                            objEInvoice.iDispatchSeparateMaster = Convert.ToInt32(objGSTEInvoice.iDispatchSeparateMaster);
                            iTag_Selection = Convert.ToInt32(objGSTEInvoice.iDispatchSeparateMaster);
                        }

                        if (IsMultiEntityChecked == false)
                        {
                            objEInvoice.sUserName = string.IsNullOrWhiteSpace(objGSTEInvoice.sUserName) ? "" : objGSTEInvoice.sUserName;
                            objEInvoice.sPassword = string.IsNullOrWhiteSpace(objGSTEInvoice.sPassword) ? "" : objGSTEInvoice.sPassword;
                            objMLst.Add(new GSTEInvoice { sUserName = objEInvoice.sUserName, sPassword = objEInvoice.sPassword, sGSTIN = obj.sGSTIN });
                        }
                        else
                        {
                            // In multi-entity mode the header row keeps no credentials. Every
                            // entry needs both a GSTIN and a tag company name. The user names of
                            // entries missing either are collected, and any such entry stops the
                            // request with an EINV message listing them.
                            objEInvoice.sUserName = "";
                            objEInvoice.sPassword = "";
                            string sMsg = string.Empty;
                            string sSMsg = string.Empty;
                            if (Einvoicelist != null && Einvoicelist.Count > 0)
                            {
                                foreach (GSTEInvoice item in Einvoicelist)
                                {
                                    bool bChk3 = false;
                                    string sTagCompanyName = objBLGen.GetMultiEnityTagCompanyName(iCompId, iTagIsASeperateMaster, item.iTagMasterId, ref bChk3, ref strError);
                                    if (string.IsNullOrWhiteSpace(item.sGSTIN) || string.IsNullOrWhiteSpace(sTagCompanyName))
                                    {
                                        if (string.IsNullOrWhiteSpace(sSMsg))
                                        {
                                            sSMsg = item.sUserName;
                                        }
                                        else
                                        {
                                            sSMsg = sSMsg + "," + item.sUserName;
                                        }
                                    }
                                    else
                                    {
                                        objMLst.Add(new GSTEInvoice
                                        {
                                            sUserName = item.sUserName,
                                            sPassword = item.sPassword,
                                            iTagMasterId = item.iTagMasterId,
                                            sGSTIN = item.sGSTIN,
                                            sCompanyName = sTagCompanyName,

                                        });
                                    }
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(sSMsg))
                            {
                                return Json(new
                                {
                                    EINV = "GSTIN and CompanyName can be empty for seleced e-Invoice Online credentials masters (" + sSMsg + ").",
                                });
                            }
                        }
                        // With no entries, for example an empty multi-entity list, the whole
                        // e-invoice validation and save are skipped, including the second save of
                        // the QR flag.
                        if (objMLst.Count > 0)
                        {
                            string sCDIDI = string.Empty;
                            if (Session["CDID"] != null)
                            {
                                sCDIDI = Session["CDID"].ToString();
                            }
                            else
                            {
                                sCDIDI = objBLGen.GETFocus_CDID(bIsFLyte);
                            }
                            string sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                            long iCDIDNo = string.IsNullOrWhiteSpace(sCDIDI) ? 0 : Convert.ToInt64(sCDIDI);
                            // A CDID of 0 stops the e-invoice step with an EINV error.
                            if (iCDIDNo == 0)
                            {
                                return Json(new
                                {
                                    EINV = "Error in Save Preferences Details(EINV)",
                                });
                            }
                            Focus.GSTN.API.Models.EWayBill.CheckTaxpayer objPay = new Focus.GSTN.API.Models.EWayBill.CheckTaxpayer();
                            objPay.iCDIDNo = iCDIDNo;
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] CDID:" + iCDIDNo);
                            strError = string.Empty;
                            List<GSTEInvoice> objLstEinvData = objBLPreferences.GetMETagEInvMastersData(iCompId, ref strError);
                            List<GSTEInvoice> objLstEinv = new List<GSTEInvoice>();
                            // Taxpayer details are saved for every entry before any entry is
                            // validated, so they stay saved even when a later check fails. With a
                            // tag master, the e-invoice user and password go into the multi-entity
                            // call. Otherwise they are written onto obj and saved from the company
                            // row.
                            foreach (GSTEInvoice objTagEInvoice in objMLst)
                            {
                                if (iTagIsASeperateMaster > 0)
                                {
                                    SaveTaxpayerdetailsMultiEntity(iCompId, iTagIsASeperateMaster, obj.sPatchVersion, iCDIDNo, sCompanyCode, objTagEInvoice.iTagMasterId, "", "", objTagEInvoice.sUserName, objTagEInvoice.sPassword, "");
                                }
                                else
                                {
                                    obj.seInvoiceusername = objTagEInvoice.sUserName;
                                    obj.seInvoicePassword = objTagEInvoice.sPassword;
                                    SaveTaxpayerdetails(obj, objintegration);
                                }
                            }
                            string sMsg = string.Empty, sSMsg = string.Empty;
                            foreach (GSTEInvoice ObjInfo in objMLst)
                            {
                                Focus.GSTN.API.Clients.EWayBill objfocus = new Focus.GSTN.API.Clients.EWayBill();
                                objPay.sGSTINNo = ObjInfo.sGSTIN;
                                objPay.iCheckEnable = 3;
                                string url_gc = Focus.GSTN.API.GSTNConstants.Check_TaxpayerURL;

                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] TaxpayerUR:" + url_gc);
                                // The taxpayer check uses iCheckEnable 3 here. A failure ends the
                                // request with EINV. If the service message mentions extending the
                                // e-invoice feature, it is replaced with an expiry notice that
                                // names the CDID.
                                FResult result = objfocus.Check_Taxpayer(url_gc, objPay);
                                if (result.iStatus == -1 || result.iStatus == 0)
                                {
                                    string sChkMsg = result.sMessage;
                                    if (sChkMsg.Contains("extending e-Invoice feature"))
                                    {
                                        sChkMsg = "CDID " + iCDIDNo + " – Einvoice generation validity has expired. Please contact support team for validity extension";
                                    }
                                    return Json(new
                                    {
                                        EINV = sChkMsg,
                                    });
                                }
                                string sEnableStatus = "Matched";

                                // The access-token request uses the entity's e-invoice credentials
                                // and the public IP, and its result marks the GSTIN Matched or
                                // Unmatched. Any status other than 0 counts as valid and sets
                                // bIsValid, which the account master trigger uses later.
                                FASPAccessToken obTok = new FASPAccessToken();
                                obTok.clientid = GSTNConstants.Focus_eINV_client_id;
                                obTok.clientsecret = GSTNConstants.Focus_eINV_client_secret;
                                obTok.username = ObjInfo.sUserName;
                                obTok.password = ObjInfo.sPassword;
                                obTok.gstin = ObjInfo.sGSTIN;
                                obTok.focuscompanycode = sCompanyCode; // Created code for Assign Company Code #FA_Lyte_2_RL/ NAV_Lyte_25  
                                obTok.iCDID = iCDIDNo;
                                obTok.taxpayerip = BL_General.GetPublicIP();
                                string url_ft = Focus.GSTN.API.GSTNConstants.Focus_eINV_client_Accesstokenurl;
                                FASPAccessTokenResponse objTokenResponse = objfocus.FocusASP_AccessToken(url_ft, obTok);
                                if (objTokenResponse != null)
                                {
                                    if (objTokenResponse.status == 0)
                                    {
                                        sEnableStatus = "Unmatched";
                                        sMsg = string.Empty;
                                        if (objTokenResponse.error != null)
                                        {
                                            // The error object is serialised and read back as a
                                            // list of EWBErrorInfo to reach each description.
                                            // sSMsg gathers an HTML block per failing GSTIN: the
                                            // GSTIN in bold, then each description on its own
                                            // line. sMsg keeps only the last description, or
                                            // 'Unmatched' when there is none.
                                            var jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                                            string sDezierz = jss.Serialize(objTokenResponse.error);
                                            List<EWBErrorInfo> dict = jss.Deserialize<List<EWBErrorInfo>>(sDezierz);
                                            if (dict.Count > 0)
                                            {
                                                if (!string.IsNullOrWhiteSpace(sSMsg))
                                                {
                                                    sSMsg = sSMsg + "<br/><b>" + ObjInfo.sGSTIN + "::</b>";
                                                }
                                                else
                                                {
                                                    sSMsg = sSMsg + "<b>" + ObjInfo.sGSTIN + "::</b>";

                                                }
                                            }
                                            foreach (EWBErrorInfo kvp in dict)
                                            {
                                                sMsg = kvp.desc;
                                                if (!string.IsNullOrWhiteSpace(sMsg))
                                                {
                                                    sSMsg = sSMsg + "<br/>" + kvp.desc;
                                                }
                                                else
                                                {
                                                    sSMsg += kvp.desc;
                                                }
                                            }
                                        }
                                        if (string.IsNullOrWhiteSpace(sMsg))
                                        {

                                            sMsg = "Unmatched";
                                        }
                                        if (!string.IsNullOrWhiteSpace(sMsg))
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] e-Invoice AccessToken : GSTIN-" + ObjInfo.sGSTIN + "-" + sMsg);
                                        }
                                    }
                                    else
                                    {
                                        bIsValid = true;
                                    }
                                }
                                else
                                {
                                    // A missing response counts as Unmatched, with a fixed
                                    // credentials message.
                                    sEnableStatus = "Unmatched";
                                    sMsg = "Provide valid credentials as created by you for enabling e-Invoice for Northwind Systems as your GSP on the e-Invoice portal. Click Yes to know how to enable Northwind Systems as GSP for your e-Invoice online integration";
                                }
                                // Only multi-entity entries go into the grid list (with status and
                                // message) and into the list later saved by SaveEInvoice. In
                                // single-entity mode objlst stays empty.
                                if (iTagIsASeperateMaster > 0)
                                {

                                    objLstEinv.Add(new GSTEInvoice { iTagMasterId = ObjInfo.iTagMasterId, sUserName = ObjInfo.sUserName, sPassword = ObjInfo.sPassword, sGSTIN = ObjInfo.sGSTIN, sEnableStatus = sEnableStatus, sTitle = sMsg });
                                    objlst.Add(new GSTEInvoice { iTagMasterId = ObjInfo.iTagMasterId, sUserName = ObjInfo.sUserName, sPassword = ObjInfo.sPassword, sGSTIN = ObjInfo.sGSTIN });
                                }

                            }
                            // sMsg is cleared only inside the failure branch. Once any entry fails
                            // it stays non-empty and this return fires, even if later entries
                            // pass. Example: the first GSTIN fails with no description
                            // ('Unmatched') and the second succeeds; sMsg is still 'Unmatched'.
                            if (!string.IsNullOrWhiteSpace(sMsg))
                            {
                                int iEinvGSrv = 1;
                                // A message containing 'You have consumed' sets EinvemltaGSrv in
                                // the reply to 0; every other failure sends 1.
                                if (sMsg.Contains("You have consumed"))
                                {
                                    iEinvGSrv = 0;
                                }
                                // A multi-entity failure returns the HTML summary, or sMsg when
                                // that is empty, together with the status grid. A single-entity
                                // failure returns sMsg under EInvoiceSE. In both cases no
                                // e-invoice settings are saved, and the e-way bill and trigger
                                // steps are skipped.
                                if (iTagIsASeperateMaster > 0)
                                {
                                    string grid = GetMultiEINVGrid(iCompId, objLstEinv);
                                    if (!string.IsNullOrWhiteSpace(sSMsg))
                                    {
                                        return Json(new
                                        {
                                            EInvoiceMulti = sSMsg,
                                            Grid = grid,
                                            EinvemltaGSrv = iEinvGSrv
                                        });
                                    }
                                    else
                                    {
                                        return Json(new
                                        {
                                            EInvoiceMulti = sMsg,
                                            Grid = grid,
                                            EinvemltaGSrv = iEinvGSrv
                                        });
                                    }
                                }
                                else
                                {
                                    return Json(new
                                    {
                                        EInvoiceSE = sMsg,
                                        EinvemltaGSrv = iEinvGSrv
                                    });
                                }
                            }

                            // All entries passed. The remembered QR choice is saved with a second
                            // preferences save, then the e-invoice settings and the entity list.
                            // Extra fields are created only under the bValreNix_Version flag when
                            // SaveEInvoice succeeds. The dashboard menu entry is inserted whatever
                            // SaveEInvoice returned.
                            if (bQRCacheChecked)
                            {
                                obj.bQRCodeforB2C = true;
                                iData = objBLPreferences.SavePreferencesDetails(obj, ref bRetvalue, ref strError, ref iCDID, bIsFLyte);
                            }
                            strError = string.Empty;
                            int iVal = objBLPreferences.SaveEInvoice(iCompId, iCDID, objEInvoice, objlst, ref strError);
                            if (iVal > 0)
                            {
                                if (bIsFLyte == true)
                                {
                                    objBLPreferences.EInvoiceValrenixFieldsCreation(iCompId, ref strError);
                                }
                            }
                            iVal = objBLPreferences.InsertEInvoiceDashboardMenu(iCompId, bIsFLyte, ref strError);
                        }
                    }
                    // E-way bill settings are saved whenever the show-content option is ticked.
                    // Online mode first validates the credentials.
                    if (chkeWayBillShowContent)  //E-Way Bill
                    {
                        GSTEWayBill OBJEwayBill = new GSTEWayBill();
                        OBJEwayBill.bShowcontent = chkeWayBillShowContent;
                        OBJEwayBill.bVoucherTrigger = chkeWayBillVouchers;
                        // The send type is 1 for SMS, 2 for online and 0 when neither option is
                        // chosen.
                        if (rbeWayBillSendSMS)
                        {
                            OBJEwayBill.iSendMsgType = 1;
                        }
                        else if (rbeWayBillOnline)
                        {
                            OBJEwayBill.iSendMsgType = 2;
                        }
                        else
                        {
                            OBJEwayBill.iSendMsgType = 0;
                        }
                        // Without a tag master, the single user name, password and mobile number
                        // belong to the company and are also copied onto obj.
                        if (obj.iTag <= 0)
                        {
                            OBJEwayBill.sMobileNo = MobileNo;
                            OBJEwayBill.UserName = UserName;
                            OBJEwayBill.Password = Password;
                            obj.sEWBUserName = UserName;
                            obj.sEWBPassword = Password;
                        }
                        if (iExpImpPointPIN > 0)
                        {
                            OBJEwayBill.iExpImpPointPIN = iExpImpPointPIN;
                        }

                        List<GSTEWayBill> objLst = new List<GSTEWayBill>();
                        List<GSTEWayBill> objMLst = new List<GSTEWayBill>();
                        // Only online mode checks credentials. The CDID is read the same way as in
                        // the steps above.
                        if (rbeWayBillOnline)
                        {
                            string sMsg = "";
                            string sCDID = string.Empty;
                            if (Session["CDID"] != null)
                            {
                                sCDID = Session["CDID"].ToString();
                            }
                            else
                            {
                                sCDID = objBLGen.GETFocus_CDID(bIsFLyte);
                            }
                            // With a tag master above 0, each posted entity needs a GSTIN and a
                            // tag company name, or the request stops with EWB listing the user
                            // names. Otherwise one entry with the company GSTIN is checked. A tag
                            // value of 0 therefore takes the single path here.
                            if (iTagIsASeperateMaster > 0)
                            {
                                string sSMsg = string.Empty;
                                if (GSTEWayBill != null)
                                {
                                    foreach (GSTEWayBill item in GSTEWayBill)
                                    {
                                        bool bChkMessage3 = false;
                                        string sTagCompanyName = objBLGen.GetMultiEnityTagCompanyName(iCompId, iTagIsASeperateMaster, item.iTagMasterId, ref bChkMessage3, ref sMsg);
                                        if (string.IsNullOrWhiteSpace(item.sGSTIN) || string.IsNullOrWhiteSpace(sTagCompanyName))
                                        {
                                            if (string.IsNullOrWhiteSpace(sSMsg))
                                            {
                                                sSMsg = item.UserName;
                                            }
                                            else
                                            {
                                                sSMsg = sSMsg + "," + item.UserName;
                                            }
                                        }
                                        else
                                        {
                                            objMLst.Add(new GSTEWayBill { iTagMasterId = item.iTagMasterId, UserName = item.UserName, Password = item.Password, sGSTIN = item.sGSTIN });
                                        }
                                    }

                                    if (!string.IsNullOrWhiteSpace(sSMsg))
                                    {
                                        return Json(new
                                        {
                                            EWB = "GSTIN and CompanyName can be empty for seleced E-Way Bill Online credentials masters (" + sSMsg + ").",
                                        });
                                    }
                                }

                            }
                            else
                            {
                                objMLst.Add(new GSTEWayBill { UserName = UserName, Password = Password, sGSTIN = obj.sGSTIN });
                            }
                            if (objMLst.Count > 0)
                            {
                                string sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                                long iCDIDNo = string.IsNullOrWhiteSpace(sCDID) ? 0 : Convert.ToInt64(sCDID);

                                Focus.GSTN.API.Models.EWayBill.CheckTaxpayer objPay = new Focus.GSTN.API.Models.EWayBill.CheckTaxpayer();
                                objPay.iCDIDNo = iCDIDNo;
                                List<GSTEWayBill> objLstEwayData = objBLPreferences.GetMETagEWBMastersData(iCompId, ref sMsg);
                                List<GSTEWayBill> objLstEwa = new List<GSTEWayBill>();
                                string sSSMsg = string.Empty;
                                // This test is > -1, so a tag value of 0 also saves each entry
                                // through the multi-entity call and later gets a grid reply.
                                // Taxpayer details are saved for every entry before any check
                                // runs.
                                foreach (GSTEWayBill objTagEWayBill in objMLst)
                                {
                                    if (iTagIsASeperateMaster > -1)
                                    {
                                        SaveTaxpayerdetailsMultiEntity(iCompId, iTagIsASeperateMaster, obj.sPatchVersion, iCDIDNo, sCompanyCode, objTagEWayBill.iTagMasterId, objTagEWayBill.UserName, objTagEWayBill.Password, "", "", "");
                                    }
                                    else
                                    {
                                        SaveTaxpayerdetails(obj, objintegration);
                                    }
                                }
                                foreach (GSTEWayBill ObjInfo in objMLst)
                                {
                                    Focus.GSTN.API.Clients.EWayBill objfocus = new Focus.GSTN.API.Clients.EWayBill();
                                    objPay.sGSTINNo = ObjInfo.sGSTIN;
                                    string url_gc = Focus.GSTN.API.GSTNConstants.Check_TaxpayerURL;
                                    objPay.iCheckEnable = 2;
                                    // The e-way bill taxpayer check uses iCheckEnable 2. A failure
                                    // ends the request with EWB. If the service message mentions
                                    // extending e-way bill online, it is replaced with an expiry
                                    // notice that names the CDID.
                                    FResult result = objfocus.Check_Taxpayer(url_gc, objPay);
                                    if (result.iStatus == -1 || result.iStatus == 0)
                                    {
                                        string sChkMsg = result.sMessage;
                                        if (sChkMsg.Contains("extending eWay bill online"))
                                        {
                                            sChkMsg = "CDID " + iCDIDNo + " – e-Waybill generation validity has expired. Please contact support team for validity extension";
                                        }
                                        return Json(new
                                        {
                                            EWB = sChkMsg,
                                        });
                                    }

                                    // The token request uses the e-way bill client settings and
                                    // the entity's credentials. Unmatched entries add their error
                                    // descriptions, one per line, to sSSMsg, which is never
                                    // cleared inside this loop.
                                    FASPAccessToken obTok = new FASPAccessToken();
                                    obTok.clientid = GSTNConstants.Focusclient_id;
                                    obTok.clientsecret = GSTNConstants.Focusclient_secret;
                                    obTok.username = ObjInfo.UserName;
                                    obTok.password = ObjInfo.Password;
                                    obTok.gstin = ObjInfo.sGSTIN;
                                    obTok.focuscompanycode = sCompanyCode; // Created code for Assign Company Code #FA_Lyte_2_RL/ NAV_Lyte_25  
                                    obTok.iCDID = iCDIDNo;
                                    obTok.taxpayerip = BLEWaybill.Getpublicip();
                                    string url_ft = Focus.GSTN.API.GSTNConstants.Focusclient_Accesstokenurl;
                                    FASPAccessTokenResponse objTokenResponse = objfocus.FocusASP_AccessToken(url_ft, obTok);
                                    string sEnableStatus = "Matched";
                                    if (objTokenResponse != null)
                                    {
                                        if (objTokenResponse.status == 0)
                                        {
                                            sEnableStatus = "Unmatched";
                                            if (objTokenResponse.error != null)
                                            {

                                                var jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                                                string sDezierz = jss.Serialize(objTokenResponse.error);
                                                List<EWBErrorInfo> dict = jss.Deserialize<List<EWBErrorInfo>>(sDezierz);
                                                foreach (EWBErrorInfo kvp in dict)
                                                {
                                                    sSSMsg = sSSMsg + Environment.NewLine + kvp.desc;
                                                }
                                                // This break leaves the loop over entities. Once an
                                                // error text containing FGSP-600 has been collected,
                                                // the remaining GSTINs are not checked.
                                                if (sSSMsg.Contains("FGSP-600"))
                                                {
                                                    break;
                                                }
                                            }
                                            // A failure with no descriptions gets a fixed
                                            // credentials message. Otherwise the collected text is
                                            // logged with the GSTIN.
                                            if (string.IsNullOrWhiteSpace(sSSMsg))
                                            {
                                                sSSMsg = "Provide valid credentials as created by you for enabling online integration for Northwind Systems as your GSP on the eWay Bill portal. Click Yes to know how to enable Northwind Systems as GSP for your e-Way Bill online integration";
                                            }
                                            else
                                            {
                                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] e-Way Bill AccessToken : GSTIN-" + ObjInfo.sGSTIN + "-" + sSSMsg);
                                            }
                                        }
                                        else
                                        {
                                            bIsValid = true;
                                        }
                                    }
                                    else
                                    {
                                        sEnableStatus = "Unmatched";
                                        sSSMsg = "Provide valid credentials as created by you for enabling online integration for Northwind Systems as your GSP on the eWay Bill portal. Click Yes to know how to enable Northwind Systems as GSP for your e-Way Bill online integration";
                                    }
                                    if (iTagIsASeperateMaster > -1)
                                    {
                                        objLstEwa.Add(new GSTEWayBill { iTagMasterId = ObjInfo.iTagMasterId, UserName = ObjInfo.UserName, Password = ObjInfo.Password, sGSTIN = ObjInfo.sGSTIN, sEnableStatus = sEnableStatus });
                                        objLst.Add(new GSTEWayBill { iTagMasterId = ObjInfo.iTagMasterId, UserName = ObjInfo.UserName, Password = ObjInfo.Password, sGSTIN = ObjInfo.sGSTIN });
                                    }
                                }
                                // Any collected text means at least one entity failed. The reply
                                // is EWBMulti with the status grid, or EWBSE, and SaveEWayBill
                                // below is not reached.
                                if (!string.IsNullOrWhiteSpace(sSSMsg))
                                {
                                    if (iTagIsASeperateMaster > -1)
                                    {
                                        string grid = GetMultiEWBGrid(iCompId, objLstEwa);
                                        return Json(new
                                        {
                                            EWBMulti = sSSMsg,
                                            Grid = grid,
                                        });
                                    }
                                    else
                                    {
                                        return Json(new
                                        {
                                            EWBSE = sSSMsg,
                                        });
                                    }
                                }
                            }
                        }
                        // SaveEWayBill receives objLst, which holds entities only on the online
                        // path with a tag value of 0 or more. A negative result is only logged.
                        int iValue = objBLPreferences.SaveEWayBill(iCompId, OBJEwayBill, iCDID, objLst, ref strError);
                        if (iValue < 0)
                        {
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SaveEWaBill : " + strError);
                        }
                    }

                    // The account master trigger gets 0 when GSTIN validation is on and at least
                    // one e-invoice or e-way bill token request succeeded in this request. In
                    // every other case it gets 1.
                    if (obj.bGSTINValidate && bIsValid)
                    {
                        objBLPreferences.InsertAccountMasterTrigger(iCompId, 0, obj.bShipMasterValidateGSTIN, obj.iShipAddIsASeperateMaster, sGSTHostName, ref strError, obj.bSubLedger);
                    }
                    else
                    {
                        objBLPreferences.InsertAccountMasterTrigger(iCompId, 1, obj.bShipMasterValidateGSTIN, obj.iShipAddIsASeperateMaster, sGSTHostName, ref strError, obj.bSubLedger);
                    }
                    // Tag masters get the BusinessTypes default values, following the same
                    // check-then-update steps as the product category above. Failures are only
                    // logged.
                    if (iTagIsASeperateMaster > 0)
                    {
                        if (!objBLGen.IsMasterFldDefaultValueUpdate("BusinessTypes", "0,B2B,1,B2C,2,EXP,3,IMP", sTagMasterName, ref strError))
                        {
                            List<ClsMasterFields> objMasterValues = new List<ClsMasterFields>() { new ClsMasterFields { sMasterName = sTagMasterName, sDefaultValue = "0,B2B,1,B2C,2,EXP,3,IMP", sFieldName = "BusinessTypes" } };

                            int iUpdatedCount = objBLGen.UpdateMasterDefaultValue(iCompId, objMasterValues, ref strError);
                            if (iUpdatedCount > 0)
                            {

                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SavePreferences: UpdateMasterDefaultValue - Success ");
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(strError))
                                {
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SavePreferences : UpdateMasterDefaultValue - " + strError);
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(strError))
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SavePreferences: IsMasterFldDefaultValueUpdate - " + strError);
                            }
                        }
                    }

                    // Voucher-level e-way bill fields are created only under the bValreNix_Version
                    // flag. lstVMW starts as the e-way bill fields plus the shipping-at-voucher
                    // fields.
                    if (Convert.ToBoolean(Session["bValreNix_Version"]) == true)
                    {
                        objBlWGen.GetCompTabDetails(obj, objintegration);
                        BL_Registry objBLRegistry = new BL_Registry();
                        List<string> lstChks = new List<string>();
                        List<IDNameTag> lstSel = objPrefVMW.ShippingAtVoucherLevel(iCompId);
                        List<IDNameTag> lstVMW = objBLPreferences.GetEWayBillFields(ref strError);
                        lstVMW = lstVMW.Concat(lstSel).ToList();
                        if (chklstEwaybillVouchers != null && chklstEwaybillVouchers.Count > 0)
                        {
                            for (int i = 0; i < chklstEwaybillVouchers.Count; i++)
                            {

                                // lstVMW carries over from one voucher to the next. An EXP or IMP
                                // section appends the ExpImp Point Pin entry (again, if an earlier
                                // one did) and creates that field on its voucher type. Any other
                                // section removes every copy.
                                if (chklstEwaybillVouchers[i].sSectionName == "EXP" || chklstEwaybillVouchers[i].sSectionName == "IMP")
                                {
                                    lstVMW.Add(new IDNameTag { Name = "ExpImp Point Pin", Tag = "ExpImpPointPin" });
                                    Boolean blnResult = objBLPreferences.ExpImpPointPinFieldCreation(iCompId, chklstEwaybillVouchers[i].iVoucherType, ref strError);
                                    if (blnResult)
                                    {

                                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] ExpImpPointPin field crested successfully.");
                                    }
                                }
                                else
                                {
                                    lstVMW = lstVMW.Where(x => x.Tag != "ExpImpPointPin").ToList();
                                }

                                // Only vouchers not yet marked for e-way bill get their fields
                                // created and their section rows switched on. Field creation must
                                // succeed before the section rows are touched.
                                if (chklstEwaybillVouchers[i].bEWaybill == false)
                                {
                                    if (objBLPreferences.VoucherFieldsCreation(iCompId, chklstEwaybillVouchers[i].iVoucherType, chklstEwaybillVouchers[i].sSectionName, lstChks.ToArray(), lstVMW, false, true, false, ref strError, new List<GSTFieldsMapping>()))
                                    {
                                        bool bEWaybill = true;
                                        string sIdsStr = string.Empty;
                                        int iSId = 0;
                                        string sAction = string.Empty;
                                        string sRetrunType = string.Empty;

                                        string sWhere = string.Empty;
                                        string sWMsg = string.Empty;
                                        List<int> lstiSId = new List<int>();
                                        // The return type is GSTR1 when the voucher type is among
                                        // the sales base types and the section is not one of the
                                        // three listed. It is GSTR2 when the voucher type is among
                                        // the purchase base types and the section is not one of
                                        // its three. Otherwise it stays empty, and the query
                                        // matches only rows with an empty return name.
                                        List<IDName> objIdNameSalSections = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,7424,1792,3840,4096,4608,4864,2048", ref sIdsStr, iCompId);
                                        List<IDName> objIdNamePurSections = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192,3840,4096", ref sIdsStr, iCompId);
                                        if (objIdNameSalSections.Where(x => x.ID == chklstEwaybillVouchers[i].iVoucherType).Count() > 0 && (chklstEwaybillVouchers[i].sSectionName != "CN-Purchase" && chklstEwaybillVouchers[i].sSectionName != "DN-Sales" && chklstEwaybillVouchers[i].sSectionName != "CDNURPur"))
                                            sRetrunType = "GSTR1";
                                        else if (objIdNamePurSections.Where(x => x.ID == chklstEwaybillVouchers[i].iVoucherType).Count() > 0 && (chklstEwaybillVouchers[i].sSectionName != "DN-Purchase" && chklstEwaybillVouchers[i].sSectionName != "CN-Sales" && chklstEwaybillVouchers[i].sSectionName != "CDNURSal"))
                                            sRetrunType = "GSTR2";

                                        // Quotes in the section name are doubled before the name
                                        // is placed in the SQL text. The year id picks that year's
                                        // sections table.
                                        string sSectionNameSql = (chklstEwaybillVouchers[i].sSectionName ?? string.Empty).Replace("'", "''");
                                        sWhere = "SELECT * FROM cGST_Sections_" + YearId + " where iVoucherType = " + chklstEwaybillVouchers[i].iVoucherType + " and sSectionName = '" + sSectionNameSql + "' and sRetrunName = '" + sRetrunType + "'";
                                        DataSet ds = objBLRegistry.GetData(sWhere, ref sWMsg, iCompId);
                                        if (ds != null)
                                        {
                                            if (ds.Tables[0].Rows.Count > 0)
                                            {
                                                for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                                                {
                                                    iSId = Convert.ToInt32(ds.Tables[0].Rows[j]["iSId"]);
                                                    lstiSId.Add(iSId);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SaveVoucherMapping : GetData - " + sWMsg);
                                            strError = sWMsg;
                                        }

                                        if (lstiSId.Count > 0)
                                        {
                                            for (int j = 0; j < lstiSId.Count; j++)
                                            {

                                                if (lstiSId[j] > 0)
                                                {
                                                    sAction = "update";
                                                }
                                                else
                                                {
                                                    sAction = "insert";
                                                    iSId = objBLGen.get_max_id(iCompId, "iSId", "cGST_Sections_" + YearId + "");
                                                }

                                                // The bool is concatenated as its text, so the
                                                // column receives 'True'. A failed update is logged
                                                // and kept in strError, and the loop carries on.
                                                string uQuery = "update cGST_Sections_" + YearId + " set bEWaybill='" + bEWaybill + "' where iSId =" + lstiSId[j] + "";
                                                int iUpdate = objBLRegistry.GetExecute(uQuery, ref sWMsg, iCompId);
                                                if (iUpdate <= 0)
                                                {
                                                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SaveVoucherMapping : GetExecute - " + sWMsg);
                                                    strError = sWMsg;
                                                }
                                            }
                                        }

                                        List<GSTFieldsMapping> lstFields = new List<GSTFieldsMapping>();
                                        // For each section row of this voucher type and section,
                                        // the e-way bill fields are mapped to header-data columns
                                        // of the year's tables and saved. A failure is only
                                        // logged.
                                        List<int> lstiSIds = objPrefVMW.GetiSIdByVtSN(iCompId, chklstEwaybillVouchers[i].iVoucherType, chklstEwaybillVouchers[i].sSectionName, ref strError);
                                        if (lstiSIds.Count > 0)
                                        {
                                            for (int j = 0; j < lstiSIds.Count; j++)
                                            {

                                                List<IDNameTag> lstVMWs = objBLPreferences.GetEWayBillFields(ref strError);
                                                for (int k = 0; k < lstVMWs.Count; k++)
                                                {

                                                    lstFields.Add(new DradeVel.DataStructs.GSTFieldsMapping
                                                    {
                                                        sParameterName = lstVMWs[k].Tag,
                                                        sFocusFieldName = lstVMWs[k].Name,
                                                        sColumn = lstVMWs[k].Tag,
                                                        sTableName = "tCore_HeaderData-_" + YearId + "",
                                                        sTablePkey = "iHeaderId",
                                                        sJoinTableName = "tCore_Header_" + YearId + "",
                                                        sJoinPKey = "iHeaderId",
                                                        iHBSFM = 1,
                                                        bCustField = false,
                                                    });
                                                }
                                                if (objPrefVMW.SaveEWaybillFields(iCompId, lstiSIds[j], lstFields, ref strError) <= 0)
                                                {
                                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Preference : SaveEWaybillFields - " + strError);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // RCM self-invoices are created when RCM and monthly calculation are on
                        // and either posted flag is still 0. After a successful creation both
                        // posted flags are updated, the second with the monthly application date.
                        // RCM triggers are then inserted for any RCM voucher sections returned.
                        if (rcm && obj.bRCMMonthlycalculate == 1 && (obj.bSelfInvoicePosted == 0 || obj.bMonthlySelfInvoicesPosted == 0))
                        {
                            if (iCompId > 0)
                            {
                                int iResult = objBLPreferences.CreateRCMSelfInvoices(YearId,iCompId);
                                if (iResult > 0)
                                {
                                    iResult = objBLGen.GetUpdateSelfInvoicePosted("", false, 0, iCompId);
                                    iResult = objBLGen.GetUpdateSelfInvoicePosted("", true, obj.iRCMMonthlyAppDate, iCompId);
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] RCM Self Invoice Created successfully.");
                                }
                                string RCMsectionname = string.Empty;
                                List<IdNameTag> objIdName = objBLPreferences.GetRCMVouchersSections(iCompId, ref RCMsectionname);
                                if (objIdName.Count > 0)
                                {
                                    iResult = objBLPreferences.InsertRCMTriggers(iCompId, objIdName, sGSTHostName);
                                }
                            }
                        }
                    }
                    // Master extra fields are created from the shipping selection, tag master,
                    // e-commerce operator master and export/import PIN kept earlier. Only when
                    // this succeeds do the eTIN voucher fields and the e-way bill master fields
                    // follow.
                    if (objPrefVMW.CreateMasterExtraFields(iShipSelection, iTagIsASeperateMaster, obj.iEComOperatorAsASeparateMaster, iExpImpPointPIN, obj.bShipMasterValidateGSTIN, iCompId, iLoginId, sShippingMasterName, obj.bSubLedger, ref strError))
                    {
                        if (obj.bEcom_etin)
                        {
                            List<VoucherMapping> lstSectionName = objBLPreferences.GetSectionsData(iCompId, ref strError);
                            if (!string.IsNullOrWhiteSpace(strError))
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Preference : GetSectionsData - " + strError);
                            }

                            List<IDName> lstSalV = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,4096,3840,7424,2048", ref strError, iCompId);
                            if (!string.IsNullOrWhiteSpace(strError))
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Preference : GetVTypesByBaseVType Sales -  " + strError);
                            }

                            // eTIN fields go only on sales voucher types, only in the six listed
                            // sections, and only once per voucher type. GroupBy keeps the first
                            // section row of each type, and that row's bCreateExtrafieldsIndiffTab
                            // is passed on.
                            lstSectionName = lstSectionName.Where(p1 => lstSalV.Any(p2 => p2.ID == p1.iVoucherType)).ToList();
                            lstSectionName = lstSectionName.Where(x => x.sSectionName == "B2B" || x.sSectionName == "B2C" || x.sSectionName == "CN-Purchase"
                            || x.sSectionName == "DN-Purchase" || x.sSectionName == "CN-Sales" || x.sSectionName == "DN-Sales").ToList();
                            lstSectionName = lstSectionName.GroupBy(x => x.iVoucherType).Select(y => y.FirstOrDefault()).ToList();
                            for (int k = 0; k < lstSectionName.Count; k++)
                            {
                                if (!objBLPreferences.eTINVoucherFieldCreation(iCompId, lstSectionName[k].iVoucherType, lstSectionName[k].bCreateExtrafieldsIndiffTab, obj.sEtinAsExtraField, ref strError))
                                {
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] eTINVoucherFieldCreation : " + strError);
                                }
                            }
                        }
                        bool bValue = objBLPreferences.EWayBillMasterExtraFieldsCreation(iCompId, iTagIsASeperateMaster, ref strError);
                        if (!bValue)
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] EWayBillMasterExtraFieldsCreation : " + strError);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(strError))
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SavePreferences : " + strError);
                        }
                    }
                }
                // Only a result of exactly 1 is reported as success. A positive value other than 1
                // has run every step above but ends in the Error reply.
                if (iData == 1)
                {
                    ViewBag.Message = " Data Saved Successfully";
                    List<VoucherMapping> objVMap = objPrefVMW.GetVoucherMappingData(iCompId, 0, false, ref strError);
                    List<string> lstBtypes = new List<string>() { "B2B", "B2C", "EXP", "IMP", "CN-Purchase", "DN-Purchase", "CN-Sales", "DN-Sales", "Advance Tax", "Reverse Charge (UR Dealer)", "Refund Voucher", "Advance (Reverse Charge Supplies)" };
                    // Triggers are inserted again for each mapped voucher in the listed sections.
                    // With e-invoice enabled, the e-way bill flag is passed as false for all of
                    // them.
                    objVMap = objVMap.Where(y => lstBtypes.Any(x => x == y.sSectionName)).ToList();
                    List<VoucherMapping> _objVM = objVMap;
                    for (int i = 0; i < _objVM.Count; i++)
                    {
                        if (IsEinvoiceEnabled == true)
                        {
                            _objVM[i].bEWaybill = false;
                        }
                        objBLPreferences.InsertTrigger(iCompId, _objVM[i].iVoucherType, _objVM[i].sSectionName, _objVM[i].iNatureOfDocument, _objVM[i].bEWaybill, ref strError, sGSTHostName);
                    }
                    if (iTagIsASeperateMaster > 0)
                    {
                        objBLPreferences.UpdateDamanDiuMasters(iTagIsASeperateMaster, iCompId, iLoginId);
                    }

                    return Json(new
                    {
                        Success = "Data saved successfully"
                    });

                }
                else
                {
                    // The reply uses strError when it holds text; otherwise it uses a generic
                    // failure message.
                    string msg = strError != "" ? strError : "Saving failed..";
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Preference : " + msg);
                    return Json(new
                    {
                        Error = msg,
                    });

                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an unparsable month name, is logged and returned as
                // Error. Whatever was saved before it stays saved.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Preference : " + ex.Message);
                return Json(new
                {
                    Error = ex.Message.ToString(),
                });

            }

        }


    }
}
