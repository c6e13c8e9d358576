/*
 * Builds the client editor description for a flex rule configuration: its form fields, four child
 * lists with their child editors, and a save action. Create first registers the configuration
 * types, then assembles one SimpleClientEditor whose default-value factory, field descriptions and
 * detailed child editors all read or produce FlexRuleConfiguration. It returns the item
 * description made from that editor. List fields and detailed child editors pair up through the
 * same KeyValueList names, and field names follow the configuration members that FlexRule reads
 * after deserialization.
 */
namespace LanvoTo.Rule.Flex
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using LanvoTo.Items.Rubberband;
    using LanvoTo.Rule.Flex.Base;

    using PRITANEX.Shared.Items;

    public class FlexRuleEditor
    {
        /// <summary>
        /// uriEditor becomes this editor's ComponentUri. The four child editors edit flex
        /// intervals, cancelation reasons, selection reasons and paid-by-flex entries; each must be
        /// non-null, since its ComponentUri is read when DetailedChildEditors is built.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor,
                                         SimpleClientEditor intervalEditor,
                                         SimpleClientEditor cancelationEditor,
                                         SimpleClientEditor selectionEditor,
                                         SimpleClientEditor paidByFlexEditor)
        {
            // Registration runs before the description is built, covering the configuration, its
            // header, the flex interval and the XML-coded range type.
            RegistrateExtraTypes.Registrate(new Type[] {
                    typeof(FlexRuleConfiguration)
                    ,typeof(FlexRuleConfigurationHeader)
                    ,typeof(FlexRuleInterval)
                    ,typeof(FlexRuleRangeXmlCoded)
            });

            // ResourceTypeName ties the editor to FlexRuleConfiguration by full type name, the
            // same name every field below uses; caption, group name, labels and tool tips each
            // pair a Swedish literal with a TextId.
            SimpleClientEditor componentDescription = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Flexregel",
                CaptionTextId = "Text_Editor_FlexRuleConfiguration_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = new ToItemName(r => new PRITANEX.Shared.Items.TSString("Flexregel")),
                NewDefaultValues = new NewDefaultValues(delegate(object r) {

                                    // Only creation from nothing is supported: a null argument
                                    // yields a fresh configuration.
                                    if (r == null)
                                    {
                                        // Fresh configuration: placeholder description,
                                        // MaxMinFlexTime as XML duration strings (plus 36 days,
                                        // minus 32 days, which XmlConvert writes as P36D and
                                        // -P32D), empty interval and cancelation arrays, dummyId
                                        // 1. flexSelectionReasons and resultingIntervalsPaidByFlex
                                        // stay null; the GetChildValues delegates below treat null
                                        // as empty, and FlexRule replaces them with empty arrays.
                                        FlexRuleConfiguration configuration = new FlexRuleConfiguration() {
                                            Header = new LanvoTo.Rule.Flex.Base.FlexRuleConfigurationHeader() {
                                                Description = "<Beskrivning>",
                                                MaxMinFlexTime = new FlexRuleRangeXmlCoded() {
                                                    plusFlex = XmlConvert.ToString(new TimeSpan(36, 0, 0, 0))
                                                    ,minusFlex = XmlConvert.ToString(new TimeSpan(-32, 0, 0, 0, 0))
                                                }
                                            }
                                            ,flexCancelationReasons = new FlexRuleIntervalReason[0]
                                            ,flexIntervals = new FlexRuleInterval[0]
                                            ,dummyId = 1
                                        };
                                        // Returned as object through the NewDefaultValues
                                        // delegate.
                                        return configuration;
                                    }
                                    else
                                    {
                                        // Any non-null argument, such as an existing
                                        // configuration, throws instead of being copied.
                                        throw new NotSupportedException();
                                    }
                                }),
                ResourceTypeName = typeof(LanvoTo.Rule.Flex.Base.FlexRuleConfiguration).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>() {
                    new SimpleClientEditorFieldGroup() {
                        // One expanded group holds every field. The three header interval-type
                        // fields are TSRef references to schedule interval types with
                        // FieldName_ReferenceMap set to ScheduleIntervalTypeMap, the same map
                        // FlexRule.ReMapReferences applies to those header ids. Each one's
                        // Predicate relates the header field to the referenced item's Id. The
                        // description allows 0 to 1024 characters and may be null.
                        GroupName = "Flexinställningar",
                        GroupNameTextId = "Text_Editor_FlexRuleConfiguration_GroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>() {
                            new SimpleClientEditorFieldDescription() {
                                // dummyId is the hidden identity field of the configuration; the
                                // default configuration sets it to 1.
                                ResourceTypeName = typeof(FlexRuleConfiguration).FullName,
                                FieldName = "dummyId",
                                TSValueTypeName = typeof(TSInt32).FullName,
                                ValueDescription = new Int32ValueDescription() {
                                    Hidden = true,
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = typeof(FlexRuleConfiguration).FullName,
                                FieldName = "Header.Description",
                                TSValueTypeName = typeof(TSString).FullName,
                                ValueDescription = new StringValueDescription() {
                                    Label = "Beskrivning",
                                    MaxLen = 1024,
                                    MinLen = 0,
                                    Nullable = true,
                                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                    LabelTextId = "Text_Editor_FlexRuleConfiguration_Header_Description",
                                    ToolTipTextId = "Text_Editor_FlexRuleConfiguration_Header_Description_ToolTip"
                                },
                            },
                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = typeof(FlexRuleConfiguration).FullName,
                                FieldName = "Header.IntervalSubTypeIdPlannedAttendance",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).FullName,
                                ValueDescription = new ReferenceValueDescription() {
                                    Label = "Planerad närvaro",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id")),
                                    ToolTip = "Intervalltyp som används vid planering av närvaro.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                                    ToolTipTextId = "Text_Editor_FlexRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip"
                                },
                            },
                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = typeof(FlexRuleConfiguration).FullName,
                                FieldName = "Header.IntervalSubTypeIdAttendanceAccordingToPlan",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).FullName,
                                ValueDescription = new ReferenceValueDescription() {
                                    Label = "Närvaro enligt plan",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation("Header.IntervalSubTypeIdAttendanceAccordingToPlan", "Id")),
                                    ToolTip = "Intervalltyp som används för utfallen närvaro enligt plan",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexRuleConfiguration_Header_IntervalSubTypeIdAttendanceAccordingToPlan",
                                    ToolTipTextId = "Text_Editor_FlexRuleConfiguration_Header_IntervalSubTypeIdAttendanceAccordingToPlan_ToolTip"
                                },
                            },
                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = typeof(FlexRuleConfiguration).FullName,
                                FieldName = "Header.IntervalSubTypeIdAttendance",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).FullName,
                                ValueDescription = new ReferenceValueDescription() {
                                    Label = "Total närvaro",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation("Header.IntervalSubTypeIdAttendance", "Id")),
                                    ToolTip = "Intervalltyp som används för den totala närvarotiden.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexRuleConfiguration_Header_IntervalSubTypeIdAttendance",
                                    ToolTipTextId = "Text_Editor_FlexRuleConfiguration_Header_IntervalSubTypeIdAttendance_ToolTip"
                                },
                            },
                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = typeof(FlexRuleConfiguration).FullName,
                                FieldName = "flexIntervals",
                                TSValueTypeName = typeof(TSItemList).FullName,
                                KeyValueList = "flexIntervals",
                                GetChildValues = new GetChildValues(delegate(object r) {
                                    // Casts the item to FlexRuleConfiguration, so an item of any
                                    // other type throws InvalidCastException; the flex intervals
                                    // are copied into a new list.
                                    List<object> values = new List<object>();

                                    // A null array yields an empty list rather than null.
                                    if (!object.ReferenceEquals(((LanvoTo.Rule.Flex.Base.FlexRuleConfiguration)r).flexIntervals, null))
                                    {
                                        // Keeps the array order, so the child list shows intervals
                                        // in stored order.
                                        foreach (FlexRuleInterval interval in ((LanvoTo.Rule.Flex.Base.FlexRuleConfiguration)r).flexIntervals)
                                        {
                                            values.Add(interval);
                                        }
                                    }
                                    // The child editor passed as intervalEditor edits each entry
                                    // of this list.
                                    return values;
                                }),
                                ChildEditor = intervalEditor,
                                ValueDescription = new ReferenceValueDescription() {
                                    Hidden = true,
                                    Predicate = new PredicateCollection(new Relation[0])
                                },
                            },
                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = typeof(FlexRuleConfiguration).FullName,
                                FieldName = "flexCancelationReasons",
                                TSValueTypeName = typeof(TSItemList).FullName,
                                KeyValueList = "flexCancelationReasons",
                                GetChildValues = new GetChildValues(delegate(object r) {
                                    // Same pattern for cancelation reasons, edited by
                                    // cancelationEditor.
                                    List<object> values = new List<object>();

                                    // Null gives an empty list; the default configuration sets an
                                    // empty array here instead.
                                    if (!object.ReferenceEquals(((LanvoTo.Rule.Flex.Base.FlexRuleConfiguration)r).flexCancelationReasons, null))
                                    {
                                        foreach (FlexRuleIntervalReason reason in ((LanvoTo.Rule.Flex.Base.FlexRuleConfiguration)r).flexCancelationReasons)
                                        {
                                            values.Add(reason);
                                        }
                                    }
                                    return values;
                                }),
                                ChildEditor = cancelationEditor,
                                ValueDescription = new ReferenceValueDescription() {
                                    Hidden = true,
                                    Predicate = new PredicateCollection(new Relation[0])
                                },
                            },
                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = typeof(FlexRuleConfiguration).FullName,
                                FieldName = "flexSelectionReasons",
                                TSValueTypeName = typeof(TSItemList).FullName,
                                KeyValueList = "flexSelectionReasons",
                                GetChildValues = new GetChildValues(delegate(object r) {
                                    // Same pattern for selection reasons, edited by
                                    // selectionEditor.
                                    List<object> values = new List<object>();

                                    // The default configuration leaves this array null, so a new
                                    // rule starts with an empty list here.
                                    if (!object.ReferenceEquals(((LanvoTo.Rule.Flex.Base.FlexRuleConfiguration)r).flexSelectionReasons, null))
                                    {
                                        foreach (FlexRuleIntervalReason reason in ((LanvoTo.Rule.Flex.Base.FlexRuleConfiguration)r).flexSelectionReasons)
                                        {
                                            values.Add(reason);
                                        }
                                    }
                                    return values;
                                }),
                                ChildEditor = selectionEditor,
                                ValueDescription = new ReferenceValueDescription() {
                                    Hidden = true,
                                    Predicate = new PredicateCollection(new Relation[0])
                                },
                            },
                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = typeof(FlexRuleConfiguration).FullName,
                                FieldName = "resultingIntervalsPaidByFlex",
                                TSValueTypeName = typeof(TSItemList).FullName,
                                KeyValueList = "resultingIntervalsPaidByFlex",
                                GetChildValues = new GetChildValues(delegate(object r) {
                                    // Same pattern for the paid-by-flex entries, edited by
                                    // paidByFlexEditor; the loop variable holds
                                    // FlexRuleResultingIntervalsPaidByFlex items.
                                    List<object> values = new List<object>();

                                    // Also null in the default configuration, which again yields
                                    // an empty list.
                                    if (!object.ReferenceEquals(((LanvoTo.Rule.Flex.Base.FlexRuleConfiguration)r).resultingIntervalsPaidByFlex, null))
                                    {
                                        foreach (FlexRuleResultingIntervalsPaidByFlex reason in ((LanvoTo.Rule.Flex.Base.FlexRuleConfiguration)r).resultingIntervalsPaidByFlex)
                                        {
                                            values.Add(reason);
                                        }
                                    }
                                    // Each of these four list fields is hidden, with an empty
                                    // relation predicate; its entries are reached through the
                                    // child editor.
                                    return values;
                                }),
                                ChildEditor = paidByFlexEditor,
                                ValueDescription = new ReferenceValueDescription() {
                                    Hidden = true,
                                    Predicate = new PredicateCollection(new Relation[0])
                                }
                            },
                        }
                    },
                },
                DetailedChildEditors = new List<ReferenceValueDescription>()
                {
                    new ReferenceValueDescription() 
                    { 
                        // Each detailed child editor points at a child editor's ComponentUri under
                        // the KeyValueList of the matching list field above; the four names must
                        // match the FieldName and KeyValueList values used there.
                        Uri = intervalEditor.ComponentUri,
                        KeyValueList="flexIntervals", 
                        One2Many=true,
                        Predicate= new PredicateCollection()
                    },
                    new ReferenceValueDescription() 
                    { 
                        Uri = cancelationEditor.ComponentUri,
                        KeyValueList="flexCancelationReasons", 
                        One2Many=true,
                        Predicate= new PredicateCollection()
                    },
                    new ReferenceValueDescription() 
                    { 
                        Uri = selectionEditor.ComponentUri,
                        KeyValueList="flexSelectionReasons", 
                        One2Many=true,
                        Predicate= new PredicateCollection()
                     },
                     new ReferenceValueDescription()
                     {
                        Uri = paidByFlexEditor.ComponentUri,
                        KeyValueList="resultingIntervalsPaidByFlex",
                        One2Many=true,
                        Predicate= new PredicateCollection()
                     }
                },
                ActionList = new List<ActionDescription>() {
                    new ActionDescription() {
                        // The only action: saves the configuration, grouped under Save, with
                        // ActOnPreloaded set.
                        Label = "Spara",
                        LabelTextId = "Text_Editor_FlexRuleConfiguration_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Save
                    }
                }
            };

            // Returns the item description built from the assembled component rather than the
            // component itself.
            return componentDescription.CreateItemDescription();
        }
    }
}
