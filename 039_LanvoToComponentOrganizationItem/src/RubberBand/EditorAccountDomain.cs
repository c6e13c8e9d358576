/*
 * Builds the editor description for account domains and returns it. Create fills a
 * SimpleClientEditor with service descriptions for GetAll, Delete, Create and Update on
 * IBocifService<AccountDomain>, then adds field groups, child editors and actions, and finally
 * calls CreateItemDescription. Static delegates build the argument arrays for each service call,
 * always starting with OrganizationIdentifier.Default and including ViewPeriod.Always.
 * FilterIterator drops the reserved time account domain from the GetAll result. Three list fields
 * split the domain's root account group into subgroups, unit accounts and second-resolution time
 * accounts, and each one goes to an editor passed into Create.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;

namespace LanvoTo.Component.Organization.Items.RubberBand {
    public class EditorAccountDomain {
        /// <summary>
        /// This is a lazy iterator, so nothing runs until it is enumerated. The "as" cast gives
        /// null for anything that is not an AccountDomain[], and the foreach then throws a
        /// NullReferenceException on the first MoveNext. For example, domains named A, the reserved
        /// name, and B yield A and B.
        /// </summary>
        public static IEnumerable<object> FilterIterator(object result) {
            AccountDomain[] accountDomains = result as AccountDomain[];
            foreach(AccountDomain accountDomain in accountDomains) {
                // The exclusion relies on Equals against AccountDomain.ReservedTimeAccountDomain.
                // A domain whose Name is null throws here instead of being skipped.
                if(!accountDomain.Name.Equals(AccountDomain.ReservedTimeAccountDomain))
                    yield return accountDomain;
            }
            yield break;
        }

        /// <summary>
        /// Reads the item identity from the "Id" entry of its ValueList. That key matches the
        /// hidden identity field described under Create.
        /// </summary>
        private static GetIdentity gGetItemIdentity = delegate(Item i) { return i.ValueList["Id"]; };
                            #region Parameters and Iterator based on resource
        /// <summary>
        /// Get ignores the predicate it receives and always sends the same three arguments: the
        /// organization, the period, and a fixed string naming the accountgroup/account and
        /// accountgroup/subaccountgroup paths.
        /// </summary>
        private static ServiceParametersGet gGetParameters = 
            delegate(object resourcePredicate) { return new object[] { OrganizationIdentifier.Default, ViewPeriod.Always, "accountgroup/account|accountgroup/subaccountgroup" }; };

        private static ServiceParametersDelete gDeleteParameters = 
            delegate(object resource) { 
                // This is a direct cast, so a resource that is not an AccountDomain throws
                // InvalidCastException. The Id is converted with
                // IdentifierTransformations.ToInternalIdentifier and passed to Delete as a string,
                // between the organization and the period.
                AccountDomain accountDomain = (AccountDomain)resource;
                return new object[] { OrganizationIdentifier.Default, IdentifierTransformations.ToInternalIdentifier(accountDomain.Id).ToString(), ViewPeriod.Always }; };

        /// <summary>
        /// Add forwards the new resource object itself as the middle argument, with no conversion.
        /// </summary>
        private static ServiceParametersAdd gAddParameters = 
            delegate(object resource) { return new object[] { OrganizationIdentifier.Default, resource, ViewPeriod.Always }; };

        private static ServiceParametersUpdate gUpdateParameters = 
            delegate(Item item, object resource) { 
                // If the "Name" entry is missing or is not a TSString, tsName is null and the next
                // line throws.
                TSString tsName = item.ValueList["Name"] as TSString;
                // The name is taken from Val0 when the field is marked changed, and from
                // CurrentVal otherwise. It is passed to Update as a separate argument after the
                // whole resource.
                string name = tsName.IsChanged ? tsName.Val0 : tsName.CurrentVal;
                return new object[] { OrganizationIdentifier.Default, resource, name, ViewPeriod.Always }; };
        #endregion

        /// <summary>
        /// The first three editors must be fully built before this call, because their ComponentUri
        /// values are read for child editors and for construction relations.
        /// </summary>
        public static SimpleClientEditor Create(
            SimpleClientEditor clientAccountGroupTree, 
            SimpleClientEditor clientUnitAccount, 
            SimpleClientEditor clientTimeSecondAccount, 
            SimpleClientEditor clientTimeDayAccount
        ) 
        {
                            #region SimpleClientEditor           
            // ComponentUri appears again in the "Ny (Kontodomän)" construction relation, so the
            // two strings must stay identical if either changes.
            SimpleClientEditor AccountDomainEditor = new SimpleClientEditor {
                Menu = "Projekt/Kontondomäner",
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/AccountDomainRegister",
                Caption = "Kontodomäner",
                ToolTip = "ToolTip",
                DescriptionName = new StringValueDescription { Key = "Name" },
                RightsAttributes = new RightsAttribute[] { RightsAttribute.View, RightsAttribute.Read, RightsAttribute.Edit }            
            };

            #region ItemDescription
            AccountDomainEditor.ItemName = null;
            AccountDomainEditor.GetIdentity = gGetItemIdentity;
            #endregion
            #region ResourceDescription
            // There is a single GetAll service. Its result passes through FilterIterator, so the
            // reserved domain never appears as an item.
            AccountDomainEditor.ServiceGets = new ServiceDescriptionGet[]{
                new ServiceDescriptionGet{
                    Interface = typeof(IBocifService<AccountDomain>),
                    Parameters = gGetParameters,
                    MethodName = "GetAll",
                    GetIterator = FilterIterator
                }
            };

            AccountDomainEditor.ServiceDescriptionDelete = new ServiceDescriptionDelete {
                Interface = typeof(IBocifService<AccountDomain>),
                MethodName = "Delete",
                Parameters = gDeleteParameters
            };

            AccountDomainEditor.ServiceDescriptionAdd = new ServiceDescriptionAdd {
                Interface = typeof(IBocifService<AccountDomain>),
                MethodName = "Create",
                Parameters = gAddParameters
            };

            AccountDomainEditor.ServiceDescriptionUpdate = new ServiceDescriptionUpdate {
                Interface = typeof(IBocifService<AccountDomain>),
                MethodName = "Update",
                Parameters = gUpdateParameters
            };
            
            // Gives a new domain a root account group named after the domain, so the
            // RootAccountGroup list fields have a group to read. A domain named "Sales" gets a
            // root group named "Sales". An argument that is not an AccountDomain becomes null, and
            // the next line throws.
            AccountDomainEditor.NewDefaultValues = delegate(object o) {
                AccountDomain accountDomain = o as AccountDomain;
                accountDomain.RootAccountGroup = new AccountGroup() { Name = accountDomain.Name };
                return accountDomain;
            };
            #endregion
            #region FieldRepresentation
            #region Field groups
            // The same type name is repeated on every field description below.
            AccountDomainEditor.ResourceTypeName = typeof(AccountDomain).FullName;
            AccountDomainEditor.FieldGroupList =
                new List<SimpleClientEditorFieldGroup> {
                    new SimpleClientEditorFieldGroup {
                        // All fields sit in one group. Name accepts 0 to 4000 characters and
                        // defaults to empty. The boolean and ConceptLevel fields are paired with
                        // their *Specified properties through FieldName_IsSpecified. ConceptLevel
                        // is limited to 0 through 4 and may be left empty.
                        GroupName = "Kontodomäner",
                        ToolTip = "ToolTip",
                        FieldList =  new List<SimpleClientEditorFieldDescription> {
                            new SimpleClientEditorFieldDescription {
                                // This is the hidden identity field. Its Key "Id" must match the
                                // key read by gGetItemIdentity.
                                ResourceTypeName = typeof(AccountDomain).FullName,
                                FieldName = "Id",
                                TSValueTypeName = typeof(TSIdent).FullName,
                                ValueDescription = new IdentValueDescription {
                                    Key = "Id",
                                    Hidden = true,
                                    Label = "Hidden",
                                    ToolTip = "Hidden",
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription {
                                ResourceTypeName = typeof(AccountDomain).FullName,
                                FieldName = "Name",
                                TSValueTypeName = typeof(TSString).FullName,
                                ValueDescription = new StringValueDescription {
                                    Key = "Name",
                                    Label = "Namn",
                                    ToolTip = "Ange kontodomänens namn.",
                                    DefaultValue = new TSString(""),
                                    MaxLen = 4000,
                                    MinLen = 0
                                },
                            },
                            new SimpleClientEditorFieldDescription {
                                ResourceTypeName = typeof(AccountDomain).FullName,
                                FieldName = "AllowMultipleAccountAssignmentsToActivityFromDomain",
                                FieldName_IsSpecified = "AllowMultipleAccountAssignmentsToActivityFromDomainSpecified",
                                TSValueTypeName = typeof(TSBool).FullName,
                                ValueDescription = new BoolValueDescription {
                                    Label = "Tillåt att flera konton från den här domänen kan tilldelas en aktivitet",
                                    ToolTip = "",
                                    Default = new TSBool(false)
                                }
                            },
                            new SimpleClientEditorFieldDescription {
                                ResourceTypeName = typeof(AccountDomain).FullName,
                                FieldName = "ConceptLevel",
                                FieldName_IsSpecified = "ConceptLevelSpecified",
                                TSValueTypeName = typeof(TSInt32).FullName,
                                ValueDescription = new Int32ValueDescription {
                                    Label = "Projekt nivå (då projekt och aktiviteter skapas automatiskt)",
                                    ToolTip = "",
                                    Max = new TSInt32(4),
                                    Min = new TSInt32(0),
                                    Nullable = true
                                }
                            },
                            new SimpleClientEditorFieldDescription {
                                ResourceTypeName = typeof(AccountDomain).FullName,
                                FieldName = "RootAccountGroup.SubGroups",
                                TSValueTypeName = typeof(TSItemList).FullName,
                                KeyValueList = "RootAccountGroup",
                                GetChildValues = delegate(object r) { 
                                    // Always returns a list, never null. Both a null group and a
                                    // group with null SubGroups produce an empty list.
                                    List<object> subGroups = new List<object>();
                                    if(!ReferenceEquals(r, null) 
                                        && !ReferenceEquals(((AccountGroup)r).SubGroups, null)) {
                                            // Copies the subgroups into a new list rather than
                                            // handing back the group's own collection.
                                            foreach(object o in ((AccountGroup)r).SubGroups) {
                                                subGroups.Add(o);
                                            }
                                        }
                                    return subGroups; 
                                },
                                ChildEditor = clientAccountGroupTree,
                                ValueDescription = new ReferenceValueDescription() {
                                    Hidden = true,
                                    Predicate = new PredicateCollection()
                                    
                                }
                            },
                            new SimpleClientEditorFieldDescription {
                                ResourceTypeName = typeof(AccountDomain).FullName,
                                FieldName = "RootAccountGroup.Items",
                                TSValueTypeName = typeof(TSItemList).FullName,
                                KeyValueList = "Items",
                                GetChildValues = delegate(object r) { 
                                    // This list and the time list below share the FieldName
                                    // "RootAccountGroup.Items". Only their KeyValueList values,
                                    // "Items" and "Items-Time", tell them apart, and the detailed
                                    // child editors are keyed by those values.
                                    List<object> unitAccounts = new List<object>();
                                    // Only Items is null-checked here, so r itself must not be
                                    // null or the cast and member access throw.
                                    if(!ReferenceEquals(((AccountGroup)r).Items, null)) {
                                        foreach(object o in ((AccountGroup)r).Items) {
                                            // The "is" test keeps UnitAccount instances and
                                            // anything derived from them. Every other item type is
                                            // left out of this list.
                                            if(o is UnitAccount) {
                                                unitAccounts.Add(o);
                                            }
                                        }
                                    }
                                    return unitAccounts; 
                                },
                                ChildEditor = clientUnitAccount,
                                ValueDescription = new ReferenceValueDescription() {
                                    Hidden = true,
                                    Predicate = new PredicateCollection()
                                }
                            },
                            new SimpleClientEditorFieldDescription {
                                ResourceTypeName = typeof(AccountDomain).FullName,
                                FieldName = "RootAccountGroup.Items",
                                TSValueTypeName = typeof(TSItemList).FullName,
                                KeyValueList = "Items-Time",
                                GetChildValues = delegate(object r) { 
                                    List<object> timeAccounts = new List<object>();
                                    if(!ReferenceEquals(((AccountGroup)r).Items, null)) {
                                        foreach(object o in ((AccountGroup)r).Items) {
                                            // The "is" test has already passed, so the "as" cast
                                            // on the next line cannot yield null.
                                            if(o is TimeAccount) { 
                                                TimeAccount timeAccount = o as TimeAccount;
                                                // Only Seconds-resolution time accounts are kept.
                                                // For items [UnitAccount, TimeAccount(Seconds),
                                                // TimeAccount(other resolution)], this returns just
                                                // the second item. The third appears in none of the
                                                // lists built here.
                                                if(timeAccount.Resolution == TimeAccountResolution.Seconds)  {
                                                    timeAccounts.Add(o);
                                                }
                                            }
                                        }
                                    }
                                    return timeAccounts; 
                                },
                                ChildEditor = clientTimeSecondAccount,
                                ValueDescription = new ReferenceValueDescription {
                                    Key = "Items-Time",
                                    Hidden = true,
                                    Predicate = new PredicateCollection()
                                }
                            }
                        }
                    }
                };
            #endregion
            #endregion
            #region ScreenDescription
            // The account group tree is linked one-to-many through KeyValueList
            // "RootAccountGroup", which matches the subgroup field. The relation joins "Id?" to
            // "fk_accountGroup".
            AccountDomainEditor.ChildEditors = new List<ReferenceValueDescription> {

                new ReferenceValueDescription {
                    Uri = clientAccountGroupTree.ComponentUri,
                    Key = "xx Id",
                    KeyValueList = "RootAccountGroup",
                    One2Many = true,
                    Predicate = new PredicateCollection(new Relation("Id?", "fk_accountGroup"))
                } 
            };
            // The two detailed editors are tied to the "Items" and "Items-Time" lists defined in
            // the field group. Their relations use "Id?" and "Id" as written.
            AccountDomainEditor.DetailedChildEditors = new List<ReferenceValueDescription> {
            new ReferenceValueDescription {
                    Uri = clientUnitAccount.ComponentUri,
                    Key = "Id",
                    KeyValueList = "Items",
                    One2Many = true,
                    Predicate = new PredicateCollection(new Relation("Id?", "fk_accountGroup"))
                },
            new ReferenceValueDescription {
                    Uri = clientTimeSecondAccount.ComponentUri,
                    Key = "Id",
                    KeyValueList = "Items-Time",
                    One2Many = true,
                    Predicate = new PredicateCollection(new Relation("Id", "fk_accountGroup"))
                }
            };

            // The actions cover save, new domain, new account group, delete and reload. Only the
            // new-account-group action has no LabelTextId.
            AccountDomainEditor.ActionList = new List<ActionDescription> {
                new ActionDescription {
                    Label = "Spara (Kontodomän)",
                    LabelTextId = "Text_Editor_AccountDomain_Save",
                    Group = ActionDescription.ActionGroup.Update
                },
                new ActionDescription {
                    Label = "Ny (Kontodomän)",
                    LabelTextId = "Text_Editor_AccountDomain_New",
                    Group = ActionDescription.ActionGroup.Add,
                    ConstructionRelations = new List<ConstructionRelation> {
                        new ConstructionRelation {
                            // The construction target is this editor's own ComponentUri, so a new
                            // domain is created in this same editor with no list relations.
                            Uri = "LanvoTo.zalnebex.se/RubberBand/AccountDomainRegister",
                            ListRelations = new List<Relation> {
                            }   
                          }
                       }
                },
                new ActionDescription {
                    Label = "Ny (Kontogrupp)",
                    Group = ActionDescription.ActionGroup.Add,
                    ActOnPreloaded = true,
                    ConstructionRelations = new List<ConstructionRelation> {
                        new ConstructionRelation {
                            // The new group is constructed in the account group tree editor passed
                            // into Create, and the action is marked ActOnPreloaded.
                            Uri = clientAccountGroupTree.ComponentUri,
                            ListRelations = new List<Relation> {
                            }   
                          }
                       }
                },
                new ActionDescription {
                    Label = "Ta bort (Domän)",
                    LabelTextId = "Text_Editor_AccountDomain_Delete",
                    Group = ActionDescription.ActionGroup.Remove
                },
                new ActionDescription {
                    Label = "Ångra",
                    LabelTextId = "Text_Editor_AccountDomain_Reload",
                    Group = ActionDescription.ActionGroup.Reload
                }
           };

            #endregion
                            #endregion 
            // This call comes last, after every property above has been assigned, and its result
            // is what the method returns.
            return AccountDomainEditor.CreateItemDescription();
        }
    }
}
