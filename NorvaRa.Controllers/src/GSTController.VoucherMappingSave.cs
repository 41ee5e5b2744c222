/*
 * Saves and deletes a company's GST voucher mappings. Saving filters sections to a fixed list of
 * business types and validates when the voucher type is already mapped to a different listed
 * section. It then stores the mapping and may create QR code fields for B2C documents. Deleting a
 * voucher mapping removes its triggers before the mapping row, while e-invoice deletion removes
 * the mapping first and then its triggers. The shared strError field passes by reference through
 * the business-layer calls and is overwritten with the host-name value before trigger removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Newtonsoft.Json;
using System.Data;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Saves one voucher-type-to-section mapping and answers with JSON: {Error} when validation
        /// or the save fails or anything throws, otherwise {Success} after the save and any QR
        /// field creation.
        /// </summary>
        [HttpPost]
        public ActionResult Savevoucher(int CompId, int VoucherType, string txtvoucher, string BusinessType, int Businesstypeval, int NatureOfDoc, int rbBusinessTypefromVoucher, bool chkExFldDiffTab, Boolean chkEwayBill, Boolean chkValidatePurGSTIN, string[] Fields, string[] FocussFlds, int[] CreditAccoFields, int[] DebitAccFields, bool rbBTVoucherfields, bool rbBTCV)
        {
            try
            {
                string sReturn = string.Empty;
                // The year id is needed later to load preferences for the QR code step.
                int intYearId = FConvert.GetYearId(CompId);
                List<VoucherMapping> lstSections = objBLPreferences.GetSectionsData(CompId, ref strError);
                string sb = string.Empty;
                List<string> lstBtypes = new List<string>();
                lstBtypes.Add("B2B");
                lstBtypes.Add("B2C");
                lstBtypes.Add("EXP");
                lstBtypes.Add("IMP");
                lstBtypes.Add("CN-Purchase");
                lstBtypes.Add("DN-Purchase");
                lstBtypes.Add("CN-Sales");
                lstBtypes.Add("DN-Sales");
                lstBtypes.Add("Advance Tax");
                lstBtypes.Add("Reverse Charge (UR Dealer)");
                lstBtypes.Add("Refund Voucher");
                lstBtypes.Add("Advance (Reverse Charge Supplies)");
                // Sections whose name is not in this list are dropped, so they can never set the
                // validation flag below.
                lstSections = lstSections.Where(y => lstBtypes.Any(x => x == y.sSectionName)).ToList();
                // The flag is set when this voucher type is already mapped to another listed
                // section; for example, saving voucher type 5 as B2C while it is mapped to B2B
                // sets it.
                if (lstSections.Where(x => x.iVoucherType == Convert.ToInt32(VoucherType) && x.sSectionName != BusinessType).Count() > 0)
                {
                    sb = "Enable the Businesstype";
                }
                if (sb == "Enable the Businesstype")
                {
                    // Credit and debit note business types skip validation even when the flag is
                    // set.
                    if (BusinessType != "CN-Purchase" && BusinessType != "CN-Sales"
                        && BusinessType != "DN-Purchase" && BusinessType != "DN-Sales")
                    {
                        // A non-blank string means validation failed: it is logged and returned as
                        // Error, and the save is not attempted.
                        string strErr = objPrefVMW.IsValidVoucherMappingData(CompId, false, VoucherType, BusinessType, rbBTVoucherfields, rbBTCV);
                        if (!string.IsNullOrWhiteSpace(strErr))
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller]: Savevoucher - " + strErr);
                            return Json(new { Error = strErr });
                        }
                    }
                }
                // A negative return code from the save is reported as Error.
                int iResult = objPrefVMW.SaveVoucherData(CompId, VoucherType, txtvoucher, BusinessType, Businesstypeval, NatureOfDoc, rbBusinessTypefromVoucher, chkExFldDiffTab, chkEwayBill, chkValidatePurGSTIN, Fields, FocussFlds, CreditAccoFields, DebitAccFields);
                if (iResult < 0)
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller]: Savevoucher - SaveVoucherData returned " + iResult);
                    return Json(new { Error = "Error" });
                }

                // QR fields are created only when preferences exist, iCDId is positive,
                // bQRCodeforB2C is set, the business type is B2C and NatureOfDoc is 1. A failure
                // there surfaces only through strError, and the response is still Success.
                GSTPreferences objPref = objBLPreferences.GetPreferencesDetails(CompId, intYearId, ref strError);
                if (objPref != null)
                {
                    if (objPref.iCDId > 0)
                    {
                        if (objPref.bQRCodeforB2C)
                        {
                            if (BusinessType == "B2C" && NatureOfDoc == 1)
                            {
                                objBLPreferences.QRCodeFieldCreation(CompId, VoucherType, chkExFldDiffTab, ref strError);
                            }
                        }
                    }
                }

                return Json(new { Success = "Success" });
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message, and the client receives only the
                // generic Error.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Save_Click Fields Creation : Savevoucher - " + ex.Message);
                return Json(new { Error = "Error" });
            }
        }

        /// <summary>
        /// Returns -1 when sid is null without touching any data; otherwise it returns the result
        /// of DeleteVoucherMappingData.
        /// </summary>
        [HttpPost]
        public int DeleteVoucherMapping(int CompId, string sid, int iVoucherType, string sBtype)
        {
            string revs = GetValueofGSTHostName();
            int sErr = -1;
            if (sid != null)
            {
                List<VoucherMapping> lstVM = new List<VoucherMapping>();
                // Convert.ToInt32 throws on a non-numeric sid, and nothing here catches it, so the
                // exception propagates to the caller.
                lstVM = objBLPreferences.GetVoucherMappingData(CompId, Convert.ToInt32(sid), true, ref strError);
                // Any message from the lookup is replaced by the host-name value before the later
                // calls.
                strError = revs;
                // This becomes true only when e-way bill settings exist with a positive id, the
                // first mapping has e-way bill enabled and is not Export, and either the voucher
                // trigger is on or the message type is positive.
                bool triggerinsap = false;
                if (lstVM != null && lstVM.Count > 0)
                {
                    GSTEWayBill objEwayBill = new GSTEWayBill();
                    objEwayBill = objBLPreferences.GetEWayBill(CompId, ref strError);
                    if (objEwayBill != null)
                    {
                        if (objEwayBill.iEWId > 0)
                        {
                            if (lstVM[0].bEWaybill)
                            {
                                if (lstVM[0].iNatureOfDocument != (int)GSTStaticData.NatureOfProcess.Export)
                                {
                                    if (objEwayBill.bVoucherTrigger || objEwayBill.iSendMsgType > 0)
                                    {
                                        triggerinsap = true;
                                    }
                                }
                            }
                        }
                    }
                    // Triggers are removed before the mapping row, and this result is ignored; the
                    // final argument is false here and true in the e-invoice case.
                    int iReskt = objBLPreferences.DeleteVMTriggers(CompId, iVoucherType, sBtype, lstVM[0].iNatureOfDocument, ref strError, revs, triggerinsap, false);
                }
                // The mapping delete runs even when no mapping rows were found.
                sErr = objBLPreferences.DeleteVoucherMappingData(CompId, sid, ref strError);
                return sErr;
            }
            else
                return sErr;
        }

        [HttpPost]
        public int DeleteEInvVoucherMapping(int CompId, int iVoucherType, string sEInvoiceSId)
        {
            string revs = GetValueofGSTHostName();
            int sErr = -1;
            if (sEInvoiceSId != null)
            {
                // The mapping is deleted before its triggers, and the returned value reflects only
                // this delete.
                sErr = objBLPreferences.DeleteEInvoiceMappingData(CompId, sEInvoiceSId, ref strError);
                strError = revs;
                // An empty business type and a nature of -1 are passed, with e-way bill triggering
                // off and the final flag true.
                int iReskt = objBLPreferences.DeleteVMTriggers(CompId, iVoucherType, "", -1, ref strError, revs, false, true);
                return sErr;
            }
            else
                return sErr;
        }
    }
}
