/*
 * Builds the editor description for one mapping item that links an overtime schedule interval type
 * to a called-in interval type. Create registers the involved types and configures a single
 * SimpleClientEditor with a hidden identity field and two reference fields into the schedule
 * interval type map. It adds actions to create, save and delete an item, and returns the result of
 * CreateItemDescription. Its result fits the intervalSubTypeMapEditor parameter of
 * CalledInRuleEditor.Create, whose ComponentUri then links it as the intervalMap child editor.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.CalledIn
{
    public class CalledInRuleMapEditor
    {
        /// <summary>
        /// Skapar en editor för koppling mellan övertids- och inställelseintervall, 
        /// som referar till receiver <paramref name="uriEditor"/>
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Four types are registered, which is one fewer than in the rule editor.
            // CalledInUnitCompensationMap is left out, and this editor does not reference it.
            RegistrateExtraTypes.Registrate(new Type[] { 
                typeof(CalledInRuleConfiguration),
                typeof(CalledInRuleConfigurationHeader),
                typeof(CalledInRuleRegistrationReason),
                typeof(CalledInRuleMap),
            });

            // No Menu is set here, so this editor has no menu entry of its own, unlike the rule
            // editor.
            SimpleClientEditor ce = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Koppling mellan övertids- och inställelseintervall",
                CaptionTextId = "Text_Editor_CalledInRuleMap_Caption",

                DescriptionName = new StringValueDescription(),

                ItemName = r => new TSString("Koppling mellan övertids- och inställelseintervall"),

                NewDefaultValues = delegate(object r)
                {
                    // The argument is treated as a CalledInRuleMap, and the same instance is
                    // changed in place and returned. A new item therefore starts with all three
                    // fields null, whatever values it had before.
                    var r2 = r as CalledInRuleMap;
                    r2.dummyId = null;
                    r2.intervalSubtypeIdExtra = null;
                    r2.intervalSubTypeIdOvertime = null;
                    return r2;
                },
                ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInRuleMap",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // One expanded group holds all three fields. Both references point into
                        // the same schedule interval type map. Each field uses a Relation from its
                        // own field name to "Id".
                        GroupName = "Inställelseintervall",
                        GroupNameTextId = "Text_Editor_CalledInRuleMap_GroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription> 
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // FieldName strings must match member names exactly.
                                // intervalSubtypeIdExtra has a lowercase "t", unlike
                                // intervalSubTypeIdOvertime, and NewDefaultValues uses the same
                                // spellings.
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleMap",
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
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleMap",
                                FieldName="intervalSubTypeIdOvertime",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName="PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription
                                    {
                                        Label = "Schemaintervall övertid",
                                        One2Many = true,
                                        Predicate = new PredicateCollection(new Relation("intervalSubTypeIdOvertime", "Id")),
                                        ToolTip = "Intervall",
                                        Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                        LabelTextId = "Text_Editor_CalledInRuleMap_IntervalSubTypeIdOvertime",
                                        ToolTipTextId = "Text_Editor_CalledInRuleMap_IntervalSubTypeIdOvertime_ToolTip",
                                }
                            }, 
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName= "LanvoTo.Rule.CalledIn.CalledInRuleMap",
                                FieldName="intervalSubtypeIdExtra",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName="PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription
                                    {
                                        Label = "Schemaintervall inställelse",
                                        One2Many = true,
                                        Predicate = new PredicateCollection(new Relation("intervalSubtypeIdExtra", "Id")),
                                        ToolTip = "Intervall",
                                        Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                        LabelTextId = "Text_Editor_CalledInRuleMap_IntervalSubtypeIdExtra",
                                        ToolTipTextId = "Text_Editor_CalledInRuleMap_IntervalSubtypeIdExtra_ToolTip",
                                }
                            }, 
                        }
                    }
                },
                ActionList = new List<ActionDescription>
                {
                    new ActionDescription
                    {
                        // There are three actions. AddChild creates a new mapping, Save stores it
                        // and Delete removes it, and each one runs with ActOnPreloaded set to
                        // true.
                        Label = "Nytt schemintervall för inställelse",
                        LabelTextId = "Text_Editor_CalledInRuleMap_New",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.AddChild,
                    },
                    new ActionDescription
                    {
                        Label = "Spara",
                        LabelTextId = "Text_Editor_CalledInRuleMap_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Save,
                    },
                    new ActionDescription
                    {
                        Label = "Ta bort",
                        LabelTextId = "Text_Editor_CalledInRuleMap_Delete",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Delete,
                    },
                }
            };

            // The caller gets the value of CreateItemDescription, which is what the rule editor
            // receives as intervalSubTypeMapEditor.
            return ce.CreateItemDescription();

        }
    }
}
