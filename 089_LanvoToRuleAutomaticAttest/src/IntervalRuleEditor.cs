/*
 * Builds the client editor description for an IntervalRule. The static constructor registers
 * localized display names for IntervalAttestRule. Create then registers the rule's configuration
 * types and fills a SimpleClientEditor with three parts: a default-value callback, one field group
 * holding the hidden id, the interval reference and the enum choice, and three actions. It returns
 * the result of CreateItemDescription. The field names in the group and the assignments in
 * NewDefaultValues must match the IntervalRule members dummyId, intervalSubtypeId and
 * intervalAttestRule.
 */
using System;
using System.Collections.Generic;
using Item = LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;


namespace LanvoTo.Rule.Automatic.Attest
{
  public class IntervalRuleEditor
  {
    /// <summary>
    /// The runtime runs this once, before the first instance is created, so the names are
    /// registered before Create calls LocalizedEnum.GetNames and GetIdentifiers for the enum field.
    /// </summary>
    static IntervalRuleEditor()
    {
      Item.LocalizedEnum.RegisterType<IntervalAttestRule>(
        new Dictionary<IntervalAttestRule, string>
          {
            { IntervalAttestRule.HasToExist, "Måste finnas"},
            { IntervalAttestRule.MustNotExist, "Får inte finnas"}
          }
        );
    }
    /// <summary>
    /// Returns a new description on every call; uriEditor becomes the editor's ComponentUri.
    /// </summary>
    public Item.SimpleClientEditor Create(string uriEditor)
    {
      // This runs on every call to Create, before the editor object is initialized.
      Item.RegistrateExtraTypes.Registrate
        (
          new[] { typeof(RuleConfiguration),
                  typeof(ConfigurationHeader),
                  typeof(IntervalRule)
                }
        );

      // The initializer is evaluated first, and CreateItemDescription is then called on the
      // finished editor, so every property set below is in place when it runs.
      Item.SimpleClientEditor result =
        new Item.SimpleClientEditor
        {
          ComponentUri = uriEditor,
          Caption = "Villkor schemaintervall",
          CaptionTextId = "Text_Editor_IntervalRuleEditor_Caption",
          DescriptionName = new StringValueDescription(),
          ItemName = r => new TSString ("Villkor schemaintervall"),
          NewDefaultValues = r => { var rule = r as IntervalRule;
                                    // The callback casts with as, so it expects an IntervalRule;
                                    // any other object gives null, and this first assignment then
                                    // throws.
                                    rule.dummyId = null;
                                    // New rules start as HasToExist (0), which is the enum's zero
                                    // value.
                                    rule.intervalAttestRule = IntervalAttestRule.HasToExist;
                                    rule.intervalSubtypeId = null;
                                    return rule;
                                  },
          ResourceTypeName = "LanvoTo.Rule.Automatic.Attest.IntervalRule",
          FieldGroupList = new List<Item.SimpleClientEditorFieldGroup>
          {
            { new Item.SimpleClientEditorFieldGroup
            {
              // Collapsed is false, so the group is shown expanded.
              GroupName = "Villkor för avvikelseattest",
              GroupNameTextId = "Text_Editor_IntervalRuleEditor_GroupName",
              Collapsed = false,
              FieldList = new List<Item.SimpleClientEditorFieldDescription>
                          {
                            { new Item.SimpleClientEditorFieldDescription
                              {
                                // The id field is marked Hidden and IsIdentity, so it is not shown
                                // as an editable input.
                                ResourceTypeName = "LanvoTo.Rule.Automatic.Attest.IntervalRule",
                                FieldName = "dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription{Hidden=true, IsIdentity=true}
                              }
                            },{new Item.SimpleClientEditorFieldDescription
                               {
                                 // The relation pairs this rule's intervalSubtypeId with the Id of
                                 // the referenced schedule interval type. One2Many is true, and
                                 // ScheduleIntervalTypeMap is used to resolve the reference.
                                 ResourceTypeName = "LanvoTo.Rule.Automatic.Attest.IntervalRule",
                                 FieldName = "intervalSubtypeId",
                                 FieldName_ReferenceMap= Item.ReferenceMapCollection.ScheduleIntervalTypeMap,
                                 TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                 ValueDescription = 
                                   new ReferenceValueDescription
                                   {
                                     Label = "Schemaintervall",
                                     One2Many = true,
                                     Predicate = new PredicateCollection(new []
                                                                         { new Relation("intervalSubtypeId", "Id") }),
                                     ToolTip = "Schemaintervall",
                                     Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                     LabelTextId = "Text_Editor_IntervalRuleEditor_intervalSubtypeId",
                                     ToolTipTextId = "Text_Editor_IntervalRuleEditor_intervalSubtypeId_ToolTip"
                                   }
                               }
                            },{new Item.SimpleClientEditorFieldDescription
                               {
                                 // The Values and ValueIdentifiers lists come from the names
                                 // registered in the static constructor, so their order follows
                                 // that registration. ValueTextDomain points at the enum text
                                 // resources.
                                 ResourceTypeName = "LanvoTo.Rule.Automatic.Attest.IntervalRule",
                                 FieldName = "intervalAttestRule",
                                 TSValueTypeName = "PRITANEX.Shared.Items.TSEnum",
                                 ValueDescription =
                                   new EnumValueDescription
                                   { ToolTip = "Ange om schemaintervallet måste finnas eller om det inte får finnas.",
                                     Label = "Schemaintervallet",
                                     Values = new List<string>((Item.LocalizedEnum.GetNames(typeof(IntervalAttestRule)))),
                                     ValueIdentifiers = new List<string>((Item.LocalizedEnum.GetIdentifiers(typeof(IntervalAttestRule)))),
                                     ValueTextDomain = AutomaticAttestRuleEnumsTxt.ResourceManager.BaseName,
                                     LabelTextId = "Text_Editor_IntervalRuleEditor_intervalAttestRule",
                                     ToolTipTextId = "Text_Editor_IntervalRuleEditor_intervalAttestRule_ToolTip"
                                   }
                               }
                            }
                          }
              }
            }
          },
          ActionList =
            new List<ActionDescription>
            {
              {
                new ActionDescription
                {
                  // All three actions set ActOnPreloaded. Their groups are Reset, Store and Delete
                  // in that order, which maps them to new, save and remove.
                  Label = "Nytt schemintervall villkor",
                  LabelTextId = "Text_Editor_IntervalRuleEditor_New",
                  ActOnPreloaded = true,
                  Group = ActionDescription.ActionGroup.Reset
                }
              },
              {
                new ActionDescription
                {
                  Label = "Spara",
                  LabelTextId = "Text_Editor_IntervalRuleEditor_Save",
                  ActOnPreloaded = true,
                  Group = ActionDescription.ActionGroup.Store
                }
              },
              {
                new ActionDescription
                {
                  Label = "Ta bort",
                  LabelTextId = "Text_Editor_IntervalRuleEditor_Delete",
                  ActOnPreloaded = true,
                  Group = ActionDescription.ActionGroup.Delete
                }
              }
            }
        }.CreateItemDescription();
      // The value returned is the output of CreateItemDescription, not the initializer object
      // itself.
      return result;
    }
  }
}
