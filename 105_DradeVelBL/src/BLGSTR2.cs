using System;
using System.Data;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The members of BLGSTR2 that its callers use and no piece of 013 holds.
    /// </summary>
    public partial class BLGSTR2
    {
        /// <summary>
        /// The unregistered dealers' reverse-charge purchases that self invoices already cover, as
        /// a sub-query of "abbreviation:voucher number" texts: the VNO field of the self invoice
        /// voucher (abbreviation RCM) holds the purchase it was made for in that form (as the
        /// GSTR-3B self-invoice report splits it). Without a self invoice voucher type (or
        /// bOnlyPeriod with no period) the text is empty and nothing is left out. With
        /// bOnlyPeriod only the self invoices dated in the period (sSEDate) count.
        /// </summary>
        public string GetG2SelfInvoicesQry(int iCompId, bool bOnlyPeriod, string sSEDate, string sCustFilterQry, ref string strError)
        {
            try
            {
                int iSelfInvVT = objBLGen.GetVoucherTypebyAbbr(iCompId, "RCM");
                if (iSelfInvVT <= 0 || (bOnlyPeriod && string.IsNullOrEmpty(sSEDate)))
                {
                    return string.Empty;
                }
                int iYearId = GetiYearID.iYearID;
                string sQry = string.Format("SELECT tbody.VNO FROM tCore_Header_{0} JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId"
                    + " JOIN tCore_Data{1}_{0} tbody ON tbody.iBodyId = tCore_Data_{0}.iBodyId"
                    + " WHERE tCore_Header_{0}.iVoucherType = {1} AND tCore_Header_{0}.bVersion = 0 AND ISNULL(tbody.VNO, '') <> ''", iYearId, iSelfInvVT);
                if (bOnlyPeriod)
                {
                    sQry += " AND " + sSEDate;
                }
                return sQry;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] GetG2SelfInvoicesQry : " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// The e-mail address of the customer/vendor account of the name and GSTIN (sEMail of the
        /// account master); empty when there is none, with a failure's reason in strError.
        /// </summary>
        public string GetCustomerEmailId(int iCompId, string sAccountName, string sGSTIN, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData("SELECT TOP 1 ISNULL(sEMail, '') FROM vmCore_Account WHERE sName = @sName AND ISNULL(GSTIN, '') = @GSTIN",
                    ref strError, iCompId, "@sName", sAccountName ?? string.Empty, "@GSTIN", sGSTIN ?? string.Empty);
                return ds == null || ds.Tables[0].Rows.Count == 0 ? string.Empty : Convert.ToString(ds.Tables[0].Rows[0][0]);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] GetCustomerEmailId : " + ex.Message);
                return string.Empty;
            }
        }
    }
}
