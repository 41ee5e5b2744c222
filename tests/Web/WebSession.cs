using System.IO;
using System.Web;
using System.Web.SessionState;

namespace Focus.Tests.Web
{
    /// <summary>
    /// A request with an empty session as the site gives one: the controllers' BL objects
    /// (016's BLGeneralW) read the session's company while they are made.
    /// </summary>
    internal static class WebSession
    {
        public static HttpContext Start()
        {
            HttpContext ctx = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 10, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = ctx;
            return ctx;
        }
    }
}
