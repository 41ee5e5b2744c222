/*
 * Builds the GSTR2A grid partial view for one company. It first settles which GSTIN and place of
 * supply to report under: from the tag value picked in the filter when preferences name a tag, and
 * from the preference GSTINs otherwise. It then builds a date condition, either from a From/To
 * month range or from sDate, and stops early if required GST fields are missing. The remaining
 * inputs go to objw.FillGSTR2Data, which fills the lists rendered by "_GSTR2Grid". Class members
 * such as objPref, sTagQry, sPrefGSTIN, iPrefPlaceofSupply and iMultiTag are reset and set here
 * before that call, so the steps must stay in this order.
 */
using ClosedXML.Excel;

using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PagedList;

using QRCoder;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;

using System.Web.Security;

using System.Web.Mvc;
using System.Dynamic;
using FControls;

namespace NorvaRa.Controllers {
public partial class GSTController : Controller
	{
        public ActionResult GSTR2AData(int CompanyId, string sDate, GSTR1Filter objfilter, bool bForPeriod, string FromPeriod, string ToPeriod)
        {
            // The no-data, normal and error exits each write a matching end entry. The null, JSON,
            // bad-period and missing-field exits do not.
            WriteToFile("GSTR2A  Load Data start", CompanyId);
            GSTR2AW objw = new GSTR2AW();
            int iYearID = GetiYearID.iYearID;
            try
            {
                string qryMonthwiseStat = string.Empty, stateWiseQry = string.Empty, yeari = string.Empty, yeari2 = string.Empty;
                // These members are shared by the class and are reset on every call. Place of
                // supply and tag stay at -1 until a branch below assigns them.
                sTagQry = string.Empty;
                string consigness = string.Empty, strOldGSTIN = string.Empty, strOldState = string.Empty;
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;
                string FilePath = string.Empty;

                // objPref supplies the tag, GSTINs and state codes used below. Its turnover fields
                // are overwritten later when a tag is selected.
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, Convert.ToInt32(FConvert.GetYearId(CompanyId)), ref strError);

                G2OnlineData objG2Data = new G2OnlineData();

                // Only the first filter row is read here, for its TagVal.
                List<GSTR1Filter> LstGSTR1Filter = GSTRFilterdata(CompanyId, objfilter);
                // ----------GST TAG

                int DamanDiuFlag = 0;
                // The flag stays 0 when sDate is blank, as it can be in period mode. Spaces are
                // stripped before the lookup. A value of 1 makes the tag branch skip the old-GSTIN
                // lookup and makes the preference branch use the current GSTIN.
                if (!string.IsNullOrWhiteSpace(sDate))
                {
                    DamanDiuFlag = objBLGen.GetDamanDiuFlag(sDate.Replace(" ", ""));
                }

                if (objPref.iTag > 0)
                {
                    List<TagDetails> lstTagDetail = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);
                    if (lstTagDetail != null)
                    {
                        // An empty tag list skips this block, so the fill call runs with
                        // sPrefGSTIN empty, iPrefPlaceofSupply -1 and no tag query.
                        if (lstTagDetail.Count() > 0)
                        {
                            string TagName = lstTagDetail[0].MasterName;
                            string sPreGSTinO = string.Empty;
                            bool bgGrp = false;
                            // A missing filter row returns null, and so does a TagVal of 0 or
                            // less, instead of a view.
                            if (LstGSTR1Filter != null && LstGSTR1Filter.Count() > 0)
                            {
                                iMultiTag = LstGSTR1Filter[0].TagVal;
                                if (iMultiTag <= 0)
                                {
                                    return null;
                                }
                                decimal dAggregateTurnOverLFY = 0;
                                decimal dAggregateTurnOverAprJun = 0;
                                // Returns the tag's GSTIN and fills the group flag and both
                                // turnover figures through ref arguments.
                                sPreGSTinO = objBLGen.GetMultiEnityTagGSTINIsGroup(CompanyId, objPref.iTag, iMultiTag, ref bgGrp, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strError);
                                // Last-FY turnover must be positive; a value of 0 returns the JSON
                                // error naming the tag.
                                if (dAggregateTurnOverLFY <= 0)
                                {
                                    return Json(new { valid = false, msg = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + TagName + ")." });
                                }

                                 int iPOSO = 0;
                                 strError = string.Empty;
                                 // With DamanDiuFlag 1 the lookup is skipped, so sGSTINO is empty
                                 // and iPOSO stays 0, which always selects the else branch.
                                 string sGSTINO = DamanDiuFlag == 1 ? "" : objBLGen.GetMETagOLDGSTINState(CompanyId, objPref.iTag, iMultiTag, ref iPOSO, ref strError);

                                // The old GSTIN is used only for place of supply 25 with the flag
                                // at 0. For example, iPOSO 25 with a non-empty old GSTIN sets
                                // sPrefGSTIN to that GSTIN and iPrefPlaceofSupply to 25.
                                if (DamanDiuFlag == 0 && iPOSO == 25)
                                {
                                    if (string.IsNullOrWhiteSpace(sGSTINO))
                                    {
                                        return Json(new { valid = false, msg = "Selected tag (" + TagName + ") in filter OLD GSTIN can not be empty." });
                                    }
                                    sPrefGSTIN = sGSTINO;
                                    iPrefPlaceofSupply = iPOSO;
                                }
                                else
                                {
                                    if (string.IsNullOrWhiteSpace(sPreGSTinO))
                                    {
                                        return Json(new { valid = false, msg = "Selected tag (" + TagName + ") in filter GSTIN can not be empty." });
                                      
                                    }
                                    // In every other case, the tag's current GSTIN and the state
                                    // looked up for the tag are used.
                                    iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(CompanyId, objPref.iTag, iMultiTag, ref bgGrp, ref strError);
                                    sPrefGSTIN = sPreGSTinO;
                                }

								// Copying the tag's turnover into objPref means FillGSTR2Data
								// receives the tag's figures instead of the company-level values.
								objPref.fAggregateTurnOverLFY = dAggregateTurnOverLFY;
								objPref.fAggregateTurnOverAprJun = dAggregateTurnOverAprJun;
							}
                            else
                            {
                                return null;
                            }
                            sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(CompanyId, objPref.iTag, iMultiTag, ref strError);
                            consigness = objBLGen.GetMultiEnityTagIsGroup(CompanyId, objPref.iTag, iMultiTag, ref strError);
                            // A blank lookup falls back to the tag value as text, so
                            // GetTagQryIsGroup always gets a non-empty argument.
                            if (string.IsNullOrWhiteSpace(consigness))
                            {
                                consigness = iMultiTag.ToString();
                            }
                            sTagQry = objBLG1.GetTagQryIsGroup(objPref.iTag, consigness);
                        }
                    }
                    else
                    {
                        // A null tag list returns null to the caller.
                        return null;
                    }
                }
                else
                {
                    int stateCode = 0;
                    // The TryParse result is ignored. An empty or non-numeric old state code
                    // leaves stateCode at 0, which selects the current-GSTIN branch.
                    if (!int.TryParse(objPref.sOLDStateCode, out stateCode)) { }
                    if (DamanDiuFlag == 0 && stateCode>0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = stateCode;
                    }
                    else {
                        sPrefGSTIN = objPref.sGSTIN;
                        // A blank state code gives 0. A non-numeric one throws here and ends in
                        // the catch block.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                    
                }


                string sPath = System.IO.Path.GetTempPath();
                string sLogFile = string.Empty;
                int iFrDamanDiu = 0;
                int iFrTDSTCS = 0;
                string sDateQ = string.Empty;
                // Period mode takes the year from the last four characters and a lower-cased month
                // key from the first three. For example, "Apr 2021" gives year 2021 and key "apr".
                // A blank side leaves its DateTime at the default value.
                if (bForPeriod)
                {
                    long FM = 0, TM = 0;
                    DateTime dtFM = new DateTime(), dtTM = new DateTime();
                    DradeVel.BL.BL_DateTime dateTimeW = new DradeVel.BL.BL_DateTime();
                    if (!string.IsNullOrWhiteSpace(FromPeriod))
                    {
                        FromPeriod = FromPeriod.Trim();
                        int yr = Convert.ToInt32(FromPeriod.Substring(Math.Max(0, FromPeriod.Length - 4)));
                        string FromPeriodM = objBLGen.GetMonthNum(FromPeriod.Substring(0, 3).ToLower());
                        // The range starts on day 1 of the From month.
                        dtFM = new DateTime(yr, Convert.ToInt32(FromPeriodM), 1);
                    }
                    if (!string.IsNullOrWhiteSpace(ToPeriod))
                    {
                        ToPeriod = ToPeriod.Trim();
                        int yrr = Convert.ToInt32(ToPeriod.Substring(Math.Max(0, ToPeriod.Length - 4)));
                        string ToPeriodM = objBLGen.GetMonthNum(ToPeriod.Substring(0, 3).ToLower());
                        // The range ends on the last day of the To month; for Feb 2024,
                        // DaysInMonth gives 29.
                        int Dates = DateTime.DaysInMonth(yrr, Convert.ToInt32(ToPeriodM));
                        dtTM = new DateTime(yrr, Convert.ToInt32(ToPeriodM), Dates);
                    }

                    FM = dateTimeW.DateToInt(dtFM);
                    TM = dateTimeW.DateToInt(dtTM);

                    // A reversed range sets every list on the model to empty and returns the grid
                    // with a message, without calling the fill.
                    if (TM < FM)
                    {
                        ViewBag.Message = "From Period should not exceeds To Period";
                        if (Convert.ToBoolean(Session["bValreNix_Version"]))
                            ViewBag.Version = "Lyte";
                        else
                        {
                            ViewBag.Version = "Focusweb";
                            ViewBag.isFocusX = IsFocusX(objPref);
                        }
                        objG2Data.lstDAAData = new List<GSTR2Report>();
                        objG2Data.lstFIMPCDData = new List<GSTR2Report>();
                        objG2Data.lstRCUR = new List<GSTR2Report>();
                        objG2Data.lstG2Nil = new List<GSTR2Report>();
                        objG2Data.lstG2AP = new List<GSTR2Report>();
                        objG2Data.lstG2APATj = new List<GSTR2Report>();
                        objG2Data.lstMetric = new List<GSTMetrics>();
                        objG2Data.lstG2ITCReversal = new List<GSTR2Report>();
                        objG2Data.lstDNAData = new List<GSTR2Report>();
                        objG2Data.lstMatchedData = new List<GSTR2Report>();
                        objG2Data.lstMismatchedData = new List<GSTR2Report>();
                        ViewBag.iCompId = CompanyId;
                        return PartialView("_GSTR2Grid", objG2Data);
                    }

                    // Only when BL_General.bCrDrbodyFlds is set do the start-date thresholds turn
                    // the flags on. For example, a From month of Mar 2018 sets iFrDamanDiu to 1
                    // and leaves iFrTDSTCS at 0.
                    if (BL_General.bCrDrbodyFlds)
                    {
                        if (dtFM >= new DateTime(2018, 2, 1))
                            iFrDamanDiu = 1;
                        if (dtFM >= new DateTime(2021, 4, 1))
                            iFrTDSTCS = 1;
                    }
                    // FM and TM are compared as integers against iDate in the year-specific header
                    // table, and the clause is passed to FillGSTR2Data as sDateQ.
                    sDateQ = " tCore_Header_" + GetiYearID.iYearID + ".iDate between " + FM + " and " + TM;
                }
                else
                {
                    // Outside period mode, GetSEDatesQry builds the clause from sDate and sets
                    // both flags through ref arguments.
                    sDateQ = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref iFrDamanDiu, ref iFrTDSTCS);
                }

