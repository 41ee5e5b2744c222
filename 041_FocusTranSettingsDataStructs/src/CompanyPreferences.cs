using System;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The company's preferences as loaded at login (Application.Current.Properties["Preference"]).
    /// </summary>
    [Serializable]
    public class CompanyPreferences
    {
    }
}
