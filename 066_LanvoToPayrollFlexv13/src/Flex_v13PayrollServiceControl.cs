/*
 * Registers the Flex_v13 payroll type with the component host under its service URI and menu
 * entry. It creates Flex_v13PayrollService instances wired to services looked up by URI, and
 * supplies the parameter and selection editors. setup, start and stop only delegate to the base
 * class.
 */
using System;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;

using TimeRep	= LanvoTo.WebTime.Bocif;

namespace LanvoTo.Payroll.Flex_v13 {
	public class Flex_v13PayrollServiceControl : PayrollBaseControl {
		private const string ServiceUri = "LanvoTo.zalnebex.se/Payroll/Flex_v13";
		private const string ResourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
		private const string AccountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

		public Flex_v13PayrollServiceControl() : base(ServiceUri) {
			UriEditor = ServiceUri + "/Editor";
			Menu = "Lönesystem/Flex_v13";
			MenuTextId = "Text_Editor_Helper_Menu_Flex_v13";

			customAction = new CustomAction(PayrollAction);
		}

		public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, UInt64 logMask) {
			base.setup(master, cm, logLevel, logMask);
		}
		
		public override void start() {
			base.start();
		}
		
		public override void stop(Boolean forced) {
			base.stop(forced);
		}

		
		/// <summary>
		/// The reported version is this assembly's version, so it changes whenever the assembly is
		/// rebuilt with a new version.
		/// </summary>
		public override PayrollSystemTypeIdentifier GetIdentifier() {
			return new PayrollSystemTypeIdentifier {
				Name = "Flex_v13 Lön",
				Uri = Flex_v13PayrollServiceControl.ServiceUri,
				Version = this.GetType().Assembly.GetName().Version.ToString()
			};
		}

		/// <summary>
		/// The resource membership and account group services are resolved for each new instance.
		/// PayrollTransactionService is set by the object initializer, which runs after the
		/// constructor, so it is not available inside the constructor.
		/// </summary>
		public override IPayrollSystem CreatePayrollSystem(TimeRep.PayrollSystem configuration) {
			return new Flex_v13PayrollService(
				configuration,
                getLocalComponent<LanvoTo.WebTime.Bocif.IResourceMembershipService>(Flex_v13PayrollServiceControl.ResourceUri),
				getLocalComponent<LanvoTo.WebTime.Bocif.IAccountGroupService>(Flex_v13PayrollServiceControl.AccountGroupUri)) {
				PayrollTransactionService = getLocalComponent<LanvoTo.WebTime.Bocif.IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService")
			};
		}

		/// <summary>
		/// The editor is created under UriEditor plus "/parameters" and uses the base payroll text
		/// resources. It is stored in clientInterfaceBaseConfiguration, registered for localization
		/// and set up before being returned.
		/// </summary>
		public override SimpleClientInterface CreateBaseConfigurationEditor(IMaster master, IComponentManager cm, LogObject.Level logLevel, UInt64 logMask, SimpleClientEditor simpleClientUserSelectionEditor, SimpleClientEditor configEditor) {
			SimpleClientEditor editor = Flex_v13PayrollEditor.Creator(UriEditor + "/parameters", simpleClientUserSelectionEditor, configEditor);
			editor.DefaultTextDomain = PayrollBaseTxt.ResourceManager.BaseName;
			AddLocalizedClientInterface(clientInterfaceBaseConfiguration = new SimpleClientInterface(master, editor));
			clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);
			return clientInterfaceBaseConfiguration;
		}

		protected override SimpleClientEditor GetConfigurationEditor(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor) {
			Flex_v13PayrollSelectionEditor payrollSelectionEditor = new Flex_v13PayrollSelectionEditor();
			return payrollSelectionEditor.Create(uri, customAction, organizationalUnitListEditor);
		}
	}
}
