/*
 * Builds the entry form by loading lookup data into ViewBag: issue reasons, note tax bindings,
 * products outside groups, business types, a body-fields flag and the caller's sub-ledger name. It
 * then renders the action's default view with a one-row model whose strings are empty and amounts
 * and tax rates are zero.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using FControls;
using IxlaBex.GST.BL;
using DradeVel.Help;
using Focus.Transactions.DataStructs;
using Focus.GSTN.API;
using ClosedXML.Excel;
using QRCoder;
using System.Drawing.Imaging;
using BarcodeLib;
using Newtonsoft.Json;
using TelsaRix.Schema;
using Focus.Transactions.BL;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        public ActionResult PostPurchaseNote(string sSubLedgerMasterName)
        {
            List<IDName> lstResonIssue = GetResonIssueNotesData();
            ViewBag.Resonissue = lstResonIssue;
            GSTNoteTaxBindings();
            ViewBag.prods = objBlWGen.GetProductsNotinGroup();
            ViewBag.Businesstype = objTriggers.BusinessType(lst);


            // The boolean setting reaches the view as the integer 1 or 0.
            if (DradeVel.BL.BL_General.bCrDrbodyFlds)
            {
                ViewBag.bCNDNbodyFlds = 1;
            }
            else
            {
                ViewBag.bCNDNbodyFlds = 0;
            }


            // Passed through unchanged, so a null argument stays null in ViewBag.
            ViewBag.sSubLedgerMasterName = sSubLedgerMasterName;

            // The model list always holds exactly one blank row.
            List<ClsNotesTaxRates> lstTaxRates = new List<ClsNotesTaxRates>();
            ClsNotesTaxRates obj = new ClsNotesTaxRates();

            obj.iInclusiveTax = 0;
            obj.sInvioceNo = "";
            obj.sInvoiceDate = "";
            obj.dInvoiceValue = 0;
            obj.iBusinessTypes = 0;
            obj.CGST = 0;
            obj.SGST = 0;
            obj.IGST = 0;
            obj.Cess = 0;


            lstTaxRates.Add(obj);

            return View(lstTaxRates.ToList());
        }
    }
}
