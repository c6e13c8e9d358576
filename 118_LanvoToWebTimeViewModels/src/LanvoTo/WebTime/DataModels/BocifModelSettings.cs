using System;
using LanvoTo.WebTime.Bocif.Client;

namespace LanvoTo.WebTime.DataModels
{
    /// <summary>
    /// What BocifModel.Create connects with: the server address (its scheme picks REST or
    /// remoting), the credentials and how they identify the employee, and an optional proxy.
    /// </summary>
    public class BocifModelSettings
    {
        public Uri Uri { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public IdentificationType IdentificationType { get; set; }
        public bool UseProxy { get; set; }
        public string ProxyAddress { get; set; }
        public string ProxyPort { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }
    }
}
