/*
 * Declares the WCF operations for exchange rates: importing and exporting rates as sync files,
 * reading a currency's rates for an effective date, and saving or deleting them. Dates travel as
 * long values.
 */
using Focus.CoreMasters.DataStructs;
using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.CoreMasters.BL
{
    [ServiceContract]
    public interface IExchangeRateDefinition
    {        
        /// <summary>
        /// Reports only success and a message, with no error number.
        /// </summary>
        [OperationContract]
        bool ExchangeRateImport(int iCompanyID, string strImportPath, bool bIsServer, ref string strErrorMsg);

        [OperationContract]
        SyncStatus ExchangeRatesExport(SyncStatus objSyncStatus, int iToLocationId, long iStartDateTime, long iLastSentDateTime, int iCompanyID, ref string strErrorMsg,string strExportPath);

        [OperationContract]
        ExchangeRateBody[] GetExchangeRateDetails(int iCompanyID, int iCurrencyId, long iEffectiveDt, ref int iErrorNo,
                                                  ref string strErrorMsg);

        [OperationContract]
        void SaveExchangeRate(int iCompanyId, ExchangeRateHeader objExchangeRateHeader, ref int iErrorNo,
                                   ref string strErrorMsg, bool bIsFromSync, bool bIsServer ,bool IsFromImport);
        /// <summary>
        /// Identifies the rate by currency, detail id and effective date together.
        /// </summary>
        [OperationContract]
        void DeleteExchangeRate(int iCompanyId, int iCurrencyId, int iExchageRateDetId, long iEffectiveDate,
                                   ref int iErrorNo, ref string strErrorMsg);
    }
}
