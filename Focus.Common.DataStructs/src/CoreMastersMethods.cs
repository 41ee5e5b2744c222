namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Method codes of the core-masters service (ServiceType.CoreMaster): element 0 of the
    /// Input's parameters.
    /// </summary>
    public enum CoreMastersMethods
    {
        ExchangeRateGet,
        GetExchangeRates,
        GetVoucherTypeForDataManagement,
        ImportSettingsInfo,
        ItemRates,
        getCustomerDiscLimitDets,
        ExportSettingsInfo
    }
}
