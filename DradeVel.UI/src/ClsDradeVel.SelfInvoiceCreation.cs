/*
 * Sets up reverse-charge self-invoicing for a company and then posts the mapped vouchers through
 * PostURDVouchersData. It first installs triggers for the mapped voucher types and then makes sure
 * one voucher definition with the RCM abbreviation exists for the current year, creating it if
 * absent. Each failure is reported in a message box, and the integer result tells the caller what
 * happened.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;
using System.IO.Compression;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Returns -1 when no voucher types are mapped and 0 when creation, validation or any call
        /// throws. Otherwise it returns the value from PostURDVouchersData.
        /// </summary>
        public int CreateSelfInvoices(int iComapnyId,List<IdNameTag> lstRCMVTypes,bool bRCMMonthly, int iRCMEnableAppDate)
        {
            try
            {
                int iValue = 0;
                int iPostedURD = 0;
                if (lstRCMVTypes.Count > 0)
                {
                    // Triggers are installed on every call with a non-empty list, before the
                    // voucher definition is checked, so they are kept even if a later step fails.
                    objBLPref.InsertRCMTriggers(iComapnyId, lstRCMVTypes, "");
                    // The voucher table name carries the current year id, so the RCM definition is
                    // looked up per year.
                    string sQry = "select Count(iVoucherType) iVoucherType  from cCore_Vouchers_" + iYearid.ToString() + " where sAbbr = 'RCM'";
                    int iCount = objBLReg.GetExecuteScalar(iComapnyId, sQry, ref sError);
                    if (iCount == 0)
                    {
                        // Only a return of 1 counts as success; any other value falls to the
                        // failure message.
                        iValue = objBLPref.CreateRCMSelfInvoices(iYearid, iComapnyId);
                        if (iValue == 1)
                        {
                            FControls.FMessageBox.Show("RCM Self Invoice is created successfully", "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            iPostedURD = PostURDVouchersData(lstRCMVTypes, bRCMMonthly, iRCMEnableAppDate);
                            return iPostedURD;
                        }
                        else
                        {
                            FControls.FMessageBox.Show("RCM Self Invoice creation was failed", "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            return 0;
                        }
                    }
                    else
                    {
                        // The mask keeps only the high byte, so a type such as 0x1512 passes
                        // because it equals 5376 (0x1500) after masking.
                        string sqry = "select Count(iVoucherType) iVoucherType from  cCore_Vouchers_" + iYearid.ToString() + " where iVoucherType&0xff00 = 5376 and iVouchertype = (select iVoucherType from cCore_Vouchers_" + iYearid.ToString() + " where sAbbr = 'RCM' )";
                        int iCt = objBLReg.GetExecuteScalar(iComapnyId, sqry, ref sError);
                        // A count other than one means the RCM abbreviation belongs to a voucher that
                        // is not a self-invoice type, or several rows share the RCM self-invoice type.
                        // Posting is refused rather than picking one of them.
                        if (iCt != 1)
                        {
                            FControls.FMessageBox.Show("RCM Self Invoice creation was failed due to duplicate abbrevations ", "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            return 0;
                        }
                        iPostedURD = PostURDVouchersData(lstRCMVTypes, bRCMMonthly, iRCMEnableAppDate);
                        return iPostedURD;
                    }
                }
                else
                {
                    FControls.FMessageBox.Show("RCM vouchers are not mapped,first map the RCM vouchers", "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return -1;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions also return 0, so callers cannot tell them apart from a failed
                // creation, but the log entry records the exception message with a timestamp.
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] CreateSelfInvoices : " + ex.Message);
                return 0;
            }

        }
    }
}
