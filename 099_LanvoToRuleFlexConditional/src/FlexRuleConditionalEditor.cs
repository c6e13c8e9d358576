/*
 * Builds the description of an editor for a conditional flex rule configuration. It first
 * registers four configuration types, then assembles one SimpleClientEditor: a factory for default
 * values, one field group, links to child editors and a save action. The field group holds a
 * hidden identity field, a description, three schedule-interval-type references and four child
 * lists. The four child editors passed in handle the child lists, and each is tied to its list by
 * a KeyValueList name that also appears in DetailedChildEditors. The method returns whatever
 * CreateItemDescription produces from the assembled editor.
 */
using PRITANEX.Localization;
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Flex.Conditional {
  /// <summary>
  /// Holds no state, so each call to Create builds a new, independent editor description.
  /// </summary>
  public class FlexRuleConditionalEditor {
    /// <summary>
    /// The four child editors must be non-null, because their ComponentUri values are read while
    /// the child-editor links are built. The editor for flex intervals is also stored as the
    /// ChildEditor of the flexIntervals field.
    /// </summary>
    public SimpleClientEditor Create(string uriEditor, SimpleClientEditor intervalEditor, SimpleClientEditor cancelationEditor, SimpleClientEditor selectionEditor, SimpleClientEditor paidByFlexEditor) {
      // Registration runs before the editor is built, so the configuration, its header, its
      // intervals and the XML-coded range type are registered before any editor built here handles
      // them.
      RegistrateExtraTypes.Registrate(
        new[] {
            typeof (FlexRuleConditionalConfiguration),
            typeof (LanvoTo.Rule.Flex.Base.FlexRuleConfigurationHeader),
            typeof (FlexRuleConditionalInterval),
            typeof (LanvoTo.Rule.Flex.Base.FlexRuleRangeXmlCoded)
        }
        );
      // Every setting of the editor is given in this one object initializer, so nothing is changed
      // after construction except through the final CreateItemDescription call.
      SimpleClientEditor newEditor = new SimpleClientEditor {
        ComponentUri = uriEditor,
        Caption = "Flexregel",
        CaptionTextId = "Text_Editor_FlexRuleConditionalConfiguration_Caption",
        DescriptionName = new StringValueDescription(),
        ItemName = r => new TSString("Flexregel"),
        NewDefaultValues = r => {
          // A new default item is made only when no source item is given. Any non-null argument
          // throws, so copying an existing configuration as a template is not handled here.
          if(r == null) {
            // Default item: identity 1, a placeholder description, no intervals, and a flex range
            // kept as XML duration strings. XmlConvert turns 36 days into "P36D" and minus 32 days
            // into "-P32D". The three reason and paid-by-flex lists are left unset, which the
            // child-value getters below allow for.
            FlexRuleConditionalConfiguration item = new FlexRuleConditionalConfiguration {
              dummyId = 1,
              Header = new LanvoTo.Rule.Flex.Base.FlexRuleConfigurationHeader {
                Description = "<Beskrivning>",
                MaxMinFlexTime = new LanvoTo.Rule.Flex.Base.FlexRuleRangeXmlCoded {
                  plusFlex = System.Xml.XmlConvert.ToString(new TimeSpan(36,0,0,0)),
                  minusFlex = System.Xml.XmlConvert.ToString(new TimeSpan(-32,0,0,0))
                }
              },
              flexIntervals = new FlexRuleConditionalInterval[0],
            };
            // The returned object is a fresh instance on each call, so editing one new item does
            // not change the defaults handed to the next.
            return item;
          } else {
            // Reached for every non-null argument.
            throw new NotSupportedException();
          }
        },
        ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalConfiguration",
        FieldGroupList = new List<SimpleClientEditorFieldGroup> {
          new SimpleClientEditorFieldGroup {
            // The only field group. It is shown expanded and holds both the plain fields and the
            // four child-list fields, whose hidden value descriptions keep them out of the visible
            // form.
            GroupName = "Flexinställningar",
            GroupNameTextId = "Text_Editor_FlexRuleConditionalConfiguration_GroupName",
            Collapsed = false,
            FieldList = new List<SimpleClientEditorFieldDescription> {
              new SimpleClientEditorFieldDescription {
                // The dummyId field is marked hidden and as the identity. Its value comes from the
                // default item, where it is set to 1.
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalConfiguration",
                FieldName = "dummyId",
                TSValueTypeName = typeof(TSInt32).FullName,
                ValueDescription = new Int32ValueDescription {
                  Hidden = true,
                  IsIdentity = true,
                }
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalConfiguration",
                FieldName = "Header.Description",
                TSValueTypeName = typeof(TSString).FullName,
                ValueDescription = new StringValueDescription {
                  Label = "Beskrivning",
                  LabelTextId = "Text_Editor_FlexRuleConditionalConfiguration_Header_Description",
                  ToolTip = "Skriv en text som ger bra stöd för minnet!",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalConfiguration_Header_Description_ToolTip",
                  MaxLen = 1024,
                  MinLen = 0,
                  Nullable = true,
                }
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalConfiguration",
                FieldName = "Header.IntervalSubTypeIdPlannedAttendance",
                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                TSValueTypeName = typeof(TSRef).FullName,
                ValueDescription = new ReferenceValueDescription{
                  Label = "Planerad närvaro",
                  LabelTextId = "Text_Editor_FlexRuleConditionalConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                  ToolTip = "Intervalltyp som används vid planering av närvaro.",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip",
                  One2Many = true,
                  Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                  Predicate = new PredicateCollection(new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id")),
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalConfiguration",
                FieldName = "Header.IntervalSubTypeIdAttendanceAccordingToPlan",
                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                TSValueTypeName = typeof(TSRef).FullName,
                ValueDescription = new ReferenceValueDescription{
                  Label = "Närvaro enligt plan",
                  LabelTextId = "Text_Editor_FlexRuleConditionalConfiguration_Header_IntervalSubTypeIdAttendanceAccordingToPlan",
                  ToolTip = "Intervalltyp som används för utfallen närvaro enligt plan",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalConfiguration_Header_IntervalSubTypeIdAttendanceAccordingToPlan_ToolTip",
                  One2Many = true,
                  Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                  Predicate = new PredicateCollection(new Relation("Header.IntervalSubTypeIdAttendanceAccordingToPlan", "Id")),
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalConfiguration",
                FieldName = "Header.IntervalSubTypeIdAttendance",
                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                TSValueTypeName = typeof(TSRef).FullName,
                ValueDescription = new ReferenceValueDescription{
                  Label = "Total närvaro",
                  LabelTextId = "Text_Editor_FlexRuleConditionalConfiguration_Header_IntervalSubTypeIdAttendance",
                  ToolTip = "Intervalltyp som används för den totala närvarotiden.",
                  ToolTipTextId = "Text_Editor_FlexRuleConditionalConfiguration_Header_IntervalSubTypeIdAttendance_ToolTip",
                  One2Many = true,
                  Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                  Predicate = new PredicateCollection(new Relation("Header.IntervalSubTypeIdAttendance", "Id")),
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalConfiguration",
                FieldName = "flexIntervals",
                TSValueTypeName = typeof(TSItemList).FullName,
                KeyValueList = "flexIntervals",
                GetChildValues = r => {
                  // Copies the intervals into a new list of objects, so the caller gets a general
                  // list and not the typed array.
                  List<object> retList = new List<object>();
                  // A configuration without intervals gives an empty list rather than a null
                  // reference. The cast to FlexRuleConditionalConfiguration throws if the editor
                  // hands in any other item type.
                  if (!Object.ReferenceEquals(((FlexRuleConditionalConfiguration)r).flexIntervals, null)) {
                    foreach (FlexRuleConditionalInterval i in ((FlexRuleConditionalConfiguration)r).flexIntervals) {
                      retList.Add(i);
                    }
                  }
                  return retList;
                },
                ChildEditor = intervalEditor,
                ValueDescription = new ReferenceValueDescription{
                  Hidden = true,
                  Predicate = new PredicateCollection(),
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalConfiguration",
                FieldName = "flexCancelationReasons",
                TSValueTypeName = typeof(TSItemList).FullName,
                KeyValueList = "flexCancelationReasons",
                GetChildValues = r => {
                  // Same pattern as the interval list, applied to the cancelation reasons, which
                  // are FlexRuleIntervalReason items.
                  List<object> retList = new List<object>();
                  // The default item leaves this list unset, so this null check is what lets a new
                  // configuration show an empty list of cancelation reasons.
                  if (!Object.ReferenceEquals(((FlexRuleConditionalConfiguration)r).flexCancelationReasons, null)) {
                    foreach (LanvoTo.Rule.Flex.Base.FlexRuleIntervalReason i in ((FlexRuleConditionalConfiguration)r).flexCancelationReasons) {
                      retList.Add(i);
                    }
                  }
                  return retList;
                },
                ChildEditor = cancelationEditor,
                ValueDescription = new ReferenceValueDescription{
                  Hidden = true,
                  Predicate = new PredicateCollection(),
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalConfiguration",
                FieldName = "flexSelectionReasons",
                TSValueTypeName = typeof(TSItemList).FullName,
                KeyValueList = "flexSelectionReasons",
                GetChildValues = r => {
                  // Same pattern again for the selection reasons. These share the
                  // FlexRuleIntervalReason type with the cancelation reasons but are kept in a
                  // separate list.
                  List<object> retList = new List<object>();
                  // Also unset in the default item, so the null check turns a new configuration's
                  // missing list into an empty one.
                  if(!Object.ReferenceEquals(((FlexRuleConditionalConfiguration)r).flexSelectionReasons, null)) {
                    foreach(LanvoTo.Rule.Flex.Base.FlexRuleIntervalReason i in ((FlexRuleConditionalConfiguration)r).flexSelectionReasons) {
                      retList.Add(i);
                    }
                  }
                  return retList;
                },
                ChildEditor = selectionEditor,
                ValueDescription = new ReferenceValueDescription {
                  Hidden = true,
                  Predicate = new PredicateCollection(),
                },
              },
              new SimpleClientEditorFieldDescription {
                ResourceTypeName = "LanvoTo.Rule.Flex.Conditional.FlexRuleConditionalConfiguration",
                FieldName = "resultingIntervalsPaidByFlex",
                TSValueTypeName = typeof(TSItemList).FullName,
                KeyValueList = "resultingIntervalsPaidByFlex",
                GetChildValues = r => {
                  // Same pattern for the resulting intervals paid by flex, which are
                  // FlexRuleResultingIntervalsPaidByFlex items handled by the paid-by-flex editor.
                  List<object> retList = new List<object>();
                  // Unset in the default item as well. A null list gives an empty result instead
                  // of failing in the loop.
                  if (!Object.ReferenceEquals(((FlexRuleConditionalConfiguration)r).resultingIntervalsPaidByFlex, null)) {
                    foreach (LanvoTo.Rule.Flex.Base.FlexRuleResultingIntervalsPaidByFlex i in ((FlexRuleConditionalConfiguration)r).resultingIntervalsPaidByFlex) {
                      retList.Add(i);
                    }
                  }
                  return retList;
                },
                ChildEditor = paidByFlexEditor,
                ValueDescription = new ReferenceValueDescription {
                  Hidden = true,
                  Predicate = new PredicateCollection(),
                },
              },
            },
          },
        },
        DetailedChildEditors = new List<ReferenceValueDescription> {
          new ReferenceValueDescription {
            // Each link repeats the KeyValueList name used on the matching child-list field above.
            // The names must stay identical in both places, or the field and its detailed child
            // editor no longer refer to the same list.
            Uri = intervalEditor.ComponentUri,
            KeyValueList = "flexIntervals",
            One2Many = true,
            Predicate = new PredicateCollection(),
          },
          new ReferenceValueDescription {
            Uri = cancelationEditor.ComponentUri,
            KeyValueList = "flexCancelationReasons",
            One2Many = true,
            Predicate = new PredicateCollection(),
          },
          new ReferenceValueDescription {
            Uri = selectionEditor.ComponentUri,
            KeyValueList = "flexSelectionReasons",
            One2Many = true,
            Predicate = new PredicateCollection(),
          },
          new ReferenceValueDescription {
            Uri = paidByFlexEditor.ComponentUri,
            KeyValueList = "resultingIntervalsPaidByFlex",
            One2Many = true,
            Predicate = new PredicateCollection(),
          },
        },
        ActionList = new List<ActionDescription> {
          new ActionDescription {
            // The single action is a component-level save flagged to act on preloaded data. No
            // other actions, such as delete, are defined for this editor.
            Label = "Spara",
            LabelTextId = "Text_Editor_FlexRuleConditionalConfiguration_Save",
            ActOnPreloaded = true,
            Group = ActionDescription.ActionGroup.Component,
          },
        },
      };
      // The editor object is not kept. Only the description built from it is returned to the
      // caller.
      return newEditor.CreateItemDescription();
    }
  }
}
