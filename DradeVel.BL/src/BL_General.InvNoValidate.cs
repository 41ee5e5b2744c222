using System;
using System.Data;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// The GST preference bInvNoValidate of the current year (cGST_Preferences, as
        /// IsItemtypeHSNcodeEnabled reads its flag): when on, the credit/debit note windows take the
        /// original invoice number as typed and do not look it up among the vouchers. Off when the
        /// year has no preferences or the query fails.
        /// </summary>
        public bool IsInvNoValidate()
        {
            bool bInvNoValidate = false;
            try
            {
                string sErr = string.Empty;
                DataSet ds = objBLreg.GetData("SELECT bInvNoValidate FROM cGST_Preferences WHERE iYearId = @iYearId", ref sErr, 0, "@iYearId", GetiYearID.iYearID);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0]["bInvNoValidate"] != DBNull.Value)
                {
                    bInvNoValidate = Convert.ToBoolean(ds.Tables[0].Rows[0]["bInvNoValidate"]);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] IsInvNoValidate : " + ex.Message);
            }
            return bInvNoValidate;
        }
    }
}
