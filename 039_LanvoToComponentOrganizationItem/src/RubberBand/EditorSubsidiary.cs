/*
 * Builds a declarative description of the client editor for Subsidiary resources. It covers the
 * menu entry, captions and their text ids, the editable fields, the action buttons, and which
 * ISubsidiaryService methods read, create, update and delete records. Create fills one
 * SimpleClientEditor in a single object initializer and returns the result of calling
 * CreateItemDescription on it, so nothing here calls the service directly. Each service
 * description only names an interface, a method name and a lambda that builds the argument array.
 * Every one of those arrays starts with OrganizationIdentifier.Default and ends with
 * MyViewPeriod.Test. The URI string and the resource type name are each repeated several times as
 * literals, so a change to either must be made at every copy.
 */
namespace LanvoTo.Component.Organization.Items.RubberBand
{
   using System;
   using System.Collections.Generic;
   using PRITANEX.Shared.Items;
   using LanvoTo.Items.Rubberband;
   using LanvoTo.WebTime.Bocif;
   using LanvoTo.Component.Organization.Items.Services;

   /// <summary>
   /// Holds no fields or instance members; the static Create method is its only member, so the
   /// class is used only through that factory and each call builds a new, independent editor
   /// description.
   /// </summary>
   internal class EditorSubsidiary
   {
      /// <summary>
      /// Skapar en redigerare för resursen Subsidiary
      /// </summary>
      public static SimpleClientEditor Create()
      {
         // The caller gets back whatever CreateItemDescription returns, not this variable, so
         // settings on this editor reach the caller only through that call at the end of the
         // method.
         SimpleClientEditor ret;
         // ItemName casts its argument straight to Subsidiary, so handing it any other resource
         // type throws InvalidCastException. GetIdentity reads the "Id" key from the item's
         // ValueList, and that key must stay equal to the FieldName of the hidden identity field
         // below. NewDefaultValues ignores its argument and returns a fresh Subsidiary holding
         // placeholder text. For example, "<Orgnr>" is 7 characters, within the 11-character
         // MaxLen that the Orgnr field allows. RightsAttributes lists three rights: read, update
         // and create.
         ret = new SimpleClientEditor
                  {
                     Menu = "Organisation/Företag",
                     ComponentUri = "LanvoTo.zalnebex.se/RubberBand/Subsidiary",
                     Caption = "Dotterföretag/filialer",
                     ToolTip = "ToolTip",
                     MenuTextId = "Text_Editor_Subsidiary_Menu",
                     CaptionTextId = "Text_Editor_Subsidiary_Caption",
                     ToolTipTextId = "Text_Editor_Subsidiary_Caption_ToolTip",
                     DescriptionName = new StringValueDescription { Key = "Name" },
                     ItemName = (r) => new TSString(((Subsidiary)r).Name),
                     RightsAttributes = new[]
                                        {
                                           RightsAttribute.Subsidiary_Read,
                                           RightsAttribute.Subsidiary_Update,
                                           RightsAttribute.Subsidiary_Create
                                        },
                     GetIdentity = (i) => i.ValueList["Id"],

                     ServiceGets =
                        new[]
                        {
                           new ServiceDescriptionGet
                           {
                              // This lambda ignores its resourcePredicate and always returns the
                              // same three arguments, with null in the middle slot, so the
                              // predicate never reaches GetSubsidiaries. The delete, add and
                              // update descriptions below put the resource in that middle slot
                              // instead. The update lambda also ignores its item argument and
                              // passes only the resource. Method names are plain strings resolved
                              // against the interface type at run time, so renaming a service
                              // method without changing the string here is not caught at compile
                              // time.
                              Interface = typeof (ISubsidiaryService),
                              Parameters = (resourcePredicate) =>
                                           new object[]
                                           {
                                              OrganizationIdentifier.Default, null,
                                              MyViewPeriod.Test
                                           },
                              MethodName = "GetSubsidiaries"
                           }
                        },

                     ServiceDescriptionDelete = new ServiceDescriptionDelete
                                                {
                                                   Interface = typeof (ISubsidiaryService),
                                                   MethodName = "DeleteSubsidiary",
                                                   Parameters = (resource) =>
                                                                new[]
                                                                {
                                                                   OrganizationIdentifier.Default, resource,
                                                                   MyViewPeriod.Test
                                                                }
                                                },

                     ServiceDescriptionAdd = new ServiceDescriptionAdd
                                             {
                                                Interface = typeof (ISubsidiaryService),
                                                MethodName = "CreateSubsidiary",
                                                Parameters = (resource) =>
                                                             new[]
                                                             {
                                                                OrganizationIdentifier.Default, resource,
                                                                MyViewPeriod.Test
                                                             }
                                             },

                     ServiceDescriptionUpdate = new ServiceDescriptionUpdate
                                                {
                                                   Interface = typeof (ISubsidiaryService),
                                                   MethodName = "UpdateSubsidiary",
                                                   Parameters = (item, resource) =>
                                                                new[]
                                                                {
                                                                   OrganizationIdentifier.Default, resource,
                                                                   MyViewPeriod.Test
                                                                }
                                                },

                     ResourceTypeName = "LanvoTo.WebTime.Bocif.Subsidiary",
                     NewDefaultValues = (r) => new Subsidiary { Name = "<Namn>", Orgnr = "<Orgnr>" },

                     FieldGroupList = new List<SimpleClientEditorFieldGroup>
                                      {
                                         new SimpleClientEditorFieldGroup
                                         {
                                            // All three fields repeat ResourceTypeName
                                            // "LanvoTo.WebTime.Bocif.Subsidiary", which matches
                                            // the editor's own ResourceTypeName. Name may not be
                                            // null and holds up to 4000 characters. Orgnr may be
                                            // null and holds at most 11 characters, and both have
                                            // MinLen 0.
                                            GroupName = "Företag / filial",
                                            ToolTip = "toolTip",
                                            GroupNameTextId =
                                               "Text_Editor_Subsidiary_GroupName",
                                            ToolTipTextId =
                                               "Text_Editor_Subsidiary_GroupName_ToolTip",
                                            Collapsed = false,
                                            FieldList = new List<SimpleClientEditorFieldDescription>
                                                         {
                                                            new SimpleClientEditorFieldDescription
                                                            {
                                                               // Id is both hidden and marked as the identity, so
                                                               // it does not appear as an editable input but
                                                               // remains the key that GetIdentity reads. The
                                                               // TSValueTypeName values are plain strings naming
                                                               // value types, so the compiler does not check them
                                                               // against the TSString and TSIdent types used in
                                                               // code. Name and Orgnr each carry a DefaultValue of
                                                               // "defaultValue", which is set separately from the
                                                               // "<Namn>" and "<Orgnr>" placeholders that
                                                               // NewDefaultValues puts into a new Subsidiary.
                                                               ResourceTypeName =
                                                                  "LanvoTo.WebTime.Bocif.Subsidiary",
                                                               FieldName = "Id",
                                                               TSValueTypeName =
                                                                  "M3.Shared.Items.TSIdent",
                                                               ValueDescription = new IdentValueDescription
                                                               {
                                                                  Hidden =
                                                                     true,
                                                                  IsIdentity =
                                                                     true
                                                               }
                                                            },

                                                            new SimpleClientEditorFieldDescription
                                                            {
                                                               ResourceTypeName =
                                                                  "LanvoTo.WebTime.Bocif.Subsidiary",
                                                               FieldName = "Name",
                                                               TSValueTypeName =
                                                                  "M3.Shared.Items.TSString",
                                                               ValueDescription = new StringValueDescription
                                                               {
                                                                  ToolTip = "toolTip",
                                                                  Label = "Namn",
                                                                  Hidden = false,
                                                                  Nullable = false,
                                                                  DefaultValue =
                                                                     new TSString(
                                                                     "defaultValue"),
                                                                  MinLen = 0,
                                                                  MaxLen = 4000,
                                                                  LabelTextId =
                                                                     "Text_Editor_Subsidiary_Name",
                                                                  ToolTipTextId =
                                                                     "Text_Editor_Subsidiary_Name_ToolTip"
                                                               }
                                                            },

                                                            new SimpleClientEditorFieldDescription
                                                            {
                                                               ResourceTypeName =
                                                                  "LanvoTo.WebTime.Bocif.Subsidiary",
                                                               FieldName = "Orgnr",
                                                               TSValueTypeName =
                                                                  "M3.Shared.Items.TSString",
                                                               ValueDescription = new StringValueDescription
                                                               {
                                                                  ToolTip = "toolTip",
                                                                  Label = "Organisationsnr",
                                                                  Hidden = false,
                                                                  Nullable = true,
                                                                  DefaultValue =
                                                                     new TSString(
                                                                     "defaultValue"),
                                                                  MinLen = 0,
                                                                  MaxLen = 11,
                                                                  LabelTextId =
                                                                     "Text_Editor_Subsidiary_Orgnr",
                                                                  ToolTipTextId =
                                                                     "Text_Editor_Subsidiary_Orgnr_ToolTip"
                                                               }
                                                            }
                                                         }
                                         }
                                      },

                     ChildEditors = new List<ReferenceValueDescription>(),
                     DetailedChildEditors = new List<ReferenceValueDescription>(),

                     ActionList = new List<ActionDescription>
                                  {
                                     new ActionDescription
                                     {
                                        // There are four actions, each placed in its own
                                        // ActionGroup: save in Always, new in EmptyModel, delete
                                        // in Delete, and the undo action labelled "Ångra" in
                                        // EditedAndValid, whose text id ends in Reload rather than
                                        // Undo. Each literal Label sits beside a LabelTextId,
                                        // following the same pairing as Menu with MenuTextId and
                                        // Caption with CaptionTextId above.
                                        Label = "Spara",
                                        LabelTextId = "Text_Editor_Subsidiary_Save",
                                        Group = ActionDescription.ActionGroup.Always
                                     },
                                     new ActionDescription
                                     {
                                        Label = "Ny",
                                        LabelTextId = "Text_Editor_Subsidiary_New",
                                        Group = ActionDescription.ActionGroup.EmptyModel,
                                        ConstructionRelations = new List<ConstructionRelation>()
                                                                   {
                                                                      new ConstructionRelation
                                                                      {
                                                                         // This URI repeats the editor's own ComponentUri, so
                                                                         // the "Ny" action's construction relation points
                                                                         // back at this same Subsidiary editor. It carries an
                                                                         // empty ListRelations list, much as ChildEditors and
                                                                         // DetailedChildEditors above are empty, so no
                                                                         // related items are declared for the new record.
                                                                         Uri =
                                                                            "LanvoTo.zalnebex.se/RubberBand/Subsidiary",
                                                                         ListRelations =
                                                                            new List<PRITANEX.Shared.Items.Relation>()
                                                                      }
                                                                   }
                                     },
                                     new ActionDescription
                                     {
                                        Label = "Ta bort",
                                        LabelTextId = "Text_Editor_Subsidiary_Delete",
                                        Group = ActionDescription.ActionGroup.Delete
                                     },
                                     new ActionDescription
                                     {
                                        Label = "Ångra",
                                        LabelTextId = "Text_Editor_Subsidiary_Reload",
                                        Group = ActionDescription.ActionGroup.EditedAndValid
                                     }
                                  }
                  };

         // The call runs only after the initializer has set every property, since the whole
         // configuration is one expression assigned to ret. Any property added to the initializer
         // above is therefore in place before CreateItemDescription reads the editor.
         return ret.CreateItemDescription();
      }
   }
}
