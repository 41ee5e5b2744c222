/*
 * Checks a batch of e-way bill grid rows before an e-way bill action runs, and iBtnType picks the
 * checks (0 generate, 1 update vehicle, 2 cancel, 3 get, 4 print consolidated, 5 extend validity,
 * 6 generate consolidated, 7 unlabelled, checking tripsheet number and update-vehicle reason). A
 * first pass over the grid rows gathers failing vouchers into per-problem strings, and if any
 * string is non-empty it returns one combined message. A second pass copies the grid values onto
 * the matching rows of the list cached in Session under "staticlstEWayBillData", matched by
 * voucher type and invoice number. Checks across rows then run on those merged rows. Every reply
 * is JSON carrying sMessage and iFlag, where 1 means the action must not go ahead and 2 means
 * every check passed.
 */
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// For: API Validation
        /// </summary>
        [HttpPost]
        public ActionResult EWBAPIValidation(int CompanyId, List<EWayBillExcelJSON> lstGridData, bool ChkProductName, int iBtnType)
        {
            // The stages run in a fixed order and the method returns at the first stage that
            // fails: per-row field checks, then the Trans DocNo check for types 1 and 5, then the
            // group checks for types 6 and above. The session list must already hold a row for
            // every selected voucher, because both passes index into the rows matched from it.
            try
            {
                // sMessage receives any message from the preferences lookup, and is later reused
                // to build the Trans DocNo reply.
                string sMessage = string.Empty;
                string jsonResp = string.Empty;

                BLEWaybill OBLEWBD = new BLEWaybill();
                GSTEWayBill objEWayProperties = objBLPreferences.GetEWayBill(CompanyId, ref sMessage);

                List<IDName> lstUpdateVehicleReason = new List<IDName>();
                lstUpdateVehicleReason.Add(new IDName { ID = 0, Name = "" });
                lstUpdateVehicleReason.Add(new IDName { ID = 1, Name = "Due to Break Down" });
                lstUpdateVehicleReason.Add(new IDName { ID = 2, Name = "Due to Transshipment" });
                lstUpdateVehicleReason.Add(new IDName { ID = 3, Name = "Others" });
                lstUpdateVehicleReason.Add(new IDName { ID = 4, Name = "First Time" });

                List<IDName> lstCancelReason = new List<IDName>();
                lstCancelReason.Add(new IDName { ID = 0, Name = "" });
                lstCancelReason.Add(new IDName { ID = 1, Name = "Duplicate" });
                lstCancelReason.Add(new IDName { ID = 2, Name = "Order Cancelled" });
                lstCancelReason.Add(new IDName { ID = 3, Name = "Data Entry mistake" });
                lstCancelReason.Add(new IDName { ID = 4, Name = "Others" });

                List<IDName> lstExtendValidityReason = new List<IDName>();
                lstExtendValidityReason.Add(new IDName { ID = 0, Name = "" });
                lstExtendValidityReason.Add(new IDName { ID = 1, Name = "Natural Calamity" });
                lstExtendValidityReason.Add(new IDName { ID = 2, Name = "Law and Order Situation" });
                lstExtendValidityReason.Add(new IDName { ID = 5, Name = "Accident" });
                lstExtendValidityReason.Add(new IDName { ID = 4, Name = "Transshipment" });
                lstExtendValidityReason.Add(new IDName { ID = 99, Name = "Other" });

                // IDs 5 to 8 in this list are the C1 to C4 entries, which is the same range that
                // case 0 tests EWBReason against.
                List<IDName> lstConsolidatedEWayBill = new List<IDName>();
                lstConsolidatedEWayBill.Add(new IDName { ID = 0, Name = "" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 1, Name = "U1-Due to Break Down" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 2, Name = "U2-Due to Transshipment" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 3, Name = "U3-Others" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 4, Name = "U4-First Time" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 5, Name = "C1-Duplicate" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 6, Name = "C2-Order Cancelled" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 7, Name = "C3-Data Entry mistake" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 8, Name = "C4-Others" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 9, Name = "E1-Natural Calamity" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 10, Name = "E2-Law and Order Situation" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 11, Name = "E4-Transshipment" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 12, Name = "E5-Accident" });
                lstConsolidatedEWayBill.Add(new IDName { ID = 13, Name = "E99-Other" });

                // lstEWayBillData ends up with one merged row per grid row, in grid order, and the
                // checks across rows read only this list.
                List<EWayBillExcelJSON> lstEWayBillData = new List<EWayBillExcelJSON>();
                // Each of these strings gathers " Voucher Type: ... and Voucher No: ..." lines for
                // one kind of failure. Their meaning changes with iBtnType: sStatusUpdateVehicle
                // holds missing EWB numbers for most types but missing tripsheet numbers for type
                // 7. sStatusCancel also becomes the final message text.
                string sStatusCancel = string.Empty;
                string sStatusChangeCurTran = string.Empty;
                string sStatusUpdateVehicle = string.Empty;
                string sStatusChangeTran = string.Empty;
                string sStatusTranHasSval = string.Empty;
                string sStatusGenearte = string.Empty;

                // When the session entry is absent, lstEWBA stays an empty list, so every lookup
                // against it finds no rows.
                List<EWayBillExcelJSON> lstEWBA = new List<EWayBillExcelJSON>();
                if (Session["staticlstEWayBillData"] != null)
                {
                    lstEWBA = (List<EWayBillExcelJSON>)Session["staticlstEWayBillData"];
                }

                // First pass: it only gathers failures per voucher and changes no row data.
                foreach (EWayBillExcelJSON itemEWBD in lstGridData)
                {
                    switch (iBtnType)
                    {
                        case 0://Generate E-Way Bill
                            // bValMsg becomes true when the cached row counts as cancelled, which
                            // lets a voucher that already has an EWB number be generated again.
                            bool bValMsg = false;
                            List<EWayBillExcelJSON> lstTmpEWBA = new List<EWayBillExcelJSON>();
                            if (lstEWBA != null)
                            {
                                if (lstEWBA.Count > 0)
                                {
                                    // Cached rows are matched on both VType and InvNo; all matches
                                    // are copied, but only the first one is inspected below.
                                    if (lstEWBA.Where(x => x.VType == itemEWBD.VType && x.InvNo == itemEWBD.InvNo).Count() > 0)
                                    {
                                        lstTmpEWBA = lstEWBA.Where(x => x.VType == itemEWBD.VType && x.InvNo == itemEWBD.InvNo).ToList();
                                    }
                                }
                            }
                            if (lstTmpEWBA.Count > 0)
                            {
                                // A reason ID from 5 to 8 together with a non-blank cancel date
                                // marks the cached row as cancelled. For example, EWBReason 6 with
                                // a cancel date gives bValMsg true, while EWBReason 6 with a blank
                                // date, or EWBReason 4 with a date, leaves it false.
                                if (lstTmpEWBA[0].EWBReason >= 5 && lstTmpEWBA[0].EWBReason <= 8)
                                {
                                    if (!string.IsNullOrWhiteSpace(lstTmpEWBA[0].EWBCancelDt))
                                    {
                                        bValMsg = true;
                                    }
                                }
                            }
                            // A cached EWayBillNo other than the empty string, on a row not marked
                            // cancelled, puts the voucher on the already-generated list.
                            if (lstTmpEWBA[0].EWayBillNo != "")
                            {
                                if (!bValMsg)
                                {
                                    // The newline goes in only before the second and later
                                    // entries, so a list never starts with a blank line; every
                                    // bucket below uses this same pattern.
                                    sStatusCancel += string.IsNullOrWhiteSpace(sStatusCancel) ? "" : "\n";
                                    sStatusCancel = sStatusCancel + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                                }
                            }

                            // The currency check runs only when the company has
                            // transaction-currency reporting turned on. The currency id is read
                            // from the voucher header, and any id other than 47 flags the voucher.
                            if (objBLGen.IsReportTransCurrencyEnabled(CompanyId))
                            {
                                int iCurrencyId = objBLGen.GetCurrencyId(CompanyId, itemEWBD.iHeaderId);
                                if (iCurrencyId != 47)
                                {
                                    sStatusChangeCurTran += string.IsNullOrWhiteSpace(sStatusChangeCurTran) ? "" : "\n";
                                    sStatusChangeCurTran = sStatusChangeCurTran + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                                }
                            }
                            break;
                        case 1://Update Vehicle
                            // Update vehicle needs both an EWB number and a reason of at least 1;
                            // ID 0 is the blank entry in the reason list.
                            if (string.IsNullOrWhiteSpace(itemEWBD.EWayBillNo))
                            {
                                sStatusUpdateVehicle += string.IsNullOrWhiteSpace(sStatusUpdateVehicle) ? "" : "\n";
                                sStatusUpdateVehicle = sStatusUpdateVehicle + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }

                            // UpdateVehicleReason of 0 or a negative value means no reason was
                            // chosen.
                            if (itemEWBD.UpdateVehicleReason < 1)
                            {
                                sStatusChangeTran += string.IsNullOrWhiteSpace(sStatusChangeTran) ? "" : "\n";
                                sStatusChangeTran = sStatusChangeTran + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }
                            break;
                        case 2://Cancel E-Way Bill
                            // Cancel uses the same two buckets: a missing EWB number, and a
                            // CancelReason below 1.
                            if (string.IsNullOrWhiteSpace(itemEWBD.EWayBillNo))
                            {
                                sStatusUpdateVehicle += string.IsNullOrWhiteSpace(sStatusUpdateVehicle) ? "" : "\n";
                                sStatusUpdateVehicle = sStatusUpdateVehicle + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }

                            if (itemEWBD.CancelReason < 1)
                            {
                                sStatusChangeTran += string.IsNullOrWhiteSpace(sStatusChangeTran) ? "" : "\n";
                                sStatusChangeTran = sStatusChangeTran + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }
                            break;
                        case 3://Get E-Way Bill
                            // Get needs only an EWB number on each row.
                            if (string.IsNullOrWhiteSpace(itemEWBD.EWayBillNo))
                            {
                                sStatusUpdateVehicle += string.IsNullOrWhiteSpace(sStatusUpdateVehicle) ? "" : "\n";
                                sStatusUpdateVehicle = sStatusUpdateVehicle + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }
                            break;
                        case 4://Print Consolidated E-Way Bill
                            // Print consolidated needs an EWB number and a TransId.
                            if (string.IsNullOrWhiteSpace(itemEWBD.EWayBillNo))
                            {
                                sStatusUpdateVehicle += string.IsNullOrWhiteSpace(sStatusUpdateVehicle) ? "" : "\n";
                                sStatusUpdateVehicle = sStatusUpdateVehicle + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }

                            // TransId goes through Convert.ToString, so a null value is flagged
                            // the same way as a blank one.
                            if (string.IsNullOrWhiteSpace(Convert.ToString(itemEWBD.TransId)))
                            {
                                sStatusChangeTran += string.IsNullOrWhiteSpace(sStatusChangeTran) ? "" : "\n";
                                sStatusChangeTran = sStatusChangeTran + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }
                            break;
                        case 5://Extend Validity
                            // Extend validity uses three buckets: a missing EWB number, a reason
                            // below 1, and a remaining distance.
                            if (string.IsNullOrWhiteSpace(itemEWBD.EWayBillNo))
                            {
                                sStatusUpdateVehicle += string.IsNullOrWhiteSpace(sStatusUpdateVehicle) ? "" : "\n";
                                sStatusUpdateVehicle = sStatusUpdateVehicle + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }

                            if (itemEWBD.ExtendValidityReason < 1)
                            {
                                sStatusChangeTran += string.IsNullOrWhiteSpace(sStatusChangeTran) ? "" : "\n";
                                sStatusChangeTran = sStatusChangeTran + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }

                            // RemaingDistance fails when it is blank or converts to less than 1.
                            // For example, 0 fails and 12 passes; text that Convert.ToInt32 cannot
                            // parse throws and is answered by the catch block.
                            if (string.IsNullOrWhiteSpace(Convert.ToString(itemEWBD.RemaingDistance)) || Convert.ToInt32(itemEWBD.RemaingDistance) < 1)
                            {
                                sStatusTranHasSval += string.IsNullOrWhiteSpace(sStatusTranHasSval) ? "" : "\n";
                                sStatusTranHasSval = sStatusTranHasSval + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }
                            break;
                        case 6://Generate Consolidated E-Way Bill.
                            // Here consolidated generation only needs an EWB number per row; the
                            // two-voucher minimum is checked after the merge.
                            if (string.IsNullOrWhiteSpace(itemEWBD.EWayBillNo))
                            {
                                sStatusUpdateVehicle += string.IsNullOrWhiteSpace(sStatusUpdateVehicle) ? "" : "\n";
                                sStatusUpdateVehicle = sStatusUpdateVehicle + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }
                            break;
                        case 7:
                            // Type 7 reuses the buckets: a missing tripsheet number goes into
                            // sStatusUpdateVehicle, and a missing update-vehicle reason into
                            // sStatusChangeTran.
                            if (string.IsNullOrWhiteSpace(itemEWBD.TripsheetNo))
                            {
                                sStatusUpdateVehicle += string.IsNullOrWhiteSpace(sStatusUpdateVehicle) ? "" : "\n";
                                sStatusUpdateVehicle = sStatusUpdateVehicle + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }
                            if (itemEWBD.UpdateVehicleReason < 1)
                            {
                                sStatusChangeTran += string.IsNullOrWhiteSpace(sStatusChangeTran) ? "" : "\n";
                                sStatusChangeTran = sStatusChangeTran + " Voucher Type: " + itemEWBD.VName + " and Voucher No: " + itemEWBD.InvNo;
                            }
                            break;
                    }
                }

                // Any non-empty bucket stops the method here, before the session rows are touched.
                if (!string.IsNullOrWhiteSpace(sStatusCancel) || !string.IsNullOrWhiteSpace(sStatusUpdateVehicle) || !string.IsNullOrWhiteSpace(sStatusChangeTran) || !string.IsNullOrWhiteSpace(sStatusTranHasSval) || !string.IsNullOrWhiteSpace(sStatusChangeCurTran))
                {
                    // Each case turns its buckets into one message. The first heading assigns
                    // sStatusCancel, later headings are appended after a newline, and each voucher
                    // list sits in square brackets. For example, type 2 with one voucher lacking
                    // an EWB number and none lacking a reason gives "EWB No is mandatory for below
                    // vouchers: \n[ Voucher Type: X and Voucher No: 7]".
                    switch (iBtnType)
                    {
                        case 0:
                            // For type 0, sStatusCancel is both the gathered list and the message,
                            // so the heading wraps it in place. The currency part is appended
                            // whether or not that first heading was used.
                            if (!string.IsNullOrWhiteSpace(sStatusCancel)) sStatusCancel = "Below voucher's have already got generated EWAY Bill, please uncheck and proceed: \n[" + sStatusCancel + "]";
                            if (!string.IsNullOrWhiteSpace(sStatusChangeCurTran)) sStatusCancel = sStatusCancel + "\n Transaction Currency must be in Indian Rupees (INR) for below vouchers: \n[" + sStatusChangeCurTran + "]";
                            break;
                        case 1:
                            // For types 1 to 7, sStatusCancel is still empty when these lines
                            // start. If only the second bucket is filled, the message therefore
                            // begins with a newline.
                            if (!string.IsNullOrWhiteSpace(sStatusUpdateVehicle)) sStatusCancel = "EWB No is mandatory for below vouchers: \n[" + sStatusUpdateVehicle + "]";
                            if (!string.IsNullOrWhiteSpace(sStatusChangeTran)) sStatusCancel = sStatusCancel + "\n Update Vehicle/Regen. Consolidated Reason selection is mandatory for below vouchers: \n[" + sStatusChangeTran + "]";
                            break;
                        case 2:
                            if (!string.IsNullOrWhiteSpace(sStatusUpdateVehicle)) sStatusCancel = "EWB No is mandatory for below vouchers: \n[" + sStatusUpdateVehicle + "]";
                            if (!string.IsNullOrWhiteSpace(sStatusChangeTran)) sStatusCancel = sStatusCancel + "\n Cancel Reason selection is mandatory for below vouchers: \n[" + sStatusChangeTran + "]";
                            break;
                        case 3:
                            if (!string.IsNullOrWhiteSpace(sStatusUpdateVehicle)) sStatusCancel = "EWB No is mandatory for below vouchers: \n[" + sStatusUpdateVehicle + "]";
                            break;
                        case 4:
                            if (!string.IsNullOrWhiteSpace(sStatusUpdateVehicle)) sStatusCancel = "EWB No is mandatory for below vouchers: \n[" + sStatusUpdateVehicle + "]";
                            if (!string.IsNullOrWhiteSpace(sStatusChangeTran)) sStatusCancel = sStatusCancel + "\n Trans Id is mandatory for below vouchers: \n[" + sStatusChangeTran + "]";
                            break;
                        case 5:
                            if (!string.IsNullOrWhiteSpace(sStatusUpdateVehicle)) sStatusCancel = "EWB No is mandatory for below vouchers: \n[" + sStatusUpdateVehicle + "]";
                            if (!string.IsNullOrWhiteSpace(sStatusChangeTran)) sStatusCancel = sStatusCancel + "\n Extend validity Reason selection is mandatory for below vouchers: \n[" + sStatusChangeTran + "]";
                            if (!string.IsNullOrWhiteSpace(sStatusTranHasSval)) sStatusCancel = sStatusCancel + "\n Remaining Distance must be graterthan zero for below vouchers: \n[" + sStatusTranHasSval + "]";
                            break;
                        case 6://Generate Consolidated E-Way Bill
                            if (!string.IsNullOrWhiteSpace(sStatusUpdateVehicle)) sStatusCancel = "EWB No is mandatory for below vouchers: \n[" + sStatusUpdateVehicle + "]";
                            break;
                        case 7:
                            if (!string.IsNullOrWhiteSpace(sStatusUpdateVehicle)) sStatusCancel = "Tripsheet No is mandatory for below vouchers: \n[" + sStatusUpdateVehicle + "]";
                            if (!string.IsNullOrWhiteSpace(sStatusChangeTran)) sStatusCancel = sStatusCancel + "\n Update Vehicle/Regen. Consolidated Reason selection is mandatory for below vouchers: \n[" + sStatusChangeTran + "]";
                            break;
                    }
                    // Validation failures are returned as a normal JSON reply with iFlag 1, not as
                    // an HTTP error.
                    return Json(new { sMessage = sStatusCancel, iFlag = 1 }, JsonRequestBehavior.AllowGet);
                }

                // These hold per-row values and are reset at the top of each iteration, so nothing
                // carries over from the previous grid row.
                string VehicleNo = string.Empty;
                string TransDocNo = string.Empty;
                string TripsheetNo = string.Empty;
                string TransId = string.Empty;
                string Consolidated_EWayBillNo = string.Empty;
                string VehicleNumber = string.Empty;
                string TransportNumber = string.Empty;
                string EWayBillNumber = string.Empty;
                int iUpdateVehicleReason = 0;
                int iCancelReason = 0;
                int iExtendValidityReason = 0;
                int iRemaingDistance = 0;
                List<EWayBillExcelJSON> jLstEWayBillData = new List<EWayBillExcelJSON>();
                List<EWayBillExcelJSON> lstEWayBillDataFull = new List<EWayBillExcelJSON>();
                // Second pass: it normalises each grid row's values and writes them onto the
                // cached session row for the same voucher.
                foreach (EWayBillExcelJSON itemEWBD in lstGridData)
                {
                    VehicleNo = string.Empty;
                    TransDocNo = string.Empty;
                    TripsheetNo = string.Empty;
                    TransId = string.Empty;
                    VehicleNumber = string.Empty;
                    TransportNumber = string.Empty;
                    EWayBillNumber = string.Empty;
                    iUpdateVehicleReason = 0;
                    iCancelReason = 0;
                    iExtendValidityReason = 0;
                    iRemaingDistance = 0;
                    Consolidated_EWayBillNo = string.Empty;
                    if (!string.IsNullOrWhiteSpace(itemEWBD.VehicleNo))
                    {
                        // Each single quote is doubled, which is the form SQL string literals use
                        // to escape it; the cached row keeps the doubled text.
                        VehicleNumber = itemEWBD.VehicleNo.Replace("'", "''");
                    }
                    if (!string.IsNullOrWhiteSpace(itemEWBD.TransDocNo))
                    {
                        TransportNumber = itemEWBD.TransDocNo.Replace("'", "''");
                    }
                    if (!string.IsNullOrWhiteSpace(itemEWBD.EWayBillNo))
                    {
                        EWayBillNumber = itemEWBD.EWayBillNo.Replace("'", "''");
                    }
                    // Reasons of 0 or below are stored as 0.
                    if (itemEWBD.UpdateVehicleReason > 0)
                    {
                        iUpdateVehicleReason = itemEWBD.UpdateVehicleReason;
                    }
                    if (itemEWBD.CancelReason > 0)
                    {
                        iCancelReason = itemEWBD.CancelReason;
                    }
                    if (itemEWBD.ExtendValidityReason > 0)
                    {
                        iExtendValidityReason = itemEWBD.ExtendValidityReason;
                    }
                    // A blank RemaingDistance is stored as 0; otherwise it is converted with
                    // Convert.ToInt32.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(itemEWBD.RemaingDistance)))
                    {
                        iRemaingDistance = Convert.ToInt32(itemEWBD.RemaingDistance);
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(itemEWBD.TripsheetNo)))
                    {
                        TripsheetNo = Convert.ToString(itemEWBD.TripsheetNo).Replace("'", "''");
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(itemEWBD.TransId)))
                    {
                        TransId = Convert.ToString(itemEWBD.TransId).Replace("'", "''");
                    }

                    List<EWayBillExcelJSON> objTmp = new List<EWayBillExcelJSON>();
                    // This uses the same VType and InvNo key as the lookup in case 0.
                    objTmp = lstEWBA.Where(x => x.VType == itemEWBD.VType && x.InvNo == itemEWBD.InvNo).ToList();
                    // The break after the first row means only the first cached match receives the
                    // grid values; any further matches keep their cached values.
                    foreach (EWayBillExcelJSON hd in objTmp)
                    {
                        hd.VehicleNo = VehicleNumber;
                        hd.TransDocNo = TransportNumber;
                        // TransDate is taken as text from sTransDate.
                        hd.TransDate = Convert.ToString(itemEWBD.sTransDate);
                        hd.EWayBillNo = EWayBillNumber;
                        hd.iHeaderId = itemEWBD.iHeaderId;
                        hd.VType = itemEWBD.VType;
                        hd.InvNo = itemEWBD.InvNo;
                        hd.UpdateVehicleReason = iUpdateVehicleReason;
                        hd.CancelReason = iCancelReason;
                        hd.ExtendValidityReason = iExtendValidityReason;
                        hd.RemaingDistance = iRemaingDistance;
                        hd.TripsheetNo = TripsheetNo;
                        hd.TransId = TransId;
                        hd.GridRowNo = itemEWBD.GridRowNo;
                        break;
                    }

                    // lstEWayBillDataFull collects every matched row, including any left
                    // unchanged. lstEWayBillData gets only the updated first match per grid row,
                    // and the checks below use that list.
                    lstEWayBillDataFull = lstEWayBillDataFull.Concat(objTmp).ToList();
                    List<EWayBillExcelJSON> babu = new List<EWayBillExcelJSON>();
                    // objTmp[0] is the row just updated. An empty match throws here, and the catch
                    // block replies with iFlag 1.
                    babu.Add(objTmp[0]);
                    lstEWayBillData = lstEWayBillData.Concat(babu).ToList();
                }

                // The checks below read TransModeCode, VehicleNo and TransDocNo from the merged
                // rows, so they see cached values where the grid supplied none.
                if (lstEWayBillData.Count > 0)
                {
                    // For update vehicle and extend validity, any row whose TransModeCode is
                    // neither 1 nor 5 must have a TransDocNo. These entries name the voucher by
                    // VType rather than VName.
                    if (iBtnType == 1 || iBtnType == 5)
                    {
                        sStatusCancel = string.Empty;
                        foreach (EWayBillExcelJSON item in lstEWayBillData.Where(x => x.TransModeCode != 1 && x.TransModeCode != 5 && string.IsNullOrWhiteSpace(x.TransDocNo)))
                        {
                            sStatusCancel += string.IsNullOrWhiteSpace(sStatusCancel) ? "" : "\n";
                            sStatusCancel = sStatusCancel + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo;
                        }
                        if (!string.IsNullOrWhiteSpace(sStatusCancel))
                        {
                            sMessage = sStatusCancel;
                            sMessage = "Trans DocNo is mandatory for below voucher(s):\n" + sMessage;
                            return Json(new { sMessage = sMessage, iFlag = 1 }, JsonRequestBehavior.AllowGet);
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(sStatusCancel))
                    {
                        sMessage = sStatusCancel;
                        sMessage = "It is not possible to do this operation, because below voucher(s) Canceled:\n" + sMessage;
                        return Json(new { sMessage = sMessage, iFlag = 1 }, JsonRequestBehavior.AllowGet);
                    }

                    // Group checks: type 6 needs at least two vouchers, while any type above 6
                    // needs one shared TripsheetNo and one shared UpdateVehicleReason.
                    if (iBtnType >= 6)
                    {
                        if (iBtnType == 6)
                        {
                            if (lstEWayBillData.Count < 2)
                            {
                                return Json(new { sMessage = "Minimum of two voucher's must be selected for Consolidated E-Way Bill generation", iFlag = 1 }, JsonRequestBehavior.AllowGet);
                            }
                        }
                        else
                        {
                            // A distinct count above 1 means the values differ. For example,
                            // tripsheet values "T1", "T1", "T2" give 2 distinct values and fail.
                            List<string> lststring = lstEWayBillData.Select(x => x.TripsheetNo).Distinct().ToList();
                            if (lststring.Count > 1)
                            {
                                return Json(new { sMessage = "Tripsheet No must be same for selected vouchers", iFlag = 1 }, JsonRequestBehavior.AllowGet);
                            }
                            List<int> lstInt = lstEWayBillData.Select(x => x.UpdateVehicleReason).Distinct().ToList();
                            if (lstInt.Count > 1)
                            {
                                return Json(new { sMessage = "Update Vehicle/Regen. Consolidated Reason must be same for selected vouchers", iFlag = 1 }, JsonRequestBehavior.AllowGet);
                            }
                        }

                        string sVehicleNumber = string.Empty;
                        // The first row's TransModeCode decides which field must match across all
                        // rows: VehicleNo for modes 1 and 5, otherwise TransDocNo.
                        if (lstEWayBillData[0].TransModeCode == 1 || lstEWayBillData[0].TransModeCode == 5)
                        {
                            sVehicleNumber = string.Empty;
                            // sVehicleNumber holds the previous row's value, and each later row is
                            // compared with it, so matching neighbours mean every row matches. For
                            // example, "A", "A", "B" fails at the third row.
                            for (int i = 0; i < lstEWayBillData.Count; i++)
                            {
                                if (i > 0)
                                {
                                    if (sVehicleNumber != lstEWayBillData[i].VehicleNo)
                                    {
                                        return Json(new { sMessage = "Vehicle Number's must be same for selected vouchers.", iFlag = 1 }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                                sVehicleNumber = lstEWayBillData[i].VehicleNo;
                            }
                        }
                        else
                        {
                            // In the other transport modes, every row must first have a TransDocNo
                            // before the values are compared for equality.
                            sStatusCancel = string.Empty;
                            foreach (EWayBillExcelJSON item in lstEWayBillData.Where(x => x.TransModeCode != 1 && x.TransModeCode != 5 && string.IsNullOrWhiteSpace(x.TransDocNo)))
                            {
                                sStatusCancel += string.IsNullOrWhiteSpace(sStatusCancel) ? "" : "\n";
                                sStatusCancel = sStatusCancel + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo;
                            }
                            if (!string.IsNullOrWhiteSpace(sStatusCancel))
                            {
                                return Json(new { sMessage = "Trans DocNo is mandatory for below voucher(s):\n." + sStatusCancel, iFlag = 1 }, JsonRequestBehavior.AllowGet);
                            }
                            // The same previous-row comparison is reused here, with sVehicleNumber
                            // now holding TransDocNo values.
                            sVehicleNumber = string.Empty;
                            for (int i = 0; i < lstEWayBillData.Count; i++)
                            {
                                if (i > 0)
                                {
                                    if (sVehicleNumber != lstEWayBillData[i].TransDocNo)
                                    {
                                        return Json(new { sMessage = "Trans DocNo must be same for selected vouchers(s):\n.", iFlag = 1 }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                                sVehicleNumber = lstEWayBillData[i].TransDocNo;
                            }
                        }
                    }
                }

                // Reaching this line means no check failed, and iFlag 2 tells the caller to go
                // ahead with the action.
                return Json(new { sMessage = sStatusCancel, iFlag = 2 }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // The exception message is written to the log file with a timestamp and sent back
                // with iFlag 1, so the caller treats an error the same way as a failed check.
                Focus.Common.DataStructs.FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " [Controller] EwayBillAPI : " + ex.Message);
                return Json(new { sMessage = ex.Message, iFlag = 1 }, JsonRequestBehavior.AllowGet);
            }
        }
    }
}
