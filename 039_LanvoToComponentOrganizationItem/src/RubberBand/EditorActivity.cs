/*
 * Builds the declarative editor description for activity records. The static Create assembles a
 * SimpleClientEditor with one field group, child-list wiring and actions, then finalizes it
 * through CreateItemDescription. Class-level static delegates supply the display name, the
 * identity and the child lists; they are stored on the description to be invoked later, not called
 * here. The account-assignment list takes its editor from the caller, so that editor must exist
 * before this one. Sub-activities and the detailed child list are linked by component URI instead.
 * A separate iterator flattens organizational units into their terminals.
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
    /// Holds no instance state: everything is constants, static delegates and two static methods.
    /// </summary>
    public class EditorActivity
    {
        //LOCALIZABLE
        const string ActivityEditorCaption = "Aktivitetregister";
        const string ActivityEditorToolTip = "ToolTip";

        //LOCALIZABLE
        const string ActivityEditorFieldGroup1 = "Aktivitet";
        const string ActivityEditorFieldGroup1ToolTip = "";

        /// <summary>
        /// Labels for the four visible fields, in field-list order: Name, Description, TerminalCode
        /// and the CalcEngine reference.
        /// </summary>
        const string ActivityEditorFieldGroup1Key1Label = "Namn";
        const string ActivityEditorFieldGroup1Key1ToolTip = "";

        const string ActivityEditorFieldGroup1Key2Label = "Beskrivning";
        const string ActivityEditorFieldGroup1Key2ToolTip = "Beskrivande text.";

        const string ActivityEditorFieldGroup1Key3Label = "Terminalkod";
        const string ActivityEditorFieldGroup1Key3ToolTip = "";

        const string ActivityEditorFieldGroup1Key4Label = "Beräkningsmodell";
        const string ActivityEditorFieldGroup1Key4ToolTip = "";

        /// <summary>
        /// Display name is the fixed prefix joined with the activity's Name, so an activity named
        /// "Pack" yields "Aktivitet: Pack". The argument is cast straight to Activity, so any other
        /// type throws InvalidCastException when the delegate runs. A null Name leaves just the
        /// prefix, since string concatenation treats null as empty.
        /// </summary>
        private static ToItemName ActivityItemNameMethod = r => new TSString("Aktivitet: " + ((Activity)r).Name);
        /// <summary>
        /// Identity is read from the value list under "Id", the same name as the hidden identity
        /// field declared in Create.
        /// </summary>
        private static GetIdentity ActivityGetIdentityMethod = i => i.ValueList["Id"];

        /// <summary>
        /// Returns the sub-activities, or an empty array when the property is null, so whatever
        /// enumerates the child list never receives null.
        /// </summary>
        private static GetChildValues GetActivityChildren = r => ((Activity)r).SubActivities == null ? new Activity[0] : ((Activity)r).SubActivities;
        /// <summary>
        /// Applies the same null-to-empty rule to account assignments; it is attached to the
        /// AccountAssignments field, whose rows use the editor passed into Create.
        /// </summary>
        private static GetChildValues GetAccountAssignmentChildren = r => ((Activity)r).AccountAssignments == null ? new ActivityAccountAssignment[0] : ((Activity)r).AccountAssignments;

        /// <summary>
        /// Flattens an array of organizational units into one lazy sequence of their terminals, in
        /// unit order and then terminal order. Because this is an iterator, nothing runs until
        /// enumeration, so failures appear then and not at the call. A null result throws
        /// NullReferenceException, and a non-array or non-unit element throws InvalidCastException.
        /// Example: units with 2, null and 3 terminals yield 5 items.
        /// </summary>
        public static IEnumerable<object> GetIteratorProject(object result)
        {
            foreach (var t in (object[])result)
            {
                // The cast is unconditional, so every element must be an OrganizationalUnit.
                var unit = (OrganizationalUnit) t;

                // A unit whose Terminals is null or empty contributes nothing instead of failing.
                if (unit.Terminals != null && unit.Terminals.Length > 0)
                    foreach (var t1 in unit.Terminals)
                    {
                        yield return t1;
                    }
            }
        }

        /// <summary>
        /// accountAssignmentEditor becomes the ChildEditor of the AccountAssignments field, so
        /// callers create it first, for example with EditorActivityAccountAssignment.Create. The
        /// SubActivities field, by contrast, sets its ChildEditor to null.
        /// </summary>
        public static SimpleClientEditor Create(SimpleClientEditor accountAssignmentEditor)
        {

            // The initializer result is finalized by CreateItemDescription; none of the delegates
            // assigned below are invoked while building it.
            var ActivityEditor = new SimpleClientEditor()
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/ActivityRegister",
                Caption = ActivityEditorCaption,
                ToolTip = ActivityEditorToolTip,
                DescriptionName = new StringValueDescription()  { Key = "Name" },
                RightsAttributes = new RightsAttribute[] {RightsAttribute.Activity_Update},

                ItemName = ActivityItemNameMethod,
                GetIdentity = ActivityGetIdentityMethod,
                ServiceGets = new ServiceDescriptionGet[] {},

                ResourceTypeName = "LanvoTo.WebTime.Bocif.Activity",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // Name and Description are read-only, while TerminalCode and the
                        // calculation-engine reference stay editable. All string fields allow 0 to
                        // 4000 characters and default to an empty TSString. The CalcEngine.Id
                        // reference is nullable, and its Predicate maps that key to the Id of a
                        // row picked from the calculation-engine list component.
                        GroupName = ActivityEditorFieldGroup1,
                        ToolTip = ActivityEditorFieldGroup1ToolTip,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription 
                            {
                                // Hidden identity field; its FieldName "Id" matches the key
                                // ActivityGetIdentityMethod reads, so renaming one means renaming
                                // the other.
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Activity",
                                FieldName = "Id",
                                TSValueTypeName = "M3.Shared.Items.TSIdent",
                                ValueDescription = new IdentValueDescription
                                {
                                    Hidden = true,
                                    Label = "Hidden",
                                    ToolTip = "Hidden",
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Activity",
                                FieldName = "Name",
                                IsReadonly = true,
                                TSValueTypeName = "M3.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                {
                                    Label = ActivityEditorFieldGroup1Key1Label,
                                    ToolTip = ActivityEditorFieldGroup1Key1ToolTip,
                                    DefaultValue = new TSString(string.Empty),
                                    MaxLen = 4000,
                                    MinLen = 0
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {                            
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Activity",
                                FieldName = "Description",
                                IsReadonly = true,
                                TSValueTypeName = "M3.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                {
                                    Label = ActivityEditorFieldGroup1Key2Label,
                                    ToolTip = ActivityEditorFieldGroup1Key2ToolTip,
                                    Nullable = true,
                                    DefaultValue = new TSString(string.Empty),
                                    MaxLen = 4000,
                                    MinLen = 0
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {                            
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Activity",
                                FieldName = "TerminalCode",
                                TSValueTypeName = "M3.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                {
                                    Label = ActivityEditorFieldGroup1Key3Label,
                                    ToolTip = ActivityEditorFieldGroup1Key3ToolTip,
                                    Nullable = true,
                                    DefaultValue = new TSString(string.Empty),
                                    MaxLen = 4000,
                                    MinLen = 0
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {                            
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Activity",
                                FieldName = "CalcEngine.Id",
                                TSValueTypeName = "M3.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription {
                                    Hidden = false,
                                    Label = ActivityEditorFieldGroup1Key4Label,
                                    ToolTip = ActivityEditorFieldGroup1Key4ToolTip,
                                    Nullable = true,
                                    Predicate = new PredicateCollection {
                                        new Relation ("CalcEngine.Id", "Id")
                                    },
                                    Uri = "LanvoTo.zalnebex.se/CalcEngines/Base/Component/EditorList"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Activity",
                                FieldName = "SubActivities",
                                TSValueTypeName = "M3.Shared.Items.TSItemList",
							    KeyValueList = "SubActivities",
							    GetChildValues = GetActivityChildren,
							    ChildEditor = null,
							    ValueDescription =  new ReferenceValueDescription {
							    	Key = "SubActivities",
							    	KeyValueList = "SubActivities",
							    	Hidden = true, 
							    	Predicate = new PredicateCollection {
							    	}
							    }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.Activity",
                                FieldName = "AccountAssignments",
                                TSValueTypeName = "M3.Shared.Items.TSItemList",
							    KeyValueList = "AccountAssignments",
							    GetChildValues = GetAccountAssignmentChildren,
                                ChildEditor = accountAssignmentEditor,
							    ValueDescription =  new ReferenceValueDescription {
							    	Key = "AccountAssignments",
							    	KeyValueList = "AccountAssignments",
							    	Hidden = true, 
							    	Predicate = new PredicateCollection {
							    	}
							    }
                            }
                        }
                    }

                },
				ChildEditors = new List<ReferenceValueDescription>()
				{
				    new ReferenceValueDescription {
				    	// Sub-activities use this editor's own component URI, so the activity
				    	// editor nests itself. KeyValueList ties this entry to the SubActivities
				    	// field and its GetActivityChildren delegate.
				    	Uri = "LanvoTo.zalnebex.se/RubberBand/ActivityRegister",
				    	Key = "xx Id",
				    	KeyValueList = "SubActivities",
				    	One2Many = true,
				    	Predicate = new PredicateCollection {
				    		new Relation ("Id?", "fk_accountGroup")
				    	}
				    }
		    	},
		    	DetailedChildEditors = new List<ReferenceValueDescription>()
		    	{
				    new ReferenceValueDescription {
				    	// Points at the account-assignment component. Its KeyValueList matches the
				    	// AccountAssignments field, whose ChildEditor is the caller-supplied
				    	// editor.
				    	Uri = "LanvoTo.zalnebex.se/RubberBand/ActivityAccountAssignment",
				    	Key = "xx Id",
				    	KeyValueList = "AccountAssignments",
				    	One2Many = true,
				    	Predicate = new PredicateCollection {
				    		new Relation ("Id?", "fk_accountGroup")
				    	}
				    }
		    	},
                ActionList = new List<ActionDescription>()
                {
                    new ActionDescription 
                    { 
                        // Change-group action that constructs a new record through the
                        // account-assignment component, and it works on preloaded data.
                        Label = "Ny kontotilldelning",
                        Group = ActionDescription.ActionGroup.Change,
                        ActOnPreloaded = true,
	                    ConstructionRelations = new List<ConstructionRelation>() {
	                        new ConstructionRelation { 
	                            // This is the same string as the account-assignment editor's
	                            // ComponentUri and the DetailedChildEditors entry above, so change
	                            // all three together.
	                            Uri = "LanvoTo.zalnebex.se/RubberBand/ActivityAccountAssignment",
	                            ListRelations = new List<Relation>()
	                            {
	                            }
	                        }
	                    }
                    },
                    new ActionDescription
                    { 
                        Label = "Spara",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.Edit
                    }
                }
            }.CreateItemDescription();
    
            // Returns the value produced by CreateItemDescription.
            return ActivityEditor;
        }

    }
}
