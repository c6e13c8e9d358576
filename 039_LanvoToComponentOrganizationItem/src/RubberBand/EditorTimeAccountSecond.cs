/*
 * Describes a read-only style client editor for accounts held in an AccountDomain returned by an
 * IBocifService. Create fills in a SimpleClientEditor and converts it with CreateItemDescription,
 * so each call yields a fresh description bound to the given component URI, domain name, account
 * mode and attest default. Two Get service descriptions share the same service parameters. The
 * first narrows the fetched domain to one account by id through IteratorPredicate; the second
 * lists accounts through the iterator that the AccountMode picks. New items are filled in by
 * NewDefaultValues before editing, and the field group below lists the account fields with their
 * labels and text ids.
 */
namespace LanvoTo.Component.Organization.Items.RubberBand
{
    using PRITANEX.Shared.Items;
    using System.Collections.Generic;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.Items.Rubberband;
    using LanvoTo.Transformations;

    public class EditorTimeAccountSecond
    {
        /// <summary>
        /// Selects the listing iterator in Create: Both maps to IteratorBoth and Time maps to
        /// IteratorTime; any other value, Unit included, falls through to IteratorUnit.
        /// </summary>
        public enum AccountMode
        {
            Unit, Time, Both
        }

        /// <summary>
        /// Scans every group of the fetched domain and yields each item whose internal id equals
        /// the predicate account's internal id, comparing via ToInternalId on both sides. Matches
        /// come out in group order, then item order, and an id found in two groups is yielded
        /// twice. As an iterator, the casts run only on the first MoveNext, not when the method is
        /// called. A result that is not an AccountDomain throws InvalidCastException. A predicate
        /// that is not an Account becomes null through the as cast, and reading its Id then throws
        /// NullReferenceException.
        /// </summary>
        public static IEnumerable<object> IteratorPredicate(object resourcePredicate, object result)
        {
            var timeAccount = resourcePredicate as Account;
            var domain = (AccountDomain)result;
            foreach (var group in domain.Groups)
            {
                foreach (var account in group.Items)
                {
                    if (account.Id.ToInternalId() == timeAccount.Id.ToInternalId())
                    {
                        yield return account;
                    }
                }
            }
        }

