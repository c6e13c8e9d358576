/*
 * Builds the client-side configuration editor description for the relative part-time overtime
 * rule. Create first registers the configuration and header types. It then fills one
 * SimpleClientEditor with captions, a default-value factory, a single field group and a save
 * action, converts it with CreateItemDescription and returns that result. Fields are bound by
 * dotted string paths into PartTimeOvertimeRelativeRuleConfiguration and its Header, so those
 * strings must match the property names exactly, and the compiler will not catch a mismatch. Most
 * fields are references to schedule interval types, all resolved through the same reference map
 * and URI.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using static Zalnebex.LanvoTo.Component.LogObject;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using PRITANEX.Collections;

namespace LanvoTo.Rule.PartTimeOvertime.Relative
{
    /// <summary>
    /// Holds no state. All the work happens in Create, which builds a new editor description on
    /// every call.
    /// </summary>
    public class PartTimeOvertimeRelativeRuleEditor
    {
        /// <summary>
        /// uriEditor becomes the editor's ComponentUri. The control passes its own editor URI with
        /// "/Configuration" appended.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Both the configuration type and its nested header type are registered before any
            // editor setting refers to them. Each call passes a one-element array, and both types
            // are registered again on every call to Create.
            RegistrateExtraTypes.Registrate(new[] { typeof(PartTimeOvertimeRelativeRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new[] { typeof(PartTimeOvertimeRelativeRuleConfigurationHeader) });
            SimpleClientEditor sce;
            // Every setting below goes onto this one object, which is only turned into the
            // returned description at the end.
            SimpleClientEditor collectConfigurationEditor = new SimpleClientEditor();
            collectConfigurationEditor.ComponentUri = uriEditor;
            collectConfigurationEditor.Caption = "Mertidsregel relativ";
            // The caption comes both as a Swedish literal and as a text id, and every label, group
            // name and action below uses the same pairing. The text ids are plain strings, so they
            // must be kept in step with the resource keys they name.
            collectConfigurationEditor.CaptionTextId = "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Caption";



            // Items are named with a string value description, which matches the TSString that
            // ItemName returns.
            collectConfigurationEditor.DescriptionName = new StringValueDescription();

            // The argument is ignored, so every item gets the same fixed name.
            collectConfigurationEditor.ItemName = (x) =>
                                               new PRITANEX.Shared.Items.TSString("Regelinställning");

            // Supplies the starting configuration for a new item. Only a null argument is handled;
            // any non-null argument throws NotImplementedException, so this delegate cannot derive
            // defaults from an existing object.
            collectConfigurationEditor.NewDefaultValues = delegate(object o)
            {

                // The new configuration gets dummyId 1, which matches the hidden identity field
                // below, a placeholder description and an explicitly null planned-attendance
                // interval. The other header fields are not set here.
                if (o == null)
                    return new PartTimeOvertimeRelativeRuleConfiguration()
                    {
                        dummyId = 1,

                        Header = new PartTimeOvertimeRelativeRuleConfigurationHeader()
                        {
                            Description = "<Beskrivning>",
                            IntervalSubTypeIdPlannedAttendance = null,
                        }
                    };
                else
                    throw new NotImplementedException();
            };
            // The editor and every field description name the same configuration type through
            // typeof(...).FullName. Renaming or moving that type therefore updates all these
            // strings together.
            collectConfigurationEditor.ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName;

            // One expanded group holds all eleven fields, in this order: a hidden Int32 identity
            // (dummyId), the description text, the full-time working-hours TimeSpan, seven
            // references to schedule interval types, and a bool flag whose default is false. The
            // description is nullable and limited to 0 to 1024 characters. The working-hours value
            // is not nullable and is bounded by Min 0 hours and Max 24 hours, so 7.5 hours lies
            // inside the range and 25 hours lies beyond Max. In each FieldName such as
            // "Header.Description", the part after the dot names a header property.
            collectConfigurationEditor.FieldGroupList = new List<SimpleClientEditorFieldGroup>()
            {
                new SimpleClientEditorFieldGroup()
                {
                     // The seven interval fields share one pattern: the ScheduleIntervalTypeMap
                     // reference map, One2Many set, the same ScheduleIntervalType URI, and a
                     // Predicate relating that field's own header path to "Id". They differ only
                     // in flags. The full-time, qualifying-period and staggered-hours references
                     // are marked Nullable, the resulting-overtime reference is Hidden, and the
                     // attendance, planned-attendance and overtime references set neither flag.
                     // When adding or renaming an interval field, change its FieldName and its
                     // Predicate path together, since both carry the same string.
                     GroupName = "Intervall som styr mertiden",
                     GroupNameTextId = "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_GroupName",

                     ToolTip = "Kontraktstyper",
                     Collapsed = false,
                     FieldList = new List<SimpleClientEditorFieldDescription>()
                     {

                                 new SimpleClientEditorFieldDescription()
                                 {
                                    // dummyId is marked hidden and as the identity field, and
                                    // NewDefaultValues gives it the value 1.
                                    ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                    FieldName = "dummyId",
                                    TSValueTypeName = typeof(PRITANEX.Shared.Items.TSInt32).FullName,
                                    ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription()
                                    {
                                        Hidden = true,
                                        IsIdentity = true,
                                    }
                                 },
 
                             new SimpleClientEditorFieldDescription()
                             {
                                ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                FieldName = "Header.Description",
                                TSValueTypeName = typeof(PRITANEX.Shared.Items.TSString).FullName,

                                ValueDescription = new PRITANEX.Shared.Items.StringValueDescription()
                                {
                                    LabelTextId =           "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_Description",
                                    ToolTipTextId =         "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_Description_ToolTip",
                                    Label = "Beskrivning", 
                                    MinLen = 0, 
                                    MaxLen = 1024, 
                                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                    Nullable = true
                                },
                             },     

                                 new SimpleClientEditorFieldDescription()
                                 {
                                    ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                    FieldName = "Header.xmlCodedFullTimeWorkingHours",
                                    TSValueTypeName = typeof(PRITANEX.Shared.Items.TSTimeSpan).FullName,

                                    ValueDescription = new PRITANEX.Shared.Items.TimeSpanValueDescription()
                                        {
                                            LabelTextId =           "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_XmlCodedFullTimeWorkingHours",
                                            ToolTipTextId =         "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_XmlCodedFullTimeWorkingHours_ToolTip",
                                            Label = "Arbetstidsmått heltid", 
                                            Nullable = false,
                                            Max = new TSTimeSpan(TimeSpan.FromHours(24)),
                                            Min = new TSTimeSpan(TimeSpan.FromHours(0)),

                                        },
                                 },
                                 new SimpleClientEditorFieldDescription()
                                 {
                                    ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                    FieldName = "Header.IntervalSubTypeIdAttendance",
                                    FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                    TSValueTypeName = typeof(PRITANEX.Shared.Items.TSRef).FullName,
                                    ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
                                        {
                                            LabelTextId =           "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdAttendance",
                                            ToolTipTextId =         "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdAttendance_ToolTip",
                                            Label="Intervall för upparbetad närvaro",
                                            One2Many=true,
                                            Predicate=new PredicateCollection(new []{new Relation("Header.IntervalSubTypeIdAttendance","Id")}) ,
                                            ToolTip="Anger vilket intervall som används för upparbetad närvaro.",
                                            Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                        },
                                 },
                                 new SimpleClientEditorFieldDescription()
                                 {
                                    ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                    FieldName = "Header.IntervalSubTypeIdPlannedAttendance",
                                    FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                     TSValueTypeName = typeof(PRITANEX.Shared.Items.TSRef).FullName,
                                    ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
                                        {
                                            LabelTextId = "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                                            ToolTipTextId = "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip",

                                            Label="Intervall för planerad närvaro",
                                            One2Many=true,
                                            Predicate=new PredicateCollection(new []{new Relation("Header.IntervalSubTypeIdPlannedAttendance","Id")}) ,
                                            ToolTip="Anger vilket schemaintervall som används för planerad närvaro",
                                            Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                        },
                                 },
                                 new SimpleClientEditorFieldDescription()
                                 {
                                    ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                    FieldName = "Header.IntervalSubTypeIdPartTimeOvertime",

                                    FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                     TSValueTypeName = typeof(PRITANEX.Shared.Items.TSRef).FullName,
                                    ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
                                        {
                                            Label = "Schemaintervall för mertidsintervall",
                                            LabelTextId =       "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdPartTimeOvertime",
                                            ToolTipTextId =     "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdPartTimeOvertime_ToolTip",
                                            One2Many=true,
                                            Predicate=new PredicateCollection(new []{new Relation("Header.IntervalSubTypeIdPartTimeOvertime","Id")}) ,
                                            ToolTip="Anger vilket schemaintervall som används för planerad mertid.",
                                            Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                        },
                                 },
                                 new SimpleClientEditorFieldDescription()
                                 {
                                    ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                    FieldName = "Header.IntervalSubTypeIdPartTimeOvertimeResulting",
                                    FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                     TSValueTypeName = typeof(PRITANEX.Shared.Items.TSRef).FullName,
                                    ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
                                        {
                                            Label = "Schemaintervall för upparbetad mertid",
                                            LabelTextId =           "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdPartTimeOvertimeResulting",
                                            ToolTipTextId =         "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdPartTimeOvertimeResulting_ToolTip",
                                            One2Many=true,
                                            Hidden=true,
                                            Predicate=new PredicateCollection(new []{new Relation("Header.IntervalSubTypeIdPartTimeOvertimeResulting","Id")}) ,
                                            ToolTip="Anger vilket intervall som används för utfallen mertid",
                                            Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                        },
                                 },
                                 new SimpleClientEditorFieldDescription()
                                 {
                                    ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                    FieldName = "Header.IntervalSubTypeIdFullTime",
                                    FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                     TSValueTypeName = typeof(PRITANEX.Shared.Items.TSRef).FullName,
                                    ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
                                        {
                                            Label = "Schemaintervall som definierar heltidsmåttet",
                                            LabelTextId =           "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdFullTime",
                                            ToolTipTextId =         "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdFullTime_ToolTip",
                                            One2Many=true,
                                            Nullable=true,
                                            Predicate=new PredicateCollection(new []{new Relation("Header.IntervalSubTypeIdFullTime","Id")}) ,
                                            ToolTip="Anger vilket schemaintervall som innehåller all tid som hör till heltidsmåttet.",
                                            Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                        },
                                 },
                                 new SimpleClientEditorFieldDescription()
                                 {
                                    ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                    FieldName = "Header.IntervalSubTypeIdQualifyingPeriod",
                                    FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                     TSValueTypeName = typeof(PRITANEX.Shared.Items.TSRef).FullName,
                                    ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
                                        {
                                            Label = "Schemaintervall som inkluderas i arbetstidsmåttet.",
                                            LabelTextId =           "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdQualifyingPeriod",
                                            ToolTipTextId =         "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdQualifyingPeriod_ToolTip",
                                            One2Many=true,
                                            Nullable=true,
                                            Predicate=new PredicateCollection(new []{new Relation("Header.IntervalSubTypeIdQualifyingPeriod","Id")}) ,
                                            ToolTip="Anger arbetstidsmåttet.",
                                            Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                        },
                                 },
                                 new SimpleClientEditorFieldDescription()
                                 {
                                    ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                    FieldName = "Header.IntervalSubTypeIdStaggeredWorkingHours",
                                    FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                     TSValueTypeName = typeof(PRITANEX.Shared.Items.TSRef).FullName,
                                    ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
                                        {
                                            Label = "Schemaintervall för förskjuten arbetstid",
                                            LabelTextId =           "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdStaggeredWorkingHours",
                                            ToolTipTextId =         "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_IntervalSubTypeIdStaggeredWorkingHours_ToolTip",
                                            One2Many=true,
                                            Nullable=true,
                                            Predicate=new PredicateCollection(new []{new Relation("Header.IntervalSubTypeIdStaggeredWorkingHours","Id")}) ,
                                            ToolTip="Anger vilket schemaintervall som används för förskjuten arbetstid.",
                                            Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                        },
                                 },

                             new SimpleClientEditorFieldDescription()
                             {
                                ResourceTypeName = typeof(PartTimeOvertimeRelativeRuleConfiguration).FullName,
                                FieldName = "Header.emitOvertimeIntervalsIfReasonMatched",
                                TSValueTypeName = typeof(PRITANEX.Shared.Items.TSBool).FullName,
                                ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription()
                                    {
                                        LabelTextId =           "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_EmitOvertimeIntervalsIfReasonMatched",
                                        ToolTipTextId =         "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Header_EmitOvertimeIntervalsIfReasonMatched_ToolTip",
                                       Label = "Skapa endast mertidsintervall som är valda med orsakskod",
                                       ToolTip =  "",
                                       Default = new TSBool(false)
                                    },
                             },
                     }
                }

            };
            // An empty list, so this editor declares no detailed child editors.
            collectConfigurationEditor.DetailedChildEditors = new List<ReferenceValueDescription>();


            // The only action is a save, placed in the SaveCancel group and marked ActOnPreloaded.
            collectConfigurationEditor.ActionList = new List<ActionDescription>()
                {
                    new ActionDescription()
                    {
                       // Like the captions, the label comes as a literal plus a text id.
                       Label="Spara", 
                       LabelTextId =   "Text_Editor_PartTimeOvertimeRelativeRuleConfiguration_Save",  
                       ActOnPreloaded = true, 
                       Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.SaveCancel 
                    }
                };
            // Keep this as the last step, after all settings. sce is produced from
            // collectConfigurationEditor as configured above, and the caller receives sce, not
            // collectConfigurationEditor.
            sce = collectConfigurationEditor.CreateItemDescription();


            // The control then sets DefaultTextDomain on this returned object, so that setting is
            // not made here.
            return sce;
        }
    }
}
