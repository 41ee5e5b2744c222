/*
 * Builds e-way bill data from a voucher posted as JSON and keeps it in Session for later requests;
 * the timing log labels this as a before-save check. EWayBillDataBS reads the header fields and
 * body rows. It finds which body columns hold CGST, SGST, IGST, cess and taxable value, and turns
 * each row into an EWayBillTaxes whose amounts are rate times taxable value. It fills an
 * EWayBillHeader from named header fields and passes it to objTriggers.IsValidEWayBillEntry. The
 * return value is empty on success, "JsonInfo" when JSON already exists for a lite-version
 * document, or otherwise a message. Session["Enablepopup"] tells the caller whether to open the
 * e-way bill popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using DotNet.Highcharts;
using System.Web.Routing;
using System.Diagnostics;
using Newtonsoft.Json;

using DradeVel.IXVEBEX;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using Focus.Common.DataStructs;
using TelsaRix.Schema;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Drawing;
using ClosedXML.Excel.Drawings;
using QRCoder;
using DradeVel.Help;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {

        #region
        /// <summary>
        /// Request validation is turned off so that the raw voucher JSON reaches objVoucher as
        /// posted. iFocusCDID is used only when Session has no CDID and the lite flag is off.
        /// </summary>
        [ValidateInput(false)]
        public string EWayBillDataBS(long iFocusCDID, bool bHomePage, string objVoucher, bool bEditing, bool bSuspend)
        {
            // An empty result means success to the caller. It is replaced only by "JsonInfo", a
            // validation message or an exception message.
            string result = string.Empty;
            try
            {
                // The stopwatch covers the whole check. The elapsed time is logged only when the
                // voucher deserializes to a non-null object.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Clears any message left by a previous voucher in the same session, so a stale
                // validation text is not shown for this one.
                Session["EWBValidation"] = null;
                string sReslt = string.Empty;
                string sError = string.Empty;
                // Set only on the lite path. At the end it turns an otherwise successful check
                // into the "JsonInfo" result.
                bool isJSONCreation = false;

                // A null or empty payload skips all processing. sReslt stays empty, so the method
                // falls through to the success branch, enables the popup and returns an empty
                // string.
                if (!string.IsNullOrEmpty(objVoucher))
                {

                    List<IdNamePair> lstFConfigMaster = new List<IdNamePair>();
                    List<VoucherMapping> lstVoucherMapping = new List<VoucherMapping>();
                    var obj = new MetaDataVoucher();
                    try
                    {
                        string content = objVoucher;
                        // With NullValueHandling.Ignore, JSON nulls leave the matching properties
                        // at their defaults instead of assigning null.
                        var ser = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
                        obj = JsonConvert.DeserializeObject<MetaDataVoucher>(content, ser);
                    }
                    catch (Exception Ex)
                    {
                        // A parse failure is only written to the GST UI log with a timestamp and
                        // is not rethrown.
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] EwayBillingData : " + Ex.Message.ToString());
                    }

                    // JsonConvert returns null for a literal null payload, and in that case
                    // nothing below runs.
                    if (obj != null)
                    {
                        ClsTriggersW objTriggers = new ClsTriggersW();
                        List<EWayBillTaxes> lstGSTRow = new List<EWayBillTaxes>();
                        // The first header entry is taken before nulls are filtered. It carries
                        // voucher-wide values such as LiteVersion, SessionId, CompanyId, voucher
                        // type and abbreviation.
                        var objHeader = obj.data.header.ToList()[0];
                        // objList becomes the list of field entries that every later lookup by
                        // sFieldName searches.
                        var objList = obj.data.header.ToList();

                        //Remove Null Records
                        objList = objList.Where(x => x != null).ToList();
                        //remove 1st row i.e., Tags
                        objList = objList.Skip(1).ToList();


                        // The lite flag is written to Session and to the static
                        // GSTDBCreation.bLyte_Version. Being static, that field is shared by every
                        // request in the process.
                        bool bLyteVertion = objHeader.LiteVersion;
                        Session["sSessionId"] = objHeader.SessionId;
                        Session["bValreNix_Version"] = bLyteVertion;
                        GSTDBCreation.bLyte_Version = bLyteVertion;
                        bool isLite = bLyteVertion;
                        Int32 iCompID = objHeader.CompanyId;
                        Session["CompanyId"] = iCompID;
                        // The year id is derived from the company alone, and both ids are used to
                        // load preferences.
                        Int32 iYearID = FConvert.GetYearId(iCompID);

                        // Fills the objPref field with the preferences for this company and year.
                        // Any error text goes into sError.
                        objPref = objBLPreferences.GetPreferencesDetails(iCompID, iYearID, ref sError);
                        int iAccDate = objHeader.AccountingDate;
                        int iVoucherType = objHeader.iVoucherType;
                        string sVoucherAbbr = objHeader.sVoucherAbbreviation;
                        // DocNo must be present among the header fields. If it is missing, the [0]
                        // index throws, and the outer catch returns the exception message.
                        string sDocNo = Convert.ToString(objList.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                        Session["DocNumber"] = sDocNo;

                        // Only lite-version documents are checked for already generated JSON. The
                        // check is keyed by company, voucher type and document number.
                        if (bLyteVertion)
                        {
                            isJSONCreation = objBLGen.CheckJSONGenerated(iCompID, iVoucherType, sDocNo);
                        }

                        BL_Registry BRL = new BL_Registry();

                        List<FCoreMaster> lstConfigurationMasterList = new List<FCoreMaster>();
                        List<IdNamePair> lstFixTable = new List<IdNamePair>();
                        lstConfigurationMasterList = objBLGen.GetFConfigureMasters();
                        // Only header metadata whose iDataTypeId is 12 are candidates for
                        // configuration-master values.
                        var lstMetaDataHeader = objHeader.MetaDataHeader.Where(x => x.iDataTypeId == 12).ToList();

                        foreach (var item in lstMetaDataHeader)
                        {
                            // Account, place-of-supply, city and state fields are left out of
                            // lstFConfigMaster. Every other candidate is collected when the
                            // voucher carries a value for it.
                            switch (item.sFieldName)
                            {
                                case "SalesAC":
                                case "CustomerAC":
                                case "VendorAC":
                                case "PlaceofSupply":
                                case "City":
                                case "StateName":
                                    break;
                                default:
                                    // A header value matches only when both the field name and the
                                    // field id agree. When several match, the first one's
                                    // FieldValue is kept in Tag.
                                    var objList1 = objList.Where(x => x.sFieldName == item.sFieldName && x.iFieldId == item.iFieldId).ToList();
                                    if (objList1.Count == 0) break;
                                    IdNamePair objIdNamePair = new IdNamePair();
                                    objIdNamePair.Name = objList1[0].sFieldName;
                                    objIdNamePair.Tag = objList1[0].FieldValue;
                                    lstFConfigMaster.Add(objIdNamePair);
                                    break;
                            }
                        }
                        if (lstFConfigMaster.Count > 0)
                        {
                            // For each collected field, a configure master whose caption equals
                            // the field name supplies the ID as its iMasterTypeId. Fields with no
                            // such master keep the ID they were created with.
                            for (int i = 0; i < lstFConfigMaster.Count; i++)
                            {
                                if (lstConfigurationMasterList.Where(x => x.sCaption == lstFConfigMaster[i].Name).ToList().Count() > 0)
                                {
                                    lstFConfigMaster[i].ID = lstConfigurationMasterList.Where(x => x.sCaption == lstFConfigMaster[i].Name).ToList()[0].iMasterTypeId;
                                    lstFConfigMaster[i].Name = lstConfigurationMasterList.Where(x => x.sCaption == lstFConfigMaster[i].Name).ToList()[0].sCaption;
                                    var sTag = lstFConfigMaster[i].Tag;
                                    lstFConfigMaster[i].Tag = sTag;
                                }
                            }
                        }

                        // Each body row is a list of field cells and may contain null entries,
                        // which are dropped per row below.
                        List<List<MetaDataRows>> objBodyTable = obj.data.body.rows;
                        // Stores the filtered header fields for later requests in this session.
                        Session["VoucherHeader"] = objList.ToList();
                        // If no section details exist, or none match this voucher type, the e-way
                        // bill work is skipped. sReslt then stays empty and the method ends on the
                        // success path.
                        var lstSectionDetails = objBLPreferences.GetSectionsDataforInvoiceValidation(iCompID, ref sError);
                        if (lstSectionDetails != null)
                        {
                            var RecCount = lstSectionDetails.Where(x => x.iVoucherType == iVoucherType).Count();

                            if (RecCount > 0)
                            {
                                // Rows are numbered from 1. iBook, iFATag and CCode stay 0 when
                                // the voucher does not supply them, and the validator receives
                                // those zeros.
                                int iRow = 1, iBook = 0, iFATag = 0, CCode = 0;
                                List<int> LstId = new List<int>();
                                List<GSTFieldsMapping> lstGSTVal = new List<GSTFieldsMapping>();
                                List<MProduct> lstProduct = new List<MProduct>();

                                // With sub-ledger enabled, the configure master with iMasterTypeId
                                // 50 gives the caption of the header field that holds the
                                // sub-ledger id.
                                if (objBLGen.IsSubLedgerEnabledOnGST(iCompID))
                                {
                                    string sSubLedgerMasterName = string.Empty;
                                    string sSubLedgerValue = string.Empty;
                                    if (lstConfigurationMasterList.Where(x => x.iMasterTypeId == 50).Count() > 0)
                                    {
                                        sSubLedgerMasterName = lstConfigurationMasterList.Where(x => x.iMasterTypeId == 50).ToList()[0].sCaption;
                                    }
                                    if (objList.Where(x => x.sFieldName == sSubLedgerMasterName).Count() > 0)
                                    {
                                        sSubLedgerValue = Convert.ToString(objList.Where(x => x.sFieldName == sSubLedgerMasterName).ToList()[0].FieldValue);
                                    }
                                    int iValue = 0;
                                    // A missing caption, a missing field, a non-numeric value or a
                                    // value of 0 or less all leave iValue at most 0. For example,
                                    // an empty value fails TryParse, so iValue is 0 and the method
                                    // stops with the sub-ledger message.
                                    bool bResult = int.TryParse(sSubLedgerValue, out iValue);
                                    if (iValue > 0)
                                    {
                                        CCode = iValue;
                                    }
                                    else
                                    {
                                        sReslt = "Sub Legder is not selected";
                                        Session["EWBValidation"] = sReslt;
                                        // Both branches clear the cached tax rows and disable the
                                        // popup. The message is returned unless it contains
                                        // "quit", in which case an empty string is returned.
                                        if (sReslt.Contains("quit"))
                                        {
                                            Session["lststaticEwaybilltaxes"] = new List<EWayBillTaxes>();
                                            Session["Enablepopup"] = "false";
                                            return string.Empty;
                                        }
                                        else
                                        {
                                            Session["lststaticEwaybilltaxes"] = new List<EWayBillTaxes>();
                                            Session["Enablepopup"] = "false";
                                            return sReslt;
                                        }
                                    }
                                }

                                // Only the first mapping row for this voucher type is used for the
                                // section name and iVType.
                                lstVoucherMapping = lstSectionDetails.Where(x => x.iVoucherType == iVoucherType).ToList();
                                RecCount = lstVoucherMapping[0].iVMCount;

                                string InvSectionName = lstVoucherMapping[0].sSectionName;

                                // For iVType 1 or 2 the field mapping is narrowed to this section.
                                // For any other value, the mapping for all sections of the voucher
                                // type is fetched.
                                if (lstVoucherMapping[0].iVType == 1 || lstVoucherMapping[0].iVType == 2)
                                {
                                    lstGSTVal = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, InvSectionName, "", ref sError, 0);
                                }
                                else
                                {
                                    lstGSTVal = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, "", "", ref sError, 0);
                                }
                                // These default column captions are used on the lite path and for
                                // any parameter the mapping does not define.
                                string sCGSTField = "CGST";
                                string sSGSTField = "SGST";
                                string sIGSTField = "IGST";
                                string sCessField = "Cess";
                                string sTaxableValue = "Taxable Value";
                                // Outside lite mode, the mapped names for crt, srt, irt, csrt and
                                // txval replace the defaults after removing "Inp". For example, a
                                // mapped name "InpCGST" becomes the column "CGST".
                                if (!isLite)
                                {
                                    var lstGSTData = lstGSTVal.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt"
                                                                      || x.sParameterName == "irt" || x.sParameterName == "csrt" || x.sParameterName == "txval").ToList();
                                    if (lstGSTData != null)
                                    {
                                        if (lstGSTData.Where(x => x.sParameterName == "crt").Count() > 0)
                                        {
                                            sCGSTField = lstGSTData.Where(x => x.sParameterName == "crt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                        }
                                        if (lstGSTData.Where(x => x.sParameterName == "srt").Count() > 0)
                                        {
                                            sSGSTField = lstGSTData.Where(x => x.sParameterName == "srt").ToList()[0].sFocusFieldName.Replace("Inp","");
                                        }
                                        if (lstGSTData.Where(x => x.sParameterName == "irt").Count() > 0)
                                        {
                                            sIGSTField = lstGSTData.Where(x => x.sParameterName == "irt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                        }
                                        if (lstGSTData.Where(x => x.sParameterName == "csrt").Count() > 0)
                                        {
                                            sCessField = lstGSTData.Where(x => x.sParameterName == "csrt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                        }
                                        if (lstGSTData.Where(x => x.sParameterName == "txval").Count() > 0)
                                        {
                                            sTaxableValue = lstGSTData.Where(x => x.sParameterName == "txval").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                        }
                                    }
                                }

                                // Builds one MProduct per body row, in row order. The index of
                                // lstProduct therefore matches the row order of the voucher body.
                                foreach (var row in objBodyTable)
                                {
                                    MProduct objProduct = new MProduct();
                                    objProduct.Row = iRow;
                                    decimal dVal = 0;
                                    // Casting to object forces a plain reference check for null,
                                    // so any == operator defined on MetaDataRows is not used.
                                    List<MetaDataRows> lstMData = row.Where(x => (object)x != null).ToList();
                                    // The product id comes from a "Product" or "Item" cell. A
                                    // non-numeric value makes Convert.ToInt32 throw, and the outer
                                    // catch turns that into the returned message.
                                    List<MetaDataRows> lstTemp2 = lstMData.Where(x => x.sFieldName == "Product" || x.sFieldName == "Item").ToList();
                                    if (lstTemp2.Count > 0)
                                    {
                                        LstId.Add(Convert.ToInt32(lstTemp2[0].FieldValue));
                                        objProduct.MasterId = Convert.ToInt32(lstTemp2[0].FieldValue);
                                    }
                                    // Each tax column is read only when TryParse succeeds. A blank
                                    // or non-numeric cell leaves the property at its default; for
                                    // example, "18" sets CGST to 18, while "" leaves it unchanged.
                                    lstTemp2 = lstMData.Where(x => x.sFieldName == sCGSTField).ToList();
                                    if (lstTemp2.Count > 0)
                                    {
                                        if (Decimal.TryParse(Convert.ToString(lstTemp2[0].FieldValue), out dVal))
                                        {
                                            objProduct.CGST = Convert.ToDecimal(lstTemp2[0].FieldValue);
                                        }
                                    }
                                    lstTemp2 = lstMData.Where(x => x.sFieldName == sSGSTField).ToList();
                                    if (lstTemp2.Count > 0)
                                    {
                                        dVal = 0;
                                        if (Decimal.TryParse(Convert.ToString(lstTemp2[0].FieldValue), out dVal))
                                        {
                                            objProduct.SGST = Convert.ToDecimal(lstTemp2[0].FieldValue);
                                        }
                                    }
                                    lstTemp2 = lstMData.Where(x => x.sFieldName == sIGSTField).ToList();
                                    if (lstTemp2.Count > 0)
                                    {
                                        dVal = 0;
                                        if (Decimal.TryParse(Convert.ToString(lstTemp2[0].FieldValue), out dVal))
                                        {
                                            objProduct.IGST = Convert.ToDecimal(lstTemp2[0].FieldValue);
                                        }
                                    }
                                    lstTemp2 = lstMData.Where(x => x.sFieldName == sCessField).ToList();
                                    if (lstTemp2.Count > 0)
                                    {
                                        dVal = 0;
                                        if (Decimal.TryParse(Convert.ToString(lstTemp2[0].FieldValue), out dVal))
                                        {
                                            objProduct.Cess = Convert.ToDecimal(lstTemp2[0].FieldValue);
                                        }
                                    }
                                    lstTemp2 = lstMData.Where(x => x.sFieldName == sTaxableValue).ToList();
                                    if (lstTemp2.Count > 0)
                                    {
                                        dVal = 0;
                                        if (Decimal.TryParse(Convert.ToString(lstTemp2[0].FieldValue), out dVal))
                                        {
                                            objProduct.TaxableValue = Convert.ToDecimal(lstTemp2[0].FieldValue);
                                        }
                                    }

                                    // The row counter advances for every body row, including rows
                                    // without a product cell.
                                    iRow++;
                                    lstProduct.Add(objProduct);
                                }
                                // With no body rows, the method returns sReslt, which is empty
                                // here, without touching Enablepopup or the cached taxes.
                                if (lstProduct == null || lstProduct.Count == 0)
                                {
                                    return sReslt;
                                }

                                string sArray = string.Empty;
                                string MultipleEntityTag = "";
                                string PoSLYTag = "";
                                string PincodeAddressVal = "";
                                bool inputValue = false;
                                string sMessage = string.Empty;
                                string sHsnChk = string.Empty;

                                // When inputValue comes back true, MultipleEntityTag holds a
                                // master type id. The voucher's value for that master becomes
                                // iFATag, and it stays 0 if the voucher has no such field.
                                int iPOS = this.objTriggers.GetPlaceofSupply(iCompID, ref inputValue, ref MultipleEntityTag,
                                    ref PoSLYTag, ref PincodeAddressVal);
                                if (inputValue)
                                {
                                    lstFixTable = lstFConfigMaster.Where(x => x.ID == Convert.ToInt32(MultipleEntityTag)).ToList();
                                    if (lstFixTable.Count > 0)
                                    {
                                        iFATag = Convert.ToInt32(lstFixTable[0].Tag);
                                    }
                                    Session["iFATag"] = iFATag;
                                }
                                else
                                {
                                    // Clears the iFATag left by an earlier voucher so it cannot
                                    // leak into this one.
                                    Session["iFATag"] = null;
                                }
                                EWayBillHeader objEWayHeader = new EWayBillHeader();
                                if (lstProduct.Count > 0 && lstProduct != null)
                                {
                                    string[] lstArray = new string[lstProduct.Count];
                                    for (int I = 0; I < lstProduct.Count; I++)
                                    {

                                        lstArray[I] = lstProduct[I].MasterId.ToString();
                                        EWayBillTaxes objEway = new EWayBillTaxes();
                                        objEway.CGST = lstProduct[I].CGST;
                                        objEway.SGST = lstProduct[I].SGST;
                                        objEway.IGST = lstProduct[I].IGST;
                                        objEway.Cess = lstProduct[I].Cess;
                                        objEway.TaxableValue = lstProduct[I].TaxableValue;
                                        // Amounts are rate percentages applied to the taxable
                                        // value in decimal arithmetic. For example, a taxable
                                        // value of 1000 and CGST 9 give 1000 * 9 / 100 = 90.
                                        objEway.CGSTAmount = (lstProduct[I].TaxableValue * lstProduct[I].CGST) / 100;
                                        objEway.SGSTAmount = (lstProduct[I].TaxableValue * lstProduct[I].SGST) / 100;
                                        objEway.IGSTAmount = (lstProduct[I].TaxableValue * lstProduct[I].IGST) / 100;
                                        objEway.CessAmount = (lstProduct[I].TaxableValue * lstProduct[I].Cess) / 100;
                                        objEway.TaxableAmount = lstProduct[I].TaxableValue;
                                        lstGSTRow.Add(objEway);
                                    }

                                    // Both the tax rows and the product ids are kept in Session
                                    // for the popup and later requests.
                                    Session["lststaticEwaybilltaxes"] = lstGSTRow;

                                    Session["lstProductArray"] = lstArray;

                                    var temp = objList.Where(x => x.sFieldName == "eTransType").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        objEWayHeader.eTransType = Convert.ToInt32(temp[0].FieldValue);
                                    }


                                    // The first of CustomerAC, VendorAC or WIPAC found supplies
                                    // iBook. iBook is 0 when none is present.
                                    temp = objList.Where(x => x.sFieldName == "CustomerAC" || x.sFieldName == "VendorAC" || x.sFieldName == "WIPAC").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        iBook = Convert.ToInt32(temp[0].FieldValue);
                                    }
                                    Session["iBook"] = iBook;
                                    temp = objList.Where(x => x.sFieldName == "Date").ToList();
                                    // Date is required. A missing Date field makes the [0] index
                                    // throw, and a missing value makes the conversion throw; the
                                    // outer catch handles both.
                                    int iDate = Convert.ToInt32(temp[0].FieldValue);
                                    Session["DocDate"] = iDate;
                                    string sStateName = string.Empty;
                                    temp = objList.Where(x => x.sFieldName == "StateName").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        // FieldText is used rather than FieldValue, so sStateName
                                        // holds the displayed state name.
                                        sStateName = Convert.ToString(temp[0].FieldText);
                                    }

                                    temp = objList.Where(x => x.sFieldName == "TransMode").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        objEWayHeader.TransMode = Convert.ToInt32(temp[0].FieldValue);
                                    }
                                    temp = objList.Where(x => x.sFieldName == "PIN").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        // Spaces are removed from the PIN and whitespace-only
                                        // values become empty. For example, "123 456" becomes
                                        // "123456".
                                        objEWayHeader.PIN = String.IsNullOrWhiteSpace(Convert.ToString(temp[0].FieldValue)) ? "" : Convert.ToString(temp[0].FieldValue).Replace(" ", "");
                                    }
                                    temp = objList.Where(x => x.sFieldName == "ExpImpPointPin").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        objEWayHeader.ExpImpPointPin = String.IsNullOrWhiteSpace(Convert.ToString(temp[0].FieldValue)) ? "" : Convert.ToString(temp[0].FieldValue).Replace(" ", "");
                                    }
                                    temp = objList.Where(x => x.sFieldName == "TransactionType").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        objEWayHeader.TransactionType = Convert.ToInt32(temp[0].FieldValue);
                                    }
                                    temp = objList.Where(x => x.sFieldName == "EWBReason").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        objEWayHeader.EWBReason = Convert.ToInt32(temp[0].FieldValue);
                                    }
                                    temp = objList.Where(x => x.sFieldName == "TripsheetNo").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        objEWayHeader.TripsheetNo = Convert.ToString(temp[0].FieldValue);
                                    }
                                    temp = objList.Where(x => x.sFieldName == "RemaingDistance").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        objEWayHeader.RemaingDistance = Convert.ToInt32(temp[0].FieldValue);
                                    }
                                    temp = objList.Where(x => x.sFieldName == "EWBGenDt").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        objEWayHeader.EWBGenDt = Convert.ToString(temp[0].FieldValue);
                                    }
                                    temp = objList.Where(x => x.sFieldName == "EWBValiduptoDt").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        objEWayHeader.EWBValiduptoDt = Convert.ToString(temp[0].FieldValue);
                                    }
                                    temp = objList.Where(x => x.sFieldName == "EWBCancelDt").ToList();
                                    if (temp != null && temp.Count > 0)
                                    {
                                        objEWayHeader.EWBCancelDt = Convert.ToString(temp[0].FieldValue);
                                    }
                                    // The CDID is taken from Session first. Failing that, lite
                                    // mode looks it up and otherwise the iFocusCDID argument is
                                    // used; an empty result becomes 0.
                                    string sCDID = string.Empty;
                                    if (Session["CDID"] != null)
                                    {
                                        sCDID = Session["CDID"].ToString();
                                    }
                                    else
                                    {
                                        if (bLyteVertion)
                                        {
                                            sCDID = objBLGen.GETFocus_CDID(bLyteVertion);
                                        }
                                        else
                                        {
                                            sCDID = Convert.ToString(iFocusCDID);
                                        }
                                    }
                                    iFocusCDID = string.IsNullOrEmpty(sCDID) ? 0 : Convert.ToInt64(sCDID);

                                    // The header id is looked up by company, voucher type and
                                    // document number before validation.
                                    int HeaderID = objBLGen.GetHeaderId(iCompID, iVoucherType, sDocNo);
                                    // objEWayHeader is passed by reference, so the validator can
                                    // fill or replace it. An empty or whitespace return means the
                                    // entry is valid.
                                    sReslt = objTriggers.IsValidEWayBillEntry(bLyteVertion, iCompID, iFocusCDID, HeaderID, iVoucherType, iFATag,
                                                iDate, iBook, lstArray, ref objEWayHeader, lstGSTRow, lstFConfigMaster, sStateName, objList, CCode);
                                    // The sub-ledger is assigned after validation, so the stored
                                    // header always carries CCode whatever the validator set.
                                    objEWayHeader.iSubLedger = CCode;
                                    // When the validator leaves no e-way bill number, the number
                                    // recorded in the generated e-invoice data for this document
                                    // is used if one exists.
                                    if (string.IsNullOrWhiteSpace(objEWayHeader.EWaybillNo))
                                    {
                                        GenEInvoiceData objEInvoiceData = new BLEInvoice().GetGenEInvoiceData(iCompID, iVoucherType, sDocNo, ref sError);
                                        if (!string.IsNullOrWhiteSpace(objEInvoiceData.sEWayBillNo))
                                        {
                                            objEWayHeader.EWaybillNo = objEInvoiceData.sEWayBillNo;
                                        }
                                    }
                                    // The header is cached even when sReslt holds a validation
                                    // message.
                                    Session["objEwaybillHeader"] = objEWayHeader;
                                }
                            }
                        }
                        sw.Stop();
                        TimeSpan ts = sw.Elapsed;
                        // Milliseconds are not zero-padded. An elapsed time of 1.005 seconds
                        // prints as 00:00:01.5.
                        string elapsedTime = String.Format("GSTBeforeSave CheckEWayBillEntry [" + iVoucherType + " : " + sDocNo + "] is {0:00}:{1:00}:{2:00}.{3}",
                        ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                        WriteLogFile(elapsedTime, iCompID);

                    }
                }

                // The outcome is decided by sReslt alone. A whitespace-only message counts as
                // success.
                if (string.IsNullOrWhiteSpace(sReslt))
                {
                    // Already generated JSON returns "JsonInfo" and leaves Enablepopup unchanged.
                    if (isJSONCreation)
                    {
                        result = "JsonInfo";
                    }
                    else
                    {
                        // Success with no existing JSON enables the popup and returns an empty
                        // string.
                        Session["Enablepopup"] = "true";
                        result = sReslt;
                    }
                }
                else
                {
                    // The message is stored for the next request, the cached taxes are cleared and
                    // the popup is disabled. A message containing "quit" is returned as empty.
                    Session["EWBValidation"] = sReslt;
                    if (sReslt.Contains("quit"))
                    {
                        Session["lststaticEwaybilltaxes"] = new List<EWayBillTaxes>();
                        Session["Enablepopup"] = "false";
                        result = String.Empty;
                    }
                    else
                    {
                        Session["lststaticEwaybilltaxes"] = new List<EWayBillTaxes>();
                        Session["Enablepopup"] = "false";
                        result = sReslt;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception clears the cached taxes and disables the popup. The exception text
                // is then logged and returned in the same way as a validation message.
                Session["lststaticEwaybilltaxes"] = new List<EWayBillTaxes>();
                Session["Enablepopup"] = "false";
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTrigger Controller]: EWayBillDataBS - " + Ex.Message);
                result = Ex.Message;

            }
             // Every path except the early returns above ends here with the result chosen above.
             return result;
        }
        #endregion
    }
}
