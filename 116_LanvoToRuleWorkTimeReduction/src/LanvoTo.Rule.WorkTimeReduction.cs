namespace LanvoTo.Rule.WorkTimeReduction
{
    using PRITANEX.Shared.Items;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Xml;
    using LanvoTo.Items.Rubberband;

    public class WorkTimeReductionRuleEditor
    {
        public SimpleClientEditor Create(string uriEditor)
        {
            SimpleClientEditor itemDescription;
            RegistrateExtraTypes.Registrate(new Type[] {
                typeof(WorkTimeReductionRuleConfiguration),
                typeof(WorkTimeReductionRuleConfigurationHeader)
            });
            SimpleClientEditor editor = new SimpleClientEditor {
                ComponentUri = uriEditor,
                Caption = "Regel för arbetstidsförkortning ",
                CaptionTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = r => new TSString("Arbetstidsförkortning"),
                NewDefaultValues = r => r == null ? new WorkTimeReductionRuleConfiguration {
                    dummyId = 1,
                    Header = new WorkTimeReductionRuleConfigurationHeader {
                        Description = "<Beskrivning>",
                        IntervalSubTypeIdReferenceHours = null,
                        IntervalSubTypeIdQualifyingHours = null,
                        IntervalSubTypeIdReusltingHours = null,
                        timeReductionXMLCoded = XmlConvert.ToString(new TimeSpan(0, 0x5e, 0)),
                        periodLengthXMLCoded = XmlConvert.ToString(new TimeSpan(40, 0, 0))
                    }
                } : new WorkTimeReductionRuleConfiguration()
                ,
                ResourceTypeName = "LanvoTo.Rule.WorkTimeReduction.WorkTimeReductionRuleConfiguration",
                FieldGroupList = new List<SimpleClientEditorFieldGroup> { 
                    new SimpleClientEditorFieldGroup { 
                        GroupName = "Inställningar arbetstidsförkortning",
                        GroupNameTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_GroupName",
                        ToolTip = "",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription> { 
                            new SimpleClientEditorFieldDescription { 
                                ResourceTypeName = "LanvoTo.Rule.WorkTimeReduction.WorkTimeReductionRuleConfiguration",
                                FieldName = "dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription { 
                                    Hidden = true,
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription { 
                                ResourceTypeName = "LanvoTo.Rule.WorkTimeReduction.WorkTimeReductionRuleConfiguration",
                                FieldName = "Header.Description",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription { 
                                    Label = "Beskrivning",
                                    MaxLen = 0x400,
                                    MinLen = 0,
                                    Nullable = true,
                                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                    LabelTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_Description",
                                    ToolTipTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_Description_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription { 
                                ResourceTypeName = "LanvoTo.Rule.WorkTimeReduction.WorkTimeReductionRuleConfiguration",
                                FieldName = "Header.timeReductionXMLCoded",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan",
                                ValueDescription = new PRITANEX.Shared.Items.TimeSpanValueDescription { 
                                    Label = "Arbetstidsförkortning per period",
                                    Min = new TSTimeSpan(TimeSpan.FromHours(0.0)),
                                    Max = new TSTimeSpan(TimeSpan.FromHours(100.0)),
                                    ToolTip = "Anger hur mycket arbetstidsförkortning som utgår per arbetad beräkningsperiod, arbetstidsförkortningen utgår propertionerligt",
                                    LabelTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_TimeReductionXMLCoded",
                                    ToolTipTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_TimeReductionXMLCoded_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription { 
                                ResourceTypeName = "LanvoTo.Rule.WorkTimeReduction.WorkTimeReductionRuleConfiguration",
                                FieldName = "Header.periodLengthXMLCoded",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan",
                                ValueDescription = new PRITANEX.Shared.Items.TimeSpanValueDescription { 
                                    Label = "Period längd",
                                    Min = new TSTimeSpan(TimeSpan.FromHours(0.0)),
                                    Max = new TSTimeSpan(TimeSpan.FromDays(365.0)),
                                    ToolTip = "Anger längden på beräkningsperioden. De vanliga värdena är 40 timmar på beräkningsperioden och 94 minuter på arbetstidsförkortningen.",
                                    LabelTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_PeriodLengthXMLCoded",
                                    ToolTipTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_PeriodLengthXMLCoded_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription { 
                                ResourceTypeName = "LanvoTo.Rule.WorkTimeReduction.WorkTimeReductionRuleConfiguration",
                                FieldName = "Header.IntervalSubTypeIdReferenceHours",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription { 
                                    Label = "Schemaintervall för arbetstidsförkortnings grundande tid",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdReferenceHours", "Id") }),
                                    ToolTip = "",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_IntervalSubTypeIdReferenceHours",
                                    ToolTipTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_IntervalSubTypeIdReferenceHours_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription { 
                                ResourceTypeName = "LanvoTo.Rule.WorkTimeReduction.WorkTimeReductionRuleConfiguration",
                                FieldName = "Header.IntervalSubTypeIdQualifyingHours",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription { 
                                    Label = "Schemaintervall för arbetad tid som ger arbetstidsförkortning",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdQualifyingHours", "Id") }),
                                    ToolTip = "",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_IntervalSubTypeIdQualifyingHours",
                                    ToolTipTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_IntervalSubTypeIdQualifyingHours_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription { 
                                ResourceTypeName = "LanvoTo.Rule.WorkTimeReduction.WorkTimeReductionRuleConfiguration",
                                FieldName = "Header.IntervalSubTypeIdReusltingHours",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription { 
                                    Label = "Utfallen arbetstidsförkortning",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdReusltingHours", "Id") }),
                                    ToolTip = "",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_IntervalSubTypeIdReusltingHours",
                                    ToolTipTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Header_IntervalSubTypeIdReusltingHours_ToolTip"
                                }
                            }
                        }
                    }
                 },
                ActionList = new List<ActionDescription> { new ActionDescription {
                    Label = "Spara",
                    LabelTextId = "Text_Editor_WorkTimeReductionRuleConfiguration_Save",
                    ActOnPreloaded = true,
                    Group = ActionDescription.ActionGroup.KeepClosed
                } }
            };
            return (itemDescription = editor.CreateItemDescription());
        }
    }

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class WorkTimeReductionRuleTxt
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal WorkTimeReductionRuleTxt()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                ResourceManager manager;
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = manager = new ResourceManager("LanvoTo.Rule.WorkTimeReduction.WorkTimeReductionRuleTxt", typeof(WorkTimeReductionRuleTxt).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
