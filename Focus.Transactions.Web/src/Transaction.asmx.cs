/*
 * Turns a session id into the session's company, login and calendar type, then passes each request
 * to a business-layer object. Transactions handles stock, balances, voucher row edits, bins, WMS
 * and document history. VoucherPopups handles hire purchase and pre-fetch, Preference handles
 * company preferences, and VoucherWiz handles voucher design settings. Each method gets its
 * business object from ClassFactory.Instance, and most set m_objCalType from GetCalType before the
 * call so the business layer works with the session's value. The shared state used here is two
 * lists kept by the rest of the partial class, lstCompPref and lstVouchersFieldSettings; some
 * preference and field save paths remove the matching entry from them before writing. Business
 * results come back as returned, except where a method below replaces or drops them.
 */
using System.Collections.Generic;
using System.Data.Common;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Preference = Focus.TranSettings.BL.Preference;

namespace Focus.Transactions.Web
{
    public partial class Transaction : ITransaction, ISessionMgmt
    {
        /// <summary>
        /// Company and login come from the same session, and the calendar type is set before the
        /// lookup. The trailing 0 is a fixed literal, passed the same way on every call from here.
        /// </summary>
        private decimal GetReservedQty(int iProduct, int iDate, int iWarehouse, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetReservedQty(iProduct, iDate, iWarehouse, iCompanyId, iLoginId, 0);
        }

        /// <summary>
        /// Unlike the session-based wrappers, this one takes company and user ids the caller has
        /// already resolved. It does not assign m_objCalType, so no calendar type from a session is
        /// applied on this path.
        /// </summary>
        private StockData GetStockData(InputStockData objInputDate, int iCompId, int iUserId)
        {
            return ClassFactory.Instance.CreateTransactionObject().GetStockData(objInputDate, iCompId, iUserId);
        }

        /// <summary>
        /// Public entry point. The business method takes the login id before the company id, the
        /// reverse of most calls in this file. Swapping the two ints would still compile but would
        /// pass each id in the other's place.
        /// </summary>
        public IdNamePair[] GetSellingAndBuyingrates(int iProductId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            return ClassFactory.Instance.CreateTransactionObject().GetSellingAndBuyingrates(iProductId, iLoginId, iCompanyId);
        }

        /// <summary>
        /// Pure pass-through with caller-supplied company and user ids. m_objCalType is not
        /// assigned, and bInventoryData and iAccountingDate are forwarded unchanged.
        /// </summary>
        private TagwiseBalance[] LoadTagwiseData(int iMasterId, bool bInventoryData, int iAccountingDate, int iCompId, int iUserId)
        {
            return ClassFactory.Instance.CreateTransactionObject().LoadTagwiseData(iMasterId, bInventoryData, iAccountingDate, iCompId, iUserId);
        }

        /// <summary>
        /// Same shape as LoadTagwiseData but keyed by product only. It has no inventory flag and no
        /// calendar type assignment.
        /// </summary>
        private TagwiseBalance[] LoadBinwiseData(int iProductId, int iAccountingDate, int iCompId, int iUserId)
        {
            return ClassFactory.Instance.CreateTransactionObject().LoadBinwiseData(iProductId, iAccountingDate, iCompId, iUserId);
        }

        /// <summary>
        /// Company and login are resolved and the calendar type is set before the balance query for
        /// iAcc, iDate, iDep and objBalType. No DbTransaction is supplied; the cast gives the null
        /// literal the DbTransaction type, so overload resolution treats it as that parameter.
        /// </summary>
        private decimal GetAccountBalance(int iAcc, int iDate, int iDep, BalanceType objBalType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetAccountBalance(iAcc, iDate, iDep, objBalType, iCompanyId, iLoginId, (DbTransaction)null);
        }

        /// <summary>
        /// Only the company id is resolved from the session; GetLastRate receives no login id. The
        /// product, iFATag, customer and bSales values are forwarded exactly as given.
        /// </summary>
        private decimal GetLastRate(int iProduct, int iFATag, int iCust, bool bSales, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetLastRate(iProduct, iFATag, iCust, bSales, iCompanyId);
        }

