/*
 * Builds the declarative description of an editor for a scheduled flex rule configuration and
 * hands it back to the caller. Create first registers four configuration types, then fills one
 * SimpleClientEditor with a default-value factory, two field groups, the wiring of three child
 * editors and a single save action. The caller supplies the editor URI and the three child
 * editors; each child editor is attached to one list field and its ComponentUri is repeated in
 * DetailedChildEditors. The editor is then turned into its final form by CreateItemDescription.
 * The three child editors must be non-null, because their ComponentUri is read while the editor is
 * being built.
 */
namespace LanvoTo.Rule.Flex.Scheduled
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using LanvoTo.Items.Rubberband;
    using LanvoTo.Rule.Flex.Base;

    using PRITANEX.Shared.Items;


    /// <summary>
    /// Holds no fields, so every call to Create builds a complete, independent editor description
    /// from its arguments and the literals below.
    /// </summary>
    class FlexScheduledRuleEditor
    {
        /// <summary>
        /// uriEditor becomes the editor's own ComponentUri. Each child editor argument is used
        /// twice: as the ChildEditor of one list field, and through its ComponentUri in
        /// DetailedChildEditors. Passing null for any of the three throws NullReferenceException
        /// when ComponentUri is read during construction. The value returned is whatever
        /// CreateItemDescription produces, not the assembled editor itself.
        /// </summary>
        public SimpleClientEditor Create(
            string uriEditor,
            SimpleClientEditor cancelationEditor,
            SimpleClientEditor selectionEditor,
            SimpleClientEditor paidByFlexEditor)
        {
            // The four types are handed to RegistrateExtraTypes.Registrate before anything else
            // happens. Because this runs on every call, calling Create twice passes the same four
            // types again.
            RegistrateExtraTypes.Registrate(new Type[]{
                typeof(FlexScheduledRuleConfiguration),
                typeof(FlexScheduledRuleConfigurationHeader),
                typeof(FlexRuleIntervalReason),
                typeof(FlexRuleRangeXmlCoded),
                }
            );
            // ItemName ignores its argument and always yields the fixed caption as a TSString. The
            // ResourceTypeName literal is repeated in every field description below, so changing
            // the configuration type name means editing each copy.
            SimpleClientEditor ret = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Flexregel",
                CaptionTextId = "Text_Editor_FlexScheduledRuleConfiguration_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = r => new PRITANEX.Shared.Items.TSString("Flexregel"),
                NewDefaultValues = r =>
                {
                    // NewDefaultValues produces a value only when its argument is null. That is
                    // the case that builds a fresh configuration; any non-null argument falls
                    // through to the throw below.
                    if (r == null)
                    {
                        // The default has dummyId 1, a placeholder description and two empty
                        // reason arrays, not null ones. resultingIntervalsPaidByFlex is not
                        // assigned here. The range bounds are stored as strings written by
                        // XmlConvert.ToString(TimeSpan), which produces ISO 8601 durations: 36
                        // days gives "P36D" and -32 days gives "-P32D".
                        FlexScheduledRuleConfiguration ret2 = new FlexScheduledRuleConfiguration()
                        {
                            dummyId = 1,
                            Header = new FlexScheduledRuleConfigurationHeader()
                            {
                                Description = "<Beskrivning>",
                                MaxMinFlexTime = new FlexRuleRangeXmlCoded()
                                {
                                    plusFlex = XmlConvert.ToString(TimeSpan.FromDays(36)),
                                    minusFlex = XmlConvert.ToString(TimeSpan.FromDays(-32))
                                }
                            },
                            flexCancelationReasons = new FlexRuleIntervalReason[] { },
                            flexSelectionReasons = new FlexRuleIntervalReason[] { }
                        };
                        // A new configuration object is created on each call, so two defaults
                        // never share the same header, range or arrays.
                        return ret2;
                    }
                    // Reached for every non-null argument, so asking for defaults based on an
                    // existing value always fails with NotImplementedException.
                    throw new NotImplementedException();
                },
                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // The first group is shown expanded. It holds the hidden identity field,
                        // the description text (0 to 1024 characters, nullable), three schedule
                        // interval type references for attendance, and three hidden list fields
                        // backed by the child editors. Each reference field uses
                        // ScheduleIntervalTypeMap. Its Predicate relates the header field of the
                        // same name to "Id" on the referenced type.
                        GroupName = "Flexinställningar",
                        GroupNameTextId = "Text_Editor_FlexScheduledRuleConfiguration_GroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>() 
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // dummyId is marked as the identity but hidden from the user. The
                                // only value it gets in this code is the 1 set by
                                // NewDefaultValues.
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription()
                                {
                                    Hidden = true,
                                    IsIdentity = true
                                }
                            },
                           new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "Header.Description",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription()
                                {
                                    Label = "Beskrivning",
                                    MaxLen = 1024,
                                    MinLen = 0,
                                    Nullable = true,
                                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                    LabelTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_Description",
                                    ToolTipTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_Description_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "Header.IntervalSubTypeIdPlannedAttendance",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Planerad närvaro",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id") }),
                                    ToolTip = "Intervalltyp som används vid planering av närvaro.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                                    ToolTipTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip",
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "Header.IntervalSubTypeIdAttendanceAccordingToPlan",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Närvaro enligt plan",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdAttendanceAccordingToPlan", "Id") }),
                                    ToolTip = "Intervalltyp som används för utfallen närvaro enligt plan",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdAttendanceAccordingToPlan",
                                    ToolTipTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdAttendanceAccordingToPlan_ToolTip",
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "Header.IntervalSubTypeIdAttendance",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Total närvaro",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdAttendance", "Id") }),
                                    ToolTip = "Intervalltyp som används för den totala närvarotiden.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdAttendance",
                                    ToolTipTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdAttendance_ToolTip",
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "flexCancelationReasons",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "flexCancelationReasons",
                                GetChildValues = r =>
                                {
                                    // GetChildValues flattens the cancelation reason array into a
                                    // List<object> for the child editor. It casts its argument to
                                    // FlexScheduledRuleConfiguration, so any other type throws
                                    // InvalidCastException. A null argument throws
                                    // NullReferenceException when the field is read.
                                    List<object> ret2 = new List<object>();
                                    // A null array is treated as "no reasons": the loop is skipped
                                    // and an empty list comes back instead of an exception.
                                    if (!object.ReferenceEquals(((FlexScheduledRuleConfiguration)r).flexCancelationReasons, null))
                                    {
                                        // Elements are copied in array order, so an array of two
                                        // reasons yields a list of two with the same order.
                                        foreach (FlexRuleIntervalReason it in ((FlexScheduledRuleConfiguration)r).flexCancelationReasons)
                                        {
                                            // Each element is added as is, with no filtering. Null
                                            // entries or duplicate entries in the array therefore
                                            // appear in the list too.
                                            ret2.Add(it);
                                        }
                                    }
                                    // A new list is returned on every call, so adding to or
                                    // removing from it does not change the configuration's array.
                                    return ret2;
                                },
                                ChildEditor = cancelationEditor,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection(new Relation[0])
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "flexSelectionReasons",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "flexSelectionReasons",
                                GetChildValues = r =>
                                {
                                    // Same flattening as for cancelation reasons, but it reads
                                    // flexSelectionReasons and feeds selectionEditor. The same
                                    // cast and null rules apply to the argument.
                                    List<object> ret2 = new List<object>();
                                    // A null selection array yields an empty list.
                                    // NewDefaultValues avoids that case by starting with an empty
                                    // array.
                                    if (!object.ReferenceEquals(((FlexScheduledRuleConfiguration)r).flexSelectionReasons, null))
                                    {
                                        // Iterates the array in index order, so the child list
                                        // keeps the stored order of the selection reasons.
                                        foreach (FlexRuleIntervalReason it in ((FlexScheduledRuleConfiguration)r).flexSelectionReasons)
                                        {
                                            // Nothing is skipped: every element, including null or
                                            // repeated ones, becomes one list entry.
                                            ret2.Add(it);
                                        }
                                    }
                                    // A fresh list per call, separate from the array it was filled
                                    // from.
                                    return ret2;
                                },
                                ChildEditor = selectionEditor,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection(new Relation[0])
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "resultingIntervalsPaidByFlex",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "resultingIntervalsPaidByFlex",
                                GetChildValues = r =>
                                {
                                    // Flattens resultingIntervalsPaidByFlex for paidByFlexEditor.
                                    // NewDefaultValues never assigns this field, so a default
                                    // configuration takes whatever value the type gives it.
                                    List<object> ret2 = new List<object>();
                                    // If the field is null, the result is an empty list rather
                                    // than an error. This matters because the default
                                    // configuration built above never fills this array.
                                    if (!object.ReferenceEquals(((FlexScheduledRuleConfiguration)r).resultingIntervalsPaidByFlex, null))
                                    {
                                        // The loop variable is typed
                                        // FlexRuleResultingIntervalsPaidByFlex, unlike the two
                                        // reason lists, which use FlexRuleIntervalReason.
                                        foreach (FlexRuleResultingIntervalsPaidByFlex it in ((FlexScheduledRuleConfiguration)r).resultingIntervalsPaidByFlex)
                                        {
                                            // Entries are added one for one in array order, with
                                            // no checks on their content.
                                            ret2.Add(it);
                                        }
                                    }
                                    // Returns a new list each time. Changes to it do not reach
                                    // resultingIntervalsPaidByFlex.
                                    return ret2;
                                },
                                ChildEditor = paidByFlexEditor,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection(new Relation[0])
                                }
                            }
                        }
                    },
                    new SimpleClientEditorFieldGroup()
                    {
                        GroupName = "Schemaintervall för planerad och resulterande flex",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // The second group, also expanded, holds three schedule interval
                                // type references: planned flex, plus flex and minus flex. They
                                // are built the same way as the attendance references, with the
                                // same map and a Predicate to "Id". This group sets no
                                // GroupNameTextId, so only the literal GroupName is given for its
                                // caption. After this group, DetailedChildEditors pairs each child
                                // editor's ComponentUri with the same KeyValueList string used by
                                // its list field, all marked one-to-many with an empty predicate.
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "Header.IntervalSubTypeIdFlexPlanned",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Schemaintervall för planerad flex",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdFlexPlanned", "Id") }),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdFlexPlanned",
                                    ToolTipTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdFlexPlanned_ToolTip",
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "Header.IntervalSubTypeIdPlusFlex",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Plus-Flex intervall",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdPlusFlex", "Id") }),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdPlusFlex",
                                    ToolTipTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdPlusFlex_ToolTip",
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Flex.Scheduled.FlexScheduledRuleConfiguration",
                                FieldName = "Header.IntervalSubTypeIdMinusFlex",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Minus-Flex intervall",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdMinusFlex", "Id") }),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdMinusFlex",
                                    ToolTipTextId = "Text_Editor_FlexScheduledRuleConfiguration_Header_IntervalSubTypeIdMinusFlex_ToolTip",
                                }
                            },
                        }
                    }
                },
                DetailedChildEditors = new List<ReferenceValueDescription>()
                {
                    new ReferenceValueDescription(){Uri=cancelationEditor.ComponentUri , KeyValueList="flexCancelationReasons", One2Many=true, Predicate = new PredicateCollection(new Relation[0])},
                    new ReferenceValueDescription(){Uri=selectionEditor.ComponentUri, KeyValueList="flexSelectionReasons", One2Many=true, Predicate = new PredicateCollection(new Relation[0])},
                    new ReferenceValueDescription(){Uri=paidByFlexEditor.ComponentUri, KeyValueList="resultingIntervalsPaidByFlex", One2Many=true, Predicate = new PredicateCollection(new Relation[0])}
                },
                ActionList = new List<ActionDescription>(){
                    new ActionDescription()
                    {
                        // Save is the editor's only action. It is placed in the Normal group with
                        // ActOnPreloaded set to true.
                        Label="Spara",
                        LabelTextId = "Text_Editor_FlexScheduledRuleConfiguration_Save",
                        ActOnPreloaded=true,
                        Group = ActionDescription.ActionGroup.Normal
                    }
                }
            };
            // CreateItemDescription runs only after every group, child editor entry and action has
            // been set in the initializer. Its result, not ret itself, is what the caller
            // receives.
            return ret.CreateItemDescription();
        }

    }

}
