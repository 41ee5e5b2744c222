/*
 * Serves the returns and debit/credit note popups of the GST triggers. ReturnsPopup lists invoices
 * that a sales or purchase return can refer to, and labels rows from earlier years with their
 * financial year. ReturnsPost re-reads the chosen invoice's tax details and checks that it belongs
 * to the selected party or sub ledger and predates the document. Both build the list of tax
 * columns from the voucher type's return section in the same way. PostNotesPopup tells the client
 * which note popup to open.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using FControls;
using IxlaBex.GST.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SetLog = TelsaRix.Schema.SetLog;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Loads the invoice details for the returns popup view. The invoice number is looked up
        /// with the mapped tax columns when it carries a voucher-type prefix, and without any when
        /// it does not.
        /// </summary>
        public ActionResult ReturnsPopup(int iCompanyId, string sInvNo, int iVType, int iYID, int iBook, int DocDate = 0, int iSubLedger = 0)
        {
            string sError = string.Empty;
            string InvNo = sInvNo;
            if (DocDate != 0)
                ViewBag.DocDate = DocDate;
            else
                ViewBag.DocDate = DocDate;
            List<ClsReturnsTax> lstreturn = new List<ClsReturnsTax>();
            // A number of the form "<abbreviation>:<number>" is split so that the abbreviation
            // gives the voucher type, and its return section mapping then drives which tax columns
            // are read.
            if (sInvNo.Contains(":"))
            {

                string sPrefix = sInvNo.Substring(0, sInvNo.IndexOf(":"));
                InvNo = sInvNo.Substring(sInvNo.IndexOf(":") + 1);
                int iDocTypeID = objBLGen.GetVoucherTypebyAbbr(iCompanyId, sPrefix);
                List<VoucherMapping> lstVoucherMapping = objTriggers.GetSectionsDataforPostReturnValues(iCompanyId, iDocTypeID, ref sError);

                List<GSTFieldsMapping> lstFinalFieldsMapping = new List<GSTFieldsMapping>();
                string sSection = string.Empty;
                if (lstVoucherMapping != null)
                {
                    if (lstVoucherMapping.Count > 0)
                    {
                        sSection = lstVoucherMapping[0].sSectionName;
                        List<GSTFieldsMapping> lstFieldsMapping = objTriggers.GetVoucherMappingDatabyRnVtBt(iCompanyId, iDocTypeID, sSection, ref sError);
                        if (lstFieldsMapping == null)
                        {
                            SetLog.Log("Focus8GSTWUI.log", DateTime.Now.ToString() + " PostReturnsValues - " + sError);
                            lstFieldsMapping = new List<GSTFieldsMapping>();

                        }
                        // After duplicates are removed, only the input-tax fields ("CGSTInp",
                        // "SGSTInp", etc.) are kept. Each is keyed by the name of its tax without
                        // the "Inp" suffix.
                        lstFieldsMapping = lstFieldsMapping.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName }).Select(y => y.First()).ToList();
                        List<string> lstFlds = new List<string>();
                        lstFlds.Add("CGSTInp");
                        lstFlds.Add("SGSTInp");
                        lstFlds.Add("IGSTInp");
                        lstFlds.Add("CessInp");
                        lstFlds.Add("Taxable ValueInp");
                        lstFieldsMapping = lstFieldsMapping.Where(y => lstFlds.Any(x => x == y.sFocusFieldName)).ToList();
                        List<string> lstItms = new List<string>();
                        lstItms.Add("CGST");
                        lstItms.Add("SGST");
                        lstItms.Add("IGST");
                        lstItms.Add("Cess");
                        lstItms.Add("Taxable Value");
                        // Every tax item gets an entry. A missing mapping adds an entry with an
                        // empty column, while a mapping whose column is empty adds nothing. For
                        // example, with only "CGSTInp" mapped, CGST gets its column and the other
                        // four get empty ones.
                        foreach (string sItem in lstItms)
                        {
                            if (lstFieldsMapping.Where(x => x.sFocusFieldName == sItem + "Inp").Count() > 0)
                            {
                                string sColName = lstFieldsMapping.Where(x => x.sFocusFieldName == sItem + "Inp").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sColName))
                                    lstFinalFieldsMapping.Add(new GSTFieldsMapping { sColumn = sColName, sParameterName = sItem });
                            }
                            else
                                lstFinalFieldsMapping.Add(new GSTFieldsMapping { sColumn = "", sParameterName = sItem });
                        }
                    }
                }
                // The year argument is -1 in both calls, and without a prefix the voucher type is
                // -1 too and no column mapping is passed.
                lstreturn = objTriggers.GetDetailsByVTForSI(iCompanyId, -1, iDocTypeID, InvNo, lstFinalFieldsMapping, sSection, ref sError, iBook, iSubLedger);
            }
            else
            {
                lstreturn = objTriggers.GetDetailsByVTForSI(iCompanyId, -1, -1, InvNo, null, "", ref sError, iBook, iSubLedger);
            }

            //Sales/Purchase Return
            int iValue = objTriggers.IsSalesorPurRtns(iCompanyId, iVType);
            // For a sales return (1) only rows of type "1" are kept, and for a purchase return (2)
            // only rows of type "2". Any other value keeps all rows.
            if (iValue == 1)
            {
                lstreturn = lstreturn.Where(x => x.sType == "1").ToList();
            }
            else if (iValue == 2)
            {
                lstreturn = lstreturn.Where(x => x.sType == "2").ToList();
            }

            ViewBag.lstDetails = lstreturn;
            ViewBag.sInvNo = sInvNo;
            ViewBag.iBook = iBook;
            ViewBag.iSubLedger = iSubLedger;
            ViewBag.iCompanyId = iCompanyId;
            BL_DateTime objBLDateTime = new BL_DateTime();
            // sFYear is the calendar year of the date that iYID maps to, and the previous-year
            // labels count back from it.
            int sFYear = objBLDateTime.IntToDate(iYID).Year;
            if (lstreturn.Count() > 0)
            {
                for (int i = 0; i < lstreturn.Count(); i++)
                {
                    // A row from a different year is labelled with its financial year. For a
                    // starting year Y and a row two year ids back, the label is " (Y-2-Y-1)" with
                    // both years evaluated, and the row is flagged as a previous-year row.
                    if (lstreturn[i].iYearID != GetiYearID.iYearID)
                    {
                        int iPreYear = sFYear - (GetiYearID.iYearID - lstreturn[i].iYearID);
                        lstreturn[i].VoucherType = lstreturn[i].VoucherType + " (" + iPreYear + "-" + (iPreYear + 1) + ")";
                        lstreturn[i].bIsPrevAccYear = 1;
                    }
                }
            }
            return View(lstreturn.ToList());
        }

        /// <summary>
        /// Validates the invoice chosen in the returns popup and returns its tax details, or an
        /// empty list with a message. The posted lstReturnsData is replaced by a fresh lookup for
        /// the given year.
        /// </summary>
        [HttpPost]
        public JsonResult ReturnsPost(int iCompanyId, string sInvNo, int iVType, int iYearID, int iBook, List<ClsReturnsTax> lstReturnsData, int DocDate = 0, int iSubLedger = 0)
        {
            string sError = "";
            var lstDetails = lstReturnsData.ToList();
            string InvNo = sInvNo;
            List<ClsReturnsTax> lstFill = new List<ClsReturnsTax>();
            // The prefix is stripped from the invoice number, but the column mapping below is
            // built from iVType, unlike the popup.
            if (sInvNo.Contains(":"))
            {
                string sPrefix = sInvNo.Substring(0, sInvNo.IndexOf(":"));
                InvNo = sInvNo.Substring(sInvNo.IndexOf(":") + 1);
            }
            List<VoucherMapping> lstVoucherMapping = objTriggers.GetSectionsDataforPostReturnValues(iCompanyId, iVType, ref sError);

            List<GSTFieldsMapping> lstFinalFieldsMapping = new List<GSTFieldsMapping>();
            string sSection = string.Empty;
            if (lstVoucherMapping != null)
            {
                if (lstVoucherMapping.Count > 0)
                {
                    sSection = lstVoucherMapping[0].sSectionName;
                    List<GSTFieldsMapping> lstFieldsMapping = objTriggers.GetVoucherMappingDatabyRnVtBt(iCompanyId, iVType, sSection, ref sError);
                    if (lstFieldsMapping == null)
                    {
                        SetLog.Log("Focus8GSTWUI.log", DateTime.Now.ToString() + " PostReturnsValues - " + sError);
                        lstFieldsMapping = new List<GSTFieldsMapping>();

                    }
                    lstFieldsMapping = lstFieldsMapping.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName }).Select(y => y.First()).ToList();
                    List<string> lstFlds = new List<string>();
                    lstFlds.Add("CGSTInp");
                    lstFlds.Add("SGSTInp");
                    lstFlds.Add("IGSTInp");
                    lstFlds.Add("CessInp");
                    lstFlds.Add("Taxable ValueInp");
                    lstFieldsMapping = lstFieldsMapping.Where(y => lstFlds.Any(x => x == y.sFocusFieldName)).ToList();
                    List<string> lstItms = new List<string>();
                    lstItms.Add("CGST");
                    lstItms.Add("SGST");
                    lstItms.Add("IGST");
                    lstItms.Add("Cess");
                    lstItms.Add("Taxable Value");
                    // Unlike the popup, unmapped tax items get no entry here, so only columns that
                    // are actually mapped are passed to the lookup.
                    foreach (string sItem in lstItms)
                    {
                        if (lstFieldsMapping.Where(x => x.sFocusFieldName == sItem + "Inp").Count() > 0)
                        {
                            string sColName = lstFieldsMapping.Where(x => x.sFocusFieldName == sItem + "Inp").ToList()[0].sColumn;
                            if (!string.IsNullOrEmpty(sColName))
                                lstFinalFieldsMapping.Add(new GSTFieldsMapping { sColumn = sColName, sParameterName = sItem });
                        }
                    }
                }
            }

            lstDetails = objTriggers.GetDetailsByVTForSI(iCompanyId, iYearID, iVType, InvNo, lstFinalFieldsMapping, sSection, ref sError, 0, 0);

            // With sub ledgers enabled for GST, the first detail row's sub ledger must equal
            // iSubLedger. Otherwise its book must equal iBook. An empty result fails either check.
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
            {
                if (lstDetails.Count == 0 || iSubLedger != lstDetails[0].iSubLedger)
                {
                    string sMessage = "Invoice number is not respective to selected Sub Ledger master.";
                    lstFill = new List<ClsReturnsTax>();
                    return Json(new { Trigger = lstFill, dErrorMessage = sMessage }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                if (lstDetails.Count == 0 || iBook != lstDetails[0].iBook)
                {
                    string sMessage = "Invoice number is not respective to selected customer/Vendor.";
                    lstFill = new List<ClsReturnsTax>();
                    return Json(new { Trigger = lstFill, dErrorMessage = sMessage }, JsonRequestBehavior.AllowGet);
                }
            }
            // The invoice date must not be later than the document date. If DocDate is omitted it
            // is 0, so any invoice with a positive date is rejected.
            if (lstDetails[0].iDate > DocDate)
            {
                string sMessage = "Document date should always be greater than or equal to Selected Invoice date.";
                lstFill = new List<ClsReturnsTax>();
                return Json(new { Trigger = lstFill, dErrorMessage = sMessage }, JsonRequestBehavior.AllowGet);
            }
            else
                return Json(new { Trigger = lstDetails }, JsonRequestBehavior.AllowGet);
        }



        #region [NotesTax]
        [HttpGet]
        public ActionResult PostNotesTax()
        {
            return View();
        }
        /// <summary>
        /// Returns response 1 when the first mapping entry of this voucher type is in the
        /// "DN-Purchase" or "CN-Purchase" section. Otherwise it returns 2 when
        /// BL_General.bCrDrNewPopup is set, and 1 when it is not.
        /// </summary>
        public ActionResult PostNotesPopup(int iVoucherType, int iCompanyId)
        {
            // The company id goes into Session for later actions in the same session.
            Session["CompanyId"] = iCompanyId;
            string sError = string.Empty;
            bool bFlag = false;
            int iYearId = FConvert.GetYearId(iCompanyId);
            List<CLsCreditNotesBT> clsI = GetVouchersmappingDebitNotes(iCompanyId, iVoucherType, ref sError);
            List<IDName> l = GetTypeofPurchase();
            List<clsAccount> lstAccountList = objBlWGen.GetStates();
            // Only the first mapping entry is examined, and an empty mapping list falls through to
            // the bCrDrNewPopup check.
            if (clsI.Count > 0)
            {
                if (clsI[0].iVoucherType == iVoucherType)
                {
                    if (clsI[0].sSectionName == "DN-Purchase" || clsI[0].sSectionName == "CN-Purchase")
                    {
                        bFlag = true;
                    }
                }
            }
            if (bFlag)
            {
                return Json(new { response = 1 });
            }
            else
            {
                if (BL_General.bCrDrNewPopup)
                {
                    return Json(new { response = 2 });
                }
                else
                {
                    return Json(new { response = 1 });
                }
            }
        }
        #endregion
    }

}
