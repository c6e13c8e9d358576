/*
 * Builds the client editor description for viewing and editing a BreakMultipleSetting record: one
 * break interval with an ordering index, a registration mode, schedule interval type references,
 * durations and flags. Create first registers the rule's configuration types. It then assembles a
 * single SimpleClientEditor in one object initializer: a default-value callback for new records,
 * one field group of fourteen field descriptions and three actions. Finally it converts that into
 * an item description. A static constructor registers display texts for the RegistrateMode values
 * with LocalizedEnum, and the language runs it before any instance exists, so before Create can
 * read the enum's names.
 */
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using System.Xml;
using System.CodeDom.Compiler;

namespace LanvoTo.Rule.Break.Multiple
{
    /// <summary>
    /// Holds no instance fields, so each Create call builds its description from the same fixed
    /// literals and only the passed URI varies between calls.
    /// </summary>
    public class BreakMultipleRuleSettingsEditor
    {
        /// <summary>
        /// Returns the editor description for the component at uriEditor. The URI is the only
        /// input; every caption, field, range, default and action comes from literals in this
        /// method. The type registrations at the top run again on every call rather than once per
        /// process.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Registers the rule configuration, its header and the per-interval setting type with
            // RegistrateExtraTypes before the description that refers to BreakMultipleSetting is
            // built.
            RegistrateExtraTypes.Registrate(typeof(BreakMultipleRuleConfiguration));
            RegistrateExtraTypes.Registrate(typeof(BreakMultipleRuleConfigurationHeader));
            RegistrateExtraTypes.Registrate(typeof(BreakMultipleSetting));

            // The whole editor is one object initializer followed by CreateItemDescription, whose
            // result is stored in gd. ItemName ignores its argument and always yields the same
            // TSString. Each field description repeats typeof(BreakMultipleSetting).FullName as
            // its resource type, so they all follow the setting class together. The FieldName
            // strings are plain literals that mirror the member names assigned in
            // NewDefaultValues, and the compiler does not check them against the class.
            SimpleClientEditor gd = 
            new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Rastintervall",
                CaptionTextId = "Text_Editor_BreakMultipleSetting_Caption",
                DescriptionName = new StringValueDescription(),

                ItemName = new ToItemName(r => new PRITANEX.Shared.Items.TSString("rastintervall")),

