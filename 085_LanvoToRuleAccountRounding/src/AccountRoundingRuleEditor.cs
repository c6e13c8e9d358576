/*
 * Builds the editor description for the account rounding rule's settings. Create registers the two
 * configuration types, then assembles a SimpleClientEditor and turns it into an item description.
 * The editor has one field group that maps each setting to a dotted path in
 * AccountRoundingRuleConfiguration, with its value type, limits and reference lookup. The
 * operation dropdown relies on localized enum names registered by the static constructor, which
 * runs before Create can use the class. New items come from the NewDefaultValues delegate, and the
 * only action offered is save.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.Account.Rounding
{
    /// <summary>
    /// Create keeps no instance state, so each call builds a fresh description; only the static
    /// constructor has a lasting effect.
    /// </summary>
    public class AccountRoundingRuleEditor
    {
        /// <summary>
        /// Runs once, before the first instance is made or any static member is touched. The three
        /// operation values therefore have display names by the time Create calls
        /// LocalizedEnum.GetName and GetNames for the operation field.
        /// </summary>
        static AccountRoundingRuleEditor()
        {
            // Each of the three enum values gets a Swedish label. These strings, not the enum
            // identifiers, become the dropdown's Values and Default.
            LocalizedEnum.RegisterType<AccountRoundingOperation>(new Dictionary<AccountRoundingOperation, string>{
                {AccountRoundingOperation .RoundMinutesDown,"Avrunda ner till multiple av minut"},
                {AccountRoundingOperation .RoundMinutesNearast,"Avrunda till närmaste multiple av minut"},
                {AccountRoundingOperation .RoundMinutesUp,"Avrunda upp till närmaste multiple av minut"}
            });
        }

        private static ToItemName ToItemName;
        private static NewDefaultValues NewDefaultValues;

        /// <summary>
        /// uriEditor becomes ComponentUri; AccountRoundningRuleControl passes its editor URI with
        /// "/Configuration" appended. The FieldName strings below name the configuration members by
        /// path, so renaming a member means updating the matching string here.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Both the outer configuration and its nested header type are registered, each in its
            // own one-element array, before the description is built.
            RegistrateExtraTypes.Registrate(new System.Type[] { typeof(AccountRoundingRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new System.Type[] { typeof(AccountRoundingRuleConfigurationHeader) });
            // The object is filled by an initializer, converted with CreateItemDescription, and
            // the result is returned. Caption and ItemName carry the same fixed text, and ItemName
            // ignores its item argument, so every rule item shows that name. ResourceTypeName is
            // the full name of AccountRoundingRuleConfiguration and is repeated in every field
            // description.
            return new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Regel för kontoavrundning",
                DescriptionName = new StringValueDescription(),
                ItemName = (item) => { return new TSString("Regel för kontoavrundning"); },
                NewDefaultValues = (item) =>
                {
                    // Only creation from nothing is supported. A null item yields a new
                    // configuration with dummyId 1, placeholder description text, every reference
                    // null, calcOrder 0 and the Nearest operation; any non-null item throws
                    // NotSupportedException. Because minutesToRoundTo starts at 0, a new rule
                    // posts nothing until the value is set above 1, since GetAccountDiffOrNull
                    // returns null for 1 or less.
                    if (item == null)
                        return
                            (
                                new AccountRoundingRuleConfiguration
                                {
                                    dummyId = 1,
                                    Header = new AccountRoundingRuleConfigurationHeader
                                    {
                                        Description = "<Beskrivning>",
                                        transferAccount = null,
                                        accountToRoundOff = null,
                                        calcOrder = 0,
                                        diffAccount = null,
                                        minutesToRoundTo = 0,
                                        operation = AccountRoundingOperation.RoundMinutesNearast,
                                        IntervalSubTypeIdBorder = null
                                    }
                                }
                            );
                    else
                        throw new NotSupportedException();
                },
                ResourceTypeName = "LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // A single expanded group lists the fields in display order. The operation
                        // choices and default come from the localized names, with Nearest as the
                        // default, as in NewDefaultValues. The four reference fields use
                        // AccountMap or ScheduleIntervalTypeMap, the same maps the rule's
                        // constructor resolves them through. accountToRoundOff is the only
                        // reference not marked Nullable. minutesToRoundTo and calcOrder are
                        // limited to 0..100000, and calcOrder is what GetOrder returns. With
                        // neither transferAccount nor diffAccount set, the rule emits no
                        // transactions. Setting IntervalSubTypeIdBorder limits the rule to periods
                        // whose schedule holds an interval of that subtype.
                        GroupName = "Inställning för avrundning av konto",
                        ToolTip = "Den här regeln avrundar ett kontos värde till angiven minut",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // dummyId is flagged Hidden and IsIdentity, and the rule itself
                                // never reads it. Each reference field's Predicate relates its
                                // Header path to the referenced item's Id, and One2Many is set on
                                // all four.
                                ResourceTypeName = "LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration",
                                FieldName = "dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription =  new Int32ValueDescription{Hidden = true, IsIdentity = true}
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration",
                                FieldName = "Header.Description",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription =  new StringValueDescription{Label = "Beskrivning", MaxLen = 1024, MinLen=0, Nullable=true, ToolTip="Skriv en text som ger bra stöd för minnet!"}
                            }, 
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration",
                                FieldName = "Header.operation",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSEnum",
                                ValueDescription =  new EnumValueDescription{Label="Ange operation",ToolTip="Används för att tala om hur resultatkontot skall avrundas.", Default=LocalizedEnum.GetName(AccountRoundingOperation.RoundMinutesNearast),Values=new List<string>(LocalizedEnum.GetNames(typeof(AccountRoundingOperation)))}
                            }, 
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration",
                                FieldName = "Header.accountToRoundOff",
                                FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription =  new ReferenceValueDescription { Label="Konto att avrunda", One2Many = true, Predicate = new PredicateCollection(new Relation[] { new Relation("Header.accountToRoundOff", "Id") }),ToolTip="Anger vilket konto som skall avrundas.", Uri="LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister"}
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration",
                                FieldName = "Header.minutesToRoundTo",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription =  new Int32ValueDescription{Label="Minut att avrunda till", Default=0,ToolTip="Anger den minut som värdet skall avrundas till.", Max=100000, Min=0}
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration",
                                FieldName = "Header.transferAccount",
                                FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription =  new ReferenceValueDescription {Label="Avrundningskonto (absolutbelopp)", One2Many = true, Predicate = new PredicateCollection(new Relation[] { new Relation("Header.transferAccount", "Id") }),ToolTip="Om ett konto anges här kommer det överskjutande eller underskjutande absolutbeloppet av värdet att överförs till här angivet konto.", Uri="LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister", Nullable = true}
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration",
                                FieldName = "Header.diffAccount",
                                FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription =  new ReferenceValueDescription {Label="Avrundningskonto (med tecken)", One2Many = true, Predicate = new PredicateCollection(new Relation[] { new Relation("Header.diffAccount", "Id") }),ToolTip="Om ett konto anges här kommer det överskjutande eller underskjutande värdet att överförs till här angivet konto.", Uri="LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister", Nullable = true}
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration",
                                FieldName = "Header.IntervalSubTypeIdBorder",
                                FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription =  new ReferenceValueDescription {Label="Schemintervall för avstämingspunkt", One2Many = true, Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdBorder", "Id") }),ToolTip="Anger schemaintervall för avstämningspunkt", Uri="LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", Nullable = true}
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration",
                                FieldName = "Header.calcOrder",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription =  new Int32ValueDescription{Label = "Beräkningsordning", Default = 0, ToolTip="Anger i vilken ordning som de olika reglerna skall behandlas, lägre värde behandlas före högre värde.", Max=100000, Min=0}
                             }
                        }
                   }
                },
                DetailedChildEditors = new List<ReferenceValueDescription>{},
                ActionList = new List<ActionDescription>{
                    new ActionDescription(){Label="Spara"
                        , ActOnPreloaded = true 
                        , Group = ActionDescription.ActionGroup.save 
                    }
                }
            }.CreateItemDescription();
        }
    }
}
