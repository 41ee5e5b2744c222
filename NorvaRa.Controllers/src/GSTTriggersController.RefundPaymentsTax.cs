/*
 * Handles the post trigger of a payment refund voucher and copies GST from the advance receipt
 * that the refund settles. The JSON payload gives the company, the voucher and its header and row
 * fields. The preferences give the mapped voucher types and the tax columns. The row's Reference
 * field leads to exactly one advance receipt. That receipt is loaded, and each of its tax amounts
 * becomes a percentage of its total. The refund voucher is then reloaded, and each percentage is
 * applied to the refunded amount. The receipt's place of supply is copied over, and the edited
 * voucher is posted again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Transactions;
using Focus.Masters.DataStructs;
using NorvaRa.Models;
using Newtonsoft.Json;
using Microsoft.Win32;
using QRCoder;
using Focus.Transactions.BL;
using static DradeVel.BL.BLEInvoice;
using ClosedXML.Excel;
using DataTable = System.Data.DataTable;
using Header = DradeVel.DataStructs.Header;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {

        #region Transactions.

        #region TriggerNo: 47, On post of Refund receipt (Payment refund voucher)

        /// <summary>
        /// Request validation is switched off so that the raw voucher JSON, which may hold
        /// markup-like characters in field values, reaches the action instead of being rejected by
        /// ASP.NET.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult PostRefundPaymentsTax(string objVoucher)
        {
            List<string> transaction = new List<string>();
            // A null or empty payload skips all work and falls through to the common success reply
            // at the end.
            if (!String.IsNullOrEmpty(objVoucher))
            {
                string sError = string.Empty;
                long lngVouNo = 0;
                string sDate = string.Empty;
                InvoiceValidation objIV = new InvoiceValidation();
                BLPreferences objPref = new BLPreferences();

                List<VoucherMapping> listVoucherMap = new List<VoucherMapping>();

                BL_General objBLGeneral = new BL_General();
                BussinessEntities objBLEntities = new BussinessEntities();
                BLEInvoice objBL = new BLEInvoice();
                string jsonData = objVoucher;
                MetaDataVoucher objMetaData;
                // Null JSON members are ignored, so the matching properties keep their defaults
                // instead of being overwritten with null.
                JsonSerializerSettings js = new JsonSerializerSettings();
                js.NullValueHandling = NullValueHandling.Ignore;
                objMetaData = JsonConvert.DeserializeObject<MetaDataVoucher>(jsonData, js);


                if (objMetaData != null)
                {

                    // The first header element carries the voucher context (company, login, type,
                    // abbreviation, row info). The elements after it are the individual header
                    // fields, looked up later by sFieldName, so nulls are dropped first to keep
                    // those lookups from dereferencing null.
                    Header objHeader = objMetaData.data.header.ToList()[0];
                    List<Header> listHeader = objMetaData.data.header.ToList().Skip(1).ToList();
                    listHeader = listHeader.Where(x => x != null).ToList();
                    bool bValreNix_Version = objHeader.LiteVersion;
                    // The company id and the lite-version flag go into Session for other actions
                    // in this controller to read during the same user session.
                    Session["bValreNix_Version"] = bValreNix_Version;
                    int iCompId = objHeader.CompanyId;
                    Session["CompanyId"] = iCompId;
                    int iYrId = Focus.Common.DataStructs.FConvert.GetYearId(iCompId);
                    int loginId = objHeader.LoginId;
                    int languageId = objHeader.LanguageId;
                    string sBillDate = string.Empty;
                    string sPlaceofSupply = string.Empty;
                    int iBillDate = objHeader.AccountingDate;
                    int iVType = objHeader.iVoucherType;
                    string sVTAbbr = objHeader.sVoucherAbbreviation;
                    int iValidRows = objHeader.RowsInfo.iValidRows;
                    string sVName = objBLGen.GetVoucherNamebyVoucherType(iCompId, iVType);
                    // The DocNo header field must be present, since [0] is taken from the match.
                    // Its value is the voucher number used further down to reload this refund
                    // voucher.
                    string sVNo = Convert.ToString(listHeader.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                    string sInvNatureId = Convert.ToString(listHeader.Where(x => x.sFieldName == "Date").ToList()[0].FieldValue);

                    if (long.TryParse(sInvNatureId, out lngVouNo))
                    {

                    }

                    // Only a single body row is handled. With more rows the trigger logs the
                    // reason and stops without changing anything.
                    if (iValidRows > 1)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : Body records more then one not allowed in new voucher.");
                        // Every exit of this action returns the same success payload, so the
                        // caller cannot tell a skipped run from a posted one; the reason is only
                        // in the log file.
                        return Json(new CreateTransGST<string, string>("success", ""));
                    }

                    int iPlaceofSupply = 0;
                    int iIGST = 0;
                    int iCGST = 0;
                    int iSGST = 0;
                    int iCess = 0;


                    List<int> listVTypes = new List<int>();
                    // A null list means the lookup failed and sError holds the reason. An empty
                    // list means this voucher type has no refund mapping in the preferences.
                    // Either one ends the trigger.
                    listVTypes = objPref.GetVTypesByPaymentRefundVouchersmapping(iCompId, iVType, ref sError);
                    if (listVTypes == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : " + sError);
                        return Json(new CreateTransGST<string, string>("success", ""));
                    }

                    if (listVTypes.Count() <= 0)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : Voucher does not mapped in preferences level.");
                        return Json(new CreateTransGST<string, string>("success", ""));
                    }

                    string sParticulars = string.Empty;
                    int iPartyId = 0;
                    List<IdNameTag> listMasters = objBLGen.GetMastersInfo(iCompId, ref sError);
                    if (listMasters == null)
                    {
                        listMasters = new List<IdNameTag>();
                    }

                    // The place of supply field id is read from the header fields here. It is
                    // later matched against the HeaderExtra IDs of the reloaded refund voucher to
                    // overwrite its value.
                    if (listHeader.Where(x => x.sFieldName == "PlaceofSupply").Count() <= 0)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : Place of Supply field is not exist in header.");
                        return Json(new CreateTransGST<string, string>("success", ""));
                    }
                    iPlaceofSupply = Convert.ToInt32(listHeader.Where(x => x.sFieldName == "PlaceofSupply").ToList()[0].iFieldId);

                    // Fetches the GST field mapping that the preferences hold for this voucher
                    // type under the "Refund Voucher" section. A null result signals a lookup
                    // error.
                    List<GSTFieldsMapping> mapping = new BLPreferences().GetVoucherMappingDatabyVtBt(iCompId, iVType, "Refund Voucher", ref sError);

                    if (mapping == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : GetVoucherMappingDatabyVtBt  - " + sError);
                        return Json(new CreateTransGST<string, string>("success", ""));
                    }
                    string sCGST = string.Empty;
                    string sSGST = string.Empty;
                    string sIGST = string.Empty;
                    string sCess = string.Empty;


                    // Duplicates are collapsed so that each (Focus field, column, table) triple
                    // appears once, and only the taxable value and the four tax parameters are
                    // kept.
                    mapping =
                        mapping.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName }).Select(y => y.First()).ToList();

                    mapping = mapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt"
                    || x.sParameterName == "csrt" || x.sParameterName == "txval").ToList();


                    // More than three remaining entries are required before the four tax columns
                    // are read. Each column name is then taken from the first entry for crt, srt,
                    // irt and csrt.
                    if (mapping.Count() > 3)
                    {
                        sCGST = mapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        sSGST = mapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        sIGST = mapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                        sCess = mapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                    }
                    else
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : 1.Voucher fields are not mapped correctly.");
                        return Json(new CreateTransGST<string, string>("success", ""));
                    }
                    // All four tax column names must be non-blank. If any one is blank the trigger
                    // stops, because the row field ids below are found by matching these column
                    // names.
                    if (!String.IsNullOrWhiteSpace(sCGST) && !String.IsNullOrWhiteSpace(sSGST) && !String.IsNullOrWhiteSpace(sIGST) && !String.IsNullOrWhiteSpace(sCess))
                    {

                    }
                    else
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : 2.Voucher fields are not mapped correctly.");
                        return Json(new CreateTransGST<string, string>("success", ""));
                    }

                    List<ClsAdjustVoucherDetails> listAdjustVTypes = new List<ClsAdjustVoucherDetails>();
                    ClsAdjustVoucherDetails objAV = new ClsAdjustVoucherDetails();

                    long refType = 0;
                    decimal batd = 0;
                    bool bIsBill = false;
                    bool bIsAdvance = false;
                    decimal aaid = 0;
                    string sReference = string.Empty;
                    List<ClsAdvanceTax> lstATInfo = new List<ClsAdvanceTax>();
                    decimal aaid_full = 0;


                    // Only the first body row is examined, which matches the single-row check
                    // above.
                    List<List<MetaDataRows>> objRows = objMetaData.data.body.rows;
                    if (objRows.Count > 0)
                    {
                        var listOfRows = new List<MetaDataRows>();
                        listOfRows = objRows[0].Where(x => x != null).ToList();
                        var listrows = listOfRows.Where(x => x.sFieldName == "Reference").ToList();
                        if (listrows.Count > 0)
                        {
                            ClsReferences objReference = new ClsReferences();
                            // The row's Reference value is expanded into its reference details,
                            // one per adjusted bill or advance.
                            objReference = GetReferenceDetails(Convert.ToString(listrows[0].FieldValue));
                            if (objReference != null && objReference.data.Count > 0)
                            {
                                List<DradeVel.DataStructs.IDNameTag> listDebitcrIds = new List<IDNameTag>();
                                List<ReferenceDetails> iReferenceDetails = objReference.data.ToList();
                                bool bIsHaveBillEntryAccType = false;
                                // For each detail, type 0 resets batd to its amount, type 1 adds
                                // to it, and type 2 marks an advance adjustment. For an advance,
                                // aaid_full sums the amounts while aaid keeps only the current
                                // one.
                                for (int j = 0; j < iReferenceDetails.Count; j++)
                                {
                                    refType = iReferenceDetails[j].iRefType;
                                    if (refType == 0)
                                    {
                                        batd = (decimal)iReferenceDetails[j].mBATDBaseCurrency;
                                        bIsHaveBillEntryAccType = true;
                                    }
                                    else if (refType == 1)
                                    {
                                        batd += (decimal)iReferenceDetails[j].mBATDBaseCurrency;
                                        bIsHaveBillEntryAccType = true;
                                    }
                                    else if (refType == 2)
                                    {
                                        aaid_full += (decimal)iReferenceDetails[j].mAAIDBaseCurrency;
                                        aaid = (decimal)iReferenceDetails[j].mAAIDBaseCurrency;
                                        sReference = iReferenceDetails[j].sReference;
                                        bIsAdvance = true;
                                    }

                                    // An advance reference has the form "<voucher
                                    // abbreviation>:<voucher number>". For example, "ABC:15"
                                    // splits into the abbreviation "ABC", which becomes a voucher
                                    // type id, and the number "15".
                                    if (refType == 2)
                                    {
                                        int iSeperator = sReference.IndexOf(':');
                                        string[] sArray = sReference.Split(':');
                                        string sVoucherType = sArray[0];
                                        string sVoucherNo = sArray[1];

                                        int iType = objBLGen.GetVoucherTypebyAbbr(iCompId, sVoucherType);

                                        objAV = new ClsAdjustVoucherDetails();
                                        objAV.sVNO = sVoucherNo;
                                        objAV.sRefId = 0;
                                        // The adjusted amount is stored as an absolute value
                                        // because it is later used only as a magnitude to scale
                                        // tax percentages.
                                        objAV.dRefAmt = Math.Abs(aaid);
                                        objAV.sVType = iType;
                                        listAdjustVTypes.Add(objAV);
                                    }

                                    // One entry is recorded per reference detail. It holds the
                                    // running batd total and whether a bill-type reference has
                                    // been seen so far.
                                    listDebitcrIds.Add(new IDNameTag
                                    {
                                        Id = j,
                                        Name = batd.ToString(),
                                        Tag = bIsHaveBillEntryAccType.ToString()

                                    });
                                }
                            }
                        }

                        //GST
                        if (listOfRows.Where(x => x.sFieldName == sCGST).ToList().Count > 0)
                        {
                            iCGST = Convert.ToInt32(listOfRows.Where(x => x.sFieldName == sCGST).ToList()[0].iFieldId);
                        }
                        if (listOfRows.Where(x => x.sFieldName == sSGST).ToList().Count > 0)
                        {
                            iSGST = Convert.ToInt32(listOfRows.Where(x => x.sFieldName == sSGST).ToList()[0].iFieldId);
                        }
                        if (listOfRows.Where(x => x.sFieldName == sIGST).ToList().Count > 0)
                        {
                            iIGST = Convert.ToInt32(listOfRows.Where(x => x.sFieldName == sIGST).ToList()[0].iFieldId);
                        }
                        if (listOfRows.Where(x => x.sFieldName == sCess).ToList().Count > 0)
                        {
                            iCess = Convert.ToInt32(listOfRows.Where(x => x.sFieldName == sCess).ToList()[0].iFieldId);
                        }
                    }

                    // Without at least one advance (type 2) reference there is nothing to derive
                    // tax from, so the trigger stops.
                    if (!bIsAdvance)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : Voucher is not billwise adjustment");
                        return Json(new CreateTransGST<string, string>("success", ""));
                    }

                    int listARCount = 0;
                    int iVRType = 0;
                    string sVRNO = string.Empty;
                    if (listAdjustVTypes.Count() > 0)
                    {
                        string sExistingVRNo = "";
                        int iExistingVRType = 0;
                        int iARVType = 0;
                        string sARVNo = string.Empty;

                        // Each adjusted voucher is checked for being an advance receipt.
                        // listARCount grows each time a receipt differs from the last one counted.
                        // For example, adjustments against receipts A, A, B give a count of 2,
                        // which is rejected below.
                        for (int i = 0; i < listAdjustVTypes.Count(); i++)
                        {
                            // Any error text from the lookup ends the trigger, even when a receipt
                            // was found.
                            int iIsAR = objBLGen.GetAdvReciepts(listAdjustVTypes[i].sVType, listAdjustVTypes[i].sVNO, ref iARVType, ref sARVNo, ref sError);
                            if (sError != "")
                            {
                                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : " + sError);
                                return Json(new CreateTransGST<string, string>("success", ""));
                            }
                            if (iARVType != iExistingVRType || sARVNo != sExistingVRNo)
                            {
                                if (iIsAR != 0)
                                {
                                    iVRType = iARVType;
                                    sVRNO = sARVNo;
                                    iExistingVRType = iARVType;
                                    sExistingVRNo = sARVNo;
                                    listARCount++;
                                }
                            }
                        }
                    }

                    // Exactly one distinct advance receipt must be found. Both more than one and
                    // none end the trigger with a logged reason.
                    if (listARCount > 1)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : Multiple billwise adjustment receipts does not allowed.");
                        return Json(new CreateTransGST<string, string>("success", ""));
                    }

                    if (listARCount == 0)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : No adjusted advance receipts are mapped in preferences level.");
                        return Json(new CreateTransGST<string, string>("success", ""));
                    }

                    // Only adjustments of the chosen receipt's voucher type are kept, and the
                    // first of them drives the rest of the processing.
                    listAdjustVTypes = listAdjustVTypes.Where(x => x.sVType == iVRType).ToList();


                    if (listAdjustVTypes.Where(x => x.sVType == iVRType).ToList().Count > 0)
                    {
                        int place_ofSupply = 0;
                        decimal _CGST = 0;
                        decimal _SGST = 0;
                        decimal _IGST = 0;
                        decimal _CESS = 0;
                        int item_No = 0;

                        string sCGSTRateFKey = string.Empty;
                        string sSGSTRateFKey = string.Empty;
                        string sIGSTRateFKey = string.Empty;
                        string sCessRateFKey = string.Empty;

                        string sCessRateColumn = string.Empty;
                        string sCessRateValue = string.Empty;
                        string sSGSTRateValue = string.Empty;


                        // The context is built with this company and login, and the same context
                        // is reused to load both the source receipt and the refund voucher.
                        Focus.Transactions.DataStructs.Transaction objSourceVoucher = new Focus.Transactions.DataStructs.Transaction();
                        TransVoucherW objVoucherInfo = new TransVoucherW();
                        objVoucherInfo.iCompId = iCompId;
                        objVoucherInfo.iLoginId = loginId;
                        objVoucherInfo.iLogId = 1;

                        // The advance receipt is loaded by type and number. If it has no body
                        // data, the tax values stay 0 and those zeros are written to the refund
                        // voucher.
                        objSourceVoucher = objBLGen.LoadVoucherByVoucherNo(listAdjustVTypes[0].sVType, listAdjustVTypes[0].sVNO, objVoucherInfo);
                        if (objSourceVoucher.BodyData != null)
                        {
                            int iMultipleBodyAllowed = objSourceVoucher.BodyData.Count();
                            // The advance receipt must have one body row, so that its first amount
                            // is the total that its taxes are measured against.
                            if (iMultipleBodyAllowed == 1)
                            {
                                Focus.Transactions.DataStructs.TransHeader ndh = objSourceVoucher.Header;
                                Focus.Common.DataStructs.IdNamePair[] ndhex = objSourceVoucher.HeaderExtra;
                                Focus.Transactions.DataStructs.TransBody[] ndb = objSourceVoucher.BodyData;

                                // The first amount of the first body row is the receipt total. Its
                                // absolute value is the base for the tax percentages.
                                decimal iTotalAmount = Math.Abs(objSourceVoucher.BodyData[0].Amounts[0]);

                                // The PlaceofSupply field id for the receipt's voucher type is
                                // combined with this constant before the comparison, because the
                                // loaded receipt's HeaderExtra IDs are compared in that combined
                                // form.
                                int _iPlaceofSupply = objBLGen.getFieldId(iCompId, listAdjustVTypes[0].sVType, "PlaceofSupply", 1);
                                _iPlaceofSupply = _iPlaceofSupply | 67108864;

                                for (int j = 0; j < objSourceVoucher.HeaderExtra.Count(); j++)
                                {
                                    if (objSourceVoucher.HeaderExtra[j].ID == _iPlaceofSupply)
                                    {
                                        // The Tag of the matched header entry holds the place of
                                        // supply id, which is copied to the refund voucher below.
                                        place_ofSupply = Convert.ToInt32(objSourceVoucher.HeaderExtra[j].Tag);
                                        break;
                                    }
                                }

                                // Each tax amount in the receipt's body extras becomes a
                                // percentage of the receipt total, rounded to 5 decimals. For
                                // example, a CGST of 90 on a total of 1000 gives 90 * 100 / 1000 =
                                // 9. A zero amount or a zero total leaves the value unchanged,
                                // which avoids a division by zero.
                                for (int m = 0; m < objSourceVoucher.BodyData[0].BodyExtra.Count(); m++)
                                {
                                    if (objSourceVoucher.BodyData[0].BodyExtra[m].Name == "crt")
                                    {
                                        decimal _rCGST_ = Convert.ToDecimal(objSourceVoucher.BodyData[0].BodyExtra[m].Tag);
                                        if (_rCGST_ != 0 && iTotalAmount != 0)
                                        {
                                            _rCGST_ = Math.Round((_rCGST_ * 100) / iTotalAmount, 5);
                                        }
                                        _CGST = _rCGST_;
                                    }

                                    if (objSourceVoucher.BodyData[0].BodyExtra[m].Name == "srt")
                                    {
                                        decimal _rSGST_ = Convert.ToDecimal(objSourceVoucher.BodyData[0].BodyExtra[m].Tag);
                                        if (_rSGST_ != 0 && iTotalAmount != 0)
                                        {
                                            _rSGST_ = Math.Round((_rSGST_ * 100) / iTotalAmount, 5);
                                        }
                                        _SGST = _rSGST_;
                                    }

                                    if (objSourceVoucher.BodyData[0].BodyExtra[m].Name == "irt")
                                    {
                                        decimal _rIGST_ = Convert.ToDecimal(objSourceVoucher.BodyData[0].BodyExtra[m].Tag);
                                        if (_rIGST_ != 0 && iTotalAmount != 0)
                                        {
                                            _rIGST_ = Math.Round((_rIGST_ * 100) / iTotalAmount, 5);
                                        }
                                        _IGST = _rIGST_;
                                    }


                                    if (objSourceVoucher.BodyData[0].BodyExtra[m].Name == "csrt")
                                    {
                                        decimal _rCESS_ = Convert.ToDecimal(objSourceVoucher.BodyData[0].BodyExtra[m].Tag);
                                        if (_rCESS_ != 0 && iTotalAmount != 0)
                                        {
                                            _rCESS_ = Math.Round((_rCESS_ * 100) / iTotalAmount, 5);
                                        }
                                        _CESS = _rCESS_;
                                    }

                                    // The item id is read from the receipt's body extras.
                                    if (objSourceVoucher.BodyData[0].BodyExtra[m].Name == "Item")
                                    {
                                        item_No = Convert.ToInt32(objSourceVoucher.BodyData[0].BodyExtra[m].Tag);

                                    }



                                }
                                
                            }
                            else
                            {
                                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : Voucher Name :" + listAdjustVTypes[0].sVName + " and Voucher No :" + listAdjustVTypes[0].sVNO + " can not exceeds one body row.");
                                return Json(new CreateTransGST<string, string>("success", ""));
                            }
                        }


                        // find target from Mapping ref for tax and POS 

                        Focus.Transactions.DataStructs.Transaction targetVoucher = new Focus.Transactions.DataStructs.Transaction();
                        // The refund voucher that fired this trigger is reloaded by its own type
                        // and the DocNo read from the header, so that its stored fields can be
                        // edited and posted again.
                        targetVoucher = objBLGen.LoadVoucherByVoucherNo(iVType, sVNo, objVoucherInfo);
                        if (targetVoucher.BodyData != null)
                        {
                            int iMultipleBodyAllowed = targetVoucher.BodyData.Count();
                            // The refund voucher must also have a single body row, which is the
                            // row at index temp_item (0) edited below.
                            if (iMultipleBodyAllowed == 1)
                            {
                                int temp_item = 0;
                                Focus.Transactions.DataStructs.TransHeader ndh = objSourceVoucher.Header;
                                Focus.Common.DataStructs.IdNamePair[] ndhex = objSourceVoucher.HeaderExtra;
                                Focus.Transactions.DataStructs.TransBody[] ndb = objSourceVoucher.BodyData;

                                // Divides by 100 to turn the percentages derived above back into
                                // amounts.
                                decimal threeDecimalPoints = 100;

                                // The refund voucher's place of supply header field is set to the
                                // value found on the advance receipt. It stays 0 if the receipt
                                // had no such header entry.
                                for (int i = 0; i < targetVoucher.HeaderExtra.Count(); i++)
                                {
                                    if (targetVoucher.HeaderExtra[i].ID == iPlaceofSupply)
                                    {
                                        targetVoucher.HeaderExtra[i].Tag = place_ofSupply;
                                    }
                                }
                                // Each of the four tax fields in the refund body row is
                                // overwritten with its percentage applied to the refunded amount.
                                // For example, a 9% CGST on a refunded amount of 500 gives 500 * 9
                                // / 100 = 45.
                                for (int i = 0; i < targetVoucher.BodyData[temp_item].BodyExtra.Count(); i++)
                                {

                                    if (iCGST == targetVoucher.BodyData[temp_item].BodyExtra[i].ID)
                                    {
                                        if (_CGST != 0)
                                        {
                                            // The percentage variable is overwritten with the
                                            // amount. This is safe only because each tax field id
                                            // is matched at most once in this loop.
                                            _CGST = Math.Round((listAdjustVTypes[0].dRefAmt * _CGST) / threeDecimalPoints, 5);
                                        }
                                        targetVoucher.BodyData[temp_item].BodyExtra[i].Tag = _CGST;
                                    }

                                    if (iSGST == targetVoucher.BodyData[temp_item].BodyExtra[i].ID)
                                    {
                                        if (_SGST != 0)
                                        {
                                            _SGST = Math.Round((listAdjustVTypes[0].dRefAmt * _SGST) / threeDecimalPoints, 5);
                                        }
                                        targetVoucher.BodyData[temp_item].BodyExtra[i].Tag = _SGST;
                                    }

                                    if (iIGST == targetVoucher.BodyData[temp_item].BodyExtra[i].ID)
                                    {
                                        if (_IGST != 0)
                                        {
                                            _IGST = Math.Round((listAdjustVTypes[0].dRefAmt * _IGST) / threeDecimalPoints, 5);
                                        }
                                        targetVoucher.BodyData[temp_item].BodyExtra[i].Tag = _IGST;
                                    }

                                    if (iCess == targetVoucher.BodyData[temp_item].BodyExtra[i].ID)
                                    {
                                        if (_CESS != 0)
                                        {
                                            _CESS = Math.Round((listAdjustVTypes[0].dRefAmt * _CESS) / threeDecimalPoints, 5);

                                        }
                                        targetVoucher.BodyData[temp_item].BodyExtra[i].Tag = _CESS;
                                    }

                                }



                                Focus.Transactions.DataStructs.VoucherPostStatus Results = null;
                                // The voucher is posted only when running inside an ASP.NET
                                // application domain. Otherwise Results stays null and nothing is
                                // posted or logged.
                                if (System.Web.HttpRuntime.AppDomainAppId != null)
                                {
                                    Focus.Transactions.BL.Transactions objTransactions = new Focus.Transactions.BL.Transactions();
                                    // The edited refund voucher is posted again, and the outcome
                                    // is written to the log together with any error text.
                                    Results = objTransactions.PostVoucher(targetVoucher, 1, iCompId, loginId, ref sError, false, false, 0);
                                    targetVoucher = new Focus.Transactions.DataStructs.Transaction();
                                }
                                if (Results != null)
                                {
                                    if (Results.Posted)
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : Payment Refund Taxes posted successfully.");
                                    else
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : Payment Refund Taxes posting failed - " + sError);
                                    }
                                }
                            }
                            else
                            {
                                // A refund voucher with more than one body row is left unchanged
                                // and the reason is logged.
                                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] PostRefundPaymentsTax : Voucher Name :" + sVName + " and Voucher No :" + sVNo + " can not exceeds one body row.");
                                return Json(new CreateTransGST<string, string>("success", ""));
                            }
                        }

                    }
                }
            }
            return Json(new CreateTransGST<string, string>("success", ""));
        }


        #endregion

        #endregion
    }
}
