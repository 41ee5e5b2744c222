/*
 * Gathers reverse-charge voucher lines for the given voucher types over a date range, checks them
 * per voucher, and then either posts self-invoice vouchers or resets the lines.
 * PostURDVouchersData reads the place-of-supply tag preference and fetches purchase lines for
 * types tagged 0 and payment lines for types tagged 1 into one list. It rejects the whole run if
 * any voucher breaks the item or category rules. In tag mode, GetTagGroupidByGSTIN maps each
 * line's tag value up the master hierarchy to the first master that has a GSTIN, so totals are
 * split per date and per master. Both methods pass the shared sError field by reference to the BL
 * calls and report their outcome as an int status code, not as an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Data;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Returns -1 when the tag setup stops the run, 3 when validation errors were logged, 2
        /// when nothing was fetched and 1 when a posting call returned 1. Every other path,
        /// including exceptions, returns 0.
        /// </summary>
        public int PostURDVouchersData(List<Focus.Common.DataStructs.IdNameTag> lstRCMVTypes, bool bRCMMonthly, int iRCMEnableAppDate)
        {
            try
            {
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                string sURDGRGTOV = string.Empty;
                string sURDGRGTOV2B = string.Empty;
                bool isTagSetOnMoveTag = false;
                string sTagGroupName = string.Empty;
                string sTagValueQry = string.Empty;
                int iTagGroupId = 0;
                string sTagName = string.Empty, sTagOrder = string.Empty;
                string sTagName1 = string.Empty;

                // GetPlaceofSupply fills the tag flag, group name and related values through ref
                // parameters. A result of zero or less is only logged, with no message box, and
                // the method returns 0 before anything is fetched.
                int iPrefResult = objBLGen.GetPlaceofSupply(0, ref isTagSetOnMoveTag, ref sTagGroupName, ref sTagName, ref sTagOrder, ref iTagGroupId, 0);
                if(iPrefResult <= 0)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostURDVouchersData : No data available in Preferences ");
                    return 0;
                }
                
                // Chooses the iTagValue column expression passed to every fetch call. In tag mode
                // it reads the line's tag, and only after the user answers Yes. Otherwise it is a
                // constant empty string, so the fetch result keeps the same shape.
                if (isTagSetOnMoveTag)
                {
                    // A group name of "-1" marks an undefined tag group, and Convert.ToInt32 is
                    // only reached for other values.
                    if (sTagGroupName != "-1")
                    {
                        sTagName1 = objBLGen.GetTagMasterName(Convert.ToInt32(sTagGroupName), ref sError);
                        MessageBoxResult sdfg = FMessageBox.Show("Please ensure the Tag Name ' " + sTagName1 + " ' is move in body of the Self Invoices Voucher.", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                        if (sdfg == MessageBoxResult.Yes)
                            sTagValueQry = "data.iFaTag  iTagValue";
                        else
                        {
                            FMessageBox.Show("Please ensure the Tag Name ' " + sTagName1 + " ' is move in body of the Self Invoices Voucher.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Stop);
                            return -1;
                        }
                    }
                    else
                    {
                        FMessageBox.Show("Tag is not defined","Focus8GST",MessageBoxButton.OK, MessageBoxImage.Stop);
                        return -1;
                    }
                }
                else
                        sTagValueQry = " ''  iTagValue";

                // Both ranges end today. The ToShortDateString round trip drops the time of day,
                // so the end bound is a whole date. Monthly mode starts at the caller's enable
                // date, and the other mode starts at a fixed date.
                int iFromDate = 0, iToDate = 0;
                if (bRCMMonthly)
                {
                    iFromDate = iRCMEnableAppDate;
                    iToDate = objBLDate.DateToInt(System.Convert.ToDateTime(System.DateTime.Now.ToShortDateString()));
                }
                else
                {
                    iFromDate = objBLDate.DateToInt(System.Convert.ToDateTime("01-02-2019"));
                    iToDate = objBLDate.DateToInt(System.Convert.ToDateTime(System.DateTime.Now.ToShortDateString()));
                }

                List<ClsRMCVoucherData> lstPurchaseVData = new List<ClsRMCVoucherData>();
                int iStatus = 0;
                // Types whose Tag is 0 are fetched as purchase vouchers and types whose Tag is 1
                // as payment vouchers. A Tag that is not numeric throws, which the catch reports
                // and turns into a return of 0.
                var lstprdata = lstRCMVTypes.Where(x => Convert.ToInt32(x.Tag) == 0).ToList();
                if (lstprdata.Count > 0)
                {
                    for (int i = 0; i < lstprdata.Count; i++)
                    {
                        // Loads the column preferences for this voucher type into sURDGRGTOV and
                        // sURDGRGTOV2B before the fetch that uses them. A zero result shows sError
                        // and abandons the run, even if earlier types were already fetched.
                        int iRetPref = objBLPref.GetRMCSectionDetailsColumnVlaues(iCompId, lstprdata[i].ID, ref sURDGRGTOV, ref sURDGRGTOV2B, ref sError);
                        if (iRetPref == 0)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Stop);
                            return 0;
                        }
                        // The first type replaces the empty list and later types append to it, so
                        // the net result is the concatenation of all purchase types in order.
                        if (iStatus == 0)
                        {
                            lstPurchaseVData = objBLPref.GetRCMExistPurchaseVoucherData(iCompId, lstprdata[i].ID, iFromDate, iToDate, sURDGRGTOV, sURDGRGTOV2B, isTagSetOnMoveTag, sTagValueQry, "", bRCMMonthly, iRCMEnableAppDate,"");
                            iStatus = 1;
                        }
                        else
                        {
                            List<ClsRMCVoucherData> lstExistingRCMData = new List<ClsRMCVoucherData>();
                            lstExistingRCMData = objBLPref.GetRCMExistPurchaseVoucherData(iCompId, lstprdata[i].ID, iFromDate, iToDate, sURDGRGTOV, sURDGRGTOV2B, isTagSetOnMoveTag, sTagValueQry, "", bRCMMonthly, iRCMEnableAppDate,"");
                            lstPurchaseVData.AddRange(lstExistingRCMData);
                        }
                    }
                }

                iStatus = 0;
                var lstpmd = lstRCMVTypes.Where(x => Convert.ToInt32(x.Tag) == 1).ToList();
                if (lstpmd.Count > 0)
                {
                    for (int j = 0; j < lstpmd.Count; j++)
                    {
                        // The payment loop reuses sURDGRGTOV, overwriting whatever the purchase
                        // loop left in it.
                        int iRetPref = objBLPref.GetRMCSectionDetailsColumns(iCompId, lstpmd[j].ID, ref sURDGRGTOV, ref sError);
                        if (iRetPref == 0)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Stop);
                            return 0;
                        }
                        if (iStatus == 0)
                        {
                            // Payment lines are appended when purchase lines were already found
                            // and replace the list otherwise, so both voucher kinds end up in one
                            // list.
                            if (lstPurchaseVData.Count() > 0)
                            {
                                List<ClsRMCVoucherData> lstExistingRCMData = new List<ClsRMCVoucherData>();
                                lstExistingRCMData = objBLPref.GetRCMExistPaymentVoucherData(iCompId, lstpmd[j].ID, iFromDate, iToDate, sURDGRGTOV, isTagSetOnMoveTag, sTagValueQry, "", bRCMMonthly, iRCMEnableAppDate,"");
                                lstPurchaseVData.AddRange(lstExistingRCMData);
                                iStatus = 1;
                            }
                            else
                            {
                                lstPurchaseVData = objBLPref.GetRCMExistPaymentVoucherData(iCompId, lstpmd[j].ID, iFromDate, iToDate, sURDGRGTOV, isTagSetOnMoveTag, sTagValueQry, "", bRCMMonthly, iRCMEnableAppDate,"");
                                iStatus = 1;
                            }
                        }
                        else
                        {
                            List<ClsRMCVoucherData> lstExistingRCMData = new List<ClsRMCVoucherData>();
                            lstExistingRCMData = objBLPref.GetRCMExistPaymentVoucherData(iCompId, lstpmd[j].ID, iFromDate, iToDate, sURDGRGTOV, isTagSetOnMoveTag, sTagValueQry, "", bRCMMonthly, iRCMEnableAppDate,"");
                            lstPurchaseVData.AddRange(lstExistingRCMData);
                        }
                    }
                }

                int iRet = 0, iDay = 0, iRet2 = 0;
                string sErrorLog = string.Empty; List<string> lstErrors = new List<string>();
                List<ClsRMCVoucherData> lstData = new List<ClsRMCVoucherData>(), chk = new List<ClsRMCVoucherData>();
                if (lstPurchaseVData != null)
                {
                    if (lstPurchaseVData.Count() > 0)
                    {
                        // Collapses the lines to one entry per voucher type, name and number, so
                        // that each voucher is validated once below.
                        var lstRes = lstPurchaseVData.GroupBy(x => new {x.iVoucherType, x.sVoucherName, x.sVNO}).Select(y => new ClsRMCVoucherData() { iVoucherType = y.Key.iVoucherType, sVoucherName = y.Key.sVoucherName, sVNO = y.Key.sVNO, Amount = y.Sum(z => z.Amount) }).ToList();
                        foreach (var item in lstRes)
                        {
                            var lstVoucherLines = lstPurchaseVData.Where(x => x.iVoucherType == item.iVoucherType && x.sVNO == item.sVNO).ToList();
                            var sGSTTypes = string.Join(",", lstPurchaseVData.Where(x => x.iVoucherType == item.iVoucherType && x.sVNO == item.sVNO).Select(p => p.iProductCategory.ToString()));
                            if (lstVoucherLines != null)
                            {
                                // Any line of the voucher without a product code (code zero or
                                // less) adds one error for that voucher.
                                if (lstVoucherLines.Where(x => x.iProductCode <= 0).ToList().Count > 0)
                                    lstErrors.Add("[VoucherType : " + item.sVoucherName + " and VoucherNo : " + item.sVNO + "] Item selection is mandatory." + Environment.NewLine);
                            }
                            // The categories were joined into a comma string, so a voucher with
                            // category 4 and any of 0, 1, 2, 3 or 5 gets an error. For example,
                            // "4,4" passes but "0,4" does not.
                            if (sGSTTypes.Contains("4"))
                            {
                                if (sGSTTypes.Contains("0") || sGSTTypes.Contains("1") || sGSTTypes.Contains("2") || sGSTTypes.Contains("3") || sGSTTypes.Contains("5"))
                                    lstErrors.Add("[VoucherType : " + item.sVoucherName + " and VoucherNo : " + item.sVNO + "] Enter separate invoice for Reverse Charge products." + Environment.NewLine);
                            }
                        }

                        // Errors from every voucher are collected first. Then they are
                        // concatenated, each already ending in a newline, and shown through a log
                        // named with today's date. Nothing is posted when any error exists.
                        if (lstErrors.Count > 0)
                        {
                            string sPostingErrorPath = "RCMTransactions_" + System.DateTime.Now.ToString("ddMMyyyy") + ".log";
                            for (int k = 0; k < lstErrors.Count; k++)
                            {
                                sErrorLog += lstErrors[k];
                            }
                            ShowErrorLog(sPostingErrorPath, sErrorLog);
                            return 3;
                        }
                        else
                        {
                            // Only categories 0 and 1 go to the GST list and only category 4 to
                            // the RCM list, so lines of other categories are not posted by this
                            // method.
                            var lstGST = lstPurchaseVData.Where(x => x.iProductCategory == 0 || x.iProductCategory == 1).ToList();
                            var lstRCM = lstPurchaseVData.Where(x => x.iProductCategory == 4).ToList();
                            if (isTagSetOnMoveTag)
                            {
                                // Each GST line's iGroupId is set to the nearest master with a
                                // GSTIN above its tag value, or 0 if none is found. Lines are then
                                // totalled per date and group. For example, lines on one date with
                                // groups 7, 7 and 9 and amounts 3000, 2500 and 4000 give (7, 5500)
                                // and (9, 4000).
                                foreach (var r2 in lstGST)
                                {
                                    int iTag = r2.iTagValue;
                                    iDay = GetTagGroupidByGSTIN(iCompId, Convert.ToInt32(sTagGroupName),iTag);
                                    r2.iGroupId = iDay;
                                }
                                lstData = lstGST.GroupBy(x => new { x.Date, x.iGroupId }).Select(y => new ClsRMCVoucherData { Date = y.Key.Date, iGroupId = y.Key.iGroupId, Amount = y.Sum(z => z.Amount) }).ToList().OrderBy(x=>x.Date).ToList();
                            }
                            else
                            {
                                // Without tags, lines are totalled per date only, and iGroupId
                                // stays at its default in lstData.
                                lstData = lstGST.GroupBy(x => new { x.Date }).Select(y => new ClsRMCVoucherData { Date = y.Key.Date, Amount = y.Sum(z => z.Amount) }).ToList().OrderBy(x => x.Date).ToList();
                            }

                            // Monthly mode posts only the RCM lines, in a single call with date 0
                            // and the final flag true. The GST totals built above are not posted
                            // in this mode.
                            if(bRCMMonthly)
                            {
                                if (lstRCM.Count > 0)
                                {
                                    iRet2 = objBLPref.PostRCMSelfInvoicesVouchers(iCompId, 0, lstRCM, 0, isTagSetOnMoveTag, true);
                                }
                            }
                            else
                            {
                                if (lstGST.Count > 0)
                                {
                                    for (int k = 0; k < lstData.Count(); k++)
                                    {
                                        Decimal Amount = lstData[k].Amount;
                                        int iCurrentDate = lstData[k].Date;
                                        int iTagGroup = lstData[k].iGroupId;
                                        // Selects every row of the date, and in tag mode only
                                        // the rows of the same iGroupId.
                                        chk = lstGST.Where(x => x.Date == iCurrentDate && (!isTagSetOnMoveTag || x.iGroupId == iTagGroup)).ToList();
                                        // A date or group total strictly above 5000 is posted as
                                        // one self-invoice for that date. A total of 5000 or less
                                        // goes to ResetOrSaveRCMVoucherData instead. In the
                                        // example above, group 7 (5500) is posted and group 9
                                        // (4000) is reset.
                                        if (Amount > 5000)
                                        {
                                            if (chk.Count() > 0)
                                            {
                                                // iRet keeps the result of the last posting call
                                                // made in this loop.
                                                iRet = objBLPref.PostRCMSelfInvoicesVouchers(iCompId, 0, chk, iCurrentDate, isTagSetOnMoveTag, false);
                                            }
                                        }
                                        else
                                        {
                                            if (chk.Count() > 0)
                                            {
                                                objBLPref.ResetOrSaveRCMVoucherData(iCompId, chk, true);
                                            }
                                        }
                                    }
                                }
                            }
                            // If neither posting result is 1, control falls through to the final
                            // return of 0.
                            if (iRet == 1 || iRet2 == 1) return 1;
                        }
                    }
                    else
                    {
                        // This is reached only when the fetched list exists but is empty. A null
                        // list skips this message and returns 0.
                        FMessageBox.Show("No data available", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        return 2;
                    }
                }
            }
            catch (Exception aw)
            {
                // Any exception during setup, fetch, validation or posting is shown to the user
                // and logged, and the method returns 0.
                FMessageBox.Show(aw.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostURDVouchersData: " + aw.Message);
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Walks up the master hierarchy from iMasterId and returns the first master whose GSTIN is
        /// not blank. The table name is resolved from iTag. For example, leaf 15 (no GSTIN, bGroup
        /// 0, parent 7) leads to a query on 7, and if 7 has a GSTIN the result is 7.
        /// </summary>
        public int GetTagGroupidByGSTIN(int iCompId, int iTag, int iMasterId)
        {
            try
            {
                string sTableName = objBLGen.GetMasterTableName(iCompId, iTag, ref sError);
                int Status = 0;
                string sGSTIN = string.Empty;
                // The loop goes on only while the row just read has bGroup 0. A group row without
                // a GSTIN ends the loop and the method returns 0, as does a missing row, including
                // a parent id of 0 with no matching row.
                while (Status == 0)
                {
                    string sQry = @"select ISNULL(GSTIN,'') GSTIN,ISNULL(iParentId,0) iParentId,bGroup from " + sTableName + " where iMasterId = " + iMasterId.ToString();
                    var dsRes = objBLReg.GetData(sQry, ref sError, iCompId);
                    if (dsRes != null)
                    {
                        if (dsRes.Tables[0].Rows.Count > 0)
                        {
                            sGSTIN = System.Convert.ToString(dsRes.Tables[0].Rows[0]["GSTIN"]);
                            if (!string.IsNullOrWhiteSpace(sGSTIN)) return iMasterId;
                            Status = System.Convert.ToInt32(dsRes.Tables[0].Rows[0]["bGroup"]);
                            iMasterId = System.Convert.ToInt32(dsRes.Tables[0].Rows[0]["iParentId"]);
                        }
                        else
                            return 0;
                    }
                    else
                    {
                        // A null dataset means the query failed, and the sError text from GetData
                        // is logged before 0 is returned.
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GetTagGroupidByGSTIN : GetData - " + sError);
                        return 0;
                    }
                }
            }
            catch (Exception ew)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GetTagGroupidByGSTIN : " + ew.Message);
                return 0;
            }
            return 0;
        }
    }
}
