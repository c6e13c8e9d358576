/*
 * Builds the client editor description for a flat list of organizational units, where each unit
 * becomes an OuIdNamePath record holding its id, its name and its hierarchy path. Both service
 * gets return OrganizationalUnit arrays, which GetIteratorListFromRoot walks depth-first, yielding
 * each unit before its sub-units. The first get asks for descendants with a null identifier list,
 * and the second asks for the units of a selected unit's Id. The add, delete and update parameter
 * builders all pass the default organization identifier and MyViewPeriod.Test. Create registers
 * OuIdNamePath as an extra type before it builds the description.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Items;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.Transformations;

namespace LanvoTo.Component.Organization.Items.RubberBand {
	/// <summary>
	/// Flattened view of one unit; Path joins the unit's ancestor path with its own name, separated
	/// by "·".
	/// </summary>
	public class OuIdNamePath {
		public Identifier[] Id;
		public string Name;
		public string Path;
	}

	// Definition of rubberband
	public class EditorOrganizationalUnitList {
		/// <summary>
		/// An item is displayed by its Path, so units with the same Name in different branches show
		/// differently.
		/// </summary>
		static ToItemName itemName = (object r) => new TSString(((OuIdNamePath)r).Path);
		/// <summary>
		/// Identity is read from the "Id" value, which matches the hidden identity field declared
		/// in the field group.
		/// </summary>
		static GetIdentity identity = (Item i) => i.ValueList["Id"];

		static ServiceParametersDelete descDelete = (resource) => new object[] { OrganizationIdentifier.Default, resource, MyViewPeriod.Test };
		static ServiceParametersAdd descAdd = (resource) => new object[] { OrganizationIdentifier.Default, resource, MyViewPeriod.Test };
		/// <summary>
		/// Sends a name only when the Name value was changed, otherwise null; a changed value whose
		/// original was null throws ArgumentNullException before any parameters are built.
		/// </summary>
		static ServiceParametersUpdate descUpdate = (item, resource) => {
			string name = null;
			var newName = item.ValueList["Name"] as TSString;
			if (newName.IsChanged) {
				if (newName.IsOriginalNull)
					throw new ArgumentNullException("item.ValueList[\"Name\"]");
				name = newName.Val0;
			}
			return new object[] { OrganizationIdentifier.Default, name, resource, MyViewPeriod.Test };
		};

		/// <summary>
		/// Casts the raw service result to OrganizationalUnit[], so any other result type throws
		/// InvalidCastException; flattening starts from an empty root.
		/// </summary>
		public static IEnumerable<object> GetIteratorListFromRoot(object result) {
			OrganizationalUnit[] ous = (OrganizationalUnit[])result;
			return GetIteratorListFromRoot(string.Empty, ous);
		}

		/// <summary>
		/// Path comes from ou.Path plus ou.Name, so Path ["A","B"] and Name "C" give "A·B·C", and
		/// an empty Path gives "C"; recursion into SubUnits follows the yield of the parent.
		/// </summary>
		public static IEnumerable<object> GetIteratorListFromRoot(string root, OrganizationalUnit[] ous) {
			foreach (var ou in ous) {
				var name = string.IsNullOrEmpty(root) ? ou.Name : root + "·" + ou.Name;
				string path = string.Empty;
				foreach (var p in ou.Path)
					path += string.IsNullOrEmpty(path) ? p : "·" + p;
				path += string.IsNullOrEmpty(path) ? ou.Name : "·" + ou.Name;
				yield return new OuIdNamePath { Id = ou.Id, Name = ou.Name, Path = path };
				// Units with null SubUnits are leaves and end the recursion.
				if (ou.SubUnits != null) {
					foreach (var subOu in GetIteratorListFromRoot(name, ou.SubUnits))
						yield return subOu;
				}
			}
		}

		/// <summary>
		/// Flattens the result of the subtree get in the same way as the root get.
		/// </summary>
		public static IEnumerable<object> GetIteratorListFromSubTree(object result) {
			OrganizationalUnit[] ous = (OrganizationalUnit[])result;
			return GetIteratorListFromRoot(string.Empty, ous);
		}

		/// <summary>
		/// Creates the organizational unit list editor description.
		/// </summary>
		/// <returns>The created item description.</returns>
		public static SimpleClientEditor Create() {

			// Registration runs on every call to Create, ahead of the editor that uses
			// OuIdNamePath as its resource type.
			RegistrateExtraTypes.Registrate(new [] { typeof(OuIdNamePath) });

			SimpleClientEditor result = new SimpleClientEditor {
				ComponentUri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList",
				Caption = "Organistationslista",
				ToolTip = "ToolTip",
				CaptionTextId = "Editor_Text_OrganizationalUnitList_Caption",
				ToolTipTextId = "Editor_Text_OrganizationalUnitList_Caption_ToolTip",
				DescriptionName = new StringValueDescription { Key = "NameX" },
				ItemName = itemName,
				GetIdentity = identity,
				ServiceGets = new [] {
					new ServiceDescriptionGet {
						// The root get passes null as the identifier array and an empty string as
						// its last argument.
						Interface = typeof(IOrganizationalUnitService),
						Parameters = (resourcePredicate) => new object [] { OrganizationIdentifier.Default, null, MyViewPeriod.Test, string.Empty },
						MethodName = "GetOrganizationalUnitDescendantsWithInclude",
						GetIterator = GetIteratorListFromRoot
					},
					new ServiceDescriptionGet {
						Interface = typeof(IOrganizationalUnitService),
						ArgumentFieldDescriptions = new[] {
							new SimpleClientEditorFieldDescription {
								// Declares that this get takes its argument from the Id field of
								// an OrganizationalUnit.
								ResourceTypeName = typeof(OrganizationalUnit).FullName, FieldName = "Id", TSValueTypeName = "M3.Shared.Items.TSIdent", ValueDescription = new IdentValueDescription()
							}
						},
						Parameters = (resourcePredicate) => {
							// The predicate is cast with "as", so the Id lookup below needs an
							// OrganizationalUnit to be passed in.
							var resource = resourcePredicate as OrganizationalUnit;
							// The internal id is sent as a single Identifier with a null Source,
							// and its Value is the id's string form, or null when there is no
							// internal id.
							var Id = resource.Id.ToInternalId();
							return new object[] { OrganizationIdentifier.Default,
									new Identifier[] { new Identifier { Source = null, Value = Id != null ? Id.ToString() : null } },
									LanvoTo.Component.Organization.Items.Services.MyViewPeriod.Test, string.Empty };
						},
						MethodName = "GetOrganizationalUnitsWithInclude",
						GetIterator = GetIteratorListFromSubTree,
						FieldPath = new FieldDescription {ResourceTypeName= typeof(OrganizationalUnit).FullName, FieldPath = "EmployeeGroups[]"}
					}
				},
				ServiceDescriptionDelete = new ServiceDescriptionDelete {
					Interface = typeof(ITimeZone),
					MethodName = "Not used",
					Parameters = descDelete,
				},
				ServiceDescriptionAdd = new ServiceDescriptionAdd {
					Interface = typeof(ITimeZone),
					MethodName = "Not used",
					Parameters = descAdd,
				},
				ServiceDescriptionUpdate = new ServiceDescriptionUpdate {
					Interface = typeof(ITimeZone),
					MethodName = "Not used",
					Parameters = descUpdate,
				},
				ResourceTypeName = typeof(OuIdNamePath).FullName,
				FieldGroupList = new List<SimpleClientEditorFieldGroup>(new[]{
					new SimpleClientEditorFieldGroup {
						// One group with three fields: a hidden identity Id, then Name and Path as
						// non-nullable strings of 0 to 4000 characters.
						GroupName = "Organisationslista",
						ToolTip = "toolTip",
						GroupNameTextId = "Editor_Text_OrganizationalUnitList_GroupName",
						ToolTipTextId = "Editor_Text_OrganizationalUnitList_GroupName_ToolTip",
						Collapsed = false,
						FieldList = new List<SimpleClientEditorFieldDescription>(new[] {
							new SimpleClientEditorFieldDescription {
								ResourceTypeName = typeof(OuIdNamePath).FullName,
								FieldName = "Id",
								TSValueTypeName = "M3.Shared.Items.TSIdent",
								ValueDescription = new IdentValueDescription {
									Key = "Not used",
									Hidden = true,
									Label = "Hidden",
									ToolTip = "Hidden",
									IsIdentity = true
								}
							},
							new SimpleClientEditorFieldDescription {
								ResourceTypeName = typeof(OuIdNamePath).FullName,
								FieldName = "Name",
								TSValueTypeName = "M3.Shared.Items.TSString",
								ValueDescription = new StringValueDescription {
									Key = "Not Used",
									ToolTip = "toolTip",
									Label = "Organisationsenhet",
									Hidden = false,
									Nullable = false,
									DefaultValue = new TSString("defaultValue"),
									MinLen = 0,
									MaxLen = 4000,
									LabelTextId = "Editor_Text_OrganizationalUnitList_Name",
									ToolTipTextId = "Editor_Text_OrganizationalUnitList_Name_ToolTip",
								}
							},
							new SimpleClientEditorFieldDescription {
								ResourceTypeName = typeof(OuIdNamePath).FullName,
								FieldName = "Path",
								TSValueTypeName = "M3.Shared.Items.TSString",
								ValueDescription = new StringValueDescription {
									Key = "Not Used",
									ToolTip = "toolTip",
									Label = "Hierarki",
									Hidden = false,
									Nullable = false,
									DefaultValue = new TSString("defaultValue"),
									MinLen = 0,
									MaxLen = 4000,
									LabelTextId = "Editor_Text_OrganizationalUnitList_Path",
									ToolTipTextId = "Editor_Text_OrganizationalUnitList_Path_ToolTip",
								}
							}
						})
					}
				}),
				ChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[] { }),
				DetailedChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[] { }),
				ActionList = new List<ActionDescription>(new[] {
					new ActionDescription {
						// The editor's only action, placed in the UpdateSave group.
						Label = "Ångra",
						LabelTextId = "Editor_Text_OrganizationalUnitList_Reload",
						Group = ActionDescription.ActionGroup.UpdateSave
					}
				}),
			};
			// The configured editor is converted with CreateItemDescription, and that result is
			// what callers receive.
			return result.CreateItemDescription();
		}
	}
}
