/*
 * Builds the client editor description for OvertimeRuleIntervalSubtypeToExclude rows, each of
 * which holds one reference to a schedule interval type. Create first registers four overtime rule
 * types with RegistrateExtraTypes. It then fills a SimpleClientEditor with caption texts, a
 * default-value callback for new rows, one expanded field group, and save, new and delete actions.
 * It returns the result of CreateItemDescription. Nothing is cached: every call repeats the
 * registrations and builds a fresh description.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Overtime.Base;

namespace LanvoTo.Rule.Overtime
{
    public class OvertimeRuleExcludeListEditor
    {
        /// <summary>
        /// uriEditor is copied into ComponentUri and is the only input; everything else is fixed in
        /// code, and no state is kept between calls.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {

            // Each type is passed in its own one-element array, and these four calls run on every
            // Create call, before the editor object is built.
            RegistrateExtraTypes.Registrate(new Type[]{typeof(OvertimeRuleConfiguration)});
            RegistrateExtraTypes.Registrate(new Type[]{typeof(OvertimeRuleConfigurationHeader)});
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRuleInterval) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRuleIntervalSubtypeToExclude) });

            var editor = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Schemaintervall som exkluderas",
                CaptionTextId = "Text_Editor_ExcludedInterval_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = r => { return new TSString("Intervall som inte ger övertid"); },
                NewDefaultValues = r =>
                {
                    // The callback expects the item handed in to be an
                    // OvertimeRuleIntervalSubtypeToExclude. It resets dummyId to 0 and clears
                    // IntervalSubTypeId on that same instance, then returns it, so a new row
                    // starts with no interval chosen.
                    OvertimeRuleIntervalSubtypeToExclude obj = r as OvertimeRuleIntervalSubtypeToExclude;
                    obj.dummyId = 0;
                    obj.IntervalSubTypeId = null;
                    return obj;
                },
                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRuleIntervalSubtypeToExclude",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // The group holds two fields, the hidden identity dummyId and the
                        // reference IntervalSubTypeId; Collapsed = false shows it expanded.
                        GroupName = "Schemaintervall som ej ger övertid",
                        GroupNameTextId = "Text_Editor_ExcludedInterval_GroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // Each field repeats the editor's ResourceTypeName. The reference
                                // field's predicate relates IntervalSubTypeId to the Id of the
                                // chosen schedule interval type, and Nullable = false means a row
                                // needs that choice.
                                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRuleIntervalSubtypeToExclude",
                                FieldName = "dummyId", TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", ValueDescription = new Int32ValueDescription() {Hidden = true, IsIdentity = true}
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRuleIntervalSubtypeToExclude",
                                FieldName = "IntervalSubTypeId",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription() 
                                {
                                    Label = "Exkluderat intervall", LabelTextId = "Text_Editor_ExcludedInterval_IntervalSchedule",
                                    Nullable = false,
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("IntervalSubTypeId", "Id") }),
                                    ToolTip = "Intervall", ToolTipTextId = "Text_Editor_ExcludedInterval_ToolTipIntervalSchedule",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                }
                            }
                        }
                    }
                },
                ActionList = new List<ActionDescription>()
                {
                    new ActionDescription(){Label="Spara", LabelTextId = "Text_Editor_ExcludedInterval_Save", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Save },
                    new ActionDescription(){Label="Nytt exkluderat schemaintervall", LabelTextId = "Text_Editor_ExcludedInterval_New", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.New },
                    new ActionDescription(){Label="Ta bort", LabelTextId = "Text_Editor_ExcludedInterval_Delete", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Delete },
                }
            };
            // The configured editor is not returned itself; the caller receives what
            // CreateItemDescription builds from it.
            return editor.CreateItemDescription();
        }
    }
}
