/*
 * Builds the client editor description for OvertimeRuleInterval rows, each pairing a date rule
 * with a reference to a planned attendance schedule interval type. Create registers three overtime
 * rule types and sets up a SimpleClientEditor with captions, a default-value callback, one
 * expanded group of three fields, and save, new and delete actions. It then returns what
 * CreateItemDescription produces. Unlike the exclude-list editor, it registers no
 * subtype-to-exclude type and sets no Nullable flag on its reference field. Each call rebuilds
 * everything from scratch.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Overtime.Base;

namespace LanvoTo.Rule.Overtime
{
    /// <summary>
    /// Holds no fields; all configuration lives inside Create.
    /// </summary>
    public class OvertimeRuleIntervalEditor
    {
        /// <summary>
        /// uriEditor is copied into ComponentUri and is the only input; captions, fields and
        /// actions are fixed in code.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // The three registrations run before the editor is built and are repeated on every
            // call.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRuleConfigurationHeader) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRuleInterval) });

            var editor = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Övertidsintervall",
                CaptionTextId = "Text_Editor_Interval_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = r => { return new TSString("Övertidsintervall"); },
                NewDefaultValues = r =>
                {
                    // The callback expects an OvertimeRuleInterval; it sets condition and
                    // IntervalSubTypeIdPlannedAttendance to null on that same instance and returns
                    // it. Unlike the other editors, it leaves dummyId as it comes in.
                    OvertimeRuleInterval obj = r as OvertimeRuleInterval;
                    obj.condition = null;
                    obj.IntervalSubTypeIdPlannedAttendance = null;
                    return obj;
                },
                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRuleInterval",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // Three fields follow: the hidden identity dummyId, condition as a date
                        // set that can refer to named periods through NamedPeriodMap, and
                        // IntervalSubTypeIdPlannedAttendance as a reference through
                        // ScheduleIntervalTypeMap.
                        GroupName = "Villkor för övertidsintervall",
                        GroupNameTextId = "Text_Editor_Interval_GroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // The field entries repeat the editor's ResourceTypeName. The
                                // reference field's predicate relates
                                // IntervalSubTypeIdPlannedAttendance to the Id of the chosen
                                // interval type, with One2Many set as in the other editors.
                                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRuleInterval",
                                FieldName = "dummyId", TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", ValueDescription = new Int32ValueDescription() {Hidden = true, IsIdentity = true}
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRuleInterval",
                                FieldName = "condition",
                                FieldName_ReferenceMap = ReferenceMapCollection.NamedPeriodMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSDateSet",
                                ValueDescription = new DateSetValueDescription() 
                                {
                                    Label="Datumregel", LabelTextId = "Text_Editor_Interval_Condition",
                                    ToolTip = "Ange för vilka datum som intervalltypen gäller.", ToolTipTextId = "Text_Editor_Interval_ToolTipCondition",
                                    NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRuleInterval",
                                FieldName = "IntervalSubTypeIdPlannedAttendance",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription() 
                                {
                                    Label = "Intervall", LabelTextId = "Text_Editor_Interval_IntervalSchedule",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("IntervalSubTypeIdPlannedAttendance", "Id") }),
                                    ToolTip = "Intervall", ToolTipTextId = "Text_Editor_Interval_ToolTipIntervalSchedule",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                }
                            }
                        }
                    }
                },
                ActionList = new List<ActionDescription>()
                {
                    new ActionDescription(){Label="Spara", LabelTextId = "Text_Editor_Interval_Save", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Save },
                    new ActionDescription(){Label="Nytt villkor",LabelTextId = "Text_Editor_Interval_New", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.New },
                    new ActionDescription(){Label="Ta bort", LabelTextId = "Text_Editor_Interval_Delete", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Delete },
                }
            };
            // Returns the description built by CreateItemDescription, not the editor object
            // itself.
            return editor.CreateItemDescription();
        }
    }
}
