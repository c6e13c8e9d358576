/*
 * Configures a generic client editor for employees, in which each item is an organizational unit
 * carrying exactly one employment membership. Create fills a SimpleClientEditor with captions,
 * text ids, one field group and four actions. It also plugs in static delegates that turn an item
 * into service call arguments for get, add, delete and update. The get service's result passes
 * through GetIteratorEmp, which splits each unit into one item per membership that has an
 * employment, and the name and update delegates then read Resources[0] of such an item. Field
 * paths are rooted at OrganizationalUnit, so they bind into that single membership.
 */
using System.Collections.Generic;
using System.ComponentModel;

using System.IO;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;

using LanvoTo.Items.Rubberband;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Holds only static members, so the delegates that Create wires up are shared by every editor
    /// it builds.
    /// </summary>
    public class EditorEmployee
    {
        /// <summary>
        /// Builds the display name from the first membership: last, middle and first name joined by
        /// single spaces, then " - " and the employee number. An empty middle name leaves two
        /// spaces: last "L", middle "", first "F" and number "7" give "L  F - 7". The item must be
        /// an OrganizationalUnit with at least one resource whose Employment and Employee are set,
        /// as GetIteratorEmp produces; otherwise the cast, the indexing or a member access throws.
        /// </summary>
        private static ToItemName toItemName = (r) =>
            new TSString(((OrganizationalUnit)r).Resources[0].Employment.Employee.Name.LastName + " " + ((OrganizationalUnit)r).Resources[0].Employment.Employee.Name.MiddleName + " " + ((OrganizationalUnit)r).Resources[0].Employment.Employee.Name.FirstName
            + " - " + ((OrganizationalUnit)r).Resources[0].Employment.Employee.EmployeeNumber);

        /// <summary>
        /// Produces the argument array for GetOrganizationalUnitsWithInclude: organization, unit
        /// identifiers, view period, and the include path that brings memberships, employments and
        /// employees into the result. Only the interface and method name are given for the call, so
        /// the array order must match the service method's parameter order.
        /// </summary>
        private static ServiceParametersGet serviceParametersGet = (resourcePredicate) =>
        {
            // The as-cast yields null for any other type, and the Id check below then throws a
            // NullReferenceException, so the predicate has to be an OrganizationalUnit.
            OrganizationalUnit ou = (resourcePredicate as OrganizationalUnit);

            // When the unit has no id, a one-element identifier array built from null and the text
            // "null" takes the place of the missing id, so the second argument is never null.
            if (ou.Id == null)
                return new object[] { 
                    OrganizationIdentifier.Default,
                    new Identifier[] {new Identifier(null, "null")},
                    MyViewPeriod.Test,
                    "ResourceMembership/Employment/Employee"
                };
            else
            {
                // Otherwise the unit's own identifier collection is passed unchanged as the second
                // argument.
                return new object[] { 
                    OrganizationIdentifier.Default,
                    ou.Id,
                    MyViewPeriod.Test,
                    "ResourceMembership/Employment/Employee"
                };
            }
        };

        /// <summary>
        /// Flattens the get result into editor items: for each unit it makes one copy per
        /// membership whose Employment is set, and each copy holds only that membership. A unit
        /// with three memberships, one of them lacking an employment, yields two items. Because
        /// this is an iterator, nothing runs until the caller enumerates it, so a bad cast surfaces
        /// during enumeration rather than at the call.
        /// </summary>
        public static IEnumerable<object> GetIteratorEmp(object result)
        {
            // The result must be an object[] whose elements are all OrganizationalUnit; any other
            // element type throws InvalidCastException when that element is reached.
            foreach (OrganizationalUnit ou in (object[])result)
            {
                // Units with null or empty Resources yield no items at all.
                if (ou.Resources != null && ou.Resources.Length > 0)
                {
                    // Each membership is handled on its own, so one unit can produce several items
                    // that share its Id, Name and Path.
                    foreach (ResourceMembership rm in ou.Resources)
                    {
                        // Memberships without an employment are skipped, since the item name and
                        // every employee field path go through Employment.Employee.
                        if (rm.Employment != null)
                        {
                            // Copies the unit-level values onto a fresh unit, so each item can
                            // carry a different single membership without changing the unit in the
                            // result. Nested values such as Administration, Permissions and
                            // History are assigned from the source, not rebuilt. SubUnits,
                            // Statistics and EffectiveRights are set to null, so items never carry
                            // them.
                            OrganizationalUnit temp = new OrganizationalUnit
                            {
                                Id = ou.Id,
                                Name = ou.Name,
                                ParentUnit = ou.ParentUnit,
                                Path = ou.Path,
                                IsAttestUnit = ou.IsAttestUnit,
                                IsAttestUnitSpecified = ou.IsAttestUnitSpecified,
                                IsPayrollUnit = ou.IsPayrollUnit,
                                IsPayrollUnitSpecified = ou.IsPayrollUnitSpecified,
                                IsSelfAttestUnit = ou.IsSelfAttestUnit,
                                IsSelfAttestUnitSpecified = ou.IsSelfAttestUnitSpecified,
                                Subsidiary = ou.Subsidiary,
                                Resources = new ResourceMembership[]
                        {
                            new ResourceMembership
                            {
                                // The membership is rebuilt with the source values, except
                                // Workdays, which is left null.
                                Id = rm.Id,
                                Employment = rm.Employment,
                                OrganizationalUnit = rm.OrganizationalUnit,
                                IsPrimary = rm.IsPrimary,
                                IsPrimarySpecified = rm.IsPrimarySpecified,
                                IsAttestationDelegated = rm.IsAttestationDelegated,
                                IsAttestationDelegatedSpecified = rm.IsAttestationDelegatedSpecified,
                                IsPayrollDelegated = rm.IsPayrollDelegated,
                                IsPayrollDelegatedSpecified = rm.IsPayrollDelegatedSpecified,
                                DelegatedRights = rm.DelegatedRights,
                                PlannedSchedule = rm.PlannedSchedule,
                                History = rm.History,
                                Workdays = null,
                            }
                        },
                                Administration = ou.Administration,
                                EmployeeGroups = ou.EmployeeGroups,
                                Permissions = ou.Permissions,
                                Terminals = ou.Terminals,
                                SubUnits = null,
                                Statistics = null,
                                EffectiveRights = null,
                                History = ou.History
                            };
                            // Each copy is handed out as soon as it is built, so a caller that
                            // stops early never builds the rest.
                            yield return temp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the delete arguments: organization, the first element of the unit's Id, and view
        /// period. The cast is direct, so a resource that is not a unit throws
        /// InvalidCastException, and an empty Id collection fails on the index.
        /// </summary>
        private static ServiceParametersDelete serviceParametersDelete = (resource) =>
            {
                return new object[]
                            {
                                OrganizationIdentifier.Default, //OrganizationIdentifier
                                ((OrganizationalUnit)resource).Id[0],                      //ResourceIdentifier
                                MyViewPeriod.Test,              //ViewPeriod
                            };
            };

        /// <summary>
        /// Passes the whole new unit as the middle argument, between organization and view period,
        /// without unpacking it.
        /// </summary>
        private static ServiceParametersAdd serviceParametersAdd = (resource) =>
            {
                return new object[]
                            {
                                OrganizationIdentifier.Default, //OrganizationIdentifier
                                resource,                      //Big object new resource
                                MyViewPeriod.Test,              //ViewPeriod
                            };
            };

        /// <summary>
        /// Only the employee of the first membership is sent for update, so unit-level values are
        /// not part of this call. The resource must be a unit with at least one membership carrying
        /// an employment; otherwise the as-cast or the member access throws.
        /// </summary>
        private static ServiceParametersUpdate serviceParametersUpdate = (item, resource) =>
            {
                Employee e = (resource as OrganizationalUnit).Resources[0].Employment.Employee;
                
                // This call passes ViewPeriod.Always, while the get, add and delete delegates pass
                // MyViewPeriod.Test.
                return new object[]
                            {
                                OrganizationIdentifier.Default, //OrganizationIdentifier
                                e,     
                                ViewPeriod.Always               //ViewPeriod
                            };
            };



        /// <summary>
        /// Assembles the full editor description in one pass and returns what CreateItemDescription
        /// derives from it. Each call builds a new editor but reuses the same static delegates.
        /// </summary>
        public static SimpleClientEditor Create()
        {
            SimpleClientEditor scr = new SimpleClientEditor();
            // The same URI appears in the New action's construction relation below, so changing it
            // here means changing it there as well.
            scr.ComponentUri = "LanvoTo.zalnebex.se/RubberBand/EmployeeRegister";
            // Each literal caption or tooltip here has a matching text id set next to it; keep
            // each pair in step when editing either one.
            scr.Caption = "Personalregister";
            scr.ToolTip = "ToolTip";
            scr.MenuTextId = "Text_Editor_Employee_Menu";
            scr.CaptionTextId = "Text_Editor_Employee_Caption";
            scr.ToolTipTextId = "Text_Editor_Employee_Caption_ToolTip";

            scr.DescriptionName = new StringValueDescription() { Key = "Name" };


            // Item labels come from toItemName, which depends on the single-membership shape that
            // GetIteratorEmp produces.
            scr.ItemName = toItemName;

            // One get description: the named method on IOrganizationalUnitService is called with
            // the array from serviceParametersGet, and its result goes through GetIteratorEmp to
            // form the item list.
            scr.ServiceGets = new ServiceDescriptionGet[]
                {
                    new ServiceDescriptionGet
                    {
                        Interface = typeof(IOrganizationalUnitService),
                        Parameters = serviceParametersGet,
                        MethodName = "GetOrganizationalUnitsWithInclude",
                        GetIterator = GetIteratorEmp
                    }
                };

            // Delete and add target the unit service and pass unit-based arguments, while update
            // below targets the employee service.
            scr.ServiceDescriptionDelete = new ServiceDescriptionDelete()
            {
                Interface = typeof(IOrganizationalUnitService),
                MethodName = "Delete $BUGBUG",
                Parameters = serviceParametersDelete
                
            };

            scr.ServiceDescriptionAdd = new ServiceDescriptionAdd()
            {
                Interface = typeof(IOrganizationalUnitService),
                MethodName = "Create $BUGBUG",
                Parameters = serviceParametersAdd
            };

            // Update goes to IEmployeeService with only the Employee object, unlike add and
            // delete, which work from the unit.
            scr.ServiceDescriptionUpdate = new ServiceDescriptionUpdate()
            {
                Interface = typeof(IEmployeeService),
                MethodName = "UpdateEmployee",
                Parameters = serviceParametersUpdate
            };

            // Items are typed as OrganizationalUnit, matching the ResourceTypeName set on every
            // field description below.
            scr.ResourceTypeName = typeof(OrganizationalUnit).FullName;

                // A single field group holds every field of this editor.
                scr.FieldGroupList = new List<SimpleClientEditorFieldGroup>
                    (
                        new SimpleClientEditorFieldGroup[]
                        {
                            new SimpleClientEditorFieldGroup
                            {
                                // Each visible string field in this group allows 0 to 50
                                // characters and defaults to an empty TSString.
                                GroupName = "Personuppgifter",
                                ToolTip ="Fyll i och var glad",
                                GroupNameTextId = "Text_Editor_Employee_GroupName",
                                ToolTipTextId = "Text_Editor_Employee_GroupName_ToolTip", 
                                FieldList = new List<SimpleClientEditorFieldDescription>
                                (
                                    new SimpleClientEditorFieldDescription[]
                                    {
                                        new SimpleClientEditorFieldDescription
                                        {
                                            // Field paths use Resources[] to reach into the
                                            // membership list, and for items from GetIteratorEmp
                                            // that list has one entry, so each path refers to one
                                            // employee. The first two fields are hidden and keep
                                            // the employee identifier and the unit Id on the item
                                            // without showing them.
                                            ResourceTypeName = typeof(OrganizationalUnit).FullName,
                                            FieldName = "Resources[].Employment.Employee.Id",
                                            TSValueTypeName = typeof(TSIdent).FullName,
                                            ValueDescription = new IdentValueDescription
                                            {
                                                Hidden = true,
                                                Label = "Hidden",
                                                ToolTip = "Hidden",
                                            }
                                        },
                                        new SimpleClientEditorFieldDescription
                                        {
                                            ResourceTypeName = typeof(OrganizationalUnit).FullName,
                                            FieldName = "Id",
                                            TSValueTypeName = typeof(TSRef).FullName,
                                            ValueDescription = new ReferenceValueDescription
                                            {
                                                Hidden = true,
                                                Label = "Hidden",
                                                ToolTip = "Hidden",
                                            }
                                        },
                                        new SimpleClientEditorFieldDescription
                                        {
                                            ResourceTypeName = typeof(OrganizationalUnit).FullName,
                                            FieldName = "Resources[].Employment.Employee.EmployeeNumber",
                                            TSValueTypeName = typeof(TSString).FullName,
                                            ValueDescription = new StringValueDescription
                                            {
                                                Label = "Anställningsnummer",
                                                ToolTip = "Anställningsnummer",
                                                DefaultValue =new TSString(""),
                                                MaxLen = 50,
                                                MinLen = 0, 
                                                LabelTextId = "Text_Editor_Employee_EmployeeNumber",
                                                ToolTipTextId = "Text_Editor_Employee_EmployeeNumber_ToolTip"
                                            }
                                        },
                                        new SimpleClientEditorFieldDescription
                                        {
                                             ResourceTypeName = typeof(OrganizationalUnit).FullName,
                                             FieldName = "Resources[].Employment.Employee.Name.FirstName",
                                             TSValueTypeName = typeof(TSString).FullName,
                                             ValueDescription = new StringValueDescription{
                                                 Label = "Förnamn",
                                                 ToolTip = "Förnamn",
                                                 DefaultValue =new TSString(""),
                                                 MaxLen = 50,
                                                 MinLen = 0,
                                                 LabelTextId = "Text_Editor_Employee_FirstName",
                                                 ToolTipTextId = "Text_Editor_Employee_FirstName_ToolTip"
                                             }
                                        },
                                        new SimpleClientEditorFieldDescription
                                        {
                                            ResourceTypeName = typeof(OrganizationalUnit).FullName,
                                            FieldName = "Resources[].Employment.Employee.Name.MiddleName",
                                            TSValueTypeName = typeof(TSString).FullName,
                                            ValueDescription = new StringValueDescription{
                                                Label = "Mellannamn",
                                                ToolTip = "Mellannamn",
                                                DefaultValue =new TSString(""),
                                                MaxLen = 50,
                                                MinLen = 0, 
                                                LabelTextId = "Text_Editor_Employee_MiddleName",
                                                ToolTipTextId = "Text_Editor_Employee_MiddleName_ToolTip"
                                            }
                                        },
                                        new SimpleClientEditorFieldDescription
                                        {
                                            ResourceTypeName = typeof(OrganizationalUnit).FullName,
                                            FieldName = "Resources[].Employment.Employee.Name.LastName",
                                            TSValueTypeName = typeof(TSString).FullName,
                                            ValueDescription = new StringValueDescription{
                                                Label = "Efternamn",
                                                ToolTip = "Efternamn",
                                                DefaultValue =new TSString(""),
                                                MaxLen = 50,
                                                MinLen = 0, 
                                                LabelTextId = "Text_Editor_Employee_LastName",
                                                ToolTipTextId = "Text_Editor_Employee_LastName_ToolTip"
                                            }
                                        },
                                        
                                        new SimpleClientEditorFieldDescription
                                        {
                                            ResourceTypeName = typeof(OrganizationalUnit).FullName,
                                            FieldName = "Resources[].Employment.Employee.Signature",
                                            TSValueTypeName = typeof(TSString).FullName,
                                            ValueDescription = new StringValueDescription{
                                                Label = "Signatur",
                                                ToolTip = "Fältet signatur styr om det är tillåtet att identifiera sig manuellt vid terminalen enligt följande: 4 blanksteg - ej tillåtet, '0000' - tillåtet, 'nnnn' (4 siffror) - tillåtet med pin-kod.",
                                                DefaultValue =new TSString(""),
                                                MaxLen = 50,
                                                MinLen = 0, 
                                                LabelTextId = "Text_Editor_Employee_Signature",
                                                ToolTipTextId = "Text_Editor_Employee_Signature_ToolTip" 
                                            }
                                        }
                                    }
                                )
                            }
                        }
                    );                       

                // Both lists are set to empty rather than null, so this editor declares no child
                // or detailed child editors.
                scr.ChildEditors = new List<ReferenceValueDescription>();
                scr.DetailedChildEditors = new List<ReferenceValueDescription>();



                // Four actions are declared, one each for the save, construct, delete and reload
                // groups. The construct action points back at this editor's own URI with an empty
                // predicate collection.
                scr.ActionList = new List<ActionDescription>
                    (
                       new ActionDescription[]
                       {
                           new ActionDescription
                           {
                               Label = "Spara",
                               LabelTextId = "Text_Editor_Employee_Save",
                               Group = ActionDescription.ActionGroup.SAVE
                           },
                            new ActionDescription
                           {
                               Label = "New",
                               LabelTextId = "Text_Editor_Employee_New",
                               Group = ActionDescription.ActionGroup.CONSTRUCT,
                               ConstructionRelations = new List<ConstructionRelation>
                               (
                                    new ConstructionRelation[]
                                    {
                                        new ConstructionRelation
                                        (
                                            "LanvoTo.zalnebex.se/RubberBand/EmployeeRegister",
                                            new PredicateCollection
                                            (
                                                
                                            )
                                        )
                                    }
                                )
                           },
                            new ActionDescription
                           {
                               Label = "Ta bort",
                               LabelTextId = "Text_Editor_Employee_Delete",
                               Group = ActionDescription.ActionGroup.DELETE
                           },
                            new ActionDescription
                           {
                               Label = "Ångra",
                               LabelTextId = "Text_Editor_Employee_Reload",
                               Group = ActionDescription.ActionGroup.RELOAD
                           }
                       }
                    );

                // Callers receive the description built from scr, not the SimpleClientEditor
                // itself, and scr is not kept after this call.
                return scr.CreateItemDescription();
        }
    }  
}
