/*
 * Resolves a company name for display, checks and resolves a recipient email address, and builds a
 * PDF report that is then mailed. GetGSTINCompanyName reads preferences for the session's company.
 * When a tag is configured, it uses the tag's company name instead of the stored one.
 * SendEmailmethod takes the address either from typed text or from the selected vendor's account
 * and lowercases it. It then checks the address with IsValidEmail and writes it back through its
 * ref parameter, reporting problems in ErrorMessage rather than by throwing. SendingMailData
 * generates the PDF, sends it as an attachment and turns the outcome into a numeric status.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using System.Web;
using System.Text.RegularExpressions;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {
        private BLPreferences objBLPreferences = new BLPreferences();
        /// <summary>
        /// Passed by reference to the preferences lookup in GetGSTINCompanyName, so any text that
        /// call leaves here stays on the instance afterwards.
        /// </summary>
        private string strError = "";
        private BLGSTR1 objBLG1 = new BLGSTR1();
        private BL_General objBLGen = new BL_General();
        private BLGSTR2 objBLG2 = new BLGSTR2();
        public List<GSTR2Report> fnlstgstr2 = new List<GSTR2Report>();
        private string sPrefGSTIN = string.Empty;
        private string sTagMasterIds = string.Empty;
        private int iPrefPlaceofSupply = -1;
        private List<GSTR2Report> lstDVGST = new List<GSTR2Report>();
        private GSTR1OfflineW objGSTR1OfflineW = new GSTR1OfflineW();
        private string sTagQry = string.Empty;
        private string sCustFilterQry = string.Empty;
        private BussinessEntities objBE = new BussinessEntities();
        private List<B2BIMPRCMInvoices> lstB2BJs = new List<B2BIMPRCMInvoices>();
        private List<B2BIMPRCMInvoices> lstB2BURJs = new List<B2BIMPRCMInvoices>();
        private List<B2BIMPRCMInvoices> lstIMPJs = new List<B2BIMPRCMInvoices>();
        private List<CDNRCDNURInvoices> lstCNJs = new List<CDNRCDNURInvoices>();
        private List<CDNRCDNURInvoices> lstDNJs = new List<CDNRCDNURInvoices>();
        private List<ATADJAT3BInvoices> lstAPJs = new List<ATADJAT3BInvoices>();
        private List<ATADJAT3BInvoices> lstAPADJJs = new List<ATADJAT3BInvoices>();
        private List<B2BIMPRCMInvoices> lstHSNTempJs = new List<B2BIMPRCMInvoices>();
        private List<B2BIMPRCMInvoices> lstNilSuppliesJs = new List<B2BIMPRCMInvoices>();
        private List<CDNRCDNURInvoices> lstCNURJs = new List<CDNRCDNURInvoices>();
        private List<CDNRCDNURInvoices> lstDNURJs = new List<CDNRCDNURInvoices>();
        private List<SelfInvoices> lstSelfInvoicesJs = new List<SelfInvoices>();
        private List<G2OnlineHSN> lstHSNSalReturnsTempJs = new List<G2OnlineHSN>();
        public G2OnlineData G2Data = new G2OnlineData();
        private List<GSTDataDiff> lstAlmenoDiff = new List<GSTDataDiff>();
        private GSTRValidate objGSTRValidate = new GSTRValidate();
        private BLReturnsFiling objBLRF = new BLReturnsFiling();

        public string GetGSTINCompanyName()
        {
            string GSTINCompanyName = string.Empty;
            int iCompanyID = 0;
            // Preferences are read for the company id held in the web session; Convert.ToInt32
            // turns a missing session value into 0. The second argument is always 0.
            GSTPreferences objPref = objBLPreferences.GetPreferencesDetails(Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), iCompanyID, ref strError);
            int iPlaceOfSupply = -1;
            string sTagIDs = string.Empty;

            try
            {
                // A positive iCDId together with a non-negative iTag sends the lookup to the
                // tag-based name; any other combination uses the company name stored in
                // preferences as it is.
                if (objPref.iCDId > 0 && objPref.iTag > -1)
                {
                    bool bIsValidAccPeriod = false;
                    // Place of supply is passed as -1. The validity flag and tag ids this call
                    // fills in are not read afterwards.
                    GSTINCompanyName = objBLGen.GetMultiEnityTagCompanyName(Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), objPref.iTag, iPlaceOfSupply, ref bIsValidAccPeriod, ref sTagIDs);
                    if (string.IsNullOrEmpty(GSTINCompanyName))
                    {
                        FConvert.LogFile("Almeno8GSTWBL.log", DateTime.Now.ToString() + " [GSTR2AW] GetGSTINCompanyName : Company Name is not defined with respective tag.");
                        // An empty tag name is treated as a setup problem: it is logged and the
                        // caller gets an empty string, not the preference name.
                        return "";
                    }
                }
                else
                {
                    GSTINCompanyName = objPref.sCompanyName;
                }
                return GSTINCompanyName;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTWBL.log", DateTime.Now.ToString() + " [grdMainGSTR2A] GetGSTINCompanyName : " + ex.Message);
                // Returns whatever name was assigned before the failure, which is empty when the
                // tag lookup itself threw.
                return GSTINCompanyName;
            }
        }
        #region Send Email method related
        /// <summary>
        /// This method verifies that the user entered or vendor email id is valid
        /// </summary>
        public void SendEmailmethod(int iCompId, bool rbEmail, ref string EmailTxt, bool rbVendor, ref string sVendor, string GSTIN, bool bMultiSelection, ref string ErrorMessage, ref bool bCustomerVendor)
        {
            string sVendorName = string.Empty;
            string sVEmail = string.Empty;
            string sCEmail = ""; ;
            bool bIsMultiSelection = bMultiSelection;
            string sVendorAcName = sVendor;
            string sGSTIN = GSTIN;
            // The typed address takes precedence when both flags are set; with neither set,
            // nothing is changed and no error is reported.
            if (rbEmail)
            {
                bCustomerVendor = false;
                // Lowercasing matters because IsValidEmail's pattern lists only lowercase letters
                // in its explicit ranges.
                sCEmail = EmailTxt.ToLower();
                // An empty address sets the error but does not return; the check further down then
                // skips validation, so EmailTxt stays empty.
                if (sCEmail == "")
                {
                    SetLog.Log("NorvaRaBL.log", DateTime.Now.ToString() + "GSTR2AW:Email field is mandatory.");
                    ErrorMessage = "Email field is mandatory.";
                }
            }
            else if (rbVendor)
            {
                if (bIsMultiSelection)
                {
                    // With several vouchers selected, no single vendor is resolved here. The
                    // method only flags vendor mode and returns, with no address and no error.
                    bCustomerVendor = true;
                    return;
                }
                if (string.IsNullOrWhiteSpace(sVendorAcName))
                {
                    SetLog.Log("NorvaRaBL.log", DateTime.Now.ToString() + "GSTR2AW: [GetCustomerEmailId]:Vendor is not available for selected voucher.");
                    ErrorMessage = "Vendor is not available for selected voucher.";
                    return;
                }
                // The lookup also fills sVendorName, which is not used here. The null-conditional
                // keeps a null result from throwing, and the blank check below treats it as a
                // missing address.
                sCEmail = objBLG2.GetCustomerEmailId(iCompId, sVendorAcName, sGSTIN, ref sVendorName)?.ToLower();
                if (string.IsNullOrWhiteSpace(sCEmail))
                {
                    SetLog.Log("NorvaRaBL.log", DateTime.Now.ToString() + "GSTR2AW: [GetCustomerEmailId] Mail cannot be sent as there is/are no Email addresse(s) available for selected vendor(s).");
                    ErrorMessage = "Mail cannot be sent as there is/are no Email addresse(s) available for selected vendor(s).";
                    return;
                }
                // Set only once an address was found, so an invalid-format failure below reports
                // the vendor account as its source.
                bCustomerVendor = true;
            }
            if (sCEmail != "")
            {
                if (!IsValidEmail(sCEmail))
                {
                    if (bCustomerVendor)
                    {
                        SetLog.Log("NorvaRaBL.log", DateTime.Now.ToString() + "GSTR2AW: Invalid Email Format in Vendor Account.");
                        ErrorMessage = "Invalid Email Format in Vendor Account.";
                    }
                    else
                    {
                        SetLog.Log("NorvaRaBL.log", DateTime.Now.ToString() + "GSTR2AW: IsValidEmail: Invalid Email Format.");
                        ErrorMessage = "Invalid Email Format.";
                    }
                }
                else
                {
                    sVEmail = sCEmail;
                    EmailTxt = sVEmail;
                }

            }
        }
        public bool IsValidEmail(string inputEmail)
        {
            string strRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

            // No RegexOptions.IgnoreCase is given, so matching is case-sensitive against the
            // lowercase ranges; an address whose first character is an uppercase letter fails.
            Regex re = new Regex(strRegex);


            if (!re.IsMatch(inputEmail))
            {
                SetLog.Log("NorvaRaBL.log", DateTime.Now.ToString() + "GSTR2AW: IsValidEmail: Invalid Email Format.");
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// This method creates a PDF file from the given data, attaches it to a mail and sends it.
        /// </summary>
        private int SendingMailData(string sPath, string FileName, List<GSTRFields> lstAlmeno, List<GSTRFields> lstGST, string sTitle, string CustomerVendor, string CompanyName, string CustomerVendoremail, bool bDetailedView)
        {
            // The result is 1 when the mail was sent and -1 when sending failed with an error
            // message. It is 0 when sending failed with no message, when the PDF could not be
            // built, or on an exception.
            int iStatus = 0;
            string Errormsg = string.Empty;
            try
            {
                PDFCreation objPdf = new PDFCreation();
                if (objPdf.GeneratePDF(sPath, FileName, lstAlmeno, lstGST, sTitle, CustomerVendor, CompanyName, bDetailedView, ref Errormsg))
                {
                    // The attachment path joins sPath and FileName with a backslash. Errormsg is
                    // the same variable GeneratePDF was given, and it now also collects send
                    // errors.
                    bool mailSendStatus = objBLG2.SendingEmail(sPath + "\\" + FileName, CustomerVendoremail, CompanyName, sTitle, ref Errormsg);
                    if (mailSendStatus)
                    {
                        iStatus = 1;
                    }
                    else if (Errormsg != "")
                    {
                        iStatus = -1;
                        // Every non-empty send error is logged with this fixed mail-settings text;
                        // the error text itself is not written to the log.
                        SetLog.Log("NorvaRaBL.log", DateTime.Now.ToString() + " SendingMailData()[GeneratePDF()] : Mail Settings is not defined in Configure Transactions.");
                    }
                    else if (!mailSendStatus)
                    {
                        iStatus = 0;
                    }
                }
                else
                {
                    // A failed PDF build leaves the status at 0, logs the generator's message, and
                    // never attempts to send.
                    SetLog.Log("NorvaRaBL.log", DateTime.Now.ToString() + " SendingMailData()[GeneratePDF()] : " + Errormsg.ToString());
                }
                return iStatus;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [grdMainGSTR2A] SendingMailData : " + ex.Message);
                return iStatus;
            }
        }
        #endregion

    }
}
