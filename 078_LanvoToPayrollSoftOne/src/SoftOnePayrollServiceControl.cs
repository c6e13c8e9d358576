/*
 * Registers the payroll export as a component with the base control. The constructor sets the
 * service, editor and menu identifiers and routes the custom action to the inherited
 * PayrollAction. CreatePayrollSystem builds one service per configuration, resolving the
 * membership and account group services and assigning the transaction service. GetIdentifier
 * reports the display name, the service identifier and this assembly's version; setup, start and
 * stop only forward to the base.
 */
using System;
using Zalnebex.LanvoTo.Component;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.SoftOne
{
    public class SoftOnePayrollServiceControl : PayrollBaseControl
    {
        private const string serviceUri = "LanvoTo.zalnebex.se/Payroll/SoftOne";
        private const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        private const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

        public SoftOnePayrollServiceControl()
            : base(serviceUri)
        {
            UriEditor = "LanvoTo.zalnebex.se/Payroll/SoftOne/Editor";
            Menu = "Lönesystem/SoftOne";
            MenuTextId = "Text_Editor_Helper_Menu_SoftOne";
            customAction = this.PayrollAction;
        }

        public override void setup(IMaster master, IComponentManager cm, global::Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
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

        public override PayrollSystemTypeIdentifier GetIdentifier()
        {
            PayrollSystemTypeIdentifier i = new PayrollSystemTypeIdentifier();
            i.Name = "SoftOne Lön";
            i.Uri = serviceUri;
            i.Version = this.GetType().Assembly.GetName().Version.ToString();
            return i;
        }

        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
        {
            IResourceMembershipService service = base.getLocalComponent<IResourceMembershipService>(resourceUri);
            IAccountGroupService service1 = base.getLocalComponent<IAccountGroupService>(accountGroupUri);
            // A new service is created on each call, so run state such as buffered lines and
            // schedule types is never shared between configurations.
            SoftOnePayrollService pservice = new SoftOnePayrollService(configuration, service, service1);
            pservice.PayrollTransactionService = this.getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService");
            return pservice;

        }

    }
}
