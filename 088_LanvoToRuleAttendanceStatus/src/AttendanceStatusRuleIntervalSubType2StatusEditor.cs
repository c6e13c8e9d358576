/*
 * Builds the editor description for one mapping row, IntervalSubType2AttendanceStatus, which pairs
 * a schedule interval subtype with an Availability status. Create registers the configuration,
 * header and row types, then declares a hidden identity, a nullable reference to a schedule
 * interval type and a required enum status whose choices come from LocalizedEnum over
 * Availability, plus save, new and delete actions. AttendanceStatusRuleControl creates it once in
 * setup and hands the result to the top-level editor, which lists the rows through its
 * GetChildValues and opens each one with this editor.
 */
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Attendance.Status
{
    /// <summary>
    /// Has no fields, so repeated Create calls are independent and each returns a new description.
    /// </summary>
    public class AttendanceStatusRuleIntervalSubType2StatusEditor
    {
        #region Public methods

        /// <summary>
        /// AttendanceStatusRuleControl.setup passes UriEditor +
        /// "/Configuration/Schemainterval2AttendanceStatus" and keeps the result; the top-level
        /// editor then nests it as ChildEditor of its mapping field and reuses its ComponentUri for
        /// the detailed child entry.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Registers the configuration, its header and the row type one call at a time. The
            // first two are also registered by the top-level editor's Create; because this Create
            // runs earlier in setup, all three are registered before the top-level editor is
            // built.
            RegistrateExtraTypes.Registrate(new[] {typeof (AttendanceStatusRuleConfiguration)});
            RegistrateExtraTypes.Registrate(new[] { typeof(AttendanceStatusRuleConfigurationHeader) });
            RegistrateExtraTypes.Registrate(new[] { typeof(IntervalSubType2AttendanceStatus) });

            // ItemName ignores its argument and gives the same fixed text for every row.
            return new SimpleClientEditor
                       {
                           ComponentUri = uriEditor,
                           Caption = "Koppling schemaintervall till närvaro-status",
                           CaptionTextId = "Text_Editor_IntervalSubType2AttendanceStatus_Caption",
                           
                           DescriptionName = new StringValueDescription(),

                           ItemName =
                               (p) => new TSString("Koppling schemaintervall till närvaro-status"),

                           NewDefaultValues = (r) =>
                                                  {
                                                      // Unlike the top-level editor, which builds a new
                                                      // configuration, this callback takes the item it is
                                                      // given, resets its three fields in place and
                                                      // returns that same instance.
                                                      var ro = r as IntervalSubType2AttendanceStatus;
                                                      // dummyId 0 feeds the hidden identity field.
                                                      ro.dummyId = 0;
                                                      // No interval subtype is chosen yet; the reference
                                                      // field below is declared nullable, so null is a
                                                      // permitted value.
                                                      ro.IntervalSubTypeId = null;
                                                      // Status is declared non-nullable, so it starts at
                                                      // the enum member Availability._notSet rather than
                                                      // null.
                                                      ro.Status = Availability._notSet;
                                                      // The same instance that was passed in goes back to
                                                      // the caller.
                                                      return ro;
                                                  },
                           ResourceTypeName = typeof(IntervalSubType2AttendanceStatus).FullName,

                           FieldGroupList = new List<SimpleClientEditorFieldGroup>
                                                {
                                                    new SimpleClientEditorFieldGroup
                                                        {
                                                            // One expanded group with three fields: the hidden
                                                            // dummyId identity, the IntervalSubTypeId reference
                                                            // and the Status enum. The reference is one-to-many
                                                            // into the schedule interval type list at the
                                                            // RubberBand URI, goes through
                                                            // ScheduleIntervalTypeMap, is nullable, and its
                                                            // predicate relates the row's IntervalSubTypeId to
                                                            // the referenced item's Id.
                                                            GroupName = "Schemaintervall för frånvaro som fortsätter",
                                                            GroupNameTextId="Text_Editor_IntervalSubType2AttendanceStatus_GroupName",
                                                       
                                                                                                                        
                                                            Collapsed = false,

                                                            FieldList = new List<SimpleClientEditorFieldDescription>
                                                                            {
                                                                                new SimpleClientEditorFieldDescription
                                                                                    {
                                                                                        // Every field binds to
                                                                                        // IntervalSubType2AttendanceStatus by its full type
                                                                                        // name and names its value type by full name. The
                                                                                        // Status choices come from two separate
                                                                                        // LocalizedEnum calls over Availability: GetNames
                                                                                        // supplies the displayed Values and GetIdentifiers
                                                                                        // the ValueIdentifiers, so the choices are whatever
                                                                                        // members, in whatever order, those calls return.
                                                                                        // Status is visible and non-nullable, and each label
                                                                                        // and tooltip has its own TextId.
                                                                                        ResourceTypeName = typeof (IntervalSubType2AttendanceStatus).FullName,
                                                                                        FieldName = "dummyId",
                                                                                        TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                                                                        ValueDescription = new Int32ValueDescription
                                                                                                               {
                                                                                                                   Hidden = true, IsIdentity = true
                                                                                                               }
                                                                                    },

                                                                                new SimpleClientEditorFieldDescription
                                                                                    {
                                                                                        ResourceTypeName = typeof (IntervalSubType2AttendanceStatus).FullName,
                                                                                        FieldName = "IntervalSubTypeId",
                                                                                        FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                                                                        TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                                                                        ValueDescription = new ReferenceValueDescription
                                                                                                               {
                                                                                                                   Label = "Schemaintervall",
                                                                                                                   Nullable = true,
                                                                                                                   One2Many = true,

                                                                                                                   ToolTip = "Intervall",
                                                                                                                   Uri =
                                                                                                                       "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                                                                                                   LabelTextId = "Text_Editor_IntervalSubType2AttendanceStatus_IntervalSubTypeId",
                                                                                                                   ToolTipTextId = "Text_Editor_IntervalSubType2AttendanceStatus_IntervalSubTypeId_ToolTip",
                                                                                                                   Predicate= new PredicateCollection(new[]{ new Relation("IntervalSubTypeId","Id")})
                                                                                                               }
                                                                                    },

                                                                                new SimpleClientEditorFieldDescription
                                                                                    {
                                                                                        ResourceTypeName = typeof (IntervalSubType2AttendanceStatus).FullName,
                                                                                        FieldName = "Status",
                                                                                        TSValueTypeName = "PRITANEX.Shared.Items.TSEnum",

                                                                                        ValueDescription =
                                                                                            new EnumValueDescription
                                                                                                {
                                                                                                    ToolTip = "toolTip",
                                                                                                    Label = "Närvarostatus",
                                                                                                    Hidden = false,
                                                                                                    Nullable = false,
                                                                                                    Values =
                                                                                                        new List
                                                                                                            <string>(
                                                                                                            LocalizedEnum
                                                                                                                .
                                                                                                                GetNames
                                                                                                                (typeof(
                                                                                                                    Availability
                                                                                                                    )
                                                                                                                    )
                                                                                                            ),
                                                                                                    ValueIdentifiers =
                                                                                                        new List
                                                                                                            <string>(
                                                                                                            LocalizedEnum
                                                                                                                .
                                                                                                                GetIdentifiers
                                                                                                                (typeof(
                                                                                                                    Availability
                                                                                                                    )
                                                                                                                    )
                                                                                                            ),
                                                                                                            LabelTextId = "Text_Editor_IntervalSubType2AttendanceStatus_Status", ToolTipTextId = "Text_Editor_IntervalSubType2AttendanceStatus_Status_ToolTip"
                                                                                                }
                                                                                    }
                                                                            }
                                                        }
                                                },
                           ActionList = new List<ActionDescription>
                                            {
                                                new ActionDescription
                                                    {
                                                        // Three actions, all able to act on a preloaded
                                                        // item: Save in the PrimaryMaster group, one in the
                                                        // New group and one in the Delete group. The
                                                        // top-level editor offers only Save, so rows are
                                                        // added and removed through this editor. Each label
                                                        // has a TextId for localization.
                                                        Label = "Spara",
                                                        ActOnPreloaded = true,
                                                        Group = ActionDescription.ActionGroup.PrimaryMaster,
                                                        LabelTextId = "Text_Editor_IntervalSubType2AttendanceStatus_Save"
                                                    },
                                                new ActionDescription
                                                    {
                                                        Label = "Ny koppling från schemaintervall till närvarostatuss",
                                                        ActOnPreloaded = true,
                                                        Group = ActionDescription.ActionGroup.New,
                                                        LabelTextId = "Text_Editor_IntervalSubType2AttendanceStatus_New"
                                                    },
                                                new ActionDescription
                                                    {
                                                        Label = "Ta bort",
                                                        ActOnPreloaded = true,
                                                        Group =ActionDescription.ActionGroup.Delete,
                                                        LabelTextId = "Text_Editor_IntervalSubType2AttendanceStatus_Delete"
                                                    }
                                            }
                       }.CreateItemDescription();
        }

        #endregion Public methods
    }
}
