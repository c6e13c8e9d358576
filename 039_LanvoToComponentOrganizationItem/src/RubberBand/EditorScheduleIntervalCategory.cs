/*
 * Builds a client editor description that shows schedule interval types grouped by their Category
 * string, with one editable item per category. The service call Gets on
 * IScheduleIntervalTypeService returns an array of ScheduleIntervalType. Iterator turns that array
 * into ScheduleIntervalCategory2 items, each carrying its Name and the matching SubTypes array.
 * The static delegates supply the item name, identity and child list for those items. Create wires
 * them into a SimpleClientEditor together with the caller's editor for the individual types.
 */
using System.Collections;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Component.Organization.Items.Services;
using PRITANEX.Shared.Items;
using System;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
  public class EditorScheduleIntervalCategory
  {
    /// <summary>
    /// Casts each item to ScheduleIntervalCategory2, so any other item type reaching this delegate
    /// throws InvalidCastException.
    /// </summary>
    private static ToItemName _ToItemName = new ToItemName((r) => new TSString(((ScheduleIntervalCategory2)r).Name));

    /// <summary>
    /// Reads the identity from the Name value, matching the Name field that Create marks with
    /// IsIdentity.
    /// </summary>
    private static GetIdentity _GetIdentity = new GetIdentity(i => i.ValueList["Name"]);

    /// <summary>
    /// Ignores the incoming predicate, so every service call gets the same three arguments, with
    /// null in the middle position.
    /// </summary>
    private static ServiceParametersGet _ServiceParametersGet = new ServiceParametersGet((resourcePredicate) => new object[] 
    { 
      OrganizationIdentifier.Default, 
      null,
      MyViewPeriod.Test
    });

    private static GetChildValues _GetChildValues = new GetChildValues((r) =>
                                                  {
                                                    List<Object> res = new List<object>();
                                                    // Null SubTypes yields an empty list rather than an
                                                    // error; otherwise each subtype is copied into a new
                                                    // list in array order.
                                                    if (!Object.ReferenceEquals(((ScheduleIntervalCategory2)r).SubTypes, null))
                                                      foreach (var child in ((ScheduleIntervalCategory2)r).SubTypes)
                                                        res.Add(child);
                                                    return res;
                                                  });

    /// <summary>
    /// Grouping is lazy, so nothing runs until the result is enumerated. For types A, B and C with
    /// categories X, Y and X, it yields category X with SubTypes [A, C] and category Y with [B].
    /// </summary>
    public static System.Collections.Generic.IEnumerable<Object> Iterator(Object result)
    {
      Dictionary<string, List<ScheduleIntervalType>> cats = new Dictionary<string, List<ScheduleIntervalType>>();
      // The service result must be a ScheduleIntervalType array, or this cast fails; a null result
      // passes the cast but throws NullReferenceException in the foreach.
      var categories = (ScheduleIntervalType[])result;
      foreach(var type in categories)
      {
        // A null Category makes ContainsKey throw ArgumentNullException, since Dictionary rejects
        // null keys.
        if (!cats.ContainsKey(type.Category))
          cats.Add(type.Category, new List<ScheduleIntervalType>());
        cats[type.Category].Add(type);
      }
      // Categories come out in the dictionary's enumeration order, which the library does not
      // promise will match the order in which they first appear.
      foreach (var cat in cats)
        yield return  new ScheduleIntervalCategory2()
        {
          Name = cat.Key,
          SubTypes = cat.Value.ToArray(),
        };
    }


    /// <summary>
    /// Takes the already built editor for single schedule interval types and uses it as the child
    /// editor of the hidden SubTypes field.
    /// </summary>
    public static SimpleClientEditor Create(SimpleClientEditor editorScheduleIntervalType)
    {
      // Registers ScheduleIntervalCategory2 before the description that names it is built, since
      // the service returns ScheduleIntervalType items and Iterator creates this type itself.
      RegistrateExtraTypes.Registrate(new Type[] { typeof(ScheduleIntervalCategory2)});
      var res = new SimpleClientEditor()
      {
        ComponentUri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalCategory",
        Caption = "Intervall",
        ToolTip = "ToolTip",
        CaptionTextId = "Text_Editor_ScheduleIntervalCategory_Caption",
        ToolTipTextId = "Text_Editor_ScheduleIntervalCategory_Caption_ToolTip",
        DescriptionName = new StringValueDescription { Key = "NameX" },
        ItemName = _ToItemName,
        GetIdentity = _GetIdentity,
        ServiceGets = new ServiceDescriptionGet[]
    { 
      new ServiceDescriptionGet() { Interface = typeof(IScheduleIntervalTypeService),
        Parameters = _ServiceParametersGet,
        MethodName = "Gets",
        GetIterator = Iterator }, 
    },
        ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.ScheduleIntervalCategory2",
        FieldGroupList = new List<SimpleClientEditorFieldGroup>
      {
        new SimpleClientEditorFieldGroup {
          // The group has two fields. Name is the identity and is limited to 50 characters.
          // SubTypes is hidden and filled through _GetChildValues, so each category's types are
          // edited with the passed-in editor.
          GroupName="Schemaintervall kategori",
          ToolTip = "toolTip",
          GroupNameTextId="Text_Editor_ScheduleIntervalCategory_GroupName",
          ToolTipTextId="Text_Editor_ScheduleIntervalCategory_GroupName_ToolTip",
          Collapsed = false,
          FieldList = new List<SimpleClientEditorFieldDescription>
        {
          new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Component.Organization.Items.RubberBand.ScheduleIntervalCategory2",
                                                 FieldName = "Name",
                                                 TSValueTypeName="M3.Shared.Items.TSString",
                                                 ValueDescription =  new StringValueDescription { IsIdentity = true,
                                                                                      ToolTip = "toolTip",
                                                                                      Label = "Namn",
                                                                                      DefaultValue = new TSString("defaultValue"),
                                                                                      MinLen = 0,
                                                                                      MaxLen = 50,
                                                                                      LabelTextId = "Text_Editor_ScheduleIntervalCategory_Name",
                                                                                      ToolTipTextId = "Text_Editor_ScheduleIntervalCategory_Name_ToolTip"}},
          new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Component.Organization.Items.RubberBand.ScheduleIntervalCategory2",
                                                 FieldName = "SubTypes",
                                                 TSValueTypeName="M3.Shared.Items.TSItemList",
                                                 KeyValueList="SubTypes",
                                                 GetChildValues = _GetChildValues,
                                                 ChildEditor = editorScheduleIntervalType,
                                                 ValueDescription = new ReferenceValueDescription { Hidden = true,
                                                                                                    Predicate = new PredicateCollection(new Relation[0])
                                                                                                  }},
            }}},
        ChildEditors = new List<ReferenceValueDescription> {},
        DetailedChildEditors = new List<ReferenceValueDescription> {
          new ReferenceValueDescription { Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalTypeReadyOnly",
                                          Key="----????Id",
                                          KeyValueList = "SubTypes",
                                          One2Many = true,
                                          Predicate = new PredicateCollection(new Relation[] { new Relation("?Id?", "???id???") })}
          },
        ActionList = new List<ActionDescription> 
      {
        new ActionDescription { Label = "Ångra", LabelTextId = "Text_Editor_ScheduleIntervalCategory_Reload", Group = ActionDescription.ActionGroup.Special},
      }
      };
      // Returns the result of CreateItemDescription rather than the configured editor object
      // itself.
      return res.CreateItemDescription();
    }
  }
}
