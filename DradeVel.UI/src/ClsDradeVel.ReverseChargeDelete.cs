/*
 * Runs when a voucher is deleted and removes or recalculates the reverse-charge self-invoice
 * entries tied to it, after checking the company's GST preferences and the voucher-type mapping.
 * The method first collects the product and account ids from the voucher rows, along with an
 * optional tag filter. It then picks either a monthly window, when any product is in the "Reverse
 * Charge" category, or the single transaction date. Existing self-invoice voucher numbers for that
 * window decide the path: delete self-invoice rows directly, or sum the stored purchase and
 * payment data and compare it with the current voucher. A true result lets the caller go on. False
 * means a validation message was shown, the user declined, or an error was caught.
 */
using System;
using System.Linq;
using DradeVel.DataStructs;
using DradeVel.BL;
using Common = Focus.Common;
using Conn = Focus.Conn;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        #region Variables
        /// <summary>
        /// Log file name passed to every LogFile call in this method.
        /// </summary>
        const string AppFN = "Focus8GSTUI.log";
        /// <summary>
        /// Caption shown on every message box raised here.
        /// </summary>
        const string AppCaption = "Focus8GST";
        #endregion

        /// <summary>
        /// Returns true for every "nothing to do" case, such as a suspended voucher, preferences
        /// switched off or no mapping. It also returns true after a delete attempt, whether or not
        /// that delete succeeded. It returns false only after an error message, a declined prompt
        /// or a failed reset. iFieldId, strFieldName, iRowindex and objSettings are not read in
        /// this body.
        /// </summary>
        public bool ReverseChargeDelete(Focus.Transactions.DataStructs.Transaction objTrans, Focus.TranSettings.DataStructs.VWVoucherSettings objSettings, Int32 iFieldId, String strFieldName, int iRowindex)
        {
            // Stays false unless the try block reaches its end, so a caught exception always
            // yields false.
            bool bRes = false;
            // Set only when the preferences carry a tag (iTag > 0); passed to the purchase and
            // payment queries so they know a tag filter applies.
            bool bRCMMonthlyDataCal = false;
            try
            {
                // SQL fragment appended to the existence and data queries; it stays empty when no
                // tag filter applies.
                string sFATagPostSQL = string.Empty;

                Int32 iFATagValue = 0;
                string FinalTransactionIDMultiple = string.Empty;

                #region SelfInvoice
                #region Reverse Charge Exceed

                // Column expression handed to the purchase and payment queries: the tag column
                // when tagging is on, an empty literal otherwise.
                string sFATagPostWhere = string.Empty;
                // A suspended voucher has nothing posted to undo, so it is accepted at once.
                if (objTrans.Header.Flags.Suspended)
                {
                    return true;
                }

                GSTPreferences objGSTpref = new GSTPreferences();
                int FinYearID = GetiYearID.iYearID;
                int CompID = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
                // When no preferences row comes back, the whole block is skipped and the method
                // falls through to the true result at the end.
                objGSTpref = objBLPref.GetPreferencesDetails(CompID, FinYearID, ref sError);
                if (objGSTpref != null)
                {
                    if (objGSTpref.iCDId <= 0)
                    {
                        Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeDelete : No data available in Preferences.");
                        return true;
                    }
                    // Neither the daily nor the monthly self-invoice option is on, so there is
                    // nothing to undo.
                    if (objGSTpref.bRCMCalculate == 0 && objGSTpref.bRCMMonthlycalculate == 0)
                    {
                        Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeDelete : Self-Invoice data not enabled in Preferences level.");
                        return true;
                    }

                    Focus.Transactions.DataStructs.TransBody[] arrTransBody = objTrans.BodyData;
                    int iVoucherType = objTrans.Header.VoucherType;
                    string sCurVNO = objTrans.Header.DocNo;
                    int iTransDate = objTrans.Header.Date;
                    string sAppStartDate = "01-02-2019";
                    Common.DataStructs.Date AppStartDate = objBLDate.StringToDate(sAppStartDate);
                    int iValidFromDate = objGSTpref.iRCMMonthlyAppDate;
                    // Transaction dates are held as integers and compared directly; vouchers dated
                    // before the configured applicability date are left alone.
                    if (iTransDate < iValidFromDate)
                    {
                        Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : The reverse charge mechanism should work only after selected date under Enable Self-Invoice posting for RCM services under Section 9(3).");
                        return true;
                    }

                    // Each entry's Tag selects its role: Tag 2 supplies the voucher type used for
                    // self-invoice deletion, Tag 0 entries are queried as purchase data and Tag 1
                    // entries as payment data.
                    System.Collections.Generic.List<Common.DataStructs.IdNameTag> lstRCM= objBLPref.GetRCMVouchersSections(CompID, ref sError);
                    if (lstRCM != null)
                    {
                        // Without any Tag 2 entry there is no self-invoice voucher type to act on.
                        // This check also guarantees that the later [0] lookups on Tag 2 entries
                        // find an element.
                        if (lstRCM.Where(x => Convert.ToInt32(x.Tag) == 2).Count() > 0)
                        {
                            // Only entries whose ID equals the current voucher type are kept; the
                            // first of them decides below how rows are read.
                            System.Collections.Generic.List<Common.DataStructs.IdNameTag> lstRMCVouchers1 = lstRCM.Where(x => x.ID == iVoucherType).ToList();
                            if (lstRMCVouchers1.Count > 0)
                            {
                                System.Collections.Generic.List<IDNameTag> lstItemsDetails = new System.Collections.Generic.List<IDNameTag>();
                                int iBook = 0;


                                // With a tag configured, the first row's FATag drives the filter
                                // for the whole voucher.
                                if (objGSTpref.iTag > 0)
                                {
                                    bRCMMonthlyDataCal = true;
                                    iFATagValue = arrTransBody[0].FATag;
                                    if (iFATagValue > 0)
                                    {
                                        string sRCMTagGSTIN = string.Empty;  
                                        string RCMModule = objBLGen.GetMasterTableName(CompID, Convert.ToInt32(objGSTpref.iTag), ref sError);
                                       
                                        // The GSTIN is returned through the ref argument. A
                                        // non-empty return means the tag itself was found; the
                                        // GSTIN must still be non-empty for the tag to be usable.
                                        string strGSTinExist = objBLGen.GetRCMTagGSTIN(iFATagValue, RCMModule, ref sRCMTagGSTIN);
                                        if (!string.IsNullOrEmpty(strGSTinExist))
                                        {
                                            if (sRCMTagGSTIN != "")
                                            {
                                                // Filters the later queries to this single tag
                                                // value.
                                                sFATagPostSQL = " AND data.iFaTag = " + iFATagValue.ToString();
                                            }
                                            else
                                            {
                                                Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : " + "FATag is not defined");
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            // When the tag itself is not found, its group tag is
                                            // tried. A result of 0 leaves sFATagPostSQL empty, so
                                            // no tag filter is added even though tagging is on.
                                            int iFATag = objBLGen.GetGroupTagId(iFATagValue, RCMModule);
                                            if (iFATag != 0)
                                            {
                                                strGSTinExist = objBLGen.GetRCMTagGSTIN(iFATag, RCMModule, ref sRCMTagGSTIN);
                                                if (strGSTinExist != "")
                                                {
                                                    if (sRCMTagGSTIN != "")
                                                    {
                                                        string sTags = objBLGen.GetRCMTagMasterIds(iFATag, RCMModule);
                                                        // Filters by every master id returned for the group
                                                        // as a comma-separated IN list.
                                                        sFATagPostSQL = " AND data.iFaTag  in (" + sTags + ")";
                                                    }
                                                    else
                                                    {
                                                       Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeExceed : " + "FATag is not defined");
                                                        return false;
                                                    }
                                                }
                                            }
                                        }
                                        // Set whenever the first row has a tag, including the
                                        // group-not-found case above.
                                        sFATagPostWhere = "data.iFaTag  iTagValue";
                                    }
                                    else
                                    {
                                        // A zero or negative tag on the first row blocks the
                                        // delete with an error.
                                        FControls.FMessageBox.Show("FATag is not defined.", AppCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                        return false;
                                    }
                                }
                                else
                                    sFATagPostWhere = " ''  iTagValue";

                                string sMandatoryFieldShow = string.Empty;
                                System.Collections.Generic.List<FControls.IDName> lstIDNames = new System.Collections.Generic.List<FControls.IDName>();
                                System.Collections.Generic.List<FControls.IDName> lstBookName = new System.Collections.Generic.List<FControls.IDName>();
                                // A Tag 0 mapping reads products from each row's Sales part and
                                // takes the account from the first row's Book for every row.
                                // Otherwise the item is read from the row's extra fields and the
                                // account from each row's Code.
                                if (Convert.ToInt32(lstRMCVouchers1[0].Tag) == 0)
                                {
                                    iBook = arrTransBody[0].Book;
                                    for (int i = 0; i < arrTransBody.Count(); i++)
                                    {
                                        if (arrTransBody[i].Sales != null)
                                        {
                                            // ID holds the 1-based row number, so row index 0 is
                                            // stored as 1.
                                            lstIDNames.Add(new FControls.IDName { ID = i + 1, Name = Convert.ToString(arrTransBody[i].Sales.Product) });
                                            lstBookName.Add(new FControls.IDName { ID = i + 1, Name = Convert.ToString(arrTransBody[0].Book) });
                                        }
                                    }
                                }
                                else
                                {
                                    iBook = arrTransBody[0].Code;

                                    // Looks up the voucher's field entries tagged 'Item'; the
                                    // first one supplies the field id searched for in each row's
                                    // extra fields.
                                    lstItemsDetails = objBLGen.GetFieldsId(CompID, iVoucherType, "'Item'", 0);
                                    if (lstItemsDetails.Where(y => y.Tag == "Item").Count() > 0)
                                    {
                                        // The field id is combined with the 0x1000000 bit because
                                        // the extra-field IDs are compared against that combined
                                        // value below.
                                        int iItemFieldid = lstItemsDetails.Where(y => y.Tag == "Item").ToList()[0].Id | 0x1000000;
                                        for (int i = 0; i < arrTransBody.Count(); i++)
                                        {
                                            // Rows without extra fields are skipped and produce no
                                            // mandatory-field message.
                                            if (arrTransBody[i].BodyExtra != null)
                                            {
                                                System.Collections.Generic.List<Common.DataStructs.IdNamePair> lstdata = arrTransBody[i].BodyExtra.ToList().Where(x => x.ID == iItemFieldid).ToList();
                                                if (lstdata.Count > 0)
                                                {
                                                    lstIDNames.Add(new FControls.IDName { ID = i + 1, Name = Convert.ToString(lstdata[0].Tag) });
                                                    lstBookName.Add(new FControls.IDName { ID = i + 1, Name = Convert.ToString(arrTransBody[i].Code) });
                                                }
                                                else
                                                {
                                                    // Collects one line per row that lacks an item, so
                                                    // all missing rows are reported in a single message.
                                                    sMandatoryFieldShow += "[Row No : " + (i + 1).ToString() + "] Item selection is mandatory." + Environment.NewLine;
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // No 'Item' field is defined for this voucher type, so the
                                        // delete is refused.
                                        FControls.FMessageBox.Show("", AppCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                        return false;
                                    }
                                }

                                if (!string.IsNullOrEmpty(sMandatoryFieldShow))
                                {
                                    FControls.FMessageBox.Show(sMandatoryFieldShow, AppCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    return false;
                                }
                                System.Collections.Generic.List<ValidateAccount> lstAccDetails = new System.Collections.Generic.List<ValidateAccount>();
                                System.Collections.Generic.List<ValidateProduct> lstItemDetails = new System.Collections.Generic.List<ValidateProduct>();
                                if (lstBookName.Count > 0)
                                {
                                    // Joins the distinct account ids into a list that also filters
                                    // the later queries; for example, rows with accounts 12, 12
                                    // and 15 give "12,15".
                                    string accIds = string.Join(",", lstBookName.Select(x => Convert.ToInt32(x.Name)).Distinct().ToArray());
                                    lstAccDetails = objBLGen.GetAccountData(CompID, accIds, ref sError);
                                    if (lstAccDetails != null)
                                    {
                                        // If every selected account has a GSTIN, none is an
                                        // unregistered party, so there is nothing to reverse and
                                        // the method returns true.
                                        if (lstAccDetails.Where(x => string.IsNullOrEmpty(x.GSTIN.Trim())).Count() == 0)
                                        {
                                            Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeDelete : Selected customer GSTIN must be empty.");
                                            return true;
                                        }
                                    }
                                    FinalTransactionIDMultiple = accIds;
                                }
                                if (lstIDNames.Count > 0)
                                {
                                    // Product ids are not de-duplicated, so a product repeated
                                    // across rows appears more than once in the list.
                                    string prodIds = string.Join(",", lstIDNames.Select(x => Convert.ToInt32(x.Name)).ToArray());
                                    lstItemDetails = objBLGen.GetProductData(prodIds, ref sError);
                                    // Reverse-charge products mixed with other products in one
                                    // voucher are rejected.
                                    if (lstItemDetails.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0
                                        && lstItemDetails.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                                    {
                                        FControls.FMessageBox.Show("Enter separate invoice for Reverse Charge products.", AppCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                        return false;
                                    }
                                }

                                bool bSelfInvReverseCharge = false;
                                int iStartDate = iTransDate;
                                int iEndDate = iTransDate;
                                System.Collections.Generic.List<ClsRMCVoucherData> lstData = new System.Collections.Generic.List<ClsRMCVoucherData>();

                                // One reverse-charge product is enough to switch to the monthly
                                // self-invoice path.
                                if (lstItemDetails.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0)
                                {
                                    bSelfInvReverseCharge = true; 
                                }
                                if (bSelfInvReverseCharge)
                                {
                                    // The monthly path needs the monthly preference; the
                                    // non-reverse-charge path needs the daily one. If the needed
                                    // one is off, the method returns true without action.
                                    if (objGSTpref.bRCMMonthlycalculate == 0)
                                    {
                                        Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeDelete : Self-Invoice Monthly data not enabled in Preferences level.");
                                        return true;
                                    }
                                    DateTime dtTransDate = Convert.ToDateTime(objBLDate.IntToDateTime(objTrans.Header.Date));
                                    // Builds day-month-year strings without zero padding; for
                                    // month 4, sFromDate is "01-4-<year>" and, with 30 days,
                                    // sTodate is "30-4-<year>". Together they span the whole month
                                    // of the transaction.
                                    string sFromDate = "01-" + Convert.ToInt32(dtTransDate.Month) + "-" + Convert.ToInt32(dtTransDate.Year);
                                    iStartDate = objBLDate.DateToInt(objBLDate.StringToDate(sFromDate));
                                    int days = DateTime.DaysInMonth(Convert.ToInt32(dtTransDate.Year), Convert.ToInt32(dtTransDate.Month));
                                    string sTodate = days + "-" + Convert.ToInt32(dtTransDate.Month) + "-" + Convert.ToInt32(dtTransDate.Year);
                                    iEndDate = objBLDate.DateToInt(objBLDate.StringToDate(sTodate));
                                }
                                else
                                {
                                    // On the daily path the window stays a single day, because
                                    // iStartDate and iEndDate both keep the transaction date.
                                    if (objGSTpref.bRCMCalculate == 0)
                                    {
                                        Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeDelete : Self-Invoice Daily data not enabled in Preferences level.");
                                        return true;
                                    }
                                }
                                // Cleared so that any text left in sError after this point comes
                                // from the existence lookup.
                                sError = string.Empty;
                                // Returns the comma-separated voucher numbers of self-invoices
                                // already posted in the window. An empty result means nothing was
                                // generated, so the method falls through to true.
                                string sAddedVnos = objBLGen.GetRCMSelfInvoiceExistsVoucherNo(CompID, bSelfInvReverseCharge, iStartDate, iEndDate, sFATagPostSQL, ref sError, FinalTransactionIDMultiple);
                                if (!string.IsNullOrEmpty(sAddedVnos))
                                {
                                    if (bSelfInvReverseCharge)
                                    {
                                        string sAbbr = objBLGen.GetsAbbrByVType(iVoucherType, ref sError);
                                        string sNewVno = sAbbr + ":" + sCurVNO;
                                        string[] AddedVnos = sAddedVnos.Split(',');
                                        // Only the first non-empty voucher number in the list
                                        // reaches the delete call, because both outcomes return
                                        // true.
                                        foreach (var sVno in AddedVnos)
                                        {
                                            if (!string.IsNullOrEmpty(sVno))
                                            {
                                                // Only the first Tag 2 entry is used as the
                                                // self-invoice voucher type.
                                                int iLedVtype = lstRCM.Where(x => Convert.ToInt32(x.Tag) == 2).ToList()[0].ID;
                                                int iRes = objBLPref.DeleteRowSelfInvoicesVoucher(CompID, iBook, iLedVtype, sVno, sNewVno, null, false);
                                                if (iRes == 1)
                                                {
                                                    Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeDelete : Voucher Deleted.");
                                                    return true;
                                                }
                                                else
                                                {
                                                    return true;
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        #region Delete Rows
                                        int selectCount = 0;
                                        decimal curPurchases = 0;
                                        decimal deletePurchases = 0;
                                        // Amount of the voucher being deleted: the sum of
                                        // Sales.Gross for rows with a Sales part when any mapping
                                        // has Tag 0, otherwise the sum of every row's OrigAmount.
                                        if (lstRMCVouchers1.Where(x => Convert.ToInt32(x.Tag) == 0).Count() > 0)
                                        {
                                            for (int i = 0; i < arrTransBody.Count(); i++)
                                            {
                                                if (arrTransBody[i].Sales != null)
                                                {
                                                    curPurchases += arrTransBody[i].Sales.Gross;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            for (int i = 0; i < arrTransBody.Count(); i++)
                                            {
                                                curPurchases += arrTransBody[i].OrigAmount;
                                            }
                                        }
                                        System.Collections.Generic.List<Common.DataStructs.IdNameTag> lstPurchases;


                                        lstPurchases = lstRCM.Where(x => Convert.ToInt32(x.Tag) == 0).ToList();
                                        if (lstPurchases.Count > 0)
                                        {
                                            for (int i = 0; i < lstPurchases.Count; i++)
                                            {
                                                string sReferAcc = string.Empty;
                                                string ReferSection = string.Empty;
                                                // Each Tag 0 mapping must have its section settings;
                                                // a zero result shows sError and stops with false.
                                                int iSecDetails = objBLPref.GetRMCSectionDetailsColumnVlaues(CompID, lstPurchases[i].ID, ref sReferAcc, ref ReferSection, ref sError);
                                                if (iSecDetails == 0)
                                                {
                                                    FControls.FMessageBox.Show(sError, AppCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                    return false;
                                                }
                                                // The first query replaces lstData and later ones
                                                // append, so lstData holds the purchase rows of all
                                                // Tag 0 mappings.
                                                if (selectCount == 0)
                                                {
                                                    lstData = objBLPref.GetRCMExistPurchaseVoucherData(CompID, lstPurchases[i].ID, iStartDate, iEndDate, sReferAcc, ReferSection, bRCMMonthlyDataCal, sFATagPostWhere, sFATagPostSQL, bSelfInvReverseCharge, 0, FinalTransactionIDMultiple);
                                                    selectCount = 1;
                                                }
                                                else
                                                {
                                                    System.Collections.Generic.List<ClsRMCVoucherData> lstExistingRCMData = new System.Collections.Generic.List<ClsRMCVoucherData>();
                                                    lstExistingRCMData = objBLPref.GetRCMExistPurchaseVoucherData(CompID, lstPurchases[i].ID, iStartDate, iEndDate, sReferAcc, ReferSection, bRCMMonthlyDataCal, sFATagPostWhere, sFATagPostSQL, bSelfInvReverseCharge, 0, FinalTransactionIDMultiple);
                                                    lstData.AddRange(lstExistingRCMData);
                                                }
                                            }
                                        }

                                        // Reset so that the first payment query appends to, or
                                        // replaces, lstData depending on whether purchase rows
                                        // were found.
                                        selectCount = 0;
                                        System.Collections.Generic.List<Common.DataStructs.IdNameTag> lstPayment;
                                        lstPayment = lstRCM.Where(x => Convert.ToInt32(x.Tag) == 1).ToList();
                                        if (lstPayment.Count > 0)
                                        {
                                            for (int i = 0; i < lstPayment.Count; i++)
                                            {
                                                string sReferAcc = string.Empty;
                                                int iSecDetails = objBLPref.GetRMCSectionDetailsColumns(CompID, lstPayment[i].ID, ref sReferAcc, ref sError);
                                                if (iSecDetails == 0)
                                                {
                                                    FControls.FMessageBox.Show(sError, AppCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                    return false;
                                                }
                                                if (selectCount == 0)
                                                {
                                                    // Appending keeps the purchase rows already
                                                    // collected; replacing is used only when lstData is
                                                    // still empty.
                                                    if (lstData.Count > 0)
                                                    {
                                                        System.Collections.Generic.List<ClsRMCVoucherData> lstExistingRCMData = new System.Collections.Generic.List<ClsRMCVoucherData>();
                                                        lstExistingRCMData = objBLPref.GetRCMExistPaymentVoucherData(CompID, lstPayment[i].ID, iStartDate, iEndDate, sReferAcc, bRCMMonthlyDataCal, sFATagPostWhere, sFATagPostSQL, bSelfInvReverseCharge, 0, FinalTransactionIDMultiple);
                                                        lstData.AddRange(lstExistingRCMData);
                                                        selectCount = 1;
                                                    }
                                                    else
                                                    {
                                                        lstData = objBLPref.GetRCMExistPaymentVoucherData(CompID, lstPayment[i].ID, iStartDate, iEndDate, sReferAcc, bRCMMonthlyDataCal, sFATagPostWhere, sFATagPostSQL, bSelfInvReverseCharge, 0, FinalTransactionIDMultiple);
                                                        selectCount = 1;
                                                    }
                                                }
                                                else
                                                {
                                                    System.Collections.Generic.List<ClsRMCVoucherData> lstExistingRCMData = new System.Collections.Generic.List<ClsRMCVoucherData>();
                                                    lstExistingRCMData = objBLPref.GetRCMExistPaymentVoucherData(CompID, lstPayment[i].ID, iStartDate, iEndDate, sReferAcc, bRCMMonthlyDataCal, sFATagPostWhere, sFATagPostSQL, bSelfInvReverseCharge, 0, FinalTransactionIDMultiple);
                                                    lstData.AddRange(lstExistingRCMData);
                                                }
                                            }
                                        }

                                        // Amount left after this voucher is removed: stored total
                                        // minus current amount. For example, 7000 stored and 3000
                                        // current give 4000, which takes the <= 5000 branch.
                                        deletePurchases = lstData.Sum(x => x.Amount);
                                        deletePurchases = deletePurchases - curPurchases;

                                        // At or below 5000 the remaining data no longer calls for
                                        // a self-invoice, so the generated vouchers are removed.
                                        // Above 5000 only the rows linked to this voucher are
                                        // deleted.
                                        if (deletePurchases <= 5000)
                                        {
                                            // With exactly one stored record, no other voucher's
                                            // data needs resetting, so the self-invoice vouchers
                                            // are deleted without asking.
                                            if (lstData.Count == 1)
                                            {
                                                int iLedVtype = lstRCM.Where(x => Convert.ToInt32(x.Tag) == 2).ToList()[0].ID;
                                                if (iLedVtype > 0 && !string.IsNullOrEmpty(sAddedVnos))
                                                {
                                                    // Deletes the self-invoice vouchers listed in
                                                    // sAddedVnos through the transaction service,
                                                    // passing the session's LogId. A failed delete is
                                                    // only logged, with its first error, and still
                                                    // returns true.
                                                    Common.DataStructs.Output op = Conn.Connection.CallServeRequest(Common.DataStructs.ServiceType.TransactionService, Common.DataStructs.TransMethods.DeleteVouchers, iLedVtype, sAddedVnos, Convert.ToInt32(System.Windows.Application.Current.Properties["LogId"]));
                                                    Focus.Transactions.DataStructs.VoucherDeleteStatus resDelete = op.ReturnData as Focus.Transactions.DataStructs.VoucherDeleteStatus;
                                                    if (resDelete.Deleted)
                                                    {
                                                        Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [URDealerPurchase] ReverseChargeDelete :  Self Invoices data updated successfully.");
                                                        return true;
                                                    }
                                                    else
                                                    {
                                                        Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [URDealerPurchase] ReverseChargeDelete :  Self Invoices data updated failed - " + resDelete.Errors[0].ToString());
                                                        return true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Several records share the window, so the user must
                                                // confirm before the stored tax calculations are
                                                // cleared; answering No returns false.
                                                System.Windows.MessageBoxResult result = FControls.FMessageBox.Show("Your daily exemption of 5000 limit is reduced, system will clear all the calculate taxes. " + Environment.NewLine + " Do you want to proceed?", AppCaption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                                                if (result == System.Windows.MessageBoxResult.Yes)
                                                {
                                                    // Drops the records of the voucher being deleted,
                                                    // matched by both voucher type and number, so only
                                                    // the other vouchers' data is reset.
                                                    lstData = lstData.Where(x => x.iVoucherType != iVoucherType || x.sVNO != sCurVNO).ToList();
                                                    // A result of 1 is treated as success and leads on
                                                    // to deleting the self-invoice vouchers; any other
                                                    // value returns false.
                                                    int iRes = objBLPref.ResetOrSaveRCMVoucherData(CompID, lstData, true, null);
                                                    if (iRes == 1)
                                                    {
                                                        int iLedVtype = lstRCM.Where(x => Convert.ToInt32(x.Tag) == 2).ToList()[0].ID;
                                                        if (iLedVtype > 0 && !string.IsNullOrEmpty(sAddedVnos))
                                                        {
                                                            Common.DataStructs.Output op = Conn.Connection.CallServeRequest(Common.DataStructs.ServiceType.TransactionService, Common.DataStructs.TransMethods.DeleteVouchers, iLedVtype, sAddedVnos, Convert.ToInt32(System.Windows.Application.Current.Properties["LogId"]));
                                                            Focus.Transactions.DataStructs.VoucherDeleteStatus resDelete = op.ReturnData as Focus.Transactions.DataStructs.VoucherDeleteStatus;
                                                            if (resDelete.Deleted)
                                                            {
                                                                Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [URDealerPurchase] ReverseChargeDelete :  Self Invoices data updated successfully.");
                                                                return true;
                                                            }
                                                            else
                                                            {
                                                                Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [URDealerPurchase] ReverseChargeDelete :  Self Invoices data updated failed - " + resDelete.Errors[0].ToString());
                                                                return true;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [URDealerPurchase] ReverseChargeDelete : Data updated failed ");
                                                        return false;
                                                    }
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            string sAbbr = objBLGen.GetsAbbrByVType(iVoucherType, ref sError);
                                            string sNewVno = sAbbr + ":" + sCurVNO;
                                            int iLedVtype = lstRCM.Where(x => Convert.ToInt32(x.Tag) == 2).ToList()[0].ID;
                                            int iRes = objBLPref.DeleteRowSelfInvoicesVoucher(CompID, iBook, iLedVtype, sAddedVnos, sNewVno, null, false);
                                            if (iRes == 1)
                                            {
                                                Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeDelete : Voucher Deleted.");
                                                return true;
                                            }
                                            else
                                            {
                                                return true;
                                            }
                                        }
                                        #endregion
                                    }

                                }
                            }
                            else
                            {
                                Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeDelete : Vouchers mapping not found. ");
                                return true;
                            }
                        }
                    }
                }
                #endregion
                #endregion
                // Reached when a check above ends without returning: no preferences, no Tag 2
                // mapping, no existing self-invoices, or no delete condition met.
                bRes = true;
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user and logged, and the method then returns
                // false.
                FControls.FMessageBox.Show(ex.Message, AppCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile(AppFN, DateTime.Now.ToString() + " [ClsDradeVel] ReverseChargeDelete : " + ex.Message);
                bRes = false;
            }
            return bRes;
        }
    }
}
