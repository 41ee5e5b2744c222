/*
 * Builds a new notes tax entry form: it loads lookup lists into ViewBag, then returns the view
 * with a list holding one blank tax-rate row.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using FControls;
using System.Linq;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using DradeVel.DataStructs;
using IxlaBex.GST.BL;


namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        #region Notes Tax Methods

        /// <summary>
        /// iCompId is used only to pick the account list.
        /// </summary>
        [HttpGet]
        public ActionResult PostNotesTaxNew(int iCompId)
        {
            List<IDName> lst = GetResonIssueNotesData();
            ViewBag.Resonissue = lst;
            GSTNoteTaxBindings();
            ViewBag.Businesstype = objTriggers.BusinessType(this.lst);
            // The view gets the boolean setting as 1 or 0.
            if (BL_General.bCrDrbodyFlds) { ViewBag.bCNDNbodyFlds = 1; } else { ViewBag.bCNDNbodyFlds = 0; }
            ViewBag.prods = objBlWGen.GetProductsNotinGroup();
            ViewBag.Accounts = objBlWGen.GetAccountPost(iCompId);
            List<ClsNotesTaxRates> objList = new List<ClsNotesTaxRates>();
            // A row with zero amounts and empty strings makes the form open with one empty line
            // instead of none.
            ClsNotesTaxRates objInvToPost = new ClsNotesTaxRates();
            objInvToPost.iInclusiveTax = 0;
            objInvToPost.sInvioceNo = "";
            objInvToPost.sInvoiceDate = "";
            objInvToPost.dInvoiceValue = 0.0m;
            objInvToPost.iBusinessTypes = 0;
            objInvToPost.CGST = 0.0m;
            objInvToPost.SGST = 0.0m;
            objInvToPost.IGST = 0.0m;
            objInvToPost.Cess = 0.0m;
            objList.Add(objInvToPost);
            return View(objList.ToList());
        }
        #endregion
    }
}
