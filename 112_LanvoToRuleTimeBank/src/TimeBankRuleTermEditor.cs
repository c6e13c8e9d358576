/*
 * Builds the editor description for a single time bank rule term; this is the kind of editor the
 * configuration editor's Create takes as termEditor. Create registers the same three rule types
 * and returns a SimpleClientEditor with one group: a hidden identity, a schedule interval
 * reference and a decimal factor. Save, new-term and delete actions are attached. NewDefaultValues
 * fills an existing term object in place rather than building one. ComponentUri, taken from
 * uriEditor, is what the configuration editor reads to link to this editor.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.TimeBank
{
    public class TimeBankRuleTermEditor
    {
        /// <summary>
        /// Returns the same fixed name for every term and ignores its argument.
        /// </summary>
        private static ToItemName ToItemName =
            (r) =>
            {
                return new TSString("Tidbanks termer");
            };

        static NewDefaultValues NewDefaultValues =
             (r) =>
             {
                 // Unlike the configuration editor's delegate, this one expects a TimeBankRuleTerm
                 // to be handed in, overwrites its fields and returns the same instance. If r is
                 // null or of another type, the as cast gives null and the next line throws
                 // NullReferenceException.
                 TimeBankRuleTerm term = r as TimeBankRuleTerm;
                 term.dummyId = 0;
                 // factor starts at 1, matching the Default of the factor field below. dummyId
                 // starts at 0 and no interval is chosen.
                 term.factor = new decimal(1);
                 term.IntervalSubTypeId = null;
                 return term;
             };

        /// <summary>
        /// uriEditor becomes ComponentUri, which the configuration editor reads from the returned
        /// object to address this editor.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            RegistrateExtraTypes.Registrate(typeof(TimeBankRuleConfiguration));
            RegistrateExtraTypes.Registrate(typeof(TimeBankRuleConfigurationHeader));
            RegistrateExtraTypes.Registrate(typeof(TimeBankRuleTerm));

            // FieldName and ResourceTypeName below are plain strings naming TimeBankRuleTerm and
            // its members, so renaming either needs these strings updated by hand.
            return
                new SimpleClientEditor
                {
                    ComponentUri = uriEditor,
                    Caption = "Tidbankstermer",
                    CaptionTextId = "Text_Editor_TimeBankRuleTerm_Caption",
                    DescriptionName = new StringValueDescription(),
                    ItemName = ToItemName,
                    NewDefaultValues = NewDefaultValues,
                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleTerm",
                    FieldGroupList = new List<SimpleClientEditorFieldGroup>
                    {
                        new SimpleClientEditorFieldGroup
                        {
                            // IntervalSubTypeId is a reference whose predicate matches it to the
                            // interval's Id. factor is limited to -1000 through 1000 with default
                            // 1; its tooltip says time is multiplied by it, so a factor of 0.5
                            // turns 8 hours into 4.
                            GroupName = "Termer för tidbanksintervall",
                            GroupNameTextId = "Text_Editor_TimeBankRuleTerm_GroupName",
                            Collapsed = false,
                            FieldList = new List<SimpleClientEditorFieldDescription>
                            {
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleTerm",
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
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleTerm",
                                    FieldName = "IntervalSubTypeId",
                                    FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                    ValueDescription =
                                        new ReferenceValueDescription
                                        {
                                            Label = "Schemaintervall",
                                            One2Many = true,
                                            Predicate = new PredicateCollection(new Relation("IntervalSubTypeId","Id")),
                                            ToolTip = "Intervall",
                                            Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                            LabelTextId = "Text_Editor_TimeBankRuleTerm_IntervalSubTypeId",
                                            ToolTipTextId = "Text_Editor_TimeBankRuleTerm_IntervalSubTypeId_ToolTip",
                                        }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = "LanvoTo.Rule.TimeBank.TimeBankRuleTerm",
                                    FieldName = "factor",
                                    TSValueTypeName = "PRITANEX.Shared.Items.TSDecimal",
                                    ValueDescription =
                                         new DecimalValueDescription
                                         {
                                             Label = "Faktor",
                                             Default = new TSDecimal(new decimal(1)),
                                             ToolTip = "Parametern Faktor anger det värde som tiden skall multipliceras med.",
                                             Min = new TSDecimal(new decimal(-1000)),
                                             Max = new TSDecimal(new decimal(1000)),
                                             LabelTextId = "Text_Editor_TimeBankRuleTerm_Factor",
                                             ToolTipTextId = "Text_Editor_TimeBankRuleTerm_Factor_ToolTip",
                                         }
                                },
                            }
                        },
                    },
                    ActionList = new List<ActionDescription>
                    {
                        new ActionDescription { Label = "Spara", LabelTextId = "Text_Editor_TimeBankRuleTerm_Save", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.SaveGroup },
                        new ActionDescription { Label = "Ny term", LabelTextId = "Text_Editor_TimeBankRuleTerm_New", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.NewGroup },
                        new ActionDescription { Label = "Ta bort", LabelTextId = "Text_Editor_TimeBankRuleTerm_Delete", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.DeleteGroup }
                    },
                }.CreateItemDescription();
        }
    }
}
