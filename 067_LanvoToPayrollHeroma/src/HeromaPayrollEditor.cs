/*
 * Builds the editor description for HeromaOptions items. The static Creator makes an instance and
 * calls Create, which first registers HeromaOptions with RegistrateExtraTypes. Create then
 * assembles a SimpleClientEditor with a hidden identity field, an editable name field, and two
 * hidden reference fields that link UserSelection and Config to the child editors passed in. The
 * static delegates give the editor an item's display name, the defaults for a new item and the
 * child lists. During load, UpgradeUserSelection converts items stored in the older
 * PayrollBaseOptions format.
 */
using System;
using System.Collections.Generic;

using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using System.Diagnostics.Contracts;
using LanvoTo;
using LanvoTo.Payroll.Base;


namespace LanvoTo.Payroll.Heroma
{
  class HeromaPayrollEditor
  {

    /// <summary>
    /// Shows the item's InstanceName as its display name. The item is cast to HeromaOptions, so an
    /// item of any other type throws InvalidCastException.
    /// </summary>
    static ToItemName toItemDescription = (object item) => { return new TSString(((HeromaOptions)item).InstanceName); };
    /// <summary>
    /// Defaults are given only for a top-level item, which has a null parent; any non-null parent
    /// throws ArgumentException.
    /// </summary>
    static NewDefaultValues newDefaults = (object parentItem) =>
        {
          if (parentItem == null) return HeromaOptions.Default;
          throw new ArgumentException();
        };

    /// <summary>
    /// Returns a list with zero or one element: the UserSelection if it is set, otherwise an empty
    /// list. ReferenceEquals compares references directly and skips any overloaded equality
    /// operator. A null argument fails when the property is read.
    /// </summary>
    static GetChildValues heromaOptionsUserSelection = (object heromaOptions) =>
    {
      List<object> list = new List<object>();
      // Only one.
      if (!Object.ReferenceEquals(((HeromaOptions)heromaOptions).UserSelection, null))
      {
        HeromaSelection HeromaSelection = ((HeromaOptions)heromaOptions).UserSelection;
        list.Add(HeromaSelection);
      }
      return list;
    };
    /// <summary>
    /// Works the same way as heromaOptionsUserSelection but for Config, returning an empty list or
    /// a list with the one PayrollBaseConfig.
    /// </summary>
    static GetChildValues heromaOptionsConfig = (object heromaOptions) =>
    {
      List<object> list = new List<object>();
      // Only one.
      if (!Object.ReferenceEquals(((HeromaOptions)heromaOptions).Config, null))
      {
        PayrollBaseConfig heromaConfig = ((HeromaOptions)heromaOptions).Config;
        list.Add(heromaConfig);
      }
      return list;
    };

    /// <summary>
    /// Creates a new instance on each call so that Create can bind the instance method
    /// UpgradeUserSelection as the editor's TryUpgradeDeserialize delegate.
    /// </summary>
    public static SimpleClientEditor Creator(string uri,
                                        SimpleClientEditor userSelectionEditor,
                                        SimpleClientEditor configEditor)
    {
      HeromaPayrollEditor editor = new HeromaPayrollEditor();
      return editor.Create(uri, userSelectionEditor, configEditor);
    }

    /// <summary>
    /// For transaction to update to an earlier saved item to new version.
    /// </summary>
    // Is run in the load transaction when the item has been serialized with an older object version.
    // To update the stored object to new version.
    private object UpgradeUserSelection(SimpleClientEditor editor, string s)
    {
      // First tries the current HeromaOptions format. Any exception is swallowed so that the older
      // format can be tried next.
      try
      {
        return editor.DeSerialize<HeromaOptions>(s);
      }
      catch (Exception)
      {
      }
      // Falls back to the older PayrollBaseOptions format. Config and InstanceName are copied
      // over, and the old selection is wrapped in a HeromaSelection whose four string arguments
      // are empty.
      try
      {
        PayrollBaseOptions config = editor.DeSerialize<PayrollBaseOptions>(s);
        return new HeromaOptions
        { Config = config.Config
        , InstanceName = config.InstanceName
        , UserSelection = new HeromaSelection("", "", "", "", config.UserSelection)
        };
      }
      catch (Exception)
      {
      }
      // Null is returned when neither format can be deserialized; the caller gets no exception.
      return null;
    }

