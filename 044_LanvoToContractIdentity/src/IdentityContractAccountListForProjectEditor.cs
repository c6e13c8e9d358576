/*
 * Builds the client editor description for the project account list, whose rows are ProjectAccount
 * objects. It follows the same pattern as the cost-centre account editor. Create registers the
 * configuration and row types and defines one field group with a hidden identity field and an
 * account reference. It adds save, new-item and delete actions and returns the description
 * produced by CreateItemDescription. The static delegates give every row a fixed name and reset
 * new rows.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using System.Text.RegularExpressions;

namespace LanvoTo.Contract.Identity 
{
    class IdentityContractAccountListForProjectEditor
    {


        /// <summary>
        /// Fixed display name shared by all rows, independent of the row passed in.
        /// </summary>
        static ToItemName toItemName = (r) => new TSString("Projektkonton (kontona sparas med intervallinformation)");

        /// <summary>
        /// Sets dummyId to 0 and accountId to null on the given object and returns that same
        /// instance. The argument must be a ProjectAccount, because the cast result is dereferenced
        /// directly.
        /// </summary>
        static NewDefaultValues newDefaultValues = delegate(object r)
        {
            ProjectAccount a = r as ProjectAccount;
            a.dummyId = 0;
            a.accountId = null;
            return a;
        };
        public SimpleClientEditor Create(string uriEditor)
        {
            RegistrateExtraTypes.Registrate(typeof(IdentityContractConfiguration));
            RegistrateExtraTypes.Registrate(typeof(ProjectAccount));

            SimpleClientEditor editor = new SimpleClientEditor
            {
                ComponentUri = uriEditor,
                Caption = "Projektkonton (kontona sparas med intervallinformation)",
                DescriptionName = new StringValueDescription(),
                ItemName = toItemName,
                NewDefaultValues = newDefaultValues,

                ResourceTypeName = "LanvoTo.Contract.Identity.ProjectAccount",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        GroupName = "Ange konton som skall sparas för användning med projekt",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        { 
                            new SimpleClientEditorFieldDescription
                            {
                                // Hidden identity field. The visible accountId field after it is a
                                // one-to-many reference into the account register, relating
                                // accountId to the register's Id.
                                ResourceTypeName = "LanvoTo.Contract.Identity.ProjectAccount", 
                                FieldName = "dummyId",
                                TSValueTypeName = "M3.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription{Hidden = true, IsIdentity=true}
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Contract.Identity.ProjectAccount", 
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

            // IdentityContractControl stores this description and uses it for a
            // SimpleClientInterface and inside the main configuration editor.
            SimpleClientEditor fieldDescriptions = editor.CreateItemDescription();

            return fieldDescriptions;
        }
    }
}
