/*
 * Builds the client-side editor description for a conditional flex interval rule, which the caller
 * receives from Create as the result of SimpleClientEditor.CreateItemDescription. The static
 * constructor registers display strings for the IntervalSubTypeOrder enum, and Create later reads
 * those names back to fill the interval-order dropdown. Create registers four rule types with
 * RegistrateExtraTypes and then declares a single SimpleClientEditor. That editor holds a
 * default-value callback, four field groups and three actions. No state is kept between calls, so
 * each call to Create builds and returns a new description.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Flex.Base;
using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.Flex.Conditional {

  /// <summary>
  /// Has no instance fields. All of its behaviour lives in the static constructor and in the
  /// declarative object built by Create.
  /// </summary>
  public class FlexRuleConditionalIntervalEditor {
    /// <summary>
    /// The runtime runs this once, before the first instance is created. Create is an instance
    /// method, so the enum registration below is always in place before Create calls
    /// LocalizedEnum.GetNames and GetIdentifiers for the intervalOrder field.
    /// </summary>
    static FlexRuleConditionalIntervalEditor() {
    
      // Supplies one display string for each of the four IntervalSubTypeOrder members: All, First,
      // Last and Other. intervalOrder offers exactly the members registered here, so a member
      // added to the enum but left out of this dictionary has no entry to list.
      LocalizedEnum.RegisterType<IntervalSubTypeOrder>(
        new Dictionary<IntervalSubTypeOrder, string>() {
          { IntervalSubTypeOrder.All, "Alla" },
          { IntervalSubTypeOrder.First, "Första"},
          { IntervalSubTypeOrder.Last, "Sista" },
          { IntervalSubTypeOrder.Other, "Övriga" },
    }
   );
    
    }

    /// <summary>
    /// uriEditor becomes the editor's ComponentUri unchanged. Everything else in the description is
    /// fixed, so two calls with the same URI produce equivalent descriptions.
    /// </summary>
    public SimpleClientEditor Create(string uriEditor) {
      // Registers the configuration, header, interval and XML-coded range types before the
      // description is built. FlexRuleRangeXmlCoded is included because StartInterval and
      // EndInterval hold instances of it.
      RegistrateExtraTypes.Registrate(new Type[]{
      typeof(FlexRuleConditionalConfiguration),
      typeof(FlexRuleConfigurationHeader),
      typeof(FlexRuleConditionalInterval),
      typeof(FlexRuleRangeXmlCoded),
      });
      // The object is only a builder. Its field groups, callbacks and actions take effect through
      // the CreateItemDescription call at the end. ItemName ignores its argument and always yields
      // the fixed caption text.
      var cd = new SimpleClientEditor {
        ComponentUri = uriEditor,
        Caption = "Flexintervall",
        CaptionTextId = "Text_Editor_FlexRuleConditionalInterval_Caption",
        DescriptionName = new StringValueDescription(),
        ItemName = new ToItemName(oh => { return new TSString("Flexintervall"); }),
        NewDefaultValues = new NewDefaultValues(oh => {
          // The callback expects its argument to be a FlexRuleInterval. The as-cast returns null
          // for any other type, and the assignment on the next line would then throw a
          // NullReferenceException.
          var ob = oh as FlexRuleInterval;
          // A null dummyId leaves the hidden identity field empty on a new item, so the new item
          // carries no existing id.
          ob.dummyId = null;
          // XmlConvert.ToString writes a TimeSpan as an ISO 8601 duration string. With 30 minutes
          // for both directions, the start range stores plusFlex and minusFlex as "PT30M". Both
          // values lie inside the 0 to 10 hour bounds declared for the StartInterval fields.
          ob.StartInterval = new FlexRuleRangeXmlCoded {
            plusFlex = System.Xml.XmlConvert.ToString(TimeSpan.FromMinutes(30)),
            minusFlex = System.Xml.XmlConvert.ToString(TimeSpan.FromMinutes(30))
          };
          // The end range defaults differ by direction. 29 minutes is stored as "PT29M" for
          // plusFlex and 31 minutes as "PT31M" for minusFlex, both well under the 10-hour Max.
          ob.EndInterval = new FlexRuleRangeXmlCoded {
            plusFlex = System.Xml.XmlConvert.ToString(TimeSpan.FromMinutes(29)),
            minusFlex = System.Xml.XmlConvert.ToString(TimeSpan.FromMinutes(31))
          };
          // New items start with All, the first entry registered in the static constructor.
          ob.intervalOrder = IntervalSubTypeOrder.All;
          // Both required interval-type references start empty. The callback leaves
          // IntervalSubTypeIdPlusFlex and IntervalSubTypeIdMinusFlex untouched, so those keep
          // whatever the incoming object already held.
          ob.IntervalSubTypeIdParent = null;
          ob.IntervalSubTypeIdFlex = null;
          // Returns the same object it received, now modified in place, not a copy.
          return ob;
        }),
        ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
        FieldGroupList = new List<SimpleClientEditorFieldGroup> {
          new SimpleClientEditorFieldGroup {
            // This group holds the rule's selection inputs: the hidden id, the date-rule condition
            // that links to the named-period resource, the two schedule-interval-type references
            // and the interval-order enum. Each visible string is paired with a TextId key that
            // shares the Text_Editor_FlexRuleConditionalInterval_ prefix.
            GroupName = "Intervall inställningar för flex",
            GroupNameTextId = "Text_Editor_FlexRuleConditionalInterval_GroupName_FlexIntervalSettings",
            Collapsed = false,
            FieldList = new List<SimpleClientEditorFieldDescription>{
              new SimpleClientEditorFieldDescription {
                // dummyId is both Hidden and IsIdentity, so it identifies the item without showing
                // up in the form. Its FieldName must match the member that NewDefaultValues sets
                // to null.
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "dummyId",
                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                ValueDescription = new Int32ValueDescription{
                  Hidden = true,
                  IsIdentity = true,
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "condition",
                FieldName_ReferenceMap = ReferenceMapCollection.NamedPeriodMap,
                TSValueTypeName = "PRITANEX.Shared.Items.TSDateSet",
                ValueDescription = new DateSetValueDescription {
                  Label = "Datumregel",
                  ToolTip = "Ange för vilka datumregler som flexregeln gäller.",
                  NamedDateSetURI = "LanvoTo.vendor.example/RubberBand/NamedPeriod",
                  LabelTextId = "Text_Editor_FlexRuleConditionalInterval_Condition",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalInterval_Condition_ToolTip",
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "IntervalSubTypeIdParent",
                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                ValueDescription = new ReferenceValueDescription {
                  Label = "Intervall med flex",
                  One2Many = true,
                  Predicate = new PredicateCollection(new Relation[] {
                    new Relation("IntervalSubTypeIdParent", "Id"),
                  }),
                  ToolTip = "Intervall",
                  Uri = "LanvoTo.vendor.example/RubberBand/ScheduleIntervalType",
                  LabelTextId = "Text_Editor_FlexRuleConditionalInterval_IntervalSubTypeIdParent",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalInterval_IntervalSubTypeIdParent_ToolTip",
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "IntervalSubTypeIdFlex",
                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                ValueDescription = new ReferenceValueDescription {
                  Label = "Flex intervall",
                  One2Many = true,
                  Predicate = new PredicateCollection(new Relation[] {
                    new Relation("IntervalSubTypeIdFlex", "Id"),
                  }),
                  ToolTip = "Intervall",
                  Uri = "LanvoTo.vendor.example/RubberBand/ScheduleIntervalType",
                  LabelTextId = "Text_Editor_FlexRuleConditionalInterval_IntervalSubTypeIdFlex",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalInterval_IntervalSubTypeIdFlex_ToolTip",
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "intervalOrder",
                TSValueTypeName = "PRITANEX.Shared.Items.TSEnum",
                ValueDescription = new EnumValueDescription {
                  ToolTip = "toolTip",
                  Label = "Berörda intervall (om flera av samma typ)",
                  Values = new List<string>(LocalizedEnum.GetNames(typeof(IntervalSubTypeOrder))),
                  ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(IntervalSubTypeOrder))),
                  ValueTextDomain = LanvoTo.Rule.Flex.Base.FlexBaseRuleEnumsTxt.ResourceManager.BaseName,
                  LabelTextId = "Text_Editor_FlexRuleConditionalInterval_IntervalOrder",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalInterval_IntervalOrder_ToolTip",
                },
              },
         },
      },
      new SimpleClientEditorFieldGroup {
            GroupName = "Flexintervall för intervallets början",
            GroupNameTextId = "Text_Editor_FlexRuleConditionalInterval_GroupName_FlexIntervalStartInterval",
            Collapsed = false,
            FieldList = new List<SimpleClientEditorFieldDescription>{
              new SimpleClientEditorFieldDescription {
                // The dotted FieldName addresses plusFlex inside the FlexRuleRangeXmlCoded held by
                // StartInterval, the same path the default callback fills. Both start-range fields
                // accept durations from 0 up to 10 hours.
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "StartInterval.plusFlex",
                TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan",
                ValueDescription = new TimeSpanValueDescription {
                  Label = "Plus flex",
                  Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                  Max = new TSTimeSpan(TimeSpan.FromHours(10)),
                  LabelTextId = "Text_Editor_FlexRuleConditionalInterval_StartInterval_PlusFlex",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalInterval_StartInterval_PlusFlex_ToolTip",
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "StartInterval.minusFlex",
                TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan",
                ValueDescription = new TimeSpanValueDescription {
                  Label = "Minus flex",
                  Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                  Max = new TSTimeSpan(TimeSpan.FromHours(10)),
                  LabelTextId = "Text_Editor_FlexRuleConditionalInterval_StartInterval_MinusFlex",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalInterval_StartInterval_MinusFlex_ToolTip",
                },
              },
         },
      },
      new SimpleClientEditorFieldGroup {
            GroupName = "Flexintervall för intervallets slut",
            GroupNameTextId = "Text_Editor_FlexRuleConditionalInterval_GroupName_FlexIntervalEndInterval",
            Collapsed = false,
            FieldList = new List<SimpleClientEditorFieldDescription>{
              new SimpleClientEditorFieldDescription {
                // Same layout and the same 0 to 10 hour bounds as the start group, but the paths
                // go through EndInterval, so its defaults of 29 and 31 minutes appear here.
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "EndInterval.plusFlex",
                TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan",
                ValueDescription = new TimeSpanValueDescription {
                  Label = "Plus flex",
                  Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                  Max = new TSTimeSpan(TimeSpan.FromHours(10)),
                  LabelTextId = "Text_Editor_FlexRuleConditionalInterval_EndInterval_PlusFlex",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalInterval_EndInterval_PlusFlex_ToolTip",
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "EndInterval.minusFlex",
                TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan",
                ValueDescription = new TimeSpanValueDescription {
                  Label = "Minus flex",
                  Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                  Max = new TSTimeSpan(TimeSpan.FromHours(10)),
                  LabelTextId = "Text_Editor_FlexRuleConditionalInterval_EndInterval_MinusFlex",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalInterval_EndInterval_MinusFlex_ToolTip",
                },
              },
         },
      },
      new SimpleClientEditorFieldGroup {
            GroupName = "Schemaintervall för resulterande flex",
            GroupNameTextId = "Text_Editor_FlexRuleConditionalInterval_GroupName_ResultingFlexScheduleInterval",
            Collapsed = false,
            FieldList = new List<SimpleClientEditorFieldDescription>{
              new SimpleClientEditorFieldDescription {
                // Both references in this group set Nullable = true, and they are the only
                // references in the editor that do. Like the other references, each ties its own
                // field name to the Id of the ScheduleIntervalType resource through a single
                // Relation, and points at the ScheduleIntervalTypeMap reference map.
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "IntervalSubTypeIdPlusFlex",
                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                ValueDescription = new ReferenceValueDescription {
                  Label = "Plus-Flex intervall",
                  Nullable = true,
                  One2Many = true,
                  Predicate = new PredicateCollection(new Relation[] {
                    new Relation("IntervalSubTypeIdPlusFlex", "Id"),
                  }),
                  ToolTip = "Intervall",
                  Uri = "LanvoTo.vendor.example/RubberBand/ScheduleIntervalType",
                  LabelTextId = "Text_Editor_FlexRuleConditionalInterval_IntervalSubTypeIdPlusFlex",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalInterval_IntervalSubTypeIdPlusFlex_ToolTip",
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalInterval",
                FieldName = "IntervalSubTypeIdMinusFlex",
                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                ValueDescription = new ReferenceValueDescription {
                  Label = "Minus-Flex intervall",
                  Nullable = true,
                  One2Many = true,
                  Predicate = new PredicateCollection(new Relation[] {
                    new Relation("IntervalSubTypeIdMinusFlex", "Id"),
                  }),
                  ToolTip = "Intervall",
                  Uri = "LanvoTo.vendor.example/RubberBand/ScheduleIntervalType",
                  LabelTextId = "Text_Editor_FlexRuleConditionalInterval_IntervalSubTypeIdMinusFlex",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalInterval_IntervalSubTypeIdMinusFlex_ToolTip",
                },
              },
         },
      },
      },
        ActionList = new List<ActionDescription>{
          new ActionDescription{
            // Each of the three actions sits in a different ActionGroup: Build for the new item,
            // Verify for the save and Destroy for the delete. All three set ActOnPreloaded.
            Label = "Nytt flexintervall",
            LabelTextId = "Text_Editor_FlexRuleConditionalInterval_New",
            ActOnPreloaded = true,
            Group = ActionDescription.ActionGroup.Build,
          },
          new ActionDescription{
            Label = "Spara",
            LabelTextId = "Text_Editor_FlexRuleConditionalInterval_Save",
            ActOnPreloaded = true,
            Group = ActionDescription.ActionGroup.Verify,
          },
          new ActionDescription{
            Label = "Ta bort",
            LabelTextId = "Text_Editor_FlexRuleConditionalInterval_Delete",
            ActOnPreloaded = true,
            Group = ActionDescription.ActionGroup.Destroy,
          },
        },
      };
      // Only the output of CreateItemDescription leaves this method. The SimpleClientEditor
      // instance itself is discarded once this call returns.
      return cd.CreateItemDescription();}

  }
}
