using DradeVel.DataStructs;
using System;
using System.Collections.Generic;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Saves the returns actions chosen for the vouchers (Id the voucher type, Name the voucher
        /// number, Tag the action) as their GSTR-2A filing status, through
        /// BLReturnsFiling.SaveGSTR2AStatus, for the company the program has open; its result.
        /// </summary>
        public int SaveGSTStatus(List<IDNameTag> lstStatus, ref string strError)
        {
            return new BLReturnsFiling().SaveGSTR2AStatus(GetOpenCompanyId(), lstStatus, ref strError);
        }
    }
}
