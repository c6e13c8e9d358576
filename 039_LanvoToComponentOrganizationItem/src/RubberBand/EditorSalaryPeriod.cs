/*
 * Describes an editor for salary periods, backed by ISalaryPeriodService for get, create, update
 * and delete. The static parameter delegates each build an argument array that starts with the
 * default organization and ends with the Test view period. Create keeps the caller's filter on the
 * instance and, only when excludeDeleted is true, uses the instance method FilterDateSet as the
 * get iterator. That filter is applied to the returned array, and the configured editor is turned
 * into an item description.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.Items;

using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using Bo = LanvoTo.WebTime.Bocif;


namespace LanvoTo.Component.Organization.Items.RubberBand
{
	public class EditorSalaryPeriod
	{

		/// <summary>
		/// Returns true for each salary period that the list should keep.
		/// </summary>
		public delegate Boolean Filter ( LanvoTo.WebTime.Bocif.SalaryPeriod salaryPeriod );

		/// <summary>
		/// Set by Create and read by FilterDateSet, so Create must run before the iterator is used.
		/// A second Create on the same instance replaces the filter seen by earlier descriptions as
		/// well.
		/// </summary>
		private Filter filter;

		static ToItemName toItemName = new ToItemName
		(
			delegate ( object r )
			{
				Bo.SalaryPeriod n = r as Bo.SalaryPeriod;
				return new TSString ( n.Name );
			}
		);

		/// <summary>
		/// The identity is the "Id" value of the item, which matches the Id field marked IsIdentity
		/// below.
		/// </summary>
		static GetIdentity getIdentity = new GetIdentity
		(
			delegate ( Item i )
			{
				return i.ValueList [ "Id" ];
			}
		);

		/// <summary>
		/// Get passes null as its middle argument, while delete passes the period's identifier in
		/// the same slot.
		/// </summary>
		static ServiceParametersGet serviceParametersGet =
			delegate ( object resourcePredicate )
			{
				return new object[] { Bo.OrganizationIdentifier.Default, null, Services.MyViewPeriod.Test };
			};

		/// <summary>
		/// The resource's Id is converted to the service identifier form before deletion.
		/// </summary>
		static ServiceParametersDelete serviceParametersDelete = delegate ( object resource )
		{
			var r = resource as Bo.SalaryPeriod;
			return new object[] { Bo.OrganizationIdentifier.Default, IdentifierTransformations.ToInternalIdentifier ( r.Id ), Services.MyViewPeriod.Test };
		};

		/// <summary>
		/// Add and update both send the whole salary period object. Update ignores the item
		/// argument.
		/// </summary>
		static ServiceParametersAdd serviceParametersAdd = delegate ( object resource )
		{
			return new object[] { Bo.OrganizationIdentifier.Default, resource, Services.MyViewPeriod.Test };
		};

		static ServiceParametersUpdate serviceParametersUpdate = delegate ( Item item, object resource )
		{
			return new object[] { Bo.OrganizationIdentifier.Default, resource, Services.MyViewPeriod.Test };
		};

		/// <summary>
		/// Fills in the object it is given rather than creating one: a placeholder name, with
		/// Period and Intervals cleared.
		/// </summary>
		static NewDefaultValues newDefaultValues = delegate ( object r )
		{
			var ce = r as Bo.SalaryPeriod;

			ce.Name = "<Ange löneperiodens namn>";
			ce.Period = null;
			ce.Intervals = null;

			return ce;
		};

		public static System.Collections.Generic.IEnumerable<object> iterator( object result )
		{
			yield return result;
		}

		/// <summary>
		/// Expects the GetSalaryPeriods result as an object array and yields only the entries the
		/// filter accepts. With three periods where the filter is true for the first and third, two
		/// are yielded. An entry that is not a SalaryPeriod reaches the filter as null.
		/// </summary>
		public System.Collections.Generic.IEnumerable<object> FilterDateSet( object result )
		{
			var col = ( object [ ] )result;

			foreach ( var o in col )
			{
				var p = o as Bo.SalaryPeriod;
				if ( filter ( p ) )
					yield return p;
			}

		}

		public SimpleClientEditor Create( Boolean excludeDeleted, String menu, String componentUri, Filter filter )
		{
			this.filter = filter;

			// When excludeDeleted is false, the get description's iterator stays null and
			// FilterDateSet is not attached.
			GetIterator getIterator = null;

			if ( excludeDeleted )
				getIterator = new GetIterator ( FilterDateSet );

			var editor = new SimpleClientEditor
			{
				Menu = menu,
				ComponentUri = componentUri,
				Caption = "Beskrivning av löneperioder",
				ToolTip = "ToolTip",
				MenuTextId = "Text_Editor_SalaryPeriod_Menu",
				CaptionTextId = "Text_Editor_SalaryPeriod_Caption",
				ToolTipTextId = "Text_Editor_SalaryPeriod_Caption_ToolTip",
				DescriptionName = new StringValueDescription { Key = "NameX" },
				ItemName = toItemName,
				RightsAttributes = new Bo.RightsAttribute [ ] { Bo.RightsAttribute.SalaryPeriod_Update, Bo.RightsAttribute.SalaryPeriod_Read, Bo.RightsAttribute.SalaryPeriod_Create },
				GetIdentity = getIdentity,
				ServiceGets = new ServiceDescriptionGet []
				{ 
					new ServiceDescriptionGet 
					{
						Interface = typeof ( Bo.ISalaryPeriodService ),
						Parameters = serviceParametersGet,
						MethodName = "GetSalaryPeriods",
						GetIterator = getIterator
					},
				},
				ServiceDescriptionDelete = new ServiceDescriptionDelete
				{
					Interface = typeof ( Bo.ISalaryPeriodService ),
					MethodName = "DeleteSalaryPeriod",
					Parameters = serviceParametersDelete
				},
				ServiceDescriptionAdd = new ServiceDescriptionAdd
				{
					Interface = typeof ( Bo.ISalaryPeriodService ),
					MethodName = "CreateSalaryPeriod",
					Parameters = serviceParametersAdd
				},
				ServiceDescriptionUpdate = new ServiceDescriptionUpdate
				{
					Interface = typeof ( Bo.ISalaryPeriodService ),
					MethodName = "UpdateSalaryPeriod",
					Parameters = serviceParametersUpdate
				},
				ResourceTypeName = "LanvoTo.WebTime.Bocif.SalaryPeriod",
				NewDefaultValues = newDefaultValues,
				FieldGroupList = new List<SimpleClientEditorFieldGroup>
				{
					new SimpleClientEditorFieldGroup
					{
						// The one field group holds the hidden identity field, the name with a
						// 4000-character limit and the period date set.
						GroupName = "Löneperiod",
						ToolTip = "toolTip",
                        GroupNameTextId = "Text_Editor_SalaryPeriod_GroupName",
                        ToolTipTextId = "Text_Editor_SalaryPeriod_GroupName_ToolTip",
						Collapsed = false,
						FieldList = new List<SimpleClientEditorFieldDescription>
						{
							new SimpleClientEditorFieldDescription
							{
								// Hidden and marked as the identity; getIdentity reads this same
								// "Id" value.
								ResourceTypeName = "LanvoTo.WebTime.Bocif.SalaryPeriod",
								FieldName = "Id",
								TSValueTypeName = "M3.Shared.Items.TSIdent",
								ValueDescription = new IdentValueDescription
								{
									Hidden = true,
									IsIdentity = true
								}
							},
							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.WebTime.Bocif.SalaryPeriod",
								FieldName = "Name",
								TSValueTypeName = "M3.Shared.Items.TSString",
								ValueDescription = new StringValueDescription
								{
									ToolTip = "toolTip",
									Label = "Namn",
									Hidden = false,
									Nullable = false,
									DefaultValue = new TSString ( "defaultValue" ),
									MinLen = 0,
									MaxLen = 4000,
                                    LabelTextId = "Text_Editor_SalaryPeriod_Name",
                                    ToolTipTextId = "Text_Editor_SalaryPeriod_Name_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.WebTime.Bocif.SalaryPeriod",
								FieldName = "Period",
								TSValueTypeName = "M3.Shared.Items.TSDateSet",
								ValueDescription = new DateSetValueDescription
								{
									Label = "Löneperiod",
									ToolTip = "Beskriv löneperiodens utsträckning",
									NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod",
                                    LabelTextId = "Text_Editor_SalaryPeriod_Period",
                                    ToolTipTextId = "Text_Editor_SalaryPeriod_Period_ToolTip"
								}
							}
						}
					}
				},
				ChildEditors = new List<ReferenceValueDescription>{ },
				DetailedChildEditors = new List<ReferenceValueDescription> { },
				ActionList = new List<ActionDescription>
				{
					new ActionDescription
					{
						// Store, New, Delete and Reload map to the action groups; only New carries
						// a construction relation.
						Label = "Spara",
                        LabelTextId = "Text_Editor_SalaryPeriod_Save",
						Group = ActionDescription.ActionGroup.Store,
					},
					new ActionDescription
					{
						Label = "Ny",
                        LabelTextId = "Text_Editor_SalaryPeriod_New",
						Group = ActionDescription.ActionGroup.New,
						ConstructionRelations = new List<ConstructionRelation>
						{
							new ConstructionRelation
							{
								// New rows are built through the SalaryPeriod editor Uri with no
								// list relations copied over.
								Uri = "LanvoTo.zalnebex.se/RubberBand/SalaryPeriod",
								ListRelations = new List<Relation>()
							}
						}
					},
					new ActionDescription
					{
						Label = "Ta bort",
                        LabelTextId = "Text_Editor_SalaryPeriod_Delete",
						Group = ActionDescription.ActionGroup.Delete,
					},
					new ActionDescription
					{
						Label = "Ångra",
                        LabelTextId = "Text_Editor_SalaryPeriod_Reload",
						Group = ActionDescription.ActionGroup.Reload,
					},
				}
			};

			// The item description built from the editor is what Create returns; the filter stays
			// on this instance.
			return editor.CreateItemDescription ( );

		}
	}
}
