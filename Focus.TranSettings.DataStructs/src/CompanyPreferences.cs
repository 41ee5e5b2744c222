using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The company's preferences as Preference.LoadPreference reads and SavePreference writes them (and
    /// as loaded at login, Application.Current.Properties["Preference"]): the value and text settings
    /// grouped by category, and the external modules run on data import.
    /// </summary>
    [Serializable, DataContract]
    public class CompanyPreferences
    {
        /// <summary>
        /// The value of preference iFieldId of the category (Preference.GetValue on these preferences).
        /// </summary>
        public int GetValue(PreferenceCategories eCategory, int iFieldId)
        {
            return Preference.GetValue(this, eCategory, iFieldId);
        }

        [DataMember]
        public PreferenceData[] ArrPreferenceData { get; set; }
        [DataMember]
        public ExternalModules[] ArrExternalModules { get; set; }
        /// <summary>
        /// The user may open the preferences.
        /// </summary>
        [DataMember]
        public bool IsAccessible { get; set; }
    }
}
