/*
 * Serves GST screens with JSON replies and drop-down data for one company. It produces a hide/show
 * flag for quarterly GSTR3B detail, a state list with a validation message, two month lists and a
 * list of core master types. Methods read the company from Session["CompanyId"] or take it as an
 * argument, then call business-layer objects held in fields of this partial class, such as
 * objBLGen, objBLPreferences and objBlWGen. Both month lists are built by the same loop and differ
 * only in their default and fallback start month. Errors are logged to a file, and the methods
 * return empty, partial or null results instead of throwing.
 */
using IxlaBex.GST.BL;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using FControls;
using DradeVel.UI;
using DotNet.Highcharts;
using DradeVel.Help;
using Focus.GSTN.API;
using Newtonsoft.Json;
using TelsaRix.Schema;
using Newtonsoft.Json.Serialization;
using PagedList;
using Newtonsoft.Json.Converters;
using System.Web.UI;
using System.Collections;
using System.Data;
using System.IO.Compression;
using ClosedXML;
using ClosedXML.Excel;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// GSTR3B credit reversal & ineligible detail is only for Quarterly return.
        /// Returns "hide" or "show" for that detail, based on the aggregate turnover of the last year.
        /// </summary>
        public JsonResult GSTR3BQuarter(int Multientity)
        {
            List<ClsMasterFields> masterFields = new List<ClsMasterFields>();
            // If anything below throws, flag stays empty, so the caller gets response true with
            // Data "" rather than "hide" or "show".
            string flag = string.Empty;
            try
            {
                // If the CompanyId session entry is missing, ToString throws and control passes to
                // the catch below.
                int CompId = Convert.ToInt32(Session["CompanyId"].ToString());
                int YearId = FConvert.GetYearId(Convert.ToInt32(Session["CompanyId"].ToString()));
                // Preferences are loaded into the shared objPref field, and its iTag is passed as
                // a string to the turnover check.
                objPref = objBLPreferences.GetPreferencesDetails(CompId, YearId, ref strError);
                bool getData = true;
                // When Multientity is 0, the turnover check is skipped and getData stays true, so
                // the result is "hide".
                if (Multientity != 0)
                {
                    getData = objBLGen.GSTR3BAggregateTurnoverLY(CompId, Convert.ToString(objPref.iTag), Multientity);
                }
               
                // A true answer from GSTR3BAggregateTurnoverLY hides the detail, and a false
                // answer shows it.
                if (getData)
                {
                    flag = "hide";
                }
                else
                {
                    flag = "show";
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SavePreferencesDetails : " + ex.Message);
                strError = ex.Message;
            }
            return Json(new { response = true, Data = flag });
        }


        public JsonResult GetStateCode(int iType, int iMasterId)
        {
            bool response = true;
            string sMsg = string.Empty;
            List<clsAccount> masterFields = new List<clsAccount>();
            IEnumerable<SelectListItem> objState;
            try
            {
                // When iMasterId is 0, no lookup is made and masterFields stays empty, so the
                // reply carries response true, an empty data list and an empty message.
                if (iMasterId != 0)
                {
                    // If the lookup returns no rows, masterFields[0] throws and the catch turns
                    // that into a null return.
                    masterFields = objBlWGen.GetStateCode(iMasterId);
                    // Only the first returned row is checked. iType 0 rejects a master whose TIN
                    // is "25", and any other iType rejects a master whose TIN is not "25". A
                    // rejected lookup still returns its rows in data, with response false and the
                    // message in data1.
                    if (iType == 0)
                    {
                        if (masterFields[0].TIN == "25")
                        {
                            response = false;
                            sMsg = "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA & NAGAR HAVELI & DAMAN & DIU) from 1st August 2020 , select DADRA & NAGAR HAVELI & DAMAN & DIU";
                        }
                    }
                    else
                    {
                        if (masterFields[0].TIN != "25")
                        {
                            response = false;
                            sMsg = "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA & NAGAR HAVELI & DAMAN & DIU) from 1st August 2020 , select DADRA & NAGAR HAVELI & DAMAN & DIU";
                        }
                    }
                }
                // This projection is lazy: it runs when the JsonResult is serialized, after the
                // method has returned, turning each row into an item with the name as Text and the
                // TIN as Value.
                objState = masterFields.Select(m => new SelectListItem()
                {
                    Text = m.sName,
                    Value = m.TIN.ToString(),
                });
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SavePreferencesDetails : " + ex.Message);
                strError = ex.Message;
                // On any error, the action returns null instead of a JsonResult.
                return null;
            }
            return Json(new { response = response, data = objState , data1 = sMsg });
        }

        /// <summary>
        /// Returns a list of months from the start of the books (not before July 2017)
        /// up to the current month.
        /// </summary>
        /// <param name="CompanyId"></param>
        public List<IDName> BindRCMMonths(Int32 CompanyId)
        {
            List<IDName> _lstRCM = new List<IDName>();
            try
            {
                BL_Registry objReg = new BL_Registry();
                BL_DateTime objDateTime = new BL_DateTime();
                int cmpID = Convert.ToInt32(CompanyId);
                int yearId = FConvert.GetYearId(cmpID);
                string sSelectedMonth = string.Empty;
                string sStartDate = string.Empty;
                bool isOpenEndedCompany = false, isYearChanged = false;
                int id = 1;
                int iYear = 2017;
                int iMonth = 07;
                // IsOpenEndedCompany fills this with the book start as an integer date; a value of
                // 0 leaves the default start of iYear 2017 and iMonth 7 in place.
                int nFYBookBeginFrom = 0;
                string strCompCode = FConvert.CompanyCodeFromId(cmpID);
                // Open-ended books keep listing months past the financial year; for other books,
                // the loop stops at the first April after a year rollover.
                if (objBLGen.IsOpenEndedCompany(strCompCode, ref nFYBookBeginFrom))
                {
                    isOpenEndedCompany = true;
                }

                if (nFYBookBeginFrom > 0)
                {
                    Date fyStartDate = objDateTime.IntToDate(nFYBookBeginFrom);
                    iYear = fyStartDate.Year;
                    iMonth = fyStartDate.Month;
                    // Only the year is compared, so a start month earlier in 2017 is kept as is,
                    // while any start year before 2017 is replaced by the default.
                    if (iYear < 2017)
                    {
                        iYear = 2017;
                        iMonth = 07;
                    }
                }

                // Both sides of this comparison use current-culture month names, so the loop stops
                // once the entry just added is the current month. IDs run from 1 in step with the
                // months.
                while (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month) + " " + DateTime.Now.Year.ToString() != sSelectedMonth)
                {
                    IDName objm = new IDName();

                    // Example for a book that is not open-ended, starting in April of year Y, with
                    // the current date two years later: entries run from April Y to March Y+1 (IDs
                    // 1 to 12). After the January rollover, iMonth then reaches 4 and the loop
                    // ends before adding April Y+1.
                    if (isOpenEndedCompany == false && isYearChanged == true && iMonth == 4) break;

                    sSelectedMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iMonth) + " " + iYear.ToString();
                    objm.ID = id;
                    objm.Name = sSelectedMonth;
                    _lstRCM.Add(objm);

                    // The loop stops once the entry just added falls in or after the current month
                    // of the current or a later year. A start month later than the current month
                    // in the current year therefore yields just that one entry.
                    if (DateTime.Now.Year <= Convert.ToInt32(iYear) && DateTime.Now.Month <= iMonth) break;
                    iMonth++;
                    id++;
                    // Rolling from December into January records the year change, which arms the
                    // April stop above.
                    if (iMonth == 13)
                    {
                        iMonth = 1;
                        iYear++;
                        isYearChanged = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Even after an error, the list built so far is returned.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] BindRCMMonths : " + ex.Message);

            }
            return _lstRCM;
        }

        /// <summary>
        /// Returns a list of months from the start of the books (April 2020 when the books
        /// begin before 2017) up to the current month.
        /// </summary>
        /// <param name="CompanyId"></param>
        public List<IDName> BindCNDNMonths(Int32 CompanyId)
        {
            List<IDName> _lstCNDN = new List<IDName>();
            try
            {
                BL_Registry objReg = new BL_Registry();
                BL_DateTime objDateTime = new BL_DateTime();
                int cmpID = Convert.ToInt32(CompanyId);
                int yearId = FConvert.GetYearId(cmpID);
                string sSelectedMonth = string.Empty;
                string sStartDate = string.Empty;
                bool isOpenEndedCompany = false, isYearChanged = false;
                int id = 1;
                int iYear = 2020;
                int iMonth = 04;
                int nFYBookBeginFrom = 0;
                string strCompCode = FConvert.CompanyCodeFromId(cmpID);
                // This is the same open-ended and book-start lookup as in BindRCMMonths. The loop
                // below is identical; only the fallback start differs.
                if (objBLGen.IsOpenEndedCompany(strCompCode, ref nFYBookBeginFrom))
                {
                    isOpenEndedCompany = true;
                }

                if (nFYBookBeginFrom > 0)
                {
                    Date fyStartDate = objDateTime.IntToDate(nFYBookBeginFrom);
                    iYear = fyStartDate.Year;
                    iMonth = fyStartDate.Month;
                    // A start year before 2017 falls back to iYear 2020 and iMonth 4, whereas
                    // BindRCMMonths uses 2017 and 7. A start year from 2017 to 2019 is used
                    // unchanged.
                    if (iYear < 2017)
                    {
                        iYear = 2020;
                        iMonth = 04;
                    }
                }

                while (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month) + " " + DateTime.Now.Year.ToString() != sSelectedMonth)
                {
                    IDName objm = new IDName();

                    if (isOpenEndedCompany == false && isYearChanged == true && iMonth == 4) break;

                    sSelectedMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iMonth) + " " + iYear.ToString();
                    objm.ID = id;
                    objm.Name = sSelectedMonth;
                    _lstCNDN.Add(objm);

                    if (DateTime.Now.Year <= Convert.ToInt32(iYear) && DateTime.Now.Month <= iMonth) break;
                    iMonth++;
                    id++;
                    if (iMonth == 13)
                    {
                        iMonth = 1;
                        iYear++;
                        isYearChanged = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // As in BindRCMMonths, the partial list is still returned after an error.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] BindCNDNMonths : " + ex.Message);

            }
            return _lstCNDN;
        }

        /// <summary>
        /// Nothing is returned; the result reaches the view only through ViewBag.Focus8master,
        /// which stays unset if the query fails or throws.
        /// </summary>
        public void BindF8Masters(int iCompId)
        {
            BL_Registry objReg = new BL_Registry();
            // This local strError receives the error text from GetData and is logged when no
            // dataset comes back.
            string strError = string.Empty;
            List<IDName> _lstF8Master = new List<IDName>();
            try
            {
                    System.Data.DataSet objDS = null;
                    // Reads the master definitions in the Core module whose type IDs are 3 to 7
                    // from the given company's database.
                    objDS = objReg.GetData("SELECT iMasterTypeId,sMasterName FROM cCore_MasterDef WHERE sModule='Core' AND iMasterTypeId IN(3,4,5,6,7)", ref strError, iCompId);

                    if (objDS != null)
                    {
                        _lstF8Master = objBLGen.DsToList(objDS).ToList();

                        List<IDName> _lstTemp = new List<IDName>();
                    // A placeholder entry with ID -1 is appended so the drop-down offers a
                    // "--select--" choice.
                    _lstTemp.Add(new IDName()
                        {
                            ID = -1,
                            Name="--select--"
                        });

                        _lstF8Master = _lstF8Master.Concat(_lstTemp).ToList();
                        // Ordering by ID moves the -1 placeholder ahead of any entry with a larger
                        // ID. OrderBy is deferred, so the sort runs when the view enumerates the
                        // list.
                        ViewBag.Focus8master = _lstF8Master.OrderBy(x => x.ID);
                    }
                    else
                    {
                        FConvert.LogFile("NorvaRaUI.log", DateTime.Now.ToString() + " [GSTController] BindF8Masters : " + strError);
                        return;
                    }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaUI.log", DateTime.Now.ToString() + " [GSTController] BindF8Masters : " + ex.Message.ToString());

            }
        }
    }
}
