// Plain stand-in for the client of the Pronghorn socket server (the settings and masters cache
// that the program's services ask before they go to SQL). No such server can be had here.
using System;
using Focus.Common.DataStructs;

namespace Focus.Pronghorn.BL
{
    /// <summary>
    /// Client of the Pronghorn socket server. Here no server is configured: USESOCKET is false for
    /// every company, so callers take their SQL path; the socket calls report that the server is
    /// not there.
    /// </summary>
    public static class ProngHorn
    {
        public static bool USESOCKET(int iCompanyId)
        {
            return false;
        }

        /// <summary>
        /// Which caches the server holds for the company: none without a server.
        /// </summary>
        public static InitFlags GetSocketFlag(int iCompanyId)
        {
            return new InitFlags();
        }

        public static InitFlags GetInitFlags(int iCompanyId)
        {
            return new InitFlags();
        }

        /// <summary>
        /// Starts the server's caches for the company (the flags set to 2 are not kept).
        /// </summary>
        public static void InitializeSocket(int iCompanyId, InitFlags objFlags, ref bool bUpdatedToken, bool bForce = false)
        {
            throw NoServer();
        }

        public static void ReloadSettingsSocket(int iReloadType, int iCompanyId)
        {
            throw NoServer();
        }

        public static int GetPrefValueFromSocket(int iCategory, int iFieldId, int iCompanyId)
        {
            throw NoServer();
        }

        public static int GetPrefValueFromSocket(PreferenceCategory eCategory, int iFieldId, int iCompanyId)
        {
            return GetPrefValueFromSocket((int)eCategory, iFieldId, iCompanyId);
        }

        /// <summary>
        /// The option-list rows of a master type that match the search text, from the masters cache.
        /// </summary>
        public static System.Collections.Generic.List<string> GetSearchMasters(int iMasterTypeId, string strSearch, int iGroupId, int iGroupType, long lAccTypes, bool bFullText, int iUserId, int iCompanyId)
        {
            throw NoServer();
        }

        /// <summary>
        /// A master's cached record (for the unit master, its base unit).
        /// </summary>
        public static MasterInfo GetMasterInfos(int iMasterTypeId, int iMasterId, int iCompanyId)
        {
            throw NoServer();
        }

        /// <summary>
        /// A price book rate of the product for the party, tag, date, currency, unit and quantity,
        /// from the price books cache.
        /// </summary>
        public static decimal GetPriceBookVal(int iProductId, int iCustomerId, int iTag, int iDate, int iCurrency, int iUnit, bool bPriceBookType,
            int iValue, decimal dQty, bool bCheckQty, bool bClipRate, bool bCheckDate, bool bCheckCurrency, string sPBAbbr, int iCompanyId)
        {
            throw NoServer();
        }

        public static void SetPreferenceValueSocket(int iCategory, int iFieldId, int iValue, int iCompanyId)
        {
            throw NoServer();
        }

        public static MasterDefRec LoadMasterDefSocket(int iMasterTypeId, int iCompanyId)
        {
            throw NoServer();
        }

        /// <summary>
        /// The external modules attached at a place of the voucher wizard (iLinkType) to a field.
        /// </summary>
        public static ExternalModulesRec[] LoadExternalModule(int iLinkType, int iFieldId, int iCompanyId)
        {
            throw NoServer();
        }

        public static VoucherDef LoadVoucherDefSocket(int iVoucherType, int iCompanyId)
        {
            throw NoServer();
        }

        public static LinkDef LoadLinkDefSocket(int iLinkPathId, int iCompanyId)
        {
            throw NoServer();
        }

        /// <summary>
        /// The filter conditions of a voucher field.
        /// </summary>
        public static System.Collections.Generic.List<FieldFilterConditionRec> LoadFieldFilterCondition(int iFieldId, int iCompanyId)
        {
            throw NoServer();
        }

        /// <summary>
        /// A master and the masters under it in a tree (iIsReport 1: the report's hierarchy).
        /// </summary>
        public static Focus.Masters.DataStructs.MasterIdAndParentId[] GetMasterHierarchy(int iMasterTypeId, int iMasterId, int iTreeId, int iIsReport, int iCompanyId)
        {
            throw NoServer();
        }

        /// <summary>
        /// The groups of a tree that hold leaves of one account type (iTypeId), with those groups.
        /// </summary>
        public static GroupLeafRec[] GetAllGroupsWithLeafsOfACertainType(int iMasterTypeId, int iTypeId, int iTreeId, int iCompanyId)
        {
            throw NoServer();
        }

        public static void DeleteMaster(int iMasterTypeId, int iMasterId, int iCompanyId)
        {
            throw NoServer();
        }

        /// <summary>
        /// Puts a saved master into the server's masters cache (new) or refreshes the one it holds.
        /// </summary>
        public static void AddUpdateMaster(int iMasterTypeId, int iMasterId, string strName, string strCode, int iParentId, bool bIsNew, double dCreditLimit, int iCompanyId)
        {
            throw NoServer();
        }

        public static int[] GetFilterFieldsForLink(int iLinkPathId, int iCompanyId)
        {
            throw NoServer();
        }

        private static InvalidOperationException NoServer()
        {
            return new InvalidOperationException("No Pronghorn server is configured.");
        }
    }
}
