using System;
using System.Configuration;
using System.Linq;
using System.Web.Mvc;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;

namespace AdvancedWebClient.Controllers
{
    /// <summary>
    /// Signs an employee in to the Bocif server named by the BocifUri setting and keeps the employee's id and credentials in the session.
    /// </summary>
    public class AccountController : Controller
    {
        [HttpPost]
        public ActionResult LogOn(string username, string password)
        {
            try
            {
                // One model serves every session: made at the first sign-in, later ones put their credentials on it (and
                // MvcApplication puts the session's on it for each of its requests).
                if (BocifModel.Current == null)
                    BocifModel.Create(new BocifModelSettings { Uri = new Uri(ConfigurationManager.AppSettings["BocifUri"]), IdentificationType = IdentificationType.Login, Username = username, Password = password });
                else
                    BocifModel.Current.UpdateCredentials(username, password);
                Employee employee = BocifModel.Current.Employees.Get("!");
                Session["employeeId"] = employee.Id.ToInternalIdentifier().Value;
                Session["username"] = username;
                Session["password"] = password;
                return new HttpStatusCodeResult(200);
            }
            catch (Exception e)
            {
                Session.Remove("employeeId");
                return new HttpStatusCodeResult(401, e.Message);
            }
        }

        [HttpPost]
        public ActionResult LogOff()
        {
            Session.Abandon();
            return new HttpStatusCodeResult(200);
        }
    }
}
