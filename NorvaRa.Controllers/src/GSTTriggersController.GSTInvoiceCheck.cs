using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Newtonsoft.Json;
using Focus.GSTN.API;
using Focus.GSTN.API.Models.EWayBill;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        [ValidateInput(false)]
        public ActionResult CheckGSTInvoice(long iFocusCDID, bool bHomePage, string objVoucher, bool bEditing, bool bSuspend, int ASKYN = 0)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            List<string> lstErrMsg = new List<string>();
            Boolean blnUpdate = false;
            GenEInvoiceData objEWBGenData = null;
            int iCompanyId = 0, iVoucherType = 0;
            String sVoucherNo = string.Empty;
            int eInv = 0;
            string sZenWarn = string.Empty;
            GenEInvoiceData objgeninvdata = null;
            try
            {
                if (!string.IsNullOrEmpty(objVoucher))
                {
                    String sValidation = string.Empty;
                    int iPAN = 0;
                    long iDateAsInt = 0;
                    String sGSTIN = string.Empty;
                    InvoiceValidation objInvoiceValidation = new InvoiceValidation();
                    BLPreferences objBLPref = new BLPreferences();
                    List<VoucherMapping> lstVoucher = new List<VoucherMapping>();
                    BL_General objGeneral = new BL_General();
                    BussinessEntities objBussinessEntities = new BussinessEntities();
                    BLEInvoice objBLEInvoice = new BLEInvoice();
                    string jsonData = objVoucher;
                    JsonSerializerSettings jsonSettings = new JsonSerializerSettings();

                    jsonSettings.NullValueHandling = NullValueHandling.Ignore;

                    MetaDataVoucher objvoucher = JsonConvert.DeserializeObject<MetaDataVoucher>(jsonData, jsonSettings);

                    if (objvoucher != null)
                    {
                        Header objheader = objvoucher.data.header.ToList()[0];

                        List<Header> lstheader = objvoucher.data.header.ToList().Skip(1).ToList();

                        lstheader = lstheader.Where(x => x != null).ToList();

                        Boolean bLiteVersion = objheader.LiteVersion;

                        Session["bValreNix_Version"] = bLiteVersion;

                        iCompanyId = objheader.CompanyId;
                        Session["CompanyId"] = iCompanyId;

                        int iYearId = FConvert.GetYearId(iCompanyId);

                        string IsIGSTvalue = "";
                        int IsIGST = 0;
                        int iTableNameSource = 0;
                        int iPlaceOfSupplyMasterId = 0;
                        int igstinstate = 0;
                        string sShippingTagName = string.Empty;
                        Boolean bShipGSTIN = false;
                        Boolean bValidationGST = false;
                        Boolean bEInvoice = false;
                        Boolean bShip = false;
                        string sGSTIN_VAS = string.Empty;

                        iVoucherType = objheader.iVoucherType;
                        Session["iVoucherType"] = iVoucherType;

                        sVoucherNo = System.Convert.ToString(lstheader.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                        Session["sVoucherNo"] = sVoucherNo;

                        String sDate = System.Convert.ToString(lstheader.Where(x => x.sFieldName == "Date").ToList()[0].FieldValue);
                        if (long.TryParse(sDate, out iDateAsInt)) { };

                        String sCDID = string.Empty;

                        if (Session["CDID"] != null)
                        {
                            sCDID = Session["CDID"].ToString();
                        }
                        else
                        {
                            if (bLiteVersion)
                            {
                                sCDID = objBLGen.GETFocus_CDID(bLiteVersion);
                            }
                            else
                            {
                                sCDID = System.Convert.ToString(iFocusCDID);
                            }
                        }
                        iFocusCDID = String.IsNullOrEmpty(sCDID) ? 0 : System.Convert.ToInt64(sCDID);
                        if (iFocusCDID == 0)
                        {
                            return Json(new { data = "failure", msg = "Error in CheckGSTInvoice" });
                        }

                        objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref sValidation);
                        if (objPref.bValidations)
                        {
                            bValidationGST = true;
                        }

                        int iTaxPayerType = objPref.iTypeofTaxPayer;

                        BLReturnsFiling objBLReturnsFiling = new BLReturnsFiling();
                        int iRFStatus = objBLReturnsFiling.GetReturnsFilingStatus(iCompanyId, iVoucherType, sVoucherNo, ref sValidation);
                        if (iRFStatus == 3)
                        {
                            return Json(new { data = "failure", msg = "Changes are not allowed, because this voucher is already filed." });
                        }

                        #region Report Transaction Currency
                        if (objPref.bReportTransCurrency)
                        {
                            String strErrMsgfortransaccnt = String.Empty;
                            if (lstheader.Where(x => x.sFieldName == "Currency").ToList().Count() > 0)
                            {
                                int iTransCurrency = Convert.ToInt32(lstheader.Where(x => x.sFieldName == "Currency").ToList()[0].FieldValue);
                                if (iTransCurrency != 47)
                                {
                                    strErrMsgfortransaccnt = "Transaction Currency must be in Indian Rupees (INR)";
                                }
                            }
                            else
                            {
                                strErrMsgfortransaccnt = "Transaction Currency must be in Indian Rupees (INR)";
                            }
                            if (!string.IsNullOrWhiteSpace(strErrMsgfortransaccnt))
                            {
                                return Json(new { data = "failure", msg = strErrMsgfortransaccnt });
                            }
                        }
                        #endregion Report Transaction Currency

                        #region EInvoice
                        Boolean blnHomePageInput = false;
                        if (bHomePage)
                        {
                            if (objvoucher.objExtra.Data != null)
                            {
                                if (objvoucher.objExtra.Data.Input != null && objvoucher.objExtra.Data.Input.Count > 0)
                                {
                                    blnHomePageInput = true;
                                }
                            }
                        }
                        #endregion EInvoice

                        List<IdNameTag> lstMastersInfo = objBLGen.GetMastersInfo(iCompanyId, ref sValidation);
                        if (lstMastersInfo == null)
                            lstMastersInfo = new List<IdNameTag>();

                        int iBookAC = 0;
                        int iAccountMasterId = 0;
                        int iSubLedgerMasterId = 0;

                        String stBookAc = string.Empty;
                        string sSubLedgerAc = string.Empty;

                        //Account Master & Sub Ledger
                        if (lstheader.Where(x => x.sFieldName == "CustomerAC").Count() > 0)
                        {
                            stBookAc = Convert.ToString(lstheader.Where(x => x.sFieldName == "CustomerAC").ToList()[0].FieldValue);
                        }
                        else if (lstheader.Where(x => x.sFieldName == "VendorAC").Count() > 0)
                        {
                            stBookAc = Convert.ToString(lstheader.Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue);
                        }
                        else if (lstheader.Where(x => x.sFieldName == "Account").Count() > 0)
                        {
                            stBookAc = Convert.ToString(lstheader.Where(x => x.sFieldName == "Account").ToList()[0].FieldValue);
                        }

                        if (int.TryParse(stBookAc, out iBookAC)) { };
                        if (iBookAC > 0)
                        {
                            iAccountMasterId = iBookAC;
                            Session["iBookAC"] = iBookAC;
                        }

                        if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                        {
                            string sSubLedgerMasterName = string.Empty;

                            if (lstMastersInfo.Where(x => x.ID == 50).Count() > 0)
                            {
                                sSubLedgerMasterName = lstMastersInfo.Where(x => x.ID == 50).ToList()[0].Name;
                            }

                            if (lstheader.Where(x => x.sFieldName == sSubLedgerMasterName).Count() > 0)
                            {
                                sSubLedgerAc = Convert.ToString(lstheader.Where(x => x.sFieldName == sSubLedgerMasterName).ToList()[0].FieldValue);
                            }
                            int iSubLedger = 0;
                            if (int.TryParse(sSubLedgerAc, out iSubLedger)) { };
                            if (iSubLedger > 0)
                            {
                                iSubLedgerMasterId = iSubLedger;
                                Session["iSubLedgerAC"] = iSubLedger;
                            }
                            else
                            {
                                return Json(new { data = "failure", msg = "Sub Legder is not selected" });
                            }
                        }

                        #region Ship Details
                        if (objPref.iShippingDetails == 1 && objPref.bShipMasterValidateGSTIN)
                        {
                            int iShipAddIsASeperateMaster = objPref.iShipAddIsASeperateMaster;
                            var sShipTableName = objBLGen.GetMasterTableName(iCompanyId, iShipAddIsASeperateMaster, ref sValidation);
                            sShippingTagName = sShipTableName.Substring((sShipTableName.LastIndexOf("_") + 1));
                            if (lstMastersInfo.Where(x => x.ID == iShipAddIsASeperateMaster).Count() > 0)
                            {
                                sShippingTagName = lstMastersInfo.Where(x => x.ID == iShipAddIsASeperateMaster).ToList()[0].Name;
                            }

                            int iInvNo = objBLGen.GetInventorytag();
                            if ((iInvNo != 0) && (iInvNo == iShipAddIsASeperateMaster))
                            {
                                if (lstheader.Where(x => x.sFieldName == sShippingTagName).Count() > 0)
                                {
                                    String sShipping = Convert.ToString(lstheader.Where(x => x.sFieldName == sShippingTagName).ToList()[0].FieldValue);
                                    if (int.TryParse(sShipping, out iTableNameSource)) { };
                                }
                            }
                            else
                            {
                                if (lstheader.Where(x => x.sFieldName == sShippingTagName).Count() > 0)
                                {
                                    String sShipping = Convert.ToString(lstheader.Where(x => x.sFieldName == sShippingTagName).ToList()[0].FieldValue);
                                    if (int.TryParse(sShipping, out iTableNameSource)) { };
                                }
                            }

                            String ShipValue = objBLGen.GetMasterTagFieldValue(iCompanyId, iShipAddIsASeperateMaster, iTableNameSource, "sCode", ref sValidation);

                            if (ShipValue == "NA")
                            {
                                bShip = false;
                            }
                            else
                            {
                                bShip = true;
                                if (iTableNameSource > 0)
                                {
                                    sGSTIN_VAS = objBLGen.GetShippingMaster_GSTIN(sShipTableName, iTableNameSource);
                                }
                            }
                        }
                        #endregion Ship Details
                        sValidation = string.Empty;

                        #region EInvoice_EWayBill
                        GSTEInvoice objeinv = new GSTEInvoice();
                        List<EInvoiceMapping> lstEInvoiceMapping = new List<EInvoiceMapping>();
                        Boolean bEWayBill = objGeneral.IsEWayBillEnabled(iVoucherType, ref sValidation);
                        if (objGeneral.IsEInvoiceEnabled(iVoucherType, ref sValidation))
                        {
                            List<DradeVel.DataStructs.EInvoice> _lstEI = objBLPreferences.GetEInvoiceMappingDetails(iCompanyId, ref sValidation);

                            if (_lstEI.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                            {
                                String sViewName = "vGST_EInvoice" + iVoucherType + "_" + iYearId;
                                if (!objBLEInvoice.IsEInvoiceViewExists(iCompanyId, sViewName, ref sValidation))
                                {
                                    return Json(new { data = "failure", msg = "Please remap voucher in GST Preferences" });
                                }

                                #region EInvoice Suspend validation
                                if (blnHomePageInput)
                                {
                                    if (objvoucher.objExtra.Data.Input != null && objvoucher.objExtra.Data.Input.Count > 1)
                                    {
                                        return Json(new { data = "suspend", msg = "You can not suspend multiple vouchers with Einvoice enabled vouchers." });
                                    }
                                    bEditing = true;
                                    bSuspend = true;
                                    sValidation = string.Empty;
                                    sVoucherNo = objBLGen.GetVoucherNoByHeaderId(iCompanyId, iVoucherType, objvoucher.objExtra.Data.Input[0], ref sValidation);
                                }
                                #endregion

                                List<VoucherMapping> lstEInvVoucher = objBLEInvoice.GetEInvoiceVouchers(iCompanyId, ref sValidation);

                                if (lstEInvVoucher.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                {
                                    objeinv = objBLPref.GetEInvoiceDetails(iCompanyId, ref sValidation);

                                    if (objeinv.iEInvoiceId <= 0)
                                    {
                                        bEInvoice = false;
                                    }
                                    else
                                    {
                                        VoucherMapping EInvMapping = lstEInvVoucher.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                        if (EInvMapping.iVType != 2 && EInvMapping.sSectionName != "CN-Purchase" && EInvMapping.sSectionName != "DN-Purchase")
                                        {
                                            bEInvoice = true;

                                            String sErrorMsg = string.Empty;
                                            string sEInv_IRN = string.Empty;

                                            if (lstheader.Where(x => x.sFieldName == "IRNNumber").ToList().Count() <= 0)
                                            {
                                                sErrorMsg += "e-Invoice IRN Number field not exist in header..";
                                            }
                                            else
                                            {
                                                sEInv_IRN = Convert.ToString(lstheader.Where(x => x.sFieldName == "IRNNumber").ToList()[0].FieldValue);
                                            }

                                            if (lstheader.Where(x => x.sFieldName == "QRCode").ToList().Count() <= 0)
                                            {
                                                sErrorMsg += "e-Invoice QR Code field not exist in header..";
                                            }

                                            string sEWBNo = string.Empty;
                                            if (lstheader.Where(x => x.sFieldName == "EWaybillNo").ToList().Count > 0)
                                            {
                                                sEWBNo = Convert.ToString(lstheader.Where(x => x.sFieldName == "EWaybillNo").ToList()[0].FieldValue);
                                            }
                                            else
                                            {
                                                if (bEWayBill)
                                                    sErrorMsg += "E-Way bill No must be column name as 'EWaybillNo' in edit layout..";
                                            }

                                            if (!string.IsNullOrEmpty(sErrorMsg))
                                            {
                                                return Json(new { data = "eInvoice", iEInv = "0", sIRN = sErrorMsg });
                                            }

                                            if (objeinv.iEInvoiceId > 0)
                                            {
                                                if (objPref.iTag > 0)
                                                {
                                                    sValidation = string.Empty;
                                                    int iTagId = objBLGen.GetFATagByVoucherNo(iVoucherType, sVoucherNo, ref sValidation);
                                                    if (iTagId > 0)
                                                    {
                                                        bool bIsGroup = false;
                                                        decimal dAggregateTurnOverLFY = 0;
                                                        decimal dAggregateTurnOverAprJun = 0;
                                                        string sMultiEntGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iTagId, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sValidation);
                                                        sValidation = string.Empty;
                                                        GSTEInvoice objgsteinvoice = objBLGen.GetEInvoiceTagCredentialsByGSTIN(iCompanyId, sMultiEntGSTIN, ref sValidation);
                                                        if (objgsteinvoice.iTagMasterId > 0)
                                                        {
                                                            objeinv.sUserName = objgsteinvoice.sUserName;
                                                            objeinv.sPassword = objgsteinvoice.sPassword;
                                                            objeinv.sGSTIN = String.IsNullOrEmpty(objgsteinvoice.sGSTIN) ? "" : objgsteinvoice.sGSTIN;
                                                        }
                                                        else
                                                        {
                                                            FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " [GSTTriggersController] EWBEInvPopup - Suspended : e-Invoice Multi Entity Credentials data not exists.");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    objeinv.sGSTIN = objPref.sGSTIN;
                                                }
                                            }

                                            string sWhrCon = "AND (iBDSIPRE = " + 7 + ")";

                                            lstEInvoiceMapping = objBLEInvoice.GetEInvoiceSectionDetails(iCompanyId, iVoucherType, sWhrCon, ref sValidation);

                                            if (bEditing)
                                            {
                                                if (bSuspend)
                                                {
                                                    String strEWBErrMsg = string.Empty;
                                                    int EWBYN = 0;
                                                    string sEWBCancelDate = "";
                                                    string sEInvCancelDate = "";

                                                    if (iCompanyId > 0)
                                                    {
                                                        string sEWBNoCancelled = string.Empty;
                                                        if (!string.IsNullOrWhiteSpace(objeinv.sUserName) && !string.IsNullOrWhiteSpace(objeinv.sPassword) && !string.IsNullOrWhiteSpace(objeinv.sGSTIN))
                                                        {
                                                            GenEInvoiceData objCancelData = objBLEInvoice.GetGenEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref sValidation);
                                                            if (objCancelData.iId > 0 && objCancelData.iStatus == 1)
                                                            {
                                                                string sEInvAckDt = objCancelData.sEInvAckDt;
                                                                string CancelEWBRspJSON = string.Empty;
                                                                Boolean blnCancelIRN = true;
                                                                if (!string.IsNullOrEmpty(sEInvAckDt))
                                                                {
                                                                    DateTime dtAckDate = Convert.ToDateTime(sEInvAckDt);
                                                                    DateTime dtNow = DateTime.Now;
                                                                    string sCurrentDate = dtNow.Year + "-" + (dtNow.Month.ToString().Length == 1 ? "0" + dtNow.Month : dtNow.Month.ToString()) + "-" + (dtNow.Day.ToString().Length == 1 ? "0" + dtNow.Day : dtNow.Day.ToString());
                                                                    string sTimE = dtNow.ToString("HH:mm:ss");
                                                                    DateTime dtCurrent = Convert.ToDateTime(sCurrentDate + " " + sTimE);
                                                                    int TimeDifference = (dtCurrent - dtAckDate).Days;
                                                                    if (TimeDifference > 0)
                                                                    {
                                                                        return Json(new { data = "eInvoice", iEInv = "1", sIRN = "IRN was generated before 24 hours. Do you want to continue in Focus?" });
                                                                    }
                                                                    if (ASKYN == 0)
                                                                    {
                                                                        string sEInvoice = "e-Invoice will be cancelled on e-Invoice Portal. Do you want to continue in Focus?";
                                                                        if (!string.IsNullOrWhiteSpace(objCancelData.sEWayBillNo))
                                                                        {
                                                                            sEInvoice = "e-Invoice and e-Waybill will be cancelled on respective portal. Do you want to continue in Focus?";
                                                                        }
                                                                        return Json(new { data = "eInvoice", iEInv = "2", sIRN = sEInvoice });
                                                                    }

                                                                    CancelEInvoiceData CancelEInv_data = new CancelEInvoiceData();
                                                                    CancelEInv_data.Irn = objCancelData.sEInvIRN;
                                                                    CancelEInv_data.CnlRsn = "2";
                                                                    CancelEInv_data.CnlRem = "Data Entry Mistake";
                                                                    string CancelEInvRspJSON = JsonConvert.SerializeObject(CancelEInv_data);

                                                                    if (!string.IsNullOrWhiteSpace(objCancelData.sEWayBillNo))
                                                                    {
                                                                        CancelEWaybillData CancelEwb_data = new CancelEWaybillData();
                                                                        CancelEwb_data.ewbNo = objCancelData.sEWayBillNo;
                                                                        CancelEwb_data.cancelRsnCode = "3";
                                                                        CancelEwb_data.cancelRmrk = "Data Entry mistake";
                                                                        CancelEWBRspJSON = JsonConvert.SerializeObject(CancelEwb_data);
                                                                    }

                                                                    EInvoiceAPI objEINV = new EInvoiceAPI();
                                                                    objEINV.iFocusCDID = iFocusCDID;
                                                                    objEINV.iVoucherType = iVoucherType;
                                                                    objEINV.sVoucherNo = sVoucherNo;
                                                                    objEINV.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId);
                                                                    objEINV.sUserName = objeinv.sUserName;
                                                                    objEINV.sPassword = objeinv.sPassword;
                                                                    objEINV.sGSTIN = objeinv.sGSTIN;
                                                                    objEINV.sAPIaction = "CANCEL";

                                                                    if (!string.IsNullOrWhiteSpace(objCancelData.sEInvIRN))
                                                                    {
                                                                        eInvoiceApiResultJWS objIRNDetails = new eInvoiceApiResultJWS();
                                                                        Boolean blnIRNDetails = objBLEInvoice.EInvoiceGETIRNDetailsAPI(objEINV, objCancelData.sEInvIRN, ref objIRNDetails, ref sValidation);
                                                                        if (blnIRNDetails)
                                                                        {
                                                                            if (objIRNDetails.Status != "ACT")
                                                                            {
                                                                                objBLEInvoice.UpdateEInvoiceStatus(iCompanyId, objCancelData.iId, 2, ref sValidation);
                                                                                string sCancelledMsg = string.Empty;
                                                                                if (!string.IsNullOrWhiteSpace(objCancelData.sEWayBillNo))
                                                                                {
                                                                                    sCancelledMsg = "IRN [" + objCancelData.sEInvIRN + "] and " + objCancelData.sEWayBillNo + " is already cancelled.";
                                                                                }
                                                                                else
                                                                                {
                                                                                    sCancelledMsg = " IRN [" + objCancelData.sEInvIRN + "] is already cancelled.";
                                                                                }
                                                                                return Json(new { iEWBYN = 1, sEWBCancelDt = "", sEInvCancelDt = "", data = "eInvoice", eInvoice = "0", msg = sCancelledMsg });
                                                                            }
                                                                        }
                                                                    }

                                                                    EInvoiceAPIResponse objEINVRSP = new EInvoiceAPIResponse();
                                                                    if (!string.IsNullOrWhiteSpace(CancelEWBRspJSON))
                                                                    {
                                                                        objEINV.sAPIaction = "CANEWB";
                                                                        sValidation = string.Empty;
                                                                        string sUserName = string.Empty;
                                                                        string sPassword = string.Empty;
                                                                        string sGSTINEWB = string.Empty;

                                                                        #region EWayBill Cancel
                                                                        if (!string.IsNullOrWhiteSpace(objEINV.sGSTIN))
                                                                        {
                                                                            GSTEWayBill ewsettings = objBLPreferences.GetEWayBill(iCompanyId, ref sValidation);
                                                                            if (ewsettings != null && ewsettings.iEWId > 0 && ewsettings.iSendMsgType == 2)
                                                                            {
                                                                                if (objPref.iTag > 0)
                                                                                {
                                                                                    if (!string.IsNullOrEmpty(objEINV.sGSTIN))
                                                                                    {
                                                                                        GSTEWayBill objgstewaybill = objBLGen.GetEWayBillTagCredentialsByGSTIN(objEINV.sGSTIN, ref sValidation);
                                                                                        if (objgstewaybill != null)
                                                                                        {
                                                                                            sUserName = objgstewaybill.UserName;
                                                                                            sPassword = objgstewaybill.Password;
                                                                                            sGSTINEWB = objgstewaybill.sGSTIN;
                                                                                        }
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    sUserName = ewsettings.UserName;
                                                                                    sPassword = ewsettings.Password;
                                                                                    sGSTINEWB = objPref.sGSTIN;
                                                                                }
                                                                            }
                                                                        }

                                                                        Boolean blnEWBCancelled = false;
                                                                        if (!string.IsNullOrWhiteSpace(sUserName) && !string.IsNullOrWhiteSpace(sPassword))
                                                                        {
                                                                            EwaybillResponse rsp_eway_result = new EwaybillResponse();

                                                                            objEINV.sUserName = sUserName;
                                                                            objEINV.sPassword = sPassword;
                                                                            objEINV.sGSTIN = sGSTINEWB;
                                                                            Boolean blnAction = true;
                                                                            GetEWayBillDetails objeway = new GetEWayBillDetails();

                                                                            Boolean blnUserAction = objBLEInvoice.EInvoiceGETEWBDetailsByEWBAPI(objEINV, objCancelData.sEWayBillNo, ref objeway, ref sValidation);

                                                                            if (blnUserAction)
                                                                            {
                                                                                if (objeway.status != "ACT")
                                                                                {
                                                                                    blnAction = false;
                                                                                    objCancelData.iEWayBillStatus = 0;
                                                                                    EWBYN = 1;
                                                                                    sEWBNoCancelled = objCancelData.sEWayBillNo;
                                                                                    sEWBCancelDate = "";
                                                                                }
                                                                            }

                                                                            if (blnAction)
                                                                            {
                                                                                blnEWBCancelled = objBLEInvoice.EInvoiceEWayBillCancelAPI(objEINV, CancelEWBRspJSON, ref rsp_eway_result, ref sValidation);

                                                                                if (blnEWBCancelled)
                                                                                {
                                                                                    objCancelData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(rsp_eway_result.cancelDate) ? "" : rsp_eway_result.cancelDate;
                                                                                    objCancelData.iEWayBillStatus = 0;
                                                                                    sValidation = string.Empty;
                                                                                    sEWBCancelDate = rsp_eway_result.cancelDate;
                                                                                    sEWBNoCancelled = rsp_eway_result.ewayBillNo;
                                                                                }
                                                                                else
                                                                                {
                                                                                    blnCancelIRN = false;
                                                                                    strEWBErrMsg = sValidation;
                                                                                }
                                                                            }
                                                                        }
                                                                        #endregion
                                                                        else
                                                                        {
                                                                            Boolean blnPayloadNew = true;
                                                                            if (!string.IsNullOrWhiteSpace(objCancelData.sEInvIRN))
                                                                            {
                                                                                eInvEwaybillStatus objeway = new eInvEwaybillStatus();

                                                                                Boolean blnUserAction = objBLEInvoice.EInvoiceGETEWBDetailsByIRNAPI(objEINV, objCancelData.sEInvIRN, ref objeway, ref sValidation);

                                                                                if (blnUserAction)
                                                                                {
                                                                                    if (objeway.Status != "ACT")
                                                                                    {
                                                                                        blnPayloadNew = false;
                                                                                        objCancelData.iEWayBillStatus = 0;
                                                                                        EWBYN = 1;
                                                                                        sEWBNoCancelled = objCancelData.sEWayBillNo;
                                                                                        sEWBCancelDate = "";
                                                                                    }
                                                                                }
                                                                            }
                                                                            if (blnPayloadNew)
                                                                            {
                                                                                int EINVYN = 0;

                                                                                blnEWBCancelled = objBLEInvoice.EInvoiceAPI(objEINV, CancelEWBRspJSON, ref objEINVRSP, ref sValidation, ref EINVYN);
                                                                                if (blnEWBCancelled)
                                                                                {
                                                                                    objCancelData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(objEINVRSP.CancelDate) ? "" : objEINVRSP.CancelDate;
                                                                                    objCancelData.iEWayBillStatus = 0;
                                                                                    EWBYN = 1;
                                                                                    sEWBNoCancelled = objEINVRSP.ewayBillNo;
                                                                                    sEWBCancelDate = objEINVRSP.CancelDate;
                                                                                }
                                                                                else
                                                                                {
                                                                                    blnCancelIRN = false;
                                                                                    strEWBErrMsg = sValidation;
                                                                                }
                                                                            }
                                                                        }
                                                                    }

                                                                    if (blnCancelIRN)
                                                                    {
                                                                        int EINVYN = 0;
                                                                        sValidation = string.Empty;
                                                                        objEINV.sAPIaction = "CANCEL";

                                                                        Boolean blnEINVCancelled = objBLEInvoice.EInvoiceAPI(objEINV, CancelEInvRspJSON, ref objEINVRSP, ref sValidation, ref EINVYN);
                                                                        if (blnEINVCancelled)
                                                                        {
                                                                            EWBYN = 1;
                                                                            if (!string.IsNullOrWhiteSpace(sEWBNoCancelled))
                                                                            {
                                                                                strEWBErrMsg = "IRN [" + objEINVRSP.Irn + "] and e-Waybill No [" + sEWBNoCancelled + "] is cancelled successfully";
                                                                            }
                                                                            else
                                                                            {
                                                                                strEWBErrMsg = "IRN [" + objEINVRSP.Irn + "] is cancelled successfully";
                                                                            }
                                                                            FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " EInvoiceAPICall : [VoucherType : " + objEINV.iVoucherType + " and VoucherNo : " + objEINV.sVoucherNo + "] " + strEWBErrMsg + " Cancel Date : " + objEINVRSP.CancelDate);
                                                                            objCancelData.sEInvCancelDate = string.IsNullOrWhiteSpace(objEINVRSP.CancelDate) ? "" : objEINVRSP.CancelDate;
                                                                            objCancelData.iStatus = 0;
                                                                            sValidation = string.Empty;
                                                                            objBLEInvoice.SaveGenEInvoiceData(iCompanyId, objCancelData, ref sValidation);
                                                                            sEInvCancelDate = objCancelData.sEInvCancelDate;
                                                                            objBLEInvoice.UpdateEInvoiceStatus(iCompanyId, objCancelData.iId, 2, ref sValidation);
                                                                        }
                                                                        else
                                                                        {
                                                                            strEWBErrMsg = strEWBErrMsg + sValidation;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (!string.IsNullOrWhiteSpace(strEWBErrMsg))
                                                    {
                                                        if (blnHomePageInput)
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(sEWBCancelDate))
                                                            {
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBReason", "7", ref sValidation);
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBCancelDt", sEWBCancelDate, ref sValidation);
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(sEInvCancelDate))
                                                            {
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "IRNNumber", "", ref sValidation);
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "QRCode", "", ref sValidation);
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "AckNo", "", ref sValidation);
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "AckDt", "", ref sValidation);
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EINVReason", "2", ref sValidation);
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EINVCancelDt", sEInvCancelDate, ref sValidation);
                                                            }
                                                        }
                                                        return Json(new { iEWBYN = EWBYN, sEWBCancelDt = sEWBCancelDate, sEInvCancelDt = sEInvCancelDate, data = "eInvoice", eInvoice = "0", msg = strEWBErrMsg });
                                                    }
                                                }
                                                else
                                                {
                                                    //Check e-Invoice Generated
                                                    GenEInvoiceData objUpdatedInvData = null;
                                                    GenEInvoiceData objeinvgeninvdata = objBLEInvoice.GetGenEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref sValidation);
                                                    if (objeinvgeninvdata.iId > 0 && objeinvgeninvdata.iStatus == 1)
                                                    {
                                                        Session["EInvIRN"] = objeinvgeninvdata.sEInvIRN;

                                                        if (string.IsNullOrWhiteSpace(sEInv_IRN))
                                                        {
                                                            Boolean blnEInvGenDtInFY = false;

                                                            String[] ofStr = EncryptDecrypt.Decode(objeinvgeninvdata.sEInvSignedInvoice);
                                                            if (ofStr.Length > 1)
                                                            {
                                                                string DecodePayload = ofStr[1];
                                                                if (!string.IsNullOrWhiteSpace(DecodePayload))
                                                                {
                                                                    TelsaRix.Schema.Models.EInvoice.Signed_eInvoice item = JsonConvert.DeserializeObject<TelsaRix.Schema.Models.EInvoice.Signed_eInvoice>(DecodePayload);
                                                                    TelsaRix.Schema.Models.EInvoice.eInvoice_Data objeinvoice = JsonConvert.DeserializeObject<TelsaRix.Schema.Models.EInvoice.eInvoice_Data>(item.data);

                                                                    if (objeinvoice != null && objeinvoice.DocDtls != null)
                                                                    {
                                                                        string sEinvoiceGENDate = objeinvoice.DocDtls.Dt;

                                                                        int imonth = DateTime.Now.Month;
                                                                        int iyear = DateTime.Now.Year;
                                                                        if (imonth <= 3)
                                                                        {
                                                                            iyear = iyear - 1;
                                                                        }

                                                                        string sFrDate = "01-04-" + iyear;
                                                                        Date sdtFrDate = objBLDate.StringToDate(sFrDate);
                                                                        int iFrDate = objBLDate.DateToInt(sdtFrDate);

                                                                        string sToDate = "31-03-" + (iyear + 1);
                                                                        Date sdtToDate = objBLDate.StringToDate(sToDate);
                                                                        int iToDate = objBLDate.DateToInt(sdtToDate);

                                                                        int iEinvoiceGENDate = 0;
                                                                        if (!string.IsNullOrWhiteSpace(sEinvoiceGENDate))
                                                                        {
                                                                            var sdtEInvGENDate = sEinvoiceGENDate.Contains("/") ? sEinvoiceGENDate.Split(new string[] { "/" }, StringSplitOptions.None) : sEinvoiceGENDate.Split(new string[] { "-" }, StringSplitOptions.None);
                                                                            if (sEinvoiceGENDate.Contains("/"))
                                                                            {
                                                                                string dEinvGENDate = sdtEInvGENDate[0] + "-" + sdtEInvGENDate[1] + "-" + sdtEInvGENDate[2];
                                                                                Date dttEInvGENDate = objBLDate.StringToDate(dEinvGENDate);
                                                                                iEinvoiceGENDate = objBLDate.DateToInt(dttEInvGENDate);
                                                                            }
                                                                            else
                                                                            {
                                                                                string dEinvGENDate = sdtEInvGENDate[2] + "-" + sdtEInvGENDate[1] + "-" + sdtEInvGENDate[0];
                                                                                Date dttEInvGENDate = objBLDate.StringToDate(dEinvGENDate);
                                                                                iEinvoiceGENDate = objBLDate.DateToInt(dttEInvGENDate);
                                                                            }
                                                                        }

                                                                        if (iEinvoiceGENDate >= iFrDate && iEinvoiceGENDate <= iToDate)
                                                                        {
                                                                            blnEInvGenDtInFY = true;
                                                                        }
                                                                    }

                                                                    if (blnEInvGenDtInFY)
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(objeinvgeninvdata.sEInvIRN))
                                                                        {
                                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "IRNNumber", objeinvgeninvdata.sEInvIRN, ref sValidation);
                                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "QRCode", objeinvgeninvdata.sEInvSignedQRCode, ref sValidation);
                                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "AckNo", objeinvgeninvdata.sEInvAckNo, ref sValidation);
                                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "AckDt", objeinvgeninvdata.sEInvAckDt, ref sValidation);

                                                                            objeinvgeninvdata.sEWayBillNo = string.IsNullOrWhiteSpace(objeinvgeninvdata.sEWayBillNo) ? "" : objeinvgeninvdata.sEWayBillNo;
                                                                            objeinvgeninvdata.sEWayBillGenDt = string.IsNullOrWhiteSpace(objeinvgeninvdata.sEWayBillGenDt) ? "" : objeinvgeninvdata.sEWayBillGenDt;
                                                                            objeinvgeninvdata.sEWayBillValiduptoDt = string.IsNullOrWhiteSpace(objeinvgeninvdata.sEWayBillValiduptoDt) ? "" : objeinvgeninvdata.sEWayBillValiduptoDt;

                                                                            if (!string.IsNullOrWhiteSpace(objeinvgeninvdata.sEWayBillNo))
                                                                            {
                                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWaybillNo", objeinvgeninvdata.sEWayBillNo, ref sValidation);
                                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBGenDt", objeinvgeninvdata.sEWayBillGenDt, ref sValidation);
                                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBValiduptoDt", objeinvgeninvdata.sEWayBillValiduptoDt, ref sValidation);
                                                                            }
                                                                            objUpdatedInvData = objeinvgeninvdata;
                                                                        }
                                                                        if (objUpdatedInvData == null)
                                                                        {
                                                                            eInv = 1;
                                                                        }
                                                                        else
                                                                        {
                                                                            eInv = 2;
                                                                            objgeninvdata = objUpdatedInvData;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            eInv = 1;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (objeinvgeninvdata.iId > 0 && objeinvgeninvdata.iStatus == 2)
                                                        {
                                                            Session["EInvIRN"] = objeinvgeninvdata.sEInvIRN;
                                                            string sEInvCancelDt = string.Empty;
                                                            string sEWbCancelDt = string.Empty;
                                                            Boolean bUpdateEInvReason = false;
                                                            if (lstheader.Where(x => x.sFieldName == "EINVCancelDt").ToList().Count() > 0)
                                                            {
                                                                sEInvCancelDt = Convert.ToString(lstheader.Where(x => x.sFieldName == "EINVCancelDt").ToList()[0].FieldValue);
                                                            }
                                                            if (string.IsNullOrWhiteSpace(sEInvCancelDt))
                                                            {
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EINVReason", "2", ref sValidation);
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EINVCancelDt", objeinvgeninvdata.sEInvCancelDate, ref sValidation);
                                                                objeinvgeninvdata.sEInvCancelReason = "2";
                                                                objeinvgeninvdata.sEInvCancelDate = string.IsNullOrWhiteSpace(objeinvgeninvdata.sEInvCancelDate) ? "" : objeinvgeninvdata.sEInvCancelDate;
                                                                bUpdateEInvReason = true;
                                                            }

                                                            if (objeinvgeninvdata.iGenType == 3)
                                                            {
                                                                if (lstheader.Where(x => x.sFieldName == "EWBCancelDt").ToList().Count() > 0)
                                                                {
                                                                    sEWbCancelDt = Convert.ToString(lstheader.Where(x => x.sFieldName == "EWBCancelDt").ToList()[0].FieldValue);
                                                                }
                                                                if (string.IsNullOrWhiteSpace(sEWbCancelDt))
                                                                {
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBReason", "7", ref sValidation);
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBCancelDt", objeinvgeninvdata.sEWayBillCancelDate, ref sValidation);
                                                                    objeinvgeninvdata.sEWayBillCancelReason = "7";
                                                                    objeinvgeninvdata.sEWayBillCancelDate = string.IsNullOrWhiteSpace(objeinvgeninvdata.sEWayBillCancelDate) ? "" : objeinvgeninvdata.sEWayBillCancelDate;
                                                                    bUpdateEInvReason = true;
                                                                }
                                                            }
                                                            if (bUpdateEInvReason)
                                                            {
                                                                objUpdatedInvData = objeinvgeninvdata;
                                                                return Json(new { data = "eInvoice", iEInv = "3", sIRN = "This Invoice was suspend earlier. As the e-Invoice(IRN) was then cancelled,a new e-Invoice(IRN) can not be created for this voucher. Voucher cannot be saved.", objElnvData = objUpdatedInvData });
                                                            }

                                                            return Json(new { data = "eInvoice", iEInv = "0", sIRN = "This Invoice was suspend earlier. As the e-Invoice(IRN) was then cancelled,a new e-Invoice(IRN) can not be created for this voucher. Voucher cannot be saved.", objElnvData = "" });
                                                        }
                                                        if (objeinvgeninvdata.iId > 0 && objeinvgeninvdata.iStatus == 3)
                                                        {
                                                            Session["EInvIRN"] = objeinvgeninvdata.sEInvIRN;
                                                            return Json(new { data = "eInvoice", iEInv = "0", sIRN = "This Invoice was deleted earlier. As the e-Invoice(IRN) was then cancelled,a new e-Invoice(IRN) can not be created for this voucher. Voucher cannot be saved.", objElnvData = "" });
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            sValidation = string.Empty;
                            if (bEWayBill)
                            {
                                #region EWayBill Suspend validation
                                if (blnHomePageInput)
                                {
                                    if (objvoucher.objExtra.Data.Input != null && objvoucher.objExtra.Data.Input.Count > 1)
                                    {
                                        return Json(new { data = "suspend", msg = "You can not suspend multiple vouchers with Ewaybill enabled vouchers." });
                                    }
                                    bEditing = true;
                                    bSuspend = true;
                                    sValidation = string.Empty;
                                    sVoucherNo = objBLGen.GetVoucherNoByHeaderId(iCompanyId, iVoucherType, objvoucher.objExtra.Data.Input[0], ref sValidation);
                                }
                                #endregion

                                string strErrMsg = string.Empty;

                                if (lstheader.Where(x => x.sFieldName == "EWaybillNo").ToList().Count <= 0)
                                {
                                    strErrMsg += "E-Way bill No must be column name as 'EWaybillNo' in edit layout..";
                                }

                                if (!string.IsNullOrEmpty(strErrMsg))
                                {
                                    return Json(new { data = "ewaybill", msg = strErrMsg });
                                }

                                if (bEditing)
                                {
                                    GenEInvoiceData objewbgendata = objBLEInvoice.GetGenEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref sValidation);

                                    if (objewbgendata.iGenType == 1)
                                    {
                                        if (bSuspend)
                                        {
                                            String strEWBErrMsg = String.Empty;
                                            string EWBDate = string.Empty;
                                            int EWBYN = 0;

                                            if (iCompanyId > 0)
                                            {
                                                string sEWBNoCancelled = string.Empty;
                                                string sEWBGSTIN = String.Empty;
                                                if (objPref.iTag > 0)
                                                {
                                                    sValidation = string.Empty;
                                                    int iTagId = objBLGen.GetFATagByVoucherNo(iVoucherType, sVoucherNo, ref sValidation);
                                                    if (iTagId > 0)
                                                    {
                                                        bool bIsGroup = false;
                                                        decimal dAggregateTurnOverLFY = 0;
                                                        decimal dAggregateTurnOverAprJun = 0;
                                                        sEWBGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iTagId, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sValidation);
                                                    }
                                                }
                                                else
                                                {
                                                    sEWBGSTIN = objPref.sGSTIN;
                                                }

                                                if (objewbgendata.iId > 0 && objewbgendata.iEWayBillStatus == 1)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(objewbgendata.sEWayBillGenDt))
                                                    {
                                                        string sEWBGenOn = objewbgendata.sEWayBillGenDt;
                                                        string strkeyValue = string.Empty;
                                                        System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-GB");
                                                        DateTime dtEWBGenOn = DateTime.Parse(sEWBGenOn, provider);
                                                        DateTime dtNow = DateTime.Now;
                                                        string sCurrentDate = dtNow.Year + "-" + (dtNow.Month.ToString().Length == 1 ? "0" + dtNow.Month : dtNow.Month.ToString()) + "-" + (dtNow.Day.ToString().Length == 1 ? "0" + dtNow.Day : dtNow.Day.ToString());
                                                        string sTimE = dtNow.ToString("HH:mm:ss");
                                                        DateTime dtCurrent = Convert.ToDateTime(sCurrentDate + " " + sTimE);
                                                        int TimeDifference = (dtCurrent - dtEWBGenOn).Days;
                                                        if (TimeDifference > 0)
                                                        {
                                                            return Json(new { data = "eWaybill", iEInv = "1", sIRN = "e-Way Bill was generated before 24 hours. Do you want to continue in Focus?" });
                                                        }

                                                        if (ASKYN == 0)
                                                        {
                                                            string sEInvoice = "e-Waybill will be cancelled on e-Invoice Portal. Do you want to continue in Focus?";
                                                            return Json(new { data = "eWaybill", iEInv = "2", sIRN = sEInvoice });
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(objewbgendata.sEWayBillNo))
                                                        {
                                                            CancelEWaybillData CancelEwb_data = new CancelEWaybillData();
                                                            CancelEwb_data.ewbNo = objewbgendata.sEWayBillNo;
                                                            CancelEwb_data.cancelRsnCode = "3";
                                                            CancelEwb_data.cancelRmrk = "Data Entry mistake";
                                                            strkeyValue = JsonConvert.SerializeObject(CancelEwb_data);
                                                        }

                                                        EInvoiceAPI objEINV = new EInvoiceAPI();
                                                        objEINV.iFocusCDID = iFocusCDID;
                                                        objEINV.iVoucherType = iVoucherType;
                                                        objEINV.sVoucherNo = sVoucherNo;
                                                        objEINV.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId);
                                                        objEINV.sGSTIN = sEWBGSTIN;
                                                        objEINV.sAPIaction = "CANCEL";

                                                        if (!string.IsNullOrWhiteSpace(strkeyValue))
                                                        {
                                                            objEINV.sAPIaction = "CANEWB";
                                                            sValidation = string.Empty;
                                                            string sUserName = string.Empty;
                                                            string sPassword = string.Empty;
                                                            string sGSTINEWB = string.Empty;
                                                            #region EWayBill Cancel
                                                            if (!string.IsNullOrWhiteSpace(objEINV.sGSTIN))
                                                            {
                                                                GSTEWayBill ewsettings = objBLPreferences.GetEWayBill(iCompanyId, ref sValidation);
                                                                if (ewsettings != null && ewsettings.iEWId > 0 && ewsettings.iSendMsgType == 2)
                                                                {
                                                                    if (objPref.iTag > 0)
                                                                    {
                                                                        if (!string.IsNullOrEmpty(objEINV.sGSTIN))
                                                                        {
                                                                            GSTEWayBill objgstewaybill = objBLGen.GetEWayBillTagCredentialsByGSTIN(objEINV.sGSTIN, ref sValidation);
                                                                            if (objgstewaybill != null)
                                                                            {
                                                                                sUserName = objgstewaybill.UserName;
                                                                                sPassword = objgstewaybill.Password;
                                                                                sGSTINEWB = objgstewaybill.sGSTIN;
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        sUserName = ewsettings.UserName;
                                                                        sPassword = ewsettings.Password;
                                                                        sGSTINEWB = sEWBGSTIN;
                                                                    }
                                                                }
                                                            }

                                                            Boolean blnEWBCancelled = false;
                                                            if (!string.IsNullOrWhiteSpace(sUserName) && !string.IsNullOrWhiteSpace(sPassword))
                                                            {
                                                                EwaybillResponse rsp_eway_result = new EwaybillResponse();

                                                                objEINV.sUserName = sUserName;
                                                                objEINV.sPassword = sPassword;
                                                                objEINV.sGSTIN = sGSTINEWB;

                                                                Boolean blnAction1 = true;
                                                                GetEWayBillDetails objeway = new GetEWayBillDetails();

                                                                Boolean blnUserAction = objBLEInvoice.EInvoiceGETEWBDetailsByEWBAPI(objEINV, objewbgendata.sEWayBillNo, ref objeway, ref sValidation);

                                                                if (blnUserAction)
                                                                {
                                                                    if (objeway.status != "ACT")
                                                                    {
                                                                        blnAction1 = false;
                                                                        objewbgendata.iEWayBillStatus = 0;
                                                                        objewbgendata.iStatus = 2;
                                                                        EWBYN = 1;
                                                                        sEWBNoCancelled = objeway.ewbNo;
                                                                        EWBDate = "";
                                                                        objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBReason", "7", ref sValidation);
                                                                        objBLEInvoice.UpdateEInvoiceEWBStatus(iCompanyId, objewbgendata.iId, objewbgendata.iStatus, 0, ref sValidation);
                                                                        strEWBErrMsg = "e-Waybill No [" + sEWBNoCancelled + "] is cancelled successfully";
                                                                    }
                                                                }
                                                                if (blnAction1)
                                                                {
                                                                    blnEWBCancelled = objBLEInvoice.EInvoiceEWayBillCancelAPI(objEINV, strkeyValue, ref rsp_eway_result, ref sValidation);

                                                                    if (blnEWBCancelled)
                                                                    {
                                                                        EWBYN = 1;
                                                                        objewbgendata.sEWayBillCancelDate = string.IsNullOrWhiteSpace(rsp_eway_result.cancelDate) ? "" : rsp_eway_result.cancelDate;
                                                                        objewbgendata.iEWayBillStatus = 0;
                                                                        objewbgendata.iStatus = 2;
                                                                        EWBDate = rsp_eway_result.cancelDate;
                                                                        sValidation = string.Empty;
                                                                        objBLEInvoice.SaveGenEInvoiceData(iCompanyId, objewbgendata, ref sValidation);
                                                                        sEWBNoCancelled = rsp_eway_result.ewayBillNo;
                                                                        strEWBErrMsg = "e-Waybill No [" + sEWBNoCancelled + "] is cancelled successfully";
                                                                    }
                                                                    else
                                                                    {
                                                                        strEWBErrMsg = sValidation;
                                                                    }
                                                                }
                                                            }
                                                            #endregion
                                                        }
                                                    }
                                                }
                                            }

                                            if (!string.IsNullOrWhiteSpace(strEWBErrMsg))
                                            {
                                                if (blnHomePageInput)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(EWBDate))
                                                    {
                                                        objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBReason", "7", ref sValidation);
                                                        objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBCancelDt", EWBDate, ref sValidation);
                                                    }
                                                }
                                                return Json(new { iEWBYN = EWBYN, sEWBCancelDt = EWBDate, data = "eWaybill", eInvoice = "0", msg = strEWBErrMsg });
                                            }
                                        }
                                        else
                                        {
                                            if (objewbgendata.iId > 0 && objewbgendata.iEWayBillStatus == 1)
                                            {
                                                string sEWayValidUpTo = string.Empty;
                                                objewbgendata.sEWayBillNo = string.IsNullOrWhiteSpace(objewbgendata.sEWayBillNo) ? "" : objewbgendata.sEWayBillNo;
                                                objewbgendata.sEWayBillGenDt = string.IsNullOrWhiteSpace(objewbgendata.sEWayBillGenDt) ? "" : objewbgendata.sEWayBillGenDt;
                                                objewbgendata.sEWayBillValiduptoDt = string.IsNullOrWhiteSpace(objewbgendata.sEWayBillValiduptoDt) ? "" : objewbgendata.sEWayBillValiduptoDt;
                                                if (string.IsNullOrWhiteSpace(objewbgendata.sEWayBillValiduptoDt))
                                                {
                                                    if (lstheader.Where(x => x.sFieldName == "EWBValiduptoDt").ToList().Count() > 0)
                                                    {
                                                        sEWayValidUpTo = Convert.ToString(lstheader.Where(x => x.sFieldName == "EWBValiduptoDt").ToList()[0].FieldValue);
                                                        if (!string.IsNullOrWhiteSpace(sEWayValidUpTo))
                                                        {
                                                            objewbgendata.sEWayBillValiduptoDt = sEWayValidUpTo;
                                                        }
                                                    }
                                                }
                                                if (!string.IsNullOrWhiteSpace(objewbgendata.sEWayBillNo))
                                                {
                                                    blnUpdate = true;
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWaybillNo", objewbgendata.sEWayBillNo, ref sValidation);
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBGenDt", objewbgendata.sEWayBillGenDt, ref sValidation);
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBValiduptoDt", objewbgendata.sEWayBillValiduptoDt, ref sValidation);
                                                    objEWBGenData = objewbgendata;
                                                }
                                            }
                                            else if (objewbgendata.iId > 0 && (objewbgendata.iEWayBillStatus == 0 || objewbgendata.iEWayBillStatus == 2))
                                            {
                                                string sEwayBillReasonFieldValue = string.Empty;
                                                string sEwayBillCancelDateFieldValue = string.Empty;

                                                if (lstheader.Where(x => x.sFieldName == "EWBReason").ToList().Count() > 0)
                                                {
                                                    sEwayBillReasonFieldValue = Convert.ToString(lstheader.Where(x => x.sFieldName == "EWBReason").ToList()[0].FieldValue);
                                                }
                                                if (lstheader.Where(x => x.sFieldName == "EWBCancelDt").ToList().Count() > 0)
                                                {
                                                    sEwayBillCancelDateFieldValue = Convert.ToString(lstheader.Where(x => x.sFieldName == "EWBCancelDt").ToList()[0].FieldValue);
                                                }
                                                if (string.IsNullOrWhiteSpace(sEwayBillCancelDateFieldValue))
                                                {
                                                    blnUpdate = true;
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBCancelDt", objewbgendata.sEWayBillCancelDate, ref sValidation);
                                                    objewbgendata.sEWayBillCancelDate = string.IsNullOrWhiteSpace(objewbgendata.sEWayBillCancelDate) ? "" : objewbgendata.sEWayBillCancelDate;
                                                }
                                                else
                                                {
                                                    objewbgendata.sEWayBillCancelDate = sEwayBillCancelDateFieldValue;
                                                }

                                                if (string.IsNullOrWhiteSpace(sEwayBillReasonFieldValue))
                                                {
                                                    blnUpdate = true;
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBReason", "7", ref sValidation);
                                                    objewbgendata.sEWayBillCancelReason = "7";
                                                }
                                                else
                                                {
                                                    objewbgendata.sEWayBillCancelReason = sEwayBillReasonFieldValue;
                                                }
                                                if (blnUpdate)
                                                {
                                                    objEWBGenData = objewbgendata;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion EInvoice_EWayBill

                        if (bHomePage || bSuspend)
                        {
                            return Json(new { data = "success", msg = "" });
                        }

                        if (bValidationGST | bEInvoice)
                        {
                            List<List<MetaDataRows>> lstDictRows = objvoucher.data.body.rows;

                            #region Tax Payer Code and Country Code
                            if (objPref.iTag > 0)
                            {
                                int imetagtype = 0;
                                string LinkMasterTableName = objBLGen.GetMasterTableName(iCompanyId, objPref.iTag, ref sValidation);
                                string sTagName = LinkMasterTableName.Substring((LinkMasterTableName.LastIndexOf("_") + 1));
                                if (lstMastersInfo.Where(x => x.ID == objPref.iTag).Count() > 0)
                                {
                                    sTagName = lstMastersInfo.Where(x => x.ID == objPref.iTag).ToList()[0].Name;
                                }
                                String sMEGSTIN = string.Empty;
                                int iMETag = 0;
                                if (!string.IsNullOrEmpty(LinkMasterTableName))
                                {
                                    var lstPan = lstheader.Where(x => x.sFieldName == sTagName).ToList();
                                    if (lstPan.Count > 0)
                                    {
                                        iMETag = Convert.ToInt32(lstPan[0].FieldValue);
                                        decimal dAggregateTurnOverLFY = 0;
                                        decimal dAggregateTurnOverLFYInvoice = 0;
                                        imetagtype = objBLGen.GetMETagTypeofTaxpayersGSTIN(iCompanyId, objPref.iTag, iMETag, ref sMEGSTIN, ref sValidation, ref dAggregateTurnOverLFY, ref dAggregateTurnOverLFYInvoice);
                                        iTaxPayerType = objBLGen.GetMultiEnityTagTypeOfTaxpayer(iCompanyId, objPref.iTag, iMETag, ref sValidation);
                                        if (dAggregateTurnOverLFY <= 0)
                                        {
                                            lstErrMsg.Add("Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory in " + sTagName + "..");
                                        }
                                        objPref.fAggregateTurnOverLFY = dAggregateTurnOverLFY;
                                        iPlaceOfSupplyMasterId = objBLGen.GetMEPOSMasterId(iCompanyId, objPref.iTag, iMETag, ref sValidation);
                                    }
                                    else
                                    {
                                        lstErrMsg.Add("Multi Enity Tag (" + sTagName + ") is not defined..");
                                    }
                                }
                                if (string.IsNullOrEmpty(sMEGSTIN))
                                {
                                    lstErrMsg.Add("GSTIN is mandatory in " + sTagName + "..");
                                }
                                else
                                {
                                    if (imetagtype == 9)
                                    {
                                        if (!objBussinessEntities.IsValidUIN(sMEGSTIN))
                                        {
                                            lstErrMsg.Add("GSTIN is not valid in " + sTagName + "..");
                                        }
                                    }
                                    else
                                    {
                                        if (!objBussinessEntities.IsValidGSTIN(sMEGSTIN))
                                        {
                                            lstErrMsg.Add("GSTIN is not valid in " + sTagName + "..");
                                        }
                                    }

                                    string sCheckProvisionalGSTIN = objBLGen.ValidateGSTINState_Damanand_Diu(iDateAsInt, sMEGSTIN, 0);

                                    if (!string.IsNullOrEmpty(sCheckProvisionalGSTIN))
                                    {
                                        lstErrMsg.Add(sCheckProvisionalGSTIN + sTagName + "..");
                                    }
                                }

                                if (bEInvoice)
                                {
                                    bool bIsGroup = false;
                                    decimal dAggregateTurnOverLFY = 0;
                                    decimal dAggregateTurnOverAprJun = 0;
                                    string sMultiEntGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iMETag, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sValidation);
                                    sValidation = string.Empty;
                                    GSTEInvoice objgsteinvoice = objBLGen.GetEInvoiceTagCredentialsByGSTIN(iCompanyId, sMultiEntGSTIN, ref sValidation);
                                    if (objgsteinvoice != null && objgsteinvoice.iTagMasterId > 0)
                                    {
                                        objeinv.sUserName = objgsteinvoice.sUserName;
                                        objeinv.sPassword = objgsteinvoice.sPassword;
                                        objeinv.sGSTIN = objgsteinvoice.sGSTIN;
                                    }
                                }
                            }
                            else
                            {
                                iPlaceOfSupplyMasterId = objPref.iStateName;
                            }

                            List<Header> lstpos = lstheader.Where(x => x.sFieldName == "IsIGST").ToList();
                            if (lstpos.Count > 0)
                            {
                                IsIGSTvalue = Convert.ToString(lstpos[0].FieldValue);
                                if (int.TryParse(IsIGSTvalue, out IsIGST)) { };
                            }

                            #endregion

                            List<VoucherMapping> lstSections = objBLPref.GetSectionsDataforInvoiceValidation(iCompanyId, ref sValidation);

                            if (lstSections != null)
                            {
                                int iCount = lstSections.Where(x => x.iVoucherType == iVoucherType).Count();
                                if (iCount > 0)
                                {
                                    lstVoucher = lstSections.Where(x => x.iVoucherType == iVoucherType).ToList();

                                    iCount = lstVoucher[0].iVMCount;
                                    Boolean bIsExportType = lstVoucher[0].IsExportType;
                                    String sSectionName = lstVoucher[0].sSectionName;

                                    int iExpType = -1;
                                    String sTaxSection = String.Empty;

                                    #region Invoice No validation

                                    if (!objBussinessEntities.IsValidVoucherNo(sVoucherNo))
                                    {
                                        lstErrMsg.Add("Document Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters..");
                                    }

                                    DateTime dtToday = DateTime.Now;
                                    string sToday = (dtToday.Day.ToString().Length == 1 ? "0" + dtToday.Day : dtToday.Day.ToString()) + "/" + (dtToday.Month.ToString().Length == 1 ? "0" + dtToday.Month : dtToday.Month.ToString()) + "/" + dtToday.Year;
                                    long datefromtime = objBLDate.DateToInt(objBLDate.StringToDate(sToday));
                                    if (iDateAsInt > datefromtime)
                                    {
                                        lstErrMsg.Add("The document date should not be future date");
                                    }

                                    #region GSTIN is active in e-Invoice Portal validation.
                                    if (bEInvoice)
                                    {
                                        List<string> lsteinvoice = objBLEInvoice.GetEInvoiceDocType(iCompanyId, sVoucherNo, ref sValidation);
                                        if (lsteinvoice != null && lsteinvoice.Count > 0)
                                        {
                                            string sVoucherDocType = "INV";
                                            if (lstVoucher[0].sSectionName == "CN-Sales")
                                            {
                                                sVoucherDocType = "CRN";
                                            }
                                            else if (lstVoucher[0].sSectionName == "DN-Sales")
                                            {
                                                sVoucherDocType = "DBN";
                                            }

                                            if (lsteinvoice.Where(x => x == sVoucherDocType).Count() > 1)
                                            {
                                                return Json(new { data = "eInvoice", iEInv = "0", sIRN = "e-Invoice already generated for this Voucher No." });
                                            }
                                        }
                                    }
                                    #endregion

                                    #endregion

                                    if (lstVoucher[0].sSectionName.ToString() != "Refund Voucher")
                                    {
                                        if (lstheader.Where(x => x.sFieldName == "PlaceofSupply").ToList().Count() > 0)
                                        {
                                            iPAN = 0;
                                            string stPOSName = Convert.ToString(lstheader.Where(x => x.sFieldName == "PlaceofSupply").ToList()[0].FieldValue);
                                            if (int.TryParse(stPOSName, out iPAN)) { };
                                            if (iPAN <= 0)
                                            {
                                                lstErrMsg.Add("Place of Supply is not selected..");
                                            }
                                            else
                                            {
                                                igstinstate = iPAN;
                                                string sPlaceOfSupply = objBLGen.ValidateGSTINState_Damanand_Diu(iDateAsInt, "", iPAN);
                                                if (!string.IsNullOrEmpty(sPlaceOfSupply))
                                                {
                                                    lstErrMsg.Add(sPlaceOfSupply + "in Place of Supply field..");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            lstErrMsg.Add("Place of Supply field is not exist in header..");
                                        }
                                    }

                                    if (lstVoucher[0].bValidateGSTINfromVoucher)
                                    {
                                        if (lstheader.Where(x => x.sFieldName == "VendorName").ToList().Count() > 0)
                                        {
                                            string stVendorName = Convert.ToString(lstheader.Where(x => x.sFieldName == "VendorName").ToList()[0].FieldValue);
                                            if (String.IsNullOrWhiteSpace(stVendorName))
                                            {
                                                lstErrMsg.Add("Vendor Name is mandatory..");
                                            }
                                        }
                                        else
                                        {
                                            lstErrMsg.Add("Vendor Name field is not exist in header..");
                                        }

                                        if (lstheader.Where(x => x.sFieldName == "GSTIN").ToList().Count() > 0)
                                        {
                                            sGSTIN = Convert.ToString(lstheader.Where(x => x.sFieldName == "GSTIN").ToList()[0].FieldValue);
                                        }
                                        else
                                        {
                                            lstErrMsg.Add("GSTIN field is not exist in header..");
                                        }

                                        if (lstheader.Where(x => x.sFieldName == "GSTINState").ToList().Count() > 0)
                                        {
                                            iPAN = 0;
                                            string stGSTINState = Convert.ToString(lstheader.Where(x => x.sFieldName == "GSTINState").ToList()[0].FieldValue);
                                            if (int.TryParse(stGSTINState, out iPAN)) { };
                                            if (iPAN <= 0)
                                            {
                                                lstErrMsg.Add("GSTIN State is not selected..");
                                            }
                                            else
                                            {
                                                string sGSTINState = objBLGen.ValidateGSTINState_Damanand_Diu(iDateAsInt, "", iPAN);
                                                if (!string.IsNullOrEmpty(sGSTINState))
                                                {
                                                    lstErrMsg.Add(sGSTINState + "in GSTIN State field..");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            lstErrMsg.Add("GSTIN State field is not exist in header..");
                                        }
                                    }

                                    if (bValidationGST)
                                    {
                                        #region Account Master Vendor/Customer/General_Ledger All filed validations
                                        if (lstVoucher[0].iVType <= 6)
                                        {
                                            iPAN = 0;
                                            string stAcCode = string.Empty;
                                            if (lstVoucher[0].iVType == 1 || lstVoucher[0].iVType == 3)
                                            {
                                                stAcCode = Convert.ToString(lstheader.Where(x => x.sFieldName == "CustomerAC").ToList()[0].FieldValue);
                                            }
                                            else if (lstVoucher[0].iVType == 2 || lstVoucher[0].iVType == 4)
                                            {
                                                stAcCode = Convert.ToString(lstheader.Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue);
                                            }
                                            else if (lstVoucher[0].iVType >= 5 && lstVoucher[0].iVType <= 8)
                                            {
                                                stAcCode = Convert.ToString(lstheader.Where(x => x.sFieldName == "Account").ToList()[0].FieldValue);
                                            }
                                            if (int.TryParse(stAcCode, out iPAN)) { };
                                            if (iPAN > 0)
                                            {
                                                MAccount objaccount = null;
                                                if (iSubLedgerMasterId > 0)
                                                {
                                                    objaccount = objGeneral.GetSubLedgerMasterDetails(iSubLedgerMasterId, ref sValidation);
                                                }
                                                else
                                                {
                                                    objaccount = objGeneral.GetAccountMasterDetails(iPAN, ref sValidation);
                                                }

                                                String strcheck = "in Account Master";
                                                if (lstVoucher[0].iVType != 1 && lstVoucher[0].iVType != 3 && lstVoucher[0].bValidateGSTINfromVoucher
                                                    && (lstVoucher[0].sSectionName.ToString() == "CN-Purchase" || lstVoucher[0].sSectionName.ToString() == "DN-Purchase" || lstVoucher[0].sSectionName.ToString() == "B2B"))
                                                {
                                                    objaccount.GSTIN = sGSTIN;
                                                    objaccount.Name = "Voucher level";
                                                    strcheck = "in voucher level";
                                                }
                                                if (lstVoucher[0].iVType != 2 && lstVoucher[0].iVType != 4 && bShip && (lstVoucher[0].sSectionName.ToString() == "CN-Sales" || lstVoucher[0].sSectionName.ToString() == "DN-Sales" || lstVoucher[0].sSectionName.ToString() == "B2B" || lstVoucher[0].sSectionName.ToString() == "B2C" || lstVoucher[0].sSectionName.ToString() == "EXP"))
                                                {
                                                    objaccount.GSTIN = sGSTIN_VAS;
                                                    objaccount.Name = sShippingTagName;
                                                    strcheck = "in Shipping details tag.";
                                                }

                                                string sAccountMaster = objBLGen.ValidateGSTINState_Damanand_Diu(iDateAsInt, objaccount.GSTIN, 0);
                                                if (!string.IsNullOrEmpty(sAccountMaster))
                                                {
                                                    lstErrMsg.Add(sAccountMaster + strcheck + "..");
                                                }

                                                if (objaccount != null)
                                                {
                                                    if (lstVoucher[0].iVType == 3 || lstVoucher[0].iVType == 4 || lstVoucher[0].iVType == 5 || lstVoucher[0].iVType == 6)
                                                    {
                                                        if (bLiteVersion)
                                                        {
                                                            if (objaccount.TypeofTaxpayer == 13)
                                                            {
                                                                objaccount.BusinessType = "B2C";
                                                            }
                                                            else if (objaccount.TypeofTaxpayer == 10)
                                                            {
                                                                objaccount.BusinessType = "EXP";
                                                            }
                                                        }

                                                        if (objaccount.BusinessType == "B2B")
                                                        {
                                                            if (!lstVoucher[0].bValidateGSTINfromVoucher)
                                                            {
                                                                if (objaccount.TypeofTaxpayer == 9)
                                                                {
                                                                    if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                    {
                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                    }
                                                                    else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                    {
                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                    {
                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                    }
                                                                    else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                    {
                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (lstVoucher[0].iVType <= 2)
                                                    {
                                                        if (objaccount.iAccountType == 1 || objaccount.iAccountType == 2 || objaccount.iAccountType == 5 || objaccount.iAccountType == 6 || objaccount.iAccountType == 7)
                                                        {
                                                            if (bLiteVersion)
                                                            {
                                                                if (lstVoucher[0].sSectionName == "EXP")
                                                                {
                                                                    if (lstheader.Where(x => x.sFieldName == "ex_tp").ToList().Count() > 0)
                                                                    {
                                                                        string exp_tp_value = Convert.ToString(lstheader.Where(x => x.sFieldName == "ex_tp").ToList()[0].FieldValue);
                                                                        if (int.TryParse(exp_tp_value, out iExpType)) { };

                                                                        if (iExpType == 4)
                                                                        {
                                                                            if (objaccount.BusinessType != "B2B" || (objaccount.TypeofTaxpayer != 2 && objaccount.TypeofTaxpayer != 0))
                                                                            {
                                                                                lstErrMsg.Add("Deemed exports is allowed only for a Customer account of B2B type with taxpayer type as Normal Tax Payer or Casual Tax Payer.");
                                                                            }
                                                                        }
                                                                        else if (iExpType == 2 || iExpType == 3)
                                                                        {
                                                                            if (objaccount.TypeofTaxpayer != (int)TaxPayerType.SEZSupplier && objaccount.TypeofTaxpayer != (int)TaxPayerType.SEZDeveloper)
                                                                            {
                                                                                lstErrMsg.Add("SEWP or SEWOP is allowed only with taxpayer type as SEZ Unit or SEZ Developer.");
                                                                            }
                                                                        }
                                                                        else if (iExpType == 1)
                                                                        {
                                                                            if (objaccount.TypeofTaxpayer != 10)
                                                                            {
                                                                                lstErrMsg.Add("WOPAY is allowed only with taxpayer type as Exporter/Importer.");
                                                                            }
                                                                        }
                                                                        if (iExpType <= 1)
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (iExpType == 2 || iExpType == 3)
                                                                            {
                                                                                bShipGSTIN = true;
                                                                            }

                                                                            if (objaccount.TypeofTaxpayer == 9)
                                                                            {
                                                                                if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                }
                                                                                else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                }
                                                                                else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        lstErrMsg.Add("Export Type field is not exist in header..");
                                                                    }
                                                                }
                                                                else if (lstVoucher[0].sSectionName == "IMP")
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                    {
                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                    }
                                                                }
                                                                else if (iCount > 1)
                                                                {
                                                                    if (objaccount.TypeofTaxpayer == 13)
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (objaccount.TypeofTaxpayer == 9)
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (lstVoucher[0].sSectionName == "B2B")
                                                                {
                                                                    if (objaccount.TypeofTaxpayer == 9)
                                                                    {
                                                                        if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                        }
                                                                        else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                        }
                                                                        else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                        }
                                                                    }
                                                                }
                                                                else if (lstVoucher[0].sSectionName == "B2C")
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                    {
                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (iCount > 1)
                                                                {
                                                                    int iBusinessType = 0;
                                                                    string sAccBusinessType = string.Empty;
                                                                    if (Convert.ToInt32(lstVoucher[0].bBTypeselection) == 0)
                                                                    {
                                                                        if (lstheader.Where(x => x.sFieldName == "BusinessTypes").ToList().Count() > 0)
                                                                        {
                                                                            sSectionName = Convert.ToString(lstheader.Where(x => x.sFieldName == "BusinessTypes").ToList()[0].FieldValue);
                                                                            if (int.TryParse(sSectionName, out iBusinessType)) { };

                                                                            if (iBusinessType == 0)
                                                                            {
                                                                                sSectionName = "B2B";
                                                                            }
                                                                            else if (iBusinessType == 1)
                                                                            {
                                                                                sSectionName = "B2C";
                                                                            }
                                                                            else if (iBusinessType == 2)
                                                                            {
                                                                                sSectionName = "EXP";
                                                                            }
                                                                            else if (iBusinessType == 3)
                                                                            {
                                                                                sSectionName = "IMP";
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            sSectionName = objaccount.BusinessType;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        sSectionName = objaccount.BusinessType;
                                                                    }
                                                                    sAccBusinessType = sSectionName;

                                                                    if (lstVoucher[0].iVType != 2 && lstVoucher[0].iVType != 4 && bShip && (lstVoucher[0].sSectionName.ToString() == "CN-Sales" || lstVoucher[0].sSectionName.ToString() == "DN-Sales" || sSectionName == "B2B"))
                                                                    {
                                                                        objaccount.GSTIN = sGSTIN_VAS;
                                                                        objaccount.Name = sShippingTagName;
                                                                    }
                                                                    if (lstVoucher[0].iVType == 1 && bIsExportType)
                                                                    {
                                                                        sSectionName = "EXP";
                                                                        sTaxSection = "EXP";
                                                                    }
                                                                    if (sSectionName == "B2B")
                                                                    {
                                                                        if (objaccount.TypeofTaxpayer == 9)
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                    }
                                                                    else if (sSectionName == "B2C")
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                        }
                                                                    }
                                                                    else if (sSectionName == "EXP")
                                                                    {
                                                                        if (lstheader.Where(x => x.sFieldName == "ex_tp").ToList().Count() > 0)
                                                                        {
                                                                            string exp_tp_value = Convert.ToString(lstheader.Where(x => x.sFieldName == "ex_tp").ToList()[0].FieldValue);
                                                                            if (int.TryParse(exp_tp_value, out iExpType)) { };

                                                                            if (iExpType == 4)
                                                                            {
                                                                                if (objaccount.BusinessType != "B2B" || (objaccount.TypeofTaxpayer != 2 && objaccount.TypeofTaxpayer != 0))
                                                                                {
                                                                                    lstErrMsg.Add("Deemed exports is allowed only for a Customer account of B2B type with taxpayer type as Normal Tax Payer or Casual Tax Payer.");
                                                                                }
                                                                            }
                                                                            else if (iExpType == 2 || iExpType == 3)
                                                                            {
                                                                                if (objaccount.TypeofTaxpayer != 8 && objaccount.TypeofTaxpayer != 14)
                                                                                {
                                                                                    lstErrMsg.Add("SEWP or SEWOP is allowed only with taxpayer type as SEZ Unit or SEZ Developer.");
                                                                                }
                                                                            }
                                                                            else if (iExpType == 1)
                                                                            {
                                                                                if (objaccount.TypeofTaxpayer != 10)
                                                                                {
                                                                                    lstErrMsg.Add("WOPAY is allowed only with taxpayer type as Exporter/Importer.");
                                                                                }
                                                                            }
                                                                            if (iExpType == 0 && sAccBusinessType != "B2B")
                                                                            {
                                                                                if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add("GSTIN must be empty.");
                                                                                }
                                                                            }
                                                                            else if (iExpType == 1)
                                                                            {
                                                                                if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (iExpType == 2 || iExpType == 3)
                                                                                {
                                                                                    bShipGSTIN = true;
                                                                                }

                                                                                if (objaccount.TypeofTaxpayer == 9)
                                                                                {
                                                                                    if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                    }
                                                                                    else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                    }
                                                                                    else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                    }
                                                                                }
                                                                            }

                                                                            if (iExpType == 0 && (sAccBusinessType == "B2B" || sAccBusinessType == "B2C"))
                                                                            {
                                                                                sSectionName = sAccBusinessType;
                                                                                sTaxSection = sAccBusinessType;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            lstErrMsg.Add("Export Type field is not exist in header..");
                                                                        }
                                                                    }
                                                                    else if (sSectionName == "IMP" && objaccount.TypeofTaxpayer != 8 && objaccount.TypeofTaxpayer != 14)
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN must be empty.");
                                                                        }
                                                                    }
                                                                    if (sSectionName == "IMP" && (objaccount.TypeofTaxpayer == 8 || objaccount.TypeofTaxpayer == 14))
                                                                    {
                                                                        if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    sTaxSection = lstVoucher[0].sSectionName;
                                                                    if (lstVoucher[0].sSectionName == "EXP")
                                                                    {
                                                                        if (lstheader.Where(x => x.sFieldName == "ex_tp").ToList().Count() > 0)
                                                                        {
                                                                            string exp_tp_value = Convert.ToString(lstheader.Where(x => x.sFieldName == "ex_tp").ToList()[0].FieldValue);
                                                                            if (int.TryParse(exp_tp_value, out iExpType)) { };

                                                                            if (iExpType == 4)
                                                                            {
                                                                                if (objaccount.BusinessType != "B2B" || (objaccount.TypeofTaxpayer != 2 && objaccount.TypeofTaxpayer != 0))
                                                                                {
                                                                                    lstErrMsg.Add("Deemed exports is allowed only for a Customer account of B2B type with taxpayer type as Normal Tax Payer or Casual Tax Payer.");
                                                                                }
                                                                            }
                                                                            else if (iExpType == 2 || iExpType == 3)
                                                                            {
                                                                                if (objaccount.TypeofTaxpayer != 8 && objaccount.TypeofTaxpayer != 14)
                                                                                {
                                                                                    lstErrMsg.Add("SEWP or SEWOP is allowed only with taxpayer type as SEZ Unit or SEZ Developer.");
                                                                                }
                                                                            }
                                                                            else if (iExpType == 1)
                                                                            {
                                                                                if (objaccount.TypeofTaxpayer != 10)
                                                                                {
                                                                                    lstErrMsg.Add("WOPAY is allowed only with taxpayer type as Exporter/Importer.");
                                                                                }
                                                                            }
                                                                            if (iExpType <= 1)
                                                                            {
                                                                                if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (iExpType == 2 || iExpType == 3)
                                                                                {
                                                                                    bShipGSTIN = true;
                                                                                }

                                                                                if (objaccount.TypeofTaxpayer == 9)
                                                                                {
                                                                                    if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                    }
                                                                                    else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                    }
                                                                                    else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            lstErrMsg.Add("Export Type field is not exist in header..");
                                                                        }
                                                                    }
                                                                    else if (lstVoucher[0].sSectionName == "IMP")
                                                                    {
                                                                        if (objaccount.TypeofTaxpayer == 8 || objaccount.TypeofTaxpayer == 14)
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty.");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN must be empty.");
                                                                            }
                                                                        }
                                                                    }
                                                                    else if (lstVoucher[0].sSectionName == "B2B")
                                                                    {
                                                                        if (objaccount.TypeofTaxpayer == 9)
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                    }
                                                                    else if (lstVoucher[0].sSectionName == "B2C")
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (bLiteVersion && lstVoucher[0].sVoucherName == "Sales Inclusive")
                                                            {
                                                                if (objaccount.iAccountType != 8 && objaccount.iAccountType != 37)
                                                                {
                                                                    lstErrMsg.Add("Account Type must be Customer,Vendor,Customer/Vendor,Cash,Assets or AssetsLiabilities..");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                lstErrMsg.Add("Account Type must be Customer,Vendor,Customer/Vendor or Cash..");
                                                            }
                                                        }
                                                    }
                                                    else if (lstVoucher[0].iVType == 7 || lstVoucher[0].iVType == 8)
                                                    {
                                                        if (objaccount.iAccountType != 5 && objaccount.iAccountType != 6 && objaccount.iAccountType != 7)
                                                        {
                                                            lstErrMsg.Add("Account Type must be Customer,Vendor,Customer/Vendor or Cash..");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        #endregion

                                        #region Export & Import validations
                                        if (iCount > 1)
                                        {
                                            if (sSectionName == "EXP")
                                            {
                                                if (lstVoucher[0].iVType == 1 && lstVoucher[0].IsExportType)
                                                {
                                                    if (lstheader.Where(x => x.sFieldName == "sbnum").ToList().Count() > 0)
                                                    {
                                                        string sStrVal = Convert.ToString(lstheader.Where(x => x.sFieldName == "sbnum").ToList()[0].FieldValue);
                                                        if (!string.IsNullOrWhiteSpace(sStrVal.Trim()))
                                                        {
                                                            if (sStrVal.Trim().Length < 3 || sStrVal.Trim().Length > 7)
                                                            {
                                                                lstErrMsg.Add("Shipping Bill No length min 3 and max 7 characters..");
                                                            }
                                                            else if (!objBussinessEntities.IsValidShippingBillNo(sStrVal.Trim()))
                                                            {
                                                                lstErrMsg.Add("Shipping BillNo is not valid..");
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lstErrMsg.Add("Shipping Bill No field is not exist in header..");
                                                    }

                                                    //Port Code
                                                    if (lstheader.Where(x => x.sFieldName == "sbpcode").ToList().Count() > 0)
                                                    {
                                                        string sStrVal = Convert.ToString(lstheader.Where(x => x.sFieldName == "sbpcode").ToList()[0].FieldValue);
                                                        if (!string.IsNullOrWhiteSpace(sStrVal.Trim()))
                                                        {
                                                            if (sStrVal.Trim().Length > 6)
                                                            {
                                                                lstErrMsg.Add("Port code length must be below 6 characters..");
                                                            }
                                                            else if (!objBussinessEntities.IsValidPortCode(sStrVal.Trim()))
                                                            {
                                                                lstErrMsg.Add("Port Code is not valid..");
                                                            }
                                                            else
                                                            {
                                                                if (!objBLGen.IsPortCodeExists(iCompanyId, sStrVal.Trim()))
                                                                {
                                                                    lstErrMsg.Add("Port Code(" + sStrVal.Trim() + ") not exists.");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lstErrMsg.Add("Port code field is not exist in header..");
                                                    }

                                                    if (bShipGSTIN)
                                                    {
                                                        List<Header> liststrs = lstheader.Where(x => x.sFieldName == "ClaimRefund").ToList();
                                                        if (liststrs.Count > 0)
                                                        {
                                                            string sStrVal = Convert.ToString(liststrs[0].FieldValue);
                                                            int st = 0;
                                                            if (int.TryParse(sStrVal, out st)) { };
                                                            if (st <= 0)
                                                            {
                                                                lstErrMsg.Add("Claim Refund value must be either Yes or No..");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lstErrMsg.Add("Claim Refund field is not exist in header..");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (lstVoucher[0].iVType == 1 && lstVoucher[0].IsExportType)
                                            {
                                                if (lstheader.Where(x => x.sFieldName == "sbnum").ToList().Count() > 0)
                                                {
                                                    string sStrVal = Convert.ToString(lstheader.Where(x => x.sFieldName == "sbnum").ToList()[0].FieldValue);
                                                    if (!string.IsNullOrWhiteSpace(sStrVal.Trim()))
                                                    {
                                                        if (sStrVal.Trim().Length < 3 || sStrVal.Trim().Length > 7)
                                                        {
                                                            lstErrMsg.Add("Shipping Bill No length min 3 and max 7 characters..");
                                                        }
                                                        else if (!objBussinessEntities.IsValidShippingBillNo(sStrVal.Trim()))
                                                        {
                                                            lstErrMsg.Add("Shipping BillNo is not valid..");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    lstErrMsg.Add("Shipping Bill No field is not exist in header..");
                                                }

                                                //Port Code
                                                if (lstheader.Where(x => x.sFieldName == "sbpcode").ToList().Count() > 0)
                                                {
                                                    string sStrVal = Convert.ToString(lstheader.Where(x => x.sFieldName == "sbpcode").ToList()[0].FieldValue);
                                                    if (!string.IsNullOrWhiteSpace(sStrVal.Trim()))
                                                    {
                                                        if (sStrVal.Trim().Length > 6)
                                                        {
                                                            lstErrMsg.Add("Port code length must be below 6 characters..");
                                                        }
                                                        else if (!objBussinessEntities.IsValidPortCode(sStrVal.Trim()))
                                                        {
                                                            lstErrMsg.Add("Port Code is not valid..");
                                                        }
                                                        else
                                                        {
                                                            if (!objBLGen.IsPortCodeExists(iCompanyId, sStrVal.Trim()))
                                                            {
                                                                lstErrMsg.Add("Port Code(" + sStrVal.Trim() + ") not exists.");
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    lstErrMsg.Add("Port code field is not exist in header..");
                                                }
                                            }
                                        }

                                        if (lstVoucher[0].sSectionName == "CN-Sales" || lstVoucher[0].sSectionName == "DN-Sales")
                                        {
                                            if (lstheader.Where(x => x.sFieldName == "SupplyNoteType").ToList().Count() > 0)
                                            {
                                                decimal dSupNoteType = 0;
                                                string sSupplyNoteType = Convert.ToString(lstheader.Where(x => x.sFieldName == "SupplyNoteType").ToList()[0].FieldValue);
                                                if (decimal.TryParse(sSupplyNoteType, out dSupNoteType)) { };
                                                if (dSupNoteType <= 0)
                                                {
                                                    lstErrMsg.Add("Supply Note Type is not selected..");
                                                }
                                            }
                                            else
                                            {
                                                lstErrMsg.Add("Supply Note Type field is not exist in header..");
                                            }
                                        }
                                        #endregion
                                    }

                                    #region Account Master & Sub Ledger-2 validation
                                    eInvGetGSTINDetails objActionBuy = new eInvGetGSTINDetails();
                                    int iSubLedgerType = 0;
                                    if (bEInvoice)
                                    {
                                        Boolean blnEInv = true;
                                        int iAccountMasterPreMapping = 0;
                                        string sBusinesstype = string.Empty;

                                        if (lstVoucher[0].iVType == 1 || lstVoucher[0].sSectionName == "CN-Sales" || lstVoucher[0].sSectionName == "DN-Sales")
                                        {
                                            iPAN = 0;
                                            string stAcCode = string.Empty;
                                            if (lstVoucher[0].iVType == 1 || lstVoucher[0].iVType == 3)
                                            {
                                                stAcCode = Convert.ToString(lstheader.Where(x => x.sFieldName == "CustomerAC").ToList()[0].FieldValue);
                                            }
                                            else if (lstVoucher[0].iVType == 2 || lstVoucher[0].iVType == 4)
                                            {
                                                stAcCode = Convert.ToString(lstheader.Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue);
                                            }
                                            else if (lstVoucher[0].iVType >= 5 && lstVoucher[0].iVType <= 8)
                                            {
                                                stAcCode = Convert.ToString(lstheader.Where(x => x.sFieldName == "Account").ToList()[0].FieldValue);
                                            }
                                            if (int.TryParse(stAcCode, out iPAN)) { };
                                            if (iPAN > 0)
                                            {
                                                iAccountMasterPreMapping = iPAN;
                                                MAccount objaccount = null;
                                                if (iSubLedgerMasterId > 0)
                                                {
                                                    objaccount = objGeneral.GetSubLedgerMasterDetails(iSubLedgerMasterId, ref sValidation);
                                                }
                                                else
                                                {
                                                    objaccount = objGeneral.GetAccountMasterDetails(iPAN, ref sValidation);
                                                }

                                                String strcheck = "in Account Master";
                                                if (lstVoucher[0].iVType != 1 && lstVoucher[0].iVType != 3 && lstVoucher[0].bValidateGSTINfromVoucher
                                                        && (lstVoucher[0].sSectionName.ToString() == "CN-Purchase" || lstVoucher[0].sSectionName.ToString() == "DN-Purchase" || lstVoucher[0].sSectionName.ToString() == "B2B"))
                                                {
                                                    objaccount.GSTIN = sGSTIN;
                                                    objaccount.Name = "Voucher level";
                                                    strcheck = "in voucher level";
                                                }
                                                if (lstVoucher[0].iVType != 2 && lstVoucher[0].iVType != 4 && bShip && (lstVoucher[0].sSectionName.ToString() == "CN-Sales" || lstVoucher[0].sSectionName.ToString() == "DN-Sales" || lstVoucher[0].sSectionName.ToString() == "B2B" || lstVoucher[0].sSectionName.ToString() == "B2C" || lstVoucher[0].sSectionName.ToString() == "EXP"))
                                                {
                                                    objaccount.GSTIN = sGSTIN_VAS;
                                                    objaccount.Name = sShippingTagName;
                                                    strcheck = "in Shipping details tag.";
                                                }
                                                string sAccountMaster = objBLGen.ValidateGSTINState_Damanand_Diu(iDateAsInt, objaccount.GSTIN, 0);
                                                if (!string.IsNullOrEmpty(sAccountMaster))
                                                {
                                                    lstErrMsg.Add(sAccountMaster + strcheck + "..");
                                                }

                                                if (objaccount != null)
                                                {
                                                    if (lstVoucher[0].sSectionName == "CN-Sales" || lstVoucher[0].sSectionName == "DN-Sales")
                                                    {
                                                        List<Header> liststrs = lstheader.Where(x => x.sFieldName == "SupplyNoteType").ToList();
                                                        if (liststrs.Count > 0)
                                                        {
                                                            string sStrVal = Convert.ToString(liststrs[0].FieldValue);
                                                            if (int.TryParse(sStrVal, out iSubLedgerType)) { };
                                                            if (iSubLedgerType <= 0)
                                                            {
                                                                return Json(new { data = "eInvoice", iEInv = "0", sIRN = "Supply Note Type is not selected." });
                                                            }
                                                            if (iSubLedgerType == 1 || iSubLedgerType == 6 || iSubLedgerType == 7)
                                                            {
                                                                if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                {
                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                }
                                                                else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                {
                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                }
                                                            }
                                                            else if (iSubLedgerType == 2 || iSubLedgerType == 3)
                                                            {
                                                                blnEInv = false;
                                                                if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                {
                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                }
                                                            }
                                                            else if (iSubLedgerType == 4 || iSubLedgerType == 5)
                                                            {
                                                                if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                {
                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lstErrMsg.Add("Supply Note Type field is not exist in header..");
                                                        }
                                                    }
                                                    else if (lstVoucher[0].iVType == 1)
                                                    {
                                                        if (objaccount.iAccountType == 1 || objaccount.iAccountType == 5 || objaccount.iAccountType == 6 || objaccount.iAccountType == 7)
                                                        {
                                                            if (bLiteVersion)
                                                            {
                                                                if (lstVoucher[0].sSectionName == "EXP")
                                                                {
                                                                    if (lstheader.Where(x => x.sFieldName == "ex_tp").ToList().Count() > 0)
                                                                    {
                                                                        string exp_tp_value = Convert.ToString(lstheader.Where(x => x.sFieldName == "ex_tp").ToList()[0].FieldValue);
                                                                        if (int.TryParse(exp_tp_value, out iExpType)) { };

                                                                        if (iExpType == 4)
                                                                        {
                                                                            if (objaccount.BusinessType != "B2B" || (objaccount.TypeofTaxpayer != 2 && objaccount.TypeofTaxpayer != 0))
                                                                            {
                                                                                lstErrMsg.Add("Deemed exports is allowed only for a Customer account of B2B type with taxpayer type as Normal Tax Payer or Casual Tax Payer.");
                                                                            }
                                                                        }
                                                                        else if (iExpType == 2 || iExpType == 3)
                                                                        {
                                                                            if (objaccount.TypeofTaxpayer != 8 && objaccount.TypeofTaxpayer != 14)
                                                                            {
                                                                                lstErrMsg.Add("SEWP or SEWOP is allowed only with taxpayer type as SEZ Unit or SEZ Developer.");
                                                                            }
                                                                        }
                                                                        else if (iExpType == 1)
                                                                        {
                                                                            if (objaccount.TypeofTaxpayer != 10)
                                                                            {
                                                                                lstErrMsg.Add("WOPAY is allowed only with taxpayer type as Exporter/Importer.");
                                                                            }
                                                                        }
                                                                        if (iExpType <= 1)
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (iExpType == 2 || iExpType == 3)
                                                                            {
                                                                                bShipGSTIN = true;
                                                                            }

                                                                            if (objaccount.TypeofTaxpayer == 9)
                                                                            {
                                                                                if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                }
                                                                                else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                }
                                                                                else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        lstErrMsg.Add("Export Type field is not exist in header..");
                                                                    }
                                                                }
                                                                else if (lstVoucher[0].sSectionName == "IMP")
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                    {
                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                    }
                                                                }
                                                                else if (iCount > 1)
                                                                {
                                                                    if (objaccount.TypeofTaxpayer == 13)
                                                                    {
                                                                        blnEInv = false;
                                                                        if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (objaccount.TypeofTaxpayer == 9)
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (lstVoucher[0].sSectionName == "B2B")
                                                                {
                                                                    if (objaccount.TypeofTaxpayer == 9)
                                                                    {
                                                                        if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                        }
                                                                        else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                        }
                                                                        else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                        }
                                                                    }
                                                                }
                                                                else if (lstVoucher[0].sSectionName == "B2C")
                                                                {
                                                                    blnEInv = false;
                                                                    if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                    {
                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (iCount > 1)
                                                                {
                                                                    int iBusinessType = 0;
                                                                    if (Convert.ToInt32(lstVoucher[0].bBTypeselection) == 0)
                                                                    {
                                                                        if (lstheader.Where(x => x.sFieldName == "BusinessTypes").ToList().Count() > 0)
                                                                        {
                                                                            sSectionName = Convert.ToString(lstheader.Where(x => x.sFieldName == "BusinessTypes").ToList()[0].FieldValue);
                                                                            if (int.TryParse(sSectionName, out iBusinessType)) { };

                                                                            if (iBusinessType == 0)
                                                                            {
                                                                                sSectionName = "B2B";
                                                                            }
                                                                            else if (iBusinessType == 1)
                                                                            {
                                                                                sSectionName = "B2C";
                                                                            }
                                                                            else if (iBusinessType == 2)
                                                                            {
                                                                                sSectionName = "EXP";
                                                                            }
                                                                            else if (iBusinessType == 3)
                                                                            {
                                                                                sSectionName = "IMP";
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            sSectionName = objaccount.BusinessType;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        sSectionName = objaccount.BusinessType;
                                                                    }
                                                                    sBusinesstype = sSectionName;

                                                                    if (lstVoucher[0].iVType != 2 && lstVoucher[0].iVType != 4 && bShip && (lstVoucher[0].sSectionName.ToString() == "CN-Sales" || lstVoucher[0].sSectionName.ToString() == "DN-Sales" || sSectionName == "B2B"))
                                                                    {
                                                                        objaccount.GSTIN = sGSTIN_VAS;
                                                                        objaccount.Name = sShippingTagName;
                                                                    }
                                                                    if (lstVoucher[0].iVType == 1 && bIsExportType)
                                                                    {
                                                                        sSectionName = "EXP";
                                                                        sTaxSection = "EXP";
                                                                    }
                                                                    if (sSectionName == "B2B")
                                                                    {
                                                                        if (objaccount.TypeofTaxpayer == 9)
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                    }
                                                                    else if (sSectionName == "B2C")
                                                                    {
                                                                        blnEInv = false;
                                                                        if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                        }
                                                                    }
                                                                    else if (sSectionName == "EXP")
                                                                    {
                                                                        if (lstheader.Where(x => x.sFieldName == "ex_tp").ToList().Count() > 0)
                                                                        {
                                                                            string exp_tp_value = Convert.ToString(lstheader.Where(x => x.sFieldName == "ex_tp").ToList()[0].FieldValue);
                                                                            if (int.TryParse(exp_tp_value, out iExpType)) { };

                                                                            if (iExpType == 4)
                                                                            {
                                                                                if (objaccount.BusinessType != "B2B" || (objaccount.TypeofTaxpayer != 2 && objaccount.TypeofTaxpayer != 0))
                                                                                {
                                                                                    lstErrMsg.Add("Deemed exports is allowed only for a Customer account of B2B type with taxpayer type as Normal Tax Payer or Casual Tax Payer.");
                                                                                }
                                                                            }
                                                                            else if (iExpType == 2 || iExpType == 3)
                                                                            {
                                                                                if (objaccount.TypeofTaxpayer != 8 && objaccount.TypeofTaxpayer != 14)
                                                                                {
                                                                                    lstErrMsg.Add("SEWP or SEWOP is allowed only with taxpayer type as SEZ Unit or SEZ Developer.");
                                                                                }
                                                                            }
                                                                            else if (iExpType == 1)
                                                                            {
                                                                                if (objaccount.TypeofTaxpayer != 10)
                                                                                {
                                                                                    lstErrMsg.Add("WOPAY is allowed only with taxpayer type as Exporter/Importer.");
                                                                                }
                                                                            }
                                                                            if (iExpType == 0 && sBusinesstype != "B2B")
                                                                            {
                                                                                if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add("GSTIN must be empty.");
                                                                                }
                                                                            }
                                                                            else if (iExpType == 1)
                                                                            {
                                                                                if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (iExpType == 2 || iExpType == 3)
                                                                                {
                                                                                    bShipGSTIN = true;
                                                                                }

                                                                                if (objaccount.TypeofTaxpayer == 9)
                                                                                {
                                                                                    if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                    }
                                                                                    else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                    }
                                                                                    else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                    }
                                                                                }
                                                                            }

                                                                            if (iExpType == 0 && (sBusinesstype == "B2B" || sBusinesstype == "B2C"))
                                                                            {
                                                                                sSectionName = sBusinesstype;
                                                                                sTaxSection = sBusinesstype;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            lstErrMsg.Add("Export Type field is not exist in header..");
                                                                        }
                                                                    }
                                                                    else if (sSectionName == "IMP" && objaccount.TypeofTaxpayer != 8 && objaccount.TypeofTaxpayer != 14)
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN must be empty.");
                                                                        }
                                                                    }
                                                                    if (sSectionName == "IMP" && (objaccount.TypeofTaxpayer == 8 || objaccount.TypeofTaxpayer == 14))
                                                                    {
                                                                        if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    sTaxSection = lstVoucher[0].sSectionName;
                                                                    if (lstVoucher[0].sSectionName == "EXP")
                                                                    {
                                                                        if (lstheader.Where(x => x.sFieldName == "ex_tp").ToList().Count() > 0)
                                                                        {
                                                                            string exp_tp_value = Convert.ToString(lstheader.Where(x => x.sFieldName == "ex_tp").ToList()[0].FieldValue);
                                                                            if (int.TryParse(exp_tp_value, out iExpType)) { };

                                                                            if (iExpType == 4)
                                                                            {
                                                                                if (objaccount.BusinessType != "B2B" || (objaccount.TypeofTaxpayer != 2 && objaccount.TypeofTaxpayer != 0))
                                                                                {
                                                                                    lstErrMsg.Add("Deemed exports is allowed only for a Customer account of B2B type with taxpayer type as Normal Tax Payer or Casual Tax Payer.");
                                                                                }
                                                                            }
                                                                            else if (iExpType == 2 || iExpType == 3)
                                                                            {
                                                                                if (objaccount.TypeofTaxpayer != 8 && objaccount.TypeofTaxpayer != 14)
                                                                                {
                                                                                    lstErrMsg.Add("SEWP or SEWOP is allowed only with taxpayer type as SEZ Unit or SEZ Developer.");
                                                                                }
                                                                            }
                                                                            else if (iExpType == 1)
                                                                            {
                                                                                if (objaccount.TypeofTaxpayer != 10)
                                                                                {
                                                                                    lstErrMsg.Add("WOPAY is allowed only with taxpayer type as Exporter/Importer.");
                                                                                }
                                                                            }
                                                                            if (iExpType <= 1)
                                                                            {
                                                                                if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                {
                                                                                    lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (iExpType == 2 || iExpType == 3)
                                                                                {
                                                                                    bShipGSTIN = true;
                                                                                }

                                                                                if (objaccount.TypeofTaxpayer == 9)
                                                                                {
                                                                                    if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                    }
                                                                                    else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                                    }
                                                                                    else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                                    {
                                                                                        lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            lstErrMsg.Add("Export Type field is not exist in header..");
                                                                        }
                                                                    }
                                                                    else if (lstVoucher[0].sSectionName == "IMP")
                                                                    {
                                                                        if (objaccount.TypeofTaxpayer == 8 || objaccount.TypeofTaxpayer == 14)
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty.");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN must be empty.");
                                                                            }
                                                                        }
                                                                    }
                                                                    else if (lstVoucher[0].sSectionName == "B2B")
                                                                    {
                                                                        if (objaccount.TypeofTaxpayer == 9)
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (String.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN can not be empty..");
                                                                            }
                                                                            else if (!objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(objaccount.Name + " GSTIN is not valid..");
                                                                            }
                                                                        }
                                                                    }
                                                                    else if (lstVoucher[0].sSectionName == "B2C")
                                                                    {
                                                                        blnEInv = false;
                                                                        if (!string.IsNullOrWhiteSpace(objaccount.GSTIN.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(objaccount.Name + " GSTIN must be empty..");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        if (sSectionName == "B2C")
                                                        {
                                                            GenEInvoiceData objeinvgeninvdata = objBLEInvoice.GetGenEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref sValidation);
                                                            if (objeinvgeninvdata.iId > 0 && objeinvgeninvdata.iStatus == 1)
                                                            {
                                                                sValidation = "Invoice No. '" + sVoucherNo + "' was earlier raised for Einvoice and cancelled. Same Invoice no. cannot be used. ";
                                                                return Json(new { data = "eInvoice", iEInv = "0", sIRN = sValidation });
                                                            }
                                                        }
                                                    }

                                                    if (blnEInv && sBusinesstype != "B2C")
                                                    {
                                                        if (lstheader.Where(x => x.sFieldName == "TransactionType").ToList().Count > 0)
                                                        {
                                                            string sTransactionType = Convert.ToString(lstheader.Where(x => x.sFieldName == "TransactionType").ToList()[0].FieldValue);
                                                            if (sTransactionType == "0")
                                                            {
                                                                return Json(new { data = "eInvoice", iEInv = "0", sIRN = "Transaction Type selection is mandatory." });
                                                            }
                                                            int itTransactionType = Convert.ToInt32(sTransactionType);
                                                            if (itTransactionType > 1)
                                                            {
                                                                string txtsttypevr = objBLPref.TransTypeFieldsCheck(iCompanyId, itTransactionType, iVoucherType, iAccountMasterPreMapping, iSubLedgerMasterId, iExpType);
                                                                if (!string.IsNullOrWhiteSpace(txtsttypevr))
                                                                {
                                                                    return Json(new { data = "eInvoice", iEInv = "0", sIRN = txtsttypevr });
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            return Json(new { data = "eInvoice", iEInv = "0", sIRN = "Transaction Type field is not exist in header." });
                                                        }
                                                    }

                                                    if (!string.IsNullOrWhiteSpace(objeinv.sUserName) && !string.IsNullOrWhiteSpace(objeinv.sPassword) && !string.IsNullOrWhiteSpace(objeinv.sGSTIN))
                                                    {
                                                        List<IDName> lstGSTIN = new List<IDName>();
                                                        if (!string.IsNullOrWhiteSpace(objaccount.GSTIN))
                                                        {
                                                            if (objBussinessEntities.IsValidGSTIN(objaccount.GSTIN.Trim()) || objBussinessEntities.IsValidUIN(objaccount.GSTIN.Trim()))
                                                            {
                                                                IDName objBuyerGSTIN = new IDName();
                                                                objBuyerGSTIN.ID = 2;
                                                                objBuyerGSTIN.Name = objaccount.GSTIN;
                                                                lstGSTIN.Add(objBuyerGSTIN);
                                                            }
                                                        }

                                                        if (lstGSTIN.Count > 0)
                                                        {
                                                            eInvGetGSTINDetails objGSTIN = new eInvGetGSTINDetails();
                                                            sValidation = string.Empty;
                                                            EInvoiceAPI objEINV = new EInvoiceAPI();
                                                            objEINV.iFocusCDID = iFocusCDID;
                                                            objEINV.iVoucherType = iVoucherType;
                                                            objEINV.sVoucherNo = sVoucherNo;
                                                            objEINV.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId);
                                                            objEINV.sUserName = objeinv.sUserName;
                                                            objEINV.sPassword = objeinv.sPassword;
                                                            objEINV.sGSTIN = objeinv.sGSTIN;
                                                            foreach (IDName item in lstGSTIN)
                                                            {
                                                                Boolean bAPP = objBLEInvoice.EInvoiceGSTINAPI(objEINV, item.Name, ref objGSTIN, ref sValidation);
                                                                if (bAPP && objGSTIN != null)
                                                                {
                                                                    objActionBuy = objGSTIN;
                                                                    Boolean blnPro = false;
                                                                    if (objGSTIN.Status == "CNL" && !string.IsNullOrWhiteSpace(objGSTIN.DtDReg))
                                                                    {
                                                                        if (objGSTIN.DtDReg.Contains("-"))
                                                                        {
                                                                            string[] time2 = objGSTIN.DtDReg.Split(new string[] { "-" }, StringSplitOptions.None);
                                                                            if (time2.Length > 0)
                                                                            {
                                                                                string sGeninvdate = (time2[2].Length == 1 ? "0" + time2[2] : time2[2]) + "/" + (time2[1].Length == 1 ? "0" + time2[1] : time2[1]) + "/" + time2[0];

                                                                                int FA_Date = System.Convert.ToInt32(iDateAsInt);
                                                                                int iGenDate = objBLDate.DateToInt(objBLDate.StringToDate(sGeninvdate));
                                                                                if (FA_Date > iGenDate)
                                                                                {
                                                                                    DateTime dtDoc = Convert.ToDateTime(objBLDate.IntToDateTime(FA_Date));
                                                                                    string sPrintDate = (dtDoc.Day.ToString().Length == 1 ? "0" + dtDoc.Day : dtDoc.Day.ToString()) + "/" + (dtDoc.Month.ToString().Length == 1 ? "0" + dtDoc.Month : dtDoc.Month.ToString()) + "/" + dtDoc.Year;
                                                                                    return Json(new { data = "eInvoice", iEInv = "0", sIRN = "Buyer GSTIN - " + item.Name + " is cancelled and document date - " + sPrintDate + " is later than DRegistration Date - " + sGeninvdate });
                                                                                }
                                                                                blnPro = true;
                                                                            }
                                                                        }
                                                                    }
                                                                    if (!blnPro && objGSTIN.Status != "ACT" && objGSTIN.Status != "SUS")
                                                                    {
                                                                        return Json(new { data = "eInvoice", iEInv = "0", sIRN = "Buyer GSTIN - " + item.Name + " is 'Provisional' or 'Inactive' or 'Cancelled'" });
                                                                    }
                                                                    if (iExpType == 2 || iExpType == 3 || iSubLedgerType == 6 || iSubLedgerType == 7)
                                                                    {
                                                                        if (objGSTIN.TxpType != "SEZ" && objGSTIN.TxpType != "SED")
                                                                        {
                                                                            return Json(new { data = "eInvoice", iEInv = "0", sIRN = "Buyer GSTIN - " + item.Name + " should be SEZ for transaction SEZWP/SEZWOP" });
                                                                        }
                                                                    }
                                                                    else if ((iExpType != 0 || sBusinesstype == "B2B") && iExpType != 1)
                                                                    {
                                                                        if (objGSTIN.TxpType == "SEZ" || objGSTIN.TxpType == "SED")
                                                                        {
                                                                            return Json(new { data = "eInvoice", iEInv = "0", sIRN = "Buyer GSTIN - " + item.Name + " cannot be SEZ for - B2B transaction" });
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        #region Export Country and Port Validations
                                        if ((lstVoucher[0].iVType == 1 && lstVoucher[0].IsExportType) || lstVoucher[0].sSectionName == "CN-Sales" || lstVoucher[0].sSectionName == "DN-Sales")
                                        {
                                            if (lstEInvoiceMapping != null && lstEInvoiceMapping.Count > 0)
                                            {
                                                string sPortColumn = string.Empty;
                                                if (lstEInvoiceMapping.Where(x => x.sEInvoiceColumn == "Port").Count() > 0)
                                                {
                                                    sPortColumn = lstEInvoiceMapping.Where(x => x.sEInvoiceColumn == "Port").ToList()[0].sColumn;
                                                    if (!string.IsNullOrWhiteSpace(sPortColumn))
                                                    {
                                                        if (lstheader.Where(x => x.sFieldName == sPortColumn).ToList().Count() > 0)
                                                        {
                                                            string sStrVal = Convert.ToString(lstheader.Where(x => x.sFieldName == sPortColumn).ToList()[0].FieldValue);
                                                            if (!string.IsNullOrWhiteSpace(sStrVal.Trim()))
                                                            {
                                                                if (sStrVal.Trim().Length > 6)
                                                                {
                                                                    lstErrMsg.Add("Port code length must be below 6 characters..");
                                                                }
                                                                else if (!objBussinessEntities.IsValidPortCode(sStrVal.Trim()))
                                                                {
                                                                    lstErrMsg.Add("Port Code is not valid..");
                                                                }
                                                                else
                                                                {
                                                                    if (!objBLGen.IsPortCodeExists(iCompanyId, sStrVal.Trim()))
                                                                    {
                                                                        lstErrMsg.Add("Port Code(" + sStrVal.Trim() + ") not exists.");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                Boolean blnCountryRequired = false;
                                                if (lstVoucher[0].iVMCount == 1)
                                                {
                                                    blnCountryRequired = true;
                                                }
                                                else
                                                {
                                                    if (sBusinesstype != "B2B" && sBusinesstype != "B2C")
                                                    {
                                                        blnCountryRequired = true;
                                                    }
                                                }

                                                if ((iExpType == 0 && blnCountryRequired) || iExpType == 1 || iSubLedgerType == 4 || iSubLedgerType == 5)
                                                {
                                                    string sCntFieldPrefix = string.Empty;
                                                    string sCntFieldName = string.Empty;
                                                    string sCntCode = string.Empty;
                                                    if (lstEInvoiceMapping.Where(x => x.sEInvoiceColumn == "CntCode").Count() > 0)
                                                    {
                                                        EInvoiceMapping _EInvCntCodeMapping = lstEInvoiceMapping.Where(x => x.sEInvoiceColumn == "CntCode").ToList()[0];
                                                        if (!string.IsNullOrWhiteSpace(_EInvCntCodeMapping.sColumn))
                                                        {
                                                            int iTempMaster = 0;
                                                            int iCountryId = 0;
                                                            int iCountryMasterTypeId = objBLGen.GetMasterTypeId(iCompanyId, "Country", "Core", ref sValidation);
                                                            if (_EInvCntCodeMapping.iHBSFM == 5)
                                                            {
                                                                if (int.TryParse(_EInvCntCodeMapping.sColumn, out iTempMaster) && iTempMaster > 0)
                                                                {
                                                                    if (iTempMaster == 1)
                                                                    {
                                                                        string sAccCountry = objBLGen.GetMasterTagFieldValue(iCompanyId, iTempMaster, iAccountMasterId, _EInvCntCodeMapping.sMasterColumn, ref sValidation);
                                                                        if (int.TryParse(sAccCountry, out iCountryId)) { };
                                                                        _EInvCntCodeMapping.sFocusMasterFieldName = "Alpha-2 Code";
                                                                        _EInvCntCodeMapping.sMasterColumn = "Alpha2Code";
                                                                    }
                                                                    else
                                                                    {
                                                                        string sCntTagName = string.Empty;
                                                                        if (lstMastersInfo.Where(x => x.ID == iTempMaster).Count() > 0)
                                                                        {
                                                                            sCntTagName = lstMastersInfo.Where(x => x.ID == iTempMaster).ToList()[0].Name;
                                                                        }
                                                                        if (!string.IsNullOrEmpty(sCntTagName))
                                                                        {
                                                                            List<Header> lstCntTag = lstheader.Where(x => x.sFieldName == sCntTagName).ToList();
                                                                            if (lstCntTag.Count > 0)
                                                                            {
                                                                                iCountryId = Convert.ToInt32(lstCntTag[0].FieldValue);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                if (iCountryId <= 0)
                                                                {
                                                                    if (iTempMaster == 1)
                                                                    {
                                                                        lstErrMsg.Add("Account -> Country master is not selected.");
                                                                    }
                                                                    else
                                                                    {
                                                                        lstErrMsg.Add("Country master is not selected.");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    sCntCode = objBLGen.GetMasterTagFieldValue(iCompanyId, iCountryMasterTypeId, iCountryId, _EInvCntCodeMapping.sMasterColumn, ref sValidation);
                                                                    sCntFieldName = _EInvCntCodeMapping.sFocusMasterFieldName;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                sCntFieldPrefix = _EInvCntCodeMapping.sFocusFieldName + " - ";
                                                                sCntFieldName = "Alpha-2 Code";
                                                                if (lstheader.Where(x => x.sFieldName == _EInvCntCodeMapping.sColumn).ToList().Count() > 0)
                                                                {
                                                                    string sCountryValue = Convert.ToString(lstheader.Where(x => x.sFieldName == _EInvCntCodeMapping.sColumn).ToList()[0].FieldValue);
                                                                    if (int.TryParse(sCountryValue, out iCountryId)) { };
                                                                    if (iCountryId <= 0)
                                                                    {
                                                                        lstErrMsg.Add(_EInvCntCodeMapping.sFocusFieldName + " field is required.");
                                                                    }
                                                                    else
                                                                    {
                                                                        sCntCode = objBLGen.GetMasterTagFieldValue(iCompanyId, iCountryMasterTypeId, iCountryId, "Alpha2Code", ref sValidation);
                                                                    }
                                                                }
                                                            }
                                                            if (iCountryId > 0)
                                                            {
                                                                string sCountryCaption = string.Empty;
                                                                if (iTempMaster == 1)
                                                                {
                                                                    sCountryCaption = "Account -> Country";
                                                                }
                                                                else
                                                                {
                                                                    sCountryCaption = "Country";
                                                                }
                                                                if (string.IsNullOrWhiteSpace(sCntCode))
                                                                {
                                                                    lstErrMsg.Add(sCntFieldPrefix + " " + sCountryCaption + " master (" + sCntFieldName + ") field is required for export transactions.");
                                                                }
                                                                else
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(sCntCode.Trim()))
                                                                    {
                                                                        if (sCntCode.Trim().Length > 2)
                                                                        {
                                                                            lstErrMsg.Add(sCntFieldPrefix + " " + sCountryCaption + " Code (" + sCntFieldName + " -> '" + sCntCode.Trim() + "') length must be 2 characters.");
                                                                        }
                                                                        else if (!objBussinessEntities.IsValidCountryCode(sCntCode.Trim()))
                                                                        {
                                                                            lstErrMsg.Add(sCntFieldPrefix + " " + sCountryCaption + " Code (" + sCntFieldName + " -> '" + sCntCode.Trim() + "') is not valid.");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        lstErrMsg.Add(sCntFieldPrefix + " " + sCountryCaption + " master (" + sCntFieldName + ") field is required for export transactions.");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lstErrMsg.Add("Country is not mapped in 'Export details' at e-Invoice voucher mapping");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lstErrMsg.Add("Country is not mapped in 'Export details' at e-Invoice voucher mapping");
                                                    }
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                    #endregion

                                    #region Item Products
                                    if (lstVoucher[0].iVType <= 4 || bEInvoice)
                                    {
                                        int iRow = 1;
                                        List<int> lstPID = new List<int>();
                                        List<MProduct> lstRowDetails = new List<MProduct>();
                                        List<GSTFieldsMapping> lstMapGST = new List<GSTFieldsMapping>();
                                        List<GSTFieldsMapping> lstbillvalidationfields = new List<GSTFieldsMapping>();

                                        if (iCount <= 1)
                                        {
                                            sSectionName = lstVoucher[0].sSectionName;
                                        }

                                        if (lstVoucher[0].iVType == 1 || lstVoucher[0].iVType == 2)
                                        {
                                            lstMapGST = objBLPref.GetVoucherMappingDatabyVtBt(iVoucherType, sSectionName, "", ref sValidation, 0);
                                        }
                                        else
                                        {
                                            lstMapGST = objBLPref.GetVoucherMappingDatabyVtBt(iVoucherType, "", "", ref sValidation, 0);
                                        }

                                        String sCGSTField = "CGST";
                                        String sSGSTField = "SGST";
                                        String sIGSTField = "IGST";
                                        String sCessField = "Cess";

                                        if (lstVoucher[0].iVType <= 4)
                                        {
                                            #region Check Account Master Pre Mapping with Voucher Pre Mapping

                                            if (bValidationGST)
                                            {
                                                if (bLiteVersion)
                                                {
                                                    if (lstVoucher[0].iVType == 2)
                                                    {
                                                        if (lstheader.Where(x => x.sFieldName == "BillNo").ToList().Count() > 0)
                                                        {
                                                            String strBillNo = Convert.ToString(lstheader.Where(x => x.sFieldName == "BillNo").ToList()[0].FieldValue);
                                                            if (string.IsNullOrWhiteSpace(strBillNo.Trim()))
                                                            {
                                                                lstErrMsg.Add("Bill No is mandatory..");
                                                            }
                                                            else if (strBillNo == "0")
                                                            {
                                                                lstErrMsg.Add("Bill No is mandatory..");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lstErrMsg.Add("Bill No field not exist in header..");
                                                        }

                                                        if (lstheader.Where(x => x.sFieldName == "BillDate").ToList().Count() > 0)
                                                        {
                                                            String strBillDate = Convert.ToString(lstheader.Where(x => x.sFieldName == "BillDate").ToList()[0].FieldValue);
                                                            if (string.IsNullOrWhiteSpace(strBillDate.Trim()))
                                                            {
                                                                lstErrMsg.Add("Bill Date is mandatory..");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lstErrMsg.Add("Bill Date field not exist in header..");
                                                        }

                                                        if (sSectionName == "IMP")
                                                        {
                                                            if (lstheader.Where(x => x.sFieldName == "BillofEntryNumber").ToList().Count() > 0)
                                                            {
                                                                String strBoENo = Convert.ToString(lstheader.Where(x => x.sFieldName == "BillofEntryNumber").ToList()[0].FieldValue);
                                                                if (string.IsNullOrWhiteSpace(strBoENo.Trim()))
                                                                {
                                                                    lstErrMsg.Add("Bill of Entry Number is mandatory..");
                                                                }
                                                                else if (strBoENo == "0")
                                                                {
                                                                    lstErrMsg.Add("Bill of Entry Number is mandatory..");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                lstErrMsg.Add("Bill of Entry Number field not exist in header..");
                                                            }

                                                            if (lstheader.Where(x => x.sFieldName == "BillofEntryDate").ToList().Count() > 0)
                                                            {
                                                                String strBoEDate = Convert.ToString(lstheader.Where(x => x.sFieldName == "BillofEntryDate").ToList()[0].FieldValue);
                                                                if (string.IsNullOrWhiteSpace(strBoEDate.Trim()))
                                                                {
                                                                    lstErrMsg.Add("Bill of Entry Date is mandatory..");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                lstErrMsg.Add("Bill of Entry Date field not exist in header..");
                                                            }

                                                            if (lstheader.Where(x => x.sFieldName == "BillofEntryValue").ToList().Count() > 0)
                                                            {
                                                                String strBoEValue = Convert.ToString(lstheader.Where(x => x.sFieldName == "BillofEntryValue").ToList()[0].FieldValue);
                                                                if (string.IsNullOrWhiteSpace(strBoEValue.Trim()))
                                                                {
                                                                    lstErrMsg.Add("Bill of Entry Value is mandatory..");
                                                                }
                                                                else if (Convert.ToDecimal(strBoEValue) == 0)
                                                                {
                                                                    lstErrMsg.Add("Bill of Entry Value is mandatory..");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                lstErrMsg.Add("Bill of Entry Value field not exist in header..");
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (lstVoucher[0].iVType == 2)
                                                    {
                                                        if (lstMapGST.Count > 0)
                                                        {
                                                            List<GSTFieldsMapping> lstbillfields = lstMapGST.Where(x => x.sParameterName == "BillNo" || x.sParameterName == "BillDate" || x.sParameterName == "BillofEntryNumber" || x.sParameterName == "BillofEntryDate" || x.sParameterName == "BillofEntryValue").ToList();
                                                            if (lstbillfields != null)
                                                            {
                                                                String[] strsbillvalidate = new String[5] { "BillNo", "BillDate", "BillofEntryNumber", "BillofEntryDate", "BillofEntryValue" };

                                                                for (int j = 0; j < strsbillvalidate.Length; j++)
                                                                {
                                                                    string sBillfield = strsbillvalidate[j];
                                                                    if (lstbillfields.Where(x => x.sParameterName == sBillfield).Count() > 0)
                                                                    {
                                                                        GSTFieldsMapping obGSTFieldsMapping1 = lstbillfields.Where(x => x.sParameterName == sBillfield).ToList()[0];
                                                                        if (!string.IsNullOrEmpty(obGSTFieldsMapping1.sColumn.Trim()))
                                                                        {
                                                                            lstbillvalidationfields.Add(obGSTFieldsMapping1);
                                                                        }
                                                                    }
                                                                }

                                                                foreach (GSTFieldsMapping item in lstbillvalidationfields)
                                                                {
                                                                    if (item.sParameterName == "BillofEntryNumber" || item.sParameterName == "BillofEntryDate" || item.sParameterName == "BillofEntryValue")
                                                                    {
                                                                        if (sSectionName != "IMP")
                                                                        {
                                                                            continue;
                                                                        }
                                                                    }
                                                                    if (lstheader.Where(x => x.sFieldName == item.sParameterName).ToList().Count() > 0)
                                                                    {
                                                                        if (item.sParameterName == "BillofEntryNumber" || item.sParameterName == "BillofEntryValue" || item.sParameterName == "BillNo")
                                                                        {
                                                                            String strBillNo = Convert.ToString(lstheader.Where(x => x.sFieldName == item.sParameterName).ToList()[0].FieldValue);
                                                                            if (string.IsNullOrWhiteSpace(strBillNo.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(item.sFocusFieldName + " is mandatory..");
                                                                            }
                                                                            else if (strBillNo == "0")
                                                                            {
                                                                                lstErrMsg.Add(item.sFocusFieldName + " is mandatory..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            String strBillDate = Convert.ToString(lstheader.Where(x => x.sFieldName == item.sParameterName).ToList()[0].FieldValue);
                                                                            if (string.IsNullOrWhiteSpace(strBillDate.Trim()))
                                                                            {
                                                                                lstErrMsg.Add(item.sFocusFieldName + " is mandatory..");
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        lstErrMsg.Add(item.sFocusFieldName + " field not exist in header..");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            if (!bLiteVersion)
                                            {
                                                List<GSTFieldsMapping> lstIGSTFIeld = lstMapGST.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt" || x.sParameterName == "txval").ToList();
                                                if (lstIGSTFIeld != null)
                                                {
                                                    if (lstIGSTFIeld.Where(x => x.sParameterName == "crt").Count() > 0)
                                                    {
                                                        sCGSTField = lstIGSTFIeld.Where(x => x.sParameterName == "crt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                                    }
                                                    if (lstIGSTFIeld.Where(x => x.sParameterName == "srt").Count() > 0)
                                                    {
                                                        sSGSTField = lstIGSTFIeld.Where(x => x.sParameterName == "srt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                                    }
                                                    if (lstIGSTFIeld.Where(x => x.sParameterName == "irt").Count() > 0)
                                                    {
                                                        sIGSTField = lstIGSTFIeld.Where(x => x.sParameterName == "irt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                                    }
                                                    if (lstIGSTFIeld.Where(x => x.sParameterName == "csrt").Count() > 0)
                                                    {
                                                        sCessField = lstIGSTFIeld.Where(x => x.sParameterName == "csrt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                                    }
                                                }
                                            }

                                            if (lstVoucher[0].iVType == 3 || lstVoucher[0].iVType == 4)
                                            {
                                                MAccount objaccount = null;
                                                if (iSubLedgerMasterId > 0)
                                                {
                                                    objaccount = objGeneral.GetSubLedgerMasterDetails(iSubLedgerMasterId, ref sValidation);
                                                }
                                                else
                                                {
                                                    if (iAccountMasterId > 0)
                                                    {
                                                        objaccount = objGeneral.GetAccountMasterDetails(iAccountMasterId, ref sValidation);
                                                    }
                                                }

                                                if (lstVoucher[0].sSectionName == "CN-Sales" || lstVoucher[0].sSectionName == "DN-Sales")
                                                {
                                                    if (iPlaceOfSupplyMasterId != igstinstate)
                                                    {
                                                        IsIGST = 1;
                                                    }
                                                    else
                                                    {
                                                        IsIGST = 0;
                                                    }
                                                }
                                                else
                                                {
                                                    if (objaccount != null)
                                                    {
                                                        if (objaccount.StateMasterId != igstinstate)
                                                        {
                                                            IsIGST = 1;
                                                        }
                                                        else
                                                        {
                                                            IsIGST = 0;
                                                        }
                                                    }
                                                }
                                                if (IsIGST == 0)
                                                {
                                                    if (objaccount != null)
                                                    {
                                                        if (objaccount.TypeofTaxpayer == 8 || objaccount.TypeofTaxpayer == 14 || objaccount.TypeofTaxpayer == 10)
                                                        {
                                                            IsIGST = 1;
                                                        }
                                                    }
                                                }
                                            }
                                            #endregion Check Account Master Pre Mapping with Voucher Pre Mapping
                                        }
                                        else
                                        {
                                            sCGSTField = "crt";
                                            sSGSTField = "srt";
                                            sIGSTField = "irt";
                                            sCessField = "csrt";

                                            List<GSTFieldsMapping> lstIGSTFIeld = lstMapGST.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt" || x.sParameterName == "txval").ToList();
                                            if (lstIGSTFIeld != null)
                                            {
                                                if (lstIGSTFIeld.Where(x => x.sParameterName == "crt").Count() > 0)
                                                {
                                                    sCGSTField = lstIGSTFIeld.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                                                }
                                                if (lstIGSTFIeld.Where(x => x.sParameterName == "srt").Count() > 0)
                                                {
                                                    sSGSTField = lstIGSTFIeld.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                                                }
                                                if (lstIGSTFIeld.Where(x => x.sParameterName == "irt").Count() > 0)
                                                {
                                                    sIGSTField = lstIGSTFIeld.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                                                }
                                                if (lstIGSTFIeld.Where(x => x.sParameterName == "csrt").Count() > 0)
                                                {
                                                    sCessField = lstIGSTFIeld.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                                                }
                                            }

                                            if (iPlaceOfSupplyMasterId != igstinstate)
                                            {
                                                IsIGST = 1;
                                            }
                                            else
                                            {
                                                IsIGST = 0;
                                            }

                                            if (IsIGST == 0)
                                            {
                                                if (iSubLedgerMasterId > 0)
                                                {
                                                    MAccount objaccount20 = objBLGen.GetSubLedgerMasterDetails(iSubLedgerMasterId, ref sValidation);
                                                    if (objaccount20 != null)
                                                    {
                                                        if (objaccount20.TypeofTaxpayer == 8 || objaccount20.TypeofTaxpayer == 14 || objaccount20.TypeofTaxpayer == 10)
                                                        {
                                                            IsIGST = 1;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (iAccountMasterId > 0)
                                                    {
                                                        MAccount objaccount19 = objBLGen.GetAccountMasterDetails(iAccountMasterId, ref sValidation);
                                                        if (objaccount19 != null)
                                                        {
                                                            if (objaccount19.TypeofTaxpayer == 8 || objaccount19.TypeofTaxpayer == 14 || objaccount19.TypeofTaxpayer == 10)
                                                            {
                                                                IsIGST = 1;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        List<MetaDataRows> dyndata;
                                        List<MetaDataRows> RowField;
                                        foreach (List<MetaDataRows> item in lstDictRows)
                                        {
                                            MProduct MvrowVal = new MProduct();
                                            MvrowVal.Row = iRow;
                                            decimal decval = 0;
                                            dyndata = item.Where(x => x != null).ToList();
                                            RowField = dyndata.Where(x => x.sFieldName == "Product" || x.sFieldName == "Item").ToList();
                                            if (RowField.Count > 0)
                                            {
                                                lstPID.Add(Convert.ToInt32(RowField[0].FieldValue));
                                                MvrowVal.MasterId = Convert.ToInt32(RowField[0].FieldValue);
                                            }
                                            RowField = dyndata.Where(x => x.sFieldName == sCGSTField).ToList();
                                            if (RowField.Count > 0)
                                            {
                                                if (decimal.TryParse(Convert.ToString(RowField[0].FieldValue), out decval))
                                                {
                                                    MvrowVal.CGST = Convert.ToDecimal(RowField[0].FieldValue);
                                                }
                                            }
                                            RowField = dyndata.Where(x => x.sFieldName == sSGSTField).ToList();
                                            if (RowField.Count > 0)
                                            {
                                                decval = 0;
                                                if (decimal.TryParse(Convert.ToString(RowField[0].FieldValue), out decval))
                                                {
                                                    MvrowVal.SGST = Convert.ToDecimal(RowField[0].FieldValue);
                                                }
                                            }
                                            RowField = dyndata.Where(x => x.sFieldName == sIGSTField).ToList();
                                            if (RowField.Count > 0)
                                            {
                                                decval = 0;
                                                if (decimal.TryParse(Convert.ToString(RowField[0].FieldValue), out decval))
                                                {
                                                    MvrowVal.IGST = Convert.ToDecimal(RowField[0].FieldValue);
                                                }
                                            }
                                            RowField = dyndata.Where(x => x.sFieldName == sCessField).ToList();
                                            if (RowField.Count > 0)
                                            {
                                                decval = 0;
                                                if (decimal.TryParse(Convert.ToString(RowField[0].FieldValue), out decval))
                                                {
                                                    MvrowVal.Cess = Convert.ToDecimal(RowField[0].FieldValue);
                                                }
                                            }

                                            iRow++;
                                            lstRowDetails.Add(MvrowVal);
                                        }

                                        #region Validated Product api call
                                        List<ValidateProduct> lstvpro = new List<ValidateProduct>();
                                        if (lstPID.Count > 0)
                                        {
                                            String sPid = string.Join(",", lstPID);

                                            if (!string.IsNullOrEmpty(sPid))
                                            {
                                                List<ValidateProduct> lstProductData = objBLGen.GetProductData(sPid, ref sValidation);

                                                if (bEInvoice)
                                                {
                                                    if (lstProductData.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0 && lstProductData.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                                                    {
                                                        return Json(new { data = "eInvoice", iEInv = "0", sIRN = "e-Invoice is required to be generated separately for vouchers with Reverse Charge Items and for Other items. Please create separate invoices for reverse charge items and other items." });
                                                    }
                                                }
                                                else
                                                {
                                                    if (lstVoucher[0].iVType <= 6)
                                                    {
                                                        if (lstProductData.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0 && lstProductData.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                                                        {
                                                            return Json(new { data = "eInvoice", iEInv = "0", sIRN = "Please enter a separate invoice for Reverse Charge products." });
                                                        }
                                                    }
                                                }

                                                int istatename = 0;
                                                if (iDateAsInt >= 132515841L)
                                                {
                                                    istatename = 6;
                                                }

                                                sValidation = string.Empty;
                                                List<string> strProArr = objInvoiceValidation.ProductValidation(sPid, ref sValidation, istatename, objPref.fAggregateTurnOverLFY, bEInvoice, iCompanyId);
                                                if (strProArr.Count > 0)
                                                {
                                                    foreach (string item in strProArr)
                                                    {
                                                        if (item.Contains("Product unit"))
                                                        {
                                                            if (lstVoucher[0].iVType != 5 && lstVoucher[0].iVType != 6)
                                                            {
                                                                lstErrMsg.Add(item);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lstErrMsg.Add(item);
                                                        }
                                                    }
                                                }

                                                lstvpro = lstProductData;
                                            }
                                        }
                                        #endregion

                                        List<double> validproptionsGST = new List<double>();
                                        validproptionsGST.Add(0);
                                        validproptionsGST.Add(0.1);
                                        validproptionsGST.Add(0.25);
                                        validproptionsGST.Add(1);
                                        validproptionsGST.Add(1.5);
                                        validproptionsGST.Add(3);
                                        validproptionsGST.Add(5);
                                        validproptionsGST.Add(6);
                                        validproptionsGST.Add(7.5);
                                        validproptionsGST.Add(12);
                                        validproptionsGST.Add(18);
                                        validproptionsGST.Add(28);

                                        if (lstRowDetails.Count > 0)
                                        {
                                            for (int i = 0; i < lstRowDetails.Count; i++)
                                            {
                                                int irow = lstRowDetails[i].Row;
                                                #region Nil Products and Tax Rates Validations
                                                if (lstvpro != null && lstvpro.Count > 0)
                                                {
                                                    if (lstvpro.Where(x => x.iMasterId == lstRowDetails[i].MasterId).Count() > 0)
                                                    {
                                                        string strProCat = lstvpro.Where(x => x.iMasterId == lstRowDetails[i].MasterId).ToList()[0].ProdCategory;
                                                        if (strProCat == "Nil" || strProCat == "Exempted" || strProCat == "Non-GST")
                                                        {
                                                            if (lstRowDetails[i].IGST + lstRowDetails[i].CGST + lstRowDetails[i].SGST > 0)
                                                            {
                                                                lstErrMsg.Add("Row No: " + irow + " Nil/Exempted/Non-GST products does not allow tax rates.." + Environment.NewLine);
                                                                continue;
                                                            }
                                                        }
                                                    }
                                                }
                                                #endregion

                                                if (lstVoucher[0].iVType <= 4)
                                                {
                                                    if (lstRowDetails[i].IGST > 0 && (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0))
                                                    {
                                                        lstErrMsg.Add("Row No: " + irow + " GST rate must be either IGST or CGST and SGST..");
                                                    }
                                                    else if (lstRowDetails[i].IGST > 0)
                                                    {
                                                        if (!validproptionsGST.Contains(Convert.ToDouble(lstRowDetails[i].IGST)))
                                                        {
                                                            lstErrMsg.Add("Row No: " + irow + " has invalid tax rate(s)..");
                                                        }
                                                    }
                                                    else if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                    {
                                                        if (lstRowDetails[i].CGST != lstRowDetails[i].SGST)
                                                        {
                                                            lstErrMsg.Add("Row No: " + irow + " has CGST and SGST are different tax rates..");
                                                        }
                                                        else
                                                        {
                                                            if (!validproptionsGST.Contains(Convert.ToDouble(lstRowDetails[i].CGST + lstRowDetails[i].SGST)))
                                                            {
                                                                lstErrMsg.Add("Row No: " + irow + " has invalid tax rate(s)..");
                                                            }
                                                        }
                                                    }

                                                    if (iTaxPayerType == (int)TaxPayerType.SEZSupplier || iTaxPayerType == (int)TaxPayerType.SEZDeveloper)
                                                    {
                                                        if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                        {
                                                            lstErrMsg.Add("Row No: " + irow + " allow IGST tax rate only for SEZ unit or SEZ Developer(Supplier)..");
                                                            continue;
                                                        }
                                                    }

                                                    if (objActionBuy != null && (objActionBuy.TxpType == "SEZ" || objActionBuy.TxpType == "SED"))
                                                    {
                                                        if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                        {
                                                            lstErrMsg.Add("Row No: " + irow + " allow IGST tax rate only for SEZ unit or SEZ Developer..");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (bIsExportType && sTaxSection == "EXP" && iExpType != 4)
                                                        {
                                                            if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                            {
                                                                lstErrMsg.Add("Row No: " + irow + " allow IGST tax rate only..");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (IsIGST == 0)
                                                            {
                                                                if (lstRowDetails[i].IGST > 0)
                                                                {
                                                                    lstErrMsg.Add("Row No:" + irow + " allow CGST and SGST tax rates only..");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                                {
                                                                    lstErrMsg.Add("Row No: " + irow + " allow IGST tax rate only..");
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (lstRowDetails[i].IGST > 0 && (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0))
                                                    {
                                                        lstErrMsg.Add("Row No: " + irow + " GST tax must be either IGST or CGST and SGST..");
                                                    }
                                                    else if ((lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0) && lstRowDetails[i].CGST != lstRowDetails[i].SGST)
                                                    {
                                                        lstErrMsg.Add("Row No: " + irow + " has CGST and SGST are different tax..");
                                                    }
                                                    if (iTaxPayerType == (int)TaxPayerType.SEZSupplier || iTaxPayerType == (int)TaxPayerType.SEZDeveloper)
                                                    {
                                                        if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                        {
                                                            lstErrMsg.Add("Row No: " + irow + " allow IGST tax rate only for SEZ unit or SEZ Developer(Supplier)..");
                                                            continue;
                                                        }
                                                    }
                                                    if (objActionBuy != null && (objActionBuy.TxpType == "SEZ" || objActionBuy.TxpType == "SED"))
                                                    {
                                                        if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                        {
                                                            lstErrMsg.Add("Row No: " + irow + " allow IGST tax rate only for SEZ unit or SEZ Developer..");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (IsIGST == 0)
                                                        {
                                                            if (lstRowDetails[i].IGST > 0)
                                                            {
                                                                lstErrMsg.Add("Row No:" + irow + " allow CGST and SGST tax only..");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                            {
                                                                lstErrMsg.Add("Row No: " + irow + " allow IGST tax only..");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }
                            }

                            #region API Check - Suspend
                            if (bEInvoice)
                            {
                                FResult objFResult = new Focus.GSTN.API.Clients.EWayBill().checkpaymentgateway();
                                if (objFResult.iStatus == 1)
                                {
                                    TaxpayerValidate obj = new TaxpayerValidate();
                                    obj.iCDIDNo = iFocusCDID;
                                    obj.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId);
                                    obj.sGSTINNo = objeinv.sGSTIN;
                                    FResult objFResult3 = new Focus.GSTN.API.Clients.EWayBill().TaxPayerAPIValidate(obj);
                                    if (objFResult3.iStatus == 2)
                                    {
                                        sZenWarn = objFResult3.sMessage;
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception except)
            {
                FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " [GSTTriggersController] CheckGSTInvoice : " + except.Message);
                return Json(new { data = "failure", msg = except.Message });
            }

            sw.Stop();
            var ts = sw.Elapsed;
            String strMsg = string.Format("GSTBeforeSave VoucherValidation [" + iVoucherType + " : " + sVoucherNo + "] is {0:00}:{1:00}:{2:00}.{3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
            WriteLogFile(strMsg, iCompanyId);
            if (lstErrMsg.Count > 0)
            {
                lstErrMsg = lstErrMsg.Distinct().ToList();
                Session["ErrMsg"] = String.Join("", lstErrMsg);
                return Json(new { data = "failure", msg = "SessionError" });
            }
            else
            {
                if (eInv == 1)
                {
                    return Json(new { data = "eInvoice", iEInv = "1", sIRN = "IRN already generated for this Invoice. You will be required to make changes in GST Portal manually. Do you want to save changes in Focus?", objElnvData = "" });
                }
                if (eInv == 2)
                {
                    return Json(new { data = "eInvoice", iEInv = "1", sIRN = "IRN already generated for this Invoice. You will be required to make changes in GST Portal manually. Do you want to save changes in Focus?", objElnvData = objgeninvdata });
                }
                if (blnUpdate)
                {
                    return Json(new { data = "success", msg = "", objElnvData = objEWBGenData });
                }
                if (!string.IsNullOrWhiteSpace(sZenWarn))
                {
                    return Json(new { data = "success", msg = "", sIRN = sZenWarn });
                }
                return Json(new { data = "success", msg = "" });
            }
        }
    }
}
