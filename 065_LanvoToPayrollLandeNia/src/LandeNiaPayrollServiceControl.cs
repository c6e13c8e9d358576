/*
 * Registers the LandeNia payroll service with the component framework and builds
 * LandeNiaPayrollService instances on request. The constructor sets the service, editor and menu
 * entries and binds PayrollAction as the custom action, while the lifecycle overrides only defer
 * to the base class. CreatePayrollSystem looks up the resource membership, account group and
 * payroll transaction components by URI and wires them into each new service.
 */
using System;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Payroll.Base;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Payroll.LandeNia
{
    /// <summary>
    /// Class that handles payroll for "LandeNia"
    /// </summary>
    public class LandeNiaPayrollServiceControl : PayrollBaseControl
    {
        private const string serviceUri = "LanvoTo.zalnebex.se/Payroll/LandeNia";
        // The service Uri to use to get the resource memberships
        private const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        private const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

        #region constructors

        public LandeNiaPayrollServiceControl()
            : base(serviceUri)
        {
            UriEditor = serviceUri + "/Editor";
            Menu = "Lönesystem/LandeNia";
            MenuTextId = "Text_Editor_Helper_Menu_LandeNia";
            customAction = new CustomAction(PayrollAction);
        }

        #endregion

        #region IComponent Members
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            base.start();
        }

        public override void stop(bool forced)
        {
            base.stop(forced);
        }
        #endregion

        #region IPayrollSource Members

        public override PayrollSystemTypeIdentifier GetIdentifier()
        {
            PayrollSystemTypeIdentifier identifier = new PayrollSystemTypeIdentifier();

            identifier.Name = "LandeNia Lön";
            identifier.Uri = serviceUri;
            // The reported version follows the assembly that holds this class.
            identifier.Version = GetType().Assembly.GetName().Version.ToString();

            return identifier;
        }

        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
        {
            LandeNiaPayrollService service =
                new LandeNiaPayrollService(configuration, getLocalComponent<IResourceMembershipService>(resourceUri), getLocalComponent<IAccountGroupService>(accountGroupUri));

            // Set after construction rather than passed in, so it is not yet available while the
            // service constructor runs.
            service.PayrollTransactionService = getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService");

            return service;
        }

        #endregion


    }
}
