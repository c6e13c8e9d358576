/*
 * Builds the descriptor for an editor of organisational units. Create fills a SimpleClientEditor
 * whose get, delete, add and update services all target IOrganizationalUnitService, then returns
 * the result of CreateItemDescription on it. The static delegates above it are plugged into that
 * descriptor; each builds an argument array for one service method, starting with
 * OrganizationIdentifier.Default and ending with Services.MyViewPeriod.Test. Results of the get
 * call go through Iterator, which first links nested units back to their parents and then yields
 * the top-level units. Field, child-editor and action descriptions connect units to each other and
 * to other registers through Relation pairs on Id.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
	/// <summary>
	/// Generates the editor for organisation enties.
	/// </summary>
	public class EditorOrganizationalUnitLight
	{
		/// <summary>
		/// Gives the editor a display name for an item by casting it to OrganizationalUnit and
		/// wrapping its Name in a TSString.
		/// </summary>
		static ToItemName _xmlName = r => new PRITANEX.Shared.Items.TSString(((OrganizationalUnit)r).Name);
		/// <summary>
		/// Reads the identity of an item from the "Id" entry of its ValueList, matching the Key of
		/// the hidden identity field declared in Create.
		/// </summary>
		static GetIdentity _Identity = (i) => { return i.ValueList["Id"]; };
		/// <summary>
		/// Builds the argument array for GetOrganizationalUnitDescendants. The parent identifier is
		/// filled only when the resource is an OrganizationalUnit whose ParentUnit holds an
		/// OrganizationalUnit with a non-null Id; in every other case it stays null.
		/// </summary>
		static ServiceParametersGet _parametersGet = resourcePredicate =>
		{
			// Stays null unless every check below passes and the id conversion yields a value.
			Identifier parentIdentifier = null;
			var v = resourcePredicate as OrganizationalUnit;
			// Uses "is", so subclasses of OrganizationalUnit also count as a parent here; the add
			// builder below compares exact types instead.
			if ((v != null) && (v.ParentUnit != null) && (v.ParentUnit.Item is OrganizationalUnit) && (((OrganizationalUnit)v.ParentUnit.Item).Id != null))
			{
				// Converts the parent's Id to a nullable internal number; a result without a value
				// leaves parentIdentifier null.
				var parentId = IdentifierTransformations.ToInternalId(((OrganizationalUnit)v.ParentUnit.Item).Id);
				// The Identifier is built with a null first argument and the number as text, e.g.
				// a parent id converted to 17 becomes "17".
				if (parentId.HasValue == true)
					parentIdentifier = new Identifier(null, parentId.ToString());
			}


			// Three elements in fixed order: organisation, optional parent, view period.
			return new object[] { OrganizationIdentifier.Default, parentIdentifier, Services.MyViewPeriod.Test }; 
		};

		/// <summary>
		/// Parameters for deleting a unit.
		/// </summary>
		static ServiceParametersDelete _parametersDelete = resource => new object[] { OrganizationIdentifier.Default, ((OrganizationalUnit)resource).Id[0], Services.MyViewPeriod.Test };

		/// <summary>
		/// Builds the argument array for CreateOrganizationalUnit, adding the resource itself
		/// between the parent identifier and the view period.
		/// </summary>
		static ServiceParametersAdd _parametersAdd = resource =>
		{
			var organisationUnit = resource as OrganizationalUnit;
			Identifier parentIdentifier = null;
			// Requires the parent item's runtime type to be exactly OrganizationalUnit; subclasses
			// and empty parents leave the parent identifier null.
			if ((organisationUnit.ParentUnit != null) && (organisationUnit.ParentUnit.Item != null) && (organisationUnit.ParentUnit.Item.GetType() == typeof(OrganizationalUnit)))
				parentIdentifier = IdentifierTransformations.ToInternalIdentifier((organisationUnit.ParentUnit.Item as OrganizationalUnit).Id);
		
	
			// Four elements in fixed order: organisation, optional parent, the new unit, view
			// period.
			return new object[] { OrganizationIdentifier.Default, parentIdentifier, resource, Services.MyViewPeriod.Test }; 
		};
		
		/// <summary>
		/// Builds the argument array for UpdateOrganizationalUnit; the parent slot is always a null
		/// Identifier and the item argument is not used.
		/// </summary>
		static ServiceParametersUpdate _parametersUpdate = (item, resource) => new object[] { OrganizationIdentifier.Default, (Identifier)null , resource, Services.MyViewPeriod.Test };
		
		/// <summary>
		/// Prepares a freshly created unit before editing by giving it a new Subsidiary, so the
		/// "Subsidiary.Name" field path has an object under it.
		/// </summary>
		static NewDefaultValues _newSatan = r =>
		{
			var organizationalUnit = r as OrganizationalUnit;
			organizationalUnit.Subsidiary = new Subsidiary();
			
			// Returns the same instance it changed, not a copy.
			return organizationalUnit;
		};

		/// <summary>
		/// Create a tree out of a list (result).
		/// </summary>
		public static IEnumerable<object> Iterator(object result)
		{
			// The service result is expected to be an array of top-level OrganizationalUnit
			// objects whose descendants hang under SubUnits.
			var i = result as OrganizationalUnit[];

			// Because this is an iterator method, the parent linking runs only when enumeration
			// starts, and then before the first unit is yielded.
			FillParentIterator(null, i);
			// Only the top-level entries are yielded; nested units stay reachable through
			// SubUnits, now with their ParentUnit set.
			foreach (var ou in i)
			{
				yield return ou;
			}
		}


		/// <summary>
		/// Walks the unit tree depth first and gives each nested unit a back link to the unit that
		/// contains it. Passing null as parent leaves the top-level units unlinked. Recursion depth
		/// equals the depth of the tree.
		/// </summary>
		public static void FillParentIterator(LanvoTo.WebTime.Bocif.OrganizationalUnit parent, LanvoTo.WebTime.Bocif.OrganizationalUnit[] subUnits)
		{
			foreach (var organizationalUnit in subUnits)
			{
				// A unit that already has a ParentUnit keeps it; only missing links are filled.
				// For a tree A containing B containing C, with no links yet, B gets A and C gets
				// B, while A stays without a parent.
				if ((!object.ReferenceEquals(parent, null)) && (organizationalUnit.ParentUnit == null))
				{
					// Wraps the containing unit in an OrganizationalUnitOrRoot, the same wrapper
					// whose Item the parameter builders later read.
					organizationalUnit.ParentUnit = new OrganizationalUnitOrRoot(parent);
				}

				// Units with a null SubUnits array are leaves and end the recursion for that
				// branch.
				if (organizationalUnit.SubUnits != null)
					FillParentIterator(organizationalUnit, organizationalUnit.SubUnits);
			}
		}

		/// <summary>
		/// Creates the editor directives.
		/// </summary>
		/// <returns></returns>
		public static SimpleClientEditor Create()
		{
			#region Declaration

			// The declaration connects the static delegates to the services, describes the fields
			// in two groups, the linked child registers and the available actions.
			SimpleClientEditor simpleClientEditor = new SimpleClientEditor()
			{
				Menu = "Organisation/Organisation",
				ComponentUri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitLightRegister",
				Caption = "Organisationsregister",
				ToolTip = "ToolTip",
				MenuTextId = "Text_Editor_OrganizationalUnitLight_Menu",
				CaptionTextId = "Text_Editor_OrganizationalUnitLight_Caption",
				ToolTipTextId = "Text_Editor_OrganizationalUnitLight_Caption_ToolTip",
				DescriptionName = new StringValueDescription() { Key = "Name" },
				RightsAttributes = new LanvoTo.WebTime.Bocif.RightsAttribute[] { LanvoTo.WebTime.Bocif.RightsAttribute.OrganizationalUnit_Read, RightsAttribute.OrganizationalUnit_Read },
				ItemName = _xmlName,
				GetIdentity = _Identity,
				ServiceGets = new ServiceDescriptionGet[]
					{ 
						new ServiceDescriptionGet() 
						{ 
							// The get call returns the descendants of a unit; Iterator turns its
							// array result into the linked sequence of units the editor works
							// with.
							Interface = typeof(IOrganizationalUnitService),
							Parameters = _parametersGet,
							MethodName = "GetOrganizationalUnitDescendants",
							GetIterator = Iterator,
						}
					},

					ServiceDescriptionDelete = new ServiceDescriptionDelete()
					{
						Interface = typeof(IOrganizationalUnitService),
						MethodName = "DeleteOrganizationalUnit",
						Parameters = _parametersDelete
					},

					ServiceDescriptionAdd = new ServiceDescriptionAdd()
					{
						Interface = typeof(IOrganizationalUnitService),
						MethodName = "CreateOrganizationalUnit",
						Parameters = _parametersAdd
					},

					ServiceDescriptionUpdate = new ServiceDescriptionUpdate()
					{
						Interface = typeof(IOrganizationalUnitService),
						MethodName = "UpdateOrganizationalUnit",
						Parameters = _parametersUpdate
					},

					NewDefaultValues = _newSatan, 

					ResourceTypeName = typeof(OrganizationalUnit).ToString(),
					FieldGroupList = new List<SimpleClientEditorFieldGroup>()
					{ 
						new SimpleClientEditorFieldGroup() //GROUP1 -------------
						{
							// The first group shows identity, parent, children, name and company.
							// ParentUnit.Item.Id appears twice: once as a read-only reference into
							// the cached unit list and once as a hidden tree reference.
							GroupName = "Organisations enhet",
							ToolTip = "Fyll i och var glad",
							GroupNameTextId = "Text_Editor_OrganizationalUnitLight_GroupName",
							ToolTipTextId = "Text_Editor_OrganizationalUnitLight_GroupName_ToolTip",
							FieldList = new List<SimpleClientEditorFieldDescription>()
							{ 
								//------Id
								new SimpleClientEditorFieldDescription()
								{
									// Hidden field flagged as the identity; its Key "Id" is what
									// _Identity reads back from ValueList. The parentValue lambdas
									// further down convert the parent's Id to a TSRef and fall
									// back to TSRef.Null when the conversion gives no value. The
									// reference field relates "ParentUnit.Item.Id" to "Id", while
									// the tree fields use the reverse pair, so both directions
									// between parent and child are described. GetChildValues
									// returns an empty array instead of null for units without
									// children.
									ResourceTypeName = typeof(OrganizationalUnit).ToString(),
									FieldName = "Id",
									TSValueTypeName = typeof(PRITANEX.Shared.Items.TSIdent).ToString(),
									ValueDescription = new IdentValueDescription() 
															{ 
																 Key = "Id", 
																 Hidden = true,
																 Label = "Hidden", 
																 ToolTip = "Hidden",
																 IsIdentity = true
															} 
								},
								
								//------ParentUnit.Id
								new SimpleClientEditorFieldDescription()
								{  
									ResourceTypeName = typeof(OrganizationalUnit).ToString(), 
									FieldName = "ParentUnit.Item.Id", 
									TSValueTypeName = typeof(TSRef).ToString(),
									IsReadonly      = true,
									parentValue	 = (p,r) => { int? i = IdentifierTransformations.ToInternalId(((OrganizationalUnit)p).Id); if (i.HasValue == true) return new TSRef(i.Value); return TSRef.Null(); },
									ValueDescription = new ReferenceValueDescription() 
														{ 
															Label           = "Överordnad enhet",
															KeyCache        = ":Cache:storedInRoot:OrganisationalUnitList",
															Predicate       = new PredicateCollection(new Relation("ParentUnit.Item.Id", "Id")),
															Nullable        = true,
															ToolTip         = "Förälder enhet",
															Uri             = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList",
															LabelTextId     = "Text_Editor_OrganizationalUnitLight_ParentUnit",
															ToolTipTextId   = "Text_Editor_OrganizationalUnitLight_ParentUnit_ToolTip"
														} 
								},
								//------SubUnits
								new SimpleClientEditorFieldDescription()
								{ 
									  ResourceTypeName    = typeof(OrganizationalUnit).ToString(),
									  FieldName           = "SubUnits",
									  TSValueTypeName     = typeof(TSItemList).ToString(),
									  KeyValueList		  = "SubUnits",
									  IsReadonly          = true,
									  GetChildValues	  = (r) => { return ((OrganizationalUnit)r).SubUnits == null ? new LanvoTo.WebTime.Bocif.OrganizationalUnit[] { } : ((OrganizationalUnit)r).SubUnits; },
									  ValueDescription    = new TreeReferenceValueDescription() //OBS TreeReferenceValueDescription, special stuff for tree
                                                            { 
								                                  Key           = "SubUnits",
								                                  KeyValueList	= "SubUnits",
 								                                  Hidden        = true,      
								                                  Predicate     = new PredicateCollection(new Relation("Id", "ParentUnit.Item.Id"))
							                                } 
								  },
								//------ParentUnit    
                                new SimpleClientEditorFieldDescription()
				                { 
					                ResourceTypeName = typeof(OrganizationalUnit).ToString(), 
					                FieldName        = "ParentUnit.Item.Id" , 
					                TSValueTypeName  = typeof(TSRef).ToString(),
					                parentValue	     = (p,r) => { int? i = IdentifierTransformations.ToInternalId(((OrganizationalUnit)p).Id); if (i.HasValue == true) return new TSRef(i.Value); return TSRef.Null(); },
					                ValueDescription = new TreeReferenceValueDescription() 
							                           {
								                           Hidden    = true,
								                           Predicate = new PredicateCollection(new Relation("Id", "ParentUnit.Item.Id")),
							                           } 
                              },
				
				
								//------Name
								new SimpleClientEditorFieldDescription()
								{	  
									ResourceTypeName = typeof(OrganizationalUnit).ToString(), 
									FieldName = "Name", 
									TSValueTypeName = typeof(PRITANEX.Shared.Items.TSString).ToString(),
									IsReadonly      = true,
									ValueDescription = new StringValueDescription() 
															{ 
																 Key = "Name", 
																 Label = "Namn", 
																 ToolTip = "Ange enhetens/avdelningens namn", 
																 DefaultValue = new TSString(""), 
																 MaxLen = 4000, 
																 MinLen = 0, 
																 LabelTextId = "Text_Editor_OrganizationalUnitLight_Name", 
																 ToolTipTextId = "Text_Editor_OrganizationalUnitLight_Name_ToolTip" 
															} 
								},
					                        

								//---Subsidiary.Name 
								new SimpleClientEditorFieldDescription()
								{  
									ResourceTypeName = typeof(OrganizationalUnit).ToString(), 
									FieldName = "Subsidiary.Name", 
									TSValueTypeName = typeof(TSRef).ToString(),
									IsReadonly      = true,
									ValueDescription = new ReferenceValueDescription() 
													   { 
													 	    Label           = "Företag",  
														    KeyCache        = ":Cache:storedInRoot:Subsidiary",
														    Predicate       = new PredicateCollection(new Relation("Subsidiary.Name", "Name")), 
														    ToolTip         = "Enhetens juridiska person",
														    Uri             = "LanvoTo.zalnebex.se/RubberBand/Subsidiary",
														    LabelTextId     = "Text_Editor_OrganizationalUnitLight_Subsidiary_Name", 
														    ToolTipTextId   = "Text_Editor_OrganizationalUnitLight_Subsidiary_Name_ToolTip" 
														}  
								},
							}
						},

						new SimpleClientEditorFieldGroup() //GROUP2 -------------
						{
							GroupName = "Antal underenheter",
							GroupNameTextId = "Text_Editor_OrganizationalUnitLight_SubUnitCount_GroupName",
							Collapsed = true,
							FieldList = new List<SimpleClientEditorFieldDescription>()
							{ 
								//---SubUnitCount
								new SimpleClientEditorFieldDescription()
								{  
									 // Statistics counts are all read-only Int32 fields.
									 // SubUnitCount accepts the full int range, while
									 // ResourceCount, TerminalCount and EmployeeGroupCount have a
									 // minimum of 0. The group starts collapsed.
									 ResourceTypeName = typeof(OrganizationalUnit).ToString(), 
									 FieldName = "Statistics.SubUnitCount", 
									 TSValueTypeName = typeof(TSInt32).ToString(),
									 IsReadonly      = true,
									 ValueDescription = new Int32ValueDescription()  
                                                           { 
									     Label = "Antal underenheter",
									     ToolTip = "Antal undernoder",
									     Max = int.MaxValue,
									     Min = int.MinValue,
									     LabelTextId     = "Text_Editor_OrganizationalUnitLight_Statistics_SubUnitCount", 
									     ToolTipTextId   = "Text_Editor_OrganizationalUnitLight_Statistics_SubUnitCount_ToolTip" 
                                                           } 
								},
					 
        
									//---ResourceCount
								new SimpleClientEditorFieldDescription()
								{  
									 ResourceTypeName = typeof(OrganizationalUnit).ToString(), 
									 FieldName = "Statistics.ResourceCount", 
									 TSValueTypeName = typeof(TSInt32).ToString(),
									 IsReadonly      = true,
									 ValueDescription = new Int32ValueDescription()  
                                                           { 
									     Label = "Antal anställda",
									     ToolTip = "Antal undernoder",
									     Max = int.MaxValue,
									     Min = 0,
									     LabelTextId     = "Text_Editor_OrganizationalUnitLight_Statistics_ResourceCount", 
									     ToolTipTextId   = "Text_Editor_OrganizationalUnitLight_Statistics_ResourceCount_ToolTip" 
                                                           } 
								},
					 
        
									//---TerminalCount
								new SimpleClientEditorFieldDescription()
								{  
									 ResourceTypeName = typeof(OrganizationalUnit).ToString(), 
									 FieldName = "Statistics.TerminalCount", 
									 TSValueTypeName = typeof(TSInt32).ToString(),
									 IsReadonly      = true,
									 ValueDescription = new Int32ValueDescription()  
                                                           { 
									     Label = "Antal terminaler",
									     ToolTip = "Antal terminaler",
									     Max = int.MaxValue,
									     Min = 0,
									     LabelTextId     = "Text_Editor_OrganizationalUnitLight_Statistics_TerminalCount", 
									     ToolTipTextId   = "Text_Editor_OrganizationalUnitLight_Statistics_TerminalCount_ToolTip" 
                                                           } 
								},
					 
        
									//---EmployeeGroupCount
								new SimpleClientEditorFieldDescription()
								{  
									 ResourceTypeName = typeof(OrganizationalUnit).ToString(), 
									 FieldName = "Statistics.EmployeeGroupCount", 
									 TSValueTypeName = typeof(TSInt32).ToString(),
									 IsReadonly      = true,
									 ValueDescription = new Int32ValueDescription()  
                                                           { 
									     Label = "Antal Persongrupper",
									     ToolTip = "Antal persongrupper",
									     Max = int.MaxValue,
									     Min = 0,
									     LabelTextId     = "Text_Editor_OrganizationalUnitLight_Statistics_EmployeeGroupCount", 
									     ToolTipTextId   = "Text_Editor_OrganizationalUnitLight_Statistics_EmployeeGroupCount_ToolTip" 
                                                           } 
								},
					 
        
							}
						}
					},
                            
                            
                    ChildEditors = new List<ReferenceValueDescription>()
                    {                   
                    
						new ReferenceValueDescription() 
						{
							// Child registers are linked one-to-many by relating the unit's Id to
							// "Id"; each KeyCount names one of the statistics fields in the second
							// group, so the count shown comes from the same unit.
							Uri = "LanvoTo.zalnebex.se/RubberBand/EmployeeRegister", 
							KeyCount				  = "Statistics.ResourceCount",
							Key = "Id", 
							One2Many = true,
							Predicate = new PredicateCollection(new Relation("Id", "Id"))
						},            
						new ReferenceValueDescription() 
						{
							Uri = "LanvoTo.zalnebex.se/RubberBand/TerminalRegister", 
							KeyCount				  = "Statistics.TerminalCount",
							Key = "Id", 
							One2Many = true,
							Predicate = new PredicateCollection(new Relation("Id", "Id"))
						},
						new ReferenceValueDescription() 
						{
							Uri = "LanvoTo.zalnebex.se/RubberBand/EmployeeGroup", 
							Key = "Id", 
							KeyCount				  = "Statistics.EmployeeGroupCount",
							One2Many = true,
							Predicate = new PredicateCollection(new Relation("Id", "Id"))
						},                
                    }, // ChildEditors

                    DetailedChildEditors = new List<ReferenceValueDescription>()
                    {                   
						new ReferenceValueDescription() 
						{
							// The permission lists are linked by Id like the child editors but
							// have no KeyCount, so no count field is tied to them.
							Uri = "LanvoTo.zalnebex.se/RubberBand/EmployeePermissionList",
							Key = "Id", 
							One2Many = true,
							Predicate = new PredicateCollection(new Relation("Id", "Id"))
						}, 
						
						new ReferenceValueDescription() 
						{
							Uri = "LanvoTo.zalnebex.se/RubberBand/EmployeeGroupPermissionList",
							Key = "Id", 
							One2Many = true,
							Predicate = new PredicateCollection(new Relation("Id", "Id"))
						}
                    }, // DetailedChildEditors
                            
                    ActionList = new List <ActionDescription>()
                    {
                        new ActionDescription()
                        {
                            // Save, Delete and Reload use their ActionGroup alone. Each New action
                            // names the register to open through a ConstructionRelation: a new
                            // unit gets an empty predicate, a new employee group copies Id to
                            // "Id", and a new terminal copies Id to "OrganizationalUnit.Id".
                            Label = "Spara",
                            LabelTextId = "Text_Editor_OrganizationalUnitLight_Save",
                            Group = ActionDescription.ActionGroup.Save
                        },

						new ActionDescription()
						{
							Label = "Ny organisationsenhet",
							LabelTextId = "Text_Editor_OrganizationalUnitLight_OrganisationalUnitRegister_New",
							Group = ActionDescription.ActionGroup.New,
							ConstructionRelations = new List<ConstructionRelation>()
							{
								new ConstructionRelation("LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitRegister" , new PredicateCollection() )
							}
						},

						new ActionDescription()
						{
							Label = "Ny personalgrupp",
							LabelTextId = "Text_Editor_OrganizationalUnitLight_EmployeeGroup_New",
							Group = ActionDescription.ActionGroup.New,
							ConstructionRelations = new List<ConstructionRelation>()
							{
								new ConstructionRelation("LanvoTo.zalnebex.se/RubberBand/EmployeeGroup" , new PredicateCollection(new Relation("Id", "Id")) )
							}
						},


						new ActionDescription()
						{
							Label = "Ny terminal",
							LabelTextId = "Text_Editor_OrganizationalUnitLight_TerminalRegister_New",
							Group = ActionDescription.ActionGroup.New,
							ConstructionRelations = new List<ConstructionRelation>()
							{
								new ConstructionRelation("LanvoTo.zalnebex.se/RubberBand/TerminalRegister" , new PredicateCollection(new Relation("Id", "OrganizationalUnit.Id")) )
							}
						}, 

						new ActionDescription()
                        {											   
                            Label = "Ta bort",
                            LabelTextId = "Text_Editor_OrganizationalUnitLight_Delete",
                            Group = ActionDescription.ActionGroup.Delete
                        },

                        new ActionDescription()
                        {
                             Label = "Ångra",
                             LabelTextId = "Text_Editor_OrganizationalUnitLight_Reload",
                             Group   = ActionDescription.ActionGroup.Reload
                        }
                    }
				}; //SimpleClientEditor

				#endregion

				// Returns whatever CreateItemDescription builds from the finished descriptor; each
				// call to Create builds a new SimpleClientEditor, while the delegates it
				// references are shared static fields.
				return simpleClientEditor.CreateItemDescription();
		}
	} //class
} //namespace
