/*
 * Registers the POL160 payroll system as a component and creates its services and editors. The
 * constructor sets the editor URI, menu entry and the custom action bound to PayrollAction.
 * CreatePayrollSystem builds a POL160PayrollService from locally resolved membership, account
 * group and transaction services. CreateBaseConfigurationEditor wraps the POL160 parameter editor
 * in a SimpleClientInterface and keeps it. GetConfigurationEditor supplies the selection editor.
 */
using System;
using PRITANEX.Shared.Items;
using Zalnebex.LanvoTo.Component;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Payroll.POL160
{
    /// <summary>
    /// A component which represents an instance of a payroll system.
    /// </summary>
    public class POL160PayrollServiceControl : PayrollBaseControl
    {
        /// <summary>
        /// Component URIs used to identify this system and to resolve the local services a payroll
        /// instance needs.
        /// </summary>
        private const string serviceUri = "LanvoTo.zalnebex.se/Payroll/POL160";
        private const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        private const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

        public POL160PayrollServiceControl()
            : base(serviceUri)
        {
            UriEditor = serviceUri + "/Editor";
            Menu = "Lönesystem/POL160";
            MenuTextId = "Text_Editor_Helper_Menu_POL160";
            // The custom action delegates to the inherited PayrollAction.
            customAction = new CustomAction(PayrollAction);
        }

        /// <summary>
        /// The lifecycle overrides only forward to the base class.
        /// </summary>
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
            return new PayrollSystemTypeIdentifier
            {
                Name = "POL160 Lön",
                Uri = serviceUri,
                Version = GetType().Assembly.GetName().Version.ToString()
            };
        }

        /// <summary>
        /// Each configuration gets its own service instance. PayrollTransactionService is assigned
        /// after construction, so the service constructor cannot use it.
        /// </summary>
        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
        {
            return new POL160PayrollService(
                configuration,
                base.getLocalComponent<IResourceMembershipService>(resourceUri),
                base.getLocalComponent<IAccountGroupService>(accountGroupUri)
            )
            { PayrollTransactionService = base.getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService") };
        }

        public override SimpleClientInterface CreateBaseConfigurationEditor(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask,
            SimpleClientEditor simpleClientUserSelectionEditor, SimpleClientEditor configEditor)

        {
            // The parameter editor lives at serviceUri + "/Editor/parameters". The resulting
            // interface is stored in clientInterfaceBaseConfiguration and set up before it is
            // returned.
            SimpleClientEditor payrollSimpleClientEditor = POL160PayrollEditor.Creator(UriEditor + "/parameters", simpleClientUserSelectionEditor, configEditor);
            clientInterfaceBaseConfiguration = new SimpleClientInterface(master, payrollSimpleClientEditor);
            clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);
            return clientInterfaceBaseConfiguration;
        }

        /// <summary>
        /// A new POL160PayrollSelectionEditor is created on each call.
        /// </summary>
        protected override SimpleClientEditor GetConfigurationEditor(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            POL160PayrollSelectionEditor sSelectionCtl = new POL160PayrollSelectionEditor();
            return sSelectionCtl.Create(uri, customAction, organizationalUnitListEditor);
        }
    }
}
