/*
 * Gathers reverse-charge purchase and payment voucher rows for a date window and checks each
 * voucher for rule violations. It then writes those violations to a log file, or it posts
 * self-invoices and resets small totals through BLPreferences. PostURDVouchersData drives the
 * whole run. It calls GetTagGroupidByGSTIN to group rows under the nearest tag master that carries
 * a GSTIN, and RCMUploadLog to write validation messages. Callers read the outcome from the return
 * code: 0 means failure or nothing posted, 1 means posted, 2 means no data and 3 means a
 * validation log was written.
 */
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.Transactions.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

namespace DradeVel.IXVEBEX
{
    public class RCM
    {
        private DradeVel.BL.BLPreferences objBLPref = new DradeVel.BL.BLPreferences();
        /// <summary>
        /// Receives error text from BL calls and is shared by every method, so each call overwrites
        /// the previous message.
        /// </summary>
        private string sError = string.Empty;
        private DradeVel.BL.BL_General objBLGen = new DradeVel.BL.BL_General();
        /// <summary>
        /// Read once, when the instance is constructed, from the static year holder.
        /// </summary>
        int iYearid = DradeVel.BL.GetiYearID.iYearID;
        DradeVel.BL.BL_Registry objBLReg = new DradeVel.BL.BL_Registry();
        private DradeVel.BL.BL_DateTime objBLDate = new DradeVel.BL.BL_DateTime();

