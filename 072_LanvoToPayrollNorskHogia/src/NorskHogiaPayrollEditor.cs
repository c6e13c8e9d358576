/*
 * Builds the editor description used to show, edit and load a payroll options object that carries
 * a transaction type. The static Creator makes an instance and calls Create, which registers two
 * extra types and then fills in a SimpleClientEditor. That editor lists the visible fields,
 * attaches the user-selection and config sub-editors as single-item children, and defines one save
 * action. It also supplies deserialization that reads the full options XML first, then upgrades
 * older base-options XML, and finally falls back to defaults. The finished editor is turned into
 * its item description by CreateItemDescription, and that result is returned.
 */
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.NorskHogia
    {
    /// <summary>
    /// Holds no state, so each call to Create builds a fresh, independent editor description.
    /// </summary>
    public class NorskHogiaPayrollEditor
        {
        /// <summary>
        /// Static entry point that creates a throwaway instance and forwards all arguments to
        /// Create. Both child editors must be non-null, because their ComponentUri is read when the
        /// ChildEditors list is built; a null editor throws NullReferenceException there.
        /// </summary>
        public static SimpleClientEditor Creator(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
            {
            NorskHogiaPayrollEditor creator = new NorskHogiaPayrollEditor();
            return creator.Create(uri, userSelectionEditor, configEditor);
            }

        /// <summary>
        /// Type registration runs before the description is built and repeats on every call. The
        /// delegates stored in the description therefore run only after the options and transaction
        /// types have been registered.
        /// </summary>
        public SimpleClientEditor Create(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
            {
            // The options and transaction types are registered in two separate calls, each with a
            // one-element array.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(LanvoTo.Payroll.NorskHogia.NorskHogiaTransaction) });

            // The ResourceTypeName strings here and in every field spell out the options class's
            // full name. They are plain strings, so renaming the class does not update them.
            return new SimpleClientEditor()
                {
                ComponentUri = uri,
                Caption = "Löneöverföring Inställningar",
                CaptionTextId = "Text_Editor_NorskHogia_Caption",
                ToolTip = "ToolTip",
                ToolTipTextId = "Text_Editor_NorskHogia_Caption_ToolTip",
            
                DescriptionName = new StringValueDescription() { Key = "NameX" },

                ItemName = (dynator) =>
                    {
                        // The `as` cast yields null for any object that is not the options type,
                        // so such an input throws NullReferenceException on the InstanceName
                        // access rather than an InvalidCastException.
                        return new PRITANEX.Shared.Items.TSString((dynator as LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions).InstanceName);
                    },

                ResourceTypeName = "LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions",
                NewDefaultValues = (extraData) =>
                    {
                    // Only a null argument is accepted and returns the static Default options; any
                    // non-null extraData throws ArgumentException. The fallback in
                    // TryUpgradeDeserialize relies on this by passing null.
                    if (extraData == null)
                        return LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions.Default;

                    throw new ArgumentException();
                    },
                TryUpgradeDeserialize = (myEditor, s) => 
                {
                    // First attempt: read the XML as the full options type. Any exception here is
                    // swallowed, including the one raised when the root element names a different
                    // type, so control falls through to the upgrade path.
                    XmlSerializer xs = new XmlSerializer(typeof(NorskHogiaPayrollOptions));
                    StringReader sr = new StringReader(s);
                    try
                    {
                        object toReturn = xs.Deserialize(sr);
                        return toReturn;
                    }
                    catch (Exception) { }

                    // A new StringReader is needed because the first Deserialize call may already
                    // have consumed part or all of the previous reader.
                    xs = new XmlSerializer(typeof(LanvoTo.Payroll.Base.PayrollBaseOptions));
                    sr = new StringReader(s);
                    try
                    {
                        PayrollBaseOptions toUpgrade = (PayrollBaseOptions)xs.Deserialize(sr);
                        // Base options carry no transaction type, so the upgraded object copies
                        // Config, InstanceName and UserSelection and sets TransactionType to
                        // NorskHogiaTransaction.Default. For example, base XML with InstanceName
                        // "A" becomes options with InstanceName "A" and the default transaction
                        // type.
                        LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions upgraded = new NorskHogiaPayrollOptions()
                            {
                            Config = toUpgrade.Config,
                            InstanceName = toUpgrade.InstanceName,
                            UserSelection = toUpgrade.UserSelection,
                            TransactionType = NorskHogiaTransaction.Default
                            };
                        return upgraded;
                    }
                    catch (Exception)
                    {
                        // When both reads fail, the editor passed in at call time is consulted. If
                        // it has no NewDefaultValues delegate, the base-type exception is
                        // rethrown; otherwise that delegate's defaults are returned, which for
                        // this editor is Default via the null argument.
                        if (myEditor.NewDefaultValues == null)
                            throw;

                        return myEditor.NewDefaultValues(null);
                    }
                },
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                        {
                        // A single group holds all five fields and starts expanded because
                        // Collapsed is false.
                        GroupName = "Inställningar",
                        GroupNameTextId = "Text_Editor_NorskHogia_GroupName",
                        ToolTip = "toolTip",
                        ToolTipTextId = "Text_Editor_NorskHogia_GroupName_ToolTip",
                        Collapsed = false,
                        
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                            {
                            new Items.Rubberband.SimpleClientEditorFieldDescription()
                            {
                                    // This is a hidden Int32 identity field named "dummyId"; it is
                                    // the only field marked IsIdentity = true, since InstanceName
                                    // sets it to false.
                                    ResourceTypeName = "LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions",
                                    FieldName = "dummyId",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                    ValueDescription = new Int32ValueDescription() { Hidden = true, IsIdentity = true }
                            },

                            new Items.Rubberband.SimpleClientEditorFieldDescription()
                                {
                                ResourceTypeName = "LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions",
                                FieldName = "InstanceName",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription()
                                    {
                                    IsIdentity = false,
                                    ToolTip = "toolTip",
                                    ToolTipTextId = "Text_Editor_NorskHogia_InstanceName_ToolTip",
                                    Label = "Namn",
                                    LabelTextId = "Text_Editor_NorskHogia_InstanceName",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000
                                    }
                                },
                             new Items.Rubberband.SimpleClientEditorFieldDescription()
                                {
                                ResourceTypeName = "LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions",
                                FieldName = "TransactionType.TransactionType",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription()
                                    {
                                    IsIdentity = false,
                                    ToolTip = "Anger vilket filformat som skall genereras. Giltiga värden är: " + LanvoTo.Payroll.NorskHogia.NorskHogiaTransaction.ValidTypesString,
                                    ToolTipTextId = "Text_Editor_NorskHogia_TransactionType_ToolTip",
                                    Label = "Transaktionstyp/filformat",
                                    LabelTextId = "Text_Editor_NorskHogia_TransactionType",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000
                                    }
                                },

                             new Items.Rubberband.SimpleClientEditorFieldDescription()
                                {
                                ResourceTypeName = "LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions",

                                FieldName = "UserSelection",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "UserSelection",
                                GetChildValues = (dynator) =>
                                    {
                                    // Returns a list with zero or one element: empty when
                                    // UserSelection is null, otherwise the selection itself. This
                                    // matches One2Many = false in the UserSelection child editor
                                    // below.
                                    List<object> newList = new List<object>();

                                    // ReferenceEquals checks for a true null reference and
                                    // bypasses any == operator that the selection type might
                                    // overload. A non-options input still throws here through the
                                    // null result of the `as` cast.
                                    if (!System.Object.ReferenceEquals((dynator as LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions).UserSelection, null))
                                        {
                                        LanvoTo.Payroll.Base.PayrollBaseSelection toAdd = (dynator as LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions).UserSelection;
                                        newList.Add(toAdd);
                                        }
                                        return newList;
                                    },
                                ChildEditor = userSelectionEditor,
                                ValueDescription = new ReferenceValueDescription()
                                    {
                                    Hidden = true,
                                    Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                                    }
                                }, new Items.Rubberband.SimpleClientEditorFieldDescription()
                                {
                                ResourceTypeName = "LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions",

                                FieldName = "Config",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "Config",
                                GetChildValues = (dynator) =>
                                    {
                                    // Same zero-or-one pattern as UserSelection, applied to
                                    // Config. A null Config yields an empty list, so no child row
                                    // is produced.
                                    List<object> newList = new List<object>();

                                    if (!System.Object.ReferenceEquals((dynator as LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions).Config, null))
                                        {
                                        LanvoTo.Payroll.Base.PayrollBaseConfig toAdd = (dynator as LanvoTo.Payroll.NorskHogia.NorskHogiaPayrollOptions).Config;
                                        newList.Add(toAdd);
                                        }
                                    return newList;
                                    },
                                ChildEditor = configEditor,

                                ValueDescription = new ReferenceValueDescription()
                                    {
                                    Hidden = true,
                                    Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                                    }
                                }
                            }
                        }
                },

                ChildEditors = new List<ReferenceValueDescription>()
                        {
                        new ReferenceValueDescription()
                            {
                            // Each child editor is linked by its ComponentUri and the same
                            // KeyValueList key used by the matching field above ("UserSelection"
                            // and "Config"). The keys must stay identical for the field and the
                            // child entry to correspond.
                            Uri = userSelectionEditor.ComponentUri,
                            KeyValueList = "UserSelection",
                            One2Many = false,
                            Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                            },
                         new ReferenceValueDescription()
                            {
                            Uri = configEditor.ComponentUri,
                            KeyValueList = "Config",
                            One2Many = false,
                            Predicate = new PRITANEX.Shared.Items.PredicateCollection()
                            }
                        },
                DetailedChildEditors = new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>()
                    {
                    new ActionDescription()
                        {
                        // This is the only action defined, in the Save group, with ActOnPreloaded
                        // set to true. DetailedChildEditors just above is deliberately left as an
                        // empty list rather than null.
                        Label = "Spara",
                        LabelTextId = "Text_Editor_NorskHogia_Save",
                        Group = ActionDescription.ActionGroup.Save,
                        ActOnPreloaded = true
                        }
                    }
                }
                .CreateItemDescription();
            }
        }
    }
