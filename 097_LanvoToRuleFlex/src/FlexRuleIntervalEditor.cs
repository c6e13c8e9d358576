/*
 * Builds the client editor description for flex rule intervals: a static constructor registers
 * display names for IntervalSubTypeOrder, and Create assembles a SimpleClientEditor with default
 * values, four field groups and three actions. The enum registration has to happen before Create,
 * because Create reads those registered names and identifiers into the interval-order field. Each
 * field addresses a member of FlexRuleInterval by name, with dotted names reaching into its nested
 * start and end ranges. Create returns the result of CreateItemDescription on the assembled
 * editor, not the editor object itself.
 */
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Flex.Base;
using System.Xml;
using PRITANEX.Shared;

namespace LanvoTo.Rule.Flex
{
    /// <summary>
    /// Holds no instance state; each call to Create builds a new, independent editor description,
    /// so calling it more than once does not share or change earlier results.
    /// </summary>
    public class FlexRuleIntervalEditor
    {
        /// <summary>
        /// The runtime runs this once, before the first instance of the class is created, so the
        /// enum names exist by the time Create reads them back through LocalizedEnum.GetNames and
        /// GetIdentifiers.
        /// </summary>
        static FlexRuleIntervalEditor()
        {
            // Maps each of the four IntervalSubTypeOrder members to a display string; a member
            // missing here would probably have no registered name when the interval-order field
            // lists its values.
            LocalizedEnum.RegisterType<IntervalSubTypeOrder>(new Dictionary<IntervalSubTypeOrder, string>
            {
                { IntervalSubTypeOrder.All, "Alla" },
                { IntervalSubTypeOrder.First, "Första" },
                { IntervalSubTypeOrder.Last, "Sista" },
                { IntervalSubTypeOrder.Other, "Övriga" }
            });
        }

