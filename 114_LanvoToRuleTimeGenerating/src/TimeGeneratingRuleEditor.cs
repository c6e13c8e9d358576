/*
 * Describes the generic editor that creates and updates a TimeGeneratingRuleConfiguration. Create
 * registers the configuration types and returns an item description. That description has one
 * field group whose field names are dot paths into the Header, a default-value delegate for new
 * items, a fixed item name and one save action. The reference maps attached to the account and
 * date set fields are the same maps TimeGeneratingRule's constructor uses to remap those ids.
 * TimeAmount defaults to the XML duration text that the rule parses.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using LanvoTo.Items.Rubberband;

using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.TimeGenerating
{
    class TimeGeneratingRuleEditor
    {
        /// <summary>
        /// Ignores its argument, so every item shows the same fixed name, which is also the editor
        /// caption.
        /// </summary>
        static ToItemName nameWithSimpleName = delegate(Object eo)
        {
            return new TSString("Allmän tidgenererings regel");
        };

        /// <summary>
        /// Supplies values only for a brand-new item; any non-null argument throws
        /// NotSupportedException.
        /// </summary>
        static NewDefaultValues getDefaultSimpleValue = delegate(Object eo)
        {
            if (eo == null)
            {
                // ResultAccountId and DateInterval start unset and CalcOrder starts at 0.
                // TimeAmount becomes "PT0S", the XML form of a zero TimeSpan, which
                // XmlConvert.ToTimeSpan reads back as TimeSpan.Zero.
                return new TimeGeneratingRuleConfiguration() 
                { 
                    Header = new TimeGeneratingRuleConfigurationHeader
                    {
                        Description = "<Beskrivning>",
                        ResultAccountId = null,
                        CalcOrder = 0,
                        TimeAmount = XmlConvert.ToString(new TimeSpan(0, 0, 0)),
                        DateInterval = null
                    }
                };
            }
            else
            {
                throw new NotSupportedException();
            }
        };

        /// <summary>
        /// Called from the control's GetConfigurationEditor with UriEditor plus "/Configuration";
        /// each call registers the types again and builds a fresh description.
        /// </summary>
        public LanvoTo.Items.Rubberband.SimpleClientEditor Create(String uriEditor)
        {
            // Both the configuration and its nested Header type are registered before the
            // description is built, since the field names below reach into Header.
            RegistrateExtraTypes.Registrate(typeof(TimeGeneratingRuleConfiguration));
            RegistrateExtraTypes.Registrate(typeof(TimeGeneratingRuleConfigurationHeader));

            // Every ResourceTypeName string here and in the fields equals the full name of
            // TimeGeneratingRuleConfiguration. Renaming that class or its namespace means updating
            // these strings by hand.
            SimpleClientEditor
                s = new SimpleClientEditor()
                {
                    ComponentUri = uriEditor,
                    Caption = "Allmän tidgenererings regel",
                    CaptionTextId = "Text_Editor_TimeGeneratingRuleConfiguration_Caption",
                    DescriptionName = new StringValueDescription(),
                    ItemName = TimeGeneratingRuleEditor.nameWithSimpleName,
                    NewDefaultValues = TimeGeneratingRuleEditor.getDefaultSimpleValue,
                    ResourceTypeName = "LanvoTo.Rule.TimeGenerating.TimeGeneratingRuleConfiguration",
                    FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                    {
                        new SimpleClientEditorFieldGroup()
                        {
                            // A single group, shown expanded, holds all five fields; its name and
                            // tooltip also carry text ids.
                            GroupName = "Inställningar",
                            GroupNameTextId = "Text_Editor_TimeGeneratingRuleConfiguration_GroupName",
                            ToolTipTextId = "Text_Editor_TimeGeneratingRuleConfiguration_GroupName_ToolTip",
                            ToolTip = "Inställningar",
                            Collapsed = false,
                            FieldList = new List<SimpleClientEditorFieldDescription>()
                            {
                                new SimpleClientEditorFieldDescription()
                                {
                                    // Each FieldName is a path into the configuration. Description
                                    // takes 0 to 1024 characters and may be null. ResultAccountId
                                    // is a reference into the time-account register, tagged with
                                    // AccountMap and related by Header.ResultAccountId to Id.
                                    // TimeAmount is edited as a TSTimeSpan between 0 and 10000
                                    // hours, although the field itself is a string. DateInterval
                                    // is tagged with NamedPeriodMap. CalcOrder runs from 0 to
                                    // 100000 with default 0 and is the value GetOrder returns.
                                    ResourceTypeName = "LanvoTo.Rule.TimeGenerating.TimeGeneratingRuleConfiguration",
                                    FieldName = "Header.Description",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                    ValueDescription = new StringValueDescription()
                                    {
                                        Label = "Beskrivning",
                                        MaxLen = 1024,
                                        MinLen = 0,
                                        Nullable = true,
                                        ToolTip = "En rooooolig tooltip",
                                        LabelTextId = "",
                                        ToolTipTextId = ""
                                    }
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeGenerating.TimeGeneratingRuleConfiguration",
                                    FieldName = "Header.ResultAccountId",
                                    FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSRef", 
                                    ValueDescription = new ReferenceValueDescription()
                                    {
                                        Label = "Resultat konto",
                                        One2Many = true,
                                        Predicate = new PredicateCollection
                                        (
                                            new Relation("Header.ResultAccountId", "Id")
                                        ),
                                        ToolTip = "Anger vilket konto som används för resultatet.",
                                        Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
                                        LabelTextId = "Text_Editor_TimeGeneratingRuleConfiguration_Header_ResultAccountId",
                                        ToolTipTextId = "Text_Editor_TimeGeneratingRuleConfiguration_Header_ResultAccountId_ToolTip"
                                    }
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeGenerating.TimeGeneratingRuleConfiguration",
                                    FieldName = "Header.TimeAmount",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan", 
                                    ValueDescription = new TimeSpanValueDescription()
                                    {
                                        Label = "Tidsmängd",
                                        Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                        Max = new TSTimeSpan(TimeSpan.FromHours(10000)),
                                        LabelTextId = "Text_Editor_TimeGeneratingRuleConfiguration_Header_TimeAmount",
                                        ToolTipTextId = "Text_Editor_TimeGeneratingRuleConfiguration_Header_TimeAmount_ToolTip"
                                    }
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeGenerating.TimeGeneratingRuleConfiguration",
                                    FieldName = "Header.DateInterval",
                                    FieldName_ReferenceMap = ReferenceMapCollection.NamedPeriodMap,
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSDateSet",
                                    ValueDescription = new DateSetValueDescription()
                                    {
                                        Label = "Datumregel",
                                        LabelTextId = "Text_Editor_TimeGeneratingRuleConfiguration_Header_DateSet",
                                        ToolTip = "Ange för vilka datum som intervalltypen gäller.",
                                        ToolTipTextId = "Text_Editor_TimeGeneratingRuleConfiguration_Header_DateSet_ToolTip",
                                        NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod"
                                    }
                                },
                                new SimpleClientEditorFieldDescription()
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeGenerating.TimeGeneratingRuleConfiguration",
                                    FieldName = "Header.CalcOrder",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                    ValueDescription = new Int32ValueDescription()
                                    {
                                        Label = "Beräkningsordning",
                                        Default = new TSInt32(0),
                                        ToolTip = "Anger i vilken ordning som de olika reglerna skall behandlas, lägre värde behandlas före högre värde.",
                                        Max = new TSInt32(100000),
                                        Min = new TSInt32(0),
                                        LabelTextId = "Text_Editor_TimeGeneratingRuleConfiguration_Header_CalcOrder",
                                        ToolTipTextId = "Text_Editor_TimeGeneratingRuleConfiguration_Header_CalcOrder_ToolTip"
                                    }
                                }                                
                            }
                        }
                    },
                    ActionList = new List<ActionDescription>()
                    {
                        new ActionDescription()
                        {
                            // The only action is a save in the create_update group, with
                            // ActOnPreloaded set.
                            Label = "Spara",
                            LabelTextId = "",
                            ActOnPreloaded = true,
                            Group = ActionDescription.ActionGroup.create_update
                        }
                    }
                };

            // Returns what CreateItemDescription builds from s; GetConfigurationEditor then sets
            // DefaultTextDomain on the result.
            return s.CreateItemDescription();
        }
    }


}