        /// <summary>
        /// VoidRows, DeleteRows, CancelVoucher and AppendVoucher share one shape. Login and company
        /// come from the session, the calendar type is set, and the voucher is named by
        /// iVoucherType plus strVoucherNo. bUpdateInv exists only on this variant and is forwarded
        /// with arrBodyIds and iLogId.
        /// </summary>
        private VoucherPostStatus VoidRows(int iVoucherType, string strVoucherNo, int[] arrBodyIds, bool bUpdateInv, int iLogId, string strSessionId)
        {
            int iLoginId = GetLoginId(strSessionId);
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.VoidRows(iVoucherType, strVoucherNo, arrBodyIds, bUpdateInv, iLogId, iCompanyId, iLoginId);
        }

        /// <summary>
        /// Takes the same inputs as VoidRows minus bUpdateInv. arrBodyIds is forwarded without
        /// checks, so empty or null arrays are left to DeleteRows in the business layer.
        /// </summary>
        private VoucherPostStatus DeleteRows(int iVoucherType, string strVoucherNo, int[] arrBodyIds, int iLogId, string strSessionId)
        {
            int iLoginId = GetLoginId(strSessionId);
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.DeleteRows(iVoucherType, strVoucherNo, arrBodyIds, iLogId, iCompanyId, iLoginId);
        }

        /// <summary>
        /// Takes the same parameters as DeleteRows, including the arrBodyIds selection. The
        /// business layer's VoucherPostStatus comes back unchanged.
        /// </summary>
        private VoucherPostStatus CancelVoucher(int iVoucherType, string strVoucherNo, int[] arrBodyIds, int iLogId, string strSessionId)
        {
            int iLoginId = GetLoginId(strSessionId);
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.CancelVoucher(iVoucherType, strVoucherNo, arrBodyIds, iLogId, iCompanyId, iLoginId);
        }

        /// <summary>
        /// The body and footer arrays are forwarded as supplied, with no merging or validation
        /// here. The caller's arrays reach AppendVoucher directly.
        /// </summary>
        private VoucherPostStatus AppendVoucher(int iVoucherType, string strVoucherNo, TransBody[] arrBodyData, FooterData[] arrFooter, int iLogId, string strSessionId)
        {
            int iLoginId = GetLoginId(strSessionId);
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.AppendVoucher(iVoucherType, strVoucherNo, arrBodyData, arrFooter, iLogId, iCompanyId, iLoginId);
        }

        /// <summary>
        /// At the business call the login id comes before the company id, as in
        /// GetSellingAndBuyingrates. Keep that order if the signature is touched.
        /// </summary>
        private TransBody[] GetRemainingToIssue(int iProdOrderId, int iDate, string strSessionId)
        {
            int iLoginId = GetLoginId(strSessionId);
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetRemainingToIssue(iProdOrderId, iDate, iLoginId, iCompanyId);
        }

        /// <summary>
        /// Any error text GetBins writes into strError stays local and is discarded when the method
        /// returns. Callers receive only the BinsData result.
        /// </summary>
        private BinsData LoadBinDetails(BinsParam objBinsParam, string strSessionId)
        {
            string strError = string.Empty;
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetBins(objBinsParam, iCompanyId, ref strError);
        }

        /// <summary>
        /// Builds display text from bin quantities using the company's settings. The array reaches
        /// GetBinsDisplay unchanged, so handling of an empty or null array happens there.
        /// </summary>
        private string GetBinsDisplay(BinsQuantity[] arrBinsData, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetBinsDisplay(arrBinsData, iCompanyId);
        }

        /// <summary>
        /// chkZeroBalance is optional and defaults to false; it reaches GetWMSItemDetail unchanged.
        /// The wrapper's product naming maps onto the business layer's item method.
        /// </summary>
        private WMSItemDetail GetWMSProductDetail(int iProductId, string strSessionId, bool chkZeroBalance = false)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetWMSItemDetail(iProductId, iCompanyId, chkZeroBalance);
        }

        /// <summary>
        /// The wrapper's location naming maps onto the business layer's GetWMSBinDetail. The id is
        /// passed through with the session's company.
        /// </summary>
        private WMSBinDetail GetWMSLocationDetail(int iLocationId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetWMSBinDetail(iLocationId, iCompanyId);
        }

