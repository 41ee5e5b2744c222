using System;
using System.Data;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Whether the port code is one of the port codes the module keeps (cGST_PortCodes, which
        /// BLPreferences.Savedata_FromPortcodeExcel loads and the update-masters page adds to); the
        /// voucher checks refuse an export's port code that is not. False when the query fails
        /// (the table is missing or the server cannot be reached).
        /// </summary>
        public bool IsPortCodeExists(int iCompanyId, string sPortCode)
        {
            string sError = string.Empty;
            DataSet ds = objBLreg.GetData("if object_id('cGST_PortCodes') is not null select count(1) iCount from cGST_PortCodes where sPortCode = @sPortCode",
                ref sError, iCompanyId, "@sPortCode", sPortCode ?? string.Empty);
            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && Convert.ToInt32(ds.Tables[0].Rows[0]["iCount"]) > 0;
        }
    }
}
