using System;
using System.Collections.Generic;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The GSTR-9A tables month by month for the monthly workbook (ExportToExcelMonthly): each
    /// month of the financial year ("2019-2020": April 2019 to March 2020) filled as
    /// FillGSTR9AData fills the year, from that month's vouchers, keyed by its month name as the
    /// workbook reads it, and after each quarter's last month the quarter ("Q" + the month, its
    /// quarter groups). Null when the preferences cannot be read.
    /// </summary>
    public partial class GSTR9AW
    {
        public GSTR9ADataListM GetGSTR9AMonthlyData(int iCompanyId, string sYear, int foptMultyEntiyTag, int iCompoundingTaxpayer, int iRateofTax, int prefPOS)
        {
            try
            {
                GSTPreferences objPref = objBLPref.GetPreferencesDetails(iCompanyId, FConvert.GetYearId(iCompanyId), ref sError);
                if (objPref == null)
                {
                    return null;
                }
                string[] arrFY = sYear.Replace(" ", "").Split('-');
                int iStartYear = Convert.ToInt32(arrFY[0]);
                GSTR9ADataListM lstData = new GSTR9ADataListM
                {
                    lst6 = new List<GSTR9DGV>(), lst7 = new List<GSTR9DGV>(), lst8 = new List<GSTR9DGV>(), lst9 = new List<GSTR9DGV>(), lst10 = new List<GSTR9DGV>(),
                    lst14 = new List<GSTR9DGV>(), lst15 = new List<GSTR9DGV>(), lst16 = new List<GSTR9DGV>(), lst17 = new List<GSTR9DGV>()
                };
                for (int iMonth = 4; iMonth < 16; iMonth++)
                {
                    int iCalendarMonth = ((iMonth - 1) % 12) + 1;
                    int iYear = iMonth > 12 ? iStartYear + 1 : iStartYear;
                    string sFrom = "01-" + iCalendarMonth.ToString("00") + "-" + iYear;
                    string sTo = DateTime.DaysInMonth(iYear, iCalendarMonth).ToString("00") + "-" + iCalendarMonth.ToString("00") + "-" + iYear;
                    string sMonthError = string.Empty;
                    LstGSTR9A objG9A = FillGSTR9AData(iCompanyId, sYear, objPref, foptMultyEntiyTag, iCompoundingTaxpayer, iRateofTax, prefPOS, sFrom, sTo, ref sMonthError);
                    AddPeriod(lstData, objBLGen.GetMonthFromApr(iMonth), objG9A);
                    if (iCalendarMonth % 3 == 0)
                    {
                        // The workbook's quarter group after a quarter's last month ("Q" + the month), from the quarter's vouchers.
                        AddPeriod(lstData, "Q" + iCalendarMonth, FillGSTR9AData(iCompanyId, sYear, objPref, foptMultyEntiyTag, iCompoundingTaxpayer, iRateofTax, prefPOS, "01-" + (iCalendarMonth - 2).ToString("00") + "-" + iYear, sTo, ref sMonthError));
                    }
                }
                return lstData;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] GetGSTR9AMonthlyData :" + ex.Message);
                return null;
            }
        }

        private static void AddPeriod(GSTR9ADataListM lstData, string sMonth, LstGSTR9A objG9A)
        {
            Func<List<DGVGSTR9>, GSTR9DGV> Month = l => new GSTR9DGV { sMonth = sMonth, lstG9A = l };
            lstData.lst6.Add(Month(objG9A.gvPTII6));
            lstData.lst7.Add(Month(objG9A.gvPTII7));
            lstData.lst8.Add(Month(objG9A.gvPTII8));
            lstData.lst9.Add(Month(objG9A.gvPTIII9));
            lstData.lst10.Add(Month(objG9A.gvPTIV));
            lstData.lst14.Add(Month(objG9A.gvPT14));
            lstData.lst15.Add(Month(objG9A.gvPT15));
            lstData.lst16.Add(Month(objG9A.gvPT16));
            lstData.lst17.Add(Month(objG9A.gvPT17));
        }
    }
}
