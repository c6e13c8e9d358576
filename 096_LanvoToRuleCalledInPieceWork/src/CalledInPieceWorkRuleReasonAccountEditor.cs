/*
 * Describes the editor for one reason-account pair inside the rule configuration. It has a
 * default-value factory that clears an existing pair, and a field group with two required
 * references: one to a registration reason and one to an account. It offers new, save and delete
 * actions. The control builds it once in setup and nests it in the configuration editor as the
 * child for ReasonAccounts.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;

namespace LanvoTo.Rule.CalledIn.PieceWork
{
    public class CalledInPieceWorkRuleReasonAccountEditor
    {
        /// <summary>
        /// Each pair gets the same fixed display name as the configuration item, whatever its ids.
        /// </summary>
        static ToItemName toItemName = (r) => { return new TSString("Inställelse"); };


        static NewDefaultValues newDefaultValues = (r) =>
        {

            // Reuses the object it is given rather than creating one: both ids are set to null on
            // it and that same object is returned, so a new pair starts with no reason and no
            // account.
            CalledInPieceWorkRuleRegistrationReason rr = r as CalledInPieceWorkRuleRegistrationReason;
            rr.reasonId = null;
            rr.accountId = null;
            return rr;
        }; // (r)

        public SimpleClientEditor Create(string uriEditor)
        {

            // Registers the same three types as the configuration editor. The types are therefore
            // registered as soon as the control builds this editor in setup, before the
            // configuration editor's Create runs.
            RegistrateExtraTypes.Registrate(new Type[] { 
                typeof(CalledInPieceWorkRuleConfiguration),
                typeof(CalledInPieceWorkRuleConfigurationHeader),
                typeof(CalledInPieceWorkRuleRegistrationReason)
            });

            SimpleClientEditor editor = new SimpleClientEditor
            {
                ComponentUri = uriEditor,

                Caption = "Inställelse",
                CaptionTextId = "Text_Editor_CalledInPieceWorkRuleRegistrationReason_Caption",

                DescriptionName = new StringValueDescription(),
                ItemName = toItemName,
                NewDefaultValues = newDefaultValues,

                ResourceTypeName = "LanvoTo.Rule.CalledIn.PieceWork.CalledInPieceWorkRuleRegistrationReason",


                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // Both fields are required references whose predicate relates the pair's
                        // field to the target list's Id. The reason field is the pair's identity.
                        // The account field also names the account reference map, the same map the
                        // rule uses when it remaps accountId.
                        GroupName = "Koppling från Inställelse orsakskoder till konto",
                        GroupNameTextId = "Text_Editor_CalledInPieceWorkRuleRegistrationReason_GroupName",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // ResourceTypeName and FieldName strings must match
                                // CalledInPieceWorkRuleRegistrationReason and its fields exactly,
                                // so renames need the same edit here.
                                ResourceTypeName = "LanvoTo.Rule.CalledIn.PieceWork.CalledInPieceWorkRuleRegistrationReason",
                                FieldName = "reasonId",
                                TSValueTypeName= "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Label = "Orsakskod",
                                    IsIdentity = true,
                                    Nullable = false,
                                    Predicate = new PredicateCollection(new Relation("reasonId", "Id")),
                                    ToolTip = "Orsakskod",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/RegistrationReasonList",
                                    LabelTextId = "Text_Editor_CalledInPieceWorkRuleRegistrationReason_ReasonId",
                                    ToolTipTextId = "Text_Editor_CalledInPieceWorkRuleRegistrationReason_ReasonId_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Rule.CalledIn.PieceWork.CalledInPieceWorkRuleRegistrationReason",
                                FieldName = "accountId",
                                FieldName_ReferenceMap = ReferenceMapCollection.AccountMap, 
                                TSValueTypeName= "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Label = "Konto",
                                    Nullable = false,
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation("accountId", "Id")),
                                    ToolTip = "Konto",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/UnitAccountRegister",
                                    LabelTextId = "Text_Editor_CalledInPieceWorkRuleRegistrationReason_AccountId",
                                    ToolTipTextId = "Text_Editor_CalledInPieceWorkRuleRegistrationReason_AccountId_ToolTip"
                                }
                            },
                        }
                    }
                },
                
                ActionList = new List<ActionDescription> {
                   new ActionDescription {
                        // Unlike the configuration editor, this one offers new and delete besides
                        // save, which is how pairs are added to and removed from the list.
                        Label = "Ny koppling",
                       LabelTextId = "Text_Editor_CalledInPieceWorkRuleRegistrationReason_New",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.UserNew
                    },
                   new ActionDescription {
                        Label = "Spara",
                       LabelTextId = "Text_Editor_CalledInPieceWorkRuleRegistrationReason_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.UserUpdate
                    },
                   new ActionDescription {
                        Label = "Ta bort",
                       LabelTextId = "Text_Editor_CalledInPieceWorkRuleRegistrationReason_Delete",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.UserDelete
                    },
                } // List<ActionDescription>
            };

            // The returned item description is what the control stores and later nests in the
            // configuration editor.
            return editor.CreateItemDescription();
        }
    }
}
