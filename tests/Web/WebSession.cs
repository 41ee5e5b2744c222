using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;

namespace Focus.Tests.Web
{
    /// <summary>
    /// A request with an empty session as the site gives one: the controllers' BL objects
    /// (016's BLGeneralW) read the session's company while they are made. Under Mono making a
    /// request hands the configuration to the (missing) web configuration, so the tests' own is put
    /// back; the request stands only while the object is made (Make) or the test runs (Start, End).
    /// </summary>
    internal static class WebSession
    {
        public static T Make<T>(Func<T> make)
        {
            Start();
            try
            {
                return make();
            }
            finally
            {
                End();
            }
        }

        public static void End()
        {
            HttpContext.Current = null;
        }

        // Mono hands the configuration over once, when anything first reaches its HTTP runtime (a
        // request, HttpUtility, the hosting environment): done here, when the tests are loaded, so that no
        // test runs before it and reads the web configuration or puts it back for good
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void HandConfigurationBack()
        {
            FieldInfo objConfig = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object objTestsConfig = objConfig.GetValue(null);
            Start();
            End();
            objConfig.SetValue(null, objTestsConfig);
        }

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

namespace System.Runtime.CompilerServices
{
    /// <summary>The compiler's module initializer mark, which .NET Framework 4.8 lacks.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
