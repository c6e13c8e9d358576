/*
 * Describes the generic base settings editor for PayrollBaseOptions. It covers a hidden identity
 * field, an instance name, and two child references that embed the user selection editor and the
 * file configuration editor. The child editors are linked by their ComponentUri, and each is
 * matched to its field through a shared KeyValueList name. The description ends with a single Save
 * action. PayrollBaseControl calls Creator during setup and registers the result as the base
 * configuration client interface.
 */
using PRITANEX.Logger;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll;

namespace LanvoTo.Payroll.Base
{
    public class PayrollBaseEditor
    {
        /// <summary>
        /// Create a base editor with the Creator method that returns a ClientEditor
        /// This contains a /parameters ClientEditor to editing the base parameters
        /// and then activity for this as localized clientinterfaces
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="userSelectionEditor"></param>
        /// <param name="configEditor"></param>
        /// <returns></returns>
        public static SimpleClientEditor Creator(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
        {
            var editor = new PayrollBaseEditor();
            return editor.Create(uri, userSelectionEditor, configEditor);
        }

        public SimpleClientEditor Create(string uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
        {
            // Registers the options type with RegistrateExtraTypes before the editor description
            // that refers to it is built.
            RegistrateExtraTypes.Registrate(typeof(PayrollBaseOptions));
            return new SimpleClientEditor
            {
                ComponentUri = uri,
                Caption = "Löneöverföring Inställningar",
                CaptionTextId = "Text_Editor_Base_Caption",
                ToolTip = "ToolTip",
                ToolTipTextId = "Text_Editor_Base_Caption_ToolTip",
                DescriptionName = new StringValueDescription { Key = "NameX" },
                
                ItemName = (o) =>
                { 
                    // The list caption of an item is its InstanceName; the argument is cast
                    // directly, so it must be a PayrollBaseOptions.
                    return new TSString(((PayrollBaseOptions)o).InstanceName); 
                },
                ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseOptions",
                NewDefaultValues =
                        (o) =>
                        {
                            // New values are only created without a parent object; any non-null
                            // argument throws ArgumentException, and a null argument yields
                            // PayrollBaseOptions.Default.
                            if (o != null) throw new System.ArgumentException();
                            return PayrollBaseOptions.Default;
                        },


                FieldGroupList = new System.Collections.Generic.List<SimpleClientEditorFieldGroup>(
                    new[]{
                               new SimpleClientEditorFieldGroup{  
                                   GroupName = "Inställningar",
                                   GroupNameTextId = "Text_Editor_Base_GroupName",
                                   ToolTip = "toolTip",
                                   ToolTipTextId = "Text_Editor_Base_GroupName_ToolTip",
                                   Collapsed = false,
                                   FieldList= new System.Collections.Generic.List<SimpleClientEditorFieldDescription>(
                                       new[]{

                                            new SimpleClientEditorFieldDescription{
                                                // Hidden Int32 identity field, so items can be
                                                // identified without the field being shown in the
                                                // form.
                                                ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseOptions", 
                                                FieldName="dummyId",
                                                TSValueTypeName="PRITANEX.Shared.Items.TSInt32",
                                                ValueDescription= new Int32ValueDescription
                                                {
                                                    Hidden = true,
                                                    IsIdentity = true,
                                                }
                                            },
                                            new SimpleClientEditorFieldDescription{
                                                ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseOptions", 
                                                FieldName="InstanceName",
                                                TSValueTypeName="PRITANEX.Shared.Items.TSString",
                                                ValueDescription= new StringValueDescription
                                                {
                                                    IsIdentity=false,
                                                    ToolTip="toolTip",
                                                    ToolTipTextId="Text_Editor_Base_InstanceName_ToolTip",
                                                    Label="Namn",
                                                    LabelTextId="Text_Editor_Base_InstanceName",
                                                    Hidden=false,
                                                    Nullable=false,
                                                    DefaultValue= new TSString("defaultValue"),
                                                    MinLen=0,
                                                    MaxLen=4000
                                                }
                                            },
                                            new SimpleClientEditorFieldDescription{
                                                ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseOptions", 
                                                FieldName="UserSelection",
                                                TSValueTypeName="PRITANEX.Shared.Items.TSItemList",
                                                KeyValueList="UserSelection",
                                                GetChildValues = (o) =>
                                                {
                                                    // Yields at most one child: the options'
                                                    // UserSelection, cast to PayrollBaseSelection, or an
                                                    // empty list when UserSelection is null.
                                                    var list = new System.Collections.Generic.List<object>();
                                                    if (!System.Object.ReferenceEquals(((PayrollBaseOptions)o).UserSelection, null))
                                                    {
                                                        PayrollBaseSelection payrollUserSelection = ((PayrollBaseOptions)o).UserSelection as PayrollBaseSelection;
                                                        
                                                        list.Add(payrollUserSelection);
                                                    }

                                                    
                                                    return list;
                                                },
                                                ChildEditor=userSelectionEditor,
                                                ValueDescription= new ReferenceValueDescription
                                                {
                                                    Hidden = true,
                                                    Predicate = new PredicateCollection(
                                                        ),
                                                },
                                            },
                                            new SimpleClientEditorFieldDescription{
                                                ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseOptions", 
                                                FieldName="Config",
                                                TSValueTypeName="PRITANEX.Shared.Items.TSItemList",
                                                KeyValueList="Config",
                                                GetChildValues = (o) =>
                                                {
                                                    // Yields at most one child: the options' Config,
                                                    // cast to PayrollBaseConfig, or an empty list when
                                                    // Config is null.
                                                    var list = new System.Collections.Generic.List<object>();
                                                    if (!System.Object.ReferenceEquals(((PayrollBaseOptions)o).Config, null))
                                                    {
                                                        PayrollBaseConfig configUserSelection = ((PayrollBaseOptions)o).Config as PayrollBaseConfig;
                                                        
                                                        list.Add(configUserSelection);
                                                    }

                                                    
                                                    return list;
                                                },
                                                ChildEditor=configEditor,
                                                ValueDescription= new ReferenceValueDescription
                                                {
                                                    Hidden = true,
                                                    Predicate = new PredicateCollection(
                                                        ),
                                                },
                                            },
                                       }),
                               },
                                
                        }),


                ChildEditors = new System.Collections.Generic.List<ReferenceValueDescription>()
                {
                    new ReferenceValueDescription()
                    {
                        // Each child editor is bound by its ComponentUri and by the KeyValueList
                        // name that the matching field uses, "UserSelection" here and "Config"
                        // below. Renaming one side without the other breaks the link, and
                        // One2Many=false means a single child per item.
                        Uri= userSelectionEditor.ComponentUri,
                        KeyValueList= "UserSelection",
                        One2Many=false,
                        Predicate= new PredicateCollection(),
                    },
                    new ReferenceValueDescription()
                    {
                        Uri= configEditor.ComponentUri,
                        KeyValueList= "Config",
                        One2Many=false,
                        Predicate= new PredicateCollection(),
                    },
                },
                DetailedChildEditors = new System.Collections.Generic.List<ReferenceValueDescription>
                {
                },

                ActionList = new System.Collections.Generic.List<ActionDescription>
                {
                    new ActionDescription
                    {
                        // Edit-group save action that works on the already loaded item rather than
                        // fetching it again.
                        Label="Spara",
                        LabelTextId="Text_Editor_Base_Save",
                        Group = ActionDescription.ActionGroup.Edit,
                        ActOnPreloaded = true
                    }
                }
            }.CreateItemDescription();


        }
    }
}
