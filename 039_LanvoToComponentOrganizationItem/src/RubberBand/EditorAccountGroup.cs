/*
 * Builds a declarative editor description for account group records and returns it for use as a
 * client editor. A set of static delegates supplies the identity lookup, the argument arrays for
 * the account group service calls, and filters that split a group's Items into three child lists.
 * Create wires these delegates into one description, together with a single field group, related
 * child registers and four actions. It assigns each of the three caller-supplied child editors to
 * one of the filtered Items fields. The delegates keep no state of their own and read only their
 * arguments, OrganizationIdentifier.Default and MyViewPeriod.Test.
 */
using System;
using System.Collections.Generic;

using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Component.Organization.Items.Services;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
	/// <summary>
	/// Endast redigerare
	/// Redigerare för register med kontogrupper
	/// </summary>
	public class EditorAccountGroup
	{
		/// <summary>
		/// Takes an item's identity from its value list under the key "Id", the same key the hidden
		/// identity field declares with IsIdentity set.
		/// </summary>
		private static GetIdentity selectIdentity = delegate(Item i) { return i.ValueList["Id"]; };
		/// <summary>
		/// Builds the arguments for GetAccountGroups: organization, the predicate group's Id and
		/// the view period. The predicate must be an AccountGroup, since a failed as cast gives
		/// null and reading Id then throws.
		/// </summary>
		private static ServiceParametersGet parameterizedGetAccountGroups = delegate(object resourcePredicate) { return new object[] { LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default, (resourcePredicate as AccountGroup).Id, MyViewPeriod.Test }; };

		/// <summary>
		/// Unlike the get call, which passes the whole Id, the delete call passes only element 0 of
		/// the group's Id.
		/// </summary>
		private static ServiceParametersDelete parameterizedDelete = delegate(object resource) { return new object[] { OrganizationIdentifier.Default, (resource as AccountGroup).Id[0], MyViewPeriod.Test }; };

		/// <summary>
		/// Passes the edited resource object itself as the group to create, between the
		/// organization and the view period.
		/// </summary>
		private static ServiceParametersAdd parameterizedAdd = delegate(object resource) { return new object[] { OrganizationIdentifier.Default, resource, MyViewPeriod.Test }; };

		private static ServiceParametersUpdate parameterizedUpdate = delegate(Item item, object resource)
		{
			// The item must hold a TSString under "Name"; any other value makes the as cast null
			// and the next line throws.
			TSString Name = item.ValueList["Name"] as TSString;
			// Sends Val0 when the name is flagged as changed and CurrentVal when it is not. The
			// chosen name goes before the resource in the UpdateAccountGroupByName arguments.
			string tidnamn = Name.IsChanged ? Name.Val0 : Name.CurrentVal;
			return new object[] { OrganizationIdentifier.Default, tidnamn, resource, MyViewPeriod.Test };
		};

		private static GetChildValues GetUnitAccountChildren = delegate(object r)
				{
					// A group whose Items is null yields an empty list, not null, so the child
					// editor always gets a list to show.
					List<Object> tmp = new List<Object>();
					// Keeps only UnitAccount entries. For example, Items holding two unit accounts
					// and one time account yields a list of two.
					if (!Object.ReferenceEquals((r as AccountGroup).Items, null))
						foreach (Object o in (r as AccountGroup).Items)
							if (o is UnitAccount)
								tmp.Add(o);
					return tmp;
				};

		private static GetChildValues GetChildAccountTimeSecondChildren = delegate(object r)
				{
					// Same null handling as the unit account filter, but it keeps only time
					// accounts.
					List<Object> tmp = new List<object>();
					if (!Object.ReferenceEquals((r as AccountGroup).Items, null))
						foreach (Object o in (r as AccountGroup).Items)
							if (o is TimeAccount)
							{
								TimeAccount timeAccount = o as TimeAccount;
								// Only Seconds resolution passes here, and Days accounts go to the
								// next filter. A time account with any other resolution lands in
								// neither list.
								if (timeAccount.Resolution == TimeAccountResolution.Seconds)
									tmp.Add(o);
							}
					return tmp;
				};

		private static GetChildValues GetChildAccountTimeDayChildren = delegate(object r)
				{
					List<Object> tmp = new List<object>();
					if (!Object.ReferenceEquals((r as AccountGroup).Items, null))
						foreach (Object o in (r as AccountGroup).Items)
							if (o is TimeAccount)
							{
								TimeAccount timeAccount = o as TimeAccount;
								// Mirror of the seconds filter, which it complements so that the
								// two time account lists do not overlap.
								if (timeAccount.Resolution == TimeAccountResolution.Days)
									tmp.Add(o);
							}
					return tmp;
				};

		
		/// <summary>
		/// Each call builds a new description. The three editors are not used here beyond being
		/// stored as ChildEditor on the matching Items field, in the order unit, seconds and days.
		/// </summary>
		public static SimpleClientEditor Create(SimpleClientEditor clientUnitAccount, SimpleClientEditor clientTimeSecondAccount, SimpleClientEditor clientTimeDayAccount)
		{
			SimpleClientEditor simpleClientEditorDescription = new SimpleClientEditor();
			simpleClientEditorDescription.Menu = "Redovisning/Konton";
			simpleClientEditorDescription.MenuTextId = "Text_Editor_AccountGroup_Menu";
			// The "New" action below points at this same URI, so a created record opens in this
			// register.
			simpleClientEditorDescription.ComponentUri = "LanvoTo.zalnebex.se/RubberBand/AccountGroupRegister";
			simpleClientEditorDescription.Caption = "Kontogrupp register";
			simpleClientEditorDescription.CaptionTextId = "Text_Editor_AccountGroup_Caption";
			simpleClientEditorDescription.ToolTip = "ToolTip";
			simpleClientEditorDescription.ToolTipTextId = "Text_Editor_AccountGroup_Caption_ToolTip";
			// The record's displayed description is taken from its "Name" value, which is also the
			// key of the editable name field.
			simpleClientEditorDescription.DescriptionName = new StringValueDescription() { Key = "Name" };
			
			simpleClientEditorDescription.RightsAttributes = new RightsAttribute[] { 0, RightsAttribute.Read, RightsAttribute.Edit };
			
			simpleClientEditorDescription.ItemName = null;
			simpleClientEditorDescription.GetIdentity = selectIdentity;

			// Only one get service is registered. Its parameters come from the predicate object
			// passed to parameterizedGetAccountGroups.
			simpleClientEditorDescription.ServiceGets = new ServiceDescriptionGet[]
					  {
						  new ServiceDescriptionGet()
						  {
							  Interface = typeof(IAccountGroupService),
							  Parameters = parameterizedGetAccountGroups,
							  
							  MethodName = "GetAccountGroups"
						  }
					  };
			

			simpleClientEditorDescription.ServiceDescriptionDelete = new ServiceDescriptionDelete()
			{
				Interface = typeof(IAccountGroupService),
				MethodName = "DeleteAccountGroup",
				Parameters = parameterizedDelete
			};

			
			simpleClientEditorDescription.ServiceDescriptionAdd = new ServiceDescriptionAdd()
			{
				Interface = typeof(IAccountGroupService),
				MethodName = "CreateAccountGroup",
				Parameters = parameterizedAdd
			};

			simpleClientEditorDescription.ServiceDescriptionUpdate = new ServiceDescriptionUpdate()
			{
				Interface = typeof(IAccountGroupService),
				MethodName = "UpdateAccountGroupByName",
				Parameters = parameterizedUpdate
			};

			// The field descriptions below name this type by a literal string, so that string must
			// be kept in step with this FullName.
			simpleClientEditorDescription.ResourceTypeName = typeof(AccountGroup).FullName;

			// Visuella uppgifter för kortet
			simpleClientEditorDescription.FieldGroupList = new List<SimpleClientEditorFieldGroup>(
				new SimpleClientEditorFieldGroup[] {
												   new SimpleClientEditorFieldGroup() {
														GroupName = "Kontogrupper",
														GroupNameTextId = "Text_Editor_AccountGroup_GroupName",
														ToolTip = "ToolTip",
														ToolTipTextId = "Text_Editor_AccountGroup_GroupNameToolTip",
														FieldList = new List<SimpleClientEditorFieldDescription>( 
															new SimpleClientEditorFieldDescription[]{
																new SimpleClientEditorFieldDescription {
																	// Three of these fields share the FieldName "Items".
																	// They are told apart by KeyValueList, and each uses
																	// its own filter delegate, so every child editor
																	// sees only its subset of the same list.
																	ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup",
																	FieldName = "Id",
																	TSValueTypeName = typeof(TSIdent).FullName,
																	ValueDescription = new IdentValueDescription
																	{
																		Key = "Id",
																		Hidden = true,
																		Label = "Hidden", 
																		ToolTip = "Hidden", 
																		IsIdentity = true
																	}																	
																},
																new SimpleClientEditorFieldDescription { 
																	ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup",  
																	FieldName = "Name", 
																	TSValueTypeName = typeof(TSString).FullName,
																	ValueDescription = new StringValueDescription
																	{
																		Key = "Name",
																		Label = "Namn", LabelTextId = "Text_Editor_AccountGroup_Name",
																		ToolTip = "Ange kontogruppens namn.", ToolTipTextId = "Text_Editor_AccountGroup_Name_ToolTip",
																		DefaultValue = new TSString(""),
																		MaxLen = 4000, 
																		MinLen = 0
																	}
																},
																new SimpleClientEditorFieldDescription { 
																	ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup", 
																	FieldName = "Items", 
																	TSValueTypeName = typeof(TSItemList).FullName, 
																	KeyValueList = "Items", 
																	GetChildValues = GetUnitAccountChildren, 
																	ChildEditor = clientUnitAccount, 
																	ValueDescription = new ReferenceValueDescription
																	{
																		Hidden = true, 
																		Predicate = new PredicateCollection()
																	} 
																},
																new SimpleClientEditorFieldDescription { 
																	ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup", 
																	FieldName = "Items", 
																	TSValueTypeName = typeof(TSItemList).FullName, 
																	KeyValueList = "Items-Time", 
																	GetChildValues = GetChildAccountTimeSecondChildren, 
																	ChildEditor = clientTimeSecondAccount, 
																	ValueDescription = new ReferenceValueDescription
																	{
																		Key="Items-Time",
																		Hidden = true, 
																		Predicate = new PredicateCollection()
																	} 
																},
																new SimpleClientEditorFieldDescription { 
																	ResourceTypeName = "LanvoTo.WebTime.Bocif.AccountGroup", 
																	FieldName = "Items", 
																	TSValueTypeName = typeof(TSItemList).FullName, 
																	KeyValueList = "Items-Time-Day", 
																	GetChildValues = GetChildAccountTimeDayChildren, 
																	ChildEditor = clientTimeDayAccount, 
																	ValueDescription = new ReferenceValueDescription
																	{
																		Key="Items-Time-Day",
																		Hidden = true, 
																		Predicate = new PredicateCollection()
																	} 
																}
															}
														) 
													}	
												}
			);
			
			// Register för att göra redigeraren till en rubberbandredigerare
			simpleClientEditorDescription.ChildEditors = new System.Collections.Generic.List<PRITANEX.Shared.Items.ReferenceValueDescription>();

			// Each child register is tied to this group by matching the group's "Id" to the
			// child's "fk_accountGroup". Their KeyValueList values "Items" and "Items-Time" are
			// the same ones used by the field descriptions above.
			simpleClientEditorDescription.DetailedChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[] {
														new ReferenceValueDescription
															{
																Uri = "LanvoTo.zalnebex.se/RubberBand/UnitAccountRegister",
																Key = "Id",
																KeyValueList = "Items",
																One2Many = true,
																Predicate = new PredicateCollection(new Relation("Id", "fk_accountGroup"))
															},
														new ReferenceValueDescription 
															{
																Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
																Key="Id", 
																KeyValueList = "Items-Time", 
																One2Many = true,
																Predicate = new PredicateCollection(new Relation("Id", "fk_accountGroup")) 
															}															   
														});
			
			
			// Action
			simpleClientEditorDescription.ActionList = new List<ActionDescription>(
				new ActionDescription[] {
										new ActionDescription
										{
											// The four actions are placed in the Final, Create,
											// Delete and Refresh groups. The Delete and Update
											// service descriptions above hold the matching service
											// calls.
											Label = "Spara Kontogrupp",
											LabelTextId = "Text_Editor_AccountGroup_Save",
											Group = ActionDescription.ActionGroup.Final											
										},
										new ActionDescription
										{
											Label = "New (Kontogrupp)",
											LabelTextId = "Text_Editor_AccountGroup_New",
											Group = ActionDescription.ActionGroup.Create, 
											ConstructionRelations = new List<ConstructionRelation>(new ConstructionRelation[] 
											{ 
												new ConstructionRelation
												{
													// The new record is built from this same register
													// with an empty relation list, so nothing from the
													// current record is copied into it.
													Uri="LanvoTo.zalnebex.se/RubberBand/AccountGroupRegister", 
													ListRelations = new List<Relation>() 
												} 
											})
										},
										new ActionDescription
										{
											Label = "Ta bort",
											LabelTextId = "Text_Editor_AccountGroup_Delete",
											Group = ActionDescription.ActionGroup.Delete
										},
										new ActionDescription
										{
											Label = "Ångra",
											LabelTextId = "Text_Editor_AccountGroup_Reload", 
											Group = ActionDescription.ActionGroup.Refresh
										}
										
									}
				);

			// The caller receives what CreateItemDescription returns, not the description
			// assembled above.
			SimpleClientEditor itemDescription = simpleClientEditorDescription.CreateItemDescription();
			return itemDescription;
		}
	}
}
