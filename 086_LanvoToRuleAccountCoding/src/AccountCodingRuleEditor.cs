using System;
using System.Collections.Generic;
using System.Xml;

using PRITANEX.Shared.Items;

using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.AccountCoding
{
    /// <summary>
    /// Builds the client editor description for an account re-coding rule: header fields, the child
    /// term list and a save action.
    /// </summary>
    public class AccountCodingRuleEditor
    {
        static AccountCodingRuleEditor()
        {
            // The static constructor registers the display names for every AccountCodingOperation
            // value once per type load. It must run before Create reads LocalizedEnum.GetNames for
            // the operation field, which holds because Create is an instance method of this class.
            // A new enum member needs an entry here, or it gets no display name.
            LocalizedEnum.RegisterType<AccountCodingOperation>(new Dictionary<AccountCodingOperation, string>()
                {   {AccountCodingOperation.Decrease, "Minska"}
                ,   {AccountCodingOperation.Increase, "Öka"}
                ,   {AccountCodingOperation.DecreaseIfGreaterThanValue, "Minska om resultatkontots initiala värde är större än startvärdet"}
                ,   {AccountCodingOperation.DecreaseIfLessThanValue, "Minska om resultatkontots initiala värde är mindre än startvärdet"}
                ,   {AccountCodingOperation.IncreaseIfGreaterThanValue, "Öka om resultatkontots initiala värde är större än startvärdet"}
                ,   {AccountCodingOperation.IncreaseIfLessThanValue, "Öka om resultatkontots initiala värde är mindre än startvärdet"}});
        }

        /// <summary>
        /// uriEditor becomes this editor's ComponentUri. termEditor is used both as the inline
        /// child editor for terms and, through its ComponentUri, as the detailed child editor, so
        /// it must not be null.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor termEditor)
        {
            // The configuration, header and term types are registered before the editor is built,
            // so the serializer can handle them when the description is created and when items are
            // loaded. Registration runs on every Create call, so it must tolerate being repeated.
            RegistrateExtraTypes.Registrate(typeof(AccountCodingRuleConfiguration));
            RegistrateExtraTypes.Registrate(typeof(AccountCodingRuleConfigurationHeader));
            RegistrateExtraTypes.Registrate(typeof(AccountCodingRuleTerm));

            // CreateItemDescription turns this editor definition into the description that is
            // returned. Everything set in the initializer is captured at that point.
            return new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Omkonteringsregel",
                CaptionTextId = "Text_Editor_AccountCodingRuleConfiguration_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = new ToItemName((object r) => { return new TSString("Omkonteringsregel"); }),
                NewDefaultValues = new NewDefaultValues((object r) =>
                {
                    // A null argument means a brand-new rule is being created, and the returned
                    // object is the full initial state shown in the editor.
                    if (r == null)
                    {
                        // The defaults match the field limits below. Both border values are zero,
                        // inside the allowed -100 to 100 hours. The order is 0, the allowed
                        // minimum. The terms array is empty, not null.
                        return new AccountCodingRuleConfiguration()
                        {
                            dummyId = 1,
                            Header = new AccountCodingRuleConfigurationHeader()
                            {
                                Description = "Omkonteringsregel",
                                resultAccountId = null,
                                ruleActivatingRegistrationReasonCode = null,
                                borderValueXMLCoded = XmlConvert.ToString(TimeSpan.Zero),
                                operation = AccountCodingOperation.Decrease,
                                accountCodingOrder = 0,
                                addResultAccountIfNotZero = true,
                                startBorderValueXMLCoded = XmlConvert.ToString(TimeSpan.Zero)
                            },
                            terms = new AccountCodingRuleTerm[] { }
                        };
                    }
                    else
                    {
                        // Only a fresh item (null input) gets defaults; any existing item passed
                        // here throws, so callers must not ask for defaults from a template.
                        throw new NotImplementedException();
                    }
                }),
                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // All header fields and the term list sit in one group that is expanded by
                        // default.
                        GroupName = "Omkonterings konfigurering",
                        GroupNameTextId = "Text_Editor_AccountCodingRuleConfiguration_GroupName",
                        ToolTipTextId = "Text_Editor_AccountCodingRuleConfiguration_GroupName_ToolTip",
                        ToolTip = "",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // dummyId is hidden and marked as the identity, so each
                                // configuration needs an identity value; new items get 1.
                                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                                FieldName = "dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription()
                                {
                                    Hidden = true,
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                                FieldName = "Header.Description",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription()
                                {
                                    Label = "Beskrivning",
                                    MaxLen = 1024,
                                    MinLen = 0,
                                    Nullable = true,
                                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                    LabelTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_Description",
                                    ToolTipTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_Description_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                                FieldName = "Header.resultAccountId",
                                FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Resultat konto",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation("Header.resultAccountId", "Id")),
                                    ToolTip = "Anger vilket konto som används för resultatet.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
                                    LabelTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_ResultAccountId",
                                    ToolTipTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_ResultAccountId_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                                FieldName = "Header.addResultAccountIfNotZero",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription()
                                {
                                    Label = "Lägg till resultatkontot om skiljt från 0",
                                    ToolTip = "",
                                    Default = new TSBool(false),
                                    LabelTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_AddResultAccountIfNotZero",
                                    ToolTipTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_AddResultAccountIfNotZero_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                                FieldName = "Header.ruleActivatingRegistrationReasonCode",
                                FieldName_ReferenceMap = ReferenceMapCollection.RegistrationReasonMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Label = "Orsakskod som aktiverar regeln",
                                    One2Many = true,
                                    Nullable = true,
                                    Predicate = new PredicateCollection(new Relation("Header.ruleActivatingRegistrationReasonCode", "Id")),
                                    ToolTip = "Anger vilken orsakskod som måste förekomma för att den här regeln skall aktiveras.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/RegistrationReasonList",
                                    LabelTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_RuleActivatingRegistrationReasonCode",
                                    ToolTipTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_RuleActivatingRegistrationReasonCode_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                                FieldName = "Header.operation",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSEnum",
                                ValueDescription = new EnumValueDescription()
                                {
                                    Label = "Ange operation",
                                    ToolTip = "Används för att tala om ifall resultat kontot skall minskas eller ökas.",
                                    Values = new List<string>(LocalizedEnum.GetNames(typeof(AccountCodingOperation))),
                                    ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(AccountCodingOperation))),
                                    ValueTextDomain = AccountCodingRuleEnumsTxt.ResourceManager.BaseName,
                                    LabelTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_Operation",
                                    ToolTipTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_Operation_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                                FieldName = "Header.startBorderValueXMLCoded",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan",
                                ValueDescription = new TimeSpanValueDescription()
                                {
                                    Label = "Gränsvärde för resultatkontots startvärde",
                                    Min = new TSTimeSpan(TimeSpan.FromHours(-100)),
                                    Max = new TSTimeSpan(TimeSpan.FromHours(100)),
                                    ToolTip = "Resultatkontots värde justeras om dess startvärde har\r\nrätt förhållande till angivet värde, enligt vad som angetts\r\nav parametern 'Ange operation'.",
                                    LabelTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_StartBorderValueXMLCoded",
                                    ToolTipTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_StartBorderValueXMLCoded_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                                FieldName = "Header.borderValueXMLCoded",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan",
                                ValueDescription = new TimeSpanValueDescription()
                                {
                                    Label = "Gränsvärde för omkontering",
                                    Min = new TSTimeSpan(TimeSpan.FromHours(-100)),
                                    Max = new TSTimeSpan(TimeSpan.FromHours(100)),
                                    ToolTip = "Resultatkontots värde justeras mot gränsvärdet. \r\nOm resultatkontotsvärde skall ökas måste ursprungsvärdet \r\nvara mindre än gränsvärdet för att omkontering skall ske.\r\nOm resultatkontotsvärde skall minskas måste ursprungsvärdet\r\nvara större än gränsvärdet för att omkontering skall ske.",
                                    LabelTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_BorderValueXMLCoded",
                                    ToolTipTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_BorderValueXMLCoded_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                                FieldName = "Header.accountCodingOrder",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription()
                                {
                                    Label = "Beräkningsordning",
                                    Default = new TSInt32(0),
                                    ToolTip = "Anger i vilken ordning som de olika omkonteringsreglerna skall behandlas, lägre värde behandlas före högre värde.",
                                    Max = new TSInt32(100000),
                                    Min = new TSInt32(0),
                                    LabelTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_AccountCodingOrder",
                                    ToolTipTextId = "Text_Editor_AccountCodingRuleConfiguration_Header_AccountCodingOrder_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = typeof(AccountCodingRuleConfiguration).FullName,
                                FieldName = "terms",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "terms",
                                GetChildValues = new GetChildValues((object r) =>
                                {
                                    // Children are copied into a new List<object> because
                                    // GetChildValues must return object items, not the typed term
                                    // array.
                                    List<object> children = new List<object>();
                                    // A rule with a null terms array yields an empty child list
                                    // rather than failing, so items stored without terms still
                                    // open.
                                    if (((AccountCodingRuleConfiguration)r).terms != null)
                                    {
                                        // The order of the terms array is kept, so the child
                                        // editor shows terms in stored order.
                                        foreach (AccountCodingRuleTerm term in ((AccountCodingRuleConfiguration)r).terms)
                                        {
                                            children.Add(term);
                                        }
                                    }
                                    // The list is never null; an empty rule returns zero children.
                                    return children;
                                }),
                                ChildEditor = termEditor,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection()
                                }
                            }
                        }
                    }
                },

                DetailedChildEditors = new List<ReferenceValueDescription>()
                {
                    new ReferenceValueDescription()
                    {
                        // The detailed child editor and the terms field both use the key list
                        // "terms", so the two must keep the same name.
                        Uri = termEditor.ComponentUri,
                        KeyValueList = "terms",
                        One2Many = true,
                        Predicate = new PredicateCollection()
                    }
                },
                ActionList = new List<ActionDescription>()
                {
                    new ActionDescription()
                    {
                        // ActOnPreloaded lets the save run on the item already loaded into the
                        // editor.
                        Label = "Spara",
                        LabelTextId = "Text_Editor_AccountCodingRuleConfiguration_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Ok
                    }
                }
            }.CreateItemDescription();
        }
    }
}