                // The field check depends on iFrDamanDiu, so it must run after the date branch
                // sets that flag.
                StringBuilder strCntDamanDiu = objBLGen.CheckGSTFieldsValid(CompanyId, ref strError, iFrDamanDiu);

                if (strCntDamanDiu != null)
                {
                    // Any non-blank result is written to the GSTMissingFields log. The grid then
                    // returns empty, with the log's temp-folder path in ViewBag.Exception.
                    if (strCntDamanDiu.ToString().Trim() != "")
                    {
                        if (strCntDamanDiu.ToString().Trim() != "")
                            objGSTR1W.LogFile("GSTMissingFields", " GSTMissingFields : " + strCntDamanDiu.ToString(), ref sLogFile);

                        ViewBag.Exception = sPath + @"DradeVelLog\" + sLogFile;
                        ViewBag.CountRows = "";

                        ViewBag.Summarylist = new List<GSTR1Report>();
                        
                        if (Convert.ToBoolean(Session["bValreNix_Version"]))
                            ViewBag.Version = "Lyte";
                        else
                        {
                            ViewBag.Version = "Focusweb";
                            ViewBag.isFocusX = IsFocusX(objPref);
                        }

                        objG2Data.lstDAAData = new List<GSTR2Report>();
                        objG2Data.lstFIMPCDData = new List<GSTR2Report>();
                        objG2Data.lstRCUR = new List<GSTR2Report>();
                        objG2Data.lstG2Nil = new List<GSTR2Report>();
                        objG2Data.lstG2AP = new List<GSTR2Report>();
                        objG2Data.lstG2APATj = new List<GSTR2Report>();
                        objG2Data.lstMetric = new List<GSTMetrics>();
                        objG2Data.lstG2ITCReversal = new List<GSTR2Report>();
                        objG2Data.lstDNAData = new List<GSTR2Report>();
                        objG2Data.lstMatchedData = new List<GSTR2Report>();
                        objG2Data.lstMismatchedData = new List<GSTR2Report>();
                        ViewBag.iCompId = CompanyId;
                        return PartialView("_GSTR2Grid", objG2Data);
                    }
                }


