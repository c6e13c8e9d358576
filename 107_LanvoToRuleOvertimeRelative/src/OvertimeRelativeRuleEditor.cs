/*
 * Builds the editor description that the client uses to create and change an
 * OvertimeRelativeRuleConfiguration. Create registers the configuration types and then describes
 * one field group: a hidden identity field, a description text, the three interval sub type
 * references of the header, and the Intervals list, which is edited through the interval editor
 * passed in. The reference fields use the same ScheduleIntervalTypeMap that the rule's constructor
 * uses to remap these ids. A single save action is attached, and the finished description comes
 * from CreateItemDescription.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Overtime.Base;

namespace LanvoTo.Rule.Overtime.Relative
{
    public class OvertimeRelativeRuleEditor
    {

        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor intervalEditor){
            // Each configuration type is registered separately, including the header type from the
            // shared overtime base.
            RegistrateExtraTypes.Registrate(new Type[]{typeof(OvertimeRelativeRuleConfiguration)});
            RegistrateExtraTypes.Registrate(new Type[]{typeof(OvertimeRuleConfigurationHeader)});
            RegistrateExtraTypes.Registrate(new Type[]{typeof(OvertimeRelativeRuleInterval)});

            SimpleClientEditor ed  = new SimpleClientEditor{
                ComponentUri = uriEditor,
                Caption = "Regel för relativ övertid",
                DescriptionName = new StringValueDescription{},
                ItemName = new ToItemName((r) => 
                    {
                        return new TSString("Regelinställning");
                    }
                ),
                NewDefaultValues = new NewDefaultValues((r) => 
                    {
                        // Only a new item, given as null, gets defaults; being asked for defaults
                        // based on an existing item throws.
                        if(r == null){
                            // The default leaves the planned attendance sub type null and the
                            // interval list empty, so a rule made from it emits no effective
                            // schedule until both are filled in.
                            OvertimeRelativeRuleConfiguration config = new OvertimeRelativeRuleConfiguration{
                                dummyId = 1,
                                Header = new OvertimeRuleConfigurationHeader{
                                    Description = "<Beskrivning>",
                                    IntervalSubTypeIdPlannedAttendance = null
                                },
                                Intervals = new OvertimeRelativeRuleInterval[]{},
                            };
                            return config;
                        }
                        else {
                            throw new NotImplementedException();
                        }
                       

                    }
                ),
                ResourceTypeName = typeof(OvertimeRelativeRuleConfiguration).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>{
                           new SimpleClientEditorFieldGroup{
                                GroupName = "Intervall som styr övertiden", ToolTip = "Kontraktstyper", Collapsed = false,
                                FieldList = new List<SimpleClientEditorFieldDescription>{
                                    new SimpleClientEditorFieldDescription{   
                                        // dummyId serves as the hidden identity key of the single
                                        // configuration item, and the default sets it to 1.
                                        ResourceTypeName = typeof(OvertimeRelativeRuleConfiguration).FullName, FieldName = "dummyId", ValueDescription = new Int32ValueDescription{Hidden = true, IsIdentity = true}, TSValueTypeName = "PRITANEX.Shared.Items.TSInt32"
                                    },

                                    new SimpleClientEditorFieldDescription{   
                                        ResourceTypeName = typeof(OvertimeRelativeRuleConfiguration).FullName, FieldName = "Header.Description", ValueDescription = new StringValueDescription{Label = "Beskrivning", MinLen = 0, MaxLen = 1024, Nullable = true, ToolTip = "Skriv en text som ger bra stöd för minnet!"}, TSValueTypeName = "PRITANEX.Shared.Items.TSString"
                                    },
                                  
                                    new SimpleClientEditorFieldDescription{   
                                        ResourceTypeName = typeof(OvertimeRelativeRuleConfiguration).FullName, FieldName = "Header.IntervalSubTypeIdPlannedAttendance", FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap, ValueDescription = new ReferenceValueDescription{ Label = "Intervall planerad närvaro", ToolTip = "Anger vilket intervall som används för planerad närvaro.", Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", One2Many = true, Predicate = new PredicateCollection(new Relation[]{new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id")})}, TSValueTypeName = "PRITANEX.Shared.Items.TSRef"
                                    },
                                    
                                    new SimpleClientEditorFieldDescription{   
                                        ResourceTypeName = typeof(OvertimeRelativeRuleConfiguration).FullName, FieldName = "Header.IntervalSubTypeIdAttendance", FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap, ValueDescription = new ReferenceValueDescription{ Label = "Intervall för upparbetad närvaro", ToolTip = "Anger vilket intervall som används för total närvaro", Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", One2Many = true, Predicate = new PredicateCollection(new Relation[]{new Relation("Header.IntervalSubTypeIdAttendance", "Id")})}, TSValueTypeName = "PRITANEX.Shared.Items.TSRef"
                                    },
                                    
                                    new SimpleClientEditorFieldDescription{   
                                        ResourceTypeName = typeof(OvertimeRelativeRuleConfiguration).FullName, FieldName = "Header.IntervalSubTypeIdFullTime", FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap, ValueDescription = new ReferenceValueDescription{ Label = "Schemaintervall som definierar heltidsmåttet", Nullable = true, ToolTip = "Anger vilket schemaintervall som innehåller all tid som hör till heltidsmåttet.", Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", One2Many = true, Predicate = new PredicateCollection(new Relation[]{new Relation("Header.IntervalSubTypeIdFullTime", "Id")})}, TSValueTypeName = "PRITANEX.Shared.Items.TSRef"
                                    },
                                    
                                    new SimpleClientEditorFieldDescription{   
                                        ResourceTypeName = typeof(OvertimeRelativeRuleConfiguration).FullName, FieldName = "Intervals", TSValueTypeName = "PRITANEX.Shared.Items.TSItemList", KeyValueList = "Intervals", 
                                        GetChildValues = new GetChildValues(
                                            (r) => 
                                            {
                                                // Exposes the Intervals array to the client as a
                                                // plain object list, which is empty when the array
                                                // is null.
                                                var lr = new List<object>();
                                                if (!ReferenceEquals(((OvertimeRelativeRuleConfiguration)r).Intervals, null))
                                                {
                                                    foreach (OvertimeRelativeRuleInterval ri in ((OvertimeRelativeRuleConfiguration)r).Intervals)
                                                    {
                                                        lr.Add(ri);
                                                    }                                                    
                                                }
                                                  return lr;
                                            }
                                        ),
                                        ChildEditor = intervalEditor,
                                        ValueDescription = new ReferenceValueDescription{ Hidden = true, Predicate = new PredicateCollection(
                                            new Relation[]{}
                                          ),
                                        }
                                    },
                                }
                           }
                        },


                     DetailedChildEditors = 
                        (intervalEditor != null) 
                            ? new List<ReferenceValueDescription>{
                                new ReferenceValueDescription{ Uri = intervalEditor.ComponentUri, KeyValueList = "Intervals", One2Many = true, Predicate = new PredicateCollection(
                                            new Relation[]{}
                                          ),}
                            }  
                            : new List<ReferenceValueDescription>{}
                            


            };                    

            // The only action is a primary save that also acts on preloaded items.
            ed.ActionList = new List<ActionDescription>(){
                new ActionDescription{Label = "Spara", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Primary}
            };
             // The configured description is converted into the editor that is returned, so
             // settings made after this call do not reach the caller.
             SimpleClientEditor ret = ed.CreateItemDescription();
             return ret;
        }
    }
}
