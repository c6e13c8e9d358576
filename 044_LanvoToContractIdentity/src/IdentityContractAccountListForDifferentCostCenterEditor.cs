/*
 * Builds the client editor description for the list of accounts booked on a different cost centre,
 * with one DifferentCostCenterAccount per row. Create registers the configuration and row types
 * and assembles a SimpleClientEditor. The editor has one field group with a hidden identity field
 * and an account reference, plus save, new-item and delete actions. Create returns the description
 * produced from that editor. The two static delegates give the editor its row name and the
 * defaults for a fresh row.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using System.Text.RegularExpressions;

namespace LanvoTo.Contract.Identity 
{
    class IdentityContractAccountlistForDifferentCostCenterEditor
    {


        /// <summary>
        /// Every row gets the same fixed display name, and the argument is ignored.
        /// </summary>
        static ToItemName toItemName = (r) => new TSString("Konton som bokas på avvikande kostnadsställe.");

        /// <summary>
        /// Resets a new row in place and returns the same object: dummyId becomes 0 and accountId
        /// null, so no account is chosen yet. The argument must be a DifferentCostCenterAccount,
        /// since the cast result is used directly.
        /// </summary>
        static NewDefaultValues newDefaultValues = delegate(object r)
        {
            DifferentCostCenterAccount ccta = r as DifferentCostCenterAccount;
            ccta.dummyId = 0;
            ccta.accountId = null;
            return ccta;
        };
        public SimpleClientEditor Create(string uriEditor)
        {
            // Registers the configuration and row types before the description refers to the row
            // type by its full name in ResourceTypeName.
            RegistrateExtraTypes.Registrate(typeof(IdentityContractConfiguration));
            RegistrateExtraTypes.Registrate(typeof(DifferentCostCenterAccount));

            SimpleClientEditor editor = new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Konton som bokas på avvikande kostnadsställe",
                DescriptionName = new StringValueDescription(),
                ItemName = toItemName,
                NewDefaultValues = newDefaultValues,

                ResourceTypeName = "LanvoTo.Contract.Identity.DifferentCostCenterAccount",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        GroupName = "Konton som bokas på avvikande kostnadsställe",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        { 
                            new SimpleClientEditorFieldDescription
                            {
                                // dummyId is hidden and marked as identity, so only the account
                                // column is shown. The accountId field after it is a one-to-many
                                // reference into the account register through AccountMap, relating
                                // accountId to Id.
                                ResourceTypeName = "LanvoTo.Contract.Identity.DifferentCostCenterAccount", 
                                FieldName = "dummyId",
                                TSValueTypeName = "M3.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription{Hidden = true, IsIdentity=true}
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Contract.Identity.DifferentCostCenterAccount", 
                                FieldName = "accountId", 
                                FieldName_ReferenceMap = ReferenceMapCollection.AccountMap, 
                                TSValueTypeName = "M3.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription { Label = "Konto", One2Many = true, Predicate = new PredicateCollection(new Relation("accountId", "Id")), ToolTip = "Konto", Uri = "LanvoTo.zalnebex.se/RubberBand/AccountRegister" }
                            }
                        }
                    }
                },
                ActionList = new List<ActionDescription> 
                { 
                    new ActionDescription{Label = "Spara", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.ActionCloseForm},
                    new ActionDescription{Label = "Ny term", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.ActionNewItem},
                    new ActionDescription{Label = "Ta bort", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Delete}
                }
            };

            // Callers receive this generated description rather than the editor built above.
            // IdentityContractControl passes it to a SimpleClientInterface and to the main
            // configuration editor.
            SimpleClientEditor fieldDescriptions = editor.CreateItemDescription();

            return fieldDescriptions;
        }
    }
}
