/*
 * Builds the client editor description for PlannedAbsenceCalendarDay rows. Create registers the
 * configuration, header and row types, then fills a SimpleClientEditor with captions, a
 * default-value hook, one field group of four field descriptions and three actions. It hands the
 * finished object to CreateItemDescription and returns that result. The field names and
 * ResourceTypeName are plain strings that must stay in step with the public fields and full type
 * name of PlannedAbsenceCalendarDay. The class holds no state, so each call builds a fresh
 * description.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule;

namespace LanvoTo.Rule.Absence
{
    /// <summary>
    /// Stateless factory; the only input that varies between calls is the URI, which ends up in
    /// ComponentUri.
    /// </summary>
    public class AbsenceRuleCalendarDayAbsenceEditor
    {
        /// <summary>
        /// uriEditor is copied into ComponentUri as given, with no check for null or empty.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // These registrations run on every call, ahead of building the editor, one type per
            // call.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceRuleConfigurationHeader) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(PlannedAbsenceCalendarDay) });

            // ItemName ignores its argument, so every item gets the same fixed name, identical to
            // Caption. Each display string is paired with a TextId key.
            SimpleClientEditor cf = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Schemaintervall med kalenderdagsfrånvaro",
                CaptionTextId = "Text_Editor_PlannedAbsenceCalendarDay_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = r => new TSString("Schemaintervall med kalenderdagsfrånvaro"),
                NewDefaultValues = r =>
                {
                    // The hook assumes the incoming object is a PlannedAbsenceCalendarDay and
                    // mutates and returns that same instance rather than creating a new one. It
                    // resets only dummyId to 0 and IntervalSubTypeId to null.
                    // IntervalSubTypeIdNext and demandAbsenceBeforeAndAfter keep whatever values
                    // the object arrived with.
                    PlannedAbsenceCalendarDay newObject = r as PlannedAbsenceCalendarDay;
                    newObject.dummyId = 0;
                    newObject.IntervalSubTypeId = null;
                    return newObject;
                },
                ResourceTypeName = "LanvoTo.Rule.Absence.PlannedAbsenceCalendarDay",
            };



            // One group, shown expanded because Collapsed is false, holds all four field
            // descriptions.
            cf.FieldGroupList = new List<SimpleClientEditorFieldGroup>()
            {
                new SimpleClientEditorFieldGroup()
                {
                    // dummyId is hidden and flagged as identity. IntervalSubTypeId is a required
                    // reference and IntervalSubTypeIdNext an optional one; both use
                    // ScheduleIntervalTypeMap and the same Uri. Each has a Predicate relating the
                    // row field to Id of the referenced item. demandAbsenceBeforeAndAfter is a
                    // bool that defaults to false. Every FieldName matches a public field of
                    // PlannedAbsenceCalendarDay.
                    GroupName = "Schemaintervall med kalenderdagsfrånvaro",
                    GroupNameTextId = "Text_Editor_PlannedAbsenceCalendarDay_GroupName",
                    ToolTipTextId = "Text_Editor_PlannedAbsenceCalendarDay_GroupName_ToolTip",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>()                    
                    {                                                                                                         
                        new SimpleClientEditorFieldDescription()                                                       
                        {                                                      
                            // TSValueTypeName is a full type-name string chosen per field. It is
                            // TSInt32 for the id, TSRef for both references and TSBool for the
                            // flag, matching the Int32? and Boolean fields of the class.
                            ResourceTypeName = "LanvoTo.Rule.Absence.PlannedAbsenceCalendarDay",
                              FieldName = "dummyId",
                              TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                              ValueDescription = new Int32ValueDescription()
                              {
                                  Hidden = true,
                                  IsIdentity = true,
                              },                             
                          },


                          new SimpleClientEditorFieldDescription()
                          {
                              ResourceTypeName = "LanvoTo.Rule.Absence.PlannedAbsenceCalendarDay",
                              FieldName = "IntervalSubTypeId",
                              FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                              TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                              ValueDescription = new ReferenceValueDescription()
                              {
                                  Label = "Schemaintervall",
                                  Nullable = false,
                                  One2Many = true,
                                  Predicate = new PredicateCollection(new Relation[]
                                  {
                                       new Relation("IntervalSubTypeId","Id"),
                                  }),
                                  ToolTip = "Intervall",
                                  Uri = "LanvoTo.example/RubberBand/ScheduleIntervalType",
                                  LabelTextId = "Text_Editor_PlannedAbsenceCalendarDay_ScheduleInterval",
                                  ToolTipTextId = "Text_Editor_PlannedAbsenceCalendarDay_ScheduleInterval_ToolTip",
                              },
                          },

                          new SimpleClientEditorFieldDescription()
                          {
                              ResourceTypeName = "LanvoTo.Rule.Absence.PlannedAbsenceCalendarDay",
                              FieldName = "IntervalSubTypeIdNext",
                              FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                              TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                              ValueDescription = new ReferenceValueDescription()
                              {
                                  Label = "Fortsättande schemaintervall",
                                  Nullable = true,
                                  One2Many = true,
                                  Predicate = new PredicateCollection(new Relation[]
                                  {
                                       new Relation("IntervalSubTypeIdNext","Id"),
                                  }),
                                  ToolTip = "Används typiskt vid sjukfrånvaro, för att hantera att schemaintervallet börjar med karensdag som fortsätter med dag 2-14.",
                                  Uri = "LanvoTo.example/RubberBand/ScheduleIntervalType",
                                  LabelTextId = "Text_Editor_PlannedAbsenceCalendarDay_ContinuingSchedleInterval",
                                  ToolTipTextId = "Text_Editor_PlannedAbsenceCalendarDay_ContinuingSchedleInterval_ToolTip",
                              },
                          },

                          new SimpleClientEditorFieldDescription()
                          {
                              ResourceTypeName = "LanvoTo.Rule.Absence.PlannedAbsenceCalendarDay",
                              FieldName = "demandAbsenceBeforeAndAfter",
                              TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                              ValueDescription = new BoolValueDescription()
                              {
                                  Label = "Frånvaron måste förekomma före och efter",
                                  ToolTip = "Frånvaron måste förekomma före och efter den arbetsfria perioden för att frånvaro skall läggas ut.",                                  
                                  Default = new TSBool(false),                                    
                                  LabelTextId = "Text_Editor_PlannedAbsenceCalendarDay_AbsenceBeforeAndAfter",
                                  ToolTipTextId = "Text_Editor_PlannedAbsenceCalendarDay_AbsenceBeforeAndAfter_ToolTip",
                              },
                          },
                    },
                },
            };

            // There are three actions, all with ActOnPreloaded set, each in a different
            // ActionGroup: save in LOWLEVELACTION, new in SETUP and delete in TOPLEVELACTION. Only
            // labels, text ids and groups are set here; no handler is attached.
            cf.ActionList = new List<ActionDescription>()
            {
                new ActionDescription()
                {
                    Label = "Spara",
                    ActOnPreloaded = true,
                    Group = ActionDescription.ActionGroup.LOWLEVELACTION,
                    LabelTextId = "Text_Editor_PlannedAbsenceCalendarDay_Save"
                },

                new ActionDescription()
                {
                    Label = "Ny schemaintervall (för kalenderdagar)",
                    ActOnPreloaded = true,
                    Group = ActionDescription.ActionGroup.SETUP,
                    LabelTextId = "Text_Editor_PlannedAbsenceCalendarDay_New"           
                },

                new ActionDescription()
                {
                    Label = "Ta bort",
                    ActOnPreloaded = true,
                    Group = ActionDescription.ActionGroup.TOPLEVELACTION,
                    LabelTextId = "Text_Editor_PlannedAbsenceCalendarDay_Delete"
                }
            };
            // The configured cf is not returned directly; the caller gets whatever
            // CreateItemDescription produces from it.
            SimpleClientEditor returnObject = cf.CreateItemDescription();
            return returnObject;
        }
    }
}
