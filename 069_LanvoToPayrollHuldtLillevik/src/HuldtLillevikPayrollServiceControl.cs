using System;
using LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.Payroll.Base;





namespace LanvoTo.Payroll.HuldtLillevik
{
    /// <summary>
    /// Exporterar till  Huldt & lillevik löneservice
    /// Styrning av lönekörning 
    /// </summary>
	public class HuldtLillevikPayrollServiceControl : PayrollBaseControl
	{
        #region Definitions
		/// <summary>
		/// Must equal the uri passed to the base constructor and reported by GetIdentifier, so the
		/// configured system resolves to this component.
		/// </summary>
		private const string serviceUri = "LanvoTo.zalnebex.se/Payroll/HuldtLillevik";
        private const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        private const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";
		/// <summary>
		/// Registers the component under the service uri and sets the editor and menu entry used to
		/// select it.
		/// </summary>
		public HuldtLillevikPayrollServiceControl() : base("LanvoTo.zalnebex.se/Payroll/HuldtLillevik") 
		{
                        UriEditor = "LanvoTo.zalnebex.se/Payroll/HuldtLillevik/Editor";
                        // Menu shown in the editor
						Menu ="Lönesystem/Huldt Lillevik";
                        // The textid for the menu above, a translation of the menu for every language needed
						MenuTextId = "Text_Editor_Helper_Menu_HuldtLillevik";

                        // Runs the inherited PayrollAction when the menu action is invoked.
                        customAction = new CustomAction(PayrollAction);
                    }


		public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
		{
			base.setup (master, cm,logLevel, logMask);
		}

		public override void start()
		{
			base.start();
		}

        public override PayrollSystemTypeIdentifier GetIdentifier()
        {
            PayrollSystemTypeIdentifier thisPayroll = new PayrollSystemTypeIdentifier();
            // The presentation string that has to be shown in the configuration dialog.
            thisPayroll.Name = "HuldtLillevik Lön";
            // The servicestring above
            thisPayroll.Uri = serviceUri;
            // to let the system know if a newer version should be installed
            thisPayroll.Version = GetType().Assembly.GetName().Version.ToString();

            return thisPayroll;
        }

        /// <summary>
        /// Each configuration gets its own service instance with its own options. The transaction
        /// service is assigned after construction, so the constructor must not depend on it.
        /// </summary>
        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
        {
            HuldtLillevikPayrollService service =
                new HuldtLillevikPayrollService(configuration,
                getLocalComponent<IResourceMembershipService>(resourceUri), 
                getLocalComponent<IAccountGroupService>(accountGroupUri));
            service.PayrollTransactionService = getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService");
            return service;
        }

		public override void stop(bool forced)
		{
            base.stop(forced);
		}
        #endregion

	}
}
