namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The kinds of mail settings SMTPSettings.SettingsType holds (the mail preference
    /// MailSettings.SMTPSettingsType): the company's own mail server. No source gives the number.
    /// </summary>
    public static class SettingsType
    {
        public const int ServerSettings = 0;
    }
}