                // The session entries are cleared before the fill, so they hold nothing from an
                // earlier call unless the fill sets them again.
                Session["lstG2B2B"] = null;
                Session["lstG2CDNR"] = null;

                // lstB2BJSON and FilePath come back by ref. FilePath is shown as
                // ViewBag.ValidationLogPath when it is not blank.
                objG2Data = objw.FillGSTR2Data(CompanyId, false, sDateQ, objPref, new List<GSTR2Report>(), new List<GSTR2Report>(), consigness, sDate, LstGSTR1Filter, sTagQry, ref lstB2BJSON, ref FilePath, iFrDamanDiu, iFrTDSTCS, null);

                // Only these seven lists decide the no-data case. When all are empty, the three
                // matching lists are set to empty and the message is shown.
                if (objG2Data.lstDAAData.Count <= 0 && objG2Data.lstFIMPCDData.Count <= 0 && objG2Data.lstRCUR.Count <= 0 && objG2Data.lstG2Nil.Count <= 0 && objG2Data.lstG2AP.Count <= 0 && objG2Data.lstG2APATj.Count <= 0 && objG2Data.lstMetric.Count <= 0)
                {
                    objG2Data.lstDNAData = new List<GSTR2Report>();
                    objG2Data.lstMatchedData = new List<GSTR2Report>();
                    objG2Data.lstMismatchedData = new List<GSTR2Report>();
                    ViewBag.Data = objG2Data;
                    ViewBag.Message = "No focus data found";
                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        ViewBag.Version = "Lyte";
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(objPref);
                    }
                    ViewBag.YearDropDown = sDate;
                    WriteToFile("GSTR2A  Load Data end with no data found", CompanyId);
                    ViewBag.iCompId = CompanyId;   
                    return PartialView("_GSTR2Grid", objG2Data);
                }


