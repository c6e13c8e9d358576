/*
 * Builds the client-side editor description for a rule configuration: one group of eight fields, a
 * default value factory and a single save action. `Create` first passes the `RuleConfiguration`
 * and `RuleConfigurationHeader` types to `RegistrateExtraTypes.Registrate`, then fills a
 * `SimpleClientEditor` step by step. Every field is tied to the configuration object by its type's
 * full name and a dotted field path. Once the fields and actions are set, the editor is turned
 * into the returned description.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Force.ReasonCode
{
    /// <summary>
    /// Holds no fields, so separate calls to `Create` share nothing and each call builds its editor
    /// from scratch.
    /// </summary>
    public class RuleEditor
    {
        /// <summary>
        /// The `uriEditor` argument only sets `ComponentUri`; everything else is fixed. The
        /// configuration types are passed to the registration call before any editor member is
        /// built.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // The array names exactly the root type and its nested header type. A new nested type
            // added to `RuleConfiguration` would need to join this array the same way.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(RuleConfiguration), typeof(RuleConfigurationHeader) });

            // `ResourceTypeName` here uses `typeof(RuleConfiguration).FullName`, the same string
            // every field description below repeats. Renaming or moving the class changes it
            // everywhere at once. Each visible text has a matching `TextId` key beside it, and new
            // texts should follow that pairing.
            SimpleClientEditor editor = new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Registreringskontrollregel",
                CaptionTextId = "Text_Editor_RuleConfiguration_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = new ToItemName((object representation) =>
                {
                    // The representation is ignored, so every rule item gets the same fixed name
                    // whatever its `Description` holds.
                    return new TSString("Registreringskontrollregel");
                }),
                NewDefaultValues = new NewDefaultValues((representation) =>
                {
                    // Only a null representation gets defaults: `dummyId` 1, a placeholder
                    // description, both interval references null, `checkAbsence` true and
                    // `checkExtraTime` false. Any non-null representation throws
                    // `NotSupportedException`, so this factory serves only for creating a
                    // brand-new item. The two bool defaults match the `Default` values set on the
                    // checkbox fields below, so change them together.
                    if (representation == null)
                        return new RuleConfiguration
                        {
                            dummyId = 1,
                            Header = new RuleConfigurationHeader
                            {
                                Description = "<Beskrivning>",
                                IntervalSubTypeIdPlannedAttendance = null,
                                IntervalSubTypeIdFlex = null,
                                checkAbsence = true,
                                checkExtraTime = false
                            }
                        };
                    else
                        throw new NotSupportedException();
                }),

                ResourceTypeName = typeof(RuleConfiguration).FullName
            };

            #region Initiering av redigeringsfönster
            // Assigned after the object initializer, so this list replaces whatever the editor
            // held. Every field's `FieldName` is a path into `RuleConfiguration`. For example,
            // "Header.Description" reaches the `Description` of the `Header` object.
            // `TSValueTypeName` names the `TSInt32`, `TSString`, `TSRef`, `TSBool` or `TSTimeSpan`
            // wrapper that matches the value description used.
            editor.FieldGroupList = new List<SimpleClientEditorFieldGroup>
            {
                new SimpleClientEditorFieldGroup
                {
                    // This group is shown expanded (`Collapsed` false) and holds all eight fields
                    // in display order. The two interval fields are `One2Many` references to the
                    // `ScheduleIntervalType` resource. Each joins its own header field to the
                    // target's "Id" through a single `Relation` and uses
                    // `ScheduleIntervalTypeMap`. Only the flex reference sets `Nullable`. The two
                    // time spans both default to 30 minutes with a minimum of zero, but they cap
                    // differently. `preLength` allows up to 24 hours, while `postLength` allows at
                    // most 2 hours, so a value of 3 hours fits only the first.
                    GroupName = "Inställningar för tvingad orsakskod",
                    GroupNameTextId = "Text_Editor_RuleConfiguration_GroupName",
                    ToolTip = "",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>
                    {
                        new SimpleClientEditorFieldDescription
                        {
                            // This hidden identity field is `dummyId`, which `NewDefaultValues`
                            // sets to 1 on every new configuration. The description that follows
                            // accepts 0 to 1024 characters and may be null, which matches the
                            // placeholder text given as its default.
                            ResourceTypeName = typeof(RuleConfiguration).FullName,
                            FieldName = "dummyId",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                            ValueDescription = new Int32ValueDescription
                            {
                                Hidden = true,
                                IsIdentity = true,
                            }
                        },
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = typeof(RuleConfiguration).FullName,
                            FieldName = "Header.Description",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                            ValueDescription = new StringValueDescription
                            {
                                Label = "Beskrivning",
                                MaxLen = 1024,
                                MinLen = 0,
                                Nullable = true,
                                ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                LabelTextId = "Text_Editor_RuleConfiguration_Header_Description",
                                ToolTipTextId = "Text_Editor_RuleConfiguration_Header_Description_ToolTip",
                            }
                        },

                    new SimpleClientEditorFieldDescription
                    {
                        ResourceTypeName = typeof(RuleConfiguration).FullName,
                        FieldName = "Header.IntervalSubTypeIdPlannedAttendance",
                        FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                        TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                        ValueDescription = new ReferenceValueDescription
                        {
                            Label = "Planerad närvaro",
                            One2Many = true,
                            Predicate = new PRITANEX.Shared.Items.PredicateCollection(new PRITANEX.Shared.Items.Relation[]
                            {
                                new PRITANEX.Shared.Items.Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id")
                            }),
                            ToolTip = "Intervalltyp som används vid planering av närvaro.",
                            Uri = "LanvoTo.example/RubberBand/ScheduleIntervalType",
                            LabelTextId = "Text_Editor_RuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
                            ToolTipTextId = "Text_Editor_RuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip",
                        }
                    },

                    new SimpleClientEditorFieldDescription
                    {
                        ResourceTypeName = typeof(RuleConfiguration).FullName,
                        FieldName = "Header.IntervalSubTypeIdFlex",
                        FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                        TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                        ValueDescription = new ReferenceValueDescription
                        {
                            Label = "Schemaintervall för planerad flex",
                            Nullable = true,
                            One2Many = true,
                            Predicate = new PRITANEX.Shared.Items.PredicateCollection(new PRITANEX.Shared.Items.Relation[]
                            {
                                new PRITANEX.Shared.Items.Relation("Header.IntervalSubTypeIdFlex", "Id")
                            }),
                            ToolTip = "Intervalltyp som används för planerad flex",
                            Uri = "LanvoTo.example/RubberBand/ScheduleIntervalType",
                            LabelTextId = "Text_Editor_RuleConfiguration_Header_IntervalSubTypeIdFlex",
                            ToolTipTextId = "Text_Editor_RuleConfiguration_Header_IntervalSubTypeIdFlex_ToolTip",
                        }
                    },

                    new SimpleClientEditorFieldDescription
                    {
                        ResourceTypeName = typeof(RuleConfiguration).FullName,
                        FieldName = "Header.checkAbsence",
                        TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                        ValueDescription = new BoolValueDescription
                        {
                            Label = "Kontrollera fasttidsintervall",
                            ToolTip = "Kontrollera registreringar i intervall planeradnärvaro innanför flexram.",
                            Default = new PRITANEX.Shared.Items.TSBool(true),
                            LabelTextId = "Text_Editor_RuleConfiguration_Header_CheckAbsence",
                            ToolTipTextId = "Text_Editor_RuleConfiguration_Header_CheckAbsence_ToolTip",
                        }
                    },

                    new SimpleClientEditorFieldDescription
                    {
                        ResourceTypeName = typeof(RuleConfiguration).FullName,
                        FieldName = "Header.checkExtraTime",
                        TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                        ValueDescription = new BoolValueDescription
                        {
                            Label = "Kontrollera extra-tid",
                            ToolTip = "Kontrollera registreringar utanför planeradnärvaro och flexramar.",
                            Default = new PRITANEX.Shared.Items.TSBool(false),
                            LabelTextId = "Text_Editor_RuleConfiguration_Header_CheckExtraTime",
                            ToolTipTextId = "Text_Editor_RuleConfiguration_Header_CheckExtraTime_ToolTip",
                        }
                    },

                    new SimpleClientEditorFieldDescription
                    {
                        ResourceTypeName = typeof(RuleConfiguration).FullName,
                        FieldName = "Header.preLength",
                        TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan",
                        ValueDescription = new TimeSpanValueDescription
                        {
                            Label = "Tid innan NU",
                            ToolTip = "",
                            Nullable = false,
                            Default = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromMinutes(30)),
                            Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(0)),
                            Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(24)),
                            LabelTextId = "Text_Editor_RuleConfiguration_Header_PreLength",
                            ToolTipTextId = "Text_Editor_RuleConfiguration_Header_PreLength_ToolTip",
                        }
                    },

                    new SimpleClientEditorFieldDescription
                    {
                        ResourceTypeName = typeof(RuleConfiguration).FullName,
                        FieldName = "Header.postLength",
                        TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan",
                        ValueDescription = new TimeSpanValueDescription
                        {
                            Label = "Tid efter NU",
                            ToolTip = "",
                            Nullable = false,
                            Default = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromMinutes(30)),
                            Min = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(0)),
                            Max = new PRITANEX.Shared.Items.TSTimeSpan(TimeSpan.FromHours(2)),
                            LabelTextId = "Text_Editor_RuleConfiguration_Header_PostLength",
                            ToolTipTextId = "Text_Editor_RuleConfiguration_Header_PostLength_ToolTip",
                        }
                    }
                }
                }
                };

            // This is the only action. It is put in the save group and has `ActOnPreloaded` set.
            // Its label carries its own text key, like the field labels.
            editor.ActionList = new List<ActionDescription> { new ActionDescription { Label = "Spara", LabelTextId = "Text_Editor_RuleConfiguration_Save", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Save } };

            #endregion

            // Reads the finished editor, so `FieldGroupList` and `ActionList` must be assigned
            // before this call. The method returns whatever `CreateItemDescription` produces, not
            // the editor object itself.
            return editor.CreateItemDescription();
        }
    }
}
