/*
 * Builds the editor description for a single map row. Each row links an account and a schedule
 * interval type by reference and picks a standard interval type from an enum. The two reference
 * fields are tied to AccountMap and ScheduleIntervalTypeMap. The rule uses these same maps at
 * construction to translate stored ids. The description comes from CreateItemDescription on the
 * assembled SimpleClientEditor, and the control nests it under the configuration editor.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.AccountToResultingInterval
{
  public class AccountToResultingIntervalMapEditor
  {
    public SimpleClientEditor Create(string uriEditor)
    {
      #region "Registrering av typerna som ska hanteras av denna editor."
      // Registers the same three types as the configuration editor, so either editor can be
      // created first.
      RegistrateExtraTypes.Registrate(typeof(AccountToResultingIntervalConfiguration));
      RegistrateExtraTypes.Registrate(typeof(AccountToResultingIntervalHeader));
      RegistrateExtraTypes.Registrate(typeof(AccountToResultingIntervalMap));
      #endregion

      return new SimpleClientEditor()
      {
        ComponentUri = uriEditor,
        Caption = "Kopplingar",
        CaptionTextId = "Text_Editor_AccountToResultingIntervalMap_Caption",
        DescriptionName = new StringValueDescription(),
        ItemName = delegate(object obj) { return new TSString("Konto till schemaintervall"); },
        NewDefaultValues = delegate(object r)
        {
          // The argument is cast with as, so a non-map argument gives null and the next line
          // throws NullReferenceException. The identity is reset to 0 and both references to null,
          // while standardIntervalType keeps its current value. The rule skips rows where either
          // reference is null, so a new row has no effect until both are filled in.
          AccountToResultingIntervalMap map = r as AccountToResultingIntervalMap;
          map.dummyId = 0;
          map.accountId = null;
          map.IntervalSubTypeId = null;
          return map;
        },
        ResourceTypeName = "LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalMap",

        FieldGroupList = new List<SimpleClientEditorFieldGroup>()
        {
          new SimpleClientEditorFieldGroup()
          {
            // Account and schedule interval are one-to-many references. Their predicates relate
            // the row's accountId or IntervalSubTypeId to the Id of the target register. The
            // standard interval type is a non-nullable enum whose names and identifiers are read
            // from LocalizedEnum each time Create runs.
            GroupName = "Konto till intervall koppling",
            GroupNameTextId = "Text_Editor_AccountToResultingIntervalMap_GroupName",
            Collapsed = false,
            FieldList = new List<SimpleClientEditorFieldDescription>()
            {
              new SimpleClientEditorFieldDescription()
              {
                // Hidden identity field. Its value is reset to 0 for new rows.
                ResourceTypeName = "LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalMap",
                FieldName = "dummyId",
                TSValueTypeName = typeof(TSInt32).ToString(),
                ValueDescription = new Int32ValueDescription() { Hidden = true, IsIdentity = true }
              },
              new SimpleClientEditorFieldDescription()
              {
                ResourceTypeName = "LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalMap",
                FieldName = "accountId",
                FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
                TSValueTypeName = typeof(TSRef).ToString(),
                ValueDescription = new ReferenceValueDescription()
                {
                  Label = "Konto", One2Many = true,
                  Predicate = new PredicateCollection(new Relation[] { new Relation("accountId", "Id") }),
                  ToolTip = "Konto",
                  Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
                  LabelTextId = "Text_Editor_AccountToResultingIntervalMap_AccountId", ToolTipTextId = "Text_Editor_AccountToResultingIntervalMap_AccountId_ToolTip"
                }
              },
              new SimpleClientEditorFieldDescription()
              {
                ResourceTypeName = "LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalMap",
                FieldName = "IntervalSubTypeId",
                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                TSValueTypeName = typeof(TSRef).ToString(),
                ValueDescription = new ReferenceValueDescription()
                {
                  Label = "Schemaintervall", One2Many = true,
                  Predicate = new PredicateCollection(new Relation[] { new Relation("IntervalSubTypeId", "Id") }),
                  ToolTip = "Schemaintervall",
                  Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                  LabelTextId = "Text_Editor_AccountToResultingIntervalMap_IntervalSubTypeId", ToolTipTextId = "Text_Editor_AccountToResultingIntervalMap_IntervalSubTypeId_ToolTip"
                }
              },

              new SimpleClientEditorFieldDescription()
              {
                ResourceTypeName = "LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalMap",
                FieldName = "standardIntervalType",
                TSValueTypeName = typeof(TSEnum).ToString(),
                ValueDescription = new EnumValueDescription() { Label = "Standardintervalltyp", LabelTextId = "Text_Editor_AccountToResultingIntervalMap_ScheduleStandardInterval",
                                                                ToolTip = "Standardintervalltyp", ToolTipTextId = "Text_Editor_AccountToResultingIntervalMap_ToolTipScheduleStandardInterval",
                                                                Hidden = false, Nullable = false,
                                                                Values = new List<string>(LocalizedEnum.GetNames(typeof(ScheduleStandardIntervalType))),
                                                                ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(ScheduleStandardIntervalType)))
                }
              },
            }
          }
        },

        ActionList = new List<ActionDescription>()
        {
          new ActionDescription()
          {
            // Save, New and Delete all act on preloaded data; New is what triggers
            // NewDefaultValues above.
            Label = "Spara",
            LabelTextId = "Text_Editor_AccountToResultingIntervalMap_Save",
            ActOnPreloaded = true,
            Group = ActionDescription.ActionGroup.Save
          },
          new ActionDescription()
          {
            Label = "Ny konto-schema koppling",
            LabelTextId = "Text_Editor_AccountToResultingIntervalMap_New",
            ActOnPreloaded = true,
            Group = ActionDescription.ActionGroup.New
          },
          new ActionDescription()
          {
            Label = "Ta bort",
            LabelTextId = "Text_Editor_AccountToResultingIntervalMap_Delete",
            ActOnPreloaded = true,
            Group = ActionDescription.ActionGroup.Delete
          }
        }
      }.CreateItemDescription();
    }
  }
}
