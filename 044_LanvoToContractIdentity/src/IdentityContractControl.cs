/*
 * Registers the identity contract component and produces its contracts and configuration editor.
 * setup builds the two account list editors, runs the base setup, then wraps each editor in a
 * SimpleClientInterface. start starts the base and then both interfaces. CreateContract builds an
 * IdentityContract, attaches one rule per rule configuration and initializes it.
 * GetConfigurationEditor reuses the two list editors inside the main configuration editor.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using Zalnebex.LanvoTo.ComponentBase;
using static Zalnebex.LanvoTo.Component.LogObject;
using LanvoTo.Contract.Base;

namespace LanvoTo.Contract.Identity
{
    public class IdentityContractControl : ContractControlBase
    {
        /// <summary>
        /// Base address for this component; the control, editor and list editor addresses are all
        /// built by appending segments to it.
        /// </summary>
        public static string URI = "LanvoTo.zalnebex.se/Contracts/Identity";
        public static string URIComponentControl = URI + "/Component";

        private SimpleClientEditor accountListForDifferentCostCenterEditor;
        private SimpleClientInterface accountListForDifferentCostCenterInterface;
        private SimpleClientEditor accountListForProjectEditor;
        private SimpleClientInterface accountListForProjectInterface;

        #region Constructor
        public IdentityContractControl()
            : base(URIComponentControl)
        {
            UriEditor = URIComponentControl + "/Editor";
            base.Menu = "Avtal/Basavtal";
        }
        #endregion

        #region Init
        /// <summary>
        /// The list editors are built before base.setup and stored in fields that
        /// GetConfigurationEditor reads, so they must exist before that method runs. The interfaces
        /// are created only after the base setup and use the same master, manager and log settings.
        /// </summary>
        public override void setup(IMaster master, IComponentManager cm, Level logLevel, ulong logMask)
        {
            IdentityContractAccountlistForDifferentCostCenterEditor accountListForDifferentCostCenterCreater = new IdentityContractAccountlistForDifferentCostCenterEditor();
            accountListForDifferentCostCenterEditor = accountListForDifferentCostCenterCreater.Create(UriEditor + "/Configuration/AccountListForDifferentCostCenter");

            IdentityContractAccountListForProjectEditor accountListForProjectCreater = new IdentityContractAccountListForProjectEditor();
            accountListForProjectEditor = accountListForProjectCreater.Create(UriEditor + "/Configuration/AccountListForProject");


            base.setup(master, cm, logLevel, logMask);

            accountListForDifferentCostCenterInterface = new SimpleClientInterface(master, accountListForDifferentCostCenterEditor);
            accountListForDifferentCostCenterInterface.setup(master, cm, logLevel, logMask);

            accountListForProjectInterface = new SimpleClientInterface(master, accountListForProjectEditor);
            accountListForProjectInterface.setup(master, cm, logLevel, logMask);
        }
        /// <summary>
        /// Swedish and British English are both served by the same resource manager, and the base
        /// resources follow them. Because this is an iterator, nothing is produced until the caller
        /// enumerates it.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {

            yield return new LanguageResource()
                {
                    Language = "sv-SE",
                    ResourceManger = IdentityContractTxt.ResourceManager
                };

            yield return new LanguageResource()
            {
                Language = "en-GB",
                ResourceManger = IdentityContractTxt.ResourceManager
            };

            foreach (var resource in base.GetLanguageResources())
                yield return resource;
        }
        /// <summary>
        /// Both list interfaces are started here, after the base component.
        /// </summary>
        public override void start()
        {
            base.start();
            accountListForDifferentCostCenterInterface.start();
            accountListForProjectInterface.start();
        }
        public override void stop(bool forced)
        {
            base.stop(forced);
        }
        #endregion

        #region Contracts
        /// <summary>
        /// The version comes from the assembly of the runtime type, so a subclass in another
        /// assembly reports its own version.
        /// </summary>
        public override ContractTypeIdentifier GetIdentifier()
        {
            return new ContractTypeIdentifier
            {
                Name = "Basavtal",
                Uri = URIComponentControl,
                Version = this.GetType().Assembly.GetName().Version.ToString()
            };
        }

        /// <summary>
        /// Each rule config gets its Contract set before the rule control found by its Uri creates
        /// the rule. The rule list handed to the constructor is filled afterwards, and Initialize
        /// runs only once every rule has been added. An empty RuleConfigs gives a contract with no
        /// rules.
        /// </summary>
        public override IContract CreateContract(ContractConfig config)
        {
            List<IRule> ruleList = new List<IRule>();
            IdentityContract contract = new IdentityContract(config, ruleList, base.GetLocalizedTextCache(IdentityContractTxt.ResourceManager.BaseName));

            foreach (RuleConfig ruleConfig in config.RuleConfigs)
            {
                ruleConfig.Contract = contract;
                ruleList.Add(getLocalComponent<IRuleControl>(ruleConfig.Uri).CreateRule(ruleConfig));
            }

            contract.Initialize();
            return contract;
        }
        #endregion

     
        #region Configuration
        /// <summary>
        /// Passes the two list editors created in setup into the main configuration editor and sets
        /// its text domain to this component's resource base name.
        /// </summary>
        protected override SimpleClientEditor GetConfigurationEditor()
        {
            IdentityContractConfigurationEditor configurationCreater = new IdentityContractConfigurationEditor();
            SimpleClientEditor conf = configurationCreater.Create(UriEditor + "/Configuration", accountListForDifferentCostCenterEditor, accountListForProjectEditor);
            conf.DefaultTextDomain = IdentityContractTxt.ResourceManager.BaseName;
            return conf;
        }
        #endregion
    }
}
