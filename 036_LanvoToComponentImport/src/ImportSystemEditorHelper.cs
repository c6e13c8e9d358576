/*
 * Builds a declarative editor description for import-system records of one type. The single Create
 * method fills a SimpleClientEditor with service bindings for listing, creating, updating,
 * deleting and running custom actions, and adds field groups and toolbar actions, then returns
 * what CreateItemDescription makes of it. The type identifier given to the constructor is the
 * shared state: NewDefaultValues stamps its Name onto new records, and Iterator, wired in as the
 * GetAll iterator, keeps only records whose Type equals that same Name. When a config editor is
 * supplied, the Options string is shown through it as a child editor, deserialized on read and
 * serialized on write. Otherwise Options appears as a read-only text field.
 */
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.Items;
using System;
using System.Collections;
using System.Collections.Generic;
using LanvoTo.Import;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.Import
{
    /// <summary>
    /// Both the list filter and the defaults for new records come from the one identifier, so a
    /// helper serves exactly one import-system type, and each type needs its own instance.
    /// </summary>
    public class ImportSystemEditorHelper
    {
        /// <summary>
        /// Its Name is the type string written into new records and compared against when the
        /// fetched list is filtered. It is assigned only in the constructor.
        /// </summary>
        private ImportSystemTypeIdentifier importSystemTypeIdentifier;
        public ImportSystemEditorHelper(ImportSystemTypeIdentifier importSystemTypeIdentifier)
        {
            this.importSystemTypeIdentifier = importSystemTypeIdentifier;
        }

        /// <summary>
        /// editorUri serves both as this editor's ComponentUri and as the target of the "new"
        /// construct action. importSystemConfigEditor may be null, which switches the Options field
        /// to read-only text and leaves ChildEditors empty. customActions is enumerated in two
        /// places: when the action list is built and again each time a custom action runs.
        /// </summary>
        public SimpleClientEditor Create(
            string editorUri,
            string menu,
            string menuTextId,
            string caption,
            string captionTextId,
            string toolTipTextId,
            SimpleClientEditor importSystemConfigEditor,
            IEnumerable<ImportSystemCustomAction> customActions)
        {
            var importSystemEditor = new SimpleClientEditor
            {
                Menu = menu,
                MenuTextId = menuTextId,
                ComponentUri = editorUri,
                Caption = caption,
                CaptionTextId = captionTextId,
                ToolTip = "",
                ToolTipTextId = toolTipTextId,
                DescriptionName = new StringValueDescription(),
                ItemName = (r) => {
                    // The cast assumes every item handed to this editor is an ImportSystem, and
                    // the displayed item name is the record's Name.
                    return new TSString(((ImportSystem)r).Name);
                },
                RightsAttributes = new RightsAttribute[] {
                    RightsAttribute.Create,
                    RightsAttribute.Delete,
                    RightsAttribute.Update
                },
                ServiceGets = new ServiceDescriptionGet[]
                {
                    new ServiceDescriptionGet
                    {
                        // The resource predicate is ignored, so every fetch calls GetAll with the
                        // same three fixed arguments. Narrowing the result to this import-system
                        // type happens afterwards, in Iterator.
                        Interface = typeof(IBocifService<ImportSystem>),
                        Parameters = (resourcePredicate) => 
                            new object[] {
                                OrganizationIdentifier.Default,
                                ViewPeriod.Always,
                                null
                            },
                        MethodName = "GetAll",
                        GetIterator = Iterator
                    }
                },
                ServiceDescriptionAdd = new ServiceDescriptionAdd
                {
                    Interface = typeof(IBocifService<ImportSystem>),
                    MethodName = "Create",
                    Parameters = (resource) =>
                    {
                        // The record is passed as the second argument, between the organization
                        // identifier and the view period.
                        var importSystem = resource as ImportSystem;
                        return new object[] {
                            OrganizationIdentifier.Default,
                            importSystem,
                            ViewPeriod.Always
                        };
                    },
                    GetIdentity = (r) =>
                    {
                        // The identity is derived from the record's Id converted to an internal
                        // id. It is used to pick up the identity of the record that was just
                        // created.
                        var item = r as ImportSystem;
                        var id = item.Id.ToInternalId();
                        // When the conversion yields no value, a null identity is returned rather
                        // than reading Value from an empty result.
                        if (id != null)
                        {
                            return new TSIdent(id.Value);
                        }
                        else
                        {
                            return TSIdent.Null();
                        }
                    },
                },
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate
                {
                    Interface = typeof(IBocifService<ImportSystem>),
                    MethodName = "Update",
                    Parameters = (item, resource) =>
                    {
                        var importSystem = resource as ImportSystem;

                        // The argument order differs from Create: an extra null sits between the
                        // record and the view period, so the positions must match the Update
                        // signature.
                        return new object[] {
                            OrganizationIdentifier.Default,
                            importSystem,
                            null,
                            ViewPeriod.Always
                        };
                    }
                },
                NewDefaultValues = (r) =>
                {
                    // The same instance passed in is modified and returned, so no new object is
                    // allocated here. Setting IsActiveSpecified to true makes the false IsActive
                    // value count as given. A null Options makes GetChildValues fall back to the
                    // config editor's defaults. Stamping Type with the identifier's Name lets the
                    // new record pass the Iterator filter once it has been saved and fetched
                    // again.
                    var importSystem = r as ImportSystem;
                    importSystem.Name = "<Ange namn>";
                    importSystem.IsActive = false;
                    importSystem.IsActiveSpecified = true;
                    importSystem.Options = null;
                    importSystem.Type = importSystemTypeIdentifier.Name;
                    return importSystem;
                },
                ServiceDescriptionDelete = new ServiceDescriptionDelete
                {
                    Interface = typeof(IBocifService<ImportSystem>),
                    MethodName = "Delete",
                    Parameters = (resource) =>
                    {
                        // Delete identifies the record by a string, built with
                        // ToInternalIdentifier().ToString(), rather than by the nullable internal
                        // id used in GetIdentity.
                        return new object[] {
                            OrganizationIdentifier.Default,
                            ((ImportSystem)resource).Id.ToInternalIdentifier().ToString(),
                            ViewPeriod.Always
                        };
                    }
                },
                ServiceDescriptionCustom = new ServiceDescriptionCustom
                {
                    CustomAction = (k, r) =>
                    {
                        // The key k matches the CustomCmdKey given to each appended action below.
                        // The first custom action whose Key equals k runs against the record, and
                        // its result is returned, so with duplicate keys only the earliest entry
                        // in customActions is ever executed.
                        return customActions
                            .Where(c => c.Key == k)
                            .FirstOrNull()
                            .OnExecute((ImportSystem)r);
                    }
                },
                ResourceTypeName = typeof(ImportSystem).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // The single group holds five fields in order: the hidden identity Id,
                        // IsActive together with its specified flag, Name, Options (one of two
                        // variants chosen by whether a config editor exists), and the read-only
                        // Type.
                        GroupName = "Importsystemparametrar",
                        GroupNameTextId = "Text_Editor_Base_GroupName",
                        ToolTip = "Tooltip todo",
                        ToolTipTextId = "Text_Editor_Base_GroupName_ToolTip",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // Marking Id as a hidden identity keeps it off the form while
                                // still letting the editor tell records apart.
                                ResourceTypeName = typeof(ImportSystem).FullName,
                                FieldName = "Id",
                                TSValueTypeName = typeof(TSIdent).FullName,
                                ValueDescription = new IdentValueDescription
                                {
                                    IsIdentity = true,
                                    Hidden = true
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(ImportSystem).FullName,
                                FieldName = "IsActive",
                                FieldName_IsSpecified = "IsActiveSpecified",
                                TSValueTypeName = typeof(TSBool).FullName,
                                ValueDescription = new BoolValueDescription
                                {
                                    ToolTip = "Anger om den här importen är aktiv.",
                                    ToolTipTextId = "Text_Editor_Base_IsActive_ToolTip",
                                    Label = "Aktiv",
                                    LabelTextId = "Text_Editor_Base_IsActive",
                                    Nullable = false,
                                    Default = new TSBool(false)
                                },
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(ImportSystem).FullName,
                                FieldName = "Name",
                                TSValueTypeName = typeof(TSString).FullName,
                                ValueDescription = new StringValueDescription
                                {
                                    ToolTip = "toolTip",
                                    ToolTipTextId = "Text_Editor_Base_Name_ToolTip",
                                    Label = "Namn",
                                    LabelTextId = "Text_Editor_Base_Name",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000
                                }
                            },
                            (importSystemConfigEditor != null) ? 
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(ImportSystem).FullName,
                                FieldName = "Options",
                                TSValueTypeName = typeof(TSItemList).FullName,
                                KeyValueList = "Options",
                                GetChildValues = (r) =>
                                {
                                    // The list always holds exactly one element: either the
                                    // deserialized Options or the config editor's default values.
                                    List<object> childValues = new List<object>();
                                    // Options is the serialized configuration string stored on the
                                    // record. A null reference means nothing has been stored yet.
                                    if (!Object.ReferenceEquals(((ImportSystem)r).Options, null))
                                    {
                                        object childValue = null;
                                        // TryUpgradeDeserialize is preferred when it is set. It
                                        // receives the config editor itself along with the raw
                                        // string, whereas plain Deserialize gets only the string.
                                        if (importSystemConfigEditor.TryUpgradeDeserialize != null)
                                        {
                                            childValue = importSystemConfigEditor.TryUpgradeDeserialize(
                                                importSystemConfigEditor,
                                                ((ImportSystem)r).Options);
                                        }
                                        else
                                        {
                                            childValue = importSystemConfigEditor.Deserialize(((ImportSystem)r).Options);
                                        }
                                        // Whichever path was taken, the single deserialized object
                                        // becomes the child value shown by the config editor.
                                        childValues.Add(childValue);
                                    }
                                    else
                                    {
                                        //Läser fortfarande av defaultvärde
                                        childValues.Add(importSystemConfigEditor.NewDefaultValues(null));
                                    }
                                    return childValues;
                                },
                                SetChildValue = (r) => 
                                {
                                    // A null child value is stored as an empty string, not as
                                    // null. Note that GetChildValues only falls back to defaults
                                    // for a null Options, so an empty string is passed to the
                                    // deserializer on the next read.
                                    string serializedChildValue = string.Empty;
                                    if (!Object.ReferenceEquals(r, null))
                                    {
                                        // The cast on the next line requires Serialize to return a
                                        // string. The result becomes the new Options value of the
                                        // parent record.
                                        object childValue = importSystemConfigEditor.Serialize(r);
                                        serializedChildValue = (string)childValue;
                                    }
                                    return serializedChildValue;
                                },
                                ChildEditor = importSystemConfigEditor,
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection()
                                }
                            }
                            :
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(ImportSystem).FullName,
                                FieldName = "Options",
                                TSValueTypeName = typeof(TSString).FullName,
                                IsReadonly = true,
                                ValueDescription = new StringValueDescription
                                {
                                    ToolTip = "toolTip",
                                    Label = "Config",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000
                                }
                            },                            
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(ImportSystem).FullName,
                                FieldName = "Type",
                                TSValueTypeName = typeof(TSString).FullName,
                                IsReadonly = true,
                                ValueDescription = new StringValueDescription
                                {
                                    ToolTip = "Typ av importsystem.",
                                    ToolTipTextId = "Text_Editor_Base_Type_ToolTip",
                                    Label = "Importsystemstyp",
                                    LabelTextId = "Text_Editor_Base_Type",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000
                                }
                            }
                        }
                    }
                },
                ChildEditors = (importSystemConfigEditor == null) ? new List<ReferenceValueDescription>(): new List<ReferenceValueDescription>() 
                {
                    new ReferenceValueDescription
                    {
                        // Taking ComponentUri is only reached when a config editor exists, because
                        // the null case above yields an empty list. KeyValueList "Options" ties
                        // this entry to the Options field with the same key.
                        Uri = importSystemConfigEditor.ComponentUri,
                        KeyValueList = "Options",
                        One2Many = false,
                        Predicate = new PredicateCollection()
                    }
                },
                DetailedChildEditors = new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>(
                    new ActionDescription[] {
                        new ActionDescription { 
                            // The list starts with five fixed actions: save, new, new-from-copy,
                            // reload and delete. The copy action's predicates name all five
                            // fields, so every value is carried over. One action per custom action
                            // is then appended, in the order customActions yields them, each
                            // passing only Id.
                            Label = "Spara", LabelTextId = "Text_Editor_Base_Save", 
                            Group = ActionDescription.ActionGroup.Primary
                        },
                        new ActionDescription { 
                            Label = "Ny parameteruppsättning", LabelTextId = "Text_Editor_Base_New", 
                            Group = ActionDescription.ActionGroup.Construct,
                            ConstructionRelations = new List<ConstructionRelation> { new ConstructionRelation { 
                                // The construct relation points back at this same editor URI, so
                                // "new" creates another record of this editor's kind.
                                Uri = editorUri, 
                                ListRelations = new List<Relation>() }
                            } 
                        },
                        new ActionDescription { 
                            Label = "Ny parameteruppsättning från...", LabelTextId = "Text_Editor_Base_NewCopy", 
                            Group = ActionDescription.ActionGroup.Construct_Custom_1,
                            CustomPredicates = new List<String> { "Id", "IsActive", "Name", "Options", "Type" }  
                        },
                        new ActionDescription { 
                            Label = "Ladda om", LabelTextId = "Text_Editor_Base_Reload", 
                            Group = ActionDescription.ActionGroup.Reload
                        },
                        new ActionDescription { 
                            Label = "Ta bort", LabelTextId = "Text_Editor_Base_Delete", 
                            Group = ActionDescription.ActionGroup.Delete
                        },
                    }
                        .Append(customActions
                            .Select((c) => new ActionDescription { 
                                Label = c.Label, LabelTextId = c.LabelTextId,
                                Group = ActionDescription.ActionGroup.Action_FolderContextCustom,
                                CustomCmdKey = c.Key, CustomPredicates = new List<string>(new string[] { "Id" })
                            })
                        )
                )
            };
            // The filled editor is not returned itself. The caller receives whatever
            // CreateItemDescription produces from it.
            return importSystemEditor.CreateItemDescription();
        }

        //Iterator som filtrerar fram importsystem av den här typen
        public IEnumerable<object> Iterator(object result)
        {
            // The result is expected to be the ImportSystem array returned by GetAll. Because this
            // is an iterator method, nothing runs until the sequence is enumerated.
            var importSystems = result as ImportSystem[];

            foreach (var importSystem in importSystems)
            {
                // The comparison uses string.Equals, which is ordinal and case-sensitive. For
                // example, with Name "A" and records typed "A", "B" and "A", the first and third
                // records are yielded and "B" is skipped. An empty array yields nothing.
                if (importSystem.Type.Equals(importSystemTypeIdentifier.Name))
                {
                    yield return importSystem;
                }
            }
        }
    }
}
