namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The mail preferences under the names the settings cache (_company.mailSetting) reads them:
    /// the same field ids as MailSettings.
    /// </summary>
    public enum Mail_Settings
    {
        MailAdress = MailSettings.SMTPAdress,
        MailPort = MailSettings.Port,
        BoolAuthentication = MailSettings.Authentication,
        BoolConnentionType = MailSettings.EnableSecureConnection,
        SecureConnection = MailSettings.SecureType,
        SSLPort = MailSettings.SSLPort
    }
}
