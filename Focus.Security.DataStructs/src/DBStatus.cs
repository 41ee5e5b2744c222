namespace Focus.Security.DataStructs
{
    /// <summary>
    /// The login status that stands for a database failure during a login, from the failure's
    /// error code (SqlException.ErrorCode, the HRESULT of the SQL client).
    /// </summary>
    public static class DBStatus
    {
        // The HRESULT of every error the SQL Server client raises (0x80131904).
        private const int SQL_CLIENT_ERROR = unchecked((int)0x80131904);

        public static LoginStatus Status(int iErrorCode)
        {
            return iErrorCode == SQL_CLIENT_ERROR ? LoginStatus.CompanyDBAccessFailed : LoginStatus.Communication_Error;
        }
    }
}
