/*
 * Registers the Agresso payroll component with the base payroll control under a fixed service URI,
 * and sets its editor URI and menu entry. GetIdentifier reports the name, URI and assembly
 * version. CreatePayrollSystem builds an AgressoPayrollService from a configuration plus local
 * components that are looked up by URI. The three editor factory methods pass the work to
 * AgressoPayrollEditor.Creator, AgressoPayrollSelectionEditor and AgressoPayrollConfigEditor. The
 * lifecycle overrides only forward to the base class.
 */
using System;

using MSI=PRITANEX.Shared.Items;

using TEW=Zalnebex.LanvoTo.Component;
using TEL=Zalnebex.LanvoTo.Component.LogObject;

using TS=LanvoTo;
using TSIRS=LanvoTo.Items.Rubberband;

using TSW = LanvoTo.WebTime;
using TSWB = LanvoTo.WebTime.Bocif;

using TSP = LanvoTo.Payroll;
using TSPB = LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.Agresso {
	/// <summary>
	/// Komponentbeskrivning för lönekomponenten och skapande av dess editorer och lönetjänst.
	/// </summary>
	public class AgressoPayrollServiceControl : TSP.Base.PayrollBaseControl 
	{
		/// <summary>
		/// Basuri.
		/// </summary>
		private const string serviceUri = "LanvoTo.zalnebex.se/Payroll/Agresso";
		/// <summary>
		/// This and the next constant are the lookup keys that CreatePayrollSystem passes to
		/// getLocalComponent.
		/// </summary>
		private const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
		private const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

		/// <summary>
		/// The service URI goes to the base constructor and is reused by GetIdentifier, so both
		/// report the same address.
		/// </summary>
		public AgressoPayrollServiceControl() : base(serviceUri) {
			UriEditor = "LanvoTo.zalnebex.se/Payroll/Agresso/Editor";
			Menu = "Lönesystem/Agresso";
			MenuTextId = "Text_Editor_Helper_Menu_Agresso";
			// PayrollAction is stored as the custom action for this control.
			customAction = PayrollAction;
		}
		public override void setup(TEW.IMaster master, TEW.IComponentManager cm, TEW.LogObject.Level logLevel, ulong logMask)
		{
			base.setup(master, cm, logLevel, logMask);
		}

		public override void start() {
			base.start();
		}
		public override void stop(bool forced) {
			base.stop(forced);
		}


		public override PayrollSystemTypeIdentifier GetIdentifier()
		{
			// The version comes from the assembly that contains the runtime type of this object.
			return new PayrollSystemTypeIdentifier()
				   {
					   Name = "Agresso Lön", 
					   Uri = serviceUri,
					   Version = this.GetType().Assembly.GetName().Version.ToString()
				   };
		}


		public override IPayrollSystem CreatePayrollSystem(LanvoTo.WebTime.Bocif.PayrollSystem configuration)
		{
			var payrollService = new AgressoPayrollService(configuration,
				getLocalComponent<TSW.Bocif.IResourceMembershipService>(resourceUri),
				getLocalComponent<TSW.Bocif.IAccountGroupService>(accountGroupUri));
			// The transaction service is set through a property after construction, and its URI is
			// written inline rather than held in a constant.
			payrollService.PayrollTransactionService = getLocalComponent<TS.WebTime.Bocif.IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService");
			return payrollService;
		}

		public override LanvoTo.Items.Rubberband.SimpleClientInterface CreateBaseConfigurationEditor(TEW.IMaster master, TEW.IComponentManager cm, TEW.LogObject.Level logLevel, ulong logMask, LanvoTo.Items.Rubberband.SimpleClientEditor simpleClientUserSelectionEditor, LanvoTo.Items.Rubberband.SimpleClientEditor configEditor)
		{
			// The base configuration editor is given the editor URI with "/parameters" appended
			// and wraps both editors passed in.
			var configEditorBase = AgressoPayrollEditor.Creator(UriEditor + "/parameters", simpleClientUserSelectionEditor, configEditor);
			// The interface is kept in clientInterfaceBaseConfiguration and is set up with the
			// same master, manager and log settings before it is returned.
			clientInterfaceBaseConfiguration = new LanvoTo.Items.Rubberband.SimpleClientInterface(master, configEditorBase);
			clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);
			return clientInterfaceBaseConfiguration;	
		}

		/// <summary>
		/// Skapa lönekomponentens egna konfigurationseditor.
		/// </summary>
		/// <param name="organizationalUnitListEditor">Organisationsträdkomponentens editor.</param>
		protected override TSIRS.SimpleClientEditor GetConfigurationEditor(string uri, TSIRS.CustomAction customAction, TSIRS.SimpleClientEditor organizationalUnitListEditor) 
		{
			var rets = new AgressoPayrollSelectionEditor();
			return rets.Create(uri, customAction, organizationalUnitListEditor);
		}

		protected override TSIRS.SimpleClientEditor GetFileConfigurationEditor(string uri) {
			var vretk = new AgressoPayrollConfigEditor();
			// A new config editor is created on each call, so its registration and field list are
			// rebuilt every time.
			return vretk.Create(uri);
		}		
	}
}
