/*
 * Tests one bit of a company's implemented-modules value and caches the answer per company id in
 * m_lstSubLedger, so only the first lookup for a company reaches the database.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz 
    {
        #region "Helper Methods"
        private bool IsSubLedger(int iCompId, Microsoft.Practices.EnterpriseLibrary.Data.Database objDB)
        {
            // A cached entry keeps the boolean answer in Tag.
            IdNamePair[] objSubLedger = m_lstSubLedger.Where(p => p.ID == iCompId).ToArray();
            if (objSubLedger.Length > 0)
                return Convert.ToBoolean(objSubLedger[0].Tag);
            else
            {
                // Reads iModulesImplemented for the company's year id without waiting on locks;
                // any nonzero result of the AND with 524288 gives true.
                bool bIsSubLedger = (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, String.Format("select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = {0}", FConvert.GetYearId(iCompId)))) & 524288) > 0;
                // Caches the result so later calls skip the query.
                m_lstSubLedger.Add(new IdNamePair { ID = iCompId, Tag = bIsSubLedger });
                return bIsSubLedger;
            }
        }
        #endregion
    }
}
