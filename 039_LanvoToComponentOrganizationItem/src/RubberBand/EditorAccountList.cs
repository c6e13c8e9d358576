using System;
using System.Collections;
using System.Collections.Generic;
using PRITANEX.Logger;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
	/// <summary>
	/// Defines the editor component for the "Account" editor. This editor is for "readonly"
	/// account, which means that it may be used to "read" an account, but it may not be used
	/// to save or otherwise modify properties on an account. 
	/// </summary>
	public class EditorAccountList
	{
		/// <summary>
		/// Create an iterator method for accounts, viz. we want to iterate through the Account objects
		/// contained in AccountGroup
		/// </summary>
		/// <param name="accountGroup">The account group</param>
		/// <returns>The iterator. May be empty, but not <c>null</c></returns>
		private static IEnumerable<object> EnumerateAccountsInAccountGroup(AccountGroup accountGroup)
		{
			// Loop over all subgroups, and enumerate account through each subgroup using recursion
			foreach (AccountGroup subAccountGroup in accountGroup.SubGroups)
			{
				// Accounts from subgroups come first, depth-first, before this group's own items.
				// So the order is deepest groups first, then parents.
				foreach (Account account in EnumerateAccountsInAccountGroup(subAccountGroup))
				{
					yield return account;
				}
			}
			// Enumerate all accounts directly contained in this account group. 
			foreach (Account account in accountGroup.Items)
			{
				// A group with no subgroups and no items yields nothing. The enumeration is then
				// empty, not null.
				yield return account;
			}
		}
		
		/// <summary>
		/// A service iterator method that install an iterator over all Account objects that
		/// are inside an AccountDomain - AccountGroup - Account hierarchy
		/// </summary>
		/// <param name="result">An array containing AccountDomain objects</param>
		/// <returns>The iterator</returns>
		public static IEnumerable<object> IteratorPredicate(object resourcePredicate, object result)
		{
			// The predicate is the account already chosen. Its id is compared with each candidate
			// below, so the chosen account is left out of this lookup.
			Account accountPredicate = resourcePredicate as Account;
			// For each account domain, enumerate all accounts in all account groups in that domain
			// Filter out accounts with exactly the same id as the predicate.
			foreach (AccountDomain accountDomain in (AccountDomain[]) result)
			{
				// Only accounts reached through a domain's groups are returned. The domains
				// themselves are not yielded.
				foreach (AccountGroup accountGroup in accountDomain.Groups)
				{
					foreach (Account account in EnumerateAccountsInAccountGroup(accountGroup))
					{
						// Accounts are compared by their internal id, so two ids that map to the
						// same internal id count as equal, and that account is skipped. Every
						// other account is returned, including duplicates found in more than one
						// group.
						if (LanvoTo.Transformations.IdentifierTransformations.ToInternalId(account.Id) != LanvoTo.Transformations.IdentifierTransformations.ToInternalId(accountPredicate.Id))
						{
							// The domain label is set on a shallow copy, so the account held in
							// the result array keeps its own Domain value.
							Account tmpCopy = account.ShallowCopy(account);
							if( accountDomain.Name.Equals( AccountDomain.ReservedTimeAccountDomain ) )
							{
								tmpCopy.Domain = "TidDomän";
							}
							else
							{
								tmpCopy.Domain = accountDomain.Name;
							}
							yield return tmpCopy;
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// A service iterator method that install an iterator over all Account objects that
		/// are inside an AccountDomain - AccountGroup - Account hierarchy
		/// </summary>
		/// <param name="result">An array containing AccountDomain objects</param>
		/// <returns>The iterator</returns>
		public static IEnumerable<object> IteratorBothIncludeTimeAccounts(object result)
		{
			// Returns the same enumeration as IteratorBoth with the flag set to true. It is given
			// as a GetIterator delegate in Create.
			return IteratorBoth(true, result);
		}

		
		/// <summary>
		/// A service iterator method that install an iterator over all Account objects that
		/// are inside an AccountDomain - AccountGroup - Account hierarchy
		/// </summary>
		/// <param name="result">An array containing AccountDomain objects</param>
		/// <returns>The iterator</returns>
		public static IEnumerable<object> IteratorBothExcludeTimeAccounts(object result)
		{
			// Returns the same enumeration as IteratorBoth with the flag set to false. It is given
			// as a GetIterator delegate in Create.
			return IteratorBoth(false, result);
		}
		
		
		/// <summary>
		/// A service iterator method that install an iterator over all Account objects that
		/// are inside an AccountDomain - AccountGroup - Account hierarchy
		/// </summary>
		/// <param name="result">An array containing AccountDomain objects</param>
		/// <returns>The iterator</returns>
		private static IEnumerable<object> IteratorBoth(bool includeTimeAccounts, object result)
		{
			// For each account domain, enumerate all accounts in all account groups in that domain
			foreach (AccountDomain accountDomain in (AccountDomain[]) result)
			{
				if (!includeTimeAccounts && accountDomain.Name.Equals( AccountDomain.ReservedTimeAccountDomain ))
					continue;
				foreach (AccountGroup accountGroup in accountDomain.Groups)
				{
					foreach (Account account in EnumerateAccountsInAccountGroup(accountGroup))
					{
						Account tmpCopy = account.ShallowCopy(account);
						// The reserved time-account domain gets a fixed label in place of its own
						// name. This happens whatever Domain the account already had.
						if( accountDomain.Name.Equals( AccountDomain.ReservedTimeAccountDomain ) )
						{
							tmpCopy.Domain = "TidDomän";
						}
						else 
						{
							// Outside the reserved domain, a Domain value the account already has
							// is kept. The domain name is used only when Domain is null or empty.
							// This differs from IteratorPredicate, which always overwrites Domain.
							if (string.IsNullOrEmpty(tmpCopy.Domain))
								tmpCopy.Domain = accountDomain.Name;
						}
						yield return tmpCopy;
					}
				}
			}
		}		
		
		/// <summary>
		/// Create a read-only rubber band editor for accounts. 
		/// </summary>
		/// <param name="componentUri">Always "LanvoTo.Component.Organization"</param>
		/// <returns>The item description</returns>
		public static SimpleClientEditor Create(bool includeTimeAccounts, string componentUri)
		{
			// Create an editor that chooses accounts (either from a library/list or through an edit control)
			SimpleClientEditor result = new SimpleClientEditor();
			result.ComponentUri = componentUri;
			result.Caption = "Konto";
			result.CaptionTextId = "Text_Editor_AccountReadonly_Caption";
			result.ToolTipTextId = "Text_Editor_AccountReadonly_Caption_ToolTip";
			result.DescriptionName = new ValueDescription { Key = "Name", Label="Not Used", Nullable= false, ToolTip="Tool Tip" };
			// Shown as "Domain-Group - Name". The Domain part is the label set by the iterators,
			// so the reserved domain shows its fixed label here.
			result.ItemName = (r) => new TSString(((Account) r).Domain + "-" + ((Account) r).Group + " - " + ((Account) r).Name);
			result.ServiceGets = new ServiceDescriptionGet[]
			{
				new ServiceDescriptionGet
				{
					// Both lookups call GetAll on the AccountDomain service with the same
					// parameters. They differ only in the iterator that turns the returned domains
					// into accounts.
					Interface = typeof(IBocifService<AccountDomain>),
					Parameters = (resourcePredicate) => new object[] { OrganizationIdentifier.Default, ViewPeriod.Always, "accountgroup/SubAccountGroup|accountgroup/account/SubAccountGroup" },
					ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[]
					{
						new SimpleClientEditorFieldDescription
						{
							// The argument is the Id field of an Account, marked hidden and as the
							// identity. This is what IteratorPredicate receives as
							// resourcePredicate.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
							FieldName = "Id",
							TSValueTypeName = "M3.Shared.Items.TSIdent",
							ValueDescription = new IdentValueDescription { Hidden = true, IsIdentity = true },
						}
					},
					FieldPath = new FieldDescription { ResourceType = typeof(Account) },
					MethodName = "GetAll",
					GetIteratorPredicate = IteratorPredicate,
				},
				new ServiceDescriptionGet
					{
						Interface = typeof(IBocifService<AccountDomain>),
						Parameters = (resourcePredicate) => new object[] { OrganizationIdentifier.Default, ViewPeriod.Always, "accountgroup/SubAccountGroup|accountgroup/account/SubAccountGroup" },
						FieldPath = new FieldDescription { ResourceType = typeof(Account) },
						MethodName = "GetAll",
						GetIterator = includeTimeAccounts ? new GetIterator(IteratorBothIncludeTimeAccounts) : new GetIterator(IteratorBothExcludeTimeAccounts),
					},
			};
			
			// Must name the same Account type as the field descriptions below, since each field
			// names its resource type as a string.
			result.ResourceTypeName = "LanvoTo.WebTime.Bocif.Account";
			
			// Create a list of field descriptions used in the second stage of the new editor
			result.FieldGroupList = new List<SimpleClientEditorFieldGroup>
			{
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Gruppnamn för konton", ToolTip = "Tooltip för konton", 
					GroupNameTextId = "Text_Editor_AccountReadonly_GroupName",
					ToolTipTextId = "Text_Editor_AccountReadonly_GroupName_ToolTip",
					Collapsed = false,
					FieldList = new List<SimpleClientEditorFieldDescription>
					{
						new SimpleClientEditorFieldDescription // The Id field 
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
							FieldName = "Id",
							TSValueTypeName = "M3.Shared.Items.TSIdent",
							ValueDescription = new IdentValueDescription { Key = "Id", Hidden = true, Label = "Hidden", ToolTip = "Hidden", IsIdentity = true },
						},
						new SimpleClientEditorFieldDescription // The Name field with reasonable settings 
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
							FieldName = "Name",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								IsIdentity = true, Key = "Name", ToolTip = "toolTip", Label = "Namn tidkonto", Hidden = false, 
								Nullable = false, DefaultValue = new TSString("defaultValue"), MinLen = 0, MaxLen = 4000, 
								LabelTextId = "Text_Editor_AccountReadonly_Name",
								ToolTipTextId = "Text_Editor_AccountReadonly_Name_ToolTip"
							},
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.Account",
							FieldName = "StandardType",
							FieldName_IsSpecified = "StandardTypeSpecified",
							TSValueTypeName = "M3.Shared.Items.TSEnum",
							ValueDescription = new EnumValueDescription
							{
								ToolTip = "toolTip", Label = "Kontotyp", Hidden = false, Nullable = false, 
								Values = new List<string>(LocalizedEnum.GetNames(typeof(StandardAccountType))),
								ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(StandardAccountType))),
								LabelTextId = "Text_Editor_AccountReadonly_StandardType",
								ToolTipTextId = "Text_Editor_AccountReadonly_StandardType_ToolTip"},
						},
					}
				}
			};
			// The editor is read-only. Empty lists give it no child editors and no actions, so
			// accounts can be picked but not saved or changed.
			result.ChildEditors = new List<ReferenceValueDescription>();
			result.DetailedChildEditors = new List<ReferenceValueDescription>();
			result.ActionList = new List<ActionDescription>();
				
			// Create the item description using recursion and other magic performed in ItemDescription
			return result.CreateItemDescription();
		}
	}
}
