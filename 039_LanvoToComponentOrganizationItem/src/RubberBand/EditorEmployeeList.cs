/*
 * Builds a read-only list editor that shows the employees of one employee group. Create registers
 * EmployeeGroupEmployees as the row type and describes one service get that calls
 * GetEmployeeGroupsWithInclude on IEmployeeGroupService. The get's inline Parameters delegate
 * turns a row's Id into the group identifier argument. Iterator flattens the returned groups into
 * one row per employee with a formatted name, and ToItemNameAlias uses that name as the display
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PRITANEX.Shared.Remoting;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.Transformations;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Row type for the list: Iterator fills Id with the employee's identifier array and EmpName
    /// with the formatted name.
    /// </summary>
    public class EmployeeGroupEmployees
    {
        /// <summary>
        /// The Parameters delegate reads this same field as the group identifier when a row serves
        /// as the predicate, and a null value there selects the branch that builds an identifier
        /// from nulls.
        /// </summary>
        public Identifier[] Id;
        public string EmpName;
    }

    public class EditorEmployeeList
    {

        /// <summary>
        /// Wraps Iterator in the GetIterator delegate type so it can be assigned to the service
        /// description.
        /// </summary>
        static GetIterator GetIteratorAlias = Iterator;

        /// <summary>
        /// The display name is EmpName unchanged; any argument that is not an
        /// EmployeeGroupEmployees makes the cast throw.
        /// </summary>
        static ToItemName ToItemNameAlias = (res) => 
        { 
           return new PRITANEX.Shared.Items.TSString(((EmployeeGroupEmployees)res).EmpName); 
        };

       /// <summary>
       /// Expects an object[] whose elements are all EmployeeGroup, because the foreach casts each
       /// element explicitly and another type throws InvalidCastException during enumeration. A
       /// group whose Employees array is null or empty yields nothing.
       /// </summary>
       public static IEnumerable<object>Iterator(object result)
        {

           object[] egs = (object[])result;
            foreach (EmployeeGroup er in egs)
            {
                if (er.Employees != null && er.Employees.Length != 0)
                {
                    foreach (Employee employee in er.Employees)
                    {
                       // The name is built as number, first name, optional middle name, a comma,
                       // then last name. For example, number 7 with names A, B and C gives "7 A B,
                       // C", and with no middle name it gives "7 A, C". A null Name throws
                       // NullReferenceException.
                       string name = employee.EmployeeNumber + " " +
                           employee.Name.FirstName + (String.IsNullOrEmpty(employee.Name.MiddleName) ? "" : " " + employee.Name.MiddleName) + ", " +
                           employee.Name.LastName;
                        yield return new EmployeeGroupEmployees()
                        {
                            Id = employee.Id,
                            EmpName = name,
                        };

                    }

                }


            }
        }

        /// <summary>
        /// Registers the row type before building the description and converting it with
        /// CreateItemDescription.
        /// </summary>
        public static SimpleClientEditor Create()
        {
            RegistrateExtraTypes.Registrate(new Type[] { typeof(EmployeeGroupEmployees) });


            SimpleClientEditor descr = new SimpleClientEditor()
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/EmployeeList",
                Caption = "Personlista",
                ToolTip = "ToolTip",

                //Text Ids so that the Simple editor displays text from the resources files (for Swedish/English )
                MenuTextId = "Text_Editor_EmployeeGroupEmployees_Menu",
                CaptionTextId = "Text_Editor_EmployeeGroupEmployees_Caption",
                ToolTipTextId = "Text_Editor_EmployeeGroupEmployees_Caption_ToolTip",
                DescriptionName = new StringValueDescription() { Key = "Name" },
                ItemName = ToItemNameAlias,

                ServiceGets = new ServiceDescriptionGet[]
                {
                 
                    new ServiceDescriptionGet()
                    {
                        Interface= typeof(IEmployeeGroupService),
                        Parameters = delegate(object resourcePredicate) 
                        {
                            // The predicate must be an EmployeeGroupEmployees; otherwise the
                            // as-cast yields null and reading resource.Id throws.
                            EmployeeGroupEmployees resource = resourcePredicate as EmployeeGroupEmployees;
                            // With no Id, the identifier is built from two nulls instead of being
                            // converted, so ToInternalIdentifier is only called with a non-null
                            // array.
                            if (resource.Id == null)
                            {
                                return new object[] { 
                                        OrganizationIdentifier.Default, 
                                        new EmployeeGroupIdentifier[] { 
                                           new EmployeeGroupIdentifier() {  Item = new Identifier( null, null  )  }
                                        }, 
                                        MyViewPeriod.Test,
                                        "Employee" 
                                    }; 
                            }
                            else
                            {
                                return new object[] { 
                                        OrganizationIdentifier.Default, 
                                        new EmployeeGroupIdentifier[] { 
                                            new EmployeeGroupIdentifier() 
                                            {  
                                               // Converts the row's identifier array into the
                                               // internal form that EmployeeGroupIdentifier.Item
                                               // holds.
                                               Item = IdentifierTransformations.ToInternalIdentifier(resource.Id)  
                                            }
                                        }, 
                                        MyViewPeriod.Test,
                                        "Employee" 
                                    }; 
                            }
                        },
                        MethodName = "GetEmployeeGroupsWithInclude",
                        GetIterator = GetIteratorAlias
                    }
                },

                ResourceTypeName = "LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupEmployees",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>(new SimpleClientEditorFieldGroup[] {    
                    new SimpleClientEditorFieldGroup() {
                         // The group has two fields: a hidden Id and a read-only EmpName whose
                         // description allows 0 to 50 characters.
                         GroupName = "Personer",
                         ToolTip = "Fyll i och var glad",
                         GroupNameTextId="Text_Editor_EmployeeGroupEmployees_GroupName",
                         ToolTipTextId="Text_Editor_EmployeeGroupEmployees_GroupName_ToolTip",

                         FieldList = new List<SimpleClientEditorFieldDescription>(new SimpleClientEditorFieldDescription[] {
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName="LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupEmployees", 
                                FieldName="Id" ,
                                TSValueTypeName="M3.Shared.Items.TSIdent", 
                                ValueDescription = new IdentValueDescription()
                                {
                                Key="Not used", Hidden = true, Label="Hidden", ToolTip="Hidden"}
                            },
                             new SimpleClientEditorFieldDescription()
                             {
                               ResourceTypeName="LanvoTo.Component.Organization.Items.RubberBand.EmployeeGroupEmployees", 
                               FieldName="EmpName" ,
                               IsReadonly=true,
                               TSValueTypeName="M3.Shared.Items.TSString", 
                               ValueDescription = new StringValueDescription()
                                {
                                     Key="Not used", Label="Person", ToolTip="Person",DefaultValue=new TSString(""), MaxLen=50, MinLen=0,
                                     LabelTextId ="Text_Editor_EmployeeGroupEmployees_EmpName",
                                      ToolTipTextId ="Text_Editor_EmployeeGroupEmployees_EmpName_ToolTip"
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
                              LabelTextId = "Text_Editor_EmployeeGroupEmployees_Reload", 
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
