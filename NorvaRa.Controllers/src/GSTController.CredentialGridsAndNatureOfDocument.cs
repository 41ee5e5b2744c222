/*
 * Builds the per-entity credential grids of the GST settings page and answers two dropdown lookups
 * for voucher mapping. Three row builders emit an HTML table row whose first dropdown lists the
 * masters of the company's multi-entity tag, found through the preferences stored in the shared
 * objPref field. The grid actions and delete actions return such rows as JSON, and each delete
 * rebuilds the full grid after removing one entity's credentials. Business layer errors come back
 * through the shared strError field, which the delete actions copy into their message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using System.Security.Cryptography;
using System.Web.SessionState;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using FControls;             // Namespace for FControls
using Newtonsoft.Json;

using DradeVel.UI;
using IxlaBex.GST.BL;

using Newtonsoft.Json.Linq;
using DradeVel.IXVEBEX;
using System.Net.NetworkInformation;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Returns one blank e-way bill credential row: a master dropdown, then GSTIN, user name
        /// and password inputs. Every element id ends in i, so i = 2 gives ddlMasterTag2,
        /// txtewbGSTIN2, txtewbUN2 and txtewbpwd2, which keeps rows apart on the page. Changing the
        /// dropdown calls the page function loadewbgstinbyid, and focusing the password box calls
        /// focusinaddMultiewbrow.
        /// </summary>
        public string GenMultiEWBGridRow(int iCompanyId, int i = 0)
        {
            string retHtml = "";
            string sMasterTable = string.Empty;
            string sMasterName = string.Empty;
            MultiEntity objmulti = new MultiEntity();
            // Overwrites the controller-wide objPref for the year given by GetiYearID; later code
            // in the same request sees this value.
            objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, GetiYearID.iYearID, ref strError);

            // Masters are listed only when both iCDId and iTag are positive; otherwise the
            // dropdown gets a single option with value 0 and empty text.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                int yearid = GetiYearID.iYearID;
                List<TagDetails> objTagDetails = objBLPreferences.GetViewTagsData(iCompanyId, objPref.iTag, ref strError);
                if (objPref.iTag > 0)
                {
                    ViewBag.Multientity = "Show";
                }
                if (objTagDetails != null)
                {
                    if (objTagDetails.Count() > 0)
                    {
                        // Only the first tag detail row is used. With none, sMasterTable stays
                        // empty and is still passed to GetMultiEntityData.
                        sMasterTable = objTagDetails[0].TableName;
                        sMasterName = objTagDetails[0].MasterName;
                    }
                }
                objmulti = objBlWGen.GetMultiEntityData(iCompanyId, sMasterTable);
            }
            else
            {
                objmulti.MultiEntityData = new List<MultiEntity>();
                objmulti.MultiEntityData.Add(new MultiEntity
                {
                    iMasterId = 0,
                    sName = ""
                });
            }

            retHtml += "<tr>";
            retHtml += "<td style=\"padding:0px;\">";        
            retHtml += "<td style=\"padding:0px;width:25%;\">";
            retHtml += "<select style = \"border-radius:0px; height:25px; border:1px solid #fff;\" class=\"form-control gdropdown grequired clMasterTag\" id=ddlMasterTag" + i + " onchange = \"loadewbgstinbyid(this)\">";
            foreach (MultiEntity dr in objmulti.MultiEntityData)
            {
                // Names are HTML-encoded. Master ids are integers and are written into the value
                // attribute without quotes.
                retHtml += "<option value=" + dr.iMasterId + ">" + HttpUtility.HtmlEncode(dr.sName) + "</option>";
            }
            retHtml += "</select>";
            retHtml += "</td>";
            retHtml += "<td style=\"padding:0px;width:25%;\"><input style=\"border-radius:0px; height:25px;\" id=txtewbGSTIN" + i + " type=\"text\" class=\"form-control input-sm gtextbox clewbgstin\" value=\"\"></td>";
            retHtml += "<td style=\"padding:0px;width:25%;\"><input style=\"border-radius:0px; height:25px;\" id=txtewbUN" + i + " type=\"text\" class=\"form-control input-sm gtextbox clewbUn\" value=\"\"></td>";
            retHtml += "<td style=\"padding:0px;width:25%;\"><input style=\"borde-radius:0px; height:25px;\" id= txtewbpwd" + i + " type=\"password\" class=\"form-control input-sm gtextbox clewbpwd\" value='' onfocusin = \"focusinaddMultiewbrow(this)\"></td>";
            retHtml += "</tr>";
            return retHtml;
        }

        /// <summary>
        /// Builds the same row as the e-way bill builder, with EINV ids and classes, an empty
        /// leading cell, and loadgstinbyid and focusinaddMultieinvrow as the page hooks.
        /// </summary>
        public string GenMultiEINVGridRow(int iCompanyId, int i = 0)
        {
            string retHtml = "";
            string sMasterTable = string.Empty;
            string sMasterName = string.Empty;
            MultiEntity objmulti = new MultiEntity();
            objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, GetiYearID.iYearID, ref strError);

            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                int yearid = GetiYearID.iYearID;
                List<TagDetails> objTagDetails = objBLPreferences.GetViewTagsData(iCompanyId, objPref.iTag, ref strError);
                if (objPref.iTag > 0)
                {
                    ViewBag.Multientity = "Show";
                }
                if (objTagDetails != null)
                {
                    if (objTagDetails.Count() > 0)
                    {
                        sMasterTable = objTagDetails[0].TableName;
                        sMasterName = objTagDetails[0].MasterName;
                    }
                }
                objmulti = objBlWGen.GetMultiEntityData(iCompanyId, sMasterTable);
            }
            else
            {
                objmulti.MultiEntityData = new List<MultiEntity>();
                objmulti.MultiEntityData.Add(new MultiEntity
                {
                    iMasterId = 0,
                    sName = ""
                });
            }

            retHtml += "<tr>";
            retHtml += "<td style='padding:0px;'></td>";
            retHtml += "<td style=\"padding:0px;width:25%;\">";
            retHtml += "<select style = \"border-radius:0px; height:25px; border:1px solid #fff;\" class=\"form-control gdropdown grequired clEINVMasterTag\" id=ddlEINVMasterTag" + i + " onchange = \"loadgstinbyid(this)\">";
            foreach (MultiEntity dr in objmulti.MultiEntityData)
            {
                retHtml += "<option value=" + dr.iMasterId + ">" + HttpUtility.HtmlEncode(dr.sName) + "</option>";
            }
            retHtml += "</select>";
            retHtml += "</td>";
            retHtml += "<td style=\"padding:0px;width:25%;\"><input style=\"border-radius:0px; height:25px;\" id=txtEINVGSTIN" + i + " type=\"text\" class=\"form-control input-sm gtextbox cleinvgstin\" value=\"\"></td>";
            retHtml += "<td style=\"padding:0px;width:25%;\"><input style=\"border-radius:0px; height:25px;\" id=txtEINVUn" + i + " type=\"text\" class=\"form-control input-sm gtextbox cleinvUn\" value=\"\"></td>";
            retHtml += "<td style=\"padding:0px;width:25%;\"><input style=\"borde-radius:0px; height:25px;\" id= txtEINVpwd" + i + " type=\"password\" class=\"form-control input-sm gtextbox cleinvpwd\" value='' onfocusin = \"focusinaddMultieinvrow(this)\"></td>";
            retHtml += "</tr>";
            return retHtml;
        }

        /// <summary>
        /// Wraps a single blank e-invoice row in JSON with status true, so the page can append it
        /// as a new row with index i.
        /// </summary>
        public ActionResult GenMultiEINVGrid(int iCompanyId, int i = 0)
        {
            string retHtml = "";            
            retHtml = GenMultiEINVGridRow(iCompanyId, i);
            return Json(new
            {
                status = true,
                table = retHtml
            });
        }

        /// <summary>
        /// Removes the e-invoice credentials of one tag master, then rebuilds the whole grid from
        /// the entries that remain.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteEInvCredentials(int iCompanyId, int iTagMasterId)
        {
            bool success = false;
            string message = string.Empty;
            string tablehtml = string.Empty;
            int iResult = objBLPreferences.DeleteEInvoiceCredentials(iCompanyId, iTagMasterId, ref strError);
            // Any result of 0 or more counts as success.
            if (iResult > -1)
            {
                success = true;
                message = "Deleted successfully.";
                List<GSTEInvoice> list = objBLPreferences.GetMETagEInvMastersData(iCompanyId, ref strError);
                tablehtml = GetMultiEINVGrid(iCompanyId, list);
                // When no credentials remain, a blank row with index 0 is returned, so the grid
                // still offers an input row.
                if (string.IsNullOrWhiteSpace(tablehtml))
                {
                    tablehtml = GenMultiEINVGridRow(iCompanyId);
                }
            }
            else
            {
                message = strError;
            }
            return Json(new
            {
                status = success,
                message = message,
                table = tablehtml
            });
        }

        /// <summary>
        /// Resets the company's e-invoice setup through ReseteInvoice. The JSON reply carries
        /// status false and an empty message for every result.
        /// </summary>
        [HttpPost]
        public ActionResult EInvoiceDisable(int iCompanyId)
        {
            bool success = false;
            string message = string.Empty;
            int iResult = objBLPreferences.ReseteInvoice(iCompanyId, ref strError);
            return Json(new
            {
                status = success,
                message = message,
            });
        }


        /// <summary>
        /// Wraps a single blank returns credential row in JSON with status true.
        /// </summary>
        public ActionResult GenMultiRETGrid(int iCompanyId, int i = 0)
        {
            string retHtml = "";
            retHtml = GenMultiRETGridRow(iCompanyId, i);
            return Json(new
            {
                status = true,
                table = retHtml
            });

        }

        /// <summary>
        /// Returns one blank returns credential row. It holds a master dropdown without a change
        /// handler, a read-only GSTIN box, a user name box, an empty status label and a Validate
        /// button whose tooltip says an OTP will be sent. All ids end in i, so i = 0 gives
        /// ddlRETMasterTag0, txtRETGSTIN0 and btn_RETValidate0.
        /// </summary>
        public string GenMultiRETGridRow(int iCompanyId, int i = 0)
        {
            string retHtml = "";
            string sMasterTable = string.Empty;
            string sMasterName = string.Empty;
            MultiEntity objmulti = new MultiEntity();
            objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, GetiYearID.iYearID, ref strError);

            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                int yearid = GetiYearID.iYearID;
                List<TagDetails> objTagDetails = objBLPreferences.GetViewTagsData(iCompanyId, objPref.iTag, ref strError);
                if (objPref.iTag > 0)
                {
                    ViewBag.Multientity = "Show";
                }
                if (objTagDetails != null)
                {
                    if (objTagDetails.Count() > 0)
                    {
                        sMasterTable = objTagDetails[0].TableName;
                        sMasterName = objTagDetails[0].MasterName;
                    }
                }
                objmulti = objBlWGen.GetMultiEntityData(iCompanyId, sMasterTable);
            }
            else
            {
                objmulti.MultiEntityData = new List<MultiEntity>();
                objmulti.MultiEntityData.Add(new MultiEntity
                {
                    iMasterId = 0,
                    sName = ""
                });
            }

            retHtml += "<tr>";
            retHtml += "<td style='padding:0px;'></td>";
            retHtml += "<td style=\"padding:0px;width:25%;\">";
            retHtml += "<select style = \"border-radius:0px; height:25px; border:1px solid #fff;\" class=\"form-control gdropdown grequired clRETMasterTag\" id=ddlRETMasterTag" + i + " >";
            foreach (MultiEntity dr in objmulti.MultiEntityData)
            {
                retHtml += "<option value=" + dr.iMasterId + ">" + HttpUtility.HtmlEncode(dr.sName) + "</option>";
            }
            retHtml += "</select>";
            retHtml += "</td>";
            retHtml += "<td style=\"padding:0px;width:25%;\"><input readonly style=\"border-radius:0px; height:25px;\" id=txtRETGSTIN" + i + " type=\"text\" class=\"form-control input-sm gtextbox grequired clretgstin\" value=''></td>";
            retHtml += "<td style=\"padding:0px;width:25%;\"><input style=\"border-radius:0px; height:25px;\" id=txtRETUn" + i + " type=\"text\" class=\"form-control input-sm gtextbox grequired clretUn\" value=''></td>";
            retHtml += "<td style='text-align:center'><label id='lblRETStatus"+ i+ "' class='control-label glabel' style='padding: 0; margin: 0;'></label></td>";

            retHtml += "<td style=\"padding: 0px; \"><button type='button' id= btn_RETValidate"+i+ " title='An OTP will be sent to validate it.' class='clsbtnretvalidate' >Validate</button></td>"; 
            retHtml += "</tr>";
            return retHtml;
        }


        /// <summary>
        /// Deletes the returns credentials of one tag master, then rebuilds the grid from
        /// GetReturnsCredentials for the same company and tag master id. Unlike the other deletes,
        /// an empty grid is returned as is, with no blank row added.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteRETCredentials(int iCompanyId, int iTagMasterId)
        {
            bool success = false;
            string message = string.Empty;
            string tablehtml = string.Empty;
            int iResult = objBLPreferences.DeleteReturnsCredentials(iCompanyId, iTagMasterId, ref strError);
            if (iResult > -1)
            {
                success = true;
                message = "Deleted successfully.";
                List<ReturnsCredentials> list = objBLPreferences.GetReturnsCredentials(iCompanyId, iTagMasterId, ref strError);
                tablehtml = GetMultiReturnsGrid(iCompanyId, list);
                
            }
            else
            {
                message = strError;
            }
            return Json(new
            {
                status = success,
                message = message,
                table = tablehtml
            });
        }

        /// <summary>
        /// Runs the same flow as the e-invoice delete for e-way bill credentials, and falls back to
        /// a blank e-way bill row when none remain.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteEWBCredentials(int iCompanyId, int iTagMasterId)
        {
            bool success = false;
            string message = string.Empty;
            string tablehtml = string.Empty;
            int iResult = objBLPreferences.DeleteEWaybillCredentials(iCompanyId, iTagMasterId, ref strError);
            if (iResult > -1)
            {
                success = true;
                message = "Deleted successfully.";
                List<GSTEWayBill> list = objBLPreferences.GetMETagEWBMastersData(iCompanyId, ref strError);
                tablehtml = GetMultiEWBGrid(iCompanyId, list);
                if (string.IsNullOrWhiteSpace(tablehtml))
                {
                    tablehtml = GenMultiEWBGridRow(iCompanyId);
                }
            }
            else
            {
                message = strError;
            }
            return Json(new
            {
                status = success,
                message = message,
                table = tablehtml
            });
        }

        /// <summary>
        /// Stores iThemeid in the iTheme preference for the given company and iCDId, using a fresh
        /// BLPreferences that shadows the controller's field. The reply is status false with an
        /// empty message whatever the update does.
        /// </summary>
        [HttpPost]
        public ActionResult saveTheme(int iCompanyId, int iCDId, int iThemeid)
        {
            bool success = false;
            string message = string.Empty;
            string tablehtml = string.Empty;
            BLPreferences objBLPreferences = new BLPreferences();
            objBLPreferences.UpdatePreference(iCompanyId, iCDId, "iTheme",(object) iThemeid, ref strError);
            return Json(new
            {
                status = success,
                message = message
            });
        }

        /// <summary>
        /// Maps the business types of a voucher type to dropdown items, with the name as text and
        /// the id as value. On an exception it logs, keeps the message in strError and returns
        /// null, so the response carries no JSON.
        /// </summary>
        [HttpGet]
        public JsonResult voucherchange(int VoucherType)
        {
            List<IDName> businessType = new List<IDName>();
            try
            {
                businessType = objBlWGen.BindBusinesstypeinVoucherMapping(VoucherType);

                var jsonBusiness = from m in businessType
                                   select new SelectListItem
                                   {
                                       Text = m.Name,
                                       Value = m.ID.ToString()
                                   };



                // AllowGet is required because MVC refuses to return JSON to a GET request by
                // default.
                return Json(jsonBusiness, JsonRequestBehavior.AllowGet);

            }
            catch (Exception err)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] voucherchange : " + err.Message);
                strError = err.Message;
                return null;
            }

        }
        /// <summary>
        /// Returns a new empty list and leaves that same list in ViewBag.NatureDoc.
        /// </summary>
        public List<IDName> Bindnaturedoc()
        {
            List<IDName> nature = new List<IDName>();
            ViewBag.NatureDoc = nature;
            return ViewBag.NatureDoc;
        }
        /// <summary>
        /// Chooses a nature-of-document type for the voucher type and returns the list for that
        /// type as dropdown items.
        /// </summary>
        public ActionResult BindNatureOfDocument(int iCompId, int VoucherType, string BusinessType)
        {
            List<IDName> natureOfDocument = new List<IDName>();
            try
            {
                int yearId = FConvert.GetYearId(iCompId);
                // Refreshes the shared objPref for the company's current year; only its bISD flag
                // is read here.
                objPref = objBLPreferences.GetPreferencesDetails(iCompId, yearId, ref strError);
                // The starting type comes from the voucher type, and the checks below may replace
                // it.
                int iNatureOfDocumentType = objBLPreferences.GetNatureOfDocumentType(VoucherType, ref strError);
                List<VoucherMapping> list = objBLPreferences.GetSectionsDataByVoucherType(iCompId, VoucherType, ref strError);

                // A B2B section mapped for this voucher type decides the type by itself, whatever
                // BusinessType says. Its iNatureOfDocument 4 gives type 6, and any other value
                // gives 2.
                if(list.Count > 0 && list.Any(x => x.iVoucherType == VoucherType && x.sSectionName == "B2B"))
                {
                    List<VoucherMapping> objVM = list.Where(x => x.iVoucherType == VoucherType && x.sSectionName == "B2B").ToList();
                    int NOD = objVM[0].iNatureOfDocument;
                    if(NOD == 4)
                    {
                        iNatureOfDocumentType = 6;
                    }
                    else
                    {
                        iNatureOfDocumentType = 2;
                    }
                }
                else if (iNatureOfDocumentType == 5 && BusinessType == "B2B" && objPref.bISD == true)
                {
                    // Type 5 is kept only for business type B2B with the ISD preference on. For
                    // example, type 5 with BusinessType "B2C" falls through to the else branch and
                    // becomes 2.
                    iNatureOfDocumentType = 5;
                }
                else
                {
                    // Types other than 5 pass through unchanged.
                    if (iNatureOfDocumentType == 5)
                        iNatureOfDocumentType = 2;
                }
                // A type of zero or less yields a single placeholder item with id 0 and text
                // Empty.
                if (iNatureOfDocumentType > 0)
                {
                    natureOfDocument = objBLPreferences.GetNatureOfDocumentListByType(iNatureOfDocumentType, ref strError);
                }
                else
                {
                    natureOfDocument.Add(new IDName
                    {
                        ID = 0,
                        Name = "Empty"
                    });
                }
            }
            catch (Exception err)
            {
                // After an error the list is still returned; it holds nothing, so the reply is an
                // empty JSON array.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : BindNatureOfDocument" + err.Message);
                strError = err.Message;
            }

            var jsonNatureofDoc = from m in natureOfDocument
                                  select new SelectListItem
                                  {
                                      Text = m.Name,
                                      Value = m.ID.ToString()
                                  };
            return Json(jsonNatureofDoc, JsonRequestBehavior.AllowGet);
        }
    }
}