        /// <summary>
        /// Walks every group and yields only items that are TimeAccount, or a type derived from it,
        /// in group order, then item order. An empty domain or empty groups give an empty sequence.
        /// A non-AccountDomain result throws InvalidCastException on first enumeration.
        /// </summary>
        public static IEnumerable<object> IteratorTime(object result)
        {
            var domain = (AccountDomain)result;
            foreach (var group in domain.Groups)
            {
                foreach (var account in group.Items)
                {
                    if (account is TimeAccount)
                    {
                        yield return account;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as IteratorTime, but yields only items that are UnitAccount, or derived from
        /// it. The type test is independent of IteratorTime's, so an item that is neither kind is
        /// returned by neither of them.
        /// </summary>
        public static IEnumerable<object> IteratorUnit(object result)
        {
            var domain = (AccountDomain)result;
            foreach (var group in domain.Groups)
            {
                foreach (var account in group.Items)
                {
                    if (account is UnitAccount)
                    {
                        yield return account;
                    }
                }
            }
        }

        /// <summary>
        /// Yields every item of every group with no type filter, so its output is the combined
        /// contents of IteratorTime and IteratorUnit plus any item of another Account type.
        /// </summary>
        public static IEnumerable<object> IteratorBoth(object result)
        {
            var domain = (AccountDomain)result;
            foreach (var group in domain.Groups)
            {
                foreach (var account in group.Items)
                {
                    yield return account;
                }
            }
        }

        private static ToItemName itemNameDelegate;

        /// <summary>
        /// componentUri is used twice: as the editor's own URI and as the construction relation of
        /// the New action, so a new account is built through this same editor. accountDomain is
        /// captured by both Parameters lambdas, and accountMode is read once here to fix the
        /// listing iterator. defaultValueLockedByAttest is captured by NewDefaultValues.
        /// </summary>
        public static SimpleClientEditor Create(string componentUri, AccountMode accountMode, string accountDomain, DefaultValueLockedByAttest defaultValueLockedByAttest)
        {
            // ItemName casts the resource to Account and joins Group and Name with " - "; for
            // example, Group "Admin" and Name "Travel" display as "Admin - Travel". A resource
            // that is not an Account throws InvalidCastException.
            return new SimpleClientEditor
            {
                ComponentUri = componentUri,
                Caption = "Tidkonto",
                CaptionTextId = "Text_Editor_TimeAccountSecond_Caption",
                DescriptionName = new ValueDescription { Key = "Name", Label = "Not Used", Nullable = false, ToolTip = "Tool Tip" },
                ItemName = (r) => new TSString(((Account)r).Group + " - " + ((Account)r).Name),

                ServiceGets = new[] { new ServiceDescriptionGet
                {
                    // Both Get descriptions ignore their resourcePredicate argument and always
                    // request the whole domain with OrganizationIdentifier.Default, the
                    // accountDomain string, ViewPeriod.Always and the same path string. Selecting
                    // a single account is left to IteratorPredicate, which works on the returned
                    // domain rather than on the request.
                    Interface = typeof(IBocifService<AccountDomain>),
                    Parameters = (resourcePredicate) => new object[] {OrganizationIdentifier.Default, accountDomain ,ViewPeriod.Always , "accountgroup/account/SubAccountGroup"  },
                    ArgumentFieldDescriptions = new[]
                                                         {
                                                            new SimpleClientEditorFieldDescription
                                                            {
                                                                // The single argument field is the hidden identity
                                                                // Id of an Account, the value IteratorPredicate
                                                                // compares against items in the fetched domain.
                                                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
                                                                FieldName = "Id", TSValueTypeName = "M3.Shared.Items.TSIdent",
                                                                ValueDescription = new IdentValueDescription
                                                                {
                                                                    Hidden = true,
                                                                    IsIdentity = true
                                                                }
                                                            }
                                                         },

                                                    FieldPath = new FieldDescription {ResourceType = typeof(Account)},
                                                    MethodName = "Get",
                                                    GetIteratorPredicate = IteratorPredicate
                                                                                        },
                                                new ServiceDescriptionGet()
                                                                            {   Interface = typeof(IBocifService<AccountDomain>),
                                                                                Parameters = (resourcePredicate) => new object[] {OrganizationIdentifier.Default, accountDomain ,ViewPeriod.Always , "accountgroup/account/SubAccountGroup"  },
                                                                                FieldPath = new FieldDescription {ResourceType = typeof(Account)},
                                                                                MethodName = "Get",
                                                                                GetIterator = accountMode == EditorTimeAccountSecond.AccountMode.Both ? IteratorBoth : (accountMode == EditorTimeAccountSecond.AccountMode.Time ? IteratorTime : IteratorUnit)
                                                                            },
                                                        },
                ServiceDescriptionDelete = new ServiceDescriptionDelete { Interface = null, MethodName = "Borde inte användas", Parameters = null },  
                ServiceDescriptionAdd = new ServiceDescriptionAdd { Interface = null, MethodName = "Borde inte användas", Parameters = null },
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate { Interface = null, MethodName = "Borde inte användas.", Parameters = null },

                NewDefaultValues = (o) =>
                {
                    // The as cast yields null for anything that is not a TimeAccount, so the
                    // assignment on the next line would then throw NullReferenceException.
                    var account = o as TimeAccount;
                    // Name and Group are set to empty strings rather than null, so ItemName shows
                    // a new account as " - " until both are filled in.
                    account.Name = "";
                    account.Group = "";
                    // Resolution starts at None. Its field below is hidden, so this default is the
                    // value that stays unless it is set elsewhere.
                    account.Resolution = TimeAccountResolution.None;
                    // Each defaulted value is paired with its Specified flag set to true. These
                    // flags are the ones the field descriptions name through
                    // FieldName_IsSpecified.
                    account.ResolutionSpecified = true;
                    // A new account starts as not privileged, matching the false Default declared
                    // on the IsPrivileged field.
                    account.IsPrivileged = false;
                    account.IsPrivilegedSpecified = true;
                    // StandardType starts at Unknown, which the user can change through the enum
                    // field listed below.
                    account.StandardType = StandardAccountType.Unknown;
                    account.StandardTypeSpecified = true;
                    // Only DefaultValueLockedByAttest.NotLockedByAttest gives false; every other value of the
                    // setting gives true. This differs from the field's own Default of false
                    // below, so a new account takes the domain setting, not the field default.
                    account.LockedByAttest = defaultValueLockedByAttest == DefaultValueLockedByAttest.NotLockedByAttest ? false : true;
                    // Setting the Specified flag last keeps LockedByAttest consistent with the
                    // other defaulted fields, which all carry a true flag.
                    account.LockedByAttestSpecified = true;
                    // The same instance that was passed in is changed in place and returned, so
                    // the caller's object and the result are one object.
                    return account;
                },

                ResourceTypeName = typeof(LanvoTo.WebTime.Bocif.TimeAccount).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // The single group holds seven fields. Id and Resolution are hidden; Name,
                        // Description, StandardType, IsPrivileged and LockedByAttest are shown.
                        // Resolution is declared against TimeAccount, and the rest against
                        // Account. The enum fields build their Values and ValueIdentifiers lists
                        // from LocalizedEnum on the same enum type, so each value's name and
                        // identifier come from the same source.
                        GroupName = "Gruppnamn för tidkonton[s]",
                        ToolTip = "Tooltip för tidkonton[s]",
                        GroupNameTextId = "Text_Editor_TimeAccountSecond_GroupName",
                        ToolTipTextId = "Text_Editor_TimeAccountSecond_GroupName_ToolTip",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                             new SimpleClientEditorFieldDescription
                            {
                                // Id is the hidden identity field. Name and Description are also
                                // marked IsIdentity, and both carry a maximum length of 4000. Name
                                // is not nullable while Description is nullable, so only
                                // Description may be left empty as null.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", FieldName = "Id", TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new IdentValueDescription
                                {
                                    Key = "Id",
                                    Hidden = true,
                                    Label = "Hidden",
                                    ToolTip = "Hidden",
                                    IsIdentity = true
                                }
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", FieldName = "Name", TSValueTypeName = "M3.Shared.Items.TSString",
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
                                    LabelTextId = "Text_Editor_TimeAccountSecond_Name",
                                    ToolTipTextId = "Text_Editor_TimeAccountSecond_Name_ToolTip"
                                }
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", FieldName = "Description", TSValueTypeName = "M3.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                {
                                    IsIdentity = true,
                                    Key = "Description",
                                    ToolTip = "toolTip",
                                    Label = "Beskrivning",
                                    Hidden = false,
                                    Nullable = true,
                                    DefaultValue = new TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000,
                                    LabelTextId = "Text_Editor_TimeAccountSecond_Description",
                                    ToolTipTextId = "Text_Editor_TimeAccountSecond_Description_ToolTip"
                                }
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", FieldName = "StandardType", FieldName_IsSpecified = "StandardTypeSpecified", TSValueTypeName = "M3.Shared.Items.TSEnum",
                                ValueDescription = new EnumValueDescription
                                {
                                    ToolTip = "toolTip",
                                    Label = "Kontotyp",
                                    Hidden = false,
                                    Nullable = false,
                                    Values = new List<string>(LocalizedEnum.GetNames(typeof(StandardAccountType))),
                                    ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(StandardAccountType))),
                                    LabelTextId = "Text_Editor_TimeAccountSecond_StandardType",
                                    ToolTipTextId = "Text_Editor_TimeAccountSecond_StandardType_ToolTip"
                                }
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeAccount", FieldName = "Resolution", FieldName_IsSpecified = "ResolutionSpecified", TSValueTypeName = "M3.Shared.Items.TSEnum",
                                ValueDescription = new EnumValueDescription
                                {
                                    Key = "Not used",
                                    ToolTip = "toolTip",
                                    Label = "Upplösning",
                                    Hidden = true,
                                    Nullable = false,
                                    Values = new List<string>(LocalizedEnum.GetNames(typeof(TimeAccountResolution))),
                                    ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(TimeAccountResolution))),
                                    LabelTextId = "Text_Editor_TimeAccountSecond_Resolution",
                                    ToolTipTextId = "Text_Editor_TimeAccountSecond_Resolution_ToolTip"
                                }
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", FieldName = "IsPrivileged", FieldName_IsSpecified = "IsPrivilegedSpecified", TSValueTypeName = "M3.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription
                                {
                                    Label = "Visas endast för användare med höjd kontobehörighet",
                                    ToolTip = "Om vald visas kontot endast för användare med höjd\r\nbehörighet att läsa konton.\r\n\r\nKontot visas ej på TimeR.",
                                    Default = new TSBool(false),
                                    LabelTextId = "Text_Editor_TimeAccountSecond_IsPrivileged",
                                    ToolTipTextId = "Text_Editor_TimeAccountSecond_IsPrivileged_ToolTip"
                                }
                            },
                             new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Account", FieldName = "LockedByAttest", FieldName_IsSpecified = "LockedByAttestSpecified", TSValueTypeName = "M3.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription
                                {
                                    Label = "Kontot låses av attest",
                                    ToolTip = "Anger om kontot kontrolleras då attesterade dag räknas om.",
                                    Default = new TSBool(false),
                                }
                            },
                        }
                    }
                },
                ChildEditors = new List<ReferenceValueDescription>() { },
                DetailedChildEditors = new List<ReferenceValueDescription>() { },
                ActionList = new List<ActionDescription>
                {
                    new ActionDescription {
                        // All four actions act on preloaded items and differ only in their
                        // ActionGroup: Save, New, Delete and Reload. The New action's construction
                        // relation points back at componentUri with an empty relation list, so a
                        // new account is created without links to other items.
                        Label = "Spara konto",                        
                        LabelTextId = "Text_Editor_TimeAccountSecond_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Save
                    },  
                    new ActionDescription {
                        Label = "Nytt tidkonto",                        
                        LabelTextId = "Text_Editor_TimeAccountSecond_New",  ActOnPreloaded = true, Group = ActionDescription.ActionGroup.New,
                        ConstructionRelations = new List<ConstructionRelation>() { new ConstructionRelation {  Uri = componentUri,
                                                                                                ListRelations = new List<Relation>()}}
                     },
                    new ActionDescription {
                        Label = "Ta bort",                        
                        LabelTextId = "Text_Editor_TimeAccountSecond_Delete",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Delete
                    },  
                    new ActionDescription {
                        Label = "Ångra",                        
                        LabelTextId = "Text_Editor_TimeAccountSecond_Reload",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Reload
                    }
                }
            }

            .CreateItemDescription();
        }
    }
}
