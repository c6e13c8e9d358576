/*
 * Builds the editor description for a tree of account groups and hands it to
 * CreateItemDescription. Static delegates supply the argument arrays for the GetAll, Create,
 * Update and Delete calls on IBocifService<AccountGroup>, and they pull the child lists out of a
 * group. Create wires these delegates into a SimpleClientEditor together with the field groups,
 * child editor links and actions. When a menu is given, GetAll results go through IteratorFilter,
 * which yields only groups in the reserved time account domain. Created and updated groups are
 * stamped with that same domain before they are sent.
 */
namespace LanvoTo.Component.Organization.Items.RubberBand
{
    using LanvoTo.Items.Rubberband;
    using System;
    using System.Collections.Generic;
    using PRITANEX.Shared.Items;
    using WebTime.Bocif;
    using Transformations;

    using ToItemName = LanvoTo.Items.Rubberband.ToItemName;

    public class EditorAccountGroupTree
    {
        /// <summary>
        /// Reads the identity from the item's "Id" value, which matches the hidden identity field
        /// declared in Create.
        /// </summary>
        private static GetIdentity getAccountGroupId = (item) => item.ValueList["Id"];

        /// <summary>
        /// Ignores the predicate it is given, so every GetAll call sends the same three arguments:
        /// the default organization, ViewPeriod.Always and the "account|subaccountgroup" string.
        /// </summary>
        private static ServiceParametersGet getAccountGroupIdArgumentArray = (resourcePredicate) => new object[] { OrganizationIdentifier.Default, ViewPeriod.Always, "account|subaccountgroup" };

        /// <summary>
        /// Expects an AccountGroup. Its Id goes through ToInternalIdentifier and is sent as a
        /// string, placed between the organization and the view period.
        /// </summary>
        private static ServiceParametersDelete deleteAccountGroupArgumentArray = (resource) => new object[] { OrganizationIdentifier.Default, IdentifierTransformations.ToInternalIdentifier(((AccountGroup)resource).Id).ToString(), ViewPeriod.Always };

        /// <summary>
        /// Expects an AccountGroup, because the domain is set through the `as` result. The same
        /// object that was changed is returned in the array, so the service receives the stamped
        /// domain.
        /// </summary>
        private static ServiceParametersAdd createAccountGroupArgumentArray = (resource) => {
            var resourceToCreate = resource as AccountGroup;
            // Stamping the reserved domain means a group created here passes the domain check in
            // IteratorFilter, provided its name is not the domain string itself.
            resourceToCreate.Domain = AccountDomain.ReservedTimeAccountDomain;

            return new[] { OrganizationIdentifier.Default, resource, ViewPeriod.Always };
        };

        /// <summary>
        /// Builds the Update arguments from the resource and a separate name argument, which goes
        /// third, after the resource.
        /// </summary>
        private static ServiceParametersUpdate updateAccountGroupArgumentArray = (item, resource) => {
            var nameValue = item.ValueList["Name"] as TSString;
            // Uses Val0 when the Name value reports IsChanged, and CurrentVal otherwise. The Name
            // field in Create declares TSString, which this cast relies on.
            var result = nameValue.IsChanged ? nameValue.Val0 : nameValue.CurrentVal;

            var currentResource = resource as AccountGroup;
            // Stamps the domain again on update, so an existing group keeps or takes the reserved
            // domain whatever value it held before.
            currentResource.Domain = AccountDomain.ReservedTimeAccountDomain;

            return new[] { OrganizationIdentifier.Default, resource, result, ViewPeriod.Always };
        };

        /// <summary>
        /// Returns an empty array instead of null, so the SubGroups field can always enumerate the
        /// children of a group that has no subgroups.
        /// </summary>
        private static GetChildValues getSubGroups = (r) => ((AccountGroup)r).SubGroups == null ? new AccountGroup[0] : ((AccountGroup)r).SubGroups;

        /// <summary>
        /// Collects only the UnitAccount entries of the group's Items into a new list. A null Items
        /// gives an empty list. This feeds the "Items" field that is edited by clientUnitAccount.
        /// </summary>
        private static GetChildValues getUnitAccounts = (r) =>
        {
            var unitAccounts = new List<object>();
            if (!ReferenceEquals(((AccountGroup)r).Items, null))
            {
                foreach (var item in ((AccountGroup)r).Items)
                {
                    // Taking the `as` result and testing it with `is` is true exactly when the
                    // item is a UnitAccount, so other account types in Items are skipped.
                    if ((item as UnitAccount) is UnitAccount)
                    {
                        unitAccounts.Add(item);
                    }
                }
            }

            return unitAccounts;
        };

        /// <summary>
        /// Keeps only TimeAccount entries with Seconds resolution. Time accounts with any other
        /// resolution are left out of this list.
        /// </summary>
        private static GetChildValues getTimeAccounts = (r) =>
        {
            // Builds a new list on each call, and a null Items gives an empty list. This feeds the
            // "Items-Time" field that is edited by clientTimeSecondAccount.
            var timeAccounts = new List<object>();
            if (!ReferenceEquals(((AccountGroup)r).Items, null))
            {
                foreach (var item in ((AccountGroup)r).Items)
                {
                    if ((item as TimeAccount) is TimeAccount)
                    {
                        var account = item as TimeAccount;
                        if (account.Resolution == TimeAccountResolution.Seconds)
                        {
                            timeAccounts.Add(item);
                        }
                    }
                }
            }

            return timeAccounts;
        };

