/*
 * Builds the client editor description for unit accounts and supplies the two callbacks that pick
 * accounts out of an account domain returned by the service. Create fills one SimpleClientEditor
 * with captions, a display name, two Get descriptions against IBocifService<AccountDomain>,
 * defaults for a new account, the editable fields and four actions, and returns the result of
 * CreateItemDescription. Both Get descriptions send the same arguments, using Create's
 * accountDomain. The one with IteratorPredicate narrows the domain to one account by id, and the
 * one with Iterator lists every UnitAccount in it. The iterator methods keep no state and walk
 * groups, then items, in the order the domain holds them.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Localization;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using LanvoTo.Transformations;

namespace LanvoTo.Component.Organization.Items.RubberBand {
    /// <summary>
    /// Every member used here is static, and the two iterator methods are handed to the editor
    /// description as method groups, so no instance is needed.
    /// </summary>
    public class EditorUnitAccount {
        private static ToItemName sl;

        /// <summary>
        /// Predicate for only Account is returned by the service call.
        /// </summary>
        /// <param name="resourcePredicate">Only this account should be returned by the service call.</param>
        public static IEnumerable<object> IteratorPredicate(object resourcePredicate, object result) {
            // resourcePredicate must be an Account: the as-cast gives null for any other type, and
            // reading inputAccount.Id then throws. Because this is an iterator block, these casts
            // and the scan below run only when the caller first enumerates the result, not when
            // the method is called.
            Account inputAccount = resourcePredicate as Account;
            // result must be an AccountDomain, or this direct cast throws InvalidCastException on
            // first enumeration.
            AccountDomain accountDomain = (AccountDomain)result;

            // Every item of every group is visited, so an account listed under two groups is
            // yielded twice, and a domain with no groups yields nothing.
            foreach (AccountGroup g in accountDomain.Groups)
                foreach (Account a in g.Items) {
                    // Both ids pass through the same ToInternalId call before comparison, so the
                    // match is made on their internal form rather than on the raw Id values.
                    if (LanvoTo.Transformations.IdentifierTransformations.ToInternalId(a.Id) == LanvoTo.Transformations.IdentifierTransformations.ToInternalId(inputAccount.Id)) {
                        // Every match is yielded, not just the first; the scan goes on through the
                        // rest of the domain.
                        yield return a;
                    }
                }
        }

        public static IEnumerable<object> Iterator(object result) {
            // Same precondition as in IteratorPredicate: a non-AccountDomain result throws here
            // once enumeration starts.
            AccountDomain accountDomain = (AccountDomain)result;

            foreach (AccountGroup g in accountDomain.Groups)
                foreach (Account a in g.Items) {
                    // The type test keeps UnitAccount instances and anything derived from
                    // UnitAccount, and skips other Account kinds in the same groups. For example,
                    // a group holding two UnitAccount items and one plain Account yields two
                    // items.
                    if (a is LanvoTo.WebTime.Bocif.UnitAccount)
                        yield return a;
                }
        }

        /// <summary>
        /// componentUri also becomes the target of the New action. Both Parameters lambdas use
        /// accountDomain and send it to the service. defaultValueLockedByAttest decides the
        /// LockedByAttest default of each new account.
        /// </summary>
        public static SimpleClientEditor Create(String componentUri, String accountDomain, DefaultValueLockedByAttest defaultValueLockedByAttest) {


            // Everything is set in one object initializer, and the finished editor is passed
            // through CreateItemDescription, whose return value is what the caller receives.
            return new SimpleClientEditor() {
                ComponentUri = componentUri,
                Caption = "Enhetskonton",
                CaptionTextId = "Text_Editor_UnitAccount_Caption",
                ToolTipTextId = "Text_Editor_UnitAccount_Caption_ToolTip",
                DescriptionName = new ValueDescription() { Key = "Name", Label = "Not Used", Nullable = false, ToolTip = "Tool Tip" },
                ItemName = delegate(object r) {
                    // The item must be an Account, or this cast throws. Group and name are joined
                    // with " - ", so group "A" and name "B" display as "A - B". A null string part
                    // becomes empty in the concatenation.
                    Account a = (Account)r;
                    return new TSString(a.Group + " - " + a.Name);
                },
                ServiceGets = new ServiceDescriptionGet[] {
                    new ServiceDescriptionGet() {
                        // Both Get entries call Get on the same interface with the same arguments.
                        // They differ only in how the returned domain is filtered: by
                        // IteratorPredicate here and by Iterator in the second entry.
                        Interface = typeof(IBocifService<AccountDomain>),
                        Parameters = (object resourcePredicate) => {
                            // The resourcePredicate argument is ignored, so the service always
                            // receives the default organization, the captured accountDomain,
                            // ViewPeriod.Always and the same path string. Narrowing to one account
                            // happens afterwards in IteratorPredicate.
                            return new object[] { OrganizationIdentifier.Default, accountDomain, ViewPeriod.Always, "accountgroup/account/SubAccountGroup" };
                        },
                        ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[] {
                            new SimpleClientEditorFieldDescription() {
                                // The argument field is the hidden identity Id of an Account, the
                                // same property that IteratorPredicate compares.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                                FieldName = "Id",
                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new IdentValueDescription() {
                                    Hidden = true, IsIdentity = true,
                                } 
                            }
                        },
                        FieldPath = new FieldDescription() { ResourceType = typeof(Account) },
                        MethodName = "Get",
                        GetIteratorPredicate = IteratorPredicate
                    },new ServiceDescriptionGet() {
                        Interface = typeof(IBocifService<AccountDomain>),
                        Parameters = (object resourcePredicate) => {
                            // Same arguments as the first entry. With no predicate involved, the
                            // Iterator callback filters the returned domain down to its
                            // UnitAccount items.
                            return new object[] { OrganizationIdentifier.Default, accountDomain, ViewPeriod.Always, "accountgroup/account/SubAccountGroup" };
                        },
                        FieldPath = new FieldDescription() { ResourceType = typeof(Account) },
                        MethodName = "Get",
                        GetIterator = Iterator
                    }
                },
                ServiceDescriptionDelete = new ServiceDescriptionDelete { Interface = null, MethodName = "Borde inte användas", Parameters = null },
                ServiceDescriptionAdd = new ServiceDescriptionAdd { Interface = null, MethodName = "Borde inte användas", Parameters = null },
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate { Interface = null, MethodName = "Borde inte användas.", Parameters = null },
                NewDefaultValues = delegate(object o) {
                    // o must be a UnitAccount: with any other type the as-cast gives null and the
                    // next assignment throws. The passed object is changed in place and that same
                    // object is returned.
                    UnitAccount c = o as UnitAccount;
                    // Name starts with placeholder text in angle brackets, and Group starts as an
                    // empty string rather than null.
                    c.Name = "<Ange kontots namn>";
                    c.Group = "";
                    c.IsPrivileged = false;
                    // Each value is paired with its Specified flag set to true, so every default
                    // here is marked as set. These are the same flags that the field list names
                    // through FieldName_IsSpecified.
                    c.IsPrivilegedSpecified = true;
                    // The account type starts as StandardAccountType.Unknown, with its flag set
                    // like the others.
                    c.StandardType = StandardAccountType.Unknown;
                    c.StandardTypeSpecified = true;
                    // True only for LockedByAttest; any other value of the option gives false.
                    c.LockedByAttest = defaultValueLockedByAttest == DefaultValueLockedByAttest.LockedByAttest ? true : false;
                    c.LockedByAttestSpecified = true;
                    return c;
                },
                ResourceTypeName = "LanvoTo.WebTime.Bocif.UnitAccount",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>{
                new SimpleClientEditorFieldGroup(){
                    // This single field group holds all six field descriptions and is not
                    // collapsed.
                    GroupName = "Gruppnamn för konton",
                    ToolTip = "Tooltip för konton",
                    GroupNameTextId = "Text_Editor_UnitAccount_GroupName",
                    ToolTipTextId = "Text_Editor_UnitAccount_GroupName_ToolTip",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>() {
                        new SimpleClientEditorFieldDescription() {
                            // Id is hidden and marked as the identity. Name must not be null and
                            // allows lengths 0 to 4000. Description may be null. StandardType
                            // takes its choice names and identifiers from LocalizedEnum for
                            // StandardAccountType. StandardType, IsPrivileged and LockedByAttest
                            // name their Specified flags, and both boolean fields default to
                            // false.
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                            FieldName = "Id",
                            TSValueTypeName = "M3.Shared.Items.TSIdent",
                            ValueDescription = new IdentValueDescription() {
                                Key = "Id", Hidden = true,
                                Label = "Hidden", ToolTip = "Hidden",
                                IsIdentity = true,
                            } 
                        },
                        new SimpleClientEditorFieldDescription() { 
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", 
                            FieldName = "Name", 
                            TSValueTypeName = "M3.Shared.Items.TSString",                                     
                            ValueDescription = new StringValueDescription() { 
                                   IsIdentity = true, 

                                   Key = "Name",
                                   ToolTip = "toolTip", 
                                   Label = "Version", 
                                   Hidden = false, 
                                   Nullable = false, 
                                   DefaultValue = new TSString("defaultValue"),
                                   MinLen = 0,
                                   MaxLen = 4000,
                                   LabelTextId = "Text_Editor_UnitAccount_Name",
                                   ToolTipTextId = "Text_Editor_UnitAccount_Name_ToolTip"} 
                        },
                        new SimpleClientEditorFieldDescription() { 
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", 
                            FieldName = "Description", 
                            TSValueTypeName = "M3.Shared.Items.TSString",                                     
                            ValueDescription = new StringValueDescription() { 
                                IsIdentity = true, 
                                Key = "Description",
                                ToolTip = "toolTip", 
                                Label = "Beskrivning", 
                                Hidden = false, 
                                Nullable = true, 
                                DefaultValue = new TSString("defaultValue"),                        
                                MinLen = 0, 
                                MaxLen = 4000,
                                LabelTextId = "Text_Editor_UnitAccount_Description",
                                ToolTipTextId = "Text_Editor_UnitAccount_Description_ToolTip" 
                            } 
                        },
                        new SimpleClientEditorFieldDescription(){ 
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", 
                            FieldName = "StandardType", 
                            FieldName_IsSpecified = "StandardTypeSpecified", 
                            TSValueTypeName = "M3.Shared.Items.TSEnum", 
                            ValueDescription = new EnumValueDescription() { 
                                ToolTip = "toolTip", 
                                Label = "Kontotyp", 
                                Hidden = false, 
                                Nullable = false,
                                Values = new List<String>(LocalizedEnum.GetNames(typeof(StandardAccountType))),
                                ValueIdentifiers = new List<String>(LocalizedEnum.GetIdentifiers(typeof(StandardAccountType))),
                                LabelTextId = "Text_Editor_UnitAccount_StandardType",
                                ToolTipTextId = "Text_Editor_UnitAccount_StandardType_ToolTip"
                            } 
                        },
                        new SimpleClientEditorFieldDescription() { 
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", 
                            FieldName = "IsPrivileged",
                            FieldName_IsSpecified = "IsPrivilegedSpecified",
                            TSValueTypeName = "M3.Shared.Items.TSBool", 
                            ValueDescription = new BoolValueDescription() { 
                                Label = "Visas endast för användare med höjd kontobehörighet",
                                ToolTip = "Om vald visas kontot endast för användare med höjd\r\nbehörighet att läsa konton.\r\n\r\nKontot visas ej på TimeR.", 
                                Default = new TSBool(false),
                                LabelTextId = "Text_Editor_UnitAccount_IsPrivileged",
                                ToolTipTextId = "Text_Editor_UnitAccount_IsPrivileged_ToolTip"
                            } 
                        },
                        new SimpleClientEditorFieldDescription() { 
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", 
                            FieldName = "LockedByAttest",
                            FieldName_IsSpecified = "LockedByAttestSpecified",
                            TSValueTypeName = "M3.Shared.Items.TSBool", 
                            ValueDescription = new BoolValueDescription() { 
                                Label = "Kontot låses av attest",
                                ToolTip = "Anger om kontot kontrolleras då attesterade dag räknas om.", 
                                Default = new TSBool(false),
                            } 
                        }                        
                    }
                }
            },
                ChildEditors = new List<ReferenceValueDescription>(),
                DetailedChildEditors = new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>(){
                    new ActionDescription(){
                        // All four actions set ActOnPreloaded. They cover save, new, delete and
                        // reload in that order.
                        ActOnPreloaded = true, Label = "Spara konto",LabelTextId="Text_Editor_UnitAccount_Save", 
                        Group = ActionDescription.ActionGroup.Save
                    },
                    new ActionDescription() { 
                        Label = "Nytt konto", LabelTextId = "Text_Editor_UnitAccount_New", ActOnPreloaded = true, 
                        Group = ActionDescription.ActionGroup.New, 
                        ConstructionRelations = new List<ConstructionRelation>(){
                            new ConstructionRelation(){ 
                                // The New action's construction relation points at this editor's
                                // own componentUri and carries an empty relation list.
                                Uri = componentUri, ListRelations = new List<Relation>()
                            }
                        } 
                    },
                    new ActionDescription() { Label = "Ta bort", LabelTextId = "Text_Editor_UnitAccount_Delete", ActOnPreloaded=true, Group=ActionDescription.ActionGroup.Delete},
                    new ActionDescription() { Label = "Ångra", LabelTextId = "Text_Editor_UnitAccount_Reload", ActOnPreloaded = true, 
                        Group = ActionDescription.ActionGroup.Reload 
                    }
                }
            }.CreateItemDescription();

        }

    }
}
