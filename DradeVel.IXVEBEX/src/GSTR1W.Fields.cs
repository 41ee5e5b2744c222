/*
 * Holds the instance state of GSTR1W: helper objects, working lists and string holders. Each is
 * created or set empty as soon as an instance is built, so the class's methods can add to or read
 * them without null checks. One list is static, so it is shared across instances rather than owned
 * by any single one.
 */
using System.Collections.Generic;
using ClosedXML.Excel;
using Newtonsoft.Json;
using System.Xml.XPath;
using System.Web.Script.Serialization;
using System.Web;
using Focus.GSTN.API;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using DradeVel.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using TelsaRix.Schema.Models;
using TelsaRix.Schema.Models.GSTR1;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        /// <summary>
        /// Each helper object below is built eagerly with every GSTR1W instance, even if a given
        /// run never calls it.
        /// </summary>
        BLPreferences objBLPreferences = new BLPreferences();

        BL_DateTime objBLDate = new BL_DateTime();
        GSTRValidate objGSTRValidate = new GSTRValidate();
        /// <summary>
        /// Being static, this one list is shared by every GSTR1W instance, and its entries persist
        /// beyond the life of any single instance until code clears them.
        /// </summary>
        public static List<GSTR1Report> lstSummaryforExcel = new List<GSTR1Report>();

        List<GSTR1Report> lstGSTR1DtlSum = new List<GSTR1Report>();
        List<GSTR1Report> lstGSTR1DtlView = new List<GSTR1Report>();
        GSTR1OfflineW objGSTR1OfflineW = new GSTR1OfflineW();

        string strError = string.Empty;
        string sCustFilterQry1 = string.Empty;

        BussinessEntities objBE = new BussinessEntities();
        BL_General objBLGen = new BL_General();
        BLGSTR1 objBLG1 = new BLGSTR1();

        /// <summary>
        /// All these lists start empty. B2BB2CEXPInvoices is the element type of several of them,
        /// and CDNRCDNURInvoices of others, so only the list an item sits in tells which group it
        /// belongs to.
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
        /// This second set repeats the element types of the B2B, B2CL, EXP, CDNR and CDNUR lists
        /// above but is kept separately.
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
        /// These eleven strings start as string.Empty rather than null, so length checks or
        /// concatenation on them work before anything is assigned.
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
