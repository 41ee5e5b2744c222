using System.Windows;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// GlobalPref's members the voucher entry screen uses that the part's GlobalPref does not hold.
    /// </summary>
    public partial class GlobalPref
    {
        /// <summary>
        /// Which voucher GetRecord moves to from the one shown.
        /// </summary>
        public enum RecordIdentifier
        {
            PreviousRecord,
            NextRecord
        }

        /// <summary>
        /// The caption of the screen's message boxes: the main window's title.
        /// </summary>
        public static string MessageCaption
        {
            get { return Application.Current.MainWindow == null ? string.Empty : Application.Current.MainWindow.Title; }
        }

        /// <summary>
        /// The value of preference iFieldId of the category in the company's preferences.
        /// </summary>
        public static int GetValue(CompanyPreferences objPreferences, PreferenceCategories eCategory, int iFieldId)
        {
            return Preference.GetValue(objPreferences, eCategory, iFieldId);
        }
    }
}
