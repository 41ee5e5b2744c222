/*
 * Decides whether saving a voucher under reverse charge must first go through self-invoice
 * handling. It returns true to let the save go on and false after showing an error. It reads GST
 * preferences and the RCM voucher mappings, then validates the voucher's header and body fields.
 * From the rows it collects account and product ids. It gathers the purchase and payment vouchers
 * already posted in the same day or month and merges in the current voucher. It reconciles or
 * deletes a stored self-invoice that no longer matches. For monthly reverse-charge vouchers it
 * opens a dialog, then posts the rows the user kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;
using Focus.Conn;
using DradeVel.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        #region "ReverseCharge GenerateSelfInvoice"
        /// <summary>
        /// iFieldId, strFieldName and iRowindex are accepted but not read in this body. Every early
        /// exit that only skips self-invoice work returns true, so the caller's save continues.
        /// </summary>
        public bool ReverseChargeExceed(Focus.Transactions.DataStructs.Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {
                // A suspended voucher needs no self-invoice, so it passes straight through.
                if (objTrans.Header.Flags.Suspended)
                    return true;

                // These values become query fragments and flags for the later lookups: iTag and
                // bTagPrefix carry the entity tag, sWhere is an extra "AND ..." filter, sItem is a
                // select-column fragment, strTag receives the tag prefix and p_id becomes the
                // comma list of party ids.
                int iTag = 0;
                string sWhere = string.Empty;
                string strTag = string.Empty;
                bool bTagPrefix = false;
                string sItem = string.Empty;
                string p_id = string.Empty;
                GSTPreferences objPrefe = new GSTPreferences();
                int iYearId = BL.GetiYearID.iYearID;
                // The company id comes from application-wide properties; Convert.ToInt32 turns a
                // missing (null) entry into 0.
                int iComp = Convert.ToInt32(Application.Current.Properties["CompId"]);
                // sError is a shared field passed by ref through many business-layer calls, so
                // later steps clear it before reuse and show its text when a lookup reports
                // failure.
                objPrefe = objBLPref.GetPreferencesDetails(iComp, iYearId, ref sError);

                if (objPrefe != null)
                {
                    // A non-positive iCDId is treated as "no preferences saved" and skips all
                    // self-invoice work.
                    if (objPrefe.iCDId <= 0)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : No data available in Preferences.");
                        return true;
                    }
                    // bRCMCalculate drives the daily path and bRCMMonthlycalculate the monthly
                    // path (see the checks further down); with both off there is nothing to do.
                    if (objPrefe.bRCMCalculate == 0 && objPrefe.bRCMMonthlycalculate == 0)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : Self-Invoice data not enabled in Preferences level.");
                        return true; ;
                    }
                    int iVoucherType = objTrans.Header.VoucherType;
                    string sDocNo = objTrans.Header.DocNo;

                    #region Condiction for RCM From 1st February 2019
                    int iVoucherDate = objTrans.Header.Date;
                    int iAppRCMDte = objPrefe.iRCMMonthlyAppDate;
                    // Vouchers dated before the preference's applicable RCM date are compared as
                    // integer dates and let through untouched.
                    if (iVoucherDate < iAppRCMDte)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : The reverse charge mechanism should work only after selected date under Enable Self-Invoice posting for RCM services under Section 9(3).");
                        return true;
                    }
                    #endregion

                    #region New Changes
                    #region Common Field
                    // Each mapping entry pairs a voucher type (ID) with its RCM role (Tag). The
                    // same list is filtered below for self-invoice, purchase and payment roles.
                    List<IdNameTag> lstRCMMaster = objBLPref.GetRCMVouchersSections(iComp, ref sError);
                    if (lstRCMMaster != null)
                    {
                        // At least one self-invoice mapping must exist. That guarantee later lets
                        // the section lookup index [0] without a count check. Without such a
                        // mapping the method ends with true.
                        if (lstRCMMaster.Where(x => Convert.ToInt32(x.Tag) == (int)RcmTypes.SelfInvoice).Count() > 0)
                        {
                            // Only the mappings for this voucher's own type matter here. Their
                            // first Tag picks the branch: the messages below label Tag 0 as
                            // Purchase-RCM and any other value as Payment-RCM.
                            List<IdNameTag> lstSectionmaster = lstRCMMaster.Where(x => x.ID == iVoucherType).ToList<IdNameTag>();

                            if (lstSectionmaster.Count > 0)
                            {
                                List<IDNameTag> lstvoucherfieldids = new List<IDNameTag>();
                                List<IDNameTag> lstvoucherBodyfieldids = new List<IDNameTag>();
                                // When an entity tag is configured in preferences, every lookup is
                                // narrowed to the tag on the first body row.
                                if (objPrefe.iTag > 0)
                                {
                                    bTagPrefix = true;
                                    iTag = objTrans.BodyData[0].FATag;
                                    if (iTag > 0)
                                    {
                                        var psTaga = objBLGen.GetMasterTableName(iComp, Convert.ToInt32(objPrefe.iTag), ref sError);
                                        // GetRCMTagGSTIN fills strTag by ref. A GSTIN on the tag
                                        // itself means the filter is that single tag, and a GSTIN
                                        // without a prefix is rejected.
                                        string sGstIns = objBLGen.GetRCMTagGSTIN(iTag, psTaga, ref strTag);
                                        if (!string.IsNullOrEmpty(sGstIns))
                                        {
                                            if (strTag != "")
                                            {
                                                sWhere = " AND data.iFaTag = " + iTag.ToString();
                                            }
                                            else
                                            {
                                                FMessageBox.Show("Multi Entity Tag Voucher Prefix is not defined.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            // With no GSTIN on the tag, the tag's parent group is
                                            // tried instead. If the parent has a GSTIN, the filter
                                            // widens to every master under that parent. If the
                                            // parent is 0 or has no GSTIN, sWhere stays empty and
                                            // no tag filter applies.
                                            int Parenttag = objBLGen.GetGroupTagId(iTag, psTaga);
                                            if (Parenttag != 0)
                                            {
                                                sGstIns = objBLGen.GetRCMTagGSTIN(Parenttag, psTaga, ref strTag);
                                                if (sGstIns != "")
                                                {
                                                    if (strTag != "")
                                                    {
                                                        string MasterIds = objBLGen.GetRCMTagMasterIds(Parenttag, psTaga);
                                                        // MasterIds is spliced in as a comma list, e.g.
                                                        // "4,7,9" gives " AND data.iFaTag  in (4,7,9)".
                                                        sWhere = " AND data.iFaTag  in (" + MasterIds + ")";
                                                    }
                                                    else
                                                    {
                                                        FMessageBox.Show("Multi Entity Voucher Prefix is not defined.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                        return false;
                                                    }
                                                }
                                            }
                                        }
                                        // The later queries select the row's tag as iTagValue, so
                                        // tagged and untagged setups return the same column name.
                                        sItem = "data.iFaTag  iTagValue";
                                    }
                                    else
                                    {
                                        FMessageBox.Show("FATag is not defined.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return false;
                                    }

                                }
                                else
                                {
                                    // Without tag preferences an empty literal stands in for
                                    // iTagValue, keeping the query's column list the same shape.
                                    sItem = " ''  iTagValue";
                                }
                                string sCheck = string.Empty;
                                List<FControls.IDName> lstIDNames = new List<FControls.IDName>();
                                List<FControls.IDName> lstItem = new List<FControls.IDName>();
                                // The last argument selects header fields (1) versus body fields
                                // (0, used below). The names are passed as a quoted comma list.
                                lstvoucherfieldids = objBLGen.GetFieldsId(iComp, iVoucherType, "'sNarration','BillNo','BillDate', 'IsIGST'", 1);

                                // A narration header field is required for both roles; only the
                                // wording of the message depends on the mapping's Tag.
                                if (!(lstvoucherfieldids.Where(y => y.Tag == "sNarration").ToList().Count > 0))
                                {
                                    if (Convert.ToInt32(lstSectionmaster[0].Tag) == 0)
                                    {
                                        FControls.FMessageBox.Show("Narration field is not defined in header(Purchase-RCM).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                    else
                                    {
                                        FControls.FMessageBox.Show("Narration field is not defined in header(Payment-RCM).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                    return false;
                                }
                                // Purchase role: each body row with sales data contributes its
                                // product id to lstIDNames and an account id to lstItem. ID is the
                                // 1-based row number, and Name holds the id as a string.
                                if (Convert.ToInt32(lstSectionmaster[0].Tag) == 0)
                                {
                                    for (int i = 0; i < objTrans.BodyData.Count(); i++)
                                    {
                                        if (objTrans.BodyData[i].Sales != null)
                                        {
                                            lstIDNames.Add(new FControls.IDName { ID = i + 1, Name = Convert.ToString(objTrans.BodyData[i].Sales.Product) });
                                            lstItem.Add(new FControls.IDName { ID = i + 1, Name = Convert.ToString(objTrans.BodyData[0].Book) });
                                        }
                                    }
                                }
                                else
                                {

                                    // Payment role: the item, remarks and units body fields must
                                    // all be defined before rows are read.
                                    lstvoucherBodyfieldids = objBLGen.GetFieldsId(iComp, iVoucherType, "'sRemarks','Item','Units','crt','srt','irt'", 0);
                                    if (!(lstvoucherBodyfieldids.Where(y => y.Tag == "Item").ToList().Count > 0))
                                    {
                                        FControls.FMessageBox.Show("Item field is not defined in body(Payment-RCM).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return false;
                                    }
                                    if (!(lstvoucherBodyfieldids.Where(y => y.Tag == "sRemarks").ToList().Count > 0))
                                    {
                                        FControls.FMessageBox.Show("Remarks field is not defined in body(Payment-RCM).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return false;
                                    }
                                    if (!(lstvoucherBodyfieldids.Where(y => y.Tag == "Units").ToList().Count > 0))
                                    {
                                        FControls.FMessageBox.Show("Units field is not defined in body(Payment-RCM).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return false;
                                    }
                                    if (lstvoucherBodyfieldids.Where(y => y.Tag == "Item").ToList().Count > 0)
                                    {
                                        const int iItemFieldFlag = 16777216;
                                        // The constant sets a single high bit (2^24) on the item
                                        // field id. The result is compared with the ids stored in
                                        // each row's BodyExtra, so both must carry the same bit.
                                        int iItemFieldid = lstvoucherBodyfieldids.Where(y => y.Tag == "Item").ToList()[0].Id | iItemFieldFlag;


                                        // Rows whose BodyExtra is null are skipped silently. For
                                        // the others, the Tag of the item extra field gives the
                                        // product id and the row Code gives the account id.
                                        for (int i = 0; i < objTrans.BodyData.Count(); i++)
                                        {
                                            if (objTrans.BodyData[i].BodyExtra != null)
                                            {
                                                List<IdNamePair> lstBodyField = objTrans.BodyData[i].BodyExtra.ToList().Where(x => x.ID == iItemFieldid).ToList();
                                                if (lstBodyField.Count > 0)
                                                {
                                                    lstIDNames.Add(new FControls.IDName { ID = i + 1, Name = Convert.ToString(lstBodyField[0].Tag) });
                                                    lstItem.Add(new FControls.IDName { ID = i + 1, Name = Convert.ToString(objTrans.BodyData[i].Code) });
                                                }
                                                else
                                                {
                                                    // Missing items are collected rather than reported
                                                    // one by one, e.g. two bad rows give "[Row No : 2]
                                                    // Item selection is mandatory." and "[Row No : 5]
                                                    // ..." on separate lines.
                                                    sCheck = sCheck + "[Row No : " + (i + 1).ToString() + "] Item selection is mandatory." + Environment.NewLine;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        FControls.FMessageBox.Show("", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return false;
                                    }
                                }
                                // All row errors appear together in one message, and the save is
                                // blocked.
                                if (!string.IsNullOrEmpty(sCheck))
                                {
                                    FControls.FMessageBox.Show(sCheck, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return false;
                                }
                                List<ValidateAccount> lstAccount = new List<ValidateAccount>();
                                List<ValidateProduct> lstProduct = new List<ValidateProduct>();
                                if (lstItem.Count > 0)
                                {
                                    // Account ids are parsed back to int and de-duplicated, e.g.
                                    // rows with accounts 12, 12 and 15 give "12,15". A non-numeric
                                    // Name throws and ends in the catch block.
                                    int[] idList = lstItem.Select(x => Convert.ToInt32(x.Name)).Distinct().ToArray();
                                    string sAccountIds = string.Join(",", idList);
                                    lstAccount = objBLGen.GetAccountData(iComp, sAccountIds, ref sError);
                                    if (lstAccount != null)
                                    {
                                        // Self-invoicing only continues when at least one selected
                                        // account has a blank GSTIN. If every account has a GSTIN,
                                        // the voucher passes through with true.
                                        if (!(lstAccount.Where(x => string.IsNullOrEmpty(x.GSTIN.Trim())).Count() > 0))
                                        {
                                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : Selected customer GSTIN must be empty.");
                                            return true;
                                        }
                                    }
                                    // p_id keeps the same account list as a party filter for the
                                    // existing-voucher and self-invoice lookups below.
                                    p_id = sAccountIds;
                                }
                                if (lstIDNames.Count > 0)
                                {
                                    // Product ids are not de-duplicated, so a product repeated on
                                    // several rows appears several times in the list sent to
                                    // GetProductData.
                                    int[] idItemList = lstIDNames.Select(x => Convert.ToInt32(x.Name)).ToArray();
                                    string strItems = string.Join(",", idItemList);

                                    lstProduct = objBLGen.GetProductData(strItems, ref sError);

                                    // Mixing reverse-charge and other products in one voucher is
                                    // rejected, e.g. one "Reverse Charge" row plus one "Taxable"
                                    // row blocks the save.
                                    if (lstProduct.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0 && lstProduct.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                                    {
                                        FControls.FMessageBox.Show("Enter separate invoice for Reverse Charge products.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return false;
                                    }
                                }
                                // The date range defaults to the voucher's single day; only a
                                // reverse-charge voucher widens it to the whole month.
                                bool bRCMVoucher = false;
                                int iStartDate = iVoucherDate;
                                int iEndDate = iVoucherDate;
                                if (lstProduct.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0)
                                {

                                    bRCMVoucher = true;
                                }
                                #region Manage Start and End Date
                                if (bRCMVoucher)
                                {
                                    if (objPrefe.bRCMMonthlycalculate == 0)
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : Self-Invoice Monthly data not enabled in Preferences level.");
                                        return true;
                                    }
                                    // The month bounds are built as day-month-year strings, e.g. a
                                    // voucher on the 15th of April gives "01-4-<year>" and, since
                                    // DaysInMonth returns 30, "30-4-<year>". Both are converted
                                    // back to integer dates.
                                    DateTime dt = Convert.ToDateTime(objBLDate.IntToDateTime(objTrans.Header.Date));
                                    string sStartDate = "01-" + Convert.ToInt32(dt.Month).ToString() + "-" + Convert.ToInt32(dt.Year).ToString();
                                    iStartDate = objBLDate.DateToInt(objBLDate.StringToDate(sStartDate));
                                    int iInt = System.DateTime.DaysInMonth(Convert.ToInt32(dt.Year), Convert.ToInt32(dt.Month));
                                    string sEndDate = iInt.ToString() + "-" + Convert.ToInt32(dt.Month).ToString() + "-" + Convert.ToInt32(dt.Year).ToString();
                                    iEndDate = objBLDate.DateToInt(objBLDate.StringToDate(sEndDate));
                                }
                                else
                                {
                                    // Non reverse-charge vouchers use the daily path, which needs
                                    // its own preference flag.
                                    if (objPrefe.bRCMCalculate == 0)
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : Self-Invoice Daily data not enabled in Preferences level.");
                                        return true;
                                    }
                                }
                                #endregion

                                // These rows describe the voucher being saved. A null or empty
                                // result skips all merging and ends with the final true.
                                List<ClsRMCVoucherData> lstVoucherData = GetOnSaveRCMVoucherData(iComp, objTrans, lstSectionmaster, lstAccount, lstProduct, lstvoucherfieldids, lstvoucherBodyfieldids, iTag, ref sError);
                                if (lstVoucherData != null && lstVoucherData.Count > 0)
                                {
                                    // iCheck makes the first purchase lookup assign the list and
                                    // later ones append. This lets rows from several
                                    // purchase-mapped voucher types add up into one list.
                                    int iCheck = 0;
                                    List<ClsRMCVoucherData> lstPostVoucherData = new List<ClsRMCVoucherData>();
                                    List<IdNameTag> lstPurchase = lstRCMMaster.Where(x => Convert.ToInt32(x.Tag) == (int)RcmVoucherType.Purchase).ToList<IdNameTag>();
                                    if (lstPurchase.Count > 0)
                                    {
                                        for (int j = 0; j < lstPurchase.Count; j++)
                                        {
                                            string sNarrationBillNo = string.Empty;
                                            string sNarrationDate = string.Empty;
                                            // Each purchase mapping must name the columns holding
                                            // bill number and bill date. A zero result shows the
                                            // error text set by the call and blocks the save.
                                            int iNarrBillExits = objBLPref.GetRMCSectionDetailsColumnVlaues(iComp, lstPurchase[j].ID, ref sNarrationBillNo, ref sNarrationDate, ref sError);
                                            if (iNarrBillExits == 0)
                                            {
                                                FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return false;
                                            }
                                            if (iCheck == 0)
                                            {
                                                // Already-posted purchase rows in [iStartDate,
                                                // iEndDate] are fetched, narrowed by the tag filter
                                                // (sWhere) and the party list (p_id).
                                                lstPostVoucherData = objBLPref.GetRCMExistPurchaseVoucherData(iComp, lstPurchase[j].ID, iStartDate, iEndDate, sNarrationBillNo, sNarrationDate, bTagPrefix, sItem, sWhere, bRCMVoucher, 0, p_id);
                                                iCheck = 1;
                                            }
                                            else
                                            {
                                                List<ClsRMCVoucherData> lstPostVoucherData1 = new List<ClsRMCVoucherData>();
                                                lstPostVoucherData1 = objBLPref.GetRCMExistPurchaseVoucherData(iComp, lstPurchase[j].ID, iStartDate, iEndDate, sNarrationBillNo, sNarrationDate, bTagPrefix, sItem, sWhere, bRCMVoucher, 0, p_id);
                                                lstPostVoucherData.AddRange(lstPostVoucherData1);
                                            }
                                        }
                                    }
                                    // iPayExist plays the same role for payments. The first
                                    // payment lookup appends when purchase rows were found and
                                    // replaces the list otherwise; later lookups always append.
                                    int iPayExist = 0;
                                    List<IdNameTag> lstPayment = lstRCMMaster.Where(x => Convert.ToInt32(x.Tag) == (int)RcmVoucherType.Payment).ToList<IdNameTag>();
                                    if (lstPayment.Count > 0)
                                    {
                                        for (int j = 0; j < lstPayment.Count; j++)
                                        {
                                            string sNarrationBillNo = string.Empty;
                                            int iRemarksExits = objBLPref.GetRMCSectionDetailsColumns(iComp, lstPayment[j].ID, ref sNarrationBillNo, ref sError);
                                            if (iRemarksExits == 0)
                                            {
                                                FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return false;
                                            }
                                            if (iPayExist == 0)
                                            {
                                                if (lstPostVoucherData.Count > 0)
                                                {
                                                    List<ClsRMCVoucherData> lstPostVoucherData1 = new List<ClsRMCVoucherData>();
                                                    lstPostVoucherData1 = objBLPref.GetRCMExistPaymentVoucherData(iComp, lstPayment[j].ID, iStartDate, iEndDate, sNarrationBillNo, bTagPrefix, sItem, sWhere, bRCMVoucher, 0, p_id);
                                                    lstPostVoucherData.AddRange(lstPostVoucherData1);
                                                    iPayExist = 1;
                                                }
                                                else
                                                {
                                                    lstPostVoucherData = objBLPref.GetRCMExistPaymentVoucherData(iComp, lstPayment[j].ID, iStartDate, iEndDate, sNarrationBillNo, bTagPrefix, sItem, sWhere, bRCMVoucher, 0, p_id);
                                                    iPayExist = 1;
                                                }
                                            }
                                            else
                                            {
                                                List<ClsRMCVoucherData> lstPostVoucherData1 = new List<ClsRMCVoucherData>();
                                                lstPostVoucherData1 = objBLPref.GetRCMExistPaymentVoucherData(iComp, lstPayment[j].ID, iStartDate, iEndDate, sNarrationBillNo, bTagPrefix, sItem, sWhere, bRCMVoucher, 0, p_id);
                                                lstPostVoucherData.AddRange(lstPostVoucherData1);
                                            }
                                        }
                                    }
                                    // For a new voucher the current rows are simply added to the
                                    // posted ones.
                                    if (!objTrans.Header.Flags.Editing)
                                    {
                                        lstPostVoucherData.AddRange(lstVoucherData);
                                    }

                                    else if (objTrans.Header.Flags.Editing)
                                    {

                                        if (lstPostVoucherData != null)
                                        {
                                            // When editing, the saved copy of this voucher is also
                                            // among the posted rows. Rows matching a current row
                                            // on voucher type and number are dropped before the
                                            // current rows are added, so each voucher counts once.
                                            // Example: a stored type-5 "PUR/10" row is replaced by
                                            // the edited "PUR/10" rows.
                                            lstPostVoucherData = lstPostVoucherData.Where(x => !lstVoucherData.Any(y => y.iVoucherType == x.iVoucherType && y.sVNO == x.sVNO)).ToList();
                                            lstPostVoucherData.AddRange(lstVoucherData);
                                        }
                                    }

                                    string sExistingSelfIvoiceVoucherNo = string.Empty;
                                    // This lookup passes an empty party filter, unlike the later
                                    // one that passes p_id. Both results go to the dialog.
                                    sExistingSelfIvoiceVoucherNo = objBLGen.GetRCMSelfInvoiceExistsVoucherNo(iComp, bRCMVoucher, iStartDate, iEndDate, sWhere, ref sError, "");
                                    if (lstPostVoucherData != null)
                                    {
                                        if (lstPostVoucherData.Count > 0)
                                        {
                                            sError = string.Empty;
                                            // The current voucher's SelfInvVoucherNo is used to
                                            // find the self-invoice it was previously linked to.
                                            // The first match is then loaded with all of its rows.
                                            List<string> lstsExistingSelfIvoiceVoucherNo = objBLGen.GetSelfInvoiceVoucherNoByVNo(lstVoucherData[0].SelfInvVoucherNo, ref sError);
                                            if (lstsExistingSelfIvoiceVoucherNo.Count > 0)
                                            {
                                                sError = string.Empty;
                                                List<ClsRMCVoucherData> existselfinvoicelist = objBLPref.GetSelfInvoicesData(iComp, lstsExistingSelfIvoiceVoucherNo[0], ref sError);
                                                if ((existselfinvoicelist != null) && (existselfinvoicelist.Count > 0))
                                                {
                                                    List<ClsRMCVoucherData> currentselfinvoicelist = existselfinvoicelist.Where(x => x.SelfInvVoucherNo == lstVoucherData[0].SelfInvVoucherNo).ToList<ClsRMCVoucherData>();
                                                    if (currentselfinvoicelist.Count > 0)
                                                    {
                                                        var dtm = Convert.ToDateTime(objBLDate.IntToDateTime(currentselfinvoicelist[0].Date));
                                                        // The month is zero-padded to compare with the
                                                        // stored sMonth, e.g. 7 becomes "07" while 11 stays
                                                        // "11".
                                                        string existmonth = dtm.Month < 10 ? "0" + dtm.Month.ToString() : Convert.ToString(dtm.Month);
                                                        string existyear = Convert.ToString(dtm.Year);
                                                        // The linked self-invoice is stale if its month or
                                                        // year differs, if its book account is no longer
                                                        // among the voucher's accounts, or if the entity tag
                                                        // changed.
                                                        if (existmonth != lstVoucherData[0].sMonth || existyear != lstVoucherData[0].sYear || lstItem.Where(x => x.Name == Convert.ToString(currentselfinvoicelist[0].iBookNo)).Count() == 0 || (bTagPrefix && iTag != currentselfinvoicelist[0].iTagValue))
                                                        {
                                                            // The current voucher's rows are removed from the
                                                            // stale self-invoice. Whatever remains is reposted
                                                            // under the first remaining row's voucher type and
                                                            // date.
                                                            existselfinvoicelist = existselfinvoicelist.Where(x => x.SelfInvVoucherNo != lstVoucherData[0].SelfInvVoucherNo).ToList<ClsRMCVoucherData>();
                                                            if (existselfinvoicelist.Count > 0)
                                                            {
                                                                int resultId = objBLPref.PostMonthDiffRCMVouchers(iComp, existselfinvoicelist[0].iVoucherType, existselfinvoicelist, existselfinvoicelist[0].Date, bTagPrefix, true, null);
                                                                if (resultId > 0)
                                                                {
                                                                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Data posted successfully.");
                                                                }
                                                                else
                                                                {
                                                                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [URDealerPurchase] btnSave_Click : Self Invoices data posted failed.");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // If nothing remains, the stale self-invoice is
                                                                // deleted outright by its voucher number through a
                                                                // server request carrying the logged-in session id.
                                                                if (currentselfinvoicelist != null && currentselfinvoicelist.Count > 0)
                                                                {
                                                                    string sDocNoToDelete = currentselfinvoicelist[0].sVNO;
                                                                    if (sDocNoToDelete != "")
                                                                    {
                                                                        VoucherDeleteStatus objDeleteStatus = null;

                                                                        objDeleteStatus = Connection.CallServeRequest(ServiceType.ScriptsStatic, new object[] { TransMethods.DeleteByPrefix, currentselfinvoicelist[0].iVoucherType, sDocNoToDelete, Convert.ToInt32(Application.Current.Properties["LogId"]) }).ReturnData as VoucherDeleteStatus;

                                                                        if (objDeleteStatus.Deleted)
                                                                        {
                                                                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] DeleteRowSelfInvoicesVoucher : Self Invoice deleted successfully.");
                                                                        }
                                                                        else
                                                                        {
                                                                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] DeleteRowSelfInvoicesVoucher : Self Invoice delete failed - " + objDeleteStatus.Errors[0].ToString());
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }


                                            bool bSelfInvExists = false;
                                            bool bIsDraft = false;
                                            // Indexing [0] cannot fail here because the
                                            // self-invoice mapping check earlier required at least
                                            // one entry.
                                            int iSection = lstRCMMaster.Where(x => Convert.ToInt32(x.Tag) == (int)RcmTypes.SelfInvoice).ToList<IdNameTag>()[0].ID;

                                            sError = string.Empty;
                                            // A non-empty number means a self-invoice already
                                            // covers this period and party, which the dialog
                                            // receives as bSelfInvExists.
                                            string sSelfInvoiceVoucherNo = objBLGen.GetRCMSelfInvoiceExistsVoucherNo(iComp, bRCMVoucher, iStartDate, iEndDate, sWhere, ref sError, p_id);
                                            if (!string.IsNullOrEmpty(sSelfInvoiceVoucherNo))
                                            {
                                                bSelfInvExists = true;
                                            }

                                            // Only reverse-charge (monthly) vouchers open the
                                            // dialog; the daily path falls through to the final
                                            // true.
                                            if (bRCMVoucher)
                                            {
                                                wndURDealerPurchase wnd = new wndURDealerPurchase(lstPostVoucherData, iVoucherType, sDocNo, bRCMVoucher, bSelfInvExists, bIsDraft, iVoucherDate, bTagPrefix, strTag, lstProduct, iSection, sSelfInvoiceVoucherNo, sExistingSelfIvoiceVoucherNo);

                                                wnd.ShowDialog();
                                                // Closing the dialog through its close flag lets the
                                                // save continue without posting.
                                                if(wnd.bRCMClose)
                                                    return true;
                                                // The rows the user kept in the dialog replace the
                                                // merged list. An empty list lets the save continue
                                                // without posting.
                                                lstPostVoucherData = wnd.lstCurrentVoucherdata.ToList<ClsRMCVoucherData>();

                                                if (lstPostVoucherData.Count() > 0)
                                                {
                                                    // The first row is stamped with the first body row's
                                                    // entity tag before posting, matching the tag used
                                                    // for the filters above.
                                                    lstPostVoucherData[0].iTagValue = objTrans.BodyData[0].FATag;
                                                    objTrans = PostCurrentVocher(iComp, objTrans, lstPostVoucherData, lstvoucherfieldids, lstvoucherBodyfieldids, lstProduct, bIsDraft);

                                                    // A null result from posting is not treated as
                                                    // failure; it also reaches the final true.
                                                    if (objTrans != null)
                                                        return true;
                                                }
                                                else
                                                {
                                                    return true;
                                                }
                                            }

                                        }

                                    }
                                }
                            }
                            else
                            {
                                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : Vouchers mapping not found. ");
                                return true;
                            }
                        }
                    }

                    #endregion
                    #endregion
                }
                // Reached when preferences are missing, when no self-invoice mapping exists, when
                // no current rows were built, or on the daily path.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including failed parsing or lookups, is shown to the user and
                // logged, and it blocks the save with false.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : " + ex.Message);
                return false;
            }
        }
        #endregion ReverseCharge GenerateSelfInvoice
    }
}
