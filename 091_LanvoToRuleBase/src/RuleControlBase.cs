using System;
using System.Collections.Generic;
using System.Linq;
using Zalnebex.LanvoTo.Component;
using static Zalnebex.LanvoTo.Component.LogObject;
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;
using LanvoTo.Contracts;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.Base
{
    /// <summary>
    /// Baserklass för regelkontrollerna. Ansvarig för gränssnittet (som anger de kontrakt som regeln
    /// tillhandahåller) och för regeleditorn.
    /// </summary>
    
    // A rule control is the control framework for a rule. It provides information on contracts it 
    // implements and contains the editor for the rule.
    public abstract class RuleControlBase : ComponentBaseSimpleClient, IComponentControl, IRuleControl, IRuleEditor
    {
        /// <summary>
        /// Helper that gets hold of the necessary information and creates a SimpleClientEditor.
        /// </summary>
        protected RuleTypeEditorHelper typeEditor;

        /// <summary>
        /// Regeleditorn.
        /// </summary>
        protected SimpleClientEditor simpleClientEditor;

        /// <summary>
        /// Simple client interface för regeleditorn.
        /// </summary>
        protected SimpleClientInterface clientInterface;

        /// <summary>
        /// Editor för regelns inställningar, dvs pausinställningar, temporär arbetstid osv.
        /// </summary>
        protected SimpleClientEditor simpleClientConfigurationEditor;

        /// <summary>
        /// Simple client interface för regelns inställningar
        /// </summary>
        protected SimpleClientInterface clientInterfaceConfiguration;

        /// <summary>
        /// Huruvida editorn för regelns tillämpningsintervall har startats
        /// </summary>
        static bool ContractRuleIntervalStarted;

        /// <summary>
        /// Editorn för regelns tillämpningsintervall
        /// </summary>
        protected static SimpleClientEditor contractRuleIntervalEditor;

        /// <summary>
        /// Simple client interface för regelns tillämpningsintervall
        /// </summary>
        protected static SimpleClientInterface contractRuleIntervalInterface;

        /// <summary>
        /// Rule control's identifier. Should be as for the contained rule (get from the rule).
        /// </summary>
        public abstract RuleTypeIdentifier GetIdentifier();

        /// <summary>
        /// De Contracts som denna Rule exponerar.
        /// </summary>
        /// <returns>En lista med de kontrakt som tillhandahålls.</returns>
        public abstract ContractTypeIdentifier[] Contracts();

        /// <summary>
        /// Metod som skapar en ny instans av den regel som ControllernObject ansvarar för
        /// </summary>
        /// <param name="config">Ett RuleConfigObjekt med information compoonenten behöver för att instansiera</param>
        /// <returns>Den skapade regeln som ett IRule-objekt</returns>
        public abstract IRule CreateRule(RuleConfig config);

        /// <summary>
        /// Editorns URI. Ska innehålla typnamnet.
        /// </summary>
        public static string UriEditor { get; set; }

        /// <summary>
        /// Konstruktor som anropas av den ärvande klassen med komponentens URI.
        /// </summary>
        public RuleControlBase(string uri)
            : base(uri, ComponentBase.Type.SimpleClient, 1000, 1000)
        { }

        /// <summary>
        /// Kan överlagras av den ärvande klassen för att tillhandahålla en editor för regelns inställningar
        /// </summary>
        protected virtual SimpleClientEditor GetConfigurationEditor()
        { return null; }

        /// <summary>
        /// Setup av komponenten.
        /// Normalt sätt behöver inte dessa förändras i en ärvande klass.
        /// </summary>
        public override void setup(IMaster master, IComponentManager cm, Level logLevel, ulong logMask)
        {
            // Runs first so the base component is set up before any client interface registers
            // against the master and component manager passed in here.
            base.setup(master, cm, logLevel, logMask);
            // The interval editor and its interface are static, so only the first rule control to
            // reach setup creates them; every later instance reuses the shared pair.
            if (contractRuleIntervalEditor == null && !ContractRuleIntervalStarted)
            {
                contractRuleIntervalEditor = EditorContractRuleInterval.Create();
                contractRuleIntervalEditor.DefaultTextDomain = BaseRuleTxt.ResourceManager.BaseName;
                contractRuleIntervalInterface = new SimpleClientInterface(master, contractRuleIntervalEditor);
                // The shared interval interface is set up once here and started only once, by
                // whichever instance first runs start.
                contractRuleIntervalInterface.setup(master, cm, logLevel, logMask);
                AddLocalizedClientInterface(contractRuleIntervalInterface);
            }
            // Null when the derived class supplies no configuration editor, in which case no
            // configuration interface is created or registered.
            simpleClientConfigurationEditor = GetConfigurationEditor();
            if (simpleClientConfigurationEditor != null)
            {
                clientInterfaceConfiguration = new SimpleClientInterface(master, simpleClientConfigurationEditor);
                AddLocalizedClientInterface(clientInterfaceConfiguration);
                clientInterfaceConfiguration.setup(master, cm, logLevel, logMask);
            }

            // A new helper per setup call, bound to this control's identifier, so the editor's
            // Type default matches the rule this control creates.
            typeEditor = new RuleTypeEditorHelper(GetIdentifier());
            // When IsRuleConfigurationNeeded returns false the interval editor is withheld, so the
            // built editor gets no RuleInterval field and no interval child editor.
            simpleClientEditor = typeEditor.Create(UriEditor, IsRuleConfigurationNeeded() ? contractRuleIntervalEditor : null,
                simpleClientConfigurationEditor);
            simpleClientEditor.DefaultTextDomain = BaseRuleTxt.ResourceManager.BaseName;
            clientInterface = new SimpleClientInterface(master, simpleClientEditor);
            AddLocalizedClientInterface(clientInterface);
            clientInterface.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// Anger om regelns speciella inställningar behövs för att göra beräkningar.
        /// </summary>
        protected virtual bool IsRuleConfigurationNeeded()
        {
            // Default keeps the application-interval editor in every rule editor unless a derived
            // class overrides this.
            return true;
        }

        /// <summary>
        /// Gör om de medföljande resurserna till LanguageResource objekt.
        /// </summary>
        /// <returns> En IEnumerable med samtliga LanguageResource objekt för komponenten.</returns>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Swedish and English both use the same resource manager, so each language is resolved
            // from that manager's own culture-specific resources.
            yield return new LanguageResource
            {
                Language = "sv-SE",
                ResourceManger = BaseRuleTxt.ResourceManager
            };
            yield return new LanguageResource
            {
                Language = "en-GB",
                ResourceManger = BaseRuleTxt.ResourceManager
            };
        }
        
        /// <summary>
        /// Gör om de medföljande resurserna till textnamn.
        /// </summary>
        /// <returns>En IEnumerable med samtliga TextDomains för komponenten.</returns>
        protected override IEnumerable<string> GetTextDomains()
        {
            // The enum text domain comes before the base domains, so it is listed first.
            yield return "LanvoTo.Component.Organization.Items.LocalizedEnumTypesTxt";
            foreach (string resource in base.GetTextDomains())
            {
                yield return resource;
            }
        }

        /// <summary>
        /// Start av komponenten.
        /// Startar klientgränssnitten efter baskomponenten.
        /// </summary>
        public override void start()
        {
            base.start();
            // The flag is static like the interval interface, so only the first instance to run
            // start calls start on that shared interface.
            if (!ContractRuleIntervalStarted)
            {
                ContractRuleIntervalStarted = true;
                contractRuleIntervalInterface.start();
            }
            // Each instance starts its own rule editor interface after the shared one and after
            // the base component.
            clientInterface.start();
        }

        /// <summary>
        /// Stop av komponenten.
        /// Stoppar regeleditorns klientgränssnitt före baskomponenten.
        /// </summary>
        /// <param name="forced">Huruvida stoppet är tvingat</param>
        public override void stop(bool forced)
        {
            // Stops the editor interface first, reversing start, so the editor is not served by a
            // stopped component. The shared interval interface is not stopped here.
            clientInterface.stop(forced);
            base.stop(forced);
        }
        /// <summary>
        /// Hämta regeleditorns beskrivning.
        /// </summary>
        public virtual SimpleClientEditor GetEditor()
        {
            // Null until setup has run.
            return this.simpleClientEditor;
        }
    }
}
