namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Method codes of the data management service: element 0 of the Input's parameters.
    /// </summary>
    public enum DataManagementMethods
    {
        GetCompanyBackup,
        RestoreCompany
    }
}
