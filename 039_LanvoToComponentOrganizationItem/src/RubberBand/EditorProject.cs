/*
 * Builds the client editor description for the project register, which loads every Project through
 * the generic service's GetAll for the default organization with ViewPeriod.Always and an include
 * string for related data. Access requires the Project_Read right. Items are named "Projekt: "
 * plus the project name, and their identity is the "Id" value. GetIteratorProject separately
 * flattens an array of units into their terminals.
 */
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.Organization.Items.RubberBand {
	public class EditorProject {
		/// <summary>
		/// The cast means every resource passed here must be a Project.
		/// </summary>
		static ToItemName itemName = (object r) => new TSString("Projekt: " + ((Project)r).Name);
		static GetIdentity identity = (Item i) => i.ValueList["Id"];

		// Hack to dig out terminal for a specific OU
		public static IEnumerable<object> GetIteratorProject(object result) {
			// Each element is cast to OrganizationalUnit, and all terminals are yielded unit by
			// unit in array order; units whose Terminals is null or empty yield nothing.
			foreach(var ou in (object[])result) {
				var orgUnit = (OrganizationalUnit)ou;
				if(orgUnit.Terminals != null && orgUnit.Terminals.Length > 0) {
					foreach(var @ref in orgUnit.Terminals)
						yield return @ref;
				}
			}
		}

		/// <summary>
		/// Creates the project register editor description.
		/// </summary>
		/// <returns>The created item description.</returns>
		public static SimpleClientEditor Create(SimpleClientEditor activityEditor, SimpleClientEditor activityRelationshipEditor) {
			SimpleClientEditor result = new SimpleClientEditor {
				Menu = "Projekt/Projektregister",
				ComponentUri = "LanvoTo.zalnebex.se/RubberBand/ProjectRegister",
				Caption = "Projektregister",
				ToolTip = "ToolTip",
				DescriptionName = new StringValueDescription { Key = "Name" },
				RightsAttributes = new[] { RightsAttribute.Project_Read },
				ItemName = itemName,
				GetIdentity = identity,
				ServiceGets = new[] {
					new ServiceDescriptionGet {
						// The include string lists related paths separated by "|", with "/"
						// marking nested paths under Activity.
						Interface = typeof(IBocifService<Project>),
						Parameters = (resourcePredicate) => new object[] { OrganizationIdentifier.Default, ViewPeriod.Always, "OrganizationalUnit|Activity/ActivityAccountAssignment|Activity/CalcEngine" },
						MethodName = "GetAll"
					}
				},
				ResourceTypeName = typeof(Project).FullName,
				FieldGroupList = new List<SimpleClientEditorFieldGroup>(new SimpleClientEditorFieldGroup[0])
			};
			// The field group list is empty, so the description defines no field groups for
			// projects.
			return result.CreateItemDescription();
		}
	}
}
