/*
 * Builds an editor description for registration reason records, choosing the component URI and one
 * optional schedule-reference field from the group function passed to Create. Create fills a
 * SimpleClientEditor with captions, a display-name function, a callback that seeds new records,
 * one field group of seven fixed fields plus a group-dependent entry, and four actions. The
 * group-to-URI choice is made twice, once for the editor and once for its create action's
 * construction relation, so both point at the same component. CreateItemDescription then turns the
 * configured editor into the value that is returned.
 */
namespace LanvoTo.Component.Organization.Items.RubberBand
{
   using System.Collections.Generic;

   using LanvoTo.Items.Rubberband;
   using PRITANEX.Shared.Items;
   using LanvoTo.WebTime.Bocif;

   /// <summary>
   /// Holds no instance state; the URI fields and the static Create method are its only members, so
   /// every editor it produces is built fresh from the group function alone.
   /// </summary>
   public class EditorRegistrationReason
   {
      /// <summary>
      /// These three URIs are read in two places inside Create, by the editor's ComponentUri and by
      /// the create action's construction relation, so changing one here changes both consistently.
      /// </summary>
      public static readonly string componentUriRegistration               = "LanvoTo.zalnebex.se/RubberBand/RegistrationReason/Registration";
      public static readonly string componentUriSchedulePlanning           = "LanvoTo.zalnebex.se/RubberBand/RegistrationReason/SchedulePlanning";
      public static readonly string componentUriScheduleSubstitution       = "LanvoTo.zalnebex.se/RubberBand/RegistrationReason/ScheduleSubstitution";