    public SimpleClientEditor Create(string uri,
                                  SimpleClientEditor userSelectionEditor,
                                  SimpleClientEditor configEditor)
    {
      // HeromaOptions is registered before the editor is built and before CreateItemDescription is
      // called.
      RegistrateExtraTypes.Registrate(new Type[] { typeof(HeromaOptions) });
      // The KeyValueList keys "UserSelection" and "Config" appear both in the reference fields
      // below and in ChildEditors, so a key renamed in one place must be renamed in the other.
      // ChildEditors reads ComponentUri from both child editors, so Create throws if either editor
      // is null. ResourceTypeName repeats typeof(HeromaOptions).FullName in every field, the same
      // name that TryUpgradeDeserialize and the ItemName delegate work with.
      SimpleClientEditor editor = new SimpleClientEditor
      {
        ComponentUri = uri,
        Caption = "Löneöverföring Inställningar",
        CaptionTextId = "Text_Editor_Base_Caption",
        ToolTip = "ToolTip",
        ToolTipTextId = "Text_Editor_Base_Caption_ToolTip",
        DescriptionName = new StringValueDescription { Key = "NameX" },
        ItemName = toItemDescription,
        ResourceTypeName = typeof(HeromaOptions).FullName,
        TryUpgradeDeserialize = UpgradeUserSelection,
        NewDefaultValues = newDefaults,
        FieldGroupList = new List<SimpleClientEditorFieldGroup>
          {
            new SimpleClientEditorFieldGroup
            { GroupName = "Inställningar",
              GroupNameTextId = "Text_Editor_Base_GroupName",
              ToolTip = "toolTip",
              ToolTipTextId = "Text_Editor_Base_GroupName_ToolTip",
              Collapsed = false,
              FieldList = new List<SimpleClientEditorFieldDescription>
                {
                  new SimpleClientEditorFieldDescription
                  { ResourceTypeName = typeof(HeromaOptions).FullName,
                    FieldName = "dummyId",
                    TSValueTypeName = typeof(TSInt32).FullName, 
                    ValueDescription = new Int32ValueDescription
                    { Hidden = true,
                      IsIdentity = true
                    }
                  },
                  new SimpleClientEditorFieldDescription
                  { 
                    ResourceTypeName = typeof(HeromaOptions).FullName,
                    FieldName = "InstanceName",
                    TSValueTypeName = typeof(TSString).FullName,
                    ValueDescription = new StringValueDescription
                      { IsIdentity = false,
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
                    ResourceTypeName = typeof(HeromaOptions).FullName,
                    FieldName = "UserSelection",
                    TSValueTypeName = typeof(TSItemList).FullName,
                    KeyValueList = "UserSelection",
                    GetChildValues = heromaOptionsUserSelection,
                    ChildEditor = userSelectionEditor,
                    ValueDescription = new ReferenceValueDescription
                    { 
                      Hidden = true, Predicate = new PredicateCollection()
                    }
                  },
                  new SimpleClientEditorFieldDescription
                  {
                    ResourceTypeName = typeof(HeromaOptions).FullName,
                    FieldName = "Config",
                    TSValueTypeName = typeof(TSItemList).FullName,
                    KeyValueList = "Config",
                    GetChildValues = heromaOptionsConfig,
                    ChildEditor = configEditor,
                    ValueDescription = new ReferenceValueDescription
                    { 
                      Hidden = true, Predicate = new PredicateCollection()
                    }
                  }
                }
            }
          },
          ChildEditors = new List<ReferenceValueDescription>
          { new ReferenceValueDescription
            { Uri = userSelectionEditor.ComponentUri,
              KeyValueList = "UserSelection",
              One2Many = false,
              Predicate = new PredicateCollection() 
            },
            new ReferenceValueDescription()
            { Uri = configEditor.ComponentUri,
              KeyValueList = "Config",
              One2Many = false,
              Predicate = new PredicateCollection()
            }
          },
          DetailedChildEditors = new List<ReferenceValueDescription>(),
          ActionList = new List<ActionDescription>()
          {
            new ActionDescription()
            { Label = "Spara",
              LabelTextId = "Text_Editor_Base_Save",
              Group = ActionDescription.ActionGroup.Command,
              ActOnPreloaded = true
            }
          }
      };
      // Returns the description produced by CreateItemDescription, not the editor object built
      // above.
      return editor.CreateItemDescription();
    }
  }

}