        /// <summary>
        /// The results of validation or posting come back as codes; sMessage carries the error or
        /// status text, and sLogPath is set only when a validation log is written.
        /// </summary>
        public int PostURDVouchersData(int iCompanyId, List<IdNameTag> lstRCMVTypes, bool bRCMMonthly, int iRCMEnableAppDate,
            DradeVel.DataStructs.TransVoucherW objTransVoucherW, ref string sMessage, ref string sLogPath)
        {
            try
            {
                string sExp = string.Empty;
                string sVoucherTypes = string.Empty;
                bool bTag = false;
                string TaxId = string.Empty;
                string TaxTypeId = string.Empty;
                string TaxName = string.Empty;
                int iStateId = 0;
                int iPOSId = 0;
                int iLoop = 0;
                string GSTIN = string.Empty;
                string sTagValue = string.Empty;
                string sRCMFields = string.Empty;
                int iGroupid = 0;
                // Fills the tag flag, tag id and state from preferences, and a count of zero or
                // less ends the run with code 0.
                int iCount = objBLGen.GetPlaceofSupply(0, ref bTag, ref TaxId, ref TaxTypeId, ref TaxName, ref iStateId, iCompanyId);
                if (iCount <= 0)
                {
                    sMessage = "No data available in Preferences";
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostURDVouchersData : No data available in Preferences ");
                    return 0;
                }

                // With tagging on, a tag id of "-1" means no tag is configured, so the run stops.
                // The chosen fragment is passed to the queries to select either the row's iFaTag
                // or an empty literal as iTagValue.
                if (bTag)
                {
                    if (TaxId != "-1")
                    {
                        sRCMFields = "data.iFaTag  iTagValue";
                    }
                    else
                    {
                        sMessage = "Tag is not defined";
                        return 0;
                    }
                }
                else
                {
                    sRCMFields = " ''  iTagValue";
                }

                int iStartDate = 0;
                int iEndDate = 0;
                // Monthly mode starts at the configured enable date, and the other mode starts at
                // a fixed date; both windows end today, converted to the integer date form the
                // queries expect.
                if (bRCMMonthly)
                {
                    iStartDate = iRCMEnableAppDate;
                    iEndDate = objBLDate.DateToInt(Convert.ToDateTime(DateTime.Now.ToShortDateString()));
                }
                else
                {
                    iStartDate = objBLDate.DateToInt(Convert.ToDateTime("01-02-2019"));
                    iEndDate = objBLDate.DateToInt(Convert.ToDateTime(DateTime.Now.ToShortDateString()));
                }


                List<ClsRMCVoucherData> lstFinalPurchaseData = new List<ClsRMCVoucherData>();
                // Marks whether the combined list has been filled yet: the first voucher type
                // replaces the list and later types are appended to it.
                int bFirst = 0;

                // Voucher types tagged 0 are handled as purchase vouchers, and types tagged 1 are
                // handled as payment vouchers further down.
                List<IdNameTag> lstPurchaseVouchers = lstRCMVTypes.Where(x => Convert.ToInt32(x.Tag) == 0).ToList();

                if (lstPurchaseVouchers.Count > 0)
                {
                    for (int i = 0; i < lstPurchaseVouchers.Count; i++)
                    {
                        int iVoucherType = lstPurchaseVouchers[i].ID;
                        // Loads the per-type expression and related voucher types into variables
                        // that are reused, so each iteration overwrites the previous type's
                        // values. A zero result aborts the whole run with sError.
                        int iret = objBLPref.GetRMCSectionDetailsColumnVlaues(iCompanyId, iVoucherType, ref sExp, ref sVoucherTypes, ref sError);

                        if (iret == 0)
                        {
                            sMessage = sError;
                            return 0;
                        }

                        if (bFirst == 0)
                        {
                            lstFinalPurchaseData = objBLPref.GetRCMExistPurchaseVoucherData(iCompanyId, iVoucherType, iStartDate, iEndDate,
                                sExp, sVoucherTypes, bTag, sRCMFields, "", bRCMMonthly, iRCMEnableAppDate,"");
                            bFirst = 1;
                        }
                        else
                        {
                            List<ClsRMCVoucherData> lstpurchasedata = new List<ClsRMCVoucherData>();
                            lstpurchasedata = objBLPref.GetRCMExistPurchaseVoucherData(iCompanyId, iVoucherType, iStartDate, iEndDate,
                                sExp, sVoucherTypes, bTag, sRCMFields, "", bRCMMonthly, iRCMEnableAppDate,"");

                            lstFinalPurchaseData.AddRange(lstpurchasedata);
                        }
                    }
                }

                // Reset so the payment pass can tell whether it is adding to purchase rows or
                // starting the list itself.
                bFirst = 0;

                List<IdNameTag> lstPaymentVouchers = lstRCMVTypes.Where(x => Convert.ToInt32(x.Tag) == 1).ToList();

                if (lstPaymentVouchers.Count > 0)
                {
                    for (int i = 0; i < lstPaymentVouchers.Count; i++)
                    {
                        int iVoucherType = lstPaymentVouchers[i].ID;
                        int iret = objBLPref.GetRMCSectionDetailsColumns(iCompanyId, iVoucherType, ref sExp, ref sError);

                        if (iret == 0)
                        {
                            sMessage = sError;
                            return 0;
                        }

                        if (bFirst == 0)
                        {
                            // When purchase rows are already present, payment rows are appended
                            // rather than replacing them.
                            if (lstFinalPurchaseData.Count() > 0)
                            {
                                List<ClsRMCVoucherData> lstPaymentData = new List<ClsRMCVoucherData>();
                                lstPaymentData = objBLPref.GetRCMExistPaymentVoucherData(iCompanyId, iVoucherType, iStartDate, iEndDate,
                                        sExp, bTag, sRCMFields, "", bRCMMonthly, iRCMEnableAppDate,"");

                                lstFinalPurchaseData.AddRange(lstPaymentData);
                                bFirst = 1;
                            }
                            else
                            {
                                lstFinalPurchaseData = objBLPref.GetRCMExistPaymentVoucherData(iCompanyId, iVoucherType, iStartDate, iEndDate,
                                        sExp, bTag, sRCMFields, "", bRCMMonthly, iRCMEnableAppDate,"");

                                bFirst = 1;
                            }
                        }
                        else
                        {
                            List<ClsRMCVoucherData> lstPaymentData = new List<ClsRMCVoucherData>();
                            lstPaymentData = objBLPref.GetRCMExistPaymentVoucherData(iCompanyId, iVoucherType, iStartDate, iEndDate,
                                sExp, bTag, sRCMFields, "", bRCMMonthly, iRCMEnableAppDate,"");

                            lstFinalPurchaseData.AddRange(lstPaymentData);
                        }
                    }
                }

                int iReturn = 0;
                int iResetreturn = 0;
                int iReturnval = 0;
                string sLog = string.Empty;
                List<string> sLogcontr = new List<string>();
                List<ClsRMCVoucherData> lstGroupedAmt = new List<ClsRMCVoucherData>();
                List<ClsRMCVoucherData> lstfuture = new List<ClsRMCVoucherData>();
                List<ClsRMCVoucherData> lstfuturegrp = new List<ClsRMCVoucherData>();
                if (lstFinalPurchaseData != null)
                {
                    if (lstFinalPurchaseData.Count() > 0)
                    {

                        // Produces one entry per distinct voucher (type, name and number), which
                        // is used to run the per-voucher checks below.
                        List<ClsRMCVoucherData> VoucherUniquelst = lstFinalPurchaseData.GroupBy(x => new { x.iVoucherType, x.sVoucherName, x.sVNO }).Select(y => new ClsRMCVoucherData
                        {
                            iVoucherType = y.Key.iVoucherType,
                            sVoucherName = y.Key.sVoucherName,
                            sVNO = y.Key.sVNO,
                            Amount = y.Sum(z => z.Amount),
                        }).ToList();

                        for (int i = 0; i < VoucherUniquelst.Count; i++)
                        {
                            ClsRMCVoucherData Vitem = VoucherUniquelst[i];
                            List<ClsRMCVoucherData> Vrowlst = lstFinalPurchaseData.Where(x => x.iVoucherType == Vitem.iVoucherType && x.sVNO == Vitem.sVNO).ToList();
                            // Joins every line's product category into a string such as "4,1" so
                            // the mix of categories on one voucher can be tested.
                            string sProductCode = String.Join(",", lstFinalPurchaseData.Where(x => x.iVoucherType == Vitem.iVoucherType && x.sVNO == Vitem.sVNO).Select(p => p.iProductCategory.ToString()));

                            // A line whose product code is zero or negative means no item was
                            // chosen, and the voucher is flagged.
                            if (Vrowlst != null && Vrowlst.Where(x => x.iProductCode <= 0).ToList().Count > 0)
                            {
                                sLogcontr.Add("[VoucherType : " + Vitem.sVoucherName + " and VoucherNo : " + Vitem.sVNO + "] Item selection is mandatory." + Environment.NewLine);
                            }

                            // A voucher that carries category 4 together with any of categories 0,
                            // 1, 2, 3 or 5 is flagged. For example, "4,1" is flagged and "4,4" is
                            // not.
                            if (sProductCode.Contains("4"))
                            {
                                if (sProductCode.Contains("0") || sProductCode.Contains("1") || sProductCode.Contains("2") || sProductCode.Contains("3") || sProductCode.Contains("5"))
                                {
                                    sLogcontr.Add("[VoucherType : " + Vitem.sVoucherName + " and VoucherNo : " + Vitem.sVNO + "] Enter separate invoice for Reverse Charge products." + Environment.NewLine);
                                }
                            }

                        }


                        // If any voucher fails a check, the messages are written to one daily file
                        // and code 3 is returned, and nothing is posted or reset.
                        if (sLogcontr.Count > 0)
                        {

                            // The file name carries only the day, so a second run on the same day
                            // replaces the earlier log.
                            string sFileName = "RCMTransactions_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                            for (int i = 0; i < sLogcontr.Count; i++)
                            {
                                sLog += sLogcontr[i];
                            }
                            sLogPath = Path.GetTempPath() + "DradeVelLog" + "\\" + sFileName;
                            RCMUploadLog(sLog, sFileName);
                            iReturnval = 3;

                        }
                        else
                        {
                            // Only categories 0 and 1 enter the threshold grouping, and category-4
                            // rows are used only in monthly mode.
                            List<ClsRMCVoucherData> lstGroup = lstFinalPurchaseData.Where(x => x.iProductCategory == 0 || x.iProductCategory == 1).ToList();

                            List<ClsRMCVoucherData> lstfutr = lstFinalPurchaseData.Where(x => x.iProductCategory == 4).ToList();

                            // With tagging, each row's tag value is treated as a master id and
                            // resolved to the GSTIN-bearing ancestor, so totals are taken per date
                            // and per group.
                            if (bTag)
                            {
                                foreach (ClsRMCVoucherData item in lstGroup)
                                {
                                    int sGSTIN = Convert.ToInt32(item.iTagValue);
                                    iGroupid = GetTagGroupidByGSTIN(iCompanyId, Convert.ToInt32(TaxId), sGSTIN);
                                    item.iGroupId = iGroupid;
                                }
                                // Totals are ordered by date so posting and resetting run in date
                                // order.
                                lstGroupedAmt = lstGroup.GroupBy(x => new { x.Date, x.iGroupId }).Select(y => new ClsRMCVoucherData { Date = y.Key.Date, iGroupId = y.Key.iGroupId, Amount = y.Sum(z => z.Amount) }).ToList().OrderBy(x => x.Date).ToList();
                            }
                            else
                            {
                                lstGroupedAmt = lstGroup.GroupBy(x => new { x.Date }).Select(y => new ClsRMCVoucherData { Date = y.Key.Date, Amount = y.Sum(z => z.Amount) }).ToList().OrderBy(x => x.Date).ToList();
                            }



                            // Monthly mode posts all category-4 rows in one call, with date 0 and
                            // the monthly flag set, and it does not post or reset category 0 and 1
                            // rows.
                            if (bRCMMonthly)
                            {
                                if (lstfutr.Count > 0)
                                {

                                    iReturn = objBLPref.PostRCMSelfInvoicesVouchers(iCompanyId, 0, lstfutr, 0, bTag, true, null, null, objTransVoucherW, "");
                                }
                            }
                            else
                            {

                                if (lstGroup.Count > 0)
                                {
                                    // Each entry is one date total, or one date-and-group total
                                    // when tagging is on.
                                    for (int iPurchaseData = 0; iPurchaseData < lstGroupedAmt.Count(); iPurchaseData++)
                                    {
                                        decimal iGroupval = lstGroupedAmt[iPurchaseData].Amount;
                                        int iDate = lstGroupedAmt[iPurchaseData].Date;
                                        int iGroupid1 = lstGroupedAmt[iPurchaseData].iGroupId;

                                        // Rows are picked by date, and when tagging is on by GSTIN
                                        // group too, for posting and for reset alike.
                                        lstfuture = lstGroup.Where(x => x.Date == iDate && (!bTag || x.iGroupId == iGroupid1)).ToList();
                                        // A total above 5000 is posted. For example, rows of 3000
                                        // and 2500 on one date give 5500 and are posted, while a
                                        // total of exactly 5000 goes to the reset branch.
                                        if (iGroupval > 5000)
                                        {
                                            if (lstfuture.Count > 0)
                                            {
                                                iReturn = objBLPref.PostRCMSelfInvoicesVouchers(iCompanyId, 0, lstfuture, iDate, bTag, false, null, null, objTransVoucherW, "");
                                            }
                                        }
                                        else
                                        {
                                            if (lstfuture.Count > 0)
                                            {
                                                // Totals at or under the limit are reset rather than
                                                // posted.
                                                iResetreturn = objBLPref.ResetOrSaveRCMVoucherData(iCompanyId, lstfuture, true, objTransVoucherW);
                                            }
                                        }
                                    }
                                }
                            }

                            // Only the result of the most recent posting call sets code 1, and
                            // reset results never affect the returned code.
                            if (iReturn == 1 || iReturn == 1)
                            {
                                iReturnval = 1;
                            }
                        }
                    }
                    else
                    {
                        // Rows were fetched but none came back, so the run reports code 2 with a
                        // message.
                        sMessage = "No data available";
                        iReturnval = 2;
                    }
                }

                return iReturnval;
            }
            catch (Exception ex)
            {
                // Any exception ends the run with code 0 and its message.
                sMessage = Convert.ToString(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Walks up the master hierarchy from iMasterId and returns the first id whose GSTIN is not
        /// blank. It returns 0 when a row is missing, the query fails, or a row without a GSTIN is
        /// itself a group.
        /// </summary>
        public int GetTagGroupidByGSTIN(int iCompanyId, int iTag, int iMasterId)
        {
            try
            {
                // Resolves which master table backs the given tag id, so the query below reads
                // that table.
                string sTable = objBLGen.GetMasterTableName(iCompanyId, iTag, ref sError);
                int iParentGrp = 0;
                string sGSTIN = string.Empty;
                // The loop continues while the row just read is not a group. For example, item 25
                // has no GSTIN, a bGroup of 0 and parent 10, so the next pass reads 10; if 10 has
                // a GSTIN, 10 is returned.
                while (iParentGrp == 0)
                {
                    string sSQL = "select ISNULL(GSTIN,'') GSTIN,ISNULL(iParentId,0) iParentId,bGroup from " + sTable + " where iMasterId = " + iMasterId.ToString();
                    DataSet Ds = objBLReg.GetData(sSQL, ref sError, iCompanyId);
                    if (Ds != null)
                    {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            sGSTIN = Convert.ToString(Ds.Tables[0].Rows[0]["GSTIN"]);
                            if (!string.IsNullOrWhiteSpace(sGSTIN))
                            {
                                return iMasterId;
                            }
                            else
                            {
                                // The current row's group flag is captured before moving to its
                                // parent, so reaching a group row without a GSTIN stops the walk
                                // and falls through to return 0.
                                iParentGrp = Convert.ToInt32(Ds.Tables[0].Rows[0]["bGroup"]);
                                iMasterId = Convert.ToInt32(Ds.Tables[0].Rows[0]["iParentId"]);
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        // A null dataset means the query failed, so the error text is logged and 0
                        // is returned.
                        Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [RCM] GetTagGroupidByGSTIN : GetData - " + sError);
                        return 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [RCM] GetTagGroupidByGSTIN : " + ex.Message);
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Writes content to DradeVelLog/sFileName, replacing any file of that name.
        /// </summary>
        public void RCMUploadLog(string content, string sFileName)
        {
            string appPath = string.Empty;
            // A web-hosted process writes under the temp folder, and any other host writes under
            // the application's base directory.
            if ((System.Web.HttpRuntime.AppDomainAppId) != null)
            {
                appPath = Path.GetTempPath() + "DradeVelLog";
            }
            else
            {
                appPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            }

            if (!Directory.Exists(appPath))
            {
                Directory.CreateDirectory(appPath);
            }

            // Deleting first means OpenOrCreate always starts an empty file, so the seek to the
            // end lands at offset 0.
            if (File.Exists(appPath + "\\" + sFileName))
            {
                File.Delete(appPath + "\\" + sFileName);
            }

            string strPath = appPath + "\\" + sFileName;

            FileStream objFilestream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter objStreamWriter = new StreamWriter((Stream)objFilestream);
            objStreamWriter.BaseStream.Seek(0, SeekOrigin.End);
            // A timestamp is inserted after every line break so each line is stamped. For example,
            // "A" + newline + "B" + newline becomes stamped A, stamped B and a final stamp-only
            // line.
            content = content.Replace(Environment.NewLine, Environment.NewLine + DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [GST] ");
            objStreamWriter.WriteLine(DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [GST] " + content);
            objStreamWriter.Flush();
            // Closing the writer also closes the underlying file stream.
            objStreamWriter.Close();
        }
    }
}
