/*
 * Builds the client editor description for sick-period intervals. A static constructor first
 * registers display names for the two day-rule values. Create then registers the rule
 * configuration types and assembles an editor with a hidden identity field, a reference to
 * schedule interval types, the day-rule choice, a day range, two flags, and new, save and delete
 * actions. A callback resets each new item to an empty day range with no reference, and the
 * finished editor is turned into its item description before it is returned. The field and
 * resource names are plain strings that must match the members of AbsenceSickRuleInterval.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.Absence.Sick
{
    public class AbsenceSickRuleIntervalEditor
    {
        static ToItemName toItemName;
        static NewDefaultValues newDefaultValues;

        /// <summary>
        /// Runs once, before Create is first used, so the enum names read by the Rule field are
        /// registered by then; the dictionary gives each of the two AbsenceSickDayRule values its
        /// display name.
        /// </summary>
        static AbsenceSickRuleIntervalEditor()
        {
            LocalizedEnum.RegisterType<AbsenceSickDayRule>(new Dictionary<AbsenceSickDayRule, String>() { { AbsenceSickDayRule.DayOfQualifyingPeriod, "Karensdag" }, { AbsenceSickDayRule.SickPeriod, "Sjukperiod" } });
        }

        /// <summary>
        /// Called with the component address the editor is to serve; every call registers the types
        /// again and builds a fresh description.
        /// </summary>
        public SimpleClientEditor Create(String uriEditor)
        {
            // Makes the configuration, header and both interval types known before the editor
            // refers to them; the unsocial-hours editor registers the same four types itself, so
            // neither editor relies on the other having run.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceSickRuleConfiguration), typeof(AbsenceSickRuleConfigurationHeader), typeof(AbsenceSickRuleInterval), typeof(AbsenceSickRuleUnsocialWorkingHoursInterval) });
            // Every property is set in this initializer before CreateItemDescription runs;
            // ItemName ignores its argument, so every item gets the same fixed name.
            SimpleClientEditor editor = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Sjukperiod",
                CaptionTextId = "Text_Editor_AbsenceSickRuleInterval_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = (r) => { return new TSString("Sjukperiod"); },
                NewDefaultValues = (r) => 
                { 
                    // The callback receives the new item; the as cast gives null for any other
                    // type, and the next assignment would then throw, so it must only be attached
                    // to AbsenceSickRuleInterval items.
                    AbsenceSickRuleInterval absIntv = r as AbsenceSickRuleInterval;
                    // Clearing the identity leaves it unset on the new item, matching the hidden
                    // identity field declared below.
                    absIntv.dummyId=null;
                    // Start and end both zero give an empty day range, inside the 0 to 2000 bounds
                    // the day fields accept.
                    absIntv.startDay = 0;
                    absIntv.endDay = 0;
                    // No schedule interval type is chosen until the user picks one in the
                    // reference field.
                    absIntv.IntervalSubTypeIdInterval = null;
                    // The same object is returned, changed in place, rather than a new one.
                    return absIntv; 
                },
                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleInterval",
                FieldGroupList=new List<SimpleClientEditorFieldGroup>(new SimpleClientEditorFieldGroup[]{
                    new SimpleClientEditorFieldGroup(){
                        // The first group holds the identity, the interval type reference and the
                        // day-rule choice; the Rule field's default, values and identifiers all
                        // come from LocalizedEnum, so they depend on the registration in the
                        // static constructor, and its default is the SickPeriod name.
                        GroupName ="Period inställningar för sjukfrånvaro",
                        GroupNameTextId = "Text_Editor_AbsenceSickRuleInterval_GroupName",
                        Collapsed=false,
                        FieldList=new List<SimpleClientEditorFieldDescription>(new SimpleClientEditorFieldDescription[]{
                            new SimpleClientEditorFieldDescription(){
                                // Each field repeats the resource type name as a string, which
                                // does not follow a rename of the class; dummyId is hidden and
                                // marked as identity, and the reference field's predicate pairs
                                // its own field name with Id on the referenced type, so renaming
                                // the field means changing both strings.
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleInterval",
                                FieldName="dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription(){Hidden=true,IsIdentity=true}
                            },
                            new SimpleClientEditorFieldDescription(){
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleInterval",
                                FieldName="IntervalSubTypeIdInterval",
                                FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Sjukintervall",
                                    One2Many=true,
                                    Predicate = new PredicateCollection(new Relation[]{new Relation("IntervalSubTypeIdInterval","Id")}),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType"
                                    , LabelTextId = "Text_Editor_AbsenceSickRuleInterval_IntervalSubTypeIdInterval"
                                    , ToolTipTextId = "Text_Editor_AbsenceSickRuleInterval_IntervalSubTypeIdInterval_ToolTip"
                                }
                            }
                            ,new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleInterval",
                                FieldName="Rule",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSEnum",
                                ValueDescription = new EnumValueDescription()
                                {
                                    ToolTip = "Intervall",
                                    Label = "Berörda intervall (om flera av samma typ)",
                                    Default = LocalizedEnum.GetName(AbsenceSickDayRule.SickPeriod),
                                    Values = new List<string>(LocalizedEnum.GetNames(typeof(AbsenceSickDayRule)))
                                    , ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(AbsenceSickDayRule)))
                                    , ValueTextDomain = AbsenceSickRuleEnumsTxt.ResourceManager.BaseName          
                                    , LabelTextId = "Text_Editor_AbsenceSickRuleInterval_Rule"
                                    , ToolTipTextId = "Text_Editor_AbsenceSickRuleInterval_Rule_ToolTip"
                                }
                            }                           

                        })
                    }
                    ,new SimpleClientEditorFieldGroup(){
                        GroupName ="Sjukperiod",
                        GroupNameTextId = "Text_Editor_AbsenceSickRuleInterval_GroupName_SickPeriod",
                        Collapsed=false,
                        FieldList=new List<SimpleClientEditorFieldDescription>(new SimpleClientEditorFieldDescription[]{
                            new SimpleClientEditorFieldDescription(){
                                // The second group sets the day range, each end limited to 0
                                // through 2000, so 2000 is accepted and 2001 is outside Max; the
                                // isCalendarDay and demandAbsenceBeforeAndAfter flags both default
                                // to false.
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleInterval",
                                FieldName="startDay",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription(){Label = "Från och med dag",Min=new TSInt32(0),Max=new TSInt32(2000)
                                    , LabelTextId = "Text_Editor_AbsenceSickRuleInterval_StartDay"
                                    , ToolTipTextId = "Text_Editor_AbsenceSickRuleInterval_StartDay_ToolTip"
                                }
                            }
                            ,new SimpleClientEditorFieldDescription(){
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleInterval",
                                FieldName="endDay",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription(){Label = "Till dag",Min=new TSInt32(0),Max=new TSInt32(2000)
                                    , LabelTextId = "Text_Editor_AbsenceSickRuleInterval_EndDay"
                                    , ToolTipTextId = "Text_Editor_AbsenceSickRuleInterval_EndDay_ToolTip"
                                }
                            }
                            ,new SimpleClientEditorFieldDescription(){
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleInterval",
                                FieldName="isCalendarDay",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription(){Label = "Frånvaro även arbetsfria dagar",ToolTip="",Default=new TSBool(false)
                                    , LabelTextId = "Text_Editor_AbsenceSickRuleInterval_IsCalendarDay"
                                    , ToolTipTextId = "Text_Editor_AbsenceSickRuleInterval_IsCalendarDay_ToolTip"
                                }
                            }    
                            ,new SimpleClientEditorFieldDescription(){
                                ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleInterval",
                                FieldName="demandAbsenceBeforeAndAfter",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription()
                                {
                                    Label = "Frånvaron måste förekomma före och efter den arbetsfria perioden",
                                    ToolTip="Frånvaron måste förekomma före och efter den arbetsfria perioden för att frånvaro skall läggas ut.",
                                    Default=new TSBool(false)
                                    , LabelTextId = "Text_Editor_AbsenceSickRuleInterval_DemandAbsenceBeforeAndAfter"
                                    , ToolTipTextId = "Text_Editor_AbsenceSickRuleInterval_DemandAbsenceBeforeAndAfter_ToolTip"
                                }
                            }                          
                                                  

                        })
                    }
                }),
                ActionList = new List<ActionDescription>(new ActionDescription[]{
                    new ActionDescription(){Label = "Ny sjukperiod", ActOnPreloaded=true, Group= ActionDescription.ActionGroup.New},
                    new ActionDescription(){Label = "Spara", ActOnPreloaded=true, Group= ActionDescription.ActionGroup.Save},
                    new ActionDescription(){Label = "Ta bort", ActOnPreloaded=true, Group= ActionDescription.ActionGroup.Delete}

                })
            };

            // CreateItemDescription is called on the configured editor, and its result, not the
            // editor built above, is what callers receive.
            SimpleClientEditor clientEditor = editor.CreateItemDescription();
            return clientEditor;
        }
    }
}
