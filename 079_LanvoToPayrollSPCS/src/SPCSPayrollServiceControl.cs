/*
 * Registers the payroll export with the component host. The constructor sets the service uri,
 * editor uri, menu entry and custom action. CreatePayrollSystem builds a service for one
 * configuration and wires in the resource membership and payroll transaction services it looks up
 * by uri. The setup, start and stop overrides only pass through to the base control.
 */
using Zalnebex.LanvoTo.Component;
using System;
using LanvoTo.WebTime.Bocif;

using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.SPCS
{
    public class SPCSPayrollServiceControl: PayrollBaseControl 
    {
        const string serviceUri = "LanvoTo.zalnebex.se/Payroll/SPCS";
        const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";

        public SPCSPayrollServiceControl()
            : base(serviceUri)
        {
            
            UriEditor = serviceUri + "/Editor";            
            Menu = "Lönesystem/SPCS";
            MenuTextId = "Text_Editor_Helper_Menu_SPCS";
            // Wraps PayrollAction as the custom action that the menu entry runs.
            customAction = new LanvoTo.Items.Rubberband.CustomAction(PayrollAction);
        }

        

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

        public override PayrollSystemTypeIdentifier GetIdentifier()
        {
            PayrollSystemTypeIdentifier ri = new PayrollSystemTypeIdentifier();
            ri.Name = "SPCS Lön";
            ri.Uri = serviceUri;
            // Read from the assembly's metadata, so the version reported follows the build.
            ri.Version = GetType().Assembly.GetName().Version.ToString();
            return ri;
        }

        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
        {
            // The membership service is passed to the constructor. The transaction service is set
            // afterwards through a property, so it is not yet set while the constructor runs.
            var p = new SPCSPayrollService(configuration, getLocalComponent<IResourceMembershipService>(resourceUri)); 
            p.PayrollTransactionService = getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService");
            return p;
        }
    }
}
