/*
 * Builds the editor description for an activity's account assignments. It has a nullable free-text
 * reference, an account reference picked from another component's list, and actions in the Edit,
 * Change, Delete and Undo groups. It takes no inputs and has no child editors, so it can be
 * created first and handed to EditorActivity.Create, which attaches it to the activity's
 * AccountAssignments list. The fixed item name and the Id-based identity are static delegates
 * stored on the description.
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
    public class EditorActivityAccountAssignment    
    {
        //LOCALIZABLE
        const string ActivityAccountAssignmentEditorCaption = "Konton som räknas upp";
        const string ActivityAccountAssignmentEditorToolTip = "";

        //LOCALIZABLE
        const string ActivityAccountAssignmentEditorFieldGroup1 = "Konton";
        const string ActivityAccountAssignmentEditorFieldGroup1ToolTip = "";

        const string ActivityAccountAssignmentEditorReferenceLabel = "Referens";
        const string ActivityAccountAssignmentEditorReferenceToolTip = "";

        const string ActivityAccountAssignmentEditorAccountLabel = "Konto";
        const string ActivityAccountAssignmentEditorAccountToolTip = "Hidden";

        /// <summary>
        /// Every assignment gets the same display name, whatever its contents; the argument is
        /// never read.
        /// </summary>
        private static ToItemName ActivityAccountAssignmentItemNameMethod = r =>
        {
            return new TSString("Tilldelning av konto");
        };

        /// <summary>
        /// Identity comes from the value list entry "Id".
        /// </summary>
        private static GetIdentity ActivityAccountAssignmentGetIdentityMethod = i => i.ValueList["Id"];

        /// <summary>
        /// Takes no arguments and depends on no other editor being built first;
        /// EditorActivity.Create takes its result as a parameter.
        /// </summary>
        public static SimpleClientEditor Create()
        {

            // ComponentUri is the same string EditorActivity uses for its DetailedChildEditors
            // entry and its new-assignment action, so change them together.
            var ActivityAccountAssignmentEditor = new SimpleClientEditor()
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/ActivityAccountAssignment",
                Caption = ActivityAccountAssignmentEditorCaption,
                ToolTip = ActivityAccountAssignmentEditorToolTip,
                DescriptionName = new StringValueDescription()  { Key = "Name" },
                RightsAttributes = new RightsAttribute[] {RightsAttribute.Activity_Update},

                ItemName = ActivityAccountAssignmentItemNameMethod,
                GetIdentity = ActivityAccountAssignmentGetIdentityMethod,
                ServiceGets = new ServiceDescriptionGet[] {},

                ResourceTypeName = "LanvoTo.WebTime.Bocif.ActivityAccountAssignment",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // Has two fields. Reference is a nullable string of 0 to 4000 characters
                        // that defaults to empty. Account.Id is a visible reference whose
                        // Predicate maps the assignment's Account.Id onto the Id of the chosen
                        // account row.
                        GroupName = ActivityAccountAssignmentEditorFieldGroup1,
                        ToolTip = ActivityAccountAssignmentEditorFieldGroup1ToolTip,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription {
                                // The field names here are the keys under which the assignment's
                                // values are described, so they must match the
                                // ActivityAccountAssignment resource.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ActivityAccountAssignment",
                                FieldName = "Reference",
                                TSValueTypeName = "M3.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                {
                                    Label = ActivityAccountAssignmentEditorReferenceLabel,
                                    Nullable = true,
                                    ToolTip = ActivityAccountAssignmentEditorReferenceToolTip,
                                    DefaultValue = new TSString(String.Empty),
                                    MaxLen = 4000,
                                    MinLen = 0
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ActivityAccountAssignment",
                                FieldName = "Account.Id",
                                TSValueTypeName = "M3.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription {
                                    Hidden = false,
                                    Label = ActivityAccountAssignmentEditorAccountLabel,
                                    ToolTip = ActivityAccountAssignmentEditorAccountToolTip,
                                    Predicate = new PredicateCollection {
                                        new Relation ("Account.Id", "Id")
                                    },
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/AccountsFromAllAccountDomainsTimeAccountsExcluded"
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
                        // There are four actions, each with ActOnPreloaded set, one per group:
                        // Edit, Change, Delete and Undo.
                        Label = "Spara kontotilldelning",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Edit
                    },
                    new ActionDescription 
                    { 
                        Label = "Ny kontotilldelning",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Change,
                        ConstructionRelations = new List<ConstructionRelation>() {
                            new ConstructionRelation { 
                                // The Change action constructs a new record through this editor's
                                // own component URI and declares no list relations.
                                Uri = "LanvoTo.zalnebex.se/RubberBand/ActivityAccountAssignment",
                                ListRelations = new List<Relation>()
                                {
                                }
                            }
                        }
                    },
                    new ActionDescription 
                    { 
                        Label = "Ta bort",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Delete
                    },
                    new ActionDescription 
                    { 
                        Label = "Ångra",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Undo
                    }
                }
            }.CreateItemDescription();

            // Returns the value produced by CreateItemDescription.
            return ActivityAccountAssignmentEditor;
        }
    }
}