      /// <summary>
      /// Every call builds a new editor, so callers never share configuration objects between group
      /// functions. Registration picks the first URI and SchedulePlanning the second. Any other
      /// value, not only ScheduleSubstitution, falls through both ternary tests and gets the
      /// substitution URI. The ItemName lambda casts its argument to RegistrationReason, so it
      /// throws on any other item type. With Code "A1", Text "T" and Description "D" it yields "A1
      /// - T - D", and a null part contributes an empty string to the concatenation.
      /// </summary>
      public static SimpleClientEditor Create(RegistrationReasonGroupFunction groupFunction)
      {
         // The editor is fully configured in a single object initializer. Its field list and
         // actions depend only on groupFunction, which is read while the initializer runs. None of
         // the lambdas stored on it capture groupFunction.
         var editor = new SimpleClientEditor
         {
            ComponentUri = (groupFunction == RegistrationReasonGroupFunction.Registration ? componentUriRegistration :
                           (groupFunction == RegistrationReasonGroupFunction.SchedulePlanning ? componentUriSchedulePlanning : componentUriScheduleSubstitution)),
            Caption            = "Registreringskoder",
            CaptionTextId      = "Text_Editor_RegistrationReason_Caption",

            DescriptionName    = new ValueDescription
                                 {
                                    Key     = "Name",
                                    Label   = "Not Used",
                                    Nullable    = false,
                                    ToolTip = "Tool Tip"
                                 },

            ItemName           = itm => new TSString(((RegistrationReason) itm).Code + " - " + ((RegistrationReason) itm).Text + " - " + ((RegistrationReason) itm).Description),

            NewDefaultValues   = o =>
            {
               // The callback expects o to be a RegistrationReason that already exists. It fills
               // that instance in place and returns the same instance, with no new object created.
               // raw is dereferenced directly, so o must be of that type.
               var raw = o as RegistrationReason;

               // The Code, Description and Text placeholders are written straight onto the record.
               // They are separate from the "defaultValue" DefaultValue set on the matching string
               // field descriptions below.
               raw.Code                 = "<Ange kode för registreringsorsaken>";
               raw.DatePrompt           = RegistrationDatePrompt.None;
               // Each *Specified flag is set together with its value. These are the same
               // properties named by FieldName_IsSpecified on the Position, DatePrompt and Usage
               // field descriptions, and they mark those values as present on the record.
               raw.DatePromptSpecified  = true;
               raw.Description          = "<Ange beskrivning>";
               // The starting position 0 equals the Position field's Default and its Min, so a new
               // record begins at the bottom of the allowed 0 to 1000 range.
               raw.Position             = 0;
               raw.PositionSpecified    = true;
               raw.Text                 = "<Ange text som visas på terminalen>";
               // New records start with the combined terminal-and-manual usage, one of the values
               // listed by the Usage enum field.
               raw.Usage                = RegistrationUsage.TerminalAndManual;
               raw.UsageSpecified       = true;

               // The caller receives the same object it passed in, now carrying the defaults.
               return raw;
            },

            ResourceTypeName   = "LanvoTo.WebTime.Bocif.RegistrationReason",

            FieldGroupList = new List<SimpleClientEditorFieldGroup>
            (
               new[]
               {
                  new SimpleClientEditorFieldGroup
                  {
                     // Only one field group is defined, and it is shown expanded because Collapsed
                     // is false. All of the editor's fields live in this group. The array holds
                     // the seven fixed fields followed by one entry that depends on groupFunction,
                     // so the list always has eight entries.
                     GroupName = "Gruppnamn för konton",
                     ToolTip = "Tooltip för konton",
                     GroupNameTextId = "Text_Editor_RegistrationReason_GroupName",
                     ToolTipTextId = "Text_Editor_RegistrationReason_GroupName_ToolTip",
                     Collapsed = false,
                     FieldList = new List<SimpleClientEditorFieldDescription>
                     (
                        new[]
                        {
                           new SimpleClientEditorFieldDescription
                           {
                              // Id is the hidden identity field. The remaining string fields
                              // (Code, Text, Description) are non-nullable with lengths from 0 to
                              // 4000. Position is nullable with a range of 0 to 1000 and carries
                              // PositionSpecified. The two enum fields, DatePrompt and Usage, take
                              // their names and identifiers from LocalizedEnum for their enum
                              // types. The last entry is a planning-schedule reference for
                              // SchedulePlanning and a substitution-schedule reference for any
                              // other value except Registration. For Registration that entry is
                              // null.
                              ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReason",
                              FieldName         = "Id",
                              TSValueTypeName   = "M3.Shared.Items.TSIdent",
                              ValueDescription  = new IdentValueDescription
                                                  {
                                                     Key     = "Id",
                                                     Hidden  = true,
                                                     Label = "Hidden",
                                                     ToolTip = "Hidden",
                                                     IsIdentity = true
                                                  }
                           },

                           new SimpleClientEditorFieldDescription
                           {
                              ResourceTypeName   = "LanvoTo.WebTime.Bocif.RegistrationReason",
                              FieldName          = "Code",
                              TSValueTypeName    = "M3.Shared.Items.TSString",
                              ValueDescription   = new StringValueDescription
                                                   {
                                                      Key          = "Not used",
                                                      Label        = "Kod",
                                                      Hidden       = false,
                                                      Nullable     = false,
                                                      DefaultValue = new TSString("defaultValue"),
                                                      MinLen       = 0,
                                                      MaxLen       = 4000,
                                                      LabelTextId = "Text_Editor_RegistrationReason_Code",
                                                      ToolTipTextId = "Text_Editor_RegistrationReason_Code_ToolTip"
                                                   }
                           },

                           new SimpleClientEditorFieldDescription
                           {
                              ResourceTypeName     = "LanvoTo.WebTime.Bocif.RegistrationReason",
                              FieldName            = "Position",
                              FieldName_IsSpecified = "PositionSpecified",
                              TSValueTypeName      = "M3.Shared.Items.TSInt32",
                              ValueDescription     = new Int32ValueDescription
                                                   {
                                                      Key          = "NOT USED",
                                                      Label        = "Position",
                                                      Hidden       = false,
                                                      Nullable     = true,
                                                      Default      = new TSInt32(0),
                                                      Min          = new TSInt32(0),
                                                      Max          = new TSInt32(1000),
                                                      LabelTextId = "Text_Editor_RegistrationReason_Position",
                                                      ToolTipTextId = "Text_Editor_RegistrationReason_Position_ToolTip"
                                                   }
                           },

                           new SimpleClientEditorFieldDescription
                           {
                              ResourceTypeName   = "LanvoTo.WebTime.Bocif.RegistrationReason",
                              FieldName          = "Text",
                              TSValueTypeName    = "M3.Shared.Items.TSString",
                              ValueDescription   = new StringValueDescription
                                                   {
                                                      Key          = "Not used",
                                                      Label        = "Text",
                                                      Hidden       = false,
                                                      Nullable     = false,
                                                      DefaultValue = new TSString("defaultValue"),
                                                      MinLen       = 0,
                                                      MaxLen       = 4000,
                                                      LabelTextId = "Text_Editor_RegistrationReason_Text",
                                                      ToolTipTextId = "Text_Editor_RegistrationReason_Text_ToolTip"
                                                   }
                           },

                           new SimpleClientEditorFieldDescription
                           {
                              ResourceTypeName   = "LanvoTo.WebTime.Bocif.RegistrationReason",
                              FieldName          = "Description",
                              TSValueTypeName    = "M3.Shared.Items.TSString",
                              ValueDescription   = new StringValueDescription
                                                   {
                                                      Key          = "Not used",
                                                      Label        = "Beskrivning",
                                                      Hidden       = false,
                                                      Nullable     = false,
                                                      DefaultValue = new TSString("defaultValue"),
                                                      MinLen       = 0,
                                                      MaxLen       = 4000,
                                                      LabelTextId = "Text_Editor_RegistrationReason_Description",
                                                      ToolTipTextId = "Text_Editor_RegistrationReason_Description_ToolTip"
                                                   }
                           },

                           new SimpleClientEditorFieldDescription
                           {
                              ResourceTypeName      = "LanvoTo.WebTime.Bocif.RegistrationReason",
                              FieldName             = "DatePrompt",
                              FieldName_IsSpecified = "DatePromptSpecified",
                              TSValueTypeName       = "M3.Shared.Items.TSEnum",
                              ValueDescription      = new EnumValueDescription
                                                      {
                                                         Key      = "Not used",
                                                         ToolTip  = "Anger om datum skall matas in och i så fall om endast ett från och med datum skall anges (From) eller om även ett till och med datum skall anges (Range).",
                                                         Label    = "Datuminmatning",
                                                         Hidden   = false,
                                                         Nullable = false,
                                                         Values   = new List<string>(LocalizedEnum.GetNames(typeof(RegistrationDatePrompt))),
                                                         ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(RegistrationDatePrompt))),
                                                         LabelTextId = "Text_Editor_RegistrationReason_DatePrompt",
                                                         ToolTipTextId = "Text_Editor_RegistrationReason_DatePrompt_ToolTip"
                                                      }
                           },

                           new SimpleClientEditorFieldDescription
                           {
                              ResourceTypeName      = "LanvoTo.WebTime.Bocif.RegistrationReason",
                              FieldName             = "Usage",
                              FieldName_IsSpecified = "UsageSpecified",
                              TSValueTypeName       = "M3.Shared.Items.TSEnum",
                              ValueDescription      = new EnumValueDescription
                                                      {
                                                         Key      = "Not used",
                                                         ToolTip  = "Anger var koden får användas, möjliga värden är terminal och manuell, samt kombinationen av de två.",
                                                         Label    = "Manuellt/terminal",
                                                         Hidden   = false,
                                                         Nullable = false,
                                                         Values   = new List<string>(LocalizedEnum.GetNames(typeof(RegistrationUsage))),
                                                         ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(RegistrationUsage))),
                                                         LabelTextId = "Text_Editor_RegistrationReason_Usage",
                                                         ToolTipTextId = "Text_Editor_RegistrationReason_Usage_ToolTip"
                                                      }
                           },

                           groupFunction == RegistrationReasonGroupFunction.SchedulePlanning ?
                              new SimpleClientEditorFieldDescription
                              {
                                 ResourceTypeName   = "LanvoTo.WebTime.Bocif.RegistrationReason",
                                 FieldName          = "PlanningSchedule.Id",
                                 TSValueTypeName    = "M3.Shared.Items.TSRef",
                                 ValueDescription   = new ReferenceValueDescription
                                                      {
                                                         Label        = "Schemaintervall",
                                                         Nullable     = true,
                                                         Predicate    = new PredicateCollection(new Relation("PlanningSchedule.Id", "Id")),
                                                         ToolTip      = "",
                                                         Uri          = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                                         LabelTextId = "Text_Editor_RegistrationReason_PlanningSchedule",
                                                         ToolTipTextId = "Text_Editor_RegistrationReason_PlanningSchedule_ToolTip"
                                                      }
                              } :
                           groupFunction != RegistrationReasonGroupFunction.Registration ?
                              new SimpleClientEditorFieldDescription
                              {
                                 ResourceTypeName   = "LanvoTo.WebTime.Bocif.RegistrationReason",
                                 FieldName          = "SubstitutionSchedule.Item.Id",
                                 TSValueTypeName    = "M3.Shared.Items.TSRef",
                                 ValueDescription   = new ReferenceValueDescription
                                                      {
                                                         Label        = "Schema",
                                                         Nullable     = true,
                                                         Predicate    = new PredicateCollection(new Relation("SubstitutionSchedule.Item.Id", "Id")),
                                                         ToolTip      = "",
                                                         Uri          = "LanvoTo.zalnebex.se/RubberBand/EditorSeasonalSchedule",
                                                         LabelTextId = "Text_Editor_RegistrationReason_SubstitutionSchedule",
                                                         ToolTipTextId = "Text_Editor_RegistrationReason_SubstitutionSchedule_ToolTip"
                                                      }
                              } :
                           null
                        }
                     )
                  }
               }
            ),

            ChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[0]),
            DetailedChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[0]),

            ActionList = new List<ActionDescription>
            {
               new ActionDescription
               {
                  // Four actions are defined: save, create, delete and reload. Each has
                  // ActOnPreloaded set to true, and each is told apart by its Group value rather
                  // than by its label.
                  Label          = "Spara",
                  LabelTextId   = "Text_Editor_RegistrationReason_Save",
                  ActOnPreloaded = true,
                  Group          = ActionDescription.ActionGroup.Save
               },
               new ActionDescription
               {
                  Label         = "Ny registreringskod",
                  LabelTextId   = "Text_Editor_RegistrationReason_New",
                  ActOnPreloaded = true,
                  ConstructionRelations = new List<ConstructionRelation>
                  {
                     new ConstructionRelation
                     {
                        // This repeats the same three-way choice used for ComponentUri, so the
                        // create action builds its new record in the editor that owns it. If one
                        // mapping changes, the other has to change with it or the two will point
                        // at different components. ListRelations is empty, so no relation values
                        // are carried over to the new record.
                        Uri          = groupFunction == RegistrationReasonGroupFunction.Registration ? componentUriRegistration :
                                       (groupFunction == RegistrationReasonGroupFunction.SchedulePlanning ? componentUriSchedulePlanning : componentUriScheduleSubstitution),
                        ListRelations = new List<Relation>()
                     }
                  },
                  Group = ActionDescription.ActionGroup.Create
               },
               new ActionDescription
               {
                  Label       = "Ta bort",
                  LabelTextId = "Text_Editor_RegistrationReason_Delete",
                  ActOnPreloaded = true,
                  Group       = ActionDescription.ActionGroup.Delete
               },
               new ActionDescription
               {
                  Label       = "Ångra",
                  LabelTextId = "Text_Editor_RegistrationReason_Reload",
                  ActOnPreloaded = true,
                  Group       = ActionDescription.ActionGroup.Reload
               }
            }
         };

         // The configuration built above is not returned directly. It is converted by
         // CreateItemDescription, and the result of that call is what Create hands back.
         var item = editor.CreateItemDescription();

         // The returned value comes from CreateItemDescription, not from the editor object built
         // above. Create's signature requires it to be usable as a SimpleClientEditor.
         return item;
      }
   }
}
