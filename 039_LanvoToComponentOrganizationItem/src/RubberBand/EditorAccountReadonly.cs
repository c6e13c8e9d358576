/*
 * Builds the description of a read-only account editor whose rows come from an account domain
 * fetched through a generic service Get call. Create wires two service gets to the same call and
 * parameter array. One carries an Id argument field and filters the fetched domain through
 * IteratorPredicate. The other takes no argument and flattens every group through IteratorBoth.
 * Both iterators cast the fetched result to AccountDomain and walk Groups then Items, so their
 * output order follows the domain's own order. The action list, child editors and detailed child
 * editors are all left empty.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.License;
using PRITANEX.Logger;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Items;
using LanvoTo.Component;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Stateless holder, with static members only, of the editor factory and the two iterators it
    /// plugs into the service gets.
    /// </summary>
    public class EditorAccountReadonly
    {

        /// <summary>
        /// Lazily yields each item of the fetched domain whose internal id equals that of the
        /// account passed as predicate, so nothing runs until the caller enumerates. It scans every
        /// group and item with no early exit, so matches in several groups all come back; e.g. one
        /// account listed in two groups yields two items. An empty domain or no match yields an
        /// empty sequence.
        /// </summary>
        public static IEnumerable<object> IteratorPredicate(object resourcePredicate, object result)
        {
            // The predicate arrives as object and is read as an Account; only its Id is used.
            var acc = resourcePredicate as Account;
            // result is the service return value and is cast directly, so a value of another type
            // throws InvalidCastException at the first MoveNext rather than at the call.
            foreach (var group in ((AccountDomain)result).Groups)
            {
                foreach (var item in group.Items)
                {
                    // Both sides go through ToInternalId before ==, so equality is decided on the
                    // converted values rather than on the ident objects; the account side is
                    // converted again for every item.
                    if (item.Id.ToInternalId() == acc.Id.ToInternalId())
                        yield return item;
                }
            }
        }

        /// <summary>
        /// Flattens the fetched domain into one lazy sequence of every item, group by group; e.g.
        /// groups holding 2 and 3 items yield 5 items, first group first.
        /// </summary>
        public static IEnumerable<object> IteratorBoth(object result)
        {
            foreach (var group in ((AccountDomain)result).Groups)
            {
                foreach (var item in group.Items)
                {
                    yield return item;
                }
            }
        }


        /// <summary>
        /// accountDomain is captured by both Parameters lambdas and sent as the second service
        /// argument on each fetch, so it is fixed for each created description.
        /// </summary>
        public static SimpleClientEditor Create(string componentUri, string accountDomain)
        {
            // ItemName joins group and name with " - ", e.g. group Sales and name Travel give
            // "Sales - Travel"; it casts to Account, so rows must be Accounts.
            var simpleEditor = new SimpleClientEditor
            {
                ComponentUri = componentUri,
                Caption = "Konto",
                CaptionTextId = "Text_Editor_AccountReadonly_Caption",
                ToolTipTextId = "Text_Editor_AccountReadonly_Caption_ToolTip",
                DescriptionName = new ValueDescription { Key = "Name", Label = "Not Used", Nullable = false, ToolTip = "Tool Tip"},
                ItemName = r => new TSString(((Account)r).Group + " - " + ((Account)r).Name),
                ServiceGets = new ServiceDescriptionGet[]
                { 
                    new ServiceDescriptionGet 
                    { 
                        // Both gets call Get with the same four arguments and ignore
                        // resourcePredicate; this one declares an Id argument field and filters
                        // through IteratorPredicate, the next declares none and returns everything
                        // through IteratorBoth.
                        Interface = typeof(IBocifService<AccountDomain>),
                        Parameters = resourcePredicate => new object[] { OrganizationIdentifier.Default, accountDomain, ViewPeriod.Always, "accountgroup/account;noprojects=true/SubAccountGroup"},
                        ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[]
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // The argument is the hidden identity Id of an Account, the same
                                // Id that IteratorPredicate compares.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                                FieldName = "Id",
                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new IdentValueDescription { Hidden = true, IsIdentity = true, }
                            },
                        },
                        FieldPath = new FieldDescription {ResourceType = typeof(Account), },
                        MethodName = "Get",
                        GetIteratorPredicate = IteratorPredicate
                    },
                    new ServiceDescriptionGet 
                    { 
                        Interface = typeof(IBocifService<AccountDomain>),
                        Parameters = resourcePredicate => new object[] { OrganizationIdentifier.Default, accountDomain, ViewPeriod.Always, "accountgroup/account;noprojects=true/SubAccountGroup"},
                        FieldPath = new FieldDescription {ResourceType = typeof(Account), },
                        MethodName = "Get",
                        GetIterator = IteratorBoth
                    }
                },
                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                    {
                        new SimpleClientEditorFieldGroup
                            {
                                // One expanded group: hidden identity Id, Name marked identity and
                                // limited to 0 to 4000 characters, and StandardType paired with
                                // its StandardTypeSpecified flag, whose choices and identifiers
                                // both come from StandardAccountType so their positions line up.
                                GroupName = "Gruppnamn för konton",
                                ToolTip = "Tooltip för konton",
                                GroupNameTextId = "Text_Editor_AccountReadonly_GroupName",
                                ToolTipTextId = "Text_Editor_AccountReadonly_GroupName_ToolTip",
                                Collapsed = false,
                                FieldList = new List<SimpleClientEditorFieldDescription>
                                {
                                        new SimpleClientEditorFieldDescription
                                            {
                                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                                                FieldName = "Id",
                                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                                ValueDescription = new IdentValueDescription {Key = "Id",Hidden = true, Label = "Hidden", ToolTip = "Hidden", IsIdentity = true}
                                            },
                                        new SimpleClientEditorFieldDescription
                                            {
                                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                                                FieldName = "Name",
                                                TSValueTypeName = "M3.Shared.Items.TSString",
                                                ValueDescription = new StringValueDescription
                                                    {
                                                        IsIdentity = true,
                                                        Key = "Name",
                                                        ToolTip = "toolTip",
                                                        Label = "Namn tidkonto",
                                                        Hidden = false,
                                                        Nullable = false,
                                                        DefaultValue = new TSString("defaultValue"),
                                                        MinLen = 0,
                                                        MaxLen = 4000,
                                                        LabelTextId = "Text_Editor_AccountReadonly_Name",
                                                        ToolTipTextId = "Text_Editor_AccountReadonly_Name_ToolTip"
                                                    }
                                            },
                                        new SimpleClientEditorFieldDescription
                                            {
                                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                                                FieldName = "StandardType",
                                                FieldName_IsSpecified = "StandardTypeSpecified",
                                                TSValueTypeName = "M3.Shared.Items.TSEnum",
                                                ValueDescription = new EnumValueDescription
                                                    {
                                                        ToolTip = "toolTip", 
                                                        Label = "Kontotyp", 
                                                        Hidden = false, 
                                                        Nullable = false, 
                                                        Values = new List<string>(LocalizedEnum.GetNames(typeof(StandardAccountType))), 
                                                        ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(StandardAccountType))),
                                                        LabelTextId = "Text_Editor_AccountReadonly_StandardType", 
                                                        ToolTipTextId = "Text_Editor_AccountReadonly_StandardType_ToolTip" 
                                                    }
                                            }
                                }
                            }
                    },
                ChildEditors = new List<ReferenceValueDescription>(),
                DetailedChildEditors = new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>()
            };

            // Hands out the description built from the configured editor rather than the editor
            // object itself.
            return simpleEditor.CreateItemDescription();
        }

    }
}
