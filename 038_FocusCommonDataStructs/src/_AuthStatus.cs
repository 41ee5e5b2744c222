namespace Focus.Common.DataStructs
{
    public enum _AuthStatus
    {
        Authorized,
        Authorised = Authorized
    }
}
