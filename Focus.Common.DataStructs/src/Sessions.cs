namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The sessions a service was last handed through ISessionMgmt.SetSessions, shared by every
    /// instance of it.
    /// </summary>
    public static class Sessions
    {
        public static SessionDictionary<string, Session> m_SessionsDictionary = new SessionDictionary<string, Session>();
    }
}
