/*
 * Holds the option types that the payroll service deserializes, along with the component that
 * registers the service and builds its editors. HeromaOptions bundles the base config with a
 * HeromaSelection, whose four strings feed the IdNummer, Företag, Bolag and Omgångsnummer columns
 * of presence rows. The control class creates a HeromaPayrollService wired to locally resolved
 * services, and it sets up the configuration editors that edit these options.
 */
using System;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.Heroma
{
  /// <summary>
  /// Serialized into the payroll configuration and read back by the service constructor; dummyId
  /// and InstanceName are only copied into the base options for a run.
  /// </summary>
  public class HeromaOptions
  {
    public int? dummyId;
    public string InstanceName;

    public HeromaSelection UserSelection;
    public PayrollBaseConfig Config;
    /// <summary>
    /// Each access builds a fresh instance, so callers can change it without affecting others;
    /// dummyId is left null.
    /// </summary>
    public static HeromaOptions Default
    {
      get
      {
        return new HeromaOptions()
        {
          InstanceName = "Parameters"
          ,
          Config = PayrollBaseConfig.Default
          ,
          UserSelection = HeromaSelection.Default
        };
      }
    }
  }

  /// <summary>
  /// The four strings are used as-is when building presence rows; Omgnr is appended after the year
  /// and month.
  /// </summary>
  public class HeromaSelection : PayrollBaseSelection
  {
    public string IdNumber;
    public string Company;
    public string Corporation;
    public string Omgnr;

    public HeromaSelection(): base()
    {
    }

    /// <summary>
    /// Chains to the five-argument overload with the base default selection, so the base part
    /// always gets default values.
    /// </summary>
    public HeromaSelection(
                    string idNumber
                    , string company
                    , string corporation
                    , string omgnr
                          )
                          : this(idNumber, company, corporation, omgnr, PayrollBaseSelection.Default)
    {
      IdNumber = idNumber;
      Company = company;
      Corporation = corporation;
      Omgnr = omgnr;
    }

    public HeromaSelection(
                    string idNumber
                    , string company
                    , string corporation
                    , string omgnr
                    , PayrollBaseSelection baseSelection
                          )
                          : base(baseSelection)
    {
      IdNumber = idNumber;
      Company = company;
      Corporation = corporation;
      Omgnr = omgnr;
    }
    /// <summary>
    /// Hides the base Default so that callers asking this type get the Heroma fields set to empty
    /// strings.
    /// </summary>
    public static new HeromaSelection Default
    {
      get
      {
        return new HeromaSelection(
                                "",
												"",
												"",
												"",
                                PayrollBaseSelection.Default
                                  );
      }
    }
  }

	/// <summary>
	/// Registers the payroll system under its service URI and menu entry, and creates service
	/// instances on request.
	/// </summary>
	public class HeromaPayrollServiceControl: PayrollBaseControl
	{
		public HeromaPayrollServiceControl()
			: base("LanvoTo.zalnebex.se/Payroll/Heroma")
		{
			UriEditor = ServiceUri + "/Editor";
			Menu = "Lönesystem/Heroma";
			MenuTextId = "Text_Editor_Helper_Menu_Heroma";
			// Binds the editor's custom action to PayrollAction when the control is constructed.
			customAction = new CustomAction(PayrollAction);
		}
		private const string ServiceUri = "LanvoTo.zalnebex.se/Payroll/Heroma";
		private const string ResourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
		private const string AccountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

		#region ClientServiceControlInterface 

		#region ItemType implementation
		public override void setup(Zalnebex.LanvoTo.Component.IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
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

		/// <summary>
		/// The version reported is that of the assembly containing this control.
		/// </summary>
		public override PayrollSystemTypeIdentifier GetIdentifier()
		{
			return new PayrollSystemTypeIdentifier
			{
				Name = "Heroma Lön",
				Uri = ServiceUri,
				Version = this.GetType().Assembly.GetName().Version.ToString()
			};
		}
		#endregion ItemType implementation

		#region PayrollSystemBaseControlInterface implementation
		/// <summary>
		/// The transaction service is set by the object initializer, so it is assigned only after
		/// the constructor has already deserialized the options.
		/// </summary>
		public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
		{
			return new HeromaPayrollService(configuration, getLocalComponent<IResourceMembershipService>(ResourceUri), getLocalComponent<IAccountGroupService>(AccountGroupUri))
			{
				PayrollTransactionService = getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService")
			};
		}

		/// <summary>
		/// Builds the parameters editor beneath the editor URI, registers it for localization, sets
		/// it up with the same logging settings and stores it in clientInterfaceBaseConfiguration
		/// before returning it.
		/// </summary>
		public override SimpleClientInterface CreateBaseConfigurationEditor(Zalnebex.LanvoTo.Component.IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask, SimpleClientEditor simpleClientUserSelectionEditor, SimpleClientEditor configEditor)
		{
			SimpleClientEditor clientInterfaceBaseConfigurationEditor = HeromaPayrollEditor.Creator(this.UriEditor + "/" + "parameters", simpleClientUserSelectionEditor, configEditor);
			clientInterfaceBaseConfigurationEditor.DefaultTextDomain = LanvoTo.Payroll.Base.PayrollBaseTxt.ResourceManager.BaseName;
			AddLocalizedClientInterface(clientInterfaceBaseConfiguration = new SimpleClientInterface(master, clientInterfaceBaseConfigurationEditor));
			clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);
			return clientInterfaceBaseConfiguration;
		}

		/// <summary>
		/// A new selection editor is created on each call.
		/// </summary>
		protected override SimpleClientEditor GetConfigurationEditor(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
		{
			HeromaPayrollSelectionEditor heromaPayrollSelectionEditor = new HeromaPayrollSelectionEditor();

			return heromaPayrollSelectionEditor.Create(uri, customAction, organizationalUnitListEditor);
		}
		#endregion PayrollSystemBaseControlInterface implementation
		#endregion ClientServiceControlInterface
	}
}
