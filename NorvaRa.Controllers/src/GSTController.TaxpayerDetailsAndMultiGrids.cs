/*
 * Builds and posts the taxpayer company record used for GST e-way bill and e-invoice access, and
 * renders the HTML rows of the multi-entity credential grids for e-way bill, e-invoice and
 * returns. The two save methods fill a TaxPayer_Company_Details object, one from preference and
 * integration objects for a single entity and one from per-tag master data for multi-entity
 * companies, then post it through the EWayBill client. The grid builders share one pattern. Each
 * loads preferences into the shared objPref field, picks the tag master table, builds dropdown
 * options from it and appends one table row per online credential. GetMultiEntityGSTIN and
 * GenMultiEWBGrid return JSON for client-side row loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Focus.GSTN.API;
using Focus.GSTN.API.Models;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using DradeVel.UI;
using DradeVel.Help;
using DradeVel.IXVEBEX;
using IxlaBex.GST.BL;
using Newtonsoft.Json;
using Focus.Transactions.BL;
using Focus.Masters.BL;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using ClosedXML.Excel;
using Microsoft.SqlServer.Server;
using Focus.GSTN.API.Models.EWayBill;
using TelsaRix.Schema;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Builds the single-entity company record from the preference and integration forms and
        /// posts it only when the preference tag is -1 or less, the GSTIN is not blank and the CDID
        /// is positive. There is no try/catch, so failures from the CDID conversion or the post
        /// reach the caller.
        /// </summary>
        public void SaveTaxpayerdetails(GSTPreferences obj, GSTIntegration objintegration)
        {
            // Convert.ToBoolean returns false for a missing session value, so an absent key counts
            // as the full version when choosing how the CDID is fetched.
            bool bLyte_Version = Convert.ToBoolean(Session["bValreNix_Version"]);
            // The session value takes precedence and the business layer is queried only when the
            // session holds no CDID.
            var CDID1 = string.Empty;
            if (Session["CDID"] != null)
            {
                CDID1 = Session["CDID"].ToString();
            }
            else
            {
                CDID1 = objBLGen.GETFocus_CDID(bLyte_Version);
            }
            // A blank CDID becomes 0, which later blocks the post; a non-numeric value makes
            // Convert.ToInt64 throw instead.
            long iFocus_CDID = string.IsNullOrWhiteSpace(CDID1) ? 0 : Convert.ToInt64(CDID1);
            Focus.GSTN.API.Clients.EWayBill _eway = new Focus.GSTN.API.Clients.EWayBill();
            Focus.GSTN.API.Models.EWayBill.TaxPayer_Company_Details objcompany = new Focus.GSTN.API.Models.EWayBill.TaxPayer_Company_Details();
            objcompany.sCompanyName = obj.sCompanyName;
            objcompany.sCompanyCode = obj.sCompanyCode;
            objcompany.iFocus_CDID = iFocus_CDID;
            objcompany.sGSTINNo = obj.sGSTIN;
            objcompany.sPANNo = obj.sCompanyPAN;
            // Contact, address and user-name fields come from the integration form, while
            // identity, state, PIN and portal credentials come from the preferences form.
            objcompany.sGSTUserName = objintegration.sUserName;
            objcompany.sEWBUserName = obj.sEWBUserName;
            objcompany.sEWBPassword = obj.sEWBPassword;
            objcompany.sContactpersonName = objintegration.sContactPerson;
            objcompany.sMobile = objintegration.sMobileNo;
            objcompany.sPhoneNo = objintegration.sPhoneNo;
            objcompany.sAddress1 = objintegration.sAddress;
            objcompany.sAddress2 = objintegration.sAddress1;
            objcompany.sCity = objintegration.sCity;
            objcompany.sState = obj.sStateName;
            objcompany.sZipcode = obj.sPIN;
            objcompany.sEmail = objintegration.sEmail;
            // Registration, created and modified dates are each stamped from a separate
            // DateTime.Now call, all converted with Date.DateToInt.
            objcompany.iRegistrationDate = Date.DateToInt(DateTime.Now);
            objcompany.seInvoiceusername = obj.seInvoiceusername;
            objcompany.seInvoicePassword = obj.seInvoicePassword;
            // AppDomainAppId is null outside ASP.NET hosting, so that case gets the desktop
            // product label.
            if (HttpRuntime.AppDomainAppId != null)//For Desktop check
            {
                // This branch reads the static GSTDBCreation.bLyte_Version and not the session
                // flag read above, so the two can disagree.
                if (!GSTDBCreation.bLyte_Version)
                {
                    objcompany.sProductType = "Focus9Web - (" + obj.sPatchVersion + ")";
                }
                else
                {
                    objcompany.sProductType = "ValreNix - (" + obj.sPatchVersion + ")";
                    // In the lyte branch the mobile number from the integration form is replaced
                    // with the one returned by GETMobileNo.
                    objcompany.sMobile = objBLGen.GETMobileNo();
                }
            }
            else
                objcompany.sProductType = "Focus9 - (" + obj.sPatchVersion + ")";
            // Online API access and GSP id 1 are fixed on every record this method builds.
            objcompany.bOnlineAPIaccess = true;
            objcompany.iGSPId = 1;
            objcompany.iCreatedDate = Date.DateToInt(DateTime.Now);
            objcompany.iModifiedDate = Date.DateToInt(DateTime.Now);
            #region Multiple GSTIN
            // Multi-entity companies (iTag above -1) are skipped here; their records are posted
            // per tag by SaveTaxpayerdetailsMultiEntity.
            if (obj.iTag <= -1) // TaxPayer (single entity)
            {
                objcompany.bMultientity = false;
                if (!string.IsNullOrWhiteSpace(objcompany.sGSTINNo) && objcompany.iFocus_CDID > 0)
                {
                    string taxpayersURL = GSTNConstants.Post_TaxpayerCompanyDetailsURL;

                    // The response is not inspected, so a rejected post is silent unless the
                    // client throws.
                    var result = _eway.Post_CompanyDetails(taxpayersURL, objcompany);//Save to Database                   
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds the company record for one multi-entity tag master. The caller supplies the CDID,
        /// company code, GST user name and entry-level EWB and e-invoice credentials, and the
        /// remaining identity fields are read from the tag master. Errors are logged and rethrown.
        /// </summary>
        public void SaveTaxpayerdetailsMultiEntity(int iCompId,int foptMultiEntity,string sPatchVersion,long iFocusCDID,string sCompanyCode,int iTagMasterId, string sEntryEWBUsername, string sEntryEWBPassword,string sEntryEInvUsername,string sEntryEInvPassword,string sGSTUserName)
        {
            try
            {
                var sCompanyStatus = string.Empty; //NOT USED 
                var sTagGSTTypeofTaxpayer = string.Empty; //NOT USED
                var sGSTINNo = string.Empty;
                var sStateId = string.Empty;
                var sStateName = string.Empty;
                var sCity = string.Empty;
                var sPANNo = string.Empty;
                var sCompanyName = string.Empty;
                var sAddress1 = string.Empty;
                var sContactPerson = string.Empty;
                var sMobileNo = string.Empty;
                var sTagGSTINIsGroup = string.Empty; //NOT USED
                var sTagGSTNIsLive = string.Empty; //NOT USED
                var sPhoneNo = string.Empty;
                var sPinCode = string.Empty;
                var sEmailId = string.Empty;

                #region Company Details
                // objBlDateTime and objBLPreferences are created but not referenced later in this
                // method.
                DradeVel.BL.BL_DateTime objBlDateTime = new DradeVel.BL.BL_DateTime();
                DradeVel.BL.BLPreferences objBLPreferences = new DradeVel.BL.BLPreferences();
                Focus.GSTN.API.Clients.EWayBill _eway = new Focus.GSTN.API.Clients.EWayBill();
                Focus.GSTN.API.Models.EWayBill.TaxPayer_Company_Details objcompany = new Focus.GSTN.API.Models.EWayBill.TaxPayer_Company_Details();

                objcompany.iFocus_CDID = iFocusCDID;
                objcompany.sCompanyCode = sCompanyCode;
                // The tag-specific fields, including the GSTIN, are filled only for a positive
                // iTagMasterId. The post at the end needs a non-blank GSTIN, so a zero id does not
                // lead to a post through this path.
                if (iTagMasterId > 0)
                {
                    // Fills the local strings by ref from the tag master row of the given company
                    // and multi-entity option. The order of the ref arguments must match the
                    // business-layer signature.
                    objBLGen.GetMultiEnityTagDetailsAPI(iCompId, foptMultiEntity, iTagMasterId, ref sTagGSTTypeofTaxpayer, ref sGSTINNo, ref sStateId, ref sCity,
                                               ref sPANNo, ref sCompanyName, ref sAddress1, ref sContactPerson, ref sMobileNo,
                                              ref sPhoneNo, ref sPinCode, ref sEmailId, ref sTagGSTINIsGroup, ref sTagGSTNIsLive, ref sCompanyStatus);

                    objcompany.sCompanyName = sCompanyName;// Master table JSON created for GSTIN combination
                    objcompany.sGSTINNo = sGSTINNo;
                    objcompany.sGSTUserName = sGSTUserName;
                    objcompany.sContactpersonName = sContactPerson;
                    objcompany.sAddress1 = sAddress1;
                    // Only one address line is supplied by the tag master, so the second line is
                    // always cleared.
                    objcompany.sAddress2 = "";
                    objcompany.sCity = sCity;

                    // The tag stores a state master id, so the name is looked up. An empty id
                    // leaves the state blank, and a non-numeric id makes Convert.ToInt32 throw,
                    // which the catch below logs.
                    if (sStateId != "")
                    {
                        sStateName = objBLGen.GetStatenameFromMasterID(Convert.ToInt32(sStateId));
                    }
                    objcompany.sState = sStateName;

                    objcompany.sPANNo = sPANNo;
                    objcompany.sMobile = sMobileNo;
                    objcompany.sPhoneNo = sPhoneNo;
                    objcompany.sZipcode = sPinCode;
                    objcompany.sEmail = sEmailId;
                    objcompany.sEWBUserName = sEntryEWBUsername;
                    objcompany.sEWBPassword = sEntryEWBPassword;
                    objcompany.seInvoiceusername = sEntryEInvUsername;
                    objcompany.seInvoicePassword = sEntryEInvPassword;
                    // bMultientity is set true only inside this block; for a non-positive tag id
                    // the flag is left at whatever the new object holds.
                    objcompany.bMultientity = true;
                }
                #endregion
                objcompany.iRegistrationDate = Date.DateToInt(DateTime.Now);
                objcompany.bOnlineAPIaccess = true;
                objcompany.iGSPId = 1;
                objcompany.iCreatedDate = Date.DateToInt(DateTime.Now);
                objcompany.iModifiedDate = Date.DateToInt(DateTime.Now);
                // Same product labelling as the single-entity save. In the lyte branch the mobile
                // read from the tag is again replaced by GETMobileNo.
                if (HttpRuntime.AppDomainAppId != null)//For Desktop check
                {
                    if (!GSTDBCreation.bLyte_Version)
                    {
                        objcompany.sProductType = "Focus9Web - (" + sPatchVersion + ")";
                    }
                    else
                    {
                        objcompany.sProductType = "ValreNix - (" + sPatchVersion + ")";
                        objcompany.sMobile = objBLGen.GETMobileNo();
                    }
                }
                else
                    objcompany.sProductType = "Focus9 - (" + sPatchVersion + ")";
                // Posts only when a GSTIN was resolved and the CDID is positive; otherwise the
                // method returns without contacting the service.
                if (!string.IsNullOrWhiteSpace(objcompany.sGSTINNo) && objcompany.iFocus_CDID > 0)
                {
                    string taxpayersURL = GSTNConstants.Post_TaxpayerCompanyDetailsURL;

                    var result = _eway.Post_CompanyDetails(taxpayersURL, objcompany);//Save to Database
                    
                }
                
            }
            catch (Exception ex)
            {
                // Logs the message with a timestamp, then the bare throw rethrows the same
                // exception with its stack trace intact.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] SaveTaxpayerdetailsMultiEntity : " + ex.Message.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns the HTML rows for the multi-entity e-way bill credential grid. Each element of
        /// lstEWBOnline yields a row with a delete cell, a tag dropdown, GSTIN, user name, password
        /// and an optional status cell. When no rows are produced, one fresh row from
        /// GenMultiEWBGridRow with index 0 is returned.
        /// </summary>
        public string GetMultiEWBGrid(int iCompanyId, List<GSTEWayBill> lstEWBOnline)
        {
            string strRow = "";
            string sTableName = string.Empty;
            string sMstName = string.Empty;
            // Preferences are read for the company's current year id, and the result is kept in
            // the shared objPref field.
            int iYearID = FConvert.GetYearId(iCompanyId);
            MultiEntity model = new MultiEntity();

                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearID, ref strError);
                // Tag options are loaded only when a CDID exists and a multi-entity tag is
                // configured; otherwise the dropdown gets a single blank option with id 0.
                if (objPref.iCDId > 0 && objPref.iTag > 0)
                {
                    var lst = objBLPreferences.GetViewTagsData(iCompanyId, objPref.iTag, ref strError);                    
                    if (objPref.iTag > 0)
                        ViewBag.Multientity = "Show";
                    if (lst != null)
                    {
                        if (lst.Count() > 0)
                        {
                            // Only the first tag-view entry is used; its table name selects the
                            // master whose rows fill the dropdown.
                            sTableName = lst[0].TableName;
                            sMstName = lst[0].MasterName;
                        }
                    }
                    // With an empty or null tag list, sTableName stays empty and is still passed
                    // to GetMultiEntityData.
                    model = objBlWGen.GetMultiEntityData(iCompanyId, sTableName);
                }
                else
                {
                    model.MultiEntityData = new List<MultiEntity>();
                    model.MultiEntityData.Add(new MultiEntity { iMasterId = 0, sName = "" });
                }
            // Saved per-tag EWB credentials decide which rows get a delete icon.
            List<GSTEWayBill> objewaybillCRedentials = objBLPreferences.GetMETagEWBMastersData(iCompanyId, ref strError);
            if (lstEWBOnline != null)
            {
                for (int i = 0; i < lstEWBOnline.Count(); i++)
                {                  
                    strRow = strRow + "<tr>";

                    if (objewaybillCRedentials != null && objewaybillCRedentials.Count > 0)
                    {
                        // The delete link appears only when a saved credential has the same tag
                        // master id as this row, and EWBCRDelete receives that id. Example: saved
                        // tags 5 and 8 with online rows for tags 5 and 9 put the icon on the first
                        // row only.
                        if (objewaybillCRedentials.Any(x => x.iTagMasterId == lstEWBOnline[i].iTagMasterId)) // showing delete icon
                        {
                            strRow = strRow + "<td style='padding:0px;'><a href='#' title='Delete Credentials' class='InvCRdelete' id='' value='" + lstEWBOnline[i].iTagMasterId + "' onclick = \"EWBCRDelete(" + lstEWBOnline[i].iTagMasterId + ")\"><span class='glyphicon glyphicon-trash'></span></a></td>";
                        }
                        else
                        {
                            strRow = strRow + "<td style='padding:0px;'></td>";
                        }
                    }
                    else
                    {
                        strRow = strRow + "<td style='padding:0px;'></td>";
                    }

                    strRow = strRow + "<td style=\"padding:0px;\">";
                    // Element ids get the loop index as a suffix (ddlMasterTag0, ddlMasterTag1,
                    // …), so rows can be told apart client-side; onchange calls loadewbgstinbyid.
                    strRow = strRow + "<select style = \"border-radius:0px; height:25px; border:1px solid #fff;\" class=\"form-control gdropdown grequired clMasterTag\" id=ddlMasterTag" + i + "  onchange = \"loadewbgstinbyid(this)\">";
                    foreach (var lstmodel in model.MultiEntityData)
                    {
                        // The option whose master id equals the row's tag id is marked selected.
                        // In the fallback list a row with tag 0 selects the blank option.
                        if(lstEWBOnline[i].iTagMasterId == lstmodel.iMasterId)
                            strRow = strRow + "<option value =" + lstmodel.iMasterId + " selected =\"selected\"> " + HttpUtility.HtmlEncode(lstmodel.sName) + " </option >";
                        else
                            strRow = strRow + "<option value=" + lstmodel.iMasterId + ">" + HttpUtility.HtmlEncode(lstmodel.sName) + "</option>";
                    }
                    strRow = strRow + "</select>";
                    strRow = strRow + "</td>";

                    // GSTIN, user name and password are HTML-encoded into single-quoted value
                    // attributes.
                    strRow = strRow + "<td style=\"padding:0px;\"><input style=\"border-radius:0px; height:25px;\" id=txtewbGSTIN" + i + " type=\"text\" class=\"form-control input-sm gtextbox grequired clewbgstin\" value='" + HttpUtility.HtmlEncode(lstEWBOnline[i].sGSTIN) + "'></td>";
                    strRow = strRow + "<td style=\"padding:0px;\"><input style=\"border-radius:0px; height:25px;\" id=txtewbUN" + i + " type=\"text\" class=\"form-control input-sm gtextbox grequired clewbUn\" value='" + HttpUtility.HtmlEncode(lstEWBOnline[i].UserName) + "'></td>";
                    strRow = strRow + "<td style=\"padding:0px;\"><input style=\"borde-radius:0px; height:25px;\" id= txtewbpwd" + i + " type=\"password\" class=\"form-control input-sm gtextbox grequired clewbpwd\" value='" + HttpUtility.HtmlEncode(lstEWBOnline[i].Password) + "' onfocusin = \"focusinaddMultiewbrow(this)\"></td>";
                    // The status cell is added only when a status text exists, so rows can differ
                    // in cell count.
                    if (!string.IsNullOrWhiteSpace(lstEWBOnline[i].sEnableStatus))
                    {
                        strRow = strRow + "<td style='text-align:center'>" + lstEWBOnline[i].sEnableStatus + "</td>";
                    }


                    strRow = strRow + "</tr>";
                }
            }

            // strRow is empty only when lstEWBOnline is null or has no elements, since every loop
            // pass appends at least the row tags.
            if (string.IsNullOrWhiteSpace(strRow))
            {
                strRow = GenMultiEWBGridRow(iCompanyId, 0);
            }
            return strRow;
        }

        /// <summary>
        /// Builds the e-invoice credential grid the same way as the e-way bill grid. Ids carry the
        /// EINV prefix and the selects call loadgstinbyid. The status cell carries an encoded title
        /// tooltip, and the empty fallback comes from GenMultiEINVGridRow.
        /// </summary>
        public string GetMultiEINVGrid(int iCompanyId, List<GSTEInvoice> lstEINVOnline)
        {
            string strRow = "";
            string sTableName = string.Empty;
            string sMstName = string.Empty;
            MultiEntity model = new MultiEntity();
            int iYearID = FConvert.GetYearId(iCompanyId);
                // Overwrites the shared objPref with the current year's preferences for this
                // company.
                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearID, ref strError);
                if (objPref.iCDId > 0 && objPref.iTag > 0)
                {
                    // The first tag-view entry names the master table for the dropdown. With no
                    // entries the table name stays empty.
                    List<TagDetails> lst = objBLPreferences.GetViewTagsData(iCompanyId, objPref.iTag, ref strError);
                    
                    if (objPref.iTag > 0)
                        ViewBag.Multientity = "Show";
                    if (lst != null)
                    {
                        if (lst.Count() > 0)
                        {
                            sTableName = lst[0].TableName;
                            sMstName = lst[0].MasterName;
                        }
                    }
                    model = objBlWGen.GetMultiEntityData(iCompanyId, sTableName);
                }
                else
                {
                    // Without a multi-entity setup the dropdown offers one blank option with
                    // master id 0.
                    model.MultiEntityData = new List<MultiEntity>();
                    model.MultiEntityData.Add(new MultiEntity { iMasterId = 0, sName = "" });
                }
            // Saved e-invoice credentials per tag decide which rows show the delete icon.
            List<GSTEInvoice> objeinvoiceCRedentials = objBLPreferences.GetMETagEInvMastersData(iCompanyId, ref strError);
            if (lstEINVOnline != null)
            {
                for (int i = 0; i < lstEINVOnline.Count(); i++)
                {
                    strRow = strRow + "<tr>";
                    if (objeinvoiceCRedentials != null && objeinvoiceCRedentials.Count > 0)
                    {
                        // The icon appears only when the row's tag master id matches a saved
                        // credential, and EInvCRDelete is passed that id.
                        if (objeinvoiceCRedentials.Any(x => x.iTagMasterId == lstEINVOnline[i].iTagMasterId)) // showing delete icon
                        {
                            strRow = strRow + "<td style='padding:0px;'><a href='#' title='Delete Credentials' class='InvCRdelete' id='' value='" + lstEINVOnline[i].iTagMasterId + "' onclick = \"EInvCRDelete(" + lstEINVOnline[i].iTagMasterId + ")\"><span class='glyphicon glyphicon-trash'></span></a></td>";
                        }
                        else
                        {
                            strRow = strRow + "<td style='padding:0px;'></td>";
                        }
                    }
                    else
                    {
                        strRow = strRow + "<td style='padding:0px;'></td>";
                    }

                    strRow = strRow + "<td style=\"padding:0px;width:25%;\">";
                    // Each select id is suffixed with the row index, e.g. ddlEINVMasterTag2 for
                    // the third row.
                    strRow = strRow + "<select style = \"border-radius:0px; height:25px; border:1px solid #fff;\" class=\"form-control gdropdown grequired clEINVMasterTag\" id=ddlEINVMasterTag" + i + " onchange = \"loadgstinbyid(this)\">";

                    foreach (var lstmodel in model.MultiEntityData)
                    {
                        if (lstEINVOnline[i].iTagMasterId == lstmodel.iMasterId)
                            strRow = strRow + "<option value =" + lstmodel.iMasterId + " selected =\"selected\"> " + HttpUtility.HtmlEncode(lstmodel.sName) + " </option >";
                        else
                            strRow = strRow + "<option value=" + lstmodel.iMasterId + ">" + HttpUtility.HtmlEncode(lstmodel.sName) + "</option>";
                    }
                    strRow = strRow + "</select>";
                    strRow = strRow + "</td>";
                    strRow = strRow + "<td style=\"padding:0px;width:25%;\"><input style=\"border-radius:0px; height:25px;\" id=txtEINVGSTIN" + i + " type=\"text\" class=\"form-control input-sm gtextbox grequired cleinvgstin\" value='" + HttpUtility.HtmlEncode(lstEINVOnline[i].sGSTIN) + "'></td>";
                    strRow = strRow + "<td style=\"padding:0px;width:25%;\"><input style=\"border-radius:0px; height:25px;\" id=txtEINVUn" + i + " type=\"text\" class=\"form-control input-sm gtextbox grequired cleinvUn\" value='" + HttpUtility.HtmlEncode(lstEINVOnline[i].sUserName) + "'></td>";
                    // The password is encoded into the value attribute. Focusing the field calls
                    // focusinaddMultieinvrow.
                    strRow = strRow + "<td style=\"padding:0px;width:25%;\"><input style=\"borde-radius:0px; height:25px;\" id= txtEINVpwd" + i + " type=\"password\" class=\"form-control input-sm gtextbox grequired cleinvpwd\" value='" + HttpUtility.HtmlEncode(lstEINVOnline[i].sPassword) + "' onfocusin = \"focusinaddMultieinvrow(this)\"></td>";
                    if (!string.IsNullOrWhiteSpace(lstEINVOnline[i].sEnableStatus))
                    {
                        // The title is HTML-encoded here but the status text is inserted as it is.
                        strRow = strRow + "<td style='text-align:center' title='"+ HttpUtility.HtmlEncode(lstEINVOnline[i].sTitle)+ "'>"+ lstEINVOnline[i].sEnableStatus + "</td>";
                    }


                    strRow = strRow + "</tr>";
                }
            }
            // Reached only when lstEINVOnline is null or empty; a single fresh row with index 0 is
            // returned.
            if (string.IsNullOrWhiteSpace(strRow))
            {
                strRow = GenMultiEINVGridRow(iCompanyId, 0);
            }
            return strRow;
        }

        /// <summary>
        /// Builds the returns credential grid. Unlike the other two grids, the GSTIN input is
        /// read-only, every row shows a fixed Matched label and a Validate button, and a row from
        /// GenMultiRETGridRow is always appended after the existing rows.
        /// </summary>
        public string GetMultiReturnsGrid(int iCompanyId, List<ReturnsCredentials> lstRETOnline)
        {
            string strRow = "";
            string sTableName = string.Empty;
            string sMstName = string.Empty;
            MultiEntity model = new MultiEntity();
            int iYearID = FConvert.GetYearId(iCompanyId);
                // objPref must be loaded here before the credentials call below, which reads
                // objPref.iTag.
                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearID, ref strError);
                if (objPref.iCDId > 0 && objPref.iTag > 0)
                {
                    List<TagDetails> lst = objBLPreferences.GetViewTagsData(iCompanyId, objPref.iTag, ref strError);
                    
                    if (objPref.iTag > 0)
                        ViewBag.Multientity = "Show";
                    if (lst != null)
                    {
                        if (lst.Count() > 0)
                        {
                            sTableName = lst[0].TableName;
                            sMstName = lst[0].MasterName;
                        }
                    }
                    model = objBlWGen.GetMultiEntityData(iCompanyId, sTableName);
                }
                else
                {
                    // Without multi-entity configuration the dropdown holds only a blank option
                    // with id 0.
                    model.MultiEntityData = new List<MultiEntity>();
                    model.MultiEntityData.Add(new MultiEntity { iMasterId = 0, sName = "" });
                }
            // Saved returns credentials are fetched for the configured tag and drive the delete
            // icon.
            List<ReturnsCredentials> objeinvoiceCRedentials = objBLPreferences.GetReturnsCredentials(iCompanyId, objPref.iTag, ref strError);
            // j counts rendered rows, starting from zero.
            int j = 0;
            if (lstRETOnline != null)
            {
                for (int i = 0; i < lstRETOnline.Count(); i++)
                {
                    j = j + 1;
                    strRow = strRow + "<tr>";
                    if (objeinvoiceCRedentials != null && objeinvoiceCRedentials.Count > 0)
                    {
                        // The delete link is shown when a saved returns credential shares this
                        // row's tag master id, and RETCRDelete is passed that id.
                        if (objeinvoiceCRedentials.Any(x => x.iTagMasterId == lstRETOnline[i].iTagMasterId)) // showing delete icon
                        {
                            strRow = strRow + "<td style='padding:0px;'><a href='#' title='Delete Credentials' class='RETCRdelete' id='' value='" + lstRETOnline[i].iTagMasterId + "' onclick = \"RETCRDelete(" + lstRETOnline[i].iTagMasterId + ")\"><span class='glyphicon glyphicon-trash'></span></a></td>";
                        }
                        else
                        {
                            strRow = strRow + "<td style='padding:0px;'></td>";
                        }
                    }
                    else
                    {
                        strRow = strRow + "<td style='padding:0px;'></td>";
                    }
                    strRow = strRow + "<td style=\"padding:0px;width:25%;\">";
                    // This select has no onchange handler, unlike the EWB and e-invoice grids.
                    strRow = strRow + "<select style = \"border-radius:0px; height:25px; border:1px solid #fff;\" class=\"form-control gdropdown grequired clRETMasterTag\" id=ddlRETMasterTag" + i + " >";
                    foreach (var lstmodel in model.MultiEntityData)
                    {
                        if (lstRETOnline[i].iTagMasterId == lstmodel.iMasterId)
                            strRow = strRow + "<option value =" + lstmodel.iMasterId + " selected =\"selected\"> " + HttpUtility.HtmlEncode(lstmodel.sName) + " </option >";
                        else
                            strRow = strRow + "<option value=" + lstmodel.iMasterId + ">" + HttpUtility.HtmlEncode(lstmodel.sName) + "</option>";
                    }
                    strRow = strRow + "</select>";
                    strRow = strRow + "</td>";
                    // The GSTIN input is rendered read-only, so it is not edited in this grid.
                    strRow = strRow + "<td style=\"padding:0px;width:25%;\"><input readonly style=\"border-radius:0px; height:25px;\" id=txtRETGSTIN" + i + " type=\"text\" class=\"form-control input-sm gtextbox grequired clretgstin\" value='" + HttpUtility.HtmlEncode(lstRETOnline[i].sGSTIN) + "'></td>";
                    strRow = strRow + "<td style=\"padding:0px;width:25%;\"><input style=\"border-radius:0px; height:25px;\" id=txtRETUn" + i + " type=\"text\" class=\"form-control input-sm gtextbox grequired clretUn\" value='" + HttpUtility.HtmlEncode(lstRETOnline[i].sGSTUserName) + "'></td>";
                    // Each row's status label shows Matched, whatever the stored data holds.
                    strRow = strRow + "<td style='text-align:center'><label id='lblRETStatus" + i + "' class='control-label glabel' style='padding: 0; margin: 0;'>Matched</label></td>";
                    // Row-indexed Validate buttons, e.g. btn_RETValidate0; the title text says an
                    // OTP will be sent.
                    strRow = strRow + "<td style=\"padding: 0px; \"><button type='button' id= btn_RETValidate" + i + " title='An OTP will be sent to validate it.' class='clsbtnretvalidate' >Validate</button></td>";
                    strRow = strRow + "</tr>";
                }

            }
            // After the loop j equals the row count, so three online rows give j = 3, one past the
            // last id suffix used (2). A null or empty list gives j = 0 and only the generated
            // row.
            strRow = strRow + GenMultiRETGridRow(iCompanyId, j);
            return strRow;
        }

        /// <summary>
        /// Returns JSON with the GSTIN and taxpayer-type code for one tag master. Both stay at
        /// their empty and zero defaults when the company has no CDID or multi-entity tag.
        /// </summary>
        public ActionResult GetMultiEntityGSTIN(int iCompanyId,int iTagMasterId)
        {
            string sGSTIN = "";
            int iTypeofTaxpayer = 0;
            int iYearID = FConvert.GetYearId(iCompanyId);
            objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearID, ref strError);
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                int iTag = objPref.iTag;

                bool bIsGroup = false;
                decimal dAggregateTurnOverLFY = 0;
                decimal dAggregateTurnOverAprJun = 0;
                // strError is cleared so only errors from the two lookups below remain in it.
                strError = string.Empty;
                
                // The GSTIN comes from the group lookup. The group flag and turnover values it
                // fills by ref are not returned.
                sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, iTag, iTagMasterId, ref bIsGroup,ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strError);

                string iTypeofTaxpayerValue = string.Empty;
                // The turnover values filled by the previous call are passed by ref into this
                // lookup, which can update them again. Only the integer taxpayer type goes into
                // the response.
                iTypeofTaxpayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(iCompanyId, iTag, iTagMasterId, ref iTypeofTaxpayerValue, ref strError,ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun);
             }
            return Json(new { sGSTIN = sGSTIN, iTypeOfTaxPayers = iTypeofTaxpayer });
        }

        /// <summary>
        /// JSON wrapper around GenMultiEWBGridRow for adding a row client-side. The index defaults
        /// to 0, and bResult is always true because no failure is checked.
        /// </summary>
        public ActionResult GenMultiEWBGrid(int iCompanyId, int i=0)
        {
            string strRow = "";
            strRow = GenMultiEWBGridRow(iCompanyId, i);
            return Json(new { bResult = true, sGrid = strRow });
        }
    }
}
