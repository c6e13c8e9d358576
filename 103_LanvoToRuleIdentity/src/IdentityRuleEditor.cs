/*
 * Describes the configuration form for the attendance rule: one identity field, a description and
 * four references to schedule interval types, plus a save action. Create registers the
 * configuration types, supplies defaults for a new item, and converts the whole description with
 * CreateItemDescription. Field names are dotted paths into IdentityRuleConfiguration. The
 * reference fields use the same schedule interval type map that the rule's constructor uses to
 * resolve its ids.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Identity
{

    /// <summary>
    /// Holds no state; all work is done in Create.
    /// </summary>
    public class IdentityRuleEditor
    {
        /// <summary>
        /// Builds a fresh description on each call. The uriEditor argument becomes the component
        /// URI; IdentityRuleControl passes its editor URI plus /Configuration.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Both the root type and the nested header type are registered, and this happens again
            // on every call to Create.
            RegistrateExtraTypes.Registrate(typeof(IdentityRuleConfiguration));
            RegistrateExtraTypes.Registrate(typeof(IdentityRuleConfigurationHeader));

            // Caption, labels and tooltips each pair a literal text with a TextId, and
            // IdentityRuleControl sets DefaultTextDomain on the returned editor to the resource
            // base name. ItemName gives the same text for every item. The description accepts 0 to
            // 1024 characters and may be null. The four reference fields share one pattern: a
            // TSRef value stored through ScheduleIntervalTypeMap, a predicate relating the field
            // to the referenced item's Id, and the ScheduleIntervalType list URI. Only their
            // labels and text ids differ.
            return new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Regelinställningar",
                CaptionTextId = "Text_Editor_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = item => new TSString("Regelinställning"),

                NewDefaultValues = delegate(object obj)
                {
                    // A new item (null input) gets dummyId 1, a placeholder description and no
                    // interval ids. The other three ids stay null because an unset int? is null.
                    // Any non-null input falls through to the throw below.
                    if (obj == null)
                        return new IdentityRuleConfiguration()
                        {
                            dummyId = 1,
                            Header = new IdentityRuleConfigurationHeader()
                            {
                                Description = "<Beskrivning>",
                                DescriptionTextId = "Text_Editor_New_Description",
                                IntervalSubTypeIdPlannedAttendance = null,
                            }
                        };

                    // Thrown for every non-null obj, so this delegate only produces defaults for a
                    // fresh item.
                    throw new NotImplementedException();
                },
                ResourceTypeName = typeof(IdentityRuleConfiguration).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // All six fields sit in one group, shown expanded.
                        GroupName = "Inställningar närvaroregel",
                        GroupNameTextId = "Text_Editor_GroupName",
                        ToolTip = "Kontraktstyper",
                        ToolTipTextId = "Text_Editor_ToolTipGroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // Each FieldName must match a public field path in
                                // IdentityRuleConfiguration exactly, e.g. Header.Description.
                                // Renaming a field there without changing the matching string here
                                // leaves the two out of step. dummyId is a hidden Int32 marked as
                                // the identity field, so it does not show in the form.
                                ResourceTypeName = typeof(IdentityRuleConfiguration).FullName,
                                FieldName = "dummyId",
                                TSValueTypeName = typeof(TSInt32).FullName,
                                ValueDescription = new Int32ValueDescription()
                                {
                                    Hidden = true,
                                    IsIdentity = true,
                                },
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(IdentityRuleConfiguration).FullName,
                                FieldName = "Header.Description",
                                TSValueTypeName = typeof(TSString).FullName,
                                ValueDescription = new StringValueDescription()
                                {
                                    Label = "Beskrivning",
                                    LabelTextId = "Text_Editor_Description",
                                    MaxLen = 1024,
                                    MinLen = 0,
                                    Nullable = true,
                                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                    ToolTipTextId = "Text_Editor_ToolTipDescription",
                                },
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(IdentityRuleConfiguration).FullName,
                                FieldName = "Header.IntervalSubTypeIdPlannedAttendance",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).FullName,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Planerad närvaro",
                                    LabelTextId = "Text_Editor_PlannedAttendance",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(
                                        new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id")
                                        ),
                                    ToolTip = "Intervall",
                                    ToolTipTextId = "Text_Editor_ToolTipPlannedAttendance",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                },
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(IdentityRuleConfiguration).FullName,
                                FieldName = "Header.IntervalSubTypeIdAttendance",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).FullName,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Total närvaro",
                                    LabelTextId = "Text_Editor_Attendance",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(
                                        new Relation("Header.IntervalSubTypeIdAttendance", "Id")
                                        ),
                                    ToolTip = "Intervall",
                                    ToolTipTextId = "Text_Editor_ToolTipAttendance",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                },
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(IdentityRuleConfiguration).FullName,
                                FieldName = "Header.IntervalSubTypeIdAttendanceAccordingToPlan",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).FullName,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Närvaro enligt plan",
                                    LabelTextId = "Text_Editor_AttendanceAccordingToPlan",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(
                                        new Relation("Header.IntervalSubTypeIdAttendanceAccordingToPlan", "Id")
                                        ),
                                    ToolTip = "Intervall",
                                    ToolTipTextId = "Text_Editor_ToolTipAttendanceAccrodingToPlan",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                },
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(IdentityRuleConfiguration).FullName,
                                FieldName = "Header.IntervalSubTypeIdBreak",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).FullName,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Rast",
                                    LabelTextId = "Text_Editor_Break",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(
                                        new Relation("Header.IntervalSubTypeIdBreak", "Id")
                                        ),
                                    ToolTip = "Intervall",
                                    ToolTipTextId = "Text_Editor_ToolTipBreak",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                },
                            },
                        }
                    },
                },
                ActionList = new List<ActionDescription>
                {
                    new ActionDescription(){
                        // The only action saves the form as an update or insert, acting on the
                        // preloaded item.
                        Label = "Spara",
                        LabelTextId = "Text_Editor_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.UpdateOrInsert
                }
                }
            }.CreateItemDescription();
        }
    };

}
