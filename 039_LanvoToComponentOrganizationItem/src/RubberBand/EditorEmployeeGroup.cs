/*
 * Describes a client editor for employee groups that is edited through their organizational unit.
 * Units are fetched with their groups and permissions, then flattened so that each item is one
 * unit copy holding exactly one group. The name, add, update and default-value delegates all read
 * or write EmployeeGroups[0], so they depend on that one-group shape. Create puts these delegates
 * together with the field layout, the child editors and the actions into one SimpleClientEditor
 * descriptor.
 */
namespace LanvoTo.Component.Organization.Items.RubberBand {
    using System;
    using System.Collections.Generic;
    using LanvoTo.Transformations;
    using LanvoTo.Items.Rubberband;
    using PRITANEX.Shared.Items;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.Component.Organization.Items.Services;

    public class EditorEmployeeGroup {
        /// <summary>
        /// Shows the item's name from its first group. This throws when EmployeeGroups is null or
        /// empty, which Iterator and DefaultValues prevent by always leaving exactly one group.
        /// </summary>
        private static ToItemName ElementGetName = (resource) => {
            return (new TSString(((OrganizationalUnit)resource).EmployeeGroups[0].Name));
        };

        /// <summary>
        /// Builds the argument array for GetOrganizationalUnitsWithInclude. The element order must
        /// match that method's parameters.
        /// </summary>
        private static ServiceParametersGet ParameterGet =
            (resourcePredicate) => {
                // The `as` cast gives null for anything other than an OrganizationalUnit, and then
                // reading ou.Id throws.
                OrganizationalUnit ou = resourcePredicate as OrganizationalUnit;

                int? ouId = IdentifierTransformations.ToInternalId(ou.Id);
                Identifier[] emId = null;

                // When the unit's Id has no internal number, such as on an unsaved unit, the array
                // holds one Identifier built from two nulls, so the call still gets a non-null
                // array.
                if (ouId.HasValue) {
                    emId = IdentifierTransformations.ToIdentifierArray(ouId.Value);
                } else {
                    emId = new Identifier[] {new Identifier(null, null)};
                }

                // The last element is a fixed string that names EmployeeGroup/Permission and
                // EmployeeGroup/Permission/OrganizationalUnit, separated by a pipe.
                return new Object[] {
                          OrganizationIdentifier.Default,
                          emId,
                          MyViewPeriod.Test,
                          "EmployeeGroup/Permission|EmployeeGroup/Permission/OrganizationalUnit"
                      };
            };



        /// <summary>
        /// Builds the arguments for CreateEmployeeGroup. Only the name of the single group is
        /// copied into a fresh EmployeeGroup, so any Id or permissions the edited group has are not
        /// sent on create.
        /// </summary>
        private static ServiceParametersAdd ParameterAdd = (resource) => {
            OrganizationalUnit res = resource as OrganizationalUnit;
            var newEG = new EmployeeGroup() {
                Name = res.EmployeeGroups[0].Name
            };

            return new Object[] {
                       OrganizationIdentifier.Default,
                       new OrganizationalUnitIdentifier(IdentifierTransformations.ToInternalIdentifier(res.Id)),
                       newEG,
                       MyViewPeriod.Test
                   };
        };



        /// <summary>
        /// Reads the new group's key from the object that create returns. A group whose Id has no
        /// internal number gives an empty TSIdent.
        /// </summary>
        private static GetIdentityFromResource IdFromResource = (resource) => {
            var eg = resource as EmployeeGroup;
            int? id = IdentifierTransformations.ToInternalId(eg.Id);
            if (id.HasValue) {
                return new TSIdent(IdentifierTransformations.ToInternalId(eg.Id).Value);
            }
            return new TSIdent();
        };

        /// <summary>
        /// Sends the single group object as it stands for update, permissions included. The Item
        /// argument is not read.
        /// </summary>
        private static ServiceParametersUpdate ParameterUpdate = (Item item, Object resource) => {
            OrganizationalUnit ou = resource as OrganizationalUnit;
            var eg = ou.EmployeeGroups[0];

            return new Object[] {
                   OrganizationIdentifier.Default,
                   eg,
                   MyViewPeriod.Test
                   };
        };

        /// <summary>
        /// Fills in a new unit item with exactly one placeholder group. This keeps the one-group
        /// rule that the name, add and update delegates rely on.
        /// </summary>
        private static NewDefaultValues DefaultValues = (r) => {
            var res = r as OrganizationalUnit;
            res.EmployeeGroups = new EmployeeGroup[] {
                new EmployeeGroup() {
                    Name = "<Anvge Grupp namn>"
                }
            };
            return res;
        };


