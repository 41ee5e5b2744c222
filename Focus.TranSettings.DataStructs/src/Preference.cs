using System;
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
        /// Preference ids of the RMA category (028's RMA serial numbers): quantities on the
        /// alternate unit, a number that can't be issued again, numbers unique across items, the
        /// voucher number as the serials' prefix on inward, the number asked before the quantity,
        /// numeric numbers only. No source gives the ids: numbered from 1.
        /// </summary>
        public enum RMA
        {
            RMABasedOnAlternateQuantity = 1,
            RMANumberCantBeResend,
            RMANumberUniqueAcrossAllItems,
            PrefixVoucherNoToSerialNoInInward,
            InputRMANoBeforeQuantity,
            RMAAlwaysNumeric
        }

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
        /// The value of the preference a field-id enum member names (its number is the field id).
        /// </summary>
        public static int GetValue(CompanyPreferences objPreferences, PreferenceCategories eCategory, Enum eFieldId)
        {
            return GetValue(objPreferences, eCategory, Convert.ToInt32(eFieldId));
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

        /// <summary>
        /// The text of preference iFieldId of the category; empty when the preferences, the
        /// category or the text are missing.
        /// </summary>
        public static string GetText(CompanyPreferences objPreferences, PreferenceCategories eCategory, int iFieldId)
        {
            PrefFldText objText = GetTexts(objPreferences, eCategory).FirstOrDefault(p => p.FieldId == iFieldId);
            return objText == null || objText.Text == null ? string.Empty : objText.Text;
        }

        /// <summary>
        /// The values of the category's preferences from iStartId on, in the order of their ids.
        /// </summary>
        public static int[] GetValueArray(CompanyPreferences objPreferences, PreferenceCategories eCategory, int iStartId)
        {
            PreferenceData objData = GetCategory(objPreferences, eCategory);
            if (objData == null || objData.IdValArray == null)
                return new int[0];
            return objData.IdValArray.Where(p => p.FieldId >= iStartId).OrderBy(p => p.FieldId).Select(p => p.Value).ToArray();
        }

        /// <summary>
        /// The texts of the category's preferences iStartId to iEndId, one a field id (empty where
        /// none is stored); an iEndId below iStartId (-1) takes the stored texts from iStartId on,
        /// in the order of their ids.
        /// </summary>
        public static string[] GetPreferenceTexts(CompanyPreferences objPreferences, PreferenceCategories eCategory, int iStartId, int iEndId)
        {
            PrefFldText[] arrTexts = GetTexts(objPreferences, eCategory);
            if (iEndId < iStartId)
                return arrTexts.Where(p => p.FieldId >= iStartId).OrderBy(p => p.FieldId).Select(p => p.Text ?? string.Empty).ToArray();
            string[] arrResult = new string[iEndId - iStartId + 1];
            for (int i = 0; i < arrResult.Length; i++)
            {
                PrefFldText objText = arrTexts.FirstOrDefault(p => p.FieldId == iStartId + i);
                arrResult[i] = objText == null || objText.Text == null ? string.Empty : objText.Text;
            }
            return arrResult;
        }

        private static PreferenceData GetCategory(CompanyPreferences objPreferences, PreferenceCategories eCategory)
        {
            if (objPreferences == null || objPreferences.ArrPreferenceData == null)
                return null;
            return objPreferences.ArrPreferenceData.FirstOrDefault(p => p != null && p.TagId == (int)eCategory);
        }

        private static PrefFldText[] GetTexts(CompanyPreferences objPreferences, PreferenceCategories eCategory)
        {
            PreferenceData objData = GetCategory(objPreferences, eCategory);
            return objData == null || objData.IdTextArray == null ? new PrefFldText[0] : objData.IdTextArray.Where(p => p != null).ToArray();
        }
    }
}
