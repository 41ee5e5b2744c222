using Focus.TranSettings.DataStructs;

namespace Focus.TranSettings.BL
{
    /// <summary>
    /// The preference categories the settings classes name as Preference.Preferences and
    /// Preference.transaction: the iCategory values of PreferenceCategories.
    /// </summary>
    public partial class Preference
    {
        public enum Preferences
        {
            General = PreferenceCategories.General,
            Mail = PreferenceCategories.MailSettings,
            Transactions = PreferenceCategories.TranVouchers
        }

        public const int transaction = (int)Preferences.Transactions;
    }
}
