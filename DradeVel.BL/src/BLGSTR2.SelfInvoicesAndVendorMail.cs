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

        /// <summary>
        /// Mails the GSTR-2 reconciliation list written as a PDF (sAttachmentPath) to a vendor
        /// (sEmail): the company and the list (its grid's title) name the mail, and it goes out as
        /// the program's other GST mails do (BLEInvoice.SendEInvoiceEmail). False when it could
        /// not be sent, with the reason in strError.
        /// </summary>
        public bool SendingEmail(string sAttachmentPath, string sEmail, string sCompanyName, string sGridName, ref string strError)
        {
            string sSubject = "GSTR-2 " + sGridName + " invoices - " + sCompanyName;
            string sBody = "Dear Sir/Madam,<br/><br/>Please find attached the " + sGridName + " invoices of GSTR-2 from " + sCompanyName + ".<br/><br/>Regards,<br/>" + sCompanyName;
            if (new BLEInvoice().SendEInvoiceEmail(sEmail, sSubject, sBody, sAttachmentPath) == 1)
                return true;
            strError = "The mail could not be sent to " + sEmail + ".";
            return false;
        }
    }
}
