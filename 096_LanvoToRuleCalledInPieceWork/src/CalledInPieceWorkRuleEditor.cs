/*
 * Describes the editor for the rule's configuration item. It has a default-value factory for a new
 * configuration, and a field group with the hidden identity, the header description and the
 * reason-account list. It also has a detailed child editor for that list and one save action. The
 * reason-account editor is passed in and reused twice: as the list field's child editor and, by
 * its URI, as the detailed child editor. Create returns the item description that the editor
 * definition produces.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.CalledIn.PieceWork
{
    public class CalledInPieceWorkRuleEditor
    {
        /// <summary>
        /// Every configuration item gets the same fixed display name, whatever its content.
        /// </summary>
        static ToItemName toItemName = (r) => { return new TSString("Inställelse"); };


        /// <summary>
        /// For a null input, builds a fresh configuration with dummyId 1 and a header with no id
        /// and a placeholder description. ReasonAccounts is left null, which GetChildValues turns
        /// into an empty list.
        /// </summary>
        static NewDefaultValues newDefaultValues = (r) =>
        {
            if (r == null)
            {
                CalledInPieceWorkRuleConfiguration cp = new CalledInPieceWorkRuleConfiguration
                {
                    dummyId = 1,
                    Header = new CalledInPieceWorkRuleConfigurationHeader
                    {
                        dummyId = null,
                        Description = "<Beskrivning>"
                    },
                };

                return cp;
            }
            else
            {
                throw new NotImplementedException();
            }
        }; // (r)

        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor reasonAccountEditor)
        {

            // This call and the one in the reason-account editor pass the same three types, so
            // either Create alone covers the nested header and pair types.
            RegistrateExtraTypes.Registrate(new Type[] { 
                typeof(CalledInPieceWorkRuleConfiguration),
                typeof(CalledInPieceWorkRuleConfigurationHeader),
                typeof(CalledInPieceWorkRuleRegistrationReason)
            });


            // Each ResourceTypeName string must equal the full name of
            // CalledInPieceWorkRuleConfiguration, and each FieldName must equal a field name on
            // it, with Header.Description as a dotted path into the header. Renaming the class,
            // namespace or fields means updating these strings.
            SimpleClientEditor editor = new SimpleClientEditor
            {
                Menu = "Inställelse per gång",
                ComponentUri = uriEditor,
                Caption = "Regel för inställelse (ersättning per gång)",
                CaptionTextId = "Text_Editor_CalledInPieceWorkRuleConfiguration_Caption",

                DescriptionName = new StringValueDescription(),
                ItemName = toItemName,
                NewDefaultValues = newDefaultValues,

                ResourceTypeName = "LanvoTo.Rule.CalledIn.PieceWork.CalledInPieceWorkRuleConfiguration",

                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        GroupName = "Inställningar inställelse",
                        GroupNameTextId = "Text_Editor_CalledInPieceWorkRuleConfiguration_GroupName",
                        ToolTip = "",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // dummyId is the item's hidden identity; new configurations get 1
                                // from the default factory.
                                ResourceTypeName = "LanvoTo.Rule.CalledIn.PieceWork.CalledInPieceWorkRuleConfiguration",
                                FieldName = "dummyId",
                                TSValueTypeName= "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription { Hidden = true, 
                                    IsIdentity = true }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.CalledIn.PieceWork.CalledInPieceWorkRuleConfiguration",
                                FieldName = "Header.Description",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                {
                                    Label = "Beskrivning",
                                    MaxLen = 1024,
                                    MinLen = 0,
                                    Nullable = true,
                                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                    LabelTextId = "Text_Editor_CalledInPieceWorkRuleConfiguration_Header_Description",
                                    ToolTipTextId = "Text_Editor_CalledInPieceWorkRuleConfiguration_Header_Description_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.CalledIn.PieceWork.CalledInPieceWorkRuleConfiguration",
                                FieldName = "ReasonAccounts",
                                TSValueTypeName= "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "ReasonAccounts",
                                GetChildValues = (r) => {
                                    // Copies the pairs into a list of objects for the child
                                    // editor. A null array yields an empty list, so a new
                                    // configuration shows zero pairs. The cast assumes r is a
                                    // CalledInPieceWorkRuleConfiguration and throws otherwise.
                                    List<Object> rL = new List<Object>();

                                    if (((CalledInPieceWorkRuleConfiguration)r).ReasonAccounts != null)
                                    {
                                        foreach (var v in ((CalledInPieceWorkRuleConfiguration)r).ReasonAccounts )
                                        {
                                            rL.Add( v );
                                        }
                                    }
                                    return rL;
                                },
                                ChildEditor = reasonAccountEditor,
                                ValueDescription = new ReferenceValueDescription { 
                                    Hidden = true,
                                    Predicate = new PredicateCollection()
                                }
                             }
                        }
                    }
                },
                DetailedChildEditors = new List<ReferenceValueDescription>
                {
                    new ReferenceValueDescription
                    {
                        // Links to the child editor by its URI, using the same ReasonAccounts key
                        // list as the field above, as one configuration to many pairs. The two key
                        // names must agree.
                        Uri = reasonAccountEditor.ComponentUri,
                        KeyValueList = "ReasonAccounts",
                        One2Many = true,  
                        Predicate = new PredicateCollection()
                    }
                },
                ActionList = new List<ActionDescription> {
                   new ActionDescription {
                       // The only action saves the configuration as a user update; adding and
                       // removing pairs come from the child editor's actions.
                       Label = "Spara",
                       LabelTextId = "Text_Editor_CalledInPieceWorkRuleConfiguration_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.UserUpdate
                    },
                } // List<ActionDescription>
            };

            return editor.CreateItemDescription();
        }
    }
}
