/*
 * Builds and returns the editor description for the called-in rule configuration, a single record
 * with a header (description, two time spans and a planned-attendance interval reference) and
 * three child lists. Create first hands the involved types to RegistrateExtraTypes, then fills one
 * SimpleClientEditor through a nested object initializer and returns the result of its
 * CreateItemDescription. The three child editors passed in are used twice: as ChildEditor of a
 * hidden list field, and through their ComponentUri in DetailedChildEditors. The KeyValueList
 * names registrationReasons, intervalMap and unitCompensationMap tie these two places together.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using System.Xml;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.CalledIn
{
    public class CalledInRuleEditor
    {
        /// <summary>
        /// Skapar en editor för regel för inställelse, 
        /// som referar till receiver <paramref name="uriEditor"/>
        /// </summary>
        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor registrationReasonsEditor, SimpleClientEditor intervalSubTypeMapEditor, SimpleClientEditor unitCompensationMapEditor)
        {
            // The types are registered before the editor is configured, because the descriptions
            // below name CalledInRuleConfiguration by its full type name string and the child
            // lists hold reasons and map items. CalledInUnitCompensationMap is listed here but not
            // in the map editor's own registration.
            RegistrateExtraTypes.Registrate(new Type[] { 
                typeof(CalledInRuleConfiguration),
                typeof(CalledInRuleConfigurationHeader),
                typeof(CalledInRuleRegistrationReason),
                typeof(CalledInRuleMap),
                typeof(CalledInUnitCompensationMap),
            });

            // The whole editor is one object initializer, so every field group, child list and
            // action is fixed when Create runs. Menu is set only on this editor, not on the map
            // editor.
            SimpleClientEditor ce = new SimpleClientEditor()
            {
                Menu = "Inställelse",
                ComponentUri = uriEditor,
                Caption = "Regel för inställelse",
                CaptionTextId = "Text_Editor_CalledInRuleConfiguration_Caption",

                DescriptionName = new StringValueDescription(),

                ItemName = r => new TSString("Regel för inställelse"),

                NewDefaultValues = delegate(object r)
                {
                    // A null argument means there is no existing record, so a fully populated
                    // default configuration is built. Any other value is taken as an existing
                    // record.
                    if (r == null)
                    {
                        // The defaults are dummyId 1, a placeholder description, a 3 hour minimum
                        // compensation and a 1 hour minimum distance to planned attendance. The
                        // two time spans are stored as XML duration strings through
                        // XmlConvert.ToString, so 3 hours becomes "PT3H" and 1 hour becomes
                        // "PT1H". They fall inside the 0 to 12 hour range that the field
                        // descriptions allow.
                        var r2 = new CalledInRuleConfiguration
                                           {
                                               dummyId = 1,
                                               Header =
                                                   new CalledInRuleConfigurationHeader()
                                                       {
                                                           Description="<Beskrivning>",
                                                           minimumCompensationXmlCoded = XmlConvert.ToString(TimeSpan.FromHours(3)),
                                                           minimumDistanceToPlannedAttendanceXmlCoded = XmlConvert.ToString(TimeSpan.FromHours(1)),
                                                       }
                                           };
                        return r2;
                    }
                    // An existing record is returned as it is, with none of its fields reset,
                    // unlike the map editor, which clears its fields.
                    return r;
                },
                ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInRuleConfiguration",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // Every field sits in this one expanded group. The description allows 0 to
                        // 1024 characters and may be null. Both time span fields are bounded to
                        // 0–12 hours. The planned-attendance field is a one-to-many reference into
                        // the schedule interval type map. The last three fields are hidden list
                        // fields that carry the child collections.
                        GroupName = "Inställningar för inställelse",
                        GroupNameTextId = "Text_Editor_CalledInRuleConfiguration_GroupName",
                        ToolTip = "",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription> 
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // Each ResourceTypeName string must stay equal to the editor's own
                                // ResourceTypeName. Each FieldName must match the member path on
                                // the record, including dotted Header paths and exact letter case.
                                // dummyId is hidden and marked as identity, which is why the
                                // new-record default sets it to 1.
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleConfiguration",
                                FieldName="dummyId",
                                TSValueTypeName="PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription
                                                    {
                                                        Hidden = true,
                                                        IsIdentity = true,
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleConfiguration",
                                FieldName="Header.Description",
                                TSValueTypeName="PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                    {
                                        Label = "Beskrivning",
                                        MaxLen = 1024,
                                        MinLen = 0, 
                                        Nullable = true,
                                        ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                        LabelTextId = "Text_Editor_CalledInRuleConfiguration_Header_Description",
                                        ToolTipTextId = "Text_Editor_CalledInRuleConfiguration_Header_Description_Tooltip",
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleConfiguration",
                                FieldName="Header.minimumCompensationXmlCoded",
                                TSValueTypeName="PRITANEX.Shared.Items.TSTimeSpan",
                                ValueDescription = new TimeSpanValueDescription
                                    {
                                        Label = "Minimum ersättning (tid)",
                                        Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(0)),
                                        Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(12)),
                                        ToolTip = "Den tid som varje inställelse minst ersätts med.",
                                        LabelTextId = "Text_Editor_CalledInRuleConfiguration_Header_MinimumCompensationXmlCoded",
                                        ToolTipTextId = "Text_Editor_CalledInRuleConfiguration_Header_MinimumCompensationXmlCoded_Tooltip",
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleConfiguration",
                                FieldName="Header.IntervalSubTypeIdPlannedAttendance",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName="PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription
                                    {
                                        Label = "Planerad närvaro",
                                        One2Many = true,
                                        Predicate = new PredicateCollection(new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id")
                                                                            ),
                                        ToolTip = "Intervall",
                                        Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                        LabelTextId = "Text_Editor_CalledInRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                                        ToolTipTextId = "Text_Editor_CalledInRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_Tooltip",
                                }
                            }, 
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleConfiguration",
                                FieldName="Header.minimumDistanceToPlannedAttendanceXmlCoded",
                                TSValueTypeName="PRITANEX.Shared.Items.TSTimeSpan",
                                ValueDescription = new TimeSpanValueDescription
                                    {
                                        Label = "Min tid till planerat närvarointervall för att inställelseersättning skall utgå",
                                        Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(0)),
                                        Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(12)),
                                        ToolTip = "Parametern anger hur nära ett övertidsintervall får ligga ett planerat närvarointervall för att inställelseersättningen skall utgå.",
                                        LabelTextId = "Text_Editor_CalledInRuleConfiguration_Header_MinimumDistanceToPlannedAttendanceXmlCoded",
                                        ToolTipTextId = "Text_Editor_CalledInRuleConfiguration_Header_MinimumDistanceToPlannedAttendanceXmlCoded_Tooltip",
                                }
                            }, 
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleConfiguration",
                                FieldName="registrationReasons",
                                TSValueTypeName="PRITANEX.Shared.Items.TSItemList",
                                KeyValueList="registrationReasons",
                                GetChildValues = r =>
                                                     {
                                                         // A fresh List<object> is filled instead of passing
                                                         // on the record's collection. A record whose
                                                         // registrationReasons is null therefore yields an
                                                         // empty list rather than null.
                                                         var lst = new List<object>();
                                                         // ReferenceEquals checks for null without going
                                                         // through any overloaded == operator. Without this
                                                         // check, the foreach would throw on a record that
                                                         // has no reasons yet.
                                                         if (!ReferenceEquals(
                                                                 ((CalledInRuleConfiguration) r).registrationReasons,
                                                                 null))
                                                         {
                                                             // The argument is cast to CalledInRuleConfiguration
                                                             // on every access. A value of any other type would
                                                             // throw InvalidCastException here.
                                                             foreach (var reason in ((CalledInRuleConfiguration) r).registrationReasons)
                                                             {
                                                                 lst.Add(reason);
                                                             }
                                                         }
                                                         // The returned list keeps the collection's order and
                                                         // may be empty. These items feed
                                                         // registrationReasonsEditor, which is given as
                                                         // ChildEditor just below.
                                                         return lst;
                                                     },
                                ChildEditor = registrationReasonsEditor,
                                ValueDescription = new ReferenceValueDescription
                                    {
                                        Hidden = true,    
                                        Predicate = new PredicateCollection(), 
                                }
                            }, 
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleConfiguration",
                                FieldName="intervalMap",
                                TSValueTypeName="PRITANEX.Shared.Items.TSItemList",
                                KeyValueList="intervalMap",
                                GetChildValues = r =>
                                                     {
                                                         // Same copy-and-null-guard pattern as for
                                                         // registrationReasons, applied to intervalMap. Its
                                                         // items go to intervalSubTypeMapEditor, the editor
                                                         // built by CalledInRuleMapEditor when that is the
                                                         // instance passed in.
                                                         var lst = new List<object>();
                                                         if (!ReferenceEquals(
                                                                 ((CalledInRuleConfiguration)r).intervalMap,
                                                                 null))
                                                         {
                                                             foreach (var map in ((CalledInRuleConfiguration)r).intervalMap)
                                                             {
                                                                 lst.Add(map);
                                                             }
                                                         }
                                                         return lst;
                                                     },
                                ChildEditor = intervalSubTypeMapEditor,
                                ValueDescription = new ReferenceValueDescription
                                    {
                                        Hidden = true,    
                                        Predicate = new PredicateCollection(), 
                                }
                            }, 
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleConfiguration",
                                FieldName="unitCompensationMap",
                                TSValueTypeName="PRITANEX.Shared.Items.TSItemList",
                                KeyValueList="unitCompensationMap",
                                GetChildValues = r =>
                                                     {
                                                         // Same pattern again for unitCompensationMap, paired
                                                         // with unitCompensationMapEditor. Any change to the
                                                         // copying logic has to be made in all three lambdas
                                                         // to keep the lists consistent.
                                                         var lst = new List<object>();
                                                         if (!ReferenceEquals(
                                                                 ((CalledInRuleConfiguration)r).unitCompensationMap,
                                                                 null))
                                                         {
                                                             foreach (var map in ((CalledInRuleConfiguration)r).unitCompensationMap)
                                                             {
                                                                 lst.Add(map);
                                                             }
                                                         }
                                                         return lst;
                                                     },
                                ChildEditor = unitCompensationMapEditor,
                                ValueDescription = new ReferenceValueDescription
                                    {
                                        Hidden = true,    
                                        Predicate = new PredicateCollection(), 
                                }
                            }
                        }
                    }
                },
                DetailedChildEditors = new List<ReferenceValueDescription>
                {
                    new ReferenceValueDescription
                    {
                        // ComponentUri is read from each child editor while Create runs, so none
                        // of the three editor arguments may be null, or a NullReferenceException
                        // is thrown. Each KeyValueList here must match the KeyValueList of the
                        // hidden list field it belongs to.
                        Uri = registrationReasonsEditor.ComponentUri,
                        KeyValueList="registrationReasons",
                        One2Many = true,
                        Predicate = new PredicateCollection()
                    },
                    new ReferenceValueDescription
                    {
                        Uri = intervalSubTypeMapEditor.ComponentUri,
                        KeyValueList="intervalMap",
                        One2Many = true,
                        Predicate = new PredicateCollection()
                    },
                    new ReferenceValueDescription
                    {
                        Uri = unitCompensationMapEditor.ComponentUri,
                        KeyValueList="unitCompensationMap",
                        One2Many = true,
                        Predicate = new PredicateCollection()
                    }
                },
                ActionList = new List<ActionDescription>
                {
                    new ActionDescription
                    {
                        // Save is the only action, so this editor offers no add or delete action
                        // for the configuration record itself.
                        Label = "Spara",
                        LabelTextId = "Text_Editor_CalledInRuleConfiguration_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Save,
                    },
                }
            };

            // What is returned is the value of CreateItemDescription, not ce itself.
            return ce.CreateItemDescription();

        }
    }
}
