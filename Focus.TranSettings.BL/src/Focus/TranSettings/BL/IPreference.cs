/*
 * Declares the WCF service contract for company-wide transaction preferences: the preference
 * record, inventory and financial voucher settings, the VAT and settings wizards, batch-code
 * generation rules, recent items and a validation call. Each operation takes a company id, named
 * iComp, iCompId or iCompanyId. Arguments and results are data contracts from the TranSettings
 * DataStructs namespace under the DATS alias, or the shared IdNamePair and IdValuePair types. The
 * partial Preference class in this namespace implements it.
 */
using System.ServiceModel;
using DATS = Focus.TranSettings.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.TranSettings.BL
{
    [ServiceContract]
    public interface IPreference
    {
        [OperationContract]
        bool ReleaseMutex(int iComp);

        [OperationContract]
        DATS.CompanyPreferences LoadPreference(int iComp);

        [OperationContract]
        ReturnStatus SavePreference(DATS.CompanyPreferences CompPref, int iComp);

        [OperationContract]
        DATS.RecentItem[] GetRecentItems(int iLanguageId, int iCompanyId);

        [OperationContract]
        int SaveSettingsWizard(int iPosStatus, bool bPosRestaurant, int iComp, int iUserId);

        [OperationContract]
        IdNamePair[] LoadInventoryVouchers(int iComp);

        /// <summary>
        /// Sends the voucher list and the reserve-stock list together as two id/name arrays in one
        /// call and reports the outcome as a bool.
        /// </summary>
        [OperationContract]
        bool UpdateInventoryVouchers(IdNamePair[] arrVouchers, IdNamePair[] arrReserveStk, int iComp);

        /// <summary>
        /// Carries currency, arap, document and posting settings as four arrays in a single call.
        /// The separate LoadFinancial operations below each return one of these, for one voucher.
        /// </summary>
        [OperationContract]
        bool UpdateFinancialAccount(DATS.CurrencyPrefData[] arrCurrency, DATS.ArapPrefDate[] arrArap, IdNamePair[] arrDoc, DATS.PostingPrefData[] arrPosting, int iComp);

        [OperationContract]
        DATS.VWVoucherSeries[] LoadFinancialDocument(int iVoucher, int iComp);

        [OperationContract]
        DATS.CurrencyPrefData LoadFinancialCurrency(int iVoucher, int iComp);

        [OperationContract]
        DATS.ArapPrefDate LoadFinancialARAP(int iVoucher, int iComp);

        [OperationContract]
        DATS.PostingPrefData LoadFinancialPosting(int iVoucher, int iComp);

        [OperationContract]
        int LoadInventoryStock(int iVoucher, int iComp);

        [OperationContract]
        int LoadIfImported(int iComp);

        [OperationContract]
        DATS.PrefTagData IsPreferencesCheck(int iComp);

        [OperationContract]
        bool Preferencechange(int iMasaterTypeId, int iComp);

        [OperationContract]
        IdValuePair[] TranSettingsValidation(IdValuePair[] arrInput, int iComp);

        [OperationContract]
        int SaveVATWizard(int iVatStatus, DATS.VATFields[] arrVATFields, int iComp);

        [OperationContract]
        string SaveBatchCodeGeneration(DATS.BatchCodeGeneration[] arrBachCode, int iCompId);

        [OperationContract]
        DATS.BatchCodeGeneration[] LoadBatchCodeGeneration(int iCompId);
    }
}
