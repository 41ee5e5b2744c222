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
        /// The table a field id's flag bits name: a body (tam_Body) or header narration
        /// (tam_Narration) field of the voucher's own tables, the narration kept with the body tag's
        /// data (tdtd_Narration). No source gives them: VTFIELDFLAG's custom-field bits (guessed).
        /// </summary>
        public const int tam_Body = (int)Focus.Common.DataStructs.VTFIELDFLAG.VTFLD_CUSTOM;
        public const int tam_Narration = (int)Focus.Common.DataStructs.VTFIELDFLAG.VTFLD_HEADER_CUSTOM;
        public const int tdtd_Narration = (int)Focus.Common.DataStructs.VTFIELDFLAG.VTFLD_HEADER_SCR_CUSTOM;

        /// <summary>
        /// The caption of the screen's message boxes: the main window's title.
        /// </summary>
        public static string MessageCaption
        {
            get { return Application.Current.MainWindow == null ? string.Empty : Application.Current.MainWindow.Title; }
        }

        /// <summary>
        /// The local (VAT) preferences the voucher entry reads: kept with the company's general
        /// preferences.
        /// </summary>
        public static Focus.Common.DataStructs.GeneralPreference LocalPref
        {
            get { return Pref; }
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