        //*******************Hämta Chead editor värdena
        private static GetChildValues ChildValues = (r) => {
            // Collects the permission rows for the child list by walking EditorRoleList.Iterator
            // over the value. The foreach cast throws if that sequence yields anything other than
            // EmployeeGroupPermision.
            var values = new List<Object>();
            foreach (EmployeeGroupPermision item in EditorRoleList.Iterator(r)) {
                values.Add(item);
            }
            return values;
        };

        /// <summary>
        /// Turns one child row back into a Permission. If fk_OU has a value, the permission is not
        /// global and points at that unit. If fk_OU is empty, it is global and has no unit. The
        /// rights group always comes from fk_roleId.
        /// </summary>
        private static SetChildValue ChildSetValue = (r) => {
            var itemValue = r as EmployeeGroupPermision;
            // IsGlobalSpecified is set to true next to IsGlobal so that the value counts as
            // present, even when it is false.
            var permission = new Permission() {
                IsGlobal = itemValue.fk_OU.HasValue ? 0 == 1 : 1 == 1,
                IsGlobalSpecified = true,
                OrganizationalUnit = itemValue.fk_OU.HasValue ? 
                new OrganizationalUnit() { Id = itemValue.fk_OU.Value.ToIdentifierArray() } : null,
                Rights = new RightsGroup() {
                    Id = itemValue.fk_roleId.ToIdentifierArray()
                }
            };
            return permission;
        };

        /// <summary>
        /// Flattens the service result into one item per unit and group pair. For example, unit X
        /// with groups A and B gives two new units: X with [A] and X with [B].
        /// </summary>
        public static IEnumerable<object> Iterator(object result) {
            // The cast throws InvalidCastException unless the service result is an object array.
            // Each element must also be an OrganizationalUnit.
            var ouList = (Object[])result;

            foreach (var res in ouList) {
                var ou = (OrganizationalUnit)res;
                // Units without groups give no items, so an empty group list never reaches the
                // EmployeeGroups[0] readers.
                if (ou.EmployeeGroups == null || ou.EmployeeGroups.Length == 0) {
                    continue;
                }
                foreach (var eg in ou.EmployeeGroups) {
                    // A new unit is built instead of changing the fetched one. Only the Id is
                    // copied, so every yielded unit carries just its own group.
                    var r = new OrganizationalUnit();
                    r.Id = ou.Id;
                    r.EmployeeGroups = new EmployeeGroup[] { eg };
                    yield return r;
                }
            }
        }