        /// <summary>
        /// The skid id is forwarded as given; lookups are scoped only by the session's company.
        /// </summary>
        private WMSSkidDetail GetWMSSkidDetail(int iSkidtId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetWMSSkidDetail(iSkidtId, iCompanyId);
        }

        /// <summary>
        /// Takes no entity id. The result depends only on the session's company and the calendar
        /// type set just before the call.
        /// </summary>
        private string GetOpeningBalanceofBin(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetOpeningBalanceofBin(iCompanyId);
        }

        /// <summary>
        /// Item, skid number and batch are all forwarded together. The returned
        /// SkidAllocationRestriction comes from the business layer unchanged.
        /// </summary>
        private SkidAllocationRestriction CheckSkidAllocationSetting(int iItem, string sSkidNo, string sBatch, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.CheckSkidAllocationSetting(iItem, sSkidNo, sBatch, iCompanyId);
        }

        /// <summary>
        /// History is looked up by voucher type and voucher number within the session's company.
        /// </summary>
        private DocHistory[] LoadDocHistory(int iVoucherType, string strVoucherNo, int iHeaderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.GetDocHistory(iVoucherType, strVoucherNo, iCompanyId);
        }

        /// <summary>
        /// Passes audit id and header id through to SaveDocHistory and returns the string it
        /// produces.
        /// </summary>
        private string SaveDocHistoy(int iVoucherType, int iAuditId, int iHeaderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Focus.Transactions.BL.Transactions objTransaction = ClassFactory.Instance.CreateTransactionObject();
            objTransaction.m_objCalType = GetCalType(strSessionId);
            return objTransaction.SaveDocHistory(iVoucherType, iAuditId, iHeaderId, iCompanyId);
        }

