/*
 * Builds per-counterparty packets of GSTR-2B reconciliation rows and serves the external-master
 * maintenance screen. GetCustomerWiseData expands the ticked rows to every row of the same
 * invoices, then groups those rows by counterparty email and GSTIN. The other actions are small
 * helpers: an integer-date formatter, a fixed HTML help download, the update-master page and its
 * partial view, a state list, and the save call for HSN/SAC, port code and PIN code masters. That
 * save answers with one flag and one message per master.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using DradeVel.IXVEBEX;
using IxlaBex.GST.BL;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region GSTR2BNotify

        /// <summary>
        /// Returns one GSTR2BNotify for each distinct email and GSTIN pair found among the ticked
        /// invoices. Each packet has a single tab (iTab 1) holding copies of every row for that
        /// pair.
        /// </summary>
        private List<GSTR2BNotify> GetCustomerWiseData(List<GSTR2Report> _AllData,List<GSTR2Report> _CheckedRecoData)
        {
            List<GSTR2Report> _Filter_CheckedRecoData = new List<GSTR2Report>();
            List<GSTR2BNotify> _CustomerWiseData = new List<GSTR2BNotify>();

            

            // Every row of _AllData with the same GSTIN, invoice number and counterparty as a
            // ticked row is pulled in, so a ticked line brings its whole invoice with it. The
            // Contains test stops an invoice ticked on several lines from adding its rows more
            // than once.
            foreach( GSTR2Report item in _CheckedRecoData)
            {
                List<GSTR2Report> _GSTR2Report = _AllData.Where(x => x.GSTIN == item.GSTIN && x.InvNo == item.InvNo && x.CustomerVendor == item.CustomerVendor && !_Filter_CheckedRecoData.Contains(x)).ToList();
                _Filter_CheckedRecoData.AddRange(_GSTR2Report);
            }

            foreach(GSTR2Report item in _Filter_CheckedRecoData)
            {
                List<GSTR2Report> _InData = new List<GSTR2Report>();
                string invno = item.InvNo;
                string sGSTN = item.GSTIN;
                string EMail = item.CustomerVendorEMail;

                string customer = item.CustomerVendor;
                

                // A row with a blank invoice number never starts a packet. It is still copied into
                // a packet that another row with the same email and GSTIN starts.
                if (!string.IsNullOrWhiteSpace(invno))
                {
                    // The packet key is email plus GSTIN, not the counterparty name. The first row
                    // met for a pair creates the packet and supplies sCustomer, and later rows of
                    // that pair are skipped because the packet already exists. Example: invoices A
                    // (3 rows) and B (2 rows) with the same GSTIN and email give one packet of 5
                    // rows.
                    if(_CustomerWiseData.Where(x=>x.sEmail == EMail && x.sGSTIN == sGSTN).Count() <= 0)
                    {
                        List<GSTR2Report> _Filter1_CheckedRecoData = _Filter_CheckedRecoData.Where(x => x.GSTIN == sGSTN && x.CustomerVendorEMail == EMail).ToList();

                        if (_Filter1_CheckedRecoData!=null)
                        {
                            if (_Filter1_CheckedRecoData.Count()>0)
                            {
                                for (int j = 0; j < _Filter1_CheckedRecoData.Count(); j++)
                                {
                                    // Each row is copied into a new GSTR2Report. Amounts and rate
                                    // go through Convert.ToDecimal, the colour flags are carried
                                    // over, and the packet's email is stored in sReferenceType.
                                    _InData.Add(new GSTR2Report
                                    {
                                        VType = _Filter1_CheckedRecoData[j].VType,
                                        VName = _Filter1_CheckedRecoData[j].VName,
                                        InvNo = _Filter1_CheckedRecoData[j].InvNo,
                                        InvDate = _Filter1_CheckedRecoData[j].InvDate,

                                        BillNo = _Filter1_CheckedRecoData[j].BillNo,
                                        BillDate = _Filter1_CheckedRecoData[j].BillDate,
                                        GSTIN = _Filter1_CheckedRecoData[j].GSTIN,
                                        CustomerVendor = _Filter1_CheckedRecoData[j].CustomerVendor,
                                        BusinessType = _Filter1_CheckedRecoData[j].BusinessType,
                                        InvValue = Convert.ToDecimal(_Filter1_CheckedRecoData[j].InvValue),

                                        TaxableValue = Convert.ToDecimal(_Filter1_CheckedRecoData[j].TaxableValue),
                                        CGST = Convert.ToDecimal(_Filter1_CheckedRecoData[j].CGST),
                                        SGST = Convert.ToDecimal(_Filter1_CheckedRecoData[j].SGST),
                                        IGST = Convert.ToDecimal(_Filter1_CheckedRecoData[j].IGST),
                                        Cess = Convert.ToDecimal(_Filter1_CheckedRecoData[j].Cess),
                                        Rate = Convert.ToDecimal(_Filter1_CheckedRecoData[j].Rate),

                                        bBillDateColor = _Filter1_CheckedRecoData[j].bBillDateColor,
                                        bBillNoColor = _Filter1_CheckedRecoData[j].bBillNoColor,
                                        bCGSTColor = _Filter1_CheckedRecoData[j].bCGSTColor,
                                        bSGSTColor = _Filter1_CheckedRecoData[j].bSGSTColor,
                                        bIGSTColor = _Filter1_CheckedRecoData[j].bIGSTColor,
                                        bCessColor = _Filter1_CheckedRecoData[j].bCessColor,
                                        bInvValueColor = _Filter1_CheckedRecoData[j].bInvValueColor,
                                        bTaxableColor = _Filter1_CheckedRecoData[j].bTaxableColor,
                                        sReferenceType = EMail
                                    });
                                }

                                List<GSTR2BNotifyData> _TabData = new List<GSTR2BNotifyData>();

                                _TabData.Add(new GSTR2BNotifyData
                                {
                                    iTab = 1,
                                    Data = _InData
                                });

                                _CustomerWiseData.Add(new GSTR2BNotify
                                {
                                    sCustomer = customer,
                                    sEmail=EMail,
                                    sGSTIN=sGSTN,
                                    TabData= _TabData
                                });
                            }
                        }
                    }
                }
            }

            return _CustomerWiseData;
        }

        /// <summary>
        /// Formats an integer date as dd/MM/yyyy; a value of 0 or below gives an empty string. The
        /// text is wrapped in bl&lt;string&gt; and returned as JSON.
        /// </summary>
        public ActionResult ConvertIntDate(int iDate)
        {
            string date = string.Empty;
            if(iDate>0)
            {
                date = new BL_DateTime().IntToDate(iDate).ToString("dd/MM/yyyy");
            }
            return Json(new bl<string>(date));
        }
        [HttpGet]
        public ActionResult open()
        {
            string path = string.Empty;
            // The response is always the same HTML page from the Files folder under the
            // application base directory. It is sent as text/html, with its own file name as the
            // download name.
            string root = AppDomain.CurrentDomain.BaseDirectory.ToString() + "Files\\";
            path = @"Enabling-access-to-Upload-API.html";
            path = root + path;
            return File(path, "text/html", Path.GetFileName(path));
        }
        #endregion GSTR2BNotify

        /// <summary>
        /// Prepares the update-master page. The defaults are account mode; the label and the
        /// customer list switch to sub-ledger mode when GST is set to use sub ledgers.
        /// </summary>
        public ActionResult UpdateMaster(int iCompId, int LoginId)
        {
            bool bIsXBRL = false;

            ViewBag.iSubLedger = 0;
            ViewBag.AcctSubLedger = "Account";

            int iYearId = FConvert.GetYearId(iCompId);
            GSTPreferences objGSTPreferences = objBLPreferences.GetPreferencesDetails(iCompId, iYearId, ref strError);
            // The bValreNix_Version session flag picks the version label. Only the other path also
            // computes a further version flag from the GST preferences.
            if (Convert.ToBoolean(Session["bValreNix_Version"]) == true)
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objGSTPreferences);
            }

            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                strError = "";
                ClsTriggersW objTriggers = new ClsTriggersW();

                bIsXBRL = true;
                ViewBag.iSubLedger = 1;
                ViewBag.AcctSubLedger = "Sub Ledger";

                // The sub-ledger master's own name replaces the default label when it is set and
                // differs from 'Sub Ledger'. strError is cleared just before this call, so it
                // carries only this lookup's message.
                string MasterName = objTriggers.GetMasterName(iCompId, 50, ref strError);
                if (!string.IsNullOrWhiteSpace(MasterName) && MasterName != "Sub Ledger")
                {
                    ViewBag.AcctSubLedger = MasterName;
                }
            }

            // bIsXBRL becomes true only on the sub-ledger path, so the customer list always
            // follows the same mode as the label.
            ViewBag.CustomerList = objBlWGen.GetCustomerData(bIsXBRL);
            ViewBag.LoginId = LoginId;
            ViewBag.iCompId = iCompId;

            return View();
        }
        public ActionResult GetAddUpdateMaster(int? iCompId, int? LoginId)
        {
            ViewBag.LoginId = LoginId;
            ViewBag.iCompId = iCompId;
            return PartialView("_Updatemaster");
        }
        [HttpGet]
        public JsonResult GetAllStates()
        {
            List<clsAccount> ObjDataTable = new List<clsAccount>();
            try
            {
                // A null result from the state lookup is replaced with an empty list, so a
                // successful call always returns a JSON array. On an exception the message is
                // logged and kept in strError, and the action returns null instead of JSON.
                ObjDataTable = objBlWGen.GetStates();

                if (ObjDataTable == null)
                {
                    ObjDataTable = new List<clsAccount>();  
                }
            
                List<clsAccount> jsonSer = ObjDataTable;
                return Json(jsonSer, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() +" [Controller] GetAllStates : "+ ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        [HttpPost]
        public ActionResult SaveMastersData(int iCompId, int LoginId, UpdateExternalMaster _UpdateExternalMaster)
        {
            string sJSONError = string.Empty;
            try
            {
                UpdateExternalMasterResponse _UpdateExternalMasterResponse = new UpdateExternalMasterResponse();

                // The save runs only when at least one of HSN/SAC, port code or PIN code is
                // selected. Otherwise the freshly created response object is returned with its
                // default values.
                if (_UpdateExternalMaster.bHSNSAC || _UpdateExternalMaster.bPortCode || _UpdateExternalMaster.bPinCode)
                {
                    _UpdateExternalMasterResponse = objBLPreferences.SaveAddUpdateMastersData(iCompId, LoginId, _UpdateExternalMaster, ref sJSONError);
                }

                // The reply carries the three per-master results first, then their three messages,
                // in the order HSN/SAC, port code, PIN code.
                return Json(new bm<bool,bool,bool,string,string,string>(_UpdateExternalMasterResponse.bHSNSAC, _UpdateExternalMasterResponse.bPortCode, _UpdateExternalMasterResponse.bPinCode, _UpdateExternalMasterResponse.sHSNSACMsg, _UpdateExternalMasterResponse.sPortCodeMsg, _UpdateExternalMasterResponse.sPinCodeMsg));
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SaveMastersData : " + ex.Message);
                // On an exception the reply is false plus whatever message the save had already
                // written into sJSONError, which may be empty.
                return Json(new t<bool,string>(false, sJSONError));
            }
        }
    }
}
