/*
 * Builds the editor description for a time bank rule configuration. Create registers the three
 * rule types, then returns a SimpleClientEditor finished by CreateItemDescription. Its single
 * field group lists the configuration's header fields and its list of terms. The two static
 * delegates supply the item's display name and the starting values for a new configuration; they
 * are handed to the editor, not called here. Terms are edited by a separate editor passed in as
 * termEditor, which is wired in twice: as the ChildEditor of the terms field, whose GetChildValues
 * reads the terms array, and, when not null, as a detailed child editor addressed by its
 * ComponentUri. A caller that wants terms editable builds the term editor first and passes it in;
 * passing null leaves the terms field with no child editor and the detailed-child list empty.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.TimeBank
{
    /// <summary>
    /// Holds no instance state: each Create call builds a new description from the static delegates
    /// and its two arguments.
    /// </summary>
    public class TimeBankRuleEditor
    {
        /// <summary>
        /// Naming delegate for the editor; it ignores its argument and returns the same fixed text
        /// for every configuration, so all rules show under one name.
        /// </summary>
        private static ToItemName ToItemName =
            (r) =>
            {
                return new TSString("Tidbanksregel");
            };

        /// <summary>
        /// Supplies the starting values for a new configuration. Only the null-argument case
        /// produces a value, so the editor can create a rule from nothing but cannot derive
        /// defaults from an existing one.
        /// </summary>
        static NewDefaultValues NewDefaultValues =
            (r) =>
            {
                if(r == null)
                {
                    // Starts with dummyId 1, a placeholder description and no result interval. The
                    // terms array is empty rather than null, so GetChildValues and any other
                    // reader of terms sees zero elements.
                    return new TimeBankRuleConfiguration
                    {
                        dummyId = 1,
                        Header = new TimeBankRuleConfigurationHeader
                        {
                            Description = "<Beskrivning>",
                            IntervalSubTypeIdResult = null,
                        }, 
                        terms = new TimeBankRuleTerm[0],
                    };
                }
                else
                {
                    // Any non-null argument ends here with NotSupportedException instead of a
                    // configuration.
                    throw new NotSupportedException();
                }
            };

        /// <summary>
        /// uriEditor becomes ComponentUri and termEditor may be null; the result is whatever
        /// CreateItemDescription produces from the assembled SimpleClientEditor. Only a Save action
        /// is offered here, while new and delete actions are defined on the term editor.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor termEditor)
        {
            // Registers the configuration, its header and its term type before the description is
            // built; TimeBankRuleTermEditor.Create registers the same three types.
            RegistrateExtraTypes.Registrate(typeof(TimeBankRuleConfiguration));
            RegistrateExtraTypes.Registrate(typeof(TimeBankRuleConfigurationHeader));
            RegistrateExtraTypes.Registrate(typeof(TimeBankRuleTerm));

            // Every FieldName below is a dotted path string into TimeBankRuleConfiguration, and
            // ResourceTypeName is a type-name string. The compiler checks neither, so renaming a
            // member or moving the class needs the matching strings updated by hand.
            return
                new SimpleClientEditor
                {
                    ComponentUri = uriEditor,
                    Caption = "Tidbanksregel",
                    CaptionTextId = "Text_Editor_TimeBankRuleConfiguration_Caption",
                    DescriptionName = new StringValueDescription(),
                    ItemName = ToItemName,
                    NewDefaultValues = NewDefaultValues,
                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleConfiguration",
                    FieldGroupList = new List<SimpleClientEditorFieldGroup>
                    {
                        new SimpleClientEditorFieldGroup
                        {
                            // The one group holds every field: hidden identity, the description (0
                            // to 1024 characters, may be null), and the result interval reference,
                            // whose predicate matches Header.IntervalSubTypeIdResult to the
                            // interval's Id. Three flags default to false, calcOrder is limited to
                            // 0 through 100000 with default 0, and the terms list is hidden.
                            GroupName = "Intervall som styr övertiden",
                            GroupNameTextId = "Text_Editor_TimeBankRuleConfiguration_GroupName",
                            ToolTip = "Kontraktstyper",
                            Collapsed = false,   
                            FieldList = new List<SimpleClientEditorFieldDescription>
                            {
                                new SimpleClientEditorFieldDescription
                                {
                                    // dummyId is hidden and marked as the identity; new
                                    // configurations get 1 from NewDefaultValues.
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleConfiguration",
                                    FieldName = "dummyId",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                    ValueDescription =
                                         new Int32ValueDescription
                                         {
                                             Hidden = true,
                                             IsIdentity = true,
                                         }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleConfiguration",
                                    FieldName = "Header.Description",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                    ValueDescription =
                                         new StringValueDescription
                                         {
                                             Label = "Beskrivning",
                                             MaxLen = 1024,
                                             MinLen = 0,
                                             Nullable = true,
                                             ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                             LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Header_Description",
                                             ToolTipTextId = "Text_Editor_TimeBankRuleConfiguration_Heade_Description_ToolTip",
                                         }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleConfiguration",
                                    FieldName = "Header.IntervalSubTypeIdResult",
                                    FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                    ValueDescription =
                                        new ReferenceValueDescription
                                        {
                                            Label = "Resulterande schemaintervall",
                                            One2Many = true,
                                            Predicate = new PredicateCollection(new Relation("Header.IntervalSubTypeIdResult","Id")),
                                            ToolTip = "Anger vilket intervall som används för resultatet.",
                                            Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                            LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Header_IntervalSubTypeIdResult",
                                            ToolTipTextId = "Text_Editor_TimeBankRuleConfiguration_Heade_IntervalSubTypeIdResult_ToolTip",
                                        }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleConfiguration",
                                    FieldName = "Header.intervalsFromEffectiveSchema",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                    ValueDescription =
                                        new BoolValueDescription
                                        {
                                            Label = "Ta intervallen från det effektiva schemat",
                                            ToolTip = "Används för bestämning av avrundningsintervall vid övertid.",
                                            Default = new TSBool(false),
                                            LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Header_IntervalsFromEffectiveSchema",
                                            ToolTipTextId = "Text_Editor_TimeBankRuleConfiguration_Heade_IntervalsFromEffectiveSchema_ToolTip",
                                        }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleConfiguration",
                                    FieldName = "Header.isSchemIntervalOvertimeBorder",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                    ValueDescription =
                                        new BoolValueDescription
                                        {
                                            Label = "Heltidsmått vid bestämning av övertid.",
                                            ToolTip = "Används vid bestämning av om heltidsmåttet är uppnått vid beräkning av övertid.",
                                            Default = new TSBool(false),
                                            LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Header_IsSchemIntervalOvertimeBorder",
                                            ToolTipTextId = "Text_Editor_TimeBankRuleConfiguration_Heade_IsSchemIntervalOvertimeBorder_ToolTip",
                                        }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleConfiguration",
                                    FieldName = "Header.isSchemIntervalPartTimeOvertimeBorder",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                    ValueDescription =
                                        new BoolValueDescription
                                        {
                                            Label = "Heltidsmått vid bestämning av mertid.",
                                            ToolTip = "Används vid bestämning av om heltidsmåttet är uppnått vid beräkning av mertid.",
                                            Default = new TSBool(false),
                                            LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Header_IsSchemIntervalPartTimeOvertimeBorder",
                                            ToolTipTextId = "Text_Editor_TimeBankRuleConfiguration_Heade_IsSchemIntervalPartTimeOvertimeBorder_ToolTip",
                                        }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleConfiguration",
                                    FieldName = "Header.calcOrder",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                    ValueDescription =
                                         new Int32ValueDescription
                                         {
                                             Label = "Beräkningsordning",
                                             Default = new TSInt32(0),
                                             ToolTip = "Anger i vilken ordning som de olika reglerna skall behandlas, lägre värde behandlas före högre värde.",
                                             Max = new TSInt32(100000),
                                             Min = new TSInt32(0),
                                             LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Header_CalcOrder",
                                             ToolTipTextId = "Text_Editor_TimeBankRuleConfiguration_Heade_CalcOrder_ToolTip",
                                         }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleConfiguration",
                                    FieldName = "terms",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                    KeyValueList = "terms",
                                    GetChildValues =
                                        (r) =>
                                        {
                                            // Copies the terms array into a List<object> for the
                                            // child editor, keeping array order. The cast assumes
                                            // r is a TimeBankRuleConfiguration and throws
                                            // InvalidCastException for any other type.
                                            List<object> res = new List<object>();
                                            // A null terms array yields an empty list, so terms
                                            // set to null and terms with zero elements both give
                                            // Count 0; with two terms the list holds those two in
                                            // array order.
                                            if(!ReferenceEquals(((TimeBankRuleConfiguration)r).terms, null))
                                            {
                                                foreach(TimeBankRuleTerm t in ((TimeBankRuleConfiguration)r).terms)
                                                {
                                                    res.Add(t);
                                                }
                                            }
                                            return res;
                                        },
                                    ChildEditor = termEditor, 
                                    ValueDescription =
                                        new ReferenceValueDescription
                                        {
                                            Hidden = true,
                                            Predicate = new PredicateCollection()
                                        }
                                },
                            }
                        },
                    },
                    DetailedChildEditors =
                        termEditor == null ? 
                        new List<ReferenceValueDescription>
                        {
                        }
                        :
                        new List<ReferenceValueDescription>
                        {
                            new ReferenceValueDescription
                            {
                                // Reading termEditor.ComponentUri is why this entry sits behind
                                // the null test above. The URI ties the entry to the editor passed
                                // to Create, and its KeyValueList matches the key of the terms
                                // field.
                                Uri = termEditor.ComponentUri,
                                KeyValueList = "terms",
                                One2Many = true,
                                Predicate = new PredicateCollection()
                            }
                        },
                    ActionList = new List<ActionDescription>
                    {
                        new ActionDescription { Label = "Spara", LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Save", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.SaveGroup }
                    },
                }.CreateItemDescription();
        }
    }
}
