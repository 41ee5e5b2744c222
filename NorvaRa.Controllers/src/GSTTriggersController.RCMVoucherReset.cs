/*
 * Resets reverse-charge (RCM) voucher data sent as a JSON payload in a POST request. deletevoucher
 * decides which payload type the JSON is read into. Company and login come from the first voucher
 * header, and the RCM rows go to BLPreferences.ResetOrSaveRCMVoucherData with the reset flag set.
 * When that save returns 1 and a voucher type and self-invoice number are present, the posted self
 * invoice is deleted through Transactions.DeleteVoucher and the outcome is logged. Both branches
 * run the same steps and differ only in payload type and property names, and the caller gets code
 * 0 for a failed save, 1 with the exception text, or 3 otherwise.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        #region Resets

        [HttpPost]
        public ActionResult ResetRCMVoucher(string deldata, int deletevoucher)
        {
            // Any exception is logged and returned to the caller as code 1 with its message,
            // including a missing DocNo or Date header, an empty header list or a null data or
            // body.
            try
            {
                // A null payload skips all work and falls through to the final code 3 response.
                if (deldata != null)
                {
                    string strMessage = string.Empty;
                    // Both branches share iDate, which stays 0 unless the Date header value parses
                    // as a whole number.
                    int iDate = 0;
                    BLPreferences objgen = new BLPreferences();
                    BL_General objGeneralBL = new BL_General();

                    // Only the value 1 selects the RCMDeleteW shape; every other value, including
                    // 0, reads the payload as RCMExceedW.
                    if (deletevoucher == 1)
                    {
                        // With nulls ignored, JSON null values leave the properties at their
                        // defaults instead of assigning null.
                        RCMDeleteW reversals = JsonConvert.DeserializeObject<RCMDeleteW>(deldata, new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                        });

                        MetaDataVoucher vdata = reversals.VoucherData;
                        if (vdata != null)
                        {
                            // The first header holds company, login and voucher settings; the rest
                            // are name/value fields looked up by sFieldName.
                            Header Voucherheader = vdata.data.header.ToList()[0];
                            List<Header> extheaders = vdata.data.header.ToList().Skip(1).ToList();
                            var lite = Voucherheader.LiteVersion;

                            var CompanyId = Voucherheader.CompanyId;
                            // The company is stored in session before the save, so later requests
                            // in the same session see it even if this one fails.
                            Session["CompanyId"] = CompanyId;
                            var LoginId = Voucherheader.LoginId;
                            var LanguageId = Voucherheader.LanguageId;

                            var AccountingDate = Voucherheader.AccountingDate;
                            var VoucherType = Voucherheader.iVoucherType;
                            var LocationCode = Voucherheader.sVoucherAbbreviation;
                            // Takes the first header named DocNo; if there is none, indexing [0]
                            // throws and the catch returns code 1.
                            var DocNo = Convert.ToString(extheaders.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                            var DocumentDate = Convert.ToString(extheaders.Where(x => x.sFieldName == "Date").ToList()[0].FieldValue);
                            // A value such as "12345" sets iDate to 12345, while a non-numeric
                            // value leaves it 0 without throwing.
                            if (int.TryParse(DocumentDate, out iDate)) { }
                            List<List<MetaDataRows>> rowsdata = vdata.data.body.rows;


                            var RCMDetails = new List<ClsRMCVoucherData>();
                            var RCMVType = reversals.RCMVType;
                            var InvoiceNo = reversals.SelfInvoiceNo;

                            RCMDetails = reversals.RCMData;
                            // iLogId is always 1, and this one object supplies the log, company
                            // and login ids to both the save and the delete.
                            TransVoucherW transvoucher = new TransVoucherW()
                            {
                                iLogId = 1,
                                iCompId = CompanyId,
                                iLoginId = LoginId
                            };
                            // Passing true takes the reset path; only a result of exactly 1 counts
                            // as success, and any other value logs the failure and returns code 0.
                            int iDBResult = objgen.ResetOrSaveRCMVoucherData(CompanyId, RCMDetails, true, transvoucher);
                            if (iDBResult == 1)
                            {
                                // The self invoice is deleted only when a positive voucher type
                                // and a non-empty invoice number are both given; otherwise the
                                // method falls through to the final code 3 without deleting.
                                if (RCMVType > 0 && !string.IsNullOrEmpty(InvoiceNo))
                                {
                                    var objDelIn = new Transactions();
                                    VoucherDeleteStatus Status = objDelIn.DeleteVoucher(RCMVType, InvoiceNo, transvoucher.iLogId, transvoucher.iCompId, transvoucher.iLoginId);
                                    if (Status.Deleted)
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ResetRCMVoucher : Self Invoices data updated successfully.");
                                    }
                                    else
                                    {
                                        // Only the first reported error is written to the log.
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ResetRCMVoucher : Self Invoices data updated failed - " + Status.Errors[0].ToString());
                                    }
                                    // Code 3 is returned whether the delete succeeded or failed,
                                    // so the delete outcome is recorded only in the log.
                                    return Json(new dw<int, string>(3, ""));
                                }
                            }
                            else
                            {
                                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ResetRCMVoucher : Data updated failed ");
                                return Json(new dw<int, string>(0, ""));
                            }
                        }
                    }
                    else
                    {
                        // Any deletevoucher value other than 1 reads the same voucher structure
                        // with the RCMExceedW shape.
                        RCMExceedW reversals = JsonConvert.DeserializeObject<RCMExceedW>(deldata, new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                        });

                        MetaDataVoucher vdata = reversals.VoucherData;
                        if (vdata != null)
                        {
                            // These header steps match the delete branch, including the exceptions
                            // on missing headers.
                            Header Voucherheader = vdata.data.header.ToList()[0];
                            List<Header> extheaders = vdata.data.header.ToList().Skip(1).ToList();
                            var lite = Voucherheader.LiteVersion;

                            var CompanyId = Voucherheader.CompanyId;
                            Session["CompanyId"] = CompanyId;
                            var LoginId = Voucherheader.LoginId;
                            var LanguageId = Voucherheader.LanguageId;

                            var AccountingDate = Voucherheader.AccountingDate;
                            var VoucherType = Voucherheader.iVoucherType;
                            var LocationCode = Voucherheader.sVoucherAbbreviation;
                            var DocNo = Convert.ToString(extheaders.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                            var DocumentDate = Convert.ToString(extheaders.Where(x => x.sFieldName == "Date").ToList()[0].FieldValue);
                            if (int.TryParse(DocumentDate, out iDate)) { }
                            List<List<MetaDataRows>> rowsdata = vdata.data.body.rows;


                            var RCMDetails = new List<ClsRMCVoucherData>();
                            // In this shape the voucher type and self-invoice number come from
                            // iRCMVType and sSelfInvoicePostedVNo.
                            var RCMVType = reversals.iRCMVType;
                            var InvoiceNo = reversals.sSelfInvoicePostedVNo;

                            RCMDetails = reversals.RCMData;
                            TransVoucherW transvoucher = new TransVoucherW()
                            {
                                iLogId = 1,
                                iCompId = CompanyId,
                                iLoginId = LoginId
                            };
                            // The reset flag is true here as well, so both payload shapes reset
                            // the stored RCM data the same way.
                            int iDBResult = objgen.ResetOrSaveRCMVoucherData(CompanyId, RCMDetails, true, transvoucher);
                            if (iDBResult == 1)
                            {
                                if (RCMVType > 0 && !string.IsNullOrEmpty(InvoiceNo))
                                {
                                    var objDelIn = new Transactions();
                                    VoucherDeleteStatus Status = objDelIn.DeleteVoucher(RCMVType, InvoiceNo, transvoucher.iLogId, transvoucher.iCompId, transvoucher.iLoginId);
                                    if (Status.Deleted)
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ResetRCMVoucher : Self Invoices data updated successfully.");
                                    }
                                    else
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ResetRCMVoucher : Self Invoices data updated failed - " + Status.Errors[0].ToString());
                                    }
                                    // As in the other branch, a failed delete still returns code
                                    // 3.
                                    return Json(new dw<int, string>(3, ""));
                                }
                            }
                            else
                            {
                                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ResetRCMVoucher : Data updated failed ");
                                return Json(new dw<int, string>(0, ""));
                            }
                        }
                    }
                }

                // Reached for a null payload, a null VoucherData, or a successful save with no
                // self invoice to delete.
                return Json(new dw<int, string>(3, ""));
            }
            catch (Exception exc)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ResetRCMVoucher : " + exc.Message);
                // The exception message goes back to the client as the string part of the
                // response.
                return Json(new dw<int, string>(1, exc.Message));
            }
        }
        #endregion
    }
}
