namespace Focus.Security.DataStructs
{
    /// <summary>
    /// Outcome of a sign-in as the Security service reports it in LoginStruct.Status.
    /// </summary>
    public enum LoginStatus
    {
        LoginSuccessfull,
        LoginPasswordInvalid,
        LoginDisabled
    }
}
