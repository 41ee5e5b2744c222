/*
 * WCF service contract for managing roles and profiles within a company. It covers listing,
 * loading, saving and deleting them, checking names, and exporting and importing them. It also
 * serves the menu, master and transaction-right data that role definitions are built from. Each
 * operation takes a company id, which scopes the call to that company.
 */
using System.ServiceModel;
using Focus.Common.DataStructs;
using Focus.Security.DataStructs;

namespace Focus.Security.BL
{
    [ServiceContract]
    public interface IRoles
    {
        [OperationContract]
        DeleteProfileStatus DeleteProfile(int iProfileId, int iCompanyId);

        [OperationContract]
        IdNamePair[] GetRoleIdNames(int iCompanyId);

        [OperationContract]
        IdNamePair[] GetCRMRoles(int iCompanyId);

        [OperationContract]
        IdNamePair[] GetProfileIdNames(int iCompanyId);

        [OperationContract]
        Profile[] LoadProfiles(int iCompanyId);

        [OperationContract]
        string SaveProfile(Profile objProfileData, int iCompanyId);

        [OperationContract]
        MenuItems[] LoadMenuItemDetails(int iCompanyId);

        /// <summary>
        /// The profile id goes by reference and may come back changed along with the boolean
        /// result, as with CheckRoleName.
        /// </summary>
        [OperationContract]
        bool CheckProfileName(string strProfileName, ref int iProfileId, int iCompanyId);

        [OperationContract]
        IdNamePair[] GetMasters(int iCompanyId);

        [OperationContract]
        Role[] GetRoles(int iCompanyId);

        /// <summary>
        /// Unlike the other role operations, saving a role also takes a location id.
        /// </summary>
        [OperationContract]
        bool SaveRole(Role objRoleData, int iCompanyId, int iLocationId);

        [OperationContract]
        bool CheckRoleName(string strRoleName, ref int iRoleId, int iCompanyId);

        [OperationContract]
        DeleteRoleStatus DeleteRoleDetails(int iRoleId, int iCompanyId);

        [OperationContract]
        MasterTrees[] GetMasterTrees(int iCompanyId);

        [OperationContract]
        RoleInfo[] GetRoleNames(int iCompanyId);

        [OperationContract]
        IdNamePair[] GetProfileNames(int iCompanyId);

        /// <summary>
        /// Export takes an array of profile ids and returns full Profile objects, which are the
        /// same shape ImportProfilesData accepts.
        /// </summary>
        [OperationContract]
        Profile[] ExportProfilesData(int[] arrProfileId, int iCompanyId);

        [OperationContract]
        bool ImportProfilesData(Profile[] arrProfile, int iCompanayId);

        /// <summary>
        /// Import returns an int array instead of a single flag, so results can be reported per
        /// role.
        /// </summary>
        [OperationContract]
        int[] ImportRoles(Role[] arrRoles, int iCompanyId);

        [OperationContract]
        Role LoadRole(int iRoleId, int iCompanyId);

        /// <summary>
        /// Two role exports exist: this one returns a single ExportRoles wrapper, while ExportRoles
        /// below returns the plain Role array.
        /// </summary>
        [OperationContract]
        ExportRoles ExportRolesData(int[] arrRoleId, int iCompanyId);

        [OperationContract]
        Role[] ExportRoles(int[] arrRoleId, int iCompanyId);

        [OperationContract]
        MenuValues[] GetMenuValues(int iCompanyId);

        [OperationContract]
        TransactionRights LoadTransactionRights(int iRoleId, int iCompId);

        /// <summary>
        /// Sets the financial and inventory module flags for a profile in one call.
        /// </summary>
        [OperationContract]
        bool UpdateRoleModulePermission(int iProfileId, bool bFinancial, bool bInventory, int iCompId);
    }
}
