using System.Linq;
using Focus.Common.DataStructs;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Reads a company's preference values.
    /// </summary>
    public static class Preference
    {
        /// <summary>
        /// The value of preference iFieldId of the category (the preference data whose TagId is
        /// the category); 0 when the preferences, the category or the preference are missing.
        /// </summary>
        public static int GetValue(CompanyPreferences objPreferences, PreferenceCategories eCategory, int iFieldId)
        {
            if (objPreferences == null || objPreferences.ArrPreferenceData == null)
                return 0;
            PreferenceData objData = objPreferences.ArrPreferenceData.FirstOrDefault(p => p.TagId == (int)eCategory);
            if (objData == null || objData.IdValArray == null)
                return 0;
            PrefFldVal objValue = objData.IdValArray.FirstOrDefault(p => p.FieldId == iFieldId);
            return objValue == null ? 0 : objValue.Value;
        }
    
        /// <summary>
        /// The name of master type iTagId in the company's list of masters (Id the master type,
        /// Name its caption); empty when the list or the type is missing.
        /// </summary>
        public static string GetTagName(IdNamePair[] arrMasters, int iTagId)
        {
            if (arrMasters == null)
                return string.Empty;
            IdNamePair objMaster = arrMasters.FirstOrDefault(p => p != null && p.ID == iTagId);
            return objMaster == null ? string.Empty : objMaster.Name;
        }
    }
}
