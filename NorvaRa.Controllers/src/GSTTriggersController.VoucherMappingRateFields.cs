/*
 * Looks up a company's GST field mapping for one voucher type and returns, as JSON, the display
 * names of its CGST, SGST, IGST, cess and taxable value fields. Any name the mapping lacks keeps a
 * fixed default, and a company without preferences, an empty mapping or an exception gives success
 * false.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
  public partial class GSTTriggersController : Controller
  {
    #region AjaxCallsToBind DropDowns
    [HttpPost]
    public JsonResult GetVoucherMappingRateFields(int iCompanyId, int iVoucherType)
    {
      try
      {
        string sTenderTypeXML = string.Empty;
        if (objBLGen.IsPreferencesExists(iCompanyId))
        {
          List<GSTFieldsMapping> lstVoucherFields = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, "", "", ref sTenderTypeXML, iCompanyId);
          if (lstVoucherFields != null && lstVoucherFields.Count > 0)
          {
            // Keeps only entries whose parameter code is one of the five rate or value codes, so
            // other mapped fields cannot affect the result.
            List<GSTFieldsMapping> lstGSTVoucherFields = lstVoucherFields.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt" || x.sParameterName == "txval").ToList();
            // These defaults are returned for any code that has no entry in the mapping.
            string strCGST = "CGST", strSGST = "SGST", strIGST = "IGST", strCess = "Cess", strTaxValue = "Taxable Value";
            if (lstGSTVoucherFields != null)
            {
              if (lstGSTVoucherFields.Where(x => x.sParameterName == "crt").Count() > 0)
              {
                // Takes the first entry with this code and removes every "Inp" from its field
                // name, so "InpCGST" becomes "CGST"; the blocks below do the same for the other
                // codes.
                strCGST = lstGSTVoucherFields.Where(x => x.sParameterName == "crt").ToList()[0].sFocusFieldName.Replace("Inp", "");
              }
              if (lstGSTVoucherFields.Where(x => x.sParameterName == "srt").Count() > 0)
              {
                strSGST = lstGSTVoucherFields.Where(x => x.sParameterName == "srt").ToList()[0].sFocusFieldName.Replace("Inp", "");
              }
              if (lstGSTVoucherFields.Where(x => x.sParameterName == "irt").Count() > 0)
              {
                strIGST = lstGSTVoucherFields.Where(x => x.sParameterName == "irt").ToList()[0].sFocusFieldName.Replace("Inp", "");
              }
              if (lstGSTVoucherFields.Where(x => x.sParameterName == "csrt").Count() > 0)
              {
                strCess = lstGSTVoucherFields.Where(x => x.sParameterName == "csrt").ToList()[0].sFocusFieldName.Replace("Inp", "");
              }
              if (lstGSTVoucherFields.Where(x => x.sParameterName == "txval").Count() > 0)
              {
                strTaxValue = lstGSTVoucherFields.Where(x => x.sParameterName == "txval").ToList()[0].sFocusFieldName.Replace("Inp", "");
              }
            }
            return Json(new { success = true, strCGST = strCGST, strSGST = strSGST, strIGST = strIGST, strCess = strCess, strTaxValue = strTaxValue }, JsonRequestBehavior.AllowGet);
          }
        }
        else
        {
          return Json(new { success = false }, JsonRequestBehavior.AllowGet);
        }
      }
      catch (System.Exception ex)
      {
        // The exception is logged with the method name and message, then control falls through to
        // the failure result below.
        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GetVoucherMappingRateFields " + ex.Message);
      }
      // Also reached when preferences exist but the mapping list is null or empty.
      return Json(new { success = false }, JsonRequestBehavior.AllowGet);
    }
    #endregion

  }
}
