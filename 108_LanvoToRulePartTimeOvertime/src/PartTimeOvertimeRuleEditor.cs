/*
 * Builds the editor description for a part-time overtime rule configuration. It registers the
 * configuration types, supplies a default-value factory for new items, defines one field group and
 * adds a single save action. Create is the only entry point: it registers both configuration
 * types, fills in a SimpleClientEditor and returns the result of its CreateItemDescription. Field
 * names are dotted paths such as "Header.Description", so they depend on
 * PartTimeOvertimeRuleConfiguration exposing a Header of type
 * PartTimeOvertimeRuleConfigurationHeader. Nothing is kept between calls, and each call builds a
 * new editor.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Localization;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.PartTimeOvertime
{
    /// <summary>
    /// The class has no fields, so calls to Create share no state. Each call returns its own editor
    /// description.
    /// </summary>
    public class PartTimeOvertimeRuleEditor
    {
        /// <summary>
        /// uriEditor becomes the editor's ComponentUri. Each visible text appears both as a literal
        /// and as a TextId, so a literal and its TextId should be changed together.
        /// </summary>
        public SimpleClientEditor Create(String uriEditor)
        {
            // Both registrations run before the editor is built, so both types are registered
            // before the editor's ResourceTypeName and field paths refer to them. The
            // registrations are repeated on every call.
            RegistrateExtraTypes.Registrate(new[] { typeof(PartTimeOvertimeRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new[] { typeof(PartTimeOvertimeRuleConfigurationHeader) });
            // ResourceTypeName is the full name of the configuration type. Every field description
            // below uses the same value, which ties all fields to the resource being edited.
            SimpleClientEditor editor = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Mertidsregel",
                CaptionTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = new ToItemName((r) =>
                {
                    // The name ignores its argument, so every configuration item shows this same
                    // fixed text rather than its own description.
                    return new TSString("Regelinställning");
                }),
                NewDefaultValues = (r) =>
                {
                    // Only a null argument is handled, and it produces a brand-new configuration.
                    if (r == null)
                    {
                        // dummyId is set to 1 because the hidden identity field below binds to it.
                        // Description starts as a placeholder and
                        // IntervalSubTypeIdPlannedAttendance is set to null. The other three
                        // interval references keep whatever defaults the header type gives them.
                        PartTimeOvertimeRuleConfiguration configuration = new PartTimeOvertimeRuleConfiguration()
                        {
                            dummyId = 1,
                            Header = new PartTimeOvertimeRuleConfigurationHeader()
                            {
                                Description = "<Beskrivning>",
                                IntervalSubTypeIdPlannedAttendance = null,
                            }
                        };
                        // The configuration is returned without being saved. Saving is left to the
                        // Save action defined below.
                        return configuration;
                    }
                    // Any non-null argument throws NotSupportedException, so defaults can never be
                    // derived from an existing item.
                    throw new NotSupportedException();
                },
                ResourceTypeName = typeof(PartTimeOvertimeRuleConfiguration).FullName,
            };

            // The single group holds six fields: a hidden identity, a free-text description and
            // four references to schedule interval types. The four references share one pattern.
            // Each uses the schedule interval type map, has a Relation predicate that matches its
            // header field to the target's Id, sets One2Many and points at the same
            // ScheduleIntervalType URI. Of these four, only the full-time reference sets Nullable
            // = true.
            editor.FieldGroupList = new List<SimpleClientEditorFieldGroup>()
            {new SimpleClientEditorFieldGroup()
                {
                    // Collapsed = false means the group is shown expanded, so every field is
                    // visible when the editor opens.
                    GroupName = "Intervall som styr mertiden",
                    GroupNameTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_GroupName",
                    ToolTip = "Kontraktstyper",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>()                    {
                        new SimpleClientEditorFieldDescription()
                        {
                            // dummyId is hidden and marked as the identity, so it keys the item
                            // without being shown or edited. The description field that follows
                            // allows 0 to 1024 characters and is nullable, so an empty or missing
                            // description is accepted.
                            ResourceTypeName = typeof(PartTimeOvertimeRuleConfiguration).FullName,
                            FieldName = "dummyId",
                            ValueDescription = new Int32ValueDescription()
                            {
                                Hidden = true,
                                IsIdentity = true,
                            },
                            TSValueTypeName = typeof (TSInt32).FullName,
                        },

                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = typeof(PartTimeOvertimeRuleConfiguration).FullName,
                            FieldName = "Header.Description",
                            ValueDescription = new StringValueDescription()
                            {
                                Label = "Beskrivning",
                                MaxLen = 1024,
                                MinLen = 0,
                                Nullable = true,
                                ToolTip = "Skriv en text som ger bra stöd för minnet!",
            
                                LabelTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Header_Description",
                                ToolTipTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Header_Description_ToolTip",
                            },
                            TSValueTypeName = typeof (TSString).FullName,
                        },


                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = typeof(PartTimeOvertimeRuleConfiguration).FullName,
                            FieldName = "Header.IntervalSubTypeIdAttendance",
                            FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                            ValueDescription = new ReferenceValueDescription()
                            {
                                Label = "Intervall för upparbetad närvaro",
                                One2Many = true,
                                Predicate = new PredicateCollection(new[]
                                {
                                    new Relation("Header.IntervalSubTypeIdAttendance", "Id"),
                                }),
                                ToolTip = "Anger vilket intervall som används för upparbetad närvaro.",
                                Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                LabelTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Header_IntervalSubTypeIdAttendance",
                                ToolTipTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Header_IntervalSubTypeIdAttendance_ToolTip",
                            },
                            TSValueTypeName = typeof (TSRef).FullName,
                        },

                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = typeof(PartTimeOvertimeRuleConfiguration).FullName,
                            FieldName = "Header.IntervalSubTypeIdPlannedAttendance",
                            FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                            ValueDescription = new ReferenceValueDescription()
                            {
                                Label = "Intervall för planerad närvaro",
                                One2Many = true,
                                Predicate = new PredicateCollection(new[]
                                {
                                    new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id"),
                                }),
                                ToolTip = "Anger vilket schemaintervall som används för planerad närvaro",
                                Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                LabelTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                                ToolTipTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip",
                            },
                            TSValueTypeName = typeof (TSRef).FullName,
                        },

                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = typeof(PartTimeOvertimeRuleConfiguration).FullName,
                            FieldName = "Header.IntervalSubTypeIdPartTimeOvertime",
                            FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                            ValueDescription = new ReferenceValueDescription()
                            {
                                Label = "Schemaintervall för mertidsintervall",
                                One2Many = true,
                                Predicate = new PredicateCollection(new[]
                                {
                                    new Relation("Header.IntervalSubTypeIdPartTimeOvertime", "Id"),
                                }),
                                ToolTip = "Anger vilket schemaintervall som används för planerad mertid.",
                                Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                LabelTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Header_IntervalSubTypeIdPartTimeOvertime",
                                ToolTipTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Header_IntervalSubTypeIdPartTimeOvertime_ToolTip",
                            },
                            TSValueTypeName = typeof (TSRef).FullName,
                        },

                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = typeof(PartTimeOvertimeRuleConfiguration).FullName,
                            FieldName = "Header.IntervalSubTypeIdFullTime",
                            FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                            ValueDescription = new ReferenceValueDescription()
                            {
                                Label = "Schemaintervall som definierar heltidsmåttet",
                                Nullable = true,
                                One2Many = true,
                                Predicate = new PredicateCollection(new[]
                                {
                                    new Relation("Header.IntervalSubTypeIdFullTime", "Id"),
                                }),
                                ToolTip = "Anger vilket schemaintervall som innehåller all tid som hör till heltidsmåttet.",
                                Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                LabelTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Header_IntervalSubTypeIdFullTime",
                                ToolTipTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Header_IntervalSubTypeIdFullTime_ToolTip",
                            },
                            TSValueTypeName = typeof (TSRef).FullName,
                        },
                
                    },
                },
            };
            // An empty list means no child editors are opened for detail records.
            editor.DetailedChildEditors = new List<ReferenceValueDescription>();
            // Save is the only action. It sets ActOnPreloaded and sits in the Edit action group.
            editor.ActionList = new List<ActionDescription>()
            {
                new ActionDescription()
                {
                    // Label holds the literal button text, and LabelTextId is its localization
                    // key.
                    Label = "Spara",
                    LabelTextId = "Text_Editor_PartTimeOvertimeRuleConfiguration_Save",
                    ActOnPreloaded = true,
                    Group = ActionDescription.ActionGroup.Edit,
                }
            };
            // This call comes after FieldGroupList, DetailedChildEditors and ActionList have been
            // assigned, so all three are in place when CreateItemDescription runs.
            var itemDescription = editor.CreateItemDescription();
            // The value from CreateItemDescription, not the editor object itself, is what callers
            // receive.
            return itemDescription;
        }
    }
}
