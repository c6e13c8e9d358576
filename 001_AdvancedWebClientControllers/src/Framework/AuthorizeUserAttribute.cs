using System.Web;
using System.Web.Mvc;

namespace AdvancedWebClient.Framework
{
    /// <summary>
    /// Lets a request through only when its session has a signed-in employee.
    /// </summary>
    public class AuthorizeUserAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            return httpContext.Session != null && httpContext.Session["employeeId"] != null;
        }
    }
}
