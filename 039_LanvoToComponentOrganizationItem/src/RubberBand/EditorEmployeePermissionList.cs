/*
 * Builds the description of a client editor that lists every employee holding a permission on an
 * organizational unit, with the role name and a reference to the unit the permission belongs to.
 * Create registers the row type and configures the editor's identity, fields and actions. It also
 * wires up a service call whose raw result GetIterator flattens into one row per employee
 * permission. GetIterator is handed over as a delegate, not called here, so its work happens
 * wherever that delegate is later invoked and enumerated.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Component.Organization.Items;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;


namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Static-only class whose members together produce the editor description and turn service
    /// results into its rows.
    /// </summary>
    public class EditorEmployeePermissionList
    {
        /// <summary>
        /// Yields one EmployeePermisionInOu row per permission whose item is an Employee; units
        /// with null or empty Permissions and non-employee items yield nothing. Because it uses
        /// yield return, the cast and the loops run only when the caller enumerates the sequence,
        /// and an InvalidCastException surfaces then if result is not an OrganizationalUnit array.
        /// </summary>
        public static IEnumerable<object> GetIterator(object result)
        {
            OrganizationalUnit[] ou = (OrganizationalUnit[])result;
            foreach (OrganizationalUnit o in ou)
            {
                if (o.Permissions != null && o.Permissions.Length > 0)
                {
                    foreach (Permission p in o.Permissions)
                    {
                        if (p.Item != null && p.Item is Employee)
                        {
                            Employee emp = p.Item as Employee;
                            // Formats the text as number, first name, optional middle name, then a
                            // comma and the last name: number 42, Anna, empty middle name and Berg
                            // give "42 - Anna, Berg", while middle name Maria gives "42 - Anna
                            // Maria, Berg".
                            string epmployee = emp.EmployeeNumber + " - " + emp.Name.FirstName + (String.IsNullOrEmpty(emp.Name.MiddleName)? "" : " " + emp.Name.MiddleName) + ", " + emp.Name.LastName;
                            // fk_OU comes from the permission's own unit, converted with
                            // ToInternalId, while ParentOuId is the unit being iterated;
                            // ParentOuId is what GetIdentity and the hidden identity field read,
                            // and fk_OU feeds the unit reference field.
                            yield return new EmployeePermisionInOu() { Employee = epmployee, Role = p.Rights.Name, fk_OU = p.OrganizationalUnit.Id.ToInternalId(), ParentOuId = o.Id };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assembles the editor step by step and returns its item description rather than the
        /// editor object itself.
        /// </summary>
        public static LanvoTo.Items.Rubberband.SimpleClientEditor Create()
        {
            // Registers the row type before the description refers to it by name in
            // ResourceTypeName and in the field descriptions.
            LanvoTo.Items.Rubberband.RegistrateExtraTypes.Registrate(new[] { typeof(EmployeePermisionInOu)});

            LanvoTo.Items.Rubberband.SimpleClientEditor result = new LanvoTo.Items.Rubberband.SimpleClientEditor
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/EmployeePermissionList",
                Caption = "Personer med behörighet",
                ToolTip = "ToolTip",
                MenuTextId = "Text_Editor_EmployeePermisionInOu_Menu",
                CaptionTextId = "Text_Editor_EmployeePermisionInOu_Caption",
                ToolTipTextId = "Text_Editor_EmployeePermisionInOu_Caption_ToolTip",
                DescriptionName = new StringValueDescription { Key = "NameX" },
                ItemName = x =>
                {
                    // Shows a row as its employee text plus its role, e.g. "42 - Anna, Berg
                    // Admin"; the hard cast throws if the editor passes any other type.
                    EmployeePermisionInOu ou = (EmployeePermisionInOu)x;
                    return new PRITANEX.Shared.Items.TSString(ou.Employee + " " + ou.Role);
                },
                GetIdentity = item => item.ValueList["ParentOuId"]

            };

            result.ServiceGets = new[]{
                new LanvoTo.Items.Rubberband.ServiceDescriptionGet
                {
                    // The method named in MethodName is called on this interface. Parameters
                    // builds its arguments from the selected unit: the default organization, that
                    // unit's Id, a view period and an include path for permissions with their
                    // employees and units, which GetIterator relies on when it reads p.Item and
                    // p.OrganizationalUnit. The as cast yields null for a non-unit predicate, so
                    // reading .Id then throws.
                    Interface = typeof(LanvoTo.WebTime.Bocif.IOrganizationalUnitService), 
                    ArgumentFieldDescriptions = new[]{
						new LanvoTo.Items.Rubberband.SimpleClientEditorFieldDescription
						{ 
							ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit", 
							FieldName = "Id", 
							TSValueTypeName = "M3.Shared.Items.TSIdent",
							ValueDescription = new IdentValueDescription() 
						}
					},
                    Parameters = resourcePredicate => new object[] { LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default, (resourcePredicate as LanvoTo.WebTime.Bocif.OrganizationalUnit).Id, MyViewPeriod.Test,"Permission/Employee|Permission/OrganizationalUnit" },
                    MethodName = "GetOrganizationalUnitsWithInclude",
                    GetIterator = GetIterator,
                    FieldPath = new LanvoTo.Items.Rubberband.FieldDescription{ ResourceTypeName = "LanvoTo.WebTime.Bocif.OrganizationalUnit", FieldPath = "EmployeeGroups[]" }
                },
            };
            // Set to the row type's full name, the same string each field description below spells
            // out literally.
            result.ResourceTypeName = typeof(EmployeePermisionInOu).FullName;
            result.FieldGroupList = new List<SimpleClientEditorFieldGroup>(){
				new SimpleClientEditorFieldGroup
				{
					GroupName = "groupName",
					ToolTip = "toolTip",
					GroupNameTextId = "Text_Editor_EmployeePermisionInOu_GroupName",
					ToolTipTextId= "Text_Editor_EmployeePermisionInOu_GroupName_ToolTip",
					Collapsed = false,
					FieldList = new List<SimpleClientEditorFieldDescription>(){


					new SimpleClientEditorFieldDescription
					{
						// Hidden and marked IsIdentity so that it agrees with GetIdentity, which
						// reads the same ParentOuId key from ValueList; the visible fields that
						// follow are all read-only.
						ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeePermisionInOu",
						FieldName = "ParentOuId",
						TSValueTypeName = "M3.Shared.Items.TSIdent",
						ValueDescription = new IdentValueDescription { Key = "Not used" , Hidden = true, Label = "Hidden", ToolTip = "Hidden", IsIdentity = true }
					},
                    new SimpleClientEditorFieldDescription
					{
                        ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeePermisionInOu",
						FieldName = "Employee",
						IsReadonly = true,
						TSValueTypeName = "M3.Shared.Items.TSString",
						ValueDescription = new StringValueDescription { Key = "Not used" , ToolTip = "toolTip", Label = "Person", Hidden = false, Nullable = false, DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"), MinLen = 0, MaxLen = 4000, LabelTextId = "Text_Editor_EmployeePermisionInOu_Employee", ToolTipTextId = "Text_Editor_EmployeePermisionInOu_Employee_ToolTip"}
					},
                    new SimpleClientEditorFieldDescription
					{
                        ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeePermisionInOu",
						FieldName = "Role",
						IsReadonly = true,
						TSValueTypeName = "M3.Shared.Items.TSString",
						ValueDescription = new StringValueDescription { Key = "Not used" , ToolTip = "toolTip", Label = "Roll", Hidden = false, Nullable = false, DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"), MinLen = 0, MaxLen = 4000, LabelTextId = "Text_Editor_EmployeePermisionInOu_Role", ToolTipTextId = "Text_Editor_EmployeePermisionInOu_Role_ToolTip"}
					},
                    new SimpleClientEditorFieldDescription
					{
						ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeePermisionInOu",
                        FieldName = "fk_OU",
                        IsReadonly = true,
                        TSValueTypeName = "M3.Shared.Items.TSRef",
                        ValueDescription = new ReferenceValueDescription { Key = "Not used", Label = "Organisationsenhet", KeyCache = ":Cache:storedInRoot:OrganisationalUnitList", Predicate = new PRITANEX.Shared.Items.PredicateCollection(new[] { new Relation("fk_OU", "Id") }), ToolTip = "Organisationsenhet", Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList"}
					},
				}
				}
			};

            // Empty lists, so the editor opens no child or detailed child editors.
            result.ChildEditors = new List<ReferenceValueDescription>();
			result.DetailedChildEditors = new List<ReferenceValueDescription>();
			// Declares the Save, New, Delete and Reload actions; only New carries a construction
			// relation, pointing at the TimeRTimeZone editor URI with no list relations.
			result.ActionList = new List<ActionDescription>()
			{
                new ActionDescription { Label= "Spara", LabelTextId = "Text_Editor_EmployeePermisionInOu_Save", Group = ActionDescription.ActionGroup.Save },
                new ActionDescription { Label = "Ny", LabelTextId = "Text_Editor_EmployeePermisionInOu_New", Group = ActionDescription.ActionGroup.New, ConstructionRelations = new List<ConstructionRelation> { new ConstructionRelation { Uri = "LanvoTo.zalnebex.se/RubberBand/TimeRTimeZone", ListRelations = new List<Relation>() } }},
                new ActionDescription { Label = "Ta bort" , LabelTextId = "Text_Editor_EmployeePermisionInOu_Delete", Group = ActionDescription.ActionGroup.Delete },
                new ActionDescription { Label = "Ångra" , LabelTextId = "Text_Editor_EmployeePermisionInOu_Reload", Group = ActionDescription.ActionGroup.Reload }
			};

            // Every property must already be set here, since the returned description is produced
            // from the editor's state at this call.
            return result.CreateItemDescription();
        }
    }
}
