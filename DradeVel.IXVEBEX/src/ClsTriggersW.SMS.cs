using System;
using System.Data;
using DradeVel.BL;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The members of ClsTriggersW that 032's GSTTriggersController.AlertAndVersionChecks calls (a voucher's SMS to its
    /// customer or vendor, the voucher type's terms and conditions) and no piece holds: the voucher type's
    /// SMS and terms settings as the preferences keep them (PreferenceVM.GETGSTVoucherSettings,
    /// cGST_Enable_CoreVouchersettings), the account's mobile number and type (vmCore_Account, as
    /// DataImportExportW and BL_General.GetAccountMasterDetails read them) and the voucher's value (as
    /// BLPreferences reads a voucher's invoice value).
    /// </summary>
    public partial class ClsTriggersW
    {
        /// <summary>
        /// An account's type and mobile number (empty when none, or '0').
        /// </summary>
        public class CustomerSMS
        {
            public int iAccountType { get; set; }
            public string sMobileNo { get; set; }
        }

        /// <summary>
        /// True when SMS is enabled for the voucher type in the preferences; sURL is its SMS URL. A failed
        /// read answers false.
        /// </summary>
        public bool IsSMSEnableForVoucher(int iCompanyId, int iVoucherType, int iYearId, ref string sURL, ref string sMessage)
        {
            GSTVoucherSettings objSettings = new PreferenceVM().GETGSTVoucherSettings(iCompanyId, iYearId, iVoucherType);
            if (objSettings == null)
            {
                return false;
            }
            sURL = objSettings.sSMSUrl;
            return objSettings.bSMS;
        }

        /// <summary>
        /// The voucher type's terms and conditions kept in the preferences (empty when none).
        /// </summary>
        public string GetTandCsValue(int iCompanyId, int iVoucherType, int iYearId)
        {
            GSTVoucherSettings objSettings = new PreferenceVM().GETGSTVoucherSettings(iCompanyId, iYearId, iVoucherType);
            return objSettings == null ? string.Empty : objSettings.sTermsandConditions;
        }

        /// <summary>
        /// The account's type and mobile number; null with the reason in sMessage when the read fails.
        /// </summary>
        public CustomerSMS GETCustVendMobileNo(int iCompanyId, int iAccountId, ref string sMessage)
        {
            DataSet ds = objBLreg.GetData("select iAccountType, case when MobileNumber = '0' then '' else ISNULL(MobileNumber,'') end MobileNumber from vmCore_Account where iMasterId = @iMasterId",
                ref sMessage, iCompanyId, "@iMasterId", iAccountId);
            if (ds == null)
            {
                return null;
            }
            CustomerSMS objCustomer = new CustomerSMS { sMobileNo = string.Empty };
            if (ds.Tables[0].Rows.Count > 0)
            {
                objCustomer.iAccountType = Convert.ToInt32(ds.Tables[0].Rows[0]["iAccountType"]);
                objCustomer.sMobileNo = Convert.ToString(ds.Tables[0].Rows[0]["MobileNumber"]);
            }
            return objCustomer;
        }

        /// <summary>
        /// The value of the voucher (type and number) on the account's line, as BLPreferences reads a
        /// voucher's invoice value (its current, unsuspended version); 0 when it is not found, with the
        /// reason in sMessage when the read fails.
        /// </summary>
        public decimal GetNetAmount(int iCompanyId, int iYearId, int iVoucherType, string sDocNo, int iAccountId, ref string sMessage)
        {
            DataSet ds = objBLreg.GetData("select ABS(d.mAmount2) InvoiceValue from tCore_Header_" + iYearId + " h join tCore_Data_" + iYearId + " d on d.iHeaderId = h.iHeaderId" +
                " where h.iVoucherType = @iVoucherType and h.sVoucherNo = @sVoucherNo and d.iBookNo = @iBookNo and h.bVersion = 0 and h.bSuspended = 0",
                ref sMessage, iCompanyId, "@iVoucherType", iVoucherType, "@sVoucherNo", sDocNo, "@iBookNo", iAccountId);
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                return 0;
            }
            return Convert.ToDecimal(ds.Tables[0].Rows[0]["InvoiceValue"]);
        }
    }
}
