/*
 * Builds the client editor description for PartDayAbsenceIntervalRule records. Create first
 * registers the types to be serialized. It then fills a SimpleClientEditor with a caption, a fixed
 * item name, defaults for new records, one field group and three actions, and returns what
 * CreateItemDescription makes of it. The field group ties a rule to a schedule interval type, a
 * standard interval type, an optional account and a reason code, each reference through a
 * reference map and a relation on its id. The only state kept between calls is the static
 * item-name delegate, which every editor built here shares.
 */
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.Absence
{
    /// <summary>
    /// Generates clienteditor for PartDayAbsenceIntervalRule class
    /// </summary>
    public class AbsenceRulePartdayIntervalRule
    {
        /// <summary>
        /// Shared by every editor this class creates. The delegate ignores its argument, so every
        /// rule shows the same fixed name rather than one taken from its own values. The text
        /// equals Caption and GroupName, so a rename has to be made in all three places.
        /// </summary>
        private static ToItemName toItemName = (object r) =>
        {
            return new TSString("Regelkoppling för frånvaro del av dag");
        };

        /// <summary>
        /// Builds a fresh description on each call, and uriEditor is passed straight through as
        /// ComponentUri with nothing else depending on it. The type registrations come first so
        /// they are in place before the description is built.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // All three types the editor may serialize are registered in turn: the configuration,
            // its header and the rule itself.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceRuleConfiguration) });    //Important! Otherwise xml.serialize will crasch        
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceRuleConfigurationHeader) }); ;    //Important! Otherwise xml.serialize will crasch        
            RegistrateExtraTypes.Registrate(new Type[] { typeof(PartDayAbsenceIntervalRule) }); ;    //Important! Otherwise xml.serialize will crasch        
            

            // This literal is only the input; the caller receives the result of calling
            // CreateItemDescription on it.
            SimpleClientEditor clientEditor = new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Regelkoppling för frånvaro del av dag",
                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription(),
                ItemName = toItemName,
                CaptionTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_Caption",
                NewDefaultValues = (r) =>
                {
                    // The as-cast yields null when r is not a PartDayAbsenceIntervalRule, and the
                    // next assignment would then throw NullReferenceException, so the instance
                    // handed in must be of the type named in ResourceTypeName.
                    PartDayAbsenceIntervalRule cur = r as PartDayAbsenceIntervalRule;
                    // dummyId starts at 0; its field description below marks it hidden and as the
                    // identity, so the user never edits it.
                    cur.dummyId = 0;
                    // All three references start empty, but IntervalSubTypeId and reasonId are
                    // described as non-nullable below, so a new rule begins without values the
                    // editor lists as required; only accountId is declared nullable.
                    cur.IntervalSubTypeId = null;
                    cur.accountId = null;
                    cur.reasonId = null;
                    // Unknown is the starting standard interval type; the enum field below is
                    // not nullable, so a value must be set here.
                    cur.ScheduleStandardInterval = ScheduleStandardIntervalType.Unknown;
                    // The same instance is returned after being changed in place.
                    return cur;
                },
                ResourceTypeName = typeof(PartDayAbsenceIntervalRule).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
            {
                new SimpleClientEditorFieldGroup
                {
                    // One group, expanded by default, holds all five fields.
                    GroupName = "Regelkoppling för frånvaro del av dag",
                    GroupNameTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_GroupName",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>
                    {
                        new SimpleClientEditorFieldDescription
                        {
                            // Every field names the same resource type, so a field added here must
                            // also use PartDayAbsenceIntervalRule. Each reference field pairs a
                            // reference map with a Predicate relating its own id field to the
                            // target's Id, for example IntervalSubTypeId to Id in the schedule
                            // interval type list. ScheduleStandardInterval instead takes its
                            // choices and their identifiers from LocalizedEnum applied to
                            // ScheduleStandardIntervalType, and reasonId is the one reference
                            // without One2Many set.
                            ResourceTypeName = typeof(PartDayAbsenceIntervalRule).FullName,
                            FieldName = "dummyId",
                            TSValueTypeName = typeof(TSInt32).FullName,
                            ValueDescription = new Int32ValueDescription
                            {
                                Hidden = true,
                                IsIdentity = true
                            }
                        },
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = typeof(PartDayAbsenceIntervalRule).FullName,
                            FieldName = "IntervalSubTypeId",
                            FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                            TSValueTypeName = typeof(TSRef).FullName,
                            ValueDescription = new ReferenceValueDescription
                            {
                                Label = "Schemaintervall",
                                Nullable = false,
                                One2Many = true,
                                Predicate = new PredicateCollection(new Relation[] { new Relation("IntervalSubTypeId", "Id") }),
                                ToolTip = "Intervall",
                                Uri = "LanvoTo.vendor.example/RubberBand/ScheduleIntervalType",
                                LabelTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_IntervalSubTypeId",
                                ToolTipTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_IntervalSubTypeId_ToolTip"
                            },
                        },
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = typeof(PartDayAbsenceIntervalRule).FullName,
                            FieldName = "ScheduleStandardInterval",
                            TSValueTypeName = typeof(TSEnum).FullName,
                            ValueDescription = new EnumValueDescription
                            {
                                ToolTip = "Standardintervalltyp",
                                Label = "Standardintervalltyp",
                                Hidden = false,
                                Nullable = false,
                                Values = new List<string>(LocalizedEnum.GetNames(typeof(ScheduleStandardIntervalType))),
                                ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(ScheduleStandardIntervalType))),
                                LabelTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_ScheduleStandardInterval",
                                ToolTipTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_ScheduleStandardInterval_ToolTip"
                            }
                        },
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = typeof(PartDayAbsenceIntervalRule).FullName,
                            FieldName = "accountId",
                            FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
                            TSValueTypeName = typeof(TSRef).FullName,
                            ValueDescription = new ReferenceValueDescription
                            {
                                Label = "Konto",
                                Nullable = true,
                                One2Many = true,
                                Predicate = new PredicateCollection(new Relation[] { new Relation("accountId", "Id") }),
                                ToolTip = "Konto", 
                                Uri = "LanvoTo.vendor.example/RubberBand/AccountRegister",
                                LabelTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_accountId",
                                ToolTipTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_accountId_ToolTip"
                            }
                        },
                       new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = typeof(PartDayAbsenceIntervalRule).FullName,
                            FieldName = "reasonId",
                            FieldName_ReferenceMap = ReferenceMapCollection.RegistrationReasonMap,
                            TSValueTypeName = typeof(TSRef).FullName,
                            ValueDescription = new ReferenceValueDescription
                            {
                                Label = "Orsakskod",
                                Nullable = false,
                                Predicate = new PredicateCollection(new Relation[] { new Relation("reasonId", "Id") }),
                                ToolTip = "Orsakskod",
                                Uri = "LanvoTo.vendor.example/RubberBand/RegistrationReasonList",
                                LabelTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_reasonId",
                                ToolTipTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_reasonId_ToolTip"
                            }
                        }
                    }
                }
            },
                ActionList = new List<ActionDescription>
            {
                new ActionDescription
                {
                    // Three actions, all acting on the preloaded item: save in group
                    // UpdateDatabase, new in ModifyBeforePersist and delete in
                    // UpdateDatabaseDeferred.
                    Label = "Spara",
                    LabelTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_Save",
                    ActOnPreloaded = true,
                    Group = ActionDescription.ActionGroup.UpdateDatabase
                },
                new ActionDescription
                {
                    Label = "Ny procentuellfrånvaro",
                    LabelTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_New",
                    ActOnPreloaded = true,
                    Group = ActionDescription.ActionGroup.ModifyBeforePersist
                },
                new ActionDescription
                {
                    Label = "Ta bort",
                    LabelTextId = "Text_Editor_AbsenceRulePartdayIntervalRule_Delete",
                    ActOnPreloaded = true,
                    Group = ActionDescription.ActionGroup.UpdateDatabaseDeferred
                }
            }

            };
            // The finished description comes from CreateItemDescription, with the configured
            // literal as its input.
            SimpleClientEditor ce = clientEditor.CreateItemDescription();
            return ce;
        }
    }
}
