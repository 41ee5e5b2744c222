/*
 * Handles provisional assessment records and RCM self-invoice creation and posting for a company,
 * answering AJAX calls with partial views, JSON objects or JSON strings. EditProvAst loads a
 * record and its products, or an empty one, into ViewBag for the _ProvAST partial. SaveProvAsst
 * turns date strings into integer dates and saves the header, then its products under the returned
 * id. The RCM actions read the mapped voucher groups and create self invoices with triggers.
 * Posting first checks the applicable-from month against today and the financial year, then marks
 * the invoices posted.
 */
namespace NorvaRa.Controllers
{
    #region Imports
    using Focus.Common.DataStructs;
    using DradeVel.BL;
    using DradeVel.DataStructs;
    using IxlaBex.GST.BL;
    using Newtonsoft.Json;
    using PagedList;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Web.Mvc;
    #endregion Imports
    /// <summary>
    /// Controller for GST Returns - Provisional assessment and RCM self invoice features
    /// </summary>
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Prov.-AST:
        /// </summary>
        /// <param name="PAId"></param>
        /// <param name="CompId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult EditProvAst(int PAId, int CompId)
        {
            try
            {
                // The year id comes from the company, not from the request.
                int yr = FConvert.GetYearId(CompId);
                ProvAsst Group = null;
                objPref = objBLPreferences.GetPreferencesDetails(CompId, yr, ref strError);
                ViewBag.GstGetData = objPref;
                // The id is kept in the member iPublicPAId rather than in a local variable, so
                // other members of the controller can read it.
                iPublicPAId = PAId;
                if (iPublicPAId > 0)
                {
                    Group = objBlWGen.GetProvAsstPAIdEditData(CompId, iPublicPAId);
                    // Products are fetched with the record's iCDId. A null Group therefore throws
                    // here, and the request ends in the Error view.
                    objprodutlist = objPrefVMW.GetProvAsstProducts(CompId, iPublicPAId, Convert.ToInt32(Group.iCDId), ref strError);
                    ViewBag.EditCount = Group;
                    ViewBag.ProductList = objprodutlist;
                    var model = GetProvisionalAST(CompId).OrderBy(m => m.iPAId).ToPagedList(1, 5);
                   return PartialView("_ProvAST", ViewBag.EditCount);
                }
                else
                {
                    // A PAId of 0 or below opens the form empty, with a new ProvAsst and an empty
                    // product list.
                    objprodutlist = new List<ProvAsstProducts>();
                    Group = new ProvAsst();
                    ViewBag.EditCount = Group;
                    ViewBag.ProductList = objprodutlist;
                    var model = GetProvisionalAST(CompId).OrderBy(m => m.iPAId).ToPagedList(1, 5);
                    return PartialView("_ProvAST", ViewBag.EditCount);
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " Controller : EditProvAst" + e.Message);
                // Failures are logged to Focus8GSTWUI.log, and the shared Error view is shown with
                // GST and EditProvAst as the source.
                return View("Error", new HandleErrorInfo(e, "GST", "EditProvAst"));
            }
        }
        /// <summary>
        /// GetGroup:
        /// </summary>
        /// <param name="CompId"></param>
        /// <param name="GroupId"></param>
        /// <returns></returns>
        [HttpPost]
        public string GetGroup(int CompId, int GroupId)
        {
            string row = string.Empty;
            List<ProvAsstProducts> Countries = new List<ProvAsstProducts>();
            // A GroupId of 0 or below skips the lookup and leaves the list empty.
            if (GroupId > 0)
            {
                Countries = objBLPreferences.GetGroupProducts(CompId, GroupId, ref strError);
            }
            // Both branches return a JSON array, so an unknown or empty group gives "[]" rather
            // than an empty string.
            if (Countries.Count > 0)
            {
                List<ProvAsstProducts> groupProducts = new List<ProvAsstProducts>(Countries);
                row = JsonConvert.SerializeObject(groupProducts);
            }
            else
            {
                List<ProvAsstProducts> emptyProducts = new List<ProvAsstProducts>();
                row = JsonConvert.SerializeObject(emptyProducts);
            }
            return row;
        }
        /// <summary>
        /// SaveProvAsst:
        /// </summary>
        /// <param name="CompId"></param>
        /// <param name="objProvAsst"></param>
        /// <param name="iPid"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SaveProvAsst(int CompId, ProvAsst objProvAsst, int iPid, string[] MAsterId)
        {
            BL_DateTime objBLdate = new BL_DateTime();
            try
            {
                // Nothing is saved when model binding fails, and the reply is then the Error JSON.
                if (ModelState.IsValid)
                {
                    // iCDId comes from the member iCDID and not from the posted form, and iPAId
                    // comes from the iPid argument.
                    objProvAsst.iCDId = iCDID;
                    objProvAsst.iPAId = iPid;
                    string orDate = objProvAsst.sOrderDate;
                    string instWef = objProvAsst.sProvAsstWef;
                    string instWet = objProvAsst.sProvAsstWet;
                    string extWef = objProvAsst.sExtProvAsstWef;
                    string extWet = objProvAsst.sExtProvAsstWet;
                    // Each date string is converted only when it has text. A blank field leaves
                    // the matching integer date as bound from the request.
                    if (!string.IsNullOrWhiteSpace(orDate))
                    {
                        objProvAsst.iOrderDate = Convert.ToInt64(objBLdate.StringToIntDate(orDate));
                    }
                    if (!string.IsNullOrWhiteSpace(instWef))
                    {
                        objProvAsst.iProvAsstWef = Convert.ToInt64(objBLdate.StringToIntDate(instWef));
                    }
                    if (!string.IsNullOrWhiteSpace(instWet))
                    {
                        objProvAsst.iProvAsstWet = Convert.ToInt64(objBLdate.StringToIntDate(instWet));
                    }
                    if (!string.IsNullOrWhiteSpace(extWef))
                    {
                        objProvAsst.iExtProvAsstWef = Convert.ToInt64(objBLdate.StringToIntDate(extWef));
                    }
                    if (!string.IsNullOrWhiteSpace(extWet))
                    {
                        objProvAsst.iExtProvAsstWet = Convert.ToInt64(objBLdate.StringToIntDate(extWet));
                    }
                    // A val above 0 means the header was saved. iPid is passed by ref, so the
                    // product rows are saved under whatever id it holds afterwards.
                    int val = objBLPreferences.SaveProvAsst(CompId, objProvAsst, ref iPid, ref strError);
                    if (val > 0)
                    {
                        // Product rows are built from the selected MAsterId values.
                        List<ProvAsstProducts> objprodut = objBlWGen.GetProductList(MAsterId, objProvAsst.iPAId);
                        val = objBLPreferences.SaveProvAsstProducts(CompId, objprodut, iPid, ref strError);
                        // An empty selection still counts as success: with no product rows and no
                        // error text, the save succeeds even though SaveProvAsstProducts returned
                        // 0.
                        if (val > 0 || (objprodut.Count == 0 && string.IsNullOrEmpty(strError)))
                        return Json(new
                        {
                            Code = "Success",
                            Message = "Success"
                        });
                    }
                }
                return Json(new
                {
                    Code = "Error",
                    Message = "Error"
                });
            }
            catch (Exception ep)
            {
                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] : SaveProvAsst" + ep.Message);
                // An exception here returns the _ProvAST view without a model instead of JSON.
                return View("_ProvAST");
            }
        }
        /// <summary>
        /// DeleteProVast
        /// </summary>
        /// <param name="PAId"></param>
        /// <param name="Compid"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult DeleteProVast(string PAId, int Compid)
        {
            try
            {
                string paflag = "1";
                string objPAId = PAId;
                // PAId is passed on as the raw string together with paflag "1", and only a result
                // above 0 counts as a deletion.
                int val = objBLPreferences.DeleteProvAsst(Compid, objPAId, paflag, ref strError);
                if (val > 0)
                {
                    ViewBag.Message = string.Format(" Data Deleted Successfully");
                    return Json(new
                    {
                        Code = "Success",
                        Message = "Success"
                    });
                }
                return Json(new
                {
                    Code = "Error",
                    Message = "Error"
                });
            }
            catch (Exception euc)
            {
                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] : DeleteProVast" + euc.Message);
                // Exceptions reply with Code "Exception", which lets the caller tell them apart
                // from a delete that returned 0.
                return Json(new
                {
                    Code = "Exception",
                    Message = "Exception"
                });
            }
        }

        #region RCM Invoice Creation
        /// <summary>
        /// Save RCM Self invoice Request.
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <returns>Returns response.</returns>
        [HttpPost]
        public ActionResult RCMSelfInvoiceCreation(int iCompanyId, bool bRCMMonthly)
        {
            int iStatus = 0;
            string sMessage = string.Empty;
            string sErrorMessage = string.Empty;
            try
            {
                // A company id of 0 or below falls through to Status 0 with empty messages.
                if (iCompanyId > 0)
                {
                    Session["CompanyId"] = iCompanyId;
                    int iYear = FConvert.GetYearId(iCompanyId);
                    string strError = string.Empty;
                    // Each group's Tag is converted to int and compared with GSTRCMVoucherType
                    // values. An empty list means no RCM vouchers are mapped.
                    List<IdNameTag> lstRCMGroups = objBLPreferences.GetRCMVouchersSections(iCompanyId, ref strError);
                    if (lstRCMGroups.Count > 0)
                    {
                        int iStatusV = 0;
                        // If any group is of the Expense type, creation is skipped and Status 1 is
                        // returned with an empty message.
                        if (lstRCMGroups.Where(x => Convert.ToInt32(x.Tag) == (int)GSTRCMVoucherType.Expense).Count() > 0)
                        {
                            return Json(new { Status = 1, Message = "" });
                        }
                        // Triggers are inserted only after CreateRCMSelfInvoices returns more than
                        // 0. A result of 0 falls through to Status 0 with no message.
                        iStatusV = objBLPreferences.CreateRCMSelfInvoices(iYear, iCompanyId);
                        if (iStatusV > 0)
                        {
                            string sHostName = GetValueofGSTHostName();
                            objBLPreferences.InsertRCMTriggers(iCompanyId, lstRCMGroups, sHostName);
                            return Json(new { Status = 1, Message = "RCM Self Invoice Created successfully." });
                        }
                    }
                    else
                    {
                        sMessage = "RCM vouchers are not mapped, first map the RCM vouchers.";
                    }
                }
                return Json(new { Status = iStatus, Message = sMessage, ErrorMessage = sErrorMessage });
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] RCMSelfInvoiceCreation : " + ex.Message);
                // Status -1 marks an exception and carries its message to the caller.
                return Json(new { Status = -1, Message = ex.Message });
            }
        }

        /// <summary>
        /// Save Self invoice (RCM) Posting request.
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <returns>Returns response.</returns>
        [HttpPost]
        public ActionResult RCMSelfInvoicePosting(long iAccountYear, int iCompanyId, int iLoginId, int iMultiEntity, bool bSelfInvoiceCreated, bool bTagBodyMove, bool bRCMMonthly, string sRCMEnableAppDate)
        {
            int iStatus = 0;
            string sMessage = string.Empty;
            string sErrorMessage = string.Empty;
            try
            {
                if (iCompanyId > 0)
                {
                    Session["CompanyId"] = iCompanyId;
                    int iYear = FConvert.GetYearId(iCompanyId);
                    int iFinYear = 0, iAppDate = 0;
                    BL_DateTime objBLDT = new BL_DateTime();
                    // The value is a month name followed by a four-digit year, and spaces are
                    // removed first. For "June Y" the last four characters give Y, "June" parsed
                    // as MMMM in the current culture gives 6, and the date is 01-6-Y. A blank
                    // value or "0" leaves iAppDate at 0.
                    if (!string.IsNullOrWhiteSpace(sRCMEnableAppDate) && sRCMEnableAppDate != "0")
                    {
                        string RCMEnableAppDarr = sRCMEnableAppDate.Replace(" ", "");
                        int Year = Convert.ToInt32(RCMEnableAppDarr.Substring(Math.Max(0, RCMEnableAppDarr.Length - 4)));
                        int month = DateTime.ParseExact(RCMEnableAppDarr.Remove(Math.Max(0, RCMEnableAppDarr.Length - 4)), "MMMM", CultureInfo.CurrentCulture).Month;
                        string sdate = "01-" + month + "-" + Year;
                        Date objFDate = objBLDT.StringToDate(sdate);
                        iAppDate = objBLDT.DateToInt(objFDate);
                    }
                    string svdt = DateTime.Now.ToString("dd/MM/yyyy");
                    Date objSDate = objBLDT.StringToDate(svdt);
                    int Currdt = objBLDT.DateToInt(objSDate);
                    // An applicable-from date later than today is refused with Status 0 before
                    // anything is posted.
                    if (iAppDate > Currdt)
                    {
                        return Json(new { Status = iStatus, Message = "Enable Self-Invoice posting for " + (bRCMMonthly ? "Section 9(3) - Monthly" : "Section 9(4) - Daily") + " Applicable from date must be less than or equal to current date.." });
                    }
                    // iAccountYear is an integer date, and its calendar year is taken as the year
                    // in which the financial year starts.
                    if (Convert.ToInt32(iAccountYear) > 0)
                    {
                        iFinYear = objBLDT.IntToDate(Convert.ToInt32(iAccountYear)).Year;
                    }
                    // The range check needs both values. With year Y, dates from 01-04-Y through
                    // 31-03-(Y+1) are accepted.
                    if (iFinYear > 0 && iAppDate > 0)
                    {
                        string sFDate1 = "01-04-" + iFinYear;
                        Date objFDate = objBLDT.StringToDate(sFDate1);
                        int iFDate = objBLDT.DateToInt(objFDate);
                        string sTDate1 = "31-03-" + (iFinYear + 1);
                        Date objTDate = objBLDT.StringToDate(sTDate1);
                        int iTDate = objBLDT.DateToInt(objTDate);
                        int IsOpenEnded = 0;
                        string sCompanyName = FConvert.CompanyCodeFromId(iCompanyId);
                        // Open-ended companies skip the financial-year range check.
                        if (!objBLGen.IsOpenEndedCompany(sCompanyName, ref IsOpenEnded))
                        {
                            if (iAppDate < iFDate || iAppDate > iTDate)
                            {
                                return Json(new { Status = iStatus, Message = "Enable Self-Invoice posting for " + (bRCMMonthly ? "Section 9(3) - Monthly" : "Section 9(4) - Daily") + " Applicable from date must be between financial year 1st April " + iFinYear + " and 31st March " + (iFinYear + 1) + "." });
                            }
                        }
                    }
                    string strError = string.Empty;
                    List<IdNameTag> lstRCMGroups = objBLPreferences.GetRCMVouchersSections(iCompanyId, ref strError);
                    if (lstRCMGroups.Count > 0)
                    {
                        int iStatusV = 0;
                        // An Expense group forces bSelfInvoiceCreated to true, so creation is
                        // skipped. With multiple entities and no tag-body move, the reply is
                        // Status 4 at once.
                        if (lstRCMGroups.Where(x => Convert.ToInt32(x.Tag) == (int)GSTRCMVoucherType.Expense).Count() > 0)
                        {
                            bSelfInvoiceCreated = true;
                            if (bSelfInvoiceCreated && iMultiEntity > 0 && !bTagBodyMove)
                            {
                                return Json(new { Status = 4, Message = "" });
                            }
                        }
                        // Here triggers are inserted before the invoices are created, which is the
                        // reverse of the order in RCMSelfInvoiceCreation.
                        if (!bSelfInvoiceCreated)
                        {
                            string sHostName = GetValueofGSTHostName();
                            objBLPreferences.InsertRCMTriggers(iCompanyId, lstRCMGroups, sHostName);

                            iStatusV = objBLPreferences.CreateRCMSelfInvoices(iYear, iCompanyId);
                            // For multi-entity companies a successful creation returns Status 4
                            // before any posting takes place.
                            if (iStatusV > 0 && iMultiEntity > 0)
                            {
                                return Json(new { Status = 4, Message = "" });//To invoke entity dll
                            }
                        }
                        // The non-short-circuit | gives the same result as || here, since both
                        // sides are plain values. Posting runs when invoices were just created or
                        // already existed.
                        if (iStatusV > 0 | bSelfInvoiceCreated)
                        {
                            DradeVel.IXVEBEX.RCM objWBLRCM = new DradeVel.IXVEBEX.RCM();
                            // The posting context always uses iLogId 1 and the caller's login id.
                            DradeVel.DataStructs.TransVoucherW objTW = new DradeVel.DataStructs.TransVoucherW() { iLogId = 1, iCompId = iCompanyId, iLoginId = iLoginId };
                            // PostURDVouchersData may fill sMessage and sErrorMessage. The
                            // branches below read status 1 as posted, 0 as failed, 2 as no data
                            // and 3 as a log that must be cleared.
                            iStatus = objWBLRCM.PostURDVouchersData(iCompanyId, lstRCMGroups, bRCMMonthly, iAppDate, objTW, ref sMessage, ref sErrorMessage);
                            if (iStatus == 1)
                            {
                                sMessage = "Self Invoices data successfully posted.";
                                // Only statuses 1 and 2 mark the self invoices as posted for the
                                // monthly or daily mode and the applicable date.
                                iStatusV = objBLGen.GetUpdateSelfInvoicePosted("", bRCMMonthly, iAppDate, iCompanyId);
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] RCM Self Invoice Created successfully.");
                            }
                            else if (iStatus == 0)
                            {
                                // A message already supplied by PostURDVouchersData is kept, and
                                // the generic failure text is used only when it left none.
                                if (string.IsNullOrWhiteSpace(sMessage))
                                {
                                    sMessage = "Self Invoices data posted failed.";
                                }
                            }
                            else if (iStatus == 2)
                            {
                                sMessage = "No data available and Self invoice updated.";
                                iStatusV = objBLGen.GetUpdateSelfInvoicePosted("", bRCMMonthly, iAppDate, iCompanyId);
                            }
                            else if (iStatus == 3)
                            {
                                sMessage = "Clear the log to generate Self Invoices.";
                            }
                        }
                    }
                    else
                    {
                        sMessage = "RCM vouchers are not mapped, first map the RCM vouchers.";
                    }
                }
                // Status 0 is also returned when the company id is not positive or when no
                // invoices were created or found.
                return Json(new { Status = iStatus, Message = sMessage, ErrorMessage = sErrorMessage });
            }
            catch (Exception ex)
            {
                // The error is logged under the name RCMMonthlySelfInvoicePosting, which is the
                // text to search for in Focus8GSTWUI.log.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] RCMMonthlySelfInvoicePosting : " + ex.Message);
                return Json(new { Status = -1, Message = ex.Message });
            }
        }

        /// <summary>
        /// Show the transaction log details in UI newwindow.
        /// </summary>
        /// <param name="sTransactionsLog">Log Content</param>
        /// <param name="sLogFileName">Log Filename</param>
        /// <returns>/Returns the new window URL</returns>
        public string ShowErrorLog(string sLogFileName, string sTransactionsLog)
        {
            string url = string.Empty;
            // Blank log text returns an empty URL without calling GSTR1UploadLog. That call takes
            // the log content first and the file name second, the reverse of this method's
            // parameters.
            if (!string.IsNullOrWhiteSpace(sTransactionsLog))
            {
                url = GSTR1UploadLog(sTransactionsLog, sLogFileName);
            }
            return url;
        }
        #endregion RCM Invoice Creation
    }
}
