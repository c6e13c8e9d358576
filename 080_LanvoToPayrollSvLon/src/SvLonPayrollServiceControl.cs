using System;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.ComponentBase;
using System.Collections.Generic;

namespace LanvoTo.Payroll.SvLon
{
    using LanvoTo.Payroll.Base;
    using Zalnebex.LanvoTo.Component;

    /// <summary>
    /// Registers the Svensk Lön plug-in: its service URI, its menu entry, its editors and the
    /// factory for SvLonPayrollService.
    /// </summary>
    public class SvLonPayrollServiceControl : PayrollBaseControl
    {

        /// <summary>
        /// These URIs identify this service and the local components it depends on, so they must
        /// match the names those components are registered under.
        /// </summary>
        private const string serviceUri = "LanvoTo.zalnebex.se/Payroll/SvLon";
        private const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        private const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

        public SvLonPayrollServiceControl() : base(serviceUri)
        {
            UriEditor = "LanvoTo.zalnebex.se/Payroll/SvLon/Editor";
            Menu = "Lönesystem/Svensk Lön";
            MenuTextId = "Text_Editor_Helper_Menu_SvLon";
            this.customAction = new CustomAction(this.PayrollAction);
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            base.start();
        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // The Swedish resources come first, ahead of the base defaults, so their texts are
            // found first.
            yield return new LanguageResource()
            {
                Language = "sv-SE",
                ResourceManger = SvLonPayrollTxt.ResourceManager
            };

            // return default text manager
            foreach (LanguageResource resource in base.GetLanguageResources())
            {
                yield return resource;
            }
        }

        public override void stop( bool forced )
        {
            base.stop(forced);
        }

        /// <summary>
        /// Returns the service type
        /// </summary>
        /// <returns></returns>
        public override PayrollSystemTypeIdentifier GetIdentifier()
        {
            // The reported version comes from the assembly, so it follows whatever build is
            // deployed.
            return new PayrollSystemTypeIdentifier()
            {
                Name = "SvLon Lön",
                Uri = serviceUri,
                Version = this.GetType().Assembly.GetName().Version.ToString()
            };
        }

        /// <summary>
        /// Returns a concrete instance of the service type
        /// </summary>
        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
        {
            // Each call builds a new service, which reads its options from the configuration, with
            // its dependencies looked up by URI.
            return new SvLonPayrollService(configuration, getLocalComponent<IResourceMembershipService>(resourceUri), getLocalComponent<IAccountGroupService>(accountGroupUri)) { PayrollTransactionService = this.getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService") };
        }

      
        /// <summary>
        /// Creates the editors for the service. 
        /// </summary>
        /// <param name="simpleClientUserSelectionEditor">The editor that has been used to create the simpleClientUserSelectionEditor property. By Calling this method the simpleClientUserSelectionEditor gets ownership of the sending client editor, configEditor.
        ///The lifetime of the configEditor will be controlled by the simpleClientUserSelectionEditor object.</param>
        /// <param name="configEditor">The configuration editor created by the CreateConfigurationEditor method.</param>
        public override SimpleClientInterface CreateBaseConfigurationEditor( IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, SimpleClientEditor simpleClientUserSelectionEditor, SimpleClientEditor configEditor )
        {
            // The parameter editor gets its own path under the editor URI and takes ownership of
            // configEditor, as the parameter comment describes.
            SimpleClientEditor parameterEditor = SvLonPayrollEditor.Creator(UriEditor + "/parameters", simpleClientUserSelectionEditor, configEditor);
            parameterEditor.DefaultTextDomain = SvLonPayrollTxt.ResourceManager.BaseName;

            // The interface is stored in the field before setup is called, so the base class can
            // reach it.
            AddLocalizedClientInterface(this.clientInterfaceBaseConfiguration = new SimpleClientInterface(master, parameterEditor));
            this.clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);
            return this.clientInterfaceBaseConfiguration;
        }

        /// <summary>
        /// Creates the editor that is used to edit the service state what to do with a ResourceMembership.
        /// </summary>
        /// <param name="organizationalUnitListEditor">The editor that contains the OrganizationalUnit.</param>
        protected override SimpleClientEditor GetConfigurationEditor(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            SvLonPayrollSelectionEditor svLonPayrollSelectionEditor = new SvLonPayrollSelectionEditor();
            return svLonPayrollSelectionEditor.Create( uri, customAction, organizationalUnitListEditor);
        }

    }
}
