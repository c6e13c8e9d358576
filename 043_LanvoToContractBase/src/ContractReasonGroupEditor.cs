/*
 * Builds the editor description for a contract's reason groups, each row placing a registration
 * reason group at a position. Create fills a SimpleClientEditor with captions, text ids, defaults
 * for new items, one field group holding the position and the group reference, and save, new,
 * delete and reload actions. It then returns what CreateItemDescription makes of it.
 * ContractControlBase.setup calls it with its editor URI plus "/ReasonGroupEditor" and passes the
 * result into the main contract editor.
 */
using System;
using System.Collections.Generic;

using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;

using PRITANEX.Shared;
using PRITANEX.Shared.Items;

using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;


namespace LanvoTo.Contract.Base
{
    /// <summary>
    /// Holds no state; each Create call builds a fresh description for the given URI.
    /// </summary>
    public class ContractReasonGroupEditor
    {
        public static SimpleClientEditor Create(string uri)
        {
            // uri is both the editor's ComponentUri and the construction target of its New action,
            // so new items are created in this same editor.
            var ce = new SimpleClientEditor()
            {
                ComponentUri = uri,
                Caption = "Registreringskodgrupper",
                CaptionTextId = "Text_Editor_ReasonGroup_Caption",
                ToolTip = "",
                ToolTipTextId = "Text_Editor_ReasonGroup_ToolTip",
                DescriptionName = new StringValueDescription() { Key = "NameX" },
                ItemName = (r) => { return new TSString("Parametrar"); },

                ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractReasonGroup",
                NewDefaultValues = (r) => {
                    // PositionSpecified is set together with Position because the Position field
                    // below names it as its is-specified flag.
                    var cog = r as ContractReasonGroup;
                    cog.Position = 0;
                    cog.PositionSpecified = true;
                    // A new item gets a fresh reason group with the Arbete function, no reasons
                    // and placeholder name and prompt text for the user to replace.
                    cog.ReasonGroup = new RegistrationReasonGroup() { 
                        Function = RegistrationReasonGroupFunction.Arbete,
                        FunctionSpecified = true,
                        Name = "<???>",
                        Reason = null,
                        Text = "<Ledtext vid stämpling på terminal.>"
                    };
                    return cog;
                },

                FieldGroupList = new List<SimpleClientEditorFieldGroup>() { 

                    new SimpleClientEditorFieldGroup() { 
                        GroupName="",
                        GroupNameTextId="Text_Editor_ReasonGroup_GroupName",
                        ToolTip = "",
                        ToolTipTextId="Text_Editor_ReasonGroup_ToolTipGroupName",
                        Collapsed = false,

                        FieldList = new List<SimpleClientEditorFieldDescription>(){

                            new SimpleClientEditorFieldDescription()
                            {
                                // Accepted positions run from 1 to 10000.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractReasonGroup",
                                FieldName = "Position",
                                FieldName_IsSpecified = "PositionSpecified",
                                TSValueTypeName = "M3.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription() { 
                                    Label = "Position", LabelTextId="Text_Editor_ReasonGroup_Position",
                                    ToolTip = "Ange position", ToolTipTextId="Text_Editor_ReasonGroup_ToolTipPosition",
                                    Max = new TSInt32(10000), Min = new TSInt32(1)
                                }
                            },

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractReasonGroup",
                                FieldName = "ReasonGroup.Id",
                                TSValueTypeName = "M3.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription() { 
                                    Label = "Grupp", LabelTextId = "Text_Editor_ReasonGroup_ReasonGroupId",
                                    IsIdentity = true,
                                    One2Many = false, 
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("ReasonGroup.Id", "Id") }), 
                                    ToolTip = "Grupp", ToolTipTextId="Text_Editor_ReasonGroup_ToolTipReasonGroupId",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/RegistrationReasonGroupList" 
                                }
                            }
                        }
                    }
                },

                ActionList = new List<ActionDescription>() { 

                    new ActionDescription() { 
                        // All four actions set ActOnPreloaded.
                        Label = "Spara orsaksgrupp",
                        LabelTextId = "Text_Editor_ReasonGroup_Save",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Save
                    },

                    new ActionDescription() { 
                        Label = "Ny orsaksgrupp",
                        LabelTextId = "Text_Editor_ReasonGroup_New",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.New,
                        ConstructionRelations = new List<ConstructionRelation>(){
                            new ConstructionRelation(){ Uri = uri, ListRelations = new List<Relation>() }
                        }
                    },

                    new ActionDescription() { 
                        Label = "Ta bort",
                        LabelTextId = "Text_Editor_ReasonGroup_Delete",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Delete
                    },

                    new ActionDescription() {
                        Label = "Ångra",
                        LabelTextId = "Text_Editor_ReasonGroup_Reload",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Reload
                    }
                }
            };

            // Callers receive the result of CreateItemDescription, not the configured object
            // itself.
            return ce.CreateItemDescription();             
        }

    }
}
