/*
 * Builds the description of a read-only list editor that shows, for one organizational unit, each
 * employee group holding a permission there together with its role name. Create registers the row
 * type EmployeeGroupPermisionInOu and then fills a SimpleClientEditor with a single service get.
 * That get calls GetOrganizationalUnitsWithInclude on IOrganizationalUnitService, using the
 * arguments made by ServiceParametersGetAlias. GetIterator flattens the returned units into one
 * row per employee-group permission. ToItemNameAlias and GetIdentityAlias then turn rows and items
 * into display names and identities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PRITANEX.Shared.Remoting;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;
using LanvoTo.Component.Organization.Items.Services;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Has no instance state: the delegates and methods are static and reach the editor only
    /// through the description built by Create.
    /// </summary>
    public class EditorEmployeeGroupPermissionList
    {

        /// <summary>
        /// Wraps GetIterator in the GetIterator delegate type so it can be assigned to the service
        /// description's GetIterator property.
        /// </summary>
        static GetIterator GetIteratorAlias = GetIterator;

        /// <summary>
        /// The display name is the group name and the role joined by one space, so group "Sales"
        /// with role "Read" gives "Sales Read". The argument must be an EmployeeGroupPermisionInOu,
        /// or the cast throws InvalidCastException.
        /// </summary>
        static ToItemName ToItemNameAlias = (res) => { return new PRITANEX.Shared.Items.TSString(((EmployeeGroupPermisionInOu)res).EmployeeGroup + " " + ((EmployeeGroupPermisionInOu)res).Role); };

        /// <summary>
        /// Reads an item's identity from its ValueList entry stored under the key "Name".
        /// </summary>
        static GetIdentity GetIdentityAlias = (i) => { return i.ValueList["Name"]; };

        /// <summary>
        /// Produces the four positional arguments for the service call: the default organization,
        /// the unit's Id, the view period, and an include string that lists two permission paths
        /// separated by '|'. The predicate is expected to be an OrganizationalUnit; any other type
        /// makes the as-cast yield null, and reading ou.Id then throws NullReferenceException.
        /// </summary>
        static ServiceParametersGet ServiceParametersGetAlias = (resourcePredicate) => 
        { 
            OrganizationalUnit ou = resourcePredicate as OrganizationalUnit;
            return new object[] { OrganizationIdentifier.Default, ou.Id, MyViewPeriod.Test, "Permission/EmployeeGroup|Permission/OrganizationalUnit" }; 
        }; 

       /// <summary>
       /// Casts the service result to OrganizationalUnit[] and yields one row for each permission
       /// whose Item is an EmployeeGroup. Rows are produced lazily, so the cast and any exception
       /// surface only during enumeration. For example, a unit with three permissions, two of them
       /// on employee groups, yields two rows, both with ParentOUId set to that unit's Id.
       /// </summary>
       public static IEnumerable<object>GetIterator(object result)
        {

            OrganizationalUnit[] ous = (OrganizationalUnit[])result;
            foreach(OrganizationalUnit ou in ous)
            {
                // A unit whose Permissions array is null or empty adds no rows.
                if (ou.Permissions != null && ou.Permissions.Length > 0)
                {
                    foreach (Permission permission in ou.Permissions)
                    {
                        // Only permissions granted to an employee group become rows; permissions
                        // on other item types are skipped.
                        if (permission.Item != null && permission.Item is EmployeeGroup)
                        {
                            EmployeeGroup eg = permission.Item as EmployeeGroup;
                            string name = eg.Name;
                            // fk_OU comes from the permission's own unit, converted to an internal
                            // id, while ParentOUId keeps the Id of the unit being iterated, so the
                            // two are filled from separate sources.
                            yield return new EmployeeGroupPermisionInOu()
                            {
                                EmployeeGroup = name,
                                Role = permission.Rights.Name,
                                fk_OU = IdentifierTransformations.ToInternalId(permission.OrganizationalUnit.Id),
                                ParentOUId = ou.Id
                            };
                        }
                    }

                }

            }

        }

        /// <summary>
        /// Registers the row type first and only then builds and converts the editor description,
        /// so the type is registered before CreateItemDescription runs.
        /// </summary>
        public static SimpleClientEditor Create()
        {
            RegistrateExtraTypes.Registrate(new Type[] { typeof(EmployeeGroupPermisionInOu) });


            SimpleClientEditor descr = new SimpleClientEditor()
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/EmployeeGroupPermissionList",
                Caption = "Grupper med behörighet",
                ToolTip = "ToolTip",

                //Text Ids so that the Simple editor displays text from the resources files (for Swedish/English )
                MenuTextId = "Text_Editor_EmployeeGroupPermisionInOu_Menu",
                CaptionTextId = "Text_Editor_EmployeeGroupPermisionInOu_Caption",
                ToolTipTextId = "Text_Editor_EmployeeGroupPermisionInOu_Caption_ToolTip",

                DescriptionName = new StringValueDescription() { Key = "NameX" },
                ItemName = ToItemNameAlias,
                GetIdentity = GetIdentityAlias,

                ServiceGets = new ServiceDescriptionGet[]
                {
                 
                    new ServiceDescriptionGet()
                    {
                        // Interface and MethodName name the remote call, Parameters supplies its
                        // arguments, and GetIterator turns its result into rows.
                        Interface= typeof(IOrganizationalUnitService),
                        Parameters = ServiceParametersGetAlias,
                        MethodName = "GetOrganizationalUnitsWithInclude",
                        GetIterator = GetIteratorAlias,
                        FieldPath = new FieldDescription() 
                        { 
                            ResourceTypeName="LanvoTo.WebTime.Bocif.OrganizationalUnit", 
                            FieldPath = "Used???[]"
                        },
                        ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[]{ 
                            new SimpleClientEditorFieldDescription()
                            {
                                 // The unit Id argument is described as a hidden identity field,
                                 // so it carries the key without being shown.
                                 ResourceTypeName="LanvoTo.WebTime.Bocif.OrganizationalUnit", 
                                 FieldName="Id" ,
                                 TSValueTypeName="M3.Shared.Items.TSIdent", 
                                ValueDescription = new IdentValueDescription() { Key="Not used", Hidden = true, Label="Hidden", ToolTip="Hidden",  IsIdentity = true }
                              }}
                        }
                },

                ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupPermisionInOu",

                FieldGroupList = new List<SimpleClientEditorFieldGroup>(new SimpleClientEditorFieldGroup[] {   
                new SimpleClientEditorFieldGroup() {
                     // The single group holds three fields: a hidden ParentOUId identity and the
                     // read-only EmployeeGroup and Role strings, each allowed up to 4000
                     // characters.
                     GroupName= "groupName",
                     ToolTip = "toolTip",
                     GroupNameTextId="Text_Editor_EmployeeGroupPermisionInOu_GroupName",
                     ToolTipTextId="Text_Editor_EmployeeGroupPermisionInOu_GroupName_ToolTip",
                     Collapsed=false,
                     FieldList = new List<SimpleClientEditorFieldDescription>(new SimpleClientEditorFieldDescription[] {
                        new SimpleClientEditorFieldDescription(){
                              // ParentOUId is the field flagged IsIdentity for the rows, and it
                              // stays hidden.
                              ResourceTypeName="LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupPermisionInOu", 
                              FieldName="ParentOUId" ,
                              TSValueTypeName="M3.Shared.Items.TSIdent", 
                              ValueDescription = new IdentValueDescription() { Key="Not used", Hidden = true, Label="Hidden", ToolTip="Hidden",  IsIdentity = true }
                           },
                         new SimpleClientEditorFieldDescription(){
                              ResourceTypeName="LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupPermisionInOu", 
                              FieldName="EmployeeGroup" ,
                              IsReadonly=true,
                              TSValueTypeName="M3.Shared.Items.TSString", 
                              ValueDescription = new StringValueDescription() {
                                   Key="Not used", ToolTip="toolTip", Label="Persongrupp", Hidden = false, Nullable=false, DefaultValue=new TSString("defaultValue"), MinLen=0, MaxLen=4000 ,
                                    LabelTextId ="Text_Editor_EmployeeGroupPermisionInOu_EmployeeGroup",
                                    ToolTipTextId ="Text_Editor_EmployeeGroupPermisionInOu_EmployeeGroup_ToolTip"
                                 }
                           }       ,
                         new SimpleClientEditorFieldDescription(){
                              ResourceTypeName="LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupPermisionInOu", 
                              FieldName="Role" ,
                              IsReadonly=true,
                              TSValueTypeName="M3.Shared.Items.TSString", 
                              ValueDescription = new StringValueDescription() {
                                   Key="Not used", ToolTip="toolTip", Label="Roll", Hidden = false, Nullable=false, DefaultValue=new TSString("defaultValue"), MinLen=0, MaxLen=4000 ,
                                    LabelTextId ="Text_Editor_EmployeeGroupPermisionInOu_Role",
                                    ToolTipTextId ="Text_Editor_EmployeeGroupPermisionInOu_Role_ToolTip"
                                 }
                           }      
                     })

                }
                }),
                ChildEditors = new List<ReferenceValueDescription>(),
                DetailedChildEditors = new List<ReferenceValueDescription>(),

                //Extra ordinary (predefined) Actions for the Simple editor.
                ActionList = new List<ActionDescription>(
                    new ActionDescription[] { 
                        new ActionDescription() { 
                              // The only extra action; it sits in the OK group, and its text id
                              // refers to a reload.
                              Label="Ångra", 
                              LabelTextId = "Text_Editor_EmployeeGroupPermisionInOu_Reload", 
                              Group = ActionDescription.ActionGroup.OK }

                    })

            };

            // The method's declared return type means the result of CreateItemDescription is
            // handed back as a SimpleClientEditor.
            var ii = descr.CreateItemDescription();

            return ii;

        }



    }
}
