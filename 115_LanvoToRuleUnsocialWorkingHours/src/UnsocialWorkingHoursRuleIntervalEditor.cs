/*
 * Builds the client editor description for one unsocial working hours interval; its
 * ResourceTypeName matches UnsocialWorkingHoursRuleInterval, so the result fits the intervalEditor
 * argument of the rule editor. Create registers three types and builds a single field group with a
 * hidden identity, a date-set condition and a schedule interval type reference. It adds save, new
 * and delete actions. newDefault does not build a new interval: it clears two fields on the object
 * it is given.
 */
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
namespace LanvoTo.Rule.UnsocialWorkingHours
{
    /// <summary>
    /// Describes OB-rule interval editor on the client
    /// </summary>
    public class UnsocialWorkingHoursRuleIntervalEditor
    {
        /// <summary>
        /// The argument is ignored and the same fixed name is returned for every interval.
        /// </summary>
        private static readonly ToItemName toItemName =
            (r) =>
            {
                return new TSString("OB-intervall");
            };

        /// <summary>
        /// Unlike the rule editor's newDefault, this delegate expects an existing object and resets
        /// it in place.
        /// </summary>
        private static readonly NewDefaultValues newDefault =
            (r) =>
            {
                // r must be an UnsocialWorkingHoursRuleInterval. For null or any other type, the
                // as cast yields null and the assignment below throws NullReferenceException.
                UnsocialWorkingHoursRuleInterval retval = r as UnsocialWorkingHoursRuleInterval;

                // Clearing the date-set condition leaves a new interval with no date rule. Fields
                // that are not reset, such as dummyId, keep whatever value the passed object had.
                retval.condition = null;
                retval.IntervalSubTypeIdPlannedAttendance = null;

                // The same instance that was passed in is returned, now with both fields cleared.
                return retval;
            };

        /// <summary>
        /// Only a component URI is taken. No child editors are involved, and DetailedChildEditors
        /// is not set on the result.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // QualifyingInterval is not registered here; UnsocialWorkingHoursRuleEditor.Create
            // registers it along with these three.
            RegistrateExtraTypes.Registrate(typeof(UnsocialWorkingHoursRuleConfiguration));
            RegistrateExtraTypes.Registrate(typeof(UnsocialWorkingHoursRuleConfigurationHeader));
            RegistrateExtraTypes.Registrate(typeof(UnsocialWorkingHoursRuleInterval));

            // Field names here are top-level members of the interval, with no Header prefix. The
            // ResourceTypeName strings must match the full type name of
            // UnsocialWorkingHoursRuleInterval.
            var retval = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Obekvämarbetstidsintervall",
                CaptionTextId = "Text_Editor_UnsocialWorkingHoursRuleInterval_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = toItemName,
                NewDefaultValues = newDefault,
                ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleInterval",

                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                                            {
                                            new SimpleClientEditorFieldGroup()
                                            {
                                              // One expanded group holds three fields: the hidden
                                              // identity dummyId, condition (a TSDateSet resolved
                                              // through NamedPeriodMap against named periods), and
                                              // IntervalSubTypeIdPlannedAttendance. That reference
                                              // uses ScheduleIntervalTypeMap with a Relation
                                              // pairing the field with the referenced Id, the same
                                              // shape as the header field in the rule editor.
                                              GroupName = "Villkor för obekvämarbetstidsintervall",
                                              GroupNameTextId = "Text_Editor_UnsocialWorkingHoursRuleInterval_GroupName",
                                              Collapsed = false,
                                              FieldList = new List<SimpleClientEditorFieldDescription>()
                                                        {

                                                      new SimpleClientEditorFieldDescription()
                                                    {
                                                      // dummyId is hidden and marked as identity.
                                                      // newDefault does not change it, so its value comes
                                                      // from the object handed to newDefault.
                                                      ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleInterval",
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
                                                      ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleInterval",
                                                      FieldName = "condition",
                                                      FieldName_ReferenceMap = ReferenceMapCollection.NamedPeriodMap,
                                                      TSValueTypeName = "PRITANEX.Shared.Items.TSDateSet",
                                                      ValueDescription = new DateSetValueDescription
                                                      {
                                                        Label = "Datumregel",
                                                        NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod",
                                                        LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleInterval_Condition",
                                                        ToolTip = "Ange för vilka datum som intervalltypen gäller.",
                                                        ToolTipTextId = "Text_Editor_UnsocialWorkingHoursRuleInterval_Condition_ToolTip",

                                                       
                                                      }
                                                    },
                                                   new SimpleClientEditorFieldDescription()
                                                    {
                                                           ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleInterval",
                                                           FieldName = "IntervalSubTypeIdPlannedAttendance",
                                                            FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                            TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                                            ValueDescription = new ReferenceValueDescription()
                                                            {
                                                                     Label ="Intervall",
                                                                     One2Many = true,
                                                                     Predicate = new PredicateCollection(new Relation("IntervalSubTypeIdPlannedAttendance", "Id")),
                                                                     ToolTip="Intervall", 
                                                                     Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", 
                                                                     LabelTextId="Text_Editor_UnsocialWorkingHoursRuleInterval_IntervalSubTypeIdPlannedAttendance", 
                                                                     ToolTipTextId="Text_Editor_UnsocialWorkingHoursRuleInterval_IntervalSubTypeIdPlannedAttendance_ToolTip",

                                                            }
                                                    },                                                        
                                        }
                                            },
                },
              
                ActionList = new List<ActionDescription>()
                                         {
                                                                                    new ActionDescription()
                                        {
                                          // Three actions, all acting on the preloaded item: save
                                          // in the edit group, a new condition in the new group,
                                          // and removal in the delete group.
                                          Label = "Spara", 
                                          LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleInterval_Save", 
                                          ActOnPreloaded = true, 
                                          Group = ActionDescription.ActionGroup.ActionEdit
                                        },
                                            new ActionDescription()
                                        {
                                          Label = "Nytt villkor", 
                                          LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleInterval_New", 
                                          ActOnPreloaded = true, 
                                          Group = ActionDescription.ActionGroup.ActionNew
                                        },
                                        new ActionDescription()
                                        {
                                          Label = "Ta bort", 
                                          LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleInterval_Delete", 
                                          ActOnPreloaded = true, 
                                          Group = ActionDescription.ActionGroup.ActionDelete
                                        },
                                         }
            };

            // As in the rule editor, the caller gets the result of CreateItemDescription, so the
            // full description must be set up before this line.
            return retval.CreateItemDescription();
        }
    }
}
