/*
 * Builds the client editor description for ReasonCode2Attribute rows, each linking one
 * registration reason to one value of the ReasonCodeAttribute enum. A static constructor registers
 * display names for three enum values. Create then registers four types, builds a
 * SimpleClientEditor whose enum field takes its names and identifiers from LocalizedEnum, and
 * returns what CreateItemDescription produces. The enum field's lists are read on each Create
 * call, after the static registration has run.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Overtime.Base;

namespace LanvoTo.Rule.Overtime
{
    /// <summary>
    /// The editor offers every ReasonCodeAttribute value that LocalizedEnum lists, not only
    /// Isolated; Isolated is just the default for new rows.
    /// </summary>
    public class OvertimeRuleIsolatedReasonEditor
    {
        #region registering enums

        /// <summary>
        /// A static constructor runs once, before the first instance of this class is created, so
        /// the enum registration is done before any Create call reads LocalizedEnum.GetNames and
        /// GetIdentifiers.
        /// </summary>
        static OvertimeRuleIsolatedReasonEditor()
        {
            // Maps three enum members, Isolated, NoRounding and NoStaggered, to their default
            // display texts; the enum field further down sets ValueTextDomain to the
            // OvertimeBaseRuleEnumsTxt resource manager's base name.
            LocalizedEnum.RegisterType(new Dictionary<ReasonCodeAttribute, string>()
                {
                    {ReasonCodeAttribute.Isolated, "Gäller endast vid registreringspunkten"},
                    {ReasonCodeAttribute.NoRounding, "Avrunda ej"},
                    {ReasonCodeAttribute.NoStaggered, "Intervallet används ej för förskjuten tid"  },
                }
            );
        }

        #endregion

        /// <summary>
        /// uriEditor becomes ComponentUri; each call re-registers the types and builds a new
        /// description.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRuleConfigurationHeader) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRuleInterval) });
            // Besides the three types the other editors register, this one also registers
            // ReasonCode2Attribute, the row type edited here.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(ReasonCode2Attribute) });

            var editor = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Egenskaper för orsakskoder",
                CaptionTextId = "Text_Editor_ReasonCodeOption_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = r => { return new TSString("Egenskaper för orsakskoder"); },
                NewDefaultValues = r =>
                {
                    // The callback expects a ReasonCode2Attribute and modifies and returns that
                    // same instance, with dummyId reset to 0.
                    ReasonCode2Attribute obj = r as ReasonCode2Attribute;
                    obj.dummyId = 0;
                    obj.reasonId = null;
                    // New rows default to Isolated, so the attribute field never starts empty.
                    // reasonId starts as null and must be chosen before saving, because the
                    // reference is not nullable.
                    obj.attribute = ReasonCodeAttribute.Isolated;
                    return obj;
                },
                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.ReasonCode2Attribute",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // The expanded group has three fields: the hidden identity dummyId, the
                        // required reason reference reasonId through RegistrationReasonMap, and
                        // attribute as an enum.
                        GroupName = "Egenskaper för orsakskoder",
                        GroupNameTextId = "Text_Editor_ReasonCodeOption_GroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // The reasonId predicate relates reasonId to the Id of the chosen
                                // reason. The attribute field takes display names from Values and
                                // identifiers from ValueIdentifiers, both read from LocalizedEnum
                                // on each call.
                                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.ReasonCode2Attribute",
                                FieldName = "dummyId", TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", ValueDescription = new Int32ValueDescription() {Hidden = true, IsIdentity = true}
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.ReasonCode2Attribute",
                                FieldName = "reasonId",
                                FieldName_ReferenceMap = ReferenceMapCollection.RegistrationReasonMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription() 
                                {
                                    Label = "Orsakskod", LabelTextId = "Text_Editor_ReasonCodeOption_ReasonCode",
                                    Nullable = false,
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("reasonId", "Id") }),
                                    ToolTip = "Anger orsakskoden för egenskapen.", ToolTipTextId = "Text_Editor_ReasonCodeOption_ToolTipReasonCode",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/RegistrationReasonList"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Rule.Overtime.Base.ReasonCode2Attribute",
                                FieldName = "attribute",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSEnum",
                                ValueDescription = new EnumValueDescription()
                                {
                                    ToolTip="toolTip", ToolTipTextId = "Text_Editor_ReasonCodeOption_ToolTipProperty",
                                    Label = "Egenskap för orsakskoden", LabelTextId = "Text_Editor_ReasonCodeOption_Property",

                                    Values = new List<string>(LocalizedEnum.GetNames(typeof(ReasonCodeAttribute))),
                                    ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(ReasonCodeAttribute))),
                                    ValueTextDomain = LanvoTo.Rule.Overtime.Base.OvertimeBaseRuleEnumsTxt.ResourceManager.BaseName
                                }
                            }
                        }
                    }
                },
                ActionList = new List<ActionDescription>()
                {
                    new ActionDescription(){Label="Spara", LabelTextId = "Text_Editor_ReasonCodeOption_Save", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Save },
                    new ActionDescription(){Label="Ny egenskap",LabelTextId = "Text_Editor_ReasonCodeOption_New", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.New },
                    new ActionDescription(){Label="Ta bort", LabelTextId = "Text_Editor_ReasonCodeOption_Delete", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Delete },
                }
            };
            // Returns the description built by CreateItemDescription from the configured editor.
            return editor.CreateItemDescription();
        }
    }
}