                NewDefaultValues = (r) =>
                {
                    // Receives the newly created record r, casts it with as, fills each listed
                    // member and returns that same instance. The cast result is dereferenced
                    // immediately, so the callback needs to be handed a BreakMultipleSetting.
                    BreakMultipleSetting rr = r as BreakMultipleSetting;
                    // New intervals start as Optional rather than the enum's first member,
                    // Required, which is the value 0 an unset enum field would hold.
                    rr.registrateMode = RegistrateMode.Optional;
                    // The three schedule interval type references start empty and are picked
                    // through the reference fields below; of those, only the flex reference
                    // declares Nullable in its field description.
                    rr.IntervalSubTypeIdBreak = null;
                    rr.IntervalSubTypeIdPlannedFlex = null;
                    // Duration members are stored as strings in XML Schema duration form via
                    // XmlConvert.ToString, so 30 minutes becomes "PT30M". Code reading them back
                    // has to parse that format, for example with XmlConvert.ToTimeSpan.
                    rr.minimumBreakLength = XmlConvert.ToString(TimeSpan.FromMinutes(30));
                    rr.IntervalSubTypeIdBreakFiller = null;
                    // A new interval does not insert a break automatically when none is planned,
                    // matching the false Default declared for this field below.
                    rr.planBreakIfNotPlanned = false;
                    // By default the break is placed four hours into the attendance interval,
                    // stored as "PT4H"; the field allows 0 to 100 hours.
                    rr.breakAfter = XmlConvert.ToString(TimeSpan.FromHours(4));
                    // An automatically planned break defaults to 60 minutes, stored as "PT1H"
                    // because XmlConvert writes whole hours in hour units.
                    rr.breakLength = XmlConvert.ToString(TimeSpan.FromMinutes(60));
                    // Per the field's tooltip, at least this much planned attendance must remain
                    // after an inserted break or no break is added; one hour is stored as "PT1H".
                    rr.minimumPlannedTimeAfterBreak = XmlConvert.ToString(TimeSpan.FromHours(1));
                    // Both flags start off. There is no warning when the break lands in another
                    // absence interval, and the resulting break is placed at one of the punches
                    // rather than where the scheduled break lies.
                    rr.warnIfAbsenceWithReason = false;
                    rr.placeResultingBreakOnScheduledBreak = false;
                    // The minimum attendance required before a floating break starts as null, so a
                    // new record carries no value for it.
                    rr.minimumAttendenceBeforeBreak = null;
                    return rr;
                }
                ,

                ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // All fourteen fields sit in this one group, which is declared expanded.
                        // The list begins with the hidden identity and the ordering index,
                        // followed by the registration mode, references, durations and flags.
                        GroupName = "Villkor för rastintervall",
                        GroupNameTextId = "Text_Editor_BreakMultipleSetting_GroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // dummyId is the record's identity: an Int32 field marked
                                // IsIdentity and Hidden, so it is part of the description but not
                                // offered for editing. The index field that follows orders the
                                // break intervals within a day, defaults to 0 and is bounded from
                                // 0 to 1024.
                                ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                FieldName = "dummyId",
                                TSValueTypeName = typeof(PRITANEX.Shared.Items.TSInt32).FullName,
                                ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription
                                {
                                    Hidden = true,
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                FieldName = "index",
                                TSValueTypeName = typeof(PRITANEX.Shared.Items.TSInt32).FullName,
                                ValueDescription = new Int32ValueDescription
                                {
                                    Label = "Ordningsnummer",
                                    ToolTip = "Anger vilket ordningsnummer det här rastintervallet har under dagen.",
                                    Default = new TSInt32(0),
                                    Min = new TSInt32(0),
                                    Max = new TSInt32(1024),
                                    LabelTextId = "Text_Editor_BreakMultipleSetting_Index",
                                    ToolTipTextId = "Text_Editor_BreakMultipleSetting_Index_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                FieldName = "registrateMode",
                                TSValueTypeName = typeof(PRITANEX.Shared.Items.TSEnum).FullName,
                                ValueDescription = new EnumValueDescription
                                {
                                    ToolTip = "",
                                    Label = "Skall rast registreras?",
                                    Values = new List<string>(LocalizedEnum.GetNames(typeof(RegistrateMode))),
                                    ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(RegistrateMode))),
                                    ValueTextDomain = BreakMultipleRuleEnumsTxt.ResourceManager.BaseName,
                                    LabelTextId = "Text_Editor_BreakMultipleSetting_RegistrateMode",
                                    ToolTipTextId = "Text_Editor_BreakMultipleSetting_RegistrateMode_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                FieldName = "IntervalSubTypeIdBreak",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(PRITANEX.Shared.Items.TSRef).FullName,
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Label = "Schemaintervall rast",
                                    One2Many =  true,
                                    Predicate = new PredicateCollection(new Relation("IntervalSubTypeIdBreak", "Id")),
                                    ToolTip = "",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_BreakMultipleSetting_IntervalSubTypeIdBreak",
                                    ToolTipTextId = "Text_Editor_BreakMultipleSetting_IntervalSubTypeIdBreak_ToolTip"
                                }
                            },

                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                FieldName = "IntervalSubTypeIdPlannedFlex",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = typeof(PRITANEX.Shared.Items.TSRef).FullName,
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Label = "Schemaintervall flex",
                                    Nullable = true,
                                    One2Many =  true,
                                    Predicate = new PredicateCollection(new Relation("IntervalSubTypeIdPlannedFlex", "Id")),
                                    ToolTip = "",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_BreakMultipleSetting_IntervalSubTypeIdPlannedFlex",
                                    ToolTipTextId = "Text_Editor_BreakMultipleSetting_IntervalSubTypeIdPlannedFlex_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                FieldName = "minimumBreakLength",
                                TSValueTypeName = typeof(PRITANEX.Shared.Items.TSTimeSpan).FullName,
                                ValueDescription = new TimeSpanValueDescription
                                {
                                    Label = "Min rast",
                                    ToolTip = "Anger den kortaste tillåtna rast, om man stämplar.",
                                    Default = new TSTimeSpan(TimeSpan.FromMinutes(30)),
                                    Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                    Max = new TSTimeSpan(TimeSpan.FromHours(2)),
                                    Nullable = false,
                                    LabelTextId = "Text_Editor_BreakMultipleSetting_MinimumBreakLength",
                                    ToolTipTextId = "Text_Editor_BreakMultipleSetting_MinimumBreakLength_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                             {
                                 ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                 FieldName = "IntervalSubTypeIdBreakFiller",
                                 FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                 TSValueTypeName = typeof(PRITANEX.Shared.Items.TSRef).FullName,
                                 ValueDescription = new ReferenceValueDescription
                                 {
                                     Label = "Schemaintervall rastutfyllnad",
                                     One2Many = true,
                                     Predicate = new PredicateCollection(new Relation("IntervalSubTypeIdBreakFiller", "Id")),
                                     ToolTip = "",
                                     Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                     LabelTextId = "Text_Editor_BreakMultipleSetting_IntervalSubTypeIdBreakFiller",
                                     ToolTipTextId = "Text_Editor_BreakMultipleSetting_IntervalSubTypeIdBreakFiller_ToolTip"
                                 }
                             },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                FieldName = "planBreakIfNotPlanned",
                                TSValueTypeName = typeof(PRITANEX.Shared.Items.TSBool).FullName,
                                ValueDescription = new BoolValueDescription
                                {
                                    Label = "Lägg in rast",
                                    ToolTip = "Anger att en rast skall läggas in automatiskt om ingen rast är planerad.",
                                    Default = new TSBool(false),
                                    LabelTextId = "Text_Editor_BreakMultipleSetting_PlanBreakIfNotPlanned",
                                    ToolTipTextId = "Text_Editor_BreakMultipleSetting_PlanBreakIfNotPlanned_ToolTip"
                                }
                            },
                    
                             new SimpleClientEditorFieldDescription
                             {
                                 ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                 FieldName = "breakAfter",
                                 TSValueTypeName = typeof(PRITANEX.Shared.Items.TSTimeSpan).FullName,
                                 ValueDescription = new TimeSpanValueDescription
                                 {
                                     Label = "Rastens placering i närvarointervallet",
                                     ToolTip = "Anger hur långt in närvarointervallet som rasten placeras.",
                                     Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                     Max = new TSTimeSpan(TimeSpan.FromHours(100)),
                                     Nullable = false,
                                     LabelTextId = "Text_Editor_BreakMultipleSetting_BreakAfter",
                                     ToolTipTextId = "Text_Editor_BreakMultipleSetting_BreakAfter_ToolTip"
                                 }
                             },

                            new SimpleClientEditorFieldDescription
                             {
                                 ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                 FieldName = "breakLength",
                                 TSValueTypeName = typeof(PRITANEX.Shared.Items.TSTimeSpan).FullName,
                                 ValueDescription = new TimeSpanValueDescription
                                 {
                                     Label = "Rastens längd",
                                     ToolTip = "Anger rastens längd då den planeras automatiskt.",
                                     Default = new TSTimeSpan(TimeSpan.FromHours(2)),
                                     Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                     Max = new TSTimeSpan(TimeSpan.FromHours(24)),
                                     Nullable = false,
                                     LabelTextId = "Text_Editor_BreakMultipleSetting_BreakLength",
                                     ToolTipTextId = "Text_Editor_BreakMultipleSetting_BreakLength_ToolTip"
                                 }
                             },
                             new SimpleClientEditorFieldDescription
                             {
                                 ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                 FieldName = "minimumPlannedTimeAfterBreak",
                                 TSValueTypeName = typeof(PRITANEX.Shared.Items.TSTimeSpan).FullName,
                                 ValueDescription = new TimeSpanValueDescription
                                 {
                                     Label = "Minimum längd på kvarvarande planerad närvaro efter rasten",
                                     ToolTip = "Den planerade närvaron som blir kvar efter det att rasten har lagts in måste vara minst så lång som den här parametern anger, annars läggs ingen rast in.",


                                     Default = new TSTimeSpan(TimeSpan.FromHours(2)),
                                     Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                     Max = new TSTimeSpan(TimeSpan.FromHours(24)),
                                     Nullable = false,
                                     LabelTextId = "Text_Editor_BreakMultipleSetting_MinimumPlannedTimeAfterBreak",
                                     ToolTipTextId = "Text_Editor_BreakMultipleSetting_MinimumPlannedTimeAfterBreak_ToolTip"
                                 }
                             },

                            new SimpleClientEditorFieldDescription
                             {
                                 ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                 FieldName = "minimumAttendenceBeforeBreak",
                                 TSValueTypeName = typeof(PRITANEX.Shared.Items.TSTimeSpan).FullName,
                                 ValueDescription = new TimeSpanValueDescription
                                 {
                                     Label = "Minimum längd på ufallen närvaro enligt plan för att rast skall läggas ut",
                                     ToolTip = "Parametern anger hur mycket närvaro som måste ha upparbetats för att en rast\r\nskall läggas in vid flytande rast.", 
                                     Default = new TSTimeSpan(TimeSpan.FromHours(2)),
                                     Min = new TSTimeSpan(TimeSpan.FromHours(0)),
                                     Max = new TSTimeSpan(TimeSpan.FromHours(24)),
                                     Nullable = false,
                                     LabelTextId = "Text_Editor_BreakMultipleSetting_MinimumAttendenceBeforeBreak",
                                     ToolTipTextId = "Text_Editor_BreakMultipleSetting_MinimumAttendenceBeforeBreak_ToolTip"
                                 }
                             },

                             new SimpleClientEditorFieldDescription
                             {
                                 ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                 FieldName = "warnIfAbsenceWithReason",
                                 TSValueTypeName = typeof(PRITANEX.Shared.Items.TSBool).FullName,
                                 ValueDescription = new BoolValueDescription
                                 {
                                     Label = "Varna om rasten läggs in i annat frånvarointervall",
                                     ToolTip = "Anger att det skall skapas en varning om rasten läggs in i ett annat frånvarointervall, ex. vis kompledig.",
                                     Default = new TSBool(false),
                                     LabelTextId = "Text_Editor_BreakMultipleSetting_WarnIfAbsenceWithReason",
                                     ToolTipTextId = "Text_Editor_BreakMultipleSetting_WarnIfAbsenceWithReason_ToolTip"
                                 }
                             },

                            new SimpleClientEditorFieldDescription
                             {
                                 ResourceTypeName = typeof(BreakMultipleSetting).FullName,
                                 FieldName = "placeResultingBreakOnScheduledBreak",
                                 TSValueTypeName = typeof(PRITANEX.Shared.Items.TSBool).FullName,
                                 ValueDescription = new BoolValueDescription
                                 {
                                     Label = "Placera den resulterande rasten där rasten är schemalagd.",
                                     ToolTip = 
"\r\nAnger om den resulterande rasten skall \r\nplaceras vid någon av raststämplingarna \r\neller om den skall placeras där den \r\nschemalagda rasten ligger.\r\nOm alternativet är förkryssat kommer \r\nden resulterande rasten att placeras \r\ndär den planerade rasten ligger. \r\nAnnars placeras den resulterande rasten \r\nvid en av stämplingarna.\r\n",
                                     Default = new TSBool(false),
                                     LabelTextId = "Text_Editor_BreakMultipleSetting_PlaceResultingBreakOnScheduledBreak",
                                     ToolTipTextId = "Text_Editor_BreakMultipleSetting_PlaceResultingBreakOnScheduledBreak_ToolTip"
                                 }
                             }
                                                    }
                    }
                }, // FieldGroupList end

                ActionList = new List<ActionDescription>
                {
                    new ActionDescription
                    {
                        // There are three actions, and each sets ActOnPreloaded. The primary one
                        // has a text id ending in Save, the secondary one New, and the destructive
                        // one Delete; their Group values sort them into those three groups.
                        Label = "Spara",
                        LabelTextId = "Text_Editor_BreakMultipleSetting_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Primary
                    },
                    new ActionDescription
                    {
                        Label = "Ny rast",
                        LabelTextId = "Text_Editor_BreakMultipleSetting_New",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Secondary
                    },
                    new ActionDescription
                    {
                        Label = "Ta bort",
                        LabelTextId = "Text_Editor_BreakMultipleSetting_Delete",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Destructive
                    }
                }
            }.CreateItemDescription();

            // Returns the description produced by CreateItemDescription; this class keeps no
            // reference to it.
            return gd;
        }

        /// <summary>
        /// Runs once, before the first instance is created, so LocalizedEnum already holds the
        /// RegistrateMode texts by the time Create asks it for the enum's names and identifiers.
        /// </summary>
        static BreakMultipleRuleSettingsEditor()
        {
            // Maps RegistrateMode members to display texts; all four members of the enum have an
            // entry.
            Dictionary<RegistrateMode, string> registerMode = new Dictionary<RegistrateMode, string>();
            registerMode[RegistrateMode.Optional] = "Registrera rast är valfritt";
            registerMode[RegistrateMode.NotAllowed] = "Rast skall ej registreras";
            registerMode[RegistrateMode.Required] = "Rast skall registreras";
            registerMode[RegistrateMode.OptionalBreak] = "Rasten är valfri(, måste registreras)";
            // Hands the map to LocalizedEnum for the RegistrateMode type. A member added to
            // RegistrateMode would have no text in this map unless an entry is added above.
            LocalizedEnum.RegisterType<RegistrateMode>(registerMode);
        }
        
    }
}
