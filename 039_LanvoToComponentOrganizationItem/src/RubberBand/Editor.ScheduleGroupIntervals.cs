/*
 * Builds two client editor descriptions, one for schedule interval groups and one for the interval
 * types inside them. Create describes the group editor. It loads, creates, updates and deletes
 * ScheduleIntervalCategory objects through IScheduleIntervalCategoryService, and Iterator splits
 * the array that Gets returns into one item per category. CreateIntervalEditor describes the
 * interval-type editor, which declares no service calls of its own. Create takes that editor as
 * its argument and uses it as the child editor of each group's IntervalTypes list, so
 * CreateIntervalEditor must run first and its result must be passed in. The group editor also
 * names the interval editor's ComponentUri as a one-to-many detailed child, so the two URI strings
 * must stay identical.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Remoting;
using LanvoTo.Transformations;
using LanvoTo.Component.Organization.Items.Services;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
  /// <summary>
  /// Has no fields. Each call to Create or CreateIntervalEditor builds a new description from
  /// scratch.
  /// </summary>
  public class EditorScheduleGroupIntervals
  {
    /// <summary>
    /// Used as GetIterator for the Gets call, so the service result arrives here as a plain object.
    /// </summary>
    public static IEnumerable<object> Iterator(object result)
    {
      // The as-cast gives null when result is not a ScheduleIntervalCategory array, and the
      // foreach below then throws a NullReferenceException.
      ScheduleIntervalCategory[] schedules = result as ScheduleIntervalCategory[];
      // Because this is an iterator, neither the cast nor the loop runs until the caller starts
      // enumerating. An empty array yields no items.
      foreach (ScheduleIntervalCategory schedule in schedules)
      {
        yield return schedule;
      }
    }

    #region ScheduleIntervalCategory Editor

    /// <summary>
    /// editorScheduleIntervalType is not used for the group's own fields. It becomes the
    /// ChildEditor of the IntervalTypes field, so pass the editor returned by CreateIntervalEditor.
    /// </summary>
    public static SimpleClientEditor Create(SimpleClientEditor editorScheduleIntervalType)
    {
      // ItemName casts each row to ScheduleIntervalCategory and shows its Name. Any item of
      // another type makes the cast null, and reading Name then throws.
      return new SimpleClientEditor
      {
        Menu = "Redovisning/Schemaintervall",
        ComponentUri = "LanvoTo.zalnebex.se/RubberBand/ScheduleGroup",
        Caption = "Schemaintervall",
        ToolTip = "ToolTip",
        MenuTextId = "Text_Editor_ScheduleGroupIntervals_Menu",
        CaptionTextId = "Text_Editor_ScheduleGroupIntervals_Caption",
        ToolTipTextId = "Text_Editor_ScheduleGroupIntervals_Caption_ToolTip",
        DescriptionName = new StringValueDescription { Key = "NameX" },
        ItemName = (object r) => new TSString((r as ScheduleIntervalCategory).Name),
        RightsAttributes = new RightsAttribute[] { RightsAttribute.ScheduleIntervalType_Read,
                                                   RightsAttribute.ScheduleIntervalType_Read,
                                                   RightsAttribute.ScheduleIntervalType_Create },
        GetIdentity = (i) =>
                {
                  // Groups are identified by Id, the declared identity field.
                  return i.ValueList["Id"];
                },

        ServiceGets = new[]{new ServiceDescriptionGet
                     {
                       // The predicate handed to Parameters is ignored. Every load calls Gets with
                       // the default organization, a null second argument and MyViewPeriod.Test,
                       // and Iterator splits the result.
                       Interface = typeof (IScheduleIntervalCategoryService),
                       Parameters = (resourcePredicate) => new object[] { OrganizationIdentifier.Default,
                             null,
                             MyViewPeriod.Test },
                       MethodName = "Gets",
                       GetIterator = Iterator
                     }},
        ServiceDescriptionDelete = new ServiceDescriptionDelete
        {
          Interface = typeof(IScheduleIntervalCategoryService),
          MethodName = "Delete",
          Parameters = (resource) =>
            {
              // A resource that is not a ScheduleIntervalCategory becomes null here, and reading
              // its Id on the next line throws.
              var scheduleIntervalCategory = resource as ScheduleIntervalCategory;
              // Delete receives the Id after conversion by ToInternalIdentifier, not the raw Id
              // stored on the item.
              return new object[]{ OrganizationIdentifier.Default,
                                  IdentifierTransformations.ToInternalIdentifier(scheduleIntervalCategory.Id),
                                  MyViewPeriod.Test };
            }
        },
        ServiceDescriptionAdd = new ServiceDescriptionAdd
        {
          Interface = typeof(IScheduleIntervalCategoryService),
          MethodName = "Create",
          Parameters = (resource) =>
            {
              var scheduleIntervalCategory = resource as ScheduleIntervalCategory;
              // Create receives the whole category object, together with whatever its
              // IntervalTypes field holds at that moment.
              return new object[]{ OrganizationIdentifier.Default,
                                  scheduleIntervalCategory,
                                  MyViewPeriod.Test};
            },
          GetIdentity = (resource) =>
            {
              // The conversion here is ToInternalId, a different method from the
              // ToInternalIdentifier that Delete uses.
              var scheduleIntervalCategory = resource as ScheduleIntervalCategory;
              // The identity of a newly added item is the internal Id wrapped as a TSIdent.
              return new TSIdent(IdentifierTransformations.ToInternalId(scheduleIntervalCategory.Id));
            }
        },
        ServiceDescriptionUpdate = new ServiceDescriptionUpdate
        {
          Interface = typeof(IScheduleIntervalCategoryService),
          MethodName = "Update",
          Parameters = (item, resource) =>
            {
              // The item argument is unused. Only the edited resource is sent to Update, with the
              // same organization and period as the other calls.
              var scheduleIntervalCategory = resource as ScheduleIntervalCategory;
              return new object[]{ OrganizationIdentifier.Default,
                                  scheduleIntervalCategory,
                                  MyViewPeriod.Test};
            }
        },
        ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalCategory",

        NewDefaultValues = (r) =>
        {
          var scheduleIntervalCategory = r as ScheduleIntervalCategory;
          // The incoming object is changed in place and returned, not copied, so any Name it
          // carried is replaced by the placeholder.
          scheduleIntervalCategory.Name = "<Schemaintervall grupp>";
          return scheduleIntervalCategory;
        },

        FieldGroupList = new List<SimpleClientEditorFieldGroup>
        {
          new SimpleClientEditorFieldGroup
          {
            // The group is shown expanded and holds three fields in this order: Id, Name and the
            // IntervalTypes list.
            GroupName = "Schemaintervall grupper",
            ToolTip = "toolTip",
            GroupNameTextId = "Text_Editor_ScheduleGroupIntervals_GroupName",
            ToolTipTextId = "Text_Editor_ScheduleGroupIntervals_GroupName_ToolTip",
            Collapsed = false,

            FieldList = new List<SimpleClientEditorFieldDescription>
            {
              new SimpleClientEditorFieldDescription
              {
                // Id is hidden and marked as the identity, which matches the "Id" key that
                // GetIdentity reads from ValueList.
                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalCategory",
                FieldName = "Id",
                TSValueTypeName = "M3.Shared.Items.TSIdent",
                ValueDescription = new IdentValueDescription { Hidden = true, IsIdentity = true }
              },

              new SimpleClientEditorFieldDescription
              {
                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalCategory",
                FieldName = "Name",
                TSValueTypeName = "M3.Shared.Items.TSString",
                ValueDescription = new StringValueDescription
                {
                  ToolTip = "toolTip",
                  Label = "Namn",
                  DefaultValue = new TSString("defaultValue"),
                  MinLen = 0,
                  MaxLen = 50,
                  LabelTextId = "Text_Editor_ScheduleGroupIntervals_Name",
                  ToolTipTextId = "Text_Editor_ScheduleGroupIntervals_Name_ToolTip"
                }
              },

              new SimpleClientEditorFieldDescription
              {
                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalCategory",
                FieldName = "IntervalTypes",
                TSValueTypeName = "M3.Shared.Items.TSItemList",
                KeyValueList = "IntervalTypes",
                GetChildValues = (r) =>
                {
                  // Copies IntervalTypes into a new object list, so the child editor always gets a
                  // list, never null. For example, a group with two interval types yields two
                  // elements, and a group whose IntervalTypes is null yields an empty list.
                  List<object> childValues = new List<object>();
                  // ReferenceEquals checks for null without going through any overloaded equality
                  // operator.
                  if (!object.ReferenceEquals((r as ScheduleIntervalCategory).IntervalTypes, null))
                  {
                    foreach (object o in (r as ScheduleIntervalCategory).IntervalTypes)
                    {
                      childValues.Add(o);
                    }
                  }
                  return childValues;
                },
                ChildEditor = editorScheduleIntervalType,
                ValueDescription = new ReferenceValueDescription
                {
                  Hidden = true,
                  Predicate = new PredicateCollection
                  {  }
                }
              }
            }
          }
       },

        ChildEditors = new List<ReferenceValueDescription>
        {
        },
        DetailedChildEditors = new List<ReferenceValueDescription>
        {
          new ReferenceValueDescription 
          {
            // This Uri must equal the ComponentUri set in CreateIntervalEditor. One2Many together
            // with KeyValueList "IntervalTypes" ties one group to the many intervals in its
            // IntervalTypes field.
            Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleGroupInterval",
            Key = "----????Id",
            KeyValueList = "IntervalTypes",
            One2Many = true,
            Predicate = new PredicateCollection
            {
              new Relation("?Id?","???id???")
            }
          }
        },
        ActionList = new List<ActionDescription>
        { 
          new ActionDescription
          {
            // The group editor offers four actions: Save, New, Delete and Reload. None of them
            // sets ActOnPreloaded, unlike the interval editor's actions.
            Label = "Spara",
            LabelTextId = "Text_Editor_ScheduleGroupIntervals_Save",
            Group = ActionDescription.ActionGroup.Save
          },
          new ActionDescription
          {
            Label = "Ny grupp",
            LabelTextId = "Text_Editor_ScheduleGroupIntervals_New",
            Group = ActionDescription.ActionGroup.New,
            ConstructionRelations = new List<ConstructionRelation>
            {
              new ConstructionRelation
              {
                // New constructs through this same editor's URI with an empty relation list, so no
                // values from the current group are carried into the new one.
                Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleGroup",
                ListRelations = new List<Relation>()
              }
            }
          },
          new ActionDescription
          {
            Label = "Ta bort",
            LabelTextId = "Text_Editor_ScheduleGroupIntervals_Delete",
            Group = ActionDescription.ActionGroup.Delete
          },
          new ActionDescription
          {
            Label = "Ångra",
            LabelTextId = "Text_Editor_ScheduleGroupIntervals_Reload",
            Group = ActionDescription.ActionGroup.Reload
          }
         }
      }.CreateItemDescription();
    }

    #endregion

    #region ScheduleIntervalType Editor


    /// <summary>
    /// Builds the interval-type editor. Unlike Create, it sets no Menu and no service descriptions,
    /// so it has no Gets, Create, Update or Delete calls of its own.
    /// </summary>
    public static SimpleClientEditor CreateIntervalEditor()
    {

      // ItemName casts each row to ScheduleIntervalType. A row of any other type makes the cast
      // null, and reading Name then throws.
      return new SimpleClientEditor
      {
        ComponentUri = "LanvoTo.zalnebex.se/RubberBand/ScheduleGroupInterval",
        Caption = "Schemaintervall",
        ToolTip = "ToolTip",
        CaptionTextId = "Text_Editor_ScheduleGroupIntervals_Editor_Caption",
        ToolTipTextId = "Text_Editor_ScheduleGroupIntervals_Editor_Caption_Tooltip",
        DescriptionName = new StringValueDescription { Key = "NameX" },
        ItemName = (object r) => new TSString((r as ScheduleIntervalType).Name),


        GetIdentity = (i) =>
                {
                  // Like the group editor, intervals are identified by Id.
                  return i.ValueList["Id"];
                },


        ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",

        NewDefaultValues = (r) =>
        {
          var scheduleIntervalType = r as ScheduleIntervalType;
          // As in the group editor, the passed object is changed in place and returned, and its
          // Name is overwritten with this placeholder.
          scheduleIntervalType.Name = "<Namn>";
          return scheduleIntervalType;
        },

        FieldGroupList = new List<SimpleClientEditorFieldGroup>
        {
          new SimpleClientEditorFieldGroup
          {
            // Category is both hidden and read-only, so Name (0 to 50 characters) is the only
            // field shown for editing.
            GroupName = "Schemaintervall",
            ToolTip = "toolTip",
            GroupNameTextId = "Text_Editor_ScheduleGroupIntervals_Editor_GroupName",
            ToolTipTextId = "Text_Editor_ScheduleGroupIntervals_Editor_GroupName_ToolTip",
            Collapsed = false,

            FieldList = new List<SimpleClientEditorFieldDescription>
            {
              new SimpleClientEditorFieldDescription
              {
                // Id is hidden and marked as the identity, matching the "Id" key that GetIdentity
                // reads.
                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                FieldName = "Id",
                TSValueTypeName = "M3.Shared.Items.TSIdent",
                ValueDescription = new IdentValueDescription { Hidden = true, IsIdentity = true }
              },
              new SimpleClientEditorFieldDescription
              {
                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                FieldName = "Category",
                TSValueTypeName = "M3.Shared.Items.TSString",
                IsReadonly = true,
                ValueDescription = new StringValueDescription
                {
                  Hidden = true,
                  ToolTip = "toolTip",
                  Label = "Intervall grupp",
                  DefaultValue = new TSString("defaultValue"),
                  MinLen = 0,
                  MaxLen = 4000,
                  LabelTextId = "Text_Editor_ScheduleGroupIntervals_Editor_Category",
                  ToolTipTextId = "Text_Editor_ScheduleGroupIntervals_Editor_Category_ToolTip"
                }
              },
              new SimpleClientEditorFieldDescription
              {
                ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleIntervalType",
                FieldName = "Name",
                TSValueTypeName = "M3.Shared.Items.TSString",
                ValueDescription = new StringValueDescription
                {
                  ToolTip = "toolTip",
                  Label = "Schemaintervall namn",
                  DefaultValue = new TSString("defaultValue"),
                  MinLen = 0,
                  MaxLen = 50,
                  LabelTextId = "Text_Editor_ScheduleGroupIntervals_Editor_Name",
                  ToolTipTextId = "Text_Editor_ScheduleGroupIntervals_Editor_Name_ToolTip"
                }
              }
            }
          }
       },

        ChildEditors = new List<ReferenceValueDescription>
        {
        },
        DetailedChildEditors = new List<ReferenceValueDescription>
        {
        },
        ActionList = new List<ActionDescription>
        { 
          new ActionDescription
          {
            // Save, New and Delete set ActOnPreloaded; Reload does not. The New action's
            // ConstructionRelations list is empty.
            Label = "Spara",
            LabelTextId = "Text_Editor_ScheduleGroupIntervals_Editor_Save",
            Group = ActionDescription.ActionGroup.Save,
            ActOnPreloaded = true,
          },
          new ActionDescription
          {
            Label = "Nytt Schemaintervall",
            LabelTextId = "Text_Editor_ScheduleGroupIntervals_Editor_New",
            Group = ActionDescription.ActionGroup.New,
            ActOnPreloaded = true,
            ConstructionRelations = new List<ConstructionRelation>()
          },
          new ActionDescription
          {
            Label = "Ta bort",
            LabelTextId = "Text_Editor_ScheduleGroupIntervals_Editor_Delete",
            Group = ActionDescription.ActionGroup.Delete,
            ActOnPreloaded = true
          },
          new ActionDescription
          {
            Label = "Ångra",
            LabelTextId = "Text_Editor_ScheduleGroupIntervals_Editor_Reload",
            Group = ActionDescription.ActionGroup.Reload
          }
         }
      }.CreateItemDescription();
    }


    #endregion
  }
}
