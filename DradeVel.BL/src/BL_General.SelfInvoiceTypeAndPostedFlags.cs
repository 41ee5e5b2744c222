using System.Data;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The RCM self-invoice voucher type and the posted flags of the GST preferences
    /// (cGST_Preferences) that the preferences' RCM posting reads and sets.
    /// </summary>
    public partial class BL_General
    {
        /// <summary>
        /// The self-invoice voucher type of the year ("Self Invoices", as
        /// BLPreferences.CreateRCMSelfInvoices creates it); 0 when there is none.
        /// </summary>
        public int CheckSelfInvoiceVoucherExists(int iCompId, int iYearId)
        {
            string strError = string.Empty;
            DataSet ds = new BL_Registry().GetData(string.Format("select iVoucherType from cCore_Vouchers_{0} where sName = 'Self Invoices'", iYearId), ref strError, iCompId);
            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 ? System.Convert.ToInt32(ds.Tables[0].Rows[0]["iVoucherType"]) : 0;
        }

        /// <summary>
        /// Marks the self invoices of the current year's preferences as posted: the monthly ones
        /// (bRCMMonthly) with the date they apply from, else the daily ones. The company is the
        /// one of sCompanyCode when it is given (the screen), else iCompId (the web part). The
        /// preferences updated; 0 when none was or the update failed.
        /// </summary>
        public int GetUpdateSelfInvoicePosted(string sCompanyCode, bool bRCMMonthly, int iAppDate, int iCompId)
        {
            string strError = string.Empty;
            if (!string.IsNullOrEmpty(sCompanyCode))
            {
                iCompId = FConvert.CompanyIdFromCode(sCompanyCode);
            }
            DataSet ds = new BL_Registry().GetData((bRCMMonthly ? "update cGST_Preferences set bMonthlySelfInvoicesPosted = 1, iRCMMonthlyAppDate = @iAppDate"
                : "update cGST_Preferences set bSelfInvoicesPosted = 1") + " where iCompanyId = @iCompanyId and iYearId = @iYearId select @@ROWCOUNT iUpdated",
                ref strError, iCompId, "@iAppDate", iAppDate, "@iCompanyId", iCompId, "@iYearId", FConvert.GetYearId(iCompId));
            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 ? System.Convert.ToInt32(ds.Tables[0].Rows[0]["iUpdated"]) : 0;
        }
    }
}
