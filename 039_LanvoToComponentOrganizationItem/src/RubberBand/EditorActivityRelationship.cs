/*
 * Builds the editor description for relationships between two activities. Source and target
 * references both pick from the activity register component, and a non-nullable enumeration field
 * takes its choices from ActivityRelationshipType. Like the account-assignment editor, it has no
 * child editors and offers actions in the Edit, Change, Delete and Undo groups. Its Change action
 * creates a new relationship through its own component URI. The display name and identity come
 * from static delegates stored on the description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Web;
using System.Xml.Schema;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.License;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Items;
using LanvoTo.Component;                 
using LanvoTo.Items;                   
using LanvoTo.Items.Rubberband;        
using LanvoTo.Transformations;     
using LanvoTo.WebTime.Bocif;



namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Holds no instance state: only constants, two static delegates and the static Create.
    /// </summary>
    public class EditorActivityRelationship     
    {
        //LOCALIZABLE
        const string ActivityRelationshipEditorCaption = "Relationer mellan aktiviteter";
        const string ActivityRelationshipEditorToolTip = "";

        //LOCALIZABLE
        const string ActivityRelationshipEditorFieldGroup1 = "Aktivitetsrelation";
        const string ActivityRelationshipEditorFieldGroup1ToolTip = "";

        /// <summary>
        /// Labels for the source activity, target activity and relationship type fields, in field
        /// order.
        /// </summary>
        const string ActivityRelationshipEditorFieldGroup1Key1Label = "Källaktivitet";
        const string ActivityRelationshipEditorFieldGroup1Key1ToolTip = "Hidden";

        const string ActivityRelationshipEditorFieldGroup1Key2Label = "Målaktivitet";
        const string ActivityRelationshipEditorFieldGroup1Key2ToolTip = "Hidden";

        const string ActivityRelationshipEditorFieldGroup1Key3Label = "Relationstyp";
        const string ActivityRelationshipEditorFieldGroup1Key3ToolTip = "toolTip";


        /// <summary>
        /// A constant display name, independent of the record; the argument is never read.
        /// </summary>
        private static ToItemName ActivityAccountAssignmentItemNameMethod = r =>
        {
            return new TSString("Relationer mellan konton");
        };

        /// <summary>
        /// Identity is taken from the value list entry "Id".
        /// </summary>
        private static GetIdentity ActivityAccountAssignmentGetIdentityMethod = i => i.ValueList["Id"];

        /// <summary>
        /// Takes no arguments and depends on no other editor being built first.
        /// </summary>
        public static SimpleClientEditor Create()
        {

            // ComponentUri names this editor; the new-relationship action below points back to the
            // same string.
            var ActivityRelationshipEditor = new SimpleClientEditor()
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/ActivityRelationship",
                Caption = ActivityRelationshipEditorCaption,
                ToolTip = ActivityRelationshipEditorToolTip,
                DescriptionName = new StringValueDescription()  { Key = "Name" },
                RightsAttributes = new RightsAttribute[] {RightsAttribute.Activity_Update},

                ItemName = ActivityAccountAssignmentItemNameMethod,
                GetIdentity = ActivityAccountAssignmentGetIdentityMethod,

                ResourceTypeName = "LanvoTo.WebTime.Bocif.ActivityRelationship",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // Has three fields. Type is non-nullable, so a relationship type has to be
                        // chosen. Its Values and ValueIdentifiers both come from LocalizedEnum
                        // over ActivityRelationshipType, so adding an enum member changes both
                        // lists together.
                        GroupName = ActivityRelationshipEditorFieldGroup1,
                        ToolTip = ActivityRelationshipEditorFieldGroup1ToolTip,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription {
                                // Source and Target are visible, non-identity references, each
                                // mapping its own key (Source.Id or Target.Id) to the picked
                                // activity's Id. Both use the same Uri as EditorActivity's
                                // ComponentUri, so renaming that URI means updating both fields
                                // here.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ActivityRelationship",
                                FieldName = "Source.Id",
                                TSValueTypeName = "M3.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription {
							    	IsIdentity = false,
							    	Hidden = false,
							    	Label = ActivityRelationshipEditorFieldGroup1Key1Label,
							    	ToolTip = ActivityRelationshipEditorFieldGroup1Key1ToolTip,
							    	Predicate = new PredicateCollection {
							    		new Relation ("Source.Id", "Id")
							    	},
							    	Uri = "LanvoTo.zalnebex.se/RubberBand/ActivityRegister"
							    }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ActivityRelationship",
                                FieldName = "Target.Id",
                                TSValueTypeName = "M3.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription {
							    	IsIdentity = false,
							    	Hidden = false,
							    	Label = ActivityRelationshipEditorFieldGroup1Key2Label,
							    	ToolTip = ActivityRelationshipEditorFieldGroup1Key2ToolTip,
							    	Predicate = new PredicateCollection {
							    		new Relation ("Target.Id", "Id")
							    	},
							    	Uri = "LanvoTo.zalnebex.se/RubberBand/ActivityRegister"
							    }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                            	ResourceTypeName = "LanvoTo.WebTime.Bocif.ActivityRelationship",
                            	FieldName = "Type",
                            	TSValueTypeName = "M3.Shared.Items.TSEnum",
                            	ValueDescription = new EnumValueDescription {
                            		ToolTip = ActivityRelationshipEditorFieldGroup1Key3ToolTip,
                            		Label = ActivityRelationshipEditorFieldGroup1Key3Label,
                            		Hidden = false,
                            		Nullable = false,

                            		Values = new List<String> (LocalizedEnum.GetNames (typeof(ActivityRelationshipType))),
                            		ValueIdentifiers = new List<String>(LocalizedEnum.GetIdentifiers(typeof(ActivityRelationshipType)))
                            	}
                            }
                        }
                    }
                },
                ChildEditors = new List<ReferenceValueDescription>(),
                DetailedChildEditors = new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>()
                {
                    new ActionDescription
                    { 
                        // All four actions set ActOnPreloaded and each covers one group: Edit,
                        // Change, Delete and Undo.
                        Label = "Spara (bort)",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Edit
                    },
                    new ActionDescription 
                    { 
                        Label = "Ny (bort)",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Change,
                        ConstructionRelations = new List<ConstructionRelation>() {
                            new ConstructionRelation { 
                                // New records are constructed through this editor's own component
                                // URI, with no list relations.
                                Uri = "LanvoTo.zalnebex.se/RubberBand/ActivityRelationship",
                                ListRelations = new List<Relation>()
                                {
                                }
                            }
                        }
                    },
                    new ActionDescription 
                    { 
                        Label = "Ta bort (bort)",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Delete
                    },
                    new ActionDescription 
                    { 
                        Label = "Ångra (bort)",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Undo
                    }
                }
            }.CreateItemDescription();

            // Returns the value produced by CreateItemDescription.
            return ActivityRelationshipEditor;
        }
    }
}
