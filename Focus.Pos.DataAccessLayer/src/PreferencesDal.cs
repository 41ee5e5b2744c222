using System.Collections.Generic;
using Focus.Pos.BusinessObjects;

namespace Focus.Pos.DataAccessLayer
{
    /// <summary>
    /// The POS preferences (company-wide and by outlet) as the settings export and import take
    /// them. The sources read them only through the function fPos_PosPreferenceVoucherType_N: their
    /// tables can't be worked out, so none is exported and an archive's are not saved.
    /// </summary>
    public class PreferencesDal
    {
        private readonly int m_iCompanyId;

        public PreferencesDal(int iCompanyId)
        {
            m_iCompanyId = iCompanyId;
        }

        /// <summary>
        /// The company's POS preferences (objPreferences: the request): none can be read (see the
        /// class), so both lists are empty and the export writes no PosPreferencesData.xml; the reason
        /// is in strErrorMsg.
        /// </summary>
        public PreferencesImportExport ExportPreferencesData(Preferences objPreferences, ref string strErrorMsg)
        {
            strErrorMsg = "The POS preferences' tables are not part of this installation.";
            return new PreferencesImportExport { PrefsDataList = new List<Preferences>(), PrefsOutletWiseDataList = new List<Preferences>() };
        }

        /// <summary>
        /// Saves an archive's POS preferences: true when it holds none; false when there is none to
        /// read (the file didn't parse) or it holds some, with the reason in strErrorMsg (see the
        /// class).
        /// </summary>
        public bool ImportPreferencesData(PreferencesImportExport objImport, ref string strErrorMsg)
        {
            if (objImport == null)
                return false;
            if ((objImport.PrefsDataList == null || objImport.PrefsDataList.Count == 0)
                && (objImport.PrefsOutletWiseDataList == null || objImport.PrefsOutletWiseDataList.Count == 0))
                return true;
            strErrorMsg = "The POS preferences' tables are not part of this installation.";
            return false;
        }
    }
}
