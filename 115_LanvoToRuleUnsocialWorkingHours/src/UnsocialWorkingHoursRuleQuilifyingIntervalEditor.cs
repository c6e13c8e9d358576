/*
 * Builds the client editor description for one qualifying interval of the unsocial working hours
 * configuration. Create first registers the configuration, header and interval types. It then
 * declares a hidden identity field, a required reference to a schedule interval type, and Save,
 * New and Delete actions, and returns the result of CreateItemDescription. Two static delegates,
 * shared by every description built, give each item its display name and reset a handed item.
 */
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
namespace LanvoTo.Rule.UnsocialWorkingHours
{
    /// <summary>
    /// Describes the OB-rule qualifying interval editor on the client: the child editor of the
    /// configuration's QuilifyingIntervals list.
    /// </summary>
    public class UnsocialWorkingHoursRuleQuilifyingIntervalEditor
    {
        /// <summary>
        /// Ignores its item: every interval gets the same fixed display name.
        /// </summary>
        private static readonly ToItemName toItemName =
            (r) =>
            {
                return new TSString("Kvalificerande intervall");
            };

        /// <summary>
        /// Resets the item it is handed: no id and no interval type.
        /// </summary>
        private static readonly NewDefaultValues newDefault =
            (r) =>
            {
                // Works on the very object passed in and returns it, so fields other than the two
                // cleared here keep the source item's values.
                QualifyingInterval retval = r as QualifyingInterval;

                // With the identity set to 0 and the interval type cleared, a new interval starts
                // with no type chosen, even though that field is marked not nullable below.
                retval.dummyId = 0;
                retval.IntervalSubTypeId = null;

                return retval;
            };

        /// <summary>
        /// Builds the qualifying interval editor description under uriEditor.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // The configuration, header and interval types are registered before the description
            // is built, and Create does this on every call.
            RegistrateExtraTypes.Registrate(typeof(UnsocialWorkingHoursRuleConfiguration));
            RegistrateExtraTypes.Registrate(typeof(UnsocialWorkingHoursRuleConfigurationHeader));
            RegistrateExtraTypes.Registrate(typeof(QualifyingInterval));

            // ResourceTypeName is given as a string here, not through typeof, so it has to be
            // changed by hand if QualifyingInterval is renamed or moved.
            var retval = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Kvalificerande intervall",
                CaptionTextId = "Text_Editor_UnsocialWorkingHoursRuleQualifyingInterval_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = toItemName,
                NewDefaultValues = newDefault,
                ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.QualifyingInterval",

                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // The group's second field links IntervalSubTypeId to the Id of a schedule
                        // interval type through its predicate, mapped by ScheduleIntervalTypeMap.
                        // Each visible text has a TextId key next to its Swedish default.
                        GroupName = "Kvalificerande intervall för obekväm arbetstid",
                        GroupNameTextId = "Text_Editor_UnsocialWorkingHoursRuleQualifyingInterval_GroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // Hidden identity field; newDefault sets it to 0 for a new item.
                                ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.QualifyingInterval",
                                FieldName = "dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription()
                                {
                                    Hidden = true,
                                    IsIdentity = true,
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.QualifyingInterval",
                                FieldName = "IntervalSubTypeId",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Intervall",
                                    One2Many = true,
                                    Nullable = false,
                                    Predicate = new PredicateCollection(new Relation("IntervalSubTypeId", "Id")),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleQualifyingInterval_IntervalSubTypeId",
                                    ToolTipTextId = "Text_Editor_UnsocialWorkingHoursRuleQualifyingInterval_IntervalSubTypeId_ToolTip",
                                }
                            },
                        }
                    },
                },

                ActionList = new List<ActionDescription>()
                {
                    new ActionDescription()
                    {
                        // All three actions work on the item already loaded; Save is grouped as
                        // ActionEdit, and the others as ActionNew and ActionDelete.
                        Label = "Spara",
                        LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleQualifyingInterval_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.ActionEdit
                    },
                    new ActionDescription()
                    {
                        Label = "Nytt intervall",
                        LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleQualifyingInterval_New",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.ActionNew
                    },
                    new ActionDescription()
                    {
                        Label = "Ta bort",
                        LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleQualifyingInterval_Delete",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.ActionDelete
                    },
                }
            };

            // Returns what CreateItemDescription builds from the assembled editor.
            return retval.CreateItemDescription();
        }
    }
}
