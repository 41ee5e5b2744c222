<%@ Application Language="C#" %>
<%@ Import Namespace="System.Web.Mvc" %>
<%@ Import Namespace="System.Web.Routing" %>
<script runat="server">
    // The site's start: routes {controller}/{action}/{id} to the controllers in bin/ (032's NorvaRa.Controllers).
    void Application_Start()
    {
        RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
            new { controller = "GST", action = "Index", id = UrlParameter.Optional });
        // The scheduler service's tasks (241) start with the site.
        Focus.Masters.Web.MasterServices.StartScheduler();
    }
</script>
