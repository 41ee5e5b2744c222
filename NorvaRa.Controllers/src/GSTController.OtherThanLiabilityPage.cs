/*
 * Prepares the GST "others than liability" report page for one company by loading its preferences
 * and filling ViewBag with everything the view needs. The preferences' iTag and iCDId decide
 * whether the GSTN returns API link and the multientity selector are enabled. A session flag picks
 * the Lyte or Focusweb app icon. Sub ledger labelling, date and output options, and a default date
 * range from the accounting year's start to today are also set.
 */
namespace NorvaRa.Controllers
{
  #region Using Directives

  using Focus.Common.DataStructs;
  using DradeVel.BL;
  using DradeVel.DataStructs;
  using DradeVel.IXVEBEX;
  using Focus.GSTN.API;
  using IxlaBex.GST.BL;
  using System;
  using System.Web.Mvc;

  #endregion

  #region GSTController

  public partial class GSTController : Controller
  {
    #region Global Variable Declaration
    BLGeneralW objBlWGen = new BLGeneralW();
    /// <summary>
    /// Replaced at the start of ReturnOtherthanliab by the company's loaded preferences, whose iTag
    /// and iCDId drive the rest of that action.
    /// </summary>
    GSTPreferences objPref = new GSTPreferences();
    public bool bValreNix_Version = false;
    #endregion

    #region Report-Others than liability

    #region ReturnOtherthanliab
    /// <summary>
    /// Return Others than liability
    /// </summary>
    /// <param name="iCompId"></param>
    /// <param name="TagMasterId"></param>
    /// <returns></returns>
    [HttpGet]
    public ActionResult ReturnOtherthanliab(int iCompId, int TagMasterId = 0)
    {
      ViewBag.iCompId = iCompId;
      ViewBag.TagMasterId = TagMasterId;
      Boolean SubLedgerflag = false;
      string HeaderName = string.Empty;
      string strMltientity = string.Empty;
      int iYearId = FConvert.GetYearId(iCompId);
      // Stays "Disable" unless the returns API switch is on and at least one returns credential is
      // stored for the company's tag.
      string AuthUrl = "Disable";

      objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
      #region GSTN API
      if (GSTNConstants.GSTReturnsAPIEnable == false)
      {
        AuthUrl = "Disable";
      }
      else
      {
        // This company's preferences are loaded above, so this lookup uses their iTag.
        if (objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError).Count > 0)
        {
          AuthUrl = "Enable";
        }
      }
      #endregion
      ViewBag.SubLedger = "";
      ViewBag.EnableAPI = AuthUrl;
      // Multientity is set only for a positive iTag, so otherwise the view reads it as null.
      if (objPref.iTag > 0)
      {
        ViewBag.Multientity = "Show";
      }
      #region To display Focus /Lyte version appricon
      // A missing session value converts to false, so the page falls back to Focusweb.
      if (Convert.ToBoolean(Session["bValreNix_Version"]))
      {
        ViewBag.Version = "Lyte";
      }
      else
      {
        ViewBag.Version = "Focusweb";
        ViewBag.isFocusX = IsFocusX(objPref);
      }
      #endregion
      // The label defaults to "Sub Ledger" and is replaced only by a non-blank, different master
      // name.
      if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
      {
        strError = string.Empty;
        ClsTriggersW clstrigger = new ClsTriggersW();
        SubLedgerflag = true;
        ViewBag.SubLedger = "Sub Ledger";
        string SubLedger = clstrigger.GetMasterName(iCompId, 50, ref strError);
        if (!string.IsNullOrWhiteSpace(SubLedger))
        {
          if (SubLedger != "Sub Ledger")
          {
            ViewBag.SubLedger = SubLedger;
          }
        }
      }
      // Both ids must be positive. A null or empty tag list leaves the header and label empty, and
      // the header is still passed to GetMultientitydata.
      if(objPref.iCDId > 0 && objPref.iTag > 0)
      {
        System.Collections.Generic.List<TagDetails> lstTags = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
        if (lstTags != null)
        {
          if (lstTags.Count > 0)
          {
            HeaderName = lstTags[0].TableName;
            strMltientity = lstTags[0].MasterName;
          }
        }
        ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, HeaderName);
        ViewBag.lbtmultientity = strMltientity;
      }
      else
      {
        // Gives the view a one-item list, id 0 with a blank name, in place of real multientity
        // data.
        clscorProducts objMultientitydata = new clscorProducts();
        objMultientitydata.productinfo = new System.Collections.Generic.List<clscorProducts>();
        objMultientitydata.productinfo.Add(new clscorProducts { iMasterId = 0, sName = "" });
        ViewBag.Multientitydata = objMultientitydata;
        ViewBag.lbtmultientity = "Multientity";
      }


      ViewBag.DateOptions = BindDateOptions();
      ViewBag.output = BindOutput();
      ViewBag.StatyStatus = new System.Collections.Generic.List<String> { "", "Stayed", "Unstayed", "All" };

      int Year = objBLGen.GetAccountingYear(iCompId);
      int newYear = Year;
      // Today's date goes through the integer date form and back, so both dates are shown as
      // dd/MM/yyyy.
      Focus.Common.DataStructs.Date SDate = new BL_DateTime().IntToDate(newYear);
      int inNextDate = new BL_DateTime().StringToIntDate(System.DateTime.Now.ToString("dd/MM/yyyy"));
      Focus.Common.DataStructs.Date sEndDate = new BL_DateTime().IntToDate(inNextDate);
      ViewBag.Startdate = SDate.ToString("dd/MM/yyyy");
      ViewBag.enddate = sEndDate.ToString("dd/MM/yyyy");

      return View();
    }
    #endregion
    #endregion
  }
  #endregion
}
