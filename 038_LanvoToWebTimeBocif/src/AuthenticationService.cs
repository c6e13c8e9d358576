/*
 * Supplies webTime login identities from employee records and raises an identity-updated event
 * when an employee changes. OnStart subscribes to employee notifications, OnNotify filters them
 * and looks up the login name, and RaiseIdentityUpdatedEvent passes it to handlers attached
 * through the interface event.
 */
using System;
using System.Security;
using System.Security.Principal;
using PRITANEX.Shared.Remoting;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;
using PRITANEX.Shared;
using PRITANEX.Logger;

namespace LanvoTo.WebTime.Bocif
{
    public class AuthenticationService : BocifService, IAuthenticationProvider
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/AuthenticationService";

        /// <summary>
        /// Runtime type of the employee resource, cached once so OnNotify can compare it with each
        /// notification's resource.
        /// </summary>
        private System.Type employeeType;

        private IdentityUpdated identityUpdated;

        public AuthenticationService()
            : base(ServiceUri)
        {
            employeeType = Resource.Employee.GetType();
        }

        protected override void OnStart()
        {
            Notify.Subscribe<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(false, Resource.Employee, default(int?), OnNotify, null);
        }

        event IdentityUpdated IAuthenticationProvider.IdentityUpdated
        {
            add
            {
                identityUpdated += value;
            }
            remove
            {
                identityUpdated -= value;
            }
        }

        /// <summary>
        /// Selects login name, password bytes and id in that order, so the factory reads them as
        /// d[0], d[1] and d[2]; only the first employee with this login name is used.
        /// </summary>
        AuthenticationIdentity IAuthenticationProvider.GetIdentity(string name)
        {
            return
                DataContext.EmployeeOID.Load(x =>
                    x.LoginName | x.Password | x.Id,
                        o => o.LoginName == name,
                        first: 1,
                        factory: d => new AuthenticationIdentity((string)d[0], (byte[])d[1], (int)d[2]))
                .FirstOrNull();
        }

        RestrictedIdentity IAuthenticationProvider.GetRestrictedIdentity(string name, string type)
        {
            PRITANEX.Shared.Orm.Predicate<LanvoTo.Entities.EmployeeHistory.Operands> predicate;

            // "EmployeeNumber" matches the employee number, "Identification" matches the card
            // identification, and any other type throws.
            switch (type)
            {
                case "EmployeeNumber":

                    predicate = o => o.EmpNo == name;

                    break;

                case "Identification":

                    var settings = DataContext.Settings.Load(pc => pc.Name == "TimeRTerminal").FirstOrNull();

                    if (settings != null)
                    {
                        var parameters = TerminalEntityHandler.DeserializeBaseParameters(settings.SettingsValue);

                        if (parameters != null && parameters.CardNumberField != null)
                        {
                            // Pads the card number with leading zeros to the configured field
                            // length, e.g. length 8 turns "1234" into "00001234"; longer names
                            // stay as they are. The returned identity carries the padded name.
                            name = name.PadLeft(parameters.CardNumberField.Length, '0');
                        }
                    }

                    predicate = o => o.Identification == name;

                    break;

                default:
                    throw new ArgumentOutOfRangeException("source");
            }


            // Matches only employees whose history row satisfies the predicate, is at least partly
            // valid now and has a non-null id; Id is read as d[0] and Signature as d[1].
            return
                DataContext.EmployeeOID.Load(x => x.Id | x.Signature,
                    o => predicate(o.EmployeeHistoryOrNullByOid_EmpId) &
                         o.EmployeeHistoryOrNullByOid_EmpId.PartiallyValidDuring(ViewPeriod.Now) & o.Id.IsNotNull(),
                    first: 1,
                    factory: d => new RestrictedIdentity(name, (string)d[1], (int)d[0], type))
                .FirstOrNull();
        }

        string IAuthenticationProvider.GetAuthenticationType(string name)
        {
            // this is just a string :)
            return "webTime";
        }

        bool IAuthenticationProvider.IsInRole(string name, string role)
        {
            // no roles for webtime yet!
            return false;
        }

        private void OnNotify(NotificationEventArgs args, object state)
        {
            // Reacts only to updates of the employee itself; sub-resource changes and other
            // resources are ignored.
            if (args.Resource == employeeType && args.Operation == ResourceOperation.Update && args.SubResource == null)
            {
                // Any failure in the lookup is discarded, so the notification callback does not
                // throw.
                try
                {
                    var login = DataContext.EmployeeOID.Load(x => x.LoginName, o => o.Id == args.ResourceId, first: 1, factory: d => (string)d[0]).FirstOrNull();

                    if (!string.IsNullOrEmpty(login))
                    {
                        RaiseIdentityUpdatedEvent(login);
                    }
                }
                catch
                {
                }
            }
        }

        private void RaiseIdentityUpdatedEvent(string name)
        {
            // The local copy keeps the delegate from turning null between the check and the call
            // if a handler unsubscribes meanwhile. An exception from one handler stops the later
            // handlers and is discarded.
            var handler = identityUpdated;

            if (handler != null)
            {
                try
                {
                    handler(name);
                }
                catch
                {
                }
            }
        }
    }
}
