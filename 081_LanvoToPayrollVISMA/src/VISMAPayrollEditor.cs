/*
 * Builds the editor description for VISMA payroll options: one settings group holding a hidden
 * identity field, an editable name, and two hidden reference fields that hand their values to
 * child editors supplied by the caller. The static Creator makes a fresh instance and calls
 * Create. Create registers the options type, assembles a SimpleClientEditor object graph and
 * returns what CreateItemDescription derives from it. Stored data that no longer deserializes as
 * VISMAPayrollOptions goes through UpgradeUserSelection, which falls back to the base payroll
 * options shape. Both child editors must be non-null, because their ComponentUri is read while the
 * description is built.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.VISMA
{
    public class VISMAPayrollEditor
    {
        /// <summary>
        /// Static entry point that needs no existing instance; it constructs a new editor and
        /// passes all three arguments to Create unchanged.
        /// </summary>
        public static SimpleClientEditor Creator(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
        {
            VISMAPayrollEditor me = new VISMAPayrollEditor();
            return me.Create(uri, userSelectionEditor, configEditor);
        }

        public VISMAPayrollEditor()
        {
        }

        /// <summary>
        /// Used as the TryUpgradeDeserialize callback. It first tries the current
        /// VISMAPayrollOptions shape. If that throws, it tries PayrollBaseOptions and wraps the
        /// result. If that also throws, the exception is swallowed and null is returned, so a
        /// caller can only tell success from failure by checking for null.
        /// </summary>
        object UpgradeUserSelection(SimpleClientEditor editor, string s)
        {
            try
            {
                return editor.DeSerialize<VISMAPayrollOptions>(s);
            }
            catch (Exception)
            {
                try
                {
                    // Only reached after the VISMA-shaped read threw; any exception type counts as
                    // failure.
                    PayrollBaseOptions options = editor.DeSerialize<PayrollBaseOptions>(s);
                    // Config and InstanceName are copied as they are. The old UserSelection
                    // becomes the third argument of a new VISMAPayrollSelection, and its first two
                    // arguments get empty strings.
                    return new VISMAPayrollOptions
                    {
                        Config = options.Config,
                        InstanceName = options.InstanceName,
                        UserSelection = new VISMAPayrollSelection("", "", options.UserSelection)
                    };

                }
                catch (Exception) {} 
            }
            // Reached only when both deserialization attempts failed.
            return null;
        }

        public SimpleClientEditor Create(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
        {
            // Registration runs on every call to Create, before the editor object graph is built.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(VISMAPayrollOptions) });

            SimpleClientEditor simpleClientEditor = 
            new SimpleClientEditor
            {
                ComponentUri = uri,
                Caption = "Löneöverföring Inställningar",
                CaptionTextId = "Text_Editor_VISMABase_Caption",
                ToolTip = "ToolTip",
                ToolTipTextId = "Text_Editor_VISMABase_Caption_ToolTip",
                DescriptionName = new StringValueDescription { Key = "NameX" },
                ItemName = new ToItemName(delegate(object selected) {
                    // The cast assumes the selected object is a VISMAPayrollOptions, and any other
                    // type throws InvalidCastException. The item is then labelled by its
                    // InstanceName.
                    return new PRITANEX.Shared.Items.TSString(((VISMAPayrollOptions)selected).InstanceName);
                }),
                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollOptions",
                TryUpgradeDeserialize = new TryUpgradeDeserialize(UpgradeUserSelection),
                NewDefaultValues = new NewDefaultValues(delegate(object selected)
                {
                    // Defaults are produced only for a new item, where the selection is null.
                    // Asking for defaults based on an existing object throws ArgumentException
                    // instead of returning a value.
                    if (selected == null)
                    {
                        return VISMAPayrollOptions.Default;
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }),
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                { 
                    new SimpleClientEditorFieldGroup
                    {
                        // This is the only field group; it holds all four field descriptions and
                        // starts expanded.
                        GroupName = "Inställningar",
                        GroupNameTextId = "Text_Editor_VISMABase_GroupName",
                        ToolTip = "toolTip",
                        ToolTipTextId = "Text_Editor_VISMABase_GroupName_ToolTip",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                            {  
                                new SimpleClientEditorFieldDescription
                                {
                                    // Int32 identity field marked Hidden, so it takes part in
                                    // identifying the item without being shown as an editable
                                    // field.
                                    ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollOptions",
                                    FieldName = "dummyId",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                    ValueDescription = new Int32ValueDescription
                                    { 
                                        Hidden = true, IsIdentity = true
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollOptions",
                                    FieldName = "InstanceName",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                    ValueDescription = new PRITANEX.Shared.Items.StringValueDescription
                                    {
                                        IsIdentity = false,
                                        ToolTip = "toolTip",
                                        ToolTipTextId = "Text_Editor_VISMABase_InstanceName_ToolTip",
                                        Label = "Namn",
                                        LabelTextId = "Text_Editor_VISMABase_InstanceName",
                                        Hidden = false,
                                        Nullable = false,
                                        DefaultValue = new TSString("defaultValue"),
                                        MinLen = 0, MaxLen =4000
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollOptions",
                                    FieldName = "UserSelection",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                    KeyValueList = "UserSelection",
                                    GetChildValues = new GetChildValues(delegate(object selected)
                                    {
                                        // Builds a list of zero or one element: the current
                                        // UserSelection when it is set, otherwise an empty list,
                                        // so the child editor receives nothing for a missing
                                        // selection.
                                        List<object> childValues = new List<object>();

                                        // ReferenceEquals checks for null by reference and
                                        // bypasses any == operator the type might overload.
                                        if (!object.ReferenceEquals(((VISMAPayrollOptions)selected).UserSelection, null))
                                        {
                                            VISMAPayrollSelection userSelection = ((VISMAPayrollOptions)selected).UserSelection;

                                            childValues.Add(userSelection);
                                        }

                                        return childValues;
                                    }),
                                    ChildEditor = userSelectionEditor,
                                    ValueDescription = new ReferenceValueDescription
                                    {
                                        Hidden = true, Predicate = new PredicateCollection()
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollOptions",
                                    FieldName = "Config",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                    KeyValueList = "Config",
                                    GetChildValues = new GetChildValues(delegate(object selected)
                                    {
                                        // Same zero-or-one pattern as the UserSelection field,
                                        // here yielding the PayrollBaseConfig when present.
                                        List<object> childValues = new List<object>();

                                        if (!object.ReferenceEquals(((VISMAPayrollOptions)selected).Config, null))
                                        {
                                            PayrollBaseConfig config = ((VISMAPayrollOptions)selected).Config;
                                            childValues.Add(config);
                                        }

                                        return childValues;
                                    }),
                                    ChildEditor = configEditor,
                                    ValueDescription = new ReferenceValueDescription
                                    {
                                        Hidden = true, Predicate = new PredicateCollection()
                                    }
                                }
                            }
                    }
                },
                ChildEditors = new List<ReferenceValueDescription>
                { 
                    new ReferenceValueDescription
                    { 
                        // The KeyValueList values here match those of the UserSelection and Config
                        // field descriptions above. Reading ComponentUri from a null
                        // userSelectionEditor or configEditor throws NullReferenceException while
                        // the description is being built.
                        Uri=userSelectionEditor.ComponentUri, KeyValueList="UserSelection",
                        One2Many = false,
                        Predicate = new PredicateCollection()
                    },
                    new ReferenceValueDescription
                    { 
                        Uri = configEditor.ComponentUri, KeyValueList = "Config",
                        One2Many = false,
                        Predicate = new PredicateCollection()
                    }
                },
                DetailedChildEditors = new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>
                {
                    new ActionDescription
                    { 
                        // The single action belongs to the Store group and has ActOnPreloaded set;
                        // its label comes from a text id with a Swedish fallback.
                        Label="Spara", LabelTextId="Text_Editor_VISMABase_Save", Group=ActionDescription.ActionGroup.Store,
                        ActOnPreloaded = true
                    }
                }
            };

            // The caller receives the result of CreateItemDescription, not the configured
            // SimpleClientEditor object itself.
            SimpleClientEditor itemDescription = simpleClientEditor.CreateItemDescription();
            return itemDescription;
        }
    }
}
