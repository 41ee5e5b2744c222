using Focus.Common.Web;

namespace Focus.Security.Web
{
    /// <summary>
    /// Opens the Security service (Security.svc names it as its Factory): …/Security.svc/wsHttpSecurity, contract ISecurity.
    /// </summary>
    public class SecurityHostFactory : ServeRequestHostFactory
    {
        public SecurityHostFactory() : base(typeof(ISecurity), "wsHttpSecurity") { }
    }
}
