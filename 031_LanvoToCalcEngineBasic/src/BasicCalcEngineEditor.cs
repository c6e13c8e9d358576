/*
 * Builds the description of the configuration editor for the basic calc engine from a declarative
 * SimpleClientEditor definition. It first registers the configuration class and both list item
 * classes as extra types. It then describes the editable fields: a hidden identity id, a read-only
 * description and two item lists. Each list reads its children from the configuration arrays and
 * is edited by the child editor passed in. The same list keys appear again in
 * DetailedChildEditors, which link the lists to those editors' URIs one-to-many. The returned
 * value is the item description produced from that definition, not the editor object itself.
 */
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.CalcEngine.Basic
{
  public class BasicCalcEngineEditor
  {
    /// <summary>
    /// Both child editors must already be built, because their ComponentUri is read for the
    /// detailed child editor links.
    /// </summary>
    public SimpleClientEditor Create(string uriEditor, SimpleClientEditor scheduleInterval2AccountEditor, SimpleClientEditor timeAmountEditor)
    {
      // Registration runs on every call, once per call for each of the three types.
      RegistrateExtraTypes.Registrate(new Type[] { typeof(BasicCalcEngineConfiguration) });
      RegistrateExtraTypes.Registrate(new Type[] { typeof(BasicCalcEngineScheduelInterval2AccountReference) });
      RegistrateExtraTypes.Registrate(new Type[] { typeof(BasicCalcEngineTimeAmountReference) });

      var editor = new SimpleClientEditor
      {
        ComponentUri = uriEditor,
        Caption = "Inställningar beräkningsmodell",
        CaptionTextId = "Text_Editor_Caption",
        DescriptionName = new StringValueDescription(),
        ItemName = (object o) => { return new TSString("Inställningar beräkningsmodell"); },
        NewDefaultValues = delegate(object o)
        {
          // Only a null argument is supported; it yields a fresh default configuration with both
          // lists null, and any other argument throws.
          if (o == null)
            return BasicCalcEngineConfiguration.Default;
          else
            throw new NotImplementedException();
        },
        ResourceTypeName = typeof(BasicCalcEngineConfiguration).FullName,
        FieldGroupList = new List<SimpleClientEditorFieldGroup>()
        {
          new SimpleClientEditorFieldGroup()
          {
            GroupName = "Inställningar beräkningsmodell",
            GroupNameTextId = "Text_Editor_GroupName_CalcEngineSettings",
            ToolTip = "",
            Collapsed = false,
            FieldList = new List<SimpleClientEditorFieldDescription>()
            {
              new SimpleClientEditorFieldDescription()
              {
                // Every FieldName here must match a public field of BasicCalcEngineConfiguration
                // exactly, since the names are given as strings.
                ResourceTypeName = typeof(BasicCalcEngineConfiguration).FullName,
                FieldName = "dummyId",
                TSValueTypeName=typeof(PRITANEX.Shared.Items.TSInt32).FullName,
                ValueDescription = new Int32ValueDescription() { Hidden=true, IsIdentity = true },
              },

              new SimpleClientEditorFieldDescription()
              {
                ResourceTypeName = typeof(BasicCalcEngineConfiguration).FullName,
                FieldName = "Description",
                TSValueTypeName = typeof(TSString).FullName,
                IsReadonly = true,
                ValueDescription = new StringValueDescription()
                {
                  Label = "Beskrivning",
                  LabelTextId = "Text_Editor_Description",
                  ToolTip = "",
                  ToolTipTextId="Text_Editor_ToolTipDescription",
                  Hidden = false,
                  Nullable = false,
                  DefaultValue = new TSString("defaultValue"),
                  MinLen = 0,
                  MaxLen = 4000
                }
              },


              new SimpleClientEditorFieldDescription()
              {
                ResourceTypeName = typeof(BasicCalcEngineConfiguration).FullName,
                FieldName = "scheduleInterval2AccountReference",
                TSValueTypeName=typeof(TSItemList).FullName,
                KeyValueList = "scheduleInterval2AccountReference",
                GetChildValues = delegate(object item)
                {
                  // The configuration is read as an array and copied into a new object list; a
                  // null array gives an empty list rather than null.
                  List<object> list = new List<object>();

                  // The cast assumes the item is a BasicCalcEngineConfiguration; any other object
                  // throws InvalidCastException.
                  if (!object.ReferenceEquals(((BasicCalcEngineConfiguration)item).scheduleInterval2AccountReference, null))
                    foreach (var child in ((BasicCalcEngineConfiguration)item).scheduleInterval2AccountReference)
                      list.Add(child);

                  return list;
                },
                ChildEditor = scheduleInterval2AccountEditor,
                ValueDescription = new ReferenceValueDescription()
                {
                  Hidden = true,
                  Predicate = new PredicateCollection()
                }
              },

              new SimpleClientEditorFieldDescription()
              {
                ResourceTypeName = typeof(BasicCalcEngineConfiguration).FullName,
                FieldName = "timeAmountReferences",
                TSValueTypeName=typeof(TSItemList).FullName,
                KeyValueList = "timeAmountReferences",
                GetChildValues = delegate(object item)
                {
                  // Built the same way as the schedule interval list: the array is copied element
                  // by element and a null array gives an empty list.
                  List<object> list = new List<object>();

                  if (!object.ReferenceEquals(((BasicCalcEngineConfiguration)item).timeAmountReferences, null))
                    foreach (var child in ((BasicCalcEngineConfiguration)item).timeAmountReferences)
                      list.Add(child);

                  return list;
                },
                ChildEditor = timeAmountEditor,
                ValueDescription = new ReferenceValueDescription()
                {
                  Hidden = true,
                  Predicate = new PredicateCollection()
                }
              }
            }
          }
        },
        DetailedChildEditors = new List<ReferenceValueDescription>() { 
          new ReferenceValueDescription() { Uri=scheduleInterval2AccountEditor.ComponentUri, KeyValueList = "scheduleInterval2AccountReference", One2Many=true, Predicate = new PredicateCollection()},
          new ReferenceValueDescription() { Uri=timeAmountEditor.ComponentUri, KeyValueList = "timeAmountReferences", One2Many=true, Predicate = new PredicateCollection()},
        },
        ActionList = new List<ActionDescription>()
        {
          new ActionDescription { Label = "Spara", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.SaveAndClose }
        }
      };

      // The SimpleClientEditor is only the input here; the caller receives the item description
      // built from it.
      var ret = editor.CreateItemDescription();

      return ret;
    }
  }
}