        /// <summary>
        /// uriEditor is stored only as the editor's ComponentUri; every other setting is fixed in
        /// this method, so the caller chooses where the editor lives but not how it looks.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Passes the configuration, header, interval and range types to RegistrateExtraTypes
            // before the editor is built, including FlexRuleRangeXmlCoded, the nested type behind
            // the dotted StartInterval and EndInterval field names.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(FlexRuleConfiguration), typeof(FlexRuleConfigurationHeader), typeof(FlexRuleInterval), typeof(FlexRuleRangeXmlCoded) });
            // Each visible text is set twice, as a literal and as a TextId key; the literal is the
            // fixed text and the key is the lookup name for a translated one.
            SimpleClientEditor instance = new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Flexintervall",
                CaptionTextId = "Text_Editor_FlexRuleInterval_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = new ToItemName(delegate (object o) { return new TSString("Flexintervall"); }),
                NewDefaultValues = new NewDefaultValues(delegate (object o) 
                { 
                    // The delegate assumes o is a FlexRuleInterval; any other object makes the
                    // as-cast yield null, and the next assignment then throws a
                    // NullReferenceException.
                    FlexRuleInterval fri = o as FlexRuleInterval; 
                    // Clears the hidden identity field, so a new interval starts with no id of its
                    // own.
                    fri.dummyId = null;
                    // The flex amounts are stored as strings in ISO 8601 duration form;
                    // XmlConvert.ToString turns 30 minutes into "PT30M", so the start range
                    // defaults to 30 minutes either way, well inside the 0 to 10 hour limits set
                    // for these fields below.
                    fri.StartInterval = new FlexRuleRangeXmlCoded()
                    {
                       plusFlex = XmlConvert.ToString(TimeSpan.FromMinutes(30)),
                       minusFlex = XmlConvert.ToString(TimeSpan.FromMinutes(30))
                    };
                    
                    // The end range defaults are deliberately unequal: plus 29 minutes becomes
                    // "PT29M" and minus 31 minutes becomes "PT31M", so a new interval shows two
                    // different end values.
                    fri.EndInterval = new FlexRuleRangeXmlCoded()
                    {
                        plusFlex = XmlConvert.ToString(TimeSpan.FromMinutes(29)),
                        minusFlex = XmlConvert.ToString(TimeSpan.FromMinutes(31))
                    };
                    
                    // All is the default order, one of the four members registered in the static
                    // constructor.
                    fri.intervalOrder = IntervalSubTypeOrder.All;
                    // Both interval-type references start empty; only these two are reset here,
                    // while the plus and minus result references are left as the object already
                    // holds them.
                    fri.IntervalSubTypeIdParent = null;
                    // The delegate changes the object it was given and returns that same instance,
                    // not a copy.
                    fri.IntervalSubTypeIdFlex = null;
                    // Returning fri hands the prepared object back to whichever caller invoked
                    // NewDefaultValues.
                    return fri; 
                }),
                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    #region Group 1 - Flex interval description
                    new SimpleClientEditorFieldGroup
                    {
                        // The first group holds the hidden identity, the two required
                        // interval-type references and the order choice. Unlike the references in
                        // the last group, neither reference here sets Nullable.
                        GroupName = "Intervall inställningar för flex",
                        GroupNameTextId = "Text_Editor_FlexRuleInterval_GroupName_FlexIntervalSettings",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // dummyId is declared as a hidden TSInt32 marked IsIdentity, so it
                                // serves as the row key without being shown; its field name must
                                // match the member cleared in the default-values delegate.
                                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                                FieldName = "dummyId", 
                                TSValueTypeName = typeof(TSInt32).ToString(),
                                ValueDescription = new Int32ValueDescription{
                                Hidden = true,
                                IsIdentity = true    
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                                FieldName = "IntervalSubTypeIdParent",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).ToString(),
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Label = "Intervall med flex",
                                    One2Many = true,
                                    Predicate = new PredicateCollection( new Relation[] { new Relation("IntervalSubTypeIdParent", "Id") }),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexRuleInterval_IntervalSubTypeIdParent",
                                    ToolTipTextId = "Text_Editor_FlexRuleInterval_IntervalSubTypeIdParent_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                                FieldName = "IntervalSubTypeIdFlex",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).ToString(),
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Label = "Flex intervall",
                                    One2Many = true,
                                    Predicate = new PredicateCollection( new Relation[] { new Relation("IntervalSubTypeIdFlex", "Id") }),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexRuleInterval_IntervalSubTypeIdFlex",
                                    ToolTipTextId = "Text_Editor_FlexRuleInterval_IntervalSubTypeIdFlex_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                                FieldName = "intervalOrder",
                                TSValueTypeName = typeof(TSEnum).ToString(),
                                ValueDescription = new EnumValueDescription
                                {
                                    ToolTip = "toolTip",
                                    Label = "Berörda intervall (om flera av samma typ)",
                                    Values = new List<string>(LocalizedEnum.GetNames(typeof(IntervalSubTypeOrder))),
                                    ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(IntervalSubTypeOrder))),
                                    ValueTextDomain = FlexBaseRuleEnumsTxt.ResourceManager.BaseName,
                                    LabelTextId = "Text_Editor_FlexRuleInterval_IntervalOrder",
                                    ToolTipTextId = "Text_Editor_FlexRuleInterval_IntervalOrder_ToolTip"
                                }
                            },
                        }
                    },
                    #endregion

                     #region Group 2 - Flex interval start settings
                    new SimpleClientEditorFieldGroup
                    {
                        GroupName = "Flexintervall för intervallets början",
                        GroupNameTextId = "Text_Editor_FlexRuleInterval_GroupName_FlexIntervalStartInterval",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {                            
                            new SimpleClientEditorFieldDescription
                            {
                                // Field names here are dotted paths, StartInterval.plusFlex and
                                // StartInterval.minusFlex, into the FlexRuleRangeXmlCoded object.
                                // Each is edited as a TSTimeSpan limited to 0 to 10 hours, even
                                // though the underlying members hold XmlConvert duration strings.
                                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                                FieldName = "StartInterval.plusFlex",
                                TSValueTypeName = typeof(TSTimeSpan).ToString(),
                                ValueDescription = new TimeSpanValueDescription
                                {
                                    Label = "Plus flex",
                                    Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                    Max = new TSTimeSpan(TimeSpan.FromHours(10)),
                                    LabelTextId = "Text_Editor_FlexRuleInterval_StartInterval_PlusFlex",
                                    ToolTipTextId = "Text_Editor_FlexRuleInterval_StartInterval_PlusFlex_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                                FieldName = "StartInterval.minusFlex",
                                TSValueTypeName = typeof(TSTimeSpan).ToString(),
                                ValueDescription = new TimeSpanValueDescription
                                {
                                    Label = "Minus flex",
                                    Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                    Max = new TSTimeSpan(TimeSpan.FromHours(10)),
                                    LabelTextId = "Text_Editor_FlexRuleInterval_StartInterval_MinusFlex",
                                    ToolTipTextId = "Text_Editor_FlexRuleInterval_StartInterval_MinusFlex_ToolTip"
                                }
                            },
                        }
                    },
                    #endregion

                    #region Group 3 - Flex interval end settings
                    new SimpleClientEditorFieldGroup
                    {
                        GroupName = "Flexintervall för intervallets slut",
                        GroupNameTextId = "Text_Editor_FlexRuleInterval_GroupName_FlexIntervalEndInterval",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {                               
                            new SimpleClientEditorFieldDescription
                            {
                                // Mirrors the start group for EndInterval with the same 0 to 10
                                // hour limits; the defaults of 29 and 31 minutes fall inside that
                                // range.
                                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                                FieldName = "EndInterval.plusFlex",
                                TSValueTypeName = typeof(TSTimeSpan).ToString(),
                                ValueDescription = new TimeSpanValueDescription
                                {
                                    Label = "Plus flex",
                                    Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                    Max = new TSTimeSpan(TimeSpan.FromHours(10)),
                                    LabelTextId = "Text_Editor_FlexRuleInterval_EndInterval_PlusFlex",
                                    ToolTipTextId = "Text_Editor_FlexRuleInterval_EndInterval_PlusFlex_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                                FieldName = "EndInterval.minusFlex",
                                TSValueTypeName = typeof(TSTimeSpan).ToString(),
                                ValueDescription = new TimeSpanValueDescription
                                {
                                    Label = "Minus flex",
                                    Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                    Max = new TSTimeSpan(TimeSpan.FromHours(10)),
                                    LabelTextId = "Text_Editor_FlexRuleInterval_EndInterval_MinusFlex",
                                    ToolTipTextId = "Text_Editor_FlexRuleInterval_EndInterval_MinusFlex_ToolTip"
                                }
                            },
                        }
                    },
                    #endregion

                    #region Group 4 - Flex interval result flex intervals
                    new SimpleClientEditorFieldGroup
                    {
                        GroupName = "Schemaintervall för resulterande flex",
                        GroupNameTextId = "Text_Editor_FlexRuleInterval_GroupName_ResultFlexScheduleInterval",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // The two result references, for plus flex and minus flex, are the
                                // only ones marked Nullable, so either can be left empty. Each
                                // uses a Predicate that pairs its own field name with "Id" on the
                                // referenced schedule interval type, in the same way as the
                                // references in the first group.
                                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                                FieldName = "IntervalSubTypeIdPlusFlex",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).ToString(),
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Label = "Plus-Flex intervall",
                                    Nullable = true,
                                    One2Many = true,
                                    Predicate = new PredicateCollection( new Relation[] { new Relation("IntervalSubTypeIdPlusFlex", "Id") }),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexRuleInterval_IntervalSubTypeIdPlusFlex",
                                    ToolTipTextId = "Text_Editor_FlexRuleInterval_IntervalSubTypeIdPlusFlex_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(FlexRuleInterval).ToString(),
                                FieldName = "IntervalSubTypeIdMinusFlex",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(TSRef).ToString(),
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Label = "Minus-Flex intervall",
                                    Nullable = true,
                                    One2Many = true,
                                    Predicate = new PredicateCollection( new Relation[] { new Relation("IntervalSubTypeIdMinusFlex", "Id") }),
                                    ToolTip = "Intervall",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_FlexRuleInterval_IntervalSubTypeIdMinusFlex",
                                    ToolTipTextId = "Text_Editor_FlexRuleInterval_IntervalSubTypeIdMinusFlex_ToolTip"
                                }
                            },
                        }
                    }
                    #endregion
                },
                ActionList = new List<ActionDescription>
                {
                    new ActionDescription
                    {
                        // All three actions set ActOnPreloaded; they differ only in their group,
                        // Actions for creating a new flex interval, ActionsPersist for saving and
                        // ActionsDestructive for deleting, which separates the destructive delete
                        // from the other two.
                        Label = "Nytt flexintervall",
                        LabelTextId =  "Text_Editor_FlexRuleInterval_New",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Actions
                    },
                    new ActionDescription
                    {
                        Label = "Spara",
                        LabelTextId =  "Text_Editor_FlexRuleInterval_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.ActionsPersist
                    },
                    new ActionDescription
                    {
                        Label = "Ta bort",
                        LabelTextId =  "Text_Editor_FlexRuleInterval_Delete",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.ActionsDestructive
                    }
                }
            };
            // The configured instance itself is not returned; the caller gets whatever
            // CreateItemDescription builds from it, so anything set on the instance after this
            // line would not reach the caller.
            return instance.CreateItemDescription();
        }
    }
}
