using DradeVel.DataStructs;
using DradeVel.IXVEBEX;

namespace NorvaRa.Controllers
{
    /// <summary>
    /// GetPrev3BQMData, which GSTController.GSTR3BMonthComparison's month comparison calls and no piece holds: the
    /// GSTR-3B of the period compared against, read as the selected period is (GSTR3BW's
    /// FillGSTR3BData), its filed-date message coming back in sMessage.
    /// </summary>
    public partial class GSTController
    {
        private G3BData GetPrev3BQMData(int iCompanyId, string sMultiEntityInitial, string sDateMonth, GSTPreferences objPref, int iTagValue, int iPrefPlaceofSupply, string sCustFilterQry, ref string sMessage, bool bFileDate)
        {
            int iSfrm = 0, iSto = 0;
            string sDaterange = objBLG1.GetSEDatesQry(sDateMonth.Replace(" ", ""), ref iSfrm, ref iSto);
            return new GSTR3BW().FillGSTR3BData(iCompanyId, sMultiEntityInitial, sDaterange, sDateMonth, objPref, iTagValue, iPrefPlaceofSupply, sCustFilterQry, ref sMessage, iSfrm, iSto, false, bFileDate, "");
        }
    }
}