        /// <summary>
        /// Expects the GetAll result to be an AccountGroup array. It yields lazily, walking each
        /// top-level group and then its direct subgroups only, so groups nested deeper are never
        /// yielded.
        /// </summary>
        public static IEnumerable<object> IteratorFilter(object result)
        {
            var filteredResult = result as AccountGroup[];
            foreach (AccountGroup item in filteredResult)
            {
                // A group is yielded when its Domain equals the reserved domain and its Name
                // differs from it. For example, a group in that domain named "Overtime" is
                // yielded, while one named after the domain string is not.
                if (item.Domain.Equals(AccountDomain.ReservedTimeAccountDomain) &&
                    !item.Name.Equals(AccountDomain.ReservedTimeAccountDomain))
                {
                    yield return item;
                }

                // The subgroups are checked even when the parent itself was not yielded. A null
                // SubGroups is treated as empty.
                foreach (AccountGroup subItem in item.SubGroups ?? new AccountGroup[0])
                {
                    if (subItem.Domain.Equals(AccountDomain.ReservedTimeAccountDomain) &&
                        !subItem.Name.Equals(AccountDomain.ReservedTimeAccountDomain))
                    {
                        yield return subItem;
                    }
                }
            }
        }

        /// <summary>
        /// Reads ComponentUri from clientUnitAccount and clientTimeSecondAccount, so both must be
        /// non-null. Whether menu is empty decides both whether IteratorFilter is used and the
        /// ActOnPreloaded flag on every action.
        /// </summary>
        public static SimpleClientEditor Create(string menu, string componentUri,
            SimpleClientEditor clientUnitAccount, SimpleClientEditor clientTimeSecondAccount,
            SimpleClientEditor clientTimeDayAccount)
        {
            // Each service entry pairs an interface type and a method name with one of the
            // argument delegates above.
            var item = new SimpleClientEditor
            {
                Menu = menu,
                MenuTextId = "Text_Editor_AccountGroup_Menu",

                ComponentUri = componentUri,
                Caption = "Kontogrupp register",
                CaptionTextId = "Text_Editor_AccountGroup_Caption",
                ToolTip = "ToolTip",
                ToolTipTextId = "Text_Editor_AccountGroup_Caption_ToolTip",
                DescriptionName = new StringValueDescription
                                    {
                                        Key = "Name",
                                    },

                RightsAttributes = new[] 
                    { 
                        RightsAttribute.Read, 
                        RightsAttribute.Create, 
                        RightsAttribute.Account_Delete, 
                    },

                ItemName = null,

                GetIdentity = getAccountGroupId,


                ServiceGets = new ServiceDescriptionGet[]
                { 
                    new ServiceDescriptionGet
                    {
                        // The filter iterator is attached only when a menu name is present. With
                        // an empty menu, GetAll results are not passed through IteratorFilter.
                        Interface = typeof(IBocifService<AccountGroup>),
                        Parameters = getAccountGroupIdArgumentArray,
                        MethodName = "GetAll",
                        GetIterator = !string.IsNullOrEmpty(menu)
                                ? new GetIterator(IteratorFilter)
                                : null,
                    },
                },
                ServiceDescriptionDelete = new ServiceDescriptionDelete
                {
                    Interface = typeof(IBocifService<AccountGroup>),
                    MethodName = "Delete",
                    Parameters = deleteAccountGroupArgumentArray
                },
                ServiceDescriptionAdd = new ServiceDescriptionAdd
                {
                    Interface = typeof(IBocifService<AccountGroup>),
                    MethodName = "Create",
                    Parameters = createAccountGroupArgumentArray
                },
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate
                {
                    Interface = typeof(IBocifService<AccountGroup>),
                    MethodName = "Update",
                    Parameters = updateAccountGroupArgumentArray
                },

                ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>() 
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // Two fields share the FieldName "Items". They are told apart by
                        // KeyValueList: "Items" holds unit accounts and "Items-Time" holds
                        // seconds-resolution time accounts, and each KeyValueList matches an entry
                        // in DetailedChildEditors.
                        GroupName = "Kontogrupper",
                        GroupNameTextId = "Text_Editor_AccountGroup_GroupName",
                        ToolTip = "ToolTip",
                        ToolTipTextId = "Text_Editor_AccountGroup_GroupNameToolTip",
                        FieldList = new List<SimpleClientEditorFieldDescription> 
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // The Id field is hidden and marked as the identity, which is the
                                // key getAccountGroupId reads.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup",
                                FieldName = "Id",
                                TSValueTypeName = "M3.Shared.Items.TSIdent",

                                ValueDescription = new IdentValueDescription 
                                    {
                                        Key = "Id",
                                        Hidden = true,
                                        Label = "Hidden",
                                        ToolTip = "Hidden",
                                        IsIdentity = true
                                    },
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup",
                                FieldName = "Name",
                                TSValueTypeName = "M3.Shared.Items.TSString",

                                ValueDescription = new StringValueDescription 
                                    {
                                        Key = "Name",
                                        Label = "Namn",
                                        LabelTextId = "Text_Editor_AccountGroup_Name",
                                        ToolTip = "Ange kontogruppens namn.",
                                        ToolTipTextId = "Text_Editor_AccountGroup_Name_ToolTip",
                                        DefaultValue = new TSString(""),
                                        MaxLen = 4000,
                                        MinLen = 0,
                                    }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup",
                                FieldName = "SubGroups",
                                TSValueTypeName = "M3.Shared.Items.TSItemList",
                                KeyValueList = "SubGroups",
                                GetChildValues = getSubGroups,
                                
                                ChildEditor = null,

                                ValueDescription = new ReferenceValueDescription
                                {
                                    Key = "SubGroups",
                                    KeyValueList = "SubGroups",
                                    Hidden = true,
                                    Predicate = new PredicateCollection(),
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup",
                                FieldName = "Items",
                                TSValueTypeName = "M3.Shared.Items.TSItemList",
                                KeyValueList = "Items",
                                GetChildValues = getUnitAccounts,
                                
                                ChildEditor = clientUnitAccount,
                                
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection(),
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup",
                                FieldName = "Items",
                                TSValueTypeName = "M3.Shared.Items.TSItemList",
                                KeyValueList = "Items-Time",
                                GetChildValues = getTimeAccounts,
                                
                                ChildEditor = clientTimeSecondAccount,
                                
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Key = "Items-Time",
                                    Hidden = true,
                                    Predicate = new PredicateCollection(),
                                }
                            },

                        }
                    }
                },
                ChildEditors = new List<ReferenceValueDescription>() 
                {
                    new ReferenceValueDescription 
                    { 
                        // Points the subgroup list back at this same component URI, one-to-many,
                        // so a subgroup is edited by an editor of the same kind as its parent.
                        Uri = componentUri, 
                        Key = "xx Id",
                        KeyValueList = "SubGroups", 
                        One2Many = true, 
                        Predicate = new PredicateCollection 
                                        {
                            new Relation("Id?", "fk_accountGroup"),
                        }
                    },
                },
                DetailedChildEditors = new List<ReferenceValueDescription>() 
                {
                    new ReferenceValueDescription
                    {
                        // Links each detailed child list to its child editor's URI, pairing "Id"
                        // with "fk_accountGroup". The KeyValueList values must match the "Items"
                        // and "Items-Time" fields declared above.
                        Uri = clientUnitAccount.ComponentUri,
                        Key = "Id",
                        KeyValueList = "Items",
                        One2Many = true,
                        Predicate = new PredicateCollection
                        {
                            new Relation("Id", "fk_accountGroup"),
                        },
                    },
                    new ReferenceValueDescription
                    {
                        Uri = clientTimeSecondAccount.ComponentUri,
                        Key = "Id",
                        KeyValueList = "Items-Time",
                        One2Many = true,
                        Predicate = new PredicateCollection
                        {
                            new Relation("Id", "fk_accountGroup"),
                        },
                    },
                },
                ActionList = new List<ActionDescription>() 
                {
                    new ActionDescription
                    { 
                        // ActOnPreloaded is true only when menu is null or empty, the same case in
                        // which no filter iterator is attached.
                        Label = "Spara Kontogrupp", 
                        LabelTextId = "Text_Editor_AccountGroup_Save", 
                        Group = ActionDescription.ActionGroup.EXECUTE, 
                        ActOnPreloaded = String.IsNullOrEmpty(menu) 
                    },
                    new ActionDescription
                    { 
                        Label = "New (Kontogrupp)", 
                        LabelTextId = "Text_Editor_AccountGroup_New", 
                        Group = ActionDescription.ActionGroup.NEW, 
                        ActOnPreloaded = String.IsNullOrEmpty(menu),
                        ConstructionRelations = new List<ConstructionRelation>()
                        { 
                            new ConstructionRelation
                            {
                                // The New action constructs through this component's own URI and
                                // passes an empty list of relations.
                                Uri = componentUri, 
                                ListRelations = new List<Relation>()
                                {
                                }
                            }
                        }
                    },
                    new ActionDescription
                    { 
                        Label = "Ta bort (Kontogrupp)", 
                        LabelTextId = "Text_Editor_AccountGroup_Delete", 
                        ActOnPreloaded = String.IsNullOrEmpty(menu),
                        Group = ActionDescription.ActionGroup.DELETE, 
                    },
                    new ActionDescription
                    { 
                        Label = "Ångra", 
                        LabelTextId = "Text_Editor_AccountGroup_Reload", 
                        ActOnPreloaded = String.IsNullOrEmpty(menu),
                        Group = ActionDescription.ActionGroup.RELOAD 
                    },
                }
            };

            // Returns the result of CreateItemDescription rather than the instance built above.
            return item.CreateItemDescription();
        }
    }
}
