namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// The preference field ids the voucher popups read, by the category they stand in
    /// (Preference.GetValue's field id): under PreferenceCategories.GeneralPreferences the
    /// inventory tag, under ResOptions whether expired batches may be reserved and whether the
    /// reserved quantity leaves out decimals. No source gives the ids: numbered from 0.
    /// </summary>
    public static class Preferences
    {
        public static class GeneralPreferences
        {
            public const int InvTagNo = 0;
        }

        public static class ResOptions
        {
            public const int ExpiredBatch = 0;
            public const int ReserveQtyExcludingDecPoint = 1;
        }
    }
}
