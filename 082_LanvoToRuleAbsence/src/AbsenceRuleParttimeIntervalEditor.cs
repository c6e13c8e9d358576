/*
 * Builds the client editor description for ParttimeAbsence records. Each record links a schedule
 * interval type to a percentage of absence and, optionally, to a second schedule interval type
 * held in IntervalSubTypeIdAbsenceLeft. Create registers the four types involved, then fills a
 * SimpleClientEditor with a caption, a fixed item name, defaults, one field group and save, new
 * and delete actions, and returns the result of CreateItemDescription. The layout follows the
 * part-day interval rule editor, but the percent field and the second interval replace the
 * standard interval, account and reason fields.
 */
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.Absence
{
    /// <summary>
    /// Holds no instance state, so each Create call builds an independent description.
    /// </summary>
    public class AbsenceRuleParttimeIntervalEditor
    {
        /// <summary>
        /// Static and shared by every editor built here. The argument is ignored, so every
        /// part-time absence item gets the same fixed name, which is also the text of Caption and
        /// GroupName.
        /// </summary>
        private static ToItemName toItemName = (object r) =>
        {
            return new TSString("Schemaintervall med procentuell frånvaro");
        };

        /// <summary>
        /// uriEditor only becomes ComponentUri. The type registrations run on every call, before
        /// the description is built.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceRuleConfiguration) });    //Important! Otherwise xml.serialize will crasch
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceRuleConfigurationHeader) }); ;    //Important! Otherwise xml.serialize will crasch        
            // Besides the configuration, its header and ParttimeAbsence itself,
            // ContinuanceIntervals is registered here; neither of the other two editors in this
            // folder registers it.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(ContinuanceIntervals) }); ;    //Important! Otherwise xml.serialize will crasch
            RegistrateExtraTypes.Registrate(new Type[] { typeof(ParttimeAbsence) }); ;    //Important! Otherwise xml.serialize will crasch        
            

            SimpleClientEditor clientEditor = new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Schemaintervall med procentuell frånvaro",
                CaptionTextId = "Text_Editor_ParttimeAbsence_Caption",
                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription(),
                ItemName = toItemName,
                NewDefaultValues = (r) =>
                {
                    // If r is not a ParttimeAbsence, the as-cast gives null and the next line
                    // throws NullReferenceException.
                    ParttimeAbsence cur = r as ParttimeAbsence;
                    cur.dummyId = 0;
                    cur.IntervalSubTypeId = null;
                    // percent starts at 100, matching the Default on the percent field below, so a
                    // new record sits at the top of the allowed range until edited.
                    // IntervalSubTypeIdAbsenceLeft is not touched here and keeps whatever the
                    // instance already holds.
                    cur.percent = 100;
                    return cur;
                },
                ResourceTypeName = typeof(ParttimeAbsence).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
            {
                new SimpleClientEditorFieldGroup
                {
                    // A single expanded group holds all four fields.
                    GroupName = "Schemaintervall med procentuell frånvaro",
                    GroupNameTextId = "Text_Editor_ParttimeAbsence_GroupName",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>
                    {
                        new SimpleClientEditorFieldDescription
                        {
                            // dummyId is the hidden identity. IntervalSubTypeId must be chosen
                            // because it is not nullable, while IntervalSubTypeIdAbsenceLeft uses
                            // the same map and Uri but may stay empty. percent is a TSDecimal
                            // bounded by Min 0 and Max 100, so 50 lies inside the stated range and
                            // 120 lies outside it.
                            ResourceTypeName = typeof(ParttimeAbsence).FullName,
                            FieldName = "dummyId",
                            TSValueTypeName = typeof(TSInt32).FullName,
                            ValueDescription = new Int32ValueDescription
                            {
                                Hidden = true,
                                IsIdentity = true
                            }
                        },
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = typeof(ParttimeAbsence).FullName,
                            FieldName = "IntervalSubTypeId",
                            FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                            TSValueTypeName = typeof(TSRef).FullName,
                            ValueDescription = new ReferenceValueDescription
                            {
                                Label = "Schemaintervall",
                                Nullable = false,
                                One2Many = true,
                                Predicate = new PredicateCollection(new Relation[] { new Relation("IntervalSubTypeId", "Id") }),
                                ToolTip = "Intervall",
                                Uri = "LanvoTo.vendor.example/RubberBand/ScheduleIntervalType",
                                LabelTextId = "Text_Editor_ParttimeAbsence_IntervalSubTypeId",
                                ToolTipTextId = "Text_Editor_ParttimeAbsence_IntervalSubTypeId_ToolTip"
                            },
                        },
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = typeof(ParttimeAbsence).FullName,
                            FieldName = "percent",
                            TSValueTypeName = typeof(TSDecimal).FullName,
                            ValueDescription = new DecimalValueDescription
                            {
                                Label = "Procent frånvaro",
                                Default=new TSDecimal(100),
                                ToolTip = "Anger frånvaron i procent.",
                                Min=new TSDecimal(0), Max=new TSDecimal(100),
                                LabelTextId = "Text_Editor_ParttimeAbsence_Percent",
                                ToolTipTextId = "Text_Editor_ParttimeAbsence_Percent_ToolTip"
                            }
                        },
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = typeof(ParttimeAbsence).FullName,
                            FieldName = "IntervalSubTypeIdAbsenceLeft",
                            FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                            TSValueTypeName = typeof(TSRef).FullName,
                            ValueDescription = new ReferenceValueDescription
                            {
                                Label = "Schemaintervall för outnyttjad frånvaro",
                                Nullable = true,
                                One2Many = true,
                                Predicate = new PredicateCollection(new Relation[] { new Relation("IntervalSubTypeIdAbsenceLeft", "Id") }),
                                ToolTip = "Intervall",
                                Uri = "LanvoTo.vendor.example/RubberBand/ScheduleIntervalType",
                                LabelTextId = "Text_Editor_ParttimeAbsence_IntervalSubTypeIdAbsenceLeft",
                                ToolTipTextId = "Text_Editor_ParttimeAbsence_IntervalSubTypeIdAbsenceLeft_ToolTip"
                            },
                        },
                    }
                }
            },
                ActionList = new List<ActionDescription>
                {
                    new ActionDescription
                    {
                        // These are the same three action groups as in the other rule editors:
                        // save updates the database, new modifies before persisting and delete is
                        // deferred. All three act on the preloaded item.
                        Label = "Spara",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.UpdateDatabase,
                        LabelTextId = "Text_Editor_ParttimeAbsence_Save"
                    },
                    new ActionDescription
                    {
                        Label = "Ny procentuellfrånvaro",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.ModifyBeforePersist,
                        LabelTextId = "Text_Editor_ParttimeAbsence_New"
                    },
                    new ActionDescription
                    {
                        Label = "Ta bort",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.UpdateDatabaseDeferred,
                        LabelTextId = "Text_Editor_ParttimeAbsence_Delete"
                    }
                }
            };
            // The returned value is what CreateItemDescription builds from the literal above.
            SimpleClientEditor ce = clientEditor.CreateItemDescription();
            return ce;
        }
    }
}
