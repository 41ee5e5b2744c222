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

        private readonly Dictionary<PreferenceCategories, Dictionary<int, string>> m_dicPreferenceTexts = new Dictionary<PreferenceCategories, Dictionary<int, string>>();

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

        /// <summary>
        /// The text preferences of the company (the mail sender, the ageing slabs, …), by category
        /// and preference id.
        /// </summary>
        public Dictionary<PreferenceCategories, Dictionary<int, string>> PreferenceTexts
        {
            get { return m_dicPreferenceTexts; }
        }

        /// <summary>
        /// The text of a preference; empty when it was never set.
        /// </summary>
        public string GetPreferenceText(PreferenceCategories eCategory, int iPreferenceId)
        {
            Dictionary<int, string> dicTexts;
            string strText;
            if (m_dicPreferenceTexts.TryGetValue(eCategory, out dicTexts) && dicTexts.TryGetValue(iPreferenceId, out strText))
            {
                return strText;
            }
            return string.Empty;
        }

        /// <summary>
        /// The texts of the preferences iFromId to iToId of a category, in id order.
        /// </summary>
        public string[] GetPreferenceTextsUptoIds(PreferenceCategories eCategory, int iFromId, int iToId)
        {
            List<string> lstTexts = new List<string>();
            for (int iId = iFromId; iId <= iToId; iId++)
            {
                lstTexts.Add(GetPreferenceText(eCategory, iId));
            }
            return lstTexts.ToArray();
        }

        /// <summary>
        /// The texts of the preferences iFromId to iToId of a category, one an id (empty where
        /// none is set); an iToId below iFromId (-1) runs to the category's last text.
        /// </summary>
        public string[] GetPreferenceTexts(PreferenceCategories eCategory, int iFromId, int iToId)
        {
            Dictionary<int, string> dicTexts;
            if (iToId < iFromId)
                iToId = m_dicPreferenceTexts.TryGetValue(eCategory, out dicTexts) && dicTexts.Count > 0 ? System.Linq.Enumerable.Max(dicTexts.Keys) : iFromId - 1;
            return GetPreferenceTextsUptoIds(eCategory, iFromId, iToId);
        }

        /// <summary>
        /// The user's mail senders (the address in Name, its password in Tag), asked of the
        /// transaction service once a session.
        /// </summary>
        public IdNamePair[] DefaultEmails { get; set; }

        /// <summary>
        /// The open company's name.
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// The company's masters (id and name).
        /// </summary>
        public IdNamePair[] Masters { get; set; }
    }
}
