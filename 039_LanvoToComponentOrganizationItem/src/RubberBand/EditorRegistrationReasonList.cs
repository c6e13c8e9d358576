/*
 * Describes an editor for registration reason codes and supplies the two functions that turn a
 * service result into reason items. Create builds a SimpleClientEditor with two service gets. Both
 * call GetReasonGroups on IRegistrationReasonService with OrganizationIdentifier.Default and null.
 * One registers IteratorPredicate to find codes by identifier, and the other registers Iterator to
 * list codes. Both functions read the result as an array of RegistrationReasonGroup and use only
 * groups whose Function is Registration. The rest of the description gives an item's display text,
 * defaults for a new item, one group of seven fields and one action, and CreateItemDescription
 * turns it into the returned value.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using PRITANEX.Collections;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Has no fields and every member is static. Create therefore builds a new SimpleClientEditor
    /// on each call, and the two iterators depend only on the arguments they are given.
    /// </summary>
    public class EditorRegistrationReasonList
    {
        /// <summary>
        /// Flattens every reason group whose Function is Registration into one sequence of reason codes.
        /// Groups with any other Function are skipped entirely. Within each group, reasons come out
        /// in array order, group by group. Execution is deferred through yield, so the cast and the
        /// filtering run only when the sequence is enumerated, not when Iterator is called.
        /// </summary>
        public static IEnumerable<object> Iterator(Object result)
        {
            // This is a hard cast, not as. Any other type of result throws InvalidCastException,
            // and that includes a List of groups or a single group instead of an array, so the
            // service result must arrive as exactly this array type.
            WebTime.Bocif.RegistrationReasonGroup[] list = (WebTime.Bocif.RegistrationReasonGroup[])result;

            // Example: groups [Registration: r1, r2], [another Function: r3], [Registration: r4]
            // yield r1, r2, r4. A group Function added later is left out unless this condition is
            // changed, and IteratorPredicate applies the same test.
            foreach (WebTime.Bocif.RegistrationReasonGroup grp in list.Where(g => g.Function == WebTime.Bocif.RegistrationReasonGroupFunction.Registration))
            {
                // A group whose Reason array is empty adds nothing to the sequence, so an empty
                // Registration group is not an error.
                foreach (var item in grp.Reason)
                    yield return item;
            }
        }

        /// <summary>
        /// Finds the reason codes whose identifier matches the one in resourcePredicate. Like
        /// Iterator, it searches only groups whose Function is Registration. Codes in other groups are
        /// never returned, even if their identifier matches. Any number of matches is yielded, zero
        /// included. Nothing here stops duplicates across groups, so one identifier can yield more
        /// than one item. Callers that expect a single item must handle the empty and the repeated
        /// case themselves.
        /// </summary>
        public static IEnumerable<object> IteratorPredicate(Object resourcePredicate, Object result)
        {
            // Uses as, so a predicate of another type, or null, leaves reasonCode null without
            // failing here. The first read of reasonCode.Id inside the loop then throws
            // NullReferenceException. If no group passes the filter, or every Reason array is
            // empty, that read is never reached and the sequence is empty.
            WebTime.Bocif.RegistrationReason reasonCode = resourcePredicate as WebTime.Bocif.RegistrationReason;
            // This is the same hard cast as in Iterator. Both service gets in Create make the same
            // GetReasonGroups call, so the two methods must agree on the shape of the result.
            WebTime.Bocif.RegistrationReasonGroup[] list = (WebTime.Bocif.RegistrationReasonGroup[])result;

            // This is the same Registration filter as in Iterator. A lookup can therefore only
            // find codes that the list also shows, and a code in any other group is invisible to
            // both.
            foreach (WebTime.Bocif.RegistrationReasonGroup rrg in list.Where(g => g.Function == WebTime.Bocif.RegistrationReasonGroupFunction.Registration))
            {
                // Scans every reason of every Registration group in turn. The cost grows with the
                // total number of codes, and the scan goes on after a match, so duplicates further
                // on are still found.
                foreach (var item in rrg.Reason)
                {
                    // The item's Id is converted with ToInternalId before comparing, so matching
                    // uses the resulting int? and not the Id values themselves. Two Id values that
                    // convert to the same number count as a match.
                    int? val1 = item.Id.ToInternalId();
                    // reasonCode.Id is read here inside the loop, which is where a null reasonCode
                    // first throws. The predicate's Id goes through the same ToInternalId
                    // conversion as the item's, so both sides are compared in the same form.
                    int? val2 = reasonCode.Id.ToInternalId();


                    // Lifted int? equality: both null is true, one null is false, and two numbers
                    // must be equal. Example: predicate id 7, with items 3 and 7 in one
                    // Registration group and 7 in another, yields two items. If both sides convert
                    // to null, every such item matches.
                    if (val1 == val2)
                        yield return item;
                }
            }
        }


        /// <summary>
        /// All configuration sits in one object initializer, so every property below is set before
        /// CreateItemDescription runs on the finished editor, and its result is what Create
        /// returns.
        /// </summary>
        public static LanvoTo.Items.Rubberband.SimpleClientEditor Create()
        {
            // Caption holds literal text and CaptionTextId a text key. The same pairing of literal
            // and TextId appears again for the group name, tooltips, field labels and the action
            // label, so a visible text may need both changed. ItemName casts its argument to
            // RegistrationReason and joins Code, Text and Description with " - ": Code "A1", Text
            // "Sjuk" and Description "Lång" give "A1 - Sjuk - Lång". A null part adds nothing,
            // which leaves two separators side by side. Any other type of argument throws
            // InvalidCastException.
            return new SimpleClientEditor()
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/RegistrationReasonList",
                Caption = "Registreringskoder",
                CaptionTextId = "Text_Editor_RegistrationReasonList_Caption",

                DescriptionName = new PRITANEX.Shared.Items.ValueDescription()
                {
                    Key = "Name",
                    Label = "Not Used",
                    Nullable = false,
                    ToolTip = "Tool Tip"
                },

                ItemName =
                    (ri) =>
                        new PRITANEX.Shared.Items.TSString(((WebTime.Bocif.RegistrationReason)ri).Code + " - " +
                                                     ((WebTime.Bocif.RegistrationReason)ri).Text + " - " +
                                                     ((WebTime.Bocif.RegistrationReason)ri).Description),

                ServiceGets = new ServiceDescriptionGet[]
                                  {
                                      new ServiceDescriptionGet()
                                          {
                                              // This is the lookup entry: its result goes to
                                              // IteratorPredicate through GetIteratorPredicate.
                                              // ArgumentFieldDescriptions names the Id field of
                                              // RegistrationReason as a hidden identity, the same
                                              // field IteratorPredicate compares, and FieldPath
                                              // points at the RegistrationReason type. MethodName
                                              // is a plain string, so renaming GetReasonGroups on
                                              // the interface is not caught by the compiler and
                                              // must be changed here in both entries.
                                              Interface =
                                                  typeof(LanvoTo.WebTime.Bocif.IRegistrationReasonService),

                                              Parameters =
                                                  (resourcePredicate) =>
                                                      {
                                                          // The lambda ignores resourcePredicate, so the
                                                          // service gets the same two arguments,
                                                          // OrganizationIdentifier.Default and then null, for
                                                          // every lookup. Narrowing to one identifier does not
                                                          // reach the service and happens only in
                                                          // IteratorPredicate afterwards. The count and order
                                                          // of this array must match the parameters of
                                                          // GetReasonGroups.
                                                          return
                                                              new object[]
                                                                  {
                                                                      LanvoTo.WebTime.Bocif.OrganizationIdentifier
                                                                          .Default,
                                                                      null
                                                                  };
                                                      },

                                              MethodName = "GetReasonGroups",

                                              ArgumentFieldDescriptions = new[]
                                                  {
                                                      new SimpleClientEditorFieldDescription()
                                                      {
                                                          // ResourceTypeName and TSValueTypeName are strings
                                                          // and are not checked against real types. This one
                                                          // must match the RegistrationReason type used in
                                                          // FieldPath and the editor's ResourceTypeName
                                                          // further down, and renaming the class leaves these
                                                          // strings stale without a build error.
                                                          ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReason",
                                                          FieldName = "Id",
                                                          TSValueTypeName = "M3.Shared.Items.TSIdent",
                                                          ValueDescription = new PRITANEX.Shared.Items.IdentValueDescription()
                                                          {
                                                              Hidden = true,
                                                              IsIdentity = true
                                                          },
                                                      }
                                                  },

                                              FieldPath = new FieldDescription()
                                                              {
                                                                  ResourceType =
                                                                      typeof(WebTime.Bocif.RegistrationReason),
                                                              },

                                              GetIteratorPredicate = IteratorPredicate,

                                          },
                                      new ServiceDescriptionGet()
                                      {
                                          Interface = typeof(LanvoTo.WebTime.Bocif.IRegistrationReasonService),

                                          Parameters = (resourcePredicate) =>
                                                {
                                                    // This is the same call as in the lookup
                                                    // description. Here the whole result is handed to
                                                    // Iterator, which lists every code from groups with
                                                    // Function Registration.
                                                    return
                                                        new object[]
                                                                  {
                                                                      LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default,
                                                                      null
                                                                  };
                                                },

                                          MethodName = "GetReasonGroups",
                                          GetIterator = Iterator,

                                      }


                                  },

                NewDefaultValues =
                    (Object o) =>
                        {
                            // Uses as, so an argument that is not a RegistrationReason becomes
                            // null, and the first assignment below then throws
                            // NullReferenceException. The object passed in is filled in place, and
                            // that same reference is returned, not a copy.
                            WebTime.Bocif.RegistrationReason rri = (o as WebTime.Bocif.RegistrationReason);
                            // Code, Description and Text get bracketed placeholder strings instead
                            // of staying null, so a new item shows text in fields whose
                            // descriptions set Nullable false.
                            rri.Code = "<Ange kode för registreringsorsaken>";
                            // DatePrompt starts at None. Its field description offers the enum's
                            // members as choices, so None must stay a member of
                            // RegistrationDatePrompt for this default to compile.
                            rri.DatePrompt = WebTime.Bocif.RegistrationDatePrompt.None;
                            // The DatePrompt field description names DatePromptSpecified as its
                            // FieldName_IsSpecified. Setting it to true marks the None value as
                            // present on a new item, instead of leaving the flag at false.
                            rri.DatePromptSpecified = true;
                            // Description is the third part of the ItemName text, so a new item's
                            // display name ends with this placeholder until it is edited.
                            rri.Description = "<Ange beskrivning>";
                            // 0 equals the Default and the Min of the Position field description,
                            // whose range is 0 to 1000, so a new item starts inside that range.
                            rri.Position = 0;
                            // The Position field is paired with PositionSpecified and is marked
                            // Nullable true. Setting the flag here makes a new item start with its
                            // position of 0 marked as set, not as absent.
                            rri.PositionSpecified = true;
                            // Text is the middle part of the ItemName text, between Code and
                            // Description.
                            rri.Text = "<Ange text som visas på terminalen>";
                            // Usage starts at TerminalAndManual. The Usage field offers the
                            // members of RegistrationUsage as choices, so this member must stay in
                            // that enum.
                            rri.Usage = WebTime.Bocif.RegistrationUsage.TerminalAndManual;
                            // Pairs with FieldName_IsSpecified "UsageSpecified" on the Usage
                            // field, in the same way as the DatePrompt and Position flags above.
                            rri.UsageSpecified = true;
                            // Returns the same object that was passed in, now holding all seven
                            // defaults and three Specified flags set to true.
                            return rri;
                        },

                ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReason",

                FieldGroupList = new List<SimpleClientEditorFieldGroup>(new SimpleClientEditorFieldGroup []
                                                                            {
                                                                                new SimpleClientEditorFieldGroup()
                                                                                    {
                                                                                        // This is the only field group, and it starts
                                                                                        // expanded (Collapsed false). Its fields come in
                                                                                        // order Id, Code, Position, Text, Description,
                                                                                        // DatePrompt, Usage. Code, Text and Description are
                                                                                        // non-nullable strings of length 0 to 4000. Position
                                                                                        // is a nullable Int32 from 0 to 1000. DatePrompt and
                                                                                        // Usage build Values and ValueIdentifiers from
                                                                                        // LocalizedEnum.GetNames and GetIdentifiers over
                                                                                        // their enum types on each Create call, so their
                                                                                        // choices follow those types and not a list written
                                                                                        // here.
                                                                                        GroupName = "Gruppnamn för konton",
                                                                                        ToolTip = "Tooltip för konton",
                                                                                        GroupNameTextId = "Text_Editor_RegistrationReasonList_GroupName",
                                                                                        ToolTipTextId = "Text_Editor_RegistrationReasonList_GroupName_ToolTip",
                                                                                        Collapsed = false,
                                                                                        FieldList = new List<SimpleClientEditorFieldDescription>(new SimpleClientEditorFieldDescription[]
                                                                                                                                                     {
                                                                                                                                                         new SimpleClientEditorFieldDescription()
                                                                                                                                                             {
                                                                                                                                                                 // The Id field is hidden and marked IsIdentity, the
                                                                                                                                                                 // same pairing used in the lookup's
                                                                                                                                                                 // ArgumentFieldDescriptions. It is the only field
                                                                                                                                                                 // whose Key names its own field; the other fields
                                                                                                                                                                 // use keys such as "Not used".
                                                                                                                                                                 ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReason",
                                                                                                                                                                 FieldName = "Id",
                                                                                                                                                                 TSValueTypeName = "M3.Shared.Items.TSIdent",
                                                                                                                                                                 ValueDescription =
                                                                                                                                                                     new PRITANEX.Shared.Items.IdentValueDescription()
                                                                                                                                                                         {
                                                                                                                                                                             Key = "Id",
                                                                                                                                                                             Hidden = true,
                                                                                                                                                                             Label = "Hidden",
                                                                                                                                                                             ToolTip = "Hidden",
                                                                                                                                                                             IsIdentity = true
                                                                                                                                                                         }
                                                                                                                                                             },


                                                                                                                                                         new SimpleClientEditorFieldDescription()
                                                                                                                                                             {
                                                                                                                                                                 ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReason",
                                                                                                                                                                 FieldName = "Code",
                                                                                                                                                                 TSValueTypeName = "M3.Shared.Items.TSString",
                                                                                                                                                                 ValueDescription =
                                                                                                                                                                     new PRITANEX.Shared.Items.StringValueDescription()
                                                                                                                                                                         {
                                                                                                                                                                             Key = "Not used",
                                                                                                                                                                             ToolTip = "toolTip",
                                                                                                                                                                             Label =
                                                                                                                                                                                 "Kod",
                                                                                                                                                                             Hidden = false,
                                                                                                                                                                             Nullable = false,
                                                                                                                                                                             DefaultValue =
                                                                                                                                                                                 new PRITANEX.Shared.Items.TSString("defaultValue"),
                                                                                                                                                                             MinLen = 0,
                                                                                                                                                                             MaxLen = 4000,
                                                                                                                                                                             LabelTextId =
                                                                                                                                                                                 "Text_Editor_RegistrationReasonList_Code",
                                                                                                                                                                             ToolTipTextId =
                                                                                                                                                                                 "Text_Editor_RegistrationReasonList_Code_ToolTip"
                                                                                                                                                                             }
                                                                                                                                                             },

                                                                                                                                                         new SimpleClientEditorFieldDescription()
                                                                                                                                                             {
                                                                                                                                                                 ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReason",
                                                                                                                                                                 FieldName = "Position",
                                                                                                                                                                 FieldName_IsSpecified = "PositionSpecified",
                                                                                                                                                                 TSValueTypeName = "M3.Shared.Items.TSInt32",
                                                                                                                                                                 ValueDescription =
                                                                                                                                                                     new PRITANEX.Shared.Items.Int32ValueDescription()
                                                                                                                                                                         {
                                                                                                                                                                             Key = "NOT USED",
                                                                                                                                                                             ToolTip = "toolTip",
                                                                                                                                                                             Label = "Position",
                                                                                                                                                                             Hidden = false,
                                                                                                                                                                             Nullable = true,
                                                                                                                                                                             Default = new PRITANEX.Shared.Items.TSInt32(0),
                                                                                                                                                                             Min = new PRITANEX.Shared.Items.TSInt32(0),
                                                                                                                                                                             Max = new PRITANEX.Shared.Items.TSInt32(1000),
                                                                                                                                                                             LabelTextId = "Text_Editor_RegistrationReasonList_Position",
                                                                                                                                                                             ToolTipTextId = "Text_Editor_RegistrationReasonList_Position_ToolTip"
                                                                                                                                                                         }
                                                                                                                                                             },

                                                                                                                                                         new SimpleClientEditorFieldDescription()
                                                                                                                                                             {
                                                                                                                                                                 ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReason",
                                                                                                                                                                 FieldName = "Text",
                                                                                                                                                                 TSValueTypeName = "M3.Shared.Items.TSString",
                                                                                                                                                                 ValueDescription =
                                                                                                                                                                     new PRITANEX.Shared.Items.StringValueDescription()
                                                                                                                                                                         {
                                                                                                                                                                             Key = "Not used",
                                                                                                                                                                             ToolTip = "toolTip",
                                                                                                                                                                             Label = "Text",
                                                                                                                                                                             Hidden = false,
                                                                                                                                                                             Nullable = false,
                                                                                                                                                                             DefaultValue =
                                                                                                                                                                                 new PRITANEX.Shared.Items.TSString("defaultValue"),
                                                                                                                                                                             MinLen = 0,
                                                                                                                                                                             MaxLen = 4000,
                                                                                                                                                                             LabelTextId =
                                                                                                                                                                                 "Text_Editor_RegistrationReasonList_Text",
                                                                                                                                                                             ToolTipTextId =
                                                                                                                                                                                 "Text_Editor_RegistrationReasonList_Text_ToolTip"
                                                                                                                                                                         }
                                                                                                                                                             },

                                                                                                                                                         new SimpleClientEditorFieldDescription()
                                                                                                                                                             {
                                                                                                                                                                 ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReason",
                                                                                                                                                                 FieldName = "Description",
                                                                                                                                                                 TSValueTypeName = "M3.Shared.Items.TSString",
                                                                                                                                                                 ValueDescription =
                                                                                                                                                                     new PRITANEX.Shared.Items.StringValueDescription()
                                                                                                                                                                         {
                                                                                                                                                                             Key = "Not used",
                                                                                                                                                                             ToolTip = "toolTip",
                                                                                                                                                                             Label =
                                                                                                                                                                                 "Beskrivning",
                                                                                                                                                                             Hidden = false,
                                                                                                                                                                             Nullable = false,
                                                                                                                                                                             DefaultValue =
                                                                                                                                                                                 new PRITANEX.Shared.Items.TSString("defaultValue"),
                                                                                                                                                                             MinLen = 0,
                                                                                                                                                                             MaxLen = 4000,
                                                                                                                                                                             LabelTextId =
                                                                                                                                                                                 "Text_Editor_RegistrationReasonList_Description",
                                                                                                                                                                             ToolTipTextId =
                                                                                                                                                                                 "Text_Editor_RegistrationReasonList_Description_ToolTip"
                                                                                                                                                                         }
                                                                                                                                                             },


                                                                                                                                                         new SimpleClientEditorFieldDescription()
                                                                                                                                                             {
                                                                                                                                                                 ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReason",
                                                                                                                                                                 FieldName = "DatePrompt",
                                                                                                                                                                 FieldName_IsSpecified = "DatePromptSpecified",
                                                                                                                                                                 TSValueTypeName = "M3.Shared.Items.TSEnum",
                                                                                                                                                                 ValueDescription =
                                                                                                                                                                     new PRITANEX.Shared.Items.EnumValueDescription()
                                                                                                                                                                         {
                                                                                                                                                                             Key = "Not used",
                                                                                                                                                                             ToolTip = "toolTip",
                                                                                                                                                                             Label =
                                                                                                                                                                                 "DatePrompt",
                                                                                                                                                                             Hidden = false,
                                                                                                                                                                             Nullable = false,
                                                                                                                                                                             Values =
                                                                                                                                                                                 new List<string>(LocalizedEnum.GetNames(typeof(WebTime.Bocif.RegistrationDatePrompt))),
                                                                                                                                                                             ValueIdentifiers =
                                                                                                                                                                                 new List<string>(LocalizedEnum.GetIdentifiers(typeof(WebTime.Bocif.RegistrationDatePrompt))),
                                                                                                                                                                             LabelTextId =
                                                                                                                                                                                 "Text_Editor_RegistrationReasonList_DatePrompt",
                                                                                                                                                                             ToolTipTextId =
                                                                                                                                                                                 "Text_Editor_RegistrationReasonList_DatePrompt_ToolTip"
                                                                                                                                                                         }
                                                                                                                                                             },

                                                                                                                                                         new SimpleClientEditorFieldDescription()
                                                                                                                                                             {
                                                                                                                                                                 ResourceTypeName = "LanvoTo.WebTime.Bocif.RegistrationReason",
                                                                                                                                                                 FieldName = "Usage",
                                                                                                                                                                 FieldName_IsSpecified = "UsageSpecified",
                                                                                                                                                                 TSValueTypeName = "M3.Shared.Items.TSEnum",
                                                                                                                                                                 ValueDescription =
                                                                                                                                                                     new PRITANEX.Shared.Items.EnumValueDescription()
                                                                                                                                                                         {
                                                                                                                                                                             Key = "Not used",
                                                                                                                                                                             ToolTip = "toolTip",
                                                                                                                                                                             Label =
                                                                                                                                                                                 "Användning",
                                                                                                                                                                             Hidden = false,
                                                                                                                                                                             Nullable = false,
                                                                                                                                                                             Values =
                                                                                                                                                                                 new List<string>(LocalizedEnum.GetNames(typeof(WebTime.Bocif.RegistrationUsage))),
                                                                                                                                                                             ValueIdentifiers =
                                                                                                                                                                                 new List<string>(LocalizedEnum.GetIdentifiers(typeof(WebTime.Bocif.RegistrationUsage))),
                                                                                                                                                                             LabelTextId =
                                                                                                                                                                                 "Text_Editor_RegistrationReasonList_Usage",
                                                                                                                                                                             ToolTipTextId =
                                                                                                                                                                                 "Text_Editor_RegistrationReasonList_Usage_ToolTip"
                                                                                                                                                                         }
                                                                                                                                                             },



                                                                                                                                                     })
                                                                                    }
                                                                            }),

                ChildEditors =
                    new List<PRITANEX.Shared.Items.ReferenceValueDescription>(
                    new PRITANEX.Shared.Items.ReferenceValueDescription[]
                    {
                    }),

                DetailedChildEditors =
                    new List<PRITANEX.Shared.Items.ReferenceValueDescription>(
                    new PRITANEX.Shared.Items.ReferenceValueDescription[]
                    {
                    }),

                ActionList = new List<PRITANEX.Shared.Items.ActionDescription>(new PRITANEX.Shared.Items.ActionDescription[]
                                                                              {
                                                                                  new PRITANEX.Shared.Items.ActionDescription()
                                                                                      {
                                                                                          // This is the only action. It sets ActOnPreloaded
                                                                                          // true and places itself in ActionGroup.New, and its
                                                                                          // label uses the pairing of literal and LabelTextId
                                                                                          // described for the caption. ChildEditors and
                                                                                          // DetailedChildEditors above are set to empty lists
                                                                                          // rather than left null.
                                                                                          Label = "Ångra",
                                                                                          LabelTextId = "Text_Editor_RegistrationReasonList_Reload",
                                                                                          ActOnPreloaded = true,
                                                                                          Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.New
                                                                                      }
                                                                              }
                    )

            }.CreateItemDescription();

        }

    }
}
