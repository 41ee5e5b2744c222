namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The mail preferences (iFieldId in the mail category of cCore_PreferenceText: server, sender
    /// and password; of cCore_PreferenceVal: the numbers and flags). Some fields are read under two
    /// names; those are one value.
    /// </summary>
    public enum MailSettings
    {
        SMTPAdress,
        FromUserName,
        FromPassword,
        SMTPSettingsType,
        Port,
        Authentication,
        EnableSecureConnection,
        SecureType,
        SSLPort,
        SecurePwd,
        FullEmailId,
        MailServerRequires,
        SettingsType = SMTPSettingsType,
        AuthenticationType = Authentication,
        SecureConnection = SecureType,
        SecurePassword = SecurePwd,
        SMTPRequiresAuthentication = MailServerRequires,
        SMTPAddress = SMTPAdress,
        SMTPPort = SMTPSettingsType,
        EnableSecurity = Authentication,
        SSLEnabled = EnableSecureConnection,
        SecureConnectionType = SecureType,
        // the sender and its password as 028's voucher print names them
        From = FromUserName,
        Pass = FromPassword
    }
}
