namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The methods of the organization service (ServiceType.OrgGroup), the first parameter of its
    /// requests.
    /// </summary>
    public enum OrganizationMethods
    {
        wsCheckUserLicenseRegDtls
    }
}
