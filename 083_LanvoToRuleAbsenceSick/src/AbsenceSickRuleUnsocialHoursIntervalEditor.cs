/*
 * Builds the client editor description that links unsocial-hours intervals to sick absence. Create
 * registers the rule configuration types and then assembles a single group: a hidden identity
 * field and three references to schedule interval types, for the effective unsocial-hours
 * interval, the sick interval and the resulting interval. The editor also has save, new and delete
 * actions, each with a text id. A callback clears the identity and all three references on new
 * items, and the editor is turned into its item description before it is returned.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.Absence.Sick
{
    public class AbsenceSickRuleUnsocialHoursIntervalEditor
    {
        static ToItemName toItemName;
        static NewDefaultValues newDefaultValues;

        /// <summary>
        /// This editor has no static constructor and no enum field, so it needs no LocalizedEnum
        /// registration; each call builds a fresh description.
        /// </summary>
        public SimpleClientEditor Create(String uriEditor)
        {
            // Registers the same four types as the sick-period editor, so this editor works
            // whether or not that one has been created.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceSickRuleConfiguration), typeof(AbsenceSickRuleConfigurationHeader), typeof(AbsenceSickRuleInterval), typeof(AbsenceSickRuleUnsocialWorkingHoursInterval) });
            // As in the sick-period editor, ItemName ignores its argument and every item gets the
            // same fixed name.
            SimpleClientEditor editor = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Sjuk-Ob regler",
                CaptionTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = (r) => { return new TSString("Sjuk-ob"); },
                NewDefaultValues = (r) => 
                { 
                    // This expects r to be an AbsenceSickRuleUnsocialWorkingHoursInterval; for any
                    // other item the cast gives null and the following assignment throws.
                    AbsenceSickRuleUnsocialWorkingHoursInterval absIntv = r as AbsenceSickRuleUnsocialWorkingHoursInterval;
                    // The identity is left unset on the new item, matching the hidden dummyId
                    // field.
                    absIntv.dummyId=null;
                    // All three interval type references start empty, so a new link has no
                    // effective, sick or resulting interval type until the user selects them.
                    absIntv.IntervalSubTypeIdEffectiveUnsocialWorkingInterval = null;
                    absIntv.IntervalSubTypeIdResultingInteval = null;
                    absIntv.IntervalSubTypeIdSickInterval = null;
                    // The item is changed in place and handed back.
                    return absIntv; 
                },
                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleUnsocialWorkingHoursInterval",
                FieldGroupList=new List<SimpleClientEditorFieldGroup>(new SimpleClientEditorFieldGroup[]{
                    new SimpleClientEditorFieldGroup(){
                        // Only one field group exists here, unlike the two in the sick-period
                        // editor.
                        GroupName ="Period inställningar för sjukfrånvaro",
                        GroupNameTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_GroupName",
                        Collapsed=false,
                        FieldList=new List<SimpleClientEditorFieldDescription>(new SimpleClientEditorFieldDescription[]{
                            new SimpleClientEditorFieldDescription(){
                                // dummyId is a hidden identity; the three reference fields share
                                // ScheduleIntervalTypeMap and the same target address, and each
                                // predicate names its own field exactly as FieldName does, so a
                                // rename must change FieldName, the predicate and the property
                                // together.
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleUnsocialWorkingHoursInterval",
                                FieldName="dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription(){Hidden=true,IsIdentity=true}
                            },
                            new SimpleClientEditorFieldDescription(){
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleUnsocialWorkingHoursInterval",
                                FieldName="IntervalSubTypeIdEffectiveUnsocialWorkingInterval",
                                FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "OB intervall i det effektiva schemat",
                                    One2Many=true,
                                    Predicate = new PredicateCollection(new Relation[]{new Relation("IntervalSubTypeIdEffectiveUnsocialWorkingInterval","Id")}),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                    , LabelTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_IntervalSubTypeIdEffectiveUnsocialWorkingInterval"
                                    , ToolTipTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_IntervalSubTypeIdEffectiveUnsocialWorkingInterval_ToolTip"
                                }
                            },
                             new SimpleClientEditorFieldDescription(){
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleUnsocialWorkingHoursInterval",
                                FieldName="IntervalSubTypeIdSickInterval",
                                FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Sjukdomsintervall",
                                    One2Many=true,
                                    Predicate = new PredicateCollection(new Relation[]{new Relation("IntervalSubTypeIdSickInterval","Id")}),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                    , LabelTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_IntervalSubTypeIdSickInterval"
                                    , ToolTipTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_IntervalSubTypeIdSickInterval_ToolTip"
                                }
                            },
                              new SimpleClientEditorFieldDescription(){
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleUnsocialWorkingHoursInterval",
                                FieldName="IntervalSubTypeIdResultingInteval",
                                FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Sjuk-ob intervall",
                                    One2Many=true,
                                    Predicate = new PredicateCollection(new Relation[]{new Relation("IntervalSubTypeIdResultingInteval","Id")}),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                    , LabelTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_IntervalSubTypeIdResultingInteval"
                                    , ToolTipTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_IntervalSubTypeIdResultingInteval_ToolTip"
                                }
                            }

                        })
                    }
                }),
                ActionList = new List<ActionDescription>(new ActionDescription[]{
                    new ActionDescription(){Label = "Spara", ActOnPreloaded=true, Group= ActionDescription.ActionGroup.Save, LabelTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_Save"},
                    new ActionDescription(){Label = "Ny ob koppling", ActOnPreloaded=true, Group= ActionDescription.ActionGroup.New, LabelTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_New"},
                    new ActionDescription(){Label = "Ta bort", ActOnPreloaded=true, Group= ActionDescription.ActionGroup.Delete, LabelTextId = "Text_Editor_AbsenceSickRuleUnsocialWorkingHoursInterval_Delete"}

                })
            };

            // CreateItemDescription converts the configured editor, and that result is what
            // callers receive.
            SimpleClientEditor clientEditor = editor.CreateItemDescription();
            return clientEditor;
        }
    }
}
