using Focus.CoreMasters.DataStructs;



namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Contract for downloaded exchange rate schemas, with errors reported through the ref
    /// parameters.
    /// </summary>
    public interface IExchangeRateDownload
    {
        /// <summary>
        /// To get currency id based on currencycode
        /// </summary>
        int GetCurrencyId(string CurrencyCode, ref int iErrorNo, ref string strErrorMsg, int iCompanyId);
        /// <summary>
        /// To save ExchangeRateDownload Details
        /// </summary>
        void SaveExRateDownload(ExchangeRateDownloadStruct objExRateDwnld, ref int iErrorNo, ref string strErrorMsg, int iCompanyId);
        /// <summary>
        /// To Get Exchange Rate Download Details based on ExRateDownloadId
        /// </summary>
        ExchangeRateDownloadStruct GetExRateDownloadBySchemaId(int iExRateDwnldId, ref int iErrorNo, 
                                    ref string strErrorMsg, int iCompanyId);
    }
}
