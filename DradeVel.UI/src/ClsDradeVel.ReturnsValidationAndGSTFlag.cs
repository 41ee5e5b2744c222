/*
 * Checks and updates GST data around transactions of return vouchers. The first method reads the
 * document number, date and amount from a voucher's extra header fields and asks GetCNDNReturnsLog
 * to compare them with the transaction date. The second method clears a GST filing status for a
 * mapped voucher. Both methods get the company id from application properties, share the
 * business-layer objects objBLPref and objBLGen and the sError field, and report exceptions
 * through a message box and the Focus8GSTUI.log file.
 */
using System;
using System.Linq;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {

        #region -- GST Transactions --

        /// <summary>
        /// Returns false only when GetCNDNReturnsLog gives a non-empty message or an exception is
        /// thrown. Every other path returns true, including a null preferences object, an iCDId of
        /// zero or less, a true bValidations, and a voucher type that is not a return.
        /// </summary>
        public bool ValidateReturnsData(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {
                GSTPreferences objGSTPref = new GSTPreferences();

                int iYearId = GetiYearID.iYearID;
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);

                objGSTPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);

                if (objGSTPref != null)
                {
                    if (objGSTPref.iCDId > 0 && objGSTPref.bValidations == false)
                    {
                        int iVType = objTrans.Header.VoucherType;
                        // A result greater than zero marks the voucher type as a sales or purchase
                        // return. Zero or less skips the check.
                        int iRtnType = objBLPref.IsSalesorPurRtns(iCompId, iVType);

                        // Validate on Rtns Invs
                        if (iRtnType > 0)
                        {
                            string strDN = string.Empty;
                            int iDNDate = 0;
                            decimal dDNAmt = 0;

                            int inumId = objBLGen.getFieldId(iCompId, iVType, "inum", 1);
                            // Bit 0x4000000 is set on each field id so it can be compared with the
                            // ID values stored in HeaderExtra. The same is done for idtId and
                            // iGSTAmt.
                            inumId = inumId | 0x4000000;
                            int idtId = objBLGen.getFieldId(iCompId, iVType, "idt", 1);
                            idtId = idtId | 0x4000000;
                            int iGSTAmt = objBLGen.getFieldId(iCompId, iVType, "val", 1);
                            iGSTAmt = iGSTAmt | 0x4000000;

                            // Fields that are not found keep their defaults: an empty string, 0
                            // and 0. If an id appears more than once, the last matching row wins.
                            for (int iRowCnt = 0; iRowCnt < objTrans.HeaderExtra.Count(); iRowCnt++)
                            {
                                if (objTrans.HeaderExtra[iRowCnt].ID == inumId)
                                {
                                    strDN = Convert.ToString(objTrans.HeaderExtra[iRowCnt].Tag);
                                }
                                else if (objTrans.HeaderExtra[iRowCnt].ID == idtId)
                                {
                                    iDNDate = Convert.ToInt32(objTrans.HeaderExtra[iRowCnt].Tag);
                                }
                                else if (objTrans.HeaderExtra[iRowCnt].ID == iGSTAmt)
                                {
                                    dDNAmt = Convert.ToDecimal(objTrans.HeaderExtra[iRowCnt].Tag);
                                }
                            }

                            // The message is built from the transaction date together with the
                            // values collected above. The message box is shown only when the
                            // message is non-empty.
                            string strMsg = GetCNDNReturnsLog(objTrans.Header.Date, strDN, iDNDate, dDNAmt);

                            if (!string.IsNullOrEmpty(strMsg))
                            {
                                FControls.FMessageBox.Show(strMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }

                            return true;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                FControls.FMessageBox.Show(exp.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : " + exp.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true both when the voucher type is unmapped and after the reset call. Only an
        /// exception returns false.
        /// </summary>
        public bool ResetGSTFlag(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {
                int iCmpId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                string sVTName = string.Empty;
                int iVType = objTrans.Header.VoucherType;
                string sVNo = objTrans.Header.DocNo;

                // IsVoucherMapped fills sVTName by reference. An unmapped type is logged and
                // treated as success, so no status is reset.
                bool bVValid = objBLGen.IsVoucherMapped(iVType, ref sVTName);

                if (!bVValid)
                {
                    FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ResetGSTFlag : Voucher mapping not exists");
                    return true;
                }

                // Need to Set flag if it deleted from returns
                if (iVType > 0)
                {
                    BLReturnsFiling objReturns = new BLReturnsFiling();

                    // The voucher is identified by company, voucher type and document number. Any
                    // error is reported through sError and does not change the return value.
                    objReturns.ResetGSTFilingStatus(iCmpId, iVType, sVNo, ref sError);
                }

                return true;
            }
            catch (Exception exp)
            {
                FControls.FMessageBox.Show(exp.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] ResetGSTFlag : " + exp.Message);
                return false;
            }
        }

        #endregion

    }
}
