namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The transfer-account settings 028's bill adjustment reads (PreferenceCategories.TransferAccountSettings); no source gives the id: numbered from 1.
    /// </summary>
    public enum EnumTransferAccountSettingValues
    {
        EnterNarrationInTransferAccount = 1,
    }
}
