/*
 * Gathers the lookup lists and preferences that a provisional-assessment view needs and places
 * them in ViewBag, loading the saved record being edited when a record id is set. It relies on
 * controller fields for the business-layer objects, the record id and the edit data. On success it
 * returns a new list; if any step throws, it logs the error and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Mvc;
using System.Data;
using QRCoder;
using BarcodeLib;
using System.Drawing.Imaging;

using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using DradeVel.IXVEBEX;
using IxlaBex.GST.BL;
using DradeVel.BL;
using DradeVel.UI;
using Newtonsoft.Json;
using System.Reflection.Emit;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        public IEnumerable<ProvAsst> GetProvisionalAST(int iCompanyId)
        {
            BL_DateTime objBlDate = new BL_DateTime();
            try
            {
                List<ProvAsst> lstProvAst = new List<ProvAsst>();
                // A positive id means an existing record is being edited, so its saved data is
                // loaded; otherwise a blank ProvAsst keeps ViewBag.EditCount non-null for the
                // view.
                if (iPublicPAId > 0)
                {
                    objProvAsstEditData = objBlWGen.GetProvAsstPAIdEditData(iCompanyId, iPublicPAId);
                }
                else
                {
                    objProvAsstEditData = new ProvAsst();
                }
                ViewBag.EditCount = objProvAsstEditData;
                ViewBag.GetProduct = objBlWGen.GetProductsPreferences();
                ViewBag.GetAccountToPost = objBlWGen.GetAccountPostPreferences(iCompanyId);
                ViewBag.GetVoucher = objBlWGen.GetVoucher();
                ViewBag.Businesstype = objBlWGen.BindBusinessTypes(lst, true);
                Bindnaturedoc();
                ViewBag.Taxpayee = objBlWGen.BindTaxPayes(lst, true, Convert.ToBoolean(Session["bValreNix_Version"]));
                ViewBag.GetStates = objBlWGen.GetStates();
                ViewBag.GetCity = objBlWGen.GetCity();
                ViewBag.GetMultientitydata = objBlWGen.GetMultiEntityDropdown();
                List<FCoreMaster> lstOptionals = new List<FCoreMaster>();
                // The blank entry with id 0 sits first so dropdowns offer an empty choice, and
                // every filter below keeps id 0.
                lstOptionals.Add(new FCoreMaster { iMasterTypeId = 0, sCaption = "" });
                var lstOptional = objBLGen.GetFCoreMasters();
                if (lstOptional.Count > 0)
                {
                    lstOptionals = lstOptionals.Concat(lstOptional).ToList();
                }
                int iInvTag = objBLGen.GetInventorytag();
                if (iInvTag > 0)
                {
                    // This keeps the blank entry and types above 2, minus the inventory tag type;
                    // for example, with types 1 to 6 and iInvTag 5, the result is 0, 3, 4 and 6.
                    ViewBag.SaperateMaster = lstOptionals.Where(x => ((x.iMasterTypeId == 0) || (x.iMasterTypeId > 2)) && (x.iMasterTypeId != iInvTag)).ToList();
                }
                else
                {
                    ViewBag.SaperateMaster = lstOptionals.Where(x => (x.iMasterTypeId == 0) || (x.iMasterTypeId > 2)).ToList();
                }
                // Only type 2 is dropped here, so types 1 and the inventory tag stay available.
                ViewBag.SeperateMasterEinv = lstOptionals.Where(x => (x.iMasterTypeId != 2)).ToList();
                ViewBag.EcomSaperateMaster = lstOptionals.Where(x => (x.iMasterTypeId != 2)).ToList();
                return lstProvAst;
            }
            catch (Exception ex)
            {
                // Callers see null here rather than an exception, so they must handle null.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : GetProvisionalAST" + ex.Message);
                return null;
            }
        }
    }
}