        /// <summary>
        /// Uses a VoucherPopups object rather than Transactions. iErrorNo and strErrorMsg are
        /// passed by ref all the way down, so whatever GetHirePurchaseSale writes to them reaches
        /// this method's caller.
        /// </summary>
        private HPData GetHirePurchaseSale(int iHirePurchaseId, string strSessionId, ref int iErrorNo, ref string strErrorMsg)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objPopups.m_objCalType = GetCalType(strSessionId);
            return objPopups.GetHirePurchaseSale(iHirePurchaseId, iCompanyId, ref iErrorNo, ref strErrorMsg);
        }

        /// <summary>
        /// Returns true whenever the business call comes back. If ReleaseMutex throws, the
        /// exception propagates instead, so a true result means only that no exception occurred.
        /// </summary>
        private bool ReleaseMutex(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            objPreference.ReleaseMutex(iCompanyId);
            return true;
        }

        /// <summary>
        /// Reads the company's preferences through Preference with the session's calendar type. It
        /// does not consult or fill lstCompPref.
        /// </summary>
        private CompanyPreferences LoadPreference(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.LoadPreference(iCompanyId);
        }

        /// <summary>
        /// Before saving, this company's entry is dropped from lstCompPref so the list no longer
        /// holds the old preferences.
        /// </summary>
        private ReturnStatus SavePreference(CompanyPreferences ret, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Only the first entry whose ID matches is removed because of the break. The removal
            // happens before SavePreference runs, so the entry is gone even if the save then
            // fails.
            for (int iIndex = 0; iIndex < lstCompPref.Count; iIndex++)
            {
                if (lstCompPref[iIndex].ID == iCompanyId)
                {
                    lstCompPref.RemoveAt(iIndex);
                    break;
                }
            }
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            // This is the only wrapper in the file that sets SessionId on the Preference object,
            // and it takes the value from GetLogId.
            objPreference.SessionId = GetLogId(strSessionId);
            return objPreference.SavePreference(ret, iCompanyId);
        }

        /// <summary>
        /// Company-scoped audit log query with no calendar type assigned. Each row comes back as a
        /// string array.
        /// </summary>
        private List<string[]> LoadPreferenceAuditLog(int iCategory, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreatePreferenceObject().LoadPreferenceAuditLog(iCategory, iCompanyId);
        }

        // objParams means CopyFlows for Action Preference and Master Id for Action CogsFA
        private bool Preferencechange(int iAction, object objParams, string strSessionId)
        {
            // The company's lstCompPref entry is removed before the action is chosen. Even an
            // unknown iAction, which returns false, still drops that entry.
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            for (int iIndex = 0; iIndex < lstCompPref.Count; iIndex++)
            {
                if (lstCompPref[iIndex].ID == iCompanyId)
                {
                    lstCompPref.RemoveAt(iIndex);
                    break;
                }
            }
            // Action 0 unboxes objParams to int, so it must hold a boxed int; null throws
            // NullReferenceException and a boxed long throws InvalidCastException. Action 1 calls
            // CogsUpdateFA with only the company id and does not read objParams.
            switch (iAction)
            {
                case 0:
                    return objPreference.Preferencechange((int)objParams, iCompanyId);
                case 1:
                    return objPreference.CogsUpdateFA(iCompanyId);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The id/value pairs go to TranSettingsValidation with the company id, and its array is
        /// returned as is.
        /// </summary>
        private IdValuePair[] TranSettingsValidation(IdValuePair[] ret, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.TranSettingsValidation(ret, iCompanyId);
        }

        /// <summary>
        /// Returns the integer LoadDefCurrencyData reports for the session's company.
        /// </summary>
        private int LoadDefCurrencyData(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.LoadDefCurrencyData(iCompanyId);
        }

        /// <summary>
        /// CheckBatchProductCount, CheckRMAProductCount, CheckBinValue and CheckReservedStock share
        /// one shape. Each is a company-scoped Preference query whose int result is returned
        /// unchanged.
        /// </summary>
        private int CheckBatchProductCount(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.CheckBatchProductCount(iCompanyId);
        }

        private int CheckRMAProductCount(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.CheckRMAProductCount(iCompanyId);
        }

        private int CheckBinValue(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.CheckBinValue(iCompanyId);
        }

        private int CheckReservedStock(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.CheckReservedStock(iCompanyId);
        }

        /// <summary>
        /// A boolean counterpart to the batch and RMA count checks, scoped to the session's
        /// company.
        /// </summary>
        private bool ValidationBatchRMA(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.ValidationBatchRMA(iCompanyId);
        }

        /// <summary>
        /// Returns the int LoadIfImported reports for the company, without interpreting it here.
        /// </summary>
        private int LoadIfImported(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.LoadIfImported(iCompanyId);
        }

        /// <summary>
        /// The parameter is named strSessinId but is used exactly like strSessionId elsewhere.
        /// </summary>
        private PrefTagData IsPreferencesCheck(string strSessinId)
        {
            int iCompanyId = GetCompanyId(strSessinId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessinId);
            return objPreference.IsPreferencesCheck(iCompanyId);
        }

        /// <summary>
        /// Export reuses LoadPreference, so for the same session it returns the same result as the
        /// LoadPreference wrapper above.
        /// </summary>
        private CompanyPreferences ExportPreference(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.LoadPreference(iCompanyId);
        }

        /// <summary>
        /// An iCompId of 0 targets the session's company, and GetCompanyId is called only in that
        /// case; any other value is used as given. For example, from company 5, iCompId 0 saves to
        /// 5 and iCompId 7 saves to 7. Unlike SavePreference, no lstCompPref entry is removed and
        /// SessionId is not set.
        /// </summary>
        private ReturnStatus ImportPreference(CompanyPreferences objCompPref, string strSessionId, int iCompId)
        {
            Preference objPreference = ClassFactory.Instance.CreatePreferenceObject();
            objPreference.m_objCalType = GetCalType(strSessionId);
            return objPreference.SavePreference(objCompPref, iCompId == 0 ? GetCompanyId(strSessionId) : iCompId);
        }

        /// <summary>
        /// Each VoucherWiz wrapper in this file resolves the company from the session and sets
        /// m_objCalType before the business call.
        /// </summary>
        private IdNamePair[] LoadVouchers(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadVouchers(iCompanyId);
        }

        /// <summary>
        /// Returns the default report names as id/name pairs for the session's company.
        /// </summary>
        private IdNamePair[] GetDefaultReportsName(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.GetDefaultReportsName(iCompanyId);
        }

        /// <summary>
        /// Returns the voucher tree nodes built by LoadVoucherTree for the company.
        /// </summary>
        private VWVoucherTree[] LoadVoucherTree(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadVoucherTree(iCompanyId);
        }

        /// <summary>
        /// Any error text LoadVoucherSettings writes to strError is discarded. Callers see only the
        /// returned settings object.
        /// </summary>
        private VWVoucherSettings LoadVoucherSettings(int iVoucherType, string strSessionId)
        {
            string strError = string.Empty;
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadVoucherSettings(iVoucherType, iCompanyId, ref strError);
        }

        /// <summary>
        /// The field list, voucher type and bHeader flag are forwarded together, and the result
        /// comes back as a VWVoucherSettings.
        /// </summary>
        private VWVoucherSettings LoadVoucherFields(IdNamePair[] arrFields, int iVoucherType, bool bHeader, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadVoucherFields(arrFields, iVoucherType, bHeader, iCompanyId);
        }

        /// <summary>
        /// Grid customization is keyed by screen id within the company, not by voucher type.
        /// </summary>
        private GridCustomizationHeader[] LoadGridCustomizationOnScreenId(int iScreenId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadGridCustomizationOnScreenId(iScreenId, iCompanyId);
        }

        /// <summary>
        /// Saves the supplied headers for iScreenId and returns the business layer's boolean.
        /// </summary>
        private bool SaveGridCustmozation(GridCustomizationHeader[] arrGridCustomizationHeader, int iScreenId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.SaveGridCustmozation(arrGridCustomizationHeader, iScreenId, iCompanyId);
        }

        /// <summary>
        /// The wrapper takes iLangId before the session id, but the business call receives the
        /// company id before iLangId. Keep that order if the call is changed.
        /// </summary>
        private ReturnStatus SaveVoucherSettings(VWVoucherSettings ret, int iVoucherType, int iLangId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.SaveVoucherSettings(ret, iVoucherType, iCompanyId, iLangId);
        }

        /// <summary>
        /// Removes the first lstVouchersFieldSettings entry with the same company and voucher type,
        /// writes a line to Fields.log, then saves. iColMap is passed by ref down to
        /// SaveVoucherScreenFields, so the caller sees any value it assigns.
        /// </summary>
        private int SaveVoucherScreenFields(VWVoucherFields ret, ref int iColMap, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            for (int iIndex = 0; iIndex < lstVouchersFieldSettings.Count; iIndex++)
            {
                // The && short-circuits, so Tag is read only for entries of this company. Those
                // entries must carry a VoucherFieldData in Tag, because the as cast yields null
                // otherwise and reading iVoucherType then throws.
                if (lstVouchersFieldSettings[iIndex].ID == iCompanyId && (lstVouchersFieldSettings[iIndex].Tag as VoucherFieldData).iVoucherType == ret.iVoucherType)
                {
                    lstVouchersFieldSettings.RemoveAt(iIndex);
                    break;
                }
            }
            // The log line records the caption and voucher type before the save, so it is written
            // even when the save fails.
            FConvert.LogFile("Fields.log", string.Format("Service Scr: {0}, VoucherType: {1}", ret.sCaption, ret.iVoucherType));
            return objVoucherWiz.SaveVoucherScreenFields(ret, ref iColMap, iCompanyId);
        }

        /// <summary>
        /// Uses the same cache eviction as SaveVoucherScreenFields, by company and
        /// ret.iVoucherType, but writes no log line and has no column map.
        /// </summary>
        private int SaveVoucherFields(VWVoucherFields ret, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            for (int iIndex = 0; iIndex < lstVouchersFieldSettings.Count; iIndex++)
            {
                if (lstVouchersFieldSettings[iIndex].ID == iCompanyId && (lstVouchersFieldSettings[iIndex].Tag as VoucherFieldData).iVoucherType == ret.iVoucherType)
                {
                    lstVouchersFieldSettings.RemoveAt(iIndex);
                    break;
                }
            }
            return objVoucherWiz.SaveVoucherFields(ret, iCompanyId);
        }

        /// <summary>
        /// bIsLayout is forwarded to UpdateFieldsOrder along with the ordered field pairs and the
        /// voucher type.
        /// </summary>
        private int UpdateFieldsOrder(IdNamePair[] arrVoucherFlds, int iVoucherType, bool bIsLayout, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.UpdateFieldsOrder(arrVoucherFlds, iVoucherType, bIsLayout, iCompanyId);
        }

        /// <summary>
        /// The trigger definition is saved for the session's company, and the business layer's int
        /// result is returned.
        /// </summary>
        private int SaveVoucherTriggers(VWVoucherTriggers ret, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.SaveVoucherTriggers(ret, iCompanyId);
        }

        /// <summary>
        /// iVoucherType is narrowed to short. In the default unchecked context a value such as
        /// 40000 wraps to -25536 instead of failing.
        /// </summary>
        private IdNamePair[] GetVoucherFields(int iVoucherType, string strLogin, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.GetVoucherFields((short)iVoucherType, strLogin, iCompanyId);
        }

        /// <summary>
        /// Uses the same short narrowing as GetVoucherFields. The saved view is returned as a
        /// single id/name pair.
        /// </summary>
        private IdNamePair SaveVoucherViewFields(VWViews ret, int iVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.SaveVoucherViewFields(ret, (short)iVoucherType, iCompanyId);
        }

        /// <summary>
        /// Pairs with LoadVoucherReport below. The report array is saved for one voucher type, and
        /// the string result is returned.
        /// </summary>
        private string SaveVoucherReport(VoucherReport[] arrVWReport, int iVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.SaveVoucherReport(arrVWReport, iVoucherType, iCompanyId);
        }

        /// <summary>
        /// Loads the report entries saved for the voucher type within the company.
        /// </summary>
        private VoucherReport[] LoadVoucherReport(int iVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadVoucherReport(iVoucherType, iCompanyId);
        }

        /// <summary>
        /// ivfType is a byte and is passed with the field definition to DeleteVoucherField.
        /// </summary>
        private string DeleteVoucherField(VWVoucherFields ret, byte ivfType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.DeleteVoucherField(ret, ivfType, iCompanyId);
        }

        /// <summary>
        /// The layout variant returns a bool, while DeleteScreenVoucherFields returns a string.
        /// Callers must check them differently.
        /// </summary>
        private bool DeleteLayoutVoucherFields(int iFieldId, bool bBody, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.DeleteLayoutVoucherFields(iFieldId, bBody, iCompanyId);
        }

        /// <summary>
        /// Takes the same inputs as the layout variant, forwarded to the screen-field delete.
        /// </summary>
        private string DeleteScreenVoucherFields(int iFieldId, bool bBody, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.DeleteScreenVoucherFields(iFieldId, bBody, iCompanyId);
        }

        /// <summary>
        /// Always passes false as the third CreateNewVoucher argument. Callers cannot set that flag
        /// through this wrapper.
        /// </summary>
        private string CreateNewVoucher(VWVoucherTree ret, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.CreateNewVoucher(ret, iCompanyId, false);
        }

        /// <summary>
        /// The settings object names what to delete, and the business layer's string result is
        /// returned.
        /// </summary>
        private string DeleteVoucherSettings(VWVoucherSettings ret, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.DeleteVoucherSettings(ret, iCompanyId);
        }

        /// <summary>
        /// Deletes one view by id within the company.
        /// </summary>
        private bool DeleteVoucherView(int iViewId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.DeleteVoucherView(iViewId, iCompanyId);
        }

        /// <summary>
        /// Deletes one trigger by id within the company.
        /// </summary>
        private bool DeleteVoucherTrigger(int iTriggerId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.DeleteVoucherTrigger(iTriggerId, iCompanyId);
        }

        /// <summary>
        /// Loads the general settings for one voucher type.
        /// </summary>
        private GeneralVoucherSettings LoadGeneralSettings(int iVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadGeneralSettings(iVoucherType, iCompanyId);
        }

        private VWVoucherFields[] GetDocFields(int iVoucherType, int iSuppliedCompId, int iLanguageId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            // A positive iSuppliedCompId overrides the session's company; 0 or a negative value
            // falls back to it. For example, a session in company 5 passing 0 loads company 5. The
            // login id always comes from the session.
            int iFieldsCompId = iSuppliedCompId > 0 ? iSuppliedCompId : iCompanyId;
            VWVoucherFields[] arrFields = objVoucherWiz.GetDocFields(iVoucherType, iFieldsCompId, iLoginId, iLanguageId);
            // The cache is refreshed under the same company id the fields were loaded for.
            // Example: a session in company 5 asking with iSuppliedCompId 9 loads company 9's
            // fields and stores them under company 9.
            objVoucherWiz.UpdateCache(arrFields, iVoucherType, iLanguageId, iFieldsCompId);
            return arrFields;
        }

        /// <summary>
        /// Uses the same company choice as GetDocFields, but the result is returned without an
        /// UpdateCache call.
        /// </summary>
        private VWVoucherFields[] GetDocFieldsForFilter(int iVoucherType, int iSuppliedCompId, int iLanguageId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.GetDocFieldsForFilter(iVoucherType, iSuppliedCompId > 0 ? iSuppliedCompId : iCompanyId, iLoginId, iLanguageId);
        }

        /// <summary>
        /// Uses the same company choice and no cache update, through GetDocFieldsForHome.
        /// </summary>
        private VWVoucherFields[] GetDocFieldsForHome(int iVoucherType, int iSuppliedCompId, int iLanguageId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.GetDocFieldsForHome(iVoucherType, iSuppliedCompId > 0 ? iSuppliedCompId : iCompanyId, iLoginId, iLanguageId);
        }

        /// <summary>
        /// Both company and login come from the session, so the view fields are resolved for the
        /// calling user.
        /// </summary>
        private VWViewData GetViewFields(int iVoucherType, int iViewId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.GetViewFields(iVoucherType, iViewId, iCompanyId, iLoginId);
        }

        /// <summary>
        /// iUserId is taken from the caller rather than the session's login, so any user id can be
        /// passed for the session's company.
        /// </summary>
        private IdNamePair[] GetViewsForUser(int iVoucherType, int iUserId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.GetViewsForUser(iVoucherType, iUserId, iCompanyId);
        }

        /// <summary>
        /// Removes the listed master fields from views and returns the string DeleteViewMasterField
        /// produces.
        /// </summary>
        private string DeleteViewMasterField(IdNamePair[] arrMasterFileds, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.DeleteViewMasterField(arrMasterFileds, iCompanyId);
        }

        /// <summary>
        /// Public entry point that uses VoucherPopups without assigning a calendar type. The list
        /// of ids and iTagId are forwarded with the company id.
        /// </summary>
        public List<IdNamePair> PreFetchData(List<IdNamePair> lstPreFetchIds, int iTagId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateVoucherPopupsObject().PreFetchData(lstPreFetchIds, iTagId, iCompanyId);
        }

        /// <summary>
        /// bHeader and bLayout are both forwarded to LoadExtraFields unchanged.
        /// </summary>
        private IdNamePair[] LoadExtraFields(int iVoucherType, bool bHeader, bool bLayout, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadExtraFields(iVoucherType, bHeader, bLayout, iCompanyId);
        }

        /// <summary>
        /// Exports only when LoadVoucherSettings returns a non-null object. The load error is
        /// discarded and the method always returns an empty string, so callers cannot tell from the
        /// result whether a file was written.
        /// </summary>
        private string ExportVoucherWizard(int iVoucherType, string strFileName, string strSessionId)
        {
            string strError = string.Empty;
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            VWVoucherSettings objSettings = objVoucherWiz.LoadVoucherSettings(iVoucherType, iCompanyId, ref strError);
            if (objSettings != null)
            {
                ExportImport.Export(strFileName, objSettings);
            }
            return string.Empty;
        }

        /// <summary>
        /// Deletes one rule by id and returns the business layer's int unchanged.
        /// </summary>
        private int DeleteVoucherRule(int iRuleId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.DeleteVoucherRule(iRuleId, iCompanyId);
        }
    }
}
