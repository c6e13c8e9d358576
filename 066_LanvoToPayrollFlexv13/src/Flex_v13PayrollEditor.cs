/*
 * Builds the settings editor for a Flex_v13 payroll. The static Creator makes an instance and
 * calls Create. Create registers the options type, then fills a SimpleClientEditor with a caption,
 * one field group, two child editor references and a save action. It returns the result of
 * CreateItemDescription. The two editors passed in are wired in twice: as ChildEditor of the
 * UserSelection and Config fields, and through their ComponentUri in ChildEditors. Stored text
 * that does not deserialize as Flex_v13Options goes through UpgradeUserSelection, which tries the
 * base options shape instead.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;
using PRITANEX.Shared.Items;

namespace LanvoTo.Payroll.Flex_v13
{
  /// <summary>
  /// Settings editor for Flex_v13 payroll
  /// </summary>
  class Flex_v13PayrollEditor
  {
    #region ClientEditor
    /// <summary>
    /// Creates a ClientEditor for the payroll
    /// </summary>
    /// <param name="uri">The uri of the payroll</param>
    /// <param name="userSelectionEditor">The ClientEditor for the user selection</param>
    public static SimpleClientEditor Creator(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
    {
      // A fresh instance is needed because Create and the UpgradeUserSelection delegate are
      // instance members; no state is kept on it between calls.
      Flex_v13PayrollEditor editor = new Flex_v13PayrollEditor();
      return editor.Create(uri, userSelectionEditor, configEditor);
    }

    /// <summary>
    /// Used as TryUpgradeDeserialize. It first tries the current Flex_v13Options shape. If that
    /// throws, it reads the text as PayrollBaseOptions, copies Config and InstanceName, and wraps
    /// the old user selection in a Flex_v13Selection. It returns null when both attempts throw.
    /// </summary>
    private object UpgradeUserSelection(SimpleClientEditor editor, string s)
    {
      try
      {
        return editor.DeSerialize<Flex_v13Options>(s);
      }
      catch (Exception)
      {
        try
        {
          // Example: text saved in the base options format fails the first call and succeeds here.
          // The upgraded selection is then dated DateTime.Today, so its date depends on the day
          // the upgrade runs, not on when the data was saved.
          var def = editor.DeSerialize<PayrollBaseOptions>(s);
          return new Flex_v13Options
            {
              Config = def.Config,
              InstanceName = def.InstanceName,
              UserSelection = new Flex_v13Selection(DateTime.Today, def.UserSelection)
            };

        }
        catch (Exception)
        {
          // Do nothing
        }
      }
      // Reached only when both deserializations threw, since each successful path returns earlier.
      return null;
    }

    /// <summary>
    /// The creator of the ClientEditor
    /// </summary>
    /// <param name="uri">The uri of the payroll</param>
    /// <param name="userSelectionEditor">The ClientEditor for the user selection</param>
    /// <returns>The newly created ClientEditor</returns>
    public SimpleClientEditor Create(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
    {
      // Runs on every Create call, before the editor description is assembled.
      RegistrateExtraTypes.Registrate(typeof(Flex_v13Options));

      var retval = new SimpleClientEditor
      {
        ComponentUri = uri,
        Caption = "Löneöverföring Inställningar",
        CaptionTextId = "Text_Editor_Base_Caption",
        ToolTip = "ToolTip",
        ToolTipTextId = "Text_Editor_Base_Caption_ToolTip",
        DescriptionName = new StringValueDescription { Key = "NameX" },
        ItemName = (r) => new TSString(((Flex_v13Options)r).InstanceName),
        ResourceTypeName = "LanvoTo.Payroll.Flex_v13.Flex_v13Options",
        TryUpgradeDeserialize = UpgradeUserSelection,
        NewDefaultValues = (r) =>
        {
          // Only a null argument yields the default options; any non-null argument throws
          // ArgumentException instead of being copied.
          if (r == null)
            return Flex_v13Options.Default;
          else
            throw new ArgumentException();
        },
        FieldGroupList = new List<SimpleClientEditorFieldGroup>
          {new SimpleClientEditorFieldGroup
            {
              GroupName = "Inställningar",
              GroupNameTextId = "Text_Editor_Base_GroupName",
              ToolTip = "toolTip",
              ToolTipTextId = "Text_Editor_Base_GroupName_ToolTip",
              Collapsed = false,
              FieldList = new List<SimpleClientEditorFieldDescription>
                {
                  new SimpleClientEditorFieldDescription
                    {
                      // dummyId is hidden and marked as the identity field, so the visible
                      // InstanceName field is not used as identity (IsIdentity is false there).
                      ResourceTypeName = "LanvoTo.Payroll.Flex_v13.Flex_v13Options",
                      FieldName = "dummyId",
                      TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                      ValueDescription = new Int32ValueDescription
                      {
                        Hidden = true,
                        IsIdentity = true
                      }
                    },
                  new SimpleClientEditorFieldDescription
                    {
                      ResourceTypeName = "LanvoTo.Payroll.Flex_v13.Flex_v13Options",
                      FieldName = "InstanceName",
                      TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                      ValueDescription = new StringValueDescription
                      {
                        IsIdentity = false,
                        ToolTip = "toolTip",
                        ToolTipTextId = "Text_Editor_Base_InstanceName_ToolTip",
                        Label = "Namn",
                        LabelTextId = "Text_Editor_Base_InstanceName",
                        Hidden = false,
                        Nullable = false,
                        DefaultValue = new TSString("defaultValue"),
                        MinLen = 0,
                        MaxLen = 4000
                      }
                    },
                  new SimpleClientEditorFieldDescription
                    {
                      ResourceTypeName = "LanvoTo.Payroll.Flex_v13.Flex_v13Options",
                      FieldName = "UserSelection",
                      TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                      KeyValueList = "UserSelection",
                      GetChildValues = r =>
                        {
                          // Yields zero or one child. A null UserSelection gives an empty list
                          // rather than a list holding null, so the child editor gets no entries.
                          var values = new List<object>();
                          if (!ReferenceEquals(((Flex_v13Options)r).UserSelection, null))
                          {
                            var v = ((Flex_v13Options)r).UserSelection;
                            values.Add(v);
                          }
                          return values;
                        },
                      ChildEditor = userSelectionEditor,
                      ValueDescription = new ReferenceValueDescription
                      {
                        Hidden = true,
                        Predicate = new PredicateCollection()
                      }
                    },
                  new SimpleClientEditorFieldDescription
                    {
                      ResourceTypeName = "LanvoTo.Payroll.Flex_v13.Flex_v13Options",
                      FieldName = "Config",
                      TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                      KeyValueList = "Config",
                      GetChildValues = r =>
                      {
                        // Same rule as for UserSelection: an empty list when Config is null,
                        // otherwise a one-item list holding the Config object.
                        var values = new List<object>();
                        if (!ReferenceEquals(((Flex_v13Options)r).Config, null))
                        {
                          var v = ((Flex_v13Options)r).Config;
                          values.Add(v);
                        }
                        return values;
                      },
                      ChildEditor = configEditor,
                      ValueDescription = new ReferenceValueDescription
                      {
                        Hidden = true,
                        Predicate = new PredicateCollection()
                      }
                    }
                }
            }
          },
        ChildEditors = new List<ReferenceValueDescription>
            {
              new ReferenceValueDescription
                {
                  // Reads ComponentUri from the editor passed in, so a null userSelectionEditor
                  // (or configEditor below) fails here. The KeyValueList values must match those
                  // given on the UserSelection and Config fields above.
                  Uri = userSelectionEditor.ComponentUri,
                  KeyValueList = "UserSelection",
                  One2Many = false,
                  Predicate = new PredicateCollection()
                },
              new ReferenceValueDescription
              {
                Uri = configEditor.ComponentUri,
                KeyValueList = "Config",
                One2Many = false,
                Predicate = new PredicateCollection()
              }
            },
        DetailedChildEditors = new List<ReferenceValueDescription>(),

        ActionList = new List<ActionDescription>
          { new ActionDescription
            {
              // The only action in the list; it is placed in the Database group and acts on
              // preloaded data.
              Label = "Spara",
              LabelTextId = "Text_Editor_Base_Save",
              Group = ActionDescription.ActionGroup.Database,
              ActOnPreloaded = true
            }
        }
      }.CreateItemDescription();
      // Returns what CreateItemDescription produced from the editor literal, not the literal
      // itself.
      return retval;
    }
    #endregion
  }
}