        /// <summary>
        /// editorRoleList becomes the child editor for the permissions list. The returned
        /// descriptor is whatever CreateItemDescription makes from the configured editor.
        /// </summary>
        public static SimpleClientEditor Create(SimpleClientEditor editorRoleList,SimpleClientEditor editorEmployeeList) {

            var editorEmployeeGroup = new SimpleClientEditor() {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/EmployeeGroup",
                Caption = "Behörighetsgrupp",
                ToolTip = "ToolTip",
                MenuTextId = "Text_Editor_EmployeeGroup_Menu",
                CaptionTextId = "Text_Editor_EmployeeGroup_Caption",
                ToolTipTextId = "Text_Editor_EmployeeGroup_Caption_ToolTip",
                DescriptionName = new StringValueDescription {
                    Key = "Name"
                },
                ItemName = ElementGetName,
                ServiceGets = new ServiceDescriptionGet[] {
				    new ServiceDescriptionGet() {
					    // The get call takes the unit Id as its argument field. Its results go
					    // through ParameterGet for arguments and through Iterator for splitting.
					    Interface = typeof(IOrganizationalUnitService),
                        ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[] {
                            new SimpleClientEditorFieldDescription() {
                                // The editor's resource type, this argument field and all field
                                // paths name OrganizationalUnit, because each item is a unit
                                // wrapper and not a bare group.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                                FieldName = "Id",
                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new IdentValueDescription()
                            }
                        },
					    Parameters = ParameterGet,
					    MethodName = "GetOrganizationalUnitsWithInclude",
					    GetIterator = Iterator,
					    FieldPath = new FieldDescription() {
						    ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
					    }
				    }
			    },


                ServiceDescriptionAdd = new ServiceDescriptionAdd() {
                    Interface = typeof(IEmployeeGroupService),
                    MethodName = "CreateEmployeeGroup",
                    Parameters = ParameterAdd,
                    GetIdentity = IdFromResource

                },
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate() {
                    Interface = typeof(IEmployeeGroupService),
                    MethodName = "UpdateEmployeeGroup",
                    Parameters = ParameterUpdate,
                },
                ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                NewDefaultValues = DefaultValues,
                FieldGroupList = new List<SimpleClientEditorFieldGroup> {
                    new SimpleClientEditorFieldGroup() {
                        // The fields are addressed through EmployeeGroups[] paths, which hold one
                        // entry on every item made by Iterator or DefaultValues.
                        GroupName = "Behörighetsgrupper",
                        ToolTip = "Fyll i och var glad",
                        GroupNameTextId = "Text_Editor_EmployeeGroup_GroupName",
                        ToolTipTextId = "Text_Editor_EmployeeGroup_GroupName_ToolTip",
                        FieldList =  new List<SimpleClientEditorFieldDescription>() {
                            new SimpleClientEditorFieldDescription() {
                                // The group Id is the hidden identity field. The unit Id after it
                                // is a hidden, read-only reference that stays attached to the
                                // item.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                                FieldName = "EmployeeGroups[].Id",
							    TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new IdentValueDescription() {
								    Key = "Not used",
							        Hidden = true,
							        Label = "Hidden",
							        ToolTip = "Hidden",
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                                FieldName = "Id",
                                IsReadonly = true,
                                TSValueTypeName = "M3.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription() {
                                    Hidden = true
                                }
                            },

                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                                FieldName = "EmployeeGroups[].Name",
							    TSValueTypeName = "M3.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription() {
									Label = "Grupp namn",
	                                ToolTip = "Grupp namn",
									DefaultValue = new TSString(""),
									MaxLen = 50,
									MinLen = 0,
									LabelTextId = "Text_Editor_EmployeeGroup_EmployeeGroups_Name",
									ToolTipTextId = "Text_Editor_EmployeeGroup_EmployeeGroups_Name_ToolTip",
                                }
                            },
                            new SimpleClientEditorFieldDescription() {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit",
                                FieldName = "EmployeeGroups[].Permissions",
							    TSValueTypeName = "M3.Shared.Items.TSItemList",
                                KeyValueList = "EmployeeGroups[].Permissions",
                                GetChildValues = ChildValues,
                                SetChildValue = ChildSetValue,
                                ChildEditor = editorRoleList,
                                ValueDescription = new ReferenceValueDescription() {
								    Key = "Not used",
									Hidden = true,
                                    Predicate = new PredicateCollection(new Relation[] {
									})
                                },
                            }
                        }
                    }
                },
                ChildEditors = new List<ReferenceValueDescription>() {
                },
                DetailedChildEditors = new List<ReferenceValueDescription>() {
                    new ReferenceValueDescription() {
                        // Detailed child lists are tied to this group's Id. The employee list
                        // matches it against Id, and the role list matches it against
                        // EmployeeGroupId.
                        Uri = "LanvoTo.zalnebex.se/RubberBand/EmployeeList",
                        Key = "EmployeeGroups[].Id",
                        One2Many = true,
                        Predicate = new PredicateCollection(new Relation[] {
                            new Relation("EmployeeGroups[].Id", "Id")
						})
                    },
                    new ReferenceValueDescription() {
                        Uri = "LanvoTo.zalnebex.se/RubberBand/RoleList",
                        Key = "EmployeeGroups[].Id",
						KeyValueList = "EmployeeGroups[].Permissions",
                        One2Many = true,
                        Predicate = new PredicateCollection(new Relation[] {
                            new Relation("EmployeeGroups[].Id", "EmployeeGroupId")
                        })
                    }
                },
                ActionList = new List<ActionDescription>() {
                    new ActionDescription() {
                        // The second action builds a new role-list entry on the preloaded item. It
                        // fills that entry's EmployeeGroupId from the current group's Id, using
                        // the same relation as the role-list child editor.
                        Label = "Spara",
						LabelTextId = "Text_Editor_EmployeeGroup_Save",
                        Group = ActionDescription.ActionGroup.Save
                    },
                    new ActionDescription() {
                        Label = "Ny rättighet",
                        LabelTextId = "Text_Editor_EmployeeGroup_New",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.New,
                        ConstructionRelations = new List<ConstructionRelation>() {
                                new ConstructionRelation("LanvoTo.zalnebex.se/RubberBand/RoleList",
									new PredicateCollection(new Relation("EmployeeGroups[].Id", "EmployeeGroupId")))

						}
                    },
                    new ActionDescription() {
                        Label = "Ångra",
                        LabelTextId = "Text_Editor_EmployeeGroup_Reload",
                        Group = ActionDescription.ActionGroup.Reload
                    },
                }
            };


            // The built descriptor, and not the object configured above, is what callers receive.
            SimpleClientEditor res = editorEmployeeGroup.CreateItemDescription();
            return res;
        }
    }

    /// <summary>
    /// Holds a parent unit identifier array, the group and role as strings, and an optional unit
    /// key in public fields. It has no behaviour of its own.
    /// </summary>
    public class EmployeeGroupPermisionInOu {
        public Identifier[] ParentOUId;
        public String EmployeeGroup;
        public String Role;
        public int? fk_OU;
    
    }
}
