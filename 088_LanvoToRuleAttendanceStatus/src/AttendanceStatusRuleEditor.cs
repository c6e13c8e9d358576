/*
 * Builds the client editor description for the rule's top-level AttendanceStatusRuleConfiguration
 * record. Create registers the configuration types, then declares one field group: a hidden
 * identity, a description text, a reference to the schedule interval type used for planned
 * attendance, and a hidden list of interval-subtype-to-status mappings. That list is edited
 * through a child editor passed in by the caller, and the same child editor is also declared as a
 * detailed child editor when it is non-null. The whole declaration is turned into the returned
 * SimpleClientEditor by CreateItemDescription, and AttendanceStatusRuleControl then sets its text
 * domain.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Attendance.Status
{
    /// <summary>
    /// Holds no state; each Create call builds and returns a new editor description.
    /// </summary>
    public class AttendanceStatusRuleEditor
    {
        #region Public methods

        /// <summary>
        /// uriEditor becomes the editor's ComponentUri. The child editor's own ComponentUri is
        /// reused as the Uri of the detailed child entry, so AttendanceStatusRuleControl gives the
        /// two editors distinct paths, ".../Configuration" and
        /// ".../Configuration/Schemainterval2AttendanceStatus". A null child editor leaves
        /// ChildEditor null and DetailedChildEditors empty.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor,
                                         SimpleClientEditor mapIntervalSubType2AttendanceStatuslEditor)
        {
            // Registers the configuration and header types this editor binds to; the row type
            // IntervalSubType2AttendanceStatus is registered by the child editor's Create, which
            // AttendanceStatusRuleControl.setup calls before this editor is built.
            RegistrateExtraTypes.Registrate(new[] { typeof(AttendanceStatusRuleConfiguration), typeof(AttendanceStatusRuleConfigurationHeader) });


            // Each caption, group name, label and tooltip carries a Swedish default text together
            // with a TextId key; the control sets DefaultTextDomain on the result so those keys
            // resolve against AttendanceStatusRuleTxt.
            return new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Närvarostatus regel",
                CaptionTextId = "Text_Editor_AttendanceStatusRuleConfiguration_Caption",

                DescriptionName = new StringValueDescription(),

                ItemName = (visiblePropertiesOfItemToDelete) =>
                               new TSString("Närvarostatusregel"),

                NewDefaultValues = (p) =>
                                       {
                                           // With no source item, a new configuration is built
                                           // with its header already present, so the
                                           // "Header.Description" and
                                           // "Header.IntervalSubTypeIdPlannedAttendance" field
                                           // paths have an object to write into. The mapping list
                                           // is left unset, which GetChildValues below treats as
                                           // empty.
                                           if (p == null)
                                           {
                                               // dummyId 1 fills the hidden identity field declared
                                               // first in the field list.
                                               return new AttendanceStatusRuleConfiguration
                                                          {
                                                            dummyId = 1,
                                                              Header = new AttendanceStatusRuleConfigurationHeader
                                                                           {
                                                                               Description = "<Beskrivning>"
                                                                           }
                                                          };
                                           }
                                           else
                                           {
                                               throw new NotImplementedException();
                                           }
                                       },

                ResourceTypeName = typeof(AttendanceStatusRuleConfiguration).FullName,

                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                                     {
                                         new SimpleClientEditorFieldGroup
                                             {
                                                 // The single group, shown expanded, holds four
                                                 // fields in order: the hidden dummyId identity, the
                                                 // header description, the planned-attendance
                                                 // interval type and the hidden mapping list. The
                                                 // planned-attendance field is a one-to-many
                                                 // reference into the schedule interval type list at
                                                 // the RubberBand URI, translated through
                                                 // ScheduleIntervalTypeMap, and its predicate relates
                                                 // Header.IntervalSubTypeIdPlannedAttendance to the
                                                 // referenced item's Id.
                                                 GroupName = "Närvarostatusinställningar",
                                                 GroupNameTextId="Text_Editor_AttendanceStatusRuleConfiguration_GroupName",
                                                 ToolTip = "",
                                                 Collapsed = false,

                                                 FieldList = new List<SimpleClientEditorFieldDescription>
                                                                 {
                                                                     new SimpleClientEditorFieldDescription
                                                                         {
                                                                             // Field names are property paths on
                                                                             // AttendanceStatusRuleConfiguration, dotted where
                                                                             // they reach into Header, and TSValueTypeName gives
                                                                             // the full name of the item type for each value. The
                                                                             // description accepts 0 to 1024 characters and may
                                                                             // be null, so an empty or missing description is
                                                                             // valid.
                                                                             ResourceTypeName = typeof(AttendanceStatusRuleConfiguration).FullName,
                                                                             FieldName = "dummyId",
                                                                             TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                                                             ValueDescription = new Int32ValueDescription
                                                                                                    {
                                                                                                        Hidden = true, IsIdentity = true
                                                                                                    }
                                                                         },
                                                                     new SimpleClientEditorFieldDescription
                                                                         {
                                                                             ResourceTypeName = typeof(AttendanceStatusRuleConfiguration).FullName,
                                                                             FieldName = "Header.Description",
                                                                             TSValueTypeName = "PRITANEX.Shared.Items.TSString",

                                                                             ValueDescription = new StringValueDescription
                                                                                                    {
                                                                                                        Label =
                                                                                                            "Beskrivning",
                                                                                                        MaxLen = 1024,
                                                                                                        MinLen = 0,
                                                                                                        Nullable = true,
                                                                                                        ToolTip =
                                                                                                            "Skriv en text som ger bra stöd för minnet!",
                                                                                                        LabelTextId = "Text_Editor_AttendanceStatusRuleConfiguration_Header_Description",
                                                                                                        ToolTipTextId = "Text_Editor_AttendanceStatusRuleConfiguration_Header_Description_ToolTip"
                                                                                                    }
                                                                         },
                                                                  new SimpleClientEditorFieldDescription
                                                                         {
                                                                             ResourceTypeName = typeof(AttendanceStatusRuleConfiguration).FullName,
                                                                             FieldName =
                                                                                 "Header.IntervalSubTypeIdPlannedAttendance",
                                                                             FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                             TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                                                             ValueDescription = new ReferenceValueDescription
                                                                                                    {
                                                                                                        Label =
                                                                                                            "Planerad närvaro",
                                                                                                        One2Many = true,
                                                                                                        Predicate = new PredicateCollection(new[] { new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id") }),

                                                                                                        ToolTip =
                                                                                                            "Intervalltyp som används vid planering av närvaro.",
                                                                                                        Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                                                                                        LabelTextId = "Text_Editor_AttendanceStatusRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                                                                                                        ToolTipTextId = "Text_Editor_AttendanceStatusRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip"
                                                                                                    }
                                                                         },

                                                                     new SimpleClientEditorFieldDescription
                                                                         {
                                                                             ResourceTypeName = typeof(AttendanceStatusRuleConfiguration).FullName,
                                                                             FieldName = "intervalsubtype2AttendanceStatus",
                                                                             TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                                                             KeyValueList="intervalsubtype2AttendanceStatus",
                                                                             GetChildValues =
                                                                                 (r) =>
                                                                                     {
                                                                                         // Lists the rows shown through the child editor; r
                                                                                         // must be an AttendanceStatusRuleConfiguration or
                                                                                         // the cast throws. A configuration holding three
                                                                                         // mappings yields a new list of those three entries
                                                                                         // in the order the collection enumerates them, and a
                                                                                         // null collection yields an empty list, never null.
                                                                                         var ret = new List<object>();
                                                                                         // ReferenceEquals tests the reference itself, so no
                                                                                         // equality operator on the collection type plays a
                                                                                         // part in the null check.
                                                                                         if (!ReferenceEquals(
                                                                                             ((AttendanceStatusRuleConfiguration
                                                                                                )r).
                                                                                                intervalsubtype2AttendanceStatus,
                                                                                             null))
                                                                                         {
                                                                                             // The configuration is cast again here, and every
                                                                                             // entry is appended in turn.
                                                                                             foreach (var ft2p in
                                                                                                 ((AttendanceStatusRuleConfiguration)
                                                                                                  r).
                                                                                                     intervalsubtype2AttendanceStatus)
                                                                                             {
                                                                                                 ret.Add(ft2p);
                                                                                             }
                                                                                         }
                                                                                         // Because the list is new on each call, adding to or
                                                                                         // removing from it does not change the
                                                                                         // configuration's own collection.
                                                                                         return ret;
                                                                                     },
                                                                             ChildEditor = mapIntervalSubType2AttendanceStatuslEditor,
                                                                             ValueDescription = new ReferenceValueDescription
                                                                                                    {
                                                                                                        Hidden = true,
                                                                                                        Predicate = new PredicateCollection()
                                                                                                    }
                                                                         }
                                                                 }
                                             }
                                     },

                DetailedChildEditors = mapIntervalSubType2AttendanceStatuslEditor != null
                                           ? new List<ReferenceValueDescription>
                                                 {
                                                     new ReferenceValueDescription
                                                         {
                                                             // The detailed child entry points at the child
                                                             // editor's ComponentUri and shares the KeyValueList
                                                             // name "intervalsubtype2AttendanceStatus" with the
                                                             // hidden mapping field, so both name the same
                                                             // one-to-many key list, with an empty predicate. It
                                                             // is built only when the child editor is non-null,
                                                             // since reading ComponentUri from null would throw.
                                                             Uri =
                                                                 mapIntervalSubType2AttendanceStatuslEditor
                                                                 .ComponentUri,
                                                             KeyValueList = "intervalsubtype2AttendanceStatus",
                                                             One2Many = true,
                                                             Predicate = new PredicateCollection()
                                                         }
                                                 }
                                           : new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>
                                 {
                                     new ActionDescription
                                         {
                                             // Save is the only action here, placed in the
                                             // PrimaryMaster group and able to act on a preloaded
                                             // item; New and Delete actions for rows appear only
                                             // in the child editor.
                                             Label = "Spara",
                                             ActOnPreloaded = true,
                                             Group = ActionDescription.ActionGroup.PrimaryMaster,
                                             LabelTextId = "Text_Editor_AttendanceStatusRuleConfiguration_Save"
                                         }
                                 }
            }.CreateItemDescription();
        }

        #endregion Public methods
    }
}
