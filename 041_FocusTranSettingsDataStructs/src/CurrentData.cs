using System.Collections.Generic;
using Focus.Common.DataStructs;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The settings of the signed-in session, one instance per program: the preference values
    /// of the company, by category and preference id.
    /// </summary>
    public class CurrentData
    {
        private static readonly CurrentData m_objCurrent = new CurrentData();

        private readonly Dictionary<PreferenceCategories, Dictionary<int, int>> m_dicPreferences = new Dictionary<PreferenceCategories, Dictionary<int, int>>();

        public static CurrentData Get()
        {
            return m_objCurrent;
        }

        public static CurrentData get()
        {
            return m_objCurrent;
        }

        public static CurrentData Instance
        {
            get { return m_objCurrent; }
        }

        // the name the links and copy-document screens give the same instance
        public static CurrentData Current
        {
            get { return m_objCurrent; }
        }

        /// <summary>
        /// The signed-in user.
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// The company signed in to.
        /// </summary>
        public int CompanyId { get; set; }

        /// <summary>
        /// The language the user works in.
        /// </summary>
        public int LanguageId { get; set; }

        /// <summary>
        /// The accounting (working) date, packed as a Date int.
        /// </summary>
        public int AccountingDate { get; set; }

        /// <summary>
        /// The language chosen at login.
        /// </summary>
        public int DefaultLanguageId { get; set; }

        /// <summary>
        /// The second language the user works in.
        /// </summary>
        public int AlternateLanguageId { get; set; }

        /// <summary>
        /// The preference values loaded for the company, by category and preference id.
        /// </summary>
        /// <summary>
        /// The company's base currency (its decimals fix how rates are entered).
        /// </summary>
        public DefaultCurrency Currency { get; set; }

        /// <summary>
        /// The first date of the open accounting year (packed as year·65536+month·256+day).
        /// </summary>
        public int StartDate { get; set; }

        /// <summary>
        /// The caption of the inventory tag (the master stock is kept by), empty when the company
        /// keeps no stock by tag.
        /// </summary>
        public string InvTagName { get; set; }

        /// <summary>
        /// The master types of the company's fixed-asset tag and inventory tag (the masters a
        /// voucher row's FATag and InvTag name), 0 when the company keeps none.
        /// </summary>
        public int FATag { get; set; }

        public int InvTag { get; set; }

        /// <summary>
        /// The decimals a report column shows numbers with.
        /// </summary>
        public int DecimalInColumn { get; set; }

        public Dictionary<PreferenceCategories, Dictionary<int, int>> Preferences
        {
            get { return m_dicPreferences; }
        }

        /// <summary>
        /// The value of a preference; 0 (off) when it was never set.
        /// </summary>
        public int GetPreferenceValue(PreferenceCategories eCategory, int iPreferenceId)
        {
            Dictionary<int, int> dicValues;
            int iValue;
            if (m_dicPreferences.TryGetValue(eCategory, out dicValues) && dicValues.TryGetValue(iPreferenceId, out iValue))
            {
                return iValue;
            }
            return 0;
        }
    }
}
