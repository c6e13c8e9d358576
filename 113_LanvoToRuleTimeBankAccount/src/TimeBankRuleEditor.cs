/*
 * Builds the editor description used to edit a time-bank account rule configuration. Create first
 * registers the configuration types with RegistrateExtraTypes. It then describes a root editor
 * over TimeBankRuleConfiguration with one field group: a hidden identity, the header fields, and
 * two hidden list fields whose rows are edited by the term and unit-term child editors passed in.
 * The same two child editors are also listed as detailed child editors bound to the terms and
 * unitTerms lists, next to a single save action. Callers receive the result of
 * CreateItemDescription on the filled-in editor.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.TimeBank.Account
{
    public class TimeBankRuleEditor
    {
        /// <summary>
        /// termEditor and unitTermEditor are set as ChildEditor values even when null. The detailed
        /// child editor list, however, is filled only when both are non-null and is an empty list
        /// otherwise.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor termEditor, SimpleClientEditor unitTermEditor)
        {
            // Registers the root type, its header and both term types, which are all the classes
            // in the configuration tree that the rule constructor deserializes.
            RegistrateExtraTypes.Registrate(typeof(TimeBankRuleConfiguration));
            RegistrateExtraTypes.Registrate(typeof(TimeBankRuleConfigurationHeader));
            RegistrateExtraTypes.Registrate(typeof(TimeBankRuleTerm));
            RegistrateExtraTypes.Registrate(typeof(TimeBankRuleUnitTerm));

            // Each of the six field descriptions names the root type as ResourceTypeName and
            // reaches nested members by a dotted FieldName such as Header.Description. itemEditor
            // receives the return value of CreateItemDescription called on the initialized editor.
            SimpleClientEditor itemEditor = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,

                Caption = "Tidbanksregel konto",
                CaptionTextId = "Text_Editor_TimeBankRuleConfiguration_Caption",

                DescriptionName = new StringValueDescription(),

                ItemName = new ToItemName(item =>
                    {
                        #region F12 ItemName ComponentType Editor Resource TimeBankRuleConfiguration
                        #endregion
                        // The item name is the same fixed caption for every item; the item
                        // argument is not read.
                        return new TSString("Tidbanksregel konto");
                    }),

                NewDefaultValues = new NewDefaultValues(item =>
                    {
                        // For a null item, builds a new configuration with a placeholder
                        // description, no result account and empty term arrays. calcOrder keeps
                        // the int default 0, which matches the Default of the calcOrder field
                        // below, and dummyId 1 fills the hidden identity field. The empty arrays
                        // let the rule constructor, which iterates terms without a null check,
                        // handle a freshly created configuration.
                        if (ReferenceEquals(item, null))
                        {
                            #region F12 DefaultValues Resource TimeBankRuleConfiguration property
                            #endregion
                            // Skapa ett nytt exempel!
                            return new TimeBankRuleConfiguration
                            {
                                dummyId = 1,
                                Header = new TimeBankRuleConfigurationHeader
                                {
                                    Description = "<Beskrivning>",
                                    resultAccountId = null,
                                },
                                terms = new TimeBankRuleTerm[] {
                                },
                                unitTerms = new TimeBankRuleUnitTerm[] {
                                }
                            };
                        }
                        throw new NotImplementedException();
                    }),

                ResourceTypeName = "LanvoTo.Rule.TimeBank.Account.TimeBankRuleConfiguration",

                #region F12 FieldGroups Resource TimeBankRuleConfiguration
                #endregion
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    #region F12 FieldGroup Resource TimeBankRuleConfiguration
                    #endregion
                    #region Grupp för kontrakts typer
                    new SimpleClientEditorFieldGroup
                    {
                        // All fields sit in this one expanded group. The result account field is a
                        // one-to-many reference with a Relation between Header.resultAccountId and
                        // Id. It is tagged with ReferenceMapCollection.AccountMap, the same map
                        // the rule constructor uses to convert Header.resultAccountId and each
                        // term account id to local values. calcOrder is limited to 0 through
                        // 100000 with default 0. The description allows 0 to 1024 characters and
                        // may be null.
                        GroupName = "Inställningar",
                        GroupNameTextId = "Text_Editor_TimeBankRuleConfiguration_GroupName",
                        ToolTipTextId = "Text_Editor_TimeBankRuleConfiguration_GroupName_ToolTip",
                        ToolTip = "Kontraktstyper",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            #region F12 FieldDescription Resource TimeBankRuleConfiguration
                            #endregion
                            #region Description
                            new SimpleClientEditorFieldDescription
                            {
                                // dummyId is hidden and marked as the identity of the
                                // configuration item, so it is not shown for editing.
                                ResourceTypeName = "LanvoTo.Rule.TimeBank.Account.TimeBankRuleConfiguration",
                                FieldName = "dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription
                                {
                                    Hidden = true, IsIdentity = true,
                                },
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.TimeBank.Account.TimeBankRuleConfiguration",
                                FieldName = "Header.Description",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                {
                                    Label = "Beskrivning", MaxLen  = 1024, MinLen = 0, Nullable = true,
                                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                    LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Header_Description",
                                    ToolTipTextId = "Text_Editor_TimeBankRuleConfiguration_Header_Description_ToolTip",
                                },
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.TimeBank.Account.TimeBankRuleConfiguration",
                                FieldName = "Header.resultAccountId",
                                FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Label = "Resultat konto", One2Many = true,
                                    ToolTip = "Anger vilket konto som används för resultatet.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
                                    LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Header_ResultAccountId",
                                    ToolTipTextId = "Text_Editor_TimeBankRuleConfiguration_Header_ResultAccountId_ToolTip",
                                    Predicate= new PredicateCollection(
                                        new Relation("Header.resultAccountId", "Id")
                                    ),
                                },
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.TimeBank.Account.TimeBankRuleConfiguration",
                                FieldName = "Header.calcOrder",
                                TSValueTypeName= "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription
                                {
                                    Label = "Beräkningsordning", Default = new TSInt32(0),
                                    ToolTip = "Anger i vilken ordning som de olika reglerna skall behandlas, lägre värde behandlas före högre värde.",
                                    Max = new TSInt32(100000), Min = new TSInt32(0), 
                                    LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Header_CalcOrder",
                                    ToolTipTextId = "Text_Editor_TimeBankRuleConfiguration_Header_CalcOrder_ToolTip",
                                },
                            },
                            #endregion
                            #region Nivå fält 1! (lista)
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.TimeBank.Account.TimeBankRuleConfiguration",
                                FieldName = "terms",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "terms",
                                GetChildValues = new GetChildValues(item =>
                                {
                                    // Exposes the terms array as a flat list of child items for
                                    // the term child editor. The list field itself is hidden, and
                                    // its KeyValueList matches the terms entry among the detailed
                                    // child editors.
                                    List<object> values = new List<object>();
                                    // A null terms array yields an empty list instead of throwing.
                                    if (!ReferenceEquals(((TimeBankRuleConfiguration)item).terms, null))
                                    {
                                        foreach (TimeBankRuleTerm child in ((TimeBankRuleConfiguration)item).terms)
                                        {
                                            values.Add(child);
                                        }
                                    }
                                    // The list holds references to the same TimeBankRuleTerm
                                    // objects as the array, not copies, because the term type is a
                                    // class.
                                    return values;
                                }),
                                ChildEditor = termEditor,
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection
                                    {
                                    },
                                },
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.TimeBank.Account.TimeBankRuleConfiguration",
                                FieldName = "unitTerms",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "unitTerms",
                                GetChildValues = new GetChildValues(item =>
                                {
                                    // Uses the same pattern as the terms field, feeding the
                                    // unit-term child editor through the unitTerms key.
                                    List<object> values = new List<object>();
                                    // A null unitTerms array also yields an empty list, which
                                    // matches the rule constructor treating a missing unitTerms
                                    // array as empty.
                                    if (!ReferenceEquals(((TimeBankRuleConfiguration)item).unitTerms, null))
                                    {
                                        foreach (TimeBankRuleUnitTerm child in ((TimeBankRuleConfiguration)item).unitTerms)
                                        {
                                            values.Add(child);
                                        }
                                    }
                                    // As with terms, the list holds references to the existing
                                    // TimeBankRuleUnitTerm objects.
                                    return values;
                                }),
                                ChildEditor = unitTermEditor,
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection
                                    {
                                    },
                                },
                            },
                            #endregion
                        }
                    },
                    #endregion
                },
                DetailedChildEditors =
                    termEditor != null && unitTermEditor != null ? new List<ReferenceValueDescription>
                    {
                        new ReferenceValueDescription { Uri = termEditor.ComponentUri, KeyValueList = "terms",
                            One2Many = true,
                            Predicate = new PredicateCollection
                            {
                            },
                        },
                        new ReferenceValueDescription { Uri = unitTermEditor.ComponentUri, KeyValueList = "unitTerms",
                            One2Many = true,
                            Predicate = new PredicateCollection
                            {
                            },
                        }
                    } : new List<ReferenceValueDescription>(),
                 ActionList = new List<ActionDescription>
                {
                    #region F12 Action Resource TimeBankRuleConfiguration
                    #endregion
                    new ActionDescription{ Label = "Spara", LabelTextId = "Text_Editor_TimeBankRuleConfiguration_Save",
                        ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Super},
                },
            }.CreateItemDescription();

            #region F12 LocalizationTable Resource TimeBankRuleConfiguration
            #endregion
            // The returned description carries a single save action, flagged ActOnPreloaded and
            // placed in the Super action group.
            return itemEditor;
        }
    }
}
