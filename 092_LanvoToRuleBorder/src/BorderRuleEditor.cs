/*
 * Builds the client editor description for a border rule configuration. Create registers the
 * configuration types and fills a SimpleClientEditor with a caption, a default-value factory, one
 * field group and a save action. It then returns the item description built from that editor.
 * Field entries address BorderRuleConfiguration members by dotted path, so renaming a field there
 * requires the matching FieldName here. The reference-map names given for the sub-type id and the
 * date set are the same maps BorderRule uses when remapping those values.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Border
{
    public class BorderRuleEditor
    {
        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor termEditor)
        {
            // The outer configuration type and its nested header type are each registered in a
            // separate call before the editor is built.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BorderRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(BorderRuleConfigurationHeader) });
                        
            // ResourceTypeName here and in each field entry must equal the full name of
            // BorderRuleConfiguration.
            var item = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,  
                Caption = "Avstämningspunkt",
                CaptionTextId = "Text_Editor_BorderRuleConfiguration_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = new ToItemName((object value) => { return new TSString("Avstämningspunkt"); }),
                NewDefaultValues = new NewDefaultValues((object value) =>
                {
                    // Only a null value is supported. It yields a configuration with dummyId 1, a
                    // placeholder description, no sub-type id and no date set; any other value
                    // throws NotImplementedException. Until an interval type is picked,
                    // BorderRule's cast of IntervalSubTypeIdBorder would throw.
                    if (value == null)
                    {
                        var defaultConfig = new BorderRuleConfiguration()
                        {
                            dummyId = 1,
                            Header = new BorderRuleConfigurationHeader()
                            {
                                Description = "<Beskrivning>",
                                IntervalSubTypeIdBorder = null
                            },
                        };

                        return defaultConfig;
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                }),
                ResourceTypeName = "LanvoTo.Rule.Border.BorderRuleConfiguration",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                                {
                                    new SimpleClientEditorFieldGroup()
                                    {
                                        // The group's visible name comes from GroupNameTextId. Its
                                        // fields are dummyId as a hidden identity, the description
                                        // (0 to 1024 characters, nullable), the sub-type id as a
                                        // reference resolved through the schedule-interval-type
                                        // map, and the border date set whose named periods use the
                                        // named-period map.
                                        GroupName = "",
                                        GroupNameTextId = "Text_Editor_BorderRuleConfiguration_GroupName",
                                        ToolTip = "",
                                        Collapsed = false,
                                        FieldList = new List<SimpleClientEditorFieldDescription>()
                                        {
                                            new SimpleClientEditorFieldDescription() { ResourceTypeName = "LanvoTo.Rule.Border.BorderRuleConfiguration", FieldName = "dummyId", TSValueTypeName = "PRITANEX.Shared.Items.TSInt32" ,ValueDescription = new Int32ValueDescription() { Hidden = true, IsIdentity = true}},
                                            new SimpleClientEditorFieldDescription() { ResourceTypeName = "LanvoTo.Rule.Border.BorderRuleConfiguration", FieldName = "Header.Description", TSValueTypeName = "PRITANEX.Shared.Items.TSString" ,ValueDescription = new StringValueDescription() { Label = "Beskrivning",MaxLen = 1024, MinLen = 0, Nullable = true,ToolTip = "Skriv en text som ger bra stöd för minnet!",LabelTextId = "Text_Editor_BorderRuleConfiguration_Header_Description",ToolTipTextId = "Text_Editor_BorderRuleConfiguration_Header_Description_ToolTip" }},
                                            new SimpleClientEditorFieldDescription() { ResourceTypeName = "LanvoTo.Rule.Border.BorderRuleConfiguration", FieldName = "Header.IntervalSubTypeIdBorder",FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap, TSValueTypeName = "PRITANEX.Shared.Items.TSRef" ,ValueDescription = new ReferenceValueDescription() { Label = "Schemintervall för avstämingspunkt",One2Many = true,Predicate = new PredicateCollection(new Relation("Header.IntervalSubTypeIdBorder", "Id")),ToolTip = "Anger schemaintervall för avstämningspunkt",Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", LabelTextId = "Text_Editor_BorderRuleConfiguration_Header_IntervalSubTypeIdBorder",ToolTipTextId = "Text_Editor_BorderRuleConfiguration_Header_IntervalSubTypeIdBorder_ToolTip"}},
                                            new SimpleClientEditorFieldDescription() { ResourceTypeName = "LanvoTo.Rule.Border.BorderRuleConfiguration", FieldName = "Header.borderRule", FieldName_ReferenceMap = ReferenceMapCollection.NamedPeriodMap,TSValueTypeName = "PRITANEX.Shared.Items.TSDateSet" ,ValueDescription = new DateSetValueDescription() { Label = "Regel för avstämingsperioden", ToolTip = "Anger en datumregel för avstämningsperioder.",NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod",LabelTextId = "Text_Editor_BorderRuleConfiguration_Header_BorderRule" ,ToolTipTextId = "Text_Editor_BorderRuleConfiguration_Header_BorderRule_ToolTip"}},
                                        }
                                    }
                                },
                DetailedChildEditors = new List<ReferenceValueDescription>(),   
                ActionList = new List<ActionDescription>(){
                    new ActionDescription(){Label = "Spara", LabelTextId = "Text_Editor_BorderRuleConfiguration_Save",ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Upper },     
                },
            };

            // Callers get the description produced by CreateItemDescription, not the configured
            // SimpleClientEditor itself.
            return item.CreateItemDescription();
        }
    }
}
