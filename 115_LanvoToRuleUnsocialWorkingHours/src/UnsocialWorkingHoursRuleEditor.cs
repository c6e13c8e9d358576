/*
 * Builds a client editor description for an unsocial working hours rule configuration, with the
 * interval editor and the qualifying interval editor plugged in as child editors. Static delegates
 * give the item name, the default values for a new configuration, and flat lists of the two child
 * collections. Create registers four types, builds two field groups and one save action, and
 * returns the result of CreateItemDescription. The child editors must be built before Create is
 * called. When either one is null, no detailed child editors are listed, but both list fields
 * still point at whatever was passed.
 */
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.UnsocialWorkingHours
{
    /// <summary>
    /// Describes OB-rule configuration editor on the client
    /// </summary>
    public class UnsocialWorkingHoursRuleEditor
    {
        /// <summary>
        /// The argument is ignored and the same fixed name is returned every time, so every
        /// configuration item shows one caption whatever its content.
        /// </summary>
        private static readonly ToItemName toItemName =
            (r) =>
            {
                return new TSString("Regelinställning");
            };

        /// <summary>
        /// Only a null argument is handled, which is the case of creating a brand new
        /// configuration. Unlike the interval editor's newDefault, which changes the object it is
        /// given, this one builds a fresh object.
        /// </summary>
        private static readonly NewDefaultValues newDefault =
            (r) =>
            {
                if (r == null)
                {
                    // dummyId starts at 1 to feed the hidden identity field declared in the second
                    // group. Intervals starts as an empty array, not null, so getChildrenIntervals
                    // returns an empty list for a new item. QuilifyingIntervals is not assigned
                    // here.
                    return new UnsocialWorkingHoursRuleConfiguration
                    {
                        dummyId = 1,
                        Header = new UnsocialWorkingHoursRuleConfigurationHeader
                        {
                            Description = "<Beskrivning>",
                            IntervalSubTypeIdPlannedAttendance = null,

                        },
                        Intervals = new UnsocialWorkingHoursRuleInterval[]{},
                    };
                }
                else
                {
                    throw new System.NotImplementedException();
                }
            };

        /// <summary>
        /// Gives the editor the intervals of a configuration as a flat object list. The cast means
        /// r must be a non-null UnsocialWorkingHoursRuleConfiguration: another type throws
        /// InvalidCastException, and null fails on the member access.
        /// </summary>
        private static readonly GetChildValues getChildrenIntervals =
            (r) =>
            {
                // A new list is built on each call, so the caller gets its own object list rather
                // than the configuration's array. For example, an array of two intervals gives a
                // two-element list in the same order.
                List<object> collection = new List<object>();

                // A null Intervals array gives an empty list instead of an exception.
                if (object.ReferenceEquals(((UnsocialWorkingHoursRuleConfiguration)r).Intervals, null) == false)
                {
                    foreach (UnsocialWorkingHoursRuleInterval item in ((UnsocialWorkingHoursRuleConfiguration)r).Intervals)
                    {
                        collection.Add(item);
                    }
                }

                return collection;
            };
        /// <summary>
        /// Returns its argument as given and writes nothing back into the configuration, so changes
        /// to child items are not copied through this delegate.
        /// </summary>
        private static readonly SetChildValue setChildrenIntervals =
            (r) =>
            {
                return r;
            };

        /// <summary>
        /// Same pattern as getChildrenIntervals, applied to QuilifyingIntervals: a null collection
        /// gives an empty list, and r must be a configuration instance.
        /// </summary>
        private static readonly GetChildValues getChildren =
            (r) =>
            {
                List<object> collection = new List<object>();

                if (object.ReferenceEquals(((UnsocialWorkingHoursRuleConfiguration)r).QuilifyingIntervals, null) == false)
                {
                    foreach (QualifyingInterval item in ((UnsocialWorkingHoursRuleConfiguration)r).QuilifyingIntervals)
                    {
                        collection.Add(item);
                    }
                }

                return collection;
            };
        /// <summary>
        /// Like setChildrenIntervals, this returns its argument and touches no configuration field.
        /// </summary>
        private static readonly SetChildValue setChildren =
            (r) =>
            {
                return r;
            };
        /// <summary>
        /// uriEditor becomes the ComponentUri of the result. intervalEditor and
        /// qualifyingIntervalEditor are stored as ChildEditor on the two hidden list fields. Their
        /// ComponentUri values are read only when both are non-null, so passing null for either one
        /// leaves DetailedChildEditors empty instead of failing.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor intervalEditor, SimpleClientEditor qualifyingIntervalEditor)
        {
            // UnsocialWorkingHoursRuleIntervalEditor.Create registers the first three of these
            // types as well, so either editor can be created first. QualifyingInterval is
            // registered only here.
            RegistrateExtraTypes.Registrate(typeof(UnsocialWorkingHoursRuleConfiguration));
            RegistrateExtraTypes.Registrate(typeof(UnsocialWorkingHoursRuleConfigurationHeader));
            RegistrateExtraTypes.Registrate(typeof(UnsocialWorkingHoursRuleInterval));
            RegistrateExtraTypes.Registrate(typeof(QualifyingInterval));

            // ResourceTypeName and each field's ResourceTypeName equal the full name of
            // UnsocialWorkingHoursRuleConfiguration in this namespace; renaming the type or
            // namespace means changing these strings. The KeyValueList names "Intervals" and
            // "QuilifyingIntervals" appear both on the list fields and in DetailedChildEditors,
            // and the two places must stay identical.
            var retval = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Obekvämarbetstidsregel",
                CaptionTextId = "Text_Editor_UnsocialWorkingHoursRuleConfiguration_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = toItemName,
                NewDefaultValues = newDefault,
                ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleConfiguration",

                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                                            {
                                            new SimpleClientEditorFieldGroup()
                                            {
                                              // The first group holds a single Int32 field,
                                              // bounded from 0 to 100000 with a default of 0. The
                                              // tooltip says that rules with a lower evaluation
                                              // order are handled before rules with a higher one.
                                              GroupName = "Beräkningsordning",
                                              GroupNameTextId = "Text_Editor_UnsocialWorkingHoursRuleConfiguration_GroupEvalOrder",
                                              Collapsed = false,
                                              FieldList = new List<SimpleClientEditorFieldDescription>()
                                                        {
                                                    
                                                    new SimpleClientEditorFieldDescription()
                                                    {
                                                      // The dotted FieldName reaches into the Header
                                                      // object. newDefault does not set EvaluationOrder on
                                                      // the header it creates, so a new configuration gets
                                                      // no explicit value from that delegate.
                                                      ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleConfiguration",
                                                      FieldName = "Header.EvaluationOrder",
                                                      TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                                      ValueDescription = new Int32ValueDescription()
                                                      {
                                                        Label = "Beräkningsordning",
                                                        Default = new TSInt32(0),
                                                        ToolTip = "Anger i vilken ordning som de olika OB-reglerna skall behandlas, lägre värde behandlas före högre värde.",
                                                        Max = new TSInt32(100000),
                                                        Min = new TSInt32(0),
                                                        LabelTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_EvalOrder",
                                                        ToolTipTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_EvalOrder_ToolTip",

                                                      }
                                                    },             

                                        }
                                            },
                                          new SimpleClientEditorFieldGroup()
                                            {
                                              GroupName = "Intervall som styr obekvämarbetstid",
                                              GroupNameTextId = "Text_Editor_UnsocialWorkingHoursRuleConfiguration_GroupName",
                                              Collapsed = false,
                                              FieldList = new List<SimpleClientEditorFieldDescription>()
                                                        {
                                                    new SimpleClientEditorFieldDescription()
                                                    {
                                                      // The second group begins with dummyId, a hidden
                                                      // identity field set to 1 by newDefault. Then come
                                                      // the header description (0 to 1024 characters,
                                                      // nullable), a planned attendance interval type
                                                      // reference, and the allAttendance flag (default
                                                      // false). The group ends with the two hidden
                                                      // TSItemList fields that give the child lists
                                                      // through the static delegates. The reference
                                                      // field's Relation pairs
                                                      // Header.IntervalSubTypeIdPlannedAttendance with the
                                                      // Id of the referenced schedule interval type.
                                                      ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleConfiguration",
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
                                                      ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleConfiguration",
                                                      FieldName = "Header.Description",
                                                      TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                                      ValueDescription = new StringValueDescription()
                                                      {
                                                        Label = "Beskrivning",
                                                        MaxLen = 1024,
                                                        MinLen = 0,
                                                        Nullable = true,
                                                        ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                                        LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleConfiguration_Header_Description",
                                                        ToolTipTextId = "Text_Editor_UnsocialWorkingHoursRuleConfiguration_Header_Description_ToolTip",                                                    
                                                      }
                                                    },
                                                         new SimpleClientEditorFieldDescription()
                                                    {
                                                           ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleConfiguration",
                                                           FieldName = "Header.IntervalSubTypeIdPlannedAttendance",
                                                            FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                            TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                                            ValueDescription = new ReferenceValueDescription()
                                                            {
                                                                     Label ="Planerad närvaro",
                                                                     One2Many = true,
                                                                     Predicate = new PredicateCollection(new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id")),
                                                                     ToolTip="Intervall", 
                                                                     Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", 
                                                                     LabelTextId="Text_Editor_UnsocialWorkingHoursRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance", 
                                                                     ToolTipTextId="Text_Editor_UnsocialWorkingHoursRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip",

                                                            }
                                                    },
                                                    new SimpleClientEditorFieldDescription()
                                                    {
                                                      ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleConfiguration",
                                                      FieldName = "Header.allAttendance",
                                                      TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                                      ValueDescription = new BoolValueDescription()
                                                      {
                                                        Label = "All närvarotid ger ob",
                                                        ToolTip = "Anger att alla närvarotid ger ob. Om den ej är vald utfaller ob endast för planderad tid.",
                                                        Default = new TSBool(false),
                                                        LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleConfiguration_Header_AllAttendance",
                                                        ToolTipTextId = "Text_Editor_UnsocialWorkingHoursRuleConfiguration_Header_AllAttendance_ToolTip",                                                    
                                                      }
                                                    },
                                                    new SimpleClientEditorFieldDescription()
                                                    {
                                                      ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleConfiguration",
                                                      FieldName = "Intervals",
                                                      TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                                      KeyValueList = "Intervals",
                                                      GetChildValues = getChildrenIntervals,
                                                      SetChildValue = setChildrenIntervals,
                                                      ChildEditor = intervalEditor,
                                                      ValueDescription = new ReferenceValueDescription()
                                                      {
                                                        Hidden = true,
                                                        Predicate = new PredicateCollection(),
                                                      }
                                                    },        

                                                      new SimpleClientEditorFieldDescription()
                                                    {
                                                      ResourceTypeName = "LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleConfiguration",
                                                      FieldName = "QuilifyingIntervals",               
                                                      TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                                      KeyValueList = "QuilifyingIntervals",
                                                      GetChildValues = getChildren,
                                                      SetChildValue = setChildren,
                                                      ChildEditor = qualifyingIntervalEditor,
                                                      ValueDescription = new ReferenceValueDescription()
                                                      {
                                                        Hidden = true,
                                                        Predicate = new PredicateCollection(),
                                                      }
                                                    },        
                                                      
                                        }
                                            }
                },
                DetailedChildEditors = intervalEditor != null && qualifyingIntervalEditor != null ? new List<ReferenceValueDescription>()
                  {
                    new ReferenceValueDescription(){Uri = intervalEditor.ComponentUri, KeyValueList = "Intervals", One2Many = true, Predicate = new PredicateCollection() , },
                    new ReferenceValueDescription(){Uri = qualifyingIntervalEditor.ComponentUri, KeyValueList = "QuilifyingIntervals", One2Many = true, Predicate = new PredicateCollection() , },
                  } : new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>()
                                         {
                                        new ActionDescription()
                                        {
                                          // This is the only action offered, a save in the edit
                                          // group that acts on the preloaded item. The interval
                                          // editor also offers new and delete actions.
                                          Label = "Spara", 
                                          LabelTextId = "Text_Editor_UnsocialWorkingHoursRuleConfiguration_Save", 
                                          ActOnPreloaded = true, 
                                          Group = ActionDescription.ActionGroup.ActionEdit
                                        },
                                         }
            };

            // The return value comes from CreateItemDescription on the assembled editor, not from
            // retval itself, so every property must be set before this call.
            return retval.CreateItemDescription();
        }
    }
}
