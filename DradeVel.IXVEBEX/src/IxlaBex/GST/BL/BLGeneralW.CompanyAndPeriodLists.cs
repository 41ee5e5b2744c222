/*
 * Builds the lookup values that GST screens bind to: a three-character company code, the company
 * name chosen through GST preferences, the company and login ids of a session stored in Redis,
 * city and master-entity lists read by SQL, and year, month, quarter and return-table lists worked
 * out from the calendar. The data methods pass the shared strError field by reference to their
 * objBLreg, objBLPreferences and objBLGen calls. Most methods catch every exception, write it to a
 * log file and return an empty, zero or partly filled result instead of throwing. No method here
 * depends on another having been called first.
 */
using DradeVel.BL;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.Transactions.BL;
using Focus.Masters.BL;
using Newtonsoft.Json;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using System.ServiceModel;
using FControls;
using StackExchange.Redis;
using Focus.Transactions.Web;
using Transaction = Focus.Transactions.Web.Transaction;
using SetLog = TelsaRix.Schema.SetLog;

namespace IxlaBex.GST.BL
{
    public partial class BLGeneralW
    {
        /// <summary>
        /// Writes the id as three base-36 digits, most significant first. For 1297: 1297/36/36 = 1
        /// gives '1', 1297%1296/36 = 0 gives '0', 1297%36 = 1 gives '1', so "101". For 46 the
        /// result is "01A". An id of 0 gives an empty string, and a digit value outside 0–36 comes
        /// back from IToC as '\0'.
        /// </summary>
        public string GetCompanyCode(int iCompId)
        {
            if (iCompId != 0)
            {
                return $"{IToC(iCompId / 36 / 36)}" +
                    $"{IToC(iCompId % 1296 / 36)}" +
                    $"{IToC(iCompId % 36)}";
            }
            else 
                {
                return "";
            }
            
        }
        /// <summary>
        /// Maps a digit value to a character by ASCII offset: 0–9 become '0'–'9' (48 + i) and 10
        /// onward become letters from 'A' (65), so 10 is 'A' and 35 is 'Z'.
        /// </summary>
        static char IToC(int i)
        {
            if (i >= 0 && i <= 9) return (char)(48 + i);
            if (i >= 10 && i <= 36) return (char)(65 + i - 10);
            return '\0';
        }
        public string GetGSTINCompanyName(int iCompId)
        {
            // These three lookups sit outside the try block, so an exception they raise reaches
            // the caller instead of being logged.
            int iYearId = GetYearId(iCompId);
            GSTPreferences objPref = objBLPreferences.GetPreferencesDetails(iCompId,iYearId, ref strError);
            List<TagDetails> lstTagdetails = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
            // Stays -1 and is passed unchanged into the multi-entity name lookup.
            Int32 iTagValue = -1;
            string strTagValue = string.Empty;
            try
            {
                // A positive iCDId together with a tag index of 0 or more makes the name come from
                // the tagged multi-entity master; otherwise the company name stored in the
                // preferences is used.
                if (objPref.iCDId > 0 && objPref.iTag > -1)
                {
                    bool bAllBranch = false;
                    strTagValue = objBLGen.GetMultiEnityTagCompanyName(iCompId, objPref.iTag, iTagValue, ref bAllBranch, ref strError);
                    // An empty name from the tag lookup is returned as an empty string rather than
                    // falling back to the preference company name.
                    if (string.IsNullOrEmpty(strTagValue))
                    {
                        return "";
                    }
                }
                else
                {
                    strTagValue = objPref.sCompanyName;
                }
                return strTagValue;
            }
            catch (Exception eX)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW :GetGSTINCompanyName : " + eX.Message);
                // Returns whatever name was set before the failure, which is an empty string if
                // the failure came from the tag lookup.
                return strTagValue;
            }
        }
        /// <summary>
        /// Returns 0 both for the internal session id and for any failure, including a missing
        /// Redis key, because the FaultException thrown below is caught by this method's own catch.
        /// Callers therefore cannot tell an invalid session from the internal one.
        /// </summary>
        public int GetCompanyId(string strSessionId)
        {
            try
            {
                if (strSessionId == "FOCUS_INT_SESSION") return 0;
            // The session is stored under its id as a serialized byte array; a missing key
            // converts to null.
            byte[] Sessiondata = (byte[])Transaction.redis.GetDatabase().StringGet(strSessionId);
            if (Sessiondata == null) throw new FaultException<InvalidSessionException>(new InvalidSessionException("Invalid Session"), new FaultReason("Invalid Session"));
            return ((Session)FConvert.ByteArrayToObject(Sessiondata)).CompanyId;
            }
            catch (Exception eX)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW :GetCompanyId : " + eX.Message);
                return 0;
            }
            
        }
        /// <summary>
        /// Follows the same Redis lookup as GetCompanyId but returns LoginId, and it also returns 0
        /// for the internal session id, a missing key or a failed deserialization.
        /// </summary>
        public int GetLoginId(string strSessionId)
        {
            try
            {
                if (strSessionId == "FOCUS_INT_SESSION") return 0;
            byte[] Sessiondata = (byte[])Transaction.redis.GetDatabase().StringGet(strSessionId);
            if (Sessiondata == null) throw new FaultException<InvalidSessionException>(new InvalidSessionException("Invalid Session"), new FaultReason("Invalid Session"));
            return ((Session)FConvert.ByteArrayToObject(Sessiondata)).LoginId;
            }
            catch (Exception eX)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW :GetLoginId : " + eX.Message);
                return 0;
            }
        }   
        /// <summary>
        /// Reads cities at tree level 0 that are not groups and whose status is neither 1 nor 5,
        /// and maps each row to an id and name pair.
        /// </summary>
        public List<IdNamePair> GetCity()
        {
            List<IdNamePair> objCities = new List<IdNamePair>();

            try
            {
                string strCityName = "select iMasterId,sName from vmCore_City where (iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0";
                // Company id 0 is passed, so the query does not take a company from the caller.
                DataSet dsCityName = objBLreg.GetData(strCityName, ref strError, 0);

                for (int i = 0; i < dsCityName.Tables[0].Rows.Count; i++)
                {
                    IdNamePair objCity = new IdNamePair();
                    objCity.ID = Convert.ToInt32(dsCityName.Tables[0].Rows[i]["iMasterId"]);
                    objCity.Name = dsCityName.Tables[0].Rows[i]["sName"].ToString();
                    objCities.Add(objCity);
                }
                return objCities;
            }
            catch(Exception eX)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetCity: " + eX.Message);
                // On failure this returns the cities added before the error, so the list can be
                // partial.
                return objCities;
            }
        }

        /// <summary>
        /// Returns an empty first entry followed by every year from the start year through the
        /// current calendar year. An input that is missing, not numeric or below 2017 starts the
        /// list at 2017. For example, in 2024 with "2020" the result is "", "2020" … "2024", and a
        /// start year after the current year leaves only "".
        /// </summary>
        public List<string> BindYear(string sAccountingYear = "")
        {
            try
            {
                List<string> objYear = new List<string>();
                BL_Registry objBLReg = new BL_Registry();
                string strYear = string.Empty;

                objYear.Add("");

                bool bCheckYear = false;
                bool bCheck = false;
                string strYear1 = string.Empty;
                DateTime sDate = System.DateTime.Now;
                int iYear = sDate.Year;

                int iStartYear = 0;
                if (int.TryParse(sAccountingYear, out iStartYear))
                {
                    if (iStartYear < 2017)
                    {
                        iStartYear = 2017;
                    }
                }
                else
                {
                    iStartYear = 2017;
                }

                while (!(iYear < iStartYear))
                {
                    objYear.Add(iStartYear.ToString());
                    iStartYear++;
                }

                return objYear;
            }
            catch (Exception eX)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : BindYear: " + eX.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// Builds financial-year names in the form "2021-2022" with 1-based ids. The full range is
        /// listed only when the next year id does not have exactly one preferences row; otherwise
        /// the single current accounting year from the preferences is returned. Any failure,
        /// including missing preferences, leaves the list empty.
        /// </summary>
        public List<IdNamePair> BindcmbYear(int iCompId)
        {
            List<IdNamePair> arYear = new List<IdNamePair>();
            try
            {
                BL_Registry objBLReg = new BL_Registry();
                int iYearId = GetiYearID.iYearID;
                string strYear = string.Empty;
                string strPreference = string.Empty;
                bool bCheckYear = false;
                int iStartYear = 2017;
                int iMonth = 7;

                GSTPreferences objPref = objBLPreferences.GetPreferencesDetails(iCompId,iYearId, ref strError);
                if (objPref != null)
                {
                    strPreference = objPref.sAccountingYear;
                    // An accounting year shorter than four characters throws here, and the catch
                    // then returns an empty list.
                    strPreference = strPreference.Substring(0, 4);
                    if (strPreference != "2017")
                    {
                        iStartYear = Convert.ToInt32(strPreference);
                        iMonth = 4;
                    }
                }

                int iYearIDNext = iYearId + 1;
                // Counts preferences rows for the following year id; the query returns 1 only when
                // exactly one row exists, and bCheckYear is set to true when it does not.
                string strSql = "SELECT case when count(*) = 1 then 1 else 0 end db FROM cGST_Preferences WHERE iYearId =" + iYearIDNext.ToString();
                DataSet ds = objBLReg.GetData(strSql, ref strError, 0);
                if (ds != null)
                {

                    if (ds.Tables[0].Rows.Count > 0)
                        bCheckYear = (Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0 ? false : true);



                    if (bCheckYear && iStartYear < 2017)
                    {
                        iStartYear = 2017;
                        iMonth = 7;
                    }

                }
              
                List<IdNamePair> objYear = new List<IdNamePair>();
                // Null preferences throw here, and the exception is caught, giving an empty
                // result.
                string strCurrentAccountingYear = objPref.sAccountingYear;
                
                if(!string.IsNullOrWhiteSpace(strCurrentAccountingYear))
                {
                    List<string> objYear1 = new List<string>();

                    // iYearId is reused from this point as the end bound in calendar years.
                    iYearId = DateTime.Now.Year;
                    strPreference = strCurrentAccountingYear.Substring(0, 4);
                    int iFirstYear = Convert.ToInt32(strPreference);
                    int iCurrentYear = 0;
                    if (int.TryParse(strPreference, out iCurrentYear))
                    {
                        // Accounting years of 2017 or earlier are listed from 2017.
                        if (iCurrentYear <= 2017)
                        {
                            iCurrentYear = iYearId;
                            iFirstYear = 2017;
                        }
                        
                    }
                    
                    // After March, the financial year that began this calendar year is included.
                    // In June 2024 with "2021-22", the bound is 2025 and the list runs "2021-2022"
                    // … "2024-2025". In March 2024 the list ends at "2023-2024".
                    if(DateTime.Now.Month > 3)
                    {
                        iYearId = iYearId + 1;
                    }
                    if (bCheckYear)
                    {
                        while (!(iYearId <= iFirstYear))
                        {
                            objYear1.Add(iFirstYear.ToString() + "-" + (iFirstYear + 1).ToString());
                            iFirstYear = iFirstYear + 1;
                        }
                    }
                    else
                    {
                        objYear.Add(new IdNamePair { ID = 1, Name = strCurrentAccountingYear });
                    }
                    for (int i = 0; i < objYear1.Count; i++)
                    {
                        objYear.Add(new IdNamePair { ID = i + 1, Name = objYear1[i] });
                    }
                    arYear = objYear;
                }
            }
            catch (Exception eX)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] BindcmbYear : " + eX.Message);
            }
            return arYear;
        }

        /// <summary>
        /// Returns a fixed table list for each screen code: 2, 3, 5, 8, and 9 or 6 share one list.
        /// Any other code returns an empty list. The ids are the table keys and are not contiguous:
        /// screen 2 skips 6, 11 and 12.
        /// </summary>
        public List<IdNamePair> BindTableName(int iscreen)
        {
            List<IdNamePair> objTableName = new List<IdNamePair>();
            try
            {
                if (iscreen == 2)
                {
                    objTableName.Add(new IdNamePair { ID = 1, Name = "3A- Supplies to unregistered persons/consumers (B2C)" });
                    objTableName.Add(new IdNamePair { ID = 2, Name = "3B- Supplies to registered persons (B2B)" });
                    objTableName.Add(new IdNamePair { ID = 3, Name = "3C & 3D- Exports with/without payment of tax (EXP)" });
                    objTableName.Add(new IdNamePair { ID = 4, Name = "3E & 3F- Supplies to SEZ with/without payment of tax (SEZ)" });
                    objTableName.Add(new IdNamePair { ID = 5, Name = "3G- Deemed exports (DE)" });
                    objTableName.Add(new IdNamePair { ID = 7, Name = "3H- Inward supplies attracting reverse charge (RCM)" });
                    objTableName.Add(new IdNamePair { ID = 8, Name = "3I- Import of Services (IMPS)" });
                    objTableName.Add(new IdNamePair { ID = 9, Name = "3J- Import of Goods (IMPG)" });
                    objTableName.Add(new IdNamePair { ID = 10, Name = "3K- Import of goods from SEZ units/developers (IMPG SEZ)" });
                    objTableName.Add(new IdNamePair { ID = 13, Name = "4- Supplies made through e-commerce operators" });
                    objTableName.Add(new IdNamePair { ID = 14, Name = "3B. Amendment regular- registered persons (B2BA)" });
                    objTableName.Add(new IdNamePair { ID = 15, Name = "3BA. Amendment (others)- registered persons (B2BAO)" });
                    objTableName.Add(new IdNamePair { ID = 16, Name = "3EA & 3FA. Amendment- Supplies to SEZ with/without Payment of Tax (SEZA)" });
                    objTableName.Add(new IdNamePair { ID = 17, Name = "3E&3G. Amendment- Deemed exports (DEA)" });
                }
                else if (iscreen == 3)
                {
                    objTableName.Add(new IdNamePair { ID = 1, Name = "3A - (3B) - Supplies from registered persons (B2B) - (From table 3B of ANX-1)" });
                    objTableName.Add(new IdNamePair { ID = 2, Name = "3A-(3E)-SEZ Supplies with payment (SEZWP) - (From table 3k of ANX-1)" });
                    objTableName.Add(new IdNamePair { ID = 3, Name = "3A-(3F)-SEZ Supplies without payment (SEZWOP) -  (From table 3k of ANX-1)" });
                    objTableName.Add(new IdNamePair { ID = 4, Name = "3A - (3G) - Deemed exports (DE) - (From table 3G of ANX-1)" });
                }
                else if (iscreen == 5)
                {
                    // Screens 5 and 8 begin with a blank entry with id 0 as the unselected choice.
                    objTableName.Add(new IdNamePair { ID = 0, Name = "" });
                    objTableName.Add(new IdNamePair { ID = 1, Name = "3A- Supplies to unregistered persons/consumers (B2C)" });
                    objTableName.Add(new IdNamePair { ID = 2, Name = "3B- Supplies to registered persons (B2B) (other than those attracting reverse charge)(including edit/amendment))" });
                    objTableName.Add(new IdNamePair { ID = 3, Name = "3H- Inward supplies attracting reverse charge (RCM)" });
                }
                else if (iscreen == 8)
                {
                    objTableName.Add(new IdNamePair { ID = 0, Name = "" });
                    objTableName.Add(new IdNamePair { ID = 1, Name = "3A- Supplies to unregistered persons/consumers (B2C)" });
                    objTableName.Add(new IdNamePair { ID = 2, Name = "3H- Inward supplies attracting reverse charge (RCM)" });
                }
                else if (iscreen == 9 || iscreen == 6)
                {
                    objTableName.Add(new IdNamePair { ID = 1, Name = "3A - (3B) - Inward Supplies from registered persons (B2B) - (Other than supplies attracting Reverse Charge))" });
                }


            }
            catch (Exception eX)
            {
                // Unlike the other methods here, this one logs through SetLog under a UI tag.
                SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " [frmStatuatoryReturns] BindComboTypeofReturnss : " + eX.Message.ToString());
            }
            return objTableName;
        }

        /// <summary>
        /// Lists months of the financial year that starts in April of iYear, or the quarters of
        /// that year, as 1-based id and name pairs. Month names come from the current culture.
        /// </summary>
        public List<IdNamePair> BindMonth(bool bQarter, int iYear)
        {
            List<IdNamePair> arMonth = new List<IdNamePair>();
            try
            {
                List<string> objMonth = new List<string>();
                int iMonth = System.DateTime.Now.Month;
                int iYear1 = System.DateTime.Now.Year;
                if (!bQarter)
                {
                    int k = 4;
                    // The 2017 year starts at July; loop values 13–15 wrap to January–March of the
                    // following calendar year.
                    if (iYear == 2017) k = 7;
                    for (int i = k; i < 16; i++)
                    {
                        int iValue = 0;
                        if (!(i > 12)) iValue = i;
                        else iValue = i - 12;

                        // This condition holds when iYear is the running financial year, and then
                        // only months up to the current one are kept. In May 2024 with iYear 2024
                        // this gives April and May. In February 2025 with iYear 2024, the third
                        // branch keeps April–December and the second keeps January and February.
                        if ((iYear1 == iYear && iMonth > 3) || (iYear1 == iYear + 1 && iMonth < 4))
                        {
                            if (iMonth > 3 && iValue > 3 && !(iMonth < iValue))
                            {
                                objMonth.Add(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iValue));
                            }
                            else if (iMonth < 4 && iValue < 4 && !(iMonth < iValue))
                            {
                                objMonth.Add(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iValue));
                            }
                            else if (iMonth <= 3 && iValue > 3 && !(iMonth > iValue))
                            {
                                objMonth.Add(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iValue));
                            }
                        }
                        else
                        {
                            // Past and future financial years get all their months.
                            objMonth.Add(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iValue));
                        }
                    }
                }
                else
                {
                    // 2017 has no Quarter 1. Quarter 2 and Quarter 3 are added once the current
                    // month passes June and September of iYear. From January to March of the next
                    // year, or in any later year, Quarters 2–4 are added. For a future iYear only
                    // Quarter 1 is returned.
                    if (iYear != 2017)
                        objMonth.Add("Quarter 1");
                    if (iYear1 == iYear + 1 && iMonth < 4)
                    {
                        objMonth.Add("Quarter 2");
                        objMonth.Add("Quarter 3");
                        objMonth.Add("Quarter 4");
                    }
                    else if (iYear1 == iYear)
                    {
                        if (iMonth > 6)
                            objMonth.Add("Quarter 2");
                        if (iMonth > 9)
                        {
                            objMonth.Add("Quarter 3");
                        }

                    }
                    else if (iYear1 > iYear)
                    {
                        objMonth.Add("Quarter 2");
                        objMonth.Add("Quarter 3");
                        objMonth.Add("Quarter 4");
                    }
                }
                for (int j = 0; j < objMonth.Count; j++)
                {
                    arMonth.Add(new IdNamePair { ID = j + 1, Name = objMonth[j] });
                }
            }
            catch (Exception eX)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] BindMonth : " + eX.Message);
            }
            return arMonth;
        }

        /// <summary>
        /// Returns a blank entry followed by the four financial-year quarters in April-to-March
        /// order.
        /// </summary>
        public List<string> BindQuarter()
        {
            try
            {
                List<string> objYear = new List<string>();
                objYear.Add("");
                objYear.Add("Apr-Jun");
                objYear.Add("Jul-Sep");
                objYear.Add("Oct-Dec");
                objYear.Add("Jan-Mar");
                return objYear;
            }
            catch (Exception eX)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : BindQuarter: " + eX.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// Returns calendar-year quarter names for the year given as text. A non-numeric year
        /// throws inside the try and yields an empty list, and a year of 0 or less also returns an
        /// empty list.
        /// </summary>
        public List<string> BindQuarterChange(string year, bool bLoad = false)
        {
            List<string> arQuarter = new List<string>();
            try
            {
                int iYear = Convert.ToInt32(year);
                if (iYear > 0)
                {
                    DateTime dDate = System.DateTime.Now;
                    int iMonth = dDate.Month;
                    int iYear1 = dDate.Year;


                    int iCurrYr;
                    iCurrYr = 2017;

                    iCurrYr = Convert.ToInt32(iYear);
                    // With bLoad, or for a past year other than 2017, all four quarters are listed
                    // from Jan-Mar. Without bLoad, 2017 lists only Jul-Sep and Oct-Dec.
                    if (bLoad || iCurrYr < iYear1 && iCurrYr != 2017)
                    {
                        arQuarter.Add("Jan-Mar");
                        arQuarter.Add("Apr-Jun");
                        arQuarter.Add("Jul-Sep");
                        arQuarter.Add("Oct-Dec");
                    }
                    else if (iCurrYr == 2017)
                    {
                        arQuarter.Add("Jul-Sep");
                        arQuarter.Add("Oct-Dec");
                    }
                    else
                    {
                        // For the current or a future year, quarters are added cumulatively by the
                        // current month: in August the result is Jan-Mar, Apr-Jun and Jul-Sep.
                        // From October on, Oct-Dec is followed by a second Jan-Mar.
                        if (!(iMonth < 1))
                            arQuarter.Add("Jan-Mar");
                        if (!(iMonth < 4))
                            arQuarter.Add("Apr-Jun");
                        if (!(iMonth < 7))
                            arQuarter.Add("Jul-Sep");
                        if (!(iMonth < 10))
                        {
                            arQuarter.Add("Oct-Dec");

                            if (!(iMonth < 1))
                                arQuarter.Add("Jan-Mar");
                        }
                    }
                }
            }
            catch (Exception eX)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : BindQuarterChange: " + eX.Message);
                return new List<string>();
            }
            return arQuarter;
        }
        /// <summary>
        /// Reads the active root-level rows of the named master table for the company and returns
        /// them with a blank option first. On a rejected name or an error, the returned
        /// MultiEntity's list is left unset.
        /// </summary>
        public MultiEntity GetMultiEntityData(int iCompId, string sTableName)
        {
            MultiEntity objMultiData = new MultiEntity();
            try
            {
                // The table name is concatenated into the SQL text below, so only letters, digits,
                // underscores, dots and square brackets are accepted; anything else, or an empty
                // name, returns at once.
                if (string.IsNullOrEmpty(sTableName) || !Regex.IsMatch(sTableName, @"^[A-Za-z0-9_\.\[\]]+$"))
                {
                    return objMultiData;
                }
                List<MultiEntity> lstSelectedMultiEntityData = new List<MultiEntity>();
                List<MultiEntity> lstMultiEntityData = new List<MultiEntity>();
                DataSet ds = objBLreg.GetData("select iMasterId,sName,sCode from " + sTableName + " where (iStatus <> 1 and iStatus <> 5) and iTreeId = 0", ref strError,
                  iCompId);

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    MultiEntity objMulti = new MultiEntity();
                    objMulti.iMasterId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"].ToString());
                    objMulti.sName = ds.Tables[0].Rows[i]["sName"].ToString();
                    objMulti.sCode = ds.Tables[0].Rows[i]["sCode"].ToString();
                    lstMultiEntityData.Add(objMulti);
                }
                // The blank placeholder with id 0 is prepended only when no fetched row already
                // has a blank name. This keeps a second empty choice out of the list.
                if (lstMultiEntityData.Where(x => string.IsNullOrWhiteSpace(x.sName)).Count() <= 0)
                {
                    lstSelectedMultiEntityData.Add(new MultiEntity { iMasterId = 0, sName = "", sCode = "" });
                }
                lstSelectedMultiEntityData = lstSelectedMultiEntityData.Concat(lstMultiEntityData).ToList();
                objMultiData.MultiEntityData = lstSelectedMultiEntityData;
                return objMultiData;
            }
            catch (Exception eX)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetMultiEntityData: " + eX.Message);
                    return objMultiData;
            }
        }
    }
}
