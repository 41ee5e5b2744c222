/*
 * Renders, saves and applies GSTR-2B reconciliation settings, and emails reconciliation results to
 * vendors. ReconciliationSettings2B loads stored tolerances and flags and returns them as an HTML
 * table fragment, while SaveReconciliationSettings stores posted settings and reports success only
 * for a positive returned id. Save2BStatus groups selected grid rows by Id, resolves each group to
 * header ids and writes filing dates into a table named from that Id and the current year id,
 * collecting error messages rather than stopping. NotifyMail needs reconciliation data already
 * cached in Session["G2BITCData"]; it merges the five category lists into one entry per vendor
 * email and GSTIN, checks the company name and SMTP settings, sends one mail per vendor and logs
 * failures to a text file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO.Compression;
using System.Web.Mvc;
using DradeVel.DataStructs;
using System.Security.Cryptography.X509Certificates;
using NorvaRa.Models;
using DradeVel.BL;
using Focus.Common.DataStructs;
using DradeVel.UI;
using DocumentFormat.OpenXml.Packaging;
using TelsaRix.Schema;
using Microsoft.VisualBasic;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Preference = Focus.TranSettings.BL.Preference;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region Reconciliation-Settings

        #region GSTR-2B Reconciliation-Settings
        /// <summary>
        /// Returns an HTML fragment, not a view; settings are looked up by company and Name, and
        /// countG2B and sMessage are filled through ref, with countG2B later deciding a checkbox
        /// default.
        /// </summary>
        public string ReconciliationSettings2B(int iCompId, string Name)
        {
            string sMessage = string.Empty;
            int countG2B = 0;
            RecoSettings objRS = new BLReconciliationSettings().GetReconciliationSettings2B(iCompId, Name, ref countG2B, ref sMessage);

            // The markup is built by string concatenation, so the element ids (ddCGST, ddSGST,
            // ddIGST, ddCess, ddTaxableValue, chkIgnoreSpecialChar, chkReconcilePAN) are what
            // client script must read back when saving.
            string strReconciliationSettings = string.Empty;
            strReconciliationSettings += "<table class=\"table table-hover table-bordered pursal-tax-table\">";

            strReconciliationSettings += "<thead><tr>";
            strReconciliationSettings += "<th>Particulars</th>";
            strReconciliationSettings += "<th style='width: 50%;'>Ignore Differences up to +/-</th>";
            strReconciliationSettings += "</tr></thead>";

            // Each tolerance row offers a "select" placeholder valued -1 plus the eleven whole
            // values 0 to 10. A stored -1 selects the placeholder; otherwise the option equal to
            // the stored value is marked selected, so a CGST of 3 marks option '3'. A stored value
            // outside -1 to 10, such as 15, marks no option, and the browser then shows the first
            // one, "select".
            strReconciliationSettings += "<tr><td>CGST</td>";
            strReconciliationSettings += "<td class='tableTd'>";
            strReconciliationSettings += "<select id = 'ddCGST' class='form-control' style='height:25px;'>";
            if (Convert.ToInt32(objRS.CGST) == -1)
            {
                strReconciliationSettings += "<option value='-1' selected='selected'>select</option>";
                for (int i = 0; i <= 10; i++)
                {
                    strReconciliationSettings += "<option value = '" + i + "'>" + i + " </option>";
                }
            }
            else
            {
                strReconciliationSettings += "<option value='-1'>select</option>";
                for (int i = 0; i <= 10; i++)
                {
                    if (i == Convert.ToInt32(objRS.CGST))
                    {
                        strReconciliationSettings += "<option value = '" + i + "' selected='selected'>" + i + " </option>";
                    }
                    else
                    {
                        strReconciliationSettings += "<option value = '" + i + "'>" + i + " </option>";
                    }
                }
            }
            strReconciliationSettings += "</select></td></tr>";

            // Same pattern as the CGST row, driven by objRS.SGST.
            strReconciliationSettings += "<tr><td>SGST</td>";
            strReconciliationSettings += "<td class='tableTd'>";
            strReconciliationSettings += "<select id = 'ddSGST' class='form-control' style='height:25px;'>";
            if (Convert.ToInt32(objRS.SGST) == -1)
            {
                strReconciliationSettings += "<option value='-1' selected='selected'>select</option>";
                for (int i = 0; i <= 10; i++)
                {
                    strReconciliationSettings += "<option value = '" + i + "'>" + i + " </option>";
                }
            }
            else
            {
                strReconciliationSettings += "<option value='-1'>select</option>";
                for (int i = 0; i <= 10; i++)
                {
                    if (i == Convert.ToInt32(objRS.SGST))
                    {
                        strReconciliationSettings += "<option value = '" + i + "' selected='selected'>" + i + " </option>";
                    }
                    else
                    {
                        strReconciliationSettings += "<option value = '" + i + "'>" + i + " </option>";
                    }
                }
            }
            strReconciliationSettings += "</select></td></tr>";

            // Same pattern as the CGST row, driven by objRS.IGST.
            strReconciliationSettings += "<tr><td>IGST</td>";
            strReconciliationSettings += "<td class='tableTd'>";
            strReconciliationSettings += "<select id = 'ddIGST' class='form-control' style='height:25px;'>";
            if (Convert.ToInt32(objRS.IGST) == -1)
            {
                strReconciliationSettings += "<option value='-1' selected='selected'>select</option>";
                for (int i = 0; i <= 10; i++)
                {
                    strReconciliationSettings += "<option value = '" + i + "'>" + i + " </option>";
                }
            }
            else
            {
                strReconciliationSettings += "<option value='-1'>select</option>";
                for (int i = 0; i <= 10; i++)
                {
                    if (i == Convert.ToInt32(objRS.IGST))
                    {
                        strReconciliationSettings += "<option value = '" + i + "' selected='selected'>" + i + " </option>";
                    }
                    else
                    {
                        strReconciliationSettings += "<option value = '" + i + "'>" + i + " </option>";
                    }
                }
            }
            strReconciliationSettings += "</select></td></tr>";

            // Same pattern as the CGST row, driven by objRS.Cess.
            strReconciliationSettings += "<tr><td>Cess</td>";
            strReconciliationSettings += "<td class='tableTd'>";
            strReconciliationSettings += "<select id = 'ddCess' class='form-control' style='height:25px;'>";
            if (Convert.ToInt32(objRS.Cess) == -1)
            {
                strReconciliationSettings += "<option value='-1' selected='selected'>select</option>";
                for (int i = 0; i <= 10; i++)
                {
                    strReconciliationSettings += "<option value = '" + i + "'>" + i + " </option>";
                }
            }
            else
            {
                strReconciliationSettings += "<option value='-1'>select</option>";
                for (int i = 0; i <= 10; i++)
                {
                    if (i == Convert.ToInt32(objRS.Cess))
                    {
                        strReconciliationSettings += "<option value = '" + i + "' selected='selected'>" + i + " </option>";
                    }
                    else
                    {
                        strReconciliationSettings += "<option value = '" + i + "'>" + i + " </option>";
                    }
                }
            }
            strReconciliationSettings += "</select></td></tr>";

            // Same pattern as the CGST row, driven by objRS.TaxableValue.
            strReconciliationSettings += "<tr><td>TaxableValue</td>";
            strReconciliationSettings += "<td class='tableTd'>";
            strReconciliationSettings += "<select id = 'ddTaxableValue' class='form-control' style='height:25px;'>";
            if (Convert.ToInt32(objRS.TaxableValue) == -1)
            {
                strReconciliationSettings += "<option value='-1' selected='selected'>select</option>";
                for (int i = 0; i <= 10; i++)
                {
                    strReconciliationSettings += "<option value = '" + i + "'>" + i + " </option>";
                }
            }
            else
            {
                strReconciliationSettings += "<option value='-1'>select</option>";
                for (int i = 0; i <= 10; i++)
                {
                    if (i == Convert.ToInt32(objRS.TaxableValue))
                    {
                        strReconciliationSettings += "<option value = '" + i + "' selected='selected'>" + i + " </option>";
                    }
                    else
                    {
                        strReconciliationSettings += "<option value = '" + i + "'>" + i + " </option>";
                    }
                }
            }
            strReconciliationSettings += "</select></td></tr>";

            strReconciliationSettings += "<tr><td colspan='2'>";
            // The box starts checked either when the stored flag is 1 or when countG2B is zero or
            // less, so a company with no counted settings sees this option on by default whatever
            // IgnoreSpecialChar holds.
            if (Convert.ToInt32(objRS.IgnoreSpecialChar) == 1 || countG2B <= 0)
            {
                strReconciliationSettings += "<label class='control-label glabel' for='chkIgnoreSpecialChar'><input type='checkbox' id='chkIgnoreSpecialChar' name='chkIgnoreSpecialChar' checked>Ignore special characters for matching Bill No</label>";
            }
            else
            {
                strReconciliationSettings += "<label class='control-label glabel' for='chkIgnoreSpecialChar'><input type='checkbox' id='chkIgnoreSpecialChar' name='chkIgnoreSpecialChar'>Ignore special characters for matching Bill No</label>";
            }
            strReconciliationSettings += "</td></tr>";

            strReconciliationSettings += "<tr><td colspan='2'>";
            // Unlike the special-character option, this box has no default and is checked only
            // when ReconcilePAN is 1.
            if (Convert.ToInt32(objRS.ReconcilePAN) == 1)
            {
                strReconciliationSettings += "<label class='control-label glabel' for='chkReconcilePAN'><input type='checkbox' id='chkReconcilePAN' name='chkReconcilePAN' checked>Reconcile using PAN</label>";
            }
            else
            {
                strReconciliationSettings += "<label class='control-label glabel' for='chkReconcilePAN'><input type='checkbox' id='chkReconcilePAN' name='chkReconcilePAN'>Reconcile using PAN</label>";
            }
            strReconciliationSettings += "</td></tr>";

            strReconciliationSettings += "</table>";

            return strReconciliationSettings;
        }
        #endregion GSTR-2B Reconciliation-Settings

        #region GSTR-2B : Save Reconciliation Settings
        /// <summary>
        /// Persists the posted settings under _RS.Name and returns true only when the business
        /// layer hands back an id greater than zero; sMessage is filled but never returned. Any
        /// exception, including one from a null _RS, is written to Focus8GSTWUI.log and turned into
        /// false.
        /// </summary>
        [HttpPost]
        public bool SaveReconciliationSettings(int CompanyId, RecoSettings _RS)
        {
            try
            {
                string sMessage = string.Empty;
                int iID = new BLReconciliationSettings().SaveReconciliationSettings(CompanyId, _RS, _RS.Name, ref sMessage);

                if (iID > 0)
                { return true; }
                else
                { return false; }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] : SaveReconciliationSettings" + ex.Message);
                return false;
            }
        }
        #endregion GSTR-2B : Save Reconciliation Settings

        #endregion

        #region GSTR-2B
        #region [2B] Save Status Filed Date
        /// <summary>
        /// Each posted row carries Id, Name and Tag; rows sharing an Id are handled as one group,
        /// and each group's errors are collected so that later groups still run.
        /// </summary>
        [HttpPost]
        public ActionResult Save2BStatus(int iCompId, List<IDNameTag> lstSelectedFiledDate, string GridName)
        {
            try
            {
                string strErrorMessage = string.Empty;
                string strAllErrors = string.Empty;
                BLReturnsFiling objReturns = new BLReturnsFiling();

                #region [2B-Gridview]
                if (lstSelectedFiledDate != null && lstSelectedFiledDate.Count > 0)
                {
                    // Distinct Ids in order of first appearance; each becomes one lookup and one
                    // update against its own table.
                    List<int> lstTemp = lstSelectedFiledDate.Select(x => x.Id).Distinct().ToList();
                    for (int i = 0; i < lstTemp.Count; i++)
                    {
                        var lst = lstSelectedFiledDate.Where(x => x.Id == lstTemp[i]).ToList();

                        // Names are quoted for a SQL IN-style list by doubling single quotes, with
                        // null treated as empty; names A and O'B give A','O''B, which the next
                        // step wraps as 'A','O''B'. A group with a single empty Name yields an
                        // empty string and is skipped.
                        string strInvIds = String.Join("','", lst.Select(x => (x.Name ?? string.Empty).Replace("'", "''")).ToArray());
                        if (!string.IsNullOrWhiteSpace(strInvIds))
                        {
                            strInvIds = "'" + strInvIds + "'";
                            // objBLGen is a controller field; returned entries are matched to rows
                            // by Id and Name and carry the header id in Tag. The error message is
                            // appended and then cleared so the next group does not report it
                            // again.
                            List<IDNameTag> lstExtraIds = objBLGen.GetVoucherHeaderIds(iCompId, lstTemp[i], strInvIds, ref strErrorMessage);
                            if (!string.IsNullOrWhiteSpace(strErrorMessage))
                            { strAllErrors += strErrorMessage + " "; strErrorMessage = string.Empty; }

                            // When the lookup returns nothing, the group is neither rewritten nor
                            // updated.
                            if (lstExtraIds.Count() > 0)
                            {
                                // Rows are rewritten in place before the update: Id becomes the
                                // matched entry's Tag, or 0 when there is no match, and Name
                                // becomes the row's own Tag. The match reads item.Name before it
                                // is overwritten, so this order must stay.
                                lst.ForEach(item =>
                                {
                                    if (lstExtraIds.Where(x => x.Id == item.Id && x.Name == item.Name).Count() > 0)
                                    {
                                        // If Tag cannot be converted to an int, the exception
                                        // leaves the loop and reaches the catch block, dropping
                                        // any errors already collected.
                                        item.Id = Convert.ToInt32(lstExtraIds.Where(x => x.Id == item.Id && x.Name == item.Name).ToList()[0].Tag);
                                    }
                                    else
                                    {
                                        item.Id = 0;
                                    }
                                    item.Name = item.Tag;
                                });

                                string strUpdateErrorMessage = string.Empty;
                                // The table name joins the group Id and the static year id, so Id
                                // 3 in year id 5 gives tCore_HeaderData3_5.
                                var sTableName = "tCore_HeaderData" + lstTemp[i] + "_" + DradeVel.BL.GetiYearID.iYearID;
                                // An update error is recorded but does not stop the remaining
                                // groups.
                                objReturns.UpdateGSTR2BFilingDate(iCompId, sTableName, lst, ref strUpdateErrorMessage);
                                if (!string.IsNullOrWhiteSpace(strUpdateErrorMessage))
                                    strAllErrors += strUpdateErrorMessage + " ";
                            }
                        }
                    }
                }
                #endregion
                
                // The response is true when no exception was thrown and no message was set through
                // strErrorMessage or strUpdateErrorMessage; otherwise those messages are returned.
                if (!string.IsNullOrWhiteSpace(strAllErrors))
                    return Json(new { status = false, stacktrace = strAllErrors.Trim() });
                return Json(new { status = true });
            }
            catch (Exception ex)
            {
                // Only the exception message is returned under stacktrace; messages gathered in
                // strAllErrors before the exception are lost.
                return Json(new { status = false, stacktrace = ex.Message });
            }
        }
        #endregion [2B] Save Status Filed Date
        #endregion GSTR-2B


        /// <summary>
        /// Each list holds the rows selected in one result category; a null list means that
        /// category was not chosen. The response always carries status, message and
        /// ErrorMessageFilePath.
        /// </summary>
        public ActionResult NotifyMail(int iCompId, int iMultiTag, string sellarGSTIN, string Month,
            List<GSTR2Report> PartialMatchedlist, List<GSTR2Report> Mismatchedlist, List<GSTR2Report> AvblInAClist, List<GSTR2Report> ProbableMatchedlist, List<GSTR2Report> NotAvblInAClist)
        {
            // blnResult stays false on every early return and becomes true only when at least one
            // mail is sent.
            Boolean blnResult = false;
            string strErrorMsg = string.Empty;
            int isuccess = 0;
            int issuccessCount = 0;

            G2BITC objG2B = new G2BITC();
            // The reconciliation data must have been stored in session by an earlier request;
            // without it nothing is sent and "Session expired." is returned.
            if (Session["G2BITCData"] != null)
            {
                objG2B = (G2BITC)Session["G2BITCData"];
            }
            else
            {
                return Json(new { status = blnResult, message = "Session expired.", ErrorMessageFilePath = "" });
            }

            // Only the case where all five lists are null is rejected here. Lists that are present
            // but empty pass, build no vendor entries and end with "Mail sending failed."
            if (PartialMatchedlist == null && Mismatchedlist == null && AvblInAClist == null && ProbableMatchedlist == null && NotAvblInAClist == null)
            {
                return Json(new { status = false, message = "Select atleast one action to notify.", ErrorMessageFilePath = "" });
            }
            else
            {

                List<string> strErrors = new List<string>();

                List<GSTR2BNotify> lstGSTR2BNotifyData = new List<GSTR2BNotify>();
                // Each category is passed to GetCustomerWiseData with its own code (1 to 5) and
                // its matching session data. Results are merged into lstGSTR2BNotifyData by the
                // pair sEmail and GSTIN: the first occurrence is copied into a new object and
                // later ones append their TabData. A vendor in both the partial-matched and
                // mismatched lists therefore gets one entry whose TabData lists partial rows
                // first, then mismatched rows, and whose sCustomer comes from the first category
                // seen.
                if (PartialMatchedlist != null && PartialMatchedlist.Count > 0)
                {
                    List<GSTR2BNotify> lstPartialMatchedNotifyData = GetCustomerWiseData(1, PartialMatchedlist, objG2B.PartialMatchedData);
                    foreach (GSTR2BNotify item in lstPartialMatchedNotifyData)
                    {
                        if (lstGSTR2BNotifyData.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).Count() <= 0)
                        {
                            GSTR2BNotify obNotify = new GSTR2BNotify();
                            obNotify.sCustomer = item.sCustomer;
                            obNotify.sEmail = item.sEmail;
                            obNotify.sGSTIN = item.sGSTIN;
                            obNotify.TabData = item.TabData;
                            lstGSTR2BNotifyData.Add(obNotify);
                        }
                        else
                        {
                            List<GSTR2BNotify> lstTempCustData = lstGSTR2BNotifyData.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).ToList();
                            lstTempCustData[0].TabData = lstTempCustData[0].TabData.Concat(item.TabData).ToList();
                        }
                    }
                }
                // Code 2, merged with the same email and GSTIN rule.
                if (Mismatchedlist != null && Mismatchedlist.Count > 0)
                {
                    List<GSTR2BNotify> lstMismatchedNotifyData = GetCustomerWiseData(2, Mismatchedlist, objG2B.MismatchedData);
                    foreach (GSTR2BNotify item in lstMismatchedNotifyData)
                    {
                        if (lstGSTR2BNotifyData.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).Count() <= 0)
                        {
                            GSTR2BNotify obNotify = new GSTR2BNotify();
                            obNotify.sCustomer = item.sCustomer;
                            obNotify.sEmail = item.sEmail;
                            obNotify.sGSTIN = item.sGSTIN;
                            obNotify.TabData = item.TabData;
                            lstGSTR2BNotifyData.Add(obNotify);
                        }
                        else
                        {
                            List<GSTR2BNotify> lstTempCustData = lstGSTR2BNotifyData.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).ToList();
                            lstTempCustData[0].TabData = lstTempCustData[0].TabData.Concat(item.TabData).ToList();
                        }
                    }
                }
                // Code 3, merged with the same email and GSTIN rule.
                if (AvblInAClist != null && AvblInAClist.Count > 0)
                {
                    List<GSTR2BNotify> lstAvblInAClistData = GetCustomerWiseData(3, AvblInAClist, objG2B.AvailableAcctsData);
                    foreach (GSTR2BNotify item in lstAvblInAClistData)
                    {
                        if (lstGSTR2BNotifyData.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).Count() <= 0)
                        {
                            GSTR2BNotify obNotify = new GSTR2BNotify();
                            obNotify.sCustomer = item.sCustomer;
                            obNotify.sEmail = item.sEmail;
                            obNotify.sGSTIN = item.sGSTIN;
                            obNotify.TabData = item.TabData;
                            lstGSTR2BNotifyData.Add(obNotify);
                        }
                        else
                        {
                            List<GSTR2BNotify> lstTempCustData = lstGSTR2BNotifyData.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).ToList();
                            lstTempCustData[0].TabData = lstTempCustData[0].TabData.Concat(item.TabData).ToList();
                        }
                    }
                }
                // Code 4, merged with the same email and GSTIN rule.
                if (ProbableMatchedlist != null && ProbableMatchedlist.Count > 0)
                {
                    List<GSTR2BNotify> lstProbableMatchedlistData = GetCustomerWiseData(4, ProbableMatchedlist, objG2B.ProbableMatchedData);
                    foreach (GSTR2BNotify item in lstProbableMatchedlistData)
                    {
                        if (lstGSTR2BNotifyData.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).Count() <= 0)
                        {
                            GSTR2BNotify obNotify = new GSTR2BNotify();
                            obNotify.sCustomer = item.sCustomer;
                            obNotify.sEmail = item.sEmail;
                            obNotify.sGSTIN = item.sGSTIN;
                            obNotify.TabData = item.TabData;
                            lstGSTR2BNotifyData.Add(obNotify);
                        }
                        else
                        {
                            List<GSTR2BNotify> lstTempCustData = lstGSTR2BNotifyData.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).ToList();
                            lstTempCustData[0].TabData = lstTempCustData[0].TabData.Concat(item.TabData).ToList();
                        }
                    }
                }
                // Code 5, merged with the same email and GSTIN rule; after this block every vendor
                // appears once.
                if (NotAvblInAClist != null && NotAvblInAClist.Count > 0)
                {
                    List<GSTR2BNotify> lstNotAvblInAClistData = GetCustomerWiseData(5, NotAvblInAClist, objG2B.NotAvailableAcctsData);
                    foreach (GSTR2BNotify item in lstNotAvblInAClistData)
                    {
                        if (lstGSTR2BNotifyData.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).Count() <= 0)
                        {
                            GSTR2BNotify obNotify = new GSTR2BNotify();
                            obNotify.sCustomer = item.sCustomer;
                            obNotify.sEmail = item.sEmail;
                            obNotify.sGSTIN = item.sGSTIN;
                            obNotify.TabData = item.TabData;
                            lstGSTR2BNotifyData.Add(obNotify);
                        }
                        else
                        {
                            List<GSTR2BNotify> lstTempCustData = lstGSTR2BNotifyData.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).ToList();
                            lstTempCustData[0].TabData = lstTempCustData[0].TabData.Concat(item.TabData).ToList();
                        }
                    }
                }

                // The company name for iMultiTag is needed for the mail; an empty name stops the
                // request before any SMTP check or send.
                string strCompName = new BLGSTR2B().GetGSTINCompanyName(iCompId, iMultiTag);
                if (string.IsNullOrWhiteSpace(strCompName))
                {
                    return Json(new { status = false, message = "Company Name is not defined in the respective Tag.", ErrorMessageFilePath = "" });
                }

                // When no company preferences load, the freshly constructed SMTPSettings are
                // checked in their place.
                SMTPSettings objSMTPSettings = new SMTPSettings();
                CompanyPreferences objCompanyPreferences = null;
                var settings = new Preference();
                objCompanyPreferences = settings.LoadPreference(Convert.ToInt32(iCompId));
                if (objCompanyPreferences != null)
                {
                    objSMTPSettings = objBLG2.LoadMailSettings(objCompanyPreferences);
                }
                string s_UserId = objSMTPSettings.FromUserName;
                string s_UserPw = objSMTPSettings.FromPassword;
                string MailServer = objSMTPSettings.SMTPAdress;
                int Port = objSMTPSettings.Port;
                // User name, password, server and a non-zero port are all required; if any one is
                // missing, no vendor is mailed.
                if (string.IsNullOrWhiteSpace(s_UserId) || string.IsNullOrWhiteSpace(s_UserPw) || string.IsNullOrWhiteSpace(MailServer) || Port == 0)
                {
                    return Json(new { status = false, message = "Mail Settings is not defined in Configure Transactions.", ErrorMessageFilePath = "" });
                }

                // Vendors are mailed one at a time; a vendor without an email address is recorded
                // as an error and skipped, and a failure for one vendor does not stop the others.
                foreach (GSTR2BNotify item in lstGSTR2BNotifyData)
                {
                    if (string.IsNullOrWhiteSpace(item.sEmail))
                    {
                        strErrors.Add("Mail cannot be sent as there is no Email address available for selected vendor : (" + item.sCustomer + ")." + Environment.NewLine);
                        continue;
                    }

                    string strErrorMessage = string.Empty;
                    // The business layer returns a status code and may fill strErrorMessage, which
                    // is reset for each vendor.
                    isuccess = new BLGSTR2B().SendingGSTR2BMailData(iCompId, item, strCompName, sellarGSTIN, Month, ref strErrorMessage);

                    // A result of -1 or 0 counts as a failure and its message, if any, is included
                    // in the error text; any other value counts as one success.
                    if ((isuccess == -1) || (isuccess == 0))
                    {
                        if (!string.IsNullOrWhiteSpace(strErrorMessage))
                            strErrors.Add("Mail cannot be sent as " + strErrorMessage + " for selected vendor : (" + item.sCustomer + ")." + Environment.NewLine);
                        else
                            strErrors.Add("Mail cannot be sent for selected vendor : (" + item.sCustomer + ")." + Environment.NewLine);
                        continue;
                    }
                    else
                    { issuccessCount++; }
                }

                string strFilePath = string.Empty;
                // Errors are joined in order, each already ending with a newline, into a file
                // named from the current time, such as EmailNotify followed by ddMMyyyyHHmmss and
                // .txt; the returned path goes to the client.
                if (strErrors.Count > 0)
                {
                    string strErrorMsges = string.Empty;
                    for (int i = 0; i < strErrors.Count; i++)
                    {
                        strErrorMsges += strErrors[i];
                    }

                    var filename = "EmailNotify" + System.DateTime.Now.ToString("ddMMyyyyHHmmss") + ".txt";
                    strFilePath = new BLGSTR2B().ShowErrorLog(filename, strErrorMsges);
                }

                // A single success is enough for status true and "Mail sent successfully.", so
                // partial failures show only through ErrorMessageFilePath.
                if (issuccessCount > 0)
                {
                    blnResult = true;
                    strErrorMsg = "Mail sent successfully.";
                    return Json(new { status = blnResult, message = strErrorMsg, ErrorMessageFilePath = strFilePath });
                }
                else
                {
                    strErrorMsg = "Mail sending failed.";
                    return Json(new { status = false, message = strErrorMsg, ErrorMessageFilePath = strFilePath });
                }
            }
        }
    }
}
