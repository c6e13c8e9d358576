/*
 * Builds the description of a list editor for organizational unit entries, where each entry pairs
 * a referenced unit with a flag for including its sub-units. A static Create call registers two
 * item types and then fills in one SimpleClientEditor. That editor gets captions and text ids, a
 * factory for blank entries, one field group holding the unit reference and the flag, empty child
 * editor lists, and New, Save and Delete actions. The result of CreateItemDescription is returned
 * as a SimpleClientEditor, the same type that PayrollBaseSelectionEditor.Create takes for its unit
 * list child editor.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// Holds no state, and all its work is in the static factory, so each Create call builds a
    /// fresh description.
    /// </summary>
    public class PayrollBaseOrganizationalUnitListEditor
    {
        /// <summary>
        /// The caller supplies only uri, which becomes ComponentUri. Every other setting is fixed,
        /// so editors from two calls differ only in their ComponentUri.
        /// </summary>
        public static SimpleClientEditor Create(string uri)
        {
            // Both item types are passed to Registrate before the editor is configured, in the
            // same order as in PayrollBaseSelectionEditor.Create. The first call names the class
            // through its full namespace, the second by its short name.
            LanvoTo.Items.Rubberband.RegistrateExtraTypes.Registrate(new Type[] { typeof(PayrollBaseSelection) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OrganizationalUnitEntry) });

            // NewDefaultValues ignores its argument and always yields an entry with no unit and
            // IncludeSubUnits false, which matches the false Default on the flag field below.
            // ItemName likewise returns the same fixed text for every record instead of reading
            // the entry.
            return
                (new SimpleClientEditor()
                {
                    //Mandatory properties
                    ComponentUri = uri,
                    Caption = "Enheter",
                    CaptionTextId = "Text_Editor_OrganizationalUnitList_Caption",
                    ToolTip = "",
                    ToolTipTextId = "Text_Editor_OrganizationalUnitList_Caption_ToolTip",
                    ItemName = r => new TSString("Enhetslista"),
                    NewDefaultValues = r => new OrganizationalUnitEntry() { IncludeSubUnits = false, OrganizationalUnit = null },
                    ResourceTypeName = "LanvoTo.Payroll.OrganizationalUnitEntry",

                    //Mandatory edit field group description
                    FieldGroupList = new List<SimpleClientEditorFieldGroup>() 
                    {
                            new SimpleClientEditorFieldGroup()
                            {
                                // The group is shown expanded and holds exactly two fields. Both
                                // are declared on the same ResourceTypeName as the editor itself.
                                GroupName = "Organisationsenheter",
                                GroupNameTextId = "Text_Editor_OrganizationalUnitList_GroupName",
                                ToolTip="Lista av de organisationsenheter som inkluderas",
                                ToolTipTextId="Text_Editor_OrganizationalUnitList_GroupName_ToolTip",
                                Collapsed=false,
                                FieldList = new List<SimpleClientEditorFieldDescription>()
                                {
                                    new SimpleClientEditorFieldDescription()
                                    {
                                        // The unit reference is the identity field of an entry.
                                        // Its Predicate relates the entry's OrganizationalUnit.Id
                                        // to the Id of the list at Uri, where the unit is picked.
                                        // The selection editor's single unit field uses the same
                                        // Relation and Uri, but there it is Nullable and not an
                                        // identity.
                                        ResourceTypeName = "LanvoTo.Payroll.OrganizationalUnitEntry",
                                        FieldName = "OrganizationalUnit.Id",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                        ValueDescription = new ReferenceValueDescription()
                                        {
                                            Label = "Enhet",
                                            LabelTextId = "Text_Editor_OrganizationalUnitList_OrganizationalUnit",
                                            IsIdentity = true,
                                            Predicate = new PredicateCollection(new Relation("OrganizationalUnit.Id", "Id" ) ),
                                            ToolTip="Välj vilken enhet som lön skall köras för.",
                                            ToolTipTextId="Text_Editor_OrganizationalUnitList_OrganizationalUnit_ToolTip",
                                            Uri="LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList"
                                            
                                        }
                                    },

           
                                    new SimpleClientEditorFieldDescription()
                                    {
                                        ResourceTypeName = "LanvoTo.Payroll.OrganizationalUnitEntry",
                                        FieldName = "IncludeSubUnits",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                        ValueDescription = new BoolValueDescription()
                                        {
                                            Label="Inkludera underenheter",
                                            LabelTextId = "Text_Editor_OrganizationalUnitList_IncludeSubUnits",     
                                            ToolTip="Inkludera underenheter i körningen.",
                                            ToolTipTextId="Text_Editor_OrganizationalUnitList_IncludeSubUnits_ToolTip",     
                                            Default=new TSBool(false)
                                        }
                                    }

                                }
                            }
                    },

                    DetailedChildEditors = new List<ReferenceValueDescription>(), 

                    ChildEditors=new List<ReferenceValueDescription>() ,

                    ActionList = new List<ActionDescription>()
                    {
                        new ActionDescription()
                        {
                            // All three actions act on preloaded items, and the New action
                            // declares an empty ConstructionRelations list. This editor offers
                            // Delete, which the selection editor does not.
                            Label="Ny enheter",
                            LabelTextId="Text_Editor_OrganizationalUnitList_New",
                            ActOnPreloaded=true,
                            Group = ActionDescription.ActionGroup.New,
                            ConstructionRelations = new List<ConstructionRelation>()
                            {
                            }
                        },
                        new ActionDescription()
                        {
                            Label="Spara",
                            LabelTextId="Text_Editor_OrganizationalUnitList_Save",
                            Group = ActionDescription.ActionGroup.Save,
                            ActOnPreloaded=true
                        },
                        new ActionDescription()
                        {
                            Label="Ta bort",
                            LabelTextId="Text_Editor_OrganizationalUnitList_Delete",
                            Group = ActionDescription.ActionGroup.Delete,
                            ActOnPreloaded=true
                        }
                    }
                }
            ).CreateItemDescription();

            

        }
    }
}
