using System;

namespace LanvoTo.WebTime.DataModels
{
    /// <summary>
    /// The server answered without the resource the model needs (the organizations at sign-in).
    /// </summary>
    public class NotFoundException : Exception
    {
        public NotFoundException()
            : base("The requested resource was not found on the server.")
        {
        }
    }
}
