using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Web;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Marks the vouchers whose return JSON was generated (Id the voucher type, Name the voucher
        /// number, Tag "JSON Generated") with the filing status 1, the status the GSTR-1 upload gives
        /// the vouchers it sends and GetSaveFilingStatusVouchers reads as uploaded, through
        /// BLReturnsFiling.SaveReturnsFilingStatus, for the company the program has open; its result.
        /// </summary>
        public int SaveGSTFilingStatus(List<IDNameTag> lstStatus, ref string strError)
        {
            return new BLReturnsFiling().SaveReturnsFilingStatus(GetOpenCompanyId(), 1, lstStatus, ref strError);
        }

        /// <summary>
        /// The company the program has open: the web session's under ASP.NET (as GETFocus_CDID tells
        /// the two apart), else the WPF program's.
        /// </summary>
        private static int GetOpenCompanyId()
        {
            if (HttpRuntime.AppDomainId != null)
            {
                return Convert.ToInt32(HttpContext.Current.Session["CompanyId"]);
            }
            return Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
        }
    }
}
