using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// Describes one command offered for an item: its label, kind, scope and the relations used
    /// when it builds new items.
    /// </summary>
    [Serializable]
    public class ActionDescription : ICloneable
    {   
        /// <summary>
        /// Kind of action; Unknown is the default from the parameterless constructor.
        /// </summary>
        public enum ActionGroup
        {
            Unknown,
            
            New,     
            Secondary = New, First = New, Create = New,
            NewEmpty = New,
            Save, 
            Upper = Save, Commit = Save, Primary = Save, Second = Save, KeepClosed = Save, RuleConfigurationSaveGroup = Save,
            SaveAndClose = Save,
            Reload,
            Open = Reload,
            Add,
            Delete,
            Destructive = Delete, Fifth = Delete,
            Custom,  
            NewCopy,

            Print,
            PrintPreview,

            ShowHide,
            // Names the rule editors 084-090 use, by their action labels ("Spara", "Ny", "Ta bort").
            Regular = Save,
            save = Save,
            Ok = Save,
            LocalDataManage = Save,
            PrimaryMaster = Save,
            Action_Group_Save = Save,
            Store = Save,
            action = Save,
            CreateNew = New,
            Reset = New,
            CreateNewDelete = Delete,
            // "Ny regel från...": a new item copied from a chosen one
            SpecialShowDialog = NewCopy,
            // "Spara" under other names
            UpdateStore = Save,
            UpdateDatabase = Save,
            EditOrCorrect = Save,
            Default = Save,
            LOWLEVELACTION = Save,
            // "Ny ..." under other names
            ModifyBeforePersist = New,
            SETUP = New,
            // "Ta bort" under other names
            UpdateDatabaseDeferred = Delete,
            TOPLEVELACTION = Delete,
            // Names the payroll editors (064, 062-071) use.
            CopyMove = NewCopy, Custom1 = Custom,
            // Names the payroll editors 072-081 use: "Körning" runs the custom action, "Spara" saves.
            BuiltIn_EditPayroll = Custom, ApplyLogic = Custom, Analyze = Custom, Report = Custom, Tool = Custom,
            BuiltIn_EditSave = Save, Teal = Save, AllMember = Save, ADG_CONTENT = Save,
            // The payroll editors 063, 066, 067 ("Spara", "Körning").
            OkCancel = Save, Database = Save, Command = Save,
            CUSTOM = Custom, CustomAction = Custom,
            // 036's import-system editor: "Ny ...", "Ny ... från..." and the plug-ins' custom actions
            Construct = New, Construct_Custom_1 = NewCopy, Action_FolderContextCustom = Custom,
            // 056's configuration editor: "Spara"
            LongText = Save,
            // 039's register editors: "Spara"
            Always = Save, After = Save, SAVE = Save, Action = Save, NonDestructive = Save,
            EXECUTE = Save, Execute = Save, Final = Save, Update = Save, ActionGroup_ValidateCommit = Save,
            // 039: "Ny ..."
            EmptyModel = New, Before = New, Change = New, CONSTRUCT = New, Construction = New,
            Constructor = New, NEW = New, ActionGroup_Begin = New,
            // 039: "Nytt ... från.."
            CreateCopy = NewCopy,
            // 039: "Ta bort"
            DELETE = Delete, Remove = Delete, ActionGroup_Delete = Delete,
            // 039: "Ångra" / "Ladda om"
            EditedAndValid = Reload, OK = Reload, UpdateSave = Reload, DataHandling = Reload, RELOAD = Reload,
            UndoRedo = Reload, Clear = Reload, Refresh = Reload, Undo = Reload, ActionGroup_RestoreServer = Reload,
            Special = Reload,
            // 039: "Göm/Visa"
            ToggleHidden = ShowHide,
            // 043: "Nytt avtal från..."
            User = NewCopy,
            // 044: "Spara", "Ny term"
            ActionCloseForm = Save, ActionNewItem = New,
            // 039: one group for a "Ny" and an "Ångra" action
            Other,
            // Names the rule editors 097-109 use, by their action labels ("Spara", "Ny ...", "Ta bort").
            ActionsPersist = Save, Component = Save, Verify = Save, Edit = Save, Normal = Save,
            SaveAndHistory = Save, SaveCancel = Save,
            Actions = New, Build = New,
            ActionsDestructive = Delete, Destroy = Delete,
            // The rule editors 095-115 ("Spara")
            create_update = Save, UserUpdate = Save, UpdateOrInsert = Save, SaveGroup = Save, Super = Save, ActionEdit = Save,
            // The rule editors 095-115 ("Ny ...", "Nytt ...")
            AddChild = New, UserNew = New, NewGroup = New, ActionNew = New,
            // The rule editors 095-115 ("Ta bort")
            UserDelete = Delete, DeleteGroup = Delete, ActionDelete = Delete,
            // The item client 059: its toolbar's "new from", preview and show/hide groups
            NewFrom = NewCopy, Preview = PrintPreview, Show = ShowHide,
            // New in 059: copy, and the multi-editor's move and close (values of their own, apart from the aliases above)
            Copy = 101, Move = 102, Close = 103,
            // The TimeR terminal status view (034): "Starta om"
            ServiceCustomAction = Custom,
        }


        /// <summary>
        /// Which rows an action applies to; One2One is the default for every shorter constructor.
        /// </summary>
        public enum ActionScope
        {
            One2One,
            All,
            Selected
            // every selected row (059)
            , Many
        }


        /// <summary>
        /// Fills every field with empty strings and new lists, so no field is null after default
        /// construction.
        /// </summary>
        public ActionDescription()
            : this(String.Empty, String.Empty, String.Empty, ActionGroup.Unknown, ActionScope.One2One, new List<string>(), new List<ConstructionRelation>(), false)
        { }


        public ActionDescription(string label, ActionGroup group)
            : this(String.Empty, label, String.Empty, group, ActionScope.One2One, new List<string>(), new List<ConstructionRelation>(), false)
        { }


        public ActionDescription(string label, ActionGroup group, List<ConstructionRelation> constructionRelations)
            : this(String.Empty, label, String.Empty, group, ActionScope.One2One, new List<string>(), constructionRelations, false)
        { }
            
        
        /// <summary>
        /// Stores the lists by reference, so the caller's lists stay shared with this instance.
        /// </summary>
        public ActionDescription(string customCmdKey,
                                 string label,
                                 string labelTextId,
                                 ActionGroup group,
                                 ActionScope scope,
                                 List<string> customPredicates,
                                 List<ConstructionRelation> constructionRelations,
                                 bool actOnPreloaded)
        {
            this.customCmdKey = customCmdKey;
            this.label = label;
            this.labelTextId = labelTextId;
            this.group = group;
            this.scope = scope;
            this.customPredicates = customPredicates;
            this.constructionRelations = constructionRelations;
            this.actOnPreloaded = actOnPreloaded;
        }


        /// <summary>
        /// Copy constructor; the string and value fields are copied, but both lists are shared with
        /// the source.
        /// </summary>
        public ActionDescription(ActionDescription v)
            : this(v.customCmdKey,
                   v.label,
                   v.labelTextId,
                   v.group,
                   v.scope,
                   v.customPredicates,
                   v.constructionRelations,
                   v.actOnPreloaded)
        {
        }
                

        private string customCmdKey;
        private string label;
        private string labelTextId;
        private ActionGroup group;
        private ActionScope scope;       
        private List<string> customPredicates;
        private List<ConstructionRelation> constructionRelations;
        private bool actOnPreloaded;


        public string CustomCmdKey
        {
            get { return customCmdKey; }
            set { customCmdKey = value; }
        }


        public string Label
        {
            get 
            { 
                return label;
            }
            set { label = value; }         
        }


        public string LabelTextId
        {
            get
            {
                return labelTextId;
            }
            set { labelTextId = value; }
        }


        public ActionGroup Group
        {
            get { return group; }
            set { group = value; }
        }


        public ActionScope Scope
        {
            get { return scope; }
            set { scope = value; }
        }


        public List<string> CustomPredicates
        {
            get { return customPredicates; }
            set { customPredicates = value; }
        }
                

        public List<ConstructionRelation> ConstructionRelations
        {
            get { return constructionRelations; }
            set { constructionRelations = value; }
        }


        public bool ActOnPreloaded
        {
            get { return actOnPreloaded; }
            set { actOnPreloaded = value; }
        }


        #region ICloneable Members

        /// <summary>
        /// Shallow clone: changing CustomPredicates or ConstructionRelations on the clone also
        /// changes the original.
        /// </summary>
        public object Clone()
        {
            return new ActionDescription(this);
        }

        #endregion
    }
}
