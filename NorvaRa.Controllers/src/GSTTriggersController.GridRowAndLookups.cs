/*
 * Serves small AJAX lookups for the GST trigger screens: a POS state master id from a TIN, whether
 * a party is a customer or a vendor, a new grid row built from the company's products, and totals
 * over posted reference rows. Most actions first store the company id in Session["CompanyId"]. All
 * of them read from the business-layer fields declared in the other parts of this partial
 * controller.
 */
#region Assemblies
using System;
using System.Web.Mvc;
using System.Collections.Generic;
using DradeVel.DataStructs;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using Newtonsoft.Json;
using Microsoft.CSharp.RuntimeBinder;
#endregion

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        [HttpPost]
        public int GetStateMasterID(int iCompID, int iTIN)
        {
            // The company id goes into the session before the lookup. A TIN of 0 skips the lookup
            // and returns 0.
            Session["CompanyId"] = iCompID;
            int iId = 0;
            if (iTIN != 0)
            {
                iId = objBLGen.GetPOSStateiMasterId(iTIN);
            }
            return iId;
        }

        //Get customer/Vendor Type
        [HttpPost]
        public JsonResult IsCustomerVendor(int iCompId, int iCustVendId)
        {
            Session["CompanyId"] = iCompId;
            int iCustVend = objTriggers.IsCustomerVendor(iCompId, iCustVendId);
            return Json(new { CustomerVendor = iCustVend }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult AddGridRow(int iCompId, int irowcount, string Trigger, string TypeofPur)
        {
            #region Variables

            string strContent = string.Empty;
            #endregion
            List<clscorProducts> lt = new List<clscorProducts>();
            lt = objBlWGen.GetProducts(iCompId);


            // Appends a default clscorProducts after the company's products, so the list handed to
            // bindGridByRole is never empty, even for a company with no products.
            lt.Add(new clscorProducts());
            if (Trigger == "PostNotesTax")
            {
                strContent = bindGridByRole(lt, irowcount, Trigger, TypeofPur);
            }
            else
            {
                strContent = bindGridByRole(lt, irowcount, Trigger, TypeofPur);
            }

            // Sent without JsonRequestBehavior.AllowGet, so MVC refuses this JSON to GET requests
            // and callers must POST.
            return Json(new
            {
                result = true, content = strContent,
            });
        }

        [HttpPost]
        public JsonResult ReferenceJSON(string strReference)
        {
            decimal decBATD = 0;
            decimal decAAID = 0;
            bool isBATD = false;
            bool isAAID = false;

            // Wraps the posted JSON array as {"data": [...]} so that it binds to
            // ClsReferences.data.
            string strRefJSON = "{\"data\":" + strReference + "}";

            ClsReferences objRef =
                 JsonConvert
                     .DeserializeObject<ClsReferences>(strRefJSON);
            for (int item = 0; item < objRef.data.Count; item++)
            {
                // Types 0 and 1 add to the BATD total and type 2 adds to the AAID total; other
                // types are skipped. Example: rows (0, 100), (1, 50), (2, 30) give decBATD 150 and
                // decAAID 30 with both flags true, while an empty array gives zeros and false
                // flags.
                switch (objRef.data[item].iRefType)
                {
                    case 0:
                    case 1:
                        decBATD += (decimal)objRef.data[item].mBATDBaseCurrency;
                        isBATD = true;
                        break;

                    case 2:
                        decAAID += (decimal)objRef.data[item].mAAIDBaseCurrency;
                        isAAID = true;
                        break;
                }
            }
            return Json(new
            {
                objRef = objRef,
                decBATD = decBATD,
                isBATD = isBATD,
                isAAID = isAAID,
                decAAID = decAAID,
            }
                , JsonRequestBehavior.AllowGet);
        }
    }

}
