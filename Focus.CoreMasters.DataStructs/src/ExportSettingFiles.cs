/*
 * Fixed XML file names, one for each kind of exported setting, kept as compile-time constants on a
 * serializable struct, so callers name a file by member rather than by literal.
 */
using System;


namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    public struct ExportSettingFiles
    {
        /// <summary>
        /// Being const, each value is copied into a calling assembly when that assembly compiles,
        /// so changing a file name needs those callers rebuilt too.
        /// </summary>
        public const string Users = "UsersData.xml";
        public const string Roles = "RolesData.xml";
        public const string Profiles = "ProfilesData.xml";
        public const string Authorization = "AuthorizationData.xml";
        public const string DashBoard = "DashBoardData.xml";
        public const string CompanyPreferences = "PreferencesData.xml";
        public const string VoucherWizard = "VoucherWizardData.xml";
        public const string Masters = "MasterData.xml";
        public const string PosPreferences = "PosPreferencesData.xml";
        public const string PosTemplate = "PosTemplatesDefaultPanel.xml";
        /// <summary>
        /// BBQ names the ProductMapping file.
        /// </summary>
        public const string BBQ = "ProductMapping.xml";
        public const string Reports = "ReportData.xml";
        public const string BillPrintFormats = "BillPrintFormats.xml";
        public const string TDSDetails = "TDSDetailsData.xml";
        public const string HeaderExtraFields = "TemplatesHeaderExtraFields.xml";
    }
}
