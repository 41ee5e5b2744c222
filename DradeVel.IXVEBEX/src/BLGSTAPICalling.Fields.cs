/*
 * Holds the state of the partial class BLGSTAPICalling: helper objects, lists typed by report and
 * invoice models, and string fields. Every instance field is set by an initializer, so a new
 * instance starts with empty lists and empty strings, never null. The one static list is the
 * exception: it is shared by all instances.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.GSTR1;

namespace DradeVel.IXVEBEX
{
    public partial class BLGSTAPICalling
    {
        BLPreferences objBLPreferences = new BLPreferences();
        BL_DateTime objBLDate = new BL_DateTime();
        GSTRValidate objGSTRValidate = new GSTRValidate();
        /// <summary>
        /// These three lists share the GSTR1Report type and start empty on each new instance. Their
        /// contents last as long as that instance does.
        /// </summary>
        List<GSTR1Report> listobjgstr1 = new List<GSTR1Report>();
        List<GSTR1Report> lstGSTR1DtlSum = new List<GSTR1Report>();
        List<GSTR1Report> lstGSTR1DtlView = new List<GSTR1Report>();
        /// <summary>
        /// Because this list is static, one list exists for the whole type. Items added through any
        /// instance are visible to every other instance until something clears them.
        /// </summary>
        public static List<GSTR1Report> lstSummaryforExcel = new List<GSTR1Report>();
        GSTR1OfflineW objGSTR1OfflineW = new GSTR1OfflineW();
        /// <summary>
        /// Both error strings start as string.Empty rather than null, so they can be compared or
        /// appended to without a null check.
        /// </summary>
        string strError = string.Empty;
        string sError = string.Empty;
        BussinessEntities objBE = new BussinessEntities();
        BL_General objBLGen = new BL_General();
        BLGSTR1 objBLG1=new BLGSTR1();
        /// <summary>
        /// Several lists share one model type. B2BB2CEXPInvoices backs the B2B, B2CL and EXP lists,
        /// and CDNRCDNURInvoices backs both CDNUR lists. The list chosen, not the element type,
        /// tells these groups apart.
        /// </summary>
        List<B2BB2CEXPInvoices> lstB2BUploadJs = new List<B2BB2CEXPInvoices>();
        List<B2BB2CEXPInvoices> lstB2CLUploadJs = new List<B2BB2CEXPInvoices>();
        List<CDNRCDNURInvoices> lstCDNURUploadJsB2CL = new List<CDNRCDNURInvoices>();
        List<CDNRCDNURInvoices> lstCDNURUploadJsB2CS = new List<CDNRCDNURInvoices>();
        List<B2CSJs> lstB2CSUploadJs = new List<B2CSJs>();

        List<B2BB2CEXPInvoices> lstEXPUploadJs = new List<B2BB2CEXPInvoices>();

        List<CDNRCDNURInvoices> lstCDNRUploadJs = new List<CDNRCDNURInvoices>();
        List<ATInvoices> lstATUploadJs = new List<ATInvoices>();
        List<ATADJInvoices> lstATADJUploadJs = new List<ATADJInvoices>();
       
        List<VoucherMapping> lstPurReverseChargeURDealer = new List<VoucherMapping>();
        List<VoucherMapping> lstDeliveryNotes = new List<VoucherMapping>();
        List<B2BB2CEXPInvoices> lstHSNTempJs = new List<B2BB2CEXPInvoices>();
        List<B2BB2CEXPInvoices> lstExempInvoicesJs = new List<B2BB2CEXPInvoices>();
        List<VoucherDocs> lstVoucherDocsJs = new List<VoucherDocs>();
        List<ExcelDocsCount> lstPurInwardSupply = new List<ExcelDocsCount>();
        List<G2OnlineHSN> lstHSNSalReturnsTempJs = new List<G2OnlineHSN>();


        /// <summary>
        /// The Focus lists reuse the same model types as the upload lists above.
        /// </summary>
        List<B2BB2CEXPInvoices> lstFocusB2BJs = new List<B2BB2CEXPInvoices>();
        List<B2BB2CEXPInvoices> lstFocusB2CLJs = new List<B2BB2CEXPInvoices>();
        List<B2BB2CEXPInvoices> lstFocusEXPJs = new List<B2BB2CEXPInvoices>();
        List<CDNRCDNURInvoices> lstFocusCDNRJs = new List<CDNRCDNURInvoices>();
        List<CDNRCDNURInvoices> lstFocusCDNURJs = new List<CDNRCDNURInvoices>();
        List<GSTR1Report> lstFocusRecoDtlView = new List<GSTR1Report>();

        List<GSTR1Report> lstDVGST = new List<GSTR1Report>();
        List<GSTDataDiff> lstFocusDiff = new List<GSTDataDiff>();

        /// <summary>
        /// Each JSON string starts empty rather than null.
        /// </summary>
        string jsonGSTR1_B2B = string.Empty;
        string jsonGSTR1_B2CL = string.Empty;
        string jsonGSTR1_B2CS = string.Empty;
        string jsonGSTR1_NIL = string.Empty;
        string jsonGSTR1_EXP = string.Empty;
        string jsonGSTR1_AT = string.Empty;
        string jsonGSTR1_CDN = string.Empty;
        string jsonGSTR1_TXPD = string.Empty;
        string jsonGSTR1_HSN = string.Empty;
        string jsonGSTR1_CDNUR = string.Empty;
        string jsonGSTR1_Docs = string.Empty;
    }
}
