namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What a general request of the company service is for (the user's e-mail address for a
    /// forgotten password).
    /// </summary>
    public enum GeneralMethods
    {
        ForgotPassword
    }
}
