namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Method codes of the Security service: element 0 of the Input's parameters.
    /// </summary>
    public enum SecurityMethods
    {
        ChangeCompanySession,
        ChangePassword,
        CheckLogin,
        GetExportRoles,
        GetExportUserData,
        GetProfileIdsByUserId,
        GetRoleDetail,
        GetUserDetail,
        GetUserSecurityProfilesByIds,
        IsValidUser_,
        Logoff,
        UpdateSUDetails,
        ValidateOTP,
        ValidateUser,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        GetUserName = 14,
        // the main window's load of the user's menu rights (Users.LoadMenus): numbered on
        LoadMenus,
    }
}
