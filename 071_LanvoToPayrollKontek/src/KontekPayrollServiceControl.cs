/*
 * Registers the payroll integration as a component, exposing its editor URI, menu entry and
 * payroll action. It also builds a configured payroll service when asked.
 */
using System;
using LanvoTo.Payroll.Base;
using Zalnebex.LanvoTo.Component;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Payroll.Kontek
{
    public class KontekPayrollServiceControl : PayrollBaseControl
    {
        private const string serviceUri = "LanvoTo.zalnebex.se/Payroll/Kontek";
        private const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        private const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

        public KontekPayrollServiceControl() 
            : base(serviceUri)
        {
			// Editor URI and menu text ids used to present this payroll system in the host's
			// menus.
			UriEditor = "LanvoTo.zalnebex.se/Payroll/Kontek/Editor";
            Menu = "Lönesystem/Kontek";
            MenuTextId = "Text_Editor_Helper_Menu_Kontek";
            // Routes the component's custom action to the base PayrollAction.
            customAction = new CustomAction(this.PayrollAction);
        }

        public override void setup(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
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
		    PayrollSystemTypeIdentifier retVal = new PayrollSystemTypeIdentifier();

		    retVal.Name = "Kontek Lön";
		    retVal.Uri = serviceUri;
		    // The reported version is taken from this assembly's metadata.
		    retVal.Version = this.GetType().Assembly.GetName().Version.ToString();

		    return retVal;
	    }

        #region IPayrollSystemRoster Members

        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
        {
            // Dependencies are looked up by URI among local components. The transaction service is
            // set after construction, so the constructor cannot use it.
            KontekPayrollService payrollService = new KontekPayrollService(configuration,
                    getLocalComponent<IResourceMembershipService>(resourceUri),
                    getLocalComponent<IAccountGroupService>(accountGroupUri));
            payrollService.PayrollTransactionService = getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService");

            return payrollService;
        }

        #endregion
    }
}
