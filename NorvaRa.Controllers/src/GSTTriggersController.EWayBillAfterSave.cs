/*
 * Prepares the data for the e-way bill popup shown after a voucher is saved and returns it as JSON
 * text. It depends on values placed in the session earlier: document number and date, tax list,
 * e-way bill header, voucher headers and product array. It first answers briefly when no popup is
 * wanted: type-1 products only, a suspended voucher, the popup switched off, or an empty tax list.
 * Otherwise it generates body lines through ClsTriggersW and renders them as an HTML tax table
 * with totals. It also turns the header's stored EWBReason into transport-mode, cancel-reason or
 * extension codes.
 */
using System.Linq;
using System.Collections.Generic;

using DradeVel.BL;
using DradeVel.IXVEBEX;
using DradeVel.DataStructs;
using Newtonsoft.Json.Linq;
using System.Web.Mvc;
using System;
using Focus.Common.DataStructs;
using FControls;
using System.Globalization;


namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Early replies carry value and message; the others carry whichAction 1 with bPopup, where
        /// bPopup false shows a message without the form. The method also writes CompanyId and the
        /// given session id into the session and sets GSTDBCreation.bLyte_Version, a static flag
        /// shared by all requests.
        /// </summary>
        [HttpPost]
        public ActionResult GetEwayBillAfterSave(bool bFocusVersion,string sF8Session, int iCompanyId, int iHeaderId, int iVoucherType, int iFATag, List<Focus.Common.DataStructs.IdNamePair> lstMsterFields)
        {
            string sConfMsg = string.Empty;
            string sMsg = string.Empty;
            string sBody = string.Empty;
            bool bTransCancel = false;
            // iValue stays -1 when there were no taxes and becomes 0 when taxes existed but no
            // lines came back; no other value is ever assigned.
            int iValue = -1;
            string sTransDate = string.Empty;
            string message = string.Empty;
            int iTransMode = 0;
            string sTransId = string.Empty;
            int iCancelReason = 0;
            int iExtTransMode = 0;
            string sRemDist = string.Empty;
            string sTransId1 = string.Empty;
            List<Focus.Common.DataStructs.IdNamePair> lstIdNamePairs = new List<Focus.Common.DataStructs.IdNamePair>();
            List<EWayBillTaxes> lstEwayBillTaxes = new List<EWayBillTaxes>();
            EWayBillHeader objEWayBillHeader = new EWayBillHeader();

            GSTDBCreation.bLyte_Version = bFocusVersion;
            Session["CompanyId"] = iCompanyId;
            Session["sSessionId"] = sF8Session;
            bool bEWBCancelled = false;

            try
            {
                // Type codes for the products of the voucher in Session DocNumber. The voucher
                // stops here when at least one code is 1 and none is 0: [1,1] stops, while [1,0]
                // and an empty list go on.
                List<int> lstProductType = new BLEInvoice().GetProductsType(iCompanyId, iVoucherType, Convert.ToString(Session["DocNumber"]),ref message);

                if (lstProductType != null)
                {
                    if (lstProductType.Count > 0)
                    {
                        if (lstProductType.Where(x => x == 1).ToList().Count > 0 && lstProductType.Where(x => x == 0).ToList().Count == 0)
                        {
                            var jProductsMsg = JObject.FromObject(new
                            {
                                value = 0,
                                message = true,
                            });
                            return Content(jProductsMsg.ToString());
                        }
                    }
                }

                int cnt = 0;

                // A suspended voucher gets the same reply as a voucher with only type-1 products.
                bool bVoucher = objBLGen.IsVoucherSuspended(iCompanyId, iVoucherType, Convert.ToString(Session["DocNumber"]), ref cnt ,ref message);
                if (bVoucher)
                {
                    var jSuspendedMsg = JObject.FromObject(new
                    {
                        value = 0,
                        message = true,
                    });
                    return Content(jSuspendedMsg.ToString());
                }

                // Enablepopup set to "false" suppresses a single popup: it is cleared here, so the
                // next save shows the popup again.
                if (Session["Enablepopup"] != null)
                {
                    if (Session["Enablepopup"].ToString() == "false")
                    {
                        Session["Enablepopup"] = null;
                        var jConfmsg1 = JObject.FromObject(new
                        {
                            value = 0,
                            message = false,
                        });
                        return Content(jConfmsg1.ToString());
                    }
                }

                // A tax list stored in the session but empty ends with a popup-off reply. When no
                // list is stored at all, lstEwayBillTaxes stays empty, the method goes on and
                // iValue remains -1.
                if (Session["lststaticEwaybilltaxes"] != null)
                {
                    lstEwayBillTaxes = (List<EWayBillTaxes>)Session["lststaticEwaybilltaxes"];
                    if(lstEwayBillTaxes.Count <= 0)
                    {
                        var jPopup = JObject.FromObject(new
                        {
                            whichAction = 1,
                            bPopup = false,
                            confirmationMsg = sMsg,
                            TransactionDate= ViewBag.TransDate,
                            Pincode = ViewBag.Pin,
                        });
                        return Content(jPopup.ToString());
                    }
                }

                // Without objEwaybillHeader in the session a fresh header is used, so its
                // transport date, reason and transport fields keep their defaults.
                List<Header> listHeaders = (List<Header>)Session["VoucherHeader"];
                if (Session["objEwaybillHeader"] != null)
                {
                    objEWayBillHeader = (EWayBillHeader)Session["objEwaybillHeader"];
                }
                string[] lstProductArray = (string[])Session["lstProductArray"]; 

                message = string.Empty;
                Session["CompanyId"] = iCompanyId;
                BL_Registry objBLRegistory = new BL_Registry();
                ClsTriggersW objBLTriggersW = new ClsTriggersW();
                
                List<EWayBillTaxes> lstentitybaseDocData = new List<EWayBillTaxes>();
                int i = 0, j = 1;
                

                // Both dates are stored as integers, converted through objBLDate and formatted
                // with the invariant culture, so the text is always day/month/four-digit year with
                // slashes.
                sTransDate = System.Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(objEWayBillHeader.iTransDate))).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

                string sDocDate = System.Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(Session["DocDate"]))).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

                // Invoice number and document number both take the session DocNumber, and the
                // invoice date is the document date, not the transaction date.
                objEWayBillHeader.InvoiceType = iVoucherType;
                objEWayBillHeader.InvoiceNo = Convert.ToString(Session["DocNumber"]);               
                objEWayBillHeader.InvoiceDate = sDocDate;
                objEWayBillHeader.DocumentNo = Convert.ToString(Session["DocNumber"]);

                message = string.Empty;
                List<DradeVel.DataStructs.FCoreMaster> lstFCoreMaster = new List<DradeVel.DataStructs.FCoreMaster>();
                // Masters are loaded only when there are taxes; otherwise the list stays empty and
                // no field below is remapped.
                if (lstEwayBillTaxes !=null && lstEwayBillTaxes.Count > 0)
                {
                    lstFCoreMaster = objBLGen.GetFConfigureMasters();
                }
                if (lstMsterFields == null)
                {
                    lstMsterFields = new List<Focus.Common.DataStructs.IdNamePair>();
                }
                // Each field whose Name equals a master caption gets that master's type id as ID,
                // and the first element of its string-array Tag as Tag. Because i counts with the
                // loop, lstMsterFields[i] is the current item. A matched field whose Tag is not a
                // string array throws, and the catch replies value 0, message false.
                if (lstMsterFields.Count > 0)
                {
                    foreach (Focus.Common.DataStructs.IdNamePair item in lstMsterFields)
                    {
                        if (lstFCoreMaster.Where(x => x.sCaption == item.Name).ToList().Count() > 0)
                        {
                            item.ID = lstFCoreMaster.Where(x => x.sCaption == item.Name).ToList()[0].iMasterTypeId;
                            item.Name = lstFCoreMaster.Where(x => x.sCaption == item.Name).ToList()[0].sCaption;
                            item.Tag = Convert.ToString(((string[])lstMsterFields[i].Tag)[0]);
                        }
                        i++;
                    }
                }

                if (lstEwayBillTaxes != null)
                {
                    if (lstEwayBillTaxes.Count > 0)
                    {
                        string sCesNonAdVal="";
                        // Besides returning the lines, this updates the header (its PIN among
                        // others), sCesNonAdVal and bTransCancel through ref. FA tag, date and
                        // book are taken from the session.
                        List<EWayBillBody> lstentitybodyData = objBLTriggersW.GenerateEWayBillData(bFocusVersion, iCompanyId, iHeaderId, Convert.ToString(Session["DocNumber"]), iVoucherType, Convert.ToInt32(Session["iFATag"]), Convert.ToInt32(Session["DocDate"]), Convert.ToInt32(Session["iBook"]), lstProductArray, ref objEWayBillHeader, lstEwayBillTaxes, ref message, lstMsterFields,ref sCesNonAdVal,ref bTransCancel, listHeaders);       
                        ViewBag.Pin = objEWayBillHeader.PIN;

                        // Any text in sCesNonAdVal stops the flow with a popup-off reply showing
                        // that text, before the lines are stored or the table is built.
                        if (!string.IsNullOrEmpty(sCesNonAdVal))
                        {
                            var jPopup = JObject.FromObject(new
                            {
                                whichAction = 1,
                                bPopup = false,
                                confirmationMsg = sCesNonAdVal,
                                TransactionDate = sTransDate,
                                Pincode = ViewBag.Pin,
                            });
                            FConvert.LogFile("EwayBillSpeedCheck.log", DateTime.Now.ToString() + " [GSTTrigger Controller]: Request EndTime (Conformationmsg) - " + DateTime.Now.ToString("hh:mm:ss tt", DateTimeFormatInfo.InvariantInfo));
                            return Content(jPopup.ToString());
                        }

                        if (lstentitybodyData.Count > 0)
                        {
                            // The lines are stored in the session under staticlstEwaybillbody,
                            // replacing any earlier list.
                            Session["staticlstEwaybillbody"] = lstentitybodyData;
                            sMsg += "<table class=\"table table-hover table-bordered pursal-tax-table\">";
                            sMsg += "<thead><tr>";
                            sMsg += "<th>S.No</th>";
                            sMsg += "<th>HSN</th>";
                            sMsg += "<th>Quantity</th>";
                            sMsg += "<th>Units</th>";
                            sMsg += "<th>Taxable Value</th>";
                            sMsg += "<th>CGST</th>";
                            sMsg += "<th>SGST</th>";
                            sMsg += "<th>IGST</th>";
                            sMsg += "<th>Cess</th>";
                            sMsg += "</tr></thead>";
                            // Rows show each line's rates and are numbered from 1 by j. The totals
                            // row sums amounts, not rates, so its tax columns differ in kind from
                            // the rows above.
                            foreach (EWayBillBody item in lstentitybodyData)
                            {
                                sMsg += "<tr>";
                                sMsg += "<td>" + j + "</td>";
                                sMsg += "<td>" + item.sHSN + "</td>";
                                sMsg += "<td>" + item.dQuantity + "</td>";
                                sMsg += "<td>" + item.sUnits + "</td>";
                                sMsg += "<td style=\"text-align: right;\">" + item.dTaxableValue.ToString("F02", CultureInfo.InvariantCulture) + "</td>";
                                sMsg += "<td style=\"text-align: right;\">" + item.dCGSTRate + "</td>";
                                sMsg += "<td style=\"text-align: right;\">" + item.dSGSTRate + "</td>";
                                sMsg += "<td style=\"text-align: right;\">" + item.dIGSTRate + "</td>";
                                sMsg += "<td style=\"text-align: right;\">" + item.dCessRate + "</td>";
                                sMsg += "</tr>";
                                j++;
                            }

                            sMsg += "<tr>";
                            sMsg += "<td></td>";
                            sMsg += "<td></td>";
                            sMsg += "<td></td>";
                            sMsg += "<td><b>TOTAL</b></td>";
                            sMsg += "<td style=\"text-align: right;\">" + lstentitybodyData.Sum(x => x.dTaxableValue).ToString("F02", CultureInfo.InvariantCulture) + "</td>";
                            sMsg += "<td style=\"text-align: right;\">" + lstentitybodyData.Sum(x => x.dCGSTAmount).ToString("F02", CultureInfo.InvariantCulture) + "</td>";
                            sMsg += "<td style=\"text-align: right;\">" + lstentitybodyData.Sum(x => x.dSGSTAmount).ToString("F02", CultureInfo.InvariantCulture) + "</td>";
                            sMsg += "<td style=\"text-align: right;\">" + lstentitybodyData.Sum(x => x.dIGSTAmount).ToString("F02", CultureInfo.InvariantCulture) + "</td>";
                            sMsg += "<td style=\"text-align: right;\">" + lstentitybodyData.Sum(x => x.dCessAmount).ToString("F02", CultureInfo.InvariantCulture) + "</td>";
                            sMsg += "</tr>";
                            sMsg += "</table>";
                            // Summed taxable value and tax amounts, plus OtherValueCalcValue and
                            // CesNonAdValCalcValue taken once from the first line. Taxable 1000,
                            // CGST 90, SGST 90, other 10 and no non-advalorem cess give 1190.00.
                            decimal debInvoiceAmount = lstentitybodyData.Sum(x => x.dTaxableValue) + lstentitybodyData.Sum(x => x.dCGSTAmount) + lstentitybodyData.Sum(x => x.dSGSTAmount) + lstentitybodyData.Sum(x => x.dIGSTAmount) + lstentitybodyData.Sum(x => x.dCessAmount) + lstentitybodyData[0].OtherValueCalcValue + lstentitybodyData[0].CesNonAdValCalcValue;
                            sBody += "<div class=\"col-sm -12 col- md-12 col-lg-12\"><table style='font-weight: bold;'><tr><td style='padding-right: 20px;font-size: 13px;font-weight: bold;'>Other Value:  " + lstentitybodyData[0].OtherValueCalcValue.ToString("F02", CultureInfo.InvariantCulture) + "</td><td style='padding-right: 20px;font-size: 13px;font-weight: bold;'>CessNonAdvol Value:  " + lstentitybodyData[0].CesNonAdValCalcValue.ToString("F02", CultureInfo.InvariantCulture) + "</td><td style='padding-right: 20px;font-size: 13px;font-weight: bold;'>Tot Invoice Amt:  " + debInvoiceAmount.ToString("F02", CultureInfo.InvariantCulture) + "</td></tr></table></div><br />";
                        }
                        else
                        {
                            // Taxes existed but no line came back; the client gets iSmallValue 0
                            // with an empty table and body.
                            iValue = 0;
                        }

                    }
                }

				// A reason above 0 becomes a code: IDs 1 to 4 give a transport mode, 5 to 8 a
				// cancel reason, 9 to 13 an extension mode. Larger IDs match no range and leave
				// every code 0.
				if (objEWayBillHeader.EWBReason > 0)
				{
					List<IDName> lstReason = new List<IDName>();
					lstReason.Add(new IDName() { ID = 0, Name = "" });
					lstReason.Add(new IDName() { ID = 1, Name = "U1-Due to Break Down" });
					lstReason.Add(new IDName() { ID = 2, Name = "U2-Due to Transshipment"});
					lstReason.Add(new IDName() { ID = 3, Name = "U3-Others"});
					lstReason.Add(new IDName() { ID = 4, Name = "U4-First Time"});
					lstReason.Add(new IDName() { ID = 5, Name = "C1-Duplicate"});
					lstReason.Add(new IDName() { ID = 6, Name = "C2-Order Cancelled"});
					lstReason.Add(new IDName() { ID = 7, Name = "C3-Data Entry mistake" });
					lstReason.Add(new IDName() { ID = 8, Name = "C4-Others"});
					lstReason.Add(new IDName() { ID = 9, Name = "E1-Natural Calamity"});
					lstReason.Add(new IDName() { ID = 10, Name = "E2-Law and Order Situation"});
					lstReason.Add(new IDName() { ID = 11, Name = "E4-Transshipment"});
					lstReason.Add(new IDName() { ID = 12, Name = "E5-Accident"});
					lstReason.Add(new IDName() { ID = 13, Name = "E99-Others"});
                    List<IDName> lstReasonUpdateStatus = lstReason;

					if(objEWayBillHeader.EWBReason >= 1 && objEWayBillHeader.EWBReason <= 4)
					{
						// The code is the single character after the letter of the label: ID 2,
						// "U2-Due to Transshipment", gives 2. The vehicle number goes with it as
						// the transport id.
						iTransMode = Convert.ToInt32(lstReasonUpdateStatus.Where(x => x.ID == objEWayBillHeader.EWBReason).ToList()[0].Name.Substring(1,1));
						sTransId = objEWayBillHeader.VehicleNo ;
					}
					else if (objEWayBillHeader.EWBReason >= 5 && objEWayBillHeader.EWBReason <= 8)
					{
						iCancelReason = Convert.ToInt32(lstReasonUpdateStatus.Where(x => x.ID == objEWayBillHeader.EWBReason).ToList()[0].Name.Substring(1, 1));
						// bEWBCancelled is set only when a cancel date is also stored, so a cancel
						// reason alone still reports the bill as not cancelled.
						if (!String.IsNullOrWhiteSpace(objEWayBillHeader.EWBCancelDt))
						{
							bEWBCancelled = true;
						}
					}
					else if (objEWayBillHeader.EWBReason >= 9 && objEWayBillHeader.EWBReason <= 13)
					{
						// Only one character is read, so ID 11 "E4-Transshipment" gives 4 and ID
						// 12 gives 5, but "E99-Others" would give 9, which is why ID 13 is set to
						// 99 below.
						iExtTransMode = Convert.ToInt32(lstReasonUpdateStatus.Where(x => x.ID == objEWayBillHeader.EWBReason).ToList()[0].Name.Substring(1,1));
						sRemDist = objEWayBillHeader.RemaingDistance.ToString();
						
						if(objEWayBillHeader.EWBReason ==13)
						{
							iExtTransMode = 99;
						}
					}
				}

				// The transport document number is copied whatever the reason, including when none
				// is stored.
				sTransId1 = objEWayBillHeader.TransId;
            }
            catch (Exception ex)
            {
                // An exception from the session casts, date conversion or line generation ends
                // here with value 0, message false; only its message text is logged.
                FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " [GSTTrigger Controller]: GetEwayBillAfterSave - " + ex.Message);
                var jsonErrorMsg = JObject.FromObject(new
                {
                    value = 0,
                    message = false
                });
                return Content(jsonErrorMsg.ToString());
            }

            // This is the normal reply: bPopup true, the tax table and totals line, the
            // transaction date, the reason codes and the header's sub-ledger. It is returned even
            // when no lines were generated; iSmallValue tells those cases apart.
            var errResult = JObject.FromObject(new
            {
                iSmallValue = iValue,
                whichAction = 1,
                bPopup = true,
                sTaxTable = sMsg,
                confirmationMsg = sBody,
                TransactionDate = sTransDate.Replace("-", "/"),
                Pincode = ViewBag.Pin,
                TransName = ViewBag.TransName,
                bTransCanceled = bTransCancel,
                sTransMode = iTransMode,
                sTransModeId = sTransId,
                iCancelReason = iCancelReason,
                sExtTransMode = iExtTransMode,
                sRemDist = sRemDist,
                sTransDocNo = sTransId1,
                bEWBCancelled = bEWBCancelled,
                iSubLedger = objEWayBillHeader.iSubLedger,
            });
            FConvert.LogFile("EwayBillSpeedCheck.log", DateTime.Now.ToString() + " [GSTTrigger Controller]: Request EndTime - " + DateTime.Now.ToString("hh:mm:ss tt", DateTimeFormatInfo.InvariantInfo));
            return Content(errResult.ToString());
        }

    }
}
