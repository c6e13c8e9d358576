/*
 * Builds and wires the editors through which a payroll transfer system is configured, and runs a
 * payroll action by resolving employee resource identifiers from organizational units. During
 * setup the editors are created and registered as localized client interfaces under paths derived
 * from UriEditor. The account-code, organizational-unit-list, user-selection and
 * file-configuration editors feed into a base configuration editor. That editor in turn feeds the
 * top-level payroll system editor. start and stop drive those interfaces in a fixed order and skip
 * the optional ones that setup left null. PayrollAction loads the stored payroll systems and hands
 * each to the subclass through CreatePayrollSystem. It then passes the de-duplicated resource ids
 * gathered from the organizational unit service to the resulting system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.Items;
using LanvoTo.Component.Organization.Items;
using LanvoTo.Contracts;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// Subclasses supply the system type identifier and the conversion into a runnable payroll
    /// system; everything else can be reused or overridden.
    /// </summary>
    public abstract class PayrollBaseControl : ComponentBaseSimpleClient, IComponentControl, IPayrollSystemControl
    {
        /// <summary>
        /// Created in setup from GetIdentifier(), so it stays null until setup has run.
        /// </summary>
        protected PayrollBaseEditorHelper typeEditor = null;
        protected SimpleClientInterface clientInterfaceAccountCode;
        /// <summary>
        /// This field and the next stay null when GetConfigurationEditor returns null, which is why
        /// start and stop check them.
        /// </summary>
        protected SimpleClientInterface clientInterfaceUserSelection;
        protected SimpleClientInterface clientInterfaceUserSelectionOrganizationalUnitList;
        /// <summary>
        /// Stays null when GetFileConfigurationEditor returns null.
        /// </summary>
        protected SimpleClientInterface clientInterfaceConfiguration;
        protected SimpleClientInterface clientInterfaceBaseConfiguration;
        protected SimpleClientEditor simpleClientPayrollSystemEditor;
        protected SimpleClientInterface clientInterfacePayrollSystemEditor;
        /// <summary>
        /// Passed unchanged to the user selection editor and the payroll system editor in setup; it
        /// is never assigned here.
        /// </summary>
        protected CustomAction customAction;

        /// <summary>
        /// Returns the current payrollsystem type identifier
        /// </summary>
        /// <returns></returns>
        public abstract PayrollSystemTypeIdentifier GetIdentifier();

        /// <summary>
        /// When implemented transform the configuration into subsystem configuration
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public abstract IPayrollSystem CreatePayrollSystem(PayrollSystem configuration);

        /// <summary>
        /// Take sets the editor control uri to this control, so it can connect to PayrollAction
        /// from an editor
        /// </summary>
        public string UriEditor
        {
            get;
            set;
        }

        /// <summary>
        /// Passed to the payroll system editor in setup together with MenuTextId.
        /// </summary>
        public string Menu
        {
            get;
            set;
        }

        public string MenuTextId
        {
            get;
            set;
        }

        /// <summary>
        /// if true then all resources and user selections will be ignored
        /// </summary>
        public bool ExcludeResources { get; set; }

        /// <summary>
        /// Pipe-separated include paths: employees reached through employment, plus each unit and
        /// its cost centre. Used for the non-recursive lookup so that resources come back with the
        /// units.
        /// </summary>
        private readonly string organizationUnitInclude = "ResourceMembership/Employment/Employee|ResourceMembership/OrganizationalUnit|ResourceMembership/OrganizationalUnit/CostCentre";
        //only gets OU info needed to display the tree
        private readonly string organizationUnitRecursiveInclude = "|SubUnit";

        /// <summary>
        /// Registers as a service component; the two numeric arguments are passed unchanged to the
        /// base constructor.
        /// </summary>
        public PayrollBaseControl(string uri)
            : base(uri, Zalnebex.LanvoTo.ComponentBase.ComponentBase.Type.Service, 1000, 1000)
        {
        }

        /// <summary>
        /// Overridable factory for the user selection editor, which embeds the organizational unit
        /// list editor. Returning null makes setup skip both the user selection interface and the
        /// organizational unit list interface.
        /// </summary>
        protected virtual SimpleClientEditor GetConfigurationEditor(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            var editor = new PayrollBaseSelectionEditor();
            var item = editor.Create(uri, customAction, organizationalUnitListEditor);
            item.DefaultTextDomain = PayrollBaseTxt.ResourceManager.BaseName;
            return item;
        }

        /// <summary>
        /// Overridable factory for the file configuration editor. Returning null makes setup skip
        /// that interface.
        /// </summary>
        protected virtual SimpleClientEditor GetFileConfigurationEditor(string uri)
        {
            var editor = new PayrollBaseConfigEditor();
            var item = editor.Create(uri);
            item.DefaultTextDomain = PayrollBaseTxt.ResourceManager.BaseName;
            return item;
        }

        /// <summary>
        /// Empty hook that subclasses may override; nothing here calls it.
        /// </summary>
        public virtual void CreatePayrollEditor(PayrollSystem payrollSystem) { }

        /// <summary>
        /// UriEditor must be set before this runs, because every editor path is built by appending
        /// to it.
        /// </summary>
        public override void setup(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);

            // Built first because the payroll system editor created at the end of setup needs it.
            var accountsEditor = PayrollAccountCodeEditor.Create(this.UriEditor + "/parameters/AccountCodes/");
            accountsEditor.DefaultTextDomain = PayrollBaseTxt.ResourceManager.BaseName;
            base.AddLocalizedClientInterface(this.clientInterfaceAccountCode = new SimpleClientInterface(master, accountsEditor));
            this.clientInterfaceAccountCode.setup(master, cm, logLevel, logMask);

            // create both organizationalunit list and userselection editors
            var organizationalUnitEditor = PayrollBaseOrganizationalUnitListEditor.Create(this.UriEditor + "/parameters/userSelection/organizationalUnits/");
            organizationalUnitEditor.DefaultTextDomain = PayrollBaseTxt.ResourceManager.BaseName;

            // The organizational unit editor is created unconditionally, but it is registered only
            // if this call returns an editor.
            var userSelectionEditor = GetConfigurationEditor(this.UriEditor + "/parameters/userSelection/", this.customAction, organizationalUnitEditor);
            if (userSelectionEditor != null)
            {
                base.AddLocalizedClientInterface(this.clientInterfaceUserSelectionOrganizationalUnitList = new SimpleClientInterface(master, organizationalUnitEditor));

                this.clientInterfaceUserSelectionOrganizationalUnitList.setup(master, cm, logLevel, logMask);

                base.AddLocalizedClientInterface(this.clientInterfaceUserSelection = new SimpleClientInterface(master, userSelectionEditor));

                this.clientInterfaceUserSelection.setup(master, cm, logLevel, logMask);
            }

            var configEditor = GetFileConfigurationEditor(this.UriEditor + "/parameters/config/userSelection/");
            if (configEditor != null)
            {
                base.AddLocalizedClientInterface(this.clientInterfaceConfiguration = new SimpleClientInterface(master, configEditor));

                this.clientInterfaceConfiguration.setup(master, cm, logLevel, logMask);
            }

            // The returned interface is the one the method has already stored and set up, so
            // assigning it here has no further effect.
            this.clientInterfaceBaseConfiguration = CreateBaseConfigurationEditor(master, cm, logLevel, logMask, userSelectionEditor, configEditor);

            // Needs the subclass identifier, so GetIdentifier must work by the time setup is
            // called.
            this.typeEditor =
                new PayrollBaseEditorHelper(this.GetIdentifier());
            // The top-level editor wraps the base configuration editor and the account code editor
            // under the root UriEditor path.
            this.simpleClientPayrollSystemEditor = this.typeEditor.Create(this.UriEditor, this.Menu, this.MenuTextId, this.clientInterfaceBaseConfiguration.ClientEditor, this.customAction, accountsEditor);
            this.simpleClientPayrollSystemEditor.DefaultTextDomain = PayrollBaseTxt.ResourceManager.BaseName;
            base.AddLocalizedClientInterface(this.clientInterfacePayrollSystemEditor = new SimpleClientInterface(master, this.simpleClientPayrollSystemEditor));
            this.clientInterfacePayrollSystemEditor.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// Creates the base editor at "/parameters/" and registers and sets up its client
        /// interface. It also stores the interface in clientInterfaceBaseConfiguration before
        /// returning it. Either editor argument may be null if the corresponding factory returned
        /// null.
        /// </summary>
        public virtual SimpleClientInterface CreateBaseConfigurationEditor(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask, SimpleClientEditor simpleClientUserSelectionEditor, SimpleClientEditor configEditor)
        {
            var baseEditor = PayrollBaseEditor.Creator(this.UriEditor + "/parameters/", simpleClientUserSelectionEditor, configEditor);
            baseEditor.DefaultTextDomain = PayrollBaseTxt.ResourceManager.BaseName;
            base.AddLocalizedClientInterface(this.clientInterfaceBaseConfiguration = new SimpleClientInterface(master, baseEditor));
            this.clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);

            return this.clientInterfaceBaseConfiguration;
        }

        /// <summary>
        /// Swedish and English both resolve to the same resource manager; whatever the base class
        /// provides is yielded after these two.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource
            {
                Language = LangConsts.swedish,
                ResourceManger = PayrollBaseTxt.ResourceManager,
            };

            yield return new LanguageResource
            {
                Language = LangConsts.english,
                ResourceManger = PayrollBaseTxt.ResourceManager,
            };

            foreach (var lr in base.GetLanguageResources())
            {
                yield return lr;
            }
        }

        /// <summary>
        /// Client interfaces are started in setup order; those left out because an overridden
        /// editor factory returned null during setup are skipped.
        /// </summary>
        public override void start()
        {
            base.start();

            this.clientInterfaceAccountCode.start();

            if (this.clientInterfaceConfiguration != null) this.clientInterfaceConfiguration.start();

            if (this.clientInterfaceUserSelectionOrganizationalUnitList != null) this.clientInterfaceUserSelectionOrganizationalUnitList.start();

            if (this.clientInterfaceUserSelection != null) this.clientInterfaceUserSelection.start();

            this.clientInterfaceBaseConfiguration.start();

            this.clientInterfacePayrollSystemEditor.start();
        }

        /// <summary>
        /// Stops the interfaces in roughly the order they were started, with the user selection
        /// interface and its organizational unit list swapped. The base component is stopped last,
        /// after every interface.
        /// </summary>
        public override void stop(bool forced)
        {
            this.clientInterfaceAccountCode.stop(forced);

            if (this.clientInterfaceConfiguration != null) this.clientInterfaceConfiguration.stop(forced);

            if (this.clientInterfaceUserSelection != null) this.clientInterfaceUserSelection.stop(forced);

            if (this.clientInterfaceUserSelectionOrganizationalUnitList != null) this.clientInterfaceUserSelectionOrganizationalUnitList.stop(forced);

            this.clientInterfaceBaseConfiguration.stop(forced);

            this.clientInterfacePayrollSystemEditor.stop(forced);

            base.stop(forced);
        }


        /// <summary>
        /// Picks the unit list from OUId when it is set, which takes priority over
        /// OrganizationalUnitList; if neither is set it throws ArgumentException. Each top unit is
        /// then reloaded for the salary period, because a recursive lookup includes only SubUnit
        /// and carries no resources. Resources are then collected across all units with duplicates
        /// removed, so an employee in two units appears once.
        /// </summary>
        protected virtual List<Identifier> GetResourceIds(IPayrollSystem payrollSystem)
        {
            // for each salaryperiod we may need a list of resources
            Dictionary<Identifier, Identifier> resourceIdList = new Dictionary<Identifier, Identifier>();

            OrganizationalUnitEntry[] orgList = null;
            if (!ReferenceEquals(payrollSystem.OUId, null))
            {
                // A single OUId is treated as one entry without subunits, so only that unit is
                // looked up.
                orgList =
                    new OrganizationalUnitEntry[] { new OrganizationalUnitEntry() { IncludeSubUnits = false, OrganizationalUnit = new OrganizationalUnit() { Id = payrollSystem.OUId } } };
            }
            else if (!ReferenceEquals(payrollSystem.OrganizationalUnitList, null))
            {
                orgList = payrollSystem.OrganizationalUnitList;
            }
            else
            {
                throw new ArgumentException("Ingen enhet vald");
            }

            OrganizationalUnit[] topOuArray = this.GetOrganizationalUnits(payrollSystem.SalaryPeriod, orgList).ToArray();

            // get resources for these organizational units
            foreach (var ou in topOuArray)
            {
                //get the organizational unit for the current period...
                List<OrganizationalUnit> ous = GetOrganizationalUnits(IdentifierTransformations.ToIdentifierArray(IdentifierTransformations.ToInternalIdentifier(ou.Id)), payrollSystem.SalaryPeriod, false);

                // Reloading by one id must yield exactly one unit; any other count throws.
                if (ous.Count == 1)
                {
                    ou.Resources = ous[0].Resources;
                }
                else
                    throw new ArgumentException("Antalet enheter var oväntat.");
            }

            // The dictionary works as a set keyed by internal identifier. For example, resources X
            // and Y in unit A and resources Y and Z in unit B give three ids: X, Y and Z.
            foreach (var ou in topOuArray)
            {

                foreach (var res in ou.Resources)
                {
                    var key = IdentifierTransformations.ToInternalIdentifier(res.Id);
                    if (!resourceIdList.ContainsKey(key))
                        resourceIdList.Add(key, key);
                }
            }
            return resourceIdList.Values.ToList();
        }

        /// <summary>
        /// Note that for this method to be useful the ouEntries need to include resource information in their list of "subUnits"
        /// </summary>
        /// <param name="period"></param>
        /// <param name="ouEntryList"></param>
        /// <returns></returns>
        public List<OrganizationalUnit> GetOrganizationalUnits(ViewPeriod period, params OrganizationalUnitEntry[] ouEntryList)
        {
            var ouListResult = new List<OrganizationalUnit>();
            foreach (var entry in ouEntryList)
            {
                ouListResult.AddRange(GetOrganizationalUnits(entry.OrganizationalUnit.Id, period, entry.IncludeSubUnits));
            }
            return ouListResult;
        }

        /// <summary>
        /// Chooses one of three lookups. A recursive lookup returns each requested unit and all of
        /// its descendants flattened, with only subunit data. Otherwise ExcludeResources selects a
        /// lookup with no includes. In every other case the lookup includes resources and cost
        /// centres.
        /// </summary>
        public List<OrganizationalUnit> GetOrganizationalUnits(Identifier[] ouId, ViewPeriod period, bool recursive)
        {
            IOrganizationalUnitService ouService =
                getLocalComponent<IOrganizationalUnitService>(
                    OrganizationalUnitService.ServiceUri);

            List<OrganizationalUnit> list = new List<OrganizationalUnit>();
            if (recursive)
            {
                var theFlatList = new List<OrganizationalUnit>();

                list.AddRange(
                    FlatenOuTrees(ref theFlatList, ouService.GetOrganizationalUnitsWithInclude(OrganizationIdentifier.Default, ouId, period, organizationUnitRecursiveInclude)));
            }
            else if (ExcludeResources)
            {
                list.AddRange(
                    ouService.GetOrganizationalUnitsNoInclude(OrganizationIdentifier.Default, ouId, period));
            }
            else
            {
                list.AddRange(
                    ouService.GetOrganizationalUnitsWithInclude(OrganizationIdentifier.Default, ouId, period, organizationUnitInclude));
            }
            return list;
        }

        /// <summary>
        /// Flattens each root in turn into the same list and returns that list, so the roots'
        /// subtrees follow one another.
        /// </summary>
        private List<OrganizationalUnit> FlatenOuTrees(ref List<OrganizationalUnit> theFlatList,
            OrganizationalUnit[] nodes)
        {
            foreach (var node in nodes)
                FlatenOuTree(ref theFlatList, node);
            return theFlatList;
        }

        /// <summary>
        /// Depth-first pre-order: a node is added before its subunits. For example, A with children
        /// B (which has child C) and D yields A, B, C, D. The ref parameter lets a null list be
        /// replaced by a new one that the caller then sees.
        /// </summary>
        private List<OrganizationalUnit> FlatenOuTree(ref List<OrganizationalUnit> theFlatList,
           OrganizationalUnit ouNode)
        {
            if (ReferenceEquals(theFlatList, null))
            {
                theFlatList = new List<OrganizationalUnit>();
            }
            if (!ReferenceEquals(ouNode, null))
            {
                theFlatList.Add(ouNode);
                foreach (var node in ouNode.SubUnits)
                    FlatenOuTree(ref theFlatList, node);
            }
            return theFlatList;
        }

        /// <summary>
        /// Looks up the payroll service and fetches every stored system with the given id as of
        /// now. Each one is converted by the subclass and its PayrollAction is run with the
        /// resolved resource ids and salary period. Only the message from the last system processed
        /// is returned, or an empty string if none was found.
        /// </summary>
        public virtual string PayrollAction(string actionCmd, object resource)
        {
            PayrollSystem payrollSystem = resource as PayrollSystem;
            Console.WriteLine("ParyrollSystemId: {0}", IdentifierTransformations.ToInternalId(payrollSystem.Id));
            IPayrollService ps = getLocalComponent<IPayrollService>("LanvoTo.zalnebex.se/Bocif/IPayrollService");

            string message = "";

            foreach (var sys in ps.GetPayrollSystems(OrganizationIdentifier.Default, payrollSystem.Id, ViewPeriod.Now))
            {
                var sysConfig = CreatePayrollSystem(sys);
                // GetResourceIds throws when the converted system has neither OUId nor an
                // organizational unit list, or when a unit reload does not return exactly one
                // unit.
                message = sysConfig.PayrollAction(this.GetResourceIds(sysConfig).ToArray(), sysConfig.SalaryPeriod);
            }


            return message;
        }


    }
}
