/*
 * Builds the SimpleClientEditor description for a whole break rule configuration and holds the
 * resource accessor for the rule's enum texts. Create registers the configuration types, then
 * describes one field group. Each field in the group maps to a configuration member by name or by
 * dotted path. Two item-list fields hand their array elements to the child editors passed in. The
 * break-settings editor is also listed as a detailed child editor, a save action ends the
 * description, and CreateItemDescription turns it into the returned editor.
 */
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using System.Xml;

using Items = PRITANEX.Shared.Items;
using Rubberband = LanvoTo.Items.Rubberband;
using DataSet = PRITANEX.Shared.DateSet.DateSet;
using System.Reflection;
using System.CodeDom;
using System.Diagnostics;
using LanvoTo.Rule.Base;
using LanvoTo.Items.Rubberband;
using EnumsTxt = LanvoTo.Rule.Break.Multiple.BreakMultipleRuleEnumsTxt;

namespace LanvoTo.Rule.Break.Multiple
{
    public class BreakRuleEditor
    {
        /// <summary>
        /// Both child editors become the ChildEditor of the Intervals and BreakSettings fields. The
        /// break-settings editor also appears among the detailed child editors, but only when both
        /// editors are non-null.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor intervalEditor, SimpleClientEditor multipleBreakSettingEditor)
        {
            // The configuration, header and setting types are passed to RegistrateExtraTypes, one
            // call each, before the description that refers to them is built.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BreakMultipleRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BreakMultipleRuleConfigurationHeader) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BreakMultipleSetting) });
            // Caption and CaptionTextId give the editor its title. The control later sets
            // DefaultTextDomain on the returned editor so that the text ids resolve.
            return new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Rastsregel",
                CaptionTextId = "Text_Editor_BreakMultipleRuleConfiguration_Caption",
                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription()
                {
                },
                ItemName = r =>
                {
                    // Every configuration item shows the same fixed name, whatever r holds.
                    return new TSString("Regelinställning");
                },
                NewDefaultValues = r =>
                {
                    // Only a null r yields defaults, and any existing item throws
                    // NotImplementedException. The default has dummyId 1, a placeholder
                    // description, no planned-attendance interval type and one break setting.
                    // Intervals stays null.
                    if (r == null)
                        return new BreakMultipleRuleConfiguration()
                        {
                            dummyId = 1,
                            Header = new BreakMultipleRuleConfigurationHeader()
                            {
                                Description = "<Beskrivning>",
                                IntervalSubTypeIdPlannedAttendance = null,

                            },
                            BreakSettings = new BreakMultipleSetting[]
                            {
                                new BreakMultipleSetting()
                                {
                                    // Fields not set here keep their C# defaults: dummyId and
                                    // index are 0, minimumPlannedTimeAfterBreak and
                                    // minimumAttendenceBeforeBreak are null, and
                                    // warnIfAbsenceWithReason and
                                    // placeResultingBreakOnScheduledBreak are false.
                                    registrateMode = RegistrateMode.Optional,
                                    IntervalSubTypeIdBreak = null,
                                    IntervalSubTypeIdPlannedFlex = null,
                                    minimumBreakLength = XmlConvert.ToString(System.TimeSpan.Parse("00:30:00")),
                                    IntervalSubTypeIdBreakFiller = null,
                                    planBreakIfNotPlanned = true,
                                    breakAfter = XmlConvert.ToString(System.TimeSpan.Parse("04:00:00")),
                                    breakLength = XmlConvert.ToString(System.TimeSpan.Parse("01:00:00")),
                                },
                            }
                         };
                    else
                        throw new NotImplementedException();
                },
                ResourceTypeName = "LanvoTo.Rule.Break.Multiple.BreakMultipleRuleConfiguration",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // This single, expanded group lists the identity, the two header fields
                        // and the two item lists, and its ToolTip is empty.
                        GroupName = "Inställningar",
                        GroupNameTextId = "Text_Editor_BreakMultipleRuleConfiguration_GroupName",
                        ToolTip = "",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // Each field points at a configuration member through FieldName,
                                // and dotted names such as Header.Description reach into the
                                // nested header. dummyId is described here as hidden and flagged
                                // as identity.
                                ResourceTypeName = "LanvoTo.Rule.Break.Multiple.BreakMultipleRuleConfiguration" ,
                                FieldName = "dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription()
                                {
                                    Hidden = true,
                                    IsIdentity = true,
                                },
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Break.Multiple.BreakMultipleRuleConfiguration" ,
                                FieldName = "Header.Description",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new PRITANEX.Shared.Items.StringValueDescription()
                                {
                                    Label = "Beskrivning",
                                    MaxLen = 1024,
                                    MinLen = 0,
                                    Nullable = true,
                                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                    LabelTextId = "Text_Editor_BreakMultipleRuleConfiguration_Header_Description",
                                    ToolTipTextId = "Text_Editor_BreakMultipleRuleConfiguration_Header_Description_ToolTip"

                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Break.Multiple.BreakMultipleRuleConfiguration" ,
                                FieldName = "Header.IntervalSubTypeIdPlannedAttendance",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Schemaintervall planerad närvaro",
                                    One2Many = true,
                                    Predicate = new PredicateCollection( new Relation[]
                                    {
                                        new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id"),
                                    }),
                                    ToolTip = "Anger vilket schemaintervall som används för planerad närvaro",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_BreakMultipleRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                                    ToolTipTextId = "Text_Editor_BreakMultipleRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip",

                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Break.Multiple.BreakMultipleRuleConfiguration" ,
                                FieldName = "Intervals",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "Intervals",
                                GetChildValues = r =>
                                {
                                    // Copies the Intervals array into a new list, one element per
                                    // interval in array order, and a null array gives an empty
                                    // list. r is cast directly, so an object of any other type
                                    // throws InvalidCastException.
                                    var result = new List<object>();
                                    if(!object.ReferenceEquals(((BreakMultipleRuleConfiguration)r).Intervals , null) )
                                    foreach (var item in ((BreakMultipleRuleConfiguration)r).Intervals)
                                    {
                                        result.Add(item);
                                    }
                                    return result;
                                },
                                ChildEditor = intervalEditor,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection( new Relation[] {}),
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Break.Multiple.BreakMultipleRuleConfiguration" ,
                                FieldName = "BreakSettings",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "BreakSettings",
                                GetChildValues = r =>
                                {
                                    // Makes the same copy for BreakSettings, so with the defaults
                                    // above it returns one item.
                                    var result = new List<object>();
                                    if(!object.ReferenceEquals(((BreakMultipleRuleConfiguration)r).BreakSettings , null) )
                                    foreach (var item in ((BreakMultipleRuleConfiguration)r).BreakSettings)
                                    {
                                        result.Add(item);
                                    }
                                    return result;
                                },
                                ChildEditor = multipleBreakSettingEditor,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection( new Relation[] {}),
                                }
                            },
                        }
                    }
                },
                DetailedChildEditors = intervalEditor != null && multipleBreakSettingEditor != null ?
                                new List<ReferenceValueDescription> {
                                new ReferenceValueDescription()
                                {
                                // Only the break-settings editor is listed here, under its own
                                // ComponentUri and the BreakSettings key as one-to-many. If either
                                // editor is null, the conditional gives an empty list instead.
                                Uri = multipleBreakSettingEditor.ComponentUri,
                                KeyValueList = "BreakSettings",
                                One2Many = true,
                                Predicate = new PredicateCollection( new Relation[]{})
                                },
                }
                : new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>
                                    {
                                        new ActionDescription()
                                        {
                                            // The save action sits in the rule configuration save
                                            // group and acts on preloaded data.
                                            Label = "Spara",
                                            LabelTextId = "Text_Editor_BreakMultipleRuleConfiguration_Save",
                                            ActOnPreloaded = true,
                                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.RuleConfigurationSaveGroup,
                                        },
                                    },

            }.CreateItemDescription();
        }
    }


    /// <summary>
    /// Static accessor for the enum text resources, which the control registers under both sv-SE
    /// and en-GB.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class BreakMultipleRuleEnumsTxt
    {
        /// <summary>
        /// Created on the first read of ResourceManager and kept for later reads.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal BreakMultipleRuleEnumsTxt()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The first read builds the manager from the base name
                // "LanvoTo.Rule.Break.Multiple.BreakMultipleRuleEnumsTxt" in this class's
                // assembly, and later reads return the stored instance.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LanvoTo.Rule.Break.Multiple.BreakMultipleRuleEnumsTxt", typeof(BreakMultipleRuleEnumsTxt).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Culture is stored as given and returned unchanged, and it is null until it is set.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
