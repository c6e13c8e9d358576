/*
 * Describes a list editor for the role permissions of one employee group, built as a
 * SimpleClientEditor and turned into an item description by Create. Create registers the
 * EmployeeGroupPermision row type and wires in the static delegates, which share no state.
 * serviceParametersGet builds the arguments for IEmployeeGroupService.GetEmployeeGroups. Iterator
 * flattens the returned group's Permissions into one EmployeeGroupPermision row each, keyed by a
 * synthetic virtualId. The editor configures only a get service; its Store and Delete actions set
 * ActOnPreloaded.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.Items;

using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using Bo = LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
	public class EditorRoleList
    {

        /// <summary>
        /// Each row is labelled by its role name only, so two rows with the same role in different
        /// units show the same name.
        /// </summary>
        static ToItemName toItemName = new ToItemName
        (
            delegate( object r )
            {
                return new TSString ( ((EmployeeGroupPermision)r).RoleName );
            }
        );

        /// <summary>
        /// Builds the three GetEmployeeGroups arguments: the default organization, a one-element
        /// group identifier array and the view period. The group comes from the EmployeeGroupId
        /// that Iterator copies onto each row, so a reload asks again for the same group.
        /// </summary>
        static ServiceParametersGet serviceParametersGet = new ServiceParametersGet
        (
            delegate( object resourcePredicate )
            {
                EmployeeGroupPermision mpfi = resourcePredicate as EmployeeGroupPermision;
                if ( mpfi.EmployeeGroupId == null ) // Handle uninitialized object
                    return new object[] { Bo.OrganizationIdentifier.Default,
                                        new Bo.EmployeeGroupIdentifier[]{ new Bo.EmployeeGroupIdentifier(){ Item=new Bo.Identifier(null,null) } },
                                        Services.MyViewPeriod.Test };

                else
                    return new object[] { Bo.OrganizationIdentifier.Default,
                                        new Bo.EmployeeGroupIdentifier[]{ new Bo.EmployeeGroupIdentifier(){
                                        Item = IdentifierTransformations.ToInternalIdentifier(mpfi.EmployeeGroupId)} },
                                        Services.MyViewPeriod.Test };
            }
        );

        /// <summary>
        /// A new row gets a placeholder role name, no organizational unit and role id 1; the
        /// incoming object is not used for the result.
        /// </summary>
        static NewDefaultValues newDefaultValues = new NewDefaultValues
        (
            delegate( object r )
            {
                EmployeeGroupPermision employeeGroupPermision = r as EmployeeGroupPermision;
                employeeGroupPermision = new EmployeeGroupPermision
                {
                                            RoleName = "???",
                                            fk_OU = null,
                                            fk_roleId = 1
                                        };
                return employeeGroupPermision;
            }
        );

		/// <summary>
		/// Expects the single result of GetEmployeeGroups; a result that is not a Bo.EmployeeGroup
		/// makes the cast throw InvalidCastException.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<object> Iterator( object result )
		{
			var col = (Bo.EmployeeGroup)result;

			// A group with a null or empty Permissions array yields no rows.
			if ( col.Permissions != null && col.Permissions.Length > 0 )
			{
				foreach ( var permission in col.Permissions )
				{
					// The row key holds the role id in the high 32 bits and the unit id plus one in
					// the low bits, so role 3 in unit 10 and role 13 with no unit get different keys.
					long virtualId = ( ( long )IdentifierTransformations.ToInternalId( permission.Rights.Id ).Value ) << 32;

					// Adding one to the unit id keeps unit 0 apart from no unit: role 2 in unit 0
					// gives 2 << 32 + 1 = 8589934593, and role 2 with no unit gives 8589934592. If
					// the unit id does not convert, the key matches the no-unit key.
					if ( permission.OrganizationalUnit != null )
					{
						var ouId = IdentifierTransformations.ToInternalId( permission.OrganizationalUnit.Id );
						if ( ouId != null )
							virtualId += ( long )ouId.Value + 1;
					}

					// EmployeeGroupId carries the owning group so serviceParametersGet can rebuild
					// the query. fk_roleId repeats the role id packed into the high bits of
					// virtualId.
					var erp = new EmployeeGroupPermision ( )
					{
						virtualId = virtualId,
						EmployeeGroupId = col.Id,
						RoleName = permission.Rights.Name,
                        fk_OU =  permission.OrganizationalUnit == null ? null: IdentifierTransformations.ToInternalId(permission.OrganizationalUnit.Id),
						fk_roleId = IdentifierTransformations.ToInternalId ( permission.Rights.Id ).Value
					};

					yield return erp;
				}
			}
		}

		public static SimpleClientEditor Create()
		{
			// The type registered here is the one that the ResourceTypeName strings below name as
			// text, so renaming the class means changing those strings too.
			RegistrateExtraTypes.Registrate ( new Type [ ] { typeof ( LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupPermision ) } );
			return new SimpleClientEditor
			{
				ComponentUri = "LanvoTo.zalnebex.se/RubberBand/RoleList",
				Caption = "Rollista",
				ToolTip = "ToolTip",
                CaptionTextId = "Text_Editor_RoleList_Caption",
                ToolTipTextId = "Text_Editor_RoleList_Caption_ToolTip",
				DescriptionName = new StringValueDescription { Key = "Name"},
				ItemName = toItemName,
                ServiceGets = new ServiceDescriptionGet []
				{
					new ServiceDescriptionGet
					{
						// GetEmployeeGroups is called with the array from serviceParametersGet,
						// and its result is expanded into rows by Iterator.
						Interface = typeof ( Bo.IEmployeeGroupService ),
						Parameters = serviceParametersGet,
						MethodName = "GetEmployeeGroups",
						GetIterator = Iterator
					},
				},
				ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupPermision",
				NewDefaultValues = newDefaultValues,
				FieldGroupList = new List<SimpleClientEditorFieldGroup>
				{
					new SimpleClientEditorFieldGroup
					{
						GroupName = "Roller",
						ToolTip = "Fyll i och var glad",
                        GroupNameTextId="Text_Editor_RoleList_GroupName",
                        ToolTipTextId = "Text_Editor_RoleList_GroupName_ToolTip",
						FieldList = new List<SimpleClientEditorFieldDescription>
						{
							new SimpleClientEditorFieldDescription
							{
								// EmployeeGroupId is hidden and kept only to carry the group. The
								// hidden virtualId is the row identity. fk_OU and fk_roleId are
								// nullable references matched to the Id of entries in the unit and
								// role lists at the given Uris.
								ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupPermision",
								FieldName = "EmployeeGroupId",
								TSValueTypeName = "M3.Shared.Items.TSIdent",
								ValueDescription = new IdentValueDescription
								{
									Key = "Not used",
									Hidden = true,
									Label = "Hidden",
									ToolTip = "Hidden",
								}
							},
							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupPermision",
								FieldName = "virtualId",
								TSValueTypeName = "M3.Shared.Items.TSInt64",
								ValueDescription = new Int64ValueDescription
								{
									IsIdentity = true,
									Hidden = true,
									Label = "Hidden",
									ToolTip = "Hidden",
								}
							},
							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupPermision",
								FieldName = "fk_OU",
								TSValueTypeName = "M3.Shared.Items.TSRef",
								ValueDescription = new ReferenceValueDescription
								{
									Key = "Not used",
									Label = "Organisationsenhet",
									KeyCache = ":Cache:storedInRoot:OrganisationalUnitList",
									Predicate = new PredicateCollection{ new Relation("fk_OU", "Id") },
									ToolTip = "Organisationsenhet",
									Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList",
									Nullable = true,
                                    LabelTextId = "Text_Editor_RoleList_fk_OU",
                                    ToolTipTextId = "Text_Editor_RoleList_fk_OU_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupPermision",
								FieldName = "fk_roleId",
								TSValueTypeName = "M3.Shared.Items.TSRef",
								ValueDescription = new ReferenceValueDescription
								{
									Key = "Not used",
									Label = "Roll",
									KeyCache = ":Cache:storedInRoot:Roles",
									One2Many = true,
									Predicate = new PredicateCollection{ new Relation("fk_roleId", "Id") },
									ToolTip = "Roll",
									Uri = "LanvoTo.zalnebex.se/RubberBand/Roles",
									Nullable = true,
                                    LabelTextId = "Text_Editor_RoleList_fk_roleId",
                                    ToolTipTextId = "Text_Editor_RoleList_fk_roleId_ToolTip"
								}
							},

						}
					}
				},
				ChildEditors = new List<ReferenceValueDescription>{ },
				DetailedChildEditors = new List<ReferenceValueDescription> { },
				ActionList = new List<ActionDescription>
				{
					new ActionDescription
					{
						// Store and Delete set ActOnPreloaded; the Reload action does not.
						Label = "Spara",
                        LabelTextId = "Text_Editor_RoleList_Save",
						ActOnPreloaded = true,
						Group = ActionDescription.ActionGroup.Store,
					},
					new ActionDescription
					{
						Label = "Ta bort",
                        LabelTextId = "Text_Editor_RoleList_Delete",
						Group = ActionDescription.ActionGroup.Delete,
						ActOnPreloaded = true,
					},
					new ActionDescription
					{
						Label = "Ångra",
                        LabelTextId = "Text_Editor_RoleList_Reload",
						Group = ActionDescription.ActionGroup.Reload,
					},
				}
			}.CreateItemDescription();
		}
	}
}