                // Convert.ToBoolean gives false for a missing session value, so an unset flag
                // selects "Focusweb" and the isFocusX check.
                if (Convert.ToBoolean(Session["bValreNix_Version"]))
                    ViewBag.Version = "Lyte";
                else
                {
                    ViewBag.Version = "Focusweb";
                    ViewBag.isFocusX = IsFocusX(objPref);
                }
                if (!string.IsNullOrWhiteSpace(FilePath))
                    ViewBag.ValidationLogPath = FilePath;
                ViewBag.Data = objG2Data;
                ViewBag.YearDropDown = sDate;
                WriteToFile("GSTR2A  Load Data end", CompanyId);
                ViewBag.iCompId = CompanyId;       

                return PartialView("_GSTR2Grid", objG2Data);

            }
            catch (Exception exdb)
            {
                WriteToFile("GSTR2A  Load Data end with error", CompanyId);
                // The exception message is appended with a timestamp to Focus8GSTWUI.log, and
                // ViewBag.Message receives the exception object itself.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller]: EditProvAst" + exdb.Message);
                ViewBag.Message = exdb;
                ViewBag.YearDropDown = sDate;
                ViewBag.iCompId = CompanyId;
                // On this path the model is an empty GSTR2Report list rather than the G2OnlineData
                // used on the other paths.
                return PartialView("_GSTR2Grid", new List<GSTR2Report>());
            }
        }
    }
}
