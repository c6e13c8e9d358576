/*
 * Builds the top-level editor description for the rule configuration. It first registers the
 * configuration, header and map types. It then describes one field group: a hidden identity, the
 * header description and the map list, which is edited through the given child map editor. The map
 * editor's ComponentUri must already be set, because it is reused as the link for the detailed
 * child editor. The result is whatever CreateItemDescription produces from the assembled
 * SimpleClientEditor.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.AccountToResultingInterval
{
  public class AccountToResultingIntervalEditor
  {
    public SimpleClientEditor Create(string uriEditor, SimpleClientEditor mapEditor)
    {
      #region "Registrering av typerna som ska hanteras av denna editor."
      // The map editor registers these same three types as well, so the registration calls run
      // again whenever either editor is created.
      RegistrateExtraTypes.Registrate(typeof(AccountToResultingIntervalConfiguration));
      RegistrateExtraTypes.Registrate(typeof(AccountToResultingIntervalHeader));
      RegistrateExtraTypes.Registrate(typeof(AccountToResultingIntervalMap));
      #endregion

      return new SimpleClientEditor()
      {
        ComponentUri = uriEditor,
        Caption = "Konto till schemaintervall",
        CaptionTextId = "Text_Editor_AccountToResultingIntervalConfiguration_Caption",
        DescriptionName = new StringValueDescription(),
        ItemName = delegate(object obj) { return new TSString("Konto till schema"); },
        NewDefaultValues = delegate(object o)
        {
          // Defaults are produced only for a null argument. A fresh configuration gets dummyId 1,
          // a fixed Swedish header text and an empty map array, so the rule's loops see zero rows
          // and not a null array. Any non-null argument throws NotImplementedException.
          if (o == null)
          {
            AccountToResultingIntervalConfiguration configuration = new AccountToResultingIntervalConfiguration();
            configuration.dummyId = 1;

            AccountToResultingIntervalHeader header = new AccountToResultingIntervalHeader();
            header.Description = "Omkonteringsregel";
            configuration.Header = header;

            configuration.map = new AccountToResultingIntervalMap[0];

            return configuration;
          }
          else
            throw new NotImplementedException();
        },
        ResourceTypeName = "LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalConfiguration",

        FieldGroupList = new List<SimpleClientEditorFieldGroup>()
        {
          new SimpleClientEditorFieldGroup()
          {
            // The group has three fields, in order: the hidden identity dummyId, the
            // Header.Description text of 0 to 1024 characters that may be null, and the hidden map
            // list shown through the child editor.
            GroupName = "Konto till intervall",
            GroupNameTextId = "Text_Editor_AccountToResultingIntervalConfiguration_GroupName",
            ToolTipTextId = "Text_Editor_AccountToResultingIntervalConfiguration_GroupName_ToolTip",
            ToolTip = "",
            Collapsed = false,
            FieldList = new List<SimpleClientEditorFieldDescription>()
            {
              new SimpleClientEditorFieldDescription()
              {
                ResourceTypeName = "LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalConfiguration",
                FieldName = "dummyId",
                TSValueTypeName = typeof(TSInt32).ToString(),
                ValueDescription = new Int32ValueDescription() { Hidden = true, IsIdentity = true }
              },
              new SimpleClientEditorFieldDescription()
              {
                ResourceTypeName = "LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalConfiguration",
                FieldName = "Header.Description",
                TSValueTypeName = typeof(TSString).ToString(),
                ValueDescription = new StringValueDescription() { Label = "Beskrivning", MaxLen = 1024, MinLen = 0, Nullable = true, ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                                                  LabelTextId = "Text_Editor_AccountToResultingIntervalConfiguration_Header_Description", ToolTipTextId = "Text_Editor_AccountToResultingIntervalConfiguration_Header_Description_ToolTip" }
              },
              new SimpleClientEditorFieldDescription()
              {
                ResourceTypeName = "LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalConfiguration",
                FieldName = "map",
                TSValueTypeName = typeof(TSItemList).ToString(),
                KeyValueList = "maps",
                GetChildValues = delegate(object row)
                {
                  // Copies the map rows into a new list and returns an empty list when map is
                  // null. The row is cast directly to the configuration type, so passing any other
                  // type throws InvalidCastException.
                  List<object> l = new List<object>();
                  if (!object.ReferenceEquals(((AccountToResultingIntervalConfiguration) row).map, null))
                    foreach (AccountToResultingIntervalMap i in ((AccountToResultingIntervalConfiguration) row).map)
                      l.Add(i);
                  return l;
                },
                ChildEditor = mapEditor,
                ValueDescription = new ReferenceValueDescription()
                {
                  Hidden = true, Predicate = new PredicateCollection(new Relation[0])
                }
              },
            }
          }
        },
        DetailedChildEditors = new List<ReferenceValueDescription>()
        {
          new ReferenceValueDescription()
          {
            // Links the map rows to the child editor by its URI and by the same key list name used
            // on the map field. The link is one-to-many with an empty predicate.
            Uri = mapEditor.ComponentUri,
            KeyValueList = "maps",
            One2Many = true,
            Predicate = new PredicateCollection(new Relation[0])
          }
        },
        ActionList = new List<ActionDescription>()
        {
          new ActionDescription()
          {
            // Save is the only action at this level; adding and deleting rows is left to the map
            // editor.
            Label = "Spara",
            LabelTextId = "Text_Editor_AccountToResultingIntervalConfiguration_Save",
            ActOnPreloaded = true,
            Group = ActionDescription.ActionGroup.Save
          }
        }
      }.CreateItemDescription();
    }
  }
}
