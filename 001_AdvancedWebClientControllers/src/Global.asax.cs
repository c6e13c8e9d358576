using System.Threading;
using System.Web.Mvc;
using System.Web.Routing;
using LanvoTo.WebTime.DataModels;

namespace AdvancedWebClient
{
    /// <summary>
    /// The web app: requests go to {controller}/{action}.
    /// </summary>
    public class MvcApplication : System.Web.HttpApplication
    {
        /// <summary>The one BocifModel.Current serves one request with a session at a time.</summary>
        private static readonly SemaphoreSlim model = new SemaphoreSlim(1);

        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Schedule", action = "GetShedule", id = UrlParameter.Optional });
        }

        /// <summary>The request takes the model with its signed-in session's credentials until it ends.</summary>
        protected void Application_PostAcquireRequestState()
        {
            if (Context.Session == null) return;
            model.Wait();
            Context.Items[model] = model;
            if (Session["username"] != null) BocifModel.Current.UpdateCredentials((string)Session["username"], (string)Session["password"]);
        }

        protected void Application_EndRequest()
        {
            if (Context.Items[model] != null) model.Release();
        }
    }
}
