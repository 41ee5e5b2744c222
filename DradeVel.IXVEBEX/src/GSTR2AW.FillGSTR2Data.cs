using DradeVel.BL;
using DradeVel.DataStructs;
using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {
        /// <summary>
        /// The web GSTR-2A page's reconciliation of a period (sSEDates, the month sDate or the
        /// for-period range) with the downloaded invoices (lstB2B) and notes (lstCDNR), as the
        /// desktop screen's: BLGSTR2.GetGSTR2AReconciliationData, under the multi-entity tag query
        /// (sTagQry; sTagMasterIds are its tags) and the page's filter. The vouchers' check log comes
        /// back in sLogFile, the invoices for the return's JSON in lstB2BJSON. bDetailedView (the
        /// detailed view's call) reads the same data. The invoices are also kept for GenerateJson
        /// (lstB2BJs), as the desktop screen keeps them.
        /// </summary>
        public G2OnlineData FillGSTR2Data(int iCompanyId, bool bDetailedView, string sSEDates, GSTPreferences objPref, List<GSTR2Report> lstB2B, List<GSTR2Report> lstCDNR, string sTagMasterIds,
            string sDate, List<GSTR1Filter> lstGST1AFilter, string sTagQry, ref List<B2BIMPRCMInvoices> lstB2BJSON, ref string sLogFile, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, GSTR2ForPeriod objForPeriod)
        {
            G2Data = objBLG2.GetGSTR2AReconciliationData(iCompanyId, objPref, lstB2B, lstCDNR, sSEDates, sTagQry, sDate, lstGST1AFilter, iEnableCrDrBodyFldsQuery, iAggregateTurnover, objForPeriod, ref sLogFile);
            lstB2BJSON = G2Data.lstB2BJSON;
            lstB2BJs = G2Data.lstB2BJSON;
            return G2Data;
        }
    }
}
