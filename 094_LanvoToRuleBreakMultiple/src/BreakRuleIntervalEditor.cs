/*
 * Builds the description of a client editor for a break-rule interval resource. Create first
 * registers three rule types. It then fills one SimpleClientEditor with one field group of three
 * fields and with three actions, and returns what CreateItemDescription makes of it. Two static
 * delegates hold the callbacks the editor is given: cl names every item with the same fixed
 * string, and cn clears a new item's date condition and interval reference.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Break.Multiple
{
    /// <summary>
    /// Holds no instance state; the only shared state is the two static delegates, which every
    /// Create call hands to its editor.
    /// </summary>
    public class BreakRuleIntervalEditor
    {
        /// <summary>
        /// uriEditor becomes ComponentUri and is the only input; everything else is fixed, so two
        /// calls with the same URI describe identical editors.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Registers the configuration, header and interval types, one call each with a
            // one-element array, before the description naming the interval type is built.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BreakMultipleRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BreakMultipleRuleConfigurationHeader) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BreakMultipleRuleInterval) });
            // ResourceTypeName here and on each field is a string, not a type, so it must be kept
            // equal to the full name of BreakMultipleRuleInterval by hand if that class is renamed
            // or moved.
            SimpleClientEditor se = new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Rastintervall",
                CaptionTextId = "Text_Editor_BreakMultipleRuleInterval_Caption",
                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription(),
                ItemName = cl,
                NewDefaultValues = cn,
                ResourceTypeName = "LanvoTo.Rule.Break.Multiple.BreakMultipleRuleInterval",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // The group starts expanded. Its fields are a hidden identity, a date-set
                        // condition backed by named periods, and a one-to-many reference to
                        // schedule interval types.
                        GroupName="Villkor för rastintervall",
                        GroupNameTextId="Text_Editor_BreakMultipleRuleInterval_GroupName",
                        Collapsed=false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // dummyId is hidden and marked as identity, so it keys the item
                                // without being shown, and the user never edits it.
                                ResourceTypeName="LanvoTo.Rule.Break.Multiple.BreakMultipleRuleInterval",
                                FieldName="dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription()
                                {
                                    Hidden = true,
                                    IsIdentity = true,
                                },
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName="LanvoTo.Rule.Break.Multiple.BreakMultipleRuleInterval",
                                FieldName="condition",
                                FieldName_ReferenceMap = ReferenceMapCollection.NamedPeriodMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSDateSet",
                                ValueDescription = new PRITANEX.Shared.Items.DateSetValueDescription
                                {
                                    Label="Datumregel",
                                    ToolTip = "Ange för vilka datum som intervalltypen gäller.",
                                    NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod",
                                    LabelTextId = "Text_Editor_BreakMultipleRuleInterval_Condition",
                                    ToolTipTextId = "Text_Editor_BreakMultipleRuleInterval_Condition_ToolTip",
                                },
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName="LanvoTo.Rule.Break.Multiple.BreakMultipleRuleInterval",
                                FieldName="IntervalSubTypeIdPlannedAttendance",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription
                                {
                                    Label="Intervall",
                                    One2Many = true,
                                    Predicate = new PRITANEX.Shared.Items.PredicateCollection(new PRITANEX.Shared.Items.Relation[]
                                        {
                                            new PRITANEX.Shared.Items.Relation("IntervalSubTypeIdPlannedAttendance", "Id"),
                                        }),
                                    ToolTip="Intervall",
                                    Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_BreakMultipleRuleInterval_IntervalSubTypeIdPlannedAttendance",
                                    ToolTipTextId = "Text_Editor_BreakMultipleRuleInterval_IntervalSubTypeIdPlannedAttendance_ToolTip",
                                },
                            },
                        },
                    },
                },
                ActionList = new List<PRITANEX.Shared.Items.ActionDescription>
                {
                    new PRITANEX.Shared.Items.ActionDescription
                    {
                        // All three actions set ActOnPreloaded, and each maps to one ActionGroup:
                        // Save, Create or Delete. Label is the default text and LabelTextId its
                        // lookup key.
                        Label="Spara",
                        LabelTextId = "Text_Editor_BreakMultipleRuleInterval_Save",
                        ActOnPreloaded = true,
                        Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Save,
                    },
                    new PRITANEX.Shared.Items.ActionDescription
                    {
                        Label="Nytt villkor",
                        LabelTextId = "Text_Editor_BreakMultipleRuleInterval_New",
                        ActOnPreloaded = true,
                        Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Create,
                    },
                    new PRITANEX.Shared.Items.ActionDescription
                    {
                        Label="Ta bort",
                        LabelTextId = "Text_Editor_BreakMultipleRuleInterval_Delete",
                        ActOnPreloaded = true,
                        Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Delete,
                    }
                },
            };
            // The caller gets the result of CreateItemDescription, not the editor object se
            // itself.
            return se.CreateItemDescription();
        }

        /// <summary>
        /// Ignores its argument: every item gets the same fixed name string.
        /// </summary>
        static ToItemName cl =
            r => new PRITANEX.Shared.Items.TSString("rastintervall");

        /// <summary>
        /// Used as the editor's NewDefaultValues; it changes the given object in place and returns
        /// that same object.
        /// </summary>
        static NewDefaultValues cn =
            r =>
            {
                // r must be a BreakMultipleRuleInterval. For any other type, or null, the as cast
                // yields null and the next line throws NullReferenceException.
                var rt = r as BreakMultipleRuleInterval;
                // Clears the two user-editable values, condition and
                // IntervalSubTypeIdPlannedAttendance, so a new item starts with no date rule and
                // no interval selected.
                rt.condition = null;
                rt.IntervalSubTypeIdPlannedAttendance = null;
                return rt;
            };
    }
}
