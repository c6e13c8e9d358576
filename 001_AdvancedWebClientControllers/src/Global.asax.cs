using System.Web.Mvc;
using System.Web.Routing;

namespace AdvancedWebClient
{
    /// <summary>
    /// The web app: requests go to {controller}/{action}.
    /// </summary>
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Schedule", action = "GetShedule", id = UrlParameter.Optional });
        }
    }
}
