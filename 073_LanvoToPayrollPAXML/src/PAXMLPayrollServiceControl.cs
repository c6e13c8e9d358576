/*
 * Registers the paxml payroll service as a component. The constructor sets the service's identity,
 * editor, menu entry and menu text id, and wires an inherited PayrollAction as the custom action.
 * Setup, start and stop only defer to PayrollBaseControl. CreatePayrollSystem builds a new
 * PAXMLPayrollService for each configuration and fetches its resource-membership, account-group
 * and payroll-transaction services from the local component manager by URI.
 */
using System;
using LanvoTo.Payroll.Base;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Items.Rubberband;
using Zalnebex.LanvoTo.Component;


namespace LanvoTo.Payroll.PAXML
{
    public class PAXMLPayrollServiceControl : PayrollBaseControl
    {
        private const string serviceUri         = "LanvoTo.zalnebex.se/Payroll/PAXML";

        private const string resourceUri        = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        private const string accountGroupUri    = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";



        public PAXMLPayrollServiceControl()
            : base(serviceUri)
        {
            UriEditor       = "LanvoTo.zalnebex.se/Payroll/PAXML/Editor";
            Menu            = "Lönesystem/PAXML";
            MenuTextId      = "Text_Editor_Helper_Menu_PAXML";

            // PayrollAction here is a member inherited from PayrollBaseControl, not the service's
            // method of the same name.
            customAction = new CustomAction(PayrollAction);
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            base.start();
        }

        public override void stop(Boolean forced)
        {
            base.stop(forced);
        }

        public override PayrollSystemTypeIdentifier GetIdentifier()
        {
            PayrollSystemTypeIdentifier psti = new PayrollSystemTypeIdentifier();
            psti.Name = "PAXML Lön";
            psti.Uri = serviceUri;
            // The version is read from this assembly at call time, so it follows the deployed
            // build.
            psti.Version = this.GetType().Assembly.GetName().Version.ToString();

            return psti;
        }

        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
        {
            PAXMLPayrollService payrollService = new PAXMLPayrollService(configuration,
                                             base.getLocalComponent<IResourceMembershipService>(resourceUri),
                                             base.getLocalComponent<IAccountGroupService>(accountGroupUri));

            // The transaction service is assigned after construction, so a service built directly
            // with the constructor would not have it set.
            payrollService.PayrollTransactionService = base.getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService");

            return payrollService;
        }

    }
}
