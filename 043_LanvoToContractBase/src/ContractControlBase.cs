/*
 * Abstract base for a contract-type control component. During setup it builds the contract editor
 * and its helper editors, and at start it fills in the editor's actions and rule fields from the
 * rule controls the component manager holds. setup creates three editors in turn: the reason group
 * editor, the optional configuration editor from GetConfigurationEditor, and the main editor from
 * ContractTypeEditorHelper. It wraps each one in a SimpleClientInterface, and start and stop then
 * drive those interfaces. A rule belongs to this contract type when one of the contract
 * identifiers it reports compares equal to GetIdentifier() through ContractTypeEqualityComparer.
 */
using System.Collections.Generic;
using System.Linq;

using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;

using PRITANEX.Shared.Items;

using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Contract.Base
{
    /// <summary>
    /// setup must run before start or stop, since both use the interfaces and the editor that setup
    /// creates.
    /// </summary>
    public abstract class ContractControlBase : ComponentBaseSimpleClient, IComponentControl, IContractControl
    {
        #region Private & Protected: Fields
        /// <summary>
        /// Built in setup from GetIdentifier(); its Create call produces the main contract editor.
        /// </summary>
        protected ContractTypeEditorHelper typeEditor;
        /// <summary>
        /// The main contract editor; start appends its actions and, for each compatible rule, a
        /// field and a child editor entry.
        /// </summary>
        protected SimpleClientEditor simpleClientEditor;
        protected SimpleClientInterface clientInterface;
        /// <summary>
        /// Holds whatever GetConfigurationEditor returned; when null, no configuration interface is
        /// created, started or stopped.
        /// </summary>
        protected SimpleClientEditor simpleClientConfigurationEditor;
        protected SimpleClientInterface clientInterfaceConfiguration;

        /// <summary>
        /// Wraps the reason group editor; unlike the configuration interface, setup always creates
        /// it.
        /// </summary>
        protected SimpleClientInterface clientInterfaceReasonGroup;
        #endregion

        #region Public: Abstract Methods
        /// <summary>
        /// Not cached: setup, the rule matching and every action label and URI call it again.
        /// </summary>
        public abstract ContractTypeIdentifier GetIdentifier();
        public abstract IContract CreateContract(ContractConfig config);
        #endregion

        #region Public: Properties
        /// <summary>
        /// Base URI of the main editor; the reason group editor is placed at this URI plus
        /// "/ReasonGroupEditor". Both properties are read in setup, so they must be set before it.
        /// </summary>
        public string UriEditor { get; set; }
        public string Menu { get; set; }
        #endregion

        #region Constructor
        public ContractControlBase(string uri)
            : base(uri, Zalnebex.LanvoTo.ComponentBase.ComponentBase.Type.Control, 1000, 1000)
        {
        }
        #endregion

        /// <summary>
        /// Subclasses override this to supply a configuration editor; whatever it returns is also
        /// passed into the main editor's creation.
        /// </summary>
        protected virtual SimpleClientEditor GetConfigurationEditor(){ return null;}


        #region Public Overrides: Setup & Start & Stop
        /// <summary>
        /// The reason group and configuration editors are created first because
        /// ContractTypeEditorHelper.Create takes both as arguments. Each editor gets the resource
        /// base name as its text domain and is registered with AddLocalizedClientInterface before
        /// its interface's own setup runs.
        /// </summary>
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);

            var reasonGroupEditor = ContractReasonGroupEditor.Create(UriEditor + "/ReasonGroupEditor");
            reasonGroupEditor.DefaultTextDomain = ContractBaseTxt.ResourceManager.BaseName;

            this.AddLocalizedClientInterface(this.clientInterfaceReasonGroup = new SimpleClientInterface(master, reasonGroupEditor));
            this.clientInterfaceReasonGroup.setup(master, cm, logLevel, logMask);

            this.simpleClientConfigurationEditor = GetConfigurationEditor();

            if (this.simpleClientConfigurationEditor != null)
            {
                this.AddLocalizedClientInterface(this.clientInterfaceConfiguration = new SimpleClientInterface(master, this.simpleClientConfigurationEditor));
                this.clientInterfaceConfiguration.setup(master, cm, logLevel, logMask);
            }

            this.typeEditor = new ContractTypeEditorHelper(GetIdentifier());

            this.simpleClientEditor = this.typeEditor.Create(UriEditor, Menu, "Text_Editor_Menu", this.simpleClientConfigurationEditor, reasonGroupEditor);
            this.simpleClientEditor.DefaultTextDomain = ContractBaseTxt.ResourceManager.BaseName;

            this.AddLocalizedClientInterface(this.clientInterface = new SimpleClientInterface(master, this.simpleClientEditor));
            this.clientInterface.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// Both entries hand out the same ResourceManager and differ only in the language tag.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource() { Language = "sv-SE", ResourceManger = ContractBaseTxt.ResourceManager };
            yield return new LanguageResource() { Language = "en-GB", ResourceManger = ContractBaseTxt.ResourceManager };
        }

        /// <summary>
        /// The main editor's actions and rule fields are added after the reason group interface
        /// starts and before clientInterface starts, so the editor is complete when its interface
        /// starts. Rule controls are looked up from the component manager here, so only those it
        /// holds at this point are included.
        /// </summary>
        public override void start()
        {
            base.start();
            this.clientInterfaceReasonGroup.start();

            AddActionDescription(this.simpleClientEditor.ActionList);
            AddRuleEditors();

            if (this.clientInterfaceConfiguration != null)
                this.clientInterfaceConfiguration.start();
            this.clientInterface.start();
        }

        /// <summary>
        /// The configuration interface, when there is one, is stopped with the others.
        /// </summary>
        public override void stop(bool forced)
        {
            // The interfaces stop in the order they started, and the base component stops last,
            // whereas start runs it first.
            this.clientInterfaceReasonGroup.stop(forced);
            if (this.clientInterfaceConfiguration != null)
                this.clientInterfaceConfiguration.stop(forced);
            this.clientInterface.stop(forced);
            base.stop(forced);
        }
        #endregion

        #region Private: Methods
        /// <summary>
        /// Walks every IRuleControl and collects the identifier of each rule that lists this
        /// contract type in Contracts(). A rule that lists it twice is collected twice, and with no
        /// matching rules the result is an empty array.
        /// </summary>
        protected RuleTypeIdentifier[] GetCompatibleRules()
        {
            var eq = new ContractTypeEqualityComparer();
            var uriList = new List<RuleTypeIdentifier>();

            foreach (var rule in m_cm.getComponents<IRuleControl>())
            {
                var ruleId = rule.GetIdentifier();
                foreach (var contractId in rule.Contracts())
                {
                    if (eq.Equals(contractId, GetIdentifier()))
                        uriList.Add(ruleId);
                }
            }
            return uriList.ToArray();
        }

        /// <summary>
        /// Adds, in order: new contract, new from copy, save, delete, reload, show/hide, two print
        /// previews, then one new action per compatible rule. For example, compatible rules named A
        /// and B give the copy action the predicates Id, Name, Options, Type, RegistrationReasons,
        /// A, B and add the actions "Ny A" and "Ny B".
        /// </summary>
        void AddActionDescription(List<ActionDescription> actionList)
        {
            var compatibleRuleTypeIdList = GetCompatibleRules();

            // The label is built from the identifier's Name, and the new item is constructed at
            // the identifier's Uri plus "/Editor".
            actionList.Add(new ActionDescription()
            {
                Label = "Nytt " + GetIdentifier().Name,
                Group = ActionDescription.ActionGroup.New,
                ConstructionRelations = new List<ConstructionRelation>()
                {
                    new ConstructionRelation() { Uri = GetIdentifier().Uri + "/Editor", ListRelations = new List<Relation>() }
                }
            });

            // The Last() call below depends on this being the most recently added action, so
            // nothing may be inserted between the two.
            actionList.Add(new ActionDescription()
            {
                Label = "Nytt avtal från...",
                LabelTextId = "Text_Editor_NewCopy",
                Group = ActionDescription.ActionGroup.User,
                CustomPredicates = new List<string>() { "Id", "Name", "Options", "Type", "RegistrationReasons" }
            });

            // add rule keys so that we can make a copy of the rules
            actionList.Last().CustomPredicates.AddRange(GetRuleKeys());

            actionList.Add(new ActionDescription()
            {
                Label = "Spara",
                LabelTextId = "Text_Editor_Save",
                Group = ActionDescription.ActionGroup.Save
            });

            actionList.Add(new ActionDescription()
            {
                Label = "Ta bort",
                LabelTextId = "Text_Editor_Delete",
                Group = ActionDescription.ActionGroup.Delete
            });
            actionList.Add(new ActionDescription()
            {
                Label = "Läs om",
                LabelTextId = "Text_Editor_Reload",
                Group = ActionDescription.ActionGroup.Reload
            });

            actionList.Add(new ActionDescription()
            {
                Label = "Göm/Visa",
                LabelTextId = "Text_Editor_ShowHide",
                Group = ActionDescription.ActionGroup.ShowHide
            });

            actionList.Add(new ActionDescription()
            {
                Label = "Förhandsgranska Alla avtals parametrar",
                LabelTextId = "Text_Editor_PrintPreviewAll",
                Group = ActionDescription.ActionGroup.Other,
                CustomPredicates = new List<string>()
            });

            actionList.Add(new ActionDescription()
            {
                Label = "Förhandsgranska avtalets parametrar",
                LabelTextId = "Text_Editor_PrintPreviewOne",
                Group = ActionDescription.ActionGroup.Other,
                CustomPredicates = new List<string>() { "Id" }
            });


            // Only these rule actions set ActOnPreloaded; each constructs at the rule type's Uri
            // plus "/Editor", the same URI AddRule registers as a child editor.
            foreach (var ruleType in compatibleRuleTypeIdList)
            {
                actionList.Add(new ActionDescription()
                {
                    Label = "Ny " + ruleType.Name,
                    Group = ActionDescription.ActionGroup.New,
                    ActOnPreloaded = true,
                    ConstructionRelations = new List<ConstructionRelation>()
                    {
                        new ConstructionRelation() { Uri = ruleType.Uri + "/Editor", ListRelations = new List<Relation>() }
                    }
                });
            }
        }

        /// <summary>
        /// Calls GetCompatibleRules again, so the rule controls are scanned a second time; names
        /// keep that order and any duplicates.
        /// </summary>
        string[] GetRuleKeys()
        {
            // the names of all rule types that apply to this contract type
            return GetCompatibleRules().Select(ruleId => ruleId.Name).ToArray();
        }

        /// <summary>
        /// Uses only the first field group of the main editor, which must therefore exist. Matching
        /// repeats the test in GetCompatibleRules, but here each matching rule control is cast to
        /// Rule.Base.IRuleEditor, so one that does not implement it throws InvalidCastException.
        /// </summary>
        void AddRuleEditors()
        {
            var fieldList = this.simpleClientEditor.FieldGroupList[0].FieldList;
            var childEditors = this.simpleClientEditor.ChildEditors;

            var eq = new ContractTypeEqualityComparer();
            foreach (var rule in m_cm.getComponents<IRuleControl>())
            {
                var ruleId = rule.GetIdentifier();

                foreach (var contractId in rule.Contracts())
                {
                    // add this rules editor to the contract editor
                    if (eq.Equals(contractId, GetIdentifier()))
                        AddRule( ruleId, ((Rule.Base.IRuleEditor)rule).GetEditor(), fieldList, childEditors);
                }
            }
        }

        /// <summary>
        /// Each compatible rule type gets its own hidden "Rules" field, keyed by the type name,
        /// whose children are the contract's rules of that type, plus a matching child editor
        /// entry.
        /// </summary>
        void AddRule(RuleTypeIdentifier ruleTypeId, SimpleClientEditor ruleEditor, List<SimpleClientEditorFieldDescription> fieldList, List<ReferenceValueDescription> childEditors)
        {
            // Add the child editor to the list of child fields
            fieldList.Add(new SimpleClientEditorFieldDescription() { 
                ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract",
                FieldName = "Rules",
                TSValueTypeName = "M3.Shared.Items.TSItemList",
                KeyValueList = ruleTypeId.Name,
                GetChildValues = (r) => {
                    // A null Rules collection yields an empty list. For example, rules of types A,
                    // B, A filtered for a type named A give the first and third rule.
                    var rules = new List<object>();
                    if( ((LanvoTo.WebTime.Bocif.Contract)r).Rules != null )
                        foreach (LanvoTo.WebTime.Bocif.ContractRule rule in ((LanvoTo.WebTime.Bocif.Contract)r).Rules)
                            if (rule.Type.Equals(ruleTypeId.Name))
                                rules.Add(rule);
                    return rules;},
                ChildEditor = ruleEditor,
                ValueDescription = new ReferenceValueDescription() { Hidden = true, Predicate = new PredicateCollection() },
            });

            // Add the editor to the list of editors        
            childEditors.Add(new ReferenceValueDescription
            {
                Uri = ruleTypeId.Uri + "/Editor",
                KeyValueList = ruleTypeId.Name,
                One2Many = false,
                Predicate = new PredicateCollection()
            });
        }
        #endregion
    }
}
