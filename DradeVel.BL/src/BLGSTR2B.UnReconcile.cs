using DradeVel.DataStructs;
using System.Collections.Generic;

namespace DradeVel.BL
{
    public partial class BLGSTR2B
    {
        /// <summary>
        /// The vouchers of the web GSTR-2B unreconciled page (032's GSTController.GSTR2BUnreconciledData) as 015's
        /// unreconciled screen reads them without a statement file: GetGSTR2BData with reco type 1
        /// (the books alone) over the period's return months and dates (sSEDates), under the
        /// multi-entity tag query and the filter; its FocusData are the period's vouchers. The check
        /// log of vouchers that failed comes back in sLogFile.
        /// </summary>
        public G2BITC GetGSTRUnReconcileData(int iCompanyId, int iYearId, GSTPreferences objPref, List<string> lstReturnPeriod, string sSEDates, string sTagQry, GSTR1Filter _Filter,
            int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, ref string sLogFile)
        {
            return GetGSTR2BData(iCompanyId, iYearId, 1, 0, objPref, "Date Range", string.Empty, lstReturnPeriod, sSEDates, sTagQry, _Filter, iEnableCrDrBodyFldsQuery, iAggregateTurnover,
                null, false, null, null, ref sLogFile);
        }
    }
}
