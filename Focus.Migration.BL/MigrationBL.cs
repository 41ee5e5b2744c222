using System.IO;

namespace Focus.Migration.BL
{
    /// <summary>
    /// The steps of a company's migration from the older program that read the files it exported
    /// beside its companies file (users and roles, settings) and its voucher definitions. Each
    /// step answers an empty string when done, else the error, which the migration logs before it
    /// goes on. No part holds the layout of those files or the older program's voucher wizard, so
    /// no step migrates anything yet: each names the step that was not migrated.
    /// </summary>
    public class MigrationBL
    {
        /// <summary>
        /// The users and roles of the older program (its UserDetails.xml).
        /// </summary>
        public string SecurityMigration(string strFileName, int iCompanyId)
        {
            return NotMigrated("Security", strFileName);
        }

        /// <summary>
        /// The settings of the older program (its SettingToXML.xml).
        /// </summary>
        public string PreferenceMigration(string strFileName, int iCompanyId)
        {
            return NotMigrated("Preferences", strFileName);
        }

        /// <summary>
        /// The voucher types of the older company (iF7CompanyId) with the masters migrated under
        /// arrMasterNames.
        /// </summary>
        public string VoucherWizardMigration(string[] arrMasterNames, int iF7CompanyId, int iCompanyId)
        {
            return NotMigrated("Voucher wizard", null);
        }

        private static string NotMigrated(string strStep, string strFileName)
        {
            if (strFileName != null && !File.Exists(strFileName))
                return string.Format("{0}: {1} not found", strStep, strFileName);
            return string.Format("{0}: not migrated", strStep);
        }
    }
}
