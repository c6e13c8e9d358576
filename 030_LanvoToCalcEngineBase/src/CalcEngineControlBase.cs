/*
 * CalcEngineControlBase is the abstract component that hosts the editors for one calculation
 * engine type. Derived classes supply the type identifier, the engine factory and, optionally, a
 * configuration editor. In setup, the editors are built and each one is wrapped in a
 * SimpleClientInterface. A single calculation engine editor list is shared by all instances
 * through static fields. In start, the editor's actions are registered and the interfaces are
 * started, and stop shuts them down before the base component stops. setup has to run before start
 * or stop, because both use the interfaces that setup creates.
 */
using System;

using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using System.Collections.Generic;


using Zalnebex.LanvoTo.ComponentBase;





namespace LanvoTo.CalcEngine.Base
{
    using Component = Zalnebex.LanvoTo.Component;

    public abstract class CalcEngineControlBase : Zalnebex.LanvoTo.ComponentBase.ComponentBaseSimpleClient, Component.IComponentControl
                                                , LanvoTo.Contracts.ICalcEngineControl
    {
        public static string editorListUri = "LanvoTo.zalnebex.se/CalcEngines/Base/Component/EditorList";


        protected CalcEngineTypeEditorHelper typeEditor;


        protected SimpleClientEditor simpleClientEditor;

        protected SimpleClientInterface clientInterface;


        protected SimpleClientEditor simpleClientConfigurationEditor;

        protected SimpleClientInterface clientInterfaceConfiguration;


        /// <summary>
        /// These static fields are shared by every control instance, so only one editor list exists
        /// in the process.
        /// </summary>
        static SimpleClientEditor calcEngineEditorList;

        static SimpleClientInterface calcEngineInterfaceList;


        /// <summary>
        /// Is true only on the instance that created the shared editor list. Only that instance
        /// starts and stops the list, so the list is started once.
        /// </summary>
        bool engineEditorListOwner = false;

        /// <summary>
        /// Base class contructor
        /// </summary>
        /// <param name="uri">Required to be created</param>
        public CalcEngineControlBase (string uri) : base (uri, Zalnebex.LanvoTo.ComponentBase.ComponentBase.Type.Simple, 1000, 1000)
        {
        }



        public string UriEditor { get; set; }

        public string Menu { get; set; }

        public abstract CalcEngineTypeIdentifier GetIdentifier();

        public abstract ICalcEngine CreateCalcEngine(CalcEngineConfig config);

        /// <summary>
        /// The default of null means there is no configuration editor; setup then skips creating
        /// clientInterfaceConfiguration, and start and stop skip it too.
        /// </summary>
        protected virtual SimpleClientEditor GetConfigurationEditor()
        {
            return null;
        }

        public override void setup(Component.IMaster master, Component.IComponentManager cm, Component.LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);

            // The first instance to reach setup creates the shared list and becomes its owner.
            // Later instances find the list already set and leave engineEditorListOwner false.
            if (calcEngineEditorList == null)
            {
                CalcEngineTypeEditorList calcEngineList = new CalcEngineTypeEditorList();
                calcEngineEditorList = calcEngineList.Create(editorListUri);

                calcEngineInterfaceList = new SimpleClientInterface(master, calcEngineEditorList);
                calcEngineInterfaceList.setup(master, cm, logLevel, logMask);
                engineEditorListOwner = true;
            }

            simpleClientConfigurationEditor = GetConfigurationEditor();

            if (simpleClientConfigurationEditor != null)
            {
                // The field is assigned inside the call, so the configuration interface is stored
                // and registered for localization in one step.
                AddLocalizedClientInterface(clientInterfaceConfiguration = new SimpleClientInterface(master, simpleClientConfigurationEditor));
                clientInterfaceConfiguration.setup(master, cm, logLevel, logMask);
            }

            // UriEditor and Menu are read here, so they must be set before setup. The
            // configuration editor, which may be null, is passed into the type editor.
            typeEditor = new CalcEngineTypeEditorHelper(GetIdentifier());
            simpleClientEditor = typeEditor.Create(UriEditor, Menu, "Text_Editor_Menu", simpleClientConfigurationEditor);
            // We need to set this in case the resource file has other name than the default.
            simpleClientEditor.DefaultTextDomain = CalcEngineBaseTxt.ResourceManager.BaseName;

            AddLocalizedClientInterface(clientInterface = new SimpleClientInterface(master, simpleClientEditor));
            clientInterface.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// Returns the translation resource for this component.
        /// </summary>
        /// <returns>The translation resource</returns>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            {
                // The same ResourceManager is handed out for both sv-SE and en-GB. The base
                // component's resources are yielded after these two.
                LanguageResource resource = new LanguageResource
                       ();
                resource.Language = "sv-SE";
                resource.ResourceManger = CalcEngineBaseTxt.ResourceManager;

                yield return resource;
            }

            {
                LanguageResource resource = new LanguageResource
                       ();
                resource.Language = "en-GB";
                resource.ResourceManger = CalcEngineBaseTxt.ResourceManager;

                yield return resource;
            }

            foreach (LanguageResource resource in base.GetLanguageResources())
            {
                yield return resource;
            }
        }

        public override void start()
        {
            base.start();

            // The action list belongs to the editor created in setup, so this line fails if setup
            // has not run.
            AddActionDescription(this.simpleClientEditor.ActionList);

            if (clientInterfaceConfiguration != null)
            {
                clientInterfaceConfiguration.start();
            }
            clientInterface.start();

            if (this.engineEditorListOwner)
            {
                calcEngineInterfaceList.start();
            }
        }

        /// <summary>
        /// The interfaces are stopped before base.stop, the reverse of start, where base.start runs
        /// first.
        /// </summary>
        public override void stop(bool forced)
        {

            if (clientInterfaceConfiguration != null)
            {
                clientInterfaceConfiguration.stop(forced);
            }
            clientInterface.stop(forced);

            if (engineEditorListOwner)
            {
                calcEngineInterfaceList.stop(forced);
            }

            base.stop(forced);
        }


        private void AddActionDescription(List<ActionDescription> actionList)
        {
            // The construction Uri is built from the identifier; an identifier Uri of "x" gives
            // "x/Editor". These labels are fixed Swedish strings, not taken from the resource
            // manager.
            actionList.Add(new ActionDescription()
            {
                Label = "Nytt " + GetIdentifier().Name,
                Group = ActionDescription.ActionGroup.NewEmpty,
                ConstructionRelations = new List<ConstructionRelation>() { 
                new ConstructionRelation () { Uri = GetIdentifier().Uri + "/Editor", 
                ListRelations = new List<Relation> () {} } }
            });

            // This custom action lists the predicates Id, Name, Settings and Type.
            ActionDescription actionDescription = new ActionDescription()
            {
                Label = "Nytt avtal från...",
                Group = ActionDescription.ActionGroup.Custom,
                CustomPredicates = new List<string>() { "Id", "Name", "Settings", "Type" }
            };

            actionList.Add(actionDescription);

            // The Save, Delete and Open actions use fixed Swedish labels and differ only in their
            // ActionGroup.
            actionList.Add(new ActionDescription() { Label = "Spara", Group = ActionDescription.ActionGroup.Save });
            actionList.Add(new ActionDescription() { Label = "Ta bort", Group = ActionDescription.ActionGroup.Delete });
            actionList.Add(new ActionDescription() { Label = "Läs om", Group = ActionDescription.ActionGroup.Open });
        }
    }
}
