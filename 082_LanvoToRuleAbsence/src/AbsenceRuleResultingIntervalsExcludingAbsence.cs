/*
 * Builds the client editor description for ResultingIntervalsExcludingAbsence records, each of
 * which names one schedule interval type. Create registers the types to be serialized and sets up
 * a SimpleClientEditor with a fixed item name and defaults for new items. The editor has one
 * group, holding a hidden identity and the required interval reference, plus save, new and delete
 * actions, and Create returns the result of CreateItemDescription. It is the smallest of the
 * absence editors here and has no value fields besides the interval.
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
    /// Stateless apart from the shared static item-name delegate.
    /// </summary>
    public class AbsenceRuleResultingIntervalsExcludingAbsence
    {
        /// <summary>
        /// Ignores its argument and returns one fixed name for every item.
        /// </summary>
        private static ToItemName toItemName = (object r) =>
        {
            return new TSString("Resulterande schemaintervall som exkluderar frånvarointervall");
        };

        /// <summary>
        /// Builds a new description on each call; uriEditor is used only as ComponentUri.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Four types are registered before the editor is built, as in the other absence
            // editors: the configuration, its header, this editor's record type and
            // ParttimeAbsence.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceRuleConfigurationHeader) }); ;
            RegistrateExtraTypes.Registrate(new Type[] { typeof(ResultingIntervalsExcludingAbsence) }); ;
            RegistrateExtraTypes.Registrate(new Type[] { typeof(ParttimeAbsence) }); ;   

            SimpleClientEditor clientEditor = new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Resulterande schemaintervall som exkluderar frånvarointervall",
                CaptionTextId= "Text_Editor_ResultingIntervalsExcludingAbsence_Caption",
                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription(),
                ItemName = toItemName,
                NewDefaultValues = (r) =>
                {
                    // When r is another type, the as-cast gives null and the next line throws
                    // NullReferenceException. Only dummyId and IntervalSubTypeId are reset, and
                    // the interval starts empty although its field is declared non-nullable, so
                    // the user has to pick one.
                    ResultingIntervalsExcludingAbsence cur = r as ResultingIntervalsExcludingAbsence;
                    cur.dummyId = 0;
                    cur.IntervalSubTypeId = null;
                    return cur;
                },
                ResourceTypeName = typeof(ResultingIntervalsExcludingAbsence).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
            {
                new SimpleClientEditorFieldGroup
                {
                    // A single expanded group with an empty tooltip holds both fields.
                    GroupName = "Resulterande schemaintervall som exckluderar frånvarointervall",
                    GroupNameTextId = "Text_Editor_ResultingIntervalsExcludingAbsence_GroupName",
                    ToolTip = "",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>
                    {
                        new SimpleClientEditorFieldDescription
                        {
                            // dummyId is hidden and serves as the identity. IntervalSubTypeId
                            // links to the schedule interval type list through the relation
                            // IntervalSubTypeId to Id, and its text ids end in Header rather than
                            // in the field name.
                            ResourceTypeName = typeof(ResultingIntervalsExcludingAbsence).FullName,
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
                            ResourceTypeName = typeof(ResultingIntervalsExcludingAbsence).FullName,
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
                                LabelTextId = "Text_Editor_ResultingIntervalsExcludingAbsence_Header",
                                ToolTipTextId = "Text_Editor_ResultingIntervalsExcludingAbsence_Header_ToolTip"
                            },
                        },
                    }
                }
            },
            ActionList = new List<ActionDescription>
            {
                    new ActionDescription
                    {
                        // Save, new and delete fall in the UpdateDatabase, ModifyBeforePersist and
                        // UpdateDatabaseDeferred groups, and all act on the preloaded item.
                        Label = "Spara",
                        LabelTextId= "Text_Editor_ResultingIntervalsExcludingAbsence_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.UpdateDatabase
                    },
                    new ActionDescription
                    {
                        Label = "Nytt resulterande schemaintervall som exkluderar frånvarointervall",
                        LabelTextId="Text_Editor_ResultingIntervalsExcludingAbsence_New",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.ModifyBeforePersist
                    },
                    new ActionDescription
                    {
                        Label = "Ta bort",
                        LabelTextId="Text_Editor_ResultingIntervalsExcludingAbsence_Delete",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.UpdateDatabaseDeferred
                    }
                }
            };
            // The caller receives what CreateItemDescription builds from this configuration.
            SimpleClientEditor ce = clientEditor.CreateItemDescription();
            return ce;
        }

        /// <summary>
        /// Parameterless constructor with an empty body, equivalent to the default one.
        /// </summary>
        public AbsenceRuleResultingIntervalsExcludingAbsence()
        {
        }
    }
}
