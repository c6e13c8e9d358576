/*
 * Builds the editor description for AgressoPayrollOptions items. The description is a settings
 * form with a hidden identity field, an editable instance name, and two hidden child references
 * that pass the UserSelection and Config sub-objects to editors the caller supplies. Static
 * delegates supply the item's display name, its default value and the child value lists. An
 * instance method reads stored text in either the current shape or the older PayrollBaseOptions
 * shape. Creator is the entry point: it calls Create, which reads ComponentUri from both child
 * editors.
 */
using PRITANEX.Shared.Items;

using System;
using System.Collections.Generic;

using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.Agresso {
    public class AgressoPayrollEditor {
        /// <summary>
        /// Static factory matching the editor creator shape: a fresh instance is made per call
        /// because UpgradeUserSelection is an instance method bound into the editor.
        /// </summary>
        public static SimpleClientEditor Creator(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor) {
            var ape = new AgressoPayrollEditor();
            return ape.Create(uri, userSelectionEditor, configEditor);
        }
        /// <summary>
        /// Shows an item by its InstanceName wrapped as a TSString; any argument that is not an
        /// AgressoPayrollOptions fails the cast.
        /// </summary>
        private static ToItemName itemName = delegate (object r) {
            return new TSString(((AgressoPayrollOptions)r).InstanceName);
        };

        /// <summary>
        /// Only a null argument yields the default options; any non-null argument throws
        /// ArgumentException, so this never copies or adjusts an existing item.
        /// </summary>
        private static NewDefaultValues newDefaultValues = delegate(object r) {
            if(r == null)
                return AgressoPayrollOptions.Default;
            throw new ArgumentException();
        };

        /// <summary>
        /// Yields a list of zero or one element: empty when UserSelection is null, otherwise just
        /// that selection. This matches the One2Many = false reference below.
        /// </summary>
        private static GetChildValues getUserSelection = delegate (object r) {
            var rl = new List<object>();
            if(!object.ReferenceEquals(((AgressoPayrollOptions)r).UserSelection, null)) {
                AgressoPayrollSelection selection = ((AgressoPayrollOptions)r).UserSelection;
                rl.Add(selection);
            }
            return rl;
        };

        /// <summary>
        /// Same zero-or-one rule as getUserSelection, applied to the Config sub-object.
        /// </summary>
        private static GetChildValues getConfig = delegate (object r) {
            var rl = new List<object>();
            if(!object.ReferenceEquals(((AgressoPayrollOptions)r).Config, null)) {
                PayrollBaseConfig config = ((AgressoPayrollOptions)r).Config;
                rl.Add(config);
            }
            return rl;
        };

        /// <summary>
        /// First tries the current AgressoPayrollOptions shape. If that throws, it reads the text
        /// as PayrollBaseOptions. It then wraps that object's Config and UserSelection in Agresso
        /// types, passing empty strings for the two leading constructor arguments, and keeps
        /// InstanceName.
        /// </summary>
        object UpgradeUserSelection(SimpleClientEditor editor, string s) {
            PayrollBaseOptions ugent;
            try {
                return editor.DeSerialize<AgressoPayrollOptions>(s);
            } catch(Exception) {
                try {
                    ugent = editor.DeSerialize<PayrollBaseOptions>(s);
                    return new AgressoPayrollOptions {
                        Config = new AgressoPayrollConfig("", "", ugent.Config),
                        InstanceName = ugent.InstanceName,
                        UserSelection = new AgressoPayrollSelection("", "", ugent.UserSelection)
                    };
                } catch(Exception) {
                }
            }
            // Reached only when both deserialization attempts threw; the exceptions are swallowed
            // and the caller gets null.
            return null;
        }


        /// <summary>
        /// Both child editors must be non-null, since their ComponentUri values are read while
        /// building the ChildEditors list.
        /// </summary>
        public SimpleClientEditor Create(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor) {
            // Registers AgressoPayrollOptions before the editor is built; this runs on every
            // Create call.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AgressoPayrollOptions) });
            SimpleClientEditor r;
            var cie = new SimpleClientEditor {
                ComponentUri = uri,
                Caption = "Löneöverföring Inställningar",
                ToolTip = "ToolTip",
                DescriptionName = new StringValueDescription { Key = "NameX" },
                ItemName = itemName,
                ResourceTypeName = "LanvoTo.Payroll.Agresso.AgressoPayrollOptions",
                TryUpgradeDeserialize = UpgradeUserSelection,
                NewDefaultValues = newDefaultValues,
                FieldGroupList = new List<SimpleClientEditorFieldGroup> {
                new SimpleClientEditorFieldGroup {
                    // A single expanded group holds all four fields, and the two reference fields
                    // in it are hidden.
                    GroupName = "Inställningar",
                    ToolTip = "toolTip",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription> {
                        new SimpleClientEditorFieldDescription {
                            // Hidden identity column of type Int32, marked IsIdentity, in contrast
                            // to the visible name field.
                            ResourceTypeName = "LanvoTo.Payroll.Agresso.AgressoPayrollOptions",
                            FieldName = "dummyId",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                            ValueDescription = new Int32ValueDescription { Hidden = true, IsIdentity = true }
                        },
                        new SimpleClientEditorFieldDescription {
                            ResourceTypeName = "LanvoTo.Payroll.Agresso.AgressoPayrollOptions",
                            FieldName = "InstanceName",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                            ValueDescription = new StringValueDescription {
                                IsIdentity = false,
                                ToolTip = "toolTip",
                                Label = "Namn",
                                Hidden = false,
                                Nullable = false,
                                DefaultValue = new TSString("defaultValue"),
                                MinLen = 0,
                                MaxLen = 4000
                            }
                        },
                        new SimpleClientEditorFieldDescription {
                            ResourceTypeName = "LanvoTo.Payroll.Agresso.AgressoPayrollOptions",
                            FieldName = "UserSelection",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                            KeyValueList = "UserSelection",
                            GetChildValues = getUserSelection,
                            ChildEditor = userSelectionEditor,
                            ValueDescription = new ReferenceValueDescription{ Hidden = true, Predicate = new PredicateCollection(new Relation[0]) }
                        },
                        new SimpleClientEditorFieldDescription {
                            ResourceTypeName = "LanvoTo.Payroll.Agresso.AgressoPayrollOptions",
                            FieldName = "Config",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                            KeyValueList = "Config",
                            GetChildValues = getConfig,
                            ChildEditor = configEditor,
                            ValueDescription = new ReferenceValueDescription{ Hidden = true, Predicate = new PredicateCollection(new Relation[0]) }
                        }
                    }
                }
            },
                ChildEditors = new List<ReferenceValueDescription> { new ReferenceValueDescription {
                    // Each child reference pairs an editor's ComponentUri with a KeyValueList name
                    // that matches the field of the same name above. Both are single-valued, in
                    // line with the zero-or-one lists the delegates return.
                    Uri = userSelectionEditor.ComponentUri,
                    KeyValueList = "UserSelection",
                    One2Many = false,
                    Predicate = new PredicateCollection(new Relation[0])
                } ,
                new ReferenceValueDescription {
                    Uri = configEditor.ComponentUri,
                    KeyValueList = "Config",
                    One2Many = false,
                    Predicate = new PredicateCollection(new Relation[0])
                } },
                DetailedChildEditors = new List<ReferenceValueDescription> {},
                ActionList = new List<ActionDescription> {
                new ActionDescription { Label = "Spara", Group = ActionDescription.ActionGroup.OkCancel, ActOnPreloaded = true },
            }
            };
            // The returned editor comes from CreateItemDescription; the configured template cie is
            // not itself returned.
            r = cie.CreateItemDescription();
            return r;
        }
    }
}
